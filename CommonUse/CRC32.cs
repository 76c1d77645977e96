/*
 * Computes the reflected CRC-32 of a byte array with polynomial 0xEDB88320. The static constructor
 * fills a 256-entry table once, and Calculate folds each byte through that table.
 */
using System; using System.Collections.Generic; using System.Text;


namespace CommonUse
{
    /// <summary>
    /// CRC32 checksum calculator.
    /// </summary>
    public class CRC32
    {
        public static readonly CRC32 CRC32Singleton = new CRC32();

        static CRC32()
        {
            Crc32Table = new UInt32[256];
            for (int n = 0; n < 256; n++)
            {
                UInt32 c = (UInt32)n;
                // Eight one-bit shifts make entry n the remainder of byte n alone.
                for (int k = 8; k > 0; k--)
                {
                    if ((c & 1) == 1)
                        c = (c >> 1) ^ 0xEDB88320;
                    else
                        c >>= 1;
                }
                Crc32Table[n] = c;
            }
        }

        /// <summary>
        /// Calculates the checksum.
        /// </summary>
        /// <param name="buffer">Bytes to checksum.</param>
        /// <returns>The checksum.</returns>
        public static UInt32 Calculate(byte[] buffer)
        {
            UInt32 crc = 0xFFFFFFFF;
            int len = buffer.Length;
            for (int n = 0; n < len; n++)
            {
                // The low byte of crc XOR the input byte picks the entry, and the rest of crc
                // shifts down eight bits.
                crc = Crc32Table[(crc ^ buffer[n]) & 0xFF] ^ (crc >> 8);
            }
            // An empty buffer leaves 0xFFFFFFFF, so it returns 0.
            return ~crc;
        }
        private static UInt32[] Crc32Table;
    }
}

using System; using System.Collections.Generic; using System.Text;


namespace CommonUse
{
    /// <summary>
    /// Builds object arrays with any lower bound, such as 1-based arrays expected by VB-style or
    /// COM code.
    /// </summary>
    public class CSingle
    {
        /// <summary>
        /// Создать массив.
        /// </summary>
        /// <param name="source">массив-источник</param>
        /// <param name="lowerIndex">начальный индекс</param>
        /// <returns></returns>
        public static Array createArray(ref object source, int lowerIndex)
        {
            Array dest = Array.CreateInstance(typeof(object),
                new int[] { ((Array)source).GetLength(0) },
                new int[] { lowerIndex });
            // Целевой индекс - lowerIndex плюс смещение i от нижней границы источника, так что
            // источник с любой нижней границей (например, 1) копируется без сдвига.
            for (int i = ((Array)source).GetLowerBound(0);
                i <= ((Array)source).GetUpperBound(0); i++)
            {
                // Elements are copied as references, no deep copy.
                dest.SetValue(((Array)source).GetValue(i), lowerIndex+i-((Array)source).GetLowerBound(0));
            }
            return dest;
        }
        /// <summary>
        /// Создать массив.
        /// </summary>
        /// <param name="source">массив-источник</param>
        /// <param name="lowerIndex">начальный индекс</param>
        /// <returns></returns>
        public static Array createArray(object source, int lowerIndex)
        {
                        Array dest = Array.CreateInstance(typeof(object),
                new int[] { ((Array)source).GetLength(0) },
                new int[] { lowerIndex });
            for (int i = ((Array)source).GetLowerBound(0);
                i <= ((Array)source).GetUpperBound(0); i++)
            {
                dest.SetValue(((Array)source).GetValue(i), lowerIndex + i - ((Array)source).GetLowerBound(0));
            }
            return dest;
        }
        }

}

/*
 * Lazily created shared Test instance whose qq property always returns 5; the public constructor
 * also allows separate instances.
 */
namespace ZENNEFEN
{
    public class Test
    {
        private static Test _Instance;

        public static Test Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new Test();
                }
                return _Instance;
            }
        }

        public int qq
        {
            get { return 5; }
        }

        public Test()
        {
        }
    }
}

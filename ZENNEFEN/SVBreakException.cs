/*
 * Two SVException subclasses, one deriving from the other, each adding only a parameterless
 * constructor.
 */
namespace ZENNEFEN
{
    public class SVBreakException : SVException
    {
        public SVBreakException() { }
    }

    public class SVUserBreakException : SVBreakException
    {
        public SVUserBreakException() { }
    }

}

/*
 * Declares delegate types that carry objects and property-name strings, and IBObj, whose single
 * event uses DgBObjectChg.
 */
namespace PRESENTATION
{
    public delegate bool DgBObjectChg(object bObject, string bObjectProp);	// Example DgBObjectChg(aSomeBusiObject,"Name")
    public delegate void DgControlChg(object Father, object Value, string bObjectProp);

    public interface IBObj
    {
        event DgBObjectChg dgBObjectChg;
    }

    namespace P
    {
        public delegate void SomeChanging();
        public delegate void SomeChanging1(object o);
    }
}

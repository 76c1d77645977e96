/*
 * Declares callback delegate types in nested namespaces B and S; System.Drawing supplies PointF,
 * and dgDrawSelf and dgDrawFew resolve from the enclosing ZENNEFEN namespace.
 */
using System.Drawing;

namespace ZENNEFEN
{
    namespace B
    {
        public delegate void StatusMessageOccur(string message);
        public delegate void SomeChanged();
        public delegate void SomeChanged3(object o);
        public delegate void SomeChanged2(object[] o);
        public delegate void CurrentChanged(object o);

        public delegate void CallSVentOperation2(dgDrawSelf dg);
        public delegate void CallSVentOperation3(PointF outPoint);
        public delegate void CallSVentOperation4(object o, dgDrawFew dg);
    }

    namespace S
    {
        /// <summary>
        /// A separate type from B.CurrentChanged despite the identical signature, so instances of
        /// one don't implicitly convert to the other.
        /// </summary>
        public delegate void CurrentChanged(object o);
    }
}

using System; using System.Collections.Generic; using System.Text;

namespace CommonUse
{
    public delegate bool LessOrMore(object F1, object F2);

    public class SSingle
    {
        public static bool Less(object F1, object F2)
        {
            // Only a boxed double is compared; any other type gives false, and a non-double F2
            // with a double F1 throws on the cast.
            if (F1.GetType().ToString() == "System.Double")
            {
                double f = (double)F1, s = (double)F2;
                // Inclusive comparison, so equal values count as Less and also as More.
                return f <= s ? true : false;
            }
            else
                return false; 
        }

        public static bool More(object F1, object F2)
        {
            if (F1.GetType().ToString() == "System.Double")
            {
                double f = (double)F1, s = (double)F2;
                return f >= s ? true : false;
            }
            else
                return false;
        }

        /// <summary>
        /// <para>Function which can delegate functions by return value.</para>
        /// <para>If return is LessOrMore function, you can get Min and Max info</para>
        /// </summary>
        /// <param name="e1">F1</param> first index
        /// <param name="e2">F2</param> second index
        /// <param name="e3">F3</param> third index
        /// <param name="dg">LessOrMore</param>
        /// <param name="m0m1">object[]{F1-F2; F1-F3}</param>
        /// <returns>Result of dg(F1, F3)</returns>
        public static bool F1BetwF2F3(
            object F1, object F2, object F3, 
            LessOrMore dg, out object[] m0m1)
        {
            m0m1 = new object[2];

            // Only F1 against F3 is tested through dg; F2 is used only for the first distance.
            if (dg(F1, F3))
            {
                // Distances are filled only when the result is true; otherwise both slots stay
                // null.
                m0m1[0] = Math.Abs((double)F1 - (double)F2);
                m0m1[1] = Math.Abs((double)F1 - (double)F3);
                return true;
            }
            return false;
        }

        /// <summary>
        /// <para>Function which can delegate functions by return value.</para>
        /// <para>If return is LessOrMore function, you can get Min and Max info</para>
        /// </summary>
        /// <param name="oF1">F1</param> first index
        /// <param name="oF2">F2</param> second index
        /// <param name="oF22">F2</param> second index
        /// <param name="oF33">F3</param> third index
        /// <param name="oF3">F3</param> third index
        /// <param name="m0m1">object[]{F1-F2; F1-F3}</param>
        /// <returns>LessOrMore or null</returns>
        public static LessOrMore F1OutF2F3(
            object oF1, object oF2, object oF22, 
            object oF33, object oF3, 
            out object[] m0m1)
        {
            double F1 = (double)oF1,
                F2 = (double)oF2,F22=(double)oF22,
                F33 = (double)oF33, F3 = (double)oF3;
            m0m1 = new object[2];

            // F2 and F3 are range ends in either order; F3 >= F2 means an ascending range.
            if (F3 >= F2)
            {
                // Below the lower end: slot 0 is F1 - F2 (zero or negative) and slot 1 is F22 -
                // F2.
                if (F1 <= F2)
                {
                    m0m1[0] = F1 - F2;
                    m0m1[1] = F22 - F2;
                }
                else if (F1 >= F3)
                {
                    m0m1[0] = F3 - F33;
                    m0m1[1] = F3 - F1;
                }
                else
                    return Less;

                return null;
            }
            else
            {
                // Descending range, mirrored: F2 is the upper end and More is returned for a value
                // strictly between.
                if (F1 >= F2)
                {
                    m0m1[0] = F2 - F1;
                    m0m1[1] = F2 - F22;
                }
                else if (F1 <= F3)
                {
                    m0m1[0] = F33 - F3;
                    m0m1[1] = F1 - F3;
                }
                else
                    return More;

                return null;
            }
        }

        /// <summary>
        /// <para>Function which can delegate functions by return value.</para>
        /// <para>If return is LessOrMore function, you can get Min and Max info</para>
        /// </summary>
        /// <param name="e1">F1</param> first index
        /// <param name="e2">F2</param> second index
        /// <param name="e3">F3</param> third index
        /// <param name="dg">LessOrMore</param>
        /// <returns>Percent (0...1)</returns>
        public static object F1CompF2(object F1, object F2, object F3, LessOrMore dg)
        {
            // Relative position of F1 from F2 over the span F2..F3, e.g. F1 = 7, F2 = 5, F3 = 15
            // gives 0.2; when F2 equals F3 the division gives Infinity or NaN.
            if (dg(F1, F2))
                return Math.Abs(
                            ((double)F1 - (double)F2) /
                            (
                                (double)F2-(double)F3
                            )
                            );
            else
                return null;
        }
        /// <summary>
        /// <para>Function which can delegate functions by return value.</para>
        /// <para>If return is LessOrMore function, you can get Min and Max info</para>
        /// </summary>
        /// <param name="e1">F1</param> first index
        /// <param name="e2">F2</param> second index
        /// <param name="e3">F3</param> third index
        /// <param name="dg">LessOrMore</param>
        /// <returns>Percent (0...1)</returns>
        public static object F1CompF3(object F1, object F2, object F3,LessOrMore dg)
        {
            // Swaps F2 and F3, so the fraction is measured from F3 and dg tests F1 against F3.
            return F1CompF2(F1, F3, F2, dg);
        }
    }
}

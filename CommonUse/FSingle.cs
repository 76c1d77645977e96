using System; using System.Collections.Generic; using System.Text;

namespace CommonUse
{
    public class FSingle
    {
        //Точность сравнения чисел с плавающей точкой 
        //[A tolerance.  That is, n1 and n2 are considered to be
        //equal if Math.Abs(n1 - n2) <= ConventionEquality
        public static float conventionEquality = (float)0.00001;

        public static bool F1EqualF2(double F1, double F2)
        {
            if (Math.Abs(F1 - F2) <= conventionEquality)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Greater or equal within tolerance.
        /// </summary>
        public static bool F1GEF2(double F1, double F2)
        {
            if (F1EqualF2(F1, F2) || F1 > F2)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Less or equal within tolerance.
        /// </summary>
        public static bool F1LEF2(double F1, double F2)
        {
            if (F1EqualF2(F1, F2) || F1 < F2)
                return true;
            else
                return false;
        }
    }
}

/*
 * Ranks combinations of cut-outs so that a sort through IComparer puts the preferred combination
 * first; each combination is a CutOut array whose elements 1 and 2 are two branches, and most
 * methods skip element 0. A constructor picks one comparison method and stores it in evCompare,
 * and Compare only casts both arguments and calls it. The id constructor chooses among the simple
 * rules. The other two constructors precompute per-branch interpolation coefficients and a mean
 * pressure, then rank each combination by how far its interpolated pressures lie from that mean.
 * The UdivF3 ranking can also write Delta on the cut-outs, and the id 3 rule reads Delta.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using CommonUse;
namespace ZENNEFEN
{
    public class CompareCutOutComb : IComparer
    {
        /// <summary>
        /// Set once by whichever constructor runs, and Compare forwards every comparison to it.
        /// </summary>
        private event dgCompare evCompare;
     
        private delegate int dgCompare(CutOut[] cutOutsX, CutOut[] cutOutsY);
    
        /// <summary>
        /// Only CompareDelta reads this: 2 makes it divide branch 2 by branch 1, and any other
        /// value does the reverse. The interpolating constructors set -1.
        /// </summary>
        private int Order = 0;

        /// <summary>
        /// Mean of the four branch pressures given to an interpolating constructor, used as the
        /// target that every interpolated pressure is measured against. It is -1 when the id
        /// constructor is used.
        /// </summary>
        float PFullCp = -1;
       
        /// <summary>
        /// C, B and A hold per-branch coefficients of the line through (max value, max pressure)
        /// and (min value, min pressure), so that P = (A + value * B) / C. Index 0 is a placeholder
        /// 0 that lines up with the cut-out indices.
        /// </summary>
        float[] C = null;
        float[] B = null;
        float[] A = null;

        float[] Q = null;
        /// <summary>
        /// True for a branch whose min and max values differ by more than 0.00001. When it is
        /// false, that branch's pressure is not interpolated, so C is never used as a divisor near
        /// zero.
        /// </summary>
        bool[] C0Flag = null;

        /// <summary>
        /// Keeps the reference passed in, not a copy. The one-sided cases compare cut-outs against
        /// its elements.
        /// </summary>
        CutOut[] minCutOut = null;
        public CompareCutOutComb(int id   , int Order, float[] Q = null)
        {
            this.Order = Order;
            this.PFullCp = -1;
            this.C = null;
            this.B = null;
            this.A = null;
            this.C0Flag = null;
            this.minCutOut = null;
            // Q is copied, so later changes to the caller's array do not alter the comparison. It
            // stays null when not given, and only CompareFlowCapability reads it.
            if (Q != null)
                this.Q = (float[])Q.Clone();
            switch (id)
            {
                case 0: evCompare = new dgCompare(this.ComparePerimetr); break;// если сравниваем 3 характеристику
                case 1: evCompare = new dgCompare(this.CompareDelta); break;// если сравниваем 1 характеристику
                case 2: evCompare = new dgCompare(this.CompareFlowCapability); break;// если сравниваем 2 характеристику
                case 3: evCompare = new dgCompare(this.ComparePerimetrDelta); break;// если сравниваем 3 характеристику
                case 4: evCompare = new dgCompare(this.CompareBasic); break;// Перебрать все сочетания

                // An unknown id fails here at construction, not at the first comparison.
                default: throw new ExProgrammer("Неизвестный параметр для сравнения сечений");
            }


        }


        /// <summary>
        /// Same as the UdivF3 constructor below, but it interpolates by Area. The byArea argument only
        /// picks this overload, and its value is never read.
        /// </summary>
        public CompareCutOutComb(float[] minPFull, float[] maxPFull, CutOut[] minCutOut, CutOut[] maxCutOut,bool byArea)
        {
            this.minCutOut = minCutOut;
            // For minPFull 10 and 12 and maxPFull 20 and 22 on branches 1 and 2, PFullCp is 64 / 4
            // = 16. Index 0 of both arrays is ignored.
            PFullCp = (minPFull[1] + minPFull[2] + maxPFull[1] + maxPFull[2]) / 4;

            this.C = new float[] { 0, minCutOut[1].Area - maxCutOut[1].Area, minCutOut[2].Area - maxCutOut[2].Area };
            C0Flag = new bool[] { false, Math.Abs(C[1]) > 0.00001f, Math.Abs(C[2]) > 0.00001f };
            this.B = new float[] { 0, minPFull[1] - maxPFull[1], minPFull[2] - maxPFull[2] };

            // With min area 2, max area 4, min pressure 10 and max pressure 20: C = -2, B = -10
            // and A = 20*2 - 10*4 = 0. An area of 3 then gives (0 + 3 * -10) / -2 = 15, halfway
            // between the two pressures, while area 2 gives back 10 and area 4 gives 20.
            this.A = new float[] { 0, maxPFull[1] * minCutOut[1].Area - minPFull[1] * maxCutOut[1].Area, maxPFull[2] * minCutOut[2].Area - minPFull[2] * maxCutOut[2].Area };


            // Order is set to -1 because CompareDelta, its only reader, is not used in this mode.
            this.Order = -1;
           
            this.evCompare = (x, y) => this.CompareDelta3(x, y, true); // если надо посчитать коэффициенты перебрать все сочетания
        }

        /// <summary>
        /// The byArea argument only separates this overload from the UdivF3 one; the Area constructor
        /// binds it as the comparer.
        /// </summary>
        public int CompareDelta3(CutOut[] cutOutsX, CutOut[] cutOutsY, bool byArea)
        {
            // Interpolated pressure of each branch for X and Y. An unflagged branch gets 0, and no
            // step below reads it, because each case uses only flagged entries.
            float[] Px = new float[] { 0, C0Flag[1] ? (A[1] + cutOutsX[1].Area * B[1]) / C[1] : 0, C0Flag[2] ? (A[2] + cutOutsX[2].Area * B[2]) / C[2] : 0 };
            float[] Py = new float[] { 0, C0Flag[1] ? (A[1] + cutOutsY[1].Area * B[1]) / C[1] : 0, C0Flag[2] ? (A[2] + cutOutsY[2].Area * B[2]) / C[2] : 0 };

            if (C0Flag[1] && C0Flag[2])
            {
                // a + b + |a - b| equals twice the larger of a and b, so the score is twice the
                // worse branch's distance from PFullCp: distances 1 and 3 give 1 + 3 + 2 = 6. The
                // smaller score sorts first, and near-equal scores count as equal.
                var deltaX = Math.Abs(PFullCp - Px[1]) + Math.Abs(PFullCp - Px[2]) + Math.Abs(Math.Abs(PFullCp - Px[1]) - Math.Abs(PFullCp - Px[2]));
                var deltaY = Math.Abs(PFullCp - Py[1]) + Math.Abs(PFullCp - Py[2]) + Math.Abs(Math.Abs(PFullCp - Py[1]) - Math.Abs(PFullCp - Py[2]));

                if (FSingle.F1EqualF2(deltaX, deltaY))
                    return 0;
                else
                    if (deltaX < deltaY)
                        return -1;
                    else
                        return 1;
            }

            if (!C0Flag[1] && C0Flag[2])
            {
                // When branch 1 cannot be interpolated, only combinations that keep the min
                // cut-out on branch 1 take part in the ranking; any other combination sorts after
                // them, and two such combinations are equal. The test compares with != as CutOut
                // defines it, which may not mean reference identity.
                if (cutOutsX[1] != minCutOut[1]) return cutOutsY[1] != minCutOut[1] ? 0 : 1;
                if (cutOutsY[1] != minCutOut[1]) return -1;
                var deltaX = Math.Abs(PFullCp - Px[2]);
                var deltaY = Math.Abs(PFullCp - Py[2]);
                if (FSingle.F1EqualF2(deltaX, deltaY))
                    return 0;
                else
                    if (deltaX < deltaY)
                        return -1;
                    else
                        return 1;

            }

            if (C0Flag[1] && !C0Flag[2])
            {
                if (cutOutsX[2] != minCutOut[2]) return cutOutsY[2] != minCutOut[2] ? 0 : 1;
                if (cutOutsY[2] != minCutOut[2]) return -1;
                var deltaX = Math.Abs(PFullCp - Px[1]);
                var deltaY = Math.Abs(PFullCp - Py[1]);
                if (FSingle.F1EqualF2(deltaX, deltaY))
                    return 0;
                else
                    if (deltaX < deltaY)
                        return -1;
                    else
                        return 1;
            }

            // With neither branch interpolable, the ranking falls back to total perimeter.
            return this.ComparePerimetr(cutOutsX, cutOutsY);
        }
        public CompareCutOutComb(float[] minPFull, float[] maxPFull, CutOut[] minCutOut, CutOut[] maxCutOut)
        {
            this.minCutOut = minCutOut;
            

            PFullCp = (minPFull[1] + minPFull[2] + maxPFull[1] + maxPFull[2])/ 4;

            // Same coefficients as the Area constructor, built from UdivF3 instead of Area, so the
            // same worked numbers apply.
            this.C = new float[] { 0, minCutOut[1].UdivF3 - maxCutOut[1].UdivF3, minCutOut[2].UdivF3 - maxCutOut[2].UdivF3 };
            C0Flag = new bool[] { false, Math.Abs(C[1]) > 0.00001f, Math.Abs(C[2]) > 0.00001f };
            this.B = new float[] { 0, minPFull[1] - maxPFull[1], minPFull[2] - maxPFull[2] };

            this.A = new float[] { 0, maxPFull[1] * minCutOut[1].UdivF3 - minPFull[1] * maxCutOut[1].UdivF3, maxPFull[2] * minCutOut[2].UdivF3 - minPFull[2] * maxCutOut[2].UdivF3 };


            this.Order = -1;

            // The method group binds to the two-argument CompareDelta3, the UdivF3 version,
            // because dgCompare takes two arguments.
            this.evCompare = new dgCompare(this.CompareDelta3); // если надо посчитать коэффициенты перебрать все сочетания
        }

        /// <summary>
        /// Compares element by element from index 0 using the CutOut ordering operators. The first
        /// index that differs decides, and arrays that are equal on every index of cutOutsX give 0.
        /// </summary>
        public int CompareBasic(CutOut[] cutOutsX, CutOut[] cutOutsY)
        {
            for (int i = 0; i < cutOutsX.Length; i++)
            {


                if (cutOutsX[i] > cutOutsY[i])
                    return 1;
                else
                    if (cutOutsX[i] < cutOutsY[i])
                        return -1;

            }
            return 0;
        }




        public int CompareDelta3(CutOut[] cutOutsX, CutOut[] cutOutsY)
        {
            // This matches the Area overload but uses UdivF3, and it is the method that Compare
            // calls in the UdivF3 mode.
            float[] Px = new float[] {0, C0Flag[1] ? (A[1] + cutOutsX[1].UdivF3 * B[1]) / C[1] : 0, C0Flag[2] ? (A[2] + cutOutsX[2].UdivF3 * B[2]) / C[2] : 0 };
            float[] Py = new float[] { 0, C0Flag[1] ? (A[1] + cutOutsY[1].UdivF3 * B[1]) / C[1] : 0, C0Flag[2] ? (A[2] + cutOutsY[2].UdivF3 * B[2]) / C[2] : 0 };

            if (C0Flag[1] && C0Flag[2])
            {
                var deltaX = Math.Abs(PFullCp - Px[1]) + Math.Abs(PFullCp - Px[2]) + Math.Abs(Math.Abs(PFullCp - Px[1]) - Math.Abs(PFullCp - Px[2]));
                var deltaY = Math.Abs(PFullCp - Py[1]) + Math.Abs(PFullCp - Py[2]) + Math.Abs(Math.Abs(PFullCp - Py[1]) - Math.Abs(PFullCp - Py[2]));
                // Only this case stores the score on the cut-outs. ComparePerimetrDelta orders by
                // Delta of element 1, which this step fills. The deb strings take the score as
                // text, and nothing in this class reads them.
                cutOutsX[1].Delta = deltaX;
                cutOutsX[2].Delta = deltaX;

                cutOutsY[1].Delta = deltaY;
                cutOutsY[2].Delta = deltaY;

                cutOutsX[1].deb = string.Format("{0}", deltaX);
                cutOutsY[1].deb = string.Format("{0}", deltaY);
                if (FSingle.F1EqualF2(deltaX, deltaY ))
                    return 0;
                else
                    if (deltaX < deltaY)
                        return -1;
                    else
                        return 1;
            }

            if (!C0Flag[1] && C0Flag[2])
            {
                // Same one-sided rule as the Area version. Here only the score text goes to deb,
                // and Delta is left unchanged.
                if (cutOutsX[1] != minCutOut[1]) return cutOutsY[1] != minCutOut[1] ? 0 : 1;
                if (cutOutsY[1] != minCutOut[1]) return -1;
                var deltaX = Math.Abs(PFullCp - Px[2]);
                var deltaY = Math.Abs(PFullCp - Py[2]);


                cutOutsX[1].deb = deltaX.ToString("0.000");
                cutOutsY[1].deb = deltaY.ToString("0.000");


                if (FSingle.F1EqualF2(deltaX, deltaY))
                    return 0;
                else
                    if (deltaX < deltaY)
                        return -1;
                    else
                        return 1;
                
            }

            if (C0Flag[1] && !C0Flag[2])
            {
                if (cutOutsX[2] != minCutOut[2]) return cutOutsY[2] != minCutOut[2] ? 0 : 1;
                if (cutOutsY[2] != minCutOut[2]) return -1;
                var deltaX = Math.Abs(PFullCp - Px[1]);
                var deltaY = Math.Abs(PFullCp - Py[1]);

                cutOutsX[1].deb = deltaX.ToString("0.000");
                cutOutsY[1].deb = deltaY.ToString("0.000");

                if (FSingle.F1EqualF2(deltaX, deltaY))
                    return 0;
                else
                    if (deltaX < deltaY)
                        return -1;
                    else
                        return 1;
            }

            return this.ComparePerimetr(cutOutsX, cutOutsY);
        }

        public int Compare(object x, object y)
        {
            // The as casts give null for arguments that are not CutOut arrays, and every
            // comparison method indexes its arrays, so both arguments must be CutOut[].
            CutOut[] cutOutsX = x as CutOut[];
            CutOut[] cutOutsY = y as CutOut[];

            return this.evCompare(cutOutsX, cutOutsY);
        }

        public int ComparePerimetrDelta(CutOut[] cutOutsX, CutOut[] cutOutsY)
        {
            // Orders by the Delta stored on element 1, smaller first. Near-equal Deltas fall
            // through to the perimeter rule.
            if  (FSingle.F1EqualF2(cutOutsX[1].Delta, cutOutsY[1].Delta))
                return this.ComparePerimetr(cutOutsX, cutOutsY);
            if (cutOutsX[1].Delta < cutOutsY[1].Delta)
                return -1;
            else
                return 1;

        }

        public int ComparePerimetr(CutOut[] cutOutsX, CutOut[] cutOutsY)
        {

         
            // Sums perimeters from index 1, so element 0 plays no part, and the smaller total
            // sorts first.
            float sumX = 0.0f;
            for (int i = 1; i < cutOutsX.Length; i++)
                sumX += cutOutsX[i].Perimetr;

            float sumY = 0.0f;
            for (int i = 1; i < cutOutsY.Length; i++)
                sumY += cutOutsY[i].Perimetr;


     
            // On a perimeter tie the larger total Dg sorts first: totals of 300 for X against 250
            // for Y return -1.
            if (FSingle.F1EqualF2(sumX, sumY))
            {
                sumX = 0.0f;
                for (int i = 1; i < cutOutsX.Length; i++)
                    sumX += cutOutsX[i].Dg();

                sumY = 0.0f;
                for (int i = 1; i < cutOutsY.Length; i++)
                    sumY += cutOutsY[i].Dg();
                if (FSingle.F1EqualF2(sumX, sumY))
                    return 0;
                else
                    if (sumX > sumY)
                        return -1;
                    else
                        return 1;

            }
            else
                if (sumX < sumY)
                    return -1;
                else
                    return 1;

        }

        public int CompareFlowCapability(CutOut[] cutOutsX, CutOut[] cutOutsY)
        {
            // When both are round, the larger Dg wins outright and no flow calculation is done.
            // A round one against a rectangular one is compared by resistance below.
            if (cutOutsX[1].isCircle && cutOutsY[1].isCircle)
            {
                if (FSingle.F1EqualF2(cutOutsX[1].Dg(), cutOutsY[1].Dg()))
                    return 0;
                if (cutOutsX[1].Dg() > cutOutsY[1].Dg())
                    return -1;
                else
                    return 1;
            }


            // Needs Q from the id constructor with at least two elements. Only branch 1 is
            // compared, using Q[1] divided by each cut-out's Area.
            var v1x = Q[1] / cutOutsX[1].Area;
            var v1y = Q[1] / cutOutsY[1].Area;
            float ChiA_X = Convert.ToSingle(SVent.Lambda(v1x, cutOutsX[1].Dg()) * Math.Pow(v1x, 2) / cutOutsX[1].Dg());
            float ChiA_Y = Convert.ToSingle(SVent.Lambda(v1y, cutOutsY[1].Dg()) * Math.Pow(v1y, 2) / cutOutsY[1].Dg());
            // The smaller ChiA sorts first, and on a tie the smaller branch-1 perimeter does.
            if (FSingle.F1EqualF2(ChiA_X, ChiA_Y))
            {
                if (FSingle.F1EqualF2(cutOutsX[1].Perimetr, cutOutsY[1].Perimetr))
                    return 0;
                else
                    if (cutOutsX[1].Perimetr < cutOutsY[1].Perimetr)
                        return -1;
                    else
                        return 1;
            }
            else
                if (ChiA_X < ChiA_Y)
                    return -1;
                else
                    return 1;

        }


        public int CompareDelta(CutOut[] cutOutsX, CutOut[] cutOutsY)
        {
           
            float deltaX=0.0f;
            float deltaY = 0.0f;
            // Dq is used when the two combinations' branch-1 cut-outs differ in isCircle, and Dg()
            // when they match. The measure therefore depends on the pair being compared, not on
            // one combination alone.
            if (cutOutsX[1].isCircle != cutOutsY[1].isCircle)
            {
                // With Order 2 and Dg() of 200 and 100 for X's branches 1 and 2, and 200 and 160
                // for Y's, the ratios are 0.5 and 0.8, so X sorts first.
                if (Order == 2)
                {
                    deltaX = cutOutsX[2].Dq / cutOutsX[1].Dq;
                    deltaY = cutOutsY[2].Dq / cutOutsY[1].Dq;
                }
                else
                {
                    deltaX = cutOutsX[1].Dq / cutOutsX[2].Dq;
                    deltaY = cutOutsY[1].Dq / cutOutsY[2].Dq;
                }
            }
            else
                if (Order == 2)
                {
                    deltaX = cutOutsX[2].Dg() / cutOutsX[1].Dg();
                    deltaY = cutOutsY[2].Dg() / cutOutsY[1].Dg();
                }
                else
                {
                    deltaX = cutOutsX[1].Dg() / cutOutsX[2].Dg();
                    deltaY = cutOutsY[1].Dg() / cutOutsY[2].Dg();
                }
            if (FSingle.F1EqualF2(deltaX, deltaY))
                return 0;
            else
                if (deltaX < deltaY)
                    return -1;
                else
                    return 1;
        }

           
    }
}

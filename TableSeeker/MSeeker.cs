/*
 * Interpolates a value from a table of any number of dimensions, stored as nested arrays, with a
 * separate index array that holds one node-coordinate array per dimension. CalcDzeta works through
 * the dimensions recursively. getInd finds the cell or exact node that holds the current
 * coordinate, and Single mode draws a line between the two neighbouring sub-tables. A coordinate
 * on the far side of a bracket node is accepted only while its distance ratio stays within the
 * per-dimension LPValues or RPValues. When just one neighbour gives a value, Multiple and Bounds
 * modes turn both neighbours into one-dimensional node/value lists, and ComplexInterp blends those
 * lists before a final Single pass.
 */
using CommonUse;

namespace TableSeeker
{
    /// <summary>
    /// Has no fields, so every static method works only on its arguments.
    /// </summary>
    public class MSeeker
    {

        /// <summary>
        /// Result of a node search; every field is a boxed object, so any of them may be null, and
        /// a default Bracket has all fields null.
        /// </summary>
        public struct Bracket
        {
            public object Value;
            /// <summary>
            /// Filled by getInd with the distances of X from LowIndex and HighIndex; CalcDzeta
            /// reads a negative value as X lying beyond that node.
            /// </summary>
            public object SlopeLeft;
            public object SlopeRight;
            public object LowIndex;
            /// <summary>
            /// In getInd's results this holds an int node index on an exact hit, or X itself as a
            /// double otherwise; CalcDzeta tells the two apart by runtime type.
            /// </summary>
            public object MidIndex;
            public object HighIndex;
            /// <summary>
            /// Four-argument form, used by getInds: both slopes stay null.
            /// </summary>
            public Bracket(object Value, object LowIndex, object MidIndex, object HighIndex)
            {
                this.Value = Value;
                this.SlopeLeft = null;
                this.SlopeRight = null;
                this.LowIndex = LowIndex;
                this.MidIndex = MidIndex;
                this.HighIndex = HighIndex;
            }
            /// <summary>
            /// Five-argument form, used by getInd: Value stays null, and a call with only MidIndex
            /// set marks an exact node hit.
            /// </summary>
            public Bracket(object SlopeLeft, object SlopeRight, object LowIndex, object MidIndex, object HighIndex)
            {
                this.Value = null;
                this.SlopeLeft = SlopeLeft;
                this.SlopeRight = SlopeRight;
                this.LowIndex = LowIndex;
                this.MidIndex = MidIndex;
                this.HighIndex = HighIndex;
            }
        }

        /// <summary>
        /// Функция определения границ сетки по Х.
        /// </summary>
        /// <param name="xValues">Текущие значения Х описывающие точку Y</param>
        /// <param name="ind">Ссылка на индекс текущего измерения из таблицы</param>
        /// <param name="table">Ссылка на таблицу для входа в более глубокое измерение</param>
        /// <param name="deepCount">Текущее измерение</param>
        /// <returns>Возвращает экземпляр структуры Bracket в котором:
        /// SlopeLeft  - разность между Х и левой границей сетки
        /// SlopeRight  - разность между правой границей сетки и Х
        /// а SlopeLeft + SlopeRight  - это длина сетки от LowIndex до HighIndex;
        /// при совпадении Х с узлом MidIndex содержит индекс узла, остальные поля пусты</returns>
        public static Bracket getInd(object[] xValues, ref System.Array ind, ref System.Array table, int deepCount)
        {
            Bracket bracket;
            object x = xValues[deepCount];
            // Only the node array for dimension deepCount is searched, and nodes at low+1 and
            // high-1 are read, so the searched range needs at least two nodes.
            System.Array nodes = (System.Array)ind.GetValue(deepCount);
            object comparer;
            object[] distances;
            int low;
            int high;

            // In the last dimension the range comes from the one-dimensional value table instead
            // of the node array, so only node indices that have a value are searched.
            if (deepCount == xValues.Length - 1)
            {
                low = table.GetLowerBound(0);
                high = table.GetUpperBound(0);
            }
            else
            {
                low = nodes.GetLowerBound(0);
                high = nodes.GetUpperBound(0);
            }

            // A null result means X lies within the outer span of the index. distances then holds
            // the distances to the first and last nodes. Otherwise the result tells the loop below
            // which way to compare.
            comparer = SSingle.F1OutF2F3(x, nodes.GetValue(low),
              nodes.GetValue(low + 1) , nodes.GetValue(high - 1),
              nodes.GetValue(high), out distances);

            // A zero distance, within FSingle.F1EqualF2, turns the result into an exact hit on the
            // first or last node; otherwise the bracket spans the outer nodes low..high.
            if (comparer == null)
            {
                if (FSingle.F1EqualF2((double)distances[0], 0))
                {
                    bracket = new Bracket(null, null, null, low, null);
                }
                else if (FSingle.F1EqualF2((double)distances[1], 0))
                {
                    bracket = new Bracket(null, null, null, high, null);
                }
                else
                {
                    // MidIndex carries X as a double so CalcDzeta can hand it straight to
                    // LinearInterpolate as the query point.
                    bracket = new Bracket(distances[0], distances[1], low, (double)x, high);
                }
            }
            else
            {
                // Adjacent node pairs are scanned from the low end; the first pair F1BetwF2F3
                // accepts, in the comparer's direction, gives an exact hit on a node whose
                // distance is zero, or else the cell i..i+1.
                for (int i = low; i < high; i++)
                {
                    if (SSingle.F1BetwF2F3(x, nodes.GetValue(i), nodes.GetValue(i + 1), (LessOrMore)comparer, out distances))
                    {
                        if (FSingle.F1EqualF2((double)distances[0], 0))
                        {
                            bracket = new Bracket( null, null, null, i, null);
                            return bracket;
                        }
                        if (FSingle.F1EqualF2((double)distances[1], 0))
                        {
                            bracket = new Bracket(null, null, null, i + 1, null);
                            return bracket;
                        }
                        bracket = new Bracket(distances[0], distances[1], i, (double)x, i + 1);
                        return bracket;
                    }
                }
                // No pair accepted X, so every field is null.
                bracket = new Bracket(null, null, null, null, null);
            }

            return bracket;
        }


        /// <summary>
        /// Расчет дзета для линейного провайдера
        /// </summary>
        /// <param name="flag">Флаг режима работы провайдера Single- работает в сетке, Multiple - 
        /// в границах сетки и менеятеся на Single, Bounds - возвращает выходные сетки</param>
        /// <param name="LPValues">Левые граничные значения в найденных сетках</param>
        /// <param name="RPValues">Правые граничные значения в найденных сетках</param>
        /// <param name="xValues">Текущие значения Х описывающие точку Y</param>
        /// <param name="indSo">Ссылка на индекс текущего измерения из таблицы</param>
        /// <param name="tableSo">Ссылка на таблицу значений в текущей сетке режим работы в котором 
        /// таблица представляет собой 1D array будет всегда Multiple</param>
        /// <param name="deepCount">Текущее глубина заглубления таблицы</param>
        /// <returns></returns>
        public static object CalcDzeta(ProviderFlag flag, object[] LPValues,
                    object[] RPValues, object[] xValues, ref System.Array indSo, ref System.Array tableSo, int deepCount)
        {
            // indSo is never narrowed: each level reads its nodes as indSo[deepCount], while
            // tableSo is the sub-table reached through the nodes chosen so far. Past the last
            // dimension nothing is computed and null is returned.
            if (deepCount < xValues.Length)
            {
                System.Array tableTemp;
                object _resL;
                System.Array tableHigh;
                object _resR;
                object lambda;
                System.Array array_Y_0;
                System.Array array_Y_1;
                object wR_temp;
                System.Array sliceNodes;
                System.Array sliceValues;
                object[] edgeParams;
                System.Array tarrInd;
                System.Array tarrTab;
                int i;
                int K;
                System.Array boundsLow;
                System.Array boundsHigh;
                object _wBounds;
                object[] _rflBounds;
                double edgeValueLow;
                double edgeValueHigh;
                double lBorderTabl = 0;
                double rBorderTabl = 0;
                double lBorderInd = 0;
                double rBorderInd = 0;
                double indInner;
                switch (flag)
                {
                    #region Single

                    case ProviderFlag.Single:

                        Bracket bracket = getInd(xValues, ref indSo, ref tableSo, deepCount);

                        // Exact node hit: nothing is interpolated in this dimension, so the value
                        // is read directly or the search descends into that node's sub-table.
                        if (bracket.MidIndex.GetType() == typeof(int))
                        {
                            // The hit may fall on a node index that the table has no entry for,
                            // which gives null.
                            if (tableSo.GetLowerBound(0) > (int)bracket.MidIndex ||
                                    tableSo.GetUpperBound(0) < (int)bracket.MidIndex)
                            {
                                return null;
                            }

                            if (xValues.GetLength(0) == deepCount + 1)
                            {
                                return (double)tableSo.GetValue((int)bracket.MidIndex);
                            }

                            tableTemp = (System.Array)tableSo.GetValue((int)bracket.MidIndex);
                            return CalcDzeta(ProviderFlag.Single, LPValues, RPValues, xValues, ref indSo, ref tableTemp, deepCount + 1);
                        }

                        #region // Search

                        // Fits the bracket to the index range the table covers and enforces the
                        // extrapolation limits; each pass either returns null, narrows or shifts
                        // the bracket, or leaves the loop.
                        while(true)
                        {
                            // сдвинули границы сетки
                            if ((double)bracket.SlopeLeft < 0)
                            {
                                if (tableSo.GetLowerBound(0) > (int)bracket.LowIndex)
                                {
                                    return null;
                                }
                                // The distance beyond the node is compared with the other
                                // distance; e.g. SlopeLeft -2 and SlopeRight 10 give 0.2, kept
                                // only when LPValues[deepCount] is at least 0.2.
                                if (System.Math.Abs((double)bracket.SlopeLeft / (double)bracket.SlopeRight) > (double)LPValues[deepCount])
                                {
                                    return null;
                                }
                                // Only the edge cell is kept; the slopes stay as they are for the
                                // lambda computed below.
                                bracket.HighIndex = (int)bracket.LowIndex + 1;
                                break;
                            }
                            else if ((double)bracket.SlopeRight < 0)
                            {
                                if (tableSo.GetUpperBound(0) < (int)bracket.HighIndex)
                                {
                                    return null;
                                }
                                if (System.Math.Abs((double)bracket.SlopeRight / (double)bracket.SlopeLeft) > (double)RPValues[deepCount])
                                {
                                    return null;
                                }
                                bracket.LowIndex = (int)bracket.HighIndex - 1;
                                break;
                            }
                            else
                            {
                                // Both distances are non-negative, so X is inside the bracket, but
                                // the table may lack one of its nodes; the bracket then shifts one
                                // node inward and X is recast as lying beyond its new near node.
                                if (tableSo.GetLowerBound(0) > (int)bracket.LowIndex)
                                {
                                    // Example: nodes 0, 10, 20, a table starting at index 1 and X
                                    // = 4 give bracket 0..1 with slopes 4 and 6; it becomes 1..2
                                    // with SlopeLeft -6 and SlopeRight 10, and the next pass
                                    // checks 0.6 against LPValues. If the table starts further in,
                                    // that pass returns null.
                                    bracket.LowIndex = (int)bracket.LowIndex + 1;
                                    bracket.HighIndex = (int)bracket.HighIndex + 1;
                                    bracket.SlopeLeft = -System.Math.Abs((double)bracket.SlopeRight);
                                    bracket.SlopeRight = System.Math.Abs((double)((System.Array)indSo.GetValue(deepCount)).GetValue((int)bracket.HighIndex) - (double)((System.Array)indSo.GetValue(deepCount)).GetValue((int)bracket.LowIndex));
                                }
                                else if (tableSo.GetUpperBound(0) < (int)bracket.HighIndex)
                                {
                                    // Mirror case for a table ending before HighIndex: shift one
                                    // node down; SlopeRight becomes minus the old left distance
                                    // and SlopeLeft the new cell width.
                                    bracket.LowIndex = (int)bracket.LowIndex - 1;
                                    bracket.HighIndex = (int)bracket.HighIndex - 1;
                                    bracket.SlopeRight = -System.Math.Abs((double)bracket.SlopeLeft);
                                    bracket.SlopeLeft = System.Math.Abs((double)((System.Array)indSo.GetValue(deepCount)).GetValue((int)bracket.HighIndex) - (double)((System.Array)indSo.GetValue(deepCount)).GetValue((int)bracket.LowIndex));
                                }
                                else
                                {
                                    // Both bracket nodes have table entries, so the cell is kept.
                                    break;
                                }
                            }
                        }

                        #endregion


                        // Last dimension: the line through the two bracket nodes is evaluated at
                        // X, which MidIndex carries.
                        if (xValues.GetLength(0) == deepCount + 1)
                        {
                            object[] InterpParams = new object[] {((System.Array)indSo.GetValue(deepCount)).GetValue((int)bracket.LowIndex),
                            tableSo.GetValue((int)bracket.LowIndex), ((System.Array)indSo.GetValue(deepCount)).GetValue((int)bracket.HighIndex),
                            tableSo.GetValue((int)bracket.HighIndex), bracket.MidIndex};

                            return LinearInterpolate(InterpParams);
                        }

                        // Each bracket node's sub-table is reduced to a scalar over the deeper
                        // dimensions. tableTemp and tableHigh keep these two sub-tables for the
                        // Multiple calls below.
                        tableTemp = (System.Array)tableSo.GetValue((int)bracket.LowIndex);
                        _resL = CalcDzeta(ProviderFlag.Single, LPValues, RPValues, xValues, ref indSo, ref tableTemp, deepCount + 1);
                        tableHigh = (System.Array)tableSo.GetValue((int)bracket.HighIndex);
                        _resR = CalcDzeta(ProviderFlag.Single, LPValues, RPValues, xValues, ref indSo, ref tableHigh, deepCount + 1);

                        if (_resL != null && _resR != null)
                        {
                            object[] InterpParams = new object[] {((System.Array)indSo.GetValue(deepCount)).GetValue((int)bracket.LowIndex),
                            _resL, ((System.Array)indSo.GetValue(deepCount)).GetValue((int)bracket.HighIndex), _resR,
                            bracket.MidIndex};

                            return LinearInterpolate(InterpParams);
                        }

                        // Only one neighbour could be computed. lambda becomes the weight
                        // ratio later passed to ComplexInterp as Lambda. Inside a cell it is
                        // SlopeLeft/SlopeRight. For example, distances 2 and 8 give 0.25.
                        if (_resR != null || _resL != null)
                        {
                            if ((double)bracket.SlopeLeft < 0)
                            {
                                // Left extrapolation: SlopeLeft over SlopeRight minus SlopeLeft,
                                // e.g. -2 and 10 give -2/12 ≈ -0.167.
                                lambda = (double)bracket.SlopeLeft / ((double)bracket.SlopeRight - (double)bracket.SlopeLeft);
                            }
                            else if ((double)bracket.SlopeRight < 0)
                            {
                                // Справа зеркально: расстояние от дальнего узла, деленное на
                                // отрицательный выход за край.
                                lambda = ((double)bracket.SlopeLeft - (double)bracket.SlopeRight) / (double)bracket.SlopeRight;
                            }
                            else if ((double)bracket.SlopeLeft > 0 && (double)bracket.SlopeRight > 0)
                            {
                                lambda = (double)bracket.SlopeLeft / (double)bracket.SlopeRight;
                            }
                            else
                            {
                                // Only reached when one distance is exactly zero.
                                lambda = 0;
                            }
                        }
                        else
                        {
                            // Neither neighbour could be computed, so the point is unreachable.
                            return null;
                        }


                        // перешли в многомерном расчете к одномерному - complex
                        array_Y_0 = (System.Array)CalcDzeta(ProviderFlag.Multiple, LPValues, RPValues, xValues, ref indSo,
                                                                            ref tableTemp, deepCount + 1);
                        array_Y_1 = (System.Array)CalcDzeta(ProviderFlag.Multiple, LPValues, RPValues, xValues, ref indSo,
                                                                            ref tableHigh, deepCount + 1);

                        // Each list holds the next dimension's nodes with values reduced over the
                        // deeper dimensions; a null list means nothing in that sub-table could be
                        // computed.
                        if (array_Y_1 == null || array_Y_0 == null)
                        {
                            return null;
                        }

                        // ComplexInterp merges the two lists into one [nodes, values] pair
                        // weighted by lambda, using the next dimension's LP and RP for its own
                        // resampling.
                        wR_temp = ComplexInterp(ref array_Y_0, ref array_Y_1, lambda, (double)LPValues[deepCount + 1],
                                                                                        (double)RPValues[deepCount + 1]);

                        // The merged pair is read as a one-dimensional table: element 0 acts as
                        // the index, since its node array sits at position 0, and element 1 as the
                        // values, with only the next dimension's X and limits passed, from depth
                        // 0.
                        tarrInd = (System.Array)wR_temp;
                        tarrTab = (System.Array)((System.Array)wR_temp).GetValue(1);
                        return CalcDzeta(ProviderFlag.Single, new object[] { LPValues[deepCount + 1] },
                                                new object[] { RPValues[deepCount + 1] },
                                                new object[] { xValues[deepCount + 1] }, ref tarrInd, ref tarrTab, 0);

                    #endregion

                    #region Multiple

                    // Returns a [nodes, values] pair for dimension deepCount, each value being the
                    // Single result over all deeper dimensions.
                    case ProviderFlag.Multiple:

                        // Last dimension: the node array and table are returned as they are,
                        // without trimming either to the other.
                        if (xValues.GetLength(0) == deepCount + 1)
                        {
                            return new object[] { (System.Array)indSo.GetValue(deepCount), tableSo };
                        }

                        // Both slices share the table's length and lower bound, so they are
                        // indexed with the table's own indices.
                        sliceNodes = System.Array.CreateInstance(typeof(System.Object), new int[] { tableSo.GetLength(0) },
                                                                                new int[] { tableSo.GetLowerBound(0) });
                        sliceValues = System.Array.CreateInstance(typeof(System.Object), new int[] { tableSo.GetLength(0) },
                                                                                new int[] { tableSo.GetLowerBound(0) });

                        for (int i0 = tableSo.GetLowerBound(0); i0 <= tableSo.GetUpperBound(0); i0++)
                        {
                            sliceNodes.SetValue(((System.Array)indSo.GetValue(deepCount)).GetValue(i0), i0);

                            tableTemp = (System.Array)tableSo.GetValue(i0);
                            // A sub-table that cannot reach X in the deeper dimensions leaves null
                            // in its slot.
                            sliceValues.SetValue(CalcDzeta(ProviderFlag.Single, LPValues, RPValues, xValues,
                                                                    ref indSo, ref tableTemp, deepCount + 1), i0);
                        }

                        // рисуем на окраинах границы

                        for (int j0 = tableSo.GetLowerBound(0); j0 < tableSo.GetUpperBound(0); j0++)
                        {

                            // LEFT
                            if ((sliceValues.GetValue(j0) == null && sliceValues.GetValue(j0 + 1) != null) ||
                                    (sliceValues.GetValue(j0) != null && sliceValues.GetValue(j0 + 1) == null))
                            {

                                // Where a computed slot borders a null one, Bounds mode gives each
                                // of the two sub-tables' first and last [node, value] points in
                                // the next dimension.
                                tableTemp = (System.Array)tableSo.GetValue(j0);
                                boundsLow = (System.Array)CalcDzeta(ProviderFlag.Bounds, LPValues, RPValues, xValues, ref indSo,
                                                                                ref tableTemp, deepCount + 1);

                                tableTemp = (System.Array)tableSo.GetValue(j0 + 1);
                                boundsHigh = (System.Array)CalcDzeta(ProviderFlag.Bounds, LPValues, RPValues, xValues, ref indSo,
                                                                                ref tableTemp, deepCount + 1);
                                // Края есть только у последнего измерения; в более глубокой
                                // таблице пропуск не заполняется и ниже отбрасывается.
                                if (boundsLow == null || boundsHigh == null)
                                    continue;

                                // X of the next dimension, against which the edge points are
                                // placed.
                                wR_temp = (double)xValues[deepCount + 1];

                                // l = 0 uses the first edge points of both sub-tables, l = 1 the
                                // last. Once l = 0 fills the null slot, neither slot of the pair
                                // is null, so the last edges are used only when the first ones
                                // were skipped.
                                for (int l = 0; l < 2; l++)
                                {
                                    lBorderTabl = (double)((System.Array)boundsLow.GetValue(l)).GetValue(0);
                                    rBorderTabl = (double)((System.Array)boundsHigh.GetValue(l)).GetValue(0);

                                    lBorderInd = (double)((System.Array)indSo.GetValue(deepCount))
                                                    .GetValue(j0);
                                    rBorderInd = (double)((System.Array)indSo.GetValue(deepCount))
                                                    .GetValue(j0+1);



                                    edgeValueLow = (double)((System.Array)boundsLow.GetValue(l)).GetValue(1);

                                    edgeValueHigh = (double)((System.Array)boundsHigh.GetValue(l)).GetValue(1);

                                    // The two edge coordinates are passed as both the inner and
                                    // outer pairs; a null result skips this edge.
                                    _wBounds = SSingle.F1OutF2F3(wR_temp, lBorderTabl, rBorderTabl, lBorderTabl, rBorderTabl,
                                                                    out _rflBounds);

                                    if (_wBounds == null)
                                    {
                                        continue;
                                    }

                                    // Maps X linearly from the edge coordinates
                                    // lBorderTabl..rBorderTabl onto this dimension's node
                                    // coordinates lBorderInd..rBorderInd. Example: edges 2 and 6,
                                    // nodes 10 and 20, X = 4 give (80 − 40 + 60 − 40)/4 = 15.
                                    indInner = (rBorderInd * (double)wR_temp - rBorderInd * lBorderTabl + 
                                                                lBorderInd * rBorderTabl - lBorderInd * (double)wR_temp) / 
                                                                                (rBorderTabl - lBorderTabl);

                                    edgeParams = new object[] { lBorderTabl, edgeValueLow, rBorderTabl, edgeValueHigh, wR_temp };

                                    // Value on the edge line at X; with edge values 100 and 200
                                    // the example above gives 150.
                                    object _resY = LinearInterpolate(edgeParams);

                                    // The null slot takes the crossing point as its node and the
                                    // edge value as its value, so this slice's nodes can differ
                                    // from the table's nodes.
                                    if (sliceValues.GetValue(j0) == null)//LEFT hoop
                                    {
                                        sliceNodes.SetValue(indInner, j0);
                                        sliceValues.SetValue(_resY, j0);
                                    }
                                    else if (sliceValues.GetValue(j0 + 1) == null)//Right hoop
                                    {
                                        sliceNodes.SetValue(indInner, j0 + 1);
                                        sliceValues.SetValue(_resY, j0 + 1);
                                    }
                                }
                            }
                        }

                        // если чередования уже нет массивы совпадают все рассчитано успешно
                        int nullCount = 0;
                        // Counts slots still null after edge filling.
                        for (int h = sliceValues.GetLowerBound(0); h <= sliceValues.GetUpperBound(0); h++)
                        {
                            if (sliceValues.GetValue(h) == null)
                            {
                                nullCount += 1;
                            }
                        }


                        // не удалось посчитать.
                        if (nullCount == sliceValues.Length)
                        {
                            return null;
                        }

                        // хотя бы одно значение не было рассчитано
                        if (nullCount > 0)
                        {
                            // Drops nulls into new zero-based arrays, keeping order. K stays put
                            // on a null slot while i moves on: for a, null, b it writes a at 0,
                            // skips the null, and writes b at 1.
                            tarrInd = System.Array.CreateInstance(typeof(System.Object), new int[] { sliceValues.GetLength(0) -
                                                                                                                    nullCount }, new int[] { 0 });
                            tarrTab = System.Array.CreateInstance(typeof(System.Object), new int[] { sliceValues.GetLength(0) -
                                                                                                                    nullCount }, new int[] { 0 });
                            K = tarrInd.GetLowerBound(0);
                            for (i = sliceValues.GetLowerBound(0); K <= tarrInd.GetUpperBound(0); K++)
                            {
                                if (sliceValues.GetValue(i) != null)
                                {
                                    tarrInd.SetValue(sliceNodes.GetValue(i), K);
                                    tarrTab.SetValue(sliceValues.GetValue(i), K);
                                }
                                else
                                {
                                    K--;
                                }
                                i++;
                            }
                            return new object[] { tarrInd, tarrTab };
                        }

                        // Nothing is missing; the slices keep the table's lower bound.
                        return new object[] { sliceNodes, sliceValues };

                    #endregion

                    #region Bound

                    // Only the last dimension has edges: [[first node, first value], [last node,
                    // last value]] taken at the table's bounds; any other depth falls through to
                    // null.
                    case ProviderFlag.Bounds:
                        if (xValues.GetLength(0) == deepCount + 1)
                        {
                            return new object[] {new object[]{((System.Array)indSo.GetValue(deepCount))
                                            .GetValue(tableSo.GetLowerBound(0)), tableSo
                                            .GetValue(tableSo.GetLowerBound(0))},
                                new object[]{((System.Array)indSo.GetValue(deepCount))
                                            .GetValue(tableSo.GetUpperBound(0)), tableSo
                                            .GetValue(tableSo.GetUpperBound(0))}};
                        }
                        break;

                        #endregion
                }
            }

            // Reached past the last dimension and from Bounds above the last one.
            return null;
        }

        /// <summary>
        /// Расчет complex интерполяции Ldzeta - левый дзета, Rdzeta - правый дзета =>
        /// Complex
        /// </summary>
        /// <param name="JaggedL">Левый массив массивов[0][]- индексы Х расчет complex, 
        /// [1][]- значения таблицы в этом диапазоне</param>
        /// <param name="JaggedR">Правый массив массивов[0][]- индексы Х расчет complex, 
        /// [1][]- значения таблицы в этом диапазоне</param>
        /// <param name="Lambda">Неопределенное число - отношение дельт слева к дельтам справа из 
        /// процедуры CalcDzeta</param>
        /// <param name="LP">Левые проценты, для прогресирующего расчета в допустимых границах</param>
        /// <param name="RP">Правые проценты, для прогресирующего расчета в допустимых границах</param>
        /// <returns></returns>
        public static object ComplexInterp(ref System.Array JaggedL, ref System.Array JaggedR, object Lambda, double LP, double RP)
        {
            // Each input is a [nodes, values] pair as built by Multiple mode.
            System.Array Xa = (System.Array)JaggedL.GetValue(0);
            System.Array Ya = (System.Array)JaggedL.GetValue(1);
            System.Array Xb = (System.Array)JaggedR.GetValue(0);
            System.Array Yb = (System.Array)JaggedR.GetValue(1);

            int leftDim = Ya.GetLength(0);
            int rightDim = Yb.GetLength(0);

            System.Array Xsmall, Xbig, Ybaseline, Ychange;
            double k, CorDegree;
            // The list with more values gives the grid nodes and the baseline values, the left one
            // on a tie; the other list's values are resampled. k weights the baseline: Lambda when
            // the right list is the grid, 1/Lambda when the left one is.
            if (leftDim < rightDim)
            {
                Xsmall = Xb;
                Xbig = Xa;
                Ybaseline = Yb;
                Ychange = Ya;
                k = (double)Lambda;
                CorDegree = 1;
            }
            else
            {
                Xbig = Xb;
                Xsmall = Xa;
                Ybaseline = Ya;
                Ychange = Yb;
                k = 1 / (double)Lambda;
                CorDegree = 1;
            }

            int Xsmall_lb, Xsmall_ub;
            Xsmall_lb = Xsmall.GetLowerBound(0);
            Xsmall_ub = Xsmall.GetUpperBound(0);

            int Ychange_lb, Ychange_ub;
            Ychange_lb = Ychange.GetLowerBound(0);
            Ychange_ub = Ychange.GetUpperBound(0);

            System.Type _TypeMatr = typeof(object);
            int[] LenMatr = { 2 };
            int[] LBoundMatr = { 0 };
            System.Array AMatrix = System.Array.CreateInstance(_TypeMatr, LenMatr, LBoundMatr), tBuildInArray;

            int[] LenTBIA, LBoundTBIA;

            // AMatrix is the result pair: slot 0 for nodes and slot 1 for values, each sized and
            // based like the grid nodes.
            for (int i = AMatrix.GetLowerBound(0); i <= AMatrix.GetUpperBound(0); i++)
            {
                tBuildInArray = AMatrix;

                LenTBIA = new int[] { Xsmall_ub - Xsmall_lb + 1 };
                LBoundTBIA = new int[] { Xsmall_lb };
                tBuildInArray.SetValue(System.Array.CreateInstance(_TypeMatr, LenTBIA, LBoundTBIA), i);
            }

            object mappedNode, mappedValue;

            // Each grid node is mapped linearly from the grid's span onto the span of the other
            // list's nodes at the resampled values' bounds; e.g. grid 0, 5, 10 onto span 2..6
            // gives 2, 4, 6.
            for (int t = 0; t <= Xsmall_ub - Xsmall_lb; t++)
            {
                mappedNode = ((double)Xsmall.GetValue(t + Xsmall_lb) - (double)Xsmall.GetValue(Xsmall_lb)) *
                        ((double)Xbig.GetValue(Ychange_ub) - (double)Xbig.GetValue(Ychange_lb)) /
                            ((double)Xsmall.GetValue(Xsmall_ub) - (double)Xsmall.GetValue(Xsmall_lb)) +
                        (double)Xbig.GetValue(Ychange_lb);

                ((System.Array)AMatrix.GetValue(0)).SetValue(mappedNode, t + Xsmall_lb);
            }

            // Wrapped as a one-dimension index so CalcDzeta reads it as ind[0].
            System.Array xbigIndex = new object[] { Xbig };

            for (int i = 0; i <= Xsmall_ub - Xsmall_lb; i++)
            {
                // The resampled list is evaluated at each mapped node in one dimension, under the
                // LP and RP limits.
                mappedValue = CalcDzeta(ProviderFlag.Single, new object[] { LP }, new object[] { RP }, new object[] {
                                             ((System.Array)AMatrix.GetValue(0)).GetValue(i + Xsmall_lb) },
                                             ref xbigIndex, ref Ychange, 0);

                ((System.Array)AMatrix.GetValue(1)).SetValue(mappedValue, i + Xsmall_lb);
            }

            // интерполируем баланс оставляем матр на этот раз узлы и значение

            for (int j = Xsmall_lb; j <= Xsmall_ub; j++)
            {
                ((System.Array)AMatrix.GetValue(0)).SetValue(((double)((System.Array)AMatrix.GetValue(0)).GetValue(j) *
                (CorDegree) + (double)Xsmall.GetValue(j) *
                (k)) / (1 + k * CorDegree), j);//node

                ((System.Array)AMatrix.GetValue(1)).SetValue(((double)((System.Array)AMatrix.GetValue(1)).GetValue(j) *
                (CorDegree) + (double)Ybaseline.GetValue(j) *
                (k)) / (1 + k * CorDegree), j);
            }

            // Nodes and values have been blended as (mapped + baseline·k)/(1 + k), CorDegree being
            // 1; e.g. k = 0.25, mapped 10 and baseline 20 give 15/1.25 = 12.
            return AMatrix;
        }

        /// <summary>
        /// Поулчение уравнения прямой по границам
        /// </summary>
        /// <param name="X0Y0X1Y1X">Координаты двух точек X0Y0X1Y1 и точка внутри координатного 
        /// пространства</param>
        public static object LinearInterpolate(object[] X0Y0X1Y1X)
        {
            // Arguments are read in order x0, y0, x1, y1, x, and each must be a boxed double for
            // the unboxing casts to succeed.
            double _x0 = (double)X0Y0X1Y1X[0];
            double _y0 = (double)X0Y0X1Y1X[1];
            double _x1 = (double)X0Y0X1Y1X[2];
            double _y1 = (double)X0Y0X1Y1X[3];
            double _x = (double)X0Y0X1Y1X[4];

            // Slope-intercept form of the line through both points: it yields y0 at x0 and y1 at
            // x1.
            double _y = (_y1 - _y0) / (_x1 - _x0) * _x + (_x1 * _y0 - _x0 * _y1) / (_x1 - _x0);
            // Negative results from two positive endpoints become 0; e.g. points (0, 1) and (1,
            // 0.5) at x = 3 give -0.5, returned as 0.
            if (_y0 > 0 && _y1 > 0 && _y < 0)
            {
                _y = 0;
            }

            return _y;
        }

        /// <summary>
        /// Searches values[i] in ind[i] for each dimension and stores the fraction from SSingle's
        /// comparisons in Value; the slope fields stay null.
        /// </summary>
        public Bracket[] getInds(object[] values, ref System.Array ind)
        {
            // Array.CreateInstance with a length makes a zero-based array, so the cast to
            // Bracket[] holds; unfilled entries keep all fields null.
            Bracket[] brackets = (Bracket[])System.Array
                                .CreateInstance(typeof(Bracket), values.GetLength(0));//в список

            System.Array nodes;

            object fraction;

            for (int i = 0; i < values.Length; i++)//проходим по всем значения
            {
                nodes = (System.Array)ind.GetValue(i);//полюс со значениями

                fraction = SSingle.F1CompF2(values[i], nodes.GetValue(
                                                    nodes.GetLowerBound(0)),
                                                    nodes.GetValue(
                                                    nodes.GetLowerBound(0) + 1),
                                                    SSingle.Less);//если меньше первого в
                //обоих массивах то мы в плохих границах

                if (fraction != null)
                {
                    // The fraction goes with the first and second node indices in LowIndex and
                    // MidIndex.
                    brackets[i] = new Bracket(
                                    (double)fraction, nodes.GetLowerBound(0),
                                                nodes.GetLowerBound(0) + 1, null);
                    continue;
                }


                fraction = SSingle.F1CompF3(values[i],
                                    nodes.GetValue(
                                nodes.GetUpperBound(0) - 1),
                                    nodes.GetValue(
                                nodes.GetUpperBound(0)), SSingle.More);

                if (fraction != null)
                {
                    // Here the fraction goes with the last two node indices in MidIndex and
                    // HighIndex.
                    brackets[i] = new Bracket(
                                    (double)fraction, null, nodes.GetUpperBound(0) - 1,
                                                nodes.GetUpperBound(0));
                    continue;
                }

                // Otherwise the first pair giving a non-null fraction decides: exact hits put the
                // node in MidIndex, other fractions give the cell j..j+1.
                for (int j = nodes.GetLowerBound(0); j < nodes.GetUpperBound(0); j++)// проходим цикл по
                    //элементам, начиная с минимального

                {
                    fraction = SSingle.F1CompF3(values[i],
                                    nodes.GetValue(j),
                                    nodes.GetValue(j + 1), SSingle.Less);

                    if (fraction != null)//в данном случае всегда истина
                    {
                        if (FSingle.F1EqualF2((double)fraction, 1))
                            //в момент равенства с левм значением
                        {
                            brackets[i] = new Bracket(fraction, null, j, null);
                            break;
                        }
                        if (FSingle.F1EqualF2((double)fraction, 0))
                            //в момент равенства с правм значением
                        {
                            brackets[i] = new Bracket(
                                            (double)fraction, null, j + 1, null);
                            break;
                        }
                        brackets[i] = new Bracket((double)fraction, j,
                                                  null, j + 1);
                        break;

                    }
                }
            }
            return brackets;
        }

        public void Start()
        {

        }
    }
    /// <summary>
    /// Mode selector for CalcDzeta: Single returns a scalar, Multiple a [nodes, values] pair,
    /// Bounds the first and last points of a one-dimensional table.
    /// </summary>
    public enum ProviderFlag : int
    {
        Single,
        Multiple,
        Bounds
    }
}

/*
 * Builds fixed lookup data from hard-coded doubles boxed in nested object arrays. Each init method
 * fills two out parameters: a set of index grids and the values laid out against them. Some
 * methods pass grids or value blocks through CSingle.createArray with an integer argument before
 * returning them, while others hand back the raw nested arrays, so different methods return
 * different shapes. The class has no fields, so the init methods can be called in any order and
 * each call allocates new literal arrays. DescendByIndexes is a static recursive walk that follows
 * a list of indexes through such nested arrays one level at a time.
 */
using System;
using CommonUse;

namespace TableSeeker
{
    /// <summary>
    /// Holds no instance state; each method works only on its parameters and the literals it
    /// declares.
    /// </summary>
    public class SampleTables
    {
        /// <summary>
        /// The signature matches thirdCast, so a ThirdCast instance can be bound to it; counter is
        /// passed by ref, which lets a target replace the caller's array reference.
        /// </summary>
        public delegate void ThirdCast(ref System.Array counter, int index);
        /// <summary>
        /// Reads the element at index and stores it back at the same index of counter; an index
        /// outside the bounds of a one-dimensional counter makes GetValue throw before anything is
        /// written.
        /// </summary>
        public void thirdCast(ref Array counter, int index) { counter.SetValue(counter.GetValue(index), index); }

        /// <summary>
        /// Takes no arguments and sets nothing, since the class has no fields to prepare.
        /// </summary>
        public SampleTables()
        {
        }

        /// <summary>
        /// Three grids of 9, 7 and 9 values. The nine value blocks match the first grid's nine
        /// entries in count, and every row in every block holds nine values, the length of the
        /// third grid.
        /// </summary>
        public void init38s30(out Array indexGrids,out Array valueTables)
        {
            object[] tables;
            object indexData; 
            // All three grids ascend in steps of 0.1: from 0.2 to 1.0, from 0.2 to 0.8, and from
            // 0.1 to 0.9.
            indexData = new object[] { new object[] { 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0 }, new object[] { 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8 }, 
            new object[] { 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9 }};
            // Among the methods here, only this one runs its grids through createArray;
            // init4639s30 returns the same three grids raw.
            indexGrids = CSingle.createArray(ref indexData, 0);
            // Blocks hold 3, 4, 4, 6, 7, 5, 5, 5 and 5 rows. Within a row, values start small and
            // positive and fall toward the last column, often steeply; the fourth block's first
            // row, for example, ends at -100.
            tables = new object[] {
                new object[] {
                          new object[] { 0.3, 0.3, 0.3, 0.3, 0.3, 0.2, 0d, -0.5, -4d }, 
                          new object[] { 0.3, 0.3, 0.3, 0.3, 0.3, 0.3, 0.3, -0.1, -2.8 },
                          new object[] { 0.4, 0.4, 0.4, 0.4, 0.4, 0.4, 0.4, 0.3, -2.3 }
                      }, 
                new object[]  {
                           new object[] { 0.3, 0.3, 0.3, 0.3, 0.3, -0.2, -0.1, -2.1, -15d }, 
                           new object[] { 0.3, 0.3, 0.3, 0.3, 0.3, 0.2, -0.1, -1.4, -11d }, 
                           new object[] { 0.3, 0.3, 0.3, 0.3, 0.3, 0.2, 0.0, -1.0, -8d },
                           new object[] { 0.4, 0.4, 0.4, 0.4, 0.4, 0.3, 0.1, 0.6, -7d }
                       }, 
                new object[]  {
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, 0d, -0.9, -4.6, -28d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, 0d, -0.6, -3.2, -20d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, 0d, -0.4, -2.4, -14d },
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, 0d, -0.4, -2.4, -14d }
                       }, 
                new object[]  {
                           new object[] { 0.2, 0.2, 0.2, 0.1, -0.3, -1.3, -5.4, -19d, -100d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.1, -0.1, -0.9, -3.4, -13.6, -75d },   
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0d, -0.5, -2.1, -8.1, -46d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, -0.1, -1.1, -4.7, -30d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, -0.1, -0.9, -4.1, -24d },
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.0, 0.0, -0.8, -3.8, -23d }
                       }, 
                new object[]  {
                           new object[] { 0.2, 0.2, 0.1, -0.1, -0.1, -3d, -8d, -26d, -140d }, 
                           new object[] { 0.2, 0.2, 0.2, 0d, -0.6, -2.1, -6.8, -23d, -125d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.1, -0.2, -1.5, -5d, -17d, -96d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.1, -0.1, -0.8, -2.5, -10d, -57d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, -0.2, -1.2, -6.3, -40d },
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, -0.1, -1.2, -5.4, -36d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, 0d, -1d, -4.5, -31d }
                       }, 
                new object[]  {
                           new object[] { 0.2, 0.2, 0d, -0.4, -1.5, -4d, -12d, -38d, -200d }, 
                           new object[] { 0.2, 0.2, 0.2, 0d, -0.6, -2.5, -8d, -28d, -150d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.1, -0.3, -1.9, -7d, -25d, -140d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.1, -0.2, -1.3, -5d, -16d, -91d },
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, -0.3, -1.6, -7d, -49d }
                       }, 
                new object[]  {
                           new object[] { 0.2, 0.2, 0d, -0.5, -2d, -5.6, -16d, -52d, -278d }, 
                           new object[] { 0.2, 0.2, 0.1, -0.1, -1.1, -3.4, -10d, -35d, -192d }, 
                           new object[] { 0.2, 0.2, 0.2, 0d, -0.7, -2.8, -9d, -30d, -173d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.1, -0.3, -1.8, -6d, -20d, -115d },
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, -0.4, -2.3, -10d, -64d }
                       }, 
                new object[]  {
                           new object[] { 0.2, 0.2, 0d, -0.6, -2.8, -8.3, -23d, -74d, -387d }, 
                           new object[] { 0.2, 0.2, 0.1, -0.2, -1.6, -5.3, -15d, -48d, -266d }, 
                           new object[] { 0.2, 0.2, 0.2, 0d, -1d, -3.5, -11d, -36d, -206d }, 
                           new object[] { 0.2, 0.2, 0.2, 0.1, -0.3, -2d, -7d, -24d, -137d },
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, -0.4, -2.3, -12d, -80d }
                       }, 
                new object[]  {
                           new object[] { 0.2, 0.2, -0.4, -1.8, -5.2, -13d, -34d, -105d, -540d }, 
                           new object[] { 0.2, 0.2, 0d, -0.8, -3.2, -8.4, -23d, -71d, -375d }, 
                           new object[] { 0.2, 0.2, 0.1, 0.2, -1.6, -5d, -14d, -47d, -255d }, 
                           new object[] { 0.2, 0.2, 0.2, 0d, -0.5, -2.2, -8d, -26d, -155d },
                           new object[] { 0.2, 0.2, 0.2, 0.2, 0.1, -0.5, -2.8, -15d, -100d }
                       }
            };
            // Each block's createArray argument pairs with its row count: 4+3, 3+4, 3+4, 1+6 and
            // 0+7 all give 7, the length of the second grid, while the last four blocks use 0 with
            // 5 rows.
            object[] converted = new object[9];
            // The ref argument is the array slot itself, so createArray can replace tables[0] in
            // place; converted keeps only the value that createArray returns.
            converted[0] = CSingle.createArray(ref tables[0], 4);
            converted[1] = CSingle.createArray(ref tables[1], 3);
            converted[2] = CSingle.createArray(ref tables[2], 3);
            converted[3] = CSingle.createArray(ref tables[3], 1);
            converted[4] = CSingle.createArray(ref tables[4], 0);
            converted[5] = CSingle.createArray(ref tables[5], 0);
            converted[6] = CSingle.createArray(ref tables[6], 0);
            converted[7] = CSingle.createArray(ref tables[7], 0);
            converted[8] = CSingle.createArray(ref tables[8], 0);
            // valueTables receives the converted blocks, not the raw literals.
            valueTables = converted;
        }

        /// <summary>
        /// One grid of seven ascending points from 0 to 1, with seven matching values. Neither is
        /// passed through createArray, and valueTables is a flat array of boxed doubles rather than
        /// an array of rows.
        /// </summary>
        public void init1s(out Array indexGrids,out Array valueTables)
        {
            indexGrids = new object[] { new object[] { 0d, 0.002, 0.01, 0.05, 0.2, 0.5, 1d }  };
            // The last two values are both 0.72, so the values stay flat between grid points 0.5
            // and 1.
            valueTables = new object[] { 0.5, 0.51, 0.52, 0.65, 0.66, 0.72, 0.72 };
        }

        /// <summary>
        /// Returns both grids and the 8 by 9 table as raw nested object arrays, with no createArray
        /// step.
        /// </summary>
        public void init3(out Array indexGrids,out Array valueTables)
        {
            // The first grid has eight values, one per row of valueTables. The second has nine values,
            // one per column.
            indexGrids = new object[] {
                  new object[] { 0.025, 0.05, 0.075, 0.1, 0.15, 0.25, 0.6, 1d }, 
                  new object[] { 0d, 10d, 20d, 30d, 40d, 60d, 100d, 140d, 180d }
              };
            // Every row starts at 1.0 and ends at 0.5. The middle columns dip lower as the rows go
            // down; the sixth column, for example, falls from 0.8 in the first row to 0.10 in the
            // last.
            valueTables = new object[] {
                        new object[] { 1.0, 0.96, 0.93, 0.9, 0.86, 0.8, 0.69, 0.59, 0.5 }, 
                        new object[] { 1.0, 0.93, 0.86, 0.80, 0.75, 0.67, 0.59, 0.53, 0.5 }, 
                        new object[] { 1.0, 0.87, 0.75, 0.65, 0.58, 0.5, 0.48, 0.49, 0.5 }, 
                        new object[] { 1.0, 0.82, 0.67, 0.55, 0.48, 0.41, 0.41, 0.44, 0.5 }, 
                        new object[] { 1.0, 0.78, 0.58, 0.43, 0.33, 0.25, 0.27, 0.35, 0.5 }, 
                        new object[] { 1.0, 0.68, 0.45, 0.30, 0.22, 0.16, 0.22, 0.34, 0.5 }, 
                        new object[] { 1.0, 0.46, 0.27, 0.18, 0.14, 0.13, 0.21, 0.33, 0.5}, 
                        new object[] { 1.0, 0.33, 0.20, 0.14, 0.11, 0.10, 0.18, 0.30, 0.5 }
                    };
        }

        /// <summary>
        /// Two raw grids of 9 and 7 values, and nine value rows, which matches the first grid's
        /// nine points in count.
        /// </summary>
        public void init44i(out Array indexGrids,out Array valueTables)
        {
            indexGrids = new object[] { new object[] { 1.5, 2.0, 2.5, 3.0, 3.5, 4.0, 4.5, 5d, 6d}, new object[] { 1.6, 1.8, 2.2, 2.6, 3.0, 3.4, 3.8 } };
            // The rows are ragged. The first four rows, of 2, 3, 4 and 5 values, stay raw. The
            // last five rows, of 5, 6, 6, 6 and 5 values, go through createArray with arguments 1,
            // 1, 1, 1 and 2, giving sums of 6, 7, 7, 7 and 7. Here createArray receives a new
            // array directly rather than a ref slot. The seventh and eighth rows hold identical
            // values.
            valueTables = new object[] {
                                         new object[] { 0.13, 0.20 }, 
                                         new object[] { 0.12, 0.15, 0.28 }, 
                                         new object[] { 0.08, 0.12, 0.20, 0.35 }, 
                                         new object[] { 0.07, 0.10, 0.17, 0.27, 0.38 }, 
                                         CSingle.createArray(new object[] { 0.08, 0.14, 0.22, 0.32, 0.43}, 1),
                                         CSingle.createArray(new object[] { 0.08, 0.12, 0.17, 0.25, 0.35, 0.45 }, 1), 
                                         CSingle.createArray(new object[] { 0.08, 0.10, 0.13, 0.18, 0.25, 0.34 }, 1), 
                                         CSingle.createArray(new object[] { 0.08, 0.10, 0.13, 0.18, 0.25, 0.34 }, 1), 
                                         CSingle.createArray(new object[] { 0.08, 0.11, 0.13, 0.17, 0.20 }, 2)
                                 };
        }

        /// <summary>
        /// Uses the same three grids as init38s30 but returns them raw. Its nine blocks hold 3, 3,
        /// 3, 6, 5, 5, 5, 5 and 5 rows, and their values rise from large negatives to a plateau
        /// between 0.4 and 1.0, the opposite direction to init38s30.
        /// </summary>
        public void init4639s30(out Array indexGrids,out Array valueTables)
        {
            object[] tables;
            indexGrids = new object[] { new object[] { 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9, 1.0 }, new object[] { 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8 }, 
            new object[] { 0.1, 0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8, 0.9 }};
            // Not every row has nine values. In blocks five to nine the first row has six values,
            // the second row of block five has seven, and the second row of block eight has nine.
            // These short rows hold fewer entries than the third grid's nine points.
            tables = new object[] {
                new object[] {
                      new object[] { -150.0, -27d, -8d, -2.6, -0.6, 0.0, 0.2, 0.4,0.4 }, 
                      new object[] { -210d, -39d, -12d, -4d, -1.2, -0.1, 0.2, 0.4,0.4 }, 
                      new object[] { -292d, -54d, -17d, -5.4, -1.7, -0.1, 0.2, 0.4,0.4 }
                  }, 
                new object[] {
                          new object[] { -87d, -15d, -4d, -1.2, -0.1, 0.2, 0.3, 0.4,0.4 }, 
                          new object[] { -103d, -18d, -5d, -1.4, -0.2, 0.1, 0.3, 0.4,0.4 }, 
                          new object[] { -160d, -29d, -8d, -2.4, -0.4, 0.1, 0.3, 0.4,0.4 }
                      }, 
                new object[] {
                          new object[] { -65d, -12d, -3.2, -0.8, 0.0, 0.2, 0.4, 0.4, 0.4 }, 
                          new object[] { -76d, -13d, -3.3, -0.8, 0.0, 0.2, 0.3, 0.4, 0.4 }, 
                          new object[] { -103d, -17d, -4.6, -0.8, 0.0, 0.2, 0.3, 0.4, 0.4 }
                      }, 
                new object[]  {
                           new object[] { -11.7, -1d, 0.6, 0.8, 1.0, 1.0, 1.0, 1.0, 1.0 }, 
                           new object[] { -22.4, -2.4, 0.5, 0.8, 0.9, 0.9, 0.9, 0.9, 0.9 }, 
                           new object[] { -38d, -6.3, -1.2, 0.2, 0.5, 0.7, 0.7, 0.7, 0.7 }, 
                           new object[] { -52d, -9d, -2.5, -0.6, 0d, 0.2, 0.3, 0.4, 0.4 }, 
                           new object[] { -70d, -12d, -3d, -0.8, 0d, 0.2, 0.3, 0.4, 0.4 }, 
                           new object[] { -77d, -15d, -4d, -0.8, 0d, 0.2, 0.3, 0.4, 0.4 }
                       }, 
                new object[] {
                          new object[] { -4.2, -.2, 0.6, 0.9, 1.0, 1.0 }, 
                          new object[] { -10.4, -0.8, 0.6, .90, 1.0, 1.0, 1.0 }, 
                          new object[] { -18d, -1.8, 0.4, 0.8, .90, .90, .90, .90, .90 }, 
                          new object[] { -30d, -6.0, -0.1, 0.5, .70, .70, .70, .70, .70 }, 
                          new object[] { -45d, -8.1, -2.3, -0.6, 0.0, 0.2, 0.3, 0.4, 0.4 }
                      }, 
                new object[]  {
                           new object[] { -3.8, -0.1, 0.7, .90, 1.0, 1.0 }, 
                           new object[] { -9d, -0.6, 0.7, .90, 1.0, 1.0, 1.0, 1.0 ,1.0 }, 
                           new object[] { -16d, -1.2, 0.6, 0.8, .90, .90, .90, .90 ,.90 }, 
                           new object[] { -25d, -4.7, 0.0, 0.6, .70, .70, .70, .70 ,.70 }, 
                           new object[] { -40d, -7.2, -2d, -0.6, 0.0, 0.2, 0.3, 0.4 ,0.4 }
                      }, 
                new object[] {
                          new object[] { -3.2, 0.1, 0.7, .90, 1.0, 1.0 }, 
                          new object[] { -8d, -0.4, 0.7, .90, 1.0, 1.0 ,1.0, 1.0 ,1.0 }, 
                          new object[] { -14d, -0.5, 0.6, 0.8, .90 ,.90, .90, .90 ,.90 }, 
                          new object[] { -23d, -3.5, 0.1, 0.6, .70, .70, .70, .70 ,.70 }, 
                          new object[] { -36d, -6.8, -1.8, -0.4, 0.0, 0.2, 0.3, 0.4 ,0.4 }
                      }, 
                new object[] {
                          new object[] { -2.5, 0.2, 0.8, 1.0, 1.0 ,1.0 }, 
                          new object[] { -6.3, -0.1, 0.8, 1.0, 1.0, 1.0 ,1.0, 1.0 ,1.0 }, 
                          new object[] { -12d, -0.1, 0.7, 0.8, .90, .90, .90, .90 ,.90 }, 
                          new object[] { -19d, -2.5, 0.2, 0.6, .70, .70, .70, .70 ,.70 }, 
                          new object[] { -33d, -5.9, -1.4, -0.2, 0.1, 0.2, 0.3, 0.4 ,0.4 }
                      }, 
                new object[]  {
                           new object[] { -2.0, 0.3, 0.9, 1.0, 1.0 ,1.0 }, 
                           new object[] { -5.4, 0.2, 0.9, 1.0, 1.0, 1.0 ,1.0, 1.0 ,1.0 }, 
                           new object[] { -10d, -0.4, 0.7, .90, .90, .90, .90, .90 ,.90 }, 
                           new object[] { -15d, -1.4, 0.3, 0.6, .70, .70, .70, .70, .70 }, 
                           new object[] { -30d, -5.0, -1.1, -0.1, 0.1, 0.3, 0.4, 0.4, 0.4 }
                      }
            };
            // Arguments 4, 4, 4 and 1, paired with blocks of 3, 3, 3 and 6 rows, again sum to 7,
            // the second grid's length; the five-row blocks use 0.
            object[] converted = new object[9];
            converted[0] = CSingle.createArray(ref tables[0], 4);
            converted[1] = CSingle.createArray(ref tables[1], 4);
            converted[2] = CSingle.createArray(ref tables[2], 4);
            converted[3] = CSingle.createArray(ref tables[3], 1);
            converted[4] = CSingle.createArray(ref tables[4], 0);
            converted[5] = CSingle.createArray(ref tables[5], 0);
            converted[6] = CSingle.createArray(ref tables[6], 0);
            converted[7] = CSingle.createArray(ref tables[7], 0);
            converted[8] = CSingle.createArray(ref tables[8], 0);
            valueTables = converted;
        }

        /// <summary>
        /// Walks down the nested arrays, taking indexes[level] at each level. It stops when
        /// level reaches the last position of indexes, so the final index is never applied. For
        /// example, indexes {2, 0, 5} descends through element 2 and then element 0 before
        /// returning. Nothing is returned or printed, so the only observable effects are the
        /// exceptions listed below.
        /// </summary>
        public static void DescendByIndexes(ref Array myArr, ref int[] indexes, int level)
        {
            // Precondition: level must start at or below the upper bound. Starting above it
            // skips this exit, and the recursion continues until an indexes access falls out of
            // range.
            if (level == indexes.GetUpperBound(0))
            {
                // An indexes array of length one exits here at once, because its upper bound is 0.
                // An empty array has upper bound -1, so level 0 misses this exit and reading
                // indexes[0] throws IndexOutOfRangeException.
                return;
            }
            else
            {
                // GetValue(int) requires myArr to be one-dimensional. The cast throws
                // InvalidCastException when the element is not itself an Array, such as a boxed
                // double at a leaf of the literal tables. A null element passes the cast, and the
                // next level then fails when it calls GetValue on it.
                Array subArray = (Array)myArr.GetValue(indexes[level]);
                // ++level passes level+1 and also increments the local copy, which is not read
                // afterwards. Reassigning subArray inside the recursive call would not reach the
                // caller's myArr, and this method never replaces myArr itself.
                TableSeeker.SampleTables.DescendByIndexes(ref subArray, ref indexes, ++level);
            }
        }

        /// <summary>
        /// The body is empty, so none of the ref arguments change and a call returns without doing
        /// anything.
        /// </summary>
        public void setValueToArray(ref Array dataIndex, ref Array destArray, int Dim, ref Array sourceArray, int index)
        {

        }
    }
}

using System;
using TableSeeker;
using Xunit;
using ZENNEFEN.DataSets;

namespace SVent.Tests
{
	/// <summary>
	/// Табличные коэффициенты местных сопротивлений: линейная интерполяция MSeeker
	/// по сетке InSet и значениям OutSet, разобранным так же, как ComplectsHolder разбирает базу узлов.
	/// </summary>
	public class MSeekerTests
	{
		static Array Row(string csv) { return ComplectsHolder.createArray(csv.Split(','), 0); }

		static object Calc(Array ind, Array table, params double[] x)
		{
			object[] lp = new object[x.Length], rp = new object[x.Length], xv = new object[x.Length];
			for (int i = 0; i < x.Length; i++) { lp[i] = 0.1; rp[i] = 0.1; xv[i] = x[i]; }
			return MSeeker.CalcDzeta(ProviderFlag.Single, lp, rp, xv, ref ind, ref table, 0);
		}

		[Fact]
		public void OneDimension_InsideOnNodeAtEdgeAndBeyond()
		{
			Array ind = new Array[] { Row("100,200,400,800") };
			Array table = Row("0.35,0.30,0.25,0.21");

			Assert.Equal(0.30, Convert.ToDouble(Calc(ind, table, 200)), 6);
			Assert.Equal(0.325, Convert.ToDouble(Calc(ind, table, 150)), 6);
			// до 0.1 крайней ячейки таблица продолжается линейно
			Assert.Equal(0.355, Convert.ToDouble(Calc(ind, table, 90)), 6);
			// дальше значения нет
			object beyond = Calc(ind, table, 10);
			Assert.True(beyond == null || double.IsNaN(Convert.ToDouble(beyond)));
		}

		[Fact]
		public void TwoDimensions_Bilinear()
		{
			Array ind = new Array[] { Row("0.2,0.5,0.8"), Row("0.2,0.5,1.0") };
			Array table = new Array[] { Row("1.2,0.9,0.7"), Row("1.0,0.8,0.6"), Row("0.9,0.7,0.5") };

			Assert.Equal(0.8, Convert.ToDouble(Calc(ind, table, 0.5, 0.5)), 6);
			// середина между узлами по обеим осям: (1.2+0.9+1.0+0.8)/4
			Assert.Equal(0.975, Convert.ToDouble(Calc(ind, table, 0.35, 0.35)), 6);
			object beyond = Calc(ind, table, 0.5, 3.0);
			Assert.True(beyond == null || double.IsNaN(Convert.ToDouble(beyond)));
		}

		/// <summary>
		/// Строка 0.5 короче сетки (нет значения при 1.0), поэтому за правым краем по первой оси
		/// смешиваются две соседние строки. Значения зависят только от первой оси (−1 на единицу):
		/// 0.82 — это 0.8 плюс 0.02 (меньше 0.1 ячейки), значит 0.7 − 0.02.
		/// </summary>
		[Fact]
		public void TwoDimensions_BeyondRightEdgeWithOneSliceShort()
		{
			Array ind = new Array[] { Row("0.2,0.5,0.8"), Row("0.2,0.5,1.0") };
			Array table = new Array[] { Row("1.3,1.3,1.3"), Row("1.0,1.0"), Row("0.7,0.7,0.7") };

			Assert.Equal(0.68, Convert.ToDouble(Calc(ind, table, 0.82, 0.9)), 6);
		}

		/// <summary>
		/// Четыре измерения: в первом срезе средний подсрез не считается (строки короче сетки),
		/// соседние с ним считаются. Срезы постоянны (1 и 2), середина между ними — 1.5.
		/// </summary>
		[Fact]
		public void FourDimensions_SubSlicesAlternateComputable()
		{
			Array ind = new Array[] { Row("1,2"), Row("1,2,3"), Row("1,2"), Row("1,2,3") };
			Func<string, Array> sub = csv => new Array[] { Row(csv), Row(csv) };
			Array table = new Array[] {
				new Array[] { sub("1,1,1"), sub("1,1"), sub("1,1,1") },
				new Array[] { sub("2,2,2"), sub("2,2,2"), sub("2,2,2") } };

			Assert.Equal(1.5, Convert.ToDouble(Calc(ind, table, 1.5, 1.5, 1.5, 2.5)), 6);
		}

		/// <summary>
		/// Массив для таблиц переносится с любой нижней границы (1 у массивов COM) на заданную без
		/// сдвига элементов — обоими вариантами createArray.
		/// </summary>
		[Fact]
		public void CreateArray_OneBasedSource_KeepsOrder()
		{
			Array oneBased = Array.CreateInstance(typeof(object), new[] { 3 }, new[] { 1 });
			for (int i = 1; i <= 3; i++) oneBased.SetValue(0.1 * i, i);
			object source = oneBased;
			foreach (Array a in new[] { CommonUse.CSingle.createArray(ref source, 0), CommonUse.CSingle.createArray(source, 0) })
			{
				Assert.Equal(0, a.GetLowerBound(0));
				Assert.Equal(new object[] { 0.1, 0.2, 0.1 * 3 }, new[] { a.GetValue(0), a.GetValue(1), a.GetValue(2) });
			}
		}
	}
}

using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using PRESENTATION;
using Xunit;
using ZENNEFEN;
using ZENNEFEN.DataSets;

namespace SVent.Tests
{
	/// <summary>Окно выбора узла, открытое красной кнопкой панели элемента.</summary>
	[Collection("App")]
	public class KnotChooserTests : IDisposable
	{
		readonly MainForm form = App.Start();
		readonly ElementParam panel;
		readonly KnotChooser chooser = KnotChooser.Instance;
		ListBox list { get { return App.Field<ListBox>(chooser, "lbKnotList"); } }

		public KnotChooserTests()
		{
			panel = App.Field<ElementParam>(form, "elementParam");
			App.NewSystem(form);
		}

		/// <summary>Простой после закрытия окна, как в программе, пока узел окна еще тот же.</summary>
		public void Dispose() { App.Call(chooser, "beforeIdle", null, EventArgs.Empty); }

		/// <summary>вентилятор → 1.1 X → 1.2 Z: перед 1.2 поворот; открыть выбор его узла.</summary>
		string[] OpenForBend()
		{
			App.Direction(panel, "bt_ApX");
			App.Direction(panel, "bt_ApZ");
			App.Call(panel, "btRedKnot_Click");
			App.Call(chooser, "beforeIdle", null, EventArgs.Empty);   // простой: параметры и предпросмотр
			return list.Items.Cast<object>().Select(o => o.ToString()).ToArray();
		}

		[Fact]
		public void Bend_ShowsParamsAndBook_AcceptChangesKnotAndItsLoss()
		{
			string[] listed = OpenForBend();
			App.Type(panel, "num_Q", "3000");
			Segment seg = (Segment)Chief.sVent.currentElement;
			App.Call(form, "miSimpleCalc_Click");
			float z = seg.Z;

			Assert.Equal(new[] { "4.Отвод 90 круглый", "42.Отвод 90 круглый сварной, нагнетание" }, listed);
			Control[] rd = App.Field<GroupBox>(chooser, "gbExtraParam").Controls.Find("tbR_D", false);
			Assert.Equal("1", rd.Single().Text);
			Assert.Equal("Справочник по отводам", chooser.t1);

			list.SelectedIndex = 1;
			App.Call(chooser, "beforeIdle", null, EventArgs.Empty);
			Assert.Equal("Справочник проектировщика", chooser.t1);
			Assert.StartsWith("№1.2: Z= 2.1 Па", App.Field<Label>(chooser, "lbTest").Text);
			App.Call(chooser, "btAcceptKnot_Click");
			Assert.Equal("42", panel[0, "KnotID"]);
			App.Call(form, "miSimpleCalc_Click");
			Assert.True(seg.Z > z + 1, seg.Z + " после " + z);   // Kmc 0.5 вместо 0.24 по таблице
		}

		/// <summary>Отвод 42, затем ветка прямоугольная: список короче прежнего, окно открывается на 41.</summary>
		[Fact]
		public void ShorterList_OpensOnItsKnot_AcceptSetsIt()
		{
			OpenForBend();
			// выбранный узел становится узлом группы по умолчанию: для других тестов вернем прежний
			XmlElement group = (XmlElement)((ComplectsHolder)Chief.Instance.knotsHolder).root.SelectSingleNode("Group[@Type='" + panel[0, "Convention"] + "']");
			string byDefault = group.GetAttribute("DefaultKnotID");
			try
			{
				list.SelectedIndex = 1;
				App.Call(chooser, "btAcceptKnot_Click");
				Chief.sVent.SelectSegmentAndFresh(Chief.sVent.FindSegmentByNum(1, 1));
				App.Call(form, "mnBranchToSquare_Click");
				App.Call(panel, "btBlackKnot_Click");
				App.Call(chooser, "beforeIdle", null, EventArgs.Empty);

				Assert.Equal(new object[] { "41.Отвод 90 прямоугольный" }, list.Items.Cast<object>());
				Assert.Equal(0, list.SelectedIndex);
				App.Call(chooser, "btAcceptKnot_Click");
				Assert.Equal("41", panel[4, "KnotID"]);
			}
			finally { group.SetAttribute("DefaultKnotID", byDefault); }
		}

		/// <summary>Текст вместо числа в параметре узла: предпросмотр сообщает о параметре, а не об ошибке формата.</summary>
		[Fact]
		public void TextInNumericParam_ReportedAsStoppedParam()
		{
			OpenForBend();
			GroupBox extra = App.Field<GroupBox>(chooser, "gbExtraParam");
			CheckBox byDefault = (CheckBox)extra.Controls.Find("cbR_D", false).Single();
			App.Messages.Clear();
			byDefault.Checked = false;
			try
			{
				extra.Controls.Find("tbR_D", false).Single().Text = "abc";
				App.Call(chooser, "beforeIdle", null, EventArgs.Empty);

				Assert.Contains(App.Messages, m => m.StartsWith("Остановлено вычисление R_D"));
			}
			finally { byDefault.Checked = true; }
		}

		/// <summary>
		/// Shift + красная кнопка строит новое окно выбора; когда сборщик мусора доходит до прежнего,
		/// одиночкой остается новое, и оно работает.
		/// </summary>
		[Fact]
		public void Recreated_OldOneFinalized_NewOneStays()
		{
			OpenForBend();
			App.Call(chooser, "btCancel_Click");
			chooser.KnotChooserForm.Close();                 // то, что делает btRedKnot_Click с Shift
			KnotChooser.Instance = null;
			KnotChooser.Instance.Bind(panel);
			KnotChooser live = KnotChooser.Instance;
			typeof(KnotChooser).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chooser, null);

			Assert.Same(live, KnotChooser.Instance);
			App.Call(panel, "btRedKnot_Click");
			App.Call(live, "beforeIdle", null, EventArgs.Empty);
			Assert.Equal(new object[] { "4.Отвод 90 круглый", "42.Отвод 90 круглый сварной, нагнетание" },
				App.Field<ListBox>(live, "lbKnotList").Items.Cast<object>());
			App.Call(live, "btCancel_Click");
		}

		[Fact]
		public void List_FollowsSystemPartAndSectionShape()
		{
			App.Call(form, "mn_Suck_Click");
			try
			{
				Assert.Equal(new[] { "4.Отвод 90 круглый", "43.Отвод 90 круглый, всасывание" }, OpenForBend());
				App.Call(form, "mn_KruglKvadr_Click", App.Menu(form, "mn_MakeKvadr"), EventArgs.Empty);
				App.Call(panel, "btRedKnot_Click");
				Assert.Equal(new object[] { "41.Отвод 90 прямоугольный" }, list.Items.Cast<object>());
			}
			finally
			{
				App.Call(chooser, "btCancel_Click");
				App.Call(form, "mn_Inflate_Click");
			}
		}
	}
}

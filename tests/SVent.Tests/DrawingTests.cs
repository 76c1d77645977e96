using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PRESENTATION;
using Xunit;
using ZENNEFEN;

namespace SVent.Tests
{
	/// <summary>Построение, выбор и правка схемы через обработчики, которые подключает программа.</summary>
	[Collection("App")]
	public class DrawingTests
	{
		readonly MainForm form = App.Start();
		readonly ElementParam panel;
		List<string> status { get { return App.Messages; } }
		ZENNEFEN.SVent s { get { return Chief.sVent; } }

		public DrawingTests()
		{
			panel = App.Field<ElementParam>(form, "elementParam");
			App.Messages.Clear();
			App.NewSystem(form);
			panel.mn_ChgMode_AddChg_Dirs_Click(App.Menu(form, "mn_AddDir"), EventArgs.Empty);
			// вентилятор → 1.1 X → 1.2 X → 1.3 Y → 1.4 X
			foreach (string b in new[] { "bt_ApX", "bt_ApX", "bt_ApY", "bt_ApX" }) App.Direction(panel, b);
		}

		Segment Seg(int n, int sub) { return (Segment)s.FindSegmentByNum(n, sub); }

		[Fact]
		public void Draw_AddInsertAndRedirect()
		{
			Assert.Equal(5, s.Elements.Count);
			Assert.Equal(1f, Seg(1, 3).dir3D.y);
			Assert.Same(Seg(1, 4), s.currentElement);

			panel.menuItem7_Click(App.Menu(form, "menuItem7"), EventArgs.Empty);   // Участок → Вставить новый → Перед текущим
			Assert.Equal(6, s.Elements.Count);

			panel.mn_ChgMode_AddChg_Dirs_Click(App.Menu(form, "mn_ChgDir"), EventArgs.Empty);
			App.Direction(panel, "bt_ApZ");
			Assert.Equal(6, s.Elements.Count);
			Assert.Equal(1f, ((Segment)s.currentElement).dir3D.z);
		}

		[Fact]
		public void Select_GraphClickAndGoToNumber()
		{
			GraphWindow graph = App.Field<GraphWindow>(form, "graphWindow");
			graph.ViewAll();
			Segment target = Seg(1, 2);
			// середина участка 1.2 в пикселях окна
			PointF a = Seg(1, 1).outPoint, b = target.outPoint;
			PointF mid = new PointF((a.X + b.X) / 2 * graph.scale + graph.origin.X, (a.Y + b.Y) / 2 * graph.scale + graph.origin.Y);
			App.Call(graph, "graphWindow_MouseDown", graph, new MouseEventArgs(MouseButtons.Left, 1, (int)mid.X, (int)mid.Y, 0));
			Assert.Same(target, s.currentElement);
			Assert.True((target.conditionType & ConditionType.Current) != 0);
			Assert.Equal(target.length.ToString("0.0", CommonUse.MyConfig.numberFormatInfo), panel.SegmentLength);

			BaseNumeric number = App.Field<BaseNumeric>(form, "tbUchNumber");
			number.NumericControl.Text = "1.3";
			App.Call(form, "mnGoUch_Click");
			Assert.Same(Seg(1, 3), s.currentElement);
			number.NumericControl.Text = "9";
			App.Call(form, "mnGoUch_Click");
			Assert.Contains("Не найден участок с № <9>", status);
			Assert.Same(Seg(1, 3), s.currentElement);
		}

		[Fact]
		public void Edit_LengthFlowSectionMaterial()
		{
			App.Type(panel, "num_Length", "7.5");
			int repaints = 0;
			ZENNEFEN.B.SomeChanged repainted = () => repaints++;
			CtrlUser.Instance.repaint += repainted;
			App.Type(panel, "num_Q", "500");
			CtrlUser.Instance.repaint -= repainted;
			Assert.True(repaints > 0);   // расход у конца участка в графическом окне обновляется сразу
			App.Type(panel, "numList_D", "250");
			Segment cur = (Segment)s.currentElement;
			Assert.Equal(7.5f, cur.length);
			Assert.Equal(500f, cur.q);
			// сечение меняется на всем участке одного сечения, расход суммируется к вентилятору
			Assert.Equal(250u, Seg(1, 1).cutOut.D);
			Assert.Equal(500f, Seg(1, 1).q);

			App.Type(panel, "num_Length", "");
			Assert.Equal(7.5f, cur.length);

			App.Call(form, "mn_KruglKvadr_Click", App.Menu(form, "mn_MakeKvadr"), EventArgs.Empty);
			App.Type(panel, "numList_B", "300");
			App.Type(panel, "numList_H", "200");
			Assert.False(cur.cutOut.isCircle);
			Assert.Equal(300u, cur.cutOut.B);
			Assert.Equal(200u, cur.cutOut.H);
		}

		/// <summary>
		/// Поля D, B, H на экране — текстовые поля со значением участка (список лежит под ними и
		/// открывается правой кнопкой); список материалов показывает их названия.
		/// </summary>
		[Fact]
		public void SectionFieldsAndMaterials_AsTheUserSeesThem()
		{
			App.Shown(form, () =>
			{
				NumericList d = App.Field<NumericList>(panel, "numList_D");
				// справа в поле — фон текстового поля, а не кнопка списка
				Func<NumericList, bool> fieldOnTop = n => 0 == App.Pixels(
					n.NumericControl.RectangleToScreen(new Rectangle(n.NumericControl.Width - 12, 4, 6, n.NumericControl.Height - 8)),
					c => c.ToArgb() != n.NumericControl.BackColor.ToArgb());
				Assert.Equal("630", d.NumericControl.Text);
				Assert.True(fieldOnTop(d));

				App.Call(form, "mn_KruglKvadr_Click", App.Menu(form, "mn_MakeKvadr"), EventArgs.Empty);
				NumericList b = App.Field<NumericList>(panel, "numList_B"), h = App.Field<NumericList>(panel, "numList_H");
				Assert.True(fieldOnTop(b) && fieldOnTop(h));
				// в списке B каждая ширина один раз; выбор из него доходит до участка и до поля
				Assert.Equal(new[] { "100", "150", "200", "250", "300", "400", "500", "600" },
					b.comboBox.Items.Cast<object>().Select(b.comboBox.GetItemText));
				b.comboBox.SelectedIndex = 4;
				App.Call(panel, "DBH_SelectionChangeCommitted", b.comboBox, EventArgs.Empty);
				Assert.Equal(300u, ((Segment)s.currentElement).cutOut.B);
				Assert.Equal("300x" + ((Segment)s.currentElement).cutOut.H, b.NumericControl.Text + "x" + h.NumericControl.Text);

				ComboBox material = App.Field<ComboBox>(panel, "cb_Material");
				Assert.Equal(new[] { "Асбоцемент", "Винипласт", "Кирпич", "Пено/глина", "Сталь", "Шлако/гипс" },
					material.Items.Cast<object>().Select(material.GetItemText));
				material.DroppedDown = true;
				// первые строки открытого списка (не выбранные): текст — темные точки, а не пустые строки
				Rectangle rows = material.RectangleToScreen(new Rectangle(4, material.Height + 3, material.Width / 2, 24));
				int dark = App.Pixels(rows, c => c.R < 80 && c.G < 80 && c.B < 80);
				material.DroppedDown = false;
				Assert.True(dark > 20, dark.ToString());

				material.SelectedIndex = 1;
				App.Call(panel, "Material_SelectionChangeCommitted", material, EventArgs.Empty);
				Assert.Equal(2, ((Segment)s.currentElement).materialID);
			});
		}

		[Fact]
		public void SegmentMenu_DamperRotateShapeDelete()
		{
			App.Call(form, "mnInsKD");
			Assert.Equal(6, s.Elements.Count);
			Assert.IsType<Shiber>(((Segment)s.currentElement).pathP.forthMK);
			App.Call(form, "mnRemoveKD_Click");
			Assert.Equal(5, s.Elements.Count);

			s.SelectSegmentAndFresh(Seg(1, 3));
			App.Call(form, "mnRotateAll_Click");
			Assert.NotEqual(1f, Seg(1, 3).dir3D.y);

			panel.menuItem10_Click(App.Menu(form, "mnDeleteYes"), EventArgs.Empty);
			Assert.Equal(4, s.Elements.Count);
			// после удаления узел надо подтвердить: до того сохранение и расчет закрыты
			Assert.False(App.Menu(form, "mn_SytemType").Enabled);
			App.Call(form, "bt_AcceptNewDirs_Click");
			Assert.True(App.Menu(form, "mn_SytemType").Enabled);
		}

		[Fact]
		public void View_AllAndZoom()
		{
			GraphWindow graph = App.Field<GraphWindow>(form, "graphWindow");
			graph.ViewAll();
			foreach (TwoBindPointElement e in s.Elements)
			{
				float x = e.outPoint.X * graph.scale + graph.origin.X, y = e.outPoint.Y * graph.scale + graph.origin.Y;
				Assert.InRange(x, 0, graph.Width);
				Assert.InRange(y, 0, graph.Height);
			}
			float before = graph.scale;
			NumericUpDown zoom = App.Field<NumericUpDown>(form, "numericUpDown1");
			zoom.Value = zoom.Value * 2;
			Assert.Equal(before / 2, graph.scale, 2);

			// увеличение за предел поля: поле встает на наименьшее значение, вид — на наибольшее увеличение
			graph.scale = 3300 / (float)zoom.Minimum * 2;
			Assert.Equal(zoom.Minimum, zoom.Value);
			Assert.Equal(3300 / (float)zoom.Minimum, graph.scale, 2);

			// новый участок за краем окна: вид сдвигается за ним
			graph.scale = graph.scale * 4;
			for (int i = 0; i < 3; i++)
			{
				App.Direction(panel, "bt_AnY");
				PointF p = s.currentElement.outPoint;
				Assert.InRange(p.X * graph.scale + graph.origin.X, 0, graph.Width);
				Assert.InRange(p.Y * graph.scale + graph.origin.Y, 0, graph.Height);
			}
		}

		/// <summary>Ctrl+Alt+Shift и курсор на 20 пикселей влево-вниз уменьшают масштаб в долю, а не на 1.</summary>
		[Fact]
		public void View_ZoomWithCtrlAltShiftAndTheCursor()
		{
			GraphWindow graph = App.Field<GraphWindow>(form, "graphWindow");
			App.Shown(form, () =>
			{
				App.Field<NumericUpDown>(form, "numericUpDown1").Value = 3300;   // масштаб 1
				Point c = graph.PointToScreen(new Point(graph.Width / 2, graph.Height / 2));
				KeyEventArgs keys = new KeyEventArgs(Keys.ShiftKey | Keys.Shift | Keys.Control | Keys.Alt);
				App.Call(graph, "GraphWindow_KeyUp", graph, keys);
				Cursor.Position = c;
				App.Call(graph, "GraphWindow_KeyDown", graph, keys);
				Cursor.Position = new Point(c.X - 10, c.Y + 10);
				App.Call(graph, "GraphWindow_KeyDown", graph, keys);
				App.Call(graph, "GraphWindow_KeyUp", graph, keys);
				Assert.InRange(graph.scale, 0.3f, 0.4f);
			});
		}

		[Fact]
		public void BranchMenu_TeeCopyPasteSameKnotsDelete()
		{
			s.SelectSegmentAndFresh(Seg(1, 2));
			Assert.True(panel.AffectNumber());               // пробел: узел впереди меняет номер
			Assert.Equal(2u, Seg(2, 1).number);
			App.Direction(panel, "bt_AnY");                  // ответвление от поворота — тройник
			Assert.IsType<TBranch>(Seg(1, 2).pathP.forthMK);
			Assert.Equal(3u, ((Segment)s.currentElement).number);

			App.Call(form, "copyBranch_Click");
			int count = s.Elements.Count;
			App.Call(form, "mnBranchToSquare_Click");
			Assert.False(((Segment)s.currentElement).cutOut.isCircle);
			App.Call(form, "mnRemoveBranch_Click");
			Assert.Equal(count - 1, s.Elements.Count);
			Assert.IsNotType<TBranch>(Seg(1, 2).pathP.forthMK);
		}

		/// <summary>
		/// Направление выходов тройника и Т-тройника задано заново и подтверждено кнопкой: узлы
		/// остаются прежними, со своими данными.
		/// </summary>
		[Fact]
		public void TeeOutletRedirected_Confirmed_KnotsStay()
		{
			Segment s12 = Seg(1, 2), s11 = Seg(1, 1);
			s.SelectSegmentAndFresh(s12);
			panel.AffectNumber();
			App.Direction(panel, "bt_AnY");                  // Т-тройник: 1.3 Y и ветка -Y
			Segment tOutlet = (Segment)s.currentElement;
			s.SelectSegmentAndFresh(s11);
			panel.AffectNumber();
			App.Direction(panel, "bt_AnZ");                  // тройник: 1.2 X и ветка -Z
			Knot tee = s11.pathP.forthMK, tTee = s12.pathP.forthMK;
			Assert.IsType<Branch>(tee);
			Assert.IsType<TBranch>(tTee);

			panel.mn_ChgMode_AddChg_Dirs_Click(App.Menu(form, "mn_ChgDir"), EventArgs.Empty);
			App.Direction(panel, "bt_ApZ");                  // ветка тройника вверх
			s.SelectSegmentAndFresh(tOutlet);
			App.Direction(panel, "bt_AnY");                  // ветка Т-тройника в ту же сторону
			App.Call(form, "bt_AcceptNewDirs_Click");
			Assert.Same(tee, s11.pathP.forthMK);
			Assert.Same(tTee, s12.pathP.forthMK);
		}

		/// <summary>
		/// Ветке из трех номеров нужны два новых: она берет свободную группу, а не одиночный
		/// свободный номер перед занятым.
		/// </summary>
		[Fact]
		public void BranchPaste_TakesAFreeGroupOfNumbers()
		{
			s.SelectSegmentAndFresh(Seg(1, 2));
			panel.AffectNumber();                            // 1.3, 1.4 → 2.1, 2.2
			App.Direction(panel, "bt_AnY");                  // 3.1 от тройника
			panel.AffectNumber();
			App.Direction(panel, "bt_AnY");                  // 4.1
			panel.AffectNumber();
			App.Direction(panel, "bt_AnY");                  // 5.1
			s.SelectSegmentAndFresh(Seg(3, 1));
			App.Call(form, "copyBranch_Click");
			s.SelectSegmentAndFresh(Seg(2, 2));
			panel.AffectNumber();
			App.Direction(panel, "bt_ApX");                  // 6.1
			s.SelectSegmentAndFresh(Seg(5, 1));
			App.Call(form, "mnRemoveBranch_Click");          // свободен номер 5, занят 6
			s.SelectSegmentAndFresh(Seg(6, 1));
			App.Call(form, "pasteBranch_Click");
			List<string> numbers = s.Elements.OfType<Segment>().Select(e => e.number + "." + e.subNumber()).ToList();
			Assert.Equal(numbers.Count, numbers.Distinct().Count());
			Assert.Contains("8.1", numbers);
		}

		/// <summary>Ветка, которая сама себя перекрывает на виде, вставляется с одной точкой перекрытия, как у оригинала.</summary>
		[Fact]
		public void BranchPaste_OwnCrossingMarkedOnce()
		{
			panel.AffectNumber();
			foreach (string b in new[] { "bt_ApX", "bt_ApY", "bt_AnX", "bt_AnZ" }) App.Direction(panel, b);
			Func<Segment, int> marks = g => App.Field<PointF[]>(g.axonoVector, "points").Length;
			Assert.Equal(3, marks(Seg(2, 4)));                // 2.4 уходит вниз позади 2.1
			s.SelectSegmentAndFresh(Seg(2, 1));
			App.Call(form, "copyBranch_Click");
			s.SelectSegmentAndFresh(Seg(1, 1));
			panel.AffectNumber();
			foreach (string b in new[] { "bt_AnY", "bt_AnY", "bt_AnY" }) App.Direction(panel, b);
			App.Call(form, "pasteBranch_Click");
			Assert.Equal(3, marks((Segment)s.Elements[s.Elements.Count - 1]));
		}

		/// <summary>Пробел нажат, когда фокус у кнопки направления: узел меняет номер, кнопка не срабатывает.</summary>
		[Fact]
		public void Space_WithPadButtonFocused_OnlyMarksTheKnot()
		{
			App.Shown(form, () =>
			{
				App.Field<Control>(App.Field<Control>(panel, "uc_Directions1"), "bt_ApY").Focus();
				s.SelectSegmentAndFresh(Seg(1, 1));
				App.Key(form, "space");
				Assert.Equal(5, s.Elements.Count);
				Assert.Same(Seg(1, 1), s.currentElement);
				Assert.Equal(2u, Seg(2, 1).number);
			});
		}

		[Fact]
		public void SystemPart_SuckIsDrawnApart()
		{
			App.Call(form, "mn_Suck_Click");
			Assert.Equal(ZENNEFEN.SystemType.SuckSystem, ZENNEFEN.SVent.selectedSystemType);
			App.Direction(panel, "bt_ApX");
			Assert.Equal(2, s.Elements.Count);
			App.Call(form, "mn_Inflate_Click");
			Assert.Equal(5, s.Elements.Count);
		}

		[Fact]
		public void AllowedSections_OnlyThoseTheKnotsAccept()
		{
			App.Type(panel, "numList_D", "250");
			s.SelectSegmentAndFresh(Seg(1, 2));
			panel.AffectNumber();
			App.Direction(panel, "bt_AnY");
			// ответвление тройника не может быть шире ствола
			List<uint> offered = new List<uint>();
			foreach (CutOut c in s.SubCutOutList) offered.Add(c.D);
			Assert.Contains(250u, offered);
			Assert.DoesNotContain(315u, offered);
		}

		/// <summary>Сечение больше всех сечений материала (D630, у кирпича до D500): предлагаются меньшие.</summary>
		[Fact]
		public void AllowedSections_SectionAboveTheMaterialsList()
		{
			ComboBox material = App.Field<ComboBox>(panel, "cb_Material");
			material.SelectedIndex = 2;   // Кирпич
			App.Call(panel, "Material_SelectionChangeCommitted", material, EventArgs.Empty);
			Assert.Equal(630u, ((Segment)s.currentElement).cutOut.D);
			Assert.Equal(new uint[] { 200, 250, 315, 400, 500 }, s.SubCutOutList.Cast<CutOut>().Select(c => c.D));
		}
	}
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CommonUse;
using PRESENTATION;
using Xunit;
using ZENNEFEN;

namespace SVent.Tests
{
	/// <summary>
	/// Расчеты меню Система → Расчет на схеме: вентилятор → 1.1-1.3 X → Т-тройник →
	/// 2.1 Y → тройник → 4.1 Y (500 м3/ч) и 5.1-5.2 X (400 м3/ч); Т-тройник → 3.1-3.2 -Y (900 м3/ч).
	/// Все участки по 5 м, сечение по умолчанию D630, сталь (шероховатость 0.1 мм).
	/// </summary>
	[Collection("App")]
	public class CalculationTests : IDisposable
	{
		readonly MainForm form = App.Start();
		readonly ElementParam panel;
		readonly List<string> status = new List<string>();
		readonly ZENNEFEN.B.StatusMessageOccur listen;
		ZENNEFEN.SVent s { get { return Chief.sVent; } }

		public CalculationTests()
		{
			panel = App.Field<ElementParam>(form, "elementParam");
			App.NewSystem(form);
			panel.mn_ChgMode_AddChg_Dirs_Click(App.Menu(form, "mn_AddDir"), EventArgs.Empty);
			Draw("bt_ApX", "bt_ApX", "bt_ApX", "bt_ApY", "bt_ApY");
			App.Type(panel, "num_Q", "500");
			Go("1.3"); Key(Keys.Space); Draw("bt_AnY", "bt_AnY");
			App.Type(panel, "num_Q", "900");
			Go("2.1"); Key(Keys.Space); Draw("bt_ApX", "bt_ApX");
			App.Type(panel, "num_Q", "400");
			listen = m => status.Add(m);
			CtrlUser.Instance.statusMessageOccur += listen;
		}

		public void Dispose()
		{
			CtrlUser.Instance.statusMessageOccur -= listen;
		}

		void Draw(params string[] buttons) { foreach (string b in buttons) App.Direction(panel, b); }
		void Go(string number)
		{
			App.Field<BaseNumeric>(form, "tbUchNumber").NumericControl.Text = number;
			App.Call(form, "mnGoUch_Click");
		}
		/// <summary>Клавиша так, как ее видит фильтр сообщений главного окна.</summary>
		void Key(Keys key)
		{
			Message m = Message.Create(IntPtr.Zero, 0x100, (IntPtr)key, IntPtr.Zero);
			form.PreFilterMessage(ref m);
		}
		Segment Seg(int n, int sub) { return (Segment)s.FindSegmentByNum(n, sub); }

		[Fact]
		public void WithoutBalancing_FlowsVelocitiesLossesAndTotalPressure()
		{
			App.Call(form, "miSimpleCalc_Click");        // и меню «Без увязки», и кнопка btSimpleCalc

			Assert.Equal("Расчет закончен успешно.", status[status.Count - 1]);
			// расходы выходов складываются в тройниках
			Assert.Equal(1800f, s.ventilator.q);
			Assert.Equal(900f, Seg(2, 1).q);
			// 1.1: F = π·0.63²/4 = 0.31172 м2, V = 1800/3600/F = 1.60398 м/с, ρV²/2 = 1.54365 Па;
			// Re = V·d/ν = 66921, λ = 0.11·(0.1/630 + 68/Re)^0.25 = 0.020365, RL = 5·λ/0.63·1.54365 = 0.24950 Па;
			// переход перед ним: Kmc1 = 0.1 → Z = 0.15437 Па
			Segment s11 = Seg(1, 1);
			Assert.Equal(1.60398, s11.Vfact, 4);
			Assert.Equal(0.24950, s11.RL, 4);
			Assert.Equal(0.15437, s11.Z, 4);
			// тройник перед 5.1 (ответвление): Qo/Qc = 400/900, Fo/Fc = 1 → KmcBend по таблице
			// 0.7 + (0.444-0.2)/0.3·(0.6-0.7) = 0.61852; ρV²/2 при V = 0.35644 м/с 0.076230 → Z = 0.047149 Па
			Assert.Equal(0.047149, Seg(5, 1).Z0, 5);
			// полное давление идет по самой нагруженной ветке до вентилятора
			Segment s13 = Seg(1, 3);
			Assert.Equal(s13.P + Math.Max(Seg(2, 1).Pfull, Seg(3, 1).Pfull), s13.Pfull, 4);
			Assert.Equal(s11.Pfull, s.ventilator.Pfull);
			Assert.Equal(1.8591, s.ventilator.Pfull, 4);
		}

	}
}

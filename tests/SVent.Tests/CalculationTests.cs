using System;
using System.Collections.Generic;
using System.IO;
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
		List<string> status { get { return App.Messages; } }
		readonly byte[] ini;
		ZENNEFEN.SVent s { get { return Chief.sVent; } }

		public CalculationTests()
		{
			panel = App.Field<ElementParam>(form, "elementParam");
			// настройки скоростей меняются тестами увязки и возвращаются в конце
			Chief.SaveIni();
			ini = File.ReadAllBytes(MyConfig.Instance.configFilename);
			App.NewSystem(form);
			panel.mn_ChgMode_AddChg_Dirs_Click(App.Menu(form, "mn_AddDir"), EventArgs.Empty);
			Draw("bt_ApX", "bt_ApX", "bt_ApX", "bt_ApY", "bt_ApY");
			App.Type(panel, "num_Q", "500");
			Go("1.3"); Key(Keys.Space); Draw("bt_AnY", "bt_AnY");
			App.Type(panel, "num_Q", "900");
			Go("2.1"); Key(Keys.Space); Draw("bt_ApX", "bt_ApX");
			App.Type(panel, "num_Q", "400");
			App.Messages.Clear();
		}

		public void Dispose()
		{
			File.WriteAllBytes(MyConfig.Instance.configFilename, ini);
			Chief.LoadIni();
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
		static float Disbalance(float a, float b) { return Math.Abs(a - b) / Math.Max(a, b); }

		/// <summary>Окно ограничений: «Другое», скорости 2-8 м/с у выхода и 4-14 м/с у вентилятора; «Выполнить расчет».</summary>
		void Balance(string menuHandler)
		{
			App.Call(form, menuHandler);
			Settings st = App.Field<Settings>(form, "settings");
			App.Field<RadioButton>(st, "rbOther").Checked = true;
			string[] fields = { "snGateFrom", "2", "snGateTo", "8", "snVentilatorFrom", "4", "snVentilatorTo", "14" };
			for (int i = 0; i < fields.Length; i += 2)
			{
				SomeNumeric field = App.Field<SomeNumeric>(st, fields[i]);
				field.NumericControlText = fields[i + 1];
				field.DataBindings[0].WriteValue();
			}
			App.Call(st, "btAccept_Click");
		}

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

		/// <summary>
		/// Отвод 4.1 → 4.2 с узлом только для всасывания (43), как в ветке, скопированной из
		/// всасывающей части: в нагнетающей части его Kmc в базе нет, потеря не считается нулевой.
		/// </summary>
		[Fact]
		public void WithoutBalancing_ElbowWithoutKmc_IsReported()
		{
			Go("4.1"); Draw("bt_ApX");
			Knot elbow = Seg(4, 1).pathP.forthMK;
			using (new Scheme.Boxes())      // «Не найден узел по запросу ...»
				try
				{
					elbow.KnotID = "43";
					App.Call(form, "miSimpleCalc_Click");
					Assert.Contains("Не посчиталось потери на местные сопротивления отвода спереди участка 4.1", status);
					Assert.Equal("Расчет закончен, не все удалось посчитать.", status[status.Count - 1]);
					Assert.True(float.IsNaN(Seg(4, 2).Z0));
				}
				finally { elbow.KnotID = "4"; }
		}

		[Fact]
		public void WithBalancing_FromFanThenFromCurrentSegment_TeesWithinLimit()
		{
			Balance("miCalc_Click");

			Assert.Contains("Условная общая невязка: 8, оценочная невязка: 7, количество неувязанных тройников: 0", status);
			Assert.Equal("Расчет закончен успешно", status[status.Count - 1]);
			Assert.False(App.Field<Settings>(form, "settings").Visible);
			Assert.Equal(new uint[] { 315, 200, 200, 160, 160 }, new[] { Seg(1, 1).cutOut.D, Seg(2, 1).cutOut.D, Seg(3, 1).cutOut.D, Seg(4, 1).cutOut.D, Seg(5, 1).cutOut.D });
			Assert.Equal(143.6, s.ventilator.Pfull, 1);
			// невязка тройников не больше 15 %, как считает статистика
			Assert.InRange(Disbalance(Seg(2, 1).Pfull, Seg(3, 1).Pfull), 0f, 0.15f);
			Assert.InRange(Disbalance(Seg(4, 1).Pfull, Seg(5, 1).Pfull), 0f, 0.15f);

			Go("2.1");
			status.Clear();
			Balance("mnBalanceFromCur_Click");
			App.Call(panel, "beforeIdle", null, EventArgs.Empty);      // простой: поля панели не уходят в модель
			Assert.Contains("Условная общая невязка: 8, оценочная невязка: 7, количество неувязанных тройников: 0", status);
			Assert.Equal("Расчет закончен успешно", status[status.Count - 1]);
			Assert.Equal(200u, Seg(2, 1).cutOut.D);
			Assert.Equal(0, (int)(MyConfig.StatusFlag & (StatusFlagType.IsBalancing | StatusFlagType.IsBreaking)));
		}

		/// <summary>
		/// Порядок вариантов сечений тройника при увязке со второго прохода: на ветке, где два
		/// последних варианта одного размера, два варианта без этого сечения равны в любом порядке.
		/// </summary>
		[Fact]
		public void BalancingOrder_BranchOfOneSize_SameBothWays()
		{
			CutOut d160 = new CutOut(0, 0, 160, true), d200 = new CutOut(0, 0, 200, true), d250 = new CutOut(0, 0, 250, true);
			foreach (int same in new[] { 1, 2 })
			{
				CutOut[] min = new CutOut[3], max = new CutOut[3], x = new CutOut[3], y = new CutOut[3];
				min[same] = max[same] = d200;
				min[3 - same] = d160; max[3 - same] = d250;
				x[same] = y[same] = d250;
				x[3 - same] = d160; y[3 - same] = d200;
				CompareCutOutComb order = new CompareCutOutComb(new float[] { 0, 10, 14 }, new float[] { 0, 12, 11 }, min, max);
				Assert.Equal(0, order.Compare(x, x));
				Assert.Equal(-order.Compare(y, x), order.Compare(x, y));
			}
		}

		/// <summary>Флажок «Закрыть это окно при успешном расчете» снят: расчет идет, окно остается открытым.</summary>
		[Fact]
		public void WithBalancing_WindowKeptOpen_StillCalculates()
		{
			Settings st = App.Field<Settings>(form, "settings");
			CheckBox close = App.Field<CheckBox>(st, "cbClose");
			close.Checked = false;
			try
			{
				Balance("miCalc_Click");
				Assert.Contains("Расчет закончен успешно", status);
				Assert.True(st.Visible);
				Assert.Equal(315u, Seg(1, 1).cutOut.D);
			}
			finally
			{
				close.Checked = true;
				App.Call(st, "btCancel_Click");
			}
		}

		[Fact]
		public void Regulating_SetsTheDamperToTheDeficitOfItsTee()
		{
			// 5.1 → 5.2: дроссель-клапан вместо стыка
			Knot damper = Seg(5, 1).pathP.forthMK;
			damper.KnotID = "51";
			try
			{
				App.Call(form, "mnRegalating_Click");

				// без регулирования у тройника 4.1 давит 0.168777 Па, 5.1 — 0.162098 Па (Kmc дросселя 0.05);
				// недостача 0.006678 Па при ρV²/2 = 0.076230 Па дает Kmc регулирования 0.08761
				Assert.Equal(0.08761, Convert.ToDouble(damper["Kreg"], MyConfig.numberFormatInfo), 4);
				Assert.Equal(Seg(4, 1).Pfull, Seg(5, 1).Pfull, 5);
				Assert.Equal("Расчет закончен успешно.", status[status.Count - 1]);
				Assert.Equal(0, (int)(MyConfig.StatusFlag & StatusFlagType.IsRegulating));
			}
			finally
			{
				damper.KnotID = "5";      // узел по умолчанию для группы — снова стык
			}
		}

		[Fact]
		public void Breaks_UndefinedKnotAndEscStopBalancing()
		{
			// неопределенный узел в конце 3.2 останавливает увязку своим сообщением
			Knot outlet = Seg(3, 2).pathP.forthMK;
			outlet.KnotID = "0";
			try
			{
				Balance("miCalc_Click");
				Assert.Equal("Узел не определен спереди участка 3.2. Для продолжения расчета требуется задать узел.", status[status.Count - 1]);
				Assert.Same(Seg(3, 2), s.currentElement);
			}
			finally { outlet.KnotID = "1"; }
			// после задания узла расчет идет: флаг ожидания снят
			App.Call(form, "miSimpleCalc_Click");
			Assert.Equal("Расчет закончен успешно.", status[status.Count - 1]);

			// Esc приходит в фильтр сообщений во время перебора вариантов (DoEvents)
			int variants = 0;
			ZENNEFEN.B.SomeChanged3 esc = o => { if (++variants == 3) Key(Keys.Escape); };
			CtrlUser.Instance.countVariantsChanging += esc;
			try { Balance("miCalc_Click"); }
			finally { CtrlUser.Instance.countVariantsChanging -= esc; }
			int cancel = status.IndexOf("Отмена расчета пользователем...");
			Assert.True(cancel >= 0);
			Assert.Equal(new[] { "Расчет с увязкой прерван ..." }, status.GetRange(cancel + 1, status.Count - cancel - 1).ToArray());
			Assert.Equal(0, (int)(MyConfig.StatusFlag & (StatusFlagType.IsBalancing | StatusFlagType.IsBreaking | StatusFlagType.WaitingForKnotRefresh)));
		}
	}
}

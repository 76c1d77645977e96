using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using CommonUse;
using PRESENTATION;
using Xunit;
using ZENNEFEN;

namespace SVent.Tests
{
	/// <summary>Окно «Ограничения на воздуховоды» (Система → Расчет → С увязкой от вентилятора).</summary>
	[Collection("App")]
	public class SettingsTests
	{
		readonly MainForm form = App.Start();

		[Fact]
		public void PartLimitAndVelocityPreset_AppliedAndKeptAfterRestart()
		{
			ElementParam panel = App.Field<ElementParam>(form, "elementParam");
			App.NewSystem(form);
			App.Direction(panel, "bt_ApX");
			App.Call(form, "miCalc_Click");
			Settings st = App.Field<Settings>(form, "settings");
			// настройки до теста возвращаются в конце: их читают и другие тесты, и следующий запуск
			string ini = MyConfig.Instance.configFilename;
			Chief.SaveIni();
			byte[] start = File.ReadAllBytes(ini);
			try
			{
				// для части системы: у текущего участка своя нижняя граница скорости
				App.Field<CheckBox>(st, "cbUchFrom").Checked = false;
				App.Field<SomeNumeric>(st, "snUchFrom").NumericControl.Text = "3";
				App.Call(st, "btOkChgForSelected");
				Assert.Equal(3f, Chief.sVent.currentElement["UchFrom"]);

				// для всей системы: назначение «Другое» и своя скорость у входа/выхода
				App.Field<RadioButton>(st, "rbOther").Checked = true;
				SomeNumeric gate = App.Field<SomeNumeric>(st, "snGateFrom");
				gate.NumericControlText = "4.2";
				gate.DataBindings[0].WriteValue();            // уход фокуса из поля
				App.Call(st, "btOkContinue_Click");
				Assert.Equal(4.2f, MyConfig.Instance.VOtherGateFrom);
				App.Call(st, "btCancel_Click");

				MyConfig before = MyConfig.Instance;
				Chief.SaveIni();                                   // выход из программы
				Chief.LoadIni();                                   // новый запуск
				Assert.NotSame(before, MyConfig.Instance);
				Assert.Equal(2, MyConfig.Instance.bmNaznacheniePosition);
				Assert.Equal(4.2f, MyConfig.Instance.VOtherGateFrom);
				DataRow other = MyConfig.Instance.InMemDataSet.Tables["Velocity"].Select("NaznID=2")[0];
				Assert.Equal(4.2f, Convert.ToSingle(other["VGateFrom"]));
			}
			finally
			{
				st.Hide();
				File.WriteAllBytes(ini, start);
				Chief.LoadIni();
			}
		}
	}
}

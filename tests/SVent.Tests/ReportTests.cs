/*
 * Report tests build the two-branch scheme and call menu handlers directly. Each call runs under
 * Scheme.Boxes, so modal messages cannot block the run. The whole-system test loads the generated
 * page as XML and compares heading texts and table cells. The multi-scheme test saves one scheme
 * twice, selects Word output through the menu handler, and calls PrintDoc with Separate and Summ
 * modes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CommonUse;
using PRESENTATION;
using Xunit;

namespace SVent.Tests
{
	/// <summary>
	/// Расчет → Отчет по всей системе и сводные отчеты по нескольким схемам: XSLTOut_data.xml →
	/// XSLTOut.xsl → Out.htm, затем спецификация (заменитель Word пишет строки таблицы в userDataPath/spec).
	/// Out.htm открывается через Process.Start; без браузера программа показывает свое сообщение,
	/// его закрывает Scheme.Boxes.
	/// </summary>
	[Collection("App")]
	public class ReportTests
	{
		readonly MainForm form = App.Start();

		[Fact]
		public void ReportOfWholeSystem_ListsSystemsSegmentsAndKnots()
		{
			Scheme.TwoBranches(form);
			// Without Boxes, a modal message shown by the handler would wait for a user and stop
			// the test.
			using (new Scheme.Boxes())
				App.Call(form, "miPrintDoc_Click");

			XmlDocument page = new XmlDocument();
			page.Load(MyConfig.Instance.resultFilename);
			// The last h2 is excluded by position() < last(), so exactly one heading must come
			// before it.
			Assert.Equal(new[] { Chief.sVent.description + ": нагнетающая часть" }, Texts(page, "//h2[position() < last()]"));
			// tr[td] skips header rows that have no td cells. Columns 0, 1 and 4 of each data row
			// are joined by spaces.
			Assert.Equal(new[] { "1.1 5 600", "2.1 5 300", "2.2 5 300", "3.1 5 300" },
				Rows(page, "//table[not(@name9)][1]/tr[td]", 0, 1, 4));
			Assert.Equal(new[] { "Переход 2", "Тройник 6", "Отвод 4", "Решетка 1", "Решетка 1" },
				Rows(page, "//table[not(@name9)][2]/tr[td]", 0, 1));
		}

		[Fact]
		public void MultiSystemReports_FillTheSpecification()
		{
			Scheme.TwoBranches(form);
			string a = Path.Combine(Scheme.Dir(), "a.datb"), b = Path.Combine(Scheme.Dir(), "b.datb");
			Chief.SaveSVent(a);
			// The overwrite flag lets reruns replace an existing b.datb, so both files always hold
			// the same scheme.
			File.Copy(a, b, true);
			App.Call(form, "mnuMSOO_Click", App.Field<MenuItem>(form, "mnuWord"), System.EventArgs.Empty);

			// То, что mnMultiReport_Click делает после выбора файлов (Tag пункта меню — режим).
			Assert.Equal(new[] {
				"\tРешетка (нагнетание) для " + a, "\tРешетка 1.Выход в помещение\t1\t\t\tшт\t2",
				"\tВоздуховоды для " + a, "\tВоздуховод Ø630, Сталь, δ=0.7 мм\t\t\t\tм\t26",
				"\tВоздуховоды для " + a, "\tИтого с запасом 1.3\t\t\t\tм\t26",
				"\tРешетка (нагнетание) для " + b, "\tРешетка 1.Выход в помещение\t1\t\t\tшт\t2",
				"\tВоздуховоды для " + b, "\tВоздуховод Ø630, Сталь, δ=0.7 мм\t\t\t\tм\t26",
				"\tВоздуховоды для " + b, "\tИтого с запасом 1.3\t\t\t\tм\t26" }, Specification(form, a, b, "Separate"));
			// Summ adds both schemes: 2 grilles each gives 4, and 26 m of duct each gives 52.
			Assert.Equal(new[] {
				"\tРешетка (нагнетание) для всех систем", "\tРешетка 1.Выход в помещение\t1\t\t\tшт\t4",
				"\tВоздуховоды для всех систем", "\tВоздуховод Ø630, Сталь, δ=0.7 мм\t\t\t\tм\t52",
				"\tВоздуховоды для всех систем", "\tИтого с запасом 1.3\t\t\t\tм\t52" }, Specification(form, a, b, "Summ"));

			// Open Office: под Mono COM недоступен, программа сообщает об этом сама.
			App.Call(form, "mnuMSOO_Click", App.Field<MenuItem>(form, "mnuOO"), System.EventArgs.Empty);
			List<string> status = Scheme.Status(() => Specification(form, a, b, "Summ"));
			Assert.Contains("для вывода спецификации в OpenOffice", status.Last());
		}

		static string[] Specification(MainForm form, string a, string b, string mode)
		{
			string spec = MyConfig.Instance.userDataPath + "spec";
			// Deleting first means a file left by an earlier call is never read. If nothing new is
			// written, an empty array comes back.
			File.Delete(spec);
			using (new Scheme.Boxes())
				App.Call(form, "PrintDoc", new[] { a, b }, mode);
			return File.Exists(spec) ? File.ReadAllLines(spec).Where(l => l.Trim() != "").ToArray() : new string[0];
		}

		static string[] Texts(XmlDocument page, string xpath)
		{
			return page.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.InnerText.Trim()).ToArray();
		}

		static string[] Rows(XmlDocument page, string xpath, params int[] cells)
		{
			// A row with fewer td cells than a requested index gives a null node and throws.
			return page.SelectNodes(xpath).Cast<XmlNode>()
				.Select(tr => string.Join(" ", cells.Select(i => tr.SelectNodes("td")[i].InnerText.Trim()))).ToArray();
		}
	}
}

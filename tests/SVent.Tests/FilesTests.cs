using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using CommonUse;
using PRESENTATION;
using Xunit;
using ZENNEFEN;

namespace SVent.Tests
{
	/// <summary>
	/// Файл → Сохранить / Открыть (.datb, .dat), Сохранить / Открыть xdat, экспорт DXF и скриптов
	/// AutoCAD, Debug → Открыть DXF. Диалоги не показываются: вызывается код, который обработчик
	/// выполняет после выбора файла.
	/// </summary>
	[Collection("App")]
	public class FilesTests
	{
		readonly MainForm form = App.Start();

		[Fact]
		public void SaveThenOpen_GivesBackTheScheme()
		{
			ZENNEFEN.SVent s = Scheme.TwoBranches(form);
			string drawn = Scheme.Signature(s);
			string file = Path.Combine(Scheme.Dir(), "two.datb");
			// Схема уже сохранялась в этот файл: Сохранить пишет в него без диалога.
			File.WriteAllText(file, "");
			App.Field<SaveFileDialog>(form, "saveFileDialog1").FileName = file;
			MyConfig.Instance.InitialDirectory = file;
			App.Call(form, "miSave_Click");

			Assert.True(Chief.LoadSVent(file));
			Assert.NotSame(s, Chief.sVent);
			Assert.Equal(drawn, Scheme.Signature(Chief.sVent));

			// .dat (SOAP) программа только читает; пишет его Chief.SaveSVentNew.
			string dat = Path.ChangeExtension(file, ".dat");
			Assert.True(Chief.SaveSVentNew(dat));
			Assert.True(Chief.LoadSVent(dat));
			Assert.Equal(drawn, Scheme.Signature(Chief.sVent));
		}

		[Fact]
		public void Xdat_GivesBackTheSchemeItsPartAndView()
		{
			ZENNEFEN.SVent s = Scheme.TwoBranches(form);
			string drawn = Scheme.Signature(s);
			GraphWindow graph = App.Field<GraphWindow>(form, "graphWindow");
			graph.scale = 12.5f;
			graph.origin = new PointF(40, 70);
			string file = Path.Combine(Scheme.Dir(), "two.xdat");
			XmlTextWriter writer = (XmlTextWriter)App.Call(form, "StartXmlFull", new FileStream(file, FileMode.Create));
			s.GenerateResult(writer, graph.scale, graph.origin);
			App.Call(form, "EndXmlFull", writer);

			Assert.True(Chief.LoadSVentXml(file));
			Assert.Equal(SystemType.InflateSystem, ZENNEFEN.SVent.selectedSystemType);
			Assert.Equal(drawn, Scheme.Signature(Chief.sVent));
			Assert.Equal(12.5f, graph.scale, 3);
			Assert.Equal(new PointF(40, 70), graph.origin);
		}

		[Fact]
		public void OpenNotAScheme_GivesTheMessageAndKeepsTheScheme()
		{
			ZENNEFEN.SVent s = Scheme.TwoBranches(form);
			foreach (string ext in new[] { ".datb", ".dat", ".xdat", ".dxf" })
			{
				string file = Path.Combine(Scheme.Dir(), "text" + ext);
				File.WriteAllText(file, "not a scheme");
				bool loaded = true;
				List<string> status = Scheme.Status(() => loaded = ext == ".xdat" ? Chief.LoadSVentXml(file)
					: ext == ".dxf" ? Chief.LoadDxfDocument(file) : Chief.LoadSVent(file));
				Assert.False(loaded);
				Assert.StartsWith("Файл НЕ УДАЛОСЬ ОТКРЫТЬ", status.Last());
			}
			Assert.Same(s, Chief.sVent);
		}

		/// <summary>
		/// Файл схемы, в котором записан тип не из программы и не из тех, что держит схема, не
		/// открывается: сообщение об ошибке, схема прежняя.
		/// </summary>
		[Fact]
		public void OpenWithForeignType_GivesTheMessageAndKeepsTheScheme()
		{
			ZENNEFEN.SVent s = Scheme.TwoBranches(form);
			s.FindSegmentByNum(1, 1).pathP.forthMK["Заметка"] = new Foreign();
			foreach (string ext in new[] { ".datb", ".dat" })
			{
				string file = Path.Combine(Scheme.Dir(), "foreign" + ext);
				Assert.True(ext == ".datb" ? Chief.SaveSVent(file) : Chief.SaveSVentNew(file));
				bool loaded = true;
				List<string> status = Scheme.Status(() => loaded = Chief.LoadSVent(file));
				Assert.False(loaded);
				Assert.StartsWith("Файл НЕ УДАЛОСЬ ОТКРЫТЬ", status.Last());
			}
			Assert.Same(s, Chief.sVent);
		}

		[System.Serializable]
		public class Foreign { }
		public class NotSerializable { }

		/// <summary>Сохранение не удалось (данные не сериализуются): схема остается несохраненной.</summary>
		[Fact]
		public void SaveFails_SchemeStaysUnsaved()
		{
			ZENNEFEN.SVent s = Scheme.TwoBranches(form);
			s.FindSegmentByNum(1, 1).pathP.forthMK["Заметка"] = new NotSerializable();
			foreach (string ext in new[] { ".datb", ".dat" })
			{
				s.IsChangedForSave = true;
				string file = Path.Combine(Scheme.Dir(), "unsaved" + ext);
				bool saved = true;
				List<string> status = Scheme.Status(() => saved = ext == ".datb" ? Chief.SaveSVent(file) : Chief.SaveSVentNew(file));
				Assert.False(saved);
				Assert.StartsWith("Файл НЕ СОХРАНЕН", status.Last());
				Assert.True(s.IsChangedForSave);
			}
		}

		[Fact]
		public void ExportDxf_OnePolylinePerSegment_OpensThroughNetDxf()
		{
			ZENNEFEN.SVent s = Scheme.TwoBranches(form);
			string file = Path.Combine(Scheme.Dir(), "two.dxf");
			s.GenerateDXF(file);

			// Пары «код группы — значение»: вершины полилинии (VERTEX) с координатами 10/20.
			string[] lines = File.ReadAllLines(file);
			List<string> polylines = new List<string>();
			bool vertex = false;
			for (int i = 0; i + 1 < lines.Length; i += 2)
			{
				string code = lines[i].Trim('\uFEFF'), value = lines[i + 1];
				if (code == "0") vertex = value == "VERTEX";
				if (code == "0" && value == "POLYLINE") polylines.Add("");
				if (vertex && (code == "10" || code == "20"))
					polylines[polylines.Count - 1] += float.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + (code == "10" ? "," : " ");
			}
			Assert.Equal(new[] { "0,0 5000,0 ", "5000,0 10000,0 ", "10000,0 10000,5000 ", "5000,0 5000,-5000 " }, polylines);

			Assert.True(Chief.LoadDxfDocument(file));   // Debug → Открыть DXF
		}

		/// <summary>
		/// 1.4 (вверх) проходит перед 1.1 в 0.14 м от его начала: кусок 1.1 до разрыва короче двух
		/// разрывов, в DXF его нет, и файл остается файлом DXF.
		/// </summary>
		[Fact]
		public void ExportDxf_CrossingNearASegmentStart_OnlyPolylines()
		{
			ElementParam panel = App.Field<ElementParam>(form, "elementParam");
			App.NewSystem(form);
			App.Call(form, "mn_Inflate_Click");
			panel.mn_ChgMode_AddChg_Dirs_Click(App.Menu(form, "mn_AddDir"), System.EventArgs.Empty);
			string[] steps = { "bt_ApX", "5", "bt_AnY", "1", "bt_AnX", "4.15", "bt_ApZ", "2" };
			for (int i = 0; i < steps.Length; i += 2)
			{
				App.Direction(panel, steps[i]);
				App.Type(panel, "num_Length", steps[i + 1]);
			}
			string file = Path.Combine(Scheme.Dir(), "crossing.dxf");
			Chief.sVent.GenerateDXF(file);

			Assert.DoesNotContain("setq", File.ReadAllText(file));
			Assert.Equal(4, File.ReadAllLines(file).Count(l => l == "POLYLINE"));
			Assert.True(Chief.LoadDxfDocument(file));
		}

		[Fact]
		public void AutoCadScripts_HoldTheScheme()
		{
			ZENNEFEN.SVent s = Scheme.TwoBranches(form);
			string scr = Path.Combine(Scheme.Dir(), "axo.scr");
			string load = "(load \"" + MyConfig.Instance.lspGenFilename + "\") ";

			s.GenerateLSPSCR(scr);
			Assert.Equal(load, File.ReadAllText(scr));
			string lsp = File.ReadAllText(MyConfig.Instance.lspGenFilename);
			Assert.Equal(new[] { "1.1", "2.1", "2.2", "3.1" }, Matches(lsp, "\"Number\"\\)\\(1000 \\. \"(\\d+)\"\\)\\(1000 \\. \"subNumber\"\\)\\(1000 \\. \"(\\d+)\"", "."));
			Assert.Equal(new[] { "5000 0", "10000 0", "10000 5000", "5000 -5000" }, Matches(lsp, "AxFinList \\(list '\\((-?\\d+)\\.0+ (-?\\d+)\\.0+\\)", " "));

			s.GeneratePlanLSPSCR(scr);
			Assert.Equal(load, File.ReadAllText(scr));
			lsp = File.ReadAllText(MyConfig.Instance.lspGenFilename);
			Assert.Equal(new[] { "0 0 5000 0", "5000 0 10000 0" }, Matches(lsp, "sv-2lineAndAxes \"[^\"]*\" '\\((.+?)\\) '\\((.+?)\\)", " "));
		}

		/// <summary>
		/// Блок дросселя, его слой и атрибуты выводятся только при точке вставки FinVertex: иначе
		/// они достались бы последнему объекту чертежа, нарисованному раньше.
		/// </summary>
		[Fact]
		public void AutoCadScripts_DamperBlockAndItsDataUnderOneCondition()
		{
			ZENNEFEN.SVent s = Scheme.TwoBranches(form);
			App.Call(form, "mnInsKD");                      // дроссель на текущем участке
			s.GenerateLSPSCR(Path.Combine(Scheme.Dir(), "axo.scr"));
			string lsp = File.ReadAllText(MyConfig.Instance.lspGenFilename);
			string damper = lsp.Substring(lsp.IndexOf(";Written by Shiber") + 1);
			damper = damper.Substring(damper.IndexOf('\n'), damper.IndexOf(";Written by") - damper.IndexOf('\n'));
			List<string> last = Forms(damper).Where(f => f.Contains("(entlast)")).ToList();
			Assert.Equal(3, last.Count);                    // линия участка, блок со слоем, атрибуты блока
			// каждая форма с (entlast) — if без ветки "иначе"
			Assert.All(last, f => { Assert.StartsWith("(if ", f); Assert.Single(Forms(f.Substring(1, f.Length - 2))); });
		}

		/// <summary>Формы LISP верхнего уровня в text; строки и комментарии после ; пропускаются.</summary>
		static List<string> Forms(string text)
		{
			List<string> forms = new List<string>();
			for (int i = 0, depth = 0, start = 0; i < text.Length; i++)
			{
				if (text[i] == ';') { i = text.IndexOf('\n', i); if (i < 0) break; }
				else if (text[i] == '"') { while (text[++i] != '"') if (text[i] == '\\') i++; }
				else if (text[i] == '(' && depth++ == 0) start = i;
				else if (text[i] == ')' && --depth == 0) forms.Add(text.Substring(start, i - start + 1));
			}
			return forms;
		}

		static string[] Matches(string text, string pattern, string join)
		{
			return Regex.Matches(text, pattern).Cast<Match>()
				.Select(m => string.Join(join, m.Groups.Cast<Group>().Skip(1).Select(g => g.Value))).ToArray();
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PRESENTATION;
using ZENNEFEN;

namespace SVent.Tests
{
	/// <summary>
	/// Система с двумя ветками, нарисованная кнопками направлений и посчитанная без увязки:
	/// 1.1 вправо, 2.1 вправо, 2.2 вверх; тройник после 1.1, ветка 3.1 вниз.
	/// </summary>
	public static class Scheme
	{
		public static ZENNEFEN.SVent TwoBranches(MainForm form)
		{
			ElementParam panel = App.Field<ElementParam>(form, "elementParam");
			App.NewSystem(form);
			App.Call(form, "mn_Inflate_Click");
			panel.mn_ChgMode_AddChg_Dirs_Click(App.Menu(form, "mn_AddDir"), EventArgs.Empty);
			foreach (string b in new[] { "bt_ApX", "bt_ApX", "bt_ApZ" }) App.Direction(panel, b);
			ZENNEFEN.SVent s = Chief.sVent;
			s.SelectSegmentAndFresh(s.FindSegmentByNum(1, 1));
			panel.AffectNumber();   // Пробел: узел за участком 1.1 меняет номер, к нему пристраивается ветка
			App.Direction(panel, "bt_AnZ");
			App.Call(form, "miSimpleCalc_Click");
			return s;
		}

		/// <summary>Обе части схемы: элементы с номерами, длинами, сечениями, точками и узлами.</summary>
		public static string Signature(ZENNEFEN.SVent s)
		{
			StringBuilder sb = new StringBuilder();
			SystemType selected = ZENNEFEN.SVent.selectedSystemType;
			foreach (SystemType part in new[] { SystemType.InflateSystem, SystemType.SuckSystem })
			{
				ZENNEFEN.SVent.selectedSystemType = part;
				foreach (TwoBindPointElement e in s.Elements)
				{
					Knot k = e.pathP.forthMK;
					sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2}.{3} L={4} {5} ({6};{7};{8}) {9} {10}\n",
						part, e.GetType().Name, e.number, e.subNumber(), e.length, e.cutOut.isCircle ? "D" + e.cutOut.D : e.cutOut.B + "x" + e.cutOut.H,
						e.outPointF3D.x, e.outPointF3D.y, e.outPointF3D.z, k == null ? "" : k.knotConvention(), k == null ? "" : k.KnotID);
				}
			}
			ZENNEFEN.SVent.selectedSystemType = selected;
			return sb.ToString();
		}

		public static string Dir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "svent-tests");
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>Сообщения строки состояния, выданные за время action.</summary>
		public static List<string> Status(Action action)
		{
			App.Messages.Clear();
			action();
			return new List<string>(App.Messages);
		}

		/// <summary>
		/// Закрывает окна сообщений, которые программа показывает модально (например, когда нет
		/// браузера для Out.htm), и запоминает их заголовки.
		/// </summary>
		public sealed class Boxes : IDisposable
		{
			public readonly List<string> Titles = new List<string>();
			readonly Timer timer = new Timer { Interval = 200 };

			public Boxes()
			{
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
						if (f.Modal) { Titles.Add(f.Text); f.Close(); }
				};
				timer.Start();
			}

			public void Dispose() { timer.Dispose(); }
		}
	}
}

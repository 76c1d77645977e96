using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PRESENTATION;
using Xunit;

namespace SVent.Tests
{
	/// <summary>
	/// Главное окно, созданное так же, как его создает Main; обработчики меню и кнопок вызываются
	/// по имени, как их вызывает WinForms.
	/// </summary>
	public static class App
	{
		static MainForm form;

		/// <summary>Сообщения строки состояния с последней очистки.</summary>
		public static readonly List<string> Messages = new List<string>();

		/// <summary>Главное окно одно на процесс, как в программе (KnotChooser и др. — одиночки).</summary>
		public static MainForm Start()
		{
			if (form != null) return form;
			// Программа читает данные рядом со своим exe; здесь exe — это testhost.
			string exeDir = CommonUse.MyConfig.Instance.prgPath;
			foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
				if (".xml.xsd.xsl.cur".Contains(Path.GetExtension(f)) && Path.GetExtension(f) != "")
					File.Copy(f, Path.Combine(exeDir, Path.GetFileName(f)), true);
			CommonUse.MyConfig.RunTime = true;
			Chief.LoadIni();
			form = new MainForm();
			ZENNEFEN.CtrlUser.Instance.statusMessageOccur += Messages.Add;
			return form;
		}

		/// <summary>Файл → Новая система; прежняя схема считается сохраненной, чтобы не было вопроса.</summary>
		public static void NewSystem(MainForm form)
		{
			if (Chief.sVent != null) Chief.sVent.IsChangedForSave = false;
			Call(form, "menuItemNewSVent_Click");
		}

		public static object Call(object target, string handler, params object[] args)
		{
			MethodInfo m = target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			try { return m.Invoke(target, args.Length == 0 ? new object[] { null, EventArgs.Empty } : args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		/// <summary>Кнопка панели направлений (bt_ApX, bt_AnY, ...): добавляет или поворачивает участок.</summary>
		public static void Direction(ElementParam panel, string button)
		{
			Call(panel, "bt_AddChg_Dirs_Click", new Button { Name = button }, EventArgs.Empty);
		}

		/// <summary>Ввод в числовое поле панели так, как его передает программа: правка, затем простой цикла.</summary>
		public static void Type(ElementParam panel, string field, string text)
		{
			TextBox box = (TextBox)Field<BaseNumeric>(panel, field).NumericControl;
			box.Text = text;
			box.Modified = true;
			Call(panel, "num_TextChanged", box, EventArgs.Empty);
			Call(panel, "beforeIdle", null, EventArgs.Empty);
			Call(panel, "beforeIdle", null, EventArgs.Empty);
		}

		/// <summary>Окно на экране, как его видит пользователь; после action оно снова скрыто.</summary>
		public static void Shown(MainForm form, Action action)
		{
			form.Show();
			Application.DoEvents();
			try { action(); }
			finally { form.Hide(); }
		}

		/// <summary>Настоящее нажатие клавиши в X (xdotool) над окном, затем обработка сообщений.</summary>
		public static void Key(Form form, string key)
		{
			System.Drawing.Point p = form.PointToScreen(new System.Drawing.Point(form.ClientSize.Width / 2, 10));
			foreach (string command in new[] { "mousemove " + p.X + " " + p.Y, "key " + key })
			{
				System.Diagnostics.Process.Start("xdotool", command).WaitForExit();
				for (int i = 0; i < 10; i++) { System.Threading.Thread.Sleep(50); Application.DoEvents(); }
			}
		}

		/// <summary>Точки экрана в rect, которые удовлетворяют test (то, что видно на экране).</summary>
		public static int Pixels(System.Drawing.Rectangle rect, Func<System.Drawing.Color, bool> test)
		{
			Application.DoEvents();
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(rect.Width, rect.Height))
			{
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
					g.CopyFromScreen(rect.Location, System.Drawing.Point.Empty, rect.Size);
				int n = 0;
				for (int x = 0; x < rect.Width; x++)
					for (int y = 0; y < rect.Height; y++)
						if (test(bmp.GetPixel(x, y))) n++;
				return n;
			}
		}

		public static MenuItem Menu(MainForm form, string name) { return Field<MenuItem>(form, name); }

		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
		}
	}

	/// <summary>Тесты с главным окном делят статическое состояние программы и идут по одному.</summary>
	[CollectionDefinition("App", DisableParallelization = true)]
	public class AppCollection { }
}

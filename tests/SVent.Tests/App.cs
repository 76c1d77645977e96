using System;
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
		public static MainForm Start()
		{
			// Программа читает данные рядом со своим exe; здесь exe — это testhost.
			string exeDir = CommonUse.MyConfig.Instance.prgPath;
			foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
				if (".xml.xsd.xsl.cur".Contains(Path.GetExtension(f)) && Path.GetExtension(f) != "")
					File.Copy(f, Path.Combine(exeDir, Path.GetFileName(f)), true);
			CommonUse.MyConfig.RunTime = true;
			Chief.LoadIni();
			return new MainForm();
		}

		public static object Call(object target, string handler, params object[] args)
		{
			MethodInfo m = target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			try { return m.Invoke(target, args.Length == 0 ? new object[] { null, EventArgs.Empty } : args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}

		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
		}
	}

	/// <summary>Тесты с главным окном делят статическое состояние программы и идут по одному.</summary>
	[CollectionDefinition("App", DisableParallelization = true)]
	public class AppCollection { }
}

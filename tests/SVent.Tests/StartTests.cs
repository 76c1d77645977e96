/*
 * Starts the main form through App helpers, creates a new system and checks the ventilator is
 * current with its Q shown in the parameter panel, then saves the ini; a second test checks status
 * history order.
 */
using System.IO;
using CommonUse;
using PRESENTATION;
using Xunit;
using ZENNEFEN;

namespace SVent.Tests
{
	/// <summary>
	/// The shared collection keeps these tests from running in parallel, since they use static
	/// state like Chief.sVent.
	/// </summary>
	[Collection("App")]
	public class StartTests
	{
		[Fact]
		public void MainWindow_NewSystem_ThenExitSavesIni()
		{
			MainForm form = App.Start();
			{
				App.NewSystem(form);

				ZENNEFEN.SVent s = Chief.sVent;
				Assert.NotNull(s);
				Assert.Same(s.ventilator, s.currentElement);
				ElementParam panel = App.Field<ElementParam>(form, "elementParam");
				Assert.Equal(s.ventilator.q.ToString("0", MyConfig.numberFormatInfo), panel.Q);
			}
			// Deleting first makes the Exists check prove SaveIni wrote the file.
			File.Delete(MyConfig.Instance.configFilename);
			Chief.SaveIni();
			Assert.True(File.Exists(MyConfig.Instance.configFilename));
		}

		[Fact]
		public void StatusHistory_NewestFirst()
		{
			MainForm form = App.Start();
			CtrlUser.Instance.RaiseStatusMessageOccur("первое");
			CtrlUser.Instance.RaiseStatusMessageOccur("второе");
			App.Call(form, "lb_StatusText_Click");
			// The last message raised is listed first, each line ending in CRLF.
			Assert.StartsWith("второе\r\nпервое\r\n", App.Field<System.Windows.Forms.TextBox>(form, "_tbStatus").Text);
			App.Field<System.Windows.Forms.Form>(form, "_statusTextForm").Close();
		}
	}
}

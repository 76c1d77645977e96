/*
 * Main window of a scheme editor: it hosts the drawing (graphWindow), the fragment view and the
 * element parameter panel, and turns menu, button, key and wheel input into calls on Chief, the
 * current SVent and elementParam. The constructor subscribes form methods to named controller
 * events, so scheme changes flow back through SVentChanged, UpdateCaption, KnotUnRedef and the
 * other subscribed methods. Status messages from both controllers go through RefreshStatus, which
 * keeps a history and blinks the status label with timer1. Reports and xdat files are written as
 * XML through StartXmlFull and EndXmlFull, with the view's scale and origin passed to
 * GenerateResult. Main sets RunTime and loads settings before the form exists and saves them after
 * it closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using ZENNEFEN;
using MessageBox = System.Windows.Forms.MessageBox;
using XmlTextWriter = System.Xml.XmlTextWriter;
using Path = System.IO.Path;
using File = System.IO.File;
using CommonUse;
using PointF=System.Drawing.PointF;


namespace PRESENTATION
{
	/// <summary>
	/// Главная форма программы.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form,IMessageFilter {
		/// <summary>
		/// Top menu groups; File and the about item are visible from the start, while the system,
		/// segment, branch and filter groups start hidden and are shown or hidden by SVentChanged
		/// as a scheme appears or disappears.
		/// </summary>
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnFile;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItemNewSVent;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Zoom box. Its value v and the drawing scale satisfy scale = 3300 / v, and
		/// InitializeComponent limits v to 5..10000 in steps of 15, so scale runs from 660 down to
		/// 0.33.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDown1;
		private System.Windows.Forms.Button ViewAll;
		private System.Windows.Forms.GroupBox gb_Auto;
		private System.Windows.Forms.RadioButton rb_Move;
		private System.Windows.Forms.RadioButton rb_ScaleMove;
		private System.Windows.Forms.ToolTip toolTip1;
        /// <summary>
        /// Drives the status label's blink cycle; its Tick handler is attached in the constructor
        /// only at run time, not in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Panel pl_Itemization;
		private System.Windows.Forms.Panel panel2;
		/// <summary>
		/// Main drawing surface; its scale and origin are passed into every GenerateResult call, so
		/// the xdat and report XML depend on the current view.
		/// </summary>
		private GraphWindow graphWindow;
        /// <summary>
        /// Starts hidden from InitializeComponent; it hooks itself to the controllers in its own
        /// Subscribe, called from the constructor.
        /// </summary>
        private FragmentWindow fragmentWindow;
		private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Confirmation panel for direction changes: KnotUnRedef shows it, and only
        /// bt_AcceptNewDirs_Click hides it again, after the scheme accepts the new directions.
        /// </summary>
        private System.Windows.Forms.Panel pl_KnotUnRedef;
		private System.Windows.Forms.Panel pl_GraphTools;
		private System.Windows.Forms.Button bt_AcceptNewDirs;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Panel panel4;

		/// <summary>
		/// Appears at the end of every caption built by UpdateCaption, as the initial title set in
		/// the constructor, and at the start of the about box text.
		/// </summary>
		private string PrgName { get { return "демо SVent"; } }

		private System.Windows.Forms.Label lb_StatusText;
		private System.Windows.Forms.Label lb_AcceptDir;
		private System.Windows.Forms.MenuItem mn_ChgDir;
		private System.Windows.Forms.MenuItem mn_AddDir;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem mn_MakeKrugl;
		private System.Windows.Forms.MenuItem mn_MakeKvadr;
		/// <summary>
		/// Parameter panel; besides its own subscription it handles four menu items wired in the
		/// constructor and decides in PreFilterMessage whether a Space key press is swallowed.
		/// </summary>
		private PRESENTATION.ElementParam elementParam;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem mnDeleteYes;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem mn_SytemType;
		private System.Windows.Forms.MenuItem mn_Inflate;
		private System.Windows.Forms.MenuItem mn_Suck;

		private System.Windows.Forms.MenuItem miSave;
		private System.Windows.Forms.MenuItem miLoad;
		private System.Windows.Forms.MenuItem miCalc;
		private System.Windows.Forms.MenuItem mn_Uchastok;
		private System.Windows.Forms.MenuItem miSimpleCalc;
		private System.Windows.Forms.MenuItem mnBalanceFromVentilator;
		private System.Windows.Forms.MenuItem miPrintDoc;
		private System.Windows.Forms.MenuItem miDXF;
		/// <summary>
		/// One dialog serves every open command; each handler sets Filter, Title and Multiselect
		/// before ShowDialog, so settings from the previous command do not carry over.
		/// </summary>
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		/// <summary>
		/// Shared by every save and export command. Its FileName also serves as the current
		/// document's name: the load handlers set it, a new scheme and multi-file reports clear it,
		/// and SaveSVentDlg and mnMultiReport_Click read it back.
		/// </summary>
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		/// <summary>
		/// Returns "" instead of throwing when FileName holds characters that are invalid in a
		/// path.
		/// </summary>
		public string dialog1FileNameWoExt { 
			get {
				try {
					// Example: a FileName of "proj\sys.datb" gives "sys". The name comes from the
					// save dialog even when an open dialog uses it, as in miOpenDxf_Click.
					return Path.GetFileNameWithoutExtension(SaveFileDialog1.FileName);
				}
				catch (ArgumentException) { return "";}
			} 
		}
		private System.Windows.Forms.MenuItem miQuit;
		private System.Windows.Forms.MenuItem menuItem3;
		/// <summary>
		/// Calculation settings dialog, created once in the constructor; miCalc_Click shows it with
		/// 1 and mnBalanceFromCur_Click with 2.
		/// </summary>
		private Settings settings;
		/// <summary>
		/// Created once in the constructor and reused by every mnFilter_Click.
		/// </summary>
		private Filter filter;
		private System.Windows.Forms.MenuItem mnLSPGen;
		private System.Windows.Forms.MenuItem mnLSPPlanGen;
		private System.Windows.Forms.MenuItem mnRotateFromCur;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem mnBalanceFromCur;
		private System.Windows.Forms.MenuItem mnMultiReportSeparate;
		private System.Windows.Forms.MenuItem mnGoUch;
		/// <summary>
		/// Segment number entry; Enter in its inner NumericControl and the Ctrl+G menu item both
		/// lead to selectUchByNum.
		/// </summary>
		private PRESENTATION.SomeNumeric tbUchNumber;
		private System.Windows.Forms.MenuItem copyBranch;
		private System.Windows.Forms.MenuItem pasteBranch;
		private System.Windows.Forms.MenuItem mnBranch;
		private System.Windows.Forms.MenuItem mnDeleteBranch;
		private System.Windows.Forms.MenuItem mnRemoveBranch;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem mnBranchToCircle;
		private System.Windows.Forms.MenuItem mnBranchToSquare;
		private System.Windows.Forms.MenuItem menuItem21;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem menuItem22;
		private System.Windows.Forms.MenuItem mnMakeSameKnots;
		private System.Windows.Forms.MenuItem menuItem24;
		private System.Windows.Forms.MenuItem miSave2;
		private System.Windows.Forms.MenuItem miLoad2;
		private System.Windows.Forms.MenuItem menuItem23;
		private System.Windows.Forms.MenuItem mnRemoveKD;
		private System.Windows.Forms.MenuItem mnFilter;
		private System.Windows.Forms.MenuItem menuItem25;
		private System.Windows.Forms.MenuItem menuItem26;
		private System.Windows.Forms.MenuItem mnuWord;
		private System.Windows.Forms.MenuItem mnuOO;
		private System.Windows.Forms.MenuItem mnMultiReportSumm;
        private System.Windows.Forms.MenuItem mnuDebug;
        private System.Windows.Forms.MenuItem miOpenDxf;
        private System.Windows.Forms.MenuItem miSaveAs;
        private System.Windows.Forms.MenuItem menuItem1;
        private Button btSimpleCalc;
        private MenuItem mnRegalating;

		
		/// <summary>
		/// InitializeComponent already creates both dialogs; the lazy getters only cover a null
		/// field.
		/// </summary>
		private OpenFileDialog OpenFileDialog1
		{
			get {
				if (this.openFileDialog1 == null) {
					this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			}
				return openFileDialog1;
			} 
		}
        private SaveFileDialog SaveFileDialog1
		{
			get {
				if (this.saveFileDialog1 == null) {
					this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
				}
				return saveFileDialog1;
			} 
		}
		

		private ToolTip toolTip
		{
			get { return toolTip1; }
			set { toolTip1 = value; }
		}
		/// <summary>
		/// The last text passed to RefreshStatus, compared against the next one to drop repeats
		/// while blinking; it starts null, so the first message is never dropped.
		/// </summary>
		private string LaststatusMessage;
		/// <summary>
		/// Message history, newest first; created in the constructor only at run time. The 2048 is
		/// just the starting capacity, and RefreshStatus caps the length at 8500 plus the
		/// six-character marker.
		/// </summary>
		private StringBuilder statusStringBuilder;
        /// <summary>
        /// The constant linking the zoom box and the drawing scale: value × scale = 3300 wherever
        /// the two are synchronised.
        /// </summary>
        private int _adpt = 3300;
        /// <summary>
        /// History window; null while closed. lb_StatusText_Click creates it and
        /// _statusTextForm_Closed clears it.
        /// </summary>
        private Form _statusTextForm = null;
        /// <summary>
        /// Text box inside the history window; RefreshStatus writes it only while _statusTextForm
        /// is not null.
        /// </summary>
        private TextBox _tbStatus;

		/*объект читается только извне*/
		private SVent sVent { get { 
					// The form holds no scheme of its own: each access reads Chief.sVent anew, so
					// after Chief creates or loads a scheme every handler here works on the new
					// one, and sees null when none is open.
					return Chief.sVent; 
		} }
        #region Updating Status

        /// <summary>
        /// Adapter for CtrlPresent, whose delegate passes an object; the object must be a string or
        /// null, or the cast throws InvalidCastException.
        /// </summary>
        public void RefreshStatusO(object o)
        {
            RefreshStatus((string)o);
        }
        /// <summary>
        /// Takes every status message from both controllers. It records the message in the history,
        /// mirrors the history into the history window when that is open, and then either starts
        /// the blink cycle run by timer1_Tick or, with blinking off, stops the timer and shows the
        /// text plainly. Tag starts at -1 from InitializeComponent.
        /// </summary>
        public void RefreshStatus(string message)
        {
            // A repeat of the last message is dropped while the label is still blinking (Tag above
            // zero). A burst of identical messages then neither restarts the blink nor fills the
            // history.
            if (this.LaststatusMessage == message && (int)this.lb_StatusText.Tag > 0)
                return;
            // History is kept newest first. Past 8500 characters the oldest tail is cut and
            // "|....." appended, e.g. 8530 characters become 8500 + 6 = 8506. The next insert cuts
            // the marker away with the tail and appends it again.
            statusStringBuilder.Insert(0,message+"\r\n");
            if (statusStringBuilder.Length > 8500) { //Для большего лучше использовать TextBox
                statusStringBuilder.Length = 8500;
                statusStringBuilder.Append("|.....");
            }
            // The history window is filled from the whole history each time, so it stays current
            // while it is open.
            if (_statusTextForm != null)
                _tbStatus.Text = statusStringBuilder.ToString();
            LaststatusMessage = message;
            // A previous blink may have left the label hidden mid-toggle, so it is made visible
            // before the new text is shown.
            this.lb_StatusText.Visible = true;

            if (Chief.IsStatusBlink)
            {
                // восстанавливаем предыдущий ToolTip

                string previousToolTip = "";
                // While the timer still runs, the previous tooltip text is kept and placed after
                // the new message, so messages arriving close together pile up in one tooltip.
                if (timer1.Enabled)//если таймер работает
                {
                    //устанавливаем справку на самое последнее сообщение
                    previousToolTip = toolTip1.GetToolTip(this.lb_StatusText);
                }
                // Only the first line of a multi-line message is shown in the label; the whole
                // text goes to the tooltip.
                this.lb_StatusText.Text = message.Split('\n')[0] + "...";
                // Red bold marks a fresh message; timer1_Tick turns it gray and regular once the
                // blinking ends.
                this.lb_StatusText.ForeColor = System.Drawing.Color.Red;
                this.lb_StatusText.Font = new Font(this.lb_StatusText.Font, FontStyle.Bold);

                //теперь для последнего текста - устанавливаем справку, отображающую текст последнего сообщения
                this.toolTip1.SetToolTip(this.lb_StatusText, message + "\n" + previousToolTip);
                // Tag counts the blink ticks. Four toggles at 500 ms leave the label visible after
                // 2 s. The next tick turns it gray and switches to 5000 ms, and the tick after
                // that shows the hint, about 7.5 s after the message.
                timer1.Interval = 500;
                this.lb_StatusText.Tag = 4;
                timer1.Start();
            }
            else
            {
                // Stopping the timer keeps a tick left from an earlier blink cycle from graying
                // this text or replacing it with the hint.
                timer1.Stop();
                this.lb_StatusText.Text = message;
            }
            // Pumps messages so the label repaints while a long synchronous calculation reports
            // progress.
            System.Windows.Forms.Application.DoEvents();
        }
        /// <summary>
        /// RefreshStatus sets Tag to 4 and starts the timer; only this handler counts Tag down and
        /// moves the label through its blink, gray and hint states.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {

            // Tag above zero means still blinking, zero means drop the highlight once, below zero
            // means the final state.
            if ((int)this.lb_StatusText.Tag >0) // еще мигаем
            {
                // The label is visible when the cycle starts, so the odd ticks hide it and the
                // even ticks show it again.
                this.lb_StatusText.Visible = !this.lb_StatusText.Visible;
                this.lb_StatusText.Tag = (int)this.lb_StatusText.Tag - 1;
            }
            else if ((int)this.lb_StatusText.Tag == 0)// прекращаем съедать проц формироваием ToolTip
            {
                this.lb_StatusText.ForeColor = System.Drawing.Color.Gray;
                this.lb_StatusText.Font = new Font(this.lb_StatusText.Font, FontStyle.Regular);
                this.lb_StatusText.Tag = (int)this.lb_StatusText.Tag - 1;
                timer1.Interval = 5000;
            }
            else
            {
                // The timer stops here, so the next message starts a fresh tooltip instead of
                // stacking onto this one.
                timer1.Stop();

                //отображаем длинный текст последнего сообщения
                this.lb_StatusText.Text = "Подведите мышь сюда, чтобы увидеть подробности последнего сообщения";
                // The stacked tooltip text is read before RemoveAll so it can be set again with
                // the header prefixed only once.
                string lastToolTip = this.toolTip1.GetToolTip(this.lb_StatusText);
                this.toolTip1.RemoveAll();
                this.toolTip1.SetToolTip(this.lb_StatusText, "Последнее сообщение: \n" + lastToolTip);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        #endregion //Updating Status
        
        /// <summary>
        /// At run time, with blinking on, the order matters: the child windows subscribe first,
        /// then this form subscribes to the named controller events, and the zoom and window
        /// placement are restored last.
        /// </summary>
        public MainForm()
        {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // At design time RunTime is false (Main sets it before creating the form), so only the
            // designer part of the constructor runs.
            if (!MyConfig.RunTime) return;

			statusStringBuilder = new StringBuilder(2048);


            // Attached here rather than in InitializeComponent, so the designer never runs the
            // blink logic.
            timer1.Tick += new EventHandler(timer1_Tick);

			// Each child window registers its own handlers with the controllers before this form
			// registers its handlers.
			graphWindow.Subscribe();
			fragmentWindow.Subscribe();
			elementParam.Subscribe();

			// These menu items are handled by elementParam, not by this form.
			mn_AddDir.Click += new System.EventHandler(this.elementParam.mn_ChgMode_AddChg_Dirs_Click);
			mn_ChgDir.Click += new System.EventHandler(this.elementParam.mn_ChgMode_AddChg_Dirs_Click);
			menuItem7.Click += new System.EventHandler(this.elementParam.menuItem7_Click);
			mnDeleteYes.Click += new System.EventHandler(this.elementParam.menuItem10_Click);

            /* подписываемся на события об изменениях/смене схемы: */


			ZENNEFEN.CtrlUser.Instance.AddSubscriber(this, "KnotUnRedef", "knotUnRedef");
			ZENNEFEN.CtrlUser.Instance.AddSubscriber(this, "SVentChanged", "sVentChanged");
			
			// UpdateCaption serves two events, so the unsaved mark in the title is refreshed both
			// after a change and after a save.
			CtrlPresent.Instance.AddSubscriber(this, "UpdateCaption",  "changesForSave"); 
			CtrlPresent.Instance.AddSubscriber(this, "UpdateCaption",  "sVentSaved");
			
			CtrlPresent.Instance.AddSubscriber(this, "graphWindow_scaleChanged", "scaleChanging");
            CtrlPresent.Instance.AddSubscriber(this, "CutOutTypeChanged", "cutOutTypeChanged");
			CtrlPresent.Instance.AddSubscriber(this, "AddChgTypeChanged",	"addChgTypeChanged");
			CtrlPresent.Instance.AddSubscriber(this, "Branch_CopyKnotChanged",	"choosedKnotChanged");



            // The handler goes on the inner numeric control, because Enter is pressed inside it
            // and not on the SomeNumeric wrapper.
            tbUchNumber.NumericControl.KeyDown += new System.Windows.Forms.KeyEventHandler(tbUchNumber_KeyDown);

			//Выбираем режим авторастяжки: масштаб
			rb_ScaleMove.Checked = true;
			// Changing the value from the designer's 100 raises ValueChanged, which already sets
			// scale to 3300 / 50 = 66; the next line sets the same value directly.
			numericUpDown1.Value = 50;
			// Scale and box value are reciprocal through _adpt: a value of 50 gives 3300 / 50 =
			// 66.
			graphWindow.scale = (float)_adpt/(float)numericUpDown1.Value;
			// Both controllers report status through their own delegate types, and both end up in
			// RefreshStatus.
			CtrlUser.Instance.statusMessageOccur += new ZENNEFEN.B.StatusMessageOccur(this.RefreshStatus);
			CtrlPresent.Instance.statusMessageOccur += new PRESENTATION.P.SomeChanging1(this.RefreshStatusO);

			// The form filters keyboard and wheel messages for the whole application; see
			// PreFilterMessage.
			Application.AddMessageFilter(this);
			// Manual placement lets the size and location stored in config take effect; the title
			// stays PrgName until UpdateCaption replaces it.
			this.StartPosition = FormStartPosition.Manual;
			this.Size = CommonUse.MyConfig.Instance._MainFormSize;
			this.Location = CommonUse.MyConfig.Instance._MainFormLocation;
			this.Text = PrgName;

			this.settings = new Settings();
			this.filter = new Filter();

			// The editor radio pair starts with exactly one item checked, restored from config.
			mnuWord.Checked = CommonUse.MyConfig.Instance.IsWordSpecification;
			mnuOO.Checked = !mnuWord.Checked;
		}
		//обработка событий
		public void KnotUnRedef()
		{

			//ограничиваем действия пользователя, пока он не подтвердит изменения
			miSave.Enabled = false;
			// Together with miSave above, these stay disabled until bt_AcceptNewDirs confirms the
			// changes in bt_AcceptNewDirs_Click.
			miSaveAs.Enabled = false;
			mn_SytemType.Enabled = false;
			pl_KnotUnRedef.Visible = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the main menu, tooltip and timer created in InitializeComponent, so
			// disposing it releases them together with the form.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.mnFile = new System.Windows.Forms.MenuItem();
			this.menuItemNewSVent = new System.Windows.Forms.MenuItem();
			this.miSave = new System.Windows.Forms.MenuItem();
			this.miSaveAs = new System.Windows.Forms.MenuItem();
			this.miLoad = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miSave2 = new System.Windows.Forms.MenuItem();
			this.miLoad2 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miQuit = new System.Windows.Forms.MenuItem();
			this.mn_SytemType = new System.Windows.Forms.MenuItem();
			this.mn_Inflate = new System.Windows.Forms.MenuItem();
			this.mn_Suck = new System.Windows.Forms.MenuItem();
			this.menuItem20 = new System.Windows.Forms.MenuItem();
			this.miCalc = new System.Windows.Forms.MenuItem();
			this.miSimpleCalc = new System.Windows.Forms.MenuItem();
			this.mnBalanceFromVentilator = new System.Windows.Forms.MenuItem();
			this.mnRegalating = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.mnBalanceFromCur = new System.Windows.Forms.MenuItem();
			this.miPrintDoc = new System.Windows.Forms.MenuItem();
			this.mnMultiReportSumm = new System.Windows.Forms.MenuItem();
			this.mnMultiReportSeparate = new System.Windows.Forms.MenuItem();
			this.menuItem19 = new System.Windows.Forms.MenuItem();
			this.miDXF = new System.Windows.Forms.MenuItem();
			this.mnLSPGen = new System.Windows.Forms.MenuItem();
			this.mnLSPPlanGen = new System.Windows.Forms.MenuItem();
			this.menuItem25 = new System.Windows.Forms.MenuItem();
			this.menuItem26 = new System.Windows.Forms.MenuItem();
			this.mnuWord = new System.Windows.Forms.MenuItem();
			this.mnuOO = new System.Windows.Forms.MenuItem();
			this.mn_Uchastok = new System.Windows.Forms.MenuItem();
			this.menuItem23 = new System.Windows.Forms.MenuItem();
			this.mnRemoveKD = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mn_ChgDir = new System.Windows.Forms.MenuItem();
			this.mn_AddDir = new System.Windows.Forms.MenuItem();
			this.menuItem22 = new System.Windows.Forms.MenuItem();
			this.mnRotateFromCur = new System.Windows.Forms.MenuItem();
			this.mnGoUch = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mn_MakeKrugl = new System.Windows.Forms.MenuItem();
			this.mn_MakeKvadr = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.mnDeleteYes = new System.Windows.Forms.MenuItem();
			this.mnBranch = new System.Windows.Forms.MenuItem();
			this.copyBranch = new System.Windows.Forms.MenuItem();
			this.pasteBranch = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.mnBranchToCircle = new System.Windows.Forms.MenuItem();
			this.mnBranchToSquare = new System.Windows.Forms.MenuItem();
			this.menuItem21 = new System.Windows.Forms.MenuItem();
			this.mnMakeSameKnots = new System.Windows.Forms.MenuItem();
			this.menuItem24 = new System.Windows.Forms.MenuItem();
			this.mnDeleteBranch = new System.Windows.Forms.MenuItem();
			this.menuItem18 = new System.Windows.Forms.MenuItem();
			this.mnRemoveBranch = new System.Windows.Forms.MenuItem();
			this.mnFilter = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mnuDebug = new System.Windows.Forms.MenuItem();
			this.miOpenDxf = new System.Windows.Forms.MenuItem();
			this.gb_Auto = new System.Windows.Forms.GroupBox();
			this.rb_ScaleMove = new System.Windows.Forms.RadioButton();
			this.rb_Move = new System.Windows.Forms.RadioButton();
			this.ViewAll = new System.Windows.Forms.Button();
			this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.btSimpleCalc = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.lb_StatusText = new System.Windows.Forms.Label();
			this.pl_Itemization = new System.Windows.Forms.Panel();
			this.elementParam = new PRESENTATION.ElementParam();
			this.pl_KnotUnRedef = new System.Windows.Forms.Panel();
			this.lb_AcceptDir = new System.Windows.Forms.Label();
			this.bt_AcceptNewDirs = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.fragmentWindow = new PRESENTATION.FragmentWindow();
			this.panel2 = new System.Windows.Forms.Panel();
			this.pl_GraphTools = new System.Windows.Forms.Panel();
			this.tbUchNumber = new PRESENTATION.SomeNumeric();
			this.panel3 = new System.Windows.Forms.Panel();
			this.graphWindow = new PRESENTATION.GraphWindow();
			this.panel4 = new System.Windows.Forms.Panel();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.gb_Auto.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
			this.pl_Itemization.SuspendLayout();
			this.pl_KnotUnRedef.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.pl_GraphTools.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnFile,
            this.mn_SytemType,
            this.mn_Uchastok,
            this.mnBranch,
            this.mnFilter,
            this.menuItem3,
            this.mnuDebug});
			// 
			// mnFile
			// 
			this.mnFile.Index = 0;
			this.mnFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemNewSVent,
            this.miSave,
            this.miSaveAs,
            this.miLoad,
            this.menuItem1,
            this.miSave2,
            this.miLoad2,
            this.menuItem4,
            this.miQuit});
			this.mnFile.Text = "Файл";
			// 
			// menuItemNewSVent
			// 
			this.menuItemNewSVent.Index = 0;
			this.menuItemNewSVent.Text = "Новая система";
			this.menuItemNewSVent.Click += new System.EventHandler(this.menuItemNewSVent_Click);
			// 
			// miSave
			// 
			this.miSave.Index = 1;
			this.miSave.Text = "Сохранить";
			this.miSave.Visible = false;
			this.miSave.Click += new System.EventHandler(this.miSave_Click);
			// 
			// miSaveAs
			// 
			this.miSaveAs.Index = 2;
			this.miSaveAs.Text = "Сохранить как";
			this.miSaveAs.Visible = false;
			this.miSaveAs.Click += new System.EventHandler(this.miSaveAs_Click);
			// 
			// miLoad
			// 
			this.miLoad.Index = 3;
			this.miLoad.Text = "Открыть";
			this.miLoad.Click += new System.EventHandler(this.miLoad_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 4;
			this.menuItem1.Text = "-";
			// 
			// miSave2
			// 
			this.miSave2.Index = 5;
			this.miSave2.Text = "Сохранить xdat";
			this.miSave2.Visible = false;
			this.miSave2.Click += new System.EventHandler(this.miSave2_Click);
			// 
			// miLoad2
			// 
			this.miLoad2.Index = 6;
			this.miLoad2.Text = "Открыть xdat";
			this.miLoad2.Click += new System.EventHandler(this.miLoad2_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 7;
			this.menuItem4.Text = "-";
			// 
			// miQuit
			// 
			this.miQuit.Index = 8;
			this.miQuit.Text = "Выход";
			this.miQuit.Click += new System.EventHandler(this.miQuit_Click);
			// 
			// mn_SytemType
			// 
			this.mn_SytemType.Index = 1;
			this.mn_SytemType.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mn_Inflate,
            this.mn_Suck,
            this.menuItem20,
            this.miCalc,
            this.miPrintDoc,
            this.mnMultiReportSumm,
            this.mnMultiReportSeparate,
            this.menuItem19,
            this.miDXF,
            this.mnLSPGen,
            this.mnLSPPlanGen,
            this.menuItem25,
            this.menuItem26});
			this.mn_SytemType.Text = "Система";
			this.mn_SytemType.Visible = false;
			// 
			// mn_Inflate
			// 
			this.mn_Inflate.Index = 0;
			this.mn_Inflate.RadioCheck = true;
			this.mn_Inflate.Text = "Нагнетающая часть";
			this.mn_Inflate.Click += new System.EventHandler(this.mn_Inflate_Click);
			// 
			// mn_Suck
			// 
			this.mn_Suck.Index = 1;
			this.mn_Suck.RadioCheck = true;
			this.mn_Suck.Text = "Всасывающая часть";
			this.mn_Suck.Click += new System.EventHandler(this.mn_Suck_Click);
			// 
			// menuItem20
			// 
			this.menuItem20.Index = 2;
			this.menuItem20.Text = "-";
			// 
			// miCalc
			// 
			this.miCalc.Index = 3;
			this.miCalc.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miSimpleCalc,
            this.mnBalanceFromVentilator,
            this.mnRegalating,
            this.menuItem13,
            this.mnBalanceFromCur});
			this.miCalc.Text = "Расчет";
			// 
			// miSimpleCalc
			// 
			this.miSimpleCalc.Index = 0;
			this.miSimpleCalc.Text = "Без увязки";
			this.miSimpleCalc.Click += new System.EventHandler(this.miSimpleCalc_Click);
			// 
			// mnBalanceFromVentilator
			// 
			this.mnBalanceFromVentilator.Index = 1;
			this.mnBalanceFromVentilator.Text = "С увязкой от вентилятора";
			this.mnBalanceFromVentilator.Click += new System.EventHandler(this.miCalc_Click);
			// 
			// mnRegalating
			// 
			this.mnRegalating.Index = 2;
			this.mnRegalating.Text = "Расчет и регулирование";
			this.mnRegalating.Click += new System.EventHandler(this.mnRegalating_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Index = 3;
			this.menuItem13.Text = "-";
			// 
			// mnBalanceFromCur
			// 
			this.mnBalanceFromCur.Index = 4;
			this.mnBalanceFromCur.Text = "С увязкой от текущего участка";
			this.mnBalanceFromCur.Click += new System.EventHandler(this.mnBalanceFromCur_Click);
			// 
			// miPrintDoc
			// 
			this.miPrintDoc.Index = 4;
			this.miPrintDoc.Text = "Отчет по всей системе";
			this.miPrintDoc.Click += new System.EventHandler(this.miPrintDoc_Click);
			// 
			// mnMultiReportSumm
			// 
			this.mnMultiReportSumm.Index = 5;
			this.mnMultiReportSumm.Tag = "Summ";
			this.mnMultiReportSumm.Text = "Сводный отчет по нескольким системам суммарно";
			this.mnMultiReportSumm.Click += new System.EventHandler(this.mnMultiReport_Click);
			// 
			// mnMultiReportSeparate
			// 
			this.mnMultiReportSeparate.Index = 6;
			this.mnMultiReportSeparate.Tag = "Separate";
			this.mnMultiReportSeparate.Text = "Сводный отчет по нескольким системам раздельно";
			this.mnMultiReportSeparate.Click += new System.EventHandler(this.mnMultiReport_Click);
			// 
			// menuItem19
			// 
			this.menuItem19.Index = 7;
			this.menuItem19.Text = "-";
			// 
			// miDXF
			// 
			this.miDXF.Index = 8;
			this.miDXF.Text = "Экспорт DXF";
			this.miDXF.Click += new System.EventHandler(this.miDXF_Click);
			// 
			// mnLSPGen
			// 
			this.mnLSPGen.Index = 9;
			this.mnLSPGen.Text = "Аксонометрия SCR/LSP AutoCad";
			this.mnLSPGen.Click += new System.EventHandler(this.mnLSPGen_Click);
			// 
			// mnLSPPlanGen
			// 
			this.mnLSPPlanGen.Index = 10;
			this.mnLSPPlanGen.Text = "План SCR/LSP (тест)";
			this.mnLSPPlanGen.Click += new System.EventHandler(this.mnLSPPlanGen_Click);
			// 
			// menuItem25
			// 
			this.menuItem25.Index = 11;
			this.menuItem25.Text = "-";
			// 
			// menuItem26
			// 
			this.menuItem26.Index = 12;
			this.menuItem26.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuWord,
            this.mnuOO});
			this.menuItem26.Text = "Редактор для спецификации:";
			// 
			// mnuWord
			// 
			this.mnuWord.Index = 0;
			this.mnuWord.RadioCheck = true;
			this.mnuWord.Tag = "0";
			this.mnuWord.Text = "MS Word";
			this.mnuWord.Click += new System.EventHandler(this.mnuMSOO_Click);
			// 
			// mnuOO
			// 
			this.mnuOO.Index = 1;
			this.mnuOO.RadioCheck = true;
			this.mnuOO.Tag = "1";
			this.mnuOO.Text = "Open Office";
			this.mnuOO.Click += new System.EventHandler(this.mnuMSOO_Click);
			// 
			// mn_Uchastok
			// 
			this.mn_Uchastok.Index = 2;
			this.mn_Uchastok.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem23,
            this.mnRemoveKD,
            this.menuItem5,
            this.menuItem2,
            this.mn_ChgDir,
            this.mn_AddDir,
            this.menuItem22,
            this.mnRotateFromCur,
            this.mnGoUch,
            this.menuItem6,
            this.mn_MakeKrugl,
            this.mn_MakeKvadr,
            this.menuItem9,
            this.menuItem8});
			this.mn_Uchastok.Text = "Участок";
			this.mn_Uchastok.Visible = false;
			// 
			// menuItem23
			// 
			this.menuItem23.Index = 0;
			this.menuItem23.Text = "Вставить шибер в середину уч.";
			this.menuItem23.Click += new System.EventHandler(this.mnInsKD);
			// 
			// mnRemoveKD
			// 
			this.mnRemoveKD.Index = 1;
			this.mnRemoveKD.Text = "Удалить шибер/конфузор рядом";
			this.mnRemoveKD.Click += new System.EventHandler(this.mnRemoveKD_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem7});
			this.menuItem5.Text = "Вставить новый";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 0;
			this.menuItem7.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.menuItem7.Text = "Перед текущим";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.Text = "-";
			// 
			// mn_ChgDir
			// 
			this.mn_ChgDir.Index = 4;
			this.mn_ChgDir.RadioCheck = true;
			this.mn_ChgDir.Text = "Изменять направление";
			// 
			// mn_AddDir
			// 
			this.mn_AddDir.Checked = true;
			this.mn_AddDir.Index = 5;
			this.mn_AddDir.RadioCheck = true;
			this.mn_AddDir.Text = "Добавлять новый";
			// 
			// menuItem22
			// 
			this.menuItem22.Index = 6;
			this.menuItem22.Text = "-";
			// 
			// mnRotateFromCur
			// 
			this.mnRotateFromCur.Index = 7;
			this.mnRotateFromCur.Text = "Повернуть все от текущего";
			this.mnRotateFromCur.Click += new System.EventHandler(this.mnRotateAll_Click);
			// 
			// mnGoUch
			// 
			this.mnGoUch.Index = 8;
			this.mnGoUch.Shortcut = System.Windows.Forms.Shortcut.CtrlG;
			this.mnGoUch.Text = "Переход к участку №";
			this.mnGoUch.Click += new System.EventHandler(this.mnGoUch_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 9;
			this.menuItem6.Text = "-";
			// 
			// mn_MakeKrugl
			// 
			this.mn_MakeKrugl.Checked = true;
			this.mn_MakeKrugl.Index = 10;
			this.mn_MakeKrugl.RadioCheck = true;
			this.mn_MakeKrugl.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.mn_MakeKrugl.Text = "Круглый";
			this.mn_MakeKrugl.Click += new System.EventHandler(this.mn_KruglKvadr_Click);
			// 
			// mn_MakeKvadr
			// 
			this.mn_MakeKvadr.Index = 11;
			this.mn_MakeKvadr.RadioCheck = true;
			this.mn_MakeKvadr.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.mn_MakeKvadr.Text = "Прямоугольный";
			this.mn_MakeKvadr.Click += new System.EventHandler(this.mn_KruglKvadr_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 12;
			this.menuItem9.Text = "-";
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 13;
			this.menuItem8.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem11,
            this.mnDeleteYes});
			this.menuItem8.Text = "Удалить текущий";
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 0;
			this.menuItem11.Text = "-";
			// 
			// mnDeleteYes
			// 
			this.mnDeleteYes.Index = 1;
			this.mnDeleteYes.Text = "Да";
			// 
			// mnBranch
			// 
			this.mnBranch.Index = 3;
			this.mnBranch.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.copyBranch,
            this.pasteBranch,
            this.menuItem17,
            this.mnBranchToCircle,
            this.mnBranchToSquare,
            this.menuItem21,
            this.mnMakeSameKnots,
            this.menuItem24,
            this.mnDeleteBranch});
			this.mnBranch.Text = "Ветка";
			this.mnBranch.Visible = false;
			// 
			// copyBranch
			// 
			this.copyBranch.Index = 0;
			this.copyBranch.Text = "Копировать в буфер от текущего участка";
			this.copyBranch.Click += new System.EventHandler(this.copyBranch_Click);
			// 
			// pasteBranch
			// 
			this.pasteBranch.Index = 1;
			this.pasteBranch.Text = "Пристроить из буфера к текущему участку";
			this.pasteBranch.Click += new System.EventHandler(this.pasteBranch_Click);
			// 
			// menuItem17
			// 
			this.menuItem17.Index = 2;
			this.menuItem17.Text = "-";
			// 
			// mnBranchToCircle
			// 
			this.mnBranchToCircle.Index = 3;
			this.mnBranchToCircle.Text = "Сделать участки круглыми";
			this.mnBranchToCircle.Click += new System.EventHandler(this.mnBranchToCircle_Click);
			// 
			// mnBranchToSquare
			// 
			this.mnBranchToSquare.Index = 4;
			this.mnBranchToSquare.Text = "Сделать участки прямоугольными";
			this.mnBranchToSquare.Click += new System.EventHandler(this.mnBranchToSquare_Click);
			// 
			// menuItem21
			// 
			this.menuItem21.Index = 5;
			this.menuItem21.Text = "-";
			// 
			// mnMakeSameKnots
			// 
			this.mnMakeSameKnots.Index = 6;
			this.mnMakeSameKnots.Text = "Сделать подобные узлы такими же";
			this.mnMakeSameKnots.Click += new System.EventHandler(this.mnMakeSameKnots_Click);
			// 
			// menuItem24
			// 
			this.menuItem24.Index = 7;
			this.menuItem24.Text = "-";
			// 
			// mnDeleteBranch
			// 
			this.mnDeleteBranch.Index = 8;
			this.mnDeleteBranch.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem18,
            this.mnRemoveBranch});
			this.mnDeleteBranch.Text = "Удалить ветку";
			// 
			// menuItem18
			// 
			this.menuItem18.Index = 0;
			this.menuItem18.Text = "-";
			// 
			// mnRemoveBranch
			// 
			this.mnRemoveBranch.Index = 1;
			this.mnRemoveBranch.Text = "Да";
			this.mnRemoveBranch.Click += new System.EventHandler(this.mnRemoveBranch_Click);
			// 
			// mnFilter
			// 
			this.mnFilter.Index = 4;
			this.mnFilter.Text = "Фильтр";
			this.mnFilter.Visible = false;
			this.mnFilter.Click += new System.EventHandler(this.mnFilter_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 5;
			this.menuItem3.Text = "О программе";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// mnuDebug
			// 
			this.mnuDebug.Index = 6;
			this.mnuDebug.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miOpenDxf});
			this.mnuDebug.Text = "Debug";
			this.mnuDebug.Visible = false;
			// 
			// miOpenDxf
			// 
			this.miOpenDxf.Index = 0;
			this.miOpenDxf.Text = "Открыть DXF";
			this.miOpenDxf.Click += new System.EventHandler(this.miOpenDxf_Click);
			// 
			// gb_Auto
			// 
			this.gb_Auto.Controls.Add(this.rb_ScaleMove);
			this.gb_Auto.Controls.Add(this.rb_Move);
			this.gb_Auto.Location = new System.Drawing.Point(5, 4);
			this.gb_Auto.Name = "gb_Auto";
			this.gb_Auto.Size = new System.Drawing.Size(184, 24);
			this.gb_Auto.TabIndex = 2;
			this.gb_Auto.TabStop = false;
			this.gb_Auto.Text = "Авто";
			// 
			// rb_ScaleMove
			// 
			this.rb_ScaleMove.Location = new System.Drawing.Point(112, 6);
			this.rb_ScaleMove.Name = "rb_ScaleMove";
			this.rb_ScaleMove.Size = new System.Drawing.Size(70, 16);
			this.rb_ScaleMove.TabIndex = 1;
			this.rb_ScaleMove.Text = "масштаб";
			this.rb_ScaleMove.CheckedChanged += new System.EventHandler(this.rbms_CheckedChanged);
			// 
			// rb_Move
			// 
			this.rb_Move.Location = new System.Drawing.Point(48, 6);
			this.rb_Move.Name = "rb_Move";
			this.rb_Move.Size = new System.Drawing.Size(56, 16);
			this.rb_Move.TabIndex = 0;
			this.rb_Move.Text = "сдвиг";
			this.rb_Move.CheckedChanged += new System.EventHandler(this.rbms_CheckedChanged);
			// 
			// ViewAll
			// 
			this.ViewAll.Location = new System.Drawing.Point(320, 4);
			this.ViewAll.Name = "ViewAll";
			this.ViewAll.Size = new System.Drawing.Size(75, 24);
			this.ViewAll.TabIndex = 1;
			this.ViewAll.Text = "Вся схема";
			this.ViewAll.Click += new System.EventHandler(this.ViewAll_Click);
			// 
			// numericUpDown1
			// 
			this.numericUpDown1.DecimalPlaces = 2;
			this.numericUpDown1.Increment = new decimal(new int[] {
            15,
            0,
            0,
            0});
			this.numericUpDown1.Location = new System.Drawing.Point(192, 8);
			this.numericUpDown1.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.numericUpDown1.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Size = new System.Drawing.Size(120, 20);
			this.numericUpDown1.TabIndex = 0;
			this.numericUpDown1.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
			// 
			// toolTip1
			// 
			this.toolTip1.AutoPopDelay = 10000;
			this.toolTip1.InitialDelay = 50;
			this.toolTip1.ReshowDelay = 50;
			this.toolTip1.ShowAlways = true;
			// 
			// btSimpleCalc
			// 
			this.btSimpleCalc.Image = ((System.Drawing.Image)(resources.GetObject("btSimpleCalc.Image")));
			this.btSimpleCalc.Location = new System.Drawing.Point(492, 4);
			this.btSimpleCalc.Name = "btSimpleCalc";
			this.btSimpleCalc.Size = new System.Drawing.Size(55, 24);
			this.btSimpleCalc.TabIndex = 5;
			this.toolTip1.SetToolTip(this.btSimpleCalc, "Расчет без увязки");
			this.btSimpleCalc.UseVisualStyleBackColor = true;
			this.btSimpleCalc.Click += new System.EventHandler(this.miSimpleCalc_Click);
			// 
			// lb_StatusText
			// 
			this.lb_StatusText.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lb_StatusText.Location = new System.Drawing.Point(0, 0);
			this.lb_StatusText.Name = "lb_StatusText";
			this.lb_StatusText.Size = new System.Drawing.Size(492, 24);
			this.lb_StatusText.TabIndex = 4;
			this.lb_StatusText.Tag = -1;
			this.lb_StatusText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lb_StatusText.Click += new System.EventHandler(this.lb_StatusText_Click);
			// 
			// pl_Itemization
			// 
			this.pl_Itemization.Controls.Add(this.elementParam);
			this.pl_Itemization.Controls.Add(this.pl_KnotUnRedef);
			this.pl_Itemization.Controls.Add(this.panel1);
			this.pl_Itemization.Dock = System.Windows.Forms.DockStyle.Left;
			this.pl_Itemization.Location = new System.Drawing.Point(0, 0);
			this.pl_Itemization.Name = "pl_Itemization";
			this.pl_Itemization.Padding = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.pl_Itemization.Size = new System.Drawing.Size(300, 534);
			this.pl_Itemization.TabIndex = 5;
			// 
			// elementParam
			// 
			this.elementParam.B = null;
			this.elementParam.ConventionLength = "10";
			this.elementParam.D = null;
			this.elementParam.Dock = System.Windows.Forms.DockStyle.Fill;
			this.elementParam.H = null;
			this.elementParam.isAffectNumber = false;
			this.elementParam.isAffectNumberS = null;
			this.elementParam.Location = new System.Drawing.Point(3, 232);
			this.elementParam.MaterialID = 0;
			this.elementParam.Name = "elementParam";
			this.elementParam.Padding = new System.Windows.Forms.Padding(2);
			this.elementParam.Q = null;
			this.elementParam.R = null;
			this.elementParam.SegmentLength = null;
			this.elementParam.Size = new System.Drawing.Size(294, 259);
			this.elementParam.TabIndex = 4;
			// 
			// pl_KnotUnRedef
			// 
			this.pl_KnotUnRedef.Controls.Add(this.lb_AcceptDir);
			this.pl_KnotUnRedef.Controls.Add(this.bt_AcceptNewDirs);
			this.pl_KnotUnRedef.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pl_KnotUnRedef.Location = new System.Drawing.Point(3, 491);
			this.pl_KnotUnRedef.Name = "pl_KnotUnRedef";
			this.pl_KnotUnRedef.Size = new System.Drawing.Size(294, 40);
			this.pl_KnotUnRedef.TabIndex = 3;
			this.pl_KnotUnRedef.Visible = false;
			// 
			// lb_AcceptDir
			// 
			this.lb_AcceptDir.Dock = System.Windows.Forms.DockStyle.Left;
			this.lb_AcceptDir.Location = new System.Drawing.Point(0, 0);
			this.lb_AcceptDir.Name = "lb_AcceptDir";
			this.lb_AcceptDir.Size = new System.Drawing.Size(184, 40);
			this.lb_AcceptDir.TabIndex = 1;
			this.lb_AcceptDir.Text = "Нажмите кнопку по окончании изменения направлений";
			this.lb_AcceptDir.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// bt_AcceptNewDirs
			// 
			this.bt_AcceptNewDirs.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.bt_AcceptNewDirs.Location = new System.Drawing.Point(202, 8);
			this.bt_AcceptNewDirs.Name = "bt_AcceptNewDirs";
			this.bt_AcceptNewDirs.Size = new System.Drawing.Size(80, 23);
			this.bt_AcceptNewDirs.TabIndex = 0;
			this.bt_AcceptNewDirs.Text = "подтвердить";
			this.bt_AcceptNewDirs.Click += new System.EventHandler(this.bt_AcceptNewDirs_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.fragmentWindow);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(3, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(294, 232);
			this.panel1.TabIndex = 2;
			// 
			// fragmentWindow
			// 
			this.fragmentWindow.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fragmentWindow.Location = new System.Drawing.Point(0, 0);
			this.fragmentWindow.Name = "fragmentWindow";
			this.fragmentWindow.Size = new System.Drawing.Size(290, 228);
			this.fragmentWindow.TabIndex = 0;
			this.fragmentWindow.Visible = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lb_StatusText);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(300, 510);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(677, 24);
			this.panel2.TabIndex = 6;
			// 
			// pl_GraphTools
			// 
			this.pl_GraphTools.Controls.Add(this.btSimpleCalc);
			this.pl_GraphTools.Controls.Add(this.tbUchNumber);
			this.pl_GraphTools.Controls.Add(this.gb_Auto);
			this.pl_GraphTools.Controls.Add(this.numericUpDown1);
			this.pl_GraphTools.Controls.Add(this.ViewAll);
			this.pl_GraphTools.Dock = System.Windows.Forms.DockStyle.Top;
			this.pl_GraphTools.Location = new System.Drawing.Point(300, 0);
			this.pl_GraphTools.Name = "pl_GraphTools";
			this.pl_GraphTools.Size = new System.Drawing.Size(677, 32);
			this.pl_GraphTools.TabIndex = 7;
			this.pl_GraphTools.Visible = false;
			// 
			// tbUchNumber
			// 
			this.tbUchNumber.description = null;
			this.tbUchNumber.lbLeftText = "уч. №";
			this.tbUchNumber.lbTopText = "";
			this.tbUchNumber.Location = new System.Drawing.Point(408, 8);
			this.tbUchNumber.Name = "tbUchNumber";
			this.tbUchNumber.NumericControlText = "";
			this.tbUchNumber.numericType = PRESENTATION.NumericType.StringDotInt;
			this.tbUchNumber.OutputFormat = null;
			this.tbUchNumber.Size = new System.Drawing.Size(64, 20);
			this.tbUchNumber.TabIndex = 4;
			// 
			// panel3
			// 
			this.panel3.AutoScroll = true;
			this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel3.Controls.Add(this.graphWindow);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(4, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(672, 478);
			this.panel3.TabIndex = 9;
			// 
			// graphWindow
			// 
			this.graphWindow.Dock = System.Windows.Forms.DockStyle.Fill;
			this.graphWindow.Location = new System.Drawing.Point(0, 0);
			this.graphWindow.Name = "graphWindow";
			this.graphWindow.origin = ((System.Drawing.PointF)(resources.GetObject("graphWindow.origin")));
			this.graphWindow.reverseScale = 1F;
			this.graphWindow.scale = 1F;
			this.graphWindow.Size = new System.Drawing.Size(668, 474);
			this.graphWindow.TabIndex = 8;
			this.graphWindow.Visible = false;
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.panel3);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(300, 32);
			this.panel4.Name = "panel4";
			this.panel4.Padding = new System.Windows.Forms.Padding(4, 0, 1, 0);
			this.panel4.Size = new System.Drawing.Size(677, 478);
			this.panel4.TabIndex = 10;
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.FileName = "doc1";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(977, 534);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.pl_GraphTools);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.pl_Itemization);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.gb_Auto.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
			this.pl_Itemization.ResumeLayout(false);
			this.pl_KnotUnRedef.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.pl_GraphTools.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Главная процедура: вход в программу.
		/// </summary>
        [STAThread]
        static void Main()
        {
            try
            {


				// Must be set before the form is created, because the constructor checks it.
				CommonUse.MyConfig.RunTime=true;

                bool b = true; string s = "";
                bool b1 = true; string s1 = "";

                            
                if (b1 == false || b == false) throw new ExProtection("При опросе защитного ключа: " + s + ", " + s1);

                // Settings are loaded before the form and saved only when Run returns normally; a
                // crash skips SaveIni.
                Chief.LoadIni();
                // Run returns only when the main form has closed; MainForm_Closing can cancel the
                // close through Confirm and keep the loop running.
                Application.Run(new MainForm());
                Chief.SaveIni();
            }
            catch (ExProtection e)
            {
                MessageBox.Show("Фатальная ошибка: " +
                    e.Message + " " + e.StackTrace, "Аварийное завершение работы программы.",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception e)
            {
                // Any other exception ends the program, but first the current scheme is written to
                // SVentStop.datb, a relative path resolved against the current directory.
                // ExProtection is caught first and saves nothing.
                MessageBox.Show("Текущая схема будет сохранена в файле \"SVentStop.datb\",\nФатальная ошибка: " +
                    e.Message + " " + e.StackTrace, "Аварийное завершение работы программы.",
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Chief.SaveSVent("SVentStop.datb");
            }
            finally
            {
                // Runs on every path, after either error dialog as well as after a normal close.
                Application.Exit();
            }
        }
        #region command
		#region Работа со схемой целиком

		/// <summary>
		/// Handled by Chief.NewSVent; the menus and caption change only through the events this
		/// form subscribes to.
		/// </summary>
		private void menuItemNewSVent_Click(object sender, System.EventArgs e) 
		{

			// Asks about saving only when a scheme is open; Confirm itself returns OK when nothing
			// has changed.
			if (sVent!=null && Confirm() != DialogResult.OK) return;
			// Clearing the name makes the next Save open the dialog, since SaveSVentDlg then finds
			// no existing file.
			SaveFileDialog1.FileName ="";
			Chief.NewSVent();
		}
		#endregion

		#region КУРСОР: перемещения мышью

		#region Перемещение НЕПОСРЕДСТВЕНОе по оси
		/// <summary>
		/// With no matching name the switch falls through and nothing happens. The name is read by
		/// reflection, so any control with a Name property can share this handler.
		/// </summary>
		private void bt_XXX_Click(object sender, System.EventArgs e) 
		{
			// Dispatch goes by the sender's Name property, so the button names must match these
			// strings exactly.
			switch ( sender.GetType().GetProperty("Name").GetValue(sender, null).ToString())
			{
				case "bt_pZ":
					sVent.RotateAbout(PoluOs.pZ);
					return;
				case "bt_pY":
					sVent.RotateAbout(PoluOs.pY);
					return;
				case "bt_pX":
					sVent.RotateAbout(PoluOs.pX);
					return;
				case "bt_nZ":
					sVent.RotateAbout(PoluOs.nZ);
					return;
				case "bt_nY":
					sVent.RotateAbout(PoluOs.nY);
					return;
				case "bt_nX":
					sVent.RotateAbout(PoluOs.nX);
					return;
			}
		}
		#endregion

		#region Смена элементов

		/// <summary>
		/// The label of mnMakeSameKnots becomes the event payload's ToString, replacing its
		/// designer text, so the menu names the item that will be copied.
		/// </summary>
		private void Branch_CopyKnotChanged(object itemName)
		{
			this.mnMakeSameKnots.Text = itemName.ToString();
		}

        /// <summary>
        /// Keeps the add and change items as an exclusive pair when the mode changes elsewhere; the
        /// payload must be a boxed bool.
        /// </summary>
        private void AddChgTypeChanged(object isChg)
        {
            if ((bool)isChg)
            {
                this.mn_AddDir.Checked = false;
                this.mn_ChgDir.Checked = true;
            }
            else
            {
                this.mn_AddDir.Checked = true;
                this.mn_ChgDir.Checked = false;
            }
        }


        /// <summary>
        /// Keeps the round and rectangular marks matched to the shape of the current cut-out.
        /// </summary>
        private void CutOutTypeChanged(object o)
        {
            // This is an exact type test: a subclass of CutOut leaves the menu marks unchanged.
            if (o.GetType() == typeof(ZENNEFEN.CutOut))
            {
                ZENNEFEN.CutOut cutOut = (ZENNEFEN.CutOut)o;
                if (cutOut.isCircle)
                {
                    mn_MakeKvadr.Checked = false;
                    mn_MakeKrugl.Checked = true;
                }
                else
                {
                    mn_MakeKvadr.Checked = true;
                    mn_MakeKrugl.Checked = false;
                }
            }
        }

		#endregion смена элементов

		#region Работа с рабочем пространством
		/// <summary>
		/// Called through the scaleChanging subscription when the drawing changes its own scale.
		/// Example: scale 33 gives a box value of 3300 / 33 = 100.
		/// </summary>
		private void graphWindow_scaleChanged()
		{
			try
			{
                // The setter throws ArgumentException when 3300 / scale falls outside 5..10000.
                // The catch puts the box at one of its bounds and rebuilds scale from it, so
                // window and box agree again. Setting Value also raises ValueChanged, which sets
                // scale once more.
                this.numericUpDown1.Value = (decimal)_adpt / (decimal)graphWindow.scale;
			}
			catch (ArgumentException)
			{
				// Example: scale 1000 gives 3.3, below the minimum, so the box goes to 5 and scale
				// becomes 660; scale 0.1 gives 33000, so the box goes to 10000 and scale becomes
				// 0.33. The threshold 3300 / 10000 = 0.33 picks the bound.
				numericUpDown1.Value = (decimal)graphWindow.scale < (decimal)_adpt / numericUpDown1.Maximum ? numericUpDown1.Maximum : numericUpDown1.Minimum;
                graphWindow.scale = (float)_adpt / (float)numericUpDown1.Value;

			}
		}
		/// <summary>
		/// Fires for typed values, for the arrows, for UpButton and DownButton calls from the mouse
		/// wheel, and for values set by graphWindow_scaleChanged and the constructor.
		/// </summary>
		private void numericUpDown1_ValueChanged(object sender, System.EventArgs e)
		{
			switch (sender.GetType().GetProperty("Name").GetValue(sender, null).ToString())
			{
				case "numericUpDown1":
                    this.graphWindow.scale = (float)_adpt / (float)((NumericUpDown)sender).Value;
					// mashtab keeps the box value, not the drawing scale.
					if (sVent != null) SVent.mashtab = (float)((NumericUpDown)sender).Value;
					return;
			}
		}
		/// <summary>
		/// Example title: "* Sys1: Нагнетающая часть : демо SVent" for an unsaved inflate system
		/// described as Sys1. With no scheme the title is left as it is; an unknown system type
		/// throws.
		/// </summary>
		public void UpdateCaption()
		{
			if (sVent!=null)
			{
				// A leading "* " marks unsaved changes.
				string unsavedMark=sVent.IsChangedForSave?"* ":"";
				switch (SVent.selectedSystemType)
				{
					case SystemType.InflateSystem:
						this.Text = unsavedMark + sVent.description + ": Нагнетающая часть : "+PrgName;
						break;
					case SystemType.SuckSystem:
						this.Text = unsavedMark + sVent.description + ": Всасывающая часть : "+PrgName;
						break;
					default:
						throw new Exception("Не определен тип системы");
				}
			}
		}

        /// <summary>
        /// Called on the sVentChanged event. Visibility set here is separate from the Enabled flags
        /// that KnotUnRedef clears, so while direction changes are pending the save items are shown
        /// but grayed.
        /// </summary>
        public void SVentChanged()
		{
			if (sVent!=null)
			{
                this.pl_GraphTools.Visible = true;

				// selectedSystemType is read from the SVent type itself, not from the current
				// instance.
				switch (SVent.selectedSystemType)
				{
					case SystemType.InflateSystem:
						mn_Suck.Checked=false;
						mn_Inflate.Checked = true;
						break;
					case SystemType.SuckSystem:
						mn_Suck.Checked = true;
						mn_Inflate.Checked = false;
						break;
					default:
						throw new Exception("Не определен тип системы");
				}
				UpdateCaption();
				mn_SytemType.Visible = true; 
				mn_Uchastok.Visible = true;
				mnBranch.Visible = true;
                // Paste is offered only once a branch has been copied.
                this.pasteBranch.Enabled = sVent.branchHead != null;

				miSave.Visible = true;
				miSaveAs.Visible = true;
				miSave2.Visible = true;
				mnFilter.Visible = true;
			}
			else
			{
				pl_GraphTools.Visible = false;

				mn_Uchastok.Visible = false;
				mnBranch.Visible = false;
				mn_SytemType.Visible = false;
				miSave.Visible = false;
				miSaveAs.Visible = false;
				miSave2.Visible = false;
				mnFilter.Visible = false;
			}
		}

		#endregion 
		/// <summary>
		/// Lets graphWindow choose scale and origin; if it changes scale, the zoom box follows
		/// through graphWindow_scaleChanged.
		/// </summary>
		private void ViewAll_Click(object sender, System.EventArgs e)
		{
			graphWindow.ViewAll();
		}
		/// <summary>
		/// Both radio buttons share this handler, and it runs for the one that lost its check as
		/// well as for the one that gained it; the checked state, not the sender, decides.
		/// </summary>
		private void rbms_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rb_Move.Checked)
				graphWindow.autoModeIsMove = true;
			else if (rb_ScaleMove.Checked)
			{
				graphWindow.autoModeIsMove = false;
			}

		}
		private void bt_AcceptNewDirs_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The save and system menus come back only when the scheme accepts the new
				// directions. On ExConstruction the panel stays and the user keeps editing.
				if (sVent.AcceptDirsChanges())
				{
					pl_KnotUnRedef.Visible = false;

					miSave.Enabled = true;
					miSaveAs.Enabled = true;
					mn_SytemType.Enabled = true;
				}
			}
			catch (ZENNEFEN.ExConstruction exc)
			{
				// The scheme's explanation goes to the status line, and the confirmation panel
				// stays open.
				ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(exc.Message);
			}
		}
		#endregion


		#region Работа с данными участка
		/// <summary>
		/// Both shape items share this handler; elementParam gets the original sender so it can
		/// tell which was chosen.
		/// </summary>
		private void mn_KruglKvadr_Click(object sender, System.EventArgs e)
		{
			elementParam.mn_ChgMode_KruglKvadr_Click(sender, e);
		}

		#endregion

		#region Отказ от механизма сообщений Win

		/// <summary>
		/// Remembers the decision made on Space key-down, so the matching key-up is swallowed or
		/// passed on in the same way.
		/// </summary>
		private bool isSpaceSwallowed;

		/// <summary>
		/// This filter sees every message in the application before any control does. Returning
		/// true swallows the message, so a Space, Up or Down taken here never reaches the focused
		/// control.
		/// </summary>
		public bool PreFilterMessage(ref Message m) 
		{
			// For WM_KEYDOWN, WParam holds the virtual key code, which matches the Keys values
			// compared here. The Escape branch does not return, so the message goes on to the
			// later checks and ends at the final return false.
			if (m.Msg == 0x100) //WM_KEYDOWN
			{
				// Escape only raises the cancel flag while a calculation is waiting for it. It is
				// never swallowed, so it still reaches the control.
				if (m.WParam.ToInt64() == (long)System.Windows.Forms.Keys.Escape)
				{
					if (MyConfig.testStatusFlag(StatusFlagType.IsBalancing))
					{
						MyConfig.setStatusFlag(StatusFlagType.IsUserBreaking);
                        ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Отмена расчета пользователем...");
					}
				}
			}

			if (m.Msg == 0x100) //WM_KEYDOWN
			{
				if (m.WParam.ToInt64() == (long)System.Windows.Forms.Keys.Space)
				{
					// Whether Space is swallowed is left to elementParam.AffectNumber. Its key-up can
					// arrive while AffectNumber runs (DoEvents) and goes the same way.
					isSpaceSwallowed = true;
					return isSpaceSwallowed = elementParam.AffectNumber();
				}
			}

			// Mono's Button clicks on the key-up of Space alone.
			if (m.Msg == 0x101 && m.WParam.ToInt64() == (long)System.Windows.Forms.Keys.Space) //WM_KEYUP
				return isSpaceSwallowed;

			if (m.Msg == 0x100) //WM_KEYDOWN
			{
				if (m.WParam.ToInt64() == (long)System.Windows.Forms.Keys.Up)
				{
					// With no scheme the arrow keys pass through to the focused control.
					if (sVent == null) return false;
					// Up selects the next element in Elements order. Nothing happens at the last
					// element or when the current element is not in the list.
					int i = sVent.Elements.IndexOf(sVent.currentElement);
					if (i != -1)
						if (sVent.Elements.Count > ++i)
						{
							sVent.SelectSegmentAndFresh(sVent.Elements[i]);
							return true;
						}
					return false;
				}
			}

			if (m.Msg == 0x100) //WM_KEYDOWN
			{
				if (m.WParam.ToInt64() == (long)System.Windows.Forms.Keys.Down)
				{
					if (sVent == null) return false;
					// Example: at index 0 the decrement gives -1, so nothing is selected and the
					// key is passed on.
					int i = sVent.Elements.IndexOf(sVent.currentElement);
					// Down selects the previous element, down to the first one (the fan).
					if (i != -1)
						if (--i >= 0)
						{
							sVent.SelectSegmentAndFresh(sVent.Elements[i]);
							return true;
						}
					return false;
				}
			}

			if (m.Msg == 0x20a) //WM_MOUSEWHEEL
			{
                // WParam carries the wheel delta in its high word and the held keys and buttons in
                // its low word. One notch is 120, so 120 × 65536 = 7864320 and -120 gives
                // -7864320. Only a single plain notch with no key or button held matches; anything
                // else is passed on.
                if (m.WParam.ToInt64() == -7864320)
                {
					// Turning the wheel toward the user raises the box value, which lowers the
					// drawing scale (scale = 3300 / value). Turning it away does the opposite.
					numericUpDown1.UpButton();
				}
                else if (m.WParam.ToInt64() == 7864320)
					numericUpDown1.DownButton();
				else return false;
				return true;
			}
			return false;
		}
		#endregion
        #region Команды меню
		/// <summary>
		/// These handlers call sVent without a null check; they are reached only from menus and the
		/// tool panel that SVentChanged shows only while a scheme exists. The check marks are set
		/// in SVentChanged, not here.
		/// </summary>
		private void mn_Inflate_Click(object sender, System.EventArgs e)
		{
			sVent.systemType = SystemType.InflateSystem;
		}

		private void mn_Suck_Click(object sender, System.EventArgs e)
		{
			sVent.systemType = SystemType.SuckSystem;
		}
		/// <summary>
		/// A plain Save skips the dialog when the file worked out from the current name already
		/// exists.
		/// </summary>
		private void miSave_Click(object sender, System.EventArgs e)
		{
			SaveSVentDlg(false);
		}
		private void miSaveAs_Click(object sender, System.EventArgs e)
		{
			SaveSVentDlg(true);
		}
		/// <summary>
		/// Returns true only when Chief.SaveSVent reports success, so Confirm can treat a failed or
		/// cancelled save as Cancel. Example: a current name of "sys.dat" first triggers the format
		/// notice, then becomes "sys", and the file checked is InitialDirectory + "sys.datb".
		/// </summary>
		public bool SaveSVentDlg(bool IsAs)
		{
			string ext=".datb"; 

			// A ".dat" file is written back as ".datb". The ?? keeps GetExtension from getting
			// null.
			if (Path.GetExtension(SaveFileDialog1.FileName ?? "не задан").ToUpper() == ".DAT")
				ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Файл будет сохранен в новом формате с расширением \".datb\"");

			SaveFileDialog1.InitialDirectory = CommonUse.MyConfig.Instance.InitialDirectory;
			// The dialog shows only the bare name; the directory comes from InitialDirectory.
			SaveFileDialog1.FileName = dialog1FileNameWoExt;

			// The path is built by plain concatenation, so it points at the file only when
			// InitialDirectory ends with a separator. An empty name gives "" and forces the
			// dialog.
			string initialFullFilename = dialog1FileNameWoExt == "" ? "" : CommonUse.MyConfig.Instance.InitialDirectory + dialog1FileNameWoExt + ext;



			//Конкретное сохранение вынесено в chief
			if (!IsAs && File.Exists(initialFullFilename))
			{
                if (Chief.SaveSVent(initialFullFilename)) 
				{ 
					return true; 
				}
				MessageBox.Show(this, 
					"Текущая схема не сохранилась!", 
					"Предупреждение:", 
					MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return false;
			}
			else
			{

                // The filter allows only .datb, so the dialog adds that extension to a bare name
                // typed by the user.
                SaveFileDialog1.Filter = "SVent файл данных *" + ext + "|*" + ext;
                SaveFileDialog1.Title = "Сохранить схему SVent";

				// Cancelling the dialog returns false, which Confirm turns into Cancel for a
				// pending load or close.
				if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
				{

					if (Chief.SaveSVent(SaveFileDialog1.FileName)) 
					{
						// The config keeps the full chosen file name under InitialDirectory.
						MyConfig.Instance.InitialDirectory = SaveFileDialog1.FileName;
						return true;
					}
					else return false;
				}
				return false;
			}
		}
		/// <summary>
		/// Confirm comes first, so a Cancel there leaves the open scheme untouched and the dialog
		/// is never shown.
		/// </summary>
		private void miLoad_Click(object sender, System.EventArgs e)
		{
			if (Confirm() == DialogResult.Cancel)
			{
                ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Отмена открытия файла...");
				return;
			}
			OpenFileDialog1.InitialDirectory = CommonUse.MyConfig.Instance.InitialDirectory;

            OpenFileDialog1.Filter = "SVent файл данных *.datb(dat)|*.datb;*.dat";
			OpenFileDialog1.Title = "Открыть схему";
			OpenFileDialog1.Multiselect = false;
			// Because of short-circuiting, nothing is loaded unless the dialog returns OK. The
			// config and the save name change only after a successful load.
			if (OpenFileDialog1.ShowDialog() == DialogResult.OK && Chief.LoadSVent(OpenFileDialog1.FileName))
			{
				MyConfig.Instance.InitialDirectory = OpenFileDialog1.FileName;
				// A later Save uses this file's name with .datb, so an opened .dat is saved beside
				// it as .datb.
				SaveFileDialog1.FileName = OpenFileDialog1.FileName;
			}
		}
        /// <summary>
        /// Same flow as miLoad_Click but through the XML loader. The current name becomes the .xdat
        /// file, so a later plain Save strips the extension and writes a .datb beside it.
        /// </summary>
        private void miLoad2_Click(object sender, System.EventArgs e)
        {
            if (Confirm() == DialogResult.Cancel)
            {
                ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Отмена открытия файла...");
                return;
            }
            OpenFileDialog1.InitialDirectory = CommonUse.MyConfig.Instance.InitialDirectory;

            OpenFileDialog1.Filter = "SVent файл данных *.xdat|*.xdat";
            OpenFileDialog1.Title = "Открыть схему";
            OpenFileDialog1.Multiselect = false;
            if (OpenFileDialog1.ShowDialog() == DialogResult.OK && Chief.LoadSVentXml(OpenFileDialog1.FileName))
            {
                SaveFileDialog1.FileName = OpenFileDialog1.FileName;
                MyConfig.Instance.InitialDirectory = OpenFileDialog1.FileName;

            }
        }

		private void miQuit_Click(object sender, System.EventArgs e) { Close(); }

		/// <summary>
		/// Covers miQuit and the window's own close button alike; setting Cancel keeps the form
		/// open, so Application.Run does not return.
		/// </summary>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (Confirm() == DialogResult.Cancel)
			{
                ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Отмена завершения программы...");
				e.Cancel = true;
			}
		}

		
		/// <summary>
		/// Returns Cancel only when the user cancels the question, or cancels the Save As dialog
		/// after answering Yes. No discards the changes and returns OK. Cancel is the default
		/// button.
		/// </summary>
		private DialogResult Confirm()
		{

			if (sVent!=null && sVent.IsChangedForSave)
			{
				DialogResult answer;
				answer = MessageBox.Show(this,
					"Cохранить текущую схему?",
					"Предупреждение: текущая схема будет закрыта!",
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button3);

				// Yes always opens Save As, even if the scheme already has a file.
				if (answer == DialogResult.Yes)
					if (!SaveSVentDlg(true))
						return DialogResult.Cancel;

				// No falls through to OK, so the open scheme is replaced or closed without saving.
				if (answer == DialogResult.Cancel) 
					return DialogResult.Cancel;
			}
			return DialogResult.OK;
		}

		/// <summary>
		/// Hooked only in MainForm_Load; the constructor restores the form from these same config
		/// fields.
		/// </summary>
		private void MainForm_Move(object sender, System.EventArgs e)
		{
			CommonUse.MyConfig.Instance._MainFormLocation = Location;
		}
		private void MainForm_Resize(object sender, System.EventArgs e)
		{
			CommonUse.MyConfig.Instance._MainFormSize = Size;
		}

        #endregion

        #region Расчеты
		/// <summary>
		/// The settings dialog gets the mode number; the calculation is run from there.
		/// </summary>
		private void miCalc_Click(object sender, System.EventArgs e)
		{
			settings.ShowSettings(1);
		}
		private void mnFilter_Click(object sender, System.EventArgs e)
		{
			filter.ShowFilter();
		}

		private void mnBalanceFromCur_Click(object sender, System.EventArgs e)
		{
			settings.ShowSettings(2);
		}

        /// <summary>
        /// Shared by the Без увязки menu item and the btSimpleCalc button.
        /// </summary>
        private void miSimpleCalc_Click(object sender, System.EventArgs e)
        {
            sVent.SimpleCalc2();
        }

 
        #endregion

		#region Генерация результатов в XML

		/// <summary>
		/// Opens Root and writes Program, leaving Root open for the caller; EndXmlFull must close
		/// it. Encoding.Default is the system ANSI code page.
		/// </summary>
		private XmlTextWriter StartXmlFull(System.IO.Stream xmlStream)
		{
			XmlTextWriter xmlWriter = new XmlTextWriter(xmlStream, System.Text.Encoding.Default);
			xmlWriter.Formatting = System.Xml.Formatting.Indented;
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement("Root");

			xmlWriter.WriteStartElement("Program");

			string picPathUrl="file://localhost/"+MyConfig.Instance.picPath.Replace("\\", "/");
			picPathUrl = picPathUrl.Replace(" ", "%20"); 
			xmlWriter.WriteAttributeString("PicPath", picPathUrl);
			 
			xmlWriter.WriteEndElement();

			return xmlWriter;
		}
		
		/// <summary>
		/// Closes the Root opened in StartXmlFull; the Program element is already closed there, so
		/// only one end tag is left.
		/// </summary>
		private void EndXmlFull(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteEndElement();    // Root
			xmlWriter.WriteEndDocument();
			xmlWriter.Flush();
			// Closing the writer also closes the stream passed to StartXmlFull.
			xmlWriter.Close();
		}

		#endregion

        #region Сохранение результатов в формате xdat
        /// <summary>
        /// Writes the scheme's result XML straight to the chosen file, using the view's scale and
        /// origin. Unlike SaveSVentDlg it neither goes through Chief nor changes InitialDirectory.
        /// </summary>
        private void miSave2_Click(object sender, System.EventArgs e)
        {

            SaveFileDialog1.InitialDirectory = CommonUse.MyConfig.Instance.InitialDirectory;

            SaveFileDialog1.Filter = "SVent файл данных *.xdat|*.xdat";
            SaveFileDialog1.Title = "Сохранить схему SVent в формате xdat";
            SaveFileDialog1.FileName = dialog1FileNameWoExt;

            if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                System.IO.FileStream xmlStream = null;

                try
                {
                    // FileMode.Create truncates an existing file.
                    xmlStream = new System.IO.FileStream(
                        SaveFileDialog1.FileName,
                        System.IO.FileMode.Create);
                }
                catch (Exception ex)
                {
                    ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(
                        "Невозможно открыть для записи файл " +
                        SaveFileDialog1.FileName + " " +
                        ex.Message);
                    return;
                }

                XmlTextWriter xmlWriter = StartXmlFull(xmlStream);
                // Holds the name of the scheme being written, so a failure message says what was
                // being processed.
                string curFuncForErrMess = "";
                try
                {
                    curFuncForErrMess = sVent.description;
                    sVent.GenerateResult(xmlWriter,
                        graphWindow.scale,
                        graphWindow.origin);
                }
                catch (Exception ex)
                {
                    ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(
                        "Ошибка при формировании данных для сохранения <" +
                        curFuncForErrMess + ">\n" + ex.Message);
                    // The finally block still closes the writer before this return, and the
                    // success message is skipped.
                    return;
                }
                finally
                {
                    // This runs even when GenerateResult fails, so the file is still closed.
                    EndXmlFull(xmlWriter);
                }
                // The name printed is the bare name of the file just chosen, because
                // dialog1FileNameWoExt reads the same dialog.
                ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(
                    string.Format("Файл {0} успешно сохранен в формате xdat ", dialog1FileNameWoExt));
            }
        }
        #endregion

        #region Работа со спецификацией

        /// <summary>
        /// Two phases: build the report XML at MyConfig.xmlFilename, from the current scheme when
        /// FileNames is null or from each listed file in turn, then pass that file and the knot
        /// navigator to the Word or OpenOffice generator. An error in the first phase is reported,
        /// but the generator still runs on what was written; only a failure to create the file
        /// skips it.
        /// </summary>
        private void PrintDoc(string[] FileNames, string Mode9)
        {
            XmlTextWriter xmlWriter;
            System.IO.FileStream xmlStream;
            // A non-empty Mode9 ("Summ" or "Separate" from the menu Tag) marks a multi-scheme
            // report.
            bool isSSB = Mode9 != "";

            // With deb equal to 2 the XML is not rebuilt, and the generator reads whatever file is
            // already at xmlFilename.
            if (ZENNEFEN.SVent.deb != 2)
            {
                try
                {
                    xmlStream = new System.IO.FileStream(
                        MyConfig.Instance.xmlFilename,
                        System.IO.FileMode.Create);
                }
                catch (Exception e)
                {
                    ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(
                        "Невозможно открыть для записи файл " +
                        MyConfig.Instance.xmlFilename + " " +
                        e.Message);
                    return;
                }

                xmlWriter = StartXmlFull(xmlStream);
                string curFuncForErrMess = "";
                try
                {
                    if (FileNames == null)
                    {
                        curFuncForErrMess = sVent.description;

                        ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Подготовка информации...");
                        sVent.GenerateResult(xmlWriter,
                            graphWindow.scale,
                            graphWindow.origin);
                    }
                    else
                    {
                        // WorkingDir follows the directory of the first selected file.
                        MyConfig.Instance.WorkingDir = Path.GetDirectoryName(FileNames[0]);
                        // The bounds are those of an ordinary array, so this visits indexes 0
                        // through Length - 1 in the order the dialog returned them.
                        for (int i = FileNames.GetLowerBound(0); i <= FileNames.GetUpperBound(0); i++)
                        {
                            ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(String.Format("Обработка {0}", FileNames[i]));
                            curFuncForErrMess = FileNames[i];
                            // Each file replaces the open scheme, and all results go into the same
                            // XML in selection order. An exception stops the loop, so the files
                            // after it are not reported.
                            Chief.LoadSVent(FileNames[i]);
                            // The loaded file is not the user's current document, so its name is
                            // cleared and a later Save asks for a file instead of overwriting.
                            SaveFileDialog1.FileName = "";
                            Application.DoEvents();
                            sVent.GenerateResult(xmlWriter, graphWindow.scale, graphWindow.origin);

                        }

                    }
                }
                catch (Exception e)
                {
                    ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(
                        "Ошибка при формировании данных отчета <" +
                        curFuncForErrMess + ">\n" + e.Message);
                }
                finally
                {
                    EndXmlFull(xmlWriter);
                }
            }
            try
            {
                ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Формирование отчета...");
                // The generator needs exactly one of the two editors checked; true selects Word.
                if (!mnuWord.Checked && !mnuOO.Checked || mnuWord.Checked && mnuOO.Checked)
                    ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Не выбран MSWord или OpenOffice для спецификации");
                else
                    Chief.Instance.docGenerator(mnuWord.Checked).RunGenerator(MyConfig.Instance.xmlFilename,
                Chief.Instance.knotsHolder.xPathNavigator, isSSB, Mode9);
            }
            catch (Exception e)
            {
			ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(
                    "Ошибка при транслировании данных отчета <" +
                    MyConfig.Instance.xmlFilename + ">: " + e.Message);
            }
        }
        /// <summary>
        /// An empty mode means a report on the open scheme alone.
        /// </summary>
        private void miPrintDoc_Click(object sender, System.EventArgs e)
        {
            PrintDoc(null, "");
        }
        /// <summary>
        /// Both multi-report items share this handler; their Tag, "Summ" or "Separate", is passed
        /// to PrintDoc as the mode.
        /// </summary>
        private void mnMultiReport_Click(object sender, System.EventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi == null) return;

            OpenFileDialog1.InitialDirectory = CommonUse.MyConfig.Instance.InitialDirectory;

            OpenFileDialog1.Filter = "SVent файл данных *.datb(dat)|*.datb;*.dat";
            OpenFileDialog1.Title = "Выбрать для отчета одну или больше схем (указать файлы мышкой, удерживая клавишу Ctrl пальцем)";
            OpenFileDialog1.Multiselect = true;
            if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Every selected file must exist before anything is loaded.
                for (int i = OpenFileDialog1.FileNames.GetLowerBound(0); i <= OpenFileDialog1.FileNames.GetUpperBound(0); i++)
                    if (!File.Exists(OpenFileDialog1.FileNames[i]))
                    {
                        ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Отмена отчета! Не найден файл <" + OpenFileDialog1.FileName + ">");
                        return;
                    }
            }
            else
            {
                ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Отмена операции пользователем");
                return;
            }
            // A single file equal to the current document is reported from memory, with no save
            // question and no reload.
            if (OpenFileDialog1.FileName == SaveFileDialog1.FileName && OpenFileDialog1.FileNames.Length == 1)
            {
                PrintDoc(null, mi.Tag.ToString());
                return;
            }
            // Loading the selected files will replace the open scheme, so unsaved changes are
            // asked about first.
            if (Confirm() == DialogResult.Cancel)
            {
			ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Отмена отчета...");
                return;
            }
            // After this the last selected file stays loaded as the current scheme, with its save
            // name cleared.
            PrintDoc(OpenFileDialog1.FileNames, mi.Tag.ToString());
        }

		/// <summary>
		/// The proposed name is the current document's bare name. Afterwards the shared dialog
		/// holds the DXF path, but Save uses only the bare name and still writes a .datb.
		/// </summary>
		private void miDXF_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog1.InitialDirectory = CommonUse.MyConfig.Instance.InitialDirectory;
			SaveFileDialog1.Filter = "DXF файл |*.dxf";
			SaveFileDialog1.Title = "Сохранить DXF файл: аксонометрия";
			SaveFileDialog1.FileName = dialog1FileNameWoExt;

			if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				sVent.GenerateDXF(SaveFileDialog1.FileName);
			}
		}

		/// <summary>
		/// Same pattern as miDXF_Click, but for an axonometric AutoCAD script.
		/// </summary>
		private void mnLSPGen_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog1.InitialDirectory = CommonUse.MyConfig.Instance.InitialDirectory;
			SaveFileDialog1.FileName = dialog1FileNameWoExt;
			SaveFileDialog1.Filter = "сценарий для Автокада *.scr | *.scr";
			SaveFileDialog1.Title = "Сохранить SCR файл: аксонометрия";

			if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				sVent.GenerateLSPSCR(SaveFileDialog1.FileName);
			}
		}


		/// <summary>
		/// Same pattern again, for the plan script.
		/// </summary>
		private void mnLSPPlanGen_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog1.InitialDirectory = CommonUse.MyConfig.Instance.InitialDirectory;
			SaveFileDialog1.FileName = dialog1FileNameWoExt;
			SaveFileDialog1.Filter = "сценарий для Автокада *.scr| *.scr";
			SaveFileDialog1.Title = "Сохранить SCR файл: план";

			if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				sVent.GeneratePlanLSPSCR(SaveFileDialog1.FileName);
			}
		}

		private void MainForm_Load(object sender, EventArgs e)
		{
			// These are hooked here rather than in the constructor, so the size and location
			// restored from config at startup are not written back while the form is being built.
			this.Resize+=new EventHandler(MainForm_Resize);
            this.Move+=new EventHandler(MainForm_Move);
		}
		#endregion

		#region just help
		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(PrgName +
				" 6.2 для Windows XP,Windows 7"
				+ "\n31.01.2012"
				+ "\nwww.vent-design.example\nИванова И.И. & Петров П.П.\n ", 
				"О программе SVent", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}		
		#endregion just help
		#endregion command

		#region Rotating


		/// <summary>
		/// Acts from the current element; the view updates through the scheme's own events.
		/// </summary>
		private void mnRotateAll_Click(object sender, System.EventArgs e)
		{
			sVent.RotateAll();
		}
		#endregion Rotating

		#region Работа с ветками
		private void mnGoUch_Click(object sender, System.EventArgs e)
		{
			selectUchByNum();
		}
		/// <summary>
		/// Reads the number from tbUchNumber, selects the matching segment and reports any parsing
		/// or lookup failure to the status line. Example: "12" gives segment 12 with part 0, and
		/// "12 3" works like "12.3".
		/// </summary>
		private void selectUchByNum()
		{
			ZENNEFEN.TwoBindPointElement segment;
			int UchNum = 0, SubNum = 0;
			// The text "12.3" gives segment 12, part 3; dot, comma and space all separate. Empty
			// text, "12." or a number beyond Int32 fails Convert.ToInt32 and is reported.
			string[] numberParts = tbUchNumber.NumericControl.Text.Split(new char[] { '.', ',', ' ' });

			try
			{
				UchNum = System.Convert.ToInt32(numberParts[0]);

				if (numberParts.Length > 1)
					SubNum = System.Convert.ToInt32(numberParts[1]);
			}
			catch (System.SystemException) { ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Не распознается номер <" + tbUchNumber.NumericControl.Text + ">"); return; }

			// With no part typed, SubNum stays 0 and the lookup receives 0.
			segment = sVent.FindSegmentByNum(UchNum, SubNum);
			if (segment == null) { ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Не найден участок с № <" + UchNum + ">"); return; }

			// A missing part is only reported; the found segment is still selected.
			if (segment.subNumber() != SubNum && numberParts.Length > 1) ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Найден участок с № <" + UchNum + ">, но не найдена составная часть № <" + SubNum + ">");

			sVent.SelectSegmentAndFresh(segment);

		}

		/// <summary>
		/// Only Return acts; other keys go on to the numeric control unchanged.
		/// </summary>
		private void tbUchNumber_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				selectUchByNum();
			}
		}



		/// <summary>
		/// pasteBranch's Enabled is worked out from sVent.branchHead only in SVentChanged, not
		/// here.
		/// </summary>
		private void copyBranch_Click(object sender, System.EventArgs e)
		{
			sVent.CopyBranch();
		}

		private void pasteBranch_Click(object sender, System.EventArgs e)
		{
			sVent.PasteBranch();
		}

		private void mnRemoveBranch_Click(object sender, System.EventArgs e)
		{
			sVent.RemoveBranch();
		}

		/// <summary>
		/// true comes from the make-round item and false from the make-rectangular one;
		/// elementParam applies it to the branch.
		/// </summary>
		private void mnBranchToCircle_Click(object sender, System.EventArgs e)
		{
			elementParam.mn_Branch_Chg_KruglKvadr(true);
		}

		private void mnBranchToSquare_Click(object sender, System.EventArgs e)
		{
			elementParam.mn_Branch_Chg_KruglKvadr(false);
		}

		/// <summary>
		/// The item's label is kept current by Branch_CopyKnotChanged.
		/// </summary>
		private void mnMakeSameKnots_Click(object sender, System.EventArgs e)
		{
			sVent.Branch_CopyKnotChanged();
		}
		#endregion Работа с ветками

        private void _Resize(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Hooked when the window is created in lb_StatusText_Click.
        /// </summary>
        private void _statusTextForm_Closed(object sender, EventArgs e)
        {
            // Dropping the reference makes the next click build a new window.
            _statusTextForm = null;
        }
		/// <summary>
		/// Opens or brings forward the message history window. It is built once, on the first click
		/// after it was last closed.
		/// </summary>
		private void lb_StatusText_Click(object sender, System.EventArgs e)
		{
			GC.Collect();


			// Only one history window exists at a time, and while it is open RefreshStatus keeps
			// its text current.
			if (_statusTextForm == null)
			{
				_statusTextForm = new Form();
                _statusTextForm.Font = new Font(@"Courier New", 8);
                _statusTextForm.Closed += new EventHandler(_statusTextForm_Closed);
				_tbStatus = new TextBox();

				_statusTextForm.Resize += new System.EventHandler(this._Resize);
				_statusTextForm.FormBorderStyle = FormBorderStyle.Sizable;
				_statusTextForm.MaximizeBox = false;
				_statusTextForm.MinimizeBox = false;
                _statusTextForm.AutoScroll = true;

				_tbStatus.BorderStyle = BorderStyle.FixedSingle;
				_tbStatus.Dock = DockStyle.Fill;
				_tbStatus.Name = "_tbStatus";
				_tbStatus.TabIndex = 1;
				_tbStatus.TabStop = false;
				_tbStatus.Multiline = true;
                _tbStatus.ScrollBars = ScrollBars.Vertical;
				_tbStatus.AcceptsReturn = true;
				_tbStatus.AcceptsTab = true;
				_tbStatus.WordWrap = true;
                _statusTextForm.Controls.Add(_tbStatus);
                _statusTextForm.Text = "История сообщений в процессе работы программы (снизу вверх).";
			}
            // Filled again on every click, since RefreshStatus writes it only while the window is
            // open.
            _tbStatus.Text = statusStringBuilder.ToString();
            _statusTextForm.Show();
            _statusTextForm.Activate();
		}
		#region Вставка и удаление конфузоров / шиберов
		/// <summary>
		/// Acts on the current segment of the open scheme.
		/// </summary>
		private void mnInsKD(object sender, System.EventArgs e)
		{
			sVent.InsKD();
		}

		private void mnRemoveKD_Click(object sender, System.EventArgs e)
		{
			sVent.RemoveKD();
		}
		#endregion

		/// <summary>
		/// Runs from the Расчет и регулирование menu item; the calculation and its output are
		/// handled by the scheme.
		/// </summary>
		private void mnRegalating_Click(object sender, System.EventArgs e)
		{
			sVent.Regulating();
		}

		/// <summary>
		/// Both editor items share this handler and act as a radio pair. Example: clicking "Open
		/// Office" (Tag "1") checks mnuOO, stores false in config and sets the parent label to end
		/// in "OO".
		/// </summary>
		private void mnuMSOO_Click(object sender, System.EventArgs e)
		{
			MenuItem menuItem;
			menuItem = sender as MenuItem;
			if (menuItem != null)
			{
				// Tag "0" means Word and "1" means OpenOffice. The choice is stored in config and
				// restored at startup.
				bool isWord = (menuItem.Tag.ToString() == "0");
				mnuWord.Checked = isWord;
				mnuOO.Checked = !isWord;
				MyConfig.Instance.IsWordSpecification = mnuWord.Checked;
				menuItem26.Text=string.Format(" Редактор для спецификации: {0}",isWord?"MS":"OO");
			}

		}

		/// <summary>
		/// The proposed name comes from the current document's bare name, and InitialDirectory is
		/// not set here, so the dialog opens wherever it was last. The file's existence is checked
		/// again before Chief.LoadDxfDocument.
		/// </summary>
		private void miOpenDxf_Click(object sender, System.EventArgs e)
		{
            OpenFileDialog1.Filter = "DXF файл *.dxf|*.dxf";
            OpenFileDialog1.Title = "Открыть чертеж";
			OpenFileDialog1.FileName = dialog1FileNameWoExt;
			OpenFileDialog1.Multiselect = false;
			if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
			{
				if (System.IO.File.Exists(OpenFileDialog1.FileName))
				{
					if (Chief.LoadDxfDocument(OpenFileDialog1.FileName))
					{
					}
				}
				else
				{
					ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Не найден файл <" + OpenFileDialog1.FileName + ">");
				}
			}
		}
	}
}

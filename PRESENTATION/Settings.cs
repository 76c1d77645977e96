/*
 * Dialog that edits duct limits at two levels. System-wide limits (velocity ranges, maximum H and
 * side ratio, building purpose) are bound to rows of the shared in-memory DataSet once prep runs
 * on a "sVentChanged" notification, and are copied into MyConfig before a calculation. Per-element
 * limits for the current element or the dashed selection use five index-aligned slots (checkbox,
 * numeric, ParamForKmc, key name), read from Chief.sVent as a key/value dictionary and written
 * back the same way. The form is hidden rather than closed, so ShowSettings and the Closing
 * handler add and remove the coordinator subscriptions that refresh the per-element view.
 */
namespace PRESENTATION {
	using System;
	using System.ComponentModel;
	using System.Collections.Specialized;
	using System.ComponentModel.Design;
	using System.Windows.Forms;
	using System.Data;
	using ZENNEFEN.DataSets;
	using CommonUse;
	using ZENNEFEN;


	/// <summary> 
	/// Provides access to values of property 'SValue' of some numerics <see cref="SVENT.DataSets.ParamForKmc"/> 
	/// to read it, set it, check or uncheck visualisation <see cref="DefUnDef"/>.<para/>
	/// </summary>  
	public class Settings : System.Windows.Forms.Form {
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tpV;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rbAdministrativnoe;
		private System.Windows.Forms.RadioButton rbProizvodstv;
		private System.Windows.Forms.RadioButton rbOther;
		private System.Windows.Forms.Label label1;
		private PRESENTATION.SomeNumeric snGateFrom;
		private PRESENTATION.SomeNumeric snGateTo;
		private System.Windows.Forms.Label label2;
		private PRESENTATION.SomeNumeric snVentilatorTo;
		private PRESENTATION.SomeNumeric snVentilatorFrom;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btCancel;
		/// <summary>
		/// Position selects the building-purpose row; rbNazn_Click and prep move it using the radio
		/// Tags 0..2.
		/// </summary>
		private System.Windows.Forms.CurrencyManager bmNaznachenie;
		/// <summary>
		/// Tracks the GroupVelocity child row of the current purpose; InMemDataSet2CommonUse reads
		/// its Current row.
		/// </summary>
		private System.Windows.Forms.CurrencyManager bmVelocity;
		/// <summary>
		/// Tracks the "BH" table row holding maxH and maxHDivBBDivH; prep puts it at position 0.
		/// </summary>
		private System.Windows.Forms.CurrencyManager cmBxH;

		/// <summary>
		/// Created by prep over MyConfig.Instance.InMemDataSet; the null-checked fields above stay
		/// null until prep runs.
		/// </summary>
		private System.Data.DataViewManager dvmVelocities;
		private PRESENTATION.SomeNumeric snH;
		private PRESENTATION.SomeNumeric snHBBH;
		private System.Windows.Forms.TabPage tpPart;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button btAccept;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.Button button1;
		private PRESENTATION.SomeNumeric snUchFrom;
		private PRESENTATION.SomeNumeric snUchTo;
		private System.Windows.Forms.CheckBox cbUchFrom;
		private System.Windows.Forms.CheckBox cbUchTo;
		private System.Windows.Forms.CheckBox cbHBTo;
		private System.Windows.Forms.CheckBox cbHTo;
		/// <summary>
		/// Built in BindControls; links each numeric's Text to SValue and each checkbox's Checked
		/// to Default of the matching ParamForKmc.
		/// </summary>
		private PRESENTATION.SvoyBinder svoyBinder;
		/// <summary>
		/// Store two objects for correct bind - textbox control of numeric and ParamForKmc, if occurs not only control change also property try to bind, errors on parsing
		/// </summary>
		private System.Windows.Forms.Control lastModified;
		/// <summary>
		/// bind two properties of this object to one pair control-ParamForKmc, to check if we unable use general binding 
		/// </summary>
		private ParamForKmc[] pfk;
		/// <summary>
		/// cb, sn and pfk are parallel to namesForSelected: index i of each array belongs to the
		/// same limit, e.g. index 2 is cbHBTo / snHBTo / key "HBTo".
		/// </summary>
		private CheckBox[] cb;
		/// <summary>
		/// Ordered to match the Tag values set in the constructor, so prep can pick rb[Position].
		/// </summary>
		private RadioButton[] rb;
		private SomeNumeric[] sn;
		/// <summary>
		/// list of variable names for selected elements
		/// </summary>
		private string[] namesForSelected = new string[]{"UchFrom", "UchTo", "HBTo", "HTo", "UnFixedCutOut"};
		private SomeNumeric snHBTo;
		private SomeNumeric snHTo;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.RadioButton rbCurrent;
		private System.Windows.Forms.RadioButton rbSelected;
		private System.Windows.Forms.CheckBox cbClose;
		private System.Windows.Forms.StatusStrip stst;
		private System.Windows.Forms.ToolStripStatusLabel tslbCV;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.RadioButton rbCalcBranch;
		private System.Windows.Forms.RadioButton rbCalcAll;
		private System.Windows.Forms.CheckBox cbUnFixedCutOut;
		public PRESENTATION.SomeNumeric snUnFixedCutOut;
		private System.Windows.Forms.CheckBox cbPass;
		private PRESENTATION.SomeNumeric snPass;
		/// <summary>
		/// 0 = not chosen, 1 = whole system from the fan, 2 = branch from the current segment;
		/// passed to GeneralCalc and PseudoCalc.
		/// </summary>
		private int CalcType=0;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Values other than 1 or 2 leave both radios as they are, so CalcType keeps the passed
		/// value until a radio changes; checking a radio runs rbCalcRegion_Click, which sets
		/// CalcType again from rbCalcAll.
		/// </summary>
		public void ShowSettings(int CalcType ){
			this.CalcType=CalcType;
			switch ( CalcType ) {
				case 1:
					this. rbCalcAll.Checked=true;
	    			break;
	    		case 2:
					this. rbCalcBranch.Checked=true;
	    			break;
			}
			subscribe(true);
			Show();		
		}
		/// <summary>
		/// Needs the cb, sn and pfk arrays filled first, so the constructor calls it last.
		/// </summary>
		private void BindControls() {
			svoyBinder=new SvoyBinder();
			for ( int i=cb.GetLowerBound(0);i<=cb.GetUpperBound(0);i++){
				svoyBinder.BindControlToBObject( sn[i].NumericControl, "Text", pfk[i], "SValue" );
				sn[i].NumericControl.TextChanged+=new EventHandler(num_TextChanged);
				svoyBinder.BindControlToBObject( cb[i], "Checked", pfk[i], "Default" );
				cb[i].CheckedChanged+=new EventHandler(DefUnDef);
			}
		}
		/// <summary>
		/// Event handler, set visualisation of numeric control <see cref="CheckBox.Checked"/> equal checked or not checkmark.
		/// </summary>
		public void DefUnDef(Object sender, EventArgs e){
			// Checked means "use the default", so the numeric becomes read-only; clearing the box
			// lets the user type a value again.
			CheckBox _cb=sender as CheckBox;
			if (_cb==null) return;
			for ( int i=cb.GetLowerBound(0);i<=cb.GetUpperBound(0);i++){
				if ( Object.ReferenceEquals(sender,cb[i]) ) sn[i].NumericControl.ReadOnly=_cb.Checked ;
			}
		}
	
		/// <summary>
		/// Pushes the last edited text into the binder once more, then always clears lastModified;
		/// binder exceptions are discarded.
		/// </summary>
		private void beforeIdle(object sender, System.EventArgs e) {
			try{
				if ( lastModified!=null ) svoyBinder.RaiseControlChg(lastModified, "Text");
			}
			catch ( Exception ){ }
			finally{
				lastModified=null;
			}
		}	

		/// <summary>
		/// Each keystroke updates SValue at once, because the text box is recorded and pushed to
		/// the binder on every change.
		/// </summary>
		private void num_TextChanged(object sender, System.EventArgs e) {
			TextBox tb=sender as TextBox;
			if (tb==null) return;
			lastModified=tb ;
			svoyBinder.RaiseControlChg(lastModified, "Text");
		}
	
	
		/// <summary>
		/// Coordinator callback for "currentChanged"; ignored while the dashed selection is the
		/// edited scope.
		/// </summary>
		public void UpdateSettingsViewC(object o) {
			if (rbCurrent.Checked) UpdateSettingsView();
		}
		
		public void UpdateSettingsViewS() {//invoke changing visualisation of controls given to subscriber
			if (rbSelected.Checked) UpdateSettingsView();
		}
		
		/// <summary>
		/// The dictionary uses keys "pfk"+name for the value and "cb"+name for the default flag,
		/// and MyConfig.varies marks elements that disagree. A missing value key clears the value
		/// to ""; a missing flag key or "varies" makes the checkbox Indeterminate, which
		/// btOkChgForSelected skips when writing.
		/// </summary>
		public void UpdateSettingsView() {//invoke changing visualisation of controls given to subscriber
			ListDictionary ld;
			ld=new ListDictionary();
			Chief.sVent.TestProp_(ref ld,rbCurrent.Checked?"Test":"TestSelected");// read values of current or selected elements
			for ( int i=sn.GetLowerBound(0);i<=sn.GetUpperBound(0);i++){//for every element
				if ( ld.Contains("pfk"+namesForSelected[i]) ) {//if contains information about last value
					if (ld["pfk"+namesForSelected[i]].ToString() == MyConfig.varies )	pfk[i].Value=MyConfig.varies;//same for all
					else pfk[i].Value=ld["pfk"+namesForSelected[i]];//update value
				}
				else pfk[i].Value="";
				if ( ld.Contains("cb"+namesForSelected[i]) ) {//if contains information about check-in state
					if (ld["cb"+namesForSelected[i]].ToString() == MyConfig.varies){//and not the same for all
						cb[i].CheckState =		System.Windows.Forms.CheckState.Indeterminate;//update visualisation
					}else{
						// The box is reset first, then Default is loaded from the dictionary;
						// ReadOnly below follows the resulting Checked state.
						cb[i].CheckState =		System.Windows.Forms.CheckState.Unchecked;//update visualisation
						pfk[i].Default=	(bool)ld["cb"+namesForSelected[i]];//update 
					}
					sn[i].NumericControl.ReadOnly=cb[i].Checked;
				}else cb[i].CheckState =		System.Windows.Forms.CheckState.Indeterminate;//no information so ignore it
			}
		}
		
		/// <summary>
		/// Builds the reverse of UpdateSettingsView's dictionary. A checked box sends only cb=true.
		/// An unchecked box sends cb=false, plus the value unless it still reads "varies", so mixed
		/// values are not overwritten with that marker. btAccept is hidden while the update runs.
		/// </summary>
		private void btOkChgForSelected(object sender, System.EventArgs e) {//invoked from designer code and reset to edit recognized elements in case CheckBox not 'checked'. Unrecognized elements keep their values.
			btAccept.Visible=false;
			ListDictionary lds;
			lds=new ListDictionary();
			for ( int i=sn.GetLowerBound(0);i<=sn.GetUpperBound(0);i++){
				if (cb[i].CheckState!= System.Windows.Forms.CheckState.Indeterminate){//undecorated elements keeps their valuesALways!!
					if (cb[i].Checked){
						lds["cb"+namesForSelected[i]]=	true;	//update values					
					}else{
						if (!(pfk[i].Value.ToString() == MyConfig.varies))	lds["pfk"+namesForSelected[i]]=pfk[i].Value;//update values					
						lds["cb"+namesForSelected[i]] =false;	//update values					
					}
				}
			}
				// "Update" targets the current element and "UpdateSelected" the dashed selection;
				// the view is reread afterwards to show what was stored.
				Chief.sVent.UpdateProp_(ref lds,rbCurrent.Checked?"Update":"UpdateSelected");// reset to edit selected 
				UpdateSettingsView();
			btAccept.Visible=true;
		}
		
		/// <summary>
		/// Only the "SValue" case checks anything: a value that does not cast to float raises a
		/// status message and moves on to the next slot.
		/// </summary>
		public void CheckChanges(Object Father, Object Value, string bObjectProp ) {
			for ( int i=sn.GetLowerBound(0);i<=sn.GetUpperBound(0);i++){//prototype for event change in numeric control which called only in first access to control after focus changed - in 'validating' event
				if ( Object.ReferenceEquals(Father ,sn[i])){
					switch ( bObjectProp ) {
        				case "Default":
             				break;//if changed property Default - nothing to do
            				case "SValue":
						try {
							float v=(float)(pfk[i].Value);						
						} catch (Exception ex){
							CtrlUser.Instance.RaiseStatusMessageOccur("Введено не число: "+ex.Message);continue;}//not a number
						break;
					}
				}
			} 
		}
	
		public Settings(){
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			rbAdministrativnoe.Tag=0;
			// Tags equal both the rb indices and the Naznachenie row positions; they replace the
			// empty Tags set by InitializeComponent.
			rbProizvodstv.Tag=1;
			rbOther.Tag=2;
			// Closing is cancelled in Form_Cancel, so the instance survives and can be shown again
			// through ShowSettings.
			Closing += new System.ComponentModel.CancelEventHandler(Form_Cancel);

			// Each ParamForKmc is created with its own numeric, in the same order as cb, sn and
			// namesForSelected.
			pfk=new ParamForKmc[]{new ParamForKmc(this.snUchFrom),new ParamForKmc(this.snUchTo),new ParamForKmc(this.snHBTo),new ParamForKmc(this.snHTo),new ParamForKmc(this.snUnFixedCutOut)};//array bObjects
			cb=new CheckBox[]{cbUchFrom,cbUchTo,cbHBTo,cbHTo,cbUnFixedCutOut};
			sn=new SomeNumeric[]{snUchFrom,snUchTo,snHBTo,snHTo,snUnFixedCutOut};
			rb=new RadioButton[]{rbAdministrativnoe,rbProizvodstv,rbOther};
			((BaseCoordinator)CtrlUser.Instance).AddSubscriber(this, "prep", "sVentChanged");//subscribe form in changing selected elements
			BindControls();//bind controls
		}
		/// <summary>
		/// Event handler, provide access to form and hide it properly.
		/// </summary>
		protected void Form_Cancel(object sender, CancelEventArgs e)
		{
			// Cancelling turns every close request, including this.Close() after a calculation,
			// into a hide plus unsubscribe.
			e.Cancel=true;
			this.Hide();
			subscribe(false);
		}		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
		private void InitializeComponent() {
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tpV = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.snVentilatorTo = new PRESENTATION.SomeNumeric();
			this.label1 = new System.Windows.Forms.Label();
			this.snVentilatorFrom = new PRESENTATION.SomeNumeric();
			this.snGateFrom = new PRESENTATION.SomeNumeric();
			this.label2 = new System.Windows.Forms.Label();
			this.snGateTo = new PRESENTATION.SomeNumeric();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.snHBBH = new PRESENTATION.SomeNumeric();
			this.snH = new PRESENTATION.SomeNumeric();
			this.btOk = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbOther = new System.Windows.Forms.RadioButton();
			this.rbProizvodstv = new System.Windows.Forms.RadioButton();
			this.rbAdministrativnoe = new System.Windows.Forms.RadioButton();
			this.tpPart = new System.Windows.Forms.TabPage();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.rbCurrent = new System.Windows.Forms.RadioButton();
			this.rbSelected = new System.Windows.Forms.RadioButton();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.snHBTo = new PRESENTATION.SomeNumeric();
			this.snHTo = new PRESENTATION.SomeNumeric();
			this.cbHBTo = new System.Windows.Forms.CheckBox();
			this.cbHTo = new System.Windows.Forms.CheckBox();
			this.button1 = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.cbUchTo = new System.Windows.Forms.CheckBox();
			this.cbUchFrom = new System.Windows.Forms.CheckBox();
			this.snUchFrom = new PRESENTATION.SomeNumeric();
			this.snUchTo = new PRESENTATION.SomeNumeric();
			this.snUnFixedCutOut = new PRESENTATION.SomeNumeric();
			this.cbUnFixedCutOut = new System.Windows.Forms.CheckBox();
			this.btCancel = new System.Windows.Forms.Button();
			this.btAccept = new System.Windows.Forms.Button();
			this.cbClose = new System.Windows.Forms.CheckBox();
			this.stst = new System.Windows.Forms.StatusStrip();
			this.tslbCV = new System.Windows.Forms.ToolStripStatusLabel();
			this.groupBox7 = new System.Windows.Forms.GroupBox();
			this.rbCalcBranch = new System.Windows.Forms.RadioButton();
			this.rbCalcAll = new System.Windows.Forms.RadioButton();
			this.cbPass = new System.Windows.Forms.CheckBox();
			this.snPass = new PRESENTATION.SomeNumeric();
			this.tabControl1.SuspendLayout();
			this.tpV.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tpPart.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.stst.SuspendLayout();
			this.groupBox7.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tpV);
			this.tabControl1.Controls.Add(this.tpPart);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(386, 208);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.Click += new System.EventHandler(this.tpPart_Click);
			// 
			// tpV
			// 
			this.tpV.Controls.Add(this.groupBox3);
			this.tpV.Controls.Add(this.groupBox2);
			this.tpV.Controls.Add(this.btOk);
			this.tpV.Controls.Add(this.groupBox1);
			this.tpV.Location = new System.Drawing.Point(4, 22);
			this.tpV.Name = "tpV";
			this.tpV.Size = new System.Drawing.Size(378, 182);
			this.tpV.TabIndex = 0;
			this.tpV.Text = "Для всей системы";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.snVentilatorTo);
			this.groupBox3.Controls.Add(this.label1);
			this.groupBox3.Controls.Add(this.snVentilatorFrom);
			this.groupBox3.Controls.Add(this.snGateFrom);
			this.groupBox3.Controls.Add(this.label2);
			this.groupBox3.Controls.Add(this.snGateTo);
			this.groupBox3.Location = new System.Drawing.Point(8, 8);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(176, 96);
			this.groupBox3.TabIndex = 7;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Скорость воздуха на участке";
			// 
			// snVentilatorTo
			// 
			this.snVentilatorTo.description = null;
			this.snVentilatorTo.lbLeftText = "до";
			this.snVentilatorTo.lbTopText = "";
			this.snVentilatorTo.Location = new System.Drawing.Point(80, 72);
			this.snVentilatorTo.Name = "snVentilatorTo";
			this.snVentilatorTo.NumericControlText = "";
			this.snVentilatorTo.numericType = PRESENTATION.NumericType.NumericFloat;
			this.snVentilatorTo.OutputFormat = "0.0";
			this.snVentilatorTo.Size = new System.Drawing.Size(72, 20);
			this.snVentilatorTo.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(32, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(114, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "у входа/выхода [м/с]";
			// 
			// snVentilatorFrom
			// 
			this.snVentilatorFrom.description = null;
			this.snVentilatorFrom.lbLeftText = "от";
			this.snVentilatorFrom.lbTopText = "";
			this.snVentilatorFrom.Location = new System.Drawing.Point(8, 72);
			this.snVentilatorFrom.Name = "snVentilatorFrom";
			this.snVentilatorFrom.NumericControlText = "";
			this.snVentilatorFrom.numericType = PRESENTATION.NumericType.NumericFloat;
			this.snVentilatorFrom.OutputFormat = "0.0";
			this.snVentilatorFrom.Size = new System.Drawing.Size(72, 20);
			this.snVentilatorFrom.TabIndex = 3;
			// 
			// snGateFrom
			// 
			this.snGateFrom.description = null;
			this.snGateFrom.lbLeftText = "от";
			this.snGateFrom.lbTopText = "";
			this.snGateFrom.Location = new System.Drawing.Point(8, 32);
			this.snGateFrom.Name = "snGateFrom";
			this.snGateFrom.NumericControlText = "";
			this.snGateFrom.numericType = PRESENTATION.NumericType.NumericFloat;
			this.snGateFrom.OutputFormat = "0.0";
			this.snGateFrom.Size = new System.Drawing.Size(72, 20);
			this.snGateFrom.TabIndex = 3;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(32, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(107, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "у вентилятора [м/с]";
			// 
			// snGateTo
			// 
			this.snGateTo.description = null;
			this.snGateTo.lbLeftText = "до";
			this.snGateTo.lbTopText = "";
			this.snGateTo.Location = new System.Drawing.Point(80, 32);
			this.snGateTo.Name = "snGateTo";
			this.snGateTo.NumericControlText = "";
			this.snGateTo.numericType = PRESENTATION.NumericType.NumericFloat;
			this.snGateTo.OutputFormat = "0.0";
			this.snGateTo.Size = new System.Drawing.Size(72, 20);
			this.snGateTo.TabIndex = 4;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.snHBBH);
			this.groupBox2.Controls.Add(this.snH);
			this.groupBox2.Location = new System.Drawing.Point(8, 112);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(224, 64);
			this.groupBox2.TabIndex = 6;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Размеры [мм] и соотношение сторон";
			// 
			// snHBBH
			// 
			this.snHBBH.description = null;
			this.snHBBH.lbLeftText = "до";
			this.snHBBH.lbTopText = "B/H (или H/B)";
			this.snHBBH.Location = new System.Drawing.Point(104, 16);
			this.snHBBH.Name = "snHBBH";
			this.snHBBH.NumericControlText = "";
			this.snHBBH.numericType = PRESENTATION.NumericType.NumericFloat;
			this.snHBBH.OutputFormat = "0.0";
			this.snHBBH.Size = new System.Drawing.Size(96, 40);
			this.snHBBH.TabIndex = 4;
			// 
			// snH
			// 
			this.snH.description = null;
			this.snH.lbLeftText = "до";
			this.snH.lbTopText = "H (или D)";
			this.snH.Location = new System.Drawing.Point(8, 16);
			this.snH.Name = "snH";
			this.snH.NumericControlText = "";
			this.snH.numericType = PRESENTATION.NumericType.NumericUint;
			this.snH.OutputFormat = "0";
			this.snH.Size = new System.Drawing.Size(80, 40);
			this.snH.TabIndex = 4;
			// 
			// btOk
			// 
			this.btOk.Location = new System.Drawing.Point(238, 120);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(130, 56);
			this.btOk.TabIndex = 1;
			this.btOk.Text = "Применить";
			this.btOk.Click += new System.EventHandler(this.btOkContinue_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rbOther);
			this.groupBox1.Controls.Add(this.rbProizvodstv);
			this.groupBox1.Controls.Add(this.rbAdministrativnoe);
			this.groupBox1.Location = new System.Drawing.Point(192, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(176, 96);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Назначение системы";
			// 
			// rbOther
			// 
			this.rbOther.Checked = true;
			this.rbOther.Dock = System.Windows.Forms.DockStyle.Top;
			this.rbOther.Location = new System.Drawing.Point(3, 64);
			this.rbOther.Name = "rbOther";
			this.rbOther.Size = new System.Drawing.Size(170, 24);
			this.rbOther.TabIndex = 2;
			this.rbOther.TabStop = true;
			this.rbOther.Tag = "";
			this.rbOther.Text = "Другое";
			this.rbOther.CheckedChanged += new System.EventHandler(this.rbNazn_Click);
			// 
			// rbProizvodstv
			// 
			this.rbProizvodstv.Dock = System.Windows.Forms.DockStyle.Top;
			this.rbProizvodstv.Location = new System.Drawing.Point(3, 40);
			this.rbProizvodstv.Name = "rbProizvodstv";
			this.rbProizvodstv.Size = new System.Drawing.Size(170, 24);
			this.rbProizvodstv.TabIndex = 1;
			this.rbProizvodstv.Tag = "";
			this.rbProizvodstv.Text = "Производственное здание";
			this.rbProizvodstv.CheckedChanged += new System.EventHandler(this.rbNazn_Click);
			// 
			// rbAdministrativnoe
			// 
			this.rbAdministrativnoe.Dock = System.Windows.Forms.DockStyle.Top;
			this.rbAdministrativnoe.Location = new System.Drawing.Point(3, 16);
			this.rbAdministrativnoe.Name = "rbAdministrativnoe";
			this.rbAdministrativnoe.Size = new System.Drawing.Size(170, 24);
			this.rbAdministrativnoe.TabIndex = 0;
			this.rbAdministrativnoe.Tag = "";
			this.rbAdministrativnoe.Text = "Административное здание";
			this.rbAdministrativnoe.CheckedChanged += new System.EventHandler(this.rbNazn_Click);
			// 
			// tpPart
			// 
			this.tpPart.Controls.Add(this.groupBox6);
			this.tpPart.Controls.Add(this.groupBox5);
			this.tpPart.Controls.Add(this.button1);
			this.tpPart.Controls.Add(this.groupBox4);
			this.tpPart.Controls.Add(this.snUnFixedCutOut);
			this.tpPart.Controls.Add(this.cbUnFixedCutOut);
			this.tpPart.Location = new System.Drawing.Point(4, 22);
			this.tpPart.Name = "tpPart";
			this.tpPart.Size = new System.Drawing.Size(378, 182);
			this.tpPart.TabIndex = 1;
			this.tpPart.Text = "Для части системы";
			// 
			// groupBox6
			// 
			this.groupBox6.Controls.Add(this.rbCurrent);
			this.groupBox6.Controls.Add(this.rbSelected);
			this.groupBox6.Location = new System.Drawing.Point(8, 5);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(360, 32);
			this.groupBox6.TabIndex = 13;
			this.groupBox6.TabStop = false;
			// 
			// rbCurrent
			// 
			this.rbCurrent.Checked = true;
			this.rbCurrent.Location = new System.Drawing.Point(8, 10);
			this.rbCurrent.Name = "rbCurrent";
			this.rbCurrent.Size = new System.Drawing.Size(136, 16);
			this.rbCurrent.TabIndex = 0;
			this.rbCurrent.TabStop = true;
			this.rbCurrent.Text = "Выбранный участок";
			this.rbCurrent.CheckedChanged += new System.EventHandler(this.rbCurrentSelected_CheckedChanged);
			// 
			// rbSelected
			// 
			this.rbSelected.Location = new System.Drawing.Point(168, 11);
			this.rbSelected.Name = "rbSelected";
			this.rbSelected.Size = new System.Drawing.Size(184, 16);
			this.rbSelected.TabIndex = 0;
			this.rbSelected.Text = "Выделенная пунктиром часть";
			this.rbSelected.CheckedChanged += new System.EventHandler(this.rbCurrentSelected_CheckedChanged);
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.snHBTo);
			this.groupBox5.Controls.Add(this.snHTo);
			this.groupBox5.Controls.Add(this.cbHBTo);
			this.groupBox5.Controls.Add(this.cbHTo);
			this.groupBox5.Location = new System.Drawing.Point(9, 112);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(223, 64);
			this.groupBox5.TabIndex = 11;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Размеры [мм] и соотношение сторон";
			// 
			// snHBTo
			// 
			this.snHBTo.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.snHBTo.description = null;
			this.snHBTo.lbLeftText = "";
			this.snHBTo.lbTopText = "B/H (H/B) до";
			this.snHBTo.Location = new System.Drawing.Point(130, 16);
			this.snHBTo.Name = "snHBTo";
			this.snHBTo.NumericControlText = "";
			this.snHBTo.numericType = PRESENTATION.NumericType.NumericFloat;
			this.snHBTo.OutputFormat = "0.0";
			this.snHBTo.Size = new System.Drawing.Size(72, 40);
			this.snHBTo.TabIndex = 4;
			// 
			// snHTo
			// 
			this.snHTo.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.snHTo.description = null;
			this.snHTo.lbLeftText = "";
			this.snHTo.lbTopText = "H (или D) до";
			this.snHTo.Location = new System.Drawing.Point(34, 16);
			this.snHTo.Name = "snHTo";
			this.snHTo.NumericControlText = "";
			this.snHTo.numericType = PRESENTATION.NumericType.NumericUint;
			this.snHTo.OutputFormat = "0";
			this.snHTo.Size = new System.Drawing.Size(64, 40);
			this.snHTo.TabIndex = 4;
			// 
			// cbHBTo
			// 
			this.cbHBTo.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cbHBTo.Location = new System.Drawing.Point(114, 40);
			this.cbHBTo.Name = "cbHBTo";
			this.cbHBTo.Size = new System.Drawing.Size(16, 16);
			this.cbHBTo.TabIndex = 5;
			// 
			// cbHTo
			// 
			this.cbHTo.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cbHTo.Location = new System.Drawing.Point(18, 40);
			this.cbHTo.Name = "cbHTo";
			this.cbHTo.Size = new System.Drawing.Size(16, 16);
			this.cbHTo.TabIndex = 5;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(238, 66);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(130, 110);
			this.button1.TabIndex = 9;
			this.button1.Text = "Применить";
			this.button1.Click += new System.EventHandler(this.btOkChgForSelected);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.cbUchTo);
			this.groupBox4.Controls.Add(this.cbUchFrom);
			this.groupBox4.Controls.Add(this.snUchFrom);
			this.groupBox4.Controls.Add(this.snUchTo);
			this.groupBox4.Location = new System.Drawing.Point(8, 40);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(224, 64);
			this.groupBox4.TabIndex = 12;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Скорость воздуха на участке [м/с]";
			// 
			// cbUchTo
			// 
			this.cbUchTo.Location = new System.Drawing.Point(109, 42);
			this.cbUchTo.Name = "cbUchTo";
			this.cbUchTo.Size = new System.Drawing.Size(16, 16);
			this.cbUchTo.TabIndex = 5;
			// 
			// cbUchFrom
			// 
			this.cbUchFrom.Location = new System.Drawing.Point(13, 42);
			this.cbUchFrom.Name = "cbUchFrom";
			this.cbUchFrom.Size = new System.Drawing.Size(16, 16);
			this.cbUchFrom.TabIndex = 5;
			// 
			// snUchFrom
			// 
			this.snUchFrom.description = null;
			this.snUchFrom.lbLeftText = "";
			this.snUchFrom.lbTopText = "от";
			this.snUchFrom.Location = new System.Drawing.Point(29, 18);
			this.snUchFrom.Name = "snUchFrom";
			this.snUchFrom.NumericControlText = "";
			this.snUchFrom.numericType = PRESENTATION.NumericType.NumericFloat;
			this.snUchFrom.OutputFormat = "0.0";
			this.snUchFrom.Size = new System.Drawing.Size(64, 40);
			this.snUchFrom.TabIndex = 3;
			// 
			// snUchTo
			// 
			this.snUchTo.description = null;
			this.snUchTo.lbLeftText = "";
			this.snUchTo.lbTopText = "до";
			this.snUchTo.Location = new System.Drawing.Point(125, 18);
			this.snUchTo.Name = "snUchTo";
			this.snUchTo.NumericControlText = "";
			this.snUchTo.numericType = PRESENTATION.NumericType.NumericFloat;
			this.snUchTo.OutputFormat = "0.0";
			this.snUchTo.Size = new System.Drawing.Size(72, 40);
			this.snUchTo.TabIndex = 4;
			// 
			// snUnFixedCutOut
			// 
			this.snUnFixedCutOut.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.snUnFixedCutOut.description = null;
			this.snUnFixedCutOut.lbLeftText = "fake";
			this.snUnFixedCutOut.lbTopText = "";
			this.snUnFixedCutOut.Location = new System.Drawing.Point(301, 43);
			this.snUnFixedCutOut.Name = "snUnFixedCutOut";
			this.snUnFixedCutOut.NumericControlText = "";
			this.snUnFixedCutOut.numericType = PRESENTATION.NumericType.NumericUint;
			this.snUnFixedCutOut.OutputFormat = "0";
			this.snUnFixedCutOut.Size = new System.Drawing.Size(64, 20);
			this.snUnFixedCutOut.TabIndex = 4;
			this.snUnFixedCutOut.Visible = false;
			// 
			// cbUnFixedCutOut
			// 
			this.cbUnFixedCutOut.AutoSize = true;
			this.cbUnFixedCutOut.Checked = true;
			this.cbUnFixedCutOut.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbUnFixedCutOut.Location = new System.Drawing.Point(241, 46);
			this.cbUnFixedCutOut.Name = "cbUnFixedCutOut";
			this.cbUnFixedCutOut.Size = new System.Drawing.Size(114, 17);
			this.cbUnFixedCutOut.TabIndex = 2;
			this.cbUnFixedCutOut.Text = "Перебор сечений";
			this.cbUnFixedCutOut.UseVisualStyleBackColor = true;
			this.cbUnFixedCutOut.CheckedChanged += new System.EventHandler(this.cbFixCutOut_CheckedChanged);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btCancel.Location = new System.Drawing.Point(12, 211);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(224, 40);
			this.btCancel.TabIndex = 1;
			this.btCancel.Text = "Отмена";
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// btAccept
			// 
			this.btAccept.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btAccept.Location = new System.Drawing.Point(242, 210);
			this.btAccept.Name = "btAccept";
			this.btAccept.Size = new System.Drawing.Size(130, 40);
			this.btAccept.TabIndex = 1;
			this.btAccept.Text = "Выполнить расчет";
			this.btAccept.Click += new System.EventHandler(this.btAccept_Click);
			// 
			// cbClose
			// 
			this.cbClose.AutoSize = true;
			this.cbClose.Checked = true;
			this.cbClose.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbClose.Location = new System.Drawing.Point(16, 303);
			this.cbClose.Name = "cbClose";
			this.cbClose.Size = new System.Drawing.Size(235, 17);
			this.cbClose.TabIndex = 2;
			this.cbClose.Text = "Закрыть это окно при успешном расчете";
			this.cbClose.UseVisualStyleBackColor = true;
			// 
			// stst
			// 
			this.stst.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslbCV});
			this.stst.Location = new System.Drawing.Point(0, 302);
			this.stst.Name = "stst";
			this.stst.Size = new System.Drawing.Size(386, 22);
			this.stst.TabIndex = 3;
			this.stst.Visible = false;
			// 
			// tslbCV
			// 
			this.tslbCV.Name = "tslbCV";
			this.tslbCV.Overflow = System.Windows.Forms.ToolStripItemOverflow.Always;
			this.tslbCV.Size = new System.Drawing.Size(371, 17);
			this.tslbCV.Spring = true;
			this.tslbCV.Text = "---";
			this.tslbCV.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox7
			// 
			this.groupBox7.Controls.Add(this.rbCalcBranch);
			this.groupBox7.Controls.Add(this.rbCalcAll);
			this.groupBox7.Location = new System.Drawing.Point(13, 256);
			this.groupBox7.Name = "groupBox7";
			this.groupBox7.Size = new System.Drawing.Size(359, 41);
			this.groupBox7.TabIndex = 0;
			this.groupBox7.TabStop = false;
			this.groupBox7.Text = "Область расчета";
			// 
			// rbCalcBranch
			// 
			this.rbCalcBranch.Dock = System.Windows.Forms.DockStyle.Right;
			this.rbCalcBranch.Location = new System.Drawing.Point(186, 16);
			this.rbCalcBranch.Name = "rbCalcBranch";
			this.rbCalcBranch.Size = new System.Drawing.Size(170, 22);
			this.rbCalcBranch.TabIndex = 1;
			this.rbCalcBranch.Tag = "";
			this.rbCalcBranch.Text = "Ветка от текущего участка";
			this.rbCalcBranch.CheckedChanged += new System.EventHandler(this.rbCalcRegion_Click);
			// 
			// rbCalcAll
			// 
			this.rbCalcAll.Dock = System.Windows.Forms.DockStyle.Left;
			this.rbCalcAll.Location = new System.Drawing.Point(3, 16);
			this.rbCalcAll.Name = "rbCalcAll";
			this.rbCalcAll.Size = new System.Drawing.Size(178, 22);
			this.rbCalcAll.TabIndex = 0;
			this.rbCalcAll.Tag = "";
			this.rbCalcAll.Text = "Вся система от вентилятора";
			this.rbCalcAll.CheckedChanged += new System.EventHandler(this.rbCalcRegion_Click);
			// 
			// cbPass
			// 
			this.cbPass.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.cbPass.Checked = true;
			this.cbPass.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbPass.Location = new System.Drawing.Point(314, 303);
			this.cbPass.Name = "cbPass";
			this.cbPass.Size = new System.Drawing.Size(16, 16);
			this.cbPass.TabIndex = 5;
			this.cbPass.Visible = false;
			this.cbPass.CheckedChanged += new System.EventHandler(this.cbPass_CheckedChanged);
			// 
			// snPass
			// 
			this.snPass.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.snPass.description = null;
			this.snPass.Enabled = false;
			this.snPass.lbLeftText = "№";
			this.snPass.lbTopText = "";
			this.snPass.Location = new System.Drawing.Point(328, 300);
			this.snPass.Name = "snPass";
			this.snPass.NumericControlText = "";
			this.snPass.numericType = PRESENTATION.NumericType.NumericUint;
			this.snPass.OutputFormat = "0";
			this.snPass.Size = new System.Drawing.Size(44, 20);
			this.snPass.TabIndex = 4;
			this.snPass.Visible = false;
			// 
			// Settings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(386, 324);
			this.ControlBox = false;
			this.Controls.Add(this.stst);
			this.Controls.Add(this.cbClose);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.groupBox7);
			this.Controls.Add(this.btAccept);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.snPass);
			this.Controls.Add(this.cbPass);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.Text = "Ограничения на воздуховоды";
			this.TopMost = true;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Settings_FormClosed);
			this.tabControl1.ResumeLayout(false);
			this.tpV.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tpPart.ResumeLayout(false);
			this.tpPart.PerformLayout();
			this.groupBox6.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.stst.ResumeLayout(false);
			this.stst.PerformLayout();
			this.groupBox7.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Both radios raise CheckedChanged on every switch; the result depends only on rbCalcAll,
		/// so either call gives 1 or 2.
		/// </summary>
		private void rbCalcRegion_Click(object sender, System.EventArgs e) {
			CalcType=(rbCalcAll.Checked)?1:2;
		}

		private void rbNazn_Click(object sender, System.EventArgs e) {
			// Tag must be an int here; the constructor sets them. This also needs bmNaznachenie,
			// which exists only after prep.
			bmNaznachenie.Position=(int)((Control)sender).Tag;
			MyConfig.Instance.bmNaznacheniePosition=bmNaznachenie.Position;
			// Only position 2 ("Другое") allows editing the four velocity numerics; other purposes
			// lock them.
			if( bmNaznachenie.Position!=2 ){
				snGateFrom.Enabled=false;snGateTo.Enabled=false;
				snVentilatorFrom.Enabled=false;snVentilatorTo.Enabled=false;
			}else{
				snGateFrom.Enabled=true;snGateTo.Enabled=true;
				snVentilatorFrom.Enabled=true;snVentilatorTo.Enabled=true;
			}
		}
		
		/// <summary>
		/// Copies the limits into MyConfig, then runs PrepareV(1). btOk stays disabled afterwards;
		/// btAccept_Click and btCancel_Click enable it again.
		/// </summary>
		private void btOkContinue_Click(object sender, System.EventArgs e) {
			btAccept.Enabled=false;btOk.Enabled=false;button1.Enabled=false;
			InMemDataSet2CommonUse();
			Chief.sVent.PrepareV(1);//calculate depend of velocity limits, just to update common length
			btAccept.Enabled=true;button1.Enabled=true;
		}

		/// <summary>
		/// All three buttons stay disabled while a calculation runs.
		/// </summary>
		private void btAccept_Click(object sender, System.EventArgs e) {
			btOk.Enabled=false;btAccept.Enabled=false;button1.Enabled=false;
			InMemDataSet2CommonUse();//askers get all information through this global class to escape extra parameters
			if (cbPass.Checked) {
				// While calculating, selection refreshes are off and variant counts are shown in
				// the status strip instead.
				subscribe(false);
				subscribeCountVariants(true);
				// Close raises Closing, so Form_Cancel hides the form and drops the selection
				// subscriptions.
				// Расчет идет всегда; флажок cbClose решает только, закрывать ли окно после успеха.
				if(Chief.sVent.GeneralCalc (CalcType) && cbClose.Checked){//calculate *
					// Resetting CalcType means the next ShowSettings decides the region again.
					CalcType=0;
					this.Close();
				}else {subscribe(true);
					UpdateSettingsView();//Update visualisation: failed, or the form stays open
				}
				subscribeCountVariants(false);
				btOk.Enabled=true;btAccept.Enabled=true;button1.Enabled=true;//nothing if calculated
			}else{//we need to draw some lines on graphic
				// Intermediate-results mode: text that is not a number falls back to pass 1, and
				// only 0..BalancePassCount is accepted. For example, with BalancePassCount 3, "5"
				// gives a status message and no calculation runs.
				int pass;
				try {
					pass=Convert.ToInt32(snPass.NumericControlText);
				}catch (System.FormatException){
					pass=1;
				}
				if ( (pass>=0)&&(pass<=ZENNEFEN.SVent.BalancePassCount)) {
					Chief.sVent.PseudoCalc(CalcType,pass);
				}else {
					ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur(String.Format("Допустимые значения от {0} до {1}", 0,ZENNEFEN.SVent.BalancePassCount));
				}
				btOk.Enabled=true;btAccept.Enabled=true;button1.Enabled=true;
			}
		}
		/// <summary>
		/// Pass values from DataSets to CommonUse.MyConfig.Instance.
		/// </summary>
		private void InMemDataSet2CommonUse() {
			// Depends on prep having set bmVelocity and cmBxH; the Current rows are those the
			// numerics are bound to.
			DataRowView drv=(DataRowView)bmVelocity.Current;
			MyConfig.Instance.VOtherGateFrom=Convert.ToSingle(drv["VGateFrom"]);
			MyConfig.Instance.VOtherGateTo=Convert.ToSingle(drv["VGateTo"]);
			MyConfig.Instance.VOtherVentilatorFrom=Convert.ToSingle(drv["VVentilatorFrom"]);
			MyConfig.Instance.VOtherVentilatorTo=Convert.ToSingle(drv["VVentilatorTo"]);
			MyConfig.Instance.maxHDivBBDivH=Convert.ToSingle(((DataRowView)cmBxH.Current)["maxHDivBBDivH"]);
			MyConfig.Instance.maxH=Convert.ToUInt32(((DataRowView)cmBxH.Current)["maxH"]);
			// After AcceptChanges, btCancel_Click's RejectChanges only reverts edits made after
			// this copy.
			MyConfig.Instance.InMemDataSet.AcceptChanges();
			bmVelocity.ResumeBinding();
		}

		private void btCancel_Click(object sender, System.EventArgs e) {
			// While an update is in progress, Cancel only raises the Failed flag and the form
			// stays visible; otherwise it reverts unsaved DataSet edits and hides the form.
			if (MyConfig.testStatusFlag(StatusFlagType.Updating)) MyConfig.setStatusFlag(StatusFlagType.Failed);
			else{
				dvmVelocities.DataSet.RejectChanges();
				this.Hide();
			}
			btOk.Enabled=true;btAccept.Enabled=true;button1.Enabled=true;//nothing if calculated
		}
		
		/// <summary>
		/// Runs as the "sVentChanged" subscriber; each call builds a new DataViewManager and
		/// rebinds every system-wide numeric to it.
		/// </summary>
		private void prep() {
			//DataViewManager for InMemDataSet
			dvmVelocities=new DataViewManager(MyConfig.Instance.InMemDataSet);
			//H and HBBH for blocks of system by quantity
			this.snH.Subscribe(dvmVelocities, "BH.maxH");
			this.snHBBH.Subscribe(dvmVelocities, "BH.maxHDivBBDivH");
			// Taken from the form's BindingContext with the same data source and member as the
			// numerics, so it moves with them.
			cmBxH=(CurrencyManager)this.BindingContext[dvmVelocities, "BH"];
			cmBxH.Position=0;
			//Velocity limits
			this.snGateFrom.Subscribe(dvmVelocities, "Naznachenie.GroupVelocity.VGateFrom");
			this.snGateTo.Subscribe(dvmVelocities, "Naznachenie.GroupVelocity.VGateTo");
			this.snVentilatorFrom.Subscribe(dvmVelocities, "Naznachenie.GroupVelocity.VVentilatorFrom");
			this.snVentilatorTo.Subscribe(dvmVelocities, "Naznachenie.GroupVelocity.VVentilatorTo");			
			bmNaznachenie=(CurrencyManager)this.BindingContext[dvmVelocities, "Naznachenie"];
			bmVelocity=(CurrencyManager)this.BindingContext[dvmVelocities, "Naznachenie.GroupVelocity"];// we need velocity only
			bmNaznachenie.Position=MyConfig.Instance.bmNaznacheniePosition;
			// Checking the radio raises rbNazn_Click, which sets the position again from the Tag
			// and enables or locks the velocity numerics.
			rb[bmNaznachenie.Position].Checked=true;
		}

		private void tpPart_Click(object sender, System.EventArgs e) {
			UpdateSettingsView();
		}

		private void rbCurrentSelected_CheckedChanged(object sender, System.EventArgs e) {
			UpdateSettingsView();
		}
		  
		/// <summary>
		/// Builds one placeholder per stack entry, from the highest index down. For example, with 3
		/// entries the format is "-{2,8}-{1,8}-{0,8}", so the last array element comes first and
		/// each is right-aligned in 8 characters. The argument must be a bool; true also posts the
		/// chain as a status message.
		/// </summary>
		public void CountVariants(object o ) {
			string sFormatStr="";
			for (int i=CommonUse.MyConfig.stackVariantCount.Count-1;i>=0;i--){
				sFormatStr+="-{"+i+",8}";
			}
			tslbCV.Text=String.Format(sFormatStr,CommonUse.MyConfig.stackVariantCount.ToArray());
			if ( (bool) o ) CtrlUser.Instance.RaiseStatusMessageOccur("Максимально протяженная цепочка успешно посчитанных участков (в формате - № участка / число вариантов для перебора): "+tslbCV.Text);
		}
		
		/// <summary>
		/// The status strip is visible only while this subscription is active.
		/// </summary>
		private void subscribeCountVariants(bool yes)
		{
			if (yes) {
				stst.Visible=true;	
				((BaseCoordinator)CtrlUser.Instance).AddSubscriber(this, "CountVariants", "countVariantsChanging");
			}else {
				stst.Visible=false;	
				((BaseCoordinator)CtrlUser.Instance).RemoveSubscriber(this, "CountVariants", "countVariantsChanging");
			}
		} 
		
		/// <summary>
		/// Subscriptions are named by method name, so renaming UpdateSettingsViewS or
		/// UpdateSettingsViewC breaks these links.
		/// </summary>
		private void subscribe(bool yes)
		{//db subscribe selectionChanged

 		if (yes) {  
 			   ((BaseCoordinator)CtrlUser.Instance).AddSubscriber(this, "UpdateSettingsViewS", "selectionsChanged");
 			((BaseCoordinator)CtrlUser.Instance).AddSubscriber(this, "UpdateSettingsViewC", "currentChanged");
		}else {	     
			 ((BaseCoordinator)CtrlUser.Instance).RemoveSubscriber(this, "UpdateSettingsViewS", "selectionsChanged");
				 
			 ((BaseCoordinator)CtrlUser.Instance).RemoveSubscriber(this, "UpdateSettingsViewC", "currentChanged");
		}  
         
		}

		private void Settings_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
			subscribe(false);	
		}

		/// <summary>
		/// Writing "1" or "0" raises num_TextChanged on the hidden numeric, which passes the flag
		/// to SValue of the "UnFixedCutOut" slot.
		/// </summary>
		private void cbFixCutOut_CheckedChanged(object sender, System.EventArgs e) {
			if (cbUnFixedCutOut.Checked) {
				snUnFixedCutOut.NumericControl.Text="1";
			}else snUnFixedCutOut.NumericControl.Text="0";
		}

		/// <summary>
		/// Checked means a full calculation; cleared switches the accept button to intermediate
		/// results for the pass number typed in snPass.
		/// </summary>
		private void cbPass_CheckedChanged(object sender, System.EventArgs e) {
			if (cbPass.Checked){
				snPass.Enabled=false;
				btAccept.Text="Выполнить расчет";
			}else{				
				btAccept.Text="Промежуточные результаты";
				snPass.Enabled=true;
			}				
		}
	}
}

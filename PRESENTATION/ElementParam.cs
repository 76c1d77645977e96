/*
 * Shows and edits the parameters of the element currently selected in the model held by
 * `Chief.sVent`, which is either a duct segment or a ventilator. Data moves in two directions.
 * Model notifications, subscribed in `Subscribe`, reach `CurrentChanged` and `SVentChanged`, which
 * fill the string properties, the knot table and the `Fragments` grid. User edits in the bound
 * text boxes are queued by `num_TextChanged` and pushed through the `SvoyBinder` on
 * `Application.Idle` by `beforeIdle`. That push reaches the same property setters, which parse the
 * text and call the matching `sVent` method. `OnDgBObjectChg` decides whether a setter may write
 * to the model, and `isCurrentTuned` blocks every write while `CurrentChanged` is filling the
 * fields. The constructor has to run at runtime before `Subscribe`, because `Subscribe` casts
 * `Tag` and uses `ParentForm`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using ZENNEFEN;
using ZENNEFEN.DataSets;

namespace PRESENTATION
{
    /// <summary>
    /// Besides being the panel, the class is an application-wide message filter: the constructor
    /// registers it and `Dispose` removes it, and `PreFilterMessage` routes every key message
    /// through this control.
    /// </summary>
    public class ElementParam : UserControl, IKnotChoosing, IBObj, IMessageFilter
    {
//variables--------------------------------------------------------------------------------------------------
#region класс для взятия BobjProp на обработку
        private DgBObjectChg onDgBObjectChg;
        /// <summary>
        /// Each handler receives this control and the property name, and returns true when the
        /// change must not be written to the model.
        /// </summary>
        [Description("Process BobjProp property"),
        Category("Data")]
        public event DgBObjectChg dgBObjectChg
        {
            add { onDgBObjectChg += value; }
            remove { onDgBObjectChg -= value; }
        }
        /// <summary>
        /// With no handler attached it returns true, so the setters skip the model write. Otherwise
        /// it returns the handler result OR `isCurrentTuned`, so while `CurrentChanged` is
        /// populating the fields every write is suppressed. Because this is a multicast delegate,
        /// only the last handler's return value counts.
        /// </summary>
        public bool OnDgBObjectChg(string bObjectProp)
        {
            if (onDgBObjectChg == null)
            {
                return true;
            }
            else
            {
                return onDgBObjectChg(this, bObjectProp) || isCurrentTuned;
            }
        }
#endregion класс для взятия BobjProp на обработку

#region класс для хранения BobjProp param
        private string _SegmentLength;
        /// <summary>
        /// The setter always stores the text. Only if the write is allowed does it parse the text
        /// with the configured number format and pass the value as the new segment length with a
        /// null direction. Unparsable text is silently kept and the model is left unchanged.
        /// </summary>
        public string SegmentLength
        {
            get { return _SegmentLength; }
            set
            {
                _SegmentLength = value;
                if (!OnDgBObjectChg("SegmentLength"))
                {
                    try
                    {
                        float oFloat = Convert.ToSingle(value, CommonUse.MyConfig.numberFormatInfo);
                        sVent.SetSegmentLengthOrDir3D(oFloat, null);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Starts as the static default length formatted with two decimals, for example 1.5 becomes
        /// "1.50" under the configured separator.
        /// </summary>
        private string _ConventionLength = SVent.conventionLength.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);
        public string ConventionLength
        {
            get { return _ConventionLength; }
            set
            {
                // Repeating the same text returns early, so rebinding or `SVentChanged` writing
                // the same value does not touch the static `SVent.conventionLength`.
                if (_ConventionLength == value) { return; }
                _ConventionLength = value;
                if (!OnDgBObjectChg("ConventionLength"))
                {
                    try
                    {
                        float oFloat = Convert.ToSingle(value, CommonUse.MyConfig.numberFormatInfo);
                        SVent.conventionLength = oFloat;
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Text for the air flow. A parse failure is swallowed and leaves the model value as it
        /// was.
        /// </summary>
        private string _Q;
        public string Q
        {
            get { return _Q; }
            set
            {
                _Q = value;
                if (!OnDgBObjectChg("Q"))
                {
                    try
                    {
                        float oFloat = Convert.ToSingle(value, CommonUse.MyConfig.numberFormatInfo);
                        sVent.SetQ( oFloat);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// "-" is stored but returns before any model call. Empty text makes `Convert.ToSingle`
        /// throw, and the catch then resets the model R to 0. Any other unparsable text leaves the
        /// model unchanged.
        /// </summary>
        private string _R;
        public string R
        {
            get { return _R; }
            set
            {
                _R = value;
                if (value == "-") { return; }
                if (!OnDgBObjectChg("R"))
                {
                    try
                    {
                        float oFloat = Convert.ToSingle(value, CommonUse.MyConfig.numberFormatInfo);
                        sVent.SetR(oFloat);
                    }
                    catch
                    {
                        if (value == "") sVent.SetR(0);
                    }
                }
            }
        }
        /// <summary>
        /// Only stored and announced through `OnDgBObjectChg`. It is bound to the text of
        /// `lb_isAffectNumber` and is never written to the model here.
        /// </summary>
        private string _isAffectNumberS;
        public string isAffectNumberS
        {
            get { return _isAffectNumberS; }
            set
            {
                _isAffectNumberS = value;
                OnDgBObjectChg("isAffectNumberS");
            }
        }


        /// <summary>
        /// Mirrors the flag into `isAffectNumberS`: true becomes "*" and false becomes an empty
        /// string, which is what the marker label shows.
        /// </summary>
        private bool _isAffectNumber;
        public bool isAffectNumber
        {
            get
            {
                return _isAffectNumber;
            }
            set
            {
                _isAffectNumber = value;
                if (value)
                {
                    isAffectNumberS = "*";
                }
                else
                {
                    isAffectNumberS = "";
                }
            }
        }


        /// <summary>
        /// Convert the D, B and H texts to boxed `UInt32`, as `setDBH` expects when it unboxes with
        /// `(uint)`. A null text gives 0, while negative or non-numeric text throws, and the caller
        /// turns that into a status message.
        /// </summary>
        private object DO { get { return Convert.ToUInt32(D); } }
        private object BO { get { return Convert.ToUInt32(B); } }
        private object HO { get { return Convert.ToUInt32(H); } }

        private string _D;
        public string D
        {
            get { return _D; }
            set
            {
                if (_D == value) { return; }    // отсекаем лишние срабатывания процедур обработки D B H параметров
                _D = value;
                if (!OnDgBObjectChg("D"))
                {
                    try
                    {
                        // All three sizes are sent together, so a change to one rebuilds the whole
                        // cross-section using the current texts of the other two.
                        setDBH(DO, BO, HO);
                    }
                    catch { CtrlUser.Instance.RaiseStatusMessageOccur("Недопустимый диаметр"); }
                }
            }
        }

        private string _B;
        public string B
        {
            get { return _B; }
            set
            {
                if (_B == value) { return; }    // отсекаем лишние срабатывания процедур обработки D B H параметров
                _B = value;
                if (!OnDgBObjectChg("B"))
                {
                    try
                    {
                        setDBH(DO, BO, HO);
                    }
                    catch { CtrlUser.Instance.RaiseStatusMessageOccur("Недопустимая ширина воздуховода"); }
                }
            }
        }

        private string _H;
        public string H
        {
            get { return _H; }
            set
            {
                if (_H == value) { return; }    // отсекаем лишние срабатывания процедур обработки D B H параметров
                _H = value;
                if (!OnDgBObjectChg("H"))
                {
                    try
                    {
                        setDBH(DO, BO, HO);
                    }
                    catch { CtrlUser.Instance.RaiseStatusMessageOccur("Недопустимая высота воздуховода"); }
                }
            }
        }

        /// <summary>
        /// Selects the matching row in the material list and then stores the id. This path does not
        /// write to the model; only a user-committed combo selection does, in
        /// `Material_SelectionChangeCommitted`. `DoEvents` lets the combo and its dependent lists
        /// process the position change before the caller continues.
        /// </summary>
        private int _MaterialID;
        public int MaterialID
        {
            get { return _MaterialID; }
            set
            {
                if (_MaterialID == value) { return; }
                ChooseInCombobox(cMMaterial, "MaterialID", value);
                _MaterialID = value;
                Application.DoEvents();
            }
        }

#endregion класс для хранения BobjProp параметров
        /// <summary>
        /// Shortcuts to the shared holders on `Chief.Instance`.
        /// </summary>
        private MaterialsHolder materialsHolder { get { return Chief.Instance.materialsHolder; } }
        private KnotsHolder knotsHolder { get { return Chief.Instance.knotsHolder; } }

        /// <summary>
        /// A 4 by 5 table whose columns are knot positions 0 to 4 and whose rows are: 0 the knot
        /// object, 1 its button, 2 its color, 3 "CollectParams". The constructor fills buttons and
        /// colors only for columns 0 (red) and 4 (black).
        /// </summary>
        private System.Array _Knots = System.Array.CreateInstance(typeof(object), 4, 5);
        /// <summary>
        /// The getter returns row 0. The setter stores the object, then, except for column 2 or a
        /// null value, relabels that column's button. text1 comes from the `knotsHolder` group row
        /// whose Type equals the knot convention, and text2 is the knot id. The lookup takes row
        /// [0], so a convention with no group row throws.
        /// </summary>
        public object this[int i]
        {
            get { return _Knots.GetValue(0, i); }
            set
            {
                _Knots.SetValue(value, 0, i);
                if (i == 2) { return; }  //массив цветов промежуточного узла не имеет
				if (value == null) { return; }
                ((TwoTextButton)_Knots.GetValue(1, i)).text1 = knotsHolder.GroupTable.Select("Type='" + this[i, "Convention"] + "'")[0]["Button"].ToString();
                ((TwoTextButton)_Knots.GetValue(1, i)).text2 = ((Knot)value).KnotID;
            }
        }
		/// <summary>
		/// Read access by property name; an unknown name returns null. Of the writable names only
		/// "KnotID" does anything, and only at runtime, where it renumbers the knot through
		/// `sVent`. "Abb" and "Convention" are accepted and ignored.
		/// </summary>
		public object this[int i, string prop]
		{
			get
			{
				switch (prop)
				{
					case "Knot":
						return this[i];
					case "KnotID":
						return ((Knot)this[i]).KnotID;
					case "Abb":
						return ((TwoTextButton)_Knots.GetValue(1, i)).text1;
					case "Convention":
						return ((Knot)this[i]).knotConvention().ToString();
					case "Color":
						return _Knots.GetValue(2, i);
					case "CollectParams":
						return _Knots.GetValue(3, i);
					default:
						return null;
				}
			}
			set
			{
				switch (prop)
				{
					case "KnotID":
						if (CommonUse.MyConfig.RunTime)
						{
							sVent.SetKnotNumber(this[i], value.ToString());
						}
						break;
					case "Abb":
						break;
					case "Convention":
						break;
				}
			}
		}
		/// <summary>
		/// Three rows for the fragment grid: row 0 for the current element and the following rows
		/// for its forward neighbours. The grid's table style maps the name "ArrayList", which is
		/// the runtime type name of this list, so the column styles apply to it.
		/// </summary>
		private ArrayList Fragments = new ArrayList(3);
		/// <summary>
		/// One display row of the fragment grid, holding preformatted strings. The column styles
		/// map to these property names.
		/// </summary>
		public class Fragment
		{
			#region fields
			private string _Number;
			private string _Hfull;
			private string _H;
			private string _RL;
			private string _Z;
			private string _Q;
			private string _V;
			#endregion fields
			#region properties
			public string Number { get { return _Number; } set { _Number = value; } }
			public string Hfull { get { return _Hfull; } set { _Hfull = value; } }
			public string H { get { return _H; } set { _H = value; } }
			public string RL { get { return _RL; } set { _RL = value; } }
			public string Z { get { return _Z; } set { _Z = value; } }
			public string Q { get { return _Q; } set { _Q = value; } }
			public string V { get { return _V; } set { _V = value; } }
			#endregion properties
			#region constructor
			public Fragment(	string _Number,
								string _Q
					)
			{
				this.Number = _Number;
				this.Q = _Q;
			}
			public Fragment()
			{ }
			/// <summary>
			/// Uses reflection to set every public property to null. All seven properties are
			/// strings, so a cleared row shows empty cells.
			/// </summary>
			public void Clear()
			{
				System.Reflection.PropertyInfo[] pInfo = this.GetType().GetProperties();
				foreach (System.Reflection.PropertyInfo p in pInfo)
				{
					p.SetValue(this, null, null);
				}
			}
			#endregion constructor
		}


//variables----------------------------------------------------------------------------------------------------
		private bool CtrlCaptured = false;
		/// <summary>
		/// Modifier state set by `ElPar_KeyDown` and cleared by `ElPar_KeyUp` and
		/// `ElPar_MouseLeave`. `CtrlCaptured` is what `bt_AddChg_Dirs_Click` reads to take the
		/// length from outside.
		/// </summary>
		private bool ShiftCaptured = false;
		private bool AltCaptured = false;
		private bool MiddleButtonCaptured = false;

		/// <summary>
		/// Public handlers that the constructor assigns and `Subscribe` attaches to this control's
		/// `KeyDown` and `KeyUp`.
		/// </summary>
		public KeyEventHandler dgKeyDownListener;
		public KeyEventHandler dgKeyUpListener;
		/// <summary>
		/// Keeps the delegate that was added to `uc_Directions1.ButtonsCommand`, so the same
		/// instance is the one subscribed.
		/// </summary>
		private EventHandler directionsCommand;
		private IContainer components;
		/// <summary>
		/// Currency managers returned by the `materialsHolder` bindings. A change of position in
		/// `cMMaterial` triggers a rebind of the D and B lists, and `cMH` is rebound whenever B
		/// changes.
		/// </summary>
		private System.Windows.Forms.CurrencyManager cMMaterial;
		private System.Windows.Forms.CurrencyManager cMD;
		private System.Windows.Forms.CurrencyManager cMB;
		private System.Windows.Forms.CurrencyManager cMH;

		private Label lb_Selected;
		private Label lb_AddChg;
		private SomeNumeric num_Length;
		private uc_Directions uc_Directions1;
		private Panel pl_BxH;
		private ToolTip toolTip1;
		private ComboBox cb_Material;
		private SomeNumeric num_ConventionLength;
        private TwoTextButton btRedKnot;
        private TwoTextButton btBlackKnot;
		private SomeNumeric num_R;
		private NumericList numList_B;
		private NumericList numList_H;
		private NumericList numList_D;
		private SomeNumeric num_Q;
		protected bool cutOutChanged = false;
		/// <summary>
		/// True only for the duration of `CurrentChanged`. It makes `OnDgBObjectChg` report every
		/// change as not to be written.
		/// </summary>
		protected bool isCurrentTuned = false;
		protected int IdleCount = 0;
		private Panel panel1;
		private Label lb_isAffectNumber;
		private DataGrid dGfragment;
		private DataGridTableStyle dataGridTableStyle1;
		private DataGridTextBoxColumn dataGridTextBoxColumn1;
		private DataGridTextBoxColumn dataGridTextBoxColumn2;
		private DataGridTextBoxColumn dataGridTextBoxColumn3;
		private DataGridTextBoxColumn dataGridTextBoxColumn4;
		private DataGridTextBoxColumn dataGridTextBoxColumn5;
		private DataGridTextBoxColumn dataGridTextBoxColumn7;
		private ContextMenu contextMenu1;
		private MenuItem miMultiply;
		private MenuItem miDivide;
		private ContextMenu contextMenu2;
		private TableLayoutPanel tableLayoutPanel1;
		private Label label1;
		private Label label2;
		private Label lbZRed;
		private Label lbRL;
		private Label lb_Material;
		private Label lbZBlack;
		private Label lbVRed;
		private Label lbV;
		private Label lbVBlack;
		private DataGridTextBoxColumn dataGridTextBoxColumn8;

//MODEL------------------------------------------------------------------------------------------------------

//CONSTRUCTORS
		public ElementParam()
		{
			// In designer mode the constructor returns right after layout, so no binder, knot
			// table, message filter or model access is set up.
			InitializeComponent();
			if (!CommonUse.MyConfig.RunTime) { return; }
			
			// The `SvoyBinder` in `Tag` is required by `Subscribe` and `beforeIdle`, which cast
			// `Tag` to it.
			Tag = new SvoyBinder();
			lb_Selected.Text = lb_Selected.Text + "1";
			directionsCommand = bt_AddChg_Dirs_Click;
			uc_Directions1.ButtonsCommand += directionsCommand;
			// Stays hidden until `SVentChanged` finds a model.
			Visible = false;
			UpdateDirBind();
			SetStyle(ControlStyles.ResizeRedraw, true);
			// Only columns 0 and 4 get a button and a color. The indexer setter relabels buttons
			// only for those columns.
			_Knots.SetValue(btRedKnot, 1, 0);
			_Knots.SetValue(System.Drawing.Color.Red, 2, 0);
			_Knots.SetValue(btBlackKnot, 1, 4);
			_Knots.SetValue(System.Drawing.Color.Black, 2, 4);
			// Three empty rows are created up front, so `CurrentTuned` can write rows 0 to 2 by
			// index.
			Fragments.Add(new Fragment());
			Fragments.Add(new Fragment());
			Fragments.Add(new Fragment());
			dGfragment.DataSource = Fragments;
			// A left press on the H label builds the cross-section menu, and a right press then
			// shows that menu through `ContextMenu`. Any press on the B label resubmits the
			// segment's own cross-section.
			numList_H.lbLeft.MouseDown += new MouseEventHandler(lbLeftH_Click);
			numList_H.lbLeft.ContextMenu = contextMenu2;
			numList_B.lbLeft.MouseDown += new MouseEventHandler(lbLeftB_Click);
			dgKeyDownListener = ElPar_KeyDown;
			dgKeyUpListener = ElPar_KeyUp;
			MouseLeave += ElPar_MouseLeave;
			// Makes `PreFilterMessage` see every message of the application. `Dispose` removes the
			// filter again.
			Application.AddMessageFilter(this);
		}

		/// <summary>
		/// The menu was filled in `SubCutOutList` order by `lbLeftH_Click`, so the clicked item's
		/// index selects the matching cross-section, which is then applied to the model.
		/// </summary>
		private void subCutOutItem_Click(object sender, EventArgs e)
		{
			MenuItem oMenu = sender as MenuItem;
			int i = contextMenu2.MenuItems.IndexOf(oMenu);
			object oCO = (CutOut)sVent.SubCutOutList[i];
			sVent.SetCutOut(ref oCO);
		}
		/// <summary>
		/// When column 2 holds a `Segment`, a copy of its current cross-section is built and
		/// submitted to `SetCutOut` unchanged.
		/// </summary>
		private void lbLeftB_Click(object sender, MouseEventArgs e)
		{
			Segment oSeg = this[2] as Segment;
			if (oSeg != null)
			{
				object oCO = new CutOut(oSeg.cutOut.H, oSeg.cutOut.B, oSeg.cutOut.D, oSeg.cutOut.isCircle);
				sVent.SetCutOut(ref oCO);
			}
		}
		/// <summary>
		/// The right button returns early, so the menu built by the last left press is the one that
		/// pops up. Each item shows the velocity and the size. For example, q = 3600 and Area = 0.5
		/// give 3600/(3600*0.5) = "2.0", and a round D of 200 then reads "2.0 / 200", while a
		/// rectangle reads "2.0 / BxH". With no segment the velocity part stays empty.
		/// </summary>
		private void lbLeftH_Click(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right) { return; }

			MenuItem mItem;
			string q = "";
			Segment oSeg = this[2] as Segment;
			contextMenu2.MenuItems.Clear();
			foreach (CutOut c in sVent.SubCutOutList)
			{
				if (oSeg != null)
				{
					q = (oSeg.q / (3600f * c.Area)).ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
				}
				mItem = new MenuItem(string.Format(CommonUse.MyConfig.numberFormatInfo, c.isCircle ? "{0} / {1}" : "{0} / {2}x{3}", q, c.D, c.B, c.H), subCutOutItem_Click);
				contextMenu2.MenuItems.Add(mItem);
			}
		}

		/// <summary>
		/// Выставление признака и надписи режима добавления
		/// </summary>
		private void UpdateDirBind()
		{
			// `isChg` stays false if the mode matches neither case. It is boxed because the event
			// takes an object.
			object isChg = false;
			switch (uc_Directions1.presentMode)
			{
				case PresentMode.Add:
					lb_AddChg.Text = "Добавить";
					isChg = false;
					break;
				case PresentMode.Chg:
					lb_AddChg.Text = "";
					isChg =true;
					break;
			}
			CtrlPresent.Instance.RaiseAddChgTypeChanged(isChg);	//поднимаем событие для отображения 

			// Repaints so that `OnPaintBackground` draws the frame that belongs to the new mode.
			Invalidate();
		}

		/// <summary>
		/// The model is static on `Chief` and can be null, which `SVentChanged` checks.
		/// </summary>
		private SVent sVent { get { return Chief.sVent; } }
		/// <summary>
		/// Drops both the knot chooser and the knot holder singletons, forcing a collection after
		/// each step, and then binds this control through `KnotChooser.Instance` again.
		/// </summary>
		public void ReloadKnotsBase()
		{
			KnotChooser.Instance = null;
			System.GC.Collect();
			KnotsHolder.Instance = null;
			System.GC.Collect();
			KnotChooser.Instance.Bind(this);
			System.GC.Collect();
		
		}
		#region протокол ONN


		/// <summary>
		/// Handlers are registered by event name and handler name strings. Call order matters here:
		/// `Tag` must already hold a `SvoyBinder`, `ParentForm` must exist, and the material list
		/// must be bound before the H list, because the H filter is built from the current material
		/// row and the current B row.
		/// </summary>
		public void Subscribe()
		{
			// получаем обработки для уведомлений о смене полей в графическом окне

			CtrlUser.Instance.AddSubscriber(this, "CurrentChanged", "currentChanged");
			CtrlUser.Instance.AddSubscriber(this, "SVentChanged", "sVentChanged");
			CtrlPresent.Instance.AddSubscriber(this, "CutOutTypeChanged", "cutOutTypeChanged");
			CtrlPresent.Instance.AddSubscriber(this, "FocusChanged", "focusChanged");

			KnotChooser.Instance.Bind(this);
			// `Dispose` detaches this handler again.
			Application.Idle += new EventHandler(beforeIdle);
			ParentForm.AddOwnedForm(KnotChooser.Instance.KnotChooserForm);
			#region длина участка и дополнительное сопротивление
			((SvoyBinder)Tag).BindControlToBObject(num_Length.NumericControl, "Text", this, "SegmentLength");
			// Each bound box reports edits through `num_TextChanged` and reports leaving through
			// `NumericControl_Leave`. The same pair is hooked for every numeric field below.
			num_Length.NumericControl.TextChanged+= num_TextChanged;
			num_Length.NumericControl.Leave +=NumericControl_Leave;
			// длина по умолчанию
			((SvoyBinder)Tag).BindControlToBObject(num_ConventionLength.NumericControl, "Text", this, "ConventionLength");
			num_ConventionLength.NumericControl.TextChanged+= num_TextChanged;
			num_ConventionLength.NumericControl.Leave +=NumericControl_Leave;
			// количество воздуха
			((SvoyBinder)Tag).BindControlToBObject(num_Q.NumericControl, "Text", this, "Q");
			num_Q.NumericControl.TextChanged+= num_TextChanged;
			num_Q.NumericControl.Leave +=NumericControl_Leave;
			// дополнительное сопротивление
			((SvoyBinder)Tag).BindControlToBObject(num_R.NumericControl, "Text", this, "R");
			num_R.NumericControl.TextChanged+= num_TextChanged;
			num_R.NumericControl.Leave +=NumericControl_Leave;
			#endregion длина участка и дополнительное сопротивление
			((SvoyBinder)Tag).BindControlToBObject(lb_isAffectNumber, "Text", this, "isAffectNumberS");
			#region Диаметры и стороны воздуховода для круглого/прямоугольного по типу
			// диаметр
			((SvoyBinder)Tag).BindControlToBObject(numList_D.NumericControl, "Text", this, "D");
			numList_D.NumericControl.TextChanged+= num_TextChanged;
			numList_D.NumericControl.Leave +=NumericControl_Leave;
			numList_D.comboBox.SelectionChangeCommitted += new EventHandler(DBH_SelectionChangeCommitted);
			// ширина воздуховода
			((SvoyBinder)Tag).BindControlToBObject(numList_B.NumericControl, "Text", this, "B");
			numList_B.NumericControl.TextChanged+= num_TextChanged;
			numList_B.NumericControl.Leave +=NumericControl_Leave;
			numList_B.comboBox.SelectionChangeCommitted += new EventHandler(DBH_SelectionChangeCommitted);
			// высота воздуховода
			((SvoyBinder)Tag).BindControlToBObject(numList_H.NumericControl, "Text", this, "H");
			numList_H.NumericControl.TextChanged+= num_TextChanged;
			numList_H.NumericControl.Leave +=NumericControl_Leave;
			numList_H.comboBox.SelectionChangeCommitted += new EventHandler(DBH_SelectionChangeCommitted);
			#endregion Диаметры и стороны воздуховода для круглого/прямоугольного по типу
			#region материал
			cb_Material.SelectionChangeCommitted += new EventHandler(Material_SelectionChangeCommitted);
			cb_Material.Leave +=NumericControl_Leave;
			cMMaterial = materialsHolder.BindMaterialList(this, cb_Material);
			cMMaterial.PositionChanged +=CMaterial_PositionChanged;
			#endregion материал
			cMD = materialsHolder.BindDList(this, numList_D.comboBox);
			cMB = materialsHolder.BindBList(this, numList_B.comboBox);
			// Filters the H list by the currently selected width; for example, B = 300 gives the
			// filter "B=300".
			cMH = materialsHolder.ReBindHList(this, numList_H.comboBox, ((DataView)cMMaterial.List)[cMMaterial.Position], "B="+((DataView)cMB.List)[cMB.Position]["B"].ToString());
			// Starts with the material whose id is 0 selected. If no row has that id, the position
			// stays where it is.
			ChooseInCombobox(cMMaterial, "MaterialID", 0);
			KeyDown += dgKeyDownListener;
			KeyUp += dgKeyUpListener;
		}

		/// <summary>
		/// Only the seven numeric text boxes listed here are remembered for `FocusChanged`.
		/// `cb_Material` is hooked to this handler too, but it never matches, so it is ignored.
		/// </summary>
		private void NumericControl_Leave(object sender, EventArgs e)
		{
			if (sender == num_Length.NumericControl || sender == num_Q.NumericControl
															|| sender == num_R.NumericControl
															|| sender == num_ConventionLength.NumericControl
															|| sender == numList_D.NumericControl
															|| sender == numList_B.NumericControl
															|| sender == numList_H.NumericControl)
				lastFocus = sender as Control;
		}
		/// <summary>
		/// Only `Int32` values are handled; a value of any other type leaves the position
		/// unchanged. The scan does not stop at a match, so the last matching row wins.
		/// </summary>
		private void ChooseInCombobox(System.Windows.Forms.CurrencyManager cm, string field, object value)
		{
			DataView oView = (DataView)cm.List;
			for (int i = 0; i < oView.Count; i++)
			{
				switch (value.GetType().FullName)
				{
					case "System.Int32":
						if (Convert.ToInt32(oView[i][field]) == Convert.ToInt32(value))
						{
							cm.Position = i;
						}
						break;
				}
			}
		}
		/// <summary>
		/// A new material brings its own D and B size lists. The H list is rebound only when a B
		/// selection is committed.
		/// </summary>
		private void CMaterial_PositionChanged(object sender, EventArgs e)
		{
			cMD = materialsHolder.BindDList(this, numList_D.comboBox);
			cMB = materialsHolder.BindBList(this, numList_B.comboBox);
		}
		/// <summary>
		/// Only a selection committed by the user reaches this handler. It passes the row's
		/// `MaterialID` to the model by reference.
		/// </summary>
		private void Material_SelectionChangeCommitted(object sender, EventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			if (cb == null) { return; }
			object materialID = ((DataRowView)cb.SelectedItem)["MaterialID"];
			sVent.SetMaterialID(ref materialID);
		}
		/// <summary>
		/// `DoEvents` lets the combos update `SelectedItem` before they are read. A combo with no
		/// selection contributes 0. The cells are unboxed as `uint`, so the columns must hold
		/// `UInt32`. When B changed, the H list is refiltered first, so H is read from the new
		/// list. The current shape is kept.
		/// </summary>
		private void DBH_SelectionChangeCommitted(object sender, EventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			if (cb == null) { return; }
			Application.DoEvents();
			uint d = 0, b = 0, h = 0;
			if (((DataRowView)numList_D.comboBox.SelectedItem) != null)
			{
				d = (uint)((DataRowView)numList_D.comboBox.SelectedItem)["D"];
			}
			if (((DataRowView)numList_B.comboBox.SelectedItem) != null)
			{
				b = (uint)((DataRowView)numList_B.comboBox.SelectedItem)["B"];
			}
			if (ReferenceEquals(sender,numList_B.comboBox))
			{
                cMH = materialsHolder.ReBindHList(this, numList_H.comboBox,cb_Material.SelectedItem, "B="+ b.ToString());
			}
			if (((DataRowView)numList_H.comboBox.SelectedItem) != null)
			{
				h = (uint)((DataRowView)numList_H.comboBox.SelectedItem)["H"];
			}
			CutOut oCutOut;
			if (currentCutOut.isCircle)
				oCutOut = new CutOut(b, h, d, true);
			else
				oCutOut = new CutOut(b, h, d, false);
			object oCO = oCutOut;
			sVent.SetCutOut(ref oCO);
		}

		/// <summary>
		/// Runs the container validation for the active control, so its pending validation events
		/// are raised.
		/// </summary>
		public void ValidateData()
		{
			this.Validate();
		}
				
		/// <summary>
		/// Does nothing and returns false while the knot chooser form has focus. Otherwise it asks
		/// the model for the opposite of the currently displayed flag.
		/// </summary>
		public bool AffectNumber()
		{
			if (KnotChooser.Instance.KnotChooserForm.Focused)
				return false;
			sVent.ChangeIsAffectNumber(!isAffectNumber);
			return true;
		}

		public void CurrentTuned(Segment oSegment, int i)
		{
			// Only the current element (index 0) fills the panel; every index also fills its
			// fragment row.
			if (i == 0)
			{
				// The setters below run while `isCurrentTuned` is true, so they update the texts
				// without writing back to the model.
				this.isAffectNumber = oSegment.pathP.forthMK.isAffectNumber;

				lbRL.Text = oSegment.RL.ToString("0.0", CommonUse.MyConfig.numberFormatInfo);

				//Vфакт
				lbV.Text = oSegment.Vfact.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);

				// высота черного узла
				if (oSegment.Z4 != 0)
				{
					// A nonzero Z4 on the segment is shown; a value of 0 falls back to the black
					// knot's own Z text.
					lbZBlack.Text = oSegment.Z4.ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
				}
				else
				{
					lbZBlack.Text = ((Knot)(this[4])).Z();
				}
				// A zero velocity at the knot is shown as an empty cell.
				float vel = ((Knot)(this[4])).Vz;
				lbVBlack.Text = (vel == 0) ? "" : vel.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);


				// высота красного узла
				if (oSegment.Z0 != 0)
				{
					lbZRed.Text = oSegment.Z0.ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
				}
				else
				{
					lbZRed.Text = ((Knot)(this[0])).Z();
				}
				vel = ((Knot)(this[0])).Vz;
				lbVRed.Text = (vel == 0) ? "" : vel.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);
				SegmentLength = oSegment.length.ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
				Q = oSegment.q.ToString("0", CommonUse.MyConfig.numberFormatInfo);
				R = oSegment.r.ToString("0", CommonUse.MyConfig.numberFormatInfo);
				// A zero length labels the element "Проем", and any other length labels it
				// "Участок". The number is shown as number.subNumber, for example "12.3".
				lb_Selected.Text = string.Format(((oSegment.length == 0) ? "Проем" : "Участок") + " №\n{0}.{1}", oSegment.number, oSegment.subNumber());
				MaterialID = oSegment.materialID;
				// This setter updates the knot chooser filter and raises the cut-out type event
				// before D, B and H are set.
				currentCutOut = oSegment.cutOut;

				// параметры воздуховода
				D = currentCutOut.D.ToString();
				B = currentCutOut.B.ToString();
				H = currentCutOut.H.ToString();

			}
			((Fragment)Fragments[i]).Number = string.Format("{0}.{1}", oSegment.number, oSegment.subNumber());
			((Fragment)Fragments[i]).Hfull = Convert.ToSingle(oSegment.Pfull).ToString("0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[i]).H = Convert.ToSingle(oSegment.P).ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[i]).RL = oSegment.RL.ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[i]).Z = Convert.ToSingle(oSegment.Z).ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[i]).Q = oSegment.q.ToString("0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[i]).V = (oSegment.Vfact).ToString("0.00", CommonUse.MyConfig.numberFormatInfo);
		}

		/// <summary>
		/// A ventilator always goes to row 0 and has no red knot, length or R. Unlike a segment, a
		/// zero black-knot velocity is shown as "0.00".
		/// </summary>
		public void CurrentTuned(Ventilator oVentilator)
		{
			lb_Selected.Text = "Вентилятор";
			// высота начального узла
			if (oVentilator.Z4 != 0)
			{
				lbZBlack.Text = oVentilator.Z4.ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
			}
			else
			{
				lbZBlack.Text = ((Knot)(this[4])).Z();
			}
			lbVBlack.Text = ((Knot)(this[4])).Vz.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);
			lbRL.Text = oVentilator.RL.ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
			//Vфакт
			lbV.Text = oVentilator.Vfact.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);
			// параметры воздуховода
			currentCutOut = oVentilator.cutOut;
			D = currentCutOut.D.ToString();
			B = currentCutOut.B.ToString();
			H = currentCutOut.H.ToString();
			Q = oVentilator.q.ToString("0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[0]).Number = string.Format("{0}.{1}", oVentilator.number, oVentilator.subNumber());
			((Fragment)Fragments[0]).Hfull = Convert.ToSingle(oVentilator.Pfull).ToString("0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[0]).H = Convert.ToSingle(oVentilator.P).ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[0]).RL = oVentilator.RL.ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[0]).Z = Convert.ToSingle(oVentilator.Z).ToString("0.0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[0]).Q = oVentilator.q.ToString("0", CommonUse.MyConfig.numberFormatInfo);
			((Fragment)Fragments[0]).V = oVentilator.Vfact.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);
		}
#endregion протокол ONN


//CONTROLER--------------------------------------------------------------------------------------------------

		private bool focusFlag;
		private Control lastModified = null;
		private Control lastFocus = null;
		/// <summary>
		/// Objects that are not `TwoBindPointElement` are ignored.
		/// </summary>
		public void CurrentChanged(object o)
		{
			if (!(o is TwoBindPointElement)) { return; }
			isCurrentTuned = true;
			TwoBindPointElement oCurrent = o as TwoBindPointElement;
			Array group;
			oCurrent.GetGroup(out group);
			//тестируем узлы
			for (int i = group.GetLowerBound(0); i <= group.GetUpperBound(0); i++)
			{
				// Null entries of the group leave the earlier value in that column.
				if (group.GetValue(i) != null) this[i] = group.GetValue(i);
			}
			switch (o.GetType().FullName)
			{
				case "ZENNEFEN.Segment":
					num_Length.Visible = true;
					num_R.Visible = true;
					btRedKnot.Visible = true;
					lbZRed.Visible = true;
					lbVRed.Visible = true;
					cb_Material.Visible = true;
					lb_Material.Visible = cb_Material.Visible;
					num_Q.Enabled = true;
					break;
				case "ZENNEFEN.Ventilator":
					btRedKnot.Visible = false;
					lbZRed.Visible = false;
					lbVRed.Visible = false;
					num_Length.Visible = false;
					num_R.Visible = false;
					num_Q.Enabled = false;
					cb_Material.Visible = false;
					lb_Material.Visible = cb_Material.Visible;
					// A ventilator has no red side, so knot columns 0 and 1 are cleared.
					this[0] = null;
					this[1] = null;
					break;
				default:
					// Any element type other than these two throws.
					throw new Exception("Ссылка на неизвестный элемент");
			}
			// Switches between the D field and the B×H panel using `currentCutOut`.
			CutOutTypeChanged(null);
			TwoBindPointElement[] neighbours;
			oCurrent.GetForthNeighbourhood(out neighbours);
			TwoBindPointElement[] elements;
			elements = new TwoBindPointElement[neighbours.Length + 1];
			neighbours.CopyTo(elements, 1);
			// The current element takes slot 0 and its forward neighbours follow it, matching the
			// order of the fragment rows.
			elements[0] = oCurrent;
			for (int i = 0; i < Fragments.Count; i++)
			{
				((Fragment)Fragments[i]).Clear();
			}
			for (int i = elements.GetLowerBound(0); i <= elements.GetUpperBound(0); i++)
			{
				switch (elements[i].GetType().FullName)
				{
					case "ZENNEFEN.Segment":
						CurrentTuned((Segment)elements[i], i);
						break;
					case "ZENNEFEN.Ventilator":
						CurrentTuned((Ventilator)elements[i]);
						break;
				}
			}
			// The grid does not observe `Fragment` objects, so it has to be refreshed after they
			// change.
			dGfragment.Refresh();
			if (KnotChooser.Instance.KnotChooserForm.Visible)
			{
				KnotChooser.Instance.UpdateKnotChooser();
			}
			// Reset only at the end of the method, so every setter call made above was kept out of
			// the model.
			isCurrentTuned = false;
		}

		/// <summary>
		/// Refreshes the default length text from the static value and shows the panel when a model
		/// exists; without a model the panel is hidden.
		/// </summary>
		public void SVentChanged()
		{
			if (sVent != null)
			{
				ConventionLength = SVent.conventionLength.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);
				Visible = true;
			}
			else
			{
				Visible = false;
			}
		}

		/// <summary>
		/// очистка использованных ресурсов.
		/// </summary>
		/// <param name="disposing">истина, если управляемый ресурс должен быть удален, иначе ложь.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				// Фильтр сообщений (конструктор) и обработчик простоя (Subscribe) иначе держат панель.
				Application.RemoveMessageFilter(this);
				Application.Idle -= new EventHandler(beforeIdle);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Обязательный метод для поддержки конструктора – не изменяйте 
		/// содержимое данного метода при помощи редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.lb_Selected = new System.Windows.Forms.Label();
            this.lb_AddChg = new System.Windows.Forms.Label();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.miMultiply = new System.Windows.Forms.MenuItem();
            this.miDivide = new System.Windows.Forms.MenuItem();
            this.pl_BxH = new System.Windows.Forms.Panel();
            this.numList_H = new PRESENTATION.NumericList();
            this.numList_B = new PRESENTATION.NumericList();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cb_Material = new System.Windows.Forms.ComboBox();
            this.num_ConventionLength = new PRESENTATION.SomeNumeric();
            this.num_Q = new PRESENTATION.SomeNumeric();
            this.num_R = new PRESENTATION.SomeNumeric();
            this.num_Length = new PRESENTATION.SomeNumeric();
            this.numList_D = new PRESENTATION.NumericList();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lb_isAffectNumber = new System.Windows.Forms.Label();
            this.dGfragment = new System.Windows.Forms.DataGrid();
            this.dataGridTableStyle1 = new System.Windows.Forms.DataGridTableStyle();
            this.dataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn7 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn3 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn4 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn8 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridTextBoxColumn5 = new System.Windows.Forms.DataGridTextBoxColumn();
            this.contextMenu2 = new System.Windows.Forms.ContextMenu();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lbZRed = new System.Windows.Forms.Label();
            this.lbRL = new System.Windows.Forms.Label();
            this.lbZBlack = new System.Windows.Forms.Label();
            this.lbVRed = new System.Windows.Forms.Label();
            this.lbV = new System.Windows.Forms.Label();
            this.lbVBlack = new System.Windows.Forms.Label();
            this.lb_Material = new System.Windows.Forms.Label();
            this.btBlackKnot = new PRESENTATION.TwoTextButton();
            this.btRedKnot = new PRESENTATION.TwoTextButton();
            this.uc_Directions1 = new PRESENTATION.uc_Directions();
            this.pl_BxH.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dGfragment)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lb_Selected
            // 
            this.lb_Selected.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lb_Selected.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_Selected.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lb_Selected.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lb_Selected.Location = new System.Drawing.Point(0, 0);
            this.lb_Selected.Margin = new System.Windows.Forms.Padding(2);
            this.lb_Selected.Name = "lb_Selected";
            this.lb_Selected.Size = new System.Drawing.Size(72, 32);
            this.lb_Selected.TabIndex = 2;
            this.lb_Selected.Text = "№";
            this.lb_Selected.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_Selected.Click += new System.EventHandler(this.mn_ChgMode_AddChg_Dirs_Click);
            // 
            // lb_AddChg
            // 
            this.lb_AddChg.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lb_AddChg.AutoSize = true;
            this.lb_AddChg.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lb_AddChg.Location = new System.Drawing.Point(122, 78);
            this.lb_AddChg.Name = "lb_AddChg";
            this.lb_AddChg.Size = new System.Drawing.Size(57, 13);
            this.lb_AddChg.TabIndex = 6;
            this.lb_AddChg.Text = "Добавить";
            this.lb_AddChg.Click += new System.EventHandler(this.mn_ChgMode_AddChg_Dirs_Click);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miMultiply,
            this.miDivide});
            // 
            // miMultiply
            // 
            this.miMultiply.Index = 0;
            this.miMultiply.Text = "Умножить";
            this.miMultiply.Click += new System.EventHandler(this.miMultiply_Click);
            // 
            // miDivide
            // 
            this.miDivide.Index = 1;
            this.miDivide.Text = "Разделить";
            this.miDivide.Click += new System.EventHandler(this.miDivide_Click);
            // 
            // pl_BxH
            // 
            this.pl_BxH.Controls.Add(this.numList_H);
            this.pl_BxH.Controls.Add(this.numList_B);
            this.pl_BxH.Location = new System.Drawing.Point(16, 159);
            this.pl_BxH.Name = "pl_BxH";
            this.pl_BxH.Size = new System.Drawing.Size(93, 55);
            this.pl_BxH.TabIndex = 15;
            this.pl_BxH.Visible = false;
            // 
            // numList_H
            // 
            this.numList_H.description = "Высота воздуховода (целое число)";
            this.numList_H.lbLeftText = "H[мм]";
            this.numList_H.lbTopText = "";
            this.numList_H.Location = new System.Drawing.Point(6, 27);
            this.numList_H.Name = "numList_H";
            this.numList_H.NumericControlText = "";
            this.numList_H.numericType = PRESENTATION.NumericType.NumericUint;
            this.numList_H.OutputFormat = null;
            this.numList_H.Size = new System.Drawing.Size(87, 21);
            this.numList_H.TabIndex = 12;
            this.toolTip1.SetToolTip(this.numList_H, "Высота воздуховода");
            // 
            // numList_B
            // 
            this.numList_B.description = "Ширина воздуховода (целое число)";
            this.numList_B.lbLeftText = "В[мм]";
            this.numList_B.lbTopText = "";
            this.numList_B.Location = new System.Drawing.Point(7, 3);
            this.numList_B.Name = "numList_B";
            this.numList_B.NumericControlText = "";
            this.numList_B.numericType = PRESENTATION.NumericType.NumericUint;
            this.numList_B.OutputFormat = null;
            this.numList_B.Size = new System.Drawing.Size(86, 21);
            this.numList_B.TabIndex = 12;
            this.toolTip1.SetToolTip(this.numList_B, "Ширина воздуховода");
            this.numList_B.TextChanged += new System.EventHandler(this.numList_B_TextChanged);
            // 
            // cb_Material
            // 
            this.cb_Material.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cb_Material.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // ItemHeight не задается: Mono с заданной высотой рисует строки списка без текста.
            this.cb_Material.Items.AddRange(new object[] {
            "Сталь",
            "Кирпич",
            "Винипласт",
            "Пено/глина",
            "Шлако/гипс",
            "Асбоцемент"});
            this.cb_Material.Location = new System.Drawing.Point(64, 234);
            this.cb_Material.Name = "cb_Material";
            this.cb_Material.Size = new System.Drawing.Size(226, 21);
            this.cb_Material.TabIndex = 13;
            this.toolTip1.SetToolTip(this.cb_Material, "Материал");
            // 
            // num_ConventionLength
            // 
            this.num_ConventionLength.BackColor = System.Drawing.SystemColors.Window;
            this.num_ConventionLength.description = "Длина добавляемого участка [м] (дробное число)";
            this.num_ConventionLength.lbLeftText = "";
            this.num_ConventionLength.lbTopText = "L[м]";
            this.num_ConventionLength.Location = new System.Drawing.Point(182, 130);
            this.num_ConventionLength.Name = "num_ConventionLength";
            this.num_ConventionLength.NumericControlText = "";
            this.num_ConventionLength.numericType = PRESENTATION.NumericType.FloatOrVoid;
            this.num_ConventionLength.OutputFormat = "0.0";
            this.num_ConventionLength.Size = new System.Drawing.Size(53, 43);
            this.num_ConventionLength.TabIndex = 7;
            this.toolTip1.SetToolTip(this.num_ConventionLength, "Длина добавляемого участка");
            // 
            // num_Q
            // 
            this.num_Q.BackColor = System.Drawing.SystemColors.Control;
            this.num_Q.description = "Количество воздуха (дробное число)";
            this.num_Q.lbLeftText = "Q [м3/ч]";
            this.num_Q.lbTopText = "";
            this.num_Q.Location = new System.Drawing.Point(10, 109);
            this.num_Q.Name = "num_Q";
            this.num_Q.NumericControlText = "";
            this.num_Q.numericType = PRESENTATION.NumericType.FloatOrVoid;
            this.num_Q.OutputFormat = "0";
            this.num_Q.Size = new System.Drawing.Size(99, 20);
            this.num_Q.TabIndex = 11;
            this.toolTip1.SetToolTip(this.num_Q, "Суммарный расход воздуха на данном участке");
            // 
            // num_R
            // 
            this.num_R.BackColor = System.Drawing.SystemColors.Control;
            this.num_R.ContextMenu = this.contextMenu1;
            this.num_R.description = "Добавочная нагрузка на участок (дробное число)";
            this.num_R.lbLeftText = "R [Па] ";
            this.num_R.lbTopText = "";
            this.num_R.Location = new System.Drawing.Point(17, 135);
            this.num_R.Name = "num_R";
            this.num_R.NumericControlText = "";
            this.num_R.numericType = PRESENTATION.NumericType.FloatOrVoid;
            this.num_R.OutputFormat = "0";
            this.num_R.Size = new System.Drawing.Size(92, 20);
            this.num_R.TabIndex = 11;
            this.toolTip1.SetToolTip(this.num_R, "Дополнительное сопротивление на участке");
            this.num_R.Click += new System.EventHandler(this.num_R_Click);
            // 
            // num_Length
            // 
            this.num_Length.BackColor = System.Drawing.SystemColors.Control;
            this.num_Length.description = "Длина выбранного участка [м] (дробное число)";
            this.num_Length.lbLeftText = "L [м]";
            this.num_Length.lbTopText = "";
            this.num_Length.Location = new System.Drawing.Point(29, 82);
            this.num_Length.Name = "num_Length";
            this.num_Length.NumericControlText = "";
            this.num_Length.numericType = PRESENTATION.NumericType.FloatOrVoid;
            this.num_Length.OutputFormat = "0.0";
            this.num_Length.Size = new System.Drawing.Size(80, 20);
            this.num_Length.TabIndex = 7;
            this.toolTip1.SetToolTip(this.num_Length, "Длина текущего участка");
            // 
            // numList_D
            // 
            this.numList_D.description = "Диаметр воздуховода (целое число)";
            this.numList_D.lbLeftText = "D[мм]";
            this.numList_D.lbTopText = "";
            this.numList_D.Location = new System.Drawing.Point(21, 174);
            this.numList_D.Name = "numList_D";
            this.numList_D.NumericControlText = "";
            this.numList_D.numericType = PRESENTATION.NumericType.NumericUint;
            this.numList_D.OutputFormat = null;
            this.numList_D.Size = new System.Drawing.Size(88, 21);
            this.numList_D.TabIndex = 12;
            this.toolTip1.SetToolTip(this.numList_D, "Диаметр воздуховода");
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.lb_Selected);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(107, 1);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(72, 32);
            this.panel1.TabIndex = 16;
            // 
            // lb_isAffectNumber
            // 
            this.lb_isAffectNumber.BackColor = System.Drawing.SystemColors.ControlLight;
            this.lb_isAffectNumber.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lb_isAffectNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lb_isAffectNumber.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lb_isAffectNumber.Location = new System.Drawing.Point(4, 1);
            this.lb_isAffectNumber.Name = "lb_isAffectNumber";
            this.lb_isAffectNumber.Size = new System.Drawing.Size(14, 32);
            this.lb_isAffectNumber.TabIndex = 17;
            this.lb_isAffectNumber.Text = "*";
            this.lb_isAffectNumber.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dGfragment
            // 
            this.dGfragment.CaptionText = "Данные по фрагменту";
            this.dGfragment.CaptionVisible = false;
            this.dGfragment.DataMember = "";
            this.dGfragment.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dGfragment.Location = new System.Drawing.Point(0, 259);
            this.dGfragment.Name = "dGfragment";
            this.dGfragment.PreferredColumnWidth = 25;
            this.dGfragment.Size = new System.Drawing.Size(296, 74);
            this.dGfragment.TabIndex = 20;
            this.dGfragment.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.dataGridTableStyle1});
            // 
            // dataGridTableStyle1
            // 
            this.dataGridTableStyle1.DataGrid = this.dGfragment;
            this.dataGridTableStyle1.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.dataGridTextBoxColumn1,
            this.dataGridTextBoxColumn2,
            this.dataGridTextBoxColumn7,
            this.dataGridTextBoxColumn3,
            this.dataGridTextBoxColumn4,
            this.dataGridTextBoxColumn8,
            this.dataGridTextBoxColumn5});
            this.dataGridTableStyle1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dataGridTableStyle1.MappingName = "ArrayList";
            this.dataGridTableStyle1.PreferredColumnWidth = 25;
            this.dataGridTableStyle1.ReadOnly = true;
            this.dataGridTableStyle1.RowHeadersVisible = false;
            // 
            // dataGridTextBoxColumn1
            // 
            this.dataGridTextBoxColumn1.Format = "";
            this.dataGridTextBoxColumn1.FormatInfo = null;
            this.dataGridTextBoxColumn1.HeaderText = "№";
            this.dataGridTextBoxColumn1.MappingName = "Number";
            this.dataGridTextBoxColumn1.Width = 31;
            // 
            // dataGridTextBoxColumn2
            // 
            this.dataGridTextBoxColumn2.Format = "";
            this.dataGridTextBoxColumn2.FormatInfo = null;
            this.dataGridTextBoxColumn2.HeaderText = "Hп[Па]";
            this.dataGridTextBoxColumn2.MappingName = "Hfull";
            this.dataGridTextBoxColumn2.Width = 50;
            // 
            // dataGridTextBoxColumn7
            // 
            this.dataGridTextBoxColumn7.Format = "";
            this.dataGridTextBoxColumn7.FormatInfo = null;
            this.dataGridTextBoxColumn7.HeaderText = "H";
            this.dataGridTextBoxColumn7.MappingName = "H";
            this.dataGridTextBoxColumn7.Width = 40;
            // 
            // dataGridTextBoxColumn3
            // 
            this.dataGridTextBoxColumn3.Format = "";
            this.dataGridTextBoxColumn3.FormatInfo = null;
            this.dataGridTextBoxColumn3.HeaderText = "RL";
            this.dataGridTextBoxColumn3.MappingName = "RL";
            this.dataGridTextBoxColumn3.Width = 40;
            // 
            // dataGridTextBoxColumn4
            // 
            this.dataGridTextBoxColumn4.Format = "";
            this.dataGridTextBoxColumn4.FormatInfo = null;
            this.dataGridTextBoxColumn4.HeaderText = "Z";
            this.dataGridTextBoxColumn4.MappingName = "Z";
            this.dataGridTextBoxColumn4.Width = 40;
            // 
            // dataGridTextBoxColumn8
            // 
            this.dataGridTextBoxColumn8.Format = "";
            this.dataGridTextBoxColumn8.FormatInfo = null;
            this.dataGridTextBoxColumn8.HeaderText = "Q";
            this.dataGridTextBoxColumn8.MappingName = "Q";
            this.dataGridTextBoxColumn8.Width = 55;
            this.dataGridTextBoxColumn8.WidthChanged += new System.EventHandler(this.AlignmentChanged_Click);
            // 
            // dataGridTextBoxColumn5
            // 
            this.dataGridTextBoxColumn5.Format = "";
            this.dataGridTextBoxColumn5.FormatInfo = null;
            this.dataGridTextBoxColumn5.HeaderText = "V";
            this.dataGridTextBoxColumn5.MappingName = "V";
            this.dataGridTextBoxColumn5.Width = 35;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 31.54046F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 27.12547F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 41.33406F));
            this.tableLayoutPanel1.Controls.Add(this.lb_isAffectNumber, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btBlackKnot, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.btRedKnot, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lbZRed, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbRL, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbZBlack, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbVRed, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lbV, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.lbVBlack, 3, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(292, 68);
            this.tableLayoutPanel1.TabIndex = 21;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(4, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(14, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "Н";
            this.label1.Click += new System.EventHandler(this.mn_ChgMode_AddChg_Dirs_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(4, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(14, 16);
            this.label2.TabIndex = 6;
            this.label2.Text = "V";
            this.label2.Click += new System.EventHandler(this.mn_ChgMode_AddChg_Dirs_Click);
            // 
            // lbZRed
            // 
            this.lbZRed.AutoSize = true;
            this.lbZRed.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbZRed.Location = new System.Drawing.Point(25, 34);
            this.lbZRed.Name = "lbZRed";
            this.lbZRed.Size = new System.Drawing.Size(78, 16);
            this.lbZRed.TabIndex = 17;
            this.lbZRed.Text = "ZRed";
            this.lbZRed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbRL
            // 
            this.lbRL.AutoSize = true;
            this.lbRL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbRL.Location = new System.Drawing.Point(110, 34);
            this.lbRL.Name = "lbRL";
            this.lbRL.Size = new System.Drawing.Size(66, 16);
            this.lbRL.TabIndex = 17;
            this.lbRL.Text = "RL";
            this.lbRL.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbZBlack
            // 
            this.lbZBlack.AutoSize = true;
            this.lbZBlack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbZBlack.Location = new System.Drawing.Point(180, 34);
            this.lbZBlack.Margin = new System.Windows.Forms.Padding(0);
            this.lbZBlack.Name = "lbZBlack";
            this.lbZBlack.Size = new System.Drawing.Size(111, 16);
            this.lbZBlack.TabIndex = 17;
            this.lbZBlack.Text = "ZBlack";
            this.lbZBlack.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbVRed
            // 
            this.lbVRed.AutoSize = true;
            this.lbVRed.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbVRed.Location = new System.Drawing.Point(25, 51);
            this.lbVRed.Name = "lbVRed";
            this.lbVRed.Size = new System.Drawing.Size(78, 16);
            this.lbVRed.TabIndex = 17;
            this.lbVRed.Text = "VRed";
            this.lbVRed.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbV
            // 
            this.lbV.AutoSize = true;
            this.lbV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbV.Location = new System.Drawing.Point(110, 51);
            this.lbV.Name = "lbV";
            this.lbV.Size = new System.Drawing.Size(66, 16);
            this.lbV.TabIndex = 17;
            this.lbV.Text = "V";
            this.lbV.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lbVBlack
            // 
            this.lbVBlack.AutoSize = true;
            this.lbVBlack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbVBlack.Location = new System.Drawing.Point(183, 51);
            this.lbVBlack.Name = "lbVBlack";
            this.lbVBlack.Size = new System.Drawing.Size(105, 16);
            this.lbVBlack.TabIndex = 17;
            this.lbVBlack.Text = "VBlack";
            this.lbVBlack.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lb_Material
            // 
            this.lb_Material.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lb_Material.AutoSize = true;
            this.lb_Material.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lb_Material.Location = new System.Drawing.Point(4, 237);
            this.lb_Material.Name = "lb_Material";
            this.lb_Material.Size = new System.Drawing.Size(57, 13);
            this.lb_Material.TabIndex = 6;
            this.lb_Material.Text = "Материал";
            this.lb_Material.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lb_Material.Click += new System.EventHandler(this.mn_ChgMode_AddChg_Dirs_Click);
            // 
            // btBlackKnot
            // 
            this.btBlackKnot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btBlackKnot.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.btBlackKnot.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btBlackKnot.Location = new System.Drawing.Point(183, 4);
            this.btBlackKnot.Name = "btBlackKnot";
            this.btBlackKnot.Size = new System.Drawing.Size(105, 26);
            this.btBlackKnot.TabIndex = 10;
            this.btBlackKnot.text1 = null;
            this.btBlackKnot.text2 = null;
            this.btBlackKnot.Click += new System.EventHandler(this.btBlackKnot_Click);
            // 
            // btRedKnot
            // 
            this.btRedKnot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btRedKnot.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold);
            this.btRedKnot.ForeColor = System.Drawing.Color.Red;
            this.btRedKnot.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btRedKnot.Location = new System.Drawing.Point(25, 4);
            this.btRedKnot.Name = "btRedKnot";
            this.btRedKnot.Size = new System.Drawing.Size(78, 26);
            this.btRedKnot.TabIndex = 10;
            this.btRedKnot.Text = "t1t2";
            this.btRedKnot.text1 = "t1";
            this.btRedKnot.text2 = "t2";
            this.btRedKnot.Click += new System.EventHandler(this.btRedKnot_Click);
            // 
            // uc_Directions1
            // 
            this.uc_Directions1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.uc_Directions1.Location = new System.Drawing.Point(123, 80);
            this.uc_Directions1.Name = "uc_Directions1";
            this.uc_Directions1.Size = new System.Drawing.Size(168, 128);
            this.uc_Directions1.TabIndex = 8;
            this.uc_Directions1.Click += new System.EventHandler(this.uc_Directions1_Click);
            // 
            // ElementParam
            // 
            this.Controls.Add(this.lb_AddChg);
            this.Controls.Add(this.pl_BxH);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.dGfragment);
            this.Controls.Add(this.num_ConventionLength);
            this.Controls.Add(this.cb_Material);
            this.Controls.Add(this.num_Q);
            this.Controls.Add(this.uc_Directions1);
            this.Controls.Add(this.lb_Material);
            this.Controls.Add(this.num_R);
            this.Controls.Add(this.num_Length);
            this.Controls.Add(this.numList_D);
            this.Name = "ElementParam";
            this.Padding = new System.Windows.Forms.Padding(2);
            this.Size = new System.Drawing.Size(296, 363);
            this.pl_BxH.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dGfragment)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}


		/// <summary>
		/// The sender's `Name` is read through reflection and mapped to a half-axis direction. Any
		/// other sender throws.
		/// </summary>
		private void bt_AddChg_Dirs_Click(object sender, EventArgs e)
		{
			Dir3D oDir3D;
			PoluOs oPol;
			string name= sender.GetType().GetProperty("Name").GetValue(sender, null).ToString();
			switch (name)
			{
				case "bt_ApZ":
					oPol = PoluOs.pZ;
					break;
				case "bt_ApY":
					oPol = PoluOs.pY;
					break;
				case "bt_ApX":
					oPol = PoluOs.pX;
					break;
				case "bt_AnZ":
					oPol = PoluOs.nZ;
					break;
				case "bt_AnY":
					oPol = PoluOs.nY;
					break;
				case "bt_AnX":
					oPol = PoluOs.nX;
					break;
				default:
					throw new Exception("Ошибочный делегат");
			}
			Dir3D.GetDir3D(oPol, out oDir3D);
			switch (uc_Directions1.presentMode)
			{
				case PresentMode.Add:
					// Listeners of `GoingCurrentChanging` can veto the change by clearing
					// `IsDataValid`, in which case nothing is added.
					Chief.IsDataValid = true;
					CtrlPresent.Instance.RaiseGoingCurrentChanging();
					if (!Chief.IsDataValid) { return; }
					try
					{
						// The parse only validates the default length. If it fails, a status
						// message is shown and no segment is added.
						float length = Convert.ToSingle(ConventionLength, CommonUse.MyConfig.numberFormatInfo);
					}
					catch
					{
						CtrlUser.Instance.RaiseStatusMessageOccur("Недопустимая длина по умолчанию");
						break;
					}
					object isInsertBefore = null;
					// With Ctrl held, the length is first read through
					// `GetConventionLengthFromAcad` using this window handle, the text is
					// refreshed, and the flag is cleared.
					if (CtrlCaptured)
					{
						sVent.GetConventionLengthFromAcad(Handle);
						ConventionLength = SVent.conventionLength.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);
						CtrlCaptured = false;
					}
					// A null `isInsertBefore` adds the segment without the before-current
					// placement that `menuItem7_Click` requests.
					sVent.AddSegment(ref oDir3D, ref isInsertBefore);
					break;
				case PresentMode.Chg:
					if (CtrlCaptured)
					{
						sVent.GetConventionLengthFromAcad(Handle);
						ConventionLength = SVent.conventionLength.ToString("0.00", CommonUse.MyConfig.numberFormatInfo);
						sVent.SetSegmentLengthOrDir3D(SVent.conventionLength, oDir3D);
						CtrlCaptured = false;
					}
					else
					{
						// Without Ctrl, only the direction changes, because a null length keeps
						// the current one.
						sVent.SetSegmentLengthOrDir3D(null, oDir3D);
					}
					break;
			}
		}

		/// <summary>
		/// In designer mode only the base background is painted.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			if (!CommonUse.MyConfig.RunTime) { return; }
			Graphics oGr = e.Graphics;

			switch (uc_Directions1.presentMode)
			{
				case PresentMode.Add:
					// In Add mode, the gray outline runs around the panel with a notch cut around
					// the directions control, and a green frame marks the directions control
					// itself.
					oGr.DrawLines(new Pen(Color.Gray,2), new[]{new Point(1, tableLayoutPanel1.Top-1),
															new Point(1,base.Height-1),
															new Point(base.Width-1,base.Height-1),
															new Point(base.Width-1,uc_Directions1.Bottom + 7),
															new Point(uc_Directions1.Left - 7, uc_Directions1.Bottom + 7),
															new Point(uc_Directions1.Left - 7, tableLayoutPanel1.Bottom + 2),
															new Point(base.Width-1,tableLayoutPanel1.Bottom + 2),
															new Point(base.Width-1,tableLayoutPanel1.Top-1),
															new Point(1,tableLayoutPanel1.Top-1)} );
					oGr.DrawRectangle(new Pen(Color.Green, 2), uc_Directions1.Left - 3, uc_Directions1.Top - 3, base.Width + 1 - uc_Directions1.Left, uc_Directions1.Bottom + 5 - uc_Directions1.Top);
					break;
				case PresentMode.Chg:
					// In Chg mode a plain gray rectangle is drawn from the table's top edge to the
					// panel's edges.
					oGr.DrawLines(new Pen(Color.Gray, 2), new[]{new Point(1, tableLayoutPanel1.Top-1),
															new Point(1,base.Height-1),
															new Point(base.Width-1,base.Height-1),
															new Point(base.Width-1,tableLayoutPanel1.Top-1),
															new Point(1,tableLayoutPanel1.Top-1)} );
					break;
			}
		}
		/// <summary>
		/// Событие по нажатию на кнопку выбора режима
		/// </summary>
		/// <param name="sender">
		/// Элемент, передающий текст режима.
		/// </param>
		/// <param name="e"></param>
		public void mn_ChgMode_AddChg_Dirs_Click(object sender, EventArgs e)
		{
			// получаем что написано на кнопке
			string btnText = sender.GetType().GetProperty("Text").GetValue(sender, null).ToString();
			// The sender's text picks the mode. Since `lb_AddChg` shows "Добавить" in Add mode and
			// shows empty text in Chg mode, clicking it toggles Add to Chg and back again. Every
			// other label hits the default case and selects Add.
			switch (btnText)
			{
				case "Изменять направление":
					uc_Directions1.presentMode = PresentMode.Chg;
					break;
				case "Добавить":
					uc_Directions1.presentMode = PresentMode.Chg;
					break;
				case "Добавлять новый":
					uc_Directions1.presentMode = PresentMode.Add;
					break;
				default:
					uc_Directions1.presentMode = PresentMode.Add;
					break;
			}
			UpdateDirBind();
		}

		/// <summary>
		/// Only the "Перед текущим" item is accepted. It inserts a segment before the current one
		/// along +X; any other item throws.
		/// </summary>
		public void menuItem7_Click(object sender, EventArgs e)
		{
			// Getting base direction
			Dir3D baseDir;
			Dir3D.GetDir3D(PoluOs.pX, out baseDir);
			object isInsertBefore = null;

			string name = sender.GetType().GetProperty("Text").GetValue(sender, null).ToString();
			switch (name)
			{
				case "Перед текущим":
					isInsertBefore = true;
					sVent.AddSegment(ref baseDir, ref isInsertBefore);
					break;
				default:
					throw new Exception("Ошибочная привязка к событию меню");
			}
		}

		/// <summary>
		/// Only the "Да" item is accepted; it removes the segment with the argument false. Any
		/// other item throws.
		/// </summary>
		public void menuItem10_Click(object sender, EventArgs e)
		{
			string name = sender.GetType().GetProperty("Text").GetValue(sender, null).ToString();
			switch (name)
			{
				case "Да":
					sVent.RemoveSegment(false);
					break;
				default:
					throw new Exception("Ошибочная привязка к событию меню");
			}
		}

		/// <summary>
		/// Copies the current cross-section, changes only its shape and sends it to the model. The
		/// sizes are kept.
		/// </summary>
		public void mn_ChgMode_KruglKvadr_Click(object sender, EventArgs e)
		{
			CutOut ct = new CutOut(currentCutOut);
			string name = sender.GetType().GetProperty("Text").GetValue(sender, null).ToString();
			switch (name)
			{
				case "Круглый":
					ct.isCircle = true; break;
				case "Прямоугольный":
					ct.isCircle = false; break;
				default:
					throw new Exception("Ошибочная привязка к событию ");
			}
			object obj = ct;
			sVent.SetCutOut(ref obj);
		}
		/// <summary>
		/// Меняет у ветви круглый на прямоугольный и обратно, размеры сохраняет
		/// </summary>
		/// <param name="isCircle"></param>
		public void mn_Branch_Chg_KruglKvadr(bool isCircle)
		{
			CutOut ct = new CutOut(currentCutOut);
			ct.isCircle = isCircle;
			object obj = ct;
			// The copy goes to `SetCutOutToBranch` rather than `SetCutOut`.
			sVent.SetCutOutToBranch(ref obj);
		}

		/// <summary>
		/// Opens the chooser for knot column 4, the black knot.
		/// </summary>
		private void btBlackKnot_Click(object sender, EventArgs e)
		{
			KnotChooser.Instance.GoingCurentChanged();
			KnotChooser.Instance.ShowKnotChooser(4);
		}

		private void btRedKnot_Click(object sender, EventArgs e)
		{
			// Shift-click closes the chooser form and binds a new chooser instance before showing
			// it for column 0, the red knot.
			if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
			{
				KnotChooser.Instance.KnotChooserForm.Close();
				KnotChooser.Instance = null;
				KnotChooser.Instance.Bind(this);
			}

			KnotChooser.Instance.GoingCurentChanged();
			KnotChooser.Instance.ShowKnotChooser(0);
		}

		/// <summary>
		/// Works in two idle passes. The first pass pushes the queued text through the binder into
		/// its property setter and sets `focusFlag`. The next pass puts focus back on that box and
		/// clears the queue. If the push throws, the queued edit is dropped.
		/// </summary>
		private void beforeIdle(object sender, EventArgs e)
		{
			// текст был изменен, и фокус сбрасывается

			if (lastModified != null && focusFlag == false)
			{
				try
				{
					((SvoyBinder)Tag).RaiseControlChg(lastModified, "Text");
					focusFlag = true;
				}
				catch (Exception)
				{
					lastModified = null;
				}
			}
			else if (lastModified != null && focusFlag == true)
			{
				lastModified.Focus();
				focusFlag = false;
				lastModified = null;
			}
		}

		/// <summary>
		/// Все текстовые поля теперь нужно описывать этой функцией
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void num_TextChanged(object sender, EventArgs e)
		{
			TextBox tb = sender as TextBox;
			if (tb == null) return;
			// Only typing by the user marks a field. Mono does not clear Modified when Text is set
			// from code, so it is cleared here; values filled in by CurrentTuned are never queued.
			if (tb.Modified)
			{
				lastModified = tb;
				tb.Modified = false;
			}
		}
		private void numList_B_TextChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Puts focus back on the numeric box that was left last, if there is one.
		/// </summary>
		private void FocusChanged(object o)
		{
			if (lastFocus != null)
				lastFocus.Focus();
		}

		/// <summary>
		/// A round cross-section shows only D, and a rectangular one shows only the B/H panel.
		/// </summary>
		private void CutOutTypeChanged(object o)
		{
			if (currentCutOut.isCircle)
			{
				pl_BxH.Visible = false;
				numList_D.Visible = true;
			}
			else
			{
				pl_BxH.Visible = true;
				numList_D.Visible = false;
			}
		}

		/// <summary>
		/// установка параметров D B H
		/// </summary>
		/// <param name="d"></param>
		/// <param name="b"></param>
		/// <param name="h"></param>
		private void setDBH(object d, object b, object h)
		{
			// The arguments are unboxed as `uint`, so they must be boxed `UInt32` values such as
			// `DO`, `BO` and `HO` return. `CutOut` takes (b, h, d, shape) in that order.
			CutOut oCutOut;
			if (currentCutOut.isCircle)
				oCutOut = new CutOut((uint)(b), (uint)(h), (uint)(d), true);
			else
				oCutOut = new CutOut((uint)(b), (uint)(h), (uint)(d), false);
			object oCO = oCutOut;
			sVent.SetCutOut(ref oCO);
		}

		private void num_R_Click(object sender, EventArgs e)
		{
		}
		private void miMultiply_Click(object sender, EventArgs e)
		{
			// The text of the R box is used as the factor. Text that does not parse throws out of
			// this handler.
			object factor = Convert.ToSingle(num_R.NumericControl.Text, CommonUse.MyConfig.numberFormatInfo);
			sVent.MultiplyCutOut(ref factor);

		}
		private void miDivide_Click(object sender, EventArgs e)
		{
			float divisor = Convert.ToSingle(num_R.NumericControl.Text, CommonUse.MyConfig.numberFormatInfo);
			// Multiplies by the reciprocal; for example, "2" gives a factor of 0.5. With float
			// math, a divisor of 0 gives Infinity.
			object factor = 1 / divisor;
			sVent.MultiplyCutOut(ref factor);
		}
		/// <summary>
		/// Until the first element is shown, this defaults to a round cross-section with all sizes
		/// set to 100.
		/// </summary>
		private CutOut _currentCutOut = new CutOut(100, 100, 100, true);
		private CutOut currentCutOut
		{
			get { return _currentCutOut; }
			set
			{
				if (_currentCutOut.isCircle != value.isCircle)
				{
					_currentCutOut = value;
				}
				else
				{
					_currentCutOut = value;
				}
				// Restricts the knot chooser to knots of the matching shape. A round cross-section
				// adds " AND (CutOut<>'Square')" to its filter, and a rectangular one excludes
				// 'Circle'.
				if (currentCutOut.isCircle)
					KnotChooser.Instance.CutOutType = " AND (CutOut<>'Square')";
				else
					KnotChooser.Instance.CutOutType = " AND (CutOut<>'Circle')";
				CtrlPresent.Instance.RaiseCutOutTypeChanged(_currentCutOut);
			}
		}
		private void uc_Directions1_Click(object sender, EventArgs e)
		{
		}
		private void AlignmentChanged_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Moving into a child control also fires `MouseLeave`. The modifier state is reset only
		/// when the pointer is now over the directions control.
		/// </summary>
		private void ElPar_MouseLeave(object sender, EventArgs e)
		{
			Point pt= this.PointToClient(Cursor.Position);
			if(ReferenceEquals(this.GetChildAtPoint(pt),uc_Directions1))
			{ 
				CtrlCaptured = false;
			ShiftCaptured = false;
			AltCaptured = false;
			Cursor = Cursors.Default;
			}
		}


		/// <summary>
		/// Releasing any key clears every modifier flag and restores the cursor.
		/// </summary>
		private void ElPar_KeyUp(object sender, KeyEventArgs e)
		{
			CtrlCaptured = false;
			ShiftCaptured = false;
			AltCaptured = false;
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// нажат CTRL
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ElPar_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+Shift sets both flags without changing the cursor. Ctrl alone counts only while
			// the pointer is over the directions control, where the cursor signals the capture.
			// Without Ctrl, Shift or Alt is recorded instead.
			if (e.Shift && e.Control)
			{
				CtrlCaptured = true;
				ShiftCaptured = true;
				return;
			}
			if (e.Control)
			{
				Point pt = this.PointToClient(Cursor.Position);
				if (ReferenceEquals(this.GetChildAtPoint(pt), uc_Directions1))
				{
					CtrlCaptured = true;
					Cursor = Cursors.NoMove2D;
					return;
				};
			}
			else
			{
				if (e.Shift) { ShiftCaptured = true; return; }
				if (e.Alt) { AltCaptured = true; };
			}

		}

		public delegate void dgRaiseControlChg(object control, String prop);

		/// <summary>
		/// Runs the message through this control's key processing. `_Fake` is cleared first; if
		/// anything run by that processing sets it, the message counts as handled no matter what
		/// the processing returned.
		/// </summary>
		public bool Fake(ref Message m)
		{
			_Fake = false;
			bool oMadeIt = ProcessKeyEventArgs(ref m);
			if (_Fake) return true;
			return oMadeIt;
		}
		private bool _Fake = false;
        public bool PreFilterMessage(ref Message m)
        {
            // Every key-down, key-up and system key-down in the application goes through this
            // control's key handlers, whichever control has focus. This is how the modifier flags
            // get updated. The message is swallowed only when that processing reports it as
            // handled.
            if ((m.Msg == 256 || m.Msg == 257 || m.Msg == 260) && Fake(ref m)) // WM_KEYDOWN, WM_KEYUP, WM_SYSKEYDOWN
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }
//конец описания класса
}

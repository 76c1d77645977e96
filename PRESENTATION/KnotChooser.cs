/*
 * Lets the user pick a knot for one numbered point. Knots come from a shared DataViewManager,
 * filtered by system type, cut-out type and the point's group; the chosen knot's parameters appear
 * as editable rows, with its computed coefficients and picture alongside. The control is reached
 * through a lazily created Instance and hosted in its own lazily created form. Bind must run
 * before anything else: it sets up data bindings, the three CurrencyManagers, coordinator
 * subscriptions and an Application.Idle handler. Selection changes and edits only raise flags;
 * beforeIdle then rebuilds the parameter rows, recalculates and reapplies visibility rules. The
 * apply buttons write the chosen KnotID back through Father's indexer for currentKnot.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Xml.XPath;
using System.Data;
using ZENNEFEN;
using ZENNEFEN.DataSets;


namespace PRESENTATION
{
    /// <summary>
    /// Summary description for KnotChooser.
    /// </summary>
    public class KnotChooser : System.Windows.Forms.UserControl
    {
        #region Private Parts

        /// <summary>
        /// Source and target of point data, read and written through the two-argument indexer with
        /// the point number and a column name such as "Knot", "KnotID", "Abb", "Color" or
        /// "Convention"; set by Bind.
        /// </summary>
        private IKnotChoosing Father;
        [NonSerialized]
        public string DebugText;
        /// <summary>
        /// Number of the point whose knot is being chosen; it is the first index into Father and
        /// can be replaced by 4 in UpdateKnotChooser.
        /// </summary>
        private int _currentKnot ;
        public int currentKnot
        {
            get 
            {
                return _currentKnot;
            }
            set
            {
                _currentKnot = value;
            }
        }
        private System.Windows.Forms.Panel plStatus;
        private System.Windows.Forms.Panel plKnotList;
        private System.Windows.Forms.Button btAcceptKnot;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.GroupBox gbExtraParam;
        private System.Windows.Forms.Label lbExtraPNotReq;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel8;
        ~KnotChooser()
        {
            // hasFinalized limits this cleanup block to the first finalizer run;
            // GC.ReRegisterForFinalize then queues the object again, and the second run skips the
            // block.
            if (!hasFinalized)
            {
                // Отписывается сам собираемый экземпляр (прежний, после Instance = null), а не живой
                // одиночка из _Instance, и одиночкой снова не становится.
                Application.Idle -= new EventHandler(this.beforeIdle);
                ((BaseCoordinator)CtrlUser.Instance).RemoveSubscriber(this, "SVentChanged", "sVentChanged");
                ((BaseCoordinator)CtrlPresent.Instance).RemoveSubscriber(this, "CutOutTypeChanged", "cutOutTypeChanged");
                // Drops the t1..t4 bindings, the binder kept in the group box Tag and the currency
                // manager references so this instance no longer points into the shared knot data.
                this.DataBindings.Clear();
                this.gbExtraParam.Tag = null;
                this.cMParam.CurrentChanged -= new EventHandler(this.cMParamCurrent_Changed);
                this.cMParam = null;
                this.cMGroup = null;
                this.cMKnot = null;
                hasFinalized = true;
                GC.ReRegisterForFinalize(this);
            };
        }
        /// <summary>
        /// Set by the finalizer after its first run so the cleanup is not repeated.
        /// </summary>
        bool hasFinalized = false;
        /// <summary>
        /// Backing field for the shared instance; the KnotChooserForm property adds this instance,
        /// not necessarily the current object, to the form it creates.
        /// </summary>
        static KnotChooser _Instance;
        public static KnotChooser Instance
        {
            get
            {
                // Creates the control on first access; Bind still has to be called on it before
                // the chooser can be shown.
                if (_Instance == null)
                { _Instance = new KnotChooser(); }
                return _Instance;
            }
            set
            {
                // Any assignment, whatever its value, clears the stored instance, so the next get
                // builds a fresh control.
                _Instance = null;
            }
        }
        public StatusBar sbSource;
        public StatusBarPanel sbP1;
        /// <summary>
        /// Cursor over the knot groups; UpdateKnotChooser moves it to the row whose Type matches
        /// the point's Convention, and SetFilter resets it to -1.
        /// </summary>
        CurrencyManager cMGroup;
        /// <summary>
        /// Cursor over the Knot table; its position is the selected knot and is kept equal to
        /// lbKnotList.SelectedIndex.
        /// </summary>
        CurrencyManager cMKnot;
        /// <summary>
        /// Cursor over the Knot.Knot_Param relation, so its list holds the parameter rows of the
        /// current knot; Position -1 means the knot has none.
        /// </summary>
        CurrencyManager cMParam;
        /// <summary>
        /// Set by knot or parameter cursor changes and by UpdateKnotChooser; beforeIdle consumes it
        /// by rebuilding the parameter rows.
        /// </summary>
        private bool cMParamCurrentChanged;
        /// <summary>
        /// Set when a bound parameter control pushes a changed value; beforeIdle consumes it by
        /// recalculating and calling refreshVisibility.
        /// </summary>
        private bool someChangedForRecalc;
        private System.Windows.Forms.Label lbKnotType;
        private System.Windows.Forms.PictureBox pbKnotPic;
        private System.Windows.Forms.Label lbAbb;

        /// <summary>
        /// File name relative to picPath of the picture shown in pbKnotPic; kept through the
        /// picName property.
        /// </summary>
        public string _picName;
        public string _picName2;
        private System.Windows.Forms.Button btApplyKnot;

        /// <summary>
        /// Must run once before ShowKnotChooser, SetFilter or the idle handler can do anything,
        /// because it creates cMGroup, cMKnot and cMParam and the SvoyBinder in gbExtraParam.Tag.
        /// </summary>
        public void Bind(IKnotChoosing Father)
        {
            this.Father = Father;
            // сортируем узлы
            knotsDVM.DataViewSettings["Knot"].Sort = "Description";
            //определяем данные для отображения
            lbKnotType.DataBindings.Clear();
            // Through the Group relation, lbKnotType shows the description of the group the cursor
            // is on.
            Binding b = new Binding("Text", knotsDVM, "Group.Description");
            lbKnotType.DataBindings.Add(b);
            // These bindings target this control's own t1..t4 properties, whose setters copy the
            // book title, chapter, extra book note, publisher and author into the status bar
            // panels.
            b = new Binding("t1", knotsDVM, "Knot.KnotBook.Title");
            DataBindings.Add(b);
            b = new Binding("t2", knotsDVM, "Knot.KnotBook.Chapter");
            DataBindings.Add(b);
            b = new Binding("t2_", knotsDVM, "Knot.BookAdv");
            DataBindings.Add(b);
            b = new Binding("t3", knotsDVM, "Knot.KnotBook.Publish");
            DataBindings.Add(b);
            b = new Binding("t4", knotsDVM, "Knot.KnotBook.Author");
            DataBindings.Add(b);
            //получаем связанные курсоры
            this.cMGroup = (CurrencyManager)this.BindingContext[knotsDVM, "Group"];
            this.cMKnot = null;
            this.cMKnot = (CurrencyManager)this.BindingContext[knotsDVM, "Knot"];
            cMParam = (CurrencyManager)this.BindingContext[knotsDVM, "Knot.Knot_Param"];
            // The parameter list only raises a flag here; the rebuild itself is deferred to
            // beforeIdle.
            cMParam.CurrentChanged += new EventHandler(cMParamCurrent_Changed);
            // Под Mono пустой список параметров не дает CurrentChanged, поэтому флаг ставит и смена узла.
            cMKnot.CurrentChanged += new EventHandler(cMParamCurrent_Changed);

            // FillParamList, ParamControl_TextChanged and OnDefaultCheckedChanged cast this Tag to SvoyBinder.
            this.gbExtraParam.Tag = new SvoyBinder();

            ((BaseCoordinator)CtrlUser.Instance).AddSubscriber(this, "SVentChanged", "sVentChanged");
            ((BaseCoordinator)CtrlPresent.Instance).AddSubscriber(this, "CutOutTypeChanged", "cutOutTypeChanged");

            // beforeIdle does the deferred refresh whenever the message queue becomes empty, so
            // several changes in one burst cause one rebuild.
            Application.Idle += new EventHandler(this.beforeIdle);

        }

        /// <summary>
        /// Always read from Chief's knot holder, so every binding and filter in this control works
        /// on that shared view manager.
        /// </summary>
        public System.Data.DataViewManager knotsDVM
        {
            get {
                return Chief.Instance.knotsHolder.knotsDVM;
            }
        }

        /// <summary>
        /// Folder prefix for picture files; names are concatenated to it without a separator, so it
        /// must end with one.
        /// </summary>
        string picPath
        {
            get { return CommonUse.MyConfig.Instance.picPath; } 
        }


        public string picName
        {
            get { return _picName; }
            set
            {
                // Setting the same name again does nothing, so the file is not reloaded.
                if (_picName == value) { return; }
                _picName = value;
                {
                    // A missing file clears both the picture and the stored name, so picName reads
                    // back as "" rather than the requested name.
                    if (File.Exists(picPath + _picName))
                    {
                        pbKnotPic.Image = Image.FromFile(picPath + _picName);
                    }
                    else { pbKnotPic.Image = null; _picName = ""; }; 
                };
            }
        }

        /// <summary>
        /// второй рисунок книги - только запоминается, не загружается
        /// </summary>
        public string picName2
        {
            get { return _picName2; }
            set
            {
                _picName2 = value;
            }
        }


        
        /// <summary>
        /// Bound to the book title by Bind; the tooltip gets the same text so a title wider than
        /// the panel can still be read.
        /// </summary>
        public string t1
        {
            get { return sbP1.Text; }
            set
            {
                sbP1.Text = value;
                sbP1.ToolTipText = value;
            }
        }
        public string t2
        {
            get { return sbP2.Text; }
            set
            {
                sbP2.Text = value;
            }
        }
        public string t2_
        {
            get { return sbP2_.Text; }
            set
            {
                sbP2_.Text = value;
            }
        }

        public string t3
        {
            get { return sbP3.Text; }
            set
            {
                sbP3.Text = value;
            }
        }
        public string t4
        {
            get { return sbP4.Text; }
            set
            {
                sbP4.Text = value;
            }
        }
        /// <summary>
        /// Plain storage with no side effects inside this control.
        /// </summary>
        private string _ExtraParam;
        public string ExtraParam
        {
            get { return _ExtraParam; }
            set { _ExtraParam = value; }
        }

        public System.Windows.Forms.StatusBar sbSource34;
        private System.Windows.Forms.StatusBarPanel sbP3;
        private System.Windows.Forms.StatusBar statusBar1;
        private System.Windows.Forms.StatusBarPanel sbP2;
        private System.Windows.Forms.StatusBarPanel sbP4;
        #region устанавливаемые
        /// <summary>
        /// One entry per parameter row of the current knot, rebuilt by FillParamList; entries stay
        /// null if building stops part way.
        /// </summary>
        ExtraParamCtrl[] ExtraParamCtrls;
        /// <summary>
        /// запоминает размеры окна выбора узла таким, какиими вы их задали руками
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void knotChooserForm_Resize(object sender, System.EventArgs e)
        {
            // Runs for each resize of the host form, so the configuration always holds the latest
            // size for the next time the form is created.
            CommonUse.MyConfig.Instance._KnotChooserFormSize = _KnotChooserForm.Size;
        }
        private void knotChooserForm_Move(object sender, EventArgs e)
        {
            // Stores the host form's position so the next form is created where the user left the
            // last one.
            CommonUse.MyConfig.Instance._KnotChooserFormLocation = _KnotChooserForm.Location;
        }

        protected void KnotChooserForm_Cancel(object sender, CancelEventArgs e)
        {
            // Cancelling Closing keeps the form and its bound controls alive; it is only hidden
            // and can be shown again with the same state.
            e.Cancel = true;
            HideKnotChooser();
        }
        System.Windows.Forms.Label lbTest;
        private System.Windows.Forms.Panel panel2;


        private System.Windows.Forms.StatusBarPanel sbP2_;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.ListBox lbKnotList;
        /// <summary>
        /// Host form, created on first use of KnotChooserForm and cleared in
        /// KnotChooserForm_Closed.
        /// </summary>
        private knotChooserForm _KnotChooserForm;
        /// <summary>
        /// First part of the Knot row filter, set by SVentChanged for the selected system type.
        /// </summary>
        private string SystemType;
        /// <summary>
        /// Appended directly after SystemType in SetFilter, so it must be empty or start with its
        /// own connective such as " AND (...)".
        /// </summary>
        public string CutOutType;
        protected void KnotChooserForm_test(object sender, EventArgs e)
        {
        }
        public knotChooserForm KnotChooserForm
        {
            get
            {
                // The form is built once: it restores the saved size and position with manual
                // start placement and maps Esc and Enter to btCancel and btAcceptKnot.
                if (_KnotChooserForm == null)
                {
                    _KnotChooserForm = new knotChooserForm();
                    _KnotChooserForm.Size = CommonUse.MyConfig.Instance._KnotChooserFormSize;
                    _KnotChooserForm.Location = CommonUse.MyConfig.Instance._KnotChooserFormLocation;
                    _KnotChooserForm.MaximizeBox = false;
                    _KnotChooserForm.MinimizeBox = false;
                    _KnotChooserForm.StartPosition = FormStartPosition.Manual;
                    _KnotChooserForm.CancelButton = btCancel;
                    _KnotChooserForm.AcceptButton = btAcceptKnot;
                    _KnotChooserForm.Controls.Add(Instance);
                    // Fills the new form with this control.
                    Dock = DockStyle.Fill;
                    _KnotChooserForm.Closed += new System.EventHandler(this.KnotChooserForm_Closed);
                    _KnotChooserForm.Closing += new System.ComponentModel.CancelEventHandler(this.KnotChooserForm_Cancel);
                    _KnotChooserForm.Move += new EventHandler(knotChooserForm_Move);
                    _KnotChooserForm.Resize += new EventHandler(knotChooserForm_Resize);
                    _KnotChooserForm.GotFocus += new EventHandler(KnotChooserForm_test);
                };
                return _KnotChooserForm;
            }
        }
        #endregion 

        #region Методы

        /// <summary>
        /// Chooses the row filter for the current system type; an inflate system excludes knots
        /// whose Flow is 'Suck', a suck system excludes 'Inflate', and both drop rows marked
        /// Exclude.
        /// </summary>
        public void SVentChanged()
        {
            switch (SVent.selectedSystemType)
            {
                case ZENNEFEN.SystemType.InflateSystem:
                    SystemType = "(Exclude<>true) AND (Flow<>'Suck')";
                    break;
                case ZENNEFEN.SystemType.SuckSystem:
                    SystemType = "(Exclude<>true) AND (Flow<>'Inflate')";
                    break;
                // Any other system type aborts before the filter is touched.
                default: throw new Exception("Не определен тип системы");
            }
            SetFilter();
        }
        
        void SetFilter()
        {
            // Moving the group cursor off all rows before replacing the filter keeps the
            // group-based cursors from pointing at a row the new filter might hide.
            cMGroup.Position = -1;
            // For an inflate system and an empty CutOutType this gives "(Exclude<>true) AND
            // (Flow<>'Suck')".
            knotsDVM.DataViewSettings["Knot"].RowFilter = SystemType + CutOutType;
            // While the form is hidden only the filter is stored; ShowKnotChooser refreshes the
            // list when it is shown again.
            if (!KnotChooserForm.Visible) return;

			UpdateKnotChooser();
        }

        /// <summary>
        /// Coordinator callback for cut-out type changes; it reuses the stored SystemType together
        /// with the new CutOutType.
        /// </summary>
        private void CutOutTypeChanged(object o)
        {
            SetFilter();
        }
        #endregion
        /// <summary>
        /// по простою обновляет заголовок, список параметров и расчет выбранного узла
        /// </summary>
        private void beforeIdle(object sender, System.EventArgs e)
        {
            // A raised configuration flag 0 forces the form to be hidden and shown again for the
            // same point, which refreshes the lists, and the flag is cleared first so this happens
            // once per raise.
            if (CommonUse.MyConfig.flags[0])
            {
                CommonUse.MyConfig.flags.Set(0, false);
                HideKnotChooser();
                ShowKnotChooser(currentKnot);
            }
            if (cMParamCurrentChanged || someChangedForRecalc)
            {
            try
            {
                // The form title first shows the list text, and RecalcKmc may replace it with the
                // knot description and the first line of its specification.
                if (lbKnotList.SelectedIndex!=-1)
                {
                    KnotChooserForm.Text = "Выбор узла: " + lbKnotList.SelectedItem.ToString();
                }
                // The rows are rebuilt only after a cursor change; a value edit alone keeps the
                // existing controls and only recalculates.
                if (cMParamCurrentChanged)  { FillParamList(); }
                RecalcKmc();
            }
            catch (System.Exception ex)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur(ex.Message);
            }
            finally
            {
                // Clearing the flags in finally means a failing rebuild is not retried on every
                // idle pass; the next cursor change or edit raises them again.
                cMParamCurrentChanged = false;
                if (someChangedForRecalc)
                {
                    // Visibility rules run only after an edit, because only then can the text of a
                    // hidden "_Parameters_" row have changed.
                    refreshVisibility();
                    someChangedForRecalc = false;
                }
            }
        }
        }

        /// <summary>
        /// this Procedure used to set enabled, visible and checked properties for controls named by parameters WITH suffix "_Parameters_";
        /// </summary>
        void refreshVisibility()
        {
            string paramName = "";
            string targetName = "";

            // Each row whose name ends in "_Parameters_" is hidden and controls the row with the
            // same name minus that suffix; for example "Flap_Parameters_" controls "Flap".
            for (int i = ExtraParamCtrls.GetLowerBound(0); i <= ExtraParamCtrls.GetUpperBound(0); i++)
            {
                // The scan stops at the first null entry, so rows after it are neither read nor
                // changed.
                if (ExtraParamCtrls[i]==null) return;
                paramName = ExtraParamCtrls[i].paramName;

                if ( paramName.EndsWith("_Parameters_"))  {
                    targetName = paramName.Replace("_Parameters_", "");

                     for (int l = ExtraParamCtrls.GetLowerBound(0); l <= ExtraParamCtrls.GetUpperBound(0); l++)
                     {
                         // Строки после сбоя FillParamList остаются пустыми (null).
                         if (ExtraParamCtrls[l] != null && targetName == ExtraParamCtrls[l].paramName) {
                            //enabled conditions
                             if (ExtraParamCtrls[i].tb.Text.IndexOf("E") != -1 && ExtraParamCtrls[i].tb.Text.IndexOf("e") == -1) {
                                 // An upper-case letter alone turns the state on and a lower-case
                                 // letter alone turns it off: the text "EVc" enables, shows and
                                 // unchecks the target, while "Ee" or text without the letter
                                 // leaves that state as it is.
                                 ExtraParamCtrls[l].tb.Enabled = true;
                                 ExtraParamCtrls[l].cb.Enabled = true;
                                 if (ExtraParamCtrls[l].cbx != null)
                                     ExtraParamCtrls[l].cbx.Enabled = true;
                             }
                             else if (ExtraParamCtrls[i].tb.Text.IndexOf("e") != -1 && ExtraParamCtrls[i].tb.Text.IndexOf("E") == -1) {
                                 ExtraParamCtrls[l].tb.Enabled = false;
                                 ExtraParamCtrls[l].cb.Enabled = false;
                                 if (ExtraParamCtrls[l].cbx != null)
                                     ExtraParamCtrls[l].cbx.Enabled = false;
                             }
                             //visible conditions
                             if (ExtraParamCtrls[i].tb.Text.IndexOf("V") != -1 && ExtraParamCtrls[i].tb.Text.IndexOf("v") == -1) {
                                 ExtraParamCtrls[l].cb.Visible = true;
                                 ExtraParamCtrls[l].tb.Visible = true;
                                 if (ExtraParamCtrls[l].cbx != null)
                                     ExtraParamCtrls[l].cbx.Visible = true;
                             }
                             else if (ExtraParamCtrls[i].tb.Text.IndexOf("v") != -1 && ExtraParamCtrls[i].tb.Text.IndexOf("V") == -1) {
                                 ExtraParamCtrls[l].cb.Visible = false;
                                 ExtraParamCtrls[l].tb.Visible = false;
                                 if (ExtraParamCtrls[l].cbx != null)
                                     ExtraParamCtrls[l].cbx.Visible = false;
                             }
                             //Checked conditions
                             if (ExtraParamCtrls[i].tb.Text.IndexOf("C") != -1 && ExtraParamCtrls[i].tb.Text.IndexOf("c") == -1) {
                                 ExtraParamCtrls[l].cb.Checked = true;
                             }
                             else if (ExtraParamCtrls[i].tb.Text.IndexOf("c") != -1 && ExtraParamCtrls[i].tb.Text.IndexOf("C") == -1) {
                                 ExtraParamCtrls[l].cb.Checked = false;
                             }
                         }
                     } 
                }
            }
        }

        private void cMKnotCurrent_Changed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// перезаполняет массив контроллов для параметров узла, снабжает их Props-ами
        /// </summary>
        private void FillParamList()
        {
            // Rebuilds the rows from scratch for the current knot: the binder and old controls are
            // removed first, so no binding outlives the controls it drives.
            try
            {
            DataView dp = (DataView)cMParam.List;
            SvoyBinder binder = (SvoyBinder)gbExtraParam.Tag;
            lbKnotList.Focus();
            // Layout is suspended while controls are added one by one and resumed in finally,
            // including on the early return and on an exception.
            gbExtraParam.SuspendLayout();
            binder.Clear();
            gbExtraParam.Controls.Clear();
            if (cMParam.Position != -1)
            {
                // The dictionary maps parameter names to ParamForKmc objects and is obtained from
                // the point's Knot object for the KnotID of the current knot row.
                ListDictionary dic = ((Knot)Father[currentKnot, "Knot"]).getParamsDic("Knot", ((DataRowView)cMKnot.Current)["KnotID"].ToString());
                if (dic == null)
                {
                    CtrlUser.Instance.RaiseStatusMessageOccur("Не найден словарь узла, узел не может быть использован.");
                    return;
                }
                // The array has one slot per parameter row, even for hidden "_Parameters_" rows.
                ExtraParamCtrls = new ExtraParamCtrl[dp.Count];
                // Passed by ref so each visible row moves the next row down one row height; hidden
                // rows do not advance it.
                int begIndex = 0;

                for (int i = 0; i < dp.Count; i++)
                {
                    ExtraParamCtrls[i] = new ExtraParamCtrl(dp[i], ref begIndex, gbExtraParam);
                    ParamForKmc p = (ParamForKmc)dic[ExtraParamCtrls[i].paramName];

                    // сформирован массив Параметров, свяжем их с контроллами
                    if (p != null)
                    {
                        // The checkbox mirrors the parameter's Default flag; checked means the
                        // default value is used.
                        binder.BindControlToBObject(ExtraParamCtrls[i].cb, "Checked", p, "Default");

                        // The tooltip for the value control prefers the "legal" column and falls
                        // back to "ToolTip" when it is empty.
                        string legal = dp[i]["legal"].ToString();
                        if (legal == "")
                            legal = dp[i]["ToolTip"].ToString();

                        if (ExtraParamCtrls[i].SourceList != "")
                        {
                            // With a source list, the combo edits SValue, while the row's Tag is
                            // bound to the source parameter's SValue so that the Tag setter fills
                            // the combo items from it.
                            binder.BindControlToBObject(ExtraParamCtrls[i].cbx, "Text", p, "SValue");
                            ParamForKmc sourceParam = (ParamForKmc)dic[ExtraParamCtrls[i].SourceList];
                            binder.BindControlToBObject(ExtraParamCtrls[i], "Tag", sourceParam, "SValue");
                            // The text box and combo share the same position; the one brought to
                            // the front is the one that can be seen: the combo while the value is
                            // user-chosen, the read-only text box while the default is used.
                            if (!ExtraParamCtrls[i].cb.Checked)
                            { ExtraParamCtrls[i].cbx.BringToFront(); }
                            else
                            {
                                ExtraParamCtrls[i].tb.BringToFront(); 
                            }
                            ExtraParamCtrls[i].cbx.TextChanged += new EventHandler(ParamControl_TextChanged);
                            toolTip1.SetToolTip(ExtraParamCtrls[i].cbx, legal);
                            ExtraParamCtrls[i].tb.ReadOnly = true; 
                        }
                        else
                        {
                            ExtraParamCtrls[i].tb.TextChanged += new EventHandler(ParamControl_TextChanged);
                                // A text box with no source list is editable only while the
                                // default checkbox is cleared.
                                ExtraParamCtrls[i].tb.ReadOnly = ExtraParamCtrls[i].cb.Checked;
                    }

                        // The text box is bound to SValue in both branches, so for source-list
                        // rows it shows the same value as the combo.
                        binder.BindControlToBObject(ExtraParamCtrls[i].tb, "Text", p, "SValue");

                        ExtraParamCtrls[i].cb.CheckedChanged += new EventHandler(OnDefaultCheckedChanged);

                        toolTip1.ShowAlways = true;
                        toolTip1.SetToolTip(ExtraParamCtrls[i].cb, dp[i]["ToolTip"].ToString());
                        toolTip1.SetToolTip(ExtraParamCtrls[i].tb, legal);
                    }
                    else
                    {
                        // A parameter row that is missing from the dictionary keeps an unbound
                        // text box holding the error text, which is also sent to the status line.
                        ExtraParamCtrls[i].tb.Text = "Ошибка: не определен параметр <" + dp[i]["name"].ToString() + ">";
                        CtrlUser.Instance.RaiseStatusMessageOccur(ExtraParamCtrls[i].tb.Text);
                    }
                }

            }
            else
            {
                // A knot without parameters gets a single centred label in place of the rows.
                lbExtraPNotReq = new System.Windows.Forms.Label();
                lbExtraPNotReq.Location = new System.Drawing.Point(16, 56);
                lbExtraPNotReq.Name = "lbExtraPNotReq";
                lbExtraPNotReq.Size = new System.Drawing.Size(160, 32);
                lbExtraPNotReq.TabIndex = 0;
                lbExtraPNotReq.Text = "Задавать не требуется";
                lbExtraPNotReq.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                gbExtraParam.Controls.AddRange(new System.Windows.Forms.Control[] { lbExtraPNotReq });
            }
            }
            catch (System.Exception ex)
            {
                CtrlUser.Instance.RaiseStatusMessageOccur(ex.Message);
            }
            finally
            {
            gbExtraParam.ResumeLayout(true);
        }
        }

        private void cb_MouseClick(object sender, MouseEventArgs e)
        {
            // Shows a control's tooltip on click instead of waiting for hover.
            toolTip1.Show(toolTip1.GetToolTip(sender as Control), sender as Control);
        }

        /// <summary>
        /// Shared handler for both the knot cursor and the parameter cursor; it only sets the flag
        /// read by beforeIdle.
        /// </summary>
        private void cMParamCurrent_Changed(object sender, EventArgs e)
        {
            cMParamCurrentChanged = true;
        }


        #region boBinding

        /// <summary>
        /// Empty handler kept to satisfy subscribers.
        /// </summary>
        public void HandleChange(object sender, EventArgs e) { }

        /// <summary>
        /// Это реакция на изменение свойств у контроллов привязанных к SBinder
        /// </summary>
        public void ParamControl_TextChanged(object sender, EventArgs e)
        {
            Control cb = sender as Control;
            if (cb != null)
            {
                var txt = sender as TextBox;
                // A value ending in a dot is not pushed while being typed: "2." is skipped and
                // "2.5" goes through. A lone "." is pushed because the length must exceed 1.
                if ( (txt!=null) && txt.Text.Length > 1 && txt.Text[txt.Text.Length - 1] == '.') 
                { return; }

                // RaiseControlChg reports whether the binder accepted a change; only then is a
                // recalculation scheduled.
                if (((SvoyBinder)gbExtraParam.Tag).RaiseControlChg(cb, "Text")) 
                { someChangedForRecalc = true; }
            }
        }
        /// <summary>
        /// Это реакция на изменение состояния чекеда - надо перестановить события и корректировать tb
        /// </summary>
        public void OnDefaultCheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb == null) return;

            // Finds the row owning the checkbox by reference, because several rows share this
            // handler.
            for (int i = ExtraParamCtrls.GetLowerBound(0); i <= ExtraParamCtrls.GetUpperBound(0); i++)
            {
                if (Object.ReferenceEquals(sender, ExtraParamCtrls[i].cb))
                {
                    // With a source list, checking shows the read-only text box and clearing shows
                    // the combo; without one, checking makes the text box read-only.
                    if (ExtraParamCtrls[i].SourceList != "")
                        {
                        if (cb.Checked) { ExtraParamCtrls[i].tb.BringToFront(); } else { ExtraParamCtrls[i].cbx.BringToFront(); };
                        }
                    else
                        {
                        ExtraParamCtrls[i].tb.ReadOnly = cb.Checked;
                        }
                    // Pushes the new Checked value into the parameter's Default before the next
                    // idle recalculation.
                    if ( ((SvoyBinder)gbExtraParam.Tag).RaiseControlChg(ExtraParamCtrls[i].cb, "Checked") ) 
                    { someChangedForRecalc = true; }

                    return;
                }
            }
        }
        #endregion boBinding

        /// <summary>
        /// Показывает форму выбора узла
        /// </summary>
        /// <param name="currentKnot">номер точки, для которой выбирается узел</param>
        public void ShowKnotChooser(int currentKnot)
        {
            // The point number is stored before the refresh because UpdateKnotChooser and later
            // idle passes read it from currentKnot.
            this.currentKnot = currentKnot;
            UpdateKnotChooser();

            KnotChooserForm.Show();
        }
        /// <summary>
        /// Empty method kept as a callable member.
        /// </summary>
        public void GoingCurentChanged() { }
        /// <summary>
        /// Позиционируется на актуальной записи выбранной группы, актуализирует выбранную запись
        /// </summary>
        public void UpdateKnotChooser()
        {
            // Forces the parameter rows to be rebuilt on the next idle pass, even if the cursor
            // positions end up unchanged.
            cMParamCurrentChanged = true;

            // When the point has no Knot object the chooser switches to point 4 and reports it in
            // the status line.
            if (Father[currentKnot, "Knot"] == null)
            {
                CtrlPresent.Instance.RaiseStatusMessageOccur("Автопереключение на \"черный узел\"");
                currentKnot = 4;
            }

            // The point's abbreviation is shown in the point's colour left of the group name.
            lbAbb.Text = Father[currentKnot, "Abb"].ToString();
            lbAbb.ForeColor = (Color)Father[currentKnot, "Color"];

            DataView dv = (DataView)cMGroup.List;
            int i;
            // The first group whose Type equals the point's Convention becomes current; if none
            // matches, the position is left as it was.
            for (i = 0; i < dv.Count; i++)
            {
                if (dv[i]["Type"].ToString() == Father[currentKnot, "Convention"].ToString())
                {
                    cMGroup.Position = i;
                    break;
                }
            }
            // сначала заполняется lbKnotList
            lbKnotList.BeginUpdate();
            // The list box is filled inside BeginUpdate/EndUpdate so it redraws once rather than
            // once per item.
            lbKnotList.Items.Clear();
            dv = (DataView)cMKnot.List;
            // Как связанный курсор при смене группы, курсор встает на первую строку, пока прежний
            // список еще цел: иначе позиция могла бы остаться за концом нового, более короткого.
            cMKnot.Position = 0;
            // Курсор узлов идет по общему списку Knot (под Mono связанный курсор третьего уровня
            // Group.GroupKnot.* падает при смене группы), группа отбирается фильтром. The last row
            // whose KnotID matches the point's becomes current.
            dv.RowFilter = knotsDVM.DataViewSettings["Knot"].RowFilter + " AND (Group='" + Father[currentKnot, "Convention"] + "')";
            // List indices match view indices, so the list box and cMKnot can share positions;
            // with several rows carrying the point's KnotID, the last one wins.
            for (int j = 0; j < dv.Count; j++)
            {
                lbKnotList.Items.Add(dv[j]["Description"]); //загрузихм в lbKnot
                Father[currentKnot, "KnotID"].ToString();
                if (dv[j]["KnotID"].ToString() == Father[currentKnot, "KnotID"].ToString())
                    { cMKnot.Position = j; }
            }
            // With an empty view this gives -1, which leaves no item selected.
            lbKnotList.SelectedIndex = cMKnot.Position;
            lbKnotList.EndUpdate();
            
        }

        /// <summary>
        /// The form is only hidden, so the next show reuses it with its state.
        /// </summary>
        public void HideKnotChooser()
        {
            KnotChooserForm.Hide();
        }

        #endregion Методы

        /// <summary>
        /// Only builds the child controls; the data wiring happens in Bind.
        /// </summary>
        public KnotChooser()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the components container, which owns toolTip1.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.plKnotList = new System.Windows.Forms.Panel();
            this.lbKnotType = new System.Windows.Forms.Label();
            this.lbAbb = new System.Windows.Forms.Label();
            this.pbKnotPic = new System.Windows.Forms.PictureBox();
            this.lbTest = new System.Windows.Forms.Label();
            this.gbExtraParam = new System.Windows.Forms.GroupBox();
            this.btApplyKnot = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btAcceptKnot = new System.Windows.Forms.Button();
            this.plStatus = new System.Windows.Forms.Panel();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.sbP2_ = new System.Windows.Forms.StatusBarPanel();
            this.sbP2 = new System.Windows.Forms.StatusBarPanel();
            this.sbSource34 = new System.Windows.Forms.StatusBar();
            this.sbP3 = new System.Windows.Forms.StatusBarPanel();
            this.sbP4 = new System.Windows.Forms.StatusBarPanel();
            this.sbSource = new System.Windows.Forms.StatusBar();
            this.sbP1 = new System.Windows.Forms.StatusBarPanel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel7 = new System.Windows.Forms.Panel();
            this.lbKnotList = new System.Windows.Forms.ListBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel8 = new System.Windows.Forms.Panel();
            this.plKnotList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbKnotPic)).BeginInit();
            this.plStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sbP2_)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbP2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbP3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbP4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbP1)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel8.SuspendLayout();
            this.SuspendLayout();
            // 
            // plKnotList
            // 
            this.plKnotList.Controls.Add(this.lbKnotType);
            this.plKnotList.Controls.Add(this.lbAbb);
            this.plKnotList.Dock = System.Windows.Forms.DockStyle.Top;
            this.plKnotList.Location = new System.Drawing.Point(0, 0);
            this.plKnotList.Name = "plKnotList";
            this.plKnotList.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
            this.plKnotList.Size = new System.Drawing.Size(374, 24);
            this.plKnotList.TabIndex = 2;
            // 
            // lbKnotType
            // 
            this.lbKnotType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbKnotType.Location = new System.Drawing.Point(29, 5);
            this.lbKnotType.Name = "lbKnotType";
            this.lbKnotType.Size = new System.Drawing.Size(345, 14);
            this.lbKnotType.TabIndex = 1;
            this.lbKnotType.Text = "Тип";
            // 
            // lbAbb
            // 
            this.lbAbb.AutoSize = true;
            this.lbAbb.Dock = System.Windows.Forms.DockStyle.Left;
            this.lbAbb.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbAbb.Location = new System.Drawing.Point(0, 5);
            this.lbAbb.Name = "lbAbb";
            this.lbAbb.Size = new System.Drawing.Size(29, 13);
            this.lbAbb.TabIndex = 2;
            this.lbAbb.Text = "Abb";
            // 
            // pbKnotPic
            // 
            this.pbKnotPic.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbKnotPic.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbKnotPic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbKnotPic.Location = new System.Drawing.Point(0, 0);
            this.pbKnotPic.Name = "pbKnotPic";
            this.pbKnotPic.Size = new System.Drawing.Size(188, 180);
            this.pbKnotPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbKnotPic.TabIndex = 1;
            this.pbKnotPic.TabStop = false;
            this.pbKnotPic.Click += new System.EventHandler(this.pbKnotPic_Click);
            // 
            // lbTest
            // 
            this.lbTest.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbTest.Location = new System.Drawing.Point(0, 0);
            this.lbTest.Name = "lbTest";
            this.lbTest.Size = new System.Drawing.Size(160, 45);
            this.lbTest.TabIndex = 6;
            this.lbTest.Text = "Kmc";
            // 
            // gbExtraParam
            // 
            this.gbExtraParam.AutoSize = true;
            this.gbExtraParam.Location = new System.Drawing.Point(5, 5);
            this.gbExtraParam.Name = "gbExtraParam";
            this.gbExtraParam.Size = new System.Drawing.Size(320, 204);
            this.gbExtraParam.TabIndex = 5;
            this.gbExtraParam.TabStop = false;
            this.gbExtraParam.Text = "Дополнительные параметры";
            // 
            // btApplyKnot
            // 
            this.btApplyKnot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btApplyKnot.Location = new System.Drawing.Point(72, 58);
            this.btApplyKnot.Name = "btApplyKnot";
            this.btApplyKnot.Size = new System.Drawing.Size(88, 24);
            this.btApplyKnot.TabIndex = 3;
            this.btApplyKnot.Text = "Применить";
            this.btApplyKnot.Click += new System.EventHandler(this.btApplyKnot_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.Location = new System.Drawing.Point(1, 88);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(65, 40);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "Отмена";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btAcceptKnot
            // 
            this.btAcceptKnot.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btAcceptKnot.Location = new System.Drawing.Point(72, 88);
            this.btAcceptKnot.Name = "btAcceptKnot";
            this.btAcceptKnot.Size = new System.Drawing.Size(88, 40);
            this.btAcceptKnot.TabIndex = 0;
            this.btAcceptKnot.Text = "Применить и закрыть";
            this.btAcceptKnot.Click += new System.EventHandler(this.btAcceptKnot_Click);
            // 
            // plStatus
            // 
            this.plStatus.Controls.Add(this.statusBar1);
            this.plStatus.Controls.Add(this.sbSource34);
            this.plStatus.Controls.Add(this.sbSource);
            this.plStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.plStatus.Location = new System.Drawing.Point(0, 358);
            this.plStatus.Name = "plStatus";
            this.plStatus.Size = new System.Drawing.Size(374, 72);
            this.plStatus.TabIndex = 1;
            // 
            // statusBar1
            // 
            this.statusBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusBar1.Location = new System.Drawing.Point(0, 24);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbP2_,
            this.sbP2});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(374, 24);
            this.statusBar1.SizingGrip = false;
            this.statusBar1.TabIndex = 2;
            this.statusBar1.Text = "statusBar1";
            // 
            // sbP2_
            // 
            this.sbP2_.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.sbP2_.Name = "sbP2_";
            this.sbP2_.Width = 10;
            // 
            // sbP2
            // 
            this.sbP2.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbP2.Name = "sbP2";
            this.sbP2.Width = 542;
            // 
            // sbSource34
            // 
            this.sbSource34.Location = new System.Drawing.Point(0, 48);
            this.sbSource34.Name = "sbSource34";
            this.sbSource34.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbP3,
            this.sbP4});
            this.sbSource34.ShowPanels = true;
            this.sbSource34.Size = new System.Drawing.Size(374, 24);
            this.sbSource34.SizingGrip = false;
            this.sbSource34.TabIndex = 1;
            this.sbSource34.Text = "statusBar1";
            // 
            // sbP3
            // 
            this.sbP3.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            this.sbP3.Name = "sbP3";
            this.sbP3.Width = 10;
            // 
            // sbP4
            // 
            this.sbP4.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbP4.Name = "sbP4";
            this.sbP4.Width = 542;
            // 
            // sbSource
            // 
            this.sbSource.Dock = System.Windows.Forms.DockStyle.Top;
            this.sbSource.Location = new System.Drawing.Point(0, 0);
            this.sbSource.Name = "sbSource";
            this.sbSource.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbP1});
            this.sbSource.ShowPanels = true;
            this.sbSource.Size = new System.Drawing.Size(374, 24);
            this.sbSource.SizingGrip = false;
            this.sbSource.TabIndex = 0;
            this.sbSource.Text = "sdfgsf";
            // 
            // sbP1
            // 
            this.sbP1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbP1.Name = "sbP1";
            this.sbP1.Width = 552;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Controls.Add(this.btAcceptKnot);
            this.panel2.Controls.Add(this.btApplyKnot);
            this.panel2.Controls.Add(this.btCancel);
            this.panel2.Controls.Add(this.lbTest);
            this.panel2.Location = new System.Drawing.Point(199, 57);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(160, 128);
            this.panel2.TabIndex = 7;
            // 
            // panel5
            // 
            this.panel5.AutoScroll = true;
            this.panel5.AutoSize = true;
            this.panel5.Controls.Add(this.gbExtraParam);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(5, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(362, 245);
            this.panel5.TabIndex = 1;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.panel2);
            this.panel4.Controls.Add(this.panel6);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel4.Location = new System.Drawing.Point(5, 245);
            this.panel4.Name = "panel4";
            this.panel4.Padding = new System.Windows.Forms.Padding(5, 5, 0, 0);
            this.panel4.Size = new System.Drawing.Size(362, 185);
            this.panel4.TabIndex = 0;
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.pbKnotPic);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel6.Location = new System.Drawing.Point(5, 5);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(188, 180);
            this.panel6.TabIndex = 5;
            // 
            // panel7
            // 
            this.panel7.Controls.Add(this.lbKnotList);
            this.panel7.Controls.Add(this.plKnotList);
            this.panel7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel7.Location = new System.Drawing.Point(0, 0);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(374, 358);
            this.panel7.TabIndex = 6;
            // 
            // lbKnotList
            // 
            this.lbKnotList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbKnotList.Location = new System.Drawing.Point(0, 24);
            this.lbKnotList.Name = "lbKnotList";
            this.lbKnotList.Size = new System.Drawing.Size(374, 329);
            this.lbKnotList.TabIndex = 3;
            this.lbKnotList.SelectedIndexChanged += new System.EventHandler(this.lbKnotList_SelectedIndexChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel5);
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel3.Location = new System.Drawing.Point(374, 0);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
            this.panel3.Size = new System.Drawing.Size(367, 430);
            this.panel3.TabIndex = 3;
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this.panel7);
            this.panel8.Controls.Add(this.plStatus);
            this.panel8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel8.Location = new System.Drawing.Point(0, 0);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(374, 430);
            this.panel8.TabIndex = 7;
            // 
            // KnotChooser
            // 
            this.Controls.Add(this.panel8);
            this.Controls.Add(this.panel3);
            this.Name = "KnotChooser";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.Size = new System.Drawing.Size(741, 435);
            this.Enter += new System.EventHandler(this.KnotChooser_Enter);
            this.plKnotList.ResumeLayout(false);
            this.plKnotList.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbKnotPic)).EndInit();
            this.plStatus.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sbP2_)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbP2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbP3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbP4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbP1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel4.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel8.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// при закрытии формы сбрасывает ссылку на нее
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KnotChooserForm_Closed(object sender, EventArgs e)
        {
            // The next access to KnotChooserForm then builds and wires a new form.
            _KnotChooserForm = null;
        }

        /// <summary>
        /// Принимает узел, записывает его Id в Father.
        /// </summary>
        private void btAcceptKnot_Click(object sender, EventArgs e)
        {
            // Writes the KnotID first, then hides, so the value is stored even though the form
            // stays alive.
            btApplyKnot_Click(sender, e);
            HideKnotChooser();
        }
        private void btApplyKnot_Click(object sender, EventArgs e)
        {
            // No current knot stores "0" as the point's KnotID; otherwise the current row's KnotID
            // is stored as text.
            if (cMKnot.Position == -1)
            {
                Father[currentKnot, "KnotID"] = "0";
            }
            else
            {
                Father[currentKnot, "KnotID"] = ((DataRowView)cMKnot.Current)["KnotID"].ToString();
            }
        }
        /// <summary>
        /// Recomputes the coefficients for the current knot through the point's Knot object and
        /// shows one line per two-point element in lbTest, then updates the picture and the form
        /// title from the same result.
        /// </summary>
        private void RecalcKmc()
        {
            if (cMKnot.Position != -1)
            {
                lbTest.Text = ""; 
                ListDictionary ld ;
                // The current row's KnotID is converted to text for dzetaShot.
                object KnotIdobj = ((DataRowView)cMKnot.Current)["KnotID"];
                try
                {
                    ld = ((Knot)Father[currentKnot, "Knot"]).dzetaShot(KnotIdobj.ToString(), false);
                    
                    // A null result means the knot could not be computed, so the text says so and
                    // the picture is cleared.
                    if (ld == null)
                    { 
                        lbTest.Text = "Узел не определен";
                        picName = "";
                    }
                    else
                    {
                        #region dzeta
                        TwoBindPointElement element;
                        float z;
                        foreach (DictionaryEntry de in ld)
                        {
                            element = de.Key as TwoBindPointElement;
                            if (element != null)
                            {
                                // DBNull becomes NaN so the value still formats, and the unit is
                                // then left off.
                                z = de.Value is System.DBNull ? float.NaN : Convert.ToSingle(de.Value);
                                // An element numbered 3 with sub-number 1 and value 12.34 gives
                                // the line "№3.1: Z= 12.3 Па".
                                lbTest.Text += string.Format(Chief.numberFormatInfo,
                                    "№{0}.{1}: Z= {2:0.0} {3}\n",
                                    element.number, element.subNumber(), 
                                    z,
                                    float.IsNaN(z)?"":"Па");
                            }
                        }
                        #endregion
                        
                        // Reusing picName loads the new picture only when the name differs from
                        // the one already shown.
                        picName = Convert.ToString(ld["KnotPic"]);

                        #region title
                        string title = Convert.ToString(ld["Description"]);
                        string specification = Convert.ToString(ld["Specification"]);
                        // A "||" in the specification marks a line break, and only the first line
                        // goes into the title: "A||B" adds "A".
                        specification = specification.Replace("||", "\n");
                        string [] specLines =specification.Split("\n".ToCharArray());
                        if (title != "")
                        {
                            KnotChooserForm.Text = "Выбор узла: " + title + " " + specLines[0];
                        }
                        #endregion
                    }
                }
                catch(Exception ex)
                {
                    // On failure, the lines built so far stay and the marker is appended after
                    // them.
                    lbTest.Text += "/не удалось/";
                    
                    CtrlUser.Instance.RaiseStatusMessageOccur(ex.Message);
                }
            }
        }

        private void lbKnotList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Moving the knot cursor fires its CurrentChanged, which flags the parameter rows for
            // the idle rebuild; the comparison avoids moving the cursor to where it already is.
            if (cMKnot.Position != lbKnotList.SelectedIndex)
            { cMKnot.Position = lbKnotList.SelectedIndex; }
        }

        /// <summary>
        /// Hides without writing anything, so the point keeps its previous KnotID.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        { 
            HideKnotChooser(); 
        }

        /// <summary>
        /// Keeps the picture's aspect ratio when the picture window is resized by deriving the
        /// PictureBox height from its width.
        /// </summary>
        private void KmcPicForm_Resize(object sender, EventArgs e)
        {
            var f = sender as Form; if (f == null) return;
            
            for (int i = 0; i < f.Controls.Count; i++)
            {
                Control c = f.Controls[i];
                if (c.Name == "pb")
                {
                    PictureBox pb = c as PictureBox;
                    try
                    {
                        double doubleWidth = Convert.ToDouble(pb.Image.Width);
                        double doubleHeight = Convert.ToDouble(pb.Image.Height);
                        // An 800 by 400 image gives a scale of 2, so a box 600 pixels wide becomes
                        // 300 high. A box without an image throws, and the exception is ignored.
                        double imageScale = doubleWidth / doubleHeight;
                        pb.Height = Convert.ToInt32(pb.Width / imageScale);
                    }
                    catch (Exception) { };
                }
            };
        }

        /// <summary>
        /// LeftButton - покажет рисунок-источник с префиксом "_", RightButton - покажет сам рисунок узла
        /// </summary>
        private void pbKnotPic_Click(object sender, EventArgs e)
        {
            GC.Collect();
            // Each click opens a new independent window holding one PictureBox docked at the top.
            Form picForm = new Form();
            picForm.MaximizeBox = false;
            picForm.MinimizeBox = false;
            picForm.AutoScroll = true;
            PictureBox pb = new PictureBox();
            pb.BorderStyle = BorderStyle.FixedSingle;
            pb.Dock = DockStyle.Top;
            pb.Name = "pb";
            pb.SizeMode = PictureBoxSizeMode.StretchImage;
            pb.TabIndex = 1;
            pb.TabStop = false;
            picForm.Controls.Add(pb);

            string picFile = "";
            string fileName = "";
            string dir = "";
            picForm.Text = "Не найден файл-картинка источника вычислений";
            try
            {
                // picName may include a subfolder; it is split so the "_" prefix can be put in
                // front of the file name alone.
                fileName = Path.GetFileName(picName);
                dir = Path.GetDirectoryName(picName) + Path.DirectorySeparatorChar;
            }
            catch (Exception) { }

            // The right button shows the knot picture itself; any other button looks for the
            // source picture, whose file name starts with "_".
            if ((e as MouseEventArgs).Button == MouseButtons.Right)
            {
                picFile = picPath + dir + fileName;
            }
            else
            {
                // Leading segments up to each "_" are dropped until a match exists: for "b_c.png"
                // it tries "_b_c.png", then "_c.png", and stops once no "_" remains.
                while (!File.Exists(picPath + dir + "_" + fileName) && fileName.IndexOf("_") != -1)
                {
                    fileName = fileName.Remove(0, fileName.IndexOf("_") + 1);
                }
                picFile = picPath + dir + "_" + fileName;			
            }

            if (File.Exists(picFile))
            {
                try
                {
                    pb.Image = Image.FromFile(picFile);
                    picForm.Text = "Источник для вычисления параметров узла" ;
                }
                catch { pb.Image = null;
                    picForm.Text = "Графический формат не поддерживается: файл <"+picFile+">";
                }
                // The aspect ratio is kept from the first resize on, including the sizing steps
                // below.
                picForm.Resize += new EventHandler(KmcPicForm_Resize);
                if (pb.Image != null)
                {
                    picForm.ClientSize = new Size(pb.Image.Width, pb.Image.Height);
                    // The window is first sized to the image, then limited to 640 by 480 when
                    // either outer dimension is larger, then shrunk to the box if the box is
                    // shorter than the client area.
                    if (picForm.Width > 640 || picForm.Height > 480)
                    { picForm.ClientSize = new Size(640, 480); }
                    if (picForm.ClientSize.Height > pb.Height)
                    { picForm.ClientSize = new Size(pb.Width, pb.Height); }
                }
            }
            else { pb.Image = null; }
            picForm.Show();
        }

        /// <summary>
        /// Empty handler kept for the Enter event.
        /// </summary>
        private void KnotChooser_Enter(object sender, EventArgs e)
        {

        }
        #region Classes
            /// <summary>
            /// One parameter row: a default checkbox, a text box and, for rows with a source list,
            /// a combo that shares the text box position.
            /// </summary>
            private class ExtraParamCtrl
            {
                /// <summary>
                /// Name from the "name" column; it is the key into the knot's parameter dictionary,
                /// and a trailing "_" or "_Parameters_" changes how the row behaves.
                /// </summary>
                public string paramName;
                /// <summary>
                /// Name of another parameter whose SValue supplies the combo items; empty when the
                /// row has no combo.
                /// </summary>
                public string SourceList;
                public TextBox tb;
                public ComboBox cbx;
                public CheckBox cb;

                /// <summary>
                /// Copies the committed item into Text, which the binder watches through
                /// TextChanged.
                /// </summary>
                public void cbx_SelectionChangeCommitted(object sender, EventArgs e)
                {
                ComboBox cb = sender as ComboBox;
                cb.Text = Convert.ToString(cb.SelectedItem);
            }

                #region параметры для комбобокса
                private object _Tag;
                public PropertyManager propertyManager = null;
                public PropertyManager labelPropertyManager = null;
                public object Tag
            {
                get
                {
                    return null;
                }
                // Bound to the source parameter's SValue; when that value is an XPathNavigator,
                // the combo is filled with the Description attribute of each child that has one.
                // Any other value only empties the list.
                set
                {
                    _Tag = value;
                    cbx.BeginUpdate();
                    cbx.Items.Clear();
                    XPathNavigator xn = _Tag as XPathNavigator;
                    if (xn != null)
                    {
                        XPathNodeIterator xi = xn.Select("*[@Description]");
                        int index = 0;
                        while (xi.MoveNext())
                        {
                            cbx.Items.Add(xi.Current.GetAttribute("Description", ""));
                            // A child with a non-empty Selected attribute becomes the selected
                            // item; when several have it, the last one wins.
                            if (xi.Current.GetAttribute("Selected", "") != "")
                                cbx.SelectedIndex = index;
                            ++index;
                        }
                    }
                    cbx.EndUpdate();
                }
                }
                #endregion

                #region конструктор
                
                /// <summary>
                /// Все контролы движутся строго сверху вниз
                /// </summary>
                /// <param name="dvi"></param>
                /// <param name="index"></param>
                /// <param name="container"></param>
                public ExtraParamCtrl(DataRowView dvi, ref int index, Control container)
                {
                    const int rowHeight = 26;
                    // Rows are 26 pixels apart and start one row down: index 0 sits at y 26 and
                    // index 2 at y 78.
                    int top = index * rowHeight;

                    paramName = Convert.ToString(dvi["name"]);

                    cb = new CheckBox();
                    
                    // The last character of the name is read, so an empty name throws here.
                    char lastChar = Char.Parse( paramName.Substring(paramName.Length-1,1));

                    // A name ending in "_" locks the checkbox, so that parameter always stays on
                    // its default.
                    if (lastChar.ToString() == "_") //Параметры по умолчанию это логично, для тех параметров имя которых оканчивается на _
                        { cb.Enabled = false; }
                    // New rows start on the default with a read-only text box; FillParamList then
                    // binds Checked to the parameter's real Default.
                    cb.Checked = true;
                    cb.CheckState = CheckState.Checked;
                    tb = new TextBox();
                    tb.ReadOnly = true;
                    //cb
                    cb.Location = new System.Drawing.Point(8, rowHeight + top);
                    cb.Size = new System.Drawing.Size(150, rowHeight);
                    // Tab order alternates per visible row: the checkbox gets 2 × index and its
                    // value control 2 × index + 1.
                    cb.TabIndex = 2 * index;
                    cb.Text = Convert.ToString(dvi["Description"]);
                    if (cb.Text == "") cb.Text = paramName;
                    cb.Name = "cb" + paramName;

                    tb.Name = "tb" + paramName;

                    SourceList = Convert.ToString(dvi["SourceList"]);
                    if (SourceList != "") //Есть параметры - источники
                    {
                        // The combo is added before the text box so that both exist in the
                        // container with the same location; FillParamList decides which one is in
                        // front.
                        cbx = new ComboBox();
                        cbx.SelectionChangeCommitted += new EventHandler(cbx_SelectionChangeCommitted);
                        cbx.Location = new System.Drawing.Point(150, rowHeight + top);
                        cbx.Name = "cbx" + paramName;
                        cbx.Size = new System.Drawing.Size(180, 20);
                        cbx.TabIndex = 2 * index + 1;
                        cbx.Text = "";
                        container.Controls.AddRange(new Control[] { cbx });
                    }
                    //tb
                    tb.Location = new System.Drawing.Point(150, rowHeight + top);
                    tb.Size = new System.Drawing.Size(180, 20);
                    tb.TabIndex = 2 * index + 1;
                    tb.Text = "";

                    // "_Parameters_" rows are hidden and do not advance the index, so the next row
                    // takes the same position.
                    if (paramName.EndsWith("_Parameters_"))
                    {
                        cb.Visible = false;
                        tb.Visible = false;
                    }
                    else
                        ++index;

                    // The new controls are added to the container passed in, which is gbExtraParam
                    // in FillParamList.
                    container.Controls.AddRange(new Control[] { tb, cb });
                }
                #endregion
            }


            /// <summary>
            /// Plain form type used as the host window of the chooser.
            /// </summary>
            public class knotChooserForm : Form
            {
                public knotChooserForm(): base() { }
            
            }
            /// <summary>
            /// Plain label subclass with no added behaviour.
            /// </summary>
            public class MyLabel : System.Windows.Forms.Label
            {
                public MyLabel() : base() { }
            }
        #endregion
    }
}

/*
 * A labelled text field bound to one data column, which converts between stored numbers and the
 * text the user sees and edits. Subscribe attaches a Binding whose Format handler divides the
 * stored value by multiplier for display, and whose Parse handler multiplies the typed value back
 * before storing. numericType picks the conversion branch and must be set before the binding first
 * formats. Conversion errors are reported through CtrlUser as status messages that include
 * description. The two subclasses only adjust the layout, and NumericList lays a drop-down list
 * under the text field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ZENNEFEN;

namespace PRESENTATION
{
        /// <summary>
        /// Only NumericFloat, NumericUint and NumericStr have conversion branches. Any other mode,
        /// including the default NumericUndef of an unset field, reaches the default case and
        /// throws ExProgrammer when a value is converted.
        /// </summary>
        public enum NumericType
        {
            NumericUndef,
            NumericFloat,
            NumericUint,
            NumericStr,
            FloatOrVoid,
            StringDotInt
        };

    public class BaseNumeric : UserControl
    {
        public event P.SomeChanging1 externalObserver;

        /// <summary>
        /// Lets outside code raise externalObserver, passing o unchanged to every subscribed
        /// handler.
        /// </summary>
        public void RaiseExternalObserver(Object o)
        {
            externalObserver(o);

        }

        /// <summary>
        /// Inserted between angle brackets into the status messages shown when a value cannot be
        /// displayed or parsed.
        /// </summary>
        protected string _description;
        // что это: какой параметр: IOB_name: IP1
        // отображается при переполнении 
        public string description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Passed to ToString when the value is displayed, for example "0.000" shows 1.5 as
        /// "1.500".
        /// </summary>
        protected string _OutputFormat;
        /// <summary>
        /// формат вывода значения в текстовом представлении например: "0.000"
        /// специальные знаки в "c# ".ToString(format provider) в System.Globalization
        /// </summary>
        public string OutputFormat
        {
            get { return _OutputFormat; }
            set { _OutputFormat = value; }
        }

        protected NumericType _numericType;
        /// <summary>
        /// текущий режим: float, uint (double НЕ поддерживается === для совместимости с БД) 
        /// типа отображения значения
        /// </summary>
        public NumericType numericType
        {
            get { return _numericType; }
            set { _numericType = value; }
        }

        /// <summary>
        /// The bound property: reads and writes the inner TextBox text directly.
        /// </summary>
        public string NumericControlText
        {
            get { return NumericControl.Text; }
            set { NumericControl.Text = value; }
        }


        public virtual void Subscribe(object t, string columnName)
        {
            // Binds NumericControlText to columnName on t. Format converts the source value to
            // display text and Parse converts edited text back to the source type.
            Binding binding = new Binding("NumericControlText", t, columnName);
            binding.Parse += new System.Windows.Forms.ConvertEventHandler(this.StringToNumeric);
            binding.Format += new System.Windows.Forms.ConvertEventHandler(this.NumericToString);
            // Clearing first keeps at most one binding on the control, so calling Subscribe again
            // rebinds it.
            this.DataBindings.Clear();
            this.DataBindings.Add(binding);

        }

        private void NumericToString(object sender, ConvertEventArgs cevent)
        {
            // Only conversions to string are handled; for any other target the value passes
            // through unchanged.
            if (cevent.DesiredType != typeof(System.String))
                return;
            // A fresh NumberFormatInfo with "." as the decimal separator, so display does not
            // follow the current culture.
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";
            switch (numericType)
            {
                case NumericType.NumericFloat:
                    try
                    {
                        // The unboxing succeeds only if the source holds a float. Stored 150 with
                        // multiplier 100 and format "0.000" shows "1.500". On any exception the
                        // message is raised and the value stays as it was.
                        cevent.Value = ((float)cevent.Value / multiplier).ToString(OutputFormat, numberFormatInfo);
                    }
                    catch(Exception e)
                    {
                        ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка при отображении значения\n"  +
                            "Источник: " + "<" + description + ">" + "\n" + e.Message);
                    }
                    break;
                case NumericType.NumericUint:
                    try
                    {
                        // The division keeps the fraction: stored 12345 with multiplier 100
                        // shows as 123.45.
                        cevent.Value = ((UInt32)cevent.Value / (double)multiplier).ToString(OutputFormat, numberFormatInfo);
                    }
                    catch (Exception e)
                    {
                        ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Ошибка при отображении значения\n" +
                            "Источник: " + "<" + description + ">" + "\n" + e.Message);
                    }
                    break;
                case NumericType.NumericStr:
                    cevent.Value = cevent.Value.ToString();
                    break;
                default:
                    throw new ZENNEFEN.ExProgrammer("Не задан тип числового значения");
            }
        }


        private void StringToNumeric(object sender, ConvertEventArgs cevent)
        {
            switch (numericType)
            {
                case NumericType.NumericFloat:
                        // When the binding does not want the mode's numeric type, the handler
                        // returns and leaves the text as it is.
                        if (cevent.DesiredType != typeof(System.Single))
                            return;
                    break;
                case NumericType.NumericUint:
                        if (cevent.DesiredType != typeof(System.UInt32))
                        return;
                    break;
                case NumericType.NumericStr:
                    cevent.Value = cevent.Value.ToString();
                    break;
            }

            object parsed;
            // Failed parsing leaves parsed null, so the binding then receives null.
            StringToNumeric(out parsed, cevent.Value.ToString());
            cevent.Value = parsed;
        }

        /// <summary>
        /// Для float:
        /// на форме данные отображаются float (строка вида "100,00").
        /// При записи числового значения в базу данных, для того чтобы ошибка округления строки вида "100,00"
        /// не искажала значение, число умножается на multiplier перед записью. При чтении делится на multiplier
        /// </summary>
        /// <param name="objectValue"></param>
        /// <param name="stringValue"></param>
        private void StringToNumeric(out Object objectValue, string stringValue)
        {
            // Stays null when a numeric parse throws, because the catch blocks only report.
            objectValue = null;

            switch (numericType)
            {
                case NumericType.NumericFloat:
                        try
                        {
                            float myFloat;
                            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
                            numberFormatInfo.NumberDecimalSeparator = ".";
                            // A lone "." typed as the start of a number becomes "0." and parses to
                            // 0 instead of throwing. Input "1.5" with multiplier 100 gives 150.
                            myFloat = Convert.ToSingle(stringValue == "." ? "0." : stringValue ,numberFormatInfo);
                            myFloat *= multiplier; // умножать надо на... при записи в базу
                            objectValue = myFloat;
                        }
                        catch (Exception e)
                        {
                            ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Недопустимый ввод: требуется число.\n" +
                                "Источник: " + "<" + description + ">" + "\n" + e.Message);
                        }
                    break;
                case NumericType.NumericUint:
                        try
                        {
                            float number;
                            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
                            numberFormatInfo.NumberDecimalSeparator = ".";

                            // The text is parsed as float, scaled, then cast with checked. A
                            // result outside the UInt32 range throws OverflowException, which is
                            // caught and reported. Input "2.5" with multiplier 10 stores 25.
                            number = Convert.ToSingle(stringValue == "." ? "0." : stringValue, numberFormatInfo);

                            // умножать надо на... при записи в базу
                            objectValue = checked((UInt32)(number * multiplier));
                        }
                        catch (Exception e)
                        {
                            ZENNEFEN.CtrlUser.Instance.RaiseStatusMessageOccur("Недопустимый ввод: требуется число.\n" +
                                "Источник: " + "<" + description + ">" + "\n" + e.Message);
                        }
                    break;
                case NumericType.NumericStr:
                    objectValue = stringValue;
                    break;
                default:
                    throw new ZENNEFEN.ExProgrammer("Не задан тип числового значения");
            }
        }


        /// <summary>
        /// Scale between the shown and stored values: stored = shown * multiplier, shown = stored /
        /// multiplier. The default 1 stores the value as typed.
        /// </summary>
        public int multiplier = 1;


        public string lbTopText
        {
            get { return lbTop.Text; }

            set
            {
                // The label text is set before the null check, so it takes effect even when the
                // layout step is skipped.
                lbTop.Text = value;

                // this.NumericControl=null случается при загрузке From_SetParam, 
                //  видимо из-за BindingSource + ... 
                if (NumericControl == null)
                {
                    return;
                }

                // An empty top label shrinks the control to the text field's height; otherwise the
                // label's height is added.
                if (value == "")
                {
                    this.Height = NumericControl.Height;
                }
                else
                {
                    this.Height = NumericControl.Height + lbTop.Height;
                }
            }
        }

        public string lbLeftText
        {
            get { return lbLeft.Text; }
            set
            {
                lbLeft.Text = value;

                // An empty left label collapses its panel. A non-empty one gets its width from
                // lbLeft_Paint after the TextChanged flag is set.
                if (value == "")
                {
                    this.panel2.Width = 0;
                }
            }
        }



        public BaseNumeric()
        {
            // Builds the layout: panel2, docked left, holds lbLeft; panel1 fills the rest and
            // holds lbTop with the TextBox docked to its bottom.
            InitializeComponent();
            bool pt;
            pt = CommonUse.MyConfig.RunTime;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.NumericControl = new System.Windows.Forms.TextBox();
            this.lbTop = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lbLeft = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.NumericControl);
            this.panel1.Controls.Add(this.lbTop);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(96, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(104, 48);
            this.panel1.TabIndex = 0;
            // 
            // numericControl
            // 
            this.NumericControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.NumericControl.Location = new System.Drawing.Point(0, 28);
            this.NumericControl.Name = "NumericControl";
            this.NumericControl.Size = new System.Drawing.Size(104, 20);
            this.NumericControl.TabIndex = 1;
            // 
            // lbTop
            // 
            this.lbTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbTop.AutoSize = true;
            this.lbTop.Location = new System.Drawing.Point(8, 8);
            this.lbTop.Name = "lbTop";
            this.lbTop.Size = new System.Drawing.Size(82, 13);
            this.lbTop.TabIndex = 0;
            this.lbTop.Text = "верхняя метка";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lbLeft);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(96, 48);
            this.panel2.TabIndex = 1;
            // 
            // lbLeft
            // 
            this.lbLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbLeft.AutoSize = true;
            this.lbLeft.Location = new System.Drawing.Point(8, 32);
            this.lbLeft.Name = "lbLeft";
            this.lbLeft.Size = new System.Drawing.Size(82, 13);
            this.lbLeft.TabIndex = 0;
            this.lbLeft.Text = "верхняя метка";
            this.lbLeft.TextChanged += new EventHandler(lbLeft_TextChanged);
            this.lbLeft.Paint += new PaintEventHandler(lbLeft_Paint);

            // 
            // BaseNumeric
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "BaseNumeric";
            this.Size = new System.Drawing.Size(200, 48);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Public, so callers and subclasses can reach the TextBox directly, as NumericList does to
        /// hook its events.
        /// </summary>
        public System.Windows.Forms.TextBox NumericControl;
        protected System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.Panel panel2;
        public System.Windows.Forms.Label lbLeft;
        protected System.Windows.Forms.Label lbTop;
        private System.ComponentModel.Container components = null;

        #region OnTextChanged: чтобы не было ошибки в VS designer'е
        /// <summary>
        /// Public wrapper that raises the base TextChanged event for this control.
        /// </summary>
        public virtual void OnTextChanged1(EventArgs e)
        {
            base.OnTextChanged(e);
        }
        #endregion

        #region Расчет длин и корректировка левого лейбла (панели)

        /// <summary>
        /// Only sets a flag; the panel is resized on the next paint, where a Graphics object is
        /// available for measuring.
        /// </summary>
        protected void lbLeft_TextChanged(object sender, System.EventArgs e)
        {
            IsLabelChanged = true;
        }
        /// <summary>
        /// Set by a text change and cleared by the first paint that remeasures, so each change
        /// resizes the panel once.
        /// </summary>
        protected bool IsLabelChanged = false;
        private void lbLeft_Paint(object sender, PaintEventArgs e)
        {
            if (IsLabelChanged)
            {
                //Размер панели изменился, высота заполняется по parent, а длина - относительно размера лейбла
                IsLabelChanged = false;
                // Spaces are replaced with "|" so that they, including trailing ones, count toward
                // the measured width.
                string str = lbLeft.Text.Replace(" ", "|");
                Font fnt = lbLeft.Font;
                SizeF sz = e.Graphics.MeasureString(str, fnt);
                // Adds 3 pixels of margin to the measured text width. Invalidate then repaints the
                // control with the new width.
                this.panel2.Width = (int)sz.Width + 3;
                this.Invalidate();
            }
        }
        #endregion
    }


    /// <summary>
    /// The same field with a ComboBox stacked in panel1 at the TextBox's place and size. A right
    /// click on the text opens the list. The base constructor runs first, so this
    /// InitializeComponent adjusts panels and labels that already exist.
    /// </summary>
    public class NumericList : BaseNumeric
    { public System.Windows.Forms.ComboBox comboBox;
        #region NumericList.Designer.cs
        private System.ComponentModel.IContainer components;
        public NumericList()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBox = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.NumericControl.Size = new System.Drawing.Size(128, 20);
            this.NumericControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.NumericControl_MouseDown);
            // Правая кнопка открывает список; свое меню поля (его показывает Mono) перекрыло бы список.
            this.NumericControl.ContextMenu = new System.Windows.Forms.ContextMenu();
            this.NumericControl.SizeChanged += new System.EventHandler(this.NumericControl_SizeChanged);
            this.NumericControl.LocationChanged += new System.EventHandler(this.NumericControl_LocationChanged);
            this.NumericControl.MouseLeave += new System.EventHandler(this.NumericControl_MouseLeave);
            //
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.comboBox});
            //
            this.panel1.Location = new System.Drawing.Point(72, 0);
            this.panel1.Size = new System.Drawing.Size(128, 48);
            this.panel2.Size = new System.Drawing.Size(72, 48);
            this.lbLeft.Location = new System.Drawing.Point(2, 32);
            this.lbLeft.Size = new System.Drawing.Size(70, 13);
            this.lbLeft.Text = "левая метка";
            this.lbTop.Location = new System.Drawing.Point(0, 9);
            // 
            // comboBox
            // 
            this.comboBox.BackColor = System.Drawing.SystemColors.Window;
            this.comboBox.Location = new System.Drawing.Point(0, 27);
            this.comboBox.Name = "comboBox";
            this.comboBox.Size = new System.Drawing.Size(112, 21);
            this.comboBox.TabIndex = 1;
            this.comboBox.MouseEnter += new System.EventHandler(this.comboBox_MouseEnter);
            // 
            // NumericList
            //
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.panel1, this.panel2 });
            this.lbLeftText = "левая метка";
            this.Name = "NumericList";
            this.Size = new System.Drawing.Size(184, 48);
            this.Load += new System.EventHandler(this.NumericList_Load);
            this.LocationChanged += new System.EventHandler(this.NumericList_LocationChanged);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Only the right button opens the list; other buttons keep normal text editing.
        /// </summary>
        private void NumericControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.comboBox.DroppedDown = true;
            }
        }

        private void NumericControl_MouseLeave(object sender, EventArgs e)
        {
            // Restores the arrow cursor when the pointer leaves the text field.
            this.Cursor = System.Windows.Forms.Cursors.Arrow;
        }
        private void comboBox_MouseEnter(object sender, EventArgs e)
        {
        }

        private void NumericList_Load(object sender, EventArgs e)
        {
            // Под Mono окно списка, созданное после текстового поля, ложится поверх него;
            // заново показанное поле встает над списком.
            NumericControl.Hide();
            NumericControl.Show();
        }
        private void NumericList_LocationChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Keeps the list at the same place as the text field, so it stays hidden behind it.
        /// </summary>
        private void NumericControl_LocationChanged(object sender, EventArgs e)
        {
            this.comboBox.Location = NumericControl.Location;
        }

        /// <summary>
        /// Keeps the list the same size as the text field.
        /// </summary>
        private void NumericControl_SizeChanged(object sender, EventArgs e)
        {
            comboBox.Size = NumericControl.Size;
        }
        #endregion NumericList.Designer.cs
    }



    /// <summary>
    /// The plain field: it keeps the base conversions and only resizes the panels and moves the
    /// labels, which the base constructor has already created.
    /// </summary>
    public class SomeNumeric : BaseNumeric
    {
        #region numericControl1.Designer.cs
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        public SomeNumeric()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(72, 0);
            this.panel1.Size = new System.Drawing.Size(112, 48);
            this.panel2.Size = new System.Drawing.Size(72, 48);
            this.lbLeft.Location = new System.Drawing.Point(2, 32);
            this.lbLeft.Size = new System.Drawing.Size(70, 13);
            this.lbLeft.Text = "левая метка";
            this.lbTop.Location = new System.Drawing.Point(0, 9);
            //
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.panel1, this.panel2 });
            this.lbLeftText = "левая метка";
            // 
            // SomeNumeric
            // 
            this.Name = "SomeNumeric";
            this.Size = new System.Drawing.Size(184, 48);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);

            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }


}

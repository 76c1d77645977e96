using ZENNEFEN;

namespace PRESENTATION
{
    partial class Filter
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.btClose = new System.Windows.Forms.Button();
            this.btSelectChain = new System.Windows.Forms.Button();
            this.btSelectAll = new System.Windows.Forms.Button();
            this.btUnselectAll = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.lbFar = new System.Windows.Forms.Label();
            this.lbQQ = new System.Windows.Forms.Label();
            this.lbResultCount = new System.Windows.Forms.Label();
            this.btOk = new System.Windows.Forms.Button();
            this.cbFar = new System.Windows.Forms.CheckBox();
            this.cbQtoQ = new System.Windows.Forms.CheckBox();
            this.cbFixedCutOut = new System.Windows.Forms.CheckBox();
            this.cbQ = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbAdd = new System.Windows.Forms.CheckBox();
            this.rbUnselect = new System.Windows.Forms.RadioButton();
            this.rbSelect = new System.Windows.Forms.RadioButton();
            this.cbKnotContainText = new System.Windows.Forms.CheckBox();
            this.snFarto = new SomeNumeric();
            this.snQtoQto = new SomeNumeric();
            this.snQto = new SomeNumeric();
            this.snKnotContainText = new SomeNumeric();
            this.snFixedCutOut = new SomeNumeric();
            this.snFarfrom = new SomeNumeric();
            this.snQtoQfrom = new SomeNumeric();
            this.snQfrom = new SomeNumeric();
            this.panel1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btClose);
            this.panel1.Controls.Add(this.btSelectChain);
            this.panel1.Controls.Add(this.btSelectAll);
            this.panel1.Controls.Add(this.btUnselectAll);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 218);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(373, 86);
            this.panel1.TabIndex = 0;
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point(284, 23);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(82, 54);
            this.btClose.TabIndex = 4;
            this.btClose.Text = "Закрыть";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btSelectChain
            // 
            this.btSelectChain.Location = new System.Drawing.Point(177, 23);
            this.btSelectChain.Name = "btSelectChain";
            this.btSelectChain.Size = new System.Drawing.Size(73, 55);
            this.btSelectChain.TabIndex = 4;
            this.btSelectChain.Text = "Выделить цепочку";
            this.btSelectChain.UseVisualStyleBackColor = true;
            this.btSelectChain.Click += new System.EventHandler(this.btSelectChain_Click);
            // 
            // btSelectAll
            // 
            this.btSelectAll.Location = new System.Drawing.Point(98, 22);
            this.btSelectAll.Name = "btSelectAll";
            this.btSelectAll.Size = new System.Drawing.Size(73, 55);
            this.btSelectAll.TabIndex = 4;
            this.btSelectAll.Text = "Выделить все участки";
            this.btSelectAll.UseVisualStyleBackColor = true;
            this.btSelectAll.Click += new System.EventHandler(this.btSelectAll_Click);
            // 
            // btUnselectAll
            // 
            this.btUnselectAll.Location = new System.Drawing.Point(18, 22);
            this.btUnselectAll.Name = "btUnselectAll";
            this.btUnselectAll.Size = new System.Drawing.Size(74, 55);
            this.btUnselectAll.TabIndex = 4;
            this.btUnselectAll.Text = "Снять все выделения";
            this.btUnselectAll.UseVisualStyleBackColor = true;
            this.btUnselectAll.Click += new System.EventHandler(this.btUnselectAll_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(15, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "без условий:";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(373, 218);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.lbFar);
            this.tabPage1.Controls.Add(this.lbQQ);
            this.tabPage1.Controls.Add(this.lbResultCount);
            this.tabPage1.Controls.Add(this.btOk);
            this.tabPage1.Controls.Add(this.snFarto);
            this.tabPage1.Controls.Add(this.snQtoQto);
            this.tabPage1.Controls.Add(this.snQto);
            this.tabPage1.Controls.Add(this.snKnotContainText);
            this.tabPage1.Controls.Add(this.snFixedCutOut);
            this.tabPage1.Controls.Add(this.snFarfrom);
            this.tabPage1.Controls.Add(this.snQtoQfrom);
            this.tabPage1.Controls.Add(this.snQfrom);
            this.tabPage1.Controls.Add(this.cbFar);
            this.tabPage1.Controls.Add(this.cbQtoQ);
            this.tabPage1.Controls.Add(this.cbKnotContainText);
            this.tabPage1.Controls.Add(this.cbFixedCutOut);
            this.tabPage1.Controls.Add(this.cbQ);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(365, 192);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "по участкам";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // lbFar
            // 
            this.lbFar.AutoSize = true;
            this.lbFar.Location = new System.Drawing.Point(98, 123);
            this.lbFar.Name = "lbFar";
            this.lbFar.Size = new System.Drawing.Size(13, 13);
            this.lbFar.TabIndex = 6;
            this.lbFar.Text = "()";
            // 
            // lbQQ
            // 
            this.lbQQ.AutoSize = true;
            this.lbQQ.Location = new System.Drawing.Point(98, 100);
            this.lbQQ.Name = "lbQQ";
            this.lbQQ.Size = new System.Drawing.Size(13, 13);
            this.lbQQ.TabIndex = 6;
            this.lbQQ.Text = "()";
            // 
            // lbResultCount
            // 
            this.lbResultCount.Location = new System.Drawing.Point(245, 17);
            this.lbResultCount.Name = "lbResultCount";
            this.lbResultCount.Size = new System.Drawing.Size(85, 26);
            this.lbResultCount.TabIndex = 5;
            this.lbResultCount.Text = "Найдено участков:";
            // 
            // btOk
            // 
            this.btOk.Location = new System.Drawing.Point(280, 73);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(82, 83);
            this.btOk.TabIndex = 4;
            this.btOk.Text = "Выполнить";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btApplyFilter);
            // 
            // cbFar
            // 
            this.cbFar.AutoSize = true;
            this.cbFar.Location = new System.Drawing.Point(14, 122);
            this.cbFar.Name = "cbFar";
            this.cbFar.Size = new System.Drawing.Size(82, 17);
            this.cbFar.TabIndex = 2;
            this.cbFar.Text = "Дальность";
            this.cbFar.UseVisualStyleBackColor = true;
            // 
            // cbQtoQ
            // 
            this.cbQtoQ.AutoSize = true;
            this.cbQtoQ.Location = new System.Drawing.Point(14, 99);
            this.cbQtoQ.Name = "cbQtoQ";
            this.cbQtoQ.Size = new System.Drawing.Size(88, 17);
            this.cbQtoQ.TabIndex = 2;
            this.cbQtoQ.Text = "Qуч/Qств[%]";
            this.cbQtoQ.UseVisualStyleBackColor = true;
            // 
            // cbFixedCutOut
            // 
            this.cbFixedCutOut.AutoSize = true;
            this.cbFixedCutOut.Location = new System.Drawing.Point(14, 145);
            this.cbFixedCutOut.Name = "cbFixedCutOut";
            this.cbFixedCutOut.Size = new System.Drawing.Size(163, 17);
            this.cbFixedCutOut.TabIndex = 2;
            this.cbFixedCutOut.Text = "Зафиксированное сечение";
            this.cbFixedCutOut.UseVisualStyleBackColor = true;
            this.cbFixedCutOut.CheckedChanged += new System.EventHandler(this.cbFixedCutOut_CheckedChanged);
            // 
            // cbQ
            // 
            this.cbQ.AutoSize = true;
            this.cbQ.Location = new System.Drawing.Point(14, 76);
            this.cbQ.Name = "cbQ";
            this.cbQ.Size = new System.Drawing.Size(64, 17);
            this.cbQ.TabIndex = 2;
            this.cbQ.Text = "Q[м3/ч]";
            this.cbQ.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(11, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(261, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "при выполнении всех выбранных условий:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbAdd);
            this.groupBox1.Controls.Add(this.rbUnselect);
            this.groupBox1.Controls.Add(this.rbSelect);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(239, 52);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // cbAdd
            // 
            this.cbAdd.Location = new System.Drawing.Point(136, 6);
            this.cbAdd.Name = "cbAdd";
            this.cbAdd.Size = new System.Drawing.Size(100, 45);
            this.cbAdd.TabIndex = 1;
            this.cbAdd.Text = "добавить к текущему выделению";
            this.cbAdd.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.cbAdd.UseVisualStyleBackColor = true;
            // 
            // rbUnselect
            // 
            this.rbUnselect.AutoSize = true;
            this.rbUnselect.Location = new System.Drawing.Point(11, 28);
            this.rbUnselect.Name = "rbUnselect";
            this.rbUnselect.Size = new System.Drawing.Size(113, 17);
            this.rbUnselect.TabIndex = 0;
            this.rbUnselect.TabStop = true;
            this.rbUnselect.Text = "снять выделение";
            this.rbUnselect.UseVisualStyleBackColor = true;
            // 
            // rbSelect
            // 
            this.rbSelect.AutoSize = true;
            this.rbSelect.Location = new System.Drawing.Point(11, 9);
            this.rbSelect.Name = "rbSelect";
            this.rbSelect.Size = new System.Drawing.Size(74, 17);
            this.rbSelect.TabIndex = 0;
            this.rbSelect.TabStop = true;
            this.rbSelect.Text = "выделить";
            this.rbSelect.UseVisualStyleBackColor = true;
            // 
            // cbKnotContainText
            // 
            this.cbKnotContainText.AutoSize = true;
            this.cbKnotContainText.Location = new System.Drawing.Point(14, 167);
            this.cbKnotContainText.Name = "cbKnotContainText";
            this.cbKnotContainText.Size = new System.Drawing.Size(194, 17);
            this.cbKnotContainText.TabIndex = 2;
            this.cbKnotContainText.Text = "Параметры узла содержат текст";
            this.cbKnotContainText.UseVisualStyleBackColor = true;
            this.cbKnotContainText.CheckedChanged += new System.EventHandler(this.cbFixedCutOut_CheckedChanged);
            // 
            // snFarto
            // 
            this.snFarto.description = null;
            this.snFarto.lbLeftText = "до";
            this.snFarto.lbTopText = "";
            this.snFarto.Location = new System.Drawing.Point(209, 119);
            this.snFarto.Name = "snFarto";
            this.snFarto.NumericControlText = "";
            this.snFarto.numericType = NumericType.NumericUint;
            this.snFarto.OutputFormat = null;
            this.snFarto.Size = new System.Drawing.Size(66, 20);
            this.snFarto.TabIndex = 3;
            // 
            // snQtoQto
            // 
            this.snQtoQto.description = null;
            this.snQtoQto.lbLeftText = "до";
            this.snQtoQto.lbTopText = "";
            this.snQtoQto.Location = new System.Drawing.Point(209, 96);
            this.snQtoQto.Name = "snQtoQto";
            this.snQtoQto.NumericControlText = "";
            this.snQtoQto.numericType = NumericType.NumericFloat;
            this.snQtoQto.OutputFormat = null;
            this.snQtoQto.Size = new System.Drawing.Size(66, 20);
            this.snQtoQto.TabIndex = 3;
            // 
            // snQto
            // 
            this.snQto.description = null;
            this.snQto.lbLeftText = "до";
            this.snQto.lbTopText = "";
            this.snQto.Location = new System.Drawing.Point(209, 73);
            this.snQto.Name = "snQto";
            this.snQto.NumericControlText = "";
            this.snQto.numericType = NumericType.NumericFloat;
            this.snQto.OutputFormat = null;
            this.snQto.Size = new System.Drawing.Size(66, 20);
            this.snQto.TabIndex = 3;
            // 
            // snKnotContainText
            // 
            this.snKnotContainText.description = null;
            this.snKnotContainText.lbLeftText = "";
            this.snKnotContainText.lbTopText = "";
            this.snKnotContainText.Location = new System.Drawing.Point(209, 165);
            this.snKnotContainText.Name = "snKnotContainText";
            this.snKnotContainText.NumericControlText = "";
            this.snKnotContainText.numericType = NumericType.NumericStr;
            this.snKnotContainText.OutputFormat = null;
            this.snKnotContainText.Size = new System.Drawing.Size(153, 20);
            this.snKnotContainText.TabIndex = 3;
            // 
            // snFixedCutOut
            // 
            this.snFixedCutOut.description = null;
            this.snFixedCutOut.lbLeftText = "fake";
            this.snFixedCutOut.lbTopText = "";
            this.snFixedCutOut.Location = new System.Drawing.Point(180, 142);
            this.snFixedCutOut.Name = "snFixedCutOut";
            this.snFixedCutOut.NumericControlText = "";
            this.snFixedCutOut.numericType = NumericType.NumericUint;
            this.snFixedCutOut.OutputFormat = null;
            this.snFixedCutOut.Size = new System.Drawing.Size(66, 20);
            this.snFixedCutOut.TabIndex = 3;
            this.snFixedCutOut.Visible = false;
            // 
            // snFarfrom
            // 
            this.snFarfrom.description = null;
            this.snFarfrom.lbLeftText = "от";
            this.snFarfrom.lbTopText = "";
            this.snFarfrom.Location = new System.Drawing.Point(139, 119);
            this.snFarfrom.Name = "snFarfrom";
            this.snFarfrom.NumericControlText = "";
            this.snFarfrom.numericType = NumericType.NumericUint;
            this.snFarfrom.OutputFormat = null;
            this.snFarfrom.Size = new System.Drawing.Size(66, 20);
            this.snFarfrom.TabIndex = 3;
            // 
            // snQtoQfrom
            // 
            this.snQtoQfrom.description = null;
            this.snQtoQfrom.lbLeftText = "от";
            this.snQtoQfrom.lbTopText = "";
            this.snQtoQfrom.Location = new System.Drawing.Point(139, 96);
            this.snQtoQfrom.Name = "snQtoQfrom";
            this.snQtoQfrom.NumericControlText = "";
            this.snQtoQfrom.numericType = NumericType.NumericFloat;
            this.snQtoQfrom.OutputFormat = null;
            this.snQtoQfrom.Size = new System.Drawing.Size(66, 20);
            this.snQtoQfrom.TabIndex = 3;
            // 
            // snQfrom
            // 
            this.snQfrom.description = null;
            this.snQfrom.lbLeftText = "от";
            this.snQfrom.lbTopText = "";
            this.snQfrom.Location = new System.Drawing.Point(139, 73);
            this.snQfrom.Name = "snQfrom";
            this.snQfrom.NumericControlText = "";
            this.snQfrom.numericType = NumericType.NumericFloat;
            this.snQfrom.OutputFormat = null;
            this.snQfrom.Size = new System.Drawing.Size(66, 20);
            this.snQfrom.TabIndex = 3;
            // 
            // Filter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(373, 304);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.panel1);
            this.Name = "Filter";
            this.Text = "Фильтр";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox cbAdd;
        private System.Windows.Forms.RadioButton rbUnselect;
        private System.Windows.Forms.RadioButton rbSelect;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbFar;
        private System.Windows.Forms.CheckBox cbQtoQ;
        private System.Windows.Forms.CheckBox cbQ;
        private SomeNumeric snQfrom;
        private SomeNumeric snFarto;
        private SomeNumeric snQtoQto;
        private SomeNumeric snQto;
        private SomeNumeric snFarfrom;
        private SomeNumeric snQtoQfrom;
        private System.Windows.Forms.Button btClose;
        private System.Windows.Forms.Button btUnselectAll;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Label lbResultCount;
        private System.Windows.Forms.Button btSelectAll;
        private System.Windows.Forms.Label lbFar;
        private System.Windows.Forms.Label lbQQ;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btSelectChain;
        private System.Windows.Forms.CheckBox cbFixedCutOut;
        private SomeNumeric snFixedCutOut;
        private SomeNumeric snKnotContainText;
        private System.Windows.Forms.CheckBox cbKnotContainText;
    }
}

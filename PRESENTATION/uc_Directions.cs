/*
 * Shows six arrow buttons and forwards each click to the subscribers of ButtonsCommand. All six
 * share btDirection_Click, which raises the event with the clicked button as sender, checks the
 * sender's name and then asks CtrlPresent to raise a focus change with a null argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PRESENTATION
{
    public class uc_Directions : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private Panel panel1;
        /// <summary>
        /// The Z pair sits at top and bottom center, bt_ApY and bt_ApX on the right and bt_AnX and
        /// bt_AnY on the left; each is anchored to its side, so the layout holds when the control
        /// is resized.
        /// </summary>
        private ArrowButton bt_ApZ;
        private ArrowButton bt_ApY;
        private ArrowButton bt_ApX;
        private ArrowButton bt_AnX;
        private ArrowButton bt_AnY;
        private ArrowButton bt_AnZ;

        public PresentMode presentMode;

        #region CtrlPresent+ButtonsCommand (событие) - реализует ButtonsCommand

        /// <summary>
        /// Backing delegate for ButtonsCommand; add and remove combine into it and remove from it,
        /// and null means there are no subscribers.
        /// </summary>
        private EventHandler buttonsCommand = null;

        /// <summary>
        /// Сообщения о нажатии кнопок
        /// </summary>
        public event EventHandler ButtonsCommand
        {
            add { buttonsCommand = (EventHandler)Delegate.Combine(buttonsCommand, value); }
            remove { buttonsCommand = (EventHandler)Delegate.Remove(buttonsCommand, value); }
        }

        #endregion // CtrlPresent+ButtonsCommand (событие)

        public uc_Directions()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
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
            this.bt_ApZ = new ArrowButton();
            this.bt_ApY = new ArrowButton();
            this.bt_ApX = new ArrowButton();
            this.bt_AnX = new ArrowButton();
            this.bt_AnY = new ArrowButton();
            this.bt_AnZ = new ArrowButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.bt_ApZ);
            this.panel1.Controls.Add(this.bt_ApY);
            this.panel1.Controls.Add(this.bt_ApX);
            this.panel1.Controls.Add(this.bt_AnX);
            this.panel1.Controls.Add(this.bt_AnY);
            this.panel1.Controls.Add(this.bt_AnZ);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(160, 128);
            this.panel1.TabIndex = 1;
            // 
            // bt_ApZ
            // 
            this.bt_ApZ.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.bt_ApZ.Location = new System.Drawing.Point(56, 0);
            this.bt_ApZ.Name = "bt_ApZ";
            this.bt_ApZ.Size = new System.Drawing.Size(50, 23);
            this.bt_ApZ.TabIndex = 0;
            this.bt_ApZ.Click += new System.EventHandler(this.btDirection_Click);
            // 
            // bt_ApY
            // 
            this.bt_ApY.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bt_ApY.Location = new System.Drawing.Point(110, 23);
            this.bt_ApY.Name = "bt_ApY";
            this.bt_ApY.Size = new System.Drawing.Size(50, 23);
            this.bt_ApY.TabIndex = 0;
            this.bt_ApY.Click += new System.EventHandler(this.btDirection_Click);
            // 
            // bt_ApX
            // 
            this.bt_ApX.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.bt_ApX.Location = new System.Drawing.Point(110, 52);
            this.bt_ApX.Name = "bt_ApX";
            this.bt_ApX.Size = new System.Drawing.Size(50, 23);
            this.bt_ApX.TabIndex = 0;
            this.bt_ApX.Click += new System.EventHandler(this.btDirection_Click);
            // 
            // bt_AnX
            // 
            this.bt_AnX.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.bt_AnX.Location = new System.Drawing.Point(0, 52);
            this.bt_AnX.Name = "bt_AnX";
            this.bt_AnX.Size = new System.Drawing.Size(50, 23);
            this.bt_AnX.TabIndex = 0;
            this.bt_AnX.Click += new System.EventHandler(this.btDirection_Click);
            // 
            // bt_AnY
            // 
            this.bt_AnY.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bt_AnY.Location = new System.Drawing.Point(0, 80);
            this.bt_AnY.Name = "bt_AnY";
            this.bt_AnY.Size = new System.Drawing.Size(50, 23);
            this.bt_AnY.TabIndex = 0;
            this.bt_AnY.Click += new System.EventHandler(this.btDirection_Click);
            // 
            // bt_AnZ
            // 
            this.bt_AnZ.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.bt_AnZ.Location = new System.Drawing.Point(56, 104);
            this.bt_AnZ.Name = "bt_AnZ";
            this.bt_AnZ.Size = new System.Drawing.Size(50, 23);
            this.bt_AnZ.TabIndex = 0;
            this.bt_AnZ.Click += new System.EventHandler(this.btDirection_Click);
            // 
            // uc_Directions
            // 
            this.Controls.Add(this.panel1);
            this.Name = "uc_Directions";
            this.Size = new System.Drawing.Size(160, 128);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        void btDirection_Click(object sender, EventArgs e)
        {
            // Subscribers are notified before the name is checked, so they still run for a sender
            // that the switch then rejects.
            if (buttonsCommand != null)
                buttonsCommand(sender, e);

            // The six known names pass with no action; any other Name throws.
            switch (sender.GetType().GetProperty("Name").GetValue(sender, null).ToString())
            {
                case "bt_ApZ":
                    break;
                case "bt_ApY":
                    break;
                case "bt_ApX":
                    break;
                case "bt_AnZ":
                    break;
                case "bt_AnY":
                    break;
                case "bt_AnX":
                    break;
                default:
                    throw new Exception("Ошибочный делегат");
            }

            // Reached only after the event has been raised and the name check has passed.
            CtrlPresent.Instance.RaiseFocusChanged(null);
        }

        /// <summary>
        /// Передает MouseClick в btDirection_Click. Ни к одной кнопке не подключен: bt_ApX, как и
        /// остальные пять, идет через Click, который дает и мышь, и клавиатура (Enter).
        /// </summary>
        private void bt_ApX_MouseClick(object sender, MouseEventArgs e)
        {
            // MouseEventArgs derives from EventArgs, so the mouse arguments fit the Click
            // handler's signature.
            btDirection_Click(sender, e);
        }
    }
}

/*
 * Shows the scheme object from Chief.sVent, centered in the control at a fixed number of pixels
 * per unit, and turns a mouse click into a segment selection. OnPaint calls DrawFragment twice:
 * first with no Graphics, to measure the extent, then with a scaled and shifted Graphics, to draw.
 * The origin worked out during painting is kept in a field, and the mouse-down handler uses it to
 * turn pixels back into scheme coordinates. Subscribe registers the control with CtrlUser under
 * two event names. SVentChanged shows or hides the control, and CurrentChanged only repaints it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ZENNEFEN;
using System.Collections.Specialized;
using CommonUse;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace PRESENTATION
{
    /// <summary>
    /// Summary description for FragmentWindow.
    /// </summary>
    public class FragmentWindow : System.Windows.Forms.UserControl 
    {
        /// <summary>
        /// Origin координата левого верхнего угла видимой в PictureBox части схемы 
        /// </summary>
        public PointF origin;
        /// <summary>
        /// Масштаб в пикселях ступенчатый
        /// </summary>
        public float scale;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Read from Chief.sVent on every access, so the control keeps no reference of its own and
        /// always follows Chief's current object.
        /// </summary>
        SVent sVent
        {
            get
            {
                return Chief.sVent;
            }
        }

        /// <summary>
        /// Привязка события
        /// </summary>
        public void Subscribe()
        {
            CtrlUser.Instance.AddSubscriber(this, "CurrentChanged", "currentChanged");
            CtrlUser.Instance.AddSubscriber(this, "SVentChanged", "sVentChanged");
        }

        /// <summary>
        /// The control stays hidden while there is nothing to draw; once Chief.sVent is set, it
        /// becomes visible and is queued for a repaint.
        /// </summary>
        public void SVentChanged()
        {
            if (sVent != null)
            {
                this.Visible = true;
                Invalidate();
            }
            else
                this.Visible = false;
        }


        public void CurrentChanged(Object o)
        {
            Invalidate();
        }
        /// <summary>
        /// Фрагменты справа (предполагается много)
        /// в ListDictionary ключ - сам фрагмент 
        /// В значению 
        /// граница экрана рисунка в  координатах пиксельных экрана
        /// </summary>
        private ListDictionary fragments = new ListDictionary();



public FragmentWindow()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // Stays hidden until SVentChanged finds a scheme.
            Visible = false;
            
            // One scheme unit spans 12 pixels.
            scale = 12;
            
            this.MouseDown += new MouseEventHandler(fragmentWindow_MouseDown);
            this.MouseLeave += new EventHandler(fragmentWindow_MouseLeave);
            this.MouseEnter += new EventHandler(fragmentWindow_MouseEnter);
        }

        #region обработка неуловимых событий

        private void fragmentWindow_MouseEnter(object sender, EventArgs e)
        {
            // The sender's Name is read through reflection; only a sender named "fragmentWindow"
            // gets the hand cursor, and any other name leaves the cursor as it is.
            switch (sender.GetType().GetProperty("Name").GetValue(sender, null).ToString())
            {
                case "fragmentWindow":
                    this.Cursor = Cursors.Hand;
                    break;
            }
        }

        private void fragmentWindow_MouseLeave(object sender, EventArgs e)
        {
            switch (sender.GetType().GetProperty("Name").GetValue(sender, null).ToString())
            {
                case "fragmentWindow":
                    this.Cursor = Cursors.Default;
                    break;
            }

        }

        #endregion обработка неуловимых событий


        protected override void OnPaint(PaintEventArgs e)
        {
            // The default origin is the control center, using integer division, so a width of 241
            // gives 120; it stays there when there is no scheme.
            origin = new PointF(this.Width / 2, this.Height / 2);
            base.OnPaint(e);
            Graphics g = e.Graphics;

            // At design time only a placeholder caption is drawn, and the scheme is not touched.
            if (!MyConfig.RunTime)
            {
                g.DrawString("FragmentWindow",
                    new Font("Arial", 14, GraphicsUnit.Pixel),
                    new SolidBrush(Color.Black),
                    new RectangleF(10, 10, 120, 100));
                return;
            }

            ExtenceF frame=new ExtenceF();
            
            

            if (sVent != null)
            {
                // Measuring pass: with null Graphics and a null dictionary, only frame, passed by
                // ref, is read afterwards.
                sVent.DrawFragment(null, ref frame, null);
                // Moves the center of the frame to the center of the control; for example, with a
                // 240x120 control, lt (2,3), width 10 and height 4, the center is (7,5) and the
                // origin is (120-84, 60-60) = (36,0).
                origin = new PointF(this.Width / 2 - scale * (frame.lt.X + frame.Width / 2), this.Height / 2 - scale * (frame.lt.Y + frame.Height / 2));

                // Scale is applied first and the translation is appended, so a scheme point p
                // lands at p*scale+origin and origin stays in pixels.
                g.ScaleTransform(scale, scale);
                g.TranslateTransform(origin.X, origin.Y, MatrixOrder.Append);

                // Drawing pass with the measured frame and the same fragments dictionary that the
                // mouse handler passes to FindSegment.
                sVent.DrawFragment(g, ref frame, fragments);
            }
        }

        

        private void fragmentWindow_MouseDown(object sender, MouseEventArgs e)
        {
            switch (sender.GetType().GetProperty("Name").GetValue(sender, null).ToString())
            {
                case "fragmentWindow":
                    // Dividing by scale keeps the hit box the same size in pixels at any zoom; for
                    // example, a value of 6 with scale 12 gives 0.5 units each way.
                    float halfWindow=GraphWindow.halfMouseWindow / scale;
                    // This inverts the paint transform: with origin (36,0) and scale 12, a click
                    // at (120,60) gives scheme point (7,5).
                    PointF point = new PointF((e.X - origin.X)/ scale, (e.Y - origin.Y) / scale); //Экранная точка в координатах схемы
                    object selected = sVent.FindSegment( point.X - halfWindow,  point.Y - halfWindow,  point.X + halfWindow, point.Y + halfWindow, fragments);

                    // The result of FindSegment goes straight to SelectSegmentAndFresh on the same
                    // object that sVent returns.
                    Chief.sVent.SelectSegmentAndFresh(selected);

                    break;
            }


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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container(); 
		}
		#endregion

        
    }	
}

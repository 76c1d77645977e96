/*
 * Two small button types: ArrowButton draws a blue arrow for the PoluOs value whose name, after
 * the prefix "bt_A", equals the button's Name, and TwoTextButton shows the two separately set text
 * parts joined together.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZENNEFEN;
using CommonUse;

namespace PRESENTATION
{
	public class ArrowButton : Button
	{
		static string prefix = "bt_A";
		PoluOs poluOs;
		ZENNEFEN.Dir3D dir3D;
		float scale = 20;
		public ArrowButton()
		{ }
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!MyConfig.RunTime) return;
			Array namesPoluOs = Enum.GetValues(poluOs.GetType());
			foreach (PoluOs name in namesPoluOs)
				if (prefix + name.ToString() == Name)
				{
					Dir3D.GetDir3D(name, out dir3D);
					AxonoVector arrow = new AxonoVector(
						new PointF3D(0, 0, 0),
						new PointF3D(dir3D.x, dir3D.y, dir3D.z));
					ExtenceF extence = arrow.extenceF;
					// Offset that centres the arrow's extent, scaled by 20, in the button.
					PointF p = new PointF(Width / 2 - scale * (extence.lt.X + extence.Width / 2),
										  Height / 2 - scale * (extence.lt.Y + extence.Height / 2));
					Graphics g = e.Graphics;
					g.ScaleTransform(scale, scale);
					g.TranslateTransform(p.X, p.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
					// The pen width is divided by scale so that the line is 4.5 pixels wide after
					// the transform.
					Pen pen = new Pen(Color.Blue, 4.5f / scale);
					pen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
					arrow.Draw(g, pen);
					pen.Dispose();
					break;
				}
		}
	}

	public class TwoTextButton : Button
	{
		string _text1;
		string _text2;
		public string text1
		{
			get { return _text1; }
			set
			{
				_text1 = value;
				Text = _text1 + _text2;
			}
		}
		public string text2
		{
			get { return _text2; }
			set
			{
				_text2 = value;
				Text = _text1 + _text2;
			}
		}
	}
}

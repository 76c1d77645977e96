/*
 * Hosts the drawing of the current SVent scheme and maps model coordinates to pixels as screen =
 * model * scale + origin, with a separate scale and origin for each value of
 * SVent.selectedSystemType. Zooming, panning, fitting to the extent, restoring a saved view and
 * auto-scrolling all work by changing these two values, and both setters invalidate the control so
 * OnPaint redraws through sVent.DrawAll with the same mapping. Keyboard input reaches the control
 * through an application message filter that is installed only while the mouse is over it. The
 * modifier flags set on key down decide what a left click selects. Subscribe must be called once
 * the control has a parent, because it attaches to the parent's HandleCreated.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZENNEFEN;
using CommonUse;
using Operations = ZENNEFEN.B;

namespace PRESENTATION
{
	public class GraphWindow : UserControl, IMessageFilter
	{
		bool IsDebugs = false;
		GraphicsContainer   gc;
		GraphicsState       gs;
		BufferedGraphicsContext context; 
		BufferedGraphics    grafx;
		bool IsPainting = false;
		System.Threading.Thread thrd = null;
		Graphics graphics = null;
		/// <summary>
		/// Set by the Ctrl+Alt+Shift branch of the key-down handler while Fake runs; Fake returns
		/// it so the message filter swallows that key message.
		/// </summary>
		bool _Fake = false;
		/// <summary>
		/// These flags are not tracked per key: any key-up clears all three key flags, and any
		/// mouse-up clears MiddleButtonCaptured.
		/// </summary>
		bool CtrlCaptured = false,
			 ShiftCaptured = false,
						  MiddleButtonCaptured = false,
							  AltCaptured = false;
		/// <summary>
		/// Last cursor position in client pixels, shared by zooming, panning and the Alt press; the
		/// scale setter also overwrites it with the current cursor position.
		/// </summary>
		Point LastCursorPos;
		/// <summary>
		/// Chooses how callSVentOperation3 scrolls: false moves the view to a new target spot and
		/// may rescale it, true only shifts the view.
		/// </summary>
		public bool autoModeIsMove = false;
		public float _reverseScale;/*reverse:(1 - scale)*/
		public object SquareCursor;
		public KeyEventHandler dgKeyDownListener = null;
		public KeyEventHandler dgKeyUpListener = null;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Pick radius in pixels; graphWindow_MouseDown divides it by scale to get model units, so
		/// the pick area keeps the same size on screen.
		/// </summary>
		public static int halfMouseWindow = 5;
		/// <summary>
		/// Runs the normal key dispatch for a filtered message; _Fake is cleared first, so only a
		/// Ctrl+Alt+Shift key-down handled during this call can mark the message as consumed.
		/// </summary>
		public bool Fake(ref Message m)
		{
			_Fake = false;
			bool b = ProcessKeyEventArgs(ref m);
			return _Fake || b;
		}
		SVent sVent { get { return Chief.sVent; } }
		netDxf.DxfDocument dxfDocument { get { return Chief.DxfDocument; } }
		/// <summary>
		/// The setter also copies the value into the static SVent.reverseScale, but only while a
		/// scheme is loaded; SVentChanged repeats that copy later.
		/// </summary>
		public float reverseScale
		{
			get { return _reverseScale; }
			set
			{
				_reverseScale = value;
				if (sVent != null)
					SVent.reverseScale = _reverseScale;
			}
		}
		public float scale
		{
			get
			{
				return _scale[(int)SVent.selectedSystemType];
			}
			set
			{
				// In the designer the setter does nothing, so scale keeps its last value.
				if (!MyConfig.RunTime) return;

				// Zooms about the cursor: origin becomes origin * ratio + cursor * (1 - ratio),
				// which keeps the model point under the cursor fixed. Example: origin.X 0, cursor
				// X 100 and a scale change from 1 to 2 give ratio 2 and origin.X -100, and model X
				// 100 still lands on pixel 100 * 2 - 100 = 100.
				float ratio = (value) / _scale[(int)(SVent.selectedSystemType)];
				LastCursorPos = PointToClient(Cursor.Position);
				_origin[(int)(SVent.selectedSystemType)].X = _origin[(int)(SVent.selectedSystemType)].X * ratio +
															LastCursorPos.X * (1 - ratio);
				_origin[(int)(SVent.selectedSystemType)].Y = _origin[(int)(SVent.selectedSystemType)].Y * ratio +
															LastCursorPos.Y * (1 - ratio);

				_scale[(int)(SVent.selectedSystemType)] = value;
				reverseScale = 1 / _scale[(int)(SVent.selectedSystemType)];
				CtrlPresent.Instance.RaiseScaleChanging();
				Invalidate();
			}
		}
		public PointF origin
		{
			get { return _origin[(int)(SVent.selectedSystemType)]; }
			set
			{
				_origin[(int)(SVent.selectedSystemType)].X = value.X;
				_origin[(int)(SVent.selectedSystemType)].Y = value.Y;
				Invalidate();
			}
		}
		/// <summary>
		/// One scale and one origin per system type; each array has two entries, so
		/// selectedSystemType must cast to 0 or 1.
		/// </summary>
		public float[] _scale = new float[] { 1, 1 };
		PointF[] _origin = new PointF[]{ new PointF(0, 0),
										 new PointF(0, 0) };
		/// <summary>
		/// In the designer only InitializeComponent runs; at run time the control starts hidden
		/// until SVentChanged sees a scheme.
		/// </summary>
		public GraphWindow()
		{
			InitializeComponent();
			if (!MyConfig.RunTime) return;

			SquareCursor = new Cursor(MyConfig.Instance.cursorFilename);
			Visible = false;
			dgKeyDownListener = GraphWindow_KeyDown;
			dgKeyUpListener = GraphWindow_KeyUp;
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			MouseLeave += new EventHandler(graphWindow_MouseLeave);
			MouseEnter += new EventHandler(graphWindow_MouseEnter);
			MouseDown += new MouseEventHandler(graphWindow_MouseDown);
			origin = new PointF(Width / 2, Height / 2);

			// Leaves the centred origin unchanged, because the ratio 1/1 is 1 and the cursor term
			// drops out.
			scale = 1;
			// The buffer and its drawing surface are sized to the control as it is at construction
			// time.
			context = BufferedGraphicsManager.Current;
			context.MaximumBuffer = new Size(Width + 1, Height + 1);
			grafx = context.Allocate(CreateGraphics(),
				 new Rectangle(0, 0, Width, Height));
		}
		/// <summary>
		/// Requires Parent to be set, since the first statement attaches to Parent.HandleCreated.
		/// </summary>
		public void Subscribe()
		{
			// Окно создано в конструкторе без родителя (CreateGraphics); Mono само не переносит его в панель.
			Parent.HandleCreated += delegate { RecreateHandle(); };
			KeyDown += dgKeyDownListener;
			KeyUp += dgKeyUpListener;
			CtrlUser.Instance.Subscribe(
				new Operations.CallSVentOperation2(callSVentOperation2),
				new Operations.CallSVentOperation3(callSVentOperation3),
				new Operations.CallSVentOperation4(callSVentOperation4));
			CtrlUser.Instance.AddSubscriber(this, "Invalidate", "repaint");
			CtrlUser.Instance.AddSubscriber(this, "RestoreWindow", "restoreView");
			CtrlUser.Instance.AddSubscriber(this, "SVentChanged", "sVentChanged");
		}
		/// <summary>
		/// Fits the whole scheme extent into the window with a 10-pixel margin. Example: Width 220
		/// and x from 0 to 100 give w = 2. The smaller of w and h is used so that both axes fit,
		/// and an infinite value from one zero-size axis loses to the finite one.
		/// </summary>
		public void ViewAll()
		{
			SuspendLayout();
			float xmin, ymin, xmax, ymax;
			sVent.GetExtence(out xmin, out ymin, out xmax, out ymax);
			try
			{
				// 10-pixel margin on each side. An empty or flat extent divides by zero; float
				// division yields infinity or NaN rather than throwing.
				float w = (Width - 20) / (xmax - xmin);
				float h = (Height - 20) / (ymax - ymin);
				// Пустая схема или точка (нулевой размах по обеим осям): в catch, к масштабу 1.
				if (float.IsInfinity(w) && float.IsInfinity(h)) throw new DivideByZeroException();
				scale = w < h ? w : h;
			}
			catch (Exception) { scale = 1; }
			// Puts (xmin, ymin) at pixel (10, 10), replacing the cursor-based origin shift done by
			// the scale setter.
			origin = new PointF(-scale * xmin + 10, -scale * ymin + 10);
			ResumeLayout();
		}
		/// <summary>
		/// Draws the object o directly on screen through dg with the view mapping, after DoEvents
		/// processes pending messages; the next full repaint draws over it.
		/// </summary>
		public void callSVentOperation4(object o, dgDrawFew dg)
		{
			System.Windows.Forms.Application.DoEvents();
			Graphics g = CreateGraphics();
			g.TranslateTransform(origin.X, origin.Y);
			g.ScaleTransform(scale, scale);
			dg(o, g);
			g.Dispose();
		}
		/// <summary>
		/// Same direct drawing as callSVentOperation4, for a delegate that draws itself, without
		/// processing messages first.
		/// </summary>
		public void callSVentOperation2(dgDrawSelf dg)
		{
			Graphics g = CreateGraphics();
			g.TranslateTransform(origin.X, origin.Y);
			g.ScaleTransform(scale, scale);
			dg(g);
			g.Dispose();
		}
		/// <summary>
		/// Brings outPoint (model units) back into view; nothing changes while it is inside the
		/// window.
		/// </summary>
		public void callSVentOperation3(PointF outPoint)
		{
			SuspendLayout();
			Graphics g = CreateGraphics();
			g.TranslateTransform(origin.X, origin.Y);
			g.ScaleTransform(scale, scale);
			// Прямоугольник окна в единицах модели; VisibleClipBounds в libgdiplus округляется до целых.
			RectangleF r = new RectangleF(-origin.X / scale, -origin.Y / scale, Width / scale, Height / scale);
			float fromRight = outPoint.X - r.Right;
			float fromTop = outPoint.Y - r.Top;
			float fromLeft = outPoint.X - r.Left;
			float fromBottom = outPoint.Y - r.Bottom;
			// Model distance outside the window on each axis: outX > 0 past the right edge, < 0
			// past the left; outY < 0 above the top, > 0 below the bottom; 0 means inside on that
			// axis.
			float outX = fromRight > 0 ? fromRight : (fromLeft < 0 ? fromLeft : 0),
				  outY = fromTop < 0 ? fromTop : (fromBottom > 0 ? fromBottom : 0);
			if (!(outX == 0 && outY == 0))
			{
				if (!autoModeIsMove)
				{//move along new drawing 
					// Target pixel for outPoint: a quarter of (Width - 10) when it left on the low
					// side, three quarters on the high side, or its current pixel if that axis is
					// inside. Integer division applies, so Width 410 gives 100 or 300.
					float nx = outX < 0 ? (Width - 10) / 4 : outX > 0 ? (Width - 10) * 3 / 4 : outPoint.X * scale + origin.X,
						  ny = outY < 0 ? (Height - 10) / 4 : outY > 0 ? (Height - 10) * 3 / 4 : outPoint.Y * scale + origin.Y;
					float xmin, ymin, xmax, ymax;
					sVent.GetExtence(out xmin, out ymin, out xmax, out ymax);
					// Rescales only when the scheme extent already spans at least three quarters
					// of the window on one axis.
					if ((xmax - xmin) * scale >= (Width - 10) * 3 / 4 ||
						(ymax - ymin) * scale >= (Height - 10) * 3 / 4)
					{//need scale correction
						// xl (and ynew before its reuse) is the model span from outPoint back to
						// xmin or ymin when that lies inside the window, otherwise back to the
						// window edge; the new scale makes that span fill three quarters of the
						// window.
						float xl, ynew, xnew;
						if (outX > 0)
						{
							xl = ((xmin - r.Left) > 0) ? outPoint.X - xmin : outPoint.X - r.Left;
							xnew = 3 * (Width - 10) / xl / 4;
						}
						else if (outX < 0)
						{
							xl = ((r.Right - xmax) > 0) ? xmax - outPoint.X : r.Right - outPoint.X;
							xnew = 3 * (Width - 10) / xl / 4;
						}
						else xnew = scale;
						if (outY > 0)
						{
							ynew = ((ymin - r.Top) > 0) ? outPoint.Y - ymin : outPoint.Y - r.Top;
							ynew = 3 * (Height - 10) / ynew / 4;
						}
						else if (outY < 0)
						{
							ynew = ((r.Bottom - ymax) > 0) ? ymax - outPoint.Y : r.Bottom - outPoint.Y;
							ynew = 3 * (Height - 10) / ynew / 4;
						}
						else ynew = scale;
						// Taking the smaller scale keeps both axes within the target; the origin
						// set below replaces the setter's cursor-based shift.
						scale = (xnew > ynew) ? ynew : xnew;
					}
					// Places outPoint at (nx, ny) under the current scale, shifted 5 pixels on
					// each axis where it was outside.
					origin = new PointF(nx - outPoint.X * scale + (outX != 0 ? 5 : 0),
										ny - outPoint.Y * scale + (outY != 0 ? 5 : 0));
				}
				else if (autoModeIsMove)
				{//move old drawing
					// Shifts the view by exactly the overshoot in pixels plus 10, so the point
					// ends 10 pixels inside the edge. Example: outX 20 at scale 2 moves origin.X
					// by -40 - 10 = -50.
					float marginX = outX < 0 ? 10 : outX > 0 ? -10 : 0,
						  marginY = outY < 0 ? 10 : outY > 0 ? -10 : 0;
					origin = new PointF(origin.X - outX * scale + marginX,
										origin.Y - outY * scale + marginY);
				}
			}
			g.Dispose();
			ResumeLayout();
		}
		/// <summary>
		/// o holds scale, origin X and origin Y in that order, parsed with Chief.numberFormatInfo;
		/// a missing entry or a bad value shows a status message and falls back to ViewAll.
		/// </summary>
		public void RestoreWindow(object[] o)
		{
			try
			{
				float savedScale = Convert.ToSingle(o[0], Chief.numberFormatInfo);
				float x = Convert.ToSingle(o[1], Chief.numberFormatInfo);
				float y = Convert.ToSingle(o[2], Chief.numberFormatInfo);
				SuspendLayout();
				// Scale is set before origin so that the saved origin replaces the setter's
				// cursor-based shift.
				scale = savedScale;
				origin = new PointF(x, y);
				ResumeLayout();
			}
			catch
			{
				CtrlUser.Instance.RaiseStatusMessageOccur("Не восстановился вид, будет показана вся схема");
				ViewAll();
			}
		}

		/// <summary>
		/// The centred origin is set first, and ViewAll then replaces it.
		/// </summary>
		public void SVentChanged()
		{
			SuspendLayout();
			if (sVent != null)
			{
				Visible = true;
				SVent.reverseScale = reverseScale;
				origin = new PointF(Width / 2, Height / 2);
				ViewAll();
			}
			else
			{
				Visible = false;
			}
			ResumeLayout();
		}
		/// <summary>
		/// Acts only on the left and middle buttons. The left-button code runs only when the
		/// sender's Name property, read by reflection, is "graphWindow".
		/// </summary>
		void graphWindow_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				switch (sender.GetType().GetProperty("Name").GetValue(sender, null).ToString())
				{
					case "graphWindow":
						#region graphWindow
						// Click point in model units, with a square pick area of halfMouseWindow
						// pixels on each side.
						PointF p = new PointF((e.X - origin.X) / scale, (e.Y - origin.Y) / scale);
						float halfWindow = halfMouseWindow / scale;
						TwoBindPointElement twoBindPointElement = sVent.FindSegment(p.X - halfWindow, p.Y - halfWindow,
																					p.X + halfWindow, p.Y + halfWindow);
						if (twoBindPointElement == null) break;
						// Modifier precedence: all three held falls through to plain selection;
						// otherwise Ctrl+Shift, then Ctrl, then Shift, then Alt, each ending the
						// handler with its own action.
						if (!(AltCaptured && ShiftCaptured && CtrlCaptured))
						{
							if ((ShiftCaptured && CtrlCaptured))
							{
								sVent.XSelectBranch(twoBindPointElement, SelectVariant.Select);

								break;
							}
							if (CtrlCaptured)
							{
								sVent.XSelectTwoBind(twoBindPointElement, SelectVariant.Select);

								break;
							}
							if (ShiftCaptured)
							{
								sVent.XSelectBranch(twoBindPointElement);

								break;
							}
							if (AltCaptured)
							{
								sVent.SetSegmentLengthOrDir3D(twoBindPointElement.length, null);
								Object cutOut = twoBindPointElement.cutOut;
								sVent.SetCutOut(ref cutOut);
								break;
							}
						}
						// For a plain click, GoingCurrentChanging is raised before the data check,
						// and invalid data stops the selection.
						CtrlPresent.Instance.RaiseGoingCurrentChanging();
						if (!Chief.IsDataValid) return;
						sVent.SelectSegmentAndFresh(twoBindPointElement);
						CtrlPresent.Instance.RaiseFocusChanged(null);
						#endregion
						break;
				}
			}
			else if (e.Button == MouseButtons.Middle)
			{
				// The first middle press only captures; later mouse moves pan through
				// GraphWindow_MouseMove until any button is released.
				ShiftKeyOrMiddleButton(ref MiddleButtonCaptured);
			}
		}
		/// <summary>
		/// Any key release clears all three flags together and restores the square cursor, which
		/// also ends Ctrl+Alt+Shift zoom mode.
		/// </summary>
		private void GraphWindow_KeyUp(object sender, KeyEventArgs e)
		{
			CtrlCaptured = false;
			ShiftCaptured = false;
			AltCaptured = false;
			Cursor = (Cursor)SquareCursor;
		}
		private void GraphWindow_KeyDown(object sender, KeyEventArgs e)
		{
			Point p;
			// Ctrl+Alt+Shift: first press centres the cursor and pans to match; repeats zoom by about
			// 5% per pixel of (dx - dy), compounded, so the scale stays above zero, after a 10-pixel
			// dead zone.
			if (e.Alt && e.Control && e.Shift)
			{/*	scale*/
				_Fake = true;
				float dx, dy;
				// CtrlCaptured doubles as the zoom-mode flag, so Ctrl pressed before this
				// combination skips the centring step.
				if (CtrlCaptured)
				{
					p = PointToClient(Cursor.Position);
					dx = p.X - LastCursorPos.X;
					dy = p.Y - LastCursorPos.Y;
					if (Math.Abs(dx - dy) < 10) return;
					float dt = ((dx - dy)) * 5;
					// Example: dx - dy = 20 gives dt 100 and multiplies scale by e, about 2.72;
					// the setter zooms around the cursor.
					scale *= (float)Math.Exp(dt / 100);
					LastCursorPos = new Point(p.X, p.Y);
				}
				else
				{
					// Moves the cursor to the control's centre and the origin by the same offset,
					// so the model point under the cursor stays under it.
					Cursor = Cursors.SizeAll;
					p = PointToClient(Cursor.Position);
					dx = p.X - Width / 2;
					dy = p.Y - Height / 2;
					Point cp = Cursor.Position;
					Cursor.Position = new Point(cp.X - (int)dx, Cursor.Position.Y - (int)dy);
					origin = new PointF(origin.X - dx, origin.Y - dy);
					CtrlCaptured = true;

					LastCursorPos = PointToClient(Cursor.Position);
				}
				return;
			}
			else if (e.Shift && e.Control)
			{
				CtrlCaptured = true;
				ShiftCaptured = true;
			}
			else if (e.Control)
				CtrlCaptured = true;
			else if (e.Shift)
				ShiftKeyOrMiddleButton(ref ShiftCaptured);

			// Alt records the cursor position once per press; repeated Alt key-downs return early.
			if (e.Alt)
				if (AltCaptured) return;
				else
				{
					AltCaptured = true;
					p = PointToClient(Cursor.Position);
					LastCursorPos = new Point(p.X, p.Y);
				}
		}
		/// <summary>
		/// The message filter, and with it the keyboard handling through Fake, is active only while
		/// the mouse is over the control.
		/// </summary>
		void graphWindow_MouseLeave(object sender, EventArgs e)
		{
			switch (sender.GetType().GetProperty("Name").GetValue(sender, null).ToString())
			{
				case "graphWindow":
					Application.RemoveMessageFilter(this);
					Cursor = Cursors.Default;
					break;
			}
		}

		void graphWindow_MouseEnter(object sender, EventArgs e)
		{
			switch (sender.GetType().GetProperty("Name").GetValue(sender, null).ToString())
			{
				case "graphWindow":
					Application.AddMessageFilter(this);
					Cursor = (Cursor)SquareCursor;
					break;
			}
		}
		/// <summary>
		/// Only these three key messages reach Fake; returning true removes the message from normal
		/// dispatch.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{//WM_KEYDOWN, WM_KEYUP, WM_SYSKEYDOWN
			return ((m.Msg == 0x100) || (m.Msg == 0x101) || (m.Msg == 0x104)) && Fake(ref m);
		}
		/// <summary>
		/// The first call only captures and changes the cursor; later calls pan by cursor movement,
		/// ignoring moves under 10 pixels along both axes.
		/// </summary>
		void ShiftKeyOrMiddleButton(ref bool someCaptured)
		{
			Point p = PointToClient(Cursor.Position);
			if (someCaptured)
			{
				float dx = p.X - LastCursorPos.X,
					  dy = p.Y - LastCursorPos.Y;
				// The origin moves by the full cursor delta, so the drawing follows the cursor;
				// LastCursorPos stays put during moves below the threshold, so small moves add up.
				if (Math.Abs(dx) < 10 && Math.Abs(dy) < 10) return;
				origin = new PointF((origin.X + dx), (origin.Y + dy));
			}
			else
			{
				Cursor = Cursors.NoMove2D;
				someCaptured = true;
			}
			LastCursorPos = new Point(p.X, p.Y);
		}
		private void beforeIdle(object sender, EventArgs e)
		{
			if (IsPainting)/*Рисуем на переднем плане*/
			{
				grafx.Render(Graphics.FromHwnd(Handle));
				grafx.Dispose();
				grafx = null;
				IsPainting = false;
			}
		}
		/// <summary>
		/// Scaling first and then appending the origin translation gives screen = model * scale +
		/// origin, the same mapping the callSVentOperation methods build.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			if (!MyConfig.RunTime)
			{
				g.DrawString("GraphWindow", new Font("Arial", 14.0f, GraphicsUnit.Pixel),
					new SolidBrush(Color.Black), new RectangleF(10, 10, 100, 100));
				return;
			}
			g.ScaleTransform(scale, scale);
			g.TranslateTransform(origin.X, origin.Y, MatrixOrder.Append);
			sVent.DrawAll(g);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		// <summary>
		// Required method for Designer support - do not modify 
		// the contents of this method with the code editor.
		// </summary>
		private void InitializeComponent()
		{
			this.Name = "GraphWindow";
			this.MouseUp += new MouseEventHandler(GraphWindow_MouseUp);
			this.MouseMove += new MouseEventHandler(GraphWindow_MouseMove);
		}
		/// <summary>
		/// Releasing any mouse button ends the middle-button pan.
		/// </summary>
		private void GraphWindow_MouseUp(object sender, MouseEventArgs e)
		{
			MiddleButtonCaptured = false;
			Cursor = (Cursor)SquareCursor;
		}

		private void GraphWindow_MouseMove(object sender, MouseEventArgs e)
		{
			if (MiddleButtonCaptured)
				ShiftKeyOrMiddleButton(ref MiddleButtonCaptured);
		}
		#endregion
	}
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Control;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace vdScrollableControl
{
	/// <summary>
	/// The drawing control (BaseControl) with scroll bars that pan the view and rulers that show the drawing coordinates.
	/// </summary>
	[ToolboxItem(true)]
	public class vdScrollableControl : UserControl
	{
		/// <summary>Settings of the rulers along the top and left edges.</summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class vdRuler
		{
			/// <summary>How the ruler values are written.</summary>
			public enum DisplayType { DECIMAL = 0, FRACTIONAL = 1 }

			readonly vdScrollableControl mOwner;
			bool mVisible;
			bool mIsMillimeters = true;
			DisplayType mDisplayType = DisplayType.DECIMAL;
			int mFractionalLimit = 16;

			internal vdRuler(vdScrollableControl owner) { mOwner = owner; }

			/// <summary>Shows or hides the rulers.</summary>
			public bool Visible { get { return mVisible; } set { mVisible = value; mOwner.UpdateRulers(); } }
			/// <summary>True: the values are drawing units read as millimeters; false: as inches.</summary>
			public bool IsMillimeters { get { return mIsMillimeters; } set { mIsMillimeters = value; mOwner.UpdateRulers(); } }
			public DisplayType DecimalDisplayType { get { return mDisplayType; } set { mDisplayType = value; mOwner.UpdateRulers(); } }
			/// <summary>The largest denominator written in FRACTIONAL mode (2, 4, 8, 16...).</summary>
			public int FractionalLimit { get { return mFractionalLimit; } set { mFractionalLimit = Math.Max(1, value); mOwner.UpdateRulers(); } }

			/// <summary>Writes a ruler value in the chosen units and display type.</summary>
			internal string Format(double value)
			{
				if (!mIsMillimeters) value /= 25.4;
				if (mDisplayType == DisplayType.DECIMAL) return value.ToString("0.##");
				double abs = Math.Abs(value);
				long whole = (long)Math.Floor(abs);
				long num = (long)Math.Round((abs - whole) * mFractionalLimit);
				long den = mFractionalLimit;
				if (num == den) { whole++; num = 0; }
				while (num > 0 && num % 2 == 0 && den % 2 == 0) { num /= 2; den /= 2; }
				string s = (value < 0 ? "-" : "") + whole.ToString();
				if (num > 0) s += " " + num.ToString() + "/" + den.ToString();
				return s;
			}
		}

		const int RulerSize = 20;
		const int ScrollRange = 100;
		readonly vdBaseControl mBaseControl = new vdBaseControl();
		readonly HScrollBar mHScroll = new HScrollBar();
		readonly VScrollBar mVScroll = new VScrollBar();
		readonly Panel mTopRuler = new Panel();
		readonly Panel mLeftRuler = new Panel();
		readonly vdRuler mRuler;

		public vdScrollableControl()
		{
			mRuler = new vdRuler(this);
			mBaseControl.Dock = DockStyle.Fill;
			mHScroll.Dock = DockStyle.Bottom;
			mVScroll.Dock = DockStyle.Right;
			mTopRuler.Dock = DockStyle.Top;
			mLeftRuler.Dock = DockStyle.Left;
			mTopRuler.Height = RulerSize;
			mLeftRuler.Width = RulerSize;
			mTopRuler.Visible = mLeftRuler.Visible = false;
			foreach (ScrollBar sb in new ScrollBar[] { mHScroll, mVScroll })
			{
				sb.Minimum = -ScrollRange; sb.Maximum = ScrollRange; sb.Value = 0;
				sb.SmallChange = 1; sb.LargeChange = 10;
				sb.Scroll += new ScrollEventHandler(scrollBar_Scroll);
			}
			mTopRuler.Paint += new PaintEventHandler(ruler_Paint);
			mLeftRuler.Paint += new PaintEventHandler(ruler_Paint);
			mBaseControl.MouseMove += delegate { if (mRuler.Visible) { mTopRuler.Invalidate(); mLeftRuler.Invalidate(); } };
			mBaseControl.Paint += delegate { if (mRuler.Visible) { mTopRuler.Invalidate(); mLeftRuler.Invalidate(); } };
			Controls.Add(mBaseControl);
			Controls.Add(mLeftRuler);
			Controls.Add(mTopRuler);
			Controls.Add(mVScroll);
			Controls.Add(mHScroll);
		}

		/// <summary>The control that shows the document.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public vdBaseControl BaseControl { get { return mBaseControl; } }

		/// <summary>The rulers' settings.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public vdRuler RulerObject { get { return mRuler; } }

		internal void UpdateRulers()
		{
			mTopRuler.Visible = mLeftRuler.Visible = mRuler.Visible;
			mTopRuler.Invalidate();
			mLeftRuler.Invalidate();
		}

		/// <summary>A scroll moves the view by a twentieth of its size per step; the bar goes back to the middle when the scroll ends.
		/// The step is taken from the value the bar's last scroll gave (its Tag), as mono gives no OldValue nor ScrollOrientation and sets Value before a ThumbTrack.</summary>
		void scrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			vdDocument doc = mBaseControl.ActiveDocument;
			if (doc == null) return;
			vdLayout layout = doc.ActiveLayOut;
			ScrollBar bar = (ScrollBar)sender;
			double step = layout.ViewSize / 20.0 * (e.NewValue - (bar.Tag is int ? (int)bar.Tag : 0));
			bar.Tag = e.NewValue;
			if (step != 0.0)
			{
				if (bar == mHScroll) doc.ScrollActiveActionRenderView(step, 0.0, true);
				else doc.ScrollActiveActionRenderView(0.0, -step, true);
			}
			if (e.Type == ScrollEventType.EndScroll) bar.Tag = e.NewValue = bar.Value = 0;
			UpdateRulers();
		}

		/// <summary>Draws the ticks and values of a ruler from the view of the active layout.</summary>
		void ruler_Paint(object sender, PaintEventArgs e)
		{
			Panel ruler = (Panel)sender;
			bool horizontal = ruler == mTopRuler;
			e.Graphics.Clear(SystemColors.Control);
			vdDocument doc = mBaseControl.ActiveDocument;
			int w = mBaseControl.ClientSize.Width, h = mBaseControl.ClientSize.Height;
			if (doc == null || h <= 0 || w <= 0) return;
			vdLayout layout = doc.ActiveLayOut;
			double pixel = layout.ViewSize / h;
			if (pixel <= 0.0) return;
			gPoint center = layout.ViewCenter;
			// the tick step is a power of ten (times 1, 2 or 5) that leaves at least 60 pixels between values
			double step = Math.Pow(10.0, Math.Floor(Math.Log10(pixel * 60.0)));
			if (step / pixel < 60.0) step *= 2.0;
			if (step / pixel < 60.0) step *= 2.5;
			int offset = horizontal ? mBaseControl.Left - ruler.Left : mBaseControl.Top - ruler.Top;
			int length = horizontal ? w : h;
			double first = horizontal ? center.x - (w / 2.0) * pixel : center.y - (h / 2.0) * pixel;
			double last = first + length * pixel;
			using (Font font = new Font(Font.FontFamily, 7.0f))
			{
				for (double v = Math.Ceiling(first / step) * step; v <= last; v += step)
				{
					int p = (int)Math.Round((v - first) / pixel);
					if (horizontal)
					{
						e.Graphics.DrawLine(SystemPens.ControlText, offset + p, RulerSize - 6, offset + p, RulerSize);
						e.Graphics.DrawString(mRuler.Format(v), font, SystemBrushes.ControlText, offset + p + 1, 0);
					}
					else
					{
						int y = offset + h - p;
						e.Graphics.DrawLine(SystemPens.ControlText, RulerSize - 6, y, RulerSize, y);
						e.Graphics.DrawString(mRuler.Format(v), font, SystemBrushes.ControlText, 0, y + 1);
					}
				}
			}
			Point mouse = mBaseControl.PointToClient(Control.MousePosition);
			if (horizontal) e.Graphics.DrawLine(Pens.Red, offset + mouse.X, 0, offset + mouse.X, RulerSize);
			else e.Graphics.DrawLine(Pens.Red, 0, offset + mouse.Y, RulerSize, offset + mouse.Y);
		}
	}
}

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace MiviTro.Render
{
	/// <summary>
	/// The bitmaps a control is drawn through: the memory bitmap holds the finished drawing, the
	/// action bitmap a frame of an action (the drawing with the rubber lines over it), the screen
	/// bitmap the drawing with the items that stay on the screen.
	/// </summary>
	public class BitmapWrapper : IDisposable
	{
		public static PixelFormat DefaultPixelFormat = PixelFormat.Format32bppPArgb;

		Control mControl;
		Graphics mControlGraphics;
		Bitmap mMemoryBitmap, mActionBitmap, mScreenBitmap;
		Graphics mMemoryGraphics, mActionGraphics, mScreenGraphics;

		public BitmapWrapper()
		{
		}

		/// <summary>
		/// Makes the bitmaps for control, of its client size, painted with the background color;
		/// a null control (or an empty one) leaves the wrapper clear.
		/// </summary>
		public void Create(Control control, object owner, Color background)
		{
			Dispose();
			mControl = control;
			if (control == null || control.ClientSize.Width <= 0 || control.ClientSize.Height <= 0) return;
			int w = control.ClientSize.Width, h = control.ClientSize.Height;
			mControlGraphics = control.CreateGraphics();
			mMemoryBitmap = NewBitmap(w, h, background, out mMemoryGraphics);
			mActionBitmap = NewBitmap(w, h, background, out mActionGraphics);
			mScreenBitmap = NewBitmap(w, h, background, out mScreenGraphics);
		}

		static Bitmap NewBitmap(int w, int h, Color background, out Graphics gr)
		{
			Bitmap bmp = new Bitmap(w, h, DefaultPixelFormat);
			gr = Graphics.FromImage(bmp);
			gr.Clear(background);
			return bmp;
		}

		/// <summary>
		/// True while there are no bitmaps to draw on.
		/// </summary>
		public bool IsClear
		{
			get { return mMemoryBitmap == null; }
		}

		public Control control { get { return mControl; } }

		/// <summary>True when the drawing must be drawn again before it is shown.</summary>
		public bool NeedRedraw { get; set; } = true;

		/// <summary>True while the view is scrolled (panned) by moving the bitmap.</summary>
		public bool IsScrolling { get; set; }

		/// <summary>
		/// Marks the drawing for redraw and invalidates rc of the control (the whole control when empty).
		/// </summary>
		public void Invalidate(Rectangle rc)
		{
			NeedRedraw = true;
			if (mControl == null) return;
			if (rc.IsEmpty) mControl.Invalidate(); else mControl.Invalidate(rc);
		}
		public Graphics ControlGraphics { get { return mControlGraphics; } }
		public Bitmap MemoryBitmap { get { return mMemoryBitmap; } }
		public Graphics MemoryGraphics { get { return mMemoryGraphics; } }
		public Bitmap ActionBitmap { get { return mActionBitmap; } }
		public Graphics ActionGraphics { get { return mActionGraphics; } }
		public Bitmap ScreenBitmap { get { return mScreenBitmap; } }
		public Graphics ScreenGraphics { get { return mScreenGraphics; } }

		/// <summary>
		/// Sets how finely graphics draws: HighSpeed without anti-aliasing, the others smoothed.
		/// </summary>
		public static void ApplyRenderQuality(Graphics graphics, vdRender.RenderingQualityMode mode)
		{
			if (graphics == null) return;
			if (mode == vdRender.RenderingQualityMode.HighSpeed)
			{
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
			}
			else
			{
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
			}
		}

		public void Dispose()
		{
			foreach (Graphics g in new Graphics[] { mControlGraphics, mMemoryGraphics, mActionGraphics, mScreenGraphics })
				if (g != null) g.Dispose();
			foreach (Bitmap b in new Bitmap[] { mMemoryBitmap, mActionBitmap, mScreenBitmap })
				if (b != null) b.Dispose();
			mControlGraphics = mMemoryGraphics = mActionGraphics = mScreenGraphics = null;
			mMemoryBitmap = mActionBitmap = mScreenBitmap = null;
			mControl = null;
		}
	}
}

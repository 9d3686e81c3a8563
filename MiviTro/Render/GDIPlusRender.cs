using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using MiviTro.Geometry;

namespace MiviTro.Render
{
	/// <summary>
	/// Draws with GDI+ on graphics: lines, polylines, filled polygons, text and images, each
	/// mapped to pixels through World2Pixelmatrix.
	/// </summary>
	public class GDIPlusRender : vdRender
	{
		LineJoin mLineJoin = LineJoin.Round;

		public GDIPlusRender(vdRender OriginalRender)
			: base(OriginalRender)
		{
		}

		/// <summary>
		/// Joins polyline corners with miters, as GDI+ does by default, instead of round joins.
		/// </summary>
		public void SetLineJoinDefault()
		{
			mLineJoin = LineJoin.Miter;
		}

		/// <summary>
		/// The pen of the current pen style: its color, its width in pixels and round caps, or
		/// square ones when vdRender.PenCapsSquare is set.
		/// </summary>
		protected virtual Pen GdiPen
		{
			get
			{
				Pen pen = new Pen(SystemPenColor, Math.Max(1.0f, PenStyle.GetPixelWidth(this)));
				LineCap cap = vdRender.PenCapsSquare ? LineCap.Square : LineCap.Round;
				if (pen.Width <= 1.0f) cap = LineCap.Flat;
				pen.SetLineCap(cap, cap, DashCap.Flat);
				pen.LineJoin = mLineJoin;
				return pen;
			}
		}

		/// <summary>
		/// The brush fills are painted with: the pen color, or a linear gradient from it to the
		/// pen's second gradient color when the pen has a gradient.
		/// </summary>
		protected virtual Brush GdiBrush
		{
			get { return new SolidBrush(SystemPenColor); }
		}

		Brush PolygonBrush(PointF[] pts)
		{
			if (PenStyle.gradientTypeProp == vdGdiPenStyle.GradientType.NoGradient || pts.Length < 2)
				return GdiBrush;
			float minx = pts[0].X, miny = pts[0].Y, maxx = pts[0].X, maxy = pts[0].Y;
			foreach (PointF p in pts)
			{
				minx = Math.Min(minx, p.X); miny = Math.Min(miny, p.Y);
				maxx = Math.Max(maxx, p.X); maxy = Math.Max(maxy, p.Y);
			}
			RectangleF rect = new RectangleF(minx, miny, Math.Max(1.0f, maxx - minx), Math.Max(1.0f, maxy - miny));
			Color c2 = Color.FromArgb(PenStyle.AlphaBlending, PenStyle.gradientColor2);
			return new LinearGradientBrush(rect, SystemPenColor, c2, (float)(-PenStyle.gradientAngle * 180.0 / Math.PI));
		}

		/// <summary>
		/// Pixel to graphics point: the pixels count from the corner of the graphics.
		/// </summary>
		PointF Dev(double x, double y)
		{
			return new PointF((float)x, (float)y);
		}

		PointF Dev(gPoint p)
		{
			return Dev(p.x, p.y);
		}

		PointF[] ToPixels(gPoints points)
		{
			MiviTro.Geometry.Matrix w2p = World2Pixelmatrix;
			PointF[] pts = new PointF[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				pts[i] = Dev(w2p.Transform(points[i]));
			}
			return pts;
		}

		public override void PixelLineDraw(gPoint p1, gPoint p2)
		{
			if (graphics == null) return;
			PointF d1 = Dev(p1), d2 = Dev(p2);
			using (Pen pen = GdiPen)
			{
				if (d1 == d2)
				{
					// A zero length line draws one dot of the pen width.
					float w = pen.Width;
					using (Brush b = new SolidBrush(pen.Color))
						graphics.FillRectangle(b, d1.X - (w - 1) / 2.0f, d1.Y - (w - 1) / 2.0f, w, w);
					return;
				}
				graphics.DrawLine(pen, d1, d2);
			}
		}

		public override void DrawPLine(object sender, gPoints points)
		{
			if (graphics == null || points == null || points.Count < 2) return;
			foreach (gPoints run in SectionClipRuns(points))
			{
				if (!PenStyle.LineType.IsDrawSolid(this))
				{
					PenStyle.LineType.DrawPLine(sender, this, run, 0.0);
					continue;
				}
				using (Pen pen = GdiPen)
					graphics.DrawLines(pen, ToPixels(run));
			}
			TestTimerEvent();
		}

		public override void DrawSolidPolygon(object sender, gPoints inpoints, vdRender.PolygonType ptype)
		{
			if (graphics == null || inpoints == null || inpoints.Count < 3) return;
			PointF[] pts = ToPixels(inpoints);
			using (Brush brush = PolygonBrush(pts))
			{
				if (ptype == PolygonType.TriangleStrip)
				{
					// Each three consecutive points make one triangle.
					for (int i = 2; i < pts.Length; i++)
						graphics.FillPolygon(brush, new PointF[] { pts[i - 2], pts[i - 1], pts[i] });
				}
				else
					graphics.FillPolygon(brush, pts, FillMode.Alternate);
			}
			TestTimerEvent();
		}

		public override bool DrawGdiBox(Point center, int size)
		{
			if (graphics == null) return false;
			int wh = size / 2;
			PointF c = Dev(center.X, center.Y);
			using (Pen pen = GdiPen)
				graphics.DrawRectangle(pen, c.X - wh, c.Y - wh, 2 * wh, 2 * wh);
			return true;
		}

		/// <summary>
		/// Fills the outline of str in the style's font. The text is laid with its baseline on
		/// the x axis of the current matrix and its ascent one style Ascent high, then mapped to
		/// pixels; bold, italic, underline and strike-out come from extra, or the style's Extra.
		/// </summary>
		public override void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, Box textBox)
		{
			if (graphics == null || style == null || string.IsNullOrEmpty(str)) return;
			grTextStyleExtra ex = (extra != null) ? extra : style.Extra;
			using (GraphicsPath path = style.GetTextPath(str, ex))
			{
				if (path.PointCount == 0) return;
				PointF[] pts = path.PathPoints;
				byte[] types = path.PathTypes;
				MiviTro.Geometry.Matrix w2p = World2Pixelmatrix;
				System.Collections.Generic.List<PointF> pixels = new System.Collections.Generic.List<PointF>(pts.Length);
				System.Collections.Generic.List<byte> pixelTypes = new System.Collections.Generic.List<byte>(pts.Length);
				for (int i = 0; i < pts.Length; i++)
				{
					// libgdiplus leaves a start point with no figure after some glyphs, and a path made with one draws nothing
					if ((types[i] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Start && (i + 1 == pts.Length || (types[i + 1] & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Start)) continue;
					pixels.Add(Dev(w2p.Transform(new gPoint(pts[i].X, pts[i].Y, 0.0))));
					pixelTypes.Add(types[i]);
				}
				using (GraphicsPath pixelpath = new GraphicsPath(pixels.ToArray(), pixelTypes.ToArray(), FillMode.Winding))
				using (Brush brush = GdiBrush)
					graphics.FillPath(brush, pixelpath);
			}
			TestTimerEvent();
		}

		/// <summary>
		/// Draws the image over the rectangle from the origin of the current matrix to
		/// (cWidth, cHeight), its top row at y = cHeight.
		/// </summary>
		public override void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
		{
			if (graphics == null || cImage == null) return;
			Bitmap bmp = cImage.GetBitmap();
			if (bmp == null) return;
			MiviTro.Geometry.Matrix w2p = World2Pixelmatrix;
			gPoint ul = w2p.Transform(new gPoint(0.0, cHeight, 0.0));
			gPoint ur = w2p.Transform(new gPoint(cWidth, cHeight, 0.0));
			gPoint ll = w2p.Transform(new gPoint(0.0, 0.0, 0.0));
			PointF[] dest = new PointF[] { Dev(ul), Dev(ur), Dev(ll) };
			InterpolationMode old = graphics.InterpolationMode;
			graphics.InterpolationMode = cImage.GdiInterpolationMode;
			using (ImageAttributes attr = cImage.GetImageAttributes(PenStyle.AlphaBlending))
				graphics.DrawImage(bmp, dest, new RectangleF(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel, attr);
			graphics.InterpolationMode = old;
			TestTimerEvent();
		}

		/// <summary>
		/// Fills the polygon inpoints with the image, tiled from the origin, turned by angle
		/// (radians) and scaled so that one image pixel spans scale units.
		/// </summary>
		public override void DrawImagePolygon(object sender, ImageBind cImage, double angle, double scale, gPoints inpoints)
		{
			if (graphics == null || cImage == null || inpoints == null || inpoints.Count < 3) return;
			Bitmap bmp = cImage.GetBitmap();
			if (bmp == null) return;
			PointF[] pts = ToPixels(inpoints);
			MiviTro.Geometry.Matrix w2p = World2Pixelmatrix;
			// The image's pixel axes in screen pixels: x along angle, y against it so rows go up.
			double ca = Math.Cos(angle) * scale, sa = Math.Sin(angle) * scale;
			PointF o = Dev(w2p.Transform(new gPoint(0.0, 0.0, 0.0)));
			PointF ux = Dev(w2p.Transform(new gPoint(ca, sa, 0.0)));
			PointF uy = Dev(w2p.Transform(new gPoint(sa, -ca, 0.0)));
			using (TextureBrush brush = new TextureBrush(bmp, WrapMode.Tile))
			{
				brush.Transform = new System.Drawing.Drawing2D.Matrix(ux.X - o.X, ux.Y - o.Y, uy.X - o.X, uy.Y - o.Y, o.X, o.Y);
				graphics.FillPolygon(brush, pts);
			}
			TestTimerEvent();
		}

		/// <summary>
		/// Turns what is drawn on MemoryBitmap to grays (GrayScale), or to black and white
		/// (bmColor): the palette's forground wherever it is not the background.
		/// </summary>
		public override void ApplyColorPalette()
		{
			Bitmap bmp = MemoryBitmap;
			if (bmp == null || ColorPalette == ColorDisplay.TrueColor) return;
			int bk = BkColor.ToArgb(), fore = (Palette != null ? Palette.Forground : Color.Black).ToArgb();
			BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] px = new int[data.Stride / 4 * data.Height];
			System.Runtime.InteropServices.Marshal.Copy(data.Scan0, px, 0, px.Length);
			for (int i = 0; i < px.Length; i++)
			{
				Color c = Color.FromArgb(px[i]);
				int l = (c.R * 299 + c.G * 587 + c.B * 114) / 1000;
				if (ColorPalette == ColorDisplay.GrayScale) px[i] = Color.FromArgb(c.A, l, l, l).ToArgb();
				else if (px[i] != bk) px[i] = fore;
			}
			System.Runtime.InteropServices.Marshal.Copy(px, 0, data.Scan0, px.Length);
			bmp.UnlockBits(data);
		}

		/// <summary>
		/// Paints the drawing area with color; with applyGradient and a gradient color in the
		/// global properties the area goes from color at the top to it at the bottom. An empty
		/// color paints nothing.
		/// </summary>
		public override void Clear(Color color, bool applyGradient)
		{
			if (graphics == null || vdRender.IsColorEmpty(color)) return;
			Rectangle rect = new Rectangle(UpperLeft.X, UpperLeft.Y, Math.Max(1, Width), Math.Max(1, Height));
			Color bottom = GlobalProperties.BkGradientColor;
			Brush brush = (applyGradient && !bottom.IsEmpty)
				? (Brush)new LinearGradientBrush(rect, color, bottom, LinearGradientMode.Vertical)
				: new SolidBrush(color);
			using (brush)
			{
				GraphicsState st = graphics.Save();
				graphics.ResetClip();
				graphics.FillRectangle(brush, rect);
				graphics.Restore(st);
			}
		}
	}
}

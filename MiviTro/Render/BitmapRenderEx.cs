/*
 * Draws lines, polylines, boxes, points and solid polygons straight into the pixel memory of the
 * render's MemoryBitmap while it is locked, and hands each of these calls to the GDI+ base render
 * while it is not. Lock pins the bitmap with LockBits and passes the BitmapData, the background
 * color and the pen color to a PixelDrawingSurface; UnLock releases the bits before clearing the
 * surface. Calls that need GDI+ itself, namely text, images, clipping changes, clears and gradient
 * polygons, unlock, call the base and lock again, so GDI+ works on an unpinned bitmap. Pen changes
 * are forwarded so pixel drawing follows the current pen.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using MiviTro.Geometry;

namespace MiviTro.Render
{
	public sealed class BitmapRenderEx:GDIPlusRender
	{
		/// <summary>The render draws into its own graphics (its MemoryBitmap), not the control's.</summary>
		public bool UseDifferentGraphics { get; set; }

		/// <summary>
		/// Holds the locked BitmapData between Lock and UnLock; its lock state is half of IsLock.
		/// </summary>
		PixelDrawingSurface memSurface = new PixelDrawingSurface();
		/// <summary>
		/// Scratch point reused by DrawPoint for the pixel-space position, so each call avoids a
		/// new allocation.
		/// </summary>
		MiviTro.Geometry.gPoint _sp = new MiviTro.Geometry.gPoint();

		public BitmapRenderEx(vdRender OriginalRender):base(OriginalRender)
		{
		}

		/// <summary>
		/// True only when the base render is locked and the surface holds bitmap data; the
		/// direct-pixel paths below check it before touching memory.
		/// </summary>
		public override bool IsLock
		{
			get	
			{	
				return base.IsLock && this.memSurface.IsLock();
			}
		}

		public override void Lock()
		{
			base.Lock ();
			if(this.MemoryBitmap == null) return;
			// Already pinned: returning here keeps LockBits from being called a second time on the
			// same bitmap.
			if(this.IsLock) return;
			
			BitmapData bmpData = null;
			bmpData = this.MemoryBitmap.LockBits(new Rectangle(0,0,this.MemoryBitmap.Width,this.MemoryBitmap.Height),
										ImageLockMode.ReadWrite,
										this.MemoryBitmap.PixelFormat);

			// Highlight dots and patterns paint in this background color, taken from the palette
			// when there is one.
			memSurface.Lock(bmpData, this.Palette != null ? this.Palette.Background : BkColor);
			this.memSurface.SetColor(SystemPenColor,ActiveHighLightFilter == vdRender.HighLightFilter.On);
		}

		public override void PenStyleChanged(vdGdiPenStyle previousPen)
		{
			base.PenStyleChanged (previousPen);
			memSurface.SetColor(SystemPenColor,ActiveHighLightFilter == vdRender.HighLightFilter.On);
		}

		public override void StartDraw(bool updateproperties)
		{
			base.StartDraw (updateproperties);
			DrawEvTxt();
		}


		public override void UnLock()
		{
			base.UnLock ();
			// UnlockBits needs the BitmapData the surface still holds, so the surface is cleared
			// only afterwards.
			if(this.MemoryBitmap != null && memSurface.BitmapBytesData != null)
				this.MemoryBitmap.UnlockBits(memSurface.BitmapBytesData);
			memSurface.UnLock();
		}

		public override void OnUpdateClipping(bool ispop)
		{
			bool IsLock2 = IsLock;
			if (IsLock2)
				UnLock();
			base.OnUpdateClipping (ispop);
			if (IsLock2)
				Lock();
		}

		public override void Clear(Color color,bool applyGradient)
		{
			bool IsLock2 = IsLock;
			if (IsLock2)
				UnLock();
			base.Clear (color,applyGradient);
			// An empty clear color copies the layout bitmap's area at OwnerGraphicsOffset to this
			// render's origin, e.g. offset (100,50) with a 200x150 render copies layout pixels x
			// 100..299, y 50..199; this runs while unlocked because graphics draws into the
			// bitmap.
			if(vdRender.IsColorEmpty(color) && LayoutRender != null && graphics!=null && LayoutRender.MemoryBitmap != null)
			{
				Rectangle layoutRect = new Rectangle(0,0,this.Width, this.Height);
				Rectangle modelRect = new Rectangle(OwnerGraphicsOffset.X,OwnerGraphicsOffset.Y,this.Width, this.Height);
				graphics.DrawImage(LayoutRender.MemoryBitmap,layoutRect,modelRect,GraphicsUnit.Pixel);
			}
			if (IsLock2)
				Lock();
		}

		public override void PixelLineDraw(gPoint p1, gPoint p2)
		{
			if(!IsLock)
			{
				base.PixelLineDraw (p1, p2);
				return;
			}
			float w = this.PenStyle.GetPixelWidth(this);
			// Passing segment 0 of 1 marks the line as both first and last segment, which decides
			// the cap style in the wide-line path.
			this.memSurface.LineDraw((int)Math.Round(p1.x),(int)Math.Round(p1.y),
									(int)Math.Round(p2.x),(int)Math.Round(p2.y),(int)Math.Round(w),0,1);
		}

		public override void DrawPLine(object sender, gPoints points)
		{
			if(!IsLock)
			{
				base.DrawPLine (sender, points);
				return;
			}

			if(points == null || points.Count < 2) return;

			// Only solid line types are drawn here; patterned ones go to the line type itself
			// along with this render.
			if(this.PenStyle.LineType.IsDrawSolid(this))
			{
				float w = this.PenStyle.GetPixelWidth(this);
				Point[] spoints = World2Pixelmatrix.gPoints2POINTArray(points);
				this.memSurface.DrawPolyline(spoints,(int)Math.Round(w));
			}
			else
			{
				this.PenStyle.LineType.DrawPLine(sender,this,points,0.0);
			}
			this.TestTimerEvent();
		}

		public override void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, Box textBox)
		{
			bool IsLock2 = IsLock;
			if (IsLock2)
				UnLock();
			base.DrawString (sender, style, extra, str, textBox);
			if (IsLock2)
				Lock();
		}

		public override void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
		{
			bool IsLock2 = IsLock;
			if (IsLock2)
				UnLock();
			base.DrawImage (sender, cImage, cWidth, cHeight);
			if (IsLock2)
				Lock();
		}

		public override void DrawImagePolygon(object sender, ImageBind cImage, double angle, double scale, gPoints inpoints)
		{
			bool IsLock2 = IsLock;
			if (IsLock2)
				UnLock();
			base.DrawImagePolygon (sender, cImage, angle,  scale, inpoints);
			if (IsLock2)
				Lock();
		}

		public override void DrawPoint(object sender, gPoint sp)
		{
			World2Pixelmatrix.TransformPt2d(sp,_sp);
			// Points outside the render are dropped before any byte offset is computed.
			if(!this.Contains(new Point((int)_sp.x,(int)_sp.y))) return;

			if(this.memSurface.IsLock())
			{
				// Color.Empty keeps the pen color already set on the surface.
				this.memSurface.DrawPixel(Color.Empty,(int)_sp.x,(int)_sp.y);
			}
			else
			{
				this.PixelLineDraw(_sp,_sp);
				this.TestTimerEvent();
			}
		}

		public override bool DrawGdiBox(Point center, int size)
		{
			if(!IsLock)
				return base.DrawGdiBox (center, size);
			// Half size by integer division: size 7 or 6 both give wh 3, a box from center-3 to
			// center+3.
			int wh = size/2;
			Point[] rect = new Point[5];

			rect[0].X = center.X-wh; rect[0].Y = center.Y-wh;
			rect[1].X = center.X+wh; rect[1].Y = center.Y-wh;
			rect[2].X = center.X+wh; rect[2].Y = center.Y+wh;
			rect[3].X = center.X-wh; rect[3].Y = center.Y+wh;
			// The fifth point repeats the first so DrawPolyline sees the outline as closed.
			rect[4].X = center.X-wh; rect[4].Y = center.Y-wh;

			float w = this.PenStyle.GetPixelWidth(this);
			this.memSurface.DrawPolyline(rect,(int)Math.Round(w));
			this.TestTimerEvent();
			return true;
		}

		public override void DrawSolidPolygon(object sender, gPoints inpoints, vdRender.PolygonType ptype)
		{
			if(!IsLock)
			{
				base.DrawSolidPolygon (sender, inpoints, ptype);
				return;
			}

			// Gradient fills need the GDI+ base, so the bits are released for that call and pinned
			// again.
			if (PenStyle.gradientTypeProp != vdGdiPenStyle.GradientType.NoGradient)
			{
				UnLock();
				base.DrawSolidPolygon(sender, inpoints, ptype);
				Lock();
				return;
			}

			if(inpoints.Count <3)return;
			Point[] points;
			// Triangle strips use their own conversion to pixel points before the scanline fill.
			if(ptype != vdRender.PolygonType.TriangleStrip)
				points = World2Pixelmatrix.gPoints2POINTArray(inpoints);
			else
				points = World2Pixelmatrix.gPoints2POINTArrayTrig(inpoints);

			this.memSurface.FillPolygon(points);
			this.TestTimerEvent();
		}

	}
}

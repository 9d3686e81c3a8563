using System;
using System.Drawing;
using System.Collections.Generic;

using MiviTro.Geometry;

namespace MiviTro.Render
{
	/// <summary>
	/// Base of every renderer. Holds the view (center, size and the pixel rectangle), the stack of
	/// object matrices and the stack of pen styles, and maps world points to pixels through
	/// World2Pixelmatrix. Lines reach the device through PixelLineDraw; the device renderers
	/// (GDIPlusRender, vdrawglRender) override the drawing members.
	/// </summary>
	public class vdRender : IDisposable
	{
		#region enums
		public enum DrawStatus
		{
			Successed = 0,
			Break = 1,
			Clipped = 2,
			Drawn = 3,
		}

		public enum Mode
		{
			Wire2d = 0,
			Wire3d = 1,
			Hide = 2,
			Shade = 3,
			Render = 4,
			RenderOn = 5,
			OpenGLRender = 6,
			ShadeOn = 7,
			Wire2dGdiPlus = 8,
		}

		public enum PolygonType
		{
			polygonNormal = 0,
			TriangleStrip = 1,
			Complex = 2,
			None = 3,
		}

		public enum HighLightFilter
		{
			None = 0,
			On = 1,
			Select = 2,
		}

		public enum VdConstPerspectiveMod
		{
			PerspectOFF = 0,
			PerspectON = 1,
		}

		public enum RenderingQualityMode
		{
			HighSpeed = 0,
			NormalQuality = 1,
			Mid = 2,
		}

		[Flags]
		public enum PolylineFlag
		{
			None = 0,
			NoMoveOrError = 1,
		}

		[Flags]
		public enum MatrixPushFlag
		{
			vdNone = 0,
			AlignToView = 1,
			vdPushAlignToViewMatrix = 2,
			vdPushAlignToViewPointRight = 4,
		}

		public enum PolygonModeEnum
		{
			FILL = 0,
		}

		public enum ShadowLightModeFlag
		{
			None = 0,
			ApplyShadow = 1,
		}

		public enum DisplayMode
		{
			Solid = 0,
			Outline = 1,
			HiddenLineRemoved = 2,
			SCREEN_ACTION = 3,
			SCREEN_ACTION_HIGHLIGHT = 4,
		}
		#endregion

		/// <summary>
		/// When true, wide lines end in square caps instead of round ones.
		/// </summary>
		public static bool PenCapsSquare = false;

		vdRender mOriginalRender;
		vdRenderGlobalProperties mGlobalProperties;
		SystemPalette mPalette;
		Graphics mGraphics;
		Bitmap mMemoryBitmap;
		Point mUpperLeft = new Point(0, 0);
		int mWidth = 0;
		int mHeight = 0;
		gPoint mViewCenter = new gPoint();
		double mViewSize = 1.0;
		Color mBkColor = Color.White;
		Mode mRenderMode = Mode.Wire2d;
		bool mStarted = false;
		bool mIsLock = false;
		DrawStatus mStatusDraw = DrawStatus.Successed;
		internal HighLightFilter highLightFilter = HighLightFilter.None;

		Matrix mCurrentMatrix = new Matrix();
		Matrix mWorld2Pixel = null;
		Matrix mView2Pixel = null;
		Stack<Matrix> mMatrixStack = new Stack<Matrix>();

		vdGdiPenStyle mPenStyle = new vdGdiPenStyle();
		vdGdiPenStyle mLockPenStyle = null;
		Stack<vdGdiPenStyle> mPenStack = new Stack<vdGdiPenStyle>();

		/// <summary>
		/// A renderer made from another takes over its view, its palette and its global
		/// properties, so it draws the same picture; null starts from a unit view.
		/// </summary>
		public vdRender(vdRender OriginalRender)
		{
			mOriginalRender = OriginalRender;
			if (OriginalRender != null)
			{
				mGlobalProperties = OriginalRender.GlobalProperties;
				mPalette = OriginalRender.Palette;
				mWidth = OriginalRender.Width;
				mHeight = OriginalRender.Height;
				mUpperLeft = OriginalRender.UpperLeft;
				mViewCenter = new gPoint(OriginalRender.ViewCenter);
				mViewSize = OriginalRender.ViewSize;
				mBkColor = OriginalRender.BkColor;
				mRenderMode = OriginalRender.RenderMode;
				mCurrentMatrix = new Matrix(OriginalRender.World2ViewMatrix);
			}
			else
			{
				mGlobalProperties = new vdRenderGlobalProperties();
			}
		}

		#region view
		public virtual Graphics graphics
		{
			get { return mGraphics; }
			set { mGraphics = value; }
		}

		public virtual Bitmap MemoryBitmap
		{
			get { return mMemoryBitmap; }
			set { mMemoryBitmap = value; }
		}

		/// <summary>
		/// Where the drawing area starts on the graphics (the control) drawn into; pixels count
		/// from the corner of the control, so the area's pixels start here.
		/// </summary>
		public virtual Point UpperLeft
		{
			get { return mUpperLeft; }
			set { mUpperLeft = value; MatrixViewChanged(); }
		}

		/// <summary>
		/// Width of the drawing area in pixels.
		/// </summary>
		public int Width
		{
			get { return mWidth; }
			set { mWidth = value; MatrixViewChanged(); }
		}

		/// <summary>
		/// Height of the drawing area in pixels.
		/// </summary>
		public int Height
		{
			get { return mHeight; }
			set { mHeight = value; MatrixViewChanged(); }
		}

		public Rectangle ClientRectangle
		{
			get { return new Rectangle(UpperLeft, new Size(mWidth, mHeight)); }
		}

		/// <summary>
		/// The view point shown at the middle of the drawing area.
		/// </summary>
		public gPoint ViewCenter
		{
			get { return mViewCenter; }
			set { mViewCenter = new gPoint(value); MatrixViewChanged(); }
		}

		/// <summary>
		/// The height of the view, in view units, that fills the drawing area.
		/// </summary>
		public double ViewSize
		{
			get { return mViewSize; }
			set { mViewSize = value; MatrixViewChanged(); }
		}

		/// <summary>
		/// View units per pixel.
		/// </summary>
		public double PixelSize
		{
			get { return (mHeight <= 0) ? mViewSize : mViewSize / mHeight; }
		}

		public virtual float DpiY
		{
			get { return (float)GlobalProperties.ScreenDPI; }
		}

		public virtual vdRender.Mode RenderMode
		{
			get { return mRenderMode; }
			set { mRenderMode = value; }
		}

		public Color BkColor
		{
			get { return mBkColor; }
			set { mBkColor = value; }
		}

		public SystemPalette Palette
		{
			get { return mPalette; }
			set { mPalette = value; }
		}

		public vdRenderGlobalProperties GlobalProperties
		{
			get { return mGlobalProperties; }
			set { mGlobalProperties = value; }
		}

		/// <summary>
		/// The bitmaps of the control drawn into, shared through the global properties.
		/// </summary>
		public BitmapWrapper GraphicsContext
		{
			get { return (mGlobalProperties != null) ? mGlobalProperties.GraphicsContext : null; }
		}

		/// <summary>
		/// True when the renderer keeps a depth buffer that hides what lies behind.
		/// </summary>
		public virtual bool IsDepthBufferEnable
		{
			get { return false; }
		}

		/// <summary>
		/// True for a renderer that draws through OpenGL.
		/// </summary>
		public virtual bool IsOpenGLRender
		{
			get { return OpenGLRender != null; }
		}

		/// <summary>
		/// The OpenGL side of the renderer; null when it draws without OpenGL.
		/// </summary>
		public virtual IvdOpenGLRender OpenGLRender
		{
			get { return this as IvdOpenGLRender; }
		}

		/// <summary>
		/// The renderer this one was made from (the layout's), whose finished picture lies
		/// under this one; null for a renderer made on its own.
		/// </summary>
		public vdRender LayoutRender
		{
			get { return mOriginalRender; }
		}

		/// <summary>
		/// Where this renderer's drawing area starts inside the layout renderer's bitmap.
		/// </summary>
		public Point OwnerGraphicsOffset
		{
			get
			{
				if (mOriginalRender == null) return new Point(0, 0);
				return new Point(mUpperLeft.X - mOriginalRender.UpperLeft.X, mUpperLeft.Y - mOriginalRender.UpperLeft.Y);
			}
		}

		public HighLightFilter ActiveHighLightFilter
		{
			get { return highLightFilter; }
			set { highLightFilter = value; }
		}

		public DrawStatus StatusDraw
		{
			get { return mStatusDraw; }
			set { mStatusDraw = value; }
		}

		public bool Started
		{
			get { return mStarted; }
		}

		public bool Contains(Point pixel)
		{
			return ClientRectangle.Contains(pixel);
		}

		public static bool IsColorEmpty(Color color)
		{
			return color.IsEmpty;
		}
		#endregion

		#region matrices
		/// <summary>
		/// World to view matrix of the drawing: CurrentMatrix under every pushed matrix; the
		/// identity looks at the xy plane from above.
		/// </summary>
		Matrix World2ViewMatrix
		{
			get
			{
				if (mMatrixStack.Count == 0) return mCurrentMatrix;
				Matrix[] pushed = mMatrixStack.ToArray();
				return pushed[pushed.Length - 1];
			}
		}

		/// <summary>
		/// From the coordinates of the items drawn to view: with nothing pushed the world to view
		/// matrix of the drawing (a layout keeps its view matrix here).
		/// </summary>
		public Matrix CurrentMatrix
		{
			get { return mCurrentMatrix; }
			set { mCurrentMatrix = new Matrix(value); mWorld2Pixel = null; }
		}

		/// <summary>
		/// View to pixel: the view center goes to the middle of the area (UpperLeft plus half
		/// its size), one view unit to 1/PixelSize pixels, and y grows downwards as on the screen.
		/// </summary>
		public Matrix View2PixelMatrix
		{
			get
			{
				Point ul = UpperLeft;
				if (mView2Pixel == null || ul != mView2PixelUpperLeft)
				{
					double scale = 1.0 / PixelSize;
					Matrix m = new Matrix();
					m.TranslateMatrix(-mViewCenter.x, -mViewCenter.y, 0.0);
					m.ScaleMatrix(scale, -scale, scale);
					m.TranslateMatrix(ul.X + mWidth / 2.0, ul.Y + mHeight / 2.0, 0.0);
					mView2Pixel = m;
					mView2PixelUpperLeft = ul;
					mWorld2Pixel = null;
				}
				return mView2Pixel;
			}
		}
		Point mView2PixelUpperLeft;

		/// <summary>
		/// From the coordinates of the items drawn (CurrentMatrix) to pixels.
		/// </summary>
		public Matrix World2Pixelmatrix
		{
			get
			{
				Matrix v2p = View2PixelMatrix;
				if (mWorld2Pixel == null)
				{
					Matrix m = new Matrix(mCurrentMatrix);
					m.Multiply(v2p);
					mWorld2Pixel = m;
				}
				return mWorld2Pixel;
			}
		}

		public Matrix View2Worldmatrix
		{
			get { return World2ViewMatrix.GetInvertion(); }
		}

		void MatrixViewChanged()
		{
			mView2Pixel = null;
			mWorld2Pixel = null;
		}

		/// <summary>
		/// Items drawn after this call are in the coordinates of mat, which maps them into the
		/// current ones.
		/// </summary>
		public virtual void PushMatrix(Matrix mat)
		{
			mMatrixStack.Push(mCurrentMatrix);
			Matrix m = new Matrix(mat);
			m.Multiply(mCurrentMatrix);
			mCurrentMatrix = m;
			mWorld2Pixel = null;
		}

		/// <summary>
		/// Items drawn after this call are in view coordinates.
		/// </summary>
		public virtual void PushToViewMatrix()
		{
			mMatrixStack.Push(mCurrentMatrix);
			mCurrentMatrix = new Matrix();
			mWorld2Pixel = null;
		}

		public virtual void PopMatrix()
		{
			if (mMatrixStack.Count == 0) return;
			mCurrentMatrix = mMatrixStack.Pop();
			mWorld2Pixel = null;
		}
		#endregion

		#region pen
		/// <summary>
		/// The pen items are drawn with: LockPenStyle while one is set, else the last pushed.
		/// </summary>
		public vdGdiPenStyle PenStyle
		{
			get { return (mLockPenStyle != null) ? mLockPenStyle : mPenStyle; }
		}

		/// <summary>
		/// A pen forced on everything drawn, whatever pens the items push; null for none.
		/// </summary>
		public vdGdiPenStyle LockPenStyle
		{
			get { return mLockPenStyle; }
			set { mLockPenStyle = value; }
		}

		/// <summary>
		/// True while the items drawn are recorded into a list; this renderer records none.
		/// </summary>
		public virtual bool IsCreatingList
		{
			get { return false; }
		}

		/// <summary>
		/// The pen styles pushed under the current one.
		/// </summary>
		protected internal Stack<vdGdiPenStyle> PenStyleStack
		{
			get { return mPenStack; }
		}

		/// <summary>
		/// The color lines and fills are drawn with: the pen color with the pen's alpha. An empty
		/// pen color draws with the palette's forground, or black without a palette.
		/// </summary>
		public Color SystemPenColor
		{
			get
			{
				vdGdiPenStyle pen = PenStyle;
				Color c = pen.color;
				if (c.IsEmpty) c = (mPalette != null) ? mPalette.Forground : Color.Black;
				return Color.FromArgb(pen.AlphaBlending, c.R, c.G, c.B);
			}
		}

		public void PushPenstyle(vdGdiPenStyle penstyle)
		{
			vdGdiPenStyle previous = mPenStyle;
			mPenStack.Push(previous);
			mPenStyle = penstyle;
			PenStyleChanged(previous);
		}

		public void PopPenstyle()
		{
			if (mPenStack.Count == 0) return;
			vdGdiPenStyle previous = mPenStyle;
			mPenStyle = mPenStack.Pop();
			PenStyleChanged(previous);
		}

		/// <summary>
		/// Called after the pen style changed, with the pen that was active before.
		/// </summary>
		public virtual void PenStyleChanged(vdGdiPenStyle previousPen)
		{
		}
		#endregion

		#region drawing cycle
		public virtual void Init()
		{
			// the pushed matrices are dropped, the view matrix stays
			while (mMatrixStack.Count > 0) mCurrentMatrix = mMatrixStack.Pop();
			MatrixViewChanged();
		}

		/// <summary>
		/// Starts a drawing; Started tells whether there is a surface to draw on.
		/// </summary>
		public virtual void StartDraw(bool updateproperties)
		{
			mStatusDraw = DrawStatus.Successed;
			mStarted = (graphics != null || MemoryBitmap != null) && mWidth > 0 && mHeight > 0;
			if (mStarted) Lock();
		}

		/// <summary>
		/// The notice drawn at the top left of a drawing while the library runs without a
		/// licence; only a valid licence clears it.
		/// </summary>
		internal static string EvaluationNotice = "Evaluation";

		/// <summary>
		/// Draws EvaluationNotice over the drawing area.
		/// </summary>
		protected void DrawEvTxt()
		{
			if (string.IsNullOrEmpty(EvaluationNotice) || graphics == null) return;
			bool islock = IsLock;
			if (islock) UnLock();
			using (Brush brush = new SolidBrush(Color.FromArgb(160, Color.Gray)))
				graphics.DrawString(EvaluationNotice, SystemFonts.DefaultFont, brush, (MemoryBitmap != null) ? 0 : mUpperLeft.X, (MemoryBitmap != null) ? 0 : mUpperLeft.Y);
			if (islock) Lock();
		}

		public virtual void EndDraw()
		{
			if (IsLock) UnLock();
			mStarted = false;
		}

		public virtual bool IsLock
		{
			get { return mIsLock; }
		}

		public virtual void Lock()
		{
			mIsLock = true;
		}

		public virtual void UnLock()
		{
			mIsLock = false;
		}

		/// <summary>
		/// Which window messages break a long drawing; None draws to the end.
		/// </summary>
		public MiviTro.WinMessages.MessageManager.BreakMessageMethod BreakOnMessage
		{
			get { return mBreakOnMessage; }
			set { mBreakOnMessage = value; }
		}
		MiviTro.WinMessages.MessageManager.BreakMessageMethod mBreakOnMessage = MiviTro.WinMessages.MessageManager.BreakMessageMethod.None;

		/// <summary>
		/// The window drawn into, whose messages may break the drawing.
		/// </summary>
		public virtual IntPtr WindowControlHandle
		{
			get { return IntPtr.Zero; }
		}

		/// <summary>
		/// The renderer that draws the items; a wrapper returns the one it wraps.
		/// </summary>
		public virtual vdRender ActiveRender
		{
			get { return this; }
		}

		/// <summary>
		/// False when a message that breaks the drawing waits for the window; StatusDraw is then
		/// set to Break.
		/// </summary>
		public bool IsMessageQueEmpty()
		{
			if (MiviTro.WinMessages.MessageManager.IsMessageQueEmpty(WindowControlHandle, mBreakOnMessage)) return true;
			mStatusDraw = DrawStatus.Break;
			return false;
		}

		/// <summary>
		/// Called while drawing; a break asked for with StatusDraw ends the drawing early.
		/// </summary>
		public virtual bool TestTimerEvent()
		{
			return mStatusDraw == DrawStatus.Break;
		}

		public virtual void Clear(Color color, bool applyGradient)
		{
		}

		public void Clear(Color color)
		{
			Clear(color, true);
		}

		/// <summary>
		/// Copies the finished picture of the area onto gr: the bitmap holds it where the control
		/// does, at UpperLeft.
		/// </summary>
		public virtual void Refresh(Graphics gr)
		{
			if (gr == null || MemoryBitmap == null) return;
			bool islock = IsLock;
			if (islock) UnLock();
			Rectangle area = ClientRectangle;
			gr.DrawImage(MemoryBitmap, area, area, GraphicsUnit.Pixel);
			if (islock) Lock();
		}

		/// <summary>
		/// Copies the pixels of source onto destination, from their top left corners.
		/// </summary>
		public static void CopyImage(Bitmap source, Bitmap destination)
		{
			if (source == null || destination == null) return;
			using (Graphics gr = Graphics.FromImage(destination))
			{
				gr.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				gr.DrawImageUnscaled(source, 0, 0);
			}
		}

		/// <summary>
		/// Sets graphics to draw fast: no anti-aliasing, nearest pixel images.
		/// </summary>
		public static void PrepareGraphicsHighSpeed(Graphics graphics)
		{
			BitmapWrapper.ApplyRenderQuality(graphics, RenderingQualityMode.HighSpeed);
		}

		public static void DrawImageUnscaled(Graphics gr, Image image, int x, int y)
		{
			if (gr == null || image == null) return;
			gr.DrawImageUnscaled(image, x, y);
		}

		/// <summary>
		/// The clip changed; the device renderers follow it.
		/// </summary>
		public virtual void OnUpdateClipping(bool ispop)
		{
		}
		#endregion

		#region primitives
		/// <summary>
		/// Draws a line between two pixel points; the device renderers override it.
		/// </summary>
		public virtual void PixelLineDraw(gPoint p1, gPoint p2)
		{
		}

		public virtual void DrawLine(object sender, gPoint sp, gPoint ep)
		{
			gPoints pts = new gPoints();
			pts.Add(sp);
			pts.Add(ep);
			DrawPLine(sender, pts);
		}

		/// <summary>
		/// Draws the polyline with the pen's line type: solid segments go to PixelLineDraw.
		/// </summary>
		public virtual void DrawPLine(object sender, gPoints points)
		{
			if (points == null || points.Count < 2) return;
			if (!PenStyle.LineType.IsDrawSolid(this))
			{
				PenStyle.LineType.DrawPLine(sender, this, points, 0.0);
				return;
			}
			Matrix w2p = World2Pixelmatrix;
			gPoint p1 = w2p.Transform(points[0]);
			for (int i = 1; i < points.Count; i++)
			{
				gPoint p2 = w2p.Transform(points[i]);
				PixelLineDraw(p1, p2);
				p1 = p2;
			}
			TestTimerEvent();
		}

		public virtual void DrawSolidPolygon(object sender, gPoints inpoints, vdRender.PolygonType ptype)
		{
			DrawPLine(sender, inpoints);
		}

		public virtual void DrawPoint(object sender, gPoint sp)
		{
			gPoint p = World2Pixelmatrix.Transform(sp);
			PixelLineDraw(p, p);
		}

		/// <summary>
		/// Draws a square of size pixels around a pixel point, as grips are drawn.
		/// </summary>
		public virtual bool DrawGdiBox(Point center, int size)
		{
			int wh = size / 2;
			gPoint p1 = new gPoint(center.X - wh, center.Y - wh);
			gPoint p2 = new gPoint(center.X + wh, center.Y - wh);
			gPoint p3 = new gPoint(center.X + wh, center.Y + wh);
			gPoint p4 = new gPoint(center.X - wh, center.Y + wh);
			PixelLineDraw(p1, p2);
			PixelLineDraw(p2, p3);
			PixelLineDraw(p3, p4);
			PixelLineDraw(p4, p1);
			return true;
		}

		public virtual void DrawBoundBox(object sender, Box box)
		{
			DrawPLine(sender, BoxPoints(box));
		}

		public virtual void DrawSolidBoundBox(object sender, Box box)
		{
			DrawSolidPolygon(sender, BoxPoints(box), PolygonType.polygonNormal);
		}

		static gPoints BoxPoints(Box box)
		{
			gPoints pts = new gPoints();
			pts.Add(new gPoint(box.Min.x, box.Min.y, box.Min.z));
			pts.Add(new gPoint(box.Max.x, box.Min.y, box.Min.z));
			pts.Add(new gPoint(box.Max.x, box.Max.y, box.Min.z));
			pts.Add(new gPoint(box.Min.x, box.Max.y, box.Min.z));
			pts.Add(new gPoint(box.Min.x, box.Min.y, box.Min.z));
			return pts;
		}

		/// <summary>
		/// Draws the outlines of str in the style's font through PixelLineDraw, the baseline
		/// along the x axis of the current matrix; the device renderers fill them instead.
		/// </summary>
		public virtual void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, Box textBox)
		{
			if (style == null || string.IsNullOrEmpty(str)) return;
			using (System.Drawing.Drawing2D.GraphicsPath path = style.GetTextPath(str, (extra != null) ? extra : style.Extra))
			{
				// about a pixel of flatness in text units
				double scale = Math.Abs(CurrentMatrix.Properties.Scales.y);
				path.Flatten(new System.Drawing.Drawing2D.Matrix(), (float)Math.Max(0.01, PixelSize / ((scale > 0.0) ? scale : 1.0)));
				if (path.PointCount == 0) return;
				PointF[] pts = path.PathPoints;
				byte[] types = path.PathTypes;
				Matrix w2p = World2Pixelmatrix;
				gPoint first = null, prev = null;
				for (int i = 0; i < pts.Length; i++)
				{
					gPoint p = w2p.Transform(new gPoint(pts[i].X, pts[i].Y, 0.0));
					byte type = (byte)(types[i] & (byte)System.Drawing.Drawing2D.PathPointType.PathTypeMask);
					if (type == (byte)System.Drawing.Drawing2D.PathPointType.Start) first = p;
					else PixelLineDraw(prev, p);
					if ((types[i] & (byte)System.Drawing.Drawing2D.PathPointType.CloseSubpath) != 0) PixelLineDraw(p, first);
					prev = p;
				}
			}
			TestTimerEvent();
		}

		/// <summary>
		/// Draws the frame of an image stretched over cWidth by cHeight units from the origin of
		/// the current matrix; the device renderers draw the image's pixels instead.
		/// </summary>
		public virtual void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
		{
			DrawBoundBox(sender, new Box(new gPoint(0.0, 0.0, 0.0), new gPoint(cWidth, cHeight, 0.0)));
		}

		/// <summary>
		/// Draws the outline of the polygon an image fills; the device renderers fill it with
		/// the image instead.
		/// </summary>
		public virtual void DrawImagePolygon(object sender, ImageBind cImage, double angle, double scale, gPoints inpoints)
		{
			if (inpoints == null || inpoints.Count < 2) return;
			gPoints pts = new gPoints();
			foreach (gPoint p in inpoints) pts.Add(p);
			pts.Add(inpoints[0]);
			DrawPLine(sender, pts);
		}
		#endregion

		public virtual void Destroy(bool bFinalized)
		{
			if (IsLock) UnLock();
		}

		public void Dispose()
		{
			Destroy(false);
		}
	}
}

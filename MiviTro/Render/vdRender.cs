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
	public class vdRender : IDisposable, IvdRenderViewProperties
	{
		#region enums
		public enum DrawStatus
		{
			Successed = 0,
			Break = 1,
			Clipped = 2,
			Drawn = 3,
			// the names the collections and the view cube use
			Success = Successed,
			Done = Successed,
			Failed = Break,
			Interrupt = Break,
			UserBreak = Break,
			// the names the text figures use
			Drawen = Drawn,
			NotDrawen = Successed,
			StillDraw = Successed,
			Cancel = Break,
			Interrupted = Break,
			// the names the layout uses
			BreakOn = Break,
			Init = Successed,
			Completted = Successed,
			// the names the selection uses
			Off = Clipped,
			Abort = Break,
			// the names the actions, the figures and the renders of MiviTro.Professional use
			OK = Successed,
			OKAY = Successed,
			Continue = Successed,
			Completed = Successed,
			Draw_Continue = Successed,
			BreakDraw = Break,
			BREAK = Break,
			UserInterrupt = Break,
			Aborted = Break,
			Skip = Break,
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
			OpenGL = OpenGLRender,
			// the names the layouts and the OpenGL list render use
			Hiddenline = Hide,
			WireframeStyle = Wire3d,
			Outline2d = Wire2d,
			SolidMappedImages = Render,
			OutlineMappedImages = RenderOn,
			// the names the point cloud and the primitives export use
			OpenGLMode = Shade,
			RenderingMode = Render,
			GdiMode = RenderOn,
			MiviTroRender = Render,
		}

		public enum PolygonType
		{
			polygonNormal = 0,
			TriangleStrip = 1,
			Complex = 2,
			None = 3,
			Filled = polygonNormal,
		}

		public enum HighLightFilter
		{
			None = 0,
			On = 1,
			Select = 2,
			// the names the actions use
			NoHighLight = None,
			eAlways = On,
			ItemsVisible = On,
			Small = On,
			highlight_gripselection = On,
		}

		public enum VdConstPerspectiveMod
		{
			PerspectOFF = 0,
			PerspectON = 1,
			Shrink = 2,
			// a parallel (not perspective) view, as the view cube is shown
			Orthogonalized = PerspectOFF,
			// the names the actions and the exports use
			Off = PerspectOFF,
			Parallel = PerspectOFF,
			On = PerspectON,
			Enabled = PerspectON,
			Perspective = PerspectON,
			ePerspective = PerspectON,
			vdPerspective = PerspectON,
			vdConstPerspective = PerspectON,
		}

		public enum RenderingQualityMode
		{
			HighSpeed = 0,
			NormalQuality = 1,
			Mid = 2,
			LessQuality = HighSpeed,
		}

		[Flags]
		public enum PolylineFlag
		{
			None = 0,
			NoMoveOrError = 1,
			LineTypeGen = 2,
			Nothing = None,
		}

		[Flags]
		public enum MatrixPushFlag
		{
			vdNone = 0,
			AlignToView = 1,
			vdPushAlignToViewMatrix = 2,
			vdPushAlignToViewPointRight = 4,
			NoStretchText = 8,
			ApplyAlignMent = 16,
			ApplyStrech = 32,
			// the name the arc aligned text sets when the texts are not stretched
			Alignement = NoStretchText,
		}

		public enum PolygonModeEnum
		{
			FILL = 0,
			LINE = 1,
			POINT = 2,
			polygonFill = FILL,
			FillMode = FILL,
		}

		public enum ShadowLightModeFlag
		{
			None = 0,
			ApplyShadow = 1,
		}

		/// <summary>
		/// Which areas of nested boundaries a hatch fills: Normal alternates inward, Outer fills only the outermost area, Ignore fills the outer boundary whole.
		/// </summary>
		public enum HatchingMethod
		{
			Normal = 0,
			Outer = 1,
			Ignore = 2,
		}

		public enum DisplayMode
		{
			Solid = 0,
			Outline = 1,
			HiddenLineRemoved = 2,
			SCREEN_ACTION = 3,
			SCREEN_ACTION_HIGHLIGHT = 4,
			BoundingBox = 5,
			Selection = 6,
		}

		/// <summary>How the grips of selected figures are highlighted.</summary>
		[Flags]
		public enum GripSelHighlight
		{
			None = 0,
			DynamicResize = 1,
		}

		public delegate void TimerPassed(object sender);

		public enum ColorDisplay
		{
			TrueColor = 0,
			GrayScale = 1,
			bmColor = 2,
		}

		/// <summary>The axes the ortho mode locks to.</summary>
		[Flags]
		public enum OrthoModeAxisEnum
		{
			X = 1,
			Y = 2,
			Z = 4,
			XY = 3,
			XYZ = 7,
			MapZ = 8,
		}

		public enum GridDrawingStyle
		{
			Points = 0,
			Dots = 1,
			Lines = 2,
		}

		public enum VdConstSnapStyle
		{
			VdSnapOrthogonal = 0,
			VdSnapHexagonal = 1,
		}

		public enum VdConstSnapIso
		{
			VdRectangular = 0,
			VdLeftIso = 1,
			VdTopIso = 2,
			VdRightIso = 3,
		}

		/// <summary>Where snap and grid apply.</summary>
		[Flags]
		public enum SnapModeFlags
		{
			None = 0,
			ModelSpace = 1,
			PaperSpace = 2,
		}

		/// <summary>How linetypes are scaled inside viewports.</summary>
		public enum ViewportLTScaleFlag
		{
			Default = 0,
			ByViewportScale = 1,
		}

		/// <summary>Which figures a renderer draws.</summary>
		[Flags]
		public enum RenderingFilterFlag
		{
			None = 0,
			IgnoreHatches = 1,
			IgnoreTexts = 2,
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
		DisplayMode mDisplay = DisplayMode.Solid;
		int mCurveResolution = 0;
		ColorDisplay mColorPalette = ColorDisplay.TrueColor;
		Stack<object> mDrawFigureList = new Stack<object>();
		Stack<HighLightFilter> mHighLightStack = new Stack<HighLightFilter>();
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
		public vdRender() : this(null)
		{
		}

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
		public virtual double PixelSize
		{
			get { return (mHeight <= 0) ? mViewSize : mViewSize / mHeight; }
		}

		/// <summary>
		/// How the figures are drawn (solid, outline...).
		/// </summary>
		public virtual vdRender.DisplayMode Display
		{
			get { return mDisplay; }
			set { mDisplay = value; }
		}

		/// <summary>
		/// True when the bound (in the coordinates drawn) meets the drawing area, so what lies in it is drawn; an empty
		/// bound is taken as meeting it.
		/// </summary>
		public virtual bool IsBoundaryClip(Box bound)
		{
			if (bound == null || bound.IsEmpty) return true;
			Box pix = new Box();
			Matrix w2p = World2Pixelmatrix;
			foreach (gPoint p in bound.TogPoints())
			{
				pix.AddPoint(w2p.Transform(p));
				pix.AddPoint(w2p.Transform(new gPoint(p.x, p.y, bound.Max.z)));
			}
			Point ul = UpperLeft;
			return !(pix.Max.x < ul.X || pix.Min.x > ul.X + Width || pix.Max.y < ul.Y || pix.Min.y > ul.Y + Height);
		}

		/// <summary>
		/// Segments of a full circle when curves are sampled; 0 lets each figure use its default.
		/// </summary>
		public virtual int CurveResolution
		{
			get { return mCurveResolution; }
			set { mCurveResolution = value; }
		}

		/// <summary>
		/// The pixel size curves are sampled for (finer samples are not visible).
		/// </summary>
		public virtual double CurveResPixelSize
		{
			get { return PixelSize; }
		}

		/// <summary>
		/// How colors are output (true colors or gray scale).
		/// </summary>
		public virtual ColorDisplay ColorPalette
		{
			get { return mColorPalette; }
			set { mColorPalette = value; }
		}

		public virtual float DpiY
		{
			get { return (float)vdRenderGlobalProperties.ScreenDPI; }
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

		public virtual bool Started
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

		#region view properties
		/// <summary>
		/// The object (a viewport, a layout) the renderer draws for.
		/// </summary>
		public object OwnerObject { get; set; }

		public VdConstSnapStyle SnapStyle { get; set; }
		public VdConstSnapIso SnapIso { get; set; }
		/// <summary>The rotation of the snap and grid, in radians.</summary>
		public double SnapAngle { get; set; }
		public bool ShowUCSAxis { get; set; } = true;
		public RenderingFilterFlag RenderingFilter { get; set; }
		/// <summary>The angle of view of the perspective camera, in radians.</summary>
		public double LensAngle { get; set; } = 60.0 * Math.PI / 180.0;
		public double FocalLength { get; set; } = 1.0;
		public VdConstPerspectiveMod PerspectiveMod { get; set; }
		public double TwistAngle { get; set; }
		public Color BkGradientColor { get; set; } = Color.Empty;
		public double BkGradientAngle { get; set; }
		public bool IsBlackAndWhite { get; set; }

		public bool IsPerspectiveModeOn
		{
			get { return PerspectiveMod == VdConstPerspectiveMod.PerspectON; }
		}

		public virtual bool IsWire2d
		{
			get { return RenderMode == vdRender.Mode.Wire2d || RenderMode == vdRender.Mode.Wire2dGdiPlus; }
		}

		/// <summary>The draw status as a number.</summary>
		public int Status
		{
			get { return (int)StatusDraw; }
		}

		/// <summary>
		/// The view direction in world coordinates, from the eye into the drawing.
		/// </summary>
		public Vector ViewDir
		{
			get
			{
				Vector z = View2Worldmatrix.Zdir;
				double len = z.Length;
				if (len > 0.0) z = new Vector(z.x / len, z.y / len, z.z / len);
				return z;
			}
		}

		/// <summary>
		/// The lower left corner of the view in view coordinates.
		/// </summary>
		public gPoint GetMinPoint()
		{
			double h = ViewSize / 2.0, w = h * ((Height > 0) ? (double)Width / Height : 1.0);
			return new gPoint(ViewCenter.x - w, ViewCenter.y - h, 0.0);
		}

		/// <summary>
		/// The upper right corner of the view in view coordinates.
		/// </summary>
		public gPoint GetMaxPoint()
		{
			double h = ViewSize / 2.0, w = h * ((Height > 0) ? (double)Width / Height : 1.0);
			return new gPoint(ViewCenter.x + w, ViewCenter.y + h, 0.0);
		}

		/// <summary>
		/// The view rectangle lines are clipped to, in view coordinates.
		/// </summary>
		public virtual ClipLineObj ClipBounds
		{
			get
			{
				gPoint p1 = GetMinPoint(), p2 = GetMaxPoint();
				return new ClipLineObj(p1.x, p2.x, p1.y, p2.y);
			}
		}

		public Matrix Pixel2ViewMatrix
		{
			get { return View2PixelMatrix.GetInvertion(); }
		}

		/// <summary>The world to view matrix of the drawing (the view matrix set at StartDraw).</summary>
		public Matrix StartedWorldToViewMatrix
		{
			get { return World2ViewMatrix; }
		}

		public Matrix StartedViewToWorldMatrix
		{
			get { return World2ViewMatrix.GetInvertion(); }
		}

		/// <summary>The view point at the pixel.</summary>
		public gPoint Pixel2View(Point pixel)
		{
			return Pixel2ViewMatrix.Transform(new gPoint(pixel.X, pixel.Y, 0.0));
		}

		/// <summary>The world point of the view point.</summary>
		public gPoint ViewToRealWorldPoint(gPoint viewpoint)
		{
			return View2Worldmatrix.Transform(viewpoint);
		}

		/// <summary>
		/// The view size that shows box (world) whole in a drawing area of the current size.
		/// </summary>
		public double GetFittingViewSize(Box box)
		{
			if (box == null || box.IsEmpty) return ViewSize;
			Box b = new Box(box);
			b.TransformBy(World2ViewMatrix);
			double aspect = (Height > 0) ? (double)Width / Height : 1.0;
			return Math.Max(b.Height, b.Width / aspect);
		}

		/// <summary>
		/// The view center and size that show box (view coordinates) whole in a width by height
		/// area; false for an empty box.
		/// </summary>
		public static bool GetFittingViewSize(Box box, int width, int height, double focalLength, double lensAngle, out gPoint viewCenter, out double viewSize)
		{
			viewCenter = null;
			viewSize = 0.0;
			if (box == null || box.IsEmpty || width <= 0 || height <= 0) return false;
			viewCenter = box.MidPoint;
			viewSize = Math.Max(box.Height, box.Width * height / width);
			return viewSize > 0.0;
		}

		/// <summary>
		/// The distance of two colors in RGB space (0 for equal colors, about 441 for black and white).
		/// </summary>
		public static double ColorDistance(Color c1, Color c2)
		{
			double r = c1.R - c2.R, g = c1.G - c2.G, b = c1.B - c2.B;
			return Math.Sqrt(r * r + g * g + b * b);
		}

		/// <summary>
		/// The color, or the foreground color when it would not show on the background.
		/// </summary>
		public Color GetVisibleColor(Color color)
		{
			Color bk = (mPalette != null) ? mPalette.Background : BkColor;
			if (ColorDistance(color, bk) > 40.0) return color;
			return (mPalette != null) ? mPalette.Forground : Color.FromArgb(255 - bk.R, 255 - bk.G, 255 - bk.B);
		}
		#endregion

		#region view and drawing state
		ISectionClips mSectionClips = null;
		Stack<bool> mAlignStack = new Stack<bool>();
		System.Windows.Forms.Timer mTimer;

		/// <summary>
		/// The section clips items are cut with; null when none apply.
		/// </summary>
		public ISectionClips SectionClips
		{
			get { return mSectionClips; }
		}

		public virtual void ClearAllSectionClips()
		{
			mSectionClips = null;
		}

		public virtual void ApplySectionClips(ISectionClips sections)
		{
			mSectionClips = sections;
		}

		/// <summary>
		/// The runs of the polyline (in the coordinates drawn) that the section clips keep: the polyline itself when
		/// no clip applies.
		/// </summary>
		protected List<gPoints> SectionClipRuns(gPoints points)
		{
			List<gPoints> runs = new List<gPoints>();
			if (mSectionClips == null || mSectionClips.NumofValid == 0) { runs.Add(points); return runs; }
			Matrix toWorld = new Matrix(mCurrentMatrix);
			toWorld.Multiply(World2ViewMatrix.GetInvertion());
			Matrix fromWorld = toWorld.GetInvertion();
			gPoints run = null;
			for (int i = 1; i < points.Count; i++)
			{
				gPoint p1 = toWorld.Transform(points[i - 1]), p2 = toWorld.Transform(points[i]);
				gPoint n1 = new gPoint(), n2 = new gPoint();
				if (!mSectionClips.ClipLine(p1, p2, ref n1, ref n2)) { run = null; continue; }
				if (run == null) { run = new gPoints(); run.Add(fromWorld.Transform(n1)); runs.Add(run); }
				run.Add(fromWorld.Transform(n2));
				if (!n2.AreEqual(p2)) run = null;
			}
			return runs;
		}

		public virtual PolygonModeEnum PolygonMode { get; set; }

		/// <summary>The extents of what was drawn, in world coordinates.</summary>
		public virtual Box DrawingExtents { get; set; } = new Box();

		/// <summary>Width over height of the drawing area.</summary>
		public double AspectRatio
		{
			get { return (Height > 0) ? (double)Width / Height : 1.0; }
		}

		public vdRenderGlobalProperties.ActionFlags ActionProperties
		{
			get { return (GlobalProperties != null) ? GlobalProperties.ActionProperties : vdRenderGlobalProperties.ActionFlags.None; }
			set { if (GlobalProperties != null) GlobalProperties.ActionProperties = value; }
		}

		/// <summary>The graphics the action draws its attributes (texts) with; null uses the render's.</summary>
		public Graphics AttributeGraphics { get; set; }

		/// <summary>Marks the drawing to be drawn again and invalidates the control; with now, it is drawn at once.</summary>
		public virtual void Invalidate(bool now)
		{
			BitmapWrapper bw = GraphicsContext;
			if (bw == null) return;
			bw.Invalidate(Rectangle.Empty);
			if (now && bw.control != null) bw.control.Update();
		}

		public void Invalidate()
		{
			Invalidate(false);
		}

		/// <summary>The depth (as ViewDepth gives it) of what is drawn at the pixel of the area; 0 without a depth buffer.</summary>
		public virtual double GetDepthAtPixel(int x, int y)
		{
			return 0.0;
		}

		/// <summary>Items drawn after SetBlendDrawMode(true) are blended over the drawing; returns the previous mode.</summary>
		public virtual bool SetBlendDrawMode(bool on)
		{
			bool old = mBlendDraw;
			mBlendDraw = on;
			return old;
		}
		bool mBlendDraw;

		/// <summary>Turns the correction of large coordinates on or off; returns the previous value.</summary>
		public virtual bool EnableCoordCorrection(bool on)
		{
			bool old = mCoordCorrection;
			mCoordCorrection = on;
			return old;
		}
		bool mCoordCorrection = true;

		/// <summary>The view point of a pixel point whose z is a depth from -1 to 1, as View2PixelD gives it.</summary>
		public gPoint UnprojectPixel2View(gPoint pixel)
		{
			gPoint p = Pixel2ViewMatrix.Transform(new gPoint(pixel.x, pixel.y, 0.0));
			gPoint nearFar = GetNearFarHeight();
			p.z = nearFar.x - (pixel.z + 1.0) / 2.0 * (nearFar.x - nearFar.y);
			return p;
		}

		/// <summary>The point of the pixel point p through the projection proj (the view to pixel matrix when null); to is not used.</summary>
		public gPoint UnProjectTransform(gPoint p, Matrix to, Matrix proj)
		{
			Matrix m = (proj != null) ? proj : View2PixelMatrix;
			return m.GetInvertion().Transform(p);
		}

		/// <summary>The view to pixel projection.</summary>
		public Matrix GetProjectionMatrix()
		{
			return new Matrix(View2PixelMatrix);
		}

		/// <summary>The pixel of a view point.</summary>
		public Point View2PixelI(gPoint view)
		{
			gPoint p = View2PixelMatrix.Transform(view);
			return new Point((int)Math.Round(p.x), (int)Math.Round(p.y));
		}

		/// <summary>The view point of a world point.</summary>
		public gPoint WorldToView(gPoint world)
		{
			return World2ViewMatrix.Transform(world);
		}

		/// <summary>
		/// With AlignToView in flag, items drawn until PopAlignToView keep facing the viewer: their
		/// origin is placed at insertion and their axes are the view axes (ApplyAlignMent does the same). With
		/// NoStretchText or ApplyStrech alone they keep their proportions where the current matrix stretches x
		/// against y. False when nothing was pushed.
		/// </summary>
		public virtual bool PushAlignToView(MatrixPushFlag flag, gPoint insertion, Vector extrusion, double size, double height, double rotation)
		{
			bool align = (flag & (MatrixPushFlag.AlignToView | MatrixPushFlag.ApplyAlignMent | MatrixPushFlag.vdPushAlignToViewMatrix)) != 0;
			bool nostretch = (flag & (MatrixPushFlag.NoStretchText | MatrixPushFlag.ApplyStrech)) != 0;
			bool push = (align || nostretch) && insertion != null;
			if (push && !align)
			{
				// the text keeps its proportions: its width takes the scale the current matrix gives its height
				Vector sc = CurrentMatrix.Properties.Scales;
				Matrix local = new Matrix();
				local.TranslateMatrix(-insertion.x, -insertion.y, -insertion.z);
				if (sc.x != 0.0 && sc.y != 0.0) local.ScaleMatrix(Math.Abs(sc.y / sc.x), 1.0, 1.0);
				local.TranslateMatrix(insertion.x, insertion.y, insertion.z);
				PushMatrix(local);
			}
			else if (push)
			{
				Matrix inv = CurrentMatrix.GetInvertion();
				gPoint o = inv.Transform(new gPoint());
				Matrix m = new Matrix(inv);
				m.TranslateMatrix(-o.x, -o.y, -o.z);
				m.TranslateMatrix(insertion.x, insertion.y, insertion.z);
				Matrix local = new Matrix();
				local.TranslateMatrix(-insertion.x, -insertion.y, -insertion.z);
				local.Multiply(m);
				PushMatrix(local);
			}
			mAlignStack.Push(push);
			return push;
		}

		public virtual void PopAlignToView()
		{
			if (mAlignStack.Count > 0 && mAlignStack.Pop()) PopMatrix();
		}

		/// <summary>Raised by the timer InitTimer starts, while a long drawing runs.</summary>
		public event TimerPassed OnTimerPassed;

		/// <summary>Starts (or with false stops) a timer that raises OnTimerPassed while drawing.</summary>
		public void InitTimer(bool start)
		{
			if (mTimer != null) { mTimer.Stop(); mTimer.Dispose(); mTimer = null; }
			if (!start) return;
			mTimer = new System.Windows.Forms.Timer();
			mTimer.Interval = 500;
			mTimer.Tick += (s, e) => { if (OnTimerPassed != null) OnTimerPassed(this); };
			mTimerTicks = Environment.TickCount;
			mTimer.Start();
		}
		int mTimerTicks;
		#endregion

		#region matrices
		/// <summary>
		/// World to view matrix of the drawing: CurrentMatrix under every pushed matrix; the
		/// identity looks at the xy plane from above.
		/// </summary>
		internal Matrix World2ViewMatrix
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

		public void MatrixViewChanged()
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
				if (pen.PrintingExtra != null) c = pen.PrintingExtra.PrintColor(c);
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
			// a pen pushed with lockcolor holds the lock until it is popped
			if (mLockPenStyle == previous) mLockPenStyle = null;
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
		/// Draws the notice of the render properties (GetEvTxt, the evaluation notice while the
		/// library runs without a licence) at the top left of the drawing area; none when it is null.
		/// </summary>
		protected void DrawEvTxt()
		{
			string notice = mGlobalProperties != null ? mGlobalProperties.GetEvTxt() : null;
			if (string.IsNullOrEmpty(notice) || graphics == null) return;
			bool islock = IsLock;
			if (islock) UnLock();
			using (Brush brush = new SolidBrush(Color.FromArgb(160, Color.Gray)))
				graphics.DrawString(notice, SystemFonts.DefaultFont, brush, (MemoryBitmap != null) ? 0 : mUpperLeft.X, (MemoryBitmap != null) ? 0 : mUpperLeft.Y);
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
		/// Called while drawing: the timer InitTimer starts cannot tick while a drawing holds the
		/// thread, so OnTimerPassed is raised here once its interval has passed.
		/// </summary>
		public virtual void TestTimerEvent()
		{
			if (mTimer == null || OnTimerPassed == null) return;
			int now = Environment.TickCount;
			if (now - mTimerTicks < mTimer.Interval) return;
			mTimerTicks = now;
			OnTimerPassed(this);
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
			foreach (gPoints run in SectionClipRuns(points))
			{
				if (!PenStyle.LineType.IsDrawSolid(this))
				{
					PenStyle.LineType.DrawPLine(sender, this, run, 0.0);
					continue;
				}
				Matrix w2p = World2Pixelmatrix;
				gPoint p1 = w2p.Transform(run[0]);
				for (int i = 1; i < run.Count; i++)
				{
					gPoint p2 = w2p.Transform(run[i]);
					PixelLineDraw(p1, p2);
					p1 = p2;
				}
			}
			TestTimerEvent();
		}

		public virtual void DrawSolidPolygon(object sender, gPoints inpoints, vdRender.PolygonType ptype)
		{
			DrawPLine(sender, inpoints);
		}

		/// <summary>
		/// Draws a line between two pixel points clipped to the drawing area (sender is the figure).
		/// </summary>
		public virtual void ClipPixelLineDraw(object sender, gPoint p1, gPoint p2)
		{
			PixelLineDraw(p1, p2);
		}

		/// <summary>
		/// Draws the closed polygon, filled when FillOn.
		/// </summary>
		public virtual void DrawPolygon(object sender, gPoints points, Vector PlaneNormal, bool FillOn)
		{
			if (points == null || points.Count < 2) return;
			if (FillOn) { DrawSolidPolygon(sender, points, PolygonType.polygonNormal); return; }
			gPoints closed = new gPoints();
			foreach (gPoint p in points) closed.Add(p);
			closed.Add(points[0]);
			DrawPLine(sender, closed);
		}

		public virtual void DrawImagePolygon(object sender, ImageBind cImage, double angle, Vector scale, gPoints inpoints)
		{
			DrawImagePolygon(sender, cImage, angle, scale == null ? 1.0 : scale.x, inpoints);
		}

		Stack<System.Drawing.Region> mClipPerigrams = new Stack<System.Drawing.Region>();
		Stack<bool> mClipPerigramLocks = new Stack<bool>();

		/// <summary>
		/// Combines the clip of graphics with the perigram (toView takes it to world points) by oper,
		/// until PopClipPerigram. A locked render is unlocked meanwhile, so that its lines go through
		/// the clipped graphics.
		/// </summary>
		public virtual void PushClipPerigram(Matrix toView, gPoints perigram, MiviTro.Geometry.GpcWrapper.ClippingOperation oper)
		{
			Graphics gr = graphics;
			if (gr == null || perigram == null) return;
			mClipPerigrams.Push(gr.Clip);
			mClipPerigramLocks.Push(IsLock);
			if (IsLock) UnLock();
			Matrix m = (toView == null) ? World2Pixelmatrix : toView * World2Pixelmatrix;
			PointF[] pts = new PointF[perigram.Count];
			for (int i = 0; i < perigram.Count; i++)
			{
				gPoint p = m.Transform(perigram[i]);
				pts[i] = new PointF((float)p.x, (float)p.y);
			}
			System.Drawing.Drawing2D.CombineMode mode = System.Drawing.Drawing2D.CombineMode.Intersect;
			if (oper == MiviTro.Geometry.GpcWrapper.ClippingOperation.Union) mode = System.Drawing.Drawing2D.CombineMode.Union;
			else if (oper == MiviTro.Geometry.GpcWrapper.ClippingOperation.Difference) mode = System.Drawing.Drawing2D.CombineMode.Exclude;
			else if (oper == MiviTro.Geometry.GpcWrapper.ClippingOperation.XOr) mode = System.Drawing.Drawing2D.CombineMode.Xor;
			using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
			{
				if (pts.Length >= 3) path.AddPolygon(pts);
				gr.SetClip(path, mode);
			}
		}

		/// <summary>
		/// Removes the last clip that PushClipPerigram set.
		/// </summary>
		public virtual void PopClipPerigram()
		{
			if (mClipPerigrams.Count == 0) return;
			System.Drawing.Region r = mClipPerigrams.Pop();
			if (graphics != null) graphics.Clip = r;
			if (mClipPerigramLocks.Pop()) Lock();
		}

		/// <summary>
		/// Draws the symbol of a light; the base renderer draws nothing.
		/// </summary>
		public virtual void DrawLight(object sender, IRenderingLight light)
		{
		}

		/// <summary>
		/// A figure starts drawing: what is drawn until PopDrawFigureList belongs to it.
		/// </summary>
		public virtual DrawStatus PushDrawFigureList(object obj)
		{
			mDrawFigureList.Push(obj);
			return StatusDraw;
		}

		public virtual DrawStatus PopDrawFigureList()
		{
			if (mDrawFigureList.Count > 0) mDrawFigureList.Pop();
			return StatusDraw;
		}

		/// <summary>
		/// The figures being drawn, the innermost on top.
		/// </summary>
		public Stack<object> DrawFigureList
		{
			get { return mDrawFigureList; }
		}

		public virtual bool EnableDepthBuffer(bool bvalue)
		{
			return false;
		}

		/// <summary>
		/// Turns the writing of depth values on or off; returns whether it was on.
		/// </summary>
		public virtual bool EnableDepthBufferWrite(bool bvalue)
		{
			return true;
		}

		public virtual bool EnableLighting(bool bvalue)
		{
			return false;
		}

		public virtual bool EnableTexture(bool bvalue)
		{
			return false;
		}

		/// <summary>Turns the writing of colors on or off; returns whether it was on.</summary>
		public virtual bool EnableColorBuffer(bool bvalue)
		{
			bool old = mColorBuffer;
			mColorBuffer = bvalue;
			return old;
		}
		bool mColorBuffer = true;

		public void DrawSolidPolygon(object sender, gPoint[] points, PolygonType ptype)
		{
			DrawSolidPolygon(sender, new gPoints(points), ptype);
		}

		/// <summary>Pushes a pen of color and line weight penWidth (hundredths of a millimetre).</summary>
		public void PushPenstyle(Color color, double penWidth)
		{
			PushPenstyle(new vdGdiPenStyle(color, 255, false, penWidth));
		}

		/// <summary>Pushes a pen of the color and line weight (hundredths of a millimetre); the linetype is kept when null.</summary>
		public void PushPenstyle(Color color, double penWidth, LineType linetype)
		{
			vdGdiPenStyle pen = new vdGdiPenStyle(color, 255, false, penWidth);
			if (linetype != null) pen.LineType = linetype;
			PushPenstyle(pen);
		}

		/// <summary>
		/// Turns the writing of the ids of the items drawn on or off; returns whether it was on.
		/// </summary>
		public virtual bool EnableBufferId(bool bvalue)
		{
			return false;
		}

		/// <summary>
		/// Frees the display lists the renderer keeps; the base renderer keeps none.
		/// </summary>
		public virtual void ClearDisplayLists(bool bFinalized)
		{
		}

		/// <summary>
		/// Pushes a pen of color; with lockcolor the figures drawn keep that color.
		/// </summary>
		public void PushPenstyle(Color color, byte alpha)
		{
			PushPenstyle(new vdGdiPenStyle(color, alpha == 0 ? (byte)255 : alpha));
		}

		/// <summary>
		/// Pushes a pen of color with the given alpha; with lockcolor the figures drawn keep that color.
		/// </summary>
		public void PushPenstyle(Color color, bool lockcolor, byte alpha)
		{
			vdGdiPenStyle pen = new vdGdiPenStyle(color, alpha == 0 ? (byte)255 : alpha);
			PushPenstyle(pen);
			if (lockcolor) LockPenStyle = pen;
		}

		public void PushPenstyle(Color color, bool lockcolor)
		{
			vdGdiPenStyle pen = new vdGdiPenStyle(color);
			PushPenstyle(pen);
			if (lockcolor) LockPenStyle = pen;
		}

		/// <summary>
		/// Draws the arc of radius around center from startAng to endAng (radians, counterclockwise).
		/// </summary>
		public virtual void DrawArc(object sender, gPoint center, double startAng, double endAng, double radius)
		{
			DrawPLine(sender, ArcPoints(center, startAng, endAng, radius));
		}

		/// <summary>
		/// Fills the sector of the arc.
		/// </summary>
		public virtual void DrawSolidArc(object sender, gPoint center, double startAng, double endAng, double radius)
		{
			gPoints pts = ArcPoints(center, startAng, endAng, radius);
			pts.InsertAt(0, new gPoint(center));
			DrawSolidPolygon(sender, pts, PolygonType.polygonNormal);
		}

		gPoints ArcPoints(gPoint center, double startAng, double endAng, double radius)
		{
			double sweep = endAng - startAng;
			while (sweep <= 0) sweep += 2.0 * Math.PI;
			int n = Math.Max(4, (int)Math.Ceiling(64 * sweep / (2.0 * Math.PI)));
			gPoints pts = new gPoints(n + 1);
			for (int i = 0; i <= n; i++) pts.Add(center.Polar(startAng + sweep * i / n, radius));
			return pts;
		}

		/// <summary>
		/// Copies the drawing to gr with its upper left corner at x, y.
		/// </summary>
		public virtual void Refresh(Graphics gr, int x, int y)
		{
			if (gr == null || MemoryBitmap == null) return;
			gr.DrawImageUnscaled(MemoryBitmap, x, y);
		}

		/// <summary>
		/// Draws the line as the segment-th part of the figure sender (the pick renders record it).
		/// </summary>
		public virtual void DrawLine(object sender, gPoint sp, gPoint ep, int segment)
		{
			DrawLine(sender, sp, ep);
		}

		/// <summary>
		/// True when the edges of shaded faces are drawn too.
		/// </summary>
		public virtual bool IsDrawEdgeOn
		{
			get { return Display == DisplayMode.Outline || Display == DisplayMode.HiddenLineRemoved; }
		}

		/// <summary>
		/// Items drawn until UnLockToPixelMatrix are in pixel coordinates.
		/// </summary>
		public virtual void LockToPixelMatrix()
		{
			Matrix m = World2Pixelmatrix;
			PushMatrix(m.GetInvertion());
		}

		public virtual void UnLockToPixelMatrix()
		{
			PopMatrix();
		}

		/// <summary>
		/// Sets how the items drawn until PopHighLightFilter are highlighted.
		/// </summary>
		public void PushHighLightFilter(HighLightFilter filter)
		{
			mHighLightStack.Push(highLightFilter);
			highLightFilter = filter;
		}

		public void PopHighLightFilter()
		{
			if (mHighLightStack.Count > 0) highLightFilter = mHighLightStack.Pop();
		}

		public Matrix Pixel2Worldmatrix
		{
			get { return World2Pixelmatrix.GetInvertion(); }
		}

		/// <summary>
		/// The view to pixel projection of a width by height area showing viewsize around viewcenter;
		/// nearFar gets the view z of the nearest (x) and farthest (y) side of viewbbox. The view is
		/// projected in parallel (perspective, world, clip, lensAngle and focalLength are not applied).
		/// </summary>
		public static Matrix _GetProjectionMatrix(VdConstPerspectiveMod perspective, int width, int height, double viewsize, gPoint viewcenter, Box viewbbox, Matrix world, object clip, double lensAngle, double focalLength, out Vector nearFar)
		{
			nearFar = (viewbbox != null && !viewbbox.IsEmpty) ? new Vector(viewbbox.ZMax, viewbbox.ZMin, 0.0) : new Vector(0.0, 0.0, 0.0);
			double scale = (height > 0 && viewsize > 0) ? height / viewsize : 1.0;
			gPoint c = viewcenter ?? new gPoint();
			Matrix m = new Matrix();
			m.TranslateMatrix(-c.x, -c.y, 0.0);
			m.ScaleMatrix(scale, -scale, scale);
			m.TranslateMatrix(width / 2.0, height / 2.0, 0.0);
			return m;
		}

		/// <summary>The projection of view to pixels.</summary>
		public Matrix ProjectionMatrix
		{
			get { return View2PixelMatrix; }
		}

		public void SetCurrentMatrix(Matrix m)
		{
			CurrentMatrix = m;
		}

		/// <summary>The angle of view across the width, in degrees.</summary>
		public double HorizontalLensAngle
		{
			get { return Globals.RadiansToDegrees(2.0 * Math.Atan(Math.Tan(LensAngle / 2.0) * AspectRatio)); }
		}

		/// <summary>The pixel of a view point; its z the depth of the view z from -1 (nearest) to 1 (farthest), as 2 ViewDepth - 1.</summary>
		public gPoint View2PixelD(gPoint view)
		{
			gPoint p = View2PixelMatrix.Transform(view);
			p.z = 2.0 * ViewDepth(view.z) - 1.0;
			return p;
		}

		/// <summary>The depth of a view z as a depth buffer keeps it: 0 at the nearest and 1 at the farthest of GetNearFarHeight.</summary>
		public double ViewDepth(double z)
		{
			gPoint nearFar = GetNearFarHeight();
			return (nearFar.x - z) / (nearFar.x - nearFar.y);
		}

		/// <summary>pt through world (world to view) and then proj (view to pixels; View2PixelMatrix when null).</summary>
		public gPoint ProjectTransform(gPoint pt, Matrix world, Matrix proj)
		{
			gPoint p = (world != null) ? world.Transform(pt) : new gPoint(pt);
			return ((proj != null) ? proj : View2PixelMatrix).Transform(p);
		}

		/// <summary>The view point under the pixel, at the depth of what is drawn there (view z 0 without a depth buffer; size is not used).</summary>
		public gPoint GetPixel3dProjection(Point pixel, int size)
		{
			gPoint p = Pixel2View(pixel);
			if (IsDepthBufferEnable) p.z = UnprojectPixel2View(new gPoint(pixel.X, pixel.Y, 2.0 * GetDepthAtPixel(pixel.X, pixel.Y) - 1.0)).z;
			return p;
		}

		/// <summary>As GetPixel3dProjection (the base renderer has no depth to search near the pixel).</summary>
		public gPoint GetNearestPixel3dProjection(Point pixel, int size, bool onlyDrawn)
		{
			return GetPixel3dProjection(pixel, size);
		}

		/// <summary>The nearest drawn point around pixel within size pixels; null without a depth buffer.</summary>
		/// <summary>GetNearestDepthAtPixel that breaks on any message when breakOnMessage.</summary>
		public gPoint GetNearestDepthAtPixel(Point pixel, int size, bool breakOnMessage, ref DrawStatus status)
		{
			return GetNearestDepthAtPixel(pixel, size, breakOnMessage ? MiviTro.WinMessages.MessageManager.BreakMessageMethod.All : MiviTro.WinMessages.MessageManager.BreakMessageMethod.None, ref status);
		}

		public virtual gPoint GetNearestDepthAtPixel(Point pixel, int size, MiviTro.WinMessages.MessageManager.BreakMessageMethod breakMethod, ref DrawStatus status)
		{
			return null;
		}

		/// <summary>The id of the item drawn at the pixel; 0 without an id buffer.</summary>
		public virtual uint GetIdAtPixel(int x, int y)
		{
			return 0;
		}

		/// <summary>The view z of the nearest (x) and farthest (y) drawn extents, a flat or empty drawing taken as deep as the view is high about its z; z is the view size.</summary>
		public gPoint GetNearFarHeight()
		{
			Box b = new Box(DrawingExtents);
			if (!b.IsEmpty) b.TransformBy(World2ViewMatrix);
			double z = b.IsEmpty ? 0.0 : (b.ZMax + b.ZMin) / 2.0;
			if (b.IsEmpty || b.ZMax - b.ZMin <= Globals.Default2DMatrixEquality) return new gPoint(z + ViewSize / 2.0, z - ViewSize / 2.0, ViewSize);
			return new gPoint(b.ZMax, b.ZMin, ViewSize);
		}

		public virtual bool StartBlendingRender()
		{
			return false;
		}

		public virtual void StopBlendingRender()
		{
		}

		public virtual bool StartEdgeRender()
		{
			return false;
		}

		public virtual void StopEdgeRender()
		{
		}

		/// <summary>Sends the current settings (pen) to the device.</summary>
		public virtual void UpdateProperties()
		{
		}

		/// <summary>Ends a polygon batch the device keeps open (so the next items start their own).</summary>
		public virtual void CloseOpenPolygon()
		{
		}

		/// <summary>Applies ColorPalette (gray scale) to the palette the items are drawn with; the base renderer keeps the colors.</summary>
		public virtual void ApplyColorPalette()
		{
		}

		/// <summary>True when the drawing may show its progress in the document's progress meter: it draws the image of the control (not a picture apart).</summary>
		public virtual bool CanUseProgressMeter
		{
			get { return GraphicsContext != null && MemoryBitmap != null && MemoryBitmap == GraphicsContext.MemoryBitmap; }
		}

		/// <summary>Draws the scene (the figures of a layout).</summary>
		public virtual DrawStatus DrawScene(IDrawScene scene)
		{
			return (scene != null) ? scene.Draw() : StatusDraw;
		}

		int mBreakTicks;

		/// <summary>Starts counting the time for IsBreakCount.</summary>
		public void StartBreak()
		{
			mBreakTicks = Environment.TickCount;
		}

		public void EndBreak()
		{
			mBreakTicks = 0;
		}

		/// <summary>True when the time since StartBreak passed TimerBreakForDraw and a message waits (the drawing should stop).</summary>
		public bool IsBreakCount()
		{
			if (mBreakTicks == 0 || Environment.TickCount - mBreakTicks < vdRenderGlobalProperties.mTimerBreakForDraw) return false;
			return !IsMessageQueEmpty();
		}

		public virtual void DrawPLine(object sender, gPoints points, double thickness)
		{
			DrawPLine(sender, points, thickness, vdRender.PolylineFlag.None);
		}

		/// <summary>
		/// Draws the polyline and, with a thickness, its copy raised along z by the thickness
		/// joined to it at every vertex.
		/// </summary>
		public virtual void DrawPLine(object sender, gPoints points, double thickness, vdRender.PolylineFlag plineFlag)
		{
			DrawPLine(sender, points);
			if (points == null || Globals.AreEqual(thickness, 0, Globals.DefaultLinearEquality)) return;
			gPoints top = new gPoints();
			foreach (gPoint p in points)
			{
				gPoint t = new gPoint(p);
				t.z += thickness;
				top.Add(t);
				DrawLine(sender, p, t);
			}
			DrawPLine(sender, top);
		}

		/// <summary>
		/// Draws a line through basept along direction to the edges of the view (not a ray).
		/// </summary>
		public void DrawInfinityLine(object sender, gPoint basept, Vector direction)
		{
			DrawInfinityLine(sender, basept, direction, false);
		}

		/// <summary>
		/// Draws a line through basept along direction to the edges of the view; a ray starts at
		/// basept.
		/// </summary>
		public virtual void DrawInfinityLine(object sender, gPoint basept, Vector direction, bool isRay)
		{
			if (direction == null || direction.Length == 0.0) return;
			double scale = Math.Max(1e-12, Math.Abs(CurrentMatrix.Properties.Scales.x));
			double viewlen = ViewSize * (1.0 + ((Height > 0) ? (double)Width / Height : 1.0));
			double len = (viewlen + ViewCenter.Distance3D(CurrentMatrix.Transform(basept))) / scale;
			double f = len / direction.Length;
			gPoint p2 = new gPoint(basept.x + direction.x * f, basept.y + direction.y * f, basept.z + direction.z * f);
			gPoint p1 = isRay ? basept : new gPoint(basept.x - direction.x * f, basept.y - direction.y * f, basept.z - direction.z * f);
			DrawLine(sender, p1, p2);
		}

		/// <summary>
		/// Draws a quadrilateral; an edge whose visible flag is false (it starts at that vertex)
		/// is not drawn.
		/// </summary>
		public virtual void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
		{
			if (visible1) DrawLine(sender, p1, p2);
			if (visible2) DrawLine(sender, p2, p3);
			if (visible3) DrawLine(sender, p3, p4);
			if (visible4) DrawLine(sender, p4, p1);
		}

		/// <summary>
		/// Draws the faces of FaceList (four 1-based vertex indexes and a style per face, a
		/// negative index hiding the edge that starts at it) with DrawFace4.
		/// </summary>
		/// <summary>DrawPolyface; the three flags of the OpenGL list render (edges, mapped images, list) are not used here.</summary>
		public virtual vdRender.DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList, bool flag1, bool flag2, bool flag3)
		{
			return DrawPolyface(sender, FaceList, VertexList);
		}

		public virtual vdRender.DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList)
		{
			for (int i = 0; i + 4 < FaceList.Count; i += 5)
			{
				if (StatusDraw == DrawStatus.Break) break;
				int v1 = FaceList[i], v2 = FaceList[i + 1], v3 = FaceList[i + 2], v4 = FaceList[i + 3];
				DrawFace4(sender, VertexList[Math.Abs(v1) - 1], VertexList[Math.Abs(v2) - 1], VertexList[Math.Abs(v3) - 1], VertexList[Math.Abs(v4) - 1], v1 > 0, v2 > 0, v3 > 0, v4 > 0);
			}
			return StatusDraw;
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

using System;
using System.Drawing;

namespace MiviTro.Render
{
	/// <summary>
	/// Settings shared by the renderers of a document.
	/// </summary>
	public class vdRenderGlobalProperties
	{
		/// <summary>How figures under the cursor are previewed for selection.</summary>
		[Flags]
		public enum SelectionPreviewFlags
		{
			None = 0,
			Highlight = 1,
			Fade = 2,
			Color = 4,
			ThickLines = 8,
			AllViews = 16,
		}

		/// <summary>When Wire2d draws texts with the font outlines.</summary>
		public enum Wire2dUseFontOutLinesFlag
		{
			Default = 0,
			UseFontOutLine = 1,
			AlwaysUse = 2,
		}

		[Flags]
		public enum ActionFlags
		{
			None = 0,
			Support3D = 1,
			/// <summary>The rubber graphics of an action are drawn in every open viewport of the layout.</summary>
			CanDrawInAllOpenViewports = 2,
			/// <summary>The rubber graphics of an action are not clipped to its viewport.</summary>
			IgnoreClipping = 4,
		}

		/// <summary>
		/// Text whose ascent is shorter than this, in inches on the screen, is drawn as a box.
		/// </summary>
		public static double MinTextHeight = 0.02;

		/// <summary>
		/// Faces whose vertices run clockwise are the front faces.
		/// </summary>
		public static bool IsFrontFaceClockWise = false;

		/// <summary>
		/// The serialize flags of figures that loops may run in parallel for; 0 runs them in
		/// order.
		/// </summary>
		public static int globalParallelFor = 0;

		/// <summary>
		/// Width in inches of the lines drawn over shaded faces.
		/// </summary>
		public static float FixedShadeOnPenWidth = 0.01f;

		static double mScreenDPI = 96.0;
		Color mBkGradientColor = Color.Empty;
		Color mEdgeColor = Color.Empty;
		double mOpenglCoordCorrectionLimit = 0.0;
		int mMeshDrawFaces = 0;
		BitmapWrapper mGraphicsContext = null;
		ActionFlags mActionProperties = ActionFlags.None;
		double mSectionClipCoverFacesEquality = 0.0;
		bool mEdgeColorOnWire = false;
		double mShxBoldWidth = 0.0;
		bool mStrechText = true;
		string mCustomRenderTypeName = "";
		float mEdgePenWidth = 0.01f;

		public vdRenderGlobalProperties()
		{
		}

		/// <summary>
		/// isDefault marks the shared default settings (the settings of no document).
		/// </summary>
		public vdRenderGlobalProperties(bool isDefault)
		{
		}

		/// <summary>Whether the axis cursor shows: on, over the whole screen, or off.</summary>
		public enum AxisVisibilityFlag
		{
			On = 0,
			FullScreen = 1,
			Off = 2,
		}

		/// <summary>
		/// How much larger than 96 dpi the screen elements (pick box, grips) are drawn.
		/// </summary>
		public static double ScreenScale = 1.0;

		/// <summary>
		/// A renderer for the small previews the dialogs draw into bitmaps.
		/// </summary>
		public static vdRender CreateFormsPreviewRender()
		{
			vdRender r = new GDIPlusRender(null);
			r.Palette = new SystemPalette();
			return r;
		}

		/// <summary>
		/// Makes sure the shared OpenGL context exists; the base settings keep none.
		/// </summary>
		public virtual void EnsureOpenGLContext()
		{
		}

		/// <summary>Which loops over many items may run in parallel.</summary>
		[Flags]
		public enum UseParallelForEnum
		{
			None = 0,
			DrawOn = 1,
			SelectionOn = 2,
		}

		public UseParallelForEnum UseParallelFor { get; set; }

		/// <summary>When OpenGL draws texts with the font outlines.</summary>
		public enum OpenGLUseFontOutLinesFlag
		{
			Default = 0,
			Yes = 1,
			All = 2,
		}

		/// <summary>How the scene rotates in the dynamic rotation actions.</summary>
		public enum SceneRotationPropsEnum
		{
			Auto = 0,
			Fixed = 1,
		}

		/// <summary>Options of the dynamic rotation actions.</summary>
		[Flags]
		public enum DynamicRotFlags
		{
			None = 0,
			UseObjectAsCenterOfRotation = 1,
		}

		/// <summary>Milliseconds a drawing runs before it checks for messages that break it.</summary>
		public static int mTimerBreakForDraw = 300;

		public int TimerBreakForDraw { get { return mTimerBreakForDraw; } set { mTimerBreakForDraw = value; } }
		public int TimerBreakForSelect { get; set; } = 300;
		public Wire2dUseFontOutLinesFlag Wire2dUseFontOutLines { get; set; }
		public OpenGLUseFontOutLinesFlag OpenglUseFontOutLines { get; set; }
		public int GripSize { get; set; } = 7;
		public int GripSizeScaled { get { return (int)(GripSize * ScreenScale); } }
		public int CSAxisSize { get; set; } = 40;
		public int CSAxisWidth { get; set; } = 1;
		public int CSAxisSizeScaled { get { return (int)(CSAxisSize * ScreenScale); } }
		public int CSAxisWidthScaled { get { return Math.Max(1, (int)(CSAxisWidth * ScreenScale)); } }
		public bool ShowGripsOnActions { get; set; } = true;
		/// <summary>Pixels of the square the 2d projection of the model (exports) is rendered in.</summary>
		public int Model2dProjectionSize { get; set; } = 4096;
		public double SceneRotationSpeed { get; set; } = 1.0;
		public SceneRotationPropsEnum SceneRotationProps { get; set; }
		public DynamicRotFlags DynamicRotFlag { get; set; }
		/// <summary>The cursor the actions start with; null for the default cross.</summary>
		public System.Windows.Forms.Cursor StartUpActionCursor { get; set; }
		public Color GridColor { get; set; } = Color.Gray;
		public Color UserDynamicRotColor { get; set; } = Color.Green;
		public Color GripColor { get; set; } = Color.Blue;
		public Color GroupGripColor { get; set; } = Color.Green;
		public vdRender.GripSelHighlight GripSelectionHighlight { get; set; }
		/// <summary>Transparent display lists are drawn sorted back to front.</summary>
		public bool SortedTransparentLists { get; set; }
		public vdRender.RenderingQualityMode ActionHighLightQuality { get; set; } = vdRender.RenderingQualityMode.HighSpeed;

		/// <summary>Copies the settings of from (the properties that can be set).</summary>
		public virtual void CopyFrom(vdRenderGlobalProperties from)
		{
			if (from == null || from == this) return;
			foreach (System.Reflection.PropertyInfo pi in typeof(vdRenderGlobalProperties).GetProperties())
				if (pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0 && pi.GetSetMethod() != null && !pi.GetGetMethod().IsStatic)
					pi.SetValue(this, pi.GetValue(from, null), null);
		}

		/// <summary>Pixels of the screen per pixel of a 96 dpi screen at scale 1.</summary>
		public static double ScaledPixelValue
		{
			get { return ScreenScale * ScreenDPI / 96.0; }
		}

		/// <summary>Picking adds to the selection (without the SelectActionKey).</summary>
		public bool PickAdd { get; set; }
		/// <summary>Hatch fills are drawn.</summary>
		public bool ShowHatches { get; set; } = true;
		/// <summary>Lines show a third grip at their middle.</summary>
		public bool EnableMiddleGripForLines { get; set; }
		/// <summary>The color of the rotation grip of rectangles.</summary>
		public Color GripRotationColor { get; set; } = Color.FromArgb(0, 128, 255);

		public SelectionPreviewFlags SelectionPreview { get; set; } = SelectionPreviewFlags.Highlight | SelectionPreviewFlags.AllViews;
		public bool OpenGLDoubleBuffered { get; set; } = true;
		public Color RubberBandColor { get; set; } = Color.Gray;
		public Color SelectingWindowColor { get; set; } = Color.FromArgb(0, 0, 255);
		public Color SelectingCrossColor { get; set; } = Color.FromArgb(0, 255, 0);
		public Color CursorAxisColor { get; set; } = Color.Empty;
		public Color OsnapColor { get; set; } = Color.Yellow;
		public Color SplitColor { get; set; } = Color.Gray;
		public Color SplitHighLightColor { get; set; } = Color.Red;
		/// <summary>Size in pixels of the pick box.</summary>
		public int PickSize { get; set; } = 5;
		public int OsnapSize { get; set; } = 10;
		public int AxisSize { get; set; } = 20;
		public int PickSizeScaled { get { return (int)(PickSize * ScreenScale); } }
		public int OsnapSizeScaled { get { return (int)(OsnapSize * ScreenScale); } }
		public int AxisSizeScaled { get { return (int)(AxisSize * ScreenScale); } }
		public AxisVisibilityFlag AxisVisibility { get; set; }
		/// <summary>Neighbor faces meeting at a smaller angle (degrees) are shaded smooth.</summary>
		public double SmoothAngle { get; set; } = 30.0;
		/// <summary>The key that, held while picking, adds to or removes from the selection.</summary>
		public System.Windows.Forms.Keys SelectActionKey { get; set; } = System.Windows.Forms.Keys.Shift;
		public bool LineWeightDisplay { get; set; }
		public double LineWeightDisplayScale { get; set; } = 1.0;
		public vdRender.RenderingQualityMode RenderingQuality { get; set; } = vdRender.RenderingQualityMode.NormalQuality;
		public MiviTro.Professional.Utilities.ProgressMeter MeterProgress { get; set; }

		/// <summary>
		/// Drops the shared OpenGL context so the renderers make a new one.
		/// </summary>
		public virtual void ResetOpenGLContext()
		{
		}

		/// <summary>
		/// The notice text drawn over the drawing area; null draws none.
		/// </summary>
		public virtual string GetEvTxt()
		{
			return null;
		}

		/// <summary>
		/// Pixels per inch of the screen.
		/// </summary>
		public static double ScreenDPI
		{
			get { return mScreenDPI; }
			set { mScreenDPI = value; }
		}

		/// <summary>
		/// The color at the bottom of a gradient background; empty paints the background plain.
		/// </summary>
		public Color BkGradientColor
		{
			get { return mBkGradientColor; }
			set { mBkGradientColor = value; }
		}

		/// <summary>
		/// The color of the edges drawn over shaded faces; empty uses the faces' pen color.
		/// </summary>
		public Color EdgeColor
		{
			get { return mEdgeColor; }
			set { mEdgeColor = value; }
		}

		/// <summary>
		/// Meshes whose center lies nearer than this to the origin are sent in world
		/// coordinates; 0 always sends them relative to their center.
		/// </summary>
		public double OpenglCoordCorrectionLimit
		{
			get { return mOpenglCoordCorrectionLimit; }
			set { mOpenglCoordCorrectionLimit = value; }
		}

		/// <summary>
		/// The number of faces a mesh buffer holds; 0 lets the mesh choose.
		/// </summary>
		public int MeshDrawFaces
		{
			get { return mMeshDrawFaces; }
			set { mMeshDrawFaces = value; }
		}

		/// <summary>
		/// The bitmaps of the control the renderers draw into.
		/// </summary>
		public BitmapWrapper GraphicsContext
		{
			get { return mGraphicsContext; }
			set { mGraphicsContext = value; }
		}

		/// <summary>
		/// What the action renderers may do; Support3D lets them draw with the depth of the
		/// drawing.
		/// </summary>
		public ActionFlags ActionProperties
		{
			get { return mActionProperties; }
			set { mActionProperties = value; }
		}

		/// <summary>
		/// The equality faces are compared with when section clips cover them.
		/// </summary>
		public double SectionClipCoverFacesEquality
		{
			get { return mSectionClipCoverFacesEquality; }
			set { mSectionClipCoverFacesEquality = value; }
		}

		/// <summary>
		/// True to draw the edges of faces in wire modes with EdgeColor.
		/// </summary>
		public bool EdgeColorOnWire
		{
			get { return mEdgeColorOnWire; }
			set { mEdgeColorOnWire = value; }
		}

		/// <summary>
		/// The width bold SHX text lines are drawn with.
		/// </summary>
		public double ShxBoldWidth
		{
			get { return mShxBoldWidth; }
			set { mShxBoldWidth = value; }
		}
	
		/// <summary>
		/// True when text is scaled with the view like the other items; false keeps text at its
		/// size on the screen.
		/// </summary>
		public bool StrechText
		{
			get { return mStrechText; }
			set { mStrechText = value; }
		}

		/// <summary>
		/// The name of the renderer the program makes for drawing; empty for the default one.
		/// </summary>
		public string CustomRenderTypeName
		{
			get { return mCustomRenderTypeName; }
			set { mCustomRenderTypeName = (value != null) ? value : ""; }
		}

		/// <summary>
		/// The width, in inches, edges of faces are drawn with.
		/// </summary>
		public float EdgePenWidth
		{
			get { return mEdgePenWidth; }
			set { mEdgePenWidth = value; }
		}
	}
}

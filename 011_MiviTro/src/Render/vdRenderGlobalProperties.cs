using System;
using System.Drawing;

namespace MiviTro.Render
{
	/// <summary>
	/// Settings shared by the renderers of a document.
	/// </summary>
	public class vdRenderGlobalProperties
	{
		[Flags]
		public enum ActionFlags
		{
			None = 0,
			Support3D = 1,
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
		public static double FixedShadeOnPenWidth = 0.01;

		double mScreenDPI = 96.0;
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
		/// Pixels per inch of the screen.
		/// </summary>
		public double ScreenDPI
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

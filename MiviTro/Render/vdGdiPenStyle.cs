using System;
using System.Drawing;

using MiviTro.Geometry;

namespace MiviTro.Render
{
	/// <summary>
	/// The pen that lines and fills are drawn with: color, alpha, line type and line weight.
	/// </summary>
	public class vdGdiPenStyle
	{
		public enum GradientType
		{
			NoGradient = 0,
			Linear = 1,
		}

		[Flags]
		public enum ByblockTypeEnum
		{
			None = 0,
			Color = 1,
			LineType = 2,
			LineWeight = 4,
			All = Color | LineType | LineWeight,
		}

		Color mColor = Color.Empty;
		byte mAlphaBlending = 255;
		LineType mLineType = LineType.Solid;
		double mLineTypeScale = 1.0;
		// the line weight in hundredths of a millimetre
		double mLineWeight = 0.0;
		GradientType mGradientType = GradientType.NoGradient;
		Color mGradientColor2 = Color.Empty;
		double mGradientAngle = 0.0;
		ByblockTypeEnum mByBlock = ByblockTypeEnum.None;
		ImageBind mMaterialBind = null;
		Matrix mMaterialMatrix = null;
		IvdPrintStyleValues mPrintingExtra = null;
		SystemPalette mReferencePalette = null;

		public vdGdiPenStyle()
		{
		}

		public vdGdiPenStyle(Color color)
		{
			mColor = color;
		}

		public vdGdiPenStyle(Color color, byte alpha)
		{
			mColor = color;
			mAlphaBlending = alpha;
		}

		/// <summary>
		/// A pen of color and alpha; penWidth is in drawing units when widthInWorld, else a line weight in
		/// hundredths of a millimetre (25 is 0.25 mm).
		/// </summary>
		public vdGdiPenStyle(Color color, byte alpha, bool widthInWorld, double penWidth)
			: this(color, alpha)
		{
			if (widthInWorld) mPenWidth = penWidth; else mLineWeight = Math.Max(0.0, penWidth);
			mWidthInWorld = widthInWorld;
		}

		/// <summary>
		/// The color items are drawn with: an empty color reads as the render's foreground.
		/// </summary>
		public Color GetFinalColor(vdRender render)
		{
			Color c = color;
			if (c.IsEmpty) c = (render != null && render.Palette != null) ? render.Palette.Forground : Color.Black;
			return Color.FromArgb(mAlphaBlending, c.R, c.G, c.B);
		}

		public vdGdiPenStyle(Color color, byte alpha, bool widthInWorld)
			: this(color, alpha, widthInWorld, 0.0)
		{
		}

		/// <summary>
		/// A copy of the pen the render draws with.
		/// </summary>
		public vdGdiPenStyle(vdRender render)
		{
			if (render != null) CopyFrom(render.PenStyle);
		}

		double mPenWidth = 0.0;
		bool mWidthInWorld = false;

		public vdGdiPenStyle(Color color, LineType linetype, double linetypescale)
			: this(color)
		{
			LineType = linetype;
			mLineTypeScale = linetypescale;
		}

		/// <summary>
		/// After SetReferencePalette, a color equal to the palette's background reads as the
		/// palette's forground, so it shows on the background.
		/// </summary>
		public Color color
		{
			get
			{
				if (mReferencePalette != null && !mColor.IsEmpty && mColor.ToArgb() == mReferencePalette.Background.ToArgb()) return mReferencePalette.Forground;
				return mColor;
			}
			set { mColor = value; }
		}

		public byte AlphaBlending
		{
			get { return mAlphaBlending; }
			set { mAlphaBlending = value; }
		}

		/// <summary>
		/// Null sets the solid line type.
		/// </summary>
		public LineType LineType
		{
			get { return mLineType; }
			set { mLineType = (value != null) ? value : LineType.Solid; }
		}

		public double LineTypeScale
		{
			get { return mLineTypeScale; }
			set { mLineTypeScale = value; }
		}

		public GradientType gradientTypeProp
		{
			get { return mGradientType; }
			set { mGradientType = value; }
		}

		public Color gradientColor2
		{
			get { return mGradientColor2; }
			set { mGradientColor2 = value; }
		}

		/// <summary>
		/// Direction of the gradient in radians, 0 along x.
		/// </summary>
		public double gradientAngle
		{
			get { return mGradientAngle; }
			set { mGradientAngle = value; }
		}

		public ByblockTypeEnum ByBlockProperties
		{
			get { return mByBlock; }
			set { mByBlock = value; }
		}

		/// <summary>
		/// Sets the line weight, in hundredths of a millimetre (25 is 0.25 mm); on a printer the
		/// first printerscale value multiplies it.
		/// </summary>
		public void SetLwWidth(double width, DoubleArray printerscale)
		{
			if (printerscale != null && printerscale.Count > 0) width *= printerscale[0];
			mLineWeight = Math.Max(0.0, width);
		}

		public void SetLwWidth(double width)
		{
			SetLwWidth(width, null);
		}

		/// <summary>
		/// The line weight in pixels of the render's device, at least one pixel.
		/// </summary>
		public float GetPixelWidth(vdRender render)
		{
			double dpi = (render != null) ? render.DpiY : 96.0;
			double w = (mPrintingExtra != null && mPrintingExtra.LineWeight > 0.0 ? mPrintingExtra.LineWeight * 100.0 : mLineWeight) / 100.0 / 25.4 * dpi;
			if (mPenWidth > 0.0) w = Math.Max(w, (mWidthInWorld && render != null && render.PixelSize > 0) ? mPenWidth / render.PixelSize : mPenWidth);
			return (float)Math.Max(1.0, w);
		}

		/// <summary>
		/// The image faces are drawn with; null draws them in the pen color.
		/// </summary>
		public ImageBind MaterialBind
		{
			get { return mMaterialBind; }
			set { mMaterialBind = value; }
		}

		/// <summary>
		/// Maps points on a face to the coordinates of MaterialBind's image; null for none.
		/// </summary>
		public Matrix MaterialMatrix
		{
			get { return mMaterialMatrix; }
			set { mMaterialMatrix = value; }
		}

		/// <summary>
		/// The print style values the pen is printed with; null when not printing.
		/// </summary>
		public IvdPrintStyleValues PrintingExtra
		{
			get { return mPrintingExtra; }
			set { mPrintingExtra = value; }
		}

		/// <summary>
		/// The palette whose background color the pen's color is shown against.
		/// </summary>
		public void SetReferencePalette(SystemPalette palette)
		{
			mReferencePalette = palette;
		}

		public static Color FromArgb(byte red, byte green, byte blue)
		{
			return Color.FromArgb(255, red, green, blue);
		}

		public void CopyFrom(vdGdiPenStyle obj)
		{
			mColor = obj.mColor;
			mAlphaBlending = obj.mAlphaBlending;
			mLineType = obj.mLineType;
			mLineTypeScale = obj.mLineTypeScale;
			mLineWeight = obj.mLineWeight;
			mGradientType = obj.mGradientType;
			mGradientColor2 = obj.mGradientColor2;
			mGradientAngle = obj.mGradientAngle;
			mByBlock = obj.mByBlock;
			mMaterialBind = obj.mMaterialBind;
			mMaterialMatrix = obj.mMaterialMatrix;
			mPrintingExtra = obj.mPrintingExtra;
			mPenWidth = obj.mPenWidth;
			mWidthInWorld = obj.mWidthInWorld;
		}
	}
}

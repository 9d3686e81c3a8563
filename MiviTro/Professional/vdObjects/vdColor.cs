/*
 * Keeps an object's color as a source flag plus the value that source needs: an RGB value for
 * ByColor, a palette index for ByColorIndex, and nothing more for ByLayer, ByBlock, Background and
 * Foreground. Alpha and the material terms are stored apart from that value. SystemColor turns the
 * flag into the RGB to show, using the color's own palette, else the document's, else a shared
 * default. Setters such as FromRGB, FromSystemColor, ColorIndex and OldColorIndex change the flag
 * as a side effect, so the order of calls matters. ToInt32/FromInt32, ToString/FromString and
 * Serialize/DeSerialize give three separate encodings, and only serialization keeps alpha and the
 * material terms.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// The color of an object: a true color, an index of the palette (ColorIndex 0 is AutoCAD
	/// color 1), ByLayer (the default), ByBlock, the background or the foreground color, with an
	/// alpha value and optional material terms for rendering.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdColor))]
	[TypeConverter(typeof(vdColorExpandableConverter))]
	[Guid("A7C1E2B4-5D3F-4A1B-9E6C-1F2D3C4B5A69")]
	public class vdColor : vdBaseObject, IvdColor, ICloneable
	{
		/// <summary>Where the color comes from.</summary>
		public enum ColorType
		{
			ByColor = 0,
			ByLayer = 1,
			ByBlock = 2,
			ByColorIndex = 3,
			Background = 4,
			Foreground = 5,
			/// <summary>
			/// An alias with the same value as ByBlock, so switches and comparisons treat the two
			/// names alike.
			/// </summary>
			ccByBlock = ByBlock,
		}

		static vdPalette mDefaultPalette;
		/// <summary>The palette used by colors that have neither their own palette nor a document.</summary>
		internal static vdPalette DefaultPalette
		{
			get
			{
				// Created on first use and shared by every color that falls back to it.
				if (mDefaultPalette == null) mDefaultPalette = new vdPalette();
				return mDefaultPalette;
			}
		}

		ColorType mColorFlag = ColorType.ByLayer;
		Color mSystemColor = Color.Black;
		/// <summary>
		/// A value of -1 means no index has been chosen yet. ByColorIndex uses this to decide
		/// whether it should pick the nearest palette entry.
		/// </summary>
		short mColorIndex = -1;
		/// <summary>
		/// 255 is opaque. The stored RGB is always kept opaque, and the real alpha lives only here.
		/// </summary>
		byte mAlphaBlending = 255;
		vdPalette mPalette;
		vdImageDef mMaterialImage;
		Matrix mMaterialMatrix;
		double mTransmit, mAmbient, mDiffuse, mSpecular, mRoughness, mReflection, mRefraction, mMetallic;

		public vdColor()
		{
		}
		public vdColor(ColorType colortype)
		{
			mColorFlag = colortype;
		}
		public vdColor(Color color)
		{
			FromSystemColor(color);
		}

		#region color
		[Browsable(false)]
		public ColorType ColorFlag
		{
			get { return mColorFlag; }
			set { mColorFlag = value; }
		}

		/// <summary>The palette of the color: its own, else the document's, else a default one.</summary>
		[Browsable(false)]
		public vdPalette Palette
		{
			get
			{
				if (mPalette != null) return mPalette;
				if (Document != null && Document.Palette != null) return Document.Palette;
				return DefaultPalette;
			}
			set { mPalette = value; }
		}

		/// <summary>
		/// The RGB color. For ByColorIndex it is read from the palette, for Background the
		/// palette's background, for Foreground, ByLayer and ByBlock its foreground; setting it makes
		/// the color ByColor with the alpha of the given color.
		/// </summary>
		public Color SystemColor
		{
			get
			{
				if (mColorFlag == ColorType.ByColorIndex)
				{
					vdPalette pal = Palette;
					// Reads the entry's stored RGB field directly, so the entry's own flag is
					// ignored. An index outside the palette falls through to this color's stored
					// RGB.
					if (mColorIndex >= 0 && mColorIndex < pal.Count) return Color.FromArgb(mAlphaBlending, pal[mColorIndex].mSystemColor);
				}
				else if (mColorFlag == ColorType.Background)
					return Color.FromArgb(mAlphaBlending, Palette.Background);
				else if (mColorFlag == ColorType.Foreground || mColorFlag == ColorType.ByLayer || mColorFlag == ColorType.ByBlock)
					return Color.FromArgb(mAlphaBlending, Palette.Forground);
				// Reached for ByColor and for an out-of-range index; every branch applies this
				// color's own alpha.
				return Color.FromArgb(mAlphaBlending, mSystemColor);
			}
			set { FromSystemColor(value); }
		}

		/// <summary>The index in the palette; setting it makes the color ByColorIndex.</summary>
		public short ColorIndex
		{
			get { return mColorIndex; }
			set
			{
				mColorIndex = value;
				mColorFlag = ColorType.ByColorIndex;
			}
		}

		/// <summary>
		/// The index in the AutoCAD numbering: 1 to 255 are palette colors, 0 is ByLayer,
		/// 256 is ByBlock and 7 the foreground.
		/// </summary>
		[Browsable(false)]
		public short OldColorIndex
		{
			get
			{
				switch (mColorFlag)
				{
					case ColorType.ByLayer: return 0;
					case ColorType.ByBlock: return 256;
					case ColorType.Foreground: return 7;
					// Shifts by one. For example, ColorIndex 4 gives 5, and setting 5 below stores
					// ColorIndex 4.
					case ColorType.ByColorIndex: return (short)(mColorIndex + 1);
				}
				// ByColor and Background have no AutoCAD number of their own, so the nearest
				// palette entry is reported instead.
				return (short)(Palette.GetNearestIndex(mSystemColor) + 1);
			}
			set
			{
				// Values of 0 or less become ByLayer and 256 or more become ByBlock. Setting 7
				// gives ColorIndex 6, not the Foreground flag.
				if (value <= 0) mColorFlag = ColorType.ByLayer;
				else if (value >= 256) mColorFlag = ColorType.ByBlock;
				else ColorIndex = (short)(value - 1);
			}
		}

		public byte AlphaBlending
		{
			get { return mAlphaBlending; }
			set { mAlphaBlending = value; }
		}

		[Browsable(false)]
		public byte Red
		{
			get { return SystemColor.R; }
			// Starts from the shown color, so setting Red on a ByLayer color turns it into ByColor
			// with the palette foreground's green and blue. FromRGB leaves the alpha as it was.
			set { Color c = SystemColor; FromRGB(value, c.G, c.B); }
		}
		[Browsable(false)]
		public byte Green
		{
			get { return SystemColor.G; }
			set { Color c = SystemColor; FromRGB(c.R, value, c.B); }
		}
		[Browsable(false)]
		public byte Blue
		{
			get { return SystemColor.B; }
			set { Color c = SystemColor; FromRGB(c.R, c.G, value); }
		}

		[Browsable(false)]
		public bool ByLayer
		{
			get { return mColorFlag == ColorType.ByLayer; }
			set { SetFlag(ColorType.ByLayer, value); }
		}
		[Browsable(false)]
		public bool ByBlock
		{
			get { return mColorFlag == ColorType.ByBlock; }
			set { SetFlag(ColorType.ByBlock, value); }
		}
		[Browsable(false)]
		public bool ByColorIndex
		{
			get { return mColorFlag == ColorType.ByColorIndex; }
			set
			{
				if (value && mColorFlag != ColorType.ByColorIndex)
				{
					// Picks an index only when none was set before, matching the current RGB. An
					// index set earlier is kept.
					if (mColorIndex < 0) mColorIndex = (short)Palette.GetNearestIndex(mSystemColor);
					mColorFlag = ColorType.ByColorIndex;
				}
				else if (!value) SetFlag(ColorType.ByColorIndex, false);
			}
		}
		[Browsable(false)]
		public bool IsBackGround
		{
			get { return mColorFlag == ColorType.Background; }
			set { SetFlag(ColorType.Background, value); }
		}
		[Browsable(false)]
		public bool IsForGround
		{
			get { return mColorFlag == ColorType.Foreground; }
			set { SetFlag(ColorType.Foreground, value); }
		}

		/// <summary>Sets flag; clearing the current flag leaves a true color of the shown RGB.</summary>
		void SetFlag(ColorType flag, bool value)
		{
			if (value)
				mColorFlag = flag;
			else if (mColorFlag == flag)
			{
				// Captures the RGB being shown before the flag changes, for example the palette
				// foreground for ByLayer. Alpha stays in mAlphaBlending. Clearing a flag that is
				// not the current one does nothing.
				mSystemColor = Color.FromArgb(255, SystemColor);
				mColorFlag = ColorType.ByColor;
			}
		}

		/// <summary>The color as ARGB; setting it makes a ByColor color.</summary>
		[Browsable(false)]
		public uint TrueColor
		{
			get { return (uint)SystemColor.ToArgb(); }
			// The uint is reinterpreted as an int, so its high byte becomes the alpha taken by
			// FromSystemColor.
			set { FromSystemColor(Color.FromArgb((int)value)); }
		}

		/// <summary>The color to show: ByLayer and ByBlock give the foreground of the palette.</summary>
		public Color AsSystemColor()
		{
			return SystemColor;
		}

		public void FromRGB(byte red, byte green, byte blue)
		{
			mSystemColor = Color.FromArgb(red, green, blue);
			mColorFlag = ColorType.ByColor;
		}

		public void FromSystemColor(Color syscol)
		{
			// Splits the given color: RGB is stored opaque and its A goes to AlphaBlending.
			mSystemColor = Color.FromArgb(255, syscol);
			mAlphaBlending = syscol.A;
			mColorFlag = ColorType.ByColor;
		}

		/// <summary>Packs the color: the low 24 bits hold RGB (or the index), the high byte the ColorFlag.</summary>
		public int ToInt32()
		{
			int val;
			// The index is masked to 16 bits, so -1 packs as 0xFFFF and FromInt32 casts it back to
			// -1.
			if (mColorFlag == ColorType.ByColorIndex) val = mColorIndex & 0xFFFF;
			else val = mSystemColor.R | (mSystemColor.G << 8) | (mSystemColor.B << 16);
			return val | ((int)mColorFlag << 24);
		}

		public void FromInt32(int rgbm)
		{
			// Only the flag, RGB or index are restored. AlphaBlending and the material keep their
			// current values.
			ColorType flag = (ColorType)((rgbm >> 24) & 0xFF);
			if (flag == ColorType.ByColorIndex)
				ColorIndex = (short)(rgbm & 0xFFFF);
			else
			{
				mSystemColor = Color.FromArgb(rgbm & 0xFF, (rgbm >> 8) & 0xFF, (rgbm >> 16) & 0xFF);
				mColorFlag = flag;
			}
		}

		/// <summary>
		/// Reads the text of ToString: "ByLayer", "ByBlock", "Background", "Foreground", an index
		/// number, or "r,g,b" (optionally "r,g,b,a"). Throws FormatException on other text.
		/// </summary>
		public void FromString(string color)
		{
			if (color == null) throw new FormatException("Invalid color string");
			string s = color.Trim();
			// Spaces are removed only for matching the keywords. The numeric forms below are
			// parsed from the trimmed text.
			string ls = s.Replace(" ", "").ToLowerInvariant();
			if (ls == "bylayer") { mColorFlag = ColorType.ByLayer; return; }
			if (ls == "byblock") { mColorFlag = ColorType.ByBlock; return; }
			if (ls == "background") { mColorFlag = ColorType.Background; return; }
			if (ls == "foreground") { mColorFlag = ColorType.Foreground; return; }
			string[] parts = s.Split(',');
			if (parts.Length == 1)
			{
				// A single number is an index, not an AutoCAD number, matching ToString. Text that
				// is not a short makes short.Parse throw.
				ColorIndex = short.Parse(s, CultureInfo.InvariantCulture);
				return;
			}
			if (parts.Length < 3 || parts.Length > 4) throw new FormatException("Invalid color string");
			byte r = byte.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
			byte g = byte.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);
			byte b = byte.Parse(parts[2].Trim(), CultureInfo.InvariantCulture);
			// FromRGB runs first so the flag is ByColor. Four parts then replace the alpha, for
			// example "255,128,0,64" gives alpha 64, while three parts keep the previous alpha.
			FromRGB(r, g, b);
			if (parts.Length == 4) mAlphaBlending = byte.Parse(parts[3].Trim(), CultureInfo.InvariantCulture);
		}

		public override string ToString()
		{
			switch (mColorFlag)
			{
				case ColorType.ByLayer: return "ByLayer";
				case ColorType.ByBlock: return "ByBlock";
				case ColorType.Background: return "Background";
				case ColorType.Foreground: return "Foreground";
				case ColorType.ByColorIndex: return mColorIndex.ToString(CultureInfo.InvariantCulture);
			}
			// Alpha is left out, so FromString of this text keeps the target's existing alpha.
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", mSystemColor.R, mSystemColor.G, mSystemColor.B);
		}

		/// <summary>The index of the palette entry nearest to the shown color.</summary>
		public short GetNearestPaletteIndex()
		{
			// A negative index is not a real entry, so it falls through to searching the palette
			// by the shown color.
			if (mColorFlag == ColorType.ByColorIndex && mColorIndex >= 0) return mColorIndex;
			return (short)Palette.GetNearestIndex(AsSystemColor());
		}

		/// <summary>Sets color, alpha and material of pen from this color.</summary>
		public void CopyToPenStyle(vdGdiPenStyle pen)
		{
			if (pen == null) return;
			// The pen gets an opaque color and the alpha separately, mirroring how this class
			// stores them.
			pen.color = Color.FromArgb(255, AsSystemColor());
			pen.AlphaBlending = mAlphaBlending;
			// Adds the color bit to the pen's ByBlock flags and leaves any other bits as they
			// were.
			if (mColorFlag == ColorType.ByBlock) pen.ByBlockProperties |= vdGdiPenStyle.ByblockTypeEnum.Color;
			// A material whose image was deleted is skipped, and the pen keeps whatever material
			// it had.
			if (IsMaterialValid())
			{
				pen.MaterialBind = mMaterialImage.Image;
				pen.MaterialMatrix = mMaterialMatrix;
			}
		}

		public void CopyFrom(vdColor obj)
		{
			// The palette is not taken, so a copy keeps its own palette. The material image is
			// shared by reference, and the matrix is rebuilt as a new Matrix.
			if (obj == null || object.ReferenceEquals(obj, this)) return;
			mColorFlag = obj.mColorFlag;
			mSystemColor = obj.mSystemColor;
			mColorIndex = obj.mColorIndex;
			mAlphaBlending = obj.mAlphaBlending;
			mMaterialImage = obj.mMaterialImage;
			mMaterialMatrix = obj.mMaterialMatrix == null ? null : new Matrix(obj.mMaterialMatrix);
			mTransmit = obj.mTransmit;
			mAmbient = obj.mAmbient;
			mDiffuse = obj.mDiffuse;
			mSpecular = obj.mSpecular;
			mRoughness = obj.mRoughness;
			mReflection = obj.mReflection;
			mRefraction = obj.mRefraction;
			mMetallic = obj.mMetallic;
		}

		public object Clone()
		{
			vdColor ret = new vdColor();
			// Set before CopyFrom because CopyFrom does not copy the palette. The clone therefore
			// shares this palette object.
			ret.mPalette = mPalette;
			ret.CopyFrom(this);
			return ret;
		}

		/// <summary>True when both colors have the same source, value, alpha and material.</summary>
		public bool Equals(vdColor p)
		{
			if ((object)p == null) return false;
			if (object.ReferenceEquals(p, this)) return true;
			if (mColorFlag != p.mColorFlag || mAlphaBlending != p.mAlphaBlending) return false;
			// Stored RGB is compared only for ByColor and the index only for ByColorIndex. Two
			// ByLayer colors with different leftover RGB are equal, and palettes are never
			// compared.
			if (mColorFlag == ColorType.ByColor && mSystemColor.ToArgb() != p.mSystemColor.ToArgb()) return false;
			if (mColorFlag == ColorType.ByColorIndex && mColorIndex != p.mColorIndex) return false;
			// The material image is compared by reference and the material terms by exact double
			// equality.
			return mMaterialImage == p.mMaterialImage && mTransmit == p.mTransmit && mAmbient == p.mAmbient && mDiffuse == p.mDiffuse
				&& mSpecular == p.mSpecular && mRoughness == p.mRoughness && mReflection == p.mReflection && mRefraction == p.mRefraction && mMetallic == p.mMetallic;
		}
		#endregion

		#region material
		/// <summary>The image mapped on the faces drawn with this color.</summary>
		[Browsable(false)]
		public vdImageDef MaterialImage
		{
			get { return mMaterialImage; }
			set { mMaterialImage = value; }
		}
		/// <summary>Maps the world coordinates of a face to the image coordinates of MaterialImage.</summary>
		[Browsable(false)]
		public Matrix MaterialMatrix
		{
			get { return mMaterialMatrix; }
			set { mMaterialMatrix = value; }
		}
		public bool IsMaterialValid()
		{
			return mMaterialImage != null && !mMaterialImage.Deleted;
		}
		/// <summary>The scale of MaterialMatrix (1.0 when none).</summary>
		public double GetMaterialScale()
		{
			// With no matrix the material is treated as unscaled.
			if (mMaterialMatrix == null) return 1.0;
			Vector v = new Vector(1.0, 0.0, 0.0);
			// The scale is the length of the mapped x unit vector, so a non-uniform matrix reports
			// only its x scale.
			mMaterialMatrix.TransformVector(v);
			return v.Length;
		}
		public void SetMaterialScale(double scale)
		{
			// Zero is ignored because it has no reciprocal.
			if (scale == 0.0) return;
			Matrix mat = new Matrix();
			// Replaces any existing matrix, including its rotation or offset. A scale of 2 stores
			// factors of 0.5.
			mat.ScaleMatrix(1.0 / scale, 1.0 / scale, 1.0 / scale);
			mMaterialMatrix = mat;
		}
		[Browsable(false)] public double Transmit { get { return mTransmit; } set { mTransmit = value; } }
		[Browsable(false)] public double Ambient { get { return mAmbient; } set { mAmbient = value; } }
		[Browsable(false)] public double Diffuse { get { return mDiffuse; } set { mDiffuse = value; } }
		[Browsable(false)] public double Specular { get { return mSpecular; } set { mSpecular = value; } }
		[Browsable(false)] public double Roughness { get { return mRoughness; } set { mRoughness = value; } }
		[Browsable(false)] public double Reflection { get { return mReflection; } set { mReflection = value; } }
		[Browsable(false)] public double Refraction { get { return mRefraction; } set { mRefraction = value; } }
		[Browsable(false)] public double Metallic { get { return mMetallic; } set { mMetallic = value; } }
		#endregion

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(mColorFlag, "ColorFlag");
			// Writes only the value the flag uses: the index for ByColorIndex, otherwise the RGB.
			if (mColorFlag == ColorType.ByColorIndex)
				serializer.Serialize(mColorIndex, "ColorIndex");
			else
				serializer.Serialize(mSystemColor.ToArgb(), "SystemColor");
			// Default values are omitted. DeSerialize leaves fields it does not read at their
			// initial values, so 255 and 0.0 come back unchanged.
			if (mAlphaBlending != 255) serializer.Serialize(mAlphaBlending, "AlphaBlending");
			// Stored by name and looked up again by name when read, so the image must exist in the
			// target document.
			if (mMaterialImage != null) serializer.Serialize(mMaterialImage.Name, "MaterialImage");
			if (mMaterialMatrix != null) serializer.Serialize(mMaterialMatrix, "MaterialMatrix");
			if (mTransmit != 0.0) serializer.Serialize(mTransmit, "Transmit");
			if (mAmbient != 0.0) serializer.Serialize(mAmbient, "Ambient");
			if (mDiffuse != 0.0) serializer.Serialize(mDiffuse, "Diffuse");
			if (mSpecular != 0.0) serializer.Serialize(mSpecular, "Specular");
			if (mRoughness != 0.0) serializer.Serialize(mRoughness, "Roughness");
			if (mReflection != 0.0) serializer.Serialize(mReflection, "Reflection");
			if (mRefraction != 0.0) serializer.Serialize(mRefraction, "Refraction");
			if (mMetallic != 0.0) serializer.Serialize(mMetallic, "Metallic");
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value))
				return true;
			switch (fieldname)
			{
				case "ColorFlag": mColorFlag = (ColorType)value; break;
				case "ColorIndex": mColorIndex = (short)value; break;
				// The saved ARGB is forced opaque because alpha has its own field.
				case "SystemColor": mSystemColor = Color.FromArgb(255, Color.FromArgb((int)value)); break;
				case "AlphaBlending": mAlphaBlending = (byte)value; break;
				case "MaterialImage":
					// A color not yet attached to a document resolves the name against the
					// document currently being read. If there is none, or no image of that name is
					// found, no material is set.
					vdDocument doc = Document != null ? Document : vdDocument.glob_ActiveDeserializedDocument;
					if (doc != null) mMaterialImage = doc.Images.FindName((string)value);
					break;
				case "MaterialMatrix": mMaterialMatrix = value as Matrix; break;
				case "Transmit": mTransmit = (double)value; break;
				case "Ambient": mAmbient = (double)value; break;
				case "Diffuse": mDiffuse = (double)value; break;
				case "Specular": mSpecular = (double)value; break;
				case "Roughness": mRoughness = (double)value; break;
				case "Reflection": mReflection = (double)value; break;
				case "Refraction": mRefraction = (double)value; break;
				case "Metallic": mMetallic = (double)value; break;
				// Unknown names return false so the caller can treat them as not handled.
				default: return false;
			}
			return true;
		}
	}
}

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using MiviTro.Geometry;

namespace MiviTro.Render
{
	/// <summary>
	/// Bold, italic and the lines drawn with a text.
	/// </summary>
	public class grTextStyleExtra
	{
		[Flags]
		public enum TextLineFlags
		{
			None = 0,
			UnderLine = 1,
			StrikeOut = 2,
			OverLine = 4,
		}

		bool mBold = false;
		bool mIsItalic = false;
		TextLineFlags mTextLine = TextLineFlags.None;
		double mObliquingAngle = 0.0;

		public bool Bold
		{
			get { return mBold; }
			set { mBold = value; }
		}

		public bool IsItalic
		{
			get { return mIsItalic; }
			set { mIsItalic = value; }
		}

		public TextLineFlags TextLine
		{
			get { return mTextLine; }
			set { mTextLine = value; }
		}

		/// <summary>The slant of the characters in degrees.</summary>
		public double ObliquingAngle
		{
			get { return mObliquingAngle; }
			set { mObliquingAngle = value; }
		}

		public bool IsUnderLine
		{
			get { return (mTextLine & TextLineFlags.UnderLine) != 0; }
			set { mTextLine = value ? (mTextLine | TextLineFlags.UnderLine) : (mTextLine & ~TextLineFlags.UnderLine); }
		}

		public bool IsStrikeOut
		{
			get { return (mTextLine & TextLineFlags.StrikeOut) != 0; }
			set { mTextLine = value ? (mTextLine | TextLineFlags.StrikeOut) : (mTextLine & ~TextLineFlags.StrikeOut); }
		}

		public bool IsOverLine
		{
			get { return (mTextLine & TextLineFlags.OverLine) != 0; }
			set { mTextLine = value ? (mTextLine | TextLineFlags.OverLine) : (mTextLine & ~TextLineFlags.OverLine); }
		}

		public void CopyFrom(grTextStyleExtra from)
		{
			mBold = from.mBold;
			mIsItalic = from.mIsItalic;
			mTextLine = from.mTextLine;
			mObliquingAngle = from.mObliquingAngle;
		}
	}

	/// <summary>
	/// A TrueType font laid out at unit height: the ascent of the font is one drawing unit, the
	/// baseline is y = 0 and the text runs along +x, so the object matrix scales and places it.
	/// </summary>
	public class grTextStyle
	{
		/// <summary>
		/// The Windows code page of a drawing code page: a Windows code page number is kept,
		/// anything else (unset or a DWG index) gives 1252.
		/// </summary>
		public static int asWinCodePage(int drawingCodePage)
		{
			return drawingCodePage > 255 ? drawingCodePage : 1252;
		}

		/// <summary>
		/// A text with right-to-left letters (Hebrew, Arabic) in display order; other texts as they are.
		/// </summary>
		/// <summary>Where the insertion point of a text lies on its box.</summary>
		public enum textjustflag
		{
			BASELINELEFT = 0,
			BASELINECENTER = 1,
			BASELINERIGHT = 2,
			BOTTOMLEFT = 3,
			BOTTOMCENTER = 4,
			BOTTOMRIGHT = 5,
			MIDDLELEFT = 6,
			MIDDLECENTER = 7,
			MIDDLERIGHT = 8,
			TOPLEFT = 9,
			TOPCENTER = 10,
			TOPRIGHT = 11,
		}

		/// <summary>
		/// Draws str height units high at insertion, justified by just, along xdir (the x axis when
		/// null or zero) in the plane of extrusion, rotated by rotation; thickness is not drawn. The text is
		/// drawn with the first of fillPen, textPen and edgePen that is not null (the current pen when none).
		/// </summary>
		public void DrawString(object sender, vdRender render, string str, double height, gPoint insertion, textjustflag just, Vector xdir, Vector extrusion, double rotation, double thickness, vdGdiPenStyle fillPen, vdGdiPenStyle edgePen, vdGdiPenStyle textPen)
		{
			if (render == null || string.IsNullOrEmpty(str)) return;
			Box box = GetBaseTextBox(str, Extra);
			int j = (int)just;
			double dx = (j % 3 == 0) ? 0.0 : (j % 3 == 1 ? -box.Width / 2.0 : -box.Width);
			double dy = (j < 3) ? 0.0 : (j < 6 ? -box.Min.y : (j < 9 ? -(box.Min.y + box.Max.y) / 2.0 : -box.Max.y));
			double ang = rotation;
			if (xdir != null && (xdir.x != 0.0 || xdir.y != 0.0)) ang += Math.Atan2(xdir.y, xdir.x);
			MiviTro.Geometry.Matrix m = new MiviTro.Geometry.Matrix();
			m.TranslateMatrix(dx, dy, 0.0);
			m.ScaleMatrix(height, height, height);
			m.RotateZMatrix(ang);
			if (extrusion != null && extrusion.Length > 0.0) m.ApplyECS2WCS(extrusion);
			if (insertion != null) m.TranslateMatrix(insertion);
			vdGdiPenStyle pen = fillPen ?? textPen ?? edgePen;
			if (pen != null) render.PushPenstyle(pen);
			render.PushMatrix(m);
			render.DrawString(sender, this, null, str, null);
			render.PopMatrix();
			if (pen != null) render.PopPenstyle();
		}

		public static string TryAsRightToLeft(string str)
		{
			if (string.IsNullOrEmpty(str)) return str;
			bool rtl = false;
			foreach (char c in str) if (c >= 0x0590 && c <= 0x08FF) { rtl = true; break; }
			if (!rtl) return str;
			char[] a = str.ToCharArray();
			Array.Reverse(a);
			return new string(a);
		}

		/// <summary>
		/// The code page text is drawn with; Document takes the document's.
		/// </summary>
		public enum VdConstCodePage
		{
			Document = 0,
		}

		static grTextStyle mDefault = null;

		string mFontFile = "Arial";
		FontFamily mFontFamily = null;
		MiviTro.Fonts.ttf mTTF = null;
		double mTTFAscent = 0.0;
		grTextStyleExtra mExtra = new grTextStyleExtra();
		double mThickness = 0.0;

		public grTextStyle()
		{
		}

		/// <summary>
		/// fontfile is the name of a font family installed on the system.
		/// </summary>
		public grTextStyle(string fontfile)
		{
			mFontFile = fontfile;
		}

		/// <summary>Frees the shared font resources (the default style); they are made again when needed.</summary>
		public static void DisposeGlobals()
		{
			mDefault = null;
		}

		public static grTextStyle GetDefaultRes()
		{
			if (mDefault == null) mDefault = new grTextStyle();
			return mDefault;
		}

		public string FontFile
		{
			get { return mFontFile; }
			set { mFontFile = value; mFontFamily = null; mTTF = null; }
		}

		/// <summary>The code page SHX big fonts are drawn with; derived styles take their owner's.</summary>
		public virtual VdConstCodePage BigShxDrawingCodePage
		{
			get { return VdConstCodePage.Document; }
		}

		/// <summary>The name of the text style that owns this one; empty for a style on its own.</summary>
		public virtual string OwnerStyleName
		{
			get { return ""; }
		}

		/// <summary>The font family name for a TrueType font name; derived styles look it up in their document.</summary>
		protected virtual string FindTTFName(string name)
		{
			return name;
		}

		/// <summary>The full path of a font file; derived styles search their document's folders.</summary>
		protected virtual string FindFile(string fileName)
		{
			return fileName;
		}

		/// <summary>Extra advance between characters, in the units of the text; the outlines carry their own spacing.</summary>
		public double SpaceToNextChar
		{
			get { return 0.0; }
		}

		/// <summary>True when there is no font to draw with.</summary>
		public bool IsClear()
		{
			return string.IsNullOrEmpty(mFontFile);
		}

		public grTextStyleExtra Extra
		{
			get { return mExtra; }
			set { mExtra = (value != null) ? value : new grTextStyleExtra(); }
		}

		public double Thickness
		{
			get { return mThickness; }
			set { mThickness = value; }
		}

		/// <summary>
		/// True when FontFile is an SHX shape font.
		/// </summary>
		public bool IsSHX
		{
			get { return IsFontFile(".shx"); }
		}

		/// <summary>
		/// True when FontFile names a TrueType font file that exists, read by the TrueType reader.
		/// </summary>
		bool IsTTFFile
		{
			get { return IsFontFile(".ttf") && System.IO.File.Exists(mFontFile); }
		}

		bool IsFontFile(string extension)
		{
			return mFontFile != null && mFontFile.EndsWith(extension, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The font family of FontFile, or the generic sans serif family when no such font is
		/// installed.
		/// </summary>
		public FontFamily FontFamily
		{
			get
			{
				if (mFontFamily == null)
				{
					try { mFontFamily = new FontFamily(mFontFile); }
					catch (ArgumentException) { mFontFamily = FontFamily.GenericSansSerif; }
				}
				return mFontFamily;
			}
		}

		/// <summary>
		/// Loads the font metrics; the properties load them on first use too.
		/// </summary>
		public void Calculate()
		{
			FontFamily f = FontFamily;
		}

		FontStyle DesignStyle
		{
			get { return FontFamily.IsStyleAvailable(FontStyle.Regular) ? FontStyle.Regular : FontStyle.Bold; }
		}

		/// <summary>
		/// The ascent, one drawing unit.
		/// </summary>
		public double Ascent
		{
			get { return 1.0; }
		}

		/// <summary>
		/// The descent below the baseline in drawing units.
		/// </summary>
		public double Descent
		{
			get { FontStyle st = DesignStyle; return (double)FontFamily.GetCellDescent(st) / FontFamily.GetCellAscent(st); }
		}

		/// <summary>
		/// The em size that gives an ascent of one drawing unit.
		/// </summary>
		public float EmHeight
		{
			get { FontStyle st = DesignStyle; return (float)FontFamily.GetEmHeight(st) / FontFamily.GetCellAscent(st); }
		}

		/// <summary>
		/// From the top of the text to its baseline, downwards.
		/// </summary>
		/// <summary>The ascent, descent and left offset the OpenGL text lists are placed with.</summary>
		public double FamilyAscent { get { return Ascent; } }
		public double FamilyDescent { get { return Descent; } }
		public double TopLeftOffsetX { get { return 0.0; } }

		public double TopLeftOffsetY
		{
			get { return -Ascent; }
		}

		FontStyle GdiStyle(grTextStyleExtra extra)
		{
			FontStyle st = FontStyle.Regular;
			if (extra != null)
			{
				if (extra.Bold) st |= FontStyle.Bold;
				if (extra.IsItalic) st |= FontStyle.Italic;
				if (extra.IsUnderLine) st |= FontStyle.Underline;
				if (extra.IsStrikeOut) st |= FontStyle.Strikeout;
			}
			return st;
		}

		/// <summary>
		/// The outline of str in drawing units: baseline on y = 0, text along +x, y upwards.
		/// </summary>
		public GraphicsPath GetTextPath(string str, grTextStyleExtra extra)
		{
			GraphicsPath path = new GraphicsPath();
			if (string.IsNullOrEmpty(str)) return path;
			StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
			// GDI+ lays the text downwards from the top of the line: the top of the ascent is
			// put at -Ascent so the baseline falls on 0, then y is turned upwards. It is laid 100
			// times larger and scaled down, as libgdiplus rounds the advances to whole units.
			path.AddString(str, FontFamily, (int)GdiStyle(extra), EmHeight * 100.0f, new PointF(0.0f, (float)-Ascent * 100.0f), format);
			using (System.Drawing.Drawing2D.Matrix flip = new System.Drawing.Drawing2D.Matrix(0.01f, 0, 0, -0.01f, 0, 0))
				path.Transform(flip);
			format.Dispose();
			return path;
		}

		/// <summary>
		/// The box the text covers: from the descent below the baseline to the ascent above it,
		/// from x = 0 to the width of str.
		/// </summary>
		public Box GetBaseTextBox(string str)
		{
			return GetBaseTextBox(str, Extra);
		}

		/// <summary>
		/// The number of the shape named name in the SHX font; there is no SHX shape reader, so false.
		/// </summary>
		public bool FindShxShapeNumber(string name, out ushort number)
		{
			number = 0;
			return false;
		}

		public Box GetBaseTextBox(string str, grTextStyleExtra extra)
		{
			double width = 0.0;
			using (GraphicsPath path = GetTextPath(str, extra))
			{
				if (path.PointCount > 0)
				{
					RectangleF r = path.GetBounds();
					width = r.Right;
				}
			}
			return new Box(new gPoint(0.0, -Descent, 0.0), new gPoint(width, Ascent, 0.0));
		}

		/// <summary>
		/// Draws str of an SHX font through render, as outlines at the place DrawString puts
		/// text; false, drawing nothing, when the style's font is not SHX. There is no SHX shape
		/// reader, so the outlines are those of the style's font family (GetTextPath).
		/// </summary>
		public bool DrawSHXString(object sender, vdRender render, grTextStyleExtra extra, string str)
		{
			if (!IsSHX) return false;
			if (string.IsNullOrEmpty(str)) return true;
			using (GraphicsPath path = GetTextPath(str, (extra != null) ? extra : Extra))
			{
				// about a pixel of flatness in text units
				double scale = Math.Abs(render.CurrentMatrix.Properties.Scales.y);
				path.Flatten(new System.Drawing.Drawing2D.Matrix(), (float)Math.Max(0.01, render.PixelSize / ((scale > 0.0) ? scale : 1.0)));
				if (path.PointCount == 0) return true;
				PointF[] pts = path.PathPoints;
				byte[] types = path.PathTypes;
				gPoints loop = null;
				for (int i = 0; i < pts.Length; i++)
				{
					byte type = (byte)(types[i] & (byte)PathPointType.PathTypeMask);
					if (type == (byte)PathPointType.Start)
					{
						if (loop != null) render.DrawPLine(sender, loop);
						loop = new gPoints();
					}
					loop.Add(new gPoint(pts[i].X, pts[i].Y, 0.0));
					if ((types[i] & (byte)PathPointType.CloseSubpath) != 0) loop.Add(new gPoint(loop[0]));
				}
				if (loop != null) render.DrawPLine(sender, loop);
			}
			return true;
		}

		/// <summary>
		/// Draws str of a TrueType font file through render, the outlines of its glyphs as the
		/// TrueType reader reads them: the baseline on y = 0, the ascent one unit high, each glyph
		/// after the advance width of the one before. False, drawing nothing, when FontFile is not
		/// a TrueType file (a family of the system is drawn by the renderer itself).
		/// </summary>
		public bool DrawTTFString(object sender, vdRender render, grTextStyleExtra extra, string str)
		{
			if (!IsTTFFile) return false;
			if (string.IsNullOrEmpty(str)) return true;
			if (mTTF == null)
			{
				mTTF = new MiviTro.Fonts.ttf(mFontFile);
				// the ascender of the horizontal header, in the design units of the glyphs
				MiviTro.Fonts.MemoryReader reader = new MiviTro.Fonts.MemoryReader(System.IO.File.ReadAllBytes(mFontFile));
				reader.Position = TTFParser.TableDirectory.Read(reader)["hhea"] + 4;
				mTTFAscent = reader.readShort();
			}
			double unit = 1.0 / mTTFAscent;
			double x = 0.0;
			foreach (char c in str)
			{
				MiviTro.Fonts.Glyph glyph = mTTF.GetGlyph(c);
				if (glyph == null) continue;
				MiviTro.Generic.list<MiviTro.Fonts.Contour> contours = glyph.Get_GlyphCountours(mTTF);
				if (contours != null)
				{
					foreach (MiviTro.Fonts.Contour contour in contours)
					{
						gPoints loop = ContourPoints(contour, x, unit);
						if (loop.Count > 1) render.DrawPLine(sender, loop);
					}
				}
				x += glyph.AvanceWidth * unit;
			}
			return true;
		}

		/// <summary>
		/// The closed polyline of a glyph contour moved by x and scaled by unit: on-curve points
		/// are vertices, an off-curve point is the control point of a quadratic curve, and two
		/// off-curve points in a row have an on-curve point midway between them.
		/// </summary>
		static gPoints ContourPoints(MiviTro.Fonts.Contour contour, double x, double unit)
		{
			const int segments = 8;
			gPoints loop = new gPoints();
			int n = contour.Count;
			if (n == 0) return loop;
			PointF[] p = new PointF[n];
			for (int i = 0; i < n; i++) p[i] = new PointF(contour[i].x, contour[i].y);
			// start at an on-curve point, or midway between two off-curve ones
			int first = -1;
			for (int i = 0; i < n; i++) if (contour[i].onCurve) { first = i; break; }
			PointF start = (first >= 0) ? p[first] : new PointF((p[0].X + p[1 % n].X) / 2, (p[0].Y + p[1 % n].Y) / 2);
			if (first < 0) first = 0;
			PointF current = start;
			loop.Add(new gPoint(x + current.X * unit, current.Y * unit, 0.0));
			for (int k = 1; k <= n; k++)
			{
				int i = (first + k) % n;
				if (contour[i].onCurve)
				{
					current = p[i];
					loop.Add(new gPoint(x + current.X * unit, current.Y * unit, 0.0));
					continue;
				}
				int j = (i + 1) % n;
				PointF end = contour[j].onCurve ? p[j] : new PointF((p[i].X + p[j].X) / 2, (p[i].Y + p[j].Y) / 2);
				if (k == n) end = start;
				for (int s = 1; s <= segments; s++)
				{
					double t = (double)s / segments, u = 1.0 - t;
					double bx = u * u * current.X + 2 * u * t * p[i].X + t * t * end.X;
					double by = u * u * current.Y + 2 * u * t * p[i].Y + t * t * end.Y;
					loop.Add(new gPoint(x + bx * unit, by * unit, 0.0));
				}
				current = end;
				if (contour[j].onCurve && k < n) k++;
			}
			return loop;
		}
	}
}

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
		}
	}

	/// <summary>
	/// A TrueType font laid out at unit height: the ascent of the font is one drawing unit, the
	/// baseline is y = 0 and the text runs along +x, so the object matrix scales and places it.
	/// </summary>
	public class grTextStyle
	{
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

		public static grTextStyle GetDefaultRes()
		{
			if (mDefault == null) mDefault = new grTextStyle();
			return mDefault;
		}

		public string FontFile
		{
			get { return mFontFile; }
			set { mFontFile = value; mFontFamily = null; }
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
			// put at -Ascent so the baseline falls on 0, then y is turned upwards.
			path.AddString(str, FontFamily, (int)GdiStyle(extra), EmHeight, new PointF(0.0f, (float)-Ascent), format);
			using (System.Drawing.Drawing2D.Matrix flip = new System.Drawing.Drawing2D.Matrix(1, 0, 0, -1, 0, 0))
				path.Transform(flip);
			format.Dispose();
			return path;
		}

		/// <summary>
		/// The box the text covers: from the descent below the baseline to the ascent above it,
		/// from x = 0 to the width of str.
		/// </summary>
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
	}
}

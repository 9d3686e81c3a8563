using System;

using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Render
{
	/// <summary>
	/// One element of a line type pattern: a dash (positive length), a gap (negative) or a dot
	/// (zero).
	/// </summary>
	public class LineTypeSegment : IVDSerialise
	{
		public enum LineTypeElementType
		{
			Dash = 0,
			Shape = 1,
			Text = 2,
			LineEnd = 3,
			// the names the line type tables use
			DashLine = Dash,
			TextElement = Text,
		}

		double mDashLen = 0.0;
		LineTypeElementType mFlag = LineTypeElementType.Dash;

		public LineTypeSegment()
		{
		}

		public LineTypeSegment(double dashlen)
		{
			mDashLen = dashlen;
		}

		public double DashLen
		{
			get { return mDashLen; }
			set { mDashLen = value; }
		}

		public LineTypeElementType Flag
		{
			get { return mFlag; }
			set { mFlag = value; }
		}

		// shape and text elements: the style (shape font) they are drawn with and where
		public grTextStyle ShapeStyle { get; set; }
		/// <summary>The font file of ShapeStyle, kept to find the style again by name.</summary>
		public string shapefontfilename { get; set; }
		public ushort Shapenumber { get; set; }
		public string ShapeText { get; set; }
		public double ShapeScale { get; set; } = 1.0;
		public double ShapeOffsetX { get; set; }
		public double ShapeOffsetY { get; set; }
		/// <summary>Rotation in radians.</summary>
		public double ShapeRotation { get; set; }

		public void Serialize(Serializer serializer)
		{
			serializer.Serialize(mDashLen, "DashLen");
			serializer.Serialize((int)mFlag, "Flag");
			if (mFlag == LineTypeElementType.Dash || mFlag == LineTypeElementType.LineEnd) return;
			serializer.Serialize(shapefontfilename, "shapefontfilename");
			serializer.Serialize((int)Shapenumber, "Shapenumber");
			serializer.Serialize(ShapeText, "ShapeText");
			serializer.Serialize(ShapeScale, "ShapeScale");
			serializer.Serialize(ShapeOffsetX, "ShapeOffsetX");
			serializer.Serialize(ShapeOffsetY, "ShapeOffsetY");
			serializer.Serialize(ShapeRotation, "ShapeRotation");
		}

		public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			switch (fieldname)
			{
				case "DashLen": mDashLen = (double)value; return true;
				case "Flag": mFlag = (LineTypeElementType)(int)value; return true;
				case "shapefontfilename": shapefontfilename = (string)value; return true;
				case "Shapenumber": Shapenumber = (ushort)(int)value; return true;
				case "ShapeText": ShapeText = (string)value; return true;
				case "ShapeScale": ShapeScale = (double)value; return true;
				case "ShapeOffsetX": ShapeOffsetX = (double)value; return true;
				case "ShapeOffsetY": ShapeOffsetY = (double)value; return true;
				case "ShapeRotation": ShapeRotation = (double)value; return true;
			}
			return false;
		}
	}

	public class LineTypeSegments : vdArray<LineTypeSegment>, IVDSerialise
	{
		/// <summary>
		/// The length of one repeat of the pattern: the sum of the dash and gap lengths.
		/// </summary>
		public double OverAllLength
		{
			get
			{
				double len = 0.0;
				foreach (LineTypeSegment seg in this) len += Math.Abs(seg.DashLen);
				return len;
			}
		}
	}

	/// <summary>
	/// The dash pattern a pen draws lines with. Without segments or gaps the lines are solid.
	/// </summary>
	public class LineType
	{
		/// <summary>
		/// How the pattern is laid on the segments: DPISize sizes it on the device.
		/// </summary>
		public enum LineTypeDrawMethod
		{
			DPISize = 0,
		}

		static LineType mSolid = new LineType();
		static LineType mDPI_Hidden = null;

		LineTypeSegments mSegments = new LineTypeSegments();
		bool mIsDPIScale = false;

		public LineType()
		{
		}

		internal static LineType Solid
		{
			get { return mSolid; }
		}

		/// <summary>
		/// Dashes of 8/96 and gaps of 4/96 inch (8 and 4 pixels on a 96 dpi screen) that keep
		/// their size on the screen whatever the zoom, as rubber bands are drawn.
		/// </summary>
		public static LineType DPI_Hidden
		{
			get
			{
				if (mDPI_Hidden == null)
				{
					LineType lt = new LineType();
					lt.IsDPIScale = true;
					lt.Segments.AddItem(new LineTypeSegment(8.0 / 96.0));
					lt.Segments.AddItem(new LineTypeSegment(-4.0 / 96.0));
					mDPI_Hidden = lt;
				}
				return mDPI_Hidden;
			}
		}

		LineTypeDrawMethod mDrawMethod = LineTypeDrawMethod.DPISize;
		public LineTypeDrawMethod DrawMethod
		{
			get { return mDrawMethod; }
			set { mDrawMethod = value; }
		}

		/// <summary>
		/// Called after the segments changed; the pattern is read from the segments each time it is drawn, so nothing is kept to renew.
		/// </summary>
		public void Update()
		{
		}

		/// <summary>
		/// Releases what renders keep bound to this line type; the renders here keep nothing.
		/// </summary>
		public void UpdateBinds(bool clear)
		{
		}

		/// <summary>True when a segment of the pattern is a text (drawn with a TrueType font).</summary>
		public bool UsesTTF_TEXT()
		{
			foreach (LineTypeSegment seg in Segments)
				if (seg.Flag == LineTypeSegment.LineTypeElementType.Text) return true;
			return false;
		}

		public LineTypeSegments Segments
		{
			get { return mSegments; }
			set { mSegments = (value != null) ? value : new LineTypeSegments(); }
		}

		/// <summary>
		/// If is true the segment lengths are inches on the output device (times its DPI in
		/// pixels), else drawing units scaled by the pen's LineTypeScale.
		/// </summary>
		public bool IsDPIScale
		{
			get { return mIsDPIScale; }
			set { mIsDPIScale = value; }
		}

		/// <summary>
		/// True when the pattern draws as a solid line: no segments, or no gap among them.
		/// </summary>
		public bool IsDrawSolid(vdRender render)
		{
			foreach (LineTypeSegment seg in mSegments)
				if (seg.DashLen < 0.0) return false;
			return true;
		}

		double PixelLength(vdRender render, double len)
		{
			if (mIsDPIScale) return len * render.DpiY;
			return len * render.PenStyle.LineTypeScale / render.PixelSize;
		}

		/// <summary>
		/// Draws the polyline as dashes, gaps and dots along it through render.PixelLineDraw,
		/// the pattern starting startdist (drawing units) into its first element and running on
		/// across the vertices.
		/// </summary>
		public void DrawPLine(object sender, vdRender render, gPoints points, double startdist)
		{
			if (points == null || points.Count < 2) return;
			int nseg = mSegments.Count;
			double[] lens = new double[nseg];
			double total = 0.0;
			for (int i = 0; i < nseg; i++)
			{
				lens[i] = PixelLength(render, mSegments[i].DashLen);
				total += Math.Abs(lens[i]);
			}
			Matrix w2p = render.World2Pixelmatrix;
			if (nseg == 0 || total < 1.0)
			{
				// A pattern shorter than a pixel cannot show: the line is drawn solid.
				gPoint q1 = w2p.Transform(points[0]);
				for (int i = 1; i < points.Count; i++)
				{
					gPoint q2 = w2p.Transform(points[i]);
					render.PixelLineDraw(q1, q2);
					q1 = q2;
				}
				return;
			}

			// position in the pattern: element index and the length left of it
			int elem = 0;
			double left = Math.Abs(lens[0]);
			double skip = PixelLength(render, startdist) % total;
			while (skip > 0.0)
			{
				if (skip < left) { left -= skip; break; }
				skip -= left;
				elem = (elem + 1) % nseg;
				left = Math.Abs(lens[elem]);
			}

			gPoint p1 = w2p.Transform(points[0]);
			for (int i = 1; i < points.Count; i++)
			{
				gPoint p2 = w2p.Transform(points[i]);
				double dx = p2.x - p1.x, dy = p2.y - p1.y;
				double seglen = Math.Sqrt(dx * dx + dy * dy);
				double pos = 0.0;
				while (pos < seglen)
				{
					double step = Math.Min(left, seglen - pos);
					if (lens[elem] == 0.0)
					{
						if (left == 0.0)
						{
							gPoint dot = new gPoint(p1.x + dx * pos / seglen, p1.y + dy * pos / seglen);
							render.PixelLineDraw(dot, dot);
						}
					}
					else if (lens[elem] > 0.0)
					{
						gPoint a = new gPoint(p1.x + dx * pos / seglen, p1.y + dy * pos / seglen);
						gPoint b = new gPoint(p1.x + dx * (pos + step) / seglen, p1.y + dy * (pos + step) / seglen);
						render.PixelLineDraw(a, b);
					}
					pos += step;
					left -= step;
					if (left <= 0.0)
					{
						elem = (elem + 1) % nseg;
						left = Math.Abs(lens[elem]);
					}
				}
				p1 = p2;
			}
			render.TestTimerEvent();
		}
	}
}

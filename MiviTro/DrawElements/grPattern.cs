using System;
using MiviTro.Generics;
using MiviTro.Geometry;

namespace MiviTro.DrawElements
{
	/// <summary>
	/// One family of parallel hatch lines: lines at Angle (radians) through Origin, repeated every
	/// Offset (a vector in the plane of the pattern, not turned by Angle). Dashes holds the dash
	/// (positive), gap (negative) and dot (zero) lengths; empty draws continuous lines.
	/// </summary>
	public class grPatternLine
	{
		double mAngle = 0.0;
		gPoint mOrigin = new gPoint();
		gPoint mOffset = new gPoint();
		DoubleArray mDashes = new DoubleArray();

		public grPatternLine()
		{
		}

		/// <summary>The line of the pattern; the last flag (of the grid of the layouts) is not used.</summary>
		public grPatternLine(double angle, double originX, double originY, double offsetX, double offsetY, double[] dashes, bool flag)
			: this(angle, originX, originY, offsetX, offsetY, dashes)
		{
		}

		public grPatternLine(double angle, double originX, double originY, double offsetX, double offsetY, double[] dashes)
		{
			mAngle = angle;
			mOrigin = new gPoint(originX, originY, 0.0);
			mOffset = new gPoint(offsetX, offsetY, 0.0);
			mDashes = new DoubleArray(dashes);
		}

		public double Angle
		{
			get { return mAngle; }
			set { mAngle = value; }
		}

		public gPoint Origin
		{
			get { return mOrigin; }
			set { mOrigin = value; }
		}

		public gPoint Offset
		{
			get { return mOffset; }
			set { mOffset = value; }
		}

		public DoubleArray Dashes
		{
			get { return mDashes; }
		}
	}

	/// <summary>
	/// The line families of a hatch pattern.
	/// </summary>
	public class grPatternLines : vdArray<grPatternLine>
	{
		/// <summary>
		/// Turns the lines by angle (radians, about the origin) and scales their origins, offsets and
		/// dashes by scale.
		/// </summary>
		public void Transform(double angle, double scale)
		{
			foreach (grPatternLine l in this)
			{
				l.Angle += angle;
				l.Origin = Turn(l.Origin, angle, scale);
				l.Offset = Turn(l.Offset, angle, scale);
				for (int i = 0; i < l.Dashes.Count; i++) l.Dashes[i] *= scale;
			}
		}

		/// <summary>A copy with copies of the lines.</summary>
		public override object Clone()
		{
			grPatternLines ret = new grPatternLines();
			foreach (grPatternLine l in this)
				ret.AddItem(new grPatternLine(l.Angle, l.Origin.x, l.Origin.y, l.Offset.x, l.Offset.y, l.Dashes.ToArray()));
			return ret;
		}

		static gPoint Turn(gPoint p, double angle, double scale)
		{
			double c = Math.Cos(angle), s = Math.Sin(angle);
			return new gPoint((p.x * c - p.y * s) * scale, (p.x * s + p.y * c) * scale, p.z);
		}
	}

	/// <summary>
	/// A hatch pattern as a renderer draws it.
	/// </summary>
	public class grPattern
	{
		internal grPatternLines _patterns = new grPatternLines();

		public grPattern()
		{
		}

		/// <summary>
		/// Drops what the renderers keep made from the pattern (textures); clear drops it all.
		/// </summary>
		public void UpdateBinds(bool clear)
		{
		}

		/// <summary>The name of the hatch pattern it was made from.</summary>
		public string Name { get; set; }

		public grPatternLines PatternLines
		{
			get { return _patterns; }
		}
	}
}

using System;
using MiviTro.Generics;
using MiviTro.Geometry;

namespace MiviTro.DrawElements
{
	/// <summary>
	/// One family of parallel hatch lines: lines at Angle (radians) through Origin, repeated every
	/// Offset, where Offset.x runs along the line and Offset.y across it. Dashes holds the dash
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

		public grPatternLines PatternLines
		{
			get { return _patterns; }
		}
	}
}

using System;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Render;

namespace MiviTro.DrawElements
{
	/// <summary>
	/// Fills areas with hatch patterns.
	/// </summary>
	public class grHatch
	{
		/// <summary>
		/// Boundaries with more segments than this are not hatched (drawn as outlines only).
		/// </summary>
		public static int TotalCountourSegments = 1000000;

		vdArray<grPLine> mChilds = new vdArray<grPLine>();

		/// <summary>The boundary loops of the hatch.</summary>
		public vdArray<grPLine> Childs
		{
			get { return mChilds; }
		}

		public vdArray<grPLine> Elements
		{
			get { return mChilds; }
		}

		/// <summary>The pattern the loops are filled with; null fills them solid.</summary>
		public grPattern _pattern;

		/// <summary>
		/// The loops as one polygon to fill even-odd, so that a loop inside another leaves its hole unfilled: each loop
		/// closed and joined to the first point of the first loop there and back.
		/// </summary>
		internal static gPoints EvenOddLoops(vdArray<gPoints> loops)
		{
			gPoints all = new gPoints();
			foreach (gPoints loop in loops)
			{
				all.AddRange(loop);
				all.Add(loop[0]);
				all.Add(loops[0][0]);
			}
			return all;
		}

		/// <summary>
		/// Fills the loops with the pattern (solid without one); a renderer without pattern fill
		/// draws the loops as outlines.
		/// </summary>
		public vdRender.DrawStatus Draw(vdRender render)
		{
			vdArray<gPoints> loops = new vdArray<gPoints>();
			foreach (grPLine pl in mChilds) if (pl.Points.Count > 1) loops.AddItem(pl.Points);
			vdrawglRender gl = render as vdrawglRender;
			if (_pattern != null && gl != null)
				gl.DrawHatchedPolyPolygon(this, loops, _pattern, null, vdglTypes.FLAG_ELEMENT.PRIMITIVE_BUFFER, false, null);
			else if (_pattern == null && loops.Count > 1)
			{
				render.DrawPolygon(this, EvenOddLoops(loops), null, true);
			}
			else
				foreach (gPoints loop in loops) render.DrawPolygon(this, loop, null, _pattern == null);
			return render.StatusDraw;
		}

		/// <summary>
		/// Pixels between the lines of a print style fill pattern.
		/// </summary>
		internal const double FillStyleSpacing = 8.0;

		/// <summary>
		/// Fills the polygon with the line pattern of a print style fill style: bars, slants,
		/// crosses, diamonds, a checkerboard or square dots, the lines FillStyleSpacing pixels
		/// apart whatever the zoom. UseObject and Solid have no pattern and fill it solid.
		/// </summary>
		internal static void FillPolygon(object sender, vdrawglRender render, PSFillStyleFlag fillStyle, gPoints points)
		{
			vdArray<gPoints> loops = new vdArray<gPoints>();
			loops.AddItem(points);
			grPattern pattern = FillStylePattern(fillStyle, FillStyleSpacing * render.PixelSize);
			render.DrawHatchedPolyPolygon(sender, loops, pattern, null, vdglTypes.FLAG_ELEMENT.PRIMITIVE_BUFFER, false, null);
		}

		/// <summary>
		/// The pattern of a fill style with lines space apart; null for UseObject and Solid.
		/// </summary>
		internal static grPattern FillStylePattern(PSFillStyleFlag fillStyle, double space)
		{
			double[] solid = new double[0];
			double[] dash = new double[] { space, -space };
			double[] dot = new double[] { 0.0, -space };
			grPattern pattern = new grPattern();
			switch (fillStyle)
			{
				case PSFillStyleFlag.HorizontalBars:
					Add(pattern, 0.0, space, solid);
					break;
				case PSFillStyleFlag.VerticalBars:
					Add(pattern, Math.PI / 2.0, space, solid);
					break;
				case PSFillStyleFlag.SlantRight:
					Add(pattern, Math.PI / 4.0, space, solid);
					break;
				case PSFillStyleFlag.SlantLeft:
					Add(pattern, Math.PI * 3.0 / 4.0, space, solid);
					break;
				case PSFillStyleFlag.Crosshatch:
					Add(pattern, 0.0, space, solid);
					Add(pattern, Math.PI / 2.0, space, solid);
					break;
				case PSFillStyleFlag.Diamonds:
					Add(pattern, Math.PI / 4.0, space, solid);
					Add(pattern, Math.PI * 3.0 / 4.0, space, solid);
					break;
				case PSFillStyleFlag.Checkerboard:
					Add(pattern, 0.0, space, dash);
					Add(pattern, Math.PI / 2.0, space, dash);
					break;
				case PSFillStyleFlag.SquareDots:
					Add(pattern, 0.0, space, dot);
					break;
				default:
					return null;
			}
			return pattern;
		}

		static void Add(grPattern pattern, double angle, double space, double[] dashes)
		{
			pattern._patterns.AddItem(new grPatternLine(angle, 0.0, 0.0, -space * Math.Sin(angle), space * Math.Cos(angle), dashes));
		}
	}
}

/*
 * Drives interactive placement of a polyline arc that continues tangent to the previous segment.
 * The constructor works out the tangent direction at the current end vertex. Each cursor move then
 * finds the arc center where the chord's perpendicular bisector meets the normal to that tangent.
 * It sets the bulge so the arc turns the same way as the tangent demands.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Actions;

namespace MiviTro.Professional.CommandActions
{
	[Guid("B92A3917-5569-4171-B030-F9842FB2C4D5")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
	[ComVisible(true)]
	public class ActionPolyLineEndArcPtTangetial : ActionPolyLine
	{
		/// <summary>
		/// Tangent direction at the reference vertex, in radians.
		/// </summary>
		private double angle;
		/// <summary>
		/// Bulge of the previous segment; its sign helps pick the new arc's direction.
		/// </summary>
		private double bulge;

		public ActionPolyLineEndArcPtTangetial(Vertexes vertexes, vdLayout layout) : base(vertexes.Last<Vertex>().AsgPoint(), vertexes, layout)
		{
			Vertex item = vertexes[vertexes.Count - 1];
			Vertex v = vertexes[vertexes.Count - 2];
			gPoint centerPt = null;
			double radius = 0.0;
			double startAngle = 0.0;
			double endAngle = 0.0;
			this.bulge = v.Bulge;
			if (Globals.Bulge2Arc(v, item, out centerPt, out radius, out startAngle, out endAngle))
			{
				// For an arc, the tangent at its end is a quarter turn from the center-to-end
				// radius.
				this.angle = centerPt.GetAngle(item) + 1.5707963267948;
			}
			else
			{
				// For a straight segment the tangent is simply the segment's own direction.
				this.angle = v.GetAngle(item);
			}
		}

		public override MiviTro.Actions.ValuePointCoordinateSystem ValuePointCS
		{
			get
			{
				return MiviTro.Actions.ValuePointCoordinateSystem.Rotated;
			}
		}

		public override object Value
		{
			get
			{
				object obj = base.Value;
				if (obj is gPoint)
				{
					return new Vertex(obj as gPoint, this.pline.VertexList[this.pline.VertexList.Count - 2].Bulge);
				}
				return obj;
			}
		}

		public override bool HideRubberLine
		{
			get
			{
				return false;
			}
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			Vertex item = this.pline.VertexList[this.pline.VertexList.Count - 2];
			((gPoint)this.pline.VertexList.Last<Vertex>()).CopyFrom(newPosition);
			gPoint intPt = new gPoint();
			gPoint g = gPoint.MidPoint(base.ReferencePoint, newPosition);
			// Point on the line normal to the tangent through the reference point; the center must
			// lie on this line.
			gPoint normalPoint = base.ReferencePoint.Polar(this.angle + 1.5707963267948, 1.0);
			// Point on the chord's perpendicular bisector; the center must also lie on it.
			gPoint bisectorPoint = g.Polar(base.ReferencePoint.GetAngle(newPosition) + 1.5707963267948, 1.0);
			// When the intersection call returns 0, the bulge keeps its previous value.
			if (Globals.IntersectionLL2D(g, bisectorPoint, base.ReferencePoint, normalPoint, intPt) != 0)
			{
				double angle = Globals.FixAngle(base.ReferencePoint.GetAngle(newPosition) - this.angle);
				// Flag ends up true when the chord is at most pi from the tangent and the old
				// bulge is non-negative, or beyond pi and negative. Otherwise the angles are
				// swapped and the bulge is negated below.
				bool flag = this.bulge >= 0.0;
				if (angle <= 3.1415926535898)
				{
					flag = false;
					if (this.bulge >= 0.0)
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
					if (this.bulge >= 0.0)
					{
						flag = false;
					}
				}
				double startAngle = intPt.GetAngle(base.ReferencePoint);
				double endAngle = intPt.GetAngle(newPosition);
				if (!flag)
				{
					double temp = startAngle;
					startAngle = endAngle;
					endAngle = temp;
				}
				item.Bulge = Globals.Arc2Bulge(intPt, intPt.Distance2D(base.ReferencePoint), startAngle, endAngle);
				if (!flag)
				{
					item.Bulge *= -1.0;
				}
			}
		}
	}
}

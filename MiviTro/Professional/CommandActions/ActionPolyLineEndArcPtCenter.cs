/*
 * Drives interactive placement of a polyline's last arc segment around a fixed center. The
 * constructor fixes the radius and start angle from the reference point. Each cursor move then
 * projects the cursor onto that circle for the last vertex and stores the bulge for the arc on the
 * vertex before it. Value applies the same projection to a typed point.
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
	[Guid("044B7EC9-9824-4734-95A2-C4E1106D90DA")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
	[ComVisible(true)]
	public class ActionPolyLineEndArcPtCenter : ActionPolyLine
	{
		/// <summary>
		/// Own copy of the center, so later changes to the caller's point do not move the arc.
		/// </summary>
		private gPoint mCenter = new gPoint();
		/// <summary>
		/// Radius and start angle come from the reference point, which is the arc's start on the
		/// circle.
		/// </summary>
		private double mRadius;
		private double mStartAngle;

		public ActionPolyLineEndArcPtCenter(gPoint reference, gPoint center, Vertexes vertexes, vdLayout layout) : base(reference, vertexes, layout)
		{
			this.mCenter.CopyFrom(center);
			this.mRadius = center.Distance3D(reference);
			this.mStartAngle = center.GetAngle(reference);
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
					gPoint point = obj as gPoint;
					// Only the direction of the picked point is kept; its distance is replaced by
					// the fixed radius, so a point at any distance lands on the circle.
					double angle = this.mCenter.GetAngle(point);
					point = this.mCenter.Polar(angle, this.mRadius);
					return new Vertex(point, this.pline.VertexList[this.pline.VertexList.Count - 2].Bulge);
				}
				return obj;
			}
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			Vertex item = this.pline.VertexList[this.pline.VertexList.Count - 2];
			double endAngle = this.mCenter.GetAngle(newPosition);
			gPoint endPoint = this.mCenter.Polar(endAngle, this.mRadius);
			((gPoint)this.pline.VertexList.Last<Vertex>()).CopyFrom(endPoint);
			// Arc2Bulge turns the start and end angles into the bulge of the arc that ends at the
			// projected point.
			item.Bulge = Globals.Arc2Bulge(this.mCenter, this.mRadius, this.mStartAngle, endAngle);
		}
	}
}

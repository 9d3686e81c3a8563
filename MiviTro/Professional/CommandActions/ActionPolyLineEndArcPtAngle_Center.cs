/*
 * Drives interactive placement of a polyline's last arc segment when its included angle is fixed.
 * Each cursor move treats the cursor as the arc center: it keeps the reference point's distance
 * from the cursor as the radius and puts the last vertex on that circle, turned by the included
 * angle from the reference point's direction. It then stores the matching bulge on the vertex
 * before the last one. Value returns that last vertex to the command with the bulge.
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
	[Guid("5629A724-52BB-4ebe-AF1F-AE4ADD01789A")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
	[ComVisible(true)]
	public class ActionPolyLineEndArcPtAngle_Center : ActionPolyLine
	{
		/// <summary>
		/// Signed sweep of the arc in radians; it sets both the end point's rotation and the bulge.
		/// </summary>
		private double mIncludedAngle;

		public ActionPolyLineEndArcPtAngle_Center(gPoint reference, double inangle, Vertexes vertexes, vdLayout layout) : base(reference, vertexes, layout)
		{
			this.mIncludedAngle = inangle;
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
					// The bulge is read from the second-to-last vertex, so the list needs at least
					// two vertices.
					return new Vertex((gPoint)this.pline.VertexList[this.pline.VertexList.Count - 1], this.pline.VertexList[this.pline.VertexList.Count - 2].Bulge);
				}
				return obj;
			}
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			Vertex item = this.pline.VertexList[this.pline.VertexList.Count - 2];
			double distance3D = newPosition.Distance3D(base.ReferencePoint);
			double angle = Globals.GetAngle(newPosition, base.ReferencePoint);
			double newAngle = angle + this.mIncludedAngle;
			gPoint endPoint = newPosition.Polar(newAngle, distance3D);
			((gPoint)this.pline.VertexList.Last<Vertex>()).CopyFrom(endPoint);
			// Bulge is the tangent of a quarter of the sweep; a half circle (pi) gives tan(pi/4) =
			// 1.
			item.Bulge = Math.Tan(this.mIncludedAngle / 4.0);
		}
	}
}

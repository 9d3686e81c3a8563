using System;
using System.Linq;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.CommandActions
{
	/// <summary>Preview of an arc segment of a polyline of a given included angle and radius, its chord toward the cursor.</summary>
	[ComVisible(true)]
	public class ActionPolyLineEndArcPtAngle_Radius_Direction : ActionPolyLine
	{
		private double mIncludedAngle;
		private double mRadius;

		public ActionPolyLineEndArcPtAngle_Radius_Direction(gPoint reference, double inangle, double radius, Vertexes vertexes, vdLayout layout) : base(reference, vertexes, layout)
		{
			this.mIncludedAngle = inangle;
			this.mRadius = Math.Abs(radius);
		}

		public override object Value
		{
			get { return ArcEndValue(base.Value); }
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			Vertex item = this.pline.VertexList[this.pline.VertexList.Count - 2];
			// the chord of the arc is 2 r sin(angle / 2) long, along the direction to the cursor
			double chord = 2.0 * this.mRadius * Math.Abs(Math.Sin(this.mIncludedAngle / 2.0));
			gPoint end = ((gPoint)item).Polar(Globals.GetAngle(item, newPosition), chord);
			((gPoint)this.pline.VertexList.Last<Vertex>()).CopyFrom(end);
			item.Bulge = Math.Tan(this.mIncludedAngle / 4.0);
		}
	}
}

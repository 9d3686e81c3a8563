using System;
using System.Linq;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.CommandActions
{
	/// <summary>Preview of an arc segment of a polyline of a given radius (the minor arc, counterclockwise) ending at the cursor.</summary>
	[ComVisible(true)]
	public class ActionPolyLineEndArcPtRadius : ActionPolyLine
	{
		private double mRadius;

		public ActionPolyLineEndArcPtRadius(gPoint reference, double radius, Vertexes vertexes, vdLayout layout) : base(reference, vertexes, layout)
		{
			this.mRadius = Math.Abs(radius);
		}

		public override object Value
		{
			get { return ArcEndValue(base.Value); }
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			Vertex item = this.pline.VertexList[this.pline.VertexList.Count - 2];
			((gPoint)this.pline.VertexList.Last<Vertex>()).CopyFrom(newPosition);
			double chord = ((gPoint)item).Distance2D(newPosition);
			// half the chord over the radius is the sine of half the included angle
			double half = this.mRadius > 0.0 ? Math.Asin(Math.Min(1.0, chord / (2.0 * this.mRadius))) : 0.0;
			item.Bulge = Math.Tan(half / 2.0);
		}
	}
}

using System;
using System.Linq;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.CommandActions
{
	/// <summary>Preview of an arc segment of a polyline of a given included angle (radians, negative clockwise) ending at the cursor.</summary>
	[ComVisible(true)]
	public class ActionPolyLineEndArcPtAngle : ActionPolyLine
	{
		private double mIncludedAngle;

		public ActionPolyLineEndArcPtAngle(gPoint reference, double inangle, Vertexes vertexes, vdLayout layout) : base(reference, vertexes, layout)
		{
			this.mIncludedAngle = inangle;
		}

		public override object Value
		{
			get { return ArcEndValue(base.Value); }
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			((gPoint)this.pline.VertexList.Last<Vertex>()).CopyFrom(newPosition);
			this.pline.VertexList[this.pline.VertexList.Count - 2].Bulge = Math.Tan(this.mIncludedAngle / 4.0);
		}
	}
}

using System;
using System.Linq;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.CommandActions
{
	/// <summary>Preview of an arc segment of a polyline through its start, a second point and the cursor (its end).</summary>
	[ComVisible(true)]
	public class ActionPolyLineSecondArcPt : ActionPolyLine
	{
		private gPoint mSecond = new gPoint();

		public ActionPolyLineSecondArcPt(gPoint reference, gPoint second, Vertexes vertexes, vdLayout layout) : base(reference, vertexes, layout)
		{
			if (second != null) this.mSecond.CopyFrom(second);
		}

		public override object Value
		{
			get { return ArcEndValue(base.Value); }
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			Vertex item = this.pline.VertexList[this.pline.VertexList.Count - 2];
			((gPoint)this.pline.VertexList.Last<Vertex>()).CopyFrom(newPosition);
			gPoint a = item, m = this.mSecond, b = newPosition;
			// the inscribed angle at the second point is pi minus half the included angle; the
			// turn a -> m -> b gives its side
			double am = Globals.GetAngle(m, a), bm = Globals.GetAngle(m, b);
			double inscribed = Math.Abs(Globals.FixAngle(am - bm));
			if (inscribed > Math.PI) inscribed = 2.0 * Math.PI - inscribed;
			double cross = (m.x - a.x) * (b.y - m.y) - (m.y - a.y) * (b.x - m.x);
			double included = 2.0 * (Math.PI - inscribed) * (cross < 0.0 ? -1.0 : 1.0);
			item.Bulge = Math.Tan(included / 4.0);
		}
	}
}

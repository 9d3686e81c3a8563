/*
 * Two preview actions build a spline on an unregistered polyline. ActionSpLine appends the
 * reference point as a last vertex that follows the cursor. ActionSpLineGetTangent leaves the
 * vertices as they are and instead sets the start tangent, the end tangent or both from the
 * cursor, depending on a mode number given to its constructor.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using System.Runtime.InteropServices;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.CommandActions
{
	[Guid("DB04C713-BD6A-4768-BD48-259804A3D003")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
	[ComVisible(true)]
	public class ActionSpLine : ActionEntity
	{
		protected vdPolyline pline;

		public ActionSpLine(gPoint reference, Geometry.Vertexes vertexes, vdLayout layout, VdConstSplineFlag splineflag) : base(reference, layout)
		{
			this.pline = new vdPolyline();
			this.pline.SetUnRegisterDocument(layout.Document);
			this.pline.setDocumentDefaults();
			this.pline.VertexList = vertexes;
			// This extra vertex is the one each cursor move overwrites.
			this.pline.VertexList.Add(new gPoint(reference));
			this.pline.SPlineFlag = splineflag;
			// The count is taken after the vertex above is added, so control-point mode needs at
			// least three vertices including the cursor vertex; below that it falls back to a
			// standard spline.
			if (splineflag == VdConstSplineFlag.SFlagCONTROLPOINTS && vertexes.Count < 3)
			{
				this.pline.SPlineFlag = VdConstSplineFlag.SFlagSTANDARD;
			}
		}

		public override vdFigure Entity
		{
			get
			{
				return this.pline;
			}
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			((gPoint)this.pline.VertexList.Last<Vertex>()).CopyFrom(newPosition);
		}
	}

	[Guid("4C207D7E-D183-4347-967C-1300DAE5E66F")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
	[ComVisible(true)]
	public class ActionSpLineGetTangent : ActionEntity
	{
		/// <summary>
		/// Mode number from the constructor: 0 sets the start tangent, 1 keeps the given start
		/// tangent and sets the end tangent, and 2 sets one tangent for both ends. Any other value
		/// changes nothing.
		/// </summary>
		private int mBothTangentsSame = 2;
		protected vdPolyline pline;

		public ActionSpLineGetTangent(gPoint reference, Geometry.Vertexes vertexes, vdLayout layout, VdConstSplineFlag splineflag, int Tangents, Geometry.Vector StartTangent) : base(reference, layout)
		{
			this.mBothTangentsSame = Tangents;
			this.pline = new vdPolyline();
			this.pline.SetUnRegisterDocument(layout.Document);
			this.pline.setDocumentDefaults();
			this.pline.SPlineFlag = splineflag;
			this.pline.VertexList = vertexes;
			if (this.mBothTangentsSame == 1)
			{
				// In mode 1 the start tangent is fixed here, and only the end tangent follows the
				// cursor.
				this.pline.StartTangent = StartTangent;
			}
		}

		public override vdFigure Entity
		{
			get
			{
				return this.pline;
			}
		}

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			if (this.mBothTangentsSame == 0)
			{
				gPoint v = this.pline.VertexList[0].AsgPoint();
				// The start tangent is built from the cursor and the first vertex.
				MiviTro.Geometry.Vector vector = MiviTro.Geometry.Vector.CreateExtrusion(newPosition, v);
				this.pline.StartTangent = vector;
			}
			else if (this.mBothTangentsSame == 1)
			{
				gPoint lastPoint = this.pline.VertexList.Last<Vertex>().AsgPoint();
				// The end tangent is built from the last vertex toward the cursor.
				MiviTro.Geometry.Vector endTangent = MiviTro.Geometry.Vector.CreateExtrusion(lastPoint, newPosition);
				this.pline.EndTangent = endTangent;
			}
			else if (this.mBothTangentsSame == 2)
			{
				gPoint endPoint = this.pline.VertexList.Last<Vertex>().AsgPoint();
				MiviTro.Geometry.Vector tangent = MiviTro.Geometry.Vector.CreateExtrusion(newPosition, endPoint);
				this.pline.StartTangent = tangent;
				// The same vector object is given to both ends, so both tangents match.
				this.pline.EndTangent = tangent;
			}
		}
	}
}

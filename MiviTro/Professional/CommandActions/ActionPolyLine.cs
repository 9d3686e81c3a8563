using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.CommandActions
{
	/// <summary>
	/// Preview action for the next vertex of a polyline: the vertexes given so far and a last
	/// vertex that follows the cursor.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
	[Guid("7A3D51C2-8E64-4B19-9F0A-2C6B8D4E1F57")]
	public class ActionPolyLine : ActionEntity
	{
		/// <summary>The previewed polyline: the given vertexes, then the one under the cursor.</summary>
		protected vdPolyline pline;

		public ActionPolyLine(gPoint reference, Vertexes vertexes, vdLayout layout)
			: base(reference, layout)
		{
			pline = new vdPolyline();
			pline.SetUnRegisterDocument(layout.Document);
			pline.setDocumentDefaults();
			if (vertexes != null)
				foreach (Vertex v in vertexes) pline.VertexList.Add(new Vertex(v));
			// the segment to the cursor is straight (the arc actions bulge it as they follow the cursor)
			if (pline.VertexList.Count > 0) pline.VertexList[pline.VertexList.Count - 1].Bulge = 0.0;
			pline.VertexList.Add(new Vertex(reference != null ? reference : new gPoint()));
		}

		public override vdFigure Entity { get { return pline; } }

		public override bool HideRubberLine { get { return true; } }

		protected override void OnMyPositionChanged(gPoint newPosition)
		{
			pline.VertexList[pline.VertexList.Count - 1].CopyFrom(newPosition);
		}

		/// <summary>
		/// A number at the prompt of a number alone (the arc's included angle) is an angle in the document's units.
		/// </summary>
		public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
		{
			if (ValueTypeProp == valueType.useDouble && IsStarted && value.Trim() != "" && AcceptedKeyword(value) == null)
			{
				// the included angle of an arc, in the document's angle units
				mUserValue = aunits.AngleFromString(value);
				mIsParsed = true;
				FinishAction(this);
				return true;
			}
			return base.Parse(value, user2world, lunits, aunits);
		}

		/// <summary>
		/// A picked point as the last vertex with the bulge of the arc segment that ends there (kept on the vertex
		/// before it); other values as they are.
		/// </summary>
		protected object ArcEndValue(object value)
		{
			if (value is gPoint)
				return new Vertex((gPoint)pline.VertexList[pline.VertexList.Count - 1], pline.VertexList[pline.VertexList.Count - 2].Bulge);
			return value;
		}
	}
}

/*
 * Builds a leader figure interactively from a caller's vertex list. The constructor appends one
 * vertex at the cursor, and each position change overwrites that last vertex, so only the final
 * segment follows the pointer.
 */
using MiviTro.Actions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.Actions;
using MiviTro.Geometry;


namespace MiviTro.Professional.vdFigures
{
    internal class ActionLeader:ActionEntity
    {
        private vdLeader lead;

        /// <summary>
        /// The base gets the last supplied vertex before the cursor point is added, and the
        /// caller's own list gains that extra vertex.
        /// </summary>
        public ActionLeader(vdLeader.DimLeaderType type, MiviTro.Geometry.Vertexes vertexlist, MiviTro.Professional.vdPrimaries.vdLayout layout):
            base(vertexlist[vertexlist.Count - 1], layout)
        {
            lead = new vdLeader();
            lead.SetUnRegisterDocument(layout.Document);
            lead.setDocumentDefaults();
            lead.LeaderType = type;
            vertexlist.Add(new gPoint(layout.CurrentCursorPosInWCS()));
            lead.VertexList = vertexlist;
        }

        public override bool HideRubberLine
        {
            get
            {
                return true;
            }
        }

        public override vdFigure Entity
        {
            get
            {
                return lead;
            }
        }

        public override bool needUpdate
        {
            get
            {
                return true;
            }
        }

        protected override void OnMyPositionChanged(MiviTro.Geometry.gPoint newPosition)
        {

            Vertex newVert = new Vertex(newPosition);
            // Overwrites instead of appending, so three input vertices stay four throughout.
            lead.VertexList[lead.VertexList.Count - 1] = newVert;

        }

    }
}

using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.CommandActions
{
    /// <summary>
    /// Rubber-band action that previews a 3D face while one of its four corners follows the mouse.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
    [System.Runtime.InteropServices.Guid("0068E6BA-409C-447c-84A9-97E5F072D8D8")]
    public class Action3dFace : ActionEntity
    {

        private vd3DFace face;
        private int index;
        private bool RubberLine;

        public Action3dFace(gPoint p1, gPoint p2, gPoint p3, gPoint p4, int indexToChange, vdLayout layout) :
            base(null, layout)
        {
            // The reference point is the last corner supplied, tried from p4 back to p1, so the
            // rubber line starts from the most recent corner.
            gPoint startPnt = p4;
            if (startPnt == null)
                startPnt = p3;
            if (startPnt == null)
                startPnt = p2;
            if (startPnt == null)
                startPnt = p1;
            // The corners are user coordinates, so the reference point is converted to world space
            // through User2WorldMatrix.
            if (startPnt != null)
                ReferencePoint = layout.Document.User2WorldMatrix.Transform(startPnt);

            // With only p1 known, HideRubberLine reports false; once p2 exists it reports true.
            if (p2 == null)
                RubberLine = false;
            else
                RubberLine = true;
            face = new vd3DFace();
            face.SetUnRegisterDocument(layout.Document);
            face.setDocumentDefaults();
            index = indexToChange;
            // The face always gets exactly four vertices. Missing corners repeat p1, so a face
            // built from one point collapses to that point until the mouse moves.
            face.VertexList = new gPoints();
            face.VertexList.Add(p1);
            if (p2 == null)
                face.VertexList.Add(p1);
            else
                face.VertexList.Add(p2);
            if (p3 == null)
                face.VertexList.Add(p1);
            else
                face.VertexList.Add(p3);
            if (p4 == null)
                face.VertexList.Add(p1);
            else
                face.VertexList.Add(p4);
        }

        /// <summary>
        /// Gets the value indicating if the rubber line will be visible. If true you handle the drawing of the rubber line by 
        /// overriding the method RubberLineDraw.
        /// </summary>
        override public bool HideRubberLine
        {
            get
            {
                return RubberLine;
            }
        }
        /// <summary>
        /// Gets the entity that is drawn over the action. The action provides a standard drawing method.
        /// </summary>
        override public vdFigure Entity
        {
            get
            {
                return face;
            }
        }
        /// <summary>
        /// This method is fired each time the mouse moves giving you the chance to update the Entity.
        /// </summary>
        /// <param name="newPosition">The new mouse location.</param>
        override protected void OnMyPositionChanged(gPoint newPosition)
        {
            // indexToChange is 1-based, so it must be 1 to 4. A value of 0 or above 4 puts the
            // write outside the four-vertex list.
            face.VertexList[index - 1] = newPosition;
        }
        /// <summary>
        /// Gets the value indicating that the action needs refresh because it has changed it's Entity's, RubberLine's, OsnapPoints' position.
        /// </summary>
        override public bool needUpdate
        {
            get
            {
                return true;
            }
        }
    }

}

using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
namespace MiviTro.Professional.CommandActions
{
    /// <summary>
    /// Previews an arc with a fixed center and start angle while the mouse sets the end angle.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
    [System.Runtime.InteropServices.Guid("E48577A6-F392-455e-92F5-053B04234C41")]
    public class ActionArc : ActionEntity
    {
        protected vdArc arc;

        public ActionArc(gPoint center, double rad, double sa, vdLayout layout)
            : base(center, layout)
        {

            // The action also accepts a typed number as its value.
            ValueTypeProp |= BaseAction.valueType._DOUBLE;
            arc = new vdArc();
            arc.SetUnRegisterDocument(layout.Document);
            arc.setDocumentDefaults();

            arc.Center = center;
            arc.Radius = rad;
            arc.StartAngle = sa;
            // The arc starts with zero sweep until the first mouse move.
            arc.EndAngle = sa;
        }



        /// <summary>
        /// Gets or Sets the starting reference point of rubber band lines, this is a User 
        /// point that must be transform by document's User2World matrix in order to use it.
        /// </summary>
        override public gPoint ReferencePoint
        {
            get
            {
                return base.ReferencePoint;
            }
            set
            {
                base.ReferencePoint = value;
                // ReferencePoint is in world space, while arc.Center is in user space, so the
                // center is converted back through World2UserMatrix.
                if (ReferencePoint != null && Entity != null && Layout != null)
                    arc.Center = Layout.Document.World2UserMatrix.Transform(ReferencePoint);
            }
        }

        /// <summary>
        /// Gets the value indicating if the rubber line will be visible. If true you handle the drawing of the rubber line by 
        /// overriding the method RubberLineDraw.
        /// </summary>
        override public bool HideRubberLine
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Gets the entity that is drawn over the action. The action provides a standard drawing method.
        /// </summary>
        override public vdFigure Entity
        {
            get
            {
                return arc;
            }
        }
        /// <summary>
        /// This method is fired each time the mouse moves giving you the chance to update the Entity.
        /// </summary>
        /// <param name="newPosition">The new mouse location.</param>
        override protected void OnMyPositionChanged(gPoint newPosition)
        {
            // The angle is measured from the arc center to the cursor.
            arc.EndAngle = Globals.GetAngle(arc.Center, newPosition);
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

/*
 * Builds an ellipse whose centre and major axis are fixed at construction from the centre and one
 * axis end point. The minor length follows the action's position. The ellipse starts with a minor
 * length of zero, and Entity returns it.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.CommandActions
{
	[ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IBaseAction))]
    [Guid("56579C51-895E-4aac-A7C6-7A8020C9EC70")]
	public class ActionEllipse  : ActionEntity
    {
        #region Private Variables
        private vdEllipse ellipse;
        #endregion

        #region Constructors
        public ActionEllipse(gPoint center, gPoint axis1pos, MiviTro.Professional.vdPrimaries.vdLayout layout)
			: base(center, layout)
        {
			ValueTypeProp |= valueType.DISTANCE;
			ellipse = new vdEllipse();
            ellipse.SetUnRegisterDocument(layout.Document);
            ellipse.setDocumentDefaults();
			ellipse.Center = center;
			// With the centre at (0,0,0) and the axis point at (10,0,0), the major length is 10.
			// The major angle comes from Globals.GetAngle on the same two points.
			ellipse.MajorLength=gPoint.Distance3D(center, axis1pos);
			ellipse.MajorAngle=Globals.GetAngle(center, axis1pos);
			ellipse.MinorLength = 0;
        }
        #endregion

        #region Overrides
        public override bool HideRubberLine
        {
            get { return false; }
        }
        public override MiviTro.Professional.vdPrimaries.vdFigure Entity
        {
            get
            {
                return ellipse;
            }
        }
        protected override void OnMyPositionChanged(MiviTro.Geometry.gPoint newPosition)
        {
			// Only the minor length changes. It is the 3D distance from the centre whatever the
			// direction, so a position at (0,4,0) with that centre gives 4.
			ellipse.MinorLength = gPoint.Distance3D(ellipse.Center, newPosition);
        }
        public override bool needUpdate
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
}

/*
 * Builds a circle from the two ends of a diameter. The first end is fixed at the reference point,
 * and each new position becomes the opposite end, so OnMyPositionChanged moves the centre and sets
 * the radius together. The circle starts at the reference point with a zero radius.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using System.Runtime.InteropServices;
using MiviTro.Actions;

namespace MiviTro.Professional.CommandActions
{
	[ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IBaseAction))]
    [Guid("9342D51A-C7E3-41a3-BBE1-AE1349EB4F87")]
	public class ActionCircle2p  : ActionEntity
    {
        #region Private Variables
        private vdCircle circle;
		/// <summary>
		/// The fixed first end of the diameter. It never changes after construction, while the
		/// circle centre moves.
		/// </summary>
		private gPoint p1;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance.
		/// 
        /// </summary>
		public ActionCircle2p(gPoint reference, MiviTro.Professional.vdPrimaries.vdLayout layout)
			: base(reference, layout)
        {
			circle = new vdCircle();
            circle.SetUnRegisterDocument(layout.Document);
            circle.setDocumentDefaults();
			p1 = reference;
			circle.Center = reference;
			circle.Radius = 0;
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
                return circle;
            }
        }

        public override object Value 
        {
            get
            {
                object o = base.Value;
                // This class's constructor never sets the Angle flag, so the radius is returned
                // only if ValueTypeProp already carries that flag.
                if (!IsParsed && o != null && ((ValueTypeProp & BaseAction.valueType.Angle) == BaseAction.valueType.Angle))
                    return circle.Radius;
                return o;
            }
        }

        protected override void OnMyPositionChanged(gPoint newPosition)
        {
			// With p1 at (0,0) and the position at (6,8), the centre becomes (3,4) and the radius
			// 10/2 = 5. The circle therefore passes through both points.
			gPoint pm=gPoint.MidPoint(p1, newPosition);
			circle.Center = pm;
			circle.Radius= gPoint.Distance2D(p1, newPosition) / 2; 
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

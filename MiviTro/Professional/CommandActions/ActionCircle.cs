/*
 * Builds a circle whose centre stays at the reference point and whose radius follows the action's
 * position. Each constructor creates the vdCircle with document defaults and a zero radius.
 * OnMyPositionChanged then sets the radius from the 2D distance to the new position, halved in
 * diameter mode, and Entity returns that same circle. The Value getter can replace the base value
 * with the current radius.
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
    [Guid("C6F33A4F-839B-403b-B579-96F79BFBE520")]
	public class ActionCircle  : ActionEntity
    {
        #region Private Variables
        /// <summary>
        /// The figure that is built and returned through Entity; after construction only its Radius
        /// changes.
        /// </summary>
        private vdCircle circle;
		private bool mSetDiameter=false;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance with the given value type.
		/// </summary>
		public ActionCircle(gPoint reference, MiviTro.Professional.vdPrimaries.vdLayout layout, valueType valueType)
			: base(reference, layout)
        {
			// The flags are assigned rather than ORed, so the caller's value replaces any flags
			// already held. The Angle flag that Value checks is present only if the caller passed
			// it.
			ValueTypeProp = valueType;
			circle = new vdCircle();
            circle.SetUnRegisterDocument(layout.Document);
            circle.setDocumentDefaults();

            circle.Center = reference;
            circle.Radius = 0;
        }

        /// <summary>
        /// Creates a new instance.
		/// </summary>
        public ActionCircle(gPoint reference, MiviTro.Professional.vdPrimaries.vdLayout layout)
			: base(reference, layout)
		{
			// The other two constructors OR in the Angle flag, which makes Value return the radius
			// while the input is still unparsed.
			ValueTypeProp |= valueType.Angle;
			circle = new vdCircle();
            circle.SetUnRegisterDocument(layout.Document);
            circle.setDocumentDefaults();

            circle.Center = reference;
            circle.Radius = 0;
		}

        /// <summary>
        /// Creates a new instance. If setDiameter=true then radius is calculated as the distance frmom the 
        /// center of the center of the circle and the defined position divided by 2;
        /// </summary>
        public ActionCircle(gPoint reference, MiviTro.Professional.vdPrimaries.vdLayout layout, bool setDiameter)
            : base(reference, layout)
        {
            ValueTypeProp |= valueType.Angle;
            circle = new vdCircle();
            circle.SetUnRegisterDocument(layout.Document);
            circle.setDocumentDefaults();

            circle.Center = reference;
            circle.Radius = 0;
			mSetDiameter=setDiameter;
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
                // The radius is returned only when all three conditions hold: no parsed input, a
                // non-null base value and the Angle flag set. Otherwise the base value is returned
                // unchanged.
                if (!IsParsed && o != null && ((ValueTypeProp & BaseAction.valueType.Angle) == BaseAction.valueType.Angle))
                    return circle.Radius;
                return o;
            }
        }

        protected override void OnMyPositionChanged(gPoint newPosition)
        {
			// Distance2D ignores z. With the centre at (0,0) and the position at (4,3), the
			// distance is 5, so the radius is 2.5 in diameter mode and 5 otherwise.
			if (mSetDiameter)
				circle.Radius = newPosition.Distance2D(circle.Center) / 2;
			else
				circle.Radius = newPosition.Distance2D(circle.Center);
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

/*
 * Builds a helix from a base centre, base radius, start angle and turn count, and lets the
 * action's position set one more dimension. The first constructor leaves mSetHeight false, so the
 * position drives TopRadius. The second constructor also sets TopRadius itself and, when SetHeight
 * is true, lets the position drive Height instead.
 */
using System;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.CommandActions
{
	[ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IBaseAction))]
    [Guid("C4FB57E4-82A3-4ae9-B219-18A452D4B389")]
	public class ActionHelix : ActionEntity
    {
        #region Private Variables
        private vdHelix helix;
		/// <summary>
		/// Chooses which helix property OnMyPositionChanged writes: Height when true, TopRadius
		/// when false.
		/// </summary>
		private bool mSetHeight=false;
        #endregion

        #region Constructors
        public ActionHelix(gPoint BaseCenter, double BaseRadius, MiviTro.Professional.vdPrimaries.vdLayout layout, double SAngle,double Turns)
			: base(BaseCenter, layout)
        {
			ValueTypeProp |= valueType.Angle;
			helix = new vdHelix();
            helix.SetUnRegisterDocument(layout.Document);
            helix.setDocumentDefaults();
			
			helix.BaseCenter = BaseCenter;
			helix.BaseRadius=BaseRadius;
			helix.StartAngle=SAngle;
			helix.Turns= Turns;
        }
		public ActionHelix(gPoint BaseCenter, double BaseRadius, MiviTro.Professional.vdPrimaries.vdLayout layout, double SAngle,double Turns, double TopRadius, bool SetHeight)
			: base(BaseCenter, layout)
		{
			ValueTypeProp |= valueType.Angle;
			helix = new vdHelix();
            helix.SetUnRegisterDocument(layout.Document);
            helix.setDocumentDefaults();
			
			helix.BaseCenter = BaseCenter;
			helix.BaseRadius=BaseRadius;
			helix.StartAngle=SAngle;
			helix.Turns= Turns;
			// In height mode this TopRadius stays as given. Otherwise the first position change
			// overwrites it.
			helix.TopRadius= TopRadius;

			mSetHeight = SetHeight;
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
                return helix;
            }
        }
        protected override void OnMyPositionChanged(gPoint newPosition)
        {
			if (mSetHeight)
				helix.Height = newPosition.Distance3D(helix.BaseCenter);
			else
				helix.TopRadius = newPosition.Distance3D(helix.BaseCenter);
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

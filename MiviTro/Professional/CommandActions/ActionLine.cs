/*
 * Builds a line from the reference point to the action's position. Both ends start at the
 * reference point, and OnMyPositionChanged moves only the end point. Setting a new reference point
 * moves the start point, after converting it from world to user coordinates.
 */
using System;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using System.Runtime.InteropServices;
using MiviTro.Actions;


namespace MiviTro.Professional.CommandActions
{
	[ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IBaseAction))]
    [Guid("CE5F9DD5-21BA-4fce-BA97-0A4A56722EC1")]
	public class ActionLine  : ActionEntity
    {
        #region Private Variables
        private vdLine line;
        #endregion

        #region Constructors
        public ActionLine(gPoint reference, vdLayout layout)
			: base(reference, layout)
        {
            line = new vdLine();
            line.SetUnRegisterDocument(layout.Document);
            line.setDocumentDefaults();
			line.StartPoint = reference;
			line.EndPoint = reference;
        }
        #endregion

		#region Overrides
        public override MiviTro.Geometry.gPoint ReferencePoint
        {
            get
            {
                return base.ReferencePoint;
            }
            set
            {
                // The base setter runs first, so ReferencePoint reads back the new value. The null
                // checks skip the update while the line or the layout is missing, as in any call
                // made before the constructor body has created the line.
                base.ReferencePoint = value;
                if (ReferencePoint != null && Entity != null && Layout != null)
                {
                    line.StartPoint = Layout.Document.World2UserMatrix.Transform(ReferencePoint);
                }
            }
        }

		public override bool HideRubberLine
		{
			get{return true;}
		}
		public override vdFigure Entity
		{
			get
			{
				return line;
			}
		}
		protected override void OnMyPositionChanged(MiviTro.Geometry.gPoint newPosition)
		{
            // The end point is stored as given, without the world-to-user transform that the
            // ReferencePoint setter applies to the start point.
            line.EndPoint = newPosition;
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

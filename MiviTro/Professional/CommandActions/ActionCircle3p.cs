/*
 * Builds the circle through three points: two fixed references and the action's current position.
 * On each position change it finds the normal of the plane through the three points and builds a
 * coordinate system from it. It computes the circumcentre of the points mapped into that system,
 * maps the centre back with the inverse matrix, and sets the radius from it. Entity returns that
 * circle.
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
    [Guid("BD9CDAF3-8E43-495b-B38E-73A80CA710AD")]
	public class ActionCircle3p  : ActionEntity
    {
        #region Private Variables
        private vdCircle circle;
		/// <summary>
		/// The two fixed points. Until the first position change, the circle sits at reference1
		/// with a zero radius.
		/// </summary>
		private gPoint p1;
		private gPoint p2;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance.
		/// 
        /// </summary>
		public ActionCircle3p(gPoint reference1, gPoint reference2, MiviTro.Professional.vdPrimaries.vdLayout layout)
			: base(reference1, layout)
        {
			circle = new vdCircle();
            circle.SetUnRegisterDocument(layout.Document);
            circle.setDocumentDefaults();

			p1 = reference1;
			p2 = reference2;

            circle.Center = reference1;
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
                if (!IsParsed && o != null && ((ValueTypeProp & BaseAction.valueType.Angle) == BaseAction.valueType.Angle))
                    return circle.Radius;
                return o;
            }
        }

        protected override void OnMyPositionChanged(gPoint newPosition)
        {
			Vector normal;
			// When CalculateNormal3P reports failure, a default-constructed vector is used in its
			// place.
			if (!Vector.CalculateNormal3P(p1, p2, newPosition, out normal))
				normal = new Vector();
			double value= Globals.GetAreaFrom3Pts(p1, p2, newPosition);
			// The normal is negated when the area value is positive, so the extrusion direction
			// follows the sign of that area.
			if (value > 0)
				normal*=-1;
			Matrix ecs= new Matrix();
			ecs.ApplyWCS2ECS(normal);
			circle.ExtrusionVector = normal;
			// The circumcentre is computed on the three points transformed into the plane's
			// system, and the result is returned through the inverse matrix. ExtrusionVector has
			// already been set from the same normal.
			circle.Center = ecs.GetInvertion().Transform(Globals.getCircleCenFrom3Pts(ecs.Transform(p1), ecs.Transform(p2), ecs.Transform(newPosition)));
			// The radius is the 3D distance from the new centre to the first fixed point.
			circle.Radius = gPoint.Distance3D(circle.Center, p1);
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

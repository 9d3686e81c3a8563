/*
 * Previews an arc in 3D through two fixed points and the cursor. On each move it finds the plane
 * of the three points, maps them into that plane's coordinates, fits the arc there and maps the
 * centre back to world. With ArcPointType.Mid the cursor is the middle point and reference2 the
 * end; with End, reference2 is the middle point and the cursor is the end.
 */
using System;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Actions;
using MiviTro.Professional.CommandActions;


namespace MiviTro.Professional.CommandActions
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
    [System.Runtime.InteropServices.Guid("3D9E6768-CF08-4190-92C2-6C3250EA8A7B")]
    public class ActionArc3P : ActionEntity
    {
        private vdArc arc;
        private gPoint p1;
        private gPoint p2;

        [System.Runtime.InteropServices.ComVisible(true)]
        public enum ArcPointType
        {
            Mid,
            End,
        }
        /// <summary>
        /// Defaults to Mid, the first enum value, when the three-argument constructor is used.
        /// </summary>
        private ArcPointType mpointType;
        public ActionArc3P(gPoint reference1, gPoint reference2, vdLayout layout, ArcPointType arcPoint)
            : this( reference1,  reference2,layout)
        {
            mpointType= arcPoint;
        }
        public ActionArc3P(gPoint reference1, gPoint reference2, vdLayout layout)
            : base(reference1, layout)
        {
            // The arc starts with zero radius and zero angles until the first cursor move fits
            // one.
            arc = new vdArc();
            arc.SetUnRegisterDocument(layout.Document);
            arc.setDocumentDefaults();
            arc.Center = new gPoint();
            arc.Radius = 0.0;
            arc.StartAngle = 0.0;
            arc.EndAngle = 0.0;
            p1 = reference1;
            p2 = reference2;
        }

        override public bool HideRubberLine
        {
            get
            {
                return false;
            }
        }
        override public vdFigure Entity
        {
            get
            {
                return arc;
            }
        }
        override protected void OnMyPositionChanged(gPoint newPosition)
        {
            Vector normal;
            // When the three points give no normal, a default-constructed Vector is used instead.
            if (!Vector.CalculateNormal3P(p1, p2, newPosition, out normal))
                normal = new Vector();
            double area = Globals.GetAreaFrom3Pts(p1, p2, newPosition);
            // The normal is reversed when GetAreaFrom3Pts returns a positive value, so the
            // extrusion direction depends on the winding of the three points.
            if (area > 0)
                normal *= -1;
            Matrix m = new Matrix();
            m.ApplyWCS2ECS(normal);
            arc.ExtrusionVector = normal;
            bool retVal = false;
            gPoint ap = null;
            double rad = 0;
            double st = 0;
            double et = 0;
            switch (mpointType)
            {
                case ArcPointType.Mid:
                    retVal = Globals.ArcFrom3Points(m.Transform(p1), m.Transform(newPosition), m.Transform(p2), out ap, out rad, out st, out et);
                    break;
                case ArcPointType.End:
                    retVal =  Globals.ArcFrom3Points(m.Transform(p1), m.Transform(p2), m.Transform(newPosition), out ap, out rad, out st, out et);
                    break;
            }

            // If no arc fits the points, the previous center, radius and angles stay, although the
            // extrusion vector has already been replaced.
            if (!retVal)
                return;
            arc.Center = m.GetInvertion().Transform(ap);
            arc.Radius = rad;
            arc.StartAngle = st;
            arc.EndAngle = et;
        }
        public override bool needUpdate
        {
            get
            {
                return true;
            }
        }
    }
}

/*
 * Variant of ActionArc in which the cursor moves the start angle instead of the end angle, and
 * whose reported value is mirrored as 2π minus the base value.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Actions;
using MiviTro.Professional.CommandActions;

namespace MiviTro.Professional.CommandActions
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(MiviTro.Actions.IBaseAction))]
    [System.Runtime.InteropServices.Guid("39D09C0F-0EDF-4ee9-B75C-BCA8264BDF3F")]
    public class ActionArcClockWise : ActionArc
    {
        public ActionArcClockWise(gPoint center, double rad, double sa, vdLayout layout) :
            base(center, rad, sa, layout) { }
        protected override void OnMyPositionChanged(gPoint newPosition)
        {
            arc.StartAngle = Globals.FixAngle(Globals.GetAngle(arc.Center, newPosition));
        }
        /// <summary>
        /// Example: a base value of π/2 is returned as 3π/2, and a base value of 0 as 2π.
        /// </summary>
        public override object Value
        {
            get
            {
                double ang = (double)base.Value;
                ang = Globals.TwoPI - ang;
                return ang;
            }
        }
    }
}

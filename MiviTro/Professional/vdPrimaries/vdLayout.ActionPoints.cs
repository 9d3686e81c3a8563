using MiviTro.Actions;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdPrimaries
{
    public partial class vdLayout
    {
        /// <summary>The cursor of an action on the grid snap, and its ortho or polar tracking point.</summary>
        partial void FixActionPoint(BaseAction action, ref gPoint cursor, ref gPoint ortho)
        {
            // a cursor in the box of a shown grip is locked on the grip (the document's GripSnap)
            System.Drawing.Point gdi = System.Drawing.Point.Empty;
            if (StartUpManager != null && StartUpManager.FixGripPos(ref gdi, ref cursor, ref ortho, true)) return;
            cursor = GetMouseGridPos(cursor);
            ortho = new gPoint(cursor);
            if (action == null || action.ReferencePoint == null) return;
            bool isFixed;
            // ortho and polar tracking work in the user coordinate system
            gPoint ucs = World2UserMatrix.Transform(cursor), reference = World2UserMatrix.Transform(action.ReferencePoint);
            gPoint p = GetMouseOrthoPoint(action, ucs, reference, out isFixed);
            action.IsOrthoPointFixed = isFixed;
            if (!isFixed)
            {
                bool tracked;
                gPoint q = FixPolarTrackPoint(action, ucs, reference, out tracked);
                action.IsPolarTrackOn = tracked;
                if (tracked && q != null) p = q;
            }
            if (p != null) ortho = User2WorldMatrix.Transform(p);
        }
    }
}

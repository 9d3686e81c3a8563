/*
 * Rounds the corner between two curves with a fillet arc and puts the result in place of the
 * picked curves. The radius is the Radius argument when it is a double; otherwise it is the
 * document's FilletRadius, which may be asked for and stored first. Curves not passed in are
 * picked, and the second pick uses ActionFillet's one-click preview. Pick points are turned from
 * user to world coordinates before ActionFillet.Fillet uses them. The originals are deleted and
 * the results added inside one undo group, and then the layout is redrawn.
 */
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction
    {
        /// <summary>
        /// Rounds the corner between two curves with an arc of Radius (asked when null, the
        /// document's FilletRadius offered and kept): the curves are picked when null, the second
        /// one with the fillet shown as the cursor moves. The filleted curves replace the picked ones.
        /// </summary>
        public bool CmdFilletRadius(object EntityObject1, object EntityObject2, object Radius)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdFilletRadius")) return false;
            // The radius is asked for only when IsObjectUser accepts Radius, and the stored value
            // serves later calls.
            if (IsObjectUser(Radius))
            {
                Prompt("Fillet radius:(" + Document.FilletRadius.ToString() + ")");
                // The current FilletRadius becomes the default of the first action getUserDist
                // runs, so accepting without input returns it.
                Document.ActionUtility.SetAcceptedStringValues(new string[] { }, Document.FilletRadius);
                object value = Document.ActionUtility.getUserDist(null);
                Prompt(null);
                // Anything but a double, such as the null that a cancel or Enter alone gives, ends
                // the command with an error.
                if (!(value is double))
                {
                    Document.RaiseActionError("CmdFilletRadius");
                    return false;
                }
                Document.FilletRadius = (double)value;
            }
            // A double Radius such as 2.5 is used as is; any other value falls back to
            // FilletRadius.
            double radius = Radius is double ? (double)Radius : Document.FilletRadius;
            vdFigure fig;
            gPoint pt;
            vdCurve curve1 = EntityObject1 as vdCurve;
            gPoint pt1 = null;
            if (curve1 == null)
            {
                Prompt("Select first curve:");
                Document.ActionUtility.getUserEntity(out fig, out pt);
                Prompt(null);
                curve1 = fig as vdCurve;
                if (pt != null) pt1 = Document.User2WorldMatrix.Transform(pt);
            }
            vdCurve curve2 = EntityObject2 as vdCurve;
            gPoint pt2 = null;
            if (curve1 != null && curve2 == null)
            {
                Prompt("Select second curve:");
                StatusCode code = MiviTro.Professional.ActionUtility.ActionFillet.getUserEntityOneClick(true, radius, pt1, curve1, Document.ActiveLayOut, out fig, out pt2);
                Prompt(null);
                curve2 = code == StatusCode.Success ? fig as vdCurve : null;
                if (pt2 != null) pt2 = Document.User2WorldMatrix.Transform(pt2);
            }
            if (curve1 == null || curve2 == null)
            {
                Document.RaiseActionError("CmdFilletRadius");
                return false;
            }
            // Without pick points, as when both curves are passed in, pt1 is curve1's point
            // nearest to curve2's point closest to the origin, and pt2 is curve2's point nearest
            // pt1.
            if (pt1 == null) pt1 = curve1.getClosestPointTo(curve2.getClosestPointTo(new gPoint()));
            if (pt2 == null) pt2 = curve2.getClosestPointTo(pt1);
            vdEntities result = MiviTro.Professional.ActionUtility.ActionFillet.Fillet(Document, curve1, pt1, curve2, pt2, radius);
            // An empty result leaves both curves untouched.
            if (result.Count == 0)
            {
                Document.RaiseActionError("CmdFilletRadius");
                return false;
            }
            // The true and false calls bracket the deletions and additions, so they are stored as
            // one undo group.
            Document.UndoHistory.StoreUndoGroup(true);
            curve1.Deleted = true;
            curve2.Deleted = true;
            foreach (vdFigure f in result)
            {
                Document.ActionLayout.Entities.AddItem(f);
                Document.ActionDrawFigure(f);
            }
            Document.UndoHistory.StoreUndoGroup(false);
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdFilletRadius");
            return true;
        }
    }
}

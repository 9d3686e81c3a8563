/*
 * Interactive drawing commands run against the attached Document: cancelling actions, dragging a
 * selection out of the control, aiming the view, setting or resetting the user coordinate system,
 * and measuring area and length. LookAt, UCS and CmdArea share one pattern. A true return from
 * RaiseActionStart stops them before any prompt, missing inputs are picked through ActionUtility
 * between Prompt calls, and failure raises ActionError while success raises ActionEnd. Points
 * passed in or picked are user coordinates and go through User2WorldMatrix before they touch view
 * or UCS matrices.
 */
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction
    {
        /// <summary>Cancels the actions running on the active layout (the startup action stays).</summary>
        public void Cancel()
        {
            // Does nothing when no document or active layout is attached.
            if (Document != null && Document.ActiveLayOut != null) Document.ActiveLayOut.ActionRemoveAll(false, true);
        }

        /// <summary>
        /// Starts dragging the figures of SelSet (a vdSelection) out of the control: their image
        /// and their copies, BasePoint (user coordinates, the lower left of the set when null) at
        /// the origin. Returns the effect the drop had.
        /// </summary>
        public int DoDragDrop(object SelSet, vdSelection.DragDropEffects DropEffect, object BasePoint, int ImageWidth, int ImageHeight, int Flag)
        {
            vdSelection sel = SelSet as vdSelection;
            // In these cases 0 is returned and no drag is started.
            if (Document == null || sel == null || sel.Count == 0 || Document.ActionControl == null) return 0;
            gPoint basePoint = BasePoint as gPoint;
            // A given base point is mapped from user to world coordinates, while the bounding box
            // minimum is used as returned, with no transform.
            basePoint = basePoint != null ? Document.User2WorldMatrix.Transform(basePoint) : sel.GetBoundingBox().Min;
            DataObject data = sel.ToDataObject(Document.World2UserMatrix, basePoint, new Size(ImageWidth, ImageHeight), null);
            // Both effect values cross between the vdSelection and WinForms enums by their numeric
            // value.
            return (int)Document.ActionControl.DoDragDrop(data, (DragDropEffects)DropEffect);
        }

        /// <summary>Looks from cameraPosition at targetPosition (user coordinates; picked when null).</summary>
        public bool LookAt(object cameraPosition, object targetPosition)
        {
            // The twist is passed as a boxed double, so the overload below honours it.
            return LookAt(cameraPosition, targetPosition, 0.0);
        }

        public bool LookAt(object cameraPosition, object targetPosition, object twistAngle)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("LookAt")) return false;
            gPoint camera = cameraPosition as gPoint;
            if (camera == null)
            {
                Prompt("Camera position:");
                // The picked point is checked for null after the target step, not here.
                Document.ActionUtility.getUserPoint(out camera);
                Prompt(null);
            }
            gPoint target = targetPosition as gPoint;
            // The target is asked for only once a camera exists, and the camera serves as the
            // reference point of that pick.
            if (camera != null && target == null)
            {
                Prompt("Target position:");
                Document.ActionUtility.getUserRefPoint(camera, out target);
                Prompt(null);
            }
            // Equal camera and target points would give a zero view direction, so they count as an
            // error.
            if (camera == null || target == null || camera.Distance3D(target) == 0.0)
            {
                Document.RaiseActionError("LookAt");
                return false;
            }
            gPoint cw = Document.User2WorldMatrix.Transform(camera);
            gPoint tw = Document.User2WorldMatrix.Transform(target);
            Matrix m = new Matrix();
            // The twist is read only when boxed as a double, so an int such as 30 falls back to
            // 0.0.
            m.SetToViewDirection(new Vector(tw, cw), twistAngle is double ? (double)twistAngle : 0.0);
            Document.World2ViewMatrix = m;
            // The target, mapped into view coordinates, becomes the view centre, so it appears
            // centred on screen.
            Document.ViewCenter = m.Transform(tw);
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("LookAt");
            return true;
        }

        /// <summary>
        /// Sets the user coordinate system: origin org, x axis toward px, xy plane through py
        /// (current user coordinates; picked when null).
        /// </summary>
        public bool UCS(object org, object px, object py)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("UCS")) return false;
            gPoint o = org as gPoint, x = px as gPoint, y = py as gPoint;
            // Each later pick runs only if every earlier point is known, so cancelling the origin
            // skips both axis picks.
            if (o == null) { Prompt("Origin:"); Document.ActionUtility.getUserPoint(out o); Prompt(null); }
            if (o != null && x == null) { Prompt("Point on the X axis:"); Document.ActionUtility.getUserRefPoint(o, out x); Prompt(null); }
            if (o != null && x != null && y == null) { Prompt("Point on the XY plane:"); Document.ActionUtility.getUserRefPoint(o, out y); Prompt(null); }
            if (o == null || x == null || y == null)
            {
                Document.RaiseActionError("UCS");
                return false;
            }
            Matrix u2w = Document.User2WorldMatrix;
            gPoint ow = u2w.Transform(o);
            Vector xdir = new Vector(ow, u2w.Transform(x));
            Vector ydir = new Vector(ow, u2w.Transform(y));
            // If py lies on the line through org and px, the cross product is zero and Normalize
            // fails below.
            Vector zdir = Vector.CrossProduct(xdir, ydir);
            if (!xdir.Normalize() || !zdir.Normalize())
            {
                Document.RaiseActionError("UCS");
                return false;
            }
            // The y axis is rebuilt as z × x, so the frame stays orthogonal when py is not square
            // to the x axis. For example, x (1,0,0) and y (1,1,0) give z (0,0,1) and then y
            // (0,1,0).
            ydir = Vector.CrossProduct(zdir, xdir);
            Matrix user2world = new Matrix();
            user2world.SetFrom(ow, xdir, ydir);
            // The frame maps user to world, but the document stores world to user, hence the
            // inverse.
            Document.World2UserMatrix = user2world.GetInvertion();
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("UCS");
            return true;
        }

        /// <summary>Sets the user coordinate system back to the world one.</summary>
        public bool UCSWorld()
        {
            // Unlike UCS, this raises no start or end events and asks nothing.
            if (Document == null) return false;
            // A new Matrix is taken as identity, making user coordinates equal world ones.
            Document.World2UserMatrix = new Matrix();
            Document.ActiveLayOut.Redraw(true);
            return true;
        }

        /// <summary>
        /// The area and the length of a curve (fig, picked when null), or of the polygon through
        /// points the user picks when type is "points".
        /// </summary>
        public bool CmdArea(object type, object fig, out double area, out double length)
        {
            area = 0.0;
            length = 0.0;
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdArea")) return false;
            // The comparison ignores case, and a null or non-string type leads to the curve
            // branch.
            if (string.Compare(type as string, "points", true) == 0)
            {
                gPoints pts = new gPoints();
                gPoint p;
                Prompt("First point:");
                // Picking stops at the first failed or null point, and points stay in user
                // coordinates.
                while (Document.ActionUtility.getUserPoint(out p) == StatusCode.Success && p != null)
                {
                    pts.Add(p);
                    Prompt("Next point:");
                }
                Prompt(null);
                // Fewer than three points cannot enclose an area.
                if (pts.Count < 3)
                {
                    Document.RaiseActionError("CmdArea");
                    return false;
                }
                // Repeating the first point closes the outline, so three picks give four vertices.
                pts.Add(pts[0]);
                vdPolyline pl = new vdPolyline(Document, pts);
                area = pl.Area();
                length = pl.Length();
            }
            else
            {
                vdCurve curve = fig as vdCurve;
                if (curve == null)
                {
                    vdFigure picked;
                    gPoint pt;
                    Prompt("Select a curve:");
                    Document.ActionUtility.getUserEntity(out picked, out pt);
                    Prompt(null);
                    // A pick that is not a curve gives null and ends in the error below.
                    curve = picked as vdCurve;
                }
                if (curve == null)
                {
                    Document.RaiseActionError("CmdArea");
                    return false;
                }
                area = curve.Area();
                length = curve.Length();
            }
            Document.RaiseActionEnd("CmdArea");
            return true;
        }
    }
}

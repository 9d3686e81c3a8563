using System.Drawing;
using MiviTro.Actions;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdPrimaries
{
    public partial class vdLayout
    {
        /// <summary>The object snaps of the document's mode near the cursor of an action.</summary>
        partial void GetActionOsnaps(BaseAction action, Point location, gPoint cursor, ref OsnapPoints points)
        {
            if (Document == null) return;
            OsnapMode mode = Document.ActionOsnapMode(action);
            if (mode == OsnapMode.NONE || mode == OsnapMode.NONE_OVERRIDE) return;
            // the cursor and the reference point go to the search in view coordinates, as the figures read them
            Matrix w2v = Document.ActiveRender.CurrentMatrix;
            points = GetOsnapPoints(location, 10, w2v.Transform(cursor), action.ReferencePoint == null ? null : w2v.Transform(action.ReferencePoint), mode, null, true, action, false);
        }
    }
}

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
            points = GetOsnapPoints(location, 10, Document.ActiveRender.CurrentMatrix.Transform(cursor), action.ReferencePoint, mode, null, true, action, false);
        }
    }
}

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
            if (mode == OsnapMode.NONE) return;
            points = GetOsnapPoints(location, 10, cursor, action.ReferencePoint, mode, null, true, action, false);
        }
    }
}

using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction
    {
        /// <summary>A reference of the block named blockName of the document at insertionPoint; null when there is no such block.</summary>
        vdInsert CreateInsertObject(gPoint insertionPoint, string blockName, double scaleX, double scaleY, double rotation)
        {
            if (Document == null || Document.Blocks == null || blockName == null) return null;
            vdBlock block = Document.Blocks.FindName(blockName);
            if (block == null) return null;
            vdInsert ins = new vdInsert(Document, block, insertionPoint != null ? insertionPoint : new gPoint(), rotation, scaleX, scaleY, 1.0);
            ins.setDocumentDefaults();
            return ins;
        }

        /// <summary>Shows the insert block dialog and inserts the block it gives; what it leaves open is picked on screen.</summary>
        public bool CmdInsertBlockDialog()
        {
            if (Document == null) return false;
            string name;
            object ins, scales, rot;
            MiviTro.Professional.Dialogs.FenberelDialogs dialogs = new MiviTro.Professional.Dialogs.FenberelDialogs(Document, Document.ActiveActionControl);
            if (!dialogs.CmdInsertBlockDialog(out name, out ins, out scales, out rot)) return false;
            gPoint s = scales as gPoint;
            if (rot is double) rot = (double)rot * System.Math.PI / 180.0;
            return CmdInsert(name, ins, MiviTro.Professional.CommandActions.FollowMode.None, null, s != null ? (object)s.x : null, s != null ? (object)s.y : null, s != null ? (object)s.z : null, rot);
        }
    }
}

using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;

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

        /// <summary>
        /// Shows the insert block dialog and inserts the block it gives (a drawing file chosen is first added as a block
        /// named after the file); what it leaves open is picked on screen.
        /// With Ask values each attribute's value is asked at its prompt; with Explode the insert is exploded.
        /// </summary>
        public bool CmdInsertBlockDialog()
        {
            if (Document == null) return false;
            string name;
            object ins, scales, rot;
            bool explode, askAttributes;
            MiviTro.Professional.Dialogs.FenberelDialogs dialogs = new MiviTro.Professional.Dialogs.FenberelDialogs(Document, Document.ActiveActionControl);
            if (!dialogs.CmdInsertBlockDialog(out name, out ins, out scales, out rot, out explode, out askAttributes)) return false;
            if (Document.Blocks.FindName(name) == null && System.IO.File.Exists(name))
            {
                // the drawing file chosen is read and added as a block named after the file
                vdDocument drawing = new vdDocument(true);
                if (!drawing.Open(name)) { drawing.Dispose(); return false; }
                name = MiviTro.Professional.Utilities.vdGlobals.GetFileNameWithoutExtension(name);
                Document.Blocks.AddFromDocument(name, drawing, vdDocument.MergeTablesFlags.CreateNew);
                drawing.Dispose();
            }
            gPoint s = scales as gPoint;
            if (rot is double) rot = (double)rot * System.Math.PI / 180.0;
            if (!CmdInsert(name, ins, MiviTro.Professional.CommandActions.FollowMode.None, null, s != null ? (object)s.x : null, s != null ? (object)s.y : null, s != null ? (object)s.z : null, rot)) return false;
            vdInsert insert = Document.ActionLayout.Entities.Last as vdInsert;
            if (insert == null) return true;
            if (askAttributes)
                foreach (vdFigure fig in insert.Block.Entities)
                {
                    vdAttribDef def = fig as vdAttribDef;
                    vdAttrib att = (def == null || def.Deleted || def.IsConstant) ? null : insert.Attributes.FindTagName(def.TagString);
                    if (att == null) continue;
                    Prompt(def.PromptString + " <" + att.ValueString + ">:");
                    string value = Document.ActionUtility.getUserString();
                    Prompt(null);
                    if (!string.IsNullOrEmpty(value)) att.ValueString = value;
                }
            insert.Update();
            if (explode) CmdExplode(insert);
            return true;
        }
    }
}

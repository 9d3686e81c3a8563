/*
 * Exercises external references in SimpleCAD, attached from a .vdml file holding one line and then
 * changed through CmdXref or the external references dialog. Attach runs the ATTACH command with
 * the insertion point answered at 2,3 and returns the insert it added. The insert's bounding-box
 * width then shows whether the referenced figures are present and which version of the file they
 * come from. InDialog opens the dialog through FenberelDialogs and clicks its buttons from a
 * delegate while it is modal, recording the width after each click. Each test deletes its
 * temporary files in finally, even after a failed assertion.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Programs
{
    /// <summary>External references attached, reloaded, unloaded, bound and detached in SimpleCAD, by the XREF command and the external references dialog.</summary>
    [Collection("GDI+ drawing")]
    public class ExternalReferencesTests
    {
        /// <summary>Saves a drawing whose model holds one line from the origin to (length, 0) as file.</summary>
        static void SaveLine(string file, double length)
        {
            vdDocument doc = new vdDocument();
            doc.New();
            doc.Model.Entities.AddItem(new vdLine(doc, new gPoint(0, 0), new gPoint(length, 0)));
            Assert.True(doc.SaveAs(file));
        }

        static string NewFile()
        {
            return Path.Combine(Path.GetTempPath(), "xref_" + Guid.NewGuid().ToString("N") + ".vdml");
        }

        /// <summary>Attaches file by the XREF command, the insertion point clicked at (2, 3); the insert made.</summary>
        static vdInsert Attach(SimpleCadSession s, string file)
        {
            // The point 2,3 answers the insertion prompt, and the zero Unanswered check below
            // shows the command took it.
            Assert.True(s.Run(() => s.Doc.CommandAction.CmdXref("ATTACH", file, null, null, null, 0), new gPoint(2, 3)));
            Assert.Equal(0, s.Unanswered);
            // The attached insert is the last entity of the layout, and IsType fails if that
            // entity is anything else.
            return Assert.IsType<vdInsert>(s.Doc.ActiveLayOut.Entities.Last);
        }

        [Fact]
        public void ReloadShowsTheChangedFileOfAnAttachedReference()
        {
            string file = NewFile();
            try
            {
                SaveLine(file, 10);
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    vdInsert ins = Attach(s, file);
                    Assert.True(ins.Block.IsXref);
                    Assert.Equal(10, ins.BoundingBox.Width, 6);
                    SaveLine(file, 25);
                    Assert.True(s.Run(() => s.Doc.CommandAction.CmdXref("RELOAD", file, null, null, null, 0)));
                    Assert.Equal(25, ins.BoundingBox.Width, 6);
                }
            }
            finally { File.Delete(file); }
        }

        /// <summary>Opens the external references dialog as a program does, and selects the reference and clicks each of buttons in turn; after each click the width of ins is recorded in widths.</summary>
        static void InDialog(SimpleCadSession s, vdInsert ins, double[] widths, params string[] buttons)
        {
            Action work = delegate
            {
                frmExternalReferences dlg = Application.OpenForms.OfType<frmExternalReferences>().Single();
                for (int i = 0; i < buttons.Length; i++)
                {
                    // The first and only reference is selected before each button, so every click
                    // acts on it.
                    SimpleCadSession.Field<ListView>(dlg, "listXrefs").Items[0].Selected = true;
                    SimpleCadSession.Field<Button>(dlg, buttons[i]).PerformClick();
                    // widths must have at least as many entries as there are buttons, or this line
                    // throws.
                    widths[i] = ins.BoundingBox.Width;
                }
                // OK ends the dialog after the last button.
                SimpleCadSession.Field<Button>(dlg, "butOK").PerformClick();
            };
            Assert.True(s.Run(() => new FenberelDialogs(s.Doc, s.Doc.ActiveActionControl).GetExternalReferencesDialog(), work));
            Assert.Equal(0, s.Unanswered);
        }

        [Fact]
        public void UnloadHidesTheFiguresAndReloadBringsThemBack()
        {
            string file = NewFile();
            try
            {
                SaveLine(file, 10);
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    vdInsert ins = Attach(s, file);
                    double[] widths = new double[2];
                    InDialog(s, ins, widths, "butUnload", "butReload");
                    // Unloaded, the insert shows no figures and its width is 0; reloaded, it is 10
                    // again.
                    Assert.Equal(0, widths[0], 6);
                    Assert.Equal(10, widths[1], 6);
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void BindKeepsTheFiguresAsAPlainBlockAfterTheFileIsDeleted()
        {
            string file = NewFile(), drawing = NewFile();
            try
            {
                SaveLine(file, 10);
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    vdInsert ins = Attach(s, file);
                    InDialog(s, ins, new double[1], "butBind");
                    // The source file is gone before the checks, so the 10-wide figures must now
                    // be held in the drawing's own block.
                    File.Delete(file);
                    Assert.False(ins.Block.IsXref);
                    Assert.Equal(0, s.Doc.ExternalReferences.Count);
                    Assert.Equal(10, ins.BoundingBox.Width, 6);
                    // Saving and reopening shows that the bound block stays plain, with its
                    // figures, in the saved file.
                    Assert.True(s.Doc.SaveAs(drawing));
                }
                vdDocument reopened = new vdDocument();
                Assert.True(reopened.Open(drawing));
                vdInsert saved = reopened.Model.Entities.OfType<vdInsert>().Single();
                Assert.False(saved.Block.IsXref);
                Assert.Equal(10, saved.BoundingBox.Width, 6);
            }
            finally { File.Delete(file); File.Delete(drawing); }
        }

        [Fact]
        public void DetachRemovesTheReferenceAndItsInserts()
        {
            string file = NewFile();
            try
            {
                SaveLine(file, 10);
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    vdInsert ins = Attach(s, file);
                    vdBlock block = ins.Block;
                    // DETACH takes the file name. The insert and its block are then checked
                    // through their Deleted flags, and only undeleted inserts are counted below.
                    Assert.True(s.Run(() => s.Doc.CommandAction.CmdXref("DETACH", file, null, null, null, 0)));
                    Assert.True(ins.Deleted);
                    Assert.True(block.Deleted);
                    Assert.Equal(0, s.Doc.ExternalReferences.Count);
                    Assert.Empty(s.Doc.ActiveLayOut.Entities.OfType<vdInsert>().Where(i => !i.Deleted));
                }
            }
            finally { File.Delete(file); }
        }
    }
}

/*
 * Simulates drag and drop onto SimpleCAD's drawing control and the insert dialog, then checks what
 * landed in the active layout. Drop maps a user point to screen pixels and calls the control's
 * protected drag handlers by reflection, so a test sees the DragEventArgs the control left.
 * SaveLines writes the source drawings, in the format their extension names. Dropped drawing files
 * are attached as external references at the origin, a text file is refused, drawing data becomes
 * a block at the drop point, and with the form's test folder set a drop opens the files one by one
 * and logs them. The dialog tests work the modal InsertBlockDialog from a delegate while the
 * command waits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using Xunit;

namespace Tests.Programs
{
    /// <summary>Files and drawing data dropped on SimpleCAD's drawing, and a drawing file inserted by the insert dialog.</summary>
    [Collection("GDI+ drawing")]
    public class DropAndInsertFileTests
    {
        static string NewFile(string extension)
        {
            // A new GUID in each name keeps the files of different tests apart; each test deletes
            // its own files in finally.
            return Path.Combine(Path.GetTempPath(), "drop_" + Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>Saves a drawing whose model holds lines from the origin to each of ends as file (its format by its extension).</summary>
        static void SaveLines(string file, params gPoint[] ends)
        {
            vdDocument doc = new vdDocument();
            doc.New();
            // Each line starts at the origin, so with ends on the positive x side a drawing's
            // width is the largest x among the ends.
            foreach (gPoint end in ends) doc.Model.Entities.AddItem(new vdLine(doc, new gPoint(0, 0), end));
            Assert.True(doc.SaveAs(file));
        }

        /// <summary>The files as the platform's drop from a file manager gives them: FileDrop as a string[].</summary>
        static DataObject Files(params string[] files)
        {
            return new DataObject(DataFormats.FileDrop, files);
        }

        /// <summary>Drags data over the drawing to the user point at and drops it there, as the control gets it; the drag's event args.</summary>
        static DragEventArgs Drop(SimpleCadSession s, IDataObject data, gPoint at)
        {
            // The user point goes to world coordinates and then to pixels of the active layout;
            // the pixel, rounded to whole pixels, is turned into screen coordinates, as real drag
            // events carry them.
            gPoint pixel = s.Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(s.Doc.User2WorldMatrix.Transform(at));
            Point screen = s.Framed.BaseControl.PointToScreen(new Point((int)Math.Round(pixel.x), (int)Math.Round(pixel.y)));
            // Copy and Move are allowed and the effect starts as None, so any other effect
            // afterwards was set by the control's handlers.
            DragEventArgs e = new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
            // Enter, over and drop run in that order with the same args, so whatever the control
            // sets at enter or over is still there at the drop.
            foreach (string method in new[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
            {
                // The handlers are protected. A TargetInvocationException is unwrapped and its
                // inner exception rethrown with its stack, so a test can catch the handler's own
                // exception type, as the batch test does with Win32Exception.
                try { typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s.Framed.BaseControl, new object[] { e }); }
                catch (TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw(); }
            }
            // Lets queued window messages, such as the paints the drop asked for, run before the
            // test checks.
            Application.DoEvents();
            return e;
        }

        [Fact]
        public void DroppedVdmlAndDxfAreAttachedAtTheOrigin()
        {
            string vdml = NewFile(".vdml"), dxf = NewFile(".dxf");
            try
            {
                SaveLines(vdml, new gPoint(10, 0));
                SaveLines(dxf, new gPoint(20, 0));
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    int paints = 0;
                    s.Framed.BaseControl.Paint += delegate { paints++; };
                    // The control answers a drop of drawing files with Move, and the handler
                    // counted at least one paint.
                    Assert.Equal(DragDropEffects.Move, Drop(s, Files(vdml, dxf), new gPoint(5, 5)).Effect);
                    Assert.True(paints > 0);
                    vdInsert[] inserts = s.Doc.ActiveLayOut.Entities.OfType<vdInsert>().ToArray();
                    Assert.Equal(2, inserts.Length);
                    // Both files are inserted at the origin, not at the drop point 5,5, and their
                    // blocks are external references.
                    Assert.All(inserts, i => Assert.True(i.Block.IsXref && i.InsertionPoint.AreEqual(new gPoint(), 1e-9)));
                    // The widths 10 and 20 come from the single line saved in each file, in the
                    // order the files were dropped.
                    Assert.Equal(new[] { 10.0, 20.0 }, inserts.Select(i => Math.Round(i.BoundingBox.Width, 6)));
                    Assert.Equal(2, s.Doc.ExternalReferences.Count);
                }
            }
            finally { File.Delete(vdml); File.Delete(dxf); }
        }

        [Fact]
        public void DroppedTextFileGivesNoEffectAndChangesNothing()
        {
            string txt = NewFile(".txt");
            try
            {
                File.WriteAllText(txt, "not a drawing");
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    // The block count and file name are taken before the drop, to show that the
                    // refused file left both unchanged.
                    int blocks = s.Doc.Blocks.Count;
                    string fileName = s.Doc.FileName;
                    Assert.Equal(DragDropEffects.None, Drop(s, Files(txt), new gPoint(5, 5)).Effect);
                    Assert.Equal(0, s.Doc.ActiveLayOut.Entities.Count);
                    Assert.Equal(blocks, s.Doc.Blocks.Count);
                    Assert.Equal(0, s.Doc.ExternalReferences.Count);
                    Assert.Equal(fileName, s.Doc.FileName);
                }
            }
            finally { File.Delete(txt); }
        }

        [Fact]
        public void DrawingDataDroppedAtAPointIsInsertedThereAsABlock()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // a line dragged out of another drawing, its base point at its start
                vdDocument source = new vdDocument();
                source.New();
                vdLine line = new vdLine(source, new gPoint(0, 0), new gPoint(2, 1));
                source.Model.Entities.AddItem(line);
                vdSelection selection = new vdSelection();
                selection.SetUnRegisterDocument(source);
                selection.AddItem(line, false, vdSelection.AddItemCheck.Nochecking);
                // The base point is the origin, which is the line's start, so the line's start
                // should land at the drop point.
                DataObject data = selection.ToDataObject(source.World2UserMatrix, new gPoint(), new Size(50, 50), null);

                Assert.Equal(DragDropEffects.Move, Drop(s, data, new gPoint(5, 5)).Effect);
                vdInsert ins = Assert.IsType<vdInsert>(s.Doc.ActiveLayOut.Entities.Cast<object>().Single());
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                // The drop point is rounded to a whole pixel on its way to screen coordinates, so
                // the insertion point is checked to within one pixel in drawing units.
                Assert.True(ins.InsertionPoint.AreEqual(new gPoint(5, 5), pixel));
                vdLine copy = Assert.IsType<vdLine>(ins.Block.Entities.Cast<object>().Single());
                Assert.True(copy.EndPoint.AreEqual(new gPoint(2, 1), 1e-9));
                // The copied line from 0,0 to 2,1 gives the insert a width of 2.
                Assert.Equal(2, ins.BoundingBox.Width, 6);
            }
        }

        [Fact]
        public void BatchOpenWithItsTestFolderOpensEachFileAndLogsIt()
        {
            // The folder path ends in a slash because the file and log paths below are built by
            // concatenation.
            string dir = Path.Combine(Path.GetTempPath(), "batch_" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            try
            {
                string vdml = dir + "a.vdml", dxf = dir + "b.dxf";
                SaveLines(vdml, new gPoint(10, 0));
                SaveLines(dxf, new gPoint(20, 0));
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    // Sets the form's private test folder, which here makes a drop open the
                    // dropped files instead of attaching them.
                    typeof(SimpleCAD.Form1).GetField("TestDrawingDir", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(s.Form, dir);
                    // the files as a file manager drops them; the log is then opened with the shell, which mono here can't do
                    try { Drop(s, Files(vdml, dxf), new gPoint(5, 5)); }
                    catch (Win32Exception) { }
                    // The files open one after the other, so the document ends on the last one,
                    // the DXF.
                    Assert.Equal(dxf, s.Doc.FileName);
                    // A width of 20 is the DXF's own line, and zero external references show the
                    // files were opened, not attached.
                    Assert.Equal(20, s.Doc.Model.Entities.GetBoundingBox(true, false).Width, 6);
                    Assert.Equal(0, s.Doc.ExternalReferences.Count);
                    string[] log = File.ReadAllLines(dir + Environment.MachineName + "_test_drawing.txt");
                    // Each file gives one line with its number, the count and its path, then a
                    // result line.
                    Assert.Equal(new[] { "Open 1 from 2 " + vdml, "Successed", "Open 2 from 2 " + dxf, "Successed" }, log);
                }
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void DxfAndIfcAreFormatsToOpenAndTextIsNot()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                Assert.True(s.Doc.IsvalidOpenFormat("plan.dxf"));
                Assert.True(s.Doc.IsvalidOpenFormat("building.IFC"));
                Assert.False(s.Doc.IsvalidOpenFormat("notes.txt"));
            }
        }

        /// <summary>Works the open insert dialog: the drawing file chosen, inserted at 5,5, OK.</summary>
        static Action InsertFileAt55(string file)
        {
            return delegate
            {
                // Single fails the test if the dialog isn't open, or is open more than once.
                InsertBlockDialog dlg = Application.OpenForms.OfType<InsertBlockDialog>().Single();
                SimpleCadSession.Field<RadioButton>(dlg, "rBlockFile2").Checked = true;
                SimpleCadSession.Field<ComboBox>(dlg, "comboBox1").Text = file;
                SimpleCadSession.Field<TextBox>(dlg, "txtInsX").Text = "5";
                SimpleCadSession.Field<TextBox>(dlg, "txtInsY").Text = "5";
                SimpleCadSession.Field<Button>(dlg, "bOK").PerformClick();
            };
        }

        [Fact]
        public void InsertDialogWithAFileInsertsItsDrawingAsABlock()
        {
            string file = NewFile(".vdml");
            try
            {
                SaveLines(file, new gPoint(1, 0), new gPoint(0, 1));
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    // The delegate works the dialog while the command waits on it.
                    Assert.True(s.Type("insertblockdialog", InsertFileAt55(file)));
                    Assert.Equal(0, s.Unanswered);
                    vdInsert ins = Assert.IsType<vdInsert>(s.Doc.ActiveLayOut.Entities.Cast<object>().Single());
                    // The block takes its name from the file's name, without the folder or
                    // extension.
                    Assert.Equal(Path.GetFileNameWithoutExtension(file), ins.Block.Name);
                    Assert.Equal(2, ins.Block.Entities.OfType<vdLine>().Count());
                    Assert.True(ins.InsertionPoint.AreEqual(new gPoint(5, 5), 1e-9));
                    // The lines to 1,0 and 0,1 give a width of 1.
                    Assert.Equal(1, ins.BoundingBox.Width, 6);
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void ABlockWrittenWithItsFileNameTypedIsInsertedFromTheFileAtItsBasePoint()
        {
            string file = NewFile(".vdml");
            try
            {
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("line", "0,0", "4,0", "");
                    // The zoom window from -20,-20 to 30,30 shows the whole line before makeblock,
                    // whose selection point 1,0 lies on it.
                    s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                    // Bar is made with base point 2,0, the line's midpoint, from the line picked
                    // at 1,0; the empty answer ends the selection.
                    Assert.True(s.Type("makeblock", "Bar", "2,0", new gPoint(1, 0), ""));
                    Assert.True(s.Type("writeblock Bar 0,0 " + file));
                    // The model is emptied, so the single insert checked below comes from the
                    // file.
                    s.Doc.Model.Entities.RemoveAll();
                    Assert.True(s.Type("insertblockdialog", InsertFileAt55(file)));
                    // the base point 2,0 of the written block lies at the insertion point 5,5
                    vdInsert ins = Assert.IsType<vdInsert>(s.Doc.ActiveLayOut.Entities.Cast<object>().Single());
                    // The line runs from 0 to 4 with its base at 2, so placed with that base at x
                    // 5 it spans 3 to 7.
                    Assert.Equal(3.0, ins.BoundingBox.Min.x, 6);
                    Assert.Equal(7.0, ins.BoundingBox.Max.x, 6);
                }
            }
            finally { File.Delete(file); }
        }
    }
}

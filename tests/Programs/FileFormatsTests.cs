/*
 * Checks file formats across SimpleCAD, vdfCAD and a bare vdDocument: a hand-written DXF opened in
 * both programs, a drawing round-tripped through DXF, a hatch through .vdml, IFC save and open,
 * printing to BMP and PDF, and vdfCAD's status and progress while reading and writing. xUnit
 * builds a new instance for each test, so each test gets its own temp folder from the field,
 * created in the constructor and deleted with its contents in Dispose. vdfCAD is driven through
 * its menu, with AnswerFileDialog filling the modal file dialog from a timer and ChildDocument
 * reading the document of its single MDI child.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Programs
{
    /// <summary>Open and save of DXF and IFC, print to a file, and the progress meter, as the programs do them.</summary>
    [Collection("GDI+ drawing")]
    public class FileFormatsTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder.
        /// </summary>
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "fileformats_" + Guid.NewGuid().ToString("N"));

        public FileFormatsTests()
        {
            Directory.CreateDirectory(mFolder);
        }

        public void Dispose()
        {
            Directory.Delete(mFolder, true);
        }

        // A layer "Walls" in red (1); a line on it in its color, a circle in green (3), an arc, a closed
        // lwpolyline with a half circle bulge and a text, all as an editor writes them.
        const string HandWrittenDxf =
            "  0\nSECTION\n  2\nHEADER\n  9\n$ACADVER\n  1\nAC1015\n  9\n$DWGCODEPAGE\n  3\nANSI_1252\n  0\nENDSEC\n" +
            "  0\nSECTION\n  2\nTABLES\n  0\nTABLE\n  2\nLAYER\n 70\n1\n  0\nLAYER\n  2\nWalls\n 70\n0\n 62\n1\n  6\nCONTINUOUS\n  0\nENDTAB\n  0\nENDSEC\n" +
            "  0\nSECTION\n  2\nENTITIES\n" +
            "  0\nLINE\n  8\nWalls\n 10\n0.0\n 20\n0.0\n 30\n0.0\n 11\n100.0\n 21\n50.0\n 31\n0.0\n" +
            "  0\nCIRCLE\n  8\nWalls\n 62\n3\n 10\n20.0\n 20\n30.0\n 30\n0.0\n 40\n5.0\n" +
            "  0\nARC\n  8\n0\n 10\n0.0\n 20\n0.0\n 30\n0.0\n 40\n10.0\n 50\n0.0\n 51\n90.0\n" +
            "  0\nLWPOLYLINE\n  8\n0\n 90\n3\n 70\n1\n 10\n0.0\n 20\n0.0\n 42\n1.0\n 10\n10.0\n 20\n0.0\n 10\n10.0\n 20\n10.0\n" +
            "  0\nTEXT\n  8\nWalls\n 10\n5.0\n 20\n6.0\n 30\n0.0\n 40\n2.5\n  1\nCaf\\U+00E9\n 50\n90.0\n" +
            "  0\nENDSEC\n  0\nEOF\n";

        static void CheckHandWrittenDrawing(vdDocument doc)
        {
            vdLayer walls = doc.Layers.FindName("Walls");
            Assert.NotNull(walls);
            // The layer's color index 1 reads back as pure red.
            Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), walls.PenColor.SystemColor.ToArgb());
            List<vdFigure> figs = doc.Model.Entities.Cast<vdFigure>().ToList();
            // The figures keep the order of the ENTITIES section.
            Assert.Equal(new[] { typeof(vdLine), typeof(vdCircle), typeof(vdArc), typeof(vdPolyline), typeof(vdText) }, figs.Select(f => f.GetType()));

            vdLine line = (vdLine)figs[0];
            Assert.Same(walls, line.Layer);
            // The line has no 62 code, so it draws ByLayer, in the red of Walls.
            Assert.True(line.PenColor.ByLayer);
            Assert.Equal(100.0, line.EndPoint.x, 9);
            Assert.Equal(50.0, line.EndPoint.y, 9);

            vdCircle circle = (vdCircle)figs[1];
            Assert.Equal(System.Drawing.Color.FromArgb(0, 255, 0).ToArgb(), circle.PenColor.SystemColor.ToArgb());
            Assert.Equal(20.0, circle.Center.x, 9);
            Assert.Equal(5.0, circle.Radius, 9);

            vdArc arc = (vdArc)figs[2];
            Assert.Equal("0", arc.Layer.Name);
            // The end angle is written in degrees, 90, and read back in radians, pi/2.
            Assert.Equal(Math.PI / 2.0, arc.EndAngle, 9);

            vdPolyline polyline = (vdPolyline)figs[3];
            Assert.Equal(3, polyline.VertexList.Count);
            // The 42 code follows the first vertex, so the half-circle bulge belongs to the
            // segment from 0,0 to 10,0.
            Assert.Equal(1.0, polyline.VertexList[0].Bulge, 9);
            Assert.Equal(10.0, polyline.VertexList[2].y, 9);
            // Flag 70 with the value 1 makes the polyline closed.
            Assert.Equal(VdConstPlineFlag.PlFlagCLOSE, polyline.Flag);

            vdText text = (vdText)figs[4];
            // The \U+ escape in the TEXT value reads back as one character.
            Assert.Equal("Caf\u00e9", text.TextString);
            Assert.Equal(2.5, text.Height, 9);
            Assert.Equal(Math.PI / 2.0, text.Rotation, 9);
            Assert.Equal(6.0, text.InsertionPoint.y, 9);
        }

        [Fact]
        public void HandWrittenDxfOpensInSimpleCadAndVdfCad()
        {
            string file = Path.Combine(mFolder, "plan.dxf");
            File.WriteAllText(file, HandWrittenDxf);
            using (SimpleCadSession s = new SimpleCadSession())
            {
                Assert.True(s.Doc.Open(file));
                CheckHandWrittenDrawing(s.Doc);
            }
            // vdfCAD opens the same file through its Open menu and file dialog, so both programs
            // must read it alike.
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                AnswerFileDialog(file, SimpleCadSession.Field<ToolStripMenuItem>(main, "menuOpen").PerformClick);
                CheckHandWrittenDrawing(ChildDocument(main));
                main.Close();
            }
        }

        [Fact]
        public void DrawingSavedAsDxfOpensAgainWithTheSameFigures()
        {
            string file = Path.Combine(mFolder, "drawing.dxf");
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdDocument doc = s.Doc;
                s.Type("line", "0,0", "40,10", "");
                s.Type("circle", "30,0", "15");
                Assert.Equal(0, s.Unanswered);
                vdLayer layer = doc.Layers.Add("Notes");
                layer.PenColor.ColorIndex = 4;
                doc.ActiveLayer = layer;
                vdBlock block = doc.Blocks.Add("Door");
                block.Entities.AddItem(new vdArc(doc, new gPoint(0, 0), 1.0, 0.0, Math.PI / 2.0));
                vdInsert insert = new vdInsert(doc, block, new gPoint(50, 5), 0.5, 2, 2, 1);
                // The attribute carries WIDTH = 90, which is read back after the reopen below.
                vdAttrib attrib = new vdAttrib(doc) { TagString = "WIDTH", ValueString = "90", Height = 1.0, InsertionPoint = new gPoint(51, 6) };
                insert.Attributes.AddItem(attrib);
                vdEllipse ellipse = new vdEllipse(doc) { Center = new gPoint(-20, 5), MajorLength = 8, MinorLength = 3, MajorAngle = 0.3 };
                ellipse.PenColor.ColorIndex = 2;
                vdMText mtext = new vdMText(doc, "two\\Plines", new gPoint(0, 30), 2.0) { BoxWidth = 20 };
                vdText text = new vdText(doc, "centered", new gPoint(10, -10), 3.0) { HorJustify = VdConstHorJust.VdTextHorCenter };
                vdPolyline polyline = new vdPolyline(doc, new Vertexes(new[] { new Vertex(0, 0, 1, 0.5), new Vertex(5, 0, 2, 0), new Vertex(5, 5, 3, 0) }));
                foreach (vdFigure fig in new vdFigure[] { insert, ellipse, mtext, text, polyline, new vdPoint(doc, new gPoint(3, 4)), new vd3DFace(doc, new gPoint(0, 0), new gPoint(1, 0), new gPoint(1, 1), new gPoint(0, 1), 2) })
                    doc.Model.Entities.AddItem(fig);
                // Each figure is described before saving; after reopening, the list must match in
                // order, type, layer, color and bounds.
                string[] before = doc.Model.Entities.Cast<vdFigure>().Select(Describe).ToArray();

                Assert.True(doc.SaveAs(file));
                // New empties the document, so the figures found after Open come only from the
                // file.
                doc.New();
                Assert.True(doc.Open(file));

                Assert.Equal(before, doc.Model.Entities.Cast<vdFigure>().Select(Describe).ToArray());
                // layer 0 keeps its foreground color (7), which its line and circle ByLayer draw in
                Assert.Equal(7, doc.Layers.FindName("0").PenColor.OldColorIndex);
                vdInsert read = doc.Model.Entities.OfType<vdInsert>().Single();
                Assert.Equal("90", read.Attributes.FindTagName("WIDTH").ValueString);
                Assert.IsType<vdArc>(read.Block.Entities[0]);
            }
        }

        /// <summary>A figure as its type, layer, color and bounds.</summary>
        static string Describe(vdFigure fig)
        {
            Box box = fig.BoundingBox;
            // The invariant culture and six decimals make the strings equal across locales and
            // round away noise below the sixth decimal.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3:F6} {4:F6} {5:F6} {6:F6} {7:F6} {8:F6}", fig.GetType().Name, fig.Layer.Name,
                fig.PenColor, box.Min.x, box.Min.y, box.Min.z, box.Max.x, box.Max.y, box.Max.z);
        }

        [Fact]
        public void HatchOfACircleSavedAsVdmlOpensWithItsPatternDrawn()
        {
            string file = Path.Combine(mFolder, "hatch.vdml");
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // ViewCenter and ViewSize frame the circle, so the pixel checks below fall inside
                // the drawn view.
                s.Doc.ViewCenter = new gPoint(50, 50);
                s.Doc.ViewSize = 200;
                s.Type("circle", "50,50", "30");
                // ANSI31 at scale 40: lines at 45 degrees 5 apart, one through the centre (the hatch origin is 0,0)
                s.Type("bhatch", (Func<bool>)delegate
                {
                    MiviTro.Professional.Dialogs.frmGetHatchDialog dlg = Application.OpenForms.OfType<MiviTro.Professional.Dialogs.frmGetHatchDialog>().FirstOrDefault();
                    if (dlg == null) return false;
                    vdHatchProperties hatch = (vdHatchProperties)SimpleCadSession.Field<PropertyGrid>(dlg, "gridHatch").SelectedObject;
                    hatch.FillMode = VdConstFill.VdFillModePattern;
                    hatch.HatchPattern = s.Doc.HatchPatterns.FindName("ANSI31");
                    hatch.HatchScale = 40;
                    SimpleCadSession.Field<Button>(dlg, "buttonOK").PerformClick();
                    return true;
                }, new gPoint(50, 50));
                Assert.Equal(0, s.Unanswered);
                Assert.True(s.Doc.SaveAs(file));
                Assert.True(s.Doc.Open(file));
                // The view is framed again after the reopen and redrawn, and DoEvents lets the
                // paint happen before any pixels are read.
                s.Doc.ViewCenter = new gPoint(50, 50);
                s.Doc.ViewSize = 200;
                s.Doc.Redraw(true);
                Application.DoEvents();
                Assert.Equal("ANSI31", s.Doc.Model.Entities.OfType<vdPolyline>().Last().HatchProperties.HatchPattern.Name);
                // Lines at 45 degrees and 5 apart cross a horizontal line every 5 / sin 45 ≈ 7.07
                // units. So 50,50 and 57.07,50 lie on hatch lines, and 53.5,50, about halfway,
                // lies between them.
                Assert.True(s.Doc.ActiveLayOut != null && s.Drawn(new gPoint(50, 50)) && s.Drawn(new gPoint(57.07, 50)));
                Assert.False(s.Drawn(new gPoint(53.5, 50)));
            }
        }

        [Fact]
        public void IfcSavesAndOpensThroughTheDocument()
        {
            string file = Path.Combine(mFolder, "building.ifc");
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                Assert.True(s.Doc.SaveAs(file));
                Assert.True(s.Doc.Open(file));
                // The opened IFC data is the last entity of the model, as a vdIFCDocument.
                MiviTro.vdIFC.vdIFCDocument ifc = Assert.IsType<MiviTro.vdIFC.vdIFCDocument>(s.Doc.Model.Entities[s.Doc.Model.Entities.Count - 1]);
                // The single saved line comes back as one site holding one product, a beam.
                Assert.Equal(MiviTro.vdIFC.vdIFCProduct.IfcElementTypeName.Beam, Assert.Single(Assert.Single(ifc.Project.Sites).Products).ElementType);
            }
        }

        [Fact]
        public void PrintToABmpFileWritesABmpAndToAPdfReportsTheRefusal()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "0,0", "15");
                List<string> errors = new List<string>();
                s.Doc.GenericError += delegate (object sender, string member, string message) { errors.Add(message); };
                // as SimpleCAD's emf command sets its printer up
                vdPrint printer = new vdPrint();
                printer.SetUnRegisterDocument(s.Doc);
                printer.SetLayout(s.Doc.ActiveLayOut);
                // Resolution and paper size set the output; PrintExtents and PrintScaleToFit then
                // fit the drawing's extents to that paper.
                printer.Resolution = 50;
                printer.paperSize = new System.Drawing.Rectangle(0, 0, 400, 300);
                printer.PrintExtents();
                printer.PrintScaleToFit();

                // With a file path as the printer name, PrintOut writes to that file, in the
                // format its extension names.
                printer.PrinterName = Path.Combine(mFolder, "print.bmp");
                Assert.True(printer.PrintOut());
                byte[] bytes = File.ReadAllBytes(printer.PrinterName);
                // A BMP file starts with the two letters BM.
                Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(bytes, 0, 2));
                Assert.Empty(errors);

                printer.PrinterName = Path.Combine(mFolder, "print.pdf");
                // The PDF is refused: PrintOut returns false, writes no file and raises exactly
                // one GenericError whose message contains "not available".
                Assert.False(printer.PrintOut());
                Assert.False(File.Exists(printer.PrinterName));
                Assert.Contains("not available", Assert.Single(errors));
            }
        }

        [Fact]
        public void VdfCadProgressMovesDuringOpenAndSave()
        {
            string file = Path.Combine(mFolder, "figures.vdml");
            vdDocument source = new vdDocument();
            source.New();
            // Twenty vertical lines are saved, and all twenty are counted after the open below.
            for (int i = 0; i < 20; i++)
                source.Model.Entities.AddItem(new vdLine(source, new gPoint(i, 0), new gPoint(i, 10)));
            Assert.True(source.SaveAs(file));
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                List<string> shown = new List<string>();
                ToolStripStatusLabel status = SimpleCadSession.Field<ToolStripStatusLabel>(main, "status");
                // Every text the status label shows is collected, because the progress messages
                // are replaced before the test can look.
                status.TextChanged += delegate { shown.Add(status.Text); };
                AnswerFileDialog(file, SimpleCadSession.Field<ToolStripMenuItem>(main, "menuOpen").PerformClick);
                vdDocument doc = ChildDocument(main);
                Assert.Equal(20, doc.Model.Entities.Count);
                Assert.Contains("Reading drawing", shown);
                // After the open completes, the progress bar stands at 100.
                Assert.Equal(100, SimpleCadSession.Field<ToolStripProgressBar>(main, "ProgressBar").Value);

                shown.Clear();
                // the save of the child form when it closes
                Assert.True(doc.SaveAs(Path.Combine(mFolder, "copy.vdml")));
                Assert.Contains("Writing drawing", shown);
                main.Close();
            }
        }

        static vdDocument ChildDocument(vdfCAD.MainForm main)
        {
            vdfCAD.Childform child = main.MdiChildren.OfType<vdfCAD.Childform>().Single();
            return SimpleCadSession.Field<vdScrollableControl.vdScrollableControl>(child, "vdScrollableControl1").BaseControl.ActiveDocument;
        }

        /// <summary>Runs call while a timer types fileName in the first file dialog it shows and presses its Open or Save button.</summary>
        internal static void AnswerFileDialog(string fileName, Action call)
        {
            // The file dialog is modal, so call blocks. The timer ticks every 30 ms on the same
            // message loop, finds the dialog and answers it.
            using (Timer timer = new Timer { Interval = 30 })
            {
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // A form counts as a file dialog's window when its private owner field
                        // holds a FileDialog; hidden ones are skipped.
                        FieldInfo owner = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
                        FileDialog dialog = owner == null ? null : owner.GetValue(form) as FileDialog;
                        if (dialog == null || !form.Visible) continue;
                        // The timer stops before the click, so the dialog is answered only once.
                        timer.Stop();
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = fileName;
                        ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
                        return;
                    }
                };
                timer.Start();
                call();
            }
            // Lets the messages from the closing dialog and the file work run before the caller
            // checks.
            Application.DoEvents();
        }
    }
}

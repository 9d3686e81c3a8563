/*
 * Each test drives SimpleCAD through a fresh SimpleCadSession, typing commands with the answers
 * their prompts take. It then checks the entities, layers, blocks, file or screen pixels those
 * commands leave. Unanswered being 0 shows that each queued answer was consumed before the command
 * ended. SaveAs is an Action answer that works the save dialog stlout opens; the STL test reads
 * back the file it names and deletes it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Programs
{
    /// <summary>SimpleCAD's commands as a user types them, checked by the drawing they leave.</summary>
    [Collection("GDI+ drawing")]
    public class SimpleCadResultsTests
    {
        [Fact]
        public void DimContinuousAddsADimensionForEachNextPoint()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The first dimension takes 0,0 and 10,0, with 5,5 answering the prompt after
                // them. The next points give 10,0 to 20,0 and 20,0 to 35,0, so the lengths are 10,
                // 10 and 15, and Escape then ends the command.
                s.Type("dimcontinuous", "", "0,0", "10,0", "5,5", "20,0", "35,0", Keys.Escape);
                Assert.Equal(0, s.Unanswered);
                // the first dimension, then one from the end of the one before to each next point
                Assert.Equal(new[] { 10.0, 10.0, 15.0 }, s.Doc.Model.Entities.OfType<vdDimension>().Select(d => Math.Round(d.DefPoint1.Distance2D(d.DefPoint2), 6)));
            }
        }

        [Fact]
        public void DimContinuousEndsOnEnter()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // An Enter in place of a next point ends the command after the second dimension,
                // 10,0 to 20,0.
                s.Type("dimcontinuous", "", "0,0", "10,0", "5,5", "20,0", "");
                Assert.Equal(0, s.Unanswered);
                // Rounding to 6 places keeps floating point noise from failing the exact
                // comparison of the sequences.
                Assert.Equal(new[] { 10.0, 10.0 }, s.Doc.Model.Entities.OfType<vdDimension>().Select(d => Math.Round(d.DefPoint1.Distance2D(d.DefPoint2), 6)));
            }
        }

        [Fact]
        public void DimPolylineDimensionsTheClickedSegment()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("polyline", "0,0", "40,0", "40,30", "");
                // PixelSize is used as drawing units per pixel, so the click lands 1.4 pixels
                // right of the segment at x = 40 whatever the zoom.
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                // a click a little beside the second segment
                s.Type("dimpolyline", new gPoint(40 + 1.4 * pixel, 12), "50,15");
                Assert.Equal(0, s.Unanswered);
                vdDimension dim = s.Doc.Model.Entities.OfType<vdDimension>().Single();
                // The second segment runs from 40,0 to 40,30, so its length is 30; the first
                // segment would have given 40.
                Assert.Equal(30.0, dim.DefPoint1.Distance2D(dim.DefPoint2), 6);
            }
        }

        [Fact]
        public void MergeOfTwo3DFacesAndAPolyfaceGivesOnePolyface()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // A 2 by 2 mesh over the square from 0 to 10, plus two faces beside it, make three
                // 10 by 10 squares in a row along x.
                s.Type("3dmesh", "2", "2", "0,0", "10,0", "0,10", "10,10");
                s.Type("3dface", "10,0", "20,0", "20,10", "10,10");
                s.Type("3dface", "20,0", "30,0", "30,10", "20,10");
                s.Type("merge");
                Assert.Equal(0, s.Unanswered);
                // Merged figures stay in Entities marked Deleted, so only the figure not deleted
                // is taken. The cast fails if that figure is not a polyface.
                vdPolyface merged = s.Doc.Model.Entities.OfType<vdFigure>().Where(f => !f.Deleted).Cast<vdPolyface>().Single();
                // FaceList's count is divided by 5, the number of entries the test counts per
                // face.
                Assert.Equal(3, merged.FaceList.Count / 5);
                // the corners the faces share are one vertex each
                Assert.Equal(8, merged.VertexList.Count);
                // Three squares of 10 by 10 give an area of 300.
                Assert.Equal(300.0, merged.Area(), 6);
            }
        }

        [Fact]
        public void PurgeRemovesOnlyTheUnusedLayerAndBlock()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdDocument doc = s.Doc;
                // Walls gets a line and Door gets an insert, while Spare and Window get nothing.
                // The assert expects exactly those last two to be deleted.
                vdLayer walls = doc.Layers.Add("Walls"), spare = doc.Layers.Add("Spare");
                vdLayer zero = doc.ActiveLayer;
                doc.ActiveLayer = walls;
                s.Type("line", "0,0", "10,0", "");
                doc.ActiveLayer = zero;
                vdBlock door = doc.Blocks.Add("Door"), window = doc.Blocks.Add("Window");
                door.Entities.AddItem(new vdLine(doc, new gPoint(0, 0), new gPoint(1, 0)));
                window.Entities.AddItem(new vdLine(doc, new gPoint(0, 0), new gPoint(1, 0)));
                doc.Model.Entities.AddItem(new vdInsert(doc, door, new gPoint(20, 0), 0.0, 1.0, 1.0, 1.0));
                s.Type("purge");
                Assert.Equal(new[] { false, true, false, true }, new[] { walls.Deleted, spare.Deleted, door.Deleted, window.Deleted });
            }
        }

        [Fact]
        public void ClipCopyThenPasteAddsCopiesAtThePastePoint()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("line", "0,10", "10,10", "");
                // "all" selects both lines, Enter ends the selection and 5,5 is the base point.
                s.Type("clipcopy", "all", "", "5,5");
                s.Type("clippaste", new gPoint(100, 0));
                Assert.Equal(0, s.Unanswered);
                vdInsert pasted = s.Doc.Model.Entities.OfType<vdInsert>().Single();
                // each copy lies from the clicked paste point (within a pixel) as its line from the base point 5,5
                vdLine[] lines = pasted.Explode().OfType<vdLine>().OrderBy(l => l.StartPoint.y).ToArray();
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                Assert.Equal(2, lines.Length);
                // Each line keeps its offset from 5,5. For example, 0,0 to 10,0 lies at -5,-5 to
                // 5,-5 from the base point, so from the paste point 100,0 it runs 95,-5 to 105,-5.
                // A pixel's tolerance covers the click being rounded to a whole pixel.
                Assert.True(lines[0].StartPoint.AreEqual(new gPoint(95, -5), pixel) && lines[0].EndPoint.AreEqual(new gPoint(105, -5), pixel));
                Assert.True(lines[1].StartPoint.AreEqual(new gPoint(95, 5), pixel) && lines[1].EndPoint.AreEqual(new gPoint(105, 5), pixel));
            }
        }

        /// <summary>Types file in the open save dialog and presses its Save button.</summary>
        static Action SaveAs(string file)
        {
            // Single throws when no DialogForm is open, or more than one, which fails the test at
            // once. The session runs this Action when a command waits, or a few idle ticks later.
            return delegate
            {
                Form form = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "DialogForm");
                object dialog = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = file;
                ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
            };
        }

        [Fact]
        public void StlOutOfATetrahedronHoldsItsFourTriangles()
        {
            string file = Path.Combine(Path.GetTempPath(), "tetra" + Guid.NewGuid().ToString("N") + ".stl");
            try
            {
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    string[] corners = { "0,0,0", "10,0,0", "0,10,0", "0,0,10" };
                    // Each triple orders its corners so that the right-hand-rule normal points out
                    // of the solid. For example, 0,2,1 gives (0,10,0)×(10,0,0) = (0,0,-100),
                    // pointing down from the base.
                    foreach (int[] f in new[] { new[] { 0, 2, 1 }, new[] { 0, 1, 3 }, new[] { 1, 2, 3 }, new[] { 0, 3, 2 } })
                        s.Type("3dface", corners[f[0]], corners[f[1]], corners[f[2]], "");
                    s.Type("merge");
                    // "all" and Enter select the merged solid, and SaveAs then answers the save
                    // dialog.
                    s.Type("stlout", "all", "", SaveAs(file));
                    Assert.Equal(0, s.Unanswered);
                }
                byte[] stl = File.ReadAllBytes(file);
                // A binary STL has an 80-byte header, then the triangle count as a 32-bit integer
                // at offset 80, then 50 bytes per triangle. Four triangles therefore make 84 + 4 ×
                // 50 = 284 bytes.
                Assert.Equal(4u, BitConverter.ToUInt32(stl, 80));
                Assert.Equal(84 + 4 * 50, stl.Length);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void DivideToPointsOfACircleGivesOnePointAtEachDivision()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "0,0", "10");
                // The click at 10,0 picks the circle at its rightmost point, and 4 gives points a
                // quarter turn apart.
                s.Type("dividetopoints", new gPoint(10, 0), "4");
                Assert.Equal(0, s.Unanswered);
                // the circle ends where it starts: four points, none twice
                Assert.Equal(new[] { "10,0", "0,10", "-10,0", "0,-10" }, s.Doc.Model.Entities.OfType<vdPoint>().Select(p => Math.Round(p.InsertionPoint.x, 6) + "," + Math.Round(p.InsertionPoint.y, 6)));
            }
        }

        [Fact]
        public void TheEvaluationNoticeShowsOnTheScreen()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // the licence stand-in refuses: the screen shows the notice at its top left over the empty drawing
                s.Framed.BaseControl.Refresh();
                // After the refresh, the render's memory bitmap is read, and its bottom right
                // pixel is taken as the background colour.
                System.Drawing.Bitmap screen = s.Doc.ActiveLayOut.Render.GraphicsContext.MemoryBitmap;
                int background = screen.GetPixel(screen.Width - 1, screen.Height - 1).ToArgb(), marked = 0;
                // Of the 1200 pixels in the top left strip, 100 wide and 12 high, more than 20
                // must differ from the background.
                for (int x = 0; x < 100; x++)
                    for (int y = 0; y < 12; y++)
                        if (screen.GetPixel(x, y).ToArgb() != background) marked++;
                Assert.True(marked > 20, marked + " pixels of the notice");
            }
        }
    }
}

/*
 * Tests of SimpleCAD's view commands and figure commands, each run in a fresh SimpleCadSession.
 * Typed commands are answered from the session's queue, and zoom to extents goes through Run,
 * which starts and stops the answer timer around the call. The resulting view size, view center or
 * entity geometry is then compared with values worked out by hand. ClickOn moves the real X
 * pointer with xdotool, so the scroll bars get true mouse messages. The thread test makes a
 * temporary folder current for the files its jobs write, and restores the old folder before
 * deleting it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, never in parallel, so the tests
    /// sharing this name don't draw at the same time.
    /// </summary>
    [Collection("GDI+ drawing")]
    public class SimpleCadViewAndFigureTests
    {
        [Fact]
        public void SplineThroughFourPointsIsAFittedCurve()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                int count = s.Doc.Model.Entities.Count;
                s.Type("spline", "0,0", "10,10", "20,0", "30,10", "", "", "");
                Assert.Equal(0, s.Unanswered);
                // The spline is taken as the last entity, and the next assert checks that it is
                // the only entity added.
                vdPolyline pl = (vdPolyline)s.Doc.Model.Entities[s.Doc.Model.Entities.Count - 1];
                Assert.Equal(count + 1, s.Doc.Model.Entities.Count);
                Assert.Equal(VdConstSplineFlag.SFlagFITTING, pl.SPlineFlag);
                gPoints pts = pl.GetSamplePoints(0, 0);
                Assert.True(pts.Count > 4);
                // the curve passes through each point it was given, and between them it bends
                Assert.True(pts.Any(p => p.Distance2D(new gPoint(10, 10)) < 1e-6));
                // The straight chord from 0,0 to 10,10 is y = x, so a sample between them lying
                // more than 0.1 off that line shows that the curve bends.
                Assert.True(pts.Any(p => p.x > 0 && p.x < 10 && System.Math.Abs(p.y - p.x) > 0.1));
            }
        }

        [Fact]
        public void SliceKeepsThePickedSide()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("sphere", "0,0", "10", "8", "4");
                // The sphere, centered at 0,0 with radius 10, is held here and checked after the
                // slice changes it in place.
                vdPolyface pf = (vdPolyface)s.Doc.Model.Entities[s.Doc.Model.Entities.Count - 1];
                // Zooming to extents brings the sphere into view, so the click at 10,0, on its
                // rim, picks it.
                s.Run(() => { s.Doc.CommandAction.Zoom("e", null, null); return true; });
                s.Type("slice", new gPoint(10, 0), "0,0", "5,0");
                Assert.Equal(0, s.Unanswered);
                Assert.NotEqual(0, pf.VertexList.Count);
                // What remains lies at x ≥ 0 within 1e-6 and still reaches past x 9, toward the
                // picked point 10,0.
                Assert.True(pf.VertexList.All(p => p.x > -1e-6));
                Assert.Contains(pf.VertexList, p => p.x > 9);
            }
        }

        [Fact]
        public void CutPolyfaceKeepsThePickedSide()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("sphere", "0,0", "10", "8", "4");
                vdPolyface pf = (vdPolyface)s.Doc.Model.Entities[s.Doc.Model.Entities.Count - 1];
                // The line along x = 0 is the cutter. It is drawn before zooming to extents, so
                // 0,18 is in view; that click lies on the line beyond the sphere's radius of 10,
                // so it picks the line and not the sphere.
                s.Type("line", "0,-20", "0,20", "");
                s.Run(() => { s.Doc.CommandAction.Zoom("e", null, null); return true; });
                s.Type("cutpolyface", new gPoint(10, 0), new gPoint(0, 18), "5,0");
                Assert.Equal(0, s.Unanswered);
                Assert.NotEqual(0, pf.VertexList.Count);
                Assert.True(pf.VertexList.All(p => p.x > -1e-6));
                Assert.Contains(pf.VertexList, p => p.x > 9);
            }
        }

        [Fact]
        public void ZoomScaleTwoDoublesThePicture()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // ViewSize is the view's extent in drawing units, so a zoom scale of 2 halves it
                // and shows the drawing twice as large.
                double size = s.Doc.ActiveLayOut.ViewSize;
                s.Run(() => { s.Doc.CommandAction.Zoom("s", null, null); return true; }, "2");
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(size / 2, s.Doc.ActiveLayOut.ViewSize, 9);
            }
        }

        [Fact]
        public void PanDragMovesTheViewByTheDrag()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                gPoint center = new gPoint(s.Doc.ActiveLayOut.ViewCenter);
                double d = s.Doc.ActiveLayOut.ViewSize / 4;
                // the drawing follows the mouse: the view's center moves back by the drag
                s.Type("pan", (System.Action)(() => s.Drag(new gPoint(0, 0), new gPoint(d, 0))), "");
                Assert.Equal(0, s.Unanswered);
                // The tolerance of d / 50 allows for the drag's ends being rounded to whole
                // pixels.
                Assert.Equal(center.x - d, s.Doc.ActiveLayOut.ViewCenter.x, d / 50);
                Assert.Equal(center.y, s.Doc.ActiveLayOut.ViewCenter.y, d / 50);
            }
        }

        [Fact]
        public void WalkMovesTheViewOnWAndEndsOnEscape()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,10", "");
                s.Run(() => { s.Doc.CommandAction.Zoom("e", null, null); return true; });
                // W is not Ctrl, Shift or Alt, so a held W reaches the control as a key down and
                // the character w, with no key up until Release. The wait answer is retried on
                // each tick until the view has shrunk below 90 percent.
                double size = s.Doc.ActiveLayOut.ViewSize;
                // W is held until the view has come nearer; the last answer is left when Escape ends the walk
                s.Type("walk", (System.Action)(() => s.Press(Keys.W, 'w', true)), (System.Func<bool>)(() => s.Doc.ActiveLayOut.ViewSize < size * 0.9),
                    (System.Action)(() => s.Release(Keys.W)), (System.Action)(() => s.Press(Keys.Escape)), (System.Action)(() => { }));
                // Escape ends the walk, so the last, empty Action is never taken: one answer
                // remains, and the overall action is the startup one again.
                Assert.Equal(1, s.Unanswered);
                Assert.True(s.Doc.ActiveLayOut.OverAllActiveAction.IsStartUpAction);
                Assert.True(s.Doc.ActiveLayOut.ViewSize < size * 0.9);
            }
        }

        [Fact]
        public void ThreadRendersTheDrawingInItsBitmapsAndReportsEachFinishedJob()
        {
            // A fresh temporary folder becomes the current one, so the files the jobs write land
            // there.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "thread" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            string cwd = System.Environment.CurrentDirectory;
            System.Environment.CurrentDirectory = dir;
            try
            {
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("line", "0,0", "10,10", "");
                    s.Run(() => { s.Doc.CommandAction.Zoom("e", null, null); return true; });
                    s.Type("thread");
                    // the jobs save D:\Trampa\Trampa2\<n>.bmp: here a file of that name in the current folder; each is read
                    // when its job has written it: the line runs corner to corner, so the middle pixel is drawn, not background
                    List<string> drawn = new List<string>();
                    // and each finished job is reported in the command line (OnThreadFinished)
                    System.Func<int> reports = () => SimpleCadSession.Field<TextBox>(s.Framed.CommandLine, "mHistory").Text.Split('\n').Count(l => l.Contains("RenderToGraphics (thread"));
                    // Waits up to 200 rounds of 50 ms, about 10 seconds, pumping messages so the
                    // jobs' reports reach the command line. It stops once 16 drawn bitmaps and 16
                    // reports are seen.
                    for (int wait = 0; wait < 200 && (drawn.Count < 16 || reports() < 16); wait++)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(50);
                        foreach (string file in System.IO.Directory.GetFiles(dir, "*.bmp"))
                            try
                            {
                                // A file counts as drawn when its pixel at 2,2 differs from its
                                // middle pixel. A file that can't be opened yet throws and is
                                // tried again in the next round.
                                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(file))
                                    if (!drawn.Contains(file) && bmp.GetPixel(2, 2) != bmp.GetPixel(bmp.Width / 2, bmp.Height / 2)) drawn.Add(file);
                            }
                            catch (System.Exception) { } // not written yet
                    }
                    Assert.Equal(16, drawn.Count);
                    Assert.Equal(16, reports());
                }
            }
            finally
            {
                // The old folder is made current first, so the temporary folder is no longer
                // current when it is deleted with its files.
                System.Environment.CurrentDirectory = cwd;
                System.IO.Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void FilletplOnAClosedFourCornerPolylineGivesFourArcs()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // "c" closes the polyline into the square 0,0 10,0 10,10 0,10.
                s.Type("polyline", "0,0", "10,0", "10,10", "0,10", "c");
                vdPolyline pl = (vdPolyline)s.Doc.Model.Entities[s.Doc.Model.Entities.Count - 1];
                s.Run(() => { s.Doc.CommandAction.Zoom("e", null, null); return true; });
                // the radius given by two points
                s.Type("filletpl", new gPoint(5, 0), "0,0", "2,0");
                Assert.Equal(0, s.Unanswered);
                // Each of the four corners becomes two vertices, one on each side, giving 8. The
                // vertex where each arc begins carries a bulge.
                Assert.Equal(8, pl.VertexList.Count);
                Assert.Equal(4, pl.VertexList.Count(v => v.Bulge != 0));
                // each corner is cut back by the radius on both sides
                Assert.Contains(pl.VertexList, v => v.Distance2D(new gPoint(0, 2)) < 1e-9);
                Assert.Contains(pl.VertexList, v => v.Distance2D(new gPoint(2, 0)) < 1e-9);
                Assert.Equal(VdConstPlineFlag.PlFlagCLOSE, pl.Flag);
            }
        }

        [Fact]
        public void MultilineThroughThreePoints()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                int count = s.Doc.Model.Entities.Count;
                // Three points and then Enter make one multiline.
                s.Type("multiline", "0,0", "10,0", "10,10", "");
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(count + 1, s.Doc.Model.Entities.Count);
                vdMultiline ml = (vdMultiline)s.Doc.Model.Entities[count];
                Assert.Equal(3, ml.VertexList.Count);
                // The third vertex is the point 10,10.
                Assert.Equal(10.0, ml.VertexList[2].y, 9);
            }
        }

        /// <summary>A left click of the real mouse at a point of a control, as on the screen; the program runs until done gives true.</summary>
        static void ClickOn(Control control, System.Drawing.Point at, System.Drawing.Point? dragTo, System.Func<bool> done)
        {
            // Both points are turned into screen coordinates. Without a drag, q equals p, so the
            // pointer is pressed and released in place.
            System.Drawing.Point p = control.PointToScreen(at), q = control.PointToScreen(dragTo ?? at);
            using (System.Diagnostics.Process x = System.Diagnostics.Process.Start("xdotool", string.Format("mousemove {0} {1} mousedown 1 mousemove {2} {3} mouseup 1", p.X, p.Y, q.X, q.Y))) x.WaitForExit();
            // Pumps messages for up to 200 rounds of 10 ms, about 2 seconds, and stops as soon as
            // done returns true.
            for (int i = 0; i < 200 && !done(); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        [Fact]
        public void TheScrollBarsPanTheViewAStepAnArrowAndAlongTheThumbDraggedAndGoBackToTheMiddle()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // A window from -10,-10 to 10,10 centers the view on 0,0. The step is one
                // twentieth of the view size, the pan the test expects from one arrow click.
                s.Type("zoom w", "-10,-10", "10,10");
                double step = s.Doc.ActiveLayOut.ViewSize / 20.0;
                // The down arrow is hit 5 pixels above the vertical bar's lower end, and the left
                // arrow 5 pixels in from the horizontal bar's left end. Each wait ends once the
                // center has moved half a step.
                ScrollBar v = s.Framed.ScrollableControl.Controls.OfType<VScrollBar>().Single(), h = s.Framed.ScrollableControl.Controls.OfType<HScrollBar>().Single();
                // the down arrow of the right bar pans the view down
                ClickOn(v, new System.Drawing.Point(v.Width / 2, v.Height - 5), null, () => s.Doc.ActiveLayOut.ViewCenter.y < -step / 2);
                Assert.Equal(-step, s.Doc.ActiveLayOut.ViewCenter.y, 9);
                Assert.Equal(0, s.Doc.ActiveLayOut.ViewCenter.x, 9);
                // the left arrow of the bottom bar pans it left
                ClickOn(h, new System.Drawing.Point(5, h.Height / 2), null, () => s.Doc.ActiveLayOut.ViewCenter.x < -step / 2);
                Assert.Equal(-step, s.Doc.ActiveLayOut.ViewCenter.x, 9);
                // the bottom bar's thumb dragged right pans it right
                ClickOn(h, new System.Drawing.Point(h.Width / 2, h.Height / 2), new System.Drawing.Point(h.Width / 2 + 40, h.Height / 2), () => s.Doc.ActiveLayOut.ViewCenter.x > step / 2);
                // The thumb, grabbed at the bar's middle, was dragged 40 pixels right. Only the
                // direction of the pan is checked, and the vertical pan stays at -step.
                Assert.True(s.Doc.ActiveLayOut.ViewCenter.x > step / 2);
                Assert.Equal(-step, s.Doc.ActiveLayOut.ViewCenter.y, 9);
                // Both bars' Value is 0 again after the pans.
                Assert.Equal(0, v.Value);
                Assert.Equal(0, h.Value);
            }
        }
    }
}

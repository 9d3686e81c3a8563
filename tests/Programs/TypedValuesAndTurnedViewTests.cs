/*
 * Drives SimpleCAD's command line through a SimpleCadSession and checks the figures it makes. Each
 * test types a sequence of inputs with Type: strings are typed, gPoints are clicked, and Action
 * delegates run between inputs to move the cursor. The model's entities are then read back.
 * Session gives a fixed view for the tests that need one, and the others set their own with "zoom
 * w". All tests share the "GDI+ drawing" xUnit collection, so they run one after another and not
 * in parallel with other tests in that collection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using Xunit;

namespace Tests.Programs
{
    /// <summary>Values typed and points given at SimpleCAD's prompts: lengths along the cursor, the offset side from the point given last, points clicked in a turned view.</summary>
    [Collection("GDI+ drawing")]
    public class TypedValuesAndTurnedViewTests
    {
        /// <summary>
        /// Builds a session whose view is centred on (25,0) with a ViewSize of 200, so the points
        /// used by the typed-length tests lie inside it. DoEvents lets the control process the new
        /// view before the first input.
        /// </summary>
        static SimpleCadSession Session()
        {
            SimpleCadSession s = new SimpleCadSession();
            s.Doc.ViewCenter = new gPoint(25, 0);
            s.Doc.ViewSize = 200;
            Application.DoEvents();
            return s;
        }

        [Fact]
        public void PolylineTakesATypedLengthAlongTheCursorAndARelativePointFromItsLastVertex()
        {
            using (SimpleCadSession s = Session())
            {
                // The Action moves the cursor to (50,0) after the first vertex, so the typed "10"
                // is taken as a length toward the cursor: (0,0) plus 10 along x gives (10,0).
                // "@0,5" is then relative to that vertex, giving (10,5), and the empty string ends
                // the command.
                s.Type("polyline", "0,0", (Action)(() => s.MoveTo(new gPoint(50, 0))), "10", "@0,5", "");
                vdPolyline pl = s.Doc.Model.Entities.OfType<vdPolyline>().Single();
                Assert.True(pl.VertexList[1].AreEqual(new gPoint(10, 0), 1e-6), pl.VertexList[1].ToString());
                Assert.True(pl.VertexList[2].AreEqual(new gPoint(10, 5), 1e-6), pl.VertexList[2].ToString());
            }
        }

        [Fact]
        public void PolylineArcOfATypedIncludedAngleInDegreesThenALineStraight()
        {
            using (SimpleCadSession s = Session())
            {
                // A 180° included angle from (10,0) to (10,10) is a half circle. Its bulge is
                // tan(180°/4) = 1 and sits on vertex 1, which starts the arc. After "Line", the
                // segment from vertex 2 to (0,10) is straight, so vertex 2's bulge is 0. The four
                // vertices are (0,0), (10,0), (10,10) and (0,10).
                s.Type("polyline", "0,0", "10,0", "Arc", "Angle", "180", "10,10", "Line", "0,10", "");
                Assert.Equal(0, s.Unanswered);
                vdPolyline pl = s.Doc.Model.Entities.OfType<vdPolyline>().Single();
                Assert.Equal(4, pl.VertexList.Count);
                Assert.Equal(1.0, pl.VertexList[1].Bulge, 9);
                Assert.Equal(0.0, pl.VertexList[2].Bulge, 9);
            }
        }

        [Fact]
        public void MoveTakesATypedLengthAlongTheCursor()
        {
            using (SimpleCadSession s = Session())
            {
                s.Type("line", "0,0", "10,0", "");
                // "all" then "" ends the selection, and "0,0" is the base point. The cursor is
                // then moved to (0,60), so "7" is a displacement of 7 along +y. The line's start
                // goes from (0,0) to (0,7), and the y > 6.99 check shows the direction came from
                // the cursor.
                s.Type("move", "all", "", "0,0", (Action)(() => s.MoveTo(new gPoint(0, 60))), "7");
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Single();
                Assert.Equal(7.0, line.StartPoint.Distance3D(new gPoint(0, 0)), 6);
                Assert.True(line.StartPoint.y > 6.99, line.StartPoint.ToString());
            }
        }

        [Fact]
        public void ALengthTypedWhileTrackingTheExtensionOfALineGoesAlongIt()
        {
            // A fresh session is used here because the window zoom below sets the view that this
            // test's pixel size depends on.
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("zoom w", "-5,-10", "30,10");
                s.Doc.OsnapMode = OsnapMode.END;
                // the cursor rests on the end of the line, then moves out along its extension
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                // The cursor first rests on the end point (10,0) to pick it up, then moves out to
                // x = 13 and x = 18, one and two pixels off the x axis. The 1e-9 check below shows
                // that the typed length is laid along the exact extension, not along the slightly
                // tilted cursor path.
                Action track = () => { s.MoveTo(new gPoint(10, 0)); s.MoveTo(new gPoint(13, pixel)); s.MoveTo(new gPoint(18, 2 * pixel)); };
                // "5" from the tracked point (10,0) along the extension gives (15,0) as the second
                // line's end point.
                s.Type("line", "0,5", track, "5", "");
                Assert.True(s.Doc.Model.Entities.OfType<vdLine>().Last().EndPoint.AreEqual(new gPoint(15, 0), 1e-9));
            }
        }

        [Fact]
        public void PointsClickedInAnIsometricViewLandOnThePlaneUnderTheCursor()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The view is turned with "vise" before zooming, so each clicked gPoint goes
                // through the turned view's pixel mapping. The two-pixel tolerance allows for the
                // click being rounded to a whole pixel.
                s.Type("view3d", "vise");
                s.Type("zoom w", "-10,-10", "50,40");
                s.Type("line", new gPoint(20, 0), new gPoint(40, 30), "");
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Single();
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                Assert.True(line.StartPoint.Distance3D(new gPoint(20, 0)) < 2 * pixel, line.StartPoint.ToString());
                Assert.True(line.EndPoint.Distance3D(new gPoint(40, 30)) < 2 * pixel, line.EndPoint.ToString());
            }
        }

        [Fact]
        public void TheViewCubesCompassRingLeavesTheCubeInItsMiddleUncovered()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // "wire" is typed before "vise", and the refreshed ActionBitmap is then read
                // inside the view cube's rectangle.
                s.Type("view3d", "wire");
                s.Type("view3d", "vise");
                s.Doc.ViewCube.Display = vdViewCube.ViewCubeDisplayFlags.CubeAndCompass;
                s.Framed.BaseControl.Refresh();
                Bitmap screen = s.Doc.ActiveLayOut.Render.GraphicsContext.ActionBitmap;
                Rectangle cube = s.Doc.ViewCube.ViewRect;
                Point c = new Point(cube.X + cube.Width / 2, cube.Y + cube.Height / 2);
                // the ring's colour is the one drawn most in the cube's area
                int back = screen.GetPixel(cube.X + 1, cube.Y + 1).ToArgb();
                int ring = (from x in Enumerable.Range(cube.X, cube.Width) from y in Enumerable.Range(cube.Y, cube.Height)
                            let p = screen.GetPixel(x, y).ToArgb() where p != back group p by p into g orderby g.Count() descending select g.Key).First();
                // Counts ring-coloured pixels in the 21×21 square around the cube's centre. The
                // limit 21*21/2 is 220 in integer division, so fewer than half the 441 pixels may
                // carry the ring's colour.
                int covered = (from x in Enumerable.Range(c.X - 10, 21) from y in Enumerable.Range(c.Y - 10, 21) where screen.GetPixel(x, y).ToArgb() == ring select x).Count();
                Assert.True(covered < 21 * 21 / 2, covered.ToString());
            }
        }
        [Fact]
        public void TheGridShowsThroughTheRenderWithoutLists()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // "nolist_2d" is typed first so the grid is drawn by the render without lists. The
                // grid button is a private field of the framed control, reached by reflection.
                s.Type("nolist_2d");
                s.Type("zoom w", "-2,-2", "12,8");
                SimpleCadSession.Field<ToolStripButton>(s.Framed, "mGridButton").PerformClick();
                s.Framed.BaseControl.Refresh();
                Bitmap screen = s.Doc.ActiveLayOut.Render.GraphicsContext.MemoryBitmap;
                // World (5,5) is mapped to a pixel, and the 3×3 neighbourhood around its rounded
                // position is searched for the grid colour, allowing for rounding by one pixel
                // either way.
                gPoint p = s.Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(new gPoint(5, 5));
                int grid = s.Doc.GlobalRenderProperties.GridColor.ToArgb();
                Assert.Contains(grid, from dx in new[] { -1, 0, 1 } from dy in new[] { -1, 0, 1 } select screen.GetPixel((int)Math.Round(p.x) + dx, (int)Math.Round(p.y) + dy).ToArgb());
            }
        }

        [Fact]
        public void LineTakesATypedLengthAlongTheCursor()
        {
            using (SimpleCadSession s = Session())
            {
                // As in the polyline test, the cursor at (50,0) gives the direction, so "10" ends
                // the line at (10,0) with length 10.
                s.Type("line", "0,0", (System.Action)delegate { s.MoveTo(new gPoint(50, 0)); }, "10", "");
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Last();
                Assert.Equal(10.0, line.Length(), 6);
                Assert.True(line.EndPoint.AreEqual(new gPoint(10, 0)), line.EndPoint.ToString());
            }
        }

        [Fact]
        public void HelixTakesATypedBaseRadiusWithTheCursorAway()
        {
            using (SimpleCadSession s = Session())
            {
                // The cursor is 50 units away at (0,0) when "10" is typed. The base radius must
                // come out as the typed 10 and not as the cursor's distance.
                s.Type("helix", "50,0", (System.Action)delegate { s.MoveTo(new gPoint(0, 0)); }, "10", "3", "10");
                Assert.Equal(10.0, s.Doc.Model.Entities.OfType<vdHelix>().Last().BaseRadius, 6);
            }
        }

        [Fact]
        public void OffGoesToTheSideOfTheDistanceClick()
        {
            // The same check runs once with the side click above the line (y = 10) and once below
            // it (y = -10). The offset of the line from (0,0) to (100,0) must land on that side,
            // as a single polyline from (0,y) to (100,y).
            foreach (double y in new[] { 10.0, -10.0 })
                using (SimpleCadSession s = Session())
                {
                    s.Type("line", "0,0", "100,0", "");
                    s.Type("off", new gPoint(50, 0), new gPoint(50, y));
                    Assert.Equal(0, s.Unanswered);
                    Box box = s.Doc.Model.Entities.OfType<vdPolyline>().Single().BoundingBox;
                    // the click lands on a pixel: within a fraction of a unit of y
                    Assert.True(box.Min.AreEqual(new gPoint(0, y), 0.2) && box.Max.AreEqual(new gPoint(100, y), 0.2), box.Min + " " + box.Max);
                }
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // a circle (radius 5), an arc (radius 3) and an ellipse (half axes 6 and 3) clicked inside, 3, 2 and 1
                // from the picks: radii 2 and 1, the ellipse's offset 10 wide, as offset's with 1 typed and inside clicked
                s.Type("circle", "30,5", "5");
                // The circle's edge at (35,5) is picked, and the click at (32,5) lies 3 toward the
                // centre, so the offset radius is 5 - 3 = 2 and its width is 4.
                s.Type("off", new gPoint(35, 5), new gPoint(32, 5));
                s.Type("arc", "20,12", "3", "0", "180");
                // The top of the arc at (20,15) is picked, and (20,13) lies 2 inside, so the
                // radius is 3 - 2 = 1. The half circle's width is then 2.
                s.Type("off", new gPoint(20, 15), new gPoint(20, 13));
                s.Type("ellipse", "10,0", "16,0", "3");
                // The ellipse spans x from 4 to 16. The pick at (16,0) with the click 1 inside
                // gives a curve about 12 - 2 = 10 wide, checked with a looser 0.4 tolerance.
                s.Type("off", new gPoint(16, 0), new gPoint(15, 0));
                // Here the distance 1 is typed, the ellipse is picked at (4,0), and the centre
                // (10,0) is clicked for the inside, so the width is again 10, checked within 0.05.
                // The widths are compared in the order the polylines were made.
                s.Type("offset", new gPoint(4, 0), "1", new gPoint(10, 0));
                double[] widths = s.Doc.Model.Entities.OfType<vdPolyline>().Select(p => p.BoundingBox.Width).ToArray();
                Assert.True(widths.Length == 4 && Math.Abs(widths[0] - 4) < 0.2 && Math.Abs(widths[1] - 2) < 0.2 && Math.Abs(widths[2] - 10) < 0.4 && Math.Abs(widths[3] - 10) < 0.05, string.Join(" ", widths));
            }
        }

        [Fact]
        public void PolylineTangentialArcGoesOnFromTheLine()
        {
            using (SimpleCadSession s = Session())
            {
                // from 10,0 heading along x to 20,10: a quarter circle turning left
                Assert.True(s.Type("polyline", "0,0", "10,0", "Arc", "T", "20,10", ""));
                Assert.Equal(0, s.Unanswered);
                vdPolyline pl = s.Doc.Model.Entities.OfType<vdPolyline>().Single();
                Assert.Equal(3, pl.VertexList.Count);
                Assert.Equal(System.Math.Tan(System.Math.PI / 8), pl.VertexList[1].Bulge, 9);
                Assert.True(pl.VertexList[2].AreEqual(new gPoint(20, 10), 1e-9), pl.VertexList[2].ToString());
            }
        }
    }
}

/*
 * Drives a SimpleCAD session with typed commands, mouse drags, key presses and clicks, and checks
 * how the layout's view direction changes. It covers the view3d vrot orbit, a Shift plus
 * middle-button drag made while a line command waits for points, and a click on the view cube's
 * top face. Each test keeps a copy of ViewDir before acting and compares it with the Degrees
 * helper, which counts a turn of more than 10 degrees as a rotation. Each session is disposed at
 * the end of its test.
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
    /// <summary>SimpleCAD's view turned with the mouse: the orbit of view3d vrot, Shift with the middle button, the view cube.</summary>
    [Collection("GDI+ drawing")]
    public class ViewRotationTests
    {
        /// <summary>The angle in degrees between two directions.</summary>
        static double Degrees(Vector a, Vector b)
        {
            // The cosine is clamped to [-1, 1] because rounding on near-parallel directions can
            // give, for example, 1.0000000002, and Math.Acos would return NaN for it. Equal
            // directions give 0 and opposite ones give 180.
            return Globals.RadiansToDegrees(Math.Acos(Math.Max(-1, Math.Min(1, (a.x * b.x + a.y * b.y + a.z * b.z) / a.Length / b.Length))));
        }

        [Fact]
        public void View3dVrotTurnsTheViewWithADragAndEscapeEndsItTurned()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                gPoint c = new gPoint(s.Doc.ActiveLayOut.ViewCenter);
                // A quarter of the view's height, so the drag from the view centre stays well
                // inside the drawing.
                double d = s.Doc.ActiveLayOut.ViewSize / 4;
                Vector before = new Vector(s.Doc.ActiveLayOut.ViewDir);
                // The drag and the Escape are given as the command's answers, in order. Unanswered
                // being 0 shows that each answer was taken.
                Assert.True(s.Type("view3d vrot", (Action)(() => s.Drag(c, new gPoint(c.x + d, c.y))), (Action)(() => s.Press(Keys.Escape))));
                Assert.Equal(0, s.Unanswered);
                // After Escape the layout is back at its start-up action, while the view stays
                // turned.
                Assert.True(s.Doc.ActiveLayOut.OverAllActiveAction.IsStartUpAction);
                Assert.True(Degrees(before, s.Doc.ActiveLayOut.ViewDir) > 10);
            }
        }

        [Fact]
        public void ShiftWithTheMiddleButtonTurnsTheViewAndTheCommandStillWaits()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                gPoint c = new gPoint(s.Doc.ActiveLayOut.ViewCenter);
                double d = s.Doc.ActiveLayOut.ViewSize / 4;
                Vector before = new Vector(s.Doc.ActiveLayOut.ViewDir);
                Vector turned = null;
                s.Type("line", (Action)(() =>
                {
                    // Shift is held as both the key and the modifier flag for the whole
                    // middle-button drag and released after it. The direction is read before the
                    // command takes its typed points.
                    s.Press(Keys.ShiftKey | Keys.Shift, hold: true);
                    s.Drag(c, new gPoint(c.x, c.y + d), MouseButtons.Middle);
                    s.Release(Keys.ShiftKey);
                    turned = new Vector(s.Doc.ActiveLayOut.ViewDir);
                }), "0,0", "10,0", "");
                Assert.Equal(0, s.Unanswered);
                Assert.True(Degrees(before, turned) > 10);
                // the line took the points typed after the turn
                Assert.True(s.Doc.Model.Entities.OfType<vdLine>().Single().EndPoint.AreEqual(new gPoint(10, 0)));
            }
        }

        [Fact]
        public void TheViewCubeShowsAtTheTopRightAndAClickOnItsTopFaceGivesTheTopView()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // Wire mode and then the vise view give the view from which the top face sits at
                // the position clicked below.
                s.Type("view3d", "wire");
                s.Type("view3d", "vise");
                Size size = s.Framed.BaseControl.ClientSize;
                Rectangle corner = new Rectangle(size.Width - 150, 0, 150, 150);
                // Refreshes the control, then counts the pixels in the corner square that differ
                // from the background sampled at the bottom middle.
                Func<int> drawn = delegate
                {
                    s.Framed.BaseControl.Refresh();
                    Bitmap screen = s.Doc.ActiveLayOut.Render.GraphicsContext.ActionBitmap;
                    Color bk = screen.GetPixel(size.Width / 2, size.Height - 1);
                    return (from x in Enumerable.Range(corner.X, corner.Width) from y in Enumerable.Range(corner.Y, corner.Height)
                            where screen.GetPixel(x, y) != bk select x).Count();
                };
                // The cube is off by default, so the corner must hold no drawn pixel.
                Assert.Equal(vdViewCube.ViewCubeDisplayFlags.None, s.Doc.ViewCube.Display);
                Assert.Equal(0, drawn());
                s.Doc.ViewCube.Display = vdViewCube.ViewCubeDisplayFlags.CubeAndCompass;
                Assert.True(drawn() > 1000);
                // seen from the south east the top face is the diamond around the middle of the upper third of the cube's area
                Rectangle cube = s.Doc.ViewCube.ViewRect;
                // The cube's area touches the control's right edge and top edge.
                Assert.Equal(new Point(size.Width, 0), new Point(cube.Right, cube.Top));
                gPoint pixel = new gPoint(cube.X + cube.Width / 2, cube.Y + cube.Height / 3);
                // The pixel goes to world coordinates through Pixel2Worldmatrix and then through
                // World2UserMatrix, so the click is given in the coordinates passed to the
                // session's Click.
                s.Click(s.Doc.World2UserMatrix.Transform(s.Doc.ActiveLayOut.Render.Pixel2Worldmatrix.Transform(pixel)));
                Assert.True(s.Doc.ActiveLayOut.ViewDir.AreEqual(new Vector(0, 0, 1)));
            }
        }
    }
}

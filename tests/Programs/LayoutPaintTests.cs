/*
 * Checks by reading pixels what SimpleCAD paints besides the figures: the grid, the clipped side,
 * the UCS axis and a handler's drawing. Screen repaints the control and returns the render's
 * memory bitmap. Around maps a world point through World2Pixelmatrix and gathers the 3×3 block of
 * pixels around it, and Drawn asks whether any of those nine has a given color. The one-pixel
 * margin absorbs rounding of the transformed point. The last test renders into its own bitmap
 * instead.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using Xunit;

namespace Tests.Programs
{
    /// <summary>What SimpleCAD's screen shows over and under the figures: the grid, the section clips, the UCS axis, a handler's drawing; and its pictures.</summary>
    [Collection("GDI+ drawing")]
    public class LayoutPaintTests
    {
        /// <summary>The screen as the control paints it.</summary>
        static Bitmap Screen(SimpleCadSession s)
        {
            // Refresh paints at once, so the memory bitmap shows the current state and not the
            // previous one.
            s.Framed.BaseControl.Refresh();
            return s.Doc.ActiveLayOut.Render.GraphicsContext.MemoryBitmap;
        }

        /// <summary>The colors of the screen pixels within one pixel of the world point.</summary>
        static Color[] Around(SimpleCadSession s, Bitmap screen, gPoint world)
        {
            gPoint p = s.Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(world);
            // The point must lie at least one pixel inside the bitmap, or GetPixel on a neighbour
            // throws.
            int x = (int)Math.Round(p.x), y = (int)Math.Round(p.y);
            return (from dx in new[] { -1, 0, 1 } from dy in new[] { -1, 0, 1 } select screen.GetPixel(x + dx, y + dy)).ToArray();
        }

        static bool Drawn(SimpleCadSession s, Bitmap screen, gPoint world, Color color)
        {
            // Colors are compared by ToArgb because Color equality also compares named state, so
            // Color.Yellow never equals a pixel read back.
            return Around(s, screen, world).Any(c => c.ToArgb() == color.ToArgb());
        }

        [Fact]
        public void TheGridButtonShowsTheGridPointsAtTheirSpacingAndOffRemovesThem()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("zoom w", "-2,-2", "12,8");
                Color grid = s.Doc.GlobalRenderProperties.GridColor;
                ToolStripButton button = SimpleCadSession.Field<ToolStripButton>(s.Framed, "mGridButton");
                // The first click turns the grid on and the second one, further down, turns it
                // off.
                button.PerformClick();
                Assert.True(s.Doc.GridMode);
                // spacing 1: a point at 5,5 and at 6,5, none between them
                Bitmap screen = Screen(s);
                Assert.True(Drawn(s, screen, new gPoint(5, 5), grid));
                Assert.True(Drawn(s, screen, new gPoint(6, 5), grid));
                // (5.5, 5.5) is halfway between grid points in both directions.
                Assert.False(Drawn(s, screen, new gPoint(5.5, 5.5), grid));
                button.PerformClick();
                // A fresh Screen call is needed so the bitmap shows the grid turned off.
                Assert.False(Drawn(s, Screen(s), new gPoint(5, 5), grid));
            }
        }

        [Fact]
        public void AfterClipTheSideCutAwayIsNotDrawnAndTheKeptSideIs()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "-100,0", "100,0", "");
                // A yellow pen lets Drawn find the line by color.
                s.Doc.Model.Entities.OfType<vdLine>().Single().PenColor = new vdColor(Color.Yellow);
                s.Type("zoom w", "-10,-5", "10,5");
                Assert.True(Drawn(s, Screen(s), new gPoint(-5, 0), Color.Yellow));
                // the clip keeps the side its direction points to: x above 0
                s.Type("clip", "0,0", "10,0");
                // No answers left over shows the clip took both points.
                Assert.Equal(0, s.Unanswered);
                Bitmap screen = Screen(s);
                Assert.False(Drawn(s, screen, new gPoint(-5, 0), Color.Yellow));
                Assert.True(Drawn(s, screen, new gPoint(5, 0), Color.Yellow));
            }
        }

        [Fact]
        public void TheUcsAxisIsDrawnAtTheOriginWhileShowUcsAxisIsOn()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("zoom w", "-10,-5", "10,5");
                Assert.True(s.Doc.ShowUCSAxis);
                // the red x axis runs right of the origin, a few pixels long
                Func<int> red = delegate
                {
                    Bitmap screen = Screen(s);
                    gPoint o = s.Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(new gPoint(0, 0));
                    // Scans a 30 × 5 pixel strip that starts 5 pixels right of the origin and
                    // spans two rows above and below it. It counts the clearly red pixels, with R
                    // above 150 and G and B below 80.
                    return (from x in Enumerable.Range((int)o.x + 5, 30) from y in Enumerable.Range((int)o.y - 2, 5)
                            let c = screen.GetPixel(x, y) where c.R > 150 && c.G < 80 && c.B < 80 select c).Count();
                };
                Assert.True(red() > 10);
                s.Doc.ShowUCSAxis = false;
                // red repaints through Screen, so setting the property is enough before counting
                // again.
                Assert.Equal(0, red());
            }
        }

        [Fact]
        public void AHandlerOfOnDrawOverAllDrawsOverTheView()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "-100,0", "100,0", "");
                s.Type("zoom w", "-10,-5", "10,5");
                s.Doc.OnDrawOverAll += delegate (object sender, vdRender render, ref bool cancel)
                {
                    // Push and pop come in pairs so the render's pen stack is as it was for later
                    // drawing.
                    render.PushPenstyle(new vdGdiPenStyle(Color.Magenta));
                    // The box spans x 2 to 4 and y -1 to 1, so all nine pixels around (3, 0) lie
                    // inside it.
                    render.DrawSolidBoundBox(null, new Box(new gPoint(2, -1), new gPoint(4, 1)));
                    render.PopPenstyle();
                };
                // the box covers the line
                Assert.All(Around(s, Screen(s), new gPoint(3, 0)), c => Assert.Equal(Color.Magenta.ToArgb(), c.ToArgb()));
            }
        }

        [Fact]
        public void RenderToBitmapShowsTheFiguresOfTheView()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "-100,0", "100,0", "");
                s.Doc.Model.Entities.OfType<vdLine>().Single().PenColor = new vdColor(Color.Yellow);
                s.Type("zoom w", "-10,-5", "10,5");
                using (Bitmap bmp = new Bitmap(200, 100))
                {
                    // The 20 by 10 window fills the 200 by 100 picture at 10 pixels per unit, so y
                    // = 0 is row 50. Pixels 20 and 180 are x = -8 and x = 8, and (100, 20) is 3
                    // units above the line.
                    s.Doc.ActiveLayOut.RenderToBitmap(bmp);
                    // the line crosses the middle of the picture, left to right
                    Assert.Equal(Color.Yellow.ToArgb(), bmp.GetPixel(20, 50).ToArgb());
                    Assert.Equal(Color.Yellow.ToArgb(), bmp.GetPixel(180, 50).ToArgb());
                    Assert.NotEqual(Color.Yellow.ToArgb(), bmp.GetPixel(100, 20).ToArgb());
                }
            }
        }
    }
}

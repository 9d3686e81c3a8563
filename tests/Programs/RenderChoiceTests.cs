/*
 * Switches SimpleCAD between its renders with typed commands. After each switch, the tests check
 * which render object is active and that the drawing still reaches the screen bitmap. The tests
 * share one line, 0,0 to 100,50, zoomed to the extents, and count non-background pixels in pixel
 * boxes mapped from world points.
 */
using System.Drawing;
using System.Linq;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using Xunit;

namespace Tests.Programs
{
    /// <summary>SimpleCAD's commands that choose the render the drawing is drawn with, typed in its command line.</summary>
    [Collection("GDI+ drawing")]
    public class RenderChoiceTests
    {
        // the pixels of the screen between two world points that are not its background
        static int Lit(SimpleCadSession s, gPoint min, gPoint max)
        {
            // The screen is the layout render's memory bitmap, and the world-to-pixel matrix maps
            // drawing coordinates onto it.
            Bitmap screen = s.Doc.ActiveLayOut.Render.GraphicsContext.MemoryBitmap;
            Matrix w2p = s.Doc.ActiveLayOut.Render.World2Pixelmatrix;
            gPoint p1 = w2p.Transform(min), p2 = w2p.Transform(max);
            // The bottom-right pixel is taken as the background colour.
            int back = screen.GetPixel(screen.Width - 1, screen.Height - 1).ToArgb(), lit = 0;
            // Pixel y grows downward, so max maps above min and the y loop runs from p2 to p1. The
            // one-pixel margin makes even a single point a 3-by-3 box.
            for (int x = (int)p1.x - 1; x <= (int)p2.x + 1; x++)
                for (int y = (int)p2.y - 1; y <= (int)p1.y + 1; y++)
                    if (screen.GetPixel(x, y).ToArgb() != back) lit++;
            return lit;
        }

        // the line from 0,0 to 100,50, zoomed to, lights the screen along its length
        static void AssertLineOnScreen(SimpleCadSession s)
        {
            // Each point (10i, 5i) for i from 1 to 9 lies on the line y = x/2, so the check
            // samples nine places along its length.
            for (int i = 1; i < 10; i++)
                Assert.True(Lit(s, new gPoint(10 * i, 5 * i), new gPoint(10 * i, 5 * i)) > 0, "no line at " + 10 * i + "," + 5 * i);
        }

        [Fact]
        public void Nolist2dDrawsTheLayoutThroughTheRenderWithoutLists()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("nolist_2d");
                s.Type("line", "0,0", "100,50", "");
                s.Type("zoom e");
                // The render is identified by its full type name.
                Assert.Equal("MiviTro.Render.vdrawglRender_nolist_2d", s.Doc.ActiveRender.GetType().FullName);
                // A non-zero context shows the render was set up before drawing.
                Assert.NotEqual(System.IntPtr.Zero, ((vdrawglRender)s.Doc.ActiveRender).vdContext);
                AssertLineOnScreen(s);
                // the evaluation notice stays at the top left, over what that render drew
                Bitmap screen = s.Doc.ActiveLayOut.Render.GraphicsContext.MemoryBitmap;
                // Pixels in the 100-by-12 top-left corner that differ from the bottom-right pixel
                // are counted, and more than 20 means something is drawn there.
                Assert.True(Enumerable.Range(0, 100).Sum(x => Enumerable.Range(0, 12).Count(y => screen.GetPixel(x, y) != screen.GetPixel(screen.Width - 1, screen.Height - 1))) > 20);
            }
        }

        [Fact]
        public void GlDrawsTheLayoutThroughOpenGLListWithoutAnOpenGLContext()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "100,50", "");
                s.Type("text", "10,30", "5", "0", "Hello");
                s.Type("zoom e");
                s.Type("gl");
                Assert.IsType<opengllist>(s.Doc.ActiveRender);
                Assert.NotEqual(System.IntPtr.Zero, ((vdrawglRender)s.Doc.ActiveRender).vdContext);
                AssertLineOnScreen(s);
                // its text too, as its vdrawglRender base draws it
                Box box = s.Doc.Model.Entities.OfType<vdText>().Single().BoundingBox;
                // The text's bounding box must light more than 20 pixels, not just one or two.
                Assert.True(Lit(s, box.Min, box.Max) > 20);
            }
        }

        [Fact]
        public void ListDrawsTheLayoutThroughItsOwnRenderAgain()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "100,50", "");
                s.Type("zoom e");
                s.Type("nolist");
                Assert.Equal("MiviTro.Render.vdrawglRender_nolist", s.Doc.ActiveRender.GetType().FullName);
                s.Type("list");
                // After "list" the active render is the layout's own render again, the same object
                // and not a copy.
                Assert.Same(s.Doc.ActiveLayOut.Render, s.Doc.ActiveRender);
                AssertLineOnScreen(s);
            }
        }
    }
}

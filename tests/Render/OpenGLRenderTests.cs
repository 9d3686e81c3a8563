/*
 * Exercises renderers that draw through a native context. An OpenGL 4 renderer, created by type
 * name, has no current OpenGL context, yet at EndDraw it still puts lines, a solid polygon and
 * display-list items into its bitmap. An action render draws text straight onto a shown form, and
 * drawing the same text again erases it. A text style draws a font file through its glyph outlines
 * and leaves family names to the renderer. Screen and Differences compare screen captures pixel by
 * pixel, and Place builds the matrix that sizes and positions text.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using Xunit;
using static Tests.Render.RenderTestHelpers;

namespace Tests.Render
{
    // mono's GDI+ (libgdiplus) is not safe to draw with from two threads at once: the drawing tests run one after another
    [Collection("GDI+ drawing")]
    public class OpenGLRenderTests
    {
        // an item of a display list that draws a line
        class LineItem : IRenderListItem
        {
            /// <summary>
            /// End points in world units, drawn in color.
            /// </summary>
            public gPoint p1, p2;
            public Color color;
            /// <summary>
            /// Counts Draw calls, so the test can see that the item is drawn each time DrawList is
            /// called.
            /// </summary>
            public int draws = 0;
            /// <summary>
            /// A fixed non-zero handle. The test checks that DrawList draws the item directly
            /// anyway.
            /// </summary>
            public IntPtr DrawingList { get { return new IntPtr(7); } }
            public Draw3DFlagEnum Draw3DFlag { get { return Draw3DFlagEnum.Default; } }
            public bool IsVisible() { return true; }
            /// <summary>
            /// Pushes its own pen and pops it again, so the renderer's pen is the same after each
            /// draw.
            /// </summary>
            public vdRender.DrawStatus Draw(vdRender render)
            {
                draws++;
                render.PushPenstyle(new vdGdiPenStyle(color));
                render.DrawLine(this, p1, p2);
                render.PopPenstyle();
                return vdRender.DrawStatus.Successed;
            }
            /// <summary>
            /// Reports no OpenGL primitives of its own, and its OnDrawOpenGLPrimitives does
            /// nothing.
            /// </summary>
            public bool SupportOpenGLPrimitives(IvdOpenGLRender openglrender) { return false; }
            public void OnDrawOpenGLPrimitives(IvdOpenGLRender openglrender) { }
            public uint PixelIDFlag { get { return 0; } }
        }

        [Fact]
        public void OpenGLRendererWithNoCurrentContextDrawsThroughTheEngineIntoTheBitmap()
        {
            Bitmap bmp = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.White);
            // The type is loaded by name from the render assembly, with a null original render.
            vdrawglRender r = CreateByName("vdShader.vdrawglRender_opengl_4", null);
            r.MemoryBitmap = bmp;
            SetView(r, 200, 100);

            r.StartDraw(true);
            Assert.True(r.Started);
            // locked for the drawing, but OpenGL has no current context to bind it to
            Assert.True(r.IsOpenGLRender);
            Assert.True(r.OpenGLRender.IsLockOpenGLContect());
            Assert.False(r.OpenGLRender.LockOpenGLContect());
            Assert.NotEqual(IntPtr.Zero, r.vdContext);

            r.PushPenstyle(new vdGdiPenStyle(Color.Red));
            r.DrawLine(null, new gPoint(10, 90), new gPoint(90, 90)); // pixel row 10
            r.PopPenstyle();
            r.PushPenstyle(new vdGdiPenStyle(Color.Blue));
            // The world square (110,20)-(150,60) in this 100-pixel-high view covers pixel rows
            // 40..80, so pixel (130,60) lies inside it.
            r.DrawSolidPolygon(null, Pts(110, 20, 150, 20, 150, 60, 110, 60), vdRender.PolygonType.polygonNormal);
            r.PopPenstyle();
            // an item of a list is drawn at once, each time, and no list is being recorded
            LineItem item = new LineItem { p1 = new gPoint(10, 30), p2 = new gPoint(90, 30), color = Color.Lime };
            Assert.Equal(0, r.DrawList(item));
            Assert.False(r.IsCreatingList);
            Assert.Equal(0, r.DrawList(item));
            Assert.Equal(2, item.draws);

            // The red line lies on pixel (50,10), yet the pixel is still white: the bitmap is
            // written only at EndDraw.
            Assert.True(Is(bmp.GetPixel(50, 10), Color.White));
            r.EndDraw();

            Assert.True(Is(bmp.GetPixel(50, 10), Color.Red));
            Assert.True(Is(bmp.GetPixel(130, 60), Color.Blue));
            Assert.True(Is(bmp.GetPixel(50, 70), Color.Lime));
            // Pixel (50,50) lies between the lime row 70 and the red row 10, and left of the
            // square, so nothing was drawn there.
            Assert.True(Is(bmp.GetPixel(50, 50), Color.White));
        }

        /// <summary>
        /// Reads the numbers as x,y pairs: Pts(1,2,3,4) gives (1,2) and (3,4). It expects an even
        /// count.
        /// </summary>
        static gPoints Pts(params double[] xy)
        {
            gPoints pts = new gPoints();
            for (int i = 0; i < xy.Length; i += 2) pts.Add(new gPoint(xy[i], xy[i + 1]));
            return pts;
        }

        // text of the given height placed at x, y
        static MiviTro.Geometry.Matrix Place(double height, double x, double y)
        {
            // Scale first, then move: the text's unit height becomes height, and its origin lands
            // on (x, y). For Place(50,10,20), the origin goes to world (10,20).
            MiviTro.Geometry.Matrix m = new MiviTro.Geometry.Matrix();
            m.ScaleMatrix(height, height, height);
            m.TranslateMatrix(x, y, 0);
            return m;
        }

        static Bitmap Screen(Rectangle r)
        {
            // Copies a screen rectangle into a new 32bpp bitmap, with the rectangle's location
            // mapped to the bitmap's (0,0).
            Bitmap b = new Bitmap(r.Width, r.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(b)) g.CopyFromScreen(r.Location, Point.Empty, r.Size);
            return b;
        }

        /// <summary>
        /// Counts the pixels whose ARGB values differ, walking a's size. Both callers pass captures
        /// of the same rectangle.
        /// </summary>
        static int Differences(Bitmap a, Bitmap b)
        {
            int n = 0;
            for (int y = 0; y < a.Height; y++)
                for (int x = 0; x < a.Width; x++)
                    if (a.GetPixel(x, y).ToArgb() != b.GetPixel(x, y).ToArgb()) n++;
            return n;
        }

        [Fact]
        public void ActionRenderScreenDrawsTextOutlinesOnTheScreenAndAgainToEraseThem()
        {
            using (Form form = new Form())
            {
                // The form is put at the screen's origin, so the screen area captured below falls
                // over its client area.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(0, 0);
                form.ClientSize = new Size(300, 150);
                form.BackColor = Color.White;
                form.Show();
                // Lets the form paint its white background before the first capture.
                Application.DoEvents();

                BitmapWrapper context = new BitmapWrapper();
                context.Create(form, null, Color.White);
                vdRender controlRender = new GDIPlusRender(null);
                controlRender.GlobalProperties.GraphicsContext = context;
                SetView(controlRender, 300, 150);
                ActionRenderScreen ar = new ActionRenderScreen(controlRender);
                SetView(ar, 300, 150);
                ar.StartDraw(true);
                Assert.True(ar.Started);

                // text 40 units high from world (20,60): screen pixels x 20.., y about 50..90
                ar.PushMatrix(Place(40, 20, 60));
                grTextStyle style = new grTextStyle("DejaVu Sans");
                Rectangle area = new Rectangle(20, 45, 150, 50);
                // Captured after StartDraw and before any text, so it is the reference for both
                // comparisons.
                Bitmap before = Screen(area);
                ar.DrawString(null, style, null, "HI", null);
                Bitmap drawn = Screen(area);
                // More than 20 changed pixels shows that the outlines reached the screen itself.
                Assert.True(Differences(before, drawn) > 20);
                // reversible lines: the same text drawn again takes them off the screen
                ar.DrawString(null, style, null, "HI", null);
                Assert.Equal(0, Differences(before, Screen(area)));
                ar.PopMatrix();
                ar.EndDraw();
            }
        }

        [Fact]
        public void TextStyleDrawsAFontFileThroughItsGlyphOutlinesAndLeavesOtherFontsToTheRenderer()
        {
            // Takes the first DejaVuSans.ttf found under /usr/share/fonts. First throws if there
            // is none, and the test fails.
            string file = Directory.GetFiles("/usr/share/fonts", "DejaVuSans.ttf", SearchOption.AllDirectories).First();
            Bitmap bmp = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.White);
            GDIPlusRender r = new GDIPlusRender(null);
            r.MemoryBitmap = bmp;
            r.graphics = Graphics.FromImage(bmp);
            SetView(r, 200, 100);
            r.StartDraw(true);
            r.PushPenstyle(new vdGdiPenStyle(Color.Red));
            // the ascent 50 units high, the baseline at world y 20 (pixel row 80), from x 10
            r.PushMatrix(Place(50, 10, 20));

            grTextStyle family = new grTextStyle("DejaVu Sans");
            // A style made from a family name draws nothing through either path and returns false
            // both times. Pixel (20,60) stays white.
            Assert.False(family.DrawTTFString(null, r, null, "I"));
            Assert.False(family.DrawSHXString(null, r, null, "I"));
            Assert.True(Is(bmp.GetPixel(20, 60), Color.White));

            // The same glyph, now through a style built from the font file's path. It refuses the
            // SHX path and draws through the TTF path.
            grTextStyle ttf = new grTextStyle(file);
            Assert.False(ttf.DrawSHXString(null, r, null, "I"));
            Assert.True(ttf.DrawTTFString(null, r, null, "I"));
            r.PopMatrix();
            r.EndDraw();

            // the outline of the I: its left edge a few pixels right of x 10, from the baseline
            // (row 80) up to the cap height, below row 30; nothing under the baseline
            int[] rows = Enumerable.Range(0, 100).Where(y => Enumerable.Range(0, 200).Any(x => Is(bmp.GetPixel(x, y), Color.Red))).ToArray();
            int[] cols = Enumerable.Range(0, 200).Where(x => Enumerable.Range(0, 100).Any(y => Is(bmp.GetPixel(x, y), Color.Red))).ToArray();
            // The baseline at world y 20 is pixel row 100 - 20 = 80, allowing one pixel either
            // way.
            Assert.InRange(rows.Max(), 79, 81);
            // A full 50-unit ascent would reach row 30. The I's cap is lower, so its top must fall
            // between rows 30 and 45.
            Assert.InRange(rows.Min(), 30, 45);
            Assert.InRange(cols.Min(), 11, 20);
            Assert.InRange(cols.Max(), 15, 30);
        }
    }
}

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using Xunit;

namespace Tests.Render
{
    public class GlRenderTests
    {
        static bool Is(Color c, Color want)
        {
            return c.R == want.R && c.G == want.G && c.B == want.B;
        }

        // a w x h pixel view of world x 0..w, y 0..h, one unit a pixel, y upwards
        static void SetView(vdRender r, int w, int h)
        {
            r.Width = w;
            r.Height = h;
            r.ViewCenter = new gPoint(w / 2.0, h / 2.0);
            r.ViewSize = h;
            r.Init();
        }

        // the program picks the vdgl renderers by name (CustomRenderTypeName "nolist_2d")
        static vdrawglRender CreateByName(string typeName, vdRender original)
        {
            Type t = typeof(vdRender).Assembly.GetType(typeName, true);
            return (vdrawglRender)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { original }, null);
        }

        static vdrawglRender Start2d(Bitmap bmp)
        {
            using (Graphics g = Graphics.FromImage(bmp)) g.Clear(Color.White);
            vdrawglRender r = CreateByName("MiviTro.Render.vdrawglRender_nolist_2d", null);
            r.MemoryBitmap = bmp;
            SetView(r, bmp.Width, bmp.Height);
            r.StartDraw(true);
            Assert.True(r.Started);
            Assert.NotEqual(IntPtr.Zero, r.vdContext);
            return r;
        }

        static gPoints Pts(params double[] xy)
        {
            gPoints pts = new gPoints();
            for (int i = 0; i < xy.Length; i += 2) pts.Add(new gPoint(xy[i], xy[i + 1]));
            return pts;
        }

        [Fact]
        public void Nolist2dDrawsLinesAndSolidPolygonsThroughItsContextIntoTheBitmap()
        {
            Bitmap bmp = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            vdrawglRender r = Start2d(bmp);

            // a horizontal line at world y 90 is pixel row 10
            r.PushPenstyle(new vdGdiPenStyle(Color.Red));
            r.DrawLine(null, new gPoint(10, 90), new gPoint(90, 90));
            r.PopPenstyle();

            // the square world (110,20)-(150,60) covers pixel columns 110..150, rows 40..80
            r.PushPenstyle(new vdGdiPenStyle(Color.Blue));
            r.DrawSolidPolygon(null, Pts(110, 20, 150, 20, 150, 60, 110, 60), vdRender.PolygonType.polygonNormal);
            r.PopPenstyle();

            // nothing reaches the bitmap before EndDraw lays the context's pixels over it
            Assert.True(Is(bmp.GetPixel(50, 10), Color.White));
            r.EndDraw();

            Assert.True(Is(bmp.GetPixel(50, 10), Color.Red));
            Assert.True(Is(bmp.GetPixel(130, 60), Color.Blue));
            Assert.True(Is(bmp.GetPixel(50, 60), Color.White));
            Assert.Equal(vdRender.Mode.Wire2d, r.RenderMode);
        }

        [Fact]
        public void ActionRenderDrawsARubberLineOverTheDrawingAndTheNextFrameStartsClean()
        {
            using (Control control = new Control())
            {
                control.ClientSize = new Size(200, 100);
                BitmapWrapper context = new BitmapWrapper();
                context.Create(control, null, Color.White);
                vdRender controlRender = new GDIPlusRender(null);
                controlRender.GlobalProperties.GraphicsContext = context;
                SetView(controlRender, 200, 100);
                // the drawing: a blue line at pixel row 50
                using (Pen pen = new Pen(Color.Blue)) context.MemoryGraphics.DrawLine(pen, 0, 50, 199, 50);

                ActionWrapperRender ar = new ActionWrapperRender(controlRender);
                SetView(ar, 200, 100);
                ar.PushPenstyle(new vdGdiPenStyle(Color.Red));

                ar.StartDraw(true);
                Assert.True(ar.Started);
                ar.DrawLine(null, new gPoint(20, 90), new gPoint(20, 10)); // pixel column 20, rows 10..90
                ar.EndDraw();

                Bitmap frame = context.ActionBitmap;
                Assert.True(Is(frame.GetPixel(20, 30), Color.Red));
                Assert.True(Is(frame.GetPixel(100, 50), Color.Blue));
                // the drawing itself is not touched
                Assert.True(Is(context.MemoryBitmap.GetPixel(20, 30), Color.White));

                // the mouse moved: the next frame starts again from the drawing
                ar.StartDraw(true);
                ar.DrawLine(null, new gPoint(60, 90), new gPoint(60, 10));
                ar.EndDraw();
                Assert.True(Is(frame.GetPixel(20, 30), Color.White));
                Assert.True(Is(frame.GetPixel(60, 30), Color.Red));
                ar.PopPenstyle();
            }
        }

        [Fact]
        public void ActionRenderRefusesToSwitchScreenModeWhileLockedAndCountsScreenItems()
        {
            using (Control control = new Control())
            {
                control.ClientSize = new Size(100, 100);
                BitmapWrapper context = new BitmapWrapper();
                context.Create(control, null, Color.White);
                vdRender controlRender = new GDIPlusRender(null);
                controlRender.GlobalProperties.GraphicsContext = context;
                ActionWrapperRender ar = new ActionWrapperRender(controlRender);
                SetView(ar, 100, 100);

                ar.StartDraw(true);
                Assert.True(ar.IsLock);
                // locked: the previous mode comes back and the mode stays
                Assert.False(ar.SetScreenMode(true));
                Assert.Same(context.ActionBitmap, ar.MemoryBitmap);
                ar.EndDraw();

                Assert.False(ar.SetScreenMode(true));
                Assert.Same(context.ScreenBitmap, ar.MemoryBitmap);
                ar.StartDraw(true);
                ar.DrawLine(null, new gPoint(10, 10), new gPoint(90, 90));
                ar.DrawLine(null, new gPoint(10, 90), new gPoint(90, 10));
                ar.EndDraw();
                Assert.Equal(2, ar.ScreenItemsDraw);
                Assert.NotEqual(Color.White.ToArgb(), context.ScreenBitmap.GetPixel(50, 50).ToArgb());

                // ClearScreen puts the drawing back and forgets the items
                ar.ClearScreen();
                Assert.Equal(0, ar.ScreenItemsDraw);
                Assert.True(Is(context.ScreenBitmap.GetPixel(50, 50), Color.White));
            }
        }

        [Fact]
        public void Nolist2dPolyfaceHidesNegativeEdgesUsesPaletteStylesAndRestoresThePen()
        {
            Bitmap bmp = new Bitmap(100, 100, PixelFormat.Format32bppArgb);
            vdrawglRender r = Start2d(bmp);
            SystemPalette palette = new SystemPalette();
            palette.AddItem(new vdGdiPenStyle(Color.Red));
            r.Palette = palette;
            vdGdiPenStyle pen = new vdGdiPenStyle(Color.Green);
            r.PushPenstyle(pen);

            // one quad 10..90 with style 0; -3 hides the edge from vertex 3 to vertex 4 (the top)
            gPoints verts = Pts(10, 10, 90, 10, 90, 90, 10, 90);
            Int32Array faces = new Int32Array();
            foreach (int v in new int[] { 1, 2, -3, 4, 0 }) faces.AddItem(v);
            r.DrawPolyface(null, faces, verts);
            Assert.Same(pen, r.PenStyle);

            // a triangle given with its fourth index equal to the third, in the current pen
            gPoints tri = Pts(20, 40, 80, 40, 50, 70);
            Int32Array tface = new Int32Array();
            foreach (int v in new int[] { 1, 2, 3, 3, -1 }) tface.AddItem(v);
            r.DrawPolyface(null, tface, tri);
            r.EndDraw();

            Assert.True(Is(bmp.GetPixel(50, 90), Color.Red));   // bottom edge, world y 10
            Assert.True(Is(bmp.GetPixel(90, 50), Color.Red));   // right edge
            Assert.True(Is(bmp.GetPixel(50, 10), Color.White)); // hidden top edge, world y 90
            Assert.True(Is(bmp.GetPixel(50, 60), Color.Green)); // triangle base, world y 40
            Assert.True(Is(bmp.GetPixel(50, 50), Color.White)); // faces are wire in 2d
        }
    }
}

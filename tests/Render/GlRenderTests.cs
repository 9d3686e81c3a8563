using System;
using System.Drawing;
using System.Drawing.Imaging;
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
    public class GlRenderTests
    {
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
        public void ClearPaintsTheBackgroundUnderTheItemsAndTheText()
        {
            // as the forms' previews draw: the bitmap and its graphics, cleared to the palette's background
            Bitmap bmp = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            vdrawglRender r = Start2d(bmp);
            r.graphics = Graphics.FromImage(bmp);
            r.Clear(Color.Black);
            r.PushPenstyle(new vdGdiPenStyle(Color.Red));
            r.DrawLine(null, new gPoint(10, 90), new gPoint(90, 90));
            Matrix m = new Matrix();
            m.ScaleMatrix(40, 40, 1);
            m.TranslateMatrix(120, 20, 0);
            r.PushMatrix(m);
            r.DrawString(null, new grTextStyle("DejaVu Sans"), null, "H", null);
            r.PopMatrix();
            r.PopPenstyle();
            r.EndDraw();
            r.graphics.Dispose();

            Assert.True(Is(bmp.GetPixel(50, 10), Color.Red));
            Assert.True(Is(bmp.GetPixel(50, 50), Color.Black));
            Assert.True(Is(bmp.GetPixel(5, 95), Color.Black));
            int red = 0;
            for (int x = 118; x <= 160; x++)
                for (int y = 38; y <= 81; y++)
                    if (Is(bmp.GetPixel(x, y), Color.Red)) red++;
            Assert.True(red > 150, "text pixels: " + red);
        }

        [Fact]
        public void AViewportAreaAtUpperLeftCountsThePixelsOfTheControl()
        {
            // the layout: a 200x100 control, world = pixel with y upwards
            Bitmap control = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(control)) g.Clear(Color.White);
            vdRender layout = new GDIPlusRender(null);
            SetView(layout, 200, 100);

            // a viewport's area of 80x40 pixels at (100,50) of the control, its world (0,0) in the
            // middle, drawn into the control's bitmap
            vdrawglRender vport = CreateByName("MiviTro.Render.vdrawglRender_nolist_2d", layout);
            vport.MemoryBitmap = control;
            vport.UpperLeft = new Point(100, 50);
            vport.Width = 80;
            vport.Height = 40;
            vport.ViewCenter = new gPoint(0, 0);
            vport.ViewSize = 40;
            vport.Init();
            gPoint p = vport.World2Pixelmatrix.Transform(new gPoint(0, 0, 0));
            Assert.Equal(140, p.x, 9); Assert.Equal(70, p.y, 9);
            Assert.True(vport.Contains(new Point(150, 60)));
            Assert.False(vport.Contains(new Point(10, 10)));
            // as the actions take the layout's points into a viewport: through the common pixels
            gPoint w = (layout.World2Pixelmatrix * vport.Pixel2Worldmatrix).Transform(new gPoint(140, 30, 0));
            Assert.Equal(0, w.x, 9); Assert.Equal(0, w.y, 9);

            vport.StartDraw(true);
            vport.PushPenstyle(new vdGdiPenStyle(Color.Red));
            vport.DrawLine(null, new gPoint(-30, 0), new gPoint(30, 0));
            vport.PopPenstyle();
            vport.EndDraw();
            Assert.True(Is(control.GetPixel(140, 70), Color.Red));
            Assert.True(Is(control.GetPixel(40, 20), Color.White));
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

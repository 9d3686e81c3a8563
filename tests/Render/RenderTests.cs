/*
 * Checks GDI+ based renderers pixel by pixel on small bitmaps. The tests cover: lines, a solid
 * polygon and text in a bitmap render; a viewport render that draws at its upper left and
 * refreshes only its own area; the world-to-pixel matrix with the matrix and pen stacks; drawing
 * without a memory bitmap; dashed line types and line weights; a clip perigram; text alignment
 * under a stretching matrix; and the drawing timer. Most tests use SetView, which maps world x
 * 0..w and y 0..h one to one onto pixels with y upwards, so world y becomes pixel row h - y.
 * Drawing runs between StartDraw and EndDraw, with each pen pushed and popped around its items,
 * and pixels are read only after EndDraw.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using MiviTro.Geometry;
using MiviTro.Render;
using Xunit;
using static Tests.Render.RenderTestHelpers;

namespace Tests.Render
{
    // mono's GDI+ (libgdiplus) is not safe to draw with from two threads at once: the drawing tests run one after another
    [Collection("GDI+ drawing")]
    public class RenderTests
    {
        [Fact]
        public void BitmapRenderFillsThePixelsOfLinesPolygonAndText()
        {
            Bitmap bmp = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            // The null original means the render takes its view only from SetView.
            BitmapRenderEx r = new BitmapRenderEx(null);
            r.MemoryBitmap = bmp;
            r.graphics = Graphics.FromImage(bmp);
            SetView(r, 200, 100);
            r.StartDraw(false);
            Assert.True(r.Started);
            // Clears to white, so every pixel left unpainted can be compared with White.
            r.Clear(Color.White, false);

            // a horizontal line at world y 90 is pixel row 10
            r.PushPenstyle(new vdGdiPenStyle(Color.Red));
            r.DrawLine(null, new gPoint(10, 90), new gPoint(90, 90));
            r.PopPenstyle();

            // the square world (10,20)-(40,50) covers pixel columns 10..40, rows 50..80
            r.PushPenstyle(new vdGdiPenStyle(Color.Blue));
            gPoints square = new gPoints();
            square.Add(new gPoint(10, 20)); square.Add(new gPoint(40, 20));
            square.Add(new gPoint(40, 50)); square.Add(new gPoint(10, 50));
            r.DrawSolidPolygon(null, square, vdRender.PolygonType.polygonNormal);
            r.PopPenstyle();

            // "H" 40 units high with its baseline at world (120,20): pixel rows 40..80
            r.PushPenstyle(new vdGdiPenStyle(Color.Lime));
            // Scale 40, then move to (120,20): the text's unit height becomes 40 units, and its
            // origin lands on world (120,20), which is pixel (120,80).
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
            // Row 13 lies three pixels below the line and must stay white, and x 95 lies past the
            // line's end at x 90.
            Assert.True(Is(bmp.GetPixel(50, 13), Color.White));
            Assert.True(Is(bmp.GetPixel(95, 10), Color.White));

            Assert.True(Is(bmp.GetPixel(25, 65), Color.Blue));
            // Pixel (12,52) is just inside the square's top left corner at pixel (10,50). Pixel
            // (45,65) is right of the square, and (25,45) is above it.
            Assert.True(Is(bmp.GetPixel(12, 52), Color.Blue));
            Assert.True(Is(bmp.GetPixel(45, 65), Color.White));
            Assert.True(Is(bmp.GetPixel(25, 45), Color.White));

            int inside = 0, outside = 0;
            for (int x = 100; x < 200; x++)
                for (int y = 0; y < 100; y++)
                {
                    Color c = bmp.GetPixel(x, y);
                    // A pixel counts as text when it is mostly green, which lets anti-aliased
                    // edges count. Any such pixel outside the box (118..160, 38..81) fails the
                    // test.
                    if (c.G > 128 && c.R < 128 && c.B < 128)
                    {
                        if (x >= 118 && x <= 160 && y >= 38 && y <= 81) inside++; else outside++;
                    }
                }
            Assert.True(inside > 150, "text pixels: " + inside);
            Assert.Equal(0, outside);
            // the bar of the H, between the stems, runs from 711 to 881 of the font's 1901 units of ascent over the baseline: rows 62 to 64
            Assert.True(Is(bmp.GetPixel(134, 63), Color.Lime));
        }

        [Fact]
        public void AViewportsBitmapRenderDrawsAtItsPlaceAndRefreshesOnlyItsArea()
        {
            // as the selection action makes its render: from the viewport's render, with a bitmap
            // of the control's size
            vdRender vport = new GDIPlusRender(null);
            // The viewport sits at (100,50) of the control, and SetView makes it 80x40 pixels over
            // world x 0..80, y 0..40.
            vport.UpperLeft = new Point(100, 50);
            SetView(vport, 80, 40);
            // Built from the viewport's render, but drawing into a control-sized 200x100 bitmap.
            // Init is called again once the bitmap is set.
            BitmapRenderEx r = new BitmapRenderEx(vport);
            r.MemoryBitmap = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            r.graphics = Graphics.FromImage(r.MemoryBitmap);
            r.Init();
            r.StartDraw(false);
            r.Clear(Color.White, false);
            // world (10,30) is pixel (110,60) of the control
            r.PushPenstyle(new vdGdiPenStyle(Color.Red));
            // World (10,30) is viewport pixel (10, 40 - 30 = 10), which is control pixel (110,60).
            // So the line covers columns 110..170 of row 60, and (140,60) is red.
            r.DrawLine(null, new gPoint(10, 30), new gPoint(70, 30));
            r.PopPenstyle();
            r.EndDraw();
            Assert.True(Is(r.MemoryBitmap.GetPixel(140, 60), Color.Red));

            Bitmap control = new Bitmap(200, 100, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(control))
            {
                g.Clear(Color.Blue);
                // Refresh copies only the viewport's area, columns 100..180 and rows 50..90. Pixel
                // (105,55) takes the white of the cleared bitmap, and (50,20) outside keeps the
                // blue.
                r.Refresh(g);
            }
            r.graphics.Dispose();
            Assert.True(Is(control.GetPixel(140, 60), Color.Red));
            Assert.True(Is(control.GetPixel(105, 55), Color.White));
            Assert.True(Is(control.GetPixel(50, 20), Color.Blue));
        }

        class PenLog : GDIPlusRender
        {
            /// <summary>
            /// Holds the colour of the pen that was current before the last change.
            /// </summary>
            public Color Previous = Color.Empty;
            public PenLog() : base(null) { }
            /// <summary>
            /// Called on each pen change with the pen that was current before it.
            /// </summary>
            public override void PenStyleChanged(vdGdiPenStyle previousPen) { Previous = previousPen.color; }
        }

        [Fact]
        public void ViewMatrixMapsWorldToPixelAndMatrixAndPenStacksRestore()
        {
            PenLog r = new PenLog();
            r.Width = 200;
            r.Height = 100;
            r.ViewCenter = new gPoint(0, 0);
            r.ViewSize = 10;
            r.Init();
            // A view size of 10 units over a height of 100 pixels gives 0.1 units per pixel.
            Assert.Equal(0.1, r.PixelSize, 9);
            gPoint p = r.World2Pixelmatrix.Transform(new gPoint(0, 0, 0));
            Assert.Equal(100, p.x, 9); Assert.Equal(50, p.y, 9);
            p = r.World2Pixelmatrix.Transform(new gPoint(5, 5, 0));
            // World (5,5) lies 50 pixels right of and 50 pixels above the centre (100,50), which
            // is pixel (150,0).
            Assert.Equal(150, p.x, 9); Assert.Equal(0, p.y, 9);

            Matrix m = new Matrix();
            m.TranslateMatrix(1, 2, 0);
            r.PushMatrix(m);
            p = r.World2Pixelmatrix.Transform(new gPoint(0, 0, 0));
            // The pushed move (1,2) shifts world (0,0) by 10 pixels right and 20 pixels up: from
            // (100,50) to (110,30).
            Assert.Equal(110, p.x, 9); Assert.Equal(30, p.y, 9);
            r.PopMatrix();
            p = r.World2Pixelmatrix.Transform(new gPoint(0, 0, 0));
            Assert.Equal(100, p.x, 9); Assert.Equal(50, p.y, 9);
            // a pop with nothing pushed keeps the matrix
            r.PopMatrix();
            Assert.True(r.CurrentMatrix.IsUnitMatrix());

            // moving the view moves the pixels
            r.ViewCenter = new gPoint(5, 0);
            p = r.World2Pixelmatrix.Transform(new gPoint(5, 0, 0));
            Assert.Equal(100, p.x, 9);

            // the layout keeps its view matrix as the render's CurrentMatrix: world (10,0) at view (0,0)
            r.ViewCenter = new gPoint(0, 0);
            Matrix view = new Matrix();
            view.TranslateMatrix(-10, 0, 0);
            // With CurrentMatrix moving by -10, world (10,0) becomes view (0,0) and lands on the
            // centre pixel (100,50).
            r.CurrentMatrix = view;
            p = r.World2Pixelmatrix.Transform(new gPoint(10, 0, 0));
            Assert.Equal(100, p.x, 9); Assert.Equal(50, p.y, 9);
            // an action draws its rubber lines in view coordinates
            r.PushToViewMatrix();
            p = r.World2Pixelmatrix.Transform(new gPoint(0, 0, 0));
            Assert.Equal(100, p.x, 9); Assert.Equal(50, p.y, 9);
            Assert.Equal(10, r.View2Worldmatrix.Transform(new gPoint(0, 0, 0)).x, 9);
            // Init drops what is pushed and keeps the view
            r.Init();
            // The view matrix survives Init and still moves the origin to x -10.
            Assert.Equal(-10, r.CurrentMatrix.Transform(new gPoint(0, 0, 0)).x, 9);

            // Red at alpha 128 and then blue: pushing blue reports red as the previous pen.
            r.PushPenstyle(new vdGdiPenStyle(Color.Red, 128));
            r.PushPenstyle(new vdGdiPenStyle(Color.Blue));
            Assert.Equal(Color.Red.ToArgb(), r.Previous.ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), r.SystemPenColor.ToArgb());
            // Popping reports blue as the previous pen and brings back the red pen with its alpha
            // of 128.
            r.PopPenstyle();
            Assert.Equal(Color.Blue.ToArgb(), r.Previous.ToArgb());
            Assert.Equal(Color.FromArgb(128, 255, 0, 0), r.SystemPenColor);
        }

        [Fact]
        public void WithoutAMemoryBitmapTheAreaIsDrawnAtUpperLeftOfTheGraphics()
        {
            // as a list box row is drawn: the control's graphics, the row at (50,20)
            Bitmap control = new Bitmap(120, 60, PixelFormat.Format32bppArgb);
            // There is no MemoryBitmap, so the render draws into this graphics, offset by
            // UpperLeft.
            Graphics g = Graphics.FromImage(control);
            g.Clear(Color.White);
            GDIPlusRender r = new GDIPlusRender(null);
            r.graphics = g;
            r.UpperLeft = new Point(50, 20);
            // The 40x20 view of world 0..40, 0..20 lands on graphics pixels 50..90 by 20..40. The
            // test checks two pixels inside it, and pixels just left, above and right of it.
            SetView(r, 40, 20);
            r.StartDraw(false);
            Assert.True(r.Started);
            r.PushPenstyle(new vdGdiPenStyle(Color.Blue));
            gPoints row = new gPoints();
            row.Add(new gPoint(0, 0)); row.Add(new gPoint(40, 0));
            row.Add(new gPoint(40, 20)); row.Add(new gPoint(0, 20));
            r.DrawSolidPolygon(null, row, vdRender.PolygonType.polygonNormal);
            r.PopPenstyle();
            r.EndDraw();
            g.Dispose();

            Assert.True(Is(control.GetPixel(52, 22), Color.Blue));
            Assert.True(Is(control.GetPixel(88, 38), Color.Blue));
            Assert.True(Is(control.GetPixel(47, 30), Color.White));
            Assert.True(Is(control.GetPixel(70, 17), Color.White));
            Assert.True(Is(control.GetPixel(93, 30), Color.White));
        }

        [Fact]
        public void DashedLineTypeLeavesGapsAndLineWeightWidensTheLine()
        {
            Bitmap bmp = new Bitmap(100, 40, PixelFormat.Format32bppArgb);
            GDIPlusRender r = new GDIPlusRender(null);
            r.MemoryBitmap = bmp;
            r.graphics = Graphics.FromImage(bmp);
            SetView(r, 100, 40);
            r.StartDraw(false);
            r.Clear(Color.White, false);

            // dashes of 10 and gaps of 10 units along row 10
            LineType dashed = new LineType();
            // A positive length is a dash and a negative one a gap. At one unit per pixel, row 10
            // (world y 30) is black on 0..10, white on 10..20, and so on, which is what x 5, 15,
            // 25 and 35 check.
            dashed.Segments.AddItem(new LineTypeSegment(10));
            dashed.Segments.AddItem(new LineTypeSegment(-10));
            r.PushPenstyle(new vdGdiPenStyle(Color.Black, dashed, 1.0));
            r.DrawLine(null, new gPoint(0, 30), new gPoint(100, 30));
            r.PopPenstyle();

            // the document's DASHED0: 0.5 on, 0.5 off, sized by the screen's DPI: 48 pixel dashes
            LineType dashed0 = new LineType();
            dashed0.Segments.AddItem(new LineTypeSegment(0.5));
            dashed0.Segments.AddItem(new LineTypeSegment(-0.5));
            // With DPI scaling, 0.5 becomes 48 pixels. Row 20 is black up to x 48 (checked at x
            // 30) and white in the gap from 48 to 96 (checked at x 70).
            dashed0.IsDPIScale = true;
            r.PushPenstyle(new vdGdiPenStyle(Color.Black, dashed0, 1.0));
            r.DrawLine(null, new gPoint(0, 20), new gPoint(100, 20));
            r.PopPenstyle();

            // 2 mm at 96 dpi is about 7.6 pixels wide around row 30
            vdGdiPenStyle wide = new vdGdiPenStyle(Color.Black);
            // 200 here means 2 mm, and 2 / 25.4 * 96 is about 7.56 pixels.
            wide.SetLwWidth(200, null);
            Assert.Equal(200 / 100.0 / 25.4 * 96, wide.GetPixelWidth(r), 3);
            r.PushPenstyle(wide);
            // World y 10 is pixel row 30. A half width of about 3.78 pixels reaches rows 27 and 33
            // but not row 36.
            r.DrawLine(null, new gPoint(10, 10), new gPoint(90, 10));
            r.PopPenstyle();
            r.EndDraw();
            r.graphics.Dispose();

            Assert.True(Is(bmp.GetPixel(5, 10), Color.Black));
            Assert.True(Is(bmp.GetPixel(15, 10), Color.White));
            Assert.True(Is(bmp.GetPixel(25, 10), Color.Black));
            Assert.True(Is(bmp.GetPixel(35, 10), Color.White));

            Assert.True(Is(bmp.GetPixel(30, 20), Color.Black));
            Assert.True(Is(bmp.GetPixel(70, 20), Color.White));

            Assert.True(Is(bmp.GetPixel(50, 27), Color.Black));
            Assert.True(Is(bmp.GetPixel(50, 33), Color.Black));
            Assert.True(Is(bmp.GetPixel(50, 36), Color.White));
        }

        [Fact]
        public void AClipPerigramKeepsTheDrawingInsideItUntilPopped()
        {
            Bitmap bmp = new Bitmap(100, 100, PixelFormat.Format32bppArgb);
            BitmapRenderEx r = new BitmapRenderEx(null);
            r.MemoryBitmap = bmp;
            r.graphics = Graphics.FromImage(bmp);
            SetView(r, 100, 100);
            r.StartDraw(false);
            r.Clear(Color.White, false);
            // the world square (20,20)-(60,60), given in its own units of 10 and moved there by toView
            gPoints perigram = new gPoints();
            perigram.Add(new gPoint(0, 0)); perigram.Add(new gPoint(4, 0));
            perigram.Add(new gPoint(4, 4)); perigram.Add(new gPoint(0, 4));
            Matrix toView = new Matrix();
            toView.ScaleMatrix(10, 10, 1);
            toView.TranslateMatrix(20, 20, 0);
            // The square 0..4 is scaled by 10 and moved by 20, giving world 20..60. Intersection
            // keeps only what is drawn inside it.
            r.PushClipPerigram(toView, perigram, MiviTro.Geometry.GpcWrapper.ClippingOperation.Intersection);
            r.PushPenstyle(new vdGdiPenStyle(Color.Red));
            // World y 40 is pixel row 60, so only x 20..60 is drawn: (40,60) is red, while (10,60)
            // and (80,60) stay white.
            r.DrawLine(null, new gPoint(0, 40), new gPoint(100, 40));
            r.PopClipPerigram();
            // Drawn after the pop, the line at world y 80 (row 20) spans the whole width.
            r.DrawLine(null, new gPoint(0, 80), new gPoint(100, 80));
            r.PopPenstyle();
            r.EndDraw();
            r.graphics.Dispose();

            // world y 40 is pixel row 60, world y 80 row 20
            Assert.True(Is(bmp.GetPixel(40, 60), Color.Red));
            Assert.True(Is(bmp.GetPixel(10, 60), Color.White));
            Assert.True(Is(bmp.GetPixel(80, 60), Color.White));
            Assert.True(Is(bmp.GetPixel(10, 20), Color.Red));
            Assert.True(Is(bmp.GetPixel(80, 20), Color.Red));
        }

        [Fact]
        public void TextsThatAreNotStretchedKeepTheirProportionsUnderAStretchingMatrix()
        {
            // A bare render, used only for its matrix stack.
            vdRender r = new vdRender();
            Matrix stretch = new Matrix();
            stretch.ScaleMatrix(3, 1, 1);
            r.PushMatrix(stretch);
            gPoint ins = new gPoint(5, 2, 0);

            // no flag pushes nothing
            Assert.False(r.PushAlignToView(vdRender.MatrixPushFlag.vdNone, ins, new Vector(0, 0, 1), 0, 1, 0));
            r.PopAlignToView();
            Assert.Equal(3.0, r.CurrentMatrix.Properties.Scales.x, 9);

            // ActionEditText asks with NoStretchText, ActionMText2 with ApplyStrech, the arc aligned text with Alignement
            foreach (vdRender.MatrixPushFlag flag in new[] { vdRender.MatrixPushFlag.NoStretchText, vdRender.MatrixPushFlag.ApplyStrech, vdRender.MatrixPushFlag.Alignement })
            {
                // Each flag takes the stretch out of the matrix, so the scales are 1 and 1. The
                // insertion point (5,2) still lands at (15,2), where the threefold stretch put it.
                Assert.True(r.PushAlignToView(flag, ins, new Vector(0, 0, 1), 0, 1, 0));
                Vector sc = r.CurrentMatrix.Properties.Scales;
                Assert.Equal(1.0, sc.x, 9);
                Assert.Equal(1.0, sc.y, 9);
                // the insertion point stays where the stretching matrix puts it
                gPoint p = r.CurrentMatrix.Transform(ins);
                Assert.Equal(15.0, p.x, 9);
                Assert.Equal(2.0, p.y, 9);
                // The pop brings back the scale of 3, so each flag starts from the same stretch.
                r.PopAlignToView();
                Assert.Equal(3.0, r.CurrentMatrix.Properties.Scales.x, 9);
            }
        }

        [Fact]
        public void ALongDrawingRaisesTheTimerEventOnceItsIntervalHasPassed()
        {
            vdRender r = new vdRender();
            int raised = 0;
            r.OnTimerPassed += (s) => raised++;
            // Before InitTimer, a test raises nothing.
            r.TestTimerEvent();
            Assert.Equal(0, raised);
            // Starts the timer: a test right away raises nothing, and after 600 ms the first of
            // two tests raises the event once.
            r.InitTimer(true);
            r.TestTimerEvent();
            Assert.Equal(0, raised);
            System.Threading.Thread.Sleep(600);
            r.TestTimerEvent();
            r.TestTimerEvent();
            Assert.Equal(1, raised);
            // Stops the timer: after another 600 ms, a test raises nothing more.
            r.InitTimer(false);
            System.Threading.Thread.Sleep(600);
            r.TestTimerEvent();
            Assert.Equal(1, raised);
        }
    }
}

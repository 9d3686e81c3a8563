/*
 * Draws straight onto the control window through a Graphics taken from the control, and keeps a
 * snapshot bitmap of what lies beneath it. The snapshot comes from the memory bitmap when there is
 * one, otherwise from the screen. In hide mode the pen and brush paint with a texture brush built
 * from that snapshot, so drawing over an earlier figure puts the background back rather than
 * inverting pixels. SelectControlWindow tears down and rebuilds the window graphics, snapshot,
 * brush and pen; Show refreshes the snapshot and brush; Refresh copies the snapshot back. Most
 * drawing overrides return early when TestBreakDrawing reports a break.
 */
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Professional.Memory;
using System.Drawing;

namespace MiviTro.Actions
{
    internal sealed class ActionRenderGDIPLUSXOR2:ActionWrapperRender
    {
        /// <summary>
        /// Background snapshot; while it is non-null, hide mode makes GdiPen and GdiBrush paint
        /// with it.
        /// </summary>
        System.Drawing.Bitmap mTextureBitmap = null;
        System.Drawing.Graphics mTextureBitmapGraphics = null;
        /// <summary>
        /// Graphics of the control window itself; the graphics property returns it, and Refresh
        /// uses it when it is passed no Graphics.
        /// </summary>
        Graphics mRenderGraphics = null;
        protected override Pen  GdiPen
        {
            get
            {
                // One pen is reused, and its brush is reassigned on every call so that it picks up
                // the brush Show recreates. The width grows to cover the stroke being hidden: a
                // base width of 1 gives 1*2+4 = 6 pixels, and a width of 0 gives 4.
                if (HideMode && mTextureBitmap != null)
                {
                    mPen.Brush = mBrushHide;
                    mPen.Width = base.GdiPen.Width * 2 + 4;
                    return mPen;
                }
                return base.GdiPen;
            }
        }

        protected override Brush GdiBrush
        {
            get
            {
                // Fills with the snapshot texture, so a hidden filled shape is replaced by the
                // background pixels at the same positions.
                if (HideMode && mTextureBitmap!=null) return mBrushHide;
                return base.GdiBrush;
            }
        }

        System.Drawing.Brush mBrushHide;
        System.Drawing.Pen mPen;
        public ActionRenderGDIPLUSXOR2(vdRender ControlRender):base(ControlRender)
        {
        }
        public override bool SupportBitmapRefresh
        {
            get { return false; }
        }
        public override Graphics graphics
        {
            get { return mRenderGraphics; }
        }
        public override void SelectControlWindow(System.Windows.Forms.Control controlWindow, MiviTro.Render.BitmapWrapper memoryBitmap)
        {
            // A different control means the old window state goes through Destroy; for the same
            // control only the GDI resources are dropped before being rebuilt below.
            if (!object.ReferenceEquals(controlWindow, control))
            {
                Destroy(false);
            }
            else DisposeResources();

            base.SelectControlWindow(controlWindow, memoryBitmap);
            // Built after the base call so that they belong to the control just selected;
            // CreateResources does nothing while that control has no window handle.
            CreateResources();
        }
        public override void Destroy(bool bFinalized)
        {
            DisposeResources();
            base.Destroy(bFinalized);
        }
        public override void PixelLineDraw(MiviTro.Geometry.gPoint p1, MiviTro.Geometry.gPoint p2)
        {
            if (graphics == null) return;
            // Goes through the GdiPen property, so in hide mode a pixel line is drawn with the
            // widened texture pen.
            graphics_DrawLine(GdiPen, (float)p1.x, (float)p1.y, (float)p2.x, (float)p2.y);

        }

        void UpdateTexture()
        {
            if (mTextureBitmapGraphics == null) return;
            if (control == null || !control.IsHandleCreated) return;
            // Prefers the off-screen memory bitmap; otherwise it grabs the pixels now on screen
            // under the control, sized to the snapshot bitmap.
            if (MemoryRender!=null && MemoryRender.MemoryBitmap!=null)
            {
                mTextureBitmapGraphics.DrawImageUnscaled(MemoryRender.MemoryBitmap, 0, 0);
            }
            else
            {
                // CopyFromScreen takes a screen position, so the control's client rectangle is
                // converted to screen coordinates first.
                System.Drawing.Rectangle screenR = control.RectangleToScreen(new System.Drawing.Rectangle(0, 0, mTextureBitmap.Width, mTextureBitmap.Height));
                mTextureBitmapGraphics.CopyFromScreen(screenR.Left, screenR.Top, 0, 0, mTextureBitmap.Size);
            }
        }
        void CreateResources()
        {
            if (control == null || !control.IsHandleCreated) return;

            // The snapshot matches the layout render's size when there is one, else this render's
            // own Width and Height.
            if (LayoutRender!=null) mTextureBitmap = new System.Drawing.Bitmap(LayoutRender.Width, LayoutRender.Height);
            else  mTextureBitmap = new System.Drawing.Bitmap(Width, Height);
            mTextureBitmapGraphics = System.Drawing.Graphics.FromImage(mTextureBitmap);
            // Filled before the TextureBrush is made, so the brush is built from the current
            // background.
            UpdateTexture();

            mBrushHide =new System.Drawing.TextureBrush(mTextureBitmap);
     
      
            // Width 0 is only a starting value, since GdiPen sets the real width on each use.
            // Square caps and a miter join make the hide stroke reach past line ends and fill
            // corners.
            mPen = new System.Drawing.Pen(mBrushHide, 0);
            mPen.EndCap = System.Drawing.Drawing2D.LineCap.Square;
            mPen.StartCap = System.Drawing.Drawing2D.LineCap.Square;
            mPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;

            mRenderGraphics = control.CreateGraphics();
            MiviTro.Render.vdRender.PrepareGraphicsHighSpeed(mRenderGraphics);

            // Pixel page units keep drawing coordinates in line with the snapshot pixels, which
            // Refresh draws at 0,0.
            mRenderGraphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;
        }
        void DisposeResources()
        {
            // Each field is set to null after disposal, so GdiPen and GdiBrush fall back to the
            // base pen and brush, and UpdateTexture and Refresh skip their work until
            // CreateResources runs again.
            if (mBrushHide != null) mBrushHide.Dispose();
            mBrushHide = null;


            if (mPen != null) mPen.Dispose();
            mPen = null;

            if (mTextureBitmap != null) mTextureBitmap.Dispose();
            mTextureBitmap = null;

            if (mTextureBitmapGraphics != null) mTextureBitmapGraphics.Dispose();
            mTextureBitmapGraphics = null;


            if (mRenderGraphics != null) mRenderGraphics.Dispose();
            mRenderGraphics = null;
        }

        public override void Show()
        {
            base.Show();
            if (mTextureBitmapGraphics != null)
            {
                // The snapshot is refreshed after the base Show, and the brush is then rebuilt
                // from it so that hide mode paints with the current background.
                UpdateTexture();
                if (mBrushHide != null) mBrushHide.Dispose();
                mBrushHide = new System.Drawing.TextureBrush(mTextureBitmap);

            }
        }

        public override void Refresh(System.Drawing.Graphics gr)
        {
            // With no snapshot there is nothing to restore; otherwise the whole snapshot is drawn
            // at the origin, over the target Graphics or, when gr is null, the window Graphics.
            if (mTextureBitmap == null) return;
            if (gr == null) gr = graphics;
            if (gr == null) return;
            gr.DrawImageUnscaled(mTextureBitmap, 0, 0);
            
        }
        public override void DrawBoundBox(object sender, MiviTro.Geometry.Box box)
        {
            // A pending break stops each primitive here, before it reaches the base renderer.
            if (TestBreakDrawing()) return;
            base.DrawBoundBox(sender, box);
        }
        public override void DrawFace4(object sender, MiviTro.Geometry.gPoint p1, MiviTro.Geometry.gPoint p2, MiviTro.Geometry.gPoint p3, MiviTro.Geometry.gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
            if (TestBreakDrawing()) return;
            base.DrawFace4(sender, p1, p2, p3, p4, visible1, visible2, visible3, visible4);
        }
        public override bool DrawGdiBox(System.Drawing.Point center, int size)
        {
  
            // On a break this returns true without drawing the box.
            if (TestBreakDrawing()) return true;
             return(base.DrawGdiBox(center, size));
        }
        public override void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
        {
            if (TestBreakDrawing()) return;
            base.DrawImage(sender, cImage, cWidth, cHeight);
        }
        public override void DrawImagePolygon(object sender, ImageBind cImage, double angle, double scale, MiviTro.Geometry.gPoints inpoints)
        {
            if (TestBreakDrawing()) return;
            base.DrawImagePolygon(sender, cImage, angle, scale, inpoints);
        }
        public override void DrawInfinityLine(object sender, MiviTro.Geometry.gPoint basept, MiviTro.Geometry.Vector direction, bool isRay)
        {
            if (TestBreakDrawing()) return;
            base.DrawInfinityLine(sender, basept, direction, isRay);
        }
        public override void DrawLine(object sender, MiviTro.Geometry.gPoint sp, MiviTro.Geometry.gPoint ep)
        {
            if (TestBreakDrawing()) return;
            base.DrawLine(sender, sp, ep);
        }
        public override void DrawPLine(object sender, MiviTro.Geometry.gPoints points)
        {
            base.DrawPLine(sender, points);
        }
        public override void DrawPLine(object sender, MiviTro.Geometry.gPoints points, double thickness)
        {
            if (TestBreakDrawing()) return;
            base.DrawPLine(sender, points, thickness);
        }
        public override void DrawPoint(object sender, MiviTro.Geometry.gPoint sp)
        {
            if (TestBreakDrawing()) return;
            base.DrawPoint(sender, sp);
        }
        public override vdRender.DrawStatus DrawPolyface(object sender, MiviTro.Geometry.Int32Array FaceList, MiviTro.Geometry.gPoints VertexList)
        {
            // A break is reported to the caller as DrawStatus.Break, and the polyface is not
            // drawn.
            if (TestBreakDrawing()) return vdRender.DrawStatus.Break;
            return (base.DrawPolyface(sender, FaceList, VertexList));
        }
        public override void DrawSolidBoundBox(object sender, MiviTro.Geometry.Box box)
        {
            if (TestBreakDrawing()) return;
            base.DrawSolidBoundBox(sender, box);
        }
        public override void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, MiviTro.Geometry.Box textBox)
        {
            if (TestBreakDrawing()) return;
            base.DrawString(sender, style, extra, str, textBox);
        }
    }
}

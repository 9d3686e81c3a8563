/*
 * Wraps a vdRender in a vdrawglRender that draws into bitmaps held by GraphicsContext and copies
 * them to the control, so temporary graphics can be laid over a drawn image and later removed. A
 * screen mode flag decides whether MemoryBitmap and BitmapGraphics resolve to the screen bitmap or
 * the action bitmap. StartDraw prepares the action bitmap and the viewport clip, and EndDraw
 * undoes that clip; Refresh, Hide and UnLock copy a bitmap onto the control. SetDrawEntities can
 * switch on depth-buffered drawing by copying the control render's z-buffer, and a shared flag
 * then changes RenderMode, the Support* properties and the render-mode setup. Locking blocks mode
 * switches and sends graphics to the bitmaps.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
//--
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Actions;
using MiviTro.Render.OpenGL;

namespace MiviTro.Actions
{
    /// <summary>
    /// COM-visible render whose default interface is IvdRender; all drawing state it adds is the
    /// screen-mode flag, the screen item count and the depth-drawing flag below.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdRender))]
    [Guid("C8CE1085-A875-4c0f-8D5D-B026148238ED")]
    public class ActionWrapperRender : vdrawglRender
    {

        /// <summary>
        /// False selects the action bitmap and graphics, true the screen ones; read only through
        /// GetScreenMode.
        /// </summary>
        private bool mScreenMode=false;
        /// <summary>
        /// When false, UnLock(true) does not repaint the control from the screen bitmap.
        /// </summary>
        private bool mScreenModeRefresh=true;
        /// <summary>
        /// Creates a new instance of a render class with its default backup form render to wrap it
        /// </summary>
        /// <param name="OriginalRender"></param>
        public ActionWrapperRender(vdRender OriginalRender)
            : base(OriginalRender)
        {
        }

        /// <summary>
        /// Returns the previous mode. While locked, a request that would change the mode is refused
        /// and the current mode is returned unchanged; for example, when locked in action mode,
        /// SetScreenMode(true) returns false and the mode stays false.
        /// </summary>
        public override bool SetScreenMode(bool bvalue)
        {
            bool ret = mScreenMode;
            if (ret!=bvalue)
            {//when render is lock it may not change back from ScreenMode --> actionmode ,or actionMode --> ScreenMode
                // end dynamic drag operation UnLock will be called
                if (IsLock)
                    return ret;
            }
                // Reached when unlocked or when the value is unchanged, so the assignment is then
                // a no-op.
                mScreenMode = bvalue;
            
            return ret;
        }

        /// <summary>
        /// Number of items OnFinish reported for the last screen-mode draw; ClearScreen resets it.
        /// A nonzero value tells StartDraw, Hide and UnLock that ScreenBitmap holds content beyond
        /// the memory bitmap.
        /// </summary>
        int nScreenItemsDraw = 0;
        public int ScreenItemsDraw { get { return nScreenItemsDraw; } set { nScreenItemsDraw = value; } }
        /// <summary>
        /// allow to draw screenmode if were, so that ActionMode Correct
        /// </summary>
        public bool ScreenModeRefresh { get { return mScreenModeRefresh; } set { mScreenModeRefresh = value; } }
        internal override bool GetScreenMode()
        {
            return mScreenMode;
        }
        internal override bool SupportAlphaBlending
        {
            get
            {
                return false;
            }
        }
        public override ColorDisplay ColorPalette
        {
            get
            { return ColorDisplay.TrueColor; }
        }
        /// <summary>
        /// Null when there is no context or it is cleared, so callers such as Refresh check IsValid
        /// before using it.
        /// </summary>
        public override Bitmap MemoryBitmap
        {
            get
            {
                if (GraphicsContext == null || GraphicsContext.IsClear)
                    return null;
                if (GetScreenMode())
                    return GraphicsContext.ScreenBitmap;
                return GraphicsContext.ActionBitmap;
            }
        }
        /// <summary>
        /// Gets the graphics where this render draws on
        /// </summary>
        public override Graphics graphics
        {
            // Unlocked drawing goes straight to the control's graphics; while locked it goes to
            // the bitmap graphics of the current mode, so nothing reaches the control until a
            // later blit.
            get
            {
                if (!IsLock)
                    return gr;
                return BitmapGraphics;
            }
        }
        /// <summary>
        /// Turns depth-buffered drawing on (bStarted true) or off and returns whether it is active.
        /// A start request is refused, clearing the flag and returning false, when there is no
        /// ControlRender, the Support3D action flag is missing, or the depth buffer is disabled on
        /// vportRender (if given) or otherwise on ControlRender. Either way the extents are copied
        /// from wbounds and the properties are updated at the end.
        /// </summary>
        public bool SetDrawEntities(bool bStarted, Box wbounds, vdRender vportRender = null)
        {
            if (bStarted)
            {
                
                if (ControlRender == null || (ActionProperties & vdRenderGlobalProperties.ActionFlags.Support3D) == 0 ||
                    (vportRender != null && !vportRender.IsDepthBufferEnable)
                    || (vportRender == null && !ControlRender.IsDepthBufferEnable)
                   )
                {
                    mUseZBufferStarted = false;
                    return false;
                }
            }
            // Repeated calls with the same state return here, so the z-buffer is not copied again
            // and the properties are not reset.
            if (mUseZBufferStarted == bStarted)
                return mUseZBufferStarted;
            
            mUseZBufferStarted = bStarted;
            if (mUseZBufferStarted)
            {
                
                // The control's z-buffer can be reused only when this render covers exactly the
                // same pixels: no viewport render, origin at 0,0 and a bitmap of this render's
                // size. In any other case the z-buffer is cleared instead.
                if (vportRender == null && UpperLeft.X == 0 && UpperLeft.Y == 0 && MemoryBitmap.Width == this.Width && MemoryBitmap.Height == this.Height)
                {
                   
                    //copy zBuffer data from controlRender zbuffer to this render zbuffer
                    if (ControlRender.IsOpenGLRender)
                    {
                        // For an OpenGL control render, the depth values are read from OpenGL into
                        // the active render's context first, so the copy below sees current data.
                        IvdOpenGLRender iOglrender = ControlRender.ActiveRender.OpenGLRender;
                        if (iOglrender != null)
                        {
                            // The context is locked only if it was not already locked, and only
                            // that lock is released, so the caller's lock state is kept.
                            bool isLock = iOglrender.IsLockOpenGLContect();
                            if (!isLock)
                                iOglrender.LockOpenGLContect();
                            // One float per pixel; for example 800x600 gives 480000 depth values
                            // read from the whole window.
                            int len = Width * Height;
                            float[] data = new float[len];
                            OpenGLImports.glReadPixelsFloat(0, 0, Width, Height, OpenGLImports.PixelFormat.GL_DEPTH_COMPONENT, OpenGLImports.PixelType.GL_FLOAT, data);
                            
                            vdgl.UpdateZBuffer(((vdrawglRender)ControlRender.ActiveRender).vdContext, data, len);
                            if (!isLock)
                                iOglrender.UnLockOpenGLContect();
                        }
                    }
                    
                    // Copies the active render's z-buffer into this context so new drawing is
                    // depth-tested against what is already on screen.
                    vdgl.CopyZBuffer(vdContext, ((vdrawglRender)ControlRender.ActiveRender).vdContext);
                }
                else
                    vdgl.ClearContext(vdContext, 0, 0, 0, 0, 0, 0, 0, 0, vdglTypes.FLAG_CLEAR.FLAG_CLEAR_ZBUFFER, IntPtr.Zero, 0, 0,0,0);
                // Calls the base version, not this class's override, so depth drawing gets the
                // base context setup.
                base.SetvdrawGLContextProperties();
                EnableDepthBufferWrite(true);
                // Pixel width for shaded edges scales with vertical DPI; for example, DpiY 96 and
                // a FixedShadeOnPenWidth of 0.01 give 0.96.
                vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.VGL_FIXEDPIXELONSHADE, new double[] { DpiY * vdRenderGlobalProperties.FixedShadeOnPenWidth });
                if (!vdRender.IsColorEmpty(EdgeColor))
                    vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.VGL_COLOR_EDGE, new double[] { EdgeColor.R, EdgeColor.G, EdgeColor.B, 255 });
                vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_FILLMODE, new double[] { (int)vdglTypes.PropertyValues.VGL_FILLMODE_COLOR_AND_TEXTURE });
                // Matches the depth setup to the viewport's mode. Defaults are Gouraud shading
                // with lighting, depth and color on and textures off; any mode not listed keeps
                // them.
                if (vportRender != null)
                {
                    vdglTypes.PropertyValues renderMode = vdglTypes.PropertyValues.VGL_RENDERMODE_GOURAUD;
                    bool bLight = true, bdepthBuffer = true, bColorBuffer = true, bTex = false;
                    switch (vportRender.RenderMode)
                    {
                        // 2D wire modes draw flat, without lighting and without depth testing.
                        case vdRender.Mode.Wire2d://2d wire AutoCAD modle
                        case vdRender.Mode.Wire2dGdiPlus: //Backward compatibility
                            renderMode = vdglTypes.PropertyValues.VGL_RENDERMODE_FLAT;
                            bLight = false;
                            bdepthBuffer = false;
                            break;
                        // 3D wire keeps depth testing but draws flat and unlit.
                        case vdRender.Mode.Wire3d:
                            renderMode = vdglTypes.PropertyValues.VGL_RENDERMODE_FLAT;
                            bLight = false;
                            break;
                        // Hide mode draws wire polygons with the color buffer disabled.
                        case vdRender.Mode.Hide:
                            renderMode = vdglTypes.PropertyValues.VGL_RENDERMODE_GOURAUD;
                            bLight = false;
                            bColorBuffer = false;
                            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_POLYGONMODE, new double[] { (int)vdglTypes.PropertyValues.VGL_POLYGONMODE_WIRE });
                            break;
                        case vdRender.Mode.Shade:
                            renderMode = vdglTypes.PropertyValues.VGL_RENDERMODE_GOURAUD;
                            break;
                        // The "On" variants also draw wires over shaded faces; Render and RenderOn
                        // turn textures on.
                        case vdRender.Mode.ShadeOn:
                            renderMode = vdglTypes.PropertyValues.VGL_RENDERMODE_GOURAUD;
                            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_POLYGONMODE, new double[] { (int)vdglTypes.PropertyValues.VGL_POLYGONMODE_WIRE_SHADE_BOTH });
                            break;
                        case vdRender.Mode.Render:
                            renderMode = vdglTypes.PropertyValues.VGL_RENDERMODE_GOURAUD;
                            bTex = true;
                            break;
                        case vdRender.Mode.RenderOn:
                            renderMode = vdglTypes.PropertyValues.VGL_RENDERMODE_GOURAUD;
                            bTex = true;
                            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_POLYGONMODE, new double[] { (int)vdglTypes.PropertyValues.VGL_POLYGONMODE_WIRE_SHADE_BOTH });
                            break;
                    }
                    vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_RENDERMODE, new double[] { (int)renderMode });
                    EnableTexture(bTex);
                    EnableDepthBuffer(bdepthBuffer);
                    EnableLighting(bLight);

                    EnableColorBuffer(bColorBuffer);
                }
            }
            else
            {
                // Turning depth off restores this class's context setup and then
                // UpdateRenderModeProperties, which now takes its flat branch because the flag is
                // already false.
                SetvdrawGLContextProperties();
                UpdateRenderModeProperties();//update Global settings
            }
            DrawingExtents.CopyFrom(wbounds);
            UpdateProperties();
            return mUseZBufferStarted;
        }
        
        /// <summary>
        /// Reports Wire2d unless depth drawing is active; SupportLights and SupportSectionClips
        /// below follow the same rule.
        /// </summary>
        public override vdRender.Mode RenderMode
        {
            get
            {
                if (mUseZBufferStarted)
                    return base.RenderMode;
                return vdRender.Mode.Wire2d;
            }
        }

        public override bool SupportLights
        {
            get
            {
                if (mUseZBufferStarted)
                    return base.SupportLights;
                return false;
            }
        }

        public override bool SupportSectionClips
        {
            get
            {
                if (mUseZBufferStarted)
                    return base.SupportSectionClips;
                return false;
            }
        }

        /// <summary>
        /// Only the Draw list flag is ever offered, further limited to what the control render
        /// supports when it implements IRenderList; a control supporting no lists yields none.
        /// </summary>
        public override SupportListFlag SupportLists
        {
            get
            {
                IRenderList iactionRender = ControlRender as IRenderList;
                if (iactionRender != null)
                    return iactionRender.SupportLists & SupportListFlag.Draw;
                return SupportListFlag.Draw;
            }
        }

        /// <summary>
        /// The control's own graphics, used for blits to the screen; null without a context.
        /// </summary>
        Graphics gr
        {
            get
            {
                if (GraphicsContext == null)
                    return null;
                return GraphicsContext.ControlGraphics;
            }
        }
        /// <summary>
        /// Refresh the Renders buffer to screen.
            /// </summary>
        public override void Refresh()
        {
            // Works only in action mode, unlocked and valid; it copies the action bitmap onto the
            // control at 0,0.
            if (!IsValid || IsLock || GetScreenMode())
                return;
            vdRender.DrawImageUnscaled(gr, MemoryBitmap, 0, 0);
        }
        public override void OnUpdateClipping(bool ispop)
        {
            base.OnUpdateClipping(ispop);
        }

        /// <summary>
        /// Determines if this is a valie render
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Every blit to the control checks this first, since control, context and graphics
                // may each be missing.
                return control != null && GraphicsContext != null && !GraphicsContext.IsClear && gr != null;
            }
        }
        /// <summary>
        /// Clears the current Renders Buffer
        /// </summary>
        /// <param name="color"></param>
        public override void Clear(Color color, bool applyGradient)
        {
            // Erases nothing and ignores both arguments; it only syncs the vdgl clear colors and
            // the pen palette with Palette, and does nothing when Palette is null.
            if (Palette != null)
            {
                // Runs before the colors are read, so the values sent to vdgl are those after this
                // call.
                Palette.SetBkColorFixForground(Palette.Background);//Fix white background dark
                //Palette color modifictions should force Clear vdContext Glbobal color indexed so
                //Change vdgl's Clear and Forground colors
                vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_CLEARCOLOR_EDGE, new double[] { Palette.Forground.R, Palette.Forground.G, Palette.Forground.B, Palette.Forground.A });//Writing white background dark
                vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_CLEARCOLOR_FACE, new double[] { Palette.Background.R, Palette.Background.G, Palette.Background.B, Palette.Background.A });//Writing white background dark
                PenStyle.SetReferencePalette(Palette);//2d Pen color
                // Reapplies the pen so the palette bound on the line above takes effect.
                PenStyleChanged(null);

            }
        }
        /// <summary>
        /// Get Deviece Context of this render... Its the device context of the destination buffer memory where this render draws
        /// </summary>
        public Graphics BitmapGraphics
        {
            // Uses the same mode choice as MemoryBitmap, so drawing and blitting use one bitmap.
            get
            {
                if (GraphicsContext == null || GraphicsContext.IsClear)
                    return null;
                if (GetScreenMode())
                    return GraphicsContext.ScreenGraphics;
                return GraphicsContext.ActionGraphics;
            }
        }
        /// <summary>
        /// Gets the Controls graphics object
        /// </summary>
        public Graphics GdiPlusGraphics
        {
            get
            {
                return gr;
            }
        }
        /// <summary>
        /// Clear all vdential drawn screen components
        /// </summary>
        public void ClearScreen()
        {
            // Overwrites the screen bitmap with the context's memory bitmap and resets the count,
            // so StartDraw and Hide stop using screen content.
            if (!IsValid)
                return;
            //Copy ActionBitmap Image To Screen Image
            vdRender.CopyImage(GraphicsContext.MemoryBitmap, GraphicsContext.ScreenBitmap);
            nScreenItemsDraw = 0;
        }
        /// <summary>
        /// Hides all the eduty graphics
        /// </summary>
        public void Hide()
        {
            // Restores the control from the screen bitmap when screen items exist, otherwise from
            // the plain memory bitmap; skipped while locked.
            if (!IsValid)
                return;
            if (IsLock)
                return;//drag operation 
            if (ScreenItemsDraw > 0)
            {
                vdRender.DrawImageUnscaled(GdiPlusGraphics, GraphicsContext.ScreenBitmap, 0, 0);
            }
            else
            {
                vdRender.DrawImageUnscaled(GdiPlusGraphics, GraphicsContext.MemoryBitmap, 0, 0);
            }
        }
        /// <summary>
        /// Starts Drawing
        /// </summary>
        /// <param name="updateproperties"></param>
        public override void StartDraw(bool updateproperties)
        {
            
            // In action mode the action bitmap is first reset from the memory bitmap, then
            // overlaid with the screen bitmap if screen items exist, so new temporary drawing
            // starts over what screen mode last drew.
            if (GraphicsContext == null || GraphicsContext.IsClear)
                return;
            if (!GetScreenMode())
            {//if actionmode then copy action bitmap to memory graphics
                vdRender.CopyImage(GraphicsContext.MemoryBitmap, GraphicsContext.ActionBitmap);
                if (nScreenItemsDraw > 0)
                    vdRender.CopyImage(GraphicsContext.ScreenBitmap, GraphicsContext.ActionBitmap);
            }
            base.StartDraw(updateproperties);
            if (!Started)
                return;
            // The viewport's clip boundary is projected to pixels by the layout render and back to
            // world by this render's matrix, then pushed as a clip polygon; EndDraw pops it under
            // the same condition.
            Iviewport vp = OwnerObject as Iviewport;
            if (vp != null&&vp.LayoutRender!=null)
            {//vdrawglRender 'vdrawglRender' store viewports but not 'ActionWrapperRender'
                gPoints points = vp.ClipBoundaryPoints; // don't reorder points so that links points remain linked
                vp.LayoutRender.World2Pixelmatrix.projectTransform(points);//from world to to screen render
                // Every point gets z = 1 before back-projection into this render's world space.
                foreach (var pnt in points)
                    pnt.z = 1;
                Pixel2Worldmatrix.projectTransform(points);//from pixel render to to world 
                PushClipPolygon(points);
            }
            // Syncs palette colors only; the bitmap prepared above is kept.
            Clear(Color.Empty);
        }
        /// <summary>
        /// End Drawing
        /// </summary>
        public override void EndDraw()
        {
            // The pop must match the push in StartDraw, so the same viewport test is repeated
            // here.
            if (!Started)
                return;
            Iviewport vp = OwnerObject as Iviewport;
            if (vp != null && vp.LayoutRender != null)
            {//vdrawglRender 'vdrawglRender' store viewports but not 'ActionWrapperRender'
                PopClipPolygon();
            }
            base.EndDraw();
            // Drops any GDI clip left on the bitmap graphics; skipped when there is no valid
            // context.
            if (BitmapGraphics != null)
                BitmapGraphics.ResetClip();
        }
        /// <summary>
        /// Locks this render so no drawable element can be contributed to it
        /// </summary>
        public override void Lock()
        {
            // Also unregisters FUNC_DISABLE_UPDATE_HWND for the locked period.
            base.Lock();
            UnRegisterFunction(vdglTypes.FunctionType.FUNC_DISABLE_UPDATE_HWND);
        }
        /// <summary>
        /// UnLocks this render so drawable elements can be contributed to it and If this is grip dragging generate unwanted formats
        /// </summary>
        /// <param name="updateGraphics">update graphics, back to screenmode graphics</param>
        public void UnLock(bool updateGraphics)
        {
            // After unlocking in screen mode with screen items and ScreenModeRefresh on, the
            // control is repainted from MemoryBitmap, which in this mode is the screen bitmap.
            base.UnLock();
            if (updateGraphics && IsValid && GetScreenMode() && nScreenItemsDraw > 0 && this.ScreenModeRefresh)
            {//refresh to ActionBitmap
                vdRender.DrawImageUnscaled(gr, MemoryBitmap, 0, 0);
            }
        }
        /// <summary>
        /// UnLocks this render so drawable elements can be contributed to it and If this is grip dragging generate unwanted formats
        /// </summary>
        public override void UnLock()
        {
            // The override always repaints when the conditions above hold.
            this.UnLock(true);
        }
        /// <summary>
        /// True between a successful SetDrawEntities(true) and SetDrawEntities(false); it switches
        /// RenderMode, the Support* properties and UpdateRenderModeProperties.
        /// </summary>
        bool mUseZBufferStarted = false;
        Rectangle mDrawnBox;
        internal override int OnFinish(ref IntPtr bytes, ref int size, ref Rectangle DrawnBox)
        {
            // Only a screen-mode finish on a valid render records the count; action-mode draws
            // leave the screen item count as it was.
            int itemsDrawn = base.OnFinish(ref bytes, ref size, ref DrawnBox);
            mDrawnBox = DrawnBox;
            if (GetScreenMode() && IsValid)
                nScreenItemsDraw = itemsDrawn;
            return itemsDrawn;
        }
        internal override void UpdateRenderModeProperties()
        {
            // Depth drawing uses the base setup but forces the color buffer on.
            if (mUseZBufferStarted)
            {
                base.UpdateRenderModeProperties();
                EnableColorBuffer(true);
                return;
            }
            // Without depth drawing, a PolygonMode of 0 falls back to flat rendering; any other
            // value is passed on as the render mode.
            if (PolygonMode == 0)
                vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_RENDERMODE, new double[] { (int)vdglTypes.PropertyValues.VGL_RENDERMODE_FLAT });
            else
                vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_RENDERMODE, new double[] { (int)PolygonMode });
            // Flat setup: filled polygons, no texture handle, and depth, buffer id and lighting
            // all off, with color writes on.
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_SHADEMODE, new double[] { (int)vdglTypes.PropertyValues.VGL_POLYGONMODE_FILLED });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_TEXTURE_HANDLE, new double[] { 0 });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_FILLMODE, new double[] { (int)vdglTypes.PropertyValues.VGL_FILLMODE_COLOR_AND_TEXTURE });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_WIRE_CONTOUR_MODE, new double[] { IsWire2d ? 1 : 0 });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_SHOWHIDEEDGES, new double[] { ShowHidenEdges ? 1 : 0 });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_LIGHTINGFACEQUALITY, new double[] { GlobalProperties.SectionClipCoverFacesEquality });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_WIRE_COLOR_BYLAYER, new double[] { GlobalProperties.EdgeColorOnWire ? 1 : 0 });
            if (GlobalProperties.EdgeColorOnWire)
                if (!vdRender.IsColorEmpty(EdgeColor))
                    vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.VGL_COLOR_EDGE, new double[] { EdgeColor.R, EdgeColor.G, EdgeColor.B, 255 });
            EnableDepthBuffer(false);
            EnableBufferId(false);
            EnableLighting(false);
            EnableColorBuffer(true);
        }
        /// <summary>
        /// the same as the above but its called when end drag (re-display in full mode)
        /// </summary>
        internal override void SetvdrawGLContextProperties()
        {
            // Sets edge, font, line cap and face quality properties, then registers
            // FUNC_DRAWPIXEL.
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_WIRE_COLOR_BYLAYER, new double[] { GlobalProperties.EdgeColorOnWire ? 1 : 0 });
            if (GlobalProperties.EdgeColorOnWire && !vdRender.IsColorEmpty(EdgeColor))
                vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.VGL_COLOR_EDGE, new double[] { EdgeColor.R, EdgeColor.G, EdgeColor.B, 255 });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.VGL_FONT_BOLDWIDTH, new double[] { GlobalProperties.ShxBoldWidth });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.VGL_TILT_DEGRE, (double[])null);//ignore
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_SHOWHIDEEDGES, new double[] { ShowHidenEdges ? 1 : 0 });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_OPENGL_LINECAP_SQUARE, new double[] { vdRender.PenCapsSquare ? 1 : 0 });
            vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.PROP_LIGHTINGFACEQUALITY, new double[] { GlobalProperties.SectionClipCoverFacesEquality });
            RegisterFunction(vdglTypes.FunctionType.FUNC_DRAWPIXEL);
        }
        public override void DrawGdiLine(int sx, int sy, double sz, int ex, int ey, double ez)
        {
            // Skipped when a draw break is pending; the z values are ignored and the line is drawn
            // in pixels with the pen's color and alpha.
            if (TestDrawBreak())
                return;
            Color clr = PenStyle.color;
            vdgl.QuickDraw2dPixelLine(vdContext, sx, sy, ex, ey, clr.R, clr.G, clr.B, clr.A);
        }

        public override bool DrawGdiBox(Point center, int size)
        {

            // Returns false only when a draw break stops the box from being drawn.
            if (TestDrawBreak())
                return false;
            vdgl.QuickDraw2dPixelBox(vdContext, center.X, center.Y, size);

            return true;
        }
        /// <summary>
        /// fast solid area blend coloring
        /// </summary>
        /// <param name="mixmode"></param>
        /// <returns></returns>
        public vdglTypes.COLOR_MIX SetColorMixMode(vdglTypes.COLOR_MIX mixmode)
        {
            // Returns the prior mode so the caller can restore it later.
            vdglTypes.COLOR_MIX ret = ColorMixMode;
            ColorMixMode = mixmode;
            return ret;
        }
        vdglTypes.COLOR_MIX ColorMixMode
        {
            get
            {
                // Any nonzero stored value reads back as ASSIGN, and zero reads as INVOKE.
                double mixmode = 0;
                vdgl.GetPropertyValue(vdContext, vdglTypes.PropertyTypeGet.VGL_COLOR_MIX_MODE, ref mixmode);
                if (mixmode == 0.0)
                    return vdglTypes.COLOR_MIX.VGL_COLOR_MIX_INVOKE;
                return vdglTypes.COLOR_MIX.VGL_COLOR_MIX_ASSIGN;
            }
            set
            {
                // The enum's underlying value is compared with 0: zero stores 0.0 and any other
                // value stores 1.
                vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.VGL_COLOR_MIX_MODE, new double[] { value == 0 ? 0.0 : 1 });
            }
        }

        public virtual bool ContainsMouse()
        {
            // Compares the cursor, in client coordinates, with this render's area; false without a
            // control.
            if (control == null)
                return false;
            return Contains(MousePosition());
        }
        public override IntPtr WindowControlHandle
        {
            get
            {
                // Checking IsHandleCreated first keeps this getter from creating the window
                // handle, which reading Handle would do.
                if (control != null && control.IsHandleCreated)
                    return control.Handle;
                return IntPtr.Zero;
            }
        }
        public override bool UseDifferentGraphics
        {
            get
            {
                return true;
            }
        }
        public override vdRender.DisplayMode Display
        {
            get
            {
                // Any base display other than the two action modes is reported as SCREEN_ACTION.
                if (base.Display != vdRender.DisplayMode.SCREEN_ACTION && base.Display != vdRender.DisplayMode.SCREEN_ACTION_HIGHLIGHT)
                    return vdRender.DisplayMode.SCREEN_ACTION;
                return base.Display;
            }
            
        }
        public virtual Control control
        {
            get
            {
                if (GraphicsContext == null)
                    return null;
                return GraphicsContext.control;
            }
        }
        /// <summary>
        /// Used by BeginBreakCount and EndBreakCount as a pair. The first saves and replaces
        /// BreakOnMessage and registers FUNC_ENTITYDRAWED; the second restores it and decides
        /// whether to unregister from the value stored here.
        /// </summary>
        WinMessages.MessageManager.BreakMessageMethod saveBrk;
        bool IsDrawElementFuncRegister = false;
        public void BeginBreakCount(WinMessages.MessageManager.BreakMessageMethod breakMethod)
        {
            saveBrk = BreakOnMessage; //save onmessage;
            BreakOnMessage = breakMethod;
            IsDrawElementFuncRegister = RegisterFunction(vdglTypes.FunctionType.FUNC_ENTITYDRAWED);
        }
        public void EndBreakCount()
        {
            BreakOnMessage = saveBrk;
            if (!IsDrawElementFuncRegister)
                UnRegisterFunction(vdglTypes.FunctionType.FUNC_ENTITYDRAWED);
        }
        public virtual Point MousePosition()
        {
            if (control == null)
                return new Point();
            // Control.MousePosition is in screen coordinates, so it is converted to the control's
            // client area; the method returns 0,0 without a control.
            Point pnt = Control.MousePosition;
            Point ret = control.PointToClient(pnt);
            return ret;
        }
        /// <summary>
        /// if hidden then the solid region colors will not be displayed
        /// </summary>
        public bool HideSolidRegions
        {
            get
            {
                // Any nonzero vdgl value reads as hidden; the setter writes 1 or 0.
                double ret = 0;
                vdgl.GetPropertyValue(vdContext, vdglTypes.PropertyTypeGet.VGL_HIDE_SOLID_REGIONS, ref ret);
                return ret != 0.0;
            }
            set
            {
                vdgl.SetPropertyValue(vdContext, vdglTypes.PropertyType.VGL_HIDE_SOLID_REGIONS, new double[] { value ? 1 : 0 });
            }
        }

        public override bool IsBoundaryClip(Box bound)
        {
            // True for any non-null, non-empty box; the box is not compared with the render's
            // area.
            if (bound == null || bound.IsEmpty)
                return false;
            return true;
        }
    }

}

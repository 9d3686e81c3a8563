using System;
using System.Collections.Generic;
using MiviTro.Render;
using MiviTro.Render.OpenGL;
using static MiviTro.Render.vdglTypes;

namespace vdShader
{
    /// <summary>
    /// Renderer that draws through OpenGL. While an OpenGL context is current (Lock finds one)
    /// the vdgl engine hands its draw buffers to OnDrawArrays, which draws them with OpenGL, and
    /// the items of lists are recorded into OpenGL display lists and replayed. Without a current
    /// OpenGL context it draws as vdrawglRender does: the engine draws the items into its own
    /// color buffer, which EndDraw lays over the bitmap.
    /// </summary>
    internal class vdrawglRender_opengl_2 : vdrawglRender, IvdOpenGLRender
    {
        public void PushOffsetMatrix(bool replay)
        {
        }

        public void PopOffsetMatrix(bool replay)
        {
        }

        public void Vertex3d(MiviTro.Geometry.gPoint pt)
        {
            MiviTro.Render.OpenGL.OpenGLImports.glVertex3d(pt.x, pt.y, pt.z);
        }

        /// <summary>
        /// The lists of the renderer: the draw buffer lists, the lists of GL state replayed with
        /// every buffer, and the display list of each item's DrawingList.
        /// </summary>
        internal class glLists
        {
            public MiviTro.Render.ListManager listmanager = new MiviTro.Render.ListManager();
            public uint linewidth0 = 0;
            public uint ShadowTextureBind = 0;
            public Dictionary<IntPtr, uint> mgllists = new Dictionary<IntPtr, uint>();
            public HashSet<IntPtr> mgllists_Deleted = new HashSet<IntPtr>();
        }

        /// <summary>
        /// The lights the drawn scene holds, in the order drawn; the index of a light is its
        /// light slot.
        /// </summary>
        internal class LightManager
        {
            List<IRenderingLight> mLights = new List<IRenderingLight>();

            /// <summary>
            /// The enabled lights that cast shadows.
            /// </summary>
            public List<IRenderingLight> ShaowLights
            {
                get { return mLights.FindAll(delegate (IRenderingLight l) { return l.Enable && l.ApplyShadow; }); }
            }

            /// <summary>
            /// The slot of the light; -1 for a light not drawn in the scene.
            /// </summary>
            public int GetLightIndex(IRenderingLight light)
            {
                return mLights.IndexOf(light);
            }

            public void Add(IRenderingLight light)
            {
                if (!mLights.Contains(light)) mLights.Add(light);
            }

            public void Clear()
            {
                mLights.Clear();
            }
        }

        internal OpenGLImports.AttribMask glattribmask = OpenGLImports.AttribMask.GL_CURRENT_BIT | OpenGLImports.AttribMask.GL_ENABLE_BIT;
        internal OpenGLImports.AttribMask glattribmask2 = OpenGLImports.AttribMask.GL_COLOR_BUFFER_BIT;
        /// <summary>
        /// The thinnest line, in pixels, OpenGL draws.
        /// </summary>
        internal float mLineWidthMinimumDefault = 1.0f;
        /// <summary>
        /// True while an OpenGL context is current for the renderer.
        /// </summary>
        internal bool mIsLockGL = false;
        bool mIsDrawEdgeOn = false;
        bool mColorBufferOn = true;
        uint mActiveGLList = 0;
        glLists mListItems = new glLists();
        LightManager mLManager = new LightManager();

        public vdrawglRender_opengl_2(vdRender OriginalRender)
            : base(OriginalRender)
        {
        }

        internal glLists ListItems
        {
            get { return mListItems; }
        }

        internal LightManager LManager
        {
            get { return mLManager; }
        }

        #region context
        /// <summary>
        /// Binds the engine to the current OpenGL context, if there is one, and then has the
        /// engine hand its draw buffers to OnDrawArrays.
        /// </summary>
        public override void Lock()
        {
            base.Lock();
            mIsLockGL = vdgl.LockGL(vdContext, lockStatus.glSupportExtentions) != lockStatus.none;
            if (!mIsLockGL) return;
            RegisterFunction(FunctionType.DrawArraysOverride);
            if (ListItems.linewidth0 == 0)
            {
                ListItems.linewidth0 = OpenGLImports.glGenLists(1);
                OpenGLImports.glNewList(ListItems.linewidth0, OpenGLImports.ListMode.GL_COMPILE);
                OpenGLImports.glLineWidth(mLineWidthMinimumDefault);
                OpenGLImports.glEndList();
            }
        }

        public override void UnLock()
        {
            if (mIsLockGL)
            {
                UnRegisterFunction(FunctionType.DrawArraysOverride);
                vdgl.UnLockGL(vdContext);
                mIsLockGL = false;
            }
            base.UnLock();
        }

        /// <summary>
        /// True while the renderer holds its lock, so a caller that did not take it leaves it.
        /// </summary>
        public bool IsLockOpenGLContect()
        {
            return IsLock;
        }

        /// <summary>
        /// Takes the renderer's lock if it is not held; true when OpenGL is bound to it.
        /// </summary>
        public bool LockOpenGLContect()
        {
            if (!IsLock) Lock();
            return mIsLockGL;
        }

        public void UnLockOpenGLContect()
        {
            UnLock();
        }

        public void Flush(int list)
        {
        }

        /// <summary>
        /// Has the engine hand over the draw buffers it holds; only with OpenGL current.
        /// </summary>
        internal void FlushDrawBuffers(int mode)
        {
            if (!mIsLockGL) return;
            vdgl.FlushDrawBuffers(vdContext, mode);
        }
        #endregion

        #region edges, shadows, lights
        public override bool StartEdgeRender()
        {
            mIsDrawEdgeOn = base.StartEdgeRender();
            return mIsDrawEdgeOn;
        }

        public override void StopEdgeRender()
        {
            base.StopEdgeRender();
            mIsDrawEdgeOn = false;
        }

        /// <summary>
        /// True between StartEdgeRender and StopEdgeRender when edges are drawn.
        /// </summary>
        internal bool IsDrawEdgeOn
        {
            get { return mIsDrawEdgeOn; }
        }

        /// <summary>
        /// The modes that draw the edges of faces over them.
        /// </summary>
        internal bool SupportEdgeRender
        {
            get { return RenderMode == vdRender.Mode.Hide || RenderMode == vdRender.Mode.ShadeOn || RenderMode == vdRender.Mode.RenderOn; }
        }

        internal bool IsEdgeColorEmpty
        {
            get { return vdRender.IsColorEmpty(EdgeColor); }
        }

        /// <summary>
        /// Shadow maps are drawn into buffers of the current OpenGL context, so they need the
        /// buffer extension.
        /// </summary>
        internal bool ShadowSupported
        {
            get { return mIsLockGL && OpenGLImports.Extension.Init(); }
        }

        internal vdRender.ShadowLightModeFlag ShadowLightMode
        {
            get { return (ShadowSupported && LManager.ShaowLights.Count > 0) ? vdRender.ShadowLightModeFlag.ApplyShadow : vdRender.ShadowLightModeFlag.None; }
        }

        public override bool EnableColorBuffer(bool bvalue)
        {
            bool old = base.EnableColorBuffer(bvalue);
            mColorBufferOn = bvalue;
            return old;
        }

        /// <summary>
        /// Draws the scene; the lights are collected anew for every scene.
        /// </summary>
        internal virtual vdRender.DrawStatus PureDrawScene(IDrawScene drawsceneObj)
        {
            LManager.Clear();
            return drawsceneObj.Draw();
        }

        /// <summary>
        /// Takes the light into the scene's lights when the render mode lights faces.
        /// </summary>
        public virtual void DrawLight(object sender, IRenderingLight light)
        {
            if (light == null || !SupportLights) return;
            LManager.Add(light);
        }
        #endregion

        #region lists
        /// <summary>
        /// The list being recorded; 0 when none is.
        /// </summary>
        internal virtual uint ActiveGLList
        {
            get { return mActiveGLList; }
        }

        public override bool IsCreatingList
        {
            get { return ActiveGLList != 0; }
        }

        internal virtual void CallGLList(uint listid)
        {
            OpenGLImports.glCallList(listid);
        }

        /// <summary>
        /// Records the item into the display list listid (a new one for 0) and returns its id;
        /// the flush makes the engine's pending buffers part of the list.
        /// </summary>
        internal virtual uint CreateGLList(IRenderListItem listItem, uint listid)
        {
            if (listid == 0) listid = OpenGLImports.glGenLists(1);
            OpenGLImports.glNewList(listid, OpenGLImports.ListMode.GL_COMPILE);
            mActiveGLList = listid;
            base.DrawList(listItem);
            FlushDrawBuffers(-1);
            mActiveGLList = 0;
            OpenGLImports.glEndList();
            return listid;
        }

        /// <summary>
        /// With OpenGL current, an item with a DrawingList is recorded into a list the first
        /// time it is drawn, or again after ListDeleted (keeping its id), and its list is
        /// replayed. Without OpenGL, while a list records, or for items excluded from 3d lists
        /// the item is drawn at once.
        /// </summary>
        public override int DrawList(IRenderListItem listItem)
        {
            if (listItem == null) return -1;
            IntPtr List = listItem.DrawingList;
            if (!mIsLockGL || List == IntPtr.Zero || ActiveGLList != 0 || (listItem.Draw3DFlag & Draw3DFlagEnum.ExcludeFrom3DList) != 0)
                return base.DrawList(listItem);
            glLists lists = ListItems;
            uint gllist = 0;
            if (!lists.mgllists.TryGetValue(List, out gllist) || lists.mgllists_Deleted.Remove(List))
            {
                gllist = CreateGLList(listItem, gllist);
                lists.mgllists[List] = gllist;
            }
            CallGLList(gllist);
            return 0;
        }

        /// <summary>
        /// Marks the item's list to be recorded again when the item is next drawn.
        /// </summary>
        public override void ListDeleted(IRenderListItem fig)
        {
            IntPtr pList = fig.DrawingList;
            if (ListItems.mgllists.ContainsKey(pList)) ListItems.mgllists_Deleted.Add(pList);
        }

        public override void ClearDisplayLists(bool bFinalized)
        {
            foreach (uint list in ListItems.mgllists.Values)
            {
                if (OpenGLImports.glIsList(list) != 0) OpenGLImports.glDeleteLists(list, 1);
            }
            ListItems.mgllists.Clear();
            ListItems.mgllists_Deleted.Clear();
            ListItems.listmanager.Clear();
            base.ClearDisplayLists(bFinalized);
        }
        #endregion

        #region draw buffers
        /// <summary>
        /// Draws a draw buffer of the engine with OpenGL and frees it. Outside a list the buffer's
        /// pixel vertices are drawn with an identity modelview, and the extra attributes are kept.
        /// </summary>
        internal override void OnDrawArrays(IntPtr vdcontext, IntPtr drawbufferPtr)
        {
            IBufferWrapper drawbuffer = vdgl.WrapBuffer(drawbufferPtr);
            OpenGLImports.AttribMask mask = glattribmask;
            if (ActiveGLList == 0)
            {
                mask = mask | glattribmask2;
                OpenGLImports.glMatrixMode(OpenGLImports.MatrixMode.GL_MODELVIEW);
                OpenGLImports.glPushMatrix();
                OpenGLImports.glLoadIdentity();
            }
            OpenGLImports.glPushAttrib(mask);
            if (!SketchPureDrawArrays(drawbuffer))
                ListItems.listmanager.CallDrawBuffer(drawbuffer, this);
            OpenGLImports.glPopAttrib();
            if (ActiveGLList == 0) OpenGLImports.glPopMatrix();
            drawbuffer.Free();
        }

        /// <summary>
        /// With the color buffer off only depth is written: the buffer's vertices are drawn bare,
        /// without the color, normal and texture state CallDrawBuffer sets up, and true is
        /// returned. With the color buffer on it draws nothing and returns false.
        /// </summary>
        internal bool SketchPureDrawArrays(IBufferWrapper drawbuffer)
        {
            if (mColorBufferOn) return false;
            OpenGLImports.Primitives mode = OpenGLImports.Primitives.GL_TRIANGLES;
            if (drawbuffer.type == 0) mode = OpenGLImports.Primitives.GL_POINTS;
            else if (drawbuffer.type == 1) mode = OpenGLImports.Primitives.GL_LINES;
            else if (drawbuffer.type == 7) mode = OpenGLImports.Primitives.GL_QUADS;
            OpenGLImports.glEnableClientState(OpenGLImports.Arrays.GL_VERTEX_ARRAY);
            OpenGLImports.glVertexPointer(3, OpenGLImports.PixelType.GL_DOUBLE, drawbuffer.VERTEXSIZE * 8, drawbuffer.pointer(0));
            OpenGLImports.glDrawArrays(mode, 0, drawbuffer.curitem / drawbuffer.VERTEXSIZE);
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_VERTEX_ARRAY);
            return true;
        }
        #endregion
    }
}

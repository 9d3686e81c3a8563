/*
 * Caches entity drawings as replayable lists of captured draw buffers for an OpenGL-backed
 * renderer. While locked, vdrawglRender_3 routes draw-array calls through OnDrawArrays. When
 * DrawList meets an entity with no cached list, it sets a neutral render state and opens a list in
 * ListManager. It then lets the base renderer draw, so each buffer is cloned into that list, and
 * records the entity's drawing-list pointer against the list id in glListItems. Later DrawList
 * calls replay the stored buffers, ListDeleted and UpdateAllLists mark pointers stale so the next
 * draw rebuilds into the same id, and ClearAllLists resets the whole cache.
 */
using System;
using System.Collections.Generic;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Render.OpenGL;
using static MiviTro.Render.vdglTypes;

namespace vdShader
{
    /// <summary>
    /// Stores recorded lists of draw buffers. A list id is its 1-based position in mLists, so 0
    /// means no list, and only the list named by activelist receives buffers.
    /// </summary>
    class ListManager
    {
        /// <summary>
        /// Id of the list being filled, or 0 when none is open; FillList and AddBufferToList refuse
        /// to add while it is 0.
        /// </summary>
        public uint activelist;
        /// <summary>
        /// Lists are never removed one at a time, so ids stay stable until Clear empties
        /// everything.
        /// </summary>
        public vdArray<vdArray<IBufferWrapper>> mLists = new vdArray<vdArray<IBufferWrapper>>();

        public ListManager()
        { }

        /// <summary>
        /// Frees every buffer in every list before dropping the lists, so every id becomes invalid;
        /// activelist is left as it is.
        /// </summary>
        public void Clear()
        {
            foreach (vdArray<IBufferWrapper> item in mLists)
            {
                ClearList(item);
            }
            mLists.RemoveAll();
        }

        /// <summary>
        /// Calls Free on each buffer the list holds, then empties it; the list stays in mLists so
        /// its id can be reused.
        /// </summary>
        private void ClearList(vdArray<IBufferWrapper> item)
        {
            foreach (IBufferWrapper buff in item)
            {
                buff.Free();
            }
            item.RemoveAll();
        }

        /// <summary>
        /// Reuses an existing id or allocates a new one. Example: with 2 lists, NewList(0) or
        /// NewList(5) appends a third and returns 3, while NewList(2) frees list 2's old buffers
        /// and returns 2. Either way the returned list becomes active and empty.
        /// </summary>
        public uint NewList(uint listid)
        {
            if (listid == 0 || listid > mLists.Count)
            {
                mLists.AddItem(new vdArray<IBufferWrapper>());
                listid = (uint)mLists.Count;
            }
            vdArray<IBufferWrapper> list = mLists[(int)listid - 1];
            ClearList(list);

            activelist = listid;
            return listid;

        }
        public void EndList()
        {
            activelist = 0;
        }

        /// <summary>
        /// Stores a clone made with AsManage in the active list. Returns false when no list is open
        /// or the clone is null, which tells the caller to draw the buffer itself.
        /// </summary>
        public bool FillList(IBufferWrapper drawbuffer, bool AsManage)
        {
            if (activelist == 0)
            {
                return false;
            }
            IBufferWrapper clone = drawbuffer.Clone(AsManage);
            if (clone == null)
            {
                return false;
            }
            return AddBufferToList(clone);
        }

        /// <summary>
        /// Appends without cloning, so the list holds this wrapper and Free is called on it by
        /// ClearList or Clear.
        /// </summary>
        public bool AddBufferToList(IBufferWrapper drawbuffer)
        {
            if (activelist == 0)
            {
                return false;
            }
            vdArray<IBufferWrapper> list = mLists[(int)activelist - 1];
            list.AddItem(drawbuffer);
            return true;
        }
    }
    
    /// <summary>
    /// Holds all cached list state for a renderer: the buffer lists, single named GL ids, and maps
    /// from an entity's drawing-list pointer, image handle or item to an id.
    /// </summary>
    class glListItems
    {
        public ListManager listmanager = new ListManager();


        /// <summary>
        /// Named GL display list ids where 0 means not created; ClearAllLists deletes each one
        /// glIsList accepts and resets it to 0.
        /// </summary>
        public uint bkcolorlist = 0;
        public uint forcolorlist = 0;
        public uint texture2dlist = 0;
        public uint texturedisablelist = 0;
        public uint hideshaonlist = 0;
        public uint ShadowTextureBind = 0;
        public uint solidforcevisibility = 0;
        public uint edgeonInvisible = 0;
        public uint edgeonVisible = 0;
        public uint edgeonColor = 0;
        public uint edgeonWidth = 0;
        public uint linewidth0 = 0;
        public uint forceDisableColorOnHide = 0;
        /// <summary>
        /// Items DrawList found unsuitable for caching; they are drawn directly until ListDeleted
        /// or ClearAllLists removes them. Only the keys are consulted.
        /// </summary>
        public Dictionary<IRenderListItem, uint> mExcludeFromList = new Dictionary<IRenderListItem, uint>();

        public Dictionary<IRenderListItem, uint> mSub_gllists = new Dictionary<IRenderListItem, uint>();

        /// <summary>
        /// Image handle to GL texture name; ClearAllLists deletes these textures and lowers
        /// vdgl.nTextures.
        /// </summary>
        public Dictionary<nint, uint> mImageBinds = new Dictionary<nint, uint>();

        /// <summary>
        /// Drawing-list pointer to the ListManager id of its cached buffers.
        /// </summary>
        public Dictionary<nint, uint> mgllists = new Dictionary<nint, uint>();
        /// <summary>
        /// Entries of mgllists whose recording set the TransparentObject bit; these still replay
        /// while blending is on and make SupportAlphaBlending true.
        /// </summary>
        public Dictionary<nint, uint> mgllists_WithTransparent = new Dictionary<nint, uint>();
        public Dictionary<nint, uint> mgllists_EdgeOn = new Dictionary<nint, uint>();
        /// <summary>
        /// Pointers whose cached list is stale; DrawList rebuilds them into the id kept in mgllists
        /// instead of replaying. The value stored here is not read by DrawList.
        /// </summary>
        public Dictionary<nint, uint> mgllists_Deleted = new Dictionary<nint, uint>();

        public glListItems()
        { }
        /// <summary>
        /// Marks every cached pointer stale without freeing anything, so each is re-recorded into
        /// its existing id the next time it is drawn.
        /// </summary>
        public void UpdateAllLists()
        {
            foreach (KeyValuePair<nint, uint> item in mgllists)
            {
                if (!mgllists_Deleted.ContainsKey(item.Key))
                {
                    mgllists_Deleted.Add(item.Key, item.Value);
                }
            }
        }
        /// <summary>
        /// With a context, deletes GL objects inside it first; with null, as ClearDisplayLists
        /// passes, only the managed state below is reset.
        /// </summary>
        public void ClearAllLists(IopenglControl glcontext)
        {
            if (glcontext != null)
            {
                // The C# lock serializes threads on the context object. The GL-level lock is taken
                // only if not already held and released in finally only if taken here, so a
                // caller's outer lock stays in place.
                lock (glcontext)
                {
                    bool called = glcontext.IsLock();
                    if (!called)
                    {
                        glcontext.LockOpenGLContect();
                    }
                    try
                    {
                        // glIsList skips ids that are 0 or not recognized as lists, so unset
                        // fields are harmless.
                        if (OpenGLImports.glIsList(bkcolorlist) != 0)
                        {
                            OpenGLImports.glDeleteLists(bkcolorlist, 1); 
                        }
                        if (OpenGLImports.glIsList(forcolorlist) != 0)
                        {
                            OpenGLImports.glDeleteLists(forcolorlist, 1); 
                        }
                        if (OpenGLImports.glIsList(texture2dlist) != 0)
                        {
                            OpenGLImports.glDeleteLists(texture2dlist, 1); 
                        }
                        if (OpenGLImports.glIsList(texturedisablelist) != 0)
                        {
                            OpenGLImports.glDeleteLists(texturedisablelist, 1); 
                        }
                        if (OpenGLImports.glIsList(hideshaonlist) != 0)
                        {
                            OpenGLImports.glDeleteLists(hideshaonlist, 1); 
                        }
                        if (OpenGLImports.glIsList(ShadowTextureBind) != 0)
                        {
                            OpenGLImports.glDeleteLists(ShadowTextureBind, 1); 
                        }                    
                        if (OpenGLImports.glIsList(solidforcevisibility) != 0)
                        {
                            OpenGLImports.glDeleteLists(solidforcevisibility, 1); 
                        }               
                        if (OpenGLImports.glIsList(edgeonInvisible) != 0)
                        {
                            OpenGLImports.glDeleteLists(edgeonInvisible, 1); 
                        }                    
                        if (OpenGLImports.glIsList(edgeonVisible) != 0)
                        {
                            OpenGLImports.glDeleteLists(edgeonVisible, 1); 
                        }  
                        if (OpenGLImports.glIsList(edgeonColor) != 0)
                        {
                            OpenGLImports.glDeleteLists(edgeonColor, 1); 
                        }                    
                        if (OpenGLImports.glIsList(edgeonWidth) != 0)
                        {
                            OpenGLImports.glDeleteLists(edgeonWidth, 1); 
                        }                  
                        if (OpenGLImports.glIsList(linewidth0) != 0)
                        {
                            OpenGLImports.glDeleteLists(linewidth0, 1); 
                        }                 
                        if (OpenGLImports.glIsList(forceDisableColorOnHide) != 0)
                        {
                            OpenGLImports.glDeleteLists(forceDisableColorOnHide, 1); 
                        }                    

                        // The vdgl counters drop only for ids GL recognized and deleted.
                        foreach (KeyValuePair<nint, uint> item in mgllists)
                        {
                            if (OpenGLImports.glIsList(item.Value) != 0)
                            {
                                OpenGLImports.glDeleteLists(item.Value, 1);
                                vdgl.nLists--;
                            }
                        }
                        foreach (KeyValuePair<nint, uint> item in mgllists_EdgeOn)
                        {
                            if (OpenGLImports.glIsList(item.Value) != 0)
                            {
                                OpenGLImports.glDeleteLists(item.Value, 1);
                                vdgl.nLists--;
                            }
                        }
                        foreach (KeyValuePair<IRenderListItem, uint> item in mSub_gllists)
                        {
                            if (OpenGLImports.glIsList(item.Value) != 0)
                            {
                                OpenGLImports.glDeleteLists(item.Value, 1);
                                vdgl.nLists--;
                            }
                        }
                        foreach (KeyValuePair<nint, uint> item in mImageBinds)
                        {
                            if (OpenGLImports.glIsTexture(item.Value) != 0)
                            {
                                OpenGLImports.glDeleteTextures(1, new uint[] { item.Value });
                                vdgl.nTextures--;
                            }
                        }
                    }
                    catch
                    { }
                    finally
                    {
                        if (!called)
                        {
                            glcontext.UnLockOpenGLContect();
                        }
                    }
                }
            }

            // Runs even when GL deletion was skipped or threw: it frees every captured buffer and
            // invalidates all list ids.
            listmanager.Clear();

            // Zeroed so every named id reads as not created again.
            bkcolorlist = 0;
            forcolorlist = 0;
            texture2dlist = 0;
            texturedisablelist = 0;
            hideshaonlist = 0;
            solidforcevisibility = 0;
            edgeonInvisible = 0;
            edgeonVisible = 0;
            edgeonColor = 0;
            edgeonWidth = 0;
            linewidth0 = 0;
            forceDisableColorOnHide = 0;
            ShadowTextureBind = 0;
            mExcludeFromList.Clear();

            mgllists.Clear();
            mSub_gllists.Clear();
            mgllists_WithTransparent.Clear();
            mgllists_EdgeOn.Clear();
            mgllists_Deleted.Clear();
            mImageBinds.Clear();
        }

    }

    /// <summary>
    /// Renderer that, while locked, hooks draw-array and mesh calls and caches entity drawings as
    /// buffer lists.
    /// </summary>
    class vdrawglRender_3 : vdrawglRender
    {
        /// <summary>
        /// When set, list state comes from this shared object instead of mListItems.
        /// </summary>
        IvdOpenGLShared mShared;

        /// <summary>
        /// Result of the GL lock; FlushDrawBuffers does nothing while it is lockStatus.none, that
        /// is outside Lock and UnLock.
        /// </summary>
        lockStatus mLockStatus;
        public vdrawglRender_3(vdRender OriginalRender)
            : base(OriginalRender)
        { }

        /// <summary>
        /// Toggles the DrawArraysOverride and DrawMeshOverride hooks for the span of a lock.
        /// </summary>
        void RegisterFunctionOverrride(bool bregister)
        {
            if (bregister)
            {
                RegisterFunction(FunctionType.DrawArraysOverride);
                RegisterFunction(FunctionType.DrawMeshOverride);
            }
            else
            {
                UnRegisterFunction(FunctionType.DrawArraysOverride);
                UnRegisterFunction(FunctionType.DrawMeshOverride);
            }
        }
        /// <summary>
        /// Base lock first, then hooks, then the GL lock with list use; UnLock undoes these in
        /// reverse order.
        /// </summary>
        public override void Lock()
        {
            base.Lock();
            RegisterFunctionOverrride(true);
            mLockStatus = vdgl.LockGL(vdContext, lockStatus.lockWhenUseList);
        }

        public override void UnLock()
        {
            vdgl.UnLockGL(vdContext);
            mLockStatus = lockStatus.none;
            RegisterFunctionOverrride(false);
            base.UnLock();
        }
        /// <summary>
        /// Every list lookup goes through here, so a shared cache is used whenever mShared is set.
        /// </summary>
        glListItems ListItems
        {
            get
            {
                if (mShared != null)
                {
                    return mShared.ListItems;
                }
                return mListItems;
            }
        }

        /// <summary>
        /// Nonzero while CreateGLList is recording; DrawList then draws nested items through the
        /// base so they land in the open list.
        /// </summary>
        uint ActiveGLList
        {
            get
            {
                return ListItems.listmanager.activelist;
            }
        }
        /// <summary>
        /// Pushes pending buffered draws out around list recording, so the list is not drawn over
        /// by earlier or later geometry; skipped when not locked.
        /// </summary>
        void FlushDrawBuffers(int mode)
        {
            if (mLockStatus == lockStatus.none)
            {
                return;
            }
            vdgl.FlushDrawBuffers(vdContext, mode);
        }
        glListItems mListItems = new glListItems();

        /// <summary>
        /// True only if the base allows blending and some cached list is transparent or the context
        /// reports the TransparentObject bit; without a context val stays 0 and only the cache
        /// counts.
        /// </summary>
        internal override bool SupportAlphaBlending
        {
            get
            {
                double val = 0;
                if (vdContext != IntPtr.Zero)
                {
                    vdgl.GetPropertyValue(vdContext, PropertyTypeGet.TransparentObject, ref val);
                }

                return base.SupportAlphaBlending && (ListItems.mgllists_WithTransparent.Count > 0 || ((int)val & (int)TransparentStates.TransparentObject) != 0);
            }
        }

        /// <summary>
        /// Invalidates lazily: the pointer is only marked stale and its buffers and id stay until
        /// DrawList rebuilds them. Removing the exclusion lets the item be tried for caching again.
        /// </summary>
        public override void ListDeleted(IRenderListItem fig)
        {
            IntPtr pList = fig.DrawingList;
            if (ListItems.mExcludeFromList.ContainsKey(fig))
            {
                ListItems.mExcludeFromList.Remove(fig);
            }
            if (pList == IntPtr.Zero)
            {
                return;
            }
            if (ListItems.mgllists_Deleted.ContainsKey(pList))
            {
                return;
            }
            uint gllist = 0;
            ListItems.mgllists_Deleted.Add(pList, gllist);
        }
        /// <summary>
        /// Opens or reuses list listid, lets the base renderer draw while it is active so
        /// OnDrawArrays stores each buffer instead of drawing it, then closes it. Returns the id
        /// used; 0 or an out-of-range listid gets a fresh one.
        /// </summary>
        uint CreateGLList(IRenderListItem listItem, uint listid)
        {
            listid = ListItems.listmanager.NewList(listid);

            //draw the entity
            base.DrawList(listItem);

            //to avoid displaying list over our list
            FlushDrawBuffers(-1);
            ListItems.listmanager.EndList();
            return listid;
        }
        /// <summary>
        /// Returns -1 for a null item or a zero drawing list, 0 after replaying a cached list, or
        /// the base result when drawing directly.
        /// </summary>
        public override int DrawList(IRenderListItem listItem)
        {
            if (listItem == null)
            {
                return -1;
            }
            IntPtr List = listItem.DrawingList;
            if (List == IntPtr.Zero)
            {
                return -1;
            }
            // Items flagged ExcludeFrom3DList never use the cache.
            bool isDrawChild = (listItem.Draw3DFlag & Draw3DFlagEnum.ExcludeFrom3DList) == 0;
            if (!isDrawChild)
            {
                return  base.DrawList(listItem);
            }
            if (IsCreatingList || ActiveGLList > 0)
            {
                return base.DrawList(listItem);
            }
            // With a LockPenStyle set, drawing neither reads nor builds a cache entry.
            if (LockPenStyle != null && !IsCreatingList && ActiveGLList == 0)
            {
                return base.DrawList(listItem);
            }

            glListItems lists = ListItems;

            if (lists.mExcludeFromList.ContainsKey(listItem))
            {
                return base.DrawList(listItem);
            }
            uint gllist = 0;
            // Stale entry: keep its old id so CreateGLList clears and refills the same list, and
            // drop every mapping so the code below re-records it. Example: pointer P cached as id
            // 1 and marked stale gives gllist 1, and NewList(1) frees list 1's buffers and refills
            // it.
            if (lists.mgllists_Deleted.ContainsKey(List))
            {
                if (lists.mgllists.ContainsKey(List))
                {
                    gllist = lists.mgllists[List];
                }
                lists.mgllists_Deleted.Remove(List);
                lists.mgllists.Remove(List);
                if (lists.mgllists_WithTransparent.ContainsKey(List))
                {
                    lists.mgllists_WithTransparent.Remove(List);
                }
            }
            else
            {
                //if the item exists in the list than draw it.
                if (lists.mgllists.ContainsKey(List))
                {
                    gllist = lists.mgllists[List];
                    // While blending is on only transparent lists replay; opaque ones are skipped
                    // on that pass.
                    if (!IsBlendingOn || ListItems.mgllists_WithTransparent.ContainsKey(List))
                    {
                        CallGLList(gllist);
                    }
                    if (ListItems.mgllists_WithTransparent.ContainsKey(List))
                    {
                        // Marks the context as drawing a transparent object, as it was when this
                        // list was recorded.
                        vdgl.SetPropertyValue(vdContext, PropertyType.TransparentObject, new double[] { (double)TransparentStates.TransparentObject });
                    }
                    if (!TestDrawBreak())
                    {
                        TestTimerEvent();
                    }
                    return 0;
                }
            }
            // Solid hatches, skipped items, lists flagged for exclusion, and big text unless
            // StrechText is set are remembered in mExcludeFromList and drawn directly from then
            // on.
            ListStatus status = vdgl.GetListStatus(vdContext, List);
            if (((status & (ListStatus.OGL_SOLHATCH | ListStatus.OGL_SKIP | ListStatus.OGL_EXCLUDEFROMLIST)) != 0)
                || ((status & (ListStatus.OGL_BIGTEXT)) != 0 && !GlobalProperties.StrechText))
            {
                lists.mExcludeFromList.Add(listItem, 0);
                return base.DrawList(listItem);
            }

            //to avoid displaying incorrected list;
            FlushDrawBuffers(-1);

            // Saves state, then records under a neutral one: draw mode and solid type disabled, no
            // transparency, filled polygons, blending on, a zero-width pen with all by-block
            // properties, and no bound image. Everything is restored after recording.
            PushToViewMatrix();
            double drawmode = 0; vdgl.GetPropertyValue(vdContext, PropertyTypeGet.DrawMode, ref drawmode);
            double transparentobject = 0; vdgl.GetPropertyValue(vdContext, PropertyTypeGet.TransparentObject, ref transparentobject);
            double polygonmode = 0; vdgl.GetPropertyValue(vdContext, PropertyTypeGet.FillMode, ref polygonmode);
            double solidtype = 0; vdgl.GetPropertyValue(vdContext, PropertyTypeGet.SolidType, ref solidtype);
            double blendmode = 0; vdgl.GetPropertyValue(vdContext, PropertyTypeGet.BlengMode, ref blendmode);
            vdgl.SetPropertyValue(vdContext, PropertyType.DrawMode, new double[] { (int)PropertyValues.PROPERTY_DISABLE });
            vdgl.SetPropertyValue(vdContext, PropertyType.TransparentObject, new double[] { 0 });
            vdgl.SetPropertyValue(vdContext, PropertyType.SolidType, new double[] { (int)PropertyValues.PROPERTY_DISABLE });
            vdgl.SetPropertyValue(vdContext, PropertyType.FillMode, new double[] { (int)vdRender.PolygonModeEnum.FILL });
            vdgl.SetPropertyValue(vdContext, PropertyType.BlengMode, new double[] { (int)PropertyValues.PROPERTY_ENABLE });

            vdGdiPenStyle pen = new vdGdiPenStyle();
            pen.SetLwWidth(0, null);
            pen.ByBlockProperties = vdGdiPenStyle.ByblockTypeEnum.All;
            PushPenstyle(pen);

            OnImageBind(IntPtr.Zero, MATERIAL_FLAG.MATERIAL_NONE);

            // MakeList at 1 and back to 0 brackets the recording in the native layer.
            vdgl.SetPropertyValue(vdContext, PropertyType.MakeList, new double[] { 1 });

            gllist = CreateGLList(listItem, gllist);

            vdgl.SetPropertyValue(vdContext, PropertyType.MakeList, new double[] { 0 });

            // Read before restoring, so it holds the transparency state the recording itself
            // produced.
            double oldtransparentObject = 0;
            vdgl.GetPropertyValue(vdContext, PropertyTypeGet.TransparentObject, ref oldtransparentObject);

            PopPenstyle();
            vdgl.SetPropertyValue(vdContext, PropertyType.DrawMode, new double[] { drawmode });
            vdgl.SetPropertyValue(vdContext, PropertyType.TransparentObject, new double[] { transparentobject });
            vdgl.SetPropertyValue(vdContext, PropertyType.FillMode, new double[] { polygonmode });
            vdgl.SetPropertyValue(vdContext, PropertyType.SolidType, new double[] { solidtype });
            vdgl.SetPropertyValue(vdContext, PropertyType.BlengMode, new double[] { blendmode });
            OnImageBind(IntPtr.Zero, MATERIAL_FLAG.MATERIAL_NONE);
            PopMatrix();


            lists.mgllists.Add(List, gllist);
            // A recording that set the bit marks a transparent list; the bit is set again because
            // the restore above put back the pre-recording value.
            if (((int)oldtransparentObject & (int)TransparentStates.TransparentObject) != 0)
            {
                vdgl.SetPropertyValue(vdContext, PropertyType.TransparentObject, new double[] { (double)TransparentStates.TransparentObject });
                if (!lists.mgllists_WithTransparent.ContainsKey(List))
                {
                    lists.mgllists_WithTransparent.Add(List, gllist);//helpfull for alphablending
                }
            }

            // The recursive call now finds the pointer in mgllists and not stale, so it replays
            // the list and returns 0; a first draw therefore records and then replays.
            return DrawList(listItem);
        }


        /// <summary>
        /// While a list is open, the buffer is cloned into it and not drawn now; otherwise it is
        /// drawn at once and its wrapper freed.
        /// </summary>
        internal override void OnDrawArrays(IntPtr vdcontext, IntPtr drawbufferPtr)
        {
            IBufferWrapper drawbuffer = vdgl.WrapBuffer(drawbufferPtr);
            if (ListItems.listmanager.FillList(drawbuffer, false))
            {
                return;
            }
            CallDrawBuffer(drawbuffer, false);
            drawbuffer.Free();
        }


        /// <summary>
        /// Passes null, so no GL names are deleted here; only the managed buffers and maps are
        /// cleared.
        /// </summary>
        public override void ClearDisplayLists(bool bFinalized)
        {
            base.ClearDisplayLists(bFinalized);
            ListItems.ClearAllLists(null);
        }

        /// <summary>
        /// Replays stored buffers in recording order. An id of 0 or beyond mLists.Count, such as
        /// one left over after Clear, draws nothing.
        /// </summary>
        void CallGLList(uint listid)
        {
            if (listid == 0 || listid > ListItems.listmanager.mLists.Count)
            {
                return;
            }
            vdArray<IBufferWrapper> list = ListItems.listmanager.mLists[(int)listid - 1];
            foreach (IBufferWrapper buff in list)
            {
                CallDrawBuffer(buff, true);
            }
        }
        /// <summary>
        /// The pinned address stays valid only until handle.Free, so vdgl.DrawBuffer must finish
        /// with it before returning. An unallocated handle draws nothing.
        /// </summary>
        void CallDrawBuffer(IBufferWrapper drawbuffer, bool iscallFromList)
        {
            System.Runtime.InteropServices.GCHandle handle = drawbuffer.ToHandle();
            if (handle.IsAllocated)
            {
                vdgl.DrawBuffer(vdContext, handle.AddrOfPinnedObject(), iscallFromList);
                handle.Free();
            }
        }


        /// <summary>
        /// Forwards the mesh arrays straight to vdgl.DrawMesh, so meshes on this path are drawn at
        /// once and never stored in a list.
        /// </summary>
        internal override void OnDrawMesh(IntPtr contextPtr, int mesh_items, byte mesh_stride, double[] midpoint, IntPtr mesh_verts, IntPtr mesh_normals, IntPtr colors, IntPtr textures, IntPtr edges, byte[] color, double[] modelmatrix, IntPtr curImage, int texture_flags)
        {
            int res = 0;
            vdgl.DrawMesh(contextPtr, mesh_items, mesh_stride, midpoint, mesh_verts, mesh_normals, colors, textures, edges, texture_flags, color, ref res);       
        }

    }
    /// <summary>
    /// Renderer variant that only locks the GL context with extension support; it registers no
    /// hooks and keeps no list cache.
    /// </summary>
    class vdrawglRender_2 : vdrawglRender
    {
        public vdrawglRender_2(vdRender OriginalRender)
            : base(OriginalRender)
        { }

        public override void Lock()
        {
            base.Lock();
            vdgl.LockGL(vdContext, lockStatus.glSupportExtentions);
        }
        public override void UnLock()
        {
            vdgl.UnLockGL(vdContext);
            base.UnLock();
        }

    }
}

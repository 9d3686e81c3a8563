/*
 * Records draw buffers into numbered lists and replays them through OpenGL vertex arrays. NewList
 * opens or reuses a list and makes it active, FillList appends each incoming buffer to that active
 * list, and EndList stops recording. When the render type name contains "glv31" and the buffer
 * extension initialises, FillList also uploads the buffer into a GL buffer object. CallList
 * replays a list by passing each stored buffer to CallDrawBuffer, which sets colour, arrays and
 * state for points, lines or surfaces and restores that state afterwards. List ids are 1-based
 * positions in mLists, with 0 meaning no list.
 */
using System;
using static MiviTro.Render.vdglTypes;
using MiviTro.Render.OpenGL;
using MiviTro.Generics;
using MiviTro.Geometry;

namespace MiviTro.Render
{
    internal class ListManager
    {
        /// <summary>
        /// Each inner array is one recorded list; list id n lives at index n-1, so ids stay valid
        /// only while no list is removed.
        /// </summary>
        vdArray<vdArray<vdglTypes.IBufferWrapper>> mLists = new vdArray<vdArray<vdglTypes.IBufferWrapper>>();


        /// <summary>
        /// Id of the list being recorded, or 0 when recording is off; FillList checks it to decide
        /// whether to keep a buffer.
        /// </summary>
        public uint activelist;
        public ListManager() { }

        /// <summary>
        /// Frees every buffer of every list before dropping the lists, so later NewList calls start
        /// numbering again from 1.
        /// </summary>
        public void Clear()
        {
            foreach (vdArray<vdglTypes.IBufferWrapper> item in this.mLists)
            {
                ClearList(item);
            }
            this.mLists.RemoveAll();
        }

        /// <summary>
        /// Releases both the wrapper's own data and its GL buffer object, then empties the list
        /// while keeping the list slot and its id.
        /// </summary>
        void ClearList(vdArray<vdglTypes.IBufferWrapper> item)
        {
            foreach (vdglTypes.IBufferWrapper drawbuffer in item)
            {
                drawbuffer.Free();
                // bufid is nonzero only for buffers uploaded by FillList; zeroing it keeps a
                // second clear from deleting the same GL id again.
                if (drawbuffer.bufid != 0)
                {
                    OpenGLImports.Extension.glDeleteBuffersARB(1, new uint[] { drawbuffer.bufid });
                    drawbuffer.bufid = 0;

                }
            }
            item.RemoveAll();
        }

        /// <summary>
        /// Returns the id actually used, which can differ from the one passed in.
        /// </summary>
        public uint NewList(uint listid)
        {

            // Id 0 or an unknown id always appends a new list. For example, with 3 lists and
            // listid 0 or 10, a fourth list is added and 4 is returned, not 10.
            if ((listid == 0) || (listid > mLists.Count))
            {
                mLists.AddItem(new vdArray<vdglTypes.IBufferWrapper>());
                listid = (uint)mLists.Count;
            }

            // An existing id is reused: its old buffers are released before new ones are recorded
            // into it.
            vdArray<vdglTypes.IBufferWrapper> list = mLists[(int)listid - 1];
            this.ClearList(list);
            activelist = listid;
            return listid;
        }
        /// <summary>
        /// After this, FillList returns false and buffers are drawn immediately by the caller
        /// instead of being recorded.
        /// </summary>
        public void EndList() { activelist = 0; }

        /// <summary>
        /// Draws one buffer. Vertex data are doubles with a stride of vertexsize*8 bytes, and
        /// pointer reads position at 0, colour at 4, normal at 8 and texture coordinates at 12.
        /// </summary>
        public void CallDrawBuffer(vdglTypes.IBufferWrapper drawbuffer, vdShader.vdrawglRender_opengl_2 render)
        {
            // Once a GL buffer object is bound, the array pointers below refer to that buffer
            // instead of client memory.
            if (drawbuffer.bufid != 0)
            {
                OpenGLImports.Extension.glBindBufferARB(OpenGLImports.Extension.BufferDataType.GL_ARRAY_BUFFER_ARB, drawbuffer.bufid);
            }
            // Pairs with glPopAttrib at the end, so the enables, widths, modes and colours changed
            // here are undone after the draw.
            OpenGLImports.glPushAttrib(render.glattribmask);
            // Uses an always-passing stencil test with activeid as the reference value.
            if (drawbuffer.enableactiveid != 0)
                OpenGLImports.glStencilFunc(OpenGLImports.ComparisonFunction.GL_ALWAYS, drawbuffer.activeid, 0xFFFFFFFF);

            // Clears array states left over from earlier draws, so only the arrays enabled below
            // are read.
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_VERTEX_ARRAY);
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_NORMAL_ARRAY);
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_COLOR_ARRAY);
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_TEXTURE_COORD_ARRAY);
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_EDGE_FLAG_ARRAY);
            // curitem counts doubles, so curitem / vertexsize is the vertex count; with vertexsize
            // 16 and curitem 96, six vertices are drawn.
            int vertexsize = drawbuffer.VERTEXSIZE;

            double[] color = drawbuffer.color;
            // Constant-colour buffers use per-vertex colours when containscolors is 1, otherwise
            // the stored RGBA in color.
            if (drawbuffer.colorflag == MiviTro.Render.vdglTypes.Colorflag.CONSTcolor)
            {
                if (drawbuffer.containscolors == 1)
                {
                    OpenGLImports.glEnableClientState(OpenGLImports.Arrays.GL_COLOR_ARRAY);
                    OpenGLImports.glColorPointer(4, OpenGLImports.PixelType.GL_DOUBLE, vertexsize * 8, drawbuffer.pointer(4));

                }
                else
                    OpenGLImports.glColor4d(color[0], color[1], color[2], color[3]);
            }
            else
            {
                // Palette colours are bytes scaled to 0..1 with full opacity; an R of 255 becomes
                // 1.0.
                if (drawbuffer.colorflag == MiviTro.Render.vdglTypes.Colorflag.COLORBackGround)
                {
                    OpenGLImports.glColor4d(render.Palette.Background.R / 255.0, render.Palette.Background.G / 255.0,
                    render.Palette.Background.B / 255.0, 1.0);
                }
                else
                {
                    OpenGLImports.glColor4d(render.Palette.Forground.R / 255.0, render.Palette.Forground.G / 255.0,
                    render.Palette.Forground.B / 255.0, 1.0);
                }
            }
            // Type 1 draws lines, type 0 draws points, and any other type draws filled triangles
            // or quads.
            if (drawbuffer.type == 1)
            {
                OpenGLImports.glEnableClientState(OpenGLImports.Arrays.GL_VERTEX_ARRAY);
                OpenGLImports.glVertexPointer(3, OpenGLImports.PixelType.GL_DOUBLE, vertexsize * 8, drawbuffer.pointer(0));
                // A positive width is raised to at least the renderer minimum; width 0 uses the
                // prebuilt linewidth0 list; a negative width leaves the current width as it is.
                if (drawbuffer.width > 0)
                    OpenGLImports.glLineWidth((float)Math.Max(render.mLineWidthMinimumDefault, drawbuffer.width));
                else if (drawbuffer.width == 0)
                    OpenGLImports.glCallList(render.ListItems.linewidth0);


                // Lines are drawn unlit and untextured. Each fixed-function change is mirrored
                // into the shader custom flags so both paths agree.
                OpenGLImports.glDisable(OpenGLImports.GLCap.GL_LIGHTING);

                OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.UseLight, false);
                OpenGLImports.glDisable(OpenGLImports.GLCap.GL_TEXTURE_2D);

                OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.FragTex, false);
                OpenGLImports.glEnable(OpenGLImports.GLCap.GL_COLOR_MATERIAL);


                // GL_LINES pairs the vertices, so six vertices give three segments.
                OpenGLImports.glDrawArrays(OpenGLImports.Primitives.GL_LINES, 0, drawbuffer.curitem / vertexsize);
            }
            else if (drawbuffer.type == 0)
            {

                OpenGLImports.glEnableClientState(OpenGLImports.Arrays.GL_VERTEX_ARRAY);
                OpenGLImports.glVertexPointer(3, OpenGLImports.PixelType.GL_DOUBLE, vertexsize * 8, drawbuffer.pointer(0));
                // Unlike lines, width 0 still takes the renderer minimum here, and only a negative
                // width is skipped.
                if (drawbuffer.width >= 0)
                    OpenGLImports.glPointSize((float)Math.Max(render.mLineWidthMinimumDefault, drawbuffer.width));

                OpenGLImports.glDisable(OpenGLImports.GLCap.GL_LIGHTING);

                OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.UseLight, false);
                OpenGLImports.glDisable(OpenGLImports.GLCap.GL_TEXTURE_2D);

                OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.FragTex, false);

                OpenGLImports.glEnable(OpenGLImports.GLCap.GL_COLOR_MATERIAL);

                OpenGLImports.glDrawArrays(OpenGLImports.Primitives.GL_POINTS, 0, drawbuffer.curitem / vertexsize);
            }
            else
            {

                // Surfaces always supply normals in addition to positions.
                OpenGLImports.glEnableClientState(OpenGLImports.Arrays.GL_VERTEX_ARRAY);

                OpenGLImports.glVertexPointer(3, OpenGLImports.PixelType.GL_DOUBLE, vertexsize * 8, drawbuffer.pointer(0));
                OpenGLImports.glEnableClientState(OpenGLImports.Arrays.GL_NORMAL_ARRAY);

                OpenGLImports.glNormalPointer(OpenGLImports.PixelType.GL_DOUBLE, vertexsize * 8, drawbuffer.pointer(8));

                // Texture coordinates are supplied only when the buffer carries an image.
                bool containstextures = !drawbuffer.curimage.IsNull;
                if (containstextures)
                {
                    OpenGLImports.glEnableClientState(OpenGLImports.Arrays.GL_TEXTURE_COORD_ARRAY);
                    OpenGLImports.glTexCoordPointer(4, OpenGLImports.TexCoordPointerType.GL_DOUBLE, vertexsize * 8, drawbuffer.pointer(12));


                }


                // This flag forces surfaces to draw unlit.
                if ((drawbuffer.drawFlag & IBufferWrapper.DrawFlags.DrawFlag_ProtectLightState) != 0)
                {
                    OpenGLImports.glDisable(OpenGLImports.GLCap.GL_LIGHTING);
                    OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.UseLight, false);
                }


                // Texturing follows the render mode first; the image checks below can still
                // override it.
                if (render.RenderMode == vdRender.Mode.Render || render.RenderMode == vdRender.Mode.RenderOn)
                {
                    OpenGLImports.glEnable(OpenGLImports.GLCap.GL_TEXTURE_2D);

                    OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.FragTex, true);
                }
                else
                {
                    OpenGLImports.glDisable(OpenGLImports.GLCap.GL_TEXTURE_2D);

                    OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.FragTex, false);
                }
                // Force-no-image takes priority over any image in the buffer: the image binding is
                // cleared and colour comes from the material colour instead.
                if ((drawbuffer.drawFlag & IBufferWrapper.DrawFlags.DrawFlag_Flag_ForceNoImageBind) != 0)
                {
                    render.OnImageBind(IntPtr.Zero, vdglTypes.MATERIAL_FLAG.NoBind);
                    OpenGLImports.glDisable(OpenGLImports.GLCap.GL_TEXTURE_2D);

                    OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.FragTex, false);
                    OpenGLImports.glEnable(OpenGLImports.GLCap.GL_COLOR_MATERIAL);
                }
                else
                    if (drawbuffer.curimage.ToIntPtr != IntPtr.Zero)
                {
                    // A white ambient and diffuse material keeps the bound texture's colours,
                    // taking only its alpha from the buffer colour.
                    render.OnImageBind(drawbuffer.curimage.ToIntPtr, (vdglTypes.MATERIAL_FLAG)(drawbuffer.imageflag));
                    float alpha = (float)(color[3]);
                    OpenGLImports.glMaterialfv(OpenGLImports.FaceMode.GL_FRONT_AND_BACK, OpenGLImports.MaterialParameter.GL_AMBIENT_AND_DIFFUSE, new float[4] { 1, 1, 1, alpha });




                    // With this flag set, texturing is switched on again even in modes that turned
                    // it off above.
                    if ((drawbuffer.drawFlag & IBufferWrapper.DrawFlags.DrawFlag_DisableDisplacement) != 0)
                    {
                        OpenGLImports.glEnable(OpenGLImports.GLCap.GL_TEXTURE_2D);
                        OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.FragTex, true);
                    }
                }
                else
                {

                    // With no image, any texture bound earlier is unbound so it does not carry
                    // over to this surface.
                    render.OnImageBind(IntPtr.Zero, vdglTypes.MATERIAL_FLAG.NoBind);
                    OpenGLImports.glDisable(OpenGLImports.GLCap.GL_TEXTURE_2D);


                    OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.FragTex, false);
                    OpenGLImports.glEnable(OpenGLImports.GLCap.GL_COLOR_MATERIAL);
                }

                // Wire-flagged surfaces with edge drawing active render back faces as lines and
                // turn off texturing and normal mapping for them.
                if ((drawbuffer.drawFlag & IBufferWrapper.DrawFlags.DrawFlag_DrawWire) != 0)
                {
                    if (render.SupportEdgeRender && render.IsDrawEdgeOn)
                    {
                        OpenGLImports.glPolygonMode(OpenGLImports.FaceMode.GL_BACK, OpenGLImports.PolygonMode.GL_LINE);
                        OpenGLImports.glBindTexture(OpenGLImports.TargetTexture.GL_TEXTURE_2D, 0);

                        OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.IsModelNormalMapingAplyed, false);
                    }

                    // Edge colour is applied when edge drawing is active, or in 2D or 3D wire mode
                    // when the global EdgeColorOnWire option is set.
                    if (!render.IsEdgeColorEmpty)
                    {
                        if (render.SupportEdgeRender && render.IsDrawEdgeOn || ((render.IsWire2d || (render.RenderMode == vdRender.Mode.Wire3d)) && render.GlobalProperties.EdgeColorOnWire))
                        {
                            OpenGLImports.glColor4ubv(new byte[] { render.EdgeColor.R, render.EdgeColor.G, render.EdgeColor.B, render.EdgeColor.A });
                        }
                    }
                    // The edge pen width is scaled by the vertical DPI.
                    if (render.SupportEdgeRender && render.IsDrawEdgeOn)
                        OpenGLImports.glLineWidth(render.DpiY * render.GlobalProperties.EdgePenWidth);

                }

                // Runs the prebuilt list for shadow texture binding before every surface draw.
                OpenGLImports.glCallList(render.ListItems.ShadowTextureBind);

                if (render.ShadowLightMode == vdRender.ShadowLightModeFlag.ApplyShadow)
                    OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.IsShadowMapsUsed, true);


                // In hide mode with edges, colour writes are masked so the surface only updates
                // depth and stencil.
                if ((drawbuffer.drawFlag & IBufferWrapper.DrawFlags.DrawFlag_Flag_WriteDepthTestStencil) != 0)
                {

                    if (render.RenderMode == vdRender.Mode.Hide && render.SupportEdgeRender && render.IsDrawEdgeOn)
                        OpenGLImports.glColorMask(0, 0, 0, 0);
                }
                else
                    if ((drawbuffer.drawFlag & IBufferWrapper.DrawFlags.DrawFlag_ProtectGeometry) != 0)
                {
                    // Protected geometry is forced back to filled polygons in wire modes, so it
                    // still draws as solid faces.
                    if (render.RenderMode == vdRender.Mode.Wire3d || (render.SupportEdgeRender && render.IsDrawEdgeOn && render.RenderMode == vdRender.Mode.Hide))
                        OpenGLImports.glPolygonMode(OpenGLImports.FaceMode.GL_FRONT_AND_BACK, OpenGLImports.PolygonMode.GL_FILL);
                }



                // FillList stores edge flags just after the curitem doubles of vertex data, which
                // is the offset pointer(curitem) gives. Buffers without a GL buffer object read
                // the flags from EdgesPtr directly.
                if (drawbuffer.EdgesPtr != IntPtr.Zero)
                {
                    OpenGLImports.glEnableClientState(OpenGLImports.Arrays.GL_EDGE_FLAG_ARRAY);
                    if (drawbuffer.bufid != 0)
                        OpenGLImports.glEdgeFlagPointer(0, drawbuffer.pointer((int)drawbuffer.curitem));
                    else
                        OpenGLImports.glEdgeFlagPointer(0, drawbuffer.EdgesPtr);
                }
                // The current edge flag is set to true for the draw and reset to false afterwards.
                OpenGLImports.glEdgeFlag(1);

                // Type 7 is drawn as quads; any other surface type is drawn as triangles.
                if (drawbuffer.type == 7)
                    OpenGLImports.glDrawArrays(OpenGLImports.Primitives.GL_QUADS, 0, drawbuffer.curitem / vertexsize);
                else
                    OpenGLImports.glDrawArrays(OpenGLImports.Primitives.GL_TRIANGLES, 0, drawbuffer.curitem / vertexsize);

                OpenGLImports.glEdgeFlag(0);

            }

            // Array states are turned off again so later draws do not read this buffer's pointers.
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_VERTEX_ARRAY);
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_NORMAL_ARRAY);
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_COLOR_ARRAY);
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_TEXTURE_COORD_ARRAY);
            OpenGLImports.glDisableClientState(OpenGLImports.Arrays.GL_EDGE_FLAG_ARRAY);


            // Unbinding returns later array pointers to client memory.
            if (drawbuffer.bufid != 0)
                OpenGLImports.Extension.glBindBufferARB(OpenGLImports.Extension.BufferDataType.GL_ARRAY_BUFFER_ARB, 0);

            OpenGLImports.glPopAttrib();
            // glPopAttrib restores GL enables but not the shader flags, so the flags are re-read
            // from the restored lighting and texture state.
            OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.UseLight, OpenGLImports.glIsEnabled(OpenGLImports.GLCap.GL_LIGHTING) == 1);
            OpenGLImports.GLShaders.LightShades.SetCustomFlag((int)OpenGLImports.GLShaders.LightShades.S_CUSTOM_FLAGS.FragTex, OpenGLImports.glIsEnabled(OpenGLImports.GLCap.GL_TEXTURE_2D) == 1);
        }
        /// <summary>
        /// Returns false for id 0 or an unknown id and draws nothing. Otherwise it replays the
        /// buffers in the order FillList added them.
        /// </summary>
        public bool CallList(uint listid, vdShader.vdrawglRender_opengl_2 render)
        {


            if ((listid == 0) || (listid > mLists.Count)) return false;
            vdArray<vdglTypes.IBufferWrapper> list = mLists[(int)listid - 1];

            foreach (vdglTypes.IBufferWrapper drawbuffer in list)
            {
                CallDrawBuffer(drawbuffer, render);
            }
            return true;
        }
        /// <summary>
        /// Returns true when the buffer was recorded, which tells the caller not to draw it now.
        /// </summary>
        public bool FillList(IntPtr buffer, vdRender render)
        {
            if (this.activelist == 0) return false;
            // The wrapper is kept in the list, so it is freed later by ClearList rather than by
            // the caller.
            vdglTypes.IBufferWrapper newBuffer = MiviTro.Render.vdgl.WrapBuffer(buffer);
            if (render.GlobalProperties.CustomRenderTypeName.Contains("glv31") && OpenGLImports.Extension.Init())
            {
                uint[] ids = new uint[1];
                OpenGLImports.Extension.glGenBuffersARB(1, ids);
                newBuffer.bufid = ids[0];
                OpenGLImports.Extension.glBindBufferARB(OpenGLImports.Extension.BufferDataType.GL_ARRAY_BUFFER_ARB, newBuffer.bufid);
                // The buffer object holds vertex doubles (8 bytes each) followed by one edge-flag
                // byte per vertex. For example, curitem 96 and VERTEXSIZE 16 give 768 + 6 bytes.
                int size = 8 * newBuffer.curitem;
                int edgesSize = newBuffer.curitem / newBuffer.VERTEXSIZE;
                // Edge flags must exist before EdgesPtr is copied into the buffer object below.
                newBuffer.CreateEdgeFlags();
                OpenGLImports.Extension.glBufferDataARB(OpenGLImports.Extension.BufferDataType.GL_ARRAY_BUFFER_ARB, size + edgesSize, IntPtr.Zero, OpenGLImports.Extension.BufferDataUsage.GL_STATIC_DRAW_ARB);
                // The vertex block goes at offset 0 and the edge flags at offset size, matching
                // the pointer CallDrawBuffer uses for edge flags.
                OpenGLImports.Extension.glBufferSubDataARB(OpenGLImports.Extension.BufferDataType.GL_ARRAY_BUFFER_ARB, 0, size, newBuffer.pointer(-1));
                OpenGLImports.Extension.glBufferSubDataARB(OpenGLImports.Extension.BufferDataType.GL_ARRAY_BUFFER_ARB, size, edgesSize, newBuffer.EdgesPtr);
                // Unbinding here keeps the upload from leaving the buffer bound for unrelated
                // drawing.
                OpenGLImports.Extension.glBindBufferARB(OpenGLImports.Extension.BufferDataType.GL_ARRAY_BUFFER_ARB, 0);
                // Copies elements 4 to 7, the first vertex's colour slots, for use as the constant
                // colour and texture alpha during replay.
                newBuffer.color = new double[] { newBuffer[4], newBuffer[5], newBuffer[6], newBuffer[7] };
            }
            else
                newBuffer.Clone();
            // activelist is nonzero here, so activelist-1 is a valid index whenever NewList
            // produced the id.
            vdArray<vdglTypes.IBufferWrapper> list = this.mLists[(int)this.activelist - 1];
            list.AddItem(newBuffer);
            return true;
        }
    }
}

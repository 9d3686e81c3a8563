/*
 * Extends the OpenGL renderer so that drawing can be recorded into ListManager lists and replayed
 * later. CreateGLList opens a list, draws the item and closes the list. While a list is open, each
 * buffer reaching OnDrawArrays is stored by FillList. Without an open list, OnDrawArrays draws the
 * buffer immediately inside saved matrix and attribute state.
 */
using System;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Render.OpenGL;
using MiviTro.Professional.vdFigures;
using MiviTro.Serialize;
using MiviTro.Professional;
using MiviTro.Professional.vdObjects;
using MiviTro.Actions;
using MiviTro.Professional.vdCollections;
using static MiviTro.Render.vdglTypes;

namespace vdShader
{
    internal class vdrawglRender_opengl_3 : vdrawglRender_opengl_2
    {
        public vdrawglRender_opengl_3(MiviTro.Render.vdRender OriginalRender)
            : base(OriginalRender)
        {

        }
        /// <summary>
        /// Reports 0 whenever the GL lock is off, even if a list is still open in the list manager.
        /// </summary>
        override internal uint ActiveGLList
        {
            get
            {
                if (!mIsLockGL) return 0;
                return ListItems.listmanager.activelist;
            }
        }
        override internal void CallGLList(uint listid)
        {
            ListItems.listmanager.CallList(listid, this);
        }
        override internal uint CreateGLList(IRenderListItem listItem, uint listid)
        {


            // Flushing happens before EndList, so any buffers that reach OnDrawArrays during the
            // flush are still recorded.
            listid = ListItems.listmanager.NewList(listid);
            DrawList(listItem);
            FlushDrawBuffers(-1);
            ListItems.listmanager.EndList();
            return listid;
        }

        override internal void OnDrawArrays(IntPtr vdcontext, IntPtr drawbufferPtr)
        {
            // Recorded buffers are stored and returned without drawing.
            if (ListItems.listmanager.FillList(drawbufferPtr, this)) return;
            vdglTypes.IBufferWrapper drawbuffer = MiviTro.Render.vdgl.WrapBuffer(drawbufferPtr);
            MiviTro.Render.OpenGL.OpenGLImports.AttribMask glattribmask = this.glattribmask;
            // For an immediate draw, a second attribute mask is added and an identity modelview
            // matrix is pushed; both are undone after the draw.
            if (this.ActiveGLList == 0)
            {
                glattribmask = glattribmask | this.glattribmask2;
                MiviTro.Render.OpenGL.OpenGLImports.glMatrixMode(MiviTro.Render.OpenGL.OpenGLImports.MatrixMode.GL_MODELVIEW);
                MiviTro.Render.OpenGL.OpenGLImports.glPushMatrix();
                MiviTro.Render.OpenGL.OpenGLImports.glLoadIdentity();
            }
            MiviTro.Render.OpenGL.OpenGLImports.glPushAttrib(glattribmask);

            // SketchPureDrawArrays returns true when it has handled the buffer itself; otherwise
            // the shared buffer drawing path is used.
            if (!SketchPureDrawArrays(drawbuffer))
                ListItems.listmanager.CallDrawBuffer(drawbuffer, this);




            MiviTro.Render.OpenGL.OpenGLImports.glPopAttrib();
            if (this.ActiveGLList == 0)
            {
                MiviTro.Render.OpenGL.OpenGLImports.glPopMatrix();
            }
            // This wrapper is not kept anywhere, so its data is freed right after the draw.
            drawbuffer.Free();
        }
    }
}

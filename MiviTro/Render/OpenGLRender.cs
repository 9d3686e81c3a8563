using System;
using System.Collections.Generic;
using System.Drawing;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Render.OpenGL;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Render
{
    /// <summary>
    /// The base of the renders that draw through OpenGL display lists (opengllist): the steps they
    /// override (lists, vertices, names, matrices) and the OpenGL context they lock. Without an
    /// OpenGL context (the OpenGL stand-in has none) it draws as its vdrawglRender base.
    /// </summary>
    public class OpenGLRender : vdrawglRender, IvdOpenGLRender
    {
        /// <summary>Draws the lists with glDrawElements (else vertex by vertex).</summary>
        protected bool mUseDrawElements = true;

        public OpenGLRender(vdRender OriginalRender) : base(OriginalRender)
        {
        }

        /// <summary>The ids of the figures whose lists are made before the drawing.</summary>
        public virtual Int32Array PrepareLists { get { return null; } }
        public virtual bool IsPrepareListsOn { get { return false; } }
        public virtual bool IsGeneratingTableLists { get { return false; } }
        /// <summary>The rectangle (pixels) that is drawn again.</summary>
        public virtual Rectangle IvalidateRect { get { return new Rectangle(0, 0, Width, Height); } }
        /// <summary>The offset subtracted from the vertices (to keep them near the origin); null for none.</summary>
        public virtual gPoint OffsetPt { get { return null; } }

        public virtual void OnResize(int width, int height) { }
        public virtual void ClearDisplayLists() { ClearDisplayLists(false); }
        public virtual void OnDrawItem() { }
        public virtual void LoadObjectName(ulong name) { }

        public virtual void SetGLMatrix(Matrix mat, OpenGLImports.MatrixMode mode)
        {
            OpenGLImports.glMatrixMode(mode);
        }

        public virtual void PushOffsetMatrix(bool replay)
        {
        }

        public virtual void PopOffsetMatrix(bool replay)
        {
        }

        public void Vertex3d(gPoint pt)
        {
            Vertex3d(pt.x, pt.y, pt.z);
        }

        public virtual void Vertex3d(double x, double y, double z)
        {
            OpenGLImports.glVertex3d(x, y, z);
        }

        public virtual void TexCoord3d(double x, double y, double z) { }

        /// <summary>Makes the image the texture of the next faces (no texture without an OpenGL context).</summary>
        public virtual void BindImage(ImageBind image) { }
        public virtual void Normal3d(Vector normal) { }

        /// <summary>Draws the figures itself (true) or leaves them to the caller (false).</summary>
        public virtual bool PureDrawEntities(vdEntities entities, vdSectionClips sections, vdLights lights, bool FireMeterProgress, int breakdrawtime, ref vdRender.DrawStatus status)
        {
            status = vdRender.DrawStatus.Successed;
            return false;
        }

        /// <summary>The matrix as the 16 doubles of OpenGL (column after column).</summary>
        public static double[] GetGLMatrix(Matrix m)
        {
            return new double[] {
                m.A00, m.A10, m.A20, 0.0,
                m.A01, m.A11, m.A21, 0.0,
                m.A02, m.A12, m.A22, 0.0,
                m.A03, m.A13, m.A23, 1.0 };
        }

        #region OpenGL state
        /// <summary>The OpenGL context of the render (its window, lists, textures and font lists).</summary>
        public sealed class OPENGLCall
        {
            /// <summary>The display list of a character of a font.</summary>
            public struct fontlistid
            {
                public uint listid;
            }

            /// <summary>True while a context exists for the control window (never with the OpenGL stand-in).</summary>
            public bool IsControlWindowSelected { get { return ActiveHDC != IntPtr.Zero; } }
            public IntPtr ActiveHDC { get { return OpenGLImports.wglGetCurrentContext(); } }
            public bool IsActive() { return IsControlWindowSelected; }
            public void Destroy(bool bFinalized) { }
            public void DestroyContext(bool bFinalized) { }
            public void DestroyTextures() { }
            public void DestroyLists() { }
            public void UpdateTextStyles(object styles) { }

            /// <summary>The lists of the characters of str in the style; null without a context.</summary>
            public Dictionary<char, fontlistid> GenerateStringList(bool calculatingOnly, grTextStyle style, IntPtr hdc, string str)
            {
                return null;
            }
        }

        /// <summary>A texture bound for a mapped image of a polyface.</summary>
        public sealed class BindKey
        {
            public IBindMappedImage Image;
            public uint Texture;
        }

        OPENGLCall mGL = new OPENGLCall();
        protected OPENGLCall GL { get { return mGL; } }

        /// <summary>True while the render draws the ids of the figures for a selection.</summary>
        protected bool IsSetSelectingMode { get; set; }
        /// <summary>True when the pen being drawn belongs to the pass being drawn: an opaque pen outside the blending pass, a transparent one in it.</summary>
        protected bool TestTransparent { get { return PenStyle != null && (PenStyle.AlphaBlending != 255) == IsBlendingOn; } }
        /// <summary>True while the highlight filter of the render is not None.</summary>
        protected bool IsActiveHighLightFilterOn { get { return ActiveHighLightFilter != HighLightFilter.None; } }
        bool mBlending;
        protected bool IsBlendingOn { get { return mBlending; } }
        protected void EnableBlending() { mBlending = true; }
        protected void DisableBlending() { mBlending = false; }
        Color mGLColor = Color.Empty;
        /// <summary>Sets the OpenGL color.</summary>
        protected void SetColor(Color color)
        {
            mGLColor = color;
            OpenGLImports.glColor3d(color.R / 255.0, color.G / 255.0, color.B / 255.0);
        }
        /// <summary>Forgets the OpenGL color so the next SetColor sets it again.</summary>
        protected void ReleaseColor() { mGLColor = Color.Empty; }
        int mFilledHighlight;
        protected void PushFilledHighlight() { mFilledHighlight++; }
        protected void PopFilledHighlight() { if (mFilledHighlight > 0) mFilledHighlight--; }
        /// <summary>The front face direction of the current matrix (a mirrored matrix turns the faces).</summary>
        protected OpenGLImports.FrontFaceDirection GetFrontFaceDir()
        {
            Matrix m = CurrentMatrix;
            double det = m.A00 * (m.A11 * m.A22 - m.A12 * m.A21) - m.A01 * (m.A10 * m.A22 - m.A12 * m.A20) + m.A02 * (m.A10 * m.A21 - m.A11 * m.A20);
            return det < 0 ? OpenGLImports.FrontFaceDirection.GL_CW : OpenGLImports.FrontFaceDirection.GL_CCW;
        }
        vdArray<Matrix> mSectionClipMatrixes = new vdArray<Matrix>();
        /// <summary>The matrices of the section clips applied to the render.</summary>
        public vdArray<Matrix> SectionClipMatrixes { get { return mSectionClipMatrixes; } }

        /// <summary>Binds the textures of the mapped images (none without an OpenGL context).</summary>
        protected vdArray<BindKey> BindMappedImages(IBindMappedImage[] binds)
        {
            vdArray<BindKey> ret = new vdArray<BindKey>();
            if (binds == null) return ret;
            foreach (IBindMappedImage b in binds) ret.AddItem(new BindKey() { Image = b });
            return ret;
        }

        /// <summary>Draws the polyface with its mapped images from the list (without textures: as a plain polyface).</summary>
        protected vdRender.DrawStatus DrawPolyfaceMappedImages(object sender, vdArray<BindKey> binds, Int32Array FaceList, gPoints VertexList, uint list)
        {
            return base.DrawPolyface(sender, FaceList, VertexList);
        }
        #endregion

        #region IvdOpenGLRender
        bool mLocked;
        public bool IsLockOpenGLContect() { return mLocked; }
        /// <summary>Makes the OpenGL context current; false when there is none.</summary>
        public bool LockOpenGLContect()
        {
            mLocked = OpenGLImports.wglGetCurrentContext() != System.IntPtr.Zero;
            return mLocked;
        }
        public void UnLockOpenGLContect() { mLocked = false; }
        /// <summary>Sends the OpenGL commands given so far (of the list, -1 all).</summary>
        public virtual void Flush(int list) { }
        #endregion
    }
}

// A stand-in for the enums of the native vdgl drawing engine (the flags, property ids and values its
// calls take). Names are those the renderers pass; a property set and read back has the same number in
// PropertyType and PropertyTypeGet.
using System;
using System.Runtime.InteropServices;

namespace MiviTro.Render
{
    public static class vdglTypes
    {
        [Flags]
        public enum FLAG_ELEMENT
        {
            PRIMITIVE_LINES = 0x1,
            PRIMITIVE_QUADS = 0x2,
            PRIMITIVE_BUFFER = 0x4,
            TRIANGLE_STRIP = 0x8,
            ENABLE_BORDERLINES = 0x10,
        }

        [Flags]
        public enum FLAG_VERTEX
        {
            DEFAULT = 0,
            INVIS = 0x1,
            END_OF_POLY = 0x2,
        }

        [Flags]
        public enum FLAG_CLEAR
        {
            FLAG_CLEAR_COLOR = 0x1,
            FLAG_CLEAR_ZBUFFER = 0x2,
        }

        public enum FunctionType
        {
            FUNC_DRAWPIXEL = 1,
            FUNC_ENTITYDRAWED = 2,
            FUNC_DISABLE_UPDATE_HWND = 3,
            DrawArraysOverride = 4,
            DrawMeshOverride = 5,
        }

        /// <summary>
        /// What DrawPixelCross did with a cross while picking: CloseToTop when nothing was picked
        /// (the pick found something nearer), Selected when the cross is under the pick.
        /// </summary>
        public enum SelectStatusCode
        {
            CloseToTop = 0,
            Selected = 1,
        }

        public enum COLOR_MIX
        {
            VGL_COLOR_MIX_INVOKE = 0,
            VGL_COLOR_MIX_ASSIGN = 1,
            // the exclusive-or mix the actions ask for; this surface redraws the action image
            // from the drawing on every frame, so blending over it erases as well
            xor = VGL_COLOR_MIX_INVOKE,
            GL_XOR = VGL_COLOR_MIX_INVOKE,
        }

        /// <summary>
        /// How a pick scan collects hits: NoMode, SCAN (every hit), BORDER (hits on the border of
        /// the selecting area count), Hashed (hits kept in a hash for fast lookups).
        /// </summary>
        [Flags]
        public enum ScanFlag
        {
            NoMode = 0,
            SCAN = 1,
            BORDER = 2,
            Hashed = 4,
            SCAN_MODEL_FACES = 8,
            SCAN_EVERYTHING = 16,
        }

        public enum PropertyType
        {
            PROP_RENDERMODE = 1,
            PROP_POLYGONMODE = 2,
            PROP_SHADEMODE = 3,
            PROP_FILLMODE = 4,
            PROP_TEXTURE_HANDLE = 5,
            PROP_WIRE_CONTOUR_MODE = 6,
            PROP_SHOWHIDEEDGES = 7,
            PROP_LIGHTINGFACEQUALITY = 8,
            PROP_WIRE_COLOR_BYLAYER = 9,
            PROP_OPENGL_LINECAP_SQUARE = 10,
            PROP_CLEARCOLOR_FACE = 11,
            PROP_CLEARCOLOR_EDGE = 12,
            VGL_COLOR_EDGE = 13,
            VGL_FONT_BOLDWIDTH = 14,
            VGL_TILT_DEGRE = 15,
            VGL_FIXEDPIXELONSHADE = 16,
            VGL_COLOR_MIX_MODE = 17,
            VGL_HIDE_SOLID_REGIONS = 18,
            PROP_ENABLE_DEPTHBUFFER = 19,
            PROP_ENABLE_DEPTHBUFFER_WRITE = 20,
            PROP_ENABLE_LIGHTING = 21,
            PROP_ENABLE_TEXTURE = 22,
            PROP_ENABLE_COLORBUFFER = 23,
            PROP_ENABLE_BUFFERID = 24,
            PROP_COLOR = 25,
            PROP_PENWIDTH = 26,
            DrawMode = 27,
            TransparentObject = 28,
            FillMode = 29,
            SolidType = 30,
            BlengMode = 31,
            MakeList = 32,
        }

        public enum PropertyTypeGet
        {
            VGL_COLOR_MIX_MODE = 17,
            VGL_HIDE_SOLID_REGIONS = 18,
            PROP_ENABLE_DEPTHBUFFER = 19,
            PROP_ENABLE_LIGHTING = 21,
            PROP_ENABLE_TEXTURE = 22,
            DrawMode = 27,
            TransparentObject = 28,
            FillMode = 29,
            SolidType = 30,
            BlengMode = 31,
        }

        public enum PropertyValues
        {
            VGL_RENDERMODE_FLAT = 1,
            VGL_RENDERMODE_GOURAUD = 2,
            VGL_POLYGONMODE_FILLED = 1,
            VGL_POLYGONMODE_WIRE = 2,
            VGL_POLYGONMODE_WIRE_SHADE_BOTH = 3,
            VGL_FILLMODE_COLOR_AND_TEXTURE = 1,
            PROPERTY_DISABLE = 0,
            PROPERTY_ENABLE = 1,
        }

        [Flags]
        public enum TransparentStates
        {
            TransparentObject = 0x1,
        }

        public enum MATERIAL_FLAG
        {
            MATERIAL_NONE = 0,
            NoBind = 1,
        }

        /// <summary>
        /// What the engine found in the items of a list: lists with any of these are not recorded.
        /// </summary>
        [Flags]
        public enum ListStatus
        {
            OGL_SOLHATCH = 0x1,
            OGL_SKIP = 0x2,
            OGL_EXCLUDEFROMLIST = 0x4,
            OGL_BIGTEXT = 0x8,
        }

        /// <summary>
        /// How a draw buffer is coloured: by its constant colour (or its per vertex colours), or by
        /// the palette's background or forground.
        /// </summary>
        public enum Colorflag
        {
            CONSTcolor = 0,
            COLORBackGround = 1,
            COLORForGround = 2,
        }

        /// <summary>
        /// How the engine is bound to the current OpenGL context; none when it is not.
        /// </summary>
        public enum lockStatus
        {
            none = 0,
            glSupportExtentions = 1,
            lockWhenUseList = 2,
        }

        /// <summary>
        /// The image bound to a draw buffer's faces.
        /// </summary>
        public struct ImageHandle
        {
            IntPtr mImage;

            public ImageHandle(IntPtr image)
            {
                mImage = image;
            }

            public bool IsNull
            {
                get { return mImage == IntPtr.Zero; }
            }

            public IntPtr ToIntPtr
            {
                get { return mImage; }
            }
        }

        /// <summary>
        /// A draw buffer of the engine: curitem doubles of vertices, VERTEXSIZE doubles each (the
        /// position at double 0, the colour at 4, the normal at 8, the texture coordinates at 12),
        /// of primitives of one type (0 points, 1 lines, 7 quads, any other triangles), with an
        /// edge flag byte per vertex once CreateEdgeFlags made them.
        /// </summary>
        public class IBufferWrapper
        {
            [Flags]
            public enum DrawFlags
            {
                None = 0,
                DrawFlag_ProtectLightState = 0x1,
                DrawFlag_Flag_ForceNoImageBind = 0x2,
                DrawFlag_DisableDisplacement = 0x4,
                DrawFlag_DrawWire = 0x8,
                DrawFlag_Flag_WriteDepthTestStencil = 0x10,
                DrawFlag_ProtectGeometry = 0x20,
            }

            public int type = 1;
            public int VERTEXSIZE = 16;
            public int curitem = 0;
            public double width = 0;
            public double[] color = new double[] { 0, 0, 0, 1 };
            public Colorflag colorflag = Colorflag.CONSTcolor;
            public int containscolors = 0;
            public ImageHandle curimage;
            public int imageflag = 0;
            public DrawFlags drawFlag = DrawFlags.None;
            public uint bufid = 0;
            public int enableactiveid = 0;
            public int activeid = 0;
            double[] mData;
            byte[] mEdges;
            GCHandle mDataHandle, mEdgesHandle;

            public IBufferWrapper(double[] data, int vertexsize, int primitiveType)
            {
                mData = data;
                VERTEXSIZE = vertexsize;
                type = primitiveType;
                curitem = (data != null) ? data.Length : 0;
            }

            public double this[int index]
            {
                get { return mData[index]; }
            }

            /// <summary>
            /// Where the data starts offset doubles in: a byte offset into the bound GPU buffer
            /// when the data went into one (bufid), else the address of the data in memory. An
            /// offset of -1 is always the data in memory.
            /// </summary>
            public IntPtr pointer(int offset)
            {
                if (offset >= 0 && bufid != 0) return new IntPtr(offset * 8);
                if (mData == null) return IntPtr.Zero;
                if (!mDataHandle.IsAllocated) mDataHandle = GCHandle.Alloc(mData, GCHandleType.Pinned);
                return new IntPtr(mDataHandle.AddrOfPinnedObject().ToInt64() + Math.Max(0, offset) * 8L);
            }

            /// <summary>
            /// The edge flags in memory; IntPtr.Zero before CreateEdgeFlags.
            /// </summary>
            public IntPtr EdgesPtr
            {
                get
                {
                    if (mEdges == null) return IntPtr.Zero;
                    if (!mEdgesHandle.IsAllocated) mEdgesHandle = GCHandle.Alloc(mEdges, GCHandleType.Pinned);
                    return mEdgesHandle.AddrOfPinnedObject();
                }
            }

            /// <summary>
            /// Makes an edge flag for every vertex, each edge shown.
            /// </summary>
            public void CreateEdgeFlags()
            {
                if (mEdges != null) return;
                mEdges = new byte[curitem / VERTEXSIZE];
                for (int i = 0; i < mEdges.Length; i++) mEdges[i] = 1;
            }

            /// <summary>
            /// Copies the data so it stays when the engine reuses its buffer.
            /// </summary>
            public void Clone()
            {
                Unpin();
                if (mData != null) mData = (double[])mData.Clone();
                if (mEdges != null) mEdges = (byte[])mEdges.Clone();
            }

            /// <summary>
            /// A copy of the buffer with its own data; null for a buffer without data.
            /// </summary>
            public IBufferWrapper Clone(bool AsManage)
            {
                if (mData == null) return null;
                IBufferWrapper copy = (IBufferWrapper)MemberwiseClone();
                copy.mDataHandle = new GCHandle();
                copy.mEdgesHandle = new GCHandle();
                copy.color = (double[])color.Clone();
                copy.Clone();
                return copy;
            }

            /// <summary>
            /// Pins the data for a native call; the caller frees the handle. The engine finds the
            /// buffer again by the pinned address.
            /// </summary>
            public GCHandle ToHandle()
            {
                if (mData == null) return new GCHandle();
                GCHandle handle = GCHandle.Alloc(mData, GCHandleType.Pinned);
                vdgl.Pinned(handle.AddrOfPinnedObject(), this);
                return handle;
            }

            void Unpin()
            {
                if (mDataHandle.IsAllocated) mDataHandle.Free();
                if (mEdgesHandle.IsAllocated) mEdgesHandle.Free();
            }

            /// <summary>
            /// Releases the data.
            /// </summary>
            public void Free()
            {
                Unpin();
                mData = null;
                mEdges = null;
                curitem = 0;
            }
        }
    }
}

// A stand-in for the OpenGL imports (opengl32.dll, wgl and the ARB buffer and shader extensions),
// which cannot be loaded here. It behaves as OpenGL does with no current rendering context: the
// state calls change nothing, no list, texture or buffer exists, and the queries answer "none".
using System;

namespace MiviTro.Render.OpenGL
{
    public static class OpenGLImports
    {
        public enum GLCap : uint
        {
            GL_TEXTURE_2D = 0x0DE1,
            GL_LIGHTING = 0x0B50,
            GL_COLOR_MATERIAL = 0x0B57,
            GL_DEPTH_TEST = 0x0B71,
        }

        public enum Arrays : uint
        {
            GL_VERTEX_ARRAY = 0x8074,
            GL_NORMAL_ARRAY = 0x8075,
            GL_COLOR_ARRAY = 0x8076,
            GL_TEXTURE_COORD_ARRAY = 0x8078,
            GL_EDGE_FLAG_ARRAY = 0x8079,
        }

        public enum PixelType : uint
        {
            GL_FLOAT = 0x1406,
            GL_DOUBLE = 0x140A,
        }

        public enum TexCoordPointerType : uint
        {
            GL_DOUBLE = 0x140A,
        }

        public enum PixelFormat : uint
        {
            GL_DEPTH_COMPONENT = 0x1902,
        }

        public enum Primitives : uint
        {
            GL_POINTS = 0x0000,
            GL_LINES = 0x0001,
            GL_TRIANGLES = 0x0004,
            GL_QUADS = 0x0007,
        }

        public enum FaceMode : uint
        {
            GL_BACK = 0x0405,
            GL_FRONT_AND_BACK = 0x0408,
        }

        public enum PolygonMode : uint
        {
            GL_LINE = 0x1B01,
            GL_FILL = 0x1B02,
        }

        public enum MatrixMode : uint
        {
            GL_MODELVIEW = 0x1700,
        }

        public enum MaterialParameter : uint
        {
            GL_AMBIENT_AND_DIFFUSE = 0x1602,
        }

        public enum TargetTexture : uint
        {
            GL_TEXTURE_2D = 0x0DE1,
        }

        public enum ComparisonFunction : uint
        {
            GL_ALWAYS = 0x0207,
        }

        [Flags]
        public enum AttribMask : uint
        {
            GL_CURRENT_BIT = 0x00000001,
            GL_ENABLE_BIT = 0x00002000,
            GL_COLOR_BUFFER_BIT = 0x00004000,
        }

        public enum ListMode : uint
        {
            GL_COMPILE = 0x1300,
        }

        /// <summary>With no context current on the thread: IntPtr.Zero.</summary>
        public static IntPtr wglGetCurrentContext() { return IntPtr.Zero; }

        /// <summary>With no context no list names are made: 0.</summary>
        public static uint glGenLists(int range) { return 0; }
        public static void glNewList(uint list, ListMode mode) { }
        public static void glEndList() { }

        public static void glEnable(GLCap cap) { }
        public static void glDisable(GLCap cap) { }
        /// <summary>With no context nothing is enabled: 0.</summary>
        public static byte glIsEnabled(GLCap cap) { return 0; }
        public static void glEnableClientState(Arrays array) { }
        public static void glDisableClientState(Arrays array) { }

        /// <summary>With no context no display list exists: 0.</summary>
        public static byte glIsList(uint list) { return 0; }
        public static void glDeleteLists(uint list, int range) { }
        public static void glCallList(uint list) { }

        /// <summary>With no context no texture exists: 0.</summary>
        public static byte glIsTexture(uint texture) { return 0; }
        public static void glDeleteTextures(int n, uint[] textures) { }
        public static void glBindTexture(TargetTexture target, uint texture) { }

        public static void glVertexPointer(int size, PixelType type, int stride, IntPtr pointer) { }
        public static void glNormalPointer(PixelType type, int stride, IntPtr pointer) { }
        public static void glColorPointer(int size, PixelType type, int stride, IntPtr pointer) { }
        public static void glTexCoordPointer(int size, TexCoordPointerType type, int stride, IntPtr pointer) { }
        public static void glEdgeFlagPointer(int stride, IntPtr pointer) { }
        public static void glEdgeFlag(byte flag) { }
        public static void glDrawArrays(Primitives mode, int first, int count) { }

        public static void glColor4d(double red, double green, double blue, double alpha) { }
        public static void glColor4ubv(byte[] v) { }
        public static void glColorMask(byte red, byte green, byte blue, byte alpha) { }
        public static void glMaterialfv(FaceMode face, MaterialParameter pname, float[] param) { }
        public static void glLineWidth(float width) { }
        public static void glPointSize(float size) { }
        public static void glPolygonMode(FaceMode face, PolygonMode mode) { }
        public static void glStencilFunc(ComparisonFunction func, int refvalue, uint mask) { }

        public static void glPushAttrib(AttribMask mask) { }
        public static void glPopAttrib() { }
        public static void glMatrixMode(MatrixMode mode) { }
        public static void glLoadIdentity() { }
        public static void glPushMatrix() { }
        public static void glPopMatrix() { }

        /// <summary>With no context there is no frame buffer to read: data is left as it is.</summary>
        public static void glReadPixelsFloat(int x, int y, int width, int height, PixelFormat format, PixelType type, float[] data) { }

        /// <summary>
        /// The ARB vertex buffer object extension.
        /// </summary>
        public static class Extension
        {
            public enum BufferDataType : uint
            {
                GL_ARRAY_BUFFER_ARB = 0x8892,
            }

            public enum BufferDataUsage : uint
            {
                GL_STATIC_DRAW_ARB = 0x88E4,
            }

            /// <summary>With no context the extension cannot be loaded: false.</summary>
            public static bool Init() { return false; }

            /// <summary>With no context no buffer names are made: the ids are set to 0.</summary>
            public static void glGenBuffersARB(int n, uint[] buffers)
            {
                for (int i = 0; i < n && i < buffers.Length; i++) buffers[i] = 0;
            }
            public static void glDeleteBuffersARB(int n, uint[] buffers) { }
            public static void glBindBufferARB(BufferDataType target, uint buffer) { }
            public static void glBufferDataARB(BufferDataType target, int size, IntPtr data, BufferDataUsage usage) { }
            public static void glBufferSubDataARB(BufferDataType target, int offset, int size, IntPtr data) { }
        }

        /// <summary>
        /// The shader programs of the lighting renderer.
        /// </summary>
        public static class GLShaders
        {
            public static class LightShades
            {
                [Flags]
                public enum S_CUSTOM_FLAGS
                {
                    UseLight = 1,
                    FragTex = 2,
                    IsShadowMapsUsed = 4,
                    IsModelNormalMapingAplyed = 8,
                }

                /// <summary>With no context no program can be compiled or selected: false.</summary>
                public static bool SelectProgram(object render) { return false; }
                public static void DeSelectProgram(object render) { }
                public static void SetCustomFlag(int flag, bool value) { }
                public static void SetLight(int index, int enable) { }
            }
        }
    }
}

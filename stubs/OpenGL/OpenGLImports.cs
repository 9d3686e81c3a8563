// A stand-in for the OpenGL imports (opengl32.dll, wgl and the ARB buffer and shader extensions),
// which cannot be loaded here. It behaves as OpenGL does with no current rendering context: the
// state calls change nothing, no list, texture or buffer exists, and the queries answer "none".
using System;

namespace MiviTro.Render.OpenGL
{
    public static class OpenGLImports
    {
        public enum ErrorCode
        {
            noError = 0,
            invalidEnum = 0x0500,
            invalidValue = 0x0501,
            invalidOperation = 0x0502,
            outOfMemory = 0x0505,
        }

        /// <summary>The error of the last call: there is no context, so no call fails.</summary>
        public static ErrorCode CheckError()
        {
            return ErrorCode.noError;
        }

        public enum GLCap
        {
            GL_TEXTURE_2D = 0x0DE1,
            GL_LIGHTING = 0x0B50,
            GL_COLOR_MATERIAL = 0x0B57,
            GL_DEPTH_TEST = 0x0B71,
            GL_LINE_SMOOTH = 0x0B20,
            GL_POLYGON_OFFSET_FILL = 0x8037,
            GL_CLIP_PLANE0 = 0x3000,
            CLIP_PLANE0 = GL_CLIP_PLANE0,
            GL_ALPHA_TEST = 0x0BC0,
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
            GL_LINE_STRIP = 0x0003,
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
            GL_PROJECTION = 0x1701,
            GL_TEXTURE = 0x1702,
            ModelView = GL_MODELVIEW,
            Projection = GL_PROJECTION,
            Texture = GL_TEXTURE,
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
            GL_LEQUAL = 0x0203,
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
            GL_COMPILE_AND_EXECUTE = 0x1301,
            Compiled = GL_COMPILE,
        }

        public enum RenderingMode : uint
        {
            GL_RENDER = 0x1C00,
        }

        public enum ColorBuffers : uint
        {
            GL_BACK = 0x0405,
        }

        [Flags]
        public enum ClearMask : uint
        {
            GL_DEPTH_BUFFER_BIT = 0x00000100,
            GL_COLOR_BUFFER_BIT = 0x00004000,
        }

        public enum Parameters : uint
        {
            GL_VIEWPORT = 0x0BA2,
            GL_MODELVIEW_MATRIX = 0x0BA6,
            GL_PROJECTION_MATRIX = 0x0BA7,
        }

        public enum ClipPlaneName
        {
            GL_CLIP_PLANE0 = 0x3000,
            CLIP_PLANE0 = GL_CLIP_PLANE0,
        }

        /// <summary>The pixel format of a device context; the stand-in chooses none.</summary>
        public static class PIXELFORMATDESCRIPTOR
        {
            public static readonly object DefaultBitmapPixelFormat = null;
            public static readonly object DefaultFormatSearchOrder = null;
            /// <summary>The pixel format index asked for windows; 0 lets ChoosePixelFormat pick.</summary>
            public static uint DefaultWindowPixelFormat = 0;
            public static int ChoosePixelFormat(IntPtr hdc, object format, object searchOrder) { return 0; }
        }

        /// <summary>No context can be made: IntPtr.Zero, and making one current fails (0).</summary>
        public static IntPtr wglCreateContext(IntPtr hdc) { return IntPtr.Zero; }
        public static uint wglMakeCurrent(IntPtr hdc, IntPtr hglrc) { return 0; }
        /// <summary>
        /// Every handle gives 0 (failure) here, whatever is passed; the Win32 wglDeleteContext
        /// deletes a valid rendering context and returns nonzero.
        /// </summary>
        public static uint wglDeleteContext(IntPtr hglrc) { return 0; }
        public static int glRenderMode(RenderingMode mode) { return 0; }
        public static void glReadBuffer(ColorBuffers mode) { }
        public static void glDepthFunc(ComparisonFunction func) { }
        public static void glPolygonOffset(float factor, float units) { }
        public static void glViewport(int x, int y, int width, int height) { }
        public static void glLoadMatrixd(double[] m) { }
        public static void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar) { }
        public static void glTranslated(double x, double y, double z) { }
        public static void glScaled(double x, double y, double z) { }
        public static void glMultMatrixd(double[] m) { }
        public static void glTexCoord3d(double s, double t, double r) { }

        public enum FrontFaceDirection : uint
        {
            GL_CW = 0x0900,
            GL_CCW = 0x0901,
        }

        public static void glFrontFace(FrontFaceDirection mode) { }
        public static void glClipPlane(ClipPlaneName plane, double[] equation) { }
        public static void glClearColor(float red, float green, float blue, float alpha) { }
        public static void glClear(ClearMask mask) { }
        public static void glFinish() { }
        public static void glFlush() { }
        /// <summary>Without a context the values are left as they are.</summary>
        public static void glGetDoublev(Parameters pname, double[] values) { }
        /// <summary>
        /// The array is left as it is, as glGetDoublev leaves its array; with a current context,
        /// GL_VIEWPORT would write the viewport's x, y, width and height into it. A viewport array
        /// that starts zeroed therefore stays zeroed, and gluUnProject below returns 0 for it.
        /// </summary>
        public static void glGetIntegerv(Parameters pname, int[] values) { }
        /// <summary>The depth of a pixel: without a context the far plane (1.0).</summary>
        public static double glReadPixelDepth(int x, int y) { return 1.0; }
        /// <summary>The 16 values of a matrix in the column order OpenGL loads.</summary>
        public static double[] GetGLMatrix(MiviTro.Geometry.Matrix mat)
        {
            return new double[] { mat.A00, mat.A10, mat.A20, mat.A30, mat.A01, mat.A11, mat.A21, mat.A31,
                mat.A02, mat.A12, mat.A22, mat.A32, mat.A03, mat.A13, mat.A23, mat.A33 };
        }
        /// <summary>Projects object to window coordinates as gluProject does; 1 on success.</summary>
        public static int gluProject(double objx, double objy, double objz, double[] model, double[] proj, int[] viewport, ref double winx, ref double winy, ref double winz)
        {
            double[] i = { objx, objy, objz, 1.0 };
            double[] e = MulVec(proj, MulVec(model, i));
            if (e[3] == 0.0) return 0;
            winx = viewport[0] + viewport[2] * (e[0] / e[3] + 1.0) / 2.0;
            winy = viewport[1] + viewport[3] * (e[1] / e[3] + 1.0) / 2.0;
            winz = (e[2] / e[3] + 1.0) / 2.0;
            return 1;
        }
        /// <summary>Window to object coordinates as gluUnProject does; 1 on success.</summary>
        public static int gluUnProject(double winx, double winy, double winz, double[] model, double[] proj, int[] viewport, ref double objx, ref double objy, ref double objz)
        {
            double[] pm = MulMat(proj, model);
            MiviTro.Geometry.Matrix m = new MiviTro.Geometry.Matrix();
            m.A00 = pm[0]; m.A10 = pm[1]; m.A20 = pm[2]; m.A30 = pm[3];
            m.A01 = pm[4]; m.A11 = pm[5]; m.A21 = pm[6]; m.A31 = pm[7];
            m.A02 = pm[8]; m.A12 = pm[9]; m.A22 = pm[10]; m.A32 = pm[11];
            m.A03 = pm[12]; m.A13 = pm[13]; m.A23 = pm[14]; m.A33 = pm[15];
            // GLU's gluUnProject fails only when it cannot invert the combined matrix, and it
            // divides by the viewport width and height without checking them. This stub also
            // returns 0 when the determinant is smaller than 1e-300 in size, or when the viewport
            // width or height is 0. In those cases objx, objy and objz are left untouched.
            if (Math.Abs(m.Determinant()) < 1e-300 || viewport[2] == 0 || viewport[3] == 0) return 0;
            MiviTro.Geometry.Matrix inv = m.GetInvertion();
            double[] im = GetGLMatrix(inv);
            double[] e = MulVec(im, new double[] { (winx - viewport[0]) * 2.0 / viewport[2] - 1.0, (winy - viewport[1]) * 2.0 / viewport[3] - 1.0, winz * 2.0 - 1.0, 1.0 });
            if (e[3] == 0.0) return 0;
            objx = e[0] / e[3];
            objy = e[1] / e[3];
            objz = e[2] / e[3];
            return 1;
        }
        static double[] MulVec(double[] m, double[] v)
        {
            double[] r = new double[4];
            for (int row = 0; row < 4; row++)
                r[row] = m[row] * v[0] + m[4 + row] * v[1] + m[8 + row] * v[2] + m[12 + row] * v[3];
            return r;
        }
        static double[] MulMat(double[] a, double[] b)
        {
            double[] r = new double[16];
            for (int c = 0; c < 4; c++)
                for (int row = 0; row < 4; row++)
                    r[c * 4 + row] = a[row] * b[c * 4] + a[4 + row] * b[c * 4 + 1] + a[8 + row] * b[c * 4 + 2] + a[12 + row] * b[c * 4 + 3];
            return r;
        }

        /// <summary>With no context current on the thread: IntPtr.Zero.</summary>
        public static IntPtr wglGetCurrentContext() { return IntPtr.Zero; }

        /// <summary>With no context no list names are made: 0.</summary>
        public static uint glGenLists(int range) { return 0; }
        public static void glBegin(Primitives mode) { }
        public static void glEnd() { }
        public static void glColor3d(double red, double green, double blue) { }
        public static void glVertex3d(double x, double y, double z) { }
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
        public static void glColor4ub(byte red, byte green, byte blue, byte alpha) { }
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

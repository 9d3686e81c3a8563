/*
 * Extends the list-recording renderer with a lighting shader program whose custom flags and light
 * states follow the fixed-function calls. Each override first calls the base method and then, only
 * while the GL lock is held, copies the resulting lighting, texture, image or light state into the
 * shader. PureDrawScene selects the program around a scene draw only when no shadow-light pass
 * applies.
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
    internal class vdrawglRender_opengl_4 : vdrawglRender_opengl_3
    {
        public vdrawglRender_opengl_4(MiviTro.Render.vdRender OriginalRender)
            : base(OriginalRender)
        {

        }
        internal override vdRender.DrawStatus PureDrawScene(IDrawScene drawsceneObj)
        {
            // The same noList value controls both selecting and deselecting the program, so the
            // two calls always come in pairs.
            bool noList = !mIsLockGL || !ShadowSupported || this.LManager.ShaowLights.Count == 0;
            if (noList)
                MiviTro.Render.OpenGL.OpenGLImports.GLShaders.LightShades.SelectProgram(this);

            vdRender.DrawStatus retval = base.PureDrawScene(drawsceneObj);


            if (noList)
                MiviTro.Render.OpenGL.OpenGLImports.GLShaders.LightShades.DeSelectProgram(this);
            return retval;
        }
        /// <summary>
        /// While locked, the requested lighting state is copied into shader custom flag 1, which is
        /// set from the argument rather than from the base result.
        /// </summary>
        public override bool EnableLighting(bool bvalue)
        {
            bool val = base.EnableLighting(bvalue);
            if (mIsLockGL)
                MiviTro.Render.OpenGL.OpenGLImports.GLShaders.LightShades.SetCustomFlag(1, bvalue);
            return val;
        }
        public override bool EnableTexture(bool bvalue)
        {
            bool val = base.EnableTexture(bvalue);
            if (mIsLockGL)
                MiviTro.Render.OpenGL.OpenGLImports.GLShaders.LightShades.SetCustomFlag(2, bvalue);
            return val;
        }
        /// <summary>
        /// Flag 4 reflects whether the base call left an image bound.
        /// </summary>
        internal override void OnImageBind(IntPtr image, vdglTypes.MATERIAL_FLAG materialFlag)
        {
            base.OnImageBind(image, materialFlag);
            if (mIsLockGL)
            {
                MiviTro.Render.OpenGL.OpenGLImports.GLShaders.LightShades.SetCustomFlag(4, this.mActiveBindImage != IntPtr.Zero);
            }
        }
        public override void DrawLight(object sender, IRenderingLight light)
        {
            base.DrawLight(sender, light);
            if (!SupportLights || !mIsLockGL) return;
            int indx = LManager.GetLightIndex(light);
            // Lights that LManager cannot index are skipped; the others are switched on or off in
            // the shader according to light.Enable.
            if (indx < 0) return;

            MiviTro.Render.OpenGL.OpenGLImports.GLShaders.LightShades.SetLight(indx, light.Enable ? 1 : 0);
        }

    }
}

using System;
using System.Drawing;
using System.Reflection;
using MiviTro.Geometry;
using MiviTro.Render;

namespace Tests.Render
{
    static class RenderTestHelpers
    {
        internal static bool Is(Color c, Color want)
        {
            return c.R == want.R && c.G == want.G && c.B == want.B;
        }

        // a w x h pixel view of world x 0..w, y 0..h, one unit a pixel, y upwards
        internal static void SetView(vdRender r, int w, int h)
        {
            r.Width = w;
            r.Height = h;
            r.ViewCenter = new gPoint(w / 2.0, h / 2.0);
            r.ViewSize = h;
            r.Init();
        }

        // the program makes its renderers by type name (CustomRenderTypeName "nolist_2d" and the others)
        internal static vdrawglRender CreateByName(string typeName, vdRender original)
        {
            Type t = typeof(vdRender).Assembly.GetType(typeName, true);
            return (vdrawglRender)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { original }, null);
        }
    }
}

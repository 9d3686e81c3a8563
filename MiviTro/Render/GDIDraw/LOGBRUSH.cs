/*
 * Holds a brush's style, colour and hatch in that order, so it can be passed to native drawing
 * code as one block.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.internalDrawing;
using MiviTro.Professional.ErrorObjects;

namespace MiviTro.Render.GDIDraw
{
    /// <summary>
    /// Sequential layout fixes the field order, so reordering fields changes the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    struct LOGBRUSH
    {
        LOGBRUSHStyle lbStyle;

        int lbColor;

        HatchStyles lbHatch;

        public LOGBRUSH(LOGBRUSHStyle bStyle, int Color, HatchStyles bHatch)
        {
            lbStyle = bStyle;
            lbColor = Color;
            lbHatch = bHatch;
        }
    }
}

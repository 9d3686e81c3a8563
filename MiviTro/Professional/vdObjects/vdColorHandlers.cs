/*
 * Internal callbacks: one receives a System.Drawing.Color, the other an integer color index.
 */
using System.Drawing;

namespace MiviTro.Professional.vdObjects
{
    internal delegate void ColorChangedHandler(Color col);

    internal delegate void ColorSelectedHandler(int colorindex);
}

/*
 * Names the Win32 GDI background mix modes, transparent and opaque.
 */
using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
   [ComVisible(false)]
    internal enum BackgroundMode
   {
      TRANSPARENT = 1,
      OPAQUE = 2
   }
}

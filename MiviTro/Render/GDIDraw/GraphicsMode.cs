/*
 * Names the GDI graphics modes; GM_ADVANCED allows world transforms.
 */
using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
   [ComVisible(false)]
    public enum GraphicsMode
   {
      GM_COMPATIBLE=1,
      GM_ADVANCED=2,
   }
}

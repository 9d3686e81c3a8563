/*
 * Names two GDI pen styles: solid lines and dotted lines.
 */
using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
   [ComVisible(false)]
    public enum PenStyles
   {
      PS_SOLID=0,
      PS_DOT=0x002   
   }
}

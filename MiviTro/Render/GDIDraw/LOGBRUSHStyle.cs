/*
 * Names the GDI brush styles used by logical brushes.
 */
using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
    [ComVisible(false)]
    internal enum LOGBRUSHStyle
   {
      BS_SOLID = 0,
      BS_NULL = 1,
      /// <summary>
      /// Alias of BS_NULL; both hold 1.
      /// </summary>
      BS_HOLLOW=1,
      BS_HATCHED =2,
   }
}

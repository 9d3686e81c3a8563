/*
 * Names the GDI stretch modes that decide how scaled bitmaps merge or drop pixels.
 */
using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
    [ComVisible(false)]
    internal enum StretchBltModes
   {
      ModeError=0,
      BLACKONWHITE=1,
      WHITEONBLACK=2,
      COLORONCOLOR=3,
      HALFTONE=0x4,
      MAXSTRETCHBLTMODE=0x4,
      /// <summary>
      /// The STRETCH_ names alias earlier members, so each pair holds one value.
      /// </summary>
      STRETCH_ANDSCANS=BLACKONWHITE,
      STRETCH_ORSCANS=WHITEONBLACK,
      STRETCH_DELETESCANS=COLORONCOLOR,
      STRETCH_HALFTONE=HALFTONE
   }
}

/*
 * Mirrors the GDI LOGPEN structure so it can be passed through interop.
 */
using System;
using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Render.GDIDraw
{
   [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), ComVisible(false)]
    public struct LOGPEN 
   {
      /// <summary>
      /// Keep this field order, since sequential layout fixes the marshalled offsets.
      /// </summary>
      public PenStyles lopnStyle; public POINT lopnWidth; public IntPtr lopnColor;
   }
}

using System;
using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
    /// <summary>
    /// The BITMAP structure of GDI: the size, format and bits of a bitmap.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct BITMAP
    {
       public int bmType;
       public int bmWidth;
       public int bmHeight;
       public int bmWidthBytes;
       public short bmPlanes;
       public short bmBitsPixel;
       public IntPtr bmBits;
    }
}

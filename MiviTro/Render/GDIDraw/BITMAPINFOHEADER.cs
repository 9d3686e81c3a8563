using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
    /// <summary>
    /// The BITMAPINFOHEADER structure of GDI: the size and color format of a device independent
    /// bitmap.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct BITMAPINFOHEADER
    {
       public int biSize;
       public int biWidth;
       public int biHeight;
       public short biPlanes;
       public short biBitCount;
       public int biCompression;
       public int biSizeImage;
       public int biXPelsPerMeter;
       public int biYPelsPerMeter;
       public int biClrUsed;
       public int biClrImportant;
    }
}

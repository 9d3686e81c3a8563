using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
    /// <summary>
    /// The POINT structure of GDI: the x and y of a point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential), ComVisible(false)]
    public struct POINT
    {
       public int x;
       public int y;
    }
}

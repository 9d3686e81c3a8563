using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
    /// <summary>
    /// This structure defines rectangle coordinates by specifying the coordinates of the upper-left and lower-right corners. 
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), ComVisible(false)]
    public struct GDI32RECT
    {
       /// <summary>
       /// The x-coordinate of the upper-left corner of the rectangle. 
       /// </summary>
       public int left;
       /// <summary>
       /// The y-coordinate of the upper-left corner of the rectangle. 
       /// </summary>
       public int top;
       /// <summary>
       /// The x-coordinate of the lower-right corner of the rectangle. 
       /// </summary>
       public int right;
       /// <summary>
       /// The y-coordinate of the lower-right corner of the rectangle. 
       /// </summary>
       public int bottom;
    }
}

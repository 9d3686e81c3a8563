/*
 * Loads five resource bitmaps through vdResourceManager.GetResourceBitmap and holds them in static
 * fields for use inside the assembly. They load during type initialization. Each call passes the
 * same owner type, path, empty string and false flag, and differs only in the image name.
 */
using System;
using System.Drawing;
using MiviTro.Serialize;

namespace vdFramed.Resources
{
    static class ResourcesEx
    {
       /// <summary>
       /// The shared resource path is passed with every image name below.
       /// </summary>
       const String ResorcePath = "vdFramed.Resources";
       /// <summary>
       /// A null result casts to null, but a non-Bitmap result throws, surfacing as
       /// TypeInitializationException on any field access.
       /// </summary>
       internal static System.Drawing.Bitmap Grid = (System.Drawing.Bitmap)MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "Grid.Image.png", ResorcePath, String.Empty, false);
       internal static System.Drawing.Bitmap Ortho = (System.Drawing.Bitmap)MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "Ortho.Image.png", ResorcePath, String.Empty, false);
       internal static System.Drawing.Bitmap Osnap = (System.Drawing.Bitmap)MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "Osnap.Image.png", ResorcePath, String.Empty, false);
       internal static System.Drawing.Bitmap Paper = (System.Drawing.Bitmap)MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "Paper.Image.png", ResorcePath, String.Empty, false);
       internal static System.Drawing.Bitmap Snap = (System.Drawing.Bitmap)MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "Snap.Image.png", ResorcePath, String.Empty, false);
    }
}

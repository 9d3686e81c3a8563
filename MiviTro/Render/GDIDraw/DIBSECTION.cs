using System;
using System.Runtime.InteropServices;

namespace MiviTro.Render.GDIDraw
{
    /// <summary>
    /// Used to internally represent the DIBSECTION structure in WINAPI's GDI extentions
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode), ComVisible(false)]
    public struct DIBSECTION 
    {
       /// <summary>
       /// Sequential layout keeps these fields in native order, so reordering or inserting fields
       /// would misalign every later member.
       /// </summary>
       public BITMAP dsBm; public BITMAPINFOHEADER dsBmih; [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public int[] dsBitfields; public IntPtr dshSection; public int dsOffset;
      }
}

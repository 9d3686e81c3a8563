/*
 * Converts a System.Drawing.Bitmap into an OLE picture object that COM callers can use through
 * IPictureDisp. BitmapToIPictureDisp fills a PICTDESC-shaped descriptor with a GDI bitmap handle.
 * It then passes the descriptor to OleCreatePictureIndirect and asks for the interface whose GUID
 * is declared on IPictureDisp. Because fOwn is true, the picture that is returned owns the handle.
 */
namespace MiviTro.Professional.Utilities
{
    using System;
    using MiviTro.Professional.vdCollections;
    using MiviTro.Professional.vdPrimaries;
    using System.Runtime.InteropServices;
    using MiviTro.Professional.vdObjects;


    #region class BitmapToComPicture

    static class BitmapToComPicture
    {
        /// <summary>
        /// With PreserveSig=false, a failing HRESULT is thrown as an exception and the native out
        /// parameter becomes the return value. AsAny marshals the descriptor object by its
        /// sequential field layout.
        /// </summary>
        [DllImport("oleaut32", EntryPoint = "OleCreatePictureIndirect", PreserveSig = false)]
        private static extern
            IPictureDisp OleCreateIPictureDispIndirect(
            [MarshalAs(UnmanagedType.AsAny)] object pictdesc,
            ref Guid iid, bool fOwn);

        public static object BitmapToIPictureDisp(System.Drawing.Bitmap bmp)
        {
            // GetHbitmap creates a new GDI handle for each call. That handle is passed with
            // fOwn=true, so the picture object releases it. A null bitmap gives a zero handle.
            PICTDESCbmp pictdesc = new PICTDESCbmp(bmp);
            // The GUID comes from the ComImport attribute on the nested interface, so the
            // interface requested matches the declaration below.
            Guid guid = typeof(IPictureDisp).GUID;
            return OleCreateIPictureDispIndirect(pictdesc, ref guid, true);
        }

        [StructLayout(LayoutKind.Sequential)]
        class PICTDESCbmp
        {
            /// <summary>
            /// Marshal.SizeOf is taken from this class's own layout, so the size the native side
            /// reads stays in step with the fields declared here.
            /// </summary>
            public int cbSizeOfStruct;
            public int picType;
            public nint hbitmap = IntPtr.Zero;
            public nint hpalette = IntPtr.Zero;
            public int unused;
            /// <summary>
            /// For an icon, the handle goes into the first handle field. In PICTDESC that field
            /// shares its offset with hicon, and picType tells the API which one it holds.
            /// </summary>
            public PICTDESCbmp(nint iconhandle)
            {
                cbSizeOfStruct = Marshal.SizeOf(typeof(PICTDESCbmp));
                picType = (int)PICTYPE.PICTYPE_ICON;
                hbitmap = IntPtr.Zero;
                hpalette = IntPtr.Zero;
                hbitmap = iconhandle;
            }
            public PICTDESCbmp(System.Drawing.Bitmap bitmap)
            {
                cbSizeOfStruct = Marshal.SizeOf(typeof(PICTDESCbmp));
                picType = (int)PICTYPE.PICTYPE_BITMAP;
                hbitmap = IntPtr.Zero;
                hpalette = IntPtr.Zero;
                hbitmap = bitmap == null ? IntPtr.Zero : bitmap.GetHbitmap();
            }
        }

        /// <summary>
        /// The interface is dispatch-only, so each property getter is called by the DispId given on
        /// it rather than by vtable slot.
        /// </summary>
        [ComImport, Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        interface IPictureDisp
        {
            [return: MarshalAs(UnmanagedType.OLE_HANDLE)]
            nint Handle
            {
                [DispId(0)]
                get;
            }
            [return: MarshalAs(UnmanagedType.OLE_HANDLE)]
            nint HPal
            {
                [DispId(2)]
                get;
            }
            short PictureType
            {
                [DispId(3)]
                get;
            }
            int Width
            {
                [DispId(4)]
                get;
            }
            int Height
            {
                [DispId(5)]
                get;
            }
            /// <summary>
            /// Draws the picture into a device context, mapping the source rectangle (xSrc, ySrc,
            /// cxSrc, cySrc) onto the destination rectangle (x, y, cx, cy).
            /// </summary>
            void Render(nint hdc, int x, int y, int cx, int cy, int xSrc, int ySrc, int cxSrc, int cySrc);
        }
        //
        // Summary:
        //     Indicates the format and usage of an image.
        enum PICTYPE
        {
            //
            // Summary:
            //     Specifies an uninitialized image.
            PICTYPE_UNINITIALIZED = -1,
            //
            // Summary:
            //     Specifies no image.
            PICTYPE_NONE = 0,
            //
            // Summary:
            //     Specifies a bitmap file.
            PICTYPE_BITMAP = 1,
            //
            // Summary:
            //     Specifies a Windows metafile.
            PICTYPE_METAFILE = 2,
            //
            // Summary:
            //     Specifies an icon file.
            PICTYPE_ICON = 3,
            //
            // Summary:
            //     Specifies a Windows enhanced metafile.
            PICTYPE_ENHMETAFILE = 4,
        }
    }
    #endregion
}

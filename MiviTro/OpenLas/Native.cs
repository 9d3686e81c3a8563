using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Security;

namespace MiviTro.OpenLas
{
#if OPENLAS

    public static class Native
    {
        private const string LAS_DLL = "VDOPENLAS";

        public static bool isValid
        {
            get
            {
                return lasModule != IntPtr.Zero;
            }
        }

        internal static bool IsFormatSupported(string filename)
        {
            return isValid && (Serialize.Activator.IsExtensionOf(filename, ".las") || Serialize.Activator.IsExtensionOf(filename, ".laz"));
        }

        private static IntPtr DynamicLoadModule(string moduleFileName, string searchpath = null)
        {

            string moduleName = moduleFileName;

            moduleName += IntPtr.Size == 4 ? "x86" : "x64";
            moduleName += ".dll";

            string fullfilename = Serialize.Activator.FindFile(moduleName);

            if (!System.IO.File.Exists(fullfilename))
            {
                fullfilename = Serialize.Activator.FindFile((IntPtr.Size == 4 ? "\\VDF_x86\\" : "\\VDF_x64\\") + moduleName);
            }

            // Now we explicitly load the one we want from the path we computer
            return WinMessages.Kernel32.LoadLibrary(fullfilename, searchpath);
        }

        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        internal struct LAS_HEADER
        {
            public Byte version_major;
            public Byte version_minor;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Byte[] generating_software;
            public UInt16 file_creation_day;
            public UInt16 file_creation_year;
            public UInt32 number_of_point_records;
            public double x_scale_factor;
            public double y_scale_factor;
            public double z_scale_factor;
            public double x_offset;
            public double y_offset;
            public double z_offset;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        internal struct LAS_POINT_RECORD
        {
            public double x;
            public double y;
            public double z;
            public double indensity;
            public byte r;
            public byte g;
            public byte b;
        }



        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr OPENLAS_Reader_open([MarshalAs(UnmanagedType.LPWStr)]string file_name, ref LAS_HEADER header);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OPENLAS_Reader_close(ref IntPtr lasreader);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool OPENLAS_Reader_get_NextPoint(IntPtr lasreader, ref LAS_POINT_RECORD point);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr OPENLAS_Writer_create([MarshalAs(UnmanagedType.LPWStr)]string file_name, LAS_HEADER header);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void OPENLAS_Writer_close(ref IntPtr laswriter);

         [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
         private delegate bool OPENLAS_Writer_addPoint(IntPtr laswriter, LAS_POINT_RECORD point);

        private static IntPtr lasModule=DynamicLoadModule(LAS_DLL);


        internal static IntPtr LAS_Reader_open([MarshalAs(UnmanagedType.LPWStr)]string file_name, ref LAS_HEADER header)
        {
            if (lasModule==IntPtr.Zero)
            {
                return IntPtr.Zero;
            }

            IntPtr ptr = WinMessages.Kernel32.GetProcAddress(lasModule, "LAS_Reader_open");

            if (ptr == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }

            OPENLAS_Reader_open func=(OPENLAS_Reader_open) Marshal.GetDelegateForFunctionPointer(ptr, typeof(OPENLAS_Reader_open));

            return func(file_name,ref header);
        }
        internal static void LAS_Reader_close(ref IntPtr lasreader)
        {
            if (lasModule == IntPtr.Zero)
            {
                return ;
            }

            IntPtr ptr = WinMessages.Kernel32.GetProcAddress(lasModule, "LAS_Reader_close");

            if (ptr == IntPtr.Zero)
            {
                return ;
            }

            OPENLAS_Reader_close func = (OPENLAS_Reader_close)Marshal.GetDelegateForFunctionPointer(ptr, typeof(OPENLAS_Reader_close));

            func (ref lasreader);

        }
        internal static bool LAS_Reader_get_NextPoint(IntPtr lasreader, ref LAS_POINT_RECORD point)
        {
            if (lasModule == IntPtr.Zero)
            {
                return false;
            }

            IntPtr ptr = WinMessages.Kernel32.GetProcAddress(lasModule, "LAS_Reader_get_NextPoint");

            if (ptr == IntPtr.Zero)
            {
                return false;
            }

            OPENLAS_Reader_get_NextPoint func = (OPENLAS_Reader_get_NextPoint)Marshal.GetDelegateForFunctionPointer(ptr, typeof(OPENLAS_Reader_get_NextPoint));

            return func(lasreader, ref point);
        }
        internal static IntPtr LAS_Writer_create([MarshalAs(UnmanagedType.LPWStr)]string file_name, LAS_HEADER header)
        {
            if (lasModule == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }

            IntPtr ptr = WinMessages.Kernel32.GetProcAddress(lasModule, "LAS_Writer_create");

            if (ptr == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }

            OPENLAS_Writer_create func = (OPENLAS_Writer_create)Marshal.GetDelegateForFunctionPointer(ptr, typeof(OPENLAS_Writer_create));

            return func(file_name, header);
        }
        internal static void LAS_Writer_close(ref IntPtr laswriter)
        {
            if (lasModule == IntPtr.Zero)
            {
                return ;
            }

            IntPtr ptr = WinMessages.Kernel32.GetProcAddress(lasModule, "LAS_Writer_close");

            if (ptr == IntPtr.Zero)
            {
                return ;
            }

            OPENLAS_Writer_close func = (OPENLAS_Writer_close)Marshal.GetDelegateForFunctionPointer(ptr, typeof(OPENLAS_Writer_close));

            func(ref laswriter);
        }
        internal static bool LAS_Writer_addPoint(IntPtr laswriter, LAS_POINT_RECORD point)
        {
            if (lasModule == IntPtr.Zero)
            {
                return false;
            }

            IntPtr ptr = WinMessages.Kernel32.GetProcAddress(lasModule, "LAS_Writer_addPoint");

            if (ptr == IntPtr.Zero)
            {
                return false;
            }

            OPENLAS_Writer_addPoint func = (OPENLAS_Writer_addPoint)Marshal.GetDelegateForFunctionPointer(ptr, typeof(OPENLAS_Writer_addPoint));

            return func(laswriter, point);
        }




    }
#endif

}

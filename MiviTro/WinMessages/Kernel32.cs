using System;
using System.Runtime.InteropServices;

namespace MiviTro.WinMessages
{
  /// <summary>
  /// The calls to the Windows kernel: native modules of the product (offset, las readers...) and the
  /// platform checks that tell whether the Win32 calls can be made.
  /// </summary>
  [System.Security.SuppressUnmanagedCodeSecurity]
  public static class Kernel32
  {
    private const string KERNEL32DLL = "kernel32";

    [DllImport(KERNEL32DLL, SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "LoadLibraryW")]
    private static extern IntPtr _LoadLibrary(string fileName);

    [DllImport(KERNEL32DLL, SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "SetDllDirectoryW")]
    private static extern bool SetDllDirectory(string pathName);

    [DllImport(KERNEL32DLL, SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "GetProcAddress")]
    private static extern IntPtr _GetProcAddress(IntPtr module, string procName);

    /// <summary>
    /// True on Windows, where the user32 and kernel32 calls exist.
    /// </summary>
    public static bool IsWindowsPlatform
    {
      get
      {
        PlatformID platform = Environment.OSVersion.Platform;
        return platform == PlatformID.Win32NT || platform == PlatformID.Win32Windows;
      }
    }

    /// <summary>
    /// True when the program runs on the Mono runtime.
    /// </summary>
    public static bool IsMonoVM
    {
      get { return Type.GetType("Mono.Runtime") != null; }
    }

    /// <summary>
    /// The address of the exported function procName of a module loaded by LoadLibrary; IntPtr.Zero if none.
    /// </summary>
    public static IntPtr GetProcAddress(IntPtr module, string procName)
    {
      if (module == IntPtr.Zero || !IsWindowsPlatform)
        return IntPtr.Zero;
      return _GetProcAddress(module, procName);
    }

    /// <summary>
    /// Loads the module fileName; searchpath, when given, is where the module's own dependencies are
    /// looked for. Returns IntPtr.Zero when the module cannot be loaded.
    /// </summary>
    public static IntPtr LoadLibrary(string fileName, string searchpath)
    {
      if (string.IsNullOrEmpty(fileName) || !System.IO.File.Exists(fileName) || !IsWindowsPlatform)
        return IntPtr.Zero;
      if (searchpath != null)
        SetDllDirectory(searchpath);
      IntPtr module = _LoadLibrary(fileName);
      if (searchpath != null)
        SetDllDirectory(null);
      return module;
    }
  }
}

using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Utilities
{
    #region vdGlobals
    /// <summary>
    /// Class Globals has static and public members for use specially for exchange data between help classes and the vdDocument.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.GuidAttribute("9BA70F80-F627-471C-84BD-9C5337CB9774")]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IGlobalUtilities))]
    public class GlobalUtilities : IGlobalUtilities
    {
        /// <summary>
        /// Splits str at every occurrence of split. The index always moves ahead by 3 after a
        /// match, so results are only correct when the separator is three characters long. For
        /// example, "a|;|b" split on "|;|" gives ["a", "b"].
        /// </summary>
        internal static List<string> splitString(string str, string split)
        {
            List<string> vv = new List<string>();
            int ln = split.Length;
            int st = 0;
            int len = 0;
            List<int> s = new List<int>();
            List<int> l = new List<int>();
            int i = 0;
            do
            {
                // The bounds check stops Substring from reading past the end of str when fewer
                // than ln characters remain.
                if ((i <= (str.Length - ln)) && (str.Substring(i, ln) == split))
                {
                    s.Add(st);
                    l.Add(len);
                    i = i + 3;
                    st = i;
                    len = 0;
                }
                else
                {
                    len++;
                    i++;
                }
            }
            while (i < str.Length);
            // Clamps the length of the last piece so the final Substring stays inside str when the
            // loop stepped past its end.
            len = Math.Min(len, str.Length - st);
            s.Add(st);
            l.Add(len);

            i = 0;
            while (i < s.Count)
            {
                vv.Add(str.Substring(s[i], l[i]));
                i++;
            }

            return vv;

        }

        /// <summary>
        /// Translates each Unicode character in the value contained in the System.String object to its \U{HEX} format.
        /// </summary>
        /// <param name="str"></param>
        /// <returns>A string.</returns>
        public string ConvertString(string str)
        {
            return MiviTro.Professional.Serialize.vdfReader.ConvertString(str);
        }
        /// <summary>
        /// Gets a string value from the registry at this location: Registry.CurrentUser\Software\MiviTro, by sectionName.
        /// </summary>
        /// <param name="SectionName"></param>
        /// <param name="defaultValue">Specifies a default value to be used instead of an empty string, if the specified section doesn't not exist.</param>
        /// <returns>A stirng.</returns>
        public string getuservalue(string SectionName, string defaultValue)
        {
            return MiviTro.Professional.Utilities.vdGlobals.getuservalue(Microsoft.Win32.Registry.CurrentUser, SectionName, defaultValue);
        }
        /// <summary>
        /// Sets a string value to the registry at this location: Registry.CurrentUser\Software\MiviTro, by sectionName.
        /// </summary>
        /// <param name="SectionName"></param>
        /// <param name="Value"></param>
        public void writeuservalue(string SectionName, string Value)
        {
            MiviTro.Professional.Utilities.vdGlobals.writeuservalue(Microsoft.Win32.Registry.CurrentUser, SectionName, Value);
        }
        /// <summary>
        /// Returns a System.String object containing all the characters in the provided file path except the file name and extension.
        /// </summary>
        /// <param name="FilePath">Specifies a valid full or UNC path.</param>
        /// <returns>A System.String containing all the characters in the provided file path except the file name and extension.</returns>
        /// <example>
        /// <code>
        /// string path = vdGlobals.GetDirectoryName("c:\\projects\\drawings\\sample.dwg");
        /// //path = "c:\\projects\\drawings"
        /// </code>
        /// </example>
        public string GetDirectoryName(string FilePath)
        {
            return vdGlobals.GetDirectoryName(FilePath);
        }
        /// <summary>
        /// Returns a string (String object) containing all the characters in the provided file path except the file name.
        /// </summary>
        /// <param name="FilePath">Specifies a valid full or UNC path.</param>
        /// <returns>A string containing all the characters in the provided file path except the file name.</returns>
        public string GetFileName(string FilePath)
        {
            return vdGlobals.GetFileName(FilePath);
        }
        /// <summary>
        /// Returns a System.String object containing all the characters in the provided file path except the file extension.
        /// </summary>
        /// <param name="FilePath">Specifies a valid full or UNC path.</param>
        /// <returns>A System.String containing all the characters in the provided file path except the file extension.</returns>
        /// <example>
        /// <code>
        /// string retValue = vdGlobals.GetFileNameWithoutExtension("c:\\projects\\sample.dwg");
        /// //retValue = "sample"
        /// </code>
        /// </example>
        public string GetFileNameWithoutExtension(string FilePath)
        {
            return vdGlobals.GetFileNameWithoutExtension(FilePath);
        }
        /// <summary>
        /// Returns the properties of the specified file.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <returns>The file's vdFileProperties object</returns>
        public MiviTro.Professional.vdObjects.vdFileProperties GetFileProperties(string fileName)
        {                        
            return vdDocument.GetFileProperties(fileName);              
        }
        /// <summary>
        /// Returns the Activator object of the specified file extension.
        /// </summary>
        /// <param name="fileName">The file name</param>
        /// <returns></returns>
        public MiviTro.Serialize.Activator GetFileActivator(string fileName)
        {
            return vdDocument.GetFileObjectType(typeof(MiviTro.Serialize.Activator),fileName) as MiviTro.Serialize.Activator;
        }
        /// <summary>
        /// Gets the full path and name of a TrueType font.
        /// </summary>
        /// <param name="TTFFontName">Specifies the TrueType font name.</param>
        /// <returns>A string that contains the full path and name of the TrueType font.</returns>
        public string GetTTFFileName(string TTFFontName)
        {
            return vdDocument.GetTTFFileName(TTFFontName, null);
        }
        /// <summary>
        /// Gets the full name of a TrueType font.
        /// </summary>
        /// <param name="TTFFileName">Specifies the TrueType font name.</param>
        /// <returns>The full name of the font.</returns>
        public string GetTTFFontName(string TTFFileName)
        {
            return vdDocument.GetTTFFontName(TTFFileName, null);
        }
        /// <summary>
        /// Each part is clamped into its valid range instead of being rejected. For example, month
        /// 13 becomes 12, and day 31 in February 2001 becomes 28.
        /// </summary>
        public long DateTimeToFileTime(int year, int month, int day, int hour, int minute, int second, int millisecond)
        {
            DateTime fdt;
            try
            {
                // The year is clamped first because DaysInMonth below depends on both year and
                // month.
                year = convert2range(year, 1601, 9999);//jan.1 1601-9999
                month = convert2range(month, 1, 12);
                day = convert2range(day, 1, DateTime.DaysInMonth(year, month));
                hour = convert2range(hour, 0, 23);
                minute = convert2range(minute, 0, 59);
                second = convert2range(second, 0, 59);
                millisecond = convert2range(millisecond, 0, 999);

                // The values are treated as UTC, so ToFileTime converts them without any local
                // time zone shift.
                fdt = new DateTime(year, month, day, hour, minute, second, millisecond,DateTimeKind.Utc);
            }
            catch
            {
                // If construction still fails, the current local time is returned instead of an
                // error.
                fdt = DateTime.Now;
            }
            return fdt.ToFileTime();
        }

        private static int convert2range(int v, int min, int max)
        {
            return Math.Max(min, Math.Min(v, max)); //ensure in range
        }

        public string TryAsRightToLeft(string str)
        {
            return MiviTro.Render.grTextStyle.TryAsRightToLeft(str);
        }     
    }
    /// <summary>
    /// A static class that holds variables and methods needed to exchange data between help classes and the vdDocument object.
    /// </summary>
    public static class vdGlobals
    {
        /// <summary>
        /// Decodes a fixed-length byte buffer and cuts the text at the first NUL, so padding after
        /// the name is dropped.
        /// </summary>
        internal static string CharArrayToString(byte[] array, Encoding eco)
        {
            string name = eco.GetString(array, 0, array.Length);
            int index = name.IndexOf('\x0000');
            if (index >= 0)
            {
                name = name.Substring(0, index);
            }
            return name;
        }
        /// <summary>
        /// Returns a System.String object containing all the characters in the provided file path except the file name and extension.
        /// </summary>
        /// <param name="FilePath">Specifies a valid full or UNC path.</param>
        /// <returns>A System.String containing all the characters in the provided file path except the file name and extension.</returns>
        /// <example>
        /// <code>
        /// string path = vdGlobals.GetDirectoryName("c:\\projects\\drawings\\sample.dwg");
        /// //path = "c:\\projects\\drawings"
        /// </code>
        /// </example>
        public static string GetDirectoryName(string FilePath)
        {
            // Null or empty input returns an empty string, and so does any path that Path rejects.
            if (FilePath == null || FilePath == "") return "";
            string ret = "";
            try
            {
                ret = Path.GetDirectoryName(FilePath);
                if (ret == null) ret = "";
            }
            catch
            {
                ret = "";
            }
            // Returns a new string instance instead of the one Path produced.
            return new string(ret.ToCharArray());
        }
        /// <summary>
        /// Returns a string (String object) containing all the characters in the provided file path except the file name.
        /// </summary>
        /// <param name="FilePath">Specifies a valid full or UNC path.</param>
        /// <returns>A string containing all the characters in the provided file path except the file name.</returns>
        public static string GetFileName(string FilePath)
        {
            if (FilePath == null || FilePath == "") return "";
            string ret = "";
            try
            {
                ret = Path.GetFileName(FilePath);
            }
            catch
            {
                ret = "";
            }

            return new string(ret.ToCharArray());
        }
        internal static string GetFileNameWithoutExtensionNoCopy(string FilePath)
        {
            try
            {
                // Unlike the public overload, this returns the result of Path directly without
                // copying it.
                return Path.GetFileNameWithoutExtension(FilePath);
            }
            catch
            {
                return FilePath;
            }
        }
        /// <summary>
        /// Returns a System.String object containing all the characters in the provided file path except the file extension.
        /// </summary>
        /// <param name="FilePath">Specifies a valid full or UNC path.</param>
        /// <returns>A System.String containing all the characters in the provided file path except the file extension.</returns>
        /// <example>
        /// <code>
        /// string retValue = vdGlobals.GetFileNameWithoutExtension("c:\\projects\\sample.dwg");
        /// //retValue = "sample"
        /// </code>
        /// </example>
        public static string GetFileNameWithoutExtension(string FilePath)
        {
            try
            {
                string tret = Path.GetFileNameWithoutExtension(FilePath);
                // A null FilePath gives a null result from Path, and ToCharArray then throws. The
                // catch then returns FilePath, so null input gives null back.
                return new string(tret.ToCharArray());
            }
            catch
            {
                return FilePath;
            }
        }
        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="FullFilePathName">Specifies a valid full or UNC path.</param>
        /// <returns>True if specified file exists, otherwise returns false.</returns>
        public static bool IsFileExist(string FullFilePathName)
        {
            // A null path skips this check; the FileInfo constructor then throws, the catch leaves
            // finfo null, and the result is false.
            if (FullFilePathName == "") return false;
            FileInfo finfo = null;
            try
            {
                finfo = new FileInfo(FullFilePathName);
            }
            catch { }
            if (finfo != null) if (finfo.Exists) return true;
            return false;
        }
        /// <summary>
        /// Returns true and puts the full path in ret when the file exists. Otherwise ret keeps the
        /// name that was passed in.
        /// </summary>
        internal static bool FileInfoExist(string filename, int millisecondsTimeout, out string ret)
        {
            ret = filename;
            bool isUnc = false;
            bool exists=false;

            Uri uri;
            bool success = Uri.TryCreate(filename, UriKind.Absolute, out uri);
            // An absolute file URI with a host name means a network share. Checking it can block
            // for a long time, so it is handled with a timeout.
            if (success && !string.IsNullOrEmpty(uri.Host) && uri.IsFile)
            {
                isUnc = true;
            }

            FileInfo finfo = null;
            try
            {
                finfo = new FileInfo(filename);
            }
            catch { }
            if (finfo != null)
            {
                if (isUnc)
                {
                    // A timeout of 0 means network paths are not checked at all and are reported
                    // as missing.
                    if (millisecondsTimeout == 0) return false;
                    if (millisecondsTimeout > 0)
                    {
                        // The check runs on a separate thread so the caller waits at most
                        // millisecondsTimeout. A thread that is still running is left in place,
                        // and its result is ignored.
                        Thread testThread = new Thread(delegate()
                        {
                           exists= finfo.Exists;
                        });
                        testThread.Start();
                        bool resultComplete = testThread.Join(millisecondsTimeout);
                        if (!resultComplete)
                        {
                            exists = false;
                        }
                    }
                    else
                    {
                        // A negative timeout checks the network path synchronously, with no limit
                        // on the wait.
                        exists = finfo.Exists;
                    }                        
                }
                else
                {
                    exists = finfo.Exists;
                }

                if (exists)
                {
                    ret = finfo.FullName;
                    return true;                    
                }
            }
            return false;
        }
        /// <summary>
        /// Checks if a file exists in the specified paths and returns the full path.
        /// </summary>
        /// <param name="_filename">The file to check.</param>
        /// <param name="ret">Sets to this parameter the full path.</param>                
        /// <param name="SupportPath">An extra path to check.</param>
        /// <param name="extraPath1">An extrapath to check.</param>
        /// <param name="extraPath2">An extrapath to check.</param>
        /// <returns>true if file is found in the paths otherwise false.</returns>
        internal static bool GetExistingFullPathName(string _filename, out string ret, string SupportPath, string extraPath1, string extraPath2,int millisecondsTimeout)
        {
            string filename = MiviTro.Serialize.Activator.ValidateFilenamePath(_filename);
            bool isUnc = false;
            ret = filename;
            // ret is assigned before this early exit because it is an out parameter.
            if (filename == "" || filename == null) return false;

            string filenameToFind = GetFileName(filename);
            // If the name has no directory part, it is looked up only in the search paths, never
            // in the working directory.
            if (String.Compare(filenameToFind, filename, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                isUnc = FileInfoExist(filename,millisecondsTimeout, out ret);
                if (isUnc) return isUnc;                
            }
            if (SupportPath == null || SupportPath == "")
                if (extraPath1 == null || extraPath1 == "")
                    if (extraPath2 == null || extraPath2 == "")
                        return false;

            // add the support path given
            string testParh = "";
            if (SupportPath != null && SupportPath != "")
            {
                string[] paths = SupportPath.Split(';');
                for (int i = 0; i < paths.GetLength(0); ++i)
                {
                    testParh = paths[i];
                    testParh = testParh.Trim();
                    // Empty entries, such as those from ";;" or a trailing ";", are skipped.
                    if (testParh == "") continue;

                    // add a back slash
                    testParh = testParh + System.IO.Path.DirectorySeparatorChar + filenameToFind;
                    isUnc = FileInfoExist(testParh, millisecondsTimeout, out ret);
                    if (isUnc) return isUnc;
                }
            }

            if (extraPath1 != null && extraPath1 != "")
            {
                testParh = extraPath1 + System.IO.Path.DirectorySeparatorChar + filenameToFind;
                isUnc = FileInfoExist(testParh, millisecondsTimeout, out ret);
                if (isUnc) return isUnc;
            }

            if (extraPath2 != null && extraPath2 != "")
            {
                testParh = extraPath2 + System.IO.Path.DirectorySeparatorChar + filenameToFind;
                isUnc = FileInfoExist(testParh, millisecondsTimeout, out ret);
                if (isUnc) return isUnc;
            }
            return false;
        }
        /// <summary>
        /// Gets a string value from the registry at this location: registryPath\SectionName.
        /// </summary>
        /// <param name="baseRegistryPath">The base registy path</param>
        /// <param name="SectionName">Specifies a string value.</param>
        /// <param name="defaultValue">Specifies a default value to be used instead of an empty string, if the specified section doesn't not exist.</param>
        /// <returns>A stirng.</returns>
        public static string getuservalue(Microsoft.Win32.RegistryKey baseRegistryPath,string SectionName,
                                          string defaultValue)
        {
            return MiviTro.Serialize.Activator.getuservalue(baseRegistryPath, SectionName, defaultValue, "");
        }
        /// <summary>
        /// Sets a string value to the registry at this location: registryPath\SectionName.
        /// </summary>
        /// <param name="baseRegistryPath">The base registy path</param>
        /// <param name="SectionName">Specifies a string value.</param>
        /// <param name="Value">Specifies the string value.</param>
        public static void writeuservalue(Microsoft.Win32.RegistryKey baseRegistryPath, string SectionName, string Value)
        {
            MiviTro.Serialize.Activator.writeuservalue(baseRegistryPath, SectionName, Value, "");
        }
      
        #region "Renderer Functions"
        /// <summary>
        /// Splits a render into tiles whose pixel area fits the memory budget, assuming 4 bytes per
        /// pixel. On return, Membytes holds the memory used by one tile. A result with a single
        /// item means the render was not split.
        /// </summary>
        internal static Generics.vdArray<vdRenderViewProperties> SplitRender(vdRenderViewProperties renderProps, ref int Membytes, int maxWidth, int maxHeight)
        {
            MiviTro.Generics.vdArray<vdRenderViewProperties> ret = new MiviTro.Generics.vdArray<vdRenderViewProperties>();
            int Width = renderProps.mWidth;
            int Heigth = renderProps.mHeight;
            if (maxWidth == 0 && maxHeight == 0)
            {
                if (Membytes == 0)
                {
                    ret.AddItem(renderProps); return ret;
                }
                // When no maximum size is given, a square tile is derived from the budget. For
                // example, 4,000,000 bytes gives 1,000,000 pixels, so tiles of 1000 by 1000.
                maxWidth = maxHeight = (int)Math.Sqrt(Membytes / 4);
            }
            if (ret.Count==0)
            if (maxWidth == 0 || maxHeight == 0 || (maxWidth >= Width && maxHeight >= Heigth))
            {
                ret.AddItem(renderProps); // we dont need to split, it fits 
            }
            Membytes = maxWidth * maxHeight * 4;

            // In Shrink mode the render is never tiled. The view is halved until it fits, and div
            // counts how many halvings were applied.
            if (renderProps.mperspectivemod == Render.vdRender.VdConstPerspectiveMod.Shrink)
            {
                if (ret.Count == 0) ret.AddItem(renderProps); // we dont need to split, it fits 
                // With a zero budget the halving loop is skipped, because a zero maximum size
                // could never be met.
                if (Membytes > 0)
                {
                    while (renderProps.mWidth > maxWidth || renderProps.mHeight > maxHeight)
                    {
                        renderProps.mWidth = (int)(renderProps.mWidth * 0.5);
                        renderProps.mHeight= (int)(renderProps.mHeight*0.5);
                        renderProps.div++;
                    }          
                }
            }
           

            if (ret.Count > 0) return ret;

            // The number of drawing units per pixel, based on the view height. Each tile's view
            // size and center are derived from it.
            double z_unitTo1pix_factor = renderProps.mViewSize / Heigth;
            MiviTro.Geometry.Box xObjExtends = new MiviTro.Geometry.Box(renderProps.Extends);
            int Wblocks = 1;
            int Hblocks = 1;
            if (Width > maxWidth)
            {
                // Adds one extra block beyond the integer quotient. For example, a width of 2500
                // with a maximum of 1000 gives 3 blocks of 833 pixels, and the last block takes
                // 834.
                Wblocks += (Width / maxWidth);
            }
            if (Heigth > maxHeight)
            {
                Hblocks += (Heigth / maxHeight);
            }
            int RecWidth = (int)((double)Width / (double)((double)(Wblocks)));
            int RecHeigth = (int)((double)Heigth / (double)((double)(Hblocks)));
            for (int k = 0; k < Hblocks; k++)
            {
                for (int i = 0; i < Wblocks; i++)
                {
                    vdRenderViewProperties xRender = new vdRenderViewProperties();
                    xRender.mUL.X = renderProps.mUL.X + i * RecWidth;
                    xRender.mUL.Y = renderProps.mUL.Y + k * RecHeigth;

                    xRender.mOriginalWidth = xRender.mWidth = RecWidth;
                    xRender.mOriginalHeight = xRender.mHeight = RecHeigth;

                    if (i == Wblocks - 1)
                    {
                        // The last column and the last row take whatever the integer division left
                        // over, so the tiles together cover the full width and height.
                        xRender.mWidth = Width - (RecWidth * i);
                    }

                    if (k == Hblocks - 1)
                    {
                        xRender.mHeight = Heigth - (RecHeigth * k);
                    }

                    double RecHeightInDwgUnits = xRender.mHeight * z_unitTo1pix_factor;
                    double RecWidthInDwgUnits = xRender.mWidth * z_unitTo1pix_factor;

                    xRender.mViewSize = RecHeightInDwgUnits;

                    xRender.mViewCenter.x = xObjExtends.Left + ((double)(xRender.mUL.X - renderProps.mUL.X + (double)xRender.mWidth * 0.5)) * z_unitTo1pix_factor;
                    // Y is subtracted because pixel rows increase downward while drawing Y
                    // increases upward from the top of the extents.
                    xRender.mViewCenter.y = xObjExtends.Top - ((double)(xRender.mUL.Y - renderProps.mUL.Y + (double)xRender.mHeight * 0.5)) * z_unitTo1pix_factor;
                    xRender.mViewCenter.z = xRender.mViewCenter.z;


                    ret.AddItem(xRender);
                }
            }
            return ret;
        }
        #endregion
    }
    #endregion        
}

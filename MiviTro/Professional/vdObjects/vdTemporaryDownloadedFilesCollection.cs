/*
 * Maps each downloaded url, without regard to letter case, to the local file that holds its copy,
 * in one table shared by the whole process. Every call locks that table. Find returns a path only
 * while the file still exists on disk, and ClearCache deletes the files and empties the table.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>The local copies of the files a drawing referenced by url (xrefs, images), deleted when the top document closes.</summary>
    internal static class vdTemporaryDownloadedFilesCollection
    {
        static readonly Dictionary<string, string> mFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static void Add(string url, string localFile)
        {
            // A second Add for the same url replaces the earlier path.
            lock (mFiles) mFiles[url] = localFile;
        }

        internal static string Find(string url)
        {
            string f;
            lock (mFiles) return mFiles.TryGetValue(url, out f) && File.Exists(f) ? f : null;
        }

        internal static void ClearCache()
        {
            lock (mFiles)
            {
                foreach (string f in mFiles.Values)
                {
                    try { if (File.Exists(f)) File.Delete(f); }
                    catch (IOException) { }
                    catch (UnauthorizedAccessException) { }
                }
                // Entries are dropped even for files that could not be deleted.
                mFiles.Clear();
            }
        }
    }
}

using System.IO;
using System.Windows.Forms;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>The open and save file dialogs of a document, with the filters of the formats it reads and writes.</summary>
    public class vdOpenSaveDialog
    {
        internal const string DrawingFilter = "MiviTro drawing (*.vdml)|*.vdml|Compressed drawing (*.vdcl)|*.vdcl";
        internal const string ImageFilter = "Bitmap (*.bmp)|*.bmp|Jpeg (*.jpg)|*.jpg|Png (*.png)|*.png|Gif (*.gif)|*.gif|Tiff (*.tif)|*.tif";

        readonly vdDocument mDocument;

        public vdOpenSaveDialog(vdDocument document)
        {
            mDocument = document;
        }

        static string Clean(string filter)
        {
            // "A|*.a||" (the MFC form) is "A|*.a" for the .NET dialogs
            filter = filter ?? "";
            while (filter.EndsWith("|")) filter = filter.Substring(0, filter.Length - 1);
            return filter;
        }

        /// <summary>The file the user chose to open (null when cancelled); filter "" means the drawing formats.</summary>
        public object GetOpenFileName(IWin32Window owner, short supportType, string defaultFileName, short filterCondition, string filter)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                string f = Clean(filter);
                if (f == "") f = DrawingFilter;
                if (mDocument != null) mDocument.RaiseOnGetOpenFileFilterFormat(ref f);
                dlg.Filter = f + "|All files (*.*)|*.*";
                if (!string.IsNullOrEmpty(defaultFileName))
                {
                    dlg.FileName = Path.GetFileName(defaultFileName);
                    string dir = Path.GetDirectoryName(defaultFileName);
                    if (!string.IsNullOrEmpty(dir)) dlg.InitialDirectory = dir;
                }
                if (dlg.ShowDialog(owner) != DialogResult.OK) return null;
                return dlg.FileName;
            }
        }

        /// <summary>The file the user chose to save as (null when cancelled) and the extension of the format chosen.</summary>
        public string GetSaveFileName(IWin32Window owner, string defaultFileName, string filter, out string selectedFormat)
        {
            selectedFormat = "";
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                string f = Clean(filter);
                if (f == "") f = DrawingFilter;
                if (mDocument != null) mDocument.RaiseOnGetSaveFileFilterFormat(ref f);
                dlg.Filter = f;
                if (!string.IsNullOrEmpty(defaultFileName))
                {
                    dlg.FileName = Path.GetFileName(defaultFileName);
                    string dir = Path.GetDirectoryName(defaultFileName);
                    if (!string.IsNullOrEmpty(dir)) dlg.InitialDirectory = dir;
                }
                if (dlg.ShowDialog(owner) != DialogResult.OK) return null;
                selectedFormat = Path.GetExtension(dlg.FileName);
                return dlg.FileName;
            }
        }

        /// <summary>The image file the user chose to save as (null when cancelled).</summary>
        public string GetSaveImageDialog(IWin32Window owner, string defaultFileName, out string filename)
        {
            string format;
            filename = GetSaveFileName(owner, defaultFileName, ImageFilter, out format);
            return filename;
        }
    }
}

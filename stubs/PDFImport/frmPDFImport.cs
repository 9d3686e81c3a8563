// Stands in for the PDF import of the product (the dialog and the reader that turn PDF pages into
// drawing entities), which reads PDF files through a third-party PDF engine that this project
// cannot have: no PDF page can be read, the dialog is never shown and reports Cancel.
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Dialogs
{
    public static class frmPDFImport
    {
        /// <summary>The number of pages of the PDF file; 0: no PDF can be read.</summary>
        public static int GetPDFPages(vdDocument document, string fileName)
        {
            return 0;
        }

        /// <summary>Reads page of the PDF file into document; 0 on success, -1: no PDF can be read.</summary>
        public static int openpdf(vdDocument document, string fileName, int page)
        {
            return -1;
        }

        /// <summary>The import dialog: Cancel, no file is made.</summary>
        public static DialogResult Show(vdDocument document, string fileName, bool showPages, bool showOptions, out string resultFileName)
        {
            resultFileName = null;
            return DialogResult.Cancel;
        }
    }
}

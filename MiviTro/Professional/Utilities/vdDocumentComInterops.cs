/*
 * Serves the PDF operations of IvdDocumentComInterops for one vdDocument by passing each call to
 * Reflections, with that document as the first argument. The preview call also turns the Bitmap it
 * gets back into an OLE picture object, so COM clients receive an IPictureDisp.
 */
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Utilities
{
    class vdDocumentComInterops : IvdDocumentComInterops
    {
        vdDocument mdocument;
        public vdDocumentComInterops(vdDocument document)
        {
            mdocument = document;
        }
        #region IvdDocumentComInterops Members


        public double[] PDFGetPageSizeByIndex(string pdffilename, int index)
        {
            return Reflections.PDFGetPageSizeByIndex(mdocument, pdffilename, index);
        }

        public int PDFNumPages(string fname)
        {
            return Reflections.GetPDFPages(mdocument, fname);
        }

        public int PDFOpen(string filename, int pageindex)
        {
            return Reflections.openpdf(mdocument, filename, pageindex);
        }

        public object PDFPageBitmapPreview(string pdffilename, int pageid, int width, int height)
        {
            System.Drawing.Bitmap bmp = Reflections.PDFPageBitmapPreview(mdocument, pdffilename, pageid, width, height);
            // A null bitmap still reaches the converter and becomes a descriptor with a zero
            // handle.
            return BitmapToComPicture.BitmapToIPictureDisp(bmp);
        }

        #endregion
    }
}

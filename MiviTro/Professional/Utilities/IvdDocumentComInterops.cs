/*
 * COM-visible PDF helpers keyed by file name: page count, a page preview bitmap, opening a page,
 * and page size as a double array.
 */
using System;
using System.Runtime.InteropServices;


namespace MiviTro.Professional.Utilities
{
	[Guid("716EC1D0-5CB5-497D-BE4E-AC0B652C2D76"), ComVisible(true)]
    public interface IvdDocumentComInterops
    {
		int PDFNumPages(string fname);
		/// <summary>
		/// The preview comes back as an IDispatch pointer, so late-bound COM clients can call it.
		/// </summary>
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object PDFPageBitmapPreview(string pdffilename,int pageid, int width,int height);
		int PDFOpen(string filename,int pageindex);
		double[] PDFGetPageSizeByIndex(string pdffilename,int index);
	}
}

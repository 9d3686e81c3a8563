// A stand-in for the PDF and SVG writers of the RenderFormats component (outside code that cannot be
// had). PdfRender and SvgRender are plain renders that draw nothing, and PrinterRender.Export and
// ExportMultiPagePDF refuse: they report "not available" through the document's GenericError and
// return false, so the callers go on as after a failed export.
using MiviTro.Professional.vdObjects;
using MiviTro.Render;

namespace RenderFormats
{
    /// <summary>The render of a PDF file (pdfA: PDF/A; multiPage: one page a printer).</summary>
    public class PdfRender : vdRender
    {
        public PdfRender(bool pdfA) : this(pdfA, false) { }

        public PdfRender(bool pdfA, bool multiPage) : base(null)
        {
            IsPdfA = pdfA;
            IsMultiPage = multiPage;
        }

        public bool IsPdfA { get; private set; }
        public bool IsMultiPage { get; private set; }
    }

    /// <summary>The render of an SVG file.</summary>
    public class SvgRender : vdRender
    {
        public SvgRender() : base(null) { }
    }

    /// <summary>Exports the layouts of a document through a file render.</summary>
    public static class PrinterRender
    {
        const string NotAvailable = "Export to this file format is not available.";

        /// <summary>Writes the printer's layout (the active one when null) to fileName; always false here.</summary>
        public static bool Export(vdRender render, vdDocument document, vdPrint printer, string fileName)
        {
            if (document != null) document.RaiseGenericError("PrinterRender.Export", NotAvailable);
            return false;
        }

        /// <summary>Writes one page a printer to one PDF file; always false here.</summary>
        public static bool ExportMultiPagePDF(vdRender render, vdDocument document, vdPrint[] printers, string fileName)
        {
            if (document != null) document.RaiseGenericError("PrinterRender.ExportMultiPagePDF", NotAvailable);
            return false;
        }
    }
}

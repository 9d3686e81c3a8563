/*
 * Holds the print settings of one layout and turns them into output: the printer or export file
 * name, the paper and margins in hundredths of an inch, the scale, the print window in world
 * coordinates and a pen table. PrinterName chooses the path. A name with an extension is a file
 * export, which PrintOut writes as a raster image, a recorded metafile, or through the PDF and SVG
 * renderers. Any other name goes to a PrintDocument built by UpdatePrinterFromProperties, whose
 * PrintPage handler draws one bitmap. Bitmaps, printed pages and metafiles are drawn by the
 * layout's RenderToGraphics, using the print window or, when that window is empty, the screen view
 * from GetDisplay. PrintExtents, PrintScaleToFit and CenterDrawingToPaper change the window and
 * scale used by the next PrintOut, and failures reach the document as GenericError events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>The printer settings of a layout (printer, paper, margins, scale, window) and the printing of its view.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class vdPrint : vdBaseObject
    {
        /// <summary>
        /// The layout printed. SetLayout also makes it the owner, while the copy constructor takes
        /// it over without changing the owner.
        /// </summary>
        vdLayout mLayout;
        /// <summary>
        /// Empty means the default printer. A value with a file extension names the export file
        /// instead of a printer (see IsFileExport).
        /// </summary>
        string mPrinterName = "";
        /// <summary>
        /// Paper in hundredths of an inch with its origin at 0,0, here 8.27 by 11.69 inches; only
        /// Width and Height are read or saved.
        /// </summary>
        Rectangle mPaperSize = new Rectangle(0, 0, 827, 1169);
        /// <summary>
        /// A quarter inch on each side, in hundredths of an inch, kept in the order left, top,
        /// right, bottom.
        /// </summary>
        MARGINS mMargins = new MARGINS(25, 25, 25, 25);
        PrinterScale mPrintScale = new PrinterScale();
        /// <summary>
        /// An empty box means no window is set: DrawToBitmap and SaveMetafile then fall back to
        /// GetDisplay, and the fit and centre methods call PrintExtents first.
        /// </summary>
        Box mPrintWindow = new Box();
        vdPrintStyleTable mPrintStyleTable = new vdPrintStyleTable();
        /// <summary>
        /// The last file chosen in MakeAsFileExport, offered again the next time that dialog opens.
        /// </summary>
        string mFileName = "";

        public vdPrint()
        {
            // Makes this printer the owner of its pen table; DeSerialize does the same for a table
            // read from a file.
            mPrintStyleTable.SetOwner(this);
            // Defaults are one copy at 300 dpi in true color, so with the 827 x 1169 paper a
            // raster export is 2481 x 3507 pixels.
            Copies = 1;
            Resolution = 300;
            ColorPalette = vdRender.ColorDisplay.TrueColor;
        }

        public vdPrint(vdPrint from) : this()
        {
            // CopyFrom returns at once on null, so new vdPrint(null) is a printer with the
            // defaults.
            CopyFrom(from);
            // CopyFrom leaves the layout alone, so it is taken here directly, without SetLayout,
            // and Owner is left as it is.
            if (from != null) mLayout = from.mLayout;
        }

        #region settings
        /// <summary>The layout printed.</summary>
        [Browsable(false)]
        public vdLayout Layout { get { return mLayout; } }
        /// <summary>Attaches the printer to the layout it prints.</summary>
        public void SetLayout(vdLayout layout)
        {
            // A null layout clears the link but keeps the current owner.
            mLayout = layout;
            // InternalSetOwner runs only when the owner is a different object.
            if (layout != null && Owner != layout) InternalSetOwner(layout);
        }
        [Browsable(false)]
        public vdRender LayoutRender { get { return mLayout == null ? null : mLayout.Render; } }
        /// <summary>
        /// Without a layout the document is the one the base object reports.
        /// </summary>
        public override vdDocument Document { get { return mLayout != null ? mLayout.Document : base.Document; } }

        /// <summary>The printer name; empty for the default printer. A name ending with a file extension exports to that file.</summary>
        [TypeConverter(typeof(PrinterNameTypeConverter))]
        public string PrinterName
        {
            get { return mPrinterName; }
            // Null is stored as empty, so the string tests below (EndsWith, Contains,
            // Path.HasExtension) never get null.
            set { mPrinterName = value ?? ""; }
        }
        /// <summary>The paper in hundredths of an inch.</summary>
        public Rectangle paperSize { get { return mPaperSize; } set { mPaperSize = value; } }
        /// <summary>The margins in hundredths of an inch.</summary>
        public MARGINS margins { get { return mMargins; } set { if (value != null) mMargins = value; } }
        /// <summary>
        /// A null value is ignored and the old scale kept, so PrintScale always holds an object.
        /// </summary>
        public PrinterScale PrintScale { get { return mPrintScale; } set { if (value != null) mPrintScale = value; } }
        /// <summary>The part of the drawing printed, in world coordinates.</summary>
        public Box PrintWindow { get { return mPrintWindow; } set { mPrintWindow = value == null ? new Box() : new Box(value); } }
        public vdPrintStyleTable PrintStyleTable { get { return mPrintStyleTable; } }
        /// <summary>
        /// UpdatePrinterFromProperties raises values below 1 to one copy.
        /// </summary>
        public int Copies { get; set; }
        /// <summary>
        /// Dots per inch of raster and metafile exports: pixels = paper size in hundredths of an
        /// inch × Resolution / 100.
        /// </summary>
        [TypeConverter(typeof(ResolutionTypeConverter))]
        public int Resolution { get; set; }
        public bool LandScape { get; set; }
        /// <summary>True when the drawing is printed turned by 180 degrees.</summary>
        public bool IsUpsideDown { get; set; }
        public bool OutInBlackWhite { get; set; }
        public bool IgnoreGradientBG { get; set; }
        public bool PrintAsAPIWhenPossible { get; set; }
        public vdRender.ColorDisplay ColorPalette { get; set; }
        /// <summary>
        /// True only when the layout is a vdLayoutSplit; false without a layout.
        /// </summary>
        [Browsable(false)]
        public bool IsSplitLayout { get { return mLayout is vdLayoutSplit; } }

        /// <summary>The resolutions (dpi) a printer usually offers.</summary>
        [Browsable(false)]
        public int[] ResolutionsInt { get { return new int[] { 72, 96, 150, 200, 300, 600, 1200 }; } }

        /// <summary>
        /// Compares the end of the name without regard to case, so "Plan.PNG" counts as PNG.
        /// PrintOut exports only when IsFileExport is also true.
        /// </summary>
        bool IsExport(string ext) { return mPrinterName.EndsWith(ext, StringComparison.OrdinalIgnoreCase); }
        /// <summary>
        /// Needs an extension and no two backslashes in a row, so a name holding a double backslash
        /// is handled as a printer even when it ends with an extension.
        /// </summary>
        [Browsable(false)] public bool IsFileExport { get { return Path.HasExtension(mPrinterName) && !mPrinterName.Contains("\\\\"); } }
        [Browsable(false)] public bool IsBmpExport { get { return IsExport(".bmp"); } }
        [Browsable(false)] public bool IsJpgExport { get { return IsExport(".jpg") || IsExport(".jpeg"); } }
        [Browsable(false)] public bool IsPngExport { get { return IsExport(".png"); } }
        [Browsable(false)] public bool IsGifExport { get { return IsExport(".gif"); } }
        [Browsable(false)] public bool IsTifExport { get { return IsExport(".tif") || IsExport(".tiff"); } }
        /// <summary>
        /// EMF and WMF names both go to SaveMetafile and are recorded the same way.
        /// </summary>
        [Browsable(false)] public bool IsEmfExport { get { return IsExport(".emf") || IsExport(".wmf"); } }
        [Browsable(false)] public bool IsPdfExport { get { return IsExport(".pdf"); } }
        [Browsable(false)] public bool IsSvgExport { get { return IsExport(".svg"); } }
        [Browsable(false)] public bool IsHPGLExport { get { return IsExport(".plt") || IsExport(".hpg"); } }
        [Browsable(false)] public bool IsLinesExport { get { return IsExport(".txt"); } }
        /// <summary>True when the file of a file export already exists.</summary>
        [Browsable(false)] public bool FilePathNameExist { get { return IsFileExport && File.Exists(mPrinterName); } }

        /// <summary>Asks for the file a file export writes (SaveFileDialog); the printer name becomes that file.</summary>
        public void MakeAsFileExport()
        {
            // The dialog is disposed when the block ends, whatever the result.
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // Offers six raster and metafile formats; the extension of the chosen name then
                // decides the format in PrintOut.
                dlg.Filter = "Bitmap (*.bmp)|*.bmp|Jpeg (*.jpg)|*.jpg|Png (*.png)|*.png|Gif (*.gif)|*.gif|Tiff (*.tif)|*.tif|Emf (*.emf)|*.emf";
                dlg.FileName = mFileName;
                // On Cancel neither the remembered file nor the printer name changes.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    mFileName = dlg.FileName;
                    // The printer name now ends with an extension, which makes IsFileExport true.
                    mPrinterName = dlg.FileName;
                }
            }
        }

        public void CopyFrom(vdPrint from)
        {
            // Null and copying from itself are ignored.
            if (from == null || from == this) return;
            mPrinterName = from.mPrinterName;
            mPaperSize = from.mPaperSize;
            // New MARGINS, PrinterScale and Box objects keep the two printers from sharing them,
            // so a later change to one does not reach the other.
            mMargins = new MARGINS(from.mMargins.Left, from.mMargins.Top, from.mMargins.Right, from.mMargins.Bottom);
            mPrintScale = new PrinterScale(from.mPrintScale.Numerator, from.mPrintScale.Denumerator);
            mPrintWindow = new Box(from.mPrintWindow);
            // The own table is kept and filled from the other, so it stays owned by this printer.
            mPrintStyleTable.CopyFrom(from.mPrintStyleTable);
            Copies = from.Copies; Resolution = from.Resolution; LandScape = from.LandScape; IsUpsideDown = from.IsUpsideDown;
            OutInBlackWhite = from.OutInBlackWhite; IgnoreGradientBG = from.IgnoreGradientBG;
            // The layout is not copied.
            PrintAsAPIWhenPossible = from.PrintAsAPIWhenPossible; ColorPalette = from.ColorPalette;
        }
        #endregion

        #region paper
        /// <summary>The paper sizes of the standard printer settings.</summary>
        public static PrinterSettings.PaperSizeCollection GetStandardPaperSizes()
        {
            // A new PrinterSettings names the default printer, so these are its papers.
            return new PrinterSettings().PaperSizes;
        }

        PrinterSettings Settings()
        {
            PrinterSettings s = new PrinterSettings();
            // A file export name is never handed to PrinterSettings. With such a name, or an empty
            // one, the default printer is used.
            if (mPrinterName != "" && !IsFileExport) s.PrinterName = mPrinterName;
            return s;
        }

        /// <summary>The names of the papers of the printer.</summary>
        public StringArray GetPapers()
        {
            StringArray ret = new StringArray();
            // Errors from the printer are swallowed, and the names collected before the error are
            // returned, which may be none.
            try { foreach (PaperSize p in Settings().PaperSizes) ret.AddItem(p.PaperName); }
            catch (Exception) { }
            return ret;
        }

        /// <summary>The name of the paper whose size is paperSize ("" when none).</summary>
        public string GetPaper()
        {
            try
            {
                // Compares exact width and height in hundredths of an inch and returns the first
                // paper that matches; no match or an error gives "".
                foreach (PaperSize p in Settings().PaperSizes)
                    if (p.Width == mPaperSize.Width && p.Height == mPaperSize.Height) return p.PaperName;
            }
            catch (Exception) { }
            return "";
        }

        /// <summary>Takes the size of the named paper of the printer.</summary>
        public bool SelectPaper(string name)
        {
            try
            {
                foreach (PaperSize p in Settings().PaperSizes)
                    if (string.Equals(p.PaperName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        // The size is stored as the printer reports it; orientation is kept apart
                        // in LandScape.
                        mPaperSize = new Rectangle(0, 0, p.Width, p.Height);
                        return true;
                    }
            }
            catch (Exception) { }
            return false;
        }

        /// <summary>Lets the user choose the printer and paper (PrintDialog).</summary>
        public bool PrinterSetup(IWin32Window owner)
        {
            using (PrintDialog dlg = new PrintDialog())
            {
                // The dialog opens on the current printer, or on the default printer for an empty
                // or file name.
                dlg.PrinterSettings = Settings();
                dlg.UseEXDialog = true;
                // Cancel changes nothing.
                if (dlg.ShowDialog(owner) != DialogResult.OK) return false;
                // Taking the printer name from the dialog ends any file export.
                mPrinterName = dlg.PrinterSettings.PrinterName;
                PaperSize p = dlg.PrinterSettings.DefaultPageSettings.PaperSize;
                // Only printer, paper, orientation and copies are taken from the dialog; margins,
                // scale and window stay as they are.
                mPaperSize = new Rectangle(0, 0, p.Width, p.Height);
                LandScape = dlg.PrinterSettings.DefaultPageSettings.Landscape;
                Copies = dlg.PrinterSettings.Copies;
                return true;
            }
        }

        /// <summary>A PrintDocument set up with the printer, paper, orientation, margins and copies; null when the printer is not valid.</summary>
        public PrintDocument UpdatePrinterFromProperties()
        {
            // File exports have no printer, so they get null just like an invalid printer.
            if (IsFileExport) return null;
            try
            {
                PrintDocument pd = new PrintDocument();
                pd.PrinterSettings = Settings();
                // A printer that is not installed gives null. The document is disposed first,
                // since no caller receives it.
                if (!pd.PrinterSettings.IsValid) { pd.Dispose(); return null; }
                // Zero or negative copies become one.
                pd.PrinterSettings.Copies = (short)Math.Max(1, Copies);
                pd.DefaultPageSettings.Landscape = LandScape;
                // System.Drawing.Printing.Margins takes left, right, top, bottom, while MARGINS
                // holds left, top, right, bottom, hence the reordering.
                pd.DefaultPageSettings.Margins = new Margins(mMargins.Left, mMargins.Right, mMargins.Top, mMargins.Bottom);
                // Needs an exact width and height match, and the first found is used; when none
                // matches, the printer's default paper stays.
                foreach (PaperSize p in pd.PrinterSettings.PaperSizes)
                    if (p.Width == mPaperSize.Width && p.Height == mPaperSize.Height) { pd.DefaultPageSettings.PaperSize = p; break; }
                // The caller owns the document and must dispose it, as PrintOut does with using.
                return pd;
            }
            catch (Exception) { return null; }
        }

        /// <summary>Turns the printed drawing by 180 degrees (again: back).</summary>
        public void UpsideDown()
        {
            // Only the flag changes; PrintPage applies it by turning the page image.
            IsUpsideDown = !IsUpsideDown;
        }

        /// <summary>Moves the print window so that, at the print scale, the drawing sits in the middle of the paper.</summary>
        public void CenterDrawingToPaper()
        {
            // An empty window is first set to the drawing's extents. If it is still empty (no
            // layout, or no extents and empty limits), nothing changes.
            if (mPrintWindow == null || mPrintWindow.IsEmpty) PrintExtents();
            if (mPrintWindow == null || mPrintWindow.IsEmpty) return;
            // Landscape swaps the paper sides. With 827 x 1169 paper and 25 margins, portrait
            // gives pw = 777 and ph = 1119, landscape gives pw = 1119 and ph = 777.
            double pw = (LandScape ? mPaperSize.Height : mPaperSize.Width) - mMargins.Left - mMargins.Right;
            double ph = (LandScape ? mPaperSize.Width : mPaperSize.Height) - mMargins.Top - mMargins.Bottom;
            // paper units are hundredths of an inch, the scale gives drawing units an inch
            double w = pw / 100.0 * mPrintScale.Value / 2.0;
            double h = ph / 100.0 * mPrintScale.Value / 2.0;
            // The centre of the current window stays put and only its size changes to what the
            // paper holds at the scale, so a larger drawing is cut at the window edges.
            double cx = (mPrintWindow.Min.x + mPrintWindow.Max.x) / 2.0;
            double cy = (mPrintWindow.Min.y + mPrintWindow.Max.y) / 2.0;
            // The window is rebuilt at z = 0.
            mPrintWindow = new Box(new gPoint(cx - w, cy - h, 0), new gPoint(cx + w, cy + h, 0));
        }
        #endregion

        #region window and scale
        /// <summary>The view of the layout on the screen, in world coordinates.</summary>
        public Box GetDisplay()
        {
            // Without a layout the result is an empty box.
            Box b = new Box();
            if (mLayout == null) return b;
            vdRender r = mLayout.Render;
            // ViewSize is the full view height, so h is half of it.
            double h = mLayout.ViewSize / 2.0;
            // The width follows the render's aspect ratio, and a render of no height is taken as
            // square. Example: ViewSize 10 on an 800 x 600 render gives h = 5 and w = 6.67.
            double w = (r.Height > 0 ? h * r.Width / r.Height : h);
            gPoint c = mLayout.ViewCenter;
            // The corners are built around ViewCenter in view coordinates and carried to world
            // coordinates by the inverted world-to-view matrix.
            Matrix v2w = mLayout.World2ViewMatrix.GetInvertion();
            // The box is grown from the two opposite corners after transformation.
            b.AddPoint(v2w.Transform(new gPoint(c.x - w, c.y - h, 0)));
            b.AddPoint(v2w.Transform(new gPoint(c.x + w, c.y + h, 0)));
            return b;
        }

        /// <summary>Prints the extents of the figures of the layout.</summary>
        public void PrintExtents()
        {
            if (mLayout == null) return;
            // Falls back to the layout's Limits when the figures give no extents.
            Box b = mLayout.GetExtents();
            if (b == null || b.IsEmpty) b = new Box(mLayout.Limits);
            // Replaces whatever window was set before.
            mPrintWindow = new Box(b);
        }

        /// <summary>The scale that fits the print window to the paper inside the margins.</summary>
        public void PrintScaleToFit()
        {
            // Handles an empty window the same way as CenterDrawingToPaper.
            if (mPrintWindow == null || mPrintWindow.IsEmpty) PrintExtents();
            if (mPrintWindow == null || mPrintWindow.IsEmpty) return;
            double pw = (LandScape ? mPaperSize.Height : mPaperSize.Width) - mMargins.Left - mMargins.Right;
            double ph = (LandScape ? mPaperSize.Width : mPaperSize.Height) - mMargins.Top - mMargins.Bottom;
            double ww = mPrintWindow.Max.x - mPrintWindow.Min.x;
            double wh = mPrintWindow.Max.y - mPrintWindow.Min.y;
            // Margins wider than the paper, or a window flat in either direction, leave the scale
            // unchanged and keep the divisions below away from zero.
            if (pw <= 0 || ph <= 0 || ww <= 0 || wh <= 0) return;
            // paper units are hundredths of an inch, the scale is given in inches
            double s = Math.Min(pw / 100.0 / ww, ph / 100.0 / wh);
            // Stored as 1 : 1/s, here 1 : about 12.87.
            mPrintScale = new PrinterScale(1.0, 1.0 / s);
        }
        #endregion

        #region output
        /// <summary>An image of the print window as printed, bounds in pixels.</summary>
        public Image DrawToBitmap(float dpi, Rectangle bounds, bool partial)
        {
            // Sides below one pixel are raised to one, since a Bitmap needs positive sides.
            Bitmap bmp = new Bitmap(Math.Max(bounds.Width, 1), Math.Max(bounds.Height, 1));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // The white background shows wherever the render draws nothing.
                g.Clear(Color.White);
                if (mLayout != null)
                {
                    // An empty print window draws what the screen shows instead.
                    Box window = (mPrintWindow == null || mPrintWindow.IsEmpty) ? GetDisplay() : mPrintWindow;
                    // The printer itself is passed to the render along with the target bitmap.
                    mLayout.RenderToGraphics(g, window, bmp.Width, bmp.Height, this, bmp);
                }
            }
            // The caller owns the image and must dispose it.
            return bmp;
        }

        void PrintPage(object sender, PrintPageEventArgs e)
        {
            // MarginBounds is in hundredths of an inch, so the bitmap gets one pixel per hundredth
            // and DrawImage stretches it into the area. Example: 827 x 1169 paper with 25 margins
            // gives a 777 x 1119 bitmap.
            Rectangle area = e.MarginBounds;
            using (Image img = DrawToBitmap(e.Graphics.DpiY, new Rectangle(0, 0, area.Width, area.Height), false))
            {
                // Turning the whole image by 180 degrees before drawing it prints the page upside
                // down.
                if (IsUpsideDown) img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                e.Graphics.DrawImage(img, area);
            }
            // Each print produces exactly one page.
            e.HasMorePages = false;
        }

        /// <summary>
        /// Prints the layout, or writes the file of a file export in the format its extension names: the
        /// raster images through their ImageFormat, EMF as a metafile recorded from the render, PDF and SVG
        /// through RenderFormats.PrinterRender; false (with GenericError) on failure.
        /// </summary>
        public bool PrintOut()
        {
            try
            {
                // File exports never touch a printer. PDF and SVG return before any pixel size is
                // computed.
                if (IsFileExport)
                {
                    if (IsPdfExport) return RenderFormats.PrinterRender.Export(new RenderFormats.PdfRender(false), Document, this, mPrinterName);
                    if (IsSvgExport) return RenderFormats.PrinterRender.Export(new RenderFormats.SvgRender(), Document, this, mPrinterName);
                    // Integer arithmetic multiplies before dividing: 827 * 300 / 100 = 2481, and
                    // at 72 dpi 827 * 72 / 100 = 595 after truncation.
                    int w = Math.Max(1, mPaperSize.Width * Resolution / 100);
                    int h = Math.Max(1, mPaperSize.Height * Resolution / 100);
                    // EMF and WMF use the pixel size as the metafile frame.
                    if (IsEmfExport) return SaveMetafile(w, h);
                    // Checked in the order BMP, JPEG, PNG, GIF, TIFF; any other extension gives
                    // null.
                    ImageFormat format = IsBmpExport ? ImageFormat.Bmp : IsJpgExport ? ImageFormat.Jpeg : IsPngExport ? ImageFormat.Png :
                        IsGifExport ? ImageFormat.Gif : IsTifExport ? ImageFormat.Tiff : null;
                    if (format == null)
                    {
                        if (Document != null) Document.RaiseGenericError("PrintOut", "Unknown file format: " + mPrinterName);
                        return false;
                    }
                    // The image is disposed once it has been saved.
                    using (Image img = DrawToBitmap(Resolution, new Rectangle(0, 0, w, h), false))
                        img.Save(mPrinterName, format);
                    return true;
                }
                // The using disposes the document after Print returns, and a null from
                // UpdatePrinterFromProperties is allowed in using.
                using (PrintDocument pd = UpdatePrinterFromProperties())
                {
                    if (pd == null)
                    {
                        if (Document != null) Document.RaiseGenericError("PrintOut", "No printer to print on: " + mPrinterName);
                        return false;
                    }
                    // The handler must be attached before Print, which raises PrintPage for each
                    // page while it runs.
                    pd.PrintPage += PrintPage;
                    pd.Print();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, whether from rendering, saving or the printer, becomes a
                // GenericError with its message and a false result; without a document the result
                // is only false.
                if (Document != null) Document.RaiseGenericError("PrintOut", ex.Message);
                return false;
            }
        }

        /// <summary>Records the print window as a w x h pixels metafile in the file of the export; false (with GenericError) when nothing was recorded.</summary>
        bool SaveMetafile(int w, int h)
        {
            // The Metafile constructor needs a reference device context, which the Graphics of a 1
            // x 1 bitmap supplies.
            using (Bitmap reference = new Bitmap(1, 1))
            using (Graphics refGraphics = Graphics.FromImage(reference))
            {
                // The reference Graphics must not be used while its HDC is held; finally releases
                // it even when recording fails.
                IntPtr hdc = refGraphics.GetHdc();
                try
                {
                    // Creates the file at once, with a frame of w x h pixels.
                    using (Metafile metafile = new Metafile(mPrinterName, hdc, new Rectangle(0, 0, w, h), MetafileFrameUnit.Pixel))
                    using (Graphics g = Graphics.FromImage(metafile))
                    {
                        g.Clear(Color.White);
                        // Passes null where DrawToBitmap passes its bitmap.
                        if (mLayout != null) mLayout.RenderToGraphics(g, (mPrintWindow == null || mPrintWindow.IsEmpty) ? GetDisplay() : mPrintWindow, w, h, this, null);
                    }
                }
                finally
                {
                    refGraphics.ReleaseHdc(hdc);
                }
            }
            // a GDI+ that records no metafiles (mono's libgdiplus) leaves the file empty
            if (new FileInfo(mPrinterName).Length > 0) return true;
            // The empty file is removed so that no empty export remains.
            File.Delete(mPrinterName);
            if (Document != null) Document.RaiseGenericError("PrintOut", "No metafile could be recorded: " + mPrinterName);
            return false;
        }

        /// <summary>Prints the layout as one page of a document being printed.</summary>
        public bool PrintOutPage()
        {
            // Behaves exactly as PrintOut, one page with the same result.
            return PrintOut();
        }

        /// <summary>Shows the print dialog of the layout; prints when the user asks for it (unless OnlyDialogResult).</summary>
        public bool DialogPreview(MiviTro.Professional.Dialogs.vdPrintDlg.vdPrintInitialFlags flags)
        {
            using (MiviTro.Professional.Dialogs.frmPrintManager frm = new MiviTro.Professional.Dialogs.frmPrintManager())
            {
                // The form is set up with this printer before the flags change its window and
                // scale.
                frm.InitializeExtra(this);
                // Extents run before scale-to-fit, since PrintScaleToFit measures the window that
                // PrintExtents sets.
                if ((flags & MiviTro.Professional.Dialogs.vdPrintDlg.vdPrintInitialFlags.EntendsChecked) != 0) PrintExtents();
                if ((flags & MiviTro.Professional.Dialogs.vdPrintDlg.vdPrintInitialFlags.ScaleToFitChecked) != 0) PrintScaleToFit();
                // True only for OK; any other dialog result gives false.
                return frm.ShowDialog() == DialogResult.OK;
            }
        }
        #endregion

        public override void Serialize(Serializer serializer)
        {
            // The base object's fields come first, matching DeSerialize, where the base is offered
            // each field first.
            base.Serialize(serializer);
            serializer.Serialize(mPrinterName, "PrinterName");
            // The paper is written as width and height only.
            serializer.Serialize(mPaperSize.Width, "PaperWidth");
            serializer.Serialize(mPaperSize.Height, "PaperHeight");
            serializer.Serialize(mMargins, "margins");
            serializer.Serialize(mPrintScale, "PrintScale");
            serializer.Serialize(mPrintWindow, "PrintWindow");
            serializer.Serialize(Copies, "Copies");
            serializer.Serialize(Resolution, "Resolution");
            serializer.Serialize(LandScape, "LandScape");
            serializer.Serialize(IsUpsideDown, "UpsideDown");
            serializer.Serialize(OutInBlackWhite, "OutInBlackWhite");
            serializer.Serialize(mPrintStyleTable, "PrintStyleTable");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // Fields the base object takes stop here.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "PrinterName": mPrinterName = (string)value ?? ""; break;
                // mPaperSize is a struct field, so its Width is set in place. A value Convert
                // cannot read as a number throws.
                case "PaperWidth": mPaperSize.Width = Convert.ToInt32(value); break;
                case "PaperHeight": mPaperSize.Height = Convert.ToInt32(value); break;
                // A value of another type is skipped and the current object kept.
                case "margins": if (value is MARGINS) mMargins = (MARGINS)value; break;
                case "PrintScale": if (value is PrinterScale) mPrintScale = (PrinterScale)value; break;
                case "PrintWindow": if (value is Box) mPrintWindow = (Box)value; break;
                case "Copies": Copies = Convert.ToInt32(value); break;
                case "Resolution": Resolution = Convert.ToInt32(value); break;
                case "LandScape": LandScape = Convert.ToBoolean(value); break;
                case "UpsideDown": IsUpsideDown = Convert.ToBoolean(value); break;
                case "OutInBlackWhite": OutInBlackWhite = Convert.ToBoolean(value); break;
                // A table read from the file replaces the own one and is made owned by this
                // printer, as in the constructor.
                case "PrintStyleTable": if (value is vdPrintStyleTable) { mPrintStyleTable = (vdPrintStyleTable)value; mPrintStyleTable.SetOwner(this); } break;
                // An unknown name returns false to report the field as not taken.
                default: return false;
            }
            return true;
        }

        public override string ToString()
        {
            // Empty for the default printer, the file name for a file export.
            return mPrinterName;
        }
    }
}

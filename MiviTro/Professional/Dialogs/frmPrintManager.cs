/*
 * Edits the page settings of a vdPrint object and shows a preview of the result: paper, margins
 * and units, scale, orientation, colour options, print area, pen table and file export.
 * PrinterToForm copies the printer's state into the controls while the IsPrinterToForm and
 * mFireChangedEvent guards are set. Most control handlers then call FormToPrinter to write the
 * control values back, followed by PrintPreview, which only marks the preview stale. The picture
 * box's Paint handler renders a new bitmap through DrawToBitmap when the preview is marked stale.
 * InitializeExtra must supply the printer before LoadDialog runs, because LoadDialog and the fill
 * routines use mprinter without checking it. Lengths are kept on the printer in hundredths of an
 * inch and converted to millimetres or inches only for display, and switching to file export
 * defers the form reload to a one-shot timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Utilities;
using MiviTro.Generics;
using System.Security.Permissions;
using MiviTro.Render;
using System.IO;
using static MiviTro.Geometry.LUnits;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.Dialogs
{
    using MiviTro.Serialize;

    /// <summary>
    /// This form is used as a printing user GUI
    /// </summary>
    [UIPermissionAttribute(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
    [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
    public class frmPrintManager : System.Windows.Forms.Form
    {
        /// <summary>
        /// When true, UpdateToFileProps relabels the buttons as OK and Cancel, and butPrint_Click
        /// closes the form with OK after writing the values, without printing or exporting.
        /// </summary>
        private bool mOnlyDialogResult;

        /// <summary>
        /// Kept in morientation by radioLand_CheckedChanged and PrinterToForm, and turned into the
        /// printer's LandScape flag by FormToPrinter.
        /// </summary>
        private enum Orientation
        {
            Portrait,
            Landscape
        }

        #region UserMessages
        /// <summary>
        /// Display unit for margins, paper size and the drawing-units box. The printer stores
        /// hundredths of an inch, so mm mode multiplies by 25.4 / 100 and inches mode divides by
        /// 100.
        /// </summary>
        internal enum Plot
        {
            mm,
            inches
        }
        /// <summary>
        /// With Extends, FormToPrinter calls PrintExtents on every pass. With Window, the printer's
        /// current print window is kept as it is.
        /// </summary>
        internal enum PrintArea
        {
            Extends,
            Window
        }

        #endregion

        /// <summary>
        /// Read by FormToPrinter instead of querying the radio buttons, so it must be kept in step
        /// with radioLand.
        /// </summary>
        private Orientation morientation;
        /// <summary>
        /// Designer container that owns the tooltip component and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Shows the bitmap produced in picPreview_Paint; its Image is replaced each time the
        /// preview is rendered again.
        /// </summary>
        protected System.Windows.Forms.PictureBox picPreview;
        protected System.Windows.Forms.Button butExit;
        protected System.Windows.Forms.GroupBox groupPrintArea;
        protected System.Windows.Forms.RadioButton radioWindow;
        protected System.Windows.Forms.RadioButton radioExtends;
        protected System.Windows.Forms.Button butPick;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.CheckBox checkBnW;
        protected System.Windows.Forms.Button butPen;
        protected System.Windows.Forms.GroupBox groupScale;
        protected System.Windows.Forms.TextBox textDunits;
        protected System.Windows.Forms.TextBox textPunits;
        protected System.Windows.Forms.CheckBox checkFit;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label labScale;
        protected System.Windows.Forms.GroupBox groupBox2;
        protected System.Windows.Forms.RadioButton radioLand;
        protected System.Windows.Forms.RadioButton radioPortrait;
        protected System.Windows.Forms.GroupBox groupBox3;
        protected System.Windows.Forms.RadioButton radioinches;
        protected System.Windows.Forms.RadioButton radiomm;
        protected System.Windows.Forms.TextBox textMarTop;
        protected System.Windows.Forms.Label label3;
        protected System.Windows.Forms.Label label4;
        protected System.Windows.Forms.Label label5;
        protected System.Windows.Forms.TextBox textMarLeft;
        protected System.Windows.Forms.TextBox textMarRight;
        protected System.Windows.Forms.Label label6;
        protected System.Windows.Forms.TextBox textMarBottom;
        protected System.Windows.Forms.Button butPrint;
        protected System.Windows.Forms.Button butSelPrinter;
        protected System.Windows.Forms.Button butUpdate;
        protected System.Windows.Forms.CheckBox checkAsBitmap;
        protected System.Windows.Forms.RadioButton radioPreview;
        /// <summary>
        /// Counterpart of radioPreview in the same group box. It has no handler of its own;
        /// checking it unchecks radioPreview, which fires radioPreview_CheckedChanged.
        /// </summary>
        public System.Windows.Forms.RadioButton radioPreview1;
        protected System.Windows.Forms.GroupBox groupBox4;
        protected System.Windows.Forms.Button button1;
        protected System.Windows.Forms.GroupBox groupBox5;
        protected System.Windows.Forms.ComboBox comboPapers;
        protected System.Windows.Forms.TextBox textPaperW;
        protected System.Windows.Forms.CheckBox checkCustom;
        protected System.Windows.Forms.TextBox textBoxPaperH;
        protected System.Windows.Forms.Label labelPaperW;
        protected System.Windows.Forms.Label labelPapers;
        protected System.Windows.Forms.Button butUpsideDown;
        protected System.Windows.Forms.Label labelCopies;
        /// <summary>
        /// Read through its Text and parsed as a short in FormToPrinter; the designer minimum and
        /// initial value are both 1.
        /// </summary>
        protected System.Windows.Forms.NumericUpDown textCopies;
        protected System.Windows.Forms.CheckBox checkGrayScale;
        protected System.Windows.Forms.CheckBox chkIgnoreGradientBG;
        protected System.Windows.Forms.ToolTip formToolTip;
        protected System.Windows.Forms.CheckBox checkSaveToFile;
        protected System.Windows.Forms.GroupBox groupBox6;
        protected System.Windows.Forms.ComboBox comboSaveToFile;
        protected System.Windows.Forms.GroupBox groupBox7;
        protected System.Windows.Forms.ComboBox comboPens;
        /// <summary>
        /// Setting the property checks the matching radio button. When that changes the check
        /// state, radioExtends_CheckedChanged assigns Area again and writes to the printer; by then
        /// the radio is already checked, so the second assignment raises no further event.
        /// </summary>
        internal PrintArea Area
        {
            get { return mArea; }
            set
            {
                mArea = value;
                switch (value)
                {
                    case PrintArea.Extends:
                        radioExtends.Checked = true;
                        break;
                    case PrintArea.Window:
                        radioWindow.Checked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Static, so one limit is shared by every instance of the form. Its width and height are
        /// compared as hundredths of an inch in the paper-size TextChanged handlers.
        /// </summary>
        private static Rectangle mFormMaximumPaperSize = new Rectangle(0, 0, 0, 0);

        /// <summary>
        /// Gets the screen Maximum Paper Size = vdFramedControl.DisplayRectangle
        /// Set this property first
        /// </summary>
        /// <returns></returns>
        public static Rectangle FormMaximumPaperSize
        {
            get { return mFormMaximumPaperSize; }
            // Only the size is kept; the location is forced to 0,0.
            set { mFormMaximumPaperSize = new Rectangle(0, 0, value.Width, value.Height); }
        }
        /// <summary>
        /// False only while PrinterToForm fills the unit and paper controls.
        /// </summary>
        private bool mFireChangedEvent = true;


        /// <summary>
        /// Starts as Window. PrinterToForm checks the radio that matches this value, which replaces
        /// the designer's initial Extents check on the first load.
        /// </summary>
        internal PrintArea mArea = PrintArea.Window;
        /// <summary>
        /// Defaults to mm, the first enum member, which matches the designer's checked mm radio.
        /// </summary>
        internal Plot mplot;
        /// <summary>
        /// Starts false while the designer has checkFit checked. The first PrinterToForm clears the
        /// box, and its handler then enables the two scale boxes.
        /// </summary>
        internal bool mScaleToFit;
        /// <summary>
        /// Passed to DrawToBitmap as the partial-preview flag; FormToPrinter never writes it to the
        /// printer.
        /// </summary>
        internal bool mPartial = true;
        internal bool mPenAsigmentInches;
        /// <summary>
        /// Assigned by InitializeExtra; most handlers dereference it without a null check.
        /// </summary>
        protected vdPrint mprinter;
        /// <summary>
        /// Reentrancy guard shared by the black-and-white and greyscale handlers.
        /// </summary>
        bool exit;
        /// <summary>
        /// Set only for the duration of PrinterToForm.
        /// </summary>
        bool IsPrinterToForm;
        /// <summary>
        /// Public constructor
        /// </summary>
        public frmPrintManager()
        {
            // The font is reduced to 70% only when ScreenScale is 1 and the effective DPI scale is
            // above 2, so large DPI settings do not push controls past the form.
            double high = vdRenderGlobalProperties.ScreenScale;
            if (high == 1)
            {
                // Example: a ScreenDPI of 240 at ScreenScale 1 gives 2.5, which is above 2, so the
                // font is reduced.
                double scale = vdRenderGlobalProperties.ScreenScale * vdRenderGlobalProperties.ScreenDPI / 96;
                if (scale > 2)
                {
                    Font = new Font(Font.FontFamily, Font.Size * 0.7F);
                }
            }

            // The font is set before InitializeComponent, so the designer layout is built with the
            // reduced font.
            InitializeComponent();

            // Images are assigned here because the buttons only exist after InitializeComponent.
            this.butPick.Image = MiviTro.Professional.Resources.ResourcesEx.click;
            this.butPen.Image = MiviTro.Professional.Resources.ResourcesEx.penwidth;
            this.butUpdate.Image = MiviTro.Professional.Resources.ResourcesEx.layer_redraw;
            this.butExit.Image = MiviTro.Professional.Resources.ResourcesEx.accept;
            this.butSelPrinter.Image = MiviTro.Professional.Resources.ResourcesEx.select_printer1;
            this.butPrint.Image = MiviTro.Professional.Resources.ResourcesEx.printer;

            // When the Exit button plus 15 pixels does not fit the client area, the minimum height
            // grows by the missing amount.
            int ButtomHeight = butExit.Location.Y + butExit.Size.Height + 15;
            int DownSpace = ClientSize.Height - ButtomHeight;

            if (DownSpace < 0)
            {
                SuspendLayout();
                // Example: the Exit button at Y 991 with height 38 needs 991 + 38 + 15 = 1044. If
                // the client height were 1030, DownSpace would be -14 and the minimum height would
                // grow by 14.
                MinimumSize = new Size(MinimumSize.Width, Size.Height - DownSpace);
                ResumeLayout(false);
                PerformLayout();
            }
        }

        /// <summary>
        /// One-shot deferral timer. InitializeExtra gives it a 50 ms interval, and only
        /// checkSaveToFile_CheckedChanged enables it.
        /// </summary>
        Timer mTimer = new Timer();
        /// <summary>
        /// Initialize the form 
        /// </summary>
        /// <param name="printer">The printer to be used</param>
        public void InitializeExtra(vdPrint printer)
        {
            // Must run before LoadDialog, because every fill routine reads this printer.
            this.mprinter = printer;
            // Handler is removed before it is added, so calling InitializeExtra more than once
            // does not attach duplicate tick handlers.
            mTimer.Interval = 50;
            mTimer.Tick -= new EventHandler(MTimer_Tick);
            mTimer.Tick += new EventHandler(MTimer_Tick);
            // The timer stays disabled until the user toggles the save-to-file box.
            mTimer.Enabled = false;
        }

        /// <summary>
        /// With the handler detached, a tick that is still pending when the form closes no longer
        /// reloads the form.
        /// </summary>
        private void frmPrintManager_FormClosing(object sender, FormClosingEventArgs e)
        {
            mTimer.Tick -= new EventHandler(MTimer_Tick);
        }

        /// <summary>
        /// Hides the print-area group, the Print, Select Printer and Exit buttons, the copies
        /// controls, and the preview and file groups. Margins, paper, scale, options and pens stay
        /// visible.
        /// </summary>
        internal void HideForLayoutPrinting()
        {
            groupPrintArea.Visible = false;
            butExit.Visible = false;
            butPrint.Visible = false;
            butSelPrinter.Visible = false;
            labelCopies.Visible = false;
            textCopies.Visible = false;

            SuspendLayout();
            groupBox4.Visible = false;
            groupBox6.Visible = false;
            // The designer minimum of 997 by 1100 would otherwise block the shrink below.
            MinimumSize = new Size(0, 0);
            // After the print-area, preview and file groups are hidden, the form shrinks so the
            // bottom gap matches the gap above the preview.
            int dif = ClientSize.Height - picPreview.Top - groupBox7.Bottom;
            // Example with the designer sizes: client height 1044, preview top 14 and groupBox7
            // bottom 950 give dif 80. The new client height is 964, leaving a gap of 14 below the
            // pens group, the same as above the preview.
            Size -= new Size(0, dif);
            ResumeLayout(false);
        }

        #region Functions For Setters and Getters
        /// <summary>
        /// Loads the dialog's tools
        /// </summary>
        public void LoadDialog()
        {
            // The drawing-units box is seeded only while it is still empty, so a value already in
            // the box is kept.
            if (textDunits.Text == "")
                textDunits.Text = DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Denumerator, 6, LZeroSuppression.DSAutomatic);

            // Printer to form, then form to printer, then preview: the controls are filled first
            // and their normalized values are pushed back before the first preview.
            PrinterToForm();
            FormToPrinter();
            PrintPreview();

            checkSaveToFile.Checked = mprinter.IsFileExport;
            // False keeps the printer name intact during loading; only a user toggle passes true.
            UpdateToFileProps(false);

            // Attached after the initial Checked value is set, so loading does not run the
            // switch-to-file logic.
            checkSaveToFile.CheckedChanged += new EventHandler(checkSaveToFile_CheckedChanged);
            // Keeping the combo's Enabled state equal to the check box is what makes the early
            // return in checkSaveToFile_CheckedChanged hold until the user changes the box.
            comboSaveToFile.Enabled = checkSaveToFile.Checked;

            // Selecting an index here raises comboSaveToFile_SelectedIndexChanged. When the
            // printer is already exporting to a file, its PrinterName is rewritten to the "*.ext"
            // form of the selected entry.
            FillSaveToImageCombo();
            // Setting the selection raises comboPens_SelectedIndexChanged, which imports the
            // matching .ctb file or, for None, reinitialises the style table.
            FillPenAssigmentsCombo();
        }

        /// <summary>
        /// Returns bare file names without directories, so callers must resolve a full path
        /// separately; comboPens_SelectedIndexChanged does this through Document.FindFile.
        /// </summary>
        StringArray GetFilesFromSupportPath(string path, string extension)
        {
            // Returns null, not an empty list, when there is no printer or document; callers check
            // for null.
            if (mprinter == null || mprinter.Document == null)
                return null;

            StringArray items = new StringArray();
            StringArray dirs = new StringArray();

            // The path is a semicolon-separated list. Blank entries, repeated directories
            // (case-insensitive) and missing directories are skipped. A file name found in more
            // than one directory is listed once, from the first directory where it is found.
            string[] pathsSplit = path.Split(new char[] { ';' });
            foreach (string dirStr in pathsSplit)
            {
                string directoryStr = dirStr.Trim();
                // Trailing separators are removed before the blank check, so an entry made only of
                // separators counts as blank.
                directoryStr = directoryStr.TrimEnd(new char[] { System.IO.Path.DirectorySeparatorChar});
                if (directoryStr == "")
                    continue;

                if (dirs.Contains(directoryStr, true))
                    continue;

                if (!System.IO.Directory.Exists(directoryStr))
                    continue;

                // The extension argument is a search pattern such as "*.ctb", not a bare
                // extension.
                string[] files = System.IO.Directory.GetFiles(directoryStr, extension);

                foreach (string file in files)
                {
                    // Only the name part is compared and stored, so two directories that hold a
                    // file with the same name yield a single entry.
                    string fileName = System.IO.Path.GetFileName(file);
                    if (!items.Contains(fileName, true))
                        items.AddItem(fileName);

                }
            }

            return items;
        }

        private void comboPens_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All entries are strings added by FillPenAssigmentsCombo, so the cast holds for any
            // selected item.
            string item = (string)comboPens.SelectedItem;

            // "None" resets the style table, but only when other entries exist. When it is the
            // only entry, the code falls through to look for a file named "None.ctb".
            if (item.Equals("none", StringComparison.InvariantCultureIgnoreCase) && comboPens.Items.Count > 1)
            {
                mprinter.PrintStyleTable.Initialize();
                return;
            }

            if (mprinter == null || mprinter.Layout == null || mprinter.Document == null)
                return;

            // Table names are stored without the extension, so ".ctb" is added before the document
            // file search.
            if (!item.EndsWith(".ctb"))
                item += ".ctb";

            string filePath = "";
            // When the file is not found, the current style table is left unchanged.
            bool found = mprinter.Document.FindFile(item, out filePath);
            if (found)
                mprinter.PrintStyleTable.Import(filePath);
        }

        void FillPenAssigmentsCombo()
        {
            if (mprinter == null || mprinter.Layout == null || mprinter.Document == null)
                return;

            // Directories are added in this order: support path, drawing folder, startup folder,
            // executable folder. The list order of file names follows this search order.
            string path = mprinter.Document.SupportPath;
            path += ";" + vdGlobals.GetDirectoryName(mprinter.Document.FileName);
            path += ";" + Application.StartupPath;
            path += ";" + System.IO.Path.GetDirectoryName(Application.ExecutablePath);

            StringArray files = GetFilesFromSupportPath(path, "*.ctb");

            // None is always placed at index 0. That index is the fallback selection below and the
            // entry checked first in comboPens_SelectedIndexChanged.
            comboPens.Items.Clear();
            comboPens.Items.Add("None");

            if (files != null && files.Count > 0)
            {
                foreach (string file in files)
                {
                    comboPens.Items.Add(file);
                }
            }

            // Tables whose name starts with "_" are not added to the list.
            if (!mprinter.PrintStyleTable.Name.StartsWith("_"))
            {
                if (!comboPens.Items.Contains(mprinter.PrintStyleTable.Name))
                    comboPens.Items.Add(mprinter.PrintStyleTable.Name);
            }

            // Sizes the drop-down to the widest entry text so long file names are not cut off.
            comboPens.DropDownWidth = DropDownWidth(comboPens);

            // A style sheet name stored in the layout's extended property wins over the current
            // table name. An empty stored name selects "None".
            vdXProperty vbAppAssignment = mprinter.Layout.XProperties.FindName("VD_EX_PRINTER_DWG_STYLE_SHEET");
            if (vbAppAssignment != null)
            {
                // The stored value is cast directly to a string, so the property is expected to
                // hold text.
                string sheetName = (string)vbAppAssignment.PropValue;
                if (sheetName == "")
                {
                    comboPens.SelectedIndex = 0;
                    return;
                }
                else
                {
                    // The empty check runs before trimming. A name made only of spaces therefore
                    // reaches the loop, matches no entry once trimmed, and ends on the None
                    // fallback.
                    sheetName = sheetName.Trim();
                    int index = 0;
                    foreach (string item in comboPens.Items)
                    {
                        if (sheetName.Equals(item, StringComparison.InvariantCultureIgnoreCase))
                        {
                            comboPens.SelectedIndex = index;
                            return;
                        }

                        index++;
                    }
                }
            }
            else
            {
                // Without the layout property, the current table name decides the selection,
                // matched case-insensitively.
                string sheetName = mprinter.PrintStyleTable.Name;
                int index = 0;
                foreach (string item in comboPens.Items)
                {
                    if (sheetName.Equals(item, StringComparison.InvariantCultureIgnoreCase))
                    {
                        comboPens.SelectedIndex = index;
                        return;
                    }

                    index++;
                }
            }

            // Reached when no entry matches by a case-insensitive comparison; falls back to
            // "None".
            comboPens.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the pixel width of the widest entry, measured with the combo's font, or 0 for an
        /// empty list.
        /// </summary>
        int DropDownWidth(ComboBox myCombo)
        {
            int maxWidth = 0;
            int temp = 0;

            foreach (var obj in myCombo.Items)
            {
                temp = TextRenderer.MeasureText(obj.ToString(), myCombo.Font).Width;
                
                if (temp > maxWidth)
                {
                    maxWidth = temp;
                }
            }
            
            return maxWidth;
        }

        void FillSaveToImageCombo()
        {
            // The entries are lower-cased into the printer name by FixPrinterNameFromCombo. For
            // example, HPG becomes "*.hpg" and TXT becomes "*.txt".
            comboSaveToFile.Items.Clear();

            comboSaveToFile.Items.Add("SVG");
            comboSaveToFile.Items.Add("PDF");
            comboSaveToFile.Items.Add("HPG");
            comboSaveToFile.Items.Add("EMF");
            comboSaveToFile.Items.Add("BMP");
            comboSaveToFile.Items.Add("GIF");
            comboSaveToFile.Items.Add("JPG");
            comboSaveToFile.Items.Add("TIF");
            comboSaveToFile.Items.Add("PNG");
            comboSaveToFile.Items.Add("TXT");


            // The combo order must match the Is...Export checks. When no format matches, PDF
            // (index 1) is selected.
            if (mprinter.IsSvgExport)
                comboSaveToFile.SelectedIndex = 0;
            else if (mprinter.IsPdfExport)
                comboSaveToFile.SelectedIndex = 1;
            else if (mprinter.IsHPGLExport)
                comboSaveToFile.SelectedIndex = 2;
            else if (mprinter.IsEmfExport)
                comboSaveToFile.SelectedIndex = 3;
            else if (mprinter.IsBmpExport)
                comboSaveToFile.SelectedIndex = 4;
            else if (mprinter.IsGifExport)
                comboSaveToFile.SelectedIndex = 5;
            else if (mprinter.IsJpgExport)
                comboSaveToFile.SelectedIndex = 6;
            else if (mprinter.IsTifExport)
                comboSaveToFile.SelectedIndex = 7;
            else if (mprinter.IsPngExport)
                comboSaveToFile.SelectedIndex = 8;
            else if (mprinter.IsLinesExport)
                comboSaveToFile.SelectedIndex = 9;
            else
                comboSaveToFile.SelectedIndex = 1;
        }

        void UpdateToFileProps(bool resetPrinter)
        {

            // Rebuilds the title and button texts on each call, then overrides them below. In
            // file-export mode the name shown is the "*.ext" pattern.
            Text = "  (" + GlobalizedDictionary.Dictionary["Printer Name: "] + mprinter.PrinterName + ")";
            butPrint.Text = GlobalizedDictionary.Dictionary["Print"];
            butSelPrinter.Visible = true;


            if (checkSaveToFile.Checked)
            {
                butPrint.Text = GlobalizedDictionary.Dictionary["Save to file"];
                butSelPrinter.Visible = false;
            }
            else if (resetPrinter)
            {
                // Reached only when the box has just been cleared and resetPrinter is true, so
                // leaving file-export mode empties the printer name.
                mprinter.PrinterName = "";
            }

            // Applied last, so OK and Cancel replace both the Print and the Save to file labels.
            if (mOnlyDialogResult)
            {
                butExit.Text = GlobalizedDictionary.Dictionary["Cancel"];
                butPrint.Text = GlobalizedDictionary.Dictionary["OK"];
            }
        }

        #endregion

        /// <summary>
        /// Use this function to display the print dialog.
        /// </summary>
        /// <param name="printer">The printer</param>
        /// <returns></returns>
        public static DialogResult Show(vdPrint printer)
        {
            // Neither overload creates this form; both delegate to the printer's DialogPreview.
            return Show(printer, false);
        }

        /// <summary>
        /// Use this function to display the print dialog.
        /// </summary>
        /// <param name="printer">The printer</param>
        /// <param name="OnlyDialogResult">If true the Print button is transformed to OK, and print properties returned to the user</param>
        /// <returns></returns>
        public static DialogResult Show(vdPrint printer, Boolean OnlyDialogResult)
        {
            vdPrintDlg.vdPrintInitialFlags flags = vdPrintDlg.vdPrintInitialFlags.Default;

            if (OnlyDialogResult)
            {
                // The OnlyDialogResult flag is combined with Default by bitwise OR rather than
                // replacing it.
                flags |= vdPrintDlg.vdPrintInitialFlags.OnlyDialogResult;
            }

            // The result comes from the printer's own preview dialog; false maps to Abort, not
            // Cancel.
            bool result = printer.DialogPreview(flags);

            if (!result)
                return DialogResult.Abort;

            return DialogResult.OK;
        }

        #region butExit Function
        /// <summary>
        /// The designer sets this button as CancelButton, so pressing Escape also runs this handler
        /// and writes the values back.
        /// </summary>
        private void butExit_Click(object sender, System.EventArgs e)
        {
            // Form values are written back to the printer even on Cancel.
            FormToPrinter();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion

        #region radioWindow Functions
        /// <summary>
        /// Only radioExtends has a handler, so it fires when either radio changes: unchecking
        /// Extents means Window was chosen.
        /// </summary>
        private void radioExtends_CheckedChanged(object sender, System.EventArgs e)
        {
            if (radioExtends.Checked)
            {
                Area = PrintArea.Extends;
            }
            else
            {
                Area = PrintArea.Window;
            }

            FormToPrinter();
            PrintPreview();
        }
        #endregion

        #region butPick Functions
        private void butPick_Click(object sender, System.EventArgs e)
        {
            if (mprinter == null)
                return;

            // Picking an area does nothing for split layouts.
            if (mprinter.IsSplitLayout)
                return;

            // In perspective mode the print window is taken from the current display. Otherwise
            // the dialog closes with Ignore so the caller can let the user pick an area.
            if (mprinter.LayoutRender.IsPerspectiveModeOn)
            {
                // GetDisplay supplies the window, and UpdatePicture writes the form back to the
                // printer and refreshes the preview.
                mprinter.PrintWindow = mprinter.GetDisplay();
                UpdatePicture();
                return;
            }

            this.DialogResult = DialogResult.Ignore;
            this.Close();
        }
        #endregion

        #region checkFit Functions
        private void checkFit_CheckedChanged(object sender, System.EventArgs e)
        {
            mScaleToFit = checkFit.Checked;
            // The boxes are disabled while fitting is on; FormToPrinter then fills them with the
            // computed scale.
            textPunits.Enabled = !mScaleToFit;
            textDunits.Enabled = !mScaleToFit;

            FormToPrinter();
            PrintPreview();
        }
        #endregion

        #region radioLand Functions
        /// <summary>
        /// Only radioLand has a handler; checking Portrait unchecks Landscape and lands here too.
        /// </summary>
        private void radioLand_CheckedChanged(object sender, System.EventArgs e)
        {
            if (radioLand.Checked)
            {
                morientation = Orientation.Landscape;
            }
            else
            {
                morientation = Orientation.Portrait;
            }

            FormToPrinter();
            PrintPreview();
        }
        #endregion

        #region radiomm Functions
        /// <summary>
        /// Only radiomm has a handler. Checking inches unchecks mm and runs the else branch.
        /// </summary>
        private void radiomm_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!mFireChangedEvent)
                return;


            // This assignment has no effect, because the early return above means the flag is
            // already true.
            mFireChangedEvent = true;
            if (radiomm.Checked)
            {
                mplot = Plot.mm;
                labScale.Text = GlobalizedDictionary.Dictionary["mm"];
                labelPapers.Text = GlobalizedDictionary.Dictionary["mm"];

                // Converts the margin values already in the boxes rather than reading them again
                // from the printer, so unsaved edits keep their length when the unit changes.
                // Example: 1 inch becomes 25.4 mm.
                textMarTop.Text = DefaultTypeConverter.FormatLength(DefaultTypeConverter.LengthFromString(textMarTop.Text) * 25.4);
                textMarBottom.Text = DefaultTypeConverter.FormatLength(DefaultTypeConverter.LengthFromString(textMarBottom.Text) * 25.4);
                textMarLeft.Text = DefaultTypeConverter.FormatLength(DefaultTypeConverter.LengthFromString(textMarLeft.Text) * 25.4);
                textMarRight.Text = DefaultTypeConverter.FormatLength(DefaultTypeConverter.LengthFromString(textMarRight.Text) * 25.4);
                // In mm mode the drawing-units box shows the printer's denominator unchanged.
                textDunits.Text = DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Denumerator, 6, LZeroSuppression.DSAutomatic);

                // paperSize is in hundredths of an inch. Example: 827 gives 827 * 25.4 / 100,
                // about 210 mm.
                textPaperW.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Width * 25.4 / 100.0);
                textBoxPaperH.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Height * 25.4 / 100.0);

            }
            else
            {
                mplot = Plot.inches;
                labScale.Text = GlobalizedDictionary.Dictionary["inches"];
                labelPapers.Text = GlobalizedDictionary.Dictionary["inches"];

                textMarTop.Text = DefaultTypeConverter.FormatLength(DefaultTypeConverter.LengthFromString(textMarTop.Text) / 25.4);
                textMarBottom.Text = DefaultTypeConverter.FormatLength(DefaultTypeConverter.LengthFromString(textMarBottom.Text) / 25.4);
                textMarLeft.Text = DefaultTypeConverter.FormatLength(DefaultTypeConverter.LengthFromString(textMarLeft.Text) / 25.4);
                textMarRight.Text = DefaultTypeConverter.FormatLength(DefaultTypeConverter.LengthFromString(textMarRight.Text) / 25.4);
                // The drawing-units box shows the denominator times 25.4 in inch mode, to match
                // PrinterToForm and FormToPrinter.
                textDunits.Text = DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Denumerator * 25.4, 6, LZeroSuppression.DSAutomatic);

                // Example: a width of 1169 hundredths shows as 11.69 inches.
                textPaperW.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Width / 100.0);
                textBoxPaperH.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Height / 100.0);
            }
            // The converted texts are written to the printer at once, so the stored values stay in
            // hundredths of an inch whichever unit is displayed.
            FormToPrinter();
            PrintPreview();

        }
        #endregion

        #region checkBnW Functions
        private void checkBnW_CheckedChanged(object sender, System.EventArgs e)
        {
            // The exit flag stops the reentrant CheckedChanged raised when the other box is
            // cleared, so black-and-white and greyscale exclude each other and the printer is
            // updated only once.
            if (exit)
                return;

            if (checkGrayScale.Checked)
            {
                exit = true;
                checkGrayScale.Checked = false;
                exit = false;
            }
            FormToPrinter();
            PrintPreview();
        }


        private void checkGrayScale_CheckedChanged(object sender, EventArgs e)
        {
            if (exit)
                return;

            // Mirrors checkBnW_CheckedChanged: checking greyscale clears black-and-white under the
            // exit guard.
            if (checkBnW.Checked)
            {
                exit = true;
                checkBnW.Checked = false;
                exit = false;
            }
            FormToPrinter();
            PrintPreview();
        }
        #endregion

        #region butPen Functions
        private void butPen_Click(object sender, System.EventArgs e)
        {
            MiviTro.Professional.vdObjects.vdCollectionEditorPrintStyles printStyle = new vdCollectionEditorPrintStyles(mprinter.PrintStyleTable);
            printStyle.ShowDialog(this);
            FormToPrinter();
            PrintPreview();
            // The combo is rebuilt so its list and selection reflect the style table after the
            // editor closes.
            FillPenAssigmentsCombo();
        }

        #endregion

        #region butSelPrinter Functions
        private void butSelPrinter_Click(object sender, EventArgs e)
        {
            if (!checkSaveToFile.Checked)
            {
                // Current form values are written first so they are not lost when the setup dialog
                // changes the printer.
                FormToPrinter();
                mprinter.PrinterSetup(null);
                // Reloads the controls so they show whatever the setup dialog left on the printer,
                // including its paper list.
                PrinterToForm();
                this.Text = "  (" + GlobalizedDictionary.Dictionary["Printer Name:"] + mprinter.PrinterName + ")";
                PrintPreview();
            }
        }
        #endregion

        #region butPrint Functions
        private void butPrint_Click(object sender, System.EventArgs e)
        {
            // Values are written even when the form is only returning a dialog result, so the
            // caller receives the edited printer.
            FormToPrinter();

            if (mOnlyDialogResult)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }

            // Either the printer is already set to file export or the box was just checked, whose
            // switch to a file pattern is applied by the timer tick.
            if (mprinter.IsFileExport || checkSaveToFile.Checked)
            {
                // The save dialog is shown only when the printer has no complete file path;
                // otherwise PrintOut uses the existing one.
                if (!mprinter.FilePathNameExist)
                {
                    SaveFileDialog SaveFileDlg = new SaveFileDialog();
                    string formats = "";
                    formats += "SVG (*.svg)|*.svg|";
                    formats += "PDF (*.pdf)|*.pdf|";
                    // Produces the entry "HP-GL (*.HPG)|*.HPG|", third in the list and matching
                    // FilterIndex 3.
                    formats += string.Format("{0} (*.{1})|*.{1}|", "HP-GL", "HPG");
                    formats += "EMF (*.emf)|*.emf|";
                    formats += "BMP (*.bmp)|*.bmp|";
                    formats += "GIF (*.gif)|*.gif|";
                    formats += "JPG (*.jpg)|*.jpg|";
                    formats += "TIF (*.tif)|*.tif|";
                    formats += "PNG (*.png)|*.png|";
                    formats += "Lines (*.vdcl)|*.vdcl|";
                    formats += "|";
                    SaveFileDlg.Filter = formats;
                    // Filter indexes are 1-based and follow the order of the filter string. The
                    // fallback 2 is PDF, as in FillSaveToImageCombo.
                    if (mprinter.IsSvgExport)
                        SaveFileDlg.FilterIndex = 1;
                    else if (mprinter.IsPdfExport)
                        SaveFileDlg.FilterIndex = 2;
                    else if (mprinter.IsHPGLExport)
                        SaveFileDlg.FilterIndex = 3;
                    else if (mprinter.IsEmfExport)
                        SaveFileDlg.FilterIndex = 4;
                    else if (mprinter.IsBmpExport)
                        SaveFileDlg.FilterIndex = 5;
                    else if (mprinter.IsGifExport)
                        SaveFileDlg.FilterIndex = 6;
                    else if (mprinter.IsJpgExport)
                        SaveFileDlg.FilterIndex = 7;
                    else if (mprinter.IsTifExport)
                        SaveFileDlg.FilterIndex = 8;
                    else if (mprinter.IsPngExport)
                        SaveFileDlg.FilterIndex = 9;
                    else if (mprinter.IsLinesExport)
                        SaveFileDlg.FilterIndex = 10;
                    else
                        SaveFileDlg.FilterIndex = 2;

                    // Proposes the drawing's own name and folder as the default output location.
                    SaveFileDlg.FileName = vdGlobals.GetFileNameWithoutExtension(mprinter.Document.FileName);
                    SaveFileDlg.InitialDirectory = vdGlobals.GetDirectoryName(mprinter.Document.FileName);
                    SaveFileDlg.RestoreDirectory = true;

                    // Cancelling reports an error through the document and leaves the dialog open
                    // without printing.
                    DialogResult result = FenberelDialogs.ShowDialog(SaveFileDlg, mprinter.Document, this);
                    if (result != DialogResult.OK)
                    {
                        mprinter.Document.RaiseGenericError(GlobalizedDictionary.Dictionary["Exporting to file from printer."], GlobalizedDictionary.Dictionary["User Cancelled operation."]);
                        return;
                    }

                    // For file export the chosen path is passed through PrinterName.
                    mprinter.PrinterName = SaveFileDlg.FileName;
                }
            }

            // Prints or exports with the settings written at the start of this handler.
            mprinter.PrintOut();

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion

        #region butUpdate Functions
        /// <summary>
        /// Public entry point that writes the form to the printer and marks the preview for
        /// rendering again; used by the Pick and Update buttons and by resizing.
        /// </summary>
        public void UpdatePicture()
        {
            this.FormToPrinter();
            this.PrintPreview();
        }

        private void butUpdate_Click(object sender, System.EventArgs e)
        {
            UpdatePicture();
        }
        #endregion

        #region checkAsBitmap Functions
        /// <summary>
        /// The value is also written by FormToPrinter below; setting it here keeps the printer
        /// correct even when FormToPrinter returns early.
        /// </summary>
        private void checkAsBitmap_CheckedChanged(object sender, System.EventArgs e)
        {
            mprinter.PrintAsAPIWhenPossible = !checkAsBitmap.Checked;
            FormToPrinter();
            PrintPreview();
        }

        #endregion

        #region radioPreview Functions
        /// <summary>
        /// Only radioPreview has a handler; choosing Full unchecks Partial and lands here with
        /// mPartial false.
        /// </summary>
        private void radioPreview_CheckedChanged(object sender, System.EventArgs e)
        {
            mPartial = radioPreview.Checked;
            FormToPrinter();
            PrintPreview();
        }
        #endregion

        #region butUpsideDown Functions
        private void butUpsideDown_Click(object sender, System.EventArgs e)
        {
            // The printer is changed directly, so the form is reloaded from the printer rather
            // than pushed to it.
            mprinter.UpsideDown();
            PrinterToForm();
            PrintPreview();
        }
        #endregion

        #region button1 Functions
        private void button1_Click(object sender, EventArgs e)
        {
            // The literal 0 means zero in either unit, so no conversion is needed.
            textMarTop.Text = "0";
            textMarBottom.Text = "0";
            textMarLeft.Text = "0";
            textMarRight.Text = "0";
            FormToPrinter();
            // Margins are set to zero and pushed to the printer first, so the drawing is centred
            // on the whole paper.
            mprinter.CenterDrawingToPaper();
            PrinterToForm();
            PrintPreview();
        }
        #endregion

        /// <summary>
        /// Called by FormToPrinter when Custom is not checked and by the paper combo handler. It
        /// selects the named paper and refreshes the size boxes from the printer.
        /// </summary>
        private void UpdateSelectedPaper()
        {
            string str = (string)comboPapers.SelectedItem;
            if ((str != null) && (str != ""))
            {
                // A null or empty selection keeps the printer's current paper.
                mprinter.SelectPaper(str);
            }
            if (mplot == Plot.mm)
            {
                // Example: a paper of 827 by 1169 hundredths shows as about 210.06 by 296.93 in mm
                // mode.
                textPaperW.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Width * 25.4 / 100.0);
                textBoxPaperH.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Height * 25.4 / 100.0);
            }
            else
            {
                textPaperW.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Width / 100.0);
                textBoxPaperH.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Height / 100.0);
            }
        }

        #region comboPapers Functions
        private void comboPapers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!mFireChangedEvent)
                return;


            // The size boxes are filled from the selected paper first. Even if Custom is still
            // checked when UpdatePicture runs, the custom branch of FormToPrinter then reads the
            // same size.
            UpdateSelectedPaper();
            UpdatePicture();
            // Clearing Custom here only disables the size boxes, because
            // checkCustom_CheckedChanged writes nothing to the printer.
            checkCustom.Checked = false;
        }
        #endregion

        #region checkCustom Functions
        /// <summary>
        /// Changes only which controls are editable; the choice takes effect on the next
        /// FormToPrinter.
        /// </summary>
        private void checkCustom_CheckedChanged(object sender, EventArgs e)
        {
            textBoxPaperH.Enabled = checkCustom.Checked;
            textPaperW.Enabled = checkCustom.Checked;
        }
        #endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
            
            PrintPreview();

            // The paint handler is attached here, so no preview is rendered before the form loads.
            picPreview.Paint+=new PaintEventHandler(picPreview_Paint);
		}

        /// <summary>
        /// Renders on demand. PrintPreview only sets mNeedNewImage and invalidates, and this
        /// handler does the costly DrawToBitmap call.
        /// </summary>
        private void picPreview_Paint(object sender, PaintEventArgs e)
        {
            if (mprinter == null)
                return;

            
            if (mNeedNewImage)
            {
                this.Cursor = Cursors.WaitCursor;
                // Rendering happens lazily here and only after PrintPreview has marked the image
                // stale, so repeated repaints reuse the last bitmap. While the form is being
                // resized, a partial preview is forced.
                picPreview.Image = mprinter.DrawToBitmap(e.Graphics.DpiY, picPreview.DisplayRectangle, mPartialForce || mPartial);
                this.Cursor = Cursors.Default;
                // Assigning Image above invalidates the box again. The flag is cleared first, so
                // that repaint just shows the new bitmap.
                mNeedNewImage = false;
            }
        }

        /// <summary>
        /// True between ResizeBegin and ResizeEnd, forcing partial previews while the user drags
        /// the border.
        /// </summary>
        internal bool mPartialForce;
        /// <summary>
        /// Starts true so the first paint after loading renders an image.
        /// </summary>
        bool mNeedNewImage = true;
        /// <summary>
        /// Called after almost every change; it never renders itself, it only marks the image and
        /// invalidates the box.
        /// </summary>
        internal void PrintPreview()
        {
            this.mNeedNewImage = true;
            // The stale flag is set even when the form is hidden, so the first paint after it is
            // shown renders a fresh image.
            if (!Visible || mprinter == null)
                return;

            picPreview.Invalidate();
        }

        /// <summary>
        /// Converts the text from mm to "
        /// </summary>
        /// <param name="text">The text in mm</param>
        /// <returns>The text in "</returns>
        private string mmToInchesSingle(string text)
        {
            // Text that cannot be parsed yields "0.00000".
            string str = text.Clone() as string;
            try
            {
                // Example: "50.8" gives 2. FormToPrinter uses this to read the drawing-units box
                // back in inch mode.
                double data = DefaultTypeConverter.LengthFromString(str) / 25.4;
                str = DefaultTypeConverter.FormatLength(data);
            }
            catch
            {
                str = "0.00000";
            }
            return str;
        }

        /// <summary>
        /// Covnert the text from inches to mm
        /// </summary>
        /// <param name="text">The text in Inches</param>
        /// <returns>The text in milimeters</returns>
        private string InchesTommSingle(string text)
        {
            string str = text.Clone() as string;
            try
            {
                // Example: "2" gives 50.8. This is used to show the denominator in inch mode.
                double data = DefaultTypeConverter.LengthFromString(str) * 25.4;
                str = DefaultTypeConverter.FormatLength(data);
            }
            catch
            {
                str = "0.00000";
            }
            return str;
        }

        /// <summary>
        /// Aresong all props from form to printer object
        /// </summary>
        internal void FormToPrinter()
        {
            // Returns early when no printer is attached or while PrinterToForm is running.
            // Otherwise it writes orientation, paper, margins, colour options, area, scale and
            // copies in that order.
            if (mprinter == null)
                return;

            // Returns while PrinterToForm is filling controls, so the CheckedChanged events it
            // raises do not write partly loaded values back into the printer.
            if (IsPrinterToForm)
                return;

            // Land Portrait.
            if (morientation == Orientation.Landscape)
            {
                // Orientation is written before the paper and margins are applied.
                mprinter.LandScape = true;
            }
            else
            {
                mprinter.LandScape = false;
            }

            // Paper.
            bool flag = false;
            if (checkCustom.Checked)
            {
                int xsize = 0;
                int ysize = 0;
                try
                {
                    // Paper sizes and margins are kept in hundredths of an inch. The factor is
                    // 100/25.4 for millimetres and 100 for inches. Example: 210 mm gives 210 *
                    // 3.937 + 0.5, about 827.
                    double scl = 100 / 25.4;
                    if (mplot == Plot.inches)
                        scl = 100;

                    // Example in inch mode: "8.5" gives 850 + 0.5, truncated to 850 hundredths.
                    xsize = (int)(DefaultTypeConverter.LengthFromString(textPaperW.Text) * scl + 0.5);
                }
                catch
                {
                    // If the width cannot be parsed it falls back to 210 hundredths of an inch,
                    // not 210 mm, because the value is stored without conversion.
                    xsize = 210;
                }

                try
                {
                    double scl = 100 / 25.4;
                    if (mplot == Plot.inches)
                        scl = 100;

                    ysize = (int)(DefaultTypeConverter.LengthFromString(textBoxPaperH.Text) * scl + 0.5);
                }
                catch
                {
                    ysize = 297;
                }

                // The custom size is stored with its origin at 0,0, in hundredths of an inch.
                mprinter.paperSize = new Rectangle(0, 0, xsize, ysize);
                flag = true;
            }
            // When Custom is not checked, the paper size comes from the combo selection through
            // UpdateSelectedPaper.
            if (!flag)
            {
                // Without Custom, the paper follows the combo selection and the size boxes are
                // refreshed from it.
                UpdateSelectedPaper();
            }

            this.Update();

            // Margins.
            MARGINS margins = new MARGINS();
            try
            {
                double scl = 100 / 25.4;
                if (mplot == Plot.inches)
                    scl = 100;

                // Margins add 0.49 instead of 0.5 before truncation, so a value that lands exactly
                // on a half unit rounds down. Example: 0.5 hundredths stays 0, while 0.51 becomes
                // 1.
                margins.Left = (int)(DefaultTypeConverter.LengthFromString(textMarLeft.Text) * scl + 0.49);
            }
            catch
            {
                margins.Left = 0;
            }

            try
            {

                double scl = 100 / 25.4;
                if (mplot == Plot.inches)
                    scl = 100;

                // Example in mm mode: 10 mm gives 39.37 + 0.49, truncated to 39 hundredths of an
                // inch.
                margins.Right = (int)(DefaultTypeConverter.LengthFromString(textMarRight.Text) * scl + 0.49);
            }
            catch
            {
                margins.Right = 0;
            }
            try
            {
                double scl = 100 / 25.4;
                if (mplot == Plot.inches)
                    scl = 100;

                margins.Top = (int)(DefaultTypeConverter.LengthFromString(textMarTop.Text) * scl + 0.49);
            }
            catch
            {
                margins.Top = 0;
            }

            try
            {
                double scl = 100 / 25.4;
                if (mplot == Plot.inches)
                    scl = 100;

                margins.Bottom = (int)(DefaultTypeConverter.LengthFromString(textMarBottom.Text) * scl + 0.49);
            }
            catch
            {
                margins.Bottom = 0;
            }

            mprinter.margins = margins;

            // Options
            if (checkBnW.Checked)
                mprinter.OutInBlackWhite = true;
            else
                mprinter.OutInBlackWhite = false;

            // Checked As bitmap disables printing through the API where possible.
            mprinter.PrintAsAPIWhenPossible = !checkAsBitmap.Checked;
            // Grey scale is only ever set here, never cleared, when the box is unchecked.
            if (checkGrayScale.Checked)
            {
                mprinter.ColorPalette = vdRender.ColorDisplay.GrayScale;
            }
            // The gradient option is written only when PrinterToForm enabled it, which happens
            // when the layout has a non-empty gradient background colour.
            if (chkIgnoreGradientBG.Enabled)
            {
                mprinter.IgnoreGradientBG = chkIgnoreGradientBG.Checked;
            }

            // Printing Area.
            if (mArea == PrintArea.Extends)
                mprinter.PrintExtents();

            // Runs after PrintExtents and before the scale step, so scale-to-fit uses the updated
            // window and paper.
            mprinter.UpdatePrinterFromProperties();

            // Scale.
            if (mScaleToFit)
            {
                // In scale-to-fit mode the computed scale is written back to the text boxes, so
                // the disabled boxes show the values that will be used.
                mprinter.PrintScaleToFit();
                textPunits.Text = DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Numerator, 6, LZeroSuppression.DSAutomatic);
                if (mplot == Plot.mm)
                    textDunits.Text = DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Denumerator, 6, LZeroSuppression.DSAutomatic);
                else
                    textDunits.Text = this.InchesTommSingle(DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Denumerator, 6, LZeroSuppression.DSAutomatic));
            }
            else
            {
                // Text that cannot be parsed leaves the previous scale value unchanged.
                try
                {
                    // Parsed with the same length parser as the margins; the numerator is not
                    // converted between units.
                    mprinter.PrintScale.Numerator = DefaultTypeConverter.LengthFromString(textPunits.Text);
                }
                catch
                {
                }
                try
                {
                    // In mm mode the box holds the denominator directly; in inch mode it is
                    // divided by 25.4 on the way back.
                    if (mplot == Plot.mm)
                        mprinter.PrintScale.Denumerator = DefaultTypeConverter.LengthFromString(textDunits.Text);
                    else
                        mprinter.PrintScale.Denumerator = DefaultTypeConverter.LengthFromString(this.mmToInchesSingle(textDunits.Text));
                }
                catch
                {
                }
            }

            short copies = 1;
            // Copies are read from the spin box text rather than its Value.
            try
            {
                // Text that is not a valid short falls back to one copy. The spin box minimum is
                // also 1.
                copies = short.Parse(textCopies.Text);
            }
            catch
            {
                copies = 1;
            }

            // Written last, after the scale has been settled.
            mprinter.Copies = copies;
        }

        /// <summary>
        /// Aresong the printer's props to the user dialog
        /// </summary>
        private void PrinterToForm()
        {
            // Reads the printer into every control. Because FormToPrinter returns early during
            // this method, the handlers fired here only update fields and the preview flag.
            if (mprinter == null)
                return;

            // When the printer cannot resolve its properties (null result) the printer is switched
            // to file export, so the paper list below falls back to the standard paper sizes.
            if (!mprinter.IsFileExport)
            {
                // This call applies the printer's properties; a null result is taken to mean that
                // the printer cannot be used.
                if (mprinter.UpdatePrinterFromProperties() == null)
                {
                    mprinter.MakeAsFileExport();
                }
            }

            // While this is true FormToPrinter returns at once, so the CheckedChanged handlers
            // fired by the assignments below do not push half-filled form values back into the
            // printer. It must be cleared at the end or the form stops updating the printer.
            IsPrinterToForm = true;

            // Suppresses the unit and paper change handlers while controls are filled from the
            // printer; radiomm_CheckedChanged and comboPapers_SelectedIndexChanged return early
            // while this is false, so setting radiomm.Checked or comboPapers.SelectedIndex here
            // does not convert the margin texts a second time or reselect the paper.
            mFireChangedEvent = false;

            // Ignore Gradient BG
            chkIgnoreGradientBG.Enabled = false;
            // Reset first, so a layout without a gradient leaves the box disabled and unchecked.
            chkIgnoreGradientBG.Checked = false;

            // The layout is dereferenced without a check, so a printer with no layout cannot be
            // loaded.
            if (!vdRender.IsColorEmpty(mprinter.Layout.BkGradientColor))
            {
                chkIgnoreGradientBG.Enabled = true;
                chkIgnoreGradientBG.Checked = mprinter.IgnoreGradientBG;
            }

           
            // Paper Size.
            StringArray strs = new StringArray();
            // File export, or the box being checked, lists the standard paper sizes instead of the
            // driver's papers.
            if (mprinter.IsFileExport || this.checkSaveToFile.Checked)
            {
                foreach (System.Drawing.Printing.PaperSize pSize in vdPrint.GetStandardPaperSizes())
                { 
                    strs.AddItem(pSize.PaperName); 
                }
            }
            else
            {
                 strs = mprinter.GetPapers();
            }

            // An empty list leaves the combo's previous entries in place.
            if (strs.Count > 0)
            {
                comboPapers.Items.Clear();
                // When the printer's paper is not in the list, selIndex stays 0. The next
                // FormToPrinter then selects that first paper on the printer, unless Custom is
                // checked.
                string mpaper = mprinter.GetPaper();
                int selIndex = 0;
                int i = 0;
                foreach (string str2 in strs)
                {
                    comboPapers.Items.Add(str2);
                    if (mpaper == str2)
                    {
                        selIndex = i;
                    }
                    i++;
                }

                // A paper named "CustomFenberel" is shown through the Custom check box and the width
                // and height boxes rather than a combo entry, so the combo selection is left
                // unchanged.
                if (mpaper == "CustomFenberel")
                {
                    checkCustom.Checked = true;
                }
                else
                {
                    // The guard only resets an index greater than the item count; selIndex always
                    // comes from the loop, so it is below the count.
                    if (selIndex > comboPapers.Items.Count)
                        selIndex = 0;


                    comboPapers.SelectedIndex = selIndex;
                }
            }

            // Plot Margins.
            if (mplot == Plot.mm)
            {
                labScale.Text = GlobalizedDictionary.Dictionary["mm"];
                labelPapers.Text = GlobalizedDictionary.Dictionary["mm"];
                // Example: a margin of 100 hundredths shows as 25.4 mm.
                textMarTop.Text = DefaultTypeConverter.FormatLength(mprinter.margins.Top * 25.4 / 100.0);
                textMarBottom.Text = DefaultTypeConverter.FormatLength(mprinter.margins.Bottom * 25.4 / 100.0);
                textMarLeft.Text = DefaultTypeConverter.FormatLength(mprinter.margins.Left * 25.4 / 100.0);
                textMarRight.Text = DefaultTypeConverter.FormatLength(mprinter.margins.Right * 25.4 / 100.0);
                textPunits.Text = DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Numerator, 6, LZeroSuppression.DSAutomatic);
                textDunits.Text = DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Denumerator, 6, LZeroSuppression.DSAutomatic);
                textPaperW.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Width * 25.4 / 100.0);
                textBoxPaperH.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Height * 25.4 / 100.0);
                // The unit radio is set after the texts. Its handler returns early here, so the
                // converted texts are not converted again.
                radiomm.Checked = true;
            }
            else
            {
                labScale.Text = GlobalizedDictionary.Dictionary["inches"];
                labelPapers.Text = GlobalizedDictionary.Dictionary["inches"];

                textMarTop.Text = DefaultTypeConverter.FormatLength(mprinter.margins.Top / 100.0);
                textMarBottom.Text = DefaultTypeConverter.FormatLength(mprinter.margins.Bottom / 100.0);
                textMarLeft.Text = DefaultTypeConverter.FormatLength(mprinter.margins.Left / 100.0);
                textMarRight.Text = DefaultTypeConverter.FormatLength(mprinter.margins.Right / 100.0);
                textPunits.Text = DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Numerator, 6, LZeroSuppression.DSAutomatic);
                // The drawing-units box shows the denominator multiplied by 25.4 in inch mode;
                // FormToPrinter divides by 25.4 when reading it back. Example: a denominator of 2
                // is shown as 50.8.
                textDunits.Text = this.InchesTommSingle(DefaultTypeConverter.FormatDecimalPrecision(mprinter.PrintScale.Denumerator, 6, LZeroSuppression.DSAutomatic));
                textPaperW.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Width / 100.0);
                textBoxPaperH.Text = DefaultTypeConverter.FormatLength(mprinter.paperSize.Height / 100.0);
                // Checking inches unchecks mm, which fires radiomm_CheckedChanged; it returns
                // because mFireChangedEvent is still false.
                radioinches.Checked = true;
            }

            // Turned back on before the option and orientation controls are set, so those handlers
            // run, but FormToPrinter still returns at once because IsPrinterToForm is still true.
            mFireChangedEvent = true;

            // Options.
            checkBnW.Checked = mprinter.OutInBlackWhite;
            // If the printer has both flags, checking greyscale here clears black-and-white on the
            // form. The printer keeps OutInBlackWhite until the next FormToPrinter writes false.
            checkGrayScale.Checked = (mprinter.ColorPalette == vdRender.ColorDisplay.GrayScale);
            checkAsBitmap.Checked = !mprinter.PrintAsAPIWhenPossible;

            // Land Portrait.
            if (mprinter.LandScape)
            {
                radioLand.Checked = true;
                // Also set directly, because the radio handler does not fire when radioLand is
                // already in the requested state.
                morientation = Orientation.Landscape;
            }
            else
            {
                radioLand.Checked = false;
                morientation = Orientation.Portrait;
            }

            // Print Area.
            if (mArea == PrintArea.Extends)
                radioExtends.Checked = true;
            else
                radioWindow.Checked = true;

            // Partial and full preview are form fields, not printer properties, so they are
            // restored from mPartial.
            if (mPartial)
                radioPreview.Checked = true;
            else
                radioPreview1.Checked = true;

            // Changing checkFit runs checkFit_CheckedChanged, which sets the enabled state of the
            // scale boxes.
            if (mScaleToFit)
                checkFit.Checked = true;
            else
                checkFit.Checked = false;

            textCopies.Text = mprinter.Copies.ToString();

            IsPrinterToForm = false;
        }

        private void frmPrintManager_Shown(object sender, EventArgs e)
        {
            // Visible is true by now, so this call also invalidates the box, which a call made
            // while hidden does not do.
            PrintPreview();
        }

        private void textPaperW_TextChanged(object sender, EventArgs e)
        {
            // A zero maximum width means FormMaximumPaperSize was never set, so no limit applies.
            if (mFormMaximumPaperSize.Width == 0)
                return;

            try
            {
                double high = 100 / 25.4;
                if (mplot == Plot.inches)
                    high = 100;

                // The entered width is converted to hundredths of an inch and compared with the
                // maximum. A larger value is replaced by the maximum in the current unit. Example:
                // a 1000 maximum in mm mode shows "254".
                int val = (int)(DefaultTypeConverter.LengthFromString(textPaperW.Text) * high + 0.5);
                if (mplot == Plot.inches)
                {
                    // Setting the text inside this handler raises it again. Example: with a 1000
                    // maximum in mm mode, "254" converts back to 1000, which is not above the
                    // limit, so the second pass stops.
                    if (val > mFormMaximumPaperSize.Width)
                        textPaperW.Text = (mFormMaximumPaperSize.Width / 100.0).ToString();
                }
                else
                {
                    // The limit is shown with ToString rather than FormatLength, so its digits can
                    // differ from other length boxes.
                    if (val > mFormMaximumPaperSize.Width)
                        textPaperW.Text = (mFormMaximumPaperSize.Width * 25.4 / 100.0).ToString();
                }
            }
            catch
            {
            }
        }

        private void textBoxPaperH_TextChanged(object sender, EventArgs e)
        {
            if (mFormMaximumPaperSize.Height == 0)
                return;

            try
            {
                double high = 100 / 25.4;
                if (mplot == Plot.inches)
                    high = 100;

                int val = (int)(DefaultTypeConverter.LengthFromString(textBoxPaperH.Text) * high + 0.5);
                if (mplot == Plot.inches)
                {
                    // Example: with a 1400 maximum in inch mode, entering 15 gives 1500, which is
                    // replaced by "14".
                    if (val > mFormMaximumPaperSize.Height)
                        textBoxPaperH.Text = (mFormMaximumPaperSize.Height / 100.0).ToString();
                }
                else
                {
                    if (val > mFormMaximumPaperSize.Height)
                        textBoxPaperH.Text = (mFormMaximumPaperSize.Height * 25.4 / 100.0).ToString();
                }
            }
            catch
            {
            }
        }

        private void chkIgnoreGradientBG_CheckedChanged(object sender, EventArgs e)
        {
            // Set directly as well, because FormToPrinter only writes this option while the box is
            // enabled.
            mprinter.IgnoreGradientBG = chkIgnoreGradientBG.Checked;

            FormToPrinter();
            PrintPreview();
        }

        /// <summary>
        /// Runs the form reload that checkSaveToFile_CheckedChanged defers. It lets the user's
        /// click finish before the paper list and controls are rebuilt.
        /// </summary>
        void MTimer_Tick(object sender, EventArgs e)
        {
            // The timer fires once: it is disabled at the end of the tick, and ticks after
            // disabling are ignored.
            if (!mTimer.Enabled)
                return;

            Cursor = Cursors.WaitCursor;
            // Because the save box state has changed, this reload lists the standard paper sizes
            // for file export or the driver's papers for printing.
            PrinterToForm();
            PrintPreview();
            comboSaveToFile.Enabled = checkSaveToFile.Checked;
            // Runs after PrinterToForm, so the format chosen in the combo replaces the "*.pdf"
            // seed set when switching to file export.
            FixPrinterNameFromCombo();
            // Disabled last, so the guard at the top ignores any tick that arrives while this one
            // is still running.
            mTimer.Enabled = false;
            Cursor = Cursors.Default;
        }

        private void checkSaveToFile_CheckedChanged(object sender, EventArgs e)
        {
            

            // Returns when the combo state already matches the check box. This happens when
            // LoadDialog sets the check box before this handler is attached, and it prevents a
            // repeated toggle from resetting the printer.
            if (comboSaveToFile.Enabled == checkSaveToFile.Checked)
                return;

            // Switching to file export seeds the printer name with a PDF file pattern. Any other
            // format is applied later from the combo by FixPrinterNameFromCombo.
            if (!mprinter.IsFileExport)
                mprinter.PrinterName = "*.pdf";

            // Passing true clears the printer name when the box has just been unchecked, leaving
            // file-export mode.
            UpdateToFileProps(true);

            // Updated before the timer starts, so a second toggle compares against the new state.
            comboSaveToFile.Enabled = checkSaveToFile.Checked;


            // The reload of the form from the printer is deferred to the 50 ms timer tick instead
            // of running inside this CheckedChanged event.
            mTimer.Enabled = true;
        }

        private void FixPrinterNameFromCombo()
        {
            if (mprinter.IsFileExport && comboSaveToFile.SelectedItem != null)
            {
                // The display text of the entry is used, so the extension follows the combo's item
                // order in FillSaveToImageCombo.
                string ext = comboSaveToFile.SelectedItem.ToString().ToLower();
                // Export format is encoded as a "*.ext" printer name, in lower case, for example
                // "*.png".
                mprinter.PrinterName = "*." + ext;
            }
        }

        private void comboSaveToFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each change of format rewrites the printer name at once while in file-export mode;
            // outside that mode the selection has no effect.
            FixPrinterNameFromCombo();
        }

        private void frmPrintManager_Resize(object sender, EventArgs e)
        {
            // Fires on every size step, writing the form to the printer and marking the preview
            // stale. Before InitializeExtra, both calls return early apart from setting the stale
            // flag.
            UpdatePicture();
        }

        private void frmPrintManager_ResizeBegin(object sender, EventArgs e)
        {
            // While this is set, each repaint during the drag renders a partial preview.
            mPartialForce = true;
        }

        private void frmPrintManager_ResizeEnd(object sender, EventArgs e)
        {
            // Cleared before PrintPreview, so the final render after resizing uses the user's own
            // partial or full choice.
            mPartialForce = false;
            PrintPreview();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only managed components held by the container, such as the tooltip, are disposed
            // here.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPrintManager));
            this.groupPrintArea = new System.Windows.Forms.GroupBox();
            this.butPick = new System.Windows.Forms.Button();
            this.radioWindow = new System.Windows.Forms.RadioButton();
            this.radioExtends = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkIgnoreGradientBG = new System.Windows.Forms.CheckBox();
            this.checkGrayScale = new System.Windows.Forms.CheckBox();
            this.checkAsBitmap = new System.Windows.Forms.CheckBox();
            this.checkBnW = new System.Windows.Forms.CheckBox();
            this.butPen = new System.Windows.Forms.Button();
            this.groupScale = new System.Windows.Forms.GroupBox();
            this.labScale = new System.Windows.Forms.Label();
            this.textDunits = new System.Windows.Forms.TextBox();
            this.textPunits = new System.Windows.Forms.TextBox();
            this.checkFit = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.radioLand = new System.Windows.Forms.RadioButton();
            this.radioPortrait = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.butUpsideDown = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.textMarRight = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.textMarBottom = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.textMarLeft = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textMarTop = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.radioinches = new System.Windows.Forms.RadioButton();
            this.radiomm = new System.Windows.Forms.RadioButton();
            this.radioPreview = new System.Windows.Forms.RadioButton();
            this.radioPreview1 = new System.Windows.Forms.RadioButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.butUpdate = new System.Windows.Forms.Button();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.labelPapers = new System.Windows.Forms.Label();
            this.labelPaperW = new System.Windows.Forms.Label();
            this.textBoxPaperH = new System.Windows.Forms.TextBox();
            this.textPaperW = new System.Windows.Forms.TextBox();
            this.checkCustom = new System.Windows.Forms.CheckBox();
            this.comboPapers = new System.Windows.Forms.ComboBox();
            this.labelCopies = new System.Windows.Forms.Label();
            this.textCopies = new System.Windows.Forms.NumericUpDown();
            this.butExit = new System.Windows.Forms.Button();
            this.butSelPrinter = new System.Windows.Forms.Button();
            this.butPrint = new System.Windows.Forms.Button();
            this.picPreview = new System.Windows.Forms.PictureBox();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.checkSaveToFile = new System.Windows.Forms.CheckBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.comboSaveToFile = new System.Windows.Forms.ComboBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.comboPens = new System.Windows.Forms.ComboBox();
            this.groupPrintArea.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupScale.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textCopies)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupPrintArea
            // 
            this.groupPrintArea.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupPrintArea.Controls.Add(this.butPick);
            this.groupPrintArea.Controls.Add(this.radioWindow);
            this.groupPrintArea.Controls.Add(this.radioExtends);
            this.groupPrintArea.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupPrintArea.Location = new System.Drawing.Point(613, 791);
            this.groupPrintArea.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupPrintArea.Name = "groupPrintArea";
            this.groupPrintArea.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupPrintArea.Size = new System.Drawing.Size(338, 77);
            this.groupPrintArea.TabIndex = 259;
            this.groupPrintArea.TabStop = false;
            this.groupPrintArea.Text = "Print Area";
            // 
            // butPick
            // 
            this.butPick.AutoSize = true;
            this.butPick.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butPick.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butPick.Location = new System.Drawing.Point(220, 22);
            this.butPick.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butPick.Name = "butPick";
            this.butPick.Size = new System.Drawing.Size(105, 46);
            this.butPick.TabIndex = 280;
            this.butPick.Text = "Pick";
            this.formToolTip.SetToolTip(this.butPick, "Select printable area on screen");
            this.butPick.UseVisualStyleBackColor = true;
            this.butPick.Click += new System.EventHandler(this.butPick_Click);
            // 
            // radioWindow
            // 
            this.radioWindow.AutoSize = true;
            this.radioWindow.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioWindow.Location = new System.Drawing.Point(111, 26);
            this.radioWindow.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioWindow.Name = "radioWindow";
            this.radioWindow.Size = new System.Drawing.Size(90, 24);
            this.radioWindow.TabIndex = 270;
            this.radioWindow.Text = "Window";
            this.formToolTip.SetToolTip(this.radioWindow, "Use existing window as printable area");
            this.radioWindow.UseVisualStyleBackColor = true;
            // 
            // radioExtends
            // 
            this.radioExtends.AutoSize = true;
            this.radioExtends.Checked = true;
            this.radioExtends.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioExtends.Location = new System.Drawing.Point(9, 26);
            this.radioExtends.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioExtends.Name = "radioExtends";
            this.radioExtends.Size = new System.Drawing.Size(88, 24);
            this.radioExtends.TabIndex = 260;
            this.radioExtends.TabStop = true;
            this.radioExtends.Text = "Extents";
            this.formToolTip.SetToolTip(this.radioExtends, "Set as printable area the extents of the drawing");
            this.radioExtends.UseVisualStyleBackColor = true;
            this.radioExtends.CheckedChanged += new System.EventHandler(this.radioExtends_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.chkIgnoreGradientBG);
            this.groupBox1.Controls.Add(this.checkGrayScale);
            this.groupBox1.Controls.Add(this.checkAsBitmap);
            this.groupBox1.Controls.Add(this.checkBnW);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupBox1.Location = new System.Drawing.Point(613, 634);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox1.Size = new System.Drawing.Size(338, 148);
            this.groupBox1.TabIndex = 209;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Output Options";
            // 
            // chkIgnoreGradientBG
            // 
            this.chkIgnoreGradientBG.AutoSize = true;
            this.chkIgnoreGradientBG.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkIgnoreGradientBG.Location = new System.Drawing.Point(12, 100);
            this.chkIgnoreGradientBG.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chkIgnoreGradientBG.Name = "chkIgnoreGradientBG";
            this.chkIgnoreGradientBG.Size = new System.Drawing.Size(269, 24);
            this.chkIgnoreGradientBG.TabIndex = 230;
            this.chkIgnoreGradientBG.Text = "Ignore gradient background color";
            this.formToolTip.SetToolTip(this.chkIgnoreGradientBG, "Do not print gradient background color");
            this.chkIgnoreGradientBG.UseVisualStyleBackColor = true;
            this.chkIgnoreGradientBG.CheckedChanged += new System.EventHandler(this.chkIgnoreGradientBG_CheckedChanged);
            // 
            // checkGrayScale
            // 
            this.checkGrayScale.AutoSize = true;
            this.checkGrayScale.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkGrayScale.Location = new System.Drawing.Point(12, 65);
            this.checkGrayScale.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.checkGrayScale.Name = "checkGrayScale";
            this.checkGrayScale.Size = new System.Drawing.Size(106, 24);
            this.checkGrayScale.TabIndex = 220;
            this.checkGrayScale.Text = "Greyscale";
            this.formToolTip.SetToolTip(this.checkGrayScale, "Print as greyscale");
            this.checkGrayScale.UseVisualStyleBackColor = true;
            this.checkGrayScale.CheckedChanged += new System.EventHandler(this.checkGrayScale_CheckedChanged);
            // 
            // checkAsBitmap
            // 
            this.checkAsBitmap.AutoSize = true;
            this.checkAsBitmap.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkAsBitmap.Location = new System.Drawing.Point(178, 29);
            this.checkAsBitmap.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.checkAsBitmap.Name = "checkAsBitmap";
            this.checkAsBitmap.Size = new System.Drawing.Size(106, 24);
            this.checkAsBitmap.TabIndex = 250;
            this.checkAsBitmap.Text = "As bitmap";
            this.formToolTip.SetToolTip(this.checkAsBitmap, "Print all elements on screen as bitmap e.g. text");
            this.checkAsBitmap.UseVisualStyleBackColor = true;
            this.checkAsBitmap.CheckedChanged += new System.EventHandler(this.checkAsBitmap_CheckedChanged);
            // 
            // checkBnW
            // 
            this.checkBnW.AutoSize = true;
            this.checkBnW.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkBnW.Location = new System.Drawing.Point(12, 29);
            this.checkBnW.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.checkBnW.Name = "checkBnW";
            this.checkBnW.Size = new System.Drawing.Size(150, 24);
            this.checkBnW.TabIndex = 210;
            this.checkBnW.Text = "Black and White";
            this.formToolTip.SetToolTip(this.checkBnW, "Print as black and white");
            this.checkBnW.UseVisualStyleBackColor = true;
            this.checkBnW.CheckedChanged += new System.EventHandler(this.checkBnW_CheckedChanged);
            // 
            // butPen
            // 
            this.butPen.AutoSize = true;
            this.butPen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butPen.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butPen.Location = new System.Drawing.Point(243, 22);
            this.butPen.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butPen.Name = "butPen";
            this.butPen.Size = new System.Drawing.Size(86, 46);
            this.butPen.TabIndex = 240;
            this.butPen.Text = "Pens";
            this.butPen.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butPen, "Open the Pen Assignment dialog");
            this.butPen.UseVisualStyleBackColor = true;
            this.butPen.Click += new System.EventHandler(this.butPen_Click);
            // 
            // groupScale
            // 
            this.groupScale.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupScale.Controls.Add(this.labScale);
            this.groupScale.Controls.Add(this.textDunits);
            this.groupScale.Controls.Add(this.textPunits);
            this.groupScale.Controls.Add(this.checkFit);
            this.groupScale.Controls.Add(this.label2);
            this.groupScale.Controls.Add(this.label1);
            this.groupScale.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupScale.Location = new System.Drawing.Point(613, 480);
            this.groupScale.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupScale.Name = "groupScale";
            this.groupScale.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupScale.Size = new System.Drawing.Size(338, 145);
            this.groupScale.TabIndex = 179;
            this.groupScale.TabStop = false;
            this.groupScale.Text = "Scale";
            // 
            // labScale
            // 
            this.labScale.AutoSize = true;
            this.labScale.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labScale.Location = new System.Drawing.Point(291, 34);
            this.labScale.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labScale.Name = "labScale";
            this.labScale.Size = new System.Drawing.Size(35, 20);
            this.labScale.TabIndex = 5;
            this.labScale.Text = "mm";
            // 
            // textDunits
            // 
            this.textDunits.Enabled = false;
            this.textDunits.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textDunits.Location = new System.Drawing.Point(128, 69);
            this.textDunits.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textDunits.Name = "textDunits";
            this.textDunits.Size = new System.Drawing.Size(152, 26);
            this.textDunits.TabIndex = 190;
            this.formToolTip.SetToolTip(this.textDunits, "Amount of drawing units to set printer units");
            // 
            // textPunits
            // 
            this.textPunits.Enabled = false;
            this.textPunits.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textPunits.Location = new System.Drawing.Point(128, 29);
            this.textPunits.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textPunits.Name = "textPunits";
            this.textPunits.Size = new System.Drawing.Size(152, 26);
            this.textPunits.TabIndex = 180;
            this.textPunits.Text = "1";
            this.formToolTip.SetToolTip(this.textPunits, "Amount of printer units to set drawing units");
            // 
            // checkFit
            // 
            this.checkFit.AutoSize = true;
            this.checkFit.Checked = true;
            this.checkFit.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkFit.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkFit.Location = new System.Drawing.Point(110, 109);
            this.checkFit.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.checkFit.Name = "checkFit";
            this.checkFit.Size = new System.Drawing.Size(115, 24);
            this.checkFit.TabIndex = 200;
            this.checkFit.Text = "Scale to Fit";
            this.formToolTip.SetToolTip(this.checkFit, "Set printer and drawing units automatically for the printable area to fit in pape" +
        "r");
            this.checkFit.UseVisualStyleBackColor = true;
            this.checkFit.CheckedChanged += new System.EventHandler(this.checkFit_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(10, 74);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(112, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "Drawing Units:";
            this.formToolTip.SetToolTip(this.label2, "Amount of drawing units to set printer units");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(10, 34);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Printer Units:";
            this.formToolTip.SetToolTip(this.label1, "Amount of printer units to set drawing units");
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.radioLand);
            this.groupBox2.Controls.Add(this.radioPortrait);
            this.groupBox2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupBox2.Location = new System.Drawing.Point(612, 217);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox2.Size = new System.Drawing.Size(339, 69);
            this.groupBox2.TabIndex = 109;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Orientation";
            // 
            // radioLand
            // 
            this.radioLand.AutoSize = true;
            this.radioLand.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioLand.Location = new System.Drawing.Point(159, 29);
            this.radioLand.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioLand.Name = "radioLand";
            this.radioLand.Size = new System.Drawing.Size(113, 24);
            this.radioLand.TabIndex = 120;
            this.radioLand.Text = "Landscape";
            this.radioLand.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.formToolTip.SetToolTip(this.radioLand, "Set paper as Landscape");
            this.radioLand.UseVisualStyleBackColor = true;
            this.radioLand.CheckedChanged += new System.EventHandler(this.radioLand_CheckedChanged);
            // 
            // radioPortrait
            // 
            this.radioPortrait.AutoSize = true;
            this.radioPortrait.Checked = true;
            this.radioPortrait.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioPortrait.Location = new System.Drawing.Point(63, 29);
            this.radioPortrait.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioPortrait.Name = "radioPortrait";
            this.radioPortrait.Size = new System.Drawing.Size(85, 24);
            this.radioPortrait.TabIndex = 110;
            this.radioPortrait.TabStop = true;
            this.radioPortrait.Text = "Portrait";
            this.formToolTip.SetToolTip(this.radioPortrait, "Set paper as Portrait");
            this.radioPortrait.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.butUpsideDown);
            this.groupBox3.Controls.Add(this.button1);
            this.groupBox3.Controls.Add(this.textMarRight);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.textMarBottom);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.textMarLeft);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.textMarTop);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.radioinches);
            this.groupBox3.Controls.Add(this.radiomm);
            this.groupBox3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupBox3.Location = new System.Drawing.Point(612, 18);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox3.Size = new System.Drawing.Size(339, 189);
            this.groupBox3.TabIndex = 29;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Plot Margins";
            // 
            // butUpsideDown
            // 
            this.butUpsideDown.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butUpsideDown.Location = new System.Drawing.Point(14, 143);
            this.butUpsideDown.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butUpsideDown.Name = "butUpsideDown";
            this.butUpsideDown.Size = new System.Drawing.Size(148, 35);
            this.butUpsideDown.TabIndex = 90;
            this.butUpsideDown.Text = "Upside-Down";
            this.formToolTip.SetToolTip(this.butUpsideDown, "Invert drawing vertically");
            this.butUpsideDown.UseVisualStyleBackColor = true;
            this.butUpsideDown.Click += new System.EventHandler(this.butUpsideDown_Click);
            // 
            // button1
            // 
            this.button1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.button1.Location = new System.Drawing.Point(178, 143);
            this.button1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(148, 35);
            this.button1.TabIndex = 100;
            this.button1.Text = "Center To Paper";
            this.formToolTip.SetToolTip(this.button1, "Center printable area to the center of the paper");
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textMarRight
            // 
            this.textMarRight.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textMarRight.Location = new System.Drawing.Point(244, 103);
            this.textMarRight.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textMarRight.Name = "textMarRight";
            this.textMarRight.Size = new System.Drawing.Size(80, 26);
            this.textMarRight.TabIndex = 80;
            this.textMarRight.Text = "0";
            this.formToolTip.SetToolTip(this.textMarRight, "Right margin of the printable area to the paper\'s edge");
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label6.Location = new System.Drawing.Point(178, 109);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(51, 20);
            this.label6.TabIndex = 8;
            this.label6.Text = "Right:";
            this.formToolTip.SetToolTip(this.label6, "Right margin of the printable area to the papers edge");
            // 
            // textMarBottom
            // 
            this.textMarBottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textMarBottom.Location = new System.Drawing.Point(244, 65);
            this.textMarBottom.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textMarBottom.Name = "textMarBottom";
            this.textMarBottom.Size = new System.Drawing.Size(80, 26);
            this.textMarBottom.TabIndex = 60;
            this.textMarBottom.Text = "0";
            this.formToolTip.SetToolTip(this.textMarBottom, "Bottom margin of the printable area to the paper\'s edge");
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label5.Location = new System.Drawing.Point(178, 71);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 20);
            this.label5.TabIndex = 6;
            this.label5.Text = "Bottom:";
            this.formToolTip.SetToolTip(this.label5, "Bottom margin of the printable area to the papers edge");
            // 
            // textMarLeft
            // 
            this.textMarLeft.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textMarLeft.Location = new System.Drawing.Point(80, 103);
            this.textMarLeft.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textMarLeft.Name = "textMarLeft";
            this.textMarLeft.Size = new System.Drawing.Size(80, 26);
            this.textMarLeft.TabIndex = 70;
            this.textMarLeft.Text = "0";
            this.formToolTip.SetToolTip(this.textMarLeft, "Left margin of the printable area to the paper\'s edge");
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(12, 109);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 20);
            this.label4.TabIndex = 4;
            this.label4.Text = "Left:";
            this.formToolTip.SetToolTip(this.label4, "Left margin of the printable area to the papers edge");
            // 
            // textMarTop
            // 
            this.textMarTop.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textMarTop.Location = new System.Drawing.Point(80, 65);
            this.textMarTop.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textMarTop.Name = "textMarTop";
            this.textMarTop.Size = new System.Drawing.Size(80, 26);
            this.textMarTop.TabIndex = 50;
            this.textMarTop.Text = "0";
            this.formToolTip.SetToolTip(this.textMarTop, "Top margin of the printable area to the paper\'s edge");
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(12, 71);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 20);
            this.label3.TabIndex = 2;
            this.label3.Text = "Top:";
            this.formToolTip.SetToolTip(this.label3, "Top margin of the printable area to the papers edge");
            // 
            // radioinches
            // 
            this.radioinches.AutoSize = true;
            this.radioinches.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioinches.Location = new System.Drawing.Point(160, 29);
            this.radioinches.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioinches.Name = "radioinches";
            this.radioinches.Size = new System.Drawing.Size(80, 24);
            this.radioinches.TabIndex = 40;
            this.radioinches.TabStop = true;
            this.radioinches.Text = "inches";
            this.formToolTip.SetToolTip(this.radioinches, "Use inches");
            this.radioinches.UseVisualStyleBackColor = true;
            // 
            // radiomm
            // 
            this.radiomm.AutoSize = true;
            this.radiomm.Checked = true;
            this.radiomm.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radiomm.Location = new System.Drawing.Point(90, 29);
            this.radiomm.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radiomm.Name = "radiomm";
            this.radiomm.Size = new System.Drawing.Size(60, 24);
            this.radiomm.TabIndex = 30;
            this.radiomm.TabStop = true;
            this.radiomm.Text = "mm";
            this.formToolTip.SetToolTip(this.radiomm, "Use milimeters");
            this.radiomm.UseVisualStyleBackColor = true;
            this.radiomm.CheckedChanged += new System.EventHandler(this.radiomm_CheckedChanged);
            // 
            // radioPreview
            // 
            this.radioPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioPreview.AutoSize = true;
            this.radioPreview.Checked = true;
            this.radioPreview.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioPreview.Location = new System.Drawing.Point(14, 25);
            this.radioPreview.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioPreview.Name = "radioPreview";
            this.radioPreview.Size = new System.Drawing.Size(78, 24);
            this.radioPreview.TabIndex = 10;
            this.radioPreview.TabStop = true;
            this.radioPreview.Text = "Partial";
            this.formToolTip.SetToolTip(this.radioPreview, "Only display the area of the paper to be printed with a rectangle");
            this.radioPreview.UseVisualStyleBackColor = true;
            this.radioPreview.CheckedChanged += new System.EventHandler(this.radioPreview_CheckedChanged);
            // 
            // radioPreview1
            // 
            this.radioPreview1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioPreview1.AutoSize = true;
            this.radioPreview1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.radioPreview1.Location = new System.Drawing.Point(118, 25);
            this.radioPreview1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioPreview1.Name = "radioPreview1";
            this.radioPreview1.Size = new System.Drawing.Size(59, 24);
            this.radioPreview1.TabIndex = 20;
            this.radioPreview1.Text = "Full";
            this.formToolTip.SetToolTip(this.radioPreview1, "Show the full preview of the print");
            this.radioPreview1.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox4.Controls.Add(this.radioPreview1);
            this.groupBox4.Controls.Add(this.radioPreview);
            this.groupBox4.Controls.Add(this.butUpdate);
            this.groupBox4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupBox4.Location = new System.Drawing.Point(26, 972);
            this.groupBox4.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox4.Size = new System.Drawing.Size(321, 63);
            this.groupBox4.TabIndex = 9;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Preview Options";
            // 
            // butUpdate
            // 
            this.butUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.butUpdate.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butUpdate.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.butUpdate.Location = new System.Drawing.Point(188, 22);
            this.butUpdate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butUpdate.Name = "butUpdate";
            this.butUpdate.Size = new System.Drawing.Size(105, 35);
            this.butUpdate.TabIndex = 290;
            this.butUpdate.Text = "Update";
            this.butUpdate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butUpdate, "Update the print preview by the print properties");
            this.butUpdate.UseVisualStyleBackColor = true;
            this.butUpdate.Click += new System.EventHandler(this.butUpdate_Click);
            // 
            // groupBox5
            // 
            this.groupBox5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox5.Controls.Add(this.labelPapers);
            this.groupBox5.Controls.Add(this.labelPaperW);
            this.groupBox5.Controls.Add(this.textBoxPaperH);
            this.groupBox5.Controls.Add(this.textPaperW);
            this.groupBox5.Controls.Add(this.checkCustom);
            this.groupBox5.Controls.Add(this.comboPapers);
            this.groupBox5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupBox5.Location = new System.Drawing.Point(612, 335);
            this.groupBox5.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox5.Size = new System.Drawing.Size(339, 135);
            this.groupBox5.TabIndex = 139;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Paper";
            // 
            // labelPapers
            // 
            this.labelPapers.AutoSize = true;
            this.labelPapers.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelPapers.Location = new System.Drawing.Point(292, 78);
            this.labelPapers.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPapers.Name = "labelPapers";
            this.labelPapers.Size = new System.Drawing.Size(35, 20);
            this.labelPapers.TabIndex = 5;
            this.labelPapers.Text = "mm";
            this.formToolTip.SetToolTip(this.labelPapers, "Paper size unit");
            // 
            // labelPaperW
            // 
            this.labelPaperW.AutoSize = true;
            this.labelPaperW.Enabled = false;
            this.labelPaperW.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelPaperW.Location = new System.Drawing.Point(186, 80);
            this.labelPaperW.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelPaperW.Name = "labelPaperW";
            this.labelPaperW.Size = new System.Drawing.Size(25, 20);
            this.labelPaperW.TabIndex = 4;
            this.labelPaperW.Text = "by";
            // 
            // textBoxPaperH
            // 
            this.textBoxPaperH.Enabled = false;
            this.textBoxPaperH.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textBoxPaperH.Location = new System.Drawing.Point(224, 74);
            this.textBoxPaperH.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBoxPaperH.Name = "textBoxPaperH";
            this.textBoxPaperH.Size = new System.Drawing.Size(56, 26);
            this.textBoxPaperH.TabIndex = 170;
            this.formToolTip.SetToolTip(this.textBoxPaperH, "Custom paper size height");
            this.textBoxPaperH.TextChanged += new System.EventHandler(this.textBoxPaperH_TextChanged);
            // 
            // textPaperW
            // 
            this.textPaperW.Enabled = false;
            this.textPaperW.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textPaperW.Location = new System.Drawing.Point(117, 74);
            this.textPaperW.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textPaperW.Name = "textPaperW";
            this.textPaperW.Size = new System.Drawing.Size(56, 26);
            this.textPaperW.TabIndex = 160;
            this.formToolTip.SetToolTip(this.textPaperW, "Custom paper size width");
            this.textPaperW.TextChanged += new System.EventHandler(this.textPaperW_TextChanged);
            // 
            // checkCustom
            // 
            this.checkCustom.AutoSize = true;
            this.checkCustom.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkCustom.Location = new System.Drawing.Point(14, 77);
            this.checkCustom.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.checkCustom.Name = "checkCustom";
            this.checkCustom.Size = new System.Drawing.Size(90, 24);
            this.checkCustom.TabIndex = 150;
            this.checkCustom.Text = "Custom";
            this.formToolTip.SetToolTip(this.checkCustom, "Use custom paper size");
            this.checkCustom.UseVisualStyleBackColor = true;
            this.checkCustom.CheckedChanged += new System.EventHandler(this.checkCustom_CheckedChanged);
            // 
            // comboPapers
            // 
            this.comboPapers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPapers.Location = new System.Drawing.Point(14, 32);
            this.comboPapers.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.comboPapers.Name = "comboPapers";
            this.comboPapers.Size = new System.Drawing.Size(312, 28);
            this.comboPapers.TabIndex = 140;
            this.formToolTip.SetToolTip(this.comboPapers, "Select predifined paper size");
            this.comboPapers.SelectedIndexChanged += new System.EventHandler(this.comboPapers_SelectedIndexChanged);
            // 
            // labelCopies
            // 
            this.labelCopies.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelCopies.AutoSize = true;
            this.labelCopies.Location = new System.Drawing.Point(630, 298);
            this.labelCopies.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelCopies.Name = "labelCopies";
            this.labelCopies.Size = new System.Drawing.Size(148, 20);
            this.labelCopies.TabIndex = 14;
            this.labelCopies.Text = "Number of Copies : ";
            this.formToolTip.SetToolTip(this.labelCopies, "Number of copies to be printed");
            // 
            // textCopies
            // 
            this.textCopies.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textCopies.Location = new System.Drawing.Point(787, 295);
            this.textCopies.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textCopies.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.textCopies.Name = "textCopies";
            this.textCopies.Size = new System.Drawing.Size(62, 26);
            this.textCopies.TabIndex = 130;
            this.formToolTip.SetToolTip(this.textCopies, "Number of copies to be printed");
            this.textCopies.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // butExit
            // 
            this.butExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butExit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butExit.Location = new System.Drawing.Point(834, 991);
            this.butExit.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butExit.Name = "butExit";
            this.butExit.Size = new System.Drawing.Size(105, 38);
            this.butExit.TabIndex = 320;
            this.butExit.Text = "Exit";
            this.butExit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.formToolTip.SetToolTip(this.butExit, "Exit dialog");
            this.butExit.UseVisualStyleBackColor = true;
            this.butExit.Click += new System.EventHandler(this.butExit_Click);
            // 
            // butSelPrinter
            // 
            this.butSelPrinter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butSelPrinter.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butSelPrinter.Location = new System.Drawing.Point(654, 991);
            this.butSelPrinter.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butSelPrinter.Name = "butSelPrinter";
            this.butSelPrinter.Size = new System.Drawing.Size(158, 38);
            this.butSelPrinter.TabIndex = 310;
            this.butSelPrinter.Text = "Select Printer";
            this.butSelPrinter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butSelPrinter, "Select printer to print with");
            this.butSelPrinter.UseVisualStyleBackColor = true;
            this.butSelPrinter.Click += new System.EventHandler(this.butSelPrinter_Click);
            // 
            // butPrint
            // 
            this.butPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butPrint.AutoSize = true;
            this.butPrint.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.butPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butPrint.Location = new System.Drawing.Point(527, 991);
            this.butPrint.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butPrint.MinimumSize = new System.Drawing.Size(105, 38);
            this.butPrint.Name = "butPrint";
            this.butPrint.Size = new System.Drawing.Size(105, 38);
            this.butPrint.TabIndex = 300;
            this.butPrint.Text = "Print";
            this.butPrint.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.formToolTip.SetToolTip(this.butPrint, "Print with selected properties");
            this.butPrint.UseVisualStyleBackColor = true;
            this.butPrint.Click += new System.EventHandler(this.butPrint_Click);
            // 
            // picPreview
            // 
            this.picPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.picPreview.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.picPreview.Location = new System.Drawing.Point(26, 14);
            this.picPreview.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.picPreview.Name = "picPreview";
            this.picPreview.Size = new System.Drawing.Size(565, 938);
            this.picPreview.TabIndex = 0;
            this.picPreview.TabStop = false;
            // 
            // checkSaveToFile
            // 
            this.checkSaveToFile.AutoSize = true;
            this.checkSaveToFile.Location = new System.Drawing.Point(9, 29);
            this.checkSaveToFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.checkSaveToFile.Name = "checkSaveToFile";
            this.checkSaveToFile.Size = new System.Drawing.Size(22, 21);
            this.checkSaveToFile.TabIndex = 321;
            this.checkSaveToFile.UseVisualStyleBackColor = true;
            this.checkSaveToFile.CheckedChanged += new System.EventHandler(this.checkSaveToFile_CheckedChanged);
            // 
            // groupBox6
            // 
            this.groupBox6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox6.Controls.Add(this.comboSaveToFile);
            this.groupBox6.Controls.Add(this.checkSaveToFile);
            this.groupBox6.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupBox6.Location = new System.Drawing.Point(367, 972);
            this.groupBox6.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox6.Size = new System.Drawing.Size(138, 63);
            this.groupBox6.TabIndex = 322;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Save to file";
            // 
            // comboSaveToFile
            // 
            this.comboSaveToFile.FormattingEnabled = true;
            this.comboSaveToFile.Location = new System.Drawing.Point(40, 22);
            this.comboSaveToFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.comboSaveToFile.Name = "comboSaveToFile";
            this.comboSaveToFile.Size = new System.Drawing.Size(86, 28);
            this.comboSaveToFile.TabIndex = 322;
            this.comboSaveToFile.SelectedIndexChanged += new System.EventHandler(this.comboSaveToFile_SelectedIndexChanged);
            // 
            // groupBox7
            // 
            this.groupBox7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox7.Controls.Add(this.comboPens);
            this.groupBox7.Controls.Add(this.butPen);
            this.groupBox7.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupBox7.Location = new System.Drawing.Point(613, 878);
            this.groupBox7.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupBox7.Size = new System.Drawing.Size(338, 72);
            this.groupBox7.TabIndex = 323;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Pen Assigments";
            // 
            // comboPens
            // 
            this.comboPens.FormattingEnabled = true;
            this.comboPens.Location = new System.Drawing.Point(9, 23);
            this.comboPens.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.comboPens.Name = "comboPens";
            this.comboPens.Size = new System.Drawing.Size(226, 28);
            this.comboPens.TabIndex = 241;
            this.comboPens.SelectedIndexChanged += new System.EventHandler(this.comboPens_SelectedIndexChanged);
            // 
            // frmPrintManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butExit;
            this.ClientSize = new System.Drawing.Size(975, 1044);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.textCopies);
            this.Controls.Add(this.labelCopies);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.butSelPrinter);
            this.Controls.Add(this.butPrint);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupScale);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupPrintArea);
            this.Controls.Add(this.butExit);
            this.Controls.Add(this.picPreview);
            this.Controls.Add(this.groupBox4);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(997, 1100);
            this.Name = "frmPrintManager";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Print Manager";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPrintManager_FormClosing);
            this.Shown += new System.EventHandler(this.frmPrintManager_Shown);
            this.ResizeBegin += new System.EventHandler(this.frmPrintManager_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.frmPrintManager_ResizeEnd);
            this.Resize += new System.EventHandler(this.frmPrintManager_Resize);
            this.groupPrintArea.ResumeLayout(false);
            this.groupPrintArea.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupScale.ResumeLayout(false);
            this.groupScale.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textCopies)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
    }
}

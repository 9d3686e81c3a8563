/*
 * Shows a print dialog for a vdDocument's model and layouts. A lower panel picks the active
 * layout, the printing range and a printer, while panel2 hosts a borderless frmPrintManager child
 * (the form is an MDI container) that shows settings and a preview for one layout. Load fills the
 * layout and printer lists, then LoadPrinterDialog swaps the hosted child whenever the selected
 * layout changes, first writing the old child's edits back with FormToPrinter. Printing turns the
 * range text into indexes with CheckRangeString, maps each index to a layout, and then either
 * exports PDF files or sends pages to the chosen printer. mDoc must be set before Load runs; if it
 * is null, Load does nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Utilities;
using MiviTro.Generics;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Professional.Resources;
using RenderFormats;

namespace MiviTro.Professional.Dialogs
{
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Assert, Name = "FullTrust")]
    [System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.Assert, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
    public partial class frmLayoutPrintManager : Form
    {
        /// <summary>
        /// The document whose model and layouts are listed and printed.
        /// </summary>
        vdDocument mDoc;

        /// <summary>
        /// Name of the layout whose frmPrintManager now sits in panel2; LoadPrinterDialog compares
        /// against it so it does not reload the same layout.
        /// </summary>
        string ShownLayout = "";
        /// <summary>
        /// Range text that covers every listed entry, built by LoadLayouts and put into textRange
        /// when "Print All Layouts" is checked.
        /// </summary>
        string RangeAllstring = "";
        /// <summary>
        /// Preset range text; when it is not empty, Load selects the range option and shows this
        /// text in textRange.
        /// </summary>
        string mRange = "";

        /// <summary>
        /// Options read by LoadLayouts, LoadPrinterDialog and printing: print extents, scale to
        /// fit, and the preview option passed to the child's radioPreview1.
        /// </summary>
        internal bool mExtends = true;
        internal bool mScaleToFit = true;
        internal bool mPartial = true;

        /// <summary>
        /// Created on the first call of butSelectPrinter_Click as a copy of mFristLayout's printer,
        /// then reused for later setup calls.
        /// </summary>
        vdPrint mAllPrinter;
        /// <summary>
        /// Set to the model by LoadLayouts.
        /// </summary>
        vdLayout mFristLayout;

        /// <summary>
        /// Name of the printer to print to; empty when no printer is installed, and replaced by
        /// comboPrinters.Text when printing.
        /// </summary>
        string mPrintername = "";

        #region Construction

        public frmLayoutPrintManager()
        {
            // Shrinks the font to 70% when the screen DPI is more than twice 96; for example, 200
            // DPI gives sy = 2.08. The check only runs when ScreenScale is 1, and it comes before
            // InitializeComponent so font-based autoscaling lays out the controls with the smaller
            // font.
            if(vdRenderGlobalProperties.ScreenScale == 1)
            {
                double sy = vdRenderGlobalProperties.ScreenScale * (vdRenderGlobalProperties.ScreenDPI / 96.0);
                if(sy > 2.0)
                    this.Font = new Font(this.Font.FontFamily, this.Font.Size * 0.7f);
            }
            InitializeComponent();
            // MDI container mode lets LoadPrinterDialog make the hosted frmPrintManager a child of
            // this form.
            this.butPrint.Image = ResourcesEx.printer;
            this.butExit.Image = ResourcesEx.cancel;
            this.IsMdiContainer = true;
        }

        #endregion

        #region Events

        #region Private Methods

        /// <summary>
        /// Builds the "n)   Name" entries that comboLayouts_SelectedIndexChanged parses back by
        /// skipping ")" plus three spaces. The numbering counts only visible, non-deleted layouts,
        /// and printing maps index n back to the same layout through GetShownLayout.
        /// </summary>
        private void LoadLayouts()
        {
            // num is the next label number; the Model takes 0 only when it is visible and not
            // deleted, otherwise the first listed layout gets 0.
            int num = 0;

            if (mDoc.Model.VisibleOnForms && !mDoc.Model.Deleted)
            {
                comboLayouts.Items.Add("0)   Model");
                num++;
            }
            // The model's printer gets the extents and scale settings even when the model itself
            // is not listed.
            if (mExtends)
                mDoc.Model.Printer.PrintExtents();
            if (mScaleToFit)
                mDoc.Model.Printer.PrintScaleToFit();

            foreach (vdLayout lvd in mDoc.LayOuts)
            {
                if (lvd.VisibleOnForms && !lvd.Deleted)
                {
                    comboLayouts.Items.Add(num + ")   " + lvd.Name);
                    if (mExtends)
                        lvd.Printer.PrintExtents();
                    if (mScaleToFit)
                        lvd.Printer.PrintScaleToFit();
                    num++;
                }
            }
            // After the loop num is one past the last label, so decrementing gives the highest
            // index. A model plus two layouts leaves num at 3, then 2, giving "0 - 2"; with one
            // entry the range is just "0".
            mFristLayout = mDoc.Model;
            num--;
            if (num == 0)
                RangeAllstring = "0";
            else
                RangeAllstring = "0 - " + num.ToString();

        }

        private void LoadPrinters()
        {
            // Starts from an empty collection so that an exception from InstalledPrinters leaves
            // the list empty instead of failing the dialog.
            System.Drawing.Printing.PrinterSettings.StringCollection printers = new PrinterSettings.StringCollection(new string[0]);
            try
            {
                printers = System.Drawing.Printing.PrinterSettings.InstalledPrinters;
            }
            catch (System.Exception)
            {
            }

            foreach (String lprinter in printers)
                comboPrinters.Items.Add(lprinter);
            // With no printers, a placeholder is added and selected at index 0. In both branches
            // the PDF export entry is added last.
            if (comboPrinters.Items.Count == 0)
            {
                comboPrinters.Items.Add(GlobalizedDictionary.Dictionary["No printers Found"]);
                mPrintername = "";
                comboPrinters.SelectedIndex = 0;

                comboPrinters.Items.Add(GlobalizedDictionary.Dictionary["PDF Export"]);
            }
            else
            {
                // A new PrintDocument carries the system default printer's name, which becomes the
                // selection.
                System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument();
                mPrintername = pd.PrinterSettings.PrinterName;
                comboPrinters.SelectedItem = mPrintername;
                comboPrinters.Items.Add(GlobalizedDictionary.Dictionary["PDF Export"]);
            }
            // A model printer name containing ".pdf" switches the selection to PDF export, which
            // fires comboPrinters_SelectedIndexChanged.
            if (this.mDoc.Model.Printer.PrinterName.Contains(".pdf"))
            {
                comboPrinters.SelectedItem = GlobalizedDictionary.Dictionary["PDF Export"];
            }
        }

        /// <summary>
        /// Returns the hosted child, or null when panel2 holds no control or its first control is
        /// not a frmPrintManager.
        /// </summary>
        private frmPrintManager PrintManagerForm()
        {
            if (panel2 == null || panel2.Controls == null || panel2.Controls.Count == 0)
                return null;
            return panel2.Controls[0] as frmPrintManager;
        }

        /// <summary>
        /// Walks the model and layouts with the same visibility filter and counting as LoadLayouts,
        /// so index n returns the entry labelled n. Any index with no matching entry, including a
        /// negative one, gives null.
        /// </summary>
        private vdLayout GetShownLayout(int index)
        {
            int num = 0;
            if (mDoc.Model.VisibleOnForms && !mDoc.Model.Deleted)
            {
                if (num == index)
                    return mDoc.Model;
                num++;
            }
            foreach (vdLayout lvd in mDoc.LayOuts)
            {
                if (lvd.VisibleOnForms && !lvd.Deleted)
                {
                    if (num == index)
                        return lvd;
                    num++;
                }
            }
            return null;
        }

        private void LoadPrinterDialog(vdLayout layout)
        {
            // Returns early for the layout already shown, so choosing the same entry again keeps
            // the current child and its edits.
            if (ShownLayout == layout.Name)
                return;

            frmPrintManager printForm = PrintManagerForm();

            // FormToPrinter writes the outgoing child's settings back into its layout's printer
            // before the child closes, so switching layouts keeps the user's changes.
            if (printForm != null)
            {
                printForm.FormToPrinter();
                printForm.Close();
            }
            // The new child is bound to the layout's own printer and set up to be embedded: parts
            // hidden for layout printing, no border, MDI child of this form, docked to fill. It
            // also gets this form's extents, scale and preview options.
            frmPrintManager printDlg = FenberelDialogs.getDialogRes(typeof(MiviTro.Professional.Dialogs.frmPrintManager), layout.Document) as frmPrintManager;
            printDlg.InitializeExtra(layout.Printer);
            printDlg.LoadDialog();
            printDlg.HideForLayoutPrinting();
            printDlg.MdiParent = this;
            printDlg.FormBorderStyle = FormBorderStyle.None;
            printDlg.mScaleToFit = this.mScaleToFit;
            if (mExtends)
                printDlg.Area = frmPrintManager.PrintArea.Extends;
            printDlg.radioPreview1.Checked = this.mPartial;
            printDlg.Dock = DockStyle.Fill;
            panel2.Controls.Clear();
            panel2.Controls.Add(printDlg);
            // diff is the window's non-client height plus 25, and the minimum size leaves room for
            // the child, panel1 and the frame. For example, Height 870 with ClientSize.Height 831
            // gives diff 64, so a child 600 high needs a height of at least 600 + 144 + 64 = 808.
            int borderWidth = 25;
            int diff = (int)(Height - ClientSize.Height + borderWidth);

            this.MinimumSize = new Size(Math.Max(Width, printDlg.Size.Width + borderWidth), printDlg.Size.Height + panel1.Height + diff);
            printDlg.Show();
            // Recorded only after the child is shown, so the guard at the top matches the layout
            // now on screen.
            ShownLayout = layout.Name;
        }

        #endregion
        private void butExit_Click(object sender, EventArgs e)
        {
            // Closes the hosted child before closing the form itself.
            Form printForm = PrintManagerForm();
            if (printForm != null)
                printForm.Close();
            this.Close();
        }
        private void frmLayoutPrintManager_Load(object sender, EventArgs e)
        {
            if (this.mDoc == null)
                return;
            // Order matters: LoadLayouts must fill RangeAllstring before radioAll is checked,
            // because radioAll_CheckedChanged copies it into textRange.
            LoadLayouts();
            LoadPrinters();

            // Shows the active layout first. Selecting its combo entry below fires
            // comboLayouts_SelectedIndexChanged, which stops early in LoadPrinterDialog because
            // ShownLayout already matches.
            LoadPrinterDialog(mDoc.ActiveLayOut);

            radioAll.Checked = true;
            string layoutsel = mDoc.ActiveLayOut.Name;
            // Picks the first entry whose text contains the active layout's name.
            foreach (String str in comboLayouts.Items)
            {
                if (str.Contains(layoutsel))
                {
                    comboLayouts.SelectedItem = str;
                    break;
                }
            }

            if (this.mRange != "")
            {
                radioRange.Checked = true;
                textRange.Text = mRange;
            }

            // The "All In One File" box is hidden here; comboPrinters_SelectedIndexChanged shows
            // it only while the PDF export entry is selected.
            this.checkAllInOne.Visible = false;

        }
        /// <summary>
        /// Creates the shared vdPrint from the first layout's printer on the first click, then
        /// opens printer setup on it each time.
        /// </summary>
        private void butSelectPrinter_Click(object sender, EventArgs e)
        {
            if (mAllPrinter != null)
            {
                mAllPrinter.PrinterSetup(null);
                return;
            }

            mAllPrinter = new vdPrint(mFristLayout.Printer);
            mAllPrinter.PrinterSetup(null);
        }

        private void comboLayouts_SelectedIndexChanged(object sender, EventArgs e)
        {
            string layname = comboLayouts.SelectedItem as string;
            // For example, "2)   Sheet A" gives "Sheet A". The name "Model" maps to the model, any
            // other name is looked up in LayOuts, and nothing changes when no layout is found.
            string name = layname.Substring(layname.IndexOf(')') + 4);
            vdLayout lay = null;
            if (name.Equals("Model"))
            {
                lay = mDoc.Model;
            }
            else
            {
                lay = mDoc.LayOuts.FindName(name);
            }
            if (lay == null)
                return;
            this.LoadPrinterDialog(lay);

        }

        private void comboPrinters_SelectedIndexChanged(object sender, EventArgs e)
        {
            string pdfname = GlobalizedDictionary.Dictionary["PDF Export"];
            if (pdfname == (string)comboPrinters.SelectedItem)
                this.checkAllInOne.Visible = true;
            else
                this.checkAllInOne.Visible = false;

        }

        private void butLeft_Click(object sender, EventArgs e)
        {
            // Moves the selection one entry back, stopping at the first; with no selection (-1) it
            // goes to 0. Setting SelectedIndex fires comboLayouts_SelectedIndexChanged, which
            // loads that layout.
            int idx = comboLayouts.SelectedIndex;
            idx--;
            if (idx < 0)
                idx = 0;
            comboLayouts.SelectedIndex = idx;
        }

        private void butRight_Click(object sender, EventArgs e)
        {
            // Moves one entry forward, stopping at the last; with no selection it goes to 0.
            int max = comboLayouts.Items.Count - 1;
            int idx = comboLayouts.SelectedIndex;
            idx++;
            if (idx > max)
                idx = max;
            comboLayouts.SelectedIndex = idx;
        }

        private void radioAll_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both checking and unchecking, so only the checked case acts;
            // the text is reset to cover all entries and locked.
            if (!radioAll.Checked)
                return;
            textRange.Text = RangeAllstring;
            textRange.Enabled = false;
        }

        private void radioRange_CheckedChanged(object sender, EventArgs e)
        {
            if (!radioRange.Checked)
                return;
            // Only enables editing; the text left over from the "all" option becomes the starting
            // range.
            textRange.Enabled = true;

        }




        string GetFilename()
        {
            vdPrint printer = this.mDoc.Model.Printer;
            SaveFileDialog lsaveDialog = new SaveFileDialog();

            string filter = "";

            filter += "PDF (*.pdf)|*.pdf|";

            filter += "|";
            lsaveDialog.Filter = filter;

            lsaveDialog.FilterIndex = 1;
            // Suggests the document's own file name and folder.
            lsaveDialog.FileName = vdGlobals.GetFileNameWithoutExtension(this.mDoc.FileName);
            lsaveDialog.InitialDirectory = vdGlobals.GetDirectoryName(this.mDoc.FileName);

            lsaveDialog.RestoreDirectory = true;
            DialogResult d = FenberelDialogs.ShowDialog(lsaveDialog, this.mDoc, this);
            // A cancelled dialog shows the error message and returns an empty string, which
            // butPrint_Click treats as a stop.
            if (d != DialogResult.OK)
            {
                MessageBox.Show(GlobalizedDictionary.Dictionary["Error Exporting to file."]);
                return "";
            }
            return lsaveDialog.FileName;
        }


        private void butPrint_Click(object sender, EventArgs e)
        {
            // CheckRangeString returns null on a parse error (after showing its message) or when
            // no index results, and then nothing is printed.
            int[] idxs = frmLayoutPrintManager.CheckRangeString(mDoc, textRange.Text, this, true);
            if (idxs == null)
                return;

            mPrintername = comboPrinters.Text;
            string pdfname = GlobalizedDictionary.Dictionary["PDF Export"];
            // The PDF entry is matched by its localized text, the same string LoadPrinters added.
            if (mPrintername == pdfname)
            {
                string fileName = GetFilename();
                if (fileName == "")
                    return;
                // All in one: each selected entry gets a new vdPrint copied from its layout's
                // printer and adjusted, and the array goes to ExportMultiPagePDF to make one file.
                // The PDF/A choice comes from the document's export properties.
                if (checkAllInOne.Checked)
                {
                    int len = idxs.Length;
                    vdPrint[] vdprints = new vdPrint[len];
                    int cc = 0;
                    foreach (int index in idxs)
                    {
                        vdPrint vdprint = new vdPrint();
                        vdLayout renderlay = null;
                        // Index 0 always maps to the model; other indexes go through
                        // GetShownLayout.
                        if (index == 0)
                            renderlay = mDoc.Model;
                        else
                            renderlay = GetShownLayout(index);
                        if (renderlay != null)
                        {
                            vdprint.CopyFrom(renderlay.Printer);
                            vdprint.SetLayout(renderlay);
                            vdprint.PrinterName = fileName + "_" + renderlay.Name + ".pdf";
                            if (mExtends)
                                vdprint.PrintExtents();
                            if (mScaleToFit)
                                vdprint.PrintScaleToFit();
                            vdprints[cc] = vdprint;
                            cc++;
                        }
                    }
                    bool result = PrinterRender.ExportMultiPagePDF(new RenderFormats.PdfRender((mDoc.FileProperties.PDFExportProperties & vdFileProperties.PDFExportPropertiesFlags.ExportAs_PDF_A) != 0, true), mDoc, vdprints, fileName);
                    if(result)
                        MessageBox.Show(fileName + " " + GlobalizedDictionary.Dictionary["created"]);
                }
                else
                {
                    // Separate files: each vdPrint's PrinterName is the chosen path plus "_", the
                    // layout name and ".pdf", so "plan" and "Sheet A" give "plan_Sheet A.pdf", and
                    // PrintOut writes that file.
                    foreach (int index in idxs)
                    {
                        vdPrint vdprint = new vdPrint();
                        vdLayout renderlay = null;
                        if (index == 0)
                            renderlay = mDoc.Model;
                        else
                            renderlay = GetShownLayout(index);
                        if (renderlay != null)
                        {
                            vdprint.CopyFrom(renderlay.Printer);
                            vdprint.SetLayout(renderlay);
                            vdprint.PrinterName = fileName + "_" + renderlay.Name + ".pdf";
                            if (mExtends)
                                vdprint.PrintExtents();
                            if (mScaleToFit)
                                vdprint.PrintScaleToFit();
                            vdprint.PrintOut();
                        }
                    }
                    MessageBox.Show(idxs.Length.ToString() + " " + GlobalizedDictionary.Dictionary["files created"]);
                }
            }
            else
            {
                // Printer path: the hosted child's edits are written back first, so the shown
                // layout prints with them.
                frmPrintManager printForm = PrintManagerForm();
                if (printForm != null)
                {
                    printForm.FormToPrinter();
                }
                // The model's vdPrint is reused for every page, and each pass copies one layout's
                // printer settings over it. OnStartPrint and OnEndPrint on the print controller
                // bracket the PrintOutPage calls.
                vdPrint printer = this.mDoc.Model.Printer;
                printer.SetUnRegisterDocument(this.mDoc);
                PrintDocument pdoc2 = printer.UpdatePrinterFromProperties();
                PrintEventArgs e2 = new PrintEventArgs();
                // The chosen printer name is set on the PrintDocument before printing starts, and
                // again on the vdPrint in each pass after CopyFrom.
                pdoc2.PrinterSettings.PrinterName = this.mPrintername;
                pdoc2.PrintController.OnStartPrint(pdoc2, e2);
                foreach (int index in idxs)
                {
                    vdLayout renderlay = null;
                    if (index == 0)
                        renderlay = mDoc.Model;
                    else
                        renderlay = GetShownLayout(index);
                    if (renderlay != null)
                    {
                        printer.CopyFrom(renderlay.Printer);
                        printer.SetLayout(renderlay);
                        printer.PrinterName = mPrintername;
                        if (mExtends)
                            printer.PrintExtents();
                        if (mScaleToFit)
                            printer.PrintScaleToFit();
                        printer.PrintOutPage();
                    }
                }
                pdoc2.PrintController.OnEndPrint(pdoc2, e2);
            }
        }

        /// <summary>
        /// Parses comma-separated items, each a single index or "a-b", and clamps every number to
        /// 0..LayOuts.Count; with 3 layouts, "0,2-5" gives 0, 2, 3. Duplicates are kept, a reversed
        /// pair like "3-1" adds nothing, and an item with more than two parts is skipped. A
        /// non-number makes int.Parse throw, which gives null and, if showerrmsg is set, a message
        /// box; an empty result is also null.
        /// </summary>
        private static int[] CheckRangeString(vdDocument doc, string txt, object owner = null, bool showerrmsg = false)
        {
            vdArray<int> nums = new vdArray<int>();
            int[] idxs;
            try
            {

                string[] strs = txt.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in strs)
                {
                    string[] strs2 = str.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                    if (strs2.Length == 1)
                    {
                        int num = int.Parse(strs2[0]);
                        num = Math.Min(Math.Max(num, 0), doc.LayOuts.Count);
                        nums.AddItem(num);
                    }
                    else if (strs2.Length == 2)
                    {
                        int num = int.Parse(strs2[0]);
                        int num2 = int.Parse(strs2[1]);
                        num = Math.Min(Math.Max(num, 0), doc.LayOuts.Count);
                        num2 = Math.Min(Math.Max(num2, 0), doc.LayOuts.Count);
                        for (int i = num; i <= num2; i++)
                            nums.AddItem(i);
                    }
                }
            }
            catch (System.Exception ex)
            {
                if (showerrmsg)
                    MessageBox.Show(owner as IWin32Window, ex.Message);
                return null;
            }

            if (nums.Count == 0)
                return null;
            idxs = new int[nums.Count];
            // Copies the first Count items of ArrayItems into a result of exact size.
            System.Array.Copy(nums.ArrayItems, idxs, idxs.Length);
            return idxs;
        }

        #region static Show Method
        /// <summary>
        /// Does not use this form: it turns the options into vdPrintDlg initial flags and parses
        /// the range silently, which gives null when the range is invalid or empty. It returns OK
        /// when vdPrintDlg.Show returns true, otherwise Cancel.
        /// </summary>
        public static DialogResult Show(vdDocument doc, bool extends, bool scaleToFit, bool partialpreview, string range)
        {
            vdPrintDlg.vdPrintInitialFlags initflags = vdPrintDlg.vdPrintInitialFlags.Default;
            if (extends)
                initflags |= vdPrintDlg.vdPrintInitialFlags.EntendsChecked;
            if (scaleToFit)
                initflags |= vdPrintDlg.vdPrintInitialFlags.ScaleToFitChecked;
            if (partialpreview)
                initflags |= vdPrintDlg.vdPrintInitialFlags.PartialViewChecked;
            int[] printrange = CheckRangeString(doc, range, null, false);

            bool exit = vdPrintDlg.Show(initflags, doc, null, printrange, null);

            if (exit)
                return DialogResult.OK;
            else
                return DialogResult.Cancel;
        }
        #endregion

        #endregion

        #region Resize

        /// <summary>
        /// During a drag, mPartialForce tells the child to force a partial preview; ResizeEnd
        /// clears it and redraws the preview once.
        /// </summary>
        private void frmLayoutPrintManager_ResizeBegin(object sender, EventArgs e)
        {
            frmPrintManager printForm = PrintManagerForm();
            if (printForm != null)
                printForm.mPartialForce = true;
        }

        private void frmLayoutPrintManager_ResizeEnd(object sender, EventArgs e)
        {
            frmPrintManager printForm = PrintManagerForm();
            if (printForm != null)
            {
                printForm.mPartialForce = false;
                printForm.PrintPreview();
            }
        }
        #endregion
    }
}

/*
 * Shows a dialog where the user picks which layers, blocks, linetypes, text styles and images are
 * kept when the document is saved as a .vds script. The caller passes in the document with
 * InitializeDocument before the form loads. Load then fills one checked list per tab from the
 * document's collections and its used tables, and it hooks two document events. The
 * OnSaveUnknownFileName handler sends .vds names to ExportFile, which passes every checked item to
 * the document's ExportScript. After a successful save the Export button can also write an html
 * test page and copy a web control script beside the output, and FormClosed unhooks the events.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Professional.Utilities;

namespace vdfCAD
{
    /// <summary>
    /// Modal export options form; every list and button inside the tab pages is built at load time,
    /// not in the designer code.
    /// </summary>
    public class ExportScript : Form
    {
        public ExportScript()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Filled by GetUsedTables in InitializeForm; an item found in one of these collections
        /// starts checked and cannot be unchecked.
        /// </summary>
        private MiviTro.Professional.vdCollections.vdLayers usedlayers = new MiviTro.Professional.vdCollections.vdLayers();
        private MiviTro.Professional.vdCollections.vdBlocks usedblocks = new MiviTro.Professional.vdCollections.vdBlocks();
        private MiviTro.Professional.vdCollections.vdLineTypes usedlinetypes = new MiviTro.Professional.vdCollections.vdLineTypes();
        private MiviTro.Professional.vdCollections.vdTextstyles usedtextstyles = new MiviTro.Professional.vdCollections.vdTextstyles();
        private MiviTro.Professional.vdCollections.vdImages usedimages = new MiviTro.Professional.vdCollections.vdImages();
        /// <summary>
        /// Stays null until InitializeDocument runs; ExportScript_Load returns early in that case
        /// and leaves the tabs empty.
        /// </summary>
        private MiviTro.Professional.vdObjects.vdDocument mDoc = null;
        private string mResourcesPath = "";


        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button butExport;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabLayers;
        private System.Windows.Forms.TabPage tabBlocks;
        private System.Windows.Forms.Label labDescription2;
        private System.Windows.Forms.TabPage tabLinetypes;
        private System.Windows.Forms.TabPage tabImages;
        private System.Windows.Forms.TabPage tabTextStyles;
        private System.Windows.Forms.Button butCancel;
        private System.Windows.Forms.Label labProgress;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.CheckBox checkCreateTestPage;

        /// <summary>
        /// False while InitializeForm fills the lists, so checkedListBox1_ItemCheck does not block
        /// or report changes during that time.
        /// </summary>
        private bool raiseEvent = true;
        /// <summary>
        /// Cleared by the Select All and Deselect All handlers so that a bulk change shows no
        /// message for each locked item.
        /// </summary>
        private bool GlobalShowMessage = true;

        /// <summary>
        /// Builds one checked list and its Select All and Deselect All buttons inside a tab page.
        /// Each control name starts with the tab name, so the handlers can strip the fixed suffix
        /// and get the tab back; for example tabLayers yields "tabLayerscheckedListBox1". Sizes
        /// come from the tab, so a 905x373 tab gets an 893x316 list, with Select All at (824,344)
        /// and Deselect All at (743,344).
        /// </summary>
        private void AddControlsToTab(TabPage tab)
        {
            CheckedListBox chikedListBoxTemp = new CheckedListBox();
            Button butDeselectAllTemp = new Button();
            Button butSelectAllTemp = new Button();

            chikedListBoxTemp.FormattingEnabled = true;
            chikedListBoxTemp.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            chikedListBoxTemp.Location = new System.Drawing.Point(6, 6);
            chikedListBoxTemp.Name = tab.Name + "checkedListBox1";
            chikedListBoxTemp.Size = new System.Drawing.Size(tab.Width - 12, tab.Height - 57);
            chikedListBoxTemp.TabIndex = 0;
            chikedListBoxTemp.CheckOnClick = true;
            chikedListBoxTemp.ItemCheck += new ItemCheckEventHandler(this.checkedListBox1_ItemCheck);

            butSelectAllTemp.Location = new System.Drawing.Point(tab.Width - 81, tab.Height - 29);
            butSelectAllTemp.Anchor = ((AnchorStyles)(AnchorStyles.Right | AnchorStyles.Bottom));
            butSelectAllTemp.Name = tab.Name + "butSelectAll1";
            butSelectAllTemp.Size = new System.Drawing.Size(75, 23);
            butSelectAllTemp.TabIndex = 1;
            butSelectAllTemp.Text = "SelectAll";
            butSelectAllTemp.UseVisualStyleBackColor = true;
            butSelectAllTemp.Click += new System.EventHandler(this.butSelectAll_Click);

            butDeselectAllTemp.Location = new System.Drawing.Point(tab.Width - 162, tab.Height - 29);
            butDeselectAllTemp.Anchor = ((AnchorStyles)(AnchorStyles.Right | AnchorStyles.Bottom));
            butDeselectAllTemp.Name = tab.Name + "butDeselectAll1";
            butDeselectAllTemp.Size = new System.Drawing.Size(75, 23);
            butDeselectAllTemp.TabIndex = 2;
            butDeselectAllTemp.Text = "DeselectAll";
            butDeselectAllTemp.UseVisualStyleBackColor = true;
            butDeselectAllTemp.Click += new System.EventHandler(this.butDeselectAll_Click);


            // The list has to be added first because every other method finds it as Controls[0] of
            // its tab.
            tab.Controls.Add(chikedListBoxTemp);
            tab.Controls.Add(butDeselectAllTemp);
            tab.Controls.Add(butSelectAllTemp);

        }
        /// <summary>
        /// Shows the test page checkbox only if vdWebControl.js exists under a folder two levels
        /// above the startup folder. The last choice is restored from MainForm.mCreateHTMLPage;
        /// setting Checked can raise CheckedChanged, which writes the same value back.
        /// </summary>
        private void CheckIfWebControlIsPresent()
        {
            if (File.Exists(Application.StartupPath + "\\..\\..\\vdWebControl\\webControl\\vdWebControl.js"))
            {
                checkCreateTestPage.Visible = true;
            }
            else
            {
                checkCreateTestPage.Visible = false;
            }
            checkCreateTestPage.Checked = MainForm.mCreateHTMLPage;
        }

        /// <summary>
        /// Fills the five lists once per load and must run after mDoc is set, because it reads the
        /// document's collections and used tables.
        /// </summary>
        private void InitializeForm()
        {
            raiseEvent = false;
            AddControlsToTab(tabLayers);
            AddControlsToTab(tabBlocks);
            AddControlsToTab(tabLinetypes);
            AddControlsToTab(tabTextStyles);
            AddControlsToTab(tabImages);

            //set the used tables
            mDoc.GetUsedTables(usedlayers, usedblocks, null, usedlinetypes, usedtextstyles, usedimages, null);

            //layers
            CheckedListBox cklb = (tabLayers.Controls[0] as CheckedListBox);
            // An item starts checked if the drawing uses it or if it is the default of its
            // collection.
            bool blIsSelected = false;
            foreach (vdLayer layTemp in mDoc.Layers)
            {
                blIsSelected = false;

                if (usedlayers.FindItem(layTemp))
                {
                    blIsSelected = true;
                }

                if (!blIsSelected && (mDoc.Layers.IsDefault(layTemp)))
                {
                    blIsSelected = true;
                }

                cklb.Items.Add(layTemp, blIsSelected);
            }

            //blocks
            cklb = (tabBlocks.Controls[0] as CheckedListBox);
            foreach (vdBlock blkTemp in mDoc.Blocks)
            {
                blIsSelected = false;

                if (usedblocks.FindItem(blkTemp))
                {
                    blIsSelected = true;
                }

                if (!blIsSelected && (mDoc.Blocks.IsDefault(blkTemp)))
                {
                    blIsSelected = true;
                }

                cklb.Items.Add(blkTemp, blIsSelected);
            }

            cklb = (tabLinetypes.Controls[0] as CheckedListBox);
            //vdLineTypes          
            foreach (vdLineType ltypeTemp in mDoc.LineTypes)
            {
                blIsSelected = false;

                if (usedlinetypes.FindItem(ltypeTemp))
                {
                    blIsSelected = true;
                }

                if (!blIsSelected && (mDoc.LineTypes.IsDefault(ltypeTemp)))
                {
                    blIsSelected = true;
                }

                cklb.Items.Add(ltypeTemp, blIsSelected);
            }

            //TextStyles
            cklb = (tabTextStyles.Controls[0] as CheckedListBox);
            foreach (vdTextstyle tstTemp in mDoc.TextStyles)
            {
                blIsSelected = false;

                if (usedtextstyles.FindItem(tstTemp))
                {
                    blIsSelected = true;
                }

                if (!blIsSelected && (mDoc.TextStyles.IsDefault(tstTemp)))
                {
                    blIsSelected = true;
                }

                cklb.Items.Add(tstTemp, blIsSelected);
            }

            //Images
            cklb = (tabImages.Controls[0] as CheckedListBox);
            // Images have no default test, so only images in use start checked.
            foreach (vdImageDef imgTemp in mDoc.Images)
            {
                blIsSelected = false;

                if (usedimages.FindItem(imgTemp))
                {
                    blIsSelected = true;
                }

                cklb.Items.Add(imgTemp, blIsSelected);
            }

            // Turned back on only after all five lists are filled, so later user clicks go through
            // the locking rule.
            raiseEvent = true;
            CheckIfWebControlIsPresent();
        }

        /// <summary>
        /// Must be called before the form is shown; ExportScript_Load reads the document set here.
        /// </summary>
        public void InitializeDocument(MiviTro.Professional.vdObjects.vdDocument Document, string ResourcesPath)
        {
            mDoc = Document;
            mResourcesPath = ResourcesPath;
        }

        /// <summary>
        /// Removes the handlers added in ExportScript_Load so the document no longer calls into
        /// this form after it closes. A newly built delegate removes the earlier one because
        /// delegates compare equal by target and method.
        /// </summary>
        private void ExportScript_FormClosed(object sender, FormClosedEventArgs e)
        {
            mDoc.OnGetSaveFileFilterFormat -= new MiviTro.Professional.vdObjects.vdDocument.GetSaveFileFilterFormatEventHandler(mDoc_OnGetSaveFileFilterFormat);
            mDoc.OnSaveUnknownFileName -= new MiviTro.Professional.vdObjects.vdDocument.SaveUnknownFileName(mDoc_OnSaveUnknownFileName);
        }

        /// <summary>
        /// Skips all setup when no document was given. Otherwise it fills the lists before hooking
        /// the events, so an export can only start once the lists hold the user's choices.
        /// </summary>
        private void ExportScript_Load(object sender, EventArgs e)
        {
            if (mDoc == null)
            {
                return;
            }
            InitializeForm();
            mDoc.OnGetSaveFileFilterFormat += new MiviTro.Professional.vdObjects.vdDocument.GetSaveFileFilterFormatEventHandler(mDoc_OnGetSaveFileFilterFormat);
            mDoc.OnSaveUnknownFileName += new MiviTro.Professional.vdObjects.vdDocument.SaveUnknownFileName(mDoc_OnSaveUnknownFileName);
        }

        /// <summary>
        /// Reports failure for any name that does not end in .vds, matched without regard to case
        /// (for example "plan.VDS" matches). Only script names go on to ExportFile, whose result
        /// becomes the success flag.
        /// </summary>
        private void mDoc_OnSaveUnknownFileName(object sender, string fileName, out bool success)
        {
            success = false;
            if (fileName.EndsWith(".vds", StringComparison.CurrentCultureIgnoreCase))
            {
                success = ExportFile(fileName);
            }
        }

        /// <summary>
        /// Overwrites whatever filter the document built, so the save dialog offers only the script
        /// format.
        /// </summary>
        private void mDoc_OnGetSaveFileFilterFormat(ref string saveFilter)
        {
            saveFilter = "MiviTro Script(*.vds)|*.vds?VDS";
        }

        /// <summary>
        /// Blocks changes to locked items by setting NewValue back to CurrentValue. An item is
        /// locked if it is in the used collection for its tab, or if the document reports it as a
        /// default layer, block, linetype or text style. It does nothing while raiseEvent is false.
        /// </summary>
        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (!raiseEvent)
                return;

            CheckedListBox cklb = sender as CheckedListBox;

            // Strips the fixed suffix from the list name to get its tab name, for example
            // "tabBlocks", which the Contains tests below match against.
            string strTabName = cklb.Name.Replace("checkedListBox1", "");


            vdPrimary objTemp = (cklb.Items[e.Index] as vdPrimary);

            bool blShowMessage = false;

            if (((strTabName.Contains("Layers")) && (usedlayers.FindItem(objTemp))) || (mDoc.Layers.IsDefault(objTemp)))
            {
                blShowMessage = true;
                e.NewValue = e.CurrentValue;
            }
            else if (((strTabName.Contains("Blocks")) && (usedblocks.FindItem(objTemp))) || (mDoc.Blocks.IsDefault(objTemp)))
            {
                blShowMessage = true;
                e.NewValue = e.CurrentValue;
            }
            else if (((strTabName.Contains("Linetypes")) && (usedlinetypes.FindItem(objTemp))) || (mDoc.LineTypes.IsDefault(objTemp)))
            {
                blShowMessage = true;
                e.NewValue = e.CurrentValue;
            }
            else if ((strTabName.Contains("Images")) && (usedimages.FindItem(objTemp)))
            {
                blShowMessage = true;
                e.NewValue = e.CurrentValue;
            }
            else if (((strTabName.Contains("TextStyles")) && (usedtextstyles.FindItem(objTemp))) || (mDoc.TextStyles.IsDefault(objTemp)))
            {
                blShowMessage = true;
                e.NewValue = e.CurrentValue;
            }

            // Shows the message only for a single user click; the bulk buttons clear
            // GlobalShowMessage first.
            if (blShowMessage && GlobalShowMessage)
            {
                MessageBox.Show("Cannot unselect used item");
            }

        }

        /// <summary>
        /// Unchecks every item in the list of the clicked button's tab. The tab is found by
        /// IndexOfKey on the name prefix. Each SetItemChecked call raises ItemCheck, so used and
        /// default items stay checked, and no message is shown for them.
        /// </summary>
        private void butDeselectAll_Click(object sender, EventArgs e)
        {
            GlobalShowMessage = false;
            string strTabName = (sender as Button).Name.Replace("butDeselectAll1", "");

            int index = tabControl1.TabPages.IndexOfKey(strTabName);
            CheckedListBox cklb = (tabControl1.TabPages[index].Controls[0] as CheckedListBox);

            for (int i = 0; i < cklb.Items.Count; i++)
            {
                cklb.SetItemChecked(i, false);
            }

            GlobalShowMessage = true;
        }

        /// <summary>
        /// Checks every item in the list of the clicked button's tab, looked up the same way as in
        /// butDeselectAll_Click, with messages muted during the loop.
        /// </summary>
        private void butSelectAll_Click(object sender, EventArgs e)
        {
            GlobalShowMessage = false;
            string strTabName = (sender as Button).Name.Replace("butSelectAll1", "");

            int index = tabControl1.TabPages.IndexOfKey(strTabName);
            CheckedListBox cklb = (tabControl1.TabPages[index].Controls[0] as CheckedListBox);

            for (int i = 0; i < cklb.Items.Count; i++)
            {
                cklb.SetItemChecked(i, true);
            }

            GlobalShowMessage = true;
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Collects every checked item from the five lists in order (layers, blocks, linetypes,
        /// text styles, images) into one list. Unchecked items are not added; the form's label says
        /// the selected items are kept from purging. It returns the document's ExportScript result.
        /// </summary>
        private bool ExportFile(string fileName)
        {
            MiviTro.Professional.vdCollections.vdPrimariesList selPrim = new MiviTro.Professional.vdCollections.vdPrimariesList();
            CheckedListBox cklb;
            cklb = (tabLayers.Controls[0] as CheckedListBox);
            for (int i = 0; i < cklb.Items.Count; i++)
            {
                if (cklb.GetItemChecked(i))
                {
                    selPrim.AddItem(cklb.Items[i]);
                }
            }

            cklb = (tabBlocks.Controls[0] as CheckedListBox);
            for (int i = 0; i < cklb.Items.Count; i++)
            {
                if (cklb.GetItemChecked(i))
                {
                    selPrim.AddItem(cklb.Items[i]);
                }
            }

            cklb = (tabLinetypes.Controls[0] as CheckedListBox);
            for (int i = 0; i < cklb.Items.Count; i++)
            {
                if (cklb.GetItemChecked(i))
                {
                    selPrim.AddItem(cklb.Items[i]);
                }
            }

            cklb = (tabTextStyles.Controls[0] as CheckedListBox);
            for (int i = 0; i < cklb.Items.Count; i++)
            {
                if (cklb.GetItemChecked(i))
                {
                    selPrim.AddItem(cklb.Items[i]);
                }
            }

            cklb = (tabImages.Controls[0] as CheckedListBox);
            for (int i = 0; i < cklb.Items.Count; i++)
            {
                if (cklb.GetItemChecked(i))
                {
                    selPrim.AddItem(cklb.Items[i]);
                }
            }

            // Flag value passed as the second element of the argument array to ExportScript.
            uint usFlags = 4u;

            // The argument array holds the selection list first and the flags second.
            return mDoc.ExportScript(fileName, null, new object[2] { selPrim, usFlags });
        }

        /// <summary>
        /// Asks for a target name, saves the document with progress shown on the bar, and on
        /// success either shows a message or builds the html test page, then closes the form. A
        /// failed save leaves the form open with no message.
        /// </summary>
        private void butExport_Click(object sender, EventArgs e)
        {
            string selectedFilter = "";
            // A null name means the dialog was cancelled, and then nothing is saved.
            string fileName = mDoc.GetSaveFileNameDlg(mDoc.FileName, out selectedFilter);
            if (fileName != null)
            {
                // Progress events are connected only for the length of the SaveAs call.
                mDoc.OnProgress += mDoc_OnProgress;
                bool hasSaved = mDoc.SaveAs(fileName, null, selectedFilter);
                mDoc.OnProgress -= mDoc_OnProgress;
                if (hasSaved)
                {
                    if (checkCreateTestPage.Checked)
                    {
                        string strWebControlPath = Application.StartupPath + "\\..\\..\\vdWebControl\\webControl\\vdWebControl.js";
                        // If the web control script has gone missing since load, the method
                        // returns here with the file saved but no page, no message and the form
                        // still open.
                        if (!File.Exists(strWebControlPath))
                        {
                            return;
                        }
                        // For example, C:\out\plan.vds gives C:\out\plan.html.
                        string strWorkingFolder = MiviTro.Professional.Utilities.vdGlobals.GetDirectoryName(fileName);
                        string strFileWithoutPath = MiviTro.Professional.Utilities.vdGlobals.GetFileNameWithoutExtension(fileName);
                        string strMainHtmlPageFullName = strWorkingFolder + "\\" + strFileWithoutPath + ".html";


                        // Takes the page template from the resources and points it at the exported
                        // file by replacing "vddocument.vds" with the new name, for example
                        // plan.vds.
                        string strExemplère = Properties.Resources.Webpage;
                        strExemplère = strExemplère.Replace("vddocument.vds", strFileWithoutPath + ".vds");
                        try
                        {
                            using (StreamWriter outfile = new StreamWriter(strMainHtmlPageFullName))
                            {
                                outfile.Write(strExemplère);
                                outfile.Close();
                            }
                        }
                        catch
                        {
                            MessageBox.Show(this, "An error occured while creating the html page", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // Each of the two steps has its own try block, so a failure writing the
                        // page still lets the script copy run, and the reverse.
                        try
                        {
                            string strWebControlNewPath = strWorkingFolder + "\\" + "vdWebControl.js";

                            // Clears the read-only attribute on an earlier copy so that File.Copy
                            // with overwrite set to true can replace it.
                            if (File.Exists(strWebControlNewPath))
                            {
                                System.IO.FileInfo tempFileInfo = new System.IO.FileInfo(strWebControlNewPath) { IsReadOnly = false };
                                tempFileInfo.Refresh();
                            }

                            File.Copy(strWebControlPath, strWebControlNewPath, true);
                        }
                        catch
                        {
                            MessageBox.Show(this, "An error occured while copying the webcontrol to the destination folder", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        // This question is shown even if writing the page or copying the script
                        // failed above.
                        if (MessageBox.Show(this, "File Exported Succesfully and also an html test webpage has been exported there for testing.\rDo you want to open this test page now???", "File Exported", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        {
                            // UseShellExecute opens the html page with the program the system
                            // links to that file type.
                            Process.Start(new ProcessStartInfo(strMainHtmlPageFullName) { UseShellExecute = true });
                        }

                        Close();
                        return;
                    }

                    MessageBox.Show("File Exported Succesfully");
                    Close();
                }
            }
        }


        /// <summary>
        /// Keeps the reported percent within 0 to 100, then shows one less than that when it is
        /// above zero. For example, 150 becomes 100 and the bar ends at 99, while -5 becomes 0 and
        /// stays there.
        /// </summary>
        private void mDoc_OnProgress(object sender, long percent, string jobDescription)
        {
            int prc = Math.Max((int)percent, 0);
            prc = Math.Min(prc, 100);
            progressBar1.Value = prc;
            if (prc > 0)
            {
                progressBar1.Value = prc - 1;
            }
            // Refresh paints the bar right away while SaveAs is still running on this thread.
            progressBar1.Refresh();
        }

        /// <summary>
        /// Stores the choice in MainForm.mCreateHTMLPage so the next time this dialog opens it
        /// starts with the same setting.
        /// </summary>
        private void checkCreateTestPage_CheckedChanged(object sender, EventArgs e)
        {
            MainForm.mCreateHTMLPage = checkCreateTestPage.Checked;
        }

        /// <summary>
        /// Disposes the designer components container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.butExport = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabLayers = new System.Windows.Forms.TabPage();
            this.tabBlocks = new System.Windows.Forms.TabPage();
            this.tabLinetypes = new System.Windows.Forms.TabPage();
            this.tabImages = new System.Windows.Forms.TabPage();
            this.tabTextStyles = new System.Windows.Forms.TabPage();
            this.labDescription2 = new System.Windows.Forms.Label();
            this.butCancel = new System.Windows.Forms.Button();
            this.labProgress = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.checkCreateTestPage = new System.Windows.Forms.CheckBox();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // butExport
            // 
            this.butExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butExport.Location = new System.Drawing.Point(772, 432);
            this.butExport.Name = "butExport";
            this.butExport.Size = new System.Drawing.Size(75, 23);
            this.butExport.TabIndex = 3;
            this.butExport.Text = "Export";
            this.butExport.UseVisualStyleBackColor = true;
            this.butExport.Click += new System.EventHandler(this.butExport_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabLayers);
            this.tabControl1.Controls.Add(this.tabBlocks);
            this.tabControl1.Controls.Add(this.tabLinetypes);
            this.tabControl1.Controls.Add(this.tabImages);
            this.tabControl1.Controls.Add(this.tabTextStyles);
            this.tabControl1.Location = new System.Drawing.Point(15, 27);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(913, 399);
            this.tabControl1.TabIndex = 4;
            // 
            // tabLayers
            // 
            this.tabLayers.Location = new System.Drawing.Point(4, 22);
            this.tabLayers.Name = "tabLayers";
            this.tabLayers.Padding = new System.Windows.Forms.Padding(3);
            this.tabLayers.Size = new System.Drawing.Size(905, 373);
            this.tabLayers.TabIndex = 0;
            this.tabLayers.Text = "Layers";
            this.tabLayers.UseVisualStyleBackColor = true;
            // 
            // tabBlocks
            // 
            this.tabBlocks.Location = new System.Drawing.Point(4, 22);
            this.tabBlocks.Name = "tabBlocks";
            this.tabBlocks.Padding = new System.Windows.Forms.Padding(3);
            this.tabBlocks.Size = new System.Drawing.Size(905, 248);
            this.tabBlocks.TabIndex = 1;
            this.tabBlocks.Text = "Blocks";
            this.tabBlocks.UseVisualStyleBackColor = true;
            // 
            // tabLinetypes
            // 
            this.tabLinetypes.Location = new System.Drawing.Point(4, 22);
            this.tabLinetypes.Name = "tabLinetypes";
            this.tabLinetypes.Size = new System.Drawing.Size(905, 248);
            this.tabLinetypes.TabIndex = 2;
            this.tabLinetypes.Text = "Linetypes";
            this.tabLinetypes.UseVisualStyleBackColor = true;
            // 
            // tabImages
            // 
            this.tabImages.Location = new System.Drawing.Point(4, 22);
            this.tabImages.Name = "tabImages";
            this.tabImages.Size = new System.Drawing.Size(905, 248);
            this.tabImages.TabIndex = 4;
            this.tabImages.Text = "Images";
            this.tabImages.UseVisualStyleBackColor = true;
            // 
            // tabTextStyles
            // 
            this.tabTextStyles.Location = new System.Drawing.Point(4, 22);
            this.tabTextStyles.Name = "tabTextStyles";
            this.tabTextStyles.Size = new System.Drawing.Size(905, 248);
            this.tabTextStyles.TabIndex = 5;
            this.tabTextStyles.Text = "TextStyles";
            this.tabTextStyles.UseVisualStyleBackColor = true;
            // 
            // labDescription2
            // 
            this.labDescription2.AutoSize = true;
            this.labDescription2.Location = new System.Drawing.Point(16, 9);
            this.labDescription2.Name = "labDescription2";
            this.labDescription2.Size = new System.Drawing.Size(358, 13);
            this.labDescription2.TabIndex = 5;
            this.labDescription2.Text = "The below selected primaries will not be purged from the exported drawing.";
            // 
            // butCancel
            // 
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCancel.Location = new System.Drawing.Point(853, 432);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(75, 23);
            this.butCancel.TabIndex = 6;
            this.butCancel.Text = "Cancel";
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // labProgress
            // 
            this.labProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labProgress.AutoSize = true;
            this.labProgress.Location = new System.Drawing.Point(15, 439);
            this.labProgress.Name = "labProgress";
            this.labProgress.Size = new System.Drawing.Size(54, 13);
            this.labProgress.TabIndex = 12;
            this.labProgress.Text = "Progress :";
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.progressBar1.Location = new System.Drawing.Point(75, 432);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(187, 23);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 13;
            // 
            // checkCreateTestPage
            // 
            this.checkCreateTestPage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.checkCreateTestPage.AutoSize = true;
            this.checkCreateTestPage.Checked = true;
            this.checkCreateTestPage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkCreateTestPage.Location = new System.Drawing.Point(597, 438);
            this.checkCreateTestPage.Name = "checkCreateTestPage";
            this.checkCreateTestPage.Size = new System.Drawing.Size(131, 17);
            this.checkCreateTestPage.TabIndex = 14;
            this.checkCreateTestPage.Text = "Create html Test Page";
            this.checkCreateTestPage.UseVisualStyleBackColor = true;
            this.checkCreateTestPage.CheckedChanged += new System.EventHandler(this.checkCreateTestPage_CheckedChanged);
            // 
            // ExportScript
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(940, 467);
            this.Controls.Add(this.checkCreateTestPage);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.labProgress);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.labDescription2);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.butExport);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 438);
            this.Name = "ExportScript";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "ExportScript";
            this.Load += new System.EventHandler(this.ExportScript_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ExportScript_FormClosed);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}

/*
 * Hosts the program's main MDI window, where each drawing opens in a Childform. The menus, toolbar
 * buttons and osnap buttons act on the document of the active Childform, found through
 * ActiveDocument and ignored when there is none. Opening a file binds the four combos to the new
 * document and sets the grid, snap and ortho buttons from it. Save As is routed through the
 * command line, whose CommandExecute event reaches commandLine_CommandExecute. The aerial view
 * keeps an unmarked rendering of the drawing extents; UpdatePictureBox replaces it and DrawRect
 * shows a copy with a mark at PrevX, PrevY.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Tools.PropertyGrid;
using MiviTro.Villa;

namespace vdfCAD
{
    /// <summary>
    /// The MDI main window: one Childform per drawing, and the command line, property grid, aerial view,
    /// toolbars (the drawing settings; the layer, line weight, line type and colour combos; the object snaps) and
    /// status bar that the active Childform uses.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Static, so it can be read from other forms; it is true only while the saveas command
        /// started by the Save As menu runs.
        /// </summary>
        public static bool isOnSave = false;
        public static bool mCreateHTMLPage = false;
        public bool mDisplayPolarCoord = false;
        /// <summary>
        /// Pixel position in the aerial view where DrawRect centres its 10 by 10 red mark.
        /// </summary>
        public int PrevX = 0;
        public int PrevY = 0;

        internal MenuStrip menuStrip1;
        internal ToolStripMenuItem menuFile, menuNew, menuOpen, menuSaveAs, menuExport, menuClose, menuExit, menuWindow;
        internal ToolStrip toolStrip1;
        internal ToolStripButton toolGrid, toolSnap, toolOrtho;
        internal ToolStripLabel CoordDisplay;
        internal ToolStrip mOsnapToolbar;
        internal vdLayersComboBox.vdLayersCombo mLayersComboBox;
        internal vdLineWeightComboBox.vdLineWeightCombo mLineWeightComboBox;
        internal vdLinetypeComboBox.vdLinetypeCombo mLinetypeComboBox;
        internal vdColorComboBox.vdColorCombo mColorComboBox;
        internal MiviTro.Professional.vdCommandLine.vdCommandLine commandLine;
        internal Panel panel2;
        internal PictureBox AerialView;
        internal vdPropertyGrid vdPropertyGrid1;
        internal StatusStrip statusStrip1;
        internal ToolStripStatusLabel status;
        internal ToolStripProgressBar ProgressBar;
        internal PropertiesForm Propertiesform = new PropertiesForm();
        /// <summary>
        /// Unmarked aerial rendering owned by this form: UpdatePictureBox disposes the previous one
        /// when it replaces it, and DrawRect only copies it.
        /// </summary>
        private Bitmap mAerialImage = null;

        internal vdPropertyGrid vdgrid { get { return vdPropertyGrid1; } }

        public MainForm()
        {
            // InitializeComponent must come first, because UpdateMenu sets properties on the menu
            // items and buttons it creates; with no drawing yet, the drawing commands start
            // disabled.
            InitializeComponent();
            UpdateMenu(true);
        }

        /// <summary>
        /// Null when no MDI child is active or the active one is not a Childform; every handler
        /// below checks for null before acting.
        /// </summary>
        private vdDocument ActiveDocument
        {
            get
            {
                Childform child = ActiveMdiChild as Childform;
                return child == null ? null : child.vdScrollableControl1.BaseControl.ActiveDocument;
            }
        }

        /// <summary>The folder of the program's own files (autosave, settings), ending with a separator.</summary>
        public string GetTemporaryPath()
        {
            // The folder is only named here, not created.
            return Path.Combine(Path.GetTempPath(), "vdfCAD") + Path.DirectorySeparatorChar;
        }

        /// <summary>Adds the program's folder to the document's support path.</summary>
        public static void UpdateSupportPath(vdDocument document)
        {
            if (document == null) return;
            string path = document.SupportPath;
            // The startup folder is added once. A case-insensitive substring check skips it when
            // it is already present, a null or empty path becomes the startup folder alone, and
            // otherwise it is appended after a semicolon, e.g. fonts becomes fonts;<startup
            // folder>.
            if (path == null || path.IndexOf(Application.StartupPath, StringComparison.OrdinalIgnoreCase) < 0)
                document.SupportPath = string.IsNullOrEmpty(path) ? Application.StartupPath : path + ";" + Application.StartupPath;
        }

        /// <summary>Enables the drawing commands only when a drawing is open.</summary>
        public void UpdateMenu(bool noDrawings)
        {
            // New, Open and Exit stay enabled either way; only the commands that need a drawing
            // follow noDrawings.
            menuSaveAs.Enabled = !noDrawings;
            menuExport.Enabled = !noDrawings;
            menuClose.Enabled = !noDrawings;
            toolGrid.Enabled = !noDrawings;
            toolSnap.Enabled = !noDrawings;
            toolOrtho.Enabled = !noDrawings;
        }

        /// <summary>Docks the properties panel on the given side.</summary>
        public void FixSide(DockStyle side)
        {
            // Only Left is kept; every other value, including Top, Bottom, Fill and None, docks
            // the panel on the right.
            panel2.Dock = side == DockStyle.Left ? DockStyle.Left : DockStyle.Right;
        }

        /// <summary>Draws the drawing's extents into the aerial view (a new drawing leaves it blank).</summary>
        public void UpdatePictureBox(vdDocument document, bool isNew)
        {
            // Width and height are at least 1 because Bitmap throws on a zero size, which a
            // collapsed picture box would give.
            Bitmap bmp = new Bitmap(Math.Max(AerialView.Width, 1), Math.Max(AerialView.Height, 1));
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                Box box = document.ActiveLayOut.Entities.GetBoundingBox(true, false);
                // A new drawing, or one with an empty bounding box, leaves the image plain white;
                // otherwise the extents box is rendered to fill the bitmap.
                if (!isNew && !box.IsEmpty)
                    document.ActiveLayOut.RenderToGraphics(g, box, bmp.Width, bmp.Height);
            }
            // The previous cached image is disposed before it is replaced, and DrawRect then shows
            // the new one with the mark.
            if (mAerialImage != null) mAerialImage.Dispose();
            mAerialImage = bmp;
            DrawRect();
        }

        /// <summary>Where the point center falls in a width x height picture that shows box scaled to fit and centered.</summary>
        public void CalculatePictureCenter(Box box, int width, int height, ref double px, ref double py, gPoint center)
        {
            // An empty or flat box has no scale, so the point falls at the picture centre.
            if (box == null || box.IsEmpty || box.Width <= 0 || box.Height <= 0)
            {
                px = width / 2.0;
                py = height / 2.0;
                return;
            }
            // One uniform scale fits the whole box, the slack is split evenly on both sides, and
            // picture y is flipped because pixel y grows downward. For a box of 100 by 50 in a 200
            // by 200 picture, the scale is min(2, 4) = 2 and the drawing is 200 by 100 with 50
            // pixels above and below. A centre at (Left+50, Bottom+25) lands at px = 100, py = 200
            // - (50 + 50) = 100.
            double scale = Math.Min(width / box.Width, height / box.Height);
            px = (center.x - box.Left) * scale + (width - box.Width * scale) / 2.0;
            py = height - ((center.y - box.Bottom) * scale + (height - box.Height * scale) / 2.0);
        }

        /// <summary>Shows the aerial image with a mark at the view center (PrevX, PrevY).</summary>
        public void DrawRect()
        {
            if (mAerialImage == null) return;
            // The mark is drawn on a copy, so the cached image stays unmarked and each call shows
            // exactly one mark.
            Bitmap bmp = new Bitmap(mAerialImage);
            using (Graphics g = Graphics.FromImage(bmp))
                g.DrawRectangle(Pens.Red, PrevX - 5, PrevY - 5, 10, 10);
            // The old image is disposed only after the picture box holds the new one, so it never
            // shows a disposed image.
            Image old = AerialView.Image;
            AerialView.Image = bmp;
            if (old != null) old.Dispose();
        }

        private Childform NewChild()
        {
            Childform child = new Childform();
            // MdiParent is set before Show so the child opens inside this window.
            child.MdiParent = this;
            child.Show();
            return child;
        }

        private void menuNew_Click(object sender, EventArgs e)
        {
            NewChild().vdScrollableControl1.BaseControl.ActiveDocument.New();
        }

        private void menuOpen_Click(object sender, EventArgs e)
        {
            vdDocument current = ActiveDocument;
            Childform child = NewChild();
            vdDocument document = child.vdScrollableControl1.BaseControl.ActiveDocument;
            // The dialog result is cast with as, so a cancelled dialog or a non-string result
            // gives null. In that case, or when Open fails, the empty child is closed and nothing
            // else changes.
            string fileName = document.GetOpenFileNameDlg(0, "", 0) as string;
            if (fileName == null || !document.Open(fileName))
            {
                child.Close();
                return;
            }
            // the combos and the grid, snap and ortho buttons show the settings of the drawing read
            mLayersComboBox.LayersDocument = mLineWeightComboBox.LineWeightDocument = mLinetypeComboBox.LinetypesDocument = mColorComboBox.ColorDocument = document;
            Toggle(toolGrid, "GRID", document.GridMode);
            Toggle(toolSnap, "SNAP", document.SnapMode);
            Toggle(toolOrtho, "ORTHO", document.OrthoMode);
        }

        private void menuSaveAs_Click(object sender, EventArgs e)
        {
            if (ActiveDocument == null) return;
            // The flag is raised only around the ExecuteCommand call and lowered right after it.
            isOnSave = true;
            commandLine.ExecuteCommand("saveas");
            isOnSave = false;
        }

        /// <summary>Runs the program's own commands typed in the command line: saveas asks for the file and its format.</summary>
        private void commandLine_CommandExecute(string commandname, bool isDefaultImplemented, ref bool success)
        {
            vdDocument document = ActiveDocument;
            // Only saveas is handled here, compared case-insensitively; any other command, or no
            // active drawing, leaves success as it was.
            if (document == null || string.Compare(commandname, "saveas", true) != 0) return;
            // success is set before the dialog, so a cancelled or failed save still counts as
            // handled.
            success = true;
            string format;
            string fileName = document.GetSaveFileNameDlg(document.FileName, out format);
            // The window title takes the document's FileName only after SaveAs reports success.
            if (fileName != null && document.SaveAs(fileName, null, format)) ActiveMdiChild.Text = document.FileName;
        }

        private void menuExport_Click(object sender, EventArgs e)
        {
            if (ActiveDocument == null) return;
            using (ExportScript export = new ExportScript())
            {
                // The export dialog gets the active document and the temporary folder path.
                export.InitializeDocument(ActiveDocument, GetTemporaryPath());
                export.ShowDialog(this);
            }
        }

        private void menuClose_Click(object sender, EventArgs e)
        {
            if (ActiveMdiChild != null) ActiveMdiChild.Close();
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Toggle(ToolStripButton button, string name, bool on)
        {
            // Checked state and text change together, e.g. on gives the grid button the text GRID
            // ON.
            button.Checked = on;
            button.Text = name + (on ? " ON" : " OFF");
        }

        private void toolGrid_Click(object sender, EventArgs e)
        {
            vdDocument document = ActiveDocument;
            if (document == null) return;
            // The document's setting is flipped first, and the button then shows the new value
            // read back from it.
            document.GridMode = !document.GridMode;
            Toggle(toolGrid, "GRID", document.GridMode);
        }

        private void toolSnap_Click(object sender, EventArgs e)
        {
            vdDocument document = ActiveDocument;
            if (document == null) return;
            document.SnapMode = !document.SnapMode;
            Toggle(toolSnap, "SNAP", document.SnapMode);
        }

        private void toolOrtho_Click(object sender, EventArgs e)
        {
            vdDocument document = ActiveDocument;
            if (document == null) return;
            document.OrthoMode = !document.OrthoMode;
            Toggle(toolOrtho, "ORTHO", document.OrthoMode);
        }

        /// <summary>Turns the snap of the osnap button clicked on or off in the active drawing (its Tag is the OsnapMode flag).</summary>
        private void toolOsnap_Click(object sender, EventArgs e)
        {
            vdDocument document = ActiveDocument;
            if (document == null) return;
            // XOR flips only the clicked button's flag and keeps the other snaps, e.g. clicking
            // End twice turns EndPoint on and back off; the button's Checked state is not changed
            // here.
            document.osnapMode ^= (OsnapMode)((ToolStripItem)sender).Tag;
        }

        /// <summary>
        /// Builds every control and wires its handler. The osnap buttons pair two parallel arrays
        /// of names and flags by index, so both arrays must keep the same order and length.
        /// MdiWindowListItem lists the open children under Window. Docked controls added later are
        /// laid out first, so the status strip, added last, takes the bottom edge below the command
        /// line, and the menu strip sits above the three tool strips.
        /// </summary>
        private void InitializeComponent()
        {
            menuNew = new ToolStripMenuItem("&New", null, menuNew_Click, Keys.Control | Keys.N);
            menuOpen = new ToolStripMenuItem("&Open...", null, menuOpen_Click, Keys.Control | Keys.O);
            menuSaveAs = new ToolStripMenuItem("Save &As...", null, menuSaveAs_Click);
            menuExport = new ToolStripMenuItem("&Export Script...", null, menuExport_Click);
            menuClose = new ToolStripMenuItem("&Close", null, menuClose_Click);
            menuExit = new ToolStripMenuItem("E&xit", null, menuExit_Click);
            menuFile = new ToolStripMenuItem("&File", null, menuNew, menuOpen, menuSaveAs, menuExport, menuClose, new ToolStripSeparator(), menuExit);
            menuWindow = new ToolStripMenuItem("&Window");
            menuStrip1 = new MenuStrip();
            menuStrip1.Items.AddRange(new ToolStripItem[] { menuFile, menuWindow });
            menuStrip1.MdiWindowListItem = menuWindow;

            toolGrid = new ToolStripButton("GRID OFF", null, toolGrid_Click);
            toolSnap = new ToolStripButton("SNAP OFF", null, toolSnap_Click);
            toolOrtho = new ToolStripButton("ORTHO OFF", null, toolOrtho_Click);
            CoordDisplay = new ToolStripLabel("");
            CoordDisplay.AutoSize = false;
            CoordDisplay.Size = new Size(200, 22);
            mLayersComboBox = new vdLayersComboBox.vdLayersCombo();
            mLayersComboBox.ApplicationsMainForm = this;
            mLineWeightComboBox = new vdLineWeightComboBox.vdLineWeightCombo();
            mLinetypeComboBox = new vdLinetypeComboBox.vdLinetypeCombo();
            mColorComboBox = new vdColorComboBox.vdColorCombo();
            toolStrip1 = new ToolStrip();
            toolStrip1.Items.AddRange(new ToolStripItem[] { toolGrid, toolSnap, toolOrtho, new ToolStripSeparator(), CoordDisplay });
            ToolStrip comboStrip = new ToolStrip();
            comboStrip.Items.AddRange(new ToolStripItem[] { new ToolStripControlHost(mLayersComboBox), new ToolStripControlHost(mLineWeightComboBox),
                new ToolStripControlHost(mLinetypeComboBox), new ToolStripControlHost(mColorComboBox) });

            // the names are the ones Childform.UpdateToolbar checks
            mOsnapToolbar = new ToolStrip();
            string[] osnapNames = { "End", "Mid", "Cen", "Ins", "Perpedicular", "Nearest", "Intersect", "Node", "Quadratic", "Tangent", "Extension", "ApparentInt" };
            OsnapMode[] osnapFlags = { OsnapMode.EndPoint, OsnapMode.MidPoint, OsnapMode.Center, OsnapMode.Insert, OsnapMode.Perpedicular, OsnapMode.Nearest,
                OsnapMode.Intersection, OsnapMode.Node, OsnapMode.Quadrant, OsnapMode.Tangent, OsnapMode.Extension, OsnapMode.ApparentIntersection };
            for (int i = 0; i < osnapNames.Length; i++)
            {
                ToolStripButton button = new ToolStripButton(osnapNames[i], null, toolOsnap_Click, osnapNames[i]);
                button.Tag = osnapFlags[i];
                mOsnapToolbar.Items.Add(button);
            }

            status = new ToolStripStatusLabel();
            status.Spring = true;
            status.TextAlign = ContentAlignment.MiddleLeft;
            ProgressBar = new ToolStripProgressBar();
            statusStrip1 = new StatusStrip();
            statusStrip1.Items.AddRange(new ToolStripItem[] { status, ProgressBar });

            commandLine = new MiviTro.Professional.vdCommandLine.vdCommandLine();
            commandLine.Dock = DockStyle.Bottom;
            commandLine.Height = 100;
            commandLine.CommandExecute += new MiviTro.Professional.vdCommandLine.CommandExecuteEventHandler(commandLine_CommandExecute);

            AerialView = new PictureBox();
            AerialView.Dock = DockStyle.Top;
            AerialView.Height = 160;
            AerialView.BorderStyle = BorderStyle.FixedSingle;
            vdPropertyGrid1 = new vdPropertyGrid();
            vdPropertyGrid1.Dock = DockStyle.Fill;
            panel2 = new Panel();
            panel2.Dock = DockStyle.Right;
            panel2.Width = 280;
            panel2.Controls.Add(vdPropertyGrid1);
            panel2.Controls.Add(AerialView);

            IsMdiContainer = true;
            ClientSize = new Size(1024, 700);
            Text = "vdfCAD";
            Controls.Add(panel2);
            Controls.Add(commandLine);
            Controls.Add(mOsnapToolbar);
            Controls.Add(comboStrip);
            Controls.Add(toolStrip1);
            Controls.Add(menuStrip1);
            Controls.Add(statusStrip1);
            MainMenuStrip = menuStrip1;
        }
    }
}

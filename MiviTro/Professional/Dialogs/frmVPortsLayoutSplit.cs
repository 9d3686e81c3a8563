/*
 * Runs a modal dialog where the user picks a split-viewport style and, for each viewport, a preset
 * view, a render mode and a perspective setting, then either adds a new split layout to the
 * document or applies the choices to the active one. Show must call InitializeExtra before the
 * dialog opens. Load then fills the three lists, and selecting the first style raises the list
 * handler, which builds or picks a preview layout and paints it into picPreview through
 * DrawLayout. Clicking the preview changes the active viewport, and the combos and the check box
 * edit that viewport, redrawing after each change. View choices are kept only as strings in two
 * four-slot arrays, and GetMatrix turns them into matrices when OK is pressed.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using MiviTro.Professional.Constants;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Geometry;
using MiviTro.Generics;
using System.Drawing;
using MiviTro.Render;
using MiviTro.Professional.Resources;
using MiviTro.Serialize;
namespace MiviTro.Professional.Dialogs {
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    [UIPermission(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
    public partial class frmVPortsLayoutSplit : Form {

        /// <summary>
        /// Set by InitializeExtra; while it is null, Load leaves every list empty.
        /// </summary>
        private vdDocument mDocument = null;
        /// <summary>
        /// A separate layout whose properties are matched to the one passed in, so preview edits
        /// reach the document only when OK copies them back.
        /// </summary>
        private vdLayoutSplit mCurrentSplitLayout = null;
        /// <summary>
        /// Preview layout for a standard style, created on the first non-current selection and
        /// reused after that.
        /// </summary>
        private vdLayoutSplit mNewSplitLayout = null;
        /// <summary>
        /// One view name per viewport slot (four slots) for the new-style preview; ResetViewports
        /// sets every slot back to *Current*.
        /// </summary>
        private vdArray<string> mViewportViews = new vdArray<string>();
        private vdArray<string> mCurrentViewportViews = new vdArray<string>();
        /// <summary>
        /// True when an existing layout is being edited rather than a new one added; it decides
        /// whether the *Current* style entry is listed.
        /// </summary>
        private bool isediting = false;
        public frmVPortsLayoutSplit() {
            InitializeComponent();
            // The button images are set in code because the designer code does not set them.
            butOK.Image = ResourcesEx.accept;
            butCancel.Image = ResourcesEx.cancel;

        }
        void InitializeExtra(vdDocument doc, vdLayoutSplit Layout) {
            // A null document is rejected at once, because every later step reads the document's
            // layouts, model or palette.
            if (doc == null)
                throw new NullReferenceException();
            mDocument = doc;
            // Both arrays get four slots, one per viewport, and each starts as *Current*.
            for (int i = 0; i < 4; i++) {
                mCurrentViewportViews.AddItem(GlobalizedDictionary.Dictionary["*Current*"]);
                mViewportViews.AddItem(GlobalizedDictionary.Dictionary["*Current*"]);
            }
            if (Layout == null) {
                // Setting Checked raises CheckedChanged, which sets isediting to false and refills
                // the style list. Disabling the box keeps the user from switching to edit mode
                // when there is no layout to edit.
                checkCreateNew.Checked = true;
                checkCreateNew.Enabled = false;
                isediting = false;
                return;
            }
            isediting = true;
            mCurrentSplitLayout = new vdLayoutSplit(doc);
            // The preview renders at the picture box size, so its viewport boxes match the pixels
            // that clicks report.
            mCurrentSplitLayout.MatchProperties(Layout, doc);
            mCurrentSplitLayout.Render.Width = picPreview.Width;
            mCurrentSplitLayout.Render.Height = picPreview.Height;



        }
        /// <summary>
        /// Maps each style to its localized list caption, for example Four_Equal to the "Four :
        /// Equal" entry. Any other value gets an empty caption.
        /// </summary>
        string GetEnumStr(vdLayoutSplit.SplitStyleEnum e) {
            switch (e) {
                case vdLayoutSplit.SplitStyleEnum.Single: return GlobalizedDictionary.Dictionary["Single"];
                case vdLayoutSplit.SplitStyleEnum.Two_Vertical: return GlobalizedDictionary.Dictionary["Two : Vertical"];
                case vdLayoutSplit.SplitStyleEnum.Two_Horizontal: return GlobalizedDictionary.Dictionary["Two : Horizontal"];
                case vdLayoutSplit.SplitStyleEnum.Three_Right: return GlobalizedDictionary.Dictionary["Three : Right"];
                case vdLayoutSplit.SplitStyleEnum.Three_Left: return GlobalizedDictionary.Dictionary["Three : Left"];
                case vdLayoutSplit.SplitStyleEnum.Three_Above: return GlobalizedDictionary.Dictionary["Three : Above"];
                case vdLayoutSplit.SplitStyleEnum.Three_Below: return GlobalizedDictionary.Dictionary["Three : Below"];
                case vdLayoutSplit.SplitStyleEnum.Three_Vertical: return GlobalizedDictionary.Dictionary["Three : Vertical"];
                case vdLayoutSplit.SplitStyleEnum.Three_Horizontal: return GlobalizedDictionary.Dictionary["Three : Horizontal"];

                case vdLayoutSplit.SplitStyleEnum.Four_Equal: return GlobalizedDictionary.Dictionary["Four : Equal"];
                case vdLayoutSplit.SplitStyleEnum.Four_Right: return GlobalizedDictionary.Dictionary["Four : Right"];
                case vdLayoutSplit.SplitStyleEnum.Four_Left: return GlobalizedDictionary.Dictionary["Four : Left"];

                default:

                    return "";
            }
        }
        void FillSplitStyles() {
            listSplitStyle.Items.Clear();
            // When editing, a *Current* entry comes first and its Tag holds the edited layout's
            // own style, so isEditingCurrent becomes true while it is selected.
            if (isediting) {
                ListViewItem item = new ListViewItem(GlobalizedDictionary.Dictionary["*Current*"]);
                item.Tag = this.mCurrentSplitLayout.SplitStyle;
                listSplitStyle.Items.Add(item);
            }
            vdLayoutSplit.SplitStyleEnum[] list = (vdLayoutSplit.SplitStyleEnum[])Enum.GetValues(typeof(vdLayoutSplit.SplitStyleEnum));

            foreach (vdLayoutSplit.SplitStyleEnum e in list) {

                ListViewItem item = new ListViewItem(GetEnumStr(e));
                item.Tag = e;
                listSplitStyle.Items.Add(item);

            }
            listSplitStyle.Focus();
            // Selecting the first item raises SelectedIndexChanged, which draws the first preview
            // and syncs the combos.
            listSplitStyle.Items[0].Selected = true;
        }
        void FillDiplayStyles() {
            vdRender.Mode[] list = (vdRender.Mode[])Enum.GetValues(typeof(vdRender.Mode));

            foreach (vdRender.Mode e in list) {
                // The enum names are stored as text. combDisplayStyle_SelectedIndexChanged parses
                // them back with Enum.Parse, and FixCombosWithActiveViewport selects them by
                // RenderMode.ToString(), so the texts must stay exact enum names.
                combDisplayStyle.Items.Add(e.ToString());

            }

        }
        void FillViewsCombo() {
            // These captions must be the same dictionary strings that GetMatrix compares against,
            // or a chosen view maps to no direction.
            combViews.Items.Add(GlobalizedDictionary.Dictionary["*Current*"]);
            if (mCurrentSplitLayout != null)
                combViews.Items.Add(GlobalizedDictionary.Dictionary["*User*"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["Top"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["Bottom"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["Front"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["Back"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["Left"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["Right"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["SW Isometric"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["SE Isometric"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["NE Isometric"]);
            combViews.Items.Add(GlobalizedDictionary.Dictionary["NW Isometric"]);

        }
        private void frmVPortsLayoutSplit_Load(object sender, EventArgs e) {
            // Without a document, InitializeExtra has not run and the lists stay empty.
            if (mDocument == null)
                return;
            FillViewsCombo();
            FillDiplayStyles();
            FillSplitStyles();
        }
        /// <summary>
        /// True while the selected style item is the *Current* entry. It reads SelectedItems[0], so
        /// it needs a selected item.
        /// </summary>
        bool isEditingCurrent {
            get {
                string name = this.listSplitStyle.SelectedItems[0].Text;
                return name == GlobalizedDictionary.Dictionary["*Current*"];
            }
        }
        /// <summary>
        /// Puts every viewport back to Wire2d with perspective off, and resets the matching slot of
        /// mViewportViews to *Current*. Slot i follows the order of split.Entities.
        /// </summary>
        void ResetViewports(vdLayoutSplit split) {
            int i = 0;
            foreach (vdFigure fig in split.Entities) {
                vdViewport vp = fig as vdViewport;
                if (vp == null)
                    return;
                vp.RenderMode = vdRender.Mode.Wire2d;
                this.mViewportViews[i] = GlobalizedDictionary.Dictionary["*Current*"];
                i++;
                vp.PerspectiveMod = vdRender.VdConstPerspectiveMod.PerspectOFF;
            }
            // The first viewport becomes active, so the combos and highlight start on it after
            // each style change.
            split.ActiveViewPort = split.Entities[0] as vdViewport;
        }
        private void listSplitStyle_SelectedIndexChanged(object sender, EventArgs e) {
            ListView list = sender as ListView;

            if (list.SelectedItems == null || list.SelectedItems.Count == 0)
                return;

            ListViewItem item = list.SelectedItems[0];
            if (item == null) return;
            string name = textName.Text;
            // An empty name is replaced by a free default name, which is also shown in the text
            // box.
            if ((name == null) || (name == "")) {
                name = this.GetDefaultViewsName();
                textName.Text = name;
            }
            if (!this.isEditingCurrent) {

                // The new layout is built once; later selections only rename it, change its style
                // and reset its viewports, which also clears any view choices made for the old
                // style.
                if (mNewSplitLayout == null) {
                    mNewSplitLayout = new vdLayoutSplit(mDocument, name, ((vdLayoutSplit.SplitStyleEnum)item.Tag));
                    ResetViewports(mNewSplitLayout);
                }
                else {
                    mNewSplitLayout.Name = name;
                    mNewSplitLayout.SplitStyle = ((vdLayoutSplit.SplitStyleEnum)item.Tag);
                    ResetViewports(mNewSplitLayout);
                }
                if (mNewSplitLayout == null) {
                    DrawLayout(mCurrentSplitLayout);
                    FixCombosWithActiveViewport(mCurrentSplitLayout);
                }
                else {
                    DrawLayout(mNewSplitLayout);
                    FixCombosWithActiveViewport(mNewSplitLayout);
                }

                return;

            }

            // Selecting the *Current* entry shows the layout being edited, with its per-viewport
            // choices kept in mCurrentViewportViews.
            DrawLayout(this.mCurrentSplitLayout);
            FixCombosWithActiveViewport(mCurrentSplitLayout);

        }

        private void picPreview_Click(object sender, EventArgs e) {
            if (this.listSplitStyle.SelectedItems.Count == 0)
                return;
            // The click position is in picture box pixels, which matches the render size set on
            // the layout, so GetViewportFromPoint can hit-test it directly.
            MouseEventArgs mouse = e as MouseEventArgs;
            Point pt = new Point(mouse.X, mouse.Y);
            vdViewport vp = null;
            if (this.isEditingCurrent)
                vp = this.mCurrentSplitLayout.GetViewportFromPoint(pt);
            else
                vp = this.mNewSplitLayout.GetViewportFromPoint(pt);
            // A click outside every viewport leaves the active viewport unchanged.
            if (vp == null) return;
            if (this.isEditingCurrent) {
                this.mCurrentSplitLayout.ActiveViewPort = vp;

                DrawLayout(this.mCurrentSplitLayout);
                FixCombosWithActiveViewport(mCurrentSplitLayout);
            }
            else {
                this.mNewSplitLayout.ActiveViewPort = vp;
                DrawLayout(this.mNewSplitLayout);
                FixCombosWithActiveViewport(mNewSplitLayout);
            }




        }

        private void combDisplayStyle_SelectedIndexChanged(object sender, EventArgs e) {
            // The selected text is an enum name written by FillDiplayStyles, so Enum.Parse turns
            // it back into the mode.
            string i = (string)combDisplayStyle.SelectedItem;

            if (this.isEditingCurrent) {
                if (this.mCurrentSplitLayout.ActiveViewPort != null)
                    this.mCurrentSplitLayout.ActiveViewPort.RenderMode = (vdRender.Mode)Enum.Parse(typeof(vdRender.Mode), i);
                this.DrawLayout(mCurrentSplitLayout);
            }
            else {
                if (this.mNewSplitLayout.ActiveViewPort != null)
                    this.mNewSplitLayout.ActiveViewPort.RenderMode = (vdRender.Mode)Enum.Parse(typeof(vdRender.Mode), i);
                this.DrawLayout(this.mNewSplitLayout);
            }
        }

        private void combViews_SelectedIndexChanged(object sender, EventArgs e) {

            // Only the view name is stored here, in the slot of the active viewport. The
            // viewport's matrix is not touched until OK, where GetMatrix converts the name.
            string i = (string)combViews.SelectedItem;
            if (this.isEditingCurrent) {
                if (this.mCurrentSplitLayout.ActiveViewPort != null)
                    this.mCurrentViewportViews[this.mCurrentSplitLayout.ActiveViewPortId] = i;

                DrawLayout(this.mCurrentSplitLayout);
            }
            else {
                if (this.mNewSplitLayout.ActiveViewPort != null)
                    this.mViewportViews[this.mNewSplitLayout.ActiveViewPortId] = i;
                DrawLayout(this.mNewSplitLayout);
            }
        }

        private void checkPerspective_CheckedChanged(object sender, EventArgs e) {
            if (this.isEditingCurrent) {
                if (this.mCurrentSplitLayout.ActiveViewPort != null)
                    this.mCurrentSplitLayout.ActiveViewPort.PerspectiveMod = this.checkPerspective.Checked ?
                        vdRender.VdConstPerspectiveMod.PerspectON : vdRender.VdConstPerspectiveMod.PerspectOFF;

                DrawLayout(this.mCurrentSplitLayout);
            }
            else {
                if (this.mNewSplitLayout.ActiveViewPort != null)
                    this.mNewSplitLayout.ActiveViewPort.PerspectiveMod = this.checkPerspective.Checked ?
                        vdRender.VdConstPerspectiveMod.PerspectON : vdRender.VdConstPerspectiveMod.PerspectOFF;

                DrawLayout(this.mNewSplitLayout);
            }
        }
        /// <summary>
        /// Tries the localized "Views", then "Views_0" up to "Views_98", and returns the first name
        /// no layout has. If every one is taken, it returns "Views_99" without checking it.
        /// </summary>
        string GetDefaultViewsName() {


            string name = GlobalizedDictionary.Dictionary["Views"];
            for (int j = 0; j < 100; j++) {
                if (mDocument.LayOuts.FindName(name) == null)
                    return name;
                name = GlobalizedDictionary.Dictionary["Views"] + "_" + j.ToString();
            }

            return name;
        }
        Matrix GetMatrix(int id) {
            Matrix mat = new Matrix();
            // The view name is read for slot id from whichever array GetViewFromMatrix picks for
            // the current mode.
            string str = this.GetViewFromMatrix(id);

            Vector v = null;
            if (str == GlobalizedDictionary.Dictionary["*Current*"]) {
                // For *Current*, v stays null, so this branch still ends in the null return below,
                // just as *User* does.
                mat = this.mDocument.Model.World2ViewMatrix;
            }

            else if (str == GlobalizedDictionary.Dictionary["*User*"]) {
                v = null;
            }
            else if (str == GlobalizedDictionary.Dictionary["Top"]) {
                // Each preset is a direction vector: Top is (0,0,1), Front is (0,-1,0), and SW
                // Isometric is (-1,-1,1). The chosen vector goes to ApplyWCS2ECS on the new
                // matrix.
                v = new Vector(0, 0, 1);
            }
            else if (str == GlobalizedDictionary.Dictionary["Bottom"]) {
                v = new Vector(0, 0, -1);
            }
            else if (str == GlobalizedDictionary.Dictionary["Front"]) {
                v = new Vector(0, -1, 0);
            }
            else if (str == GlobalizedDictionary.Dictionary["Back"]) {
                v = new Vector(0, 1, 0);
            }
            else if (str == GlobalizedDictionary.Dictionary["Left"]) {
                v = new Vector(-1, 0, 0);
            }
            else if (str == GlobalizedDictionary.Dictionary["Right"]) {
                v = new Vector(1, 0, 0);
            }
            else if (str == GlobalizedDictionary.Dictionary["SW Isometric"]) {
                v = new Vector(-1, -1, 1);
            }
            else if (str == GlobalizedDictionary.Dictionary["SE Isometric"]) {
                v = new Vector(1, -1, 1);
            }
            else if (str == GlobalizedDictionary.Dictionary["NE Isometric"]) {
                v = new Vector(1, 1, 1);
            }
            else if (str == GlobalizedDictionary.Dictionary["NW Isometric"]) {
                v = new Vector(-1, 1, 1);
            }

            // A null return tells callers to leave the viewport's matrix as it is.
            if (v == (gPoint)null)
                return null;
            mat.ApplyWCS2ECS(v);
            return mat;
        }
        private void butOK_Click(object sender, EventArgs e) {
            if (this.checkCreateNew.Checked) {
                string name = textName.Text;
                // A blank name or one that is already used falls back to GetDefaultViewsName, so
                // the added layout never reuses a name that FindName reports.
                if ((name == null) || (name == "") || (mDocument.LayOuts.FindName(name) != null))
                    name = GetDefaultViewsName();
                ListView list = this.listSplitStyle;

                if (listSplitStyle.SelectedItems == null || listSplitStyle.SelectedItems.Count == 0) {
                    this.Close();
                    return;
                }

                ListViewItem item = list.SelectedItems[0];
                if (item == null) {
                    this.Close();
                    return;
                }
                // A fresh layout is built from the selected style, and the preview's active index,
                // render modes and perspective settings are copied over slot by slot.
                vdLayoutSplit lay = new vdLayoutSplit(mDocument, name, ((vdLayoutSplit.SplitStyleEnum)item.Tag));
                lay.ActiveViewPortId = this.mNewSplitLayout.ActiveViewPortId;
                for (int i = 0; i < 4; i++) {
                    ((vdViewport)lay.Entities[i]).RenderMode = ((vdViewport)this.mNewSplitLayout.Entities[i]).RenderMode;
                    ((vdViewport)lay.Entities[i]).PerspectiveMod = ((vdViewport)this.mNewSplitLayout.Entities[i]).PerspectiveMod;
                    Matrix mat = GetMatrix(i);
                    if (mat != null) {
                        ((vdViewport)lay.Entities[i]).World2ViewMatrix = mat;

                    }
                    ((vdViewport)lay.Entities[i]).ZoomExtents();
                }
                this.mDocument.LayOuts.AddItem(lay);
                // The added layout becomes the document's active layout.
                this.mDocument.ActiveLayOut = lay;


            }
            else {
                // In edit mode the changes go onto the document's active layout, and only if it is
                // a split layout.
                vdLayoutSplit s = mDocument.ActiveLayOut as vdLayoutSplit;

                if (s != null) {
                    if (this.isEditingCurrent)
                        s.MatchProperties(mCurrentSplitLayout, mDocument);
                    else
                        s.MatchProperties(this.mNewSplitLayout, mDocument);
                    for (int i = 0; i < 4; i++) {
                        Matrix mat = GetMatrix(i);
                        if (mat != null) {
                            ((vdViewport)s.Entities[i]).World2ViewMatrix = mat;

                        }
                        string str = this.GetViewFromMatrix(i);

                        // Slots left at *Current* get a view built from the model instead of a
                        // zoom to extents, while preset views are zoomed to extents after their
                        // matrix is set.
                        if (str != GlobalizedDictionary.Dictionary["*Current*"]) {
                            ((vdViewport)s.Entities[i]).ZoomExtents();
                        }
                        else {
                            ((vdViewport)s.Entities[i]).SetFromView(new vdView(mDocument.Model, "NoName"));
                        }
                    }
                    // Update and a full redraw make the edited viewports show at once.
                    s.Update();
                    mDocument.Redraw(true);
                }
            }
            this.Close();
        }

        private void butCancel_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void checkCreateNew_CheckedChanged(object sender, EventArgs e) {
            // Checking the box switches to adding a layout, which drops the *Current* entry.
            // Unchecking brings it back, and the list is refilled either way.
            this.isediting = !this.checkCreateNew.Checked;

            FillSplitStyles();

        }
        /// <summary>
        /// Picks which array holds the view names. mCurrentViewportViews is used only while editing
        /// with *Current* selected and that layout has an active viewport; mViewportViews is used
        /// otherwise; and *Current* is returned when the new layout has no active viewport.
        /// </summary>
        string GetViewFromMatrix(int id) {
            if (this.isediting) {
                if (this.isEditingCurrent && mCurrentSplitLayout.ActiveViewPort != null)
                    return this.mCurrentViewportViews[id];
                else
                    return this.mViewportViews[id];
            }
            if (this.mNewSplitLayout.ActiveViewPort != null)
                return this.mViewportViews[id];
            else
                return GlobalizedDictionary.Dictionary["*Current*"];
        }
        /// <summary>
        /// Setting SelectedItem and Checked raises the combo and check box handlers, which write
        /// the same values back and redraw the preview.
        /// </summary>
        void FixCombosWithActiveViewport(vdLayoutSplit split) {
            vdViewport vp = split.ActiveViewPort;
            if (vp == null)
                return;
            this.combDisplayStyle.SelectedItem = vp.RenderMode.ToString();
            this.combViews.SelectedItem = GetViewFromMatrix(split.ActiveViewPortId);
            this.checkPerspective.Checked = vp.PerspectiveMod == vdRender.VdConstPerspectiveMod.PerspectON;
        }

        void DrawLayout(vdLayoutSplit split) {
            if (split == null)
                return;

            int ExpandLevel = 2;
            // Undo recording and modify events are switched off for the preview so that drawing
            // temporary layouts leaves no undo steps or change events. The pops after the catch
            // restore both in reverse order, even when drawing throws.
            this.mDocument.UndoHistory.PushEnable(false);
            this.mDocument.FreezeModifyEvents.Push(true);

            try {

                int width = this.picPreview.Width;
                int height = this.picPreview.Height;

                // The layout gets the same pixel size as the picture box before
                // PrepareRenderStartDraw, so the render's view matches the bitmap.
                split.Render.Width = width;
                split.Render.Height = height;

                split.PrepareRenderStartDraw();
                Bitmap image_preview = new Bitmap(width, height);

                vdRender re = vdRenderGlobalProperties.CreateFormsPreviewRender();


                re.MemoryBitmap = image_preview;
                re.graphics = Graphics.FromImage(image_preview);

                re.UpperLeft = new Point(0, 0);
                re.Width = width;
                re.Height = height;
                re.ViewCenter = split.ViewCenter;
                re.ViewSize = split.ViewSize;

                BitmapWrapper.ApplyRenderQuality(re.graphics, vdRender.RenderingQualityMode.HighSpeed);


                re.Palette = this.mDocument.Palette.AsSystemPalette();


                re.Init();
                re.StartDraw(true);
                // Label height is 10 pixels in drawing units, or 7 for Three_Vertical.
                double vp_nameheight = re.PixelSize * 10;
                if (split.SplitStyle == vdLayoutSplit.SplitStyleEnum.Three_Vertical)
                    vp_nameheight = re.PixelSize * 7;
                if (re.Started) {


                    int i = -1;
                    re.Clear(this.mDocument.Palette.Background);

                    // The pen width is PixelSize times (ExpandLevel + 2), which is 4 pixels with
                    // ExpandLevel at 2.
                    re.PushPenstyle(new vdGdiPenStyle(re.GlobalProperties.SplitColor, 255, true, re.PixelSize * (ExpandLevel + 2)));
                    foreach (vdViewport vp in split.Entities) {
                        i++;
                        if (vp.visibility == vdFigure.VisibilityEnum.Invisible)
                            continue;

                        re.DrawBoundBox(this, vp.ClipBoundaryPoints.GetBox());
                        // Each viewport's label shows its view name, render mode and perspective
                        // setting, centred on the viewport.
                        string name = GlobalizedDictionary.Dictionary["View:"] + this.GetViewFromMatrix(i) + "\\n" +
                            GlobalizedDictionary.Dictionary["Mode:"] + vp.RenderMode.ToString() + "\\n" + vp.PerspectiveMod.ToString();

                        vdMText m = new vdMText(mDocument, name, vp.Center, vp_nameheight);
                        m.HorJustify = VdConstHorJust.VdTextHorCenter;
                        m.VerJustify = VdConstVerJust.VdTextVerCen;
                        m.PenColor.ColorIndex = 6;
                        m.Draw(re);
                    }
                    re.PopPenstyle();
                    // The active viewport's box is drawn again last in the highlight colour, so it
                    // shows on top of the plain frames.
                    re.PushPenstyle(new vdGdiPenStyle(re.GlobalProperties.SplitHighLightColor, 255, true, re.PixelSize * (ExpandLevel + 2)));
                    re.DrawBoundBox(this, split.ActiveViewPort.ClipBoundaryPoints.GetBox());
                    re.PopPenstyle();



                }
                re.EndDraw();
                re.graphics.Dispose();

                // The graphics and bitmap are detached from the render because the bitmap lives on
                // as the picture box image.
                re.graphics = null;
                re.MemoryBitmap = null;


                this.picPreview.Image = image_preview;
            }
            catch {
            }
            this.mDocument.FreezeModifyEvents.Pop();
            this.mDocument.UndoHistory.PopEnable();



        }

        /// <summary>
        /// Builds the dialog for doc, sets it up for Layout (null means only adding a new layout is
        /// allowed), and returns the modal result. Cancel yields DialogResult.Cancel through
        /// butCancel.
        /// </summary>
        public static DialogResult Show(vdDocument doc, vdLayoutSplit Layout) {


            // The dialog instance comes from FenberelDialogs. InitializeExtra must run before
            // ShowDialog, because Load fills the controls only when a document is set.
            frmVPortsLayoutSplit dialog = FenberelDialogs.getDialogRes(typeof(frmVPortsLayoutSplit), doc) as frmVPortsLayoutSplit;
            dialog.InitializeExtra(doc, Layout);
            DialogResult res = FenberelDialogs.ShowDialog(dialog, doc, doc.ActiveActionControl);

            return res;
        }
    }
}

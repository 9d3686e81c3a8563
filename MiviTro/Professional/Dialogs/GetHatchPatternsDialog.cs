/*
 * Shows a modal picker that lists the document's hatch patterns as owner-drawn tiles, each with
 * its name and a rendered preview, and returns the pattern the user chose. Show builds the form
 * through the dialog factory, calls InitializeExtra to store the document and the current
 * selection, then calls LoadPatternsToList, which sets up the list view and fills it through
 * ListFill. ListFill works out a preview scale for each pattern and stores it as text in the
 * item's tooltip, and DrawItem parses that text back to scale a cloned copy of the pattern lines
 * before rendering them into an offscreen bitmap. OK and Cancel set finalSelected before closing,
 * and Import loads a .pat file into the document and rebuilds the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.DrawElements;
using MiviTro.Professional.Resources;

namespace MiviTro.Professional.Dialogs
{
    /// <summary>
    /// The class asserts full-trust and all-windows UI permissions, so demands made from its code
    /// are not stopped by callers further up the stack.
    /// </summary>
    [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
    [UIPermission(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
    public class GetHatchPatternsDialog : Form
    {
        /// <summary>
        /// The font and the two text brushes are static, so every tile of every dialog instance
        /// shares them in DrawItem.
        /// </summary>
        static Font drawFont = new Font("Microsoft Sans Serif", 8.25f);
        static SolidBrush drawBrushwhite = new SolidBrush(Color.White);
        static SolidBrush drawBrushblack = new SolidBrush(Color.Black);
        /// <summary>
        /// This backs vdFormSize and holds (-1,-1) until the first call to Show returns and writes
        /// the closed dialog's size.
        /// </summary>
        static Size mvdFormSize = new System.Drawing.Size(-1, -1);

        /// <summary>
        /// This is the source of the listed patterns and of the solid line type used for previews.
        /// Import loads into it and does nothing while it is null.
        /// </summary>
        private vdDocument mDocument;
        private System.Windows.Forms.Control mParentControl;
        /// <summary>
        /// This is the pattern passed to Show, or null in browse-only mode. ListFill matches it by
        /// name, and Ok_Click returns it when no tile is selected.
        /// </summary>
        private vdHatchPattern mSelected;


        /// <summary>
        /// The caller reads this after Show returns. On OK it is the selected tile's pattern, or
        /// mSelected if no tile is selected. On Cancel it is null.
        /// </summary>
        public vdHatchPattern finalSelected;

        /// <summary>
        /// These are rebuilt on each DrawItem call, so they only hold the outline of the tile drawn
        /// last.
        /// </summary>
        private gPoints points;
        private grPLine pl;


        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Button Cancel;
        protected System.Windows.Forms.Button Ok;
        protected vdInternalListView lsthatchpatterns;
        protected System.Windows.Forms.GroupBox htchPttrns;
        protected ToolTip formToolTip;
        protected Button butImport;

        public GetHatchPatternsDialog()
        {
            InitializeComponent();

            // The button images are set after InitializeComponent, so they replace whatever the
            // designer assigned.
            Cancel.Image = ResourcesEx.cancel;
            Ok.Image = ResourcesEx.accept;
        }
        /// <summary>
        /// This must run before LoadPatternsToList, because ListFill reads mDocument and mSelected.
        /// When Selected is non-null, the document, parent and selection are stored and the buttons
        /// keep their designer text and visibility.
        /// </summary>
        private void InitializeExtra(vdDocument Document, System.Windows.Forms.Control parent, vdHatchPattern Selected)
        {
 
            // A null Selected puts the dialog in browse-only mode: OK is hidden, Cancel reads
            // "Close", and the parent control is not stored.
            if (Selected == null)
            {
                mDocument = Document;
                mSelected = null;
                Ok.Visible = false;
                Cancel.Text = "Close";
                return;
            }
 
            mDocument = Document;
            mParentControl = parent;
            mSelected = Selected;
 

        }
        /// <summary>
        /// Columns and items are cleared first, so a second call, as from Import, replaces the list
        /// rather than adding to it.
        /// </summary>
        private void LoadPatternsToList()
        {
            lsthatchpatterns.Columns.Clear();
            lsthatchpatterns.Items.Clear();
            lsthatchpatterns.Select();
            ListInitialize();
            ListFill();
            return;
        }

        /// <summary>
        /// Creates the dialog through the shared dialog factory, loads the list and shows it
        /// modally. After it closes, the final size is stored in the static vdFormSize, so every
        /// instance shares it. The caller reads finalSelected from the returned dialog.
        /// </summary>
        public static GetHatchPatternsDialog Show(vdDocument Document, System.Windows.Forms.Control parent, MiviTro.Professional.vdPrimaries.vdHatchPattern Selected)
        {
            var dlg = FenberelDialogs.getDialogRes(typeof(GetHatchPatternsDialog), Document) as GetHatchPatternsDialog;
            dlg.InitializeExtra(Document, parent, Selected);
            dlg.LoadPatternsToList();
            FenberelDialogs.ShowDialog(dlg, Document, parent);
            // The size is read after ShowDialog returns, so it is the size the user left the
            // dialog at.
            vdFormSize = new System.Drawing.Size(dlg.Width, dlg.Height);
            return dlg;
        }
        /// <summary>
        /// Each item's Tag holds its vdHatchPattern, which DrawItem and Ok_Click read back.
        /// BeginUpdate and EndUpdate hold off repainting until the fill is complete.
        /// </summary>
        private void ListFill()
        {
            lsthatchpatterns.BeginUpdate();

            // Deleted patterns and those hidden from forms are skipped, so list items do not map
            // one-to-one onto HatchPatterns.
            foreach (vdHatchPattern hatch in mDocument.HatchPatterns)
            {
                if (hatch.Deleted == true || hatch.VisibleOnForms == false) continue;
                ListViewItem item = new ListViewItem();
                // The item keeps an empty name and text, because DrawItem draws the pattern name
                // from the Tag.
                item.Name = "";
                item.Tag = hatch;
                //cacluate tooltip
                Matrix mat = new Matrix();
                // Each pattern line's offset is rotated by minus its angle, so y becomes the
                // spacing perpendicular to the line. The smallest such spacing sets the preview
                // scale.
                double min = double.MaxValue;
                // For a line at angle 0 the offset is not rotated, so an offset of (0, 0.125)
                // gives a spacing of 0.125. The scale is then 10 / 0.125 = 80.
                foreach (var pat in hatch.PatternLines)
                {
                    gPoint pt = new gPoint(pat.Offset);
                    mat.IdentityMatrix();
                    mat.RotateZMatrix(-pat.Angle);
                    pt = mat.Transform(pt);
                    min = Math.Min(min, Math.Abs(pt.y));
                }
                double dT;
                // dT scales the tightest line spacing to about 10 units. For example, a minimum
                // spacing of 0.5 gives a scale of 20. A zero spacing, or a pattern with no lines
                // (min stays MaxValue), gives 1 or a tiny value instead of a division by zero.
                if (min != 0)
                {
                    dT = 10 / min;
                }
                else
                {
                    dT = 1;
                }
                // The tooltip text carries the preview scale into DrawItem, which parses it back
                // with the same number format. Both sides must use the same format or the parse
                // fails.
                item.ToolTipText = dT.ToString(MiviTro.Serialize.Activator.GetNumberFormat());

                // Patterns are matched by name, not by reference, so the current selection is
                // found even when it is a different instance.
                if (mSelected != null && hatch.Name == mSelected.Name)
                {
                    item.Selected = true;
                }
                lsthatchpatterns.Items.Add(item);
            }
            lsthatchpatterns.EndUpdate();
        }


        /// <summary>
        /// With OwnerDraw on, DrawItem paints every item. The image list holds no images, and its
        /// 57 by 119 size is what sets the item bounds passed to DrawItem in the default large-icon
        /// view.
        /// </summary>
        private void ListInitialize()
        {
            //To be able to draw each listviewitem.
            lsthatchpatterns.OwnerDraw = true;
            ImageList imageList = new ImageList();
            imageList.ImageSize = new System.Drawing.Size(57, 119);

            lsthatchpatterns.LargeImageList = imageList;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // MultiSelect is off in the designer, so at most one item can be selected and item
            // zero is the one chosen.
            lsthatchpatterns.Select();
            if (lsthatchpatterns.SelectedItems.Count != 0)
            {
                ListViewItem item = lsthatchpatterns.SelectedItems[0];
                finalSelected = item.Tag as vdHatchPattern;
            }
            else
            {
                finalSelected = mSelected;
            }
            this.Close();
            // DialogResult is set after Close(). The modal loop reads it once the handler returns.
            this.DialogResult = DialogResult.OK;
        }

        private void Cancel_Click(object sender, System.EventArgs e)
        {
            lsthatchpatterns.Select();
            // Clearing the field makes Cancel, including Esc through CancelButton, return null to
            // the caller even if OK had set it earlier.
            finalSelected = null;
            this.Close();
            this.DialogResult = DialogResult.Cancel;
        }
        private void lsthatchpatterns_MouseUp(object sender, MouseEventArgs e)
        {
            // Only the focus flag of the clicked item is cleared. Its selection is left as it is.
            ListViewItem item = lsthatchpatterns.GetItemAt(e.X, e.Y);
            if (item != null)
            {
                item.Focused = false;
            }

        }

        /// <summary>
        /// This is static, so all instances read and write the same size that Show stores.
        /// </summary>
        public static System.Drawing.Size vdFormSize
        {
            get
            {
                return mvdFormSize;
            }
            set
            {
                mvdFormSize = value;
            }
        }

        private void butImport_Click(object sender, EventArgs e)
        {
            if (mDocument == null) return;
            OpenFileDialog dlg = new OpenFileDialog();
            // The filter allows only files with the .pat extension.
            dlg.Filter = "Pat Files(*.pat)|*.pat||";
            var res = dlg.ShowDialog();
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                // Loads the .pat file into the document's own pattern collection, then rebuilds
                // the whole list so the new patterns appear.
                mDocument.HatchPatterns.Load(dlg.FileName, true);
                LoadPatternsToList();
            }
        }

        /// <summary>
        /// This runs once per item each time the list repaints. It paints the background and the
        /// name first, then renders the preview into a bitmap the size of the item bounds and
        /// copies that bitmap over the tile.
        /// </summary>
        private void lsthatchpatterns_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            vdHatchPattern hatchpattern = e.Item.Tag as vdHatchPattern;

            Rectangle rect = e.Bounds;

            vdGdiPenStyle iPen = new vdGdiPenStyle();
            // The solid line type makes both the hatch lines and the outline draw as continuous
            // strokes.
            iPen.LineType = mDocument.LineTypes.Solid.GetgrLineType();

            SolidBrush backBrush;
            Brush drawTextBrush;
            Point drawPoint = new Point();
            Rectangle backRect;

            // The highlighted look is used only when a selection was passed in. In browse-only
            // mode, selected items still draw with the normal colours.
            if (mSelected == null || e.Item.Selected == false)
            {
                iPen.color = Color.Black;
                backBrush = new SolidBrush(Color.White);
                // The bottom 15 pixels are left out of the background.
                backRect = new Rectangle(rect.Location.X, rect.Location.Y, rect.Width, rect.Height - 15);
                drawPoint = rect.Location;
                drawPoint.X += 20;
                drawTextBrush = drawBrushblack;
            }
            else
            {
                iPen.color = Color.White;
                backBrush = new SolidBrush(Color.Blue);
                backRect = new Rectangle(rect.Location.X, rect.Location.Y, rect.Width, rect.Height - 15);
                drawPoint = rect.Location;
                drawPoint.X += 20;
                drawTextBrush = drawBrushwhite;
            }
            e.Graphics.FillRectangle(backBrush, backRect);
            e.Graphics.DrawString(hatchpattern.Name, drawFont, drawTextBrush, drawPoint);
           

            //Draw Image
            Bitmap bmp = new Bitmap(rect.Width, rect.Height);
            vdRender mRender = new vdrawglRender(null);
            mRender.graphics = Graphics.FromImage(bmp);
            mRender.MemoryBitmap = bmp;
            mRender.UpperLeft = new Point();
            mRender.Width = rect.Width;
            mRender.Height = rect.Height;
            // The view is centred on the bitmap and its size is set to the bitmap's pixel height,
            // so drawing coordinates follow the tile's dimensions.
            mRender.ViewCenter = new gPoint(rect.Width / 2.0, rect.Height / 2.0);
            mRender.ViewSize = rect.Height;
            mRender.Init();
            mRender.StartDraw(false);

            // If StartDraw did not start, nothing is rendered, but the empty bitmap is still
            // copied onto the tile below.
            if (mRender.Started)
            {
                 Box box = new Box();
                // The outline is the clip area shrunk by 20 units on each side, so the hatch sits
                // inside the tile with a margin.
                double off = 20;
                box.AddPoint(new gPoint(mRender.ClipBounds.Xmin, mRender.ClipBounds.Ymin + off));
                box.AddPoint(new gPoint(mRender.ClipBounds.Xmax, mRender.ClipBounds.Ymax - off));
                box.AddWidth(-off);

                points = new gPoints();

                points.AddRange(box);


                // The closed outline becomes the hatch boundary, so the pattern fills only the
                // inner box.
                pl = new grPLine(points);


                grHatch grH = new grHatch();
                grH.Childs.AddItem(pl);

                grPattern grpat = new grPattern();
                // The pattern lines are cloned so the scaling below changes only the preview copy,
                // not the document's pattern.
                grpat._patterns = (grPatternLines)hatchpattern.PatternLines.Clone();
                grpat.Name = hatchpattern.Name;
                if (grpat != null)
                    grH._pattern = grpat;
                // Scales the cloned lines by the factor that ListFill stored in the tooltip.
                grH._pattern._patterns.Transform(0, double.Parse(e.Item.ToolTipText, MiviTro.Serialize.Activator.GetNumberFormat()));


                // The pen pushed here applies to both the hatch and the outline. It is popped
                // before EndDraw, so the render's pen stack is left as it was.
                mRender.PushPenstyle(iPen);
                grH.Draw(mRender);
                // Draws the boundary over the hatch in the same pen.
                mRender.DrawPLine(null, points);
                mRender.PopPenstyle();

                mRender.EndDraw();
            }
            // The Graphics created over bmp is released and the renderer's references are cleared
            // before bmp is copied onto the list.
            mRender.graphics.Dispose();
            mRender.graphics = null;
            mRender.MemoryBitmap = null;
            // The bitmap is copied at the item's top-left corner, so it lies over the background
            // and the name drawn above.
            e.Graphics.DrawImageUnscaled(bmp, rect.Location);

        }



        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup. Ok is the AcceptButton and Cancel is the CancelButton, so Enter runs
        /// Ok_Click and Esc runs Cancel_Click. Cancel also carries DialogResult.Cancel on its own.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetHatchPatternsDialog));
            this.Cancel = new System.Windows.Forms.Button();
            this.Ok = new System.Windows.Forms.Button();
            this.htchPttrns = new System.Windows.Forms.GroupBox();
            this.lsthatchpatterns = new MiviTro.Professional.Dialogs.vdInternalListView();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.butImport = new System.Windows.Forms.Button();
            this.htchPttrns.SuspendLayout();
            this.SuspendLayout();
            // 
            // Cancel
            // 
            this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Cancel.AutoSize = true;
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.Cancel.Location = new System.Drawing.Point(356, 485);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(70, 25);
            this.Cancel.TabIndex = 30;
            this.Cancel.Text = "Cancel";
            this.Cancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.Cancel, "Cancel selection and exit dialog");
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // Ok
            // 
            this.Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Ok.AutoSize = true;
            this.Ok.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Ok.Location = new System.Drawing.Point(280, 485);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(70, 25);
            this.Ok.TabIndex = 20;
            this.Ok.Text = "OK";
            this.formToolTip.SetToolTip(this.Ok, "Select current pattern and exit dialog");
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // htchPttrns
            // 
            this.htchPttrns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.htchPttrns.Controls.Add(this.lsthatchpatterns);
            this.htchPttrns.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.htchPttrns.Location = new System.Drawing.Point(12, 12);
            this.htchPttrns.Name = "htchPttrns";
            this.htchPttrns.Size = new System.Drawing.Size(420, 467);
            this.htchPttrns.TabIndex = 9;
            this.htchPttrns.TabStop = false;
            this.htchPttrns.Text = "Hatch Patterns";
            // 
            // lsthatchpatterns
            // 
            this.lsthatchpatterns.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.lsthatchpatterns.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lsthatchpatterns.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lsthatchpatterns.HideSelection = false;
            this.lsthatchpatterns.Location = new System.Drawing.Point(6, 19);
            this.lsthatchpatterns.MultiSelect = false;
            this.lsthatchpatterns.Name = "lsthatchpatterns";
            this.lsthatchpatterns.OwnerDraw = true;
            this.lsthatchpatterns.ShowGroups = false;
            this.lsthatchpatterns.Size = new System.Drawing.Size(408, 442);
            this.lsthatchpatterns.TabIndex = 10;
            this.lsthatchpatterns.TileSize = new System.Drawing.Size(1, 1);
            this.lsthatchpatterns.UseCompatibleStateImageBehavior = false;
            this.lsthatchpatterns.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.lsthatchpatterns_DrawItem);
            this.lsthatchpatterns.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lsthatchpatterns_MouseUp);
            // 
            // butImport
            // 
            this.butImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.butImport.AutoSize = true;
            this.butImport.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butImport.Image")));
            this.butImport.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butImport.Location = new System.Drawing.Point(12, 478);
            this.butImport.Name = "butImport";
            this.butImport.Size = new System.Drawing.Size(70, 38);
            this.butImport.TabIndex = 31;
            this.butImport.Text = "Import";
            this.butImport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butImport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.formToolTip.SetToolTip(this.butImport, "Select current pattern and exit dialog");
            this.butImport.UseVisualStyleBackColor = true;
            this.butImport.Click += new System.EventHandler(this.butImport_Click);
            // 
            // GetHatchPatternsDialog
            // 
            this.AcceptButton = this.Ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(444, 522);
            this.Controls.Add(this.butImport);
            this.Controls.Add(this.htchPttrns);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.Cancel);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(325, 280);
            this.Name = "GetHatchPatternsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Hatch Pattern";
            this.htchPttrns.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }

}

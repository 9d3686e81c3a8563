/*
 * Edits the document's multiline styles in a modal dialog. The left side lists style names, the
 * right side shows the selected style's flags, end angles, description and line elements, and a
 * rendered sample sits below. Show drives one session: InitializeExtra opens an undo group,
 * LoadDialog fills the list, and FormClosed closes the group, then undoes it on Cancel or flushes
 * the last control values on OK. Style-level values stay in the controls until FormToStyle copies
 * them back, which happens on a selection change, in the checkbox and angle handlers, and in the
 * Rename and Current buttons. Element edits are written straight to the picked element object.
 * After each change, UpdatePreview draws a temporary three-vertex multiline that uses the selected
 * style.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

using System.Security.Permissions;
using System.Drawing.Imaging;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Resources;

namespace MiviTro.Professional.Dialogs
{
    /// <summary>
    /// The form keeps its state in four instance fields: the document, the index of the style whose
    /// control values are not yet written back, the element picked in the element list, and a guard
    /// flag that mutes the change handlers while controls are being filled.
    /// </summary>
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust"), UIPermission(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
    public class frmMultilineStyles : System.Windows.Forms.Form
    {
        protected System.Windows.Forms.Button butCancel;
        protected System.Windows.Forms.Button butOk;
        protected System.Windows.Forms.ListBox listMultistyles;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label labActiveStyle;
        protected System.Windows.Forms.Button butAdd;
        protected System.Windows.Forms.Button butRemove;
        protected System.Windows.Forms.Button butCurrent;
        protected System.Windows.Forms.GroupBox groupSelected;
        protected System.Windows.Forms.GroupBox groupPreview;
        /// <summary>
        /// Receives a new bitmap from UpdatePreview after each style or element change and after
        /// each resize.
        /// </summary>
        protected System.Windows.Forms.PictureBox picPreview;
        /// <summary>
        /// Read-only in the designer, so a name can only change through the Rename button.
        /// </summary>
        protected System.Windows.Forms.TextBox textName;
        protected System.Windows.Forms.Label labDescription;
        protected System.Windows.Forms.Label labName;
        protected System.Windows.Forms.TextBox textDescription;
        protected System.Windows.Forms.Button butRename;
        protected System.Windows.Forms.Label labend;
        protected System.Windows.Forms.Label labStart;
        protected System.Windows.Forms.CheckBox checkLineEnd;
        protected System.Windows.Forms.CheckBox checkLineStart;
        protected System.Windows.Forms.Label labLine;
        protected System.Windows.Forms.CheckBox checkInnerArcsEnd;
        protected System.Windows.Forms.CheckBox checkInnerArcsStart;
        protected System.Windows.Forms.Label labInnerArc;
        protected System.Windows.Forms.CheckBox checkOuterArcEnd;
        protected System.Windows.Forms.CheckBox checkOuterArcStart;
        protected System.Windows.Forms.Label labOuterArc;
        protected System.Windows.Forms.CheckBox checkMiters;
        protected System.Windows.Forms.Label labMiters;
        protected System.Windows.Forms.Label labFillColor;
        /// <summary>
        /// Clickable swatch that opens the hatch dialog. What it shows is drawn by
        /// imgFillColor_Paint over its BackColor.
        /// </summary>
        protected System.Windows.Forms.PictureBox imgFillColor;
        protected System.Windows.Forms.CheckBox checkFill;
        protected System.Windows.Forms.Label labStartAngle;
        protected System.Windows.Forms.TextBox textStartAngle;
        protected System.Windows.Forms.TextBox textEndAngle;
        protected System.Windows.Forms.Label labEndAngle;
        /// <summary>
        /// Owner-drawn element list. The Tag of each row holds its element, and DrawSubItem paints
        /// every cell from that object.
        /// </summary>
        protected vdInternalListView lstElements;
        protected System.Windows.Forms.GroupBox groupElement;
        protected System.Windows.Forms.TextBox textOffset;
        protected System.Windows.Forms.Label labOffset;
        protected System.Windows.Forms.Button butLineweight;
        protected System.Windows.Forms.Button butLinetype;
        protected System.Windows.Forms.Button butColor;
        protected System.Windows.Forms.Button butRemoveElement;
        protected System.Windows.Forms.Button butAddElement;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.Label label6;
        protected System.Windows.Forms.Label label5;
        protected System.Windows.Forms.Label label4;
        protected System.Windows.Forms.Label label3;
        protected System.Windows.Forms.Label label7;
        protected System.Windows.Forms.ToolTip formToolTip;



        ///////////////////////////////////////////////////////////////////////////////////////
        //class variables
        ///////////////////////////////////////////////////////////////////////////////////////
        MiviTro.Professional.vdObjects.vdDocument mDoc = null;
        /// <summary>
        /// Index of the style whose edits are still only in the form controls. On the next
        /// selection change, FormToStyle writes those controls back into that style, so this must
        /// be set after LoadProperties and not before.
        /// </summary>
        private int PreviousSelectedStyle = -1;
        /// <summary>
        /// While false, the handlers for the checkboxes, angle boxes, offset box and fill swatch
        /// return at once. LoadProperties clears it while it fills the controls, so that setting
        /// them does not write half-loaded values back into the style.
        /// </summary>
        private bool CallUpdatePreviewEvents = true;
        /// <summary>
        /// The element currently picked in lstElements. The color, linetype, lineweight, offset and
        /// remove actions work on this element. LoadElement sets it and LoadElement(null) clears
        /// it.
        /// </summary>
        private vdMultilineStyleElement SelectedElement;

        #region Static Usefull Functions

        ///////////////////////////////////////////////////////////////////////////////////////
        //static functions
        ///////////////////////////////////////////////////////////////////////////////////////

        public static Size vdFormSize
        {
            get { return mvdFormSize; }
            set { mvdFormSize = value; }
        }
        /// <summary>
        /// The fixed font for the owner-drawn column headers and cells. It is static, so every
        /// instance of the dialog shares it.
        /// </summary>
        static System.Drawing.Font mFont = new System.Drawing.Font("Microsoft Sans Serif", (float)8.25, System.Drawing.FontStyle.Regular);
        /// <summary>
        /// Holds (-1, -1) until the first dialog closes. Show then stores the last width and height
        /// here.
        /// </summary>
        static Size mvdFormSize = new Size(-1, -1);

        /// <summary>
        /// This shows the dialog modally. On OK, every multiline in the document, nested ones
        /// included, is updated and invalidated so that it picks up the edited styles. The form
        /// size is kept in a static field on either result.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(vdDocument Document)
        {
            // InitializeExtra stores the document and opens the undo group, and LoadDialog needs
            // that document to fill the list. The two calls must stay in this order, otherwise
            // LoadDialog returns at once and the list stays empty.
            frmMultilineStyles dg = FenberelDialogs.getDialogRes(typeof(frmMultilineStyles), Document) as frmMultilineStyles;
            dg.InitializeExtra(Document);
            dg.LoadDialog();
            // ShowDialog blocks until the form closes. By the time it returns, FormClosed has
            // already undone the session on Cancel, or written the selected style's controls back
            // on OK.
            DialogResult dr = FenberelDialogs.ShowDialog(dg, Document, Document.ActiveActionControl);
            if (dr == DialogResult.OK)
            {
                // SetUnRegisterDocument attaches the temporary selection to the document without
                // adding it to the document's selection collection.
                vdSelection sel = new vdSelection("tmp");
                sel.SetUnRegisterDocument(Document);

                vdFilterObject filter = new vdFilterObject();
                filter.NestedObjects = true;
                filter.Types.Add("vdMultiline");
                // The filter is applied through the temporary selection, so the figures are
                // gathered without touching the document's own selection collection.
                sel.FilterSelect(filter);

                foreach (MiviTro.Professional.vdPrimaries.vdFigure ent in sel)
                {
                    // Update and Invalidate are called on each figure, and the document is redrawn
                    // once afterwards instead of once per figure.
                    ent.Update();
                    ent.Invalidate();
                }
                Document.Redraw(false);
            }
            vdFormSize = new Size(dg.Width,dg.Height);

            return dr;
        }

        #endregion 

        public frmMultilineStyles()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The button icons are set after InitializeComponent because the buttons only exist
            // once it has run.
            butLineweight.Image = Resources.ResourcesEx.penwidth;
            butRemoveElement.Image = Resources.ResourcesEx.erase;
            butLinetype.Image = Resources.ResourcesEx.line_types;
            butAddElement.Image = Resources.ResourcesEx.add;
            butColor.Image = Resources.ResourcesEx.color_picker;
            butCancel.Image = Resources.ResourcesEx.cancel;
            butRename.Image = Resources.ResourcesEx.edit;
            butCurrent.Image = Resources.ResourcesEx.accept;
            butRemove.Image = Resources.ResourcesEx.erase;
            butAdd.Image = Resources.ResourcesEx.add;
            butOk.Image = Resources.ResourcesEx.accept;
        }

        private void frmMultilineStyles_Load(object sender, System.EventArgs e)
        {
            // The columns are rebuilt on every Load, so the list has exactly four columns in the
            // order DrawSubItem switches on: 0 offset, 1 color, 2 linetype, 3 lineweight. The
            // header text comes from the globalized dictionary, while the column keys stay fixed.
            lstElements.Columns.Clear();
            lstElements.Columns.Add("Offset", GlobalizedDictionary.Dictionary["Offset"], 65, HorizontalAlignment.Left, -1);
            lstElements.Columns.Add("Color", GlobalizedDictionary.Dictionary["Color"], 100, HorizontalAlignment.Left, -1);
            lstElements.Columns.Add("Linetype", GlobalizedDictionary.Dictionary["Linetype"], 100, HorizontalAlignment.Left, -1);
            lstElements.Columns.Add("Lineweight", GlobalizedDictionary.Dictionary["Lineweight"], 100, HorizontalAlignment.Left, -1);
        }

        public void InitializeExtra(vdDocument doc)
        {
            // Every other method reads the document from here. With a null document nothing is
            // recorded and every handler returns early.
            mDoc = doc;
            if (mDoc == null)
                return;

            // PushEnable(true) forces undo recording on around the opening of the group, whatever
            // state the caller left it in. Everything the dialog changes between here and
            // FormClosed falls into this one group, which the Cancel path undoes as a whole.
            mDoc.UndoHistory.PushEnable(true);
            mDoc.UndoHistory.StoreUndoGroup(true);
            // This stores the form's Text so the group holds at least one entry before any style
            // edit happens.
            mDoc.UndoHistory.Store(this, "Text", this.Text);
            mDoc.UndoHistory.PopEnable();
        }
        public void LoadDialog()
        {
            if (mDoc == null)
                return;

            // The active name is read before the list is rebuilt. If the active style is hidden or
            // deleted, lstSelect finds no match and selects the first item.
            string StyleName = mDoc.ActiveMultiLineStyle.Name;
            listMultistyles.Items.Clear();
            // Deleted styles stay in the collection and are skipped here, as are styles hidden
            // from forms. The list item text is the only link back to a style, so every handler
            // finds the style again with FindName.
            foreach (vdMultilineStyle ms in mDoc.MultilineStyles)
            {
                if (!ms.Deleted)
                    if (ms.VisibleOnForms)
                        listMultistyles.Items.Add(ms.Name);

            }

            // If every style is deleted or hidden from forms, the Standard style is listed anyway
            // so that the list is never empty.
            if (listMultistyles.Items.Count < 1)
            {
                vdMultilineStyle MlStyle = mDoc.MultilineStyles.Standard;

                listMultistyles.Items.Add(MlStyle.Name);
                labActiveStyle.Text = mDoc.MultilineStyles.Standard.Name;
            }
            else
            {
                // The label shows the document's active style name even when that style was
                // filtered out of the list.
                labActiveStyle.Text = StyleName;
            }
            lstSelect(StyleName);
        }

        private void lstSelect(string name)
        {
            // LoadDialog always adds at least one name before it calls here, so only a call from
            // another handler can find the list empty.
            if (listMultistyles.Items.Count < 1)
                return;

            // An exact, case-sensitive match is required. If nothing matches, index 0 is selected.
            // Setting SelectedIndex raises SelectedIndexChanged, which loads the properties.
            int i = 0;
            int toSelect = 0;
            // For example, with the items Standard, Walls and Pipes and the name "walls", no item
            // matches and Standard at index 0 is chosen.
            foreach (string s in listMultistyles.Items)
            {
                if (s.Equals(name))
                {
                    toSelect = i;
                    break;
                }
                i++;
            }
            listMultistyles.SelectedIndex = toSelect;
        }

        private void LoadProperties(vdMultilineStyle style)
        {
            if (mDoc == null)
                return;
            if (style == null)
            {
                CallUpdatePreviewEvents = false;
                // With no style, the property group and the style buttons are disabled. The
                // element list and the angle boxes are left as they were, because only the
                // controls named below are reset.
                groupSelected.Enabled = false;
                butRename.Enabled = false;
                butRemove.Enabled = false;
                butCurrent.Enabled = false;

                textDescription.Text = "";
                textName.Text = "";
                checkMiters.Checked = false;
                checkInnerArcsEnd.Checked = false;
                checkInnerArcsStart.Checked = false;
                checkOuterArcEnd.Checked = false;
                checkOuterArcStart.Checked = false;
                checkLineEnd.Checked = false;
                // With no style loaded, the reset leaves only the start line checked.
                checkLineStart.Checked = true;
                checkFill.Checked = false;
                imgFillColor.BackColor = Color.Empty;
                imgFillColor.Refresh();
                CallUpdatePreviewEvents = true;
            }
            else
            {
                CallUpdatePreviewEvents = false;
                groupSelected.Enabled = true;
                butRemove.Enabled = true;
                butRename.Enabled = true;
                butCurrent.Enabled = true;

                textDescription.Text = style.Description;
                textName.Text = style.Name;
                // Each flag bit maps to one checkbox. Setting Checked here raises EventCall or
                // checkFill_CheckedChanged, and both return at once while the guard is false.
                if ((style.Flags & VdMultilineFlags.DisplayMiters) != 0)
                    checkMiters.Checked = true;
                else
                    checkMiters.Checked = false;
                if ((style.Flags & VdMultilineFlags.End_Inner_Arc) != 0)
                    checkInnerArcsEnd.Checked = true;
                else
                    checkInnerArcsEnd.Checked = false;

                if ((style.Flags & VdMultilineFlags.Start_Inner_Arc) != 0)
                    checkInnerArcsStart.Checked = true;
                else
                    checkInnerArcsStart.Checked = false;

                if ((style.Flags & VdMultilineFlags.End_Outer_Arc) != 0)
                    checkOuterArcEnd.Checked = true;
                else
                    checkOuterArcEnd.Checked = false;

                if ((style.Flags & VdMultilineFlags.Start_Outer_Arc) != 0)
                    checkOuterArcStart.Checked = true;
                else
                    checkOuterArcStart.Checked = false;

                if ((style.Flags & VdMultilineFlags.End_Square_Line) != 0)
                    checkLineEnd.Checked = true;
                else
                    checkLineEnd.Checked = false;
                if ((style.Flags & VdMultilineFlags.Start_Square_Line) != 0)
                    checkLineStart.Checked = true;
                else
                    checkLineStart.Checked = false;

                if ((style.Flags & VdMultilineFlags.Fill_on) != 0)
                    checkFill.Checked = true;
                else
                    checkFill.Checked = false;
                // While the guard is false, imgFillColor_Paint returns without drawing. This
                // Refresh therefore shows the plain BackColor until the swatch is painted again
                // after the guard is set back.
                imgFillColor.BackColor = style.FillColor.AsSystemColor();
                imgFillColor.Refresh();
                // The angles are formatted through the document's angle units. FormToStyle reads
                // them back with AngleFromString from the same units.
                textStartAngle.Text = mDoc.aunits.FormatAngle(style.StartAngle);
                textEndAngle.Text = mDoc.aunits.FormatAngle(style.EndAngle);


                // The element list is rebuilt with every row OFF and no element picked, so the
                // offset box and the element buttons start out disabled.
                LoadElements(style, true, null);
                LoadElement(null);

                CallUpdatePreviewEvents = true;
            }

            // The preview is redrawn on both paths. For a null style, UpdatePreview returns early
            // because no list item is selected.
            UpdatePreview();
        }


        private void LoadElements(vdMultilineStyle style, bool SetSelected, vdMultilineStyleElement SelectNew)
        {

            // Rows follow the order of style.Elements. Each row is named by its element's Id and
            // refers to the element itself through Tag.
            lstElements.Items.Clear();
            foreach (vdMultilineStyleElement el in style.Elements)
            {
                // The subitem texts are placeholders that are never shown, because DrawSubItem
                // paints each cell from the element in Tag. lstElements_MouseDown compares against
                // these exact strings to tell a real cell from empty space, so the two places must
                // stay in step.
                ListViewItem line = new ListViewItem(new string[] { "offset", "color", "linetype", "lineweight" }, -1);
                line.Name = el.Id.ToString();
                line.Tag = el;
                // ToolTipText is reused as the selection marker, "ON" or "OFF", which DrawSubItem
                // and MouseDown read. When SetSelected is false it stays empty, and such a row can
                // never be picked by a click, because MouseDown only acts on "OFF".
                if (SetSelected)
                    line.ToolTipText = "OFF";
                // Equals(null) is false for every element, so passing null leaves all rows "OFF".
                if (el.Equals(SelectNew))
                    line.ToolTipText = "ON";


                lstElements.Items.Add(line);
            }

        }

        private void FormToStyle(vdMultilineStyle style)
        {

            if (mDoc == null)
                return;

            if (style == null)
                return;

            // The flags are rebuilt from scratch, so any flag bit without a checkbox here is
            // cleared from the style.
            VdMultilineFlags flags = VdMultilineFlags.None;
            if (checkMiters.Checked)
                flags |= VdMultilineFlags.DisplayMiters;
            if (checkInnerArcsEnd.Checked)
                flags |= VdMultilineFlags.End_Inner_Arc;
            if (checkInnerArcsStart.Checked)
                flags |= VdMultilineFlags.Start_Inner_Arc;
            if (checkLineEnd.Checked)
                flags |= VdMultilineFlags.End_Square_Line;
            if (checkLineStart.Checked)
                flags |= VdMultilineFlags.Start_Square_Line;
            if (checkOuterArcEnd.Checked)
                flags |= VdMultilineFlags.End_Outer_Arc;
            if (checkOuterArcStart.Checked)
                flags |= VdMultilineFlags.Start_Outer_Arc;
            if (checkFill.Checked)
                flags |= VdMultilineFlags.Fill_on;
            // Fill_on, among others, is written through here. checkFill_CheckedChanged relies on
            // this call to turn on filling.
            style.Flags = flags;


            // If the angle text does not parse, the angle falls back to 90, whatever the text
            // held.
            double a = 90.0;
            try
            {
                a = mDoc.aunits.AngleFromString(textStartAngle.Text);

            }
            catch
            {
                a = 90;
            }
            // Both angles and the description are written on every call, even when only one
            // checkbox changed.
            style.StartAngle = a;

            double b = 90.0;
            try
            {
                b = mDoc.aunits.AngleFromString(textEndAngle.Text);
            }
            catch
            {
                b = 90;
            }

            style.EndAngle = b;
            // The description is only copied here. textDescription has no change handler, so typed
            // text reaches the style on the next flush: a selection change, Rename, Current, a
            // checkbox or angle edit, or OK.
            style.Description = textDescription.Text;

        }
        private void butCancel_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes the modal form. The designer also gives butCancel
            // DialogResult.Cancel and makes it the CancelButton, so Escape takes the same path
            // into FormClosed.
            DialogResult = DialogResult.Cancel;
        }

        private void butOk_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes the form. FormClosed then writes the selected style's
            // control values back before Show refreshes the multilines.
            DialogResult = DialogResult.OK;
        }

        private void butAdd_Click(object sender, System.EventArgs e)
        {

            if (mDoc == null)
                return;

            // An empty answer from the input box cancels the add.
            string name = frmInputText.Show("New Multiline Style", "Name", "", this);
            if (name == "")
                return;


            // FindName searches the whole collection, deleted styles included, which is why the
            // Deleted flag is tested in both branches below.
            vdMultilineStyle ns = mDoc.MultilineStyles.FindName(name);
            if ((ns != null) && (!ns.Deleted))
            {
                MessageBox.Show(GlobalizedDictionary.Dictionary["Multiline Style Name Must Be Unique"]);
                return;
            }
            // A deleted style with the same name is revived with its old settings instead of a new
            // one being added. This keeps the names in the collection unique.
            if ((ns != null) && (ns.Deleted))
            {
                ns.Deleted = false;
            }
            else
            {
                // Add returns the new collection entry. setDocumentDefaults then fills in its
                // settings before the name is set again and the two default elements are added.
                vdMultilineStyle mlstyle = (vdMultilineStyle)mDoc.MultilineStyles.Add(name);
                // A new style starts with two elements at +0.5 and -0.5, giving a two-line band
                // one unit wide.
                mlstyle.SetUnRegisterDocument(mDoc);
                mlstyle.setDocumentDefaults();
                mlstyle.Name = name;
                vdMultilineStyleElement element = new vdMultilineStyleElement();
                element.Offset = 0.5;
                mlstyle.Elements.Add(element);
                element = new vdMultilineStyleElement();
                element.Offset = -0.5;
                mlstyle.Elements.Add(element);

                // Update runs once both elements are in place.
                mlstyle.Update();
            }
            
            // The name is appended to the end of the list without a full LoadDialog. lstSelect
            // then selects it, which first writes back the style shown until now.
            listMultistyles.Items.Add(name);
            lstSelect(name);

        }

        private void butRename_Click(object sender, System.EventArgs e)
        {
            if (mDoc == null)
                return;

            if (listMultistyles.SelectedItem == null)
                return;
            // The list item text is the only link to the style, so the style is found again by
            // name.
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;

            string newName = frmInputText.Show("New Multiline Style", "Name", ml.Name, this);

            // An empty answer leaves the style and the list unchanged.
            if (newName == "")
                return;
            try
            {
                // The rename happens before FormToStyle so that the rename can fail and return
                // without flushing anything. Renaming is only possible through this button, since
                // textName is read-only.
                ml.Name = newName;
            }
            catch (CannotRenameException ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }

            //maybe the style changed
            FormToStyle(ml);

            // LoadDialog reselects the active style. lstSelect then explicitly picks the renamed
            // one, which may not be the active style.
            LoadDialog();
            lstSelect(newName);
        }

        private void butRemove_Click(object sender, System.EventArgs e)
        {
            if (mDoc == null)
                return;

            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            // The same name lookup as in the other style buttons. A name that is no longer found
            // stops the removal silently.
            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;
            try
            {
                // This toggles the flag. Because LoadDialog lists only styles that are not
                // deleted, the toggle can only delete from here.
                ml.Deleted = !ml.Deleted;
            }
            catch (CannotDeleteException ex)
            {
                MessageBox.Show(ex.Message);
                return;

            }
            // The list is rebuilt without the removed name. The selection goes back to the active
            // style, or to the first item if the active style was the one removed.
            LoadDialog();
        }

        private void butCurrent_Click(object sender, System.EventArgs e)
        {
            if (mDoc == null)
                return;
            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;
            // The active style is changed before the reload, so that LoadDialog shows the new name
            // in labActiveStyle.
            mDoc.ActiveMultiLineStyle = ml;

            //maybe the style changed
            FormToStyle(ml);

            // LoadDialog rebuilds the list and reselects the style that has just become active.
            LoadDialog();
        }

        private void butAddElement_Click(object sender, System.EventArgs e)
        {

            if (mDoc == null)
                return;
            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;
            // The new element gets the default values of vdMultilineStyleElement. It is added to
            // the style at once and shown as the picked row.
            vdMultilineStyleElement el = new vdMultilineStyleElement();
            ml.Elements.Add(el);
            // LoadElements marks the new row ON, and LoadElement makes it the SelectedElement. The
            // color, linetype, lineweight and offset controls then act on it right away.
            LoadElements(ml, true, el);
            LoadElement(el);
        }

        private void butRemoveElement_Click(object sender, System.EventArgs e)
        {
            if (mDoc == null)
                return;
            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;
            if (SelectedElement == null)
                return;

            // The element is removed from the style directly. The list is then rebuilt with
            // nothing picked, which disables the element controls until another row is clicked.
            ml.Elements.RemoveItem(SelectedElement);

            LoadElements(ml, true, null);
            LoadElement(null);
        }

        private void butColor_Click(object sender, System.EventArgs e)
        {
            if (mDoc == null)
                return;

            if (SelectedElement == null)
                return;

            // A clone is edited so that cancelling the color dialog leaves the element untouched.
            vdColor vdColor2 = SelectedElement.ElementColor.Clone() as vdColor;
            using (frmColor frm = new frmColor(vdColor2, false))
            {
                // The shared start position is switched to CenterParent only for this child
                // dialog, then restored, because other dialogs read the same static value.
                FormStartPosition c = FenberelDialogs.staticStartPosition;
                FenberelDialogs.staticStartPosition = FormStartPosition.CenterParent;
                DialogResult dr = frm.ShowDialog(this);
                FenberelDialogs.staticStartPosition = c;

                if (dr == DialogResult.OK)
                {
                    // The edited clone replaces the element's color. Every row is repainted
                    // because DrawSubItem reads the color from the element, not from the row text.
                    SelectedElement.ElementColor = vdColor2;
                    lstElements.RedrawItems(0, lstElements.Items.Count - 1, false);
                    UpdatePreview();
                }
            }
        }

        private void butLineweight_Click(object sender, System.EventArgs e)
        {
            if (mDoc == null)
                return;

            if (SelectedElement == null)
                return;


            // The shared start position is swapped around this call, as in butColor_Click.
            FormStartPosition c = FenberelDialogs.staticStartPosition;
            FenberelDialogs.staticStartPosition = FormStartPosition.CenterParent;
            GetLineWeightDialog ddd = GetLineWeightDialog.Show(mDoc, this, SelectedElement.ElementLineWeight, true);
            FenberelDialogs.staticStartPosition = c;

            // This is applied whatever the lineweight dialog returned. finalSelected is assumed to
            // hold the starting weight if nothing was picked.
            SelectedElement.ElementLineWeight = ddd.finalSelected;

            // Every row is repainted so the lineweight cell shows the new value.
            lstElements.RedrawItems(0, lstElements.Items.Count - 1, false);
            UpdatePreview();

        }

        private void butLinetype_Click(object sender, System.EventArgs e)
        {
            if (mDoc == null)
                return;

            if (SelectedElement == null)
                return;


            FormStartPosition c = FenberelDialogs.staticStartPosition;
            FenberelDialogs.staticStartPosition = FormStartPosition.CenterParent;
            // The dialog is given the current linetype's name.
            GetLineTypeDialog dlg = GetLineTypeDialog.Show(mDoc, this, SelectedElement.ElementLineType.Name, true);
            FenberelDialogs.staticStartPosition = c;


            if (dlg.DialogResult == DialogResult.OK)
            {
                // The dialog returns a name, which is looked up in the document's linetypes. The
                // element then stores the linetype object found.
                vdLineType ltype = mDoc.LineTypes.FindName(dlg.finalSelected);
                SelectedElement.ElementLineType = ltype;

                lstElements.RedrawItems(0, lstElements.Items.Count - 1, false);
                UpdatePreview();
            }
        }


        private void imgFillColor_Click(object sender, System.EventArgs e)
        {
            if (!CallUpdatePreviewEvents) return;

            if (mDoc == null)
                return;

            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;
             // The dialog always edits this separate copy, so the style's own settings change only
             // when a result comes back.
             vdHatchProperties property = new vdHatchProperties();
            // When there are no hatch properties yet, the dialog is seeded from the legacy solid
            // FillColor so the user starts from the current fill.
            if (ml.HatchProperties == null && 
                (ml.Flags & VdMultilineFlags.Fill_on) != 0 &&
                ml.FillColor != null)
            {
                property.FillColor.CopyFrom(ml.FillColor);
                property.FillMode =  VdConstFill.VdFillModeSolid;       
            }
            else if (ml.HatchProperties != null)
                property.CopyFrom(ml.HatchProperties);

            // A null result leaves the style's hatch settings unchanged. Any other result is
            // copied into the style's own HatchProperties, which is created on first use.
            vdHatchProperties hp = frmGetHatchDialog.Show(property, mDoc);
            if (hp != null)
            {
                if (ml.HatchProperties == null)
                    ml.HatchProperties = new vdHatchProperties();
                ml.HatchProperties.CopyFrom(hp);
            }
           

            // The swatch and the preview are refreshed whether or not the hatch dialog returned
            // settings. Picking hatch settings does not change the Fill_on flag, which only
            // checkFill sets through FormToStyle.
            this.UpdateFillImagePreview();
            UpdatePreview();
        }


        private void checkFill_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!CallUpdatePreviewEvents) return;

            if (mDoc == null)
                return;

            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;


            // This runs before FormToStyle, so the swatch shows the style's existing FillColor.
            imgFillColor.BackColor = ml.FillColor.AsSystemColor();

            imgFillColor.Refresh();


            // FormToStyle writes every control, not only the fill flag, so this also writes back
            // the angles, the description and the other flags.
            FormToStyle(ml);
            UpdatePreview();

        }


        private void frmMultilineStyles_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            if (mDoc == null)
                return;

            // This closes the undo group opened in InitializeExtra. It must run before Undo, so
            // that Undo reverts the whole dialog session as one step.
            mDoc.UndoHistory.PushEnable(true);
            mDoc.UndoHistory.StoreUndoGroup(false);
            mDoc.UndoHistory.PopEnable();


            // On Cancel, every style change is rolled back through undo and nothing is written
            // back. On OK, the control values of the selected style are flushed, since only a
            // selection change or an explicit button flushes them otherwise.
            if (DialogResult == DialogResult.Cancel)
            {
                mDoc.UndoHistory.Undo();
                return;
            }

            // On OK, an empty selection skips the write-back. Otherwise the selected name is
            // looked up again, and FormToStyle returns without writing if that lookup finds
            // nothing.
            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
           
            FormToStyle(ml);


        }

        private void listMultistyles_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (mDoc == null)
                return;

            // This flushes the pending edits of the previously shown style before the new one is
            // loaded. The Count check guards against an index that is stale after LoadDialog has
            // cleared and refilled the list with fewer names.
            if (PreviousSelectedStyle != -1 && listMultistyles.Items.Count > PreviousSelectedStyle)
            {
                string styleName = listMultistyles.Items[PreviousSelectedStyle] as string;
                vdMultilineStyle style = mDoc.MultilineStyles.FindName(styleName) as vdMultilineStyle;
                FormToStyle(style);
            }

            // SelectedItem is null when the list is empty or its selection was cleared. The
            // controls are then reset and disabled.
            string MultiLName = listMultistyles.SelectedItem as string;
            if (MultiLName == null)
            {
                LoadProperties(null);
            }
            else
            {
                // If the name is not found, LoadProperties receives null and disables the
                // controls, as it does for an empty selection.
                vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
                LoadProperties(ml);
            }

            // SelectedIndex is -1 when nothing is selected, which disables the flush on the next
            // change.
            PreviousSelectedStyle = listMultistyles.SelectedIndex;

        }



        /////////////////////////////////////////////////////////////////
        //element
        /////////////////////////////////////////////////////////////////
        private void textOffset_TextChanged(object sender, System.EventArgs e)
        {
            // The guard keeps LoadElement's own writes to the box from being treated as user
            // edits.
            if (!CallUpdatePreviewEvents) return;

            if (SelectedElement == null)
                return;


            string text = textOffset.Text;
            //if the user is inside typing process don't do anything
            if (text.EndsWith("."))
                return;

            //we dont need to call again....
            if (text.StartsWith("-"))
            {
                // For example, "-0" trims to "0" and returns, so the minus sign just typed stays
                // in the box. "-0.25" trims to "0.25", is rebuilt as "-0.25" and parsed. A lone
                // "-" becomes "-" again and fails to parse.
                text = text.TrimStart('-');
                //because the from will revert it again
                if (text.CompareTo("0") == 0)
                    return;
                text = "-" + text;
            }


            // An empty box fails to parse and returns in the catch, so clearing the box keeps the
            // element's offset as it was.
            double offset = 0;
            try
            {
                // Only a sign and a decimal point are accepted, with no thousands separators or
                // exponent. The culture is the current one.
                offset = Double.Parse(text, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign);
            }
            catch
            {
                return;
            }
            // The offset is written before the style lookup, so the element changes even if one of
            // the later checks returns early.
            SelectedElement.Offset = offset;

            if (mDoc == null)
                return;

            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;

            // The list is rebuilt with this element marked "ON", so the edited row stays
            // highlighted after its offset changes.
            LoadElements(ml, true, SelectedElement);
            // The box now parses to the stored offset, so LoadElement leaves the text and the
            // caret where they are.
            LoadElement(SelectedElement);

            UpdatePreview();

        }


        private void textStartAngle_Leave(object sender, System.EventArgs e)
        {
             
        }


        /////////////////////////////////////////////////////////////////
        //list style
        /////////////////////////////////////////////////////////////////
        private void lstElements_DrawColumnHeader(object sender, System.Windows.Forms.DrawListViewColumnHeaderEventArgs e)
        {
            // The header background is drawn the default way. Only the text is drawn on top, at
            // the header's top-left corner in the shared font.
            e.DrawBackground();
            e.Graphics.DrawString(e.Header.Text, mFont, Brushes.Black, e.Bounds.Left, e.Bounds.Top);
        }

        private void lstElements_DrawSubItem(object sender, System.Windows.Forms.DrawListViewSubItemEventArgs e)
        {
            // Every cell is painted from the element in Tag, not from the subitem text.
            // DrawSubItem runs once for each column of a row, so the ON test and the background
            // fill repeat in every cell.
            vdMultilineStyleElement element = e.Item.Tag as vdMultilineStyleElement;
            Rectangle r = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
            Brush TextBruch = Brushes.Black;
            Pen TextPen = new Pen(TextBruch);
            Color TextColor =  Color.Black;

            // A row marked ON gets a dark cyan background and white text and pen. Every other row
            // is drawn black on white.
            if (e.Item.ToolTipText.Equals("ON"))
            {
                e.Graphics.FillRectangle(Brushes.DarkCyan, new Rectangle(e.Bounds.Location.X,
                                                                     e.Bounds.Location.Y,
                                                                     e.Bounds.Width,
                                                                     e.Bounds.Height));
              
                TextBruch = Brushes.White;
                TextColor = Color.White;
            }
            else
            {
                e.Graphics.FillRectangle(Brushes.White, new Rectangle(e.Bounds.Location.X,
                                                                    e.Bounds.Location.Y,
                                                                    e.Bounds.Width,
                                                                    e.Bounds.Height));
            }

          
          
            switch (e.ColumnIndex)
            {
                case 0:
                    // The offset is printed with the current culture's default formatting.
                    e.Graphics.DrawString(element.Offset.ToString(), mFont, TextBruch, r, StringFormat.GenericTypographic);
                    break;
                case 1:
                    // The color cell draws a 10x10 swatch 2 pixels in from the corner, outlined
                    // with the text pen. The color name starts 13 pixels from the left and is
                    // looked up in the globalized dictionary by the color's ToString.
                    Brush ColorBruch = new SolidBrush(element.ElementColor.AsSystemColor());
                    String ColorName = GlobalizedDictionary.Dictionary [element.ElementColor.ToString()];
                    Rectangle rr = new Rectangle(e.Bounds.Left + 2,
                                                                    e.Bounds.Top + 2,
                                                                    10,
                                                                    10);

                    e.Graphics.FillRectangle(ColorBruch, rr);
                    e.Graphics.DrawRectangle(TextPen, rr);

                    rr = new Rectangle(e.Bounds.Left + 13,
                                                                   e.Bounds.Top,
                                                                   e.Bounds.Width - 14,
                                                                   e.Bounds.Height);
                    e.Graphics.DrawString(ColorName, mFont, TextBruch, rr, StringFormat.GenericTypographic);
                    break;
                case 2:
                    // The linetype cell shows only the linetype's name.
                    e.Graphics.DrawString(element.ElementLineType.Name, mFont, TextBruch, r, System.Drawing.StringFormat.GenericTypographic);
                    break;
                case 3:

                    // A render object is set up on the cell's own Graphics, with the cell's bounds
                    // as its area and the view centered on the cell, so a sample line in the
                    // element's weight can be drawn inside it.
                    vdRender ri = new GDIPlusRender((vdRender)null);
                    ri.graphics = e.Graphics;
                    ri.UpperLeft = new Point(e.Bounds.Location.X, e.Bounds.Location.Y);
                    ri.Width = e.Bounds.Width;
                    ri.Height = e.Bounds.Height;

                    ri.ViewCenter = new gPoint(e.Bounds.Width / 2.0, e.Bounds.Height / 2.0);
                    ri.ViewSize = e.Bounds.Height;

                    ri.Init();
                    ri.StartDraw(false);

                    // If StartDraw did not start the render, neither the sample line nor the label
                    // is drawn.
                    if (ri.Started)
                    {

                        vdGdiPenStyle pstyle = new vdGdiPenStyle();
                        // The sample always uses the document's Solid linetype, whatever the
                        // element's linetype is. It takes the row's text color, so it is white on
                        // a picked row.
                        pstyle.LineType = mDoc.LineTypes.Solid.GetgrLineType();
                        pstyle.color = TextColor;
                        // The lineweight enum value is treated as hundredths of a millimetre. For
                        // example, 50 gives a 100-unit pen and the label "0.50 mm", while 211
                        // gives 316.5 units because values above 100 use the factor 1.5.
                        double cv = (int)element.ElementLineWeight;
                        if (cv > 100)
                            pstyle.SetLwWidth(1.5 * cv, null);
                        else
                            pstyle.SetLwWidth(2 * cv, null);


                        ri.PushPenstyle(pstyle);
                        // Below 6 pixels of width, neither the sample line nor the label is drawn.
                        if (ri.Width > 5)
                            ri.DrawLine(null, new gPoint(5, ri.Height / 2.0 + 1), new gPoint(ri.Width / 2 - 5, ri.Height / 2.0 + 1));
                        ri.PopPenstyle();
                        ri.EndDraw();
                        cv = (double)cv / 100;
                        String LwName = "";
                        // Negative enum values are special settings. Only the document-default and
                        // by-block values get a label, and any other negative value leaves the
                        // label empty.
                        if (cv >= 0)
                        {
                            LwName = cv.ToString("0.00") + " mm";
                        }
                        else
                        {
                            if (element.ElementLineWeight == VdConstLineWeight.LW_DOCUMENTDEFAULT)
                                LwName = "Default";
                            if (element.ElementLineWeight == VdConstLineWeight.LW_BYBLOCK)
                                LwName = "By Block";
                        }
                        // The label takes the right half of the cell. The sample line runs from 5
                        // pixels in to 5 pixels short of the middle.
                        Rectangle rrr = new Rectangle(e.Bounds.Left+ e.Bounds.Width/2,
                                                                    e.Bounds.Top,
                                                                    e.Bounds.Width/2,
                                                                    e.Bounds.Height);
                        if(ri.Width >5)
                            e.Graphics.DrawString(LwName, mFont, TextBruch, rrr, System.Drawing.StringFormat.GenericTypographic);


                    }
                    break;
            }
        }

        private void lstElements_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

            // A click away from any row, or away from a cell, only repaints the list.
            ListViewItem line = lstElements.GetItemAt(e.X, e.Y);
            if (line == null)
            {
                lstElements.RedrawItems(0, lstElements.Items.Count - 1, false);
                return;
            }

            ListViewItem.ListViewSubItem LvSubitem = line.GetSubItemAt(e.X, e.Y);
            if (LvSubitem == null)
            {
                lstElements.RedrawItems(0, lstElements.Items.Count - 1, false);
                return;
            }

            string st = LvSubitem.Text;

            if ((st != "offset") &&
                (st != "color") &&
                (st != "linetype") &&
                (st != "lineweight"))
            {
                lstElements.RedrawItems(0, lstElements.Items.Count - 1, false);
                return;
            }


            // A click only changes the selection when it lands on an unselected row. Every other
            // row is reset to "OFF", so at most one row is "ON".
            if (line.ToolTipText.Equals("OFF"))
            {
                foreach (ListViewItem it in lstElements.Items)
                {
                    it.ToolTipText = "OFF";
                }
                line.ToolTipText = "ON";
                // LoadElement makes the clicked row's element the SelectedElement and fills the
                // offset box from it.
                LoadElement(line.Tag as vdMultilineStyleElement);
            }


            // Every row is repainted, since marking one row ON also turned the row picked before
            // it OFF.
            lstElements.RedrawItems(0, lstElements.Items.Count - 1, false);

        }

        private void LoadElement(vdMultilineStyleElement element)
        {
            if (element == null)
            {

                textOffset.Enabled = false;
                labOffset.Enabled = false;
                butColor.Enabled = false; 
                butLinetype.Enabled = false;
                butLineweight.Enabled = false;
                // Clearing the box raises TextChanged while SelectedElement still refers to the
                // old element. The empty text fails to parse there, so the old offset is kept.
                textOffset.Text = "";
                butRemoveElement.Enabled = false;

                SelectedElement = null;
            }
            else
            {
                // SelectedElement is set before the offset box is written, so the TextChanged
                // raised by that write applies to this element.
                SelectedElement = element;

                textOffset.Enabled = true;
                labOffset.Enabled = true;
                butColor.Enabled = true;
                butLinetype.Enabled = true;
                butLineweight.Enabled = true;
                butRemoveElement.Enabled = true;

                // The box is only rewritten when its text does not already parse to the same
                // value. Rewriting would fire TextChanged again and move the caret while the user
                // types. For example, "1.50" against 1.5 is left alone.
                bool test = Check0(textOffset.Text, element.Offset);
                if (!test)
                    textOffset.Text = element.Offset.ToString();

            }
            // The preview is redrawn on every pick and every offset edit.
            UpdatePreview();
        }

        private bool Check0(string text, double offset)
        {
            double _value;
            // TryParse uses the current culture with the default number styles, which accept more
            // than the narrower Double.Parse in textOffset_TextChanged. Text that fails to parse,
            // an empty box included, counts as different, and equality is exact.
            if (Double.TryParse(text, out _value))
                if (_value == offset)
                    return true;

            return false;
        }


        private void EventCall(object sender, System.EventArgs e)
        {
            // This one handler serves the flag checkboxes, except fill, and the TextChanged of
            // both angle boxes. Each keystroke in an angle box writes all the controls into the
            // style and redraws the preview.
            if (!CallUpdatePreviewEvents) return;

            if (mDoc == null)
                return;

            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;


            FormToStyle(ml);
            UpdatePreview();

        }

        private void UpdateFillImagePreview()
        {
            if (!CallUpdatePreviewEvents) return;

            if (mDoc == null)
                return;

            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);

            // Refresh repaints the swatch at once through imgFillColor_Paint.
            imgFillColor.Refresh();
        }
        private void UpdatePreview()
        {
            if (mDoc == null)
                return;

            if (listMultistyles.SelectedItem == null)
                return;
            string MultiLName = listMultistyles.SelectedItem as string;

            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);
            if (ml == null)
                return;

            // Recording is turned off while the preview builds and draws a throwaway vdMultiline,
            // so none of it lands in the dialog's undo group. PopEnable runs even when drawing
            // throws, because the catch swallows the exception.
            mDoc.UndoHistory.PushEnable(false);
            try
            {
                int width = picPreview.Width; ;
                int height = picPreview.Height;
                // A new bitmap the size of the picture box is drawn on every call. A zero width or
                // height makes the Bitmap constructor throw, and the catch then leaves the old
                // image in place.
                Bitmap bmp = new Bitmap(width, height);

                vdRender rend = new GDIPlusRender((vdRender)null);
                rend.graphics = Graphics.FromImage(bmp);
                rend.UpperLeft = new Point(0, 0);
                rend.Width = width;
                rend.Height = height;

                rend.Init();
                rend.StartDraw(false);
                if (rend.Started)
                {
                    // The bitmap is first cleared to the palette's background color.
                    rend.Clear(mDoc.Palette.Background);

                    
                    // The multiline is built on the document but is not added to any collection
                    // here. It exists only to be drawn into the bitmap.
                    vdMultiline MLine = new vdMultiline(mDoc);
                    // The style object itself is assigned, so the preview shows the values
                    // FormToStyle and the element handlers have just written into it.
                    MLine.MultilineStyle = ml;
                    // These three collinear vertices, 180 units apart, give the preview a middle
                    // vertex where miters can show.
                    MLine.VertexList.Add(new gPoint(-90, 0));
                    MLine.VertexList.Add(new gPoint(0, 0));
                    MLine.VertexList.Add(new gPoint(90, 0));


                    // The view height is taken from the multiline's width, scaled by the box's
                    // aspect ratio, plus 10% margin. For example, a 180-unit wide line in a
                    // 657x160 box gives a ViewSize of 180*160/657*1.1 ≈ 48.2.
                    rend.ViewSize = MLine.BoundingBox.Width * rend.Height /rend.Width * 1.1;
                    rend.ViewCenter = new gPoint(MLine.BoundingBox.MidPoint);


                    // Modify events are frozen while the layer's On and Frozen state is flipped
                    // temporarily. This lets the preview draw even when the style's layer is
                    // hidden, and the original state is restored afterwards.
                    mDoc.FreezeModifyEvents.Push(true);
                    bool OldStateLayerOn = MLine.Layer.On;
                    bool OldStateLayerFrozen = MLine.Layer.Frozen;
                    MLine.Layer.On = true;
                    MLine.Layer.Frozen = false;
                    MLine.Draw(rend);
                    MLine.Layer.On = OldStateLayerOn;
                    MLine.Layer.Frozen = OldStateLayerFrozen;
                    
                    mDoc.FreezeModifyEvents.Pop();

                    // EndDraw finishes the render before the Graphics it drew on is disposed
                    // below.
                    rend.EndDraw();

                }
                // Only the Graphics is disposed. The bitmap becomes the PictureBox image, and the
                // previous image is replaced without being disposed.
                rend.graphics.Dispose();
                rend.graphics = null;

                picPreview.Image = bmp;

            }
            catch
            {

            }
            mDoc.UndoHistory.PopEnable();
        }

        private void imgFillColor_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // While the guard is false, the handler draws nothing and the control shows its
            // BackColor.
            if (!CallUpdatePreviewEvents) return;

            if (mDoc == null)
                return;

            if (listMultistyles.SelectedItem == null)
                return;

            string MultiLName = listMultistyles.SelectedItem as string;
            vdMultilineStyle ml = mDoc.MultilineStyles.FindName(MultiLName);

            // The swatch only shows the hatch colors when fill is checked and a hatch mode is set.
            // Otherwise it falls back to FillColor, or to white when FillColor is null.
            if (checkFill.Checked && ml!=null  &&  ml.HatchProperties!=null && ml.HatchProperties.FillMode!=VdConstFill.VdFillModeNone)
            {
                // In solid mode the swatch is filled with the style's own FillColor, not with the
                // FillColor of the hatch settings.
                if (ml.HatchProperties.FillMode == VdConstFill.VdFillModeSolid)
                {
                    using (Brush bb = new SolidBrush(ml.FillColor.AsSystemColor()))
                        e.Graphics.FillRectangle(bb, 0, 0, imgFillColor.Width, imgFillColor.Height );


                }
                else
                { 
                    // For a pattern fill, two polygons split the box along its diagonal from
                    // bottom-left to top-right. The upper-left triangle takes the hatch FillColor
                    // and the lower-right triangle the background color.
                    PointF pt0 =new PointF(0, 0),
                    pt1		=new PointF( imgFillColor.Width-1, 0),
                    pt2 =  new PointF(imgFillColor.Width - 1, 0),
                    pt3	        =new PointF(0, imgFillColor.Height-1),
                    pt4		  =new PointF(0, imgFillColor.Height - 1),
                    pt5	=new PointF(0, 0);
                    PointF[] addVertexs = { pt0, pt1, pt2, pt3, pt4, pt5 };
                   

                    using (Brush bb = new SolidBrush(ml.HatchProperties.FillColor.AsSystemColor()))
                        e.Graphics.FillPolygon(bb, addVertexs);
                    //image BackGround.....
                    addVertexs[0] = new PointF(0, imgFillColor.Height - 1);
                    addVertexs[1] = new PointF(imgFillColor.Width-1, 0);
                    addVertexs[2] = new PointF(imgFillColor.Width - 1, 0);
                    addVertexs[3] = new PointF(imgFillColor.Width-1, imgFillColor.Height - 1);
                    addVertexs[4] = new PointF(imgFillColor.Width - 1, imgFillColor.Height - 1);
                    addVertexs[5] = new PointF(0, imgFillColor.Height - 1);
                    
                    Brush BackGroundbb =new SolidBrush(ml.HatchProperties.FillBkColor.AsSystemColor());
                    // A by-block or by-layer background color has no fixed value here, so the
                    // drawing background color is used instead.
                    if (ml.HatchProperties.FillBkColor.ByBlock || ml.HatchProperties.FillBkColor.ByLayer)
                        BackGroundbb = new SolidBrush(mDoc.Palette.Background);
                        e.Graphics.FillPolygon(BackGroundbb, addVertexs);
                }

            }
            else
            {
                //else set the last used color
                if (ml.FillColor != null)
                    using (Brush BackGroundbb = new SolidBrush(ml.FillColor.AsSystemColor()))
                        e.Graphics.FillRectangle(BackGroundbb, 0, 0, imgFillColor.Width, imgFillColor.Height);
                else
                using (Brush BackGroundbb = new SolidBrush(Color.White)) 
                        e.Graphics.FillRectangle(BackGroundbb, 0, 0, imgFillColor.Width, imgFillColor.Height);
            }

        }



        /// <summary>
        /// Resizing redraws the preview at the new pixel size, since the bitmap is built at the
        /// picture box's current size.
        /// </summary>
        private void picPreview_SizeChanged(object sender, System.EventArgs e)
        {
            UpdatePreview();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The tooltip was created on components in InitializeComponent, so disposing the
                // container also releases the tooltip.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// This container is created first in InitializeComponent, and the form's tooltip is added
        /// to it there.
        /// </summary>
        private System.ComponentModel.IContainer components;


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMultilineStyles));
            this.listMultistyles = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labActiveStyle = new System.Windows.Forms.Label();
            this.groupSelected = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labStart = new System.Windows.Forms.Label();
            this.labend = new System.Windows.Forms.Label();
            this.labLine = new System.Windows.Forms.Label();
            this.checkLineStart = new System.Windows.Forms.CheckBox();
            this.textEndAngle = new System.Windows.Forms.TextBox();
            this.checkLineEnd = new System.Windows.Forms.CheckBox();
            this.textStartAngle = new System.Windows.Forms.TextBox();
            this.labOuterArc = new System.Windows.Forms.Label();
            this.labStartAngle = new System.Windows.Forms.Label();
            this.labEndAngle = new System.Windows.Forms.Label();
            this.checkOuterArcStart = new System.Windows.Forms.CheckBox();
            this.checkFill = new System.Windows.Forms.CheckBox();
            this.checkOuterArcEnd = new System.Windows.Forms.CheckBox();
            this.imgFillColor = new System.Windows.Forms.PictureBox();
            this.labInnerArc = new System.Windows.Forms.Label();
            this.labFillColor = new System.Windows.Forms.Label();
            this.checkInnerArcsStart = new System.Windows.Forms.CheckBox();
            this.checkMiters = new System.Windows.Forms.CheckBox();
            this.checkInnerArcsEnd = new System.Windows.Forms.CheckBox();
            this.labMiters = new System.Windows.Forms.Label();
            this.groupElement = new System.Windows.Forms.GroupBox();
            this.butLineweight = new System.Windows.Forms.Button();
            this.butRemoveElement = new System.Windows.Forms.Button();
            this.butLinetype = new System.Windows.Forms.Button();
            this.butAddElement = new System.Windows.Forms.Button();
            this.butColor = new System.Windows.Forms.Button();
            this.textOffset = new System.Windows.Forms.TextBox();
            this.labOffset = new System.Windows.Forms.Label();
            this.textDescription = new System.Windows.Forms.TextBox();
            this.textName = new System.Windows.Forms.TextBox();
            this.labDescription = new System.Windows.Forms.Label();
            this.labName = new System.Windows.Forms.Label();
            this.lstElements = new MiviTro.Professional.Dialogs.vdInternalListView();
            this.groupPreview = new System.Windows.Forms.GroupBox();
            this.picPreview = new System.Windows.Forms.PictureBox();
            this.butCancel = new System.Windows.Forms.Button();
            this.butRename = new System.Windows.Forms.Button();
            this.butCurrent = new System.Windows.Forms.Button();
            this.butRemove = new System.Windows.Forms.Button();
            this.butAdd = new System.Windows.Forms.Button();
            this.butOk = new System.Windows.Forms.Button();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupSelected.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgFillColor)).BeginInit();
            this.groupElement.SuspendLayout();
            this.groupPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // listMultistyles
            // 
            this.listMultistyles.FormattingEnabled = true;
            this.listMultistyles.Location = new System.Drawing.Point(15, 25);
            this.listMultistyles.Name = "listMultistyles";
            this.listMultistyles.Size = new System.Drawing.Size(153, 225);
            this.listMultistyles.TabIndex = 220;
            this.listMultistyles.SelectedIndexChanged += new System.EventHandler(this.listMultistyles_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 15);
            this.label1.TabIndex = 3;
            this.label1.Text = "Active Multiline Style:";
            // 
            // labActiveStyle
            // 
            this.labActiveStyle.AutoSize = true;
            this.labActiveStyle.Location = new System.Drawing.Point(143, 9);
            this.labActiveStyle.Name = "labActiveStyle";
            this.labActiveStyle.Size = new System.Drawing.Size(0, 13);
            this.labActiveStyle.TabIndex = 4;
            // 
            // groupSelected
            // 
            this.groupSelected.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupSelected.Controls.Add(this.groupBox1);
            this.groupSelected.Controls.Add(this.groupElement);
            this.groupSelected.Controls.Add(this.textDescription);
            this.groupSelected.Controls.Add(this.textName);
            this.groupSelected.Controls.Add(this.labDescription);
            this.groupSelected.Controls.Add(this.labName);
            this.groupSelected.Controls.Add(this.lstElements);
            this.groupSelected.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupSelected.Location = new System.Drawing.Point(174, 25);
            this.groupSelected.Name = "groupSelected";
            this.groupSelected.Size = new System.Drawing.Size(513, 280);
            this.groupSelected.TabIndex = 1;
            this.groupSelected.TabStop = false;
            this.groupSelected.Text = "Properties";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.labStart);
            this.groupBox1.Controls.Add(this.labend);
            this.groupBox1.Controls.Add(this.labLine);
            this.groupBox1.Controls.Add(this.checkLineStart);
            this.groupBox1.Controls.Add(this.textEndAngle);
            this.groupBox1.Controls.Add(this.checkLineEnd);
            this.groupBox1.Controls.Add(this.textStartAngle);
            this.groupBox1.Controls.Add(this.labOuterArc);
            this.groupBox1.Controls.Add(this.labStartAngle);
            this.groupBox1.Controls.Add(this.labEndAngle);
            this.groupBox1.Controls.Add(this.checkOuterArcStart);
            this.groupBox1.Controls.Add(this.checkFill);
            this.groupBox1.Controls.Add(this.checkOuterArcEnd);
            this.groupBox1.Controls.Add(this.imgFillColor);
            this.groupBox1.Controls.Add(this.labInnerArc);
            this.groupBox1.Controls.Add(this.labFillColor);
            this.groupBox1.Controls.Add(this.checkInnerArcsStart);
            this.groupBox1.Controls.Add(this.checkMiters);
            this.groupBox1.Controls.Add(this.checkInnerArcsEnd);
            this.groupBox1.Controls.Add(this.labMiters);
            this.groupBox1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupBox1.Location = new System.Drawing.Point(370, 71);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(137, 198);
            this.groupBox1.TabIndex = 89;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Multiline Properties";
            // 
            // label7
            // 
            this.label7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label7.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label7.Location = new System.Drawing.Point(8, 40);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(115, 2);
            this.label7.TabIndex = 29;
            // 
            // label6
            // 
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label6.Location = new System.Drawing.Point(8, 120);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(115, 2);
            this.label6.TabIndex = 28;
            // 
            // label5
            // 
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label5.Location = new System.Drawing.Point(8, 100);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(115, 2);
            this.label5.TabIndex = 27;
            // 
            // label4
            // 
            this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(8, 80);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(115, 2);
            this.label4.TabIndex = 26;
            // 
            // label3
            // 
            this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(8, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(115, 2);
            this.label3.TabIndex = 25;
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(8, 145);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(115, 2);
            this.label2.TabIndex = 24;
            // 
            // labStart
            // 
            this.labStart.AutoSize = true;
            this.labStart.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labStart.Location = new System.Drawing.Point(67, 26);
            this.labStart.Name = "labStart";
            this.labStart.Size = new System.Drawing.Size(29, 13);
            this.labStart.TabIndex = 4;
            this.labStart.Text = "Start";
            // 
            // labend
            // 
            this.labend.AutoSize = true;
            this.labend.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labend.Location = new System.Drawing.Point(103, 26);
            this.labend.Name = "labend";
            this.labend.Size = new System.Drawing.Size(26, 13);
            this.labend.TabIndex = 5;
            this.labend.Text = "End";
            // 
            // labLine
            // 
            this.labLine.AutoSize = true;
            this.labLine.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labLine.Location = new System.Drawing.Point(8, 45);
            this.labLine.Name = "labLine";
            this.labLine.Size = new System.Drawing.Size(27, 13);
            this.labLine.TabIndex = 6;
            this.labLine.Text = "Line";
            this.formToolTip.SetToolTip(this.labLine, "Add vertical lines");
            // 
            // checkLineStart
            // 
            this.checkLineStart.AutoSize = true;
            this.checkLineStart.Location = new System.Drawing.Point(74, 44);
            this.checkLineStart.Name = "checkLineStart";
            this.checkLineStart.Size = new System.Drawing.Size(15, 14);
            this.checkLineStart.TabIndex = 90;
            this.formToolTip.SetToolTip(this.checkLineStart, "Add vertical lines at the start of the multiline");
            this.checkLineStart.UseVisualStyleBackColor = true;
            this.checkLineStart.CheckedChanged += new System.EventHandler(this.EventCall);
            // 
            // textEndAngle
            // 
            this.textEndAngle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textEndAngle.Location = new System.Drawing.Point(75, 165);
            this.textEndAngle.Name = "textEndAngle";
            this.textEndAngle.Size = new System.Drawing.Size(55, 20);
            this.textEndAngle.TabIndex = 180;
            this.formToolTip.SetToolTip(this.textEndAngle, "Angle of vertical line at the end of the multiline");
            this.textEndAngle.TextChanged += new System.EventHandler(this.EventCall);
            // 
            // checkLineEnd
            // 
            this.checkLineEnd.AutoSize = true;
            this.checkLineEnd.Location = new System.Drawing.Point(109, 44);
            this.checkLineEnd.Name = "checkLineEnd";
            this.checkLineEnd.Size = new System.Drawing.Size(15, 14);
            this.checkLineEnd.TabIndex = 100;
            this.formToolTip.SetToolTip(this.checkLineEnd, "Add vertical lines at the end of the multiline");
            this.checkLineEnd.UseVisualStyleBackColor = true;
            this.checkLineEnd.CheckedChanged += new System.EventHandler(this.EventCall);
            // 
            // textStartAngle
            // 
            this.textStartAngle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textStartAngle.Location = new System.Drawing.Point(6, 165);
            this.textStartAngle.Name = "textStartAngle";
            this.textStartAngle.Size = new System.Drawing.Size(55, 20);
            this.textStartAngle.TabIndex = 170;
            this.formToolTip.SetToolTip(this.textStartAngle, "Angle of vertical line at the start of the multiline");
            this.textStartAngle.TextChanged += new System.EventHandler(this.EventCall);
            this.textStartAngle.Leave += new System.EventHandler(this.textStartAngle_Leave);
            // 
            // labOuterArc
            // 
            this.labOuterArc.AutoSize = true;
            this.labOuterArc.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labOuterArc.Location = new System.Drawing.Point(8, 65);
            this.labOuterArc.Name = "labOuterArc";
            this.labOuterArc.Size = new System.Drawing.Size(52, 13);
            this.labOuterArc.TabIndex = 9;
            this.labOuterArc.Text = "Outer Arc";
            this.formToolTip.SetToolTip(this.labOuterArc, "Add arc connecting the top and bottom element");
            // 
            // labStartAngle
            // 
            this.labStartAngle.AutoSize = true;
            this.labStartAngle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labStartAngle.Location = new System.Drawing.Point(6, 149);
            this.labStartAngle.Name = "labStartAngle";
            this.labStartAngle.Size = new System.Drawing.Size(59, 13);
            this.labStartAngle.TabIndex = 20;
            this.labStartAngle.Text = "Start Angle";
            this.formToolTip.SetToolTip(this.labStartAngle, "Angle of vertical line at the start of the multiline");
            // 
            // labEndAngle
            // 
            this.labEndAngle.AutoSize = true;
            this.labEndAngle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labEndAngle.Location = new System.Drawing.Point(75, 149);
            this.labEndAngle.Name = "labEndAngle";
            this.labEndAngle.Size = new System.Drawing.Size(56, 13);
            this.labEndAngle.TabIndex = 22;
            this.labEndAngle.Text = "End Angle";
            this.formToolTip.SetToolTip(this.labEndAngle, "Angle of vertical line at the end of the multiline");
            // 
            // checkOuterArcStart
            // 
            this.checkOuterArcStart.AutoSize = true;
            this.checkOuterArcStart.Location = new System.Drawing.Point(74, 64);
            this.checkOuterArcStart.Name = "checkOuterArcStart";
            this.checkOuterArcStart.Size = new System.Drawing.Size(15, 14);
            this.checkOuterArcStart.TabIndex = 110;
            this.formToolTip.SetToolTip(this.checkOuterArcStart, "Add arc connecting the top and bottom element at the start of the multiline");
            this.checkOuterArcStart.UseVisualStyleBackColor = true;
            this.checkOuterArcStart.CheckedChanged += new System.EventHandler(this.EventCall);
            // 
            // checkFill
            // 
            this.checkFill.AutoSize = true;
            this.checkFill.Location = new System.Drawing.Point(74, 126);
            this.checkFill.Name = "checkFill";
            this.checkFill.Size = new System.Drawing.Size(15, 14);
            this.checkFill.TabIndex = 160;
            this.formToolTip.SetToolTip(this.checkFill, "Fill multiline with solid color");
            this.checkFill.UseVisualStyleBackColor = true;
            this.checkFill.CheckedChanged += new System.EventHandler(this.checkFill_CheckedChanged);
            // 
            // checkOuterArcEnd
            // 
            this.checkOuterArcEnd.AutoSize = true;
            this.checkOuterArcEnd.Location = new System.Drawing.Point(109, 64);
            this.checkOuterArcEnd.Name = "checkOuterArcEnd";
            this.checkOuterArcEnd.Size = new System.Drawing.Size(15, 14);
            this.checkOuterArcEnd.TabIndex = 120;
            this.formToolTip.SetToolTip(this.checkOuterArcEnd, "Add arc connecting the top and bottom element at the end of the multiline");
            this.checkOuterArcEnd.UseVisualStyleBackColor = true;
            this.checkOuterArcEnd.CheckedChanged += new System.EventHandler(this.EventCall);
            // 
            // imgFillColor
            // 
            this.imgFillColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.imgFillColor.Location = new System.Drawing.Point(102, 123);
            this.imgFillColor.Name = "imgFillColor";
            this.imgFillColor.Size = new System.Drawing.Size(20, 20);
            this.imgFillColor.TabIndex = 18;
            this.imgFillColor.TabStop = false;
            this.formToolTip.SetToolTip(this.imgFillColor, "The color with which the multiline will be filled");
            this.imgFillColor.Click += new System.EventHandler(this.imgFillColor_Click);
            this.imgFillColor.Paint += new System.Windows.Forms.PaintEventHandler(this.imgFillColor_Paint);
            // 
            // labInnerArc
            // 
            this.labInnerArc.AutoSize = true;
            this.labInnerArc.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labInnerArc.Location = new System.Drawing.Point(8, 85);
            this.labInnerArc.Name = "labInnerArc";
            this.labInnerArc.Size = new System.Drawing.Size(55, 13);
            this.labInnerArc.TabIndex = 12;
            this.labInnerArc.Text = "Inner Arcs";
            this.formToolTip.SetToolTip(this.labInnerArc, "Add arcs connecting the inner elements");
            // 
            // labFillColor
            // 
            this.labFillColor.AutoSize = true;
            this.labFillColor.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labFillColor.Location = new System.Drawing.Point(8, 126);
            this.labFillColor.Name = "labFillColor";
            this.labFillColor.Size = new System.Drawing.Size(22, 13);
            this.labFillColor.TabIndex = 17;
            this.labFillColor.Text = "Fill ";
            this.formToolTip.SetToolTip(this.labFillColor, "Fill multiline with solid color");
            // 
            // checkInnerArcsStart
            // 
            this.checkInnerArcsStart.AutoSize = true;
            this.checkInnerArcsStart.Location = new System.Drawing.Point(74, 84);
            this.checkInnerArcsStart.Name = "checkInnerArcsStart";
            this.checkInnerArcsStart.Size = new System.Drawing.Size(15, 14);
            this.checkInnerArcsStart.TabIndex = 130;
            this.formToolTip.SetToolTip(this.checkInnerArcsStart, "Add arcs connecting the inner elements at the start of the multiline");
            this.checkInnerArcsStart.UseVisualStyleBackColor = true;
            this.checkInnerArcsStart.CheckedChanged += new System.EventHandler(this.EventCall);
            // 
            // checkMiters
            // 
            this.checkMiters.AutoSize = true;
            this.checkMiters.Location = new System.Drawing.Point(91, 104);
            this.checkMiters.Name = "checkMiters";
            this.checkMiters.Size = new System.Drawing.Size(15, 14);
            this.checkMiters.TabIndex = 150;
            this.formToolTip.SetToolTip(this.checkMiters, "Add vertical lines to each internal vertex of the multiline");
            this.checkMiters.UseVisualStyleBackColor = true;
            this.checkMiters.CheckedChanged += new System.EventHandler(this.EventCall);
            // 
            // checkInnerArcsEnd
            // 
            this.checkInnerArcsEnd.AutoSize = true;
            this.checkInnerArcsEnd.Location = new System.Drawing.Point(109, 84);
            this.checkInnerArcsEnd.Name = "checkInnerArcsEnd";
            this.checkInnerArcsEnd.Size = new System.Drawing.Size(15, 14);
            this.checkInnerArcsEnd.TabIndex = 140;
            this.formToolTip.SetToolTip(this.checkInnerArcsEnd, "Add arcs connecting the inner elements at the end of the multiline");
            this.checkInnerArcsEnd.UseVisualStyleBackColor = true;
            this.checkInnerArcsEnd.CheckedChanged += new System.EventHandler(this.EventCall);
            // 
            // labMiters
            // 
            this.labMiters.AutoSize = true;
            this.labMiters.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labMiters.Location = new System.Drawing.Point(8, 105);
            this.labMiters.Name = "labMiters";
            this.labMiters.Size = new System.Drawing.Size(35, 13);
            this.labMiters.TabIndex = 15;
            this.labMiters.Text = "Miters";
            this.formToolTip.SetToolTip(this.labMiters, "Add vertical lines to each internal vertex of the multiline");
            // 
            // groupElement
            // 
            this.groupElement.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupElement.Controls.Add(this.butLineweight);
            this.groupElement.Controls.Add(this.butRemoveElement);
            this.groupElement.Controls.Add(this.butLinetype);
            this.groupElement.Controls.Add(this.butAddElement);
            this.groupElement.Controls.Add(this.butColor);
            this.groupElement.Controls.Add(this.textOffset);
            this.groupElement.Controls.Add(this.labOffset);
            this.groupElement.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupElement.Location = new System.Drawing.Point(9, 71);
            this.groupElement.Name = "groupElement";
            this.groupElement.Size = new System.Drawing.Size(355, 68);
            this.groupElement.TabIndex = 29;
            this.groupElement.TabStop = false;
            this.groupElement.Text = "New Element";
            // 
            // butLineweight
            // 
            this.butLineweight.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butLineweight.Location = new System.Drawing.Point(113, 35);
            this.butLineweight.Name = "butLineweight";
            this.butLineweight.Size = new System.Drawing.Size(24, 23);
            this.butLineweight.TabIndex = 60;
            this.formToolTip.SetToolTip(this.butLineweight, "Select line weight of selected element");
            this.butLineweight.UseVisualStyleBackColor = true;
            this.butLineweight.Click += new System.EventHandler(this.butLineweight_Click);
            // 
            // butRemoveElement
            // 
            this.butRemoveElement.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butRemoveElement.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.butRemoveElement.Location = new System.Drawing.Point(237, 35);
            this.butRemoveElement.Name = "butRemoveElement";
            this.butRemoveElement.Size = new System.Drawing.Size(111, 23);
            this.butRemoveElement.TabIndex = 80;
            this.butRemoveElement.Text = "Remove Element";
            this.butRemoveElement.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butRemoveElement, "Remove selected element");
            this.butRemoveElement.UseVisualStyleBackColor = true;
            this.butRemoveElement.Click += new System.EventHandler(this.butRemoveElement_Click);
            // 
            // butLinetype
            // 
            this.butLinetype.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butLinetype.Location = new System.Drawing.Point(84, 35);
            this.butLinetype.Name = "butLinetype";
            this.butLinetype.Size = new System.Drawing.Size(24, 23);
            this.butLinetype.TabIndex = 50;
            this.formToolTip.SetToolTip(this.butLinetype, "Select linetype of selected element");
            this.butLinetype.UseVisualStyleBackColor = true;
            this.butLinetype.Click += new System.EventHandler(this.butLinetype_Click);
            // 
            // butAddElement
            // 
            this.butAddElement.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butAddElement.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butAddElement.Location = new System.Drawing.Point(142, 35);
            this.butAddElement.Name = "butAddElement";
            this.butAddElement.Size = new System.Drawing.Size(90, 23);
            this.butAddElement.TabIndex = 70;
            this.butAddElement.Text = "Add Element";
            this.butAddElement.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butAddElement, "Add new line element to multiline");
            this.butAddElement.UseVisualStyleBackColor = true;
            this.butAddElement.Click += new System.EventHandler(this.butAddElement_Click);
            // 
            // butColor
            // 
            this.butColor.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butColor.Location = new System.Drawing.Point(55, 35);
            this.butColor.Name = "butColor";
            this.butColor.Size = new System.Drawing.Size(24, 23);
            this.butColor.TabIndex = 40;
            this.formToolTip.SetToolTip(this.butColor, "Select color of selected element");
            this.butColor.UseVisualStyleBackColor = true;
            this.butColor.Click += new System.EventHandler(this.butColor_Click);
            // 
            // textOffset
            // 
            this.textOffset.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textOffset.Location = new System.Drawing.Point(6, 37);
            this.textOffset.Name = "textOffset";
            this.textOffset.Size = new System.Drawing.Size(44, 20);
            this.textOffset.TabIndex = 30;
            this.formToolTip.SetToolTip(this.textOffset, "Vertical offset of selected element");
            this.textOffset.TextChanged += new System.EventHandler(this.textOffset_TextChanged);
            // 
            // labOffset
            // 
            this.labOffset.AutoSize = true;
            this.labOffset.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labOffset.Location = new System.Drawing.Point(6, 22);
            this.labOffset.Name = "labOffset";
            this.labOffset.Size = new System.Drawing.Size(35, 13);
            this.labOffset.TabIndex = 0;
            this.labOffset.Text = "Offset";
            this.formToolTip.SetToolTip(this.labOffset, "Vertical offset of selected element");
            // 
            // textDescription
            // 
            this.textDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textDescription.Location = new System.Drawing.Point(87, 43);
            this.textDescription.Name = "textDescription";
            this.textDescription.Size = new System.Drawing.Size(420, 20);
            this.textDescription.TabIndex = 20;
            this.formToolTip.SetToolTip(this.textDescription, "Description of selected multiline style");
            // 
            // textName
            // 
            this.textName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textName.Location = new System.Drawing.Point(87, 17);
            this.textName.Name = "textName";
            this.textName.ReadOnly = true;
            this.textName.Size = new System.Drawing.Size(420, 20);
            this.textName.TabIndex = 10;
            this.formToolTip.SetToolTip(this.textName, "Name of selected multiline style");
            // 
            // labDescription
            // 
            this.labDescription.AutoSize = true;
            this.labDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labDescription.Location = new System.Drawing.Point(15, 46);
            this.labDescription.Name = "labDescription";
            this.labDescription.Size = new System.Drawing.Size(66, 13);
            this.labDescription.TabIndex = 1;
            this.labDescription.Text = "Description :";
            this.formToolTip.SetToolTip(this.labDescription, "Description of selected multiline style");
            // 
            // labName
            // 
            this.labName.AutoSize = true;
            this.labName.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labName.Location = new System.Drawing.Point(15, 20);
            this.labName.Name = "labName";
            this.labName.Size = new System.Drawing.Size(44, 13);
            this.labName.TabIndex = 0;
            this.labName.Text = "Name : ";
            this.formToolTip.SetToolTip(this.labName, "Name of selected multiline style");
            // 
            // lstElements
            // 
            this.lstElements.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.lstElements.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lstElements.FullRowSelect = true;
            this.lstElements.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstElements.HideSelection = false;
            this.lstElements.Location = new System.Drawing.Point(9, 145);
            this.lstElements.Name = "lstElements";
            this.lstElements.OwnerDraw = true;
            this.lstElements.Size = new System.Drawing.Size(355, 124);
            this.lstElements.TabIndex = 190;
            this.lstElements.TileSize = new System.Drawing.Size(430, 16);
            this.lstElements.UseCompatibleStateImageBehavior = false;
            this.lstElements.View = System.Windows.Forms.View.Details;
            this.lstElements.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lstElements_DrawColumnHeader);
            this.lstElements.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lstElements_DrawSubItem);
            this.lstElements.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstElements_MouseDown);
            // 
            // groupPreview
            // 
            this.groupPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupPreview.Controls.Add(this.picPreview);
            this.groupPreview.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupPreview.Location = new System.Drawing.Point(15, 311);
            this.groupPreview.Name = "groupPreview";
            this.groupPreview.Size = new System.Drawing.Size(672, 189);
            this.groupPreview.TabIndex = 199;
            this.groupPreview.TabStop = false;
            this.groupPreview.Text = "Preview";
            // 
            // picPreview
            // 
            this.picPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.picPreview.Location = new System.Drawing.Point(6, 19);
            this.picPreview.Name = "picPreview";
            this.picPreview.Size = new System.Drawing.Size(657, 160);
            this.picPreview.TabIndex = 0;
            this.picPreview.TabStop = false;
            this.picPreview.SizeChanged += new System.EventHandler(this.picPreview_SizeChanged);
            // 
            // butCancel
            // 
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.butCancel.Location = new System.Drawing.Point(608, 506);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(70, 25);
            this.butCancel.TabIndex = 210;
            this.butCancel.Text = "Cancel";
            this.butCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butCancel, "Cancel changes and exit dialog");
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // butRename
            // 
            this.butRename.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.butRename.Location = new System.Drawing.Point(93, 253);
            this.butRename.Name = "butRename";
            this.butRename.Size = new System.Drawing.Size(75, 23);
            this.butRename.TabIndex = 240;
            this.butRename.Text = "Rename";
            this.butRename.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butRename, "Rename selected multiline style");
            this.butRename.UseVisualStyleBackColor = true;
            this.butRename.Click += new System.EventHandler(this.butRename_Click);
            // 
            // butCurrent
            // 
            this.butCurrent.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCurrent.Location = new System.Drawing.Point(93, 282);
            this.butCurrent.Name = "butCurrent";
            this.butCurrent.Size = new System.Drawing.Size(75, 23);
            this.butCurrent.TabIndex = 260;
            this.butCurrent.Text = "Current";
            this.butCurrent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butCurrent, "Set selected style as active");
            this.butCurrent.UseVisualStyleBackColor = true;
            this.butCurrent.Click += new System.EventHandler(this.butCurrent_Click);
            // 
            // butRemove
            // 
            this.butRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butRemove.Location = new System.Drawing.Point(15, 282);
            this.butRemove.Name = "butRemove";
            this.butRemove.Size = new System.Drawing.Size(75, 23);
            this.butRemove.TabIndex = 250;
            this.butRemove.Text = "Remove";
            this.butRemove.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butRemove, "Remove selected multiline style");
            this.butRemove.UseVisualStyleBackColor = true;
            this.butRemove.Click += new System.EventHandler(this.butRemove_Click);
            // 
            // butAdd
            // 
            this.butAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butAdd.Location = new System.Drawing.Point(15, 253);
            this.butAdd.Name = "butAdd";
            this.butAdd.Size = new System.Drawing.Size(75, 23);
            this.butAdd.TabIndex = 230;
            this.butAdd.Text = "Add";
            this.formToolTip.SetToolTip(this.butAdd, "Add new multiline style");
            this.butAdd.UseVisualStyleBackColor = true;
            this.butAdd.Click += new System.EventHandler(this.butAdd_Click);
            // 
            // butOk
            // 
            this.butOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butOk.Location = new System.Drawing.Point(535, 506);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(70, 25);
            this.butOk.TabIndex = 200;
            this.butOk.Text = "Apply";
            this.butOk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butOk, "Keep changes and exit dialog");
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.butOk_Click);
            // 
            // frmMultilineStyles
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ClientSize = new System.Drawing.Size(699, 541);
            this.Controls.Add(this.butRename);
            this.Controls.Add(this.groupPreview);
            this.Controls.Add(this.groupSelected);
            this.Controls.Add(this.butCurrent);
            this.Controls.Add(this.butRemove);
            this.Controls.Add(this.butAdd);
            this.Controls.Add(this.labActiveStyle);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listMultistyles);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.butCancel);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 520);
            this.Name = "frmMultilineStyles";
            this.ShowInTaskbar = false;
            this.Text = "Multiline Styles";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMultilineStyles_FormClosed);
            this.Load += new System.EventHandler(this.frmMultilineStyles_Load);
            this.groupSelected.ResumeLayout(false);
            this.groupSelected.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgFillColor)).EndInit();
            this.groupElement.ResumeLayout(false);
            this.groupElement.PerformLayout();
            this.groupPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #endregion





    }


}

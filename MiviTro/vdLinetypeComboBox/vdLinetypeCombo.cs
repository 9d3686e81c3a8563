/*
 * Shows one line type in an owner-drawn combo box, whose tiny native drop-down is replaced by a
 * ListForm popup that this control opens and keeps as wide as itself. A document assigned through
 * LinetypesDocument feeds it events: changes to the grip selection, to the active line type or to
 * an entity's line type decide which line type is shown, and a blank item means none or a mix.
 * Once UserLinetype holds a line type, those document events are ignored and that line type stays
 * shown. mShowingLinetype is the state shared by the combo's single item and the popup's
 * highlight.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace vdLinetypeComboBox
{
    /// <summary>
    /// A drop-down of the line types of a document. It shows the active line type, or the line type of the selected
    /// entities, and sets the one the user picks; with UserLinetype set it only reports the user's choice.
    /// </summary>
    [Guid("A41C8F5E-6B2D-4E1A-9C3F-8D7E2B5A1C93"), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdLinetypeCombo)), ComVisible(true)]
    public class vdLinetypeCombo : UserControl, IvdLinetypeCombo
    {
        internal Brush mSelectedLinetypeColor = Brushes.LightBlue;
        internal Brush mBackgroundColor = Brushes.White;
        internal Brush mTextColor = Brushes.Black;
        internal Font mFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular);
        internal vdLineType mShowingLinetype;
        internal vdLineType mUserLinetype;
        internal bool mIsShowingActiveLinetype = true;
        internal vdDocument mDoc;
        internal int mMaxNumberOfLinetypesShown = 8;
        internal Form mMainForm;
        internal vdSelection mgripset;
        internal bool mDisableEntityEvents;
        bool misUserLinetype;
        bool mShowIconImage = true;
        internal ComboBox MaincomboBox;
        PictureBox pictureBox1;
        ListForm frm;

        /// <summary>
        /// The sender is marshalled to COM clients as an IDispatch.
        /// </summary>
        public delegate void LinetypeSelectedEventHandler([MarshalAs(UnmanagedType.IDispatch)] object sender);
        public event LinetypeSelectedEventHandler LinetypeSelected;
        internal void RaiseLinetypeSelected()
        {
            // Raised with this control as the sender; nothing happens when no handler is attached.
            if (LinetypeSelected != null) LinetypeSelected(this);
        }

        public vdLinetypeCombo()
        {
            MaincomboBox = new ComboBox();
            pictureBox1 = new PictureBox();
            MaincomboBox.DrawMode = DrawMode.OwnerDrawFixed;
            MaincomboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // A height of 1 keeps the native list out of view, so only the ListForm popup shows
            // the line types.
            MaincomboBox.DropDownHeight = 1;
            // The combo starts at x 26, beside the 24-pixel-wide picture box; ShowIconImage
            // recomputes this layout.
            MaincomboBox.Location = new Point(26, 0);
            MaincomboBox.DrawItem += new DrawItemEventHandler(MaincomboBox_DrawItem);
            MaincomboBox.Resize += new EventHandler(MaincomboBox_Resize);
            pictureBox1.Location = new Point(0, 0);
            pictureBox1.Size = new Size(24, 21);
            Controls.Add(pictureBox1);
            Controls.Add(MaincomboBox);
            BackColor = Color.Transparent;
            Size = new Size(200, 21);
            frm = new ListForm();
            // The popup gets this control so it can read its document, colors and shown line type.
            frm.SetDoc(this);
            frm.FormBorderStyle = FormBorderStyle.None;
            frm.ShowInTaskbar = false;
            frm.Width = Width;
            frm.MainlistBox.ItemHeight = MaincomboBox.ItemHeight;
        }

        /// <summary>
        /// Detaches from the document before it is replaced or on dispose; with mShowingLinetype
        /// cleared, FillActiveLinetype leaves a single blank item.
        /// </summary>
        void OnUnitialize(vdDocument doc)
        {
            if (doc == null) return;
            doc.OnAfterModifyObject -= doc_OnAfterModifyObject;
            doc.ActionLayoutActivated -= doc_ActionLayoutActivated;
            doc.GripSelectionModified -= doc_GripSelectionModified;
            // The popup only opens while a document is assigned, because OnInitialize attaches
            // this handler again.
            MaincomboBox.DropDown -= MaincomboBox_DropDown;
            mgripset = null;
            mShowingLinetype = null;
            mDoc = null;
            FillActiveLinetype();
        }

        void OnInitialize(vdDocument doc)
        {
            if (doc == null) return;
            mgripset = doc.GetGripSelection();
            mIsShowingActiveLinetype = true;
            // In user mode the user's line type stays shown; otherwise the document's active line
            // type is shown.
            mShowingLinetype = misUserLinetype ? mUserLinetype : doc.ActiveLineType;
            doc.OnAfterModifyObject += doc_OnAfterModifyObject;
            doc.ActionLayoutActivated += doc_ActionLayoutActivated;
            doc.GripSelectionModified += doc_GripSelectionModified;
            MaincomboBox.DropDown += MaincomboBox_DropDown;
            frm.SetDoc(this);
            frm.FillLinetypes();
        }

        void doc_GripSelectionModified(object sender, vdLayout layout, vdSelection gripSelection)
        {
            // In user mode, selection changes must not replace the user's line type.
            if (misUserLinetype) return;
            mgripset = gripSelection;
            if (gripSelection.Count == 0)
            {
                mIsShowingActiveLinetype = true;
                mShowingLinetype = mDoc.ActiveLineType;
            }
            else
            {
                // The first entity's line type is shown only if every selected entity shares it; a
                // mix gives null, shown as a blank item.
                mShowingLinetype = CheckLinetype(gripSelection[0].LineType);
                mIsShowingActiveLinetype = false;
            }
            FillActiveLinetype();
        }

        void doc_ActionLayoutActivated(object sender, vdLayout deactivated, vdLayout activated)
        {
            mgripset = activated.Document.GetGripSelection();
        }

        /// <summary>The line type when every selected entity has it, else null.</summary>
        vdLineType CheckLinetype(vdLineType linetype)
        {
            if (mgripset != null)
                foreach (vdFigure ent in mgripset)
                    if (ent.LineType != linetype) return null;
            return linetype;
        }

        void doc_OnAfterModifyObject(object sender, string propertyname)
        {
            if (misUserLinetype || mDisableEntityEvents) return;
            if (propertyname == "ActiveLineType")
            {
                // A new active line type replaces the shown one only while no selection decides
                // it; the popup is refilled either way.
                if (mIsShowingActiveLinetype) mShowingLinetype = mDoc.ActiveLineType;
                FillActiveLinetype();
                frm.FillLinetypes();
            }
            else if (sender is vdFigure && propertyname == "LineType")
            {
                // The modified entity's line type is checked against the whole grip set, so a
                // mixed selection still shows blank.
                mShowingLinetype = CheckLinetype(((vdFigure)sender).LineType);
                mIsShowingActiveLinetype = false;
                FillActiveLinetype();
            }
        }

        /// <summary>The line type the user picked; setting it makes the combo report the choice only, without changing the document.</summary>
        public vdLineType UserLinetype
        {
            get { return mUserLinetype; }
            set
            {
                // Setting null ends user mode, and a blank item is shown until a document event
                // picks a line type.
                misUserLinetype = value != null;
                mUserLinetype = value;
                mShowingLinetype = value;
                FillActiveLinetype();
            }
        }

        public vdDocument LinetypesDocument
        {
            get { return mDoc; }
            set
            {
                // The old document is unsubscribed before mDoc changes, because OnUnitialize reads
                // only the document passed to it.
                OnUnitialize(mDoc);
                mDoc = value;
                OnInitialize(mDoc);
                FillActiveLinetype();
            }
        }

        public Form ApplicationsMainForm { get { return mMainForm; } set { mMainForm = value; } }
        /// <summary>
        /// The getter casts to SolidBrush; both the default brushes and the setter's brushes are
        /// solid.
        /// </summary>
        public Color SelectedLinetypeColor { get { return ((SolidBrush)mSelectedLinetypeColor).Color; } set { mSelectedLinetypeColor = new SolidBrush(value); } }
        public Color BackgroundColor { get { return ((SolidBrush)mBackgroundColor).Color; } set { mBackgroundColor = new SolidBrush(value); } }
        public Color TextColor { get { return ((SolidBrush)mTextColor).Color; } set { mTextColor = new SolidBrush(value); } }
        public Font LinetypeFont { get { return mFont; } set { mFont = value; } }
        /// <summary>
        /// style holds FontStyle flags as an int, e.g. 3 gives Bold | Italic.
        /// </summary>
        public void SetLinetypeFont(string name, float size, int style) { mFont = new Font(name, size, (FontStyle)style); }

        public int MaxNumberOfLinetypesShown
        {
            get { return mMaxNumberOfLinetypesShown; }
            set
            {
                mMaxNumberOfLinetypesShown = value;
                // Without a document there is nothing to list, so the refill waits for
                // OnInitialize.
                if (mDoc != null) frm.FillLinetypes();
            }
        }

        public bool ShowIconImage
        {
            get { return mShowIconImage; }
            set
            {
                mShowIconImage = value;
                pictureBox1.Visible = value;
                MaincomboBox.Location = new Point(value ? 26 : 0, 0);
                // With a width of 200 and the icon shown, the combo sits at x 26 and is 174 wide.
                MaincomboBox.Width = value ? Width - 26 : Width;
            }
        }

        internal void FillActiveLinetype()
        {
            // A reference match with the item already shown skips the rebuild, so the control does
            // not redraw needlessly.
            if (MaincomboBox.Items.Count > 0 && MaincomboBox.Items[0] == (object)mShowingLinetype) return;
            MaincomboBox.Items.Clear();
            // A null line type becomes an empty string, so the combo always holds exactly one
            // item, and it is selected.
            MaincomboBox.Items.Add(mShowingLinetype == null ? (object)"" : mShowingLinetype);
            MaincomboBox.SelectedIndex = 0;
        }

        /// <summary>Draws a line type: its name over a sample line.</summary>
        internal void _DrawItem(object sender, vdLineType linetype, DrawItemEventArgs e)
        {
            // Only the popup highlights the shown line type; the combo's own item always uses the
            // background color.
            Brush back = (linetype != null && linetype == mShowingLinetype && sender != MaincomboBox) ? mSelectedLinetypeColor : mBackgroundColor;
            e.Graphics.FillRectangle(back, e.Bounds);
            // The blank item of a null or mixed line type gets only the background.
            if (linetype == null) return;
            int y = e.Bounds.Top + e.Bounds.Height / 2;
            int half = e.Bounds.Left + e.Bounds.Width / 2;
            using (Pen pen = new Pen(((SolidBrush)mTextColor).Color))
                e.Graphics.DrawLine(pen, e.Bounds.Left + 4, y, half, y);
            // For bounds at x 0 that are 174 wide, the sample line runs from x 4 to x 87, and the
            // name fills x 92 to x 174; the width is at least 1 for very narrow bounds.
            Rectangle text = new Rectangle(half + 5, e.Bounds.Top, Math.Max(1, e.Bounds.Width / 2 - 5), e.Bounds.Height);
            e.Graphics.DrawString(linetype.Name, mFont, mTextColor, text);
        }

        void MaincomboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Only the single item at index 0 is drawn; an index of -1, given when there is no
            // item, is skipped.
            if (e.Index != 0 || e.Index > MaincomboBox.Items.Count - 1) return;
            // The blank string item casts to null, so only its background is drawn.
            _DrawItem(sender, MaincomboBox.Items[e.Index] as vdLineType, e);
        }

        void MaincomboBox_Resize(object sender, EventArgs e)
        {
            // The popup follows the width of the whole control, not the narrower combo.
            if (frm != null) frm.Width = Width;
        }

        void MaincomboBox_DropDown(object sender, EventArgs e)
        {
            if (!frm.isFormVisible())
            {
                // Refreshes the shown item before the popup opens, so its highlight matches the
                // combo.
                FillActiveLinetype();
                frm.ShowPopupForm();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Reapplying the current value re-lays out the combo for the new width.
            ShowIconImage = mShowIconImage;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from the document so that its events no longer reach a disposed
                // control.
                OnUnitialize(mDoc);
                if (frm != null) frm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

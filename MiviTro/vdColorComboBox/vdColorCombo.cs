/*
 * A COM-visible user control that shows a single color item in an owner-drawn combo box and opens
 * a ListForm popup in place of the native drop-down list. Assigning ColorDocument subscribes to
 * the document's modify, layout-activation and grip-selection events. Those handlers keep
 * mShowingColor in step with one of three sources: the active pen color, the shared pen color of
 * the grip-selected figures (null when they differ), or a fixed UserColor. FillActiveColor
 * rebuilds the single item from mShowingColor, and the popup writes these internal fields directly
 * before calling RaiseColorSelected. Static COM functions add and remove the control's CLSID
 * registry entries.
 */
using System;
using MiviTro.Professional.vdObjects;
using System.Windows.Forms;
using System.Drawing;
using MiviTro.Professional.vdCollections;
using System.ComponentModel;
using MiviTro.Serialize;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using MiviTro.Actions;
using MiviTro.Professional.vdPrimaries;
using System.Security.Permissions;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using MiviTro.Professional.Resources;
using System.Windows.Forms.Design.Behavior;


namespace vdColorComboBox
{
    /// <summary>
    /// Use the <see cref="vdColorComboBox.vdColorCombo"/> component to display a color selector for user.
    /// </summary>
    /// <remarks>
    /// To add a <b>vdColorCombo</b> component to a form, you must place it on the form in design view or create an instance of the component in code.
    /// </remarks>
    [GuidAttribute("2FA353C0-2118-46db-9855-A6A43D9F615B")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdColorCombo))]
    [ComVisible(true)]
    [ToolboxBitmap(typeof(toolboximage), "vdDocumentComponent")]
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    [SecurityPermissionAttribute(SecurityAction.Assert, UnmanagedCode = true)]
    [UIPermissionAttribute(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
    [UIPermissionAttribute(SecurityAction.Assert, Clipboard = UIPermissionClipboard.AllClipboard)]
    public class vdColorCombo : UserControl, IvdColorCombo
    {

        /// <summary>
        /// The delegate representing the ColorSelected event handler.
        /// </summary>
        /// <param name="sender">The control invoked the event.</param>
        public delegate void ColorSelectedEventHandler([MarshalAs(UnmanagedType.IDispatch)] object sender);
        /// <summary>
        /// Occurs when color selected by user.
        /// </summary>
        public event ColorSelectedEventHandler ColorSelected;
        /// <summary>
        /// Called by ListForm after a pick and after a dismissal; raises the event only when a
        /// handler is attached.
        /// </summary>
        internal void RaiseColorSelected()
        {
            if (this.ColorSelected != null)
                ColorSelected(this);
        }

        internal vdDocument mDoc;
        ListForm frm;
        internal System.Windows.Forms.Form mMainForm;
        /// <summary>
        /// Grip selection read from the document. It is refreshed when a layout is activated, and
        /// ListForm applies picks to its figures.
        /// </summary>
        internal vdSelection mgripset;
        /// <summary>
        /// Color shown as the combo's only item; null means the selected figures have different
        /// colors, and the item is drawn blank.
        /// </summary>
        internal vdColor mShowingColor;
        /// <summary>
        /// Set by ListForm while it recolors figures, so doc_OnAfterModifyObject skips the
        /// per-figure notifications.
        /// </summary>
        internal bool mDisableEntityEvents;

        /// <summary>
        /// When non-null it takes priority: document events stop changing the display, and picks
        /// replace this color instead of changing the document.
        /// </summary>
        internal vdColor mUserColor;
        internal Brush mBackgroundColor = Brushes.White;
        internal Brush mTextColor = Brushes.Black;
        internal Font mFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular);
        /// <summary>
        /// True while the display follows doc.ActivePenColor; false once it follows the figures'
        /// pen colors.
        /// </summary>
        internal bool mIsShowingActiveColor = true;

        internal System.Windows.Forms.ComboBox MaincomboBox;
        private System.Windows.Forms.PictureBox pictureBox1;
        bool mShowIconImage = true;

        /// <summary>
        /// The OwnerDrawFixed mode and a drop-down height of 1 leave the native list effectively
        /// empty. The popup form is created once here and reused for every drop-down.
        /// </summary>
        public vdColorCombo()
        {
            InitializeComponent();
            MaincomboBox.DrawMode = DrawMode.OwnerDrawFixed;
            MaincomboBox.DropDownHeight = 1;
            frm = new ListForm();
            frm.SetDoc(this);
            frm.FormBorderStyle = FormBorderStyle.None;
            frm.ShowInTaskbar = false;
            frm.Location = this.PointToScreen(new Point(0, 18));

            frm.Width = Width;
        }

        /// <summary>
        /// Detaches the handlers that OnInitialize attached, using new delegates that match by
        /// target and method. It also removes the DropDown handler, so a combo with no document no
        /// longer opens the popup, and it blanks the item.
        /// </summary>
        void OnUnitialize(vdDocument doc)
        {
            if (doc == null)
                return;
            doc.OnAfterModifyObject -= new MiviTro.Professional.vdObjects.vdDocument.AfterModifyObjectEventHandler(doc_OnAfterModifyObject);
            doc.ActionLayoutActivated -= new vdDocument.ActionLayoutActivatedEventHandler(doc_ActionLayoutActivated);
            doc.GripSelectionModified -= new vdDocument.GripSelectionModifiedEventHandler(doc_GripSelectionModified);
            MaincomboBox.DropDown -= new EventHandler(MaincomboBox_DropDown);
            mgripset = null;
            mShowingColor = null;
            mUserColor = null;
            FillActiveColor();
            frm.SetDoc(this);
            mDoc = null;
        }
        /// <summary>
        /// Starts in active-color mode, showing the document's pen color, then subscribes to
        /// document events and to the combo's drop-down.
        /// </summary>
        void OnInitialize(vdDocument doc)
        {
            if (doc == null)
                return;
            mgripset = doc.GetGripSelection();
            mIsShowingActiveColor = true;
            mShowingColor = doc.ActivePenColor;
            FillActiveColor();
            doc.OnAfterModifyObject += new MiviTro.Professional.vdObjects.vdDocument.AfterModifyObjectEventHandler(doc_OnAfterModifyObject);
            doc.ActionLayoutActivated += new vdDocument.ActionLayoutActivatedEventHandler(doc_ActionLayoutActivated);
            doc.GripSelectionModified += new vdDocument.GripSelectionModifiedEventHandler(doc_GripSelectionModified);
            MaincomboBox.DropDown += new EventHandler(MaincomboBox_DropDown);
            frm.SetDoc(this);
        }

        /// <summary>
        /// A user color, when set, always wins. An empty selection returns to the active pen color.
        /// Otherwise a shared color is sought: red, red, blue gives null and a blank item. Figures
        /// with no pen color are skipped, and a null first color leaves col null.
        /// </summary>
        private void doc_GripSelectionModified(object sender, vdLayout layout, vdSelection gripSelection)
        {
            if (this.mUserColor != null)
            {
                mShowingColor = this.mUserColor;
                FillActiveColor();
                return;
            }
            if (gripSelection.Count == 0)
            {
                mIsShowingActiveColor = true;
                mShowingColor = mDoc.ActivePenColor;
                FillActiveColor();
            }
            else
            {
                vdColor col = gripSelection[0].PenColor;
                if(col!=null)
                foreach (vdFigure fig in gripSelection)
                {
                    if (fig.PenColor==null)
                        continue;
                    if (!fig.PenColor.Equals(col))
                    {
                        col = null;
                        break;
                    }
                }
                mShowingColor = col;
                FillActiveColor();
                mIsShowingActiveColor = false;
            }
        }

        private void doc_ActionLayoutActivated(object sender, vdLayout deactivated, vdLayout activated)
        {
            // Reads the grip selection again from the activated layout's document, so picks go to
            // the current selection.
            mgripset = activated.Document.GetGripSelection();
        }

        /// <summary>
        /// Returns lay only if every selected figure with a pen color has an equal one, otherwise
        /// null; an empty selection returns lay.
        /// </summary>
        private vdColor CheckColor(vdColor lay)
        {
            vdColor temp;
            foreach (vdFigure fig in mgripset)
            {
                temp = fig.PenColor;
                if (temp == null)
                    continue;
                if (!temp.Equals(lay))
                    return null;
            }
            return (lay);
        }

        /// <summary>
        /// Gets or sets the <see cref="MiviTro.Professional.vdObjects.vdColor"/>.
        /// </summary>
        /// <value>The user color.</value>
        public vdColor UserColor
        {
            get { return mUserColor; }
            // Setting null leaves the item blank until a document event sets mShowingColor again.
            set
            {
                mUserColor = value;
                mShowingColor = mUserColor;
                FillActiveColor();
            }
        }

        /// <summary>
        /// Gets or sets the vdDocument assosiated to the object.
        /// </summary>
        /// <value>The vdDocument assosiated to the object.</value>
        public vdDocument ColorDocument
        {
            get { return mDoc; }
            // The old document is detached before the new one is attached. Both calls ignore null,
            // so assigning null only detaches.
            set
            {
                OnUnitialize(this.mDoc);
                mDoc = value;
                OnInitialize(this.mDoc);
                FillActiveColor();
            }
        }
        /// <summary>
        /// Gets or Sets the Applications main form of the component assosiate control.
        /// </summary>
        /// <remarks>
        /// If you want to ensure that the color selector will not be shown outside the application main form, you must set this property as the main form of your application.
        /// </remarks>
        /// <value>The main form.</value>
        public System.Windows.Forms.Form ApplicationsMainForm
        {
            get { return mMainForm; }
            set
            {
                mMainForm = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Drawing.Color"/> of the control's background.
        /// </summary>
        /// <value>The color of the background.</value>
        public Color BackgroundColor
        {
            get { return (mBackgroundColor as SolidBrush).Color; }
            // The brush is stored and used by MaincomboBox_DrawItem to fill the item background;
            // the getter reads its color back.
            set { mBackgroundColor = new SolidBrush(value); }
        }


        /// <summary>
        /// Gets or sets the <see cref="System.Drawing.Color"/> of the control's text.
        /// </summary>
        /// <value>The color of the text.</value>
        public Color TextColor
        {
            get { return (mTextColor as SolidBrush).Color; }
            set { mTextColor = new SolidBrush(value); }
        }

        /// <summary>
        /// Gets or sets the current <see cref="System.Drawing.Font"/>
        /// </summary>
        /// <value>The color font.</value>
        public Font ColorFont
        {
            get { return mFont; }
            set { mFont = value; }
        }

        /// <summary>
        /// Sets the font of the control.
        /// </summary>
        /// <param name="name">The name of the font.</param>
        /// <param name="size">The size of the font.</param>
        /// <param name="style">The syle of the font.</param>
        public void SetColorFont(string name, float size, int style)
        {
            // The style integer is cast to FontStyle flags; for example 3 is Bold (1) combined
            // with Italic (2).
            mFont = new System.Drawing.Font(name, size, (FontStyle)style);
        }

        /// <summary>
        /// Gets or Sets if the control will show the icon image
        /// next to the combo box.
        /// </summary>
        /// <value><c>true</c> if show icon image; otherwise, <c>false</c>.</value>
        public bool ShowIconImage
        {
            get { return mShowIconImage; }
            set
            {
                mShowIconImage = value;
                // The icon is 25 pixels wide at x=0 and the combo starts at 26. A 183-pixel
                // control therefore gives the combo 183 - 25 - 1 = 157 pixels, the designer width.
                if (mShowIconImage)
                {
                    pictureBox1.Visible = true;
                    MaincomboBox.Location = new Point(26, 0);
                    MaincomboBox.Width = this.Width - pictureBox1.Width - 1;
                }
                else
                {
                    pictureBox1.Visible = false;
                    MaincomboBox.Location = new Point(0, 0);
                    MaincomboBox.Width = this.Width;
                }
            }
        }


        /// <summary>
        /// Always leaves exactly one item, at index 0. A null color adds an empty string, which
        /// DrawItem skips because it is not a vdColor, so the box looks blank.
        /// </summary>
        internal void FillActiveColor()
        {
            MaincomboBox.Items.Clear();
            if (mShowingColor != null)
                MaincomboBox.Items.Add(mShowingColor);
            else
                MaincomboBox.Items.Add("");
            MaincomboBox.SelectedIndex = 0;
        }

        private void doc_OnAfterModifyObject(object sender, string propertyname)
        {
            // Ignored during ListForm's bulk recolor and while a user color is fixed.
            if (mDisableEntityEvents)
                return;
            if (mUserColor != null)
                return;
            // An active pen color change updates the display only in active-color mode, but the
            // item is always rebuilt.
            if (propertyname == "ActivePenColor")
            {
                if (mIsShowingActiveColor)
                    mShowingColor = mDoc.ActivePenColor;
                FillActiveColor();
            }
            else
            {
                vdFigure ent = sender as vdFigure;
                // When a figure's PenColor changes, CheckColor tests its color against the whole
                // grip selection, and the display switches to figure mode.
                if (ent != null && propertyname == "PenColor")
                {
                    vdColor cc = CheckColor(ent.PenColor);
                    mShowingColor = cc;
                    FillActiveColor();
                    mIsShowingActiveColor = false;
                }
            }
        }

        /// <summary>
        /// Draws only item 0, and only when a document is set: the background, then a 10x10 swatch
        /// at offset 2,2 with a black border, then text 14 pixels in.
        /// </summary>
        private void MaincomboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            if (mDoc == null)
                return;
            if (e.Index != 0)
                return;

            if (e.Index > MaincomboBox.Items.Count - 1)
                return; //can added to prevent exception on layer delete
            vdColor cc = MaincomboBox.Items[e.Index] as vdColor;
            if (cc == null)
                return;
            Brush mBrush = mTextColor;
            e.Graphics.FillRectangle(mBackgroundColor, new Rectangle(e.Bounds.Location.X,
                e.Bounds.Location.Y, e.Bounds.Width, e.Bounds.Height));
            Brush br = new SolidBrush(cc.AsSystemColor());
            Rectangle colorRect = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 10, 10);
            e.Graphics.FillRectangle(br, colorRect);
            e.Graphics.DrawRectangle(new Pen(Brushes.Black), colorRect);
            Rectangle textRect = new Rectangle(e.Bounds.Left + 14, e.Bounds.Top, e.Bounds.Width - 14, e.Bounds.Height);

            string txt = cc.ToString();
            // Index-based colors get their RGB values added, so a color shown as some name becomes
            // name(255,0,0).
            if (cc.ColorFlag == vdColor.ColorType.ByColorIndex)
                txt += string.Format("({0},{1},{2})", cc.Red.ToString(), cc.Green.ToString(), cc.Blue.ToString());
            e.Graphics.DrawString(txt, mFont, mBrush, textRect);
            float size = e.Graphics.MeasureString(txt, mFont).Width;
        }

        /// <summary>
        /// Keeps the control at least 160 pixels wide and keeps the popup the same width as the
        /// control.
        /// </summary>
        private void MaincomboBox_Resize(object sender, EventArgs e)
        {
            if (this.Width < 160)
                this.Width =  160;
            if (frm != null)
                frm.Width = this.Width;
        }

        /// <summary>
        /// Always reports 160x21 and ignores the value assigned, including the designer's 100x21.
        /// </summary>
        public override Size MinimumSize
        {
            get
            {
                return new Size(160, 21);
            }
            set
            {
                base.MinimumSize = new Size(160, 21);
            }
        }
        private void MaincomboBox_DropDown(object sender, EventArgs e)
        {
            
            // Opens the popup only when it is not already visible, after refreshing the item.
            if (!frm.isFormVisible())
            {
                FillActiveColor();
                frm.ShowPopupForm();

            }
        }
        #region COM Registration

        /// <summary>
        /// Adds ActiveX control subkeys under the class's CLSID key in HKEY_CLASSES_ROOT: control
        /// and insertable markers, misc status, the in-process server, the toolbox bitmap, the type
        /// library, the version and the implemented categories.
        /// </summary>
        [ComRegisterFunction()]
        private static void ComRegister(System.Type t)
        {
            String regString = "CLSID\\" + t.GUID.ToString("B");
            using (RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(regString, true))
            {
                RegistryKey implementedCategories = regKey.CreateSubKey("Control");
                implementedCategories.Close();
                RegistryKey miscStatus = regKey.CreateSubKey("MiscStatus");
                miscStatus.SetValue("", "131473");
                RegistryKey status0 = miscStatus.CreateSubKey("1");
                status0.SetValue("", "131473");
                miscStatus.Close();
                status0.Close();

                RegistryKey insertable = regKey.CreateSubKey("Insertable");
                insertable.SetValue("", "");
                insertable.Close();
                RegistryKey inprocServer32 = regKey.CreateSubKey("InprocServer32");
                inprocServer32.SetValue("", System.Environment.SystemDirectory + @"\mscoree.dll");
                inprocServer32.Close();
                RegistryKey toolBox = regKey.CreateSubKey("ToolboxBitmap32");
                toolBox.SetValue("", MiviTro.Serialize.Activator.GetAssemplyPath() + "\\fenberel.ocx , 207", Microsoft.Win32.RegistryValueKind.String);
                toolBox.Close();
                RegistryKey typelib = regKey.CreateSubKey("TypeLib");
                // The TypeLib value is the assembly-level Guid attribute, written only when that
                // attribute is present.
                object[] objs = typeof(vdColorCombo).Assembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
                if ((objs != null) && objs.Length > 0)
                {

                    GuidAttribute guid = objs[0] as GuidAttribute;
                    if (guid != null)
                        typelib.SetValue("", guid.Value);
                }
                typelib.Close();
                RegistryKey version = regKey.CreateSubKey("Version");
                System.Version ver = t.Assembly.GetName().Version;
                // The version is written as Major.Minor, for example 2.1 for assembly version
                // 2.1.0.0.
                string val = string.Format("{0}.{1}", ver.Major, ver.Minor);
                version.SetValue("", val);
                version.Close();

                RegistryKey impCat = regKey.CreateSubKey("Implemented Categories");
                impCat.CreateSubKey("{40FC6ED4-2438-11CF-A3DB-080036F12502}").Close();
                impCat.CreateSubKey("{62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}").Close();
                impCat.CreateSubKey("{7DD95801-9882-11CF-9FA9-00AA006C42C4}").Close();
                impCat.CreateSubKey("{7DD95802-9882-11CF-9FA9-00AA006C42C4}").Close();
                impCat.Close();
                regKey.Close();

            }

        }

        [ComUnregisterFunction()]
        private static void ComUnregister(System.Type t)
        {
            // Deletes the whole CLSID subtree; any error, such as the key not existing, is
            // swallowed.
            string regString = "CLSID\\" + t.GUID.ToString("B");

            try
            {
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(regString);
            }
            catch
            {

            }
        }
        #endregion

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

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(vdColorCombo));
            this.MaincomboBox = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // MaincomboBox
            // 
            this.MaincomboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.MaincomboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.MaincomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MaincomboBox.Location = new System.Drawing.Point(26, 0);
            this.MaincomboBox.Name = "MaincomboBox";
            this.MaincomboBox.Size = new System.Drawing.Size(157, 21);
            this.MaincomboBox.TabIndex = 0;
            this.MaincomboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.MaincomboBox_DrawItem);
            this.MaincomboBox.Resize += new System.EventHandler(this.MaincomboBox_Resize);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(25, 21);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // vdColorCombo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.MaincomboBox);
            this.MaximumSize = new System.Drawing.Size(300, 21);
            this.MinimumSize = new System.Drawing.Size(100, 21);
            this.Name = "vdColorCombo";
            this.Size = new System.Drawing.Size(183, 21);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }


}

/*
 * A user control that shows one line weight in an owner-drawn combo box and opens a separate popup
 * list form instead of the native drop-down. Setting LineWeightDocument unhooks the previous
 * document and hooks the new one. From then on, grip-selection changes, object modifications and
 * layout switches recompute mShowingLineWeight, and FillActiveLineWeight pushes it into the combo
 * as its single item. The shown value comes from UserLineWeight once assigned; otherwise from the
 * common weight of the gripped figures; otherwise from the document's active weight. _DrawItem
 * paints a sample stroke and a text label for a weight, and static COM functions write ActiveX
 * registry keys.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Render;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdObjects;
namespace vdLineWeightComboBox
{
    [System.Runtime.InteropServices.Guid("F32D0606-C010-44a0-B1B6-732B4BB7F902"), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None), System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdLineWeightCombo)), System.Runtime.InteropServices.ComVisible(true), ToolboxBitmap(typeof(MiviTro.Professional.Resources.toolboximage), "vdDocumentComponent"), System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Assert, UnmanagedCode = true), System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.Assert, Clipboard = System.Security.Permissions.UIPermissionClipboard.AllClipboard), System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Assert, Name = "FullTrust"), System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.Assert, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
    public class vdLineWeightCombo : UserControl, IvdLineWeightCombo
    {
        /// <summary>
        /// Sentinel meaning no single weight applies, such as a mixed selection or no document;
        /// _DrawItem draws nothing for it.
        /// </summary>
        private const VdConstLineWeight NoLineWeight = (VdConstLineWeight)(-5);

        internal System.Drawing.Brush mSelectedLineWeightColor = Brushes.LightBlue;
        internal System.Drawing.Brush mBackgroundColor = Brushes.White;
        internal System.Drawing.Brush mTextColor = Brushes.Black;
        internal System.Drawing.Font mFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular);
        /// <summary>
        /// Value currently displayed; it is the combo's only item and selects which entry _DrawItem
        /// highlights.
        /// </summary>
        internal VdConstLineWeight mShowingLineWeight = NoLineWeight;
        internal VdConstLineWeight mUserLineWeight = VdConstLineWeight.LW_BYLAYER;
        /// <summary>
        /// True while the shown value follows the document's active weight rather than the
        /// selection; it also decides how GetLineWeightWidth resolves ByLayer.
        /// </summary>
        internal bool mIsShowingActiveLineWeight = true;
        internal vdDocument mDoc;
        internal int mMaxNumberOfLineWeightsShown = 8;
        private bool mShowIconImage = true;
        internal System.Windows.Forms.Form mMainForm = null;
        /// <summary>
        /// Grip selection of the current document, replaced on layout activation and read by
        /// CheckLineWeight and by the ByLayer width lookup.
        /// </summary>
        internal vdSelection mgripset;
        /// <summary>
        /// When true, doc_OnAfterModifyObject ignores every modification.
        /// </summary>
        internal bool mDisableEntityEvents = false;
        /// <summary>
        /// Set by the UserLineWeight setter and cleared only in OnUnitialize; while set, selection
        /// and modify events stop following the document.
        /// </summary>
        internal bool misUserLineWeight = false;

        /// <summary>
        /// The sender is marshalled as IDispatch so COM clients receive the control as an
        /// automation object.
        /// </summary>
        public delegate void LineWeightEventHandler([MarshalAs(UnmanagedType.IDispatch)] object sender);
        public event LineWeightEventHandler LineWeightSelected;
        internal void RaiseLineWeightSelected()
        {
            if (LineWeightSelected != null)
                LineWeightSelected(this);
        }
        private ListForm frm;
        /// <summary>
        /// The constructor replaces the designer's OwnerDrawVariable with OwnerDrawFixed. A
        /// drop-down height of 1 leaves the native list practically invisible, so the popup form
        /// stands in for it. The popup position is computed once here, 18 pixels below the
        /// control's origin, while later resizes only update its width.
        /// </summary>
        public vdLineWeightCombo()
        {
            InitializeComponent();
            this.MaincomboBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.MaincomboBox.DropDownHeight = 1;
            frm = new ListForm();
            frm.SetDoc(this);
            frm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            frm.ShowInTaskbar = false;
            System.Drawing.Point pt = this.PointToScreen(new Point(0, 18));
            frm.Location = pt;
            frm.Width = this.Width;
            frm.MainlistBox.ItemHeight = this.MaincomboBox.ItemHeight;
        }

        /// <summary>
        /// Detaches from the old document, including the DropDown handler, so the popup cannot open
        /// without a document. It refills the combo and popup while mDoc is still set, then resets
        /// the shown and user weights to the sentinel. It clears the user override so the next
        /// document follows its own selection.
        /// </summary>
        private void OnUnitialize(vdDocument doc)
        {
            if (doc == null)
                return;
            doc.OnAfterModifyObject -= doc_OnAfterModifyObject;
            doc.ActionLayoutActivated -= doc_ActionLayoutActivated;
            doc.GripSelectionModified -= doc_GripSelectionModified;
            this.MaincomboBox.DropDown -= MaincomboBox_DropDown;
            mgripset = null;
            FillActiveLineWeight();
            frm.SetDoc(this);
            frm.FillLineWeight();
            mShowingLineWeight = NoLineWeight;
            mUserLineWeight = NoLineWeight;
            misUserLineWeight = false;
            this.mDoc = null;
        }

        /// <summary>
        /// Called after mDoc is assigned; it starts in active-weight mode with the document's
        /// ActiveLineWeight and subscribes to the document events and DropDown.
        /// </summary>
        private void OnInitialize(vdDocument doc)
        {
            if (doc == null)
                return;
            mgripset = doc.GetGripSelection();
            mIsShowingActiveLineWeight = true;
            mShowingLineWeight = doc.ActiveLineWeight;
            FillActiveLineWeight();
            doc.OnAfterModifyObject += doc_OnAfterModifyObject;
            doc.ActionLayoutActivated += doc_ActionLayoutActivated;
            doc.GripSelectionModified += doc_GripSelectionModified;
            this.MaincomboBox.DropDown += MaincomboBox_DropDown;
            frm.SetDoc(this);
            frm.FillLineWeight();
        }

        /// <summary>
        /// In override mode the user weight is re-shown regardless of the selection. Otherwise an
        /// empty selection falls back to the active weight. A non-empty one shows the weight shared
        /// by every gripped figure, so weights 25, 25 and 50 give the sentinel and a blank combo.
        /// </summary>
        void doc_GripSelectionModified(object sender, vdLayout layout, vdSelection gripSelection)
        {
            if (misUserLineWeight)
            {
                mShowingLineWeight = mUserLineWeight;
                FillActiveLineWeight();
            }
            else
            {
                if (gripSelection.Count == 0)
                {
                    this.mIsShowingActiveLineWeight = true;
                    this.mShowingLineWeight = mDoc.ActiveLineWeight;
                    FillActiveLineWeight();
                }
                else
                {

                    // The first figure is the reference; comparing it with itself in the loop
                    // changes nothing.
                    VdConstLineWeight lineWeight = gripSelection[0].LineWeight;
                    foreach (vdFigure fig in gripSelection)
                    {
                        if (fig.LineWeight != lineWeight)
                        {
                            lineWeight = NoLineWeight;
                            break;
                        }
                    }
                    this.mShowingLineWeight = lineWeight;
                    FillActiveLineWeight();
                    this.mIsShowingActiveLineWeight = false;
                }
            }
        }
        /// <summary>
        /// Rebinds the grip set to the activated layout's document so later checks read the current
        /// selection.
        /// </summary>
        void doc_ActionLayoutActivated(object sender, vdLayout deactivated, vdLayout activated)
        {
            mgripset = activated.Document.GetGripSelection();
        }

        /// <summary>
        /// Returns the given weight when every gripped figure has it, otherwise the sentinel; an
        /// empty grip set returns it unchanged.
        /// </summary>
        VdConstLineWeight CheckLineWeight(VdConstLineWeight lineweight)
        {
            foreach (vdFigure ent in mgripset)
                if (ent.LineWeight != lineweight)
                    return NoLineWeight;
            return lineweight;
        }

        public VdConstLineWeight UserLineWeight
        {
            get
            {
                return mUserLineWeight;
            }
            // Assigning any value, including ByLayer, switches into override mode until a new
            // document is set.
            set
            {
                misUserLineWeight = true;
                mUserLineWeight = value;
                mShowingLineWeight = mUserLineWeight;
                FillActiveLineWeight();
            }
        }

        public MiviTro.Professional.vdObjects.vdDocument LineWeightDocument
        {
            get { return mDoc; }
            // Order matters: OnUnitialize must run on the old mDoc before it is replaced. Setting
            // the same document again unsubscribes before resubscribing, so handlers are not
            // doubled, and null leaves the control detached.
            set
            {
                this.OnUnitialize(mDoc);
                mDoc = value;
                this.OnInitialize(mDoc);
                FillActiveLineWeight();
            }
        }
        public System.Windows.Forms.Form ApplicationsMainForm
        {
            get { return mMainForm; }
            set { mMainForm = value; }
        }

        public System.Drawing.Color SelectedLineWeightColor
        {
            get { return (mSelectedLineWeightColor as SolidBrush).Color; }
            // Colours are stored as brushes because drawing fills with them; each set builds a new
            // SolidBrush, which the getter casts back.
            set { mSelectedLineWeightColor = new SolidBrush(value); }
        }

        public System.Drawing.Color BackgroundColor
        {
            get { return (this.mBackgroundColor as SolidBrush).Color; }
            set { this.mBackgroundColor = new SolidBrush(value); }
        }

        public System.Drawing.Color TextColor
        {
            get { return (this.mTextColor as SolidBrush).Color; }
            set { this.mTextColor = new SolidBrush(value); }
        }

        public System.Drawing.Font LineWeightFont
        {
            get { return this.mFont; }
            set { this.mFont = value; }
        }

        /// <summary>
        /// The integer is cast straight to FontStyle flags, so 1 gives Bold and 3 gives Bold and
        /// Italic. _DrawItem uses only the family and style, because the size is recomputed from
        /// the item height.
        /// </summary>
        public void SetLineWeightFont(string name, float size, int style)
        {
            this.mFont = new Font(name, size, (FontStyle)style);
        }

        public int MaxNumberOfLineWeightsShown
        {
            get { return this.mMaxNumberOfLineWeightsShown; }
            set
            {
                // The popup list is refilled immediately after the limit is stored.
                this.mMaxNumberOfLineWeightsShown = value;
                frm.FillLineWeight();
            }
        }

        public bool ShowIconImage
        {
            get
            {
                return mShowIconImage;
            }
            set
            {
                // With the icon shown, the combo starts at x = 26 beside the 29-pixel picture box.
                // A 250-pixel control gives the combo 250 - 29 - 1 = 220.
                mShowIconImage = value;
                if (mShowIconImage)
                {
                    this.pictureBox1.Visible = true;
                    this.MaincomboBox.Location = new Point(26, 0);
                    this.MaincomboBox.Width = this.Width - pictureBox1.Width - 1;
                }
                else
                {
                    this.pictureBox1.Visible = false;
                    this.MaincomboBox.Location = new Point(0, 0);
                    this.MaincomboBox.Width = this.Width;
                }
            }
        }

        /// <summary>
        /// The combo always holds exactly one item. If that item already equals the shown value, it
        /// returns without clearing, avoiding a needless reset and redraw. Selecting index 0 makes
        /// the combo paint the item.
        /// </summary>
        internal void FillActiveLineWeight()
        {
            if (this.MaincomboBox.Items.Count > 0)
                if ((VdConstLineWeight)this.MaincomboBox.Items[0] == this.mShowingLineWeight)
                    return;
            MaincomboBox.Items.Clear();
            if (this.mShowingLineWeight != NoLineWeight)
                this.MaincomboBox.Items.Add(this.mShowingLineWeight);
            else
                this.MaincomboBox.Items.Add(NoLineWeight);
            this.MaincomboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Ignored in override mode or while entity events are disabled.
        /// </summary>
        void doc_OnAfterModifyObject(Object sender, string propertyname)
        {
            if (misUserLineWeight)
                return;
            if (this.mDisableEntityEvents == true)
                return;
            // A change of the document's active weight updates the display only in active mode,
            // but the popup list is refilled either way.
            if (propertyname == "ActiveLineWeight")
            {
                if (this.mIsShowingActiveLineWeight)
                {
                    this.mShowingLineWeight = this.mDoc.ActiveLineWeight;
                }
                FillActiveLineWeight();
                frm.FillLineWeight();
                return;
            }
            else if ((sender is vdFigure) && propertyname == "LineWeight")
            {
                vdFigure fig = sender as vdFigure;
                VdConstLineWeight lineweight = this.CheckLineWeight(fig.LineWeight);
                this.mShowingLineWeight = lineweight;
                FillActiveLineWeight();
                this.mIsShowingActiveLineWeight = false;
            }
        }

        /// <summary>
        /// Non-negative weights are hundredths of a millimetre: 25 gives "0.25 mm" and 211 gives
        /// "2.11 mm". The format uses the current culture, so the decimal separator may be a comma.
        /// </summary>
        internal string GetLineWeightStr(VdConstLineWeight lay)
        {
            int lw = (int)lay;
            if (lw == -1) return "ByLayer";
            if (lw == -2) return "ByBlock";
            if (lw == -3) return "Default";
            double widthMM = (int)lay;
            widthMM = widthMM / 100;
            return widthMM.ToString("0.00") + " mm";
        }
        /// <summary>
        /// Resolves a weight to a numeric width for the sample stroke. ByLayer uses the active
        /// layer in active mode, otherwise the first gripped figure's layer, and 0 with no
        /// selection. ByBlock gives 0, and Default uses the document weight or 0 if it is negative.
        /// Plain values pass through, so 50 stays 50.
        /// </summary>
        internal double GetLineWeightWidth(VdConstLineWeight lay)
        {
            int lwvalue = (int)lay;
            if (lwvalue == -1)
            {
                if (this.mIsShowingActiveLineWeight == true)
                {
                    return GetLineWeightWidth(mDoc.ActiveLayer.LineWeight);
                }
                else if (mgripset.Count > 0)
                {
                    return GetLineWeightWidth(mgripset[0].Layer.LineWeight);
                }
                else return 0;
            }
            else if (lwvalue == -2)
            {
                return 0;
            }
            else if (lwvalue == -3)
            {
                if ((int)mDoc.LineWeight < 0) return 0;
                return GetLineWeightWidth(mDoc.LineWeight);
            }
            return lwvalue;
        }
        internal void _DrawItem(object sender, VdConstLineWeight lay, DrawItemEventArgs e)
        {
            if (lay == NoLineWeight)
                return;
            e.Graphics.PageUnit = GraphicsUnit.Pixel;
            // Only entries drawn by some sender other than the main combo get the highlight, so
            // the closed combo never looks selected.
            if (this.mShowingLineWeight == lay && sender != MaincomboBox)
            {
                e.Graphics.FillRectangle(this.mSelectedLineWeightColor, new Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else
            {
                e.Graphics.FillRectangle(this.mBackgroundColor, new Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y, e.Bounds.Width, e.Bounds.Height));
            }
            // Square pen caps are a global render setting, switched on for this drawing and
            // restored afterwards.
            bool oldPenCapsSquare = vdRender.PenCapsSquare;
            vdRender.PenCapsSquare = true;
            GDIPlusRender r = new GDIPlusRender(null);
            vdGdiPenStyle pen = new vdGdiPenStyle();
            r.SetLineJoinDefault();
            r.graphics = e.Graphics;
            r.Width = e.Bounds.Width;
            // Height is capped at the popup list's item height so combo and list samples match.
            r.Height = Math.Min(frm.MainlistBox.ItemHeight, e.Bounds.Height);
            r.UpperLeft = new Point(e.Bounds.Location.X, e.Bounds.Location.Y);
            Rectangle rect = r.ClientRectangle;
            r.ViewCenter = new gPoint(rect.Width / 2.0, rect.Height / 2.0);
            r.ViewSize = rect.Height;
            string lineWeightStr = GetLineWeightStr(lay);
            r.Init();
            r.StartDraw(false);
            if (r.Started == true)
            {
                double lineWeightWidth = GetLineWeightWidth(lay);
                // Widths above 100 are scaled by 1.5 and smaller ones by 2, so 50 becomes 100 and
                // 200 becomes 300.
                if (lineWeightWidth > 100.00)
                    pen.SetLwWidth(1.50 * lineWeightWidth, null);
                else
                    pen.SetLwWidth(2.00 * lineWeightWidth, null);
                r.PushPenstyle(pen);
                // The sample stroke runs from x = 4 to the item's midpoint, one unit below its
                // vertical centre.
                r.DrawLine(null, new gPoint(4, r.Height / 2.0 + 1.00), new gPoint(r.Width / 2.00, r.Height / 2.0 + 1.00));
                r.PopPenstyle();
                r.UnLock();
                // The label starts 5 pixels right of the midpoint; a 220-pixel item gives startx
                // 115 and a 105-pixel text box.
                int startx = 5 + r.Width / 2;
                Rectangle rectangle = new Rectangle(rect.Left + startx, rect.Top, rect.Width - startx, rect.Height);
                StringFormat oformat = new StringFormat();
                oformat.Alignment = StringAlignment.Near;
                // The point size is 80 percent of the item height converted through the DPI: 17
                // pixels at 96 DPI gives 17 × 0.8 × 72 / 96 = 10.2 pt.
                Font actfont = new Font(mFont.FontFamily, rectangle.Height * 0.8f * 72.0f / e.Graphics.DpiY, mFont.Style);
                e.Graphics.DrawString(lineWeightStr, actfont, this.mTextColor, rectangle, oformat);
                r.Lock();
                r.EndDraw();
            }
            vdRender.PenCapsSquare = oldPenCapsSquare;
            r.graphics = null;
            r.Destroy(false);
        }
        /// <summary>
        /// Paints only the single item at index 0, and nothing while no document is attached.
        /// </summary>
        private void MaincomboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            if (this.mDoc == null)
                return;
            if (e.Index != 0)
                return;
            if (e.Index > this.MaincomboBox.Items.Count - 1)
                return;
            VdConstLineWeight cadLayer = (VdConstLineWeight)this.MaincomboBox.Items[e.Index];
            this._DrawItem(sender, cadLayer, e);
        }

        /// <summary>
        /// Holds the control at least 180 pixels wide and keeps the popup's width equal to it.
        /// </summary>
        private void MaincomboBox_Resize(object sender, EventArgs e)
        {
            if (this.Width < 180)
                this.Width = 180;
            if (this.frm != null)
                this.frm.Width = this.Width;
        }

        /// <summary>
        /// Always reports 180 × 21 and ignores assigned values, including the 175 × 26 the designer
        /// code sets.
        /// </summary>
        public override System.Drawing.Size MinimumSize
        {
            get
            {
                return new Size(180, 21);
            }
            set
            {
                base.MinimumSize = new Size(180, 21);
            }
        }

        /// <summary>
        /// Refreshes the combo and shows the popup only when it is not already visible, so repeated
        /// drop-downs do not reopen it.
        /// </summary>
        private void MaincomboBox_DropDown(object sender, EventArgs e)
        {
            if (!this.frm.isFormVisible())
            {
                this.FillActiveLineWeight();
                this.frm.ShowPopupForm();
            }
        }

        #region ActiveX
        /// <summary>
        /// Runs during COM registration after the standard CLSID key exists and opens that key for
        /// writing. It adds the ActiveX subkeys: control flags, MiscStatus, Insertable, the runtime
        /// shim server, toolbox bitmap, type library, version and implemented categories.
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunction]
        static void ComRegister(System.Type t)
        {
            string clsid = @"CLSID\" + t.GUID.ToString("B");
            using (Microsoft.Win32.RegistryKey keyActiveX = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(clsid, true))
            {
                keyActiveX.CreateSubKey("Control").Close();
                Microsoft.Win32.RegistryKey oKey = keyActiveX.CreateSubKey("MiscStatus");
                oKey.SetValue("", "131473");
                Microsoft.Win32.RegistryKey oKey1 = oKey.CreateSubKey("1");
                oKey1.SetValue("", "131473");
                oKey.Close();
                oKey1.Close();
                using (Microsoft.Win32.RegistryKey oKey2 = keyActiveX.CreateSubKey("Insertable"))
                {
                    oKey2.SetValue("", "");
                    oKey2.Close();
                }
                using (Microsoft.Win32.RegistryKey subkey = keyActiveX.CreateSubKey("InprocServer32"))
                {
                    // The in-process server is set to mscoree.dll in the system directory, which
                    // loads the runtime that hosts this control.
                    subkey.SetValue("", System.Environment.SystemDirectory + @"\mscoree.dll");
                    subkey.Close();
                }
                using (Microsoft.Win32.RegistryKey subkey = keyActiveX.CreateSubKey("ToolboxBitmap32"))
                {
                    subkey.SetValue("", MiviTro.Serialize.Activator.GetAssemplyPath() + @"\fenberel.ocx , 207", Microsoft.Win32.RegistryValueKind.String);
                    subkey.Close();
                }
                using (Microsoft.Win32.RegistryKey typeLib = keyActiveX.CreateSubKey("TypeLib"))
                {
                    // The type library id is taken from the assembly-level GuidAttribute; without
                    // one the TypeLib key is left with no default value.
                    object[] attributes = typeof(vdLineWeightCombo).Assembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);
                    if ((attributes != null) && (attributes.Length > 0))
                    {
                        System.Runtime.InteropServices.GuidAttribute libGuidAttribute = attributes[0] as System.Runtime.InteropServices.GuidAttribute;
                        if (libGuidAttribute != null)
                        {
                            typeLib.SetValue("", libGuidAttribute.Value);
                        }
                    }
                    typeLib.Close();
                }
                using (Microsoft.Win32.RegistryKey version = keyActiveX.CreateSubKey("Version"))
                {
                    Version ver = t.Assembly.GetName().Version;
                    string name = string.Format("{0}.{1}", ver.Major, ver.Minor);
                    version.SetValue("", name);
                    version.Close();
                }
                using (Microsoft.Win32.RegistryKey Implemented_Categories = keyActiveX.CreateSubKey("Implemented Categories"))
                {
                    Implemented_Categories.CreateSubKey("{40FC6ED4-2438-11CF-A3DB-080036F12502}").Close();
                    Implemented_Categories.CreateSubKey("{62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}").Close();
                    Implemented_Categories.CreateSubKey("{7DD95801-9882-11CF-9FA9-00AA006C42C4}").Close();
                    Implemented_Categories.CreateSubKey("{7DD95802-9882-11CF-9FA9-00AA006C42C4}").Close();
                    Implemented_Categories.Close();
                }
                keyActiveX.Close();
            }
        }

        /// <summary>
        /// Removes the whole CLSID tree; exceptions are swallowed so unregistering an absent key
        /// does not fail.
        /// </summary>
        [System.Runtime.InteropServices.ComUnregisterFunction]
        static void ComUnregister(System.Type t)
        {
            string clsid = @"CLSID\" + t.GUID.ToString("B");
            try
            {
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(clsid);
            }
            catch { }
        }
        #endregion

        #region Component Designer generated code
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
        /// The DrawMode and MinimumSize set here are superseded by the constructor and by the
        /// MinimumSize override.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(vdLineWeightCombo));
            this.MaincomboBox = new System.Windows.Forms.ComboBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // MaincomboBox
            // 
            this.MaincomboBox.Dock = DockStyle.Fill;
            this.MaincomboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.MaincomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MaincomboBox.Location = new System.Drawing.Point(0, 0);
            this.MaincomboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaincomboBox.Name = "MaincomboBox";
            this.MaincomboBox.Size = new System.Drawing.Size(250, 23);
            this.MaincomboBox.TabIndex = 0;
            this.MaincomboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.MaincomboBox_DrawItem);
            this.MaincomboBox.Resize += new System.EventHandler(this.MaincomboBox_Resize);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(29, 26);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // vdLineWeightCombo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.MaincomboBox);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximumSize = new System.Drawing.Size(467, 26);
            this.MinimumSize = new System.Drawing.Size(175, 26);
            this.Name = "vdLineWeightCombo";
            this.Size = new System.Drawing.Size(250, 26);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.ComboBox MaincomboBox;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}

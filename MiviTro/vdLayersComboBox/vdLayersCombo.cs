/*
 * Shows one layer of a drawing document in a COM-visible owner-drawn combo box and uses a separate
 * ListForm popup, in place of the native drop-down, for the full layer list. Assigning
 * LayersDocument unhooks the old document's events and hooks the new one's. Those handlers (grip
 * selection, object modification, added items, layout activation) set mShowingLayer and call
 * FillActiveLayer, which keeps the combo's single item in step, and frm.FillLayers refreshes the
 * popup. A non-null mUserLayer overrides changes driven by selection and object events. _DrawItem
 * paints a layer row with state icons, a colour swatch and a possibly shortened name, and the
 * static register functions write or delete the control's COM registry keys.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Microsoft.Win32;
using MiviTro.Professional.Resources;
using System.Reflection;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;
using MiviTro.Serialize;

namespace vdLayersComboBox
{
    	/// <summary>
    	/// Layer combo box object
    	/// </summary>
    	/// <remarks></remarks>
	[Guid("12BA6A89-9D9B-4a7d-8003-4C475D06DEE5"),
	ClassInterface(ClassInterfaceType.None),
	ComDefaultInterface(typeof(IvdLayersCombo)),
	ComVisible(true),
	ToolboxBitmap(typeof(toolboximage),"vdDocumentComponent"),
	SecurityPermission(SecurityAction.Assert, UnmanagedCode=true),
	UIPermissionAttribute(SecurityAction.Assert, Clipboard=UIPermissionClipboard.AllClipboard),
	PermissionSet(SecurityAction.Assert,Name="FullTrust"),
	UIPermissionAttribute(SecurityAction.Assert, Window=UIPermissionWindow.AllWindows)]
	public class vdLayersCombo : System.Windows.Forms.UserControl,IvdLayersCombo
	{		


		/// <summary>
		/// Document whose layers are shown, or null when none is attached; it is replaced only
		/// through the LayersDocument setter.
		/// </summary>
		internal vdDocument mDoc;
        /// <summary>
        /// Popup list window built in the constructor; it stands in for the native drop-down, which
        /// is collapsed to one pixel.
        /// </summary>
        private ListForm frm = null;
        internal Form mMainForm = null;
        /// <summary>
        /// Cached count of 'A' characters that first overflow the combo's text area; 0 means not
        /// yet computed, and MaincomboBox_Resize resets it to 0.
        /// </summary>
        internal int mNumberofChars = 0;
        /// <summary>
        /// Grip selection of the active layout, refreshed on layout activation; CheckLayer walks
        /// it.
        /// </summary>
        internal vdSelection mgripset = null;
        /// <summary>
        /// Layer held as the combo's only item; when null, FillActiveLayer puts an empty string
        /// there instead.
        /// </summary>
        internal vdLayer mShowingLayer = null;
        /// <summary>
        /// When true, doc_OnAfterModifyObject ignores every notification.
        /// </summary>
        internal bool mDisableEntityEvents = false;
        /// <summary>Defines the Layer ComoBox user layer </summary>
        /// <remarks>If this value is not null then uses this to show at ComboBox, talks as a strict rules.</remarks>
        internal vdLayer mUserLayer = null;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageList1;
        /// <summary>
        /// FillActiveLayer clears this combo and adds exactly one item each time it rebuilds.
        /// </summary>
        internal System.Windows.Forms.ComboBox MaincomboBox;
		
        /// <summary>used for LayerSelected  of vdLayersCombo </summary>
		public delegate void LayerSelectedEventHandler([MarshalAs(UnmanagedType.IDispatch)]object sender);
		/// <summary>Represents the method that handles the <see cref="LayerSelected"/> event of a <see cref="vdLayersCombo"/>.</summary>      
	    /// <remarks>When Dispatch Interface is attached these Events are called from ComboBox
        /// <code language ="VB">
        /// Private Sub vdLayersCombo1_LayerSelected(ByVal sender As Object) Handles vdLayersCombo1.LayerSelected
        ///        Dim doc As vdDocument
        ///        doc = vdLayersCombo1.LayersDocument
        ///       MsgBox(doc.Name)
        ///   End Sub
        ///</code>
        /// </remarks>
	    public event LayerSelectedEventHandler LayerSelected = null;
        /// <summary>Raises the LayerSelected event of the class.</summary>
        /// <remarks>
        ///  This method is for internal use.</remarks>
        internal void RaiseLayerSelected()
        {
            // With no subscribers the event field is null, and invoking it would throw.
            if (LayerSelected != null)
                LayerSelected(this);
        }


        /// <summary>
        /// The colour properties read these back with 'as SolidBrush', so each must remain a
        /// SolidBrush or the getters throw NullReferenceException.
        /// </summary>
        internal Brush mSelectedLayerColor = Brushes.LightBlue;
        internal Brush mFrozenLayerTextColor = Brushes.LightGray;
        internal Brush mBackgroundColor = Brushes.White;
        internal Brush mTextColor = Brushes.Black;
        /// <summary>
        /// _DrawItem takes only the family and style from this font and derives the size from the
        /// row height, while CalculateNumberofChars measures with it at full size.
        /// </summary>
        internal Font mFont = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular);
        /// <summary>
        /// Cleared when a selection or an entity's layer change picks the shown layer, and set
        /// again when the grip selection becomes empty.
        /// </summary>
        internal bool mIsShowingActiveLayer = true; // in order to update the showing layer on doc.ActiveLayer modified

		/// <summary>
		/// Constructor of LayersCombo
		/// </summary>
		/// <remarks></remarks>
        public vdLayersCombo()
        {

            // The designer sets OwnerDrawVariable; the next line replaces it with OwnerDrawFixed.
            InitializeComponent();
			

            MaincomboBox.DrawMode = DrawMode.OwnerDrawFixed;
            // A one-pixel native list keeps the combo's own drop-down out of sight, so
            // MaincomboBox_DropDown can show frm instead.
            MaincomboBox.DropDownHeight = 1;

            frm = new ListForm();
            frm.SetDoc(this);
            frm.FormBorderStyle = FormBorderStyle.None;
            frm.ShowInTaskbar = false;
            // Screen position is taken at construction time, 18 pixels below the control's origin.
            frm.Location = PointToScreen(new System.Drawing.Point(0, 18));
            frm.Width = Width;
            // Matching item heights lets _DrawItem cap the text rectangle to the popup's row
            // height.
            frm.MainlistBox.ItemHeight = MaincomboBox.ItemHeight;

        }

		
        /// <summary>
        /// Detaches this control from doc and resets it to an empty display; LayersDocument calls
        /// it with the old document before assigning the new one, and mDoc is cleared only at the
        /// end.
        /// </summary>
        void OnUnitialize(vdDocument doc)
        {
            // Null when no document was attached yet, so there are no handlers to remove.
            if (doc == null) return;

            doc.OnAfterAddItem -= new vdDocument.AfterAddItemEventHandler (doc_OnAfterAddItem);
            doc.OnAfterModifyObject -= new vdDocument.AfterModifyObjectEventHandler(doc_OnAfterModifyObject);
            doc.ActionLayoutActivated -= new vdDocument.ActionLayoutActivatedEventHandler(doc_ActionLayoutActivated);
            doc.GripSelectionModified -= new vdDocument.GripSelectionModifiedEventHandler(doc_GripSelectionModified);
            // With DropDown unhooked, opening the combo no longer shows the popup until a document
            // is attached again.
            MaincomboBox.DropDown -=  new EventHandler(MaincomboBox_DropDown);
            mgripset = null;
            // return the layer to its default
            mUserLayer = null; mShowingLayer = null;
            // mShowingLayer is null here, so the combo gets the empty string item.
            FillActiveLayer();
            frm.SetDoc(this);
            frm.FillLayers();
            mDoc = null;


        }

        /// <summary>
        /// Attaches doc: caches its grip selection, starts out showing and following the active
        /// layer, then subscribes to the events that keep the display current.
        /// </summary>
        void OnInitialize(vdDocument doc)
        {
            if (doc == null) return;

            // Cached for CheckLayer; doc_ActionLayoutActivated replaces it on layout switches.
            mgripset = doc.GetGripSelection();
            mIsShowingActiveLayer = true;   // showing active layer is true
            mShowingLayer = doc.ActiveLayer;
            FillActiveLayer();

            doc.OnAfterAddItem += new vdDocument.AfterAddItemEventHandler(doc_OnAfterAddItem);
            doc.OnAfterModifyObject += new vdDocument.AfterModifyObjectEventHandler(doc_OnAfterModifyObject);
            doc.ActionLayoutActivated += new vdDocument.ActionLayoutActivatedEventHandler(doc_ActionLayoutActivated);
            doc.GripSelectionModified += new vdDocument.GripSelectionModifiedEventHandler(doc_GripSelectionModified);
            
            // Because OnUnitialize removes each handler added here, switching documents repeatedly
            // does not stack subscriptions.
            MaincomboBox.DropDown +=  new EventHandler(MaincomboBox_DropDown);
            frm.SetDoc(this);
            frm.FillLayers();

        }
        /// <summary>
        /// Picks the layer to show for the current grip selection: for example, three figures on
        /// layer A show A, but if one is on B the result is null and the combo shows an empty item.
        /// </summary>
        private void doc_GripSelectionModified(object sender, vdLayout layout, vdSelection gripSelection)
        {
            // three states Selection.Count=0, Selection.Count>0
            if (mUserLayer != null)
                {
                // A user layer wins over any selection.
                mShowingLayer = mUserLayer;
                FillActiveLayer();
                return;
                }
            // An empty selection falls back to the active layer and resumes following it.
            if (gripSelection.Count == 0)
            {
                mIsShowingActiveLayer = true;
                mShowingLayer = mDoc.ActiveLayer;
                FillActiveLayer();
                return;
            }
            // If the first figure has no layer, the loop is skipped and null is shown; later
            // figures with no layer are ignored by the comparison.
            vdLayer lay = gripSelection[0].Layer;

            if (lay != null)
                foreach (vdFigure fig in gripSelection)
                {
                    if (fig.Layer != null && !fig.Layer.Equals(lay))
                    {
                        lay = null;
                        break;
                    }
                }
            mShowingLayer = lay;
            FillActiveLayer();
            // Set after FillActiveLayer, so ActiveLayer changes stop moving the display while a
            // selection picked it.
            mIsShowingActiveLayer = false; // if user select another item this flag set to False

        }

        private void doc_ActionLayoutActivated(object sender, vdLayout deactivated, vdLayout activated)
        {
            // Reads the grip selection through the activated layout's document, not through mDoc.
            mgripset = activated.Document.GetGripSelection();
        }
        /// <summary>
        /// Returns lay only when every figure in the current grip selection that has a layer is on
        /// it. Figures with no layer are skipped. An empty
        /// selection returns lay.
        /// </summary>
        private vdLayer CheckLayer(vdLayer lay)
        {
           
            // An empty selection leaves the loop at once and returns lay unchanged.
            foreach (vdFigure fig in mgripset)
                if (fig.Layer != null && !fig.Layer.Equals(lay))
                    return null;
            return lay;

        }

        /// <summary>Gets or Sets the user layer of the control.</summary>
        /// <remarks>
        /// If user set this property the Control show's always the this Layer 
        /// </remarks>
        public vdLayer UserLayer
        {
            get { return mUserLayer; }
            set
            {
                // Takes effect immediately; setting null also makes mShowingLayer null, so the
                // combo shows an empty item until the next event picks a layer.
                mUserLayer = value;
                mShowingLayer = mUserLayer;
                FillActiveLayer();
            }
        }

        /// <summary>Gets or Sets the document of the control.</summary>
        /// <remarks> 
        /// Dependind on the this Property, the control takes the layers of the document. 
        /// </remarks>
        public vdDocument LayersDocument
        {
            get { return mDoc; }
            set
            {
                // The old document must be unhooked before mDoc is replaced, or its events would
                // still drive this control.
                OnUnitialize(mDoc);
                mDoc = value;
                OnInitialize(mDoc);
                FillActiveLayer();
            }
        }
		
        public Form ApplicationsMainForm
        {
            get { return mMainForm; }
            set
            {
                mMainForm = value;
            }
        }


        /// <summary>Gets or Sets the maxium number of layers showns at ComboBoxList.</summary>
        /// <remarks> 
        /// This property setup the vertical scroll to the list. 
        /// </remarks>
        public int MaxNumberOfLayersShown
        {
            get { return mMaxNumberOfLayersShown; }
            set
            {
                mMaxNumberOfLayersShown = value;
                // Refills the popup so the new row limit takes effect at once.
                frm.FillLayers();
            }
        }
       
        
		/// <summary>
		/// Default limit of rows shown in the popup before it scrolls.
		/// </summary>
		internal int mMaxNumberOfLayersShown = 8;

        #region FormatProperties

        /// <summary>Gets or Sets the Layer Color of Highlight cell.</summary>
        public Color SelectedLayerColor
        {
            // Valid only while the field holds a SolidBrush; the setter always stores one.
            get { return (mSelectedLayerColor as SolidBrush).Color; }
            set { mSelectedLayerColor = new SolidBrush(value); }
        }

        /// <summary>Gets or Sets the Layer Color of frozen layers.</summary>
        public Color FrozenLayerTextColor
        {
            get { return (mFrozenLayerTextColor as SolidBrush).Color; }
            set
            {
                SolidBrush flc = new SolidBrush(value);
                mFrozenLayerTextColor = flc;

            }
        }

        /// <summary>Gets or Sets the Background Layer Color.</summary>
        public Color BackgroundColor
        {
            get { return (mBackgroundColor as SolidBrush).Color; }
            set { mBackgroundColor = new SolidBrush(value); }
        }
        
        public Color TextColor
        {
            get { return (mTextColor as SolidBrush).Color; }
            set { mTextColor = new SolidBrush(value);  }
        }

        /// <summary>Gets or Sets the Layers font.</summary>
        public Font LayerFont
        {
            get { return mFont; }
            set {  mFont = value; }
        }
        /// <summary>Gets or Sets the Layer font.</summary>
        /// <param name="name">Layers font name.</param>
        /// <param name="size">Layers font size.</param>
        /// <param name="style">Layers font style.</param>
        public void SetLayerFont(string name, float size, int style)
        {
            // style is cast straight to the FontStyle flags, for example 1 gives Bold and 3 gives
            // Bold | Italic.
            mFont = new Font(name, size, (FontStyle)style); 
        }

        #endregion  


        /// <summary>
        /// Rebuilds the combo so its only item is mShowingLayer, or an empty string when that is
        /// null.
        /// </summary>
        internal void FillActiveLayer()
        {
            // if there is no change return
            if (MaincomboBox.Items.Count>0 && MaincomboBox.Items[0].Equals(mShowingLayer))
                return;

            MaincomboBox.Items.Clear();
            if (mShowingLayer != null)
                MaincomboBox.Items.Add(mShowingLayer);
            else
                MaincomboBox.Items.Add("");
            // Selecting index 0 makes the combo paint that item through MaincomboBox_DrawItem.
            MaincomboBox.SelectedIndex = 0;
        }


        private void doc_OnAfterModifyObject(object sender, string propertyname)
        {
            // A user layer fixes the display, so these notifications are ignored.
            if (mUserLayer != null) return;
            if (mDisableEntityEvents) return;
            if (propertyname == "ActiveLayer")
            {

                // The display follows the new active layer only while no selection has chosen it;
                // the popup is refilled either way.
                if (mIsShowingActiveLayer)
                    mShowingLayer=mDoc.ActiveLayer;
                FillActiveLayer();
                frm.FillLayers();
                return;
            }
            vdFigure ent = sender as vdFigure;
            // When a figure moves to another layer, that layer is shown only if the whole grip
            // selection now agrees, otherwise the combo shows an empty item.
            if (ent != null && propertyname == "Layer")
            {
                vdLayer lay=  CheckLayer(ent.Layer);
                mShowingLayer=lay;
                FillActiveLayer();
                mIsShowingActiveLayer = false; // if user select another item this flag set to False
            }

            vdLayer l = sender as vdLayer;
            // Only changes on layer objects continue past here.
            if (l == null) return;
            // These three properties go only through FillActiveLayer; the popup list is not
            // refilled for them.
            if (propertyname == "Lock" || propertyname == "Frozen" || propertyname == "PenColor")
            {
                FillActiveLayer();
                return;
            }

            // A deleted layer must leave the popup list, so it is refilled.
            if (propertyname == "Deleted")
                frm.FillLayers();
            
            
        }


        /// <summary>
        /// Refills the popup when a layer is added; other added items are ignored.
        /// </summary>
        private void doc_OnAfterAddItem(object obj)
        {
            vdLayer l = obj as vdLayer;
            if (l == null)
                return;
            frm.FillLayers();
        }

        /// <summary>
        /// Paints one layer row from left to right: on/off lamp at x+0, freeze icon at x+15, lock
        /// icon at x+30, a 10×10 pen-colour swatch at x+45, then the name from x+61.
        /// </summary>
        internal void _DrawItem(object sender, vdLayer lay, DrawItemEventArgs e)
        {
            if (lay == null) return;

            Brush textColor = mTextColor;
                  Color backBrush = Color.Black;

            // Rows are matched by Name, not by reference, and the highlight is applied only when
            // the sender is not the main combo.
            if (mShowingLayer != null && lay.Name == mShowingLayer.Name && sender!=MaincomboBox)
            {
                e.Graphics.FillRectangle(mSelectedLayerColor, new Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y, e.Bounds.Width, e.Bounds.Height));
            }
            else
            {
                e.Graphics.FillRectangle(mBackgroundColor, new Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y, e.Bounds.Width, e.Bounds.Height));
            }
            // Image indices follow the keys set in InitializeComponent: 7 and 8 are the active and
            // inactive lamps, 6 and 11 the snow and sun, and 9 and 10 the locked and unlocked
            // icons.
            if (lay.On)
                e.Graphics.DrawImage(imageList1.Images[7], new Point(e.Bounds.Left, e.Bounds.Top));
            else
            {
                e.Graphics.DrawImage(imageList1.Images[8], new Point(e.Bounds.Left, e.Bounds.Top));
                // Layers that are off or frozen use the dimmed text brush.
                textColor = mFrozenLayerTextColor;
            }

            if (lay.Frozen)
            {
                e.Graphics.DrawImage(imageList1.Images[6], new Point(e.Bounds.Left + 15, e.Bounds.Top));
                textColor = mFrozenLayerTextColor;
            }
            else
            {
                e.Graphics.DrawImage(imageList1.Images[11], new Point(e.Bounds.Left + 15, e.Bounds.Top));
            }

            if (lay.Lock)
            {
                e.Graphics.DrawImage(imageList1.Images[9], new Point(e.Bounds.Left+30, e.Bounds.Top));
            }
            else
            {
                e.Graphics.DrawImage(imageList1.Images[10], new Point(e.Bounds.Left + 30, e.Bounds.Top));
            }

            Brush c = new SolidBrush(lay.PenColor.AsSystemColor());
            Rectangle rect = new Rectangle(e.Bounds.Left + 45, e.Bounds.Top + 2, 10, 10);
            e.Graphics.FillRectangle(c, rect);
            e.Graphics.DrawRectangle(new Pen(Brushes.Black), rect);

          
                // The text area takes the rest of the row width, and its height is capped at the
                // popup's item height.
                Rectangle r1 = new Rectangle(e.Bounds.Left + 61, e.Bounds.Top, e.Bounds.Width - 61, Math.Min(frm.MainlistBox.ItemHeight, e.Bounds.Height));
                string s = lay.Name;
                int ssw = r1.Width;
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Near;
                // Converts 80% of the row height from pixels to points; a 15-pixel row at 96 DPI
                // gives 15 × 0.8 × 72 / 96 = 9 points.
                Font newFont = new Font(mFont.FontFamily, r1.Height * 0.8f * 72 / e.Graphics.DpiY, mFont.Style);
                float sw = e.Graphics.MeasureString(s, newFont).Width;
                // When the name overflows, it is shortened: with mNumberofChars 30 and a
                // 40-character name, the first 22 characters, "..." and the last 4 are kept; with
                // mNumberofChars ≤ 10, "Foundation_A" becomes "Foundati...".
                if (sw > ssw)
                {
                    // A Substring that runs past a short name throws; the catch leaves s as it
                    // was, and the rectangle clips it.
                    try
                    {
                        CalculateNumberofChars(e.Graphics);
                        if (mNumberofChars > 10)
                            s = s.Substring(0, mNumberofChars - 8) + "..." + s.Substring(s.Length - 4, 4);
                        else if (s.Length > 7)
                            s = s.Substring(0, 8) + "...";
                        else
                            s = s + "...";
                    }
                    catch { }
                }
            e.Graphics.DrawString(s, newFont, textColor, r1, format);

                
        }

        private void MaincomboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // The combo holds only item 0, so no other index is painted.
            if (e.Index != 0) return;

            if (mDoc == null) return;
            if (e.Index > MaincomboBox.Items.Count - 1) return;
            // The empty-string item casts to null, and _DrawItem then draws nothing.
            vdLayer lay = MaincomboBox.Items[e.Index] as vdLayer;
          
            _DrawItem(sender, lay, e);
       
        }
        /// <summary>
        /// Adds 'A' characters one at a time until their width in mFont exceeds the combo width
        /// minus 76 pixels; for a width of 220 the threshold is 144. If 100 characters still fit,
        /// the cache stays 0 and is recomputed on the next call.
        /// </summary>
        private void CalculateNumberofChars(Graphics graphics)
        {
            if (mNumberofChars == 0)
            {
                string SSample = "";
                int icount = 0;
                for (int i = 0; i < 100; i++)
                {
                    SSample = SSample + "A";
                    icount++;

                    if (MaincomboBox.Width - 46 - 30 < graphics.MeasureString(SSample, mFont).Width)
                    {
                        mNumberofChars = icount;
                        break;
                    }

                }
            }
        }

        private void MaincomboBox_Resize(object sender, System.EventArgs e)
        {
            // The character count depends on the width, so it is recomputed on the next
            // truncation.
            mNumberofChars = 0;

            // Widths under 150 are pushed back up to 150, and the popup follows the control's
            // width.
            if (this.Width < 150)
                this.Width = 150;

            if (frm != null)
                frm.Width = this.Width;
       
        }

        /// <summary>
        /// The getter always reports 150×21, and any assigned value is replaced with 150×21,
        /// including the designer's 117×26.
        /// </summary>
        public override Size MinimumSize
        {
            get { return new Size(150,21); }
            set { base.MinimumSize = new Size(150, 21); }
        }

        private void MaincomboBox_DropDown(object sender, System.EventArgs e)
        {

            // Opens the popup only when it is not already visible, refreshing the shown item
            // first.
            if (!frm.isFormVisible())
            {
                FillActiveLayer();
                frm.ShowPopupForm();
            }
        }
		
        #region COM Registration and Unregistration
        
		/// <summary>
		/// Registers the control for use by COM applications.
		/// Ex. Visual Basic 6
		/// </summary>
		/// <param name="t"></param>
		[ComRegisterFunction]
		static void ComRegister(Type t)
		{
			// Constructing the subkey name
			string keyname = @"CLSID\" + t.GUID.ToString("B");
			// OpenSubKey returns null when the key does not exist, so this relies on the CLSID key
			// already being present.
			RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyname, true);

			
			// An empty "Control" subkey lets COM containers list the class as a control.
			using (RegistryKey subKey = regKey.CreateSubKey("Control"))
				subKey.Close();

			using (RegistryKey inProcSvr32 = regKey.CreateSubKey("MiscStatus"))
			{
				// The same flags value is written to the MiscStatus default and to its "1" subkey.
				inProcSvr32.SetValue("", "131473");
				RegistryKey typeName = inProcSvr32.CreateSubKey("1");		
				typeName.SetValue("", "131473");
				inProcSvr32.Close();
				typeName.Close();
			}
			
			using (RegistryKey inProcSvr32 = regKey.CreateSubKey("Insertable"))
			{
				inProcSvr32.SetValue("", "");
				inProcSvr32.Close();
			}
			
			using (RegistryKey key = regKey.CreateSubKey("InprocServer32"))
			{
				// In-process activation goes through the .NET runtime shim in the system
				// directory.
				key.SetValue("", System.Environment.SystemDirectory + @"\mscoree.dll");
				key.Close();
			}
			using (RegistryKey key = regKey.CreateSubKey("ToolboxBitmap32"))
			{
				// The value is a file path followed by a resource index.
				key.SetValue("", MiviTro.Serialize.Activator.GetAssemplyPath() + @"\fenberel.ocx , 207",RegistryValueKind.String);
				key.Close();
			}
			// Make Key for Typelib
			using (RegistryKey key = regKey.CreateSubKey("TypeLib"))
			{
				// The type library ID comes from the assembly's Guid attribute; without one, the
				// key keeps no default value.
				object[] attrs = typeof(vdLayersCombo).Assembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);;
				if (attrs != null && attrs.Length > 0)
				{
					GuidAttribute gAttr = attrs[0] as GuidAttribute;
					if (gAttr != null)
					{
						key.SetValue("", gAttr.Value);
					}
				}
				key.Close();
			}

			// Make Key for Version
			using (RegistryKey key = regKey.CreateSubKey("Version"))
			{
				Version ver = t.Assembly.GetName().Version;
				string verstr = string.Format("{0}.{1}", ver.Major, ver.Minor);
				key.SetValue("", verstr);
				key.Close();
			}
			using (RegistryKey key = regKey.CreateSubKey("Implemented Categories"))
			{
				key.CreateSubKey("{40FC6ED4-2438-11CF-A3DB-080036F12502}").Close();
				key.CreateSubKey("{62C8FE65-4EBB-45e7-B440-6E39B2CDBF29}").Close();
				key.CreateSubKey("{7DD95801-9882-11CF-9FA9-00AA006C42C4}").Close();
				key.CreateSubKey("{7DD95802-9882-11CF-9FA9-00AA006C42C4}").Close();
				key.Close();
			}
			regKey.Close();
		}
		/// <summary>
		/// Removes the COM registration of the control.
		/// Ex. Visual Basic 6
		/// </summary>
		/// <param name="t"></param>
		[ComUnregisterFunction]
		static void ComUnregister(Type t)
		{
			// Constructing the subkey name
			string keyname = @"CLSID\" + t.GUID.ToString("B");
			try
			{
				// Deletes the whole CLSID subtree; any failure, such as an absent key, is
				// swallowed.
				Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(keyname);
			}
			catch 
			{

			}
			
		}

			
		#region Component Designer generated code
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; it owns imageList1.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				

			}
			// The base call runs whether or not disposing is true.
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(vdLayersCombo));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.MaincomboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Black;
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 0, "thaw.bmp");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 1, "freeze.bmp");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 2, "unlock.bmp");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 3, "lock.bmp");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 4, "On.png");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 5, "Off.png");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 6, "blue_snow.ico");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 7, "lamp_active.ico");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 8, "lamp_inactive.ico");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 9, "Lock Lock-01.ico");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 10, "Lock Unlock-01.ico");
			MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 11, "sun.ico");
			// 
			// MaincomboBox
			// 
			this.MaincomboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.MaincomboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.MaincomboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.MaincomboBox.Location = new System.Drawing.Point(0, 0);
			this.MaincomboBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaincomboBox.Name = "MaincomboBox";
			this.MaincomboBox.Size = new System.Drawing.Size(220, 23);
			this.MaincomboBox.TabIndex = 0;
			this.MaincomboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.MaincomboBox_DrawItem);
			this.MaincomboBox.Resize += new System.EventHandler(this.MaincomboBox_Resize);
			// 
			// vdLayersCombo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.MaincomboBox);
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximumSize = new System.Drawing.Size(467, 26);
			this.MinimumSize = new System.Drawing.Size(117, 26);
			this.Name = "vdLayersCombo";
			this.Size = new System.Drawing.Size(220, 26);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

    }

}

/*
 * A popup list form attached to a vdLayersCombo that lists the document's non-deleted layers,
 * draws each row through the combo and turns clicks into layer changes. ShowPopupForm starts a
 * short timer whose tick fills the list, places and shows the form. Escape or loss of focus hides
 * it through mHideTimer_Tick, which also raises the combo's layer-selected notification. MouseUp
 * reads the click's horizontal position to either pick a layer or toggle its on, frozen or lock
 * state. SetDoc must be called before the form is shown, because nearly every path dereferences
 * mLayersCombo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using MiviTro.Professional.vdPrimaries ;
using MiviTro.Professional.vdCollections ;
using MiviTro.Render ;
using MiviTro.Professional.Control;
using MiviTro.Geometry;

namespace vdLayersComboBox
{
    class ListForm : System.Windows.Forms.Form
    {
        private vdLayersCombo mLayersCombo;        
        /// <summary>
        /// Set true only at the end of the show tick, after Focus and DoEvents, so focus events
        /// raised while the form is still appearing do not hide it.
        /// </summary>
        private bool isShown;
        private Timer mShowTimer = new Timer();
        private Timer mHideTimer = new Timer();
        /// <summary>
        /// Delay in milliseconds shared by the show and hide timers.
        /// </summary>
        private int mInterval = 50;
        /// <summary>
        /// Last index reported by SelectedValueChanged; MouseUp restores it when a frozen layer is
        /// clicked.
        /// </summary>
        private int mPreviousSelected;
        /// <summary>
        /// Height computed by FillLayers, applied again once the form is visible.
        /// </summary>
        private int mFormsHeight;
        /// <summary>
        /// Ensures the show Tick handler is attached only once, however often ShowPopupForm runs.
        /// </summary>
        private bool mEventLoaded;
        /// <summary>
        /// Same one-time guard for the hide Tick handler.
        /// </summary>
        private bool mEventHideLoaded;
        internal System.Windows.Forms.ListBox MainlistBox;
        private System.Windows.Forms.ImageList imageList1;
        private System.ComponentModel.IContainer components;

        internal ListForm()
        {          
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }
        
        /// <summary>
        /// Raises the <see cref="M:System.Windows.Forms.Control.LostFocus"></see> or
        /// <see cref="M:System.Windows.Forms.Control.Leave"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data. </param>
        /// <filterpriority>1</filterpriority>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Hides at once by calling the hide tick directly, unlike MainlistBox_LostFocus, which
            // waits for the hide timer.
            if (isShown)
            {      

                mHideTimer_Tick(this, new EventArgs());
                
            }
        }

        private void MainlistBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (isFormVisible())
                {
                    mHideTimer_Tick(this, new EventArgs());
                    return;
                }

            }
        }

        /// <summary>
        /// Rebuilds the list and selects the row whose name matches the combo's showing layer.
        /// Height is 15 pixels per row plus 5, capped at mMaxNumberOfLayersShown rows: for example,
        /// 10 layers with a cap of 8 give 155, which is cut to 125.
        /// </summary>
        internal void FillLayers()
        {

            string name = "";
            if (mLayersCombo.mShowingLayer != null)
            {
                name = mLayersCombo.mShowingLayer.Name;
            }
          

            int FoundIndex = -1;
            int i = 0;
            MainlistBox.Items.Clear();


            if (mLayersCombo.mDoc != null)
                foreach (vdLayer layer in mLayersCombo.mDoc.Layers)
                {
                    if (!layer.Deleted)
                    {
                        MainlistBox.Items.Add(layer);
                        if (layer.Name == name)
                        {
                            FoundIndex = i;
                        }
                        // Counts only the layers that were added, so FoundIndex matches the list
                        // index even when deleted layers are skipped.
                        i++;
                    }
                }

            if (FoundIndex != -1)
            {
                MainlistBox.SelectedIndex = FoundIndex;
            }
            else
            {
                MainlistBox.SelectedItem = null;
            }
            int newHeight = i * 15 + 5;
            int maxHeight = mLayersCombo.mMaxNumberOfLayersShown * 15 + 5;
            if (newHeight > maxHeight)
            {
                newHeight = maxHeight;
            }
            this.Height = newHeight;
            mFormsHeight = newHeight;

        }


        internal void SetDoc(vdLayersCombo LayersCombo)
        {
            mLayersCombo = LayersCombo;

        }


        /// <summary>
        /// Uses the list's current SelectedIndex rather than hit-testing the point. Columns by x:
        /// below 15 toggles On, 16 to 29 toggles Frozen, 31 to 44 toggles Lock, and above 61 picks
        /// the layer. Clicks at exactly 15 or 30, or from 45 to 61, do nothing.
        /// </summary>
        private void MainlistBox_MouseUp(object sender, MouseEventArgs e)
        {
            int x = e.X;
            int mindex = MainlistBox.SelectedIndex;

            if (mindex < 0 || mindex > MainlistBox.Items.Count - 1)
            {
                return;
            }

            vdLayer layer = MainlistBox.Items[mindex] as vdLayer;
            if (x > 61)
            {
                if (layer == null)
                {
                    return;
                }

                // When a user layer is set, picking only records the layer on the combo and leaves
                // the document untouched.
                if (mLayersCombo.mUserLayer != null)
                {
                    mLayersCombo.mUserLayer = layer;
                    mLayersCombo.mShowingLayer = layer;

                    mLayersCombo.FillActiveLayer();
                    MainlistBox.SelectedIndex = mindex;
                    this.Hide();
                    Application.DoEvents();
                    mLayersCombo.RaiseLayerSelected();
                    return;
                    
                }

                // A frozen layer cannot be picked, so the selection goes back to
                // mPreviousSelected.
                if (layer.Frozen)
                {
                    MainlistBox.SelectedIndex = mPreviousSelected;
                    return;
                }





                // In active-layer mode, the document's active layer is replaced by the layer found
                // under the same name.
                if (mLayersCombo.mIsShowingActiveLayer && mLayersCombo.mDoc.ActiveLayer.Name != layer.Name)
                {
                    //change active layer
                    mLayersCombo.mDoc.ActiveLayer = mLayersCombo.mDoc.Layers.FindName(layer.Name);
                    mLayersCombo.mShowingLayer = mLayersCombo.mDoc.ActiveLayer;
                    mLayersCombo.mIsShowingActiveLayer = true;
                    mLayersCombo.FillActiveLayer();
                    MainlistBox.SelectedIndex = mindex;
                    this.Hide(); 
                    Application.DoEvents();

                }

                // Otherwise the picked layer is assigned to every figure in the combo's mgripset.
                if (!mLayersCombo.mIsShowingActiveLayer)
                {
                    //change layer of selected objects
                    MainlistBox.SelectedIndex = mindex;
                    this.Hide();

                    // just to close forms
                    Application.DoEvents();

                    // The reassignment sits between StoreUndoGroup(true) and
                    // StoreUndoGroup(false), with the combo's entity events switched off
                    // meanwhile.
                    mLayersCombo.mDoc.UndoHistory.StoreUndoGroup(true);
                    mLayersCombo.mDisableEntityEvents = true;

                    foreach (vdFigure fig in mLayersCombo.mgripset)
                    {
                        fig.Layer = layer;
                        fig.Update();
                        fig.Invalidate();

                    }
                    mLayersCombo.mDisableEntityEvents = false;
                    mLayersCombo.mDoc.UndoHistory.StoreUndoGroup(false);
                    mLayersCombo.mShowingLayer = layer;
                    mLayersCombo.mIsShowingActiveLayer = false;
                    mLayersCombo.FillActiveLayer();

                }
                
                mLayersCombo.RaiseLayerSelected();
                return;
            }
            // Figures are invalidated before the toggle if the layer was on and after it if it is
            // now on, so they are only invalidated while visible.
            if (x < 15)
            {
                vdEntities refEntities = layer.GetReferenceObjects();
                if (layer.On)
                {
                    foreach (vdFigure fig in refEntities)
                    {
                        fig.Invalidate();
                    }
                }
                layer.On = !layer.On;
                if (layer.On)
                {
                    foreach (vdFigure fig in refEntities)
                    {
                        fig.Invalidate();
                    }
                }
                MainlistBox.Refresh();
                mLayersCombo.FillActiveLayer();
            }

            if (x > 15 && x < 30)
            {
                // The document's active layer is never frozen or thawed from here.
                if (layer.Name != mLayersCombo.mDoc.ActiveLayer.Name)
                {
                    vdEntities refEntities = layer.GetReferenceObjects();
                    if (!layer.Frozen)
                    {
                        foreach (vdFigure fig in refEntities)
                        {
                            fig.Invalidate();
                        }
                    }
                    layer.Frozen = !layer.Frozen;
                    if (!layer.Frozen)
                    {
                        foreach (vdFigure fig in refEntities)
                        {
                            fig.Invalidate();
                        }
                    }
                    MainlistBox.Refresh();
                    mLayersCombo.FillActiveLayer();
                }
            }

            if (x > 30 && x < 45)
            {
                // Locking needs no figure invalidation, only a list repaint and a combo refresh.
                layer.Lock = !layer.Lock;
                MainlistBox.Refresh();
                mLayersCombo.FillActiveLayer();
            }
           

        }


        /// <summary>
        /// Skips invalid indexes and a missing document, then hands painting to the combo's
        /// _DrawItem; the list box is OwnerDrawFixed, so nothing else draws the rows.
        /// </summary>
        private void MainlistBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            
           
            if (e.Index < 0)
            {
                return;
            }
            if (mLayersCombo.mDoc == null)
            {
                return;
            }
            

            if (e.Index > MainlistBox.Items.Count - 1)
            {
                //doesn't refresh at the end of the list.
                return;
            }
            vdLayer layer = MainlistBox.Items[e.Index] as vdLayer;
          

            mLayersCombo._DrawItem(sender, layer, e);
          

        }


        private void MainlistBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Fires when a click changes the selection, so it also tracks indexes chosen by the
            // mouse.
            mPreviousSelected = MainlistBox.SelectedIndex;         

        }


        /// <summary>
        /// True only after the show tick has finished and while the form is visible.
        /// </summary>
        internal bool isFormVisible()
        {
            return isShown && this.Visible;
        }

        /// <summary>
        /// The form is not shown here: isShown is cleared and the show timer fires mTimer_Tick
        /// after mInterval.
        /// </summary>
        internal void ShowPopupForm()
        {

            isShown = false;

            mShowTimer.Interval = mInterval;
            if (!mEventLoaded)
            {
                mShowTimer.Tick += new EventHandler(mTimer_Tick);
                mEventLoaded = true;

            }
            mShowTimer.Enabled = true;
        }

        private void MainlistBox_LostFocus(object sender, EventArgs e)
        {
            // Hides through the timer, giving focus a moment to move first; nothing happens unless
            // the popup is fully shown.
            if (isFormVisible())
            {
                mHideTimer.Interval = mInterval;
                if (!mEventHideLoaded)
                {
                    mHideTimer.Tick += new EventHandler(mHideTimer_Tick);
                    mEventHideLoaded = true;

                }
                mHideTimer.Enabled = true;
            }
        }

        /// <summary>
        /// This instest that if the popup form will be above the button editor.
        /// </summary>
        /// <returns></returns>
        private Point CalculateFormInsertionPoint()
        {
            Point newPt = new Point(0, 20);
            Point screenPt = mLayersCombo.PointToScreen(newPt);


            if (mLayersCombo.mMainForm == null)
            {
                return screenPt;
            }
            int boundRectHeight = mLayersCombo.mMainForm.Location.Y + mLayersCombo.mMainForm.Height;
            if (screenPt.Y + this.Height > boundRectHeight)
            {

                Point upperPt = new Point(0, -this.Height);
                return mLayersCombo.PointToScreen(upperPt);

            }


            return screenPt;
        }
        
        private void mTimer_Tick(object sender, EventArgs e)
        {
            // A tick while already visible only stops the timer.
            if (this.Visible)
            {
                //if it is visible then don't do anything.
                mShowTimer.Enabled = false;
                return;
            }
            mShowTimer.Enabled = false;
            FillLayers();
            Location = CalculateFormInsertionPoint();
            Width = this.mLayersCombo.Width;
            TopMost = true;


            this.BringToFront();
            // Closes the combo's own dropdown so that only this popup is open.
            this.mLayersCombo.MaincomboBox.DroppedDown = false;

            // Gives the combo a selection if it has items but none is selected.
            if (this.mLayersCombo.MaincomboBox.SelectedIndex == -1 && this.mLayersCombo.MaincomboBox.Items.Count > 0)
            {
                this.mLayersCombo.MaincomboBox.SelectedIndex = 0;
            }


            this.Visible = true;

            // Height is applied again after the form becomes visible, using the value FillLayers
            // stored.
            this.Height = mFormsHeight;

            MainlistBox.Focus();
            Application.DoEvents();
      


            isShown = true;


        }

        /// <summary>
        /// Serves both the hide timer and direct calls from Escape and OnLostFocus; each hide
        /// raises RaiseLayerSelected, even when no layer changed.
        /// </summary>
        private void mHideTimer_Tick(object sender, EventArgs e)
        {

            mHideTimer.Enabled = false;
            this.Hide();
            isShown = false;
            mLayersCombo.MaincomboBox.DroppedDown = false;

            if (this.mLayersCombo.MaincomboBox.SelectedIndex == -1 && this.mLayersCombo.MaincomboBox.Items.Count > 0)
            {
                this.mLayersCombo.MaincomboBox.SelectedIndex = 0;
            }
            mLayersCombo.RaiseLayerSelected();
        }

        /// <summary>
        /// KeyDown, SelectedValueChanged, DrawItem and LostFocus are wired here, while MouseUp is
        /// wired in InitializeComponent.
        /// </summary>
        private void ListForm_Load(object sender, EventArgs e)
        {

            MainlistBox.KeyDown += new KeyEventHandler(MainlistBox_KeyDown);
            MainlistBox.SelectedValueChanged += new EventHandler(MainlistBox_SelectedValueChanged);
            MainlistBox.DrawItem += new DrawItemEventHandler(MainlistBox_DrawItem);        
            
            

            MainlistBox.LostFocus += new EventHandler(MainlistBox_LostFocus);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container, which owns imageList1.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListForm));
            this.MainlistBox = new System.Windows.Forms.ListBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // MainlistBox
            // 
            this.MainlistBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainlistBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.MainlistBox.FormattingEnabled = true;
            this.MainlistBox.ItemHeight = 15;
            this.MainlistBox.Location = new System.Drawing.Point(0, 0);
            this.MainlistBox.Name = "MainlistBox";
            this.MainlistBox.Size = new System.Drawing.Size(233, 184);
            this.MainlistBox.TabIndex = 2;
            this.MainlistBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainlistBox_MouseUp);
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
            // ListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(233, 185);
            this.Controls.Add(this.MainlistBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ListForm";
            this.Load += new System.EventHandler(this.ListForm_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}

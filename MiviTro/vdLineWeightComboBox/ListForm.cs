/*
 * Shows a popup list of every VdConstLineWeight value under or over the owning vdLineWeightCombo
 * and applies the pick. Each row is drawn by the combo's own code. SetDoc must be called first,
 * because almost every method reads that combo's fields. ShowPopupForm starts a 50 ms timer, and
 * its tick fills, places, sizes, shows and focuses the list; isShown becomes true only after all
 * of that. A mouse-up sends the choice to one of three places: the combo's user value, the
 * document's active line weight, or every figure in the combo's grip set. Escape or losing focus
 * goes to mHideTimer_Tick, which hides the form and raises the combo's selection event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Geometry;

namespace vdLineWeightComboBox
{
    internal partial class ListForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The combo that owns this popup, set by SetDoc and read for the document, the grip set,
        /// the display state and the drawing.
        /// </summary>
        private vdLineWeightCombo mLineWeightCombo;
        /// <summary>
        /// Delays the showing work until the tick fires, so ShowPopupForm returns at once.
        /// </summary>
        private System.Windows.Forms.Timer mShowTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Hides the form one interval after the list loses focus.
        /// </summary>
        private System.Windows.Forms.Timer mHideTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Interval in milliseconds for both timers.
        /// </summary>
        private int mInterval = 50;
        /// <summary>
        /// Stays false until the show tick finishes, so OnLostFocus ignores focus changes that
        /// happen while the form is still being shown.
        /// </summary>
        private bool isShown;
        /// <summary>
        /// Height worked out by FillLineWeight and set again once the form is visible.
        /// </summary>
        private int mFormsHeight;
        /// <summary>
        /// Makes sure each tick handler is attached only once, even when show or hide is asked for
        /// many times.
        /// </summary>
        private bool mEventLoaded;
        private bool mEventHideLoaded;
        internal ListForm()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Escape calls the hide tick directly instead of waiting for the timer.
        /// </summary>
        private void MainlistBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Escape && this.isFormVisible())
            {
                mHideTimer_Tick(this, new System.EventArgs());
                return;
            }
        }
       
        /// <summary>
        /// Fills the list only the first time, with every enum value in the order Enum.GetNames
        /// returns them. Later calls keep the items and only find the selected index again. Either
        /// way, counter ends equal to the item count.
        /// </summary>
        internal void FillLineWeight()
        {
            if (mLineWeightCombo.mDoc == null)
                return;

            // The value -5 is treated as a marker and is shown as the document default.
            VdConstLineWeight lActiveLineWeight = VdConstLineWeight.LW_DOCUMENTDEFAULT;
            if (mLineWeightCombo.mShowingLineWeight != (VdConstLineWeight)(-5))
                lActiveLineWeight = mLineWeightCombo.mShowingLineWeight;
            int lSelectedIndex = -1;
            int counter = 0;
            if (MainlistBox.Items.Count > 0)
            {
                foreach (VdConstLineWeight pLineWeight in MainlistBox.Items)
                {
                    if (pLineWeight == lActiveLineWeight)
                        lSelectedIndex = counter;

                    counter++;

                }
            }
            else
            {
                MainlistBox.Items.Clear();
                string[] LWlist = System.Enum.GetNames(typeof(VdConstLineWeight));
                foreach (string iLWstring in LWlist)
                {
                    VdConstLineWeight pLw = (VdConstLineWeight)(System.Enum.Parse(typeof(VdConstLineWeight), iLWstring));
                    MainlistBox.Items.Add(pLw);
                    if (pLw == lActiveLineWeight)
                        lSelectedIndex = counter;
                    counter++;
                }
            }
            if (lSelectedIndex != -1)
            {
                MainlistBox.SelectedIndex = lSelectedIndex;
            }
            else
            {
                // If no item matches the active weight, nothing is left selected.
                MainlistBox.SelectedItem = null;
            }
            // Each row is 15 px, the same as ItemHeight, plus 5, capped at the combo's maximum row
            // count. Example: 30 items with a maximum of 10 gives 455, capped to 155.
            int TotalFormHeight = counter * 15 + 5;
            int TotalMaxFormHeight = mLineWeightCombo.mMaxNumberOfLineWeightsShown * 15 + 5;
            if (TotalFormHeight > TotalMaxFormHeight)
                TotalFormHeight = TotalMaxFormHeight;
            this.Height = TotalFormHeight;
            mFormsHeight = TotalFormHeight;
        }

        internal void SetDoc(vdLineWeightCombo LineWeight)
        {
            mLineWeightCombo = LineWeight;
        }
       
        private void MainlistBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            int lSelectedIndex = MainlistBox.SelectedIndex;
            // MouseUp can fire when nothing is selected.
            if (lSelectedIndex < 0 || lSelectedIndex > (MainlistBox.Items.Count - 1))
                return;
            VdConstLineWeight lSelectedLineWeight = (VdConstLineWeight)MainlistBox.Items[lSelectedIndex];
            // The -5 marker entry cannot be picked.
            if (lSelectedLineWeight == ((VdConstLineWeight)(-5)))
                return;
            // In user mode only the combo's own fields change, the document is untouched, and the
            // early return makes the event fire just once.
            if (mLineWeightCombo.misUserLineWeight == true)
            {
                mLineWeightCombo.mUserLineWeight = lSelectedLineWeight;
                mLineWeightCombo.mShowingLineWeight = lSelectedLineWeight;
                mLineWeightCombo.FillActiveLineWeight();
                this.MainlistBox.SelectedIndex = lSelectedIndex;
                this.Hide();
                System.Windows.Forms.Application.DoEvents();
                mLineWeightCombo.RaiseLineWeightSelected();
                return;
            }
            else if (mLineWeightCombo.mIsShowingActiveLineWeight)
            {
                // Picking the current active weight changes nothing and leaves the form open, but
                // the event at the end still fires.
                if (mLineWeightCombo.mDoc.ActiveLineWeight != lSelectedLineWeight)
                {
                    mLineWeightCombo.mDoc.ActiveLineWeight = lSelectedLineWeight;
                    mLineWeightCombo.mShowingLineWeight = mLineWeightCombo.mDoc.ActiveLineWeight;
                    mLineWeightCombo.mIsShowingActiveLineWeight = true;
                    mLineWeightCombo.FillActiveLineWeight();
                    this.MainlistBox.SelectedIndex = lSelectedIndex;
                    this.Hide();
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            else
            {
                // Otherwise the weight goes to every grip-set figure. The form is hidden first,
                // and the changes are placed between StoreUndoGroup(true) and
                // StoreUndoGroup(false) while the combo's entity events are turned off.
                this.MainlistBox.SelectedIndex = lSelectedIndex;
                this.Hide();
                System.Windows.Forms.Application.DoEvents();
                mLineWeightCombo.mDoc.UndoHistory.StoreUndoGroup(true);
                mLineWeightCombo.mDisableEntityEvents = true;
                MiviTro.Geometry.Box Region = new MiviTro.Geometry.Box();
                foreach (vdFigure pFigure in mLineWeightCombo.mgripset)
                {
                    pFigure.LineWeight = lSelectedLineWeight;
                    pFigure.Update();
                    // The boxes of all figures are merged so the document is redrawn once, over
                    // their combined area.
                    Region.AddBox(pFigure.BoundingBox);
                }
                mLineWeightCombo.mDoc.Invalidate(Region);
                mLineWeightCombo.mDisableEntityEvents = false;
                mLineWeightCombo.mDoc.UndoHistory.StoreUndoGroup(false);
                mLineWeightCombo.mShowingLineWeight = lSelectedLineWeight;
                mLineWeightCombo.mIsShowingActiveLineWeight = false;
                mLineWeightCombo.FillActiveLineWeight();
            }
            mLineWeightCombo.RaiseLineWeightSelected();
        }
        
        /// <summary>
        /// Draws nothing for bad indexes or the -5 marker, and hands every other row to the combo's
        /// _DrawItem.
        /// </summary>
        private void MainlistBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            if (mLineWeightCombo.mDoc == null)
                return;
            if (e.Index < 0)
                return;
            if (e.Index > (MainlistBox.Items.Count - 1))
                return;
            VdConstLineWeight lLineWeight = (VdConstLineWeight) MainlistBox.Items[e.Index];
            if (lLineWeight == ((VdConstLineWeight)(-5)))
                return;

            mLineWeightCombo._DrawItem(sender, lLineWeight, e);
        }

        /// <summary>
        /// True only once the show tick has finished and the form is really visible.
        /// </summary>
        internal bool isFormVisible()
        {
            return isShown && this.Visible;
        }
        /// <summary>
        /// Only arms the timer; the real work happens in mTimer_Tick.
        /// </summary>
        internal void ShowPopupForm()
        {
            isShown = false;
            mShowTimer.Interval = mInterval;
            if (!mEventLoaded)
            {
                mShowTimer.Tick += new System.EventHandler(this.mTimer_Tick);
                mEventLoaded = true;
            }
            this.mShowTimer.Enabled = true;
        }
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Hides at once, but only when showing has finished.
            if (isShown)
                mHideTimer_Tick(this, new EventArgs());
        }
        private void MainlistBox_LostFocus(object sender, System.EventArgs e)
        {
            // Unlike OnLostFocus, hiding here waits one timer interval.
            if (isFormVisible())
            {
                mHideTimer.Interval = mInterval;
                if (!mEventHideLoaded)
                {
                    mHideTimer.Tick += new System.EventHandler(this.mHideTimer_Tick);
                    mEventHideLoaded = true;
                }
                this.mHideTimer.Enabled = true;
            }
        }
        /// <summary>
        /// Starts 20 px below the combo's top-left corner, in screen coordinates. If the popup
        /// would reach past the main form's bottom edge, it goes above the combo. Example: combo at
        /// y 700, popup height 155, main form bottom at 800; 720 + 155 = 875 &gt; 800, so y becomes
        /// 545.
        /// </summary>
        private System.Drawing.Point CalculateFormInsertionPoint()
        {
            System.Drawing.Point lPoint = mLineWeightCombo.PointToScreen(new System.Drawing.Point(0, 20));
            if (mLineWeightCombo.mMainForm == null)
                return lPoint;

            int lMainY = mLineWeightCombo.mMainForm.Location.Y + mLineWeightCombo.mMainForm.Height;
            if ((lPoint.Y + this.Height) > lMainY)
                return mLineWeightCombo.PointToScreen(new System.Drawing.Point(0, -this.Height));


            return lPoint;


        }
        private void mTimer_Tick(object sender, System.EventArgs e)
        {
            // If the form is already visible, the timer is just stopped.
            if (this.Visible)
            {
                this.mShowTimer.Enabled = false;
                return;
            }
            this.mShowTimer.Enabled = false;
            // The list is filled before placing the form, because CalculateFormInsertionPoint uses
            // the new Height.
            this.FillLineWeight();
            this.Location = CalculateFormInsertionPoint();
            this.Width = mLineWeightCombo.Width;
            //  get's in front of any thing
            TopMost = true;
            this.BringToFront();
            // Closes the native dropdown so only this popup is open.
            mLineWeightCombo.MaincomboBox.DroppedDown = false;
            if (mLineWeightCombo.MaincomboBox.SelectedIndex == -1 && mLineWeightCombo.MaincomboBox.Items.Count > 0)
                mLineWeightCombo.MaincomboBox.SelectedIndex = 0;
            this.Visible = true;
            this.Height = mFormsHeight;
            MainlistBox.Focus();
            System.Windows.Forms.Application.DoEvents();
            // Set last so the focus changes above cannot start a hide.
            isShown = true;
        }
        /// <summary>
        /// Also raises the selection event when the form closes without a pick.
        /// </summary>
        private void mHideTimer_Tick(object sender, System.EventArgs e)
        {
            mHideTimer.Enabled = false;
            this.Hide();
            isShown = false;
            mLineWeightCombo.MaincomboBox.DroppedDown = false;
            if (mLineWeightCombo.MaincomboBox.SelectedIndex == -1 && mLineWeightCombo.MaincomboBox.Items.Count > 0)
                mLineWeightCombo.MaincomboBox.SelectedIndex = 0;
            mLineWeightCombo.RaiseLineWeightSelected();
            
        }
        /// <summary>
        /// The list's key, draw and focus handlers are attached here, on load.
        /// </summary>
        private void ListForm_Load(object sender, EventArgs e)
        {
            this.MainlistBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainlistBox_KeyDown);
            this.MainlistBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.MainlistBox_DrawItem);
            this.MainlistBox.LostFocus += new System.EventHandler(this.MainlistBox_LostFocus);
        }
    }
}

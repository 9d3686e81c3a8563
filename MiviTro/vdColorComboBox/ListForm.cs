/*
 * Shows a borderless popup window with a color selection control for the owning vdColorCombo. It
 * appears after a short timer delay when the combo drops down, and hides when focus leaves it or
 * Escape is pressed. The combo calls SetDoc, then ShowPopupForm, and the show timer's tick builds
 * the selection control if needed. That tick also seeds the control with a working color, places
 * the form inside the application main form and marks it shown. A pick is written to the combo's
 * user color, to the document's active pen color, or to every grip-selected figure, and then the
 * combo is refreshed and its ColorSelected event raised. The form reads and writes the combo's
 * internal fields directly, so the two share the displayed-color state.
 */
using System;
using System.Drawing;
using MiviTro.Professional.vdObjects;
using System.ComponentModel;
using System.Windows.Forms;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.vdPrimaries;

namespace vdColorComboBox
{
    internal class ListForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Must be set through SetDoc before ShowPopupForm, because the timer and selection
        /// handlers read the combo's fields directly.
        /// </summary>
        private vdColorCombo mColorCombo;
        /// <summary>
        /// Each timer delays showing or hiding by mInterval milliseconds; its Tick handler is
        /// attached at most once, guarded by mEventLoaded or mEventHideLoaded.
        /// </summary>
        System.Windows.Forms.Timer mShowTimer = new System.Windows.Forms.Timer();
        System.Windows.Forms.Timer mHideTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// True only from the end of the show tick until the hide tick; OnLostFocus and
        /// isFormVisible use it to ignore focus changes while the form is still being shown.
        /// </summary>
        bool isShown = false;
        int mInterval = 50;
        bool mEventLoaded = false;
        bool mEventHideLoaded = false;
        /// <summary>
        /// Working color handed to the selection control and applied on a pick; cleared on every
        /// hide, so each show seeds it again.
        /// </summary>
        MiviTro.Professional.vdObjects.vdColor mTempColor;
        MiviTro.Professional.vdObjects.vdColorSelectionControl colorSelection;
        private System.ComponentModel.IContainer components;

		internal ListForm()
		{
            InitializeComponent();
		}

        internal void SetDoc(vdColorCombo ColorCombo)
        {
            this.mColorCombo = ColorCombo;
        }
        /// <summary>
        /// Checks in order: Cancel hides without raising ColorSelected; a set user color is
        /// replaced; active-color mode changes the document's pen color; otherwise the
        /// grip-selected figures are recolored.
        /// </summary>
        private void colorSelection_ColorSelected(int colorindex)
        {
            if (colorSelection.UserResult == DialogResult.Cancel)
            {
                HideFormAndDispose();
                return;
            }
            if (mColorCombo.mUserColor != null)
            {
                mColorCombo.mUserColor = mTempColor;
                mColorCombo.mShowingColor = mTempColor;
                mColorCombo.FillActiveColor();
                this.HideFormAndDispose();
                // Lets the hide repaint before ColorSelected subscribers run.
                Application.DoEvents();
                mColorCombo.RaiseColorSelected();
                return;
            }
            if (mColorCombo.mIsShowingActiveColor)
            {
                mColorCombo.mDoc.ActivePenColor = mTempColor;
                mColorCombo.mShowingColor = mColorCombo.mDoc.ActivePenColor;
                mColorCombo.mIsShowingActiveColor = true;
                mColorCombo.FillActiveColor();
                this.HideFormAndDispose();
            }
            else
            {
                // The loop sits inside one undo group, and mDisableEntityEvents makes the combo
                // ignore each figure's PenColor notification; the display is then set once from
                // the first figure. With an empty selection the form only hides.
                if (mColorCombo.mgripset.Count > 0)
                {
                    mColorCombo.mDoc.UndoHistory.StoreUndoGroup(true);
                    mColorCombo.mDisableEntityEvents = true;
                    foreach (vdFigure fig in mColorCombo.mgripset)
                    {
                        fig.PenColor = mTempColor;
                        fig.Update();
                        fig.Invalidate();
                    }
                    mColorCombo.mDisableEntityEvents = false;
                    mColorCombo.mDoc.UndoHistory.StoreUndoGroup(false);
                    mColorCombo.mShowingColor = mColorCombo.mgripset[0].PenColor;
                    mColorCombo.mIsShowingActiveColor = false;
                    mColorCombo.FillActiveColor();
                }
                this.HideFormAndDispose();
            }
            mColorCombo.RaiseColorSelected();
        }

        /// <summary>
        /// True only once the show tick has finished and the form is still visible.
        /// </summary>
        internal bool isFormVisible()
        {
            return isShown && this.Visible;
        }
        /// <summary>
        /// Does not show the form itself: it arms the show timer, and mTimer_Tick does the work
        /// mInterval milliseconds later.
        /// </summary>
        internal void ShowPopupForm()
        {
            isShown = false;
            this.mShowTimer.Interval = mInterval;
            if (!mEventLoaded)
            {
                this.mShowTimer.Tick += new System.EventHandler(this.mTimer_Tick);
                mEventLoaded = true;
            }
            if (this.colorSelection != null)
            {
                Size = new Size(colorSelection.Size.Width, colorSelection.Size.Height);
            }
            this.mShowTimer.Enabled = true;
        }

        /// <summary>
        /// Places the form below the combo, or above it when it would pass the main form's bottom.
        /// For example, a main form at Y=100 with height 600 gives 700; a combo point at screen Y
        /// 690 plus a height of 185 gives 875, which is past 700, so y = -185.
        /// </summary>
        Point CalculateFormInsertionPoint()
        {
            // With no combo the form goes to the screen origin; with no main form it goes 20
            // pixels below the combo's top-left corner.
            if (mColorCombo == null)
                return new Point(0, 0);
            Point pnt = mColorCombo.PointToScreen(new Point(0, 20));
            if (mColorCombo.mMainForm == null)
                return pnt;
            int x = 0, y = 0;

            int boxdropHeight = mColorCombo.mMainForm.Location.Y + mColorCombo.mMainForm.Height;
            //calculate vertical dimention...
            if ((pnt.Y + this.Height > boxdropHeight))
            {
                y = -this.Height;
            }
            else
                y = 20;
            //calculate horizontal dimention...
            int boxDropWidth = mColorCombo.mMainForm.Location.X + mColorCombo.mMainForm.Width;

            if (pnt.X + this.Width > boxDropWidth)
            {
                // Shifts the form left so that its right edge lines up with the combo's right
                // edge.
                x = -(this.Width - mColorCombo.Width);
            }
            else
                x = 0;
            return mColorCombo.PointToScreen(new Point(x, y));
        }

        /// <summary>
        /// Stops at once if the form is already visible. Otherwise it seeds mTempColor and then
        /// shows, focuses and flags the form.
        /// </summary>
        private void mTimer_Tick(object sender, System.EventArgs e)
        {
            if (this.Visible)
            {
                this.mShowTimer.Enabled = false;
                return;
            }
            this.mShowTimer.Enabled = false;
            EnsurColorSelection();

            // Active mode uses the document's own pen color object; an empty display (mixed figure
            // colors) copies the active pen color; otherwise a clone keeps the shown color
            // unchanged until a pick.
            if (mColorCombo.mIsShowingActiveColor)
                mTempColor = mColorCombo.mDoc.ActivePenColor;
            else if (mColorCombo.mShowingColor == null)
            {
                mTempColor = new vdColor();
                mTempColor.CopyFrom(mColorCombo.mDoc.ActivePenColor);
            }
            else
                mTempColor = mColorCombo.mShowingColor.Clone() as vdColor;

            colorSelection.SelectColor(mTempColor, true);

            Location = CalculateFormInsertionPoint();

            this.TopMost = true;
            this.BringToFront();
            // Closes the native one-pixel drop-down so that only this popup is visible, and keeps
            // the single item selected so the combo goes on drawing it.
            mColorCombo.MaincomboBox.DroppedDown = false;

            if (mColorCombo.MaincomboBox.SelectedIndex == -1 && mColorCombo.MaincomboBox.Items.Count > 0)
                mColorCombo.MaincomboBox.SelectedIndex = 0;

            Visible = true;
            this.colorSelection.Focus();
            Application.DoEvents();
            // Set last, so focus changes caused by showing and focusing do not start a hide.
            isShown = true;
        }

        /// <summary>
        /// Hides at once by calling the hide handler directly, without going through the timer.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (isShown)
                mHideTimer_Tick(this, new EventArgs());
        }

        private void colorSelection_LostFocus(object sender, System.EventArgs e)
        {
            // ContainsFocus keeps the form open when focus only moves to a child of the selection
            // control.
            if (isFormVisible() && !this.colorSelection.ContainsFocus)
            {
                this.mHideTimer.Interval = mInterval;
                if (!mEventHideLoaded)
                {
                    this.mHideTimer.Tick += new System.EventHandler(this.mHideTimer_Tick);
                    mEventHideLoaded = true;
                }
                this.mHideTimer.Enabled = true;
            }
        }

        private void ListForm_LostFocus(object sender, EventArgs e)
        {
            if (isFormVisible())
            {
                this.mHideTimer.Interval = mInterval;
                if (!mEventHideLoaded)
                {
                    this.mHideTimer.Tick += new System.EventHandler(this.mHideTimer_Tick);
                    mEventHideLoaded = true;
                }
                this.mHideTimer.Enabled = true;
            }
        }
        /// <summary>
        /// Also runs when the popup is dismissed without a pick, so ColorSelected is raised even
        /// though no color changed.
        /// </summary>
        private void mHideTimer_Tick(object sender, System.EventArgs e)
        {
            this.mHideTimer.Enabled = false;
            this.HideFormAndDispose();
            isShown = false;
            mColorCombo.MaincomboBox.DroppedDown = false;
            if (mColorCombo.MaincomboBox.SelectedIndex == -1 && mColorCombo.MaincomboBox.Items.Count > 0)
                mColorCombo.MaincomboBox.SelectedIndex = 0;
            mColorCombo.RaiseColorSelected();
        }
        /// <summary>
        /// The form is only hidden, not disposed, so the same instance can be shown again.
        /// </summary>
        private void HideFormAndDispose()
        {
            Hide();
            Application.DoEvents();
            mTempColor = null;
        }

        /// <summary>
        /// Builds the selection control once, from whichever comes first, Load or the show tick,
        /// and attaches its pick and focus handlers.
        /// </summary>
        private void EnsurColorSelection()
        {
            if (colorSelection != null)
                return;

            mTempColor = mColorCombo.mDoc.ActivePenColor;
            colorSelection = new vdColorSelectionControl(mTempColor, null, false);
            // Prevents the control from being added a second time.
            if (this.Controls.Count == 0)
                this.Controls.Add(colorSelection);
            Size = new Size(colorSelection.Size.Width, colorSelection.Size.Height);
            colorSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            colorSelection.ColorSelected += new MiviTro.Professional.vdObjects.ColorSelectedHandler(this.colorSelection_ColorSelected);
            colorSelection.LostFocus += new EventHandler(colorSelection_LostFocus);
        }

        private void ListForm_Load(object sender, EventArgs e)
        {
            EnsurColorSelection();
        }

        /// <summary>
        /// Escape starts the hide timer; returning false lets the key go on through normal
        /// processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            if (keyData == System.Windows.Forms.Keys.Escape && isFormVisible())
            {
                this.mHideTimer.Interval = mInterval;
                if (!mEventHideLoaded)
                {
                    this.mHideTimer.Tick += new System.EventHandler(this.mHideTimer_Tick);
                    mEventHideLoaded = true;
                }
                this.mHideTimer.Enabled = true;
            }
            return false;
        }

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
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(233, 185);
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

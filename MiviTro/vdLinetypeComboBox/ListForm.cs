/*
 * Shows a popup form under a linetype combo control that lists the document's linetypes that are
 * not deleted, and applies the one the user clicks. ShowPopupForm starts a short timer whose tick
 * fills the list, positions and sizes the form, and gives the list focus. Escape, or the form or
 * list losing focus, leads to the hide tick, which hides the form, closes the combo's drop-down
 * and raises the combo's selection event. SetDoc must run before the form is shown, because
 * filling, drawing, clicking and both timer ticks read fields of the combo it stores.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace vdLinetypeComboBox
{


   #region AutoCAD and MiviTro Namespaces

   using MiviTro.Geometry;
   using MiviTro.Professional.vdCollections;
   using MiviTro.Professional.vdFigures;
   using MiviTro.Professional.vdObjects;
   using MiviTro.Render;
   using MiviTro.Professional.Constants;
   using MiviTro.Professional.vdPrimaries;
   using MiviTro.Professional.Actions;
   using MiviTro.Professional.ActionUtilities;
   using MiviTro.Generics;
   #endregion



   internal class ListForm : System.Windows.Forms.Form
   {

      #region Properties
      /// <summary>
      /// Owning combo, set by SetDoc; supplies the document, the grip set, the showing linetype and
      /// the mode flags that the click handler branches on.
      /// </summary>
      private vdLinetypeCombo mLinetypesCombo = null;

      /// <summary>
      /// Becomes true only at the end of the show tick, so focus changes while the form is still
      /// appearing do not start a hide.
      /// </summary>
      private bool isShown = false;
      /// <summary>
      /// Height computed by FillLinetypes; the show tick applies it again after the form becomes
      /// visible.
      /// </summary>
      private int mFormsHeight;
      /// <summary>
      /// This flag and the next make sure each timer's Tick handler is attached only once, however
      /// often the form is shown or hidden.
      /// </summary>
      private bool mEventLoaded = false;
      private bool mEventHideLoaded = false;
      #endregion

      private System.ComponentModel.IContainer components = null;
      internal System.Windows.Forms.ListBox MainlistBox;

      private System.Windows.Forms.Timer mShowTimer = new System.Windows.Forms.Timer();
      private System.Windows.Forms.Timer mHideTimer = new System.Windows.Forms.Timer();
      /// <summary>
      /// Interval in milliseconds used by both the show timer and the hide timer.
      /// </summary>
      private int mInterval = 50;
      internal ListForm()
      {
         InitializeComponent();
      }

      #region Private void

      /// <summary>
      /// Hides at once by calling the hide tick directly, instead of going through the hide timer.
      /// </summary>
      protected override void OnLostFocus(EventArgs e)
      {
         base.OnLostFocus(e);
         if (this.isShown)
         {
            this.mHideTimer_Tick(this, new EventArgs());
         }
      }

      private void MainlistBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
      {
         if (e.KeyCode == System.Windows.Forms.Keys.Escape)
         {
            if (this.isFormVisible())
            {
               this.mHideTimer_Tick(this, new EventArgs());
            }
         }
      }
      /// <summary>
      /// Rebuilds the list and selects the entry whose name matches the combo's showing linetype.
      /// lIndex counts only added entries, so the matched index is the list index.
      /// </summary>
      internal void FillLinetypes()
      {
         string lLinetypename = "";
         if (mLinetypesCombo.mShowingLinetype != null)
         {
            lLinetypename = mLinetypesCombo.mShowingLinetype.Name;
         }

         int mSelectedIndex = -1;
         int lIndex = 0;

         this.MainlistBox.Items.Clear();
         if (mLinetypesCombo.mDoc != null)
         {
            foreach (vdLineType lLinetype in mLinetypesCombo.mDoc.LineTypes)
            {
               if (!lLinetype.Deleted)
               {
                  this.MainlistBox.Items.Add(lLinetype);
                  if (lLinetype.Name == lLinetypename) mSelectedIndex = lIndex;
                  lIndex++;
               }
            }
         }
         if (mSelectedIndex != -1) this.MainlistBox.SelectedIndex = mSelectedIndex;
         else this.MainlistBox.SelectedItem = null;
         // Height is 15 pixels per row (the list's ItemHeight) plus 5 pixels, capped at the
         // combo's row limit; for example, 12 linetypes with a limit of 8 give 185, which is
         // capped to 125.
         int lmHeight = (lIndex * 15) + 5;
         int lmHeightmax = (mLinetypesCombo.mMaxNumberOfLinetypesShown * 15) + 5;
         if (lmHeight > lmHeightmax) lmHeight = lmHeightmax;
         this.Height = lmHeight;
         this.mFormsHeight = lmHeight;
      }
      internal void SetDoc(vdLinetypeCombo linetypeCombo)
      {
         this.mLinetypesCombo = linetypeCombo;
      }
      /// <summary>
      /// Applies the clicked linetype in one of three modes: as the combo's user linetype, as the
      /// document's active linetype, or to every figure in the combo's grip set.
      /// </summary>
      private void MainlistBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
      {
         int xpos = e.X;

         int selIndex = this.MainlistBox.SelectedIndex;
         if (selIndex < 0 || selIndex > this.MainlistBox.Items.Count - 1) return;
         vdLineType lLinetype = this.MainlistBox.Items[selIndex] as vdLineType;
         if (lLinetype == null) return;
         // User-linetype mode raises the selection event itself and returns before the common
         // raise at the end.
         if (this.mLinetypesCombo.mUserLinetype != null)
         {
            this.mLinetypesCombo.mUserLinetype = lLinetype;
            this.mLinetypesCombo.mShowingLinetype = lLinetype;
            this.mLinetypesCombo.FillActiveLinetype();
            this.MainlistBox.SelectedIndex = selIndex;
            this.Hide();
            // Processes pending window messages so the hide takes effect before selection handlers
            // run.
            Application.DoEvents();
            this.mLinetypesCombo.RaiseLinetypeSelected();
            return;
         }
         // If the clicked linetype is already active, the form stays open and only the selection
         // event at the end is raised.
         if (this.mLinetypesCombo.mIsShowingActiveLinetype == true)
         {
            if (this.mLinetypesCombo.mDoc.ActiveLineType != lLinetype)
            {
               this.mLinetypesCombo.mDoc.ActiveLineType = lLinetype;
               this.mLinetypesCombo.mShowingLinetype = this.mLinetypesCombo.mDoc.ActiveLineType;
               this.mLinetypesCombo.mIsShowingActiveLinetype = true;
               this.mLinetypesCombo.FillActiveLinetype();
               this.MainlistBox.SelectedIndex = selIndex;
               this.Hide();
               Application.DoEvents();
            }
         }
         else
         {
            this.MainlistBox.SelectedIndex = selIndex;
            this.Hide();
            Application.DoEvents();
            // Grouping the undo records makes the linetype change on all grip figures undo as one
            // step.
            this.mLinetypesCombo.mDoc.UndoHistory.StoreUndoGroup(true);
            this.mLinetypesCombo.mDisableEntityEvents = true;
            // The box collects each updated figure's bounds, so only their combined area is
            // invalidated.
            Box mbox = new Box();
            foreach (vdFigure ent in this.mLinetypesCombo.mgripset)
            {
               ent.LineType = lLinetype;
               ent.Update();
               mbox.AddBox(ent.BoundingBox);
            }
            this.mLinetypesCombo.mDoc.Invalidate(mbox);
            this.mLinetypesCombo.mDisableEntityEvents = false;
            this.mLinetypesCombo.mDoc.UndoHistory.StoreUndoGroup(false);
            this.mLinetypesCombo.mShowingLinetype = lLinetype;
            this.mLinetypesCombo.mIsShowingActiveLinetype = false;
            this.mLinetypesCombo.FillActiveLinetype();
         }
         this.mLinetypesCombo.RaiseLinetypeSelected();
      }


      /// <summary>
      /// The list is owner-drawn at a fixed height, so each row's painting is handed to the combo's
      /// _DrawItem; out-of-range indexes are ignored.
      /// </summary>
      private void MainlistBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
      {
         if (this.mLinetypesCombo.mDoc == null) return;
         if (e.Index < 0) return;
         if (e.Index > this.MainlistBox.Items.Count - 1) return;
         vdLineType lLinetype = this.MainlistBox.Items[e.Index] as vdLineType;
         this.mLinetypesCombo._DrawItem(sender, lLinetype, e);
      }
      #endregion


      internal bool isFormVisible()
      {
         return (this.isShown && this.Visible);
      }

      /// <summary>
      /// Clears isShown and arms the show timer; the form appears on the next tick, not in this
      /// call.
      /// </summary>
      internal void ShowPopupForm()
      {
         this.isShown = false;
         this.mShowTimer.Interval = this.mInterval;
         if (!this.mEventLoaded)
         {
            this.mShowTimer.Tick += new EventHandler(mTimer_Tick);
            this.mEventLoaded = true;
         }
         this.mShowTimer.Enabled = true;
      }
      /// <summary>
      /// The list losing focus schedules the hide through the timer, but only while the form counts
      /// as shown.
      /// </summary>
      private void MainlistBox_LostFocus(object sender, System.EventArgs e)
      {
         if (this.isFormVisible())
         {
            this.mHideTimer.Interval = this.mInterval;
            if (!this.mEventHideLoaded)
            {
               this.mHideTimer.Tick += new EventHandler(mHideTimer_Tick);
               this.mEventHideLoaded = true;
            }
            this.mHideTimer.Enabled = true;
         }
      }
      /// <summary>
      /// Places the form 20 pixels below the combo's top-left corner. If its bottom would pass the
      /// main form's bottom edge, it is placed above the combo instead; for example, main form Y
      /// 100 with height 600 gives an edge at 700, so a form at 650 with height 125 (ending at 775)
      /// is moved above.
      /// </summary>
      private Point CalculateFormInsertionPoint()
      {
         Point lLocation = this.mLinetypesCombo.PointToScreen(new Point(0, 20));
         if (mLinetypesCombo.mMainForm == null) return lLocation;
         int lval = this.mLinetypesCombo.mMainForm.Location.Y + this.mLinetypesCombo.mMainForm.Height;
         if (lLocation.Y + this.Height > lval)
         {
            return this.mLinetypesCombo.PointToScreen(new Point(0, -this.Height));
         }
         return lLocation;
      }

      /// <summary>
      /// A tick that finds the form already visible only stops the timer.
      /// </summary>
      private void mTimer_Tick(object sender, EventArgs e)
      {
         if (this.Visible == true)
         {
            mShowTimer.Enabled = false;
            return;
         }

         mShowTimer.Enabled = false;
         FillLinetypes(); // Fill linetypes
         this.Location = CalculateFormInsertionPoint();
         this.Width = mLinetypesCombo.Width;
         this.TopMost = true;
         this.BringToFront();
         // Closes the combo's own drop-down, and if the combo has items but no selection, selects
         // its first item.
         this.mLinetypesCombo.MaincomboBox.DroppedDown = false;
         if (this.mLinetypesCombo.MaincomboBox.SelectedIndex == -1)
         {
            if (this.mLinetypesCombo.MaincomboBox.Items.Count > 0)
            {
               this.mLinetypesCombo.MaincomboBox.SelectedIndex = 0;
            }
         }
         this.Visible = true;
         this.Height = this.mFormsHeight;
         this.MainlistBox.Focus();
         Application.DoEvents();
         // Set last, so focus changes caused by showing and focusing do not trigger a hide.
         this.isShown = true;
      }

      /// <summary>
      /// Runs from the hide timer and also directly from Escape and OnLostFocus; it stops the timer
      /// first so a direct call leaves no pending tick.
      /// </summary>
      private void mHideTimer_Tick(object sender, EventArgs e)
      {
         this.mHideTimer.Enabled = false;
         this.Hide();
         this.isShown = false;
         this.mLinetypesCombo.MaincomboBox.DroppedDown = false;
         if (this.mLinetypesCombo.MaincomboBox.SelectedIndex == -1)
         {
            if (this.mLinetypesCombo.MaincomboBox.Items.Count > 0)
            {
               this.mLinetypesCombo.MaincomboBox.SelectedIndex = 0;
            }
         }
         this.mLinetypesCombo.RaiseLinetypeSelected();
      }


      /// <summary>
      /// Attaches the key, draw and focus handlers when the form loads; the mouse-up handler is
      /// attached in InitializeComponent.
      /// </summary>
      private void ListForm_Load(object sender, System.EventArgs e)
      {
         this.MainlistBox.KeyDown += new KeyEventHandler(MainlistBox_KeyDown);
         this.MainlistBox.DrawItem += new DrawItemEventHandler(MainlistBox_DrawItem);
         this.MainlistBox.LostFocus += new EventHandler(MainlistBox_LostFocus);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// The list uses fixed owner drawing with an item height of 15, the row height FillLinetypes
      /// uses to size the form.
      /// </summary>
      private void InitializeComponent()
      {
         this.MainlistBox = new System.Windows.Forms.ListBox();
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
   }
}

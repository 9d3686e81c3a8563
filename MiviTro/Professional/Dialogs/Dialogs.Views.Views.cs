/*
 * Presents a modal dialog for browsing, creating, deleting and activating the named views of a
 * vdDocument, filtered by the layout chosen in a combo box. Show displays it in a loop: Cancel
 * ends the loop with a redraw, while Retry (from Pick) calls getUserPoint and shows the dialog
 * again with mLoadActivelayout set. On that next fill, FillViewList copies the active layout's
 * settings into the reselected view. The combo handler sets mSelectedLayout, which FillViewList
 * uses as its filter, and mSelectedIndex keeps the list selection across refills. A static flag
 * and a document event handler cancel changes to ActiveLayOut while a pick is in progress.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Serialize;
using MiviTro.Actions; 
namespace MiviTro.Professional.Dialogs
{

	/// <summary>
	/// Dialog costum class
	/// </summary>
	/// <remarks>A FenberelDialogs sub-class describes a dialog and methods performing the actions available to the user. If you want to customize an existing <see cref="MiviTro.Professional.Dialogs">dialog</see> to the needs of your application, you may be sub-classing it.
	/// </remarks>
    [UIPermission(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
    [PermissionSet(SecurityAction.Assert, Name = "FullTrust")]
    public class frmViews : System.Windows.Forms.Form
	{
		private vdDocument mDoc;
		private bool mLoadActivelayout;
		private vdLayout mSelectedLayout;
        /// <summary>
        /// Static so the static Document_OnBeforeModifyObject handler can read it; butPick_Click
        /// sets it and frmViews_Load clears it.
        /// </summary>
        private static bool mImPickingView = false;
        /// <summary>
        /// Starts as (-1, -1) and is overwritten by Show with the dialog's size once its loop ends.
        /// </summary>
        private static System.Drawing.Size mvdFormSize = new System.Drawing.Size(-1, -1);

        public frmViews()
        {
            InitializeComponent();
            // Images are assigned after InitializeComponent because that is where the buttons are
            // created.
            butSelect.Image = MiviTro.Professional.Resources.ResourcesEx.accept;
            butPick.Image = MiviTro.Professional.Resources.ResourcesEx.click;
            butDelete.Image = MiviTro.Professional.Resources.ResourcesEx.erase;
            mexit.Image = MiviTro.Professional.Resources.ResourcesEx.accept;
            butNew.Image = MiviTro.Professional.Resources.ResourcesEx.add;
        }

        private void InitializeExtra(vdDocument doc)
		{
			mDoc=doc;
		}
		
		/// <summary>
		/// List position kept across FillViewList calls; -1 means nothing is selected, so the next
		/// fill selects the first view.
		/// </summary>
		private int mSelectedIndex=-1;

		private void UpdateLabels(int count)
		{
			mItemCount.Text = count.ToString() + " " + MiviTro.Serialize.GlobalizedDictionary.Dictionary["Items"];
		}

        /// <summary>
        /// Set to false while FillLayerCombo selects an entry in code, so the combo handler updates
        /// mSelectedLayout without refilling the view list.
        /// </summary>
        private bool mFireLayersComboEvent = true;
		private void FillLayerCombo()
		{
            comLayers.Items.Clear();
            // Counting starts at 1 because index 0 is the "Model" entry; deleted layouts are
            // skipped so that j stays equal to the combo index of each added name.
            int j=1;
            int mSel=0;
            string sCurCategory= mDoc.ActiveLayOut.Name;
			comLayers.Items.Add("Model");
			foreach (vdLayout layout in mDoc.LayOuts)
			{
				if (layout.Deleted == true)
					continue;
                    
                comLayers.Items.Add(layout.Name);
                if (layout.Name == sCurCategory)
                {
                    mSel = j;
                    mSelectedLayout = layout;
                }
                j++;
			}
            mFireLayersComboEvent = false;
            comLayers.SelectedIndex = mSel;
            mFireLayersComboEvent = true;
            // The active layout was not found among the listed layouts, so the "Model" entry stays
            // selected and the model is used.
            if (mSel == 0)
            {
                mSelectedLayout = mDoc.Model;
            }
		}
		
		/// <summary>
		/// Lists only views that are visible on forms, not deleted and owned by mSelectedLayout,
		/// then picks a selection from mSelectedIndex.
		/// </summary>
		private void FillViewList()
		{
			int i = 0;

			mViewList.Items.Clear();
			foreach (vdView view in mDoc.Views)
			{
				if (view.VisibleOnForms == false || view.Deleted == true)
					continue;
                if ( mSelectedLayout != view.ViewLayout )
                    continue;
				i++;
				mViewList.Items.Add(view.Name);
			}
			UpdateLabels(i);
			// Example: after a layout change with 3 matching views, mSelectedIndex is -1, so index
			// 0 is selected; the list's handler then stores 0 and shows that view in the grid.
			if ((i > 0) && (mSelectedIndex==-1))
			{
				mViewList.SelectedIndex=0;
				return;
			}
			else if (mSelectedIndex!=-1)
			{
				mViewList.SelectedIndex=mSelectedIndex;
				mGroupProperties.Enabled = true  ;


				// Reached on the fill after a Pick round trip: the active layout's current
				// settings are copied into the restored view.
				if (mLoadActivelayout)
				{
					string name = mViewList.SelectedItem as string;
					vdView view = mDoc.Views.FindName(name) ;
					if (view != null)
					{
						SetViewFromLayout(view, mDoc.ActiveLayOut, false);
						vdPropertyGrid1.SelectedObject = view ; 
					}
					mLoadActivelayout = false;
				}
			}
			else 
			{
				// No views and no saved selection, so the property group is disabled.
				mGroupProperties.Enabled = false; 
			}
		}

		#region LayoutDialog Generated Code
		//LayoutDialog
		private void LoadDialog()
		{
			GlobalizedDictionary.FreezeGridEvents=false;
		} 

		#endregion 

		
		private void frmViews_Load(object sender, System.EventArgs e)
		{
			if (mDoc==null) return;
            mImPickingView = false;

			FillLayerCombo();
			FillViewList();
            // Assigning SelectedItem raises mViewList_SelectedIndexChanged, which loads the active
            // view into the grid.
            if ((mDoc.ActiveView != null) && ( mDoc.ActiveView.ViewLayout == mSelectedLayout))
				mViewList.SelectedItem = mDoc.ActiveView.Name;
		}

		private void mexit_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel ;
			Close();
		}

		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            if (mDoc==null) return;
            string sCurCategory=comLayers.SelectedItem as string;
            mSelectedLayout = mDoc.LayOuts.FindName(sCurCategory) ;
            // A null lookup falls back to mDoc.Model, matching the "Model" entry that
            // FillLayerCombo puts at index 0.
            if (mSelectedLayout==null)
            {
                mSelectedLayout=mDoc.Model;
            }
            if (mFireLayersComboEvent)
            {
                mSelectedIndex = -1;
                FillViewList();
            }
		}

		private void vdPropertyGrid1_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			if (mDoc==null) return;
			// Only a rename changes what the list shows, so only that refills it.
			if (e.ChangedItem.Label == "Name")
			{
				FillViewList();
			}
		}

		private void mViewList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mDoc==null) return;
			mGroupProperties.Enabled = true   ;
			mSelectedIndex =mViewList.SelectedIndex;

			string name = mViewList.SelectedItem as string;
			vdView view = mDoc.Views.FindName(name) ;
				
			if (view != null)
			{
				vdPropertyGrid1.SelectedObject = view ; 
				mGroupProperties.Enabled = true   ;
			}
			else mGroupProperties.Enabled = false   ;
		}
		/// <summary>
		/// Tries View1, View2, … and returns the first name FindName does not find; with View1 and
		/// View2 present it returns View3.
		/// </summary>
		private string GenerateViewName()
		{
			bool isok = false;
			string ViewStr = "View";
			string newName = "";
			int index =1 ;
			while(isok == false)
			{
				newName = ViewStr + index.ToString();
				if (mDoc.Views.FindName(newName) == null)
					isok = true;
				index++;
			}
			return newName;
		}

		/// <summary>
		/// Copies the layout into the view, then builds its frozen-layer list from the view's own
		/// list. When the layout is active, it adds the active view's list and, if requested, every
		/// frozen layer in the document.
		/// </summary>
		private void SetViewFromLayout(vdView view, vdLayout layout, bool updateFrozenLayers)
		{
			view.SetFromLayout(layout);

			TableNameArray views = new TableNameArray();
			views.AddRange(view.FrozenLayerList);
			if (mDoc.ActiveLayOut == layout)
			{
				if (mDoc.ActiveView != null)
				{
					views.AddRange (mDoc.ActiveView.FrozenLayerList);
				}

                if (updateFrozenLayers == true)
                {
                    foreach (vdLayer layer in mDoc.Layers)
                    {
                        if (layer.Frozen == true)
                        {
                            views.AddItem(layer.Name);
                        }
                    }
                }

			}

			view.FrozenLayerList = views;
		}

		private void butNew_Click(object sender, System.EventArgs e)
		{
			vdView view = mDoc.Views.Add(GenerateViewName()) ;

			// Passing true also adds the document's currently frozen layers when the selected
			// layout is the active one.
			SetViewFromLayout(view, mSelectedLayout,true );


			FillViewList();
			// Selecting by name raises the list's selection handler, which shows the new view in
			// the grid.
			mViewList.SelectedItem =  view.Name;

		}

		private void butDelete_Click(object sender, System.EventArgs e)
		{
			mSelectedIndex = mViewList.SelectedIndex ;
			string name = mViewList.SelectedItem as string;
			vdView view = mDoc.Views.FindName(name) ; 
			if (view != null)
			{
				// The view is flagged rather than removed, and FillViewList skips flagged views;
				// resetting mSelectedIndex makes the refill select the first remaining view.
				view.Deleted = true;
				mSelectedIndex =-1;
				FillViewList();
			}
		}

		private void butPick_Click(object sender, System.EventArgs e)
		{
			// The selected layout is made active before closing, and Retry tells Show to request a
			// point and reopen the dialog.
			mDoc.SelectActivelayout(mSelectedLayout);
			DialogResult =System.Windows.Forms.DialogResult.Retry;
            mImPickingView = true;
            this.Close();
		}

		private void butSelect_Click(object sender, System.EventArgs e)
		{
			// Needs both a layout and a list selection; closing with Cancel makes Show leave its
			// loop and redraw.
			if (mSelectedLayout==null) return;
			if (mSelectedIndex==-1) return;
			string name = mViewList.SelectedItem as string;
			vdView view = mDoc.Views.FindName(name) ;
			if (view==null) return;
			mDoc.ActiveView = view ;
			DialogResult =System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

        #region Designer Copied
        public static DialogResult Show(vdDocument Document)
        {
            // The dialog instance comes from FenberelDialogs.getDialogRes; res starts as OK so the
            // loop body runs at least once.
            frmViews dlg = FenberelDialogs.getDialogRes(typeof(frmViews), Document) as frmViews;
  
            dlg.InitializeExtra(Document);

            dlg.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            dlg.LoadDialog();
            Document.OnBeforeModifyObject += new vdDocument.BeforeModifyObjectEventHandler(Document_OnBeforeModifyObject);
            DialogResult res = System.Windows.Forms.DialogResult.OK;
            while (res== System.Windows.Forms.DialogResult.OK)
            {
                res = FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl);
                // Cancel redraws and ends the loop. Retry is turned back into OK so the loop
                // continues, and any other result ends it without a redraw.
                if ( res == System.Windows.Forms.DialogResult.Cancel )
                {
                    Document.Redraw(true);
                }
                else if ( res == System.Windows.Forms.DialogResult.Retry )
                {
                    dlg.mLoadActivelayout = true;
                    res = System.Windows.Forms.DialogResult.OK;
                    dlg.mDoc.ActionUtility.getUserPoint();
                }

            }
            // The handler is a static method, so a new delegate for it matches and removes the one
            // added above.
            Document.OnBeforeModifyObject -= new vdDocument.BeforeModifyObjectEventHandler(Document_OnBeforeModifyObject);
            vdFormSize = new System.Drawing.Size(dlg.Width, dlg.Height);
            return res;
        }

        /// <summary>
        /// Cancels any change to ActiveLayOut and tells the user why, but only while mImPickingView
        /// is set.
        /// </summary>
        private static void Document_OnBeforeModifyObject(object sender, string propertyname, object newvalue, ref bool cancel)
        {
            if (mImPickingView && propertyname == "ActiveLayOut")
            {
                MessageBox.Show("You Cannot Change Layouts while selecting a view!!!");
                cancel = true;
            }
        }
        /// <summary>
        /// Last dialog size recorded by Show.
        /// </summary>
        public static System.Drawing.Size vdFormSize
        {
            get { return mvdFormSize; }
            set { mvdFormSize = value; }
        }

 
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Disposes the designer component container, which holds the tooltip, before the base form
		/// cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Designer layout; mexit carries DialogResult.Cancel and is the form's CancelButton, so
		/// Esc closes the dialog with Cancel as well.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmViews));
            this.mViewList = new System.Windows.Forms.ListBox();
            this.mItemCount = new System.Windows.Forms.Label();
            this.mGroupProperties = new System.Windows.Forms.GroupBox();
            this.butSelect = new System.Windows.Forms.Button();
            this.butPick = new System.Windows.Forms.Button();
            this.vdPropertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.butDelete = new System.Windows.Forms.Button();
            this.mexit = new System.Windows.Forms.Button();
            this.butNew = new System.Windows.Forms.Button();
            this.comLayers = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mGroupProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // mViewList
            // 
            this.mViewList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.mViewList.FormattingEnabled = true;
            this.mViewList.ItemHeight = 20;
            this.mViewList.Location = new System.Drawing.Point(18, 145);
            this.mViewList.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.mViewList.MultiColumn = true;
            this.mViewList.Name = "mViewList";
            this.mViewList.Size = new System.Drawing.Size(298, 324);
            this.mViewList.TabIndex = 40;
            this.mViewList.SelectedIndexChanged += new System.EventHandler(this.mViewList_SelectedIndexChanged);
            // 
            // mItemCount
            // 
            this.mItemCount.AutoSize = true;
            this.mItemCount.Location = new System.Drawing.Point(18, 115);
            this.mItemCount.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.mItemCount.Name = "mItemCount";
            this.mItemCount.Size = new System.Drawing.Size(14, 20);
            this.mItemCount.TabIndex = 1;
            this.mItemCount.Text = "-";
            // 
            // mGroupProperties
            // 
            this.mGroupProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mGroupProperties.Controls.Add(this.butSelect);
            this.mGroupProperties.Controls.Add(this.butPick);
            this.mGroupProperties.Controls.Add(this.vdPropertyGrid1);
            this.mGroupProperties.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.mGroupProperties.Location = new System.Drawing.Point(327, 18);
            this.mGroupProperties.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.mGroupProperties.Name = "mGroupProperties";
            this.mGroupProperties.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.mGroupProperties.Size = new System.Drawing.Size(794, 484);
            this.mGroupProperties.TabIndex = 49;
            this.mGroupProperties.TabStop = false;
            this.mGroupProperties.Text = "Properties";
            // 
            // butSelect
            // 
            this.butSelect.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butSelect.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butSelect.Location = new System.Drawing.Point(282, 9);
            this.butSelect.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butSelect.Name = "butSelect";
            this.butSelect.Size = new System.Drawing.Size(120, 35);
            this.butSelect.TabIndex = 60;
            this.butSelect.Text = "Set Active";
            this.butSelect.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butSelect, "Apply selected view properties to Layout");
            this.butSelect.UseVisualStyleBackColor = true;
            this.butSelect.Click += new System.EventHandler(this.butSelect_Click);
            // 
            // butPick
            // 
            this.butPick.ForeColor = System.Drawing.SystemColors.ControlText;
            this.butPick.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butPick.Location = new System.Drawing.Point(142, 9);
            this.butPick.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butPick.Name = "butPick";
            this.butPick.Size = new System.Drawing.Size(120, 35);
            this.butPick.TabIndex = 50;
            this.butPick.Text = "Pick View";
            this.butPick.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butPick, "Pick layout on screen to copy its view properties");
            this.butPick.UseVisualStyleBackColor = true;
            this.butPick.Click += new System.EventHandler(this.butPick_Click);
            // 
            // vdPropertyGrid1
            // 
            this.vdPropertyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.vdPropertyGrid1.Location = new System.Drawing.Point(9, 29);
            this.vdPropertyGrid1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.vdPropertyGrid1.Name = "vdPropertyGrid1";
            this.vdPropertyGrid1.Size = new System.Drawing.Size(776, 442);
            this.vdPropertyGrid1.TabIndex = 70;
            this.vdPropertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.vdPropertyGrid1_PropertyValueChanged);
            // 
            // butDelete
            // 
            this.butDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butDelete.Location = new System.Drawing.Point(213, 100);
            this.butDelete.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butDelete.Name = "butDelete";
            this.butDelete.Size = new System.Drawing.Size(105, 35);
            this.butDelete.TabIndex = 30;
            this.butDelete.Text = "Delete";
            this.butDelete.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butDelete, "Delete selected view from layout");
            this.butDelete.UseVisualStyleBackColor = true;
            this.butDelete.Click += new System.EventHandler(this.butDelete_Click);
            // 
            // mexit
            // 
            this.mexit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.mexit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mexit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.mexit.Location = new System.Drawing.Point(1007, 511);
            this.mexit.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.mexit.Name = "mexit";
            this.mexit.Size = new System.Drawing.Size(105, 38);
            this.mexit.TabIndex = 80;
            this.mexit.Text = "Exit";
            this.formToolTip.SetToolTip(this.mexit, "Exit dialog");
            this.mexit.UseVisualStyleBackColor = true;
            this.mexit.Click += new System.EventHandler(this.mexit_Click);
            // 
            // butNew
            // 
            this.butNew.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butNew.Location = new System.Drawing.Point(99, 100);
            this.butNew.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.butNew.Name = "butNew";
            this.butNew.Size = new System.Drawing.Size(105, 35);
            this.butNew.TabIndex = 20;
            this.butNew.Text = "New";
            this.formToolTip.SetToolTip(this.butNew, "Add new view in selected layout");
            this.butNew.UseVisualStyleBackColor = true;
            this.butNew.Click += new System.EventHandler(this.butNew_Click);
            // 
            // comLayers
            // 
            this.comLayers.FormattingEnabled = true;
            this.comLayers.Location = new System.Drawing.Point(18, 52);
            this.comLayers.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.comLayers.Name = "comLayers";
            this.comLayers.Size = new System.Drawing.Size(298, 28);
            this.comLayers.TabIndex = 10;
            this.formToolTip.SetToolTip(this.comLayers, "List of available layouts");
            this.comLayers.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 18);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 20);
            this.label1.TabIndex = 6;
            this.label1.Text = "Layout";
            // 
            // frmViews
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mexit;
            this.ClientSize = new System.Drawing.Size(1139, 568);
            this.Controls.Add(this.butDelete);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comLayers);
            this.Controls.Add(this.butNew);
            this.Controls.Add(this.mexit);
            this.Controls.Add(this.mGroupProperties);
            this.Controls.Add(this.mItemCount);
            this.Controls.Add(this.mViewList);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(709, 462);
            this.Name = "frmViews";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Views";
            this.Load += new System.EventHandler(this.frmViews_Load);
            this.mGroupProperties.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#region Windows Controls


		//user controls
		protected System.Windows.Forms.ListBox mViewList;
		protected System.Windows.Forms.Label mItemCount;
		protected System.Windows.Forms.GroupBox mGroupProperties;
		protected System.Windows.Forms.Button mexit;
		protected System.Windows.Forms.Button butNew;
		protected System.Windows.Forms.PropertyGrid vdPropertyGrid1;
		protected System.Windows.Forms.Button butDelete;
		protected System.Windows.Forms.Button butPick;
		protected System.Windows.Forms.Button butSelect;
		protected System.Windows.Forms.ComboBox comLayers;
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.ToolTip formToolTip;
		#endregion
    }
}

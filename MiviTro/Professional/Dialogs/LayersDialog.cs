/*
 * Implements a modal layer manager over a vdDocument. A tree of sources (main drawing, external
 * references, layer groups and filters) chooses which layers fill an owner-drawn list, and a
 * search box narrows that list with a wildcard pattern turned into a regular expression. Show gets
 * the form instance, attaches the document, builds the columns and the tree, runs the form
 * modally, and then stores size, panel state, selected node and column widths in static fields for
 * the next run. Rows are marked through their ToolTipText ("ON"/"OFF") rather than the list's
 * native selection, and clicking a property cell edits that property on every marked layer. All
 * edits fall inside one undo group that is opened in LoadDialog and closed when the form closes,
 * and a Cancel result undoes the whole group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.Actions;
using MiviTro.Serialize;
using MiviTro.Professional.Resources;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Constants;
using MiviTro.Generics;
using MiviTro.Render;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>
	/// The Dialog for modifying vdLayers
	/// </summary>
	[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.Assert, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
#pragma warning disable CDE0003
	[System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Assert, Name = "FullTrust")]
#pragma warning restore CDE0003
    public class LayersDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared by every instance. The constructor replaces it with the form's font, and it is
		/// used both to measure columns and to paint every header and cell string.
		/// </summary>
		private static System.Drawing.Font mFont=new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);

		/// <summary>
		/// Backs InstantUpdate. UpdateScreen reads it to decide whether a property edit triggers a
		/// full redraw of the drawing.
		/// </summary>
		private static bool mInstantupdate = true;
		Generics.vdArray<System.Windows.Forms.ListViewItem> items = new Generics.vdArray<System.Windows.Forms.ListViewItem>();
		/// <summary>
		/// Set by InitializeExtra before LoadDialog runs. Nearly every fill, edit and undo step
		/// reads it.
		/// </summary>
		private vdDocument mDocument;
		/// <summary>
		/// Minimum header widths in ColumnIndex order. FillColums measures and appends them, and
		/// the header painter reads them to decide when a title must be truncated.
		/// </summary>
		Generics.vdArray<float> mColumnLengths = new Generics.vdArray<float>();

		/// <summary>
		/// Index of the last clicked row, or of the active layer's row after a fill. It anchors
		/// shift-click range marking in lstLayers_MouseUp.
		/// </summary>
		private int currentClickedIndex = 0;
		/// <summary>
		/// Count of marked rows, kept up to date by select all, clear, Ctrl+A and the mouse-up
		/// marking logic.
		/// </summary>
		private int mselectedlayers=0;
		/// <summary>
		/// Number of rows added by the current fill. It is reset to zero whenever a fill clears the
		/// list.
		/// </summary>
		private int mAllLayers = 0;

		/// <summary>
		/// Comparer installed as the list's sorter. Column clicks change its column and order, and
		/// the header painter reads them to show the sort marker.
		/// </summary>
		private ListViewColumnSorter lwsorter;

		/// <summary>
		/// The two marker strings are built in FillColums. mDefaultLen is the scaled width of the
		/// descending marker, which is added to a column's measured width to test whether the title
		/// plus marker still fits.
		/// </summary>
		private string mDefaultAscending = "";
		private string mDefaultDescenting = "";
		private float mDefaultLen = 0;
		/// <summary>
		/// Stays false until LoadDialog finishes its first layout. Until then, column width changes
		/// raised while columns are being built don't call ResizelstControl again.
		/// </summary>
		private bool mResizelst = false;

		private System.ComponentModel.IContainer components = null;
		protected System.Windows.Forms.Button NewLayer;
		protected System.Windows.Forms.ImageList imageList1;
		protected System.Windows.Forms.Button Delete;
		protected System.Windows.Forms.Button Current;
		protected System.Windows.Forms.TextBox LayerName;
		protected System.Windows.Forms.Button Cancel;
		protected System.Windows.Forms.Button Ok;
		protected vdInternalListView lstLayers;
		protected System.Windows.Forms.Button butSelectAll;
		protected System.Windows.Forms.Button butDeselectAll;
		protected System.Windows.Forms.Button butFilters;
		protected System.Windows.Forms.TreeView treeFilters;
		protected System.Windows.Forms.SplitContainer splitContainer1;
		protected System.Windows.Forms.TextBox textSearch;
		protected System.Windows.Forms.ToolTip formToolTip;
		protected System.Windows.Forms.ContextMenuStrip contextMenuStrip1;

		/// <summary>
		/// Starts at (-1,-1) and is overwritten by Show with the form's final size after each run.
		/// </summary>
		private static System.Drawing.Size mvdFormSize = new System.Drawing.Size(-1, -1);
		/// <summary>
		/// Gets or sets the size of the form stored on close. Static property.
		/// </summary>
		/// <value>The size of the form.</value>
		public static System.Drawing.Size vdFormSize{get{ return mvdFormSize;}set{mvdFormSize=value;}}
		/// <summary>
		/// Gets or sets any object used to store column's width. Static property.
		/// </summary>
		/// <value>The vd form other props.</value>
		public static object vdFormOtherProps=null;

		/// <summary>
		/// Gets whether drawing is updated at the time of changing properties.
		/// </summary>
		public static bool InstantUpdate
		{
			get { return mInstantupdate; }
			set { mInstantupdate = value; }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public LayersDialog()
		{
			// Must come first, because the button fields it creates are given their images right
			// after.
			InitializeComponent();

            //load icons
            NewLayer.Image = MiviTro.Professional.Resources.ResourcesEx.add;
            Delete.Image = MiviTro.Professional.Resources.ResourcesEx.erase;
            Cancel.Image = MiviTro.Professional.Resources.ResourcesEx.cancel;
            Ok.Image = MiviTro.Professional.Resources.ResourcesEx.accept;

            butSelectAll.Image = MiviTro.Professional.Resources.ResourcesEx.select_all1;
            butDeselectAll.Image = MiviTro.Professional.Resources.ResourcesEx.select_none;
            // Resize and SplitterMoved fire inside InitializeComponent and reach ResizelstControl,
            // which returns early while this flag is true. From here on, layout events resize the
            // columns.
            mIsInitializing = false;

            // Replaces the shared static font with this form's font, so the measurements in
            // FillColums match the font the list is drawn with.
            mFont = this.Font;

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container owns imageList1, the tooltip and the context menu, so
            // disposing it releases them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control and wires every event handler used below. The list is owner-drawn,
        /// so DrawColumnHeader and DrawSubItem paint all of it, and imageList1 holds the images
        /// that ImageNames indexes by position.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayersDialog));
            this.NewLayer = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.Delete = new System.Windows.Forms.Button();
            this.Current = new System.Windows.Forms.Button();
            this.LayerName = new System.Windows.Forms.TextBox();
            this.Cancel = new System.Windows.Forms.Button();
            this.Ok = new System.Windows.Forms.Button();
            this.butSelectAll = new System.Windows.Forms.Button();
            this.butDeselectAll = new System.Windows.Forms.Button();
            this.butFilters = new System.Windows.Forms.Button();
            this.treeFilters = new System.Windows.Forms.TreeView();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.textSearch = new System.Windows.Forms.TextBox();
            this.lstLayers = new vdInternalListView();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // NewLayer
            // 
            this.NewLayer.AutoSize = true;
            this.NewLayer.Location = new System.Drawing.Point(6, 8);
            this.NewLayer.Name = "NewLayer";
            this.NewLayer.Size = new System.Drawing.Size(85, 23);
            this.NewLayer.TabIndex = 20;
            this.NewLayer.Text = "New Layer";
            this.NewLayer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.NewLayer.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.formToolTip.SetToolTip(this.NewLayer, "Create new layer with given name");
            this.NewLayer.UseVisualStyleBackColor = true;
            this.NewLayer.Click += new System.EventHandler(this.NewLayer_Click);
            this.NewLayer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LayersDialog_KeyDown);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.White;
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 0, "DeleteHS.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 1, "LineColorHS.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 2, "OK.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 3, "304.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 4, "305.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 5, "306.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 6, "307.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 7, "DocumentHS-on.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 8, "DocumentHS-off.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 9, "ok.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 10, "On.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 11, "Off.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 12, "blue_snow.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 13, "lamp_active.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 14, "lamp_inactive.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 15, "Lock Lock-01.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 16, "Lock Unlock-01.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 17, "sun.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 18, "cancel.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 19, "layers_filter_01.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 20, "layers_filter_02.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 21, "layers_filter_03.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 22, "printer.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 23, "printer-not.ico");
            // 
            // Delete
            // 
            this.Delete.AutoSize = true;
            this.Delete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Delete.Location = new System.Drawing.Point(97, 8);
            this.Delete.Name = "Delete";
            this.Delete.Size = new System.Drawing.Size(90, 23);
            this.Delete.TabIndex = 30;
            this.Delete.Text = "Delete Layer";
            this.Delete.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.Delete, "Delete selected layers");
            this.Delete.Click += new System.EventHandler(this.Delete_Click);
            this.Delete.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LayersDialog_KeyDown);
            // 
            // Current
            // 
            this.Current.AutoSize = true;
            this.Current.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Current.ImageKey = "OK.bmp";
            this.Current.ImageList = this.imageList1;
            this.Current.Location = new System.Drawing.Point(193, 8);
            this.Current.Name = "Current";
            this.Current.Size = new System.Drawing.Size(85, 23);
            this.Current.TabIndex = 40;
            this.Current.Text = "Set Current";
            this.Current.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.Current, "Set current layer as active");
            this.Current.UseVisualStyleBackColor = true;
            this.Current.Click += new System.EventHandler(this.Current_Click);
            this.Current.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LayersDialog_KeyDown);
            // 
            // LayerName
            // 
            this.LayerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.LayerName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LayerName.Location = new System.Drawing.Point(284, 6);
            this.LayerName.Name = "LayerName";
            this.LayerName.Size = new System.Drawing.Size(266, 26);
            this.LayerName.TabIndex = 10;
            this.formToolTip.SetToolTip(this.LayerName, "Set name for new layer");
            this.LayerName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LayersDialog_KeyDown);
            this.LayerName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.LayerName_KeyPress);
            // 
            // Cancel
            // 
            this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Cancel.AutoSize = true;
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Cancel.Location = new System.Drawing.Point(573, 426);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(70, 25);
            this.Cancel.TabIndex = 100;
            this.Cancel.Text = "Cancel";
            this.Cancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.Cancel, "Cancel changes and exit dialog");
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // Ok
            // 
            this.Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Ok.AutoSize = true;
            this.Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Ok.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.Ok.Location = new System.Drawing.Point(497, 426);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(70, 25);
            this.Ok.TabIndex = 90;
            this.Ok.Text = "OK";
            this.formToolTip.SetToolTip(this.Ok, "Keep changes and exit dialog");
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // butSelectAll
            // 
            this.butSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.butSelectAll.AutoSize = true;
            this.butSelectAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butSelectAll.Location = new System.Drawing.Point(6, 426);
            this.butSelectAll.Name = "butSelectAll";
            this.butSelectAll.Size = new System.Drawing.Size(75, 23);
            this.butSelectAll.TabIndex = 70;
            this.butSelectAll.Text = "Select All";
            this.butSelectAll.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butSelectAll, "Select all layers");
            this.butSelectAll.UseVisualStyleBackColor = true;
            this.butSelectAll.Click += new System.EventHandler(this.butSelectAll_Click);
            // 
            // butDeselectAll
            // 
            this.butDeselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.butDeselectAll.AutoSize = true;
            this.butDeselectAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butDeselectAll.Location = new System.Drawing.Point(87, 426);
            this.butDeselectAll.Name = "butDeselectAll";
            this.butDeselectAll.Size = new System.Drawing.Size(70, 23);
            this.butDeselectAll.TabIndex = 80;
            this.butDeselectAll.Text = "Clear";
            this.butDeselectAll.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butDeselectAll, "Select no layer");
            this.butDeselectAll.UseVisualStyleBackColor = true;
            this.butDeselectAll.Click += new System.EventHandler(this.butDeselectAll_Click);
            // 
            // butFilters
            // 
            this.butFilters.Location = new System.Drawing.Point(1, 42);
            this.butFilters.Name = "butFilters";
            this.butFilters.Size = new System.Drawing.Size(15, 39);
            this.butFilters.TabIndex = 110;
            this.butFilters.Text = "<<";
            this.formToolTip.SetToolTip(this.butFilters, "Show/Hide layer filters");
            this.butFilters.UseVisualStyleBackColor = true;
            this.butFilters.Click += new System.EventHandler(this.butFilters_Click);
            // 
            // treeFilters
            // 
            this.treeFilters.AllowDrop = true;
            this.treeFilters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.treeFilters.FullRowSelect = true;
            this.treeFilters.HideSelection = false;
            this.treeFilters.Location = new System.Drawing.Point(3, 3);
            this.treeFilters.Name = "treeFilters";
            this.treeFilters.Size = new System.Drawing.Size(190, 446);
            this.treeFilters.TabIndex = 120;
            this.treeFilters.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeFilters_AfterSelect);
            this.treeFilters.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeFilters_DragDrop);
            this.treeFilters.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeFilters_DragEnter);
            this.treeFilters.DragOver += new System.Windows.Forms.DragEventHandler(this.treeFilters_DragOver);
            this.treeFilters.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.treeFilters_MouseDoubleClick);
            this.treeFilters.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeFilters_MouseDown);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(13, 5);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeFilters);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.textSearch);
            this.splitContainer1.Panel2.Controls.Add(this.lstLayers);
            this.splitContainer1.Panel2.Controls.Add(this.butSelectAll);
            this.splitContainer1.Panel2.Controls.Add(this.NewLayer);
            this.splitContainer1.Panel2.Controls.Add(this.butDeselectAll);
            this.splitContainer1.Panel2.Controls.Add(this.Delete);
            this.splitContainer1.Panel2.Controls.Add(this.Current);
            this.splitContainer1.Panel2.Controls.Add(this.Ok);
            this.splitContainer1.Panel2.Controls.Add(this.LayerName);
            this.splitContainer1.Panel2.Controls.Add(this.Cancel);
            this.splitContainer1.Size = new System.Drawing.Size(847, 456);
            this.splitContainer1.SplitterDistance = 196;
            this.splitContainer1.TabIndex = 11;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // textSearch
            // 
            this.textSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textSearch.Location = new System.Drawing.Point(556, 6);
            this.textSearch.Name = "textSearch";
            this.textSearch.Size = new System.Drawing.Size(87, 26);
            this.textSearch.TabIndex = 50;
            this.textSearch.TabStop = false;
            this.formToolTip.SetToolTip(this.textSearch, "Search layers by name");
            this.textSearch.TextChanged += new System.EventHandler(this.textSearch_TextChanged);
            this.textSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textSearch_KeyPress);
            this.textSearch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textSearch_MouseDown);
            // 
            // lstLayers
            // 
            this.lstLayers.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.lstLayers.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lstLayers.FullRowSelect = true;
            this.lstLayers.HideSelection = false;
            this.lstLayers.Location = new System.Drawing.Point(6, 38);
            this.lstLayers.Name = "lstLayers";
            this.lstLayers.OwnerDraw = true;
            this.lstLayers.Size = new System.Drawing.Size(637, 382);
            this.lstLayers.StateImageList = this.imageList1;
            this.lstLayers.TabIndex = 60;
            this.lstLayers.TileSize = new System.Drawing.Size(430, 16);
            this.lstLayers.UseCompatibleStateImageBehavior = false;
            this.lstLayers.View = System.Windows.Forms.View.Details;
            this.lstLayers.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.lstLayers_ColumnWidthChanged);
            this.lstLayers.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lstLayers_DrawColumnHeader);
            this.lstLayers.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lstLayers_DrawSubItem);
            this.lstLayers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LayersDialog_KeyDown);
            this.lstLayers.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstLayers_MouseDoubleClick);
            this.lstLayers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstLayers_MouseDown);
            this.lstLayers.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lstLayers_MouseMove);
            this.lstLayers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstLayers_MouseUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // LayersDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(868, 466);
            this.Controls.Add(this.butFilters);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(590, 313);
            this.Name = "LayersDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Layer Properties Manager";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.GetLayersDialog_FormClosed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LayersDialog_KeyDown);
            this.Resize += new System.EventHandler(this.GetLayersDialog_Resize);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Static state that outlives the form. After each run Show copies the instance's
        /// tree-hidden flag and the text of the selected node here, and InitializeExtra copies them
        /// back, so true means the filter panel starts collapsed.
        /// </summary>
        internal static bool mIsFiltersVisible=true;
        internal static string mSelectedFilter = "";
		/// <summary>
		/// Instance copies of the static filter state. ShowHideFilters and treeFilters_AfterSelect
		/// update them while the form is open.
		/// </summary>
		private bool mIsTreeHide = true;
		private string mSelectedTree = "";
        /// <summary>
        /// True only until the constructor finishes; ResizelstControl does nothing while it is set.
        /// </summary>
        private bool mIsInitializing = true;
		/// <summary>
		/// Must run before LoadDialog, which needs mDocument and the restored tree state.
		/// </summary>
		private void InitializeExtra(vdDocument Document)
		{
            mDocument = Document;
            mIsTreeHide = mIsFiltersVisible;
            mSelectedTree = mSelectedFilter; 
        }
        /// <summary>
        /// Cleared around programmatic changes to textSearch, so textSearch_TextChanged doesn't
        /// refill the list for those changes.
        /// </summary>
        private bool runsearch = true;

		/// <summary>
		/// Shows the Layers Dialog.
		/// </summary>
		/// <param name="Document">The drawing that will be edited</param>
		/// <returns>DialogResult.OK If the user has pressed the OK Button or the DialogResult.Cancel</returns>
		public static System.Windows.Forms.DialogResult Show(vdDocument Document)
		{
			// The dialog instance comes from FenberelDialogs, so saved state is passed through the
			// static fields rather than through the constructor.
			LayersDialog frm = FenberelDialogs.getDialogRes(typeof(LayersDialog), Document) as LayersDialog;
            // The document and the saved state must be attached before LoadDialog builds columns,
            // tree and rows from them.
            frm.InitializeExtra(Document);

            // Builds columns, tree, rows and the context menu, and opens the undo group. It must
            // run before the form is shown.
            frm.LoadDialog();
	
			// Runs the form modally. GetLayersDialog_FormClosed closes the undo group during this
			// call and, on Cancel, undoes every change before the result comes back here.
			System.Windows.Forms.DialogResult res= FenberelDialogs.ShowDialog(frm,Document,Document.ActiveActionControl );

            //refresh doc
            if (res == System.Windows.Forms.DialogResult.OK)
                Document.Redraw(false);

            //Save Form's size
            vdFormSize = new System.Drawing.Size(frm.Width, frm.Height);

            //store filters
            mIsFiltersVisible = frm.mIsTreeHide;
            // Holds the selected node's text. FillTreeView later looks the node up by key, which
            // works because every node is added with its key equal to its text.
            mSelectedFilter = frm.mSelectedTree;

            // Exactly nine widths in column order. FillColums restores them next time only when
            // the stored count equals the column count, so adding or removing a column needs both
            // places kept in step.
            vdArray<int> cols = new vdArray<int>();
            cols.AddItem(frm.lstLayers.Columns[0].Width);
            cols.AddItem(frm.lstLayers.Columns[1].Width);
            cols.AddItem(frm.lstLayers.Columns[2].Width);
            cols.AddItem(frm.lstLayers.Columns[3].Width);
            cols.AddItem(frm.lstLayers.Columns[4].Width);
            cols.AddItem(frm.lstLayers.Columns[5].Width);
            cols.AddItem(frm.lstLayers.Columns[6].Width);
            cols.AddItem(frm.lstLayers.Columns[7].Width);
            cols.AddItem(frm.lstLayers.Columns[8].Width);
            vdFormOtherProps = cols; 

            return res;
		}
		/// <summary>
		/// Order matters: columns must exist before the tree selection fills rows, then the panel
		/// is shown or hidden and the last column fitted. Only after that is mResizelst set, so
		/// later width changes resize the list.
		/// </summary>
		private void LoadDialog()
		{
			//set focus to layers list
			lstLayers.Select();

            //create column
            FillColums();

            //Fill Tree View
            FillTreeView();
            // Fills rows for the node chosen by FillTreeView with the pattern "*", which accepts
            // every name.
            SelectTreeView(treeFilters.SelectedNode);
            
            //hide or show tree
            ShowHideFilters(mIsTreeHide);

            // Fits the LineWeight column to whatever width is left now that the filter panel has
            // its final collapsed or expanded state.
            ResizelstControl();

            // Opens an undo group with recording forced on and stores the form's Text as an entry,
            // then restores the previous enable state. GetLayersDialog_FormClosed closes this
            // group.
            mDocument.UndoHistory.PushEnable(true);
			mDocument.UndoHistory.StoreUndoGroup(true);
			mDocument.UndoHistory.Store(this, "Text", this.Text);
			mDocument.UndoHistory.PopEnable();
            
            lstLayers.Select();
            mResizelst = true;


            // Puts the localized "Search" placeholder in the box without triggering a search.
            ResetFilter();

            //right mouse buttons
            CreateRightClickMenu();
            // The Group, Filter and Layers image keys given to nodes in FillTreeView are resolved
            // against the list built here.
            AddImagesToTreeView();

        }
        /// <summary>
        /// Builds a separate image list for the tree, keyed by the names that nodes use as ImageKey
        /// and copied from positions 19 to 21 of imageList1.
        /// </summary>
        private void AddImagesToTreeView()
        { 
            treeFilters.ImageList = new ImageList();

            treeFilters.ImageList.Images.Add("Group", imageList1.Images[21]); //layers_filter_03.png
            treeFilters.ImageList.Images.Add("Filter", imageList1.Images[20]); //layers_filter_02.png
            treeFilters.ImageList.Images.Add("Layers", imageList1.Images[19]); //layers_filter_01.png
        }
        /// <summary>
        /// Builds the tree's context menu. treeFilters_MouseDown enables items by position, so the
        /// order Create Group (0), Create Filter (1), separator (2), Remove (3) must be kept.
        /// </summary>
        private void CreateRightClickMenu()
        {
            ToolStripMenuItem menu1 = new ToolStripMenuItem();
            menu1.Name = "createGroupToolStripMenuItem";
            menu1.Size = new System.Drawing.Size(144, 22);
            menu1.Text = GlobalizedDictionary.Dictionary["Create Group"];

            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {menu1 });
            menu1.Click += new System.EventHandler(this.createGroupToolStripMenuItem_Click);

            ToolStripMenuItem menu2 = new ToolStripMenuItem();
            menu2.Name = "createFilterToolStripMenuItem";
            menu2.Size = new System.Drawing.Size(144, 22);
            menu2.Text = GlobalizedDictionary.Dictionary["Create Filter"];

            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { menu2 });
            menu2.Click += new System.EventHandler(this.createFilterToolStripMenuItem_Click);

            ToolStripSeparator separator = new ToolStripSeparator();
            separator.Name = "createSeparatorStripMenuItem";
            separator.Size = new System.Drawing.Size(144, 22);
            separator.Text = "-";

            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { separator });

            ToolStripMenuItem menu3 = new ToolStripMenuItem();
            menu3.Name = "createRemoveToolStripMenuItem";
            menu3.Size = new System.Drawing.Size(144, 22);
            menu3.Text = GlobalizedDictionary.Dictionary["Remove"];

            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { menu3 });
            menu3.Click += new EventHandler(createRemoveToolStripMenuItem_Click);
        }
        /// <summary>
        /// Measures each localized header text plus trailing underscores as padding and scales it
        /// for the screen. It then creates the nine columns at those widths, applies saved widths
        /// if they fit, and installs the column sorter.
        /// </summary>
        private void FillColums()
        {
            // Scale factor relative to 96 DPI. For example, ScreenScale 1 and ScreenDPI 144 give
            // 1.5, so a 40-pixel measurement becomes 60.
            float myscalingfactor = (float)(vdRenderGlobalProperties.ScreenScale * vdRenderGlobalProperties.ScreenDPI / 96);

            System.Drawing.Graphics g = lstLayers.CreateGraphics();
            if (g != null)
			{
                // Appended in ColumnIndex order, so mColumnLengths[i] belongs to column i. The
                // underscores only add width and are never shown.
                mColumnLengths.AddItem(g.MeasureString(GlobalizedDictionary.Dictionary["Status"] + "__", mFont).Width * myscalingfactor);
                mColumnLengths.AddItem(g.MeasureString(GlobalizedDictionary.Dictionary["Name"] + "_________", mFont).Width * myscalingfactor);
                mColumnLengths.AddItem(g.MeasureString(GlobalizedDictionary.Dictionary["On"] + "__", mFont).Width * myscalingfactor);
                mColumnLengths.AddItem(g.MeasureString(GlobalizedDictionary.Dictionary["Freeze"] + "__", mFont).Width * myscalingfactor);
                mColumnLengths.AddItem(g.MeasureString(GlobalizedDictionary.Dictionary["Lock"] + "__", mFont).Width * myscalingfactor);
                mColumnLengths.AddItem(g.MeasureString(GlobalizedDictionary.Dictionary["Plot"] + "__", mFont).Width * myscalingfactor);
                mColumnLengths.AddItem(g.MeasureString(GlobalizedDictionary.Dictionary["Color"] + "__", mFont).Width * myscalingfactor);
                mColumnLengths.AddItem(g.MeasureString(GlobalizedDictionary.Dictionary["Linetype"] + "___", mFont).Width * myscalingfactor);
                mColumnLengths.AddItem(g.MeasureString(GlobalizedDictionary.Dictionary["LineWeight"] + "__", mFont).Width * myscalingfactor);

                // Sort markers are a space plus one character given by its code. The header
                // painter appends them to the sorted column's title.
                mDefaultAscending = " " + Convert.ToChar(8593).ToString();
                mDefaultDescenting = " " + Convert.ToChar(8595).ToString();
                mDefaultLen = g.MeasureString(mDefaultDescenting, mFont).Width * myscalingfactor;

            }

			// Measured widths are rounded up; for example, 57.2 becomes a 58-pixel column.
			this.lstLayers.Columns.Clear();
			this.lstLayers.Columns.Add("Status", GlobalizedDictionary.Dictionary["Status"], (int)Math.Ceiling((double)mColumnLengths[(int)ColumnIndex.Status]), HorizontalAlignment.Left, -1);
			this.lstLayers.Columns.Add("Name", GlobalizedDictionary.Dictionary["Name"], (int)Math.Ceiling((double)mColumnLengths[(int)ColumnIndex.Name]), HorizontalAlignment.Left, -1);
            this.lstLayers.Columns.Add("On", GlobalizedDictionary.Dictionary["On"], (int)Math.Ceiling((double)mColumnLengths[(int)ColumnIndex.On]), HorizontalAlignment.Left, -1);
            this.lstLayers.Columns.Add("Freeze", GlobalizedDictionary.Dictionary["Freeze"], (int)Math.Ceiling((double)mColumnLengths[(int)ColumnIndex.Frozen]), HorizontalAlignment.Left, -1);
            this.lstLayers.Columns.Add("Lock", GlobalizedDictionary.Dictionary["Lock"], (int)Math.Ceiling((double)mColumnLengths[(int)ColumnIndex.Lock]), HorizontalAlignment.Left, -1);
			this.lstLayers.Columns.Add("Plot", GlobalizedDictionary.Dictionary["Plot"], (int)Math.Ceiling((double)mColumnLengths[(int)ColumnIndex.Plot]), HorizontalAlignment.Left, -1);
            this.lstLayers.Columns.Add("Color", GlobalizedDictionary.Dictionary["Color"], (int)Math.Ceiling((double)mColumnLengths[(int)ColumnIndex.Color]), HorizontalAlignment.Left, -1);
            this.lstLayers.Columns.Add("Linetype", GlobalizedDictionary.Dictionary["Linetype"], (int)Math.Ceiling((double)mColumnLengths[(int)ColumnIndex.Linetype]), HorizontalAlignment.Left, -1);
            this.lstLayers.Columns.Add("LineWeight", GlobalizedDictionary.Dictionary["LineWeight"], (int)Math.Ceiling((double)mColumnLengths[(int)ColumnIndex.LineWeight]), HorizontalAlignment.Left, -1);

			lstLayers.ListViewItemSorter= new ListViewItemComparer(1);   

            // Widths saved by the previous Show replace the measured ones only when the stored
            // object is a vdArray<int> with one entry per column. Any other type or count is
            // ignored.
            if (vdFormOtherProps != null)
            { 
                vdArray<int> cols=vdFormOtherProps as vdArray<int>;
                if (cols != null)
                {
                    if (cols.Count == lstLayers.Columns.Count)
                    {
                        int i=0;
                        foreach (int r in cols)
                        {
                            lstLayers.Columns[i].Width = r;
                            i++;
                        }
                    }
                }
         
            }
            // Replaces the comparer assigned above. This sorter starts on the Name column
            // ascending, and it is the one that column clicks change and the header painter reads.
            lwsorter = new ListViewColumnSorter(mDocument);
			lwsorter.ColumnToSort = (int)ColumnIndex.Name;
			lwsorter.Order = System.Windows.Forms.SortOrder.Ascending;
			lstLayers.ListViewItemSorter = lwsorter;
			// Removing the handler before adding it keeps a single subscription if FillColums runs
			// again from ResizelstControl.
			lstLayers.ColumnClick-=new ColumnClickEventHandler(lstLayers_ColumnClick);
			lstLayers.ColumnClick+=new ColumnClickEventHandler(lstLayers_ColumnClick);   
		}

		/// <summary>
		/// Adds a row for each main-document layer that is visible on forms, not deleted and
		/// matching the pattern. Sub-item texts are fixed placeholders that the mouse handlers
		/// switch on to tell which column was hit; only the name column's text is a real layer
		/// name.
		/// </summary>
		private void FillLayersMainList(bool clear, string filter)
		{
			// When clear is false, rows are appended; the "All" node uses this to add reference
			// layers after the main ones.
			if (clear)
			{
				lstLayers.Items.Clear();
				mAllLayers = 0;
			}
			lstLayers.BeginUpdate();
			foreach (vdLayer lay in mDocument.Layers)
			{
				if(lay.VisibleOnForms && !lay.Deleted && IsFilterAcceptable(lay.Name,filter)  )
				{
					// The active layer is found by name. Its row gets native selection, which
					// Current_Click uses, and also the "ON" mark.
					bool current = mDocument.ActiveLayer.Name == lay.Name;
                   
                    ListViewItem item1 = new ListViewItem(new string[] { "current", lay.Name, "on", "frozen", "lock","plot","color","linetype","lineweight" }, -1);
					item1.Name = lay.Name;
					item1.Tag = lay;
					this.lstLayers.Items.Add(item1);
					if (current)
					{
						item1.Selected = true;
						item1.ToolTipText = "ON";
						// This row becomes the anchor for shift-click range marking.
						currentClickedIndex = item1.Index;
					}
					else
						item1.ToolTipText = "OFF";
                       
                   

                    ++mAllLayers;
				}
			}
			lstLayers.EndUpdate();

		}
		/// <summary>
		/// Lists the layers of every external reference, with row names formed as "reference file
		/// name|layer name". Each reference's layer "0" is left out, and these rows are never
		/// marked or made current.
		/// </summary>
		private void FillLayersXrefList(bool clear,string filter)
		{
			if (clear)
			{
				lstLayers.Items.Clear();
				mAllLayers = 0;
			}
			lstLayers.BeginUpdate();
			if (mDocument.ExternalReferences.Count != 0)
			{
				string pname = "";
				foreach (vdDocument doc in mDocument.ExternalReferences)
				{
					string refname = MiviTro.Professional.Utilities.vdGlobals.GetFileNameWithoutExtension(doc.FileName);

					foreach (vdLayer lay1 in doc.Layers)
					{
						if (lay1.VisibleOnForms && !lay1.Deleted && lay1.Name != "0" && IsFilterAcceptable(lay1.Name, filter))
						{
							

							// Example: a reference whose file name without extension is site, with
							// a layer Walls, gives the row name site|Walls. Both the name column
							// and the Name sort use that form.
							pname = refname + @"|" + lay1.Name;
                
		

							ListViewItem item2 = new ListViewItem(new string[] { "current", pname, "on", "frozen", "lock","plot","color","linetype","lineweight" }, -1);
							item2.Name = pname;
							item2.Tag = lay1;
							item2.ToolTipText = "OFF";
							this.lstLayers.Items.Add(item2);
                   
                  

							++mAllLayers;
						}
					}
				}
			}
			lstLayers.EndUpdate();
		}
		/// <summary>
		/// Same as the overload above, but for one reference document only; it is used when a
		/// single reference node is chosen in the tree.
		/// </summary>
		private void FillLayersXrefList(vdDocument doc,bool clear, string filter)
		{
			if (clear)
			{
				lstLayers.Items.Clear();
				mAllLayers = 0;
			}
           
			lstLayers.BeginUpdate();
			string pname = "";
			string refname = MiviTro.Professional.Utilities.vdGlobals.GetFileNameWithoutExtension(doc.FileName);
			foreach (vdLayer lay in doc.Layers)
			{
				if (lay.VisibleOnForms && !lay.Deleted && lay.Name!="0"  && IsFilterAcceptable(lay.Name,filter))
				{
					
					pname = refname + @"|" + lay.Name;


					ListViewItem item1 = new ListViewItem(new string[] { "current", pname, "on", "frozen", "lock","plot","color","linetype","lineweight" }, -1);
					item1.Name = pname;
					item1.Tag = lay;
					item1.ToolTipText = "OFF";
					this.lstLayers.Items.Add(item1);
                   
                   

					++mAllLayers;
				}
			}
            
			lstLayers.EndUpdate();
		}

        /// <summary>
        /// Looks up the filter by the node's key. If no filter has that key, it returns before
        /// clearing, so the list keeps its previous rows.
        /// </summary>
        private void FillFilteredLayers(TreeNode node,string Filter)
        {
            vdLayersFilter lf = mDocument.Layers.LayersFilters.FindName(node.Name);
            if (lf == null)
                return;
            lstLayers.Items.Clear();
            mAllLayers= 0;

            // The filter produces its own layer set, and the visibility, deleted and pattern tests
            // are still applied on top of it.
            vdLayers lays=lf.GetFilteredLayers();
            foreach (vdLayer lay in lays)
            {
                if (lay.VisibleOnForms && !lay.Deleted && IsFilterAcceptable(lay.Name, Filter))
                {
                    bool current = mDocument.ActiveLayer.Name == lay.Name;

                    ListViewItem item1 = new ListViewItem(new string[] { "current", lay.Name, "on", "frozen", "lock", "plot", "color", "linetype", "lineweight" }, -1);
                    item1.Name = lay.Name;
                    item1.Tag = lay;
                    this.lstLayers.Items.Add(item1);

                    if (current)
                    {
                        item1.Selected = true;
                        item1.ToolTipText = "ON";
                        currentClickedIndex = item1.Index;
                    }
                    else
                        item1.ToolTipText = "OFF";

                    ++mAllLayers;
                }
            }


        }
        /// <summary>
        /// Works like FillFilteredLayers, but walks the layers held by the group with the node's
        /// key.
        /// </summary>
        private void FillGroupsLayers(TreeNode node, string Filter)
        {
            vdLayersGroup lg = mDocument.Layers.LayersGroups.FindName(node.Name);
            if (lg == null)
                return;
            lstLayers.Items.Clear();
            mAllLayers = 0;

            foreach (vdLayer lay in lg)
            {
                if (lay.VisibleOnForms && !lay.Deleted && IsFilterAcceptable(lay.Name, Filter))
                {
                    bool current = mDocument.ActiveLayer.Name == lay.Name;

                    ListViewItem item1 = new ListViewItem(new string[] { "current", lay.Name, "on", "frozen", "lock", "plot", "color", "linetype", "lineweight" }, -1);
                    item1.Name = lay.Name;
                    item1.Tag = lay;
                    this.lstLayers.Items.Add(item1);

                    if (current)
                    {
                        item1.Selected = true;
                        item1.ToolTipText = "ON";
                        currentClickedIndex = item1.Index;
                    }
                    else
                        item1.ToolTipText = "OFF";

                    ++mAllLayers;
                }
            }
        }
        #region Filter New

        /// <summary>
        /// Works in two passes. Filters without an owner go straight under All; owned filters are
        /// then attached below the node whose key equals the owner's name, searched through the
        /// whole tree.
        /// </summary>
        private void FillFiltersLayers(TreeNode All)
        {
            foreach (vdLayersFilter lg in mDocument.Layers.LayersFilters)
            {
                if (!lg.Deleted && lg.GroupOwner == null)
                {
                    TreeNode nodeFilter = All.Nodes.Add(lg.FilterName, lg.FilterName);
                    nodeFilter.Tag = "IsFilter";
                    nodeFilter.ImageKey = "Filter";
                    nodeFilter.SelectedImageKey = "Filter";
                }

            }
            //filters owned by groups or other filters
            foreach (vdLayersFilter lg in mDocument.Layers.LayersFilters)
            {
                // Runs after FillGroupLayers, so owning groups already have nodes. An owning
                // filter is found only if it was added in the first pass or earlier in this loop.
                if (!lg.Deleted && lg.GroupOwner != null)
                {
                    TreeNode node = null;
                    TreeNode[] nodes = null;
                    if (lg.GroupOwner is vdLayersFilter)
                    { 
                        vdLayersFilter gdoccls = lg.GroupOwner as vdLayersFilter;
                        nodes = treeFilters.Nodes.Find(gdoccls.FilterName, true);
                     
                    }
                    else if (lg.GroupOwner is vdLayersGroup)
                    {
                        vdLayersGroup gdoccls = lg.GroupOwner as vdLayersGroup;
                        nodes = treeFilters.Nodes.Find(gdoccls.Name, true);

                    }


                    // If no node matches, or several nodes share the name, the filter is left out
                    // of the tree.
                    if (nodes.Length == 1)
                        node = nodes[0];

                    if (node != null)
                    {
                        TreeNode nodeFilter = node.Nodes.Add(lg.FilterName, lg.FilterName);
                        nodeFilter.Tag = "IsFilter";
                        nodeFilter.ImageKey = "Filter";
                        nodeFilter.SelectedImageKey = "Filter";                       
                    }
                }

            }


        }
        /// <summary>
        /// Adds groups visible on forms, top-level ones first. Owned groups are then placed under
        /// the node whose key equals the owner's name, following the same one-match rule as
        /// filters.
        /// </summary>
        private void FillGroupLayers(TreeNode All)
        {
            foreach (vdLayersGroup lg in mDocument.Layers.LayersGroups)
            {
                if (!lg.Deleted && lg.VisibleOnForms && lg.GroupOwner==null)
                {
                    TreeNode node1 = All.Nodes.Add(lg.Name, lg.Name);
                    node1.Tag = "IsGroup";
                    node1.ImageKey = "Group";
                    node1.SelectedImageKey = "Group";
                }

            }
            //groups owned by other groups
            foreach (vdLayersGroup lg in mDocument.Layers.LayersGroups)
            {
                if (!lg.Deleted && lg.VisibleOnForms && lg.GroupOwner != null)
                {
                    TreeNode node = null;                  
                    TreeNode[] nodes = treeFilters.Nodes.Find(lg.GroupOwner.Name, true);
                    if (nodes.Length == 1)
                        node = nodes[0];

                    if (node != null)
                    {
                        TreeNode node2 = node.Nodes.Add(lg.Name, lg.Name);
                        node2.Tag = "IsGroup";
                        node2.ImageKey = "Group";
                        node2.SelectedImageKey = "Group";
                    }
                }

            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the whole tree. All holds Main Drawing, an xRef node with one child per
        /// reference when there are any, then groups and filters. Node keys equal node texts, and
        /// the Tag strings IsGroup and IsFilter mark node kinds for SelectTreeView and the mouse
        /// handlers.
        /// </summary>
        private void FillTreeView()
        {
            this.treeFilters.Nodes.Clear();

            TreeNode All = this.treeFilters.Nodes.Add(GlobalizedDictionary.Dictionary["All"], GlobalizedDictionary.Dictionary["All"]);
            TreeNode node0 = All.Nodes.Add(GlobalizedDictionary.Dictionary["Main Drawing"], GlobalizedDictionary.Dictionary["Main Drawing"]);
            if (mDocument.ExternalReferences.Count != 0)
            {
                TreeNode RefLayers = All.Nodes.Add(GlobalizedDictionary.Dictionary["xRef"], GlobalizedDictionary.Dictionary["xRef"]);
                foreach (vdDocument doc in mDocument.ExternalReferences)
                {
                    string refname = MiviTro.Professional.Utilities.vdGlobals.GetFileNameWithoutExtension(doc.FileName);
                    TreeNode node = RefLayers.Nodes.Add(refname, refname);
                    
                    node.ImageKey = "Layers";
                    node.SelectedImageKey = "Layers";
                }
                RefLayers.ImageKey = "Layers";
                RefLayers.SelectedImageKey = "Layers";
            }

            All.ImageKey = "Layers";
            All.SelectedImageKey = "Layers";

            node0.ImageKey = "Layers";
            node0.SelectedImageKey = "Layers";

            // Groups are added before filters so that filters owned by groups can find their
            // parent nodes.
            FillGroupLayers(All);//add groups
            FillFiltersLayers(All);//add filters
                     
            treeFilters.ExpandAll();
            
            //select last selected
            if (mSelectedTree == "")
            {
                // With nothing remembered, Main Drawing is selected. Setting SelectedNode raises
                // AfterSelect, which refills the list.
                treeFilters.SelectedNode = node0;
                return;
            }

            // Deep search by key. If the remembered node no longer exists, for example a group
            // that was removed, Main Drawing is selected instead.
            TreeNode[] selects =treeFilters.Nodes.Find(mSelectedTree,true);
            if (selects.Length == 0)
            {
                treeFilters.SelectedNode = node0;
                return;
            }
            // When several nodes share the key, the first one found is used.
            treeFilters.SelectedNode = selects[0];     

        }

        /// <summary>
        /// Toggles the panel: a visible tree is collapsed, and a collapsed one is shown again.
        /// </summary>
        private void butFilters_Click(object sender, System.EventArgs e)
        {
         if (treeFilters.Visible)
                this.ShowHideFilters(true);
            else
                this.ShowHideFilters(false);

        }

        /// <summary>
        /// OK and Cancel also carry DialogResult values, so closing here leaves the result that
        /// FormClosed and Show read.
        /// </summary>
        private void Ok_Click(object sender, System.EventArgs e)
        {

            this.Close();
        }

        private void Cancel_Click(object sender, System.EventArgs e)
        {
			this.Close();
		}

		/// <summary>
		/// After adding, the last column is refitted because the row count may have changed.
		/// </summary>
		private void NewLayer_Click(object sender, System.EventArgs e)
		{			
			Newlayer();
            ResizelstControl();
		}

        /// <summary>
        /// Tries Layer1, Layer2 and so on, and returns the first name that FindName doesn't return;
        /// for example, with Layer1 and Layer2 present it gives Layer3. Names of layers that
        /// FindName still finds, deleted ones included, are skipped.
        /// </summary>
        private string FindLayerName()
        {
            int i = 1;
            string layerName = "";
            bool uniqueName = false;
            while (!uniqueName)
            {
                layerName = "Layer" + i.ToString();
                vdLayer lay = mDocument.Layers.FindName(layerName);
                if (lay == null)
                    uniqueName = true;
                else
                    i++;
            }
            return layerName;
        }

        /// <summary>
        /// Uses the typed name, or the next free LayerN name when the box is empty.
        /// </summary>
        private void Newlayer()
        {
            string aname = "";

            if (LayerName.Text == "")
                aname = FindLayerName();
            else
                aname = LayerName.Text;

            try
            {
                // A deleted layer with this name is restored instead of adding a second one; a
                // live layer with the name is refused with a message.
                vdLayer objlay = mDocument.Layers.FindName(aname);
                if (objlay != null)
                {
                    if (objlay.Deleted == true)
                    {
                        objlay.Deleted = false;
                        objlay.Name = aname;
                        string search = FixSearchstr(textSearch.Text);
                        // Refills the list for the current node and search text so the restored
                        // row appears if it matches.
                        SelectTreeView( this.treeFilters.SelectedNode,search);
                        RedrawList();
                    }
                    else 
                        System.Windows.Forms.MessageBox.Show(GlobalizedDictionary.Dictionary["Layer Name Already Exists"]);

                    return;
                }

                // Add can throw InvalidTableNameException or CannotRenameException; both are
                // caught below and shown as messages.
                vdLayer newlay = mDocument.Layers.Add(aname);

               

                string search1 = FixSearchstr(textSearch.Text);
                SelectTreeView(this.treeFilters.SelectedNode, search1);
                RedrawList();

                // After the refill, checks whether the new layer has a row. If the active node or
                // search pattern excludes it, the user is told why it isn't listed.
                bool visible = false;
                foreach (ListViewItem itm in this.lstLayers.Items)
                { 
                    vdLayer layitm=itm.Tag as vdLayer ;
                    if (layitm == newlay)
                    {
                        visible = true;
                        break;
                    }                   
                }
                if (!visible)
                    MessageBox.Show("The new layer is not shown because it does not meet the current filter's requirements");

            }
			catch (InvalidTableNameException iex)
			{
                System.Windows.Forms.MessageBox.Show(iex.Message);

            }
			catch (CannotRenameException cex)
			{
                System.Windows.Forms.MessageBox.Show(cex.Message);

            }
        }

        /// <summary>
        /// Acts on marked rows, not the list's native selection. Setting Deleted flips the flag, so
        /// a marked deleted layer is restored, and rows stay in the list showing the deleted icon.
        /// </summary>
        private void Delete_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in this.lstLayers.Items)
            {
                if (item.ToolTipText == "ON")
                {
                    vdLayer lay = item.Tag as vdLayer;
                    if (lay != null)
                    {
                        // Layers of an external reference belong to another document and are
                        // refused.
                        if (mDocument != lay.Document)
                            System.Windows.Forms.MessageBox.Show(GlobalizedDictionary.Dictionary["Cannot Modify Layer of an xRef"]);
                        else
                        {
                            try
                            {
                                // If the setter throws, for example for a layer in use or the
                                // default layer, a message is shown and the loop continues with
                                // the next row.
                                lay.Deleted = !lay.Deleted;
                            }
                            catch
                            {
                                System.Windows.Forms.MessageBox.Show(GlobalizedDictionary.Dictionary["This layer cannot be deleted because either it is used in the drawing or it is the default layer"]);
                            }
                        }
                    }
                }
            }


                RedrawList();
		}

		/// <summary>
		/// Uses the list's native selection, which the fills place on the active layer's row, not
		/// the "ON" marks. The first selected row becomes the active layer.
		/// </summary>
		private void Current_Click(object sender, System.EventArgs e)
		{
            if (lstLayers.SelectedItems.Count == 0)
                return;

            ListViewItem item = lstLayers.SelectedItems[0];
            if (item != null)
            {
                vdLayer newlay = item.Tag as vdLayer;
                if (newlay != null)
                {
                    if (mDocument != newlay.Document)
                    {
                        System.Windows.Forms.MessageBox.Show(GlobalizedDictionary.Dictionary["Cannot set as current a layer of an xRef"]);
                        return;
                    }

                    try
                    {
                        // An InvalidPropertyValueException thrown by the document is caught below
                        // and shown as a message.
                        mDocument.ActiveLayer = newlay;
                        RedrawList();

                    }
                    catch (InvalidPropertyValueException ex)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                    }
                }
            }

		}
		/// <summary>
		/// Marks every row and counts them, then repaints.
		/// </summary>
		private void butSelectAll_Click(object sender, System.EventArgs e)
		{
            mselectedlayers = 0;
			foreach (ListViewItem item in lstLayers.Items)
			{
				item.ToolTipText = "ON";
                mselectedlayers++;
            }
            RedrawList();
        }
        /// <summary>
        /// Unmarks every row and resets the count.
        /// </summary>
        private void butDeselectAll_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in this.lstLayers.Items)
            {
                item.ToolTipText = "OFF";
            }
            mselectedlayers = 0;
            RedrawList();

        }
        /// <summary>
        /// Column positions as created by FillColums. Linetype and LineWeight take 7 and 8
        /// implicitly, and the sorter, header painter, resize logic and saved widths all depend on
        /// this order.
        /// </summary>
        private enum ColumnIndex
		{
			Status=0,
			Name=1,
			On=2,
			Frozen=3,
			Lock = 4,
			Plot=5,

			Color=6,
			Linetype,
			LineWeight
		}
        /// <summary>
        /// Positions in imageList1 as keyed in InitializeComponent; for example, 9 is the key
        /// ok.png and 22 and 23 are the printer icons.
        /// </summary>
        private enum ImageNames
        {
            DocumentHSon = 7,
            DocumentHSoff = 8,
            Ok = 9,
            SnowBlue = 12,
            On = 13,
            OffLight = 14,
            Lock = 15,
            Unlock = 16,
            Yellow = 17,
            PrinterOn = 22,
            PrinterOff = 23
        }
		/// <summary>
		/// Compares the text of one sub-item column with String.Compare. FillColums installs it
		/// briefly before the column sorter replaces it.
		/// </summary>
		class ListViewItemComparer : System.Collections.IComparer
		{
			private int col;

			public ListViewItemComparer()
			{
				col = 0;
			}
			public ListViewItemComparer(int column)
			{
				col = column;
			}
			public int Compare(object x, object y)
			{
				return String.Compare(((ListViewItem)x).SubItems[col].Text, ((ListViewItem)y).SubItems[col].Text);
			}
		}
		#region ListViewColumnSorter
		/// <summary>
		/// Orders rows by the layer stored in each item's Tag, using the chosen column. Every
		/// branch returns 0 when Order is None.
		/// </summary>
		class ListViewColumnSorter : System.Collections.IComparer
		{
			////Specifies the column to be sorted
			private int mColumnToSort;
			private System.Windows.Forms.SortOrder mOrder;
			/// <summary>
			/// Case-insensitive comparison, used for row names and line type names.
			/// </summary>
			private System.Collections.CaseInsensitiveComparer objectcomparer = new System.Collections.CaseInsensitiveComparer();
			/// <summary>
			/// Needed only by the Status column, to find the active layer.
			/// </summary>
			private vdDocument mDoc;
			/// <summary>
			/// Class constructor.
			/// </summary>
			public ListViewColumnSorter(vdDocument doc)
			{
				//Initialize the column to the name column
				this.ColumnToSort = (int)ColumnIndex.Name;

				//Initialize the sort order to 'none'
				this.Order = System.Windows.Forms.SortOrder.None;
				mDoc = doc;

			}

			/// <summary>
			/// Gets or sets the number of the column to which to apply the sorting operation (Defaults to the name column).
			/// </summary>
			public int ColumnToSort
			{
				get
				{
					return mColumnToSort;
				}
				set
				{
					mColumnToSort = value;
				}
			}

			/// <summary>
			/// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
			/// </summary>
			public System.Windows.Forms.SortOrder Order
			{
				get
				{
					return mOrder;
				}
				set
				{
					mOrder = value;
				}
			}
			/// <summary>
			/// Scratch fields that each Compare call overwrites.
			/// </summary>
			vdLayer lstItemx;
			vdLayer lstItemy;

			/// <summary>
			/// This method is inherited from the IComparer interface.  It compares the two objects passed using a case insensitive comparison.
			/// </summary>
			/// <param name="x">First object to be compared</param>
			/// <param name="y">Second object to be compared</param>
			/// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
			public int Compare(object x, object y)
			{
				int compareResult = 0;
				lstItemx = (x as ListViewItem).Tag as vdLayer;
				lstItemy = (y as ListViewItem).Tag as vdLayer;
                // Rows without a layer compare as equal.
                if (lstItemx == null || lstItemy == null)
                    return 0;

				// Status: x counts as smaller only when it is the active layer and as larger
				// otherwise, so ascending order puts the active layer first. Layer y is not
				// inspected.
				if ((int)mColumnToSort == (int)ColumnIndex.Status)// Status
				{
					if (mDoc == null)
						return 0;

					if (lstItemx.Name == mDoc.ActiveLayer.Name)
						compareResult = -1;
					else
						compareResult = 1;

					if (this.mOrder == System.Windows.Forms.SortOrder.Ascending)
						return compareResult;
					else
						if (this.mOrder == System.Windows.Forms.SortOrder.Descending)
							return -compareResult;
						else
							return 0;
				}
				if ((int)mColumnToSort == (int)ColumnIndex.Name) // Name
				{


					// Compares item names, so reference rows sort by their "file|layer" form among
					// the main layers.
					compareResult = objectcomparer.Compare((x as ListViewItem).Name,(y as ListViewItem).Name);

					if (this.mOrder == System.Windows.Forms.SortOrder.Ascending)
						return compareResult;
					else
						if (this.mOrder == System.Windows.Forms.SortOrder.Descending)
							return -compareResult;
						else
							return 0;

				}
				else if((int)mColumnToSort == (int)ColumnIndex.On)
				{
					// Boolean columns rank true above false, so ascending order lists layers that
					// are off before those that are on. Equal values return 0 at once.
					if(lstItemx.On && !lstItemy.On)
						compareResult=1;
					else if(!lstItemx.On && lstItemy.On)
						compareResult=-1;
					else
						return 0;

					if (this.mOrder == System.Windows.Forms.SortOrder.Ascending)
						return compareResult;
					else
						if (this.mOrder == System.Windows.Forms.SortOrder.Descending)
							return -compareResult;
						else
							return 0;
						}
				else if((int)mColumnToSort == (int)ColumnIndex.Frozen)
				{
					// Same rule: in ascending order, frozen layers follow thawed ones.
					if(lstItemx.Frozen && !lstItemy.Frozen)
						compareResult=1;
					else if(!lstItemx.Frozen && lstItemy.Frozen)
						compareResult=-1;
					else
						return 0;

					if (this.mOrder == System.Windows.Forms.SortOrder.Ascending)
						return compareResult;
					else
						if (this.mOrder == System.Windows.Forms.SortOrder.Descending)
							return -compareResult;
						else
							return 0;
				}
				else if((int)mColumnToSort == (int)ColumnIndex.Lock)
				{
					// Same rule: in ascending order, locked layers follow unlocked ones.
					if(lstItemx.Lock && !lstItemy.Lock)
						compareResult=1;
					else if(!lstItemx.Lock && lstItemy.Lock)
						compareResult=-1;
					else
						return 0;

					if (this.mOrder == System.Windows.Forms.SortOrder.Ascending)
						return compareResult;
					else
						if (this.mOrder == System.Windows.Forms.SortOrder.Descending)
							return -compareResult;
						else
							return 0;
				}
				else if((int)mColumnToSort == (int)ColumnIndex.Plot)
				{
					// Same rule: in ascending order, plotting layers follow non-plotting ones.
					if(lstItemx.Plot && !lstItemy.Plot)
						compareResult=1;
					else if(!lstItemx.Plot && lstItemy.Plot)
						compareResult=-1;
					else
						return 0;

					if (this.mOrder == System.Windows.Forms.SortOrder.Ascending)
						return compareResult;
					else
						if (this.mOrder == System.Windows.Forms.SortOrder.Descending)
							return -compareResult;
						else
							return 0;
				}
				else if((int)mColumnToSort == (int)ColumnIndex.Color)
				{
					// Two foreground colors, or equal RGB values, compare as equal. Otherwise a
					// foreground color sorts after the other color, an indexed color sorts after
					// an RGB color, two indexed colors go by descending index, and two RGB colors
					// are compared by red alone, with lower red sorting later.
					vdColor vdc1=lstItemx.PenColor;
					vdColor vdc2=lstItemy.PenColor;

					if(vdc1.IsForGround&&vdc2.IsForGround)
						return 0; 
					else if(vdc1.Red==vdc2.Red&&vdc1.Blue==vdc2.Blue&&vdc1.Green==vdc2.Green)
					{
						return 0; 
					}
					else if(vdc1.IsForGround)
						compareResult=1;
					else if(vdc2.IsForGround)
						compareResult=-1;
					else if(vdc1.ColorFlag == vdColor.ColorType.ByColorIndex && vdc2.ColorFlag == vdColor.ColorType.ByColorIndex)
					{
						// Example in ascending order: indexes 1 and 5 give 1 for the pair (1,5),
						// so index 5 is listed before index 1.
						if(vdc1.ColorIndex < vdc2.ColorIndex)
							compareResult=1;
						else if(vdc1.ColorIndex > vdc2.ColorIndex)
							compareResult= -1;
						else
							return 0;
					}
						// one is ByIndex the other is ByColor
					else if(vdc1.ColorFlag==vdColor.ColorType.ByColorIndex && vdc2.ColorFlag == vdColor.ColorType.ByColor)
						compareResult=1;

					else if(vdc1.ColorFlag==vdColor.ColorType.ByColor && vdc2.ColorFlag== vdColor.ColorType.ByColorIndex)
						compareResult=-1;

					else if(vdc1.Red<vdc2.Red)
						compareResult=1;
					else if(vdc1.Red>vdc2.Red)
						compareResult=-1;
					else
						return 0;


					if (this.mOrder == System.Windows.Forms.SortOrder.Ascending)
						return compareResult;
					else
						if (this.mOrder == System.Windows.Forms.SortOrder.Descending)
							return -compareResult;
						else
							return 0;
				}
				else if((int)mColumnToSort == (int)ColumnIndex.Linetype)
				{
					// If either row has no line type, the two rows compare as equal.
					if(lstItemx.LineType == null || lstItemy.LineType == null)
						return 0;

					compareResult = objectcomparer.Compare(lstItemx.LineType.Name, lstItemy.LineType.Name);
					if (this.mOrder == System.Windows.Forms.SortOrder.Ascending)
						return compareResult;
					else
						if (this.mOrder == System.Windows.Forms.SortOrder.Descending)
							return -compareResult;
						else
							return 0;

				}
				else if((int)mColumnToSort == (int)ColumnIndex.LineWeight)
				{

                    // Compares the integer value of the weights, so ascending order puts smaller
                    // values first. The negative special values labelled Default and By Block come
                    // before real weights.
                    if ((int)lstItemx.LineWeight < (int)lstItemy.LineWeight)
                        compareResult = -1;
                    else if ((int)lstItemx.LineWeight>(int)lstItemy.LineWeight)
                        compareResult = 1;
                    else
                        return 0;


                    if (this.mOrder == System.Windows.Forms.SortOrder.Ascending)
						return compareResult;
					else
						if (this.mOrder == System.Windows.Forms.SortOrder.Descending)
							return -compareResult;
						else
							return 0;

				}
				return 0;
			}
		}


		#endregion
		/// <summary>
		/// Clicking the column already sorted flips its order; clicking another column sorts by it
		/// ascending.
		/// </summary>
		private void lstLayers_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{

			if (e.Column== lwsorter.ColumnToSort)
			{
				if (lwsorter.Order == SortOrder.Ascending)
				{
					lwsorter.Order = SortOrder.Descending;
				}
				else
				{
					lwsorter.Order = SortOrder.Ascending;
				}			
			}
			else
			{
				lwsorter.ColumnToSort = e.Column;
				lwsorter.Order = SortOrder.Ascending;
			}
		
			// Refresh repaints the headers so the marker moves to the right column; Sort then
			// reorders the rows with the updated comparer.
			this.lstLayers.Refresh();
     		this.lstLayers.Sort();
                
			
		

		}

		/// <summary>
		/// Paints each header itself. When the measured title plus a marker doesn't fit, the title
		/// is cut and given a suffix; otherwise the full title is drawn, with the sort marker on
		/// the sorted column.
		/// </summary>
		private void lstLayers_DrawColumnHeader(object sender, System.Windows.Forms.DrawListViewColumnHeaderEventArgs e)
		{
			 e.DrawBackground();

			
				if(mColumnLengths.Count!=0)
				{
                    // Example: a measured title of 60 plus a marker width of 8 gives 68, so a
                    // 65-pixel column takes the truncation branch.
                    float total = mColumnLengths[e.ColumnIndex] + mDefaultLen;
					if(total>e.Bounds.Width)
					{
						string title="";
						float len=0;
						int n=0;
						bool finished=false;
						string sortsymbol="...";
						bool dotrough=false;
						// On the sorted column, the cut title ends in "." plus the sort marker
						// instead of "...".
						if(e.ColumnIndex==lwsorter.ColumnToSort&& lwsorter.Order!=SortOrder.None)
						{
							if(lwsorter.Order == SortOrder.Ascending)
								sortsymbol="."+ mDefaultAscending;
							else if(lwsorter.Order == SortOrder.Descending)
								sortsymbol="."+ mDefaultDescenting;

							dotrough=true;
						}


                        // Grows the visible prefix one character at a time until the prefix plus
                        // suffix reaches the column width or the whole title is used. The
                        // character that overshoots is kept; for example, "Linetype" in a narrow
                        // column goes "L...", "Li...", and so on.
                        while (len < e.Bounds.Width && !finished)
                        {
                            n++;
                            title = e.Header.Text.Substring(0, n) + sortsymbol;
                            len = e.Graphics.MeasureString(title, mFont).Width;
                            if (n == e.Header.Text.Length)
                                finished = true;
                        }
                        // If the whole title was used before reaching the width on a column that
                        // isn't sorted, it is drawn without "...".
                        if (finished && !dotrough)
                            title = e.Header.Text.Substring(0, n);
                        else
                            title = e.Header.Text.Substring(0, n) + sortsymbol;

                        e.Graphics.DrawString(title,
			  mFont,Brushes.Black, e.Bounds.Left, e.Bounds.Top);
						
						
					}
					else
					{
						// The title fits, so the sorted column just gets its marker appended.
						if(e.ColumnIndex==lwsorter.ColumnToSort)
						{
							if(lwsorter.Order == SortOrder.Ascending)
							{
								e.Graphics.DrawString(e.Header.Text + mDefaultAscending,
									mFont,Brushes.Black, e.Bounds.Left, e.Bounds.Top);

							}
							else if(lwsorter.Order == SortOrder.Descending)
							{
								e.Graphics.DrawString(e.Header.Text + mDefaultDescenting,
									mFont,Brushes.Black, e.Bounds.Left, e.Bounds.Top);

							}
							else
							{
								e.Graphics.DrawString(e.Header.Text,
									mFont,Brushes.Black, e.Bounds.Left, e.Bounds.Top);

							}
						}
						else
							e.Graphics.DrawString(e.Header.Text,
								mFont,Brushes.Black, e.Bounds.Left, e.Bounds.Top);
					}
				}
				else
					e.Graphics.DrawString(e.Header.Text,mFont,Brushes.Black, e.Bounds.Left, e.Bounds.Top);
               
	
		}


		private void lstLayers_DrawItem(object sender, System.Windows.Forms.DrawListViewItemEventArgs e)
		{

		}

		/// <summary>
		/// Paints every cell from the layer in the item's Tag, by column index. Marked rows get a
		/// dark cyan background with white text and a white pen; other rows get a white background.
		/// </summary>
		private void lstLayers_DrawSubItem(object sender, System.Windows.Forms.DrawListViewSubItemEventArgs e)
		{

			vdLayer lay=e.Item.Tag as vdLayer;
			
			System.Drawing.Rectangle rect=new System.Drawing.Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
			System.Drawing.Brush brush=System.Drawing.Brushes.Black;
			System.Drawing.Pen pen=new System.Drawing.Pen(brush);
			System.Drawing.Color penColor=System.Drawing.Color.Black;
			if (e.Item.ToolTipText.Equals("ON"))
			{
				e.Graphics.FillRectangle(System.Drawing.Brushes.DarkCyan, new System.Drawing.Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y, e.Bounds.Width, e.Bounds.Height));
				brush = System.Drawing.Brushes.White;
				penColor=System.Drawing.Color.White;
			}
			else
				e.Graphics.FillRectangle(System.Drawing.Brushes.White, new System.Drawing.Rectangle(e.Bounds.Location.X, e.Bounds.Location.Y, e.Bounds.Width, e.Bounds.Height));
			switch(e.ColumnIndex)
			{
				// Status icon: the active layer's icon takes priority, then the deleted icon,
				// otherwise the normal one.
				case 0 : //current
                    if (lay.Name == mDocument.ActiveLayer.Name)//current
                        e.Graphics.DrawImage(imageList1.Images[(int)ImageNames.Ok], new System.Drawing.Point(e.Bounds.Width / 2 - 8, e.Bounds.Top));
                    else if (lay.Deleted)//deleted
                        e.Graphics.DrawImage(imageList1.Images[(int)ImageNames.DocumentHSoff], new System.Drawing.Point(e.Bounds.Width / 2 - 8, e.Bounds.Top));
                    else
                        e.Graphics.DrawImage(imageList1.Images[(int)ImageNames.DocumentHSon], new System.Drawing.Point(e.Bounds.Width / 2 - 8, e.Bounds.Top));

                    break;

				case 1:
					// Draws the row's name rather than the layer's name, so reference rows show
					// their "file|layer" form.
					e.Graphics.DrawString(e.Item.Name,mFont,brush,rect, System.Drawing.StringFormat.GenericTypographic);
					break;

				case 2:
					// Icons are centred by subtracting 7 from the cell's middle x.
					if(lay.On)
						e.Graphics.DrawImage( imageList1.Images[ (int)ImageNames.On], new System.Drawing.Point(e.Bounds.Left+e.Bounds.Width/2-7, e.Bounds.Top));
					else
                        e.Graphics.DrawImage( imageList1.Images[(int)ImageNames.OffLight], new System.Drawing.Point(e.Bounds.Left+e.Bounds.Width/2-7, e.Bounds.Top));
					break;

				case 3:
					if(lay.Frozen)
						e.Graphics.DrawImage(imageList1.Images[(int)ImageNames.SnowBlue], new System.Drawing.Point(e.Bounds.Left+e.Bounds.Width/2-7, e.Bounds.Top));
					else
                        e.Graphics.DrawImage(imageList1.Images[(int)ImageNames.Yellow], new System.Drawing.Point(e.Bounds.Left+e.Bounds.Width/2-7, e.Bounds.Top));
					break;

				case 4:
					if(lay.Lock)
                        e.Graphics.DrawImage(imageList1.Images[(int)ImageNames.Lock], new System.Drawing.Point(e.Bounds.Left+e.Bounds.Width/2-7, e.Bounds.Top));
					else
                        e.Graphics.DrawImage(imageList1.Images[(int)ImageNames.Unlock], new System.Drawing.Point(e.Bounds.Left+e.Bounds.Width/2-7, e.Bounds.Top));
					break;

				case 5:
					if(lay.Plot)
						e.Graphics.DrawImage(imageList1.Images[(int)ImageNames.PrinterOn], new System.Drawing.Point(e.Bounds.Left+e.Bounds.Width/2-7, e.Bounds.Top));
					else
                        e.Graphics.DrawImage(imageList1.Images[(int)ImageNames.PrinterOff], new System.Drawing.Point(e.Bounds.Left+e.Bounds.Width/2-7, e.Bounds.Top));
					break;

				case 6:
                    // Draws a 10×10 swatch of the layer color 2 pixels in, then the localized
                    // color name starting 13 pixels from the cell's left edge.
                    Brush brushcolor = new SolidBrush(lay.PenColor.AsSystemColor());

                    string colorname =GlobalizedDictionary.Dictionary[(lay.PenColor).ToString()];
                    Rectangle rectcolor = new System.Drawing.Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 10, 10);
                    e.Graphics.FillRectangle(brushcolor, rectcolor);
                    e.Graphics.DrawRectangle(pen, rectcolor);
                    rectcolor = new System.Drawing.Rectangle(e.Bounds.Left + 13, e.Bounds.Top, e.Bounds.Width - 14, e.Bounds.Height);
                    e.Graphics.DrawString(colorname, mFont, brush, rectcolor, System.Drawing.StringFormat.GenericTypographic);

					break;
				case 7:

					e.Graphics.DrawString(lay.LineType.Name,mFont,brush,rect, System.Drawing.StringFormat.GenericTypographic);

					break;

				case 8:


					// Draws a sample line with the drawing engine's GDI+ renderer sized to the
					// cell. It uses the row's pen color so the line stays visible on the marked
					// background.
					vdRender render=new GDIPlusRender(null);
					render.graphics = e.Graphics;
					render.UpperLeft=e.Bounds.Location;
					render.Width=e.Bounds.Width;
					render.Height=e.Bounds.Height;
					render.ViewCenter=new gPoint(e.Bounds.Width/2.0,e.Bounds.Height/2.0);
					render.ViewSize=e.Bounds.Height;
					render.Init();

					render.StartDraw(false);

					if(render.Started)
					{
						vdGdiPenStyle penstyle=new vdGdiPenStyle();
						penstyle.LineType=mDocument.LineTypes.Solid.GetgrLineType();
						penstyle.color=penColor;
                        // Pen width comes from the raw line weight value: above 100 it is 1.5
                        // times the value, otherwise twice the value. For example, 25 gives 50 and
                        // 200 gives 300.
                        double lw = (double)(int)(lay.LineWeight);
						if (lw > 100.0)
							penstyle.SetLwWidth(1.5*lw, null);
                        else
                            penstyle.SetLwWidth(2 * lw, null);

                        render.PushPenstyle(penstyle);
						
						// Cells 5 pixels wide or less get neither the line nor the label.
						if(render.Width > 5)
							render.DrawLine(null,new gPoint(5,render.Height/2+1),new gPoint(render.Width/2-5,render.Height/2+1));

						render.PopPenstyle();
						render.EndDraw();

                        // The label is the value divided by 100, in millimetres, so 25 reads "0.25
                        // mm". Negative values show Default or By Block when they equal those
                        // constants, and an empty label otherwise.
                        lw = lw / 100.0;
                        string slw = "";
                        if (lw >= 0)
                            slw = lw.ToString("0.00") + " mm";
                        else
                        {
                            if (lay.LineWeight == VdConstLineWeight.LW_DOCUMENTDEFAULT)
                                slw = "Default";
                            if (lay.LineWeight == VdConstLineWeight.LW_BYBLOCK)
                                slw = "By Block";

                        }

                        // The label takes the right half of the cell, since the sample line was
                        // drawn in the left half.
                        Rectangle rectangle = new Rectangle(e.Bounds.Left + e.Bounds.Width / 2, e.Bounds.Top, e.Bounds.Width / 2, e.Bounds.Height);
						if(render.Width > 5)
							e.Graphics.DrawString(slw, mFont,brush,rectangle, System.Drawing.StringFormat.GenericTypographic);
					}

					break;
				default:
					return;
			}
		}
        /// <summary>
        /// Repaints every row without rebuilding it, after edits that change layer properties or
        /// marks. An empty list is skipped because there is no index range to pass.
        /// </summary>
        private void RedrawList()
        {
            if (lstLayers.Items.Count > 0)
                lstLayers.RedrawItems(0, lstLayers.Items.Count - 1, false);
        }
		#region TreeSelect
		/// <summary>
		/// Picks the row source from the node. Filter and group nodes are recognised by Tag,
		/// built-in nodes by comparing the node text with the localized names, and any other node
		/// is treated as a reference file name.
		/// </summary>
		private void SelectTreeView(System.Windows.Forms.TreeNode node, string Filter)
		{
			string selected = node.Text;
             


            // The filter tag test ignores case, while the group test below is exact.
            if (string.Compare( (string)node.Tag,"IsFilter",StringComparison.InvariantCultureIgnoreCase)==0)
            {
                FillFilteredLayers(node, Filter);
                return;
            }

            if ((string)node.Tag == "IsGroup")
            {
                FillGroupsLayers(node, Filter);
                return;
            }
         

            if (selected == GlobalizedDictionary.Dictionary["Main Drawing"])
            {
                FillLayersMainList(true, Filter);
            }
            else if (selected == GlobalizedDictionary.Dictionary["All"])
            {
                // "All" lists the main layers, then appends every reference's layers.
                FillLayersMainList(true, Filter);
                FillLayersXrefList(false, Filter);
            }
            else if (selected == GlobalizedDictionary.Dictionary["xRef"])
            {
                FillLayersXrefList(true, Filter);
            }
            else
            {
                // If no reference file name matches the node text, the list keeps its current
                // rows.
                if (mDocument.ExternalReferences.Count != 0)
                {

                    foreach (vdDocument doc in mDocument.ExternalReferences)
                    {
                        string refname = MiviTro.Professional.Utilities.vdGlobals.GetFileNameWithoutExtension(doc.FileName);
                        if (refname == selected)
                        {
                            FillLayersXrefList(doc, true, Filter);
                            break;
                        }
                    }
                    

                }

            }
        }

		/// <summary>
		/// "*" makes IsFilterAcceptable accept every name before the reverse flag is consulted.
		/// </summary>
		private void SelectTreeView(System.Windows.Forms.TreeNode selected)
		{
			SelectTreeView(selected, "*");
		}
		/// <summary>
		/// When the filter panel is visible, the search text goes back to the placeholder. The list
		/// is then refilled without a pattern, and the node text is remembered for the next Show.
		/// </summary>
		private void treeFilters_AfterSelect(object sender, TreeViewEventArgs e)
		{
            if (!mIsTreeHide)
                ResetFilter();

            SelectTreeView(e.Node);
            mSelectedTree = e.Node.Text;
        }

        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            ResizelstControl();
            
        }

		/// <summary>
		/// Redraws the whole drawing only when InstantUpdate is set and no specific layer is
		/// passed. Every caller in this form passes null.
		/// </summary>
		private void UpdateScreen(vdLayer lay1)
		{
			if(mInstantupdate)
			{
				this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
				if (lay1 == null)
					mDocument.Redraw(true);
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// Collapsing the first panel gives the list the full width, so the last column is
		/// refitted. The button text shows which way the next click moves the panel.
		/// </summary>
		private void ShowHideFilters(bool hide)
		{
			if (hide)
			{
				this.splitContainer1.Panel1Collapsed = true;
                ResizelstControl();
                this.butFilters.Text = "<<";
				mIsTreeHide=true;
			}
			else
			{
				this.splitContainer1.Panel1Collapsed = false;
                ResizelstControl();
                this.butFilters.Text = ">>";	
				mIsTreeHide=false;
			}
           
		}
		/// <summary>
		/// Estimates content height from all of the document's layers that are not deleted and are
		/// visible on forms, not from the rows on screen: count × 17 plus 29. For example, 20
		/// layers give 369, so a list taller than 369 pixels counts as having no scroll bar.
		/// </summary>
		private bool HasVerticalScroll()
		{
            if (mDocument == null)
                return false;

			int height=mDocument.Layers.GetNotDeletedItemsAndVisibleOnForms().Length*17+24 + 5;/*24 Header*/
			if(lstLayers.Height > height)//no scroll
			{
				return false;
			}
			return true;
		}
        /// <summary>
        /// Adds the widths of every column except the last, plus 30. ResizelstControl gives the
        /// remaining width to the LineWeight column.
        /// </summary>
        int ColumnsWidth()
        {
            int sum = 0;
            for (int i = 0; i < lstLayers.Columns.Count - 1; i++)
            {
                sum += this.lstLayers.Columns[i].Width;
            }
            return sum + 30;
        }
		/// <summary>
		/// Example: list width 637, other columns totalling 400 and no scroll bar give temp 430, so
		/// LineWeight gets 637 + 25 − 430 = 232 pixels.
		/// </summary>
		private void ResizelstControl()
		{
            if (mIsInitializing)
                return ;

			// Builds the columns here if a layout event arrives before LoadDialog has created
			// them.
			if(this.lstLayers.Columns.Count==0)				
				FillColums();			

			int temp=ColumnsWidth();
			if(HasVerticalScroll())
				temp+=System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;

            this.lstLayers.Columns["LineWeight"].Width = lstLayers.Width+25 - temp;
		}

		/// <summary>
		/// Ignores changes during setup and changes to the LineWeight column itself.
		/// ResizelstControl sets that column's width, so reacting to it would call ResizelstControl
		/// again on every resize.
		/// </summary>
		private void lstLayers_ColumnWidthChanged(object sender, System.Windows.Forms.ColumnWidthChangedEventArgs e)
		{
            if (!mResizelst)
                return;

            if (e.ColumnIndex == (int)ColumnIndex.LineWeight)
                return;

            ResizelstControl();
		}

		private void GetLayersDialog_Resize(object sender, System.EventArgs e)
		{
			this.ResizelstControl();
		}

		/// <summary>
		/// Closes the undo group opened by LoadDialog. When the form ends with Cancel, whether from
		/// the button, the Escape key through CancelButton or the close box, Undo reverts
		/// everything done in the dialog.
		/// </summary>
		private void GetLayersDialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			mDocument.UndoHistory.PushEnable(true);
            mDocument.UndoHistory.StoreUndoGroup(false);
			mDocument.UndoHistory.PopEnable();
			if(this.DialogResult==System.Windows.Forms.DialogResult.Cancel)
				mDocument.UndoHistory.Undo();
		}

		/// <summary>
		/// Double-clicking the status cell makes that layer active, and double-clicking the name
		/// cell opens a rename prompt. Property cells do nothing here because mouse-up has already
		/// handled them.
		/// </summary>
		private void lstLayers_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            ListViewItem item1 = this.lstLayers.GetItemAt(e.X, e.Y);
			if (item1 != null)
			{
			   ListViewItem.ListViewSubItem itemSub = item1.GetSubItemAt(e.X, e.Y);
				if (itemSub != null)
				{
					vdLayer lay=item1.Tag as vdLayer;
					if(lay!=null)
					{
						switch (itemSub.Text)
						{
							case "on" :
							case "frozen" :
							case "lock" :
							case "plot" :
							case "color":
							case "linetype":
							case "lineweight":
								break;

							case "current" :
								try
								{
									if (mDocument != lay.Document)
									{
                                        System.Windows.Forms.MessageBox.Show(GlobalizedDictionary.Dictionary["Cannot set as current a layer of an xRef"]);
										break;
									}
									mDocument.ActiveLayer = lay;
									RedrawList();
								}
								catch(InvalidPropertyValueException ex)
								{
                                    System.Windows.Forms.MessageBox.Show(ex.Message);

								}
								break;
							default :
								// The rename prompt opens 100 pixels to the left of the click
								// point.
								System.Drawing.Point p = this.PointToScreen(new System.Drawing.Point(e.X, e.Y));
								p.X = p.X - 100;
								string newname = frmInputText.Show(GlobalizedDictionary.Dictionary["New Layer Name"], GlobalizedDictionary.Dictionary["New Name:"], lay.Name, this,p );
                                // An empty answer cancels the rename.
                                if (newname == "")
                                    return;
								try
								{
									// The row's Name is updated as well, because the name column
									// and the Name sort read it. CannotRenameException is shown as
									// a message.
									lay.Name=newname;
									item1.Name=newname;
									RedrawList();
								}
								catch(CannotRenameException ex)
								{
                                    System.Windows.Forms.MessageBox.Show(ex.Message);

								}
															
								break;

						}//end switch on subitem
					}//end null test
				}//end null test
			}//end null test
		}

        /// <summary>
        /// Armed by a single-click press and cleared by a double-click press or once a drag starts,
        /// so each press starts at most one drag.
        /// </summary>
        bool mDoDrag = false;
		private void lstLayers_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            if (e.Clicks != 1)
            {
                mDoDrag = false;
                return;
            }

             mDoDrag = true;
        }
        /// <summary>
        /// Dragging with the left button over a cell starts a move drag carrying every currently
        /// marked layer as a vdArray&lt;vdLayer&gt;. That is the only payload treeFilters_DragOver
        /// and DragDrop accept.
        /// </summary>
        private void lstLayers_MouseMove(object sender, MouseEventArgs e)
        {
            if (mDoDrag == false)
                return;

            if (e.Button == MouseButtons.Left)
            {
                ListViewItem item1 = this.lstLayers.GetItemAt(e.X, e.Y);
                if (item1 != null)
                {
                    ListViewItem.ListViewSubItem itemSub = item1.GetSubItemAt(e.X, e.Y);
                    if (itemSub != null)
                    {
                        vdLayer lay = item1.Tag as vdLayer;
                        if (lay != null)
                        {
                            vdArray<vdLayer> layers = new vdArray<vdLayer>();
                            foreach (ListViewItem itm in this.lstLayers.Items)
                            {
                                if (itm.ToolTipText.Equals("ON"))
                                {
                                    vdLayer layitm=itm.Tag as vdLayer;
                                    layers.AddItem(layitm);
                                }
                                
                            }

                            this.lstLayers.DoDragDrop(layers, DragDropEffects.Move);
                            mDoDrag = false;
                        }
                    }
                }
            }
        }
		//mouseup
		private void lstLayers_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            ListViewItem item1 = this.lstLayers.GetItemAt(e.X, e.Y);
            if (item1 != null)
            {
                ListViewItem.ListViewSubItem itemSub = item1.GetSubItemAt(e.X, e.Y);
                if (itemSub != null)
                {
                    string colType = itemSub.Text;

                    switch (colType)
                    {

                        case "on":
                        case "frozen":
                        case "lock":
                        case "plot":
                        case "color":
                        case "linetype":
                        case "lineweight":
                            // A property cell on an unmarked row makes that row the only mark. On
                            // a marked row the marks stay as they are, so the edit below reaches
                            // the whole marked set.
                            if (item1.ToolTipText.Equals("OFF"))
                            {
                                foreach (ListViewItem item in this.lstLayers.Items)
                                {
                                    item.ToolTipText = "OFF";
                                }
                                item1.ToolTipText = "ON";
                                mselectedlayers = 1;
                            }

                            break;


                        default:
                            //shift multiple selection
                            if ((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
                            {
                                // Shift marks the rows between the previous anchor and this row,
                                // not counting the anchor itself. For example, anchor 2 and a
                                // click on row 5 mark rows 5, 4 and 3.
                                int mInd = item1.Index;
                                if (mInd > currentClickedIndex)
                                {
                                    for (int i = mInd; i > currentClickedIndex; i--)
                                    {
                                        if (this.lstLayers.Items[i].ToolTipText != "ON")
                                        {
                                            this.lstLayers.Items[i].ToolTipText = "ON";
                                            this.mselectedlayers++;
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = mInd; i < currentClickedIndex; i++)
                                    {
                                        if (this.lstLayers.Items[i].ToolTipText != "ON")
                                        {
                                            this.lstLayers.Items[i].ToolTipText = "ON";
                                            this.mselectedlayers++;
                                        }
                                    }
                                }

                            }
                            //ctrl multiple selection
                            else if ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0)
                            {
                                // Ctrl toggles only the clicked row and keeps the count in step.
                                if (item1.ToolTipText == "ON")
                                {
                                    item1.ToolTipText = "OFF";
                                    mselectedlayers--;
                                }
                                else
                                {
                                    item1.ToolTipText = "ON";
                                    mselectedlayers++;
                                }
                            }
                            else
                            {
                                // A plain click leaves only the clicked row marked.
                                foreach (ListViewItem item in this.lstLayers.Items)
                                {
                                    item.ToolTipText = "OFF";
                                }
                                item1.ToolTipText = "ON";
                                mselectedlayers = 1;
                            }
                            break;

                    }//end swich
                }//end null
            }//end null

            if (item1 != null)
            {
                // The clicked row becomes the anchor for the next shift-click.
                currentClickedIndex = item1.Index;
                ListViewItem.ListViewSubItem itemSub = item1.GetSubItemAt(e.X, e.Y);
                if (itemSub != null)
                {
                    vdLayer lay=item1.Tag as vdLayer;
                    if (lay != null)
                    {
                        switch (itemSub.Text)
                        {                                                        

                            case "on":


                                // The new value is the opposite of the clicked layer's value and
                                // is set on every marked layer, so mixed rows end up equal. For
                                // example, clicking an on layer while three rows are marked turns
                                // all three off.
                                bool ison = !lay.On;
                                foreach (ListViewItem itm in this.lstLayers.Items)
                                {
                                    if (itm.ToolTipText.Equals("ON"))
                                    {
                                        vdLayer layold=itm.Tag as vdLayer;
                                        layold.On = ison;
                                    }
                                }
                                RedrawList();
                                //full redraw
                                UpdateScreen(null);


                                break;
                            case "frozen":
                                bool isfroz = !lay.Frozen;
                                foreach (ListViewItem itm in this.lstLayers.Items)
                                {
                                    if (itm.ToolTipText.Equals("ON"))
                                    {
                                        vdLayer layold=itm.Tag as vdLayer;
                                        try
                                        {
                                            // A layer that refuses the change is reported, and the
                                            // loop continues with the other marked layers.
                                            layold.Frozen = isfroz;
                                        }
                                        catch (InvalidPropertyValueException ex)
                                        {
                                            System.Windows.Forms.MessageBox.Show(ex.Message);
                                        }
                                    }
                                }
                                RedrawList();
								UpdateScreen(null);					
                          
                                break;
                            case "lock":
                                bool islock = !lay.Lock;
                                foreach (ListViewItem itm in this.lstLayers.Items)
                                {
                                    if (itm.ToolTipText.Equals("ON"))
                                    {
										vdLayer layold=itm.Tag as vdLayer;
										layold.Lock = islock;
                                    }
                                }
                                // Lock and plot changes repaint the list but not the drawing.
                                RedrawList();
                                break;

                            case "plot":
                                bool isplot = !lay.Plot;
                                foreach (ListViewItem itm in this.lstLayers.Items)
                                {
                                    if (itm.ToolTipText.Equals("ON"))
                                    {
										vdLayer layold=itm.Tag as vdLayer;
										layold.Plot = isplot;
                                    }
                                }
                                RedrawList();

                                break;
                            case "color":

                                // The colour dialog edits a clone. When the dialog is accepted,
                                // a copy of that colour is assigned to every marked layer.
                                vdColor color = lay.PenColor.Clone() as vdColor ;
                                frmColor frm = new frmColor(color);
                                if (FenberelDialogs.ShowDialog(frm,mDocument,this) != DialogResult.OK)
                                    return;
                                
                                foreach (ListViewItem itm in this.lstLayers.Items )
                                {
                                    if (itm.ToolTipText.Equals("ON"))
                                    {
										vdLayer layold=itm.Tag as vdLayer;
										layold.PenColor=color.Clone() as vdColor ;
                                    }
                                }
                                RedrawList();
                                //full redraw
                                UpdateScreen(null);

                                break;
                            case "linetype":
                                // Opens the line type picker at the clicked layer's line type. The
                                // chosen name is looked up in the document's line types and the
                                // result is assigned to every marked layer.
                                GetLineTypeDialog linef = GetLineTypeDialog.Show(mDocument, this, lay.LineType.Name,false);
                                if (linef.DialogResult != DialogResult.OK)
                                    return;
                                MiviTro.Professional.vdPrimaries.vdLineType lin = mDocument.LineTypes.FindName(linef.finalSelected);
                                foreach (ListViewItem itm in this.lstLayers.Items)
                                {
                                    if (itm.ToolTipText.Equals("ON"))
                                    {
										vdLayer layold=itm.Tag as vdLayer;
										layold.LineType=lin;
                                    }
                                }
                                RedrawList();
                                //full redraw
                                UpdateScreen(null);


                                break;
                            case "lineweight":
                                // Leaving the line weight dialog without OK changes nothing.
                                GetLineWeightDialog lwf=GetLineWeightDialog.Show(mDocument,this, lay.LineWeight,false);
                                if (lwf.DialogResult != DialogResult.OK)
                                    return;
                                // The weight picked in the dialog goes to every marked layer.
                                VdConstLineWeight lw = lwf.finalSelected;
                                foreach (ListViewItem itm in this.lstLayers.Items)
                                {
                                    if (itm.ToolTipText.Equals("ON"))
                                    {
										vdLayer layold=itm.Tag as vdLayer;
										layold.LineWeight=lw;
                                    }
                                }
                                RedrawList();
                                //full redraw
                                UpdateScreen(null);
                                break;
							default:
								break;
                        }
                        // This final repaint also shows mark changes from the first stage when the
                        // click hit a status or name cell.
                        RedrawList();
                    }
                }
            }
		}

		/// <summary>
		/// Enter (character 13) in the name box creates the layer, just as the New Layer button
		/// does.
		/// </summary>
		private void LayerName_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
            if (e.KeyChar == 13)
                Newlayer();
		}

        /// <summary>
        /// Wired to the form and most of its controls. Ctrl+A marks every row. Delete, except when
        /// pressed in the name box, removes the marked layers from the group selected in the tree,
        /// not from the drawing.
        /// </summary>
        private void LayersDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.A)
                {
                    foreach (ListViewItem item in this.lstLayers.Items)
                     {
                         item.ToolTipText = "ON";
                     }
                    RedrawList();
                    this.mselectedlayers = this.lstLayers.Items.Count;
                    return;
                }
            }
            else if (e.KeyCode==Keys.Delete && sender != this.LayerName)
            {
                TreeNode treeitm = this.treeFilters.SelectedNode;
                if (treeitm != null && (string)treeitm.Tag == "IsGroup")
                {

                    vdLayersGroup grp = mDocument.Layers.LayersGroups.FindName(treeitm.Name);
                    if (grp != null)
                    {
                        foreach (ListViewItem item in this.lstLayers.Items)
                        {
                            if (item.ToolTipText.Equals("ON"))
                            {
                                vdLayer lay = item.Tag as vdLayer;
                                // After the loop, the list is refilled with the current search so
                                // the removed layers disappear from the group's rows.
                                grp.RemoveItem(lay);

                            }
                        }

                       SelectTreeView(treeitm, FixSearchstr(this.textSearch.Text));
                    }
                }
            }

        }


        /// <summary>
        /// Shows the placeholder with runsearch cleared, so the change doesn't refill the list.
        /// FixSearchstr later turns the placeholder into "*".
        /// </summary>
        private void ResetFilter()
        {
            runsearch = false;
            this.textSearch.Text = GlobalizedDictionary.Dictionary["Search"];
            runsearch = true;
        }
        /// <summary>
        /// Escape (27): setting "*" runs a search that lists every layer for the node, then the
        /// placeholder comes back without another search and focus moves to the list.
        /// </summary>
        private void textSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 27)
            {
                this.textSearch.Text = "*";
                ResetFilter();
                this.lstLayers.Focus();
            }
        }

        /// <summary>
        /// Clicking the box while it holds the placeholder or "*" quietly replaces it with "*" and
        /// puts the caret at the start, so typed text goes before the star.
        /// </summary>
        private void textSearch_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.textSearch.Text ==  GlobalizedDictionary.Dictionary["Search"] || this.textSearch.Text=="*")
            {
                runsearch = false;
                this.textSearch.Text = "*";
                this.textSearch.SelectionStart = 0;
                this.textSearch.SelectionLength = 0;
                runsearch = true;
            }
        }
        /// <summary>
        /// Set by FixSearchstr and read by IsFilterAcceptable, so the pattern must be built by
        /// FixSearchstr just before each fill that uses it.
        /// </summary>
        private bool reverse = false;
        /// <summary>
        /// "*" and an empty pattern accept every name before the reverse flag is checked.
        /// </summary>
        private bool IsFilterAcceptable(string layerName, string filter)
        {
            if (filter == "*")
                return true;

            if (filter == "")
                return true;

            bool found = false;
            // Matching ignores case and culture. If the pattern is not valid regular expression
            // syntax, the name is tested with StartsWith against the same pattern text instead.
            try
            {
                // The layer name is matched as it is stored.
                found= System.Text.RegularExpressions.Regex.IsMatch(layerName, filter,
                System.Text.RegularExpressions.RegexOptions.IgnoreCase
                | System.Text.RegularExpressions.RegexOptions.Singleline
                | System.Text.RegularExpressions.RegexOptions.CultureInvariant);

            }
            catch
            { 
                //fallback
                found = layerName.StartsWith(filter);
            }

            // A leading "~" in the search text inverts the result.
            if (reverse)
                return !found;
            
            return found;
        }
        /// <summary>
        /// Turns the search box text into an anchored regular expression; placeholder or empty text
        /// gives "*", which accepts everything.
        /// </summary>
        private string FixSearchstr(string search)
        {
            reverse = false;
            search = search.Trim();
            if (search == GlobalizedDictionary.Dictionary["Search"])
                return "*";

            if (search == "")
                return "*";

            

            
            // Leading tildes set reverse and are removed; a "~" anywhere else becomes "^" further
            // down.
            if (search.StartsWith("~"))
            {
                reverse = true;
                search = search.TrimStart(new char[] { '~' });
            }

            
            // Order matters: "." becomes \W before "*" and "?" add their own dots, so those dots
            // remain wildcards. "#" matches a digit and "@" a non-digit.
            if (search.Contains("#"))
                search = search.Replace("#", "[0-9]");

            if (search.Contains("@"))
                search = search.Replace("@", @"\D");

            if (search.Contains("."))
                search = search.Replace(".", @"\W");

            if (search.Contains("*"))
                search = search.Replace("*", ".*");

            if (search.Contains("?"))
                search = search.Replace("?", @".");

            if (search.Contains("~"))
                search = search.Replace("~", "^");

            if (search.Contains("'"))
                search = search.Replace("'", @"\\\");

            // Allows surrounding whitespace and anchors both ends. For example, "wall*" becomes
            // ^\s*wall.*\s*$, and "~A#" sets reverse and becomes ^\s*A[0-9]\s*$.
            search = "^\\s*" + search + "\\s*$";


            return search;
        }
        /// <summary>
        /// Each edit rebuilds the pattern and refills the list for the selected node, unless
        /// runsearch has been cleared.
        /// </summary>
        private void textSearch_TextChanged(object sender, EventArgs e)
        {
            if (!runsearch)
                return;
            string search = this.textSearch.Text;

            search = FixSearchstr(search);
  

            SelectTreeView(this.treeFilters.SelectedNode, search);
        }

        #endregion
        #region TreeFiltersDrag
        /// <summary>
        /// Accepts any drag on entry; DragOver then narrows what is allowed.
        /// </summary>
        private void treeFilters_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;

        }

        /// <summary>
        /// Allows a drop only for a vdArray&lt;vdLayer&gt; payload held over a group node.
        /// </summary>
        private void treeFilters_DragOver(object sender, DragEventArgs e)
        {
            bool isok = e.Data.GetDataPresent(typeof(vdArray<vdLayer>));
            if (!isok)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Drag coordinates arrive in screen space and are converted to tree client coordinates
            // before hit-testing.
            System.Drawing.Point p = treeFilters.PointToClient(new System.Drawing.Point(e.X, e.Y));
            TreeNode item = treeFilters.GetNodeAt(p.X, p.Y);
            if (item == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            if ((string)item.Tag == "IsGroup")
                e.Effect = DragDropEffects.Move;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Adds each dragged layer to the group under the drop point. Neither the tree nor the list
        /// is refilled here.
        /// </summary>
        private void treeFilters_DragDrop(object sender, DragEventArgs e)
        {
            
            //check that dragged layers are present
            bool isok = e.Data.GetDataPresent(typeof(vdArray<vdLayer>));
            if (!isok)
                return;

            //get layer
            vdArray<vdLayer> layers =(vdArray<vdLayer>) e.Data.GetData(typeof(vdArray<vdLayer>));
            if (layers == null || layers.Count == 0)
                return;            

            System.Drawing.Point p = treeFilters.PointToClient(new System.Drawing.Point(e.X, e.Y));
            TreeNode item = treeFilters.GetNodeAt(p.X, p.Y);
            if (item == null)
                return;

            if ((string)item.Tag == "IsGroup")//add layers
            {
                vdLayersGroup grp = mDocument.Layers.LayersGroups.FindName(item.Name);
                foreach (vdLayer lay in layers)
                { 
                    grp.AddItem(lay);                        
                }
            }

            
        }

        /// <summary>
        /// The node the context menu was opened on. The menu item handlers read its key and Tag.
        /// </summary>
        private TreeNode mSelectedNodeForMenu = null;
        /// <summary>
        /// A right press opens the menu only on a group node, a filter node or the All node.
        /// </summary>
        private void treeFilters_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)// down
                return;

            TreeNode node1 = treeFilters.GetNodeAt(e.X, e.Y);
            if (node1 == null)
                return;

            bool show = false;
            mSelectedNodeForMenu = null;

            if ((string)node1.Tag == "IsGroup")
                show = true;

            if ((string)node1.Tag == "IsFilter")
                show = true;

            if (node1.Name == GlobalizedDictionary.Dictionary["All"])
                show = true;


            if (show)
            {  
                // Remove is enabled only for groups and filters, and Create Group is disabled on
                // filter nodes.
                contextMenuStrip1.Items[3].Enabled = false;//remove
                if ((string)node1.Tag == "IsFilter")
                {
                    contextMenuStrip1.Items[0].Enabled = false;//create group
                    contextMenuStrip1.Items[3].Enabled = true; // remove
                }
                else
                {
                    if ((string)node1.Tag == "IsGroup")
                        contextMenuStrip1.Items[3].Enabled = true;    //remove
                    
                    contextMenuStrip1.Items[0].Enabled = true;
                }
                // Selecting the node raises AfterSelect, so the list shows that node's layers
                // before the menu appears.
                treeFilters.SelectedNode = node1;
                contextMenuStrip1.Show(treeFilters, new System.Drawing.Point(e.X, e.Y));
                mSelectedNodeForMenu = node1;
            }
        }

        /// <summary>
        /// Double-clicking a group renames it after a duplicate check. Double-clicking a filter
        /// opens the filter editor, and the tree is rebuilt in both cases.
        /// </summary>
        private void treeFilters_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            TreeNode node1 = treeFilters.GetNodeAt(e.X, e.Y);
            if (node1 == null)
                return;           

            if ((string)node1.Tag == "IsGroup")
            {

                vdLayersGroup layg = mDocument.Layers.LayersGroups.FindName(node1.Name);
                if (layg != null)
                {
                    System.Drawing.Point p = new System.Drawing.Point((int)(this.Location.X + (this.Width / 3)), (int)(this.Location.Y + (this.Height / 3)));
                    string newname = frmInputText.Show(GlobalizedDictionary.Dictionary["Group Name"], GlobalizedDictionary.Dictionary["Name"] + ":", layg.Name, this, p);
                    if (newname == "")
                        return;
                    vdLayersGroup laygnew = mDocument.Layers.LayersGroups.FindName(newname);
                    // A different group that already has the new name causes a refusal; keeping
                    // the same name passes because that group equals layg.
                    if (laygnew != null && !laygnew.Equals(layg))
                    {
                        System.Windows.Forms.MessageBox.Show(GlobalizedDictionary.Dictionary["Group name already exists"]);                  
                        return;
                    }

                    layg.Name = newname;
                    // Remembering the new name lets FillTreeView select the renamed node again.
                    mSelectedTree = newname;
                    FillTreeView();
                }
            }
            else if ((string)node1.Tag == "IsFilter")
            {
                vdLayersFilter layf = mDocument.Layers.LayersFilters.FindName(node1.Name);
                if (layf != null)
                {

                    // Opens the editor on the existing filter with its current owner, then
                    // remembers its name so the rebuilt tree reselects it.
                    frmCreateLayersFilter.Show(mDocument, this, imageList1, layf.GroupOwner, layf);

                    mSelectedTree = layf.FilterName;
                    FillTreeView();
                }
            }

        }



        #endregion
        #region Filter Right mouse button
        /// <summary>
        /// The new filter's owner is the group with the node's key, or else a filter with that key.
        /// On the All node, usually neither lookup finds anything, so the filter has no owner.
        /// </summary>
        private void createFilterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string name = this.mSelectedNodeForMenu.Name;
            vdPrimary cls = mDocument.Layers.LayersGroups.FindName(name);
            if (cls == null)
                cls = mDocument.Layers.LayersFilters.FindName(name);

            frmCreateLayersFilter.Show(mDocument , this, imageList1, cls,null);
            FillTreeView();
        }

        /// <summary>
        /// Suggests a unique group name, refuses a name that already exists, and nests the new
        /// group under the group with the menu node's key. The group stays top-level when no group
        /// has that key.
        /// </summary>
        private void createGroupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Drawing.Point p = new System.Drawing.Point((int)(this.Location.X+(this.Width/3)),(int)(this.Location.Y+(this.Height / 3)));
            
            string uniquename = mDocument.Layers.LayersGroups.getUniqueTableName(GlobalizedDictionary.Dictionary["Layers Group"]);
            string newname = frmInputText.Show(GlobalizedDictionary.Dictionary["Group Name"], GlobalizedDictionary.Dictionary["Name"] + ":",uniquename, this, p);
            if (newname == "")
                return;
            if (mDocument.Layers.LayersGroups.FindName(newname) != null)
            {
                System.Windows.Forms.MessageBox.Show(GlobalizedDictionary.Dictionary["Group name already exists"]);
                return;
            }
            vdLayersGroup lg = new vdLayersGroup(mDocument, newname);
            if (mSelectedNodeForMenu != null)
            {
                string name = this.mSelectedNodeForMenu.Name;
                lg.GroupOwner = mDocument.Layers.LayersGroups.FindName(name);
            }
            mDocument.Layers.LayersGroups.AddItem(lg);
            FillTreeView();
        }

        #endregion

        /// <summary>
        /// Marks the group or filter as deleted rather than removing it, then rebuilds the tree.
        /// The tree fills skip deleted entries.
        /// </summary>
        private void createRemoveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string name = this.mSelectedNodeForMenu.Name;
            if ((string)mSelectedNodeForMenu.Tag == "IsGroup")
            {
                vdLayersGroup grp = mDocument.Layers.LayersGroups.FindName(name);
                if (grp != null)
                    grp.Deleted = true;
            }
            else if ((string)mSelectedNodeForMenu.Tag == "IsFilter")
            {
                vdLayersFilter flt = mDocument.Layers.LayersFilters.FindName(name);
                if (flt != null)
                    flt.Deleted = true;
            }

            FillTreeView();
        }

   

    }
}

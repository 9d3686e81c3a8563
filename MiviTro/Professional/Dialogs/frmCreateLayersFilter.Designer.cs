namespace MiviTro.Professional.Dialogs
{
    partial class frmCreateLayersFilter
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

		protected System.Windows.Forms.Label labFilterName;
		protected System.Windows.Forms.TextBox textName;
		protected System.Windows.Forms.ListView listFilters;
		protected System.Windows.Forms.Label labFilterdefinition;
		protected System.Windows.Forms.Button Ok;
		protected System.Windows.Forms.Button Cancel;
		protected System.Windows.Forms.Label labFilterPreview;
		protected System.Windows.Forms.ListView lstFilterPreview;
		protected System.Windows.Forms.ComboBox comboOn;
		protected System.Windows.Forms.ComboBox comboFrozen;
		protected System.Windows.Forms.ComboBox comboLock;
		protected System.Windows.Forms.TextBox txtName;
		protected System.Windows.Forms.ComboBox comboPlot;
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
        {
			this.labFilterName = new System.Windows.Forms.Label();
			this.textName = new System.Windows.Forms.TextBox();
			this.listFilters = new System.Windows.Forms.ListView();
			this.labFilterdefinition = new System.Windows.Forms.Label();
			this.Ok = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.labFilterPreview = new System.Windows.Forms.Label();
			this.lstFilterPreview = new System.Windows.Forms.ListView();
			this.comboOn = new System.Windows.Forms.ComboBox();
			this.comboFrozen = new System.Windows.Forms.ComboBox();
			this.comboLock = new System.Windows.Forms.ComboBox();
			this.txtName = new System.Windows.Forms.TextBox();
			this.comboPlot = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// labFilterName
			// 
			this.labFilterName.AutoSize = true;
			this.labFilterName.Location = new System.Drawing.Point(9, 9);
			this.labFilterName.Name = "labFilterName";
			this.labFilterName.Size = new System.Drawing.Size(61, 13);
			this.labFilterName.TabIndex = 0;
			this.labFilterName.Text = "Filter name:";
			// 
			// textName
			// 
			this.textName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textName.Location = new System.Drawing.Point(12, 25);
			this.textName.Name = "textName";
			this.textName.Size = new System.Drawing.Size(780, 20);
			this.textName.TabIndex = 1;
			// 
			// listFilters
			// 
			this.listFilters.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.listFilters.FullRowSelect = true;
			this.listFilters.GridLines = true;
			this.listFilters.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listFilters.Location = new System.Drawing.Point(12, 73);
			this.listFilters.MultiSelect = false;
			this.listFilters.Name = "listFilters";
			this.listFilters.OwnerDraw = true;
			this.listFilters.Size = new System.Drawing.Size(780, 211);
			this.listFilters.TabIndex = 2;
			this.listFilters.UseCompatibleStateImageBehavior = false;
			this.listFilters.View = System.Windows.Forms.View.Details;
			this.listFilters.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.listFilters_DrawColumnHeader);
			this.listFilters.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listFilters_MouseUp);
			this.listFilters.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.listFilters_ColumnWidthChanging);
			this.listFilters.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.listFilters_DrawSubItem);
			// 
			// labFilterdefinition
			// 
			this.labFilterdefinition.AutoSize = true;
			this.labFilterdefinition.Location = new System.Drawing.Point(9, 57);
			this.labFilterdefinition.Name = "labFilterdefinition";
			this.labFilterdefinition.Size = new System.Drawing.Size(77, 13);
			this.labFilterdefinition.TabIndex = 3;
			this.labFilterdefinition.Text = "Filter definition:";
			// 
			// Ok
			// 
			this.Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Ok.AutoSize = true;
			this.Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Ok.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.Ok.Location = new System.Drawing.Point(646, 535);
			this.Ok.Name = "Ok";
			this.Ok.Size = new System.Drawing.Size(70, 25);
			this.Ok.TabIndex = 101;
			this.Ok.Text = "OK";
			this.Ok.UseVisualStyleBackColor = true;
			this.Ok.Click += new System.EventHandler(this.Ok_Click);
			// 
			// Cancel
			// 
			this.Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.Cancel.AutoSize = true;
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.Cancel.Location = new System.Drawing.Point(722, 535);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(70, 25);
			this.Cancel.TabIndex = 102;
			this.Cancel.Text = "Cancel";
			this.Cancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// labFilterPreview
			// 
			this.labFilterPreview.AutoSize = true;
			this.labFilterPreview.Location = new System.Drawing.Point(12, 287);
			this.labFilterPreview.Name = "labFilterPreview";
			this.labFilterPreview.Size = new System.Drawing.Size(72, 13);
			this.labFilterPreview.TabIndex = 103;
			this.labFilterPreview.Text = "Filter preview:";
			// 
			// lstFilterPreview
			// 
			this.lstFilterPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lstFilterPreview.FullRowSelect = true;
			this.lstFilterPreview.GridLines = true;
			this.lstFilterPreview.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lstFilterPreview.Location = new System.Drawing.Point(15, 303);
			this.lstFilterPreview.MultiSelect = false;
			this.lstFilterPreview.Name = "lstFilterPreview";
			this.lstFilterPreview.OwnerDraw = true;
			this.lstFilterPreview.Size = new System.Drawing.Size(777, 226);
			this.lstFilterPreview.TabIndex = 104;
			this.lstFilterPreview.UseCompatibleStateImageBehavior = false;
			this.lstFilterPreview.View = System.Windows.Forms.View.Details;
			this.lstFilterPreview.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lstFilterPreview_DrawColumnHeader);
			this.lstFilterPreview.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lstFilterPreview_DrawSubItem);
			// 
			// comboOn
			// 
			this.comboOn.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.comboOn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboOn.FormattingEnabled = true;
			this.comboOn.Location = new System.Drawing.Point(16, 539);
			this.comboOn.Name = "comboOn";
			this.comboOn.Size = new System.Drawing.Size(78, 21);
			this.comboOn.TabIndex = 105;
			this.comboOn.Visible = false;
			this.comboOn.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboOn_DrawItem);
			this.comboOn.SelectedIndexChanged += new System.EventHandler(this.comboOn_SelectedIndexChanged);
			this.comboOn.DropDownClosed += new System.EventHandler(this.comboOn_DropDownClosed);
			// 
			// comboFrozen
			// 
			this.comboFrozen.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.comboFrozen.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboFrozen.FormattingEnabled = true;
			this.comboFrozen.Location = new System.Drawing.Point(100, 539);
			this.comboFrozen.Name = "comboFrozen";
			this.comboFrozen.Size = new System.Drawing.Size(78, 21);
			this.comboFrozen.TabIndex = 106;
			this.comboFrozen.Visible = false;
			this.comboFrozen.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboFrozen_DrawItem);
			this.comboFrozen.SelectedIndexChanged += new System.EventHandler(this.comboFrozen_SelectedIndexChanged);
			this.comboFrozen.DropDownClosed += new System.EventHandler(this.comboFrozen_DropDownClosed);
			// 
			// comboLock
			// 
			this.comboLock.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.comboLock.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboLock.FormattingEnabled = true;
			this.comboLock.Location = new System.Drawing.Point(184, 539);
			this.comboLock.Name = "comboLock";
			this.comboLock.Size = new System.Drawing.Size(78, 21);
			this.comboLock.TabIndex = 107;
			this.comboLock.Visible = false;
			this.comboLock.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboLock_DrawItem);
			this.comboLock.SelectedIndexChanged += new System.EventHandler(this.comboLock_SelectedIndexChanged);
			this.comboLock.DropDownClosed += new System.EventHandler(this.comboLock_DropDownClosed);
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(277, 540);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(100, 20);
			this.txtName.TabIndex = 108;
			this.txtName.Visible = false;
			this.txtName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtName_KeyDown);
			// 
			// comboPlot
			// 
			this.comboPlot.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.comboPlot.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboPlot.FormattingEnabled = true;
			this.comboPlot.Location = new System.Drawing.Point(393, 539);
			this.comboPlot.Name = "comboPlot";
			this.comboPlot.Size = new System.Drawing.Size(78, 21);
			this.comboPlot.TabIndex = 109;
			this.comboPlot.Visible = false;
			this.comboPlot.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboPlot_DrawItem);
			this.comboPlot.SelectedIndexChanged += new System.EventHandler(this.comboPlot_SelectedIndexChanged);
			this.comboPlot.DropDownClosed += new System.EventHandler(this.comboPlot_DropDownClosed);
			// 
			// frmCreateLayersFilter
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.ClientSize = new System.Drawing.Size(804, 572);
			this.Controls.Add(this.comboPlot);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.comboLock);
			this.Controls.Add(this.comboFrozen);
			this.Controls.Add(this.comboOn);
			this.Controls.Add(this.lstFilterPreview);
			this.Controls.Add(this.labFilterPreview);
			this.Controls.Add(this.Ok);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.labFilterdefinition);
			this.Controls.Add(this.listFilters);
			this.Controls.Add(this.textName);
			this.Controls.Add(this.labFilterName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCreateLayersFilter";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Layer Filter Properties";
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion
    }
}

namespace MiviTro.Professional.Dialogs {
    using System;
    using global::MiviTro.Render;
    using global::System.Windows.Forms;
    using global::MiviTro.Professional.Components;
    using global::System.ComponentModel;
    using global::MiviTro.Geometry;
    using global::System.Drawing;
    using global::MiviTro.Actions;
    using global::MiviTro.Professional.Constants;
    using global::MiviTro.Professional.vdCollections;
    using global::MiviTro.Professional.ActionUtilities;
    using global::MiviTro.Serialize;
    using global::MiviTro.Professional.vdPrimaries;
    using global::MiviTro.Professional.vdFigures;
    using global::MiviTro.Professional.vdObjects;
    using global::MiviTro.Professional.Resources;



    partial class frmVPortsLayoutSplit
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected Label label1;
        protected TextBox textName;
        protected ListView listSplitStyle;
        protected Label label2;
        protected GroupBox groupPreview;
        protected Label label4;
        protected ComboBox combDisplayStyle;
        protected ComboBox combViews;
        protected Label label3;
        protected PictureBox picPreview;
        protected Button butOK;
        protected Button butCancel;
        protected CheckBox checkCreateNew;
        protected CheckBox checkPerspective;
        protected ToolTip formToolTip;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new global::System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(frmVPortsLayoutSplit));
            this.label1 = new Label();
            this.textName = new TextBox();
            this.listSplitStyle = new ListView();
            this.label2 = new Label();
            this.groupPreview = new GroupBox();
            this.checkPerspective = new CheckBox();
            this.picPreview = new PictureBox();
            this.label4 = new Label();
            this.combDisplayStyle = new ComboBox();
            this.combViews = new ComboBox();
            this.label3 = new Label();
            this.butOK = new Button();
            this.butCancel = new Button();
            this.checkCreateNew = new CheckBox();
            this.formToolTip = new ToolTip(this.components);
            this.groupPreview.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.picPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Name";
            this.formToolTip.SetToolTip(this.label1, "Name of layout");
            // 
            // textName
            // 
            this.textName.Location = new System.Drawing.Point(12, 31);
            this.textName.Name = "textName";
            this.textName.Size = new System.Drawing.Size(166, 20);
            this.textName.TabIndex = 1;
            this.formToolTip.SetToolTip(this.textName, "Name of layout");
            // 
            // listSplitStyle
            // 
            this.listSplitStyle.FullRowSelect = true;
            this.listSplitStyle.HeaderStyle = ColumnHeaderStyle.None;
            this.listSplitStyle.HideSelection = false;
            this.listSplitStyle.Location = new System.Drawing.Point(12, 70);
            this.listSplitStyle.MultiSelect = false;
            this.listSplitStyle.Name = "listSplitStyle";
            this.listSplitStyle.Size = new System.Drawing.Size(166, 304);
            this.listSplitStyle.TabIndex = 2;
            this.listSplitStyle.UseCompatibleStateImageBehavior = false;
            this.listSplitStyle.View = View.List;
            this.listSplitStyle.SelectedIndexChanged += new System.EventHandler(this.listSplitStyle_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 54);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(99, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Standard Viewports";
            // 
            // groupPreview
            // 
            
            this.groupPreview.Controls.Add(this.checkPerspective);
            this.groupPreview.Controls.Add(this.picPreview);
            this.groupPreview.Controls.Add(this.label4);
            this.groupPreview.Controls.Add(this.combDisplayStyle);
            this.groupPreview.Controls.Add(this.combViews);
            this.groupPreview.Controls.Add(this.label3);
            this.groupPreview.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.groupPreview.Location = new System.Drawing.Point(184, 12);
            this.groupPreview.Name = "groupPreview";
            this.groupPreview.Size = new System.Drawing.Size(332, 362);
            this.groupPreview.TabIndex = 4;
            this.groupPreview.TabStop = false;
            this.groupPreview.Text = "Preview";
            // 
            // checkPerspective
            // 
            this.checkPerspective.Anchor = AnchorStyles.Top;
            this.checkPerspective.AutoSize = true;
            this.checkPerspective.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.checkPerspective.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkPerspective.Location = new System.Drawing.Point(132, 317);
            this.checkPerspective.Name = "checkPerspective";
            this.checkPerspective.Size = new System.Drawing.Size(67, 31);
            this.checkPerspective.TabIndex = 5;
            this.checkPerspective.Text = "Perspective";
            this.checkPerspective.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.formToolTip.SetToolTip(this.checkPerspective, "View is perspective");
            this.checkPerspective.UseVisualStyleBackColor = true;
            this.checkPerspective.CheckedChanged += new System.EventHandler(this.checkPerspective_CheckedChanged);
            // 
            // picPreview
            // 
            this.picPreview.Anchor = AnchorStyles.Top;
            this.picPreview.Location = new System.Drawing.Point(6, 19);
            this.picPreview.Name = "picPreview";
            this.picPreview.Size = new System.Drawing.Size(320, 297);
            this.picPreview.TabIndex = 4;
            this.picPreview.TabStop = false;
            this.picPreview.Click += new System.EventHandler(this.picPreview_Click);
            // 
            // label4
            // 
            this.label4.Anchor = AnchorStyles.Top;
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(236, 317);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Render Mode";
            this.formToolTip.SetToolTip(this.label4, "Set render mode of selected view");
            
            // 
            // combDisplayStyle
            // 
            this.combDisplayStyle.Anchor = AnchorStyles.Top;
            this.combDisplayStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            this.combDisplayStyle.FormattingEnabled = true;
            this.combDisplayStyle.Location = new System.Drawing.Point(210, 332);
            this.combDisplayStyle.Name = "combDisplayStyle";
            this.combDisplayStyle.Size = new System.Drawing.Size(115, 21);
            this.combDisplayStyle.TabIndex = 2;
            this.formToolTip.SetToolTip(this.combDisplayStyle, "Set render mode of selected view");
            this.combDisplayStyle.SelectedIndexChanged += new System.EventHandler(this.combDisplayStyle_SelectedIndexChanged);
            // 
            // combViews
            // 
            this.combViews.Anchor = AnchorStyles.Top;
            this.combViews.ForeColor = System.Drawing.SystemColors.ControlText;
            this.combViews.FormattingEnabled = true;
            this.combViews.Location = new System.Drawing.Point(6, 332);
            this.combViews.Name = "combViews";
            this.combViews.Size = new System.Drawing.Size(115, 21);
            this.combViews.TabIndex = 1;
            this.formToolTip.SetToolTip(this.combViews, "Set predefined properties for selected view");
            this.combViews.SelectedIndexChanged += new System.EventHandler(this.combViews_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Anchor = AnchorStyles.Top;
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label3.Location = new System.Drawing.Point(48, 317);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(30, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "View";
            this.formToolTip.SetToolTip(this.label3, "Set predefined properties for selected view");
            // 
            // butOK
            // 
            this.butOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butOK.Location = new System.Drawing.Point(364, 380);
            this.butOK.Name = "butOK";
            this.butOK.Size = new System.Drawing.Size(70, 25);
            this.butOK.TabIndex = 5;
            this.butOK.Text = "OK";
            this.formToolTip.SetToolTip(this.butOK, "Exit dialog and create split view layout");
            this.butOK.UseVisualStyleBackColor = true;
            this.butOK.Click += new System.EventHandler(this.butOK_Click);
            // 
            // butCancel
            // 
            this.butCancel.DialogResult = DialogResult.Cancel;
            this.butCancel.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.butCancel.Location = new System.Drawing.Point(440, 380);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(70, 25);
            this.butCancel.TabIndex = 6;
            this.butCancel.Text = "Cancel";
            this.butCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butCancel, "Cancel action and exit dialog");
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // checkCreateNew
            // 
            this.checkCreateNew.AutoSize = true;
            this.checkCreateNew.Location = new System.Drawing.Point(12, 380);
            this.checkCreateNew.Name = "checkCreateNew";
            this.checkCreateNew.Size = new System.Drawing.Size(80, 17);
            this.checkCreateNew.TabIndex = 7;
            this.checkCreateNew.Text = "Add Layout";
            this.formToolTip.SetToolTip(this.checkCreateNew, "Add new split view layout");
            this.checkCreateNew.UseVisualStyleBackColor = true;
            this.checkCreateNew.CheckedChanged += new System.EventHandler(this.checkCreateNew_CheckedChanged);
            // 
            // frmVPortsLayoutSplit
            // 
            this.AcceptButton = this.butOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ClientSize = new System.Drawing.Size(524, 418);
            this.Controls.Add(this.checkCreateNew);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOK);
            this.Controls.Add(this.groupPreview);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.listSplitStyle);
            this.Controls.Add(this.textName);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((global::System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVPortsLayoutSplit";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Split View";
            this.Load += new System.EventHandler(this.frmVPortsLayoutSplit_Load);
            this.groupPreview.ResumeLayout(false);
            this.groupPreview.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.picPreview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}

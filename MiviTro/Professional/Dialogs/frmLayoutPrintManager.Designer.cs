namespace MiviTro.Professional.Dialogs
{
    partial class frmLayoutPrintManager
    {
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Button butExit;
        protected System.Windows.Forms.Button butLeft;
        protected System.Windows.Forms.Button butRight;
        protected System.Windows.Forms.ComboBox comboLayouts;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.Button butPrint;
        protected System.Windows.Forms.RadioButton radioAll;
        protected System.Windows.Forms.RadioButton radioRange;
        protected System.Windows.Forms.TextBox textRange;
        protected System.Windows.Forms.ComboBox comboPrinters;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.CheckBox checkAllInOne;
        protected System.Windows.Forms.GroupBox groupBox2;
        protected System.Windows.Forms.ToolTip formToolTip;
        private System.Windows.Forms.Panel panel2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmLayoutPrintManager));
            this.comboLayouts = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkAllInOne = new System.Windows.Forms.CheckBox();
            this.textRange = new System.Windows.Forms.TextBox();
            this.radioRange = new System.Windows.Forms.RadioButton();
            this.radioAll = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.butLeft = new System.Windows.Forms.Button();
            this.butRight = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.comboPrinters = new System.Windows.Forms.ComboBox();
            this.butPrint = new System.Windows.Forms.Button();
            this.butExit = new System.Windows.Forms.Button();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboLayouts
            // 
            this.comboLayouts.FormattingEnabled = true;
            this.comboLayouts.Location = new System.Drawing.Point(61, 46);
            this.comboLayouts.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.comboLayouts.Name = "comboLayouts";
            this.comboLayouts.Size = new System.Drawing.Size(217, 34);
            this.comboLayouts.TabIndex = 30;
            this.formToolTip.SetToolTip(this.comboLayouts, "List lf available layouts");
            this.comboLayouts.SelectedIndexChanged += new System.EventHandler(this.comboLayouts_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkAllInOne);
            this.groupBox1.Controls.Add(this.textRange);
            this.groupBox1.Controls.Add(this.radioRange);
            this.groupBox1.Controls.Add(this.radioAll);
            this.groupBox1.Location = new System.Drawing.Point(360, 10);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.groupBox1.Size = new System.Drawing.Size(413, 131);
            this.groupBox1.TabIndex = 49;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Printing Range";
            // 
            // checkAllInOne
            // 
            this.checkAllInOne.AutoSize = true;
            this.checkAllInOne.Checked = true;
            this.checkAllInOne.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkAllInOne.Location = new System.Drawing.Point(221, 31);
            this.checkAllInOne.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.checkAllInOne.Name = "checkAllInOne";
            this.checkAllInOne.Size = new System.Drawing.Size(181, 30);
            this.checkAllInOne.TabIndex = 80;
            this.checkAllInOne.Text = "All In One File";
            this.formToolTip.SetToolTip(this.checkAllInOne, "When exporting to PDF all layouts will be saved in one file");
            this.checkAllInOne.UseVisualStyleBackColor = true;
            // 
            // textRange
            // 
            this.textRange.ForeColor = System.Drawing.SystemColors.ControlText;
            this.textRange.Location = new System.Drawing.Point(148, 72);
            this.textRange.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.textRange.Name = "textRange";
            this.textRange.Size = new System.Drawing.Size(249, 32);
            this.textRange.TabIndex = 70;
            this.formToolTip.SetToolTip(this.textRange, "Range of layouts to be printed");
            // 
            // radioRange
            // 
            this.radioRange.AutoSize = true;
            this.radioRange.Location = new System.Drawing.Point(11, 75);
            this.radioRange.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.radioRange.Name = "radioRange";
            this.radioRange.Size = new System.Drawing.Size(119, 30);
            this.radioRange.TabIndex = 60;
            this.radioRange.TabStop = true;
            this.radioRange.Text = "Range :";
            this.formToolTip.SetToolTip(this.radioRange, "Range of layouts to be printed");
            this.radioRange.UseVisualStyleBackColor = true;
            this.radioRange.CheckedChanged += new System.EventHandler(this.radioRange_CheckedChanged);
            // 
            // radioAll
            // 
            this.radioAll.AutoSize = true;
            this.radioAll.Location = new System.Drawing.Point(11, 31);
            this.radioAll.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.radioAll.Name = "radioAll";
            this.radioAll.Size = new System.Drawing.Size(201, 30);
            this.radioAll.TabIndex = 50;
            this.radioAll.Text = "Print All Layouts";
            this.formToolTip.SetToolTip(this.radioAll, "Print all available layouts");
            this.radioAll.UseVisualStyleBackColor = true;
            this.radioAll.CheckedChanged += new System.EventHandler(this.radioAll_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.comboPrinters);
            this.panel1.Controls.Add(this.butPrint);
            this.panel1.Controls.Add(this.butExit);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Location = new System.Drawing.Point(0, 682);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1231, 144);
            this.panel1.TabIndex = 6;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.comboLayouts);
            this.groupBox2.Controls.Add(this.butLeft);
            this.groupBox2.Controls.Add(this.butRight);
            this.groupBox2.Location = new System.Drawing.Point(5, 10);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.groupBox2.Size = new System.Drawing.Size(344, 131);
            this.groupBox2.TabIndex = 10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Active Layout";
            // 
            // butLeft
            // 
            this.butLeft.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butLeft.Image")));
            this.butLeft.Location = new System.Drawing.Point(11, 44);
            this.butLeft.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.butLeft.Name = "butLeft";
            this.butLeft.Size = new System.Drawing.Size(40, 40);
            this.butLeft.TabIndex = 20;
            this.formToolTip.SetToolTip(this.butLeft, "Show previous layout");
            this.butLeft.UseVisualStyleBackColor = true;
            this.butLeft.Click += new System.EventHandler(this.butLeft_Click);
            // 
            // butRight
            // 
            this.butRight.Image = ((System.Drawing.Image)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "butRight.Image")));
            this.butRight.Location = new System.Drawing.Point(296, 46);
            this.butRight.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.butRight.Name = "butRight";
            this.butRight.Size = new System.Drawing.Size(40, 39);
            this.butRight.TabIndex = 40;
            this.formToolTip.SetToolTip(this.butRight, "Show next layout");
            this.butRight.UseVisualStyleBackColor = true;
            this.butRight.Click += new System.EventHandler(this.butRight_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(787, 29);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 25);
            this.label1.TabIndex = 9;
            this.label1.Text = "Printer :";
            this.formToolTip.SetToolTip(this.label1, "Selected printer");
            // 
            // comboPrinters
            // 
            this.comboPrinters.FormattingEnabled = true;
            this.comboPrinters.Location = new System.Drawing.Point(884, 22);
            this.comboPrinters.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.comboPrinters.Name = "comboPrinters";
            this.comboPrinters.Size = new System.Drawing.Size(288, 33);
            this.comboPrinters.TabIndex = 90;
            this.formToolTip.SetToolTip(this.comboPrinters, "Selected printer");
            this.comboPrinters.SelectedIndexChanged += new System.EventHandler(this.comboPrinters_SelectedIndexChanged);
            // 
            // butPrint
            // 
            this.butPrint.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butPrint.Location = new System.Drawing.Point(884, 78);
            this.butPrint.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.butPrint.Name = "butPrint";
            this.butPrint.Size = new System.Drawing.Size(140, 48);
            this.butPrint.TabIndex = 100;
            this.butPrint.Text = "Print";
            this.formToolTip.SetToolTip(this.butPrint, "Print and exit dialog");
            this.butPrint.UseVisualStyleBackColor = true;
            this.butPrint.Click += new System.EventHandler(this.butPrint_Click);
            // 
            // butExit
            // 
            this.butExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butExit.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.butExit.Location = new System.Drawing.Point(1036, 78);
            this.butExit.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.butExit.Name = "butExit";
            this.butExit.Size = new System.Drawing.Size(140, 48);
            this.butExit.TabIndex = 110;
            this.butExit.Text = "Exit";
            this.formToolTip.SetToolTip(this.butExit, "Close dialog without printing");
            this.butExit.UseVisualStyleBackColor = true;
            this.butExit.Click += new System.EventHandler(this.butExit_Click);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1231, 682);
            this.panel2.TabIndex = 7;
            // 
            // frmLayoutPrintManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butExit;
            this.ClientSize = new System.Drawing.Size(1235, 831);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.MinimizeBox = false;
            this.Name = "frmLayoutPrintManager";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Layout Printing";
            this.Load += new System.EventHandler(this.frmLayoutPrintManager_Load);
            this.ResizeBegin += new System.EventHandler(this.frmLayoutPrintManager_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.frmLayoutPrintManager_ResizeEnd);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

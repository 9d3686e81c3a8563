namespace MiviTro.Professional.Dialogs
{
    partial class frmEditXproperty
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEditXproperty));
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textName = new System.Windows.Forms.TextBox();
            this.butCancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textZ = new System.Windows.Forms.TextBox();
            this.textY = new System.Windows.Forms.TextBox();
            this.textX = new System.Windows.Forms.TextBox();
            this.labZ = new System.Windows.Forms.Label();
            this.labY = new System.Windows.Forms.Label();
            this.labX = new System.Windows.Forms.Label();
            this.textstrValue = new System.Windows.Forms.TextBox();
            this.butOk = new System.Windows.Forms.Button();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(13, 25);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(182, 21);
            this.comboBox1.TabIndex = 0;
            this.formToolTip.SetToolTip(this.comboBox1, "Value type of xproperty");
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Type";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 49);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Name";
            // 
            // textName
            // 
            this.textName.Location = new System.Drawing.Point(13, 65);
            this.textName.Name = "textName";
            this.textName.Size = new System.Drawing.Size(182, 20);
            this.textName.TabIndex = 3;
            this.formToolTip.SetToolTip(this.textName, "Name of xproperty");
            // 
            // butCancel
            // 
            this.butCancel.AutoSize = true;
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCancel.Location = new System.Drawing.Point(125, 223);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(70, 25);
            this.butCancel.TabIndex = 4;
            this.butCancel.Text = "Cancel";
            this.butCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butCancel, "Cancel changes and exit dialog");
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textZ);
            this.groupBox1.Controls.Add(this.textY);
            this.groupBox1.Controls.Add(this.textX);
            this.groupBox1.Controls.Add(this.labZ);
            this.groupBox1.Controls.Add(this.labY);
            this.groupBox1.Controls.Add(this.labX);
            this.groupBox1.Controls.Add(this.textstrValue);
            this.groupBox1.Location = new System.Drawing.Point(3, 91);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(199, 129);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Property Value";
            // 
            // textZ
            // 
            this.textZ.Location = new System.Drawing.Point(30, 98);
            this.textZ.Name = "textZ";
            this.textZ.Size = new System.Drawing.Size(162, 20);
            this.textZ.TabIndex = 6;
            this.textZ.Text = "0.0";
            this.formToolTip.SetToolTip(this.textZ, "Z value of xproperty if point");
            // 
            // textY
            // 
            this.textY.Location = new System.Drawing.Point(30, 74);
            this.textY.Name = "textY";
            this.textY.Size = new System.Drawing.Size(162, 20);
            this.textY.TabIndex = 5;
            this.textY.Text = "0.0";
            this.formToolTip.SetToolTip(this.textY, "Y value of xproperty if point");
            // 
            // textX
            // 
            this.textX.Location = new System.Drawing.Point(30, 50);
            this.textX.Name = "textX";
            this.textX.Size = new System.Drawing.Size(162, 20);
            this.textX.TabIndex = 4;
            this.textX.Text = "0.0";
            this.formToolTip.SetToolTip(this.textX, "X value of xproperty if point");
            // 
            // labZ
            // 
            this.labZ.AutoSize = true;
            this.labZ.Location = new System.Drawing.Point(7, 101);
            this.labZ.Name = "labZ";
            this.labZ.Size = new System.Drawing.Size(17, 13);
            this.labZ.TabIndex = 3;
            this.labZ.Text = "Z:";
            this.formToolTip.SetToolTip(this.labZ, "Z value of xproperty if point");
            // 
            // labY
            // 
            this.labY.AutoSize = true;
            this.labY.Location = new System.Drawing.Point(7, 77);
            this.labY.Name = "labY";
            this.labY.Size = new System.Drawing.Size(17, 13);
            this.labY.TabIndex = 2;
            this.labY.Text = "Y:";
            this.formToolTip.SetToolTip(this.labY, "Y value of xproperty if point");
            // 
            // labX
            // 
            this.labX.AutoSize = true;
            this.labX.Location = new System.Drawing.Point(9, 53);
            this.labX.Name = "labX";
            this.labX.Size = new System.Drawing.Size(17, 13);
            this.labX.TabIndex = 1;
            this.labX.Text = "X:";
            this.formToolTip.SetToolTip(this.labX, "X value of xproperty if point");
            // 
            // textstrValue
            // 
            this.textstrValue.Location = new System.Drawing.Point(10, 20);
            this.textstrValue.Name = "textstrValue";
            this.textstrValue.Size = new System.Drawing.Size(182, 20);
            this.textstrValue.TabIndex = 0;
            this.formToolTip.SetToolTip(this.textstrValue, "Value of xproperty if not point");
            // 
            // butOk
            // 
            this.butOk.AutoSize = true;
            this.butOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butOk.Location = new System.Drawing.Point(49, 223);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(70, 25);
            this.butOk.TabIndex = 6;
            this.butOk.Text = "OK";
            this.formToolTip.SetToolTip(this.butOk, "Keep changes and exit dialog");
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.butOk_Click);
            // 
            // frmEditXproperty
            // 
            this.AcceptButton = this.butOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ClientSize = new System.Drawing.Size(210, 257);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.textName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmEditXproperty";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Xproperty";
            this.Load += new System.EventHandler(this.frmEditXproperty_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected System.Windows.Forms.ComboBox comboBox1;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.TextBox textName;
        protected System.Windows.Forms.Button butCancel;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.TextBox textZ;
        protected System.Windows.Forms.TextBox textY;
        protected System.Windows.Forms.TextBox textX;
        protected System.Windows.Forms.Label labZ;
        protected System.Windows.Forms.Label labY;
        protected System.Windows.Forms.Label labX;
        protected System.Windows.Forms.TextBox textstrValue;
        protected System.Windows.Forms.Button butOk;
        protected System.Windows.Forms.ToolTip formToolTip;
    }
}

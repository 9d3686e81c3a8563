using System;
namespace vdLineWeightComboBox
{
    internal partial class ListForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        internal System.Windows.Forms.ListBox MainlistBox;
        private System.Windows.Forms.ImageList imageList1;
        
        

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
            this.MainlistBox.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MainlistBox.Name = "MainlistBox";
            this.MainlistBox.Size = new System.Drawing.Size(272, 214);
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
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(272, 228);
            this.Controls.Add(this.MainlistBox);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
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

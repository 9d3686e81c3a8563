namespace vdFormsRes
{
    public class frmPassword : MiviTro.Professional.Dialogs.frmPassword
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

      public  frmPassword()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            this.SuspendLayout();
            // 
            // Ok
            // 
            this.formToolTip.SetToolTip(this.Ok, "Confirm password and exit dialog");
            // 
            // Cancel
            // 
            this.formToolTip.SetToolTip(this.Cancel, "Cancel action and exit dialog");
            // 
            // frmPassword
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(304, 87);
            this.Name = "frmPassword";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

namespace vdFormsRes
{
    public class frmInputText : MiviTro.Professional.Dialogs.frmInputText
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

       public  frmInputText()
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
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(135, 51);
            this.buttonOK.Text = "SI";
            this.formToolTip.SetToolTip(this.buttonOK, "Confirmar texto y salir");
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(211, 51);
            this.buttonCancel.Size = new System.Drawing.Size(81, 25);
            this.buttonCancel.Text = "Cancelar";
            this.formToolTip.SetToolTip(this.buttonCancel, "Descartar y salir");
            // 
            // frmInputText
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(304, 76);
            this.Name = "frmInputText";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

namespace vdFormsRes
{
    public class InsertBlockDialog : MiviTro.Professional.Dialogs.InsertBlockDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public InsertBlockDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        private void InsertBlockDialog_Load(object sender, System.EventArgs e)
        {
        }

        private void groupBox1_Enter(object sender, System.EventArgs e)
        {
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
            this.gBox1.SuspendLayout();
            this.gBox2.SuspendLayout();
            this.gBox3.SuspendLayout();
            this.gBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgblock)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.formToolTip.SetToolTip(this.comboBox1, "Block from Document to be inserted");
            // 
            // bOK
            // 
            this.formToolTip.SetToolTip(this.bOK, "Exit dialog and create new Insert object");
            // 
            // bCancel
            // 
            this.formToolTip.SetToolTip(this.bCancel, "Cancel changes and exit dialog");
            // 
            // rBlockFile1
            // 
            this.formToolTip.SetToolTip(this.rBlockFile1, "Insert block from Document");
            // 
            // rBlockFile2
            // 
            this.formToolTip.SetToolTip(this.rBlockFile2, "Insert block from file");
            // 
            // bSelect
            // 
            this.formToolTip.SetToolTip(this.bSelect, "Select file from disk to import");
            // 
            // txtInsX
            // 
            this.formToolTip.SetToolTip(this.txtInsX, "X value of insertion point");
            // 
            // label3
            // 
            this.formToolTip.SetToolTip(this.label3, "Z value of insertion point");
            // 
            // label2
            // 
            this.formToolTip.SetToolTip(this.label2, "Y value of insertion point");
            // 
            // label1
            // 
            this.formToolTip.SetToolTip(this.label1, "X value of insertion point");
            // 
            // label6
            // 
            this.formToolTip.SetToolTip(this.label6, "Z scale of insertion object");
            // 
            // label5
            // 
            this.formToolTip.SetToolTip(this.label5, "Y scale of insertion object");
            // 
            // label4
            // 
            this.formToolTip.SetToolTip(this.label4, "X scale of insertion object");
            // 
            // label7
            // 
            this.formToolTip.SetToolTip(this.label7, "The angle of rotation in degrees");
            // 
            // txtInsZ
            // 
            this.formToolTip.SetToolTip(this.txtInsZ, "Z value of insertion point");
            // 
            // txtInsY
            // 
            this.formToolTip.SetToolTip(this.txtInsY, "Y value of insertion point");
            // 
            // txtScaleZ
            // 
            this.formToolTip.SetToolTip(this.txtScaleZ, "Z scale of insertion object");
            // 
            // txtScaleY
            // 
            this.formToolTip.SetToolTip(this.txtScaleY, "Y scale of insertion object");
            // 
            // txtScaleX
            // 
            this.formToolTip.SetToolTip(this.txtScaleX, "X scale of insertion object");
            // 
            // textBox4
            // 
            this.formToolTip.SetToolTip(this.textBox4, "The angle of rotation in degrees");
            // 
            // chkSelect
            // 
            this.formToolTip.SetToolTip(this.chkSelect, "If checked all insert properties will be set by the user on screen");
            // 
            // imgblock
            // 
            this.formToolTip.SetToolTip(this.imgblock, "Preview of block");
            // 
            // checkInsPT
            // 
            this.formToolTip.SetToolTip(this.checkInsPT, "If checked insertion point will be set by the user on screen");
            // 
            // checkScale
            // 
            this.formToolTip.SetToolTip(this.checkScale, "If checked scale will be set by the user on screen");
            // 
            // checkRotation
            // 
            this.formToolTip.SetToolTip(this.checkRotation, "If checked rotaion will be set by the user on screen");
            // 
            // label8
            // 
            this.formToolTip.SetToolTip(this.label8, "Global attributes visibility settings");
            // 
            // comboAttributesMode
            // 
            this.formToolTip.SetToolTip(this.comboAttributesMode, "Global attributes visibility settings");
            // 
            // groupBox1
            // 
            this.groupBox1.Text = "Bloque";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // InsertBlockDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(559, 377);
            this.Name = "InsertBlockDialog";
            this.Text = "Insertar Bloque";
            this.Load += new System.EventHandler(this.InsertBlockDialog_Load);
            this.gBox1.ResumeLayout(false);
            this.gBox1.PerformLayout();
            this.gBox2.ResumeLayout(false);
            this.gBox2.PerformLayout();
            this.gBox3.ResumeLayout(false);
            this.gBox3.PerformLayout();
            this.gBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imgblock)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

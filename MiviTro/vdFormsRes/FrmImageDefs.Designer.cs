namespace vdFormsRes
{
    public class FrmImageDefs : MiviTro.Professional.Dialogs.FrmImageDefs
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

       public  FrmImageDefs()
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
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownActivePage)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonAttach
            // 
            this.buttonAttach.Location = new System.Drawing.Point(288, 301);
            this.buttonAttach.Text = "Adjuntar...";
            this.formToolTip.SetToolTip(this.buttonAttach, "Añadir nueva imagen desde fichero");
            // 
            // buttonDetach
            // 
            this.buttonDetach.Text = "Quitar";
            this.formToolTip.SetToolTip(this.buttonDetach, "Quitar la definición de imagen actual del documento");
            // 
            // textBoxPath
            // 
            this.formToolTip.SetToolTip(this.textBoxPath, "Directorio de la imagen seleccionada");
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Text = "Buscar...";
            this.formToolTip.SetToolTip(this.buttonBrowse, "Seleccionar imagen de archivo");
            // 
            // panelColor
            // 
            this.formToolTip.SetToolTip(this.panelColor, "El color de la imagen será transparente");
            // 
            // buttonColor
            // 
            this.buttonColor.Text = "Elegir...";
            this.formToolTip.SetToolTip(this.buttonColor, "Abrir seleccionar color");
            // 
            // label1
            // 
            this.label1.Size = new System.Drawing.Size(104, 13);
            this.label1.Text = "Directorio de imagen";
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(386, 471);
            this.buttonOK.Text = "SI";
            this.formToolTip.SetToolTip(this.buttonOK, "Aplicar cambios y salir");
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(462, 471);
            this.buttonCancel.Size = new System.Drawing.Size(79, 25);
            this.buttonCancel.Text = "Cancelar";
            this.formToolTip.SetToolTip(this.buttonCancel, "Descartar cambios y salir");
            // 
            // groupBox1
            // 
            this.groupBox1.Text = "Propiedades";
            // 
            // butEdit
            // 
            this.butEdit.Location = new System.Drawing.Point(369, 301);
            this.butEdit.Size = new System.Drawing.Size(96, 23);
            this.butEdit.Text = "Editar imagen";
            this.formToolTip.SetToolTip(this.butEdit, "Abrir dialogo de edición de imágenes");
            // 
            // checkBind
            // 
            this.checkBind.Size = new System.Drawing.Size(61, 17);
            this.checkBind.Text = "Enlazar";
            this.formToolTip.SetToolTip(this.checkBind, "enlazar mapa de bits de la imagen seleccionada");
            // 
            // lblCurrentPage
            // 
            this.lblCurrentPage.Size = new System.Drawing.Size(78, 13);
            this.lblCurrentPage.Text = "Página actual: ";
            this.formToolTip.SetToolTip(this.lblCurrentPage, "Cambiar la página visible de TIFF multipágina");
            this.formToolTip.SetToolTip(this.numericUpDownActivePage, "Cambiar la página visible de TIFF multipágina");
            // 
            // comboIterpolMd
            // 
            this.formToolTip.SetToolTip(this.comboIterpolMd, "El color de la imagen será transparente");
            // 
            // label3
            // 
            this.label3.Size = new System.Drawing.Size(112, 13);
            this.label3.Text = "Modo de interpolación";
            this.formToolTip.SetToolTip(this.label3, "Modo de interpolación usado parala imagenseleccionada");
            // 
            // label2
            // 
            this.label2.Size = new System.Drawing.Size(98, 13);
            this.label2.Text = "Color transparencia";
            this.formToolTip.SetToolTip(this.label2, "El color de la imagen será transparente");
            // 
            // FrmImageDefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(559, 508);
            this.Name = "FrmImageDefs";
            this.Text = "Gestión de imagenes";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownActivePage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

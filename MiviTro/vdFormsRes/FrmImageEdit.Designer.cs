namespace vdFormsRes
{
    public class FrmImageEdit : MiviTro.Professional.Dialogs.FrmImageEdit
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

      public  FrmImageEdit()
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
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).BeginInit();
            this.groupFlip.SuspendLayout();
            this.groupRotate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBrightness)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContrast)).BeginInit();
            this.groupColors.SuspendLayout();
            this.groupAdgustments.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaRed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaBlue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaGreen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaGreen)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // butExit
            // 
            this.butExit.Location = new System.Drawing.Point(127, 213);
            this.butExit.Size = new System.Drawing.Size(75, 25);
            this.butExit.Text = "Cancelar";
            this.formToolTip.SetToolTip(this.butExit, "Descartar cambios y salir");
            // 
            // butOk
            // 
            this.butOk.Location = new System.Drawing.Point(51, 213);
            this.butOk.Text = "SI";
            this.formToolTip.SetToolTip(this.butOk, "Aplicar cambios y salir");
            // 
            // checkGrayScale
            // 
            this.checkGrayScale.Size = new System.Drawing.Size(103, 17);
            this.checkGrayScale.Text = "Escala de grises";
            this.formToolTip.SetToolTip(this.checkGrayScale, "Aplicar efecto escala de grises");
            // 
            // labBrightness
            // 
            this.labBrightness.Size = new System.Drawing.Size(29, 13);
            this.labBrightness.Text = "Brillo";
            this.formToolTip.SetToolTip(this.labBrightness, "Brillo del mapa de bits");
            // 
            // trackBrightness
            // 
            this.formToolTip.SetToolTip(this.trackBrightness, "Brillo del mapa de bits");
            // 
            // labContrast
            // 
            this.labContrast.Size = new System.Drawing.Size(52, 13);
            this.labContrast.Text = "Contraste";
            this.formToolTip.SetToolTip(this.labContrast, "Contraste del mapa de bits");
            // 
            // trackContrast
            // 
            this.formToolTip.SetToolTip(this.trackContrast, "Contraste del mapa de bits");
            // 
            // checkSepia
            // 
            this.checkSepia.Location = new System.Drawing.Point(122, 267);
            this.formToolTip.SetToolTip(this.checkSepia, "Aplicar efecto sepia");
            // 
            // checkInvert
            // 
            this.checkInvert.Location = new System.Drawing.Point(190, 267);
            this.checkInvert.Size = new System.Drawing.Size(95, 17);
            this.checkInvert.Text = "Invertir colores";
            this.formToolTip.SetToolTip(this.checkInvert, "Invertir colores del mapa de bits");
            // 
            // groupFlip
            // 
            this.groupFlip.Text = "Voltear";
            // 
            // butFlipVertical
            // 
            this.formToolTip.SetToolTip(this.butFlipVertical, "Simetría vertical");
            // 
            // butFlipHorizontal
            // 
            this.formToolTip.SetToolTip(this.butFlipHorizontal, "FSimetría horizontal");
            // 
            // groupRotate
            // 
            this.groupRotate.Text = "Rotar";
            // 
            // butRotate180
            // 
            this.formToolTip.SetToolTip(this.butRotate180, "Rotar 180º");
            // 
            // butRotateCounterClockWise
            // 
            this.formToolTip.SetToolTip(this.butRotateCounterClockWise, "Rotar 90º sentido antihorario");
            // 
            // butRotate90clockwize
            // 
            this.formToolTip.SetToolTip(this.butRotate90clockwize, "Rotar 90º sentido horario");
            // 
            // numericUpDownBrightness
            // 
            this.numericUpDownBrightness.Maximum = new decimal(new int[] {
            150,
            0,
            0,
            0});
            this.numericUpDownBrightness.Minimum = new decimal(new int[] {
            150,
            0,
            0,
            -2147483648});
            this.formToolTip.SetToolTip(this.numericUpDownBrightness, "Brightness of bitmap");
            // 
            // numericUpDownContrast
            // 
            this.numericUpDownContrast.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.numericUpDownContrast.Minimum = new decimal(new int[] {
            90,
            0,
            0,
            -2147483648});
            this.formToolTip.SetToolTip(this.numericUpDownContrast, "Constrast of bitmap");
            // 
            // butResetBrightness
            // 
            this.formToolTip.SetToolTip(this.butResetBrightness, "Reset brightness to initial value");
            // 
            // butResetContrast
            // 
            this.formToolTip.SetToolTip(this.butResetContrast, "Reset contrast to initial value");
            // 
            // groupColors
            // 
            this.groupColors.Text = "Colores";
            // 
            // groupAdgustments
            // 
            this.groupAdgustments.Text = "Adjustes";
            // 
            // trackColorsRed
            // 
            this.formToolTip.SetToolTip(this.trackColorsRed, "Adicción de rojo al mapa de bits");
            // 
            // numericUpDownColorsRed
            // 
            this.formToolTip.SetToolTip(this.numericUpDownColorsRed, "Adicción de rojo al mapa de bits");
            // 
            // labColorsRed
            // 
            this.labColorsRed.Size = new System.Drawing.Size(29, 13);
            this.labColorsRed.Text = "Rojo";
            this.formToolTip.SetToolTip(this.labColorsRed, "Adicción de rojo al mapa de bits");
            // 
            // numericUpDownColorsGreen
            // 
            this.formToolTip.SetToolTip(this.numericUpDownColorsGreen, "Adicción de verde al mapa de bits");
            // 
            // labColorsGreen
            // 
            this.labColorsGreen.Size = new System.Drawing.Size(35, 13);
            this.labColorsGreen.Text = "Verde";
            this.formToolTip.SetToolTip(this.labColorsGreen, "Adicción de verde al mapa de bits");
            // 
            // trackColorsGreen
            // 
            this.formToolTip.SetToolTip(this.trackColorsGreen, "Adicción de verde al mapa de bits");
            // 
            // numericUpDownColorsBlue
            // 
            this.formToolTip.SetToolTip(this.numericUpDownColorsBlue, "Adicción de azul al mapa de bits");
            // 
            // labColorsBlue
            // 
            this.labColorsBlue.Size = new System.Drawing.Size(27, 13);
            this.labColorsBlue.Text = "Azul";
            this.formToolTip.SetToolTip(this.labColorsBlue, "Adicción de azul al mapa de bits");
            // 
            // trackColorsBlue
            // 
            this.formToolTip.SetToolTip(this.trackColorsBlue, "Adicción de azul al mapa de bits");
            // 
            // numericUpDownGammaRed
            // 
            this.formToolTip.SetToolTip(this.numericUpDownGammaRed, "Valor Gamma rojo");
            // 
            // labGammaRed
            // 
            this.labGammaRed.Size = new System.Drawing.Size(68, 13);
            this.labGammaRed.Text = "Rojo Gamma";
            this.formToolTip.SetToolTip(this.labGammaRed, "Valor Gamma rojo");
            // 
            // trackGammaRed
            // 
            this.formToolTip.SetToolTip(this.trackGammaRed, "Valor Gamma rojo");
            // 
            // numericUpDownGammaBlue
            // 
            this.formToolTip.SetToolTip(this.numericUpDownGammaBlue, "Valor Gamma azul");
            // 
            // labGammaBlue
            // 
            this.labGammaBlue.Size = new System.Drawing.Size(66, 13);
            this.labGammaBlue.Text = "Azul Gamma";
            this.formToolTip.SetToolTip(this.labGammaBlue, "Valor Gamma azul");
            // 
            // trackGammaBlue
            // 
            this.formToolTip.SetToolTip(this.trackGammaBlue, "Valor Gamma azul");
            // 
            // numericUpDownGammaGreen
            // 
            this.formToolTip.SetToolTip(this.numericUpDownGammaGreen, "Valor Gamma verde");
            // 
            // labGammaGreen
            // 
            this.labGammaGreen.Size = new System.Drawing.Size(74, 13);
            this.labGammaGreen.Text = "Verde Gamma";
            this.formToolTip.SetToolTip(this.labGammaGreen, "Valor Gamma verde");
            // 
            // trackGammaGreen
            // 
            this.formToolTip.SetToolTip(this.trackGammaGreen, "Valor Gamma verde");
            // 
            // butExport
            // 
            this.butExport.Location = new System.Drawing.Point(356, 261);
            this.butExport.Size = new System.Drawing.Size(115, 23);
            this.butExport.Text = "Exportar Imagen";
            this.formToolTip.SetToolTip(this.butExport, "Exportar imacen actual a fichero");
            // 
            // FrmImageEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(490, 549);
            this.Name = "FrmImageEdit";
            this.Text = "Editar imagen";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackContrast)).EndInit();
            this.groupFlip.ResumeLayout(false);
            this.groupRotate.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownBrightness)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownContrast)).EndInit();
            this.groupColors.ResumeLayout(false);
            this.groupColors.PerformLayout();
            this.groupAdgustments.ResumeLayout(false);
            this.groupAdgustments.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownColorsBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackColorsBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaRed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaBlue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaGreen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackGammaGreen)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

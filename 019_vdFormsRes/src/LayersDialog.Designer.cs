namespace vdFormsRes
{
    public class LayersDialog : MiviTro.Professional.Dialogs.LayersDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

      public  LayersDialog()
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayersDialog));
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // NewLayer
            // 
            this.NewLayer.Text = "Nueva";
            this.formToolTip.SetToolTip(this.NewLayer, "Crea una nueva capa con el nombre dado");
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.Images.SetKeyName(0, "DeleteHS.png");
            this.imageList1.Images.SetKeyName(1, "LineColorHS.png");
            this.imageList1.Images.SetKeyName(2, "OK.bmp");
            this.imageList1.Images.SetKeyName(3, "304.bmp");
            this.imageList1.Images.SetKeyName(4, "305.bmp");
            this.imageList1.Images.SetKeyName(5, "306.bmp");
            this.imageList1.Images.SetKeyName(6, "307.bmp");
            this.imageList1.Images.SetKeyName(7, "DocumentHS-on.png");
            this.imageList1.Images.SetKeyName(8, "DocumentHS-off.png");
            this.imageList1.Images.SetKeyName(9, "ok.png");
            this.imageList1.Images.SetKeyName(10, "On.png");
            this.imageList1.Images.SetKeyName(11, "Off.png");
            this.imageList1.Images.SetKeyName(12, "blue_snow.ico");
            this.imageList1.Images.SetKeyName(13, "lamp_active.ico");
            this.imageList1.Images.SetKeyName(14, "lamp_inactive.ico");
            this.imageList1.Images.SetKeyName(15, "Lock Lock-01.ico");
            this.imageList1.Images.SetKeyName(16, "Lock Unlock-01.ico");
            this.imageList1.Images.SetKeyName(17, "sun.ico");
            this.imageList1.Images.SetKeyName(18, "cancel.png");
            this.imageList1.Images.SetKeyName(19, "layers_filter_01.png");
            this.imageList1.Images.SetKeyName(20, "layers_filter_02.png");
            this.imageList1.Images.SetKeyName(21, "layers_filter_03.png");
            this.imageList1.Images.SetKeyName(22, "printer.ico");
            this.imageList1.Images.SetKeyName(23, "printer-not.ico");
            // 
            // Delete
            // 
            this.Delete.Text = "Borrar";
            this.formToolTip.SetToolTip(this.Delete, "Borra las capas seleccionadas");
            // 
            // Current
            // 
            this.Current.Text = "En curso";
            this.formToolTip.SetToolTip(this.Current, "Pone en curso la capa seleccionada");
            // 
            // LayerName
            // 
            this.formToolTip.SetToolTip(this.LayerName, "Introducir nombre para nueva capa");
            // 
            // Cancel
            // 
            this.Cancel.Text = "Cancelar";
            this.formToolTip.SetToolTip(this.Cancel, "Cancela los cambios y cierra el diálogo");
            // 
            // Ok
            // 
            this.Ok.Text = "Aceptar";
            this.Ok.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.Ok, "Acepta los cambios y cierra el diálogo");
            // 
            // butSelectAll
            // 
            this.butSelectAll.Text = "Sel. Todo";
            this.formToolTip.SetToolTip(this.butSelectAll, "Selecciona todas las capas");
            // 
            // butDeselectAll
            // 
            this.butDeselectAll.Text = "Limpia";
            this.formToolTip.SetToolTip(this.butDeselectAll, "quita la selección");
            // 
            // butFilters
            // 
            this.formToolTip.SetToolTip(this.butFilters, "Show/Hide layer filters");
            // 
            // treeFilters
            // 
            this.treeFilters.LineColor = System.Drawing.Color.Black;
            // 
            // textSearch
            // 
            this.formToolTip.SetToolTip(this.textSearch, "Buscar capas por nombre");
            // 
            // LayersDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(868, 466);
            this.Name = "LayersDialog";
            this.Text = "Capas";
            this.Controls.SetChildIndex(this.splitContainer1, 0);
            this.Controls.SetChildIndex(this.butFilters, 0);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}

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
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "imageList1.ImageStream")));
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 0, "DeleteHS.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 1, "LineColorHS.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 2, "OK.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 3, "304.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 4, "305.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 5, "306.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 6, "307.bmp");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 7, "DocumentHS-on.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 8, "DocumentHS-off.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 9, "ok.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 10, "On.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 11, "Off.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 12, "blue_snow.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 13, "lamp_active.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 14, "lamp_inactive.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 15, "Lock Lock-01.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 16, "Lock Unlock-01.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 17, "sun.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 18, "cancel.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 19, "layers_filter_01.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 20, "layers_filter_02.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 21, "layers_filter_03.png");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 22, "printer.ico");
            MiviTro.Serialize.vdResourceManager.SetImageKey(this.imageList1, 23, "printer-not.ico");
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

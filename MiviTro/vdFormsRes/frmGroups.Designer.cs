namespace vdFormsRes
{
    public class frmGroups : MiviTro.Professional.Dialogs.frmGroups
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public frmGroups()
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
            this.groupCreate.SuspendLayout();
            this.SuspendLayout();
            // 
            // butClose
            // 
            this.butClose.Text = "Cerrar";
            this.formToolTip.SetToolTip(this.butClose, "Salir");
            // 
            // groupCreate
            // 
            this.groupCreate.Text = "Propiedades del grupo";
            // 
            // labDescription
            // 
            this.labDescription.Size = new System.Drawing.Size(63, 13);
            this.labDescription.Text = "Descripción";
            this.formToolTip.SetToolTip(this.labDescription, "Descripción del grupo");
            // 
            // labName
            // 
            this.labName.Size = new System.Drawing.Size(44, 13);
            this.labName.Text = "Nombre";
            this.formToolTip.SetToolTip(this.labName, "Nombre del grupo");
            // 
            // textDescription
            // 
            this.formToolTip.SetToolTip(this.textDescription, "Descripción del grupo");
            // 
            // textName
            // 
            this.formToolTip.SetToolTip(this.textName, "Nombre del grupo");
            // 
            // butCreate
            // 
            this.butCreate.Location = new System.Drawing.Point(108, 93);
            this.butCreate.Size = new System.Drawing.Size(92, 23);
            this.butCreate.Text = "Nuevo";
            this.formToolTip.SetToolTip(this.butCreate, "Crear un nuevo grupo");
            // 
            // checkSelectable
            // 
            this.checkSelectable.Size = new System.Drawing.Size(93, 17);
            this.checkSelectable.Text = "Seleccionable";
            this.formToolTip.SetToolTip(this.checkSelectable, "Si está marcado el grupo puede ser seleccionado");
            // 
            // butEdit
            // 
            this.butEdit.Location = new System.Drawing.Point(320, 141);
            this.butEdit.Size = new System.Drawing.Size(134, 23);
            this.butEdit.Text = "Aplicar propiedades";
            this.formToolTip.SetToolTip(this.butEdit, "Aplicar las propiedades de grupo al grupo seleccionado");
            // 
            // butDelete
            // 
            this.butDelete.Text = "Borrar";
            this.formToolTip.SetToolTip(this.butDelete, "Borrar el grupo seleccionado");
            // 
            // butAdd
            // 
            this.butAdd.Location = new System.Drawing.Point(205, 141);
            this.butAdd.Size = new System.Drawing.Size(109, 23);
            this.butAdd.Text = "Editar Entidades";
            this.formToolTip.SetToolTip(this.butAdd, "Cambiar las entidades de grupo en pantalla");
            // 
            // IgnoreCheck
            // 
            this.IgnoreCheck.Size = new System.Drawing.Size(94, 17);
            this.IgnoreCheck.Text = "Ignorar grupos";
            this.formToolTip.SetToolTip(this.IgnoreCheck, "Los grupos del documento no son seleccionables");
            // 
            // frmGroups
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(547, 341);
            this.Name = "frmGroups";
            this.Text = "Grupos";
            this.groupCreate.ResumeLayout(false);
            this.groupCreate.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

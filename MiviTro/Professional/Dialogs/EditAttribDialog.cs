/*
 * Lets the user edit the value strings of a block reference's attributes in a grid with three
 * columns: the tag (read-only), the value (editable), and a hidden column holding the attribute
 * object itself. Show binds the document, active action control and insert, then LoadDialog
 * rebuilds the grid from the insert before the dialog is shown modally. On OK, GridSave writes
 * each row's value back to the attribute stored in that row, refreshes it, then refreshes the
 * insert. Reset, and a resize while the grid has no columns, rebuild the grid from the insert's
 * current attributes. The dialog size after each Show is kept in a static field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections;
using System.Drawing.Design;

namespace MiviTro.Professional.Dialogs
{
    /// <summary>
    /// <para>Class to represent a dialog that allows the user to edit the attributes of a block (vdInsert object).</para>
    /// 
    /// <para>Required namespaces : MiviTro.Professional.Dialogs</para>
    /// </summary>
    [System.Security.Permissions.UIPermissionAttribute(System.Security.Permissions.SecurityAction.Assert, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Assert, Name = "FullTrust")]
    public class EditAttribDialog : System.Windows.Forms.Form
    {
        #region "fields"
        /// <summary>
        /// Set by InitializeExtra on each Show; mInsert is the source read by GridFill and
        /// LoadDialog and the target refreshed by GridSave.
        /// </summary>
        MiviTro.Professional.vdObjects.vdDocument mDocument;
        MiviTro.Professional.vdFigures.vdInsert mInsert;
        System.Windows.Forms.Control mParentControl;
        /// <summary>
        /// Static, so the size recorded after a Show outlives the instance; it stays -1,-1 until
        /// the first Show records one.
        /// </summary>
        private static System.Drawing.Size mvdFormSize = new System.Drawing.Size(-1, -1);
        #endregion
        #region "defaults"
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label lblBlockName;
        protected System.Windows.Forms.DataGridView dataGVTags;
        protected System.Windows.Forms.Button bCancel;
        protected System.Windows.Forms.Button bOK;
        protected System.Windows.Forms.Button bReset;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.ToolTip formToolTip;
        public EditAttribDialog()
        {
            //you can initialize something before call dialog InitializeComponent()
            InitializeComponent();

            // Images are assigned after InitializeComponent because the buttons are only created
            // inside it.
            bCancel.Image = Resources.ResourcesEx.cancel;
            bReset.Image = Resources.ResourcesEx.reset;
            bOK.Image = Resources.ResourcesEx.accept;
        }
        #endregion
        #region "private class functions"

        /// <summary>
        /// Must run before LoadDialog, since LoadDialog and GridFill read mInsert.
        /// </summary>
        private void InitializeExtra(MiviTro.Professional.vdObjects.vdDocument Document, System.Windows.Forms.Control parent, MiviTro.Professional.vdFigures.vdInsert ins)
        {
            this.mDocument = Document;
            this.mParentControl = parent;
            this.mInsert = ins;

        }
        #endregion
        #region "public interface functions"
        /// <summary>
        /// Shows EditAttribDialog UI to the screen.
        /// </summary>
        /// <param name="Document">vdDocument object</param>
        /// <param name="ins">Specifies the figure that context menu will edit.</param>
        static public System.Windows.Forms.DialogResult Show(MiviTro.Professional.vdObjects.vdDocument Document, MiviTro.Professional.vdFigures.vdInsert ins)
        {
            // The dialog instance comes from FenberelDialogs for this document. It is filled fresh on
            // each Show through InitializeExtra and LoadDialog.
            EditAttribDialog dlg = FenberelDialogs.getDialogRes(typeof(EditAttribDialog), Document) as EditAttribDialog;
            dlg.InitializeExtra(Document, Document.ActiveActionControl, ins);
            dlg.LoadDialog();
            System.Windows.Forms.DialogResult dlgres = FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl);
            // Recorded after the modal call returns, whatever the result, so it keeps any resizing
            // the user did.
            vdFormSize = new System.Drawing.Size(dlg.Width, dlg.Height);
            return dlgres;
        }
        /// <summary>
        /// Adds one row per attribute not marked Deleted, in collection order, with the attribute
        /// object in the hidden third column so GridSave can write back by row. For example,
        /// attributes A (live), B (deleted) and C (live) give two rows, A then C. With a null
        /// mInsert the grid is left empty.
        /// </summary>
        private void GridFill()
        {
            if (this.mInsert == null) return;
            foreach (MiviTro.Professional.vdFigures.vdAttrib at in mInsert.Attributes)
            {
                if (at.Deleted)
                    continue;
                string val = @at.ValueString;
                string tag = @at.TagString;
                this.dataGVTags.Rows.Add(new object[] { tag, val, at });
            }
            // Fixed widths are set after filling and autosizing is turned off, so the Fill mode
            // from GridInitialize no longer stretches the columns.
            this.dataGVTags.Columns[1].Width = 140;
            this.dataGVTags.Columns[0].Width = 140;
            this.dataGVTags.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.None;
        }

        /// <summary>
        /// Expects an empty column collection: setting ColumnCount to 3 creates the tag, value and
        /// item columns that the other methods index by position 0, 1 and 2.
        /// </summary>
        private void GridInitialize()
        {

            this.dataGVTags.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGVTags.ColumnCount = 3;
            this.dataGVTags.AllowUserToAddRows = false;
            this.dataGVTags.AllowUserToAddRows = false;
            this.dataGVTags.AllowUserToDeleteRows = false;
            this.dataGVTags.AllowUserToOrderColumns = false;
            // Tag cells are read-only, so only the value column can be edited.
            this.dataGVTags.Columns[0].ReadOnly = true;
            // the styles keep their fonts for the dialog's life
            this.dataGVTags.Columns[0].DefaultCellStyle.Font = new Font(this.dataGVTags.DefaultCellStyle.Font.FontFamily, 8, FontStyle.Bold);
            this.dataGVTags.ColumnHeadersDefaultCellStyle.Font = new Font(this.dataGVTags.DefaultCellStyle.Font.FontFamily, 9, FontStyle.Bold);

            this.dataGVTags.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGVTags.MultiSelect = false;
            this.dataGVTags.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.None;
            this.dataGVTags.AllowUserToResizeColumns = true;
            this.dataGVTags.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGVTags.AllowUserToResizeRows = false;
            this.dataGVTags.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGVTags.RowHeadersVisible = false;
            this.dataGVTags.Columns[0].Name = GlobalizedDictionary.Dictionary["Tag"];
            this.dataGVTags.Columns[1].Name = GlobalizedDictionary.Dictionary["Value"];
            // The hidden item column carries each row's vdAttrib reference for GridSave.
            this.dataGVTags.Columns[2].Name = "item";
            this.dataGVTags.Columns[2].Visible = false;
        }
        private void bOK_Click(object sender, System.EventArgs e)
        {
            GridSave();
            Close();
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        /// <summary>
        /// Walks every row by index; a null value cell becomes an empty string. Each attribute is
        /// updated and invalidated before the insert, so the insert is refreshed after all its
        /// attributes have changed.
        /// </summary>
        private void GridSave()
        {
            for (int i = 0; i < this.dataGVTags.RowCount; i++)
            {

                MiviTro.Professional.vdFigures.vdAttrib attrib = (MiviTro.Professional.vdFigures.vdAttrib)dataGVTags[2, i].Value;
                if (dataGVTags[1, i].Value != null)
                {
                    attrib.ValueString = dataGVTags[1, i].Value.ToString();
                }
                else
                {
                    attrib.ValueString = "";
                }
                attrib.Update();
                attrib.Invalidate();
            }
            mInsert.Update();
            mInsert.Invalidate();

            // Both rows and columns are cleared; if the grid is then resized with no columns, the
            // Resize handler rebuilds it from the insert.
            dataGVTags.Rows.Clear();
            dataGVTags.Columns.Clear();

        }
        private void dataGVTags_CellClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Only a click on a tag cell in a data row counts; the header row has index -1. The
            // current cell moves to the editable value cell in the same row.
            if ((e.ColumnIndex == 0) && (e.RowIndex > -1))
            {
                this.dataGVTags.CurrentCell = this.dataGVTags[1, e.RowIndex];
                this.dataGVTags.Rows[e.RowIndex].Selected = true;
            }
        }
        private void bCancel_Click(object sender, System.EventArgs e)
        {
            Close();
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Shows the insert's block name, then clears rows and columns so GridInitialize starts
        /// from an empty grid before GridFill adds the rows.
        /// </summary>
        private void LoadDialog()
        {
            ToolTip tooltip = new ToolTip();
            tooltip.SetToolTip(this.bReset, "Set original values");

            this.lblBlockName.Text = mInsert.Block.Name;

            dataGVTags.Rows.Clear();
            dataGVTags.Columns.Clear();
            GridInitialize();
            GridFill();
        }

        /// <summary>
        /// Discards unsaved edits by rebuilding the grid from the values the insert's attributes
        /// currently hold.
        /// </summary>
        private void bReset_Click(object sender, System.EventArgs e)
        {
            dataGVTags.Rows.Clear();
            dataGVTags.Columns.Clear();
            GridInitialize();
            GridFill();
        }

        private void dataGVTags_Resize(object sender, System.EventArgs e)
        {

            // Rebuilds the grid when it has no columns, so that column 1 exists for the width line
            // below.
            if (dataGVTags.Columns.Count == 0)
            {
                dataGVTags.Rows.Clear();
                dataGVTags.Columns.Clear();
                GridInitialize();
                GridFill();
            }
            // The value column takes the form width minus 55 and minus the tag column's 140; a
            // form 460 wide gives it 265.
            dataGVTags.Columns[1].Width = this.Width - 55 - 140;
        }

        #endregion
        #region "properties"
        /// <summary>
        /// Get-Set the size of the Dialog.
        /// </summary>
        static public System.Drawing.Size vdFormSize
        {
            // Shared by every instance; Show writes it each time the dialog closes.
            get { return MiviTro.Professional.Dialogs.EditAttribDialog.mvdFormSize; }
            set { MiviTro.Professional.Dialogs.EditAttribDialog.mvdFormSize = value; }
        }
        #endregion
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns formToolTip, before the base form
            // disposes its controls.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAttribDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.lblBlockName = new System.Windows.Forms.Label();
            this.dataGVTags = new System.Windows.Forms.DataGridView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.bCancel = new System.Windows.Forms.Button();
            this.bReset = new System.Windows.Forms.Button();
            this.bOK = new System.Windows.Forms.Button();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGVTags)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, -1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(71, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Block Name :";
            // 
            // lblBlockName
            // 
            this.lblBlockName.AutoSize = true;
            this.lblBlockName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.lblBlockName.Location = new System.Drawing.Point(83, -3);
            this.lblBlockName.Name = "lblBlockName";
            this.lblBlockName.Size = new System.Drawing.Size(10, 15);
            this.lblBlockName.TabIndex = 1;
            this.lblBlockName.Text = " ";
            // 
            // dataGVTags
            // 
            this.dataGVTags.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGVTags.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGVTags.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGVTags.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGVTags.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.dataGVTags.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGVTags.Location = new System.Drawing.Point(6, 19);
            this.dataGVTags.Name = "dataGVTags";
            this.dataGVTags.Size = new System.Drawing.Size(408, 444);
            this.dataGVTags.TabIndex = 10;
            this.dataGVTags.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGVTags_CellClick);
            this.dataGVTags.Resize += new System.EventHandler(this.dataGVTags_Resize);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.lblBlockName);
            this.groupBox1.Controls.Add(this.dataGVTags);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(420, 469);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.AutoSize = true;
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.bCancel.Location = new System.Drawing.Point(356, 485);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(70, 25);
            this.bCancel.TabIndex = 40;
            this.bCancel.Text = "Cancel";
            this.bCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.bCancel, "Cancel changes and exit dialog");
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
            // 
            // bReset
            // 
            this.bReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bReset.AutoSize = true;
            this.bReset.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bReset.Location = new System.Drawing.Point(204, 485);
            this.bReset.Name = "bReset";
            this.bReset.Size = new System.Drawing.Size(70, 23);
            this.bReset.TabIndex = 20;
            this.bReset.Text = "Reset";
            this.bReset.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.bReset, "Reset all changes");
            this.bReset.UseVisualStyleBackColor = true;
            this.bReset.Click += new System.EventHandler(this.bReset_Click);
            // 
            // bOK
            // 
            this.bOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.bOK.AutoSize = true;
            this.bOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bOK.Location = new System.Drawing.Point(280, 485);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(70, 25);
            this.bOK.TabIndex = 30;
            this.bOK.Text = "OK";
            this.formToolTip.SetToolTip(this.bOK, "Keep changes and exit dialog");
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // EditAttribDialog
            // 
            this.AcceptButton = this.bOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(444, 522);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.bReset);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOK);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(325, 280);
            this.Name = "EditAttribDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Attributes";
            ((System.ComponentModel.ISupportInitialize)(this.dataGVTags)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

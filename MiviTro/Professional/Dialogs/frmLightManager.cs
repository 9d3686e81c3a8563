/*
 * A modal dialog that lists the document's lights, lets the user add lights, mark them removed and
 * edit the selected one in a property grid. Show binds the document, fills the list and opens an
 * undo group, then redisplays the form until it closes with OK or Cancel. Closing the form ends
 * the undo group, and on Cancel it undoes that group, reverting every change made while the dialog
 * was open. The selected row is kept in a static index, so it persists between openings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections ;
using MiviTro.Professional.vdObjects;
using MiviTro.Generics;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Utilities;
using System.Security.Permissions;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>
	/// current light manager dialog.
	/// </summary>
    [UIPermission(SecurityAction.Assert, Window= UIPermissionWindow.AllWindows)]
    [PermissionSetAttribute(SecurityAction.Assert,Name="FullTrust")]
	public class frmLightManager : System.Windows.Forms.Form
	{
		//**************************************************************************
		#region Window Construction des
		//**************************************************************************
		static Size mvdFormSize=new Size(-1, -1);
		/// <summary>
		/// Set by InitializeExtra; FillCombo and LoadDialog dereference it, so it must be assigned
		/// before either runs.
		/// </summary>
		private vdObjects.vdDocument mDocument;
		private IContainer components;
        protected Button butAdd;
        protected Button butRemove;
        protected Button butOk;
        protected Button butCancel;
        protected PropertyGrid vdPropertyGrid1;
        protected ListBox listLights;
		/// <summary>
		/// initializes the light manager form.
		/// </summary>
		public frmLightManager()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            
			//
			// Set the button images
			//
			this.butAdd.Image = MiviTro.Professional.Resources.ResourcesEx.add;
			this.butRemove.Image = MiviTro.Professional.Resources.ResourcesEx.erase;
			this.butOk.Image = MiviTro.Professional.Resources.ResourcesEx.accept;
			this.butCancel.Image = MiviTro.Professional.Resources.ResourcesEx.cancel;
		}
		private void InitializeExtra(vdDocument doc)
		{
			this.mDocument=doc;
		}
        private void FixFormWithLight(vdLight light)
        {
            vdPropertyGrid1.SelectedObject=light ;
        }
		/// <summary>
		/// Rebuilds the list and reselects the row at the static index; an out-of-range index such
		/// as -1 or Count falls back to row 0.
		/// </summary>
		private void FillCombo()
		{
			this.listLights.Items.Clear();
            // The default light is listed explicitly, before the loop over the document's lights.
            this.listLights.Items.Add(this.mDocument.Lights.Default.Name );
			foreach(vdLight light in this.mDocument.Lights)
			{
				if (light.Deleted == true)
					continue;
				this.listLights.Items.Add(light.Name);
			}
			if (mcombolightsindex < 0 || mcombolightsindex >= this.listLights.Items.Count)
				mcombolightsindex = 0;
			this.listLights.SelectedIndex =mcombolightsindex;
			// The selected light is resolved by its displayed name, so names act as keys here.
			this.mSelectedLight =this.mDocument.Lights.FindName( this.listLights.Items[mcombolightsindex].ToString());
            FixFormWithLight(this.mSelectedLight);
		}

		private void LoadDialog()
		{
			FillCombo();
			// Opens an undo group with recording forced on just for this call; PopEnable then
			// restores the previous recording state.
			this.mDocument.UndoHistory.PushEnable(true);
			this.mDocument.UndoHistory.StoreUndoGroup(true);
			this.mDocument.UndoHistory.PopEnable();
		}
		private void frmLightManager_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			this.mDocument.UndoHistory.PushEnable(true);
			// Closes the group opened in LoadDialog, so everything done in the dialog forms one
			// undo step.
			this.mDocument.UndoHistory.StoreUndoGroup(false);
			this.mDocument.UndoHistory.PopEnable();
			if (this.DialogResult ==DialogResult.Cancel)
				this.mDocument.UndoHistory.Undo();
		}
		private void butOk_Click(object sender, System.EventArgs e)
		{
			// if ok button is pressed close the form.
			this.DialogResult= DialogResult.OK;
			this.Close();
		}
		private void butCancel_Click(object sender, System.EventArgs e)
		{
			// if cancel button is pressed close the form.
			this.DialogResult= DialogResult.Cancel;
			this.Close();
		}
		private  vdLight mSelectedLight;
		private void butAdd_Click(object sender, System.EventArgs e)
		{

			// get the name of the light
			string name =frmInputText.Show ("Add Light", "Light Name:", "Light"+ this.mDocument.Lights.Count.ToString(), this);
			// check if the user has typed a name
			if(name!="")
			{
				// first check if the name exists 
				vdLight light =mDocument.Lights.FindName(name);
				// if the name not exist then create the new light
				if (light==null)
				{
					vdLight camera =mDocument.Lights.Add(name);
					mcombolightsindex=this.listLights.Items .Count ;
					FillCombo();
				}
				else
					// if user delete this light then this light exist in document but marked as deleted item
				{
					// Typing the name of a removed light revives it instead of creating a second
					// light with the same name.
					if (light.Deleted ==true)
					{
						light.Deleted =false;
						FillCombo();
					}
					else
						MessageBox.Show(GlobalizedDictionary.Dictionary["Name Already Exists"]);
				}
			}
			else
				MessageBox.Show(GlobalizedDictionary.Dictionary["Please Type a name for the Light"]);
		}
		private void butRemove_Click(object sender, System.EventArgs e)
		{
			string name =this.listLights.SelectedItem.ToString();
			// check if a light is selected
			if(name!="")
			{
				vdLight light =mDocument.Lights.FindName(name);
				// The default light cannot be removed; other lights are only flagged Deleted, so
				// Cancel's undo or a later Add with the same name can bring them back.
				if (light==this.mDocument.Lights.Default)
                    MessageBox.Show(GlobalizedDictionary.Dictionary["Cannot Delete Default Light"]);
                else if (light!=null)
                    // if user delete a light then the light is marked as deleted
                    light.Deleted =true;
                else
                    MessageBox.Show(GlobalizedDictionary.Dictionary["Light Does Not Exist"]);
			}
			else
				MessageBox.Show(GlobalizedDictionary.Dictionary["Please Select a Light"]);
			// The index is decremented in every branch; from 0 it becomes -1, which FillCombo
			// resets to row 0.
			mcombolightsindex=mcombolightsindex-1;
			FillCombo();
		}
		private void listLights_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Keeps the static index in step with the user's choice; the grid changes only when
			// the name resolves to a light.
			mcombolightsindex=this.listLights.SelectedIndex;
			vdLight camera =mDocument.Lights.FindName( this.listLights.SelectedItem.ToString());
			if (camera!=null)
			{
				this.mSelectedLight=camera;
                FixFormWithLight(camera);
			}
		}
		/// <summary>
		/// static function that used to start the light manager form.
		/// </summary>
		/// <param name="Document">the parent document of this form</param>
		static public bool Show(vdDocument Document)
		{
			frmLightManager dlg=FenberelDialogs.getDialogRes(typeof(frmLightManager), Document) as frmLightManager ;
			dlg.InitializeExtra(Document);
			dlg.LoadDialog();
			DialogResult result=DialogResult.None;
			// Any result other than OK or Cancel, such as None, shows the same dialog again.
			do
			{
				FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl );
				result=dlg .DialogResult ;
			}while (result !=DialogResult.Cancel &&  result !=DialogResult.OK  );
			// The drawing is refreshed only when changes are kept.
			if (result ==DialogResult.OK )
				Document.Redraw(false);
			// Records the final size in the static property.
			frmLightManager.vdFormSize=new Size(dlg.Width, dlg.Height);
			return result ==DialogResult.OK ;

		}

		/// <summary>
		/// Shared by every instance.
		/// </summary>
		static int mcombolightsindex=-1;
		/// <summary>
		/// holds the window size.
		/// </summary>
		static public Size vdFormSize
		{
			get
			{
				return mvdFormSize;
			}
			set
			{
				mvdFormSize=value;
			}
		}
		/// <summary>
		/// used by designer.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container owns the tooltip, so disposing it releases that too.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

        protected ToolTip formToolTip;
        /// <summary>
        /// Both butCancel.DialogResult and CancelButton are set, so Esc and the Cancel button both
        /// close with Cancel and trigger the undo in the FormClosed handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MiviTro.Professional.Dialogs.frmLightManager));
            this.butAdd = new System.Windows.Forms.Button();
            this.butRemove = new System.Windows.Forms.Button();
            this.butOk = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.vdPropertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.listLights = new System.Windows.Forms.ListBox();
            this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // butAdd
            // 
            this.butAdd.AutoSize = true;
            this.butAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butAdd.Location = new System.Drawing.Point(12, 12);
            this.butAdd.Name = "butAdd";
            this.butAdd.Size = new System.Drawing.Size(70, 23);
            this.butAdd.TabIndex = 1;
            this.butAdd.Text = "Add";
            this.formToolTip.SetToolTip(this.butAdd, "Add new light");
            this.butAdd.UseVisualStyleBackColor = true;
            this.butAdd.Click += new System.EventHandler(this.butAdd_Click);
            // 
            // butRemove
            // 
            this.butRemove.AutoSize = true;
            this.butRemove.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.butRemove.Location = new System.Drawing.Point(88, 12);
            this.butRemove.Name = "butRemove";
            this.butRemove.Size = new System.Drawing.Size(70, 23);
            this.butRemove.TabIndex = 2;
            this.butRemove.Text = "Remove";
            this.butRemove.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butRemove, "Remove selected light");
            this.butRemove.UseVisualStyleBackColor = true;
            this.butRemove.Click += new System.EventHandler(this.butRemove_Click);
            this.butOk.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            // 
            // butOk
            // 
            this.butOk.AutoSize = true;
            this.butOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butOk.Location = new System.Drawing.Point(477, 380);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(70, 25);
            this.butOk.TabIndex = 11;
            this.butOk.Text = "OK";
            this.formToolTip.SetToolTip(this.butOk, "Keep changes and exit dialog");
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.butOk_Click);
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            // 
            // butCancel
            // 
            this.butCancel.AutoSize = true;
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.butCancel.Location = new System.Drawing.Point(553, 380);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(70, 25);
            this.butCancel.TabIndex = 12;
            this.butCancel.Text = "Cancel";
            this.butCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.formToolTip.SetToolTip(this.butCancel, "Cancel changes and exit dialog");
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // vdPropertyGrid1
            // 
            this.vdPropertyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.vdPropertyGrid1.Location = new System.Drawing.Point(184, 12);
            this.vdPropertyGrid1.Name = "vdPropertyGrid1";
            this.vdPropertyGrid1.Size = new System.Drawing.Size(439, 362);
            this.vdPropertyGrid1.TabIndex = 13;
            // 
            // listLights
            // 
            this.listLights.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.listLights.FormattingEnabled = true;
            this.listLights.Location = new System.Drawing.Point(12, 41);
            this.listLights.Name = "listLights";
            this.listLights.Size = new System.Drawing.Size(166, 368);
            this.listLights.Sorted = true;
            this.listLights.TabIndex = 14;
            this.listLights.SelectedIndexChanged += new System.EventHandler(this.listLights_SelectedIndexChanged);
            // 
            // frmLightManager
            // 
            this.AcceptButton = this.butOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ClientSize = new System.Drawing.Size(638, 417);
            this.Controls.Add(this.listLights);
            this.Controls.Add(this.vdPropertyGrid1);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.butRemove);
            this.Controls.Add(this.butAdd);
            this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(550, 350);
            this.Name = "frmLightManager";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Light Manager";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmLightManager_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * Shows the extended properties held in a vdXProperties collection as a list, and lets the user
 * add, edit and remove them. Show gets a form instance from FenberelDialogs and binds the document
 * and collection with InitializeExtra. LoadDialog then opens an undo group, builds the columns and
 * fills the rows, and the form runs modally. FillList labels each visible, non-deleted property
 * with its kind from getXpropType and formats its value with the document's length units. The Add,
 * Edit and Remove buttons change the collection and then rebuild the list. On close the undo group
 * is ended and undone on Cancel, and the final form size is saved in the static vdFormSize.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;

using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Utilities;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Geometry;

namespace MiviTro.Professional.Dialogs
{
	/// <summary> 
	/// Shows the XProperties of an object.
	/// </summary>	

	[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.Assert, Window = System.Security.Permissions.UIPermissionWindow.AllWindows)]
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Assert, Name = "FullTrust")]
	public class frmShowXProperties : System.Windows.Forms.Form
	{
		/// <summary>
		/// Size of the most recently closed dialog, shared by all instances; it starts at (-1, -1)
		/// until Show writes the first real size.
		/// </summary>
		private static System.Drawing.Size mvdFormSize = new System.Drawing.Size(-1, -1);

		/// <summary>
		/// Each row's Tag holds the vdXProperty it displays, which the edit, remove and
		/// double-click handlers read back.
		/// </summary>
		protected vdInternalListView listXprops;
		protected System.Windows.Forms.Button butCancel;
		protected System.Windows.Forms.Button butOK;
		protected System.Windows.Forms.Button butAdd;
		protected System.Windows.Forms.Button butRemove;
		protected System.Windows.Forms.Button butEdit;
		protected System.Windows.Forms.ToolTip formToolTip;
		/// <summary>
		/// Collection being shown and edited; it must be set by InitializeExtra before FillList
		/// runs, because FillList enumerates it.
		/// </summary>
		private vdXProperties mXproperties;
		/// <summary>
		/// May be null; then no undo group is recorded and values are formatted with the default
		/// unit converter.
		/// </summary>
		private vdDocument mDocument;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		public frmShowXProperties()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The buttons only exist after InitializeComponent, so their images are assigned
			// afterwards.
			butCancel.Image = MiviTro.Professional.Resources.ResourcesEx.cancel;
			butOK.Image = MiviTro.Professional.Resources.ResourcesEx.accept;
			butAdd.Image = MiviTro.Professional.Resources.ResourcesEx.add;
			butRemove.Image = MiviTro.Professional.Resources.ResourcesEx.erase;
			butEdit.Image = MiviTro.Professional.Resources.ResourcesEx.edit;
		}

		/// <summary>
		/// Must run before LoadDialog, since LoadDialog reads both fields.
		/// </summary>
		void InitializeExtra(vdDocument Doc, vdXProperties props)
		{
			mXproperties = props;
			mDocument = Doc;
		}
		private void LoadDialog()
		{
			if (mDocument != null)
			{
				// Recording is forced on, and the previous state is restored by PopEnable. A group
				// is opened and the form's Text is stored into it, so that later recorded changes
				// belong to one group that the FormClosed handler can close and, on Cancel, undo.
				mDocument.UndoHistory.PushEnable(true);
				mDocument.UndoHistory.StoreUndoGroup(true);
				mDocument.UndoHistory.Store(this, "Text", this.Text);
				mDocument.UndoHistory.PopEnable();
			}
			FillColums();
			FillList();
			ResizeLst();
			// The handler is attached here rather than in the designer code.
			this.listXprops.DoubleClick += new EventHandler(listXprops_DoubleClick);

		}

		/// <summary>
		/// Drills into the selected value: a nested vdXProperties opens another instance of this
		/// dialog on the same document, and any other IEnumerable value opens a modal collection
		/// editor. Other values are ignored.
		/// </summary>
		void listXprops_DoubleClick(object sender, EventArgs e)
		{
			if (this.listXprops.SelectedItems.Count == 1)
			{
				vdXProperty prop = (this.listXprops.SelectedItems[0].Tag as vdXProperty);
				if (prop == null)
					return;
				// Checked before IEnumerable, so a nested property collection gets this dialog
				// rather than the generic collection editor.
				if (prop.PropValue is vdXProperties)
				{
					frmShowXProperties.Show(this.mDocument, prop.PropValue as vdXProperties);
					return;
				}
				if (prop.PropValue is IEnumerable)
				{
					vdCollectionEditor frm = new vdCollectionEditor(prop.PropValue as IEnumerable, false);
					frm.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Order matters: bind the data, load the form, show it modally, then record its size once
		/// it has closed. Doc may be null, in which case no action control is passed as the owner.
		/// </summary>
		public static DialogResult Show(vdDocument Doc, vdXProperties props)
		{
			frmShowXProperties frm = FenberelDialogs.getDialogRes(typeof(frmShowXProperties), Doc) as frmShowXProperties;
			frm.InitializeExtra(Doc, props);
			frm.LoadDialog();
			DialogResult res= FenberelDialogs.ShowDialog(frm, Doc, Doc !=null ? Doc.ActiveActionControl : null);
			vdFormSize=new Size(frm.Width, frm.Height);
			return res;
		}

		#region Dispose
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmShowXProperties));
			this.butCancel = new System.Windows.Forms.Button();
			this.butOK = new System.Windows.Forms.Button();
			this.butAdd = new System.Windows.Forms.Button();
			this.butRemove = new System.Windows.Forms.Button();
			this.butEdit = new System.Windows.Forms.Button();
			this.listXprops = new MiviTro.Professional.Dialogs.vdInternalListView();
			this.formToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// butCancel
			// 
			this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butCancel.AutoSize = true;
			this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butCancel.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.butCancel.Location = new System.Drawing.Point(542, 345);
			this.butCancel.Name = "butCancel";
			this.butCancel.Size = new System.Drawing.Size(70, 25);
			this.butCancel.TabIndex = 60;
			this.butCancel.Text = "Cancel";
			this.butCancel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.formToolTip.SetToolTip(this.butCancel, "Cancel changes and exit dialog");
			this.butCancel.UseVisualStyleBackColor = true;
			this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
			// 
			// butOK
			// 
			this.butOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butOK.AutoSize = true;
			this.butOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butOK.Location = new System.Drawing.Point(463, 345);
			this.butOK.Name = "butOK";
			this.butOK.Size = new System.Drawing.Size(70, 25);
			this.butOK.TabIndex = 50;
			this.butOK.Text = "OK";
			this.formToolTip.SetToolTip(this.butOK, "Keep changes and exit dialog");
			this.butOK.UseVisualStyleBackColor = true;
			this.butOK.Click += new System.EventHandler(this.butOK_Click);
			// 
			// butAdd
			// 
			this.butAdd.AutoSize = true;
			this.butAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butAdd.Location = new System.Drawing.Point(12, 14);
			this.butAdd.Name = "butAdd";
			this.butAdd.Size = new System.Drawing.Size(70, 23);
			this.butAdd.TabIndex = 10;
			this.butAdd.Text = "Add";
			this.formToolTip.SetToolTip(this.butAdd, "Add new xproperty");
			this.butAdd.UseVisualStyleBackColor = true;
			this.butAdd.Click += new System.EventHandler(this.butAdd_Click);
			// 
			// butRemove
			// 
			this.butRemove.AutoSize = true;
			this.butRemove.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.butRemove.Location = new System.Drawing.Point(170, 14);
			this.butRemove.Name = "butRemove";
			this.butRemove.Size = new System.Drawing.Size(70, 23);
			this.butRemove.TabIndex = 30;
			this.butRemove.Text = "Remove";
			this.butRemove.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.formToolTip.SetToolTip(this.butRemove, "Remove selected xproperty");
			this.butRemove.UseVisualStyleBackColor = true;
			this.butRemove.Click += new System.EventHandler(this.butRemove_Click);
			// 
			// butEdit
			// 
			this.butEdit.AutoSize = true;
			this.butEdit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butEdit.Location = new System.Drawing.Point(91, 14);
			this.butEdit.Name = "butEdit";
			this.butEdit.Size = new System.Drawing.Size(70, 23);
			this.butEdit.TabIndex = 20;
			this.butEdit.Text = "Edit";
			this.formToolTip.SetToolTip(this.butEdit, "Edit selected xproperty");
			this.butEdit.UseVisualStyleBackColor = true;
			this.butEdit.Click += new System.EventHandler(this.butEdit_Click);
			// 
			// listXprops
			// 
			this.listXprops.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.listXprops.FullRowSelect = true;
			this.listXprops.Location = new System.Drawing.Point(12, 43);
			this.listXprops.Name = "listXprops";
			this.listXprops.Size = new System.Drawing.Size(600, 296);
			this.listXprops.TabIndex = 40;
			this.listXprops.UseCompatibleStateImageBehavior = false;
			this.listXprops.View = System.Windows.Forms.View.Details;
			// 
			// frmShowXProperties
			// 
			this.AcceptButton = this.butOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.butCancel;
			this.ClientSize = new System.Drawing.Size(624, 382);
			this.Controls.Add(this.butEdit);
			this.Controls.Add(this.butRemove);
			this.Controls.Add(this.butAdd);
			this.Controls.Add(this.butOK);
			this.Controls.Add(this.butCancel);
			this.Controls.Add(this.listXprops);
			this.Icon = ((System.Drawing.Icon)(MiviTro.Serialize.vdResourceManager.GetObjectOrNull(resources, "$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(192, 210);
			this.Name = "frmShowXProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "XProperties";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmShowXProperties_FormClosed);
			this.Resize += new System.EventHandler(this.frmShowXProperties_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Closes the undo group opened by LoadDialog. If the dialog ended with Cancel, the whole
		/// group is undone, which rolls back the changes recorded while it was open.
		/// </summary>
		private void frmShowXProperties_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (mDocument != null)
			{
				mDocument.UndoHistory.PushEnable(true);
				mDocument.UndoHistory.StoreUndoGroup(false);
				mDocument.UndoHistory.PopEnable();
				if (this.DialogResult == DialogResult.Cancel)
				{
					mDocument.UndoHistory.Undo();
				}
			}
		}


		/// <summary>
		/// Get Xproperty type.
		/// </summary>			
		internal static VdConstXPropType getXpropType(vdXProperty prop)
		{
			// Classifies a property by the runtime type of its value; the order of checks decides
			// the result. bool and char count as XD_INT. For real numbers and gPoint, TransformID
			// picks the subtype, and any other transform falls back to XD_REAL or XD_POINT. For
			// example, a double with WorldSpaceDist gives XD_DIST, and a gPoint with
			// WorldDirection gives XD_WORLDDIR. A null value or an unlisted type gives XD_NULL.
			if (prop.PropValue is string)
				return VdConstXPropType.XD_STRING;
			if (prop.PropValue is byte || prop.PropValue is sbyte || prop.PropValue is char || prop.PropValue is int || prop.PropValue is short || prop.PropValue is ushort || prop.PropValue is uint || prop.PropValue is bool)
				return VdConstXPropType.XD_INT;
			if (prop.PropValue is long || prop.PropValue is ulong)
				return VdConstXPropType.XD_LONG;
			if (prop.PropValue is vdHandle)
				return VdConstXPropType.XD_OBJHANDLE;
			if (prop.PropValue is ByteArray)
				return VdConstXPropType.XD_BINDATA;
			if (prop.PropValue is double || prop.PropValue is decimal || prop.PropValue is float)
			{
				if (prop.TransformID == vdXProperty.TransformationType.None)
					return VdConstXPropType.XD_REAL;
				if (prop.TransformID == vdXProperty.TransformationType.WorldSpaceDist)
					return VdConstXPropType.XD_DIST;
				if (prop.TransformID == vdXProperty.TransformationType.WorldSpaceScale)
					return VdConstXPropType.XD_SCALE;
				return VdConstXPropType.XD_REAL;
			}
			if (prop.PropValue is gPoint)
			{
				if (prop.TransformID == vdXProperty.TransformationType.None)
					return VdConstXPropType.XD_POINT;
				if (prop.TransformID == vdXProperty.TransformationType.WorldSpacePosition)
					return VdConstXPropType.XD_WORLDPOS;
				if (prop.TransformID == vdXProperty.TransformationType.WorldDirection)
					return VdConstXPropType.XD_WORLDDIR;
				if (prop.TransformID == vdXProperty.TransformationType.WorldSpaceDisplacement)
					return VdConstXPropType.XD_WORLDDISP;
				return VdConstXPropType.XD_POINT;
			}
			return VdConstXPropType.XD_NULL;
		}

		/// <summary>
		/// Rebuilds the three columns (Type, Name, Value). The Value column takes the form width
		/// minus 290, so a form 640 wide gives a Value column of 350.
		/// </summary>
		void FillColums()
		{
			this.listXprops.Columns.Clear();
			this.listXprops.Columns.Add("Type", "Type", 80, HorizontalAlignment.Left, -1);
			this.listXprops.Columns.Add("Name", "Name", 100, HorizontalAlignment.Left, -1);
			this.listXprops.Columns.Add("Value", "Value", 400, HorizontalAlignment.Left, -1);
			this.listXprops.Columns["Value"].Width = this.Width - 290;
		}
		/// <summary>
		/// Fill lst table.
		/// </summary>			
		void FillList()
		{
			// Rebuilds every row from mXproperties. In this method, valuename holds the type label
			// for the first column and name holds the value text for the third column; prop.Name
			// goes in the middle column.
			this.listXprops.Items.Clear();
			string name = "";
			string valuename = "";
			// Starts from the default converter so formatting still works when no document is
			// bound.
			LUnits conv = LUnits.DefaultTypeConverter;
			if (mDocument != null)
				conv = mDocument.lunits;
			foreach (vdXProperty prop in this.mXproperties)
			{
				// Hidden and deleted properties are skipped, so Remove only has to set Deleted and
				// refill the list.
				if (!prop.VisibleOnForms || prop.Deleted)
					continue;
				VdConstXPropType typ = getXpropType(prop);
				switch (typ)
				{
					case VdConstXPropType.XD_STRING:
						name = prop.PropValue as string;
						valuename = "STRING";
						break;
					case VdConstXPropType.XD_BINDATA:
						ByteArray b = prop.PropValue as ByteArray;
						name = b.ToHexString();
						valuename = "BINDATA";
						break;
					case VdConstXPropType.XD_OBJHANDLE:
						vdHandle hlid = prop.PropValue as vdHandle;
						name = hlid.ToString();
						valuename = "HANDLE";
						break;
					case VdConstXPropType.XD_POINT:
						gPoint vert = prop.PropValue as gPoint;
						valuename = "POINT";
						// Each coordinate is formatted separately with the unit converter, giving
						// text of the form "x:…  y:…  z:…".
						name = "x:" + conv.FormatLength(vert.x) + "  y:" + conv.FormatLength(vert.y) + "  z:" + conv.FormatLength(vert.z);
						break;
					case VdConstXPropType.XD_WORLDPOS:
						gPoint vert1 = prop.PropValue as gPoint;
						valuename = "WORLDPOS";
						name = "x:" + conv.FormatLength(vert1.x) + "  y:" + conv.FormatLength(vert1.y) + "  z:" + conv.FormatLength(vert1.z);
						break;
					case VdConstXPropType.XD_WORLDDISP:
						gPoint vert2 = prop.PropValue as gPoint;
						valuename = "WORLDDISP";
						name = "x:" + conv.FormatLength(vert2.x) + "  y:" + conv.FormatLength(vert2.y) + "  z:" + conv.FormatLength(vert2.z);
						break;
					case VdConstXPropType.XD_WORLDDIR:
						gPoint vert3 = prop.PropValue as gPoint;
						valuename = "WORLDDIR";
						name = "x:" + conv.FormatLength(vert3.x) + "  y:" + conv.FormatLength(vert3.y) + "  z:" + conv.FormatLength(vert3.z);
						break;
					case VdConstXPropType.XD_REAL:
						if (prop.PropValue is double)
                        {
							name = conv.FormatLength((double)prop.PropValue);
                        }
						else if (prop.PropValue is decimal)
                        {
							// A decimal is round-tripped through its text rather than passed to
							// FormatLength, so it is shown without unit formatting.
							name = decimal.Parse(prop.PropValue.ToString()).ToString();
                        }
						else if (prop.PropValue is float)
                        {
							// The float value is widened to double for FormatLength.
							name = conv.FormatLength((float)prop.PropValue);
                        }
						else
                        {
							name = conv.FormatLength((double)prop.PropValue);
                        }
						valuename = "REAL";
						break;
					case VdConstXPropType.XD_DIST:
						name = conv.FormatLength(Convert.ToDouble(prop.PropValue));
						valuename = "DIST";
						break;
					case VdConstXPropType.XD_SCALE:
						name = conv.FormatLength(Convert.ToDouble(prop.PropValue));
						valuename = "SCALE";
						break;
					case VdConstXPropType.XD_INT:
						if (prop.PropValue is byte)
                        {
							// Each integer branch parses the value's own text and prints it again,
							// so the cell shows the same text as the value's ToString.
							name = byte.Parse(prop.PropValue.ToString()).ToString();
                        }
						else if (prop.PropValue is sbyte)
                        {
							name = sbyte.Parse(prop.PropValue.ToString()).ToString();
                        }
						else if (prop.PropValue is char)
                        {
							name = char.Parse(prop.PropValue.ToString()).ToString();
                        }
						else if (prop.PropValue is int)
                        {
							name = int.Parse(prop.PropValue.ToString()).ToString();
                        }
						else if (prop.PropValue is short)
                        {
							name = short.Parse(prop.PropValue.ToString()).ToString();
                        }
						else if (prop.PropValue is ushort)
                        {
							name = ushort.Parse(prop.PropValue.ToString()).ToString();
                        }
						else if (prop.PropValue is uint)
                        {
							name = uint.Parse(prop.PropValue.ToString()).ToString();
                        }
						else if (prop.PropValue is bool)
                        {
							name = bool.Parse(prop.PropValue.ToString()).ToString();
                        }
						else
                        {
							name = int.Parse(prop.PropValue.ToString()).ToString();
                        }
						valuename = "INT";
						break;
					case VdConstXPropType.XD_LONG:
						if (prop.PropValue is long)
                        {
							name = long.Parse(prop.PropValue.ToString()).ToString();
                        }
						else if (prop.PropValue is ulong)
                        {
							name = ulong.Parse(prop.PropValue.ToString()).ToString();
                        }
						else
                        {
							name = long.Parse(prop.PropValue.ToString()).ToString();
                        }
						valuename = "LONG";
						break;
					default:
						// This branch covers XD_NULL. A null value is labelled "EMPTY" with a
						// blank value, a label that butEdit_Click tests for. Any other
						// unclassified value shows its CLR type name and its ToString text.
						if (prop.PropValue == null)
						{
							valuename = "EMPTY";
							name = "";
						}
						else
						{
							valuename = prop.PropValue.GetType().Name;
							name = prop.PropValue.ToString();
						}
						break;
				}
				ListViewItem lstitem = new ListViewItem(new string[] { valuename, prop.Name, name });
				lstitem.Tag = prop;
				this.listXprops.Items.Add(lstitem);

			}

		}
		/// <summary>
		///  Resize lst header when User resize form.
		/// </summary>	
		void ResizeLst()
		{
			// Recreates the columns if they were cleared, so that the "Value" lookup below finds a
			// column.
			if (this.listXprops.Columns.Count == 0)
				FillColums();
			// Uses a 225 margin rather than FillColums' 290. LoadDialog calls this after
			// FillColums, so this width is the one that holds; a form 640 wide gives a Value
			// column of 415.
			this.listXprops.Columns["Value"].Width = this.Width - 225;
		}
		/// <summary>
		///  Form resize event.
		/// </summary>	
		private void frmShowXProperties_Resize(object sender, System.EventArgs e)
		{
			ResizeLst();
		}

		private void butOK_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void butCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void butEdit_Click(object sender, System.EventArgs e)
		{
			// Works only on a single selection. Rows labelled "EMPTY", XD_NULL values and binary
			// data are not opened in the editor.
			if (this.listXprops.SelectedItems.Count == 1)
			{
				string strName = this.listXprops.SelectedItems[0].SubItems[0].Text;
				if (strName == "EMPTY")
					return;
				vdXProperty res = this.listXprops.SelectedItems[0].Tag as vdXProperty;
				if (res == null)
					return;
				VdConstXPropType xproptype = getXpropType(res);
				switch (xproptype)
				{
					case VdConstXPropType.XD_NULL:
					case VdConstXPropType.XD_BINDATA:
						return;
				}
				frmEditXproperty tmp = frmEditXproperty.Show(res, res.Document);
				if (tmp.DialogResult == DialogResult.OK)
				{
					if (tmp.mXprop != null)
					{
						vdXProperty oItem = res;
						// The edited copy is written into the existing property object in place,
						// so the collection keeps the same instance.
						oItem.CopyFrom(tmp.mXprop);
						FillList();
					}
				}
			}
			else
			{
				MessageBox.Show(GlobalizedDictionary.Dictionary["Please Select Xproperty to Edit"]);
			}
		}

		/// <summary>
		/// Marks the selected property as deleted instead of removing it from the collection;
		/// FillList then leaves it out. The list is refilled even when the row had no property in
		/// its Tag.
		/// </summary>
		private void butRemove_Click(object sender, System.EventArgs e)
		{
			if (this.listXprops.SelectedItems.Count == 1)
			{
				vdXProperty tmp = this.listXprops.SelectedItems[0].Tag as vdXProperty;
				if (tmp != null)
				{
					tmp.Deleted = true;
				}
				FillList();
			}
			else
			{
				MessageBox.Show(GlobalizedDictionary.Dictionary["Please Select Xproperty to Remove"]);
			}
		}

		private void butAdd_Click(object sender, System.EventArgs e)
		{
			// Opens the property editor with no existing property. On OK, a clone of the edited
			// property is added, so the collection does not share the editor's object.
			frmEditXproperty tmp = frmEditXproperty.Show(null, this.mDocument);
			if (tmp.DialogResult == DialogResult.OK)
			{
				if (tmp.mXprop != null)
				{
					mXproperties.AddItem(tmp.mXprop.Clone() as vdXProperty);
					FillList();
				}
			}

		}


        /// <summary>
        /// Static accessor for the last dialog size; Show sets it from the form's Width and Height
        /// after each run.
        /// </summary>
        public static System.Drawing.Size vdFormSize
        {
            get {
                return mvdFormSize;
            }
            set {
                mvdFormSize = value;
            }
        }
    }
}

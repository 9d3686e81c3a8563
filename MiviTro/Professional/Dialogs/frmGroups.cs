using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Lists the groups of a document; creates, edits and deletes them and adds the selected entities to a group.</summary>
	public class frmGroups : Form
	{
		protected ListBox listGroups;
		protected CheckBox IgnoreCheck;
		protected GroupBox groupCreate;
		protected Label labName;
		protected TextBox textName;
		protected Label labDescription;
		protected TextBox textDescription;
		protected CheckBox checkSelectable;
		protected Button butCreate;
		protected Button butEdit;
		protected Button butAdd;
		protected Button butDelete;
		protected Button butClose;
		protected ToolTip formToolTip;
		vdDocument mDocument;

		public frmGroups()
		{
			listGroups = new ListBox();
			IgnoreCheck = new CheckBox();
			groupCreate = new GroupBox();
			labName = new Label();
			textName = new TextBox();
			labDescription = new Label();
			textDescription = new TextBox();
			checkSelectable = new CheckBox();
			butCreate = new Button();
			butEdit = new Button();
			butAdd = new Button();
			butDelete = new Button();
			butClose = new Button();
			formToolTip = new ToolTip();

			listGroups.Location = new Point(12, 12);
			listGroups.Size = new Size(200, 212);
			listGroups.SelectedIndexChanged += new EventHandler(listGroups_SelectedIndexChanged);
			IgnoreCheck.Text = "Show all groups";
			IgnoreCheck.AutoSize = true;
			IgnoreCheck.Location = new Point(12, 230);
			IgnoreCheck.CheckedChanged += delegate { FillList(); };

			groupCreate.Text = "Group properties";
			groupCreate.Location = new Point(224, 12);
			groupCreate.Size = new Size(250, 150);
			labName.Text = "Name";
			labName.Location = new Point(10, 22);
			labName.AutoSize = true;
			textName.Location = new Point(90, 19);
			textName.Width = 150;
			labDescription.Text = "Description";
			labDescription.Location = new Point(10, 50);
			labDescription.AutoSize = true;
			textDescription.Location = new Point(90, 47);
			textDescription.Width = 150;
			checkSelectable.Text = "Selectable";
			checkSelectable.Checked = true;
			checkSelectable.Location = new Point(90, 75);
			butCreate.Text = "Create";
			butCreate.Location = new Point(10, 110);
			butCreate.Click += new EventHandler(butCreate_Click);
			butEdit.Text = "Apply";
			butEdit.Location = new Point(90, 110);
			butEdit.Click += new EventHandler(butEdit_Click);
			groupCreate.Controls.AddRange(new System.Windows.Forms.Control[] { labName, textName, labDescription, textDescription, checkSelectable, butCreate, butEdit });

			butAdd.Text = "Add selected";
			butAdd.Location = new Point(224, 172);
			butAdd.Width = 100;
			butAdd.Click += new EventHandler(butAdd_Click);
			butDelete.Text = "Delete";
			butDelete.Location = new Point(330, 172);
			butDelete.Click += new EventHandler(butDelete_Click);
			butClose.Text = "Close";
			butClose.DialogResult = DialogResult.OK;
			butClose.Location = new Point(399, 226);
			Controls.AddRange(new System.Windows.Forms.Control[] { listGroups, IgnoreCheck, groupCreate, butAdd, butDelete, butClose });
			AcceptButton = butClose;
			CancelButton = butClose;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Groups";
			ClientSize = new Size(486, 261);
		}

		vdGroup SelectedGroup { get { return listGroups.SelectedItem as vdGroup; } }

		void FillList()
		{
			listGroups.Items.Clear();
			if (mDocument == null) return;
			Array groups = IgnoreCheck.Checked ? mDocument.Groups.GetNotDeletedItems() : mDocument.Groups.GetNotDeletedItemsAndVisibleOnForms();
			foreach (object g in groups) listGroups.Items.Add(g);
		}

		void listGroups_SelectedIndexChanged(object sender, EventArgs e)
		{
			vdGroup g = SelectedGroup;
			if (g == null) return;
			textName.Text = g.Name;
			textDescription.Text = g.Description;
			checkSelectable.Checked = g.Selectable;
		}

		void butCreate_Click(object sender, EventArgs e)
		{
			string name = textName.Text.Trim();
			if (name.Length == 0 || mDocument.Groups.FindName(name) != null) return;
			vdGroup g = mDocument.Groups.Add(name);
			if (g == null) return;
			g.Description = textDescription.Text;
			g.Selectable = checkSelectable.Checked;
			FillList();
			listGroups.SelectedItem = g;
		}

		void butEdit_Click(object sender, EventArgs e)
		{
			vdGroup g = SelectedGroup;
			if (g == null) return;
			string name = textName.Text.Trim();
			if (name.Length > 0 && (mDocument.Groups.FindName(name) == null || mDocument.Groups.FindName(name) == g)) g.Name = name;
			g.Description = textDescription.Text;
			g.Selectable = checkSelectable.Checked;
			FillList();
			listGroups.SelectedItem = g;
		}

		/// <summary>Adds the entities selected (with grips) in the drawing to the group.</summary>
		void butAdd_Click(object sender, EventArgs e)
		{
			vdGroup g = SelectedGroup;
			if (g == null) return;
			vdSelection sel = mDocument.GetGripSelection();
			if (sel == null) return;
			foreach (vdFigure fig in sel)
				if (!g.FindItem(fig)) g.AddItem(fig);
		}

		void butDelete_Click(object sender, EventArgs e)
		{
			vdGroup g = SelectedGroup;
			if (g == null) return;
			mDocument.Groups.RemoveItem(g);
			FillList();
		}

		/// <summary>Shows the groups of the document.</summary>
		public static DialogResult Show(vdDocument Document)
		{
			using (frmGroups dlg = FenberelDialogs.getDialogRes(typeof(frmGroups), Document) as frmGroups)
			{
				dlg.mDocument = Document;
				dlg.FillList();
				DialogResult res = FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl);
				Document.Redraw(true);
				return res;
			}
		}
	}
}

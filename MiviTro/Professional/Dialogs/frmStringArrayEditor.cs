using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Picks some names out of a list with check boxes; on OK the DialogResult is Yes and mArray holds the names checked.</summary>
	public class frmStringArrayEditor : Form
	{
		protected CheckedListBox listNames;
		protected Button buttonOK;
		protected Button buttonCancel;
		/// <summary>The names checked when the user pressed OK.</summary>
		public StringArray mArray = new StringArray();

		public frmStringArrayEditor()
		{
			listNames = new CheckedListBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			listNames.Location = new Point(12, 12);
			listNames.Size = new Size(300, 260);
			listNames.CheckOnClick = true;
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.Yes;
			buttonOK.Location = new Point(156, 282);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(237, 282);
			Controls.AddRange(new System.Windows.Forms.Control[] { listNames, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(324, 317);
		}

		/// <summary>Shows the names with the selected ones checked.</summary>
		public static frmStringArrayEditor Show(string title, StringArray selected, StringArray names, vdDocument document)
		{
			frmStringArrayEditor dlg = FenberelDialogs.getDialogRes(typeof(frmStringArrayEditor), document) as frmStringArrayEditor;
			dlg.Text = title;
			foreach (string name in names)
				dlg.listNames.Items.Add(name, selected != null && selected.Contains(name, true));
			if (FenberelDialogs.ShowDialog(dlg, document, document == null ? null : document.ActiveActionControl) == DialogResult.Yes)
				foreach (object name in dlg.listNames.CheckedItems) dlg.mArray.AddItem((string)name);
			return dlg;
		}
	}
}

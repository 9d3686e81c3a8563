/*
 * Builds a fixed-size dialog that lists line type names and returns the closed dialog with
 * finalSelected set from the list. The static Show fills the list from the document's LineTypes.
 * It skips deleted entries and, unless showByLayer is set, ByLayer and ByBlock. It preselects the
 * entry whose name matches selected, then shows the dialog modally. Double-clicking an item or
 * pressing OK closes with OK, and any outcome other than OK with a selection is turned into
 * Cancel, so callers can test DialogResult alone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Picks a line type of the document by name; the name picked is in finalSelected.</summary>
	public class GetLineTypeDialog : Form
	{
		protected ListBox listLineTypes;
		protected Button buttonOK;
		protected Button buttonCancel;
		/// <summary>The name of the line type picked.</summary>
		public string finalSelected = "";

		public GetLineTypeDialog()
		{
			listLineTypes = new ListBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			listLineTypes.Location = new Point(12, 12);
			listLineTypes.Size = new Size(260, 200);
			// A double-click while nothing is selected is ignored and the dialog stays open.
			listLineTypes.DoubleClick += delegate { if (listLineTypes.SelectedItem != null) { DialogResult = DialogResult.OK; Close(); } };
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(116, 222);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(197, 222);
			Controls.AddRange(new System.Windows.Forms.Control[] { listLineTypes, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Line Types";
			ClientSize = new Size(284, 257);
		}

		/// <summary>Shows the line types of the document with the named one selected; ByLayer and ByBlock are left out unless showByLayer.</summary>
		public static GetLineTypeDialog Show(vdDocument Document, IWin32Window parent, string selected, bool showByLayer)
		{
			GetLineTypeDialog dlg = FenberelDialogs.getDialogRes(typeof(GetLineTypeDialog), Document) as GetLineTypeDialog;
			foreach (vdLineType lt in Document.LineTypes)
			{
				if (lt.Deleted) continue;
				// The comparison ignores case, so a type named "bylayer" or "BYBLOCK" is also left
				// out.
				if (!showByLayer && (string.Compare(lt.Name, "ByLayer", true) == 0 || string.Compare(lt.Name, "ByBlock", true) == 0)) continue;
				dlg.listLineTypes.Items.Add(lt.Name);
				// Matching ignores case, so selected "continuous" selects "Continuous"; if no name
				// matches, nothing is preselected.
				if (string.Compare(lt.Name, selected, true) == 0) dlg.listLineTypes.SelectedIndex = dlg.listLineTypes.Items.Count - 1;
			}
			FenberelDialogs.ShowDialog(dlg, Document, parent);
			// Pressing OK with no item selected, for example when every line type was skipped,
			// ends as Cancel and leaves finalSelected as "".
			if (dlg.DialogResult == DialogResult.OK && dlg.listLineTypes.SelectedItem != null)
				dlg.finalSelected = (string)dlg.listLineTypes.SelectedItem;
			else
				dlg.DialogResult = DialogResult.Cancel;
			return dlg;
		}
	}
}

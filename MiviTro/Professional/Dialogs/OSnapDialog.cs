/*
 * Edits a document's OsnapMode flags with one check box per entry of a fixed table of modes.
 * mModes and mNames are parallel arrays, and checkModes is built in the same order, so the Mode
 * property combines or tests flags by index. Show loads the document's current flags into the
 * boxes, shows the dialog modally, writes the combined flags back only on OK, and disposes the
 * dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Sets the running object snaps of a document, one check box per snap.</summary>
	public class OSnapDialog : Form
	{
		/// <summary>
		/// This table and mNames must keep the same length and order. The constructor reads mNames
		/// at every index of mModes, so a shorter mNames throws and a reordered one mislabels
		/// boxes.
		/// </summary>
		static readonly OsnapMode[] mModes = { OsnapMode.END, OsnapMode.MID, OsnapMode.CEN, OsnapMode.INS, OsnapMode.PER, OsnapMode.NEA,
			OsnapMode.INTERS, OsnapMode.NODE, OsnapMode.QUA, OsnapMode.TANG, OsnapMode.APPARENTINT, OsnapMode.EXTENSION, OsnapMode.GEOCENTER };
		static readonly string[] mNames = { "Endpoint", "Midpoint", "Center", "Insertion", "Perpendicular", "Nearest",
			"Intersection", "Node", "Quadrant", "Tangent", "Apparent intersection", "Extension", "Geometric center" };

		protected CheckBox[] checkModes;
		protected Button buttonSelectAll;
		protected Button buttonClearAll;
		protected Button buttonOK;
		protected Button buttonCancel;
		protected ToolTip formToolTip;

		public OSnapDialog()
		{
			formToolTip = new ToolTip();
			checkModes = new CheckBox[mModes.Length];
			for (int i = 0; i < mModes.Length; i++)
			{
				CheckBox c = new CheckBox();
				c.Text = mNames[i];
				c.AutoSize = true;
				// Two columns 170 pixels apart, chosen by i % 2, and rows 24 pixels apart, chosen
				// by i / 2; for example i = 5 (Nearest) lands at x 182, y 60.
				c.Location = new Point(12 + (i % 2) * 170, 12 + (i / 2) * 24);
				checkModes[i] = c;
				Controls.Add(c);
			}
			// The row count rounds up, so 13 modes give 7 rows, y = 12 + 168 + 8 = 188, and a
			// client height of 223.
			int y = 12 + ((mModes.Length + 1) / 2) * 24 + 8;
			buttonSelectAll = new Button();
			buttonSelectAll.Text = "Select All";
			buttonSelectAll.Location = new Point(12, y);
			buttonSelectAll.Click += delegate { foreach (CheckBox c in checkModes) c.Checked = true; };
			buttonClearAll = new Button();
			buttonClearAll.Text = "Clear All";
			buttonClearAll.Location = new Point(93, y);
			buttonClearAll.Click += delegate { foreach (CheckBox c in checkModes) c.Checked = false; };
			buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(182, y);
			buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(263, y);
			Controls.AddRange(new System.Windows.Forms.Control[] { buttonSelectAll, buttonClearAll, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Object Snap";
			ClientSize = new Size(350, y + 35);
		}

		/// <summary>The snaps checked in the dialog.</summary>
		public OsnapMode Mode
		{
			get
			{
				OsnapMode mode = OsnapMode.NONE;
				// Starts from NONE and ORs in each checked mode, so clearing every box yields
				// NONE.
				for (int i = 0; i < mModes.Length; i++) if (checkModes[i].Checked) mode |= mModes[i];
				return mode;
			}
			set
			{
				// Only flags in the table are tested; any other bits of value are not shown, and
				// reading Mode back does not include them.
				for (int i = 0; i < mModes.Length; i++) checkModes[i].Checked = (value & mModes[i]) != 0;
			}
		}

		/// <summary>Shows the dialog for the document and sets its OsnapMode on OK.</summary>
		public static DialogResult Show(vdDocument Document)
		{
			using (OSnapDialog dlg = FenberelDialogs.getDialogRes(typeof(OSnapDialog), Document) as OSnapDialog)
			{
				dlg.Mode = Document.OsnapMode;
				DialogResult res = FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl);
				// On Cancel the document's OsnapMode is left as it was.
				if (res == DialogResult.OK) Document.OsnapMode = dlg.Mode;
				return res;
			}
		}
	}
}

/*
 * Manages a document's external-reference blocks. It lists each one with its name, loaded or
 * unloaded state and path, and applies reload, unload, detach or bind to the selected one. Show
 * stores the document in mDocument and fills the list before showing the dialog. Each action
 * button calls Apply with an option word. Apply acts on the document's ExternalReferences by the
 * block's path, updates the block, redraws the active layout and refills the list, so changes take
 * effect at once and nothing is undone when the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Lists the external references (blocks with an ExternalReferencePath) of a document and reloads, unloads, detaches or binds them.</summary>
	public class frmExternalReferences : Form
	{
		protected ListView listXrefs;
		protected Button butReload;
		protected Button butUnload;
		protected Button butDetach;
		protected Button butBind;
		protected Button butOK;
		/// <summary>
		/// Must be set before FillList or Apply run; Show does this.
		/// </summary>
		vdDocument mDocument;

		public frmExternalReferences()
		{
			listXrefs = new ListView();
			listXrefs.Name = "listXrefs";
			listXrefs.View = View.Details;
			listXrefs.FullRowSelect = true;
			// Single selection, since Apply acts only on the first selected item.
			listXrefs.MultiSelect = false;
			// Keeps the selected row highlighted while focus is on the action buttons.
			listXrefs.HideSelection = false;
			listXrefs.Columns.Add("Name", 120);
			listXrefs.Columns.Add("Status", 70);
			listXrefs.Columns.Add("Path", 250);
			listXrefs.Location = new Point(12, 12);
			listXrefs.Size = new Size(460, 200);
			butReload = new Button();
			butReload.Name = "butReload";
			butReload.Text = "Reload";
			butReload.Location = new Point(12, 222);
			butReload.Click += delegate { Apply("RELOAD"); };
			butUnload = new Button();
			butUnload.Name = "butUnload";
			butUnload.Text = "Unload";
			butUnload.Location = new Point(93, 222);
			butUnload.Click += delegate { Apply("UNLOAD"); };
			butDetach = new Button();
			butDetach.Name = "butDetach";
			butDetach.Text = "Detach";
			butDetach.Location = new Point(174, 222);
			butDetach.Click += delegate { Apply("DETACH"); };
			butBind = new Button();
			butBind.Name = "butBind";
			butBind.Text = "Bind";
			butBind.Location = new Point(255, 222);
			butBind.Click += delegate { Apply("BIND"); };
			butOK = new Button();
			butOK.Text = "OK";
			butOK.DialogResult = DialogResult.OK;
			butOK.Location = new Point(397, 222);
			Controls.AddRange(new System.Windows.Forms.Control[] { listXrefs, butReload, butUnload, butDetach, butBind, butOK });
			AcceptButton = butOK;
			// OK doubles as the cancel button, so Escape also closes the dialog with OK.
			CancelButton = butOK;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "External References";
			ClientSize = new Size(484, 257);
		}

		void FillList()
		{
			listXrefs.Items.Clear();
			foreach (vdBlock block in mDocument.Blocks.GetNotDeletedItems())
			{
				// Only blocks with IsXref are listed; each item's Tag holds its block for Apply.
				if (!block.IsXref) continue;
				ListViewItem item = listXrefs.Items.Add(block.Name);
				item.SubItems.Add(block.IsXrefUnloaded ? "Unloaded" : "Loaded");
				item.SubItems.Add(block.ExternalReferencePath);
				item.Tag = block;
			}
		}

		/// <summary>Reloads, unloads, detaches or binds the selected reference as the XREF command does, then redraws.</summary>
		void Apply(string option)
		{
			// Pressing an action button with no row selected does nothing.
			if (listXrefs.SelectedItems.Count == 0) return;
			vdBlock block = listXrefs.SelectedItems[0].Tag as vdBlock;
			if (block == null || !block.IsXref) return;
			string path = block.ExternalReferencePath;
			// Any option other than DETACH, BIND or UNLOAD falls through to reload.
			if (option == "DETACH") mDocument.ExternalReferences.DetachDocument(path);
			else if (option == "BIND") mDocument.ExternalReferences.BindDocument(path);
			else if (option == "UNLOAD") mDocument.ExternalReferences.UnloadDocument(path);
			else mDocument.ExternalReferences.ReloadDocument(path);
			block.Update();
			mDocument.ActiveLayOut.Redraw(true);
			// The list is rebuilt because the action can change a block's status or remove it from
			// the xref list; the previous selection is not restored.
			FillList();
		}

		/// <summary>Shows the external references of the document.</summary>
		public static DialogResult Show(vdDocument Document)
		{
			using (frmExternalReferences dlg = FenberelDialogs.getDialogRes(typeof(frmExternalReferences), Document) as frmExternalReferences)
			{
				dlg.mDocument = Document;
				dlg.FillList();
				return FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl);
			}
		}
	}
}

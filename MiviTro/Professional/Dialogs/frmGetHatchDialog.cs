/*
 * Edits hatch settings in a property grid bound to a new vdHatchProperties, so the caller's object
 * is never changed by the grid. The first Show builds that copy, calls SetUnRegisterDocument on it
 * and copies the given values into it when there are any. It then shows the dialog and returns the
 * copy on OK and null otherwise. The second Show picks the hatch properties of the first figure
 * that has them and passes those to the first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Edits hatch properties (fill mode, pattern, colors, angle, scale...) on a copy; returns the copy on OK, null on Cancel.</summary>
	public class frmGetHatchDialog : Form
	{
		protected PropertyGrid gridHatch;
		protected Button buttonOK;
		protected Button buttonCancel;

		public frmGetHatchDialog()
		{
			gridHatch = new PropertyGrid();
			buttonOK = new Button();
			buttonCancel = new Button();
			gridHatch.Location = new Point(12, 12);
			gridHatch.Size = new Size(320, 300);
			gridHatch.ToolbarVisible = false;
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(176, 322);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(257, 322);
			Controls.AddRange(new System.Windows.Forms.Control[] { gridHatch, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Hatch";
			ClientSize = new Size(344, 357);
		}

		public static vdHatchProperties Show(vdHatchProperties properties, vdDocument document)
		{
			// The caller must apply the returned copy itself; the object passed in stays unchanged
			// even on OK.
			vdHatchProperties copy = new vdHatchProperties();
			copy.SetUnRegisterDocument(document);
			// With null properties, editing starts from a new object's default values.
			if (properties != null) copy.CopyFrom(properties);
			using (frmGetHatchDialog dlg = FenberelDialogs.getDialogRes(typeof(frmGetHatchDialog), document) as frmGetHatchDialog)
			{
				dlg.gridHatch.SelectedObject = copy;
				// A null document gives the dialog no owner control.
				if (FenberelDialogs.ShowDialog(dlg, document, document == null ? null : document.ActiveActionControl) != DialogResult.OK) return null;
			}
			return copy;
		}

		/// <summary>Edits the hatch properties of the first of the figures that has them.</summary>
		public static vdHatchProperties Show(vdFigure[] figures, vdDocument document)
		{
			vdHatchProperties first = null;
			if (figures != null)
				foreach (vdFigure fig in figures)
				{
					IvdHatchFigure h = fig as IvdHatchFigure;
					// The loop stops at the first figure with non-null HatchProperties. If those
					// are not a vdHatchProperties, first stays null and editing starts from
					// defaults.
					if (h != null && h.HatchProperties != null) { first = h.HatchProperties as vdHatchProperties; break; }
				}
			return Show(first, document);
		}
	}
}

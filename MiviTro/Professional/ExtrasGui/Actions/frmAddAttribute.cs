using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.ExtrasGui.Actions
{
	/// <summary>Asks for the tag, prompt, default value and height of a new attribute definition, then for its insertion point in the drawing.</summary>
	public class frmAddAttribute : Form
	{
		protected TextBox textTag, textPrompt, textValue, textHeight;
		protected Button buttonOK, buttonCancel;

		public frmAddAttribute()
		{
			string[] names = { "Tag", "Prompt", "Default value", "Height" };
			TextBox[] boxes = { textTag = new TextBox(), textPrompt = new TextBox(), textValue = new TextBox(), textHeight = new TextBox() };
			for (int i = 0; i < names.Length; i++)
			{
				Label l = new Label();
				l.Text = names[i];
				l.AutoSize = true;
				l.Location = new Point(12, 15 + i * 28);
				boxes[i].Location = new Point(110, 12 + i * 28);
				boxes[i].Width = 200;
				Controls.Add(l);
				Controls.Add(boxes[i]);
			}
			textHeight.Text = "1";
			buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(154, 128);
			buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(235, 128);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Attribute Definition";
			ClientSize = new Size(322, 163);
		}

		/// <summary>Returns the new attribute definition (not yet added to a layout), or null when the user cancels.</summary>
		public static vdAttribDef Show(vdDocument Document)
		{
			string tag, prompt, value;
			double height;
			using (frmAddAttribute dlg = FenberelDialogs.getDialogRes(typeof(frmAddAttribute), Document) as frmAddAttribute)
			{
				if (FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl) != DialogResult.OK) return null;
				tag = dlg.textTag.Text.Trim();
				prompt = dlg.textPrompt.Text;
				value = dlg.textValue.Text;
				if (!double.TryParse(dlg.textHeight.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out height) || height <= 0.0) height = 1.0;
			}
			if (tag.Length == 0) return null;
			Document.Prompt("Insertion point:");
			gPoint pt = Document.ActionUtility.getUserPoint() as gPoint;
			Document.Prompt(null);
			if (pt == null) return null;
			vdAttribDef at = new vdAttribDef();
			at.SetUnRegisterDocument(Document);
			at.setDocumentDefaults();
			at.TagString = tag;
			at.PromptString = prompt;
			at.ValueString = value;
			at.Height = height;
			at.InsertionPoint = pt;
			return at;
		}
	}
}

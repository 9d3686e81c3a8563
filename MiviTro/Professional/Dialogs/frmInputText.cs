using System;
using System.Drawing;
using System.Windows.Forms;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Asks the user for one line of text.</summary>
	public class frmInputText : Form
	{
		protected Label labelPrompt;
		protected TextBox textInput;
		protected Button buttonOK;
		protected Button buttonCancel;
		protected ToolTip formToolTip;

		public frmInputText()
		{
			labelPrompt = new Label();
			textInput = new TextBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			formToolTip = new ToolTip();
			labelPrompt.Location = new Point(12, 12);
			labelPrompt.AutoSize = true;
			textInput.Location = new Point(12, 32);
			textInput.Width = 300;
			textInput.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(156, 64);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(237, 64);
			Controls.AddRange(new System.Windows.Forms.Control[] { labelPrompt, textInput, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(324, 99);
		}

		/// <summary>The text written in the box.</summary>
		public string InputText { get { return textInput.Text; } set { textInput.Text = value; } }

		/// <summary>Shows the dialog and returns the text, or "" when the user cancels.</summary>
		public static string Show(string title, string prompt, string text, IWin32Window owner)
		{
			return Show(title, prompt, text, owner, Point.Empty);
		}

		/// <summary>Shows the dialog at a screen location (Point.Empty: the usual start position) and returns the text, or "" when the user cancels.</summary>
		public static string Show(string title, string prompt, string text, IWin32Window owner, Point location)
		{
			using (frmInputText dlg = FenberelDialogs.getDialogRes(typeof(frmInputText), null) as frmInputText)
			{
				dlg.Text = title;
				dlg.labelPrompt.Text = prompt;
				dlg.InputText = text;
				DialogResult res;
				if (location.IsEmpty) res = FenberelDialogs.ShowDialog(dlg, null, owner);
				else
				{
					dlg.StartPosition = FormStartPosition.Manual;
					dlg.Location = location;
					res = owner == null ? dlg.ShowDialog() : dlg.ShowDialog(owner);
				}
				return res == DialogResult.OK ? dlg.InputText : "";
			}
		}
	}
}

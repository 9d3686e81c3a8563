using System;
using System.Drawing;
using System.Windows.Forms;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Asks the user for the password of a drawing.</summary>
	public class frmPassword : Form
	{
		protected Label labelPrompt;
		protected TextBox textPassword;
		protected Button Ok;
		protected Button Cancel;
		protected ToolTip formToolTip;

		public frmPassword()
		{
			labelPrompt = new Label();
			textPassword = new TextBox();
			Ok = new Button();
			Cancel = new Button();
			formToolTip = new ToolTip();
			labelPrompt.Text = "Password:";
			labelPrompt.Location = new Point(12, 12);
			labelPrompt.AutoSize = true;
			textPassword.UseSystemPasswordChar = true;
			textPassword.Location = new Point(12, 30);
			textPassword.Width = 280;
			Ok.Text = "OK";
			Ok.DialogResult = DialogResult.OK;
			Ok.Location = new Point(136, 58);
			Cancel.Text = "Cancel";
			Cancel.DialogResult = DialogResult.Cancel;
			Cancel.Location = new Point(217, 58);
			Controls.AddRange(new System.Windows.Forms.Control[] { labelPrompt, textPassword, Ok, Cancel });
			AcceptButton = Ok;
			CancelButton = Cancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Password";
			ClientSize = new Size(304, 87);
		}

		/// <summary>The password written in the box.</summary>
		public string Password { get { return textPassword.Text; } set { textPassword.Text = value; } }
	}
}

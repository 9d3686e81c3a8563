using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Sets how the points of a document are drawn: PointStyleMode (a shape 0-4, plus 32 for a circle and 64 for a square) and PointStyleSize.</summary>
	public class frmPointStyle : Form
	{
		static readonly string[] mShapes = { "Dot", "None", "Plus", "Cross", "Tick" };

		protected ComboBox comboShape;
		protected CheckBox checkCircle;
		protected CheckBox checkSquare;
		protected Label labSize;
		protected TextBox textSize;
		protected Button buttonOK;
		protected Button buttonCancel;

		public frmPointStyle()
		{
			comboShape = new ComboBox();
			comboShape.Name = "comboShape";
			comboShape.DropDownStyle = ComboBoxStyle.DropDownList;
			comboShape.Items.AddRange(mShapes);
			comboShape.Location = new Point(12, 12);
			comboShape.Width = 150;
			checkCircle = new CheckBox();
			checkCircle.Name = "checkCircle";
			checkCircle.Text = "Circle";
			checkCircle.Location = new Point(12, 42);
			checkSquare = new CheckBox();
			checkSquare.Name = "checkSquare";
			checkSquare.Text = "Square";
			checkSquare.Location = new Point(120, 42);
			labSize = new Label();
			labSize.Text = "Point size";
			labSize.AutoSize = true;
			labSize.Location = new Point(12, 77);
			textSize = new TextBox();
			textSize.Name = "textSize";
			textSize.Location = new Point(90, 74);
			textSize.Width = 120;
			buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(54, 110);
			buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(135, 110);
			Controls.AddRange(new System.Windows.Forms.Control[] { comboShape, checkCircle, checkSquare, labSize, textSize, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Point Style";
			ClientSize = new Size(222, 145);
		}

		/// <summary>The mode shown: the shape index plus 32 for Circle and 64 for Square.</summary>
		public int Mode
		{
			get { return Math.Max(0, comboShape.SelectedIndex) + (checkCircle.Checked ? 32 : 0) + (checkSquare.Checked ? 64 : 0); }
			set
			{
				comboShape.SelectedIndex = Math.Min(value & 31, mShapes.Length - 1);
				checkCircle.Checked = (value & 32) != 0;
				checkSquare.Checked = (value & 64) != 0;
			}
		}

		/// <summary>Shows the dialog for the document; on OK sets its PointStyleMode and PointStyleSize (when the size reads as a number) and redraws.</summary>
		public static DialogResult Show(vdDocument Document)
		{
			using (frmPointStyle dlg = FenberelDialogs.getDialogRes(typeof(frmPointStyle), Document) as frmPointStyle)
			{
				dlg.Mode = Document.PointStyleMode;
				dlg.textSize.Text = Document.PointStyleSize.ToString(MiviTro.Serialize.Activator.GetNumberFormat());
				DialogResult res = FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl);
				if (res != DialogResult.OK) return res;
				Document.PointStyleMode = dlg.Mode;
				double size;
				if (double.TryParse(dlg.textSize.Text, System.Globalization.NumberStyles.Float, MiviTro.Serialize.Activator.GetNumberFormat(), out size))
					Document.PointStyleSize = size;
				Document.Redraw(true);
				return res;
			}
		}
	}
}

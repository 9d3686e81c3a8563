/*
 * Collects the settings for inserting a block: the source (a block of the document, or a drawing
 * file path typed or browsed into the same combo box), insertion point, scales, rotation, explode
 * flag and attribute mode. Show stores the document in mDocument before showing, so the Load
 * handler can fill the combo with the document's blocks. After the dialog closes, the caller reads
 * the public properties. Each "Specify on screen" check box makes its value null, and text that
 * does not parse falls back to a default. The dialog is returned undisposed so these properties
 * stay readable.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>
	/// Chooses a block of the document (or a drawing file) to insert, with its insertion point, scales and rotation;
	/// a value to be picked on screen is returned as null.
	/// </summary>
	public class InsertBlockDialog : Form
	{
		protected GroupBox groupBox1, gBox1, gBox2, gBox3, gBox4;
		protected RadioButton rBlockFile1, rBlockFile2;
		protected ComboBox comboBox1, comboAttributesMode;
		protected Button bSelect, bOK, bCancel;
		protected Label label1, label2, label3, label4, label5, label6, label7, label8;
		protected TextBox txtInsX, txtInsY, txtInsZ, txtScaleX, txtScaleY, txtScaleZ, textBox4;
		protected CheckBox checkInsPT, checkScale, checkRotation, chkSelect;
		protected PictureBox imgblock;
		protected ToolTip formToolTip;
		/// <summary>
		/// Set by Show before the dialog is shown and used by the Load handler and the Browse
		/// button; when the dialog is built without Show it stays null and the block list stays
		/// empty.
		/// </summary>
		vdDocument mDocument;

		public InsertBlockDialog()
		{
			groupBox1 = new GroupBox(); gBox1 = new GroupBox(); gBox2 = new GroupBox(); gBox3 = new GroupBox(); gBox4 = new GroupBox();
			rBlockFile1 = new RadioButton(); rBlockFile2 = new RadioButton(); comboBox1 = new ComboBox(); comboAttributesMode = new ComboBox();
			bSelect = new Button(); bOK = new Button(); bCancel = new Button();
			label1 = new Label(); label2 = new Label(); label3 = new Label(); label4 = new Label();
			label5 = new Label(); label6 = new Label(); label7 = new Label(); label8 = new Label();
			txtInsX = new TextBox(); txtInsY = new TextBox(); txtInsZ = new TextBox();
			txtScaleX = new TextBox(); txtScaleY = new TextBox(); txtScaleZ = new TextBox(); textBox4 = new TextBox();
			checkInsPT = new CheckBox(); checkScale = new CheckBox(); checkRotation = new CheckBox(); chkSelect = new CheckBox();
			imgblock = new PictureBox(); formToolTip = new ToolTip();

			groupBox1.Text = "Block"; groupBox1.Location = new Point(12, 12); groupBox1.Size = new Size(535, 80);
			rBlockFile1.Text = "Block"; rBlockFile1.Checked = true; rBlockFile1.Location = new Point(10, 20); rBlockFile1.AutoSize = true;
			rBlockFile2.Text = "File"; rBlockFile2.Location = new Point(10, 48); rBlockFile2.AutoSize = true;
			// DropDown style accepts free text, which is how a file path that is not a list item
			// ends up in BlockName.
			comboBox1.Location = new Point(80, 18); comboBox1.Width = 300; comboBox1.DropDownStyle = ComboBoxStyle.DropDown;
			bSelect.Text = "Browse..."; bSelect.Location = new Point(390, 17);
			bSelect.Click += new EventHandler(bSelect_Click);
			groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] { rBlockFile1, rBlockFile2, comboBox1, bSelect });
			groupBox1.Enter += new EventHandler(groupBox1_Enter);

			gBox1.Text = "Insertion point"; gBox1.Location = new Point(12, 100); gBox1.Size = new Size(170, 140);
			// Insertion point boxes start at 0 and scale boxes at 1, matching the fallbacks that
			// InsertionPoint and Scales use for unparsable text.
			AddXYZ(gBox1, checkInsPT, label1, txtInsX, label2, txtInsY, label3, txtInsZ, "0");
			gBox2.Text = "Scale"; gBox2.Location = new Point(192, 100); gBox2.Size = new Size(170, 140);
			AddXYZ(gBox2, checkScale, label4, txtScaleX, label5, txtScaleY, label6, txtScaleZ, "1");
			gBox3.Text = "Rotation"; gBox3.Location = new Point(372, 100); gBox3.Size = new Size(175, 80);
			checkRotation.Text = "Specify on screen"; checkRotation.Location = new Point(10, 20); checkRotation.AutoSize = true;
			// While the angle is to be picked on screen, the angle box is disabled.
			checkRotation.CheckedChanged += delegate { textBox4.Enabled = !checkRotation.Checked; };
			label7.Text = "Angle"; label7.Location = new Point(10, 50); label7.AutoSize = true;
			textBox4.Text = "0"; textBox4.Location = new Point(60, 47); textBox4.Width = 100;
			gBox3.Controls.AddRange(new System.Windows.Forms.Control[] { checkRotation, label7, textBox4 });
			gBox4.Text = "Attributes"; gBox4.Location = new Point(372, 186); gBox4.Size = new Size(175, 54);
			comboAttributesMode.DropDownStyle = ComboBoxStyle.DropDownList; comboAttributesMode.Location = new Point(10, 20); comboAttributesMode.Width = 155;
			comboAttributesMode.Items.AddRange(new object[] { "Default values", "Ask values" });
			comboAttributesMode.SelectedIndex = 0;
			gBox4.Controls.Add(comboAttributesMode);
			label8.Text = "Preview"; label8.Location = new Point(12, 250); label8.AutoSize = true;
			imgblock.Location = new Point(12, 268); imgblock.Size = new Size(170, 100); imgblock.BorderStyle = BorderStyle.FixedSingle;
			imgblock.SizeMode = PictureBoxSizeMode.Zoom;
			chkSelect.Text = "Explode"; chkSelect.Location = new Point(192, 250); chkSelect.AutoSize = true;
			bOK.Text = "OK"; bOK.DialogResult = DialogResult.OK; bOK.Location = new Point(391, 342);
			bCancel.Text = "Cancel"; bCancel.DialogResult = DialogResult.Cancel; bCancel.Location = new Point(472, 342);
			Controls.AddRange(new System.Windows.Forms.Control[] { groupBox1, gBox1, gBox2, gBox3, gBox4, label8, imgblock, chkSelect, bOK, bCancel });
			AcceptButton = bOK;
			CancelButton = bCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Insert Block";
			ClientSize = new Size(559, 377);
			Load += new EventHandler(InsertBlockDialog_Load);
		}

		/// <summary>
		/// Lays out one "Specify on screen" check box and three labelled X/Y/Z boxes in rows 28
		/// pixels apart. Labels sit at y 50, 78 and 106, and each box sits 3 pixels higher so their
		/// text lines up. Every box starts with value.
		/// </summary>
		static void AddXYZ(GroupBox box, CheckBox onScreen, Label lx, TextBox x, Label ly, TextBox y, Label lz, TextBox z, string value)
		{
			onScreen.Text = "Specify on screen"; onScreen.Location = new Point(10, 20); onScreen.AutoSize = true;
			// The handler captures this call's check box and boxes, so each group enables and
			// disables only its own three fields.
			onScreen.CheckedChanged += delegate { x.Enabled = y.Enabled = z.Enabled = !onScreen.Checked; };
			Label[] labels = { lx, ly, lz };
			TextBox[] boxes = { x, y, z };
			string[] names = { "X", "Y", "Z" };
			for (int i = 0; i < 3; i++)
			{
				labels[i].Text = names[i]; labels[i].Location = new Point(10, 50 + i * 28); labels[i].AutoSize = true;
				boxes[i].Text = value; boxes[i].Location = new Point(40, 47 + i * 28); boxes[i].Width = 115;
			}
			box.Controls.AddRange(new System.Windows.Forms.Control[] { onScreen, lx, x, ly, y, lz, z });
		}

		protected void InsertBlockDialog_Load(object sender, EventArgs e)
		{
			// Clearing first keeps a second Load from listing the blocks twice.
			comboBox1.Items.Clear();
			if (mDocument == null) return;
			// Items are the blocks' ToString text, and BlockName returns that text as is.
			foreach (object b in mDocument.Blocks.GetNotDeletedItemsAndVisibleOnForms()) comboBox1.Items.Add(b.ToString());
			// The first block is preselected; with no blocks the combo is empty and BlockName is
			// "" unless something is typed.
			if (comboBox1.Items.Count > 0) comboBox1.SelectedIndex = 0;
		}

		protected void groupBox1_Enter(object sender, EventArgs e)
		{
		}

		void bSelect_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = "Drawings|*.vdml;*.vdcl;*.dxf|All files|*.*";
				// If the file dialog is cancelled, the source kind and the combo text keep their
				// values.
				if (FenberelDialogs.ShowDialog(dlg, mDocument, this) != DialogResult.OK) return;
				// Choosing a file switches the source to File and puts the full path in BlockName.
				rBlockFile2.Checked = true;
				comboBox1.Text = dlg.FileName;
			}
		}

		/// <summary>
		/// Parses with the current culture, so "1,5" reads as 1.5 where the comma is the decimal
		/// mark. Empty or invalid text returns def, for example "abc" in a scale box gives 1.0.
		/// </summary>
		static double Value(TextBox box, double def)
		{
			double v;
			return double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v) ? v : def;
		}

		/// <summary>The block name, or the drawing file when File is chosen.</summary>
		public string BlockName { get { return comboBox1.Text; } }
		/// <summary>The insertion point, or null to pick it on screen.</summary>
		public gPoint InsertionPoint { get { return checkInsPT.Checked ? null : new gPoint(Value(txtInsX, 0.0), Value(txtInsY, 0.0), Value(txtInsZ, 0.0)); } }
		/// <summary>The x, y and z scales, or null to pick them on screen.</summary>
		public gPoint Scales { get { return checkScale.Checked ? null : new gPoint(Value(txtScaleX, 1.0), Value(txtScaleY, 1.0), Value(txtScaleZ, 1.0)); } }
		/// <summary>The rotation in degrees, or null to pick it on screen.</summary>
		public object Rotation { get { return checkRotation.Checked ? null : (object)Value(textBox4, 0.0); } }
		/// <summary>True when the insert is to be exploded into the block's figures.</summary>
		public bool Explode { get { return chkSelect.Checked; } }
		/// <summary>True when Ask values is chosen: the attribute values are asked for at the prompt.</summary>
		public bool AskAttributes { get { return comboAttributesMode.SelectedIndex == 1; } }

		/// <summary>Shows the dialog for the document; read the choice from the returned dialog when its DialogResult is OK.</summary>
		public static InsertBlockDialog Show(vdDocument Document)
		{
			InsertBlockDialog dlg = FenberelDialogs.getDialogRes(typeof(InsertBlockDialog), Document) as InsertBlockDialog;
			dlg.mDocument = Document;
			// The ShowDialog result is not kept here; callers check dlg.DialogResult on the
			// returned dialog.
			FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl);
			return dlg;
		}
	}
}

/*
 * A dialog, built in code, that lists a document's image definitions and acts on the selected one.
 * Selecting an entry runs ShowSelected, which copies that image's path, embed state and
 * transparent color into the group box. Each button changes the image definition in the document
 * at once, then FillList or ShowSelected refreshes the view. As changes are applied when made, OK
 * and Close only close the form, and Show redraws the document either way.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Lists the image definitions of a document: attaches, detaches, re-paths, embeds and edits them and sets their transparent color.</summary>
	public class FrmImageDefs : Form
	{
		protected ListBox listImages;
		protected GroupBox groupBox1;
		protected Label label1;
		protected TextBox textBoxPath;
		protected Button buttonBrowse;
		protected CheckBox checkBind;
		protected Label label2;
		protected Panel panelColor;
		protected Button buttonColor;
		protected Label label3;
		protected ComboBox comboIterpolMd;
		protected Label lblCurrentPage;
		protected NumericUpDown numericUpDownActivePage;
		protected Button buttonAttach;
		protected Button buttonDetach;
		protected Button butEdit;
		protected Button buttonOK;
		protected Button buttonCancel;
		protected ToolTip formToolTip;
		/// <summary>
		/// Set by Show before the list is filled; the handlers take the images from it.
		/// </summary>
		vdDocument mDocument;

		public FrmImageDefs()
		{
			listImages = new ListBox(); groupBox1 = new GroupBox(); label1 = new Label(); textBoxPath = new TextBox();
			buttonBrowse = new Button(); checkBind = new CheckBox(); label2 = new Label(); panelColor = new Panel();
			buttonColor = new Button(); label3 = new Label(); comboIterpolMd = new ComboBox(); lblCurrentPage = new Label();
			numericUpDownActivePage = new NumericUpDown(); buttonAttach = new Button(); buttonDetach = new Button();
			butEdit = new Button(); buttonOK = new Button(); buttonCancel = new Button(); formToolTip = new ToolTip();

			listImages.Location = new Point(12, 12);
			listImages.Size = new Size(200, 225);
			listImages.SelectedIndexChanged += delegate { ShowSelected(); };
			groupBox1.Text = "Image";
			groupBox1.Location = new Point(224, 12);
			groupBox1.Size = new Size(300, 190);
			label1.Text = "Path"; label1.Location = new Point(10, 24); label1.AutoSize = true;
			// Read-only, so the path changes only through the browse button.
			textBoxPath.Location = new Point(10, 42); textBoxPath.Width = 240; textBoxPath.ReadOnly = true;
			buttonBrowse.Text = "..."; buttonBrowse.Location = new Point(256, 40); buttonBrowse.Width = 34;
			buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
			checkBind.Text = "Bind (embed in the drawing)"; checkBind.Location = new Point(10, 70); checkBind.AutoSize = true;
			checkBind.Click += new EventHandler(checkBind_Click);
			label2.Text = "Transparent color"; label2.Location = new Point(10, 100); label2.AutoSize = true;
			panelColor.Location = new Point(130, 97); panelColor.Size = new Size(40, 20); panelColor.BorderStyle = BorderStyle.FixedSingle;
			buttonColor.Text = "Color..."; buttonColor.Location = new Point(180, 95);
			buttonColor.Click += new EventHandler(buttonColor_Click);
			label3.Text = "Interpolation"; label3.Location = new Point(10, 130); label3.AutoSize = true;
			comboIterpolMd.Location = new Point(130, 127); comboIterpolMd.Enabled = false;
			lblCurrentPage.Text = "Page"; lblCurrentPage.Location = new Point(10, 160); lblCurrentPage.AutoSize = true;
			numericUpDownActivePage.Location = new Point(130, 157); numericUpDownActivePage.Enabled = false;
			groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] { label1, textBoxPath, buttonBrowse, checkBind, label2, panelColor, buttonColor, label3, comboIterpolMd, lblCurrentPage, numericUpDownActivePage });
			buttonAttach.Text = "Attach..."; buttonAttach.Location = new Point(224, 212); buttonAttach.Click += new EventHandler(buttonAttach_Click);
			buttonDetach.Text = "Detach"; buttonDetach.Location = new Point(305, 212); buttonDetach.Click += new EventHandler(buttonDetach_Click);
			butEdit.Text = "Edit..."; butEdit.Location = new Point(386, 212); butEdit.Click += new EventHandler(butEdit_Click);
			buttonOK.Text = "OK"; buttonOK.DialogResult = DialogResult.OK; buttonOK.Location = new Point(368, 250);
			buttonCancel.Text = "Close"; buttonCancel.DialogResult = DialogResult.Cancel; buttonCancel.Location = new Point(449, 250);
			Controls.AddRange(new System.Windows.Forms.Control[] { listImages, groupBox1, buttonAttach, buttonDetach, butEdit, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Images";
			ClientSize = new Size(536, 285);
		}

		/// <summary>
		/// Null when nothing is selected, which each handler checks first.
		/// </summary>
		vdImageDef Selected { get { return listImages.SelectedItem as vdImageDef; } }

		void FillList()
		{
			listImages.Items.Clear();
			foreach (object img in mDocument.Images.GetNotDeletedItemsAndVisibleOnForms()) listImages.Items.Add(img);
			// The first image is selected when there is one; ShowSelected is also called directly
			// so that an empty list leaves the group box, Detach and Edit disabled.
			if (listImages.Items.Count > 0) listImages.SelectedIndex = 0;
			ShowSelected();
		}

		void ShowSelected()
		{
			vdImageDef img = Selected;
			groupBox1.Enabled = buttonDetach.Enabled = butEdit.Enabled = img != null;
			if (img == null) return;
			textBoxPath.Text = img.FileName;
			checkBind.Checked = img.IsEmbedded;
			// Once an image is embedded the box is disabled, so embedding cannot be undone from
			// this form.
			checkBind.Enabled = !img.IsEmbedded;
			panelColor.BackColor = img.Transparency;
		}

		void buttonAttach_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = "Images|*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff|All files|*.*";
				if (FenberelDialogs.ShowDialog(dlg, mDocument, this) != DialogResult.OK) return;
				// The definition is named after the file without its extension, and an existing
				// one of that name is reused: picking pics/logo.png when logo exists selects logo
				// and leaves its path as it was.
				string name = System.IO.Path.GetFileNameWithoutExtension(dlg.FileName);
				vdImageDef img = mDocument.Images.FindName(name) ?? mDocument.Images.Add(name, dlg.FileName);
				FillList();
				listImages.SelectedItem = img;
			}
		}

		void buttonDetach_Click(object sender, EventArgs e)
		{
			vdImageDef img = Selected;
			if (img == null) return;
			// The list is rebuilt after removal, which selects its first entry.
			mDocument.Images.RemoveItem(img);
			FillList();
		}

		void buttonBrowse_Click(object sender, EventArgs e)
		{
			vdImageDef img = Selected;
			if (img == null) return;
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				// The file dialog opens on the image's current path.
				dlg.FileName = img.FileName;
				if (FenberelDialogs.ShowDialog(dlg, mDocument, this) != DialogResult.OK) return;
				img.FileName = dlg.FileName;
				img.Update();
				ShowSelected();
			}
		}

		void checkBind_Click(object sender, EventArgs e)
		{
			vdImageDef img = Selected;
			// Click comes after the box has toggled, so only ticking it embeds; unticking does
			// nothing, and after embedding ShowSelected disables the box.
			if (img == null || !checkBind.Checked) return;
			img.EmbedImage();
			ShowSelected();
		}

		void buttonColor_Click(object sender, EventArgs e)
		{
			vdImageDef img = Selected;
			if (img == null) return;
			using (ColorDialog dlg = new ColorDialog())
			{
				dlg.Color = img.Transparency;
				// ColorDialog is a CommonDialog, so the overload used applies no start position.
				if (FenberelDialogs.ShowDialog(dlg, mDocument, this) != DialogResult.OK) return;
				img.Transparency = dlg.Color;
				ShowSelected();
			}
		}

		void butEdit_Click(object sender, EventArgs e)
		{
			vdImageDef img = Selected;
			if (img == null) return;
			// The edit dialog's result is not checked; the fields are refreshed either way.
			FrmImageEdit.Show(mDocument, img);
			ShowSelected();
		}

		/// <summary>Shows the image definitions of the document.</summary>
		public static DialogResult Show(vdDocument Document)
		{
			// getDialogRes may return a translated subclass of this form for the UI culture.
			using (FrmImageDefs dlg = FenberelDialogs.getDialogRes(typeof(FrmImageDefs), Document) as FrmImageDefs)
			{
				dlg.mDocument = Document;
				dlg.FillList();
				// Shown modally over the document's active action control.
				DialogResult res = FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl);
				// Redrawn whatever the result, as the changes were applied while the dialog was
				// open.
				Document.Redraw(true);
				return res;
			}
		}
	}
}

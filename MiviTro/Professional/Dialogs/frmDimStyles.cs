/*
 * Lists a document's dimension styles, shows the selected one in a property grid, and chooses
 * which style becomes active. Show adds the document's style objects to the list, records the
 * active style through SetCurrent and selects it, which also puts it in the grid through
 * SelectedIndexChanged. Set Current only records the selected style in mCurrent and the label; the
 * document's ActiveDimStyle changes only on OK. Nothing in this class reverts edits made in the
 * grid when the user cancels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Lists the dimension styles of a document, edits the selected one in a property grid and sets the active one.</summary>
	public class frmDimStyles : Form
	{
		protected ListBox listStyles;
		protected PropertyGrid gridStyle;
		protected Label labCurrent;
		protected Button butSetCurrent;
		protected Button butOK;
		protected Button butCancel;
		/// <summary>
		/// Style that becomes ActiveDimStyle on OK; it starts as the document's active style.
		/// </summary>
		vdDimstyle mCurrent;

		public frmDimStyles()
		{
			listStyles = new ListBox();
			listStyles.Name = "listStyles";
			listStyles.Location = new Point(12, 12);
			listStyles.Size = new Size(160, 316);
			// Selecting an item puts that style object in the grid; with no selection the grid
			// shows nothing.
			listStyles.SelectedIndexChanged += delegate { gridStyle.SelectedObject = listStyles.SelectedItem; };
			gridStyle = new PropertyGrid();
			gridStyle.Location = new Point(184, 12);
			gridStyle.Size = new Size(300, 316);
			gridStyle.ToolbarVisible = false;
			labCurrent = new Label();
			labCurrent.AutoSize = true;
			labCurrent.Location = new Point(12, 343);
			butSetCurrent = new Button();
			butSetCurrent.Name = "butSetCurrent";
			butSetCurrent.Text = "Set Current";
			butSetCurrent.Width = 90;
			butSetCurrent.Location = new Point(184, 338);
			butSetCurrent.Click += new EventHandler(butSetCurrent_Click);
			butOK = new Button();
			butOK.Text = "OK";
			butOK.DialogResult = DialogResult.OK;
			butOK.Location = new Point(328, 338);
			butCancel = new Button();
			butCancel.Text = "Cancel";
			butCancel.DialogResult = DialogResult.Cancel;
			butCancel.Location = new Point(409, 338);
			Controls.AddRange(new System.Windows.Forms.Control[] { listStyles, gridStyle, labCurrent, butSetCurrent, butOK, butCancel });
			AcceptButton = butOK;
			CancelButton = butCancel;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Dimension Styles";
			ClientSize = new Size(496, 373);
		}

		void SetCurrent(vdDimstyle style)
		{
			mCurrent = style;
			// A null style leaves the label as "Current: " with no name.
			labCurrent.Text = "Current: " + (style == null ? "" : style.Name);
		}

		void butSetCurrent_Click(object sender, EventArgs e)
		{
			vdDimstyle style = listStyles.SelectedItem as vdDimstyle;
			// With nothing selected, or an item that is not a vdDimstyle, the current style stays
			// as it was.
			if (style != null) SetCurrent(style);
		}

		/// <summary>Shows the dimension styles of the document; on OK the style set current becomes its ActiveDimStyle and the drawing is redrawn.</summary>
		public static DialogResult Show(vdDocument Document)
		{
			using (frmDimStyles dlg = FenberelDialogs.getDialogRes(typeof(frmDimStyles), Document) as frmDimStyles)
			{
				foreach (object style in Document.DimStyles.GetNotDeletedItemsAndVisibleOnForms()) dlg.listStyles.Items.Add(style);
				dlg.SetCurrent(Document.ActiveDimStyle);
				// Items are added before this line so the active style can be found and selected;
				// if it is not in the list, nothing is selected and the grid stays empty.
				dlg.listStyles.SelectedItem = Document.ActiveDimStyle;
				DialogResult res = FenberelDialogs.ShowDialog(dlg, Document, Document.ActiveActionControl);
				// mCurrent is null only when the document had no active style and Set Current was
				// never pressed; then the active style is left as it was.
				if (res == DialogResult.OK && dlg.mCurrent != null) Document.ActiveDimStyle = dlg.mCurrent;
				// The redraw also runs after Cancel, so edits made in the grid show in the drawing
				// either way.
				Document.Redraw(true);
				return res;
			}
		}
	}
}

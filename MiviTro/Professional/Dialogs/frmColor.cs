using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Picks a color; the vdColor given is changed in place when the user confirms.</summary>
	public class frmColor : Form
	{
		readonly vdColorSelectionControl mSelection;

		public frmColor(vdColor color) : this(color, true) { }

		/// <param name="showByLayerByBlock">False hides the ByLayer and ByBlock choices.</param>
		public frmColor(vdColor color, bool showByLayerByBlock)
		{
			mSelection = new vdColorSelectionControl(color, null, !showByLayerByBlock);
			// the form takes the control's size before the control fills the form
			ClientSize = mSelection.Size;
			mSelection.Dock = DockStyle.Fill;
			mSelection.ColorSelected += new ColorSelectedHandler(selection_ColorSelected);
			Controls.Add(mSelection);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ShowInTaskbar = false;
			Text = "Select Color";
		}

		void selection_ColorSelected(int colorindex)
		{
			DialogResult = mSelection.UserResult;
			Close();
		}
	}
}

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>
	/// Dialogs exposed to COM hosts. InitializeFenberelDialogs must be called once with the
	/// document before any other member is used.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("940E4D45-03F6-4f17-9FEE-0E66428D4B93")]
	public interface IFenberelDialogs
	{
		/// <summary>
		/// Must call this function once to initialize all internal parameters.
		/// </summary>
		void InitializeFenberelDialogs(MiviTro.Professional.vdObjects.vdDocument Document);
		/// <summary>
		/// Returns false when the user cancels. The point, scales and angle are object-typed out
		/// values so that COM clients can receive them.
		/// </summary>
		bool CmdInsertBlockDialog(out string blockname, out object insertionPoint, out object scales, out object rotationAngle);
		/// <summary>
		/// Edits the attributes of the given insert and returns whether the user confirmed.
		/// </summary>
		bool EditAttrib(MiviTro.Professional.vdFigures.vdInsert EntityObject);
		/// <summary>
		/// Each Get...Dlg method is passed the value to show first and returns the value the user
		/// picked.
		/// </summary>
		MiviTro.Professional.vdObjects.vdColor GetColorDlg(MiviTro.Professional.vdObjects.vdColor defaultValue);
		MiviTro.Professional.vdPrimaries.vdHatchPattern GetHatchPatternDlg(MiviTro.Professional.vdPrimaries.vdHatchPattern defaultValue);
		MiviTro.Professional.Constants.VdConstLineWeight GetLineWeightDlg(MiviTro.Professional.Constants.VdConstLineWeight defaultValue);
		/// <summary>
		/// ShowBLayer controls whether the by-layer choice is offered in the list of line types.
		/// </summary>
		MiviTro.Professional.vdPrimaries.vdLineType GetLineTypeDlg(MiviTro.Professional.vdPrimaries.vdLineType defaultValue, bool ShowBLayer);
		bool GetOsnapDialog();
		bool LayerControl();
		bool PointStyleDlg();
		bool GetTextStylesDialog();
		bool GetExternalReferencesDialog();
		bool GetImagesDialog();
		bool GetLightsDialog();
		void GetBhatchDialog();
		void GetGroupsDialog();
		bool GetEditImageDialog(MiviTro.Professional.vdPrimaries.vdImageDef image);
		/// <summary>
		/// LocationX and LocationY place a dialog only when StartPosition allows a manual position.
		/// </summary>
		int LocationX { get; set; }
		int LocationY { get; set; }
		FormStartPosition StartPosition { get; set; }
		string FormTitle { get; set; }
		bool ShowVertexPolylineCross { get; set; }
		/// <summary>
		/// The bulge view mode of the vertex dialog is set and read through methods rather than a
		/// property. Its integer range is not checked here.
		/// </summary>
		void SetVertexDialogBulgeView(int value);
		int GetVertexDialogBulgeView();
		/// <summary>
		/// Pixel positions of the OK and Cancel buttons on the colour dialog, used together with
		/// ColorDialogOKCancelAlign.
		/// </summary>
		int ColorDialogOKLocationX { get; set; }
		int ColorDialogOKLocationY { get; set; }
		int ColorDialogCancelLocationX { get; set; }
		int ColorDialogCancelLocationY { get; set; }

		int ColorDialogOKWidth { get; set; }
		int ColorDialogCancelWidth { get; set; }
		/// <summary>
		/// The alignment flag type is nested in the FenberelDialogs class.
		/// </summary>
		FenberelDialogs.ColorDialogOKCancelAlignFlag ColorDialogOKCancelAlign { get; set; }
		/// <summary>
		/// Gets or set the point style Cross color
		/// </summary>
		System.Drawing.Color PointCrossColor { get; set; }
	}
}

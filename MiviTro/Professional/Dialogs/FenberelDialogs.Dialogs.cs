/*
 * Opens the library's dialogs for the document and parent kept by the class, each method turning
 * one dialog's outcome into a return value. When a dialog is not confirmed, the method keeps the
 * given default or the document's current setting. The methods use the document set through the
 * constructor or InitializeFenberelDialogs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>The dialogs of the library for the document given to InitializeFenberelDialogs (or the constructor).</summary>
	public partial class FenberelDialogs : IFenberelDialogs
	{
		/// <summary>
		/// Only stored and returned by the two methods below.
		/// </summary>
		int mVertexDialogBulgeView;

		public string FormTitle { get; set; } = "";
		public bool ShowVertexPolylineCross { get; set; } = true;
		public Color PointCrossColor { get; set; } = Color.Red;
		public int ColorDialogOKLocationX { get; set; }
		public int ColorDialogOKLocationY { get; set; }
		public int ColorDialogCancelLocationX { get; set; }
		public int ColorDialogCancelLocationY { get; set; }
		public int ColorDialogOKWidth { get; set; } = 75;
		public int ColorDialogCancelWidth { get; set; } = 75;

		public void SetVertexDialogBulgeView(int value) { mVertexDialogBulgeView = value; }
		public int GetVertexDialogBulgeView() { return mVertexDialogBulgeView; }

		/// <summary>Shows the viewports dialog for the active layout (a new split layout when it is not one).</summary>
		public bool GetMultiViewDialog()
		{
			// The as cast passes null when the active layout is not a vdLayoutSplit.
			return frmVPortsLayoutSplit.Show(mDocument, mDocument.ActiveLayOut as vdLayoutSplit) == DialogResult.OK;
		}

		public bool CmdInsertBlockDialog(out string blockname, out object insertionPoint, out object scales, out object rotationAngle)
		{
			bool explode, askAttributes;
			// Same dialog; the Explode and Ask values results are dropped.
			return CmdInsertBlockDialog(out blockname, out insertionPoint, out scales, out rotationAngle, out explode, out askAttributes);
		}

		/// <summary>CmdInsertBlockDialog that also gives the dialog's Explode check and whether attribute values are to be asked (Ask values).</summary>
		public bool CmdInsertBlockDialog(out string blockname, out object insertionPoint, out object scales, out object rotationAngle, out bool explode, out bool askAttributes)
		{
			// All out values are set first, so a cancelled dialog, or one closed with no block
			// name, returns false with nulls and false.
			blockname = null; insertionPoint = null; scales = null; rotationAngle = null; explode = false; askAttributes = false;
			using (InsertBlockDialog dlg = InsertBlockDialog.Show(mDocument))
			{
				if (dlg.DialogResult != DialogResult.OK || string.IsNullOrEmpty(dlg.BlockName)) return false;
				blockname = dlg.BlockName;
				insertionPoint = dlg.InsertionPoint;
				scales = dlg.Scales;
				rotationAngle = dlg.Rotation;
				explode = dlg.Explode;
				askAttributes = dlg.AskAttributes;
				return true;
			}
		}

		public bool EditAttrib(vdInsert EntityObject)
		{
			return EditAttribDialog.Show(mDocument, EntityObject) == DialogResult.OK;
		}

		public vdColor GetColorDlg(vdColor defaultValue)
		{
			// The dialog edits a clone, so cancelling leaves defaultValue unchanged; with a null
			// default, OK gives a new vdColor and cancel gives null.
			vdColor color = defaultValue == null ? new vdColor() : defaultValue.Clone() as vdColor;
			using (frmColor dlg = new frmColor(color))
				return ShowDialog(dlg, mDocument, mParent) == DialogResult.OK ? color : defaultValue;
		}

		public vdHatchPattern GetHatchPatternDlg(vdHatchPattern defaultValue)
		{
			GetHatchPatternsDialog dlg = GetHatchPatternsDialog.Show(mDocument, mParent, defaultValue);
			return dlg.DialogResult == DialogResult.OK ? dlg.finalSelected : defaultValue;
		}

		public VdConstLineWeight GetLineWeightDlg(VdConstLineWeight defaultValue)
		{
			GetLineWeightDialog dlg = GetLineWeightDialog.Show(mDocument, mParent, defaultValue, true);
			return dlg.DialogResult == DialogResult.OK ? dlg.finalSelected : defaultValue;
		}

		public vdLineType GetLineTypeDlg(vdLineType defaultValue, bool ShowBLayer)
		{
			// The dialog works on names: an empty name is passed for a null default, and the
			// chosen name is looked up in the document's line types, falling back to defaultValue
			// when no line type of that name exists.
			GetLineTypeDialog dlg = GetLineTypeDialog.Show(mDocument, mParent, defaultValue == null ? "" : defaultValue.Name, ShowBLayer);
			if (dlg.DialogResult != DialogResult.OK) return defaultValue;
			return mDocument.LineTypes.FindName(dlg.finalSelected) ?? defaultValue;
		}

		public bool GetOsnapDialog() { return OSnapDialog.Show(mDocument) == DialogResult.OK; }
		public bool LayerControl() { return LayersDialog.Show(mDocument) == DialogResult.OK; }
		public bool GetTextStylesDialog() { return frmTextStyle.Show(mDocument) == DialogResult.OK; }
		public bool GetImagesDialog() { return FrmImageDefs.Show(mDocument) == DialogResult.OK; }
		/// <summary>
		/// frmLightManager.Show already returns a bool; the groups dialog returns nothing to
		/// report.
		/// </summary>
		public bool GetLightsDialog() { return frmLightManager.Show(mDocument); }
		public void GetGroupsDialog() { frmGroups.Show(mDocument); }
		public bool GetEditImageDialog(vdImageDef image) { return FrmImageEdit.Show(mDocument, image) == DialogResult.OK; }

		/// <summary>Edits the hatch properties used for new hatches of the document.</summary>
		public void GetBhatchDialog()
		{
			vdHatchProperties hp = frmGetHatchDialog.Show(mDocument.ActiveHatchProperties, mDocument);
			// A null result leaves the document's active hatch properties as they were.
			if (hp != null) mDocument.ActiveHatchProperties = hp;
		}

		public bool PointStyleDlg() { return frmPointStyle.Show(mDocument) == DialogResult.OK; }
		public bool GetExternalReferencesDialog() { return frmExternalReferences.Show(mDocument) == DialogResult.OK; }
		public bool GetDimStylesDialog() { return frmDimStyles.Show(mDocument) == DialogResult.OK; }
	}
}

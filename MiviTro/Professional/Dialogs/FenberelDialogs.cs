using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>Creates and shows the dialogs of the library for a document; the static members are shared by all dialogs.</summary>
	[System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None), System.Runtime.InteropServices.Guid("940E4D45-03F6-4f17-9FEE-0E66428D4B94")]
	public partial class FenberelDialogs
	{
		/// <summary>Where the OK and Cancel buttons of the colour dialog are aligned.</summary>
		public enum ColorDialogOKCancelAlignFlag { Left = 0, Center = 1, Right = 2 }

		/// <summary>Which dialogs take the back and fore colours of their parent.</summary>
		[Flags]
		public enum ApplyParentColorsEnum { None = 0, ColorSelection = 1 }

		internal static ColorDialogOKCancelAlignFlag mColorDialogOKCancelAlign = ColorDialogOKCancelAlignFlag.Right;

		public static ApplyParentColorsEnum ApplyParentColors { get; set; } = ApplyParentColorsEnum.None;

		/// <summary>Start position given to every dialog shown through ShowDialog.</summary>
		public static FormStartPosition staticStartPosition
		{
			get { return fenberelDialogProperties.StartPosition; }
			set { fenberelDialogProperties.StartPosition = value; }
		}

		/// <summary>Creates the dialog of the given type; under a Spanish UI culture the translated form of vdFormsRes is used when there is one.</summary>
		public static object getDialogRes(Type dialogType, vdDocument doc)
		{
			if (dialogType == null) return null;
			Type t = dialogType;
			if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "es")
			{
				Type res = dialogType.Assembly.GetType("vdFormsRes." + dialogType.Name, false);
				if (res != null && dialogType.IsAssignableFrom(res)) t = res;
			}
			return System.Activator.CreateInstance(t, true);
		}

		/// <summary>Shows a form modally at the start position set for the dialogs.</summary>
		public static DialogResult ShowDialog(Form dlg, vdDocument doc, IWin32Window parent)
		{
			if (dlg == null) return DialogResult.Cancel;
			dlg.StartPosition = staticStartPosition;
			if (staticStartPosition == FormStartPosition.Manual) dlg.Location = fenberelDialogProperties.Location;
			if (parent == null) return dlg.ShowDialog();
			return dlg.ShowDialog(parent);
		}

		/// <summary>Shows a common dialog (open, save, folder...) modally.</summary>
		public static DialogResult ShowDialog(CommonDialog dlg, vdDocument doc, IWin32Window parent)
		{
			if (dlg == null) return DialogResult.Cancel;
			if (parent == null) return dlg.ShowDialog();
			return dlg.ShowDialog(parent);
		}

		vdDocument mDocument;
		System.Windows.Forms.Control mParent;

		public FenberelDialogs() { }
		public FenberelDialogs(vdDocument document, System.Windows.Forms.Control parent)
		{
			mDocument = document;
			mParent = parent;
		}

		public void InitializeFenberelDialogs(vdDocument Document)
		{
			mDocument = Document;
			if (Document != null) mParent = Document.ActiveActionControl;
		}

		public int LocationX { get { return fenberelDialogProperties.Location.X; } set { fenberelDialogProperties.Location = new Point(value, fenberelDialogProperties.Location.Y); } }
		public int LocationY { get { return fenberelDialogProperties.Location.Y; } set { fenberelDialogProperties.Location = new Point(fenberelDialogProperties.Location.X, value); } }
		public FormStartPosition StartPosition { get { return staticStartPosition; } set { staticStartPosition = value; } }
		public ColorDialogOKCancelAlignFlag ColorDialogOKCancelAlign { get { return mColorDialogOKCancelAlign; } set { mColorDialogOKCancelAlign = value; } }
	}
}

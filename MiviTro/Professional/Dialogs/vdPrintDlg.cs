using System;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.Dialogs
{
    /// <summary>Opens the print dialog of a layout (frmPrintManager) with the initial options.</summary>
    public static class vdPrintDlg
    {
        [Flags]
        public enum vdPrintInitialFlags
        {
            Default = 0,
            OnlyDialogResult = 1,
            EntendsChecked = 2,
            ScaleToFitChecked = 4,
            PartialViewChecked = 8,
        }

        /// <summary>Shows the print dialog of the layout (the active one when null), or of each layout of printrange (indexes of doc.LayOuts, -1 the model); false when cancelled.</summary>
        public static bool Show(vdPrintInitialFlags flags, vdDocument doc, vdLayout layout, int[] printrange, IWin32Window owner)
        {
            if (doc == null) return false;
            if (printrange == null || layout != null)
            {
                vdLayout lay = layout ?? doc.ActiveLayOut;
                return lay.Printer.DialogPreview(flags);
            }
            bool ok = true;
            foreach (int i in printrange)
            {
                vdLayout lay = (i < 0 || i >= doc.LayOuts.Count) ? doc.Model : doc.LayOuts[i];
                ok &= lay.Printer.DialogPreview(flags);
            }
            return ok;
        }
    }
}

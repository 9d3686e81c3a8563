/*
 * Declares the COM-visible interface of the line weight combo. It sets and reads the user's line
 * weight, its document, the main form and how many weights are shown. It also covers the
 * selection, background and text colors, the font, which SetLineWeightFont builds from a name,
 * size and style number, and whether an icon image is shown.
 */
using System.Runtime.InteropServices;
using MiviTro.Professional.Constants;

namespace vdLineWeightComboBox
{
    /// <summary>The COM interface of vdLineWeightCombo.</summary>
    [ComVisible(true), Guid("7C1D4E22-9A3B-4F66-8D2C-5B4F1E6A9C72")]
    public interface IvdLineWeightCombo
    {
        VdConstLineWeight UserLineWeight { get; set; }
        MiviTro.Professional.vdObjects.vdDocument LineWeightDocument { get; set; }
        System.Windows.Forms.Form ApplicationsMainForm { get; set; }
        System.Drawing.Color SelectedLineWeightColor { get; set; }
        System.Drawing.Color BackgroundColor { get; set; }
        System.Drawing.Color TextColor { get; set; }
        System.Drawing.Font LineWeightFont { get; set; }
        void SetLineWeightFont(string name, float size, int style);
        int MaxNumberOfLineWeightsShown { get; set; }
        bool ShowIconImage { get; set; }
    }
}

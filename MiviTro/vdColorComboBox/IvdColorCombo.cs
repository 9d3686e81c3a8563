/*
 * Declares the members COM clients see on the color combo: the user's color, the document and main
 * form it works with, and its looks, meaning the background and text colors, font and icon image.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;

namespace vdColorComboBox
{
    /// <summary>The COM interface of vdColorCombo.</summary>
    [ComVisible(true), Guid("2FA353C0-2118-46db-9855-A6A43D9F615C")]
    public interface IvdColorCombo
    {
        vdColor UserColor { get; set; }
        vdDocument ColorDocument { get; set; }
        System.Windows.Forms.Form ApplicationsMainForm { get; set; }
        Color BackgroundColor { get; set; }
        Color TextColor { get; set; }
        Font ColorFont { get; set; }
        void SetColorFont(string name, float size, int style);
        bool ShowIconImage { get; set; }
    }
}

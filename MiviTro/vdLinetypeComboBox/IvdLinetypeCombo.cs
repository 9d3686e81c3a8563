/*
 * Declares the COM-visible interface of the line type combo. It sets and reads the user's line
 * type, the document whose line types it works on, the main form and how many line types are
 * shown. It also covers the selection, background and text colors, the font, which SetLinetypeFont
 * builds from a name, size and style number, and whether an icon image is shown.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace vdLinetypeComboBox
{
    /// <summary>The COM interface of vdLinetypeCombo.</summary>
    [ComVisible(true), Guid("A41C8F5E-6B2D-4E1A-9C3F-8D7E2B5A1C94")]
    public interface IvdLinetypeCombo
    {
        vdLineType UserLinetype { get; set; }
        vdDocument LinetypesDocument { get; set; }
        Form ApplicationsMainForm { get; set; }
        int MaxNumberOfLinetypesShown { get; set; }
        Color SelectedLinetypeColor { get; set; }
        Color BackgroundColor { get; set; }
        Color TextColor { get; set; }
        Font LinetypeFont { get; set; }
        void SetLinetypeFont(string name, float size, int style);
        bool ShowIconImage { get; set; }
    }
}

/*
 * Declares the COM-visible interface of the layers combo. It sets and reads the user's layer, the
 * document whose layers it works on, the application's main form and how many layers are shown. It
 * also covers the colors for the selection, frozen layers, background and text, and the layer
 * font, which SetLayerFont builds from a name, size and style number.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace vdLayersComboBox
{
    /// <summary>The COM interface of vdLayersCombo.</summary>
    [ComVisible(true), Guid("5E3A2C11-7F0B-4C55-9B1A-3D2E7C4A8B61")]
    public interface IvdLayersCombo
    {
        vdLayer UserLayer { get; set; }
        vdDocument LayersDocument { get; set; }
        Form ApplicationsMainForm { get; set; }
        int MaxNumberOfLayersShown { get; set; }
        Color SelectedLayerColor { get; set; }
        Color FrozenLayerTextColor { get; set; }
        Color BackgroundColor { get; set; }
        Color TextColor { get; set; }
        Font LayerFont { get; set; }
        void SetLayerFont(string name, float size, int style);
    }
}

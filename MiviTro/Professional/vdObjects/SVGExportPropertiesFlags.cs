using System;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>Options of the SVG export.</summary>
    [Flags]
    public enum SVGExportPropertiesFlags
    {
        Default = 0,
        EmbedImages = 1,
        TextAsPaths = 2,
    }
}

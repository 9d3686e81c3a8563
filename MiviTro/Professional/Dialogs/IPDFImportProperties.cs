/*
 * Internal settings for importing PDF content: the IUnits members plus a scale, a rotation and
 * import flags.
 */
using MiviTro.Geometry;
using static MiviTro.Professional.vdObjects.vdFileProperties;
using System.Runtime;

namespace MiviTro.Professional.Dialogs
{
    interface IPDFImportProperties : IUnits
    {
        double Scale { get; set; }
        double Rotation { get; set; }
        PDFImportPropertiesFlags ImportFlags { get; set; }
    }
}

using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// vdPolyfaceHatched Interface: a polyface filled with a hatch pattern.
    /// </summary>
    [ComVisible(true), Guid("3F5A7C9E-1B3D-4E6F-9A0B-C1D2E3F4A5B6")]
    public interface IvdPolyfaceHatched : IvdPolyface
    {
        vdHatchPattern HatchPattern { get; set; }
        double HatchScale { get; set; }
        double HatchAngle { get; set; }
        gPoint HatchOrigin { get; set; }
    }
}

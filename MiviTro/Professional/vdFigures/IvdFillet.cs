/*
 * Declares a single COM-visible method that fillets the implementing object against another curve.
 */
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Interface to implement Fillet
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
        System.Runtime.InteropServices.GuidAttribute("9BACDBB7-7426-4E80-A101-5890E977DB59")]
    public interface IvdFillet
    {
        /// <summary>
        /// withObject is passed by ref, so the caller's curve reference may be replaced; arc is an
        /// out parameter, so it is assigned on every return alongside the bool result.
        /// </summary>
        bool Fillet(double Radius, ref vdCurve withObject, gPoint pointOnThis, gPoint pointOnWithObject, out vdArc arc);
    }
}

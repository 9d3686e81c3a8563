using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Interface for vdHatch vdFigrue
    /// </summary>
    [ComVisibleAttribute(true), Guid("137527E5-341F-4569-965B-1AA4BAC1E55A")]
    public interface IvdHatchFigure
    {
        /// <summary>
        /// Gets or sets the HatchProperties object.
        /// </summary>
        /// <value>
        /// The HatchProperties.
        /// </value>
        vdHatchProperties HatchProperties { get; set; }
    }
}

using System.Runtime.InteropServices;
using MiviTro.DrawElements;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
using System;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// vdHatchPattern Interface.
    /// </summary>
    [ComVisibleAttribute(true), Guid("B7BD2DC7-40BD-4F69-8B33-6AE4CCA749D5")]
    public interface IvdHatchPattern : IvdPrimary
    {
        /// <summary>
        /// Copies the specified from vdHatchPattern object.
        /// </summary>
        /// <param name="from">From vdHatchPattern object.</param>
        void CopyFrom(vdHatchPattern from);
        /// <summary>
        /// Determines whether this vdHatchPattern is solid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this vdHatchPattern is solid; otherwise, <c>false</c>.
        /// </returns>
        bool IsSolid();

        /// <summary>
        /// Gets or sets the name of the vdHatchPattern.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }
        /// <summary>
        /// Gets or sets the pattern lines.
        /// </summary>
        /// <value>The pattern lines.</value>
        grPatternLines PatternLines { get; set; }

        /// <summary>
        /// Transforms the specified mat.
        /// </summary>
        /// <param name="mat">The mat.</param>
        void Transform(Matrix mat);

        /// <summary>
        /// Transforms the specified rotation.
        /// </summary>
        /// <param name="rotation">The rotation.</param>
        /// <param name="scale">The scale.</param>
        void Transform(double rotation, double scale);
        /// <summary>
        /// Gets or sets a value indicating whether [visible on forms].
        /// </summary>
        /// <value>
        /// <c>true</c> if [visible on forms]; otherwise, <c>false</c>.
        /// </value>
        bool VisibleOnForms { get; set; }

        /// <summary>
        /// Determines whether this instance is calculated by DPIY properties.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is calculated by DPI otherwise, <c>false</c>.
        /// </returns>
        bool IsByDpiy();

        /// <summary>
        /// Modify this vdHatchPattern using the given dpi and pixel size.
        /// </summary>
        /// <param name="dpi">The dpi.</param>
        /// <param name="pixelsize">The pixelsize.</param>
        void ModifyByDpi(double dpi, double pixelsize);
    }
}

using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;
using System;
using System.Drawing;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Interface for vdHatchProperties
    /// </summary>
    [ComVisibleAttribute(true), Guid("65389899-84F6-4F42-9130-B4B093186B72")]
    public interface IvdHatchProperties : IvdBaseObject, IBaseObject
    {
        /// <summary>
        /// Copies the properties of the hatch object.
        /// </summary>
        /// <param name="from">The from vdHatchProperties.</param>
        void CopyFrom(vdHatchProperties from);
        /// <summary>
        /// Gets or sets a value indicating whether the boundary will drawn [handles <see cref="vdHatchFigure"/>].
        /// </summary>
        /// <value>
        /// <c>true</c> if drawing the bounary is enabled; otherwise, <c>false</c>.
        /// </value>
        bool DrawBoundary { get; set; }
        /// <summary>
        /// Gets or sets the fill backgound color.
        /// </summary>
        /// <value>
        /// The color of the fill backgound.
        /// </value>
        vdColor FillBkColor { get; set; }
        /// <summary>
        /// Gets or sets the color of the fill.
        /// </summary>
        /// <value>
        /// The color of the fill.
        /// </value>
        vdColor FillColor { get; set; }
        /// <summary>
        /// Gets or sets the fill mode.
        /// </summary>
        /// <value>
        /// The fill mode.
        /// </value>
        VdConstFill FillMode { get; set; }
        /// <summary>
        /// Gets or sets the hatch angle.
        /// </summary>
        /// <value>
        /// The hatch angle.
        /// </value>
        double HatchAngle { get; set; }
        /// <summary>
        /// Gets or sets the vdBlock of the hatch fill
        /// </summary>
        /// <value>
        /// The fill vdBlock object.
        /// </value>
        vdBlock HatchBlock { get; set; }
        /// <summary>
        /// Gets or sets the Image of the hatch fill.
        /// </summary>
        /// <value>
        /// The vdImageDef.
        /// </value>
        vdImageDef HatchImage { get; set; }
        /// <summary>
        /// Gets or sets the vdHatchPattern of the hatch fill.
        /// </summary>
        /// <value>
        /// The vdHatchPattern object.
        /// </value>
        vdHatchPattern HatchPattern { get; set; }
        /// <summary>
        /// Gets or sets the hatch scale.
        /// </summary>
        /// <value>
        /// The hatch scale.
        /// </value>
        double HatchScale { get; set; }

        /// <summary>
        /// Gets or sets the transparency of the hatch fill color. 
        /// </summary>
        /// <value>
        /// The Transparency.
        /// </value>
        byte Solid2dTransparency { get; set; }
        /// <summary>
        /// Transformby the specified matrix.
        /// </summary>
        /// <param name="mat">The matrix.</param>
        void Transformby(Matrix mat);
        /// <summary>
        /// Transformbies the specified rotation and scale.
        /// </summary>
        /// <param name="rotation">The rotation angle in radians.</param>
        /// <param name="scale">The scale.</param>
        void Transformby(double rotation, double scale);
        /// <summary>
        /// Updates this vdHatchProperties object.
        /// </summary>
        void Update();
        /// <summary>
        /// Gets or sets the gradient type.
        /// </summary>
        /// <value>
        /// The gradient type.
        /// </value>
        vdGdiPenStyle.GradientType gradientTypeProp { get; set; }
        /// <summary>
        /// Gets or sets the gradient color2.
        /// </summary>
        /// <value>
        /// The vdColor.
        /// </value>
        vdColor gradientColor2 { get; set; }
        /// <summary>
        /// Gets or sets the gradient angle.
        /// </summary>
        /// <value>
        /// The gradient angle.
        /// </value>
        double gradientAngle { get; set; }
        /// <summary>
        /// Gets or sets the hatching method.
        /// </summary>
        /// <value>
        /// The vdRender.HatchingMethod.
        /// </value>
        vdRender.HatchingMethod HatchMode { get; set; }

        /// <summary>
        /// Gets or sets the hatch origin.
        /// </summary>
        /// <value>
        /// The hatch origin.
        /// </value>
        gPoint HatchOrigin { get; set; }
        /// <summary>
        /// Gets or sets the block offset x directory.
        /// </summary>
        /// <value>
        /// The block offset x directory.
        /// </value>
        double BlockOffsetXdir { get; set; }
        /// <summary>
        /// Gets or sets the block offset y directory.
        /// </summary>
        /// <value>
        /// The block offset y directory.
        /// </value>
        double BlockOffsetYdir { get; set; }

        /// <summary>
        /// Explodes the current object to an array of <see cref="vdEntities"/> objects.
        /// </summary>
        /// <returns>a <see cref="vdEntities"/> that contains the exploded entities.</returns>
        vdEntities Explode();
        /// <summary>
        /// Gets a list of <see cref="vdCurve"/>s that are created by the intersections of the hatch pattern with the boundary object.
        /// </summary>
        /// <param name="curveResolution">The resolution at which the boundary is broken up into small segments.</param>
        /// <param name="pixelSize">The pixel size.</param>
        /// <returns>a list of <see cref="vdCurve"/></returns>
        vdCurves GetFilledRegions(int curveResolution, double pixelSize);
        /// <summary>
        /// Reports whether the hatch lies in a single plane, so it can be filled as a flat 2D
        /// region. The equality argument is the tolerance used when comparing coordinates, so a
        /// larger value accepts hatches that are nearly but not exactly planar.
        /// </summary>
        bool Is2D(double equality );
    }
}

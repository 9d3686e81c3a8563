using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Serialize;
using System.Drawing.Design;
using System;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Interface for vdSectionClip
    /// </summary>
    [ComVisibleAttribute(true), Guid("4FAD80E3-055D-4772-B057-52A65094225E")]
    public interface IvdSectionClip : IvdBaseObject, IBaseObject
    {
        /// <summary>
        /// Marks the section clip as deleted; this is separate from Enable, which only switches the
        /// clipping on or off.
        /// </summary>
        bool Deleted { get; set; }
        /// <summary>
        /// The section vector direction pointing to the culling area 
        /// </summary>
        /// <value>
        /// The direction.
        /// </value>
        Vector Direction { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IvdSectionClip" /> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        bool Enable { get; set; }
        /// <summary>
        /// Gets or sets the section name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }
        /// <summary>
        /// The origin point on the section plane 
        /// </summary>
        /// <value>
        /// The origin point.
        /// </value>
        gPoint OriginPoint { get; set; }

        /// <summary>
        /// Tests whether a point, given in object coordinates, lies on the visible side of the
        /// section plane. object2World carries the point into world coordinates before the test.
        /// </summary>
        bool IsSectionVisible(gPoint pt, Matrix object2World);
        /// <summary>
        /// Same test for a set of points, all transformed by the same object2World matrix.
        /// </summary>
        bool IsSectionVisible(gPoints pts, Matrix object2World);

        /// <summary>
        /// Transformation from section coordinate system into wcs 
        /// </summary>
        /// <value>
        /// The object2 section matrix.
        /// </value>
        Matrix Object2SectionMatrix { get; }
        /// <summary>
        /// Gets or sets a value indicating whether [draw section lines].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [draw section lines]; otherwise, <c>false</c>.
        /// </value>
        bool DrawSectionLines { get; set; }
        /// <summary>
        /// Clips the segment from p1 to p2 against the section plane. The clipped end points are
        /// returned through npt1 and npt2, and the result reports whether any part of the segment
        /// remains.
        /// </summary>
        bool ClipLine(gPoint p1, gPoint p2, ref gPoint npt1, ref gPoint npt2);
    }
}

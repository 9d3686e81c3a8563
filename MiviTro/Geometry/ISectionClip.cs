namespace MiviTro.Geometry 
{
    #region InetrfaceSectionClip
    /// <summary>
    /// ISectionClip interface.
    /// A section clip is an 3D abstraction described by an origin point and a normal direction.
    /// Any geometry intersects (but not contained) in the above plane (considering the normal direction)
    /// would projected on this plane  (using the <see cref="Object2SectionMatrix"/>) on the 2D section plane. <br></br>
    /// This way it gives the illustion of a cross section in a 3D workspace.<br></br>
    /// Any object that is behind the direction is not going to be displayed at all. The side that the direction is pointing to is not going to<br></br>
    /// be displayed as 3D Entities. But hellper 2D entities will be draw as well as <br></br>
    /// 3D entities that have special treatment in the SelectionClip object.<br></br>
    /// The section cliping defined by this interface has the following characteristics :<br></br> 
    /// - Every 3d geometric enities that are intersecting (but not contained) are shown using the geometric intersection points. <br></br>
    ///   For example an intersection line between a line and a plane.<br></br>
    /// - Every 2D objects are shown. If they are contained on the clip direction side (but not contained) they are projected using the <see cref="Object2SectionMatrix"/><br></br>
    /// - Any 3D object that is behind the section clip side is not visible at all<br></br>
    /// - Text and Mtext are not exploded.They are projected but does not supports shx fonts. Only True Type Fonts with glf can have<br></br>
    ///   this billusion. Hatches are not exploded. Please note that hatches might not look as expected especially<br></br>
    ///   the associative hatches which are their boundary are complex lines and not polylines. True type glf fonts are supported.<br></br>
    /// - Dimensions are projected based on the assumption that dimension projected lines are parallel with respect<br></br>
    ///   to the <see cref="Object2SectionMatrix"/><br></br>
    /// - Dimension text always point in the viewing direction. If dimension plane is not parallel to this view<br></br>
    ///   vtdrawtype.AlwaysPointinViewardDirection flag should be applied. This flag is applied for all dimension..<br></br>
    /// - Linetype definitions ignores the section and are displayed projected in the plane. This only valid if<br></br>
    ///   LineType scale across the elements does not change.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("866769FD-AA35-407b-B55C-A8A7C042DC9A")]
    public interface ISectionClip
    {
        /// <summary>
        /// Gets the origin point.
        /// This is the origin point of the section clipping plane in world coordinates. 
        /// </summary>
        gPoint OriginPoint
        {
            // This point is in world coordinates, so anything that consumes it together with
            // object-space geometry has to transform it first.
            get;
        }
        /// <summary>
        /// Gets the direction.
        /// This is the normal direction of the section clipping plane. 
        /// </summary>
        Vector Direction
        {
            // The sign of this vector matters. 3D objects behind it are hidden entirely, while on
            // the side it points to only the intersections and 2D helpers are drawn, so reversing
            // it swaps which side vanishes.
            get;
        }
        /// <summary>
        /// Gets whether the plane is activated or not.
        /// If  it is then the<see cref="Direction"/> and the <see cref="OriginPoint"/> define if an object.
        /// is to display or not and what to display.
        /// </summary>
        bool Enable
        {
            // When this is false, OriginPoint and Direction do not decide whether or what an
            // object displays, and the plane is left out of ISectionClips.Count.
            get;
        }
        /// <summary>
        /// Projects 3D entities (<see cref="MiviTro.Geometry.gPoint.Z"/> may be zero) to 2D/3D
        /// intercepting the plane plane using the <see cref="OriginPoint"/> and the <see cref="Direction"/>.
        /// </summary>
        Matrix Object2SectionMatrix
        {
            // The matrix depends on both OriginPoint and Direction, so it has to describe the same
            // plane those two values give. A stale matrix would project entities onto a plane
            // other than the one used to decide what is clipped.
            get;
        }
    }
    #endregion
    #region Intreface SectionClips
    /// <summary>
    /// ISectionClips interface.
    /// This is an interface to clip items based on their position to an cross section plane. This interface is part of the <see cref="ISectionClip" /> interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.GuidAttribute("6F836701-E2DE-4644-8464-539356F46454")]
    public interface ISectionClips
    {
        /// <summary>
        /// Gets the total number of the active (enable is true) <see cref="ISectionClip" /> clip planes.  
        /// </summary>
        int Count
        {
            // Only planes whose Enable is true are counted, so this can be smaller than the number
            // of planes that exist, and zero when every plane is switched off.
            get;
        }
        /// <summary>
        /// Gets the <see cref="MiviTro.Geometry.ISectionClip"/> at  the specified index..
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        ISectionClip GetItemAtIndex(int index);
    }
    #endregion
}

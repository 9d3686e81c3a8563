using System;
using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Render
{
    #region public interface IClipLineObj
    /// <summary>
    /// Identity of this interface for COM clients; changing the GUID or the order of the members
    /// below breaks clients already built against it.
    /// </summary>
    [Guid("A520DBC2-F73B-4094-9789-EA0A58BBC098")]
    [ComVisible(true)]
    public interface IClipLineObj
    {
        /// <summary>
        /// Gets or sets the distnace of the right clipping plane to zero on the vertical axis
        /// in the current coordinate system
        /// </summary>
        double Xmax {get;set;}
        /// <summary>
        /// Gets or sets the position of the left clipping plane to zero on the vertical axis
        /// in the current coordinate system
        /// </summary>
        double Xmin {get;set;}
        /// <summary>
        /// Gets or sets the distnace of the upper clipping plane to zero on the horizontal axis
        /// in the current coordinate system
        /// </summary>
        double Ymax {get;set;}
        /// <summary>
        /// Gets or sets the distnace of the lower clipping plane to zero on the horizontal axis
        /// in the current coordinate system
        /// </summary>
        double Ymin {get;set;}
    }
    #endregion
}

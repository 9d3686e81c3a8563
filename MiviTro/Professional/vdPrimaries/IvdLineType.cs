using System;
using gi = MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;
using MiviTro.Actions;
using MiviTro.Professional.vdCollections;
using System.Runtime.InteropServices;
using MiviTro.Geometry;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// COM-visible contract for a line type; the Guid is its COM identity.
    /// </summary>
    [ComVisible(true)]
    [Guid("75F7297C-1F99-42D4-8BB6-724B7B440ADF")]
    public interface IvdLineType : IvdPrimary
    {
        /// <summary>
        /// Gets or sets the comment of this LineType
        /// </summary>
        string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the  MiviTro.Render.LineType object from this MiviTro.Professional.vdPrimaries.vdLineType
        /// </summary>
        /// <returns>MiviTro.Render.LineType object</returns>
        gi.LineType GetgrLineType();

        /// <summary>
        /// Returns true if the name of the LineType is ByBlock else false.
        /// </summary>
        /// <returns>True if the name of the LineType is ByBlock.</returns>
        bool IsByBlock();

        /// <summary>
        /// Returns true if the name of the LineType is ByLayer else false.
        /// </summary>
        /// <returns>True if the name of the LineType is ByLayer.</returns>
        bool IsByLayer();

        /// <summary>
        /// Gets or sets if  the scale of this LineType is dominant on application DPI or no
        /// </summary>
        bool IsDPIScale
        {
            // When true, dash lengths follow the screen DPI rather than drawing units.
            get;
            set;
        }

        /// <summary>
        /// Sets or gets the LineType name.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the MiviTro.Render.LineTypeSegments
        /// </summary>
        gi.LineTypeSegments Segments
        {
            // The dash and gap segments that define the pattern.
            get;
            set;
        }

        /// <summary>
        /// Sets the default values of this LineType
        /// </summary>
        void SetDefault();

        /// <summary>
        /// Returns or sets the way a lineType is drawed. If DrawMethod is gmo it means that white between segments will not drawed otherwise this will be drawed.
        /// </summary>
        gi.LineType.LineTypeDrawMethod DrawMethod
        {
            // Decides whether the gaps between segments are drawn.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets if the LineType is visible in LineType manager dialog or not.
        /// </summary>
        bool VisibleOnForms
        {
            get;
            set;
        }
    }
}

using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Render;

namespace MiviTro.Professional.Utilities
{
    /// <summary>The view of a render split in tiles (vdGlobals.SplitRender): area, center, size and perspective.</summary>
    internal class vdRenderViewProperties
    {
        internal int mWidth, mHeight;
        internal int mOriginalWidth, mOriginalHeight;
        internal Point mUL = Point.Empty;
        internal double mViewSize = 1.0;
        internal gPoint mViewCenter = new gPoint();
        internal vdRender.VdConstPerspectiveMod mperspectivemod;
        internal int div = 0;
        /// <summary>The extents, in view coordinates, of what is drawn.</summary>
        internal Box Extends = new Box();
    }
}

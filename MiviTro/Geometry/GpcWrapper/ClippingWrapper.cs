using MiviTro.Generics;

namespace MiviTro.Geometry.GpcWrapper
{ 
    /// <summary>
    /// Wrapper for the polygon clipping library.
    /// All interfacing to the clipping library
    /// goes through this class.
    /// </summary>
    internal class ClippingWrapper
    {
        /// <summary>
        /// The polygon goes to the clipping library unchanged, and its result comes back as is.
        /// </summary>
        public static Tristrip PolygonToTristrip(ClippingPolygon polygon)
        {
            return vdgpcgeo.Clip.convert_polygon_to_tristrip(polygon);
        }

        /// <summary>
        /// Subject and clip polygons are passed on in this order. Swapping them changes the result
        /// for operations that are not symmetric.
        /// </summary>
        public static ClippingPolygon Clip(ClippingOperation operation, ClippingPolygon subject_polygon, ClippingPolygon clipp_polygon)
        {
            return vdgpcgeo.Clip.clip_polygon(operation, subject_polygon, clipp_polygon);
        }
    }
}

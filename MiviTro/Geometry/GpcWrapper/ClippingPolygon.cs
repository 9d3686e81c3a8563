using System;

namespace MiviTro.Geometry.GpcWrapper
{
    /// <summary>
    /// Polygon as passed to and returned by the clipping library: NofContours contours, each
    /// flagged in ContourIsHole. The library reads the contours with the even-odd rule, so the
    /// flags of an input are not read; those of a result are set.
    /// </summary>
    internal class ClippingPolygon
    {
        public int NofContours;
        public bool[] ContourIsHole = new bool[0];
        public ClippingVertexList[] Contour = new ClippingVertexList[0];

        public ClippingPolygon()
        {
        }

        /// <summary>
        /// A polygon of one contour through the points, z left out.
        /// </summary>
        public ClippingPolygon(gPoints points)
        {
            ClippingVertex[] vertex = new ClippingVertex[points.Count];
            for (int i = 0; i < points.Count; i++)
                vertex[i] = new ClippingVertex(points[i].x, points[i].y);
            this.NofContours = 1;
            this.ContourIsHole = new bool[] { false };
            this.Contour = new ClippingVertexList[] { new ClippingVertexList(vertex) };
        }

        /// <summary>
        /// This polygon is the subject and polygon the clip polygon.
        /// </summary>
        public ClippingPolygon Clip(ClippingOperation operation, ClippingPolygon polygon)
        {
            return ClippingWrapper.Clip(operation, this, polygon);
        }

        public Tristrip ToTristrip()
        {
            return ClippingWrapper.PolygonToTristrip(this);
        }
    }
}

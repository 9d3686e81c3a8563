using System;

namespace MiviTro.Geometry.GpcWrapper
{
    /// <summary>
    /// A list of vertices: a contour of a ClippingPolygon, or a strip of a Tristrip where vertices
    /// 0,1,2 make the first triangle and every later vertex makes one more with the two before it.
    /// </summary>
    internal class ClippingVertexList
    {
        public int NofVertices;
        public ClippingVertex[] Vertex = new ClippingVertex[0];

        public ClippingVertexList(ClippingVertex[] vertex)
        {
            this.NofVertices = vertex.Length;
            this.Vertex = vertex;
        }

        public gPoints ToPoints()
        {
            gPoints points = new gPoints(this.NofVertices);
            for (int i = 0; i < this.NofVertices; i++)
                points.Add(new gPoint(this.Vertex[i].X, this.Vertex[i].Y));
            return points;
        }

        /// <summary>
        /// The outline of this strip.
        /// </summary>
        public gPoints TriStripToCountour()
        {
            return PolygonClipper.TriStripToCountourPoints(this.ToPoints());
        }

        /// <summary>
        /// The triangles of this strip as facelist records. Every second triangle is taken in
        /// reverse order (1,0,2 after 0,1,2), so all keep the turn of the first.
        /// </summary>
        public ClippingPolyFace TristripToPolyFace()
        {
            ClippingPolyFace polyface = new ClippingPolyFace();
            polyface.vertices.AddRange(this.ToPoints());
            for (int k = 0; k + 2 < this.NofVertices; k++)
            {
                int i1 = (k % 2 == 0) ? k : k + 1;
                int i2 = (k % 2 == 0) ? k + 1 : k;
                // Indices are one-based; the third is repeated to mark a triangle, then -1 for no color.
                polyface.facelist.AddItem(i1 + 1);
                polyface.facelist.AddItem(i2 + 1);
                polyface.facelist.AddItem(k + 3);
                polyface.facelist.AddItem(k + 3);
                polyface.facelist.AddItem(-1);
            }
            return polyface;
        }
    }
}

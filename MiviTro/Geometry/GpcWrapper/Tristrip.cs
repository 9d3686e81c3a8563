/*
 * Merges clipped triangle strips into one polyface by concatenating their vertices and renumbering
 * face indices; returns null when there are no strips.
 */
using System;

namespace MiviTro.Geometry.GpcWrapper
{
    internal class Tristrip
    {	
        public int NofStrips;
        public ClippingVertexList[] Strip = new ClippingVertexList[0];

        public ClippingPolyFace ToPolyface()
        {
            if (this.NofStrips == 0) return null;

            ClippingPolyFace polyface = new ClippingPolyFace();
            polyface = this.Strip[0].TristripToPolyFace();
            for (int s = 1; s < this.NofStrips; s++)
            {
                ClippingPolyFace tmp = this.Strip[s].TristripToPolyFace();
                // Entries of -1 are copied unchanged; every other index is shifted by the vertices
                // merged so far, so index 2 after a 4-vertex first strip becomes 6, which is why
                // the AddRange below runs after this loop.
                foreach (int index in tmp.facelist)
                {
                    if (index == -1)
                    {
                        polyface.facelist.AddItem(index);
                    }
                    else
                        polyface.facelist.AddItem(index + polyface.vertices.Count);
                }
                polyface.vertices.AddRange(tmp.vertices);
            }
            return polyface;
        }
    }
}

/*
 * Keeps 3D line segments so that adding one toggles it. A segment with no match is appended, and a
 * segment matching an existing entry within the tolerance removes that entry, so a segment added
 * twice cancels out. Matching ignores direction, and segments whose length is within the tolerance
 * of zero are skipped.
 */
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.Constants;
using System.Windows.Forms;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.Utilities
{
    internal class linesegments : vdArray<linesegment>
    {
        /// <summary>
        /// Creates a new instance of linesegments class.
        /// </summary>
        public linesegments()
        {

        }
        public void AddUnique(linesegment seg, double equality)
        {
            
                //eimaste arketa konta
                if (Globals.AreEqual(seg.length, 0.0f, equality))
                    return;
                // Linear scan, so each add costs time proportional to the current count.
                int index = this.contains(seg, equality);
                // A match removes rather than adds: adding A–B and then B–A leaves neither.
                if (index == -1) this.AddItem(seg);
                else this.RemoveAt(index);
            
        }
        public int contains(linesegment seg, double equality)
        {
            int index = 0;
            foreach (linesegment lseg in this)
            {
                if (seg.AreEqual(lseg, equality))
                    return index;
                index++;
            }
            return -1;
        }
    }
    internal class linesegment
    {
        public gPoint mp1;
        public gPoint mp2;
        public linesegment(gPoint p1, gPoint p2)
        {
            mp1 = p1;
            mp2 = p2;
        }
        /// <summary>
        /// True when the endpoints match in either order, each point compared within equality.
        /// </summary>
        public bool AreEqual(linesegment seg, double equality)
        {
            return ((mp1.AreEqual(seg.mp1, equality) && mp2.AreEqual(seg.mp2, equality))
                ||
                (mp1.AreEqual(seg.mp2, equality) && mp2.AreEqual(seg.mp1, equality)));
        }
        public double length
        {
            get
            {
                return mp1.Distance3D(mp2);
            }
        }
    };
}

using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

using MiviTro.Generics;

namespace MiviTro.Geometry
{
    /// <summary>
    /// A collection of Linesegments.
    /// </summary>
    [ComVisible(true),
        ClassInterface(ClassInterfaceType.None),
        ComDefaultInterface(typeof(ILineSegments)),
        Guid("11315634-97BD-42e0-887F-FED5FFC97756")]
    public class linesegments : ILineSegments, System.Collections.IEnumerable
    {
        /// linesegments
        private vdArray<linesegment> mItems = new vdArray<linesegment>();

        /// <summary>
        /// Constructs a default <see cref="linesegments"/>.
        /// </summary>
        public linesegments()
        { }

        /// <summary>
        /// Constructs a new <see cref="linesegments"/> with the specified polyline.
        /// </summary>
        /// <param name="pts">points describe the polyline</param>
        public linesegments(gPoints pts)
            : this()
        {
            // A polyline of N points yields N-1 segments; fewer than two points adds nothing.
            for (int i = 0; i < pts.Count - 1; i++)
            {
                AddItem(new linesegment(pts[i], pts[i + 1]));
            }

        }

        /// <summary>
        /// get array items
        /// </summary>
        public linesegment[] ArrayItems
        {
            get
            {
                // The backing array itself, which may be longer than Count, so that the segments
                // can be sorted in place (over their first Count slots).
                return mItems.ArrayItems;
            }
        }

        /// <summary>
        /// Adds a new unique <see cref="linesegment"/>.
        /// </summary>
        /// <param name="seg"></param>
        /// <param name="equality"></param>
        public void AddUnique(linesegment seg, double equality)
        {
            if (seg == null) return;
            // Segments shorter than equality are dropped, so a degenerate segment never enters the
            // collection.
            if (Globals.AreEqual(seg.length, 0, equality)) return;

            int index = contains(seg, equality);
            if (index == -1)
                AddItem(seg);

        }

        /// <summary>
        /// Returns the index of the first segment equal to seg within equality, or -1 when none
        /// matches.
        /// </summary>
        public int contains(linesegment seg, double equality)
        {
            int i = 0;
            foreach (linesegment l in this)
            {
                if (seg.AreEqual(l, equality))
                    return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Tries to attach seg to either end of the open polyline pts and returns false when
        /// neither endpoint touches it.
        /// </summary>
        private bool Joinlinesegment(gPoints pts, linesegment seg, double equality)
        {
            if (pts == null) return false;

            if (pts.Count == 0)
            {
                pts.Add(seg.mp1);
                pts.Add(seg.mp2);

                return true;
            }

            gPoint mBeginPoint = pts[0];
            gPoint mEndPoint = pts.Last();

            // A match at the start point reverses pts so the new point can still be appended at
            // the end; the order of pts flips each time this happens.
            if (seg.mp1.AreEqual(mBeginPoint, equality))
            {
                pts.Reverse();
                pts.Add(seg.mp2);
                return true;
            }

            if (seg.mp2.AreEqual(mBeginPoint, equality))
            {
                pts.Reverse();
                pts.Add(seg.mp1);
                return true;
            }

            if (seg.mp1.AreEqual(mEndPoint, equality))
            {
                pts.Add(seg.mp2);
                return true;
            }

            if (seg.mp2.AreEqual(mEndPoint, equality))
            {
                pts.Add(seg.mp1);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Consumes the first segment that joins pts, removing it from this collection so it is
        /// never used twice.
        /// </summary>
        private bool Join1(gPoints pts, double equality)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (Joinlinesegment(pts, this[i], equality))
                {
                    this.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Grows one polyline until no remaining segment touches its ends, so a curve is "closed"
        /// only if its segments meet end to end.
        /// </summary>
        private bool JoinOneCurve(vdArray<gPoints> collection, double equality)
        {
            gPoints pts = new gPoints();

            do
            {
                if (Join1(pts, equality) == false)
                    break;

            } while (true);

            if (pts.Count == 0) return false;

            // Curves with positive area are reversed so every returned curve has the same
            // orientation.
            if (pts.Area() > 0)
                pts.Reverse();

            collection.AddItem(pts);

            return true;
        }

        /// <summary>
        /// Returns a vdCollection containing gPoints objects that represent closed linestrings constructed by the segments of this collection.
        /// </summary>
        /// <param name="equality"></param>
        /// <returns></returns>
        /// <remarks>If Count is zero returns an empty collection. The original collection deletes all the objects while processing</remarks>
        public vdArray<gPoints> getJoinCurves(double equality)
        {
            vdArray<gPoints> curves = new vdArray<gPoints>();

            do
            {
                if (this.JoinOneCurve(curves, equality) == false)
                    break;

            } while (true);

            return curves;
        }

        /// <summary>
        /// Cuts the quad p0-p3 by the plane z = 0 and returns the crossing segment, or null when
        /// the face does not cross it.
        /// </summary>
        public static linesegment getFaceSectionLineSegment(gPoint p0, gPoint p1, gPoint p2, gPoint p3, double equality)
        {
            linesegment seg = null;

            // A face lying entirely on or above the plane gives no section, even when one of its
            // edges lies on the plane.
            if ((Globals.AreEqual(p0.z, 0, equality) || p0.z > 0) &&
                (Globals.AreEqual(p1.z, 0, equality) || p1.z > 0) &&
                (Globals.AreEqual(p2.z, 0, equality) || p2.z > 0) &&
                (Globals.AreEqual(p3.z, 0, equality) || p3.z > 0))
                return seg;

            if ((Globals.AreEqual(p0.z, 0, equality) || p0.z < 0) &&
                (Globals.AreEqual(p1.z, 0, equality) || p1.z < 0) &&
                (Globals.AreEqual(p2.z, 0, equality) || p2.z < 0) &&
                (Globals.AreEqual(p3.z, 0, equality) || p3.z < 0))
            {
                #region special case
                // A face lying on or below the plane returns only an edge whose two ends both lie
                // on the plane.
                if (Globals.AreEqual(p0.z, 0, equality) && Globals.AreEqual(p1.z, 0, equality))
                    return new linesegment(p0, p1);

                if (Globals.AreEqual(p1.z, 0, equality) && Globals.AreEqual(p2.z, 0, equality))
                    return new linesegment(p1, p2);

                if (Globals.AreEqual(p2.z, 0, equality) && Globals.AreEqual(p3.z, 0, equality))
                    return new linesegment(p2, p3);

                if (Globals.AreEqual(p3.z, 0, equality) && Globals.AreEqual(p0.z, 0, equality))
                    return new linesegment(p3, p0);
                #endregion special case

                return null;
            }


            gPoint p01, p12, p23, p30;

            // The default Vector and gPoint are passed as the plane normal and origin; a result of
            // 1 means the edge crosses the plane.
            int r0 = Globals.Intersection3DSegmentPlane(p0, p1, new Vector(), new gPoint(), out p01);
            int r1 = Globals.Intersection3DSegmentPlane(p1, p2, new Vector(), new gPoint(), out p12);
            int r2 = Globals.Intersection3DSegmentPlane(p2, p3, new Vector(), new gPoint(), out p23);
            int r3 = Globals.Intersection3DSegmentPlane(p3, p0, new Vector(), new gPoint(), out p30);

            // The first two crossing edges, in edge order, form the section; a quad crossing on
            // four edges keeps only the first pair.
            if (r0 == 1)
            {
                if (r1 == 1)
                    return new linesegment(p01, p12);
                if (r2 == 1)
                    return new linesegment(p01, p23);
                if (r3 == 1)
                    return new linesegment(p01, p30);
            }

            if (r1 == 1)
            {
                if (r2 == 1)
                    return new linesegment(p12, p23);
                if (r3 == 1)
                    return new linesegment(p12, p30);
            }

            if (r2 == 1 && r3 == 1)
                return new linesegment(p23, p30);

            return null;
        }

        /// <summary>
        /// transforms each Entity in the collection by the specified Matrix 
        /// </summary>
        /// <param name="mat"></param>
        public void Transformby(Matrix mat)
        {
            // An identity matrix would leave the segments unchanged, so the loop is skipped.
            if (mat.IsUnitMatrix() == true) return;
            foreach (linesegment l in this)
            {
                l.Transformby(mat);

            }
        }

        /// <summary>
        /// removes the Entity at the specified index
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            mItems.RemoveAt(index);
        }

        /// <summary>
        /// clears the collection
        /// </summary>
        public void RemoveAll()
        {
            mItems.RemoveAll();
        }

        /// <summary>
        /// Adds a <see cref="linesegment"/> item to the <see cref="linesegments"/>.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool AddItem(linesegment value)
        {
            return mItems.AddItem(value);
        }

        /// <summary>
        /// gets the Count of the Collection
        /// </summary>
        public int Count
        {
            get
            {
                return this.mItems.Count;
            }
        }

        public linesegment this[int index]
        {
            get
            {
                return this.mItems[index];
            }
        }
        #region IEnumerable Members
        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.mItems.GetEnumerator();
        }
        #endregion IEnumerator Members

        /// <summary>
        /// Add a collection of linesegments objects to the collection.
        /// </summary>
        /// <param name="c"></param>
        /// <param name="unique"></param>
        /// <param name="uniqueEquality"></param>
        public void AddRange(linesegments c, bool unique, double uniqueEquality)
        {
            if (c == null)
                return;

            foreach (linesegment l in c)
            {
                if (unique)
                    AddUnique((linesegment)l.Clone(), uniqueEquality);
                else
                    AddItem((linesegment)l.Clone());
            }
        }

        /// <summary>
        /// Transforms each entity in the collection by input Matrix.
        /// </summary>
        /// <param name="Matrix"></param>
        public void TransformBy(Matrix Matrix)
        {
            // Unlike Transformby, this applies the matrix even when it is the identity.
            foreach (linesegment l in this)
            {
                l.Transformby(Matrix);
            }
        }
    }

}

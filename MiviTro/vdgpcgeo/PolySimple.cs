/*
 * Holds a single contour as an ordered list of points. The inner-polygon accessors hand back the
 * polygon itself, so Clip reads it as exactly one path. The boolean operations pass this contour
 * to Clip and ask for a PolyDefault result, since one contour can clip into several. The hole and
 * contributing flags are plain fields, and getArea derives a signed area from the point order.
 */
using System;
using System.Collections.Generic;
using MiviTro.Geometry;

namespace vdgpcgeo
{
    /// <summary>
    /// A polygon of one contour and no holes: it is its own only inner polygon. The contours of a
    /// clipping result are of this class.
    /// </summary>
    internal class PolySimple : Poly
    {
        List<gPoint> m_List = new List<gPoint>();
        bool m_IsHole = false;
        bool m_Contributes = false;

        internal PolySimple()
        {
        }

        public void clear()
        {
            m_List.Clear();
        }

        public void add(double x, double y)
        {
            m_List.Add(new gPoint(x, y));
        }

        public void add(gPoint p)
        {
            add(p.x, p.y);
        }

        public void add(Poly p)
        {
            // Throws, because this class keeps only points; adding a whole polygon would need a
            // second contour.
            throw new InvalidOperationException("A simple polygon holds one contour; add contours to a PolyDefault.");
        }

        public bool isEmpty()
        {
            return m_List.Count == 0;
        }

        public Box getBounds()
        {
            Box box = new Box();
            foreach (gPoint p in m_List)
                box.AddPoint(p);
            return box;
        }

        public Poly getInnerPoly(int polyIndex)
        {
            return this;
        }

        public int getNumInnerPoly()
        {
            return 1;
        }

        public int getNumPoints()
        {
            return m_List.Count;
        }

        public double getX(int index)
        {
            return m_List[index].x;
        }

        public double getY(int index)
        {
            return m_List[index].y;
        }

        public bool isHole()
        {
            return m_IsHole;
        }

        public void setIsHole(bool isHole)
        {
            m_IsHole = isHole;
        }

        public bool isContributing(int polyIndex)
        {
            // The polyIndex argument is ignored: every index reads and writes the one flag.
            return m_Contributes;
        }

        public void setContributing(int polyIndex, bool contributes)
        {
            m_Contributes = contributes;
        }

        public Poly intersection(Poly p)
        {
            // The result type is PolyDefault rather than this class, because a clipped region can
            // have several contours and holes, and PolySimple.add(Poly) throws.
            return Clip.clip(Clip.OperationType.GPC_INT, this, p, typeof(PolyDefault));
        }

        public Poly union(Poly p)
        {
            return Clip.clip(Clip.OperationType.GPC_UNION, this, p, typeof(PolyDefault));
        }

        public Poly xor(Poly p)
        {
            return Clip.clip(Clip.OperationType.GPC_XOR, this, p, typeof(PolyDefault));
        }

        /// <summary>
        /// Signed: positive for a counter clockwise contour.
        /// </summary>
        public double getArea()
        {
            double area = 0;
            for (int i = 0; i < m_List.Count; i++)
            {
                gPoint p1 = m_List[i];
                // The modulo pairs the last point with the first to close the contour. For the
                // unit square (0,0),(1,0),(1,1),(0,1), the terms are 0, 1, 1 and 0, so the sum is
                // 2 and the area is 1. An empty or one-point list sums to 0.
                gPoint p2 = m_List[(i + 1) % m_List.Count];
                area += p1.x * p2.y - p2.x * p1.y;
            }
            return area / 2.0;
        }
    }
}

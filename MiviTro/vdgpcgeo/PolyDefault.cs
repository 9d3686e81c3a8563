using System;
using System.Collections.Generic;
using MiviTro.Geometry;

namespace vdgpcgeo
{
    /// <summary>
    /// A polygon of any number of contours (inner polygons), each of which may be a hole.
    /// Points added one by one go to the last contour, which is made when there is none.
    /// </summary>
    internal class PolyDefault : Poly
    {
        List<Poly> m_List = new List<Poly>();
        bool m_IsHole = false;

        internal PolyDefault()
        {
        }

        /// <summary>
        /// A polygon of one contour through the points, z left out.
        /// </summary>
        internal PolyDefault(gPoints points)
        {
            foreach (gPoint p in points)
                add(p);
        }

        public void clear()
        {
            m_List.Clear();
        }

        public void add(double x, double y)
        {
            if (m_List.Count == 0) m_List.Add(new PolySimple());
            m_List[m_List.Count - 1].add(x, y);
        }

        public void add(gPoint p)
        {
            add(p.x, p.y);
        }

        public void add(Poly p)
        {
            m_List.Add(p);
        }

        public bool isEmpty()
        {
            return m_List.Count == 0;
        }

        public Box getBounds()
        {
            Box box = new Box();
            foreach (Poly p in m_List)
                box.AddBox(p.getBounds());
            return box;
        }

        public Poly getInnerPoly(int polyIndex)
        {
            return m_List[polyIndex];
        }

        public int getNumInnerPoly()
        {
            return m_List.Count;
        }

        /// <summary>
        /// The points of the first contour; getX and getY read the same one.
        /// </summary>
        public int getNumPoints()
        {
            return m_List.Count == 0 ? 0 : m_List[0].getNumPoints();
        }

        public double getX(int index)
        {
            return m_List[0].getX(index);
        }

        public double getY(int index)
        {
            return m_List[0].getY(index);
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
            return m_List[polyIndex].isContributing(0);
        }

        public void setContributing(int polyIndex, bool contributes)
        {
            m_List[polyIndex].setContributing(0, contributes);
        }

        public Poly intersection(Poly p)
        {
            return Clip.clip(Clip.OperationType.GPC_INT, this, p, GetType());
        }

        public Poly union(Poly p)
        {
            return Clip.clip(Clip.OperationType.GPC_UNION, this, p, GetType());
        }

        public Poly xor(Poly p)
        {
            return Clip.clip(Clip.OperationType.GPC_XOR, this, p, GetType());
        }

        /// <summary>
        /// The areas of the contours, holes taken away.
        /// </summary>
        public double getArea()
        {
            double area = 0;
            foreach (Poly p in m_List)
            {
                double a = Math.Abs(p.getArea());
                area += p.isHole() ? -a : a;
            }
            return area;
        }
    }
}

/*
 * Edge and Triangle hold indices into a gPoints collection plus a marked flag. Triangle puts its
 * vertices in counter-clockwise order and caches its circumcircle once, in the constructor.
 * InCircle then tests points against that cached centre and squared radius. IsSupperTriangle
 * reports whether two triangles share any vertex index.
 */
using System;

using MiviTro.Generics;

namespace MiviTro.Geometry
{
    class Edge
    {
        public int indexP1;
        public int indexP2;
        public bool marked;
        public Edge(int a, int b)
        {
            this.indexP1 = a;
            this.indexP2 = b;
        }
    };

    class Triangle
    {
        public int indexP1;
        public int indexP2;
        public int indexP3;

        private double centerx, centery, rsqr;
        public bool marked = false;

        public Triangle(int a, int b, int c, double eps, gPoints points)
        {
            indexP1 = a;
            indexP2 = b;
            indexP3 = c;
            UpdateCircleProperites(eps, points);
        }

        private void UpdateCircleProperites(double eps, gPoints points)
        {
            gPoint p1 = points[indexP1], p2 = points[indexP2], p3 = points[indexP3];
            double x1 = p1.x, y1 = p1.y, x2 = p2.x,
                y2 = p2.y, x3 = p3.x, y3 = p3.y;
            // The sign of the 2D cross product of (p2-p1) and (p3-p1) gives the winding. For
            // (0,0),(1,0),(0,1) it is 1*1-0*0=1, so the order is kept; otherwise indexP2 and
            // indexP3 are swapped.
            bool isCounterClocWise = (x2 - x1) * (y3 - y1) - (x3 - x1) * (y2 - y1) > 0.0;

            if (isCounterClocWise == false)
            {
                int k = indexP2;
                indexP2 = indexP3;
                indexP3 = k;
                p2 = points[indexP2];
                p3 = points[indexP3];
            }

            double dy12 = Math.Abs(y1 - y2);
            double dy23 = Math.Abs(y2 - y3);
            double m1, m2, mx1, mx2, my1, my2;

            // When all three points lie on nearly one horizontal line, the method returns with
            // centre and rsqr still 0, so InCircle returns false for every point.
            if (dy12 < eps && dy23 < eps)
                return;
            else if (dy12 < eps)
            {
                m2 = -(x3 - x2) / (y3 - y2);
                mx2 = (x2 + x3) / 2.0;
                my2 = (y2 + y3) / 2.0;
                centerx = (x2 + x1) / 2.0;
                centery = m2 * (centerx - mx2) + my2;
            }
            else if (dy23 < eps)
            {
                m1 = -(x2 - x1) / (y2 - y1);
                mx1 = (x1 + x2) / 2.0;
                my1 = (y1 + y2) / 2.0;
                centerx = (x3 + x2) / 2.0;
                centery = m1 * (centerx - mx1) + my1;
            }
            else
            {
                m1 = -(x2 - x1) / (y2 - y1);
                m2 = -(x3 - x2) / (y3 - y2);
                mx1 = (x1 + x2) / 2.0;
                mx2 = (x2 + x3) / 2.0;
                my1 = (y1 + y2) / 2.0;
                my2 = (y2 + y3) / 2.0;
                centerx = (m1 * mx1 - m2 * mx2 + my2 - my1) / (m1 - m2);
                centery = m1 * (centerx - mx1) + my1;
            }

            double dx = x2 - centerx;
            double dy = y2 - centery;
            rsqr = dx * dx + dy * dy;
        }

        public double SquareRadius
        {
            get { return rsqr; }
        }

        public bool InCircle(double eps, double ptx, double pty)
        {
            // A zero radius marks a degenerate triangle, which never contains a point.
            if (rsqr == 0) return false;
            double rx = (ptx - centerx);
            double ry = (pty - centery);
            double dist = rx * rx + ry * ry;
            // The comparison is strict, so a point exactly on the circle counts as outside.
            return (dist < rsqr);
        }

        /// <summary>
        /// True for the same instance or for any shared vertex index; null gives false.
        /// </summary>
        public bool IsSupperTriangle(Triangle p)
        {
            if (p == null) return false;
            if (this == p) return true;
            return (this.indexP1 == p.indexP1 || this.indexP1 == p.indexP2 || this.indexP1 == p.indexP3
                || this.indexP2 == p.indexP1 || this.indexP2 == p.indexP2 || this.indexP2 == p.indexP3
                || this.indexP3 == p.indexP1 || this.indexP3 == p.indexP2 || this.indexP3 == p.indexP3);
        }
    }
};

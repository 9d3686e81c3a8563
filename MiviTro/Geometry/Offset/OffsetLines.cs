using System;
using MiviTro.Geometry;

namespace MiviTro.Geometry.Offset
{
    /// <summary>
    /// Offset of polylines made of straight segments: each segment moves by the offset to its left
    /// (to its right for a negative offset) and neighbours are joined where their lines meet.
    /// Segments that turn back after the move (swallowed by a tight corner) are dropped.
    /// </summary>
    public static partial class OffsetLines
    {
        private class seg
        {
            public gPoint p1, p2;
            public double sdx, sdy;
        }

        internal static MiviTro.Generics.vdArray<Vertexes> getOffsetLines(Vertexes _verts, double offset)
        {
            var res = new MiviTro.Generics.vdArray<Vertexes>();
            var verts = new Vertexes(_verts);
            verts.RemoveEqualPoints();
            bool closed = verts.IsClosed();
            if (verts.Count < 2) return res;

            var segs = new MiviTro.Generics.vdArray<seg>();
            for (int i = 0; i < verts.Count - 1; i++)
            {
                gPoint a = verts[i], b = verts[i + 1];
                double ang = Globals.FixAngle(Globals.GetAngle(a, b) + Globals.HalfPI);
                var s = new seg();
                s.p1 = gPoint.Polar(a, ang, offset);
                s.p2 = gPoint.Polar(b, ang, offset);
                s.p1.z = a.z; s.p2.z = b.z;
                s.sdx = b.x - a.x; s.sdy = b.y - a.y;
                segs.AddItem(s);
            }

            // Drops the segments whose joined ends run against the source direction, and joins again,
            // until every segment keeps its direction.
            gPoint[] pts = null;
            for (int pass = 0; pass < verts.Count + 1; pass++)
            {
                pts = Join(segs, closed);
                int bad = -1;
                for (int i = 0; i < segs.Count && segs.Count > 1; i++)
                {
                    gPoint a = pts[i], b = pts[i + 1];
                    if ((b.x - a.x) * segs[i].sdx + (b.y - a.y) * segs[i].sdy < 0.0) { bad = i; break; }
                }
                if (bad < 0) break;
                segs.RemoveAt(bad);
                if (segs.Count == 0) return res;
            }

            var ret = new Vertexes(pts.Length);
            foreach (gPoint p in pts) ret.Add(p);
            ret.RemoveEqualPoints();
            if (ret.Count > 1) res.AddItem(ret);
            return res;
        }

        /// <summary>
        /// The vertexes of the joined segments: segs.Count + 1 points, the first equal to the last when closed.
        /// </summary>
        private static gPoint[] Join(MiviTro.Generics.vdArray<seg> segs, bool closed)
        {
            int n = segs.Count;
            gPoint[] pts = new gPoint[n + 1];
            pts[0] = new gPoint(segs[0].p1);
            pts[n] = new gPoint(segs[n - 1].p2);
            for (int i = 1; i < n; i++) pts[i] = Meet(segs[i - 1], segs[i]);
            if (closed && n > 1)
            {
                pts[0] = Meet(segs[n - 1], segs[0]);
                pts[n] = new gPoint(pts[0]);
            }
            return pts;
        }

        /// <summary>
        /// Where the lines of two segments meet; the end of the first when they are parallel.
        /// </summary>
        private static gPoint Meet(seg s1, seg s2)
        {
            gPoint ip = new gPoint();
            if (Globals.IntersectionLL2D(s1.p1, s1.p2, s2.p1, s2.p2, ip) == 0) return new gPoint(s1.p2);
            return ip;
        }
    }
}

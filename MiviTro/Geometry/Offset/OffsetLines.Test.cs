using System;
using MiviTro.Generics;

namespace MiviTro.Geometry.Offset
{
    public static partial class OffsetLines
    {
        /// <summary>
        /// Test entry of the offsets: "all_offset_lines" (args: object[] { gPoints, double offset }) gives the
        /// offset lines as vdArray&lt;gPoints&gt;; "roof" (args: a closed gPoints outline) gives
        /// vdArray&lt;gPoints&gt;[] { faces, rings }. Other names give null.
        /// </summary>
        public static object test(string name, object args)
        {
            if (name == "all_offset_lines")
            {
                object[] a = (object[])args;
                vdArray<gPoints> res = new vdArray<gPoints>();
                vdArray<Vertexes> offsets = OffsetStatic.Offset(new Vertexes((gPoints)a[0]), (double)a[1]);
                if (offsets != null) foreach (Vertexes v in offsets) res.AddItem(new gPoints(v));
                return res;
            }
            if (name == "roof") return Roof((gPoints)args);
            return null;
        }

        /// <summary>
        /// A hip roof over a closed outline: rings offset inward and raised by the same step (45 degrees)
        /// while a ring keeps its corners, the last one raised as far as it keeps them (up to the ridge);
        /// [0] the four-point faces between rings, [1] the rings.
        /// </summary>
        static vdArray<gPoints>[] Roof(gPoints outline)
        {
            vdArray<gPoints> faces = new vdArray<gPoints>();
            vdArray<gPoints> rings = new vdArray<gPoints>();
            gPoints ring = new gPoints(outline);
            if (!ring.IsClosed()) ring.Add(new gPoint(ring[0]));
            Box box = ring.GetBox();
            double step = Math.Min(box.Width, box.Height) / 20.0;
            double offset = ring.Area() > 0 ? step : -step;
            rings.AddItem(ring);
            for (int n = 0; n < 100 && step > 0; n++)
            {
                double rise = step;
                vdArray<Vertexes> next = OffsetStatic.Offset(new Vertexes(ring), offset);
                bool last = !KeepsCorners(next, ring);
                if (last)
                {
                    // the highest rise below a step whose ring keeps every corner, found by halving
                    double low = 0.0;
                    next = null;
                    for (int i = 0; i < 40; i++)
                    {
                        double mid = (low + rise) / 2.0;
                        vdArray<Vertexes> test = OffsetStatic.Offset(new Vertexes(ring), offset * mid / step);
                        if (KeepsCorners(test, ring)) { low = mid; next = test; }
                        else rise = mid;
                    }
                    if (next == null) break;
                    rise = low;
                }
                gPoints upper = new gPoints();
                foreach (Vertex v in next[0]) upper.Add(new gPoint(v.x, v.y, ring[0].z + rise));
                for (int i = 0; i < ring.Count - 1; i++)
                    faces.AddItem(new gPoints(new gPoint[] { ring[i], ring[i + 1], upper[i + 1], upper[i] }));
                rings.AddItem(upper);
                ring = upper;
                if (last) break;
            }
            return new vdArray<gPoints>[] { faces, rings };
        }

        static bool KeepsCorners(vdArray<Vertexes> next, gPoints ring)
        {
            return next != null && next.Count == 1 && next[0].Count == ring.Count;
        }
    }
}

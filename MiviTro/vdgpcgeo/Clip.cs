using System;
using System.Collections.Generic;
using Clipper2Lib;
using MiviTro.Geometry;
using MiviTro.Geometry.GpcWrapper;

namespace vdgpcgeo
{
    /// <summary>
    /// Boolean operations between polygons, and their conversion to triangle strips. The boolean
    /// work is done by the Clipper2 library; the strips are cut here. Contours are read with the
    /// even-odd rule, so a contour lying inside another is a hole by its position and the hole
    /// flags of the inputs are not read; the results have their hole flags set.
    /// </summary>
    internal static class Clip
    {
        /// <summary>
        /// The boolean operation; the subject is always the first polygon passed.
        /// </summary>
        internal enum OperationType
        {
            GPC_DIFF,
            GPC_INT,
            GPC_XOR,
            GPC_UNION
        }

        internal static OperationType convert(ClippingOperation operation)
        {
            switch (operation)
            {
                case ClippingOperation.Intersection: return OperationType.GPC_INT;
                case ClippingOperation.XOr: return OperationType.GPC_XOR;
                case ClippingOperation.Union: return OperationType.GPC_UNION;
                default: return OperationType.GPC_DIFF;
            }
        }

        /// <summary>
        /// Returns a new polygon of type polyClass holding one inner polygon per result contour.
        /// </summary>
        internal static Poly clip(OperationType op, Poly subj, Poly clip, Type polyClass)
        {
            PolyTreeD tree = boolean(op, paths(subj), paths(clip));
            Poly result = (Poly)System.Activator.CreateInstance(polyClass, true);
            addcontours(result, tree);
            return result;
        }

        /// <summary>
        /// Returns the result of the operation as triangle strips.
        /// </summary>
        internal static Tristrip clip_tristrip(OperationType op, Poly subj, Poly clip)
        {
            return tristrip(Clipper.PolyTreeToPathsD(boolean(op, paths(subj), paths(clip))));
        }

        internal static ClippingPolygon clip_polygon(ClippingOperation operation, ClippingPolygon subject_polygon, ClippingPolygon clipp_polygon)
        {
            PolyTreeD tree = boolean(convert(operation), paths(subject_polygon), paths(clipp_polygon));
            ClippingPolygon result = new ClippingPolygon();
            addcontours(result, tree);
            return result;
        }

        internal static Tristrip convert_polygon_to_tristrip(ClippingPolygon polygon)
        {
            // A difference with nothing leaves the region of the polygon as the even-odd rule reads it.
            return tristrip(Clipper.PolyTreeToPathsD(boolean(OperationType.GPC_DIFF, paths(polygon), new PathsD())));
        }

        /// <summary>
        /// Decimal places kept by the clipper: Globals.PolygonClipperPrecision, within the 0..8
        /// that Clipper2 takes.
        /// </summary>
        static int precision
        {
            get { return Math.Max(0, Math.Min(8, Globals.PolygonClipperPrecision)); }
        }

        static PolyTreeD boolean(OperationType op, PathsD subject, PathsD clip)
        {
            ClipType type = ClipType.Difference;
            switch (op)
            {
                case OperationType.GPC_INT: type = ClipType.Intersection; break;
                case OperationType.GPC_XOR: type = ClipType.Xor; break;
                case OperationType.GPC_UNION: type = ClipType.Union; break;
            }
            PolyTreeD tree = new PolyTreeD();
            Clipper.BooleanOp(type, subject, clip, tree, FillRule.EvenOdd, precision);
            return tree;
        }

        /// <summary>
        /// One side of the region between two heights: an edge of a contour, bot below top.
        /// </summary>
        class Edge
        {
            public PointD bot, top;
            public Edge(PointD bot, PointD top) { this.bot = bot; this.top = top; }

            /// <summary>
            /// The point of the edge at height y; its own end points at their heights, unchanged.
            /// </summary>
            public PointD at(double y)
            {
                if (y == bot.y) return bot;
                if (y == top.y) return top;
                return new PointD(bot.x + (top.x - bot.x) * (y - bot.y) / (top.y - bot.y), y);
            }
        }

        /// <summary>
        /// A strip in the making: left and right are the points of its last level, and lastleft
        /// tells whether a level is appended right point first (when the previous point is a left one).
        /// </summary>
        class Strip
        {
            public List<PointD> points = new List<PointD>();
            public PointD left, right;
            public bool lastleft;
        }

        static bool same(PointD p1, PointD p2)
        {
            return p1.x == p2.x && p1.y == p2.y;
        }

        /// <summary>
        /// Cuts the region of the contours (read with the even-odd rule) at the heights of all their
        /// vertices into trapezoids, and joins the trapezoids lying one on top of the other into
        /// strips: left and right points alternate, bottom to top, so every triangle of a strip
        /// is counter clockwise. A strip ends where one of its sides ends at a point that is not the
        /// start of the next trapezoid's side.
        /// </summary>
        static Tristrip tristrip(PathsD contours)
        {
            List<Edge> edges = new List<Edge>();
            List<double> ys = new List<double>();
            foreach (PathD path in contours)
            {
                for (int i = 0; i < path.Count; i++)
                {
                    PointD p = path[i], q = path[(i + 1) % path.Count];
                    ys.Add(p.y);
                    // Horizontal edges lie on the cut heights and bound no trapezoid.
                    if (p.y == q.y) continue;
                    edges.Add(p.y < q.y ? new Edge(p, q) : new Edge(q, p));
                }
            }
            ys.Sort();
            edges.Sort(delegate(Edge a, Edge b) { return a.bot.y.CompareTo(b.bot.y); });

            List<Strip> done = new List<Strip>();
            List<Strip> open = new List<Strip>();
            List<Edge> active = new List<Edge>();
            int next_edge = 0;
            for (int s = 0; s + 1 < ys.Count; s++)
            {
                double y0 = ys[s], y1 = ys[s + 1];
                if (y0 == y1) continue;
                active.RemoveAll(delegate(Edge a) { return a.top.y <= y0; });
                while (next_edge < edges.Count && edges[next_edge].bot.y <= y0)
                    active.Add(edges[next_edge++]);
                // Edges do not cross between two cut heights, so their order at mid height holds
                // for the whole band; inside lies between the 1st and 2nd edge, the 3rd and 4th...
                double ym = (y0 + y1) / 2.0;
                active.Sort(delegate(Edge a, Edge b) { return a.at(ym).x.CompareTo(b.at(ym).x); });

                List<Strip> next = new List<Strip>();
                for (int i = 0; i + 1 < active.Count; i += 2)
                {
                    PointD lb = active[i].at(y0), rb = active[i + 1].at(y0);
                    PointD lt = active[i].at(y1), rt = active[i + 1].at(y1);
                    Strip strip = open.Find(delegate(Strip st) { return same(st.left, lb) && same(st.right, rb); });
                    if (strip != null)
                        open.Remove(strip);
                    else
                    {
                        strip = new Strip();
                        strip.points.Add(lb);
                        // A trapezoid starting at one point begins its strip with that point only.
                        strip.lastleft = same(lb, rb);
                        if (!strip.lastleft) strip.points.Add(rb);
                    }
                    if (same(lt, rt))
                    {
                        strip.points.Add(lt);
                        done.Add(strip);
                        continue;
                    }
                    if (strip.lastleft)
                    {
                        strip.points.Add(rt);
                        strip.points.Add(lt);
                    }
                    else
                    {
                        strip.points.Add(lt);
                        strip.points.Add(rt);
                    }
                    strip.left = lt;
                    strip.right = rt;
                    next.Add(strip);
                }
                done.AddRange(open);
                open = next;
            }
            done.AddRange(open);
            done.RemoveAll(delegate(Strip st) { return st.points.Count < 3; });

            Tristrip result = new Tristrip();
            result.NofStrips = done.Count;
            result.Strip = new ClippingVertexList[done.Count];
            for (int i = 0; i < done.Count; i++)
                result.Strip[i] = vertexlist(done[i].points);
            return result;
        }

        static ClippingVertexList vertexlist(List<PointD> path)
        {
            ClippingVertex[] vertex = new ClippingVertex[path.Count];
            for (int i = 0; i < path.Count; i++)
                vertex[i] = new ClippingVertex(path[i].x, path[i].y);
            return new ClippingVertexList(vertex);
        }

        static PathsD paths(ClippingPolygon polygon)
        {
            PathsD ret = new PathsD();
            for (int c = 0; c < polygon.NofContours; c++)
            {
                ClippingVertexList list = polygon.Contour[c];
                PathD path = new PathD(list.NofVertices);
                for (int i = 0; i < list.NofVertices; i++)
                    path.Add(new PointD(list.Vertex[i].X, list.Vertex[i].Y));
                ret.Add(path);
            }
            return ret;
        }

        static PathsD paths(Poly poly)
        {
            PathsD ret = new PathsD();
            addpaths(ret, poly);
            return ret;
        }

        static void addpaths(PathsD ret, Poly poly)
        {
            for (int c = 0; c < poly.getNumInnerPoly(); c++)
            {
                Poly inner = poly.getInnerPoly(c);
                // A simple contour is its own only inner polygon.
                if (inner != poly)
                {
                    addpaths(ret, inner);
                    continue;
                }
                PathD path = new PathD(poly.getNumPoints());
                for (int i = 0; i < poly.getNumPoints(); i++)
                    path.Add(new PointD(poly.getX(i), poly.getY(i)));
                ret.Add(path);
            }
        }

        static void addcontours(Poly result, PolyPathD node)
        {
            for (int c = 0; c < node.Count; c++)
            {
                PolyPathD child = node[c];
                PolySimple contour = new PolySimple();
                foreach (PointD p in child.Polygon)
                    contour.add(p.x, p.y);
                contour.setIsHole(child.IsHole);
                result.add(contour);
                addcontours(result, child);
            }
        }

        static void addcontours(ClippingPolygon result, PolyTreeD tree)
        {
            PathsD contours = new PathsD();
            List<bool> holes = new List<bool>();
            addcontours(contours, holes, tree);
            result.NofContours = contours.Count;
            result.Contour = new ClippingVertexList[contours.Count];
            result.ContourIsHole = holes.ToArray();
            for (int c = 0; c < contours.Count; c++)
                result.Contour[c] = vertexlist(contours[c]);
        }

        static void addcontours(PathsD contours, List<bool> holes, PolyPathD node)
        {
            for (int c = 0; c < node.Count; c++)
            {
                contours.Add(node[c].Polygon);
                holes.Add(node[c].IsHole);
                addcontours(contours, holes, node[c]);
            }
        }
    }
}

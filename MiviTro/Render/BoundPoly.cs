/*
 * Finds a closed boundary in the xy plane by building a graph from the drawing's curves and
 * walking its faces. Visible curves are sampled, transformed by their ECS and cut into straight
 * segments. Each segment is split wherever it crosses another. The split points are merged within
 * equality into nodes, and consecutive split points become edges. With outer, the walk starts at
 * the leftmost node and its face is reversed. Otherwise a ray is cast from origin along +x, and
 * the faces left of the crossed edges are tried, nearest first, until one with positive area
 * contains origin. The result is a closed vdPolyline whose first vertex is repeated at the end.
 */
namespace MiviTro.Render
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using MiviTro.Geometry;
    using MiviTro.Professional.vdCollections;
    using MiviTro.Professional.vdFigures;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Professional.vdPrimaries;

    /// <summary>
    /// Finds boundaries in the plane (xy) of the curves of a drawing: the closed outline around a point
    /// (as the boundary of a hatch picked inside an area) or the outer outline of all the curves.
    /// </summary>
    internal static class BoundPoly
    {
        /// <summary>
        /// The closed polyline around origin made of the curves of entities (the active layout's when
        /// null), or with outer the outline of all of them; null when there is none.
        /// </summary>
        internal static vdPolyline getBoundaryPoly2(gPoint origin, vdDocument document, vdEntities entities, double equality, bool ignoreHatchedEntities, Keys CancelActionKey, bool Flat2d, bool UseAllPassedEntities, bool outer)
        {
            if (entities == null && document != null && document.ActiveLayOut != null) entities = document.ActiveLayOut.Entities;
            if (entities == null) return null;
            // A non-positive tolerance becomes 1e-6 because equality is later used as a divisor,
            // both for the parameter tolerance and for the grid key.
            if (equality <= 0) equality = 1e-6;

            // the segments of the curves, split where they cross
            List<gPoint[]> segs = new List<gPoint[]>();
            foreach (vdFigure f in entities)
            {
                vdCurve c = f as vdCurve;
                if (c == null || !c.IsVisible()) continue;
                // With ignoreHatchedEntities set, figures that have HatchProperties are left out
                // of the boundary search.
                if (ignoreHatchedEntities && f is IvdHatchFigure && ((IvdHatchFigure)f).HatchProperties != null) continue;
                gPoints pts = c.GetSamplePoints(0, 0);
                if (pts == null) continue;
                // The samples are moved out of each curve's ECS so that all segments share one
                // coordinate frame.
                c.ECSMatrix.Transform(pts);
                for (int i = 0; i < pts.Count - 1; i++)
                    if (pts[i].Distance2D(pts[i + 1]) > equality) segs.Add(new gPoint[] { pts[i], pts[i + 1] });
            }
            if (segs.Count < 2) return null;
            // Each segment keeps a list of cut parameters from 0 to 1; the two ends are always
            // present, so an uncrossed segment still yields one edge.
            List<double>[] cuts = new List<double>[segs.Count];
            for (int i = 0; i < segs.Count; i++) cuts[i] = new List<double> { 0.0, 1.0 };
            for (int i = 0; i < segs.Count; i++)
                for (int j = i + 1; j < segs.Count; j++)
                {
                    gPoint a1 = segs[i][0], a2 = segs[i][1], b1 = segs[j][0], b2 = segs[j][1];
                    // Pairs whose bounding ranges, widened by equality, do not overlap in x or y
                    // are skipped before the line intersection is computed.
                    if (Math.Max(a1.x, a2.x) < Math.Min(b1.x, b2.x) - equality || Math.Max(b1.x, b2.x) < Math.Min(a1.x, a2.x) - equality) continue;
                    if (Math.Max(a1.y, a2.y) < Math.Min(b1.y, b2.y) - equality || Math.Max(b1.y, b2.y) < Math.Min(a1.y, a2.y) - equality) continue;
                    gPoint ip = new gPoint();
                    if (Globals.IntersectionLL2D(a1, a2, b1, b2, ip) == 0) continue;
                    double ta = Param(a1, a2, ip), tb = Param(b1, b2, ip);
                    // This turns the distance tolerance into parameter units. For a segment of
                    // length 10 with equality 0.01, ea is 0.001, so a crossing at t = 1.0005 still
                    // counts and is clamped to 1.
                    double ea = equality / a1.Distance2D(a2), eb = equality / b1.Distance2D(b2);
                    if (ta < -ea || ta > 1 + ea || tb < -eb || tb > 1 + eb) continue;
                    cuts[i].Add(Math.Max(0, Math.Min(1, ta)));
                    cuts[j].Add(Math.Max(0, Math.Min(1, tb)));
                }

            // the graph: nodes are the points (merged within equality), edges the split segments
            List<gPoint> nodes = new List<gPoint>();
            Dictionary<long, int> index = new Dictionary<long, int>();
            List<HashSet<int>> adj = new List<HashSet<int>>();
            Func<gPoint, int> node = p =>
            {
                // Points are bucketed on a grid whose cells are equality wide. For example, with
                // equality 0.01 the point (1.004, 2.0) gets kx 100 and ky 200. The 3x3
                // neighbouring cells are searched so that close points lying in adjacent cells
                // still merge, and the distance check rejects any key that matches only by hash.
                long kx = (long)Math.Round(p.x / equality), ky = (long)Math.Round(p.y / equality);
                for (long dx = -1; dx <= 1; dx++)
                    for (long dy = -1; dy <= 1; dy++)
                    {
                        int found;
                        if (index.TryGetValue((kx + dx) * 73856093L ^ (ky + dy) * 19349663L, out found) && nodes[found].Distance2D(p) <= equality) return found;
                    }
                // Flat2d drops z so that the boundary lies in the plane z = 0.
                nodes.Add(new gPoint(p.x, p.y, Flat2d ? 0.0 : p.z));
                adj.Add(new HashSet<int>());
                index[kx * 73856093L ^ ky * 19349663L] = nodes.Count - 1;
                return nodes.Count - 1;
            };
            for (int i = 0; i < segs.Count; i++)
            {
                cuts[i].Sort();
                gPoint a = segs[i][0], b = segs[i][1];
                int prev = node(a);
                for (int k = 1; k < cuts[i].Count; k++)
                {
                    double t = cuts[i][k];
                    int n = node(new gPoint(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t));
                    // Cut points that merge into one node add no edge, and the HashSet ignores a
                    // repeated edge.
                    if (n != prev) { adj[prev].Add(n); adj[n].Add(prev); }
                    prev = n;
                }
            }

            List<int> loop = null;
            if (outer)
            {
                int start = 0;
                // The start is the node with edges that has the smallest x, using the smallest y
                // to break ties.
                for (int i = 1; i < nodes.Count; i++)
                    if (adj[i].Count > 0 && (adj[start].Count == 0 || nodes[i].x < nodes[start].x || (nodes[i].x == nodes[start].x && nodes[i].y < nodes[start].y))) start = i;
                if (adj[start].Count == 0) return null;
                // A virtual previous point one unit to the left of start makes the first step
                // choose its edge as if the walk came from outside the drawing.
                int first = NextEdge(nodes, adj, start, new gPoint(nodes[start].x - 1.0, nodes[start].y, 0.0));
                loop = Trace(nodes, adj, start, first);
                if (loop != null) loop.Reverse();
            }
            else
            {
                // the edges the ray from origin along +x crosses, nearest first
                List<KeyValuePair<double, int[]>> hits = new List<KeyValuePair<double, int[]>>();
                for (int u = 0; u < nodes.Count; u++)
                    foreach (int v in adj[u])
                    {
                        if (v < u) continue;
                        gPoint p = nodes[u], q = nodes[v];
                        // An edge counts only when its ends lie on opposite sides of the
                        // horizontal line through origin; an end exactly on the line is treated as
                        // below it.
                        if ((p.y > origin.y) == (q.y > origin.y)) continue;
                        // The crossing x is found by linear interpolation. With p = (2,0), q =
                        // (4,4) and origin.y = 1, x = 2 + 1*2/4 = 2.5.
                        double x = p.x + (origin.y - p.y) * (q.x - p.x) / (q.y - p.y);
                        if (x <= origin.x) continue;
                        // The edge is stored from its lower end to its upper end, so the face on
                        // its left lies toward origin.
                        hits.Add(new KeyValuePair<double, int[]>(x, q.y > p.y ? new int[] { u, v } : new int[] { v, u }));
                    }
                hits.Sort((h1, h2) => h1.Key.CompareTo(h2.Key));
                foreach (KeyValuePair<double, int[]> h in hits)
                {
                    List<int> l = Trace(nodes, adj, h.Value[0], h.Value[1]);
                    if (l == null) continue;
                    gPoints pts = new gPoints();
                    foreach (int i in l) pts.Add(nodes[i]);
                    // A crossed edge whose face has no positive Area or does not contain origin is
                    // skipped, and the next farther crossing is tried.
                    if (pts.Area() > 0 && pts.IsPointInside(origin)) { loop = l; break; }
                }
            }
            if (loop == null || loop.Count < 3) return null;
            Vertexes v2 = new Vertexes();
            foreach (int i in loop) v2.Add(new gPoint(nodes[i]));
            // The first vertex is appended again so that the vertex list ends where it starts.
            v2.Add(new gPoint(nodes[loop[0]]));
            vdPolyline pl = new vdPolyline(document);
            pl.VertexList = v2;
            pl.Flag = MiviTro.Professional.Constants.VdConstPlineFlag.PlFlagCLOSE;
            return pl;
        }

        static double Param(gPoint p1, gPoint p2, gPoint p)
        {
            double dx = p2.x - p1.x, dy = p2.y - p1.y;
            // This is the projection parameter of p on p1-p2. With p1 = (0,0), p2 = (4,0) and p =
            // (1,0) it gives 0.25.
            return ((p.x - p1.x) * dx + (p.y - p1.y) * dy) / (dx * dx + dy * dy);
        }

        /// <summary>At v, coming from the point from: the neighbor reached by the smallest clockwise turn (the face on the left).</summary>
        static int NextEdge(List<gPoint> nodes, List<HashSet<int>> adj, int v, gPoint from)
        {
            double back = nodes[v].GetAngle(from);
            int best = -1;
            double bestTurn = double.MaxValue;
            foreach (int w in adj[v])
            {
                // The turn is measured clockwise from the direction back toward from. A zero turn,
                // which means going straight back, becomes a full 2π, so it is chosen only at a
                // dead end.
                double turn = Globals.FixAngle(back - nodes[v].GetAngle(nodes[w]));
                if (turn <= 1e-12) turn = Globals.TwoPI;
                if (turn < bestTurn) { bestTurn = turn; best = w; }
            }
            return best;
        }

        /// <summary>The nodes of the face on the left of the edge u to v; null when it does not close.</summary>
        static List<int> Trace(List<gPoint> nodes, List<HashSet<int>> adj, int u, int v)
        {
            List<int> loop = new List<int> { u };
            // The step limit of four times the node count plus 8 ends a walk that never closes,
            // which then returns null.
            int a = u, b = v, limit = nodes.Count * 4 + 8;
            while (b != u || loop.Count < 2)
            {
                // A negative b means NextEdge found no neighbour.
                if (b < 0 || --limit < 0) return null;
                loop.Add(b);
                int c = NextEdge(nodes, adj, b, nodes[a]);
                a = b;
                b = c;
                // Coming back onto the starting edge ends the walk even if the start node was
                // passed earlier.
                if (a == u && b == v) break;
            }
            return loop;
        }
    }
}

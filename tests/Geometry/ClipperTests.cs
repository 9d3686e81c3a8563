using System;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Geometry.GpcWrapper;
using Xunit;

namespace Tests.Geometry
{
    /// <summary>
    /// Polygon clipping of MiviTro.Geometry through PolygonClipper: the vdgpcgeo path (getClipCountours), the
    /// GpcWrapper path (getCountoursPolygonObject, getCountours) and the triangle output (getCountoursPolyface).
    /// </summary>
    public class ClipperTests
    {
        static gPoints Square(double x0, double y0, double x1, double y1, double z = 0)
        {
            gPoints pts = new gPoints();
            pts.Add(new gPoint(x0, y0, z)); pts.Add(new gPoint(x1, y0, z)); pts.Add(new gPoint(x1, y1, z)); pts.Add(new gPoint(x0, y1, z));
            return pts;
        }

        static vdArray<gPoints> Contours(params gPoints[] contours)
        {
            vdArray<gPoints> ret = new vdArray<gPoints>();
            foreach (gPoints c in contours) ret.AddItem(c);
            return ret;
        }

        static vdArray<ClippingOperation> Ops(ClippingOperation op, int count)
        {
            vdArray<ClippingOperation> ret = new vdArray<ClippingOperation>();
            for (int i = 0; i < count; i++) ret.AddItem(op);
            return ret;
        }

        static double OutlinesArea(vdArray<gPoints> outlines)
        {
            double a = 0;
            foreach (gPoints pts in outlines) a += Math.Abs(pts.Area());
            return a;
        }

        /// <summary>
        /// Sums the triangles of the polyface after checking their records (i1, i2, i3, i3, -1) and
        /// that each is counter clockwise with its centroid inside the region.
        /// </summary>
        static double TrianglesArea(ClippingPolyFace pf, Func<double, double, bool> inside)
        {
            Assert.Equal(0, pf.facelist.Count % 5);
            double total = 0;
            for (int i = 0; i < pf.facelist.Count; i += 5)
            {
                Assert.Equal(pf.facelist[i + 2], pf.facelist[i + 3]);
                Assert.Equal(-1, pf.facelist[i + 4]);
                gPoint a = pf.vertices[pf.facelist[i] - 1], b = pf.vertices[pf.facelist[i + 1] - 1], c = pf.vertices[pf.facelist[i + 2] - 1];
                double area = ((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2.0;
                Assert.True(area > 0, "triangle " + (i / 5) + " is not counter clockwise");
                Assert.True(inside((a.x + b.x + c.x) / 3.0, (a.y + b.y + c.y) / 3.0), "triangle " + (i / 5) + " lies outside the result");
                total += area;
            }
            return total;
        }

        [Fact]
        public void TwoOverlappingSquaresClipToTheAreaOfEachOperationAndTriangulate()
        {
            // A = 0..2, B = 1..3 overlap in the unit square 1..2
            Func<double, double, bool> inA = (x, y) => x > 0 && x < 2 && y > 0 && y < 2;
            Func<double, double, bool> inB = (x, y) => x > 1 && x < 3 && y > 1 && y < 3;
            var cases = new[] {
                Tuple.Create(ClippingOperation.Intersection, 1.0, (Func<double, double, bool>)((x, y) => inA(x, y) && inB(x, y))),
                Tuple.Create(ClippingOperation.Union, 7.0, (Func<double, double, bool>)((x, y) => inA(x, y) || inB(x, y))),
                Tuple.Create(ClippingOperation.Difference, 3.0, (Func<double, double, bool>)((x, y) => inA(x, y) && !inB(x, y))),
                Tuple.Create(ClippingOperation.XOr, 6.0, (Func<double, double, bool>)((x, y) => inA(x, y) != inB(x, y))),
            };
            foreach (var c in cases)
            {
                vdArray<gPoints> input = Contours(Square(0, 0, 2, 2, 5), Square(1, 1, 3, 3, 5));
                vdArray<ClippingOperation> ops = Ops(c.Item1, 2);

                Assert.Equal(c.Item2, OutlinesArea(PolygonClipper.getClipCountours(input, ops)), 6);

                object polygon = PolygonClipper.getCountoursPolygonObject(input, ops);
                vdArray<gPoints> outlines = PolygonClipper.getCountours(polygon, input);
                Assert.Equal(c.Item2, OutlinesArea(outlines), 6);
                foreach (gPoints pts in outlines)
                    foreach (gPoint p in pts) Assert.Equal(5.0, p.z); // the z of the first input point

                ClippingPolyFace pf = PolygonClipper.getCountoursPolyface(input, ops);
                Assert.Equal(c.Item2, TrianglesArea(pf, c.Item3), 6);
            }
        }

        [Fact]
        public void DifferenceLeavesAHoleAndTakesTheFirstContourAsSubject()
        {
            // 0..4 less 1..3: a ring of area 12 whose triangles stay out of the hole
            vdArray<gPoints> input = Contours(Square(0, 0, 4, 4), Square(1, 1, 3, 3));
            vdArray<ClippingOperation> ops = Ops(ClippingOperation.Difference, 2);
            Assert.Equal(12.0, OutlinesArea(PolygonClipper.getClipCountours(input, ops)), 6);
            ClippingPolyFace ring = PolygonClipper.getCountoursPolyface(input, ops);
            Assert.Equal(12.0, TrianglesArea(ring, (x, y) => x > 0 && x < 4 && y > 0 && y < 4 && !(x > 1 && x < 3 && y > 1 && y < 3)), 6);

            // the inner square less the outer one leaves nothing: no outlines, no polyface
            vdArray<gPoints> swapped = Contours(Square(1, 1, 3, 3), Square(0, 0, 4, 4));
            Assert.Equal(0, PolygonClipper.getClipCountours(swapped, ops).Count);
            Assert.Null(PolygonClipper.getCountoursPolyface(swapped, ops));

            // two nested contours joined in one polygon by xor read the inner one as a hole (even-odd)
            ClippingPolyFace xorring = PolygonClipper.getCountoursPolyface(input, Ops(ClippingOperation.XOr, 2));
            Assert.Equal(12.0, TrianglesArea(xorring, (x, y) => !(x > 1 && x < 3 && y > 1 && y < 3)), 6);
        }

        [Fact]
        public void APolygonWithPointedEndsTurnsIntoStripsFromPointToPoint()
        {
            // a clockwise diamond, alone: its strips start and end at the lower and upper corners and
            // go on past the side corners
            gPoints diamond = new gPoints();
            diamond.Add(new gPoint(0, -1)); diamond.Add(new gPoint(-1, 0)); diamond.Add(new gPoint(0, 1)); diamond.Add(new gPoint(1, 0));
            vdArray<gPoints> input = Contours(diamond);
            vdArray<ClippingOperation> ops = Ops(ClippingOperation.Union, 1);
            ClippingPolyFace pf = PolygonClipper.getCountoursPolyface(input, ops);
            Assert.Equal(2.0, TrianglesArea(pf, (x, y) => Math.Abs(x) + Math.Abs(y) < 1), 6);
            vdArray<gPoints> outlines = PolygonClipper.getCountours(PolygonClipper.getCountoursPolygonObject(input, ops), input);
            Assert.Equal(1, outlines.Count);
            Assert.Equal(2.0, outlines[0].Area(), 6);
        }

        [Fact]
        public void DisjointSquaresIntersectToNothingAndUniteApart()
        {
            vdArray<gPoints> input = Contours(Square(0, 0, 1, 1), Square(5, 5, 6, 6));
            Assert.Equal(0, PolygonClipper.getClipCountours(input, Ops(ClippingOperation.Intersection, 2)).Count);

            ClippingPolyFace pf = PolygonClipper.getCountoursPolyface(input, Ops(ClippingOperation.Union, 2));
            Assert.Equal(2.0, TrianglesArea(pf, (x, y) => (x > 0 && x < 1 && y > 0 && y < 1) || (x > 5 && x < 6 && y > 5 && y < 6)), 6);

            // three contours are joined in order: (A u B) - C, with C cutting half of B away
            vdArray<gPoints> three = Contours(Square(0, 0, 1, 1), Square(5, 5, 6, 6), Square(5.5, 4, 7, 7));
            vdArray<ClippingOperation> ops = Ops(ClippingOperation.Union, 3);
            ops[2] = ClippingOperation.Difference;
            Assert.Equal(1.5, OutlinesArea(PolygonClipper.getClipCountours(three, ops)), 6);
        }
    }
}

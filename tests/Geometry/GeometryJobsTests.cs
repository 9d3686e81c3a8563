/*
 * Tests the geometry jobs one by one through their public calls: polyline offset, line fillet,
 * Apollonius circles, Delaunay triangulation and plane regions, the polyline boolean fallback, GPS
 * sentence parsing with UTM projection, and the point, vertex and box type converters. Each Fact
 * builds its input by hand and checks the result against numbers worked out beforehand, within a
 * small tolerance. The helpers AssertPoint, TranslateZ and Nmea, and the Units and Context
 * classes, only prepare inputs or comparisons, so the tests share no state.
 */
using System;
using System.ComponentModel;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Geometry.Offset;
using Xunit;

namespace Tests.Geometry
{
    /// <summary>
    /// The jobs of MiviTro.Geometry, each through its own public calls.
    /// </summary>
    public class GeometryJobsTests
    {
        /// <summary>
        /// Tolerance for coordinate comparisons; AssertPoint writes the same 1e-6 out itself.
        /// </summary>
        const double eq = 1e-6;

        /// <summary>
        /// Compares only x and y, each within 1e-6, so z is ignored; the message shows the expected
        /// and actual point.
        /// </summary>
        static void AssertPoint(double x, double y, gPoint p)
        {
            Assert.True(Math.Abs(p.x - x) < 1e-6 && Math.Abs(p.y - y) < 1e-6, "expected " + x + "," + y + " got " + p.ToString());
        }

        [Fact]
        public void OffsetMovesLinesAndArcsToTheLeftOfTheirDirection()
        {
            // a counter clockwise square offset by 1 to its left shrinks to 1..9
            Vertexes square = new Vertexes();
            // Add takes x, y, z and the bulge of the segment that starts there; all bulges are
            // zero, so the sides are straight. The fifth vertex repeats the first to close the
            // square, and the order 0,0 to 10,0 to 10,10 runs counter clockwise, so its left side
            // is the inside.
            square.Add(0, 0, 0, 0); square.Add(10, 0, 0, 0); square.Add(10, 10, 0, 0); square.Add(0, 10, 0, 0); square.Add(0, 0, 0, 0);
            vdArray<Vertexes> res = OffsetStatic.Offset(square, 1.0);
            Assert.Equal(1, res.Count);
            Vertexes inner = res[0];
            Assert.True(inner.IsClosed());
            // The 1..9 square has sides of 8, so area 64; Abs is taken because the sign follows
            // the winding.
            Assert.Equal(64.0, Math.Abs(inner.Area()), 6);
            // Four corners plus the closing repeat, the same layout as the input.
            Assert.Equal(5, inner.Count);
            foreach (Vertex v in inner)
                Assert.True((Math.Abs(v.x - 1) < eq || Math.Abs(v.x - 9) < eq) && (Math.Abs(v.y - 1) < eq || Math.Abs(v.y - 9) < eq), v.ToString());
            Assert.Equal(5, square.Count); // the source is not changed
            AssertPoint(0, 0, square[0]);

            // a half circle from (0,0) to (10,0) turning counter clockwise has its center on the left:
            // the left offset keeps the center (5,0) and the radius drops to 4
            Vertexes arc = new Vertexes();
            // Bulge 1 makes a half circle of radius 5 about (5,0). Moving it 1 inward gives radius
            // 4, ends (1,0) and (9,0), the same bulge, and length 4π.
            arc.Add(0, 0, 0, 1.0); arc.Add(10, 0, 0, 0);
            res = OffsetStatic.Offset(arc, 1.0);
            Assert.Equal(1, res.Count);
            Vertexes a = res[0];
            Assert.Equal(2, a.Count);
            AssertPoint(1, 0, a[0]);
            AssertPoint(9, 0, a[1]);
            Assert.Equal(1.0, a[0].Bulge, 6);
            Assert.Equal(4.0 * Math.PI, a.Length(), 6);
        }

        [Fact]
        public void FilletOfTwoLinesIsTangentToBoth()
        {
            gPoint l1p1 = new gPoint(0, 0), l1p2 = new gPoint(10, 0);
            gPoint l2p1 = new gPoint(0, 0), l2p2 = new gPoint(0, 10);
            gPoint center; double rad, sa, ea;
            // Radius 2 between the x and y axes; the picked points (5,0) and (0,5) choose the
            // quadrant, so the center sits 2 from both lines at (2,2). The lines are passed by ref
            // so they can be trimmed.
            bool ok = Fillet.FilletLineLine(2.0, ref l1p1, ref l1p2, ref l2p1, ref l2p2, new gPoint(5, 0), new gPoint(0, 5),
                out center, out rad, out sa, out ea);
            Assert.True(ok);
            AssertPoint(2, 2, center);
            Assert.Equal(2.0, rad, 9);
            // the arc runs counter clockwise between the two tangent points and bulges to the corner
            gPoint s = center.Polar(sa, rad), e = center.Polar(ea, rad);
            Assert.True((s.AreEqual(new gPoint(0, 2), eq) && e.AreEqual(new gPoint(2, 0), eq)) ||
                (s.AreEqual(new gPoint(2, 0), eq) && e.AreEqual(new gPoint(0, 2), eq)), s + " " + e);
            Assert.Equal(Math.PI / 2, Globals.FixAngle(ea - sa), 9);
            // The angle 1.25π from (2,2) points toward the corner at the origin, about
            // (0.586,0.586), which must lie on the quarter arc.
            Assert.True(Globals.PointOnArc(center, rad, sa, ea, center.Polar(Math.PI * 1.25, rad)));
            // the lines are trimmed to the tangent points
            Assert.True(l1p1.AreEqual(new gPoint(2, 0), eq) || l1p2.AreEqual(new gPoint(2, 0), eq));
            Assert.True(l2p1.AreEqual(new gPoint(0, 2), eq) || l2p2.AreEqual(new gPoint(0, 2), eq));
        }

        [Fact]
        public void ApolloniusCirclesTouchTheGivenCircles()
        {
            var c1 = new Apollonius.ApolloniusCircle(new gPoint(0, 0), 1);
            var c2 = new Apollonius.ApolloniusCircle(new gPoint(6, 0), 1);
            var c3 = new Apollonius.ApolloniusCircle(new gPoint(3, 5), 1);
            // Three equal circles can have up to eight tangent circles; the test asks for at least
            // two and checks each one against all three given circles.
            vdArray<Apollonius.ApolloniusCircle> res = Apollonius.CCC(c1, c2, c3);
            Assert.True(res.Count >= 2);
            foreach (Apollonius.ApolloniusCircle c in res)
                foreach (var given in new[] { c1, c2, c3 })
                {
                    double d = c.Center.Distance2D(given.Center);
                    // tangent from outside (d = R + r) or from inside (d = |R - r|)
                    Assert.True(Math.Abs(d - (c.Radius + given.Radius)) < 1e-6 || Math.Abs(d - Math.Abs(c.Radius - given.Radius)) < 1e-6,
                        "circle " + c.Center + " r " + c.Radius);
                }
            // the circle through three points
            var ppp = Apollonius.PPP(new gPoint(0, 0), new gPoint(4, 0), new gPoint(0, 4));
            // The points form a right triangle, so the center is the midpoint (2,2) of the
            // hypotenuse and the radius is √8.
            AssertPoint(2, 2, ppp.Center);
            Assert.Equal(Math.Sqrt(8), ppp.Radius, 9);
            // three lines, the first two parallel: the two circles in the strip touch all three
            var l1 = new Apollonius.ApolloniusLine(new gPoint(0, 0), new gPoint(10, 0));
            var l2 = new Apollonius.ApolloniusLine(new gPoint(0, 4), new gPoint(10, 4));
            var l3 = new Apollonius.ApolloniusLine(new gPoint(0, -1), new gPoint(3, 5));
            vdArray<Apollonius.ApolloniusCircle> lll = Apollonius.LLL(l1, l2, l3);
            Assert.Equal(2, lll.Count);
            foreach (Apollonius.ApolloniusCircle c in lll)
            {
                Assert.Equal(2.0, c.Radius, 6);
                Assert.Equal(2.0, c.Center.DistanceFromLine(l3.StartPoint, l3.EndPoint), 6);
            }
        }

        [Fact]
        public void DelaunayTrianglesAndPlaneRegions()
        {
            // 4 corners and a center: Delaunay gives the 4 triangles around the center
            gPoints pts = new gPoints();
            pts.Add(0, 0, 0); pts.Add(4, 0, 0); pts.Add(4, 4, 0); pts.Add(0, 4, 0); pts.Add(2, 2, 0);
            gTriangles tris = pts.Triangulate(new Vector(0, 0, 1));
            Assert.Equal(4, tris.Count);
            // Each of the four triangles around (2,2) has area 4, so the total is 16.
            Assert.Equal(16.0, tris.Area(), 9);
            foreach (gTriangle t in tris)
                Assert.True(t.P1.AreEqual(pts[4], eq) || t.P2.AreEqual(pts[4], eq) || t.P3.AreEqual(pts[4], eq));

            // a concave closed outline (L shape) is covered exactly
            gPoints l = new gPoints();
            l.Add(0, 0, 0); l.Add(4, 0, 0); l.Add(4, 1, 0); l.Add(1, 1, 0); l.Add(1, 4, 0); l.Add(0, 4, 0); l.Add(0, 0, 0);
            gTriangles lt = l.Triangulate(new Vector(0, 0, 1));
            // The L has six distinct corners, so it needs 6−2=4 triangles, with area 4·1+1·3=7.
            Assert.Equal(4, lt.Count);
            Assert.Equal(7.0, lt.Area(), 9);

            // the triangles of the square on z=0 and of a square on z=5 make two plane regions,
            // each the outline of its square
            gTriangles all = new gTriangles();
            all.AddRange(tris);
            // A second triangulation of the same points, lifted to z=5, gives a second plane.
            // Edges shared by two triangles are dropped, so each plane keeps the 4 by 4 outline:
            // area 16, perimeter 16.
            gTriangles top = pts.Triangulate(new Vector(0, 0, 1));
            top.TransformBy(TranslateZ(5));
            all.AddRange(top);
            var regions = TrianglesRegions.getPlaneRegions(all, 1e-6, null);
            Assert.Equal(2, regions.Count);
            foreach (TrianglesRegions.PlaneRegions r in regions)
            {
                Assert.Equal(1, r.Count);
                gPoints outline = r[0];
                Assert.Equal(16.0, Math.Abs(outline.Area()), 6);
                Assert.Equal(16.0, outline.Length(), 6);
            }

            // two triangles whose bases share only a part of the line y=0: the shared part is not outline
            gTriangles two = new gTriangles();
            two.AddItem(new gTriangle(new gPoint(0, 0, 0), new gPoint(3, 0, 0), new gPoint(0, 3, 0)));
            // Both triangles have area 4.5, so the total is 9. The bases overlap on x 1..3, so
            // only 0..1 and 3..4 of y=0 stay. With the legs of 3 at x=0 and x=4 and the two
            // hypotenuses of 3√2, the perimeter is 8+6√2.
            two.AddItem(new gTriangle(new gPoint(4, 0, 0), new gPoint(1, 0, 0), new gPoint(4, -3, 0)));
            regions = TrianglesRegions.getPlaneRegions(two, 1e-6, null);
            Assert.Equal(1, regions.Count);
            Assert.Equal(1, regions[0].Count);
            Assert.Equal(9.0, Math.Abs(regions[0][0].Area()), 6);
            Assert.Equal(8.0 + 6.0 * Math.Sqrt(2), regions[0][0].Length(), 6);
        }

        /// <summary>
        /// Builds a matrix that only moves along z.
        /// </summary>
        static Matrix TranslateZ(double z)
        {
            Matrix m = new Matrix();
            m.TranslateMatrix(0, 0, z);
            return m;
        }

        [Fact]
        public void PlineOperationsWithoutTheNativeModuleFallBackToTheManagedOffset()
        {
            // the native offset module is not installed: the advanced algorithm reports None
            Assert.Equal(PlineOperations.AdvancedAlgorithm.None, PlineOperations.UseAdvancedAlgorithm);
            Vertexes pl1 = new Vertexes();
            pl1.Add(0, 0, 0, 0); pl1.Add(2, 0, 0, 0); pl1.Add(2, 2, 0, 0); pl1.Add(0, 2, 0, 0); pl1.Add(0, 0, 0, 0);
            Vertexes pl2 = new Vertexes();
            pl2.Add(1, 1, 0, 0); pl2.Add(3, 1, 0, 0); pl2.Add(3, 3, 0, 0); pl2.Add(1, 3, 0, 0); pl2.Add(1, 1, 0, 0);
            vdArray<Vertexes> subtracted;
            Assert.Null(PlineOperations.Combine(pl1, pl2, MiviTro.Geometry.GpcWrapper.ClippingOperation.Union, 1e-6, out subtracted));
            // so the offset of a polyline comes from the managed algorithm
            vdArray<Vertexes> res = OffsetStatic.Offset(pl1, -1.0);
            Assert.Equal(1, res.Count);
            Assert.Equal(16.0, Math.Abs(res[0].Area()), 6);
        }

        /// <summary>
        /// Builds an NMEA sentence whose checksum is the XOR of every character between '$' and
        /// '*', written as two upper case hex digits.
        /// </summary>
        static string Nmea(string body)
        {
            int c = 0;
            foreach (char ch in body) c ^= ch;
            return "$" + body + "*" + c.ToString("X2");
        }

        [Fact]
        public void GpsParsesNmeaAndConvertsToUtm()
        {
            using (var rec = new GPS.Receiver())
            {
                // Leading noise, an RMC sentence (N, W), a GGA sentence (S, E), then a GGA cut
                // short with no line end.
                string buffer = "noise" + Nmea("GPRMC,060236.00,A,3113.36918,N,12118.38671,W,10.0,90.0,170323,,,A") + "\r\n"
                    + Nmea("GPGGA,060237.00,3113.36918,S,12118.38671,E,1,07,1.0,3.0,M,-17.0,M,,") + "\r\n$GPGGA,0602";
                rec.ParseComPortString(ref buffer);
                // the unfinished sentence stays for the next read
                Assert.Equal("$GPGGA,0602", buffer);
                Assert.True(rec.IsDataReceived);
                // the last sentence gives the position: ddmm.mmmm to degrees, S and W negative
                Assert.Equal(-(31 + 13.36918 / 60), rec.Position.Latitude, 9);
                Assert.Equal(121 + 18.38671 / 60, rec.Position.Longitude, 9);
                Assert.Equal(6, rec.UTCTime.Hour);
                Assert.Equal(2, rec.UTCTime.Minute);

                // a sentence with a wrong checksum is ignored
                string bad = "$GPGGA,060237.00,1000.0,N,01000.0,E,1,07,1.0,3.0,M,-17.0,M,,*00\r\n";
                rec.ParseComPortString(ref bad);
                Assert.Equal(-(31 + 13.36918 / 60), rec.Position.Latitude, 9);
            }

            // UTM zone 34N (central meridian 21E, scale 0.9996, false easting 500000)
            string wkt = "PROJCS[\"UTM34N\",GEOGCS[\"WGS84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS_1984\",6378137,298.257223563]]],"
                + "PARAMETER[\"False_Easting\",500000],PARAMETER[\"False_Northing\",0],PARAMETER[\"Central_Meridian\",21],"
                + "PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0]]";
            var map = new GPS.GPS_MAP(wkt);
            gPoint onMeridian = map.PointAt_GPS(new GPS.GPS_POSITION(38, 21));
            Assert.Equal(500000.0, onMeridian.x, 3);
            // On the central meridian the easting is exactly the false easting; the northing is
            // checked to whole meters.
            Assert.Equal(4205815.02, onMeridian.y, 0);
            var athens = new GPS.GPS_POSITION(37.9838, 23.7275);
            gPoint utm = map.PointAt_GPS(athens);
            // Athens lies about 2.7° east of 21E, so its easting falls well above 500000.
            // Converting back must return the same degrees to six places.
            Assert.True(utm.x > 700000 && utm.x < 760000, utm.ToString());
            GPS.GPS_POSITION back = map.GPS_AtPoint(utm);
            Assert.Equal(athens.Latitude, back.Latitude, 6);
            Assert.Equal(athens.Longitude, back.Longitude, 6);
            // the standard form, whose SPHEROID carries an AUTHORITY, gives the same projection
            var withAuthority = new GPS.GPS_MAP(wkt.Replace("298.257223563]", "298.257223563,AUTHORITY[\"EPSG\",\"7030\"]]"));
            Assert.Equal(utm.x, withAuthority.PointAt_GPS(athens).x, 3);
        }

        /// <summary>
        /// Carries the length and angle formats that the converters find through the context's
        /// Instance.
        /// </summary>
        class Units : IUnits
        {
            public LUnits lunits { get; set; }
            public AUnits aunits { get; set; }
        }

        /// <summary>
        /// A minimal context that returns null for its container, descriptor and services, and only
        /// exposes Instance.
        /// </summary>
        class Context : ITypeDescriptorContext
        {
            public object Instance { get; set; }
            public IContainer Container { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        [Fact]
        public void TypeConvertersWriteAndReadPointsVertexesAndBoxes()
        {
            // Architectural with 4 digits: 14.5 in is 1'-2 1/2", 24 in is 2'-0", and 0 is 0'-0",
            // joined by commas.
            var ctx = new Context { Instance = new Units { lunits = new LUnits(LUnits.LUnitType.lu_Architectural, 4, LUnits.LZeroSuppression.eLZAdd) } };
            var pc = new gPointTypeConverter();
            string s = (string)pc.ConvertTo(ctx, null, new gPoint(14.5, 24, 0), typeof(string));
            Assert.Equal("1'-2 1/2\",2'-0\",0'-0\"", s);
            gPoint p = (gPoint)pc.ConvertFrom(ctx, null, s);
            Assert.True(p.AreEqual(new gPoint(14.5, 24, 0), eq));

            // without units in the instance the default (decimal, 4 digits) is used
            var plain = new Context { Instance = new object() };
            var vc = new VertexTypeConverter();
            // Without IUnits on the Instance, x, y, z and bulge are written with four decimals.
            string vs = (string)vc.ConvertTo(plain, null, new Vertex(1.5, -2, 3, 0.25), typeof(string));
            Assert.Equal("1.5000,-2.0000,3.0000,0.2500", vs);
            Vertex v = (Vertex)vc.ConvertFrom(plain, null, vs);
            Assert.True(v.AreEqual(new Vertex(1.5, -2, 3, 0.25), eq));

            var bc = new BoxTypeConverter();
            // The corners are given mixed; the string takes the smaller of each component first
            // (−1,2,0), then the larger (3,4,5).
            Box box = new Box(new gPoint(3, 4, 0), new gPoint(-1, 2, 5));
            string bs = (string)bc.ConvertTo(plain, null, box, typeof(string));
            Assert.Equal("-1.0000,2.0000,0.0000,3.0000,4.0000,5.0000", bs);
            Box b2 = (Box)bc.ConvertFrom(plain, null, bs);
            Assert.True(b2.Min.AreEqual(box.Min, eq) && b2.Max.AreEqual(box.Max, eq));
            // An empty box written out and read back must stay empty.
            Assert.True(((Box)bc.ConvertFrom(plain, null, bc.ConvertTo(plain, null, new Box(), typeof(string)))).IsEmpty);
            // A coordinate that is not a number makes ConvertFrom throw NotSupportedException.
            Assert.Throws<NotSupportedException>(() => pc.ConvertFrom(plain, null, "1,x,3"));
        }
    }
}

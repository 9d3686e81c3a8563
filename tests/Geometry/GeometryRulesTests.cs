using System;
using MiviTro.Geometry;
using Xunit;

namespace Tests.Geometry
{
    /// <summary>
    /// The matrix, box, point and unit rules the geometry jobs rest on.
    /// </summary>
    public class GeometryRulesTests
    {
        const double eq = 1e-9;

        [Fact]
        public void MatrixTransformsInCallOrderAndInvertsToIdentity()
        {
            Matrix m = new Matrix();
            m.TranslateMatrix(1, 0, 0);
            m.RotateZMatrix(Math.PI / 2);
            m.ScaleMatrix(2, 2, 2);
            // (1,0,0) moves to (2,0,0), turns to (0,2,0), scales to (0,4,0)
            Assert.True(m.Transform(new gPoint(1, 0, 0)).AreEqual(new gPoint(0, 4, 0), eq));
            // vectors take no translation
            Vector v = new Vector(1, 0, 0);
            m.TransformVector(v);
            Assert.True(v.AreEqual(new gPoint(0, 2, 0), eq));

            Matrix inv = m.GetInvertion();
            Assert.True((m * inv).IsUnitMatrix());
            Assert.True((inv * m).IsUnitMatrix());
            Assert.True(inv.Transform(new gPoint(0, 4, 0)).AreEqual(new gPoint(1, 0, 0), eq));
            // a * b applies a first, then b
            Matrix t = new Matrix(); t.TranslateMatrix(0, 0, 3);
            Assert.True((m * t).Transform(new gPoint(1, 0, 0)).AreEqual(new gPoint(0, 4, 3), eq));
            Assert.True((t * m).Transform(new gPoint(1, 0, 0)).AreEqual(new gPoint(0, 4, 6), eq));

            // a singular matrix has no inverse and is left as it is
            Matrix flat = new Matrix();
            flat.ScaleMatrix(1, 1, 0);
            Assert.Equal(0.0, flat.Determinant(), 12);
            flat.Invert();
            Assert.Equal(0.0, flat.A22);
            Assert.Equal(1.0, flat.A00);
        }

        [Fact]
        public void TheMatrixOfAnAxisToAxisQuaternionIsInvertedToTurnTheFirstAxisOntoTheSecond()
        {
            // as the align command and the dynamic rotation use it: new Matrix(q) inverted turns from onto to
            Vector from = new Vector(1, 0, 0), to = new Vector(0, 1, 1);
            Quaternion q = new Quaternion(from, to);
            Matrix rot = new Matrix(q);
            rot.Invert();
            Vector v = new Vector(from);
            rot.TransformVector(v);
            Assert.True(v.AreEqual(new gPoint(0, Math.Sqrt(0.5), Math.Sqrt(0.5)), eq));
            Vector back = new Vector(0, 2, 2);
            new Matrix(q).TransformVector(back);
            Assert.True(back.AreEqual(new gPoint(Math.Sqrt(8), 0, 0), eq));
            // the quaternion read back from its matrix is the same rotation
            Quaternion r = new Quaternion();
            r.InitializeFrom(new Matrix(q));
            Assert.True(new Matrix(r).IsEqualMatrix(new Matrix(q), eq));
            Assert.Equal(q.w, r.w, 12);
            Assert.Equal(q.z, r.z, 12);
        }

        [Fact]
        public void EcsOfAnExtrusionFollowsTheArbitraryAxisAlgorithm()
        {
            Matrix m = new Matrix();
            m.ApplyECS2WCS(new Vector(0, 0, 1));
            Assert.True(m.IsUnitMatrix());

            // z near the world z: x = Wy x Z
            m = new Matrix();
            m.ApplyECS2WCS(new Vector(0, 0, -1));
            Assert.True(m.Xdir.AreEqual(new gPoint(-1, 0, 0), eq));
            Assert.True(m.Ydir.AreEqual(new gPoint(0, 1, 0), eq));

            // other z: x = Wz x Z
            m = new Matrix();
            m.ApplyECS2WCS(new Vector(1, 0, 0));
            Assert.True(m.Xdir.AreEqual(new gPoint(0, 1, 0), eq));
            Assert.True(m.Ydir.AreEqual(new gPoint(0, 0, 1), eq));
            Assert.True(m.Zdir.AreEqual(new gPoint(1, 0, 0), eq));

            // a tilted, not unit extrusion: the axes are unit and right handed, and WCS2ECS undoes ECS2WCS
            Vector z = new Vector(1, 2, 3);
            m = new Matrix();
            m.ApplyECS2WCS(z);
            Assert.Equal(1.0, m.Xdir.Length, 12);
            Assert.Equal(0.0, m.Xdir.Dot(m.Ydir), 12);
            Assert.Equal(1.0, m.Determinant(), 12);
            Matrix back = new Matrix();
            back.ApplyWCS2ECS(z);
            Assert.True((m * back).IsUnitMatrix());
        }

        [Fact]
        public void PointsOnALineHaveNoNormalSoTheCallersLookFurther()
        {
            // as the hatch and the solid model look for the plane of their outlines
            gPoints line = new gPoints();
            line.Add(1, 1, 1); line.Add(3, 2, 5); line.Add(5, 3, 9);
            Assert.Null(line.GetNormal());
            Assert.True(line.Is2D(1e-9));
            gPoints tilted = new gPoints();
            tilted.Add(0, 0, 0); tilted.Add(1, 0, 0); tilted.Add(1, 1, 1); tilted.Add(0, 1, 1);
            Assert.True(tilted.GetNormal().AreEqual(new gPoint(0, -Math.Sqrt(0.5), Math.Sqrt(0.5)), eq));
            Vertexes v = new Vertexes(line);
            Assert.Null(v.GetNormal());
        }

        [Fact]
        public void BoxGrowsFromEmptyAndTransforms()
        {
            Box b = new Box();
            Assert.True(b.IsEmpty);
            b.AddBox(new Box());
            Assert.True(b.IsEmpty);
            // the first point sets the box, it does not grow it from 0,0,0
            b.AddPoint(new gPoint(5, 5, 0));
            Assert.False(b.IsEmpty);
            Assert.Equal(0.0, b.Width);
            Assert.True(b.Min.AreEqual(new gPoint(5, 5, 0), eq));
            b.AddBox(new Box(new gPoint(7, 1, 0), new gPoint(6, 2, 0)));
            Assert.True(b.Min.AreEqual(new gPoint(5, 1, 0), eq) && b.Max.AreEqual(new gPoint(7, 5, 0), eq));
            // a thickness extrudes the box along z (as an entity's Thickness raises its copy), up or down
            b.ExpandBy(3);
            Assert.Equal(2.0, b.Width, 12);
            Assert.True(b.Min.AreEqual(new gPoint(5, 1, 0), eq) && b.Max.AreEqual(new gPoint(7, 5, 3), eq));
            b.ExpandBy(-1);
            Assert.Equal(-1.0, b.ZMin, 12);
            Assert.Equal(3.0, b.ZMax, 12);
            b.AddWidth(1);
            Assert.Equal(4.0, b.Width, 12);
            Assert.Equal(6.0, b.Thickness, 12);

            Box r = new Box(new gPoint(0, 0, 0), new gPoint(2, 1, 0));
            Matrix rot = new Matrix();
            rot.RotateZMatrix(Math.PI / 2);
            r.TransformBy(rot);
            Assert.True(r.Min.AreEqual(new gPoint(-1, 0, 0), eq) && r.Max.AreEqual(new gPoint(0, 2, 0), eq));
            r.Empty();
            Assert.True(r.IsEmpty);
            Assert.False(r.IsNormal);
            r.AddPoint(new gPoint(9, 9, 9));
            Assert.Equal(0.0, r.Width);
        }

        [Fact]
        public void OsnapOfAThickObjectIsRaisedAlongItsZAndReadInTheWorld()
        {
            // an object whose ECS is turned about z and moved, as vdLine offers the snaps of its raised copy
            Matrix ecs = new Matrix();
            ecs.RotateZMatrix(Math.PI / 2);
            ecs.TranslateMatrix(10, 0, 0);
            OsnapPoint top = new OsnapPoint(new gPoint(1, 0, 0), 2.0, OsnapMode.END, new Matrix(), ecs, OsnapPoint.PointCoordSystem.ECS, null, null);
            Assert.True(top.GetPosition(OsnapPoint.PointCoordSystem.ECS).AreEqual(new gPoint(1, 0, 2), eq));
            // the tracking code reads the Default position as a world point
            Assert.True(top.GetPosition(OsnapPoint.PointCoordSystem.Default).AreEqual(new gPoint(10, 1, 2), eq));
            Assert.True(top.GetPosition(OsnapPoint.PointCoordSystem.World).AreEqual(new gPoint(10, 1, 2), eq));
            Assert.True(((gPoint)top.AsWorldOsnap()).AreEqual(new gPoint(10, 1, 2), eq));
        }

        [Fact]
        public void PointAnglesPolarAndEquality()
        {
            gPoint o = new gPoint(1, 1, 0);
            // angles are counter clockwise from x, in [0, 2PI)
            Assert.Equal(3 * Math.PI / 2, o.GetAngle(new gPoint(1, 0, 0)), 12);
            gPoint p = o.Polar(Math.PI / 6, 2);
            Assert.Equal(2.0, o.Distance2D(p), 12);
            Assert.Equal(Math.PI / 6, o.GetAngle(p), 12);
            gPoint high = new gPoint(4, 5, 12);
            Assert.Equal(5.0, new gPoint(1, 1, 0).Distance2D(high), 12);
            Assert.Equal(13.0, new gPoint(1, 1, 0).Distance3D(high), 12);
            // AreEqual allows the given precision on each coordinate, Equals none
            gPoint q = new gPoint(1 + 1e-7, 1, 0);
            Assert.True(o.AreEqual(q, 1e-6));
            Assert.False(o.AreEqual(q, 1e-8));
            Assert.False(o.Equals(q));
            Assert.Equal(1.0, new gPoint(0, 1, 0).DistanceFromLine(new gPoint(-5, 0, 0), new gPoint(5, 0, 0)), 12);
        }

        [Fact]
        public void BulgesMakeArcsAndReverseWithThePath()
        {
            // bulge 1 is a half circle; positive turns counter clockwise, so from (0,0) to (2,0) it passes below
            gPoint c; double r, sa, ea;
            Assert.True(Globals.Bulge2Arc(new Vertex(0, 0, 0, 1), new gPoint(2, 0, 0), out c, out r, out sa, out ea));
            Assert.True(c.AreEqual(new gPoint(1, 0, 0), eq));
            Assert.Equal(1.0, r, 12);
            Assert.True(Globals.PointOnArc(c, r, sa, ea, new gPoint(1, -1, 0)));
            Assert.False(Globals.PointOnArc(c, r, sa, ea, new gPoint(1, 1, 0)));

            Vertexes v = new Vertexes();
            v.Add(0, 0, 0, 1); v.Add(2, 0, 0, 0); v.Add(2, 2, 0, 0);
            double len = v.Length();
            Assert.Equal(Math.PI + 2, len, 12);
            v.Reverse();
            // the arc is now the last segment, run the other way
            Assert.True(((gPoint)v[0]).AreEqual(new gPoint(2, 2, 0), eq));
            Assert.Equal(0.0, v[0].Bulge);
            Assert.Equal(-1.0, v[1].Bulge);
            Assert.Equal(len, v.Length(), 12);

            // a repeated vertex goes, and the half circle that starts at it keeps its bulge
            Vertexes w = new Vertexes();
            w.Add(0, 0, 0, 0.3); w.Add(0, 0, 0, 1); w.Add(2, 0, 0, 0);
            w.RemoveEqualPoints();
            Assert.Equal(2, w.Count);
            Assert.Equal(1.0, w[0].Bulge);
            Assert.Equal(Math.PI, w.Length(), 12);
        }

        [Fact]
        public void UnitsWriteAndReadLengthsAndAngles()
        {
            LUnits arch = new LUnits(LUnits.LUnitType.lu_Architectural, 3, LUnits.LZeroSuppression.eLZAdd);
            // rounding carries into the feet
            Assert.Equal("1'-0\"", arch.FormatLength(11.99));
            Assert.Equal("-2'-3 3/8\"", arch.FormatLength(-27.375));
            Assert.Equal(27.375, arch.LengthFromString("2'-3 3/8\""), 12);
            Assert.Equal(27.5, arch.LengthFromString("2'3-1/2"), 12);
            Assert.Equal(6.0, arch.LengthFromString("6\""), 12);
            LUnits dec = new LUnits(LUnits.LUnitType.lu_Decimal, 3, LUnits.LZeroSuppression.DecimalTrailing | LUnits.LZeroSuppression.DecimalLeading);
            Assert.Equal(".5", dec.FormatLength(0.5));
            Assert.Equal("2", dec.FormatLength(2.0004));
            Assert.Equal(1250.0, dec.LengthFromString("1.25E+03"), 9);
            Assert.Throws<FormatException>(() => dec.LengthFromString("abc"));

            AUnits au = new AUnits(AUnits.AUnitType.au_DegreesMinutesSeconds, 4, AUnits.AZeroSuppression.eAZAdd);
            Assert.Equal("45d30'0\"", au.FormatAngle(Globals.DegreesToRadians(45.5)));
            Assert.Equal(Globals.DegreesToRadians(45.5), au.AngleFromString("45d30'"), 12);
            Assert.Equal(Math.PI / 2, au.AngleFromString("100g"), 12);
            // angles are written from the base angle, clockwise when the direction says so
            au.AngleBase = Math.PI / 2;
            au.Direction = AUnits.AngleDirection.CLOCKWISE;
            au.UType = AUnits.AUnitType.au_DecimalDegrees;
            Assert.Equal("90.0000", au.FormatAngle(0));
            Assert.Equal(0.0, Globals.FixAngle(au.AngleFromString("90")), 12);
            // surveyor bearings are absolute
            Assert.Equal(Globals.DegreesToRadians(60), au.AngleFromString("N30dE"), 12);
        }

        [Fact]
        public void GpsMapGivesItsGripsBackAndTheSameFromItsString()
        {
            GPS.GPS_MAP map = new GPS.GPS_MAP(null, new GPS.GPS_POSITION(37.9, 23.7), new GPS.GPS_POSITION(38.0, 23.8), new gPoint(0, 0, 0), new gPoint(1000, 1000, 0));
            GPS.GPS_MAP map2 = new GPS.GPS_MAP();
            map2.FromString(map.ToString());
            foreach (GPS.GPS_MAP m in new GPS.GPS_MAP[] { map, map2 })
            {
                GPS.GPS_POSITION g = m.GPS_AtPoint(new gPoint(1000, 1000, 0));
                Assert.Equal(38.0, g.Latitude, 6);
                Assert.Equal(23.8, g.Longitude, 6);
                Assert.True(m.PointAt_GPS(new GPS.GPS_POSITION(37.9, 23.7)).AreEqual(new gPoint(0, 0, 0), 1e-4));
            }
        }
    }
}

using MiviTro.Geometry;
using MiviTro.SolidModel;
using Xunit;

namespace Tests.SolidModel
{
    public class SolidModelTests
    {
        // an axis aligned cube as a polyface: 8 vertices and 6 quads of 5 ints (4 one-based indexes and a color)
        static Pface3pt Cube(double min, double max)
        {
            gPoints vertices = new gPoints();
            foreach (double z in new[] { min, max })
            {
                vertices.Add(new gPoint(min, min, z));
                vertices.Add(new gPoint(max, min, z));
                vertices.Add(new gPoint(max, max, z));
                vertices.Add(new gPoint(min, max, z));
            }
            int[] quads = { 1, 4, 3, 2, 5, 6, 7, 8, 1, 2, 6, 5, 2, 3, 7, 6, 3, 4, 8, 7, 4, 1, 5, 8 };
            Int32Array faces = new Int32Array();
            for (int i = 0; i < quads.Length; i += 4)
            {
                for (int j = 0; j < 4; j++) faces.AddItem(quads[i + j]);
                faces.AddItem(-1);
            }
            return Pface3pt.frompolyface(vertices, faces, null, null);
        }

        static double Volume(Pface3pt pface, out gPoint center)
        {
            double volume;
            Assert.True(pface.Volume(0.01, 0, 3, null, out volume, true, out center));
            return volume;
        }

        static void AssertBox(Pface3pt pface, double min, double max)
        {
            Box box = pface.GetBoundingBox();
            foreach (double v in new[] { box.Min.x, box.Min.y, box.Min.z }) Assert.Equal(min, v, 6);
            foreach (double v in new[] { box.Max.x, box.Max.y, box.Max.z }) Assert.Equal(max, v, 6);
        }

        [Fact]
        public void CubeCutByAnotherCube()
        {
            // kExclusiveOr keeps A outside B and B inside A: the cube of side 2 less the corner it shares with B
            Pface3pt a = Cube(0, 2);
            a.Combine(Cube(1, 3), BooleanOperation.kExclusiveOr, null, 0, true);
            AssertBox(a, 0, 2);
            gPoint center;
            Assert.Equal(7.0, Volume(a, out center), 1);

            // kDifference keeps A inside or on B and B inside A: the shared unit cube
            Pface3pt common = Cube(0, 2);
            common.Combine(Cube(1, 3), BooleanOperation.kDifference, null, 0, true);
            AssertBox(common, 1, 2);
            Assert.Equal(1.0, Volume(common, out center), 1);
            foreach (double v in new[] { center.x, center.y, center.z }) Assert.Equal(1.5, v, 1);
        }

        [Fact]
        public void PointsAreClassifiedByRayCrossings()
        {
            Pface3pt cube = Cube(0, 2);
            double offset;
            Vector up = new Vector(0, 0, 1);
            Assert.Equal(Pface3pt.clipPointFlag.InSide, cube.clipPoint(new gPoint(0.7, 1.3, 1), up, 0, out offset, true));
            Assert.Equal(-1.0, offset, 9); // the nearest face (z 0 and z 2 are both 1 away) behind the point
            Assert.Equal(Pface3pt.clipPointFlag.OutSide, cube.clipPoint(new gPoint(0.7, 1.3, 3), up, 0, out offset, true));
            Assert.Equal(Pface3pt.clipPointFlag.OutSide, cube.clipPoint(new gPoint(5, 5, 1), up, 0, out offset, true));
            Assert.Equal(double.MaxValue, offset);
            Assert.Equal(Pface3pt.clipPointFlag.OnSide, cube.clipPoint(new gPoint(0.7, 1.3, 2), up, 0, out offset, true));
            // the centre of a unit cube: the ray meets the faces where their triangles join, 0.5 below and above
            Assert.Equal(Pface3pt.clipPointFlag.InSide, Cube(0, 1).clipPoint(new gPoint(0.5, 0.5, 0.5), up, 0, out offset, true));
        }
    }
}

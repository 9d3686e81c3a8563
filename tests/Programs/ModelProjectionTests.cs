using System;
using System.Linq;
using MiviTro.Geometry;
using Xunit;

namespace Tests.Programs
{
    /// <summary>A drawing of SimpleCAD projected to 2d with its hidden lines removed.</summary>
    [Collection("GDI+ drawing")]
    public class ModelProjectionTests
    {
        [Fact]
        public void ProjectionOfABoxSeenIsometricGivesItsVisibleEdgesOnly()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("box3d", "0,0,0", "10", "10", "10", "0");
                Assert.Equal(0, s.Unanswered);
                linesegments segs = s.Doc.GetModel2dProjection(new gPoint(), new Vector(1, 1, 1), 0.0);

                Matrix view = new Matrix();
                // The same eye direction as the projection puts the midpoints in the projection's
                // 2d frame.
                view.SetLookAt(new gPoint(1, 1, 1), new gPoint(), 0.0);
                Func<gPoint, gPoint, bool> drawn = delegate (gPoint a, gPoint b)
                {
                    gPoint mid = view.Transform((a + b) / 2.0);
                    // Midpoints are used because edges share endpoints: hidden o–x and visible
                    // x–xy both end at x. Distance2D ignores depth.
                    return segs.Cast<linesegment>().Any(l => Globals.LineNearestTo(l.mp1, l.mp2, mid, true, true).Distance2D(mid) < 0.05);
                };
                gPoint o = new gPoint(0, 0, 0), x = new gPoint(10, 0, 0), y = new gPoint(0, 10, 0), z = new gPoint(0, 0, 10);
                gPoint xy = new gPoint(10, 10, 0), xz = new gPoint(10, 0, 10), yz = new gPoint(0, 10, 10), xyz = new gPoint(10, 10, 10);
                // the edges of the top and of the faces at x = 10 and y = 10
                Assert.True(drawn(x, xy) && drawn(xy, y) && drawn(y, yz) && drawn(yz, z) && drawn(z, xz) && drawn(xz, x));
                Assert.True(drawn(xyz, xy) && drawn(xyz, yz) && drawn(xyz, xz));
                // the edges at the far corner
                Assert.False(drawn(o, x) || drawn(o, y) || drawn(o, z));
                // 12 cube edges minus the 3 hidden ones leaves 9, so no segment is split or
                // repeated.
                Assert.Equal(9, segs.Count);
            }
        }
    }
}

using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>The offset side follows the point the user gave last; the polyline's tangential arc.</summary>
    [Collection("GDI+ drawing")]
    public class LastPointTests
    {
        static SimpleCadSession Session()
        {
            SimpleCadSession s = new SimpleCadSession();
            s.Doc.ViewCenter = new gPoint(50, 0);
            s.Doc.ViewSize = 200;
            Application.DoEvents();
            return s;
        }

        [Fact]
        public void OffGoesToTheSideOfTheDistanceClick()
        {
            foreach (double y in new[] { 10.0, -10.0 })
                using (SimpleCadSession s = Session())
                {
                    s.Type("line", "0,0", "100,0", "");
                    s.Type("off", new gPoint(50, 0), new gPoint(50, y));
                    Assert.Equal(0, s.Unanswered);
                    Box box = s.Doc.Model.Entities.OfType<vdPolyline>().Single().BoundingBox;
                    // the click lands on a pixel: within a fraction of a unit of y
                    Assert.True(box.Min.AreEqual(new gPoint(0, y), 0.2) && box.Max.AreEqual(new gPoint(100, y), 0.2), box.Min + " " + box.Max);
                }
        }

        [Fact]
        public void PolylineTangentialArcGoesOnFromTheLine()
        {
            using (SimpleCadSession s = Session())
            {
                // from 10,0 heading along x to 20,10: a quarter circle turning left
                Assert.True(s.Type("polyline", "0,0", "10,0", "Arc", "T", "20,10", ""));
                Assert.Equal(0, s.Unanswered);
                vdPolyline pl = s.Doc.Model.Entities.OfType<vdPolyline>().Single();
                Assert.Equal(3, pl.VertexList.Count);
                Assert.Equal(System.Math.Tan(System.Math.PI / 8), pl.VertexList[1].Bulge, 9);
                Assert.True(pl.VertexList[2].AreEqual(new gPoint(20, 10), 1e-9), pl.VertexList[2].ToString());
            }
        }
    }
}

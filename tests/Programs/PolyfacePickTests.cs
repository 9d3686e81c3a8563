using System;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>Faces and edges of a polyface picked by clicks on the drawing (plan view of a 40 x 30 x 20 box at 0,0).</summary>
    [Collection("GDI+ drawing")]
    public class PolyfacePickTests
    {
        static vdPolyface Box(SimpleCadSession s)
        {
            s.Type("box3d", "0,0", "40", "30", "20", "0");
            s.Run(() => { s.Doc.CommandAction.Zoom("e", null, null); return true; });
            return s.Doc.Model.Entities.OfType<vdPolyface>().Single();
        }

        static Action RightClick(SimpleCadSession s)
        {
            return () => s.Click(new gPoint(20, 15), MouseButtons.Right);
        }

        [Fact]
        public void RemovePolyfaceFacesTakesTheTopFace()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdPolyface box = Box(s);
                s.Type("removepolyfacefaces", new gPoint(20, 0), new gPoint(20, 15), RightClick(s));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(5 * 5, box.FaceList.Count);
                // the top face (5 6 7 8) is the one gone: the bottom, under it, stays
                Assert.Equal(new[] { 1, 4, 3, 2 }, Enumerable.Range(0, 4).Select(i => box.FaceList[i]));
            }
        }

        [Fact]
        public void CurvePushPullRaisesTheBox()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdPolyface box = Box(s);
                s.Type("curvepushpull", new gPoint(20, 0), new gPoint(20, 15), RightClick(s), "5");
                Assert.Equal(0, s.Unanswered);
                Box b = box.BoundingBox;
                Assert.Equal(25.0, b.Max.z - b.Min.z, 6);
            }
        }

        [Fact]
        public void HidePolyfaceEdgesHidesThePickedEdge()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdPolyface box = Box(s);
                // the click that picks the box is on the top face's far edge (7 to 8, its third)
                s.Type("hidepolyfaceedges", new gPoint(20, 30), RightClick(s));
                Assert.Equal(0, s.Unanswered);
                Assert.True(box.FaceList[1 * 5 + 2] < 0);
                Assert.True(box.FaceList[1 * 5 + 0] > 0);
            }
        }
    }
}

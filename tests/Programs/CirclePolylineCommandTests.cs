/*
 * Drives SimpleCAD's command line through a SimpleCadSession, typing each prompt's answer in
 * order, and then reads the one circle or polyline left in the model to check its geometry. Each
 * test owns its own session, so the model starts empty and the helpers' Single calls hold while a
 * test draws one figure of that kind. Points are compared with AreEqual at 1e-9 and lengths to
 * nine decimals.
 */
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>circle and polyline typed in SimpleCAD's command line run the drawing model's CommandCircle and CommandPLine.</summary>
    [Collection("GDI+ drawing")]
    public class CirclePolylineCommandTests
    {
        /// <summary>
        /// Single throws unless the model holds exactly one circle, so a test that drew none, or
        /// two, fails here rather than checking the wrong figure.
        /// </summary>
        static vdCircle Circle(SimpleCadSession s)
        {
            return s.Doc.Model.Entities.OfType<vdCircle>().Single();
        }

        static vdPolyline Polyline(SimpleCadSession s)
        {
            return s.Doc.Model.Entities.OfType<vdPolyline>().Single();
        }

        [Fact]
        public void Circle2pThroughTwoTypedPoints()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The two typed points are the ends of a diameter: the centre is (2+8)/2, (2+2)/2
                // = 5,2 and the radius is half of 8-2 = 3.
                Assert.True(s.Type("circle", "2p", "2,2", "8,2"));
                Assert.True(Circle(s).Center.AreEqual(new gPoint(5, 2), 1e-9));
                Assert.Equal(3.0, Circle(s).Radius, 9);
            }
        }

        [Fact]
        public void Circle3pThroughThreeTypedPoints()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The centre 5,0 is 5 from each of 0,0, 10,0 and 5,5, so it is the one circle
                // through all three points.
                Assert.True(s.Type("circle", "3p", "0,0", "10,0", "5,5"));
                Assert.True(Circle(s).Center.AreEqual(new gPoint(5, 0), 1e-9));
                Assert.Equal(5.0, Circle(s).Radius, 9);
            }
        }

        [Fact]
        public void PolylineOfThreePointsEndedByEnter()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // the point after Enter is not taken: the polyline ended at Enter
                Assert.True(s.Type("polyline", "0,0", "10,0", "10,10", "", "20,20"));
                // One answer is left over, the point 20,20 after the empty one, because the
                // command had already finished.
                Assert.Equal(1, s.Unanswered);
                Assert.Equal(3, Polyline(s).VertexList.Count);
                Assert.True(Polyline(s).VertexList[2].AreEqual(new gPoint(10, 10), 1e-9));
                // Ended by Enter, the polyline stays open; the Close test below is the one that
                // sets the close flag.
                Assert.NotEqual(VdConstPlineFlag.PlFlagCLOSE, Polyline(s).Flag);
            }
        }

        [Fact]
        public void PolylineArcThroughSecondAndEndPointIsBulged()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // from 10,0 through 15,5 to 10,10: a half circle turning left
                Assert.True(s.Type("polyline", "0,0", "10,0", "Arc", "15,5", "10,10", ""));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(3, Polyline(s).VertexList.Count);
                // The bulge sits on the vertex that starts the arc segment, 10,0. A bulge of 1 is
                // the tangent of a quarter of 180 degrees, so it gives a half circle, and its
                // positive sign is the left turn.
                Assert.Equal(1.0, Polyline(s).VertexList[1].Bulge, 9);
                Assert.True(Polyline(s).VertexList[2].AreEqual(new gPoint(10, 10), 1e-9));
            }
        }

        [Fact]
        public void PolylineUndoAtItsFirstPointAndAPointAtTheArcRadiusPrompt()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // Undo keeps the start point; the point typed at the radius prompt gives the radius 5 from 10,0
                Assert.True(s.Type("polyline", "0,0", "Undo", "10,0", "Arc", "Radius", "10,5", "10,10", ""));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(3, Polyline(s).VertexList.Count);
                // Only the size of the bulge is checked, so the test holds whichever side of the
                // chord the radius option puts the arc.
                Assert.Equal(1.0, System.Math.Abs(Polyline(s).VertexList[1].Bulge), 9);
                Assert.True(Polyline(s).VertexList[2].AreEqual(new gPoint(10, 10), 1e-9));
            }
        }

        [Fact]
        public void PolylineCloseClosesIt()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                Assert.True(s.Type("polyline", "0,0", "10,0", "10,10", "Close"));
                Assert.Equal(3, Polyline(s).VertexList.Count);
                Assert.Equal(VdConstPlineFlag.PlFlagCLOSE, Polyline(s).Flag);
            }
        }

        [Fact]
        public void EscapeOrEnterAtTheFirstPromptAddsNothing()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // Escape at the first prompt cancels the command, and Type reports false.
                Assert.False(s.Type("circle", Keys.Escape));
                Assert.False(s.Type("polyline", Keys.Escape));
                // Enter alone at "CenterPoint or [2p,3p]:" ends the circle, and the next command runs
                Assert.False(s.Type("circle", ""));
                // The session is not stuck after the empty answer, and the model is still empty,
                // before the plain centre and radius circle below is drawn.
                Assert.False(s.Stuck);
                Assert.Equal(0, s.Doc.Model.Entities.Count);
                Assert.True(s.Type("circle", "0,0", "5"));
                Assert.Equal(5.0, Circle(s).Radius, 9);
            }
        }
    }
}

/*
 * Checks that points typed, clicked and shown at SimpleCAD's prompts are read in a user coordinate
 * system set by "ucs". Session sets that system before each test. Expected world points are worked
 * out from Origin and Diagonal, and clicked points through the document's User2WorldMatrix.
 * Clicked points are checked within two pixels, and typed points within 1e-9.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>Points typed and clicked at SimpleCAD's command line in a user coordinate system other than the world one.</summary>
    [Collection("GDI+ drawing")]
    public class UcsTests
    {
        // the user system at world (3,2), its x axis along the world diagonal (1,1)
        static readonly gPoint Origin = new gPoint(3, 2);
        /// <summary>
        /// The cosine and sine of 45°: one unit along the user x axis is (Diagonal, Diagonal) in
        /// world coordinates, and one unit along user y is (-Diagonal, Diagonal).
        /// </summary>
        static readonly double Diagonal = Math.Sqrt(0.5);

        static SimpleCadSession Session()
        {
            SimpleCadSession s = new SimpleCadSession();
            // The three points are the origin (3,2), a point on the x axis (4,3), and (2,3), which
            // lies along (-1,1) from the origin and so gives the y side.
            s.Type("ucs", "3,2", "4,3", "2,3");
            return s;
        }

        static void AssertAt(gPoint expected, gPoint actual, double tolerance)
        {
            Assert.True(expected.AreEqual(actual, tolerance), "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void ALineTypedInTheUcsStartsAtItsOriginAlongItsXAxis()
        {
            using (SimpleCadSession s = Session())
            {
                s.Type("line", "0,0", "5,0", "");
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Single();
                AssertAt(Origin, line.StartPoint, 1e-9);
                // A user x of 5 is world (3 + 5·0.7071, 2 + 5·0.7071), about (6.536, 5.536).
                AssertAt(new gPoint(3 + 5 * Diagonal, 2 + 5 * Diagonal), line.EndPoint, 1e-9);
            }
        }

        [Fact]
        public void APolylineArcOfATypedCentreEndsOnItsCircleInTheUcs()
        {
            using (SimpleCadSession s = Session())
            {
                // From user (5,0) around the centre (5,2) to (5,4) is a half circle, so vertex 1's
                // bulge is 1. Vertex 2 is read through the polyline's ECSMatrix into world
                // coordinates and then through World2UserMatrix, which must give back user (5,4).
                s.Type("polyline", "0,0", "5,0", "Arc", "CEnter", "5,2", "5,4", "");
                vdPolyline pl = s.Doc.Model.Entities.OfType<vdPolyline>().Single();
                AssertAt(new gPoint(5, 4), s.Doc.World2UserMatrix.Transform(pl.ECSMatrix.Transform(pl.VertexList[2])), 1e-9);
                Assert.Equal(1.0, pl.VertexList[1].Bulge, 9);
            }
        }

        [Fact]
        public void ACircleOfATypedCentreAndRadiusIsCentredAtTheUcsOrigin()
        {
            using (SimpleCadSession s = Session())
            {
                s.Type("circle", "0,0", "2");
                vdCircle circle = s.Doc.Model.Entities.OfType<vdCircle>().Single();
                AssertAt(Origin, circle.Center, 1e-9);
                Assert.Equal(2.0, circle.Radius, 9);
            }
        }

        [Fact]
        public void PointsClickedInTheUcsLandWhereClicked()
        {
            using (SimpleCadSession s = Session())
            {
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                s.Type("line", new gPoint(1, 1), new gPoint(2, 3), "");
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Single();
                // The clicked gPoints are user coordinates, so their expected world positions come
                // from User2WorldMatrix. The two-pixel tolerance covers rounding the click to a
                // pixel.
                AssertAt(s.Doc.User2WorldMatrix.Transform(new gPoint(1, 1)), line.StartPoint, 2 * pixel);
                AssertAt(s.Doc.User2WorldMatrix.Transform(new gPoint(2, 3)), line.EndPoint, 2 * pixel);
                // the radius is taken from the circle the action shows under the cursor
                s.Type("circle", new gPoint(1, 1), new gPoint(4, 1));
                vdCircle circle = s.Doc.Model.Entities.OfType<vdCircle>().Single();
                AssertAt(s.Doc.User2WorldMatrix.Transform(new gPoint(1, 1)), circle.Center, 2 * pixel);
                Assert.InRange(circle.Radius, 3 - 2 * pixel, 3 + 2 * pixel);
            }
        }

        [Fact]
        public void AMoveTypedInTheUcsGoesAlongItsAxes()
        {
            using (SimpleCadSession s = Session())
            {
                s.Type("line", "0,0", "5,0", "");
                // The displacement from user (0,0) to (0,1) is one unit along user y, world
                // (-Diagonal, Diagonal). This moves the start from (3,2) to (3 - 0.707, 2 +
                // 0.707).
                s.Type("move", "all", "", "0,0", "0,1");
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Single();
                AssertAt(new gPoint(3 - Diagonal, 2 + Diagonal), line.StartPoint, 1e-9);
            }
        }

        [Fact]
        public void TheStatusBarShowsTheCursorAndItsDistanceAndAngleFromTheFirstPointInTheUcs()
        {
            using (SimpleCadSession s = Session())
            {
                ToolStripStatusLabel coords = SimpleCadSession.Field<ToolStripStatusLabel>(s.Framed, "mCoords");
                // Splits the label on ',' and '<', so "x,y" gives two numbers and a polar
                // "distance<angle" gives the distance and the angle, parsed with the invariant
                // culture.
                Func<double[]> shown = () => coords.Text.Split(',', '<').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                // Twice the view's height in world units per control pixel is used as the
                // tolerance for the shown values.
                double pixel = 2 * s.Doc.ActiveLayOut.ViewSize / s.Framed.BaseControl.Height;
                s.MoveTo(new gPoint(4, 1));
                Assert.Equal(4, shown()[0], pixel);
                Assert.Equal(1, shown()[1], pixel);
                s.Framed.DisplayPolarCoord = true;
                double[] polar = null;
                // The Func<bool> in the sequence waits until the line action has taken (1,1) as
                // its reference point, so the following move is measured from it. From (1,1) to
                // (4,5) is (3,4): distance 5, angle atan2(4,3) ≈ 53.13°. Escape then cancels the
                // line.
                s.Type("line", new gPoint(1, 1), (Func<bool>)(() => s.Doc.ActiveLayOut.OverAllActiveAction.ReferencePoint != null),
                    (Action)(() => { s.MoveTo(new gPoint(4, 5)); polar = shown(); }), Keys.Escape);
                Assert.Equal(5, polar[0], 2 * pixel);
                Assert.Equal(Math.Atan2(4, 3) * 180 / Math.PI, polar[1], 1.0);
            }
        }
    }
}

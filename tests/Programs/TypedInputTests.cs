/*
 * Types commands and their answers into SimpleCAD through a SimpleCadSession, then checks the
 * resulting figures' sizes, positions, angles, texts and the view. Most tests type every answer as
 * a string. Where a figure must be picked, ShowDrawing first sets the view so the picked points
 * are on screen. Last fetches the newest figure of a type for the checks. Some tests keep driving
 * the same session after a first check, to cover undo, groups, selection keywords and text
 * editing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Programs
{
    /// <summary>Values typed at the prompts of SimpleCAD's commands, as a user types them in its command line.</summary>
    [Collection("GDI+ drawing")]
    public class TypedInputTests
    {
        static T Last<T>(SimpleCadSession s) where T : vdFigure
        {
            // Enumerable.Last throws when the model holds no figure of type T, which fails the
            // test.
            return s.Doc.Model.Entities.OfType<T>().Last();
        }

        /// <summary>The view shows x and y from -50 to 150, so the figures can be clicked.</summary>
        static void ShowDrawing(SimpleCadSession s)
        {
            s.Doc.ViewCenter = new gPoint(50, 50);
            s.Doc.ViewSize = 200;
            // Lets the form process the messages pending after the view change.
            Application.DoEvents();
        }

        [Fact]
        public void CircleTakesATypedRadius()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // No view is set here, because every answer is typed and none is picked.
                s.Type("circle", "300,0", "15");
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(15.0, Last<vdCircle>(s).Radius, 6);
                Assert.True(Last<vdCircle>(s).Center.AreEqual(new gPoint(300, 0), 1e-9));
            }
        }

        [Fact]
        public void CircleDiameterTakesATypedDiameter()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // A diameter of 30 gives a radius of 15.
                s.Type("circlediameter", "0,0", "30");
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(15.0, Last<vdCircle>(s).Radius, 6);
            }
        }

        [Fact]
        public void CircleDiameterTakesAPickedDiameter()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                ShowDrawing(s);
                // The picked point (80,50) is 30 from the center (50,50), so the radius is 15; it
                // is compared to 0 places because a click lands on a pixel.
                s.Type("circlediameter", "50,50", new gPoint(80, 50));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(15.0, Last<vdCircle>(s).Radius, 0);
            }
        }

        [Fact]
        public void EllipseTakesATypedMinorAxis()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The center, the end of the major axis 20 away, then 5 for the minor axis; both
                // lengths come back as typed.
                s.Type("ellipse", "0,0", "20,0", "5");
                Assert.Equal(0, s.Unanswered);
                vdEllipse e = Last<vdEllipse>(s);
                Assert.Equal(20.0, e.MajorLength, 6);
                Assert.Equal(5.0, e.MinorLength, 6);
            }
        }

        [Fact]
        public void ArcTakesTypedAnglesInDegrees()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The angles 30 and 90 degrees are stored as π/6 and π/2 radians.
                s.Type("arc", "0,0", "10", "30", "90");
                Assert.Equal(0, s.Unanswered);
                vdArc a = Last<vdArc>(s);
                Assert.Equal(10.0, a.Radius, 6);
                Assert.Equal(Math.PI / 6, a.StartAngle, 6);
                Assert.Equal(Math.PI / 2, a.EndAngle, 6);
            }
        }

        [Fact]
        public void RotateTakesATypedAngleInDegrees()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "10,0", "20,0", "");
                // "all" selects everything, Enter ends the selection, then come the base point
                // (0,0) and the angle 90.
                s.Type("rotate", "all", "", "0,0", "90");
                Assert.Equal(0, s.Unanswered);
                vdLine l = Last<vdLine>(s);
                // Rotating (10,0) and (20,0) by 90° about the origin gives (0,10) and (0,20).
                Assert.True(l.StartPoint.AreEqual(new gPoint(0, 10)), l.StartPoint.ToString());
                Assert.True(l.EndPoint.AreEqual(new gPoint(0, 20)), l.EndPoint.ToString());
            }
        }

        [Fact]
        public void UndoOfARotateTurnsAnXLineBack()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // An infinite line through (0,0) along +x.
                s.Type("xline", "0,0", "10,0", "");
                s.Type("rotate", "all", "", "0,0", "90");
                vdInfinityLine x = Last<vdInfinityLine>(s);
                Assert.True(x.Direction.AreEqual(new Vector(0, 1, 0)), x.Direction.ToString());
                // The same object x is read again, so undo must turn its direction from (0,1,0)
                // back to (1,0,0).
                s.Type("undo");
                Assert.True(x.Direction.AreEqual(new Vector(1, 0, 0)), x.Direction.ToString());
            }
        }

        [Fact]
        public void MoveAndCopyGoToTypedPoints()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                // Moving from base (0,0) to (10,5) takes the line's start from (0,0) to (10,5).
                s.Type("move", "all", "", "0,0", "10,5");
                Assert.Equal(0, s.Unanswered);
                Assert.True(Last<vdLine>(s).StartPoint.AreEqual(new gPoint(10, 5)));
                // @0,10 is relative to the base point, so the copy moves by (0,10): start (10,5)
                // becomes (10,15).
                s.Type("copy", "all", "", "0,0", "@0,10");
                Assert.Equal(0, s.Unanswered);
                vdLine[] lines = s.Doc.Model.Entities.OfType<vdLine>().ToArray();
                Assert.Equal(2, lines.Length);
                Assert.True(lines[1].StartPoint.AreEqual(new gPoint(10, 15)), lines[1].StartPoint.ToString());
                // the copies that a caller places at several points each join a new group of their own
                s.Doc.Groups.Add("Door").AddItem(lines[0]);
                // Two copies of lines[0], placed 50 and 60 up from base (0,0); each of the two
                // named groups holds exactly one.
                Assert.True(s.Doc.CommandAction.CmdCopy(lines[0], new gPoint(0, 0), new gPoints(new[] { new gPoint(0, 50), new gPoint(0, 60) })));
                Assert.Equal(1, s.Doc.Groups.FindName("vdCopy1_Door").Count);
                Assert.Equal(1, s.Doc.Groups.FindName("vdCopy2_Door").Count);
            }
        }

        [Fact]
        public void ScaleTakesATypedPointAsItsFactor()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                // the factor is the point's distance from the base point, 2; Enter scales z too
                s.Type("scale all 0,0 2,0", "");
                Assert.Equal(0, s.Unanswered);
                // The end (10,0), scaled by 2 about the origin, becomes (20,0).
                Assert.True(Last<vdLine>(s).EndPoint.AreEqual(new gPoint(20, 0)), Last<vdLine>(s).EndPoint.ToString());
            }
        }

        [Fact]
        public void OffsetTakesATypedDistance()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "100,0", "");
                ShowDrawing(s);
                // The line is picked at its middle, the distance is 10, and the side is picked
                // above at y = 30, so the copy lies at y = 10.
                s.Type("offset", new gPoint(50, 0), "10", new gPoint(50, 30));
                Assert.Equal(0, s.Unanswered);
                vdLine l = Last<vdLine>(s);
                Assert.Equal(10.0, l.StartPoint.y, 6);
                Assert.Equal(10.0, l.EndPoint.y, 6);
            }
        }

        [Fact]
        public void BreakTakesATypedSecondPoint()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "100,0", "");
                ShowDrawing(s);
                // The first break point is where the line was picked, so that end is only checked
                // to within 1; the second point is typed exactly.
                s.Type("break", new gPoint(20, 0), "60,0");
                Assert.Equal(0, s.Unanswered);
                vdLine[] lines = s.Doc.Model.Entities.OfType<vdLine>().Where(l => !l.Deleted).ToArray();
                // Breaking between x = 20 and x = 60 leaves two pieces.
                Assert.Equal(2, lines.Length);
                Assert.Contains(lines, l => l.StartPoint.AreEqual(new gPoint(60, 0)) && l.EndPoint.AreEqual(new gPoint(100, 0)));
                Assert.Contains(lines, l => l.StartPoint.AreEqual(new gPoint(0, 0)) && Math.Abs(l.EndPoint.x - 20) < 1);
            }
        }

        [Fact]
        public void ArrayTakesTypedDistances()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "0,0", "1");
                // Six circles, one of them centered at (40,10), match three columns 20 apart and
                // two rows 10 apart.
                s.Type("arrayrectangular", "all", "", "2", "3", "10", "20");
                Assert.Equal(0, s.Unanswered);
                vdCircle[] circles = s.Doc.Model.Entities.OfType<vdCircle>().ToArray();
                Assert.Equal(6, circles.Length);
                Assert.Contains(circles, c => c.Center.AreEqual(new gPoint(40, 10)));
            }
        }

        [Fact]
        public void TanTanRadiusTakesATypedRadius()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "100,0", "");
                s.Type("line", "0,0", "0,100", "");
                ShowDrawing(s);
                // Each axis line is picked 50 from the origin, then the radius is 5; a circle of
                // radius 5 tangent to both axes in the first quadrant has center (5,5).
                s.Type("circletantanrad", new gPoint(50, 0), new gPoint(0, 50), "5");
                Assert.Equal(0, s.Unanswered);
                vdCircle c = Last<vdCircle>(s);
                Assert.Equal(5.0, c.Radius, 6);
                Assert.True(c.Center.AreEqual(new gPoint(5, 5)), c.Center.ToString());
            }
        }

        [Fact]
        public void HelixTakesTypedValues()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // From center (0,0), the point (0,5) gives base radius 5 and, lying straight up, a
                // start angle of π/2; then top radius 3 and height 10.
                s.Type("helix", "0,0", "0,5", "3", "10");
                Assert.Equal(0, s.Unanswered);
                vdHelix h = Last<vdHelix>(s);
                Assert.Equal(5.0, h.BaseRadius, 6);
                Assert.Equal(Math.PI / 2, h.StartAngle, 6);
                Assert.Equal(3.0, h.TopRadius, 6);
                Assert.Equal(10.0, h.Height, 6);
            }
        }

        [Fact]
        public void LeaderAndMTextEndWithEnter()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // Three vertices and Enter, then the text lines "first" and "second", and Enter on
                // an empty line.
                s.Type("leader", "0,0", "10,10", "20,10", "", "first", "second", "");
                Assert.Equal(0, s.Unanswered);
                vdLeader leader = Last<vdLeader>(s);
                Assert.Equal(3, leader.VertexList.Count);
                // The two typed lines are stored joined by a backslash and N.
                Assert.Equal("first\\Nsecond", Last<vdMText>(s).TextString);
                // The action presses h and i at the text prompt, before the final Enter.
                s.Type("mtext", "30,0", "2", "0", (Action)(() => { s.Press(Keys.H, 'h'); s.Press(Keys.I, 'i'); }), "");
                Assert.Equal(0, s.Unanswered);
                Assert.Equal("hi", Last<vdMText>(s).TextString);
                // a leader ended at its first text line undoes as one step, and the next undo takes the mtext back
                s.Type("leader", "40,0", "50,10", "", "");
                s.Type("undo");
                s.Type("undo");
                Assert.True(Last<vdLeader>(s).Deleted);
                Assert.True(Last<vdMText>(s).Deleted);
            }
        }

        [Fact]
        public void MTextIsDrawnWithItsStylesWidthFactor()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The two styles differ only in their last value, 1 and 2.
                s.Type("textstyle NARROW DejaVuSans.ttf 0 1");
                s.Type("mtext hi 0 0,0 2");
                double narrow = Last<vdMText>(s).BoundingBox.Width;
                s.Type("textstyle WIDE DejaVuSans.ttf 0 2");
                s.Type("mtext hi 0 0,20 2");
                Assert.Equal("WIDE", Last<vdMText>(s).Style.Name);
                // The same text at the same height 2 comes out twice as wide under the style given
                // 2.
                Assert.Equal(2 * narrow, Last<vdMText>(s).BoundingBox.Width, 6);
            }
        }

        [Fact]
        public void TextEditShowsTheTextWhileTypingAndKeepsWhatIsTyped()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                ShowDrawing(s);
                // The start point, height 5, an empty answer, then the text itself.
                s.Type("text", "10,30", "5", "", "Hello World");
                Assert.Equal(0, s.Unanswered);
                vdText text = Last<vdText>(s), editing = null;
                // picked a pixel or two left of the text, the caret put before its first letter, "Big " typed, Enter
                s.Type("textedit", new gPoint(9.5, 31), (Action)delegate
                {
                    s.Click(new gPoint(8, 31));
                    // Letters map to Keys.A plus their offset in the alphabet, so 'B' gives Keys.A
                    // + 1 = Keys.B; the space uses Keys.Space.
                    foreach (char c in "Big ") s.Press(c == ' ' ? Keys.Space : Keys.A + (char.ToLower(c) - 'a'), c);
                    // The active action's EditText field is read before Enter, while the edit is
                    // still open.
                    editing = SimpleCadSession.Field<vdText>(s.Doc.ActiveLayOut.OverAllActiveAction, "EditText");
                    s.Press(Keys.Enter, '\r');
                });
                Assert.Equal(0, s.Unanswered);
                // the copy the editor draws in place of the hidden text is visible
                Assert.True(editing.IsVisible());
                Assert.Equal("Big Hello World", text.TextString);
                Assert.True(text.IsVisible());
                // the text picked at a point typed after the command name
                s.Type("textedit 12,31", (Action)delegate { s.Press(Keys.X, 'X'); s.Press(Keys.Enter, '\r'); });
                Assert.Equal(0, s.Unanswered);
                Assert.Contains("X", text.TextString);
            }
        }

        [Fact]
        public void DimLineMeasuresAPickedLine()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "40,0", "");
                ShowDrawing(s);
                // The line is picked at its middle and the dimension placed 10 above; the
                // measurement is the full length, 40.
                s.Type("dimline", new gPoint(20, 0), "20,10");
                Assert.Equal(0, s.Unanswered);
                vdDimension d = Last<vdDimension>(s);
                Assert.Equal(40.0, d.Measurement, 6);
            }
        }

        [Fact]
        public void ZoomWindowTakesTwoTypedCorners()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The window is 40 wide and 20 high around (120,110), so the view size can only be
                // bounded between 20 and 40, with a small tolerance.
                s.Type("zoom w", "100,100", "140,120");
                Assert.Equal(0, s.Unanswered);
                Assert.True(s.Doc.ViewCenter.AreEqual(new gPoint(120, 110)), s.Doc.ViewCenter.ToString());
                Assert.InRange(s.Doc.ViewSize, 20.0 - 1e-6, 40.0 + 1e-6);
            }
        }

        [Fact]
        public void SelectionTakesItsKeywords()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("line", "0,5", "10,5", "");
                // "last" picks only the line drawn last, which moves from y = 5 to y = 105.
                s.Type("move", "last", "", "0,0", "0,100");
                Assert.Equal(0, s.Unanswered);
                vdLine[] lines = s.Doc.Model.Entities.OfType<vdLine>().ToArray();
                Assert.Equal(0.0, lines[0].StartPoint.y, 6);
                Assert.Equal(105.0, lines[1].StartPoint.y, 6);
                // "prev" takes the previous selection again, the same line, now moved 100 in x;
                // the first line stays at x = 0.
                s.Type("move", "prev", "", "0,0", "100,0");
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(100.0, lines[1].StartPoint.x, 6);
                Assert.Equal(0.0, lines[0].StartPoint.x, 6);
            }
        }
    }
}

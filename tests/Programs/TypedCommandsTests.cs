/*
 * Drives SimpleCAD through a SimpleCadSession. Each test first draws figures by typing commands
 * with their answers, then zooms so those figures are on screen, then types the command under test
 * and checks the entities in the model. Type accepts a command name, or a whole line with
 * arguments, followed by answers given as strings, points, keys or delegates. Its boolean result
 * is asserted for most commands. After each command the tests expect Unanswered to be 0 and, after
 * the trims, Stuck to be false.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>vdCommandAction's commands typed by name in SimpleCAD's command line, their prompts answered as a user does.</summary>
    [Collection("GDI+ drawing")]
    public class TypedCommandsTests
    {
        [Fact]
        public void ThicknessTakesTheTypedThickness()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // A 10-long horizontal line for the command to pick.
                s.Type("line", "0,0", "10,0", "");
                // The window from (-20,-20) to (30,30) puts every figure drawn here on screen, so
                // the points given as gPoint land on them.
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                // The point (5,0) picks the line at its middle, then 3 answers the thickness
                // prompt.
                Assert.True(s.Type("thickness", new gPoint(5, 0), "3"));
                Assert.Equal(0, s.Unanswered);
                // Single fails if thickness added a second line instead of changing the first; the
                // 9 is the number of decimal places compared.
                Assert.Equal(3.0, s.Doc.Model.Entities.OfType<vdLine>().Single().Thickness, 9);
            }
        }

        [Fact]
        public void ChamferTrimsTheLinesItBevels()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                // A vertical line crossing the first one at (5,0).
                s.Type("line", "5,-5", "5,5", "");
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                // the sides kept picked, the default distances (1), Escape at the next pair
                Assert.True(s.Type("chamfer", new gPoint(8, 0), new gPoint(5, 3), Keys.Escape));
                Assert.Equal(0, s.Unanswered);
                vdLine[] lines = s.Doc.Model.Entities.OfType<vdLine>().ToArray();
                // Three lines: the two trimmed ones and the bevel between them.
                Assert.Equal(3, lines.Length);
                // the trimmed lines draw from the chamfer on: their boxes start there
                Assert.Equal(6.0, lines[0].BoundingBox.Left, 2);
                Assert.Equal(1.0, lines[1].BoundingBox.Bottom, 2);
            }
        }

        [Fact]
        public void DimArcMeasuresTheAngleOrTheLengthOfThePickedArc()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // A quarter arc of radius 5 around the origin, from 0 to 90 degrees.
                s.Type("arc", "0,0", "5", "0", "90");
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                // (3.5355, 3.5355) lies on the arc at 45 degrees, because 5 · cos 45° ≈ 3.5355;
                // (8,8) places the dimension.
                Assert.True(s.Type("dimarc", new gPoint(3.5355, 3.5355), new gPoint(8, 8)));
                // the type Length: the length of the arc itself, wherever its dimension line is placed
                Assert.True(s.Type("dimarc", "t", "l", new gPoint(3.5355, 3.5355), new gPoint(8, 8)));
                Assert.Equal(0, s.Unanswered);
                vdDimension[] dims = s.Doc.Model.Entities.OfType<vdDimension>().ToArray();
                // The first dimension measures the angle: 90 degrees, or π/2 radians.
                Assert.Equal(System.Math.PI / 2, dims[0].DimLength, 6);
                Assert.Equal(MiviTro.Professional.Constants.VdConstDimAngularType.Length, dims[1].AngularType);
                // The arc length is radius times angle: 5 · π/2.
                Assert.Equal(5 * System.Math.PI / 2, dims[1].DimLength, 6);
            }
        }

        [Fact]
        public void ArcThroughThreePointsRunsThroughTheSecondWhetherTheThirdIsClickedOrTypedAfterTheName()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                // Answers typed one by one, with the last point clicked.
                Assert.True(s.Type("arc", "3p", "0,0", "5,5", new gPoint(10, 0)));
                // The same command as a single line, with every point shifted 20 up.
                Assert.True(s.Type("arc 3p 0,20 5,25 10,20"));
                Assert.Equal(0, s.Unanswered);
                vdArc[] arcs = s.Doc.Model.Entities.OfType<vdArc>().ToArray();
                // Through (0,0), (5,5) and (10,0) the circle has center (5,0) and radius 5, so
                // half of it is 5π ≈ 15.71 long, compared to 2 places.
                Assert.Equal(2, arcs.Length);
                // both are the half circle from the first point over the second to the third
                foreach (vdArc arc in arcs)
                    Assert.Equal(5 * Math.PI, arc.Length(), 2);
            }
        }

        [Fact]
        public void ExTrimCutsAwayThePiecesOnThePickedSide()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("line", "5,-5", "5,5", "");
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                // the cutting edge, then the side to cut away
                Assert.True(s.Type("extrim", new gPoint(5, 3), new gPoint(8, 0)));
                Assert.Equal(0, s.Unanswered);
                // The vertical edge has unequal y at its ends, so the filter keeps the one
                // remaining horizontal piece; Single fails if the trim left none or two.
                vdLine cut = s.Doc.Model.Entities.OfType<vdLine>().Single(l => !l.Deleted && l.StartPoint.y == l.EndPoint.y);
                // With the side right of the edge x = 5 cut away, the piece ends at 5, whichever
                // of its ends that is.
                Assert.Equal(5.0, System.Math.Max(cut.StartPoint.x, cut.EndPoint.x), 2);
            }
        }

        [Fact]
        public void Circle3TanEndsWithNoCircleWhenAPolylineIsPicked()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "20,0", "");
                s.Type("circle", "10,10", "3");
                s.Type("polyline", "0,20", "20,20", "20,25", "");
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(40, 40)); return 0; });
                // (5,0) picks the line, (13,10) the circle on its right side (10 + 3), and (5,20)
                // the polyline; Type reports false here.
                Assert.False(s.Type("circle3tan", new gPoint(5, 0), new gPoint(13, 10), new gPoint(5, 20)));
                Assert.Equal(0, s.Unanswered);
                // The circle drawn first is still the only one, so no tangent circle was added.
                Assert.Single(s.Doc.Model.Entities.OfType<vdCircle>());
            }
        }

        [Fact]
        public void TrimExtendAndFilletEndOnEnter()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("line", "5,-5", "5,5", "");
                // A short line ending at x = 3, left of the vertical edge, which extend lengthens
                // to reach the edge.
                s.Type("line", "0,2", "3,2", "");
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                // Moves the cursor to an empty spot before the final Enter.
                System.Action away = () => s.MoveTo(new gPoint(20, 20));
                // the cutting edge, Enter, the piece to cut, Enter over empty space ends the trim
                Assert.True(s.Type("trim", new gPoint(5, 3), "", new gPoint(8, 0), away, ""));
                Assert.False(s.Stuck);
                Assert.True(s.Type("extend", new gPoint(5, 3), "", new gPoint(2.5, 2), away, ""));
                Assert.False(s.Stuck);
                // The trimmed line and the extended one both end at x = 5; rounding to 6 places
                // drops tiny floating errors before the exact array comparison.
                Assert.Equal(new[] { 5.0, 5.0 }, s.Doc.Model.Entities.OfType<vdLine>().Where(l => l.StartPoint.y == l.EndPoint.y).Select(l => Math.Round(Math.Max(l.StartPoint.x, l.EndPoint.x), 6)));
                // A fillet with radius 1 picked at (3,0); the test checks only that the session is
                // not stuck afterwards.
                s.Type("filletrad", "1", new gPoint(3, 0), away, "");
                Assert.False(s.Stuck);
            }
        }

        [Fact]
        public void TrimOfAMultilinesMiddleKeepsBothEnds()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("multiline", "0,0", "20,0", "");
                s.Type("line", "5,-15", "5,15", "");
                s.Type("line", "15,-15", "15,15", "");
                // A taller window, so the multiline's lines at y = ±10 and the edges from -15 to
                // 15 are all on screen.
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-10, -30), new gPoint(30, 30)); return 0; });
                System.Action away = () => s.MoveTo(new gPoint(25, 25));
                // the multiline is 20 wide: its lines lie at y = 10 and y = -10
                Assert.True(s.Type("trim", new gPoint(5, 13), new gPoint(15, 13), "", new gPoint(10, 10), away, ""));
                Assert.False(s.Stuck);
                // the piece between the edges goes, the pieces up to them stay
                Assert.Equal(new[] { "0-5", "15-20" }, s.Doc.Model.Entities.OfType<vdMultiline>().Where(m => !m.Deleted)
                    .Select(m => Math.Round(m.VertexList.Min(v => v.x), 6) + "-" + Math.Round(m.VertexList.Max(v => v.x), 6)).OrderBy(t => t));
            }
        }

        [Fact]
        public void TrimCutsOnlyAtTheSelectedEdgesNotAtALineTheCursorPassed()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("line", "5,-5", "5,5", "");
                // A second vertical line, at x = 8, which is never chosen as an edge.
                s.Type("line", "8,-5", "8,5", "");
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                System.Action away = () => s.MoveTo(new gPoint(20, 20));
                // the edge at x 5; the cursor passes over the line at y 0, then the line at x 8, which meets no edge, is picked and left whole
                s.Type("trim", new gPoint(5, 3), "", (System.Action)(() => s.MoveTo(new gPoint(2, 0))), new gPoint(8, 3), away, "");
                // The x = 8 line still has both ends at x = 8 and its full length, 5 - (-5) = 10.
                vdLine right = s.Doc.Model.Entities.OfType<vdLine>().Single(l => !l.Deleted && l.StartPoint.x == 8 && l.EndPoint.x == 8);
                Assert.Equal(10.0, right.Length(), 6);
            }
        }

        [Fact]
        public void RectDrawsARectangleFromTheTwoTypedCorners()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                Assert.True(s.Type("rect", "0,0", "10,5"));
                Assert.Equal(0, s.Unanswered);
                Box box = s.Doc.Model.Entities.OfType<vdRect>().Single().BoundingBox;
                // The box's ToString is the message shown when the assertion fails.
                Assert.True(box.Min.AreEqual(new gPoint(0, 0), 1e-9) && box.Max.AreEqual(new gPoint(10, 5), 1e-9), box.ToString());
            }
        }

        [Fact]
        public void MirrorKeepsTheSourceOnEnterAndAddsTheMirroredCopy()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                // the line picked, the mirror line y = 10 typed, Enter keeps the source
                Assert.True(s.Type("mirror", new gPoint(5, 0), "", "0,10", "10,10", ""));
                Assert.Equal(0, s.Unanswered);
                vdLine[] lines = s.Doc.Model.Entities.OfType<vdLine>().Where(l => !l.Deleted).ToArray();
                Assert.Equal(2, lines.Length);
                // Mirroring y = 0 across y = 10 gives y = 2 · 10 - 0 = 20; lines[1] is the added
                // copy.
                Assert.Equal(20.0, lines[1].StartPoint.y, 9);
            }
        }

        [Fact]
        public void MakeBlockThenInsertPlacesTheBlockTyped()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "0,0", "2");
                s.Run(() => { s.Doc.CommandAction.Zoom("w", new gPoint(-20, -20), new gPoint(30, 30)); return 0; });
                // The name, a point, the circle picked on its rim at (2,0), and Enter.
                Assert.True(s.Type("makeblock", "Wheel", "0,0", new gPoint(2, 0), ""));
                // name, insertion point, scale, rotation
                Assert.True(s.Type("insert", "Wheel", "20,10", "2", "0"));
                Assert.Equal(0, s.Unanswered);
                vdInsert insert = s.Doc.Model.Entities.OfType<vdInsert>().Single();
                Assert.Equal("Wheel", insert.Block.Name);
                // Scaled by 2, the radius of 2 becomes 4, so the insert placed at x = 20 reaches x
                // = 24.
                Assert.Equal(24.0, insert.BoundingBox.Max.x, 6);
            }
        }

        [Fact]
        public void View3DTypedAloneAsksTheViewOrMode()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // "hide" answers the prompt that the bare command name leads to.
                Assert.True(s.Type("view3d", "hide"));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(MiviTro.Render.vdRender.Mode.Hide, s.Doc.RenderMode);
            }
        }

        [Fact]
        public void XrefTypedAloneAsksTheDrawingInTheOpenDialogAndAttachesIt()
        {
            // A unique temporary file name; the finally block deletes the file whether the test
            // passes or fails.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "xreftyped_" + System.Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                MiviTro.Professional.vdObjects.vdDocument other = new MiviTro.Professional.vdObjects.vdDocument();
                other.New();
                other.Model.Entities.AddItem(new vdLine(other, new gPoint(0, 0), new gPoint(10, 0)));
                Assert.True(other.SaveAs(file));
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    // the file typed in the open dialog and Open pressed, then the insertion point
                    Func<bool> open = delegate
                    {
                        // Returns false while no form whose type is named DialogForm is open.
                        Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm");
                        if (form == null) return false;
                        // Reflection reaches the dialog's private fields: the form's owner field
                        // gives the FileDialog, whose file name box is filled and whose Open
                        // button is clicked.
                        object dialog = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = file;
                        ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
                        return true;
                    };
                    // The delegate answers the drawing prompt, then 2,3 answers the insertion
                    // point.
                    Assert.True(s.Type("xref", open, "2,3"));
                    Assert.Equal(0, s.Unanswered);
                    vdInsert insert = s.Doc.Model.Entities.OfType<vdInsert>().Single();
                    Assert.True(insert.Block.IsXref);
                    // The insert's width equals the length of the attached line, 10.
                    Assert.Equal(10.0, insert.BoundingBox.Width, 6);
                }
            }
            finally { System.IO.File.Delete(file); }
        }

        [Fact]
        public void APointTypedAfterTheCommandNameIsItsArgument()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The center and the radius both follow the command name on one line.
                Assert.True(s.Type("circle 3,4 2.5"));
                Assert.Equal(0, s.Unanswered);
                vdCircle circle = s.Doc.Model.Entities.OfType<vdCircle>().Single();
                Assert.True(circle.Center.AreEqual(new gPoint(3, 4), 1e-9));
                Assert.Equal(2.5, circle.Radius, 9);
            }
        }
    }
}

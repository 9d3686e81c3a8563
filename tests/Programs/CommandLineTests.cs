/*
 * Drives SimpleCAD through SimpleCadSession and checks what typed commands leave behind: entities
 * in the model, the view's centre and size, or text printed in the command line's history. Each
 * test opens its own session and types a command with its answers queued. While the command waits,
 * the session's timer hands those answers over in order. Unanswered being 0 afterwards shows that
 * every prompt was reached and answered. One test opens vdfCAD's main form instead and reaches its
 * command line and document through private fields, using the same Field reflection helper.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using Xunit;

namespace Tests.Programs
{
    /// <summary>Commands typed in SimpleCAD's command line, or over its drawing, as a user types them.</summary>
    [Collection("GDI+ drawing")]
    public class CommandLineTests
    {
        /// <summary>
        /// Reads the command line's private history box by name. Tests search its text for what
        /// commands print, such as an undo message, an option list, an area or a volume.
        /// </summary>
        static string History(SimpleCadSession s)
        {
            return SimpleCadSession.Field<TextBox>(s.Framed.CommandLine, "mHistory").Text;
        }

        [Fact]
        public void LineTypedOverTheDrawingStartsTheLineCommand()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The timer answers while this delegate is still inside the Enter key press. So
                // the two points and the final "" (Enter alone) go to the line command that the
                // Enter started.
                s.Run(delegate
                {
                    // A lowercase letter maps to its key code by its offset from Keys.A, since a
                    // to z and Keys.A to Keys.Z run in the same order. For example, 'l' gives
                    // Keys.A + 11, which is Keys.L.
                    foreach (char c in "line") s.Press(Keys.A + (c - 'a'), c);
                    s.Press(Keys.Enter, '\r');
                    return 0;
                }, new gPoint(0, 0), new gPoint(10, 5), "");
                // All three answers were taken, so the command asked for exactly two points and
                // one Enter.
                Assert.Equal(0, s.Unanswered);
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Single();
                Assert.True(line.EndPoint.AreEqual(new gPoint(10, 5), 0.01));
            }
        }

        [Fact]
        public void UndoTypedInVdfCADUndoesTheLastFigure()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                // Clicking the private New menu item opens a child document. DoEvents lets the MDI
                // child appear before it is looked up.
                SimpleCadSession.Field<ToolStripMenuItem>(main, "menuNew").PerformClick();
                Application.DoEvents();
                vdfCAD.Childform child = main.MdiChildren.OfType<vdfCAD.Childform>().Single();
                MiviTro.Professional.vdObjects.vdDocument doc = SimpleCadSession.Field<vdScrollableControl.vdScrollableControl>(child, "vdScrollableControl1").BaseControl.ActiveDocument;
                // Two lines are drawn straight through CmdLine with point lists, first at y 0 and
                // then at y 5, so undo has a known last figure.
                doc.CommandAction.CmdLine(new gPoints(new gPoint[] { new gPoint(0, 0), new gPoint(10, 0) }));
                doc.CommandAction.CmdLine(new gPoints(new gPoint[] { new gPoint(0, 5), new gPoint(10, 5) }));
                Assert.True(SimpleCadSession.Field<MiviTro.Professional.vdCommandLine.vdCommandLine>(main, "commandLine").ExecuteCommand("undo"));
                // Only the line at y 0 must remain not Deleted, which shows that undo took the
                // later line.
                vdLine line = doc.Model.Entities.OfType<vdLine>().Single(l => !l.Deleted);
                Assert.Equal(0.0, line.StartPoint.y);
            }
        }

        [Fact]
        public void UndoTypedAfterAMoveOrALayerFreezeDrawsTheCircleBackWhereItWas()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "0,0", "1");
                // This window keeps both the circle's first place and its moved place (centre
                // 10,0) on screen, so Drawn can look at pixels of either.
                s.Type("zoom w", "-5,-5", "15,5");
                // "all" selects, "" ends the selection, then base point 0,0 and second point 10,0
                // move the circle 10 to the right.
                s.Type("move", "all", "", "0,0", "10,0");
                s.Type("undo");
                Assert.Contains("Undo MOVE", History(s));
                vdCircle circle = s.Doc.Model.Entities.OfType<vdCircle>().Single();
                // A maximum of 1,1 means centre 0,0 with radius 1 again.
                Assert.True(circle.BoundingBox.Max.AreEqual(new gPoint(1, 1), 1e-9), circle.BoundingBox.ToString());
                // no other repaint: the screen shows the circle through 1,0 and none through 11,0
                Assert.True(s.Drawn(new gPoint(1, 0)));
                // 11,0 is the right edge of the moved circle, so nothing must remain painted
                // there.
                Assert.False(s.Drawn(new gPoint(11, 0)));
                // the circle's layer frozen (laf) and the freeze undone: the circle is drawn again
                circle.Layer = s.Doc.Layers.Add("Walls");
                // laf freezes the layer of the figure picked at 1,0, which is the circle now on
                // Walls.
                s.Type("laf", new gPoint(1, 0));
                Assert.False(s.Drawn(new gPoint(0, -1)));
                s.Type("undo");
                Assert.True(s.Drawn(new gPoint(0, -1)));
            }
        }

        [Fact]
        public void RotateOffersReference()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", new gPoint(10, 0), new gPoint(20, 0), "");
                // reference 45 degrees (two points), new angle 90 degrees (a point from the base): turned by 45
                s.Type("rotate", new gPoint(15, 0), "", new gPoint(0, 0), "r", new gPoint(0, 0), new gPoint(10, 10), new gPoint(0, 10));
                Assert.Equal(0, s.Unanswered);
                Assert.Contains("[Reference]", History(s));
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Single();
                // The end 20,0 turned 45 degrees about 0,0 lands at 20/√2 on both axes, which is
                // √200, about 14.14.
                Assert.True(line.EndPoint.AreEqual(new gPoint(Math.Sqrt(200), Math.Sqrt(200)), 0.01), line.EndPoint.ToString());
            }
        }

        [Fact]
        public void MTextIsMadeOfTheHeightGivenAndDraws()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // insertion point, height 2.5 (a point that far), rotation 0 (Enter), the text typed over the drawing, right click ends it
                s.Type("mtext", new gPoint(0, 0), new gPoint(0, 2.5), "", (Action)delegate
                {
                    // char.ToLower picks the key code, so 'H' is pressed as Keys.H, while KeyPress
                    // still carries the capital letter.
                    foreach (char c in "Hello") s.Press(Keys.A + (char.ToLower(c) - 'a'), c);
                    s.Click(new gPoint(0, 0), MouseButtons.Right);
                });
                Assert.Equal(0, s.Unanswered);
                vdMText text = s.Doc.Model.Entities.OfType<vdMText>().Single();
                Assert.Equal("Hello", text.TextString);
                Assert.Equal(2.5, text.Height, 2);
                // Only a loose range is checked, so this shows that the text was laid out at about
                // the height given.
                Assert.InRange(text.BoundingBox.Height, 2.0, 4.0);
                // a rotation typed as a word, not a number, ends the command on its error path
                Assert.False(s.Type("mtext Hi abc 0,0 2.5"));
                Assert.Single(s.Doc.Model.Entities.OfType<vdMText>());
            }
        }

        [Fact]
        public void EnterAtTheFirstPointOfLineEndsIt()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // the line ends with nothing drawn, and 8,3 typed next is no command
                Assert.False(s.Type("line", ""));
                // Typed alone, "8,3" fails as a command, which shows the line command no longer
                // waits for a point.
                Assert.False(s.Type("8,3"));
                Assert.Equal(0, s.Unanswered);
                Assert.Empty(s.Doc.Model.Entities.OfType<vdLine>());
            }
        }

        [Fact]
        public void ZoomTypedWithItsOptions()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", new gPoint(0, 0), new gPoint(10, 4), "");
                s.Type("zoom e");
                Assert.True(s.Doc.ViewCenter.AreEqual(new gPoint(5, 2), 0.1), s.Doc.ViewCenter.ToString());
                Assert.InRange(s.Doc.ViewSize, 4.0, 8.0);
                // The fitted size is kept so the scale and previous-view zooms can be measured
                // against it.
                double fitted = s.Doc.ViewSize;
                // the scale option runs with the 2 typed; asked, Enter alone keeps the view
                s.Type("zoom s 2");
                // Scale 2 halves the view size, for example 6 becomes 3.
                Assert.Equal(fitted / 2, s.Doc.ViewSize, 6);
                // "" answers the scale prompt with Enter alone.
                s.Type("zoom s", "");
                Assert.Equal(fitted / 2, s.Doc.ViewSize, 6);
                // Previous goes back to the size fitted by zoom e.
                s.Type("zoom p");
                Assert.Equal(fitted, s.Doc.ViewSize, 6);
                // zoom a shows the line where it was moved to, with the limits
                s.Type("move", new gPoint(5, 2), "", "0,0", "1000,0");
                s.Type("zoom a");
                // A centre between 400 and 600 fits both the moved line near x 1000 and the limits
                // near the origin.
                Assert.InRange(s.Doc.ViewCenter.x, 400.0, 600.0);
                Assert.Equal(0, s.Unanswered);
            }
        }

        [Fact]
        public void ImageAreaAndVolumeRunTyped()
        {
            string file = Path.Combine(Path.GetTempPath(), "cmdline-image.png");
            // A 4 x 2 bitmap written to the temporary folder gives the image command a file to
            // read.
            using (Bitmap bmp = new Bitmap(4, 2)) bmp.Save(file);
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The file name goes on the same typed line as the command, and the click places
                // the image.
                s.Type("image " + file, new gPoint(-20, 0));
                Assert.True(s.Doc.Model.Entities.OfType<vdImage>().Single().InsertionPoint.AreEqual(new gPoint(-20, 0), 0.01));
                s.Type("circle", new gPoint(0, 0), new gPoint(10, 0));
                // The circle through 10,0 has radius 10, so its area is π·100 = 314.159…, which
                // the history text must begin with.
                s.Type("area", new gPoint(10, 0));
                Assert.Contains("area: 314.1", History(s));
                // a 10 x 10 x 10 box: insertion point, length, width and height by points, rotation 0
                s.Type("box3d", new gPoint(20, 0), new gPoint(30, 0), new gPoint(20, 10), new gPoint(20, 10), new gPoint(30, 0));
                // 30,5 lies on the box's side at x 30; 10·10·10 gives 1000.
                s.Type("volume", new gPoint(30, 5));
                Assert.Equal(0, s.Unanswered);
                Assert.Contains("volume: 1000", History(s));
            }
        }
    }
}

/*
 * Drives a SimpleCAD session, and in the last test the vdfCAD main form, the way a user would,
 * then checks both the drawing model and the pixels on screen. Three tests type commands through
 * SimpleCadSession and edit property grid rows with the DialogsTests helpers. They pump the
 * message loop after a grid edit so its repaint lands before any pixel is read. The fourth test
 * saves a circle to a unique temp file through the Save As and Open menus, answering each file
 * dialog with FileFormatsTests.AnswerFileDialog. It then compares a rendered corner pixel with the
 * palette background, and its finally block deletes the file even when an assertion fails.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using Tests.UI;
using Xunit;

namespace Tests.Programs
{
    /// <summary>A value typed in SimpleCAD's property grid reaches the figure and the screen; a drawing vdfCAD saved opens with its background.</summary>
    [Collection("GDI+ drawing")]
    public class GridEditAndBackgroundTests
    {
        [Fact]
        public void ARadiusTypedInThePropertyGridDrawsTheCircleAtItAndZoomExtentsFitsIt()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // A circle of radius 2 at the origin, drawn from the command line.
                s.Type("circle", "0,0", "2");
                s.Type("zoom e");
                // The fixed window from -10 to 10 on both axes keeps the later radius-5 circle
                // wholly on screen, so its pixels can be tested.
                s.Type("zoom w", "-10,-10", "10,10");
                vdCircle circle = s.Doc.Model.Entities.OfType<vdCircle>().Single();
                // Picks the circle by (2, 0), a point on its radius-2 edge, and ends the selection
                // with an empty answer, so the grid shows that circle's rows.
                s.Type("props", new gPoint(2, 0), "");
                DialogsTests.TypeIn(s.Framed.vdGrid, DialogsTests.Row(s.Framed.vdGrid, "Radius"), "5");
                // Runs about 100 ms of message pumping (ten rounds of DoEvents and a 10 ms sleep)
                // so the grid edit and the repaint it queues happen before the asserts.
                for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                Assert.Equal(5.0, circle.Radius, 9);
                // no other repaint: the screen shows the circle through 5,0 and 0,-5 and none left where it was
                Assert.True(s.Drawn(new gPoint(5, 0)));
                Assert.True(s.Drawn(new gPoint(0, -5)));
                // (-√2, -√2) lies on the old circle, since √(2 + 2) = 2, and well inside the new
                // one, so a pixel there would be one the edit left behind.
                Assert.False(s.Drawn(new gPoint(-Math.Sqrt(2), -Math.Sqrt(2))));
                // zoom e fits the circle as it is now
                s.Type("zoom e");
                // Expected size: the circle's diameter 10 plus a 5 % margin, 10.5.
                Assert.Equal(10 * 1.05, s.Doc.ActiveLayOut.ViewSize, 6);
            }
        }

        [Fact]
        public void AHexagonalGridShowsEveryOtherRowHalfAColumnOverWhereverTheViewIs()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // Limits of ±100 take in every window the loop zooms to, from (0,0)-(30,20) up to
                // (3.5,3.5)-(33.5,23.5).
                s.Doc.ActiveLayOut.Limits = new Box(new gPoint(-100, -100), new gPoint(100, 100));
                s.Doc.ActiveLayOut.GridSpaceX = 4 * Math.Sqrt(3);
                s.Doc.ActiveLayOut.GridSpaceY = 4;
                s.Doc.ActiveLayOut.SnapStyle = MiviTro.Render.vdRender.VdConstSnapStyle.VdSnapHexagonal;
                s.Doc.ActiveLayOut.GridMode = true;
                // rows 2 apart, the points of a row 4√3 apart, those of odd rows half of it over, as the grid snap takes them
                double gx = 4 * Math.Sqrt(3), gy = 2;
                for (int i = 0; i < 6; i++)
                {
                    // The window moves by 0.7 each time, a multiple of neither spacing, so the
                    // point positions have to follow world coordinates and not the window's
                    // corner.
                    double d = 0.7 * i;
                    s.Type("zoom w", string.Format(CultureInfo.InvariantCulture, "{0},{0}", d), string.Format(CultureInfo.InvariantCulture, "{0},{1}", 30 + d, 20 + d));
                    for (int r = 4; r < 6; r++)
                    {
                        // Row 4 (y = 8) expects a point at x = 2·gx ≈ 13.86, and row 5 (y = 10)
                        // expects one at 2.5·gx ≈ 17.32. Half a column further on, at 17.32 and
                        // 20.78, both rows must be empty.
                        double x = 2 * gx + (r % 2) * 0.5 * gx;
                        Assert.True(s.Drawn(new gPoint(x, r * gy)), "view " + i + ", row " + r);
                        Assert.False(s.Drawn(new gPoint(x + 0.5 * gx, r * gy)), "view " + i + ", row " + r);
                    }
                }
            }
        }

        [Fact]
        public void ALineWeightShowsOnTheScreenOnlyWhileLineWeightDisplayIsOn()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // the document's grid: new figures 2 mm wide, drawn with lineweight display off
                DialogsTests.TypeIn(s.Framed.vdGrid, DialogsTests.Row(s.Framed.vdGrid, "ActiveLineWeight"), "LW_200");
                // A 10-unit line on the x axis; the empty answer ends the command.
                s.Type("line", "0,0", "10,0", "");
                s.Type("zoom w", "-20,-20", "20,20");
                Assert.Equal(VdConstLineWeight.LW_200, s.Doc.Model.Entities.OfType<vdLine>().Single().LineWeight);
                // The offset is taken after the zoom because PixelSize, in world units per pixel,
                // changes with the view.
                gPoint beside = new gPoint(5, 3 * s.Doc.ActiveLayOut.Render.PixelSize);   // 3 pixels above the line
                Assert.True(s.Drawn(new gPoint(5, 0)));
                Assert.False(s.Drawn(beside));
                DialogsTests.TypeIn(s.Framed.vdGrid, DialogsTests.Row(s.Framed.vdGrid, "LineWeightDisplay"), "True");
                // Lets the grid edit and its repaint run before the pixel check.
                for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                Assert.True(s.Drawn(beside));
                // Undo takes back the LineWeightDisplay edit, which turns the display off again,
                // so the wide stroke must disappear.
                s.Type("undo");
                Assert.False(s.Doc.LineWeightDisplay);
                Assert.False(s.Drawn(beside));
            }
        }

        /// <summary>
        /// Reads the active MDI child's vdScrollableControl1 field and returns its base control's
        /// document. It is called again after Open to reach the newly active child.
        /// </summary>
        static vdDocument ActiveDocument(vdfCAD.MainForm main)
        {
            return SimpleCadSession.Field<vdScrollableControl.vdScrollableControl>(main.ActiveMdiChild, "vdScrollableControl1").BaseControl.ActiveDocument;
        }

        [Fact]
        public void ADrawingSavedAndOpenedAgainRendersWithItsBackground()
        {
            // A GUID in the name keeps repeated or parallel runs from sharing a file.
            string file = Path.Combine(Path.GetTempPath(), "vdfcad_background_" + Guid.NewGuid().ToString("N") + ".vdml");
            try
            {
                using (vdfCAD.MainForm main = new vdfCAD.MainForm())
                {
                    main.Show();
                    SimpleCadSession.Field<ToolStripMenuItem>(main, "menuNew").PerformClick();
                    // Lets the new child window become active before ActiveDocument reads it.
                    Application.DoEvents();
                    vdDocument doc = ActiveDocument(main);
                    // The circle gives the saved drawing a figure; CmdCircle returns true when it
                    // is added.
                    Assert.True(doc.CommandAction.CmdCircle(new gPoint(3, 4), 2.5));
                    // AnswerFileDialog gives the path to the dialog that the menu click opens.
                    FileFormatsTests.AnswerFileDialog(file, SimpleCadSession.Field<ToolStripMenuItem>(main, "menuSaveAs").PerformClick);
                    FileFormatsTests.AnswerFileDialog(file, SimpleCadSession.Field<ToolStripMenuItem>(main, "menuOpen").PerformClick);
                    vdDocument opened = ActiveDocument(main);
                    // A different object proves Open loaded a new document rather than leaving the
                    // saved one active.
                    Assert.NotSame(doc, opened);
                    Assert.Equal(file, opened.FileName);
                    using (Bitmap bmp = new Bitmap(200, 100))
                    {
                        opened.ActiveLayOut.RenderToBitmap(bmp);
                        // The corner pixel must match the opened document's own background color.
                        Assert.Equal(opened.Palette.Background.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
                    }
                    VdfCadTests.Close(main);
                }
            }
            finally
            {
                // Runs whether or not the asserts passed, so no temp file is left behind.
                if (File.Exists(file)) File.Delete(file);
            }
        }
    }
}

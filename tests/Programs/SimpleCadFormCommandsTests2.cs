/*
 * Each test opens a fresh SimpleCadSession, types one of Form1's commands with answers queued for
 * its prompts, and checks that Unanswered is 0, meaning every answer was taken, before it reads
 * the drawing, the view matrix or an output file. PressPrint and SaveAs return Func<bool> answers,
 * which the session retries on each timer tick until the program's dialog is visible. Each then
 * sets that dialog's controls through reflection and presses its button. The xprint test writes
 * its page to a temporary PNG, reads it back pixel by pixel and deletes it in finally, whether the
 * test passes or not.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Programs
{
    /// <summary>SimpleCAD Form1's own commands (doevents to xprint) typed in its command line, as a user answers them.</summary>
    [Collection("GDI+ drawing")]
    public class SimpleCadFormCommandsTests2
    {
        [Fact]
        public void ThreeDPathSweepsTheSectionMiteredAtTheCorner()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("polyline", "0,0", "100,0", "100,100", "");
                s.Type("circle", "-50,0", "5");
                // The path is the polyline with its corner at 100,0. The click at 50,0 lands on
                // its first segment, the click at -45,0 lands on the circle's rim (center -50 plus
                // radius 5), and -50,0, the circle's center, is typed last.
                s.Type("3dpath", new gPoint(50, 0), new gPoint(-45, 0), "-50,0");
                Assert.Equal(0, s.Unanswered);
                vdPolyface sweep = s.Doc.Model.Entities.OfType<vdPolyface>().Single();
                // the section square to the path at its start and end, and in the plane that halves the corner
                Assert.All(sweep.VertexList, p => Assert.True(Math.Abs(p.x) < 1e-6 || Math.Abs(p.y - 100) < 1e-6 || Math.Abs(p.x + p.y - 100) < 1e-6, p.ToString()));
                // The section stands square to the path, so its highest vertex lies the circle's
                // radius, 5, above the drawing plane.
                Assert.Equal(5.0, sweep.VertexList.Max(p => p.z), 6);
            }
        }

        /// <summary>
        /// Four Enters keep every default and leave the identity matrix. The second run types
        /// scales 2 and 3, an angle of 30 degrees and the origin 5,5.
        /// </summary>
        [Fact]
        public void W2vTakesTheTypedScalesAngleAndOriginAndEnterKeepsEachDefault()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("w2v", "", "", "", "");
                Assert.Equal(0, s.Unanswered);
                Assert.True(s.Doc.World2ViewMatrix.IsEqualMatrix(new Matrix(), 1e-9));
                s.Type("w2v", "2", "3", "30", "5,5");
                Assert.Equal(0, s.Unanswered);
                // The expected matrix is built in the same order, scale then rotation then
                // translation, because matrix products don't commute. 30 degrees is π/6 radians.
                Matrix want = new Matrix();
                want.ScaleMatrix(2, 3, 1);
                want.RotateZMatrix(Math.PI / 6);
                want.TranslateMatrix(new gPoint(5, 5));
                Assert.True(s.Doc.World2ViewMatrix.IsEqualMatrix(want, 1e-9));
            }
        }

        [Fact]
        public void XprintPrintsTheDrawingInBlackAndWhiteOnWhitePaperToTheImageFileChosenInItsDialogAndReportsAMissingPrinter()
        {
            // A GUID in "N" form, 32 hex digits, keeps the file name apart from any other run
            // sharing the temp folder.
            string file = Path.Combine(Path.GetTempPath(), "xprint_" + Guid.NewGuid().ToString("N") + ".png");
            try
            {
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("circle", "0,0", "10");
                    s.Doc.Model.Entities.OfType<vdCircle>().Single().PenColor = new vdColor(Color.Red);
                    s.Doc.ActiveLayOut.Printer.Resolution = 20;
                    // this machine has no printer
                    s.Type("xprint", PressPrint(false));
                    // The error goes to the command line's history, its private mHistory text box,
                    // which is read here through reflection.
                    Assert.Contains("Error PrintOut No printer to print on", SimpleCadSession.Field<TextBox>(s.Framed.CommandLine, "mHistory").Text);
                    s.Type("xprint", PressPrint(true), SaveAs(file));
                    Assert.Equal(0, s.Unanswered);
                }
                using (Bitmap page = new Bitmap(file))
                {
                    // The top left pixel is taken as the paper colour for the scan below. In the
                    // check after it, White's ARGB is -1 and Black's is -16777216, so the
                    // descending order puts White first.
                    Color paper = page.GetPixel(0, 0);
                    // the paper is white, and the red circle, printed in black and white, black
                    Assert.Equal(new[] { Color.White.ToArgb(), Color.Black.ToArgb() }, (from y in Enumerable.Range(0, page.Height) from x in Enumerable.Range(0, page.Width) select page.GetPixel(x, y).ToArgb()).Distinct().OrderByDescending(c => c));
                    // the circle, scaled to fit the page, reaches from its left to its right side
                    int[] drawn = (from y in Enumerable.Range(0, page.Height) from x in Enumerable.Range(0, page.Width) where page.GetPixel(x, y) != paper select x).ToArray();
                    // With a page 200 pixels wide, some drawn pixel must lie left of x 20 and some
                    // right of x 180. Integer division rounds both bounds down.
                    Assert.True(drawn.Length > 0 && drawn.Min() < page.Width / 10 && drawn.Max() > page.Width * 9 / 10);
                }
            }
            finally
            {
                // File.Delete does not throw when the file is absent, so this also runs safely
                // when printing stopped before writing it.
                File.Delete(file);
            }
        }

        /// <summary>Presses Print in the print dialog the program shows, in black and white, with "save to file" checked or not.</summary>
        static Func<bool> PressPrint(bool toFile)
        {
            // Returns false, which leaves the answer queued, while no print manager form is open
            // and visible. The session then tries again on its next tick.
            return delegate
            {
                frmPrintManager dialog = Application.OpenForms.OfType<frmPrintManager>().FirstOrDefault();
                if (dialog == null || !dialog.Visible) return false;
                SimpleCadSession.Field<CheckBox>(dialog, "checkSaveToFile").Checked = toFile;
                SimpleCadSession.Field<CheckBox>(dialog, "checkBnW").Checked = true;
                // BeginInvoke queues the click on the dialog's message loop, so the printing it
                // starts runs after this tick handler has returned.
                dialog.BeginInvoke(new Action(SimpleCadSession.Field<Button>(dialog, "butPrint").PerformClick));
                return true;
            };
        }

        /// <summary>
        /// The image, 100 units across at 100,100, is picked at its middle, 150,150. Its corners
        /// are then given the GPS positions the map reports for 300,300 and 400,400, so it should
        /// end up shifted by 200 along each axis at its own size.
        /// </summary>
        [Fact]
        public void GpsimMovesThePickedImageToTheGpsPositionsTypedForTwoOfItsPoints()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // the GPS map: two picked points and their latitude,longitude
                s.Type("gps", "0,0", "37.9,23.7", "1000,1000", "38.0,23.8");
                MiviTro.Geometry.GPS.GPS_MAP map = s.Doc.FileProperties.Gps_Map;
                vdImageDef def = new vdImageDef();
                def.SetUnRegisterDocument(s.Doc);
                def.setDocumentDefaults();
                def.Image.SelectImage(new Bitmap(1, 1));
                def.Name = "photo";
                s.Doc.Images.Add(def);
                vdImage image = new vdImage(s.Doc, def, new gPoint(100, 100), 100, 0);
                s.Doc.Model.Entities.AddItem(image);
                // Zooming to extents brings the image into view, so the click at 150,150 lands on
                // it.
                s.Doc.CommandAction.Zoom("E", 0, 0);
                // the image's corners 100,100 and 200,200 belong at the GPS positions of 300,300 and 400,400
                s.Type("gpsim", new gPoint(150, 150), "100,100", map.GPS_AtPoint(new gPoint(300, 300)).ToString(), "200,200", map.GPS_AtPoint(new gPoint(400, 400)).ToString());
                Assert.Equal(0, s.Unanswered);
                Assert.True(image.BoundingBox.Min.AreEqual(new gPoint(300, 300), 1e-3) && image.BoundingBox.Max.AreEqual(new gPoint(400, 400), 1e-3), image.BoundingBox.ToString());
            }
        }

        /// <summary>Types fileName in the file dialog the program shows and presses its Save button.</summary>
        internal static Func<bool> SaveAs(string fileName)
        {
            // Looks for a visible form whose private owner field holds a FileDialog. It fills that
            // dialog's file name box and clicks its save button through FileDialog's private
            // fields. It returns false while there is no such form, so the session retries it on
            // each tick.
            return delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    FieldInfo owner = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
                    FileDialog dialog = owner == null ? null : owner.GetValue(form) as FileDialog;
                    if (dialog == null || !form.Visible) continue;
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = fileName;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
                    // True lets the session drop this answer and go on to the next one.
                    return true;
                }
                return false;
            };
        }
    }
}

/*
 * Types SimpleCAD Form1's own commands into a session and checks the result. The result may be the
 * drawing's figures, a loaded file, a static setting or the screen's pixels. Modal dialogs are
 * answered by callbacks that return false until their dialog is visible, then fill it in and close
 * it. Tests that write temporary files or change static state undo that in finally blocks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render.OpenGL;
using Xunit;

namespace Tests.Programs
{
    /// <summary>SimpleCAD Form1's own commands typed in its command line, checked by the drawing, file or screen they leave.</summary>
    [Collection("GDI+ drawing")]
    public class SimpleCadFormCommandsTests
    {
        /// <summary>Writes text in the open input text dialog and presses OK, or Cancel.</summary>
        static Func<bool> InputText(string text, bool ok)
        {
            // The callback does nothing and returns false while no input-text dialog is visible.
            // Setting DialogResult on the shown modal form closes it with OK or Cancel.
            return delegate
            {
                frmInputText dlg = Application.OpenForms.OfType<frmInputText>().FirstOrDefault(f => f.Visible);
                if (dlg == null) return false;
                dlg.InputText = text;
                dlg.DialogResult = ok ? DialogResult.OK : DialogResult.Cancel;
                return true;
            };
        }

        [Fact]
        public void FontsWritesEachTrueTypeFamilyOnceInItsOwnStyle()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("fonts");
                vdText[] texts = s.Doc.Model.Entities.OfType<vdText>().ToArray();
                Assert.Contains(texts, t => t.Style.Name == "DejaVu Sans");
                // Equal counts before and after Distinct mean no style name appears twice.
                Assert.Equal(texts.Length, texts.Select(t => t.Style.Name).Distinct().Count());
                // Each text's style is the same instance the document's style table returns for
                // that name, so the styles are registered and not loose copies.
                Assert.All(texts, t => Assert.Same(t.Style, s.Doc.TextStyles.FindName(t.Style.Name)));
            }
        }

        [Fact]
        public void FontsDrawsEachLineWithItsFontsAdvances()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("fonts");
                s.Type("zoom e");
                vdText[] texts = s.Doc.Model.Entities.OfType<vdText>().ToArray();
                // DejaVu Sans Mono advances 1233 of its 2048 units a character; its ascent, 1901 units, is the text's height
                vdText mono = texts.Single(t => t.Style.Name == "DejaVu Sans Mono");
                // For a 10-character line the expected width is 10 × 1233 / 1901 ≈ 6.49. Precision
                // 0 compares both values rounded to whole units.
                Assert.Equal(mono.TextString.Length * 1233.0 / 1901.0, mono.BoundingBox.Width, 0);
                // each line lights pixels of the screen inside its box
                Bitmap screen = s.Doc.ActiveLayOut.Render.GraphicsContext.MemoryBitmap;
                Matrix w2p = s.Doc.ActiveLayOut.Render.World2Pixelmatrix;
                // The bottom-left pixel is taken as the background.
                Color back = screen.GetPixel(0, screen.Height - 1);
                foreach (vdText text in texts)
                {
                    gPoint p1 = w2p.Transform(text.BoundingBox.Min), p2 = w2p.Transform(text.BoundingBox.Max);
                    int lit = 0;
                    // The x loop stops at the screen's width, because a long line can run past the
                    // right edge.
                    for (int x = (int)p1.x; x < (int)p2.x && x < screen.Width; x++)
                        for (int y = (int)p2.y; y < (int)p1.y; y++) if (screen.GetPixel(x, y) != back) lit++;
                    Assert.True(lit > 0, text.TextString);
                }
            }
        }

        [Fact]
        public void PfTakesTheTypedPixelFormatAndEnterKeepsIt()
        {
            // The default pixel format is static and shared by every session, so it is saved here
            // and restored in finally.
            uint old = OpenGLImports.PIXELFORMATDESCRIPTOR.DefaultWindowPixelFormat;
            try
            {
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("pf", "5");
                    // An empty answer leaves the format typed before, 5, in place.
                    s.Type("pf", "");
                    Assert.Equal(0, s.Unanswered);
                    Assert.Equal(5u, OpenGLImports.PIXELFORMATDESCRIPTOR.DefaultWindowPixelFormat);
                }
            }
            finally { OpenGLImports.PIXELFORMATDESCRIPTOR.DefaultWindowPixelFormat = old; }
        }

        [Fact]
        public void TeditWritesTheTypedTextAndACancelEndsIt()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdText text = new vdText(s.Doc, "hello", new gPoint(0, 0), 2.0);
                // The text is added to the model directly and redrawn, so the pick at 1,0.5 lands
                // inside it.
                s.Doc.Model.Entities.AddItem(text);
                s.Doc.Redraw(true);
                s.Type("tedit", new gPoint(1, 0.5), InputText("1.5", true));
                // The typed 1.5 is expected back written with a comma.
                Assert.Equal("1,5", text.TextString);
                // a cancelled input gives "" to the command, which writes it
                s.Type("tedit", new gPoint(1, 0.5), InputText("2.5", false));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal("", text.TextString);
            }
        }

        [Fact]
        public void FilletradAsksTheRadiusAndRoundsTheCorner()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "30,0", "");
                s.Type("line", "30,0", "30,30", "");
                // The corner is at 30,0. A radius of 5 tangent to both lines puts the centre 5 in
                // from each, at 25,5.
                s.Type("filletrad", "5", new gPoint(10, 0), new gPoint(30, 10));
                Assert.Equal(0, s.Unanswered);
                vdArc arc = s.Doc.Model.Entities.OfType<vdArc>().Single();
                Assert.Equal(5.0, arc.Radius, 6);
                Assert.True(arc.Center.AreEqual(new gPoint(25, 5), 1e-6));
                // The radius used is kept on the document as its fillet radius.
                Assert.Equal(5.0, s.Doc.FilletRadius);
                // a line and an arc that cross, the arc picked first: each keeps its picked side up to the arc of 2 touching both
                s.Type("line", "0,-20", "30,-20", "");
                s.Type("arc", "20,-12", "10", "150", "300");
                s.Type("zoom e");
                s.Type("filletrad", "2", new gPoint(10, -12), new gPoint(5, -20));
                vdArc[] arcs = s.Doc.Model.Entities.OfType<vdArc>().Where(a => !a.Deleted).ToArray();
                vdArc fillet = arcs.Single(a => a.Radius == 2);
                // The fillet's centre lies 2 above the line, at y = −18. Its distance from the
                // arc's centre 20,−12 is √(108 + 36) = 12 = 10 + 2, so it touches the arc from
                // outside.
                Assert.True(fillet.Center.AreEqual(new gPoint(20 - Math.Sqrt(108), -18), 1e-6));
                Assert.Contains(s.Doc.Model.Entities.OfType<vdLine>(), l => !l.Deleted && l.StartPoint.AreEqual(new gPoint(0, -20), 1e-6) && l.EndPoint.AreEqual(fillet.getStartPoint(), 1e-6));
                // The arc's start at 150 degrees is 20 − √75, −12 + 5, which stays put. Its end
                // moves to where the fillet meets it.
                Assert.Contains(arcs, a => a.Radius == 10 && a.getStartPoint().AreEqual(new gPoint(20 - Math.Sqrt(75), -7), 1e-6) && a.getEndPoint().AreEqual(fillet.getEndPoint(), 1e-6));
            }
        }

        [Fact]
        public void MagnifierShowsTheDrawingEnlargedInASquareAtTheCursor()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "0,0", "5");
                s.Type("zoom e");
                Color frame = Color.Empty;
                s.Type("magnifier", (Func<bool>)delegate
                {
                    MiviTro.Actions.BaseAction magnifier = s.Doc.ActiveLayOut.OverAllActiveAction;
                    // No overall action, or only the start-up one, means the magnifier has not
                    // started yet, so the callback waits.
                    if (magnifier == null || magnifier.IsStartUpAction) return false;
                    // the cursor moves on the circle; the square, 210 pixels wide, has a gray frame
                    gPoint cursor = s.Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(new gPoint(5, 0));
                    // The base control's protected OnMouseMove is invoked by reflection with the
                    // pixel position of 5,0.
                    typeof(Control).GetMethod("OnMouseMove", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(s.Framed.BaseControl, new object[] { new MouseEventArgs(MouseButtons.None, 0, (int)cursor.x, (int)cursor.y, 0) });
                    // 105 pixels left of the cursor is half of the 210-pixel square, i.e. on its
                    // left edge.
                    frame = magnifier.Render.MemoryBitmap.GetPixel((int)cursor.x - 105, (int)cursor.y);
                    return true;
                }, new gPoint(5, 0));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(Color.Gray.ToArgb(), frame.ToArgb());
            }
        }

        [Fact]
        public void RoofOverARectangleRisesToItsRidge()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("polyline", "0,0", "40,0", "40,30", "0,30", "c");
                s.Type("roof", new gPoint(20, 0));
                Assert.Equal(0, s.Unanswered);
                // 45 degrees up to the ridge, from 15,15 to 25,15 at half the width
                Box ridge = s.Doc.Model.Entities.OfType<vdPolyline>().Last().BoundingBox;
                // The rectangle is 30 deep, so 45-degree faces meet at height 15, 15 in from each
                // long side. The ridge runs from x = 15 to x = 40 − 15 = 25.
                Assert.True(ridge.Min.AreEqual(new gPoint(15, 15, 15), 1e-4) && ridge.Max.AreEqual(new gPoint(25, 15, 15), 1e-4));
                Assert.True(s.Doc.Model.Entities.OfType<vd3DFace>().Count() >= 40);
            }
        }

        [Fact]
        public void SendPutsThePickedFigureAtTheBackOrTheFront()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "0,0", "5");
                s.Type("line", "20,0", "30,0", "");
                // The pick at 25,0 hits the line, the second figure. "Back" moves it before the
                // circle in the entity list.
                s.Type("send", new gPoint(25, 0), "Back");
                Assert.IsType<vdLine>(s.Doc.Model.Entities.Cast<vdFigure>().First());
                // With an empty answer the line goes to the end of the list, the front.
                s.Type("send", new gPoint(25, 0), "");
                Assert.Equal(0, s.Unanswered);
                Assert.IsType<vdLine>(s.Doc.Model.Entities.Cast<vdFigure>().Last());
            }
        }

        [Fact]
        public void QdimDimensionsThePickedLine()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "30,0", "");
                // The pick at 10,0 chooses the line, and 15,10 places the dimension above it.
                s.Type("qdim", new gPoint(10, 0), "15,10");
                Assert.Equal(0, s.Unanswered);
                vdDimension dim = s.Doc.Model.Entities.OfType<vdDimension>().Single();
                Assert.Equal(30.0, dim.DefPoint1.Distance2D(dim.DefPoint2), 6);
            }
        }

        [Fact]
        public void McopyCopiesTheSelectionToEachPointUntilCancelled()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "0,0", "5");
                // The answers are: pick the circle at 5,0, end the selection with an empty answer,
                // use base point 0,0, copy to 20,0 and 40,0, and stop with Escape. That leaves the
                // original and two copies.
                s.Type("mcopy", new gPoint(5, 0), "", "0,0", "20,0", "40,0", Keys.Escape);
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(new[] { 0.0, 20.0, 40.0 }, s.Doc.Model.Entities.OfType<vdCircle>().Select(c => Math.Round(c.Center.x, 6)).OrderBy(x => x));
            }
        }

        [Fact]
        public void OffOffsetsThePickedCurveToTheSideOfTheDistancePoint()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("polyline", "0,0", "40,0", "40,30", "");
                s.Type("off", new gPoint(20, 0), new gPoint(20, 5));
                Assert.Equal(0, s.Unanswered);
                Box box = s.Doc.Model.Entities.OfType<vdPolyline>().Last().BoundingBox;
                // Offsetting by 5 toward the inside of the bend gives a bottom edge at y = 5 and a
                // right edge at x = 40 − 5 = 35. The box therefore runs from 0,5 to 35,30.
                Assert.True(box.Min.AreEqual(new gPoint(0, 5), 1e-6) && box.Max.AreEqual(new gPoint(35, 30), 1e-6));
            }
        }

        [Fact]
        public void PalRedrawsThePickedImageInGrayLevels()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pal" + Guid.NewGuid().ToString("N") + ".png");
            try
            {
                // Only two pixels are coloured; the rest of the new 4-by-2 bitmap keeps its
                // default.
                using (Bitmap bmp = new Bitmap(4, 2))
                {
                    bmp.SetPixel(0, 0, Color.Red);
                    bmp.SetPixel(1, 0, Color.Yellow);
                    bmp.Save(file);
                }
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("image " + file, new gPoint(0, 0));
                    vdImage image = s.Doc.Model.Entities.OfType<vdImage>().Single();
                    // The pick at the image's midpoint selects it, and "2" asks for two gray
                    // levels.
                    s.Type("pal", image.BoundingBox.MidPoint, "2");
                    Assert.Equal(0, s.Unanswered);
                    // red is nearer black, yellow nearer white
                    Bitmap gray = image.ImageDefinition.Image.GetBitmap();
                    Assert.Equal(Color.Black.ToArgb(), gray.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), gray.GetPixel(1, 0).ToArgb());
                }
            }
            finally { System.IO.File.Delete(file); }
        }

        [Fact]
        public void PatternLoadsTheHatchPatternsOfTheChosenFile()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "stripes" + Guid.NewGuid().ToString("N") + ".pat");
            try
            {
                System.IO.File.WriteAllText(file, "*STRIPES45, stripes at 45 degrees\n45, 0,0, 0,3\n");
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("pattern", (Func<bool>)delegate
                    {
                        foreach (Form form in Application.OpenForms)
                        {
                            // Open forms are scanned for one whose non-public "owner" field holds
                            // a FileDialog, which marks the form as that dialog's window.
                            System.Reflection.FieldInfo owner = form.GetType().GetField("owner", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                            FileDialog dialog = owner == null ? null : owner.GetValue(form) as FileDialog;
                            if (dialog == null || !form.Visible) continue;
                            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog)).Text = file;
                            ((Button)typeof(FileDialog).GetField("openSaveButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
                            return true;
                        }
                        return false;
                    });
                    Assert.Equal(0, s.Unanswered);
                    // The file defines one pattern with one line, so STRIPES45 is found with
                    // exactly one pattern line.
                    Assert.Equal(1, s.Doc.HatchPatterns.FindName("STRIPES45").PatternLines.Count);
                }
            }
            finally { System.IO.File.Delete(file); }
        }
    }
}

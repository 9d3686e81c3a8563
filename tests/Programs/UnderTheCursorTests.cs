/*
 * Checks what the SimpleCAD drawing control shows and snaps to while the mouse moves over it:
 * hover highlighting, a zoom window, tool tips and links, a fillet preview, object snaps, grips,
 * and the Ctrl+right-click osnap dialog. User points become control pixels through the
 * user-to-world and world-to-pixel matrices. Mouse events reach the control by reflection on its
 * protected handlers. What the cursor adds is found by comparing the render context's action
 * bitmap, painted over the screen, with its memory bitmap of the drawing alone. Offsets are given
 * in multiples of PixelSize so they hold at any zoom.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using Xunit;

namespace Tests.Programs
{
    /// <summary>What the layout does with the figures and snaps under the cursor, in SimpleCAD.</summary>
    [Collection("GDI+ drawing")]
    public class UnderTheCursorTests
    {
        /// <summary>
        /// Rounds to the nearest pixel the same way the session's MoveTo and Click do. So a pixel
        /// read here is the one a click at that point lands on.
        /// </summary>
        static Point Pixel(SimpleCadSession s, gPoint user)
        {
            gPoint p = s.Doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(s.Doc.User2WorldMatrix.Transform(user));
            return new Point((int)Math.Round(p.x), (int)Math.Round(p.y));
        }

        /// <summary>
        /// Lets a test build its own MouseEventArgs, such as a click count of 2, which the
        /// session's Mouse never passes. The handler is found by its single MouseEventArgs
        /// parameter.
        /// </summary>
        static void Mouse(SimpleCadSession s, string method, MouseEventArgs e)
        {
            typeof(Control).GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(MouseEventArgs) }, null)
                .Invoke(s.Framed.BaseControl, new object[] { e });
        }

        /// <summary>The pixels of the screen's action image within two pixels of a user point that differ from the drawing's image there.</summary>
        static Color[] Shown(SimpleCadSession s, gPoint user)
        {
            Point p = Pixel(s, user);
            BitmapWrapper context = s.Doc.ActiveLayOut.Render.GraphicsContext;
            // Covers a 5 x 5 square from p - 2 to p + 2 on each axis. Pixels equal in both bitmaps
            // are left out, so an empty result means the action adds nothing near that point.
            return (from x in Enumerable.Range(p.X - 2, 5) from y in Enumerable.Range(p.Y - 2, 5)
                    where context.ActionBitmap.GetPixel(x, y) != context.MemoryBitmap.GetPixel(x, y) select context.ActionBitmap.GetPixel(x, y)).ToArray();
        }

        [Fact]
        public void TheLineUnderTheIdleCursorIsDrawnHighlighted()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("zoom e");
                // The cursor rests on the line at 5,0, with no command running.
                s.MoveTo(new gPoint(5, 0));
                // The highlight colour is looked for near 8,0, another spot of the same line.
                // Colours are compared as ToArgb values, since Color equality also weighs whether
                // a colour is named.
                Assert.Contains(Color.FromArgb(0, 128, 255).ToArgb(), Shown(s, new gPoint(8, 0)).Select(c => c.ToArgb()));
                s.Doc.GlobalRenderProperties.SelectionPreview = vdRenderGlobalProperties.SelectionPreviewFlags.None;
                // The move is repeated so that the control repaints under the new preview setting.
                s.MoveTo(new gPoint(5, 0));
                // With the preview off, no pixel near 8,0 differs from the drawing at all.
                Assert.Empty(Shown(s, new gPoint(8, 0)));
            }
        }

        [Fact]
        public void TheZoomWindowBeingDrawnLeavesTheFiguresInsideItVisible()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("zoom e");
                int[] onLine = null;
                int inside = 0, under = 0;
                // The Action runs while zoom w waits for its second corner, after 2,-2. So the
                // window from 2,-2 to the cursor at 8,2 is being drawn when the bitmaps are
                // sampled. The click at 8,2 then ends the command.
                s.Type("zoom w", new gPoint(2, -2), (Action)(() =>
                {
                    s.MoveTo(new gPoint(8, 2));
                    BitmapWrapper context = s.Doc.ActiveLayOut.Render.GraphicsContext;
                    // p lies on the line inside the window. q, at 5,1, lies inside the window but
                    // off the line.
                    Point p = Pixel(s, new gPoint(5, 0)), q = Pixel(s, new gPoint(5, 1));
                    // Three rows around the line are read, in case the line is drawn one pixel
                    // above or below the rounded one.
                    onLine = (from dy in Enumerable.Range(-1, 3) select context.ActionBitmap.GetPixel(p.X, p.Y + dy).ToArgb()).ToArray();
                    inside = context.ActionBitmap.GetPixel(q.X, q.Y).ToArgb();
                    // The same pixel in the memory bitmap is the empty drawing there, to compare
                    // against the window's fill.
                    under = context.MemoryBitmap.GetPixel(q.X, q.Y).ToArgb();
                }), new gPoint(8, 2));
                Assert.Equal(0, s.Unanswered);
                // the window is shown over the empty drawing inside it, and the line shows through it
                Assert.NotEqual(under, inside);
                Assert.Contains(onLine, c => c != inside);
            }
        }

        [Fact]
        public void AFigureShowsItsToolTipUnderTheCursorAndOpensItsLinkOnADoubleClick()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("zoom e");
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Single();
                line.ToolTip = "the first line";
                line.URL = "http://files.example/line";
                string opened = null;
                // The handler records the link and sets cancel, so the test only sees which link
                // was asked for.
                s.Doc.OnOpenUrl += delegate (object sender, ref string url, ref bool cancel) { opened = url; cancel = true; };
                // the tool tip's box is drawn a few pixels right of and below the cursor
                Point at = Pixel(s, new gPoint(5, 0));
                // Read through a Func, so the pixel is taken afresh after each mouse move.
                Func<int> tip = () => s.Doc.ActiveLayOut.Render.GraphicsContext.ActionBitmap.GetPixel(at.X + 10, at.Y + 10).ToArgb();
                // At 5,1 the cursor is off the line, so no tip box covers the sampled pixel.
                s.MoveTo(new gPoint(5, 1));
                Assert.NotEqual(Color.WhiteSmoke.ToArgb(), tip());
                s.MoveTo(new gPoint(5, 0));
                Assert.Equal(Color.WhiteSmoke.ToArgb(), tip());
                // Count 2 at the line's own pixel is the double click. The session's Mouse always
                // passes a count of 1.
                Mouse(s, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, at.X, at.Y, 0));
                Assert.Equal("http://files.example/line", opened);
            }
        }

        [Fact]
        public void FilletShowsTheArcWhileTheCursorIsOverTheSecondLine()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "30,0", "");
                s.Type("line", "30,0", "30,30", "");
                s.Type("zoom e");
                // the arc of radius 5 at the corner passes through its middle, (25,5) + 5 at -45 degrees
                gPoint middle = new gPoint(25 + 5 / Math.Sqrt(2), 5 - 5 / Math.Sqrt(2));
                int away = -1, over = -1;
                // The radius is 5. The first line is picked at 10,0, and the Action samples while
                // the command waits for the second pick, which the click at 30,10 then gives.
                s.Type("filletrad", "5", new gPoint(10, 0), (Action)(() =>
                {
                    // 20,20 is on neither line, so no arc may be previewed there.
                    s.MoveTo(new gPoint(20, 20));
                    away = Shown(s, middle).Length;
                    // 30,10 lies on the vertical line, so the arc's preview must appear at its
                    // middle.
                    s.MoveTo(new gPoint(30, 10));
                    over = Shown(s, middle).Length;
                }), new gPoint(30, 10));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(0, away);
                Assert.NotEqual(0, over);
            }
        }

        [Fact]
        public void APointTakenOnTheExtensionOfALineEndsOnIt()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("zoom e");
                // Only END is on, yet the point is expected on the line's extension after the
                // cursor rested on the end.
                s.Doc.OsnapMode = OsnapMode.END;
                // the cursor rests on the end of the line, then a click two pixels above its extension
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                // The Action runs while the new line waits for its first point, so the cursor
                // rests on the end 10,0 before the click at 12, two pixels above.
                s.Type("line", (Action)(() => s.MoveTo(new gPoint(10, 0))), new gPoint(12, 2 * pixel), "15,5", "");
                Assert.Equal(0, s.Unanswered);
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Last();
                Assert.Equal(0.0, line.StartPoint.y, 9);
                // y must be exactly 0, on the extension, while x only needs to stay near the 12
                // that was clicked.
                Assert.Equal(12.0, line.StartPoint.x, 1);
            }
        }

        [Fact]
        public void APointClickedOutsideThePickBoxAndInsideTheSnapBoxOfALinesEndIsTheEnd()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("zoom e");
                s.Doc.OsnapMode = OsnapMode.END;
                // four pixels off the end: out of the 5-pixel pick box, in the 10-pixel snap box
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                // The click is four pixels left of and four above the end. The next answers finish
                // the line at 15,5.
                s.Type("line", new gPoint(10 - 4 * pixel, 4 * pixel), "15,5", "");
                Assert.Equal(0, s.Unanswered);
                Assert.True(s.Doc.Model.Entities.OfType<vdLine>().Last().StartPoint.AreEqual(new gPoint(10, 0), 1e-9));
            }
        }

        [Fact]
        public void APointClickedAFewPixelsOffTheSnapsOfArcsCirclesRectanglesAndTextsIsTheSnap()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("circle", "70,50", "10");
                s.Type("arc", "50,70", "8", "0", "180");
                s.Type("line", "40,40", "90,60", "");
                s.Type("rect", "80,70", "90,76");
                s.Type("text", "100,40", "5", "0", "Hello");
                s.Type("ellipse", "120,60", "130,60", "4");
                s.Type("zoom e");
                // INTERS lets the click near where the line meets the circle snap there. The other
                // three modes cover the arc's end and middle, the circle's quadrant and the
                // rectangle's corner.
                s.Doc.OsnapMode = OsnapMode.END | OsnapMode.MID | OsnapMode.QUA | OsnapMode.INTERS;
                // two pixels off the arc's end and middle, the circle's top quadrant, where the line crosses the circle and the rectangle's corner
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                // The targets are the arc's end 58,70 (centre 50,70, radius 8, from 0 degrees),
                // the arc's middle 50,78, the circle's top 70,60, the line and circle crossing,
                // and the rectangle's corner 90,76. Each click sits two pixels left and up.
                foreach (gPoint near in new[] { new gPoint(58, 70), new gPoint(50, 78), new gPoint(70, 60), new gPoint(78.43, 55.37), new gPoint(90, 76) })
                    s.Type("line", new gPoint(near.x - 2 * pixel, near.y + 2 * pixel), "0,0", "");
                // the nearest point, two pixels outside the circle
                s.Doc.OsnapMode = OsnapMode.NEA;
                // Each axis gets (10 + 2 pixels)/√2, putting the click 2 pixels outside the circle
                // at 135 degrees. NEA must bring it back to distance 10.
                double off = (10 + 2 * pixel) / Math.Sqrt(2);
                s.Type("line", new gPoint(70 - off, 50 + off), "0,0", "");
                // the centre clicked on the circle's edge, the insertion point on the middle of the text; a line's centre (its start) only near it
                s.Doc.OsnapMode = OsnapMode.CEN | OsnapMode.INS;
                // 80,50 lies on the circle's right edge, so its centre 70,50 is expected. 106,42
                // lies inside the text at 100,40. 85,58 lies on the line, since 40 + 0.4·45 = 58.
                foreach (gPoint near in new[] { new gPoint(80, 50), new gPoint(106, 42), new gPoint(85, 58) })
                    s.Type("line", new gPoint(near.x - 2 * pixel, near.y + 2 * pixel), "0,0", "");
                // The plan view's pixel size is kept, since PixelSize is read again after the view
                // turns.
                double plainPixel = pixel;
                // in a turned view, from a typed first point: the rectangle's side clicked away from the foot of the perpendicular, the circle and the ellipse near
                // the tangent point, the ellipse near the foot of a perpendicular
                s.Type("view3d", "vise");
                s.Type("zoom e");
                s.Doc.OsnapMode = OsnapMode.PER | OsnapMode.TANG;
                pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                // From 60,73, the foot of the perpendicular on the rectangle's left side x = 80 is
                // 80,73, even though the click is near 80,75.
                s.Type("line", "60,73", new gPoint(80 - 2 * pixel, 75 + 2 * pixel), "");
                // From 70,80, 30 above the centre, the tangent point on the circle is 70 + 20√2/3,
                // 50 + 10/3. That point is 10 from the centre and square to the line from 70,80.
                s.Type("line", "70,80", new gPoint(79 - 2 * pixel, 54 + 2 * pixel), "");
                s.Type("line", "120,75", new gPoint(129.6 - 2 * pixel, 61 + 2 * pixel), "");
                s.Type("line", "120,75", new gPoint(127 - 2 * pixel, 57.1 + 2 * pixel), "");
                Assert.Equal(0, s.Unanswered);
                // lines[0] is the line from 40,40. lines[1] to [5] are the five snap clicks and
                // [6] the NEA one. [7] to [9] are the CEN and INS clicks, and [10] to [13] come
                // from the turned view.
                vdLine[] lines = s.Doc.Model.Entities.OfType<vdLine>().ToArray();
                Assert.True(lines[7].StartPoint.AreEqual(new gPoint(70, 50), 1e-9));
                Assert.True(lines[8].StartPoint.AreEqual(new gPoint(100, 40), 1e-9));
                Assert.True(lines[9].StartPoint.Distance2D(new gPoint(85, 58)) < 4 * plainPixel);
                Assert.True(lines[10].EndPoint.AreEqual(new gPoint(80, 73), 1e-9));
                Assert.True(lines[11].EndPoint.AreEqual(new gPoint(70 + 20 * Math.Sqrt(2) / 3, 50 + 10 / 3.0), 1e-9));
                // on the ellipse, the line from 120,75 along its tangent there, then along its normal
                foreach (int i in new[] { 12, 13 })
                {
                    // The ellipse has centre 120,60 and half axes 10 and 4. n is its normal
                    // direction at e, the gradient of (x−120)²/100 + (y−60)²/16 up to a factor.
                    gPoint e = lines[i].EndPoint, n = new gPoint((e.x - 120) / 100, (e.y - 60) / 16), v = lines[i].EndPoint - lines[i].StartPoint;
                    // 100·n.x² + 16·n.y² equals (x−120)²/100 + (y−60)²/16, so 1 puts the end on
                    // the ellipse.
                    Assert.Equal(1.0, 100 * n.x * n.x + 16 * n.y * n.y, 9);
                    // For the tangent line, the dot product with the normal is 0. For the
                    // perpendicular, the cross product is 0, so the line runs along the normal.
                    Assert.Equal(0.0, i == 12 ? v.x * n.x + v.y * n.y : v.x * n.y - v.y * n.x, 9);
                }
                gPoint[] starts = lines.Skip(1).Select(l => l.StartPoint).ToArray();
                Assert.True(starts[0].AreEqual(new gPoint(58, 70), 1e-9));
                Assert.True(starts[1].AreEqual(new gPoint(50, 78), 1e-9));
                Assert.True(starts[2].AreEqual(new gPoint(70, 60), 1e-9));
                Assert.Equal(10.0, starts[3].Distance2D(new gPoint(70, 50)), 9);
                // On the line from 40,40 to 90,60, y = 40 + 0.4·(x − 40), so the crossing lies
                // both on it and on the circle.
                Assert.Equal(40 + 0.4 * (starts[3].x - 40), starts[3].y, 9);
                Assert.True(starts[4].AreEqual(new gPoint(90, 76), 1e-9));
                Assert.Equal(10.0, starts[5].Distance2D(new gPoint(70, 50)), 9);
            }
        }

        [Fact]
        public void AGripDraggedNearAnotherFiguresGripEndsOnItWhileGripSnapIsOn()
        {
            // Each setting gets a fresh session, so grips and selection from the first run cannot
            // carry over.
            foreach (bool snap in new[] { true, false })
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("line", "0,0", "10,0", "");
                    s.Type("line", "20,5", "30,5", "");
                    s.Type("zoom e");
                    s.Doc.GripSnap = snap;
                    vdLine first = s.Doc.Model.Entities.OfType<vdLine>().First();
                    // both lines show their grips; the end grip of the first goes two pixels off the start grip of the second
                    s.Click(new gPoint(5, 0));
                    // Clicking each line shows its grips, so the end grip at 10,0 can be dragged.
                    s.Click(new gPoint(25, 5));
                    double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                    gPoint near = new gPoint(20 + 2 * pixel, 5 - 2 * pixel);
                    s.Drag(new gPoint(10, 0), near);
                    s.Click(near);
                    // Only with GripSnap on does the end land exactly on 20,5.
                    Assert.Equal(snap, first.EndPoint.AreEqual(new gPoint(20, 5), 1e-9));
                    // Either way the end stays within 4 pixels, since near is 2√2, about 2.83
                    // pixels, from 20,5.
                    Assert.True(first.EndPoint.Distance2D(new gPoint(20, 5)) < 4 * pixel);
                }
        }

        [Fact]
        public void AGripClickedAndMovedEditsItsFigureOnTheObjectSnapUndoPutsItBackAndShiftClickDropsTheGrips()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,0", "");
                s.Type("line", "20,10", "25,10", "");
                s.Type("circle", "30,0", "3");
                s.Type("zoom w", "-10,-10", "40,20");
                double pixel = s.Doc.ActiveLayOut.Render.PixelSize;
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().First();
                vdCircle circle = s.Doc.Model.Entities.OfType<vdCircle>().Single();
                // the circle clicked shows its grips; its centre grip clicked, then a click up and (more) right moves the circle there
                s.Click(new gPoint(30, 3));
                s.Click(new gPoint(30, 0));
                s.Click(new gPoint(32, 1));
                Assert.True(circle.Center.Distance2D(new gPoint(32, 1)) < pixel, circle.Center.ToString());
                Assert.Equal(3.0, circle.Radius, 9);
                s.Press(Keys.Escape);
                // Escape leaves no grips shown.
                Assert.Equal(0, s.Doc.GetGripSelection().Count);
                s.Type("undo");
                Assert.True(circle.Center.AreEqual(new gPoint(30, 0), 1e-9), circle.Center.ToString());
                // with END on, the line's end grip clicked two pixels off the other line's start ends on it
                s.Doc.OsnapMode = OsnapMode.END;
                s.Click(new gPoint(5, 0));
                s.Click(new gPoint(10, 0));
                // The click lands two pixels right of and below the other line's start.
                s.Click(new gPoint(20 + 2 * pixel, 10 - 2 * pixel));
                Assert.True(line.EndPoint.AreEqual(new gPoint(20, 10), 1e-9), line.EndPoint.ToString());
                s.Type("undo");
                Assert.True(line.EndPoint.AreEqual(new gPoint(10, 0), 1e-9), line.EndPoint.ToString());
                // Shift+click on a gripped figure drops its grips, Escape the rest
                s.Click(new gPoint(30, 3));
                // With hold, Shift is held on the X keyboard, so the program reads it in
                // Control.ModifierKeys while the click goes in.
                s.Press(Keys.ShiftKey | Keys.Shift, hold: true);
                s.Click(new gPoint(5, 0));
                s.Release(Keys.ShiftKey);
                Assert.False(line.ShowGrips);
                Assert.Same(circle, s.Doc.GetGripSelection().Cast<vdCircle>().Single());
                s.Press(Keys.Escape);
                Assert.Equal(0, s.Doc.GetGripSelection().Count);
            }
        }

        [Fact]
        public void CtrlWithTheRightButtonOverTheDrawingOpensTheOsnapDialog()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                bool shown = false;
                // Ctrl is held through the keyboard before the click, so the control sees it as a
                // user's held key.
                s.Press(Keys.ControlKey | Keys.Control, hold: true);
                // The click returns only after the dialog is gone. Meanwhile the session's timer
                // first waits for the dialog to be visible, then notes that it was shown and
                // closes it.
                s.Run(() => { s.Click(new gPoint(0, 0), MouseButtons.Right); return true; },
                    (Func<bool>)(() => Application.OpenForms.OfType<OSnapDialog>().Any(f => f.Visible)),
                    (Action)(() => { shown = true; Application.OpenForms.OfType<OSnapDialog>().First().Close(); }));
                s.Release(Keys.ControlKey);
                Assert.True(shown);
                Assert.Equal(0, s.Unanswered);
                // Afterwards the layout is back at its start-up action, so no command was left
                // waiting.
                Assert.True(s.Doc.ActiveLayOut.OverAllActiveAction.IsStartUpAction);
            }
        }

        [Fact]
        public void ARightClickAfterCtrlWasLetGoOverTheOsnapDialogDoesNotOpenItAgain()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                Func<bool> open = () => Application.OpenForms.OfType<OSnapDialog>().Any(f => f.Visible);
                Action close = () => Application.OpenForms.OfType<OSnapDialog>().First().Close();
                bool again = false;
                s.Press(Keys.ControlKey | Keys.Control, hold: true);
                // the press opens the dialog; its release and Ctrl's go to the dialog
                s.Run(() => { s.Click(new gPoint(0, 0), MouseButtons.Right, up: false); return true; }, open, (Action)(() => s.Release(Keys.ControlKey)), close);
                Assert.Equal(0, s.Unanswered);
                // the dialog, if it opens again, is closed so the click returns
                s.Run(() => { s.Click(new gPoint(0, 0), MouseButtons.Right); return true; }, (Func<bool>)(() => again = open()), close);
                Assert.False(again);
            }
        }
    }
}

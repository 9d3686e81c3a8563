/*
 * Drives the CAD programs the way their users do and checks what they leave behind. That covers a
 * printed page, property-grid editors and standard-value lists, a spline's tangents, a temporary
 * on-screen drawing, and erase and scroll events. Most tests run commands through a
 * SimpleCadSession. The rest open vdfCAD's main form, create a new drawing and reach its property
 * grid by reflection. Modal dialogs are answered from callbacks, either delegates handed to the
 * session or a UI-thread timer. Each callback first checks that its dialog is visible before it
 * fills the dialog in and confirms it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using Xunit;

namespace Tests.Programs
{
    /// <summary>The print styles, the property grid's editors and lists, the spline's tangents, the temporary drawing and the document's events, as the programs' users reach them (the thread jobs' reports: SimpleCadViewAndFigureTests).</summary>
    [Collection("GDI+ drawing")]
    public class PrintStylesThreadsAndEventsTests
    {
        [Fact]
        public void APenTableThatMapsColorOneToBlackPrintsARedLineBlack()
        {
            // A GUID in the name keeps parallel or repeated runs from sharing a file, and the
            // finally block deletes the file whether or not the asserts pass.
            string file = Path.Combine(Path.GetTempPath(), "pens_" + Guid.NewGuid().ToString("N") + ".png");
            try
            {
                using (SimpleCadSession s = new SimpleCadSession())
                {
                    s.Type("line", "0,0", "100,0", "");
                    // Colour index 0 is given to the line; the pen table entry at the same index
                    // is the one recoloured below.
                    vdColor red = new vdColor();
                    red.ColorIndex = 0;
                    s.Doc.Model.Entities.OfType<vdLine>().Single().PenColor = red;
                    // With useColor set and red, green and blue all 0, entry 0 prints its figures
                    // black instead of in their own colour.
                    vdPrintStyle pen = s.Doc.ActiveLayOut.Printer.PrintStyleTable[0];
                    pen.useColor = true;
                    pen.red = pen.green = pen.blue = 0;
                    // A low resolution keeps the saved page small, because every one of its pixels
                    // is read with GetPixel below.
                    s.Doc.ActiveLayOut.Printer.Resolution = 20;
                    // This callback returns false until the print manager is on screen. Once it
                    // is, it ticks save-to-file and queues a click on Print, then returns true.
                    s.Type("xprint", (Func<bool>)delegate
                    {
                        frmPrintManager dialog = Application.OpenForms.OfType<frmPrintManager>().FirstOrDefault();
                        if (dialog == null || !dialog.Visible) return false;
                        SimpleCadSession.Field<CheckBox>(dialog, "checkSaveToFile").Checked = true;
                        // BeginInvoke posts the click, so printing starts after the callback has
                        // returned and not inside it.
                        dialog.BeginInvoke(new Action(SimpleCadSession.Field<Button>(dialog, "butPrint").PerformClick));
                        return true;
                    }, SimpleCadFormCommandsTests2.SaveAs(file));
                    Assert.Equal(0, s.Unanswered);
                }
                using (Bitmap page = new Bitmap(file))
                {
                    // The query reads every pixel row by row and keeps only the pixels that are
                    // not pure white, i.e. what the printed line put on the page.
                    Color[] drawn = (from y in Enumerable.Range(0, page.Height) from x in Enumerable.Range(0, page.Width) select page.GetPixel(x, y)).Where(c => c.ToArgb() != Color.White.ToArgb()).ToArray();
                    // the red line is black (with grays at its edges), nowhere red
                    Assert.Contains(drawn, c => c.ToArgb() == Color.Black.ToArgb());
                    // A pixel with equal red, green and blue is a gray, so this shows no trace of
                    // red survived, even in the antialiased edges.
                    Assert.All(drawn, c => Assert.True(c.R == c.G && c.G == c.B, c.ToString()));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>The item of vdfCAD's property grid (showing the new drawing) whose property is named path's last name, found under path's other names.</summary>
        static GridItem GridItemOf(vdfCAD.MainForm main, params string[] path)
        {
            // Starting from whatever item is selected, the loop climbs to the root so the search
            // covers the whole grid.
            GridItem item = SimpleCadSession.Field<PropertyGrid>(main, "vdPropertyGrid1").SelectedGridItem;
            while (item.Parent != null) item = item.Parent;
            foreach (string name in path)
            {
                // The search is a depth-first walk below the previous match, so for
                // ("ActiveLayOut", "Printer", "Resolution") each name is looked for only under the
                // one before it. First throws if a name is not found.
                item = Descendants(item).First(i => i.PropertyDescriptor != null && i.PropertyDescriptor.Name == name);
                item.Expanded = true;
            }
            return item;
        }

        /// <summary>
        /// Yields items in preorder: each child comes before its own descendants, then the next
        /// sibling follows.
        /// </summary>
        static IEnumerable<GridItem> Descendants(GridItem item)
        {
            foreach (GridItem child in item.GridItems)
            {
                yield return child;
                foreach (GridItem d in Descendants(child)) yield return d;
            }
        }

        [Fact]
        public void TheHatchPropertiesOpenTheirEditorFromThePropertyGrid()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                SimpleCadSession.Field<ToolStripMenuItem>(main, "menuNew").PerformClick();
                Application.DoEvents();
                PropertyGrid grid = SimpleCadSession.Field<PropertyGrid>(main, "vdPropertyGrid1");
                vdDocument doc = (vdDocument)grid.SelectedObject;
                GridItem hatch = GridItemOf(main, "ActiveHatchProperties");
                // The descriptor's editor must be the hatch-properties editor itself, not a
                // generic one.
                Assert.IsType<vdHatchPropertiesEditor>(hatch.PropertyDescriptor.GetEditor(typeof(UITypeEditor)));
                // the grid's button of the selected item opens the editor's dialog; its OK gives the grid the edited copy
                hatch.Select();
                // The grid's internal view is reached by reflection. Its DialogButtonClicked
                // handler is what a click on the selected item's "..." button runs.
                object view = typeof(PropertyGrid).GetField("property_grid_view", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid);
                // This is a Windows Forms timer, so its ticks run on the UI thread inside the
                // modal dialog's message loop. That loop is the only place the dialog can be
                // answered while Invoke below is blocked.
                using (Timer timer = new Timer())
                {
                    timer.Interval = 50;
                    timer.Tick += delegate
                    {
                        frmGetHatchDialog dialog = Application.OpenForms.OfType<frmGetHatchDialog>().FirstOrDefault();
                        if (dialog == null || !dialog.Visible) return;
                        ((vdHatchProperties)SimpleCadSession.Field<PropertyGrid>(dialog, "gridHatch").SelectedObject).HatchAngle = 0.5;
                        SimpleCadSession.Field<Button>(dialog, "buttonOK").PerformClick();
                    };
                    timer.Start();
                    // The call does not return until the dialog closes, which happens when the
                    // timer clicks OK.
                    view.GetType().GetMethod("DialogButtonClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, new object[] { null, EventArgs.Empty });
                }
                // The document's own hatch properties now carry the angle set in the dialog, so
                // the edit reached the drawing.
                Assert.Equal(0.5, doc.ActiveHatchProperties.HatchAngle);
                VdfCadTests.Close(main);
            }
        }

        [Fact]
        public void ThePrintSettingsOfferTheirPrintersAndResolutionsInThePropertyGrid()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                SimpleCadSession.Field<ToolStripMenuItem>(main, "menuNew").PerformClick();
                Application.DoEvents();
                GridItem name = GridItemOf(main, "ActiveLayOut", "Printer", "PrinterName");
                GridItem resolution = GridItemOf(main, "ActiveLayOut", "Printer", "Resolution");
                // Each item's converter supplies the drop-down list shown for that property.
                TypeConverter names = name.PropertyDescriptor.Converter, resolutions = resolution.PropertyDescriptor.Converter;
                // The concrete grid item is passed as the type-descriptor context the converter is
                // given.
                Assert.True(names.GetStandardValuesSupported((ITypeDescriptorContext)name));
                Assert.Contains("MiviTro.PNG", names.GetStandardValues((ITypeDescriptorContext)name).Cast<string>());
                // Every listed resolution must appear, in this order, and nothing else.
                Assert.Equal(new[] { 72, 96, 150, 200, 300, 600, 1200 }, resolutions.GetStandardValues((ITypeDescriptorContext)resolution).Cast<int>());
                VdfCadTests.Close(main);
            }
        }

        [Fact]
        public void SplineAsksItsStartAndEndTangentsAndLeavesAndReachesItsEndsAlongThem()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The answers are three fit points, an empty answer ending the points, then the
                // start-tangent point and the end-tangent point.
                s.Type("spline", "0,0", "10,0", "20,0", "", "0,-10", "20,10");
                Assert.Equal(0, s.Unanswered);
                vdPolyline pl = (vdPolyline)s.Doc.Model.Entities[s.Doc.Model.Entities.Count - 1];
                // the start tangent runs from the point given to the first point, the end tangent from the last point to the point given
                Assert.True(pl.StartTangent.AreEqual(new gPoint(0, 1, 0), 1e-9), pl.StartTangent.ToString());
                Assert.True(pl.EndTangent.AreEqual(new gPoint(0, 1, 0), 1e-9), pl.EndTangent.ToString());
                gPoints pts = pl.GetSamplePoints(0, 0);
                // The second sample lies above the axis and more up than sideways from 0,0, so the
                // curve leaves its start heading upward.
                Assert.True(pts[1].y > 0 && Math.Abs(pts[1].x) < pts[1].y, pts[1].ToString());
                // The next-to-last sample lies below the axis and nearer 20 in x than in depth, so
                // the curve arrives at 20,0 from below.
                Assert.True(pts[pts.Count - 2].y < 0 && Math.Abs(pts[pts.Count - 2].x - 20) < -pts[pts.Count - 2].y, pts[pts.Count - 2].ToString());
            }
        }

        [Fact]
        public void DrawScreenTemporaryDrawsTheSelectionsFiguresOverTheViewUntilTheUserAnswers()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "100,100", "");
                // Zooming to the extents puts the line, and the circle at 50,50 inside it, on
                // screen.
                s.Run(() => { s.Doc.CommandAction.Zoom("e", null, null); return true; });
                // The circle is built against the document but never added to the model, so only
                // the temporary drawing can show it.
                vdCircle circle = new vdCircle(s.Doc, new gPoint(50, 50), 30);
                circle.PenColor = new vdColor(Color.FromArgb(0, 255, 0));
                vdSelection selection = new vdSelection();
                // The selection gets the document without being registered in it, and the circle
                // is added without checks.
                selection.SetUnRegisterDocument(s.Doc);
                selection.AddItem(circle, false, vdSelection.AddItemCheck.Nochecking);
                // This reads the action render's bitmap, which is where drawing done over the view
                // appears.
                Func<Bitmap> frame = () => s.Doc.ActiveLayOut.ActiveActionRender.GraphicsContext.ActionBitmap;
                // Only every second pixel in each direction is counted, a quarter of the frame.
                // The counter matches the circle's exact pure green only.
                Func<Bitmap, int> green = bmp => { int n = 0; for (int y = 0; y < bmp.Height; y += 2) for (int x = 0; x < bmp.Width; x += 2) if (bmp.GetPixel(x, y).ToArgb() == Color.FromArgb(0, 255, 0).ToArgb()) n++; return n; };
                int shown = 0;
                // The first step starts the temporary drawing. The callback runs while it waits
                // for the user, refreshing and counting green pixels. Escape then gives the answer
                // that ends it.
                s.Run(() => { s.Doc.DrawScreenTemporary(selection); return true; }, (Func<bool>)delegate
                {
                    s.Doc.ActiveLayOut.Refresh();
                    shown = green(frame());
                    return true;
                }, Keys.Escape);
                Assert.Equal(0, s.Unanswered);
                Assert.True(shown > 20, shown.ToString());
                // After the answer a refresh leaves no green, and the circle was never put into
                // the model.
                s.Doc.ActiveLayOut.Refresh();
                Assert.Equal(0, green(frame()));
                Assert.DoesNotContain(circle, s.Doc.Model.Entities.Cast<object>());
            }
        }

        [Fact]
        public void ErasingAFigureRaisesOnEraseObjectAndScrollingRaisesOnScroll()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", "0,0", "10,10", "");
                vdLine line = s.Doc.Model.Entities.OfType<vdLine>().Single();
                List<object> erased = new List<object>();
                // The handler leaves cancel untouched, so the erase goes ahead and the line is
                // marked Deleted.
                s.Doc.OnEraseObject += delegate (object obj, ref bool cancel) { erased.Add(obj); };
                s.Type("erase", new gPoint(5, 5), "");
                Assert.Equal(new object[] { line }, erased);
                Assert.True(line.Deleted);

                List<double> scrolled = new List<double>();
                s.Doc.OnScroll += delegate (object sender, ref double cx, ref double cy, ref bool cancel) { scrolled.Add(cx); };
                // The centre is copied before scrolling, so the later comparison uses the old
                // position and not the live one.
                gPoint center = new gPoint(s.Doc.ActiveLayOut.ViewCenter);
                ScrollBar bar = s.Framed.ScrollableControl.Controls.OfType<HScrollBar>().Single();
                // The scroll bar's protected OnScroll is invoked by reflection to raise its Scroll
                // event, as a click on its right arrow would.
                typeof(ScrollBar).GetMethod("OnScroll", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bar, new object[] { new ScrollEventArgs(ScrollEventType.SmallIncrement, 0, 1, ScrollOrientation.HorizontalScroll) });
                // One small step moves by a twentieth of the view size. For a view size of 100
                // that is cx = 5, and the centre's x grows by the same 5.
                Assert.Equal(new[] { s.Doc.ActiveLayOut.ViewSize / 20.0 }, scrolled);
                Assert.Equal(center.x + scrolled[0], s.Doc.ActiveLayOut.ViewCenter.x, 9);
            }
        }
    }
}

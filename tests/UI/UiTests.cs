/*
 * Exercises UI pieces of the library with xUnit. Value types and converters are checked by round
 * trips and copies. The control tests build real WinForms controls, call the layout's mouse
 * handlers directly with made-up MouseEventArgs, and then read back the view size, view centre,
 * active action or painted pixels. The dialog tests build forms by type, and the point style test
 * answers a modal dialog from a timer so that the call can return.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using MiviTro.Generics;
using MiviTro.Professional;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.PropertyList;
using Xunit;
using vdControls;

namespace Tests.UI
{
    public class UiTests
    {
        [Fact]
        public void MarginsReadBackWhatTheyWrite()
        {
            // MARGINS print as Left,Top,Right,Bottom joined by commas, and FromString parses the
            // same order, so the round trip must give each side back.
            MARGINS m = new MARGINS(10, 20, 30, 40);
            MARGINS back = new MARGINS();
            back.FromString(m.ToString());
            Assert.Equal("10,20,30,40", m.ToString());
            Assert.Equal(10, back.Left);
            Assert.Equal(20, back.Top);
            Assert.Equal(30, back.Right);
            Assert.Equal(40, back.Bottom);
        }

        [Fact]
        public void GridMeasuredCopiesItsSettings()
        {
            GridMeasured grid = new GridMeasured();
            grid.Visible = true;
            grid.TextSize = 14;
            grid.Placement = GridMeasured.GridMeasuredValuesPlacementFlag.Top;
            // The spaces array and the multiplier are set by one call; the copy must hand back the
            // same array contents and 4.0.
            grid.SetMeasuredSpaceParameters(new double[] { 1.0, 5.0 }, 4.0);
            GridMeasured copy = new GridMeasured();
            copy.CopyFrom(grid);
            Assert.True(copy.Visible);
            // TextSize is a ushort, so the expected value is cast so that Assert.Equal compares
            // equal types.
            Assert.Equal((ushort)14, copy.TextSize);
            Assert.Equal(GridMeasured.GridMeasuredValuesPlacementFlag.Top, copy.Placement);
            Assert.Equal(new double[] { 1.0, 5.0 }, copy.MinumLogicalSpaces);
            Assert.Equal(4.0, copy.SpaceMultiplier);
        }

        [Fact]
        public void CollectionConverterShowsOneEntryPerItem()
        {
            vdCollectionTypeConverter conv = new vdCollectionTypeConverter();
            // The context and attributes are null; a three-item list gives one descriptor per item
            // in list order, so index 1 reads the second item even with a null component.
            PropertyDescriptorCollection props = conv.GetProperties(null, new List<string> { "a", "b", "c" }, null);
            Assert.Equal(3, props.Count);
            Assert.Equal("b", props[1].GetValue(null));
        }

        [Fact]
        public void EditorsWithoutDocumentDoNotOpen()
        {
            // With a null context there is no document: the shortcut editor still reports a
            // drop-down style, the dialog editor reports None, and EditValue with no service
            // provider returns the value it was given, unchanged.
            Assert.Equal(UITypeEditorEditStyle.DropDown, new vdShortcutKeysEditor().GetEditStyle(null));
            Assert.Equal(UITypeEditorEditStyle.None, new vdDialogEditor().GetEditStyle(null));
            object value = 2.5;
            Assert.Equal(value, new vdShortcutKeysEditor().EditValue(null, null, value));
        }
    
        [Fact]
        public void FramedControlShowsANewDrawing()
        {
            // Building the framed control alone, without CreateControl, must already give a base
            // control with an active document and a model; the using block disposes it.
            using (vdFramedControl framed = new vdFramedControl())
            {
                // PropertyGridWidth is unsigned, hence the 0u below.
                framed.PropertyGridWidth = 0;
                framed.ScrollableControl.RulerObject.Visible = true;
                Assert.NotNull(framed.BaseControl.ActiveDocument);
                Assert.NotNull(framed.BaseControl.ActiveDocument.Model);
                Assert.Equal(0u, framed.PropertyGridWidth);
                Assert.True(framed.ScrollableControl.RulerObject.Visible);
                // The scrollable control and the framed control share one base control instance.
                Assert.Same(framed.BaseControl, framed.ScrollableControl.BaseControl);
            }
        }

        [Fact]
        public void WheelZoomsByTheDocumentScaleAroundTheMouse()
        {
            using (MiviTro.Professional.Control.vdBaseControl control = new MiviTro.Professional.Control.vdBaseControl())
            {
                control.Size = new System.Drawing.Size(200, 100);
                control.CreateControl();
                MiviTro.Professional.vdPrimaries.vdLayout layout = control.ActiveDocument.ActiveLayOut;
                // One wheel notch (delta 120) at pixel (30, 20) with no button; the same args
                // serve as both wheel and move events.
                System.Windows.Forms.MouseEventArgs up = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 30, 20, 120);
                control.ActiveDocument.MouseWheelZoomScale = 2.0;
                // The first wheel step and move happen before the reference size and world point
                // are read, so only the second step is measured.
                layout.MouseWheel(control, up);
                layout.MouseMove(control, up);
                MiviTro.Geometry.gPoint under = layout.OverAllActiveAction.PixelToWorld(new System.Drawing.Point(30, 20));
                double size = layout.ViewSize;
                layout.MouseWheel(control, up);
                // With scale 2.0 one notch halves the view size, e.g. size 10 becomes 5, checked
                // to six decimals.
                Assert.Equal(size / 2.0, layout.ViewSize, 6);
                layout.MouseMove(control, up);
                MiviTro.Geometry.gPoint after = layout.OverAllActiveAction.PixelToWorld(new System.Drawing.Point(30, 20));
                // The world point under (30, 20) is the same before and after, so the zoom is
                // centred on the mouse rather than on the view centre.
                Assert.Equal(under.x, after.x, 6);
                Assert.Equal(under.y, after.y, 6);
                // A scale of 1.0 makes the wheel leave the view size as it is.
                control.ActiveDocument.MouseWheelZoomScale = 1.0;
                layout.MouseWheel(control, up);
                Assert.Equal(size / 2.0, layout.ViewSize, 6);
            }
        }

        [Fact]
        public void ThePanButtonDragsTheViewUntilItIsReleased()
        {
            using (MiviTro.Professional.Control.vdBaseControl control = new MiviTro.Professional.Control.vdBaseControl())
            {
                control.Size = new System.Drawing.Size(200, 100);
                control.CreateControl();
                MiviTro.Professional.vdPrimaries.vdLayout layout = control.ActiveDocument.ActiveLayOut;
                // ViewSize 100 on a 100-pixel-high control makes one pixel one drawing unit, which
                // the asserts below rely on.
                layout.ViewSize = 100;
                layout.ViewCenter = new MiviTro.Geometry.gPoint(0, 0, 0);
                layout.Redraw(true);
                // The action active before panning; the pan must hand control back to this same
                // instance.
                MiviTro.Actions.BaseAction idle = layout.OverAllActiveAction;
                System.Windows.Forms.MouseButtons middle = System.Windows.Forms.MouseButtons.Middle;
                // A middle-button press at (100, 50), the control centre, starts an ActionPan.
                layout.MouseDown(control, new System.Windows.Forms.MouseEventArgs(middle, 1, 100, 50, 0));
                Assert.IsType<MiviTro.Professional.ActionUtility.ActionPan>(layout.OverAllActiveAction);
                // The drag goes from (100, 50) to (120, 60). Moving 20 pixels right shifts the
                // centre 20 units left, and moving 10 pixels down shifts it 10 units up because
                // pixel y grows downward, giving (-20, 10).
                layout.MouseMove(control, new System.Windows.Forms.MouseEventArgs(middle, 0, 100, 50, 0));
                layout.MouseMove(control, new System.Windows.Forms.MouseEventArgs(middle, 0, 120, 60, 0));
                Assert.Equal(-20.0, layout.ViewCenter.x, 6);
                Assert.Equal(10.0, layout.ViewCenter.y, 6);
                // Releasing the middle button ends the pan and restores the idle action.
                layout.MouseUp(control, new System.Windows.Forms.MouseEventArgs(middle, 1, 120, 60, 0));
                Assert.Same(idle, layout.OverAllActiveAction);
            }
        }

        [Fact]
        public void TheLeftRulerMarksTheViewHeightItStandsBeside()
        {
            using (vdScrollableControl.vdScrollableControl scrollable = new vdScrollableControl.vdScrollableControl())
            {
                scrollable.Size = new System.Drawing.Size(240, 160);
                // The ruler is made visible before the control is created and laid out, and the
                // base control's client height h is read only after that.
                scrollable.RulerObject.Visible = true;
                scrollable.CreateControl();
                scrollable.PerformLayout();
                int h = scrollable.BaseControl.ClientSize.Height;
                MiviTro.Professional.vdPrimaries.vdLayout layout = scrollable.BaseControl.ActiveDocument.ActiveLayOut;
                layout.ViewCenter = new MiviTro.Geometry.gPoint(0, 0, 0);
                // ViewSize equal to h with centre (0, 0) puts world 0 at the vertical middle of
                // the base control, one unit per pixel.
                layout.ViewSize = h;
                System.Windows.Forms.Control ruler = null;
                // The left ruler is the child docked Left; if there is none, ruler stays null and
                // building the Bitmap throws.
                foreach (System.Windows.Forms.Control c in scrollable.Controls)
                    if (c.Dock == System.Windows.Forms.DockStyle.Left) ruler = c;
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ruler.Width, ruler.Height))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                {
                    // ruler_Paint is non-public, so it is called through reflection with the ruler
                    // as sender and a PaintEventArgs drawing into a bitmap the size of the ruler.
                    typeof(vdScrollableControl.vdScrollableControl).GetMethod("ruler_Paint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(scrollable, new object[] { ruler, new System.Windows.Forms.PaintEventArgs(g, new System.Drawing.Rectangle(0, 0, ruler.Width, ruler.Height)) });
                    // the tick of 0 stands at the middle of the drawing height, beside the view centre
                    int y = h - (int)System.Math.Round(h / 2.0);
                    // A brightness below 0.3 counts as a drawn dark pixel rather than background.
                    Assert.True(bmp.GetPixel(19, y).GetBrightness() < 0.3f);
                }
            }
        }

        [Fact]
        public void DialogsAreMadeByType()
        {
            // getDialogRes builds a dialog from the type given, with a null second argument; the
            // result is cast and disposed by the using block.
            using (System.Windows.Forms.Form dlg = FenberelDialogs.getDialogRes(typeof(frmInputText), null) as System.Windows.Forms.Form)
                Assert.IsAssignableFrom<frmInputText>(dlg);
            // made without the designer images of the first commit: placeholders stand in for them
            using (LayersDialog dlg = FenberelDialogs.getDialogRes(typeof(LayersDialog), null) as LayersDialog)
                Assert.NotNull(dlg);
        }

        [Fact]
        public void PointStyleDialogAppliesModeAndSizeOnOK()
        {
            // A fresh document with PointStyleMode 0, so the mode asserted at the end comes only
            // from the dialog.
            MiviTro.Professional.vdObjects.vdDocument doc = new MiviTro.Professional.vdObjects.vdDocument();
            doc.New();
            doc.PointStyleMode = 0;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                // The timer ticks on the UI thread while PointStyleDlg runs the modal dialog's
                // message loop, which lets the handler reach the open dialog.
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
                    {
                        frmPointStyle dlg = f as frmPointStyle;
                        if (dlg == null) continue;
                        // The timer is stopped first, so later ticks do nothing once the dialog
                        // has been found.
                        timer.Stop();
                        ((System.Windows.Forms.ComboBox)dlg.Controls["comboShape"]).SelectedIndex = 3;
                        ((System.Windows.Forms.CheckBox)dlg.Controls["checkCircle"]).Checked = true;
                        dlg.Controls["textSize"].Text = "2.5";
                        // Setting DialogResult on a modal form closes it, so PointStyleDlg returns
                        // and reports OK as true.
                        dlg.DialogResult = System.Windows.Forms.DialogResult.OK;
                        return;
                    }
                };
                timer.Start();
                Assert.True(new FenberelDialogs(doc, null).PointStyleDlg());
            }
            // The test expects shape index 3 with 32 added for the checked circle box, and the
            // size typed into the text box.
            Assert.Equal(3 + 32, doc.PointStyleMode);
            Assert.Equal(2.5, doc.PointStyleSize);
        }
    }
}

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
            grid.SetMeasuredSpaceParameters(new double[] { 1.0, 5.0 }, 4.0);
            GridMeasured copy = new GridMeasured();
            copy.CopyFrom(grid);
            Assert.True(copy.Visible);
            Assert.Equal((ushort)14, copy.TextSize);
            Assert.Equal(GridMeasured.GridMeasuredValuesPlacementFlag.Top, copy.Placement);
            Assert.Equal(new double[] { 1.0, 5.0 }, copy.MinumLogicalSpaces);
            Assert.Equal(4.0, copy.SpaceMultiplier);
        }

        [Fact]
        public void CollectionConverterShowsOneEntryPerItem()
        {
            vdCollectionTypeConverter conv = new vdCollectionTypeConverter();
            PropertyDescriptorCollection props = conv.GetProperties(null, new List<string> { "a", "b", "c" }, null);
            Assert.Equal(3, props.Count);
            Assert.Equal("b", props[1].GetValue(null));
        }

        [Fact]
        public void EditorsWithoutDocumentDoNotOpen()
        {
            Assert.Equal(UITypeEditorEditStyle.DropDown, new vdShortcutKeysEditor().GetEditStyle(null));
            Assert.Equal(UITypeEditorEditStyle.None, new vdDialogEditor().GetEditStyle(null));
            object value = 2.5;
            Assert.Equal(value, new vdShortcutKeysEditor().EditValue(null, null, value));
        }
    
        [Fact]
        public void FramedControlShowsANewDrawing()
        {
            using (vdFramedControl framed = new vdFramedControl())
            {
                framed.PropertyGridWidth = 0;
                framed.ScrollableControl.RulerObject.Visible = true;
                Assert.NotNull(framed.BaseControl.ActiveDocument);
                Assert.NotNull(framed.BaseControl.ActiveDocument.Model);
                Assert.Equal(0u, framed.PropertyGridWidth);
                Assert.True(framed.ScrollableControl.RulerObject.Visible);
                Assert.Same(framed.BaseControl, framed.ScrollableControl.BaseControl);
            }
        }

        [Fact]
        public void DialogsAreMadeByType()
        {
            using (System.Windows.Forms.Form dlg = FenberelDialogs.getDialogRes(typeof(frmInputText), null) as System.Windows.Forms.Form)
                Assert.IsAssignableFrom<frmInputText>(dlg);
            // made without the designer images of the first commit: placeholders stand in for them
            using (LayersDialog dlg = FenberelDialogs.getDialogRes(typeof(LayersDialog), null) as LayersDialog)
                Assert.NotNull(dlg);
        }

        [Fact]
        public void PointStyleDialogAppliesModeAndSizeOnOK()
        {
            MiviTro.Professional.vdObjects.vdDocument doc = new MiviTro.Professional.vdObjects.vdDocument();
            doc.New();
            doc.PointStyleMode = 0;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    foreach (System.Windows.Forms.Form f in System.Windows.Forms.Application.OpenForms)
                    {
                        frmPointStyle dlg = f as frmPointStyle;
                        if (dlg == null) continue;
                        timer.Stop();
                        ((System.Windows.Forms.ComboBox)dlg.Controls["comboShape"]).SelectedIndex = 3;
                        ((System.Windows.Forms.CheckBox)dlg.Controls["checkCircle"]).Checked = true;
                        dlg.Controls["textSize"].Text = "2.5";
                        dlg.DialogResult = System.Windows.Forms.DialogResult.OK;
                        return;
                    }
                };
                timer.Start();
                Assert.True(new FenberelDialogs(doc, null).PointStyleDlg());
            }
            Assert.Equal(3 + 32, doc.PointStyleMode);
            Assert.Equal(2.5, doc.PointStyleSize);
        }
    }
}

/*
 * Works the dialogs of a SimpleCAD session the way a user does. Most tests either click a property
 * grid row's "..." button or type a command, passing answers built by OnDialog; each answer finds
 * the open form of its type and works its controls. Private controls are reached through
 * SimpleCadSession.Field, protected Control methods through reflection, and the grid's inner text
 * box through mono's private field names. After the run, each test asserts that s.Unanswered is
 * zero and then checks the document's new state. Being in the "GDI+ drawing" collection, the class
 * runs one test at a time with the other classes of that collection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.Constants;
using Tests.Programs;
using Xunit;

namespace Tests.UI
{
    /// <summary>The dialogs, the property grid and the framed control's switches, worked in SimpleCAD as a user does.</summary>
    [Collection("GDI+ drawing")]
    public class DialogsTests
    {
        /// <summary>An answer that works the dialog of type T once the program has opened it.</summary>
        static Func<bool> OnDialog<T>(Action<T> work) where T : Form
        {
            // The answer reports whether it found the form: false means no dialog of type T was
            // open yet, and work was not run.
            return delegate
            {
                T dlg = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dlg != null) work(dlg);
                return dlg != null;
            };
        }

        /// <summary>The row of the property grid with that label (a property of the object shown, not of a value expanded in it).</summary>
        internal static GridItem Row(PropertyGrid grid, string label)
        {
            // The grid must already have a selected item. The search climbs from it to the root so
            // every category is searched, not just the selected row's.
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null) root = root.Parent;
            return Find(root, label);
        }

        static GridItem Find(GridItem item, string label)
        {
            // A property row is a leaf for this search: it matches or not and is never descended
            // into, so values expanded under a property are skipped. Other items are searched
            // depth first, and the first match wins.
            if (item.GridItemType == GridItemType.Property) return item.Label == label ? item : null;
            foreach (GridItem child in item.GridItems)
            {
                GridItem found = Find(child, label);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Selects the row of the grid and clicks its "..." button (mono's grid: the button of its text box), answering what it opens.</summary>
        static void ClickDots(SimpleCadSession s, GridItem row, params object[] answers)
        {
            Assert.True(row.Select());
            // Mono's PropertyGrid keeps its view in the private field property_grid_view. The
            // "..." button is the dialog_button of that view's grid_textbox.
            object view = typeof(PropertyGrid).GetField("property_grid_view", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(s.Framed.vdGrid);
            Control box = SimpleCadSession.Field<Control>(view, "grid_textbox");
            Button dots = SimpleCadSession.Field<Button>(box, "dialog_button");
            // The assert makes sure the selected row offers the button before it is clicked.
            Assert.True(dots.Visible);
            // The click runs inside s.Run with the answers, so the modal dialog it opens is worked
            // by them.
            s.Run(() => { dots.PerformClick(); return true; }, answers);
        }

        /// <summary>Selects the row of the grid, types text in its value box and presses Enter (mono's grid: the text box of its view).</summary>
        internal static void TypeIn(PropertyGrid grid, GridItem row, string text)
        {
            Assert.True(row.Select());
            object view = typeof(PropertyGrid).GetField("property_grid_view", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid);
            TextBox box = SimpleCadSession.Field<TextBox>(SimpleCadSession.Field<Control>(view, "grid_textbox"), "textbox");
            box.Text = text;
            // Enter goes through the protected ProcessDialogKey, called by reflection. The assert
            // requires it to report the key as handled, which commits the typed value.
            Assert.True((bool)typeof(Control).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { Keys.Enter }));
        }

        [Fact]
        public void LayersDialogOpensFromTheDocumentsGridAndAddsALayer()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // One more layer is expected after OK, and the dialog's NewLayer button names it
                // "Layer1".
                int layers = s.Doc.Layers.Count;
                ClickDots(s, Row(s.Framed.vdGrid, "Layers"), OnDialog<LayersDialog>(dlg =>
                {
                    SimpleCadSession.Field<Button>(dlg, "NewLayer").PerformClick();
                    SimpleCadSession.Field<Button>(dlg, "Ok").PerformClick();
                }));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(layers + 1, s.Doc.Layers.Count);
                Assert.NotNull(s.Doc.Layers.FindName("Layer1"));
            }
        }

        [Fact]
        public void DimStylesOpensTheDimensionStylesDialog()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // Only checks that the dimension styles dialog opens from its row and closes with
                // no answer left.
                ClickDots(s, Row(s.Framed.vdGrid, "DimStyles"), OnDialog<frmDimStyles>(dlg => dlg.Close()));
                Assert.Equal(0, s.Unanswered);
            }
        }

        [Fact]
        public void EditAttribChangesTheAttributeThroughItsDialog()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdBlock block = s.Doc.Blocks.Add("Door");
                block.Entities.AddItem(new vdLine(s.Doc, new gPoint(0, 0, 0), new gPoint(10, 0, 0)));
                vdAttribDef def = new vdAttribDef(s.Doc);
                def.TagString = "NUMBER";
                def.ValueString = "1";
                block.Entities.AddItem(def);
                vdInsert ins = new vdInsert(s.Doc, block, new gPoint(0, 0, 0), 0.0, 1.0, 1.0, 1.0);
                s.Doc.Model.Entities.AddItem(ins);
                ins.CreateDefaultAttributes();
                // The view is zoomed before the pick so that (5, 0), on the insert's line, can be
                // picked.
                s.Doc.CommandAction.Zoom("E", 0, 0);
                s.Type("editattrib", new gPoint(5, 0), OnDialog<EditAttribDialog>(dlg =>
                {
                    DataGridView tags = SimpleCadSession.Field<DataGridView>(dlg, "dataGVTags");
                    // the grid paints (with disposed fonts it is a red cross)
                    using (Bitmap bmp = new Bitmap(tags.Width, tags.Height)) tags.DrawToBitmap(bmp, new Rectangle(0, 0, tags.Width, tags.Height));
                    // Column 1 of row 0 holds the first attribute's value; 42 is set there before
                    // OK.
                    tags[1, 0].Value = "42";
                    SimpleCadSession.Field<Button>(dlg, "bOK").PerformClick();
                }));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal("42", ins.Attributes[0].ValueString);
            }
        }

        [Fact]
        public void PolylineVertexIsEditedThroughVertexList()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The empty string ends the polyline after its three points (0,0), (10,0) and
                // (10,10).
                s.Type("polyline", new gPoint(0, 0), new gPoint(10, 0), new gPoint(10, 10), "");
                vdPolyline pline = (vdPolyline)s.Doc.Model.Entities[0];
                // The pick at (10, 5) lies on the second segment, so the grid shows this polyline.
                s.Type("props", new gPoint(10, 5), "");
                ClickDots(s, Row(s.Framed.vdGrid, "VertexList"), OnDialog<frmEditPointsDialog>(dlg =>
                {
                    // Row 2, column 1 is the third vertex's y, changed from 10 to 20, as the
                    // assert on VertexList[2].y confirms.
                    SimpleCadSession.Field<DataGridView>(dlg, "gridPoints")[1, 2].Value = "20";
                    SimpleCadSession.Field<Button>(dlg, "buttonOK").PerformClick();
                }));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal(20.0, pline.VertexList[2].y, 6);
            }
        }

        [Fact]
        public void PropsShowsThePickedLineAndItsLayerMovesIt()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Doc.Layers.Add("Walls");
                s.Type("line", new gPoint(0, 0), new gPoint(10, 0), "");
                vdFigure line = (vdFigure)s.Doc.Model.Entities[0];
                // Picking (5, 0) on the line shows it in the grid, where its layer reads "0".
                s.Type("props", new gPoint(5, 0), "");
                Assert.Equal(0, s.Unanswered);
                GridItem layer = Row(s.Framed.vdGrid, "Layer");
                Assert.Equal("0", layer.Value.ToString());
                // Typing the name of the layer added earlier moves the line onto it.
                TypeIn(s.Framed.vdGrid, layer, "Walls");
                Assert.Equal("Walls", line.Layer.Name);
            }
        }

        [Fact]
        public void XPropertiesDialogListsAFloatDistance()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                s.Type("line", new gPoint(0, 0), new gPoint(10, 0), "");
                vdFigure line = (vdFigure)s.Doc.Model.Entities[0];
                line.XProperties.Add("gap", 2.5f);
                // A float with the WorldSpaceDist transform is expected to show as a row
                // containing "DIST".
                line.XProperties.FindName("gap").TransformID = MiviTro.Professional.vdObjects.vdXProperty.TransformationType.WorldSpaceDist;
                s.Type("props", new gPoint(5, 0), "");
                string[] row = null;
                ClickDots(s, Row(s.Framed.vdGrid, "XProperties"), OnDialog<frmShowXProperties>(dlg =>
                {
                    // The sub-item texts of the first row are copied out so they can be checked
                    // after the dialog closes.
                    row = SimpleCadSession.Field<ListView>(dlg, "listXprops").Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray();
                    SimpleCadSession.Field<Button>(dlg, "butOK").PerformClick();
                }));
                Assert.Equal(0, s.Unanswered);
                Assert.Contains("DIST", row);
            }
        }

        [Fact]
        public void OrthoButtonFollowsTheGrid()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // The toolbar button starts unchecked; setting OrthoMode in the grid must update
                // both the document and the button.
                ToolStripButton ortho = SimpleCadSession.Field<ToolStripButton>(s.Framed, "mOrtho");
                Assert.False(ortho.Checked);
                TypeIn(s.Framed.vdGrid, Row(s.Framed.vdGrid, "OrthoMode"), "True");
                Assert.True(s.Doc.OrthoMode);
                Assert.True(ortho.Checked);
            }
        }

        static void Mouse(Control control, string method, int x, int y)
        {
            // Builds a single left-button event at (x, y) and calls the protected handler named by
            // method, such as OnMouseUp or OnMouseClick, by reflection.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(MouseEventArgs) }, null).Invoke(control, new object[] { e });
        }

        [Fact]
        public void ColorDialogOkGivesThePickedColourToTheLayer()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdLayer layer = s.Doc.Layers.FindName("0");
                bool okShows = false;
                ClickDots(s, Row(s.Framed.vdGrid, "Layers"),
                    OnDialog<LayersDialog>(dlg =>
                    {
                        ListView list = SimpleCadSession.Field<ListView>(dlg, "lstLayers");
                        // Single finds the one list item whose Tag is layer 0; sub-item 6 is its
                        // colour cell.
                        Rectangle cell = list.Items.Cast<ListViewItem>().Single(item => item.Tag == layer).SubItems[6].Bounds;
                        // the click on the colour cell opens the colour dialog, which the next answer works
                        dlg.BeginInvoke((Action)(() => Mouse(list, "OnMouseUp", cell.X + cell.Width / 2, cell.Y + cell.Height / 2)));
                    }),
                    OnDialog<frmColor>(dlg =>
                    {
                        Control selection = SimpleCadSession.Field<Control>(dlg, "mSelection");
                        Button ok = SimpleCadSession.Field<Button>(selection, "buttonOKPalette");
                        Control strip = SimpleCadSession.Field<Control>(selection, "SPallete");
                        // OK shows in the dialog, below the colour strips
                        okShows = ok.Parent.ClientRectangle.Contains(ok.Bounds) && !ok.Bounds.IntersectsWith(strip.Bounds)
                            && !ok.Bounds.IntersectsWith(SimpleCadSession.Field<Control>(selection, "GPallete").Bounds);
                        strip.Refresh();
                        // strip.Width / 9 + 5 lands 5 pixels into the second ninth of the strip,
                        // and the final assert expects colour index 1.
                        Mouse(strip, "OnMouseClick", strip.Width / 9 + 5, 5);   // the second standard colour, red
                        ok.PerformClick();
                    }),
                    OnDialog<LayersDialog>(dlg => SimpleCadSession.Field<Button>(dlg, "Ok").PerformClick()));
                Assert.Equal(0, s.Unanswered);
                Assert.True(okShows);
                Assert.Equal(1, layer.PenColor.ColorIndex);
            }
        }

        [Fact]
        public void ColorDialogCancelledLeavesTheMarkedLayersColours()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdLayer layer = s.Doc.Layers.FindName("0");
                vdLayer walls = s.Doc.Layers.Add("Walls");
                // Walls is given colour index 3, so any change to it would show after the cancel.
                MiviTro.Professional.vdObjects.vdColor green = new MiviTro.Professional.vdObjects.vdColor();
                green.ColorIndex = 3;
                walls.PenColor = green;
                // Layer 0's colour is kept as text so it can be compared after the cancel.
                string before = layer.PenColor.ToString();
                s.Type("layercontrol", OnDialog<LayersDialog>(dlg =>
                {
                    // Ctrl+A marks every layer, then the colour cell of layer 0 opens the colour dialog
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dlg, new object[] { new KeyEventArgs(Keys.Control | Keys.A) });
                    ClickLayerCell(dlg, layer, 6);
                }),
                    OnDialog<frmColor>(dlg => SimpleCadSession.Field<Button>(SimpleCadSession.Field<Control>(dlg, "mSelection"), "buttonCancelPalette").PerformClick()),
                    OnDialog<LayersDialog>(dlg => SimpleCadSession.Field<Button>(dlg, "Ok").PerformClick()));
                Assert.Equal(0, s.Unanswered);
                // Cancelling the colour dialog leaves every marked layer as it was: Walls still 3,
                // layer 0 unchanged.
                Assert.Equal(3, walls.PenColor.ColorIndex);
                Assert.Equal(before, layer.PenColor.ToString());
            }
        }

        /// <summary>A click of the layers dialog's cell (MouseUp on the list), run after the answer so the dialog it opens is answered next.</summary>
        static void ClickLayerCell(LayersDialog dlg, vdLayer layer, int column)
        {
            ListView list = SimpleCadSession.Field<ListView>(dlg, "lstLayers");
            // The click is posted with BeginInvoke for the same reason as in the colour test: the
            // dialog it opens must come after this answer returns.
            Rectangle cell = list.Items.Cast<ListViewItem>().Single(item => item.Tag == layer).SubItems[column].Bounds;
            dlg.BeginInvoke((Action)(() => Mouse(list, "OnMouseUp", cell.X + cell.Width / 2, cell.Y + cell.Height / 2)));
        }

        [Fact]
        public void LayerControlsLineWeightDialogShowsTheOriginalInMillimetresAndSetsTheNew()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                vdLayer layer = s.Doc.Layers.FindName("0");
                // The test expects LW_50 to be shown in the line weight dialog as "Original: 0.50
                // mm".
                layer.LineWeight = VdConstLineWeight.LW_50;
                string original = null;
                // Cell 8 of layer 0's row opens the line weight dialog.
                s.Type("layercontrol", OnDialog<LayersDialog>(dlg => ClickLayerCell(dlg, layer, 8)),
                    OnDialog<GetLineWeightDialog>(dlg =>
                    {
                        original = SimpleCadSession.Field<Label>(dlg, "label1").Text;
                        // The new weight is chosen by its item text; Single requires exactly one
                        // item named LW_100.
                        SimpleCadSession.Field<ListView>(dlg, "lvLineWeights").Items.Cast<ListViewItem>().Single(item => item.Text == "LW_100").Selected = true;
                        SimpleCadSession.Field<Button>(dlg, "bOK").PerformClick();
                    }),
                    OnDialog<LayersDialog>(dlg => SimpleCadSession.Field<Button>(dlg, "Ok").PerformClick()));
                Assert.Equal(0, s.Unanswered);
                Assert.Equal("Original: 0.50 mm", original);
                Assert.Equal(VdConstLineWeight.LW_100, layer.LineWeight);
            }
        }

        [Fact]
        public void LayersFilterWithItsLineWeightClearedListsEveryLayer()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                // Walls gets LW_50 while Doors keeps its default, so a line weight criterion would
                // tell them apart.
                s.Doc.Layers.Add("Walls").LineWeight = VdConstLineWeight.LW_50;
                s.Doc.Layers.Add("Doors");
                s.Type("layercontrol", OnDialog<LayersDialog>(dlg =>
                {
                    // a right click on the tree's "All" node, then its menu's Create Filter
                    TreeView tree = SimpleCadSession.Field<TreeView>(dlg, "treeFilters");
                    // Nodes.Find with false searches only the top-level nodes, by key.
                    Rectangle all = tree.Nodes.Find("All", false)[0].Bounds;
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(MouseEventArgs) }, null)
                        .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, all.X + 3, all.Y + all.Height / 2, 0) });
                    ContextMenuStrip menu = SimpleCadSession.Field<ContextMenuStrip>(dlg, "contextMenuStrip1");
                    menu.Close();
                    // Create Filter is clicked through BeginInvoke so its dialog opens after this
                    // answer returns.
                    dlg.BeginInvoke((Action)(() => menu.Items["createFilterToolStripMenuItem"].PerformClick()));
                }),
                    OnDialog<frmCreateLayersFilter>(dlg =>
                    {
                        // Sub-item 7 of the first criteria row is the line weight cell; a click 5
                        // pixels inside its left edge opens the line weight dialog, the next
                        // answer.
                        Rectangle cell = SimpleCadSession.Field<ListView>(dlg, "listFilters").Items[0].SubItems[7].Bounds;
                        dlg.BeginInvoke((Action)(() => Mouse(SimpleCadSession.Field<ListView>(dlg, "listFilters"), "OnMouseUp", cell.X + 5, cell.Y + cell.Height / 2)));
                    }),
                    OnDialog<GetLineWeightDialog>(dlg =>
                    {
                        // LW_50 is chosen here and then cleared in the next answer, so the final
                        // assert shows the cleared criterion filters nothing.
                        SimpleCadSession.Field<ListView>(dlg, "lvLineWeights").Items.Cast<ListViewItem>().Single(item => item.Text == "LW_50").Selected = true;
                        SimpleCadSession.Field<Button>(dlg, "bOK").PerformClick();
                    }),
                    OnDialog<frmCreateLayersFilter>(dlg =>
                    {
                        // the button at the right of the line weight cell clears it
                        ListView criteria = SimpleCadSession.Field<ListView>(dlg, "listFilters");
                        Rectangle cell = criteria.Items[0].SubItems[7].Bounds;
                        // This click opens no dialog, so it runs directly before OK.
                        Mouse(criteria, "OnMouseUp", cell.Right - 5, cell.Y + cell.Height / 2);
                        SimpleCadSession.Field<Button>(dlg, "Ok").PerformClick();
                    }),
                    OnDialog<LayersDialog>(dlg => SimpleCadSession.Field<Button>(dlg, "Ok").PerformClick()));
                Assert.Equal(0, s.Unanswered);
                vdLayersFilter filter = s.Doc.Layers.LayersFilters.FindName("Properties Filter 1");
                // With its line weight cleared, the new filter must list as many layers as the
                // document holds.
                Assert.Equal(s.Doc.Layers.Count, filter.GetFilteredLayers().Count);
            }
        }

        [Fact]
        public void NewDrawingsHatchDialogListsTheStandardPatterns()
        {
            using (SimpleCadSession s = new SimpleCadSession())
            {
                string[] listed = null;
                // The command opens the hatch dialog with no further input.
                s.Type("bhatch", OnDialog<frmGetHatchDialog>(dlg =>
                {
                    PropertyGrid grid = SimpleCadSession.Field<PropertyGrid>(dlg, "gridHatch");
                    GridItem pattern = Row(grid, "HatchPattern");
                    // The row is cast to ITypeDescriptorContext to ask its converter for the
                    // listed patterns, which are read before a value is typed.
                    listed = pattern.PropertyDescriptor.Converter.GetStandardValues((ITypeDescriptorContext)pattern).Cast<object>().Select(p => p.ToString()).ToArray();
                    // Typing ANSI31 and pressing OK makes it the document's active hatch pattern.
                    TypeIn(grid, pattern, "ANSI31");
                    SimpleCadSession.Field<Button>(dlg, "buttonOK").PerformClick();
                }));
                Assert.Equal(0, s.Unanswered);
                Assert.Contains("ANSI31", listed);
                Assert.Contains("BRICK", listed);
                Assert.Equal("ANSI31", s.Doc.ActiveHatchProperties.HatchPattern.Name);
            }
        }
    }
}

/*
 * Runs vdfCAD's MainForm as a user would, with no command-line session in between. Private menu
 * items, buttons and controls are reached by reflection through SimpleCadSession.Field, and keys
 * and mouse clicks are sent by invoking the controls' protected On* methods. Some calls open modal
 * dialogs or leave an action waiting for input, and block inside a message loop while they do. For
 * those, a WinForms Timer started beforehand ticks inside that loop and answers the dialog or
 * cancels the action. Each test ends with Close, which answers No to every save question so the
 * form can close without a prompt.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using Xunit;

namespace Tests.Programs
{
    /// <summary>vdfCAD's MainForm as Program.Main makes it, with a drawing opened by File, New.</summary>
    [Collection("GDI+ drawing")]
    public class VdfCadTests
    {
        static T Field<T>(object owner, string name)
        {
            return SimpleCadSession.Field<T>(owner, name);
        }

        static vdfCAD.Childform NewDrawing(vdfCAD.MainForm main)
        {
            // Clicks File, New, then pumps messages so the new MDI child exists and is active
            // before it is returned.
            Field<ToolStripMenuItem>(main, "menuNew").PerformClick();
            Application.DoEvents();
            return (vdfCAD.Childform)main.ActiveMdiChild;
        }

        static MiviTro.Professional.Control.vdBaseControl Drawing(vdfCAD.Childform child)
        {
            return Field<vdScrollableControl.vdScrollableControl>(child, "vdScrollableControl1").BaseControl;
        }

        /// <summary>Calls the protected event method of control (OnKeyDown, OnMouseUp, ...) as a user's key or mouse does.</summary>
        static void Raise(Control control, string method, EventArgs e)
        {
            // The method is looked up by its exact parameter type, e.GetType(), so e must be of
            // the type the On* method declares. If no method matches, GetMethod returns null and
            // the call throws a NullReferenceException.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        static void Press(Control control, Keys keyData)
        {
            // Key down is followed by key up, as a real key press would send them.
            Raise(control, "OnKeyDown", new KeyEventArgs(keyData));
            Raise(control, "OnKeyUp", new KeyEventArgs(keyData));
        }

        /// <summary>Runs call; an action still waiting for the user after 1.5 s is cancelled, so a test fails instead of hanging.</summary>
        static void CancelWaiting(vdDocument doc, Action call)
        {
            // The WinForms timer only ticks while messages are pumped, so it acts while call is
            // blocked waiting for input. It keeps firing every 1.5 s until call returns and the
            // timer is disposed. The start-up action is never cancelled.
            using (Timer timer = new Timer())
            {
                timer.Interval = 1500;
                timer.Tick += delegate
                {
                    MiviTro.Actions.BaseAction action = doc.ActiveLayOut.OverAllActiveAction;
                    if (action != null && !action.IsStartUpAction) action.CancelAction(action);
                };
                timer.Start();
                call();
            }
        }

        /// <summary>Runs call while a timer answers Yes to the question it asks, types fileName (null keeps the suggested name) in the file dialog it opens, presses its Save button and answers OK when asked to replace the file.</summary>
        static void AnswerFileDialog(string fileName, Action call)
        {
            using (Timer timer = new Timer())
            {
                // Ticks every 50 ms while call blocks in a dialog's message loop. Each tick checks
                // every open form.
                timer.Interval = 50;
                bool saved = false;
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // The '&' is removed because a button's text may carry a mnemonic marker.
                        // A Yes or OK button is always pressed first, before any file-name
                        // handling.
                        Button answer = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Yes" || b.Text == "OK");
                        // A form with an editable drop-down combo and a Save button is treated as
                        // the file dialog, and its first such combo holds the file name.
                        Control[] names = f.Controls.OfType<ComboBox>().Where(c => c.DropDownStyle == ComboBoxStyle.DropDown).ToArray();
                        Button save = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
                        if (answer != null) answer.PerformClick();
                        else if (!saved && names.Length > 0 && save != null)
                        {
                            // The saved flag makes sure the name is typed and Save pressed only
                            // once, even though the dialog may still be open on later ticks.
                            saved = true;
                            if (fileName != null) names[0].Text = fileName;
                            // pressed from the message loop, not in this tick, so the timer still answers the question it asks
                            f.BeginInvoke(new Action(save.PerformClick));
                        }
                    }
                };
                timer.Start();
                call();
            }
        }

        /// <summary>Closes main, answering No to each drawing's "Save changes" question.</summary>
        internal static void Close(vdfCAD.MainForm main)
        {
            using (Timer timer = new Timer())
            {
                // Setting DialogResult on a modal form closes it, so each save question opened
                // while main closes is dismissed with No within about 50 ms.
                timer.Interval = 50;
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                        if (f.Modal) f.DialogResult = DialogResult.No;
                };
                timer.Start();
                main.Close();
            }
        }

        [Fact]
        public void SaveAsWritesADrawingThatOpensAgainAndAChangeClosedWithYesIsSavedInItsFolder()
        {
            // A unique folder under the temp path keeps parallel or repeated runs apart. The
            // finally block removes it with everything saved in it.
            string folder = Path.Combine(Path.GetTempPath(), "vdfcad_saveas_" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(folder, "drawing.vdml");
            Directory.CreateDirectory(folder);
            try
            {
                using (vdfCAD.MainForm main = new vdfCAD.MainForm())
                {
                    main.Show();
                    vdfCAD.Childform child = NewDrawing(main);
                    vdDocument doc = Drawing(child).ActiveDocument;
                    Assert.True(doc.CommandAction.CmdCircle(new gPoint(3, 4), 2.5));
                    AnswerFileDialog(file, () => Field<ToolStripMenuItem>(main, "menuSaveAs").PerformClick());
                    Assert.True(File.Exists(file));
                    Assert.Equal(file, child.Text);
                    // A separate vdDocument reads the saved file, so the check does not depend on
                    // the open drawing's state.
                    vdDocument opened = new vdDocument();
                    Assert.True(opened.Open(file));
                    vdCircle circle = opened.Model.Entities.OfType<vdCircle>().Single();
                    Assert.Equal(2.5, circle.Radius, 9);
                    // closing the changed drawing, Yes and the suggested name save it over its file
                    Assert.True(doc.CommandAction.CmdCircle(new gPoint(9, 4), 1));
                    // Passing null keeps the name the dialog suggests. The timer answers Yes to
                    // the save question and OK to replacing the file, so the file must now hold
                    // both circles.
                    AnswerFileDialog(null, () => child.Close());
                    Assert.True(opened.Open(file));
                    Assert.Equal(2, opened.Model.Entities.OfType<vdCircle>().Count());
                    Close(main);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CtrlAThenDeleteErasesTheGrippedFigures()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                MiviTro.Professional.Control.vdBaseControl drawing = Drawing(NewDrawing(main));
                vdDocument doc = drawing.ActiveDocument;
                Assert.True(doc.CommandAction.CmdCircle(new gPoint(3, 4), 2.5));
                Assert.True(doc.CommandAction.CmdCircle(new gPoint(9, 4), 1));
                // Ctrl+A must grip both circles before Delete is pressed.
                Press(drawing, Keys.Control | Keys.A);
                Assert.Equal(2, doc.GetGripSelection().Count);
                // Delete runs under CancelWaiting, so if it leaves an action waiting for input,
                // that action is cancelled after 1.5 s instead of hanging the test. Afterwards
                // both circles must be marked Deleted and the grip selection must be empty.
                CancelWaiting(doc, () => Press(drawing, Keys.Delete));
                Assert.True(doc.Model.Entities.OfType<vdCircle>().All(c => c.Deleted));
                Assert.Equal(0, doc.GetGripSelection().Count);
                Close(main);
            }
        }

        [Fact]
        public void ARightClickWithNoCommandRunningRepeatsTheLastCommand()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                MiviTro.Professional.Control.vdBaseControl drawing = Drawing(NewDrawing(main));
                vdDocument doc = drawing.ActiveDocument;
                // The command is run through the main form's command line so that it becomes the
                // last command. A right click at the control's centre, with nothing running, must
                // then run it again, leaving two identical circles.
                Assert.True(Field<MiviTro.Professional.vdCommandLine.vdCommandLine>(main, "commandLine").ExecuteCommand("circle 3,4 2"));
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Right, 1, drawing.Width / 2, drawing.Height / 2, 0);
                Raise(drawing, "OnMouseDown", click);
                Raise(drawing, "OnMouseUp", click);
                Application.DoEvents();
                Assert.Equal(2, doc.Model.Entities.OfType<vdCircle>().Count(c => c.Center.AreEqual(new gPoint(3, 4), 1e-9) && c.Radius == 2));
                Close(main);
            }
        }

        [Fact]
        public void AGripSelectionShowsInThePropertyGrid()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                MiviTro.Professional.Control.vdBaseControl drawing = Drawing(NewDrawing(main));
                vdDocument doc = drawing.ActiveDocument;
                Assert.True(doc.CommandAction.CmdCircle(new gPoint(3, 4), 2.5));
                vdCircle circle = doc.Model.Entities.OfType<vdCircle>().Single();
                // Zooms to the extents so the circle is large on screen and a click near its edge
                // hits it.
                doc.CommandAction.Zoom("e", null, null);
                // a click on the circle's edge grips it
                gPoint pixel = doc.ActiveLayOut.Render.World2Pixelmatrix.Transform(new gPoint(5.5, 4));
                MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(pixel.x), (int)Math.Round(pixel.y), 0);
                // A move is sent first so the control knows the cursor position before the down
                // and up at the same pixel.
                Raise(drawing, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, click.X, click.Y, 0));
                Raise(drawing, "OnMouseDown", click);
                Raise(drawing, "OnMouseUp", click);
                Assert.Same(circle, doc.GetGripSelection().Cast<MiviTro.Professional.vdPrimaries.vdFigure>().Single());
                Assert.Same(circle, Field<MiviTro.Professional.Tools.PropertyGrid.vdPropertyGrid>(main, "vdPropertyGrid1").SelectedObjects.Single());
                Close(main);
            }
        }

        [Fact]
        public void AnOsnapButtonTurnsItsSnapOnAndTheButtonsFollowTheActiveDrawing()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                vdfCAD.Childform first = NewDrawing(main);
                vdDocument firstDoc = Drawing(first).ActiveDocument;
                ToolStripButton mid = (ToolStripButton)Field<ToolStrip>(main, "mOsnapToolbar").Items["Mid"];
                // The mid-point snap's starting state is read first, so the test holds whether it
                // starts on or off.
                bool wasOn = (firstDoc.osnapMode & OsnapMode.MidPoint) != 0;
                mid.PerformClick();
                Assert.Equal(!wasOn, (firstDoc.osnapMode & OsnapMode.MidPoint) != 0);
                Assert.Equal(!wasOn, mid.Checked);
                vdfCAD.Childform second = NewDrawing(main);
                // A new drawing keeps its own snap modes. The button must show the second
                // drawing's state and then, after the first drawing is activated again, the first
                // drawing's toggled state.
                Assert.Equal(wasOn, (Drawing(second).ActiveDocument.osnapMode & OsnapMode.MidPoint) != 0);
                Assert.Equal(wasOn, mid.Checked);
                first.Activate();
                Application.DoEvents();
                Assert.Equal(!wasOn, mid.Checked);
                Close(main);
            }
        }

        [Fact]
        public void TheLayerComboShowsAndSetsTheActiveDrawingsLayerOrTheGrippedFiguresLayerAndFollowsAnOpenedDrawing()
        {
            string file = Path.Combine(Path.GetTempPath(), "vdfcad_layers_" + Guid.NewGuid().ToString("N") + ".vdml");
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                MiviTro.Professional.Control.vdBaseControl drawing = Drawing(NewDrawing(main));
                vdDocument doc = drawing.ActiveDocument;
                doc.Layers.Add("Walls");
                ComboBox shown = Field<ComboBox>(Field<Control>(main, "mLayersComboBox"), "MaincomboBox");
                Assert.Equal(doc.ActiveLayer.Name, shown.Items[0].ToString());
                // the combo's drop-down shows the layers in its popup list; a click on a name picks it
                Action<string> pick = name =>
                {
                    Raise(shown, "OnDropDown", EventArgs.Empty);
                    Form popup = Field<Form>(Field<Control>(main, "mLayersComboBox"), "frm");
                    // Waits up to 100 × 10 ms, about one second, for the drop-down's popup form to
                    // become visible, pumping messages meanwhile.
                    for (int i = 0; i < 100 && !popup.Visible; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
                    ListBox list = Field<ListBox>(popup, "MainlistBox");
                    // Selects the layer by name among the popup's vdLayer items. The mouse up at
                    // (80,5) then acts as the click that picks it.
                    list.SelectedIndex = list.Items.Cast<MiviTro.Professional.vdPrimaries.vdLayer>().ToList().FindIndex(l => l.Name == name);
                    Raise(list, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 80, 5, 0));
                };
                pick("Walls");
                Assert.Equal("Walls", doc.ActiveLayer.Name);
                Assert.Same(doc.ActiveLayer, shown.Items[0]);
                // with figures gripped the layer picked is theirs
                Assert.True(doc.CommandAction.CmdCircle(new gPoint(3, 4), 2.5));
                Press(drawing, Keys.Control | Keys.A);
                // With both figures gripped, picking "0" moves the circle to layer 0, while the
                // drawing's active layer stays "Walls".
                pick("0");
                Assert.Equal("0", doc.Model.Entities.OfType<vdCircle>().Single().Layer.Name);
                Assert.Equal("Walls", doc.ActiveLayer.Name);
                // File, Open shows the active layer of the drawing read in its new window
                Assert.True(doc.SaveAs(file));
                // The drawing is saved first and then read back through File, Open, so the combo
                // must show the active layer of the newly opened window. The temp file is deleted
                // only after main has been disposed.
                FileFormatsTests.AnswerFileDialog(file, Field<ToolStripMenuItem>(main, "menuOpen").PerformClick);
                vdDocument opened = Drawing((vdfCAD.Childform)main.ActiveMdiChild).ActiveDocument;
                Assert.Equal(file, opened.FileName);
                Assert.Same(opened.ActiveLayer, shown.Items[0]);
                Close(main);
            }
            File.Delete(file);
        }

        [Fact]
        public void TheGridSnapAndOrthoButtonsTurnTheActiveDrawingsModesOnAndShowAnOpenedDrawingsModes()
        {
            string file = Path.Combine(Path.GetTempPath(), "vdfcad_modes_" + Guid.NewGuid().ToString("N") + ".vdml");
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                vdDocument doc = Drawing(NewDrawing(main)).ActiveDocument;
                // Each of the three buttons is clicked once on a new drawing, which must leave all
                // three modes on.
                Field<ToolStripButton>(main, "toolGrid").PerformClick();
                Field<ToolStripButton>(main, "toolSnap").PerformClick();
                Field<ToolStripButton>(main, "toolOrtho").PerformClick();
                Assert.True(doc.GridMode && doc.SnapMode && doc.OrthoMode);
                Assert.Equal("ORTHO ON", Field<ToolStripButton>(main, "toolOrtho").Text);
                // File, Open of a drawing with the grid on shows GRID ON in its new window, and a click turns its grid off
                Field<ToolStripButton>(main, "toolSnap").PerformClick();
                Assert.True(doc.SaveAs(file));
                FileFormatsTests.AnswerFileDialog(file, Field<ToolStripMenuItem>(main, "menuOpen").PerformClick);
                vdDocument opened = Drawing((vdfCAD.Childform)main.ActiveMdiChild).ActiveDocument;
                Assert.Equal(file, opened.FileName);
                Assert.Equal("GRID ON", Field<ToolStripButton>(main, "toolGrid").Text);
                Assert.Equal("SNAP OFF", Field<ToolStripButton>(main, "toolSnap").Text);
                Field<ToolStripButton>(main, "toolGrid").PerformClick();
                Assert.False(opened.GridMode);
                Assert.Equal("GRID OFF", Field<ToolStripButton>(main, "toolGrid").Text);
                Close(main);
            }
            File.Delete(file);
        }

        [Fact]
        public void CtrlZUndoesAndCtrlYRedoesTheLastFigure()
        {
            using (vdfCAD.MainForm main = new vdfCAD.MainForm())
            {
                main.Show();
                MiviTro.Professional.Control.vdBaseControl drawing = Drawing(NewDrawing(main));
                vdDocument doc = drawing.ActiveDocument;
                Assert.True(doc.CommandAction.CmdCircle(new gPoint(3, 4), 2.5));
                vdCircle circle = doc.Model.Entities.OfType<vdCircle>().Single();
                // Undo must mark the same circle object Deleted, and redo must bring it back, so
                // the object keeps its identity through both.
                Press(drawing, Keys.Control | Keys.Z);
                Assert.True(circle.Deleted);
                Press(drawing, Keys.Control | Keys.Y);
                Assert.False(circle.Deleted);
                Close(main);
            }
        }
    }
}

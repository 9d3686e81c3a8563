/*
 * Exercises the actions, selection and snapping layers through small scenes of straight lines
 * drawn in a fixed 200 by 100 pixel view. SetView gives each test the same pixel-to-world mapping,
 * and Pick runs a bare RenderSelect pass over chosen lines without a document. The other tests
 * build a vdDocument, add lines or a block reference to the active layout, and then drive it
 * through mouse, key and typed input. They check the resulting selections, snap points, action
 * values and status codes. Each test makes its own document, view or action, so no state carries
 * from one test to another.
 */
using System.Drawing;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using Xunit;

namespace Tests.Actions
{
    public class ActionsTests
    {
        // a 200 x 100 pixel view of world x 0..200, y 0..100, one unit a pixel, y upwards
        static void SetView(vdRender r)
        {
            // Height 100 with ViewSize 100 gives one world unit per pixel, so pixel (x, y) is
            // world (x, 100 - y). For example, pixel (40, 90) is world (40, 10), a point on the
            // line the later tests draw from (10, 10) to (90, 10).
            r.Width = 200;
            r.Height = 100;
            r.ViewCenter = new gPoint(100, 50);
            r.ViewSize = 100;
            r.Init();
        }

        /// <summary>
        /// Runs one selecting pass with no document: each line is drawn between PushDrawFigureList
        /// and PopDrawFigureList of its item, so a hit is recorded against that item. After EndDraw
        /// and Finish, the hits are read from SelectedObjects.
        /// </summary>
        static RenderSelect Pick(RenderSelect.SelectingMode mode, gPoints viewPoints, object[] items, gPoint[][] lines)
        {
            vdRender view = new vdRender(null);
            SetView(view);
            RenderSelect sel = new RenderSelect(view);
            sel.Init();
            sel.SetSelectionProperties(true, mode, PickEntityMode.Auto, viewPoints, vdglTypes.ScanFlag.NoMode, false);
            sel.StartDraw(true);
            for (int i = 0; i < items.Length; i++)
            {
                sel.PushDrawFigureList(items[i]);
                sel.DrawLine(items[i], lines[i][0], lines[i][1]);
                sel.PopDrawFigureList();
            }
            sel.EndDraw();
            sel.Finish();
            return sel;
        }

        [Fact]
        public void PickTakesTheLineUnderThePointAndWindowOnlyTheLineWhollyInside()
        {
            object a = "a", b = "b";
            // Line a runs from (10, 10) to (90, 10). Line b runs from (50, 20) to (150, 80), so it
            // starts inside the window below and ends outside it.
            gPoint[][] lines = { new[] { new gPoint(10, 10), new gPoint(90, 10) }, new[] { new gPoint(50, 20), new gPoint(150, 80) } };

            gPoints pt = new gPoints();
            pt.Add(new gPoint(40, 12));
            // The point (40, 12) lies two units from line a and well away from line b, so only a
            // is taken.
            RenderSelect pick = Pick(RenderSelect.SelectingMode.Pick, pt, new[] { a, b }, lines);
            Assert.Equal(1, pick.SelectedObjects.Count);
            Assert.Same(a, pick.SelectedObjects[0].obj);

            gPoints window = new gPoints();
            // The window spans (0, 0) to (100, 60). It holds all of line a but only the (50, 20)
            // end of line b.
            window.AddRange(new Box(new gPoint(0, 0), new gPoint(100, 60)));
            RenderSelect win = Pick(RenderSelect.SelectingMode.WINDOW, window, new[] { a, b }, lines);
            Assert.Equal(1, win.SelectedObjects.Count);
            Assert.Same(a, win.SelectedObjects[0].obj);

            // A crossing window also takes line b, which only passes into the window.
            RenderSelect cross = Pick(RenderSelect.SelectingMode.CROSSINGWINDOW, window, new[] { a, b }, lines);
            Assert.Equal(2, cross.SelectedObjects.Count);
        }

        [Fact]
        public void TypedPointAndKeyWordFinishAPointAction()
        {
            vdRender view = new vdRender(null);
            SetView(view);
            ActionGetPoint action = new ActionGetPoint();
            action.Render = new ActionWrapperRender(view);
            bool finished = false;
            action.OnFinish += delegate (BaseAction sender) { finished = true; };
            action.Start();
            // The typed text "3,4" finishes the action at once: OnFinish fires and Value is the
            // point (3, 4).
            Assert.True(action.Parse("3,4", new Matrix(), new LUnits(), new AUnits()));
            Assert.True(finished);
            gPoint p = action.Value as gPoint;
            Assert.Equal(3.0, p.x, 9);
            Assert.Equal(4.0, p.y, 9);

            ActionGetPoint keyword = new ActionGetPoint();
            keyword.Render = new ActionWrapperRender(view);
            // The accepted entry holds several names split by semicolons; typing c gives the value
            // Close, the first name, with Success as the status.
            keyword.SetAcceptedStringValues(new string[] { "Close;C;c" }, null);
            keyword.Start();
            Assert.True(keyword.Parse("c", new Matrix(), new LUnits(), new AUnits()));
            Assert.Equal("Close", keyword.Value);
            Assert.Equal(StatusCode.Success, keyword.Status);
        }

        [Fact]
        public void AFinishedInputGivesTheCodesTheCommandsTakeAsDone()
        {
            vdRender view = new vdRender(null);
            SetView(view);
            ActionGetPoint action = new ActionGetPoint();
            action.Render = new ActionWrapperRender(view);
            action.Start();
            Assert.True(action.Parse("3,4", new Matrix(), new LUnits(), new AUnits()));
            // Both asserts read the same Status, so they hold only while it compares equal to both
            // Calculate and MouseLeftPressed.
            Assert.Equal(StatusCode.Calculate, action.Status);
            Assert.Equal(StatusCode.MouseLeftPressed, action.Status);
        }

        [Fact]
        public void OrthoFollowsTheAxesOfTheUserCoordinateSystem()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLayout layout = doc.ActiveLayOut;
            SetView(layout.ActiveRender);
            Matrix w2u = new Matrix();
            // Rotating the world-to-user matrix by minus 45 degrees makes the user x axis the
            // world diagonal through the reference point.
            w2u.RotateZMatrix(-System.Math.PI / 4.0);
            layout.World2UserMatrix = w2u;
            doc.OrthoMode = true;
            ActionGetPoint action = new ActionGetPoint();
            layout.ActionAdd(action);
            action.ReferencePoint = new gPoint(100, 50, 0);
            // pixel (110, 41) is world (110, 59): near the user x axis, the world diagonal through the reference point
            layout.MouseMove(null, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 110, 41, 0));
            // The cursor lies (10, 9) from the reference (100, 50). Its projection on the diagonal
            // direction (1, 1) is (10 + 9) / 2 = 9.5 along each axis, which gives (109.5, 59.5).
            Assert.Equal(109.5, action.OrthoPoint.x, 6);
            Assert.Equal(59.5, action.OrthoPoint.y, 6);
        }

        [Fact]
        public void APointActionFollowsTheCursorWhileObjectSnapsAreOn()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLayout layout = doc.ActiveLayOut;
            layout.Entities.AddItem(new vdLine(doc, new gPoint(10, 10, 0), new gPoint(90, 10, 0)));
            SetView(layout.ActiveRender);
            // With the END and EXTENSION snaps on, the cursor at world (88, 9) lies two units from
            // the line end. MouseLocation still reports the raw cursor rather than the snapped
            // point.
            doc.OsnapMode = OsnapMode.END | OsnapMode.EXTENSION;
            ActionGetPoint action = new ActionGetPoint();
            layout.ActionAdd(action);
            layout.MouseMove(null, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 88, 91, 0));
            Assert.Equal(88.0, action.MouseLocation.x, 6);
            Assert.Equal(9.0, action.MouseLocation.y, 6);
        }

        [Fact]
        public void TheEndSnapOfALineNearTheCursorIsFoundAndNoneWhenSnapsAreOff()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLayout layout = doc.ActiveLayOut;
            layout.Entities.AddItem(new vdLine(doc, new gPoint(10, 10, 0), new gPoint(90, 10, 0)));
            SetView(layout.ActiveRender);
            // pixel (88, 91) is world (88, 9), two units from the end (90, 10)
            gPoint cursor = layout.ActiveRender.StartedWorldToViewMatrix.Transform(new gPoint(88, 9, 0));
            OsnapPoints points = layout.GetOsnapPoints(new Point(88, 91), 10, cursor, null, OsnapMode.END, null, false);
            Assert.Equal(1, points.Count);
            Assert.True(points[0].AreEqual(new gPoint(90, 10, 0)));

            // the same pixels with the view moved 50 to the left of the world: the action's cursor is a world point
            Matrix w2v = new Matrix();
            w2v.TranslateMatrix(-50, 0, 0);
            layout.ActiveRender.CurrentMatrix = w2v;
            layout.ActiveRender.ViewCenter = new gPoint(50, 50);
            ActionGetPoint action = new ActionGetPoint();
            layout.ActionAdd(action);
            doc.OsnapMode = OsnapMode.END;
            layout.MouseMove(null, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 88, 91, 0));
            Assert.NotNull(action.CurrentOsnap);
            Assert.True(action.CurrentOsnap.GetPosition(OsnapPoint.PointCoordSystem.World).AreEqual(new gPoint(90, 10, 0)));
            // Once the document's snap mode is NONE, the action gets NONE_OVERRIDE. The next mouse
            // move then leaves it with no snap points at all.
            doc.osnapMode = OsnapMode.NONE;
            Assert.Equal(OsnapMode.NONE_OVERRIDE, doc.ActionOsnapMode(action));
            layout.MouseMove(null, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 88, 91, 0));
            Assert.Null(action.osnapPoints);
        }

        [Fact]
        public void OfTwoLineEndsInThePickBoxTheNearerToTheCursorIsTheCurrentSnap()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLayout layout = doc.ActiveLayOut;
            layout.Entities.AddItem(new vdLine(doc, new gPoint(10, 10, 0), new gPoint(90, 10, 0)));
            layout.Entities.AddItem(new vdLine(doc, new gPoint(87, 9, 0), new gPoint(60, 40, 0)));
            SetView(layout.ActiveRender);
            doc.OsnapMode = OsnapMode.END;
            ActionGetPoint action = new ActionGetPoint();
            layout.ActionAdd(action);
            // pixel (88, 91) is world (88, 9): one unit from (87, 9), about 2.2 from (90, 10)
            layout.MouseMove(null, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 88, 91, 0));
            // Both ends fall in the pick box, and CurrentOsnap is the one at (87, 9), nearest to
            // the cursor.
            Assert.Equal(2, action.osnapPoints.Count);
            Assert.True(action.CurrentOsnap.GetPosition(OsnapPoint.PointCoordSystem.World).AreEqual(new gPoint(87, 9, 0)));
        }

        [Fact]
        public void ALayoutRunsTheActionAddedLastAndDropsItWhenItEnds()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLayout layout = doc.ActiveLayOut;
            // The count is taken before the action is added, because a new document may already
            // run actions of its own.
            int running = layout.OverAllActiveActions.Count;
            ActionGetPoint action = new ActionGetPoint();
            layout.ActionAdd(action);
            Assert.Same(action, layout.OverAllActiveAction);
            Assert.Same(layout, action.Owner);
            // Typing a point ends the action: the layout drops it and the count and the running
            // action go back to what they were.
            Assert.True(action.Parse("3,4", doc.User2WorldMatrix, doc.lunits, doc.aunits));
            Assert.Equal(running, layout.OverAllActiveActions.Count);
            Assert.NotSame(action, layout.OverAllActiveAction);
        }

        [Fact]
        public void TheCommandLineGivesTypedValuesToTheWaitingAction()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            ActionGetPoint action = new ActionGetPoint();
            // The action is added through the document, and the command line reaches it once
            // SelectDocument has linked the two.
            doc.ActionAdd(action);
            using (MiviTro.Professional.vdCommandLine.vdCommandLine cmd = new MiviTro.Professional.vdCommandLine.vdCommandLine())
            {
                cmd.SelectDocument(doc);
                // The typed "5,6" goes to the waiting action, which ends with Success and the
                // point (5, 6).
                Assert.True(cmd.ExecuteCommand("5,6"));
            }
            Assert.Equal(StatusCode.Success, action.Status);
            gPoint p = action.Value as gPoint;
            Assert.Equal(5.0, p.x, 9);
            Assert.Equal(6.0, p.y, 9);
        }

        [Fact]
        public void TheDocumentSeesTypedInputFirstAndAQuotedCommandRunsWhileTheActionWaits()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            ActionGetPoint action = new ActionGetPoint();
            doc.ActionAdd(action);
            string ran = null;
            using (MiviTro.Professional.vdCommandLine.vdCommandLine cmd = new MiviTro.Professional.vdCommandLine.vdCommandLine())
            {
                cmd.SelectDocument(doc);
                cmd.CommandExecute += delegate (string name, bool isDefault, ref bool success) { ran = name; success = true; };
                // The handler sees the typed text before the action does. Text that starts with a
                // quote runs as a command with the quote stripped, and cancel keeps the text from
                // the action.
                doc.ActionParse += delegate (object sender, string actionName, string parseString, ref bool cancel)
                {
                    if (parseString.StartsWith("'")) { cmd.ExecuteCommand(parseString.TrimStart('\'')); cancel = true; }
                };
                cmd.ExecuteCommand("'mycommand");
            }
            Assert.Equal("mycommand", ran);
            // The action saw none of the text, so it is still waiting.
            Assert.False(action.IsFinish);
        }

        [Fact]
        public void ASelectionTakesTheEntitiesOfTheActiveLayoutUnderAPick()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLayout layout = doc.ActiveLayOut;
            vdLine near = new vdLine(doc, new gPoint(10, 10, 0), new gPoint(90, 10, 0));
            vdLine far = new vdLine(doc, new gPoint(50, 60, 0), new gPoint(150, 90, 0));
            layout.Entities.AddItem(near);
            layout.Entities.AddItem(far);
            SetView(layout.Render);
            vdSelection sel = new vdSelection("picked");
            // The selection is tied to the document without being added to its named selections,
            // so Select works on the document's active layout.
            sel.SetUnRegisterDocument(doc);
            gPoints pt = new gPoints();
            pt.Add(new gPoint(40, 12));
            // The pick at (40, 12) takes only the near line; ALL then takes both lines of the
            // layout.
            Assert.True(sel.Select(RenderSelect.SelectingMode.Pick, pt));
            Assert.Equal(1, sel.Count);
            Assert.Same(near, sel[0]);
            Assert.True(sel.Select(RenderSelect.SelectingMode.ALL, null));
            Assert.Equal(2, sel.Count);
        }

        [Fact]
        public void ASelectLastOfPointsTakesTheEntitiesTheyPassOver()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLayout layout = doc.ActiveLayOut;
            vdLine crossed = new vdLine(doc, new gPoint(10, 10, 0), new gPoint(90, 10, 0));
            vdLine missed = new vdLine(doc, new gPoint(50, 60, 0), new gPoint(150, 90, 0));
            layout.Entities.AddItem(crossed);
            layout.Entities.AddItem(missed);
            SetView(layout.Render);
            vdSelection sel = new vdSelection("edge");
            sel.SetUnRegisterDocument(doc);
            gPoints edge = new gPoints();
            // The segment along x = 40 from y 0 to y 50 crosses the first line at (40, 10). The
            // second line starts at x = 50, so the segment never reaches it.
            edge.Add(new gPoint(40, 0));
            edge.Add(new gPoint(40, 50));
            sel.Select(RenderSelect.SelectingMode.SelectLast, edge);
            Assert.Equal(1, sel.Count);
            Assert.Same(crossed, sel[0]);
        }

        [Fact]
        public void APickInsideABlockReferenceGivesTheInnerFigureAndItsOwner()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLayout layout = doc.ActiveLayOut;
            vdBlock block = doc.Blocks.Add("Door");
            vdLine inner = new vdLine(doc, new gPoint(0, 0, 0), new gPoint(40, 0, 0));
            block.Entities.AddItem(inner);
            // The block is inserted at (10, 10) with no rotation and a scale of 2. Its line from
            // (0, 0) to (40, 0) therefore lies from (10, 10) to (90, 10) in the world, under pixel
            // (40, 90).
            vdInsert ins = new vdInsert(doc, block, new gPoint(10, 10, 0), 0.0, 2.0, 2.0, 2.0);
            layout.Entities.AddItem(ins);
            SetView(layout.Render);
            // A plain pick gives the outermost figure, the insert, while the inner pick gives the
            // block's line together with its owner and its ECS-to-world matrix.
            Assert.Same(ins, layout.GetEntityFromPoint(new Point(40, 90), 10, false));
            Matrix ecsToWorld;
            vdFigure outermost;
            Assert.Same(inner, layout.GetInnerEntityFromPoint(out ecsToWorld, out outermost, new Point(40, 90), 10, false));
            Assert.Same(ins, outermost);
            // The end (40, 0) scaled by 2 and moved by (10, 10) gives (90, 10).
            gPoint end = ecsToWorld.Transform(inner.EndPoint);
            Assert.Equal(90.0, end.x, 6);
            Assert.Equal(10.0, end.y, 6);
            MiviTro.Generics.vdArray<vdFigure> levels;
            MiviTro.Generics.vdArray<Matrix> matrices;
            // The levels list runs from the outermost figure inward, so the insert comes first and
            // the inner line second.
            layout.GetInnerEntitiesListFromPoint(null, new Point(40, 90), 10, out levels, out matrices, false);
            Assert.Equal(2, levels.Count);
            Assert.Same(ins, levels[0]);
            Assert.Same(inner, levels[1]);
        }

        [Fact]
        public void AClickOnAnEntityShowsItsGripsAndEscapeHidesThem()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            vdLayout layout = doc.ActiveLayOut;
            vdLine line = new vdLine(doc, new gPoint(10, 10, 0), new gPoint(90, 10, 0));
            layout.Entities.AddItem(line);
            SetView(layout.Render);
            // The mouse moves to pixel (40, 90) before the click, which puts the cursor at world
            // (40, 10), on the line, when the left button goes down.
            layout.MouseMove(null, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 40, 90, 0));
            layout.MouseDown(null, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 40, 90, 0));
            vdSelection grips = layout.GetGripSelection();
            Assert.NotNull(grips);
            Assert.True(grips.FindItem(line));
            Assert.True(line.ShowGrips);
            layout.KeyDown(null, new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Escape));
            Assert.Equal(0, layout.GetGripSelection().Count);
        }

        [Fact]
        public void TheLayoutPaintsItsEntitiesAndTheActionsDrawOverThem()
        {
            using (System.Windows.Forms.Control control = new System.Windows.Forms.Control())
            {
                control.ClientSize = new Size(200, 100);
                vdDocument doc = new vdDocument();
                doc.New();
                // The control's 200 by 100 client size stands in for the view, and it is cleared
                // again at the end of the test.
                doc.ActionControl = control;
                vdLayout layout = doc.ActiveLayOut;
                layout.Entities.AddItem(new vdLine(doc, new gPoint(-50, 0, 0), new gPoint(50, 0, 0)));
                // With the view centred on the origin and 100 units high, pixel (x, y) is world (x
                // - 100, 50 - y). The line along y = 0 crosses the middle row of pixels.
                layout.ViewCenter = new gPoint(0, 0, 0);
                layout.ViewSize = 100;
                using (Bitmap screen = new Bitmap(200, 100))
                using (Graphics gr = Graphics.FromImage(screen))
                {
                    layout.Paint(control, new System.Windows.Forms.PaintEventArgs(gr, new Rectangle(0, 0, 200, 100)));
                    // Pixel (5, 5) is world (-95, 45), away from the line, and is used as the
                    // background colour. Pixel (100, 50) is world (0, 0), on the line, so it must
                    // differ from it.
                    Color bk = screen.GetPixel(5, 5);
                    Assert.NotEqual(bk.ToArgb(), screen.GetPixel(100, 50).ToArgb());
                }
                ActionGetPoint action = new ActionGetPoint();
                layout.ActionAdd(action);
                layout.MouseMove(control, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 150, 20, 0));
                Assert.True(action.IsVisible);
                // Pixel (150, 20) maps to world (150 - 100, 50 - 20) = (50, 30).
                gPoint p = action.MouseLocation;
                Assert.Equal(50.0, p.x, 6);
                Assert.Equal(30.0, p.y, 6);
                // A left click at the same pixel takes the cursor point and ends the action with
                // Success.
                layout.MouseDown(control, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 150, 20, 0));
                Assert.Equal(StatusCode.Success, action.Status);
                doc.ActionControl = null;
            }
        }

        [Fact]
        public void EscapeCancelsAnActionWithoutValue()
        {
            // The action has no render and no layout, so Escape alone ends it as cancelled, with
            // no value.
            ActionGetPoint action = new ActionGetPoint();
            action.Start();
            action.KeyDown(new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Escape));
            Assert.True(action.Cancelled);
            Assert.Equal(StatusCode.Cancel, action.Status);
        }
    }
}

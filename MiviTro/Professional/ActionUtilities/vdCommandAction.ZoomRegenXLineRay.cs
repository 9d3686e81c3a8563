/*
 * Runs the drawing's Zoom, Regen/Redraw, Add Attribute, XLine, Ray and Leader commands, each
 * reachable through a static Ex helper that wraps the document in a new vdCommandAction and calls
 * the instance method. Zoom picks its mode from a case-insensitive Type string, and its window
 * mode first tries a perspective zoom that samples the depth buffer. It falls back to a planar
 * ZoomWindow when that attempt does not apply. Zoom, CmdXLine and CmdRay open with
 * RaiseActionStart, which cancels the command when it returns true, and they report through
 * RaiseActionEnd or RaiseActionError. Each argument that IsObjectUser accepts is asked for
 * interactively through prompts and waited-on actions; any other argument must already hold the
 * value.
 */
using System;

namespace MiviTro.Professional.ActionUtilities
{
    using MiviTro.Actions;
    using MiviTro.Geometry;
    using MiviTro.Professional.vdCollections;
    using MiviTro.Professional.vdFigures;
    using MiviTro.Professional.Constants;
    using MiviTro.Professional.Dialogs;
    using MiviTro.Professional.Exceptions;
    using MiviTro.Professional.ExtrasGui;
    using MiviTro.Professional.ExtrasGui.Actions;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Professional.vdPrimaries;
    using MiviTro.Render;

    public sealed partial class vdCommandAction : MiviTro.Serialize.BaseObject, IvdCommandAction
    {
        /// <summary>
        /// Passes "sel" with null corners, so Zoom's selection branch decides from
        /// IsObjectUser(null) whether to prompt; otherwise the null selection ends in
        /// RaiseActionError.
        /// </summary>
        public static void ZoomToSelection_Ex(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.Zoom("sel", null, null);
        }

        /// <summary>
        /// Returns failed when this mode does not apply, which makes Zoom fall back to the planar
        /// window zoom. It returns exit when a pick is cancelled, and finished after moving the
        /// view center so the picked rectangle fills the lens.
        /// </summary>
        private StatusCode ZoomWindowPerspective(object Type, object FirstCorner, object OtherCorner)
        {
            if (Document.PerspectiveMod != vdRender.VdConstPerspectiveMod.vdConstPerspective)
                return StatusCode.failed;
            // When both corners are supplied as values, the planar path in Zoom handles them
            // instead.
            if (!IsObjectUser(FirstCorner) && !IsObjectUser(OtherCorner))
                return StatusCode.failed;
           
            vdRender rnd = Document.ActiveRender;
            this.Prompt("First corner:");
            ActionGetPointDCS act = new ActionGetPointDCS();
            // OR-ing in MouseEvent keeps the value types already set, and the action then records
            // GdiMouseLocation, which is read below for depth sampling.
            act.ValueTypeProp |= BaseAction.valueType.MouseEvent;
            Document.ActiveLayOut.ActionAdd(act);
            // Blocks until the pick action ends; anything other than finished with a gPoint value
            // counts as a cancel.
            StatusCode state = Document.ActionWaitToFinish(act, true);
            this.Prompt(null);
            if (state != StatusCode.finished || !(act.Value is gPoint))
                return StatusCode.exit;

            
            this.Prompt("Other corner:");
            ActionGetRectFromPointDCS act2 = new ActionGetRectFromPointDCS();
            act2.ValueTypeProp |= BaseAction.valueType.MouseEvent;
            gPoint pt1 = act.Value as gPoint;
            // The picked point goes through View2Worldmatrix before it becomes the anchor of the
            // rubber-band rectangle.
            pt1 = rnd.View2Worldmatrix.Transform(pt1);
            act2.ReferencePoint = pt1;
            Document.ActiveLayOut.ActionAdd(act2);
            state = Document.ActionWaitToFinish(act2, true);
            this.Prompt(null);
            if (state != StatusCode.finished || !(act2.Value is gPoint))
                return StatusCode.exit;


            int WIDTH = rnd.Width;
            int HEIGHT = rnd.Height;

            // Depth sampling needs the depth buffer. Without it this returns failed after both
            // corners were picked, and the fallback in Zoom prompts for its own corners.
            if (!rnd.IsDepthBufferEnable)
                return StatusCode.failed;

            
            System.Drawing.Point p1 = act.GdiMouseLocation;
            System.Drawing.Point p2 = act2.GdiMouseLocation;
            // The offset is clamped at zero before being subtracted to turn GDI mouse positions
            // into render-area pixels. For example, with UpperLeft (-10, 20) the offset is (0,
            // 20), so mouse (100, 150) becomes (100, 130).
            int xx = Math.Max(0, rnd.UpperLeft.X);
            int yy = Math.Max(0, rnd.UpperLeft.Y);
            p1.X -= xx;
            p1.Y -= yy;
            p2.X -= xx;
            p2.Y -= yy;
           
            int x1, x2, y1, y2;
            // Corners are ordered so x1 <= x2 and y1 <= y2, then clamped into the render area. For
            // example, with WIDTH 800, X values 900 and -5 give x1 = 0 and x2 = 799.
            x1 = Math.Min(p1.X, p2.X);
            x2 = Math.Max(p1.X, p2.X);
            x1 = Math.Max(x1, 0);
            x2 = Math.Min(x2, WIDTH - 1);
            y1 = Math.Min(p1.Y, p2.Y);
            y2 = Math.Max(p1.Y, p2.Y);
            y1 = Math.Max(y1, 0);
            y2 = Math.Min(y2, HEIGHT - 1);

            // Starts as true so nothing is unlocked later when there is no OpenGL render.
            // Otherwise it holds the prior lock state, and only a lock taken here is released.
            bool previouLockOpenGlContext = true;
            IvdOpenGLRender openGlRender = rnd.ActiveRender.OpenGLRender;
            if (openGlRender != null)
            {
                previouLockOpenGlContext = openGlRender.IsLockOpenGLContect();
                if (!previouLockOpenGlContext)
                    openGlRender.LockOpenGLContect();
            }

            double zdepth = 1.0;
            int dx = 1, dy = 1;
            int rw = x2 - x1;
            int rh = y2 - y1;
            // The step is about one fiftieth of the rectangle, never below 1, so each axis gets
            // roughly 50 samples. A 1000-pixel width gives dx = 20, while a width under 50 samples
            // every pixel.
            dx = Math.Max(1, rw / 50);
            dy = Math.Max(1, rh / 50);
            // Depth read as 0..1 is mapped to -1..1 (0.75 becomes 0.5), and zdepth keeps the
            // nearest value found, starting from the far limit 1.0.
            double depth = rnd.GetDepthAtPixel((x1 + x2) / 2, (y1 + y2) / 2);
            depth = 2.0 * depth - 1.0;
            zdepth = Math.Min(depth, zdepth);

            // The four corners are sampled on their own because the grid loop below stops before
            // x2 and y2 and can miss the far edges.
            depth = rnd.GetDepthAtPixel(x1, y1);
            depth = 2.0 * depth - 1.0;
            zdepth = Math.Min(depth, zdepth);
            depth = rnd.GetDepthAtPixel(x2, y1);
            depth = 2.0 * depth - 1.0;
            zdepth = Math.Min(depth, zdepth);
            depth = rnd.GetDepthAtPixel(x1, y2);
            depth = 2.0 * depth - 1.0;
            zdepth = Math.Min(depth, zdepth);
            depth = rnd.GetDepthAtPixel(x2, y2);
            depth = 2.0 * depth - 1.0;
            zdepth = Math.Min(depth, zdepth);
           
            // Grid scan over the rectangle at the dx and dy steps, keeping the smallest depth.
            for (int y = y1; y < y2; y += dy)
            {
                for (int x = x1; x < x2; x += dx)
                {
                    depth = rnd.GetDepthAtPixel(x, y);
                    depth = 2.0 * depth - 1.0;
                    zdepth = Math.Min(depth, zdepth);
                }
            }
            // Releases the context only if this method took the lock above.
            if (openGlRender != null && !previouLockOpenGlContext)
                openGlRender.UnLockOpenGLContect();

            // The removed offset is added back, and both corners are unprojected at the nearest
            // sampled depth, so the new view frames the closest geometry inside the rectangle.
            gPoint min0 = rnd.UnprojectPixel2View(new gPoint(xx + x1, yy + y1, zdepth));
            gPoint max0 = rnd.UnprojectPixel2View(new gPoint(xx + x2, yy + y2, zdepth));

            gPoint cent0 = (min0 + max0) / 2.0;

            double w0 = Math.Abs(max0.x - min0.x);
            double h0 = Math.Abs(max0.y - min0.y);
            double lensDist;
            // When the region is narrower than the viewport's aspect ratio, height limits the fit
            // and the vertical lens angle applies; otherwise width and the horizontal angle apply.
            // The distance is half the extent over the tangent of half the angle. For example, h0
            // = 10 with LensAngle 90 gives d0 = 5 and tan 45° = 1, so lensDist = 5.
            if (w0 / h0 < rnd.AspectRatio)
            {
                double ang0 = Globals.DegreesToRadians(rnd.LensAngle) / 2.0;
                double d0 = h0 / 2.0;
                lensDist = d0 / Math.Tan(ang0);
            }
            else
            {
                double ang0 = Globals.DegreesToRadians(rnd.HorizontalLensAngle) / 2.0;
                double d0 = w0 / 2.0;
                lensDist = d0 / Math.Tan(ang0);
            }

            // The center is pushed along view z by lensDist so the chosen extent just fills the
            // lens angle from the new center.
            cent0.z += lensDist;
            // The current zoom is recorded before the view changes: in the active viewport's
            // history if there is one, otherwise in the layout's.
            if (Document.ActiveLayOut.ActiveViewPort != null)
                Document.ActiveLayOut.ActiveViewPort.AddCurentZoomToHistory();
            else
                Document.ActiveLayOut.AddCurentZoomToHistory();

            Document.ViewCenter = cent0;
            return StatusCode.finished;
           
        }

        /// <summary>Zoom with no second corner, e.g. Zoom("e", null) zooms to the extents.</summary>
        public void Zoom(object Type, object FirstCorner)
        {
            Zoom(Type, FirstCorner, null);
        }

        /// <summary>
        /// Type is matched case-insensitively against "e" (extents), "a" (all), "s" (scale), "p"
        /// (previous), "w" (window), "o" (object) and "sel" (selection). A Type that is not a
        /// string, or matches none of these, falls through after the start event.
        /// </summary>
        public void Zoom(object Type, object FirstCorner, object OtherCorner)
        {
            // A true result from RaiseActionStart means the command was cancelled, so nothing
            // runs.
            if (Document != null && Document.RaiseActionStart("Zoom"))
                return;
            if (Type is string && string.Compare((string)Type, "e", true) == 0)
            {
                Document.ZoomExtents();
                Document.ActiveRender.Invalidate(false);
                if (Document != null)
                    Document.RaiseActionEnd("Zoom");
                return;
            }
            else if (Type is string && string.Compare((string)Type, "a", true) == 0)
            {
                Document.ZoomAll();
                Document.ActiveRender.Invalidate(false);
                if (Document != null) Document.RaiseActionEnd("Zoom");
                return;
            }
            else if (Type is string && string.Compare((string)Type, "s", true) == 0)
            {
                double scale;
                // FirstCorner is replaced by the typed value so the check below covers both the
                // prompted and the supplied case.
                if (IsObjectUser(FirstCorner))
                {
                    this.Prompt("Scale:");
                    double r;
                    StatusCode code = Document.ActionUtility.getUserDouble(out r);
                    this.Prompt(null);
                    if (code != StatusCode.finished)
                    {
                        if (Document != null)
                            Document.RaiseActionError("Zoom");
                        return;
                    }

                    FirstCorner = (object)r;
                }
                // Only a boxed double is accepted; a boxed int such as 2 throws
                // vdGeneralException.
                if (!(FirstCorner is double))
                    throw new vdGeneralException("Wrong input value.");
                scale = (double)FirstCorner;
                // The reciprocal is passed, so a scale of 2 calls ZoomScale(0.5).
                Document.ZoomScale(1.0 / scale);
                Document.ActiveRender.Invalidate(false);
                if (Document != null) Document.RaiseActionEnd("Zoom");
                return;
            }
            else if (Type is string && string.Compare((string)Type, "p", true) == 0)
            {
                // The render is redrawn only when ZoomPrevious reports a change, but the end event
                // is raised either way.
                if (Document.ZoomPrevious())
                    Document.ActiveRender.Invalidate(false);
                if (Document != null) Document.RaiseActionEnd("Zoom");
                return;
            }
            else if (Type is string && string.Compare((string)Type, "w", true) == 0)
            {
                // finished means the perspective zoom handled everything, and exit means the user
                // cancelled. failed falls through to the planar window below.
                StatusCode res = ZoomWindowPerspective(Type, FirstCorner, OtherCorner);
                if (res == StatusCode.finished)
                {
                    Document.ActiveRender.Invalidate(false);
                    if (Document != null)
                        Document.RaiseActionEnd("Zoom");
                    return;
                }
                else if (res == StatusCode.exit)
                {
                    if (Document != null)
                        Document.RaiseActionError("Zoom");
                    return;
                }

                gPoint p1 = null;
                gPoint p2 = null;
                if (IsObjectUser(FirstCorner))
                {
                    this.Prompt("First corner:");
                    // An interactively picked first corner is already in view coordinates.
                    StatusCode state = Document.ActionUtility.getUserPointDCS(out p1);
                    this.Prompt(null);
                    if (state != StatusCode.finished)
                    {
                        if (Document != null)
                            Document.RaiseActionError("Zoom");
                        return;
                    }
                }
                else
                {
                    p1 = FirstCorner as gPoint;
                    // A supplied corner is in user coordinates and goes through user to world to
                    // view, because ZoomWindow takes view-space corners.
                    p1 = Document.User2WorldMatrix.Transform(p1);
                    p1 = Document.World2ViewMatrix.Transform(p1);
                }
                if (IsObjectUser(OtherCorner))
                {
                    Box bb;
                    this.Prompt("Other corner:");
                    StatusCode state = Document.ActionUtility.getUserRectViewCS(p1, out bb);
                    this.Prompt(null);
                    if (state != StatusCode.finished)
                    {
                        if (Document != null)
                            Document.RaiseActionError("Zoom");
                        return;
                    }
                    // The rectangle picked from p1 replaces both corners with its Min and Max, so
                    // they arrive ordered.
                    p1 = bb.Min;
                    p2 = bb.Max;
                }
                else
                {
                    p2 = OtherCorner as gPoint;
                    p2 = Document.User2WorldMatrix.Transform(p2);
                    p2 = Document.World2ViewMatrix.Transform(p2);
                }
                // Catches a supplied corner that was not a gPoint.
                if (p1 == null || p2 == null)
                {
                    if (Document != null)
                        Document.RaiseActionError("Zoom");
                    return;
                }
                Document.ZoomWindow(p1, p2);
                Document.ActiveRender.Invalidate(false);
                if (Document != null)
                    Document.RaiseActionEnd("Zoom");
                return;
            }
            else if (Type is string && string.Compare((string)Type, "o", true) == 0)
            {
                vdFigure fig = null;
                if (IsObjectUser(FirstCorner))
                {
                    vdFigure v_fig;
                    gPoint pt;
                    this.Prompt("Select Entity:");
                    StatusCode state = Document.ActionUtility.getUserEntity(out v_fig, out pt);
                    this.Prompt(null);
                    if (state != StatusCode.finished)
                    {
                        if (Document != null)
                            Document.RaiseActionError("Zoom");
                        return;
                    }
                    fig = v_fig;
                }
                else
                {
                    fig = FirstCorner as vdFigure;
                }
                if (fig == null)
                {
                    if (Document != null)
                        Document.RaiseActionError("Zoom");
                    return;
                }
                // The entity's world bounding box is copied before TransformBy so the figure's own
                // box is left unchanged. The box is then taken to view space and its corners are
                // copied for ZoomWindow.
                Box bb = new Box(fig.BoundingBox);
                bb.TransformBy(Document.World2ViewMatrix);
                gPoint p1 = new gPoint(bb.Min);
                gPoint p2 = new gPoint(bb.Max);

                Document.ZoomWindow(p1, p2);
                Document.ActiveRender.Invalidate(false);
                if (Document != null)
                    Document.RaiseActionEnd("Zoom");
                return;
            }
            else if (Type is string && string.Compare((string)Type, "sel", true) == 0)
            {
                vdSelection selection = null;
                if (IsObjectUser(FirstCorner))
                {
                    this.Prompt("Select entities:");
                    
                    // A null result means the selection was cancelled.
                    vdSelection sel = Document.ActionUtility.getUserSelection(null, true);
                    this.Prompt(null);
                    if (sel == null)
                    {
                        if (Document != null)
                            Document.RaiseActionError("Zoom");
                        return;
                    }
                    selection = sel;
                }
                else
                {
                    selection = FirstCorner as vdSelection;
                }
                if (selection == null)
                {
                    if (Document != null)
                        Document.RaiseActionError("Zoom");
                    return;
                }
                // Same framing as the object mode, using the combined bounding box of the whole
                // selection.
                Box bb = new Box(selection.GetBoundingBox());
                bb.TransformBy(Document.World2ViewMatrix);
                gPoint p1 = new gPoint(bb.Min);
                gPoint p2 = new gPoint(bb.Max);
                Document.ZoomWindow(p1, p2);
                Document.ActiveRender.Invalidate(false);
                if (Document != null)
                    Document.RaiseActionEnd("Zoom");
            }
        }

        public static void RegenEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.RegenAll();
        }
        public static void RedrawEx(vdDocument doc)
        {
            doc.Redraw(true);
        }
        /// <summary>
        /// Update runs before Redraw(false) so the redraw shows the updated state. RedrawEx instead
        /// calls Redraw(true) without any Update.
        /// </summary>
        public void RegenAll()
        {
            Document.Update();
            Document.Redraw(false);
        }

        public static void LineEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.CmdLine(null);
        }

        public static void AddAttributeEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.AddAttribute();
        }

        /// <summary>
        /// The dialog returns null on cancel; otherwise the attribute definition is added to the
        /// action layout's entities and drawn. The return value tells whether one was added.
        /// </summary>
        public bool AddAttribute()
        {
            
            vdAttribDef at=    frmAddAttribute.Show(Document);

            if (at != null)
            {
                Document.ActionLayout.Entities.AddItem(at);
                Document.ActionDrawFigure(at);
                return true;
            }
            return false ;
        }


        public static void XLineEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.CmdXLine(null);
        }

        public static void RayEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.CmdRay(null);
        }


        /// <summary>
        /// Gets the base point interactively or as a gPoint. A gPoint direction is handed to the
        /// single-argument overload as a two-point list, which raises its own start and end events.
        /// An interactive direction uses ActionInfinityLine with false as its third argument, where
        /// CmdRay passes true.
        /// </summary>
        public bool CmdXLine(object BasePoint, object Direction)
        {
            if (Document != null && Document.RaiseActionStart("CmdXLine"))
                return false;

            gPoint p0, p1;
            if (IsObjectUser(BasePoint))
            {
                Prompt("Base Point:");
                MiviTro.Actions.StatusCode code = Document.ActionUtility.getUserPoint(out p0);
                Prompt(null);
                if (code != StatusCode.finished)
                    goto CONTINUE;
            }
            else
            {
                p0 = BasePoint as gPoint;
                if (p0 == null)
                    goto CONTINUE;
            }

            if (IsObjectUser(Direction))
            {
                ActionInfinityLine act = new ActionInfinityLine(p0, this.Document.ActiveLayOut,false);
                this.Prompt("Direction:");
                Document.ActionAdd(act);
                MiviTro.Actions.StatusCode code = Document.ActionWaitToFinish(act, true);
                this.Prompt(null);
                if (code == StatusCode.finished)
                {
                    p1 = act.Value as gPoint;
                    // An empty-string value from the direction action counts as failure and ends
                    // at CONTINUE with RaiseActionError.
                    if (act.Value is string && string.Compare((string)(object)act.Value, "") == 0)
                        code = StatusCode.failed;
                    else
                    {
                        vdInfinityLine line = new vdInfinityLine();
                        // Undo recording is switched off while the line is configured and
                        // transformed. PopEnable restores the previous state before AddItem.
                        Document.UndoHistory.PushEnable(false);
                        line.SetUnRegisterDocument(Document);
                        line.InitializeProperties();
                        line.setDocumentDefaults();
                        line.BasePoint = p0;
                        // The direction runs from p0 to p1 in user coordinates; p0 (1,1,0) and p1
                        // (4,5,0) give (3,4,0). The finished line is then taken to world space as
                        // a whole.
                        line.Direction = new Vector(p0, p1);
                        line.InfinityType = vdInfinityLine.InfinityTypes.XLine;
                        line.Transformby(Document.User2WorldMatrix);
                        Document.UndoHistory.PopEnable();
                        Document.ActionLayout.Entities.AddItem(line);
                        Document.ActionDrawFigure(line);
                        if (Document != null)
                            Document.RaiseActionEnd("CmdXLine");
                        return true;
                    }
                }
            }
            else
            {
                p1 = Direction as gPoint;
                if (p1 != null)
                {
                    // Packs base and direction point in the order the list overload reads them:
                    // data[0] is the base and data[1] the through point.
                    gPoints pts = new gPoints();
                    pts.Add(p0);
                    pts.Add(p1);
                    return CmdXLine(pts);
                }
            }
        CONTINUE:
            if (Document != null)
                Document.RaiseActionError("CmdXLine");
            return false;
        }

        /// <summary>
        /// Accepts either user input, which prompts for a base point and then a direction, or a
        /// gPoints holding exactly two points.
        /// </summary>
        public bool CmdXLine(object ParamList)
        {
            if (Document != null && Document.RaiseActionStart("CmdXLine"))
                return false;


            if (IsObjectUser(ParamList))
            {
                gPoint p0;
                Prompt("Base Point:");
                MiviTro.Actions.StatusCode code = Document.ActionUtility.getUserPoint(out p0);
                Prompt(null);
                if (code != StatusCode.finished)
                    goto CONTINUE;

                ActionInfinityLine act = new ActionInfinityLine(p0,this.Document.ActiveLayOut,false);
                Prompt("Direction:");
                Document.ActionAdd(act);
                code = Document.ActionWaitToFinish(act, true);
                Prompt(null);
                if (code == StatusCode.finished)
                {
                    gPoint p1 = act.Value as gPoint;

                    if (act.Value is string && string.Compare((string)(object)act.Value, "") == 0)
                        code = StatusCode.failed;
                    else
                    {
                        vdInfinityLine line = new vdInfinityLine();
                        Document.UndoHistory.PushEnable(false);
                        line.SetUnRegisterDocument(Document);
                        line.InitializeProperties();
                        line.setDocumentDefaults();
                        line.BasePoint = p0;
                        line.Direction = new Vector(p0, p1);
                        line.InfinityType = vdInfinityLine.InfinityTypes.XLine;
                        line.Transformby(Document.User2WorldMatrix);
                        Document.UndoHistory.PopEnable();
                        Document.ActionLayout.Entities.AddItem(line);
                        Document.ActionDrawFigure(line);
                    }
                }
                
            }
            else
            {
                gPoints data = ParamList as gPoints;
                // Any count other than two, or a non-gPoints argument, ends in RaiseActionError
                // and false.
                if (data == null || data.Count != 2)
                    goto CONTINUE;

                vdInfinityLine line = new vdInfinityLine();
                Document.UndoHistory.PushEnable(false);
                line.SetUnRegisterDocument(Document);
                line.InitializeProperties();
                line.setDocumentDefaults();
                line.BasePoint = data[0];
                // The vector from the first point to the second becomes the direction, in user
                // coordinates, before the transform below.
                line.Direction = new Vector(data[0], data[1]);
                line.InfinityType = vdInfinityLine.InfinityTypes.XLine;
                line.Transformby(Document.User2WorldMatrix);
                Document.UndoHistory.PopEnable();
                Document.ActionLayout.Entities.AddItem(line);
                Document.ActionDrawFigure(line);
            }

            if (Document != null)
                Document.RaiseActionEnd("CmdXLine");
            return true;

        CONTINUE:
            if (Document != null)
                Document.RaiseActionError("CmdXLine");
            return false;
        }


        /// <summary>
        /// Same flow as the two-argument CmdXLine, except that ActionInfinityLine gets true and the
        /// line is typed Ray, so it extends only from the base point through the direction.
        /// </summary>
        public bool CmdRay(object BasePoint, object Direction)
        {
            if (Document != null && Document.RaiseActionStart("CmdRay"))
                return false;

            gPoint p0, p1;
            if (IsObjectUser(BasePoint))
            {
                Prompt("Base Point:");
                MiviTro.Actions.StatusCode code = Document.ActionUtility.getUserPoint(out p0);
                Prompt(null);
                if (code != StatusCode.finished)
                    goto CONTINUE;
            }
            else
            {
                p0 = BasePoint as gPoint;
                if (p0 == null)
                    goto CONTINUE;
            }

            if (IsObjectUser(Direction))
            {
                ActionInfinityLine act = new ActionInfinityLine(p0, this.Document.ActiveLayOut, true);
                this.Prompt("Direction:");
                Document.ActionAdd(act);
                MiviTro.Actions.StatusCode code = Document.ActionWaitToFinish(act, true);
                this.Prompt(null);
                if (code == StatusCode.finished)
                {
                    p1 = act.Value as gPoint;
                    // An empty-string direction value counts as failure, as in CmdXLine.
                    if (act.Value is string && string.Compare((string)(object)act.Value, "") == 0)
                        code = StatusCode.failed;
                    else
                    {
                        vdInfinityLine line = new vdInfinityLine();
                        Document.UndoHistory.PushEnable(false);
                        line.SetUnRegisterDocument(Document);
                        line.InitializeProperties();
                        line.setDocumentDefaults();
                        line.BasePoint = p0;
                        line.Direction = new Vector(p0, p1);
                        // Ray rather than XLine is the only difference in the created entity.
                        line.InfinityType = vdInfinityLine.InfinityTypes.Ray;
                        line.Transformby(Document.User2WorldMatrix);
                        Document.UndoHistory.PopEnable();
                        Document.ActionLayout.Entities.AddItem(line);
                        Document.ActionDrawFigure(line);
                        if (Document != null)
                            Document.RaiseActionEnd("CmdRay");
                        return true;
                    }
                }
            }
            else
            {
                p1 = Direction as gPoint;
                if (p1 != null)
                {
                    gPoints pts = new gPoints();
                    pts.Add(p0);
                    pts.Add(p1);
                    return CmdRay(pts);
                }
            }
        CONTINUE:
            if (Document != null)
                Document.RaiseActionError("CmdRay");
            return false;
        }

        /// <summary>
        /// Ray counterpart of CmdXLine(object): the interactive input or a two-point gPoints list
        /// builds one Ray-type vdInfinityLine.
        /// </summary>
        public bool CmdRay(object ParamList)
        {
            if (Document != null && Document.RaiseActionStart("CmdRay"))
                return false;


            if (IsObjectUser(ParamList))
            {
                gPoint p0;
                Prompt("Base Point:");
                MiviTro.Actions.StatusCode code = Document.ActionUtility.getUserPoint(out p0);
                Prompt(null);
                if (code != StatusCode.finished)
                    goto CONTINUE;

                ActionInfinityLine act = new ActionInfinityLine(p0, this.Document.ActiveLayOut, true);
                Prompt("Direction:");
                Document.ActionAdd(act);
                code = Document.ActionWaitToFinish(act, true);
                Prompt(null);
                if (code == StatusCode.finished)
                {
                    gPoint p1 = act.Value as gPoint;
                    if (act.Value is string && string.Compare((string)(object)act.Value, "") == 0)
                        code = StatusCode.failed;
                    else
                    {

                        vdInfinityLine line = new vdInfinityLine();
                        Document.UndoHistory.PushEnable(false);
                        line.SetUnRegisterDocument(Document);
                        line.InitializeProperties();
                        line.setDocumentDefaults();
                        line.BasePoint = p0;
                        line.Direction = new Vector(p0, p1);
                        line.InfinityType = vdInfinityLine.InfinityTypes.Ray;
                        line.Transformby(Document.User2WorldMatrix);
                        Document.UndoHistory.PopEnable();
                        Document.ActionLayout.Entities.AddItem(line);
                        Document.ActionDrawFigure(line);

                    }
                }

            }
            else
            {

                gPoints data = ParamList as gPoints;
                // Exactly two points are required: a base point and a point the ray passes
                // through.
                if (data == null || data.Count != 2)
                    goto CONTINUE;

                vdInfinityLine line = new vdInfinityLine();
                Document.UndoHistory.PushEnable(false);
                line.SetUnRegisterDocument(Document);
                line.InitializeProperties();
                line.setDocumentDefaults();
                line.BasePoint = data[0];
                line.Direction = new Vector(data[0], data[1]);
                line.InfinityType = vdInfinityLine.InfinityTypes.Ray;
                line.Transformby(Document.User2WorldMatrix);
                Document.UndoHistory.PopEnable();
                Document.ActionLayout.Entities.AddItem(line);
                Document.ActionDrawFigure(line);
            }

            if (Document != null)
                Document.RaiseActionEnd("CmdRay");
            return true;

        CONTINUE:
            if (Document != null)
                Document.RaiseActionError("CmdRay");
            return false;
        }

        /// <summary>
        /// Calls CmdLeader with both arguments null.
        /// </summary>
        public static void LeaderEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.CmdLeader(null,null);
        }
    }

}

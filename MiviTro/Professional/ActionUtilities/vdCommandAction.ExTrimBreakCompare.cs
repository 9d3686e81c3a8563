using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.ActionUtilities
{
	/// <summary>
	/// Class implemanting the the mivitro Action interface.
	/// </summary>
	public sealed partial class vdCommandAction : BaseObject, IvdCommandAction
    {
        #region Extend TrimCmd
        /// <summary>
        /// Extends entity on multiple edges.
        /// </summary>
        /// <param name="Figure">Specify cutting edges.</param>
        /// <param name="SidePoint">The points prompted to pick by the user to specify the the portion of selected entities to be discarded.</param>
        public bool ExTrim(object Figure, object SidePoint)
        {
            // The cutting edge is always a vdCurve; text and mtext are turned into a closed
            // polyline around their text box so they can cut like any other curve.
            vdCurve cuttingEdge = null;
            vdFigure edge = null;
            if (IsObjectUser(Figure))
            {
                gPoint point;
                vdFigure fig;
                Prompt("Pick a Polyline,Arc,Circle,Rect,Line,Ellipse,Image or Text for cutting edge:");
                StatusCode retVal = Document.ActionUtility.getUserEntityIgnoreLockLayers(out fig, out point);
                Prompt(null);
                if (retVal != StatusCode.Success)
                    goto L0;
                edge = fig;
            }
            else
            {
                edge = Figure as vdFigure;
            }
            if (edge != null)
            {
                if (edge is vdText)
                {
                    // The text box is in the entity's own coordinates, so the polyline is moved to
                    // world space with the ECS matrix below.
                    Box textBox = new Box(((vdText)edge).TextBox);
                    vdPolyline ln = new vdPolyline(Document);
                    ln.VertexList.AddRange(textBox.GetPoints());
                    ln.Flag = VdConstPlineFlag.PlFlagCLOSE;
                    ln.Transformby(edge.ECSMatrix);
                    cuttingEdge = ln;
                }
                else if (edge is vdMText)
                {
                    Box textBox = new Box(((vdMText)edge).TextBox);
                    vdPolyline ln = new vdPolyline(Document);
                    ln.VertexList.AddRange(textBox.GetPoints());
                    ln.Flag = VdConstPlineFlag.PlFlagCLOSE;
                    ln.Transformby(edge.ECSMatrix);
                    cuttingEdge = ln;
                }
                else if (edge is vdLine || edge is vdRect || edge is vdCircle || edge is vdArc || edge is vdEllipse || edge is vdImage || edge is vdPolyline)
                {
                    cuttingEdge = edge as vdCurve;
                }
                else goto L0;

                // The cutting edge's sample points are mapped from object to world to view space,
                // so the SelectLast selection gathers the items the edge passes over on screen.
                vdSelection cutEdges = new vdSelection();
                cutEdges.SetUnRegisterDocument(cuttingEdge.Document);
                gPoints pnts = cuttingEdge.GetSamplePoints(0, 0.0);
                cuttingEdge.ECSMatrix.Transform(pnts);
                cuttingEdge.Document.World2ViewMatrix.Transform(pnts);
                // This selection can hold the cutting edge itself, which is why the loop below
                // skips it.
                cutEdges.Select(RenderSelect.SelectingMode.SelectLast, pnts);

                gPoint sidePoint = null;
                if (IsObjectUser(SidePoint))
                {
                    Prompt("Specify the side to Trim on:");
                    // Without a given side point, the action collects it interactively against the
                    // cutting edge and the items it crosses.
                    ActionUtility.ActionExTrim action = new ActionUtility.ActionExTrim(Document.ActiveLayOut, cuttingEdge, cutEdges);
                    Document.ActionAdd(action);
                    StatusCode retVal = Document.ActionWaitToFinish(action, true);
                    Prompt(null);
                    if (retVal != StatusCode.Success)
                        goto L0;
                    sidePoint = action.Value as gPoint;
                }
                else sidePoint = SidePoint as gPoint;
                if (sidePoint != null)
                {
                    // The count check comes before the undo group opens, so an empty selection
                    // raises the error event and leaves no group open.
                    if (cutEdges == null || cutEdges.Count < 1)
                        goto L0;
                    Document.UndoHistory.StoreUndoGroup(true, "ExTrim");

                    vdSelection newEntities = new vdSelection();
                    for (int i = 0; i < cutEdges.Count; i++)
                    {
                        vdCurve curveToBreak = cutEdges[i] as vdCurve;
                        // A curve is only split when the edge actually crosses it, using points on
                        // both operands; curves it misses are left as they are.
                        if (curveToBreak != null && !curveToBreak.Equals(cuttingEdge))
                        {
                            gPoints tmpIntersections = new gPoints();
                            bool wereIntersections = cuttingEdge.IntersectWith(curveToBreak, VdConstInters.VdIntOnBothOperands, tmpIntersections);
                            if (wereIntersections)
                            {
                                //ignore circles with 1 intersection point and closed ellipses when using with 1 intersectionpoint
                                if (curveToBreak is vdCircle && tmpIntersections.Count < 2)
                                    continue;
                                if ((curveToBreak is vdEllipse) && ((vdEllipse)curveToBreak).isClosed() && tmpIntersections.Count < 2)
                                    continue;

                                BreakCurveFromPoints(tmpIntersections, curveToBreak, newEntities,0);
                            }
                        }
                    }

                    // The sign of TestOffsetSide says which side of the edge a point lies on. A
                    // piece whose midpoint gives a product greater than zero is on the picked side
                    // and is discarded. For example, with val = 2 and newVal = 3 the piece is
                    // dropped; with newVal = -1 it is kept. A product of zero also keeps the
                    // piece.
                    double val = cuttingEdge.TestOffsetSide(sidePoint);
                    foreach (vdCurve curve in newEntities)
                    {
                        // Pieces that were split again later are flagged Deleted and must not
                        // reach the model.
                        if (curve.Deleted) continue;

                        // The piece's midpoint by length decides its side, so a piece is judged as
                        // a whole rather than by its end points.
                        double newVal = cuttingEdge.TestOffsetSide(curve.getPointAtDist(curve.Length() / 2.0));
                        if (val * newVal > 0) continue;
                        Document.Model.Entities.AddItem(curve);
                    }

                    Document.Redraw(false);

                    if (Document != null) Document.UndoHistory.StoreUndoGroup(false, "ExTrim");
                    if (Document != null) Document.RaiseActionEnd("ExTrim");
                    // Returns true even when every piece was on the discarded side, as long as
                    // some piece was produced.
                    return newEntities.Count > 0;
                }
               
            }

        L0:
            if (Document != null) Document.RaiseActionError("ExTrim");
            return false;
        }

        /// <summary>
        /// Recursively splits a curve at each intersection from intersectionIndex onward. Each
        /// split piece is tried only against later points, so no point splits the same chain twice.
        /// </summary>
        internal void BreakCurveFromPoints(gPoints tmpIntersections, vdCurve curve, vdSelection newEntities, int intersectionIndex)
        {
            for (int i = intersectionIndex; i < tmpIntersections.Count; i++)
            {
                // A curve flagged Deleted in an earlier pass was already replaced by its pieces,
                // so it is removed from the output instead.
                if (curve.Deleted)
                {
                    newEntities.RemoveItem(curve);
                    return;
                }

                gPoint int_point = tmpIntersections[i];
                vdSelection tmp = new vdSelection();
                bool wasIntersection = false;
                // Only these curve types can be split here; anything else, such as a polyhatch
                // boundary, stops the loop.
                if (!(curve is vdCircle || curve is vdEllipse || curve is vdPolyline || curve is vdArc || curve is vdLine || curve is vdRect))
                    break; //a polyhatch boundary
                wasIntersection = curve.Split(int_point, tmp);
                if (wasIntersection)
                {
                    //the curve was intersected the original curve was not added to this new output.
                    curve.Deleted = true;
                }
                else
                {
                    //the curve was not intersected the original curve was not added to the document
                    newEntities.AddItem(curve, true, vdSelection.AddItemCheck.Nochecking);
                }

                if (tmp.Count > 0)
                {
                    foreach (vdCurve curve1 in tmp)
                    {
                        this.BreakCurveFromPoints(tmpIntersections, curve1, newEntities, i + 1);
                        // Pieces from the last intersection are not split any further, so they are
                        // added directly.
                        if(i == (tmpIntersections.Count - 1))
                            newEntities.AddItem(curve1, true, vdSelection.AddItemCheck.Nochecking);
                    }
                }
            }
        }
        #endregion

        #region Find_OutBoundCurve
        /// <summary>
        /// Finds the outer boundary that encloses a specified selection set without specified space object.
        ///	In contrast of CmdBoundaryCreate wich creates boundaries as polylines. GetPerimeterPoint creates connected lines or polyarcs directly into database.
        ///	Borders of selected objects are used as a boundary as well as non selected object boundaries that prevents outside spreading of boundary.After creating all of those lines it calls Trim funtion.
        /// </summary>
        /// <param name="doc">Document to apply the action.</param>
        /// <returns>Returns true if function is successful, false otherwise.</returns>
        public static bool FindOutBoundCurveEx(MiviTro.Professional.vdObjects.vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            Vertexes pnts = action.Find_OutBoundCurve(null);
            if (pnts != null && pnts.Count > 0)
            {
                vdPolyline pline = new vdPolyline(doc);
                // Color index 0 and a heavy line weight make the result stand out from the
                // drawing.
                pline.PenColor.ColorIndex = 0;
                pline.LineWeight = VdConstLineWeight.LW_158;
                pline.VertexList = new Vertexes(pnts);
                doc.Model.Entities.AddItem(pline);
                doc.Redraw(true);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Finds the outer boundary that encloses a specified selection set without specified space object.
        ///	In contrast of CmdBoundaryCreate wich creates boundaries as polylines. GetPerimeterPoint creates connected lines or polyarcs directly into database.
        ///	Borders of selected objects are used as a boundary as well as non selected object boundaries that prevents outside spreading of boundary.After creating all of those lines it calls Trim funtion.
        /// </summary>
        /// <param name="SelSet">Specify SelSet to be examined.</param>
        /// <returns>Returns the outer boundary as a Vertexes object, null otherwise.</returns>
        public Vertexes Find_OutBoundCurve(object SelSet)
        {
            if (Document != null)
                if (Document.RaiseActionStart("FindOutBoundCurve")) return null;

            bool retVal = CmdSelect(SelSet);
            if (retVal)
            {
                Vertexes retPoints = null;
                // CmdSelect leaves its result in the named FENBEREL_PREVIOUS_SELSET selection, which
                // Add returns here.
                vdSelection sel = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
                if (sel != null && sel.Count > 0)
                {
                    vdEntities ent = new vdEntities(sel.ToArray());
                    BoundaryPoly.BoundaryPolyFlags flags = BoundaryPoly.BoundaryPolyFlags.Flat2d | BoundaryPoly.BoundaryPolyFlags.IgnoreHatchedEntities | BoundaryPoly.BoundaryPolyFlags.RemoveInlinePoints;
                    // Half a pixel at the current view scale is the tolerance for joining points.
                    // Pressing Escape aborts the calculation.
                    retPoints = BoundaryPoly.getOuterBoundaryPoly(Document, ent, ((MiviTro.Render.vdRender)Document.ActiveActionRender).PixelSize * 0.5, Keys.Escape, flags);
                    if (retPoints != null && retPoints.Count != 0)
                    {
                        if (Document != null) Document.RaiseActionEnd("FindOutBoundCurve");
                        return retPoints;
                    }
                }
            }
            if (Document != null) Document.RaiseActionError("FindOutBoundCurve");
            return null;
        }

        #endregion

        #region Find_InBoundCurve
        /// <summary>
        /// Finds the inner boundary that encloses a specified selection set without specified point.
        ///	Borders of selected objects are used as a boundary as well as non selected object boundaries that prevents outside spreading of boundary.After creating all of those lines it calls Trim funtion.
        /// </summary>
        /// <param name="doc">Document to apply the action.</param>
        /// <returns>Returns true if function is successful,false otherwise.</returns>
        public static bool FindInBoundCurveEx(MiviTro.Professional.vdObjects.vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            Vertexes pnts = action.Find_InBoundCurve(null, null);
            if (pnts != null && pnts.Count > 0)
            {
                vdPolyline pline = new vdPolyline(doc);
                pline.PenColor.ColorIndex = 0;
                pline.LineWeight = VdConstLineWeight.LW_158;
                pline.VertexList = new Vertexes(pnts);
                doc.Model.Entities.AddItem(pline);
                doc.Redraw(true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the inner boundary that encloses a specified selection set without specified point.
        ///	Borders of selected objects are used as a boundary as well as non selected object boundaries that prevents outside spreading of boundary.After creating all of those lines it calls Trim funtion.
        /// </summary>
        /// <param name="SelSet">Specify SelSet to be examined.</param>
        /// <param name="Point">Specify the point in the model space that determines the enclosed area used for the boundary calculation</param>
        /// <returns>Returns the inner boundary as a Vertexes object,null otherwise.</returns>
        public Vertexes Find_InBoundCurve(object SelSet, object Point)
        {
            if (Document != null)
                if (Document.RaiseActionStart("Find_InBoundCurve")) return null;

            bool retVal = CmdSelect(SelSet);
            if (retVal)
            {
                vdSelection sel = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
                gPoint Point_;
                if (IsObjectUser(Point))
                {
                    Prompt("Point:");
                    StatusCode res1 = Document.ActionUtility.getUserPoint(out Point_);
                    Prompt(null);
                    if (res1 != StatusCode.Success) goto L0;
                    // A picked point is in user coordinates, but boundary search works in world
                    // space; a point passed in by the caller is used as given.
                    Point_ = Document.User2WorldMatrix.Transform(Point_);
                }
                else
                {
                    Point_ = Point as gPoint;
                    if (Point_ == null) goto L0;
                }
                Vertexes retPoints = null;
                if (sel != null && sel.Count > 0)
                {
                    vdEntities ent = new vdEntities(sel.ToArray());
                    BoundaryPoly.BoundaryPolyFlags flags = BoundaryPoly.BoundaryPolyFlags.Flat2d | BoundaryPoly.BoundaryPolyFlags.IgnoreHatchedEntities | BoundaryPoly.BoundaryPolyFlags.RemoveInlinePoints;
                    retPoints = BoundaryPoly.getBoundaryPoly(Point_, Document, ent, ((MiviTro.Render.vdRender)Document.ActiveActionRender).PixelSize * 0.5, Keys.Escape, flags);
                    if (retPoints != null && retPoints.Count != 0)
                    {
                        if (Document != null) Document.RaiseActionEnd("Find_InBoundCurve");
                        return retPoints;
                    }
                }
            }

        L0:
            if (Document != null) Document.RaiseActionError("Find_InBoundCurve");
            return null;
        }
        #endregion

        #region SubstractCurvesFromPoly
        /// <summary>
        /// It Substracts curves/figures from main polyline or rect. i.e. like doing multiple boolean subtractions but only for polyline and curves/figures.
        /// </summary>
        /// <param name="doc">Document to apply the action.</param>
        /// <returns>Returns true if function is successful,false otherwise.</returns>
        public static bool CmdSubstractCurvesFromPolyEx(MiviTro.Professional.vdObjects.vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            return action.CmdSubstractCurvesFromPoly(null, null, true);
        }
        /// <summary>
        /// It Substracts curves/figures from main polyline or rect. i.e. like doing multiple boolean subtractions but only for polyline and curves/figures.
        /// </summary>
        /// <param name="MainFigure">The polyline or rect  that will be put the curves/figures on a side of the polyline or rect.</param>
        /// <param name="SubstractCurves">The curves/figures</param>
        /// <param name="MoveAfterOperation">if true the polyline will be repositioned on the user cs.</param>
        /// <returns>Returns true if function is successful,false otherwise.</returns>
        public bool CmdSubstractCurvesFromPoly(object MainFigure, object SubstractCurves, bool MoveAfterOperation)
        {
            if (Document != null)
                if (Document.RaiseActionStart("SubstractCurvesFromPoly")) return false;

            vdPolyline mainFig;
            if (IsObjectUser(MainFigure))
            {
                Prompt("Pick Polyline:");
                vdFigure fig;
                gPoint point;
                StatusCode retVal = Document.ActionUtility.getUserEntity(out fig, out point, vdDocument.LockLayerMethodEnum.EnableAll);
                Prompt(null);
                // The main figure is always a copy. A rect becomes a polyline, and a polyline is
                // cloned, so the picked entity itself is never changed and the result is added as
                // a new entity.
                if (retVal != StatusCode.Success || !(fig is vdPolyline || fig is vdRect)) goto L0;
                if (fig is vdRect)
                    mainFig = ((vdRect)fig).AsPolyline();
                else
                    mainFig =(vdPolyline)fig.Clone(Document);

            }
            else if (MainFigure is vdPolyline)
                mainFig = ((vdPolyline)MainFigure).Clone(Document) as vdPolyline;
            else if (MainFigure is vdRect)
                mainFig = ((vdRect)MainFigure).AsPolyline();
            else goto L0;

            if (mainFig != null)
            {
                bool retValue = CmdSelect(SubstractCurves);
                if (retValue)
                {
                    vdSelection sel = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
                    if (sel != null && sel.Count >= 1)
                    {
                        if (Document != null)
                            Document.UndoHistory.StoreUndoGroup(true, "SubstractCurvesFromPoly");
                        bool anyBoolResult = false;
                        bool boolResult = false;
                        foreach (vdFigure fig in sel)
                        {
                            if (fig == null || !(fig is vdCurve))
                                continue;
                            // Subtractions build on each other on the same copy; a curve that does
                            // not overlap simply returns false.
                            boolResult = mainFig.SubtractSimple((vdCurve)fig, Globals.DefaultPointEquality);
                            if (boolResult)
                                anyBoolResult = true;
                        }
                        if (anyBoolResult)
                        {
                            mainFig.Update();
                            mainFig.Invalidate();
                            // The result is added only if at least one subtraction succeeded.
                            // Otherwise the method still returns true, but nothing is added.
                            Document.ActionLayout.Entities.AddItem(mainFig);
                            if (Document != null)
                                Document.ActionDrawFigure(mainFig);


                            Box newbox = mainFig.BoundingBox;
                            gPoint newbcenter = newbox.MidPoint;
                            // CmdMove expects a user coordinate base point, so the world center of
                            // the bounding box is converted first.
                            newbcenter = Document.World2UserMatrix.Transform(newbcenter);
                            if (MoveAfterOperation)
                                CmdMove(mainFig, newbcenter, null);

                        }
                        if (Document != null)
                            Document.UndoHistory.StoreUndoGroup(false, "SubstractCurvesFromPoly");
                        if (Document != null)
                            Document.RaiseActionEnd("SubstractCurvesFromPoly");
                        return true;
                    }
                }
            }

        L0:
            if (Document != null)
                Document.RaiseActionError("SubstractCurvesFromPoly");
            return false;
        }
        #endregion

        #region CreatePolylineBulge
        /// <summary>
        /// Makes bulge on polyline with 3 cursor points.
        /// </summary>
        /// <param name="doc">Document to apply the action.</param>
        /// <returns>Returns true if function is successful,false otherwise.</returns>
        public static bool CmdCreatePolylineBulgeEx(MiviTro.Professional.vdObjects.vdDocument doc)
        {
            vdCommandAction action = new vdCommandAction(doc);
            return action.CmdCreatePolylineBulge(null, null, null, null);
        }
        /// <summary>
        /// Makes bulge on polyline with 3 points.
        /// </summary>
        /// <param name="Polyline">The polyline that will be bulged.</param>
        /// <param name="StartPoint">The starting point of the bulge.</param>
        /// <param name="EndPoint">The end point of the bulge.</param>
        /// <param name="MidPoint">A mid point where the bulge will go.</param>
        /// <returns>Returns true if function is successful,false otherwise.</returns>
        public bool CmdCreatePolylineBulge(object Polyline, object StartPoint, object EndPoint, object MidPoint)
        {
            if (Document != null)
                if (Document.RaiseActionStart("CmdCreatePolylineBulge")) return false;

            if (Document != null)
            {
                vdPolyline ln;
                if (IsObjectUser(Polyline))
                {
                    Prompt("Pick Polyline:");
                    vdFigure fig;
                    gPoint point;
                    StatusCode retVal = Document.ActionUtility.getUserEntity(out fig, out point, vdDocument.LockLayerMethodEnum.EnableAll);
                    Prompt(null);
                    if (retVal != StatusCode.Success || !(fig is vdPolyline)) goto L3;
                    ln = fig as vdPolyline;
                }
                else if (Polyline is vdPolyline)
                    ln = Polyline as vdPolyline;
                else goto L3;

                if (ln != null)
                {
                    gPoint start;
                    if (IsObjectUser(StartPoint))
                    {
                        Prompt("Select Start Point of Bulge:");
                        StatusCode retVal = Document.ActionUtility.getUserPoint(out start);
                        Prompt(null);
                        if (retVal != StatusCode.Success) goto L3;
                    }
                    else if (StartPoint is gPoint)
                        start = StartPoint as gPoint;
                    else goto L3;

                    if (start == null) goto L3;
                    // Every bulge point, whether picked or passed in, is treated as a user
                    // coordinate and converted to world.
                    start = Document.User2WorldMatrix.Transform(start);

                    gPoint end;
                    if (IsObjectUser(EndPoint))
                    {
                        Prompt("Select End Point of Bulge:");
                        StatusCode retVal = Document.ActionUtility.getUserPoint(out end);
                        Prompt(null);
                        if (retVal != StatusCode.Success) goto L3;
                    }
                    else if (EndPoint is gPoint)
                        end = EndPoint as gPoint;
                    else goto L3;

                    if (end == null) goto L3;
                    end = Document.User2WorldMatrix.Transform(end);

                    gPoint mid;
                    if (IsObjectUser(MidPoint))
                    {
                        Prompt("Select Mid Point of Bulge:");
                        StatusCode retVal = Document.ActionUtility.getUserPoint(out mid);
                        Prompt(null);
                        if (retVal != StatusCode.Success) goto L3;
                    }
                    else if (MidPoint is gPoint)
                        mid = MidPoint as gPoint;
                    else goto L3;

                    if (mid == null) goto L3;
                    mid = Document.User2WorldMatrix.Transform(mid);

                    if (Document != null)
                        Document.UndoHistory.StoreUndoGroup(true, "SubstractCurvesFromPoly");
                    // Invalidate comes before the change so the old shape is redrawn away.
                    ln.Invalidate();
                    
                    bool retVal1 = ln.CreateBulge(start, end, mid);
                    Document.ActionDrawFigure(ln);
                    if (Document != null)
                        Document.UndoHistory.StoreUndoGroup(false, "CmdCreatePolylineBulge");
                    if (Document != null)
                        Document.RaiseActionEnd("CmdCreatePolylineBulge");
                    return retVal1;

                }
            }

        L3:
            if (Document != null)
                Document.RaiseActionError("CmdCreatePolylineBulge");
            return false;
        }
        #endregion

        #region CreatePolylineAutoBulge
        /// <summary>
        /// Makes bulges with user pressed tolerance on short length polylines.
        /// </summary>
        /// <param name="doc">Document to apply the action.</param>
        /// <returns>Returns true if function is successful,false otherwise.</returns>
        public static bool CmdCreatePolylineAutoBulgeEx(MiviTro.Professional.vdObjects.vdDocument doc)
        {
            return new vdCommandAction(doc).CmdCreatePolylineAutoBulge(null, null);
        }

        /// <summary>
        /// Makes bulges with user pressed tolerance on short length polylines.
        /// </summary>
        /// <param name="Polyline">The polyline that will be bulged.</param>
        /// <param name="tolerance">The allowed distance threshhold.</param>
        /// <returns>Returns true if function is successful,false otherwise.</returns>
        public bool CmdCreatePolylineAutoBulge(object Polyline,object tolerance)
        {
            if (Document != null)
                if (Document.RaiseActionStart("CmdCreatePolylineAutoBulge")) return false;
            if (Document != null)
            {
                vdPolyline ln;
                if (IsObjectUser(Polyline))
                {
                    Prompt("Pick Polyline:");
                    vdFigure fig;
                    gPoint point;
                    StatusCode retVal = Document.ActionUtility.getUserEntity(out fig, out point, vdDocument.LockLayerMethodEnum.EnableAll);
                    Prompt(null);
                    if (retVal != StatusCode.Success || !(fig is vdPolyline)) goto L0;
                    ln = fig as vdPolyline;
                }
                else if (Polyline is vdPolyline)
                    ln = Polyline as vdPolyline;
                else goto L0;

                if (ln != null)
                {
                    double tol;
                    if (IsObjectUser(tolerance))
                    {
                        Prompt("Tolerance:");
                        object dbl = Document.ActionUtility.getUserDist(null);
                        Prompt(null);
                        // getUserDist returns an object; anything other than a double, for example
                        // a cancel, aborts the action.
                        if (!(dbl is double)) goto L0;
                        tol = (double)dbl;
                    }
                    else if (tolerance is double)
                        tol = (double)tolerance;
                    else goto L0;

                    if (Document != null)
                        Document.UndoHistory.StoreUndoGroup(true, "CmdCreatePolylineAutoBulge");
                    ln.Invalidate();
                    // AutoBulge returns a count; success means at least one bulge was made.
                    bool success = ln.AutoBulge(tol) > 0;
                    Document.ActionDrawFigure(ln);
                    if (Document != null)
                        Document.UndoHistory.StoreUndoGroup(false, "CmdCreatePolylineAutoBulge");
                    if (Document != null)
                        Document.RaiseActionEnd("CmdCreatePolylineAutoBulge");
                    return success;
                }
            }

        L0:
            if (Document != null)
                Document.RaiseActionError("CmdCreatePolylineAutoBulge");
            return false;
        }
        #endregion

        #region ActCompareCmd
        /// <summary>
        /// Compares two drawings. Change color of drawing2 to red and insert it on drawing1. It aslo shows detected change by cloud shape.
        /// </summary>
        /// <param name="doc">Document to apply the action.</param>
        public static void CmdCompareEx(MiviTro.Professional.vdObjects.vdDocument doc)
        {
            new vdCommandAction(doc).CmdCompare(null, null, true);
        }
        /// <summary>
        /// Compares two drawings. Change color of drawing2 to red and insert it on drawing1. It aslo shows detected change by cloud shape.
        /// </summary>
        /// <param name="Drawing1Path">File path of Drawing 1</param>
        /// <param name="Drawing2Path">File path of Drawing 2</param>
        /// <param name="navigate">True: navigates to fix point, False:doesnt navigate to fix point</param>
        public int CmdCompare(object Drawing1Path, object Drawing2Path,bool navigate)
        {
            if (Document != null)
                if (Document.RaiseActionStart("CmdCompare")) return -1;

            if (Document != null)
            {
                string drw1 = null;
                string drw2 = null;

                if (IsObjectUser(Drawing1Path))
                {
                    drw1 = Document.GetOpenFileNameDlg(0, "", 0) as string;
                    // A cancelled file dialog returns -1 without raising the action error event.
                    if (drw1 == null) return -1;
                }
                else
                    drw1 = (string)Drawing1Path;

                if (IsObjectUser(Drawing2Path))
                {
                    // The first chosen path is passed to the second dialog as its starting name.
                    drw2 = Document.GetOpenFileNameDlg(0, drw1, 0) as string;
                    if (drw2 == null) return -1;
                }
                else
                    drw2 = (string)Drawing2Path;
                
                string resDrw1 = null;
                string resDrw2 = null;

                // Both names must resolve to existing files through FindFile before either
                // document is opened.
                if (Document.FindFile(drw1, out resDrw1) && Document.FindFile(drw2, out resDrw2))
                {
                    MiviTro.Professional.vdObjects.vdDocument mDrawingDoc1 = new MiviTro.Professional.vdObjects.vdDocument(true);
                    MiviTro.Professional.vdObjects.vdDocument mDrawingDoc2 = new MiviTro.Professional.vdObjects.vdDocument(true);

                    // Both temporary documents report progress through the host's meter while they
                    // load. Their earlier meters are put back afterwards.
                    MiviTro.Professional.Utilities.ProgressMeter meter = mDrawingDoc1.InternalSetMeterProgress(Document.MeterProgress);
                    MiviTro.Professional.Utilities.ProgressMeter meter1 = mDrawingDoc2.InternalSetMeterProgress(Document.MeterProgress);
                    int rslt = -1;
                    if (mDrawingDoc1.Open(resDrw1) && mDrawingDoc2.Open(resDrw2))
                    {
                        rslt = CompareDocuments.comparedrawings(Document, mDrawingDoc1, mDrawingDoc2,navigate);
                    }

                    mDrawingDoc1.InternalSetMeterProgress(meter);
                    mDrawingDoc2.InternalSetMeterProgress(meter1);

                    // A negative result from the comparison counts as failure.
                    if (rslt >= 0)
                    {
                        Document.Redraw(false);
                        Document.RaiseActionEnd("CmdCompare");
                        return rslt;
                    }
                }
            }
            if (Document != null)
                Document.RaiseActionError("CmdCompare");
            return -1;
        }
        private static int crvres = 24;
        #endregion

    }
}

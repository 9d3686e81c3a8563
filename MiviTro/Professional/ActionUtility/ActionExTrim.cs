/*
 * Previews which pieces of the selected curves remain on the cursor's side of a trimming curve.
 * Each cursor move projects the cursor onto the trimming curve's plane, records which side of the
 * curve it lies on, and sets a flag when that side changes. When the flag is set, the next draw
 * intersects every other selected curve with the trimming curve, splits a clone at those points,
 * and caches the pieces whose midpoints lie on the cursor's side. Every draw then paints the
 * cached pieces with a thick red pen.
 */
using System;
using System.Linq;
using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Generics;
using MiviTro.Actions;
using MiviTro.WinMessages;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdCollections;
using MiviTro.DrawElements;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Constants;

namespace MiviTro.Professional.ActionUtility
{
    internal class ActionExTrim:ActionGetPoint
    {
        vdCurve mTrimFigure = null;
        vdLayout mlayout = null;
        double mPrevSide = 0.0;
        double mSide = 0.0;
        bool changed = false;
        vdSelection mTrimSel=null;
        vdCurves curves = null;

        public ActionExTrim(vdLayout layout, vdCurve OffsetFigure, vdSelection TrimSel)
        {
            this.ValueTypeProp |= valueType.Numeric;
            this.ValuePointCS = ValuePointCoordinateSystem.ECS;

            mTrimFigure = OffsetFigure;
            mlayout = layout;
            mTrimSel = TrimSel;
        }

        /// <summary>
        /// Splits the curve at each intersection from intersectionIndex onward, recursing into
        /// every piece with the next index so pieces are cut at all later points. Curves that fail
        /// to split, and pieces produced at the last index, are collected in newEntities.
        /// </summary>
        internal void BreakCurveFromPoints(gPoints tmpIntersections, vdCurve curve,
            vdSelection newEntities, int intersectionIndex)
        {
            for (int i = intersectionIndex; i < tmpIntersections.Count; i++)
            {
                // After a split marks this curve deleted, the next iteration lands here, drops it
                // from the results and stops.
                if (curve.Deleted) 
                {
                    newEntities.RemoveItem(curve);
                    return;
                }
                gPoint pt = tmpIntersections[i];
                vdSelection newEnts = new vdSelection();
                bool splitted = false;

                // Any other curve type ends the loop without being added to the results.
                if (curve is vdCircle || curve is vdEllipse 
                    || curve is vdPolyline || curve is vdArc || curve is vdLine || curve is vdRect)
                    splitted = curve.Split(pt, newEnts);
                else
                    break;

                if (splitted)
                    curve.Deleted = true;
                else
                    newEntities.AddItem(curve, true, vdSelection.AddItemCheck.Nochecking);

                if (newEnts.Count > 0)
                    foreach (vdCurve c in newEnts)
                    {
                        BreakCurveFromPoints(tmpIntersections, c, newEntities, i + 1);
                        c.Update();
                        if (i == tmpIntersections.Count - 1)
                            newEntities.AddItem(c, true, vdSelection.AddItemCheck.Nochecking);

                    }
            }
        }
        private void DrawFigs()
        {
            if (changed)
            {
                curves = new vdCurves();

                // With nothing selected the method returns before drawing.
                if (mTrimSel == null || mTrimSel.Count < 1)
                    return;

                vdSelection tmpcurves = new vdSelection();
                vdSelection tmpentities = new vdSelection();

                for (int i = 0; i < mTrimSel.Count; i++)
                {
                    vdCurve curve = mTrimSel[i] as vdCurve;

                    if (curve != null && !(curve.Equals(mTrimFigure)))
                    {
                        gPoints intersections = new gPoints();

                        bool intersectionsFound = mTrimFigure.IntersectWith(curve, VdConstInters.VdIntOnBothOperands, intersections);
                        if (intersectionsFound == true)
                        {
                            // Circles, and closed ellipses, are split only when they are met at
                            // two or more points.
                            if (((curve is vdCircle) && (intersections.Count < 2)) ||
                                ((curve is vdEllipse) && ((vdEllipse)curve).isClosed() && (intersections.Count < 2)))
                            { }
                            else
                            {   BreakCurveFromPoints(intersections, (vdCurve)curve.Clone(mlayout.Document), tmpcurves, 0);  }
                        }
                    }
                }


                foreach (vdCurve tmp in tmpcurves)
                    if (tmp.Deleted == false)
                    {
                        // Pieces are classified by their midpoint. mPrevSide holds the negated
                        // cursor side, so a positive product means the piece lies opposite the
                        // cursor and is skipped. For example, cursor side 1 gives mPrevSide -1: a
                        // piece with side -1 gives a product of 1 and is skipped, while a piece
                        // with side 1 gives -1 and is kept.
                        double side = mTrimFigure.TestOffsetSide(tmp.getPointAtDist(tmp.Length() / 2));
                        if (mPrevSide * side > 0)
                            continue;
                        curves.AddItem(tmp);
                    }
            }

            vdGdiPenStyle orignPenStyle = mTrimFigure.GetRenderPenStyle(Render);
            double paintwidth = orignPenStyle.GetPixelWidth(Render) / Render.DpiY * 25.4 * 100;

            vdGdiPenStyle pen = new vdGdiPenStyle(Color.Red, 100);
            pen.SetLwWidth(paintwidth + 150);
            Render.LockPenStyle = pen;

            // Without a side change, the pieces cached by the last rebuild are redrawn.
            foreach (vdCurve tmp in curves)
                if (tmp.Deleted == false)
                    tmp.Draw(this.Render);
            Render.LockPenStyle = null;
        }
        protected override void PureDraw()
        {
            base.PureDraw();
            DrawFigs();
        }
        protected override void OnPositionChanged(gPoint newPosition)
        {
            gPoint tmpPt = mlayout.Document.User2WorldMatrix.Transform(newPosition);
            
            Matrix ecsMatrix = mTrimFigure.ECSMatrix;
            Matrix invertMatrix = ecsMatrix.GetInvertion();
            // The cursor is moved into the trimming curve's ECS, flattened to z 0 and moved back,
            // so the side test uses its projection onto the curve's plane.
            gPoint realEPt = vdLayout.WorldToRealECSPoint(tmpPt, invertMatrix);
            realEPt.z = 0;
            tmpPt=ecsMatrix.Transform(realEPt);


            mSide = mTrimFigure.TestOffsetSide(tmpPt);
            // The same sign as the stored negated side means the cursor crossed to the other
            // side, so the pieces are rebuilt; the first move (mPrevSide 0) always forces a rebuild.
            if (mSide * mPrevSide > 0)
                changed = true;
            else
                changed = false;
            if (mPrevSide == 0)
                changed = true;
            // The side is stored negated, so the product tests here and in DrawFigs are positive
            // exactly when the two signs being compared differ.
            mPrevSide = -mSide;
        }
    }
}

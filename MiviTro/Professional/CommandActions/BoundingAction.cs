/*
 * Keeps a moving selection on or inside a region that it follows. ActionCreate turns the follow
 * target into a region (a picked entity, a point list, a vertex list or a curve) and records the
 * selection's outline, turning a single insert's box with the insert's rotation. FixBoundPoint is
 * then called with each cursor point. It moves the outline by the action's current matrix and
 * snaps the point to the nearest point on the region. In inside mode it also pushes the outline
 * back within the region. Unless going off screen is allowed, it can give up and return the cursor
 * point.
 */
using System.Collections.Generic;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Actions;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.CommandActions
{
    /// <summary>
    /// Keeps the objects of a moving action on or inside a bounding region, according to the follow mode.
    /// </summary>
    internal class BoundingAction
    {
        /// <summary>
        /// mBoundCheck is null in free movement or when no target could be sampled, and then
        /// FixBoundPoint returns its input unchanged; mObjectBox is the untransformed outline of
        /// the selection.
        /// </summary>
        Region mBoundCheck, mObjectBox;
        FollowMode mBoundMode;
        IBaseActionMatrix mAction;
        /// <summary>
        /// When true, FixBoundPoint skips the reference-point shift.
        /// </summary>
        bool mIsMovingSingleInsert;

        /// <summary>
        /// Private constructor.
        /// </summary>
        private BoundingAction(Region BoundRegion, Region selectionBox, FollowMode flag, IBaseActionMatrix action)
        {
            mBoundMode = flag;
            mBoundCheck = BoundRegion;
            // Clockwise order is what getIntersectionsOffset relies on to know which side of each
            // segment is outside.
            if (mBoundCheck != null)
                mBoundCheck.MakeClockWise();
            mObjectBox = selectionBox;
            mAction = action;
        }

        /// <summary>
        /// Creates a BoundingObject according to user input.
        /// </summary>
        public static BoundingAction ActionCreate(string prompt, FollowMode followMode, object FollowTarget, vdDocument document, IBaseActionMatrix action, vdSelection Source)
        {
            Region BoundingRegion = null;
            // FreeMovement leaves BoundingRegion null, so no bounding is ever applied.
            if (followMode != FollowMode.FreeMovement)
            {
                gPoints _samplePoints = null;
                vdCurve _followEntity = null;
                //Falls back for user entity selection if target is null.
                if ((FollowTarget == null) || ((FollowTarget is string) && (string.Compare((string)FollowTarget, "user", true) == 0)))
                {
                    vdFigure _fig = null;
                    gPoint _pick = null;
                    document.Prompt(prompt);
                    StatusCode _status = document.ActionUtility.getUserEntity(out _fig, out _pick);
                    document.Prompt(null);
                    _followEntity = _fig as vdCurve;
                    if (_followEntity != null)
                    {
                        _samplePoints = _followEntity.GetSamplePoints(0, 0.0);
                        // Sample points come in the curve's own coordinates and are moved to world
                        // coordinates by its ECS matrix.
                        _followEntity.ECSMatrix.Transform(_samplePoints);
                    }
                }
                else if (FollowTarget is gPoints)
                {
                    // Copied into a new list so the region does not share the caller's point list.
                    _samplePoints = new gPoints();
                    _samplePoints.AddRange(FollowTarget as gPoints);
                }
                else if (FollowTarget is Vertexes)
                {
                    vdPolyline pl = new vdPolyline();
                    pl.SetUnRegisterDocument(document);
                    pl.setDocumentDefaults();
                    pl.VertexList = FollowTarget as Vertexes;
                    Box _cBox = pl.VertexList.GetBox();
                    // The sampling tolerance follows the vertex box size: a box 10 units high
                    // gives 10 / 2000 = 0.005.
                    _samplePoints = pl.GetBulgeSamplePoints(500, _cBox.Height / 2000);
                }
                else if (FollowTarget is vdCurve)
                {
                    _followEntity = FollowTarget as vdCurve;
                    _samplePoints = _followEntity.GetSamplePoints(0, 0.0);
                    _followEntity.ECSMatrix.Transform(_samplePoints);
                }
                //If we have acquired sempling points generate a region.
                if (_samplePoints != null)
                    BoundingRegion = new Region(_samplePoints);
            }
            bool insertMoving = false;
            double frotation = 0.0;
            MiviTro.Render.Region regionBox;
            // For a lone insert the box is taken with rotation zeroed, then turned about the
            // insertion point by the real rotation. This gives a close rotated rectangle instead
            // of the larger axis-aligned box of the rotated shape. The rotation is restored before
            // the box is turned, so the insert is left as it was.
            if ((Source.Count == 1) && (Source[0] is vdInsert))
            {
                gPoint ipt = new gPoint(((vdInsert)Source[0]).InsertionPoint);
                frotation = ((vdInsert)Source[0]).Rotation;
                ((vdInsert)Source[0]).Rotation = 0.0;
                ((vdInsert)Source[0]).Update();
                regionBox = new MiviTro.Render.Region(Source.GetBoundingBox());
                ((vdInsert)Source[0]).Rotation = frotation;
                ((vdInsert)Source[0]).Update();
                MiviTro.Geometry.Matrix mtx = new Matrix();
                mtx.TranslateMatrix(ipt * -1.0);
                mtx.RotateZMatrix(frotation);
                mtx.TranslateMatrix(ipt);
                regionBox.TransformBy(mtx);
                insertMoving = true;
            }
            else
                regionBox = new MiviTro.Render.Region(Source.GetBoundingBox());

            //Now we have a bounding action for so far.
            BoundingAction retAct = new BoundingAction(BoundingRegion, regionBox, followMode, action);
            retAct.mIsMovingSingleInsert = insertMoving;
            return retAct;
        }

        /// <summary>
        /// Gets the intersections of our objects region to our bounding object.
        /// </summary>
        gPoint getIntersectionsOffset(Region selectionRegion)
        {
            gPoint retOff = new gPoint();
            vdArray<Region.SegmentPoint> data = mBoundCheck.IntersectWith(selectionRegion);
            // With no crossings, each axis is shifted to fit the region's extents, lower edge
            // tested first. For example, a selection bottom at -3 against a bound bottom at 0
            // gives an offset y of 3.
            if (data.Count == 0)
            {
                //Test nearest point allowing us to move the object aligned to our bounding. Check x and the y coordinate.
                Box _bounding = mBoundCheck.GetBox();
                Box _selectionBox = selectionRegion.GetBox();
                if (_selectionBox.Min.y < _bounding.Min.y)
                {
                    retOff.y = _bounding.Min.y - _selectionBox.Min.y;
                }
                else if (_selectionBox.Max.y > _bounding.Max.y)
                {
                    retOff.y = _bounding.Max.y - _selectionBox.Max.y;
                }
                if (_selectionBox.Min.x < _bounding.Min.x)
                {
                    retOff.x = _bounding.Min.x - _selectionBox.Min.x;
                }
                else if (_selectionBox.Max.x > _bounding.Max.x)
                {
                    retOff.x = _bounding.Max.x - _selectionBox.Max.x;
                }
            }
            else
            {
                Matrix mtx = new Matrix();
                // Each segment i runs from point i to i + 1; only the first crossing reported for
                // that segment is used, then the loop moves to the next segment.
                for (int i = 0; i < mBoundCheck.Points.Count - 1; i++)
                {
                    foreach (Region.SegmentPoint p in data)
                    {
                        //Move our object to point and align it with current segment.
                        if (p.SegmentId == i)
                        {
                            // A copy is moved by the offset found so far, so offsets from earlier
                            // segments add up.
                            Region fromTest = new Region(selectionRegion);
                            mtx.IdentityMatrix();
                            mtx.TranslateMatrix(retOff); //apply the offset found so far
                            mtx.TranslateMatrix(mBoundCheck.Points[i] * -1.0);
                            double fang = mBoundCheck.Points[i].GetAngle(mBoundCheck.Points[i + 1]);
                            // After this the segment lies on the positive x axis from the origin.
                            // Positive y is then to its left, which is outside the clockwise
                            // region.
                            mtx.RotateZMatrix(fang * -1.0);
                            fromTest.TransformBy(mtx);
                            Box offset = fromTest.GetBox();
                            if (offset.Max.y > 0.0)
                            {
                                // Moves back by the overshoot along the side opposite the
                                // segment's left normal, so the outline's highest point lands on
                                // the segment line.
                                gPoint _shift = new gPoint().Polar(fang + 1.5707963267948, -offset.Max.y);
                                retOff.x += _shift.x;
                                retOff.y += _shift.y;
                            }
                            break;
                        }

                    }
                }
            }

            return retOff;
        }

        /// <summary>
        /// Returns the point fixed to the bounding region according to the follow mode, the passed point and the object box.
        /// When the action uses a reference point the object box is shifted by that reference point.
        /// </summary>
        public gPoint FixBoundPoint(gPoint pt)
        {
            if (mBoundCheck == null)
                return pt;
            // Only LockOnRegionPoints or LockInsideRegionBounding turn on snapping; with neither,
            // the point passes through.
            if (!(((mBoundMode & MiviTro.Professional.CommandActions.FollowMode.LockOnRegionPoints) == MiviTro.Professional.CommandActions.FollowMode.LockOnRegionPoints) ||
                ((mBoundMode & MiviTro.Professional.CommandActions.FollowMode.LockInsideRegionBounding) == MiviTro.Professional.CommandActions.FollowMode.LockInsideRegionBounding)))
                return pt;

            Region _oBoxToTest = new Region(mObjectBox);
            // The outline is tested where the action currently places it, not at its original
            // position.
            Matrix mtx = mAction.GetMatrix();
            _oBoxToTest.TransformBy(mtx);
            //inside test.
            if (((mBoundMode & MiviTro.Professional.CommandActions.FollowMode.LockInsideRegionBounding) == MiviTro.Professional.CommandActions.FollowMode.LockInsideRegionBounding))
            {
                // An outline already wholly inside a closed region needs no change.
                if (mBoundCheck.IsClosed && mBoundCheck.IsRegionInside(_oBoxToTest))
                    return pt;
            }
            // Snaps to the nearest point on the region.
            gPoint movPoint = mBoundCheck.getClosestPointTo(pt, true);
            if (!mIsMovingSingleInsert)
            {
                gPoint frfOff = new gPoint();
                // With a reference point, the snapped point is shifted by the vector from the
                // outline's lower-left corner to that reference point. For example, reference
                // (5,5) and corner (2,3) give a shift of (3,2).
                if(((mAction.ValueTypeProp & BaseAction.valueType.ReferencePoint) == BaseAction.valueType.ReferencePoint))
                {
                    MiviTro.Geometry.Box pd=mObjectBox.GetBox();
                    frfOff = mAction.ReferencePoint-new gPoint(pd.Min.x,pd.Min.y);
                } 
                movPoint += frfOff;
            }
            mtx = new Matrix();
            // The outline is moved by the same amount as the point, so the next tests see where
            // the snap would put it.
            mtx.TranslateMatrix(movPoint - pt);
            _oBoxToTest.TransformBy(mtx);
            //inside test
            if (((mBoundMode & MiviTro.Professional.CommandActions.FollowMode.LockInsideRegionBounding) == MiviTro.Professional.CommandActions.FollowMode.LockInsideRegionBounding))
            {
                // In inside mode on a closed region, the push from getIntersectionsOffset is added
                // to the point. The outline itself is not moved by that push.
                if (mBoundCheck.IsClosed)
                    movPoint += getIntersectionsOffset(_oBoxToTest);
            }

            if (!((mBoundMode & MiviTro.Professional.CommandActions.FollowMode.AllowLockOutSideScreen) == MiviTro.Professional.CommandActions.FollowMode.AllowLockOutSideScreen))
            {
                // Unless AllowLockOutSideScreen is set, the render's IsBoundaryClip test on the
                // moved outline's box decides the result: if it fails, the snap is dropped and the
                // cursor point is returned.
                if (!mAction.GetRender().IsBoundaryClip(_oBoxToTest.GetBox()))
                    movPoint = pt;
            }

            return movPoint;
        }




    }
}

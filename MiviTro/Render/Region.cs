/*
 * Represents a region as an ordered point list, read as consecutive segments, and answers
 * geometric queries against it. The queries cover segment intersections, containment of points,
 * boxes and other regions, the nearest boundary point, and winding order. Containment goes through
 * the gPoints point-in-polygon test, and intersections use Globals.IntersectionLL2D filtered by
 * Globals.PointOnLine. The list is edited in place by TransformBy and the winding methods.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Serialize;
using System.Xml.Serialization;


namespace MiviTro.Render
{
    public class Region: BaseObject
    {
        /// <summary>
        /// Ordered vertex list. Segment i runs from mPoints[i] to mPoints[i+1], so a region with
        /// fewer than two points has no segments.
        /// </summary>
        gPoints mPoints;
        public gPoints Points { get { return mPoints; }}
        public Region()
        {
            mPoints = new gPoints();
        }
        public Region(gPoints points)
        {
            // Keeps a reference to the caller's collection rather than copying it, so later edits
            // by either side affect both; null becomes an empty list.
            mPoints = points;
            if (mPoints == null)
                mPoints = new gPoints();
        }
        public Region(Region source)
        {
            mPoints = new gPoints();
            // A new list is created, so adding to or removing from either region's list does not
            // affect the other.
            mPoints.AddRange(source.mPoints);
        }
        public Region(Box box)
        {
            // Builds a closed five-point ring that repeats the first corner, so the loop over
            // consecutive pairs also covers the closing edge. A null or non-normal box yields an
            // empty region.
            if (box != null && box.IsNormal)
            {
                mPoints = new gPoints();
                mPoints.Add(new gPoint(box.Min));
                mPoints.Add(new gPoint(box.Max.x, box.Min.y));
                mPoints.Add(new gPoint(box.Max.x, box.Max.y));
                mPoints.Add(new gPoint(box.Min.x, box.Max.y));
                mPoints.Add(new gPoint(box.Min));
            }
            else
                mPoints = new gPoints();
        }
        public void TransformBy(Matrix xform)
        {
            // Applies the matrix to the stored point list itself; no copy is made.
            xform.Transform(mPoints);
        }
        /// <summary>
        /// An intersection point paired with the index of the segment of this region on which it
        /// was found.
        /// </summary>
        public class SegmentPoint
        {
            gPoint mPt;
            int mSegmentId = -1;
            public SegmentPoint(gPoint pt, int segmentId)
            {
                mPt = pt;
                mSegmentId = segmentId;
            }
            public gPoint Point { get { return mPt; } }
            public int SegmentId { get { return mSegmentId; } }
        }
        /// <summary>
        /// Tests every segment of this region against every segment of rgn. Each reported point
        /// lies on both segments and is tagged with this region's segment index.
        /// </summary>
        public vdArray<SegmentPoint> IntersectWith(Region rgn)
        {
            int ret = 0;
            vdArray<SegmentPoint> retPts = new vdArray<SegmentPoint>();
            gPoint pt = new gPoint();
            for (int i = 0; i < mPoints.Count - 1; i++)
            {
                for (int j = 0; j < rgn.mPoints.Count - 1; j++)
                {
                    ret = Globals.IntersectionLL2D(mPoints[i], mPoints[i + 1], rgn.mPoints[j], rgn.mPoints[j + 1], pt);
                    // A return of 0 from IntersectionLL2D is treated as no intersection.
                    if (ret == 0)
                        continue;
                    if (!Globals.PointOnLine(mPoints[i], mPoints[i + 1], pt))
                        continue;
                    if (!Globals.PointOnLine(rgn.mPoints[j], rgn.mPoints[j + 1], pt))
                        continue;
                    // pt is reused across iterations, so it is copied before being stored.
                    retPts.AddItem(new SegmentPoint(new gPoint(pt), i));
                }
            }
            return retPts;
        }
        public bool IsPointInside(gPoint pt)
        {
            return mPoints.IsPointInside(pt);
        }
        public bool IsRegionInside(Region rgn)
        {
            // The result is decided from rgn's vertices alone.
            return IsPointsInside(rgn.Points);
        }
        public bool IsBoxInside(Box box)
        {
            // The closed ring of box corners; each corner must pass the point-in-region test.
            gPoints pts = new gPoints();
            pts.Add(new gPoint(box.Min.x, box.Min.y));
            pts.Add(new gPoint(box.Max.x, box.Min.y));
            pts.Add(new gPoint(box.Max.x, box.Max.y));
            pts.Add(new gPoint(box.Min.x, box.Max.y));
            pts.Add(new gPoint(box.Min.x, box.Min.y));

            return IsPointsInside(pts);
        }
        public bool IsPointsInside(gPoints points)
        {
            // Stops at the first point outside; an empty collection returns true.
            foreach (gPoint pt in points)
            {
                if (!IsPointInside(pt))
                    return false;
            }
            return true;
        }
        public bool IsLineInside(gPoint p1, gPoint p2)
        {
            // The result is decided from the two endpoints alone.
            return IsPointInside(p1) && IsPointInside(p2);
        }
        public bool IsLineIntersect(gPoint p1, gPoint p2)
        {
            gPoint pt = new gPoint();
            bool ret = false;
            for (int i = 0; i < mPoints.Count - 1; i++)
            {
                // A candidate counts only if IntersectionLL2D finds a point and that point lies on
                // both the given segment and the region edge.
                ret = Globals.IntersectionLL2D(p1, p2, mPoints[i], mPoints[i + 1], pt) > 0;
                if (ret)
                    ret = Globals.PointOnLine(p1, p2, pt) && Globals.PointOnLine(mPoints[i], mPoints[i + 1], pt);
                if (ret)
                    return true;
            }
            return false;
        }
        public bool IsPointsIntersect(gPoints points)
        {
            // Treats points as a polyline and returns true at the first of its segments that
            // crosses a region edge.
            for (int i = 0; i < points.Count - 1; i++)
            {
                if (IsLineIntersect(points[i], points[i+1]))
                    return true;
            }
            return false;
        }
        public gPoint getClosestPointTo(gPoint givenPoint, bool use2dMethod)
        {
            // Returns null when the region has fewer than two points, since the loop then runs
            // zero times.
            if (mPoints == null)
                return null;
            gPoint ret = null;
            gPoint pt;
            for (int i = 0; i < mPoints.Count - 1; i++)
            {
                pt = Globals.LineNearestTo(mPoints[i], mPoints[i + 1], givenPoint, true, use2dMethod);
                if (ret != null)
                {
                    if (use2dMethod)
                    {
                        // On a tie the earlier segment's point is kept, because an equal distance
                        // skips the update.
                        if (pt.Distance2D(givenPoint) >= ret.Distance2D(givenPoint))
                            continue;
                    }
                    else 
                    {
                        if (pt.Distance3D(givenPoint) >= ret.Distance3D(givenPoint))
                            continue;
                    }
                }
                ret = pt;
            }
            return ret;
        }
        public Box GetBox()
        {
            return mPoints.GetBox();
        }
        public bool IsClosed
        {
            get
            {
                return mPoints.IsClosed();
            }
        }
        public void MakeClockWise()
        {
            // Reverses the point order in place only when the winding does not already match the
            // requested direction; MakeCounterClockWise mirrors this.
            if (!mPoints.IsClockWise())
                mPoints.Reverse();
        }
        public void MakeCounterClockWise()
        {
            if (mPoints.IsClockWise())
                mPoints.Reverse();
        }
    }
}

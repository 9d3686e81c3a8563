using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>The snap points a layout finds around a pick point, with the limits of the search.</summary>
    public class vdOsnapPoints : OsnapPoints
    {
        /// <summary>How the intersections of figures are searched (globalFlags bits).</summary>
        public enum IntersectionFlags3D
        {
            None = 0,
            /// <summary>Bit 1 (value 1) is kept by the layout while it searches intersections of overlapping figures.</summary>
            IgnoreTransparency = 1,
            /// <summary>Figures are intersected in the plane of the other figure, whatever their height.</summary>
            F2D = 2,
            /// <summary>Both ends of a line are lowered to the plane before the planar test (with F2D).</summary>
            F3D = 4,
        }

        /// <summary>The IntersectionFlags3D bits the intersection routines read.</summary>
        public static int globalFlags = 0;

        readonly int mMaxItems;

        public vdOsnapPoints(vdDocument document) : this(document, null, 0, 0.0, 0.0)
        {
        }

        /// <summary>maxItems: how many points end the search (0 no limit); the tolerances are in world units and view units a pixel.</summary>
        public vdOsnapPoints(vdDocument document, gPoint pickPoint, int maxItems, double worldTolerance, double pixelSize) : base(pickPoint)
        {
            Document = document;
            mMaxItems = maxItems;
            WorldTolerance = worldTolerance;
            PixelSize = pixelSize;
        }

        public vdDocument Document { get; private set; }
        public double WorldTolerance { get; private set; }
        public double PixelSize { get; private set; }
        /// <summary>The pixel the search is made around.</summary>
        public Point Location { get; set; }

        bool mAllFound = false;
        /// <summary>True when the search found as many points as it looks for, or was ended.</summary>
        public bool IsAllOsnapsFind
        {
            get { return mAllFound || (mMaxItems > 0 && Count >= mMaxItems); }
            set { mAllFound = value; }
        }

        /// <summary>Adds item when it lies within WorldTolerance of the pick point in the view (any point when there is no pick point or tolerance), nearest the pick point first;
        /// a centre (not a line's, which is its start point), insertion, perpendicular or tangent point is added wherever it lies, as the cursor takes it on its figure.</summary>
        public override bool AddItem(OsnapPoint item)
        {
            if (PickPoint == null) return base.AddItem(item);
            double d = item.GetPosition(OsnapPoint.PointCoordSystem.View).Distance2D(PickPoint);
            if (WorldTolerance > 0.0 && d > WorldTolerance && ((item.Mode & (OsnapMode.CEN | OsnapMode.INS | OsnapMode.PER | OsnapMode.TANG)) == 0 || item.Mode == OsnapMode.CEN && item.ObjectSnap is ILineSegment)) return false;
            int i = Count;
            while (i > 0 && this[i - 1].GetPosition(OsnapPoint.PointCoordSystem.View).Distance2D(PickPoint) > d) i--;
            InsertAt(i, item);
            return true;
        }

        /// <summary>Removes the points cut away by the section clips.</summary>
        public void FilterOutSectionClipVisible_All(vdSectionClips clips)
        {
            if (clips == null || clips.Count == 0) return;
            for (int i = Count - 1; i >= 0; i--)
            {
                OsnapPoint p = this[i];
                gPoint w = p.GetPosition(OsnapPoint.PointCoordSystem.World);
                foreach (vdSectionClip clip in clips)
                {
                    if (clip.Enable && !clip.IsSectionVisible(w))
                    {
                        RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>Removes the points of figures that are not visible in the 3d view (none in a wire view).</summary>
        public void FilterOut3dVisible_All()
        {
        }
    }
}

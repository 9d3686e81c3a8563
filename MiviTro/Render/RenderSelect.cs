using System;
using System.Collections.Generic;
using MiviTro.Generics;
using MiviTro.Geometry;

namespace MiviTro.Render
{
    /// <summary>
    /// The pick renderer: the items drawn through it are not painted but tested, in pixels,
    /// against a selecting area (a pick point, a window, a crossing polygon or a fence); Finish
    /// leaves the items hit in SelectedObjects.
    /// </summary>
    public partial class RenderSelect : vdRender
    {
        /// <summary>
        /// How the selecting area takes the items: the points are view coordinates.
        /// </summary>
        public enum SelectingMode
        {
            /// <summary>One point: the items drawn within the pick size of it.</summary>
            Pick = 0,
            /// <summary>A polygon (or the 4 corners of a rectangle): the items drawn wholly inside.</summary>
            WINDOW = 1,
            /// <summary>A polygon (or the 4 corners of a rectangle): the items drawn inside or across its border.</summary>
            CROSSINGWINDOW = 2,
            /// <summary>An open polyline: the items it crosses.</summary>
            FENCEPOINT = 3,
            /// <summary>Every item drawn.</summary>
            ALL = 4,
            /// <summary>The item drawn last.</summary>
            SelectLast = 5,
            // other names callers use for the same modes
            WINDOWPOINT = WINDOW, Window = WINDOW, WindowSelection = WINDOW, PolygonSelect = WINDOW,
            CROSSPOINT = CROSSINGWINDOW, CrossingSelection = CROSSINGWINDOW, CrossingSelect = CROSSINGWINDOW,
            POLYLINE = FENCEPOINT, FencePolygonSelect = FENCEPOINT,
            SelectAll = ALL, vdSelectAll = ALL,
        }

        /// <summary>
        /// One level of the figures being drawn when an item was hit: the figure and the matrix
        /// from its coordinates to view.
        /// </summary>
        public class FigureStackItem
        {
            public object mFigure;
            public Matrix mMatrix;
            public FigureStackItem(object figure, Matrix matrix)
            {
                mFigure = figure;
                mMatrix = new Matrix(matrix);
            }
        }

        class HitState
        {
            public object obj;
            public Matrix mat;
            public Stack<FigureStackItem> stack;
            public int segment = -1;
            public bool anyIn, anyOut, cross, picked;
            public vdArray<RenterSelectObject.SEGMENT_ID> segments;
            public double dist = float.MaxValue;
            public double faceZ = double.MinValue;
        }

        SelectingMode mMode = SelectingMode.Pick;
        PickEntityMode mPickMode = PickEntityMode.Auto;
        vdglTypes.ScanFlag mScanFlag = vdglTypes.ScanFlag.NoMode;
        gPoints mViewPolygon = new gPoints();
        gPoints mPixelPolygon = new gPoints();
        bool mStarted = false;
        int mPickSize = 10;
        object mCurrentSender = null;
        Stack<FigureStackItem> mFigureStack = new Stack<FigureStackItem>();
        Dictionary<object, HitState> mHits = new Dictionary<object, HitState>();
        List<HitState> mHitOrder = new List<HitState>();
        RenterSelectObjectArray mSelectedObjects;

        public RenderSelect(vdRender OriginalRender)
            : base(OriginalRender)
        {
            mSelectedObjects = NewArray();
        }

        RenterSelectObjectArray NewArray()
        {
            RenterSelectObjectArray a = new RenterSelectObjectArray();
            a.Owner = this;
            return a;
        }

        /// <summary>The figure being drawn found these parts of it hit itself (as a point cloud does): it is taken.</summary>
        internal void AddSegments(vdArray<RenterSelectObject.SEGMENT_ID> segments)
        {
            HitState h = CurrentState();
            if (h == null || segments == null || segments.Count == 0) return;
            h.picked = true;
            h.cross = true;
            h.anyIn = true;
            if (h.segments == null) h.segments = new vdArray<RenterSelectObject.SEGMENT_ID>();
            h.segments.AddRange(segments);
        }

        /// <summary>The user id of the part of a figure drawn next (its segment); -1 for none.</summary>
        public int ElementUserId = -1;

        /// <summary>Size in pixels of the square around the pick point.</summary>
        public int PickSize { get { return mPickSize; } set { mPickSize = Math.Max(1, value); } }

        public SelectingMode Mode { get { return mMode; } }
        public PickEntityMode PickMode { get { return mPickMode; } }
        public vdglTypes.ScanFlag ScanMode { get { return mScanFlag; } }
        public bool IsSinglePointSelect { get { return mMode == SelectingMode.Pick; } }

        /// <summary>
        /// A pick that takes the faces of a polyface (SCAN_MODEL_FACES or SCAN_EVERYTHING): the face drawn under
        /// ElementUserId nearest to the eye under the pick becomes the hit's UserId, the lines drawn with a
        /// segment within the pick size its segments.
        /// </summary>
        public bool ScanFaces { get { return mMode == SelectingMode.Pick && (mScanFlag & (vdglTypes.ScanFlag.SCAN_MODEL_FACES | vdglTypes.ScanFlag.SCAN_EVERYTHING)) != 0; } }

        /// <summary>The items hit, filled by Finish.</summary>
        public RenterSelectObjectArray SelectedObjects { get { return mSelectedObjects; } }

        /// <summary>
        /// Sets the selecting area: mode, how the entities are taken, the points of the area in
        /// view coordinates and the scan flags.
        /// </summary>
        public void SetSelectionProperties(bool clearPrevious, SelectingMode mode, PickEntityMode pickmode, gPoints selectionViewPolygon, vdglTypes.ScanFlag scanflag, bool hashed)
        {
            if (clearPrevious) ClearHits();
            mMode = mode;
            mPickMode = pickmode;
            mScanFlag = scanflag;
            mViewPolygon = new gPoints();
            if (selectionViewPolygon != null)
                foreach (gPoint p in selectionViewPolygon) mViewPolygon.Add(new gPoint(p));
            UpdatePixelPolygon();
        }

        void ClearHits()
        {
            mHits.Clear();
            mHitOrder.Clear();
            mSelectedObjects = NewArray();
        }

        void UpdatePixelPolygon()
        {
            mPixelPolygon = new gPoints();
            Matrix v2p = View2PixelMatrix;
            foreach (gPoint p in mViewPolygon)
            {
                gPoint pp = v2p.Transform(p);
                mPixelPolygon.Add(new gPoint(pp.x, pp.y, 0.0));
            }
        }

        public override void Init()
        {
            base.Init();
            ClearHits();
            mFigureStack.Clear();
            ElementUserId = -1;
        }

        /// <summary>A selection draws on no surface: it starts whenever it has a view.</summary>
        public override void StartDraw(bool updateproperties)
        {
            base.StartDraw(updateproperties);
            UpdatePixelPolygon();
            mStarted = true;
        }

        public override void EndDraw()
        {
            base.EndDraw();
            mStarted = false;
        }

        public override bool Started { get { return mStarted; } }

        public override DisplayMode Display { get { return DisplayMode.Selection; } }

        /// <summary>False when the box (in the coordinates drawn) lies wholly outside the selecting area, so its items need no test.</summary>
        public override bool IsBoundaryClip(Box bound)
        {
            if (bound == null || bound.IsEmpty || mPixelPolygon.Count == 0) return true;
            if (mMode == SelectingMode.ALL || mMode == SelectingMode.SelectLast) return true;
            Box pix = new Box();
            Matrix w2p = World2Pixelmatrix;
            foreach (gPoint p in bound.TogPoints())
            {
                pix.AddPoint(w2p.Transform(p));
                pix.AddPoint(w2p.Transform(new gPoint(p.x, p.y, bound.Max.z)));
            }
            Box area = AreaBox();
            return !(pix.Max.x < area.Min.x || pix.Min.x > area.Max.x || pix.Max.y < area.Min.y || pix.Min.y > area.Max.y);
        }

        Box AreaBox()
        {
            Box area = new Box();
            foreach (gPoint p in mPixelPolygon) area.AddPoint(p);
            if (mMode == SelectingMode.Pick)
            {
                double h = mPickSize / 2.0;
                area = new Box(new gPoint(area.Min.x - h, area.Min.y - h, 0.0), new gPoint(area.Max.x + h, area.Max.y + h, 0.0));
            }
            return area;
        }

        #region figure stack
        /// <summary>A figure starts drawing: the items drawn until PopDrawFigureList belong to it; its stack matrix takes its coordinates, which it draws under its ECSMatrix, to view.</summary>
        public override DrawStatus PushDrawFigureList(object obj)
        {
            base.PushDrawFigureList(obj);
            IObjectToWorldMatrix fig = obj as IObjectToWorldMatrix;
            mFigureStack.Push(new FigureStackItem(obj, fig != null ? fig.ECSMatrix * CurrentMatrix : CurrentMatrix));
            return StatusDraw;
        }

        public override DrawStatus PopDrawFigureList()
        {
            base.PopDrawFigureList();
            if (mFigureStack.Count > 0) mFigureStack.Pop();
            return StatusDraw;
        }

        /// <summary>The figures being drawn, the innermost on top.</summary>
        public Stack<FigureStackItem> FigureStack { get { return mFigureStack; } }
        #endregion

        #region primitives
        public override void DrawPLine(object sender, gPoints points)
        {
            object prev = mCurrentSender;
            if (sender != null) mCurrentSender = sender;
            base.DrawPLine(sender, points);
            mCurrentSender = prev;
        }

        public override void DrawSolidPolygon(object sender, gPoints inpoints, PolygonType ptype)
        {
            object prev = mCurrentSender;
            if (sender != null) mCurrentSender = sender;
            if (inpoints != null && inpoints.Count > 2)
            {
                Matrix w2p = World2Pixelmatrix;
                gPoints pix = new gPoints();
                foreach (gPoint p in inpoints) pix.Add(w2p.Transform(p));
                TestFilledPolygon(pix);
            }
            base.DrawSolidPolygon(sender, inpoints, ptype);
            mCurrentSender = prev;
        }

        public override void DrawPoint(object sender, gPoint sp)
        {
            object prev = mCurrentSender;
            if (sender != null) mCurrentSender = sender;
            base.DrawPoint(sender, sp);
            mCurrentSender = prev;
        }

        public override void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, Box textBox)
        {
            object prev = mCurrentSender;
            if (sender != null) mCurrentSender = sender;
            if (textBox != null && !textBox.IsEmpty)
            {
                // the text box counts as a filled rectangle, so a pick between the letters takes the text
                Matrix w2p = World2Pixelmatrix;
                gPoints pix = new gPoints();
                foreach (gPoint p in textBox.TogPoints()) pix.Add(w2p.Transform(p));
                TestFilledPolygon(pix);
            }
            base.DrawString(sender, style, extra, str, textBox);
            mCurrentSender = prev;
        }

        public override void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
        {
            object prev = mCurrentSender;
            if (sender != null) mCurrentSender = sender;
            Matrix w2p = World2Pixelmatrix;
            gPoints pix = new gPoints();
            foreach (gPoint p in new Box(new gPoint(0.0, 0.0, 0.0), new gPoint(cWidth, cHeight, 0.0)).TogPoints()) pix.Add(w2p.Transform(p));
            TestFilledPolygon(pix);
            base.DrawImage(sender, cImage, cWidth, cHeight);
            mCurrentSender = prev;
        }

        /// <summary>A quadrilateral is a face: a pick inside it takes it, as inside a filled polygon.</summary>
        public override void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
            DrawSolidPolygon(sender, new gPoints(new gPoint[] { p1, p2, p3, p4 }), PolygonType.polygonNormal);
        }

        /// <summary>A line that is the segment-th part of its figure: while faces are scanned, a segment within the pick size is recorded.</summary>
        public override void DrawLine(object sender, gPoint sp, gPoint ep, int segment)
        {
            object prev = mCurrentSender;
            if (sender != null) mCurrentSender = sender;
            HitState h = ScanFaces ? CurrentState() : null;
            if (h != null && mPixelPolygon.Count > 0)
            {
                Matrix w2p = World2Pixelmatrix;
                gPoint p1 = w2p.Transform(sp), p2 = w2p.Transform(ep);
                double z;
                if (SegmentDistance(mPixelPolygon[0], p1, p2, out z) <= mPickSize / 2.0)
                {
                    h.picked = true;
                    if (h.segments == null) h.segments = new vdArray<RenterSelectObject.SEGMENT_ID>();
                    h.segments.AddItem(new RenterSelectObject.SEGMENT_ID(segment, -1, 0, segment / 4, z));
                }
            }
            base.DrawLine(sender, sp, ep, segment);
            mCurrentSender = prev;
        }

        /// <summary>Every line reaches the selection here, in pixels: it is tested against the selecting area.</summary>
        public override void PixelLineDraw(gPoint p1, gPoint p2)
        {
            HitState h = CurrentState();
            if (h == null) return;
            TestSegment(h, p1, p2);
        }
        #endregion

        #region tests
        HitState CurrentState()
        {
            object obj = null;
            Stack<FigureStackItem> stack = null;
            if (mFigureStack.Count > 0)
            {
                // the outermost figure is the item taken; the stack keeps its owners for the caller
                FigureStackItem[] items = mFigureStack.ToArray();
                obj = items[items.Length - 1].mFigure;
                stack = mFigureStack;
            }
            else obj = mCurrentSender;
            if (obj == null) return null;
            HitState h;
            if (!mHits.TryGetValue(obj, out h))
            {
                h = new HitState();
                h.obj = obj;
                h.mat = new Matrix(CurrentMatrix);
                h.stack = stack != null ? ReverseStack(stack) : new Stack<FigureStackItem>(new FigureStackItem[] { new FigureStackItem(obj, CurrentMatrix) });
                mHits.Add(obj, h);
                mHitOrder.Add(h);
            }
            if (ElementUserId != -1 && !ScanFaces) h.segment = ElementUserId;
            return h;
        }

        static Stack<FigureStackItem> ReverseStack(Stack<FigureStackItem> s)
        {
            // keeps the order of the figure stack: ToArray of the copy lists the innermost first
            FigureStackItem[] items = s.ToArray();
            Array.Reverse(items);
            return new Stack<FigureStackItem>(items);
        }

        void TestSegment(HitState h, gPoint p1, gPoint p2)
        {
            switch (mMode)
            {
                case SelectingMode.ALL:
                case SelectingMode.SelectLast:
                    h.picked = true;
                    break;
                case SelectingMode.Pick:
                    {
                        if (mPixelPolygon.Count == 0) return;
                        gPoint c = mPixelPolygon[0];
                        double z;
                        double d = SegmentDistance(c, p1, p2, out z);
                        if (d <= mPickSize / 2.0)
                        {
                            h.picked = true;
                            h.dist = Math.Min(h.dist, d);
                        }
                    }
                    break;
                case SelectingMode.FENCEPOINT:
                    for (int i = 0; i + 1 < mPixelPolygon.Count; i++)
                        if (SegmentsCross(p1, p2, mPixelPolygon[i], mPixelPolygon[i + 1])) { h.cross = true; break; }
                    break;
                default:
                    {
                        if (mPixelPolygon.Count < 3) return;
                        if (Inside(p1) && Inside(p2)) h.anyIn = true;
                        else if (Inside(p1) || Inside(p2)) { h.anyIn = true; h.anyOut = true; h.cross = true; }
                        else h.anyOut = true;
                        if (!h.cross)
                        {
                            int n = mPixelPolygon.Count;
                            for (int i = 0; i < n; i++)
                                if (SegmentsCross(p1, p2, mPixelPolygon[i], mPixelPolygon[(i + 1) % n])) { h.cross = true; h.anyOut = true; break; }
                        }
                    }
                    break;
            }
        }

        void TestFilledPolygon(gPoints pix)
        {
            HitState h = CurrentState();
            if (h == null) return;
            if (mMode == SelectingMode.Pick)
            {
                if (mPixelPolygon.Count > 0 && PointInPolygon(mPixelPolygon[0], pix))
                {
                    h.picked = true;
                    h.dist = 0.0;
                    // of the faces under the pick the nearest to the eye (the greatest view z) is taken
                    double z = ScanFaces && ElementUserId != -1 ? DepthAt(mPixelPolygon[0], pix) : double.MinValue;
                    if (z > h.faceZ)
                    {
                        h.faceZ = z;
                        h.segment = ElementUserId;
                    }
                }
            }
            else if (mMode == SelectingMode.CROSSINGWINDOW)
            {
                // a crossing area wholly inside a filled polygon takes it
                if (mPixelPolygon.Count > 0 && PointInPolygon(mPixelPolygon[0], pix)) h.cross = true;
            }
        }

        bool Inside(gPoint p)
        {
            return PointInPolygon(p, mPixelPolygon);
        }

        static bool PointInPolygon(gPoint p, gPoints poly)
        {
            bool inside = false;
            int n = poly.Count;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                gPoint a = poly[i], b = poly[j];
                if (((a.y > p.y) != (b.y > p.y)) && (p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>The z at p (x, y) of the plane of the polygon poly.</summary>
        static double DepthAt(gPoint p, gPoints poly)
        {
            // the polygon's normal by Newell's sums
            double nx = 0.0, ny = 0.0, nz = 0.0;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                gPoint a = poly[j], b = poly[i];
                nx += (a.y - b.y) * (a.z + b.z);
                ny += (a.z - b.z) * (a.x + b.x);
                nz += (a.x - b.x) * (a.y + b.y);
            }
            if (nz == 0.0) return poly[0].z;
            return poly[0].z - (nx * (p.x - poly[0].x) + ny * (p.y - poly[0].y)) / nz;
        }

        /// <summary>The distance in x, y of p from the segment a b; z is the segment's z at its point nearest to p.</summary>
        static double SegmentDistance(gPoint p, gPoint a, gPoint b, out double z)
        {
            double dx = b.x - a.x, dy = b.y - a.y;
            double len2 = dx * dx + dy * dy;
            double t = len2 > 0.0 ? ((p.x - a.x) * dx + (p.y - a.y) * dy) / len2 : 0.0;
            t = Math.Max(0.0, Math.Min(1.0, t));
            z = a.z + t * (b.z - a.z);
            double x = a.x + t * dx - p.x, y = a.y + t * dy - p.y;
            return Math.Sqrt(x * x + y * y);
        }

        static double Cross(gPoint o, gPoint a, gPoint b)
        {
            return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
        }

        static bool SegmentsCross(gPoint a1, gPoint a2, gPoint b1, gPoint b2)
        {
            double d1 = Cross(b1, b2, a1), d2 = Cross(b1, b2, a2), d3 = Cross(a1, a2, b1), d4 = Cross(a1, a2, b2);
            return ((d1 > 0) != (d2 > 0)) && ((d3 > 0) != (d4 > 0));
        }
        #endregion

        /// <summary>Ends the selection: the items the selecting area took go to SelectedObjects, in drawing order.</summary>
        public void Finish()
        {
            mSelectedObjects = NewArray();
            HitState last = null;
            foreach (HitState h in mHitOrder)
            {
                bool take;
                switch (mMode)
                {
                    case SelectingMode.ALL: take = true; break;
                    case SelectingMode.SelectLast: take = false; last = h; break;
                    case SelectingMode.Pick: take = h.picked; break;
                    case SelectingMode.FENCEPOINT: take = h.cross; break;
                    case SelectingMode.WINDOW: take = h.anyIn && !h.anyOut; break;
                    default: take = h.anyIn || h.cross; break;
                }
                if (take) mSelectedObjects.AddItem(NewHit(h));
            }
            if (last != null) mSelectedObjects.AddItem(NewHit(last));
        }

        static RenterSelectObject NewHit(HitState h)
        {
            // a face taken by its depth is the hit's UserId only: its segments are the lines picked
            RenterSelectObject hit = new RenterSelectObject(h.obj, h.dist, h.mat, h.faceZ > double.MinValue ? -1 : h.segment, h.stack);
            hit.segmentIndex = h.segment;
            if (h.segments != null) hit.segments.AddRange(h.segments);
            // a figure that names no part of it is hit as a whole: one segment, -1 for any
            if (hit.segments.Count == 0) hit.segments.AddItem(new RenterSelectObject.SEGMENT_ID(-1, -1, 0, 0, 0.0));
            return hit;
        }
    }
}

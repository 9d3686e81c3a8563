using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// The base of the drawing figures: pen, layer, visibility, grips and the drawing frame every figure shares.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdFigure))]
    public abstract class vdFigure : vdPrimary, IvdFigure, IRenderListItem, IDraw3DFlag, IBoundingBox, ICompareHash
    {
        /// <summary>
        /// Flags that the render global properties hold for figures
        /// (<see cref="MiviTro.Render.vdRenderGlobalProperties.globalParallelFor"/>).
        /// </summary>
        [Flags]
        public enum vdFigureSerializeFlags
        {
            /// <summary>
            /// Loops over the items of a figure (for example the triangles of a solid) may run in parallel.
            /// </summary>
            UseParallelFor = 1
        }

        /// <summary>Whether a figure is drawn.</summary>
        public enum VisibilityEnum
        {
            Visible = 0,
            Invisible = 1,
        }

        /// <summary>How the transparency (alpha) of the pen color is applied.</summary>
        public enum TransparencyMethodEnum
        {
            Default = 0,
            ByLayer = 1,
            ByBlock = 2,
        }

        /// <summary>The figure and pixel of a mouse event over a figure.</summary>
        public class FigureMouseEventArgs : EventArgs
        {
            public FigureMouseEventArgs(vdFigure figure, Point location) { Figure = figure; Location = location; }
            public vdFigure Figure;
            public Point Location;
        }

        #region fields
        /// <summary>The cached bounding box; emptied by Invalidate.</summary>
        protected Box mBoundBox = new Box();
        /// <summary>The cached ECS matrix of figures with an extrusion.</summary>
        protected Matrix mEcsMatrix;
        /// <summary>The cached grip points.</summary>
        protected gPoints mGipPoints;
        vdLayer mLayer;
        vdLineType mLineType;
        double mLineTypeScale = 1.0;
        VdConstLineWeight mLineWeight = VdConstLineWeight.LW_BYLAYER;
        vdColor mPenColor;
        double mPenWidth;
        bool mShowGrips = true;
        string mToolTip = "";
        string mURL = "";
        VisibilityEnum mVisibility = VisibilityEnum.Visible;
        bool mHighLight;
        internal Draw3DFlagEnum mDraw3DFlag = Draw3DFlagEnum.Default;
        TransparencyMethodEnum mTransparencyMethod = TransparencyMethodEnum.Default;
        byte mFadeEffect;
        vdFigureSerializeFlags mSerializeFlags;
        int mPenPushed;
        #endregion

        protected vdFigure() { }

        /// <summary>Sets field to value as the property name: asks OnBeforeModify, keeps the undo history and raises OnAfterModify.</summary>
        protected void Set<T>(ref T field, T value, string name)
        {
            if (!RaiseOnBeforeModify(name, value)) return;
            AddHistory(name, value);
            field = value;
            RaiseOnAfterModify(name);
        }

        #region properties
        [Browsable(false)]
        public virtual Box BoundingBox
        {
            get { return mBoundBox; }
        }

        [Browsable(false)]
        public virtual Matrix ECSMatrix
        {
            get { return Matrix.Identity; }
        }

        [Browsable(false)]
        public Matrix ObjectToWorldMatrix
        {
            get { return ECSMatrix; }
        }

        public vdLayer Layer
        {
            get { return mLayer; }
            set
            {
                if (mLayer == value) return;
                if (!RaiseOnBeforeModify("Layer", value)) return;
                AddHistory("Layer", value);
                mLayer = value;
                RaiseOnAfterModify("Layer");
            }
        }

        public vdLineType LineType
        {
            get { return mLineType; }
            set
            {
                if (mLineType == value) return;
                if (!RaiseOnBeforeModify("LineType", value)) return;
                AddHistory("LineType", value);
                mLineType = value;
                RaiseOnAfterModify("LineType");
            }
        }

        public double LineTypeScale
        {
            get { return mLineTypeScale; }
            set
            {
                if (mLineTypeScale == value) return;
                if (!RaiseOnBeforeModify("LineTypeScale", value)) return;
                AddHistory("LineTypeScale", value);
                mLineTypeScale = value;
                RaiseOnAfterModify("LineTypeScale");
            }
        }

        public VdConstLineWeight LineWeight
        {
            get { return mLineWeight; }
            set
            {
                if (mLineWeight == value) return;
                if (!RaiseOnBeforeModify("LineWeight", value)) return;
                AddHistory("LineWeight", value);
                mLineWeight = value;
                RaiseOnAfterModify("LineWeight");
            }
        }

        public vdColor PenColor
        {
            get
            {
                if (mPenColor == null) mPenColor = new vdColor();
                return mPenColor;
            }
            set
            {
                if (!RaiseOnBeforeModify("PenColor", value)) return;
                AddHistory("PenColor", value);
                mPenColor = value;
                RaiseOnAfterModify("PenColor");
            }
        }

        public double PenWidth
        {
            get { return mPenWidth; }
            set
            {
                if (mPenWidth == value) return;
                if (!RaiseOnBeforeModify("PenWidth", value)) return;
                AddHistory("PenWidth", value);
                mPenWidth = value;
                RaiseOnAfterModify("PenWidth");
            }
        }

        [Browsable(false)]
        public bool ShowGrips
        {
            get { return mShowGrips; }
            set { mShowGrips = value; }
        }

        public string ToolTip
        {
            get { return mToolTip; }
            set
            {
                if (mToolTip == value) return;
                if (!RaiseOnBeforeModify("ToolTip", value)) return;
                AddHistory("ToolTip", value);
                mToolTip = value;
                RaiseOnAfterModify("ToolTip");
            }
        }

        public string URL
        {
            get { return mURL; }
            set
            {
                if (mURL == value) return;
                if (!RaiseOnBeforeModify("URL", value)) return;
                AddHistory("URL", value);
                mURL = value;
                RaiseOnAfterModify("URL");
            }
        }

        public VisibilityEnum visibility
        {
            get { return mVisibility; }
            set
            {
                if (mVisibility == value) return;
                if (!RaiseOnBeforeModify("visibility", value)) return;
                AddHistory("visibility", value);
                mVisibility = value;
                RaiseOnAfterModify("visibility");
            }
        }

        [Browsable(false)]
        public bool HighLight
        {
            get { return mHighLight; }
            set { mHighLight = value; }
        }

        public virtual Draw3DFlagEnum Draw3DFlag
        {
            get { return mDraw3DFlag; }
            set
            {
                if (mDraw3DFlag == value) return;
                if (!RaiseOnBeforeModify("Draw3DFlag", value)) return;
                AddHistory("Draw3DFlag", value);
                mDraw3DFlag = value;
                RaiseOnAfterModify("Draw3DFlag");
            }
        }

        public TransparencyMethodEnum TransparencyMethod
        {
            get { return mTransparencyMethod; }
            set
            {
                if (mTransparencyMethod == value) return;
                if (!RaiseOnBeforeModify("TransparencyMethod", value)) return;
                AddHistory("TransparencyMethod", value);
                mTransparencyMethod = value;
                RaiseOnAfterModify("TransparencyMethod");
            }
        }

        /// <summary>Percent (0-99) by which the figure is faded towards the background.</summary>
        public byte FadeEffect
        {
            get { return mFadeEffect; }
            set { mFadeEffect = value; }
        }

        /// <summary>True when loops over the items of the figure may run in parallel.</summary>
        [Browsable(false)]
        public bool UsesParallelFor
        {
            get { return (mSerializeFlags & vdFigureSerializeFlags.UseParallelFor) != 0; }
            set
            {
                if (value) mSerializeFlags |= vdFigureSerializeFlags.UseParallelFor;
                else mSerializeFlags &= ~vdFigureSerializeFlags.UseParallelFor;
            }
        }

        System.Collections.Generic.List<vdGroup> mBelongsTo;

        /// <summary>The groups that hold this figure (kept by vdGroup); null when none.</summary>
        [Browsable(false)]
        public System.Collections.Generic.List<vdGroup> BelongsTo
        {
            get { return mBelongsTo; }
        }

        internal void AddToGroup(vdGroup group)
        {
            if (mBelongsTo == null) mBelongsTo = new System.Collections.Generic.List<vdGroup>();
            if (!mBelongsTo.Contains(group)) mBelongsTo.Add(group);
        }

        internal void RemoveFromGroup(vdGroup group)
        {
            if (mBelongsTo == null) return;
            mBelongsTo.Remove(group);
            if (mBelongsTo.Count == 0) mBelongsTo = null;
        }

        /// <summary>Adds to selection this figure and the figures of its selectable groups.</summary>
        public void GetGroupEntities(ref vdSelection selection, vdSelection.AddItemCheck checking)
        {
            if (selection == null) return;
            selection.AddItem(this, true, checking);
            if (mBelongsTo == null) return;
            foreach (vdGroup g in mBelongsTo)
            {
                if (!g.Selectable) continue;
                for (int i = 0; i < g.Count; i++) selection.AddItem(g[i], true, checking);
            }
        }

        /// <summary>True for figures whose shape follows other curves (a hatch on its boundaries).</summary>
        internal virtual bool IsCurveDepend
        {
            get { return false; }
        }

        [Browsable(false)]
        public virtual IntPtr DrawingList
        {
            get { return IntPtr.Zero; }
        }

        [Browsable(false)]
        public virtual uint PixelIDFlag
        {
            get { return 0; }
        }
        #endregion

        #region drawing
        /// <summary>True if the figure is not deleted, not hidden and its layer is on and not frozen (in the document's CheckFigureVisibilityEx viewport when one is pushed).</summary>
        public virtual bool IsVisible()
        {
            if (Deleted || mVisibility == VisibilityEnum.Invisible) return false;
            if (mLayer != null && !mLayer.On) return false;
            vdViewport vp = Document == null ? null : Document.CheckFigureVisibilityEx;
            if (vp != null) return vp.CheckFigureVisibility(this);
            if (mLayer != null && mLayer.Frozen) return false;
            return true;
        }

        public virtual bool Is3dSectionVisible(Matrix object2World)
        {
            return true;
        }

        /// <summary>The color the figure is drawn with (layer color for ByLayer).</summary>
        public virtual Color GetRenderColor(vdRender render)
        {
            vdColor c = PenColor;
            if (c.ByLayer && mLayer != null) c = mLayer.PenColor;
            if (c.ByBlock && render != null && !vdRender.IsColorEmpty(render.PenStyle.color)) return render.PenStyle.color;
            Color ret = c.SystemColor;
            if (render != null && render.Palette != null && c.IsForGround) ret = render.Palette.Forground;
            return ret;
        }

        /// <summary>The pen the figure is drawn with.</summary>
        public virtual vdGdiPenStyle GetRenderPenStyle(vdRender render)
        {
            vdGdiPenStyle pen = new vdGdiPenStyle();
            vdColor c = PenColor;
            if (c.ByLayer && mLayer != null) c = mLayer.PenColor;
            c.CopyToPenStyle(pen);
            pen.color = Color.FromArgb(255, GetRenderColor(render));
            // a color of the palette is printed with the print style of its index
            if (c.ByColorIndex && render != null && render.Palette != null && c.ColorIndex >= 0 && c.ColorIndex < render.Palette.Count) pen.PrintingExtra = render.Palette[c.ColorIndex].PrintingExtra;
            vdLineType lt = mLineType;
            if (lt != null && lt.IsByLayer() && mLayer != null) lt = mLayer.LineType;
            if (lt != null && !lt.IsByLayer() && !lt.IsByBlock()) pen.LineType = lt.GetgrLineType();
            pen.LineTypeScale = mLineTypeScale;
            double lw = (double)mLineWeight;
            if (mLineWeight == VdConstLineWeight.LW_BYLAYER && mLayer != null) lw = (double)mLayer.LineWeight;
            // line weights show while the document's LineWeightDisplay (its render's) is on
            if (lw > 0 && (render == null || render.GlobalProperties.LineWeightDisplay)) pen.SetLwWidth(lw);
            if (mHighLight) pen.LineType = MiviTro.Render.LineType.DPI_Hidden;
            return pen;
        }

        /// <summary>Height of the figure's linetype (its shape and text elements across the line, times LineTypeScale), used to pad the bounding box.</summary>
        public double CurrentLinetypeHeight()
        {
            vdLineType lt = mLineType;
            if (lt != null && lt.IsByLayer() && mLayer != null) lt = mLayer.LineType;
            if (lt == null || lt.IsByLayer() || lt.IsByBlock() || lt.GetgrLineType() == null) return 0.0;
            double h = 0.0;
            foreach (LineTypeSegment seg in lt.GetgrLineType().Segments)
                if (seg.Flag == LineTypeSegment.LineTypeElementType.Shape || seg.Flag == LineTypeSegment.LineTypeElementType.Text)
                    h = Math.Max(h, 2.0 * (Math.Abs(seg.ShapeOffsetY) + Math.Abs(seg.ShapeScale)));
            return h * mLineTypeScale;
        }

        /// <summary>Starts drawing: returns Successed when the figure is to be drawn (visible, and not cancelled by the document's OnDrawFigure), with its pen pushed and itself on the render's figure list.</summary>
        public virtual vdRender.DrawStatus Draw(vdRender render)
        {
            return vdFigureDraw(render);
        }

        /// <summary>The start of drawing of every figure (for figures that skip the Draw of their direct base).</summary>
        internal vdRender.DrawStatus vdFigureDraw(vdRender render)
        {
            if (render == null) return vdRender.DrawStatus.Break;
            if (render.StatusDraw == vdRender.DrawStatus.Break) return vdRender.DrawStatus.Break;
            if (!IsVisible()) return vdRender.DrawStatus.Clipped;
            if (Document != null && !Document.RaiseOnDrawFigure(this, render)) return vdRender.DrawStatus.Clipped;
            render.PushPenstyle(GetRenderPenStyle(render));
            render.PushDrawFigureList(this);
            mPenPushed++;
            return vdRender.DrawStatus.Successed;
        }

        /// <summary>Ends drawing: pops the pen and the figure list entry Draw pushed, then raises the document's OnDrawAfterFigure.</summary>
        public virtual void AfterDraw(vdRender render)
        {
            if (mPenPushed <= 0 || render == null) return;
            mPenPushed--;
            render.PopDrawFigureList();
            render.PopPenstyle();
            if (Document != null) Document.RaiseOnDrawAfterFigure(this, render);
        }

        /// <summary>Makes what Draw needs before it draws (figures that cache drawing data override it); returns the draw status.</summary>
        public virtual vdRender.DrawStatus PrepareBeforeDraw(vdRender render)
        {
            return render.StatusDraw;
        }

        /// <summary>Display lists are not kept; the figure is always drawn directly.</summary>
        public virtual bool ListStart(vdRender render)
        {
            return false;
        }

        public virtual bool ListEnd(vdRender render)
        {
            return false;
        }

        /// <summary>Pushes the matrix that aligns the figure to the view; false when nothing was pushed.</summary>
        internal virtual bool PushAlignMatrix(vdRender render)
        {
            return false;
        }

        public virtual bool SupportOpenGLPrimitives(IvdOpenGLRender openglrender)
        {
            return false;
        }

        public virtual void OnDrawOpenGLPrimitives(IvdOpenGLRender openglrender)
        {
        }

        /// <summary>Draws a box at every grip point.</summary>
        public virtual void DrawGrips(vdRender render)
        {
            if (render == null || !ShowGrips) return;
            gPoints grips = GetGripPoints();
            if (grips == null) return;
            double half = render.PixelSize * (render.GlobalProperties != null ? render.GlobalProperties.GripSizeScaled : 7) / 2.0;
            render.PushPenstyle(new vdGdiPenStyle(render.GlobalProperties != null ? render.GlobalProperties.GripColor : Color.Blue));
            for (int i = 0; i < grips.Count; i++)
            {
                gPoint p = grips[i];
                Box b = new Box(new gPoint(p.x - half, p.y - half, p.z), new gPoint(p.x + half, p.y + half, p.z));
                DrawGrip(i, b, render);
            }
            render.PopPenstyle();
        }

        internal vdRender.DrawStatus PureDrawGrips(vdRender render)
        {
            if (Document == null || !Document.RaiseOnFigureDrawGrips(this, render)) DrawGrips(render);
            return render.StatusDraw;
        }

        protected virtual void DrawGrip(int index, Box GripBox, vdRender render)
        {
            render.DrawBoundBox(this, GripBox);
        }
        #endregion

        #region geometry
        public virtual gPoints GetGripPoints()
        {
            if (mGipPoints == null) mGipPoints = new gPoints();
            RaiseOnGetGripPoints(mGipPoints);
            return mGipPoints;
        }

        /// <summary>The grip points of a figure gripped at each of points (copies), unless an OnGetGripPoints handler gives them.</summary>
        protected gPoints GripPointsOf(System.Collections.Generic.IEnumerable<gPoint> points)
        {
            mGipPoints = new gPoints();
            if (RaiseOnGetGripPoints(mGipPoints)) return mGipPoints;
            foreach (gPoint p in points) mGipPoints.Add(new gPoint(p));
            return mGipPoints;
        }

        /// <summary>The number of grip points GetGripPoints returns; -1 when not fixed.</summary>
        public virtual int GetValidGripPointsItems()
        {
            return -1;
        }

        public virtual void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz);
        }

        /// <summary>The grip to show for the grip index while it is moved (the grip point itself by default).</summary>
        public virtual object GripIndexProjection(int index)
        {
            gPoints grips = GetGripPoints();
            if (grips == null || index < 0 || index >= grips.Count) return null;
            return grips[index];
        }

        /// <summary>The outline of the figure in world coordinates (the rectangle of its bounding box).</summary>
        public virtual gPoints GetOutLine()
        {
            gPoints pts = new gPoints();
            Box box = BoundingBox;
            if (box == null || box.IsEmpty) return pts;
            pts.AddRange(box);
            return pts;
        }

        /// <summary>Asks the document's OnGetGripPoints handlers; true if one of them filled the points.</summary>
        protected bool RaiseOnGetGripPoints(gPoints points)
        {
            return false;
        }

        /// <summary>Asks the document's OnMoveGripPointsAt handlers; true if one of them moved the points.</summary>
        protected bool RaiseOnMoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            return false;
        }

        public virtual bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            return false;
        }

        /// <summary>The INS snap of a figure placed at an insertion point (world coordinates).</summary>
        protected bool InsertionOsnap(Matrix object2viewcs, OsnapMode mode, gPoint insertionPoint, OsnapPoints osnaps)
        {
            if (mode != OsnapMode.INS) return false;
            osnaps.AddItem(new OsnapPoint(ECSMatrix.GetInvertion().Transform(insertionPoint), mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
            return true;
        }

        public virtual bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints)
        {
            return false;
        }

        public virtual vdEntities Explode()
        {
            return null;
        }

        public virtual void Transformby(Matrix mat)
        {
            Invalidate();
        }

        /// <summary>Drops the cached box, grips and matrix so they are built again, and redraws the figure's area.</summary>
        public override void Invalidate()
        {
            ClearCaches();
            if (Document != null) Document.Invalidate(mBoundBox);
        }

        void ClearCaches()
        {
            mBoundBox.Empty();
            mGipPoints = null;
            mEcsMatrix = null;
        }

        public override void Update()
        {
            ClearCaches();
            base.Update();
        }
        #endregion


        /// <summary>Takes the active layer, pen, linetype and lineweight of the document.</summary>
        internal override bool InternalsetDocumentDefaults()
        {
            vdDocument doc = Document;
            if (doc == null) return false;
            mLayer = doc.ActiveLayer;
            mLineType = doc.ActiveLineType;
            mLineWeight = doc.ActiveLineWeight;
            mPenWidth = doc.ActivePenWidth;
            if (doc.ActivePenColor != null) PenColor.CopyFrom(doc.ActivePenColor);
            return true;
        }

        /// <summary>Counts the layer (with its line type) and the line type of the figure as used.</summary>
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            if (args.IsObjectFound || Deleted) return;
            args.AddItem(mLayer);
            if (mLayer != null) mLayer.GetTableDependecies(args);
            args.AddItem(mLineType);
        }

        /// <summary>True if the figure uses the table record (layer or linetype).</summary>
        public virtual bool IsTableObjectDependOn(vdPrimary table)
        {
            if (table == null) return false;
            return object.ReferenceEquals(table, mLayer) || object.ReferenceEquals(table, mLineType);
        }

        /// <summary>A hash of the geometry, equal for figures that compare as duplicates.</summary>
        public virtual int GetCompareHash()
        {
            return GetType().GetHashCode();
        }

        /// <summary>The compare hash the figure comparer asks for: GetCompareHash.</summary>
        int ICompareHash.GetCompareHashCode()
        {
            return GetCompareHash();
        }

        /// <summary>The point of the figure nearest to givenPoint (from its sampled outline).</summary>
        public virtual gPoint getClosestPointTo(gPoint givenPoint)
        {
            vdCurve curve = this as vdCurve;
            gPoints pts = curve != null ? curve.GetSamplePoints(0, 0) : GetGripPoints();
            if (pts == null || pts.Count == 0 || givenPoint == null) return null;
            pts = (gPoints)pts.Clone();
            if (curve != null) ECSMatrix.Transform(pts);
            if (pts.Count == 1) return new gPoint(pts[0]);
            return ClosestOnSegments(pts, givenPoint);
        }

        /// <summary>The point nearest to givenPoint on the segments between the points pts; null for fewer than two points.</summary>
        internal static gPoint ClosestOnSegments(gPoints pts, gPoint givenPoint)
        {
            gPoint best = null;
            double bestd = double.MaxValue;
            for (int i = 0; i < pts.Count - 1; i++)
            {
                gPoint c = Globals.LineNearestTo(pts[i], pts[i + 1], givenPoint, true);
                double d = c.Distance3D(givenPoint);
                if (d < bestd) { bestd = d; best = c; }
            }
            return best;
        }


        /// <summary>
        /// A mesh of the regions (ECS sample points of fig): side faces up to thickness and, for closed regions,
        /// cover faces at the bottom and top. clearEdgesVisibility hides the edges of the cover faces.
        /// </summary>
        public static vdPolyface ToMesh(vdFigure fig, vdArray<gPoints> regions, double thickness, bool closed, bool clearEdgesVisibility)
        {
            if (regions == null || regions.Count == 0) return null;
            vdPolyface pf = new vdPolyface();
            pf.SetUnRegisterDocument(fig.Document);
            pf.MatchProperties(fig, fig.Document);
            if (closed)
            {
                MiviTro.SolidModel.Pface3pt cover = new MiviTro.SolidModel.Pface3pt(true);
                cover.AddPolygons(regions, Matrix.Identity, clearEdgesVisibility);
                cover.AddToPolyFace(pf, 0);
                if (thickness != 0)
                {
                    Matrix up = new Matrix();
                    up.TranslateMatrix(0, 0, thickness);
                    cover = new MiviTro.SolidModel.Pface3pt(true);
                    cover.AddPolygons(regions, up, clearEdgesVisibility);
                    cover.AddToPolyFace(pf, 0);
                }
            }
            if (thickness != 0)
            {
                foreach (gPoints region in regions)
                {
                    for (int i = 0; i < region.Count - 1; i++)
                    {
                        int n = pf.VertexList.Count;
                        gPoint a = region[i], b = region[i + 1];
                        pf.VertexList.Add(new gPoint(a));
                        pf.VertexList.Add(new gPoint(b));
                        pf.VertexList.Add(new gPoint(b.x, b.y, b.z + thickness));
                        pf.VertexList.Add(new gPoint(a.x, a.y, a.z + thickness));
                        pf.AddFaceItem(n + 1, n + 2, n + 3, n + 4, -1);
                    }
                }
            }
            if (pf.FaceList.Count == 0) return null;
            gPoints v = (gPoints)pf.VertexList.Clone();
            fig.ECSMatrix.Transform(v);
            pf.VertexList = v;
            return pf;
        }

        #region properties copy and serialize
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            base.MatchProperties(_from, thisdocument);
            vdFigure from = _from as vdFigure;
            if (from == null) return;
            mLayer = from.mLayer;
            mLineType = from.mLineType;
            mLineTypeScale = from.mLineTypeScale;
            mLineWeight = from.mLineWeight;
            PenColor.CopyFrom(from.PenColor);
            mPenWidth = from.mPenWidth;
            mToolTip = from.mToolTip;
            mURL = from.mURL;
            mDraw3DFlag = from.mDraw3DFlag;
            mTransparencyMethod = from.mTransparencyMethod;
            mFadeEffect = from.mFadeEffect;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mLayer, "Layer");
            serializer.Serialize(mLineType, "LineType");
            serializer.Serialize(mLineTypeScale, "LineTypeScale");
            serializer.Serialize((int)mLineWeight, "LineWeight");
            serializer.Serialize(PenColor, "PenColor");
            serializer.Serialize(mPenWidth, "PenWidth");
            serializer.Serialize(mToolTip, "ToolTip");
            serializer.Serialize(mURL, "URL");
            serializer.Serialize((int)mVisibility, "visibility");
            serializer.Serialize((int)mDraw3DFlag, "Draw3DFlag");
            serializer.Serialize((int)mTransparencyMethod, "TransparencyMethod");
            serializer.Serialize((int)mFadeEffect, "FadeEffect");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Layer": mLayer = (vdLayer)value; return true;
                case "LineType": mLineType = (vdLineType)value; return true;
                case "LineTypeScale": mLineTypeScale = (double)value; return true;
                case "LineWeight": mLineWeight = (VdConstLineWeight)(int)value; return true;
                case "PenColor": mPenColor = (vdColor)value; return true;
                case "PenWidth": mPenWidth = (double)value; return true;
                case "ToolTip": mToolTip = (string)value; return true;
                case "URL": mURL = (string)value; return true;
                case "visibility": mVisibility = (VisibilityEnum)(int)value; return true;
                case "Draw3DFlag": mDraw3DFlag = (Draw3DFlagEnum)(int)value; return true;
                case "TransparencyMethod": mTransparencyMethod = (TransparencyMethodEnum)(int)value; return true;
                case "FadeEffect": mFadeEffect = (byte)(int)value; return true;
            }
            return false;
        }
        #endregion
    }
}

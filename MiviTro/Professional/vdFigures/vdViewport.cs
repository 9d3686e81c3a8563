/*
 * A paper-layout figure that shows the Model layout through a rectangle (or a clip figure's
 * outline) with its own model view, and turns that view into paper coordinates. Most property
 * setters go through Set, which raises the before/after modify events and records history; a few
 * plain setters skip all of that. Draw records the paper render it is drawn into, then draws the
 * model through Model2PaperMatrix, clipped to the boundary on a GDI render, and then the frame.
 * Render builds a second render over the viewport's pixel area of that recorded render, so before
 * any Draw it has no pixel area. The zoom methods fit ViewCenter and ViewSize to boxes, and
 * Serialize/DeSerialize store the fields by name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Actions;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// A window of a paper layout that shows the Model layout: a rectangle (Center, Width, Height) in paper units with its own view
    /// (ViewCenter, ViewSize, World2ViewMatrix) of the model.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.Guid("E2B9C4D7-5A13-4F68-9E0B-7C3D1A6F8B52")]
    public class vdViewport : vdFigure, IvdRenderingView, Iviewport, IFrozenLayers
    {
        /// <summary>
        /// The frame in paper units; Width and Height span the whole rectangle, so half of each is
        /// measured out from Center.
        /// </summary>
        gPoint mCenter = new gPoint();
        double mWidth = 1.0;
        double mHeight = 1.0;
        /// <summary>
        /// The model view: ViewCenter is in view coordinates (after World2ViewMatrix), and ViewSize
        /// is the view height that fills Height.
        /// </summary>
        gPoint mViewCenter = new gPoint();
        double mViewSize = 1.0;
        Matrix mWorld2ViewMatrix = new Matrix();
        Matrix mWorld2UserMatrix = new Matrix();
        vdRender.Mode mRenderMode = vdRender.Mode.Wire2d;
        vdRender.VdConstPerspectiveMod mPerspectiveMod = vdRender.VdConstPerspectiveMod.PerspectOFF;
        double mLensAngle = 60.0;
        double mFocalLength = 1.0;
        bool mViewMaximized = false;
        /// <summary>
        /// Only read and written through IsActive; this class never changes it.
        /// </summary>
        bool mIsActive = false;
        bool mIsOn = true;
        bool mLock = false;
        /// <summary>
        /// When set and not deleted, this figure replaces the rectangle as boundary and stops the
        /// frame from being drawn.
        /// </summary>
        vdFigure mClipObj = null;
        Color mBkColorEx = Color.Empty;
        vdRender.ColorDisplay mColorPalette;
        vdRender.RenderingFilterFlag mRenderingFilter;
        vdDocument.ShareListsEnum mShareLists = vdDocument.ShareListsEnum.DocumentDefault;
        bool mIgnoreFrozenLayers = false;
        /// <summary>
        /// Per-viewport freeze list checked by CheckFigureVisibility; DeSerialize appends to this
        /// instance.
        /// </summary>
        StringArray mFrozenLayerList = new StringArray();
        vdRenderGlobalProperties.ActionFlags mActionProperties = vdRenderGlobalProperties.ActionFlags.None;
        vdRenderGlobalProperties.SelectionPreviewFlags mSelectionPreview;
        bool mGridMode = false;
        double mGridSpaceX = 1.0;
        double mGridSpaceY = 1.0;
        vdRender.GridDrawingStyle mGridStyle;
        bool mSnapMode = false;
        double mSnapSpaceX = 1.0;
        double mSnapSpaceY = 1.0;
        double mSnapAngle = 0.0;
        gPoint mSnapBase = new gPoint();
        vdRender.VdConstSnapStyle mSnapStyle;
        vdRender.VdConstSnapIso mSnapIso;
        vdRender.SnapModeFlags mSnapModeAffect;
        bool mOrthoMode = false;
        vdRender.OrthoModeAxisEnum mOrthoModeAxis;
        bool mPolarTrack = false;
        /// <summary>
        /// The default polar tracking step is a quarter turn, 90 degrees in radians.
        /// </summary>
        double mPolarTrackAngle = Math.PI / 2.0;
        bool mPolarTrackLock = false;
        bool mPolarTrackInfinityLineDraw = false;
        PolarTrackActionFlags mPolarTrackActionFlag = PolarTrackActionFlags.None;
        [IgnoreFromObjectWalker]
        VportMultiRender mRender = null;
        [IgnoreFromObjectWalker]
        vdRender mLayoutRender = null;
        [IgnoreFromObjectWalker]
        System.Collections.Generic.Stack<vdView> mZoomHistory = new System.Collections.Generic.Stack<vdView>();
        /// <summary>
        /// Created on first read of GridMeasure.
        /// </summary>
        GridMeasured mGridMeasure = null;

        public vdViewport()
        {
        }
        /// <summary>
        /// The document is set before setDocumentDefaults runs, so the defaults are applied to a
        /// viewport that already has its document.
        /// </summary>
        public vdViewport(vdDocument doc) : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        /// <summary>
        /// Equal values return at once, so no event or history entry is made. A false result from
        /// RaiseOnBeforeModify cancels the change. History is recorded with the new value before
        /// the field changes, and the after-modify event fires only once the field holds the new
        /// value.
        /// </summary>
        new void Set<T>(ref T field, T value, string name)
        {
            if (object.Equals(field, value)) return;
            if (!RaiseOnBeforeModify(name, value)) return;
            AddHistory(name, value);
            field = value;
            RaiseOnAfterModify(name);
        }

        #region frame
        /// <summary>The middle of the viewport in paper units.</summary>
        public gPoint Center
        {
            get { return mCenter; }
            // A null Center becomes the origin; any other value is wrapped in a new gPoint before
            // the Set comparison.
            set { Set(ref mCenter, value == null ? new gPoint() : new gPoint(value), "Center"); }
        }
        public double Width
        {
            get { return mWidth; }
            set { Set(ref mWidth, value, "Width"); }
        }
        public double Height
        {
            get { return mHeight; }
            set { Set(ref mHeight, value, "Height"); }
        }
        /// <summary>A figure of the paper layout whose outline clips the viewport instead of its rectangle.</summary>
        [Browsable(false)]
        public vdFigure ClipObj
        {
            get { return mClipObj; }
            set { Set(ref mClipObj, value, "ClipObj"); }
        }
        /// <summary>Takes Center, Width and Height from the bounding box of ClipObj after ClipObj was changed.</summary>
        public void ModifyClipObj()
        {
            // Does nothing without a clip figure or when its bounding box is missing or empty.
            if (mClipObj == null) return;
            Box b = mClipObj.BoundingBox;
            if (b == null || b.IsEmpty) return;
            // Box (0,0,0)-(4,2,0) gives Center (2,1,0), Width 4, Height 2; each of the three
            // assignments goes through its own Set and so makes its own history entry.
            Center = new gPoint((b.Min.x + b.Max.x) / 2.0, (b.Min.y + b.Max.y) / 2.0, (b.Min.z + b.Max.z) / 2.0);
            Width = b.Max.x - b.Min.x;
            Height = b.Max.y - b.Min.y;
        }
        /// <summary>The boundary of the viewport in paper units: the outline of ClipObj or the rectangle.</summary>
        [Browsable(false)]
        public gPoints ClipBoundaryPoints
        {
            get
            {
                // A ClipObj that is not a vdCurve, or a deleted curve, falls back to the
                // rectangle.
                vdCurve curve = mClipObj as vdCurve;
                if (curve != null && !curve.Deleted)
                {
                    gPoints sp = curve.GetSamplePoints(0, 0.0);
                    // Fewer than three sample points cannot enclose an area, so the rectangle is
                    // used instead.
                    if (sp != null && sp.Count > 2)
                    {
                        gPoints pts = new gPoints(sp);
                        // The samples are moved by the curve's ECSMatrix so they are in the same
                        // space as the rectangle points.
                        curve.ECSMatrix.Transform(pts);
                        return pts;
                    }
                }
                // The rectangle is closed by repeating its first corner: Center (10,5), Width 4,
                // Height 2 gives (8,4), (12,4), (12,6), (8,6), (8,4).
                gPoints ret = new gPoints();
                double w = mWidth / 2.0, h = mHeight / 2.0;
                ret.Add(new gPoint(mCenter.x - w, mCenter.y - h, mCenter.z));
                ret.Add(new gPoint(mCenter.x + w, mCenter.y - h, mCenter.z));
                ret.Add(new gPoint(mCenter.x + w, mCenter.y + h, mCenter.z));
                ret.Add(new gPoint(mCenter.x - w, mCenter.y + h, mCenter.z));
                ret.Add(new gPoint(mCenter.x - w, mCenter.y - h, mCenter.z));
                return ret;
            }
        }
        /// <summary>
        /// Built from ClipBoundaryPoints, so with a clip curve the extents follow the curve, not
        /// Width and Height.
        /// </summary>
        public override Box BoundingBox
        {
            get
            {
                Box b = new Box();
                foreach (gPoint p in ClipBoundaryPoints) b.AddPoint(p);
                return b;
            }
        }
        #endregion

        #region state
        /// <summary>The viewport shows the model (false: only its frame).</summary>
        public bool IsOn
        {
            get { return mIsOn; }
            set { Set(ref mIsOn, value, "IsOn"); }
        }
        /// <summary>A locked viewport keeps its view when the paper is zoomed or panned in it.</summary>
        public bool isLock
        {
            get { return mLock; }
            set { Set(ref mLock, value, "isLock"); }
        }
        /// <summary>The viewport fills the whole layout window.</summary>
        public bool ViewMaximized
        {
            get { return mViewMaximized; }
            // Plain setter: no modify events and no history.
            set { mViewMaximized = value; }
        }
        /// <summary>True for the active viewport of its layout (set by the layout).</summary>
        [Browsable(false)]
        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }
        public Color BkColorEx
        {
            get { return mBkColorEx; }
            set { Set(ref mBkColorEx, value, "BkColorEx"); }
        }
        public vdRender.ColorDisplay ColorPalette
        {
            get { return mColorPalette; }
            set { Set(ref mColorPalette, value, "ColorPalette"); }
        }
        public vdRender.RenderingFilterFlag RenderingFilter
        {
            get { return mRenderingFilter; }
            // Like ViewMaximized, IsActive and ShareLists, this setter bypasses Set.
            set { mRenderingFilter = value; }
        }
        public vdDocument.ShareListsEnum ShareLists
        {
            get { return mShareLists; }
            set { mShareLists = value; }
        }
        public bool IgnoreFrozenLayers
        {
            get { return mIgnoreFrozenLayers; }
            set { Set(ref mIgnoreFrozenLayers, value, "IgnoreFrozenLayers"); }
        }
        /// <summary>Names of the layers that are frozen in this viewport only.</summary>
        public StringArray FrozenLayerList
        {
            get { return mFrozenLayerList; }
            set { Set(ref mFrozenLayerList, value == null ? new StringArray() : value, "FrozenLayerList"); }
        }
        /// <summary>False when the figure's layer is frozen in the document (unless ignored) or in this viewport.</summary>
        internal bool CheckFigureVisibility(vdFigure fig)
        {
            vdLayer lay = fig.Layer;
            // A figure without a layer is always visible here.
            if (lay == null) return true;
            // Document-level freezing applies unless IgnoreFrozenLayers is set; the per-viewport
            // list is checked either way.
            if (lay.Frozen && !mIgnoreFrozenLayers) return false;
            return mFrozenLayerList == null || !mFrozenLayerList.Contains(lay.Name, true);
        }
        #endregion

        #region view
        public gPoint ViewCenter
        {
            get { return mViewCenter; }
            set { Set(ref mViewCenter, value == null ? new gPoint() : new gPoint(value), "ViewCenter"); }
        }
        /// <summary>The height of the model, in view units, that the viewport shows.</summary>
        public double ViewSize
        {
            get { return mViewSize; }
            // Zero or negative sizes are dropped without notice, which keeps the Height / ViewSize
            // scale finite.
            set { if (value > 0.0) Set(ref mViewSize, value, "ViewSize"); }
        }
        public Matrix World2ViewMatrix
        {
            get { return mWorld2ViewMatrix; }
            set { Set(ref mWorld2ViewMatrix, value == null ? new Matrix() : new Matrix(value), "World2ViewMatrix"); }
        }
        public Matrix World2UserMatrix
        {
            get { return mWorld2UserMatrix; }
            set { Set(ref mWorld2UserMatrix, value == null ? new Matrix() : new Matrix(value), "World2UserMatrix"); }
        }
        public vdRender.Mode RenderMode
        {
            get { return mRenderMode; }
            set { Set(ref mRenderMode, value, "RenderMode"); }
        }
        public vdRender.VdConstPerspectiveMod PerspectiveMod
        {
            get { return mPerspectiveMod; }
            set { Set(ref mPerspectiveMod, value, "PerspectiveMod"); }
        }
        public double LensAngle
        {
            get { return mLensAngle; }
            set { Set(ref mLensAngle, value, "LensAngle"); }
        }
        public double FocalLength
        {
            get { return mFocalLength; }
            set { Set(ref mFocalLength, value, "FocalLength"); }
        }
        public vdRenderGlobalProperties.ActionFlags ActionProperties
        {
            get { return mActionProperties; }
            set { mActionProperties = value; }
        }
        public vdRenderGlobalProperties.SelectionPreviewFlags SelectionPreview
        {
            get { return mSelectionPreview; }
            set { mSelectionPreview = value; }
        }
        /// <summary>Model to paper: the view of the model scaled so that ViewSize fills Height, its view center at Center.</summary>
        [Browsable(false)]
        public Matrix Model2PaperMatrix
        {
            get
            {
                Matrix m = new Matrix(mWorld2ViewMatrix);
                // If ViewSize is not positive, a scale of 1 is used instead of dividing by zero or
                // a negative number.
                double scale = mViewSize > 0.0 ? mHeight / mViewSize : 1.0;
                Matrix t = new Matrix();
                t.TranslateMatrix(-mViewCenter.x, -mViewCenter.y, 0.0);
                t.ScaleMatrix(scale, scale, scale);
                t.TranslateMatrix(mCenter.x, mCenter.y, mCenter.z);
                // The translation and scale are applied after the world-to-view step, so
                // ViewCenter must be given in view coordinates.
                m.Multiply(t);
                return m;
            }
        }
        #endregion

        #region grid, snap, ortho, polar
        public bool GridMode { get { return mGridMode; } set { Set(ref mGridMode, value, "GridMode"); } }
        public double GridSpaceX { get { return mGridSpaceX; } set { Set(ref mGridSpaceX, value, "GridSpaceX"); } }
        public double GridSpaceY { get { return mGridSpaceY; } set { Set(ref mGridSpaceY, value, "GridSpaceY"); } }
        public vdRender.GridDrawingStyle GridStyle { get { return mGridStyle; } set { Set(ref mGridStyle, value, "GridStyle"); } }
        public bool SnapMode { get { return mSnapMode; } set { Set(ref mSnapMode, value, "SnapMode"); } }
        public double SnapSpaceX { get { return mSnapSpaceX; } set { Set(ref mSnapSpaceX, value, "SnapSpaceX"); } }
        public double SnapSpaceY { get { return mSnapSpaceY; } set { Set(ref mSnapSpaceY, value, "SnapSpaceY"); } }
        public double SnapAngle { get { return mSnapAngle; } set { Set(ref mSnapAngle, value, "SnapAngle"); } }
        public gPoint SnapBase { get { return mSnapBase; } set { Set(ref mSnapBase, value == null ? new gPoint() : new gPoint(value), "SnapBase"); } }
        public vdRender.VdConstSnapStyle SnapStyle { get { return mSnapStyle; } set { Set(ref mSnapStyle, value, "SnapStyle"); } }
        public vdRender.VdConstSnapIso SnapIso { get { return mSnapIso; } set { Set(ref mSnapIso, value, "SnapIso"); } }
        public vdRender.SnapModeFlags SnapModeAffect { get { return mSnapModeAffect; } set { Set(ref mSnapModeAffect, value, "SnapModeAffect"); } }
        public bool OrthoMode { get { return mOrthoMode; } set { Set(ref mOrthoMode, value, "OrthoMode"); } }
        public vdRender.OrthoModeAxisEnum OrthoModeAxis { get { return mOrthoModeAxis; } set { Set(ref mOrthoModeAxis, value, "OrthoModeAxis"); } }
        public bool PolarTrack { get { return mPolarTrack; } set { Set(ref mPolarTrack, value, "PolarTrack"); } }
        public double PolarTrackAngle { get { return mPolarTrackAngle; } set { Set(ref mPolarTrackAngle, value, "PolarTrackAngle"); } }
        public bool PolarTrackLock { get { return mPolarTrackLock; } set { Set(ref mPolarTrackLock, value, "PolarTrackLock"); } }
        public bool PolarTrackInfinityLineDraw { get { return mPolarTrackInfinityLineDraw; } set { Set(ref mPolarTrackInfinityLineDraw, value, "PolarTrackInfinityLineDraw"); } }
        public PolarTrackActionFlags PolarTrackActionFlag { get { return mPolarTrackActionFlag; } set { Set(ref mPolarTrackActionFlag, value, "PolarTrackActionFlag"); } }
        [Browsable(false)]
        public GridMeasured GridMeasure
        {
            get
            {
                if (mGridMeasure == null) mGridMeasure = new GridMeasured();
                return mGridMeasure;
            }
        }
        #endregion

        #region render
        /// <summary>The render of the paper layout the viewport was last drawn in.</summary>
        [Browsable(false)]
        public vdRender LayoutRender
        {
            get { return mLayoutRender; }
        }
        /// <summary>A render that maps the model to the pixels of the viewport inside the layout render.</summary>
        [Browsable(false)]
        public vdRender Render
        {
            // The properties are refreshed on every read, so the returned render follows the
            // current view and the latest layout render.
            get
            {
                if (mRender == null)
                    mRender = new VportMultiRender();
                UpdateRenderProperties();
                return mRender;
            }
        }
        /// <summary>
        /// Maps the boundary through the layout render's World2Pixelmatrix to get a pixel box. The
        /// viewport render then shares that render's graphics, bitmap, global properties and
        /// palette, and takes its view settings from this viewport.
        /// </summary>
        void UpdateRenderProperties()
        {
            Box pix = new Box();
            if (mLayoutRender != null)
            {
                Matrix p2p = mLayoutRender.World2Pixelmatrix;
                // Without a layout render nothing is added, so pix stays empty and the pixel area,
                // graphics and bitmap are left as they were.
                foreach (gPoint p in ClipBoundaryPoints) pix.AddPoint(p2p.Transform(p));
            }
            if (mLayoutRender != null)
            {
                mRender.GlobalProperties = mLayoutRender.GlobalProperties;
                mRender.Palette = mLayoutRender.Palette;
            }
            if (!pix.IsEmpty)
            {
                // Pixel box (100.4,50.6)-(300.2,150.5) gives UpperLeft (100,51), Width 200 and
                // Height 100; Math.Max keeps a degenerate box at least one pixel wide and tall.
                mRender.UpperLeft = new Point((int)Math.Round(pix.Min.x), (int)Math.Round(pix.Min.y));
                mRender.Width = Math.Max(1, (int)Math.Round(pix.Max.x - pix.Min.x));
                mRender.Height = Math.Max(1, (int)Math.Round(pix.Max.y - pix.Min.y));
                mRender.graphics = mLayoutRender.graphics;
                mRender.MemoryBitmap = mLayoutRender.MemoryBitmap;
            }
            mRender.ViewCenter = mViewCenter;
            mRender.ViewSize = mViewSize;
            mRender.CurrentMatrix = mWorld2ViewMatrix;
            mRender.RenderMode = mRenderMode;
            // An empty BkColorEx leaves the render's current background in place.
            if (mBkColorEx != Color.Empty) mRender.BkColor = mBkColorEx;
        }

        /// <summary>
        /// Base drawing runs first, and any status other than Successed returns before the model or
        /// frame is drawn.
        /// </summary>
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            vdRender.DrawStatus ret = base.Draw(render);
            if (ret != vdRender.DrawStatus.Successed) return ret;
            // A bounding-box pass neither replaces the recorded layout render nor draws the model,
            // so the viewport's extents come only from its boundary.
            if (!(render is BoundingBoxRender))
                mLayoutRender = render;
            gPoints boundary = ClipBoundaryPoints;
            // True for any live ClipObj, even one that is not a vdCurve; in that case the boundary
            // is the rectangle, but no frame is drawn.
            bool clipped = mClipObj != null && !mClipObj.Deleted;
            if (IsOn && Document != null && Document.Model != null && !(render is BoundingBoxRender))
                DrawModel(render, boundary);
            // The frame is drawn as a polyline of the closed boundary, skipped when maximized or
            // clipped by a figure.
            if (!clipped && !ViewMaximized)
                render.DrawPLine(this, boundary);
            AfterDraw(render);
            return render.StatusDraw;
        }

        /// <summary>Draws the model figures into the viewport, clipped to its boundary on a GDI render.</summary>
        void DrawModel(vdRender render, gPoints boundary)
        {
            Graphics gr = render.graphics;
            System.Drawing.Drawing2D.GraphicsState state = null;
            if (gr != null)
            {
                Matrix p2p = render.World2Pixelmatrix;
                PointF[] pts = new PointF[boundary.Count];
                for (int i = 0; i < boundary.Count; i++)
                {
                    // The boundary is in paper coordinates, so the render's World2Pixelmatrix
                    // turns it into device pixels for the GDI clip path.
                    gPoint p = p2p.Transform(boundary[i]);
                    pts[i] = new PointF((float)p.x, (float)p.y);
                }
                // The Graphics state is saved before the clip is narrowed, so the Restore in
                // finally brings back the caller's clip.
                state = gr.Save();
                using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                {
                    path.AddPolygon(pts);
                    // Intersect keeps any clip already on the Graphics, so a viewport never draws
                    // outside an outer clip.
                    gr.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
                }
                if (mBkColorEx != Color.Empty)
                    using (SolidBrush b = new SolidBrush(mBkColorEx)) gr.FillPolygon(b, pts);
            }
            // Makes this viewport's FrozenLayerList take part in layer visibility while its model
            // is drawn.
            Document.PushLayoutFrozenLayers(this);
            render.PushMatrix(Model2PaperMatrix);
            try
            {
                // the section clips of the paper stay on the render: the model's are in other coordinates
                Document.Model.Entities.Draw(render, null, Document.Lights, false);
            }
            finally
            {
                render.PopMatrix();
                Document.PopLayoutFrozenLayers();
                if (gr != null && state != null) gr.Restore(state);
            }
        }
        #endregion

        #region IvdRenderingView
        public void Refresh()
        {
            // Invalidates this figure, then refreshes the document's active layout, if there is
            // one, so the change shows on screen.
            Invalidate();
            if (Document != null && Document.ActiveLayOut != null) Document.ActiveLayOut.Refresh();
        }
        public void AddCurentZoomToHistory()
        {
            AddCurentZoomToHistory("");
        }
        public void AddCurentZoomToHistory(string commandid)
        {
            // Takes a snapshot of the current view through vdView.SetFromViewPort and pushes it
            // onto the zoom history.
            vdView v = new vdView();
            v.SetFromViewPort(this);
            mZoomHistory.Push(v);
        }
        public vdSectionClips AppliedSections()
        {
            // Without a document or model, an empty collection is returned instead of null.
            if (Document != null && Document.Model != null) return Document.Model.AppliedSections();
            return new vdSectionClips();
        }
        /// <summary>The model extents in model coordinates.</summary>
        public Box GetExtents()
        {
            // Skips null and invisible figures and figures with an empty box; with no such figures
            // the box stays empty and the zoom methods leave the view as it is.
            Box b = new Box();
            if (Document == null || Document.Model == null) return b;
            foreach (vdFigure fig in Document.Model.Entities)
            {
                if (fig == null || !fig.IsVisible()) continue;
                Box fb = fig.BoundingBox;
                if (fb != null && !fb.IsEmpty) b.AddBox(fb);
            }
            return b;
        }
        /// <summary>
        /// Moves the eight box corners into view space and fits that box to the viewport's aspect.
        /// Example: a view box 0..400 by 0..100 with Width 20 and Height 10 (aspect 2) compares
        /// height 100 with 400/2 = 200, so the size is 200; the default margin makes ViewSize 210
        /// and ViewCenter (200,50,0).
        /// </summary>
        void ZoomViewBox(Box world, Matrix toView, double margin = 1.05)
        {
            if (world == null || world.IsEmpty) return;
            Box v = new Box();
            foreach (double x in new double[] { world.Min.x, world.Max.x })
                foreach (double y in new double[] { world.Min.y, world.Max.y })
                    foreach (double z in new double[] { world.Min.z, world.Max.z })
                        v.AddPoint(toView.Transform(new gPoint(x, y, z)));
            double aspect = mHeight > 0.0 ? mWidth / mHeight : 1.0;
            double size = Math.Max(v.Max.y - v.Min.y, (v.Max.x - v.Min.x) / (aspect > 0.0 ? aspect : 1.0));
            // A flat or single-point box would give size 0, which ViewSize would ignore, so 1 is
            // used instead.
            if (size <= 0.0) size = 1.0;
            // The depth of the view box is ignored: the center's z is always 0.
            ViewCenter = new gPoint((v.Min.x + v.Max.x) / 2.0, (v.Min.y + v.Max.y) / 2.0, 0.0);
            ViewSize = size * margin;
        }
        public void ZoomExtents()
        {
            // Fits GetExtents to the view with a 5% margin.
            ZoomViewBox(GetExtents(), mWorld2ViewMatrix);
        }
        public void ZoomAll()
        {
            Box b = GetExtents();
            // The model limits are added to the extents, so ZoomAll shows at least the limits even
            // when they are larger.
            if (Document != null && Document.Model != null && Document.Model.Limits != null) b.AddBox(Document.Model.Limits);
            ZoomViewBox(b, mWorld2ViewMatrix);
        }
        /// <summary>
        /// ViewSize is the height shown, so factors above 1 zoom out: 200 * 0.5 = 100 shows half
        /// the height, twice as large.
        /// </summary>
        public void ZoomScale(double scalefactor)
        {
            if (scalefactor <= 0.0) return;
            ViewSize = mViewSize * scalefactor;
        }
        public void ZoomWindow(gPoint w1, gPoint w2)
        {
            if (w1 == null || w2 == null) return;
            Box b = new Box();
            b.AddPoint(w1);
            b.AddPoint(w2);
            // The identity matrix means w1 and w2 are taken as view coordinates, with no margin:
            // (0,0) and (10,10) in a 20 x 10 viewport give ViewSize 10 and ViewCenter (5,5,0).
            ZoomViewBox(b, new Matrix(), 1.0);
        }
        public void SetFromView(vdView view)
        {
            if (view == null) return;
            // Each assignment goes through Set, so one call makes up to seven history entries and
            // event pairs.
            World2ViewMatrix = view.ViewWorldToViewMatrix;
            ViewCenter = view.ViewCenter;
            ViewSize = view.ViewSize;
            RenderMode = view.ViewRenderMode;
            PerspectiveMod = view.ViewPerspectiveMod;
            LensAngle = view.ViewLensAngle;
            FocalLength = view.ViewFocalLength;
        }
        public double PrintScaleValue
        {
            // The same Height / ViewSize ratio that Model2PaperMatrix uses: Height 50 and ViewSize
            // 200 give 0.25 paper units per view unit.
            get { return mViewSize > 0.0 ? mHeight / mViewSize : 1.0; }
        }
        public bool IsModelLayout { get { return false; } }
        public bool IsViewPort { get { return true; } }
        public bool ContainsViewPorts { get { return false; } }
        #endregion

        /// <summary>The visible model figures as figures of the paper layout.</summary>
        public override vdEntities Explode()
        {
            vdEntities ents = new vdEntities();
            if (Document == null || Document.Model == null) return ents;
            Matrix m = Model2PaperMatrix;
            foreach (vdFigure fig in Document.Model.Entities)
            {
                if (fig == null || !fig.IsVisible() || !CheckFigureVisibility(fig)) continue;
                // A figure whose Clone is not a vdFigure is skipped.
                vdFigure copy = fig.Clone(Document) as vdFigure;
                if (copy == null) continue;
                copy.Transformby(m);
                ents.AddItem(copy);
            }
            return ents;
        }

        /// <summary>
        /// Only Center, Width and Height change, so any rotation in mat is lost. The scale is the
        /// XY length of the image of the unit X vector: a matrix that scales by 2 and moves by
        /// (5,0) maps the origin to (5,0) and (1,0,0) to (7,0), so the scale is 2 and Width 4
        /// becomes 8. Since ViewSize stays the same, the model is drawn twice as large on the
        /// paper.
        /// </summary>
        public override void Transformby(Matrix mat)
        {
            if (mat == null) return;
            gPoint c = mat.Transform(mCenter);
            gPoint o = mat.Transform(new gPoint());
            gPoint x = mat.Transform(new gPoint(1.0, 0.0, 0.0));
            double scale = Math.Sqrt((x.x - o.x) * (x.x - o.x) + (x.y - o.y) * (x.y - o.y));
            Center = c;
            // A zero scale leaves the size unchanged instead of collapsing the rectangle.
            if (scale > 0.0)
            {
                Width = mWidth * scale;
                Height = mHeight * scale;
            }
        }

        /// <summary>
        /// The center comes first, then the corners counterclockwise from lower left; these are
        /// always the rectangle's points, even when a ClipObj gives the boundary.
        /// </summary>
        public override gPoints GetGripPoints()
        {
            gPoints ret = new gPoints();
            double w = mWidth / 2.0, h = mHeight / 2.0;
            ret.Add(new gPoint(mCenter));
            ret.Add(new gPoint(mCenter.x - w, mCenter.y - h, mCenter.z));
            ret.Add(new gPoint(mCenter.x + w, mCenter.y - h, mCenter.z));
            ret.Add(new gPoint(mCenter.x + w, mCenter.y + h, mCenter.z));
            ret.Add(new gPoint(mCenter.x - w, mCenter.y + h, mCenter.z));
            return ret;
        }

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            // Copying a viewport onto itself returns at once.
            if (object.ReferenceEquals(this, _from)) return;
            base.MatchProperties(_from, thisdocument);
            vdViewport vp = _from as vdViewport;
            // A source that is not a viewport gets only the base properties.
            if (vp == null) return;
            // Every value goes through its property setter, so each change makes its own event
            // pair and history entry. ViewMaximized, IsActive, ClipObj, ActionProperties and
            // SelectionPreview are not copied.
            Center = vp.Center; Width = vp.Width; Height = vp.Height;
            ViewCenter = vp.ViewCenter; ViewSize = vp.ViewSize; World2ViewMatrix = vp.World2ViewMatrix; World2UserMatrix = vp.World2UserMatrix;
            RenderMode = vp.RenderMode; PerspectiveMod = vp.PerspectiveMod; LensAngle = vp.LensAngle; FocalLength = vp.FocalLength;
            IsOn = vp.IsOn; isLock = vp.isLock; BkColorEx = vp.BkColorEx; ColorPalette = vp.ColorPalette; RenderingFilter = vp.RenderingFilter;
            ShareLists = vp.ShareLists; IgnoreFrozenLayers = vp.IgnoreFrozenLayers; FrozenLayerList = vp.FrozenLayerList;
            GridMode = vp.GridMode; GridSpaceX = vp.GridSpaceX; GridSpaceY = vp.GridSpaceY; GridStyle = vp.GridStyle;
            SnapMode = vp.SnapMode; SnapSpaceX = vp.SnapSpaceX; SnapSpaceY = vp.SnapSpaceY; SnapAngle = vp.SnapAngle; SnapBase = vp.SnapBase;
            SnapStyle = vp.SnapStyle; SnapIso = vp.SnapIso; SnapModeAffect = vp.SnapModeAffect; OrthoMode = vp.OrthoMode; OrthoModeAxis = vp.OrthoModeAxis;
            PolarTrack = vp.PolarTrack; PolarTrackAngle = vp.PolarTrackAngle; PolarTrackLock = vp.PolarTrackLock;
            PolarTrackInfinityLineDraw = vp.PolarTrackInfinityLineDraw; PolarTrackActionFlag = vp.PolarTrackActionFlag;
        }

        public override void Serialize(Serializer serializer)
        {
            // The base fields are written first. The names written here must match the DeSerialize
            // cases, or the values are lost on load.
            base.Serialize(serializer);
            serializer.Serialize(mCenter, "Center");
            serializer.Serialize(mWidth, "Width");
            serializer.Serialize(mHeight, "Height");
            serializer.Serialize(mViewCenter, "ViewCenter");
            serializer.Serialize(mViewSize, "ViewSize");
            serializer.Serialize(mWorld2ViewMatrix, "World2ViewMatrix");
            // Conditional writes store only non-default values (user matrix not unit, IsOn false,
            // lock true, clip set, color set); a field left out keeps its constructor default on
            // load.
            if (!mWorld2UserMatrix.IsUnitMatrix()) serializer.Serialize(mWorld2UserMatrix, "World2UserMatrix");
            serializer.Serialize(mRenderMode, "RenderMode");
            serializer.Serialize(mPerspectiveMod, "PerspectiveMod");
            serializer.Serialize(mLensAngle, "LensAngle");
            serializer.Serialize(mFocalLength, "FocalLength");
            if (!mIsOn) serializer.Serialize(mIsOn, "IsOn");
            if (mLock) serializer.Serialize(mLock, "isLock");
            if (mClipObj != null) serializer.Serialize(mClipObj, "ClipObj");
            // The color is stored as an ARGB integer, which DeSerialize turns back with
            // Color.FromArgb.
            if (mBkColorEx != Color.Empty) serializer.Serialize(mBkColorEx.ToArgb(), "BkColorEx");
            if (mIgnoreFrozenLayers) serializer.Serialize(mIgnoreFrozenLayers, "IgnoreFrozenLayers");
            // One FrozenLayer entry per name, in list order; an empty list writes nothing.
            foreach (string name in mFrozenLayerList) serializer.Serialize(name, "FrozenLayer");
            serializer.Serialize(mGridMode, "GridMode");
            serializer.Serialize(mGridSpaceX, "GridSpaceX");
            serializer.Serialize(mGridSpaceY, "GridSpaceY");
            serializer.Serialize(mSnapMode, "SnapMode");
            serializer.Serialize(mSnapSpaceX, "SnapSpaceX");
            serializer.Serialize(mSnapSpaceY, "SnapSpaceY");
            serializer.Serialize(mSnapAngle, "SnapAngle");
            serializer.Serialize(mSnapBase, "SnapBase");
            serializer.Serialize(mOrthoMode, "OrthoMode");
            serializer.Serialize(mPolarTrack, "PolarTrack");
            serializer.Serialize(mPolarTrackAngle, "PolarTrackAngle");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base class gets each field first, and only names it does not handle reach the
            // switch.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                // Fields are assigned directly, bypassing Set, so loading raises no modify events
                // and records no history; a value of the wrong type makes the cast throw.
                case "Center": mCenter = (gPoint)value; break;
                case "Width": mWidth = (double)value; break;
                case "Height": mHeight = (double)value; break;
                case "ViewCenter": mViewCenter = (gPoint)value; break;
                case "ViewSize": mViewSize = (double)value; break;
                case "World2ViewMatrix": mWorld2ViewMatrix = (Matrix)value; break;
                case "World2UserMatrix": mWorld2UserMatrix = (Matrix)value; break;
                case "RenderMode": mRenderMode = (vdRender.Mode)value; break;
                case "PerspectiveMod": mPerspectiveMod = (vdRender.VdConstPerspectiveMod)value; break;
                case "LensAngle": mLensAngle = (double)value; break;
                case "FocalLength": mFocalLength = (double)value; break;
                case "IsOn": mIsOn = (bool)value; break;
                case "isLock": mLock = (bool)value; break;
                // The as cast leaves the clip figure null when the value is not a vdFigure.
                case "ClipObj": mClipObj = value as vdFigure; break;
                case "BkColorEx": mBkColorEx = Color.FromArgb((int)value); break;
                case "IgnoreFrozenLayers": mIgnoreFrozenLayers = (bool)value; break;
                // Each entry is appended to the existing list, so a list that already holds names
                // keeps them and grows.
                case "FrozenLayer": mFrozenLayerList.AddItem((string)value); break;
                case "GridMode": mGridMode = (bool)value; break;
                case "GridSpaceX": mGridSpaceX = (double)value; break;
                case "GridSpaceY": mGridSpaceY = (double)value; break;
                case "SnapMode": mSnapMode = (bool)value; break;
                case "SnapSpaceX": mSnapSpaceX = (double)value; break;
                case "SnapSpaceY": mSnapSpaceY = (double)value; break;
                case "SnapAngle": mSnapAngle = (double)value; break;
                case "SnapBase": mSnapBase = (gPoint)value; break;
                case "OrthoMode": mOrthoMode = (bool)value; break;
                case "PolarTrack": mPolarTrack = (bool)value; break;
                case "PolarTrackAngle": mPolarTrackAngle = (double)value; break;
                // Unknown names return false so the caller can handle them.
                default: return false;
            }
            return true;
        }
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.Actions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.vdPrimaries
{
    // The fields, the grid/snap/ortho/polar settings, the zoom and the file fields of the layout.
    public partial class vdLayout
    {
        #region fields
        vdEntities mEntities;
        string mName;
        Box mLimits = new Box(new gPoint(0, 0, 0), new gPoint(12, 9, 0));
        bool mGridMode = false;
        vdRender.GridDrawingStyle mGridDrawingStyle = vdRender.GridDrawingStyle.Points;
        GridMeasured mGridMeasured;
        bool mOrthoMode = false;
        bool mPolarTrack = false;
        bool mPolarTrackLock = false;
        PolarTrackActionFlags mPolarTrackActionFlag = PolarTrackActionFlags.None;
        vdSectionClips mSections;
        bool mSnapMode = false;
        vdViewport mActiveViewPort;
        bool mDisableShowPrinterPaper = false;
        bool mDisableScreenPaint = false;
        MiviTro.Professional.DragDrop.DropTarget mDropImplement;
        Color mEdgeColor = Color.Empty;
        bool mShowHidenEdges = false;
        vdRender.ViewportLTScaleFlag mViewportLTScale = vdRender.ViewportLTScaleFlag.Default;
        double mMouseElevation = 0.0;
        #endregion

        #region grid, snap, ortho and polar track
        public virtual bool GridMode
        {
            get { return mGridMode; }
            set
            {
                if (mGridMode == value) return;
                if (!RaiseOnBeforeModify("GridMode", value)) return;
                AddHistory("GridMode", value);
                mGridMode = value;
                RaiseOnAfterModify("GridMode");
            }
        }
        public double GridSpaceX
        {
            get { return mGridSpaceX; }
            set
            {
                if (mGridSpaceX.Equals(value)) return;
                if (!RaiseOnBeforeModify("GridSpaceX", value)) return;
                AddHistory("GridSpaceX", value);
                mGridSpaceX = value;
                RaiseOnAfterModify("GridSpaceX");
            }
        }
        public double GridSpaceY
        {
            get { return mGridSpaceY; }
            set
            {
                if (mGridSpaceY.Equals(value)) return;
                if (!RaiseOnBeforeModify("GridSpaceY", value)) return;
                AddHistory("GridSpaceY", value);
                mGridSpaceY = value;
                RaiseOnAfterModify("GridSpaceY");
            }
        }
        public vdRender.GridDrawingStyle GridStyle
        {
            get { return mGridDrawingStyle; }
            set
            {
                if (mGridDrawingStyle == value) return;
                if (!RaiseOnBeforeModify("GridStyle", value)) return;
                AddHistory("GridStyle", value);
                mGridDrawingStyle = value;
                RaiseOnAfterModify("GridStyle");
            }
        }
        [Browsable(false)]
        public virtual GridMeasured GridMeasure
        {
            get
            {
                if (mGridMeasured == null) mGridMeasured = new GridMeasured(this);
                return mGridMeasured;
            }
        }
        public bool SnapMode
        {
            get { return mSnapMode; }
            set
            {
                if (mSnapMode == value) return;
                if (!RaiseOnBeforeModify("SnapMode", value)) return;
                AddHistory("SnapMode", value);
                mSnapMode = value;
                RaiseOnAfterModify("SnapMode");
            }
        }
        public vdRender.SnapModeFlags SnapModeAffect
        {
            get { return mSnapModeAffect; }
            set { mSnapModeAffect = value; }
        }
        public double SnapSpaceX
        {
            get { return mSnapSpaceX; }
            set
            {
                if (mSnapSpaceX.Equals(value)) return;
                if (!RaiseOnBeforeModify("SnapSpaceX", value)) return;
                AddHistory("SnapSpaceX", value);
                mSnapSpaceX = value;
                RaiseOnAfterModify("SnapSpaceX");
            }
        }
        public double SnapSpaceY
        {
            get { return mSnapSpaceY; }
            set
            {
                if (mSnapSpaceY.Equals(value)) return;
                if (!RaiseOnBeforeModify("SnapSpaceY", value)) return;
                AddHistory("SnapSpaceY", value);
                mSnapSpaceY = value;
                RaiseOnAfterModify("SnapSpaceY");
            }
        }
        public gPoint SnapBase
        {
            get { return mSnapBase; }
            set
            {
                if (value == null || mSnapBase.AreEqual(value, Globals.DefaultPointEquality)) return;
                if (!RaiseOnBeforeModify("SnapBase", value)) return;
                AddHistory("SnapBase", value);
                mSnapBase = new gPoint(value);
                RaiseOnAfterModify("SnapBase");
            }
        }
        public bool OrthoMode
        {
            get { return mOrthoMode; }
            set
            {
                if (mOrthoMode == value) return;
                if (!RaiseOnBeforeModify("OrthoMode", value)) return;
                AddHistory("OrthoMode", value);
                mOrthoMode = value;
                RaiseOnAfterModify("OrthoMode");
            }
        }
        public vdRender.OrthoModeAxisEnum OrthoModeAxis
        {
            get { return mOrthoModeAxis; }
            set { mOrthoModeAxis = value; }
        }
        public bool PolarTrack
        {
            get { return mPolarTrack; }
            set
            {
                if (mPolarTrack == value) return;
                if (!RaiseOnBeforeModify("PolarTrack", value)) return;
                AddHistory("PolarTrack", value);
                mPolarTrack = value;
                RaiseOnAfterModify("PolarTrack");
            }
        }
        public bool PolarTrackLock
        {
            get { return mPolarTrackLock; }
            set { mPolarTrackLock = value; }
        }
        public double PolarTrackAngle
        {
            get { return mPolarTrackAngle; }
            set { mPolarTrackAngle = value; }
        }
        public bool PolarTrackInfinityLineDraw
        {
            get { return mPolarTrackInfinityLineDraw; }
            set { mPolarTrackInfinityLineDraw = value; }
        }
        public PolarTrackActionFlags PolarTrackActionFlag
        {
            get { return mPolarTrackActionFlag; }
            set { mPolarTrackActionFlag = value; }
        }
        #endregion

        #region other settings
        public Color EdgeColor
        {
            get { return mEdgeColor; }
            set { mEdgeColor = value; }
        }
        public bool ShowHidenEdges
        {
            get { return mShowHidenEdges; }
            set { mShowHidenEdges = value; }
        }
        public vdRender.ViewportLTScaleFlag ViewportLTScale
        {
            get { return mViewportLTScale; }
            set { mViewportLTScale = value; }
        }
        public bool VisibleOnForms
        {
            get { return mVisibleOnForms; }
            set { mVisibleOnForms = value; }
        }
        public double MouseElevation
        {
            get { return mMouseElevation; }
            set { mMouseElevation = value; }
        }
        public vdRenderGlobalProperties.SelectionPreviewFlags SelectionPreview
        {
            get { return mSelectionPreview; }
            set { mSelectionPreview = value; }
        }
        /// <summary>The printer settings of the layout.</summary>
        public vdPrint Printer
        {
            get
            {
                if (mPrinter == null) mPrinter = new vdPrint();
                if (mPrinter.Layout != this) mPrinter.SetLayout(this);
                return mPrinter;
            }
        }
        /// <summary>The section clips of the layout.</summary>
        public vdSectionClips Sections
        {
            get
            {
                if (mSections == null)
                {
                    mSections = new vdSectionClips();
                    mSections.InternalSetOwner(this);
                    if (Document != null) mSections.SetDocument(Document, !IsDocumentRegister);
                }
                return mSections;
            }
        }
        /// <summary>The section clips that are on.</summary>
        public vdSectionClips AppliedSections()
        {
            vdSectionClips ret = new vdSectionClips();
            if (mSections == null) return ret;
            foreach (vdSectionClip clip in mSections)
                if (!clip.Deleted && clip.Enable) ret.AddItem(clip);
            return ret;
        }
        /// <summary>The entities of the active viewport's view, or of the layout.</summary>
        public vdEntities LayoutOrViewPortEntities()
        {
            return Entities;
        }
        #endregion


        #region points, viewports and drawing steps
        /// <summary>True while the document keeps the actions from running.</summary>
        [Browsable(false)]
        public bool FreezeActions
        {
            get { return Document != null && Document.IsActionsFrozen; }
        }

        /// <summary>The point of the world in the coordinate system world2ecs takes it to.</summary>
        public static gPoint WorldToRealECSPoint(gPoint worldPoint, Matrix world2ecs)
        {
            return world2ecs.Transform(worldPoint);
        }

        /// <summary>The picture of the layout drawn last (null before it is drawn): the memory image of its graphics context, which the render draws into only while it draws.</summary>
        [Browsable(false)]
        public Bitmap MemoryBitmap
        {
            get { return Render.GraphicsContext != null ? Render.GraphicsContext.MemoryBitmap : Render.MemoryBitmap; }
        }

        /// <summary>The bitmap the document draws into (its graphics context).</summary>
        internal BitmapWrapper mMemoryBitmapClass
        {
            get { return Document == null ? null : Document.GlobalRenderProperties.GraphicsContext; }
        }

        /// <summary>The point of the user plane (elevation 0) that shows where the world point does, in user coordinates.</summary>
        internal gPoint RealWorldToRealUCSPoint(gPoint realWorldPoint)
        {
            return RealWorldToRealUCSPoint(realWorldPoint, 0.0);
        }

        /// <summary>The point on the plane of the user coordinate system, at elevation, that shows at the view point, in user coordinates.</summary>
        internal gPoint ViewToRealUCSPoint(gPoint viewPoint, double elevation)
        {
            return ViewToRealUCSPoint(viewPoint, elevation, World2ViewMatrix.GetInvertion(), World2UserMatrix, Render);
        }

        /// <summary>The view ray through viewPoint cut by the plane z = elevation of the user system (world2user), in user coordinates; the view point itself when the ray runs in that plane.</summary>
        internal static gPoint ViewToRealUCSPoint(gPoint viewPoint, double elevation, Matrix view2world, Matrix world2user, vdRender render)
        {
            gPoint w1 = view2world.Transform(new gPoint(viewPoint.x, viewPoint.y, viewPoint.z));
            gPoint w2 = view2world.Transform(new gPoint(viewPoint.x, viewPoint.y, viewPoint.z + 1.0));
            gPoint u1 = world2user.Transform(w1);
            gPoint u2 = world2user.Transform(w2);
            double dz = u2.z - u1.z;
            if (Math.Abs(dz) < 1e-12) return u1;
            double t = (elevation - u1.z) / dz;
            return new gPoint(u1.x + t * (u2.x - u1.x), u1.y + t * (u2.y - u1.y), elevation);
        }

        /// <summary>The viewport of the layout under the pixel (the last drawn one first); null when none.</summary>
        public vdViewport GetViewportFromPoint(Point pixel)
        {
            vdViewport[] viewports = GetViewports();
            if (viewports == null || viewports.Length == 0) return null;
            gPoint view = Render.View2PixelMatrix.GetInvertion().Transform(new gPoint(pixel.X, pixel.Y, 0));
            gPoint world = World2ViewMatrix.GetInvertion().Transform(view);
            for (int i = viewports.Length - 1; i >= 0; i--)
            {
                vdViewport vp = viewports[i];
                if (vp == null || vp.Deleted) continue;
                Box b = vp.BoundingBox;
                if (b != null && !b.IsEmpty && b.PointInBox(world)) return vp;
            }
            return null;
        }

        /// <summary>The figures of the layout inside the view box, with the matrices that bring them to the view.</summary>
        public SelectedObjectArray GetTransformedSelectedObjects(Box SelectionViewBox)
        {
            return SelectedObjectArray.GetTransformedSelectedObjects(LayoutOrViewPortEntities(), SelectionViewBox, Render, AppliedSections(),
                Document != null && Document.IgnoreLockLayers, false);
        }

        /// <summary>The figures inside (or, isCrossing, touching) the view polygon.</summary>
        public SelectedObjectArray GetTransformedSelectedObjects(gPoints SelectionViewPolygon, bool isCrossing)
        {
            return SelectedObjectArray.GetTransformedSelectedObjects(LayoutOrViewPortEntities(), SelectionViewPolygon, isCrossing, Render, AppliedSections(),
                Document != null && Document.IgnoreLockLayers, false);
        }

        /// <summary>The snap points around the pixel Pt (see the overload with the action).</summary>
        public OsnapPoints GetOsnapPoints(Point Pt, int SelectingSize, gPoint pickpoi, gPoint LastPoi, OsnapMode mode, OsnapPoint ApparentEntitity, bool BreakOnMessage)
        {
            return GetOsnapPoints(Pt, SelectingSize, pickpoi, LastPoi, mode, ApparentEntitity, BreakOnMessage, null, false);
        }

        /// <summary>A layout draws the paper of its printer; the model does not.</summary>
        internal virtual bool CanDrawPrinterPaper(vdRender render)
        {
            return !mDisableShowPrinterPaper && !IsModel && Document != null && !Document.DisableShowPrinterPaper;
        }

        /// <summary>Draws the figures cut by the section clips with their offset (the layout has none to add).</summary>
        internal virtual void DrawSectionOffsetEntities(vdEntities entities, vdRender render, vdSectionClips sections, bool FireMeterProgress, ref vdRender.DrawStatus ret)
        {
        }

        /// <summary>Draws the axis of the user coordinate system over the drawing, at its origin, while the document and the layout show it.</summary>
        internal virtual void DrawOverAllAxis(vdRender render)
        {
            if (render == null || Document == null || !Document.ShowUCSAxis || !ShowUCSAxis) return;
            DrawCCSAxis(render, true, true, true, true, Color.Red, Color.Green, Color.Blue);
        }

        /// <summary>
        /// Draws the layout on the started render r: the document's OnDraw may draw it instead; the background (unless OnDrawBackground
        /// drew it), the printer's paper, the grid under and over the figures, OnDrawAfter, the axis, then OnDrawOverAll over all.
        /// </summary>
        void DrawLayout(vdRender r)
        {
            if (Document != null && Document.RaiseOnDraw(r)) return;
            if (Document == null || !Document.RaiseOnDrawBackground(r)) r.Clear(r.BkColor);
            if (CanDrawPrinterPaper(r) && !Printer.PrintWindow.IsEmpty) r.DrawBoundBox(this, Printer.PrintWindow);
            DrawGrid(r, true);
            DrawFigures(r, true);
            DrawGrid(r, false);
            if (Document != null) Document.RaiseOnDrawAfter(r);
            DrawOverAllAxis(r);
            if (Document != null) Document.RaiseOnDrawOverAll(r);
        }

        /// <summary>Draws the figures of the layout on the started render r, cut by the layout's section clips and lit by the document's lights.</summary>
        void DrawFigures(vdRender r, bool FireMeterProgress)
        {
            vdSectionClips sections = AppliedSections();
            vdRender.DrawStatus status = Entities.Draw(r, sections, Document != null ? Document.Lights : null, FireMeterProgress);
            DrawSectionOffsetEntities(Entities, r, sections, FireMeterProgress, ref status);
        }
        #endregion

        #region pictures of the layout
        /// <summary>Draws the figures of the layout into gr: the view is the layout's, showing the area (world, the extents when null) in width x height pixels; a worker thread draws with a state of its own in the document (OnThreadFinished tells when it is done).</summary>
        public void RenderToGraphics(Graphics gr, Box renderingArea, int width, int height)
        {
            Document.StartThread("RenderToGraphics");
            try { RenderToGraphics(gr, renderingArea, width, height, null, null); }
            finally { Document.EndThread(); }
        }

        /// <summary>As RenderToGraphics; with a printer, on white paper in the printer's color display (black and white as bmColor), applied to bmp, the image of gr.</summary>
        internal void RenderToGraphics(Graphics gr, Box renderingArea, int width, int height, vdPrint printer, Bitmap bmp)
        {
            if (gr == null || width <= 0 || height <= 0) return;
            Box area = (renderingArea != null && !renderingArea.IsEmpty) ? renderingArea : GetExtents();
            Box vbox = ViewBoxOf(area);
            GDIPlusRender r = new GDIPlusRender(Render);
            r.graphics = gr;
            r.UpperLeft = new Point(0, 0);
            r.Width = width;
            r.Height = height;
            r.CurrentMatrix = World2ViewMatrix;
            if (!vbox.IsEmpty)
            {
                double w = vbox.Max.x - vbox.Min.x, h = vbox.Max.y - vbox.Min.y;
                r.ViewCenter = new gPoint((vbox.Min.x + vbox.Max.x) / 2.0, (vbox.Min.y + vbox.Max.y) / 2.0);
                double size = Math.Max(h, w * height / width);
                r.ViewSize = size > 0.0 ? size : 1.0;
            }
            if (printer != null)
            {
                r.MemoryBitmap = bmp;
                r.Palette = Document.Palette.AsSystemPalette();
                r.Palette.SetBkColorFixForground(Color.White);
                printer.PrintStyleTable.UpdateRenderPalette(r.Palette);
                r.ColorPalette = printer.OutInBlackWhite ? vdRender.ColorDisplay.bmColor : printer.ColorPalette;
            }
            DrawEntitiesWith(r, printer != null);
        }

        /// <summary>Draws the current view of the layout into bmp (scaled to its size).</summary>
        public void RenderToBitmap(Bitmap bmp)
        {
            if (bmp == null) return;
            using (Graphics gr = Graphics.FromImage(bmp))
            {
                GDIPlusRender r = new GDIPlusRender(Render);
                r.graphics = gr;
                r.MemoryBitmap = bmp;
                r.UpperLeft = new Point(0, 0);
                r.Width = bmp.Width;
                r.Height = bmp.Height;
                r.CurrentMatrix = World2ViewMatrix;
                r.ViewCenter = ViewCenter;
                r.ViewSize = ViewSize;
                DrawEntitiesWith(r, false);
            }
        }

        void DrawEntitiesWith(vdRender r, bool onPaper)
        {
            Color bk = onPaper ? r.Palette.Background : vdRender.IsColorEmpty(BkColorEx) ? (Document != null ? Document.Palette.Background : Color.White) : BkColorEx;
            r.BkColor = bk;
            r.StartDraw(true);
            if (!r.Started) return;
            r.Clear(bk);
            DrawFigures(r, false);
            r.EndDraw();
        }
        #endregion

        #region redraw and zoom
        /// <summary>Called when the layout becomes the active layout of its document.</summary>
        internal void Activated()
        {
            Invalidate();
        }

        /// <summary>Called when another layout becomes the active one.</summary>
        internal void DeActivated()
        {
        }

        /// <summary>Marks the layout to be drawn again at the next paint of its control.</summary>
        public void Invalidate()
        {
            if (Document != null && Document.ActionControl != null && !Document.ActionControl.IsDisposed)
                Document.ActionControl.Invalidate();
        }

        /// <summary>Draws the layout again (now when doitNow).</summary>
        public void Redraw(bool doitNow)
        {
            Invalidate();
            if (doitNow && Document != null && Document.ActionControl != null && !Document.ActionControl.IsDisposed)
                Document.ActionControl.Update();
        }

        public void Refresh()
        {
            Redraw(true);
        }

        /// <summary>The corners of box in view coordinates.</summary>
        Box ViewBoxOf(Box box)
        {
            Box ret = new Box();
            if (box == null || box.IsEmpty) return ret;
            Matrix w2v = World2ViewMatrix;
            foreach (double x in new double[] { box.Min.x, box.Max.x })
                foreach (double y in new double[] { box.Min.y, box.Max.y })
                    foreach (double z in new double[] { box.Min.z, box.Max.z })
                        ret.AddPoint(w2v.Transform(new gPoint(x, y, z)));
            return ret;
        }

        /// <summary>Shows the view box (in view coordinates): its center in the middle, its height or width (times margin) filling the area.</summary>
        void ZoomViewBox(Box vbox, double margin = 1.05)
        {
            if (vbox == null || vbox.IsEmpty) return;
            AddCurentZoomToHistory();
            double h = vbox.Max.y - vbox.Min.y;
            double w = vbox.Max.x - vbox.Min.x;
            double aspect = (Render.Height > 0 && Render.Width > 0) ? (double)Render.Width / Render.Height : 1.0;
            double size = Math.Max(h, w / aspect);
            if (size <= 0) size = 1.0;
            ViewCenter = new gPoint((vbox.Min.x + vbox.Max.x) / 2.0, (vbox.Min.y + vbox.Max.y) / 2.0, 0);
            ViewSize = size * margin;
        }

        /// <summary>Shows all the figures of the layout, their extents calculated again.</summary>
        public void ZoomExtents()
        {
            Box b = new Box(Entities.GetBoundingBox(true, true));
            if (b == null || b.IsEmpty) b = new Box(Limits);
            ZoomViewBox(ViewBoxOf(b));
        }

        /// <summary>Shows the figures, their extents calculated again, and the limits of the layout.</summary>
        public void ZoomAll()
        {
            Box b = new Box(Limits);
            Box ext = new Box(Entities.GetBoundingBox(true, true));
            if (ext != null && !ext.IsEmpty) b.AddBox(ext);
            ZoomViewBox(ViewBoxOf(b));
        }

        /// <summary>Shows the rectangle of the view points w1, w2 (the callers pass view coordinates).</summary>
        public void ZoomWindow(gPoint w1, gPoint w2)
        {
            if (w1 == null || w2 == null) return;
            Box b = new Box();
            b.AddPoint(w1);
            b.AddPoint(w2);
            ZoomViewBox(b, 1.0);
        }

        /// <summary>Zooms in (scalefactor below 1) or out about the view center.</summary>
        public void ZoomScale(double scalefactor)
        {
            if (scalefactor <= 0) return;
            AddCurentZoomToHistory();
            ViewSize = ViewSize * scalefactor;
        }

        public void AddCurentZoomToHistory()
        {
            AddCurentZoomToHistory("");
        }

        public void AddCurentZoomToHistory(string commandid)
        {
            zoomHistoryStack.Push(new zoomHistory(this, commandid));
        }

        /// <summary>Goes back to the view before the last zoom; false when there is none.</summary>
        public bool ZoomPrevious()
        {
            if (zoomHistoryStack.Count == 0) return false;
            zoomHistoryStack.Pop().Apply(this);
            return true;
        }

        /// <summary>Takes the view (center, size, matrix, render mode) of the named view.</summary>
        public void SetFromView(vdView view)
        {
            if (view == null) return;
            AddCurentZoomToHistory();
            World2ViewMatrix = view.ViewWorldToViewMatrix;
            ViewCenter = view.ViewCenter;
            ViewSize = view.ViewSize;
            RenderMode = view.ViewRenderMode;
            PerspectiveMod = view.ViewPerspectiveMod;
        }

        /// <summary>Copies the properties (not the figures) of another layout.</summary>
        public void MatchPropertiesWithoutEntities(vdPrimary _from, vdDocument thisdocument)
        {
            vdLayout from = _from as vdLayout;
            if (from == null) return;
            mName = from.Name;
            mLimits = new Box(from.Limits);
            mGridMode = from.mGridMode; mGridSpaceX = from.mGridSpaceX; mGridSpaceY = from.mGridSpaceY; mGridDrawingStyle = from.mGridDrawingStyle;
            mSnapMode = from.mSnapMode; mSnapSpaceX = from.mSnapSpaceX; mSnapSpaceY = from.mSnapSpaceY; mSnapBase = new gPoint(from.mSnapBase);
            mSnapModeAffect = from.mSnapModeAffect; mOrthoMode = from.mOrthoMode; mOrthoModeAxis = from.mOrthoModeAxis;
            mPolarTrack = from.mPolarTrack; mPolarTrackAngle = from.mPolarTrackAngle; mPolarTrackLock = from.mPolarTrackLock;
            mBkColorEx = from.mBkColorEx; mEdgeColor = from.mEdgeColor; mShowHidenEdges = from.mShowHidenEdges;
            mDisableShowPrinterPaper = from.mDisableShowPrinterPaper;
            World2ViewMatrix = from.World2ViewMatrix;
            World2UserMatrix = from.World2UserMatrix;
            ViewCenter = from.ViewCenter;
            ViewSize = from.ViewSize;
            RenderMode = from.RenderMode;
        }
        #endregion

        /// <summary>The figures, sections and printer of the layout join its document too.</summary>
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            bool ret = base.SetDocument(document, isDocumentUnregister);
            // the layout draws through the render properties (and the graphics context) of its document
            if (document != null) Render.GlobalProperties = document.GlobalRenderProperties;
            if (mEntities != null)
            {
                if (mEntities.Owner == null) mEntities.InternalSetOwner(this);
                mEntities.SetDocument(document, isDocumentUnregister);
            }
            if (mSections != null) mSections.SetDocument(document, isDocumentUnregister);
            if (mPrinter != null && mPrinter.Layout != this) mPrinter.SetLayout(this);
            return ret;
        }

        /// <summary>Writes the fields DeSerialize reads.</summary>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(Name, "Name");
            serializer.Serialize(RenderMode, "RenderMode");
            serializer.Serialize(World2ViewMatrix, "World2ViewMatrix");
            serializer.Serialize(World2UserMatrix, "World2UserMatrix");
            serializer.Serialize(ViewCenter, "ViewCenter");
            serializer.Serialize(ViewSize, "ViewSize");
            // an empty color is left out, so the reader keeps it empty (Color.FromArgb(0) is transparent black)
            if (mBkColorEx != Color.Empty) serializer.Serialize(mBkColorEx.ToArgb(), "BkColorEx");
            if (mEdgeColor != Color.Empty) serializer.Serialize(mEdgeColor.ToArgb(), "EdgeColor");
            serializer.Serialize(mLimits, "Limits");
            serializer.Serialize(mGridSpaceX, "mGridSpaceX");
            serializer.Serialize(mGridSpaceY, "mGridSpaceY");
            serializer.Serialize(mGridMode, "mGridMode");
            serializer.Serialize(mGridDrawingStyle, "GridStyle");
            serializer.Serialize(mSnapMode, "mSnapMode");
            serializer.Serialize(mSnapModeAffect, "mSnapModeAffect");
            serializer.Serialize(mSnapSpaceX, "mSnapSpaceX");
            serializer.Serialize(mSnapSpaceY, "mSnapSpaceY");
            serializer.Serialize(mSnapBase, "mSnapBase");
            serializer.Serialize(mOrthoMode, "mOrthoMode");
            serializer.Serialize(mOrthoModeAxis, "mOrthoModeAxis");
            serializer.Serialize(mPolarTrack, "mPolarTrack");
            serializer.Serialize(mPolarTrackAngle, "mPolarTrackAngle");
            serializer.Serialize(mPolarTrackLock, "mPolarTrackLock");
            serializer.Serialize(mShowHidenEdges, "ShowHidenEdges");
            serializer.Serialize(mDisableShowPrinterPaper, "DisableShowPrinterPaper");
            serializer.Serialize(ColorPalette, "ColorPalette");
            serializer.Serialize(RenderingFilter, "RenderingFilter");
            if (BkGradientColor != Color.Empty) serializer.Serialize(BkGradientColor.ToArgb(), "BkGradientColor");
            serializer.Serialize(BkGradientAngle, "BkGradientAngle");
            serializer.Serialize(CurveResolution, "CurveResolution");
            serializer.Serialize(SnapStyle, "SnapStyle");
            serializer.Serialize(SnapIso, "SnapIso");
            serializer.Serialize(SnapAngle, "SnapAngle");
            serializer.Serialize(mPolarTrackActionFlag, "mPolarTrackActionFlag");
            serializer.Serialize(ViewportLTScale, "ViewportLTScale");
            serializer.Serialize(LensAngle, "LensAngle");
            serializer.Serialize(FocalLength, "FocalLength");
            serializer.Serialize(PerspectiveMod, "PerspectiveMod");
            serializer.Serialize(ShowUCSAxis, "ShowUCSAxis");
            if (mPrinter != null) serializer.Serialize(mPrinter, "Printer");
            if (mSections != null && mSections.Count > 0) serializer.Serialize(mSections, "Sections");
            serializer.Serialize(Entities, "Entities");
        }
    }
}

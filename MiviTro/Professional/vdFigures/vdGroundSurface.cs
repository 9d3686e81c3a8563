/*
 * Keeps scattered 3D points and lazily builds a triangulation and a set of contour polylines from
 * them, caching each in a field until something clears it. Changing the points, the contour levels
 * or FitContours, calling Invalidate, or matching properties drops the cached contours, and the
 * triangles too unless LockTriangles is set. The next read of Triangles or Contours then rebuilds
 * them. Draw reads those two properties according to the DispMode bits. Only settings and points
 * are serialized, so triangles and contours are always rebuilt after loading.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// A terrain surface: the Delaunay triangulation (in XY) of scattered 3D points, drawn as a mesh
    /// and/or as contour lines at ContourLevels.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdGroundSurface))]
    [Guid("9D1F3B5C-7E9A-4B2C-8D4E-6F8A0B2C4D6E")]
    public class vdGroundSurface : vdFigure, IvdGroundSurface
    {
        /// <summary>What the surface draws.</summary>
        [Flags]
        public enum DisplayMode
        {
            Triangles = 1,
            Contours = 2,
            /// <summary>
            /// Equals Triangles | Contours, so the two bit tests in Draw both pass for it.
            /// </summary>
            TrianglesAndContours = 3,
        }

        /// <summary>
        /// By default only the triangles are drawn, with no contours.
        /// </summary>
        DisplayMode mDispMode = DisplayMode.Triangles;
        double mMeshSize;
        gPoints mPoints;
        /// <summary>
        /// Cached triangulation; null means the Triangles getter rebuilds it from Points on its
        /// next read.
        /// </summary>
        gTriangles mTriangles;
        bool mFitContours;
        bool mGradientFill;
        vdColor mGradientMinimunColor;
        vdColor mGradientMaximunColor;
        DoubleArray mContourLevels;
        /// <summary>
        /// Cached contours; null means the Contours getter rebuilds them from ContourLevels on its
        /// next read.
        /// </summary>
        vdPolyCurves mContours;
        /// <summary>
        /// When true, the Points setter and Invalidate keep the cached triangles even though the
        /// points change; Transformby and MatchProperties still clear them.
        /// </summary>
        bool mLockTriangles;
        vdMappedImages mMappedImages;
        double mSmoothAngle = -1;

        public vdGroundSurface() { }

        /// <summary>
        /// Registers the document without adding the figure to it, then applies the document's
        /// default properties.
        /// </summary>
        public vdGroundSurface(vdDocument doc) : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        public DisplayMode DispMode { get { return mDispMode; } set { mDispMode = value; } }
        public double MeshSize { get { return mMeshSize; } set { mMeshSize = value; } }
        /// <summary>
        /// Contours are dropped because the fitting flag is applied only when the polylines are
        /// built.
        /// </summary>
        public bool FitContours { get { return mFitContours; } set { mFitContours = value; mContours = null; } }
        public bool GradientFill { get { return mGradientFill; } set { mGradientFill = value; } }
        public vdColor GradientMinimunColor { get { if (mGradientMinimunColor == null) mGradientMinimunColor = new vdColor(Color.Blue); return mGradientMinimunColor; } set { mGradientMinimunColor = value; } }
        public vdColor GradientMaximunColor { get { if (mGradientMaximunColor == null) mGradientMaximunColor = new vdColor(Color.Red); return mGradientMaximunColor; } set { mGradientMaximunColor = value; } }
        public bool LockTriangles { get { return mLockTriangles; } set { mLockTriangles = value; } }
        public double SmoothAngle { get { return mSmoothAngle; } set { mSmoothAngle = value; } }
        public vdMappedImages MappedImages { get { if (mMappedImages == null) mMappedImages = new vdMappedImages(); return mMappedImages; } }

        public gPoints Points
        {
            get { if (mPoints == null) mPoints = new gPoints(); return mPoints; }
            set
            {
                // If a before-modify handler refuses the value, nothing is stored, no history is
                // recorded and the caches stay as they are.
                if (!RaiseOnBeforeModify("Points", value)) return;
                AddHistory("Points", value);
                mPoints = value;
                // With LockTriangles set, the old triangles are still drawn over the new points
                // until Transformby or MatchProperties clears them.
                if (!mLockTriangles) mTriangles = null;
                mContours = null;
                RaiseOnAfterModify("Points");
            }
        }

        public DoubleArray ContourLevels
        {
            get { if (mContourLevels == null) mContourLevels = new DoubleArray(); return mContourLevels; }
            // The array is kept by reference, so adding to it in place does not clear the cached
            // contours; only assigning a new array does.
            set { mContourLevels = value; mContours = null; }
        }

        /// <summary>The triangles of the points, made on first read.</summary>
        public gTriangles Triangles
        {
            get
            {
                // Triangulates with the Z direction as the view normal, so the mesh is built from
                // the points' XY positions.
                if (mTriangles == null) mTriangles = Points.Triangulate(Vector.v001);
                return mTriangles;
            }
        }

        /// <summary>The contour lines at ContourLevels, made on first read.</summary>
        public vdPolyCurves Contours
        {
            get
            {
                if (mContours != null) return mContours;
                mContours = new vdPolyCurves();
                // Each level becomes a horizontal plane through (0,0,level). A level that cuts no
                // triangle adds no group, so for levels {10,20,30} with all points below 30,
                // Contours holds two groups, not three.
                foreach (double level in ContourLevels) CalculateContours(new gPoint(0, 0, level), Vector.v001, ref mContours);
                return mContours;
            }
        }

        public double MinLevel()
        {
            // An empty point list gives 0 instead of the limits of an empty box.
            return Points.Count == 0 ? 0 : Points.GetBox().ZMin;
        }

        public double MaxLevel()
        {
            return Points.Count == 0 ? 0 : Points.GetBox().ZMax;
        }

        public void CalculateContourLevels(double step, double minLevel, double maxLevel)
        {
            DoubleArray levels = new DoubleArray();
            if (step > 0)
                for (double l = Math.Ceiling(minLevel / step) * step; l <= maxLevel; l += step) levels.Add(l);
            // Assigning through the property also drops the cached contours.
            ContourLevels = levels;
        }

        /// <summary>Adds to result the lines where the plane cuts the triangles.</summary>
        public void CalculateContours(gPoint planePoint, Vector planeNormal, ref vdPolyCurves result)
        {
            // A null result is replaced by a new collection, which reaches the caller through ref.
            if (result == null) result = new vdPolyCurves();
            vdCurves curves = new vdCurves();
            // Each point list returned by the plane cut becomes one polyline with the surface's
            // figure properties.
            foreach (gPoints line in Triangles.IntersectWithPlane(planeNormal, planePoint, Globals.DefaultPointEquality))
            {
                vdPolyline pl = new vdPolyline(Document, line);
                pl.MatchProperties(this, Document);
                if (mFitContours) pl.SPlineFlag = MiviTro.Professional.Constants.VdConstSplineFlag.SFlagFITTING;
                curves.AddItem(pl);
            }
            // A plane that cuts nothing adds no empty group to result.
            if (curves.Count > 0) result.AddItem(curves);
        }

        public vdPolyface ToMesh(int CurveResolution)
        {
            // The polyface takes the surface's figure properties and the current triangles, which
            // are built first if needed.
            vdPolyface pf = new vdPolyface(Document);
            pf.MatchProperties(this, Document);
            pf.MergeTriangles(Triangles);
            return pf;
        }

        public override Box BoundingBox
        {
            get
            {
                // Points are added only while the box is empty, so the box reflects the points as
                // they were at the first read after it was last emptied.
                if (mBoundBox.IsEmpty) mBoundBox.AddPoints(Points);
                return mBoundBox;
            }
        }

        public override void Invalidate()
        {
            base.Invalidate();
            // Same rule as the Points setter: locked triangles survive, contours never do.
            if (!mLockTriangles) mTriangles = null;
            mContours = null;
        }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {
                // When ListStart returns true, drawing ends at once with the render's status.
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus ret = base.Draw(render);
                if (ret == vdRender.DrawStatus.Successed)
                {
                    if ((mDispMode & DisplayMode.Triangles) != 0)
                    {
                        // Wire modes draw each triangle as a closed outline, and other modes draw
                        // it as a filled polygon.
                        bool wire = render.RenderMode == vdRender.Mode.Wire2d || render.RenderMode == vdRender.Mode.Wire3d || render.RenderMode == vdRender.Mode.Wire2dGdiPlus;
                        foreach (gTriangle t in Triangles)
                        {
                            gPoints p = new gPoints(3);
                            p.Add(t.P1); p.Add(t.P2); p.Add(t.P3);
                            // P1 is added a fourth time to close the outline.
                            if (wire) { p.Add(t.P1); render.DrawPLine(this, p); }
                            else render.DrawSolidPolygon(this, p, vdRender.PolygonType.polygonNormal);
                        }
                    }
                    if ((mDispMode & DisplayMode.Contours) != 0)
                        foreach (vdCurves curves in Contours)
                            foreach (vdCurve c in curves) c.Draw(render);
                    // The result of the draw is taken from the render after all triangles and
                    // contours are drawn.
                    ret = render.StatusDraw;
                }
                AfterDraw(render);
                if (ListEnd(render)) return render.StatusDraw;
                return ret;
            }
        }

        public override gPoints GetGripPoints()
        {
            return GripPointsOf(Points);
        }

        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            // Nothing moves when there are no indexes or a handler of RaiseOnMoveGripPointsAt
            // returns true.
            if (Indexes == null || Indexes.Count == 0 || RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;
            // Works on a clone and assigns it through Points, so history and events see a new
            // value. Indexes outside the point list are skipped.
            gPoints p = (gPoints)Points.Clone();
            foreach (int i in Indexes) if (i >= 0 && i < p.Count) { p[i].x += dx; p[i].y += dy; p[i].z += dz; }
            Points = p;
            Invalidate();
        }

        public override void Transformby(Matrix mat)
        {
            // An identity matrix returns early, leaving all caches and the base state untouched.
            if (mat.IsUnitMatrix()) return;
            gPoints p = (gPoints)Points.Clone();
            mat.Transform(p);
            Points = p;
            // Clears the triangles even when LockTriangles is set, since they would keep the old
            // coordinates.
            mTriangles = null;
            base.Transformby(mat);
        }

        public override vdEntities Explode()
        {
            vdEntities ret = new vdEntities();
            ret.AddItem(ToMesh(0));
            return ret;
        }

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from) return;
            base.MatchProperties(_from, thisdocument);
            vdGroundSurface from = _from as vdGroundSurface;
            if (from == null) return;
            mDispMode = from.mDispMode;
            mMeshSize = from.mMeshSize;
            // Points are cloned, but the contour level array is shared with the source. Gradient
            // colours and mapped images are not copied.
            mPoints = (gPoints)from.Points.Clone();
            mFitContours = from.mFitContours;
            mGradientFill = from.mGradientFill;
            mContourLevels = from.mContourLevels;
            mLockTriangles = from.mLockTriangles;
            mSmoothAngle = from.mSmoothAngle;
            // Both caches are cleared so they are rebuilt from the copied points and levels.
            mTriangles = null;
            mContours = null;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize((int)mDispMode, "DispMode");
            serializer.Serialize(mMeshSize, "MeshSize");
            // Written through the property, so an empty point list is written rather than nothing.
            serializer.Serialize(Points, "Points");
            serializer.Serialize(mFitContours, "FitContours");
            serializer.Serialize(mGradientFill, "GradientFill");
            // Levels are written only after they have been created. When the field is absent on
            // load, the getter makes an empty array.
            if (mContourLevels != null) serializer.Serialize(mContourLevels, "ContourLevels");
            serializer.Serialize(mSmoothAngle, "SmoothAngle");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                // Stored as an int on save, so it is cast back to the enum here.
                case "DispMode": mDispMode = (DisplayMode)(int)value; return true;
                case "MeshSize": mMeshSize = (double)value; return true;
                case "Points": mPoints = (gPoints)value; return true;
                case "FitContours": mFitContours = (bool)value; return true;
                case "GradientFill": mGradientFill = (bool)value; return true;
                case "ContourLevels": mContourLevels = (DoubleArray)value; return true;
                case "SmoothAngle": mSmoothAngle = (double)value; return true;
            }
            return false;
        }
    }
}

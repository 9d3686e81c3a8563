/*
 * A polygon mesh: VertexList holds the points, and FaceList holds five integers per face that
 * refer to them by 1-based index, with signs marking hidden edges. FacePoints turns one face
 * record into its distinct corner points, and triangulation, explode, normals and polyline export
 * read faces through it, while edge drawing reads the raw records. Editing methods append vertices
 * and shifted face records, rebuild the lists through ClippingOperations or Pface3pt, or compact
 * them, then call Invalidate. Draw and the bounding box lock the instance, and serialization
 * writes optional data only when it differs from its default.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.SolidModel;
using BooleanOperation = MiviTro.Professional.vdFigures.BooleanOperation;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// A mesh of faces over a vertex list. FaceList holds 5 integers per face: four 1-based vertex indexes
    /// (a triangle repeats its third index; a negative index hides the edge that starts at it) and a color
    /// index (-1 for the figure's color).
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdPolyface))]
    [Guid("8E2D4C6B-1A3F-4B5D-9C7E-0F1A2B3C4D5E")]
    public class vdPolyface : vdFigure, IvdPolyface, IPolyface, IvdToMesh
    {
        /// <summary>How the faces are drawn.</summary>
        public enum MeshType
        {
            Default = 0,
            COMPLEX = 1,
        }

        /// <summary>
        /// Created lazily by VertexList; face records index it from 1, so list entry 0 is vertex 1.
        /// </summary>
        gPoints mVertexList;
        /// <summary>
        /// Loops run over Count / 5 records, so a partial trailing record is ignored.
        /// </summary>
        Int32Array mFaceList;
        /// <summary>
        /// Cleared by ClearVerticies because the vertex numbering changes there.
        /// </summary>
        DoubleArray mTexCoords;
        ElevatedGradientColors mGradientColors;
        vdMappedImages mMappedImages;
        PolyFaceSelectingMode mSelectingMode = PolyFaceSelectingMode.None;
        PolyFaceFlags mFlag = PolyFaceFlags.None;
        /// <summary>
        /// -1 is the value Serialize treats as unset and does not write.
        /// </summary>
        double mSmoothAngle = -1;
        Color mSectionClipCoverFacesColor = Color.Empty;
        /// <summary>
        /// Passed to ClippingOperations.Combine by CombinePolyfacesEx.
        /// </summary>
        bool mCombineCuttedEdgesVisibility = true;
        MeshType mMeshDrawType = MeshType.Default;

        public vdPolyface() { }

        public vdPolyface(vdDocument doc) : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        #region properties
        public gPoints VertexList
        {
            get
            {
                if (mVertexList == null) mVertexList = new gPoints();
                return mVertexList;
            }
            set
            {
                if (!RaiseOnBeforeModify("VertexList", value)) return;
                AddHistory("VertexList", value);
                mVertexList = value;
                RaiseOnAfterModify("VertexList");
            }
        }

        public Int32Array FaceList
        {
            get
            {
                if (mFaceList == null) mFaceList = new Int32Array();
                return mFaceList;
            }
            set
            {
                if (!RaiseOnBeforeModify("FaceList", value)) return;
                AddHistory("FaceList", value);
                mFaceList = value;
                RaiseOnAfterModify("FaceList");
            }
        }

        public DoubleArray TexCoords { get { return mTexCoords; } set { mTexCoords = value; } }

        public ElevatedGradientColors GradientColors { get { return mGradientColors; } set { mGradientColors = value; } }

        public IElevatedColors Colors { get { return mGradientColors; } }

        public vdMappedImages MappedImages
        {
            get
            {
                if (mMappedImages == null) mMappedImages = new vdMappedImages();
                return mMappedImages;
            }
        }

        public PolyFaceSelectingMode SelectingMode { get { return mSelectingMode; } set { mSelectingMode = value; } }

        public PolyFaceFlags Flag { get { return mFlag; } set { mFlag = value; } }

        public double SmoothAngle { get { return mSmoothAngle; } set { mSmoothAngle = value; } }

        public Color SectionClipCoverFacesColor { get { return mSectionClipCoverFacesColor; } set { mSectionClipCoverFacesColor = value; } }

        public bool CombineCuttedEdgesVisibility { get { return mCombineCuttedEdgesVisibility; } set { mCombineCuttedEdgesVisibility = value; } }

        public virtual MeshType MeshDrawType { get { return mMeshDrawType; } set { mMeshDrawType = value; } }

        /// <summary>
        /// Returns a new gPoint on each read, so changes made to it are not kept.
        /// </summary>
        public gPoint MeshOffset { get { return new gPoint(); } }

        public override Box BoundingBox
        {
            get
            {
                lock (this)
                {
                    // Built from every vertex, including vertices that no face refers to.
                    if (mBoundBox.IsEmpty) mBoundBox.AddPoints(VertexList);
                    return mBoundBox;
                }
            }
        }
        #endregion

        #region faces
        public void AddFaceItem(int Index1, int Index2, int Index3, int Index4, int color)
        {
            // Indexes are stored as given, with no checks, and the color comes last.
            FaceList.Add(Index1);
            FaceList.Add(Index2);
            FaceList.Add(Index3);
            FaceList.Add(Index4);
            FaceList.Add(color);
        }

        /// <summary>Cleans the lists (as after a merge): repeated and unused vertices go and the faces take the new vertex numbers.</summary>
        public void ClearVerticies()
        {
            gPoints vertexList = new gPoints();
            System.Collections.Generic.Dictionary<gPoint, int> newIndex = new System.Collections.Generic.Dictionary<gPoint, int>();
            for (int i = 0; i < FaceList.Count; i++)
            {
                // Walks every face slot except the color slot (i % 5 == 4) and unused zeros,
                // numbering each distinct point from 1 in first-use order. For example, [3, -1, 3,
                // 3, c] becomes [1, -2, 1, 1, c]: old vertex 3 is now 1 and old vertex 1 is now 2.
                if (i % 5 == 4 || FaceList[i] == 0) continue;
                gPoint p = VertexList[Math.Abs(FaceList[i]) - 1];
                int idx;
                // The dictionary is keyed by the gPoint, so which points merge depends on gPoint's
                // equality and hashing.
                if (!newIndex.TryGetValue(p, out idx)) { vertexList.Add(p); idx = vertexList.Count; newIndex.Add(p, idx); }
                // The sign is kept so hidden edges stay hidden.
                FaceList[i] = Math.Sign(FaceList[i]) * idx;
            }
            mVertexList = vertexList;
            // Texture coordinates follow the old vertex numbering, so they are cleared.
            mTexCoords = null;
            Invalidate();
        }

        /// <summary>The corner points of the face at faceIndex (3 for a triangle).</summary>
        gPoints FacePoints(int faceIndex)
        {
            gPoints pts = new gPoints(4);
            int prev = 0;
            for (int k = 0; k < 4; k++)
            {
                int idx = Math.Abs(FaceList[faceIndex * 5 + k]);
                // Skips unused zeros, an index equal to the one just taken (the repeated third
                // index of a triangle), and indexes past the vertex list; signs are ignored, so
                // [1, 2, 3, 3] yields three points.
                if (idx == 0 || idx == prev || idx > VertexList.Count) continue;
                pts.Add(VertexList[idx - 1]);
                prev = idx;
            }
            // A four-corner face whose last corner equals its first, such as [1, 2, 3, 1], is
            // reduced to a triangle.
            if (pts.Count > 3 && pts[0].Equals(pts[pts.Count - 1])) pts.RemoveAt(pts.Count - 1);
            return pts;
        }

        public gTriangles GetTriangles()
        {
            gTriangles ret = new gTriangles();
            for (int f = 0; f < FaceList.Count / 5; f++)
            {
                gPoints p = FacePoints(f);
                if (p.Count < 3) continue;
                // Quads split as a fan from the first corner into (0,1,2) and (0,2,3); faces with
                // fewer than three corners were skipped above.
                ret.Add(new gTriangle(p[0], p[1], p[2]));
                if (p.Count == 4) ret.Add(new gTriangle(p[0], p[2], p[3]));
            }
            return ret;
        }

        public bool MergeTriangles(gTriangles triangles)
        {
            if (triangles == null) return false;
            foreach (gTriangle t in triangles)
            {
                // Each triangle gets three new vertices of its own; shared corners are not merged
                // here.
                int n = VertexList.Count;
                VertexList.Add(new gPoint(t.P1));
                VertexList.Add(new gPoint(t.P2));
                VertexList.Add(new gPoint(t.P3));
                // The fourth index repeats the third to mark a triangle, and -1 uses the figure's
                // color.
                AddFaceItem(n + 1, n + 2, n + 3, n + 3, -1);
            }
            Invalidate();
            return true;
        }

        public bool MergePolyface(vdPolyface polyface)
        {
            if (polyface == null) return false;
            // Incoming indexes are shifted by the current vertex count while keeping the
            // hidden-edge sign: with n = 10, index 3 becomes 13 and -2 becomes -12; zeros and
            // color slots are copied unchanged.
            int n = VertexList.Count;
            foreach (gPoint p in polyface.VertexList) VertexList.Add(new gPoint(p));
            for (int i = 0; i < polyface.FaceList.Count; i++)
            {
                int v = polyface.FaceList[i];
                FaceList.Add(i % 5 == 4 || v == 0 ? v : (v < 0 ? v - n : v + n));
            }
            Invalidate();
            return true;
        }

        public double Area()
        {
            // Area and both Volume overloads build a new Pface3pt from this mesh on each call.
            return Pface3pt.frompolyface(this).Area();
        }

        public bool Volume(double precision, out double volume)
        {
            gPoint center;
            return Volume(precision, out volume, out center);
        }

        public bool Volume(double precision, out double volume, out gPoint CenterOfVolume)
        {
            return Pface3pt.frompolyface(this).Volume(precision, 0, 0, null, out volume, true, out CenterOfVolume);
        }

        public bool isPointInside(gPoint point)
        {
            // Counts the crossings of a ray along +x with the faces.
            int crossings = 0;
            // Even-odd test: a segment 1e12 long from the point along +x is intersected with each
            // triangle's plane, and the hit counts when it lies inside the triangle; an odd count
            // means inside.
            foreach (gTriangle t in GetTriangles())
            {
                gPoint ip;
                Vector n = Vector.NormalVector(t.P1, t.P2, t.P3);
                // Degenerate triangles without a usable normal are skipped.
                if (n == null || n.Length == 0) continue;
                if (Globals.Intersection3DSegmentPlane(point, new gPoint(point.x + 1e12, point.y, point.z), n, t.P1, true, out ip) == 0 || ip == null) continue;
                if (Globals.PointInTriangle(ip, t.P1, t.P2, t.P3)) crossings++;
            }
            return (crossings % 2) == 1;
        }

        /// <summary>The outline of the faces projected on the XY plane, as closed polylines.</summary>
        public vdEntities ToPolylines(double PointEquality, bool RemoveInLinePoints, ProgressMeter progress)
        {
            vdEntities ret = new vdEntities();
            for (int f = 0; f < FaceList.Count / 5; f++)
            {
                // Each face becomes its own closed polyline; faces are not joined into one
                // outline.
                gPoints p = FacePoints(f);
                if (p.Count < 3) continue;
                p.makeClosed();
                // A PointEquality of 0 or less skips removing repeated points.
                if (PointEquality > 0) p.RemoveEqualPoints(PointEquality);
                if (RemoveInLinePoints) p.RemoveInLinePoints();
                vdPolyline pl = new vdPolyline(Document, p);
                // The polyline takes the polyface's common properties first, then its flag is set
                // to closed.
                pl.MatchProperties(this, Document);
                pl.Flag = VdConstPlineFlag.PlFlagCLOSE;
                ret.AddItem(pl);
            }
            return ret;
        }

        public vdPolyline GetPlineRegion()
        {
            vdEntities plines = ToPolylines(Globals.DefaultPointEquality, true, null);
            // Returns only the first face's polyline, or null when no face has three corners.
            return plines.Count > 0 ? plines[0] as vdPolyline : null;
        }

        public bool Slice(gPoint origin, Vector direction, bool CreateCoverFaces, bool CreatedFacesEdgesVisibility)
        {
            // Returns false only for an empty face list, otherwise true whatever the slice
            // removed.
            if (FaceList.Count == 0) return false;
            ClippingOperations.Slice(this, origin, direction, CreateCoverFaces, null, 0, null, CreatedFacesEdgesVisibility);
            Invalidate();
            return true;
        }

        public bool Cut(vdCurve curve, gPoint sideToKeep, bool CreateCoverFaces, bool CreatedFacesEdgesVisibility)
        {
            return Cut(curve, sideToKeep, CreateCoverFaces, CreatedFacesEdgesVisibility, true);
        }

        /// <summary>Cuts by the vertical planes of the curve's segments, keeping the side of sideToKeep.</summary>
        public bool Cut(vdCurve curve, gPoint sideToKeep, bool CreateCoverFaces, bool CreatedFacesEdgesVisibility, bool KeepFacesVisibility)
        {
            if (curve == null) return false;
            // Sample points are moved into world coordinates with the curve's ECS matrix before
            // use.
            gPoints pts = curve.GetSamplePoints(0, 0);
            curve.ECSMatrix.Transform(pts);
            bool done = false;
            for (int i = 0; i < pts.Count - 1; i++)
            {
                Vector d = new Vector(pts[i], pts[i + 1]);
                // The XY perpendicular of the segment, so each cutting plane is vertical. For a
                // segment from (0,0) to (1,0) it is (0,1,0), and it is flipped to (0,-1,0) when
                // sideToKeep is (0,5). Segments with no XY extent fail Normalize and are skipped.
                Vector n = new Vector(-d.y, d.x, 0);
                if (!n.Normalize()) continue;
                // Slice keeps the side opposite to its normal, so the normal points away from sideToKeep.
                if (sideToKeep != null && n.Dot(new Vector(sideToKeep - pts[i])) > 0) n = -n;
                // Each segment slices the current mesh in turn; done is true if any slice ran.
                done |= Slice(pts[i], n, CreateCoverFaces, CreatedFacesEdgesVisibility);
            }
            return done;
        }

        public void CombinePolyfacesEx(vdPolyface A, vdPolyface B, BooleanOperation operation)
        {
            // This polyface's lists are emptied first, and Combine fills them from A and B.
            mVertexList = new gPoints();
            mFaceList = new Int32Array();
            MiviTro.SolidModel.BooleanOperation op;
            // Each figure-level operation maps to the SolidModel operation listed beside it; any
            // other value maps to kMinimum.
            switch (operation)
            {
                case BooleanOperation.Substraction: op = MiviTro.SolidModel.BooleanOperation.kExclusiveOr; break;
                case BooleanOperation.Intersection: op = MiviTro.SolidModel.BooleanOperation.kDifference; break;
                case BooleanOperation.ReverseSubsctraction: op = MiviTro.SolidModel.BooleanOperation.kIntersection; break;
                case BooleanOperation.Clip: op = MiviTro.SolidModel.BooleanOperation.kInsert; break;
                case BooleanOperation.Merge: op = MiviTro.SolidModel.BooleanOperation.kUnion; break;
                default: op = MiviTro.SolidModel.BooleanOperation.kMinimum; break;
            }
            ClippingOperations.Combine(this, A, B, op, null, 0, mCombineCuttedEdgesVisibility);
            Invalidate();
        }

        /// <summary>CombinePolyfacesEx that returns this polyface.</summary>
        public vdPolyface CombinePolyfacesEx2(vdPolyface A, vdPolyface B, BooleanOperation operation)
        {
            CombinePolyfacesEx(A, B, operation);
            return this;
        }

        public gPoints[] GetIntersectionPoints(vdPolyface A, vdPolyface B)
        {
            // Reads only A and B; this polyface is neither read nor changed.
            vdArray<gPoints> ret = Pface3pt.frompolyface(A).intersectwith(Pface3pt.frompolyface(B), null, ClippingOperations.DefaultEquality);
            gPoints[] arr = new gPoints[ret.Count];
            for (int i = 0; i < ret.Count; i++) arr[i] = ret[i];
            return arr;
        }

        public vdEntities GetPolylineSlice(Vector V, gPoint origin)
        {
            vdEntities ret = new vdEntities();
            // Each sliced polygon becomes a polyline with matched properties; the closed flag is
            // not set here.
            foreach (gPoints p in ClippingOperations.GetSlicedPolygons(this, origin, V, null, 0))
            {
                vdPolyline pl = new vdPolyline(Document, p);
                pl.MatchProperties(this, Document);
                ret.AddItem(pl);
            }
            return ret;
        }

        /// <summary>Replaces the mesh by the region of the closed curve extruded by Thickness.</summary>
        public bool PushPull(vdCurve curve, double Thickness)
        {
            if (curve == null) return false;
            vdArray<gPoints> regions = new vdArray<gPoints>();
            // The single region is the curve's sample points.
            regions.AddItem(curve.GetSamplePoints(0, 0));
            vdPolyface pf = ToMesh(curve, regions, Thickness, true, false);
            if (pf == null) return false;
            // The extruded mesh is appended to the existing vertices and faces through
            // MergePolyface.
            MergePolyface(pf);
            return true;
        }

        /// <summary>Sweeps the section curve (placed with sectionBase at the path start) along the path.</summary>
        public bool Generate3dPathSection(vdCurve path, vdCurve section, gPoint sectionBase, int CurveResolution, double sectionscale)
        {
            if (path == null || section == null) return false;
            // Both curves are sampled at CurveResolution and moved into world coordinates.
            gPoints pathPts = path.GetSamplePoints(CurveResolution, 0);
            path.ECSMatrix.Transform(pathPts);
            gPoints sec = section.GetSamplePoints(CurveResolution, 0);
            section.ECSMatrix.Transform(sec);
            if (sectionscale != 1.0)
            {
                gPoint b = sectionBase ?? new gPoint();
                // Scales about sectionBase, or about the origin when it is null: with base (0,0,0)
                // and scale 0.5, (2,0,0) becomes (1,0,0).
                for (int i = 0; i < sec.Count; i++) sec[i] = b + (sec[i] - b) * sectionscale;
            }
            vdArray<gPoints> sections = new vdArray<gPoints>();
            sections.AddItem(sec);
            // Sweeps the whole path with no end caps.
            return Generate3dPathSection(pathPts, sections, sectionBase, 0.0, 1.0, null, null, false, false);
        }

        /// <summary>
        /// Sweeps the section loops (placed with sectionBase at the path start) along the path points from
        /// the fraction startParam to endParam of them; with capEnds closed loops get faces at both ends.
        /// The normals and the last flag are not used: the section starts square to the first segment and turns at each
        /// next point in the plane that halves the turn there, so it keeps its size along each segment.
        /// </summary>
        public bool Generate3dPathSection(gPoints path, vdArray<gPoints> sections, gPoint sectionBase, double startParam, double endParam, Vector startNormal, Vector endNormal, bool capEnds, bool flag)
        {
            if (path == null || sections == null || path.Count < 2 || sections.Count == 0) return false;
            // The fractions pick point indexes, rounding outward: with 5 points, 0.3 and 0.6 give
            // first = floor(1.2) = 1 and last = ceil(2.4) = 3.
            int first = Math.Max(0, (int)Math.Floor(startParam * (path.Count - 1)));
            int last = Math.Min(path.Count - 1, (int)Math.Ceiling(endParam * (path.Count - 1)));
            // At least one segment must remain.
            if (last - first < 1) return false;
            gPoint basept = sectionBase ?? new gPoint();
            bool done = false;
            foreach (gPoints sec in sections)
            {
                if (sec == null || sec.Count < 2) continue;
                // start is the vertex count before this section, so its rings begin at 1-based
                // index start + 1.
                int n = sec.Count, start = VertexList.Count;
                vdArray<gPoints> caps = new vdArray<gPoints>();
                gPoints carried = null;
                for (int i = first; i <= last; i++)
                {
                    gPoints next = new gPoints(n);
                    if (carried == null)
                    {
                        // First ring: the section is moved so sectionBase sits at the origin,
                        // oriented with ApplyECS2WCS along the first segment, then placed at the
                        // path point; path[i + 1] exists because first < last.
                        Matrix m = new Matrix();
                        m.TranslateMatrix(-basept.x, -basept.y, -basept.z);
                        m.ApplyECS2WCS(new Vector(path[i], path[i + 1]));
                        m.TranslateMatrix(path[i]);
                        foreach (gPoint p in sec) next.Add(m.Transform(p));
                    }
                    else
                    {
                        // the ring before, carried along its segment to the plane that halves the turn at this point
                        Vector along = new Vector(path[i - 1], path[i]), plane = new Vector(along), after = i < last ? new Vector(path[i], path[i + 1]) : new Vector(0, 0, 0);
                        plane.Normalize();
                        after.Normalize();
                        // The plane normal is the sum of the unit directions before and after the
                        // point; at the last point, or where that sum is near zero, it is the
                        // incoming direction alone.
                        if ((plane + after).Length > 1e-9) plane = plane + after;
                        double d = along.Dot(plane);
                        // Each point moves along the segment to the plane through path[i]: p +
                        // along * t, with t = ((path[i] - p) · plane) / (along · plane). On a path
                        // from (0,0,0) to (10,0,0), p = (0,1,0) gives t = 10 / 10 = 1 and the
                        // point (10,1,0). When the segment is parallel to the plane, the point is
                        // copied.
                        foreach (gPoint p in carried) next.Add(d == 0.0 ? new gPoint(p) : p + along * (new Vector(path[i] - p).Dot(plane) / d));
                    }
                    carried = next;
                    VertexList.AddRange(next);
                    // Only the first and last rings are kept for caps.
                    if (i == first || i == last) caps.AddItem(next);
                }
                for (int i = 0; i < last - first; i++)
                    for (int j = 0; j < n - 1; j++)
                    {
                        // Ring r starts at start + r * n + 1, so this quad joins points j and j +
                        // 1 of one ring to the same points of the next; with start 0, n 4, i 0 and
                        // j 0 it is (1, 2, 6, 5). Each band has n - 1 quads, and none links the
                        // last point back to the first.
                        int a = start + i * n + j + 1;
                        AddFaceItem(a, a + 1, a + n + 1, a + n, -1);
                    }
                // Caps are added only for closed sections; each end ring becomes a Pface3pt cover
                // appended with AddToPolyFace.
                if (capEnds && sec.IsClosed())
                    foreach (gPoints ring in caps)
                    {
                        Pface3pt cover = new Pface3pt(true);
                        vdArray<gPoints> loop = new vdArray<gPoints>();
                        loop.AddItem(ring);
                        cover.AddPolygons(loop, Matrix.Identity, false);
                        cover.AddToPolyFace(this, 0);
                    }
                // done becomes true once any section with two or more points is swept.
                done = true;
            }
            Invalidate();
            return done;
        }

        public vdPolyface ToMesh(int CurveResolution)
        {
            // Returns a new polyface copied from this one through MatchProperties.
            vdPolyface ret = new vdPolyface(Document);
            ret.MatchProperties(this, Document);
            return ret;
        }

        public void MatchColor(IPolyface with)
        {
            vdPolyface pf = with as vdPolyface;
            if (pf == null || pf == this) return;
            PenColor.CopyFrom(pf.PenColor);
            // Gradient colors are cloned; when the other polyface has none, this one keeps its
            // own.
            if (pf.mGradientColors != null) mGradientColors = (ElevatedGradientColors)pf.mGradientColors.Clone();
        }

        public void GetNormals(vdRender render, ref Vector[] VertexNormals, ref Vector[] FaceNormals, ref Int32Array OrientedFaceList)
        {
            int nf = FaceList.Count / 5;
            FaceNormals = new Vector[nf];
            VertexNormals = new Vector[VertexList.Count];
            // Hands back the same FaceList object, not a copy.
            OrientedFaceList = FaceList;
            for (int f = 0; f < nf; f++)
            {
                gPoints p = FacePoints(f);
                // Face normals come from the first three distinct corners; faces with fewer
                // corners get an empty Vector.
                Vector n = p.Count >= 3 ? Vector.NormalVector(p[0], p[1], p[2]) : new Vector();
                FaceNormals[f] = n;
                for (int k = 0; k < 4; k++)
                {
                    int idx = Math.Abs(FaceList[f * 5 + k]) - 1;
                    if (idx < 0 || idx >= VertexNormals.Length) continue;
                    // Vertex normals add up the normal of every face slot that names the vertex,
                    // so a triangle's repeated fourth index adds its normal to that corner twice.
                    VertexNormals[idx] = VertexNormals[idx] == null ? new Vector(n) : VertexNormals[idx] + n;
                }
            }
            for (int i = 0; i < VertexNormals.Length; i++)
            {
                // Vertices that no face uses get an empty Vector; the rest are normalized.
                if (VertexNormals[i] == null) VertexNormals[i] = new Vector();
                else VertexNormals[i].Normalize();
            }
        }

        public vdGdiPenStyle GetPenStyleAtIndex(int index, vdRender render)
        {
            // Gives the palette entry when the index is in range, otherwise the render's current
            // pen style, or null when there is no render.
            if (index >= 0 && render != null && render.Palette != null && index < render.Palette.Count) return render.Palette[index];
            return render != null ? render.PenStyle : null;
        }

        public bool CanDrawMeshes(vdRender render)
        {
            return false;
        }

        /// <summary>
        /// Draws the faces: their visible edges in wire modes, else filled polygons; a pick that scans faces
        /// gets both, each face under its index (ElementUserId) and edge k of face f as segment f * 4 + k.
        /// </summary>
        public vdRender.DrawStatus DrawMeshes(vdRender render)
        {
            // Wire modes draw edges only and other modes fill faces; a RenderSelect that scans
            // faces gets both.
            bool wire = render.RenderMode == vdRender.Mode.Wire2d || render.RenderMode == vdRender.Mode.Wire3d || render.RenderMode == vdRender.Mode.Wire2dGdiPlus;
            RenderSelect isselect = render as RenderSelect;
            bool faces = isselect != null && isselect.ScanFaces;
            for (int f = 0; f < FaceList.Count / 5; f++)
            {
                // A Break status stops the loop before the next face.
                if (render.StatusDraw == vdRender.DrawStatus.Break) break;
                int color = FaceList[f * 5 + 4];
                // A face color that indexes the palette is pushed for this face and popped after
                // it; -1 or an out-of-range color keeps the current pen.
                bool pushed = color >= 0 && render.Palette != null && color < render.Palette.Count;
                if (pushed) render.PushPenstyle(render.Palette[color]);
                if (wire || faces)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        int i1 = FaceList[f * 5 + k], i2 = FaceList[f * 5 + (k + 1) % 4];
                        // Edge k runs from slot k to the next slot, wrapping to slot 0; a zero in
                        // the next slot also wraps to the first index.
                        if (i2 == 0) i2 = FaceList[f * 5];
                        // Negative start indexes mark hidden edges and are skipped, as are zeros,
                        // repeats and out-of-range indexes. For a triangle [1, 2, 3, 3], edges
                        // 1-2, 2-3 and 3-1 are drawn and 3-3 is skipped.
                        if (i1 <= 0 || i1 == i2 || Math.Abs(i1) > VertexList.Count || Math.Abs(i2) > VertexList.Count || i2 == 0) continue;
                        // The segment id f * 4 + k is what getSegmentPoints decodes.
                        render.DrawLine(this, VertexList[i1 - 1], VertexList[Math.Abs(i2) - 1], f * 4 + k);
                    }
                }
                if (!wire || faces)
                {
                    gPoints p = FacePoints(f);
                    // ElementUserId holds the face index only for this polygon and is reset to -1
                    // after it.
                    if (faces) isselect.ElementUserId = f;
                    if (p.Count >= 3) render.DrawSolidPolygon(this, p, vdRender.PolygonType.polygonNormal);
                    if (faces) isselect.ElementUserId = -1;
                }
                if (pushed) render.PopPenstyle();
            }
            return render.StatusDraw;
        }

        /// <summary>The two points of edge segmentId (face index * 4 + edge index); inWorld is not used (the points are the vertexes).</summary>
        public gPoint[] getSegmentPoints(int segmentId, bool inWorld)
        {
            // Decodes the ids from DrawMeshes: segment 9 is face 2, edge 1, which reads slots 11
            // and 12.
            int f = segmentId / 4, k = segmentId % 4;
            if (segmentId < 0 || f * 5 + 4 >= FaceList.Count) return null;
            // Signs are dropped, so hidden edges also return points; unlike DrawMeshes, a zero in
            // either slot returns null instead of wrapping.
            int i1 = Math.Abs(FaceList[f * 5 + k]), i2 = Math.Abs(FaceList[f * 5 + (k + 1) % 4]);
            if (i1 == 0 || i2 == 0 || i1 > VertexList.Count || i2 > VertexList.Count) return null;
            return new gPoint[] { VertexList[i1 - 1], VertexList[i2 - 1] };
        }

        public IBindMappedImage[] GetMappedImages()
        {
            // These three members report no mapped images, whatever MappedImages holds.
            return new IBindMappedImage[0];
        }

        public int GetNumMappedImages()
        {
            return 0;
        }

        public IBindMappedImage GetMappedImageAt(int index)
        {
            return null;
        }
        #endregion

        #region figure
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus ret = base.Draw(render);
                // Faces are drawn only when the base draw succeeded; AfterDraw runs in either case
                // unless ListStart returned true.
                if (ret == vdRender.DrawStatus.Successed) ret = DrawMeshes(render);
                AfterDraw(render);
                if (ListEnd(render)) return render.StatusDraw;
                return ret;
            }
        }

        public override gPoints GetGripPoints()
        {
            return GripPointsOf(VertexList);
        }

        public override int GetValidGripPointsItems()
        {
            // One grip per vertex, numbered from 0, unlike the 1-based face indexes.
            return VertexList.Count;
        }

        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0)) return;
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz)) return;
            foreach (int i in Indexes)
            {
                // Grip indexes are 0-based vertex positions, and any others are skipped. Vertices
                // move in place, without the VertexList setter's events or history.
                if (i < 0 || i >= VertexList.Count) continue;
                VertexList[i].x += dx; VertexList[i].y += dy; VertexList[i].z += dz;
            }
            Invalidate();
        }

        public override void Transformby(Matrix mat)
        {
            if (mat.IsUnitMatrix()) return;
            // A transformed clone is assigned through the setter, so a before-modify handler can
            // cancel it and history records it.
            gPoints v = (gPoints)VertexList.Clone();
            mat.Transform(v);
            VertexList = v;
            base.Transformby(mat);
        }

        public override vdEntities Explode()
        {
            vdEntities ret = new vdEntities();
            for (int f = 0; f < FaceList.Count / 5; f++)
            {
                gPoints p = FacePoints(f);
                if (p.Count < 3) continue;
                // A triangle passes its third corner again as the fourth.
                vd3DFace face = new vd3DFace(Document, p[0], p[1], p[2], p.Count > 3 ? p[3] : p[2], 0);
                face.MatchProperties(this, Document);
                int vis = 0;
                // Bit k is set when slot k holds a negative index, so [-1, 2, 3, 3] gives 1.
                for (int k = 0; k < 4; k++) if (FaceList[f * 5 + k] < 0) vis |= 1 << k;
                face.EdgeVisibility = vis;
                ret.AddItem(face);
            }
            return ret;
        }

        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            if (mode != OsnapMode.END && mode != OsnapMode.NODE) return false;
            int start = osnaps.Count;
            IvdRenderViewProperties rp = osnaps.RenderingObject as IvdRenderViewProperties;
            foreach (gPoint p in VertexList)
                osnaps.AddItem(new OsnapPoint(p, mode, object2viewcs, ECSMatrix, OsnapPoint.PointCoordSystem.ECS, this, rp));
            // True only when at least one vertex was added.
            return osnaps.Count > start;
        }

        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from) return;
            base.MatchProperties(_from, thisdocument);
            vdPolyface from = _from as vdPolyface;
            if (from == null) return;
            // The vertex list is cloned and the face indexes are copied one by one into a new
            // array, while TexCoords is assigned as is.
            mVertexList = (gPoints)from.VertexList.Clone();
            mFaceList = new Int32Array();
            foreach (int i in from.FaceList) mFaceList.Add(i);
            mTexCoords = from.mTexCoords;
            if (from.mGradientColors != null) mGradientColors = (ElevatedGradientColors)from.mGradientColors.Clone();
            mSmoothAngle = from.mSmoothAngle;
            mSectionClipCoverFacesColor = from.mSectionClipCoverFacesColor;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(VertexList, "VertexList");
            serializer.Serialize(FaceList, "FaceList");
            if (mTexCoords != null) serializer.Serialize(mTexCoords, "TexCoords");
            // Optional data is written only when it differs from its default: TexCoords when
            // present, GradientColors when nonempty, SmoothAngle when not -1.
            if (mGradientColors != null && mGradientColors.Count > 0) serializer.Serialize(mGradientColors, "GradientColors");
            if (mSmoothAngle != -1) serializer.Serialize(mSmoothAngle, "SmoothAngle");
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "VertexList": mVertexList = (gPoints)value; return true;
                case "FaceList": mFaceList = (Int32Array)value; return true;
                case "TexCoords": mTexCoords = (DoubleArray)value; return true;
                case "GradientColors": mGradientColors = (ElevatedGradientColors)value; return true;
                case "SmoothAngle": mSmoothAngle = (double)value; return true;
            }
            return false;
        }

        public override int GetCompareHash()
        {
            int hash = 17;
            hash = hash * 23 + GetType().GetHashCode();
            hash = hash * 23 + VertexList.GetCompareHashCode();
            // Only the face count enters the hash, so meshes with the same vertices and face count
            // but different indexes hash alike.
            hash = hash * 23 + FaceList.Count;
            return hash;
        }
        #endregion
    }
}

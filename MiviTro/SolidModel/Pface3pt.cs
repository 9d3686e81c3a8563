/*
 * Stores a triangle mesh as a shared vertex list plus triangles that refer to it by signed 1-based
 * indices, where a negative index hides the edge leaving that vertex. On that mesh it provides
 * plane slicing with optional cap faces, boolean combination, splitting, merging, intersection
 * curves, area, volume and centroid. Most operations call triangle.UpdateValues first and skip any
 * triangle for which it fails. Splitting adds new triangles through staging lists, which
 * SetNewAddCollections(true) opens and SetNewAddCollections(false) flushes. Import and export use
 * IPolyface face records of four vertex indices and a color index; a quad becomes two triangles
 * that both hide their shared diagonal. For drawing, triangles are packed into cached, pinned
 * buffers placed relative to a midpoint, which UpdateMeshData must discard after geometry changes
 * so they are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Geometry.GpcWrapper;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using MiviTro.SolidModel;
using MiviTro.Serialize;
using MiviTro.Advanced.Render;
using linesegments = MiviTro.Geometry.linesegments;
using linesegment = MiviTro.Geometry.linesegment;

#pragma warning disable 1591
namespace MiviTro.SolidModel
{
    /// <summary>
    /// The parameterless constructor leaves vertexlist and triangles null, so the bool constructor
    /// with true, frompolyface, clone or direct field assignment must fill them before any method
    /// that reads them.
    /// </summary>
    public class Pface3pt
    {
        /// <summary>
        /// Bit flags. UseProgressMeter is on by default; when it is cleared, Slice,
        /// GetSlicedPolygons, Combine, merge, intersectwith, Volume and the polyline Split ignore
        /// the ProgressMeter they are given. ImageIsFixed is passed to the native mesh draw call as
        /// 1 or 0.
        /// </summary>
        [System.Flags]
        public enum Pface3ptFlags
        {
            ImageIsTitle = 0,
            ImageIsFixed = 1,
            UseProgressMeter = 2
        }

        /// <summary>
        /// Where Slice puts the cap faces built on the cut: none builds no caps, addtothis adds
        /// them to the kept piece, and addtonew puts them in a separate third mesh.
        /// </summary>
        public enum SliceCoverFacesFlag
        {
            none = 0,
            addtothis = 1,
            addtonew = 2
        }

        /// <summary>
        /// Each triangle stores three signed 1-based indices into vertexlist. Triangles that
        /// Combine flags as deleted stay in this list until ClearDeletedTriangles rebuilds it.
        /// </summary>
        internal vdArray<triangle> triangles = null;
        /// <summary>
        /// Vertex pool shared by all triangles; a triangle index k, or -k, refers to vertexlist[k -
        /// 1].
        /// </summary>
        internal vdArray<gPoint> vertexlist = null;
        /// <summary>
        /// When true, each triangle carries its own per-corner texture coordinates t1x..t3y, which
        /// AddToPolyFace and the draw buffers export.
        /// </summary>
        internal bool hasTexCoords = false;
        internal bool hasColors = false;
        /// <summary>
        /// UseProgressMeter is set by default, so progress meters passed in are used unless a
        /// caller clears it.
        /// </summary>
        private Pface3ptFlags mFlags = Pface3ptFlags.UseProgressMeter;
        /// <summary>
        /// Color given to cap faces that AddPolygons creates, and copied into Slice outputs.
        /// Color.Empty gives colorindex -1 instead of the -2 marker for explicit RGB values.
        /// </summary>
        internal Color mDefaultColor = Color.Empty;

        public Pface3pt()
        {
        }

        /// <summary>
        /// Passing true creates empty triangle and vertex lists; false leaves both null, the same
        /// as the parameterless constructor.
        /// </summary>
        public Pface3pt(bool initilize) : this()
        {
            if (initilize)
            {
                triangles = new vdArray<triangle>();
                vertexlist = new vdArray<gPoint>();
            }
        }

        public Pface3ptFlags Flags
        {
            get { return mFlags; }
            set { mFlags = value; }
        }

        public bool HasTexCoords
        {
            get { return hasTexCoords; }
            set { hasTexCoords = value; }
        }

        public bool HasColors
        {
            get { return hasColors; }
            set { hasColors = value; }
        }

        #region internals
        /// <summary>
        /// Staging lists. While they are non-null, AddTriangle and AddVertex append here instead of
        /// to the main lists, so the main triangles list keeps its length while a split pass
        /// indexes into it.
        /// </summary>
        internal vdArray<triangle> _triangles = null;
        internal vdArray<gPoint> _vertexlist = null;
        /// <summary>
        /// Passing true opens fresh staging lists and drops any entries not yet flushed. Passing
        /// false appends the staged vertices in order, moves across only staged triangles whose
        /// UpdateValues succeeds (calling Update on each), and closes staging. Calls must pair true
        /// then false, as Split does for each cutting triangle.
        /// </summary>
        internal void SetNewAddCollections(bool createnew)
        {
            if (createnew)
            {
                _triangles = new vdArray<triangle>();
                _vertexlist = new vdArray<gPoint>();
            }
            else
            {
                if (_vertexlist != null)
                {
                    foreach (gPoint tp in _vertexlist)
                    {
                        vertexlist.AddItem(tp);
                    }
                    _vertexlist = null;
                }
                if (_triangles != null)
                {
                    foreach (triangle tr in _triangles)
                    {
                        if (tr.UpdateValues(ClippingOperations.DefaultEquality))
                        {
                            triangles.AddItem(tr);
                            tr.Update();
                        }
                    }
                    _triangles = null;
                }
            }
        }

        #endregion

        #region clone

        /// <summary>
        /// Deep-copies every triangle and points each copy's owner at the new mesh; the vertex list
        /// goes through vdArray.Clone. The render cache is copied and re-pinned only when
        /// cloneCalculatedValues is true and a cache exists. Staging lists are not carried over.
        /// </summary>
        public Pface3pt clone(bool cloneCalculatedValues = false)
        {
            Pface3pt ret = new Pface3pt();
            ret.triangles = new vdArray<triangle>(triangles.Count);
            for (int i = 0; i < triangles.Count; i++)
            {
                triangle trgle = triangles[i].clone();
                trgle.owner = ret;
                ret.triangles.AddItem(trgle);
            }
            ret.vertexlist = (vdArray<gPoint>)vertexlist.Clone();
            ret.hasTexCoords = hasTexCoords;
            ret.hasColors = hasColors;
            ret.mFlags = mFlags;
            ret.mDefaultColor = mDefaultColor;
            if (cloneCalculatedValues && _meshes != null)
            {
                ret._meshes = _meshes.Clone();
            }
            return ret;

        }

        #endregion

        #region addTriangle

        /// <summary>
        /// Adds the triangle array to this.triangles with vertex indexes.
        /// </summary>
        /// <param name="i1">The first vertex index.</param>
        /// <param name="i2">The second vertex index.</param>
        /// <param name="i3">The third vertex index.</param>
        public void AddTriangle(int i1, int i2, int i3)
        {
            // Indices are 1-based; a negative index hides the edge from that vertex to the next
            // one in the triangle.
            triangle trgle = new triangle() { owner = this, i1 = i1, i2 = i2, i3 = i3 };
            AddTriangle(trgle);
        }

        /// <summary>
        /// Adds the triangle array to this.triangles,Call this to add 1 quad with vertex indexes or this1 and that2.
        /// </summary>
        /// <param name="i1">The first vertex index.</param>
        /// <param name="i2">The second vertex index.</param>
        /// <param name="i3">The third vertex index.</param>
        /// <param name="i4">The fourth vertex index.</param>
        public void AddQuand(int i1, int i2, int i3, int i4)
        {
            // Splits quad i1-i2-i3-i4 along the i3-i1 diagonal. The third index of both triangles
            // is forced negative, which hides the shared diagonal in each, while the outer edges
            // keep the caller's signs. For example, (1,2,3,4) gives (1,2,-3) and (3,4,-1).
            AddTriangle(i1, i2, -Math.Abs(i3));
            AddTriangle(i3, i4, -Math.Abs(i1));
        }

        /// <summary>
        /// Returns the 1-based position the triangle will have in triangles. With staging open it
        /// counts the main list plus the staged list, so 10 main and 2 staged gives 12 for the
        /// second staged triangle. That holds once the flush appends them and every staged triangle
        /// passes UpdateValues.
        /// </summary>
        internal int AddTriangle(triangle tr)
        {
            if (_triangles != null)
            {
                _triangles.AddItem(tr);
                return triangles.Count + _triangles.Count;
            }
            else
            {
                triangles.AddItem(tr);
                return triangles.Count;
            }
        }

        /// <summary>
        /// Returns the new vertex's 1-based index, ready to use in a triangle. While staging is
        /// open, vertexlist.Count + _vertexlist.Count predicts its place after the flush appends
        /// staged vertices in order; with 100 existing vertices, the third staged vertex gets 103.
        /// </summary>
        public int AddVertex(gPoint vertex)
        {
            if (_vertexlist != null)
            {
                _vertexlist.AddItem(vertex);
                return vertexlist.Count + _vertexlist.Count;
            }
            else
            {
                vertexlist.AddItem(vertex);
                return vertexlist.Count;
            }
        }

        #endregion

        #region Set Polygon
        /// <summary>
        /// Adds the polygons. (The polygons must be co-planar)
        /// </summary>
        /// <param name="Polygons">The polygons.</param>
        /// <param name="transform">The transform.</param>
        /// <param name="ClearEdgesVisibility">if set to <c>true</c> [clear edges visibility].</param>
        public bool AddPolygons(vdArray<gPoints> Polygons, Matrix transform, bool ClearEdgesVisibility, ClippingOperation clipoper = ClippingOperation.InclusiveOr)
        {

            // Polygons are simplified in place by RemoveInLinePoints, and that change is not
            // undone. Every polygon gets the same clipoper when the contours are combined.
            vdArray<ClippingOperation> oper = new vdArray<ClippingOperation>();
            foreach (gPoints _tp in Polygons)
            {
                _tp.RemoveInLinePoints();
            }

            foreach (gPoints tp in Polygons)
            {
                oper.AddItem(clipoper);
            }

            // The first polygon with a defined normal fixes the plane for all of them, which is
            // why the polygons must be co-planar.
            Vector normal = null;
            foreach (gPoints ppts in Polygons)
            {
                normal = ppts.GetNormal();
                if (normal != null) break;
            }
            Matrix m1 = new Matrix();

            Matrix extra2ECS1 = null;
            double val = 1;
            if (normal != null)
            {
                val = Math.Abs(normal.Dot(new Vector(0, 0, 1)));
            }

            // A normal within DefaultVectorEquality of +Z or -Z, or no normal at all (val stays
            // 1), is replaced by exactly (0,0,1). Such polygons are then handled in the world XY
            // orientation.
            if (Globals.AreEqual(val, 1, Globals.DefaultVectorEquality))
            {
                normal = new Vector(0, 0, 1);
            }

            // When the plane is tilted, the polygons are rotated into its ECS so they lie flat for
            // the 2D clipper. The inverse rotation is folded into transform so the new vertices
            // end up back in world space.
            m1.ApplyWCS2ECS(normal);
            if (!m1.IsUnitMatrix())
            {
                extra2ECS1 = m1.GetInvertion();
                foreach (gPoints ppts in Polygons)
                {
                    m1.Transform(ppts);
                }
                transform = extra2ECS1 * transform;
            }


            bool ret = false;

            // Triangulates the union of the flattened contours. cp.vertices holds the points, and
            // cp.facelist holds five entries per face, the first four being signed 1-based indices
            // into cp.vertices.
            ClippingPolyFace cp = PolygonClipper.getCountoursPolyface(Polygons, oper);
            if (cp != null && cp.vertices.Count > 0)
            {
                // Runs before the z flattening and transform below, because it compares face edge
                // midpoints with the polygons while both are in the same flattened coordinates.
                if (ClearEdgesVisibility)
                    RemoveInternalFaceLines(cp, Polygons);

                // All clipper output is placed at the elevation of the first polygon's first
                // point, which restores the plane's height in the ECS before transforming.
                double zValue = Polygons[0][0].z;

                for (int i = 0; i < cp.vertices.Count; i++)
                {
                    ((gPoint)cp.vertices[i]).z = zValue;
                    cp.vertices[i] = transform.Transform(cp.vertices[i]);
                }

                // item0 is the vertex count before appending and shifts the clipper's local
                // indices while keeping their sign. With item0 = 10, an entry of -3 becomes -13
                // and an entry of 4 becomes 14.
                int item0 = vertexlist.Count;
                for (int i = 0; i < cp.vertices.Count; i++)
                {
                    // Fresh gPoint copies are stored, so the mesh does not share point objects
                    // with the clipper result.
                    vertexlist.AddItem(new gPoint(((gPoint)cp.vertices[i]).x, ((gPoint)cp.vertices[i]).y, ((gPoint)cp.vertices[i]).z));
                }

                // colorindex -1 means the face has no color of its own. With a default color, -2
                // marks the face as carrying the RGB values set below, scaled to 0..1, so R = 255
                // gives 1.0.
                int colorindex = -1;
                double ir = 0.0;
                double ig = 0.0;
                double ib = 0.0;
                if (!mDefaultColor.IsEmpty)
                {
                    colorindex = -2;
                    ir = (double)mDefaultColor.R / 255.0;
                    ig = (double)mDefaultColor.G / 255.0;
                    ib = (double)mDefaultColor.B / 255.0;
                }

                for (int i = 0; i < cp.facelist.Count; i += 5)
                {
                    int i0 = cp.facelist[i];
                    int pt0 = i0 + item0 * (i0 < 0 ? -1 : 1);
                    i0 = cp.facelist[i + 1];
                    int pt1 = i0 + item0 * (i0 < 0 ? -1 : 1);
                    i0 = cp.facelist[i + 2];
                    int pt2 = i0 + item0 * (i0 < 0 ? -1 : 1);
                    i0 = cp.facelist[i + 3];
                    int pt3 = i0 + item0 * (i0 < 0 ? -1 : 1);
                    triangle face;
                    // A record whose third and fourth indices match is a triangle stored as a
                    // degenerate quad and uses its first three corners. Otherwise the second,
                    // third and fourth corners are used.
                    if (Math.Abs(pt2) == Math.Abs(pt3))
                    {
                        face = new triangle() { i1 = pt0, i2 = pt1, i3 = pt2, owner = this };
                    }
                    else
                    {
                        face = new triangle() { i1 = pt1, i2 = pt2, i3 = pt3, owner = this };
                    }
                    face.colorindex = colorindex;
                    face.c1r = ir;
                    face.c1g = ig;
                    face.c1b = ib;
                    face.c2r = ir;
                    face.c2g = ig;
                    face.c2b = ib;
                    face.c3r = ir;
                    face.c3g = ig;
                    face.c3b = ib;
                    triangles.AddItem(face);
                }
                ret = true;
            }

            //convert points back to previous ECS plane
            if (extra2ECS1 != null)
            {
                foreach (gPoints ppts in Polygons)
                {
                    extra2ECS1.Transform(ppts);
                }
            }
            // Returns false, with nothing added, when the clipper yields no vertices.
            return ret;
        }
        #endregion

        #region Get sliced points

        public vdArray<triangle> Triangles
        {
            get { return triangles; }
        }

        public vdArray<gPoint> Vertexlist
        {
            get { return vertexlist; }
        }

        /// <summary>
        /// Collects the segments where valid triangles cross the plane and joins them into curves.
        /// When two or more curves result, they are unioned in the plane's own coordinates, turning
        /// overlapping or nested loops into contours, and then mapped back to world space. An
        /// equality of zero falls back to DefaultEquality.
        /// </summary>
        public vdArray<gPoints> GetSlicedPolygons(gPoint planepoint, Vector _planenormal, ProgressMeter progress, double equality)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            ClippingOperations.Intersection3DTrianglePlaneDelegate _Intersection3DTrianglePlane =
              ClippingOperations.Intersection3DTrianglePlane;
            // Only a normal for which Is001 holds, with planepoint x and y both within equality of
            // zero, takes the horizontal-plane routine; every other plane uses the general
            // triangle-plane intersection.
            if (_planenormal.Is001() && ClippingOperations.IsEqual(planepoint.x, 0, equality) && ClippingOperations.IsEqual(planepoint.y, 0, equality))
            {
                _Intersection3DTrianglePlane = ClippingOperations.Intersection3DTriangleHorizontalPlane;//faster algorithm
            }
            if (!Flags.HasFlag(Pface3ptFlags.UseProgressMeter)) progress = null;
            // The caller's normal is copied before normalizing so the argument is left unchanged.
            Vector planenormal = new Vector(_planenormal);
            planenormal.Normalize();

            gPoint p11, p21;
            int i1, i2, i3;
            linesegments lineslices = new linesegments();
            if (progress != null) progress.start("Slice polyfaces", triangles.Count);
            for (int i = 0; i < triangles.Count; i++)
            {
                if (progress != null) progress.Progress();
                triangle tr1 = triangles[i];
                if (!tr1.UpdateValues(equality)) continue;
                // A return of 1 with both points set means the triangle crosses the plane.
                // AddUnique keeps a segment found twice within equality only once.
                if (_Intersection3DTrianglePlane(equality, tr1.p1, tr1.p2, tr1.p3, planenormal, planepoint,
                    out p11, out i1, out p21, out i2, out i3) == 1)
                {
                    if (p11 != null && p21 != null)//clipped;
                    {
                        lineslices.AddUnique(new linesegment(p11, p21), equality);
                    }
                }
            }
            vdArray<gPoints> oldlines = lineslices.getJoinCurves(ClippingOperations.JoinsEquality(equality));
            if (progress != null) progress.stop();
            // With zero or one curve there is nothing to combine, so the joined curves are
            // returned in world coordinates as they are.
            if (oldlines.Count < 2) return oldlines;
            Matrix m1 = new Matrix();
            // m1 maps the cut plane onto the XY plane of its ECS for the 2D clipper, and m2 maps
            // the results back.
            m1.TranslateMatrix(new gPoint() - planepoint);
            m1.ApplyWCS2ECS(planenormal);
            Matrix m2 = m1.GetInvertion();

            foreach (gPoints lns in oldlines)
            {
                m1.Transform(lns);
            }
            vdArray<ClippingOperation> oper = new vdArray<ClippingOperation>();
            foreach (gPoints tp in oldlines)
            {
                oper.AddItem(ClippingOperation.InclusiveOr);
            }
            object clppingpoly = PolygonClipper.getCountoursPolygonObject(oldlines, oper);
            // A null clipper object makes this method return null rather than an empty array.
            if (clppingpoly == null) return null;
            vdArray<gPoints> newlines = PolygonClipper.getCountours(clppingpoly, oldlines);
            foreach (gPoints lns in newlines)
            {
                m2.Transform(lns);
            }
            return newlines;
        }
        #endregion

        #region slice pface

        /// <summary>
        /// Cuts the mesh with a plane. Each triangle's slice routine writes its pieces into pface1
        /// and, when exportRejected is true, into pface2. The result is always a three-element
        /// array: {kept piece, rejected piece or null, caps or null}. An equality of zero falls
        /// back to DefaultEquality.
        /// </summary>
        public Pface3pt[] Slice(gPoint planepoint, Vector _planenormal, SliceCoverFacesFlag CreateCoverFaces, bool exportRejected, ProgressMeter progress, double equality, bool newEdgesVisibility)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            if (!Flags.HasFlag(Pface3ptFlags.UseProgressMeter)) progress = null;
            Vector planenormal = new Vector(_planenormal);
            planenormal.Normalize();
            gPoint p11, p21;
            Pface3pt pface2 = null;
            Pface3pt pface3 = null;
            // Every output mesh starts empty but inherits the texture, color and default-color
            // settings, so copied triangle data keeps its meaning.
            if (CreateCoverFaces == SliceCoverFacesFlag.addtonew)
            {
                pface3 = new Pface3pt()
                {
                    triangles = new vdArray<triangle>(),
                    vertexlist = new vdArray<gPoint>(),
                    hasTexCoords = this.hasTexCoords,
                    hasColors = this.hasColors,
                    mDefaultColor = this.mDefaultColor
                };
            }
            Pface3pt pface1 = new Pface3pt()
            {
                triangles = new vdArray<triangle>(),
                vertexlist = new vdArray<gPoint>(),
                hasTexCoords = this.hasTexCoords,
                hasColors = this.hasColors,
                mDefaultColor = this.mDefaultColor
            };
            if (exportRejected)
            {
                pface2 = new Pface3pt()
                {
                    triangles = new vdArray<triangle>(),
                    vertexlist = new vdArray<gPoint>(),
                    hasTexCoords = this.hasTexCoords,
                    hasColors = this.hasColors,
                    mDefaultColor = this.mDefaultColor
                };
            }
            linesegments lineslices = new linesegments();
            if (progress != null) progress.start("Slice polyfaces", triangles.Count);
            for (int i = 0; i < triangles.Count; i++)
            {
                if (progress != null) progress.Progress();
                // Crossing segments are gathered only when caps are requested. Because slice is
                // evaluated first in the && expression, it still runs for every triangle.
                if (triangles[i].slice(equality, newEdgesVisibility, planepoint, planenormal, out p11, out p21,
                        pface1, pface2) && CreateCoverFaces != SliceCoverFacesFlag.none)
                {
                    if (p11 != null && p21 != null)//clipped;
                    {
                        lineslices.AddUnique(new linesegment(p11, p21), equality);
                    }
                }
            }
            // Cap faces: the joined cut curves are mapped into the plane's ECS and triangulated by
            // AddPolygons, with m2 bringing the new vertices back to world space. Their internal
            // edges are hidden unless newEdgesVisibility is set.
            if (CreateCoverFaces != SliceCoverFacesFlag.none)
            {
                Matrix m1 = new Matrix();
                m1.TranslateMatrix(new gPoint() - planepoint);
                m1.ApplyWCS2ECS(planenormal);
                Matrix m2 = m1.GetInvertion();

                vdArray<gPoints> oldlines = lineslices.getJoinCurves(ClippingOperations.JoinsEquality(equality));
                foreach (gPoints lns in oldlines)
                {
                    m1.Transform(lns);
                }
                Pface3pt pface = pface1;
                if (CreateCoverFaces == SliceCoverFacesFlag.addtonew)
                {
                    pface = pface3;
                }

                pface.AddPolygons(oldlines, m2, !newEdgesVisibility, ClippingOperation.InclusiveOr);
            }
            if (progress != null) progress.stop();

            return new Pface3pt[] { pface1, pface2, pface3 };

        }

        /// <summary>
        /// For each four-index face record, tests the midpoint of each of its four edges against
        /// the outlines of the source polygons. The index that starts an edge is made negative
        /// (hidden) unless that midpoint lies on some polygon's outline, so only edges along the
        /// original boundaries stay visible. Entries are rewritten in cp.facelist, and the fifth
        /// entry of each record is left alone.
        /// </summary>
        internal void RemoveInternalFaceLines(ClippingPolyFace cp, vdArray<gPoints> ptsArray)
        {
            //convert inside face lines to not visible
            for (int i = 0; i < cp.facelist.Count; i += 5)
            {
                // Converts signed 1-based record entries to 0-based positions in cp.vertices.
                int i1 = Math.Abs(cp.facelist[i]) - 1;
                int i2 = Math.Abs(cp.facelist[i + 1]) - 1;
                int i3 = Math.Abs(cp.facelist[i + 2]) - 1;
                int i4 = Math.Abs(cp.facelist[i + 3]) - 1;
                gPoint pt = gPoint.MidPoint((gPoint)cp.vertices[i1], (gPoint)cp.vertices[i2]);
                cp.facelist[i] = -Math.Abs(cp.facelist[i]);
                foreach (gPoints ptsOfArray in ptsArray)
                {
                    if (ptsOfArray.PointOnPerigram(pt))
                    {
                        cp.facelist[i] = Math.Abs(cp.facelist[i]);
                        break;
                    }
                }

                pt = gPoint.MidPoint((gPoint)cp.vertices[i2], (gPoint)cp.vertices[i3]);
                cp.facelist[i + 1] = -Math.Abs(cp.facelist[i + 1]);
                foreach (gPoints ptsOfArray in ptsArray)
                {
                    if (ptsOfArray.PointOnPerigram(pt))
                    {
                        cp.facelist[i + 1] = Math.Abs(cp.facelist[i + 1]);
                        break;
                    }
                }


                pt = gPoint.MidPoint((gPoint)cp.vertices[i3], (gPoint)cp.vertices[i4]);
                cp.facelist[i + 2] = -Math.Abs(cp.facelist[i + 2]);
                foreach (gPoints ptsOfArray in ptsArray)
                {
                    if (ptsOfArray.PointOnPerigram(pt))
                    {
                        cp.facelist[i + 2] = Math.Abs(cp.facelist[i + 2]);
                        break;
                    }
                }


                pt = gPoint.MidPoint((gPoint)cp.vertices[i4], (gPoint)cp.vertices[i1]);
                cp.facelist[i + 3] = -Math.Abs(cp.facelist[i + 3]);
                foreach (gPoints ptsOfArray in ptsArray)
                {
                    if (ptsOfArray.PointOnPerigram(pt))
                    {
                        cp.facelist[i + 3] = Math.Abs(cp.facelist[i + 3]);
                        break;
                    }
                }

            }
        }



        /// <summary>
        /// Caps, when requested, go into the kept piece. This mesh's vertex list and triangles are
        /// replaced by the kept piece's, and the rejected piece is returned, which is null unless
        /// exportRejected is true.
        /// </summary>
        public Pface3pt Slice(gPoint planepoint, Vector _planenormal, bool CreateCoverFaces, ProgressMeter progress, double equality, bool exportRejected, bool newEdgesVisibility)
        {
            SliceCoverFacesFlag flag = CreateCoverFaces == true ? SliceCoverFacesFlag.addtothis : SliceCoverFacesFlag.none;
            Pface3pt[] pfaces = Slice(planepoint, _planenormal, flag, exportRejected, progress, equality, newEdgesVisibility);
            vertexlist = pfaces[0].vertexlist;
            triangles = pfaces[0].triangles;
            return pfaces[1];
        }

        #endregion

        #region Boolean Operation
        /// <summary>
        /// Applies the boolean operation between this mesh (a) and b, in place on a. Union just
        /// merges b's valid triangles into a. Other operations split a by a copy of b and, except
        /// for kInsert, split b by a copy of a. Each triangle is then classified by where its
        /// midpoint lies against the unsplit copy of the other mesh, and unwanted triangles are
        /// flagged deleted rather than removed. b is changed by its own split and flags before its
        /// triangles are merged into a.
        /// </summary>
        public void Combine(Pface3pt b, BooleanOperation operation, ProgressMeter progress, double equality, bool newEdgesVisibility)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            if (!Flags.HasFlag(Pface3ptFlags.UseProgressMeter)) progress = null;

            Pface3pt a = this;
            if (operation == BooleanOperation.kUnion)
            {
                if (b == null)
                    return;
                a.merge(b, equality, progress);
                return;
            }




            Pface3pt a_clone = a.clone();
            Pface3pt b_clone = b.clone();
            // The progress range covers both split passes: splitting a steps once per triangle of
            // b's copy, and splitting b steps once per triangle of a's copy.
            int itemscount = b_clone.triangles.Count;
            if (operation != BooleanOperation.kInsert)
                itemscount += a_clone.triangles.Count;

            if (progress != null) progress.start("Slice polyfaces", itemscount);
            a.Split(b_clone, progress, equality, newEdgesVisibility);
            if (operation != BooleanOperation.kInsert)
            {
                b.Split(a_clone, progress, equality, newEdgesVisibility);
            }
            if (progress != null) progress.stop();

            int clippoint = 0;
            bool clippedEnd = false;
            vdArray<triangle> rejected = new vdArray<triangle>(a.triangles.Count + b.triangles.Count);


            vdArray<triangle> tr2keep = new vdArray<triangle>();
            if (progress != null) progress.start("Combine polyfaces", (b.triangles.Count + a.triangles.Count));

            for (int i = 0; i < a.triangles.Count; i++)
            {
                if (progress != null) progress.Progress();

                triangle tr1 = a.triangles[i];
                if (tr1.UpdateValues(equality))
                {
                    // clippoint follows clipPointFlag: 0 outside b, 1 inside, 2 on b's surface.
                    // clippedEnd true keeps the triangle. kDifference and kInsert keep a's inside
                    // or on-surface parts, kExclusiveOr keeps its outside parts, kIntersection
                    // keeps its inside parts, and kMinimum keeps its outside and on-surface parts,
                    // recording the on-surface ones for a second check.
                    clippoint = b_clone.isTriangleInside(tr1, equality);
                    clippedEnd = false;
                    switch (operation)
                    {
                        case BooleanOperation.kDifference:
                            clippedEnd = (clippoint == 1) || (clippoint == 2);
                            break;
                        case BooleanOperation.kExclusiveOr:
                            clippedEnd = (clippoint == 0);
                            break;
                        case BooleanOperation.kMinimum:
                            clippedEnd = (clippoint == 0) || (clippoint == 2);
                            if (clippedEnd && clippoint == 2)
                                tr2keep.AddItem(tr1);
                            break;
                        case BooleanOperation.kIntersection:
                            clippedEnd = (clippoint == 1);
                            break;
                        case BooleanOperation.kInsert:
                            clippedEnd = (clippoint == 1) || (clippoint == 2);
                            break;
                    }
                    if (!clippedEnd)
                    {
                        rejected.AddItem(tr1);
                    }
                }
            }


            if (operation != BooleanOperation.kInsert)
            {
                for (int i = 0; i < b.triangles.Count; i++)
                {
                    if (progress != null) progress.Progress();

                    triangle tr1 = b.triangles[i];
                    if (tr1.UpdateValues(equality))
                    {
                        // b's triangles are classified against a's unsplit copy. kDifference and
                        // kExclusiveOr keep those inside a, while kMinimum and kIntersection keep
                        // those outside; any other operation leaves clippedEnd false, which
                        // rejects them.
                        clippoint = a_clone.isTriangleInside(tr1, equality);

                        clippedEnd = false;
                        switch (operation)
                        {
                            case BooleanOperation.kDifference:
                                clippedEnd = (clippoint == 1);
                                break;
                            case BooleanOperation.kExclusiveOr:
                                clippedEnd = (clippoint == 1);
                                break;
                            case BooleanOperation.kMinimum:
                                clippedEnd = (clippoint == 0);
                                break;
                            case BooleanOperation.kIntersection:
                                clippedEnd = (clippoint == 0);
                                break;
                        }
                        if (!clippedEnd)
                        {
                            rejected.AddItem(tr1);
                        }
                    }
                }
            }

            if (progress != null) progress.stop();

            // Rejected triangles are only flagged, so list positions and vertex indices stay as
            // they are; ClearDeletedTriangles removes them later.
            foreach (triangle tr1 in rejected)
                tr1.deleted = true;

            // kInsert only trims a: b is never split, classified or merged.
            if (operation != BooleanOperation.kInsert)
                a.merge(b, equality, null);

            // Second phase for kMinimum: each on-surface triangle of a kept in the first pass is
            // tested again against the merged result. It stays deleted only if its midpoint is
            // inside; any other answer clears the flag.
            itemscount = tr2keep.Count;
            if (itemscount > 0)
            {
                if (progress != null) progress.start("Combine polyfaces phase 2", itemscount);
                for (int i = 0; i < itemscount; i++)
                {
                    if (progress != null) progress.Progress();
                    triangle tr1 = tr2keep[i];
                    if (tr1.UpdateValues(equality))
                    {
                        tr1.deleted = true;
                        clippoint = a.isTriangleInside(tr1, equality);
                        if (clippoint != 1)
                            tr1.deleted = false;
                    }
                }

                if (progress != null) progress.stop();
            }


        }

        /// <summary>
        /// Generates per-corner texture coordinates from the pen's material matrix when the mesh
        /// has none. Each valid triangle is projected into the ECS of its own normal, and its
        /// corners go through vdrawglRender.TransformUV with that matrix. Nothing changes when
        /// coordinates already exist, no material is bound or the matrix is null. After a run
        /// hasTexCoords is true, so later calls return at once.
        /// </summary>
        public void ApplyTexturesFromMaterialMatrix(vdGdiPenStyle PenStyle)
        {
            if (hasTexCoords == true)
                return;
            if (PenStyle == null || PenStyle.MaterialBind == null)
                return;
            Matrix textMatrix = PenStyle.MaterialMatrix;
            if (textMatrix == null)
                return;
            Matrix m1 = new Matrix();
            gPoint newT = new gPoint();
            foreach (triangle trgl in triangles)
            {
                if (!trgl.UpdateValues(ClippingOperations.DefaultEquality))
                    continue;
                // m1 is reset to identity for each triangle, so each triangle gets only its own
                // normal's rotation.
                m1.IdentityMatrix();
                m1.ApplyWCS2ECS(trgl.normal);
                vdrawglRender.TransformUV(m1, textMatrix, trgl.p1, ref newT);
                trgl.t1x = newT.x;
                trgl.t1y = newT.y;
                vdrawglRender.TransformUV(m1, textMatrix, trgl.p2, ref newT);
                trgl.t2x = newT.x;
                trgl.t2y = newT.y;
                vdrawglRender.TransformUV(m1, textMatrix, trgl.p3, ref newT);
                trgl.t3x = newT.x;
                trgl.t3y = newT.y;
            }
            hasTexCoords = true;
            Flags = Flags | Pface3ptFlags.ImageIsTitle;
        }

        #endregion

        #region import/export

        /// <summary>
        /// Supported DXF only
        /// </summary>
        public static Pface3pt frompolyface(gPoints VertexList, Int32Array FaceList, DoubleArray TexCoords, IElevatedColors Colors)
        {
            // Builds a mesh from polyface arrays. FaceList holds five integers per face: four
            // signed 1-based vertex indices and a color index. TexCoords, when given, holds eight
            // values per face, u and v for each of the four corners.
            Pface3pt ret = new Pface3pt();

            ret.triangles = new vdArray<triangle>();
            ret.vertexlist = new vdArray<gPoint>(VertexList.Count);
            // Vertex points are added as they are, so the new mesh refers to the same gPoint
            // objects as VertexList.
            foreach (gPoint pt in VertexList)
            {
                ret.vertexlist.AddItem(pt);
            }

            ret.hasTexCoords = TexCoords != null;
            // Colors count as present only when the collection has entries. Indexed colors are
            // looked up by vertex index; otherwise each vertex's color comes from its z value
            // through Colors.GetAt, computed once into cl.
            ret.hasColors = Colors != null && Colors.Count > 0;

            Color[] cl = new Color[VertexList.Count];

            if (ret.hasColors && !Colors.IsIndexed)//for vdplot only
            {
                for (int i = 0; i < VertexList.Count; i++)
                {
                    cl[i] = Colors.GetAt(VertexList[i].z, Color.Empty);
                }
            }

            int colorindex;
            for (int i = 0; i < FaceList.Count; i += 5)
            {
                int k = i / 5;
                int i1 = FaceList[i];
                int i2 = FaceList[i + 1];
                int i3 = FaceList[i + 2];
                int i4 = FaceList[i + 3];
                // y is the first of this face's eight texture values; the third face (k = 2) reads
                // TexCoords[16] to [23].
                int y = k * 4 * 2;
                double t1x = 0;
                double t1y = 0;
                double t2x = 0;
                double t2y = 0;
                double t3x = 0;
                double t3y = 0;
                double t4x = 0;
                double t4y = 0;

                double c1x = 0;
                double c2x = 0;
                double c3x = 0;
                double c4x = 0;
                double c1y = 0;
                double c2y = 0;
                double c3y = 0;
                double c4y = 0;
                double c1z = 0;
                double c2z = 0;
                double c3z = 0;
                double c4z = 0;

                // Per-vertex colors replace the record's color index with -2. Color channels are
                // scaled here to the 0..1 range.
                colorindex = FaceList[i + 4];
                if (ret.hasColors)
                {
                    colorindex = -2;
                    Color c1, c2, c3, c4;

                    if (Colors.IsIndexed)
                    {
                        c1 = Colors.GetAt(Math.Abs(i1) - 1, Color.Empty);
                        c2 = Colors.GetAt(Math.Abs(i2) - 1, Color.Empty);
                        c3 = Colors.GetAt(Math.Abs(i3) - 1, Color.Empty);
                        c4 = Colors.GetAt(Math.Abs(i4) - 1, Color.Empty);
                    }
                    else
                    {
                        c1 = cl[Math.Abs(i1) - 1];
                        c2 = cl[Math.Abs(i2) - 1];
                        c3 = cl[Math.Abs(i3) - 1];
                        c4 = cl[Math.Abs(i4) - 1];
                    }

                    c1x = c1.R / 255.0;
                    c1y = c1.G / 255.0;
                    c1z = c1.B / 255.0;

                    c2x = c2.R / 255.0;
                    c2y = c2.G / 255.0;
                    c2z = c2.B / 255.0;

                    c3x = c3.R / 255.0;
                    c3y = c3.G / 255.0;
                    c3z = c3.B / 255.0;

                    c4x = c4.R / 255.0;
                    c4y = c4.G / 255.0;
                    c4z = c4.B / 255.0;
                }

                if (TexCoords != null)
                {
                    t1x = TexCoords[y++];
                    t1y = TexCoords[y++];
                    t2x = TexCoords[y++];
                    t2y = TexCoords[y++];
                    t3x = TexCoords[y++];
                    t3y = TexCoords[y++];
                    t4x = TexCoords[y++];
                    t4y = TexCoords[y++];
                }

                //first face 2-3-4
                if (Math.Abs(i1) == Math.Abs(i2))
                {
                    // When corners 1 and 2 coincide, corner 1 is dropped, and the texture and
                    // color values shift with the indices.
                    ret.triangles.AddItem(new triangle()
                    {
                        owner = ret,
                        i1 = i2,
                        i2 = i3,
                        i3 = i4,
                        t1x = t2x,
                        t1y = t2y,
                        t2x = t3x,
                        t2y = t3y,
                        t3x = t4x,
                        t3y = t4y,
                        colorindex = colorindex,
                        c1r = c2x,
                        c1g = c2y,
                        c1b = c2z,
                        c2r = c3x,
                        c2g = c3y,
                        c2b = c3z,
                        c3r = c4x,
                        c3g = c4y,
                        c3b = c4z
                    });
                }
                else if (Math.Abs(i3) == Math.Abs(i4))
                {
                    // When corners 3 and 4 coincide, corner 3 is dropped, keeping 1-2-4 along with
                    // the matching texture and color corners.
                    ret.triangles.AddItem(new triangle()
                    {
                        owner = ret,
                        i1 = i1,
                        i2 = i2,
                        i3 = i4,
                        t1x = t1x,
                        t1y = t1y,
                        t2x = t2x,
                        t2y = t2y,
                        t3x = t4x,
                        t3y = t4y,
                        colorindex = colorindex,
                        c1r = c1x,
                        c1g = c1y,
                        c1b = c1z,
                        c2r = c2x,
                        c2g = c2y,
                        c2b = c2z,
                        c3r = c4x,
                        c3g = c4y,
                        c3b = c4z
                    });
                }
                else if (Math.Abs(i4) == Math.Abs(i1))
                {
                    // A closing corner equal to the first (4 = 1) is an ordinary triangle record,
                    // so 1-2-3 is used as is.
                    ret.triangles.AddItem(new triangle()
                    {
                        owner = ret,
                        i1 = i1,
                        i2 = i2,
                        i3 = i3,
                        t1x = t1x,
                        t1y = t1y,
                        t2x = t2x,
                        t2y = t2y,
                        t3x = t3x,
                        t3y = t3y,
                        colorindex = colorindex,
                        c1r = c1x,
                        c1g = c1y,
                        c1b = c1z,
                        c2r = c2x,
                        c2g = c2y,
                        c2b = c2z,
                        c3r = c3x,
                        c3g = c3y,
                        c3b = c3z
                    });
                }
                else
                {
                    // A true quad becomes 1-2-3 and 3-4-1. A negative third index in both hides
                    // the shared 3-1 diagonal, as in AddQuand, and each triangle takes the texture
                    // and color values of its own corners.
                    ret.triangles.AddItem(new triangle()
                    {
                        owner = ret,
                        i1 = i1,
                        i2 = i2,
                        i3 = Math.Abs(i3) * -1,
                        t1x = t1x,
                        t1y = t1y,
                        t2x = t2x,
                        t2y = t2y,
                        t3x = t3x,
                        t3y = t3y,
                        colorindex = colorindex,
                        c1r = c1x,
                        c1g = c1y,
                        c1b = c1z,
                        c2r = c2x,
                        c2g = c2y,
                        c2b = c2z,
                        c3r = c3x,
                        c3g = c3y,
                        c3b = c3z
                    });

                    ret.triangles.AddItem(new triangle()
                    {
                        owner = ret,
                        i1 = i3,
                        i2 = i4,
                        i3 = Math.Abs(i1) * -1,
                        t1x = t3x,
                        t1y = t3y,
                        t2x = t4x,
                        t2y = t4y,
                        t3x = t1x,
                        t3y = t1y,
                        colorindex = colorindex,
                        c1r = c3x,
                        c1g = c3y,
                        c1b = c3z,
                        c2r = c4x,
                        c2g = c4y,
                        c2b = c4z,
                        c3r = c1x,
                        c3g = c1y,
                        c3b = c1z
                    });
                }

            }

            return ret;
        }

        /// <summary>
        /// Passes the four polyface arrays of pf to the array overload.
        /// </summary>
        public static Pface3pt frompolyface(IPolyface pf)
        {
            return frompolyface(pf.VertexList, pf.FaceList, pf.TexCoords, pf.Colors);
        }

        /// <summary>
        /// Appends this mesh to pf. All vertices are added after pf's existing ones, and each valid
        /// triangle is written as the face record i1, i2, i3, i3 plus a color index. Indices are
        /// shifted by the previous vertex count with their sign kept, so with 50 existing vertices,
        /// -4 becomes -54.
        /// </summary>
        public void AddToPolyFace(IPolyface pf, double equality)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            int prevCount = pf.VertexList.Count;
            foreach (gPoint pt in vertexlist)
            {
                pf.VertexList.Add(pt);
            }

            // The new texture list starts with pf's existing coordinates only when both sides have
            // them. It then gets eight values per triangle, repeating the third corner to match
            // the repeated fourth index. pf.TexCoords is replaced only when this mesh has
            // coordinates.
            DoubleArray newTexCoords = new DoubleArray();
            if (hasTexCoords && pf.TexCoords != null)
            {
                newTexCoords.AddRange(pf.TexCoords);
            }

            // Per-vertex colors are written by vertex index, so the collection is switched to
            // indexed mode. A vertex shared by several triangles ends with the color of the last
            // triangle written.
            if (hasColors)
            {
                pf.Colors.IsIndexed = true;
            }

            foreach (triangle trgle in triangles)
            {
                if (!trgle.UpdateValues(equality)) continue;
                int i1 = trgle.i1 + (trgle.i1 < 0 ? -prevCount : prevCount);
                int i2 = trgle.i2 + (trgle.i2 < 0 ? -prevCount : prevCount);
                int i3 = trgle.i3 + (trgle.i3 < 0 ? -prevCount : prevCount);

                pf.FaceList.AddItem(i1);
                pf.FaceList.AddItem(i2);
                pf.FaceList.AddItem(i3);
                pf.FaceList.AddItem(i3);

                // The color index is clamped to -1..255, so the -2 marker for explicit RGB is
                // written as -1 and the RGB values go into pf.Colors instead.
                pf.FaceList.AddItem(Math.Min(Math.Max(trgle.colorindex, -1), byte.MaxValue));

                if (hasColors)
                {
                    if (trgle.colorindex == -1)
                    {
                        pf.Colors.SetAt(Math.Abs(i1) - 1, Color.Empty);
                        pf.Colors.SetAt(Math.Abs(i2) - 1, Color.Empty);
                        pf.Colors.SetAt(Math.Abs(i3) - 1, Color.Empty);
                    }
                    else
                    {
                        // Channels stored as 0..1 are scaled back to bytes by truncation, so 0.5
                        // becomes 127.
                        pf.Colors.SetAt(Math.Abs(i1) - 1, Color.FromArgb(255, (int)(trgle.c1r * 255),
                            (int)(trgle.c1g * 255), (int)(trgle.c1b * 255)));
                        pf.Colors.SetAt(Math.Abs(i2) - 1, Color.FromArgb(255, (int)(trgle.c2r * 255),
                            (int)(trgle.c2g * 255), (int)(trgle.c2b * 255)));
                        pf.Colors.SetAt(Math.Abs(i3) - 1, Color.FromArgb(255, (int)(trgle.c3r * 255),
                            (int)(trgle.c3g * 255), (int)(trgle.c3b * 255)));
                    }
                }

                if (hasTexCoords)
                {
                    newTexCoords.Add(trgle.t1x);
                    newTexCoords.Add(trgle.t1y);
                    newTexCoords.Add(trgle.t2x);
                    newTexCoords.Add(trgle.t2y);
                    newTexCoords.Add(trgle.t3x);
                    newTexCoords.Add(trgle.t3y);
                    newTexCoords.Add(trgle.t3x);
                    newTexCoords.Add(trgle.t3y);

                }
            }

            if (hasTexCoords)
            {
                pf.TexCoords = newTexCoords;
            }

        }

        /// <summary>
        /// Rebuilds the triangle list without the entries flagged deleted, keeping their order.
        /// Vertices are not touched, so unused vertices remain and all indices stay as they were.
        /// </summary>
        public void ClearDeletedTriangles(double equality = 0)
        {
            vdArray<triangle> ret = new vdArray<triangle>();
            for (int i = 0; i < triangles.Count; i++)
            {
                var tr1 = triangles[i];
                if (!tr1.deleted)
                    ret.AddItem(tr1);
            }

            triangles = ret;
        }


        /// <summary>
        /// Collapses vertices within equality of an earlier kept vertex. temp maps each old 0-based
        /// index to its new 0-based index, and every triangle index is remapped with its sign kept.
        /// Each kept vertex is compared with all later unmapped ones, so the cost grows with the
        /// square of the vertex count.
        /// </summary>
        public void ClearDuplicateVertices(double equality = 0)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            Dictionary<int, int> temp = new Dictionary<int, int>();
            vdArray<gPoint> pts = new vdArray<gPoint>(vertexlist.Count);
            for (int i = 0; i < vertexlist.Count; i++)
            {
                if (!temp.ContainsKey(i))
                {
                    int ithpos = pts.Count;
                    temp[i] = ithpos;
                    var pt1 = vertexlist[i];
                    pts.AddItem(pt1);
                    for (int j = i + 1; j < vertexlist.Count; j++)
                    {
                        if (!temp.ContainsKey(j))
                        {
                            // Points whose 3D distance is within equality of zero are merged; with
                            // equality 1e-6, two points 5e-7 apart map to the same new vertex.
                            if (Globals.AreEqual(pt1.Distance3D(vertexlist[j]), 0, equality))
                            {
                                temp[j] = ithpos;
                            }
                        }
                    }
                }
            }

            vertexlist = pts;
            foreach (triangle trgle in triangles)
            {
                // Example: i1 = -5 with temp[4] = 2 gives (2 + 1) * 5 / -5 = -3, the new 1-based
                // index with the hidden-edge sign kept.
                trgle.i1 = (temp[Math.Abs(trgle.i1) - 1] + 1) * Math.Abs(trgle.i1) / trgle.i1;
                trgle.i2 = (temp[Math.Abs(trgle.i2) - 1] + 1) * Math.Abs(trgle.i2) / trgle.i2;
                trgle.i3 = (temp[Math.Abs(trgle.i3) - 1] + 1) * Math.Abs(trgle.i3) / trgle.i3;
                trgle.Update();
            }

        }

        #endregion

        #region Join

        /// <summary>
        /// Appends the valid triangles of with to this mesh. The whole vertex list of with is
        /// appended once, just before the first valid triangle is copied, and each copy's indices
        /// are shifted by the previous vertex count with their sign kept. If with has no valid
        /// triangle, nothing is added. hasColors ends true if either mesh had colors.
        /// </summary>
        public void merge(Pface3pt with, double equality, ProgressMeter progress = null)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            if (!Flags.HasFlag(Pface3ptFlags.UseProgressMeter)) progress = null;
            int prevCount = vertexlist.Count;
            bool vrtaddedOk = true;
            if (progress != null) progress.start("Combine polyfaces", with.triangles.Count);

            for (int i = 0; i < with.triangles.Count; i++)
            {

                if (progress != null) progress.Progress();
                triangle tr1 = with.triangles[i];

                if (tr1.UpdateValues(equality))
                {
                    if (vrtaddedOk)
                    {
                        vertexlist.AddRange(with.vertexlist);
                        vrtaddedOk = false;
                    }

                    triangle wtr = tr1.clone();
                    // Example: with 20 vertices already here, index 3 becomes 23 and -3 becomes
                    // -23.
                    wtr.i1 += wtr.i1 < 0 ? -prevCount : prevCount;
                    wtr.i2 += wtr.i2 < 0 ? -prevCount : prevCount;
                    wtr.i3 += wtr.i3 < 0 ? -prevCount : prevCount;
                    wtr.owner = this;
                    triangles.AddItem(wtr);
                }
            }

            if (progress != null) progress.stop();
            hasColors |= with.hasColors;
        }

        /// <summary>
        /// Returns the curves where the two surfaces cross. Every pair of valid triangles whose
        /// bounding boxes overlap within equality is intersected, each resulting segment is kept
        /// once, and the segments are joined into polylines using the JoinsEquality tolerance.
        /// </summary>
        public vdArray<gPoints> intersectwith(Pface3pt with, ProgressMeter progress, double equality)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            linesegments ls = new linesegments();
            if (!Flags.HasFlag(Pface3ptFlags.UseProgressMeter)) progress = null;
            if (progress != null) progress.start("Intersection polyfaces", with.triangles.Count);

            for (int j = 0; j < with.triangles.Count; j++)
            {
                if (progress != null) progress.Progress();

                triangle wtr = with.triangles[j];
                if (!wtr.UpdateValues(equality)) continue;
                for (int i = triangles.Count, k = 0; k < i; k++)
                {
                    triangle tr1 = triangles[k];
                    if (!tr1.UpdateValues(equality)) continue;

                    if (!ClippingOperations.BoxIntersect(equality, wtr.BBox, tr1.BBox, false)) continue;

                    gPoint p1, p2;
                    if (!tr1.intersectwith(wtr, equality, out p1, out p2)) continue;
                    ls.AddUnique(new linesegment(p1, p2), equality);
                }
            }



            if (progress != null) progress.stop();
            return ls.getJoinCurves(ClippingOperations.JoinsEquality(equality));

        }

        /// <summary>
        /// Sums the areas of non-deleted triangles, optionally after transforming their corners by
        /// m; a null or unit matrix skips the transform. Each area is half the length of the cross
        /// product of two edge vectors, so (0,0,0), (1,0,0), (0,1,0) gives cross product (0,0,1)
        /// and area 0.5.
        /// </summary>
        public double Area(Matrix m = null)
        {
            double equality = ClippingOperations.DefaultEquality;
            double volume = 0;

            if (m == null || m.IsUnitMatrix()) m = null;
            foreach (triangle trgl in triangles)
            {
                if (!trgl.deleted)
                {
                    trgl.UpdateValues(equality);

                    gPoint p0 = trgl.p1;
                    gPoint p1 = trgl.p2;
                    gPoint p2 = trgl.p3;

                    if (m != null)
                    {
                        p0 = m.Transform(trgl.p1);
                        p1 = m.Transform(trgl.p2);
                        p2 = m.Transform(trgl.p3);
                    }

                    double v321 = p2.x - p0.x;
                    double v322 = p2.y - p0.y;
                    double v323 = p2.z - p0.z;
                    double v231 = p1.x - p0.x;
                    double v232 = p1.y - p0.y;
                    double v233 = p1.z - p0.z;

                    double i = v232 * v323 - v233 * v322;
                    double j = v233 * v321 - v231 * v323;
                    double k = v231 * v322 - v232 * v321;

                    volume += Math.Abs(.5 * Math.Sqrt(i * i + j * j + k * k));
                }
            }
            return volume;
        }

        /// <summary>
        /// Volume enclosed by the non-deleted triangles, meaningful only when they form a closed,
        /// consistently wound surface. The signed per-triangle terms from
        /// triangle.SignedVolumeOfTriangleScalar are summed and divided by 6. The absolute value is
        /// returned, so the overall winding direction does not change the sign.
        /// </summary>
        public double VolumeAsumeClosed(Matrix m = null)
        {
            double equality = ClippingOperations.DefaultEquality;
            double volume = 0;

            if (m == null || m.IsUnitMatrix()) m = null;
            foreach (triangle trgl in triangles)
            {
                if (!trgl.deleted)
                {
                    trgl.UpdateValues(equality);

                    gPoint p0 = trgl.p1;
                    gPoint p1 = trgl.p2;
                    gPoint p2 = trgl.p3;


                    if (m != null)
                    {
                        p0 = m.Transform(trgl.p1);
                        p1 = m.Transform(trgl.p2);
                        p2 = m.Transform(trgl.p3);
                    }

                    volume += triangle.SignedVolumeOfTriangleScalar(p0, p1, p2);

                }
            }

            return Math.Abs(volume / 6);

        }

        /// <summary>
        /// Centroid of the closed solid, built from the tetrahedra formed by the origin and each
        /// non-deleted triangle. Each has signed volume p0·(p1×p2)/6 and centroid (p0+p1+p2)/4, and
        /// the result is their volume-weighted average. For corners (1,0,0), (0,1,0), (0,0,1) the
        /// term is v = 1/6 with centroid (0.25,0.25,0.25). Returns null when the total volume is
        /// within 1e-9 of zero.
        /// </summary>
        public gPoint CentroidAsumeClosed(Matrix m = null)
        {
            double equality = ClippingOperations.DefaultEquality;
            double volume = 0;
            gPoint center = new gPoint();
            bool hasmatrx = true;
            if (m == null || m.IsUnitMatrix()) hasmatrx = false;

            foreach (triangle trgl in triangles)
            {
                if (!trgl.deleted)
                {
                    trgl.UpdateValues(equality);

                    // Vector copies are made so TransformRefPt and the vector casts below work on
                    // copies rather than on the triangle's corner points.
                    gPoint p0 = new Vector(trgl.p1);
                    gPoint p1 = new Vector(trgl.p2);
                    gPoint p2 = new Vector(trgl.p3);


                    if (hasmatrx)
                    {
                        m.TransformRefPt(ref p0);
                        m.TransformRefPt(ref p1);
                        m.TransformRefPt(ref p2);
                    }

                    Vector ms = Vector.CrossProduct((Vector)p1, (Vector)p2);
                    double v = ((Vector)p0).Dot(ms) / 6;
                    gPoint cr = (p0 + p1 + p2) * .25;
                    volume += v;
                    center += (cr * v);
                }
            }
            if (Math.Abs(volume) < 0.000000001)//1e-09
                return null;
            return center / volume;
        }

        /// <summary>
        /// Integrates the volume numerically by slicing. Planes perpendicular to one axis are
        /// stepped from the bounding-box minimum across the mesh's extent along that axis, and each
        /// slice's polygon areas times the step are summed. Returns false with Volume 0 when that
        /// extent is zero. A precision of zero means one hundredth of the extent.
        /// </summary>
        public bool Volume(double precision, double equality, int sectionvector, ProgressMeter progress, out double Volume, bool CalculateCenter, out gPoint CenterOfVolume)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            Volume = 0;
            CenterOfVolume = new gPoint();
            Box box = GetBoundingBox();
            double value = box.Thickness;
            gPoint start = new gPoint(box.Min);
            Vector vec = new Vector(0, 0, 1);
            // sectionvector 1 slices along Y, 2 along X and 3 along Z. Any other value picks one
            // from the box extents: width 10, height 4 and thickness 2 gives 3, slicing along Z.
            if (sectionvector > 3 || sectionvector < 1)
            {
                if (box.Height < box.Width)
                {
                    if (box.Thickness < box.Height)
                    {
                        sectionvector = 3;
                    }
                    else
                    {
                        sectionvector = 2;
                    }
                }
                else
                {
                    if (box.Width < box.Thickness)
                    {
                        sectionvector = 1;
                    }
                    else
                    {
                        sectionvector = 3;
                    }
                }
            }

            if (sectionvector == 1)
            {
                vec = new Vector(0, 1, 0);
            }
            else if (sectionvector == 2)
            {
                vec = new Vector(1, 0, 0);
            }
            else if (sectionvector == 3)
            {
                vec = new Vector(0, 0, 1);
            }

            Matrix m1 = new Matrix();
            m1.ApplyWCS2ECS(vec);

            // The box is copied and transformed into the ECS of the slice direction, where its
            // Thickness is the extent along that direction.
            box = new Box(box);
            box.TransformBy(m1);
            value = box.Thickness;

            if (ClippingOperations.IsEqual(value, 0, equality)) return false;

            if (ClippingOperations.IsEqual(precision, 0, equality)) precision = value / 100;

            double slidecounter = 0;
            double section = precision;
            double sectionvol = 0;
            double area = 0;
            double midxvol = 0;
            double midyvol = 0;
            double midzvol = 0;

            if (!Flags.HasFlag(Pface3ptFlags.UseProgressMeter)) progress = null;
            // Progress steps are the rounded number of slices: extent 10 with precision 3 gives
            // (int)3.83 = 3.
            if (progress != null) progress.start("polyface Volume", (int)(0.5 + value / precision));

            int howMaxTimes = 0;
            do
            {
                howMaxTimes++;
                if (progress != null) progress.Progress();
                // Sample positions step by precision from the box minimum; with extent 10 and
                // precision 3 they are 0, 3, 6 and 9.
                gPoint pt = start + (gPoint)(vec * slidecounter);
                vdArray<gPoints> _pts = GetSlicedPolygons(pt, vec, null, equality);
                foreach (gPoints _ptarr in _pts)
                {
                    double volume = _ptarr.Area3D(vec);
                    sectionvol = (Math.Abs(volume) * section);
                    Volume = Volume + sectionvol;
                    if (CalculateCenter)
                    {
                        // Each slice centroid is weighted by its slab volume. Its z is shifted by
                        // half the slab thickness, which places it mid-slab when slicing along Z.
                        gPoint midPoint = ClippingOperations.Centroid(_ptarr, volume, equality);
                        if (midPoint != null)
                        {
                            midPoint.z += section * 0.5;
                            midxvol += midPoint.x * sectionvol;
                            midyvol += midPoint.y * sectionvol;
                            midzvol += midPoint.z * sectionvol;
                        }
                    }
                }

                // The last step is shortened so it ends exactly at the extent, and a step within
                // equality of zero ends the loop.
                if (slidecounter + section > value) section = value - slidecounter;
                if (ClippingOperations.IsEqual(section, 0, equality)) break;
                slidecounter = slidecounter + section;

            } while (!ClippingOperations.IsEqual(slidecounter, value, equality) && slidecounter <= value);

            if (progress != null) progress.stop();

            if (CalculateCenter)
                CenterOfVolume = new gPoint(midxvol / Volume, midyvol / Volume, midzvol / Volume);

            return true;
        }


        #endregion

        #region working with 1 triangle

        /// <summary>
        /// merges the specified WTR only for 3dfaces;
        /// </summary>
        /// <param name="wtr">The wtr.</param>
        internal void merge(triangle wtr, double equality)
        {
            // Adds copies of the triangle's three corners as new vertices, so the copy shares no
            // vertex with other triangles, and renumbers its indices to them with each sign kept.
            // With 7 vertices already present, the indices become 8, 9 and 10.
            int prevCount = vertexlist.Count;
            vertexlist.AddItem(new gPoint(wtr.p1));
            vertexlist.AddItem(new gPoint(wtr.p2));
            vertexlist.AddItem(new gPoint(wtr.p3));

            triangle otrgle = wtr.clone();
            otrgle.owner = this;
            prevCount++;
            otrgle.i1 = prevCount * (wtr.i1 < 0 ? -1 : 1);
            prevCount++;
            otrgle.i2 = prevCount * (wtr.i2 < 0 ? -1 : 1);
            prevCount++;
            otrgle.i3 = prevCount * (wtr.i3 < 0 ? -1 : 1);
            triangles.AddItem(otrgle);
        }

        /// <summary>
        /// Result of clipPoint. isTriangleInside returns these values as plain integers, which
        /// Combine compares with 0, 1 and 2.
        /// </summary>
        public enum clipPointFlag
        {
            OnSide = 2,
            InSide = 1,
            OutSide = 0
        }

        /// <summary>
        /// Classifies pt against a closed surface by casting a ray through it along normal. Hit
        /// distances on the positive and negative sides are counted, with hits closer together than
        /// equality merged, and the parity of each count decides the result. Any hit at zero
        /// distance means the point is on the surface. nearestOffset is filled only when
        /// returnoffset is true and is 0 otherwise.
        /// </summary>
        public clipPointFlag clipPoint(gPoint pt, Vector normal, double equality, out double nearestOffset, bool returnoffset = false)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            ClippingOperations.Rayintersections rays = ClippingOperations.GetRayIntersections(triangles, pt, normal, equality, false);
            int positiveHits = 0;
            int negativeHits = 0;
            double lastDist = 0;
            // Example: positive distances 2.0, 2.0000001 and 5.0 with equality 1e-6 count as two
            // hits, so the parity is 0.
            rays.positives.Sort();
            for (int i = 0; i < rays.positives.Count; i++)
            {
                double dist = rays.positives[i];
                if (i == 0 || !ClippingOperations.IsEqual(lastDist, dist, equality))
                {
                    lastDist = dist;
                    positiveHits++;
                }
            }
            positiveHits %= 2;

            rays.negatives.Sort();
            // Negative distances are walked from the last sorted entry downward. The i == Count -
            // 1 test restarts the comparison, so the lastDist left by the positive pass is not
            // reused.
            for (int i = rays.negatives.Count - 1; i >= 0; i--)
            {
                double dist = rays.negatives[i];
                if (i == rays.negatives.Count - 1 || !ClippingOperations.IsEqual(lastDist, dist, equality))
                {
                    lastDist = dist;
                    negativeHits++;
                }
            }
            negativeHits %= 2;

            bool onSide = rays.zeroes > 0;
            clipPointFlag ret = clipPointFlag.OutSide;
            // Both sides odd means inside and exactly one side odd means outside; both even also
            // stays OutSide.
            if (onSide)
            {
                ret = clipPointFlag.OnSide;
            }
            else if ((positiveHits == 1 && negativeHits == 0) || (positiveHits == 0 && negativeHits == 1))
            {
                ret = clipPointFlag.OutSide;
            }
            else if (positiveHits == 1 && negativeHits == 1)
            {
                ret = clipPointFlag.InSide;
            }

            nearestOffset = 0;
            // The offset is the nearest hit: the first positive distance, or the last negative one
            // returned as a negative value when it is nearer. It is double.MaxValue when nothing
            // was hit and 0 on the surface.
            if (returnoffset)
            {
                double positiveOffset = double.MaxValue;
                double negativeOffset = double.MaxValue;
                if (rays.positives.Count > 0) positiveOffset = Math.Abs(rays.positives[0]);
                if (rays.negatives.Count > 0) negativeOffset = Math.Abs(rays.negatives[rays.negatives.Count - 1]);
                if (ret != clipPointFlag.OnSide)
                {
                    if (rays.positives.Count == 0 && rays.negatives.Count == 0)
                        nearestOffset = double.MaxValue;
                    else if (positiveOffset < negativeOffset)
                        nearestOffset = positiveOffset;
                    else
                        nearestOffset = negativeOffset * -1;
                }
                else
                {
                    nearestOffset = 0;
                }
            }
            return ret;
        }

        /// <summary>
        /// Tests the triangle's midpoint along its own normal and returns 0 outside, 1 inside or 2
        /// on the surface, as clipPointFlag defines.
        /// </summary>
        public int isTriangleInside(triangle tr, double equality)
        {
            double offset;
            return (int)clipPoint(tr.Mid, tr.normal, equality, out offset, false);
        }

        #endregion

        #region Split related

        /// <summary>
        /// Splits this mesh's triangles by every valid triangle of with, one cutting triangle at a
        /// time. SetWithTriangle fixes how many triangles the pass visits. Staging is then opened
        /// so anything added through AddTriangle or AddVertex during the pass is kept apart from
        /// the list being indexed. Evaluate_For runs the pass as ClippingOperations.UseParallelFor
        /// selects, and the flush adds the pieces so the next cutting triangle also sees them.
        /// Progress steps once per cutting triangle; start and stop are left to the caller.
        /// </summary>
        public void Split(Pface3pt with, ProgressMeter progress, double equality, bool newEdgesVisibility)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            SplitTrianglesId splitter = new SplitTrianglesId(this, with, equality, newEdgesVisibility);
            for (int i = 0; i < with.triangles.Count; i++)
            {
                if (progress != null) progress.Progress();
                triangle wtr = with.triangles[i];
                if (!wtr.UpdateValues(equality)) continue;
                splitter.SetWithTriangle(wtr);
                SetNewAddCollections(true);
                splitter.Evaluate_For(ClippingOperations.UseParallelFor);
                SetNewAddCollections(false);
            }
        }

        /// <summary>
        /// Splits by the segment p1-p2 with triangle.SplitTrianglesWithLineId, which collects
        /// points into retpts. The staged pass runs once for every valid triangle currently in the
        /// list, each time with the same segment.
        /// </summary>
        private void Split(gPoint p1, gPoint p2, ProgressMeter progress, double equality, bool newEdgesVisibility, gPoints retpts)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            triangle.SplitTrianglesWithLineId splitter = new triangle.SplitTrianglesWithLineId(this, equality, newEdgesVisibility, retpts);
            for (int i = 0; i < triangles.Count; i++)
            {
                if (progress != null) progress.Progress();
                if (!triangles[i].UpdateValues(equality)) continue;
                splitter.SetWithLine(p1, p2);
                SetNewAddCollections(true);
                splitter.Evaluate_For(ClippingOperations.UseParallelFor);
                SetNewAddCollections(false);
            }
        }

        /// <summary>
        /// Splits the mesh along each segment of the polyline pts and returns the collected split
        /// points ordered by their distance along pts.
        /// </summary>
        public gPoints Split(gPoints pts, ProgressMeter progress = null, double equality = 0, bool newEdgesVisibility = true)
        {
            if (equality == 0) equality = ClippingOperations.DefaultEquality;
            if (!Flags.HasFlag(Pface3ptFlags.UseProgressMeter)) progress = null;
            gPoints retpts = new gPoints();
            gPoints points = pts.Clone() as gPoints;
            // Progress covers one pass per segment and triangle: 50 triangles and a 4-point
            // polyline give 150 steps.
            if (progress != null) progress.start("Split polyfaces", triangles.Count * (pts.Count - 1));
            for (int i = 0; i < points.Count - 1; i++)
            {
                Split(points[i], points[i + 1], progress, equality, newEdgesVisibility, retpts);
            }
            if (progress != null) progress.stop();

            // Points are ordered by distance from the origin and near duplicates are removed. They
            // are then keyed by their 2D distance along pts, and a later point at exactly the same
            // distance is discarded.
            retpts.shortByPointOrigin(new gPoint());
            retpts.RemoveEqualPoints(equality);
            SortedDictionary<double, gPoint> sorted = new SortedDictionary<double, gPoint>();
            for (int i = 0; i < retpts.Count; i++)
            {
                gPoint pt = retpts[i];
                double dist = pts.getDistAtPoint2d(pt);
                if (!sorted.ContainsKey(dist))
                    sorted[dist] = pt;
            }
            gPoints ret = new gPoints();
            foreach (gPoint pt in sorted.Values)
            {
                ret.Add(pt);
            }
            return ret;
        }

        /// <summary>
        /// Work item for Evaluate_For: Evaluate(index) splits triangle number index of thispface by
        /// the current cutting triangle.
        /// </summary>
        internal class SplitTrianglesId : ObjectForId
        {
            private double equality;
            private bool newEdgesVisibility;
            private triangle wtr;
            private Pface3pt thispface;
            private int nitems;
            public void SetWithTriangle(triangle _wtr)
            {
                // The count is refreshed for each cutting triangle, so pieces flushed by earlier
                // passes are visited while pieces staged during this pass are not.
                nitems = thispface.triangles.Count;
                wtr = _wtr;
            }
            public SplitTrianglesId(Pface3pt _thispface, Pface3pt withpface, double _equality, bool _newEdgesVisibility)
            {
                thispface = _thispface;
                nitems = thispface.triangles.Count;
                equality = _equality;
                newEdgesVisibility = _newEdgesVisibility;
            }

            public override int NItems
            {
                get { return nitems; }
            }

            public override ObjectForIdResult Evaluate(int index)
            {
                thispface.triangles[index].Split(wtr, equality, newEdgesVisibility);
                return ObjectForIdResult.OK;
            }
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Cached, pinned draw buffers built by getMeshes and kept until UpdateMeshData frees them.
        /// </summary>
        private ELEMENT_MESH_ARRAY _meshes = null;
        /// <summary>
        /// Filled only when the smoothing angle is non-zero; keys are 0-based vertex indices, and
        /// each entry holds the normals of the valid triangles using that vertex.
        /// </summary>
        private Dictionary<int, vdArray<Vector>> _smoothNormals = null; //[vertexIndex][list of normals]
        /// <summary>
        /// Normals of the triangles on each unordered edge. Built only for a negative smoothing
        /// angle and used to hide edges between nearly coplanar faces.
        /// </summary>
        private Dictionary<Edge, vdArray<Vector>> _edgeFaces = null;


        /// <summary>
        /// List of mesh chunks plus the offset subtracted from every stored vertex. Alloc pins and
        /// Free unpins every chunk, and Clone copies the chunks and pins the copies.
        /// </summary>
        private class ELEMENT_MESH_ARRAY : vdArray<ELEMENT_MESH>
        {
            public gPoint midpoint;
            public ELEMENT_MESH_ARRAY()
                : base()
            {
            }

            public ELEMENT_MESH_ARRAY(int capacity)
                : base(capacity)
            {

            }



            public void Alloc()
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].Alloc();
                }
            }


            public void Free()
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].Free();
                }
            }

            public ELEMENT_MESH_ARRAY Clone()
            {
                ELEMENT_MESH_ARRAY ret = new ELEMENT_MESH_ARRAY(Count);
                ret.midpoint = this.midpoint;
                for (int i = 0; i < Count; i++)
                {
                    ret.AddItem(this[i].clone());
                }
                ret.Alloc();
                return ret;
            }



        }


        /// <summary>
        /// One draw chunk of flat arrays. Positions and normals take 3 doubles per vertex, RGBA
        /// colors 4, texture coordinates 2, and edge flags one byte per vertex. items counts the
        /// vertices actually filled, three per triangle.
        /// </summary>
        private class ELEMENT_MESH
        {
            public int items = 0;
            public double[] verts = null;
            public double[] normals = null;
            public double[] colors = null;
            public double[] textures = null;
            public byte[] edgeflags = null;

            /// <summary>
            /// Pinned GC handles keep the arrays at fixed addresses, so the pointers from the
            /// Get*Ptr methods stay valid for native drawing until Free.
            /// </summary>
            private System.Runtime.InteropServices.GCHandle verts_handle;
            private System.Runtime.InteropServices.GCHandle normals_handle;
            private System.Runtime.InteropServices.GCHandle colors_handle;
            private System.Runtime.InteropServices.GCHandle textures_handle;
            private System.Runtime.InteropServices.GCHandle edgeflags_handle;

            public ELEMENT_MESH()
            {
            }

            public ELEMENT_MESH clone()
            {
                ELEMENT_MESH ret = new ELEMENT_MESH();
                ret.items = items;
                if (verts != null) ret.verts = (double[])verts.Clone();
                if (normals != null) ret.normals = (double[])normals.Clone();
                if (colors != null) ret.colors = (double[])colors.Clone();
                if (textures != null) ret.textures = (double[])textures.Clone();
                if (edgeflags != null) ret.edgeflags = (byte[])edgeflags.Clone();
                return ret;
            }

            /// <summary>
            /// Free is called first, so pinning again never leaves an earlier handle allocated. A
            /// null array keeps an unallocated handle and its pointer getter yields IntPtr.Zero.
            /// </summary>
            public void Alloc()
            {
                Free();
                if (verts != null)
                    verts_handle = System.Runtime.InteropServices.GCHandle.Alloc(verts, System.Runtime.InteropServices.GCHandleType.Pinned);
                if (normals != null)
                    normals_handle = System.Runtime.InteropServices.GCHandle.Alloc(normals, System.Runtime.InteropServices.GCHandleType.Pinned);
                if (colors != null)
                    colors_handle = System.Runtime.InteropServices.GCHandle.Alloc(colors, System.Runtime.InteropServices.GCHandleType.Pinned);
                if (textures != null)
                    textures_handle = System.Runtime.InteropServices.GCHandle.Alloc(textures, System.Runtime.InteropServices.GCHandleType.Pinned);
                if (edgeflags != null)
                    edgeflags_handle = System.Runtime.InteropServices.GCHandle.Alloc(edgeflags, System.Runtime.InteropServices.GCHandleType.Pinned);
            }

            public void Free()
            {
                if (verts_handle.IsAllocated)
                    verts_handle.Free();
                if (normals_handle.IsAllocated)
                    normals_handle.Free();
                if (colors_handle.IsAllocated)
                    colors_handle.Free();
                if (textures_handle.IsAllocated)
                    textures_handle.Free();
                if (edgeflags_handle.IsAllocated)
                    edgeflags_handle.Free();
            }

            public IntPtr GetVertsPtr()
            {
                if (verts_handle.IsAllocated)
                    return verts_handle.AddrOfPinnedObject();
                return IntPtr.Zero;
            }

            public IntPtr GetNormalsPtr()
            {
                if (normals_handle.IsAllocated)
                    return normals_handle.AddrOfPinnedObject();
                return IntPtr.Zero;
            }

            public IntPtr GetColorsPtr()
            {
                if (colors_handle.IsAllocated)
                    return colors_handle.AddrOfPinnedObject();
                return IntPtr.Zero;
            }

            public IntPtr GetTexturesPtr()
            {
                if (textures_handle.IsAllocated)
                    return textures_handle.AddrOfPinnedObject();
                return IntPtr.Zero;
            }

            public IntPtr GetEdgeFlagsPtr()
            {
                if (edgeflags_handle.IsAllocated)
                    return edgeflags_handle.AddrOfPinnedObject();
                return IntPtr.Zero;
            }

        }


        /// <summary>
        /// Fills one chunk with at most MeshDrawFaces triangles starting at offset and moves offset
        /// past that range; returns null once offset has reached the triangle count. With 2500
        /// triangles and MeshDrawFaces 1000, the chunks cover 0-999, 1000-1999 and 2000-2499.
        /// </summary>
        private ELEMENT_MESH getmeshdata(ref int offset, int MeshDrawFaces, gPoint midpoints, vdRender render, double smoothCosAngle = 0)
        {
            Color color1 = render.SystemPenColor;

            double[] globalColor = new double[] { color1.R / 255.0, color1.G / 255.0, color1.B / 255.0, color1.A / 255.0 };

            int numoffaces = offset + MeshDrawFaces;//max items
            numoffaces = Math.Min(numoffaces, triangles.Count);
            if (numoffaces <= offset)
                return null; //no more triangles to draw

            int numoffaces_sec = numoffaces - offset;

            ELEMENT_MESH pBuffer = new ELEMENT_MESH();
            // Arrays are sized for every triangle in the range, but invalid triangles are skipped,
            // so items can be smaller than the capacity and the unused tail stays zero.
            pBuffer.verts = new double[numoffaces_sec * 3 * 3];
            pBuffer.normals = new double[numoffaces_sec * 3 * 3];
            if (hasColors)
            {
                pBuffer.colors = new double[numoffaces_sec * 3 * 4];
            }

            if (hasTexCoords)
            {
                pBuffer.textures = new double[numoffaces_sec * 3 * 2];
            }

            pBuffer.edgeflags = new byte[numoffaces_sec * 3];

            int fitems = 0;

            for (int k = offset; k < numoffaces; k++)
            {
                triangle trgl = triangles[k];
                if (!trgl.UpdateValues(ClippingOperations.DefaultEquality)) continue;
                // fitems counts vertices written, so each array is indexed by fitems times its
                // per-vertex width.
                int tar1offset = fitems * 3; //vertex: 3 double p1,p2,p3 , normals: 3 double  p1,p2,p3, color: 4 double r,g,b,a, textures: 2 double x,y

                //fill vertices
                pBuffer.verts[tar1offset++] = trgl.p1.x - midpoints.x;
                // Positions are stored relative to midpoints, which keeps the values small when
                // the mesh lies far from the origin; both draw paths add the midpoint back.
                pBuffer.verts[tar1offset++] = trgl.p1.y - midpoints.y;
                pBuffer.verts[tar1offset++] = trgl.p1.z - midpoints.z;
                pBuffer.verts[tar1offset++] = trgl.p2.x - midpoints.x;
                pBuffer.verts[tar1offset++] = trgl.p2.y - midpoints.y;
                pBuffer.verts[tar1offset++] = trgl.p2.z - midpoints.z;
                pBuffer.verts[tar1offset++] = trgl.p3.x - midpoints.x;
                pBuffer.verts[tar1offset++] = trgl.p3.y - midpoints.y;
                pBuffer.verts[tar1offset++] = trgl.p3.z - midpoints.z;

                //fill normals
                tar1offset = fitems * 3;
                // With smoothing on, each corner gets the average of those vertex normals that
                // face close to the triangle's normal; otherwise all three corners get the face
                // normal.
                if (_smoothNormals != null)
                {
                    Vector normal = SelectSmoothNormal(trgl.normal, Math.Abs(trgl.i1) - 1, smoothCosAngle);
                    pBuffer.normals[tar1offset++] = normal.x;
                    pBuffer.normals[tar1offset++] = normal.y;
                    pBuffer.normals[tar1offset++] = normal.z;

                    normal = SelectSmoothNormal(trgl.normal, Math.Abs(trgl.i2) - 1, smoothCosAngle);
                    pBuffer.normals[tar1offset++] = normal.x;
                    pBuffer.normals[tar1offset++] = normal.y;
                    pBuffer.normals[tar1offset++] = normal.z;

                    normal = SelectSmoothNormal(trgl.normal, Math.Abs(trgl.i3) - 1, smoothCosAngle);
                    pBuffer.normals[tar1offset++] = normal.x;
                    pBuffer.normals[tar1offset++] = normal.y;
                    pBuffer.normals[tar1offset++] = normal.z;
                }
                else
                {
                    for (int j = 0; j < 3; j++)
                    {
                        pBuffer.normals[tar1offset++] = trgl.normal.x;
                        pBuffer.normals[tar1offset++] = trgl.normal.y;
                        pBuffer.normals[tar1offset++] = trgl.normal.z;
                    }
                }

                //fill colors
                if (pBuffer.colors != null)
                {
                    tar1offset = fitems * 4;
                    // A palette index within the render palette gives one color for all three
                    // corners. -2 uses the triangle's own corner RGB with the pen's alpha.
                    // Anything else, including -1 or an out-of-range index, uses the pen color.
                    if (trgl.colorindex >= 0 && render.Palette != null && trgl.colorindex < render.Palette.Count)
                    {
                        Color clr = render.Palette[trgl.colorindex].color;
                        for (int j = 0; j < 3; j++)
                        {
                            pBuffer.colors[tar1offset++] = clr.R / 255.0;
                            pBuffer.colors[tar1offset++] = clr.G / 255.0;
                            pBuffer.colors[tar1offset++] = clr.B / 255.0;
                            pBuffer.colors[tar1offset++] = clr.A / 255.0;
                        }
                    }
                    else if (trgl.colorindex == -2)
                    {
                        pBuffer.colors[tar1offset++] = trgl.c1r;
                        pBuffer.colors[tar1offset++] = trgl.c1g;
                        pBuffer.colors[tar1offset++] = trgl.c1b;
                        pBuffer.colors[tar1offset++] = globalColor[3];
                        pBuffer.colors[tar1offset++] = trgl.c2r;
                        pBuffer.colors[tar1offset++] = trgl.c2g;
                        pBuffer.colors[tar1offset++] = trgl.c2b;
                        pBuffer.colors[tar1offset++] = globalColor[3];
                        pBuffer.colors[tar1offset++] = trgl.c3r;
                        pBuffer.colors[tar1offset++] = trgl.c3g;
                        pBuffer.colors[tar1offset++] = trgl.c3b;
                        pBuffer.colors[tar1offset++] = globalColor[3];
                    }
                    else
                    {
                        for (int j = 0; j < 3; j++)
                        {
                            pBuffer.colors[tar1offset++] = globalColor[0];
                            pBuffer.colors[tar1offset++] = globalColor[1];
                            pBuffer.colors[tar1offset++] = globalColor[2];
                            pBuffer.colors[tar1offset++] = globalColor[3];
                        }
                    }
                }

                //fill textures
                if (pBuffer.textures != null)
                {
                    tar1offset = fitems * 2;
                    pBuffer.textures[tar1offset++] = trgl.t1x;
                    pBuffer.textures[tar1offset++] = trgl.t1y;
                    pBuffer.textures[tar1offset++] = trgl.t2x;
                    pBuffer.textures[tar1offset++] = trgl.t2y;
                    pBuffer.textures[tar1offset++] = trgl.t3x;
                    pBuffer.textures[tar1offset++] = trgl.t3y;
                }

                {//fill edgeflags
                    tar1offset = fitems;

                    // Edge flag k is 1 when the index that starts edge k is non-negative: i1
                    // governs edge i1-i2, i2 governs i2-i3 and i3 governs i3-i1.
                    int edgeflag1 = trgl.i1;
                    int edgeflag2 = trgl.i2;
                    int edgeflag3 = trgl.i3;

                    // With edge data, an edge also becomes hidden when the first two normals
                    // stored for it have a dot product of at least smoothCosAngle; at 30 degrees,
                    // that is any pair with a dot product of 0.866 or more.
                    if (_edgeFaces != null)
                    {
                        vdArray<Vector> n=null;
                        if (_edgeFaces.TryGetValue(new Edge(edgeflag1, edgeflag2), out n) && n.Count > 1)
                        {
                            if (n[0].Dot(n[1]) >= smoothCosAngle)
                            {
                                edgeflag1 = Math.Abs(edgeflag1) * -1;


                            }
                        }
                        if (_edgeFaces.TryGetValue(new Edge(edgeflag2, edgeflag3), out n) && n.Count > 1)
                        {
                            if (n[0].Dot(n[1]) >= smoothCosAngle)
                            {
                                edgeflag2 = Math.Abs(edgeflag2) * -1;


                            }
                        }
                        if (_edgeFaces.TryGetValue(new Edge(edgeflag3, edgeflag1), out n) && n.Count > 1)
                        {
                            if (n[0].Dot(n[1]) >= smoothCosAngle)
                            {
                                edgeflag3 = Math.Abs(edgeflag3) * -1;
                            }
                        }

                    }

                    
                    pBuffer.edgeflags[tar1offset++] = (byte)(edgeflag1 >= 0 ? 1 : 0);
                    pBuffer.edgeflags[tar1offset++] = (byte)(edgeflag2 >= 0 ? 1 : 0);
                    pBuffer.edgeflags[tar1offset++] = (byte)(edgeflag3 >= 0 ? 1 : 0);
                }    
                fitems += 3;
            }


            pBuffer.items = fitems;
            // offset moves to the end of the range even when some triangles were skipped, so the
            // next call continues after them.
            offset = numoffaces;
            return pBuffer;
        }

        /// <summary>
        /// Averages the normals stored for vertex id that lie within the smoothing angle of the
        /// triangle's own normal. It returns the face normal when the vertex has no entry or when
        /// the sum cannot be normalized, as when opposite normals cancel to zero.
        /// </summary>
        Vector SelectSmoothNormal(Vector triglenormal, int id, double smoothCosAngle)
        {
            if (!_smoothNormals.ContainsKey(id)) return triglenormal;
            vdArray<Vector> n = _smoothNormals[id];
            Vector ret = new Vector(0, 0, 0);
            foreach (Vector v in n)
            {
                if (triglenormal.Dot(v) >= smoothCosAngle)
                {
                    ret += v;
                }
            }
            if (!ret.Normalize())
                return triglenormal;
            return ret;
        }


        /// <summary>
        /// Edge key that ignores direction: both indices are taken as absolute values and stored
        /// smaller first, so Edge(-5, 3) equals Edge(3, 5) whatever the direction or visibility
        /// sign.
        /// </summary>
        private struct Edge : IEquatable<Edge>
        {
            public int V1 { get; }
            public int V2 { get; }

            public Edge(int v1, int v2)
            {
                v1 = Math.Abs(v1);
                v2 = Math.Abs(v2);

                if (v1 < v2)
                {
                    V1 = v1;
                    V2 = v2;
                }
                else
                {
                    V1 = v2;
                    V2 = v1;
                }
            }

            public bool Equals(Edge other)
            {
                return V1 == other.V1 && V2 == other.V2;
            }

            public override bool Equals(object obj)
            {
                if (obj is Edge)
                {
                    Edge other = (Edge)obj;
                    return Equals(other);
                }
                return false;
            }

            public override int GetHashCode()
            {
                unchecked // Allow arithmetic overflow, numbers will just "wrap around"
                {
                    int hashcode = 17;       // prime number
                    hashcode = hashcode * 23 + V1.GetHashCode();            // another prime number
                    hashcode = hashcode * 23 + V2.GetHashCode();            // another prime number
                    return hashcode;
                }
            }
        }


        /// <summary>
        /// Maps each edge of every valid triangle to the normals of the triangles using it. An edge
        /// shared by two faces ends with two entries, and getmeshdata compares only the first two.
        /// </summary>
        private Dictionary<Edge, vdArray<Vector>> CalculateEdgeFaces()
        {
            Dictionary<Edge, vdArray<Vector>> ret = new Dictionary<Edge, vdArray<Vector>>();
            foreach (triangle trgle in triangles)
            {
                if (!trgle.UpdateValues(ClippingOperations.DefaultEquality) || !trgle.isvalid) continue;
                Edge edge1 = new Edge(trgle.i1, trgle.i2);
                if (!ret.ContainsKey(edge1))
                {
                    ret[edge1] = new vdArray<Vector>();
                }
                ret[edge1].AddItem(trgle.normal);
                Edge edge2 = new Edge(trgle.i2, trgle.i3);
                if (!ret.ContainsKey(edge2))
                {
                    ret[edge2] = new vdArray<Vector>();
                }
                ret[edge2].AddItem(trgle.normal);
                Edge edge3 = new Edge(trgle.i3, trgle.i1);
                if (!ret.ContainsKey(edge3))
                {
                    ret[edge3] = new vdArray<Vector>();
                }
                ret[edge3].AddItem(trgle.normal);
            }

            return ret;
        }

        /// <summary>
        /// Returns null, which turns smooth shading off, when the absolute angle is zero. Otherwise
        /// the angle is clamped to 90, and each 0-based vertex index collects the normals of the
        /// valid triangles using it. The clamped angle only decides between null and a table.
        /// </summary>
        private Dictionary<int, vdArray<Vector>> CalculateSmoohNormals(double _smoothangle)
        {
            double smoothangle = Math.Abs(_smoothangle);
            smoothangle = Math.Max(0, Math.Min(smoothangle, 90));
            if (smoothangle == 0) return null;
            Dictionary<int, vdArray<Vector>> ret = new Dictionary<int, vdArray<Vector>>();
            foreach (triangle trgle in triangles)
            {
                if (!trgle.UpdateValues(ClippingOperations.DefaultEquality) || !trgle.isvalid) continue;
                int i1 = Math.Abs(trgle.i1) - 1;
                int i2 = Math.Abs(trgle.i2) - 1;
                int i3 = Math.Abs(trgle.i3) - 1;
                if (!ret.ContainsKey(i1)) ret[i1] = new vdArray<Vector>();
                ret[i1].AddItem(trgle.normal);
                if (!ret.ContainsKey(i2)) ret[i2] = new vdArray<Vector>();
                ret[i2].AddItem(trgle.normal);
                if (!ret.ContainsKey(i3)) ret[i3] = new vdArray<Vector>();
                ret[i3].AddItem(trgle.normal);
            }
            return ret;
        }



        /// <summary>
        /// Builds the buffers once and returns the cache afterwards, whatever render or smoothangle
        /// is passed; UpdateMeshData clears it. A negative smoothangle also hides smooth edges. The
        /// cosine is the same for a positive or negative angle, so -30 and 30 both give about
        /// 0.866.
        /// </summary>
        private ELEMENT_MESH_ARRAY getMeshes(vdRender render, double smoothangle = 0)
        {
            if (_meshes != null)
                return _meshes;
            int MeshDrawFaces = (int)render.GlobalProperties.MeshDrawFaces;

            _smoothNormals = CalculateSmoohNormals(smoothangle);
            _edgeFaces = null;
            if (_smoothNormals != null && smoothangle <0)
            {
                _edgeFaces = CalculateEdgeFaces();
            }
            double smoothCosAngle = Math.Cos(Globals.DegreesToRadians(smoothangle));
            gPoint midpoint = GetBoundingBox().MidPoint;

            // The offset is set to the origin when a correction limit is set and the box center
            // lies within that distance of the origin. A limit of 0 always keeps the box center as
            // the offset.
            if (render.GlobalProperties.OpenglCoordCorrectionLimit != 0 && midpoint.Distance3D(new gPoint()) < render.GlobalProperties.OpenglCoordCorrectionLimit)
            {
                midpoint = new gPoint();
            }
            _meshes = new ELEMENT_MESH_ARRAY();
            _meshes.midpoint = midpoint;

            int Offset = 0; //offset of the draw face
            // Texture coordinates are generated before packing, so the buffers include them when a
            // material matrix applies.
            ApplyTexturesFromMaterialMatrix(render.PenStyle);
            // The loop body runs at least once; with no triangles, getmeshdata returns null and
            // the cache holds no chunks.
            do
            {
                ELEMENT_MESH pBuffer = getmeshdata(ref Offset, MeshDrawFaces, midpoint, render, smoothCosAngle);
                if (pBuffer != null)
                {
                    _meshes.AddItem(pBuffer);
                }
            } while (Offset < triangles.Count);
            // Pins every chunk so the native draw call can read the arrays through fixed pointers.
            _meshes.Alloc();
            return _meshes;


        }

        /// <summary>
        /// Unpins and drops the cached buffers and the smooth-normal table, so the next draw
        /// rebuilds them. This must follow any change to vertices, triangles or colors that should
        /// appear on screen.
        /// </summary>
        public void UpdateMeshData()
        {
            if (_meshes != null) _meshes.Free();
            _meshes = null;
            _smoothNormals = null;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public void Update()
        {
            // Calls Update on every triangle, including deleted ones, then clears the render cache
            // through UpdateMeshData.
            foreach (triangle tr in triangles)
            {
                tr.Update();
            }

            UpdateMeshData();
        }

        #endregion

        #region General stuff
        /// <summary>
        /// Transforms the specified matrix.
        /// </summary>
        /// <param name="mat">The matrix.</param>
        public void transformBy(Matrix mat)
        {
            // Replaces each vertex with its transformed point. Triangles refer to vertices by
            // index, so Update then refreshes them and clears the render cache.
            for (int i = 0; i < vertexlist.Count; i++)
            {
                vertexlist[i] = mat.Transform(vertexlist[i]);
            }

            Update();
        }

        /// <summary>
        /// Uses the pen color unless no pen is given or bit 0 of ByBlockProperties is set. An empty
        /// color turns colors off and resets every triangle to colorindex -1; otherwise every
        /// corner gets the color as 0..1 RGB with colorindex -2. The render cache is not cleared
        /// here.
        /// </summary>
        public void SetColor(vdGdiPenStyle ps)
        {
            Color c = Color.Empty;
            if (ps != null && (((int)ps.ByBlockProperties) & 0x1) == 0)
                c = ps.color;
            mDefaultColor = c;
            hasColors = !c.IsEmpty;
            foreach (triangle trgl in triangles)
            {
                if (c.IsEmpty)
                {
                    trgl.colorindex = -1;
                    continue;
                }
                trgl.colorindex = -2;//global color
                trgl.c1r = c.R / 255.0;
                trgl.c1g = c.G / 255.0;
                trgl.c1b = c.B / 255.0;

                trgl.c2r = c.R / 255.0;
                trgl.c2g = c.G / 255.0;
                trgl.c2b = c.B / 255.0;

                trgl.c3r = c.R / 255.0;
                trgl.c3g = c.G / 255.0;
                trgl.c3b = c.B / 255.0;
            }
        }

        /// <summary>
        /// Box of the corners of valid triangles only. Vertices that no valid triangle uses do not
        /// count, and an empty mesh gives a default Box.
        /// </summary>
        public Box GetBoundingBox()
        {
            Box ret = new Box();

            foreach (var tr1 in triangles)
            {
                if (!tr1.UpdateValues(ClippingOperations.DefaultEquality)) continue;
                ret.AddPoint(tr1.p1);
                ret.AddPoint(tr1.p2);
                ret.AddPoint(tr1.p3);
            }
            return ret;
        }

        /// <summary>
        /// Draws the meshes.
        /// </summary>
        /// <param name="render">The render.</param>
        /// <returns>vdRender.DrawStatus.</returns>
        public vdRender.DrawStatus DrawMeshes(vdRender render, double smoothangle = 0)
        {
            _meshes = getMeshes(render, smoothangle);
            if (_meshes == null)
                return vdRender.DrawStatus.Clipped;
            // Without the native OpenGL renderer, only edges are drawn. The stored relative
            // positions are drawn under a translation by the midpoint, one line per edge whose
            // flag is set, and drawing stops early when the render has pending messages.
            vdrawglRender _render = render.ActiveRender as vdrawglRender;
            if (_render == null)
            {
                byte[] color2 = new byte[] { render.SystemPenColor.R, render.SystemPenColor.G, render.SystemPenColor.B, render.SystemPenColor.A };
                Matrix m1 = new Matrix();
                m1.TranslateMatrix(_meshes.midpoint);
                render.PushMatrix(m1);
                gPoint[] pts = new gPoint[3];
                byte[] flags = new byte[3];
                foreach (ELEMENT_MESH pBuffer in _meshes)
                {
                    for (int k = 0; k < pBuffer.items; k += 3)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            pts[i] = new gPoint(pBuffer.verts[(k + i) * 3 + 0], pBuffer.verts[(k + i) * 3 + 1], pBuffer.verts[(k + i) * 3 + 2]);
                            flags[i] = pBuffer.edgeflags[k + i];
                        }

                        if (flags[0] != 0)
                            render.DrawLine(null, pts[0], pts[1]);
                        if (flags[1] != 0)
                            render.DrawLine(null, pts[1], pts[2]);
                        if (flags[2] != 0)
                            render.DrawLine(null, pts[2], pts[0]);

                        if (!render.IsMessageQueEmpty())
                            break;
                    }

                }
                render.PopMatrix();
            }
            else
            {
                // The native path passes each chunk to vdgl.ElementDrawMesh together with the
                // midpoint, a running vertex index and the ImageIsFixed flag.
                double[] points = new double[] { _meshes.midpoint.x, _meshes.midpoint.y, _meshes.midpoint.z };
                int index = 0;
                foreach (ELEMENT_MESH pBuffer in _meshes)
                {
                    vdgl.ElementDrawMesh(_render.vdContext, index, pBuffer.items,
                        (byte)3, points, pBuffer.GetVertsPtr(),
                        pBuffer.GetNormalsPtr(), pBuffer.GetColorsPtr(),
                        pBuffer.GetTexturesPtr(), pBuffer.GetEdgeFlagsPtr(), ((mFlags & Pface3ptFlags.ImageIsFixed) != 0) ? 1 : 0);
                    // index accumulates vertex counts across chunks, so each chunk starts where
                    // the previous one ended.
                    index += pBuffer.items;

                    if (!render.IsMessageQueEmpty())
                        break;
                }
            }

            return render.StatusDraw;
        }

        /// <summary>
        /// pos counts only valid triangles: if triangle 0 fails UpdateValues, pos 0 returns
        /// triangle 1. The bound check uses the total count, and null is returned when fewer valid
        /// triangles exist. The returned points are copies.
        /// </summary>
        public gPoints GetValidTriangleAt(int pos)
        {
            if (pos < 0 || pos >= triangles.Count) return null;
            int cnt = 0;
            for (int i = 0; i < triangles.Count; i++)
            {
                triangle trgle = triangles[i];
                if (trgle.UpdateValues(ClippingOperations.DefaultEquality))
                {
                    if (cnt == pos)
                    {
                        return new gPoints(new gPoint[] { new gPoint(trgle.p1), new gPoint(trgle.p2), new gPoint(trgle.p3) });
                    }
                    cnt++;
                }
            }
            return null;
        }

        #endregion
        #region Integration

        /// <summary>
        /// The mesh counts as closed when every edge of the valid triangles, compared without
        /// direction or sign, is used by exactly two triangles; an edge used once or three times
        /// fails. A null or empty mesh counts as closed.
        /// </summary>
        public bool IsClosed()
        {
            double equality = ClippingOperations.DefaultEquality;
            if (triangles == null || triangles.Count == 0) return true;
            Dictionary<Edge, int> edges = new Dictionary<Edge, int>();
            foreach (triangle trgle in triangles)
            {
                if (!trgle.UpdateValues(equality) || !trgle.isvalid) continue;
                Edge[] eds = new Edge[]{
                    new Edge(trgle.i1,trgle.i2),
                    new Edge(trgle.i2,trgle.i3),
                    new Edge(trgle.i3,trgle.i1),
                };
                foreach (Edge ed in eds)
                {
                    if (edges.ContainsKey(ed))
                    {
                        edges[ed]++;
                    }
                    else
                    {
                        edges[ed] = 1;
                    }
                }
            }

            foreach (var ed in edges)
            {
                if (ed.Value != 2) return false;
            }
            return true;
        }

        /// <summary>
        /// assume triangles are in similar orientation.
        /// </summary>
        public gPoints GetOutLine(Matrix projection)
        {
            // Gathers the three projected corners of every valid triangle in order, stores copies
            // of them, and closes the list with makeClosed. A null projection means the identity
            // matrix.
            List<gPoint> vrts = new List<gPoint>();
            if (projection == null) projection = new Matrix();
            foreach (triangle trgle in triangles)
            {
                if (!trgle.UpdateValues(ClippingOperations.DefaultEquality)) continue;
                gPoint p1 = projection.Transform(trgle.p1);
                gPoint p2 = projection.Transform(trgle.p2);
                gPoint p3 = projection.Transform(trgle.p3);

                vrts.Add(p1);
                vrts.Add(p2);
                vrts.Add(p3);
            }

            gPoints ret = new gPoints();
            foreach (gPoint pt in vrts)
            {
                ret.Add(new gPoint(pt));
            }

            ret.makeClosed();

            return ret;
        }

        #endregion

    }
}
#pragma warning disable 1591

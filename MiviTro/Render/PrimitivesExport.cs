/*
 * Draws a document's visible entities into a PrimitiveRender3d recorder and wraps the recorded
 * primitives in RenderProperties, together with a camera built from the model's view.
 * RenderProperties turns those primitives into triangles and line segments. For hidden-line
 * removal it rasterises the triangles into a depth buffer, using either a MultiRender software
 * renderer or an OpenGL context on a bitmap. It then walks each segment in half-pixel steps and
 * keeps the stretches that lie in front of that depth. VisibleAreas compiles every triangle into
 * one OpenGL display list once. Each GetEntitiesArea call replays that list from a given direction
 * and samples selected triangles on a square grid against the depth buffer, summing the visible
 * squares per entity.
 */
using System; 
using System.Collections.Generic;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;
using MiviTro.Professional.vdObjects;
using RenderFormats;
using static RenderFormats.PrimitiveRender3d;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Utilities;
using linesegment = MiviTro.Geometry.linesegment;
using linesegments = MiviTro.Geometry.linesegments;

namespace MiviTro.Render
{
    /// <summary>
    /// PrimitivesExport is a class extention for Service class. Provides functions for 3dsolid to primitives exports. 
    /// </summary>
    public static class PrimitivesExport
    {
        /// <summary>
        /// Converts 3d objects exporting RenderFormats.PrimitiveRender3d.PrimitivesRender primitives.
        /// </summary>
        /// <param name="document">The document to export.</param>
        /// <param name="drawflags">Choosing the proper DrawFlags of PrimitiveRender3d class, any 3ds solid problems for exports can be fixed.</param>
        /// <returns></returns>
        public static RenderFormats.PrimitiveRender3d.PrimitivesRender Export(MiviTro.Professional.vdObjects.vdDocument document, RenderFormats.PrimitiveRender3d.DrawFlags drawflags)
        {
            // The camera data computed alongside the primitives is dropped here; callers of Export
            // get only the recorded primitives.
            PrimitivesExport.RenderProperties rendProperties = Export3d(document, drawflags);
            return rendProperties.Primitives;
        }

        /// <summary>
        /// Collects the inputs from the document's model layout and forwards them to the full
        /// overload: a view set from the model layout, the model's entities, section clips, lights
        /// and global render properties.
        /// </summary>
        internal static PrimitivesExport.RenderProperties Export3d(MiviTro.Professional.vdObjects.vdDocument document, RenderFormats.PrimitiveRender3d.DrawFlags drawflags)
        {
            MiviTro.Professional.vdPrimaries.vdView view = new MiviTro.Professional.vdPrimaries.vdView();
            view.SetFromLayout(document.Model);
            System.Drawing.Color background = document.Model.BkColorEx;
            // When the model has no background colour of its own, the palette background is used,
            // both for clearing the recorder and for fixing the palette foreground.
            if (vdRender.IsColorEmpty(background))
                background = document.Palette.Background;
            return Export3d(document.Palette, background, view, document.Model.Entities, document.Model.Sections, document.Lights, document.GlobalRenderProperties, drawflags);
        }

        /// <summary>
        /// Drawing happens only if StartDraw leaves the recorder started. Section clips and lights
        /// are handed to the recorder before any entity is drawn. The result is built in every
        /// case, so a recorder that never started still yields a RenderProperties over whatever
        /// rend.Primitives holds.
        /// </summary>
        internal static PrimitivesExport.RenderProperties Export3d(MiviTro.Professional.vdObjects.vdPalette palette, System.Drawing.Color background, MiviTro.Professional.vdPrimaries.vdView view, MiviTro.Professional.vdCollections.vdEntities entities, MiviTro.Professional.vdCollections.vdSectionClips sections, MiviTro.Professional.vdCollections.vdLights lights, MiviTro.Render.vdRenderGlobalProperties globalRenderProperties, RenderFormats.PrimitiveRender3d.DrawFlags drawflags)
        {
            RenderFormats.PrimitiveRender3d rend = new RenderFormats.PrimitiveRender3d(drawflags);
            rend.CurveResolution = 20000;
            rend.Palette = palette.AsSystemPalette();
            rend.Palette.SetBkColorFixForground(background);
            rend.GlobalProperties = globalRenderProperties; 
            rend.StartDraw(true);
            if (rend.Started)
            {
                rend.Clear(background);                  
                rend.ApplySectionClips(sections);
                // Lights are optional; a null collection simply skips drawing them.
                if (lights != null)
                {
                    lights.Draw(rend);
                }
                MiviTro.Professional.Utilities.ProgressMeter meterprogress = rend.GlobalProperties.MeterProgress;
                // The meter is sized to the full entity count, because every entity advances it
                // below, including invisible ones.
                if (meterprogress != null) meterprogress.start("Export primitives...", (long)entities.Count);
                foreach (MiviTro.Professional.vdPrimaries.vdFigure fig in entities)
                {
                    if (meterprogress != null) meterprogress.Progress();
                    // Only visible figures are updated and drawn; invisible ones cost one meter
                    // step and nothing else.
                    if (fig.IsVisible())
                    {
                        fig.Update();
                        fig.Draw(rend);
                    }
                }
                if (meterprogress != null) meterprogress.stop();
                rend.EndDraw();
            }           
            // The camera is derived from the view and from the extents of the freshly recorded
            // primitives.
            PrimitivesExport.RenderProperties res = new PrimitivesExport.RenderProperties(view, rend.Primitives);
			// The constructor does not take the global properties, so they are attached
			// afterwards. GetRenderingLineSegments reads Model2dProjectionSize from them and hands
			// them to its software renderer.
			res.mglobalRenderProperties=globalRenderProperties;
			return res;             
        }

        /// <summary>
        /// Keeps rendering information.
        /// </summary>
        public class RenderProperties
        {
            /// <summary>
            /// Lens and view settings. Every constructor overwrites these fields, so the
            /// initialisers never reach a caller. The camera and target positions are not copied
            /// in; they are always recomputed from a world-to-view matrix by
            /// UpdateCamera_Target_Positions.
            /// </summary>
            private bool mIsPerspective;
            private double mFocalLength = 0.05;
            private double mLensAngle = 60;
            private double mViewSize;
            private double mAspectRatioX = 1.0;
            private double mTwistAngle;
            private gPoint mCameraPosition = new gPoint();
            private gPoint mTargetPosition = new gPoint();
			/// <summary>
			/// This holds a fresh default instance until Export3d replaces it with the document's
			/// global properties.
			/// </summary>
			internal vdRenderGlobalProperties mglobalRenderProperties=new vdRenderGlobalProperties();
            /// <summary>
            /// primitives exported.
            /// </summary>
            public RenderFormats.PrimitiveRender3d.PrimitivesRender Primitives = new RenderFormats.PrimitiveRender3d.PrimitivesRender();

            /// <summary>
            /// These are scratch lists shared by GetRenderingLineSegments and
            /// DrawTRIANGLE_FOR_HIDDEN_REMOVABLE. The first holds occluding triangles and the
            /// second holds candidate edges and polyline pieces. Both are recreated at the start of
            /// every GetRenderingLineSegments call.
            /// </summary>
            private gTriangles triangles = new gTriangles();
            private linesegments segs = new linesegments();

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="initialProperties"></param>
            /// <param name="cameraPosition"></param>
            /// <param name="targetPosition"></param>
            public RenderProperties(PrimitivesExport.RenderProperties initialProperties, gPoint cameraPosition, gPoint targetPosition)
                : this(initialProperties.Primitives, initialProperties.IsPerspective, initialProperties.FocalLength,
                initialProperties.LensAngle, initialProperties.ViewSize, initialProperties.AspectRatioX, initialProperties.TwistAngle, cameraPosition, targetPosition)
            {

            }

            /// <summary>
            /// Custom Constructor.
            /// </summary>
            /// <param name="primitives"></param>
            /// <param name="isPerspective"></param>
            /// <param name="focalLength"></param>
            /// <param name="lensAngle"></param>
            /// <param name="viewSize"></param>
            /// <param name="aspectRatioX"></param>
            /// <param name="twistAngle"></param>
            /// <param name="cameraPosition"></param>
            /// <param name="targetPosition"></param>
            public RenderProperties(RenderFormats.PrimitiveRender3d.PrimitivesRender primitives, bool isPerspective, double focalLength, double lensAngle, double viewSize,
                double aspectRatioX, double twistAngle, gPoint cameraPosition, gPoint targetPosition)
            {
                // The given camera and target are not stored as they are. A look-at matrix is
                // built from them and UpdateCamera_Target_Positions then re-derives both points,
                // so in a parallel view the camera is moved onto the near face of the primitives'
                // extents.
                mIsPerspective = isPerspective;
                mFocalLength = focalLength;
                mLensAngle = lensAngle;
                mViewSize = viewSize;
                mAspectRatioX = aspectRatioX;
                mTwistAngle = twistAngle;
                Primitives = primitives;

                // UpdateCamera_Target_Positions reads IsPerspective, mFocalLength and
                // Primitives.extents, so all of them must be assigned before this call.
                Matrix newMatrix = new Matrix();
                newMatrix.SetLookAt(cameraPosition, targetPosition, mTwistAngle);
                UpdateCamera_Target_Positions(newMatrix);
            }
            /// <summary>
            /// Custom Constructor.
            /// </summary>
            /// <param name="view"></param>
            /// <param name="primitives"></param>
            public RenderProperties(MiviTro.Professional.vdPrimaries.vdView view, RenderFormats.PrimitiveRender3d.PrimitivesRender primitives)
            {
                // The view counts as perspective only when its perspective mode is exactly
                // Perspective; any other mode is treated as parallel.
                mIsPerspective = (view.ViewPerspectiveMod == vdRender.VdConstPerspectiveMod.Perspective);
                mFocalLength = view.ViewFocalLength;
                mLensAngle = view.ViewLensAngle;
                mViewSize = view.ViewSize;
                mAspectRatioX = view.AspectRatioX;
                this.Primitives = primitives;

                // The view's world-to-view matrix is translated by the negated view centre. Of the
                // properties decomposed from it, only the twist angle is kept; the position, size
                // and aspect outputs are discarded because size and aspect were already taken from
                // the view itself.
                Matrix newMatrix = view.ViewWorldToViewMatrix;
                newMatrix.TranslateMatrix(view.ViewCenter * -1.0);
                double viewsize, viewAspectRatio, twistAngle;
                Vector viewPosition;
                newMatrix.GetWorldToViewProperties(out viewPosition, out viewsize, out viewAspectRatio, out twistAngle);
                mTwistAngle = twistAngle;
                UpdateCamera_Target_Positions(newMatrix);
            }

            /// <summary>
            /// Puts the camera on the view-space Z axis, with the target one unit further along -Z,
            /// and maps both points back to world space through the inverse matrix. In a parallel
            /// view the camera's Z is the largest view-space Z of the primitives' extents. For
            /// example, extents spanning Z from -4 to 3 give a camera at (0,0,3) and a target at
            /// (0,0,2) before the inverse transform. In a perspective view the Z is the focal
            /// length instead.
            /// </summary>
            private void UpdateCamera_Target_Positions(Matrix world2view)
            {
                Matrix view2world = world2view.GetInvertion();
                double pz = 0.0;
                if (!IsPerspective)
                {
                    Box viewbox = new Box(Primitives.extents);
                    viewbox.TransformBy(world2view);
                    pz = viewbox.ZMax;
                }
                else
                {
                    pz = mFocalLength;
                }
                mCameraPosition = new gPoint(0.0, 0.0, pz);
                mTargetPosition = mCameraPosition + (gPoint)(new Vector(0.0, 0.0, -1.0));
                mCameraPosition = view2world.Transform(mCameraPosition);
                mTargetPosition = view2world.Transform(mTargetPosition);
            }

            /// <summary>
            /// Gets the World to View matrix.
            /// </summary>
            /// <returns></returns>
            public Matrix GetWorld2ViewMatrix()
            {
                // The matrix is rebuilt on every call from the stored camera, target and twist.
                // The eye-distance, up-vector and segment methods all go through it.
                Matrix res = new Matrix();
                res.SetLookAt(this.CameraPosition, this.TargetPosition, this.TwistAngle);
                return res;
            }

            /// <summary>
            /// Gets the nearest point of eye.
            /// </summary>
            /// <returns></returns>
            public double GetEyeNearest()
            {
                // Returns the largest view-space Z of the primitives' extents, which is the side
                // facing the camera because the view looks along -Z. If the extents are flat in Z
                // within tolerance, the value is nudged by 0.001 so that it never equals
                // GetEyeFarthest: with ZMax = ZMin = 5 the two return 5.001 and 4.999.
                Matrix newMatrix = GetWorld2ViewMatrix();
                Box _box = new Box(Primitives.extents);
                _box.TransformBy(newMatrix);
                if (Globals.AreEqual(_box.ZMax, _box.ZMin, Globals.Default2DMatrixEquality))
                    return _box.ZMax + 0.001;
                return _box.ZMax;
            }

            /// <summary>
            /// Get the farthest point of eye.
            /// </summary>
            /// <returns></returns>
            public double GetEyeFarthest()
            {
                // This mirrors GetEyeNearest but uses the smallest view-space Z. For flat extents
                // it subtracts 0.001, so the near/far pair always differs.
                Matrix newMatrix = GetWorld2ViewMatrix();
                Box _box = new Box(Primitives.extents);
                _box.TransformBy(newMatrix);
                if (Globals.AreEqual(_box.ZMax, _box.ZMin, Globals.Default2DMatrixEquality))
                    return _box.ZMin - 0.001;   
                return _box.ZMin;
            }

            /// <summary>
            /// Gets the upper direction of the view.
            /// </summary>
            /// <returns></returns>
            public Vector GetCameraUpDirection()
            {
                // Maps the view-space +Y axis through the view-to-world inverse, which gives the
                // world direction that appears upward on screen.
                Matrix world2view = GetWorld2ViewMatrix();
                Matrix newMatrix = world2view.GetInvertion();
                Vector up = new Vector(0, 1, 0);
                newMatrix.TransformVector(up);
                return up;
            }

            /// <summary>
            /// Get ViewSize of the rendering in Angels or Parallel.
            /// </summary>
            public double ViewSize
            {
                get
                {
                    // A parallel view returns the stored size. A perspective view derives the
                    // height at the focal distance as 2·tan(lens/2)·|focal|. For example, lens 60
                    // and focal 0.05 give 2 × 0.5774 × 0.05 ≈ 0.0577.
                    if (!IsPerspective)
                        return mViewSize;
                    double val = Math.Tan(Globals.DegreesToRadians(mLensAngle / 2.0)) * Math.Abs(mFocalLength);
                    return val * 2;
                }
            }

            /// <summary>
            /// Gets the X - aspect ratio of the rendering.
            /// </summary>
            public double AspectRatioX
            {
                get
                {
                    return mAspectRatioX;
                }
            }

            /// <summary>
            /// Gets the FocalLength of the rendering. 
            /// </summary>
            public double FocalLength
            {
                get { return mFocalLength; }
            }

            /// <summary>
            /// Gets the LensAngle of the rendering.
            /// </summary>
            public double LensAngle
            {
                get { return mLensAngle; }
            }

            /// <summary>
            /// Gets a True value if the rendering is in perspective mode.
            /// </summary>
            public bool IsPerspective
            {
                get { return mIsPerspective; }
            }

            /// <summary>
            /// Gets the TwistAngle of the rendering in Radians.
            /// </summary>
            public double TwistAngle
            {
                get { return mTwistAngle; }
            }

            /// <summary>
            /// Gets the CameraPosition in World units.
            /// </summary>
            public gPoint CameraPosition
            {
                get { return mCameraPosition; }
            }

            /// <summary>
            /// Gets the TargetPosition in World units.
            /// </summary>
            public gPoint TargetPosition
            {
                get { return mTargetPosition; }
            }

            /// <summary>
            /// returns the number of primitives created.
            /// </summary>
            /// <returns></returns>
            public int NumPrimitives()
            {
                // Counts entries across all pen-style groups, with a MESH counting as a single
                // primitive whatever its triangle count. The result only sizes the progress
                // meters.
                int res = 0;
                foreach (RenderFormats.PrimitiveRender3d.PenStylePrimitiveObjects primObj in Primitives.items)
                {
                    foreach (RenderFormats.PrimitiveRender3d.Primitive prim in primObj.items)
                    {
                        res++;
                    }
                }
                return res;
            }

            /// <summary>
            /// Every triangle becomes an occluder, but an edge becomes a candidate line only when
            /// its visibility bit is clear. Bit 1 is edge p1-p2, bit 2 is p2-p3 and bit 4 is p3-p1.
            /// With visibility 5, only edge p2-p3 is added. Each segment keeps the source TRIANGLE
            /// as its custom object.
            /// </summary>
            private void DrawTRIANGLE_FOR_HIDDEN_REMOVABLE(RenderFormats.PrimitiveRender3d.TRIANGLE o)
            {
                triangles.AddItem(new gTriangle(o.p1, o.p2, o.p3));
                if ((o.visibility & 1) == 0)
                    segs.AddItem(new linesegment(o.p1, o.p2, o));
                if ((o.visibility & 2) == 0)
                    segs.AddItem(new linesegment(o.p2, o.p3, o));
                if ((o.visibility & 4) == 0)
                    segs.AddItem(new linesegment(o.p3, o.p1, o));
            }

            /// <summary>
            /// This is the callback for MESH.EnumTriangles. It writes into trigs, which
            /// GetAllTriangles points at its output list only while an enumeration runs; at any
            /// other time trigs is null and calls are ignored.
            /// </summary>
            private void getTRIANGLE(RenderFormats.PrimitiveRender3d.TRIANGLE o)
            {               
                if (trigs == null) return;
                trigs.AddItem(new TRIANGLE_EX(o));
            }

            vdArray<TRIANGLE_EX> trigs;
            /// <summary>
            /// Flattens TRIANGLE and MESH primitives into one list of TRIANGLE_EX wrappers with
            /// zeroed counters. Every other primitive kind is skipped but still advances the meter,
            /// so the meter always completes at NumPrimitives.
            /// </summary>
            internal vdArray<TRIANGLE_EX> GetAllTriangles(MiviTro.Professional.Utilities.ProgressMeter meterprogress)
            {
                int num = NumPrimitives();
                if (meterprogress != null)
                    meterprogress.start("Primitives separation", num);

                vdArray<TRIANGLE_EX> outTriangles = new vdArray<TRIANGLE_EX>();
                foreach (PenStylePrimitiveObjects primObj in Primitives.items)
                {
                    foreach (Primitive prim in primObj.items)
                    {
                        if (prim is TRIANGLE)
                        {
                            TRIANGLE o = prim as TRIANGLE;
                            outTriangles.AddItem(new TRIANGLE_EX(o));
                        }
                        else if (prim is MESH)
                        {
                            MESH o = prim as MESH;
                            // The output list is published through the trigs field so that the
                            // callback can reach it, and it is cleared straight after the
                            // enumeration.
                            trigs = outTriangles;                             
                            o.EnumTriangles(getTRIANGLE);
                            trigs = null;
                        }
                        if (meterprogress != null)
                            meterprogress.Progress();
                    }
                }
                if (meterprogress != null)
                    meterprogress.stop();
                return outTriangles;
            }

            /// <summary>
            /// Builds the segments in view coordinates. It first gathers triangle edges and
            /// polyline pieces. Then it either removes hidden parts by testing them against a
            /// rasterised depth buffer, or just transforms the segments into view space. It can
            /// then clip them to the view rectangle. When hidden lines were removed, it finally
            /// flattens the result and merges collinear overlaps in ClearSegments.
            /// </summary>
            internal linesegments GetRenderingLineSegments(bool removeHiddenLines, bool clip2view, bool useOpenGL, MiviTro.Professional.Utilities.ProgressMeter meterprogress)
            {
                // Because this local is false, both perspective choices further down resolve to
                // Parallel whatever the stored view mode is.
                bool isPerspective = false;
                int num = NumPrimitives();

                if (meterprogress != null)
                    meterprogress.start("Primitives separation", num);

                // Fresh lists keep repeated calls from accumulating edges from an earlier call.
                triangles = new gTriangles();
                segs = new linesegments();
                foreach (PenStylePrimitiveObjects primObj in Primitives.items)
                {
                    foreach (Primitive prim in primObj.items)
                    {
                        if (prim is TRIANGLE)
                        {
                            TRIANGLE o = prim as TRIANGLE;
                            DrawTRIANGLE_FOR_HIDDEN_REMOVABLE(o);
                        }
                        else if (prim is MESH)
                        {
                            MESH o = prim as MESH;
                            o.EnumTriangles(DrawTRIANGLE_FOR_HIDDEN_REMOVABLE);
                        }
                        else if (prim is POLYLINE)
                        {
                            POLYLINE o = prim as POLYLINE;
                            // A polyline with n points yields n-1 segments, and zero or one point
                            // yields none. Polylines add lines but no occluding triangles.
                            for (int i = 0; i < o.pts.Count - 1; i++)
                            {
                                segs.AddItem(new linesegment(o.pts[i], o.pts[i + 1], prim));
                            }
                        }
                        if (meterprogress != null)
                            meterprogress.Progress();
                    }
                }
                if (meterprogress != null)
                    meterprogress.stop();

                linesegments segs2 = new linesegments();
                double aspectRatio = this.AspectRatioX;
                Matrix world2viewMatrix = GetWorld2ViewMatrix();

                if (removeHiddenLines)
                {
                    double[] modelMatrix = new double[16];
                    double[] projMatrix = new double[16];
                    int[] viewport = new int[4];
                    IntPtr HGLRC = IntPtr.Zero;
                    // The raster height comes from the global properties and the width is scaled
                    // by the aspect ratio. For example, a height of 1000 and an aspect of 1.5 give
                    // a 1500×1000 bitmap.
                    int renderingsize = mglobalRenderProperties.Model2dProjectionSize;
                    int RENDERING_HEIGHT = renderingsize;
                    int RENDERING_WIDTH = (int)(RENDERING_HEIGHT * aspectRatio);
                    // These sign-flipped values only survive if neither depth path runs. The
                    // software renderer and the OpenGL projection each replace them with their own
                    // near/far pair.
                    double EyeNearest = GetEyeNearest() * -1;
                    double EyeFarthest = GetEyeFarthest() * -1;
                    double viewsize = ViewSize;

                    // This is the world size of one raster pixel. For example, a view size of 10
                    // over 1000 rows gives 0.01, which is used later to shift section planes by
                    // half a pixel.
                    double pixelsize = viewsize / RENDERING_HEIGHT;
                    Matrix translateMatrix = new Matrix(world2viewMatrix);
                    // Segments are moved toward the camera (+Z, since the view looks along -Z) by
                    // the depth span divided by 8192. Edges lying on a face therefore test as in
                    // front of that face. For example, a depth span of 4 gives a shift of about
                    // 0.000488.
                    double tranlateDelta = Math.Abs(EyeFarthest - EyeNearest) / 8192.0;
                    translateMatrix.TranslateMatrix(0, 0, tranlateDelta);
                    // Triangles go to view space unshifted and segments go with the shift, so that
                    // the two end up slightly apart in depth.
                    foreach (gTriangle trig in triangles)
                        trig.TransformBy(world2viewMatrix);
                    foreach (linesegment seg in segs)
                        seg.Transformby(translateMatrix);

                    // The bitmap is the drawing target of the software renderer, or it supplies
                    // the device context for the OpenGL path.
                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(RENDERING_WIDTH, RENDERING_HEIGHT);
                    System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmp);
                    MultiRender renderer = null;
                    Box viewbbox = new Box(Primitives.extents);
                    viewbbox.TransformBy(world2viewMatrix);
                    // When useOpenGL is false, a MultiRender software renderer rasterises the
                    // triangles; otherwise an OpenGL context is created on the bitmap's device
                    // context.
                    if (!useOpenGL)
                        renderer = new MultiRender(typeof(vdrawglRender));
                    if (renderer != null)
                    {
                        renderer.GlobalProperties = mglobalRenderProperties;
                        renderer.RenderMode = vdRender.Mode.MiviTroRender;
                        renderer.PerspectiveMod = (isPerspective && IsPerspective) ? vdRender.VdConstPerspectiveMod.Perspective : vdRender.VdConstPerspectiveMod.Parallel;
                        renderer.Width = RENDERING_WIDTH; renderer.Height = RENDERING_HEIGHT;
                        renderer.MemoryBitmap = bmp; renderer.graphics = gr;
                        renderer.ViewSize = viewsize;                        
                        renderer.DrawingExtents = viewbbox;
                        // The renderer must be initialised and started before GetNearFarHeight,
                        // because the near/far values come from its current state.
                        renderer.Init();
                        renderer.StartDraw(true);
                        // calculate EyeNearest and EyeFarthest at vdrawglRender class.
                        gPoint _movectorRender = renderer.GetNearFarHeight();
                        EyeNearest = _movectorRender.x;
                        EyeFarthest = _movectorRender.y;
                        // Only the depth buffer matters for the visibility test. The black clear
                        // and the white pen just give the faces something to draw with.
                        renderer.Clear(System.Drawing.Color.Black);
                        vdGdiPenStyle gdipenstyle = new vdGdiPenStyle(System.Drawing.Color.White, 255, false, 5080.0 / renderer.DpiY);
                        renderer.PushPenstyle(gdipenstyle);
                        // The renderer receives the same section clips that were recorded, so the
                        // clipped-away geometry does not occlude anything.
                        renderer.ApplySectionClips(Primitives.sectionclips);
                        if (meterprogress != null)
                            meterprogress.start("draw triangles", (long)triangles.Count);
                        foreach (MiviTro.Geometry.gTriangle f in triangles)
                        {
                            // Passing P1 again as the fourth corner makes DrawFace4 draw a plain
                            // triangle.
                            renderer.DrawFace4(null, f.P1, f.P2, f.P3, f.P1, false, false, false, false);
                            if (meterprogress != null)
                                meterprogress.Progress();
                        }
                        if (meterprogress != null)
                            meterprogress.stop();
                        renderer.PopPenstyle();
                    }
                    else
                    {
                        // If wglCreateContext fails, HGLRC stays zero. Then no GL depth is
                        // produced, pixelDepth stays null, the matrices stay zero-filled and
                        // LineDrawEx falls back to glReadPixelDepth.
                        IntPtr hdc = gr.GetHdc();
                        OpenGL.OpenGLImports.PIXELFORMATDESCRIPTOR.ChoosePixelFormat(hdc, OpenGL.OpenGLImports.PIXELFORMATDESCRIPTOR.DefaultBitmapPixelFormat, OpenGL.OpenGLImports.PIXELFORMATDESCRIPTOR.DefaultFormatSearchOrder);
                        HGLRC = OpenGL.OpenGLImports.wglCreateContext(hdc);
                        OpenGL.OpenGLImports.wglMakeCurrent(hdc, HGLRC);
                    }

                    float[] pixelDepth = null;
                    if (HGLRC != IntPtr.Zero)
                    {
                        // This render state gives depth testing with LEQUAL, filled faces on both
                        // sides and polygon offset on filled polygons. Only depth is written,
                        // because the colour mask is turned off further down.
                        OpenGL.OpenGLImports.glRenderMode(OpenGL.OpenGLImports.RenderingMode.GL_RENDER);
                        OpenGL.OpenGLImports.glReadBuffer(OpenGL.OpenGLImports.ColorBuffers.GL_BACK);

                        OpenGL.OpenGLImports.glDisable(OpenGL.OpenGLImports.GLCap.GL_LINE_SMOOTH);
                        OpenGL.OpenGLImports.glEnable(OpenGL.OpenGLImports.GLCap.GL_POLYGON_OFFSET_FILL);
                        OpenGL.OpenGLImports.glDepthFunc(OpenGL.OpenGLImports.ComparisonFunction.GL_LEQUAL);
                        OpenGL.OpenGLImports.glEnable(OpenGL.OpenGLImports.GLCap.GL_DEPTH_TEST);
                        OpenGL.OpenGLImports.glRenderMode(OpenGL.OpenGLImports.RenderingMode.GL_RENDER);
                        OpenGL.OpenGLImports.glPolygonMode(OpenGL.OpenGLImports.FaceMode.GL_FRONT_AND_BACK, OpenGL.OpenGLImports.PolygonMode.GL_FILL);
                        OpenGL.OpenGLImports.glLineWidth(1);

                        // A positive polygon offset pushes the filled triangles slightly away from
                        // the viewer in depth. Together with the forward shift of the segments,
                        // this keeps edges on their own faces visible.
                        OpenGL.OpenGLImports.glPolygonOffset(0.5f, 0.5f);
                        OpenGL.OpenGLImports.glViewport(0, 0, RENDERING_WIDTH, RENDERING_HEIGHT);
                        OpenGL.OpenGLImports.glMatrixMode(OpenGL.OpenGLImports.MatrixMode.GL_PROJECTION);
                        OpenGL.OpenGLImports.glLoadIdentity();
                        Vector _movectorGL;
                        // The projection comes from the shared helper in Parallel mode and also
                        // returns the near/far pair. Its Y axis is then mirrored before it is
                        // loaded into GL.
                        Matrix projectionMatrix = vdRender._GetProjectionMatrix((isPerspective && IsPerspective) ? vdRender.VdConstPerspectiveMod.Perspective : vdRender.VdConstPerspectiveMod.Parallel,          //perspectivemod
                        RENDERING_WIDTH, RENDERING_HEIGHT, viewsize, new gPoint(),
                        viewbbox, new Matrix(), null, LensAngle, FocalLength, out _movectorGL);
                        EyeNearest = _movectorGL.x;
                        EyeFarthest = _movectorGL.y;
                        projectionMatrix.ScaleMatrix(1, -1, 1);
                        OpenGL.OpenGLImports.glLoadMatrixd(OpenGL.OpenGLImports.GetGLMatrix(projectionMatrix));

                        // The colour and depth buffers are cleared, and then colour writes are
                        // disabled, so the triangles below fill only the depth buffer.
                        OpenGL.OpenGLImports.glClearColor(0.0f, 0.0f, 0.0f, 1.0f);
                        OpenGL.OpenGLImports.glClear(OpenGL.OpenGLImports.ClearMask.GL_COLOR_BUFFER_BIT | OpenGL.OpenGLImports.ClearMask.GL_DEPTH_BUFFER_BIT);
                        OpenGL.OpenGLImports.glColorMask(0, 0, 0, 0);

                        // The modelview stays at identity because the triangles are already in
                        // view coordinates. The captured projection, modelview and viewport are
                        // what gluProject in PixelDrawingSurface uses.
                        OpenGL.OpenGLImports.glMatrixMode(OpenGL.OpenGLImports.MatrixMode.GL_MODELVIEW);
                        OpenGL.OpenGLImports.glLoadIdentity();

                        OpenGL.OpenGLImports.glGetDoublev(OpenGL.OpenGLImports.Parameters.GL_PROJECTION_MATRIX, projMatrix);
                        OpenGL.OpenGLImports.glGetDoublev(OpenGL.OpenGLImports.Parameters.GL_MODELVIEW_MATRIX, modelMatrix);
                        OpenGL.OpenGLImports.glGetIntegerv(OpenGL.OpenGLImports.Parameters.GL_VIEWPORT, viewport);

                        // At most six GL clip planes are used; any section beyond the sixth is
                        // ignored here and in the trimming pass below.
                        for (int i = 0; i < 6; i++)
                            OpenGL.OpenGLImports.glDisable(OpenGL.OpenGLImports.GLCap.GL_CLIP_PLANE0 + i);
                        for (int i = 0; i < Primitives.sectionclips.Count; i++)
                        {
                            if (i > 5) break;
                            SECTION sec = Primitives.sectionclips[i];
                            Vector dir = new Vector(sec.direction);
                            gPoint sectionstart = new gPoint(sec.origin);
                            sectionstart = world2viewMatrix.Transform(sectionstart);
                            world2viewMatrix.TransformVector(dir, true);
                            // The plane equation is (dir, 0), a plane through the current origin.
                            // Translating to the section origin before glClipPlane places the
                            // plane through that point, because GL transforms the plane by the
                            // current modelview. The translation is undone right afterwards.
                            double[] clip = new double[] { dir.x, dir.y, dir.z, 0 };
                            OpenGL.OpenGLImports.glTranslated(sectionstart.x, sectionstart.y, sectionstart.z);
                            OpenGL.OpenGLImports.glClipPlane(OpenGL.OpenGLImports.ClipPlaneName.GL_CLIP_PLANE0 + i, clip);
                            OpenGL.OpenGLImports.glEnable(OpenGL.OpenGLImports.GLCap.GL_CLIP_PLANE0 + i);
                            OpenGL.OpenGLImports.glTranslated(-sectionstart.x, -sectionstart.y, -sectionstart.z);
                        }

                        // All occluders go in one GL_TRIANGLES batch, using the view-space
                        // vertices written by TransformBy.
                        OpenGL.OpenGLImports.glBegin(OpenGL.OpenGLImports.Primitives.GL_TRIANGLES);

                        OpenGL.OpenGLImports.glColor4d(1.0, 1.0, 1.0, 1.0);
                        if (meterprogress != null)
                            meterprogress.start("draw triangles", triangles.Count);
                        foreach (MiviTro.Geometry.gTriangle f in triangles)
                        {
                            OpenGL.OpenGLImports.glVertex3d(f.mp1.x, f.mp1.y, f.mp1.z);
                            OpenGL.OpenGLImports.glVertex3d(f.mp2.x, f.mp2.y, f.mp2.z);
                            OpenGL.OpenGLImports.glVertex3d(f.mp3.x, f.mp3.y, f.mp3.z);
                            if (meterprogress != null)
                                meterprogress.Progress();
                        }
                        if (meterprogress != null)
                            meterprogress.stop();
                        OpenGL.OpenGLImports.glEnd();

                        OpenGL.OpenGLImports.glPolygonOffset(0.0f, 0.0f);

                        // glFinish makes sure rendering has completed before the depth buffer is
                        // read. The buffer is read as one float per pixel, row by row, so pixel
                        // (x, y) sits at index y·width + x.
                        OpenGL.OpenGLImports.glFinish();
                        OpenGL.OpenGLImports.glFlush();

                        int numberOfPixels = RENDERING_WIDTH * RENDERING_HEIGHT;
                        pixelDepth = new float[numberOfPixels];
                        OpenGL.OpenGLImports.glReadPixelsFloat(0, 0, RENDERING_WIDTH, RENDERING_HEIGHT, OpenGL.OpenGLImports.PixelFormat.GL_DEPTH_COMPONENT, OpenGL.OpenGLImports.PixelType.GL_FLOAT, pixelDepth);
                    }

                    // The surface uses the renderer's own projection and depth when a renderer
                    // exists. Otherwise it uses the captured GL matrices together with the depth
                    // array.
                    PixelDrawingSurface drawingsurface = new PixelDrawingSurface(modelMatrix, projMatrix, viewport, RENDERING_WIDTH, RENDERING_HEIGHT, EyeNearest, EyeFarthest, renderer, pixelDepth);
                    linesegments segs0 = new linesegments();
                    if (meterprogress != null)
                        meterprogress.start("calculating visible lines", segs.Count);
                    for (int i = 0; i < segs.Count; i++)
                    {
                        if (meterprogress != null)
                            meterprogress.Progress();
                        // Each segment is split into its visible stretches. Any piece that has a
                        // null end is dropped.
                        linesegments segs_0 = drawingsurface.LineDrawEx(segs[i].mp1, segs[i].mp2, segs[i].customObj);
                        foreach (linesegment l in segs_0)
                        {
                            if (l.mp1 == (gPoint)null || l.mp2 == (gPoint)null) continue;
                            segs0.AddItem(l);
                        }
                    }
                    if (meterprogress != null)
                        meterprogress.stop();
                    // The device context is released and the context unbound before the context is
                    // deleted, and the renderer is ended before it is destroyed.
                    if (HGLRC != IntPtr.Zero)
                    {
                        gr.ReleaseHdc();
                        OpenGL.OpenGLImports.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                        OpenGL.OpenGLImports.wglDeleteContext(HGLRC);
                    }
                    if (renderer != null)
                    {
                        renderer.EndDraw();
                        renderer.Destroy(false);
                        renderer = null;
                    }

                    // Each section plane is handled in its own pass over segs0. Every pass
                    // subtracts tranlateDelta from both ends' Z and then trims segments that reach
                    // behind the plane. Segments whose ends both lie behind the plane are marked
                    // with null ends.
                    if (Primitives.sectionclips.Count > 0)
                    {
                        if (meterprogress != null)
                            meterprogress.start("fix visible lines", (int)Math.Min(6, Primitives.sectionclips.Count) * segs0.Count);
                        for (int i = 0; i < Primitives.sectionclips.Count; i++)
                        {
                            if (i > 5) break;
                            SECTION sec = Primitives.sectionclips[i];
                            Vector dir = new Vector(sec.direction);
                            gPoint sectionpoint = new gPoint(sec.origin);
                            sectionpoint = world2viewMatrix.Transform(sectionpoint);
                            world2viewMatrix.TransformVector(dir, true);
                            // The plane is shifted half a pixel against its normal, so points up
                            // to half a pixel on the negative side still count as kept.
                            sectionpoint = sectionpoint - (dir * pixelsize * 0.5);
                            foreach (linesegment l in segs0)
                            {
                                if (meterprogress != null)
                                    meterprogress.Progress();
                                if (l.mp1 == (gPoint)null || l.mp2 == (gPoint)null) continue;
                                l.mp1.z = l.mp1.z - tranlateDelta;
                                l.mp2.z = l.mp2.z - tranlateDelta;
                                gPoint ip;
                                double dist1 = Globals.DistancePointToPlane(l.mp1, dir, sectionpoint);
                                double dist2 = Globals.DistancePointToPlane(l.mp2, dir, sectionpoint);
                                // If both distances are negative, the segment is dropped. If mp1
                                // is kept and mp2 is negative, mp2 moves to the intersection. If
                                // mp1 is negative and mp2 is kept, mp1 moves instead. For example,
                                // distances 2 and -1 put the new mp2 at two thirds of the way from
                                // mp1.
                                if (dist1 < 0 && dist2 < 0)
                                {
                                    l.mp1 = null;
                                    l.mp2 = null;
                                }
                                else if (dist1 >= 0)
                                {
                                    if (dist2 < 0)
                                        if (Globals.Intersection3DSegmentPlane(l.mp1, l.mp2, dir, sectionpoint, out ip) == 1)
                                            l.mp2 = ip;
                                }
                                else
                                {
                                    if (Globals.Intersection3DSegmentPlane(l.mp1, l.mp2, dir, sectionpoint, out ip) == 1)
                                        l.mp1 = ip;
                                }
                            }
                        }
                        // Only segments whose ends survived every plane are kept.
                        foreach (linesegment l in segs0)
                        {
                            if (l.mp1 == (gPoint)null || l.mp2 == (gPoint)null) continue;
                            segs2.AddItem(l);
                        }
                        if (meterprogress != null)
                            meterprogress.stop();
                    }
                    else segs2 = segs0;
                    // The bitmap and its Graphics exist only in the hidden-line branch, so they
                    // are disposed inside it.
                    gr.Dispose();
                    bmp.Dispose();
                }
                else
                {
                    // Without hidden-line removal, transformed copies are added, so the scratch
                    // segments keep their world coordinates and the copies keep their view-space
                    // Z.
                    foreach (linesegment l in segs)
                    {
                        segs2.AddItem(l.GetTransoformCopy(world2viewMatrix));
                    }
                }
                linesegments segs3 = segs2;
                if (clip2view)
                {
                    segs3 = new linesegments();
                    // The clip rectangle is centred on the view origin, ViewSize·aspect wide and
                    // ViewSize high. For example, ViewSize 10 and aspect 1.5 give x from -7.5 to
                    // 7.5 and y from -5 to 5.
                    Box clipbox = new Box(new gPoint(-ViewSize * aspectRatio * 0.5, -ViewSize * 0.5), new gPoint(ViewSize * aspectRatio * 0.5, ViewSize * 0.5));
                    ClipLineObj clipObj = new ClipLineObj(clipbox);
                    if (meterprogress != null)
                        meterprogress.start("calculating visible lines", segs2.Count);
                    for (int i = 0; i < segs2.Count; i++)
                    {
                        if (meterprogress != null)
                            meterprogress.Progress();
                        linesegments segs_Clip = new linesegments();
                        gPoint mp1, mp2;
                        // A result of 1 discards the segment. Any other result adds a new segment
                        // from the clipped ends, carrying the original custom object.
                        if (clipObj.clipLine(segs2[i].mp1, segs2[i].mp2, out mp1, out mp2) != 1)
                        {
                            segs3.AddItem(new linesegment(mp1, mp2, segs2[i].customObj));
                        }
                    }
                    if (meterprogress != null)
                        meterprogress.stop();
                }
                // Only output from the hidden-line path is flattened and merged. Without it, the
                // view-space Z values are returned unchanged.
                if (removeHiddenLines)
                    return ClearSegments(segs3, meterprogress);
                return segs3;
            }

            /// <summary>
            /// Works on the given segment objects in place. It flattens them to Z = 0, reverses any
            /// whose angle exceeds pi, sorts them and merges collinear overlaps. Merged-away
            /// segments are marked with null ends, and those, along with zero-length segments, are
            /// left out of the returned list.
            /// </summary>
            private static linesegments ClearSegments(linesegments segs, MiviTro.Professional.Utilities.ProgressMeter progress)
            {
                foreach (linesegment l in segs)
                {
                    l.mp1.z = 0;
                    l.mp2.z = 0;
                    double dAngle = l.Angle;
                    // Reversing these segments gives two segments that cover the same line in
                    // opposite directions the same angle, so the sort places them next to each
                    // other.
                    if (dAngle > 3.1415926535898)
                    {
                        gPoint temp = l.mp1;
                        l.mp1 = l.mp2;
                        l.mp2 = temp;
                    }
                }
                // Only the used part of the backing array, from 0 to Count, is sorted by angle,
                // then by start Y, then by start X.
                Array.Sort(segs.ArrayItems, 0, segs.Count, new linesegmentComparer());
                if (progress != null)
                    progress.start("clear and fix lines", segs.Count);
                for (int i = 0; i < segs.Count; i++)
                {
                    linesegment l1 = segs[i];
                    if (l1.mp1 == (gPoint)null || l1.mp2 == (gPoint)null) continue;
                    double dAngle = l1.Angle;
                    for (int j = i + 1; j < segs.Count; j++)
                    {
                        linesegment l2 = segs[j];
                        if ((object)l1 == (object)l2) continue;
                        if (l2.mp1 == (gPoint)null || l2.mp2 == (gPoint)null) continue;
                        // Since the list is sorted by angle, the first later segment with a
                        // different angle ends the scan for l1.
                        if (!Globals.AreEqualAngle(l2.Angle, dAngle)) break;
                        // Bit 1 is set when l2's start lies on l1 and bit 2 when l2's end does.
                        // With 1, l1 is extended to l2's end. With 2, l1 starts at l2's start.
                        // With 3, l2 lies within l1 and is discarded. For example, l1 from (0,0)
                        // to (2,0) and l2 from (1,0) to (3,0) give 1, so l1 becomes (0,0) to
                        // (3,0).
                        int hasPt1 = 0;
                        if (Globals.PointOnLine(l1.mp1, l1.mp2, l2.mp1))
                            hasPt1++;
                        if (Globals.PointOnLine(l1.mp1, l1.mp2, l2.mp2))
                            hasPt1 += 2;
                        if (hasPt1 == 1)
                        {
                            l1.mp2 = l2.mp2;
                            l2.mp1 = null;
                            l2.mp2 = null;
                        }
                        else if (hasPt1 == 2)
                        {
                            l1.mp1 = l2.mp1;
                            l2.mp1 = null;
                            l2.mp2 = null;
                        }
                        else if (hasPt1 == 3)
                        {
                            l2.mp1 = null;
                            l2.mp2 = null;
                        }
                        else if (Globals.PointOnLine(l2.mp1, l2.mp2, l1.mp1))
                        {
                            l1.mp1 = l2.mp1;
                            l1.mp2 = l2.mp2;
                            l2.mp1 = null;
                            l2.mp2 = null;
                        }
                    }
                    if (progress != null)
                        progress.Progress();
                }
                if (progress != null)
                    progress.stop();
                linesegments res = new linesegments();
                foreach (linesegment l in segs)
                {
                    if (l.mp1 == (gPoint)null || l.mp2 == (gPoint)null) continue;
                    // Merging or clipping can leave segments of zero length, and those are
                    // dropped.
                    if (Globals.AreEqualLength(l.length, 0)) continue;
                    res.AddItem(l);
                }
                return res;
            }

            private class linesegmentComparer : IComparer<linesegment>
            {

                #region IComparer<linesegment> Members

                /// <summary>
                /// Orders by Angle, then by start Y, then by start X, all compared exactly. A
                /// segment with a null end compares equal to anything.
                /// </summary>
                public int Compare(linesegment x, linesegment y)
                {
                    if ((object)x == (object)y)
                        return 0;
                    if (x.mp1 == (MiviTro.Geometry.gPoint)null || x.mp2 == (gPoint)null || y.mp1 == (MiviTro.Geometry.gPoint)null || y.mp2 == (MiviTro.Geometry.gPoint)null)
                        return 0;
                    double dAngle = x.Angle - y.Angle;
                    if (dAngle == 0)
                    {
                        double dY = x.mp1.y - y.mp1.y;
                        if (dY == 0)
                        {
                            double dX = x.mp1.x - y.mp1.x;
                            if (dX == 0.0)
                                return 0;
                            else if (dX > 0)
                                return 1;
                            else
                                return -1;
                        }
                        else if (dY > 0)
                            return 1;
                        else
                            return -1;
                    }
                    else if (dAngle > 0)
                    {
                        return 1;
                    }
                    else
                        return -1;
                }

                #endregion
            }

            /// <summary>
            /// Maps view points to pixels and compares them with a depth source: the software
            /// renderer when it is present, otherwise the captured depth array or a direct GL depth
            /// read.
            /// </summary>
            private class PixelDrawingSurface
            {
                private double[] modelMatrix;
                private double[] projMatrix;
                private int[] viewport;
                private double pixelsize;
                private ClipLineObj mClipBounds;
                private vdRender mOwnerRender;
                private float[] pixelDepth;

                public PixelDrawingSurface(double[] _modelMatrix, double[] _projMatrix, int[] _viewport, int _width, int _height, double EyeNearest, double EyeFarthest, vdRender ownerRender, float[] _pixelDepth)
                {
                    mOwnerRender = ownerRender;
                    modelMatrix = _modelMatrix;
                    projMatrix = _projMatrix;
                    viewport = _viewport;
                    // The screen clip box is formed by unprojecting pixel (0,0) and pixel
                    // (width,height). Its view height divided by the pixel height gives the size
                    // of one pixel in view units.
                    gPoint sp = Pixel2View(0, 0);
                    gPoint ep = Pixel2View(_width, _height);
                    Box vbox = new Box(sp, ep);
                    mClipBounds = new ClipLineObj(vbox);
                    pixelsize = vbox.Height / _height;
                    pixelDepth = _pixelDepth;
                }

                /// <summary>
                /// The renderer returns Z in the range -1 to 1, and this is remapped to 0 to 1 to
                /// match depth-buffer values: -1 gives 0, 0 gives 0.5 and 1 gives 1. gluProject
                /// already returns window Z in that range.
                /// </summary>
                private gPoint View2Pixel(double x, double y, double z)
                {
                    if (mOwnerRender != null)
                    {
                        gPoint v2p = mOwnerRender.View2PixelD(new gPoint(x, y, z));
                        v2p.z = (1.0 + v2p.z) * 0.5;
                        return v2p;
                    }
                    double outx = 0;
                    double outy = 0;
                    double outz = 0;
                    int rlt = OpenGL.OpenGLImports.gluProject(x, y, z, modelMatrix, projMatrix, viewport,
                     ref outx, ref outy, ref outz);
                    return new gPoint(outx, outy, outz);
                }

                private gPoint Pixel2View(int x, int y)
                {
                    if (mOwnerRender != null)
                    {
                        return mOwnerRender.Pixel2View(new System.Drawing.Point(x, y));
                    }
                    double outx = 0;
                    double outy = 0;
                    double outz = 0;
                    int rlt = OpenGL.OpenGLImports.gluUnProject(x, y, 0, modelMatrix, projMatrix, viewport,
                     ref outx, ref outy, ref outz);
                    double nx = outx;
                    double ny = outy;
                    double nz = outz;
                    return new gPoint(nx, ny, nz);
                }

                /// <summary>
                /// Samples the segment every half pixel along its screen-clipped 2D extent and
                /// turns consecutive visible samples into sub-segments. A segment that lies fully
                /// outside the screen returns an empty list.
                /// </summary>
                public linesegments LineDrawEx(gPoint sp, gPoint ep, object customdata)
                {
                    linesegments res=new linesegments();
                    // we need to clip the 3d line if Extents are out of the screen.
                    gPoint mp1, mp2;
                    if (mClipBounds.clipLine(sp, ep, out mp1, out mp2) == 1)
                        return res;

                    // Create a new line with the clipped viewsize.
                    mp1.z = 0.0;
                    mp2.z = 0.0;
                    Vector lineDir = new Vector(mp1, mp2);
                    double clippedlength = gPoint.Distance3D(mp1, mp2);
                    // divide that line to pixels and ask for visibility.
                    gPoint ipt = mp1;
                    double t = 0;
                    linesegment currentSegment = null;

                    double epsilon = 5.960465e-08;
                    // t grows by half a pixel and is capped at clippedlength, so the last sample
                    // lands exactly there and then the loop breaks.
                    while (t <= clippedlength)
                    {
                        gPoint ipt1 = ipt + (gPoint)(lineDir * t);
                        // Called to give the sample the Z of the unclipped 3D line sp-ep at its X
                        // and Y, so that the depth comparison uses the true depth.
                        Globals.getLineZatXY(sp, ep, ipt1);
                        gPoint ipt2d = View2Pixel(ipt1.x, ipt1.y, ipt1.z);
                        bool visible = false;

                        double depth;
                        if (mOwnerRender != null)
                        {
                            depth = mOwnerRender.GetDepthAtPixel((int)ipt2d.x, (int)ipt2d.y);
                        }
                        else
                        {
                            if (pixelDepth != null)
                            {
                                // Indices at or past the right or top edge are clamped to the last
                                // column or row. For example, x = 1500 with a width of 1500
                                // becomes 1499.
                                int x = (int)(ipt2d.x);
                                if (x >= viewport[2]) x = viewport[2] - 1;
                                int y = (int)(ipt2d.y);
                                if (y >= viewport[3]) y = viewport[3] - 1;
                                depth = pixelDepth[y * viewport[2] + x];
                            }
                            else
                                depth = OpenGL.OpenGLImports.glReadPixelDepth((int)ipt2d.x, (int)ipt2d.y);
                        }
                        double depthdif = depth - ipt2d.z;
                        // A sample is visible when the stored depth is not nearer than the
                        // sample's own depth, allowing the small tolerance for equality.
                        visible = Globals.AreEqual(depthdif, 0, epsilon) || depthdif > 0;

                        if (visible)
                        {
                            // A visible run starts at its first visible sample, and its end moves
                            // forward with each further visible sample.
                            if (currentSegment == null)
                            {
                                currentSegment = new linesegment(ipt1, (gPoint)null, customdata);
                            }
                            currentSegment.mp2 = ipt1;
                        }
                        else
                        {
                            if (currentSegment != null)
                            {
                                // Runs of about one pixel or less are dropped. For example, with
                                // pixelsize 0.01 a run must be longer than 0.0101.
                                if (currentSegment.length > ((pixelsize) * 1.01))
                                    res.AddItem(currentSegment);
                            }
                            currentSegment = null;
                        }
                        if (t == clippedlength)
                            break;
                        t = t + (pixelsize * 0.5);
                        if (t > clippedlength)
                            t = clippedlength;
                    }
                    if (currentSegment != null)
                    {
                        if (currentSegment.length > ((pixelsize) * 1.01))
                            res.AddItem(currentSegment);
                    }
                    return res;
                }
            }

            /// <summary>
            /// returns all visible Gdi Areas for each entity in screen coordinates.
            /// approximative calculation.
            /// </summary>
            public class EntityViewAreas : System.Collections.IEnumerable
            {
                /// <summary>
                /// The array is null after Clear. Count, the indexer, Area and the enumerator all
                /// treat null as empty.
                /// </summary>
                EntityViewArea[] areas;
                /// <summary>
                /// Clears the areas.
                /// </summary>
                public void Clear()
                {
                    areas = null;
                }

                double mSquareRectSize = 1.0;
                /// <summary>
                /// Creates one area per distinct object in the selection, so duplicate entries
                /// collapse into one. Each triangle is then added to its owner's area. Triangles
                /// whose top owner is not in the selection are skipped.
                /// </summary>
                internal EntityViewAreas(MiviTro.Professional.vdCollections.vdSelection sortedentities, vdArray<TRIANGLE_EX> triangles,
                    double squareRectSize, Matrix viewMatrix)
                {
                     mSquareRectSize = squareRectSize;
                    Dictionary<object, EntityViewArea> AREAS = new Dictionary<object, EntityViewArea>();
                    foreach (object o in sortedentities)
                    {
                        if (!AREAS.ContainsKey(o))
                            AREAS.Add(o, new EntityViewArea(o, SquareRectSize));
                    }
                    if (triangles != null)
                        foreach (TRIANGLE_EX t in triangles)
                        {
                            if (!sortedentities.FindItem(t.TopItemDrawOwner as vdFigure))
                                continue;
                            EntityViewArea area = AREAS[t.TopItemDrawOwner];
                            area.AddItem(t);
                        }
                    areas = new EntityViewArea[AREAS.Count];
                    AREAS.Values.CopyTo(areas, 0);
                    AREAS.Clear();
                    AREAS = null;
                }

                /// <summary>
                /// Gets the number of EntityViewAreas
                /// </summary>
                /// <returns></returns>
                public int Count
                {
                    get 
                    {
                        if (areas == null) return 0;
                        return areas.Length;
                    }
                }

                /// <summary>
                /// gets an EntityViewArea with its index.
                /// </summary>
                /// <param name="index"></param>
                /// <returns></returns>
                public EntityViewArea this[int index]
                {
                    get 
                    {
                        if (areas == null) return null;
                        // An index outside the array throws the usual array index exception.
                        return areas[index];
                    }
                }

                /// <summary>
                /// Returns the minimum size of output squares.
                /// </summary>
                public double SquareRectSize
                {
                    get
                    {
                        return mSquareRectSize;
                    }
                }

                /// <summary>
                /// Returns the area of all EntityViewAreas.
                /// </summary>
                /// <param name="projection">if true it will be whe projection of the area to the view plane.</param>
                /// <returns></returns>
                public double Area(bool projection)
                {
                    if (areas == null) return 0.0;
                    double res = 0.0;
                    foreach (EntityViewArea area in areas)
                    {
                        res += area.Area(projection);
                    }
                    return res;
                }

                #region IEnumerable Members

                /// <summary>
                /// Gets the enumerator.
                /// </summary>
                /// <returns></returns>
                public System.Collections.IEnumerator GetEnumerator()
                {
                    if (areas == null) return new EntityViewArea[0].GetEnumerator();
                    return areas.GetEnumerator();
                }

                #endregion
            }

            /// <summary>
            /// returns visible GdiObjAreas.
            /// </summary>
            public class EntityViewArea
            {
                /// <summary>
                /// The areas are kept as counts of sample squares and become areas only when
                /// multiplied by the square size squared. For example, 250 squares of size 0.01
                /// give 0.025.
                /// </summary>
                object mOwnerEntity;
                double mprojectedArea;
                ulong mvisibleArea;
                ulong mTotalArea;
                double mSquareRectSize = 1.0;
                internal EntityViewArea(object entity, double squareRectSize)
                {
                    mSquareRectSize = squareRectSize;
                    mOwnerEntity = entity;
                }

                /// <summary>
                /// Triangles owned by another entity are ignored. The projected count weights each
                /// triangle's visible squares by |ViewNormal.z|, so 100 visible squares at |z| =
                /// 0.5 add 50.
                /// </summary>
                internal void AddItem(TRIANGLE_EX trig)
                {
                    if (trig.TopItemDrawOwner != mOwnerEntity)
                        return;
                    mTotalArea += trig.TotalPoints;
                    mvisibleArea += trig.NumVisiblePoints;
                    if (trig.ViewNormal != (gPoint)null)
                        mprojectedArea += trig.NumVisiblePoints * Math.Abs(trig.ViewNormal.z);
                }

                /// <summary>
                /// Gets the entity
                /// </summary>
                public object Entity
                {
                    get { return mOwnerEntity; }
                }

                /// <summary>
                /// returns the area.
                /// </summary>
                /// <param name="projection">if true it will be the projected area of the entity at view.</param>
                /// <returns></returns>
                public double Area(bool projection)
                {
                    if (projection)
                        return mprojectedArea * mSquareRectSize * mSquareRectSize;
                    return mvisibleArea * mSquareRectSize * mSquareRectSize;
                }

                /// <summary>
                /// Get the total area in square meters.
                /// </summary>
                public double TotalArea
                {
                    get { return mTotalArea * mSquareRectSize * mSquareRectSize; }
                }
            }
        }

        /// <summary>
        /// Wraps a recorded TRIANGLE with counters for one view. Clear resets the visible count and
        /// the view normal but leaves TotalPoints, which GetEntitiesArea sets itself.
        /// </summary>
        internal class TRIANGLE_EX
        {            
            TRIANGLE mbasicTrigle;
            MiviTro.Geometry.Vector mViewNormal;
            uint mNumVisiblePoints;
            uint mTotalPoints;

            public MiviTro.Geometry.Vector ViewNormal
            {
                get { return mViewNormal; }
                set
                {
                    mViewNormal = value;
                }
            }

            

            public TRIANGLE_EX(TRIANGLE trig)
            {
                mbasicTrigle = trig;
            }

            internal void Clear()
            {
                mNumVisiblePoints = 0;
                mViewNormal = null;
            }

            public TRIANGLE BasicTriangle
            {
                get
                {
                    return mbasicTrigle;
                }
            }

            public virtual uint NumVisiblePoints
            {
                get
                {
                    return mNumVisiblePoints;
                }
            }

            /// <summary>
            /// The coordinates are not stored; each call just adds one visible square.
            /// </summary>
            public virtual void AddVisiblePoint(double x, double y, double z)
            {
                mNumVisiblePoints++;
            }

            public virtual uint TotalPoints
            {
                get
                {
                    return mTotalPoints;
                }
                set
                {
                    mTotalPoints = value;
                }
            }

            public object TopItemDrawOwner
            {
                get {
                    return mbasicTrigle.TopItemDrawOwner;
                }
            }

            public virtual MiviTro.Geometry.Vector normal { get { return mbasicTrigle.normal; } }

            public virtual MiviTro.Geometry.gPoint p1 { get { return mbasicTrigle.p1; } }

            public virtual MiviTro.Geometry.gPoint p2 { get { return mbasicTrigle.p2; } }

            public virtual MiviTro.Geometry.gPoint p3 { get { return mbasicTrigle.p3; } }

            /// <summary>
            /// Intersects the horizontal line y = dy with the edges p1-p2, p2-p3 and p3-p1. It
            /// skips horizontal edges and edges that do not reach dy, takes the start X when dy
            /// matches an edge's start Y, and interpolates otherwise. It succeeds only with exactly
            /// two distinct hits, ordered so that sx &lt; ex. For example, the triangle
            /// (0,0),(4,0),(0,4) at dy = 1 hits x = 3 and x = 0, which returns sx = 0 and ex = 3.
            /// </summary>
            public static bool GetHorizodalLinePoints(MiviTro.Geometry.gPoint _p1, MiviTro.Geometry.gPoint _p2, MiviTro.Geometry.gPoint _p3, double dy, ref double sx, ref double ex)
            {
                int num = 0;

                double rx;
                double ry;
                double d;

                MiviTro.Geometry.gPoint start = _p1;
                for (int i = 1; i < 4; i++)
                {
                    MiviTro.Geometry.gPoint end = null;
                    if (i == 1)
                        end = _p2;
                    else if (i == 2)
                        end = _p3;
                    else
                        end = _p1;
                    d = end.y - start.y;
                    if (d == 0.0 || (dy > start.y && dy > end.y) || (dy < start.y && dy < end.y))
                    {
                        start = end;
                        continue;
                    }
                    else if (Globals.AreEqual(dy, start.y, MiviTro.Geometry.Globals.DefaultPointEquality))
                    {
                        if (num == 0)
                            sx = start.x;
                        else
                            ex = start.x;
                        num++;
                        start = end;
                        continue;
                    }
                    ry = dy - start.y;
                    rx = ((ry * (end.x - start.x)) / d);
                    if (num == 0)
                        sx = start.x + rx;
                    else
                        ex = start.x + rx;
                    num++;
                    start = end;
                }

                if (num != 2)
                    return false;
                if (Globals.AreEqual(sx, ex, MiviTro.Geometry.Globals.DefaultLinearEquality))
                    return false;
                if (sx > ex)
                {
                    double temp = sx;
                    sx = ex;
                    ex = temp;
                }
                return true;
            }
        }

        /// <summary>
        /// Provides visible areas for each entity in view.
        /// </summary>
        public class VisibleAreas : IDisposable
        {
            /// <summary>
            /// The requested rendering size is clamped to this range, so 5000 becomes 2048 and 100
            /// becomes 320.
            /// </summary>
            const int MAX_RENDER_SIZE = 2048;
            const int MIN_RENDER_SIZE = 320;

            System.Drawing.Bitmap bmp = null;
            System.Drawing.Graphics gr = null;
            uint listid = 0;
            vdArray<TRIANGLE_EX> _triangles = null;
            ProgressMeter progressmeter = null;
            vdEntities mentities = null;
            vdSelection msubentities = null;
            Box mExtents = null;
            /// <summary>
            /// This is a snapshot of the selection and its padded extents taken at construction,
            /// which GetEntitiesArea restores when isInitialSelection is true.
            /// </summary>
            vdSelection mInitialsubentities = null;
            Box mInitialExtents = null;

            /// <summary>
            /// Destructor
            /// </summary>
            ~VisibleAreas()
            {
                // The finalizer runs the same cleanup as an explicit Dispose.
                Dispose();
            }

            /// <summary>
            /// Disposes allocated memory.
            /// </summary>
            public void Dispose()
            {                 
                // Re-registering the bitmap and the Graphics undoes the SuppressFinalize calls
                // made in the constructor. The device context is released before its Graphics is
                // disposed. Every field is reset afterwards, so Isvalid turns false and a second
                // call skips the already-nulled resources.
                if (gr != null)
                {
                    GC.ReRegisterForFinalize(gr);
                    gr.ReleaseHdc();
                    gr.Dispose();
                    gr = null;
                    hdc = IntPtr.Zero;
                }
                if (HGLRC != IntPtr.Zero)
                {
                    OpenGL.OpenGLImports.wglDeleteContext(HGLRC);
                    HGLRC = IntPtr.Zero;
                    listid = 0;
                }
                
                if (bmp != null)
                {
                    GC.ReRegisterForFinalize(bmp);
                    bmp.Dispose();
                    bmp = null;
                }
                _triangles = null;
                progressmeter = null;
                mentities = null;
                msubentities = null;
                mExtents = null;
                mInitialsubentities = null;
                mInitialExtents = null;
            }

            /// <summary>
            /// The constructor returns early for a null document or an empty entity collection,
            /// which leaves this false, and GetEntitiesArea then returns null.
            /// </summary>
            bool Isvalid()
            {
                return (bmp != null && gr != null && hdc != IntPtr.Zero &&
                    HGLRC != IntPtr.Zero &&
                    listid != 0 && _triangles != null &&
                    mentities != null && msubentities != null && mExtents != null);
            }

            int width = 2048;
            int height = 2048;
            IntPtr hdc = IntPtr.Zero;
            IntPtr HGLRC = IntPtr.Zero;
            double SquareRectSize = 0.01;

            /// <summary>
            /// Records the visible entities, flattens them into triangles and creates an OpenGL
            /// context on a square bitmap. It compiles all triangles into one display list and
            /// stores the padded extents of the selected triangles. The context is left unbound at
            /// the end, and every GetEntitiesArea call binds it again.
            /// </summary>
            internal VisibleAreas(vdDocument document, vdEntities entities, vdSelection subentities, double squareRectSize, int renderingsize)
            {
                if (document == null) return;               
                mentities = entities;
                if (mentities == null) mentities = document.Model.Entities;
                if (mentities.Count == 0) return;
                msubentities = subentities;
                // With no selection given, every entity in the collection is selected.
                if (msubentities == null)
                {
                    msubentities = new vdSelection();
                    foreach (vdFigure en in mentities)
                    {
                        msubentities.AddItem(en, false, vdSelection.AddItemCheck.Nochecking);
                    }
                }
                SquareRectSize = squareRectSize;
                DrawFlags drawflags = default(DrawFlags);
                PrimitiveRender3d rend = new PrimitiveRender3d(drawflags);
                rend.Palette = document.Palette.AsSystemPalette();
                rend.Palette.SetBkColorFixForground(document.Palette.Background);
                rend.GlobalProperties = document.GlobalRenderProperties;
                rend.StartDraw(true);
                if (rend.Started)
                {
                    rend.Clear(document.Palette.Background);

                    progressmeter = rend.GlobalProperties.MeterProgress;
                    if (progressmeter != null) progressmeter.start("Export primitives...", mentities.Count);
                    foreach (MiviTro.Professional.vdPrimaries.vdFigure fig in mentities)
                    {
                        if (progressmeter != null) progressmeter.Progress();
                        if (fig.IsVisible())
                        {
                            fig.Update();
                            fig.Draw(rend);
                        }
                    }
                    if (progressmeter != null) progressmeter.stop();
                    rend.EndDraw();
                }
                // The camera comes from a view built from the document, but only the flattened
                // triangles and the primitives' extents are kept.
                PrimitivesExport.RenderProperties rendProperties = new PrimitivesExport.RenderProperties(new vdView(document), rend.Primitives);
                _triangles = rendProperties.GetAllTriangles(progressmeter);
                mExtents = new Box(rendProperties.Primitives.extents); 
              
                //create the renderer.
                renderingsize=Math.Max(renderingsize, MIN_RENDER_SIZE);
                renderingsize = Math.Min(renderingsize, MAX_RENDER_SIZE);
                width = height = renderingsize;
                bmp = new System.Drawing.Bitmap(width, height);
                gr = System.Drawing.Graphics.FromImage(bmp);
                // The bitmap and its Graphics must outlive this constructor, because the device
                // context taken next stays open until Dispose.
                GC.SuppressFinalize(bmp);
                GC.SuppressFinalize(gr);
                hdc = gr.GetHdc();
                OpenGL.OpenGLImports.PIXELFORMATDESCRIPTOR.ChoosePixelFormat(hdc, OpenGL.OpenGLImports.PIXELFORMATDESCRIPTOR.DefaultBitmapPixelFormat, OpenGL.OpenGLImports.PIXELFORMATDESCRIPTOR.DefaultFormatSearchOrder);
                HGLRC = OpenGL.OpenGLImports.wglCreateContext(hdc);
                uint r = OpenGL.OpenGLImports.wglMakeCurrent(hdc, HGLRC);

                OpenGL.OpenGLImports.glRenderMode(OpenGL.OpenGLImports.RenderingMode.GL_RENDER);
                OpenGL.OpenGLImports.glReadBuffer(OpenGL.OpenGLImports.ColorBuffers.GL_BACK);

                OpenGL.OpenGLImports.glDisable(OpenGL.OpenGLImports.GLCap.GL_LINE_SMOOTH);
                OpenGL.OpenGLImports.glEnable(OpenGL.OpenGLImports.GLCap.GL_POLYGON_OFFSET_FILL);
                OpenGL.OpenGLImports.glDepthFunc(OpenGL.OpenGLImports.ComparisonFunction.GL_LEQUAL);
                OpenGL.OpenGLImports.glEnable(OpenGL.OpenGLImports.GLCap.GL_DEPTH_TEST);
                OpenGL.OpenGLImports.glRenderMode(OpenGL.OpenGLImports.RenderingMode.GL_RENDER);
                OpenGL.OpenGLImports.glPolygonMode(OpenGL.OpenGLImports.FaceMode.GL_FRONT_AND_BACK, OpenGL.OpenGLImports.PolygonMode.GL_FILL);
                OpenGL.OpenGLImports.glLineWidth(2);

                OpenGL.OpenGLImports.glPolygonOffset(1.0f, 0f);

                // The display list is compiled once, with the triangles in world coordinates, and
                // each GetEntitiesArea call replays it under a new view matrix.
                listid = OpenGL.OpenGLImports.glGenLists(1);
                OpenGL.OpenGLImports.glNewList(listid, OpenGL.OpenGLImports.ListMode.GL_COMPILE);

                OpenGL.OpenGLImports.glBegin(OpenGL.OpenGLImports.Primitives.GL_TRIANGLES);

                OpenGL.OpenGLImports.glColor4d(1.0, 1.0, 1.0, 1.0);
                if (progressmeter != null)
                    progressmeter.start("draw triangles", _triangles.Count);
                foreach (TRIANGLE_EX t in _triangles)
                {
                    OpenGL.OpenGLImports.glVertex3d(t.p1.x, t.p1.y, t.p1.z);
                    OpenGL.OpenGLImports.glVertex3d(t.p2.x, t.p2.y, t.p2.z);
                    OpenGL.OpenGLImports.glVertex3d(t.p3.x, t.p3.y, t.p3.z);
                    if (progressmeter != null)
                        progressmeter.Progress();
                }
                if (progressmeter != null)
                    progressmeter.stop();
                OpenGL.OpenGLImports.glEnd();
                OpenGL.OpenGLImports.glEndList();

                // The context is unbound so that later calls can make it current again.
                r = OpenGL.OpenGLImports.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);

                Box extents = new Box();
                Box sceneExtents = new Box(mExtents);
                double delta = 0;
                foreach (TRIANGLE_EX t in _triangles)
                {
                    if (msubentities.FindItem(t.TopItemDrawOwner as vdFigure))
                    {
                        extents.AddPoint(t.p1);
                        extents.AddPoint(t.p2);
                        extents.AddPoint(t.p3);
                    }
                }
                // The box is padded by a tenth of its diagonal on every side. For example, a
                // diagonal of 10 gives delta 1, which grows each axis by 1 at both ends.
                delta = extents.Min.Distance3D(extents.Max) * 0.1;
                extents.AddPoint(extents.Min - new gPoint(delta, delta, delta));
                extents.AddPoint(extents.Max + new gPoint(delta, delta, delta));                
                mInitialsubentities = msubentities;
                mInitialExtents = extents;
            }

            /// <summary>
            /// Gets the visible areas of the entities in view.
            /// </summary>
            /// <param name="view">the view normal vector</param>
            /// <returns></returns> 
            public PrimitivesExport.RenderProperties.EntityViewAreas GetEntitiesArea(Vector view)
            {
                // An empty selection does not replace the stored one, so this overload reuses the
                // selection from the constructor or from the last call.
                return GetEntitiesArea(view, new vdSelection(), false);
            }

            /// <summary>
            /// Gets the visible areas of the entity in view.
            /// </summary>
            /// <param name="view">the view normal vector</param>
            /// <returns></returns>
            public PrimitivesExport.RenderProperties.EntityViewAreas GetEntitiesArea(Vector view, vdFigure figure)
            {
                vdSelection subents = new vdSelection();
                subents.AddItem(figure, false, vdSelection.AddItemCheck.Nochecking);
                return GetEntitiesArea(view, subents, false);
            }

            /// <summary>
            /// Gets the visible areas of the entity in view. The Bounding box used for the used sub entities.
            /// </summary>
            /// <param name="view">the view normal vector</param>
            /// <param name="subentities">The sub entities</param>
            /// <returns></returns>
            public PrimitivesExport.RenderProperties.EntityViewAreas GetEntitiesArea(Vector view, vdSelection subentities, bool isInitialSelection)
            {
                //create the appropriate triangles list
                if (subentities != null && subentities.Count > 0)
                {
                    // A non-empty selection replaces the stored one and remains in effect for
                    // later calls that pass an empty selection.
                    msubentities = subentities;
                }
                if (msubentities == null)
                {
                    msubentities = new vdSelection();
                    foreach (vdFigure en in mentities)
                    {
                        msubentities.AddItem(en, false, vdSelection.AddItemCheck.Nochecking);
                    }
                }
                // if not built return.
                if (!Isvalid())
                    return null;

                //calculate the subentities extents  
                Box extents = new Box();               
                Box sceneExtents = new Box(mExtents);
                double delta = 0;
                // A new selection gets fresh padded extents from its own triangles. The initial
                // case restores both the extents and the selection saved by the constructor.
                if (!isInitialSelection)
                {
                    foreach (TRIANGLE_EX t in _triangles)
                    {
                        if (msubentities.FindItem(t.TopItemDrawOwner as vdFigure))
                        {
                            extents.AddPoint(t.p1);
                            extents.AddPoint(t.p2);
                            extents.AddPoint(t.p3);
                        }
                    }
                    delta = extents.Min.Distance3D(extents.Max) * 0.1;
                    extents.AddPoint(extents.Min - new gPoint(delta, delta, delta));
                    extents.AddPoint(extents.Max + new gPoint(delta, delta, delta));
                }
                else // initializing box.
                {
                    extents = mInitialExtents;
                    msubentities = mInitialsubentities;
                }
                // projection adjusting.            
                delta = sceneExtents.Min.Distance3D(sceneExtents.Max) * 0.1;
                // The whole scene box is padded by a tenth of its diagonal, so the near and far
                // planes derived from it enclose every triangle.
                sceneExtents.AddPoint(sceneExtents.Min - new gPoint(delta, delta, delta));
                sceneExtents.AddPoint(sceneExtents.Max + new gPoint(delta, delta, delta));

                //calculating each triangle area.
                double[] projMatrix = new double[16];
                int[] viewport = new int[4];                
                Matrix mdview = new Matrix();
                Matrix inv_mdview = new Matrix(); 
                uint r = OpenGL.OpenGLImports.wglMakeCurrent(hdc, HGLRC);
                OpenGL.OpenGLImports.glGetIntegerv(OpenGL.OpenGLImports.Parameters.GL_VIEWPORT, viewport);

                // The view transform moves the selection's centre to the origin and then orients
                // the view so that the given direction becomes the Z axis.
                Matrix projectionpoints = new Matrix();
                projectionpoints.TranslateMatrix(extents.MidPoint * -1.0);
                projectionpoints.ApplyWCS2ECS(view);
                gPoint dif = new gPoint();

                //screen and near far view area for the entities.
                Box viewarea_1 = new Box(extents);
                Box viewarea_2 = new Box(sceneExtents);
                viewarea_1.TransformBy(projectionpoints);
                viewarea_2.TransformBy(projectionpoints);
                // Near and far come from the padded scene box in view space and are negated for
                // glOrtho, which takes them as distances along -Z.
                double near = viewarea_2.ZMax;
                double far = viewarea_2.ZMin;
                near = near * -1.0;
                far = far * -1.0;
                //scene area for the screen.
                double fRx = bmp.Width / viewarea_1.Width;
                double fRy = bmp.Height / viewarea_1.Height;
                double fR = Math.Min(fRx, fRy);                
                double scrHeight = bmp.Height / fR;               
                double aspectRatio = (double)bmp.Width/(double)bmp.Height;
                double pixelSize = scrHeight / bmp.Height;
                double squareRectSize = Math.Abs(SquareRectSize);
                // A sample square is at least two pixels across. With 0.01 requested and
                // 0.00977-unit pixels, the squares become about 0.0195.
                squareRectSize = Math.Max(pixelSize*2.0, squareRectSize);
                OpenGL.OpenGLImports.glViewport(0, 0, bmp.Width, bmp.Height);
                OpenGL.OpenGLImports.glMatrixMode(OpenGL.OpenGLImports.MatrixMode.GL_PROJECTION);
                OpenGL.OpenGLImports.glLoadIdentity();
                // The orthographic box is centred on dif, which stays at the origin, and the top
                // and bottom arguments are passed swapped, which mirrors Y.
                OpenGL.OpenGLImports.glOrtho((float)((dif.x - (0.5 * scrHeight * aspectRatio))), ((float)((dif.x + (0.5 * scrHeight * aspectRatio)))),
                    ((float)((dif.y + (0.5 * scrHeight)))), ((float)((dif.y - (0.5 * scrHeight)))),
                    near, far);
                OpenGL.OpenGLImports.glMatrixMode(OpenGL.OpenGLImports.MatrixMode.GL_MODELVIEW);
                OpenGL.OpenGLImports.glLoadIdentity();
                OpenGL.OpenGLImports.glLoadMatrixd(OpenGL.OpenGLImports.GetGLMatrix(projectionpoints));
                // Only the depth buffer is cleared and then read, and the display list fills it
                // from the new view.
                OpenGL.OpenGLImports.glClear(OpenGL.OpenGLImports.ClearMask.GL_DEPTH_BUFFER_BIT);
                OpenGL.OpenGLImports.glCallList(listid);
                OpenGL.OpenGLImports.glGetDoublev(OpenGL.OpenGLImports.Parameters.GL_PROJECTION_MATRIX, projMatrix);

                // Every triangle's visible count and view normal are reset, including those
                // outside the selection, so no counts carry over from the previous call.
                foreach (TRIANGLE_EX t in _triangles)
                    t.Clear();

                OpenGL.OpenGLImports.glFinish();
                OpenGL.OpenGLImports.glFlush();
                int nOfPixels = bmp.Width * bmp.Height;
                float[] pixelDepth = new float[nOfPixels];
                OpenGL.OpenGLImports.glReadPixelsFloat(0, 0, bmp.Width, bmp.Height, OpenGL.OpenGLImports.PixelFormat.GL_DEPTH_COMPONENT, OpenGL.OpenGLImports.PixelType.GL_FLOAT, pixelDepth);                

                double sx = 0;
                double ex = 0;
                double tz = 0;
                double winx = 0;
                double winy = 0;
                double depth = 1.0;
                if (progressmeter != null)
                    progressmeter.start("calculate areas", _triangles.Count);
                foreach (TRIANGLE_EX t in _triangles)
                {
                    // Only triangles of selected entities that have a normal are sampled.
                    if (!msubentities.FindItem(t.TopItemDrawOwner as vdFigure))
                        continue;
                    if (t.normal == (gPoint)null)
                        continue;
                    // mdview is a frame whose Z axis is the triangle's normal. Combining it with
                    // the view transform gives the matrix used as the modelview for gluProject,
                    // and its Z direction is the triangle's normal in view space.
                    mdview.IdentityMatrix();
                    mdview.ApplyECS2WCS(t.normal);                     
                    inv_mdview.IdentityMatrix();
                    inv_mdview.Multiply(mdview);
                    inv_mdview.Multiply(projectionpoints);
                    t.ViewNormal = inv_mdview.Zdir;                    
                    // In the triangle's own frame the vertices share one Z, so tz is taken from p1
                    // and the triangle can be scanned in its local X and Y.
                    Matrix mdviewInverse = mdview.GetInvertion();
                    gPoint p1 = mdviewInverse.Transform(t.p1);
                    gPoint p2 = mdviewInverse.Transform(t.p2);
                    gPoint p3 = mdviewInverse.Transform(t.p3);
                    // A triangle seen edge-on is not sampled. Its total is set once from area
                    // divided by square size squared, and its visible count stays zero. For
                    // example, area 1 with squares of 0.02 gives 2500.
                    if (Globals.AreEqual((inv_mdview.Zdir).z, 0, Globals.DefaultVectorEquality))
                    {
                        if(t.TotalPoints==0)
                            t.TotalPoints=(uint)(Globals.GetAreaFrom3Pts(p1, p2, p3)/(squareRectSize*squareRectSize));
                        continue;
                    }
                    double y_min = Math.Min(Math.Min(p1.y, p2.y), p3.y);
                    double y_max = Math.Max(Math.Max(p1.y, p2.y), p3.y);
                    
                    uint totalvisibleSquares = 0;
                    tz = p1.z;
                    double initial_dx = squareRectSize * 0.5;
                    double[] modelMatrixInv = OpenGL.OpenGLImports.GetGLMatrix(inv_mdview);
                    // Rows sit at square centres, starting half a square above y_min. For example,
                    // y from 0 to 1 with squares of 0.25 samples rows 0.125, 0.375, 0.625 and
                    // 0.875.
                    for (double dy = y_min + initial_dx; dy < y_max; dy = dy + squareRectSize)
                    {
                        if(dy<y_min ) //(double float error) 
                            continue;  
                        if (!TRIANGLE_EX.GetHorizodalLinePoints(p1, p2, p3, dy, ref sx, ref ex))
                            continue;
                        double dx = squareRectSize*0.5;
                        for (double dxp = sx + dx; dxp < ex; dxp = dxp + squareRectSize)
                        {
                            if(dxp<sx) //(double float error) 
                                continue;  
                            // Every sampled square counts toward the total, even when its
                            // projection fails.
                            totalvisibleSquares++;
                            bool IsVisible = false;
                            // The square's centre is projected to window coordinates and clamped
                            // at the right and top edges. It counts as visible when the stored
                            // depth is not nearer than its own, within 0.0001.
                            if (OpenGL.OpenGLImports.gluProject(dxp, dy, tz, modelMatrixInv, projMatrix, viewport, ref winx, ref winy, ref depth) == 1)
                            {
                                int xx = (int)(winx); if (xx >= viewport[2]) xx = viewport[2] - 1;
                                int yy = (int)(winy); if (yy >= viewport[3]) yy = viewport[3] - 1;
                                double fdepth = pixelDepth[yy * viewport[2] + xx];
                                double depthdif = fdepth - depth;
                                IsVisible = Globals.AreEqual(depthdif, 0, 0.0001) || depthdif > 0;                        
                                if (IsVisible)
                                {
                                    t.AddVisiblePoint(dxp, dy, tz);
                                }
                            }                            
                        }
                    }
                    // The total is replaced on each call, because the grid depends on the current
                    // square size.
                    t.TotalPoints = totalvisibleSquares;
                    if (progressmeter != null)
                        progressmeter.Progress();
                }
                if (progressmeter != null)
                    progressmeter.stop();
                r = OpenGL.OpenGLImports.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                // The result uses the enlarged square size, so its areas convert square counts
                // with the size that was actually sampled.
                PrimitivesExport.RenderProperties.EntityViewAreas res = new PrimitivesExport.RenderProperties.EntityViewAreas(msubentities, _triangles, squareRectSize, projectionpoints);
                return res;
            }

            /// <summary>
            /// Projects one point with the given matrices and reads its depth straight from the
            /// current GL context. The point is visible when the stored depth is not nearer than
            /// the point's depth, within the given tolerance.
            /// </summary>
            bool IsPointVisible(double dx, double dy, double z, double[] modelMatrix, double[] _projMatrix, int[] _viewport, double depthEquality)
            {
                double outx = 0;
                double outy = 0;
                double outz = 0;              
                if (OpenGL.OpenGLImports.gluProject(dx, dy, z, modelMatrix, _projMatrix, _viewport, ref outx, ref outy, ref outz) != 1)
                    return false;

                double _depth = OpenGL.OpenGLImports.glReadPixelDepth((int)outx, (int)outy);
                double deptDif = _depth - outz;
                return Globals.AreEqual(deptDif, 0, depthEquality) || deptDif > 0;
            }
        }
    }
}

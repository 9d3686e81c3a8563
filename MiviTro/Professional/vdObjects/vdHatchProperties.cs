/*
 * Holds how a closed figure is filled and does the filling itself. Each public setter asks
 * RaiseOnBeforeModify first, which can veto the change, then records history, assigns the field
 * and raises RaiseOnAfterModify. FillRegion, Explode and the polygon getters all start from
 * GetBoundaryLoops, which reads the loops from the owner, either a vdPolyhatch or a vdCurve, in
 * the figure's own coordinates. The fill mode then picks a path: a solid or gradient polygon, an
 * image per loop, a grid of block copies, or pattern lines clipped to the loops by even-odd
 * crossings. Serialize writes only values that differ from the field defaults, and DeSerialize
 * reads them back by field name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.DrawElements;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// How a closed figure is filled: solid, hatch pattern, image, block or gradient, with its colors, angle, scale and origin.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Editor(typeof(vdHatchPropertiesEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.Guid("6E1F3A92-4D7B-4C85-9A30-B2E7C1D58F09"),
    System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdHatchProperties))]
    public class vdHatchProperties : vdBaseObject, IvdHatchProperties
    {
        /// <summary>
        /// The default mode None makes FillRegion and Explode return without drawing or adding
        /// anything.
        /// </summary>
        VdConstFill mFillMode = VdConstFill.VdFillModeNone;
        /// <summary>
        /// The three colors stay null until their getter is first read, and Serialize writes a
        /// color only when it is non-null.
        /// </summary>
        vdColor mFillColor = null;
        vdColor mFillBkColor = null;
        double mHatchAngle = 0.0;
        double mHatchScale = 1.0;
        /// <summary>
        /// HatchOrigin is in world coordinates, while the boundary loops are in the figure's
        /// coordinates, so GetDrawPattern maps it through the inverse ECS matrix.
        /// </summary>
        gPoint mHatchOrigin = new gPoint();
        vdHatchPattern mHatchPattern = null;
        vdBlock mHatchBlock = null;
        vdImageDef mHatchImage = null;
        bool mDrawBoundary = true;
        /// <summary>
        /// Zero means opaque. FillRegion turns any other value into an alpha of 255 minus the
        /// value.
        /// </summary>
        byte mSolid2dTransparency = 0;
        vdGdiPenStyle.GradientType mGradientType = vdGdiPenStyle.GradientType.NoGradient;
        vdColor mGradientColor2 = null;
        double mGradientAngle = 0.0;
        vdRender.HatchingMethod mHatchMode = vdRender.HatchingMethod.Normal;
        /// <summary>
        /// Grid spacing for the block fill, given in block units. DrawBlockFill multiplies it by
        /// HatchScale and takes its absolute value.
        /// </summary>
        double mBlockOffsetXdir = 1.0;
        double mBlockOffsetYdir = 1.0;

        public vdHatchProperties()
        {
        }
        public vdHatchProperties(VdConstFill fillmode) : this()
        {
            mFillMode = fillmode;
        }

        /// <summary>
        /// Called before the field is assigned, so the history call runs while the object still
        /// holds the old value.
        /// </summary>
        void Modify(string name, object value)
        {
            AddHistory(name, value);
        }

        public VdConstFill FillMode
        {
            get { return mFillMode; }
            set
            {
                // Setting the current value returns early, so no events fire and no history entry
                // is made. The setters for colors, origin, pattern, block and image have no such
                // check and always go through the events.
                if (mFillMode == value || !RaiseOnBeforeModify("FillMode", value)) return;
                Modify("FillMode", value);
                mFillMode = value;
                RaiseOnAfterModify("FillMode");
            }
        }
        /// <summary>The fill color; ByLayer/ByBlock fill with the pen of the figure.</summary>
        public vdColor FillColor
        {
            get
            {
                // The getter never returns null. The first read stores a new ByBlock color, so
                // from then on Serialize also writes FillColor.
                if (mFillColor == null) mFillColor = new vdColor(vdColor.ColorType.ByBlock);
                return mFillColor;
            }
            set
            {
                if (!RaiseOnBeforeModify("FillColor", value)) return;
                Modify("FillColor", value);
                mFillColor = value;
                RaiseOnAfterModify("FillColor");
            }
        }
        /// <summary>The color drawn under hatch lines; ByBlock draws no background.</summary>
        public vdColor FillBkColor
        {
            get
            {
                // A ByBlock background, which is also what the getter creates by default, means
                // FillRegion draws no solid layer under the hatch lines.
                if (mFillBkColor == null) mFillBkColor = new vdColor(vdColor.ColorType.ByBlock);
                return mFillBkColor;
            }
            set
            {
                if (!RaiseOnBeforeModify("FillBkColor", value)) return;
                Modify("FillBkColor", value);
                mFillBkColor = value;
                RaiseOnAfterModify("FillBkColor");
            }
        }
        /// <summary>Rotation of the pattern in radians.</summary>
        public double HatchAngle
        {
            get { return mHatchAngle; }
            set
            {
                if (mHatchAngle == value || !RaiseOnBeforeModify("HatchAngle", value)) return;
                Modify("HatchAngle", value);
                mHatchAngle = value;
                RaiseOnAfterModify("HatchAngle");
            }
        }
        public double HatchScale
        {
            get { return mHatchScale; }
            set
            {
                if (mHatchScale == value || !RaiseOnBeforeModify("HatchScale", value)) return;
                Modify("HatchScale", value);
                mHatchScale = value;
                RaiseOnAfterModify("HatchScale");
            }
        }
        /// <summary>The base point of the pattern, in world coordinates (the figures move it with their own matrix).</summary>
        public gPoint HatchOrigin
        {
            get { return mHatchOrigin; }
            set
            {
                if (!RaiseOnBeforeModify("HatchOrigin", value)) return;
                Modify("HatchOrigin", value);
                // A new gPoint is stored instead of the caller's instance, so changing the
                // argument afterwards has no effect. Null resets the origin to a default gPoint.
                mHatchOrigin = value == null ? new gPoint() : new gPoint(value);
                RaiseOnAfterModify("HatchOrigin");
            }
        }
        [TypeConverter(typeof(HatchPatternTypeConverter))]
        public vdHatchPattern HatchPattern
        {
            get { return mHatchPattern; }
            set
            {
                if (!RaiseOnBeforeModify("HatchPattern", value)) return;
                Modify("HatchPattern", value);
                mHatchPattern = value;
                RaiseOnAfterModify("HatchPattern");
            }
        }
        public vdBlock HatchBlock
        {
            get { return mHatchBlock; }
            set
            {
                if (!RaiseOnBeforeModify("HatchBlock", value)) return;
                Modify("HatchBlock", value);
                mHatchBlock = value;
                RaiseOnAfterModify("HatchBlock");
            }
        }
        [TypeConverter(typeof(ImageDefTypeConverter))]
        public vdImageDef HatchImage
        {
            get { return mHatchImage; }
            set
            {
                if (!RaiseOnBeforeModify("HatchImage", value)) return;
                Modify("HatchImage", value);
                mHatchImage = value;
                RaiseOnAfterModify("HatchImage");
            }
        }
        public bool DrawBoundary
        {
            get { return mDrawBoundary; }
            set
            {
                if (mDrawBoundary == value || !RaiseOnBeforeModify("DrawBoundary", value)) return;
                Modify("DrawBoundary", value);
                mDrawBoundary = value;
                RaiseOnAfterModify("DrawBoundary");
            }
        }
        /// <summary>Transparency of a solid fill, 0 opaque to 255 invisible.</summary>
        public byte Solid2dTransparency
        {
            get { return mSolid2dTransparency; }
            set
            {
                if (mSolid2dTransparency == value || !RaiseOnBeforeModify("Solid2dTransparency", value)) return;
                Modify("Solid2dTransparency", value);
                mSolid2dTransparency = value;
                RaiseOnAfterModify("Solid2dTransparency");
            }
        }
        public vdGdiPenStyle.GradientType gradientTypeProp
        {
            get { return mGradientType; }
            set
            {
                if (mGradientType == value || !RaiseOnBeforeModify("gradientTypeProp", value)) return;
                Modify("gradientTypeProp", value);
                mGradientType = value;
                RaiseOnAfterModify("gradientTypeProp");
            }
        }
        public vdColor gradientColor2
        {
            get
            {
                if (mGradientColor2 == null) mGradientColor2 = new vdColor(vdColor.ColorType.ByBlock);
                return mGradientColor2;
            }
            set
            {
                if (!RaiseOnBeforeModify("gradientColor2", value)) return;
                Modify("gradientColor2", value);
                mGradientColor2 = value;
                RaiseOnAfterModify("gradientColor2");
            }
        }
        public double gradientAngle
        {
            get { return mGradientAngle; }
            set
            {
                if (mGradientAngle == value || !RaiseOnBeforeModify("gradientAngle", value)) return;
                Modify("gradientAngle", value);
                mGradientAngle = value;
                RaiseOnAfterModify("gradientAngle");
            }
        }
        public vdRender.HatchingMethod HatchMode
        {
            get { return mHatchMode; }
            set
            {
                if (mHatchMode == value || !RaiseOnBeforeModify("HatchMode", value)) return;
                Modify("HatchMode", value);
                mHatchMode = value;
                RaiseOnAfterModify("HatchMode");
            }
        }
        public double BlockOffsetXdir
        {
            get { return mBlockOffsetXdir; }
            set
            {
                if (mBlockOffsetXdir == value || !RaiseOnBeforeModify("BlockOffsetXdir", value)) return;
                Modify("BlockOffsetXdir", value);
                mBlockOffsetXdir = value;
                RaiseOnAfterModify("BlockOffsetXdir");
            }
        }
        public double BlockOffsetYdir
        {
            get { return mBlockOffsetYdir; }
            set
            {
                if (mBlockOffsetYdir == value || !RaiseOnBeforeModify("BlockOffsetYdir", value)) return;
                Modify("BlockOffsetYdir", value);
                mBlockOffsetYdir = value;
                RaiseOnAfterModify("BlockOffsetYdir");
            }
        }

        /// <summary>
        /// Writes the fields directly, so no modify events fire and no history is recorded. Colors
        /// and the origin get new instances, but the pattern, block and image are shared by
        /// reference with the source. A null source or self-copy changes nothing.
        /// </summary>
        public void CopyFrom(vdHatchProperties from)
        {
            if (from == null || object.ReferenceEquals(from, this)) return;
            mFillMode = from.mFillMode;
            mFillColor = from.mFillColor == null ? null : CloneColor(from.mFillColor);
            mFillBkColor = from.mFillBkColor == null ? null : CloneColor(from.mFillBkColor);
            mHatchAngle = from.mHatchAngle;
            mHatchScale = from.mHatchScale;
            mHatchOrigin = new gPoint(from.mHatchOrigin);
            mHatchPattern = from.mHatchPattern;
            mHatchBlock = from.mHatchBlock;
            mHatchImage = from.mHatchImage;
            mDrawBoundary = from.mDrawBoundary;
            mSolid2dTransparency = from.mSolid2dTransparency;
            mGradientType = from.mGradientType;
            mGradientColor2 = from.mGradientColor2 == null ? null : CloneColor(from.mGradientColor2);
            mGradientAngle = from.mGradientAngle;
            mHatchMode = from.mHatchMode;
            mBlockOffsetXdir = from.mBlockOffsetXdir;
            mBlockOffsetYdir = from.mBlockOffsetYdir;
        }
        static vdColor CloneColor(vdColor c)
        {
            vdColor ret = new vdColor();
            ret.CopyFrom(c);
            return ret;
        }

        /// <summary>Turns and scales the pattern with the figure; the callers move HatchOrigin themselves.</summary>
        public void Transformby(Matrix mat)
        {
            // Maps the origin and a unit vector along the hatch angle through mat and subtracts
            // one from the other, which cancels any translation. The result's direction is the new
            // angle and its length is the scale factor. For example, with angle 0 and a matrix
            // that rotates by 90° and scales by 2, x becomes (0,2), the angle becomes π/2 and
            // HatchScale doubles.
            if (mat == null) return;
            gPoint o = mat.Transform(new gPoint());
            gPoint x = mat.Transform(new gPoint(Math.Cos(mHatchAngle), Math.Sin(mHatchAngle), 0.0));
            double dx = x.x - o.x, dy = x.y - o.y;
            double scale = Math.Sqrt(dx * dx + dy * dy);
            // A matrix that collapses the direction to zero length would give no usable angle, so
            // both values are left unchanged.
            if (scale > 0.0)
            {
                HatchAngle = Math.Atan2(dy, dx);
                HatchScale = mHatchScale * scale;
            }
        }
        /// <summary>Turns (radians) and scales the pattern.</summary>
        public void Transformby(double rotation, double scale)
        {
            // Goes through the public setters, so the modify events and history apply just as they
            // do for a direct assignment.
            HatchAngle = mHatchAngle + rotation;
            HatchScale = mHatchScale * scale;
        }

        public void Update()
        {
            InternalUpdate();
        }
        internal void InternalUpdate()
        {
            if (mHatchImage != null) mHatchImage.Update();
        }

        /// <summary>True when every boundary point lies in the plane z = 0 of the figure (within equality).</summary>
        public bool Is2D(double equality)
        {
            // Samples the boundary with resolution 0 and pixel size 0. A fill with no loops, for
            // example one whose owner is neither a vdPolyhatch nor a vdCurve, counts as 2D.
            foreach (gPoints loop in GetBoundaryLoops(0, 0.0))
                foreach (gPoint p in loop)
                    if (Math.Abs(p.z) > equality) return false;
            return true;
        }

        internal int GetCompareHashCode()
        {
            // Combines only the fill mode, FillColor, angle, scale, the pattern name and
            // DrawBoundary. Two property sets that differ only in other fields, such as the origin
            // or the background color, give equal hashes.
            int hash = 17;
            hash = hash * 23 + mFillMode.GetHashCode();
            hash = hash * 23 + (mFillColor == null ? 0 : mFillColor.ToInt32());
            hash = hash * 23 + mHatchAngle.GetHashCode();
            hash = hash * 23 + mHatchScale.GetHashCode();
            hash = hash * 23 + (mHatchPattern == null ? 0 : mHatchPattern.Name.GetHashCode());
            hash = hash * 23 + mDrawBoundary.GetHashCode();
            return hash;
        }

        #region boundary and filling
        /// <summary>The closed boundaries of the figure that owns these properties, in the coordinates the figure draws its fill in.</summary>
        internal vdArray<gPoints> GetBoundaryLoops(int curveResolution, double pixelSize)
        {
            // Returns empty when the owner is neither a vdPolyhatch nor a vdCurve. Callers treat
            // an empty result as nothing to fill.
            vdArray<gPoints> loops = new vdArray<gPoints>();
            vdPolyhatch ph = Owner as vdPolyhatch;
            if (ph != null)
            {
                foreach (vdCurves curves in ph.PolyCurves)
                {
                    // Deleted curve groups are skipped, and so are samples with fewer than 3
                    // points, since they cannot bound an area.
                    if (curves.Deleted) continue;
                    foreach (vdCurve curve in curves)
                    {
                        gPoints pts = curve.GetSamplePoints(curveResolution, pixelSize);
                        if (pts == null || pts.Count < 3) continue;
                        // The curve's ECS transform is applied to a new gPoints built from the
                        // samples rather than to the collection the curve returned. It brings each
                        // curve into the polyhatch's own coordinates.
                        pts = new gPoints(pts);
                        curve.ECSMatrix.Transform(pts);
                        loops.AddItem(pts);
                    }
                }
                return loops;
            }
            vdCurve owncurve = Owner as vdCurve;
            if (owncurve != null)
            {
                // A single curve that owns its fill gives one loop, already in its own
                // coordinates, so no ECS transform is applied.
                gPoints pts = owncurve.GetSamplePointsThis(curveResolution, pixelSize);
                if (pts != null && pts.Count >= 3) loops.AddItem(pts);
            }
            return loops;
        }

        /// <summary>The filled boundaries in world coordinates.</summary>
        public vdArray<gPoints> GetFilledPolygons(int curveResolution, double pixelSize)
        {
            // The loops come in figure coordinates, and the owner's ECS matrix moves them to world
            // coordinates. Without a figure owner they are returned as they are.
            vdArray<gPoints> loops = GetBoundaryLoops(curveResolution, pixelSize);
            vdFigure fig = Owner as vdFigure;
            vdArray<gPoints> ret = new vdArray<gPoints>();
            foreach (gPoints loop in loops)
            {
                gPoints pts = new gPoints(loop);
                if (fig != null) fig.ECSMatrix.Transform(pts);
                ret.AddItem(pts);
            }
            return ret;
        }

        /// <summary>The filled boundaries as polylines in world coordinates.</summary>
        public vdCurves GetFilledRegions(int curveResolution, double pixelSize)
        {
            vdCurves ret = new vdCurves();
            foreach (gPoints loop in GetFilledPolygons(curveResolution, pixelSize))
            {
                // Each loop becomes one polyline in this object's Document. Holes are separate
                // polylines, not one region.
                vdPolyline pl = new vdPolyline(Document, loop);
                ret.AddItem(pl);
            }
            return ret;
        }

        /// <summary>The pattern lines to draw: the pattern of the fill mode, turned, scaled and moved to the origin.</summary>
        grPatternLines GetDrawPattern(double pixelSize)
        {
            // Only the Pattern mode uses HatchPattern. The hatch-style modes take the document's
            // predefined patterns, and every other mode, or any object without a Document, yields
            // null.
            vdHatchPattern pat = null;
            vdHatchPatterns pats = Document != null ? Document.HatchPatterns : null;
            switch (mFillMode)
            {
                case VdConstFill.VdFillModePattern: pat = mHatchPattern; break;
                case VdConstFill.VdFillModeHatchBDiagonal: if (pats != null) pat = pats.BDiagonal; break;
                case VdConstFill.VdFillModeHatchCross: if (pats != null) pat = pats.Cross; break;
                case VdConstFill.VdFillModeHatchDiagCross: if (pats != null) pat = pats.DiagCross; break;
                case VdConstFill.VdFillModeHatchFDiagonal: if (pats != null) pat = pats.FDiagonal; break;
                case VdConstFill.VdFillModeHatchHorizontal: if (pats != null) pat = pats.Horizontal; break;
                case VdConstFill.VdFillModeHatchVertical: if (pats != null) pat = pats.Vertical; break;
                case VdConstFill.VdFillModeSingleHatch: if (pats != null) pat = pats.Single; break;
                case VdConstFill.VdFillModeDoubleHatch: if (pats != null) pat = pats.Double; break;
            }
            if (pat == null) return null;
            // The shared pattern is copied into work before it is turned, scaled and moved, so the
            // pattern table entry itself is left unchanged.
            vdHatchPattern work = new vdHatchPattern();
            work.CopyFrom(pat);
            // A pattern for which IsByDpiy is true is scaled by the pixel size instead of
            // HatchScale. A pixel size of 0, as Explode passes, falls back to a scale of 1.
            if (work.IsByDpiy())
                work.Transform(mHatchAngle, pixelSize > 0.0 ? pixelSize : 1.0);
            else
                work.Transform(mHatchAngle, mHatchScale);
            Matrix move = new Matrix();
            vdFigure owner = Owner as vdFigure;
            // The lines are built in the figure's coordinates, like the loops, so the world origin
            // is brought into that frame with the inverse ECS matrix.
            move.TranslateMatrix(owner != null ? owner.ECSMatrix.GetInvertion().Transform(mHatchOrigin) : mHatchOrigin);
            work.Transform(move);
            return work.PatternLines;
        }

        /// <summary>The parts of the line p + t*dir inside the loops (even-odd), as pairs of t.</summary>
        static List<double> InsideIntervals(vdArray<gPoints> loops, gPoint p, gPoint dir)
        {
            // Solves p + t·dir = a + u·(b − a) for every edge by Cramer's rule. Edges parallel to
            // the line make den almost zero and are skipped. For the square (0,0)–(10,10), p =
            // (−5,5) and dir = (1,0), the crossings are t = 5 and t = 15, which gives the one
            // inside span from 5 to 15.
            List<double> ts = new List<double>();
            foreach (gPoints loop in loops)
            {
                int n = loop.Count;
                for (int i = 0; i < n; i++)
                {
                    gPoint a = loop[i], b = loop[(i + 1) % n];
                    double ex = b.x - a.x, ey = b.y - a.y;
                    double den = dir.x * ey - dir.y * ex;
                    if (Math.Abs(den) < 1e-12) continue;
                    double wx = a.x - p.x, wy = a.y - p.y;
                    double t = (wx * ey - wy * ex) / den;
                    double u = (wx * dir.y - wy * dir.x) / den;
                    // half open so a line through a vertex counts once
                    if (u >= 0.0 && u < 1.0) ts.Add(t);
                }
            }
            // Once sorted, consecutive pairs of crossings bound the inside spans under the
            // even-odd rule, so holes are excluded. An odd count, left by a loop that is not
            // closed or by rounding, has its last value dropped so the pairs stay aligned.
            ts.Sort();
            if (ts.Count % 2 == 1) ts.RemoveAt(ts.Count - 1);
            return ts;
        }

        /// <summary>The hatch line segments that fill the loops.</summary>
        internal List<gPoint[]> GetHatchSegments(vdArray<gPoints> loops, grPatternLines lines)
        {
            // Each pattern line stands for an infinite family of parallel lines, each Offset
            // apart. Only the members that cross the bounding box of the loops are clipped and, if
            // the line has dashes, split into dashes.
            List<gPoint[]> segs = new List<gPoint[]>();
            Box box = new Box();
            foreach (gPoints loop in loops)
                foreach (gPoint pt in loop) box.AddPoint(pt);
            if (box.IsEmpty) return segs;
            foreach (grPatternLine line in lines)
            {
                gPoint dir = new gPoint(Math.Cos(line.Angle), Math.Sin(line.Angle), 0.0);
                gPoint nor = new gPoint(-dir.y, dir.x, 0.0);
                gPoint step = new gPoint(line.Offset.x, line.Offset.y, 0.0);
                // The spacing between neighbouring parallel lines, measured along the normal. An
                // offset that runs along the line itself gives zero spacing, and that pattern line
                // is skipped.
                double across = step.x * nor.x + step.y * nor.y;
                if (Math.Abs(across) < 1e-9) continue;
                // range of line indexes that cross the box
                double kmin = double.MaxValue, kmax = double.MinValue;
                // Projecting the four box corners on the normal gives the range of indexes k whose
                // lines can touch the box.
                foreach (gPoint c in new gPoint[] { box.Min, box.Max, new gPoint(box.Min.x, box.Max.y), new gPoint(box.Max.x, box.Min.y) })
                {
                    double k = ((c.x - line.Origin.x) * nor.x + (c.y - line.Origin.y) * nor.y) / across;
                    kmin = Math.Min(kmin, k); kmax = Math.Max(kmax, k);
                }
                // More than 20000 parallel lines across the box are not drawn at all.
                if (kmax - kmin > 20000) continue; // too dense to draw
                double dashLen = 0.0;
                foreach (double d in line.Dashes) dashLen += Math.Abs(d);
                for (long k = (long)Math.Floor(kmin); k <= (long)Math.Ceiling(kmax); k++)
                {
                    gPoint o = new gPoint(line.Origin.x + step.x * k, line.Origin.y + step.y * k, 0.0);
                    List<double> ts = InsideIntervals(loops, o, dir);
                    for (int i = 0; i + 1 < ts.Count; i += 2)
                    {
                        double t0 = ts[i], t1 = ts[i + 1];
                        // A line with no dashes, or whose dashes add up to zero length, is drawn
                        // as one solid segment over each inside span.
                        if (line.Dashes.Count == 0 || dashLen <= 0.0)
                        {
                            segs.Add(new gPoint[] { At(o, dir, t0), At(o, dir, t1) });
                            continue;
                        }
                        // Spans more than 10000 dash periods long are skipped entirely.
                        if ((t1 - t0) / dashLen > 10000) continue;
                        // The dash cycle starts at a whole multiple of the period at or below t0,
                        // so the dashes keep the same phase on every span of the line. With dashes
                        // [5, −5] (period 10) and a span from 12 to 31, the cycle starts at 10 and
                        // draws 12–15, 20–25 and 30–31.
                        double t = Math.Floor(t0 / dashLen) * dashLen;
                        while (t < t1)
                        {
                            foreach (double d in line.Dashes)
                            {
                                double a = t, b = t + Math.Abs(d);
                                // Non-negative entries are drawn as dashes, clipped to the span; a
                                // zero entry gives a zero-length segment. Negative entries are
                                // gaps and only advance t.
                                if (d >= 0.0 && b >= t0 && a <= t1)
                                    segs.Add(new gPoint[] { At(o, dir, Math.Max(a, t0)), At(o, dir, Math.Min(b, t1)) });
                                t = b;
                            }
                        }
                    }
                }
            }
            return segs;
        }
        static gPoint At(gPoint o, gPoint dir, double t)
        {
            // Keeps the z of o, which is always 0 here, so every segment lies in the plane z = 0
            // of the figure.
            return new gPoint(o.x + dir.x * t, o.y + dir.y * t, o.z);
        }

        /// <summary>Draws the fill of the owner figure; called with the figure's ECS matrix pushed.</summary>
        internal vdRender.DrawStatus FillRegion(vdRender render)
        {
            // The loops are sampled at the render's pixel size, so the detail of curved boundaries
            // follows the zoom.
            if (mFillMode == VdConstFill.VdFillModeNone) return render.StatusDraw;
            vdArray<gPoints> loops = GetBoundaryLoops(0, render.PixelSize);
            if (loops.Count == 0) return render.StatusDraw;
            // Drawing calls are attributed to the owner figure when there is one, otherwise to
            // this object.
            object sender = Owner != null ? (object)Owner : this;
            switch (mFillMode)
            {
                case VdConstFill.VdFillModeSolid:
                    {
                        vdGdiPenStyle pen = FillPen(render, FillColor);
                        if (mGradientType != vdGdiPenStyle.GradientType.NoGradient)
                        {
                            pen.gradientTypeProp = mGradientType;
                            // A ByBlock or ByLayer second gradient color takes the pen color, so
                            // the gradient then runs into the fill pen's own color.
                            pen.gradientColor2 = gradientColor2.ByBlock || gradientColor2.ByLayer ? pen.color : gradientColor2.SystemColor;
                            pen.gradientAngle = mGradientAngle;
                        }
                        if (mSolid2dTransparency != 0)
                            pen.AlphaBlending = (byte)(255 - mSolid2dTransparency);
                        render.PushPenstyle(pen);
                        // Several loops are merged by EvenOddLoops into one complex polygon, so
                        // inner loops become holes. A single loop is drawn as a normal polygon.
                        if (loops.Count > 1)
                            render.DrawSolidPolygon(sender, MiviTro.DrawElements.grHatch.EvenOddLoops(loops), vdRender.PolygonType.Complex);
                        else
                            render.DrawSolidPolygon(sender, loops[0], vdRender.PolygonType.polygonNormal);
                        render.PopPenstyle();
                        break;
                    }
                case VdConstFill.VdFillModeImage:
                    // Each loop is drawn with the image separately, using the hatch angle and
                    // scale. Nothing is drawn when no valid image is set.
                    if (mHatchImage != null && mHatchImage.Image.IsValid())
                        foreach (gPoints loop in loops)
                            render.DrawImagePolygon(sender, mHatchImage.Image, mHatchAngle, mHatchScale, loop);
                    break;
                case VdConstFill.VdFillModeHatchBlock:
                    DrawBlockFill(render, loops);
                    break;
                default:
                    {
                        // An explicit background color is drawn as a solid under the hatch lines.
                        // ByBlock and ByLayer backgrounds draw nothing.
                        if (!FillBkColor.ByBlock && !FillBkColor.ByLayer)
                        {
                            render.PushPenstyle(FillPen(render, FillBkColor));
                            foreach (gPoints loop in loops)
                                render.DrawSolidPolygon(sender, loop, vdRender.PolygonType.polygonNormal);
                            render.PopPenstyle();
                        }
                        grPatternLines lines = GetDrawPattern(render.PixelSize);
                        // A null pattern means the mode has no pattern or the object has no
                        // Document. In that case only the background, if any, is drawn.
                        if (lines == null) break;
                        // A pattern with no lines fills the loops solid with FillColor instead of
                        // drawing hatch lines.
                        if (lines.Count == 0)
                        {
                            render.PushPenstyle(FillPen(render, FillColor));
                            foreach (gPoints loop in loops)
                                render.DrawSolidPolygon(sender, loop, vdRender.PolygonType.polygonNormal);
                            render.PopPenstyle();
                            break;
                        }
                        render.PushPenstyle(FillPen(render, FillColor));
                        foreach (gPoint[] seg in GetHatchSegments(loops, lines))
                            render.DrawLine(sender, seg[0], seg[1]);
                        render.PopPenstyle();
                        break;
                    }
            }
            return render.StatusDraw;
        }
        /// <summary>True when pt lies inside the loops (even-odd).</summary>
        static bool InsideLoops(vdArray<gPoints> loops, gPoint pt)
        {
            // Casts a ray from pt towards +x and flips inside at each edge it crosses, over all
            // loops together, so a point inside a hole counts as outside. The first test ensures
            // a.y ≠ b.y before the division runs.
            bool inside = false;
            foreach (gPoints loop in loops)
            {
                int n = loop.Count;
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    gPoint a = loop[i], b = loop[j];
                    if ((a.y > pt.y) != (b.y > pt.y) && pt.x < (b.x - a.x) * (pt.y - a.y) / (b.y - a.y) + a.x)
                        inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Repeats HatchBlock over the area: a grid BlockOffsetXdir by BlockOffsetYdir (times HatchScale) turned by HatchAngle
        /// through HatchOrigin; each block whose base point lies inside the boundary is drawn.
        /// </summary>
        void DrawBlockFill(vdRender render, vdArray<gPoints> loops)
        {
            // A missing or empty block draws nothing, and so does a cell size of zero.
            if (mHatchBlock == null || mHatchBlock.Entities.Count == 0) return;
            double dx = Math.Abs(mBlockOffsetXdir * mHatchScale), dy = Math.Abs(mBlockOffsetYdir * mHatchScale);
            if (dx <= 0.0 || dy <= 0.0) return;
            double c = Math.Cos(mHatchAngle), sn = Math.Sin(mHatchAngle);
            Box box = new Box();
            foreach (gPoints loop in loops)
                foreach (gPoint p in loop)
                {
                    // the boundary in the grid's own (unturned) frame
                    double x = p.x - mHatchOrigin.x, y = p.y - mHatchOrigin.y;
                    // Each boundary point is moved by −HatchOrigin and turned by −HatchAngle, so
                    // the bounding box and the cell indexes can be worked out on a grid that is
                    // not rotated.
                    box.AddPoint(new gPoint(x * c + y * sn, -x * sn + y * c, 0.0));
                }
            if (box.IsEmpty) return;
            // With dx = 2 and a box running from x = −1 to 5, the columns run from i = −1 to 3.
            // Extra cells at the edges are culled by the inside test.
            long i0 = (long)Math.Floor(box.Min.x / dx), i1 = (long)Math.Ceiling(box.Max.x / dx);
            long j0 = (long)Math.Floor(box.Min.y / dy), j1 = (long)Math.Ceiling(box.Max.y / dy);
            // When more than 10000 cells would be needed, no blocks are drawn at all.
            if ((i1 - i0 + 1) * (j1 - j0 + 1) > 10000) return;
            for (long i = i0; i <= i1; i++)
                for (long j = j0; j <= j1; j++)
                {
                    double gx = i * dx, gy = j * dy;
                    // The cell corner is turned back by +HatchAngle and moved by HatchOrigin into
                    // figure coordinates. A block is drawn only when this base point lies inside
                    // the loops, so blocks can stick out over the boundary.
                    gPoint at = new gPoint(mHatchOrigin.x + gx * c - gy * sn, mHatchOrigin.y + gx * sn + gy * c, 0.0);
                    if (!InsideLoops(loops, at)) continue;
                    Matrix m = new Matrix();
                    // The order matters: the block's origin is moved to zero, then the block is
                    // scaled, then rotated, and then placed at the cell, so it turns about its own
                    // base point.
                    m.TranslateMatrix(-mHatchBlock.Origin.x, -mHatchBlock.Origin.y, -mHatchBlock.Origin.z);
                    m.ScaleMatrix(mHatchScale, mHatchScale, mHatchScale);
                    m.RotateZMatrix(mHatchAngle);
                    m.TranslateMatrix(at.x, at.y, 0.0);
                    render.PushMatrix(m);
                    foreach (vdFigure fig in mHatchBlock.Entities)
                        if (fig != null && fig.IsVisible()) fig.Draw(render);
                    render.PopMatrix();
                    // Stops placing blocks as soon as the render reports Break.
                    if (render.StatusDraw == vdRender.DrawStatus.Break) return;
                }
        }

        /// <summary>The current pen with the given color; ByLayer and ByBlock keep the pen color of the figure.</summary>
        static vdGdiPenStyle FillPen(vdRender render, vdColor color)
        {
            // The pen starts as a copy of the render's current pen, with a solid line type. Only
            // an explicit color replaces the pen color.
            vdGdiPenStyle pen = new vdGdiPenStyle();
            pen.CopyFrom(render.PenStyle);
            pen.LineType = MiviTro.Render.LineType.Solid;
            if (color != null && !color.ByBlock && !color.ByLayer)
                pen.color = color.SystemColor;
            return pen;
        }

        /// <summary>The fill as figures: solid fills as polylines filled solid, hatches as lines, added to ents in world coordinates.</summary>
        internal void Explode(Matrix ecs, vdEntities ents)
        {
            // The loops are sampled at pixel size 0 and are in figure coordinates, and ecs then
            // maps each point to world coordinates.
            if (mFillMode == VdConstFill.VdFillModeNone || ents == null) return;
            vdArray<gPoints> loops = GetBoundaryLoops(0, 0.0);
            // Solid, image and block fills become one polyline per loop, each carrying its own
            // copy of these settings with the boundary switched off, so the polyline draws only
            // its fill.
            if (mFillMode == VdConstFill.VdFillModeSolid || mFillMode == VdConstFill.VdFillModeImage || mFillMode == VdConstFill.VdFillModeHatchBlock)
            {
                foreach (gPoints loop in loops)
                {
                    gPoints pts = new gPoints(loop);
                    if (ecs != null) ecs.Transform(pts);
                    vdPolyline pl = new vdPolyline(Document, pts);
                    vdHatchProperties hp = new vdHatchProperties();
                    hp.CopyFrom(this);
                    hp.DrawBoundary = false;
                    pl.HatchProperties = hp;
                    ents.AddItem(pl);
                }
                return;
            }
            // Pattern fills become two-point polylines, one for each clipped dash or span. Modes
            // with no pattern add nothing.
            grPatternLines lines = GetDrawPattern(0.0);
            if (lines == null) return;
            foreach (gPoint[] seg in GetHatchSegments(loops, lines))
            {
                gPoints pts = new gPoints();
                pts.Add(seg[0]);
                pts.Add(seg[1]);
                if (ecs != null) ecs.Transform(pts);
                vdPolyline pl = new vdPolyline(Document, pts);
                // A ByBlock fill color leaves the polyline's pen color as it is. Any other color,
                // including ByLayer, is given to the polyline as a new vdColor.
                if (!FillColor.ByBlock) pl.PenColor = CloneColor(FillColor);
                ents.AddItem(pl);
            }
        }
        public vdEntities Explode()
        {
            vdEntities ents = new vdEntities();
            vdFigure fig = Owner as vdFigure;
            // Without a figure owner no transform is applied, so the result stays in the loops'
            // own coordinates.
            Explode(fig != null ? fig.ECSMatrix : null, ents);
            return ents;
        }
        #endregion

        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            // The base class and each referenced table object can set IsObjectFound, and the
            // search stops at the first hit. The pattern is checked first, then the image, then
            // the block.
            if (args.IsObjectFound) return;
            if (mHatchPattern != null) { args.AddItem(mHatchPattern); mHatchPattern.GetTableDependecies(args); if (args.IsObjectFound) return; }
            if (mHatchImage != null) { args.AddItem(mHatchImage); mHatchImage.GetTableDependecies(args); if (args.IsObjectFound) return; }
            if (mHatchBlock != null) { args.AddItem(mHatchBlock); mHatchBlock.GetTableDependecies(args); }
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // FillMode and HatchOrigin are always written. Every other value is written only when
            // it differs from its field initializer, because DeSerialize leaves a field that is
            // not read at that initial value. A default changed in one place and not the other
            // would change how files load.
            serializer.Serialize(mFillMode, "FillMode");
            if (mFillColor != null) serializer.Serialize(mFillColor, "FillColor");
            if (mFillBkColor != null) serializer.Serialize(mFillBkColor, "FillBkColor");
            if (mHatchAngle != 0.0) serializer.Serialize(mHatchAngle, "HatchAngle");
            if (mHatchScale != 1.0) serializer.Serialize(mHatchScale, "HatchScale");
            serializer.Serialize(mHatchOrigin, "HatchOrigin");
            if (mHatchPattern != null) serializer.Serialize(mHatchPattern, "HatchPattern");
            if (mHatchBlock != null) serializer.Serialize(mHatchBlock, "HatchBlock");
            if (mHatchImage != null) serializer.Serialize(mHatchImage, "HatchImage");
            if (!mDrawBoundary) serializer.Serialize(mDrawBoundary, "DrawBoundary");
            if (mSolid2dTransparency != 0) serializer.Serialize(mSolid2dTransparency, "Solid2dTransparency");
            if (mGradientType != vdGdiPenStyle.GradientType.NoGradient) serializer.Serialize(mGradientType, "gradientTypeProp");
            if (mGradientColor2 != null) serializer.Serialize(mGradientColor2, "gradientColor2");
            if (mGradientAngle != 0.0) serializer.Serialize(mGradientAngle, "gradientAngle");
            if (mHatchMode != vdRender.HatchingMethod.Normal) serializer.Serialize(mHatchMode, "HatchMode");
            if (mBlockOffsetXdir != 1.0) serializer.Serialize(mBlockOffsetXdir, "BlockOffsetXdir");
            if (mBlockOffsetYdir != 1.0) serializer.Serialize(mBlockOffsetYdir, "BlockOffsetYdir");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base class gets the first chance at each field. Colors, the origin and value
            // types are cast directly, so a value of the wrong type throws, while table objects
            // read with as become null. Unknown names return false so that the caller can handle
            // them.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "FillMode": mFillMode = (VdConstFill)value; break;
                case "FillColor": mFillColor = (vdColor)value; break;
                case "FillBkColor": mFillBkColor = (vdColor)value; break;
                case "HatchAngle": mHatchAngle = (double)value; break;
                case "HatchScale": mHatchScale = (double)value; break;
                case "HatchOrigin": mHatchOrigin = (gPoint)value; break;
                case "HatchPattern": mHatchPattern = value as vdHatchPattern; break;
                case "HatchBlock": mHatchBlock = value as vdBlock; break;
                case "HatchImage": mHatchImage = value as vdImageDef; break;
                case "DrawBoundary": mDrawBoundary = (bool)value; break;
                case "Solid2dTransparency": mSolid2dTransparency = (byte)value; break;
                case "gradientTypeProp": mGradientType = (vdGdiPenStyle.GradientType)value; break;
                case "gradientColor2": mGradientColor2 = (vdColor)value; break;
                case "gradientAngle": mGradientAngle = (double)value; break;
                case "HatchMode": mHatchMode = (vdRender.HatchingMethod)value; break;
                case "BlockOffsetXdir": mBlockOffsetXdir = (double)value; break;
                case "BlockOffsetYdir": mBlockOffsetYdir = (double)value; break;
                default: return false;
            }
            return true;
        }
    }
}

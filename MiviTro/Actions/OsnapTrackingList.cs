/*
 * Keeps a list of acquired snap points for snap tracking. It turns them, together with segment
 * extensions and a locked extension, into virtual snap points that lie on tracking lines.
 * UpdateActionOsnap runs the per-update sequence: it empties the list when the document's
 * OsnapTrack flag is off, lets UpdateOsnapTrackingList acquire or toggle the point under the
 * cursor, then asks FindOsnapInTrackingList for a tracking result and keeps it in mActiveOsnap.
 * State travels in CustomData: OsnapTrackingCustomData on list entries (shown and hover flags) and
 * OsnapPointTrackData on results (intersection plus one or two OsnapDistance paths). DrawOsnap and
 * DrawAllSelectedCross render that state, and DrawOsnap also returns a text label for the result.
 */
using System;
using System.Collections.Generic;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Generics;
using MiviTro.Serialize;

namespace MiviTro.Actions
{
    /// <summary>
    /// A list of acquired tracking points built on OsnapPoints. It passes a comparer that reports 0
    /// for two points with the same default position. Each entry it registers itself carries an
    /// OsnapTrackingCustomData in CustomData, which records whether the point is shown and whether
    /// the cursor is still on it.
    /// </summary>
    class OsnapTrackingList : OsnapPoints
    {
        /// <summary>
        /// The last result of UpdateActionOsnap. It is reset to null at the start of every update
        /// and set again only when the search returns a point whose CustomData is
        /// OsnapPointTrackData, so it is null whenever no tracking line currently applies.
        /// </summary>
        OsnapPoint mActiveOsnap;
        /// <summary>
        /// maxitems is forwarded to the base list together with the tracking comparer. The other
        /// base arguments are fixed at null and zero.
        /// </summary>
        public OsnapTrackingList(int maxitems)
            : base(null, maxitems, 0, 0, new OsnapTrackingComparer())
        { }

        /// <summary>
        /// Acquires or toggles the snap point under the cursor. The first hover over a new point
        /// adds it to the list as shown. A later, separate hover over a hidden point shows it
        /// again, and one over a shown point hides it, but hiding happens only when canremoveitems
        /// is true. A point seen outside the pick rectangle is registered hidden. Nothing changes
        /// when the owner has no document or tracking is off.
        /// </summary>
        public void UpdateOsnapTrackingList(OsnapPoint mOsnapView, BaseAction action, bool canremoveitems = true)
        {
            IHasDocument ihasdoc = action.Owner as IHasDocument;

            if (ihasdoc == null)
                return;

            if ((ihasdoc.DocProperties.OsnapTrack & OsnapTrackFlag.ON) != OsnapTrackFlag.ON)
                return;

            // Clears the hover flag on every entry other than the current one. A point the cursor
            // has left can then be toggled again on its next hover. With a null mOsnapView, all
            // entries are cleared and the method returns just below.
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i] != mOsnapView)
                {
                    if (this[i].CustomData is OsnapTrackingCustomData)
                        ((OsnapTrackingCustomData)this[i].CustomData).istrackactive = false;
                }
            }

            if (mOsnapView == null)
                return;
            vdRender render = action.Render;
            System.Drawing.Rectangle currect = action.GetMousePickRectangle();


            OsnapTrackingCustomData data = null;
            if (mOsnapView.CustomData is OsnapTrackingCustomData)
                data = mOsnapView.CustomData as OsnapTrackingCustomData;

            // Only these seven modes can be acquired. Extension, Custom and None points pass
            // through untouched, so virtual tracking results are never added to the list.
            if ((mOsnapView.Mode & (OsnapMode.EndPoint | OsnapMode.MidPoint | OsnapMode.Center | OsnapMode.Insertion | OsnapMode.Node | OsnapMode.Nearest | OsnapMode.Intersection)) != OsnapMode.None)
            {
                // The world position is projected to GDI pixels so it can be tested against the
                // mouse pick rectangle, which is in screen coordinates.
                System.Drawing.Point p = render.World2Pixelmatrix.Transform2GDIPoint(mOsnapView.GetPosition(OsnapPoint.PointCoordSystem.Default));
                if (currect.Contains(p))
                {
                    if (data != null)
                    {
                        // The point was already handled during this hover. Returning keeps the
                        // toggle from flipping on every mouse move while the cursor stays inside
                        // the rectangle.
                        if (data.istrackactive)
                            return;
                        //in this case we are in hover mode
                        if (canremoveitems || !data.trackshow)
                        {
                            // Toggles visibility and marks the hover as handled. When
                            // canremoveitems is false, a point that is already shown fails the
                            // test and stays shown. Only the hidden-to-shown change is allowed
                            // then.
                            data.trackshow = !data.trackshow;
                            data.istrackactive = true;
                        }
                        return;

                    }
                    else
                    { //ok new data start a new trace list.

                        // First sighting under the cursor. The data object is attached to the
                        // incoming point, a world copy is added to the list, and both flags start
                        // true, so the point is visible right away and will not toggle again until
                        // the cursor leaves.
                        data = new OsnapTrackingCustomData();
                        mOsnapView.CustomData = data;
                        this.AddItem(mOsnapView.AsWorldOsnap());
                        data.istrackactive = true;
                        data.trackshow = true;
                        return;
                    }
                }
                else
                {
                    // The cursor is not on this point, so its hover flag is cleared. That makes
                    // the next entry into the pick rectangle count as a fresh hover.
                    if (data != null)
                        data.istrackactive = false;
                    else
                    { //ok new data start a new trace list.

                        // An unseen point outside the rectangle is still listed, but trackshow
                        // keeps its default false. It draws no cross and yields no polar tracking
                        // line until a hover shows it.
                        data = new OsnapTrackingCustomData();
                        mOsnapView.CustomData = data;
                        this.AddItem(mOsnapView.AsWorldOsnap());
                        data.istrackactive = false;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the snapped polar angle from refpoint toward curpoint, or -1 when no snap
        /// applies. The tolerance is the angle that 16 pixels subtend at the current distance.
        /// Example with a 90 degree step, baseangle 0, pixSize 0.01 and distance 10: rad =
        /// atan(0.016) ≈ 0.016. A raw angle of 0.0087 snaps down to 0, 1.5621 snaps up to π/2, and
        /// 0.785 returns -1.
        /// </summary>
        static double FindPolarTrackAngle(gPoint refpoint, gPoint curpoint, double baseangle, double pixSize, double _ActivePolarTrackAngle)
        {
            // Points at different elevations are never tracked. The -1 sentinel is what callers
            // test with angle >= 0.
            if (!Globals.AreEqualLength(refpoint.z, curpoint.z)) return -1;

            double angle = Globals.GetAngle(refpoint, curpoint);
            double dist = refpoint.Distance2D(curpoint);

            // When the cursor is within five pixel sizes of the reference point, the direction is
            // unstable. The method then falls through to -1.
            if (!Globals.AreEqual(dist, 0, pixSize * 5.0))
            {
                double rad = Math.Atan(16.0 * pixSize / dist);
                bool canSnap = false;
                // The remainder of the angle, relative to baseangle, within one polar step. A
                // small remainder means the angle is just past a multiple of the step; a remainder
                // close to the step means it is just short of the next multiple.
                double ang1 = Globals.FixAngle(angle - baseangle) % _ActivePolarTrackAngle;

                if (ang1 < rad)
                {
                    angle -= ang1;
                    canSnap = true;
                }
                else
                    if (_ActivePolarTrackAngle - ang1 < rad)
                    {
                        angle += (_ActivePolarTrackAngle - ang1);
                        canSnap = true;
                    }
                if (canSnap)
                {
                    return Globals.FixAngle(angle);
                }
            }
            return -1;
        }
        /// <summary>
        /// Gives the direction used to project a point onto the locked extension. For a line it is
        /// the line's world direction turned 90 degrees, and viewdir is the matching perpendicular
        /// measured on screen and carried back to world space. For an arc it is the radial
        /// direction from the centre to fromworldpt, and viewdir stays null. Any other object
        /// leaves angle 0 and viewdir null.
        /// </summary>
        static void getProjectionAngleFromExtensionOsnap(OsnapPoint osnap, gPoint fromworldpt, BaseAction action, out double angle, out Vector viewdir)
        {
            angle = 0;
            viewdir = null;
            if (osnap.ObjectSnap is ISegment)
            {
                ISegment seg = osnap.ObjectSnap as ISegment;
                if (seg is ILineSegment)
                {
                    ILineSegment line = (seg as ILineSegment);
                    // The endpoints are taken out of the segment's ECS and placed in world space
                    // by combining the inverted ECS matrix with the snap's Object2World matrix.
                    Matrix mat = line.ECSMatrix.GetInvertion();
                    Matrix matfix = mat * osnap.Object2World;
                    gPoint p1 = matfix.Transform(line.StartPoint);
                    gPoint p2 = matfix.Transform(line.EndPoint);
                    // The endpoints are also projected through the render's current matrix, so the
                    // perpendicular is computed as seen on screen rather than in the world XY
                    // plane.
                    gPoint p3 = action.Render.CurrentMatrix.Transform(p1);
                    gPoint p4 = action.Render.CurrentMatrix.Transform(p2);
                    viewdir = new Vector(p3.GetAngle(p4) + Math.PI / 2);
                    action.Render.View2Worldmatrix.TransformVector(viewdir, true);
                    angle = p1.GetAngle(p2) + Math.PI / 2;
                }
                else if (seg is IArcSegment)
                {
                    IArcSegment arc = seg as IArcSegment;
                    Matrix mat = arc.ECSMatrix.GetInvertion();
                    Matrix matfix = mat * osnap.Object2World;
                    gPoint p1 = matfix.Transform(arc.Center);
                    angle = p1.GetAngle(fromworldpt);
                }
            }
            angle = Globals.FixAngle(angle, Globals.DefaultAngularEquality, true);
        }
        /// <summary>
        /// Builds the extension path of a segment snap and reports in d how far fromworldpt is from
        /// it. For a line, the path runs through the snap position in the segment direction. For an
        /// arc, the path is the full circle, and d is the radial gap: centre (0,0), r 5 and point
        /// (0,7) give d = 2. Null is returned, with d = 0, for non-segments and for arcs whose
        /// plane is not parallel to XY.
        /// </summary>
        static OsnapDistance getOsnapExtensionDistance(OsnapPoint osnap, gPoint fromworldpt, out double d)
        {
            d = 0;

            ISegment seg = osnap.ObjectSnap as ISegment;
            if (seg != null)
            {
                gPoint basePt = osnap.GetPosition(OsnapPoint.PointCoordSystem.Default);
                if (seg is ILineSegment)
                {
                    ILineSegment line = (seg as ILineSegment);
                    gPoint p1 = osnap.Object2World.Transform(line.StartPoint);
                    gPoint p2 = osnap.Object2World.Transform(line.EndPoint);
                    double angle = p1.GetAngle(p2);
                    gPoint pbx = basePt.Polar(angle, 1);
                    // The distance from fromworldpt to the line through basePt in the segment
                    // direction. The second point is one unit along that direction.
                    d = Globals.distPointFromLine(fromworldpt, basePt, pbx, false);
                    return new OsnapDistance()
                    {
                        op = osnap,
                        basePtWorld = basePt,
                        sangle = Globals.FixAngle(angle, Globals.DefaultAngularEquality, true),
                        isExtension = true,
                        extlinedir = new Vector(p1, p2)
                    };
                }
                else
                    if (Globals.AreEqual(osnap.Object2World.Zdir.x, 0, Globals.DefaultVectorEquality) &&
                        Globals.AreEqual(osnap.Object2World.Zdir.y, 0, Globals.DefaultVectorEquality))
                {
                    if (seg is IArcSegment)
                    {
                        IArcSegment arc = (seg as IArcSegment);
                        Matrix mat = arc.ECSMatrix.GetInvertion();
                        Matrix matfix = mat * osnap.Object2World;
                        Vector v1 = new Vector(arc.StartAngle);
                        Vector v2 = new Vector(arc.EndAngle);
                        // The radius is carried as a vector so that any scale in the combined
                        // matrix is reflected in the world radius, taken below as its length.
                        Vector v3 = new Vector(arc.Radius, 0, 0);
                        matfix.TransformVector(v1, false);
                        matfix.TransformVector(v2, false);
                        matfix.TransformVector(v3, false);
                        gPoint p1 = matfix.Transform(arc.Center);
                        double r = v3.Length;
                        double a1 = v1.Angle2DDirection();
                        double a2 = v2.Angle2DDirection();
                        d = Math.Abs(p1.Distance3D(fromworldpt) - r);
                        return new OsnapDistance()
                        {
                            op = osnap,
                            basePtWorld = p1,
                            sangle = Globals.FixAngle(a1, Globals.DefaultAngularEquality, true),
                            eangle = Globals.FixAngle(a2, Globals.DefaultAngularEquality, true),
                            radius = r,
                            isExtension = true
                        };
                    }
                }
            }
            return null;
        }

        gPoint getProjectionPointonZ(gPoint pt, double z, BaseAction action)
        {
            Vector viewdir = action.Render.View2Worldmatrix.Zdir;
            if (!Globals.AreEqual(viewdir.z, 0, Globals.DefaultLinearEquality))
            {
                double znewdef = z;
                double t = ((znewdef - action.MouseLocation.z) / viewdir.z);
                pt.x = (t * viewdir.x + pt.x);
                pt.y = (t * viewdir.y + pt.y);
                pt.z = znewdef;
            }
            return pt;
        }
        /// <summary>
        /// Turns the current snap into a tracking result when the cursor lies on a tracking path.
        /// Candidate paths are collected with distance keys: polar rays from shown list entries,
        /// the extension of an Extension snap, and the locked extension with its perpendicular or
        /// rubber-band line. The first path is then intersected with the others, or the cursor is
        /// projected onto it. A hit is returned as a Custom OsnapPoint carrying
        /// OsnapPointTrackData. With no hit, the incoming snap (or its list twin) is returned.
        /// </summary>
        public OsnapPoint FindOsnapInTrackingList(OsnapPoint osnap, BaseAction action)
        {
            // Ortho or polar mode with a reference point replaces the perpendicular projection by
            // the rubber-band line from the reference point through the cursor.
            bool withProjAngle = (action.IsOrthoPointFixed || action.IsPolarTrackOn) && action.ReferencePoint != null;
                

            if (this.Count == 0 && action.LockOsnapExtension == null) return osnap;

            OsnapTrackingCustomData data = null;

            if (osnap != null && osnap.CustomData is OsnapTrackingCustomData)
                data = osnap.CustomData as OsnapTrackingCustomData;

            System.Drawing.Rectangle currect = action.GetMousePickRectangle();

            // A real snap whose marker is inside the pick rectangle wins over tracking. This
            // applies only while no extension is locked.
            if (osnap != null)
            {
                if (osnap.Mode != OsnapMode.Extension)
                {
                    if (action.LockOsnapExtension == null)
                    {
                        System.Drawing.Point basePt = action.Render.World2Pixelmatrix.Transform2GDIPoint(osnap.GetPosition(OsnapPoint.PointCoordSystem.Default));
                        if (currect.Contains(basePt))
                            return osnap;
                    }
                }
                // Swaps in the list entry equal to the snap, so the instance whose CustomData the
                // list manages is the one used and returned.
                for (int i = 0; i < this.Count; i++)
                {
                    OsnapPoint traceOsnap = this[i];
                    if (osnap.Equals(traceOsnap))
                    {
                        osnap = traceOsnap;
                        break;
                    }
                }
            }
            IHasDocument ihasdoc = action.Owner as IHasDocument;

            // The polar step defaults to π/2 (90 degrees) when no document properties are
            // available.
            double anglemultiply = Math.PI / 2;
            if (ihasdoc != null)
                anglemultiply = ihasdoc.DocProperties.PolarTrackAngle;

            // pixSize is the world size of one pixel. pixSizescaled is the pick tolerance in world
            // units, against which candidate paths and intersections are accepted.
            double pixSize = action.Render.PixelSize;
            double pixSizescaled = pixSize * action.Render.GlobalProperties.PickSizeScaled;

            // dists and keys are filled in step. A key is the cursor's distance from that path;
            // locked-extension entries use 0.
            vdArray<OsnapDistance> dists = new vdArray<OsnapDistance>();
            vdArray<double> keys = new vdArray<double>();

            if (action.LockOsnapExtension != null)
            {
                if (osnap != null)
                {
                    if (osnap.Mode != OsnapMode.Extension)
                    {
                        // A real snap under the cursor while an extension is locked adds a path
                        // through that snap, perpendicular to the locked line or radial to the
                        // locked arc. Crossing it with the locked extension gives the snap's
                        // projection onto it.
                        System.Drawing.Point basePt = action.Render.View2PixelMatrix.Transform2GDIPoint(osnap);
                        if (currect.Contains(basePt))
                        {
                            double angle = 0;
                            Vector vp;
                            gPoint wpt = osnap.GetPosition(OsnapPoint.PointCoordSystem.Default);
                            getProjectionAngleFromExtensionOsnap(action.LockOsnapExtension, wpt, action, out angle, out vp);
                            if (angle >= 0)
                            {
                                dists.AddItem(new OsnapDistance()
                                {
                                    op = osnap,
                                    basePtWorld = wpt,
                                    sangle = angle,
                                    extlinedir = vp,
                                    isExtension = vp != null,
                                });
                                keys.AddItem(0);
                            }
                        }
                    }
                }
            }
            // Polar tracking from acquired points applies only when no extension is locked. Hidden
            // entries are skipped.
            if (action.LockOsnapExtension == null)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    OsnapPoint traceOsnap = this[i];
                    OsnapTrackingCustomData trdata = traceOsnap.CustomData as OsnapTrackingCustomData;
                    if (trdata != null && trdata.trackshow)
                    {
                        gPoint refPt = new gPoint(traceOsnap.GetPosition(OsnapPoint.PointCoordSystem.Default));
                        gPoint currPt = action.OrthoPoint;
                        double angle = FindPolarTrackAngle(refPt, currPt, 0, pixSize, anglemultiply);
                        if (angle >= 0)
                        {
                            gPoint pbx = refPt.Polar(angle, 1);
                            // The cursor's distance from the snapped polar direction through the
                            // acquired point. A ray passes only if the cursor lies within the pick
                            // tolerance of it.
                            double distLen = Globals.distPointFromLine(currPt, refPt, pbx, true);
                            if (distLen < pixSizescaled)
                            {
                                dists.AddItem(new OsnapDistance()
                                {
                                    op = traceOsnap,
                                    basePtWorld = refPt,
                                    sangle = Globals.FixAngle(angle, Globals.DefaultAngularEquality, true)
                                });
                                keys.AddItem(distLen);
                            }
                        }
                    }
                }
            }
            if (osnap != null)
            {
                // Extension snaps contribute their own line or circle when the cursor is within
                // the pick tolerance of it.
                if (osnap.Mode == OsnapMode.Extension)
                {
                    double d;
                    OsnapDistance dist = getOsnapExtensionDistance(osnap, action.OrthoPoint, out d);
                    if (dist != null && d < pixSizescaled)
                    {
                        dists.AddItem(dist);
                        keys.AddItem(d);
                    }
                }
            }

            // Orders the candidates by their keys. The entry at index 0 is treated below as the
            // primary path.
            dists.SortByKeys(keys.ArrayItems);

            OsnapDistance TestdistAtAngle = null;

            // With a locked extension, the locked path is inserted at the front last, so it always
            // becomes the primary path. The other candidates are then intersected with it.
            if (action.LockOsnapExtension != null)
            {
                double re = 0;
                OsnapDistance dist;
                double angle;
                gPoint wpt;
                if (osnap != null && osnap.Mode != OsnapMode.Extension)
                {
                    Vector vp;
                    wpt = osnap.GetPosition(OsnapPoint.PointCoordSystem.Default);
                    getProjectionAngleFromExtensionOsnap(action.LockOsnapExtension, wpt, action, out angle, out vp);
                    dist = new OsnapDistance()
                    {
                        op = osnap,
                        basePtWorld = wpt,
                        sangle = angle,
                        extlinedir = vp,
                        isExtension = vp != null
                    };
                    dists.InsertAt(0, dist);
                    keys.AddItem(0);
                }
                else
                {
                    // No real snap is under the cursor, so a None-mode point at OrthoPoint stands
                    // for the cursor. Its path is either the rubber band from the reference point
                    // or the perpendicular to the locked extension.
                    OsnapPoint traceosnap = new OsnapPoint(action.OrthoPoint, OsnapMode.None, Matrix.Identity, Matrix.Identity, OsnapPoint.PointCoordSystem.Default);
                    wpt = traceosnap.GetPosition(OsnapPoint.PointCoordSystem.Default);
                    if (withProjAngle)
                    {
                        angle = action.ReferencePoint.GetAngle(action.OrthoPoint);
                        dist = new OsnapDistance()
                        {
                            op = traceosnap,
                            basePtWorld = wpt,
                            sangle = angle
                        };
                        TestdistAtAngle = dist;
                    }
                    else
                    {
                        Vector vp2;
                        getProjectionAngleFromExtensionOsnap(action.LockOsnapExtension, wpt, action, out angle, out vp2);
                        if (angle >= 0)
                        {
                            dist = new OsnapDistance()
                            {
                                op = traceosnap,
                                basePtWorld = wpt,
                                sangle = angle,
                                extlinedir = vp2,
                                isExtension = vp2 != null
                            };
                            TestdistAtAngle = dist;
                        }
                    }
                    // The cursor path is added as a candidate only when nothing else was found.
                    // Otherwise it is kept in TestdistAtAngle as a fallback partner for an
                    // Extension-mode primary path.
                    if (dists.Count == 0 && TestdistAtAngle != null)
                    {
                        dists.AddItem(TestdistAtAngle);
                        keys.AddItem(0);
                    }
                }
                // The locked extension's own path. When the locked object is not a segment, or is
                // a tilted arc, this returns null and no locked path is added.
                dist = getOsnapExtensionDistance(action.LockOsnapExtension, action.OrthoPoint, out re);
                if (dist != null)
                {
                    dists.InsertAt(0, dist);
                    keys.InsertAt(0, 0);
                }
            }
            // Candidates are tried in order against the primary path. The first intersection is
            // accepted outright when an extension is locked. Otherwise it must lie within the pick
            // tolerance of the cursor.
            if (dists.Count > 0)
            {
                OsnapDistance firstdist = dists[0];
                bool isextension_firstdist = firstdist.op.Mode == OsnapMode.Extension;
                for (int i = 1; i < dists.Count; i++)
                {
                    OsnapDistance dist2 = dists[i];
                    OsnapPointTrackData tr = firstdist.intercectWith(dist2, action.OrthoPoint, action);
                    if (tr != null)
                    {
                        if (action.LockOsnapExtension != null || action.OrthoPoint.Distance3D(tr.intersection) < pixSizescaled)
                        {
                            tr.lockedextension = action.LockOsnapExtension;
                            OsnapPoint op3 = new OsnapPoint(tr.intersection, OsnapMode.Custom, Matrix.Identity, Matrix.Identity, OsnapPoint.PointCoordSystem.Default);
                            op3.CustomData = tr;
                            return op3;
                        }
                    }

                }
                // A primary path that is not an Extension-mode snap is used on its own: an arc is
                // extended along its circle, or the cursor is projected onto the line.
                if (!isextension_firstdist)
                {
                    bool isarc = firstdist.isArc;
                    if (isarc)
                    {
                        gPoint refpt = firstdist.basePtWorld;

                        double r = firstdist.radius;
                        double sangle = firstdist.sangle;
                        double endangle = firstdist.eangle;
                        gPoint opt = action.OrthoPoint;
                        double a = refpt.GetAngle(opt);
                        double diffangle = Globals.FixAngle(endangle - sangle);
                        double diffangle2 = Globals.FixAngle(a - sangle);
                        // Applies only when the cursor's angle lies outside the arc's sweep. The
                        // gap outside the arc is split at its middle, and the arc is extended from
                        // the nearer end. Example: sangle 0 and endangle π/2 give halfangle 5π/4.
                        // A cursor at π extends past the end (arcflag 1, point at π). A cursor at
                        // 3π/2 extends back before the start (arcflag 2, point at 3π/2).
                        if (diffangle2 > diffangle)
                        {
                            //first check to extrapolate on original radius on sangle-endangle
                            int arcflag = 0;
                            double halfangle = diffangle + (2 * Math.PI - diffangle) / 2;
                            if (diffangle2 < halfangle)
                            {
                                sangle = endangle;
                                endangle = a;
                                arcflag = 1;//1 sangle is before endangle
                            }
                            else
                            {
                                endangle = sangle;
                                sangle = a;
                                arcflag = 2;//2 endangle is before sangle
                            }
                            gPoint intr = refpt.Polar(arcflag == 2 ? sangle : endangle, r);

                            OsnapPointTrackData tr = new OsnapPointTrackData()
                            {
                                intersection = intr,
                                op1 = new OsnapDistance()
                                {
                                    basePtWorld = refpt,
                                    radius = r,
                                    sangle = Globals.FixAngle(sangle, Globals.DefaultAngularEquality, true),
                                    eangle = Globals.FixAngle(endangle, Globals.DefaultAngularEquality, true),
                                    op = firstdist.op,
                                    isExtension = firstdist.isExtension,
                                    arcflag = arcflag
                                }
                            };
                            tr.lockedextension = action.LockOsnapExtension;
                            OsnapPoint op3 = new OsnapPoint(intr, OsnapMode.Custom, Matrix.Identity, Matrix.Identity, OsnapPoint.PointCoordSystem.Default);
                            op3.CustomData = tr;
                            return op3;
                        }
                    }
                    else
                    {
                        //next case for line lines

                        //first the direction line from the first distance

                        gPoint refpt = dists[0].basePtWorld;
                        // A second point one unit along the primary direction. Together with the
                        // perpendicular through the cursor, this yields the foot of the
                        // perpendicular from the cursor onto the tracking line.
                        gPoint pt1 = refpt.Polar(dists[0].sangle, 1);
                        gPoint orthpt = action.OrthoPoint;
                        gPoint pt1_2 = orthpt.Polar(dists[0].sangle + Math.PI / 2, 1);

                        if (withProjAngle)
                        {
                            orthpt = action.OrthoPoint;
                            pt1_2 = action.ReferencePoint;
                        }

                        gPoint pt2 = new gPoint();
                        // A return value of 1 is taken as a proper intersection. Parallel cases
                        // return nothing and fall through to the original snap.
                        int inttype = Globals.IntersectionLL2D(refpt, pt1, orthpt, pt1_2, pt2);
                        if (inttype == 1)
                        {//intersection exists;
                            OsnapPointTrackData tr = new OsnapPointTrackData()
                            {
                                intersection = pt2,
                                op1 = dists[0]
                            };
                            tr.lockedextension = action.LockOsnapExtension;
                            OsnapPoint op3 = new OsnapPoint(pt2, OsnapMode.Custom, Matrix.Identity, Matrix.Identity, OsnapPoint.PointCoordSystem.Default);
                            op3.CustomData = tr;
                            return op3;

                        }
                    }
                }
                else
                {
                    // An Extension-mode primary path is resolved only against the cursor path
                    // built while an extension is locked. Without one, the search falls through.
                    if (TestdistAtAngle != null)
                    {
                        OsnapPointTrackData tr = firstdist.intercectWith(TestdistAtAngle, action.OrthoPoint, action);
                        if (tr != null)
                        {
                            tr.lockedextension = action.LockOsnapExtension;
                            OsnapPoint op3 = new OsnapPoint(tr.intersection, OsnapMode.Custom, Matrix.Identity, Matrix.Identity, OsnapPoint.PointCoordSystem.Default);
                            op3.CustomData = tr;
                            return op3;
                        }
                    }
                }
            }
            
            return osnap;
        }

        /// <summary>
        /// Returns the first list entry, in list order, whose projected position lies inside the
        /// mouse pick rectangle, or null. Hidden entries are included, so hovering can still show
        /// them again.
        /// </summary>
        public OsnapPoint FindOsnapInTrackingAtLocation(BaseAction action)
        {
            if (this.Count > 0)
            {
                vdRender render = action.Render;
                System.Drawing.Rectangle currect = action.GetMousePickRectangle();

                for (int i = 0; i < this.Count; i++)
                {
                    System.Drawing.Point p = render.World2Pixelmatrix.Transform2GDIPoint(this[i].GetPosition(OsnapPoint.PointCoordSystem.Default));
                    if (currect.Contains(p))
                    {
                        return this[i];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// True for points carrying OsnapPointTrackData, which FindOsnapInTrackingList attaches to
        /// every tracking point it builds.
        /// </summary>
        public static bool IsOsnapTracking(OsnapPoint osnap)
        {
            if (osnap == null) return false;
            return osnap.CustomData is OsnapPointTrackData;
        }
                                               
        /// <summary>
        /// The per-update entry point, and the call order matters. The list is emptied when
        /// tracking is off, and the acquisition state is updated before the search. The search then
        /// sees the point just acquired or toggled, and only a tracking result is kept as active.
        /// </summary>
        public void UpdateActionOsnap(BaseAction action)
        {
            mActiveOsnap = null;
            IHasDocument ihasdoc = action.Owner as IHasDocument;

            // The list is emptied only when a document is available and its OsnapTrack flag is
            // off. Without a document, the list is left as it is.
            if (ihasdoc!=null && (ihasdoc.DocProperties.OsnapTrack & OsnapTrackFlag.ON) != OsnapTrackFlag.ON)
                RemoveAll();

            OsnapPoints points = action.osnapPoints;
            if (points == null)
            {
                // With no snap points on the action, passing null clears every entry's hover flag
                // without acquiring anything.
                UpdateOsnapTrackingList(null, action);
                mActiveOsnap = null;
                return;
            }

            // An acquired point under the cursor takes precedence over the action's current snap.
            // Hovering it therefore toggles that entry.
            OsnapPoint osnap = FindOsnapInTrackingAtLocation(action);
            if (osnap == null)
                osnap = action.CurrentOsnap;

            // While an extension is locked, hovering cannot hide shown points. It can only show
            // hidden ones.
            UpdateOsnapTrackingList(osnap, action, action.LockOsnapExtension == null);

            osnap=FindOsnapInTrackingList(osnap, action);
            if (IsOsnapTracking(osnap))
                mActiveOsnap = osnap;
            
        }
        /// <summary>
        /// Null unless the most recent UpdateActionOsnap produced a tracking point.
        /// </summary>
        public OsnapPoint ActiveOsnap
        {
            get
            {
                return mActiveOsnap;
            }
            set { mActiveOsnap = null; }
        }
        /// <summary>
        /// Removes all acquired points. Passing false keeps the last tracking result available
        /// through ActiveOsnap.
        /// </summary>
        public void Clear(bool clearActiveOsnap = true)
        {
            RemoveAll();
            if (clearActiveOsnap)
                mActiveOsnap = null;
        }

        internal void DrawMarkedPointWorld(BaseAction action, OsnapDistance odist)
        {
            if (odist == null || odist.op == null || odist.op.Mode == OsnapMode.Extension || odist.op.Mode == OsnapMode.None) return;

            //this is the point that we have entered by mouse.
            //so we use as a matrix origin to displace the stuff to be drawn.
            gPoint refpt = action.Render.CurrentMatrix.Transform(odist.basePtWorld);
            // The base point is converted to view coordinates first. After switching to the view
            // matrix, a translation to that point lets the marker be drawn around the origin and
            // appear at the base point.
            action.Render.PushToViewMatrix();
            Matrix offset = new Matrix();
            offset.TranslateMatrix(refpt);
            action.Render.PushMatrix(offset);

            action.Render.PushPenstyle(new vdGdiPenStyle(action.Render.GetVisibleColor(action.Render.GlobalProperties.RubberBandColor), 255, false, 40));
            double sizeMarker = action.Render.PixelSize * action.Render.GlobalProperties.OsnapSizeScaled * .5;
            if (odist.op != null && odist.op.Mode != OsnapMode.Extension)
                action.PureDrawOsnaps(odist.op, action.Render);
            else
                action.Render.DrawBoundBox(null, new Box(new gPoint(-sizeMarker, -sizeMarker), new gPoint(sizeMarker, sizeMarker)));
            
            // The pen and the two matrix pushes (view and translation) are popped in reverse
            // order, which leaves the render stacks as they were found.
            action.Render.PopPenstyle();
            action.Render.PopMatrix();
            action.Render.PopMatrix();
        }

        /// <summary>
        /// Draws a tracking result and returns its label. The drawing is a diagonal cross at the
        /// intersection, markers at the base points, and the tracking lines or arcs in a hidden
        /// line style. The label joins, for each path, either "Extension" or the localized snap
        /// mode, then a distance and an angle. Example: base (0,0) and intersection (3,4) give
        /// distance 5. Non-tracking points return an empty string and draw nothing.
        /// </summary>
        public string DrawOsnap(OsnapPoint op, BaseAction action)
        {
            string strRet = "";
            ActionWrapperRender render = action.Render;
            if (op == null) return strRet;
            if (!OsnapTrackingList.IsOsnapTracking(op))
            {
                return strRet;
            }
            OsnapPointTrackData tr = op.CustomData as OsnapPointTrackData;
            if (tr == null)
                return strRet;

            // The first pen push, in the snap colour. It is popped at the very end, after the
            // hidden-line pen pushed below.
            render.PushPenstyle(new vdGdiPenStyle(render.GlobalProperties.OsnapColor, 255, false, 50));
            gPoint intr = render.CurrentMatrix.Transform(tr.intersection);

            render.PushToViewMatrix();
            // The marker half-size converts the scaled snap size from pixels to world units. The
            // cross is drawn in view space around the transformed intersection, so it stays
            // aligned with the screen.
            double sizeMarker = render.PixelSize * render.GlobalProperties.OsnapSizeScaled / 2;
            render.DrawLine(null, intr + new gPoint(-sizeMarker, -sizeMarker), intr + new gPoint(sizeMarker, sizeMarker));
            render.DrawLine(null, intr + new gPoint(sizeMarker, -sizeMarker), intr + new gPoint(-sizeMarker, sizeMarker));
            render.PopMatrix();

            if (tr != null)
            {//also draw the basePt(s)
                DrawMarkedPointWorld(action, tr.op1);
                DrawMarkedPointWorld(action, tr.op2);
            }

            vdGdiPenStyle penstyle2 = new vdGdiPenStyle(render.GetVisibleColor(render.GlobalProperties.RubberBandColor), LineType.DPI_Hidden, 1.0);
            render.PushPenstyle(penstyle2);
            if (tr != null)
            {
                object obj = null;
                LUnits _LUnitPrecision;
                AUnits _AUnitPrecision;

                action.GetUnits(out _LUnitPrecision, out _AUnitPrecision);

                string ExtensionLabel = string.Format("{0} ", GlobalizedDictionary.Dictionary["Extension"]);
                string arcLabel = string.Format("< {0} ", GlobalizedDictionary.Dictionary["arc"]);
                if (tr.op1 != null)
                {
                    if (tr.op1.isArc)
                    {
                        double sendangle = 0;
                        double eendangle = Math.PI * 2;
                        // FixArcOsnapExtension narrows the full circle to the part that is drawn.
                        // The label reports arc length as radius times the sweep: r 2 with a sweep
                        // of π/2 gives 3.1416.
                        BaseAction.FixArcOsnapExtension(tr.op1.op, tr.intersection, ref sendangle, ref eendangle);
                        render.DrawArc(obj, tr.op1.basePtWorld, sendangle, eendangle, tr.op1.radius);
                        //display <Ext(Radius<(bedarray[i].StartAngle[j]
                        strRet += ExtensionLabel;
                        strRet += (_LUnitPrecision.FormatDecimalPrecision(tr.op1.radius * Globals.FixAngle(eendangle - sendangle), 4, LUnits.LZeroSuppression.eLZAdd) + arcLabel);
                    }
                    else
                    {
                        // The infinite line is drawn when the action does not take a reference
                        // point value, when there is no reference point, or when the reference
                        // point lies more than 1e-6 off the tracking line. The label is added in
                        // every case.
                        if ((action.ValueTypeProp & BaseAction.valueType.REFPOINT) == 0 || action.ReferencePoint == null || Globals.distPointFromLine(action.ReferencePoint, tr.op1.basePtWorld, tr.op1.basePtWorld.Polar(tr.op1.sangle, 1), false) - 1e-6 > 0)
                        {
                            if (tr.op1.op.Mode != OsnapMode.Extension || tr.lockedextension == null || action.ReferencePoint == null)
                            {
                                // The locked extension's own line is drawn with a wider pen. That
                                // pen is pushed and popped around this single draw only.
                                if (tr.op1.op == action.LockOsnapExtension)
                                {
                                    vdGdiPenStyle newpenstyle = new vdGdiPenStyle(render);
                                    newpenstyle.SetLwWidth(40, null);
                                    render.PushPenstyle(newpenstyle);
                                }
                                // Extension paths are drawn along their stored direction. Other
                                // paths use the unit direction at sangle.
                                if (tr.op1.isExtension && tr.op1.extlinedir != null)
                                    render.DrawInfinityLine(obj, tr.op1.basePtWorld, tr.op1.extlinedir);
                                else
                                    render.DrawInfinityLine(obj, tr.op1.basePtWorld, new Vector(tr.op1.sangle));
                                if (tr.op1.op == action.LockOsnapExtension)
                                {
                                    render.PopPenstyle();
                                }
                            }
                            else
                            {
                                // An Extension path under a locked extension, with a reference
                                // point present, draws only from the intersection to one end of
                                // the locked line. When the lock's CustomData is an OsnapPoint,
                                // that point's object is used instead.
                                ISegment a = tr.lockedextension.ObjectSnap as ISegment;
                                if (tr.lockedextension.CustomData is OsnapPoint)
                                    a = (((OsnapPoint)(tr.lockedextension.CustomData)).ObjectSnap) as ISegment;

                                if (a != null && a is ILineSegment)
                                {
                                    Matrix mat = a.ECSMatrix.GetInvertion();
                                    Matrix matfix = mat * tr.lockedextension.Object2World;
                                    ILineSegment line = (a as ILineSegment);
                                    gPoint p1 = matfix.Transform(line.StartPoint);
                                    gPoint p2 = matfix.Transform(line.EndPoint);
                                    gPoint tintr = tr.intersection;
                                    // The segment goes to the nearer endpoint. It always goes to
                                    // the start point when the lock is tagged
                                    // "OsnapTrackExtension".
                                    if (tintr.Distance3D(p1) < tintr.Distance3D(p2) || tr.lockedextension.CustomData.ToString() == "OsnapTrackExtension")
                                        render.DrawLine(null, tintr, p1);
                                    else
                                        render.DrawLine(null, tintr, p2);
                                }
                            }
                        }
                        if (tr.op1.isExtension)
                        {
                            strRet += ExtensionLabel;
                        }
                        else
                        {
                            strRet += GlobalizedDictionary.Dictionary.GetEnumValueName(typeof(OsnapMode), tr.op1.op.Mode.ToString()) + " ";
                        }
                        //display OSnap Mode.
                        strRet += _LUnitPrecision.FormatDecimalPrecision(tr.op1.basePtWorld.Distance3D(tr.intersection), 4, LUnits.LZeroSuppression.eLZAdd);
                        strRet += ("<" + _AUnitPrecision.FormatAngle(tr.op1.sangle, _AUnitPrecision.Precision, AUnits.AZeroSuppression.eAZAdd) + " ");

                    }
                }
                if (tr.op2 != null)
                {
                    if (tr.op2.isArc)
                    {

                        double sendangle = 0;
                        double eendangle = Math.PI * 2;
                        BaseAction.FixArcOsnapExtension(tr.op2.op, tr.intersection, ref sendangle, ref eendangle);

                        render.DrawArc(obj, tr.op2.basePtWorld, sendangle, eendangle, tr.op2.radius);

                        //display <Ext(Radius<(bedarray[i].StartAngle[j]
                        strRet += ExtensionLabel;
                        strRet += (_LUnitPrecision.FormatDecimalPrecision(tr.op2.radius * Globals.FixAngle(eendangle - sendangle), 4, LUnits.LZeroSuppression.eLZAdd) + arcLabel);
                    }
                    else
                    {
                        // For the second path, a straight segment is drawn from its base point to
                        // the returned snap position, and not an infinite line.
                        render.DrawLine(obj, tr.op2.basePtWorld, op.GetPosition(OsnapPoint.PointCoordSystem.Default));
                        //line between osnap points calculation  
                        if (tr.op2.isExtension)
                        {
                            strRet += ExtensionLabel;
                        }
                        else
                        {
                            strRet += GlobalizedDictionary.Dictionary.GetEnumValueName(typeof(OsnapMode), tr.op2.op.Mode.ToString()) + " ";
                        }
                        strRet += _LUnitPrecision.FormatDecimalPrecision(tr.op2.basePtWorld.Distance3D(tr.intersection), 4, LUnits.LZeroSuppression.eLZAdd);
                        strRet += ("<" + _AUnitPrecision.FormatAngle(tr.op2.sangle, _AUnitPrecision.Precision, AUnits.AZeroSuppression.eAZAdd) + " ");
                    }
                }
            }
            // Pops the hidden-line pen and then the snap-colour pen. Trim drops the trailing space
            // that each label part adds.
            render.PopPenstyle();
            render.PopPenstyle();
            return strRet.Trim();
        }

        /// <summary>
        /// Draws a plus-shaped marker, sized from the scaled snap size, at every acquired point
        /// whose trackshow is set. Hidden entries and entries without tracking data are skipped.
        /// </summary>
        public void DrawAllSelectedCross(vdRender render)
        {
            if (this.Count == 0) return;
            
            render.PushPenstyle(new vdGdiPenStyle(render.GetVisibleColor(render.GlobalProperties.RubberBandColor), 255, false, 50));
            double sizeMarker = render.PixelSize * render.GlobalProperties.OsnapSizeScaled / 2;
            for (int i = 0; i < this.Count; i++)
            {
                OsnapPoint op = this[i];
                OsnapTrackingCustomData tr = op.CustomData as OsnapTrackingCustomData;

                if (tr != null)
                {
                    if (tr.trackshow)
                    {
                        render.DrawLine(null, op + new gPoint(-sizeMarker, 0), op + new gPoint(sizeMarker, 0));
                        render.DrawLine(null, op + new gPoint(0, -sizeMarker), op + new gPoint(0, sizeMarker));
                    }
                }
            }
            render.PopPenstyle();
        }

        /// <summary>
        /// Serves as an equality test on position. It returns 0 for the same instance or for equal
        /// default positions, and -1 for every other pair, including a null x.
        /// </summary>
        class OsnapTrackingComparer : IComparer<OsnapPoint>
        {
            #region IComparer<OsnapPoint> Members

            public int Compare(OsnapPoint x, OsnapPoint y)
            {
                if (object.ReferenceEquals(x, y))
                    return 0;
                if (x == null) return -1;
                if (y != null)
                    if (x.GetPosition(OsnapPoint.PointCoordSystem.Default).Equals(y.GetPosition(OsnapPoint.PointCoordSystem.Default)))
                        return 0;
                return -1;
            }

            #endregion
        }

        /// <summary>
        /// Per-entry state. istrackactive is set while the cursor stays on the point, so one hover
        /// causes at most one toggle. trackshow decides whether the point is drawn and produces
        /// polar tracking rays.
        /// </summary>
        internal class OsnapTrackingCustomData
        {
            public bool istrackactive;
            public bool trackshow;

            public OsnapTrackingCustomData()
            {

            }
        }
        /// <summary>
        /// Result data for a tracking point. op1 is the primary path, and op2 is the second path
        /// when the point comes from two paths, otherwise null. intersection is the world location,
        /// and lockedextension is the extension locked when the point was built.
        /// </summary>
        internal class OsnapPointTrackData
        {
            public OsnapDistance op1;
            public OsnapDistance op2;
            public gPoint intersection;
            public OsnapPoint lockedextension;

            /// <summary>
            /// Returns the point at distance dist along the result's path, starting from its base,
            /// or null when the path kind is not handled. For a single line, dist goes along
            /// extlinedir or sangle. For an extended arc, dist is an arc length: r 2 and dist π
            /// give π/2, measured forward from sangle (arcflag 1) or back from eangle (arcflag 2).
            /// </summary>
            public gPoint getPolar(gPoint sidePoint, double dist)
            {
                if (op2 == null)
                {
                    if (!op1.isArc)
                    {
                        if (op1.isExtension && op1.extlinedir != null)
                            return op1.basePtWorld + op1.extlinedir * dist;
                        return op1.basePtWorld + new Vector(op1.sangle) * dist;
                    }
                    if (op1.isExtension && op1.arcflag != 0)
                    {
                        double angle = Globals.FixAngle(dist / op1.radius);
                        if (op1.arcflag == 1)
                            angle = Globals.FixAngle(op1.sangle + angle);
                        else if (op1.arcflag == 2)
                            angle = Globals.FixAngle(op1.eangle - angle);

                        return op1.basePtWorld.Polar(angle, op1.radius);
                    }
                }
                else if (op2.op.Mode == OsnapMode.None && !op1.isArc)
                {
                    gPoint baseBtWorld = op1.basePtWorld;
                    if (lockedextension != null)
                    {
                        if (lockedextension.ObjectSnap != null)
                        {
                            if (lockedextension.ObjectSnap is ILineSegment)
                            {
                                ILineSegment line = lockedextension.ObjectSnap as ILineSegment;
                                Matrix matfix = line.ECSMatrix.GetInvertion() * lockedextension.Object2World;
                                baseBtWorld = matfix.Transform(line.getStartPoint());
                                gPoint p1 = matfix.Transform(line.getEndPoint());
                                sidePoint = Globals.LineNearestTo(baseBtWorld, p1, sidePoint, false, false, false);

                                if (lockedextension.CustomData != null && lockedextension.CustomData.ToString() == "PolarTrackOrthoPointExtension")
                                    return baseBtWorld + new Vector(baseBtWorld, p1) * dist;
                                if (lockedextension.CustomData != null && lockedextension.CustomData.ToString() == "OsnapTrackExtension")
                                    return baseBtWorld + new Vector(baseBtWorld, sidePoint) * dist;

                                if (sidePoint.Distance2D(baseBtWorld) < sidePoint.Distance2D(p1))
                                    return baseBtWorld + (new Vector(baseBtWorld, sidePoint)) * dist;
                                return p1 + (new Vector(p1, sidePoint)) * dist;
                            }
                        }
                    }
                    else
                    {
                        return baseBtWorld + new Vector(op1.sangle) * dist;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// One tracking path. A line has basePtWorld as a point on it and sangle, or extlinedir
        /// when set, as its direction. An arc has basePtWorld as its centre, radius and
        /// sangle/eangle. arcflag marks extension past the end (1) or before the start (2).
        /// </summary>
        internal class OsnapDistance
        {
            public OsnapPoint op;
            public bool isExtension;
            public gPoint basePtWorld;
            public Vector extlinedir;
            public double sangle;
            public double eangle;
            public double radius;
            public int arcflag;

            /// <summary>
            /// Any positive radius marks an arc. Line paths leave radius at 0.
            /// </summary>
            public bool isArc
            {
                get
                {
                    return radius > 0;
                }
            }
            /// <summary>
            /// Intersects this path with dist2 and returns the track data, or null when they do not
            /// meet. A line-and-arc pair is swapped so that the line comes first. Where two
            /// intersections exist, the one nearer curpt is chosen.
            /// </summary>
            public OsnapPointTrackData intercectWith(OsnapDistance dist2, gPoint curpt, BaseAction action)
            {
                OsnapDistance dist1 = this;
                bool isFirstArc = dist1.isArc;
                bool isSecondArc = dist2.isArc;
                if (!isSecondArc && isFirstArc)
                {
                    OsnapDistance d = dist1;
                    dist1 = dist2;
                    dist2 = d;
                    isFirstArc = false;
                    isSecondArc = true;
                }
                //line line case
                if (!isFirstArc && !isSecondArc)
                {
                    gPoint mypt = dist1.basePtWorld;
                    gPoint mypt1 = mypt.Polar(dist1.sangle, 1);
                    if (dist1.isExtension && dist1.extlinedir != null)
                    {
                        mypt1 = mypt + dist1.extlinedir;
                    }
                    // When dist2 comes from a real snap point, the result is the foot of the
                    // perpendicular from that point onto the first line, not a line crossing.
                    if (dist2.op != null)
                        if (dist2.op.Mode != OsnapMode.None && dist2.op.Mode != OsnapMode.Extension && dist2.op.Mode != OsnapMode.Custom)
                        {
                            gPoint t1 = Globals.LineNearestTo(mypt, mypt1, dist2.basePtWorld, false, false, false);
                            return new OsnapPointTrackData()
                            {
                                intersection = t1,
                                op1 = dist1,
                                op2 = dist2
                            };
                        }
                    {
                        // Reached when dist2 has no source or is a None, Extension or Custom
                        // point. Both lines are intersected as seen on screen, so lines that cross
                        // visually meet even when their world elevations differ.
                        gPoint dpt = dist2.basePtWorld;
                        gPoint dpt1 = dpt.Polar(dist2.sangle, 1);
                        if (dist2.isExtension && dist2.extlinedir != null)
                        {
                            dpt1 = dpt + dist2.extlinedir;
                        }
                        gPoint intr = new gPoint();

                        gPoint p11 = action.Render.CurrentMatrix.Transform(mypt);
                        gPoint p12 = action.Render.CurrentMatrix.Transform(mypt1);
                        gPoint p21 = action.Render.CurrentMatrix.Transform(dpt);
                        gPoint p22 = action.Render.CurrentMatrix.Transform(dpt1);
                        int inttype = Globals.IntersectionLL2D(p11, p12, p21, p22, intr);

                        if (inttype == 1)
                        {

                            // The intersection's z is taken from whichever line is an extension
                            // before mapping back to world space. This places the point on that
                            // extension rather than at an arbitrary depth.
                            if (dist1.isExtension)
                                Globals.getLineZatXY(p11, p12, intr);
                            else if (dist2.isExtension)
                                Globals.getLineZatXY(p21, p22, intr);

                            intr = action.Render.View2Worldmatrix.Transform(intr);

                            return new OsnapPointTrackData()
                            {
                                intersection = intr,
                                op1 = dist1,
                                op2 = dist2
                            };
                        }
                    }
                }
                else if (isFirstArc && isSecondArc)
                {//arc case
                    gPoint intr = new gPoint();
                    gPoint intr2 = new gPoint();
                    // Circle-circle intersection of the full circles. The arc sweeps are not
                    // checked here.
                    int inttype = Globals.IntersectionCC2D(dist1.basePtWorld, dist1.radius, dist2.basePtWorld, dist2.radius, intr, intr2);
                    gPoint t = null;

                    if (inttype == 1)
                    {
                        t = intr;

                    }
                    else
                        if (inttype == 2)
                        {
                            if (curpt.Distance3D(intr) < curpt.Distance3D(intr2))
                                t = intr;
                            else
                                t = intr2;
                        }
                    if (t != null)
                    {
                        return new OsnapPointTrackData()
                        {
                            intersection = t,
                            op1 = dist1,
                            op2 = dist2
                        };
                    }
                }
                else
                    if (!isFirstArc && isSecondArc)
                    {//line caseSegment
                        gPoint intr = new gPoint();
                        gPoint intr2 = new gPoint();
                        // The line is built from basePtWorld and sangle, and its intersections
                        // with the full circle are tested.
                        int inttype = Globals.IntersectionLC2D(dist1.basePtWorld, dist1.basePtWorld.Polar(dist1.sangle, 1), dist2.basePtWorld, dist2.radius, intr, intr2);
                        gPoint t = null;
                        if (inttype == 1)
                        {
                            t = intr;
                        }
                        else
                            if (inttype == 2)
                            {
                                if (curpt.Distance3D(intr) < curpt.Distance3D(intr2))
                                    t = intr;
                                else
                                    t = intr2;
                            }
                        if (t != null)
                        {
                            return new OsnapPointTrackData()
                            {
                                intersection = t,
                                op1 = dist1,
                                op2 = dist2
                            };
                        }
                    }
                return null;
            }


        }
    }
}

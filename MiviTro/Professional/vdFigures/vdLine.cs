/*
 * Models a straight segment between two stored points and implements the curve operations for it:
 * distance-based parameters, bounds, intersections, offset, split, break, fillet, chamfer, grips,
 * object snaps, drawing, meshing and serialization. The parameter of a point is its distance from
 * the start point, so the param, dist and point conversion methods are thin wrappers around
 * getParamAtPoint and getPointAtParam. Public point setters run the before-modify event, history
 * and after-modify event, while the (gPoint, gPoint) constructor, DeSerialize and
 * InitializeProperties write the fields without those events. Several inherited caches
 * (mEcsMatrix, mBoundBox, mGipPoints, mSamplePoints) are filled lazily by the getters that read
 * them.
 */
using MiviTro.Professional.vdCollections;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Generics;
using System.ComponentModel;
using MiviTro.Professional.PropertyList;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.Exceptions;
using MiviTro.Render;
using System;
using System.Runtime.InteropServices;



namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IvdLine))]
    [Guid("F42A0639-709A-453B-AE4C-A79F35D99A43")]
    public class vdLine : vdCurve, IvdLine, IvdFillet, MiviTro.Geometry.ILineSegment, IvdAsPolyline
    {
        /// <summary>
        /// Backing store for StartPoint; stays null until the getter first creates an origin point
        /// or DeSerialize assigns one, and the setter copies values into the held instance rather
        /// than replacing it.
        /// </summary>
        gPoint mStartPoint;
        /// <summary>
        /// Backing store for EndPoint, with the same lazy creation and copy-in-place rules as
        /// mStartPoint.
        /// </summary>
        gPoint mEndPoint;

        /// <summary>
        /// Chains to the empty constructor first, then attaches the document before
        /// setDocumentDefaults runs, so the defaults are read from that document.
        /// </summary>
        public vdLine(vdDocument doc)
            : this()
        {
            SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        /// <summary>
        /// Unlike the (gPoint, gPoint) constructor, the points go through the property setters
        /// here, so modify events and history entries are raised for the initial values.
        /// </summary>
        public vdLine(vdDocument doc, gPoint startpoint, gPoint endpoint) : this(doc)
        {
            this.StartPoint = startpoint;
            this.EndPoint = endpoint;
        }

        /// <summary>
        /// Leaves both point fields null; the StartPoint and EndPoint getters create origin points
        /// on first access.
        /// </summary>
        public vdLine() { }


        /// <summary>
        /// Copies both inputs into new gPoint objects so later changes to the caller's points do
        /// not move the line; no document is attached and no modify events or history are raised.
        /// </summary>
        public vdLine(gPoint startpoint, gPoint endpoint)
        {
            mStartPoint = new gPoint(startpoint);
            mEndPoint = new gPoint(endpoint);
        }

        #region IvdLine Members

        /// <summary>
        /// With the default (0,0,1) extrusion the identity matrix is returned and nothing is
        /// cached; otherwise the matrix built from ExtrusionVector is kept in mEcsMatrix and reused
        /// on later reads.
        /// </summary>
        public override Matrix ECSMatrix
        {
            get
            {
                if (this.ExtrusionVector.Is001())
                {
                    return Matrix.Identity;
                }
                if (this.mEcsMatrix != null)
                {
                    return this.mEcsMatrix;
                }
                this.mEcsMatrix = new Matrix();
                this.mEcsMatrix.ApplyECS2WCS(this.ExtrusionVector);
                return this.mEcsMatrix;
            }
        }

        /// <summary>
        /// <see cref="MiviTro.Professional.vdPrimaries.vdFigure.BoundingBox"/>
        /// </summary>
        public override Box BoundingBox
        {
            // Double-checked lock: the emptiness test is repeated inside the lock so two threads
            // that both see an empty box do not both add points to it.
            get
            {
                if (this.mBoundBox.IsEmpty)
                {
                    lock (this)
                    {
                        if (this.mBoundBox.IsEmpty)
                        {
                            // With a non-default extrusion the sample points are used and also
                            // stored in mSamplePoints; with the default extrusion the two
                            // endpoints are enough.
                            if (!this.ExtrusionVector.Is001())
                            {
                                this.mSamplePoints = GetSamplePointsThis(0, 0.0);
                                this.mBoundBox.AddPoints(this.mSamplePoints);
                            }
                            else
                            {
                                this.mBoundBox.AddPoint(this.StartPoint);
                                this.mBoundBox.AddPoint(this.EndPoint);
                            }
                            // Widens by half of the larger of pen width and linetype height; for
                            // PenWidth 2 and linetype height 0.5 the box grows by 1 on each side,
                            // then Thickness and the ECS transform are applied in that order.
                            this.mBoundBox.AddWidth(Math.Max(this.PenWidth, this.CurrentLinetypeHeight()) / 2.0);
                            this.mBoundBox.ExpandBy(this.Thickness);
                            this.mBoundBox.TransformBy(this.ECSMatrix);
                        }

                        return this.mBoundBox;
                    }
                }
                else
                {
                    return this.mBoundBox;
                }
            }
        }
        /// <summary>
        /// Gets/Sets the start point of this line.
        /// </summary>
        [Editor(typeof(vdPickPointDialog), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedCategory("Geometry"), GlobalizedDisplayName("StartPoint"), GlobalizedDescription("Get/Set the start point of the vdLine object.")]
        [ScriptSerializeAttribute()]
        public gPoint StartPoint
        {
            // Creates an origin point on first read, so this getter never returns null even before
            // any value has been set.
            get
            {
                if (this.mStartPoint == null)
                {
                    this.mStartPoint = new gPoint();
                }
                return this.mStartPoint;
            }
            set
            {
                // An unchanged value returns before any event or history entry, so assigning the
                // same point is a no-op.
                if (this.StartPoint.AreEqual(value))
                {
                    return;
                }
                // A false result from the before-modify handlers cancels the change; nothing is
                // recorded and the point keeps its old value.
                if (!this.RaiseOnBeforeModify("StartPoint", value))
                {
                    return;
                }
                // History is recorded before CopyFrom changes the point, and the after-modify
                // event is raised only once the new value is in place.
                this.AddHistory("StartPoint", value);
                this.StartPoint.CopyFrom(value);
                this.RaiseOnAfterModify("StartPoint");
            }
        }
        /// <summary>
        /// Gets/Sets the end point of this line.
        /// </summary>
        [Editor(typeof(vdPickPointDialog), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedCategory("Geometry"), GlobalizedDisplayName("EndPoint"), GlobalizedDescription("Get/Set the end point of the vdLine object.")]
        [ScriptSerializeAttribute()]
        public gPoint EndPoint
        {
            // Same lazy creation as StartPoint: reading EndPoint always yields a point, an origin
            // point if none was set.
            get
            {
                if (this.mEndPoint == null)
                {
                    this.mEndPoint = new gPoint();
                }
                return this.mEndPoint;
            }
            set
            {
                // Same order as the StartPoint setter: equality short-circuit, cancellable
                // before-modify event, history, in-place copy, then after-modify event.
                if (this.EndPoint.AreEqual(value))
                {
                    return;
                }
                if (!this.RaiseOnBeforeModify("EndPoint", value))
                {
                    return;
                }
                this.AddHistory("EndPoint", value);
                this.EndPoint.CopyFrom(value);
                this.RaiseOnAfterModify("EndPoint");
            }
        }

        /// <summary>
        /// Returns true if the input vdLine object is equal to this vsLine.Start/End Point is used to test this method.(See <see cref="MiviTro.Geometry.Globals.DefaultPointEquality"/>)
        /// </summary>
        /// <param name="obj">A vdLine object</param>
        /// <returns>True if Start/End Point is equal of this vsLine of obj , otherwise false</returns>
        public bool AreSegmentEqual(object obj)
        {
            // Null and non-vdLine arguments both yield false rather than throwing.
            if (obj == null)
            {
                return false;
            }
            vdLine besiegedline = obj as vdLine;
            if (besiegedline == null)
            {
                return false;
            }
            // Endpoints are compared start-to-start and end-to-end within DefaultPointEquality, so
            // a line with start and end swapped is not considered equal.
            if (this.StartPoint.AreEqual(besiegedline.StartPoint, MiviTro.Geometry.Globals.DefaultPointEquality) && this.EndPoint.AreEqual(besiegedline.EndPoint, MiviTro.Geometry.Globals.DefaultPointEquality))
            {
                return true;
            }
            return false;
        }

        public override double TestOffsetSide(gPoint pt)
        {
            // All three points go through the inverse of ECSMatrix before isLeft, so the side is
            // judged in that transformed frame rather than in the stored coordinates.
            Matrix wcsMat = this.ECSMatrix.GetInvertion();

            double x = Globals.isLeft(wcsMat.Transform(StartPoint), wcsMat.Transform(EndPoint), wcsMat.Transform(pt));
            // Only a strictly negative isLeft value gives -1; a point exactly on the line (value
            // 0) is reported as left, returning 1.
            if (x < 0)//right of this line
            {
                return -1;
            }
            //left of this line
            return 1;
        }


        public override vdCollections.vdCurves getOffsetCurve(double offsetDist)
        {
            // The returned collection is always created, so a failed offset gives an empty
            // collection rather than null.
            vdCollections.vdCurves offsetCurves = new MiviTro.Professional.vdCollections.vdCurves();
            //
            vdLine line = new vdLine();
            // The offset line takes this line's document and properties, including its endpoints,
            // which are overwritten below only when the offset succeeds.
            line.SetUnRegisterDocument(this.Document);
            line.MatchProperties(this, null);

            // New gPoint copies are used because the inverse ECS transform below changes the
            // points in the list, and StartPoint and EndPoint must stay untouched.
            Vertexes vs = new Vertexes();
            vs.Add(new gPoint(StartPoint));
            vs.Add(new gPoint(EndPoint));

            //transforming points to wcs
            this.ECSMatrix.GetInvertion().Transform(vs);

            // Only a result of exactly one vertex list holding exactly two vertices is accepted;
            // any other shape, or null, leaves the collection empty.
            vdArray<Vertexes> offsetVertexes = MiviTro.Geometry.Offset.OffsetStatic.Offset(vs, offsetDist);
            if (offsetVertexes != null)
                if (offsetVertexes.Count == 1)
                    if (offsetVertexes[0].Count == 2)
                    {
                        //transforming points to ecs
                        line.StartPoint = this.ECSMatrix.Transform(offsetVertexes[0][0]);
                        // The offset points are mapped back with ECSMatrix, the reverse of the
                        // inverse transform applied before offsetting.
                        line.EndPoint = this.ECSMatrix.Transform(offsetVertexes[0][1]);

                        offsetCurves.AddItem(line);
                    }
            return offsetCurves;
        }

        /// <summary>
        /// Creates a  new arc between two objects.
        /// </summary>
        /// <param name="Radius">The radius of the arc.</param>
        /// <param name="withObject">The object to create the arc with.</param>
        /// <param name="pointOnThis">A point near to this object that defines where the arc will be created.</param>
        /// <param name="pointOnWithObject">A point near to the withObject that defines where the arc will be created.</param>
        /// <param name="arc">If not null it returns this arc.</param>
        /// <returns>true if the arc is created, otherwise false.</returns>
        public bool Fillet(double Radius, ref vdCurve withObject, gPoint pointOnThis, gPoint pointOnWithObject, out vdArc arc)
        {
            // The global tolerances are saved here because they may be loosened below; the finally
            // block restores them on every exit, including the early false returns and exceptions.
            double cur_pt_ = Globals.DefaultPointEquality;
            double cur_ln_ = Globals.DefaultLinearEquality;
            // A line-to-line fillet with zero radius keeps the current tolerances; every other
            // case switches both globals to 0.0001 for the duration of the call. These are shared
            // statics, so other code running meanwhile sees the loosened values.
            if (Radius != 0 || !(withObject is vdLine))
            {
                Globals.DefaultPointEquality = 0.0001;
                Globals.DefaultLinearEquality = 0.0001;
            }

            try
            {
                bool res = false;
                arc = null;

                // If either pick point cannot be projected onto its curve, the method skips all
                // work and returns false with both curves unchanged.
                gPoint pthis = getClosestPointTo(pointOnThis);
                gPoint ppadd = withObject.getClosestPointTo(pointOnWithObject);
                if (pthis != null && ppadd != null)
                {
                    // A pick that sits on an endpoint is pulled 2e-06 inside the curve so the
                    // fillet routine sees an interior point; on a line of length 10 a pick at the
                    // end becomes the point at distance 9.999998.
                    if (pointOnThis.AreEqual(this.getEndPoint(), Globals.DefaultPointEquality))
                    {
                        pointOnThis = this.getPointAtDist(this.Length() - 2e-06);
                    }
                    else if (pointOnThis.AreEqual(this.getStartPoint(), Globals.DefaultPointEquality))
                    {
                        pointOnThis = this.getPointAtDist(2e-06);
                    }

                    // The same endpoint nudge is applied to the pick on the other curve, using
                    // that curve's own length and distance lookup.
                    if (pointOnWithObject.AreEqual(withObject.getEndPoint(), Globals.DefaultPointEquality))
                    {
                        pointOnWithObject = withObject.getPointAtDist(withObject.Length() - 2e-06);
                    }
                    else if (pointOnWithObject.AreEqual(withObject.getStartPoint(), Globals.DefaultPointEquality))
                    {
                        pointOnWithObject = withObject.getPointAtDist(2e-06);
                    }

                    // start1 and end1 are working copies of this line's endpoints; they are
                    // transformed into the fillet frame, updated by the fillet routine and mapped
                    // back before being assigned.
                    gPoint start1 = this.StartPoint;
                    gPoint end1 = this.EndPoint;
                    gPoint center;
                    double r, startangle, endangle;
                    // Stays the zero vector in the arc branch; only the line branch computes a
                    // plane normal into it.
                    Vector extrusion = new Vector();
                    if (withObject is vdArc)
                    {
                        vdArc withArc = (vdArc)withObject;
                        gPoint c = withArc.Center;
                        double rad = withArc.Radius;
                        double start0 = withArc.StartAngle;
                        double end0 = withArc.EndAngle;

                        // Everything is taken into the arc's own frame through the inverse of its
                        // ECSMatrix, where both line endpoints must share a z value or the line is
                        // not coplanar with the arc.
                        Matrix mat = withArc.ECSMatrix.GetInvertion();
                        start1 = mat.Transform(start1);
                        end1 = mat.Transform(end1);
                        if (!Globals.AreEqual(start1.z, end1.z, Globals.DefaultPointEquality))
                        {
                            return false;//not on same plane
                        }
                        pthis = mat.Transform(pthis);
                        // The arc centre passed to FilletLineArc is the origin of this transformed
                        // frame, not the stored Center value.
                        c = new gPoint();
                        ppadd = mat.Transform(ppadd);

                        // FilletLineArc may move the line endpoints and the arc angles through the
                        // ref arguments and returns the fillet circle's center, radius and angles.
                        res = Geometry.Fillet.FilletLineArc(Radius, ref start1, ref end1, c, rad, ref start0, ref end0, pthis, ppadd, out center, out r, out startangle, out endangle);
                        if (res)
                        {
                            // The arc's trimmed angles are written back only on success; the
                            // center is mapped out of the arc frame with the arc's ECSMatrix.
                            withArc.StartAngle = start0;
                            withArc.EndAngle = end0;
                            center = withArc.ECSMatrix.Transform(center);
                        }

                        // The line endpoints are mapped back even when the fillet failed, but they
                        // are assigned to this line only when res is true.
                        start1 = withArc.ECSMatrix.Transform(start1);
                        end1 = withArc.ECSMatrix.Transform(end1);
                    }
                    else if (withObject is vdLine)
                    {
                        vdLine withLine = (vdLine)withObject;
                        gPoint start2 = withLine.StartPoint;
                        gPoint end2 = withLine.EndPoint;
                        // Defaults for the three points that define the common plane, used when
                        // the two lines have no intersection.
                        gPoint is1 = start1;
                        gPoint ie1 = end1;
                        gPoint is2 = end2;
                        Matrix mat = new Matrix();
                        gPoint intersection = new gPoint();
                        // When the lines intersect, the plane is built from the intersection plus
                        // one endpoint of each line that differs from it, so the three points are
                        // not degenerate.
                        int lines_intersect = Geometry.Globals.IntersectionLL3D(start1, end1, start2, end2, intersection);
                        if (lines_intersect != 0)
                        {
                            ie1 = intersection;
                            if (!ie1.AreEqual(start1, Globals.DefaultPointEquality))
                                is1 = start1;
                            else
                                is1 = end1;

                            if (!ie1.AreEqual(start2, Globals.DefaultPointEquality))
                                is2 = start2;
                            else
                                is2 = end2;
                        }
                        // The plane normal is flipped when it points away from the other line's
                        // extrusion, keeping the fillet frame oriented like withObject.
                        Vector.CalculateNormal3P(is1, ie1, is2, out extrusion);
                        if (extrusion.Dot(withObject.ExtrusionVector) < 0)
                        {
                            extrusion *= -1;
                        }

                        mat.ApplyECS2WCS(extrusion);

                        // mat2 flattens all four endpoints into the common plane; each of them
                        // must end at the same z as end1 within tolerance, otherwise the lines are
                        // not coplanar and the fillet is refused.
                        Matrix mat2 = mat.GetInvertion();

                        start1 = mat2.Transform(start1);
                        end1 = mat2.Transform(end1);
                        start2 = mat2.Transform(start2);
                        end2 = mat2.Transform(end2);

                        if (!Globals.AreEqual(start1.z, end1.z, Globals.DefaultPointEquality))
                        {
                            return false;//not on same plane
                        }
                        if (!Globals.AreEqual(start2.z, end1.z, Globals.DefaultPointEquality))
                        {
                            return false;//not on same plane
                        }
                        if (!Globals.AreEqual(end2.z, end1.z, Globals.DefaultPointEquality))
                        {
                            return false;//not on same plane
                        }

                        pthis = mat2.Transform(pthis);
                        ppadd = mat2.Transform(ppadd);
                        // FilletLineLine may extend or trim both lines through the ref endpoints
                        // and returns the fillet circle's center, radius and angles in the
                        // flattened frame.
                        res = Geometry.Fillet.FilletLineLine(Radius, ref start1, ref end1, ref start2, ref end2, pthis, ppadd, out center, out r, out startangle, out endangle);
                        if (res)
                        {
                            // The other line's new endpoints are mapped back with mat and assigned
                            // immediately, which raises its modify events before this line is
                            // updated.
                            start2 = mat.Transform(start2);
                            end2 = mat.Transform(end2);
                            withLine.StartPoint = start2; withLine.EndPoint = end2;
                            center = mat.Transform(center);
                            // If the counter-clockwise sweep exceeds pi the angles are swapped;
                            // for start 0 and end 4.71 the arc becomes 4.71 to 0, a sweep of about
                            // 1.57, so the fillet takes the short way round.
                            double TmpAngle = Globals.FixAngle(endangle - startangle);
                            if (TmpAngle > 3.1415926535898)//Fillet.FilletLineArc expects an ACW arc.
                            {
                                TmpAngle = endangle;
                                endangle = startangle;
                                startangle = TmpAngle;
                            }
                        }

                        start1 = mat.Transform(start1);
                        end1 = mat.Transform(end1);
                    }
                    else
                    {
                        // Curves other than vdArc and vdLine are not supported; the method returns
                        // false and neither curve is changed.
                        return false;
                    }
                    if (res)//first entity is updated
                    {
                        // This line is updated only after a successful fillet, and both curves are
                        // refreshed before the arc is built.
                        this.StartPoint = start1; this.EndPoint = end1;

                        this.Update();

                        withObject.Update();
                        //create the arc
                        if (r != 0)
                        {
                            // The new arc takes its document from this line but its properties and
                            // extrusion from withObject; it is only returned through arc and not
                            // added to any collection here.
                            arc = new vdArc();
                            arc.SetUnRegisterDocument(this.Document);
                            arc.MatchProperties(withObject, null);
                            arc.Center = center;
                            arc.Radius = r;
                            arc.StartAngle = startangle;
                            arc.EndAngle = endangle;
                            arc.ExtrusionVector = withObject.ExtrusionVector;
                            arc.Update();
                        }
                    }
                }
                return res;
            }
            finally
            {
                // Restores the tolerances saved on entry whatever path left the try block.
                MiviTro.Geometry.Globals.DefaultPointEquality = cur_pt_;
                MiviTro.Geometry.Globals.DefaultLinearEquality = cur_ln_;
            }
        }

        /// <summary>
        /// Splits this line at a given point creating two new lines.
        /// </summary>
        /// <param name="point">The point to break the line.</param>
        /// <param name="newEntities">The newly created lines.</param>
        /// <returns>True if successful, otherwise false.</returns>
        public override bool Split(gPoint point, vdCollections.vdSelection newEntities)
        {
            // A point on either endpoint would leave a zero-length piece, so the split is refused
            // before any geometry is computed.
            if (Globals.AreEqualPoint(getStartPoint(), point))
            {
                return false;
            }
            if (Globals.AreEqualPoint(getEndPoint(), point))
            {
                return false;
            }
            // Points off the segment are rejected, which also keeps getParamAtPoint below from
            // throwing.
            if (this.PointOnCurve(point, false) == false)
            {
                return false;
            }
            gPoint intPoint = getClosestPointTo(point);
            if (intPoint == null)
            {
                return false;
            }


            // The split parameter is the distance from the start point plus the first offset
            // param; for a line from (0,0,0) to (10,0,0) split at (4,0,0) with no offset this is
            // 4, giving pieces 0..4 and 4..10.
            double param = getParamAtPoint(intPoint);
            double start = getStartParam(); ;
            double end = getEndParam();

            // The pieces are built from the raw fields and the split point; this line itself is
            // not modified or deleted here.
            gPoint pStart1 = new gPoint(this.mStartPoint);
            gPoint pEnd1 = this.getPointAtParam(param + this.getFirstOffsetParam());
            gPoint pStart2 = this.getPointAtParam(param + this.getFirstOffsetParam());
            gPoint pEnd2 = new gPoint(this.mEndPoint);

            //create 2 new entities
            vdLine line_1 = new vdLine();
            // Each piece copies this line's document and properties, then gets its own endpoints
            // through the setters.
            line_1.SetUnRegisterDocument(this.Document);
            line_1.MatchProperties(this, default(vdDocument));
            line_1.StartPoint = pStart1;
            line_1.EndPoint = pEnd1;

            vdLine line_2 = new vdLine();
            line_2.SetUnRegisterDocument(this.Document);
            line_2.MatchProperties(this, default(vdDocument));
            line_2.StartPoint = pStart2;
            line_2.EndPoint = pEnd2;


            // Pieces shorter than DefaultLinearEquality are dropped, so the result reports success
            // only if at least one non-degenerate piece was added.
            if (Globals.AreEqual(line_1.Length(), 0, Globals.DefaultLinearEquality) == false)
            {
                newEntities.AddItem(line_1);
            }
            if (Globals.AreEqual(line_2.Length(), 0, Globals.DefaultLinearEquality) == false)
            {
                newEntities.AddItem(line_2);
            }
            return (newEntities.Count > 0);
        }


        public override bool Break(gPoint p1, gPoint p2, out vdFigure newEntity)
        {
            newEntity = null;
            // Both picks are projected onto the line; if either projection fails, nothing is
            // changed and false is returned before the undo group is opened.
            gPoint firstPoint = getClosestPointTo(p1);
            gPoint secondPoint = getClosestPointTo(p2);
            if (firstPoint == null || secondPoint == null)
            {
                return false;
            }
            // The whole break is wrapped in one undo group so shortening this line and adding the
            // new line undo as a single step.
            if (this.Document != null)
            {
                this.Document.UndoHistory.StoreUndoGroup(true);
            }

            double paramfirst = getParamAtPoint(firstPoint);
            double paramsecond = getParamAtPoint(secondPoint);
            double start = getStartParam();
            double end = getEndParam();

            gPoint pStart1 = new gPoint(this.mStartPoint);
            gPoint pEnd1 = null;
            if (paramfirst > paramsecond)
            {
                double ptemp = paramfirst;
                paramfirst = paramsecond;
                paramsecond = ptemp;
            }

            pStart1 = new gPoint(this.mStartPoint);
            pEnd1 = this.getPointAtParam(paramfirst + this.getFirstOffsetParam());
            gPoint pStart2 = this.getPointAtParam(paramsecond + this.getFirstOffsetParam());
            gPoint pEnd2 = new gPoint(this.mEndPoint);

            // This line is shortened in place to the part before the first pick, through the
            // setters so the change enters the undo group.
            this.StartPoint = pStart1;
            this.EndPoint = pEnd1;
            this.Update();
            // The new line is added only when this line's owner is a vdEntities collection;
            // otherwise it is still returned through newEntity but not added anywhere.
            vdCollections.vdEntities parent_Entities = this.Owner as vdCollections.vdEntities;
            vdLine newline = new vdLine();
            newline.SetUnRegisterDocument(this.Document);
            newline.MatchProperties(this, null);
            newline.StartPoint = pStart2;
            newline.EndPoint = pEnd2;
            newEntity = newline;

            // A remainder shorter than DefaultLinearEquality, as when the second pick is at the
            // end point, is discarded and newEntity becomes null.
            if (Globals.AreEqual(newline.Length(), 0, Globals.DefaultLinearEquality))
            {
                newEntity = null;
            }

            if (parent_Entities != null)
            {
                if (newEntity != null)
                {
                    parent_Entities.AddItem(newEntity);
                }
            }
            // If the first pick was at the start point this line collapses to zero length and is
            // marked deleted instead of being kept.
            if (Globals.AreEqual(this.Length(), 0, Globals.DefaultLinearEquality))
            {
                this.Deleted = true;
            }
            if (this.Document != null)
            {
                this.Document.UndoHistory.StoreUndoGroup(false);
            }

            // Returns true once both picks project, even when no new line was created and this
            // line was deleted.
            return true;
        }

        public override bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints)
        {
            // A null entity yields false without touching intPoints.
            if (pEntity == null)
            {
                return false;
            }
            if (pEntity is vdLine)
            {
                vdLine line = (pEntity as vdLine);

                // Both endpoints of the other line lying within DefaultIntersectEquality of this
                // line means the two lines are collinear, which is handled as an overlap before
                // the single-point intersection.
                bool LineOnLine = Globals.AreEqual(Globals.distPointFromLine(line.StartPoint, this.StartPoint, this.EndPoint, false), 0, Globals.DefaultIntersectEquality)
                                && Globals.AreEqual(Globals.distPointFromLine(line.EndPoint, this.StartPoint, this.EndPoint, false), 0, Globals.DefaultIntersectEquality);

                // In the overlap case the intersect option is ignored: every endpoint of either
                // line that lies on the other segment is reported, and true means the segments
                // share at least one point.
                if (LineOnLine)
                {
                    gPoints pnts = new MiviTro.Geometry.gPoints();
                    if (Globals.PointOnLine3d(this.StartPoint, this.EndPoint, line.StartPoint))
                    {
                        pnts.Add(line.StartPoint);
                    }
                    if (Globals.PointOnLine3d(this.StartPoint, this.EndPoint, line.EndPoint))
                    {
                        pnts.Add(line.EndPoint);
                    }
                    if (Globals.PointOnLine3d(line.StartPoint, line.EndPoint, this.StartPoint))
                    {
                        pnts.Add(this.StartPoint);
                    }
                    if (Globals.PointOnLine3d(line.StartPoint, line.EndPoint, this.EndPoint))
                    {
                        pnts.Add(this.EndPoint);
                    }
                    // Duplicates are removed here because coincident endpoints would otherwise be
                    // reported twice.
                    pnts.RemoveEqualPoints();
                    intPoints.AddRange(pnts);
                    return (pnts.Count > 0);
                }
                gPoint intPoint = new gPoint();
                // A zero result means the lines have no intersection point (for example parallel),
                // in which case no option can succeed.
                int intNum = Geometry.Globals.IntersectionLL3D(this.StartPoint, this.EndPoint, line.StartPoint, line.EndPoint, intPoint);
                if (intNum == 0)
                {
                    return false;
                }

                // ExtendBoth accepts the intersection of the two infinite lines; ExtendArg
                // requires it to lie on this segment, ExtendThis on the other segment, and Near on
                // both.
                if (intersectOption == VdConstInters.VdIntExtendBoth)
                {
                    intPoints.Add(intPoint);
                    // RemoveEqualPoints runs over the whole intPoints collection, including points
                    // that were already in it before this call.
                    intPoints.RemoveEqualPoints();
                    return true;
                }
                else if (intersectOption == VdConstInters.VdIntExtendArg)
                {
                    if (Globals.PointOnLine3d(this.StartPoint, this.EndPoint, intPoint))
                    {
                        intPoints.Add(intPoint);
                        intPoints.RemoveEqualPoints();
                        return true;
                    }
                    return false;
                }
                else if (intersectOption == VdConstInters.VdIntExtendThis)
                {
                    if (Globals.PointOnLine3d(line.StartPoint, line.EndPoint, intPoint))
                    {
                        intPoints.Add(intPoint);
                        intPoints.RemoveEqualPoints();
                        return true;
                    }
                    return false;
                }
                else if (intersectOption == VdConstInters.VdIntNear)
                {
                    if (Globals.PointOnLine3d(line.StartPoint, line.EndPoint, intPoint) && Globals.PointOnLine3d(this.StartPoint, this.EndPoint, intPoint))
                    {
                        intPoints.Add(intPoint);
                        intPoints.RemoveEqualPoints();
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }

            //Added Support for intersecting with circles,arcs and ellipses.
            if (pEntity is vdCircle || pEntity is vdArc || pEntity is vdEllipse)
            {
                bool bRes = false;
                gPoint LineToInt0 = new gPoint();
                gPoint LineToInt1 = new gPoint();

                // The line is expressed in the other entity's own frame through the inverse of its
                // ECSMatrix, where the curve lies in the z = 0 plane.
                Matrix mat = pEntity.ECSMatrix.GetInvertion();

                gPoint p0 = mat.Transform(this.StartPoint);
                gPoint p1 = mat.Transform(this.EndPoint);

                // Unless the F2D flag is set, both line endpoints must lie on that plane within
                // DefaultPointOnPlaneEquality; a line that leaves the plane yields no
                // intersection.
                if ((vdOsnapPoints.globalFlags & (int)vdOsnapPoints.IntersectionFlags3D.F2D) == 0)
                //If we haven't set to 2d then we must ignore it
                {
                    //First of all the start & end point should be straight line(pointOnPlane)
                    if (!Globals.AreEqual(p0.z, 0, Globals.DefaultPointOnPlaneEquality) || !Globals.AreEqual(p1.z, 0, Globals.DefaultPointOnPlaneEquality))
                        return false;
                }
                // With F3D set, both z values are lowered by the smaller one so the lower endpoint
                // sits at z = 0; endpoints at z 3 and 5 become 0 and 2.
                if ((vdOsnapPoints.globalFlags & (int)vdOsnapPoints.IntersectionFlags3D.F3D) == (int)vdOsnapPoints.IntersectionFlags3D.F3D)
                //This flag can be used with F2D intersection.
                {
                    //set the z to the same Z,as this intersection should be done in the 
                    //WCS
                    double tmp = Math.Min(p0.z, p1.z);
                    p0.z -= tmp;
                    p1.z -= tmp;
                }

                // The curve centre is the origin of the transformed frame, so the 2D line-circle
                // test uses (0,0,0) rather than the stored center.
                gPoint centerinWcs = new gPoint();
                if (pEntity is vdCircle)
                {
                    vdCircle circle = (pEntity as vdCircle);

                    int numOfIntersections = Globals.IntersectionLC2D(p0, p1, centerinWcs, circle.Radius, LineToInt0, LineToInt1);


                    if (numOfIntersections == 0)
                    {
                        return false;
                    }
                    // The 2D routine gives only x and y; getLineZatXY fills in the z of the line
                    // at that position before the point is mapped back.
                    Globals.getLineZatXY(p0, p1, LineToInt0);

                    if (numOfIntersections > 1)
                    {
                        Globals.getLineZatXY(p0, p1, LineToInt1);
                    }

                    // Intersection points go back to world space through the circle's ECSMatrix;
                    // the second one is added only when two intersections were found.
                    gPoint thisInt0 = circle.ECSMatrix.Transform(LineToInt0);
                    gPoint thisInt1 = circle.ECSMatrix.Transform(LineToInt1);


                    // A full circle has no end to extend, so ExtendThis behaves like ExtendBoth,
                    // and ExtendArg like Near: only the line segment limits the result.
                    if (intersectOption == VdConstInters.VdIntExtendBoth || intersectOption == VdConstInters.VdIntExtendThis)
                    {
                        intPoints.Add(thisInt0);
                        if (numOfIntersections > 1)
                        {
                            intPoints.Add(thisInt1);
                        }
                        intPoints.RemoveEqualPoints();
                        return true;
                    }
                    else if (intersectOption == VdConstInters.VdIntExtendArg || intersectOption == VdConstInters.VdIntNear)
                    {
                        // Each candidate is checked separately, so one point may be kept and the
                        // other dropped; bRes is true if either was added.
                        if (Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt0))
                        {
                            intPoints.Add(thisInt0);
                            bRes = true;
                        }
                        if (numOfIntersections > 1 && Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt1))
                        {
                            intPoints.Add(thisInt1);
                            bRes = true;
                        }
                        intPoints.RemoveEqualPoints();
                        return bRes;
                    }
                    return false;

                }
                else if (pEntity is vdArc)
                {
                    vdArc arc = (pEntity as vdArc);
                    // Same line-circle test as for vdCircle, using the arc's radius; the arc's
                    // angles matter only for options that do not extend the arc.
                    int numOfIntersections = Globals.IntersectionLC2D(p0, p1, centerinWcs, arc.Radius, LineToInt0, LineToInt1);
                    if (numOfIntersections == 0)
                    {
                        return false;
                    }
                    Globals.getLineZatXY(p0, p1, LineToInt0);
                    if (numOfIntersections > 1)
                    {
                        Globals.getLineZatXY(p0, p1, LineToInt1);
                    }
                    gPoint thisInt0 = arc.ECSMatrix.Transform(LineToInt0);
                    gPoint thisInt1 = arc.ECSMatrix.Transform(LineToInt1);
                    if (intersectOption == VdConstInters.VdIntExtendBoth)
                    {
                        intPoints.Add(thisInt0);
                        if (numOfIntersections > 1)
                        {
                            intPoints.Add(thisInt1);
                        }
                        intPoints.RemoveEqualPoints();
                        return true;
                    }
                    else if (intersectOption == VdConstInters.VdIntExtendArg)
                    {
                        if (Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt0))
                        {
                            intPoints.Add(thisInt0);
                            bRes = true;
                        }
                        if (numOfIntersections > 1 && Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt1))
                        {
                            intPoints.Add(thisInt1);
                            bRes = true;
                        }
                        intPoints.RemoveEqualPoints();
                        return bRes;
                    }
                    else if (intersectOption == VdConstInters.VdIntExtendThis)
                    {
                        // ExtendThis extends the line but not the arc, so each candidate is tested
                        // against the arc's angle range using the point in the arc's frame, before
                        // mapping.
                        if (Globals.PointOnArc(centerinWcs, arc.Radius, arc.StartAngle, arc.EndAngle, LineToInt0))
                        {
                            intPoints.Add(thisInt0);
                            bRes = true;
                        }
                        if (numOfIntersections > 1 && Globals.PointOnArc(centerinWcs, arc.Radius, arc.StartAngle, arc.EndAngle, LineToInt1))
                        {
                            intPoints.Add(thisInt1);
                            bRes = true;
                        }
                        intPoints.RemoveEqualPoints();
                        return bRes;
                    }
                    else if (intersectOption == VdConstInters.VdIntNear)
                    {
                        // Near requires each candidate to lie both on this segment and within the
                        // arc's angle range.
                        if (Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt0) && Globals.PointOnArc(centerinWcs, arc.Radius, arc.StartAngle, arc.EndAngle, LineToInt0))
                        {
                            intPoints.Add(thisInt0);
                            bRes = true;
                        }
                        if (numOfIntersections > 1 && Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt1) && Globals.PointOnArc(centerinWcs, arc.Radius, arc.StartAngle, arc.EndAngle, LineToInt1))
                        {
                            intPoints.Add(thisInt1);
                            bRes = true;
                        }
                        intPoints.RemoveEqualPoints();
                        return bRes;
                    }
                    return false;
                }
                else if (pEntity is vdEllipse)
                {
                    vdEllipse elli = (pEntity as vdEllipse);
                    // The ellipse test uses only the major and minor lengths, so in the
                    // transformed frame the ellipse is centred on the origin.
                    int numOfIntersections = Globals.IntersectionLE2D(p0, p1, elli.MajorLength, elli.MinorLength, LineToInt0, LineToInt1);
                    if (numOfIntersections == 0)
                    {
                        return false;
                    }
                    Globals.getLineZatXY(p0, p1, LineToInt0);
                    if (numOfIntersections > 1)
                    {
                        Globals.getLineZatXY(p0, p1, LineToInt1);
                    }
                    gPoint thisInt0 = elli.ECSMatrix.Transform(LineToInt0);
                    gPoint thisInt1 = elli.ECSMatrix.Transform(LineToInt1);
                    if (intersectOption == VdConstInters.VdIntExtendBoth)
                    {
                        intPoints.Add(thisInt0);
                        if (numOfIntersections > 1)
                        {
                            intPoints.Add(thisInt1);
                        }
                        intPoints.RemoveEqualPoints();
                        return true;
                    }
                    else if (intersectOption == VdConstInters.VdIntExtendArg)
                    {
                        if (Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt0))
                        {
                            intPoints.Add(thisInt0);
                            bRes = true;
                        }
                        if (numOfIntersections > 1 && Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt1))
                        {
                            intPoints.Add(thisInt1);
                            bRes = true;
                        }
                        intPoints.RemoveEqualPoints();
                        return bRes;
                    }
                    else if (intersectOption == VdConstInters.VdIntExtendThis)
                    {
                        // With ExtendThis only the elliptic arc limits the result, checked with
                        // its start and end angles on the point in the ellipse's frame.
                        if (Globals.PointOnEllipticArc(elli.MajorLength, elli.MinorLength, elli.StartAngle, elli.EndAngle, LineToInt0))
                        {
                            intPoints.Add(thisInt0);
                            bRes = true;
                        }
                        if (numOfIntersections > 1 && Globals.PointOnEllipticArc(elli.MajorLength, elli.MinorLength, elli.StartAngle, elli.EndAngle, LineToInt1))
                        {
                            intPoints.Add(thisInt1);
                            bRes = true;
                        }
                        intPoints.RemoveEqualPoints();
                        return bRes;
                    }
                    else if (intersectOption == VdConstInters.VdIntNear)
                    {
                        // Near requires each candidate to be on this segment and inside the
                        // elliptic arc.
                        if (Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt0) && Globals.PointOnEllipticArc(elli.MajorLength, elli.MinorLength, elli.StartAngle, elli.EndAngle, LineToInt0))
                        {
                            intPoints.Add(thisInt0);
                            bRes = true;
                        }
                        if (numOfIntersections > 1 && Globals.PointOnLine3d(this.StartPoint, this.EndPoint, thisInt1) && Globals.PointOnEllipticArc(elli.MajorLength, elli.MinorLength, elli.StartAngle, elli.EndAngle, LineToInt1))
                        {
                            intPoints.Add(thisInt1);
                            bRes = true;
                        }
                        intPoints.RemoveEqualPoints();
                        return bRes;
                    }
                    return false;
                }

                // Any other type matching this branch's test gets no result.
                return false;//No other entity has been implemented.

            }

            //If it doesn't recognize it as a supported entity,let the pentity try.

            if (intersectOption == VdConstInters.VdIntExtendThis)
            {
                // Roles swap when the other entity computes the intersection, so ExtendThis and
                // ExtendArg are swapped to keep meaning the same segment; ExtendBoth and Near need
                // no change.
                intersectOption = VdConstInters.VdIntExtendArg;
            }
            else if (intersectOption == VdConstInters.VdIntExtendArg)
            {
                intersectOption = VdConstInters.VdIntExtendThis;
            }
            return pEntity.IntersectWith(this, intersectOption, intPoints);
        }

        public override double Area()
        {
            // A straight line encloses no area.
            return 0;
        }

        public override double Length()
        {
            // Measured in 3D, so a change in z alone also changes the length.
            return this.StartPoint.Distance3D(this.EndPoint);
        }

        public override double getStartParam()
        {
            // Parameters run from 0 at the start point to the length at the end point.
            return 0.0;
        }

        public override double getEndParam()
        {
            return this.Length();
        }

        public override double getDistAtParam(double param)
        {
            // Parameter and distance are the same quantity on a line, so this and getParamAtDist
            // return their input unchanged.
            return param;
        }

        public override double getParamAtDist(double dist)
        {
            return dist;
        }

        public override double getDistAtPoint(gPoint pt)
        {
            // Reuses getParamAtPoint, so it throws the same exception for a point off the line.
            return this.getParamAtPoint(pt);
        }

        public override gPoint getPointAtDist(double dist)
        {
            return this.getPointAtParam(dist);
        }

        public override gPoint getStartPoint()
        {
            // Returns a new point built from the field, so a caller can change the result without
            // moving the line.
            return new gPoint(this.mStartPoint);
        }

        public override gPoint getEndPoint()
        {
            return new gPoint(this.mEndPoint);
        }

        public override double getParamAtPoint(gPoint pt)
        {
            // Points off the segment, or whose distance gives an invalid parameter, raise
            // vdGeneralException instead of returning a value.
            if (!this.PointOnCurve(pt, false))
            {
                throw new vdGeneralException("Wrong input param.");
            }

            double dist;
            // The distance from the start point is shifted by getFirstOffsetParam before the range
            // check.
            dist = pt.Distance3D(this.mStartPoint) + this.getFirstOffsetParam();
            if (!this.IsParamValid(dist))
            {
                throw new vdGeneralException("Wrong input param.");
            }
            return dist;
        }

        public override gPoint getPointAtParam(double param)
        {
            // Out-of-range parameters throw vdGeneralException before any interpolation.
            if (!this.IsParamValid(param))
            {
                throw new vdGeneralException("Wrong input param.");
            }
            //Apply Rule of Three :)
            double x = this.StartPoint.x + (this.EndPoint.x - this.StartPoint.x) * param / this.Length();
            // Linear interpolation by param over the length: a line from (0,0,0) to (10,0,0) at
            // param 2.5 gives (2.5,0,0).
            double y = this.StartPoint.y + (this.EndPoint.y - this.StartPoint.y) * param / this.Length();
            double z = this.StartPoint.z + (this.EndPoint.z - this.StartPoint.z) * param / this.Length();
            return new gPoint(x, y, z);
        }

        public override bool PointOnCurve(gPoint pt, bool IsInECS)
        {
            if (!IsInECS)
            {
                // Points not flagged as ECS are tested directly against the segment with
                // DefaultVectorEquality.
                return Globals.PointOnLine3d(this.StartPoint, this.EndPoint, pt, Globals.DefaultVectorEquality);
            }
            // ECS input is first mapped with ECSMatrix and then tested through the non-ECS path.
            gPoint inWcs = this.ECSMatrix.Transform(pt);
            return PointOnCurve(inWcs, false);
        }

        /// <summary>
        /// <see cref="MiviTro.Professional.vdPrimaries.vdPrimary.MatchProperties"/>
        /// </summary>
        public override void MatchProperties(MiviTro.Professional.vdObjects.vdPrimary _from, MiviTro.Professional.vdObjects.vdDocument thisdocument)
        {
            // Matching a line to itself returns at once, as copying its own points would change
            // nothing.
            if (this == _from)
            {
                return;
            }
            // Base properties are copied for any source, the endpoints only when the source is a
            // vdLine, and they go through the setters so events and history are raised.
            base.MatchProperties(_from, thisdocument);
            vdLine line = _from as vdLine;
            if (line == null)
            {
                return;
            }
            this.StartPoint = line.StartPoint;
            this.EndPoint = line.EndPoint;
        }

        public override bool getOsnapPoints(Matrix object2viewcs, MiviTro.Geometry.OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            if (mode == MiviTro.Geometry.OsnapMode.None)
            {
                return false;
            }
            // The count before adding is kept so the return value can report whether this mode
            // added any point.
            int start = osnaps.Count;
            switch (mode)
            {
                case Geometry.OsnapMode.Centre:
                    {
                        // The Centre mode reports the start point as the snap point.
                        osnaps.AddItem(new OsnapPoint(StartPoint, mode, object2viewcs, ECSMatrix,
                            MiviTro.Geometry.OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                    }
                    break;
                case Geometry.OsnapMode.End:
                    {
                        osnaps.AddItem(new OsnapPoint(StartPoint, mode, object2viewcs, ECSMatrix, MiviTro.Geometry.OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                        osnaps.AddItem(new OsnapPoint(EndPoint, mode, object2viewcs, ECSMatrix, MiviTro.Geometry.OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                        // With a non-zero thickness each endpoint also gets a snap at the
                        // thickness-raised copy, one for the base and one for the top edge.
                        if (!Globals.AreEqual(this.Thickness, 0, Globals.DefaultLinearEquality))
                        {
                            osnaps.AddItem(new OsnapPoint(StartPoint, Thickness, mode, object2viewcs, ECSMatrix,
                            MiviTro.Geometry.OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                            osnaps.AddItem(new OsnapPoint(EndPoint, Thickness, mode, object2viewcs, ECSMatrix, MiviTro.Geometry.OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                        }
                    }
                    break;
                case Geometry.OsnapMode.Midpoint:
                    {
                        osnaps.AddItem(new OsnapPoint(gPoint.MidPoint(StartPoint, EndPoint), mode, object2viewcs, ECSMatrix, MiviTro.Geometry.OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                        if (!Globals.AreEqual(this.Thickness, 0, Globals.DefaultLinearEquality))
                        {
                            osnaps.AddItem(new OsnapPoint(gPoint.MidPoint(StartPoint, EndPoint), Thickness, mode, object2viewcs, ECSMatrix, MiviTro.Geometry.OsnapPoint.PointCoordSystem.ECS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                        }

                    }
                    break;
                case Geometry.OsnapMode.Intersection:
                case Geometry.OsnapMode.NearestTo:
                    {
                        bool ForceOnLine = true;
                        // The snap is computed in view space after removing this entity's ECS; the
                        // result is mapped back with the inverse of object2viewcs only and
                        // reported as WCS.
                        Matrix intmat = new Matrix(ECSMatrix.GetInvertion());
                        intmat.Multiply(object2viewcs);//remove ecs of this entity, so to work bettern in osnap.
                        gPoint pt = Globals.LineNearestTo(intmat.Transform(StartPoint), intmat.Transform(EndPoint), pickPoi, true, ForceOnLine, true);
                        if (pt != null)
                        {
                            pt = object2viewcs.GetInvertion().Transform(pt);
                            osnaps.AddItem(new OsnapPoint(pt, mode, object2viewcs, ECSMatrix, MiviTro.Geometry.OsnapPoint.PointCoordSystem.WCS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                            if (!Globals.AreEqual(this.Thickness, 0, Globals.DefaultLinearEquality))
                            {
                                // The raised edge is tested the same way but with the last flag
                                // false, which skips the point-on-line test for this second
                                // candidate.
                                pt = Globals.LineNearestTo(intmat.Transform(new gPoint(StartPoint, Thickness)),
                                    intmat.Transform(new gPoint(EndPoint, Thickness)), pickPoi, true, ForceOnLine, false);//no test of pointOnLine3d
                                if (pt != null)
                                {
                                    pt = object2viewcs.GetInvertion().Transform(pt);
                                    osnaps.AddItem(new OsnapPoint(pt, mode, object2viewcs, ECSMatrix, MiviTro.Geometry.OsnapPoint.PointCoordSystem.WCS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                                }
                            }
                        }
                    }
                    break;
                case Geometry.OsnapMode.Perpendicular:
                    {
                        // Perpendicular needs a previous point; without LastPoi this mode adds
                        // nothing and the method returns false.
                        if (LastPoi != null)
                        {
                            Matrix intmat = new Matrix(ECSMatrix.GetInvertion());
                            intmat.Multiply(object2viewcs);//remove ecs of this entity, so to work bettern in osnap.
                            // The foot of the perpendicular from LastPoi to the line is found in
                            // view space and mapped back like the nearest-point snap.
                            gPoint pt = Globals.LineNearestTo(intmat.Transform(StartPoint), intmat.Transform(EndPoint), LastPoi, false);
                            if (pt != null)
                            {
                                pt = object2viewcs.GetInvertion().Transform(pt);
                                osnaps.AddItem(new OsnapPoint(pt, mode, object2viewcs, ECSMatrix, MiviTro.Geometry.OsnapPoint.PointCoordSystem.WCS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                                if (!Globals.AreEqual(this.Thickness, 0, Globals.DefaultLinearEquality))
                                {
                                    pt = Globals.LineNearestTo(intmat.Transform(new gPoint(StartPoint, Thickness)),
                                        intmat.Transform(new gPoint(EndPoint, Thickness)), LastPoi, false);
                                    if (pt != null)
                                    {
                                        pt = object2viewcs.GetInvertion().Transform(pt);
                                        osnaps.AddItem(new OsnapPoint(pt, mode, object2viewcs, ECSMatrix, MiviTro.Geometry.OsnapPoint.PointCoordSystem.WCS, this, osnaps.RenderingObject as IvdRenderViewProperties));
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
            return osnaps.Count != start;
        }

        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            // Empty index lists or a zero move return early, so nothing changes and no update is
            // triggered.
            if (Indexes == null || Indexes.Count == 0 || (dx == 0 && dy == 0 && dz == 0))
            {
                return;
            }
            // A handler that returns true takes over the move and the default handling is skipped.
            if (RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz))
            {
                return;
            }

            if (mGipPoints != null)
            {
                // A cached grip list whose size no longer matches the expected grip count, for
                // example after the middle-grip setting changed, is discarded and rebuilt.
                if (mGipPoints.Count != this.GetValidGripPointsItems())
                {
                    mGipPoints = null;
                }
            }
            gPoints gips = GetGripPoints();
            //WCS!Not ECS.
            ECSMatrix.GetInvertion().Transform(gips);
            // When every grip is selected the whole line is translated once with Transformby
            // instead of moving each grip.
            if (Indexes.Count == gips.Count)
            {
                Matrix mat = new Matrix();
                mat.TranslateMatrix(dx, dy, dz);
                this.Transformby(mat);
            }
            else
            {
                foreach (int index in Indexes)
                {
                    // Index 0 is the start grip, 1 the end grip and 2 the middle grip, the order
                    // GetGripPoints creates them; each listed index applies its own shift in turn.
                    switch (index)
                    {
                        case 0:
                            this.StartPoint += new gPoint(dx, dy, dz);
                            break;
                        case 1:
                            this.EndPoint += new gPoint(dx, dy, dz);
                            break;
                        case 2://Move whole line
                            this.StartPoint += new gPoint(dx, dy, dz);
                            this.EndPoint += new gPoint(dx, dy, dz);
                            break;
                    }
                }
            }
            // Update runs after every path that reached this point, including the full
            // translation.
            this.Update();
        }

        public override gPoints GetGripPoints()
        {
            // Grips are cached in mGipPoints; MoveGripPointsAt discards the cache when its size no
            // longer fits the middle-grip setting.
            if (mGipPoints != null)
            {
                return this.mGipPoints;
            }
            mGipPoints = new gPoints();
            // A handler that returns true supplies the grips itself and the default start, end and
            // middle points are not added.
            if (RaiseOnGetGripPoints(mGipPoints))
            {
                return mGipPoints;
            }
            // Clones are stored so moving a grip point does not move the line's own points.
            mGipPoints.Add((gPoint)StartPoint.Clone());
            mGipPoints.Add((gPoint)EndPoint.Clone());
            if (Document != null && Document.GlobalRenderProperties != null)
                if (Document.GlobalRenderProperties.EnableMiddleGripForLines)
                    mGipPoints.Add(gPoint.MidPoint((gPoint)StartPoint.Clone(), (gPoint)EndPoint.Clone()));

            return mGipPoints;
        }

        public override int GetValidGripPointsItems()
        {
            // Three grips when the document enables the middle grip for lines, otherwise two,
            // matching what GetGripPoints builds.
            if (Document != null && Document.GlobalRenderProperties != null)
                if (Document.GlobalRenderProperties.EnableMiddleGripForLines)
                    return 3;
            return 2;
        }

        #endregion
        /// <summary>
        /// <see cref="MiviTro.Professional.vdPrimaries.vdPrimary.InitializeProperties"/>
        /// </summary>
        public override void InitializeProperties()
        {
            // Both points are reset to the origin in place through CopyFrom, without going through
            // the setters, before the base class resets its properties.
            StartPoint.CopyFrom(new gPoint());
            EndPoint.CopyFrom(new gPoint());
            base.InitializeProperties();
        }
        /// <summary>
        /// <see cref="MiviTro.Professional.vdPrimaries.vdPrimary.ToString"/>
        /// </summary>
        public override string ToString()
        {
            // The display text is a localized lookup keyed by the runtime type name.
            return GlobalizedDictionary.Dictionary[this.GetType().Name];
        }

        public override gPoints GetSamplePoints(int curveResolution, double pixelSize)
        {

            // A line needs no subdivision, so resolution and pixel size are ignored and only the
            // two endpoints are returned.
            gPoints pnts = new gPoints();
            pnts.Add((gPoint)StartPoint.Clone());
            pnts.Add((gPoint)EndPoint.Clone());
            //WCS
            Matrix wcsMat = ECSMatrix.GetInvertion();
            wcsMat.Transform(pnts);
            return pnts;
        }



        public override void Transformby(Matrix mat)
        {
            // An identity matrix returns early, so no modify events or base transform run.
            if (mat.IsUnitMatrix())
            {
                return;
            }
            // Both points go through the setters, then the base class applies the same matrix to
            // the remaining properties.
            this.StartPoint = mat.Transform(this.StartPoint);
            this.EndPoint = mat.Transform(this.EndPoint);
            base.Transformby(mat);//Pass through OCS,ECS

        }

        /// <summary>
        /// <see cref="MiviTro.Professional.vdPrimaries.vdPrimary.Draw"/>
        /// </summary>
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            // The lock keeps Draw from running while another thread holds the object's lock, such
            // as the BoundingBox getter filling its cache.
            lock (this)
            {
                // If ListStart handles the entity, the render status is returned at once and
                // AfterDraw is not called.
                if (this.ListStart(render))
                {
                    return render.StatusDraw;
                }

                vdRender.DrawStatus res = base.Draw(render);
                if (res == vdRender.DrawStatus.Draw_Continue)
                {
                    // A flat line with default extrusion and zero thickness is drawn directly from
                    // its two points.
                    if (((gPoint)ExtrusionVector).AreEqual(Vector.v001, Globals.DefaultVectorEquality) && Globals.AreEqual(Thickness, 0, Globals.DefaultLinearEquality))
                    {

                        render.DrawLine(this, StartPoint, EndPoint);
                    }
                    else
                    {
                        // Otherwise sample points are drawn as a polyline with thickness under
                        // ECSMatrix; PushMatrix and PopMatrix are paired so later figures are not
                        // drawn with this matrix.
                        mSamplePoints = GetSamplePointsThis(render.CurveResolution, render.CurveResPixelSize);//Always create sampled points.
                        render.PushMatrix(ECSMatrix);
                        render.DrawPLine(this, mSamplePoints, this.Thickness);
                        render.PopMatrix();
                    }

                    res = render.StatusDraw;
                }
                // AfterDraw runs whether or not the base Draw allowed drawing, and ListEnd may
                // replace the final status.
                this.AfterDraw(render);
                if (this.ListEnd(render))
                {
                    res = render.StatusDraw;
                }

                return res;
            }
        }

        /// <summary>
        /// Converts this line to a vdPolyline object.
        /// </summary>
        /// <returns>A vdPolyline object that represents this line.</returns>
        public vdPolyline AsPolyline()
        {
            // The polyline copies this line's properties and gets the two endpoints as its only
            // vertices; unlike getOffsetCurve, no document is attached here.
            vdPolyline l = new vdPolyline();
            l.MatchProperties(this, null);
            l.VertexList = new Vertexes();
            l.VertexList.Add(StartPoint);
            l.VertexList.Add(EndPoint);
            return l;
        }

        public override vdPolyface ToMesh(int CurveResolution)
        {
            // A single region from the two sample points is passed to the shared mesh builder,
            // which extrudes it by Thickness.
            gPoints pnts = GetSamplePoints(CurveResolution, 0);
            vdArray<gPoints> regions = new vdArray<gPoints>();
            regions.AddItem(pnts);
            return vdFigure.ToMesh(this, regions, this.Thickness, false, false);
        }

        /// <summary>
        /// This method can be used to create an new object by chamfering two vdlines.
        /// </summary>
        /// <param name="line1">Input line</param>
        /// <param name="line2">The other input line</param>
        /// <param name="resultline">The line created between the two lines.</param>
        /// <param name="Method">Chamfer method</param>
        /// <param name="Trim">True if pout should be trimmed</param>
        /// <param name="argument1">Chamfer argument 1</param>
        /// <param name="argument2">Chamfer argument 2</param>
        /// <returns>true if successful,otherwise false.</returns>
        public static bool ChamferLines(vdLine line1, vdLine line2, out vdLine resultline, 
              vdDocument.ChamferMethodEnum Method, bool Trim, double argument1, double argument2)
        {
            // resultline stays null on every false return; the input lines are changed only on
            // success and only when Trim is set.
            resultline = null;
            if (line1 == null || line2 == null)
            {
                return false;
            }

            gPoint intersectionPoint = new gPoint();
            // The chamfer needs an intersection of the two lines; a zero result ends the method
            // before any point is computed.
            int intNum = Geometry.Globals.IntersectionLL3D(line1.StartPoint, line1.EndPoint, line2.StartPoint, line2.EndPoint, intersectionPoint);
            if (intNum == 0)
            {
                return false;
            }

            gPoint p1 = null;
            gPoint p2 = null;
            // In the distances method each line keeps the part toward its endpoint farther from
            // the intersection, and the chamfer point is placed on the vector from the
            // intersection toward that endpoint, scaled by the argument for that line.
            if (Method == vdDocument.ChamferMethodEnum.distances)
            {
                gPoint l1start = line1.StartPoint;
                gPoint l1end = line1.EndPoint;
                if (l1start.Distance3D(intersectionPoint) > l1end.Distance3D(intersectionPoint))
                {
                    p1 = intersectionPoint + new Vector(intersectionPoint, line1.StartPoint) * argument1;
                    // A chamfer point that falls outside the kept part of line1 makes the chamfer
                    // fail.
                    if (!Globals.PointOnLine3d(l1start, intersectionPoint, p1))
                        return false;
                    gPoint l2start = line2.StartPoint;
                    gPoint l2end = line2.EndPoint;
                    if (l2start.Distance3D(intersectionPoint) > l2end.Distance3D(intersectionPoint))
                    {
                        p2 = intersectionPoint + new Vector(intersectionPoint, line2.StartPoint) * argument2;
                        if (!Globals.PointOnLine3d(intersectionPoint, l2start, p2))
                            return false;
                        if (p1 == null || p2 == null)
                        {
                            return false;
                        }

                        // The result line is created in line1's document through the constructor
                        // that raises modify events for its points.
                        resultline = new vdLine(line1.Document, p1, p2);
                        if (Trim)
                        {
                            // With Trim, the endpoint of each line nearer the intersection is
                            // moved to its chamfer point; here both near ends are the end points.
                            line1.EndPoint = p1;
                            line2.EndPoint = p2;
                            line1.Update(); line2.Update();
                        }
                    }
                    else// distance(interesection,start2)< from distance(intersection,end2)
                    {
                        // Here line2's start is nearer the intersection, so the chamfer point is
                        // placed toward its end point and Trim moves its start point.
                        p2 = intersectionPoint + new Vector(intersectionPoint, line2.EndPoint) * argument2;
                        if (!Globals.PointOnLine3d(intersectionPoint, l2end, p2))
                            return false;
                        if (p1 == null || p2 == null)
                        {
                            return false;
                        }

                        resultline = new vdLine(line1.Document, p1, p2);
                        if (Trim)
                        {
                            line1.EndPoint = p1;
                            line2.StartPoint = p2;
                            line1.Update(); line2.Update();
                        }
                    }
                }
                else//distance(intersection,start1)< from distance(intersection,end1)
                {
                    // Line1's start is nearer the intersection, so p1 is placed toward its end
                    // point and Trim moves its start point instead.
                    p1 = intersectionPoint + new Vector(intersectionPoint, line1.EndPoint) * argument1;
                    if (!Globals.PointOnLine3d(l1end, intersectionPoint, p1))
                        return false;
                    gPoint l2start = line2.StartPoint;
                    gPoint l2end = line2.EndPoint;
                    if (l2start.Distance3D(intersectionPoint) > l2end.Distance3D(intersectionPoint))
                    {
                        p2 = intersectionPoint + new Vector(intersectionPoint, line2.StartPoint) * argument2;
                        if (!Globals.PointOnLine3d(intersectionPoint, l2start, p2))
                            return false;

                        if (p1 == null || p2 == null)
                        {
                            return false;
                        }
                        resultline = new vdLine(line1.Document, p1, p2);
                        if (Trim)
                        {
                            line1.StartPoint = p1;
                            line2.EndPoint = p2;
                            line1.Update(); line2.Update();
                        }
                    }
                    else// distance(interesection,start2)< from distance(intersection,end2)
                    {
                        p2 = intersectionPoint + new Vector(intersectionPoint, line2.EndPoint) * argument2;
                        if (!Globals.PointOnLine3d(intersectionPoint, l2end, p2))
                            return false;
                        if (p1 == null || p2 == null)
                        {
                            return false;
                        }

                        resultline = new vdLine(line1.Document, p1, p2);
                        if (Trim)
                        {
                            line1.StartPoint = p1;
                            line2.StartPoint = p2;
                            line1.Update(); line2.Update();
                        }
                    }
                }
            }
            else
            {
                // In the other method argument1 is a distance along line1 and argument2 an angle
                // from it, in the units GetAngle returns; the work is done on local copies in a
                // flattened frame.
                gPoint l1start = line1.StartPoint;
                gPoint l1end = line1.EndPoint;
                gPoint l2start = line2.StartPoint;
                gPoint l2end = line2.EndPoint;
                p1 = new gPoint();
                p2 = new gPoint();

                Vector extrusion;
                // The plane is found from line1 and line2's start; if that fails, for example when
                // line2's start is collinear with line1, its end point is tried before giving up.
                if (!Vector.CalculateNormal3P(l1start, l1end, l2start, out extrusion))
                {
                    if (!Vector.CalculateNormal3P(l1start, l1end, l2end, out extrusion))
                        return false;
                }

                Matrix mat = new Matrix();
                // All points, including the intersection, are moved into the plane's frame so the
                // polar angle below is measured in that plane.
                mat.ApplyWCS2ECS(extrusion);
                l1start = mat.Transform(l1start);
                l1end = mat.Transform(l1end);
                l2start = mat.Transform(l2start);
                l2end = mat.Transform(l2end);
                intersectionPoint = mat.Transform(intersectionPoint);
                Matrix wcsmat;
                if (l1start.Distance3D(intersectionPoint) > l1end.Distance3D(intersectionPoint))
                {
                    p1 = intersectionPoint + new Vector(intersectionPoint, l1start) * argument1;
                    if (!Globals.PointOnLine3d(l1start, intersectionPoint, p1))
                        return false;
                    // p1p lies at unit distance from p1 in the direction of line1's kept part
                    // turned by argument2; the chamfer line runs from p1 through p1p.
                    gPoint p1p = p1.Polar(Globals.FixAngle(intersectionPoint.GetAngle(l1start) - argument2), 1);
                    // Only a result of exactly 1 is accepted as a usable intersection between
                    // line2 and the chamfer direction.
                    int int_result = Globals.IntersectionLL3D(l2start, l2end, p1, p1p, p2);
                    if (int_result == 1)
                    {
                        // The end of line2 nearer the intersection is the one trimmed; p2 must lie
                        // on the kept part of line2.
                        if (l2start.Distance3D(intersectionPoint) > l2end.Distance3D(intersectionPoint))
                        {
                            if (!Globals.PointOnLine3d(intersectionPoint, l2start, p2))
                                return false;
                            if (Trim)
                            {
                                l1end = p1; l2end = p2;
                            }
                        }
                        else
                        {
                            if (!Globals.PointOnLine3d(intersectionPoint, l2end, p2))
                                return false;
                            if (Trim)
                            {
                                l1end = p1; l2start = p2;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Mirror of the branch above when line1's start is nearer the intersection: p1
                    // is placed toward its end point and Trim moves its start point.
                    p1 = intersectionPoint + new Vector(intersectionPoint, l1end) * argument1;
                    if (!Globals.PointOnLine3d(l1end, intersectionPoint, p1))
                        return false;
                    gPoint p1p = p1.Polar(Globals.FixAngle(intersectionPoint.GetAngle(l1end) - argument2), 1);
                    int result_int = Globals.IntersectionLL3D(l2start, l2end, p1, p1p, p2);
                    if (result_int == 1)
                    {
                        if (l2start.Distance3D(intersectionPoint) > l2end.Distance3D(intersectionPoint))
                        {
                            if (!Globals.PointOnLine3d(intersectionPoint, l2start, p2))
                                return false;
                            if (Trim)
                            {
                                l1start = p1; l2end = p2;
                            }
                        }
                        else
                        {
                            if (!Globals.PointOnLine3d(intersectionPoint, l2end, p2))
                                return false;
                            if (Trim)
                            {
                                l1start = p1; l2start = p2;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                //transform back.
                wcsmat = mat.GetInvertion();

                l1start = wcsmat.Transform(l1start);
                l1end = wcsmat.Transform(l1end);
                l2start = wcsmat.Transform(l2start);
                l2end = wcsmat.Transform(l2end);
                p1 = wcsmat.Transform(p1);
                p2 = wcsmat.Transform(p2);


                resultline = new vdLine(line1.Document, p1, p2);
                // The input lines are changed only after the result line exists, and only with
                // Trim; without Trim the local trimmed copies are discarded.
                if (Trim)//it is an option creating new entity through its constructor, so we are changing the other entities later.
                {
                    line1.StartPoint = l1start;
                    line1.EndPoint = l1end;
                    line2.StartPoint = l2start;
                    line2.EndPoint = l2end;
                    line1.Update(); line2.Update();
                }
            }
            return true;
        }

        public override void Serialize(MiviTro.Serialize.Serializer serializer)
        {
            base.Serialize(serializer);
            // The raw fields are written, so points never read through their getters are passed to
            // the serializer as they are.
            serializer.Serialize(mStartPoint, "StartPoint");
            serializer.Serialize(mEndPoint, "EndPoint");
        }


        public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
        {
            // The base class gets first chance at every field; only fields it does not consume are
            // matched here.
            if (base.DeSerialize(deserializer, fieldname, value))
            {
                return true;
            }
            if (fieldname == "StartPoint")
            {
                // The deserialized point becomes the field directly, without modify events or
                // history.
                this.mStartPoint = (gPoint)value;
            }
            else if (fieldname == "EndPoint")
            {
                this.mEndPoint = (gPoint)value;
            }
            else
            {
                // Returning false reports the field as unrecognised.
                return false;
            }
            return true;
        }

        bool MiviTro.Geometry.ISegment.PointOnThis(Geometry.gPoint pt, bool IsInECS)
        {
            // The explicit ISegment member uses the same test as PointOnCurve, including the ECS
            // handling.
            return this.PointOnCurve(pt, IsInECS);
        }
        #region IAlgoObject Members

        /// <summary>
        /// <see cref="Geometry.IAlgoObject.GetCompareHash"/>
        /// </summary>
        public override int GetCompareHash()
        {
            // Combines the type and both endpoints with the 17 and 23 multipliers; since start and
            // end enter in order, a reversed line generally hashes differently.
            int hash = 17;

            hash = (hash * 23) + base.GetType().GetHashCode();

            hash = (hash * 23) + MiviTro.Geometry.Globals.GetCompareHash(StartPoint);
            hash = (hash * 23) + MiviTro.Geometry.Globals.GetCompareHash(EndPoint);

            return hash;
        }
        #endregion
    }
}

/*
 * Models a multiline: a path of vertices drawn as several parallel offset lines. A multiline style
 * supplies each line's offset, color, line type and weight, and ScaleFactor and Justification
 * position those lines around the path. Geometry is built lazily from sample points of the vertex
 * list. GetDrawEntities caches one list of offset segments per style element in
 * mMultilineSegments. Cap arcs, cap and miter lines, and fill quads are then derived from those
 * cached segments, so the element segments must exist before them. Draw, Explode, IntersectWith
 * and GetSegmentPoints all run this chain, Update discards every cache so it rebuilds on next use,
 * and curve queries such as distance, parameter, trim and break work on a temporary polyline built
 * from the vertices.
 */
namespace MiviTro.Professional.vdFigures
{
    using System;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Serialize;
    using MiviTro.Geometry;
    using MiviTro.Professional.vdPrimaries;
    using MiviTro.Render;
    using MiviTro.Professional.Constants;
    using MiviTro.Professional.PropertyList;
    using MiviTro.Professional.vdCollections;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Collections.Generic;
    using MiviTro.Generics;


    /// <summary>
    /// This is the vdMultiline class. 
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdMultiline))]
    [System.Runtime.InteropServices.Guid("D3542F44-6B5D-44b1-ACF4-DC2D63B26CFD")]
    public class vdMultiline : vdCurve, IvdMultiline
    {
        #region variables
        /// <summary>
        /// The style that supplies element offsets, colors, line types, weights, cap flags and fill
        /// settings. It is set from the document's active or Standard style in
        /// InternalsetDocumentDefaults, and is excluded from the object walker.
        /// </summary>
        [IgnoreFromObjectWalker]
        vdMultilineStyle mMultilineStyle;
        /// <summary>
        /// Multiplier applied to each style element offset in GetDrawEntities. It also becomes the
        /// line type scale of each element pen. InitializeProperties restores this same value of
        /// 20.
        /// </summary>
        double mScaleFactor = 20.0;
        /// <summary>
        /// Decides how the style offsets sit relative to the vertex path: Middle uses them as
        /// given, while Bottom and Top shift them against the last or first element offset. Middle
        /// is the default, and Serialize omits it.
        /// </summary>
        VdConstMultilineJustification mJustification = VdConstMultilineJustification.Middle;
        /// <summary>
        /// This entity's own bits: IsClosed, SupressStartCaps and SupressEndCaps are read in this
        /// class. They are kept apart from the style's VdMultilineFlags. A zero value is not
        /// written by Serialize.
        /// </summary>
        VdConstMultilineFlags mFlags;
        /// <summary>
        /// The defining path. The VertexList getter creates it on first read, so that property
        /// never returns null, while GetSamplePoints reads the field directly and returns no points
        /// while it is still null.
        /// </summary>
        Vertexes mVertexList;
        /// <summary>
        /// Closed state stored by Draw, Explode and IntersectWith from isClosed just before they
        /// call GetDrawEntities. GetDrawEntities reads it to decide whether the first and last
        /// segments meet at a shared corner or end on cap lines.
        /// </summary>
        bool mIsClosed;
        [IgnoreFromObjectWalker]
        internal int mMaxSegment = -1;
        [IgnoreFromObjectWalker]
        internal vdArray<vdArray<MultilineSegmentLine>> mMultilineSegments;
        [IgnoreFromObjectWalker]
        vdArray<vdArray<MultilineSegmentArc>> mSecondaryArcSegments;
        [IgnoreFromObjectWalker]
        vdArray<vdArray<MultilineSegmentLine>> mSecondaryLineSegments;
        [IgnoreFromObjectWalker]
        private MultiLineJoints mJoints;

        [IgnoreFromObjectWalker]
        internal vdArray<gPoints> mFillpts;
        #endregion
        
        #region Constructors
        /// <summary>
        ///  Default constructor.
        /// </summary>
        public vdMultiline(vdDocument doc) : this()
        {
            // The document is set first because setDocumentDefaults, which runs next, takes the
            // document's active multiline style, or its Standard style, and stores it in
            // mMultilineStyle.
            this.SetUnRegisterDocument(doc);
            this.setDocumentDefaults();
        }
        /// <summary>
        /// Default Constructor
        /// </summary>
        public vdMultiline()
            : base()
        { }
        #endregion

        #region Properties

        /// <summary>
        ///   Get/Set the ScaleFactor of the vdMultiline object.
        /// </summary>
        [GlobalizedDisplayName("ScaleFactor")]
        [GlobalizedDescription("Get/Set the ScaleFactor of the vdMultiline object.")]
        [GlobalizedCategory("Geometry")]
        public double ScaleFactor
        {
            get
            {
                return this.mScaleFactor;
            }
            set
            {
                // Values equal within the length tolerance of Globals.AreEqualLength are treated
                // as no change, so they produce no events and no history entry.
                if (Globals.AreEqualLength(this.ScaleFactor, value))
                    return;
                // A before-modify handler can refuse the new value; then the field, history and
                // joints stay as they were.
                if (!this.RaiseOnBeforeModify("ScaleFactor", value))
                    return;
                // History is recorded before the field changes. Joints are then dropped because
                // FixJoints divided their offsets by the old scale, so they no longer match the
                // new one.
                AddHistory("ScaleFactor", value);
                this.mScaleFactor = value;
                UpdateJoints();
                this.RaiseOnAfterModify("ScaleFactor");
            }
        }

        /// <summary>
        ///   Get/Set the vdMultilineStyle object that the vdMultiline object will use.
        /// </summary>
        [TypeConverter(typeof(MultiLineTypeConverterNoExpand))]
        [GlobalizedDisplayName("MultilineStyle")]
        [GlobalizedDescription("Get/Set the vdMultilineStyle object that the vdMultiline object will use.")]
        [GlobalizedCategory("Geometry")]
        public vdMultilineStyle MultilineStyle
        {
            get
            {
                return this.mMultilineStyle;
            }
            set
            {
                // Reference comparison: assigning the object already held returns at once, with no
                // events.
                if (this.mMultilineStyle == value)
                    return;
                if (!this.RaiseOnBeforeModify("MultilineStyle", (object)value))
                    return;
                // A deleted style given to a multiline that is itself not deleted is marked
                // undeleted before it is stored, so the entity does not refer to a removed style.
                if ((!this.Deleted) && (value != null) && (value.Deleted))
                {
                    value.Deleted = false;
                }
                AddHistory("MultilineStyle", value);
                this.mMultilineStyle = value;
                // Joint offsets were converted against this style's first element offset in
                // FixJoints, so they are discarded together with the old style.
                UpdateJoints();
                this.RaiseOnAfterModify("MultilineStyle");
            }
        }

        /// <summary>
        ///   Get/Set the Justification of the vdMultiline object.
        /// </summary>
        [GlobalizedDisplayName("Justification")]
        [GlobalizedDescription("Get/Set the Justification of the vdMultiline object.")]
        [GlobalizedCategory("Geometry")]
        public VdConstMultilineJustification Justification
        {
            get
            {
                return this.mJustification;
            }
            set
            {
                // Assigning the current justification returns early without events or history.
                if (this.Justification.Equals(value))
                    return;
                if (!this.RaiseOnBeforeModify("Justification", value))
                    return;
                AddHistory("Justification", value);
                this.mJustification = value;
                // FixJoints shifts joint offsets according to the justification, so joints
                // converted under the old value are discarded.
                UpdateJoints();
                this.RaiseOnAfterModify("Justification");
            }
        }

        /// <summary>
        ///   Get/Set the extra flags of the vdMultiline object.
        /// </summary>
        [GlobalizedDisplayName("Flags")]
        [GlobalizedDescription("Get/Set the extra flags of the vdMultiline object.")]
        [GlobalizedCategory("Geometry")]
        public VdConstMultilineFlags Flags
        {
            get
            {
                return this.mFlags;
            }
            set
            {
                // Unlike the other geometry setters, this one leaves mJoints and the segment
                // caches alone. The caches built under the old flags, for example the closed
                // state, stay until Update clears them.
                if (this.Flags.Equals(value))
                    return;
                if (!this.RaiseOnBeforeModify("Flags", value))
                    return;
                AddHistory("Flags", value);
                this.mFlags = value;
                this.RaiseOnAfterModify("Flags");
            }
        }

        /// <summary>
        ///   Get/Set the vertex list of the vdMultiline object.
        /// </summary>
        [Editor(typeof(gPointsTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [GlobalizedDisplayName("VertexList")]
        [GlobalizedDescription("Get/Set the vertex list of the vdMultiline object.")]
        [GlobalizedCategory("Geometry")]
        public Vertexes VertexList
        {
            get
            {
                // Lazy creation means reading VertexList on a fresh entity allocates an empty list
                // instead of returning null.
                if (this.mVertexList == null)
                    this.mVertexList = new Vertexes();
                return this.mVertexList;
            }
            set
            {
                // There is no equality check, so each assignment raises the modify events, records
                // history and resets joints, even for an identical list.
                if (!this.RaiseOnBeforeModify("VertexList", (object)value))
                    return;
                AddHistory("VertexList", value);
                // A clone is stored, so later edits to the caller's list do not reach this entity.
                // MoveGripPointsAt and Transformby build modified copies and assign them here to
                // get history and a joint reset.
                this.mVertexList = (Vertexes)value.Clone();
                UpdateJoints();
                this.RaiseOnAfterModify("VertexList");
            }
        }

        /// <summary>
        /// gets The BoundingBox of the object.
        /// </summary>
        public override Box BoundingBox
        {
            get
            {
                // The box is computed once per invalidation. An empty box that is not marked
                // calculated is filled by drawing this entity into a BoundingBoxRender, which
                // collects the extents of everything Draw emits.
                if (mBoundBox.IsEmpty && !this.mBoundBox.IsCalculated)
                {
                    lock (this)
                    {
                        // Checked again inside the lock, so when two callers both saw an empty box
                        // only the first one draws. The second returns the box the first one
                        // filled.
                        if (this.mBoundBox.IsEmpty)
                        {
                            BoundingBoxRender bbrender = new BoundingBoxRender(this);
                            bbrender.StartDraw(true);
                            // If the render does not start, nothing is drawn, and the box copied
                            // below is whatever the render holds.
                            if (bbrender.Started)
                            {
                                this.Draw(bbrender);
                                bbrender.EndDraw();
                            }
                            this.mBoundBox.CopyFrom(bbrender.BoundigBox);
                        }
                        return this.mBoundBox;
                    }
                }
                return this.mBoundBox;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Disposes owned references.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // The style belongs to the document's style table, so the reference is cleared only
            // for an entity that has no owner.
            if (this.Owner != null)
                return;
            this.mMultilineStyle = null;
        }
        /// <summary>
        /// Internal use;
        /// </summary>
        /// <returns></returns>
        internal override bool InternalsetDocumentDefaults()
        {
            if (!base.InternalsetDocumentDefaults())
                return false;
            // Takes the document's active style. When no active style is set, it falls back to the
            // Standard entry of the document's multiline style table.
            this.mMultilineStyle = Document.ActiveMultiLineStyle;
            if (this.mMultilineStyle == null)
                this.mMultilineStyle = this.Document.MultilineStyles.Standard;
            return true;

        }
        /// <summary>
        ///   Match the properties of the given vdMultiline object from the vdMultiline object. that the method is called.
        /// </summary>
        /// <param name="_from">
        ///   The vdMultiline object to match its properties.
        /// </param>
        public override void MatchProperties(vdObjects.vdPrimary _from, vdDocument thisdocument)
        {
            // Matching an object to itself would only run every setter again, so it returns
            // immediately.
            if (this == _from)
                return;
            base.MatchProperties(_from, thisdocument);

            vdMultiline pr = _from as vdMultiline;

            // A source that is not a multiline still passes its common properties through the base
            // call above. None of the multiline fields change.
            if (pr == null)
                return;
            // Each value goes through its setter, so each records history and raises events. Each
            // of these setters except Flags also clears mJoints.
            this.Flags = pr.Flags;
            this.Justification = pr.Justification;
            this.VertexList = pr.VertexList;
            this.ScaleFactor = pr.ScaleFactor;
            // A style from a different document is copied into this document's style table. When
            // the documents match, or this entity has no document, the source's style object is
            // shared, unless it is null.
            if (Document != null && Document != pr.Document)
            {
                this.MultilineStyle = Document.MultilineStyles.InsertCopyOf(pr.MultilineStyle);
            }
            else if (pr.MultilineStyle != null)
                this.MultilineStyle = pr.MultilineStyle;
            // This must come after the setters above, because each of them resets mJoints. A new
            // MultiLineJoints is built from the source's joints rather than sharing the source
            // instance.
            mJoints = new MultiLineJoints(pr.mJoints);
        }
        /// <summary>
        ///   Calculates the area of the closed polygon of the vdMultiline object.
        /// </summary>
        /// <returns>
        ///   The area of the closed vdMultiline object.
        /// </returns>
        public override double Area()
        {
            // Area and length come from the vertex list itself, not from the offset element lines,
            // so they describe the defining path. An empty list gives 0.
            if (this.VertexList != null && this.VertexList.Count > 0)
            {
                return this.VertexList.Area();
            }
            return 0.0;
        }
        /// <summary>
        /// Gets the length of the vdMultiline polygon
        /// </summary>
        /// <returns>
        /// Returns the length of the vdMultiline
        /// </returns>
        public override double Length()
        {
            if (this.VertexList != null && this.VertexList.Count > 0)
            {
                return this.VertexList.Length();
            }
            return 0.0;
        }
        /// <summary>
        /// The extrusion matrix of the object
        /// </summary>
        public override Matrix ECSMatrix
        {
            get
            {
                // An extrusion of (0,0,1) means the entity lies in the world XY plane, so the
                // identity matrix is returned and nothing is cached.
                if (this.ExtrusionVector.Is001())
                    return Matrix.Identity;
                // For any other extrusion the matrix is built once and kept in mEcsMatrix for
                // later reads.
                if (mEcsMatrix != null)
                    return mEcsMatrix;
                mEcsMatrix = new Matrix();
                mEcsMatrix.ApplyECS2WCS(this.ExtrusionVector);
                return mEcsMatrix;
            }
        }
        public override int GetValidGripPointsItems()
        {
            // Grips map one-to-one to vertices. MoveGripPointsAt compares this count with the
            // cached grip list to detect a stale cache.
            return VertexList.Count;
        }
        /// <summary>
        /// Gets the grip points of the object
        /// </summary>
        /// <returns></returns>
        public override gPoints GetGripPoints()
        {
            //returned cached value
            if (this.mGipPoints != null)
                return this.mGipPoints;

            // The new list is cached before the callback, so points a handler adds become the
            // cached grips when it reports that it handled the request.
            this.mGipPoints = new gPoints();
            //Raise the on get grip points callback.
            if (this.RaiseOnGetGripPoints(this.mGipPoints))
                return this.mGipPoints;

            //gets any points need to appear
            foreach (Vertex v in this.VertexList)
                this.mGipPoints.Add(new gPoint(v.VertexPoint));
            return this.mGipPoints;
        }
        /// <summary>
        /// Moves the grip points of the object.
        /// </summary>
        /// <param name="Indexes">an Int32Array array of indexes that are affected.</param>
        /// <param name="dx">the x displace value.</param>
        /// <param name="dy">THe y displace value.</param>
        /// <param name="dz">THe z displace value.</param>
        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            // No indexes or a zero displacement means nothing to move, so no events or history are
            // produced.
            if (Indexes == null || (Indexes.Count == 0) || ((dx == 0) && (dy == 0) && (dz == 0)))
                return;
            // A handler can take over the move entirely; then the vertices stay as they are.
            if (this.RaiseOnMoveGripPointsAt(Indexes, dx, dy, dz))
                return;
            // A cached grip list whose count differs from the vertex count, for example after
            // vertices were added, is rebuilt so grip indexes match the current vertices.
            if (this.mGipPoints != null && this.mGipPoints.Count != GetValidGripPointsItems())
                mGipPoints = null;
            gPoints gpoints = GetGripPoints();
            // Selecting as many grips as exist moves the whole figure as a translation through
            // Transformby. Example: 3 vertices, indexes {0,1,2} and displacement (5,0,0) shift the
            // whole path 5 units along X.
            if (Indexes.Count == gpoints.Count)
            {
                Matrix mat = new Matrix();
                mat.TranslateMatrix(dx, dy, dz);
                this.Transformby(mat);
            }
            else
            {
                // Otherwise only the listed vertices move, on a clone assigned back through the
                // VertexList setter. Example: moving index 1 of (0,0),(10,0),(10,10) by dx=2 gives
                // (0,0),(12,0),(10,10).
                Vertexes verts = this.VertexList.Clone() as Vertexes;
                if (verts != null)
                {
                    foreach (int index in Indexes)
                    {
                        verts[index].x = verts[index].x + dx;
                        verts[index].y = verts[index].y + dy;
                        verts[index].z = verts[index].z + dz;
                    }

                    this.VertexList = verts;
                }
            }
            // Update clears the segment, cap and fill caches, so the next draw rebuilds the offset
            // lines from the new vertices.
            this.Update();
        }

        /// <summary>
        /// Performes a table dependency rule for this objectt
        /// </summary>
        /// <param name="args">details about the dependency which object belongs to</param>
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            // Stops as soon as the base class has already found the object being searched for.
            if (args.IsObjectFound)
                return;
            if (this.Deleted)
                return;
            // The style is added to the dependency list, and when one is set its own dependencies,
            // such as line types used by its elements, are collected too.
            args.AddItem(this.MultilineStyle);
            if (this.MultilineStyle != null)
                MultilineStyle.GetTableDependecies(args);
        }

        /// <summary>
        /// Sets the default properties to initial state.
        /// </summary>
        public override void InitializeProperties()
        {
            // Restores the same defaults the fields start with. The style and any joints are left
            // as they are.
            this.VertexList.RemoveAll();
            this.mFlags = 0;
            this.mJustification = VdConstMultilineJustification.Middle;
            this.mScaleFactor = 20.0;
            base.InitializeProperties();
        }
        /// <summary>
        /// Returns a value that signify if the table object given is proper for this object.
        /// </summary>
        /// <param name="table">Thetable to check for dependency</param>
        /// <returns>Returns if the object is dependent</returns>
        public override bool IsTableObjectDependOn(vdPrimary table)
        {
            return base.IsTableObjectDependOn(table);
        }
        /// <summary>
        /// Default implementation of IsVisible.
        /// </summary>
        /// <returns>Returns true if the entity is visible</returns>
        public override bool IsVisible()
        {
            return base.IsVisible();
        }
        /// <summary>
        /// Inserts the related tables to document.
        /// </summary>
        /// <param name="document">Thetable to check for dependency</param>
        /// <param name="isDocumentUnregister">if the given action is to Unregister the object</param>
        /// <returns> true if the sequence is inserted ok</returns>
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister))
                return false;
            // When the entity moves to another document, its style is copied into that document's
            // style table and assigned through the setter, so the entity never refers to another
            // document's table.
            if ((this.MultilineStyle != null) && (this.MultilineStyle.Document != this.Document))
                this.MultilineStyle = this.Document.MultilineStyles.InsertCopyOf(this.MultilineStyle);
            return true;
        }
        /// <summary>
        /// Is called when the document owner of the primary changes
        /// </summary>
        /// <param name="document"></param>
        protected override void OnDocumentSelected(vdDocument document)
        {
            base.OnDocumentSelected(document);
        }
        /// <summary>
        /// Is called when the primary that this object belongs to gets a new owner.
        /// </summary>
        protected override void OnOwnerChanged()
        {
            base.OnOwnerChanged();
        }
        /// <summary>
        /// Internal routine to set the owner of the primary.
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
        }
        /// <summary>
        ///  Transforms a vdMultiline by a specified transformation matrix.
        /// </summary>
        /// <param name="mat">
        ///  A valid transformation matrix for the operation.
        /// </param>
        public override void Transformby(Matrix mat)
        {
            // An identity matrix leaves the figure unchanged, so no history entry is written.
            if (mat.IsUnitMatrix())
                return;
            // Vertices are transformed on a copy and assigned through the setter, which records
            // history and drops joints. The base call then transforms the inherited data.
            Vertexes verts = VertexList.Clone() as Vertexes;
            if (verts != null)
            {
                mat.Transform(verts);
                this.VertexList = verts;
            }
            base.Transformby(mat);
        }
        /// <summary>
        /// Updates the joints of the object
        /// </summary>
        private void UpdateJoints()
        {
            // Setting null makes HasJoints false and GetJoints return null, so segments are built
            // without joint data until FixJoints is called again.
            mJoints = null;
        }
        private void InternalMultilineUpdate()
        {
            // Clears every derived cache: element segments, cap arcs, cap and miter lines, and
            // fill quads. Each is rebuilt on demand by the next Draw, Explode or query.
            if (this.mMultilineSegments != null)
                this.mMultilineSegments = null;
            if (mSecondaryArcSegments != null)
                mSecondaryArcSegments = null;
            if (mSecondaryLineSegments != null)
                mSecondaryLineSegments = null;
            mFillpts = null;
        }
        /// <summary>
        /// This method updates the object.
        /// It calculates any cached values that are dependent to the other properties.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Runs after the base update, so the next drawing recomputes all offset geometry from
            // the current vertices, style and scale.
            InternalMultilineUpdate();
        }

        public override bool Is3dSectionVisible(Matrix object2World)
        {
            return base.Is3dSectionVisible(object2World);
        }

        /// <summary>
        /// Explodes the object
        /// </summary>
        /// <returns></returns>
        public override vdCollections.vdEntities Explode()
        {
            // The exploded pieces go into a new list that carries the document but is returned to
            // the caller rather than added to the drawing.
            vdEntities ents = new vdEntities();
            ents.SetUnRegisterDocument(this.Document);
            if (this.Document != null)
            {
                // While pieces are built, extended-property matching is turned off and undo
                // recording is disabled, so MatchProperties and the setters on the temporary
                // pieces write no history. Both are restored before returning.
                this.Document.PushMatchXproperties(vdDocument.MatchXpropertiesFlag.None);
                this.Document.UndoHistory.PushEnable(false);
            }
            // The path is sampled at a fixed resolution of 128 for exploding, independent of any
            // render setting.
            mSamplePoints = GetSamplePointsThis(128, 0d);
            // Fewer than two sample points, no style, or a style without elements produce an empty
            // result list.
            if (mSamplePoints.Count > 1 && this.MultilineStyle != null && this.MultilineStyle.Elements.Count > 0)
            {
                // Fill hatches come from mFillpts, which exists only after
                // CalculateMultilineSegments ran, through Draw or GetSegmentPoints. When it is
                // still null, no fill hatches are produced here.
                if ((MultilineStyle.Flags & VdMultilineFlags.Fill_on) != 0 && mFillpts != null)
                {
                    foreach (gPoints pts in mFillpts)
                    {
                        vdPolyhatch poly = new vdPolyhatch();
                        poly.MatchProperties(this, this.Document);
                        // The style's hatch properties are copied when present. Otherwise a solid
                        // fill in the style's FillColor is used, matching the two ways Draw
                        // renders the fill.
                        if (this.MultilineStyle.HatchProperties != null)
                        {
                            poly.HatchProperties = new vdObjects.vdHatchProperties();
                            poly.HatchProperties.CopyFrom(this.MultilineStyle.HatchProperties);
                        }
                        else
                        {
                            poly.PenColor.CopyFrom(MultilineStyle.FillColor);
                            poly.HatchProperties = new vdObjects.vdHatchProperties(VdConstFill.VdFillModeSolid);
                            poly.HatchProperties.FillColor.CopyFrom(MultilineStyle.FillColor);
                        }

                        // Each fill quad becomes a polyline inside its own vdCurves boundary,
                        // giving one hatch per path segment.
                        var vpoly = new vdPolyline();
                        vpoly.VertexList.AddRange(pts);
                        var crvs = new vdCurves();
                        crvs.Add(vpoly);
                        poly.PolyCurves.Add(crvs);
                        ents.AddItem(poly);
                    }
                }

                int index = 0;
                foreach (vdMultilineStyleElement element in MultilineStyle.Elements)
                {
                    // The first element's offset is used as the max value and the last element's
                    // offset as the min value. Both feed the Top and Bottom justification in
                    // GetDrawEntities.
                    double maxoffset = 0;
                    double minoffset = 0;
                    GetMaxMinOffsetElement(false, out minoffset);
                    GetMaxMinOffsetElement(true, out maxoffset);
                    // Stored in mIsClosed so GetDrawEntities knows whether to join the last
                    // segment back to the first.
                    mIsClosed = isClosed();
                    // Cached segments are reused when present. Otherwise they are built from the
                    // sample points current at this moment.
                    vdArray<MultilineSegmentLine> lines = GetDrawEntities(index, maxoffset, minoffset);
                    foreach (MultilineSegmentLine ml in lines)
                    {
                        if (ml == null)
                            continue;
                        // A segment can yield several lines. Each becomes a standalone vdLine
                        // carrying the element's resolved weight, line type and color.
                        vdCurves lns = ml.GetLinesOfElement();
                        foreach (vdLine ln in lns)
                        {
                            var line = new vdLine(ln.StartPoint, ln.EndPoint);
                            line.MatchProperties(this, Document);
                            line.LineWeight = GetLineWeight(index);
                            line.LineType = GetvdLinetype(index);
                            line.PenColor.CopyFrom(GetvdColor(index));
                            ents.AddItem(line);
                        }
                    }

                    index++;
                }

                // With fill on, each cap arc also becomes a solid pie-shaped hatch: a line from
                // the center to the arc start, the arc itself, and a line from the arc end back to
                // the center.
                if ((MultilineStyle.Flags & VdMultilineFlags.Fill_on) != 0)
                {
                    index = 0;
                    for (int i = 0; i < MultilineStyle.Elements.Count; i++)
                    {
                        vdArray<MultilineSegmentArc> arcs = DrawSecondaryArcEntities(i);
                        foreach (MultilineSegmentArc ark in arcs)
                        {
                            var poly = new vdPolyhatch();
                            poly.MatchProperties(this, Document);
                            poly.PenColor.CopyFrom(MultilineStyle.FillColor);
                            poly.HatchProperties = new vdObjects.vdHatchProperties(VdConstFill.VdFillModeSolid);
                            poly.HatchProperties.FillColor.CopyFrom(MultilineStyle.FillColor);

                            // The arc is rebuilt as a vdArc so its getStartPoint and getEndPoint
                            // give the ends of the two radial lines below.
                            var arc = new vdArc();
                            arc.Center = ark.Center;
                            arc.Radius = ark.Radius;
                            arc.StartAngle = ark.StartAngle;
                            arc.EndAngle = ark.EndAngle;


                            var ln1 = new vdLine();
                            ln1.StartPoint = arc.Center;
                            ln1.EndPoint = arc.getStartPoint();
                            var ln2 = new vdLine();
                            ln2.StartPoint = arc.getEndPoint();
                            ln2.EndPoint = arc.Center;

                            vdCurves crvs = new vdCurves();
                            crvs.Add(ln1);
                            crvs.Add(arc);
                            crvs.Add(ln2);
                            poly.PolyCurves.Add(crvs);
                            ents.AddItem(poly);
                        }

                        index++;
                    }
                }


                // Cap arcs are also emitted as outline vdArc objects, each styled like the element
                // it belongs to.
                index = 0;
                for (int i = 0; i < MultilineStyle.Elements.Count; i++)
                {
                    vdMultilineStyleElement element = MultilineStyle.Elements[i];
                    vdArray<MultilineSegmentArc> arcs = DrawSecondaryArcEntities(i);
                    foreach (MultilineSegmentArc ark in arcs)
                    {
                        var arc = new vdArc();
                        arc.MatchProperties(this, Document);
                        arc.LineWeight = GetLineWeight(index);
                        arc.LineType = GetvdLinetype(index);
                        arc.PenColor.CopyFrom(GetvdColor(index));
                        arc.Center = ark.Center;
                        arc.Radius = ark.Radius;
                        arc.StartAngle = ark.StartAngle;
                        arc.EndAngle = ark.EndAngle;
                        ents.AddItem(arc);
                    }

                    index++;
                }


                // Square caps and miter lines are emitted as plain vdLine objects, styled like
                // their element.
                index = 0;
                for (int i = 0; i < MultilineStyle.Elements.Count; i++)
                {
                    vdMultilineStyleElement element = MultilineStyle.Elements[i];
                    vdArray<MultilineSegmentLine> lns2 = DrawSecondaryLineEntities(i);
                    foreach (MultilineSegmentLine line in lns2)
                    {
                        MultilineSegmentLine sl = line;
                        var vline = new vdLine();
                        vline.MatchProperties(this, Document);
                        vline.LineWeight = GetLineWeight(index);
                        vline.LineType = GetvdLinetype(index);
                        vline.PenColor.CopyFrom(GetvdColor(index));
                        vline.StartPoint = sl.Start;
                        vline.EndPoint = sl.End;
                        ents.AddItem(vline);
                    }

                    index++;
                }
            }

            if (this.Document != null)
            {
                // Restores the match-properties state and undo enable pushed above, in reverse
                // order of the pushes.
                this.Document.PopMatchXproperties();
                this.Document.UndoHistory.PopEnable();
            }
            return ents;
        }

        public bool isClosed()
        {
            // The IsClosed flag decides alone when set. Otherwise the path counts as closed when
            // its resolution-0 sample points are closed, and that check also replaces
            // mSamplePoints, so callers that read it afterwards see these samples.
            if ((Flags & VdConstMultilineFlags.IsClosed) != 0)
                return true;
            mSamplePoints = GetSamplePointsThis(0, 0);
            return mSamplePoints.IsClosed();
        }
        /// <summary>
        /// Gets osnap points for the given osnap mode.
        /// </summary>
        /// <param name="object2viewcs">the transformation matrix </param>
        /// <param name="mode">the osnap mode</param>
        /// <param name="pickPoi">the pick point or ray </param>
        /// <param name="LastPoi">the previous point of an error </param>
        /// <param name="SegCount">the osnap iteration index</param>
        /// <param name="osnaps">the array of the returned points</param>
        /// <returns>Returns true if there are points identified</returns>
        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            // No osnap mode means no points are asked for.
            if (mode == OsnapMode.None)
                return false;

            // The starting count lets the method report whether any point was added.
            int count = osnaps.Count;
            // Indexes below zero or above mMaxSegment are turned down. Because only Draw sets
            // mMaxSegment, osnaps return nothing before the first draw.
            if (SegCount < 0)
                return false;
            if (SegCount > mMaxSegment)
                return false;

            // SegCount is split in the same element-major order Draw used for polycount. With 5
            // sample points there are 4 segments per element, so SegCount 6 gives element 6/4 = 1
            // and segment 6%4 = 2.
            int ind = SegCount % (mSamplePoints.Count - 1);
            int _ind = SegCount / (mSamplePoints.Count - 1);
            // Guards against a cache with fewer elements or segments than the index implies, for
            // example after the samples changed.
            if ((_ind >= mMultilineSegments.Count) || (ind >= mMultilineSegments[_ind].Count))
                return false;
            MultilineSegmentLine seg = mMultilineSegments[_ind][ind];
            vdCurves lines = seg.GetLinesOfElement();
            foreach (vdCurve CurLine in lines)
            {
                // Each line of the chosen element segment contributes its own snap points to the
                // shared osnaps list.
                CurLine.getOsnapPoints(object2viewcs, mode, pickPoi, LastPoi, SegCount - 1, osnaps);
            }
            // True only when at least one point was added during this call.
            return (osnaps.Count == count) ? false : true;
        }
        /// <summary>
        /// Extends the curve from the nearest cutting edge
        /// </summary>
        /// <param name="entities">the cutting edegs entities</param>
        /// <param name="pt">Point to pick the cutting edges</param>
        /// <returns>Returns if the object has been modified</returns>
        public override bool Extend(vdSelection entities, gPoint pt)
        {
            // This entity is removed from the cutting edges so it cannot act as a boundary for
            // itself.
            entities.RemoveItem(this);
            bool hasextend = false;
            // Extension runs on a temporary polyline holding the same vertices. On success, the
            // vertices are replaced in place and Update clears the derived caches.
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            hasextend = polyline.Extend(entities, pt);
            if (hasextend)
            {
                VertexList.RemoveAll();
                VertexList.AddRange(polyline.VertexList);
                Update();
            }
            return hasextend;
        }
        /// <summary>
        /// Trims the curve given from cutting edges
        /// </summary>
        /// <param name="entities">the cutting entities</param>
        /// <param name="pt">Point to pick the section of the curve to trim</param>
        /// <param name="newEntity">returns a new object that trim creates</param>
        /// <returns>Returns true if the object is trimmed</returns>
        public override bool Trim(vdSelection entities, gPoint pt, out vdCurve newEntity)
        {
            entities.RemoveItem(this);
            bool hastrimm = false;
            // Trimming works on the sampled path from AsPolyline rather than on a polyline of the
            // raw vertices used by Extend.
            vdPolyline polyline = AsPolyline();
            hastrimm = polyline.Trim(entities, pt, out newEntity);
            if (hastrimm)
            {
                // When trimming splits the path, this entity keeps the remaining polyline piece and
                // the piece that was split off is returned as a new multiline. When the remaining
                // piece is empty (the start was cut away), this entity takes the split-off piece.
                if ((newEntity != null) && (newEntity is vdPolyline) && polyline.Deleted)
                {
                    vdPolyline poly = newEntity as vdPolyline;
                    VertexList.RemoveAll();
                    VertexList.AddRange(poly.VertexList);
                    Update();
                    newEntity = null;
                }
                else if ((newEntity != null) && (newEntity is vdPolyline))
                {
                    vdPolyline poly = newEntity as vdPolyline;
                    // The split-off piece becomes a new open multiline carrying this entity's
                    // properties. This entity keeps the remaining piece, with repeated points
                    // removed, and is opened as well.
                    var mult = new vdMultiline();
                    mult.MatchProperties(this, this.Document);
                    mult.VertexList.RemoveAll();
                    mult.VertexList.AddRange(poly.VertexList);
                    mult.Flags = mult.Flags & ~VdConstMultilineFlags.IsClosed;
                    polyline.VertexList.RemoveEqualPoints();
                    VertexList.RemoveAll();
                    VertexList.AddRange(polyline.VertexList);
                    Flags = Flags & ~VdConstMultilineFlags.IsClosed;
                    Update();
                    newEntity = mult;
                }
                else
                {
                    // No separate piece was produced, so this entity simply keeps the trimmed
                    // path.
                    polyline.VertexList.RemoveEqualPoints();
                    VertexList.RemoveAll();
                    VertexList.AddRange(polyline.VertexList);
                    //remove closed flag if we do trim
                    Flags = Flags & ~VdConstMultilineFlags.IsClosed;
                    Update();
                }
            }
            return hastrimm;
        }

        public override bool Trim(vdSelection entities, gPoint pt, out vdCurve newEntity, bool ExtendBoundary)
        {
            // ExtendBoundary is not read; this behaves exactly like the three-argument overload.
            return Trim(entities, pt, out newEntity);
        }

        public vdPolyline AsPolyline()
        {
            vdPolyline polyline = new vdPolyline();
            // Common properties are matched without a document, so no style copy or table lookup
            // happens for this temporary polyline.
            polyline.MatchProperties(this, null);
            // The fresh list drops any vertices MatchProperties copied. The resolution-0 samples
            // added next already include the repeated start point for a closed multiline and are
            // mapped by the inverse ECS matrix in GetSamplePoints.
            polyline.VertexList = new Vertexes(); //clear points
            gPoints points = GetSamplePointsThis(0, 0);
            foreach (gPoint pt in points)
                polyline.VertexList.Add(new Vertex(pt));
            return polyline;
        }
        /// <summary>
        /// Finds if this curve intersects with the figure entity given.
        /// </summary>
        /// <param name="pEntity">figure entity</param>
        /// <param name="intersectOption">intersection options</param>
        /// <param name="intPoints">List of intersection points</param>
        /// <returns>Returns true if Intersection occured successfully</returns>
        public override bool IntersectWith(vdFigure pEntity, VdConstInters intersectOption, gPoints intPoints)
        {
            // Intersections are collected from each drawn piece in turn: element lines, then cap
            // arcs, then cap and miter lines. A hit on any of them makes the result true.
            int index = 0;
            bool returnvalue = false;
            double maxoffset = 0;
            double minoffset = 0;
            GetMaxMinOffsetElement(false, out minoffset);
            GetMaxMinOffsetElement(true, out maxoffset);
            // Stored before GetDrawEntities runs, which may build the segments here if no draw has
            // done so yet.
            mIsClosed = isClosed();
            foreach (vdMultilineStyleElement element in MultilineStyle.Elements)
            {
                vdArray<MultilineSegmentLine> lines = GetDrawEntities(index, maxoffset, minoffset);
                foreach (MultilineSegmentLine ml in lines)
                {
                    vdCurves lns = ml.GetLinesOfElement();
                    foreach (vdCurve ln in lns)
                    {
                        // The call is placed before || so every piece is tested even after a hit,
                        // and intPoints collects points from all of them. The intersectOption
                        // argument is not read; VdIntOnBothOperands is used for each piece.
                        returnvalue = ln.IntersectWith(pEntity, VdConstInters.VdIntOnBothOperands, intPoints) || returnvalue;
                    }

                }

                index++;
            }
            index = 0;
            for (int i = 0; i < MultilineStyle.Elements.Count; i++)
            {
                vdMultilineStyleElement element = MultilineStyle.Elements[i];
                // These arc calls read mMultilineSegments, so they rely on the element segments
                // built by the loop above.
                vdArray<MultilineSegmentArc> arcs = DrawSecondaryArcEntities(i);
                foreach (MultilineSegmentArc arc in arcs)
                {
                    vdCurves lns = arc.GetLinesOfElement();
                    foreach (vdCurve ln in lns)
                    {
                        returnvalue = ln.IntersectWith(pEntity, VdConstInters.VdIntOnBothOperands, intPoints) || returnvalue;
                    }
                }
                index++;
            }
            index = 0;
            for (int i = 0; i < MultilineStyle.Elements.Count; i++)
            {
                vdMultilineStyleElement element = MultilineStyle.Elements[i];
                vdArray<MultilineSegmentLine> lns = DrawSecondaryLineEntities(i);
                foreach (MultilineSegmentLine line in lns)
                {
                    vdCurves lns2 = line.GetLinesOfElement();
                    foreach (vdCurve ln in lns2)
                    {
                        returnvalue = ln.IntersectWith(pEntity, VdConstInters.VdIntOnBothOperands, intPoints) || returnvalue;
                    }
                }
                index++;
            }
            return returnvalue;
        }

        public override bool Break(gPoint p1, gPoint p2, out vdFigure newEntity)
        {
            newEntity = null;
            // Breaking works on the sampled path from AsPolyline. The original vertices are
            // replaced only if the polyline break succeeds.
            vdPolyline polyline = AsPolyline();

            vdFigure tmpnewEntity = null;
            bool hastrimm = polyline.Break(p1, p2, out tmpnewEntity);
            if (hastrimm)
            {
                if (tmpnewEntity != null)
                {
                    vdPolyline poly = tmpnewEntity as vdPolyline;
                    if (poly != null)
                    {
                        var mult = new vdMultiline();
                        // A split-off piece of zero length within DefaultLinearEquality is
                        // dropped, so no empty multiline is created.
                        if (Globals.AreEqual(poly.Length(), 0.0, Globals.DefaultLinearEquality))
                            newEntity = null;
                        else
                        {
                            mult.MatchProperties(this, this.Document);
                            mult.VertexList.RemoveAll();
                            mult.VertexList.AddRange(poly.VertexList);
                            mult.Flags = mult.Flags & ~VdConstMultilineFlags.IsClosed;
                            newEntity = mult;
                            // The new multiline is added to the owner's entity list when the owner
                            // is a vdEntities. Otherwise it is only returned through newEntity.
                            vdEntities sments = Owner as vdEntities;
                            if (sments != null && newEntity != null)
                                sments.AddItem(newEntity);
                        }
                    }
                }
                // This entity keeps the remaining piece and is opened. If that piece has zero
                // length, the entity is marked deleted before Update.
                VertexList.RemoveAll();
                VertexList.AddRange(polyline.VertexList);
                Flags = Flags & ~VdConstMultilineFlags.IsClosed;
                if (Globals.AreEqual(this.Length(), 0.0, Globals.DefaultLinearEquality))
                    this.Deleted = true;
                Update();
            }
            return hastrimm;
        }

        /// <summary>
        /// Returns a gPoint that corresponds to the start of the vdCurve
        /// </summary>
        /// <returns>start point of the vdCurve</returns>
        public override gPoint getStartPoint()
        {
            // An empty path has no start point, so null is returned.
            if (VertexList.Count == 0)
                return null;
            return new gPoint(VertexList[0].VertexPoint);
        }

        /// <summary>
        /// Returns a gPoint that corresponds to the end of the vdCurve
        /// </summary>
        /// <returns>end point of the vdCurve</returns>
        public override gPoint getEndPoint()
        {
            if (VertexList.Count == 0)
                return null;
            // A closed multiline ends where it starts. For vertices (0,0),(10,0),(10,10) with
            // IsClosed set, the end point is (0,0), not (10,10).
            if ((Flags & VdConstMultilineFlags.IsClosed) != 0)
                return getStartPoint();
            return new gPoint(VertexList.Last().VertexPoint);
        }
        /// <summary>
        /// Returns the start parameter.
        /// </summary>
        /// <returns></returns>
        public override double getStartParam()
        {
            // Parameters are measured as distance along the path, from 0 to Length().
            return 0;
        }
        /// <summary>
        /// Returns the end parameter.
        /// </summary>
        /// <returns></returns>
        public override double getEndParam()
        {
            return Length();
        }
        /// <summary>
        /// Checks if the point given is on the curve. 
        /// </summary>
        /// <param name="pt"> the point to check</param>
        /// <returns> return true if the point is ON the curve EPS is taken into account.</returns>
        /// <remarks>
        /// This is a general implementation.Specific curves (line, arc a.s.o) implement a more specific and accurate implementation.
        /// </remarks>
        public override bool PointOnCurve(gPoint pt, bool IsInECS)
        {
            // The point must lie on the vertex polyline when tested with IsInECS false, and again
            // when tested with the caller's IsInECS value.
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            if (!polyline.PointOnCurve(pt,false))
                return false;
            return polyline.PointOnCurve(pt, IsInECS);
        }
        /// <summary>
        ///  Returns a gPoint that is the closest vdCurve point to the given pick point 
        /// </summary>
        /// <param name="givenPoint">the pick point</param>
        /// <returns>closest gpoint </returns>
        public override gPoint getClosestPointTo(gPoint givenPoint)
        {
            // A point already on the path is returned as a new copy. Any other point is projected
            // to the nearest path point by the temporary polyline.
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            if (polyline.PointOnCurve(givenPoint, false))
                return new gPoint(givenPoint);
            return polyline.getClosestPointTo(givenPoint);
        }
        /// <summary>
        /// Will return the distance along the vdCurve
        /// </summary>
        /// <param name="param">a double that corresponds to a procentage on the normalized space of the total curve length</param>
        /// <returns>lenghth along vdCurve</returns>
        public override double getDistAtParam(double param)
        {
            // Like the other parameter and distance queries here, this delegates to a temporary
            // polyline holding the same vertices, so bulges are handled by vdPolyline.
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            return polyline.getDistAtParam(param);
        }

        /// <summary>
        /// Will return the distance along the vdCurve
        /// </summary>
        /// <param name="pt">given point in space</param>
        /// <returns>lenghth along vdCurve</returns>
        public override double getDistAtPoint(gPoint pt)
        {
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            // A point that is not on the path gives 0 instead of a polyline result.
            if (!polyline.PointOnCurve(pt, false))
                return 0;
            return polyline.getDistAtPoint(pt);
        }
        /// <summary>
        /// Will return the parameter at the distance given on the vdCurve
        /// </summary>
        /// <param name="dist">the distance along the vdCurve</param>
        /// <returns>double proportion</returns>
        public override double getParamAtDist(double dist)
        {
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            return polyline.getParamAtDist(dist);
        }
        /// <summary>
        /// Will return the parameter at the gPoint given on the vdCurve
        /// </summary>
        /// <param name="givenPoint">the point on the curve</param>
        /// <returns>double proportion</returns>
        public override double getParamAtPoint(gPoint pt)
        {
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            // A point that is not on the path gives parameter 0.
            if (!polyline.PointOnCurve(pt, false))
                return 0;
            return polyline.getParamAtPoint(pt);
        }
        /// <summary>
        /// Returns a point at a given distance on the vdCurve
        /// </summary>
        /// <param name="dist">dist along vdCurve</param>
        /// <returns>gPoint on vdCurve</returns>
        public override gPoint getPointAtDist(double dist)
        {
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            return polyline.getPointAtDist(dist);
        }
        /// <summary>
        /// Returns a point at a given proportion of the normal space of the vdCurve
        /// </summary>
        /// <param name="param">double proportion</param>
        /// <returns>gPoint on vdCurve</returns>
        public override gPoint getPointAtParam(double param)
        {
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            return polyline.getPointAtParam(param);
        }
        /// <summary>
        /// Checks if the param given exists on the curve.
        /// </summary>
        /// <param name="param">the param to check</param>
        /// <returns> return true if the point exists</returns>
        /// <remarks>
        /// </remarks>
        public override bool IsParamValid(double param)
        {
            vdPolyline polyline = new vdPolyline();
            polyline.VertexList.AddRange(VertexList);
            return polyline.IsParamValid(param);
        }

        public override gPoints GetSamplePoints(int CurveResolution, double PixelSize)
        {
            gPoints ret = new gPoints();
            // An empty result is returned while no vertex list exists; reading the field avoids
            // creating one.
            if (mVertexList == null)
                return ret;
            ret = mVertexList.GetSamplePoints(CurveResolution, PixelSize);
            // With IsClosed set, a copy of the first sample is appended unless the samples are
            // already closed. Example: (0,0),(10,0),(10,10) becomes four points ending at (0,0),
            // giving three segments.
            if ((Flags & VdConstMultilineFlags.IsClosed) != 0 && !ret.IsClosed())
            {
                if (ret.Count > 0)
                    ret.Add((gPoint)ret[0].Clone());
            }
            // Samples are mapped through the inverse of ECSMatrix. With extrusion (0,0,1),
            // ECSMatrix is the identity and the points stay unchanged.
            Matrix matrix = new Matrix(ECSMatrix);
            matrix.Invert();
            matrix.Transform(ret);
            return ret;
        }

        bool HasSecondaryElements()
        {
            // True when any of seven style flags asks for miter lines, start or end arcs, or
            // square caps. Draw builds and draws secondary arcs and lines only in that case.
            return ((MultilineStyle.Flags & VdMultilineFlags.DisplayMiters) != 0 ||
                (MultilineStyle.Flags & VdMultilineFlags.End_Inner_Arc) != 0 ||
                (MultilineStyle.Flags & VdMultilineFlags.End_Outer_Arc) != 0 ||
                (MultilineStyle.Flags & VdMultilineFlags.End_Square_Line) != 0 ||
                (MultilineStyle.Flags & VdMultilineFlags.Start_Inner_Arc) != 0 ||
                (MultilineStyle.Flags & VdMultilineFlags.Start_Outer_Arc) != 0 ||
                (MultilineStyle.Flags & VdMultilineFlags.Start_Square_Line) != 0);
        }

        bool HasJoints()
        {
            return mJoints != null;
        }

        public void FixJoints(MultiLineJoints joints)
        {
            // Preconditions are at least two vertices, a style, and no bulged vertices. If any
            // fails, the given joints are not stored and existing joints stay.
            if (VertexList.Count < 2)
                return;
            if (MultilineStyle == null)
                return;
            if (VertexList.HasBulges())
                return;
            // The given object is stored, not copied, and each joint's Offset is rewritten in
            // place, so the caller's collection changes too.
            mJoints = joints;
            double maxoffset = 0;
            double minoffset = 0;
            GetMaxMinOffsetElement(false, out minoffset);
            GetMaxMinOffsetElement(true, out maxoffset);
            // Each offset is converted from a scaled, justification-relative value into the
            // unscaled style offset that GetDrawEntities passes to mJoints.Find. Example with
            // ScaleFactor 20, first element offset 0.5 and joint offset 20: Middle gives 1, Bottom
            // 0.5, Top 1.5.
            foreach (MultiLineJoint joint in mJoints)
            {
                double offset = joint.Offset;
                switch (Justification)
                {
                    case VdConstMultilineJustification.Middle:
                        offset /= ScaleFactor;
                        break;
                    case VdConstMultilineJustification.Bottom:
                        offset = (offset / ScaleFactor) - maxoffset;
                        break;
                    case VdConstMultilineJustification.Top:
                        offset = (offset / ScaleFactor) + maxoffset;
                        break;
                }
                joint.Offset = offset;
            }
        }
        /// <summary>
        /// Returns a a array that contains the start point of every multiline element in the index given.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public gPoints GetSegmentPoints(int index)
        {
            // Missing segments are built from resolution-0 samples. This also builds the fill
            // quads when the style's Fill_on flag is set.
            if (mMultilineSegments == null)
            {
                mSamplePoints = GetSamplePointsThis(0, 0d);
                double maxoffset = 0;
                double minoffset = 0;
                GetMaxMinOffsetElement(false, out minoffset);
                GetMaxMinOffsetElement(true, out maxoffset);
                CalculateMultilineSegments(maxoffset, minoffset);
            }
            gPoints pts = new gPoints();
            int n = 0;
            // For each element, the start of segment index is taken. An index just past the last
            // segment gives that segment's End instead. Example: 4 segments and index 4 yield the
            // end of segment 3, the offset position of the last vertex.
            foreach (vdMultilineStyleElement element in MultilineStyle.Elements)
            {
                if(mMultilineSegments[n].Count>index)
                    pts.Add(mMultilineSegments[n][index].Start);
                else
                    pts.Add(mMultilineSegments[n][index-1].End);
                n++;
            }
            return pts;
        }
        /// <summary>
        /// Returns the joints for the offset and vertex given or null if no joints exist.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="vertex"></param>
        /// <param name="mitterpoint"></param>
        /// <returns></returns>
        
        public DoubleArray GetJoints(double offset, gPoint vertex, gPoint mitterpoint)
        {
            if (mJoints == null)
                return null;
            // Looks up by vertex, unscaled offset and miter point; null when no joints are set or
            // none match.
            var joint = mJoints.Find(vertex, offset, mitterpoint);
            if (joint != null)
                return joint.Joints;
            return null;
        }

        //gets the bisector point at the vertex pt2
        gPoint CalculateBisectorPoint(gPoint pt1, gPoint pt2, gPoint pt3, double offset)
        {
            // Both segments are shifted sideways by offset, along the direction angle plus a
            // quarter turn, and the two shifted lines are intersected. Example:
            // (0,0),(10,0),(10,10), offset 2 gives lines y=2 and x=8, meeting at corner (8,2).
            gPoint ret = new gPoint();
            double ang = Globals.GetAngle(pt1, pt2) + 1.5707963267948;
            double ang2 = Globals.GetAngle(pt2, pt3) + 1.5707963267948;
            gPoint p3 = pt1.Polar(ang, offset);
            gPoint p4 = pt2.Polar(ang, offset);
            gPoint p5 = pt2.Polar(ang2, offset);
            gPoint p6 = pt3.Polar(ang2, offset);
            int result = Globals.IntersectionLL2D(p3, p4, p5, p6, ret);
            // When the shifted lines do not meet in one point, as with collinear segments, the
            // shifted vertex p4 on the first segment's side is used.
            if (result == 1)
                return ret;
            return p4;

        }
        gPoint CalculateBisectorPoint(gPoint pt1, gPoint pt2, gPoint pt3, gPoint pt4, double offset)
        {
            gPoint ret = new gPoint();
            double ang = Globals.GetAngle(pt1, pt2) + 1.5707963267948;
            double ang2 = Globals.GetAngle(pt3, pt4) + 1.5707963267948;
            gPoint p3 = pt1.Polar(ang, offset);
            gPoint p4 = pt2.Polar(ang, offset);
            gPoint p5 = pt3.Polar(ang2, offset);
            gPoint p6 = pt4.Polar(ang2, offset);
            int result = Globals.IntersectionLL2D(p3, p4, p5, p6, ret);
            if (result == 1)
                return ret;
            return p4;

        }
        int GetMaxMinOffsetElement(bool returnmax, out double offset)
        {
            // Returns the element index and its offset: the max case reads the first element and
            // the min case the last element. With no style or no elements, -1 is returned with
            // offset 0.
            int ret = -1;
            offset = 0;
            if (MultilineStyle == null || MultilineStyle.Elements.Count == 0)
                return ret;
            if (returnmax)
            {
                offset = MultilineStyle.Elements[0].Offset;
                ret = 0;
            }
            else
            {
                offset = MultilineStyle.Elements.Last().Offset;
                ret = (MultilineStyle.Elements.Count - 1);
            }
            return ret;
        }
        vdArray<MultilineSegmentLine> GetDrawEntities(int element, double maxoffset, double minoffset)
        {
            // The outer list is created on demand and then grown with empty lists until index
            // element exists. Example: Count 1 and element 3 add three empty lists, giving Count
            // 4.
            if (this.mMultilineSegments == null)
                this.mMultilineSegments = new vdArray<vdArray<MultilineSegmentLine>>();
            if (mMultilineSegments.Count <= element)
            {
                do
                {
                    mMultilineSegments.AddItem(new vdArray<MultilineSegmentLine>());
                }
                while (mMultilineSegments.Count - 1 != element);
            }
            // An empty list means this element is not built yet. Once built, it is reused until
            // Update sets the cache to null.
            if (mMultilineSegments[element].Count == 0)
            {
                mMultilineSegments[element] = new vdArray<MultilineSegmentLine>();

                double offset = 0;

                // The offset is turned into drawing units. With offsets 0.5 and -0.5 and
                // ScaleFactor 20: Middle gives 10 and -10, Bottom gives 20 and 0, Top gives 0 and
                // -20, so the path lies on the bottom or top line.
                switch (Justification)
                {
                    case VdConstMultilineJustification.Middle:
                        offset = this.MultilineStyle.Elements[element].Offset * this.ScaleFactor;
                        break;
                    case VdConstMultilineJustification.Bottom:
                        offset = ((minoffset * ScaleFactor - MultilineStyle.Elements[element].Offset * ScaleFactor) * -1d);
                        break;
                    case VdConstMultilineJustification.Top:
                        offset = ((maxoffset * ScaleFactor - MultilineStyle.Elements[element].Offset * ScaleFactor) * -1d);
                        break;
                }

                double start_ang = 0;
                double end_ang = 0;

                var p3 = new gPoint();
                var p2 = new gPoint();
                // When no caller has sampled the path yet, resolution-0 samples are taken here.
                if (mSamplePoints == null)
                    mSamplePoints = GetSamplePointsThis(0, 0d);
                // One segment is built per pair of consecutive sample points, so n samples give
                // n-1 segments for each element.
                for (int i = 0; i < mSamplePoints.Count - 1; i++)
                {
                    p2 = null;
                    // Interior segments end at the bisector corner with the next segment, so
                    // adjacent segments of one element meet exactly.
                    if (i < mSamplePoints.Count - 2)
                        p2 = CalculateBisectorPoint(mSamplePoints[i], mSamplePoints[i + 1], mSamplePoints[i + 2], offset);
                    else
                    {
                        // On a closed path, the last segment ends where the first segment starts.
                        // That start was stored when i was 0, so the loop closes on a shared
                        // corner.
                        if (mIsClosed)
                        {
                            p2 = mMultilineSegments[element][0].Start;
                        }
                        else
                        {
                            // On an open path, the end cap line runs through the last sample at
                            // the segment direction plus the style's EndAngle. The element's
                            // shifted line is cut by it, and if they do not intersect the last
                            // sample point itself is used.
                            end_ang = Globals.GetAngle(mSamplePoints[i], mSamplePoints[i + 1]) + MultilineStyle.EndAngle;
                            double ang1 = Globals.GetAngle(mSamplePoints[i], mSamplePoints[i + 1]) + 1.5707963267948;
                            gPoint p4 = mSamplePoints[i + 1].Polar(end_ang, offset);
                            gPoint p5 = mSamplePoints[i].Polar(ang1, offset);
                            gPoint p6 = mSamplePoints[i + 1].Polar(ang1, offset);
                            p2 = new gPoint();
                            int res = Globals.IntersectionLL2D(p5, p6, p4, mSamplePoints[i + 1], p2);
                            if (res == 0)
                                p2 = mSamplePoints[i + 1];
                        }
                    }
                    if (p2 != null)
                    {
                        // The first segment starts at a computed point. Every later segment starts
                        // at the End of the previous segment of the same element, so the element's
                        // segments form one connected chain.
                        if (i == 0)
                        {
                            if (mIsClosed)
                            {
                                // A closed path starts at the bisector corner between the first
                                // segment and the closing segment, from the second-to-last sample
                                // back to the first.
                                p3 = CalculateBisectorPoint(mSamplePoints[0], mSamplePoints[1], mSamplePoints[mSamplePoints.Count - 2], mSamplePoints[0], offset);
                            }
                            else
                            {
                                // An open path starts where the element's shifted line crosses the
                                // start cap line, drawn through the first sample at the segment
                                // direction plus the style's StartAngle.
                                start_ang = Globals.GetAngle(mSamplePoints[0], mSamplePoints[1]) + MultilineStyle.StartAngle;
                                double ang1 = Globals.GetAngle(mSamplePoints[0], mSamplePoints[1]) + 1.5707963267948;
                                gPoint p4 = mSamplePoints[0].Polar(start_ang, offset);
                                gPoint p5 = mSamplePoints[0].Polar(ang1, offset);
                                gPoint p6 = mSamplePoints[1].Polar(ang1, offset);
                                p3 = new gPoint();
                                int res = Globals.IntersectionLL2D(p5, p6, p4, mSamplePoints[0], p3);
                                if (res == 0)
                                    p3 = mSamplePoints[0];
                            }
                        }
                        else
                            p3 = mMultilineSegments[element][mMultilineSegments[element].Count - 1].End;
                        // Joints are matched by the segment's start sample, the element's unscaled
                        // style offset, and the segment start point p3. A match hands its joint
                        // values to the segment.
                        if (HasJoints())
                        {
                            MultiLineJoint joint = mJoints.Find(mSamplePoints[i], MultilineStyle.Elements[element].Offset, p3);
                            if (joint != null)
                                mMultilineSegments[element].AddItem(new MultilineSegmentLine(p3, p2, joint.Joints));
                            else
                                mMultilineSegments[element].AddItem(new MultilineSegmentLine(p3, p2));
                        }
                        else
                            mMultilineSegments[element].AddItem(new MultilineSegmentLine(p3, p2));
                    }
                }
            }
            return mMultilineSegments[element];
        }
        vdArray<MultilineSegmentArc> DrawSecondaryArcEntities(int element)
        {
            // Created and grown the same way as the element segment cache, so index element exists
            // before it is read.
            if (this.mSecondaryArcSegments == null)
                this.mSecondaryArcSegments = new vdArray<vdArray<MultilineSegmentArc>>();
            if (mSecondaryArcSegments.Count <= element)
            {
                do
                {
                    mSecondaryArcSegments.AddItem(new vdArray<MultilineSegmentArc>());
                }
                while (mSecondaryArcSegments.Count - 1 != element);
            }
            // Built once per element until Update. Every point used below comes from
            // mMultilineSegments, which must already hold the built element segments.
            if (mSecondaryArcSegments[element].Count == 0)
            {
                gPoint p1 = null;
                gPoint p2 = null;
                // Arcs are made only for open paths whose style has more than one element. A
                // closed path or a single-line style returns an empty list.
                if (!isClosed() && MultilineStyle.Elements.Count > 1)
                {
                    // The outer start arc is split into two half arcs, one stored on the first
                    // element and one on the last. Both are centered at the midpoint between those
                    // two elements' start points, with radius half their distance.
                    if ((MultilineStyle.Flags & VdMultilineFlags.Start_Outer_Arc) != 0)
                    {
                        if (element == MultilineStyle.Elements.Count - 1)
                        {
                            p1 = mMultilineSegments[0][0].Start;
                            p2 = mMultilineSegments[mMultilineSegments.Count - 1][0].Start;
                            p2 = gPoint.MidPoint(p1, p2);
                            double length = p2.Distance2D(p1);
                            double startangle = Globals.GetAngle(mSamplePoints[1], mSamplePoints[0]);
                            double endangle = startangle + MultilineStyle.StartAngle;
                            mSecondaryArcSegments[element].AddItem(new MultilineSegmentArc(p2, startangle, endangle, length));
                        }
                        else if (element == 0)
                        {
                            p1 = mMultilineSegments[0][0].Start;
                            p2 = mMultilineSegments[mMultilineSegments.Count - 1][0].Start;
                            p2 = gPoint.MidPoint(p1, p2);
                            double length = p2.Distance2D(p1);
                            double startangle = Globals.GetAngle(mSamplePoints[0], mSamplePoints[1]) + MultilineStyle.StartAngle;
                            double endangle = Globals.GetAngle(mSamplePoints[1], mSamplePoints[0]);
                            mSecondaryArcSegments[element].AddItem(new MultilineSegmentArc(p2, startangle, endangle, length));
                        }
                    }
                    // The outer end arc is handled the same way, using the End of the last segment
                    // of the first and last elements.
                    if ((MultilineStyle.Flags & VdMultilineFlags.End_Outer_Arc) != 0)
                    {
                        if (element == MultilineStyle.Elements.Count - 1)
                        {
                            p1 = mMultilineSegments[0][mMultilineSegments[0].Count - 1].End;
                            p2 = mMultilineSegments[mMultilineSegments.Count - 1][mMultilineSegments[mMultilineSegments.Count - 1].Count - 1].End;
                            p2 = gPoint.MidPoint(p1, p2);
                            double length = p2.Distance2D(p1);
                            double endangle = Globals.GetAngle(mSamplePoints[mSamplePoints.Count - 1], mSamplePoints[mSamplePoints.Count - 2]) +
                                                      MultilineStyle.EndAngle;
                            double startangle = Globals.GetAngle(mSamplePoints[mSamplePoints.Count - 2], mSamplePoints[mSamplePoints.Count - 1]);
                            mSecondaryArcSegments[element].AddItem(new MultilineSegmentArc(p2, endangle, startangle, length));
                        }
                        else if (element == 0)
                        {
                            p1 = mMultilineSegments[0][mMultilineSegments[0].Count - 1].End;
                            p2 = mMultilineSegments[mMultilineSegments.Count - 1][mMultilineSegments[mMultilineSegments.Count - 1].Count - 1].End;
                            p2 = gPoint.MidPoint(p1, p2);
                            double length = p2.Distance2D(p1);
                            double startangle = Globals.GetAngle(mSamplePoints[mSamplePoints.Count - 2], mSamplePoints[mSamplePoints.Count - 1]);
                            double endangle = startangle + MultilineStyle.EndAngle;
                            mSecondaryArcSegments[element].AddItem(new MultilineSegmentArc(p2, startangle, endangle, length));
                        }
                    }
                    // Inner arcs belong to the middle elements, which excludes the first and last,
                    // and connect each element to its mirror element at index Count - element - 1.
                    if (element != 0 && element != MultilineStyle.Elements.Count - 1)
                    {
                        if ((MultilineStyle.Flags & VdMultilineFlags.Start_Inner_Arc) != 0)
                        {
                            // The element's half of the list decides the arc's sweep. Example with
                            // 5 elements: element 1 pairs with 3 and takes the first branch (5/2 =
                            // 2 > 1), element 3 the second, and element 2 pairs with itself.
                            if ((mMultilineSegments.Count / 2) > element)
                            {
                                if ((mMultilineSegments.Count - element - 1) > -1)
                                {
                                    p1 = mMultilineSegments[element][0].Start;
                                    p2 = mMultilineSegments[mMultilineSegments.Count - element - 1][0].Start;
                                    p2 = gPoint.MidPoint(p1, p2);
                                    double length = p2.Distance2D(p1);
                                    // A zero radius, as for a middle element paired with itself,
                                    // adds no arc.
                                    if (!Globals.AreEqualLength(length, 0))
                                    {
                                        double startangle = Globals.GetAngle(mSamplePoints[0], mSamplePoints[1]) + MultilineStyle.StartAngle;
                                        double endangle = Globals.GetAngle(mSamplePoints[1], mSamplePoints[0]);
                                        mSecondaryArcSegments[element].AddItem(new MultilineSegmentArc(p2, startangle, endangle, length));
                                    }
                                }
                            }
                            else
                            {
                                if ((mMultilineSegments.Count - element - 1) > -1)
                                {
                                    p1 = mMultilineSegments[element][0].Start;
                                    p2 = mMultilineSegments[mMultilineSegments.Count - element - 1][0].Start;
                                    p2 = gPoint.MidPoint(p1, p2);
                                    double length = p2.Distance2D(p1);
                                    if (!Globals.AreEqualLength(length, 0))
                                    {
                                        double startangle = Globals.GetAngle(mSamplePoints[1], mSamplePoints[0]);
                                        double endangle = startangle + MultilineStyle.StartAngle;
                                        mSecondaryArcSegments[element].AddItem(new MultilineSegmentArc(p2, startangle, endangle, length));
                                    }
                                }
                            }
                        }
                        // End inner arcs use the same pairing and halves as the start inner arcs,
                        // taken at the last segment ends.
                        if ((MultilineStyle.Flags & VdMultilineFlags.End_Inner_Arc) != 0)
                        {
                            if ((mMultilineSegments.Count / 2) > element)
                            {
                                if ((mMultilineSegments.Count - element - 1) > -1)
                                {
                                    p1 = mMultilineSegments[element][mMultilineSegments[element].Count - 1].End;
                                    p2 = mMultilineSegments[mMultilineSegments.Count - element - 1][mMultilineSegments[mMultilineSegments.Count - element - 1].Count - 1].End;
                                    p2 = gPoint.MidPoint(p1, p2);
                                    double length = p2.Distance2D(p1);
                                    if (!Globals.AreEqualLength(length, 0))
                                    {
                                        double startangle = Globals.GetAngle(mSamplePoints[mSamplePoints.Count - 2], mSamplePoints[mSamplePoints.Count - 1]);
                                        double endangle = startangle + MultilineStyle.EndAngle;
                                        mSecondaryArcSegments[element].AddItem(new MultilineSegmentArc(p2, startangle, endangle, length));
                                    }
                                }
                            }
                            else
                            {
                                if ((mMultilineSegments.Count - element - 1) > -1)
                                {
                                    p1 = mMultilineSegments[element][mMultilineSegments[element].Count - 1].End;
                                    p2 = mMultilineSegments[mMultilineSegments.Count - element - 1][mMultilineSegments[mMultilineSegments.Count - element - 1].Count - 1].End;
                                    p2 = gPoint.MidPoint(p1, p2);
                                    double length = p2.Distance2D(p1);
                                    if (!Globals.AreEqualLength(length, 0))
                                    {
                                        double startangle = Globals.GetAngle(mSamplePoints[mSamplePoints.Count - 1], mSamplePoints[mSamplePoints.Count - 2]) + MultilineStyle.EndAngle;
                                        double endangle = Globals.GetAngle(mSamplePoints[mSamplePoints.Count - 2], mSamplePoints[mSamplePoints.Count - 1]);
                                        mSecondaryArcSegments[element].AddItem(new MultilineSegmentArc(p2, startangle, endangle, length));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return mSecondaryArcSegments[element];
        }
        vdArray<MultilineSegmentLine> DrawSecondaryLineEntities(int element)
        {
            if (this.mSecondaryLineSegments == null)
                this.mSecondaryLineSegments = new vdArray<vdArray<MultilineSegmentLine>>();
            if (mSecondaryLineSegments.Count <= element)
            {
                do
                {
                    mSecondaryLineSegments.AddItem(new vdArray<MultilineSegmentLine>());
                }
                while (mSecondaryLineSegments.Count - 1 != element);
            }
            if (mSecondaryLineSegments[element].Count == 0)
            {
                gPoint p1 = null;
                gPoint p2 = null;
                // Square caps and miters need at least two elements. They are stored only on the
                // first and last element lists, each drawing half the line toward the midpoint.
                if (MultilineStyle.Elements.Count > 1)
                {
                    if (element == 0)
                    {
                        // A start cap is drawn unless this entity's SupressStartCaps flag is set,
                        // from the first element's start to the midpoint between the first and
                        // last elements' starts.
                        if ((Flags & VdConstMultilineFlags.SupressStartCaps) == 0 && (MultilineStyle.Flags & VdMultilineFlags.Start_Square_Line) != 0)
                        {
                            p1 = mMultilineSegments[0][0].Start;
                            p2 = mMultilineSegments[mMultilineSegments.Count - 1][0].Start;
                            p2 = gPoint.MidPoint(p1, p2);
                            mSecondaryLineSegments[element].AddItem(new MultilineSegmentLine(p1, p2));
                        }
                        // An end cap is drawn unless this entity's SupressEndCaps flag is set,
                        // using the End of each element's last segment.
                        if ((Flags & VdConstMultilineFlags.SupressEndCaps) == 0 && (MultilineStyle.Flags & VdMultilineFlags.End_Square_Line) != 0)
                        {
                            p1 = mMultilineSegments[0][mMultilineSegments[0].Count - 1].End;
                            p2 = mMultilineSegments[mMultilineSegments.Count - 1][mMultilineSegments[mMultilineSegments.Count - 1].Count - 1].End;
                            p2 = gPoint.MidPoint(p1, p2);
                            mSecondaryLineSegments[element].AddItem(new MultilineSegmentLine(p1, p2));
                        }
                        // Miters are drawn at each interior vertex, starting from segment 1, from
                        // the first element's corner to the midpoint with the last element's
                        // corner.
                        if ((MultilineStyle.Flags & VdMultilineFlags.DisplayMiters) != 0)
                        {
                            for (int i = 1; i < mMultilineSegments[0].Count; i++)
                            {
                                p1 = mMultilineSegments[0][i].Start;
                                p2 = mMultilineSegments[mMultilineSegments.Count - 1][i].Start;
                                p2 = gPoint.MidPoint(p1, p2);
                                mSecondaryLineSegments[element].AddItem(new MultilineSegmentLine(p1, p2));
                            }
                        }
                    }
                    else if (element == MultilineStyle.Elements.Count - 1)
                    {
                        // The last element holds the other half of each cap and miter, drawn from
                        // its own points to the same midpoint, so the two halves meet.
                        if ((Flags & VdConstMultilineFlags.SupressStartCaps) == 0 && (MultilineStyle.Flags & VdMultilineFlags.Start_Square_Line) != 0)
                        {
                            p1 = mMultilineSegments[mMultilineSegments.Count - 1][0].Start;
                            p2 = mMultilineSegments[0][0].Start;
                            p2 = gPoint.MidPoint(p1, p2);
                            mSecondaryLineSegments[element].AddItem(new MultilineSegmentLine(p1, p2));
                        }
                        if ((Flags & VdConstMultilineFlags.SupressEndCaps) == 0 && (MultilineStyle.Flags & VdMultilineFlags.End_Square_Line) != 0)
                        {
                            p1 = mMultilineSegments[mMultilineSegments.Count - 1][mMultilineSegments[mMultilineSegments.Count - 1].Count - 1].End;
                            p2 = mMultilineSegments[0][mMultilineSegments[0].Count - 1].End;
                            p2 = gPoint.MidPoint(p1, p2);
                            mSecondaryLineSegments[element].AddItem(new MultilineSegmentLine(p1, p2));
                        }
                        if ((MultilineStyle.Flags & VdMultilineFlags.DisplayMiters) != 0)
                        {
                            for (int i = 1; i < mMultilineSegments[mMultilineSegments.Count - 1].Count; i++)
                            {
                                p1 = mMultilineSegments[mMultilineSegments.Count - 1][i].Start;
                                p2 = mMultilineSegments[0][i].Start;
                                p2 = gPoint.MidPoint(p1, p2);
                                mSecondaryLineSegments[element].AddItem(new MultilineSegmentLine(p1, p2));
                            }
                        }
                    }
                }
            }
            return mSecondaryLineSegments[element];
        }
        vdColor GetvdColor(int element)
        {
            // ByLayer resolves to the layer's pen color and ByBlock to this entity's pen color.
            // Otherwise the style element's own color is used.
            vdMultilineStyleElement mlelement = MultilineStyle.Elements[element];
            if (mlelement.ElementColor.ByLayer)
                return this.Layer.PenColor;
            if (mlelement.ElementColor.ByBlock)
                return this.PenColor;
            return mlelement.ElementColor;
        }
        
        vdGdiPenStyle GetColor(vdGdiPenStyle pen, int element)
        {
            // Same resolution as GetvdColor, but written into the given pen style for rendering.
            vdMultilineStyleElement mlelement = MultilineStyle.Elements[element];
            if (mlelement.ElementColor.ByLayer)
                this.Layer.PenColor.CopyToPenStyle(pen);
            else if (mlelement.ElementColor.ByBlock)
                this.PenColor.CopyToPenStyle(pen);
            else
                mlelement.ElementColor.CopyToPenStyle(pen);
            return pen;
        }
        vdGdiPenStyle GetFillColor(vdColor FillCol)
        {
            // Resolves the style's fill color the same way, ByLayer to the layer and ByBlock to
            // this entity, into a new pen style.
            vdGdiPenStyle pen = new vdGdiPenStyle();
            if (FillCol.ByLayer)
                this.Layer.PenColor.CopyToPenStyle(pen);
            else if (FillCol.ByBlock)
                this.PenColor.CopyToPenStyle(pen);
            else
                FillCol.CopyToPenStyle(pen);
            return pen;
        }
        vdLineType GetvdLinetype(int element)
        {
            // Resolves the element line type as a document object, for exploded entities: ByLayer
            // takes the layer's and ByBlock this entity's.
            vdMultilineStyleElement mlelement = MultilineStyle.Elements[element];
            if (mlelement.ElementLineType.IsByLayer())
                return this.Layer.LineType;
            else if (mlelement.ElementLineType.IsByBlock())
                return LineType;
            return mlelement.ElementLineType;
        }
        LineType GetLinetype(int element)
        {
            // Same resolution as GetvdLinetype, but returns the render line type used in pen
            // styles.
            vdMultilineStyleElement mlelement = MultilineStyle.Elements[element];
            if (mlelement.ElementLineType.IsByLayer())
                return this.Layer.LineType.GetgrLineType();
            else if (mlelement.ElementLineType.IsByBlock())
                return this.LineType.GetgrLineType();
            return mlelement.ElementLineType.GetgrLineType();
        }
        VdConstLineWeight GetLineWeight(int element)
        {
            // LW_BYLAYER resolves to the layer's weight, LW_BYBLOCK to this entity's weight, and
            // any other value is used as given.
            vdMultilineStyleElement mlelement = MultilineStyle.Elements[element];
            if(mlelement.ElementLineWeight == VdConstLineWeight.LW_BYLAYER)
                return this.Layer.LineWeight;
            else if(mlelement.ElementLineWeight==VdConstLineWeight.LW_BYBLOCK)
                return this.LineWeight;
            return mlelement.ElementLineWeight;
        }
        vdGdiPenStyle GetElementPenStyle(int element)
        {
            // The element pen combines the resolved color, line type and weight. Its line type
            // scale is ScaleFactor, so dash lengths grow with the multiline's width scale.
            vdGdiPenStyle pen = new vdGdiPenStyle();
            GetColor(pen, element);
            pen.LineType = GetLinetype(element);
            pen.LineTypeScale = this.ScaleFactor;
            pen.SetLwWidth((double)GetLineWeight(element), null);
            return pen;
        }

        internal void CalculateMultilineSegments(double maxoffset, double minoffset)
        {
            int index = 0;
            // All element segments are built first, because the fill quads below read the first
            // and last element lists.
            foreach (vdMultilineStyleElement element in MultilineStyle.Elements)
            {
                vdArray<MultilineSegmentLine> lines = GetDrawEntities(index, maxoffset, minoffset);
                index++;
            }
            if ((MultilineStyle.Flags & VdMultilineFlags.Fill_on) != 0)
            {
                mFillpts = new vdArray<gPoints>();
                gPoints rect = new gPoints();
                // Each quad runs along the first element's segment i, across to the last element's
                // segment i, back along it, and closes by repeating its first point. A 4-sample
                // open path gives 3 quads of 5 points each.
                for (int i = 0; i < mSamplePoints.Count - 1; i++)
                {
                    rect = new gPoints();
                    rect.Add(mMultilineSegments[0][i].Start);
                    rect.Add(mMultilineSegments[0][i].End);
                    rect.Add(mMultilineSegments[mMultilineSegments.Count - 1][i].End);
                    rect.Add(mMultilineSegments[mMultilineSegments.Count - 1][i].Start);
                    rect.Add(mMultilineSegments[0][i].Start);
                    mFillpts.AddItem(rect);
                }
            }
        }


        /// <summary>
        /// Draws the object to the given render.
        /// </summary>
        /// <param name="render">the render to draw</param>
        /// <returns>returns the vdRender.DrawStatus</returns>
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            // Takes the same lock as the BoundingBox getter, so drawing and bounding-box
            // computation do not run over the shared caches at once.
            lock (this)
            {
                // When ListStart reports true, the render's current status is returned without
                // drawing the multiline.
                if (this.ListStart(render))
                    return render.StatusDraw;
                vdRender.DrawStatus state = base.Draw(render);

                if (state == vdRender.DrawStatus.Successed)
                {
                    // Samples are taken at the render's curve resolution. isClosed below may
                    // replace them with resolution-0 samples when the IsClosed flag is not set.
                    mSamplePoints = GetSamplePointsThis(render.CurveResolution, render.CurveResPixelSize);
                    if (mSamplePoints.Count > 1)
                    {
                        RenderSelect isselect = render as RenderSelect;
                        bool ismatrixmodified = (!this.ECSMatrix.IsUnitMatrix());
                        // With a non-identity ECS matrix, drawing happens in object coordinates
                        // under the pushed matrix, which is popped after drawing.
                        if (ismatrixmodified)
                            render.PushMatrix(this.ECSMatrix);
                        int polycount = 0;
                        if ((this.MultilineStyle != null) && this.MultilineStyle.Elements.Count != 0)
                        {
                            mIsClosed = isClosed();
                            int index = 0;
                            double maxoffset = 0;
                            double minoffset = 0;
                            GetMaxMinOffsetElement(false, out minoffset);
                            GetMaxMinOffsetElement(true, out maxoffset);
                            // Caches are rebuilt when Update has cleared them, or when fill is on
                            // but the fill quads are missing.
                            if (mMultilineSegments == null || (mFillpts == null && (MultilineStyle.Flags & VdMultilineFlags.Fill_on) != 0))
                                CalculateMultilineSegments(maxoffset, minoffset);
                            // Sets the pickable segment count read by getOsnapPoints. Example: 3
                            // elements with 4 segments each give 12.
                            mMaxSegment = mMultilineSegments[mMultilineSegments.Count - 1].Count * mMultilineSegments.Count;
                            // Fill is drawn before the element lines, so the lines appear on top
                            // of it.
                            if ((MultilineStyle.Flags & VdMultilineFlags.Fill_on) != 0)
                            {
                                // A selection render tags the fill with mMaxSegment, a value above
                                // every element segment index, and then resets the tag to -1.
                                if (isselect != null)
                                    isselect.ElementUserId = mMaxSegment;
                                // Without hatch properties, each quad is drawn as a solid polygon
                                // in the resolved fill color.
                                if (this.MultilineStyle.HatchProperties == null)
                                {
                                    foreach (gPoints rect in mFillpts)
                                    {
                                        render.PushPenstyle(GetFillColor(this.MultilineStyle.FillColor));
                                        render.DrawSolidPolygon(this, rect, vdRender.PolygonType.Filled);
                                        render.PopPenstyle();
                                    }
                                }
                                else
                                {
                                    var hatch = new vdHatchProperties();
                                    hatch.CopyFrom(this.MultilineStyle.HatchProperties);
                                    // The hatch is drawn without its boundary, owned by this
                                    // entity, and a ByLayer fill color is replaced with the
                                    // layer's pen color before the region is filled.
                                    hatch.DrawBoundary = false;
                                    hatch.InternalSetOwner(this);
                                    if (hatch.FillColor.ByLayer)
                                        hatch.FillColor.CopyFrom(Layer.PenColor);
                                    hatch.FillRegion(render);
                                }
                                if (isselect != null)
                                    isselect.ElementUserId = -1;
                            }
                            index = 0;
                            foreach (vdMultilineStyleElement element in MultilineStyle.Elements)
                            {
                                // Each element is drawn with its own pen. polycount numbers the
                                // segments in element-major order, the order getOsnapPoints
                                // decodes.
                                render.PushPenstyle(GetElementPenStyle(index));
                                vdArray<MultilineSegmentLine> lines = GetDrawEntities(index, maxoffset, minoffset);
                                foreach (MultilineSegmentLine ml in lines)
                                {
                                    ml.Draw(render, this, polycount);
                                    polycount++;
                                }
                                index++;
                                render.PopPenstyle();
                            }
                            // Cap arcs and secondary lines are tagged with mMaxSegment in a
                            // selection render, like the fill.
                            if (isselect != null)
                                isselect.ElementUserId = mMaxSegment;
                            if ((MultilineStyle.Flags & VdMultilineFlags.Fill_on) != 0)
                            {
                                // With fill on, each cap arc is also drawn as a solid pie in the
                                // fill color.
                                for (int i = 0; i < MultilineStyle.Elements.Count; i++)
                                {
                                    vdArray<MultilineSegmentArc> arcs = DrawSecondaryArcEntities(i);
                                    render.PushPenstyle(GetFillColor(this.MultilineStyle.FillColor));
                                    foreach (MultilineSegmentArc arc in arcs)
                                    {
                                        render.DrawSolidArc(this, arc.Center, arc.StartAngle, arc.EndAngle, arc.Radius);
                                    }
                                    render.PopPenstyle();
                                }
                            }
                            // Outline cap arcs and cap and miter lines are drawn only when a style
                            // flag asks for them, each with its element's pen.
                            if (HasSecondaryElements())
                            {
                                for (int i = 0; i < MultilineStyle.Elements.Count; i++)
                                {
                                    vdMultilineStyleElement element = MultilineStyle.Elements[i];
                                    vdArray<MultilineSegmentArc> arcs = DrawSecondaryArcEntities(i);
                                    render.PushPenstyle(GetElementPenStyle(i));
                                    foreach (MultilineSegmentArc arc in arcs)
                                    {
                                        arc.Draw(render, this);
                                    }
                                    vdArray<MultilineSegmentLine> lns = DrawSecondaryLineEntities(i);
                                    foreach (MultilineSegmentLine line in lns)
                                    {
                                        line.Draw(render, this);
                                    }
                                    render.PopPenstyle();
                                }
                            }
                            if (isselect != null)
                                isselect.ElementUserId = -1;
                        }

                        if (ismatrixmodified)
                            render.PopMatrix();
                    }
                    state = render.StatusDraw;
                }
                // AfterDraw runs whether or not the base draw succeeded. ListEnd can replace the
                // returned state with the render's status.
                AfterDraw(render);
                if (this.ListEnd(render))
                    state = render.StatusDraw;
                return state;
            }
        }
        /// <summary>
        /// Serializes the the current entity to the serializer object.
        /// </summary>
        /// <param name="serializer">the object that we want to serialize</param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // Flags and Justification are written only when they differ from their defaults.
            // DeSerialize leaves the field values unchanged when a name is absent.
            if (this.mFlags != (VdConstMultilineFlags)0)
                serializer.Serialize(this.mFlags, "Flags");
            if (this.mJustification != VdConstMultilineJustification.Middle)
                serializer.Serialize(this.mJustification, "Justification");
            // Vertices, style, scale and joints are written in every case; the joints may be null.
            serializer.Serialize(this.mVertexList, "VertexList");
            serializer.Serialize(this.mMultilineStyle, "MultilineStyle");
            serializer.Serialize(this.mScaleFactor, "ScaleFactor");
            serializer.Serialize(this.mJoints, "Joints");
        }
        /// <summary>
        /// De-Serializes the the current entity using the DeSerializer object.
        /// </summary>
        /// <param name="fieldname">the field name to de-serialize</param>
        /// <param name="value">the object to set the value from de-serializer</param>
        /// <param name="serializer">the object that we want to de-serialize from.</param>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base class handles inherited fields first. Only names it does not handle reach
            // the checks below.
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;

            // Values are assigned to the fields directly, without setters, so loading records no
            // history, raises no events and keeps the loaded joints.
            if (fieldname == "Flags")
            {
                this.mFlags = (VdConstMultilineFlags)value;
            }
            else if (fieldname == "Justification")
            {
                this.mJustification = (VdConstMultilineJustification)value;
            }
            else if (fieldname == "MultilineStyle")
            {
                this.mMultilineStyle = (vdMultilineStyle)value;
            }
            else if (fieldname == "ScaleFactor")
            {
                this.mScaleFactor = (double)value;
            }
            else if (fieldname == "VertexList")
            {
                this.mVertexList = (Vertexes)value;
            }
            else if (fieldname == "Joints")
                mJoints = (MultiLineJoints)value;
            else
                return false;
            return true;
        }
        /// <summary>
        /// Used for the GetVectorizeHash method
        /// </summary>
        /// <returns></returns>
        public override int GetCompareHash()
        {
            // A 17/23 multiply-and-add hash over type, flags, justification, style, scale and
            // vertices. For example, after the first step the hash is 17*23 + the type's hash
            // code.
            int hash = 17;
            hash = hash * 23 + this.GetType().GetHashCode();
            hash = hash * 23 + this.Flags.GetHashCode();
            hash = hash * 23 + Justification.GetHashCode();
            // A missing style simply adds nothing to the hash.
            if (MultilineStyle != null)
                hash = hash * 23 + MultilineStyle.GetCompareHashCode();
            hash = hash * 23 + Globals.GetCompareHash(this.ScaleFactor, -1);

            int vertex = this.VertexList.GetCompareHashCode();
            // A vertex list hash of 0 makes the whole result 0, whatever the other properties are.
            if (vertex == 0)
                return 0;
            hash = hash * 23 + vertex;
            return hash;
        }
        #endregion
    }
}

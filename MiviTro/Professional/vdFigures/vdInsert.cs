/*
 * Places a block's figures in the world through a matrix built for each row and column of a grid.
 * It also keeps a list of attributes made from the block's attribute definitions. GetMatrix is the
 * one place that placement is computed, and Draw, BoundingBox and Explode call it per cell, while
 * ECSMatrix and attribute creation use the first cell. The attributes belong to the insert: their
 * owner is set to it, and they are transformed, moved to a new document and copied along with it.
 * When the insert or a source insert belongs to another document, the block is replaced by a copy
 * in the target document's Blocks.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdFigures
{
    /// <summary>
    /// Draws a vdBlock at InsertionPoint, scaled, rotated and repeated in Rows and Columns, with the attributes of the block's attribute definitions.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("3C8E5A71-4D2B-4F96-A0E3-7B1D9C5F2E48"), ComDefaultInterface(typeof(IvdInsert))]
    public class vdInsert : vdFigure, IvdInsert, IAlignToView
    {
        /// <summary>
        /// Replaced by a copy in this document's blocks by SetDocument and MatchProperties when it
        /// comes from another document.
        /// </summary>
        vdBlock mBlock;
        gPoint mInsertionPoint = new gPoint();
        double mRotation;
        double mXscale = 1.0, mYscale = 1.0, mZscale = 1.0;
        Vector mExtrusionVector = new Vector();
        /// <summary>
        /// The setters clamp these to at least 1, while DeSerialize stores values as read.
        /// </summary>
        int mRows = 1, mColumns = 1;
        double mRowDist, mColumnDist;
        bool mAlignToView;
        int mAlignToViewSize;
        vdCurve mClipBoundary;
        [IgnoreFromObjectWalker]
        vdAttribs mAttributes = new vdAttribs();

        public vdInsert()
        {
            // Gives the attribute list this insert as its owner from construction on.
            mAttributes.InternalSetOwner(this);
        }
        public vdInsert(vdDocument document)
            : this()
        {
            SetUnRegisterDocument(document);
            setDocumentDefaults();
        }
        public vdInsert(vdDocument document, vdBlock block, gPoint insertionPoint, double rotation, double xscale, double yscale, double zscale)
            : this(document)
        {
            mBlock = block;
            // Copies the point so the caller's instance is not shared.
            mInsertionPoint = new gPoint(insertionPoint);
            mRotation = rotation;
            mXscale = xscale;
            mYscale = yscale;
            mZscale = zscale;
        }


        [TypeConverter(typeof(BlockTypeConverter))]
        public vdBlock Block
        {
            get { return mBlock; }
            set { Set(ref mBlock, value, "Block"); }
        }
        public gPoint InsertionPoint
        {
            get { return mInsertionPoint; }
            // The setter stores a copy, but the getter returns the live field, so editing the
            // returned point changes the insert without going through Set.
            set { Set(ref mInsertionPoint, new gPoint(value), "InsertionPoint"); }
        }
        /// <summary>Rotation in radians about InsertionPoint.</summary>
        public double Rotation
        {
            get { return mRotation; }
            set { Set(ref mRotation, value, "Rotation"); }
        }
        public double Xscale
        {
            get { return mXscale; }
            set { Set(ref mXscale, value, "Xscale"); }
        }
        public double Yscale
        {
            get { return mYscale; }
            set { Set(ref mYscale, value, "Yscale"); }
        }
        public double Zscale
        {
            get { return mZscale; }
            set { Set(ref mZscale, value, "Zscale"); }
        }
        public Vector ExtrusionVector
        {
            // Created on first read if a field was left null.
            get { if (mExtrusionVector == null) mExtrusionVector = new Vector(); return mExtrusionVector; }
            set { Set(ref mExtrusionVector, new Vector(value), "ExtrusionVector"); }
        }
        public int Rows
        {
            get { return mRows; }
            // Zero or negative values become 1, so at least one cell is always drawn when a block
            // is set.
            set { Set(ref mRows, Math.Max(1, value), "Rows"); }
        }
        public int Columns
        {
            get { return mColumns; }
            set { Set(ref mColumns, Math.Max(1, value), "Columns"); }
        }
        public double RowDist
        {
            get { return mRowDist; }
            set { Set(ref mRowDist, value, "RowDist"); }
        }
        public double ColumnDist
        {
            get { return mColumnDist; }
            set { Set(ref mColumnDist, value, "ColumnDist"); }
        }
        public bool AlignToView
        {
            get { return mAlignToView; }
            set { Set(ref mAlignToView, value, "AlignToView"); }
        }
        public int AlignToViewSize
        {
            get { return mAlignToViewSize; }
            set { Set(ref mAlignToViewSize, value, "AlignToViewSize"); }
        }
        /// <summary>A closed curve in the block's coordinates outside which the block is not meant to show; null for none.</summary>
        [Browsable(false)]
        public vdCurve ClipBoundary
        {
            get { return mClipBoundary; }
            set { Set(ref mClipBoundary, value, "ClipBoundary"); }
        }
        public vdAttribs Attributes
        {
            get { return mAttributes; }
        }

        /// <summary>From the block's coordinates to the world for the item of the given row and column.</summary>
        Matrix GetMatrix(int row, int column)
        {
            // Steps in call order: shift the block origin to zero, scale by each factor times the
            // block's InsUnitScale, offset to the grid cell, rotate about Z, apply the extrusion
            // plane, then move to the insertion point. With no block there is no origin shift and
            // the unit is 1.
            Matrix m = new Matrix();
            if (mBlock != null) m.TranslateMatrix(-mBlock.Origin.x, -mBlock.Origin.y, -mBlock.Origin.z);
            double unit = (mBlock != null) ? mBlock.InsUnitScale : 1.0;
            m.ScaleMatrix(mXscale * unit, mYscale * unit, mZscale * unit);
            // Cell (row, column) is offset by column×ColumnDist in X and row×RowDist in Y; cell
            // (0,0) has no offset.
            m.TranslateMatrix(column * mColumnDist, row * mRowDist, 0.0);
            m.RotateZMatrix(mRotation);
            m.ApplyECS2WCS(ExtrusionVector);
            m.TranslateMatrix(mInsertionPoint);
            return m;
        }
        public override Matrix ECSMatrix
        {
            // The insert's own coordinate system is that of the first grid cell.
            get { return GetMatrix(0, 0); }
        }

        /// <summary>Fills Attributes with a vdAttrib for each attribute definition of the block, placed as the insert places the block.</summary>
        public void CreateDefaultAttributes()
        {
            // Does nothing without a block. Existing attributes are not cleared, so a second call
            // appends another full set.
            if (mBlock == null) return;
            Matrix m = ECSMatrix;
            foreach (vdFigure fig in mBlock.Entities)
            {
                vdAttribDef def = fig as vdAttribDef;
                if (def == null || def.Deleted) continue;
                vdAttrib att = def.CreateDefaultAttrib();
                att.SetUnRegisterDocument(Document);
                // Each new attribute is placed with the first cell's matrix, so attributes are not
                // repeated over the grid.
                att.Transformby(m);
                mAttributes.AddItem(att);
            }
        }
        /// <summary>Adds the attributes whose definitions the insert lacks and removes those whose definition is gone from the block.</summary>
        internal void SyncAttributes()
        {
            if (mBlock == null) return;
            Matrix m = ECSMatrix;
            // Collects the tags of live definitions for the removal pass below.
            System.Collections.Generic.List<string> tags = new System.Collections.Generic.List<string>();
            foreach (vdFigure fig in mBlock.Entities)
            {
                vdAttribDef def = fig as vdAttribDef;
                if (def == null || def.Deleted) continue;
                tags.Add(def.TagString);
                // An attribute already present for a tag is kept with its current value and
                // placement.
                if (mAttributes.FindTagName(def.TagString) != null) continue;
                vdAttrib att = def.CreateDefaultAttrib();
                att.SetUnRegisterDocument(Document);
                att.Transformby(m);
                mAttributes.AddItem(att);
            }
            // Walks backwards so RemoveAt does not shift items not yet visited. Tags compare
            // case-insensitively, so with definitions {"A"} the attributes "a" and "B" leave only
            // "a".
            for (int i = mAttributes.Count - 1; i >= 0; i--)
                if (!tags.Exists(t => string.Compare(t, mAttributes[i].TagString, true) == 0)) mAttributes.RemoveAt(i);
        }

        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {
                if (ListStart(render)) return render.StatusDraw;
                vdRender.DrawStatus res = base.Draw(render);
                if (res == vdRender.DrawStatus.Successed)
                {
                    bool aligned = false;
                    // Align-to-view is pushed once around all cells and attributes and popped
                    // after them.
                    if (mAlignToView) { render.PushAlignToView(vdRender.MatrixPushFlag.AlignToView, mInsertionPoint, ExtrusionVector, mAlignToViewSize, mYscale, mRotation); aligned = true; }
                    if (mBlock != null)
                    {
                        for (int r = 0; r < mRows; r++)
                            for (int c = 0; c < mColumns; c++)
                            {
                                // Each cell's matrix is pushed and popped around its figures, so
                                // figures draw in block coordinates.
                                render.PushMatrix(GetMatrix(r, c));
                                foreach (vdFigure fig in mBlock.Entities)
                                {
                                    if (fig.Deleted) continue;
                                    // A Break status stops the rest of this cell's figures only;
                                    // the remaining cells are still drawn.
                                    if (fig.Draw(render) == vdRender.DrawStatus.Break) break;
                                }
                                render.PopMatrix();
                            }
                    }
                    // Attributes are drawn once, outside the cell loop, in their own stored
                    // placement.
                    foreach (vdAttrib att in mAttributes)
                        if (!att.Deleted && !att.InVisibleMode) att.Draw(render);
                    if (aligned) render.PopAlignToView();
                    res = render.StatusDraw;
                }
                AfterDraw(render);
                // When ListEnd returns true, the result becomes the render's status.
                if (ListEnd(render)) res = render.StatusDraw;
                return res;
            }
        }
        public override Box BoundingBox
        {
            get
            {
                // Transforms the corners of each figure's box by the cell matrix and collects
                // them, giving a box that encloses each rotated box.
                Box ret = new Box();
                if (mBlock != null)
                    for (int r = 0; r < mRows; r++)
                        for (int c = 0; c < mColumns; c++)
                        {
                            Matrix m = GetMatrix(r, c);
                            foreach (vdFigure fig in mBlock.Entities)
                            {
                                if (fig.Deleted) continue;
                                Box b = fig.BoundingBox;
                                if (b == null || b.IsEmpty) continue;
                                gPoints pts = b.GetPoints();
                                m.Transform(pts);
                                ret.AddPoints(pts);
                            }
                        }
                foreach (vdAttrib att in mAttributes)
                    if (!att.Deleted && !att.InVisibleMode) ret.AddBox(att.BoundingBox);
                // With nothing to measure, the box is the insertion point alone.
                if (ret.IsEmpty) ret.AddPoint(mInsertionPoint);
                return ret;
            }
        }
        public override gPoints GetGripPoints()
        {
            gPoints pts = new gPoints();
            // A single grip, so any grip index moves the whole insert.
            pts.Add(new gPoint(mInsertionPoint));
            return pts;
        }
        /// <summary>INS snaps to the insertion point.</summary>
        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            // Offers only the insertion point as a snap, whatever the mode or pick point.
            return InsertionOsnap(object2viewcs, mode, mInsertionPoint, osnaps);
        }
        public override void MoveGripPointsAt(Int32Array Indexes, double dx, double dy, double dz)
        {
            if (Indexes == null || Indexes.Count == 0) return;
            Matrix m = new Matrix();
            m.TranslateMatrix(dx, dy, dz);
            // Goes through Transformby so the attributes move with the insert.
            Transformby(m);
        }
        public override void Transformby(Matrix mat)
        {
            gPoint ins = new gPoint(mInsertionPoint);
            double rot = mRotation, xs, ys;
            Vector ext = new Vector(ExtrusionVector);
            // vdText.TransformPlacement gives the new insertion, rotation and extrusion, plus the
            // scale factors xs and ys found in the matrix.
            vdText.TransformPlacement(mat, ref ins, ref rot, ref ext, out xs, out ys);
            InsertionPoint = ins;
            Rotation = rot;
            ExtrusionVector = ext;
            // A factor is applied only when it differs from 1 beyond the linear tolerance. ys
            // scales Z as well, so if xs = ys = 2, all three scales double.
            if (!Globals.AreEqual(xs, 1.0, Globals.DefaultLinearEquality)) Xscale = mXscale * xs;
            if (!Globals.AreEqual(ys, 1.0, Globals.DefaultLinearEquality)) { Yscale = mYscale * ys; Zscale = mZscale * ys; }
            // Attributes hold their own world placement, so each one is transformed by the full
            // matrix.
            foreach (vdAttrib att in mAttributes) att.Transformby(mat);
            base.Transformby(mat);
        }
        /// <summary>Copies of the block's figures placed in the world, and the attributes as texts.</summary>
        public override vdEntities Explode()
        {
            vdEntities ents = new vdEntities();
            ents.SetUnRegisterDocument(Document);
            if (mBlock != null)
                for (int r = 0; r < mRows; r++)
                    for (int c = 0; c < mColumns; c++)
                    {
                        Matrix m = GetMatrix(r, c);
                        foreach (vdFigure fig in mBlock.Entities)
                        {
                            // Attribute definitions are skipped because the attribute values are
                            // exploded as texts below. Each cell gets its own clone.
                            if (fig.Deleted || fig is vdAttribDef) continue;
                            vdFigure copy = fig.Clone(Document) as vdFigure;
                            if (copy == null) continue;
                            copy.Transformby(m);
                            ents.AddItem(copy);
                        }
                    }
            foreach (vdAttrib att in mAttributes)
            {
                if (att.Deleted || att.InVisibleMode) continue;
                vdText txt = new vdText(Document);
                // The text copies the attribute's properties and placement, then takes the
                // attribute's value as its string.
                txt.MatchProperties(att, Document);
                txt.TextString = att.ValueString;
                ents.AddItem(txt);
            }
            return ents;
        }
        public override void Update()
        {
            // Attributes are updated before the base update.
            foreach (vdAttrib att in mAttributes) att.Update();
            base.Update();
        }
        public override bool IsTableObjectDependOn(vdPrimary table)
        {
            return object.ReferenceEquals(table, mBlock) || base.IsTableObjectDependOn(table);
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            // A block from another document is swapped for a copy in this document's blocks before
            // the attributes move.
            if (mBlock != null && Document != null && mBlock.Document != Document) mBlock = Document.Blocks.InsertCopyOf(mBlock);
            mAttributes.SetDocument(document, isDocumentUnregister);
            return true;
        }
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // A null owner detaches the attributes; otherwise their owner is always this insert,
            // not the owner passed in.
            mAttributes.InternalSetOwner(owner == null ? null : this);
        }
        public override void InitializeProperties()
        {
            // Resets placement and grid values only; the block, clip boundary and attributes are
            // kept.
            mInsertionPoint = new gPoint();
            mRotation = 0.0;
            mXscale = mYscale = mZscale = 1.0;
            mExtrusionVector = new Vector();
            mRows = mColumns = 1;
            mRowDist = mColumnDist = 0.0;
            mAlignToView = false;
            mAlignToViewSize = 0;
            base.InitializeProperties();
        }
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (object.ReferenceEquals(this, _from)) return;
            base.MatchProperties(_from, thisdocument);
            vdInsert from = _from as vdInsert;
            if (from == null) return;
            // A source block that belongs to another document is copied into thisdocument's
            // blocks.
            Block = (thisdocument != null && from.Block != null && from.Block.Document != thisdocument) ? thisdocument.Blocks.InsertCopyOf(from.Block) : from.Block;
            InsertionPoint = from.InsertionPoint;
            Rotation = from.Rotation;
            Xscale = from.Xscale;
            Yscale = from.Yscale;
            Zscale = from.Zscale;
            ExtrusionVector = from.ExtrusionVector;
            Rows = from.Rows;
            Columns = from.Columns;
            RowDist = from.RowDist;
            ColumnDist = from.ColumnDist;
            AlignToView = from.AlignToView;
            AlignToViewSize = from.AlignToViewSize;
            // Existing attributes are dropped and replaced by new copies, so no attribute object
            // is shared with the source.
            mAttributes.RemoveAll();
            foreach (vdAttrib att in from.Attributes)
            {
                vdAttrib copy = new vdAttrib();
                copy.SetUnRegisterDocument(thisdocument != null ? thisdocument : Document);
                copy.MatchProperties(att, thisdocument);
                mAttributes.AddItem(copy);
            }
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            base.GetTableDependecies(args);
            // Stops once the searched object is found or when this insert is deleted.
            if (args.IsObjectFound || Deleted) return;
            args.AddItem(mBlock);
            if (mBlock != null) mBlock.GetTableDependecies(args);
            mAttributes.GetTableDependecies(args);
        }
        public override string ToString()
        {
            return GlobalizedDictionary.Dictionary[GetType().Name];
        }
        public override int GetCompareHash()
        {
            int hash = base.GetCompareHash();
            // Mixes the block name, insertion point, rotation and X and Y scales with the factor
            // 23. Z scale, the grid and attributes are left out, so equal hashes do not prove
            // equal inserts.
            hash = hash * 23 + (mBlock == null ? 0 : mBlock.Name.GetHashCode());
            hash = hash * 23 + mInsertionPoint.GetHashCode();
            hash = hash * 23 + mRotation.GetHashCode();
            hash = hash * 23 + mXscale.GetHashCode();
            hash = hash * 23 + mYscale.GetHashCode();
            return hash;
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mBlock, "Block");
            serializer.Serialize(mInsertionPoint, "InsertionPoint");
            serializer.Serialize(mRotation, "Rotation");
            serializer.Serialize(mXscale, "Xscale");
            serializer.Serialize(mYscale, "Yscale");
            serializer.Serialize(mZscale, "Zscale");
            // Default values are not written; on load, absent fields keep the values set by the
            // constructor.
            if (!ExtrusionVector.Is001()) serializer.Serialize(mExtrusionVector, "ExtrusionVector");
            if (mRows != 1) serializer.Serialize(mRows, "Rows");
            if (mColumns != 1) serializer.Serialize(mColumns, "Columns");
            if (mRowDist != 0.0) serializer.Serialize(mRowDist, "RowDist");
            if (mColumnDist != 0.0) serializer.Serialize(mColumnDist, "ColumnDist");
            if (mAlignToView) serializer.Serialize(mAlignToView, "AlignToView");
            if (mAlignToViewSize != 0) serializer.Serialize(mAlignToViewSize, "AlignToViewSize");
            if (mClipBoundary != null) serializer.Serialize(mClipBoundary, "ClipBoundary");
            if (mAttributes.Count > 0) serializer.Serialize(mAttributes, "Attributes");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Block": mBlock = (vdBlock)value; break;
                case "InsertionPoint": mInsertionPoint = (gPoint)value; break;
                case "Rotation": mRotation = (double)value; break;
                case "Xscale": mXscale = (double)value; break;
                case "Yscale": mYscale = (double)value; break;
                case "Zscale": mZscale = (double)value; break;
                case "ExtrusionVector": mExtrusionVector = (Vector)value; break;
                case "Rows": mRows = (int)value; break;
                case "Columns": mColumns = (int)value; break;
                case "RowDist": mRowDist = (double)value; break;
                case "ColumnDist": mColumnDist = (double)value; break;
                case "AlignToView": mAlignToView = (bool)value; break;
                case "AlignToViewSize": mAlignToViewSize = (int)value; break;
                case "ClipBoundary": mClipBoundary = (vdCurve)value; break;
                case "Attributes":
                    mAttributes = (vdAttribs)value;
                    // A deserialized attribute list needs this insert set again as its owner.
                    mAttributes.InternalSetOwner(this);
                    break;
                default: return false;
            }
            return true;
        }
    }
}

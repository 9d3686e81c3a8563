using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>
    /// A named group of figures drawn by vdInsert figures about its Origin; with an ExternalReferencePath it shows another drawing (an external reference).
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("5E6C1B2A-9D3F-4A7E-8B1C-2F4D6A8E0C93"), ComDefaultInterface(typeof(IvdBlock))]
    [TypeConverter(typeof(BlockTypeConverter))]
    public class vdBlock : vdPrimary, IvdBlock, ICompareHash
    {
        /// <summary>
        /// Null until first read; the Name getter then sets it to "Block".
        /// </summary>
        string mName;
        string mDescription = "";
        gPoint mOrigin = new gPoint();
        bool mVisibleOnForms = true;
        string mExternalReferencePath = "";
        bool mIsXrefUnloaded;
        vdDocument.InsUnitsEnum mInsUnits;
        [IgnoreFromObjectWalker]
        vdEntities mEntities = new vdEntities();

        public vdBlock()
        {
            // The block's own list belongs to it from the start; InternalSetOwner and DeSerialize
            // set that again when the owner or the list changes.
            mEntities.InternalSetOwner(this);
        }
        public vdBlock(vdDocument document)
            : this()
        {
            SetUnRegisterDocument(document);
            setDocumentDefaults();
        }
        public vdBlock(vdDocument document, string name)
            : this(document)
        {
            Name = name;
        }

        public string Name
        {
            get { if (mName == null) mName = "Block"; return mName; }
            set
            {
                // The compare is case sensitive, so a change of letter case alone still goes
                // through the rename.
                if (string.Compare(value, mName, StringComparison.InvariantCulture) == 0) return;
                if (!RaiseOnBeforeModify("Name", value)) return;
                // The name is checked after the before-modify handlers and before the owning
                // collection renames its entry, so an invalid name throws and leaves both the
                // block and the collection untouched.
                if (!Exceptions.InvalidTableNameException.IsTableNameValid(value)) throw new Exceptions.InvalidTableNameException();
                vdBlocks owner = Owner as vdBlocks;
                // Passes the current name, which may be the default "Block", as the old key.
                if (owner != null) owner.Rename(this, Name, value, false);
                AddHistory("Name", value);
                mName = value;
                RaiseOnAfterModify("Name");
            }
        }
        public string Description
        {
            get { return mDescription; }
            set { if (!RaiseOnBeforeModify("Description", value)) return; AddHistory("Description", value); mDescription = value; RaiseOnAfterModify("Description"); }
        }
        /// <summary>The point of the block that is placed at the insertion point of a vdInsert.</summary>
        public gPoint Origin
        {
            get { return mOrigin; }
            // Stores a copy, so the caller's point can change later without moving the block.
            set { if (!RaiseOnBeforeModify("Origin", value)) return; AddHistory("Origin", value); mOrigin = new gPoint(value); RaiseOnAfterModify("Origin"); }
        }
        /// <summary>The figures of the block; for an external reference those of its drawing's model (none while unloaded).</summary>
        [Browsable(false)]
        public vdEntities Entities
        {
            get
            {
                vdDocument xref = ExternalReference;
                // For an external reference the figures belong to the other drawing's model, so
                // adding or removing through Entities changes that drawing, not mEntities.
                return xref != null ? xref.Model.Entities : mEntities;
            }
        }
        [Browsable(false)]
        public bool VisibleOnForms
        {
            get { return mVisibleOnForms; }
            set { mVisibleOnForms = value; }
        }
        public string ExternalReferencePath
        {
            get { return mExternalReferencePath; }
            set
            {
                if (value == null) value = "";
                if (!RaiseOnBeforeModify("ExternalReferencePath", value)) return;
                AddHistory("ExternalReferencePath", value);
                mExternalReferencePath = value;
                RaiseOnAfterModify("ExternalReferencePath");
            }
        }
        [Browsable(false)]
        public bool IsXref
        {
            // Clearing the path turns the block back into an ordinary one, and Entities reads
            // mEntities again.
            get { return !string.IsNullOrEmpty(mExternalReferencePath); }
        }
        [Browsable(false)]
        public bool IsXrefUnloaded
        {
            get { return mIsXrefUnloaded; }
            set { mIsXrefUnloaded = value; }
        }
        /// <summary>The drawing of an external reference, loaded (once per document tree) on first use; null for other blocks and once detached (deleted).</summary>
        [Browsable(false)]
        public vdDocument ExternalReference
        {
            get
            {
                // A block without a document, or a deleted one, gives null, so Entities then reads
                // its own list.
                if (!IsXref || Document == null || Deleted) return null;
                // Each read goes to Document.ExternalReferences.Add with the path and the unloaded
                // flag.
                return Document.ExternalReferences.Add(mExternalReferencePath, mIsXrefUnloaded);
            }
        }
        public vdDocument.InsUnitsEnum InsUnits
        {
            get { return mInsUnits; }
            set { if (!RaiseOnBeforeModify("InsUnits", value)) return; AddHistory("InsUnits", value); mInsUnits = value; RaiseOnAfterModify("InsUnits"); }
        }
        /// <summary>The scale from the block's InsUnits to the document's; 1 while either is unitless.</summary>
        [Browsable(false)]
        public double InsUnitScale
        {
            get
            {
                // Code 0 on either side, or no document, means no scaling.
                if (Document == null || (int)mInsUnits == 0 || (int)Document.InsUnits == 0) return 1.0;
                // Example: block code 1 and document code 4 give 0.0254 / 0.001 = 25.4.
                return UnitInMeters((int)mInsUnits) / UnitInMeters((int)Document.InsUnits);
            }
        }
        /// <summary>Metres of the DXF $INSUNITS codes 1-20.</summary>
        static double UnitInMeters(int code)
        {
            double[] m = { 1.0, 0.0254, 0.3048, 1609.344, 0.001, 0.01, 1.0, 1000.0, 0.0000000254, 0.0000254, 0.9144, 1e-10, 1e-9, 1e-6, 0.1, 10.0, 100.0, 1e9, 1.495978707e11, 9.4607e15, 3.0857e16 };
            // The guard skips index 0, and any code outside 1 to 20 scales by 1. The table is
            // built again on each call.
            return (code > 0 && code < m.Length) ? m[code] : 1.0;
        }

        public bool Contains(Type type)
        {
            foreach (vdFigure fig in Entities)
                if (!fig.Deleted && type.IsInstanceOfType(fig)) return true;
            return false;
        }
        public bool MatchPropertiesWithoutEntities(vdPrimary _from, vdDocument thisdocument)
        {
            vdBlock source = _from as vdBlock;
            // Returns false and copies nothing when from is not a block or is this block.
            if (source == null || source == this) return false;
            base.MatchProperties(_from, thisdocument);
            // The fields go through their setters, so the name is validated and renamed in the
            // owning collection; the unloaded flag is copied straight to the field.
            Name = source.Name;
            Description = source.Description;
            Origin = source.Origin;
            VisibleOnForms = source.VisibleOnForms;
            ExternalReferencePath = source.ExternalReferencePath;
            mIsXrefUnloaded = source.mIsXrefUnloaded;
            InsUnits = source.InsUnits;
            return true;
        }
        public override void MatchProperties(vdPrimary from, vdDocument thisdocument)
        {
            if (!MatchPropertiesWithoutEntities(from, thisdocument)) return;
            vdBlock source = (vdBlock)from;
            // When both blocks read the same figure list, clearing it would empty the source too,
            // so nothing more is copied.
            if (source.Entities == Entities) return;
            Entities.RemoveAll();
            foreach (vdFigure fig in source.Entities)
            {
                if (fig.Deleted) continue;
                // Clones go into thisdocument when it is given, otherwise into this block's own
                // document; deleted figures and failed clones are skipped.
                vdFigure copy = fig.Clone(thisdocument != null ? thisdocument : Document) as vdFigure;
                if (copy != null) Entities.AddItem(copy);
            }
        }
        /// <summary>A new document whose model holds copies of the block's figures, moved so the block origin is at the world origin.</summary>
        public vdDocument ToDocument()
        {
            vdDocument doc = new vdDocument();
            doc.New();
            Matrix mat = new Matrix();
            // Example: with origin 5,2,0, a figure point at 6,2,0 ends at 1,0,0 in the new model.
            mat.TranslateMatrix(-mOrigin.x, -mOrigin.y, -mOrigin.z);
            foreach (vdFigure fig in Entities)
            {
                if (fig.Deleted) continue;
                vdFigure copy = fig.Clone(doc) as vdFigure;
                if (copy == null) continue;
                copy.Transformby(mat);
                doc.Model.Entities.AddItem(copy);
            }
            return doc;
        }
        /// <summary>Adds to every vdInsert of this block the attributes its attribute definitions lack and drops those whose definition is gone.</summary>
        public bool AttributeSync()
        {
            bool changed = false;
            foreach (vdBaseObject obj in GetReferenceObjects())
            {
                vdInsert ins = obj as vdInsert;
                if (ins == null || ins.Deleted) continue;
                // The result is true whenever at least one live vdInsert refers to the block,
                // whether or not SyncAttributes changed anything.
                ins.SyncAttributes();
                changed = true;
            }
            return changed;
        }
        /// <summary>Copies the figures of an attached external reference into the block and makes it an ordinary block.</summary>
        public bool Bind()
        {
            if (!IsXref || mIsXrefUnloaded) return false;
            // The drawing must be fetched before the path is cleared. Once the path is empty,
            // ExternalReference returns null and Entities switches to the block's own list, which
            // the next lines clear and refill.
            vdDocument xref = ExternalReference;
            if (xref == null) return false;
            ExternalReferencePath = "";
            Entities.RemoveAll();
            foreach (vdFigure fig in xref.Model.Entities)
            {
                if (fig.Deleted) continue;
                vdFigure copy = fig.Clone(Document) as vdFigure;
                if (copy != null) Entities.AddItem(copy);
            }
            // Updates the copied figures and then the block itself.
            Update();
            return true;
        }
        /// <summary>The figures of the document (also inside other blocks) that insert this block.</summary>
        public vdBaseObject[] GetReferenceObjects()
        {
            System.Collections.Generic.List<vdBaseObject> list = new System.Collections.Generic.List<vdBaseObject>();
            // Without a document the result is an empty array, not null.
            if (Document == null) return list.ToArray();
            foreach (vdLayout layout in Document.LayOuts) AddReferences(layout.Entities, list);
            AddReferences(Document.Model.Entities, list);
            // The other blocks' lists are scanned so that nested inserts are found; for an
            // external reference block that list is the referenced drawing's model. Deleted
            // inserts are included, and GetNumReferences can filter them out.
            foreach (vdBlock blk in Document.Blocks) if (blk != this) AddReferences(blk.Entities, list);
            return list.ToArray();
        }
        void AddReferences(vdEntities entities, System.Collections.Generic.List<vdBaseObject> list)
        {
            foreach (vdFigure fig in entities)
            {
                vdInsert ins = fig as vdInsert;
                // list.Contains keeps an insert from being listed twice.
                if (ins != null && ins.Block == this && !list.Contains(ins)) list.Add(ins);
            }
        }
        public int GetNumReferences(bool ignoreDeleted)
        {
            int n = 0;
            foreach (vdBaseObject obj in GetReferenceObjects())
                if (!ignoreDeleted || !((vdPrimary)obj).Deleted) n++;
            return n;
        }
        public override void Update()
        {
            // For an external reference this updates the figures of the referenced drawing's
            // model.
            foreach (vdFigure fig in Entities) fig.Update();
            base.Update();
        }
        public override bool Deleted
        {
            get { return base.Deleted; }
            set
            {
                if (Deleted == value) return;
                // Only deleting is checked. When the document reports an object that depends on
                // this block, deletion throws CannotDeleteException and leaves the flag unchanged;
                // undeleting is never blocked.
                if (value && Document != null && Document.InternalIsTableObjectDependOn(this, true))
                    throw new Exceptions.CannotDeleteException(this);
                base.Deleted = value;
            }
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            if (!base.SetDocument(document, isDocumentUnregister)) return false;
            // Only the own list follows the document; an external reference's figures stay with
            // their drawing.
            mEntities.SetDocument(document, isDocumentUnregister);
            return true;
        }
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            mEntities.InternalSetOwner(this);
        }
        public override void GetTableDependecies(vdTableDependeciesArgs args)
        {
            if (!args.AddSearchObject(this)) return;
            base.GetTableDependecies(args);
            // The search stops as soon as args reports a match, and a deleted block's figures are
            // not searched.
            if (args.IsObjectFound || Deleted) return;
            foreach (vdFigure fig in Entities)
            {
                fig.GetTableDependecies(args);
                if (args.IsObjectFound) return;
            }
        }
        public override string ToString()
        {
            return Name;
        }
        public int GetCompareHashCode()
        {
            // Only the name counts, in upper case, so names that differ only in case hash equal
            // and the figures don't affect the hash.
            return Name.ToUpperInvariant().GetHashCode();
        }
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(mName, "Name");
            if (!string.IsNullOrEmpty(mDescription)) serializer.Serialize(mDescription, "Description");
            serializer.Serialize(mOrigin, "Origin");
            if (!mVisibleOnForms) serializer.Serialize(mVisibleOnForms, "VisibleOnForms");
            if (IsXref) serializer.Serialize(mExternalReferencePath, "ExternalReferencePath");
            if (mIsXrefUnloaded) serializer.Serialize(mIsXrefUnloaded, "IsXrefUnloaded");
            if ((int)mInsUnits != 0) serializer.Serialize(mInsUnits, "InsUnits");
            // The own list is written, not Entities, so an external reference's figures are not
            // stored in this drawing. The optional fields above are written only when they are not
            // at their defaults.
            serializer.Serialize(mEntities, "Entities");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value)) return true;
            switch (fieldname)
            {
                case "Name": mName = (string)value; break;
                case "Description": mDescription = (string)value; break;
                case "Origin": mOrigin = (gPoint)value; break;
                case "VisibleOnForms": mVisibleOnForms = (bool)value; break;
                case "ExternalReferencePath": mExternalReferencePath = (string)value; break;
                case "IsXrefUnloaded": mIsXrefUnloaded = (bool)value; break;
                case "InsUnits": mInsUnits = (vdDocument.InsUnitsEnum)value; break;
                case "Entities":
                    mEntities = (vdEntities)value;
                    // The loaded list is made to belong to this block, as the constructor does.
                    mEntities.InternalSetOwner(this);
                    break;
                default: return false;
            }
            return true;
        }
    }
}

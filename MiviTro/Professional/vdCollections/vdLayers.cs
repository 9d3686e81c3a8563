/*
 * Holds a document's layers, with layer "0" as the one built-in default, created or adopted on
 * demand through EnsureDefault. It also holds two sub-tables, layer groups and layer filters,
 * which are created when first read. Each sub-table shares the table's document and registration
 * state, and takes this table as owner while the table has an owner. SetDocument and
 * InternalSetOwner pass changes on to any sub-table that exists. Adding a layer under a name held
 * by the document's own table copies the new layer's properties onto the existing one.
 * Serialization writes a sub-table only when it exists and holds items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Serialize;
using MiviTro.Generics;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Represents the collection of the layers of a document.
    /// </summary>
    [GlobalizedCategory("Collections")]
    [TypeConverter(typeof(CollectionConverter))]
    [Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0F1C5E7B-2C84-4A51-9C0E-7A4D3B6E9F12"), ComDefaultInterface(typeof(IvdLayers))]
    public sealed class vdLayers : vdPrimaryTable<vdLayer>, IvdLayers, IvdCollectionMove
    {
        /// <summary>
        /// Null until Standard or EnsureDefaults runs; IsDefault compares against this reference
        /// only.
        /// </summary>
        vdLayer mStandard = null;
        /// <summary>
        /// Null until first read or deserialized, and also after a file that held no groups is
        /// read.
        /// </summary>
        vdLayersGroups mLayersGroups = null;
        vdLayersFilters mLayersFilters = null;

        public vdLayers()
        {
        }

        protected override string NameOf(vdLayer item) { return item.Name; }
        protected override void SetName(vdLayer item, string name) { item.Name = name; }
        /// <summary>
        /// Unlike groups, layers with VisibleOnForms off are left out of ToString counts and the
        /// form lists.
        /// </summary>
        protected override bool IsVisibleOnForms(vdLayer item) { return item.VisibleOnForms; }

        /// <summary>Layer groups of the document.</summary>
        [Browsable(false)]
        public vdLayersGroups LayersGroups
        {
            get
            {
                if (mLayersGroups == null)
                {
                    mLayersGroups = new vdLayersGroups();
                    // The sub-table is registered with the document exactly when this table is.
                    mLayersGroups.SetDocument(Document, !IsDocumentRegister);
                    // Ownership follows the rule of InternalSetOwner below: the sub-table is owned
                    // by this only while this table itself has an owner.
                    if (Owner != null) mLayersGroups.InternalSetOwner(this);
                }
                return mLayersGroups;
            }
        }
        /// <summary>Layer filters of the document.</summary>
        [Browsable(false)]
        public vdLayersFilters LayersFilters
        {
            get
            {
                if (mLayersFilters == null)
                {
                    mLayersFilters = new vdLayersFilters();
                    mLayersFilters.SetDocument(Document, !IsDocumentRegister);
                    if (Owner != null) mLayersFilters.InternalSetOwner(this);
                }
                return mLayersFilters;
            }
        }

        /// <summary>The default layer "0".</summary>
        public vdLayer Standard
        {
            get
            {
                // No InitDefault override exists here, so a new layer "0" gets only document
                // defaults and its name.
                EnsureDefault(ref mStandard, "0");
                return mStandard;
            }
        }
        public bool IsDefault(vdPrimary obj)
        {
            // A layer named "0" that Standard or EnsureDefaults has not yet adopted does not count
            // as default, and a null argument never matches.
            return obj != null && obj == mStandard;
        }
        public override void EnsureDefaults()
        {
            EnsureDefault(ref mStandard, "0");
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            // Sub-tables not yet created are skipped; they take the document when created by their
            // property.
            base.SetDocument(document, isDocumentUnregister);
            if (mLayersGroups != null) mLayersGroups.SetDocument(document, isDocumentUnregister);
            if (mLayersFilters != null) mLayersFilters.SetDocument(document, isDocumentUnregister);
            return true;
        }
        public int Purge()
        {
            return PurgeUnused(vdTableDependeciesArgs.TableTypes.Layers, a => a.Layers);
        }

        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Detaching this table also detaches the sub-tables; attaching makes this table their
            // owner, not the owner passed in.
            vdBaseObject own = owner == null ? null : this;
            if (mLayersGroups != null) mLayersGroups.InternalSetOwner(own);
            if (mLayersFilters != null) mLayersFilters.InternalSetOwner(own);
        }
        private bool IsDocumentDefaultTable { get { return Document != null && this == Document.Layers; } }
        /// <summary>A layer of a name the document's table holds gives that layer its properties, and an erased one comes back.</summary>
        protected override void AddItemOfExistingName(vdLayer existing, vdLayer value)
        {
            // Only the document's own Layers table copies a same-named layer's properties; the
            // added layer is not kept.
            if (IsDocumentDefaultTable && existing != value)
                existing.MatchProperties(value, Document);
            if (existing.Deleted)
                existing.Deleted = false;
        }
        bool IvdCollectionMove.Move(int from, int to)
        {
            return MoveItem(from, to);
        }
        public override void ChangeOrder(vdLayer Object, bool ToBack)
        {
            ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : Count - 1, this);
            base.ChangeOrder(Object, ToBack);
        }

        #region Serialization
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // Null or empty sub-tables are not written; reading such a file leaves the field null
            // until the property creates it.
            if (mLayersGroups != null && mLayersGroups.Count > 0)
                serializer.Serialize(mLayersGroups, "LayersGroups");
            if (mLayersFilters != null && mLayersFilters.Count > 0)
                serializer.Serialize(mLayersFilters, "LayersFilters");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (fieldname == "LayersGroups")
            {
                // The read sub-table replaces any sub-table created earlier.
                mLayersGroups = (vdLayersGroups)value;
                return true;
            }
            if (fieldname == "LayersFilters")
            {
                mLayersFilters = (vdLayersFilters)value;
                return true;
            }
            return base.DeSerialize(deserializer, fieldname, value);
        }
        #endregion
    }
}

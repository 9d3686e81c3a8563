/*
 * Holds a document's groups on top of vdPrimaryTable, which keys each group by its Name and Id.
 * Beyond the base table it keeps one flag, IgnoreGroups, which is written to the file only when it
 * is true. Adding a group under a name the table already holds only restores the existing group if
 * it was erased. Reordering records the target position in the history before the base table moves
 * the item. Groups have no built-in default, so EnsureDefaults has nothing to create.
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
    /// Represents the collection of the groups of a document.
    /// </summary>
    [GlobalizedCategory("Collections")]
    [TypeConverter(typeof(CollectionConverter))]
    [Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("C7A4E1F3-2B9D-4D68-91E5-3F0A8B6C2D17"), ComDefaultInterface(typeof(IvdGroups))]
    public sealed class vdGroups : vdPrimaryTable<vdGroup>, IvdGroups, IvdCollectionMove
    {
        /// <summary>
        /// False until set; Serialize writes it only when true, so a file without the field reads
        /// back as false.
        /// </summary>
        bool mIgnoreGroups = false;

        public vdGroups()
        {
        }

        protected override string NameOf(vdGroup item) { return item.Name; }
        protected override void SetName(vdGroup item, string name) { item.Name = name; }
        /// <summary>
        /// Every group counts as visible, so ToString and GetNotDeletedItemsAndVisibleOnForms
        /// filter groups only by Deleted.
        /// </summary>
        protected override bool IsVisibleOnForms(vdGroup item) { return true; }

        /// <summary>When true, selecting a figure of a group does not select the whole group.</summary>
        public bool IgnoreGroups
        {
            get { return mIgnoreGroups; }
            set { mIgnoreGroups = value; }
        }

        /// <summary>Groups have no default.</summary>
        public override void EnsureDefaults()
        {
        }
        /// <summary>A group of a name the table holds brings an erased one back.</summary>
        protected override void AddItemOfExistingName(vdGroup existing, vdGroup value)
        {
            // AddItem calls this instead of adding when the name is taken; value is not added and
            // none of its contents reach existing.
            if (existing.Deleted)
                existing.Deleted = false;
        }
        bool IvdCollectionMove.Move(int from, int to)
        {
            // MoveItem returns false and leaves the order unchanged when either index is outside
            // the table.
            return MoveItem(from, to);
        }
        public override void ChangeOrder(vdGroup Object, bool ToBack)
        {
            // The recorded index is where the item will end up: with 5 groups, ToBack false
            // records 4 and ToBack true records 0.
            ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : Count - 1, this);
            base.ChangeOrder(Object, ToBack);
        }

        #region Serialization
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // Only a true value is written; reading relies on the field being absent to mean
            // false.
            if (mIgnoreGroups)
                serializer.Serialize(mIgnoreGroups, "IgnoreGroups");
        }
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // A matching field is consumed here without calling the base; every other field,
            // including the items, falls through to vdPrimaryTable.
            if (fieldname == "IgnoreGroups")
            {
                mIgnoreGroups = (bool)value;
                return true;
            }
            return base.DeSerialize(deserializer, fieldname, value);
        }
        #endregion
    }
}

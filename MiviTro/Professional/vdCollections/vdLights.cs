/*
 * Holds a document's lights, with a built-in "Default" light created or adopted by name through
 * EnsureDefault. Draw passes each enabled light that is not erased to the render. Adding a light
 * under a name the table already holds only restores the existing light if it was erased.
 * Reordering records the target position before the base table moves the item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Generics;

namespace MiviTro.Professional.vdCollections
{
    /// <summary>
    /// Represents the collection of the lights of a document.
    /// </summary>
    [GlobalizedCategory("Collections")]
    [TypeConverter(typeof(CollectionConverter))]
    [Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor))]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B3E8F2A1-9C4D-4E7B-8A16-D5C2F0E9B7A4"), ComDefaultInterface(typeof(IvdLights))]
    public sealed class vdLights : vdPrimaryTable<vdLight>, IvdLights, IvdCollectionMove
    {
        /// <summary>
        /// Null until Default or EnsureDefaults runs; IsDefault compares against this reference
        /// only.
        /// </summary>
        vdLight mDefault = null;

        public vdLights()
        {
        }

        protected override string NameOf(vdLight item) { return item.Name; }
        protected override void SetName(vdLight item, string name) { item.Name = name; }
        protected override bool IsVisibleOnForms(vdLight item) { return true; }

        /// <summary>The default light "Default" of the document.</summary>
        public vdLight Default
        {
            get
            {
                // A light already named "Default" in the table is adopted; otherwise a new one
                // gets document defaults and the name only.
                EnsureDefault(ref mDefault, "Default");
                return mDefault;
            }
        }
        public bool IsDefault(vdPrimary obj)
        {
            return obj != null && obj == mDefault;
        }
        public override void EnsureDefaults()
        {
            EnsureDefault(ref mDefault, "Default");
        }
        /// <summary>Draws the enabled lights, so the render lights the scene with them.</summary>
        internal vdRender.DrawStatus Draw(vdRender render)
        {
            // Starts from the render's current status, so with no enabled lights that status is
            // returned unchanged.
            vdRender.DrawStatus ret = render.StatusDraw;
            foreach (vdLight item in this)
            {
                if (item.Deleted || !item.Enable) continue;
                // Each drawn light overwrites ret, so the result is the last enabled light's
                // status: with A enabled and B disabled, A's status is returned.
                ret = item.Draw(render);
            }
            return ret;
        }
        /// <summary>A light of a name the table holds brings an erased one back.</summary>
        protected override void AddItemOfExistingName(vdLight existing, vdLight value)
        {
            // value is not added and none of its properties reach existing.
            if (existing.Deleted)
                existing.Deleted = false;
        }
        bool IvdCollectionMove.Move(int from, int to)
        {
            return MoveItem(from, to);
        }
        public override void ChangeOrder(vdLight Object, bool ToBack)
        {
            // The target index is 0 when sent to back and Count - 1 when brought to front,
            // recorded before the move.
            ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : Count - 1, this);
            base.ChangeOrder(Object, ToBack);
        }
    }
}

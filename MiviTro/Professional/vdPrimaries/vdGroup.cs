using System;
using System.Collections.Generic;
using MiviTro.Professional.vdObjects;
using MiviTro.Geometry;
using System.ComponentModel;
using MiviTro.Professional.vdCollections;
using MiviTro.Serialize;
using MiviTro.Generics;
using System.Runtime.InteropServices;
using MiviTro.Professional.Exceptions;
using System.Collections;

namespace MiviTro.Professional.vdPrimaries
{
    ///<summary>
    ///MiviTro.Professional.vdPrimaries.vdGroup class the vdGroup class represents the .Net class and the IvdGroup the COM equivelent interface.
    ///vdGroup is a List of pointers to other drawing entities (Lines,Circles,Texts etc).
    ///The vdGroup.Name is used to identify the vdGroup.
    ///Group supports implicit grips and explicit grips you may add or remove object to invoke internal this.NotifyEntityDataChange method to create the explicit grips.
    ///This method also RESETS the bounding box you can call also SetBoundingBox.IsInvalid()=true to reset it manually.
    ///</summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(MiviTro.Professional.vdPrimaries.IvdGroup))]
    [Guid("191EF2BF-0EEF-42eb-8B69-C0C44C6C5B62")]
    public class vdGroup : vdPrimary, System.Collections.IEnumerable, IItemTypeCollection, MiviTro.Professional.vdCollections.IvdObjectCollectionAddItem, MiviTro.Professional.vdPrimaries.IvdGroup
    {
        #region Members

        /// <summary>
        /// Members in insertion order. Enumeration, indexing and serialization use this list, while
        /// membership tests use the dictionary below, so every add or remove must update both.
        /// </summary>
        [IgnoreFromObjectWalker]
        vdArray<vdFigure> mList = new vdArray<vdFigure>();
        /// <summary>
        /// Keyed by figure Id, so two figures sharing an Id count as one member and the second is
        /// never added.
        /// </summary>
        [IgnoreFromObjectWalker]
        Dictionary<int, object> mdictionary = new Dictionary<int, object>();
        string mName;
        string mDescription;
        bool mSelectable = true;
        bool mVisibleOnForms = true;
        bool mHighLight = false;

        #endregion Members
        #region Lifecycle
        ///<summary>
        ///Constructs a vdGroup object.
        ///</summary>
        public vdGroup()
            : base()
        {

        }

        /// <summary>
        /// vdGroup.Name constructor , or uses default "Unonymus"
        /// </summary>
        /// <param name="name">
        /// The name identifier of the vdGroup
        /// </param>
        public vdGroup(string name)
        {
            // Goes through the Name setter, so the name is validated and an invalid one throws
            // InvalidTableNameException from the constructor.
            Name = name;
        }

        /// <summary>
        /// Constructs a vdGroup registered to the passed document.
        /// </summary>
        /// <param name="doc">The Owner of the vdGroup</param>
        public vdGroup(MiviTro.Professional.vdObjects.vdDocument doc)
            : this()
        {
            SetUnRegisterDocument(doc);
        }

        /// <summary>
        /// vdGroup.Name constructor , or uses default "Unonymus"
        /// </summary>
        /// <param name="doc">The Owner of the vdGroup</param>
        /// <param name="name">
        /// The name identifier of the vdGroup
        /// </param>
        public vdGroup(MiviTro.Professional.vdObjects.vdDocument doc, string name)
            : this(doc)
        {
            // Set after this(doc) has attached the document, so the setter runs with the document
            // in place.
            Name = name;
        }

        /// <summary>
        /// Implements IDisposable of .NET, Releases the vdGroup object.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // When owned, members are left linked to this group. Only an unowned group detaches
            // them here.
            if (this.Owner != null) return;//handles from the collection owneruse
            this.RemoveAll();
        }

        #endregion
        #region vdGroup Properties

        ///<summary>
        ///Gets or sets the name of the vdGroup.
        ///</summary>
        [ScriptSerializeAttribute]
        public string Name
        {
            get
            {
                // Never returns null. The first read stores the default in the field, so a later
                // Serialize writes it too.
                if (mName == null) mName = "Unonymus";
                return mName;
            }
            set
            {
                // An equal name returns before any event, validation or history entry; two nulls
                // count as equal.
                if (string.Compare(value, mName, StringComparison.InvariantCulture) == 0) return;
                // A before-modify handler can veto the rename, and the setter then returns
                // silently.
                if (!RaiseOnBeforeModify("Name", value)) return;
                // Validation follows the before-modify event, so handlers may see a name that is
                // then rejected with an exception.
                if (!InvalidTableNameException.IsTableNameValid((value))) throw new InvalidTableNameException();

                // Inside a vdGroups the name must be unique, although finding this same group is
                // allowed. The owner's lookup is renamed, using the old field value, before the
                // field changes.
                if (this.Owner != null && this.Owner is vdGroups)
                {
                    vdGroups groups = (vdGroups)Owner;
                    vdGroup oldGroup = groups.FindName(value);
                    if (oldGroup != null && oldGroup != this) throw new CannotRenameException(value);
                    groups.DictRename(this, this.mName, value);
                }

                AddHistory("Name", value);
                if (value == null) mName = null;
                else mName = new string(value.ToCharArray());
                RaiseOnAfterModify("Name");
            }
        }

        ///<summary>
        ///Gets or sets the description of the vdGroup.This is an optional property.
        ///</summary>
        [ScriptSerializeAttribute("")]
        public string Description
        {
            get
            {
                // Never returns null; an unset description reads as empty.
                if (mDescription == null) mDescription = "";
                return mDescription;
            }
            set
            {
                // Compared with ordinal string equality, unlike Name.
                if (mDescription == value) return;
                if (!RaiseOnBeforeModify("Description", value)) return;
                AddHistory("Description", value);
                if (value == null) mDescription = null;
                else mDescription = new string(value.ToCharArray());
                RaiseOnAfterModify("Description");
            }
        }

        /// <summary>
        /// Gets or sets the vdGroup is selectable when user double click on its members (this member is valid only for dwg and 2d environments).
        /// </summary>
        [ScriptSerializeAttribute(true)]
        public bool Selectable
        {
            get { return mSelectable; }
            set
            {
                if (mSelectable == value) return;
                if (!RaiseOnBeforeModify("Selectable", value)) return;
                this.AddHistory("Selectable", value);
                this.mSelectable = value;
                RaiseOnAfterModify("Selectable");
            }
        }

        /// <summary>
        /// Gets or sets the vdGroup is highlights its members (this member is valid only for dwg).
        /// </summary>       
        public bool HighLight
        {
            get { return mHighLight; }
            set
            {
                // An unchanged value returns before any event or history entry.
                if (HighLight.Equals(value)) return;
                if (!RaiseOnBeforeModify("HighLight", value)) return;
                this.AddHistory("HighLight", value);
                this.mHighLight = value;
                RaiseOnAfterModify("HighLight");
            }
        }
        /// <summary>
        /// Gets the number of items in the group.
        /// </summary>
        public int Count
        {
            get { return mList.Count; }
        }

        /// <summary>
        /// Gets if vDPro group items are visible on forms
        /// </summary>
        public bool VisibleOnForms
        {
            get { return mVisibleOnForms; }
            // Plain field assignment, with no modify events or undo history, unlike the other
            // setters.
            set { mVisibleOnForms = value; }
        }


        #endregion Properties
        #region vdGroup Methods

        ///<summary>
        ///Gets the vdFigure object form the vdGroup depending on the Index.
        ///</summary>
        ///<param name="index">The zero based index of the vdFigure object.</param>
        public vdFigure this[int index]
        {
            get
            {
                return mList[index];
            }
        }

        ///<summary>
        ///Clears the items of the group .
        ///</summary>
        public void RemoveAll()
        {
            // Each member is told to drop this group before both lookups are cleared. No undo
            // history is recorded.
            foreach (var item in mList)
            {
                item.RemoveFromGroup(this);
            }

            this.mdictionary.Clear();
            this.mList.RemoveAll();
        }
        ///<summary>
        ///Adds a vdFigure to the vdGroup.
        ///</summary>
        ///<param name="value">The vdFigure to add.</param>
        public void AddItem(vdFigure value)
        {
            // Null and figures already present by Id are ignored. The dictionary is filled first,
            // then the list, and then the figure is linked back to this group.
            if (value == null) return;
            if (this.FindItem(value)) return;
            this.mdictionary.Add(value.Id, value);
            this.mList.AddItem(value);
            value.AddToGroup(this);
        }
        ///<summary>
        ///Adds an object to the vdGroup.
        ///</summary>
        ///<param name="item">The object to add.</param>
        public void Add(object item)
        {
            // Anything that is not a vdFigure becomes null and is ignored.
            AddItem(item as vdFigure);
        }
        ///<summary>
        ///Add the objects of another vdCollections.vdEntities to this vdGroup.
        ///</summary>
        ///<param name="set">A vdCollections.vdEntities object.</param>
        public void AddRange(vdEntities set)
        {
            // Each element is cast to vdFigure, so an element of another type throws
            // InvalidCastException. Duplicates are skipped by AddItem.
            foreach (vdFigure vdFigure in set) this.AddItem(vdFigure);
        }
        ///<summary>
        ///Add the objects of another vdCollections.vdSelection to this vdGroup.
        ///</summary>
        ///<param name="set">A vdCollections.vdSelection object.</param>
        public void AddRange(vdSelection set)
        {
            foreach (vdFigure vdFigure in set) this.AddItem(vdFigure);
        }
        ///<summary>
        ///Add the objects of another vdGroup to this vdGroup.
        ///</summary>
        ///<param name="group">A vdGroup object.</param>
        public void AddRange(vdGroup group)
        {
            // Passing this same group changes nothing, since every member is already found.
            foreach (vdFigure vdFigure in group) this.AddItem(vdFigure);
        }

        ///<summary>
        ///Remove vdFigure from the vdGroup depending on its position
        ///</summary>
        ///<param name="Index">Zero based index of the vdFigure to remove depending on its position in the vdGroup</param>
        public void RemoveAt(int Index)
        {
            // Throws before either lookup is touched.
            if (!this.mList.IsValidRemoveIndex(Index))
                throw new System.ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");

            object item = this.mList[Index];
            var fig = item as vdFigure;
            this.mdictionary.Remove(fig.Id);
            this.mList.RemoveAt(Index);
            fig.RemoveFromGroup(this);
        }
        ///<summary>
        ///Removes the first occurrence of a specific object from the
        ///Remove object from the vdGroup.Search the whole group.
        ///</summary>
        ///<param name="Object">The vdFigure object to remove from the vdGroup.</param>
        public bool RemoveItem(vdFigure Object)
        {
            if (Object == null) return false;
            if (!FindItem(Object)) return false;
            // The dictionary entry goes first. The figure is unlinked only if the list removal
            // succeeded.
            var stored = this.mdictionary[Object.Id] as vdFigure;
            this.mdictionary.Remove(Object.Id);
            var res = this.mList.RemoveItem(stored);
            if (res)
            {
                stored.RemoveFromGroup(this);
            }
            return res;
        }

        /// <summary>
        /// Checks if vdFigure object is member of group
        /// </summary>
        /// <param name="item">vdFigure</param>
        /// <returns></returns>
        public bool FindItem(vdFigure item)
        {
            if (item == null) return false;
            // Membership is decided by Id only, not by reference.
            return mdictionary.ContainsKey(item.Id);
        }

        #endregion

        #region Serialize

        /// <summary>
        /// De-Serialize common vdFigure properties.
        /// </summary>
        /// <param name="deserializer"></param>
        /// <param name="fieldname"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // The base class handles its own fields first. The fields below are written directly,
            // bypassing validation, events, undo history and owner renaming.
            if (base.DeSerialize(deserializer, fieldname, value)) return true;

            if (fieldname == "Name")//attribute
                mName = (string)value;

            else if (fieldname == "Description")//attribute
                mDescription = (string)value;

            else if (fieldname == "Selectable")//attribute
                mSelectable = (bool)value;
            else if (fieldname == "HighLight")//attribute
                mHighLight = (bool)value;

            else if (fieldname == "_Item" && value != null)
            {
                // Goes through AddItem, so duplicate Ids are dropped and each figure is linked
                // back to this group. Unlisted fields such as _Count return false.
                AddItem((vdFigure)value);
                return true;
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// Serialize common vdFigure properties.
        /// </summary>
        /// <param name="serializer"></param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);

            // The raw fields are written, so a name or description never read or set may be
            // written as null.
            serializer.Serialize(this.mName, "Name");
            serializer.Serialize(this.mDescription, "Description");

            // Written only when different from the default. A missing field leaves the defaults
            // true and false, which InitializeProperties also sets.
            if (this.mSelectable == false)
                serializer.Serialize(this.mSelectable, "Selectable");
            if (this.mHighLight == true)
                serializer.Serialize(this.mHighLight, "HighLight");
            serializer.Serialize(this.mList.Count, "_Count");

            foreach (vdFigure item in this.mList)
            {
                // Deleted members stay in the group but are not written.
                if (!item.Deleted)
                    serializer.Serialize(item, "_Item");
            }
        }

        #endregion
        #region Misc

        /// <summary>
        /// Copy vdGroup properties.
        /// </summary>
        /// <param name="_from"></param>
        /// <param name="thisdocument"></param>
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {

        }

        /// <summary>
        /// Initialize the vdGroup properties to default..
        /// </summary>
        public override void InitializeProperties()
        {
            // Members are unlinked first. The assignments below bypass events and undo history.
            RemoveAll();
            this.mDescription = "";
            this.mName = "Unonymus";
            this.mSelectable = true;
            this.mHighLight = false;
            base.InitializeProperties();
        }

        /// <summary>
        /// Returns the vdGroup ToString together with the count of its items.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return base.ToString() + " " + this.Count.ToString() + " Items";
        }

        /// <summary>
        /// Gets the IEnumerator to enumerate the group.
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        /// <summary>
        /// For internal drawing engine use, called by its handles
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
        }
        /// <summary>
        /// For internal drawing engine use.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="isDocumentUnregister"></param>
        /// <returns></returns>
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            // Reports success whatever the base call does.
            base.SetDocument(document, isDocumentUnregister);
            return true;
        }
        #endregion

        /// <summary>
        /// Gets the group boundingbox.
        /// </summary>
        /// <returns>The group boundingbox.</returns>
        public Box BoundingBox()
        {
            // Undo recording is disabled and modify events are frozen while member boxes are read,
            // so computing them leaves no history and raises no events. These pushes must be
            // matched by the pops below. An empty group returns a new default Box.
            if (this.Document != null)
            {
                this.Document.UndoHistory.PushEnable(false);
                this.Document.FreezeModifyEvents.Push(true);
            }

            Box box = new Box();
            foreach (vdFigure item in this)
            {
                box.AddBox(item.BoundingBox);
            }

            if (this.Document != null)
            {
                this.Document.UndoHistory.PopEnable();
                this.Document.FreezeModifyEvents.Pop();
            }
            return box;
        }

        internal void DrawBoundingBoxView(MiviTro.Render.vdRender render)
        {
            var box = this.BoundingBox();
            // Moved into view space with the current matrix before the view matrix is pushed for
            // drawing.
            box.TransformBy(render.CurrentMatrix);
            // Pads by twice the grip size in drawing units. For example, GripSizeScaled 5 and
            // PixelSize 0.1 give AddWidth(1.0).
            box.AddWidth(render.GlobalProperties.GripSizeScaled * render.PixelSize * 2);
            render.PushToViewMatrix();
            render.PushPenstyle(render.GlobalProperties.GroupGripColor, 0);
            render.DrawBoundBox(this, box);
            // The pops run in reverse order of the pushes.
            render.PopPenstyle();
            render.PopMatrix();
        }
        /// <summary>
        /// Implements IvdObjectCollectionAddItem.AddItem by adding the passed object to the group.
        /// </summary>
        /// <param name="value"></param>
        public void AddItem(object value)
        {
            // Routed through Add, so non-figure objects are ignored.
            this.Add(value);
        }
        /// <summary>
        /// Returns the type of items supported in this collection
        /// </summary>
        [Browsable(false)]
        public Type ItemType
        {
            get { return typeof(vdFigure); }
        }

    }
}

/*
 * Holds the document's image definitions as an ordered list plus two lookups: one by name, which
 * uses vdStringEqualityComparer, and one by Id. The list and both lookups must change together.
 * Adding goes through AddItem, which reuses an existing definition with the same name; otherwise
 * it raises the document's add events, sets the owner and document, and records history. Deleted
 * definitions stay in the collection but are skipped by ToString, the array getters and
 * serialization. Properties that name an image can be queued with AddResolveProperty, and
 * ResolveProperties later fills them with definitions found or created by name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using MiviTro.Generics;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdObjects;
using System.Runtime.InteropServices;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.Exceptions;

namespace MiviTro.Professional.vdCollections
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("1B4E5E25-5E17-43C5-988E-7B40FDA42893")]
    [ComDefaultInterface(typeof(IvdImages))]
    [GlobalizedCategory("Collections")]
    [TypeConverterAttribute]
    [Editor(typeof(vdCollectionDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public sealed class vdImages : vdBaseObject, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdImages, IvdCollectionMove
    {
        [Browsable(false)]
        public Type ItemType { get { return typeof(vdImageDef); } }
        /// <summary>
        /// Moves the name key when a definition is renamed; the Id lookup does not change. The new
        /// name must not already be a key, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        internal void DictRename(vdImageDef obj, string oldname, string newName)
        {
            mdictionary.Remove(oldname);
            mdictionary.Add(newName, obj);
        }

        /// <summary>
        /// The name lookup used by FindName. It holds one entry per name, which is why AddItem
        /// reuses a same-named definition instead of adding a second one.
        /// </summary>
        Dictionary<string, object> mdictionary = new Dictionary<string, object>(new vdStringEqualityComparer());
        /// <summary>
        /// The Id lookup used by FindItem for membership tests.
        /// </summary>
        Dictionary<int, object> mdictionaryid = new Dictionary<int, object>();

        void DictAdd(vdImageDef obj)
        {
            mdictionary.Add(obj.Name, obj);
            mdictionaryid.Add(obj.Id, obj);
        }

        void DictRemove(vdImageDef obj)
        {
            mdictionary.Remove(obj.Name);
            mdictionaryid.Remove(obj.Id);
        }

        void DictClear()
        {
            mdictionary.Clear();
            mdictionaryid.Clear();
        }



        /// <summary>
        /// Pending entries of object, property name and image name, added by AddResolveProperty and
        /// emptied by ResolveProperties.
        /// </summary>
        vdArray<resolveproperty> resolvelist = new vdArray<resolveproperty>();

        public void AddResolveProperty(object _ObjectOfProperty, string _PropertyName, string _TableName)
        {
            resolvelist.AddItem(new resolveproperty(_ObjectOfProperty, _PropertyName, _TableName));
        }

        /// <summary>
        /// For each queued entry, this sets the named public property through reflection to the
        /// result of Add(tablename), which finds or creates the definition. Entries whose property
        /// is not found are skipped, and the whole queue is cleared at the end, including entries
        /// that were skipped or failed.
        /// </summary>
        public void ResolveProperties()
        {
            foreach (resolveproperty rproperty in resolvelist)
            {
                System.Type thyType = rproperty.ObjectOfProperty.GetType();
                System.Reflection.PropertyInfo propertyInfo = thyType.GetProperty(rproperty.PropertyName);
                if (propertyInfo != null)
                {
                    string tablename = rproperty.TableName;
                    bool isValid = InvalidTableNameException.IsTableNameValid(tablename);

                    // A name that IsTableNameValid rejects is replaced by a newly generated unique
                    // name instead of being used as given.
                    if ((!isValid))
                        tablename = getUniqueTableName("FenberelFix_");
                    try
                    {
                        propertyInfo.SetValue(rproperty.ObjectOfProperty, this.Add(tablename), null);
                    }
                    catch  {
                        System.Console.WriteLine("Wrong resolving property");
                    }
                }
            }
            resolvelist.RemoveAll();
        }

        public string getUniqueTableName(string prefix)
        {
            // One GUID is made per call, and a counter is raised until the name is free. With
            // prefix P, the first try is P1_ followed by the GUID, then P2_ with the same GUID if
            // that name exists.
            string strGuid = Guid.NewGuid().ToString();
            int tt = 0;
            string tablename;
            do
            {
                tt++;
                tablename = prefix + tt.ToString() + "_" + strGuid;
            }
            while (FindName(tablename) != null);
            return tablename;
        }

        public override string ToString()
        {
            int num = 0;
            foreach (vdImageDef block in this)
            {
                if (block.VisibleOnForms && !block.Deleted)
                    num++;
            }
            return num.ToString() + " Items";
        }

        /// <summary>
        /// Uses two passes: the first counts matches so the array has the exact size, and the
        /// second fills it in collection order. Both passes must use the same filter, or SetValue
        /// goes past the end or leaves empty slots.
        /// </summary>
        public Array GetNotDeletedItemsAndVisibleOnForms()
        {
            int num1 = 0;
            foreach (vdImageDef block in this)
                if (!block.Deleted && block.VisibleOnForms)
                    num1++;
            Array array = Array.CreateInstance(typeof(vdImageDef), num1);
            num1 = 0;
            foreach (vdImageDef block in this)
            {
                if (!block.Deleted && block.VisibleOnForms)
                {
                    array.SetValue(block, num1);
                    num1++;
                }
            }
            return array;
        }

        public Array GetNotDeletedItems()
        {
            int num1 = 0;
            foreach (vdImageDef block in this)
                if (!block.Deleted)
                    num1++;
            Array array = Array.CreateInstance(typeof(vdImageDef), num1);
            num1 = 0;
            foreach (vdImageDef block in this)
            {
                if (!block.Deleted)
                {
                    array.SetValue(block, num1);
                    num1++;
                }
            }
            return array;
        }

        /// <summary>
        /// Passes the new document, and the unregister flag, down to every definition so that they
        /// follow the collection.
        /// </summary>
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);
            {
                vdImageDef item;
                int count = Count;
                for (int t = 0; t < count; t++)
                {
                    item = this[t];
                    item.SetDocument(document, isDocumentUnregister);
                }
            }
            return true;
        }

        vdArray<vdImageDef> mList = new vdArray<vdImageDef>();
        public vdImages()
            : base()
        {
        }

        public override void Dispose()
        {

            base.Dispose();
            if (this.Owner != null)
                return;
            this.RemoveAll();
        }

        /// <summary>
        /// Asks the document which image definitions nothing uses, deletes each one without the
        /// usual in-use check, and returns how many were deleted. Document must be set before this
        /// is called.
        /// </summary>
        public int Purge()
        {
            int purged = 0;
            vdTableDependeciesArgs arg = new vdTableDependeciesArgs(null, vdTableDependeciesArgs.TableTypes.ImageDefs);
            Document.GetUnUsedTables(arg);
            foreach (vdPrimary nlType in arg.ImageDefs)
            {
                nlType.InternalDeleteNoCheck();
                purged++;
            }
            arg.Dispose();
            return purged;
        }

        public MiviTro.Generics.IListPosition ListPosition
        {
            get { return this.mList; }
        }

        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }
        public vdImageDef this[int index]
        {
            get { return mList[index]; }
        }

        /// <summary>Gets the last element on the collection</summary>
        [Browsable(false)]
        public vdImageDef Last
        {
            get
            {
                if (Count == 0)
                    return null;
                return this[Count - 1];
            }
        }

        /// <summary>
        /// Gets the number of items in the collection.
        /// </summary>
        public int Count
        {
            get { return mList.Count; }
        }

        /// <summary>
        /// The definitions follow the collection: a null owner clears their owner, and any other
        /// owner makes this collection their owner.
        /// </summary>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            if (owner == null)
            {
                vdBaseObject bo = null;
                foreach (vdBaseObject item in this)
                {
                    item.InternalSetOwner(bo);
                }
            }
            else
            {
                vdBaseObject bo = this;
                foreach (vdBaseObject item in this)
                {
                    item.InternalSetOwner(bo);
                }
            }
        }

        /// <summary>
        /// Rejects null, an Id that is already present (reported through
        /// DublicateItemInCollection), or an add that the document vetoes through RaiseOnAddItem
        /// while registered. Only after these checks are both lookups and the list updated.
        /// </summary>
        bool InternalAddItem(vdImageDef value, bool checkExist)
        {
            if (value == null)
                return false;
            if (checkExist && FindItem(value))
            {
                DublicateItemInCollection.Execute(value, Document);
                return false;
            }
            if (this.Document != null && this.IsDocumentRegister && !this.Document.RaiseOnAddItem(value))
                return false;
            this.DictAdd(value);
            return mList.AddItem(value);
        }

        /// <summary>
        /// Adds a vdImageDef to the collection
        /// </summary>
        /// <param name="value">The vdImageDef to add</param>
        public void AddItem(vdImageDef value)
        {
            if (value == null)
                return;
            // A match by name takes priority over adding. An existing definition with that name is
            // revived if deleted, and the passed object is not added, so the instance held by the
            // collection can differ from the argument.
            vdImageDef find = this.FindName(value.Name);
            if (find != null)
            {
                if (find.Deleted)
                    find.Deleted = false;
                return;
            }
            if (!InternalAddItem(value, true))
                return;
            // The definition gets this collection as owner only when the collection itself has an
            // owner, which matches InternalSetOwner.
            if (this.Owner != null)
                value.InternalSetOwner(this);
            value.SetDocument(this.Document, !this.IsDocumentRegister);
            if (this.Document != null)
                value.AddHistoryEx("Deleted", true);

            if (this.Document != null && this.IsDocumentRegister)
                Document.RaiseOnAfterAddItem(value);
        }

        public void Add(object item)
        {
            AddItem(item as vdImageDef);
        }

        public void RemoveAll()
        {
            if (this.mList == null)
                return;
            foreach (vdImageDef item in this)
            {
                // Only definitions owned by this collection lose their owner and have their handle
                // reset to 0. Definitions owned elsewhere keep both.
                if (item.Owner == this)
                {
                    item.InternalSetOwner(null);
                    item.Handle.InternalSetValue(0);
                }
            }
            this.DictClear();
            this.mList.RemoveAll();
        }

        public bool RemoveItem(vdImageDef Object)
        {
            // Membership is tested by Id. The owner is cleared only when the list removal
            // succeeded and this collection owned the definition.
            if (!this.FindItem(Object))
                return false;
            this.DictRemove(Object);
            var result = this.mList.RemoveItem(Object);
            if (result && Object.Owner == this)
                Object.InternalSetOwner(null);
            return result;
        }

        public void RemoveAt(int Index)
        {
            if (!mList.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            // The lookups are cleared first, using the object at Index, and then the list slot is
            // removed.
            var Object = this[Index];
            this.DictRemove(Object);
            if (Object.Owner == this)
                Object.InternalSetOwner(null);
            this.mList.RemoveAt(Index);
        }

        public bool FindItem(vdImageDef item)
        {
            // Membership is by Id, so a different object that has the same Id counts as present.
            if (item == null)
                return false;
            return this.mdictionaryid.ContainsKey(item.Id);
        }

        public void InsertAt(int Index, vdImageDef Object)
        {
            if (!mList.IsValidInsertIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");

            // An Id that is already present is skipped. Unlike AddItem, this checks no names,
            // raises no document events and records no history.
            if (FindItem(Object))
                return;

            this.DictAdd(Object);
            mList.InsertAt(Index, Object);
            if (Owner != null)
                Object.InternalSetOwner(this);
            Object.SetDocument(this.Document, !this.IsDocumentRegister);
        }
        /// <summary>
        /// Moves a definition between two valid indices without touching the lookups, which store
        /// no positions. For example, from 0 to 2 in [A,B,C] removes A to give [B,C] and then
        /// inserts it at 2, giving [B,C,A].
        /// </summary>
        bool IvdCollectionMove.Move(int from, int to)
        {
            if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
                return false;
            var item = this[from];
            mList.RemoveAt(from);
            mList.InsertAt(to, item);
            return true;
        }

        public void ChangeOrder(vdImageDef Object, bool ToBack)
        {
            // History is recorded with the target position, 0 when moving to the back and Count-1
            // otherwise, before the list is reordered.
            ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : this.Count - 1, this);
            this.mList.ChangeOrder(Object, ToBack);
        }

        public void MakeIndexDictionary()
        {
            this.mList.MakeIndexDictionary();
        }

        public void ClearIndexDictionary()
        {
            this.mList.ClearIndexDictionary();
        }

        public bool swap(vdImageDef Object1, vdImageDef Object2)
        {
            return this.mList.Swap(Object1, Object2);
        }

        /// <summary>
        /// Returns this collection's own definition when one with that name exists. Otherwise it
        /// creates one by name and copies the source's properties into it using this collection's
        /// document.
        /// </summary>
        public vdImageDef InsertCopyOf(vdImageDef obj)
        {
            if (obj == null)
                return null;
            var imageDef = this.FindName(obj.Name);
            if (imageDef == obj)
                return imageDef;
            if (imageDef != null)
                return imageDef;
            imageDef = this.Add(obj.Name);
            imageDef.MatchProperties(obj, this.Document);
            return imageDef;
        }

        /// <summary>
        /// Adds an image to the vdImageDef collection
        /// </summary>
        /// <param name="ImageName">The name of the image</param>
        /// <returns>The image that was added</returns>
        public vdImageDef Add(string ImageName)
        {
            return Add(ImageName, ImageName);
        }

        /// <summary>
        /// Adds an image to the vdImageDef collection
        /// </summary>
        /// <param name="ImageName">The name of the image</param>
        /// <param name="Filename">The full path filename of the image</param>
        /// <returns>The image that was added</returns>
        public vdImageDef Add(string ImageName, string Filename)
        {
            // The key is what vdGlobals.GetFileName returns for ImageName. If that is empty, the
            // trimmed ImageName is used, and if that is also empty, no definition is made and null
            // is returned.
            string ImageNameWithOutPath = vdGlobals.GetFileName(ImageName);
            if (ImageNameWithOutPath == "")
                ImageNameWithOutPath = ImageName.Trim();
            if (ImageNameWithOutPath == "")
                return null;
            vdImageDef Image = FindName(ImageNameWithOutPath);
            if (Image == null)
            {
                Image = new vdImageDef();
                Image.Name = ImageNameWithOutPath;
                Image.FileName = Filename;
                this.AddItem(Image);
            }
            else
            {
                // An existing definition is revived and returned as it is; its FileName is not
                // changed to Filename.
                if (Image.Deleted)
                    Image.Deleted = false;
            }
            return Image;
        }

        /// <summary>
        /// Finds an image Entity by using the fullpath filename as a search key
        /// </summary>
        /// <param name="ImageFileName">The full path filename of the image</param>
        /// <returns>The image </returns>
        public vdImageDef FindFullPathFileName(string ImageFileName)
        {
            foreach (vdImageDef image in this)
            {
                // A linear search that compares the whole stored FileName, ignoring case; the
                // first match is returned.
                if (String.Compare(ImageFileName, image.FileName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return image;
            }
            return null;
        }

        /// <summary>
        /// Finds an image Entity by using the filename as a search key
        /// </summary>
        /// <param name="ImageFileName">The filename of the image</param>
        /// <returns>The image </returns>
        public vdImageDef FindFullPathName(string ImageFileName)
        {
            // Compares only the GetFileName results of both names, ignoring case, so different
            // stored FileName values with the same result match. The first such definition is
            // returned.
            string Filename = vdGlobals.GetFileName(ImageFileName);
            foreach (vdImageDef image in this)
            {
                string name = vdGlobals.GetFileName(image.FileName);
                if (String.Compare(name, Filename, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return image;
            }
            return null;
        }

        /// <summary>
        /// Finds an image Entity by using the image name as a search key
        /// </summary>
        /// <param name="ImageName">The name of the image</param>
        /// <returns>The image </returns>
        public vdImageDef FindName(string ImageName)
        {
            if (ImageName == null)
                return null;

            // This lookup uses the collection's name comparer, not ordinal equality.
            if (this.mdictionary.ContainsKey(ImageName))
                return this.mdictionary[ImageName] as vdImageDef;

            return null;
        }

        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            int count = 0;
            // Counts non-deleted definitions first, because the reader needs _Count before the
            // _Item entries it describes.
            foreach (vdPrimary item in this)
            {
                if (item.Deleted == false)
                    count++;
            }
            serializer.Serialize(count, "_Count");
            foreach (vdPrimary item in this)
            {
                if (item.Deleted)
                    continue;
                serializer.Serialize(item, "_Item");
            }
        }

        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;

            // Each _Item goes through AddItem, so a name that is already present revives that
            // definition instead of adding a second one. A null value falls through to the list's
            // deserialization.
            if ((fieldname == "_Item") && (value != null))
            {
                this.AddItem((vdImageDef)value);
                return true;
            }
            return mList.DeSerialize(deserializer, fieldname, value);
        }



        public bool RemoveItem(object item)
        {
            return RemoveItem(item as vdImageDef);
        }

        public void AddItem(object value)
        {
            this.AddItem(value as vdImageDef);
        }

        public bool FindItem(object item)
        {
            return this.FindItem(item as vdImageDef);
        }

        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }

        public int GetObjectRealPosition(object item)
        {
            return this.mList.GetObjectRealPosition(item as vdImageDef);
        }

        public void InsertAt(int index, object item)
        {
            this.InsertAt(index, item as vdImageDef);
        }

        internal void Disconect()
        {
            // Disposes every definition and then detaches them by clearing owners. Because the
            // collection then has no owner, the final Dispose also empties it, and the handles are
            // not reset since the definitions are no longer owned by this collection.
            foreach (vdImageDef item in this)
            {
                item.Dispose();
            }
            this.InternalSetOwner(null);
            this.Dispose();
        }
    }
}

/*
 * Holds the external-reference documents loaded for a parent drawing, each of which holds its own
 * collection, so together they form a tree. Add looks a file up across the whole tree under the
 * top-most document, so a shared file is loaded once. LoadDocument opens it while the parent's
 * undo, modify events and layer locks are suspended, and passes progress events through to the
 * parent. Detach, Bind, Reload, Unload and Purge match the parent's xref blocks to documents by
 * file name, ignoring path and case. Owner state flows from the collection to its items through
 * InternalSetOwner, and Dispose and RemoveAll rely on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using System.Runtime.InteropServices;

using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdCollections
{
    using vdObjects = MiviTro.Professional.vdObjects;

    /// <summary>
    /// A container that holds the vdDocument objects in the vdDocument.ExternalReferences property.
    /// </summary>
    /// <remarks>vdDocuments is a container of vdDocument objects.
    /// </remarks>
    [TypeConverter]
    [Editor(typeof(vdCollectionDialogEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IvdDocuments))]
    [GlobalizedCategory("Collections")]
    [ComVisible(true)]
    [Guid("36691D59-2ED3-4BA9-B88A-739D3516B295")]
    public sealed class vdDocuments : vdBaseObject, IEnumerable, IvdDocuments
    {
        /// <summary>
        /// Returns a string representing the object
        /// </summary>
        public override string ToString()
        {
            // For a collection of three documents this gives "3 Items".
            return Count.ToString() + " Items";
        }

        /// <summary>
        /// The stored documents, in insertion order; every lookup and tree walk in this class
        /// iterates this list.
        /// </summary>
        private vdArray<vdDocument> mList = new vdArray<vdDocument>();

        /// <summary>
        /// Used internally by MiviTro.
        /// </summary>
        internal vdDocuments()
        {
        }

        /// <summary>
        /// Releases the object and, when it has no owner, all the items of the collection.
        /// </summary>
        public override void Dispose()
        {
            // Items are released only when the collection has no owner, as after Disconect; an
            // owned collection leaves its documents alive.
            base.Dispose();
            if (Owner != null)
            {
                return;
            }
            RemoveAll();
        }

        #region IList Members

        /// <summary>
        /// Remove all items from the collection.
        /// </summary>
        private void RemoveAll()
        {
            // Guards against a call after the list has been cleared away.
            if (mList == null)
            {
                return;
            }
            foreach (vdDocument itm in this)
            {
                // Only documents owned by this collection or by nobody are disposed. A document
                // owned elsewhere, such as one copied in by GetAllXrefs, stays alive and is merely
                // dropped from the list.
                if (itm.Owner == null || itm.Owner == this)
                {
                    itm.InternalSetOwner(null);
                    itm.Dispose();
                }
            }
            // Empties the list after the loop, so the enumeration above never sees the list
            // change.
            mList.RemoveAll();
        }

        /// <summary>
        /// Returns an System.Collections.IEnumerator to be used to iterate through the collection.
        /// </summary>
        /// <returns>An System.Collections.IEnumerator to be used to iterate through the collection.</returns>
        public IEnumerator GetEnumerator()
        {
            // Enumerates the underlying list directly, so the list must not be changed while a
            // caller is iterating.
            return mList.GetEnumerator();
        }

        /// <summary>
        /// Returns the number of items in the collection.
        /// </summary>
        /// <returns>An System.Int32 for the number of items in the collection.</returns>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        #endregion

        #region vdBaseObject Memebers

        #region IvdBaseObject Members

        /// <summary>
        /// Passes ownership down: when the collection gains an owner, each item is owned by this
        /// collection; when it loses its owner, each item gets a null owner. Disconect and Dispose
        /// depend on this, because RemoveAll disposes only unowned or self-owned items.
        /// </summary>
        public override void InternalSetOwner(vdObjects.vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            vdObjects.vdBaseObject mOwner = (owner == null ? null : this);
            foreach (vdObjects.vdBaseObject itm in this)
            {
                itm.InternalSetOwner(mOwner);
            }
        }

        #endregion

#endregion

        #region vdDocuments Members

        /// <summary>
        /// Find whether an object is stored in the collection.
        /// </summary>
        /// <param name="item">The object to find.</param>
        /// <returns>True in the object is found otherwise false.</returns>
        private bool FindItem(vdDocument item)
        {
            // A negative real position means the exact instance is absent; matching is by object,
            // not by file name.
            return (mList.GetObjectRealPosition(item) >= 0);
        }

        /// <summary>
        /// Returns false for null, for a duplicate when checkExist is set, or when the registered
        /// Document's RaiseOnAddItem returns false, which lets handlers refuse the add; otherwise
        /// it returns the list's own add result.
        /// </summary>
        private bool InternalAddItem(vdDocument value, bool checkExist)
        {
            if (value == null)
            {
                return false;
            }
            if (checkExist && FindItem(value))
            {
                return false;
            }
            if (Document != null)
                if ((IsDocumentRegister) && !Document.RaiseOnAddItem(value))
                    return false;
            return mList.AddItem(value);
        }

        /// <summary>
        /// Adds an object in the collection.
        /// </summary>
        /// <param name="value">The object item to adds.</param>
        private void AddItem(vdDocument value)
        {
            // Ownership, document and events are only applied when the item was really added, so a
            // refused or duplicate document is left untouched.
            if (!InternalAddItem(value, true))
                return;
            value.InternalSetOwner(this);
            value.SetDocument(Document, false);
            // A history entry is recorded only when a parent document exists to hold the history.
            if (Document != null)
            {
                value.AddHistoryEx("Deleted", true);
            }
            // The after-add notification fires last, once the item is owned and attached to the
            // document.
            if (Document != null && IsDocumentRegister)
                Document.RaiseOnAfterAddItem(value);
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="Object">The object to remove.</param>
        /// <returns>True if the object removed otherwise false.</returns>
        public bool RemoveItem(vdDocument Object)
        {
            // A null argument returns false without touching the list.
            if (Object == null)
                return false;
            bool Result = mList.RemoveItem(Object);
            if (Result == true)
            {
                // Ownership is cleared only if this collection owned the document; a document
                // owned elsewhere keeps its owner.
                if (Object.Owner == this)
                    Object.InternalSetOwner(null);
            }
            Object.Dispose();

            return Result;
        }



        /// <summary>
        /// Walks the whole tree recursively, so every nested reference is flagged for reloading on
        /// its next Add.
        /// </summary>
        internal void MarkAllAsReload()
        {
            foreach (vdDocument doc in this)
            {
                doc.NeedXrefReload = true;
                doc.ExternalReferences.MarkAllAsReload();
            }
        }

        private bool LoadDocument(vdDocument document, string name)
        {
            // When loading is switched off, the document is flagged as both needing a reload and
            // not found, and Add will try again later.
            if (Document.DisableExternalReferencesLoad)
            {
                document.NeedXrefReload = true;
                document.mIsXrefFileNotFound = true;
                return false;
            }

            // Compares bare file names without case against both the top-most document and the
            // parent, so a file that refers to either is not opened again; it is flagged as not
            // found and not marked for reload.
            if (string.Compare(vdGlobals.GetFileName(Document.TopMostDocumet.FileName), vdGlobals.GetFileName(name), true) == 0 ||
                string.Compare(vdGlobals.GetFileName(Document.FileName), vdGlobals.GetFileName(name), true) == 0)
            {
                document.NeedXrefReload = false;
                document.mIsXrefFileNotFound = true;
                return false;
            }

            bool res = false;
            document.FileName = name;
            //Xref Undo/redo disable
            Document.UndoHistory.PushEnable(false);
            Document.FreezeModifyEvents.Push(true);
            Document.LockLayerMethodStack.Push(vdObjects.vdDocument.LockLayerMethodEnum.EnableAll);

            // The child takes its render settings from the top-most document, so nested references
            // draw like the root drawing.
            document.GlobalRenderProperties.CopyFrom(Document.TopMostDocumet.GlobalRenderProperties);
            document.UndoHistory.PushEnable(false);
            document.FreezeModifyEvents.Push(true);
            document.EnableActiveLayerFrozen = true;
            document.LockLayerMethodStack.Push(vdObjects.vdDocument.LockLayerMethodEnum.EnableAll);

            // Progress from the child is forwarded to the parent through the handlers below, then
            // detached right after Open so that later opens of the document do not report through
            // this collection.
            document.OnProgress += document_OnProgress;
            document.OnProgressStart += document_OnProgressStart;
            document.OnProgressStop += document_OnProgressStop;
            document.NeedXrefReload = false;
            // Import settings come from the parent so the reference is read the same way as its
            // host.
            document.FileProperties.ImportDWGFlags = Document.FileProperties.ImportDWGFlags;
            document.FileProperties.DwgMeshTessellation = Document.FileProperties.DwgMeshTessellation;
            
            res = document.Open(name);
            // Open may change FileName, so the resolved path is set again here; callers later
            // replace it with the name they passed in.
            document.FileName = name;
            document.OnProgress -= document_OnProgress;
            document.OnProgressStart -= document_OnProgressStart;
            document.OnProgressStop -= document_OnProgressStop;
            
            document.LockLayerMethodStack.Pop();
            Document.UndoHistory.PopEnable();
            Document.FreezeModifyEvents.Pop();
            Document.LockLayerMethodStack.Pop();
            // The not-found flag simply mirrors the result of Open.
            if (!res)
            {
                document.mIsXrefFileNotFound = true;
            }
            else
            {
                document.mIsXrefFileNotFound = false;
            }
            return res;
        }

        /// <summary>
        /// Returns null when the collection has no parent document. Otherwise an existing document
        /// matching Name anywhere in the top-most tree is returned instead of a new one, so a file
        /// shared by several drawings appears once.
        /// </summary>
        internal vdDocument Add(string Name, bool Unloadded)
        {
            bool found = false;
            string FName = "";
            if (Document == null)
                return null;

            vdDocument oldDocument = this.Document.TopMostDocumet.ExternalReferences.FindName(Name);
            if (oldDocument != null)
            {
                // A match already loaded is returned as is; only one flagged for reload is
                // searched for and reopened.
                if (oldDocument.NeedXrefReload)
                {
                    found = Document.TopMostDocumet.FindFile(Name,out FName,false,false);
                    // If the file cannot be located, the old content is kept, the document is
                    // flagged as not found, and the reload flag is cleared so the search is not
                    // repeated.
                    if (!found)
                    {
                        oldDocument.mIsXrefFileNotFound = true;
                        oldDocument.NeedXrefReload = false;
                        return oldDocument;
                    }
                    //reload the document
                    if (!Unloadded)
                    {
                        LoadDocument(oldDocument, FName);
                        // FileName is set back to the name as referenced, not the resolved path
                        // from FindFile.
                        oldDocument.FileName = Name;
                    }
                    return oldDocument;
                }
                return oldDocument;
            }

            // A new entry is created and added whether or not the file was found; FName carries
            // the resolved path into LoadDocument.
            found = Document.TopMostDocumet.FindFile(Name, out FName);

            vdDocument document = new vdDocument(true);
            // Open flags of the top-most document are ORed in, so they spread to every nested
            // reference.
            document.Openflags |= Document.TopMostDocumet.Openflags;
            document.FileName = Name;
            // The document is owned and registered before it is loaded, so the parent's add events
            // see it while it is still empty.
            AddItem(document);
            if (!Unloadded)
            {
               LoadDocument(document, FName);
               document.FileName = Name;
            }
            return document;
        }

        internal void LoadAll()
        {
            foreach (vdBlock blk in Document.Blocks)
            {
                vdDocument doc = blk.ExternalReference;
            }
            // Layer properties of the parent are refreshed once the blocks have been visited.
            Document.UpdateAllDocumentLayersProperties();
        }
        private void document_OnProgress(object sender, long percent, string jobDescription)
        {
            // A detached collection has no Document, so progress is dropped rather than forwarded.
            if (Document == null)
                return;
            Document.RaiseProgress(percent, jobDescription);
        }
        private void document_OnProgressStop(object sender, string jobDescription)
        {
            // Same guard as the progress handler above.
            if (Document == null)
                return;
            Document.RaiseProgressStop(jobDescription);
        }

        private void document_OnProgressStart(object sender, string jobDescription, long meterLimit)
        {
            // Same guard as the progress handler above.
            if (Document == null)
                return;
            Document.RaiseProgressStart(jobDescription, meterLimit);
        }
    

        #endregion

        #region Internal Members
        /// <summary>
        /// Collects every reference of every nesting level into docs, parents before children.
        /// Items already in docs are skipped, so a shared file appears once.
        /// </summary>
        internal void GetAllXrefs(vdDocuments docs)
        {
            foreach (vdDocument doc in this)
            {
                if (!docs.FindItem(doc))
                    docs.mList.AddItem(doc);
                doc.ExternalReferences.GetAllXrefs(docs);
            }
        }

        /// <summary>
        /// Depth-first search by bare file name, case ignored: each document is checked before its
        /// own references, and the first match is returned. For example, "C:\a\Part.dwg" matches a
        /// document named "D:\x\part.dwg".
        /// </summary>
        internal vdDocument FindName(string Name)
        {
            string FileNameWithoutPath = vdGlobals.GetFileName(Name);
            foreach (vdDocument doc in this)
            {
                string docFileName = vdGlobals.GetFileName(doc.FileName);
                if (string.Compare(docFileName, FileNameWithoutPath, true) == 0)
                {
                    return doc;
                }
                vdDocument res = doc.ExternalReferences.FindName(Name);
                if (res != null)
                {
                    return res;
                }
            }
            return null;
        }

        /// <summary>
        /// Same walk as FindName, but the extensions are dropped too, so "Part.dxf" also matches
        /// "part.dwg".
        /// </summary>
        internal vdDocument FindNameWithoutExtension(string Name)
        {
            string FileNameWithoutPath = vdGlobals.GetFileNameWithoutExtension(Name);
            foreach (vdDocument doc in this)
            {
                string docFileName = vdGlobals.GetFileNameWithoutExtension(doc.FileName);
                if (string.Compare(docFileName, FileNameWithoutPath, true) == 0)
                {
                    return doc;
                }
                vdDocument res = doc.ExternalReferences.FindNameWithoutExtension(Name);
                if (res != null)
                {
                    return res;
                }
            }
            return null;
        }

        internal bool DetachDocument(string FileName)
        {
            // The document may be found at any depth, but only the parent's own blocks are
            // detached below.
            vdDocument doc = FindName(FileName);
            if (doc == null)
            {
                return false;
            }
            vdArray<vdBlock> blks = new vdArray<vdBlock>();
            string name = vdGlobals.GetFileName(FileName);
            // If any direct reference still has a live xref block to the same file, that nested
            // use needs the document, so detaching stops and false is returned.
            foreach (vdDocument tdoc in this)
            {
                foreach (vdBlock blk in tdoc.Blocks)
                {
                    if (!blk.Deleted && blk.IsXref)
                    {
                        string blkPath = vdGlobals.GetFileName(blk.ExternalReferencePath);
                        if (string.Compare(blkPath, name, true) == 0)
                            return false;
                    }
                }
            }
            foreach (vdBlock blk in Document.Blocks)
            {
                if (!blk.Deleted && blk.IsXref)
                {
                    string blkName = vdGlobals.GetFileName(blk.ExternalReferencePath);
                    if (string.Compare(blkName, name, true) == 0)
                        blks.AddItem(blk);
                }
            }
            // Returns false when the parent has no live xref block for the file.
            if (blks.Count == 0)
            {
                return false;
            }
            // Every live insert of a collected block in the handle table is marked deleted before
            // the blocks themselves go, so no insert is left pointing at a removed block.
            foreach (KeyValuePair<ulong, vdObject> kv in Document.mHandleTable)
            {
                vdInsert insert = kv.Value as vdInsert;
                if (insert != null)
                    if (!insert.Deleted)
                        if (blks.GetObjectRealPosition(insert.Block) != -1)
                            insert.Deleted = true;
            }
            foreach (vdBlock blk in blks)
            {
                blk.InternalDeleteNoCheck();
            }
            
            // The document is removed and disposed only once its blocks and inserts are gone.
            RemoveItem(doc);
            return true;
        }

        internal bool BindDocument(string FileName)
        {
            // Binding converts the reference into ordinary blocks copied into the parent; the same
            // nested-use check as in DetachDocument comes first.
            vdDocument doc = FindName(FileName);
            if (doc == null)
            {
                return false;
            }
            vdArray<vdBlock> blks = new vdArray<vdBlock>();
            string name = vdGlobals.GetFileName(FileName);
            foreach (vdDocument tdoc in this)
            {
                foreach (vdBlock blk in tdoc.Blocks)
                {
                    if (!blk.Deleted && blk.IsXref)
                    {
                        string blkPath = vdGlobals.GetFileName(blk.ExternalReferencePath);
                        if (string.Compare(blkPath, name, true) == 0)
                            return false;
                    }
                }
            }
            foreach (vdBlock blk in Document.Blocks)
            {
                // Unlike DetachDocument, unloaded xref blocks are skipped, since they hold no
                // content to copy.
                if (!blk.Deleted && blk.IsXref && !blk.IsXrefUnloaded)
                {
                    string blkName = vdGlobals.GetFileName(blk.ExternalReferencePath);
                    if (string.Compare(blkName, name, true) == 0)
                        blks.AddItem(blk);
                }
            }
            if (blks.Count == 0)
            {
                return false;
            }
            foreach (vdBlock oldblk in blks)
            {
                // Clearing the path turns the block into a normal block; the content is then
                // copied from the referenced document under the same block name.
                oldblk.ExternalReferencePath = "";
                // The parent's insertion units are given to the referenced document before each
                // copy.
                doc.InsUnits = Document.InsUnits;
                
                vdBlock blk =
           Document.Blocks.AddFromDocument(oldblk.Name, doc, vdDocument.MergeTablesFlags.CreateNew);
            }
           
            // The document is removed and disposed once its content has been copied into the
            // parent.
            RemoveItem(doc);
            return true;
        }

        internal void ReloadDocument(string FileName)
        {
            // A name of "*" matches every reference. Matching again uses bare file names without
            // case.
            string name = vdGlobals.GetFileName(FileName);
            foreach (vdBlock blk in Document.Blocks)
            {
                if (blk.IsXref)
                {
                    string blkName = vdGlobals.GetFileName(blk.ExternalReferencePath);
                    if (name == "*" || string.Compare(blkName, name, true) == 0)
                    {
                        blk.IsXrefUnloaded = false;
                    }
                }
            }
            // Each direct reference has its own matching xref blocks marked loaded and is then
            // handled recursively, so the whole tree below is covered.
            foreach (vdDocument doc in this)
            {
                if (doc != null)
                {
                    string docName = vdGlobals.GetFileName(doc.FileName);
                    foreach (vdBlock blk in doc.Blocks)
                    {
                        if (blk.IsXref)
                        {
                            string blkName = vdGlobals.GetFileName(blk.ExternalReferencePath);
                            if (name == "*" || string.Compare(blkName, name, true) == 0)
                            {
                                blk.IsXrefUnloaded = false;
                            }
                        }
                    }
                    doc.ExternalReferences.ReloadDocument(FileName);
                    if (name == "*" || string.Compare(docName, name, true) == 0)
                    {
                        // Setting NeedXrefReload before Add makes Add find this existing document
                        // and reopen it rather than create a new one.
                        doc.NeedXrefReload = true;
                        this.Add(doc.FileName, false);
                    }
                }
            }
        }

        internal void UnloadDocument(string FileName)
        {
            // Mirrors ReloadDocument: "*" matches everything, matching blocks in the parent and in
            // each reference are marked unloaded, and the walk recurses.
            string name = vdGlobals.GetFileName(FileName);
            foreach (vdBlock blk in Document.Blocks)
            {
                if (blk.IsXref)
                {
                    string blkName = vdGlobals.GetFileName(blk.ExternalReferencePath);
                    if (name == "*" || string.Compare(blkName, name, true) == 0)
                    {
                        blk.IsXrefUnloaded = true;
                    }
                }
            }
            foreach (vdDocument doc in this)
            {
                if (doc != null)
                {
                    string docName = vdGlobals.GetFileName(doc.FileName);
                    foreach (vdBlock blk in doc.Blocks)
                    {
                        if (blk.IsXref)
                        {
                            string blkName = vdGlobals.GetFileName(blk.ExternalReferencePath);
                            if (name == "*" || string.Compare(blkName, name, true) == 0)
                            {
                                blk.IsXrefUnloaded = true;
                            }
                        }
                    }
                    doc.ExternalReferences.UnloadDocument(FileName);
                    if (name == "*" || string.Compare(docName, name, true) == 0)
                    {
                        string filename = doc.FileName;
                        // New empties the document while keeping the file name, so the entry stays
                        // in the tree for a later reload; clearing NeedXrefReload stops Add from
                        // reopening it.
                        doc.New();
                        doc.FileName = filename;
                        doc.NeedXrefReload = false;
                    }
                }
            }
        }

        internal void Purge()
        {
            // A document goes to remove when a deleted parent block refers to it, and to found
            // when a live one does; only those in remove but not in found are dropped. For
            // example, a file with one deleted and one live xref block is kept.
            vdArray<vdDocument> remove = new vdArray<vdDocument>();
            vdArray<vdDocument> found = new vdArray<vdDocument>();
            foreach (vdDocument doc in this)
            {
                if (doc == null)
                {
                    continue;
                }
                string docName = vdGlobals.GetFileName(doc.FileName);
                foreach (vdBlock blk in Document.Blocks)
                {
                    if (blk.IsXref)
                    {
                        string blkName = vdGlobals.GetFileName(blk.ExternalReferencePath);
                        if (string.Compare(blkName, docName, true) == 0)
                        {
                            if (blk.Deleted)
                            {
                                remove.AddItem(doc);
                            }
                            else
                            {
                                found.AddItem(doc);
                            }
                        }
                    }
                }
                // Nested collections are purged against their own documents' blocks, recursively.
                doc.ExternalReferences.Purge();
            }

            // Removal happens after the loop, so the collection is not changed while it is
            // enumerated.
            foreach (vdDocument doc in remove)
            {
                if (found.GetObjectRealPosition(doc) <0)
                {
                    RemoveItem(doc);
                }
            }
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// <para>Used internally by MiviTro.</para>
        /// </summary>
        /// <param name="serializer">Serializer object that is used to serialize the vdObject acrross an Input/output stream.</param>
        public override void Serialize(Serializer serializer)
        {
            // Base fields are written first, then the list; DeSerialize reads them in the same
            // order.
            base.Serialize(serializer);
            this.mList.Serialize(serializer);
        }

        /// <summary>
        /// Used internally by MiviTro.
        /// </summary>
        /// <param name="deserializer">Deserializer object that is used to de-serialize the vdObject acrross an Input/output stream.</param>
        /// <param name="fieldname">The field to from which to read data.</param>
        /// <param name="value">The data associated with the fieldname</param>
        /// <returns>True if data is deserialized otherwise false.</returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            // A field the base class handles is consumed there; anything else is passed to the
            // list.
            if (base.DeSerialize(deserializer, fieldname, value))
            {
                return true;
            }

            return mList.DeSerialize(deserializer, fieldname, value);
            
        }

        #endregion
        internal void Disconect()
        {
            // Clearing the owner first gives every item a null owner, so the Dispose that follows
            // finds no owner and disposes every item through RemoveAll.
            InternalSetOwner(null);
            Dispose();
        }
    }
}

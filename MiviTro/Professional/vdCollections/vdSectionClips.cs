using System;
using System.Collections.Generic;

using MiviTro.Serialize;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Constants;

namespace MiviTro.Professional.vdCollections
{
	/// <summary>
	/// This class represents the collection of SectionClip
	/// vdSectionClip objects.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
	System.ComponentModel.Editor(typeof(vdCollectionDialogEditor),typeof(System.Drawing.Design.UITypeEditor)),
	GlobalizedCategory("Collections"),
	System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
	System.Runtime.InteropServices.Guid("38B15CBA-F0A5-4E88-B63C-699D946810B9"),
	System.Runtime.InteropServices.ComDefaultInterface(typeof(IvdSectionClips)),
	System.Runtime.InteropServices.ComVisible(true)]
	public sealed class vdSectionClips : vdBaseObject  ,System.Collections.IEnumerable, ISectionClips, IvdSectionClips, IItemTypeCollection, IvdObjectCollectionAddItem
	{	
		#region "Implementation"
        /// <summary>
        /// Re-draw this collection items.
        /// not user-callable.
        /// </summary>
        internal vdRender.DrawStatus Draw(vdRender render)
		{
			// Starts from the renderer's current status so an earlier break stops drawing before
			// any item.
			vdRender.DrawStatus ret=render.StatusDraw;
			foreach(vdSectionClip item in this)
			{
				// A pending window message also ends the loop so the UI stays responsive; the
				// result is reported as UserBreak.
				if (ret== vdRender.DrawStatus.UserBreak || !render.IsMessageQueEmpty())
				{
					ret=vdRender.DrawStatus.UserBreak;
					break; 
				}
				// Disabled clips are skipped without changing the returned status.
				if (!item.Enable) continue;
				ret = item.Draw(render);
			}

			return ret;
		}

		public void CreateSectionCoverFacesList(vdRender render, IntPtr vdContext, IRenderListItem listItem)
		{
			// When the render owner belongs to a document, the document builds the cover faces and
			// the items here are not visited.
			vdBaseObject extOwner = render.OwnerObject as vdBaseObject;
			if (extOwner != null && extOwner.Document != null)
			{
				extOwner.Document.CreateSectionCoverFacesList(render, vdContext, listItem);
				return;
			}
			foreach (vdSectionClip sc in this)
			{
				sc.CreateSectionCoverFacesList(render, vdContext, listItem );
			}
		}
        public override void Dispose()
		{
			// Items are detached only when this collection has no owner.
			if (this.Owner == null)
			{
				this.RemoveAll();
			}
			base.Dispose();
		}
		#endregion

	#region IObjects Implemented

        /// <summary>
        ///     Updates the database items.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         This is a placeholder for items that needs to update something
        ///         before saving or rendering.
        ///     </para>
        /// </remarks>
		public void Update()
		{
			
			foreach(vdSectionClip item in this)
			{
				item.Update();
			}
		}

        /// <summary>
        ///     Collects the items that are not deleted.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         This method is used from the saving routines to retrieve the list of 
        ///         properties that I have to save.Not deleted items in the listHandlers 
        ///         are those items created from internal operations like regenlists 
        ///         and need to be ignored from saving.
        ///     </para>
        /// </remarks>
		public System.Array GetNotDeletedItems()
		{
			// Counts first so the returned array has exact length; both passes must use the same
			// Deleted test.
			int i = 0;
			foreach(vdSectionClip item in this)
			{
				if (item.Deleted) continue;
				i++;
			}

			System.Array ret = System.Array.CreateInstance(typeof(vdSectionClip),i);
			i = 0;
			foreach(vdSectionClip item in this)
			{
				if (item.Deleted) continue;
				ret.SetValue(item,i);
				i++;
			}
			
			return ret;
		}

		#endregion

		#region Collection Databinding Properties implementation
		public override string ToString()
		{
			int i=0;
			foreach (vdSectionClip obj in this)
			{
				if (obj.Deleted ) continue;
				i++;
			}
			// Count here excludes deleted items, unlike the Count property.
			return i.ToString()+" Items";
		}
		#endregion

		internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
		{
			base.SetDocument(document, isDocumentUnregister);
			foreach (vdSectionClip item in this)
			{
				item.SetDocument(document, isDocumentUnregister);
			}
			return true;
		}
			
		/// <summary>
		/// Id lookup kept beside mList; every add and remove must update both or FindItem and
		/// FindFromId go out of step with enumeration.
		/// </summary>
		Dictionary<int,object> mdictionary = new Dictionary<int,object>();
		MiviTro.Generics.vdArray<vdSectionClip> mList = new vdArray<vdSectionClip>();

        /// <summary>
        /// Creates a new collection of vdSectionClip objects.
        /// </summary>
		public vdSectionClips()
		{
		}
		public IListPosition ListPosition
		{
			get {return this.mList;}
		}

		#region "IEnumerable Members"
		public System.Collections.IEnumerator GetEnumerator() 
		{
			return mList.GetEnumerator();
		}
		#endregion

		public vdSectionClip this[int index]
		{
			get{return (vdSectionClip)mList[index];}
		}
		/// <summary>
		///		Gets the last element of the ArrayList.
		///		Returns Null id there is no element.
		/// </summary>
        [System.ComponentModel.Browsable(false)]
		public vdSectionClip Last
		{
			get
			{
				if (this.Count == 0) return null;
				return (vdSectionClip)this[this.Count-1];
			}
		}

		public ISectionClip GetItemAtIndex(int index)
		{
			return this[index];
		}

        public int NumofValid
        {
            get
            {
                int num = 0;
                foreach (vdSectionClip obj in this)
                {
                    if (obj.Enable)
                        num++;
                }
                return num;
            }
        }

		public int Count
		{
			get	{return this.mList.Count;}
		}

		public override void InternalSetOwner(MiviTro.Professional.vdObjects.vdBaseObject owner)
		{
		    base.InternalSetOwner(owner);
            // Items are owned by this collection, not by the given owner; clearing the
            // collection's owner also clears theirs.
            vdBaseObject  baseOwner = (owner == null)?null:this;
			foreach (vdSectionClip item in this)
			{
				item.InternalSetOwner(baseOwner);
			}
		}

		public string getUniqueTableName(string prefix)
		{
			// Counter plus a fresh Guid, e.g. prefix "SC" gives "SC1_<guid>"; the loop only
			// continues while the name exists.
			string tmp = Guid.NewGuid().ToString();
			int i = 0;
			string ret = "";
			do
			{
				i++;
				ret = prefix+ i.ToString() + "_" + tmp;
			}
				
			while(FindName(ret)!=null);
			return ret;
		}

        /// <summary>
        /// Checks whether the item belongs to the collection.
        /// </summary>
        /// <returns>True if the item is in the collection otherwise false.</returns>
		public bool FindItem(MiviTro.Professional.vdObjects.vdSectionClip  item)
		{
			if (item == null) return false;
			// Membership is by Id, so a different object with the same Id counts as present.
			return mdictionary.ContainsKey(item.Id);			
 		}

		private bool InternalAddItem(MiviTro.Professional.vdObjects.vdSectionClip  value,bool checkExist)
		{
			  if (value == null) return false;
			  if (checkExist)
			  {
				  if (this.FindItem(value))
				  {
					  // Duplicates are reported through DublicateItemInCollection and not added.
					  DublicateItemInCollection.Execute(value,this.Document );
					  return false;
				  }
			  }
              if (Document != null && IsDocumentRegister)
              {
                  // A document handler can veto the add before any state changes.
                  if (!Document.RaiseOnAddItem(value))
                      return false;
              }
			  // Dictionary.Add throws on a repeated Id, so with checkExist false the caller must
			  // ensure uniqueness.
			  mdictionary.Add(value.Id,value);
			  return mList.AddItem(value);
			
		}
        /// <summary>
        ///     Adds a new vdSectionClip to the collection.
        /// </summary>
        /// <param name = "value">
        ///     A vdSectionClip object that specifies the object add to the collection.
        /// </param>
        /// <remarks>
        ///     <para>
        ///         If the owner document is not null the Document.OnAddItem event will be raised 
        ///         
        ///         before the vdSectionClip object is added to the collection.See 
        ///         documentation about BrowseOnly in ToolBox and how this can be 
        ///         used to speed up vdDocument.AddItem .
        ///     </para>
        /// </remarks>
		public  void  AddItem(vdSectionClip  value)
		{
			if (value == null ) return;
			// Names are unique case-insensitively; an item whose name already exists is silently
			// ignored.
			if ((vdSectionClip)this.FindName(value.Name)!=null)
			{
				return;
			}
			if (!this.InternalAddItem(value,true))
			{
				return;
			}
			// Ownership and document are set only after the item is stored.
			value.InternalSetOwner(this);
			value.SetDocument(this.Document,!this.IsDocumentRegister);
			// Records a "Deleted" history entry of true for the new item, presumably so undo
			// removes it again.
			if (Document!=null)
				value.AddHistoryEx("Deleted",true );
           
            if (Document!=null && IsDocumentRegister)
                Document.RaiseOnAfterAddItem(value);
		}

        /// <summary>
        /// Adds an vdSectionClip object to the collection.
        /// </summary>
        /// <example>
        /// <code>
        /// vdSectionClips items = new vdSectionClips();
        /// vdSectionClip item = new vdSectionClip();
        /// item.Name="COMP_01ITEM";
        /// items.Add(item); 
        /// </code>
        /// </example>
        /// <param name="item">A vdSectionClip object</param>
        public void Add(object item)
        {
            AddItem(item as vdSectionClip);
        }
        /// <summary>
        ///     Removes all items from the collection.
        /// </summary>
		public void  RemoveAll()
		{
			
		    // Owners are cleared only on items still owned here, so items moved elsewhere keep
		    // their new owner.
		    if (this.mList ==null) return;
			foreach(vdSectionClip item in this)
			{
				 if (item.Owner == this) 
				 {
					 item.InternalSetOwner(null);
				 }
			}
			this.mdictionary.Clear();
			this.mList.RemoveAll();
		}
        /// <summary>
        ///     Removes the specified vdSectionClip object from the collection.
        /// </summary>
        /// <param name = "Object">
        ///     A vdSectionClip object that specifies the object to remove from the collection.
        /// </param>
        /// <returns>
        ///     True if the object is succesfully removed otherwise false.
        /// </returns>
		public bool   RemoveItem(vdSectionClip Object)
		{	
			// Ids are removed from the dictionary even if the list removal then fails.
			if (!this.FindItem(Object))
			{
				return false;
			}
			mdictionary.Remove(Object.Id);
			bool ret = this.mList.RemoveItem(Object);
			if (ret)
			{
				if (Object.Owner == this) Object.InternalSetOwner(null);
			}
			return ret;
		}
        /// <summary>
        ///     Removes the element at the specified index.
        /// </summary>
        /// <param name = "Index">
        ///     The zero-based index of the element to remove.
        /// </param>
		public void  RemoveAt(int Index)
		{
			// Valid range is 0 to Count-1.
			if (!this.mList.IsValidRemoveIndex(Index))
				throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
			vdSectionClip entity = this[Index];
			mdictionary.Remove(entity.Id);
			if (entity.Owner == this) entity.InternalSetOwner(null);
			this.mList.RemoveAt(Index);
		}
        /// <summary>
        ///     Changes the order of the object as defined in the ToBack argument.
        /// </summary>
        /// <param name = "Object">
        ///     The vdSectionClip to change its place on the collection.
        /// </param>
        /// <param name = "ToBack">
        ///     A Boolean value that specifies if the vdSectionClip object is 
        ///     sent to back (true)or to front (false).
        /// </param>
		public void  ChangeOrder(vdSectionClip Object,bool ToBack)
		{
			this.mList.ChangeOrder(Object,ToBack);
		}
        /// <summary>
        ///     Swap two items in the collection.
        /// </summary>
        /// <param name = "Object1">
        ///     A vdSectionClip object to swap.
        /// </param>
        /// <param name = "Object2">
        ///     another vdSectionClip object to swap.
        /// </param>
        /// <returns>
        ///     True if the items are swap  otherwise false.
        /// </returns>
		public bool  swap(vdSectionClip Object1,vdSectionClip Object2)
		{
			return this.mList.Swap(Object1,Object2);
		}

		public void  InsertAt(int Index,vdSectionClip Object)
		{
			  // Valid insert range is 0 to Count, Count appending at the end.
			  if (!this.mList.IsValidInsertIndex(Index))
				  throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
			  // Unlike AddItem, no name check, no null check and no document add events are raised
			  // here.
			  if (this.FindItem(Object))
			  {
				  return;
			  }
			  mdictionary.Add(Object.Id,Object);
			  this.mList.InsertAt(Index,Object);
			  // Ownership is set only when this collection itself has an owner.
			  if (Owner != null) Object.InternalSetOwner(this);
			  Object.SetDocument(this.Document,!this.IsDocumentRegister);
			
		}
    
        /// <summary>
        ///     Creates a new table record and appends it to the collection.
        /// </summary>
        /// <param name = "Name">
        ///     Specifies the name of the new table.
        /// </param>
        /// <returns>
        ///     A new vdSectionClip object.
        /// </returns>
        /// <remarks>
        ///     <para>
        ///         If a table record already exist with the same name a new one 
        ///		    is not appended and returns the exist one.
        ///     </para>
        /// </remarks>
		public vdSectionClip Add(string Name)
		{
			// Name lookup is case-insensitive, so "Clip1" returns an existing "CLIP1".
			vdSectionClip item = this.FindName(Name);
			if (item != null) 
			{
				return item;
			}
			item = new vdSectionClip();
			item.Name = Name;
			this.AddItem(item);
			return item;
		}
        /// <summary>
        ///     Finds a table record by name.
        /// </summary>
        /// <param name = "Name">
        ///     The table name of item to find.
        /// </param>
        /// <returns>
        ///     A vdSectionClip object with the specified Name otherwise null in Visual Basic or 0 in C#.
        /// </returns>
		public vdSectionClip FindName(string Name)
		{
			foreach(vdSectionClip  item in this)
			{
				// Linear, case-insensitive scan; the first match wins.
				if (String.Compare(item.Name,Name,true)==0)
				{
					return item;
				}
			}
			return null;
		}
		
		#region ISectionClips implementation
		public bool IsSectionVisible(gPoint pt, Matrix object2World)
		{
			// A null point counts as not visible.
			if (pt == null) return false; 
			int i =0;
			foreach (vdSectionClip sclip in this)
			{
				if (!sclip.Enable || sclip.Deleted) continue;
				if (!sclip.IsSectionVisible(pt, object2World))
				{
					return false;
				}
				// At most six enabled, non-deleted clips are tested; later ones are ignored. The
				// same limit applies in the other clipping tests.
				if (i >= 5) break;
				i++;
			}
			return true;
		}
		
		public bool IsSectionVisible(gPoints pts, Matrix object2World)
		{
			if (pts == null) return false;
			int i =0;
			foreach (vdSectionClip sclip in this)
			{
				if (!sclip.Enable || sclip.Deleted) continue;
				if (!sclip.IsSectionVisible(pts, object2World))
				{
					return false;
				}
				if (i >= 5) break;
				i++;
			}
			return true;
		}
		
		public bool ClipLine(gPoint p1, gPoint p2, ref gPoint npt1, ref gPoint npt2)
		{
			// The output points start as copies of the inputs and each clip narrows them in place;
			// a false from any clip means the segment is fully removed.
			npt1.CopyFrom(p1);
			npt2.CopyFrom(p2);
			int i = 0;
			foreach (vdSectionClip sclip in this)
			{
				if (!sclip.Enable || sclip.Deleted) continue;
				if (!sclip.ClipLine(npt1, npt2, ref npt1, ref npt2))
				{
					return false;
				}
				if (i >= 5) break;
				i++;
			}
			return true;
		}
		
		public ClipTestFlag CLipPoints(gPoints pts)
		{
			ClipTestFlag ret= default(ClipTestFlag);
			int i =0;
			foreach (vdSectionClip sclip in this)
			{
				if (!sclip.Enable || sclip.Deleted) continue;
				// Flags are OR-ed across clips, so the result records whether any clip reported
				// interior or exterior clipping.
				ret |= sclip.CLipPoints(pts);
				if (i >= 5) break;
				i++;
			}
			// When both flags appear the result is reported as ExteriorClip alone.
			if (ret == (ClipTestFlag.InteriorClip|ClipTestFlag.ExteriorClip))
            {
				ret = ClipTestFlag.ExteriorClip;
            }
			return ret;
		}
        public ClipTestFlag CLipPoints(vdArray<gPoints> pts_arr)
        {
            ClipTestFlag ret = default(ClipTestFlag);
            int i = 0;
            foreach (vdSectionClip sclip in this)
            {
                if (!sclip.Enable || sclip.Deleted) continue;
                ret |= sclip.CLipPoints(pts_arr);
                if (i >= 5) break;
                i++;
            }
            if (ret == (ClipTestFlag.InteriorClip | ClipTestFlag.ExteriorClip))
            {
                ret = ClipTestFlag.ExteriorClip;
            }
            return ret;
        }

		public void ApplySectionClips(vdRender render)
		{
			render.ApplySectionClips(this);
		}
		/// <summary>
		/// Applies the clips to the render from clip plane startIndex on; the back clips (the reversed planes that
		/// show the cut from behind) are left to the render's own clipping, so backClips applies nothing.
		/// </summary>
		public void ApplySectionClips(vdRender render, int startIndex, bool backClips)
		{
			if (!backClips)
				ApplySectionClips(render);
		}
		#endregion

		#region Serialization
		void _serialize(Serializer serializer)
		{
			// The count written must equal the number of "_Item" entries that follow, so both
			// loops skip deleted items the same way.
			int cnt = 0;
			foreach (vdSectionClip obj in this)
			{
				if (obj.Deleted) continue;
				cnt++;
			}
			serializer.Serialize(cnt,"_Count");
			foreach (vdSectionClip obj in this)
			{
				if (obj.Deleted) continue;
				serializer.Serialize(obj,"_Item");
			}
			
		}
		public override void Serialize(Serializer serializer)
		{
			base.Serialize (serializer);
			this._serialize(serializer);
		}
		
		public override bool DeSerialize(DeSerializer deserializer, string fieldname,object value)
		{
			if (base.DeSerialize (deserializer, fieldname,value)) return true;
			
			if (fieldname == "_Item" && value!= null)
			{
				// Loaded items go through AddItem, so a name or Id already present is dropped on
				// load.
				this.AddItem((vdSectionClip)value);
				return true;
			}
			return this.mList.DeSerialize(deserializer,fieldname,value);	
		} 
		#endregion
		
		#region ISectionClips  Members

		public ISectionClip FindFromId(int Id)
		{
			if (!this.mdictionary.ContainsKey(Id)) return null;
			return mdictionary[Id] as ISectionClip;
		}
		
		public ISectionClip GetItem(int index)
		{
			return (ISectionClip)this[index];
		}
		
		public bool FindItem(ISectionClip item)
		{
			return this.FindItem(item as vdSectionClip);
		}
		public bool IsSectionVisible(gPoint pt)
		{
			// A null matrix is passed for the object-to-world transform.
			return this.IsSectionVisible(pt,null);		
		}
		#endregion
		
		#region IItemTypeCollection Members

        [System.ComponentModel.Browsable(false)]
        public Type ItemType
        {
            get { return typeof(vdSectionClip); }
        }

        public void AddItem(object value)
		{
			this.Add(value);
		}
		
		#endregion
	}
}

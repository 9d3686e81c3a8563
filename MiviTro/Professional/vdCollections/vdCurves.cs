using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Generics;
using System.ComponentModel;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.Constants;
using MiviTro.DrawElements;

using GpcWrapper = MiviTro.Geometry.GpcWrapper;
namespace MiviTro.Professional.vdCollections
{
	/// <summary>
	/// A collection of <see cref="vdFigures.vdCurve">vdCurve</see> items.
	/// <para>vdCurves hold one or more curve entities that resolves a region and construct the regions closed boundary. An .VDML file format requirement is 
    /// to does not contain nested vdCurves. e.i curve container will never contain another curve container e.i. a closed vdCurves will never contain a spiral (open area) vdCurves. </para>
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter)),
    System.ComponentModel.Editor(typeof(vdCollectionDialogEditor), typeof(System.Drawing.Design.UITypeEditor)),
	GlobalizedCategory("Collections"),
	ComVisible(true),
	ClassInterface(ClassInterfaceType.None),
	ComDefaultInterface(typeof(IvdCurves)),
	Guid("1129EB9A-DDFF-487E-B331-3EAD366A79FF")
	]
	public sealed class vdCurves : vdBaseObject, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection,IvdDeleted, IvdCurves, IvdCollectionMove, ICompareHash, ICloneable
	{
        /// <summary>
        /// The clipping operation of this collection.
        /// </summary>
        private GpcWrapper.ClippingOperation operation = GpcWrapper.ClippingOperation.UNION;

        /// <summary>
        /// The number of curve depend figures (hatch boundary) contain by this collection. 
        /// </summary>
        private uint mNumCurveFigs = 0;

        /// <summary>
        /// Items are stored both in mdictionary, keyed by Id, and in mList, in order. Every add and
        /// remove path updates both, along with mNumCurveFigs.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, object> mdictionary = new System.Collections.Generic.Dictionary<int, object>();
        private vdArray<vdCurve> mList = new vdArray<vdCurve>();
		/// <summary>
		/// A deleted collection stays in its parent, but it is skipped when saving and by
		/// GetNotDeletedItems.
		/// </summary>
		private bool mDeleted;

		/// <summary>
        /// Gets the IsCurveDepend value.
		/// </summary>
        internal bool IsCurveDepend
        {
            get
            {
                return mNumCurveFigs != 0;
            }
        }
        /// <summary>
        /// Always return typeof(vdFigures.vdCurve). IitemTypeCollection implementation
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Type ItemType { get { return typeof(vdFigures.vdCurve); } }
		/// <summary>
		/// Gets or sets whether the object is deleted.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		 public bool Deleted{
			 get{
				 return mDeleted;
			 }
			 set{
				 // Setting the same value does nothing, so no history entry or modify event is
				 // produced.
				 if(mDeleted == value)return;
                 // The change can be vetoed by the before-modify handler. When it is, the flag
                 // stays as it was.
                 if (!this.RaiseOnBeforeModify("Deleted", value)) return;
                 AddHistory("Deleted", value);
				 mDeleted = value;
                 RaiseOnAfterModify("Deleted");
			 }
		 }
		/// <summary>
		/// Gets whether to delete the boundary of a solid face described by a vdPolyCurves collection. 
		/// </summary>
		[
		GlobalizedCategory("Misc"),
		GlobalizedDisplayName("Operation"),
		GlobalizedDescription("Get/Set the Clipping type for the vdCurves object."),
		ScriptSerialize(GpcWrapper.ClippingOperation.UNION)
		]
		public GpcWrapper.ClippingOperation Operation{
			get{
				return this.operation;
			}
			set{
				// No history entry or modify event is raised here, unlike with Deleted.
				this.operation = value;
			}
		}
        /// <summary>
        /// Retrieves all the possible members of the collection that are not deleted.
        /// </summary>
        /// <returns>An array that holds all the possible members of the collection that are not deleted.</returns>
        public System.Array GetNotDeletedItems()
        {
            int count = 0;
            foreach (vdCurve curve in this)
            {
                if (!curve.Deleted)
                {
                    count++;
                }
            }
            System.Array items = System.Array.CreateInstance(typeof(vdCurve), count);
            count = 0;
            foreach (vdCurve curve in this)
            {
                if (!curve.Deleted)
                {
                    items.SetValue(curve, count);
                    count++;
                }
            }
            return items;
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            base.SetDocument(document, isDocumentUnregister);
            foreach (vdCurve item in this)
            {
                item.SetDocument(document, isDocumentUnregister);
            }
            return true;
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public vdCurves()
            : base()
        {
        }
        /// <summary>
        /// Initializes a new instance of the vdCurves class containing the specified vdPrimaries objects.
        /// </summary>
        /// <param name="items">A array of vdPrimaries objects. </param>
        /// <example>
        /// <code lang="C#">
        /// vdCurve objLine1 = new vdLine(0, 0.4, objRes.COORD_UNIT);
        /// // ..set all the properties.. and then
        /// // outside points for Curve born
        /// vdCurve objLine2 = new vdLine(0, 0.4, objRes.COORD_UNIT);
        /// // ..set all the properties.. and then
        /// // inside points for Curve born
        /// vdCurves curve = new vdCurves(new vdCurve[2] { objLine1, objLine2 });
        /// // objCurve can be used now to add in the PolyCurves collection using vdView.ActiveLayOut.Entites.PolyCurves.AddItem(objCurve)
        /// </code>
        /// </example>
        public vdCurves(vdFigures.vdCurve[] items)
            : this()
        {
            foreach (vdCurve item in items)
            {
                this.AddItem(item);
            }
        }
        /// <summary>
        /// Gets the count of contained arrays
        /// </summary>
        /// <returns>The count of contained arrays</returns>
        public override string ToString()
        {
            return this.Count.ToString() + " Items";
        }
        /// <summary>Returns an enumerator that can iterate through a collection.</summary>
        /// <returns>An <see cref="System.Collections.IEnumerator">IEnumerator</see> that can be 
        /// used to iterate through a collection.</returns>
        /// <example>
        /// <code lang="C#">
        /// vdCurves Curves = new vdCurves();
        /// //...
        /// foreach (vdCurve cu in Curves)
        /// {
        /// }
        /// </code>
        /// </example>	
        public System.Collections.IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        /// <summary>
        /// Gets element at specified index.
        /// </summary>
        /// <value>The element at the specified index.</value>
        /// <param name="index">The zero-based index of the element to get. </param>
        /// <returns>The element at the specified index.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">system Exception <see cref="System.ArgumentOutOfRangeException"/> thrown if index is less than 0 or index is greater than or equal to <see cref="Count">Count</see></exception>
        public  vdCurve this[int index] { get { return mList[index]; } }

        /// <summary>
        /// Gets the number of elements actually contained in this instance. 
        /// </summary>
        /// <value>The number of elements actually contained in this instance.</value>
        [System.ComponentModel.Browsable(false)]
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }
        /// <summary>
        /// Gets a copy of the items of this collection.
        /// </summary>
        public vdCurve[] Items
        {
            get
            {
                vdCurve[] res = new vdCurve[Count];
                // A new array is returned, so reordering it does not affect the collection. The
                // curves inside it are the same objects.
                Array.Copy(this.mList.ArrayItems, 0, res, 0, this.Count);
                return res;

            }
        }
        /// <summary>
        /// Sets the owner of the object. Internal Function.
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            vdBaseObject newOwner = (owner == null) ? null : this;
            foreach (vdBaseObject item in this)
            {
                item.InternalSetOwner(newOwner);
            }
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the collection. </param>
        /// <returns>true if is found; otherwise, false.</returns>
        public bool FindItem(vdCurve item)
        {
            if (item == null)
                return false;
            return (mdictionary.ContainsKey(item.Id));
        }
        private bool InternalAddItem(vdCurve value, bool checkExist)
        {
            if (value == null)
                return false;
            if (checkExist)
            {
                if (this.FindItem(value))
                {
                    // A duplicate Id is reported and is not added.
                    DublicateItemInCollection.Execute(value, Document);
                    return false;
                }
            }
            if (Document != null && IsDocumentRegister)
            {
                if (!Document.RaiseOnAddItem(value)) return false;
            }
            // Dictionary.Add throws on a duplicate Id when checkExist is false.
            mdictionary.Add(value.Id, value);
            if (value.IsCurveDepend)
                mNumCurveFigs++;
            return mList.AddItem(value);
        }
        /// <summary>
        /// Adds a <see cref="vdFigures.vdCurve">vdCurve</see>.
        /// <para>From this point the vdCurve object become "Active", which means that is also a member of the database, and will be modified or added to
        /// database at the next vdView.ReGen(). If the object is already active and you only want to modify is properties from this point you need to 
        /// call <see cref="vdFigure.Update">vdFigure.Update()</see> to reflect those modification</para>
        /// </summary>
        /// <param name="value"></param>
        /// <example >
        /// <code lang="C#">
        ///  vdDocument Doc = new vdDocument();
        /// // make the documents database "Active" and the curves object passes through the RaiseOnAddition Event. 
        /// Doc.setDocumentHandle(GrViewControl.Doc.Handle);
        /// // a curves object
        ///	vdCurves vCurves = new vdCurves();
        ///	 
        ///	//... 
        ///	// adding a vdLine object to the curves (inside hole)
        ///	vdLine vLine = new vdLine();
        ///	vCurves.AddItem(vLine);
        /// </code>
        /// </example>
        public void AddItem(vdCurve value)
        {
            if (!InternalAddItem(value, true))
                return;
            value.InternalSetOwner(this);
            value.SetDocument(Document, !IsDocumentRegister);
            if (Document != null)
                value.AddHistoryEx("Deleted", true);//disable deleted
            if (Document != null && IsDocumentRegister)
                Document.RaiseOnAfterAddItem(value);

        }

        /// <summary>
        /// Adds an object to the end of the collection. 
        /// </summary>
        /// <param name="item">The value to add. The value can be null. </param>
        public void Add(object item)
        {
            AddItem(item as vdCurve);
        }
        /// <summary>
        /// Remove all the objects from the collection.
        /// </summary>
        public void RemoveAll()
        {
            if (mList == null)
                return;
            foreach (vdCurve item in this)
            {
                if (item.Owner == this)
                {
                    item.InternalSetOwner(null);
                    // Unlike in vdPolyCurves, the handles of owned curves are reset to 0 here.
                    item.Handle.InternalSetValue(0);
                }
            }
            mdictionary.Clear();
            mList.RemoveAll();
            mNumCurveFigs = 0;
        }
        /// <summary>
        /// Removes the first occurrence of a specific object from the System.Collections.Generic.List{T}.
        /// </summary>
        /// <param name="Object">The object to remove from the System.Collections.Generic.List{T}.</param>
        /// <returns>true if item is successfully removed; otherwise, false. This method also returns false if item was not found in the System.Collections.Generic.List{T}.</returns>
        /// <example >
        /// <code lang="C#">
        /// vdCurves curves = new vdCurves();
        /// //...
        /// curves.RemoveItem(curve);
        /// </code>
        /// </example>
        public bool RemoveItem(vdCurve Object)
        {
            if (!FindItem(Object))
                return false;
            mdictionary.Remove(Object.Id);
            if (Object.IsCurveDepend)
                mNumCurveFigs--;
            bool ret = mList.RemoveItem(Object);
            if (ret && Object.Owner == this)
                Object.InternalSetOwner(null);
            return ret;
        }

        /// <summary>
        /// Removes the  object at the specified <see paramref="Index">Index</see>.
        /// </summary>
        /// <param name="Index">The zero-based index of the item to remove.</param>
        /// <example >
        /// <code lang="C#">
        /// vdCurves curves = new vdCurves();
        /// //...
        /// curves.RemoveAt(0);
        /// </code>
        /// </example>
        public void RemoveAt(int Index)
        {
            if (!mList.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            // The item is read before removal so its Id and its curve-dependent state can be
            // unregistered.
            vdFigure item = this[Index];
            mdictionary.Remove(item.Id);
            if (item.IsCurveDepend)
                mNumCurveFigs--;
            if (item.Owner == this)
                item.InternalSetOwner(null);
            mList.RemoveAt(Index);
        }

        bool IvdCollectionMove.Move(int from,int to)
        {
            if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
                return false;
            vdCurve item = this[from];
            // The target index refers to positions after removal. For example, moving from 0 to 2
            // in [a,b,c] gives [b,c,a].
            this.mList.RemoveAt(from);
            this.mList.InsertAt(to, item);
            return true;
        }

        /// <summary>
        /// Moves the Object at a new point in the drawing order. 
        /// </summary>
        /// <param name="Object">The Object</param>
        /// <param name="ToBack">When non zero the Object change position toward the end of the collection else toward the start.</param>
        /// <example >
        /// <code lang="C#">	
        ///	vdDocument objDoc = new vdDocument();
        ///	objDoc.setDocumentHandle(GrViewControl.Doc.Handle,false);
        ///	
        ///	//Create a integer Array for saving the order sequence we are going to change
        ///	Int32[] objArr=new Int32[100];
        ///	int i;
        ///	for(i=0;i<100;i++)
        ///	{
        ///	vdCurves objCurves=objDoc.BaseObjects.PolyCurves[i];
        ///	objArr[i]=objDoc.Model.Entities.MsPolyCurves.getObjectRealPosition(objCurves); 
        ///	}
        ///	
        ///	//Now change the order 
        ///	for(int i=0;i<50;i++)
        ///	{
        ///	vdCurves objCurves=objDoc.BaseObjects.PolyCurves[i+50];
        ///	objDoc.Model.Entities.MsPolyCurves.ChangeOrder(objCurves,!objCurves.CompareOrder(objDoc.BaseObjects.PolyCurves[i]);
        ///	}	
        /// </code>	
        /// </example>
        public void ChangeOrder(vdCurve Object, bool ToBack)
        {
            ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : this.Count - 1, this);
            mList.ChangeOrder(Object, ToBack);
        }

        /// <summary>
        ///Converts array to a System.Collections.Generic.Dictionary{T,V}.
        ///<para>After Calling this function the MsPolyInterface used as a dictionary were the (object key, int value) represent a pair contained
        ///by the array. This functionality speed up dramatically the search of an item This function is obsolete!</para>
        /// </summary>
        public void MakeIndexDictionary()
        {
            mList.MakeIndexDictionary();
        }

        /// <summary>
        /// Deletes the System.Collections.Generic.List{T} that is used as search dictionary.
        /// </summary>
        public void ClearIndexDictionary()
        {
            mList.ClearIndexDictionary();
        }

        /// <summary>
        /// Exchanges the positions of two elements.
        /// </summary>
        /// <param name="Object1">The first Object to swap.</param>
        /// <param name="Object2">The second Object to swap.</param>
        /// <returns>true if the elements are successfully swaped; otherwise, false. This method also returns false if the two elements was not found in the vdCurves.</returns>
        public bool swap(vdCurve Object1, vdCurve Object2)
        {
            return mList.Swap(Object1, Object2);
        }
        /// <summary>
        /// Inserts an element into the vdCurves at the specified index.
        /// </summary>
        /// <param name="Index">The zero-based index at which Object should be inserted.</param>
        /// <param name="Object">The object to insert.</param>
        public void InsertAt(int Index, vdCurve Object)
        {
            if (!mList.IsValidInsertIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            if (FindItem(Object))
                return;
            mdictionary.Add(Object.Id, Object);
            if (Object.IsCurveDepend)
                mNumCurveFigs++;
            mList.InsertAt(Index, Object);
            if (this.Owner != null)
                Object.InternalSetOwner(this);
            Object.SetDocument(Document, !IsDocumentRegister);
        }

        public void Update()
        {
            foreach (vdCurve curve in this)
            {
                curve.Update();
            }
        }

        /// <summary>
        /// Implementation of <see cref="vdSerializable">vdSerializable</see>.
        /// </summary>
        /// <param name="serializer"></param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // The operation is written before the items. On load it is handled by name, not by
            // position.
            serializer.Serialize(this.operation, "operation");
            int count = 0;
            foreach (vdCurve v in this)
            {
                if (!v.Deleted)
                    count++;
            }
            serializer.Serialize(count, "_Count");
            foreach (vdCurve v in this)
            {
                if (!v.Deleted)
                    serializer.Serialize(v, "_Item");
            }
        }
        /// <summary>
        /// Implementation of <see cref="vdSerializable">vdSerializable</see>.
        /// </summary>
        /// <param name="deserializer"></param>
        /// <param name="fieldname"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "operation")
            {
                operation = (GpcWrapper.ClippingOperation)value;
                return true;
            }
            if (fieldname == "_Item")
            {
                if (value != null)
                {
                    // A proxy figure is expanded into its drawable figures. Any figure that is not
                    // a vdCurve becomes null and is ignored by AddItem.
                    if (value is vdPrimaries.vdProxyFigure)
                    {
                        foreach(vdFigure fig in ((vdProxyFigure)value).DrawEntities)
                            this.AddItem(fig as vdCurve);
                    }
                    else
                        this.AddItem(value as vdCurve);
                    return true;
                }
            }
            return mList.DeSerialize(deserializer, fieldname, value);
        }

        internal bool IsHatchValid(double equality)
        {
            // An empty collection never forms a boundary.
            if (this.Count == 0)
                return false;
            gPoint fnPoint = this[0].getStartPoint();
            gPoint lnPoint = this[this.Count - 1].getEndPoint();
            // The start of the first curve must meet the end of the last curve, closing the loop.
            if (!fnPoint.AreEqual(lnPoint, equality)) return false;
            if (Globals.AreEqualLength(this[0].Length(), 0.0)) return false;
            gPoint tpt = this[0].getStartPoint();
            gPoint tpt1 = this[0].getEndPoint();
            for (int i = 1; i < Count; i++)
            {
                if (Globals.AreEqualLength(this[i].Length(), 0.0)) return false;
                gPoint ppt = this[i].getStartPoint();
                gPoint ppt1 = this[i].getEndPoint();
                // Each curve must start where the previous one ended, so curves in reverse
                // direction fail. For this reason the four-way test that follows never rejects
                // anything on its own.
                if (!tpt1.AreEqual(ppt, equality)) return false;
                // connected only by points
                if (!tpt1.AreEqual(ppt, equality) &&
                    !tpt.AreEqual(ppt, equality) &&
                    !tpt1.AreEqual(ppt1, equality) &&
                    !tpt.AreEqual(ppt1, equality)) return false;
                // The chain is walked pairwise, so each curve is compared only with the one before
                // it.
                tpt = ppt;
                tpt1 = ppt1;
            }
            return true;
        }

        public bool Validate()
        {
            // Zero or one curve is left unchanged and is reported as valid.
            if (Count < 2)
                return true;
            if (Count > grHatch.TotalCountourSegments)
                return false;
            vdSelection EntityList = new vdSelection();
            foreach (vdCurve figure in this)
            {
                // Only lines, arcs and non-spline polylines can be joined. Any other curve leaves
                // the collection unchanged.
                if (!((figure is vdLine) || (figure is vdArc) || (figure is vdPolyline)))
                    return false;
                if ((figure is vdPolyline) && ((vdPolyline)figure).SPlineFlag != 0)
                    return false;
                EntityList.AddItem((vdFigure)figure, false, vdSelection.AddItemCheck.Nochecking);
            }
            if (EntityList.Count == 0)
                return false;
            vdPolyline newPl = new vdPolyline();
            double equality = 1e-5;
            //when we check on hatch we allways use 1e-5 as global equality
            double linearEquality = Globals.DefaultLinearEquality;
            double pointEquality = Globals.DefaultPointEquality;
            Globals.DefaultLinearEquality = 1e-5;
            Globals.DefaultPointEquality = 1e-5;
            vdEntities withUnion = null;
            // The tolerances are restored even if JoinEntities throws.
            try
            {
                withUnion = newPl.JoinEntities(EntityList, equality, true, false);
            }
            finally
            {
                //reset
                Globals.DefaultLinearEquality = linearEquality;
                Globals.DefaultPointEquality = pointEquality;
            }
            // The collection is replaced only when every piece joined into the single polyline. A
            // partial join leaves it unchanged.
            if (withUnion != null && withUnion.Count == EntityList.Count)
            {
                newPl.Flag = VdConstPlineFlag.PlFlagCLOSE;
                // A duplicated closing vertex is dropped, because the close flag already connects
                // the last vertex back to the first.
                if (newPl.VertexList.IsClosed(1e-5))
                    newPl.VertexList.RemoveAt(newPl.VertexList.Count - 1);
                // RemoveAll also resets the handles of the old pieces before the merged polyline
                // takes their place.
                this.RemoveAll();
                this.AddItem(newPl);
                return true;
            }
            return false;
        }

        #region IvdObjectCollection Members

        /// <summary>
        /// Removes the first occurrence of a specific object from the IList.
        /// </summary>
        /// <param name="item">The object to remove from the IList.</param>
        /// <returns>true if item is successfully removed; otherwise, false. This method also returns false if item was not found in the IList.</returns>
        /// <example >
        /// <code lang="C#">
        /// vdFigures.vdLine line = entities.MsVdCurves.Item(0); 
        /// Object[] ob=new Object[1];
        /// ob[0]=line;
        /// entities.MsVdCurves.RemoveItem(ob);	
        /// </code>
        /// </example>
        public bool RemoveItem(object item)
        {
            return RemoveItem(item as vdCurve);
        }

        /// <summary>
        /// Adds a vdCurve item to the vdCurves.
        /// </summary>
        /// <param name="value"></param>
        public void AddItem(object value)
        {
            AddItem(value as vdCurve);
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the collection. </param>
        /// <returns>true if is found; otherwise, false.</returns>
        /// <example >
        /// <code lang="C#">
        /// vdFigures.vdCurve line = new vdLine();
        /// if (vdCurves.findType(curve))
        /// {
        ///	// .. do something.. 
        /// }
        /// </code>
        /// </example>
        public bool FindItem(object item)
        {
            return FindItem(item as vdCurve);
        }

        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }

        /// <summary>
        /// Gets the position of an item in this collection as it is in the database.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdCurve);
        }
        public void InsertAt(int index, object item)
        {
            this.InsertAt(index, item as vdCurve);
        }

        #endregion
        #region ICloneable Members
        /// <summary>
        /// Retruns a deep copy of the instance.
        ///<para>The Curves's figures Clone method will be called. If the Figures has sets to <see cref="vdDocument">vdDocument</see>
        ///<para>The new cloned figures does not belong to the same database. </para>
        ///<para> Use <see cref="vdCurves.Clone">Clone</see> to declare this object(cloned figures) to belong to the same database. </para>
        ///</para>
        /// </summary>
        /// <returns></returns>
        public vdCurves Clone()
        {
            vdCurves newCurves = new vdCurves();
            newCurves.SetUnRegisterDocument(this.Document);
            foreach (vdCurve srcItem in this)
            {
                // Curves are cloned against the source document, and the clone collection is
                // attached to it without registering.
                newCurves.AddItem(srcItem.Clone(this.Document));
            }
            return newCurves;
        }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (obj == this)
                return true;
            vdCurves Curves = obj as vdCurves;
            if (Curves == null)
                return false;
            // Equality is decided by the compare hash. Two collections whose hash is 0, for
            // example because they are over the limit, compare as equal.
            return Curves.GetCompareHashCode() == this.GetCompareHashCode();
        }
        #endregion
        #region ICompareHash Members
        public int GetCompareHashCode()
        {
            if (Globals.CompareCollectionLimit > 0 && this.Count > Globals.CompareCollectionLimit)
                return 0;
            int hash = 17;
            for (int i = 0; i < Count; i++)
            {
                int thash = this[i].GetCompareHash();
                if (thash == 0)
                    return 0;
                // Hash values combine as hash*31+item, and order matters. For example, curve
                // hashes 1 then 2 give (17*31+1)*31+2 = 16370.
                hash = hash * 31 + thash;
            }
            return hash;
        }
        public override int GetHashCode()
        {
            // This uses the base hash, not the compare hash, so equal collections may have
            // different hash codes.
            return base.GetHashCode();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}

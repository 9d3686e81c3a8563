using System;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Generics;
using System.ComponentModel;
using System.Drawing;
using MiviTro.Professional.vdObjects;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.Exceptions;
using MiviTro.Professional.Constants;
using MiviTro.DrawElements;


using GpcWrapper = MiviTro.Geometry.GpcWrapper;
namespace MiviTro.Professional.vdCollections
{
	/// <summary>
	/// A collection of <see cref="vdCurves">vdCurves</see> items.
	/// <para>vdPolyCurves holds curve entities (vdCurves) which define polygon regions and the nested curves (holes) inside then. </para>
	/// </summary>
	[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter)),
    System.ComponentModel.Editor(typeof(vdCollectionDialogEditor), typeof(System.Drawing.Design.UITypeEditor)),
	GlobalizedCategory("Collections"),
	ComVisible(true),
	ClassInterface(ClassInterfaceType.None),
	ComDefaultInterface(typeof(IvdPolyCurves)),
	Guid("A48343C9-5CE1-4CD6-80F1-5720FDBF4C3F")
	]
	public sealed class vdPolyCurves : vdBaseObject, System.Collections.IEnumerable, IvdObjectCollection, IvdObjectCollectionAddItem, IItemTypeCollection, IvdPolyCurves, IvdCollectionMove, ICompareHash
	{
        /// <summary>
        /// The number of curve depend figures (hatch boundary) contain by this collection. 
        /// </summary>
        private uint mNumCurveFigs = 0;
        //like curve
        private System.Collections.Generic.Dictionary<int, object> mdictionary = new System.Collections.Generic.Dictionary<int, object>();
        /// <summary>
        /// Items are kept in list order for drawing and saving, while mdictionary holds the same
        /// items keyed by Id so that FindItem avoids a linear scan. Every add and remove path
        /// updates both structures together, along with mNumCurveFigs.
        /// </summary>
        private vdArray<vdCurves> mList = new vdArray<vdCurves>();

        /// <summary>
        /// Gets the IsCurveDepend value. 
        /// </summary>
        internal bool IsCurveDepend
        {
            get
            {
                // This is nonzero while at least one member reports IsCurveDepend. The count goes
                // up on add and insert and down on remove, so it stays correct only if members do
                // not change IsCurveDepend while they are in the collection.
                return mNumCurveFigs != 0;
            }
        }
        /// <summary>
        /// Always return typeof(vdCurves). IitemTypeCollection implementation
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public  Type ItemType { get { return typeof(vdCurves); } }
        /// <summary>
        /// Determines if the set of curves equvalent to more complex clipping operation than that of <see cref="GpcWrapper.ClippingOperation.UNION">UNION</see>, e.g. DIFFERENCE.
        /// When true the <see cref="GpcWrapper.ClippingOperation"/> is not exported by the Saver. 
        /// </summary>
        /// <returns></returns>
        public bool IsComplexOperation()
        {
            // A single collection holding a single curve is one plain outline, so it is never
            // treated as complex, even if it would fail the hatch check.
            if (Count == 1 && this[0].Count == 1)
                return false;
            // With two or more collections, any operation other than UNION makes the set complex.
            // A single collection skips this check and is judged only by its boundary validity.
            if (Count > 1)
            {
                foreach (vdCurves Curves in this)
                {
                    if (Curves.Operation != GpcWrapper.ClippingOperation.UNION)
                        return true;
                }
            }
            // An invalid boundary counts as complex as well. This also applies to an empty
            // collection, because vdCurves.IsHatchValid rejects zero items.
            return !IsHatchValid();
        }
        /// <summary>
        /// Retrieves all the possible members of the collection that are not deleted.
        /// </summary>
        /// <returns>An array that holds all the possible members of the collection that are not deleted.</returns>
        public System.Array GetNotDeletedItems()
        {
            // Two passes are made, one to count and one to fill, so the array is sized exactly.
            // The deleted state must not change between the passes.
            int count=0;
            foreach (vdCurves curve in this)
            {
                if (!curve.Deleted)
                {
                    count++;
                }
            }
            System.Array items = System.Array.CreateInstance(typeof(vdCurves), count);
            count = 0;
            foreach (vdCurves curve in this)
            {
                if (!curve.Deleted)
                {
                    items.SetValue(curve, count);
                    count++;
                }
            }
            return items;
        }

        /// <summary>
        /// Gets the count of contained arrays
        /// </summary>
        /// <returns>The count of contained arrays</returns>
        public override string ToString()
        {
            return this.Count.ToString() + " Items";
        }
        internal override bool SetDocument(vdDocument document, bool isDocumentUnregister)
        {
            // The document is pushed down to every member so the whole tree shares the same
            // registration state.
            base.SetDocument(document, isDocumentUnregister);
            foreach (vdCurves item in this)
            {
                item.SetDocument(document, isDocumentUnregister);
            }
            return true;
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public vdPolyCurves()
            : base()
        {
        }
        /// <summary>
        /// Initializes a new instance of the vdPolyCurves class containing the specified vdCurves objects.
        /// </summary>
        /// <param name="items">A array of vdCurves objects. </param>
        public vdPolyCurves(vdCurves[] items)
            : this()
        {
            foreach (vdCurves item in items)
            {
                // Items go through AddItem, so null entries and duplicate Ids are skipped here as
                // they are on any other add.
                this.AddItem(item);
            }
        }
        /// <summary>Returns an enumerator that can iterate through a collection.</summary>
        /// <returns>An <see cref="System.Collections.IEnumerator">IEnumerator</see> that can be 
        /// used to iterate through a collection.</returns>
        /// <example>
        /// <code lang="C#">
        /// vdCurve Curve = new vdCurve();
        /// //...
        /// foreach (gPoint Point in Curve)
        /// {
        ///	    Console.WriteLine(Point.ToString());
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
        public vdCurves this[int index] { get { return mList[index]; } }
        /// <summary>
        /// Gets the number of elements actually contained in this instance. 
        /// </summary>
        /// <value>The number of elements actually contained in this instance.</value>
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }

        /// <summary>
        /// Sets the owner of the object. Internal Function.
        /// </summary>
        /// <param name="owner"></param>
        public override void InternalSetOwner(vdBaseObject owner)
        {
            base.InternalSetOwner(owner);
            // Members are owned by this collection rather than by the outer owner. Passing null
            // detaches all members along with the collection.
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
        public bool FindItem(vdCurves item)
        {
            if (item == null)
                return false;
            // Membership is decided by Id, not by reference, so two different objects with the
            // same Id count as the same item.
            return (mdictionary.ContainsKey(item.Id));
        }
        private bool InternalAddItem(vdCurves value, bool checkExist)
        {
            if (value == null)
                return false;
            if (checkExist)
            {
                if (this.FindItem(value))
                {
                    // A duplicate is reported through DublicateItemInCollection and is not added.
                    DublicateItemInCollection.Execute(value, Document);
                    return false;
                }
            }
            if (Document != null && IsDocumentRegister)
            {
                // A registered document may veto the add. In that case nothing is stored and the
                // counter does not change.
                if (!Document.RaiseOnAddItem(value)) return false;
            }
            // Dictionary.Add throws on a duplicate key. When checkExist is false, the caller must
            // guarantee the Id is new.
            mdictionary.Add(value.Id, value);
            if (value.IsCurveDepend)
                mNumCurveFigs++;
            // The dictionary and the counter have already been updated at this point. If
            // mList.AddItem returns false, the three structures no longer agree.
            return mList.AddItem(value);
        }
        /// <summary>
        /// Adds a <see cref="vdCurves">vdCurves</see>.
        /// <para>From this point the vdCurves object become "Active", which means that is also a member of the database, and will be modified or added to
        /// database at the next vdView.ReGen(). If the object is already active and you only want to modify is properties from this point you need to 
        /// call <see cref="vdFigure.Update">vdFigure.Update()</see> to reflect those modification</para>
        /// </summary>
        /// <param name="value"></param>
        /// <example >
        /// <code lang="C#">
        ///	vdDocument Doc = new vdDocument();
        ///	// make the documents database "Active" and the polycurves object passes through the RaiseOnAddition Event. 
        ///	Doc.setDocumentHandle(GrViewControl.Doc.Handle);
        ///	// a polycurves object
		///	vdPolyCurves polyCurves = new vdPolyCurves();
        ///	
        ///	//... 
        ///	// adding a curve item to polycurves
        ///	vdCurve vCurve = new vdCurve();
        ///	polyCurves.AddItem(vCurve);
        /// </code>
        /// </example>
        public void AddItem(vdCurves value)
        {
            if (!InternalAddItem(value, true))
                return;
            // Owner and document are set only after a successful add, so a vetoed or duplicate
            // item keeps its previous owner.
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
            // A value that is not a vdCurves becomes null and is silently ignored.
            AddItem(item as vdCurves);
        }
        /// <summary>
        /// Remove all the objects from the collection.
        /// </summary>
        public void RemoveAll()
        {
            if (mList == null)
                return;
            foreach (vdCurves item in this)
            {
                // An item is only detached if this collection owns it, so items re-parented
                // elsewhere keep their new owner.
                if (item.Owner == this)
                    item.InternalSetOwner(null);
            }
            mdictionary.Clear();
            mList.RemoveAll();
            // The counter is reset along with the list, because every member is gone.
            mNumCurveFigs = 0;
        }
        /// <summary>
        /// Removes the first occurrence of a specific object from the System.Collections.Generic.List{T}.
        /// </summary>
        /// <param name="Object">The object to remove from the System.Collections.Generic.List{T}.</param>
        /// <returns>true if item is successfully removed; otherwise, false. This method also returns false if item was not found in the System.Collections.Generic.List{T}.</returns>
        /// <example >
        ///	<code lang="C#">
        ///		vdDocument Doc = new vdDocument();
        ///		// make the documents database "Active" and the polycurves object passes through the RaiseOnAddition Event. 
        ///		Doc.setDocumentHandle(GrViewControl.Doc.Handle);
        ///	
        ///		// a polycurves object
        ///		vdPolyCurves polyCurves = new vdPolyCurves();
        ///	
        ///		// adding a curve item to polycurves
        ///		vdCurve vCurve = new vdCurve();
        ///		polyCurves.AddItem(vCurve);
        ///	 
        ///		// and now the we want to remove it 
        ///		polyCurves.RemoveItem(vCurve);
        ///	</code>
        /// </example>
        public bool RemoveItem(vdCurves Object)
        {
            if (!FindItem(Object))
                return false;
            mdictionary.Remove(Object.Id);
            if (Object.IsCurveDepend)
                mNumCurveFigs--;
            // Ownership is cleared only when the list actually removed the item.
            bool ret = mList.RemoveItem(Object);
            if (ret && Object.Owner == this)
                Object.InternalSetOwner(null);
            return ret;
        }

        /// <summary>
        /// Removes the  object at the specified <see paramref="Index">Index</see>.
        /// </summary>
        /// <param name="Index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int Index)
        {
            // The index is checked before anything is changed, so an out-of-range index leaves the
            // dictionary and the counter untouched.
            if (!mList.IsValidRemoveIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index >= this._size))");
            vdCurves item = this[Index];
            mdictionary.Remove(item.Id);
            if (item.IsCurveDepend)
                mNumCurveFigs--;
            if (item.Owner == this)
                item.InternalSetOwner(null);
            mList.RemoveAt(Index);
        }

        /// <summary>
        /// Moving only reorders mList. The dictionary and the counter do not depend on order.
        /// </summary>
        bool IvdCollectionMove.Move(int from, int to)
        {
            if (!mList.IsValidIndex(from) || !mList.IsValidIndex(to))
                return false;
            vdCurves item = this[from];
            // Removing first means the target index refers to positions after removal. For
            // example, moving from 0 to 2 in [a,b,c] gives [b,c,a].
            this.mList.RemoveAt(from);
            this.mList.InsertAt(to, item);
            return true;
        }

        /// <summary>
        /// Moves the Object at a new point in  drawing order. 
        /// </summary>
        /// <param name="Object">The Object</param>
        /// <param name="ToBack">When non zero the Object change position toward the end of the collection else toward the start.</param>
        /// <example >
        ///	<code lang="C#">
        ///		vdDocument objDoc = new vdDocument();
        ///		objDoc.setDocumentHandle(GrViewControl.Doc.Handle,false);
        ///		
        ///		//Create a integer Array for saving the order sequence we are going to change
        ///		Int32[] objArr=new Int32[100];
        ///		int i;
        ///		for(i=0;i<100;i++)
        ///		{
        ///			vdCurves objCurves=objDoc.BaseObjects.PolyCurves[i];
        ///			objArr[i]=objDoc.Model.Entities.MsPolyCurves.getObjectRealPosition(objCurves); 
        ///		}
        ///		
        ///		//Now change the order 
        ///		for(int i=0;i<50;i++)
        ///		{
        ///			vdCurves objCurves=objDoc.BaseObjects.PolyCurves[i+50];
        ///			objDoc.Model.Entities.MsPolyCurves.ChangeOrder(objCurves,!objCurves.CompareOrder(objDoc.BaseObjects.PolyCurves[i]);
        ///		}	
        ///		
        ///	</code>	
        /// </example>
        public void ChangeOrder(vdCurves Object, bool ToBack)
        {
            // The position is recorded for undo before the order changes.
            ObjectPosition.AddObjectPositionHistory(Object, ToBack ? 0 : this.Count - 1, this);
            mList.ChangeOrder(Object, ToBack);
        }

        /// <summary>
        ///Converts array to a System.Collections.Generic.Dictionary{T,V}.
        ///<para>After Calling this function the MsPolyCurves used as a dictionary were the (object key, int value) represent a pair contained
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
        /// <returns>true if the elements are successfully swaped; otherwise, false. This method also returns false if the two elements was not found in the vdPolyCurves.</returns>
        public bool swap(vdCurves Object1, vdCurves Object2)
        {
            return mList.Swap(Object1, Object2);
        }
        /// <summary>
        /// Inserts an element into the vdPolyCurves at the specified index.
        /// </summary>
        /// <param name="Index">The zero-based index at which Object should be inserted.</param>
        /// <param name="Object">The object to insert.</param>
        public void InsertAt(int Index, vdCurves Object)
        {
            // Unlike AddItem, this path bypasses the duplicate report and the document add events.
            if (!mList.IsValidInsertIndex(Index))
                throw new ArgumentOutOfRangeException("vdArray:((index < 0) || (index > this._size))");
            if (FindItem(Object))
                return;
            mdictionary.Add(Object.Id, Object);
            if (Object.IsCurveDepend)
                mNumCurveFigs++;
            mList.InsertAt(Index, Object);
            // Ownership is only assigned when this collection is itself owned, which differs from
            // AddItem, where it is always assigned.
            if (this.Owner != null)
                Object.InternalSetOwner(this);
            Object.SetDocument(Document, !IsDocumentRegister);
        }
        /// <summary>
        /// Implementation of <see cref="vdSerializable">vdSerializable</see>.
        /// </summary>
        /// <param name="serializer"></param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            // Only non-deleted items are written. _Count is the number of those items, not Count,
            // so that a reader can pre-size its storage.
            int count = 0;
            foreach (vdCurves v in this)
            {
                if (!v.Deleted)
                    count++;
            }
            serializer.Serialize(count, "_Count");
            foreach (vdCurves v in this)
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
            if (fieldname == "_Item")
            {
                if (value != null)
                {
                    // Loaded items go through AddItem, so duplicates by Id are dropped while
                    // loading.
                    this.AddItem((vdCurves)value);
                    return true;
                }
            }
            // Fields this class does not handle are passed on to the list.
            return mList.DeSerialize(deserializer, fieldname, value);
        }

        #region IvdObjectCollection Members

        /// <summary>
        /// Removes the specified item from the collection.
        /// </summary>
        /// <param name="item">The object to remove from the collection.</param>
        /// <returns>true if item is successfully removed; otherwise, false. This method also returns false if 
        /// item was not found in the vdPolyCurves.</returns>
        public bool RemoveItem(object item)
        {
            return RemoveItem(item as vdCurves);
        }

        /// <summary>
        /// Adds a vdCurves item to the vdPolyCurves.
        /// </summary>
        /// <param name="value"></param>
        public void AddItem(object value)
        {
            AddItem(value as vdCurves);
        }

        /// <summary>
        /// Determines whether the collection contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the collection. </param>
        /// <returns>true if is found; otherwise, false.</returns>
        public bool FindItem(object item)
        {
            return FindItem(item as vdCurves);
        }

        object IvdObjectCollection.Item(int Index)
        {
            return this[Index];
        }

        public int GetObjectRealPosition(object item)
        {
            return mList.GetObjectRealPosition(item as vdCurves);
        }
        public void InsertAt(int index, object item)
        {
            this.InsertAt(index, item as vdCurves);
        }

        #endregion



        /// <summary>
        /// Gets if all the curves that define this muptiple polyline entity resolve a valid hatch boundary. 
        /// </summary>
        /// <returns>True if all the curves that define this muptiple polyline entity resolve a valid hatch boundary.</returns>
        /// <example >
        /// <code lang="C#">
        ///vdPolyCurves polyCurve = new vdPolyCurve(); 
        ///if(!polyCurve.IsHatchValid())
        ///   Util.ShowMessage("Object is not a valid hatch object"); 
        /// </code>
        /// </example>
        public bool IsHatchValid()
        {
            double inequality = 1e-5;
            return IsHatchValid(inequality);
        }
        private bool IsHatchValid(double equality)
        {
            // The global tolerances are forced to 1e-5 for the duration of the check. The finally
            // block restores them even when the method returns early from inside the loop.
            double linearEquality = Globals.DefaultLinearEquality;
            double pointEquality = Globals.DefaultPointEquality;
            //when we check on hatch we allways use 1e-5 as global equality
            Globals.DefaultLinearEquality = 1e-5;
            Globals.DefaultPointEquality = 1e-5;
            try
            {
                foreach (vdCurves curves in this)
                {
                    if (!curves.IsHatchValid(equality))
                        return false;
                }
                return true;
            }
            finally
            {
                //reset
                Globals.DefaultLinearEquality = linearEquality;
                Globals.DefaultPointEquality = pointEquality;
            }
        }
        /// <summary>
        /// Change all the curves that define the boundary of this polycurves to resolve a valid hatch boundary.
        /// </summary>
        /// <example>
        /// <code lang="C#">
        ///vdPolyCurves polyCurve = new vdPolyCurves(); 
        ///if(!polyCurve.IsHatchValid())
        ///   Util.ShowMessage("Object is not a valid hatch object"); 
        ///polyCurve.MakeHatchValid();
        /// </code>
        /// </example>
        public void MakeHatchValid()
        {
            // Oversized inputs are left untouched. The same limit applies to each inner collection
            // further down.
            if (Count > grHatch.TotalCountourSegments)
                return;
            double equality = 1e-5;
            double linearEquality = Globals.DefaultLinearEquality;
            double pointEquality = Globals.DefaultPointEquality;
            //when we check on hatch we allways use 1e-5 as global equality
            Globals.DefaultLinearEquality = 1e-5;
            Globals.DefaultPointEquality = 1e-5;
            try
            {
                //make shure that our constraints is still valid.
                bool isLineRet = true;
                vdSelection EntityList = new vdSelection();
                vdPolyCurves BadCurvesEnts = new vdPolyCurves();
                foreach (vdCurves curves in this)
                {
                    // This early return happens before any change is made. The finally block still
                    // restores the tolerances.
                    if (curves.Count > grHatch.TotalCountourSegments)
                        return;
                    // Validate may already merge a collection into one closed polyline, so some
                    // collections pass without any repair.
                    curves.Validate();
                    if (!curves.IsHatchValid(equality))
                    {
                        foreach (vdCurve curveCopnt in curves)
                        {
                            // Zero-length pieces are dropped, because they cannot join into a
                            // boundary.
                            if (!Globals.AreEqualLength(curveCopnt.Length(), 0.0))
                            {
                                EntityList.AddItem((vdFigure)curveCopnt, false, vdSelection.AddItemCheck.Nochecking);
                                // A single non-line piece switches the whole repair to the general
                                // join path.
                                if (!(curveCopnt is vdLine))
                                    isLineRet = false;
                            }
                        }
                        BadCurvesEnts.AddItem(curves);
                    }
                }
                if (EntityList.Count != 0)
                {
                    // The bad collections are removed only after the loop over this collection has
                    // finished. Removing them during that loop would change the list being
                    // enumerated.
                    foreach (vdCurves Obj in BadCurvesEnts)
                    {
                        RemoveItem(Obj);
                    }
                    if (isLineRet)
                    {
                        linesegments joinedParts = new linesegments();
                        foreach (vdLine line in EntityList)
                        {
                            // AddUnique merges segments that match within the tolerance, so
                            // overlapping duplicate edges do not break the chaining.
                            joinedParts.AddUnique(new linesegment(line.StartPoint, line.EndPoint),equality);
                        }
                        vdArray<gPoints> JoinedCurves = joinedParts.getJoinCurves(equality);
                        foreach (gPoints curvePoints in JoinedCurves)
                        {
                            // Vertices that coincide after joining are removed so that the
                            // polyline has no zero-length edges.
                            curvePoints.RemoveEqualPoints();
                            vdPolyline newPL = new vdPolyline();
                            newPL.VertexList = new Vertexes(curvePoints);
                            vdCurves newCurves = new vdCurves();
                            // The container is added before the polyline, so the polyline picks up
                            // this collection's document through vdCurves.AddItem.
                            AddItem(newCurves);
                            newCurves.AddItem(newPL);
                        }
                    }
                    else
                    {
                        // Each pass builds one polyline from the pieces it can join and then
                        // removes those pieces. The loop stops when a pass joins nothing.
                        vdEntities zOut = new vdEntities();
                        do
                        {
                            vdPolyline newPline = new vdPolyline();
                            zOut = newPline.JoinEntities(EntityList, equality,true,false);
                            if(zOut.Count==0)
                                break;
                            newPline.VertexList.RemoveEqualPoints();
                            // Each joined chain is forced closed, even when its ends did not meet.
                            newPline.VertexList.makeClosed();
                            vdCurves newCurves = new vdCurves();
                            AddItem(newCurves);
                            newCurves.AddItem(newPline);
                            foreach (vdFigure fig in zOut)
                            {
                                EntityList.RemoveItem(fig);
                            }
                        }
                        while (zOut.Count > 0);
                        //the rest unoned figures
                        foreach(vdFigure fig in EntityList)
                        {
                            vdCurve Curve=fig as vdCurve;
                            if(Curve!=null)
                            {
                                vdCurves newCurves = new vdCurves();
                                AddItem(newCurves);
                                newCurves.AddItem(Curve);
                            }
                        }
                    }
                }
            }
            finally
            {
                //reset
                Globals.DefaultLinearEquality = linearEquality;
                Globals.DefaultPointEquality = pointEquality;
            }
        }

        /// <summary>
        /// Deep copy of the instance. I entities has set to register the new entity will also register.
        /// </summary>
        /// <returns></returns>
        public vdPolyCurves Clone()
        {
            vdPolyCurves newCurves = new vdPolyCurves();
            // The copy is attached to the same document without registering it, so the clone does
            // not raise add events.
            newCurves.SetUnRegisterDocument(this.Document);
            foreach (vdCurves srcItem in this)
            {
                newCurves.AddItem(srcItem.Clone());
            }
            return newCurves;
        }
        #region ICompareHash Members
        public int GetCompareHashCode()
        {
            // A zero hash means "not comparable", for example when the collection is over the
            // limit or a member cannot be hashed. The loop stops as soon as a member returns zero.
            if (Globals.CompareCollectionLimit > 0 && this.Count > Globals.CompareCollectionLimit)
                return 0;
            int hash = 17;
            for (int i = 0; i < Count; i++)
            {
                int thash = this[i].GetCompareHashCode();
                if (thash == 0)
                    return 0;
                // Hash values combine as hash*31+item, and the order of items matters. For
                // example, member hashes 1 then 2 give (17*31+1)*31+2 = 16370.
                hash = hash * 31 + thash;
            }
            return hash;
        }
        #endregion


    }
}

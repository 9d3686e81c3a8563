using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// Defines a collection object that stores vdMultilineStyleElement type objects. The 
	/// vdMultilineStyleElements object is a collection type object. The vdMultilineStyleElements 
	/// provides the container methods for using the objects of vdMultilineStyleElement, such as 
	/// enumerator and enumerator properties. 
	/// <br>The vdMultilineStyleElements is a provided property of the vdMultilineStyle class.</br>
	/// </summary>
	[TypeConverterAttribute, 
	ComVisible(true),
	ClassInterface(ClassInterfaceType.None), 
	ComDefaultInterface(typeof(IvdMultilineStyleElements)), 
	Guid("2BE04C49-1860-4bcb-B571-991E9BBCB78A")]
	[Editor(typeof(Generics.vdCollectionDialogEditor),typeof(System.Drawing.Design.UITypeEditor))]
	public class vdMultilineStyleElements : vdObjects.vdBaseObject ,IvdMultilineStyleElements, IEnumerable
	{
		private Generics.vdArray <vdMultilineStyleElement> marr= new Generics.vdArray <vdMultilineStyleElement>();

		/// <summary>
		/// Default Constructor
		/// </summary>
		public vdMultilineStyleElements()
		{
			// Replaces the array made by the field initializer.
			marr=new Generics.vdArray <vdMultilineStyleElement>();
		}

		/// <summary>
		/// Constructor with capacity to define the initial size of vdObjects in the collection. Does not actually allocate 
		/// the memory for the collection.
		/// </summary>
		/// <param name="capacity">An int value with the initial size of the collection.</param>
		public vdMultilineStyleElements(int capacity)
		{
			marr=new Generics.vdArray<vdMultilineStyleElement>(capacity);
		}

		/// <summary>
		/// The number of elements in the vdMultilineStyleElements collection.
		/// </summary>
		public int Count
		{
			get{return marr.Count;}
		}

		/// <summary>
		/// Returns the selected vdMultilineStyleElement of the collection.
		/// </summary>
		public vdMultilineStyleElement this[int index] 
		{
			get{return marr[index];}
			set{marr[index]=value;}
		}
		/// <summary>
		/// To overload the on screen representation
		/// </summary>
		public override string ToString()
		{
			return Count.ToString()+" Items";
		}


		/// <summary>
		/// Add a vdMultilineStyleElement into the arrays
		/// </summary>
		/// <param name="value">vdMultilineStyleElement object to be added.</param>
		public void Add(vdMultilineStyleElement value)
		{
			// Each add re-sorts, so indexes do not follow insertion order and an index read before
			// an add can point elsewhere afterwards.
			marr.AddItem(value);
			value.InternalSetOwner(this);
			value.SetDocument(Document,!IsDocumentRegister);
			marr.Sort(new ElementComparer());
		}


		internal void Sort(IComparer<vdMultilineStyleElement> comparer)
		{
			marr.Sort (comparer);
		}

		/// <summary>
		/// Add a vdMultilineStyleElement into the arrays
		/// </summary>
		/// <param name="item">vdMultilineStyleElement object to be added.</param>
		public void Add(object item)
		{
			vdMultilineStyleElement mitem=item as vdMultilineStyleElement;
			if (mitem==null) return;
			Add(mitem);
			marr.Sort(new ElementComparer());
		}
		/// <summary>
		/// Copy another vdMultilineStyleElements
		/// </summary>
		/// <param name="c">vdMultilineStyleElements</param>
		public void AddRange(vdMultilineStyleElements c)
		{
			if (c==null) return;
			// Items are cloned, so the two collections never share element objects.
			foreach(vdMultilineStyleElement item in c)
				Add((vdMultilineStyleElement)item.Clone());
			marr.Sort(new ElementComparer());
		}

		/// <summary> 
		/// Inserts an element at a desired Index
		/// </summary>
		/// <param name="index"> Index at to place the vdMultilineStyleElement.</param>
		/// <param name="Object">vdMultilineStyleElement to be placed in the collection. </param>
		public void InsertAt(int index,vdMultilineStyleElement Object)
		{
			// The inserted element gets no owner or document, and the sort right after can move it
			// away from the given index.
			marr.InsertAt(index,Object);
			marr.Sort(new ElementComparer());
		}

		/// <summary>
		/// Remove the vdMultilineStyleElement at the desired index
		/// </summary>
		/// <param name="index">Selected index</param>
		public void RemoveAt(int index)
		{
			// Clears the owner only when this collection owns the element, so an element shared
			// elsewhere keeps its owner.
			if (marr[index].Owner == this )
				marr[index].InternalSetOwner(null);
			marr.RemoveAt(index);
		}

		/// <summary>
		/// Remove the desired vdMultilineStyleElement
		/// </summary>
		/// <param name="Object">The vdMultilineStyleElement to be removed</param>
		public bool RemoveItem(vdMultilineStyleElement Object)
		{
			if (Object.Owner == this )
				Object.InternalSetOwner(null);
			return marr.RemoveItem (Object);
		}

		/// <summary> Remove all the items</summary>
		public void RemoveAll()
		{
			foreach(vdMultilineStyleElement item in this)
				if (item.Owner == this )
					item.InternalSetOwner(null);
			marr.RemoveAll();
		}

		/// <summary> This method ensures the collection to have at least <paramref name="min"/> items </summary>
		/// <param name="min">Minimum numbers of items.</param>
		public void EnsureCapacity(int min)
		{
			marr.EnsureCapacity(min);
		}

		/// <summary>
		/// To implement the for each interface
		/// </summary>
		/// <returns>an enumerator to loop the array elements</returns>
		public IEnumerator GetEnumerator()
		{
			return marr.GetEnumerator();
		}
		/// <summary>
		/// It removes the last element
		/// </summary>
		public void RemoveLast()
		{
			// Throws on an empty collection because the index becomes -1.
			if (marr[marr.Count-1].Owner ==this )
				marr[marr.Count-1].InternalSetOwner(null);
			marr.RemoveLast();
		}
		/// <summary>
		/// To clone the object. A deep copy clone
		/// </summary>
		public object Clone()
		{
			vdMultilineStyleElements mi=new vdMultilineStyleElements();
			mi.AddRange(this);
			return mi;
		}

		public vdMultilineStyleElement Last()
		{
			if (Count>0) return this[Count-1];
			return null;

		}
		/// <summary>
		/// First element within the length tolerance of the offset, or null.
		/// </summary>
		public vdMultilineStyleElement FindOffset(double offset)
		{
			foreach (vdMultilineStyleElement item in this)
			{
				if (Geometry.Globals.AreEqualLength(item.Offset,offset))
					return item;
			
			}
			return null;
		}

		/// <summary>
		/// Index in the current sorted order, or -1 when no offset matches.
		/// </summary>
		public int FindIndexofOffsetElement(double offset)
		{
			int i=0;
			foreach (vdMultilineStyleElement item in this)
			{
				if (Geometry.Globals.AreEqualLength(item.Offset,offset))
					return i;
				i++;
			}
			return -1;
		}
		/// <summary>
		/// Serializes the vdMultilineStyleElements Object
		/// </summary>
		/// <param name="serializer">Instance of vdSerializer object</param>
		public override void Serialize(MiviTro.Serialize.Serializer serializer)
		{
			marr.Serialize (serializer);
		}
		/// <summary>
		/// DeSerializes the vdMultilineStyleElements Object
		/// </summary>
		/// <param name="deserializer">Instance of vdDeSerializer Object.</param>
		/// <param name="fieldname">The name of the field</param>
		/// <param name="value">The value of the field</param>
		public override bool DeSerialize(MiviTro.Serialize.DeSerializer deserializer, string fieldname, object value)
		{
			return marr.DeSerialize (deserializer,  fieldname,  value);

		}

      /// <summary>
      /// defines the sorting algorithm for multilinestyle elements
      /// </summary>
      internal class ElementComparer:IComparer<vdMultilineStyleElement>
      {
          public ElementComparer()
          {
              
          }
          #region IComparer<vdMultilineStyleElement> Members

          public int Compare(vdMultilineStyleElement x, vdMultilineStyleElement y)
          {
              if (x == y) return 0;
              double res = x.Offset - y.Offset;
              //compare the double difference directly with zero
              if (res == 0.0) return 0;
              //res < 0 return 1
              if (res < 0.0) return 1;
              return -1;
          }

          #endregion
      }
	}
}

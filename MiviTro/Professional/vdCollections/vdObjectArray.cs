/*
 * Wraps a vdArray of arbitrary objects as a COM-visible, serializable and cloneable list, with no
 * ownership, document or duplicate handling. Items are added, indexed and enumerated directly on
 * the inner list. Clone builds a new array through AddRange with cloning on, cloning ICloneable
 * items and sharing the rest.
 */
namespace MiviTro.Professional.vdCollections
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;
    using MiviTro.Generics;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Serialize;

    [ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("CC5F2A3D-C33D-45D7-B850-2A4EE85A3DC8"), ComDefaultInterface(typeof(IvdObjectArray)), Editor(typeof(vdCollectionDialogEditor), typeof(UITypeEditor)), TypeConverter(typeof(ExpandableObjectConverter))]
    public class vdObjectArray : BaseObject, IEnumerable, IVDSerialise, ICloneable, IvdObjectArray
    {
        /// <summary>
        /// Untyped storage; null and repeated values are passed straight to vdArray without checks
        /// here.
        /// </summary>
        private vdArray<object> mList = new vdArray<object>();

        public vdObjectArray()
        {

        }
        /// <summary>
        /// Replaces the empty list created by the field initializer with one built from items.
        /// </summary>
        public vdObjectArray(object[] items)
            : this()
        {
            mList = new vdArray<object>(items);
        }
        #region "vdMethods collection Methods"
        /// <summary>
        /// Gets and sets go straight to the inner list, so index checking is vdArray's.
        /// </summary>
        [vdOleHide()]
        public object this[int index]
        {
            get
            {
                return mList[index];
            }
            set
            {
                mList[index] = value;
            }
        }
        public int Count
        {
            get
            {
                return mList.Count;
            }
        }
        [vdOleHide()]
        public void AddItem(object value)
        {
            mList.AddItem(value);
        }

        /// <summary>
        /// A null source adds nothing. With cloneItems, each ICloneable item is added as its
        /// Clone() result and any other item by reference; without it, the source's inner list is
        /// appended in one call.
        /// </summary>
        public void AddRange(vdObjectArray c, bool cloneItems = false)
        {
            if (c == null)
                return;
            if (cloneItems)
            {
                foreach (object obj in c)
                {
                    ICloneable obj1 = obj as ICloneable;
                    if (obj1 != null)
                        AddItem(obj1.Clone());
                    else
                        AddItem(obj);
                }
            }
            else
                mList.AddRange(c.mList);
        }
        /// <summary>
        /// Increases the capacity of this collection to be at least the specified capacity. 
        /// </summary>
        /// <remarks>Logical capacity is not the Count property. The Count property can be byt equal, or smaller than the Capacity property</remarks>
        /// <param name="capacity">The new capacity</param>
        public void EnsureCapacity(int capacity)
        {
            mList.EnsureCapacity(capacity);
        }
        public void RemoveAll()
        {
            mList.RemoveAll();
        }

        #endregion
        #region "Implementation for IEnumerable"
        public IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }//public   IEnumerator      GetEnumerator()
        #endregion

        #region "Overrides" + "+Xml' Members"
        [vdOleHide()]
        public override string ToString()
        {
            return this.Count.ToString() + " Items";
        }//public override   string   ToString(); 
        /// <summary>
        /// The copy is only as deep as each item's own Clone(); items that are not ICloneable are
        /// shared with this array.
        /// </summary>
        [vdOleHide()]
        public object Clone()
        {
            vdObjectArray res = new vdObjectArray();
            res.AddRange(this, true);
            return res;
        }

        /// <summary>
        /// Serialization is left entirely to the inner list; the wrapper writes no fields of its
        /// own.
        /// </summary>
        [vdOleHide()]
        public void Serialize(Serializer serializer)
        {
            mList.Serialize(serializer);
        }
        [vdOleHide()]
        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            return mList.DeSerialize(deserializer, fieldname, value);
        }

        #endregion
    }
}

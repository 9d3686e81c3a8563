/*
 * Lets a property grid expand a collection: GetProperties walks the value as an IEnumerable and
 * wraps each non-null item in a read-only ItemDescriptor named by its position.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace MiviTro.Generics
{
	/// <summary>Shows a collection in a property grid as its text with one expandable entry per item.</summary>
	public class vdCollectionTypeConverter : ExpandableObjectConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
			IEnumerable items = value as IEnumerable;
			if (items == null) return pdc;
			int i = 0;
			foreach (object item in items)
			{
				if (item != null) pdc.Add(new ItemDescriptor(i, item));
				// Counts null items too, so names keep each item's position: items A, null, B give
				// [0] and [2].
				i++;
			}
			return pdc;
		}

		/// <summary>A read-only property for one item of the collection.</summary>
		class ItemDescriptor : PropertyDescriptor
		{
			readonly object mItem;
			public ItemDescriptor(int index, object item) : base("[" + index.ToString() + "]", null) { mItem = item; }
			public override Type ComponentType { get { return typeof(IEnumerable); } }
			public override bool IsReadOnly { get { return true; } }
			/// <summary>
			/// mItem is never null here, as GetProperties adds no descriptor for a null item.
			/// </summary>
			public override Type PropertyType { get { return mItem.GetType(); } }
			public override string DisplayName { get { return Name + " " + mItem.ToString(); } }
			public override bool CanResetValue(object component) { return false; }
			/// <summary>
			/// Returns the item captured at creation, whatever component is passed; SetValue
			/// ignores writes.
			/// </summary>
			public override object GetValue(object component) { return mItem; }
			public override void ResetValue(object component) { }
			public override void SetValue(object component, object value) { }
			public override bool ShouldSerializeValue(object component) { return false; }
		}
	}
}

using System;
using System.Reflection;

namespace MiviTro.Professional.UndoRedo
{
	/// <summary>One entry of the undo or redo stack: the value a property of an object had.</summary>
	public class PropertyValue
	{
		public PropertyValue(object obj, string propertyName, object value)
		{
			ObjectOfProperty = obj;
			PropertyName = propertyName;
			Value = value;
		}

		public object ObjectOfProperty { get; private set; }
		public string PropertyName { get; private set; }
		public object Value { get; private set; }

		PropertyInfo Property
		{
			get
			{
				if (ObjectOfProperty == null || string.IsNullOrEmpty(PropertyName)) return null;
				try { return ObjectOfProperty.GetType().GetProperty(PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }
				catch (AmbiguousMatchException) { return null; }
			}
		}

		/// <summary>The value the property has now (a copy when it can be cloned); a group marker turns over (a start becomes an end on the other stack).</summary>
		public object GetCurrentObjectPropertyValue()
		{
			if (ObjectOfProperty is UndoGroup) return !(bool)Value;
			PropertyInfo p = Property;
			if (p == null || !p.CanRead || p.GetIndexParameters().Length > 0) return Value;
			return ModificationHistory.CopyOf(p.GetValue(ObjectOfProperty, null));
		}

		/// <summary>Gives the property back its stored value; update recalculates the object and invalidate redraws it.</summary>
		public void UpdateObjectPropertyValue(bool invalidate, bool update)
		{
			if (ObjectOfProperty is UndoGroup) return;
			PropertyInfo p = Property;
			if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
			{
				object v = Value;
				if (v != null && !p.PropertyType.IsInstanceOfType(v))
				{
					try { v = Convert.ChangeType(v, p.PropertyType); }
					catch (Exception) { return; }
				}
				p.SetValue(ObjectOfProperty, v, null);
			}
			vdObjects.vdBaseObject obj = ObjectOfProperty as vdObjects.vdBaseObject;
			if (update && obj != null) obj.Update();
			if (invalidate && ObjectOfProperty is IInvalidate) ((IInvalidate)ObjectOfProperty).Invalidate();
			else if (invalidate && obj != null) obj.Invalidate();
		}
	}
}

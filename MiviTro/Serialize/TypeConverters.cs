using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace MiviTro.Serialize
{
	/// <summary>
	/// Shows the values of an enum with their localized names (GlobalizedDictionary.GetEnumValueName);
	/// the values of a [Flags] enum are listed separated by commas.
	/// </summary>
	public class EnumTypeConverter : EnumConverter
	{
		public EnumTypeConverter(Type type)
			: base(type)
		{
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null && EnumType.IsInstanceOfType(value))
			{
				string[] names = value.ToString().Split(',');
				for (int i = 0; i < names.Length; i++)
					names[i] = GlobalizedDictionary.Dictionary.GetEnumValueName(EnumType, names[i].Trim());
				return string.Join(", ", names);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string[] names = ((string)value).Split(',');
				for (int i = 0; i < names.Length; i++)
				{
					string name = names[i].Trim();
					foreach (string enumName in Enum.GetNames(EnumType))
					{
						if (GlobalizedDictionary.Dictionary.GetEnumValueName(EnumType, enumName) == name)
						{
							name = enumName;
							break;
						}
					}
					names[i] = name;
				}
				return base.ConvertFrom(context, culture, string.Join(",", names));
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Edits a [Flags] enum in the property grid with a drop down list of check boxes, one for every
	/// value that has bits.
	/// </summary>
	public class FlagEnumUIEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.PropertyType.IsEnum
				&& Attribute.IsDefined(context.PropertyDescriptor.PropertyType, typeof(FlagsAttribute)))
				return UITypeEditorEditStyle.DropDown;
			return UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (GetEditStyle(context) != UITypeEditorEditStyle.DropDown || provider == null || value == null)
				return value;
			IWindowsFormsEditorService service = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (service == null)
				return value;
			Type enumType = context.PropertyDescriptor.PropertyType;
			long current = Convert.ToInt64(value);
			CheckedListBox list = new CheckedListBox();
			list.CheckOnClick = true;
			list.BorderStyle = BorderStyle.None;
			List<long> bits = new List<long>();
			foreach (object item in Enum.GetValues(enumType))
			{
				long bit = Convert.ToInt64(item);
				// a value with other names (aliases) gets one check box
				if (bit == 0 || bits.Contains(bit))
					continue;
				bits.Add(bit);
				list.Items.Add(GlobalizedDictionary.Dictionary.GetEnumValueName(enumType, item.ToString()), (current & bit) == bit);
			}
			service.DropDownControl(list);
			long result = current;
			for (int i = 0; i < bits.Count; i++)
			{
				if (list.GetItemChecked(i))
					result |= bits[i];
				else
					result &= ~bits[i];
			}
			list.Dispose();
			return Enum.ToObject(enumType, result);
		}
	}

	/// <summary>
	/// Lists the properties of an object in the property grid as CustomizePropertyDescriptor, leaving out the
	/// inherited ones that the VisibleInheritedProperties attribute of the object's class does not name.
	/// </summary>
	public class vdBaseObjectExpandableObjectConverter : ExpandableObjectConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection properties = base.GetProperties(context, value, attributes);
			if (properties == null || value == null)
				return properties;
			Type componentType = value.GetType();
			VisibleInheritedProperties visible = Attribute.GetCustomAttribute(componentType, typeof(VisibleInheritedProperties)) as VisibleInheritedProperties;
			List<PropertyDescriptor> result = new List<PropertyDescriptor>();
			foreach (PropertyDescriptor property in properties)
			{
				if (visible != null && !visible.IsPropertyVisible(property, componentType))
					continue;
				result.Add(property is CustomizePropertyDescriptor ? property : new CustomizePropertyDescriptor(property));
			}
			return new PropertyDescriptorCollection(result.ToArray());
		}
	}

	/// <summary>
	/// A property of the property grid, standing for the property it wraps; IsGridReadOnly tells that the grid must
	/// not change it, a property with a setter that is marked read-only (CustomizeUITypeEditor refuses edits of it). A
	/// get-only property is not: its editor changes its contents in place (a table's dialog, a collection's editor).
	/// </summary>
	public class CustomizePropertyDescriptor : PropertyDescriptor
	{
		private PropertyDescriptor mProperty;

		public CustomizePropertyDescriptor(PropertyDescriptor property)
			: base(property)
		{
			mProperty = property;
		}

		public bool IsGridReadOnly
		{
			get
			{
				if (!mProperty.IsReadOnly) return false;
				System.Reflection.PropertyInfo info = mProperty.ComponentType.GetProperty(mProperty.Name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
				return info == null || info.CanWrite;
			}
		}

		public override Type ComponentType { get { return mProperty.ComponentType; } }
		public override bool IsReadOnly { get { return mProperty.IsReadOnly; } }
		public override Type PropertyType { get { return mProperty.PropertyType; } }
		public override string DisplayName { get { return mProperty.DisplayName; } }
		public override string Description { get { return mProperty.Description; } }
		public override string Category { get { return mProperty.Category; } }
		public override TypeConverter Converter { get { return mProperty.Converter; } }
		public override bool CanResetValue(object component) { return mProperty.CanResetValue(component); }
		public override object GetValue(object component) { return mProperty.GetValue(component); }
		public override void ResetValue(object component) { mProperty.ResetValue(component); }
		public override void SetValue(object component, object value) { mProperty.SetValue(component, value); }
		public override bool ShouldSerializeValue(object component) { return mProperty.ShouldSerializeValue(component); }
		public override object GetEditor(Type editorBaseType) { return mProperty.GetEditor(editorBaseType); }
	}
}

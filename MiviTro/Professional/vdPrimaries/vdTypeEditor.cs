using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Serialize;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.vdSerialize;

namespace MiviTro.Professional.vdPrimaries 
{
	/// <summary>
	/// Type converter that turns a layer name typed or picked in a property grid into the matching
	/// vdLayer of the document behind the grid context, and offers that document's layers as a
	/// drop-down list.
	/// </summary>
	public class LayerTypeConverterNoExpand : TypeConverter 
	{

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context,Type sourceType) 
		{
			// Without a context no document can be looked up, so string input is refused rather
			// than accepted and then failing inside ConvertFrom.
			if (context==null) return false;
			if (sourceType == typeof(string)) 
			{
				return true;
			}
			return base.CanConvertFrom(context,sourceType);
		}

		/// <summary>
		/// Converts the given object to the converter's native type.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string) 
			{
				try{
					string name=(string)value;
					// The document is resolved from the context on every call, so the result
					// depends on which document is being edited at that moment.
					vdDocument doc=TypeConverterUtilities.getDocument(context);
					vdLayer ret=null;
					if (doc!=null) 
						ret=doc.Layers.FindName(name);
					// An unknown name falls back to the document's Standard layer instead of
					// failing. If no document was found, reading Standard throws, and the catch
					// below reports that as NotSupportedException.
					if (ret==null) ret=doc.Layers.Standard;
					return ret;
				}
				catch
				{
					// Any failure in the lookup, whatever its type, reaches the caller as
					// NotSupportedException naming the input string.
					throw new NotSupportedException("Can not convert '" + (string)value + "' to Layer type");
				}
			}
			return base.ConvertFrom(context,culture,value);
		}

		/// <summary>
		/// Returns the collection of standard values.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
		{
			vdDocument doc=TypeConverterUtilities.getDocument(context);
			// With no document an empty list is returned, so the drop-down simply shows no
			// entries.
			if (doc==null) return new TypeConverter.StandardValuesCollection(new string[0]);
			// The list holds only layers that are not deleted and are marked as visible on forms.
			return new StandardValuesCollection(doc.Layers.GetNotDeletedItemsAndVisibleOnForms());
		}
	}

	/// <summary>
	/// Same lookup as the converter above, but derived from vdPrimaryTableObjectConverter so it can
	/// also supply whatever that base class adds.
	/// </summary>
	public class LayerTypeConverter : vdPrimaryTableObjectConverter 
	{

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context,Type sourceType) 
		{
			if (context==null) return false;
			if (sourceType == typeof(string)) 
			{
				return true;
			}
			return base.CanConvertFrom(context,sourceType);
		}

		/// <summary>
		/// Converts the given object to the converter's native type.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string) 
			{
				try{
					// Only the text before the first vdConstants.UniqEnd separator is used as the
					// layer name. For example, "Walls" followed by the separator and more text
					// looks up "Walls". Text without the separator is used whole.
					string[] tmp=((string)value).Split(vdConstants.UniqEnd);
					vdDocument doc=TypeConverterUtilities.getDocument(context);
					vdLayer ret=null;
					if (doc!=null) ret=doc.Layers.FindName(tmp[0]);
					if (ret==null) ret=doc.Layers.Standard;
					return ret;
				}
				catch
				{
					throw new NotSupportedException("Can not convert '" + (string)value + "' to Layer type");
				}
			}
			return base.ConvertFrom(context,culture,value);
		}

		/// <summary>
		/// Returns the collection of standard values.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
		{
			vdDocument doc=TypeConverterUtilities.getDocument(context);
			if (doc==null) return new TypeConverter.StandardValuesCollection(new string[0]);
			return new StandardValuesCollection(doc.Layers.GetNotDeletedItemsAndVisibleOnForms());
		}
	}
	/// <summary>
	/// Converts a name to a vdLayout, treating the document's Model as one more choice alongside
	/// its layouts collection.
	/// </summary>
	public class LayoutTypeConverterNoExpand : TypeConverter 
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context,Type sourceType) 
		{
			if (context==null) return false;
			if (sourceType == typeof(string)) 
			{
				return true;
			}
			return base.CanConvertFrom(context,sourceType);
		}

		/// <summary>
		/// Converts the given object to the converter's native type.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string) 
			{
				try{
					string name=(string)value;
					vdDocument doc=TypeConverterUtilities.getDocument(context);
					vdLayout ret=null;
					if (doc!=null) 
					{
						// The Model name is checked before the layouts collection, so a layout
						// sharing the Model's name resolves to the Model. string.Compare here is
						// case-sensitive.
						if (string.Compare(name,doc.Model.Name)==0)
						{
							ret=doc.Model;
						}
						else
						{
							ret=doc.LayOuts.FindName(name);
						}
					}
					// Unlike the layer converters there is no fallback: an unknown name or a
					// missing document is reported as NotSupportedException.
					if (ret==null) throw new NotSupportedException("Can not convert '" + (string)value + "' to type Layout");
					return ret;
				}
				catch
				{
					// This catch also catches the exception thrown just above and throws an
					// equivalent one with the same message.
					throw new NotSupportedException("Can not convert '" + (string)value + "' to type Layout");
				}
			}
			return base.ConvertFrom(context,culture,value);
		}

		/// <summary>
		/// Returns the collection of standard values.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
		{
			vdDocument doc=TypeConverterUtilities.getDocument(context);
			if (doc==null) return new TypeConverter.StandardValuesCollection(new string[0]);
			// The array is one slot longer than the count of non-deleted layouts to make room for
			// the Model. For example, three layouts give a length of four.
			Array arr=Array.CreateInstance(typeof(vdLayout),doc.LayOuts.GetNotDeletedItems().Length+1);
			int i=0;
			// The Model always takes index 0, so it appears first in the drop-down, ahead of the
			// layouts in their collection order.
			arr.SetValue(doc.Model,i);i++;
			foreach(vdLayout lay in doc.LayOuts.GetNotDeletedItems())
			{
				arr.SetValue(lay,i);i++;
			}
			return new StandardValuesCollection(arr);
		}
	}
	/// <summary>
	/// Same name-to-layout conversion and list, plus control over whether the grid lets the value
	/// expand into sub-properties.
	/// </summary>
	public class LayoutTypeConverter : vdPrimaryTableObjectConverter 
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context,Type sourceType) 
		{
			if (context==null) return false;
			if (sourceType == typeof(string)) 
			{
				return true;
			}
			return base.CanConvertFrom(context,sourceType);
		}

		/// <summary>
		/// Converts the given object to the converter's native type.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string) 
			{
				try{
					string name=(string)value;
					vdDocument doc=TypeConverterUtilities.getDocument(context);
					vdLayout ret=null;
					if (doc!=null) 
					{
						if (string.Compare(name,doc.Model.Name)==0)
						{
							ret=doc.Model;
						}
						else
						{
							ret=doc.LayOuts.FindName(name);
						}
					}
					if (ret==null) throw new NotSupportedException("Can not convert '" + (string)value + "' to type Layout");
					return ret;
				}
				catch
				{
					throw new NotSupportedException("Can not convert '" + (string)value + "' to type Layout");
				}
			}
			return base.ConvertFrom(context,culture,value);
		}

		/// <summary>
		/// Returns the collection of standard values.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) 
		{
			vdDocument doc=TypeConverterUtilities.getDocument(context);
			if (doc==null) return new TypeConverter.StandardValuesCollection(new string[0]);
			// GetNotDeletedItems is called again for the loop, so the array is filled only if both
			// calls return the same count.
			Array arr=Array.CreateInstance(typeof(vdLayout),doc.LayOuts.GetNotDeletedItems().Length+1);
			int i=0;
			arr.SetValue(doc.Model,i);i++;
			foreach(vdLayout lay in doc.LayOuts.GetNotDeletedItems())
			{
				arr.SetValue(lay,i);i++;
			}
			return new StandardValuesCollection(arr);
		}
		/// <summary>
		/// Disables expansion for the property shown as "ActiveLayOut" and leaves every other
		/// property to the base class.
		/// </summary>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			try
			{
				if (context==null) return false;
				if (context.PropertyDescriptor==null) return false;
				// The cast assumes a CustomizePropertyDescriptor. Any other descriptor type makes
				// the cast throw, and the catch then uses the base answer.
				if (((CustomizePropertyDescriptor)context.PropertyDescriptor).DisplayName=="ActiveLayOut") return false;
				return base.GetPropertiesSupported(context);
			}
			catch
			{
				// On any exception the base class decides, so an unusual descriptor still gets the
				// default expansion behaviour.
				return base.GetPropertiesSupported(context);
			}
		}
	}
}

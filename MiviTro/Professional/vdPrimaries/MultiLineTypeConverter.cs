using System;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using System.ComponentModel;
using MiviTro.Serialize;
using MiviTro.Professional.Utilities;

namespace MiviTro.Professional.vdPrimaries
{
	/// <summary>
	/// Provides a type converter to convert vdMultiline to and from a string object.
	/// </summary>
	public class MultiLineTypeConverterNoExpand : TypeConverter
	{
		/// <summary>
		/// Returns whether this object supports a standard set of values that can be picked from a list, using the specified context.
		/// </summary>
		/// <param name="context">The formatter context</param>
		/// <returns>true if standard values are supported; otherwise, false.  
		/// </returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="sourceType">A Type that represents the type you want to convert from.</param>
		/// <returns>true if this converter can convert from the specified source type; otherwise, false.</returns>
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
		{
			// Without a context there is no document to look names up in, so string conversion is
			// refused.
			if (context == null)
				return false;
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}
		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// </summary>
		/// <param name="context">The formatter context</param>
		/// <param name="culture">The culture into which value is converted.</param>
		/// <param name="value">The object to convert.</param>
		/// <returns>An <c>Object</c> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				try
				{
					string name = (string)value;

					// A name that is not found falls back to the document's standard multiline
					// style.
					vdDocument viewedDoc = TypeConverterUtilities.getDocument(context);
					object foundItem = null;
					if (viewedDoc != null)
						foundItem = viewedDoc.MultilineStyles.FindName(name);
					// When no document is found this dereference throws, and the catch turns that
					// into NotSupportedException.
					if (foundItem == null)
						foundItem = viewedDoc.MultilineStyles.Standard;

					return foundItem;
				}
				catch
				{
					// Every failure inside the lookup is reported as the same
					// NotSupportedException, and the original exception is not kept.
					throw new System.NotSupportedException("Can not convert '" + (string)value + "' to vdMultilineStyle type");
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
		/// <summary>
		/// Retrieves a collection containing a set of standard values for the data type this validator is designed for.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context that can be used to extract additional information about the environment from which this converter is invoked.</param> 
		/// <returns>A TypeConverter.StandardValuesCollection containing one of more standard values, or null if the data type does not support a standard set of values.</returns>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			vdDocument viewedDoc = TypeConverterUtilities.getDocument(context);
			if (viewedDoc == null)
				return new TypeConverter.StandardValuesCollection(new string[] { });

			// Only styles that are not deleted and are marked visible on forms are offered.
			return new TypeConverter.StandardValuesCollection(viewedDoc.MultilineStyles.GetNotDeletedItemsAndVisibleOnForms());
		}
	}
	/// <summary>
	/// Provides a type converter to convert vdMultiline to and from a string object.
	/// </summary>
	public class MultiLineTypeConverter : vdPrimaryTableObjectConverter
	{
		/// <summary>
		/// Returns whether this object supports a standard set of values that can be picked from a list, using the specified context.
		/// </summary>
		/// <param name="context">The formatter context</param>
		/// <returns>true if standard values are supported; otherwise, false.  
		/// </returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="sourceType">A Type that represents the type you want to convert from.</param>
		/// <returns>true if this converter can convert from the specified source type; otherwise, false.</returns>
		public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType)
		{
			if (context == null)
				return false;
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}
		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// </summary>
		/// <param name="context">The formatter context</param>
		/// <param name="culture">The culture into which value is converted.</param>
		/// <param name="value">The object to convert.</param>
		/// <returns>An <c>Object</c> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				try
				{
					string name = (string)value;

					vdDocument viewedDoc = TypeConverterUtilities.getDocument(context);
					object foundItem = null;
					// Same lookup and fallback as the no-expand converter: an unknown name gives
					// the standard style.
					if (viewedDoc != null )
						foundItem = viewedDoc.MultilineStyles.FindName(name);
					// Throws when no document is found, and the catch reports that as
					// NotSupportedException.
					if (foundItem == null)
						foundItem = viewedDoc.MultilineStyles.Standard;

					return foundItem;
				}
				catch
				{
					throw new System.NotSupportedException("Can not convert '" + (string)value + "' to vdMultilineStyle type");
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
		/// <summary>
		/// Retrieves a collection containing a set of standard values for the data type this validator is designed for.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context that can be used to extract additional information about the environment from which this converter is invoked.</param> 
		/// <returns>A TypeConverter.StandardValuesCollection containing one of more standard values, or null if the data type does not support a standard set of values.</returns>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			vdDocument viewedDoc = TypeConverterUtilities.getDocument(context);
			if (viewedDoc == null)
				return new TypeConverter.StandardValuesCollection(new string[] { });

			// Only styles that are not deleted and are visible on forms are offered as choices.
			return new TypeConverter.StandardValuesCollection(viewedDoc.MultilineStyles.GetNotDeletedItemsAndVisibleOnForms());
		}
	}
}

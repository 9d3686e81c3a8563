/*
 * Lets a property grid edit a block reference as text. Typed names are looked up in the block
 * collection of the document reached through the descriptor context. The drop-down offers that
 * collection's blocks that are not deleted and are visible on forms.
 */
namespace MiviTro.Professional.vdPrimaries
{
	using System;
	using System.ComponentModel; 
	using MiviTro.Professional.vdObjects;
	using MiviTro.Geometry ;
	using MiviTro.Serialize;
	using MiviTro.Render;
	using MiviTro.Professional.Exceptions;

	/// <summary>
	/// Built-in converter emplementation to display list of all  BlockTypes  
	/// in the PropertyGrid 
	/// </summary>
	public class BlockTypeConverter : vdPrimaryTableObjectConverter
	{
		public override bool GetStandardValuesSupported (ITypeDescriptorContext context) 
		{
			return true;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Without a context no document can be found, so even strings are refused.
			if (context == null)
				return false;

			if (sourceType == typeof(string)) 			
				return true;

			return base.CanConvertFrom (context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string) 
			{				
				
				try
				{
					string str = (string) value;
					vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
					object obj= null; 
					// A name with no matching block falls back to VDDIM_NONE, and any exception
					// during the lookup is rethrown as NotSupportedException quoting the text.
					if (doc!=null) obj=doc.Blocks.FindName(str);
					if (obj==null) obj=doc.Blocks.VDDIM_NONE;
					return obj;
				}
				catch
				{
					throw new System.NotSupportedException("Can not convert '" + (string) value+ "' to type Block");
				}
			}
			return base.ConvertFrom (context, culture, value);
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			if (doc==null) return new StandardValuesCollection(new string[]{});
			return new StandardValuesCollection (doc.Blocks.GetNotDeletedItemsAndVisibleOnForms());
		}
	}
}

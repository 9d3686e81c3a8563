using System;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;
using MiviTro.Generics;
using MiviTro.Professional.vdPrimaryCollection;
using System.ComponentModel;
using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.vdPrimaries
{   
    /// <summary>
    /// Same conversions as TextstyleTypeConverter, but derived straight from TypeConverter instead
    /// of vdPrimaryTableObjectConverter.
    /// </summary>
    public class TextstyleTypeConverterNoExpand : TypeConverter
    {              
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Without a context there is no document to look names up in, so strings are refused.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (context == null)
                return false;
            if (sourceType == typeof(String))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// A string becomes the document's text style of that name, or the Standard style when none
        /// matches.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            String m;
            if (value is String)
            {
                try
                {
                    m = (String)value;
                    vdDocument doc=Utilities.TypeConverterUtilities.getDocument(context);
                    object retValue = null;
                    if (doc != null)
                    {
                        retValue = doc.TextStyles.FindName(m);
                    }
                    // A null document also reaches this line, so reading TextStyles throws and the
                    // catch reports it as NotSupportedException.
                    if (retValue == null)
                    {
                        retValue = doc.TextStyles.Standard;
                    }
                    return retValue;
                }
                catch
                {
                    throw new NotSupportedException("Can not convert '" + (String)value + "' to type TextStyle");
                }


            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// Lists the document's styles that are not deleted and are visible on forms; with no
        /// document the list is empty.
        /// </summary>
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            vdDocument doc = Utilities.TypeConverterUtilities.getDocument(context);
            if (doc == null)
                return new TypeConverter.StandardValuesCollection(new string[0]);
            return new TypeConverter.StandardValuesCollection(doc.TextStyles.GetNotDeletedItemsAndVisibleOnForms());
        }
    }

    /// <summary>
    /// Converts text styles to a String value and back
    /// </summary>
    public class TextstyleTypeConverter : vdPrimaryTableObjectConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Without a context there is no document to look names up in, so strings are refused.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (context == null)
                return false;
            if (sourceType == typeof(String))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// A string becomes the document's text style of that name, or the Standard style when none
        /// matches.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            String m;
            if (value is String)
            {
                try
                {
                    m = (String)value;
                    vdDocument doc = Utilities.TypeConverterUtilities.getDocument(context);
                    object retValue = null;
                    if (doc != null)
                    {
                        retValue = doc.TextStyles.FindName(m);
                    }
                    // A null document also reaches this line, so reading TextStyles throws and the
                    // catch reports it as NotSupportedException.
                    if (retValue == null)
                    {
                        retValue = doc.TextStyles.Standard;
                    }
                    return retValue;
                }
                catch
                {
                    throw new NotSupportedException("Can not convert '" + (String)value + "' to type TextStyle");
                }


            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// Lists the document's styles that are not deleted and are visible on forms; with no
        /// document the list is empty.
        /// </summary>
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            vdDocument doc = Utilities.TypeConverterUtilities.getDocument(context);
            if (doc == null)
                return new TypeConverter.StandardValuesCollection(new string[0]);
            return new TypeConverter.StandardValuesCollection(doc.TextStyles.GetNotDeletedItemsAndVisibleOnForms());
        }
    }
}

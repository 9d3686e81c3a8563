/*
 * Maps hatch pattern names to the hatch pattern objects of the document found through the
 * descriptor context, and lists that document's patterns as standard values. It derives directly
 * from TypeConverter, so any case it does not handle falls to the framework defaults. For example,
 * a non-string source type is refused unless it is an InstanceDescriptor.
 */
namespace MiviTro.Professional.vdPrimaries
{
    using MiviTro.Professional.Constants;
    using MiviTro.Professional.Exceptions;
    using MiviTro.Professional.vdCollections;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Professional.Utilities;
    using System;
    using System.ComponentModel;

    public class HatchPatternTypeConverterNoExpand : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // A null context means no document can be found, so the converter declines.
            if (context == null)
            {
                return false;
            }
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    string name = (string) value;
                    vdDocument document = TypeConverterUtilities.getDocument(context);
                    if (document != null)
                        return document.HatchPatterns.FindName(name);
                    // With no resolvable document the lookup is skipped and the result is null.
                    return null;

                }
                catch
                {
                    // The inner exception is dropped, and only the failing name is reported.
                    throw new NotSupportedException("Can not convert '" + ((string) value) + "' to type HatchPattern");
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            vdDocument document = TypeConverterUtilities.getDocument(context);
            if (document == null)
            {
                // An empty collection keeps the dropdown usable when no document is attached.
                return new TypeConverter.StandardValuesCollection(new string[0]);
            }
            return new TypeConverter.StandardValuesCollection(document.HatchPatterns.GetNotDeletedItemsAndVisibleOnForms());
        }
    }
}

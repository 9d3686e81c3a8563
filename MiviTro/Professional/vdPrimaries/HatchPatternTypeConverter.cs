/*
 * Turns a hatch pattern name typed as a string into the matching object in the hatch pattern
 * collection of the document found through the descriptor context. It also offers that collection
 * as the list of standard values. Both directions depend on TypeConverterUtilities.getDocument
 * resolving a document from the context. Non-string input goes to the
 * vdPrimaryTableObjectConverter base.
 */
namespace MiviTro.Professional.vdPrimaries
{
    using MiviTro.Professional.Constants;
    using MiviTro.Professional.Exceptions;
    using MiviTro.Professional.ActionUtilities;
    using MiviTro.Professional.vdCollections;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Professional.Utilities;
    using System;
    using System.ComponentModel;
    using System.Globalization;

    public class HatchPatternTypeConverter : MiviTro.Serialize.vdPrimaryTableObjectConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Without a context no document can be located, so even strings are refused.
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

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    string name = (string) value;
                    vdDocument document = TypeConverterUtilities.getDocument(context);
                    object obj2 = null;
                    // With no document the result stays null.
                    if (document != null)
                        obj2 = document.HatchPatterns.FindName(name);
                    return obj2;
                }
                catch
                {
                    // Any exception from the lookup is replaced by this one, which carries only
                    // the input text.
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
                // No document gives an empty list, not null.
                return new StandardValuesCollection(new string[0]);
            }
            // Only patterns that are not deleted and are visible on forms are offered.
            return new StandardValuesCollection(document.HatchPatterns.GetNotDeletedItemsAndVisibleOnForms());
        }
    }
}

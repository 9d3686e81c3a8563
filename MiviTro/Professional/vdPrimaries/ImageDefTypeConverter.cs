/*
 * Turns a typed image name into the image object held by the document reached through the
 * converter context, and offers the document's images as a fixed list of choices. Both ConvertFrom
 * and GetStandardValues first fetch the document with TypeConverterUtilities.getDocument, so with
 * no document a name converts to null and the list is empty.
 */
using System.ComponentModel;
using System;
using Microsoft.Win32;
using System.Security;
using System.ComponentModel.Design;
using MiviTro.Professional.Utilities;

namespace MiviTro.Professional.vdPrimaries
{
      public class ImageDefTypeConverter : MiviTro.Serialize.vdPrimaryTableObjectConverter
      {
            /// <summary>
            /// Returning true makes callers ask GetStandardValues for the list of choices.
            /// </summary>
            public override bool GetStandardValuesSupported(
              ITypeDescriptorContext context)
            {
                  return true;
            }
            // Determines if this converter can convert an object in the
            // given source type to the native type of the converter.
            public override bool CanConvertFrom(
                ITypeDescriptorContext context, Type sourceType)
            {
                  // A null context yields false even for strings, because ConvertFrom needs the
                  // context to find the document.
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
            // Converts the given object to the converter's native type.
            public override object ConvertFrom(
              ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
            {
                  if (value is string)
                  {
                        try
                        {
                              string param = (string)value;
                              // With no document, obj stays null and null is returned instead of
                              // an error.
                              MiviTro.Professional.vdObjects.vdDocument mDocument = TypeConverterUtilities.getDocument(context);
                              object obj = null;
                              if (mDocument != null)
                              {
                                    obj = mDocument.Images.FindName(param);
                              }
                              return obj;
                        }
                        catch
                        {
                              // Any failure during lookup is replaced by NotSupportedException
                              // carrying the input text, and the original exception is dropped.
                              throw new System.NotSupportedException("Can not convert '" + (string)value + "' to type ImageDefinition");
                        }
                  }
                  // Values that are not strings are handled by the base converter.
                  return base.ConvertFrom(context, culture, value);
            }

            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                  MiviTro.Professional.vdObjects.vdDocument mDocument = TypeConverterUtilities.getDocument(context);
                  if (mDocument == null)
                  {
                        // An empty collection keeps the list valid but without entries.
                        return new StandardValuesCollection(new string[] { });
                  }
                  // Only the items returned by GetNotDeletedItemsAndVisibleOnForms are offered.
                  return new StandardValuesCollection(mDocument.Images.GetNotDeletedItemsAndVisibleOnForms());
            }

      }

}

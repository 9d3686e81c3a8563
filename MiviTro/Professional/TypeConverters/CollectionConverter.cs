using System;
using System.ComponentModel;
using System.Globalization;

namespace MiviTro.Professional.TypeConverters
{
    /// <summary>
    /// Shows a table collection in a property grid as its item count ("12 Items", the collection's ToString).
    /// </summary>
    public class CollectionConverter : System.ComponentModel.CollectionConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
                return value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

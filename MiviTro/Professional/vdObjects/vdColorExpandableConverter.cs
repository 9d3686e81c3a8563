using System;
using System.ComponentModel;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Context base where it derives from <see cref="MiviTro.Serialize.vdBaseObjectExpandableObjectConverter">vdBaseObjectExpandableObjectConverter</see>
    /// For vdColor type.
    /// </summary>
    public class vdColorExpandableConverter : vdBaseObjectExpandableObjectConverter
    {
        /// <summary>
        /// Gets whether this object supports properties, using the specified context.
        /// </summary>
        /// <remarks>See other overload</remarks>
        /// <param name="context">An ITypeDescriptorContext indicating the format context doesn't contain any information.</param>
        /// <returns>
        /// Returns true if supports properties otherwise false.
        /// </returns>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            // Colour details can be expanded only for colours set ByColor; colours taken from
            // layer, block or another source show no child properties.
            try
            {
                if (context == null) return false;
                if (context.PropertyDescriptor == null) return false;
                // Reading the property value may throw for some contexts; the catch falls back to
                // the base converter's answer instead of failing the property grid.
                object x = context.PropertyDescriptor.GetValue(context.Instance);
                if (x is vdColor)
                {
                    if (((vdColor)x).ColorFlag != vdColor.ColorType.ByColor)
                        return false;
                }
                return base.GetPropertiesSupported(context);
            }
            catch
            {
                return base.GetPropertiesSupported(context);
            }
        }

        /// <summary>
        /// Returns a collection of property descriptors for the object represented by a value
        /// </summary>
        /// <remarks>See other overload</remarks>
        /// <param name="context">An ITypeDescriptorContext indicating the format context doesn't contain any information.</param>
        /// <param name="value">The vdColor object</param>
        /// <param name="attributes">An array of type Attribute containing any filters .</param>
        /// <returns>
        /// A <see cref="System.ComponentModel.PropertyDescriptorCollection"/> containing the property
        /// descriptions for the specified vdColor object or null if no properties.
        /// </returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context,object value, Attribute[] attributes) 
        {
            if (value is vdColor)
            {
                // Returning null gives no child properties, matching GetPropertiesSupported so
                // non-ByColor colours never expand.
                if (((vdColor)value).ColorFlag != vdColor.ColorType.ByColor)
                    return null;
            }
            return base.GetProperties(context, value,attributes);
        }
    }
}

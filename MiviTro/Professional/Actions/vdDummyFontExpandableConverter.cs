using System;
using System.ComponentModel;

namespace MiviTro.Professional.Actions
{
    /// <summary>
    /// Font converter for property grids that shows a font as one value, with no expandable
    /// sub-properties.
    /// </summary>
    public class vdDummyFontExpandableConverter : System.Drawing.FontConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            //needs to be false
            return false;
        }

        /// <summary>
        /// Returning null rather than an empty collection leaves nothing to expand.
        /// </summary>
        public override System.ComponentModel.PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            //we must return a null instead of an empty PropertyDescriptorCollection
            return null;
        }
    }
}

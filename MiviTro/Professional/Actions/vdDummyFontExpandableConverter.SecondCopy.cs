/*
 * A FontConverter that turns off sub-property expansion: GetPropertiesSupported returns false and
 * GetProperties returns null, so a property grid shows a font without sub-properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MiviTro.Geometry;
namespace MiviTro.Professional.Actions
{
    public class vdDummyFontExpandableConverter : FontConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return false;//doesnt need to support sub properties
        }
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
           
            return null;
        }
    }
}

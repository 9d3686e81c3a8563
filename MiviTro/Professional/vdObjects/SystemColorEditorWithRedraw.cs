using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// The color editor of the property grid for System.Drawing.Color properties; after a change it
	/// redraws the document of the edited object.
	/// </summary>
	public class SystemColorEditorWithRedraw : ColorEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			object ret = base.EditValue(context, provider, value);
			if (context != null && !object.Equals(ret, value))
			{
				vdBaseObject obj = context.Instance as vdBaseObject;
				if (obj != null && obj.Document != null)
				{
					if (context.PropertyDescriptor != null) context.PropertyDescriptor.SetValue(obj, ret);
					obj.Document.Redraw(true);
				}
			}
			return ret;
		}
	}
}

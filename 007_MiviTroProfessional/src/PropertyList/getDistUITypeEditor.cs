using System;
using System.Drawing.Design;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.PropertyList
{
	/// <summary>Edits a distance property by letting the user pick a distance in the drawing.</summary>
	public class getDistUITypeEditor : CustomizeUITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			if ((doc == null) || (doc.ActiveActionControl == null))
				return UITypeEditorEditStyle.None;
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (!(value is double)) return value;

			ThrowEditValue(context, provider, value);

			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			object Obj = doc.ActionUtility.getUserDist(null);

			if ((Obj == null) || !(Obj is double))
				return value;
			return Obj;
		}
	}
}

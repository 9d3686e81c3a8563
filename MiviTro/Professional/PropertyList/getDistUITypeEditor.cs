using System;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.PropertyList
{
	/// <summary>Edits a distance property by letting the user pick a distance in the drawing (offered as the angle editor is).</summary>
	public class getDistUITypeEditor : getAngleUITypeEditor
	{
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

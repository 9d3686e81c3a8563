/*
 * Offers a modal property-grid editor for a double angle, but only when the context resolves to a
 * document with an active action control. Editing calls ThrowEditValue, then asks the document's
 * action utility for an angle and returns it. The incoming value is kept when it is not a double,
 * or when the answer is null or not a double.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Geometry;
using MiviTro.Professional.vdCommandLine;

namespace MiviTro.Professional.PropertyList
{
	public class getAngleUITypeEditor : CustomizeUITypeEditor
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
			double vValue = (double)value;

			object Obj = doc.ActionUtility.getUserAngle(null);

			if ((Obj == null) || !(Obj is double))
				return value;
			return Obj;
		}
	}
}

/*
 * Lets the property grid edit a Box by picking it in the drawing, and is modal only when the
 * context's document has an active action control. Editing prompts for a first corner, then for a
 * rectangle from that corner. It builds a new Box from the first corner and the computed opposite
 * corner.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.PropertyList
{
	public class getUCSBoxUITypeEditor : CustomizeUITypeEditor
	{
		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			if ((doc == null) || (doc.ActiveActionControl == null))
				return System.Drawing.Design.UITypeEditorEditStyle.None;
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (!(value is Box)) return value;

			ThrowEditValue(context, provider, value);

			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			Box box = (Box)value;

			// Both cancel paths return this copy of the incoming box.
			object Obj = new Box(box);

			//get Corner1
			doc.Prompt("First corner:");
			gPoint pt1 = doc.ActionUtility.getUserRefPoint(box.Min) as gPoint;
			doc.Prompt(null);
			if (pt1 == null)
				return Obj;
			//get diff;
			doc.Prompt("Other corner:");
			Vector diff = doc.ActionUtility.getUserRect(pt1) as Vector;
			doc.Prompt(null);
			if (diff == null)
				return Obj;

			gPoint Corner3 = pt1.Polar(diff.x, diff.y);
			// The second Polar step reuses diff.x increased by about π/2, with diff.z, so both
			// offsets start from the same first argument.
			Corner3 = Corner3.Polar(diff.x + 1.5707963267948, diff.z);
			return new Box(pt1, Corner3);

		}
	}
}

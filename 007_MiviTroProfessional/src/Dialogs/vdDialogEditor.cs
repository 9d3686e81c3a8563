using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using MiviTro.Serialize;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Dialogs
{
	/// <summary>
	/// Edits a document table (layers, text styles, lights...) in a property grid by opening its dialog.
	/// The dialog is found by name and its static Show(vdDocument) or Show(vdDocument, table) is called.
	/// </summary>
	public class vdDialogEditor : CustomizeUITypeEditor
	{
		static readonly Dictionary<string, string> mDialogs = new Dictionary<string, string>
		{
			{ "vdLayers", "LayersDialog" },
			{ "vdTextstyles", "frmTextStyle" },
			{ "vdMultilineStyles", "frmMultilineStyles" },
			{ "vdLights", "frmLightManager" },
			{ "vdViews", "frmViews" },
			{ "vdImages", "FrmImageDefs" },
			{ "vdGroups", "frmGroups" },
			{ "vdXProperties", "frmShowXProperties" },
		};

		static MethodInfo getShow(Type valueType)
		{
			string name;
			if (valueType == null || !mDialogs.TryGetValue(valueType.Name, out name)) return null;
			Type dlg = typeof(vdDialogEditor).Assembly.GetType("MiviTro.Professional.Dialogs." + name, false);
			if (dlg == null) return null;
			MethodInfo m = dlg.GetMethod("Show", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(vdDocument) }, null);
			if (m == null) m = dlg.GetMethod("Show", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(vdDocument), valueType }, null);
			return m;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			if (doc == null || context == null || context.PropertyDescriptor == null || getShow(context.PropertyDescriptor.PropertyType) == null)
				return UITypeEditorEditStyle.None;
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (value == null) return value;
			ThrowEditValue(context, provider, value);
			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			MethodInfo show = getShow(value.GetType());
			if (doc == null || show == null) return value;
			object[] args = show.GetParameters().Length == 1 ? new object[] { doc } : new object[] { doc, value };
			show.Invoke(null, args);
			return value;
		}
	}
}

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
	/// The dialog is found by the name of the value's type or of the property, and its static Show(vdDocument) or
	/// Show(vdDocument, table) is called; a collection with no dialog of its own opens the editor its class names.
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
			{ "vdDimstyles", "frmDimStyles" },
			{ "PointStyleMode", "frmPointStyle" },
			{ "PointStyleSize", "frmPointStyle" },
		};

		static MethodInfo getShow(PropertyDescriptor property)
		{
			string name;
			if (property == null) return null;
			Type valueType = property.PropertyType;
			if (!mDialogs.TryGetValue(valueType.Name, out name) && !mDialogs.TryGetValue(property.Name, out name)) return null;
			Type dlg = typeof(vdDialogEditor).Assembly.GetType("MiviTro.Professional.Dialogs." + name, false);
			if (dlg == null) return null;
			MethodInfo m = dlg.GetMethod("Show", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(vdDocument) }, null);
			if (m == null) m = dlg.GetMethod("Show", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(vdDocument), valueType }, null);
			return m;
		}

		/// <summary>The editor the class of the property's type names, when it is another one (the collections' editor).</summary>
		static UITypeEditor getTypeEditor(ITypeDescriptorContext context)
		{
			UITypeEditor editor = TypeDescriptor.GetEditor(context.PropertyDescriptor.PropertyType, typeof(UITypeEditor)) as UITypeEditor;
			return editor is vdDialogEditor ? null : editor;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			if (doc == null || context == null || context.PropertyDescriptor == null) return UITypeEditorEditStyle.None;
			if (getShow(context.PropertyDescriptor) != null) return UITypeEditorEditStyle.Modal;
			UITypeEditor editor = getTypeEditor(context);
			return editor == null ? UITypeEditorEditStyle.None : editor.GetEditStyle(context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (value == null) return value;
			ThrowEditValue(context, provider, value);
			vdDocument doc = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
			if (doc == null || context.PropertyDescriptor == null) return value;
			MethodInfo show = getShow(context.PropertyDescriptor);
			if (show == null)
			{
				UITypeEditor editor = getTypeEditor(context);
				return editor == null ? value : editor.EditValue(context, provider, value);
			}
			object[] args = show.GetParameters().Length == 1 ? new object[] { doc } : new object[] { doc, value };
			show.Invoke(null, args);
			// the dialog sets the document's values itself (the point style); the grid gets them back and does not set the old one again
			return context.Instance is Array ? value : context.PropertyDescriptor.GetValue(context.Instance);
		}
	}
}

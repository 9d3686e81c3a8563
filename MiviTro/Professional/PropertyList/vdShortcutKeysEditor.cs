using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace MiviTro.Professional.PropertyList
{
	/// <summary>Edits a Keys property from a drop-down list of the keys.</summary>
	public class vdShortcutKeysEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (service == null || !(value is Keys)) return value;
			ListBox list = new ListBox();
			list.BorderStyle = BorderStyle.None;
			foreach (string name in Enum.GetNames(typeof(Keys)))
				if (!list.Items.Contains(name)) list.Items.Add(name);
			list.SelectedItem = ((Keys)value).ToString();
			list.Height = list.ItemHeight * 12;
			list.Click += delegate { service.CloseDropDown(); };
			service.DropDownControl(list);
			if (list.SelectedItem == null) return value;
			return (Keys)Enum.Parse(typeof(Keys), (string)list.SelectedItem);
		}
	}
}

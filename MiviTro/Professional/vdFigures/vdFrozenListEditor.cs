/*
 * Provides a modal property-grid editor for choosing layer names for a drawing object's property.
 * It gathers the layers of the object's document that are visible on forms and not deleted. It
 * adds those of each external reference of the top-most document, prefixed with the reference's
 * file name and a bar. It shows them with the current selection in a string-array dialog. A new
 * array is returned only when the dialog ends with Yes; in every other path the incoming value
 * comes back as it was.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.Dialogs;


namespace MiviTro.Professional.vdFigures
{
	//SUPPRESS293	
    /// <summary>
    /// vdFrozenListEditor
    /// </summary>

	public class vdFrozenListEditor : MiviTro.Serialize.CustomizeUITypeEditor
	{
		/// <summary>
		/// The title comes from the globalized dictionary, so it follows the active language, and
		/// derived editors in the assembly can replace it.
		/// </summary>
		internal virtual string DialogTitle
		{
			get
			{
				return MiviTro.Serialize.GlobalizedDictionary.Dictionary["Layer Names"];
			}
		}
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			// Modal makes the property grid show an ellipsis button that calls EditValue.
			return UITypeEditorEditStyle.Modal;
		}
		
      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,object value)
      {
		  base.ThrowEditValue(context,provider,value);
         IWindowsFormsEditorService edSvc = null;

         if (provider != null)
			 edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
         // Without the Windows Forms editor service no dialog can be shown, so the value passes
         // through untouched.
         if (edSvc != null)
         {
            // Only vdBaseObject instances are handled; for any other instance the value is
            // returned unchanged.
            vdBaseObject obj = context.Instance as vdBaseObject;//Which element is calling the object
            if (obj != null)
            {
               //get the layers from the parent document of the object

               TableNameArray NameArray = new TableNameArray();

              

               // With no document the choice list stays empty, yet the dialog still opens.
               if(obj.Document!=null)
               {
                  foreach (vdLayer Layer in obj.Document.Layers)
                  {
                    if(Layer.VisibleOnForms && !Layer.Deleted)
                     NameArray.AddItem(Layer.Name);
                  }

                  // Names are prefixed so layers with equal names in different references stay
                  // apart, e.g. reference file "site" with layer "Walls" gives "site|Walls".
                  foreach (vdDocument vdDoc in obj.Document.TopMostDocumet.ExternalReferences)
                  {
                    foreach (vdLayer Layer in vdDoc.Layers)
                    {
                      if (Layer.VisibleOnForms && !Layer.Deleted)
                        NameArray.AddItem(vdGlobals.GetFileNameWithoutExtension( vdDoc.FileName) + "|"+Layer.Name);
                    }
                  }

               }

               TableNameArray SelArray = new TableNameArray();
               SelArray.AddRange(value as StringArray);

               frmStringArrayEditor FormDlgStringArrayEditor = null;
               

				   FormDlgStringArrayEditor = frmStringArrayEditor.Show(DialogTitle, SelArray, NameArray,obj.Document);

               // Only Yes counts as acceptance; the chosen names are copied into a new
               // TableNameArray rather than handing back the dialog's own array.
               if (FormDlgStringArrayEditor.DialogResult == DialogResult.Yes)
               {
                  TableNameArray myValue = new TableNameArray();
                  myValue.AddRange(FormDlgStringArrayEditor.mArray);
                  return myValue;
               }
               else
               {
                   return value;
               }
            }
         }
         return value;
      }
   }

  
}

/*
 * Provides a modal property-grid editor for choosing model section names on a viewport. It lists
 * the enabled, non-deleted section clips of the viewport document's model. It shows them beside
 * the current selection in a string-array dialog. It returns a new array of the picked names only
 * when the dialog ends with Yes, and otherwise returns the original value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.Dialogs;


namespace MiviTro.Professional.vdFigures
{
	//SUPPRESS293	
    /// <summary>
    /// vdIgnoreModelSectionsListEditor
    /// </summary>
	public class vdIgnoreModelSectionsListEditor : MiviTro.Serialize.CustomizeUITypeEditor
	{
		internal virtual string DialogTitle
		{
			get
			{
				// The title is looked up through the globalized dictionary, so it is shown in the
				// active language.
				return MiviTro.Serialize.GlobalizedDictionary.Dictionary["Model Section Names"];
			}
		}
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
		
      public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider,object value)
      {
         base.ThrowEditValue(context,provider,value);
         IWindowsFormsEditorService edSvc = null;
         if(provider != null)
           edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
         // No editor service means no dialog can be shown, so the value is returned unchanged.
         if (edSvc != null)
         {
            // Only viewports are handled; any other instance falls through to return the original
            // value.
            vdViewport obj = context.Instance as vdViewport;//Which element is calling the object
            if (obj != null)
            {
               //get the enabled sections from the model of the parent document of the object
               TableNameArray NameArray = new TableNameArray();
               if(obj.Document!=null)
               {
                  foreach (vdSectionClip Section in obj.Document.Model.Sections)
                  {
                    // Disabled or deleted sections are left out of the choices.
                    if ( !Section.Deleted && Section.Enable)
                     NameArray.AddItem(Section.Name);
                  }  
               }

               TableNameArray SelArray = new TableNameArray();
               // The current selection is copied so the dialog edits its own list, not the
               // property's array.
               SelArray.AddRange(value as StringArray);

               frmStringArrayEditor FormDlgStringArrayEditor= null;
               FormDlgStringArrayEditor= frmStringArrayEditor.Show(DialogTitle, SelArray, NameArray,obj.Document);


               // Any result other than Yes discards the dialog's edits.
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

/*
 * Opens the hatch dialog from a property grid as a modal editor and returns whatever the dialog
 * returns as the new value. EditValue looks at context.Instance to decide what to hand to
 * frmGetHatchDialog.Show: a multi-selection array, a document, a single figure, a hatch figure, or
 * else the value itself. Each dialog call also gets the document from
 * TypeConverterUtilities.getDocument. With no editor service, or when no case matches, the
 * incoming value comes back unchanged.
 */
using System;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Dialogs;
using MiviTro.Serialize;
using MiviTro.Professional.Utilities;
using MiviTro.Geometry;
using MiviTro.Generics;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Provides a user interface for editing a <see cref="vdHatchProperties"/> .
    /// </summary>
    public class vdHatchPropertiesEditor : MiviTro.Serialize.CustomizeUITypeEditor
    {
        #region UITypeEditor methods - Support Code

        /// <summary>
        /// see base class.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the grid offer a button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }
        #endregion
        #region UITypeEditor methods - Main Code
        /// <summary>
        /// see base class.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="provider"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object EditValue(ITypeDescriptorContext context,
                                         System.IServiceProvider provider, object value)
        {
            base.ThrowEditValue(context, provider, value);
            //get an editor service
            IWindowsFormsEditorService edSvc = null;
            // With no provider or no editor service, nothing is shown and control falls through to
            // returning value.
            if (provider != null)
                edSvc = provider.GetService(typeof(IWindowsFormsEditorService))
                 as IWindowsFormsEditorService;
            if (edSvc != null)
            {
                vdDocument dwg = MiviTro.Professional.Utilities.TypeConverterUtilities.getDocument(context);
                // A multi-selection arrives as an array of the selected objects.
                if (context.Instance is Array)
                {
                    object[] vals = (object[])context.Instance;
                    vdArray<vdFigure> ss = new vdArray<vdFigure>();
                    bool allFigures = true;
                    IvdHatchFigure myhatch = null;
                    foreach (object ob in vals)//check if all objects are vdFigures
                    {
                        // Keeps the first hatch figure whose HatchProperties is set; one with null
                        // properties is replaced by the next element's cast, which may be null.
                        if (myhatch == null || myhatch.HatchProperties == null)
                            myhatch = ob as IvdHatchFigure;
                        if (!(ob is vdFigure))
                            allFigures = false;
                        else
                            ss.AddItem(ob as vdFigure);
                    }
                    // A selection mixing figures and other objects edits one hatch properties
                    // object instead of the figures.
                    if (!allFigures)
                    {
                        vdHatchProperties hatch = null;
                        if (myhatch != null)
                            hatch = myhatch.HatchProperties;
                        // When no selected object supplies properties, a new set is tied to the
                        // document before the dialog edits it.
                        if (hatch == null)
                        {
                            hatch = new vdHatchProperties();
                            hatch.SetUnRegisterDocument(dwg);
                        }
                        return frmGetHatchDialog.Show(hatch, dwg);
                    }
                    else
                    {
                        // Copies just the first Count entries so the dialog gets an array holding
                        // exactly the collected figures.
                        vdFigure[] figs = new vdFigure[ss.Count];
                        System.Array.Copy(ss.ArrayItems, figs, ss.Count);
                        return frmGetHatchDialog.Show(figs, dwg);
                    }
                }
                // Checks run in this order, so an instance that is both a vdFigure and an
                // IvdHatchFigure is edited through the figure-array overload.
                if (context.Instance is vdDocument)
                    return frmGetHatchDialog.Show((context.Instance as vdDocument).ActiveHatchProperties, dwg);
                if (context.Instance is vdFigure)
                    return frmGetHatchDialog.Show(new vdFigure[] { context.Instance as vdFigure } , dwg);
                if (context.Instance is IvdHatchFigure)
                    return frmGetHatchDialog.Show((context.Instance as IvdHatchFigure).HatchProperties, dwg);
                if (value is vdHatchProperties)
                    return frmGetHatchDialog.Show(value as vdHatchProperties, dwg);
            }
            return value;
        }

        #endregion
        #region UITypeEditor methods - Painting Code
        /// <summary>
        /// see base class.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // No preview is drawn next to the value in the grid.
            return false;
        }
        #endregion
    }
}

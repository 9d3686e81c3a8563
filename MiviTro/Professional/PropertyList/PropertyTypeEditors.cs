/*
 * Provides property-grid editors that let the user pick values in the drawing or through file and
 * folder dialogs. Every editor calls base.ThrowEditValue before doing anything else. The picking
 * editors offer a modal editor only when the document found from the context has an active action
 * control, and report no editor otherwise. Values are stored in world coordinates, while the
 * document's ActionUtility picks in user coordinates, so points are converted with
 * World2UserMatrix and User2WorldMatrix on the way in and out. A cancelled pick returns the
 * original value.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using MiviTro.Actions;
using MiviTro.Geometry;
using System.IO;
using MiviTro.Serialize;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.Utilities;
using MiviTro.Render;

namespace MiviTro.Professional.PropertyList
{
    public class getDCSBoxUITypeEditor : CustomizeUITypeEditor
    {
        /// <summary>
        /// No document or no active action control means the grid shows no editor button.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            MiviTro.Professional.vdObjects.vdDocument doc = TypeConverterUtilities.getDocument(context);
            if (doc == null || doc.ActiveActionControl == null)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Non-Box values pass through untouched, before any document lookup.
            if (!(value is Box)) return value;
            base.ThrowEditValue(context, provider, value);

            MiviTro.Professional.vdObjects.vdDocument doc = TypeConverterUtilities.getDocument(context);
            Box objBox = (Box)value;
            // A copy of the original box is returned on cancel, so the caller gets an equal but
            // distinct Box.
            object clone = new Box(objBox);
            Box regBox = null;
            doc.Prompt("Pick Window Points:");
            // The picked view-space rectangle is returned as it is when the pick succeeds.
            StatusCode status = doc.ActionUtility.getUserRectViewCS(null, out regBox);
            doc.Prompt(null);
            if (status != StatusCode.Succeeded)
                return clone; //Canceled
            else
                return regBox;
        }
    }

    public class gPointsTypeEditor : CustomizeUITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            MiviTro.Professional.vdObjects.vdDocument doc = TypeConverterUtilities.getDocument(context);
            if (doc == null || doc.ActiveActionControl == null)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            base.ThrowEditValue(context, provider, value);

            MiviTro.Professional.vdObjects.vdDocument doc1 = TypeConverterUtilities.getDocument(context);

            // The edited figure, when the grid instance is one, is handed to the points dialog
            // with the document and control.
            vdFigure figure = null;
            if (context != null)
            {
                figure = context.Instance as vdFigure;
            }


            // gPoints is tried before Vertexes; any other value type is returned unchanged.
            gPoints pts = value as gPoints;
            if (pts != null) return frmEditPointsDialog.Show(doc1, pts, doc1.ActiveActionControl, figure);
            Vertexes vertexes = value as Vertexes;

            if (vertexes != null) return frmEditPointsDialog.Show(doc1, vertexes, doc1.ActiveActionControl, figure);

            return value;
        }
    }

    public class vdPickVectorDialog : CustomizeUITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            MiviTro.Professional.vdObjects.vdDocument doc = TypeConverterUtilities.getDocument(context);
            if (doc == null || doc.ActiveActionControl == null)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            base.ThrowEditValue(context, provider, value);

            vdDocument doc = TypeConverterUtilities.getDocument(context);
            if (doc == null)
                return value;

            // Cancelling either pick returns the original value, so the property is only replaced
            // when both points are given.
            doc.Prompt("Origin point:");
            gPoint orig = doc.ActionUtility.getUserPoint() as gPoint;
            doc.Prompt(null);
            
            if (orig == null) 
                return value;

            // The origin is picked in user coordinates, which the rubber band's reference point
            // needs, so it is passed as it is.
            doc.Prompt("Target position:");
            gPoint pt2 = doc.ActionUtility.getUserRefPoint(orig) as gPoint;
            doc.Prompt(null);

            if (pt2 == null) 
                return value;

            // Both points are in user coordinates and are converted to world before the vector is
            // built.
            pt2 = doc.User2WorldMatrix.Transform(pt2);
            return new Geometry.Vector(doc.User2WorldMatrix.Transform(orig), pt2);

        }
    }

    public class vdPickPointDialog : CustomizeUITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            MiviTro.Professional.vdObjects.vdDocument doc = TypeConverterUtilities.getDocument(context);
            if (doc == null || doc.ActiveActionControl == null)
            {
                return UITypeEditorEditStyle.None;
            }
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            base.ThrowEditValue(context, provider, value);

            MiviTro.Professional.vdObjects.vdDocument doc = TypeConverterUtilities.getDocument(context);
            // An existing point is converted to user coordinates and used as the rubber-band
            // reference; otherwise a plain point is picked.
            gPoint pt = value as gPoint;
            object o = null;
            if (pt != null)
            {
                pt = doc.World2UserMatrix.Transform(pt);
                o = doc.ActionUtility.getUserRefPoint(pt);
            }
            else
                o = doc.ActionUtility.getUserPoint();

            gPoint r = o as gPoint;
            if (r == null) return value;

            // The picked user point is converted to world, matching how the property stores
            // points.
            r = doc.User2WorldMatrix.Transform(r);
            return r;

        }
    }

    public class vdFileOpenDialog : CustomizeUITypeEditor
    {
        /// <summary>
        /// Dialog filter that subclasses override; vdFileImageOpenDialog swaps in image types.
        /// </summary>
        public virtual string FileFilter
        {
            get
            {
                 return "VDML files (*.vdml)|*.vdml|vdcl files(*.vdcl)|*.vdcl|VDF files (*.vdf)|*.vdf|All files (*.vdf;*.vdml;*.vdcl)|*.vdf;*.vdml;*.vdcl";
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            base.ThrowEditValue(context, provider, value);
            string file = value as string;

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.ShowReadOnly = false;
            dlg.Filter = this.FileFilter;
            dlg.RestoreDirectory = true;
            dlg.AddExtension = true;

            dlg.FileName = file;

            // The default extension and start folder come from the current value, and any
            // exception here leaves them unset.
            try
            {
                dlg.DefaultExt = MiviTro.Serialize.Activator.GetExtension( file );
                dlg.InitialDirectory = Path.GetDirectoryName(file);
            }
            catch
            {
                //initial directory and default extention is global (not document specific)
            }

            // OK replaces the value with the chosen path; cancel keeps the old value.
            if (FenberelDialogs.ShowDialog(dlg, TypeConverterUtilities.getDocument(context), null) == DialogResult.OK)
            {
                value = dlg.FileName;
            }
            return value;
        }
    }

    public class vdFileImageOpenDialog : vdFileOpenDialog
    {
        public override string FileFilter
        {
            get
            {
                return "All Images(*.bmp;*.gif;*.jpg;*.tif;*.ico;*.png)|*.bmp;*.gif;*.jpg;*.tif;*.ico;*.png|Bitmaps (*.bmp)|*.bmp|GIF Files (*.gif)|*.gif|JPEG Files (*.jpg)|*.jpg|TIFF Files (*.tif)|*.tif|ICO Files (*.ico)|*.ico|PNG Files (*.png)|*.png||";
            }
        }
    }

    public class vdFolderOpenDialog : CustomizeUITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            base.ThrowEditValue(context, provider, value);
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.RootFolder = Environment.SpecialFolder.Desktop;
            DialogResult result = FenberelDialogs.ShowDialog(dlg, TypeConverterUtilities.getDocument(context), null);

            // The chosen folder is appended after a semicolon. For example, value A with folder B
            // gives A;B, and a null value gives ;B. Cancel leaves the value unchanged.
            if (result == DialogResult.OK)
                value = value + ";" + dlg.SelectedPath;

            return value;
        }
    }
}

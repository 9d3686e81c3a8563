using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Geometry;
using System.ComponentModel;
using MiviTro.Render;
using MiviTro.Professional.vdObjects;
using MiviTro.Generics;
using MiviTro.Actions;



using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Advanced.Render;

namespace MiviTro.Professional.vdFigures
{
	/// <summary>
	/// vdPointCloud. Represents a Point Cloud figure
	/// </summary>
	[Guid("0EE59317-C4A7-49D7-AB78-CBEB6A5BE88A")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComDefaultInterface(typeof(IvdPointCloud))]
	[ComVisible(true)]
	public class vdPointCloud : vdFigure, IvdPointCloud
	{
        gPoints mPoints;
        Int32Array mColors;
        Matrix mMatrix = new Matrix();
        int mPointSize = 8;
        int mdigitQuality = 4;
        internal Int32UniqueArray mDrawIndexes;
        internal Color pointSelectionColor = Color.Red;

        /// <summary>
        /// Creates a new instance of a vdPointCloud object
        /// </summary>
        public vdPointCloud()
        {
        }

        /// <summary>
        /// Creates a new instance of a vdPointCloud object
        /// </summary>
        public vdPointCloud(vdDocument doc)
            : this()
        {
            this.SetUnRegisterDocument(doc);
            setDocumentDefaults();
        }

        /// <summary>
        /// Creates a new instance of a vdPointCloud object
        /// </summary>
        /// <param name="doc">Parent document</param>
        /// <param name="pts">Set of points</param>
        public vdPointCloud(vdDocument doc, gPoints pts)
            : this(doc)
        {
            this.mPoints = pts;
        }

        /// <summary>
        /// Gets/Sets the pixel around the center to ignore points
        /// </summary>
        [Browsable(true), GlobalizedCategory("Geometry"), GlobalizedDisplayName("digitQuality"), GlobalizedDescription("Pixel around the center to ignore points.")]
        public virtual int digitQuality
        {
            get
            {
                return mdigitQuality;
            }
            set
            {
                if (!RaiseOnBeforeModify("digitQuality", value))
                    return;
                this.AddHistory("digitQuality", value);
                mdigitQuality = value;
                RaiseOnAfterModify("digitQuality");
            }
        }


        /// <summary>
        /// Gets/Sets the size,in pixels, of cross draw
        /// </summary>
        [Browsable(true), GlobalizedCategory("Geometry"), GlobalizedDisplayName("PointSize"), GlobalizedDescription("The size of draw cross in pixels.")]
        [ScriptSerialize]
        public virtual int PointSize
        {
            get
            {
                // Negative or zero stored sizes read as at least 1; the raw value is kept and
                // serialized.
                return Math.Max(1, Math.Abs(mPointSize));
            }
            set
            {
                if (!RaiseOnBeforeModify("PointSize", value))
                    return;
                this.AddHistory("PointSize",value);
                mPointSize = value;
                RaiseOnAfterModify("PointSize");
            }
        }

        /// <summary>
        /// Gets/Sets the matrix to tranform points from object to document coordinate system
        /// </summary>
        [ScriptSerialize]
        public Matrix ECSMatrix
        {
            get
            {
                if (mMatrix == null)
                    mMatrix = new Matrix();
                return mMatrix;
            }
            set
            {
                if (!RaiseOnBeforeModify("ECSMatrix", value))
                    return;
                AddHistory("ECSMatrix", value);
                // A null value resets to identity; otherwise the values are copied into the
                // existing matrix.
                if (value == null)
                    mMatrix = new Matrix();
                else
                    mMatrix.CopyFrom(value);
                RaiseOnAfterModify("ECSMatrix");
            }
        }

        /// <summary>
        /// Gets/Sets an array holding the points
        /// </summary>
		[Browsable(false), ScriptSerialize()]
        public gPoints points
        {
            get
            {
                return mPoints;
            }
            set
            {
                mPoints = value;
            }
        }

        /// <summary>
        /// Gets/Sets an array holding point RGB colors, as integers. 
        /// Color format is B | (G << 8) | (R << 16)
        /// </summary>
		[Browsable(false), ScriptSerialize()]
        public Int32Array Colors
        {
            get
            {
                return mColors;
            }
            set
            {
                mColors = value;
            }
        }

        /// <summary>
        /// Gets points count in set
        /// </summary>
        public virtual int Count
        {
            get
            {
                if (points == null)
                    return 0;
                return points.Count;
            }
        }

        /// <summary>
        /// Gets a point at given index in local coordinates
        /// </summary>
        /// <param name="index">Zero based index</param>
        /// <param name="x">Point x coordinate</param>
        /// <param name="y">Point y coordinate</param>
        /// <param name="z">Point z coordinate</param>
        public virtual void GetPointAt(int index, ref double x, ref double y, ref double z)
        {
            if (points == null)
                return;
            gPoint pt = points[index];
            x = pt.x;
            y = pt.y;
            z = pt.z;
        }

        /// <summary>
        /// Gets a point color at given index
        /// </summary>
        /// <param name="index">Zero based index</param>
        /// <param name="red">Red component(0-255) </param>
        /// <param name="green">Green component(0-255) </param>
        /// <param name="blue">Blue component(0-255) </param>
        /// <returns>True, if point color successfully gotten</returns>
        public virtual bool GetColorAt(int index, ref byte red, ref byte green, ref byte blue)
        {
            if (Colors == null)
                return false;
            int color = Colors[index];
            red = (byte)((color >> 16) & 255);
            green = (byte)((color >> 8) & 255);
            blue = (byte)(color & 255);
            return true;
        }

        /// <summary>
        /// Returns a string describing the object and its points count
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " (" + Count.ToString() + " points)";
        }

        /// <summary>
        /// Gets the BoundingBox of vdPointCloud
        /// </summary>
        public override Box BoundingBox
        {
            get
            {
                // Double-checked: the box is built from local points once, then moved to world
                // space by the object matrix.
                if (mBoundBox.IsEmpty)
                {
                    lock (this)
                    {
                        if (mBoundBox.IsEmpty)
                        {
                            double x = 0f, y = 0, z = 0;
                            for (int i = 0; i < this.Count; i++)
                            {
                                GetPointAt(i, ref x, ref y, ref z);
                                mBoundBox.AddPoint(x, y, z);
                            }
                        }
                        // The box is transformed each time this block runs, including when another
                        // thread filled it between the two checks.
                        this.mBoundBox.TransformBy(ECSMatrix);
                        return this.mBoundBox;
                    }
                }
                else
                    return this.mBoundBox;
            }
        }

        /// <summary>
        /// Do a deep copy of specified primary regardless of ChangePriority or ObjectLockedForModification of this object
        /// </summary>
        /// <param name="_from">The vdPrimary to do copy with</param>
        /// <param name="thisdocument">Makes this document primary's owner, if the parameter is null then primary's owner will be "_from" object's owner else "thisdocument" will be primary's owner</param>
        public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
        {
            if (this == _from)
                return;
            base.MatchProperties(_from, thisdocument);
            vdPointCloud from = _from as vdPointCloud;
            if (from == null)
                return;
            if (from.points != null)
                this.points = from.points.Clone() as gPoints;
            else
                this.points = null;

            this.ECSMatrix = from.ECSMatrix;
            this.PointSize = from.PointSize;
            this.digitQuality = from.digitQuality;
            
            // Colours are copied only when the source has them; a null source clears this cloud's
            // colours.
            if (from.Colors != null)
                this.Colors = new Int32Array(from.Colors.ArrayItems);
            else
                this.Colors = null;
        }

        /// <summary>
        /// This method transforms entity and  all sub elements to a new world coordinate system with the given matrix
        /// </summary>
        /// <param name="mat">Transformation matrix, can be result of multiplication of the type Matrix mat1=mat2*mat3; </param>
        public override void Transformby(Matrix mat)
        {
            if (mat.IsUnitMatrix())
                return;
            // Only the object matrix changes; stored points stay in local coordinates.
            ECSMatrix *= mat;
            base.Transformby(mat);
        }

        /// <summary>
        /// This method is used internally to find grip points in the case of editing an entity in the drawing.
        /// </summary>
        /// <param name="object2viewcs">Transformation Matrix from World Coordinate System to View Coordinate System</param>
        /// <param name="mode">Specify the tiType of gripPoint </param>
        /// <param name="pickPoi">3D picking point, picked by user with osnap on screen ,specified in world coordinates </param>
        /// <param name="LastPoi">3D picking point , specified in world coordinates </param>
        /// <param name="SegCount">Grip point index</param>
        /// <param name="osnaps">OsnapPoints to push the additional points that are found</param>
        /// <returns>true if it successfully finds grips, else returns false</returns>
        public override bool getOsnapPoints(Matrix object2viewcs, OsnapMode mode, gPoint pickPoi, gPoint LastPoi, int SegCount, OsnapPoints osnaps)
        {
            if (mode != OsnapMode.OnPointOsnapMode)
                return false;
            // SegCount selects which point to snap to; -1 or an index past the end gives no snap
            // point.
            if (SegCount == -1 || SegCount >= Count)
                return false;
            double x = 0, y = 0, z = 0;
            GetPointAt(SegCount, ref x, ref y, ref z);
            // Local point mapped to world space by the object matrix before it is offered as a
            // snap point.
            osnaps.AddItem(new OsnapPoint(ECSMatrix.Transform(x, y, z), mode, object2viewcs, Matrix.Identity,
                OsnapPoint.PointCoordSystem.World, this, osnaps.RenderingObject as IvdRenderViewProperties));
            return true;
        }

        ObjectForIdResult DrawItem(PointCloudDrawId.drawpointCross_delegate drawpointCros_func, vdRender render, double x, double y, double z, byte red, byte green, byte blue, bool usecolor, int half_pointsize, int index)
        {
            ObjectForIdResult ret = ObjectForIdResult.Continue;
            if (this.OnDrawItem(render, x, y, z, red, green, blue, usecolor, half_pointsize, index))
            {
                ret = drawpointCros_func(render, x, y, z, red, green, blue, usecolor, half_pointsize, index);
            }
            return ret;
        }

        void drawtext(vdRender render, double x, double y, double z, byte red, byte green, byte blue, bool usecolor, int half_pointsize, int index)
        {
            Matrix m = new Matrix();
            string txt = index.ToString();
            MiviTro.Render.grTextStyle grFontOriginal = MiviTro.Render.grTextStyle.GetDefaultRes();

            MiviTro.Geometry.Box text_box = grFontOriginal.GetBaseTextBox(txt, null);

            double left = text_box.Left;
            double width = text_box.Width;
            double top = grFontOriginal.TopLeftOffsetY;
            double height = top + grFontOriginal.Ascent + grFontOriginal.Descent + half_pointsize * 2;

            double ox = -left - width / 2d;
            double fc = 20d / grFontOriginal.Ascent;
            m.ScaleMatrix(fc, -fc, 1.0);
            m.TranslateMatrix(ox * fc, -height * fc, 0d);

            m.TranslateMatrix(x, y, z);
            render.PushMatrix(m);
            render.DrawString(this, grFontOriginal, null, txt, text_box);
            render.PopMatrix();
        }

        /// <summary>
        /// This method raises when a point will draw
        /// </summary>
        /// <param name="render">vdRender</param>
        /// <param name="x">The x coordinate of point</param>
        /// <param name="y">The y coordinate of point</param>
        /// <param name="z">The z coordinate of point</param>
        /// <param name="red">Red of color point (0 to 255)</param>
        /// <param name="green">Green of color point (0 to 255) </param>
        /// <param name="blue">Blue of color point (0 to 255) </param>
        /// <param name="usecolor">If user wants to change the color</param>
        /// <param name="half_pointsize">Half of size of the point</param>
        /// <param name="index">The index of the point into points gpoints array</param>
        /// <returns>If false point will not draw else point will draw </returns>
        public virtual bool OnDrawItem(vdRender render, double x, double y, double z, byte red, byte green, byte blue, bool usecolor, int half_pointsize, int index)
        {
            return true;
        }

        /// <summary>
        /// This method is used internally to draw the entity to a device context with given transformation matrix
        /// </summary>
        /// <param name="render">Render class to be used to draw the entity</param>
        /// <returns>StatusDraw current vdRender status</returns>
        public override vdRender.DrawStatus Draw(vdRender render)
        {
            lock (this)
            {

                // In shaded modes without edges the cloud is not drawn at all for these render
                // modes.
                if (render.Display == vdRender.DisplayMode.Solid && !render.IsDrawEdgeOn)
                {
                    if (render.RenderMode == vdRender.Mode.OpenGLMode || render.RenderMode == vdRender.Mode.RenderingMode || render.RenderMode == vdRender.Mode.GdiMode)
                        return render.StatusDraw;
                }
                if (base.Draw(render) == vdRender.DrawStatus.Successed)
                {
                    // The static thinning grid is shared by all clouds, so drawing is serialised
                    // on it and it is cleared before the lock is released.
                    lock (screenxy)
                    {
                        PointCloudDrawId d1 = new PointCloudDrawId(render, this);
                        render.LockToPixelMatrix();
                        if (render.IsOpenGLRender)
                        {
                            // GL_COLOR_MATERIAL is enabled so glColor calls colour the vertices;
                            // the enable state is saved and restored around the draw.
                            MiviTro.Render.OpenGL.OpenGLImports.glPushAttrib(MiviTro.Render.OpenGL.OpenGLImports.AttribMask.GL_ENABLE_BIT);
                            MiviTro.Render.OpenGL.OpenGLImports.glEnable(MiviTro.Render.OpenGL.OpenGLImports.GLCap.GL_COLOR_MATERIAL);
                        }
                        // Points are evaluated in parallel only for a selection render with
                        // parallel selection turned on.
                        d1.Evaluate_For(render is RenderSelect && (render.GlobalProperties.UseParallelFor & vdRenderGlobalProperties.UseParallelForEnum.SelectionOn) == vdRenderGlobalProperties.UseParallelForEnum.SelectionOn);

                        if (render.IsOpenGLRender)
                        {
                            MiviTro.Render.OpenGL.OpenGLImports.glPopAttrib();
                        }
                        // Hits collected by the selection cross callback are handed to the
                        // selection render as one entry.
                        if (render is RenderSelect)
                        {
                            if (d1.segments.Count > 0)
                                ((RenderSelect)render).SelectedObjects.Add(d1.segments);

                        }
                        render.UnLockToPixelMatrix();
                        Array.Clear(screenxy, 0, screenxy.Length);
                    }

                }

                AfterDraw(render);
                return render.StatusDraw;
            }
        }

        /// <summary>
        /// Explode vdPointCloud object
        /// </summary>
        public override vdEntities Explode()
        {
            vdEntities ents = new vdEntities();
            ents.SetUnRegisterDocument(this.Document);
            if (this.Document != null)
            {
                // Extended-property matching and undo recording are suspended while the points are
                // created, and restored in reverse order.
                this.Document.PushMatchXproperties(vdDocument.MatchXpropertiesFlag.None);
                this.Document.UndoHistory.PushEnable(false);

            }
            for (int i = 0; i < this.Count; i++)
            {
                double x = 0, y = 0, z = 0;
                this.GetPointAt(i, ref x,ref y,ref z);
                vdPoint pt = new vdPoint(this.Document,new gPoint(x,y,z));
                // Each point takes the cloud's common properties, then its own colour if the cloud
                // has colours.
                pt.MatchProperties(this, this.Document);
                byte red = 0;
                byte green = 0;
                byte blue = 0;
                if (this.GetColorAt(i, ref red,ref green,ref blue))
                {
                    pt.PenColor = new vdColor(Color.FromArgb(red, green, blue));
                }
                pt.AlignToView = true;
                // Points are created in local coordinates and moved to world space afterwards.
                pt.Transformby(this.ECSMatrix);
                ents.AddItem(pt);
            }
            if (this.Document != null)
            {
                this.Document.PopMatchXproperties();
                this.Document.UndoHistory.PopEnable();
            }

            return ents;
        }

        /// <summary>
        /// Serialize the object to the given Serializer.
        /// </summary>
        /// <param name="serializer"></param>
        public override void Serialize(Serializer serializer)
        {
            base.Serialize(serializer);
            serializer.Serialize(this.mdigitQuality, "digitQuality");
            serializer.Serialize(this.mPointSize, "PointSize");
            serializer.Serialize(this.mMatrix, "ECSMatrix");

            vdExportFlagsEnum old = serializer.vdExportFlags;
            // Points and colours are always written in script form; the caller's flags are
            // restored afterwards.
            serializer.vdExportFlags |= vdExportFlagsEnum.ExportForScript;
            serializer.Serialize(this.mPoints, "points");
            serializer.Serialize(this.mColors, "Colors");
            serializer.vdExportFlags = old;
        }

        /// <summary>
        /// DeSerialize the object from the given DeSerializer.
        /// </summary>
        /// <param name="deserializer"></param>
        /// <param name="fieldname"></param>
        /// <param name="value"></param>
        /// <returns></returns>
		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            if (base.DeSerialize(deserializer, fieldname, value))
                return true;
            if (fieldname == "digitQuality")
                this.mdigitQuality = (int)value;
            else if (fieldname == "PointSize")
                this.mPointSize = (int)value;
            else if (fieldname == "ECSMatrix")
                this.mMatrix = (Matrix)value;
            else if (fieldname == "points")
                this.mPoints = (gPoints)value;
            else if (fieldname == "Colors")
                this.mColors = (Int32Array)value;
            else
                return false;
            return true;
        }

        /// <summary>
        /// Import a las file
        /// </summary>
        /// <param name="filename">The path with the file</param>
        /// <param name="mergePoints">True if you want to continue from old position of previously imported file otherwise false</param>
        public bool ImportFromFile(string filename,bool mergePoints=false)
        {
#if OPENLAS
            if (!MiviTro.OpenLas.Native.isValid)
#endif
            {
                if (this.Document != null)
                    this.Document.RaiseGenericError("vdPointCloud.ImportFromFile", "Unsupported File Format");
                return false;
            }
#if OPENLAS
                
            try
            {
                MiviTro.OpenLas.Native.LAS_HEADER header = new MiviTro.OpenLas.Native.LAS_HEADER();
                IntPtr handle = MiviTro.OpenLas.Native.LAS_Reader_open(filename, ref header);
                if (handle == IntPtr.Zero)
                    return false;

                string generating_software = System.Text.Encoding.ASCII.GetString(header.generating_software);
                int find = generating_software.IndexOf('\0');
                if (find >= 0)
                    generating_software = generating_software.Substring(0, find);

                MiviTro.OpenLas.Native.LAS_POINT_RECORD pr = new MiviTro.OpenLas.Native.LAS_POINT_RECORD();

                gPoints pts = new gPoints();
                Int32Array cols = new Int32Array();
                uint no_colors = 0;
                Matrix ToLocal = new Matrix();
                // LAS records hold integer coordinates; scaling then offsetting maps them to real
                // units. Example: scale 0.01 and offset 1000 turn a stored 250 into 1002.5.
                ToLocal.ScaleMatrix(header.x_scale_factor, header.y_scale_factor, header.z_scale_factor);
                ToLocal.TranslateMatrix(header.x_offset, header.y_offset, header.z_offset);
                // When merging, existing points are brought into the new file's integer frame, old
                // world to file-local, so one matrix serves both sets.
                if (mergePoints)
                {
                    Matrix transformMatrix= new Matrix(ECSMatrix);
                    transformMatrix.Multiply(ToLocal.GetInvertion());
                    foreach (gPoint pp in this.points)
                    {

                        pts.Add(transformMatrix.Transform(pp));
                    }
                    // Existing colours are carried over; a cloud without colours contributes
                    // black entries so colours stay aligned with points.
                    if (this.Colors != null)
                        cols.AddRange(this.Colors);
                    else
                        for (int i = 0; i < pts.Count; i++)
                            cols.AddItem(0);
                }
                // The object matrix becomes the file's scale and offset, so points stay in file
                // units.
                this.ECSMatrix = ToLocal;
                MiviTro.Professional.Utilities.ProgressMeter mq = null;

                if (this.Document != null)
                    mq = this.Document.MeterProgress;
                if (mq != null)
                    mq.start("Importing Drawing File...", header.number_of_point_records);


                while (MiviTro.OpenLas.Native.LAS_Reader_get_NextPoint(handle, ref pr))
                {
                    pts.Add(pr.x, pr.y, pr.z);

                    // Packed as R<<16 | G<<8 | B, the layout GetColorAt unpacks.
                    Int32 c = (pr.r << 16) | (pr.g << 8) | pr.b;
                    cols.AddItem(c);
                    if (c != 0)
                        no_colors++;

                    if (mq != null)
                        mq.Progress();
                }

                if (mq != null)
                    mq.stop();

                MiviTro.OpenLas.Native.LAS_Reader_close(ref handle);
                this.points = pts;
                // Colours are kept only when at least one record has a non-black colour or merged
                // colours exist; otherwise Colors is cleared.
                if (no_colors > 0 || (mergePoints && this.Colors != null))
                    this.Colors = cols;
                else
                    this.Colors = null;
            }
            catch
            {
                return false;
            }
            this.Update();
            return true;
#endif
        }

        /// <summary>
        /// Exports this object into a las file
        /// </summary>
        /// <param name="filename">The path where the file will be saved</param>
        public bool ExportToFile(string filename)
        {
#if OPENLAS
            if (!MiviTro.OpenLas.Native.isValid)
#endif
            {
                if (this.Document != null)
                    this.Document.RaiseGenericError("vdPointCloud.ExportToFile", "Unsupported File Format");
                return false;
            }
#if OPENLAS

            try
            {
                // The file's offset and scales come from the object matrix, and points are written
                // in local coordinates, which matches a matrix built by ImportFromFile.
                MatrixProperties prop = ECSMatrix.Properties;
                MiviTro.OpenLas.Native.LAS_HEADER header;
                header = new MiviTro.OpenLas.Native.LAS_HEADER();
                header.x_offset = prop.Offset.x;
                header.y_offset = prop.Offset.y;
                header.z_offset = prop.Offset.z;
                gPoint scale = prop.Scales;
                header.x_scale_factor = scale.x;
                header.y_scale_factor = scale.y;
                header.z_scale_factor = scale.z;

                IntPtr handle=  MiviTro.OpenLas.Native.LAS_Writer_create(filename, header);
                Color rendercolor = this.GetRenderColor(null);
                if (handle == IntPtr.Zero)
                    return false;

                MiviTro.OpenLas.Native.LAS_POINT_RECORD pr;
                pr = new MiviTro.OpenLas.Native.LAS_POINT_RECORD();

                MiviTro.Professional.Utilities.ProgressMeter mq = null;

                if (this.Document != null)
                    mq = this.Document.MeterProgress;
                if (mq != null)
                    mq.start("ImpExportingorting Drawing File...", this.Count);

                for (int i = 0; i < this.Count; i++)
                {
                    pr.indensity = 0;
                    // Points with no colour array are written in the entity's render colour.
                    if (!this.GetColorAt(i, ref pr.r, ref pr.g, ref pr.b))
                    {
                        pr.r = rendercolor.R;
                        pr.g = rendercolor.G;
                        pr.b = rendercolor.B;
                    }
                    this.GetPointAt(i, ref pr.x, ref pr.y, ref pr.z);
                    MiviTro.OpenLas.Native.LAS_Writer_addPoint(handle, pr);


                    if (mq != null)
                        mq.Progress();
                }

                if (mq != null)
                    mq.stop();

                MiviTro.OpenLas.Native.LAS_Writer_close(ref handle);
            }
            catch
            {
                return false;
            }
            return true;
#endif
        }

        /// <summary>
        /// Selects points of this cloud, either interactively by the user or inside the passed view points
        /// </summary>
        /// <param name="pts">View points of the selection area. If null or empty the user selects the points interactively</param>
        /// <param name="hightLightColor">Color used to highlight the selected points. If empty the default selection color is used</param>
        /// <returns>The indexes of the selected points, or null if nothing was selected</returns>
        public Int32UniqueArray Select(gPoints pts, Color hightLightColor)
        {
            if (this.Document == null)
                return null;
            if (this.Owner == null)
                return null;
            // Sub-point selection works only for clouds that sit directly in the model layout.
            vdLayout layout = this.Owner.Owner as vdLayout;
            if (layout == null || layout != this.Document.Model)
                return null;
            Int32UniqueArray indexes = null;
            MiviTro.Actions.BaseAction action = new ActionSelectSubPoints(this);
            if (pts == null || pts.Count == 0)
            {
                this.Document.Prompt("Select cloud points:");
                layout.ActionAdd(action);
                // The highlight colour is overridden only while the interactive action runs, then
                // restored.
                Color oldSelectionColor = pointSelectionColor;
                if (!hightLightColor.IsEmpty)
                    pointSelectionColor = hightLightColor;
                StatusCode stat = layout.Document.ActionWaitToFinish(action, true);
                pointSelectionColor = oldSelectionColor;
                this.Document.Prompt(null);
                indexes = action.Value as Int32UniqueArray;
                // A cancelled or empty interactive selection returns null, not an empty array.
                if (stat == StatusCode.Cancel || indexes == null)
                    return null;
            }
            else
                indexes = ((ActionSelectSubPoints)action).select(pts);
            action.Dispose();
            return indexes;
        }

        internal class PointCloudDrawId : ObjectForId
        {
            internal delegate ObjectForIdResult drawpointCross_delegate(vdRender render, double x, double y, double z, byte red, byte green, byte blue, bool usecolor, int half_pointsize, int index);
            delegate ObjectForIdResult Evaluate_delegate(int ii);
            Evaluate_delegate Evaluate_func;
            drawpointCross_delegate drawpointCros_func;
            const int MessageQueMinFaces = 2000;


            vdPointCloud pc;
            vdRender render;
            int nitems;
            Rectangle rc;
            byte r;
            byte g;
            byte b;
            byte a;
            int penwidth;
            double digitizationQuality;
            int half_pointsize;
            int half_pointsize_select_index;

            double dgQ;
            int width_dgQ;
            int size;
            IntPtr renderContext = IntPtr.Zero;
            internal vdArray<RenderSelect.RenterSelectObject.SEGMENT_ID> segments = new vdArray<RenderSelect.RenterSelectObject.SEGMENT_ID>();

            double a00;
            double a01;
            double a02;
            double a03;
            double a10;
            double a11;
            double a12;
            double a13;
            double a20;
            double a21;
            double a22;
            double a23;
            double a30;
            double a31;
            double a32;
            double a33;
            bool isNoProjective = false;
            MiviTro.Render.OpenGL.OpenGLImports.Primitives glPrimitive;
            uint glvertexes = 0;
            WinMessages.MessageManager.BreakMessageMethod breakmethod;
            public PointCloudDrawId(vdRender _render, vdPointCloud _pc)
            {
                this.pc = _pc;
                this.render = _render;
                this.breakmethod = render.BreakOnMessage;
                vdGdiPenStyle ps = render.PenStyle;
                Color col = ps.color;
                r = col.R;
                g = col.G;
                b = col.B;
                a = ps.AlphaBlending;

                this.penwidth = (int)(ps.GetPixelWidth(render) + 0.5);
                nitems = pc.Count;
                rc = render.ClientRectangle;
                rc.X = Math.Max(0, rc.Left);
                rc.Y = Math.Max(0, rc.Top);
                Matrix mat = pc.ECSMatrix * render.World2Pixelmatrix;
                // Half size in pixels, scaled by the global pixel factor and truncated. Example:
                // factor 1 and PointSize 8 give 4; PointSize 1 gives 0.
                half_pointsize = (int)((vdRenderGlobalProperties.ScaledPixelValue * pc.PointSize) / 2d);
                // Highlighted points are drawn at least as large as PointSize 8, so selected
                // points stay visible even on tiny crosses.
                half_pointsize_select_index = (int)((vdRenderGlobalProperties.ScaledPixelValue * Math.Max(pc.PointSize, 8)) / 2d);



                digitizationQuality = pc.digitQuality;


				if(render.IsOpenGLRender)
				{
					// When the half size rounds to 0 a cross would have no length, so single GL
					// points are drawn instead of line pairs.
					if(half_pointsize==0)
					{
						drawpointCros_func=new drawpointCross_delegate(drawpointCross_opengl_point);
						glPrimitive=MiviTro.Render.OpenGL.OpenGLImports.Primitives.GL_POINTS;
					}
					else
					{
						drawpointCros_func=new drawpointCross_delegate(drawpointCross_opengl);
						glPrimitive=MiviTro.Render.OpenGL.OpenGLImports.Primitives.GL_LINES;

					}
				}
                else if (render.ActiveRender is RenderSelect)
                {
                    this.renderContext = ((vdrawglRender)render.ActiveRender).vdContext;
                    drawpointCros_func = drawpointCross_select;
                }
				else if(render.ActiveRender is vdrawglRender)
				{
					this.renderContext=((vdrawglRender)render.ActiveRender).vdContext;
					drawpointCros_func=new drawpointCross_delegate(drawpointCross_vdrawgl);
				}
                else

                    drawpointCros_func = new drawpointCross_delegate(drawpointCross_std);

                // A digitQuality of 0 makes this infinity, which only stays harmless because the
                // grid is skipped when quality is not above 1.
                dgQ = 1d / digitizationQuality;
                width_dgQ = (int)(render.Width * dgQ);
                // Thinning grid: the screen is divided into cells of digitQuality pixels per side,
                // one flag per cell. Example: an 800x600 view at quality 4 gives 200 columns and
                // 200*150 = 30000 cells.
                size = width_dgQ * (int)(render.Height * dgQ);
                // The shared static flag array only grows, and is cleared after each draw instead
                // of being reallocated; with quality 1 or less no grid is used and every visible
                // point is drawn.
                if (digitizationQuality > 1 && size > vdPointCloud.screenxy.Length)
                    Array.Resize(ref vdPointCloud.screenxy, size);


                a00 = mat.A00;
                a01 = mat.A01;
                a02 = mat.A02;
                a03 = mat.A03;
                a10 = mat.A10;
                a11 = mat.A11;
                a12 = mat.A12;
                a13 = mat.A13;
                a20 = mat.A20;
                a21 = mat.A21;
                a22 = mat.A22;
                a23 = mat.A23;
                a30 = mat.A30;
                a31 = mat.A31;
                a32 = mat.A32;
                a33 = mat.A33;
                // When the bottom row is 0,0,0,1 the homogeneous divide is skipped for every
                // point, which saves work on each point in orthographic views.
                this.isNoProjective = a30 == 0 && a31 == 0 && a32 == 0 && a33 == 1;
                this.Evaluate_func = EvaluateParallel;
            }
            public override int NItems
            {
                get
                {
                    return nitems;
                }
            }

            bool Get_screenxy(int pos)
            {
                lock (this)
                {
                    return vdPointCloud.screenxy[pos];
                }
            }

            void Set_screenxy(int pos)
            {
                lock (this)
                {
                    vdPointCloud.screenxy[pos] = true;
                }
            }

            public override int ForSectionSize
            {
                get
                {
                    return base.ForSectionSize;
                }
            }

            public override void Started(int fromInclusive, int toExclusive)
            {
                // The fast path reads points directly with no colour, no highlight and no virtual
                // lookup, so it applies only to the exact base type, uncoloured, not selecting
                // sub-points, and on a single thread.
                if (fromInclusive == 0 && pc.GetType() == typeof(vdPointCloud) && pc.Colors == null && !this.UsesParallelFor && pc.mDrawIndexes == null)
                    this.Evaluate_func = EvaluateNoParallelFast;

				if(render.IsOpenGLRender)
				{
					if(this.pc.PointSize<=1)
						MiviTro.Render.OpenGL.OpenGLImports.glPointSize(Math.Max(1,render.PenStyle.GetPixelWidth(render)));
					// One glBegin is opened per section; it must be closed in FInshed, which always
					// calls glEnd.
					MiviTro.Render.OpenGL.OpenGLImports.glBegin(this.glPrimitive);

				}
					
            }

            public override void FInshed(int fromInclusive, int toExclusive)
            {
				if(render.IsOpenGLRender)
				{
					MiviTro.Render.OpenGL.OpenGLImports.glEnd();
					this.glvertexes = 0;
				}

            }

            private ObjectForIdResult EvaluateNoParallelFast(int ii)
            {
                // Every 2000 points a pending window message aborts the rest of the draw so the
                // view stays responsive.
                if (breakmethod != WinMessages.MessageManager.BreakMessageMethod.None)
                    if (ii % MessageQueMinFaces == 0)
                        if (!render.IsMessageQueEmpty())
                            return ObjectForIdResult.SkipOthers;

                ObjectForIdResult ret = ObjectForIdResult.Skip;
                int index = ii;
                double x = 0;
                double y = 0;
                double z = 0;
                double z1 = 0d;

                gPoint pt = pc.points[index];
                x = pt.x;
                y = pt.y;
                z = pt.z;
                double screenx;
                double screeny;
                double fact = 0;

                screenx = a00 * x + a01 * y + a02 * z + a03;
                screeny = a10 * x + a11 * y + a12 * z + a13;
                if (!this.isNoProjective)
                {
                    fact = a30 * x + a31 * y + a32 * z + a33;
                    // A zero w-component would divide by zero, so the projected coordinates are
                    // then left undivided.
                    if (fact != 0)
                    {
                        screenx = screenx / fact;
                        screeny = screeny / fact;
                    }
                }

                bool draw = false;
                if (rc.Contains((int)screenx, (int)screeny))
                {
                    if (digitizationQuality > 1)
                    {
                        // Row-major cell index. Example with quality 4 and width_dgQ 200: pixel
                        // (13, 9) falls in cell 2*200 + 3 = 403.
                        int pos = (int)(screeny * dgQ) * width_dgQ + (int)(screenx * dgQ);
                        // Points on the right or bottom edge of the client rectangle can round
                        // past the grid, so the cell index is bounded before use.
                        if (pos < size)
                            if (!this.Get_screenxy(pos))
                            {
                                this.Set_screenxy(pos);
                                z1 = a20 * x + a21 * y + a22 * z + a23;
                                if (!this.isNoProjective)
                                    if (fact != 0)
                                        z1 = z1 / fact;
                                draw = true;
                            }
                    }
                    else
                    {
                        z1 = a20 * x + a21 * y + a22 * z + a23;
                        if (!this.isNoProjective)
                            if (fact != 0)
                                z1 = z1 / fact;
                        draw = true;
                    }
                }
                if (draw)
                {
                    ret = pc.DrawItem(drawpointCros_func, render, screenx, screeny, z1, r, g, b, false, this.half_pointsize, index);
                }
                return ret;

            }

            private ObjectForIdResult EvaluateParallel(int ii)
            {
                if (breakmethod != WinMessages.MessageManager.BreakMessageMethod.None)
                    if (ii % MessageQueMinFaces == 0)
                        if (!render.IsMessageQueEmpty())
                            return ObjectForIdResult.SkipOthers;

                ObjectForIdResult ret = ObjectForIdResult.Skip;
                int index = ii;
                double x = 0;
                double y = 0;
                double z = 0;
                double z1 = 0d;
                byte loc_r = r;
                byte loc_g = g;
                byte loc_b = b;

                // The pen colour is preloaded, so when the cloud has no colours GetColorAt returns
                // false and the pen colour is kept.
                bool usecolors = pc.GetColorAt(index, ref loc_r, ref loc_g, ref loc_b);
                pc.GetPointAt(index, ref x, ref y, ref z);
                double screenx;
                double screeny;
                double fact = 0;

                screenx = a00 * x + a01 * y + a02 * z + a03;
                screeny = a10 * x + a11 * y + a12 * z + a13;
                if (!this.isNoProjective)
                {
                    fact = a30 * x + a31 * y + a32 * z + a33;
                    if (fact != 0)
                    {
                        screenx = screenx / fact;
                        screeny = screeny / fact;
                    }
                }
                bool draw = false;
                if (rc.Contains((int)screenx, (int)screeny))
                {
                    if (digitizationQuality > 1)
                    {
                        int pos = (int)(screeny * dgQ) * width_dgQ + (int)(screenx * dgQ);
                        if (pos < size)
                            if (!this.Get_screenxy(pos))
                            {
                                this.Set_screenxy(pos);
                                z1 = a20 * x + a21 * y + a22 * z + a23;
                                if (!this.isNoProjective)
                                    if (fact != 0)
                                        z1 = z1 / fact;
                                draw = true;
                            }
                    }
                    else
                    {
                        z1 = a20 * x + a21 * y + a22 * z + a23;
                        if (!this.isNoProjective)
                            if (fact != 0)
                                z1 = z1 / fact;
                        draw = true;
                    }
                }
                if (draw)
                {
                    // During sub-point selection, points in the index set are drawn in the
                    // highlight colour at the enlarged size with colour forced on; the rest keep
                    // their own colour.
                    if (pc.mDrawIndexes != null)
                    {
                        if (pc.mDrawIndexes.FindValue(index) >= 0)
                        {
                            ret = pc.DrawItem(drawpointCros_func, render, screenx, screeny, z1, pc.pointSelectionColor.R, pc.pointSelectionColor.G, pc.pointSelectionColor.B, true, this.half_pointsize_select_index, index);
                        }
                        else
                            ret = pc.DrawItem(drawpointCros_func, render, screenx, screeny, z1, loc_r, loc_g, loc_b, usecolors, this.half_pointsize, index);
                    }
                    else
                        ret = pc.DrawItem(drawpointCros_func, render, screenx, screeny, z1, loc_r, loc_g, loc_b, usecolors, this.half_pointsize, index);
                }
                return ret;
            }


            public override ObjectForIdResult Evaluate(int ii)
            {
                return this.Evaluate_func(ii);
            }

            ObjectForIdResult drawpointCross_std(vdRender render, double x, double y, double z, byte red, byte green, byte blue, bool usecolor, int half_pointsize, int index)
            {
                if (usecolor)
                    render.PenStyle.color = Color.FromArgb(red, green, blue);
                render.DrawLine(null, new gPoint(x - half_pointsize, y, z), new gPoint(x + half_pointsize, y, z),index);
                render.DrawLine(null, new gPoint(x, y - half_pointsize, z), new gPoint(x, y + half_pointsize, z),index);
                return ObjectForIdResult.Continue;
            }

			ObjectForIdResult drawpointCross_opengl_point(vdRender render, double x, double y, double z, byte red, byte green, byte blue, bool usecolor, int half_pointsize, int index)
			{
				if(usecolor)
					MiviTro.Render.OpenGL.OpenGLImports.glColor3d(red/256d,green/256d,blue/256d);
				MiviTro.Render.OpenGL.OpenGLImports.glVertex3d(x,y,z);
				this.glvertexes+=1;
				// The begin/end block is split after about 50000 vertices, restarting with the
				// same primitive so points or line pairs stay in step.
				if (glvertexes > 50000)
				{
					glvertexes = 0;
					MiviTro.Render.OpenGL.OpenGLImports.glEnd();
					MiviTro.Render.OpenGL.OpenGLImports.glBegin(glPrimitive);
				}


				return ObjectForIdResult.Continue;		
			}

			ObjectForIdResult drawpointCross_opengl(vdRender render, double x, double y, double z, byte red, byte green, byte blue, bool usecolor, int half_pointsize, int index)
			{
				if(usecolor)
					MiviTro.Render.OpenGL.OpenGLImports.glColor3d(red/256d,green/256d,blue/256d);
				MiviTro.Render.OpenGL.OpenGLImports.glVertex3d(x-half_pointsize,y,z);
				MiviTro.Render.OpenGL.OpenGLImports.glVertex3d(x+half_pointsize,y,z);

				MiviTro.Render.OpenGL.OpenGLImports.glVertex3d(x,y-half_pointsize,z);
				MiviTro.Render.OpenGL.OpenGLImports.glVertex3d(x,y+half_pointsize,z);
				// Each cross emits two line segments, four vertices, in one GL_LINES block; the
				// count must stay a multiple of two so segments do not pair across crosses.
				this.glvertexes+=4;
				if(this.glvertexes>50000)
				{
					this.glvertexes=0;
					MiviTro.Render.OpenGL.OpenGLImports.glEnd();
					MiviTro.Render.OpenGL.OpenGLImports.glBegin(glPrimitive);
				}


				return ObjectForIdResult.Continue;		
			}

			ObjectForIdResult drawpointCross_vdrawgl(vdRender render, double x,double y,double z, byte red,byte green,byte blue,bool usecolor, int half_pointsize, int index)
			{
				MiviTro.Render.vdgl.glPixelCross drawpixelcross;
                drawpixelcross = MiviTro.Render.vdgl.DrawPixelCross;
                drawpixelcross(this.renderContext, (int)x, (int)y, z, half_pointsize * 2, red, green, blue, a, penwidth);
				return ObjectForIdResult.Continue;
			}

            ObjectForIdResult drawpointCross_select(vdRender render, double x,double y,double z, byte red,byte green,byte blue,bool usecolor, int half_pointsize, int index) 
            {
                MiviTro.Render.vdRenderGlobalProperties propers = ((RenderSelect)render).GlobalProperties;
                // While sub-points are being picked the size is passed as -1 rather than the cross
                // size.
                vdglTypes.SelectStatusCode ret = MiviTro.Render.vdgl.DrawPixelCross(this.renderContext, (int)x,(int)y,z, pc.mDrawIndexes!=null?-1:half_pointsize*2, red,green,blue,a, penwidth);

                // Every result except CloseToTop records the point index as a selected segment; a
                // single-point pick stops the loop after the first hit.
                if (ret != vdglTypes.SelectStatusCode.CloseToTop)
                {
                    // Selection may run in parallel, so appending to the shared segment list is
                    // serialised.
                    lock (this)
                    {
                        segments.AddItem(new RenderSelect.RenterSelectObject.SEGMENT_ID(index, -1, 0, 0, z));
                    }
                    if (((RenderSelect)render).IsSinglePointSelect)
                        return ObjectForIdResult.SkipOthers;

                }
                return ObjectForIdResult.Continue;
            }


        }


        internal class ActionSelectSubPoints : MiviTro.Actions.BaseAction
        {
            Int32UniqueArray ret;
            vdPointCloud mPointCloud;

            /// <summary>
            /// The layout is always the document's model, which Select already requires.
            /// </summary>
            vdLayout layout { get { return mPointCloud.Document.Model; } }
            vdDocument document { get { return mPointCloud.Document; } }

            public override bool DeActivated()
            {
                if (!base.DeActivated())
                    return false;
                layout.RefreshGraphicsControl(this.Render.control);
                return true;
            }

            public override void Start()
            {
                base.Start();

            }

            public override void Dispose()
            {
                base.Dispose();
                // Clears the cloud's highlight set, which turns off highlighted drawing.
                mPointCloud.mDrawIndexes = null;

            }
            protected override void End()
            {
                // Captured before Dispose, which clears the shared index set.
                this.ret = mPointCloud.mDrawIndexes;
                base.End();
                this.layout.RefreshGraphicsControl(this.Render.control);
                this.Dispose();
            }

            public ActionSelectSubPoints(vdPointCloud ptcloud)
            {
                this.ValueTypeProp = MiviTro.Actions.BaseAction.valueType.xml | MiviTro.Actions.BaseAction.valueType.poutreturn;
                this.mPointCloud = ptcloud;
                // A non-null index set both collects picks and switches drawing to highlight mode.
                mPointCloud.mDrawIndexes = new Int32UniqueArray();
            }
            public override bool UserWaiting
            {
                get
                {
                    return true;
                }
            }

            public override object Value
            {
                get
                {
                    if (this.mUserValue != null)
                        return this.mUserValue;
                    return ret;
                }
            }
            public override bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
            {
                if (!this.IsStarted)
                    return false;
                // An empty entry finishes the action with the current selection.
                if (string.Compare(value, "", true) == 0)
                {
                    this.mIsParsed = true;
                    FinishAction(this);
                    return true;
                }
                if (base.Parse(value, user2world, lunits, aunits))
                {
                    this.mIsParsed = true;
                    FinishAction(this);
                    return true;
                }
                gPoints viewpoints = null;
                // "w" picks a window and "wp" picks a polygon, both in view coordinates.
                if (string.Compare(value, "w", true) == 0)
                {
                    Box box = null;
                    this.document.Prompt("Pick Window Points:");
                    StatusCode stat = layout.ActionUtility.getUserRectViewCS(null, out box);
                    this.document.Prompt(null);
                    if (stat == StatusCode.Success && box != null)
                    {
                        viewpoints = new gPoints();
                        viewpoints.AddRange(box);
                    }
                }
                else if (string.Compare(value, "wp", true) == 0)
                {
                    this.document.Prompt("Pick Polygon Points:");
                    viewpoints = layout.ActionUtility.getUserPerigramViewCS(true, false);
                    this.document.Prompt(null);
                }
                if (viewpoints != null)
                {
                    Int32UniqueArray ints = select(viewpoints);

                    for (int i = 0; i < ints.Count; i++)
                    {
                        mPointCloud.mDrawIndexes.AddItem(ints[i]);
                    }
                    DrawSelection(this.Render);
                    this.mIsParsed = true;
                }

                return false;
            }
            public override void KeyDown(System.Windows.Forms.KeyEventArgs e)
            {
                base.KeyDown(e);
                if (e.KeyValue == 27)
                    this.CancelAction(this);
            }

            public Int32UniqueArray select(gPoints viewpoints)
            {
                gPoints sel_viewPoints = viewpoints;
                // A single pick is widened to a square the size of the pick box. Example: pick
                // size 10 and pixel size 0.5 give a box 2.5 units each side of the point.
                if (viewpoints.Count == 1) // Single point pick
                {
                    gPoint p = viewpoints[0];
                    double ps = document.GlobalRenderProperties.PickSizeScaled;
                    gPoint pp = new gPoint(0.5d * ps * document.ActiveActionRender.PixelSize, 0.5d * ps * document.ActiveActionRender.PixelSize);
                    Box bx = new Box(p - pp, p + pp);
                    sel_viewPoints = bx.TogPoints();
                }
                Int32UniqueArray indexes = new Int32UniqueArray();
                RenderSelect.RenterSelectObjectArray selectionList = null;
                vdEntities ents = new vdEntities(new vdFigure[]{mPointCloud});

                int digitQuality= mPointCloud.digitQuality;
                // Thinning is turned off while selecting so hidden points in a cell can still be
                // picked; the value is restored right after.
                mPointCloud.digitQuality = 0;
                this.document.ActiveLayOut.Select3d(false, MiviTro.Render.vdglTypes.ScanFlag.NoMode, OsnapMode.None,ents, MiviTro.Professional.vdObjects.vdDocument.LockLayerMethodEnum.EnableAddToSelections, viewpoints.Count == 1 ? MiviTro.Render.RenderSelect.SelectingMode.Pick : MiviTro.Render.RenderSelect.SelectingMode.Window,viewpoints.Count == 1, (object)sel_viewPoints, false, false, out selectionList);
                mPointCloud.digitQuality = digitQuality;

                if (selectionList != null)
                {
                    // Only the first entry is read, since the selection was made against this
                    // cloud alone.
                    for (int i = 0; i < selectionList[0].segments.Count; i++)
                    {
                        indexes.AddItem(selectionList[0].segments[i].segmentIndex);
                    }
                }

                return indexes;
            }
            public override void MouseDown(System.Windows.Forms.MouseEventArgs e)
            {
                base.MouseDown(e);
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    FinishAction(this);
                    return;
                }
                if (e.Button != System.Windows.Forms.MouseButtons.Left)
                    return;

                if (this.MouseLocation == null)
                    return;
                gPoint mloc = this.Render.CurrentMatrix.Transform(this.MouseLocation);
                Int32UniqueArray ints = select(new gPoints(new gPoint[] { mloc }));
                Box box = null;
                // If the click hit no point, a rubber-band window is started from it; cancelling
                // ends the whole action.
                if (ints.Count == 0)
                {
                    StatusCode stat = layout.ActionUtility.getUserRectViewCS(mloc, out box);
                    if (stat != StatusCode.Success)
                    {
                        this.CancelAction(this);
                        return;
                    }
                    ints = select(box.TogPoints());
                }
               // With the add key held, hits toggle in or out; otherwise the set is replaced
               // unless PickAdd is set.
               bool addToSelection = (PressedKeyCode & this.Render.GlobalProperties.SelectActionKey) == this.Render.GlobalProperties.SelectActionKey;

                if (!addToSelection && !this.Render.GlobalProperties.PickAdd)
                {
                    mPointCloud.mDrawIndexes.RemoveAll();
                }
                for (int i = 0; i < ints.Count; i++)
                {
                    bool contains = mPointCloud.mDrawIndexes.FindValue(ints[i]) >= 0;
                    if (addToSelection)
                    {
                        if (contains)
                        {
                            mPointCloud.mDrawIndexes.RemoveItem(ints[i]);
                        }
                        else
                            mPointCloud.mDrawIndexes.AddItem(ints[i]);
                    }
                    else
                    {
                        if (!contains)
                            mPointCloud.mDrawIndexes.AddItem(ints[i]);
                    }
                }
                // Toggling or replacing can remove highlights, so the view is redrawn fully; pure
                // adding draws only the overlay.
                if (addToSelection || !this.Render.GlobalProperties.PickAdd)
                {
                    layout.RefreshGraphicsControl(null);
                    return;
                }
                DrawSelection(this.Render);
            }

            public override bool ShowOnPaint
            {
                get
                {
                    return false;
                }
            }
            public override bool ContainsScreenPaints
            {
                get
                {
                    return mPointCloud.mDrawIndexes != null &&
                        mPointCloud.mDrawIndexes.Count > 0;
                }
            }
            public override void ScreenPaint(MiviTro.Actions.ActionWrapperRender render)
            {
                if (!this.IsStarted)
                    return;
                base.ScreenPaint(render);
                DrawSelection(render);
            }
            protected void DrawSelection(MiviTro.Actions.ActionWrapperRender render)
            {
                // The render is started and ended here only if it was not already started, and
                // screen mode is restored either way.
                bool started = render.Started;
                bool ret = render.SetScreenMode(true);
                if (!started)
                    render.StartDraw(true);
                if (render.Started)
                {
                    render.PushHighLightFilter(MiviTro.Render.vdRender.HighLightFilter.None);
                    try
                    {
                        mPointCloud.Draw(render);
                    }
                    catch
                    {
                    }
                    render.PopHighLightFilter();

                    if (!started)
                        render.EndDraw();
                }
                render.SetScreenMode(ret);
            }

        }
        /// <summary>
        /// Shared by every cloud; Draw and the thinning setup resize and clear it under a lock on
        /// this array.
        /// </summary>
        static bool[] screenxy = new bool[1];

        /// <summary>
        /// This method is used internally to compute the hash value of this object and its properties
        /// </summary>
        /// <returns>The hash value</returns>
    	public override int GetCompareHash()
		{
			int hash=17;
			hash=hash*23+this.GetType().GetHashCode();

            // If the points have a zero hash the whole object reports zero.
            int phash = points != null ? points.GetCompareHashCode() : 0;
            if (phash == 0)
                return 0;
            hash = hash * 23 + phash;
            
            hash=hash*23+MiviTro.Geometry.Globals.GetCompareHash(ECSMatrix);
			return hash;
		}
	}
}

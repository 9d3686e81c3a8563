/*
 * Renders a model layout through OpenGL by compiling one display list per entity and replaying
 * those lists on later frames. PureDrawEntities drives it: the first valid call runs a resource
 * pass (GenerateTableLists), then for each supported entity a prepare pass and a compile pass,
 * plus a blended compile kept in Transparentlists. While compiling, mIsPureDrawEntities makes the
 * vertex, normal and texture overrides transform on the CPU through CurrentMatrix, which includes
 * OffsetMat. FigureModified, FigureAdded and FigureErased queue entities, and RepairOverAllList
 * recompiles them on the next call. ListDrawAll replays opaque lists, draws unlistable entities
 * directly, then replays the depth-sorted transparent lists.
 */
using System;
using System.Collections.Generic;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using System.Windows.Forms;
using MiviTro.Geometry;
using MiviTro.Render.OpenGL;
using MiviTro.Actions;
using MiviTro.Generics;
using MiviTro.WinMessages;

namespace MiviTro.Render
{
    /// <summary>
    /// MiviTro Professional OpenGL rendering implementation current object. This object implements 
    /// <see cref="MiviTro.Render.OpenGLRender"/> class. The implementation is to have an OpenGL list support per entity within dwg file. 
    /// This means that the whole <see cref="MiviTro.Render.opengllist"/> object create a list not table lists.
    /// The class is not supported under .net compact framework implementations since .net compact framework does not support OpenGL.
    /// Usually this method is faster than <see cref="MiviTro.Render.opengl"/> or any other <see cref="MiviTro.Render.vdRender"/> object 
    /// type. The production application is to indicate fast paning and zooming
    /// and especially on huge dwg files.
    /// </summary>
    public class opengllist : OpenGLRender , IvdRenderFigureDraw
    {
        /// <summary>
        /// List ids created during the prepare pass of the entity being compiled. It is null
        /// outside that window, and DrawPolyface reads it while the entity's main list is compiled.
        /// </summary>
        Int32Array preperalists;
        /// <summary>
        /// True only while PreperaLists runs the prepare draw of one figure; most draw overrides
        /// return at once while it is set.
        /// </summary>
        bool preperaListsMode;
        /// <summary>
        /// Set by NewList and cleared by EndList, so it is true only between a glNewList and
        /// glEndList issued from this class.
        /// </summary>
        bool mIsCreatingList;
        /// <summary>
        /// Render mode the lists were built for; a different RenderMode on the next
        /// PureDrawEntities destroys all lists so they are rebuilt.
        /// </summary>
        vdRender.Mode rendermode;
        /// <summary>
        /// Id of an empty compiled list whose non-zero value marks that the per-entity lists have
        /// been built; zero means the next valid PureDrawEntities builds them from scratch.
        /// </summary>
        uint mOverAllList;
        /// <summary>
        /// Empty compiled list created next to mOverAllList; RepairOverAllList skips the
        /// transparent pass while it is zero.
        /// </summary>
        uint mOverAllTransparentList;
        /// <summary>
        /// True while PureDrawEntities compiles or repairs lists; together with Isvalid it switches
        /// the vertex, normal, texture and matrix overrides to CPU-side transformation.
        /// </summary>
        bool mIsPureDrawEntities;
        /// <summary>
        /// Flag that defines that the object should prepare lists for 3D polyfaces. Please dont use this flag to manually
        /// create your lists since you need to release the lists after each update, change etc.
        /// </summary>
        public override Int32Array PrepareLists
        {
            // Null except from the start of a figure's prepare pass until ClearPrepareLists runs
            // after its main list is compiled.
            get { return preperalists; }
        }
        /// <summary>
        /// Flag that defines if objects will prepare lists for 3D polyfaces. Please dont use this flag to manually
        /// create your lists since you need to release the lists after each update, change etc.
        /// </summary>
        public override bool IsPrepareListsOn
        {
            get
            {
                return preperaListsMode;
            }
        }
        /// <summary>
        /// Runs a preliminary draw of one figure with preperaListsMode set, so draw overrides only
        /// create auxiliary lists (the mapped-image polyface lists in DrawPolyface) into a fresh
        /// preperalists. It must run before NewList for the figure's own list, because OpenGL
        /// cannot start a new list while another one is being compiled.
        /// </summary>
        void PreperaLists(vdFigure fig)
        {
            preperalists = new Int32Array();
            preperaListsMode = true;
            fig.Draw(this);
            preperaListsMode = false;
        }
        /// <summary>
        /// Only the array is dropped; no glDeleteLists is issued for the ids it held.
        /// </summary>
        void ClearPrepareLists()
        {
            preperalists = null;
        }
        /// <summary>
        /// Wrapper that records list compilation in mIsCreatingList; every list this class compiles
        /// goes through it so IsCreatingList stays accurate.
        /// </summary>
        void NewList(uint list, OpenGLImports.ListMode mode)
        {
            mIsCreatingList = true;
            OpenGLImports.glNewList(list, mode);
        }
        void EndList()
        {
            OpenGLImports.glEndList();
            mIsCreatingList = false;
        }

        /// <summary>
        /// Get if we are exactly between <see cref="MiviTro.Render.vdRender.NewList"/> and 
        /// <see cref="MiviTro.Render.vdRender.EndList()"/>
        /// </summary>
        public override bool IsCreatingList
        {
            get
            {
                return mIsCreatingList;
            }
        }
        /// <summary>
        /// Opaque compiled list per entity, keyed by figure Id; ListDrawAll replays them in
        /// dictionary order.
        /// </summary>
        Dictionary<int, uint> lists = new Dictionary<int, uint>();
        /// <summary>
        /// Per-entity lists compiled under blending, kept at build time only when the blended draw
        /// produced items; replayed after the opaque pass, ordered by depth.
        /// </summary>
        Dictionary<int, uint> Transparentlists = new Dictionary<int, uint>();
        /// <summary>
        /// Entities changed since the last build or repair, held without duplicates;
        /// RepairOverAllList recompiles their lists and the queue is then emptied.
        /// </summary>
        vdEntities mModifiedObjects = new vdEntities();
        /// <summary>
        /// Translation that moves the build-time view center to the origin; compiled vertices
        /// include it and PushOpenGLModelMatrix undoes it at replay.
        /// </summary>
        Matrix OffsetMat = new Matrix();
        /// <summary>
        /// Creates a new instance of <see cref="MiviTro.Render.opengllist"/>.
        /// </summary>
        /// <param name="OriginalRender">Original <see cref="MiviTro.Render.vdRender"/> object</param>
        public opengllist(vdRender OriginalRender)
            :
            base(OriginalRender)
        {
            // Lists replace the draw-elements path here; StartDraw sets this again on every frame
            // from Isvalid.
            mUseDrawElements = false;
            // List mode starts enabled only when the owner resolves to a model layout; otherwise
            // mIsvalid stays false until ValidateLists is called.
            mIsvalid = (Layout() != null);
        }
        /// <summary>
        /// Resolves the layout drawn by ControlRender: a layout owner directly, or for a viewport
        /// owner the document's model layout. Returns null when there is no ControlRender or the
        /// result is not a model layout.
        /// </summary>
        vdLayout Layout()
        {
            if (ControlRender == null)
                return null;
            vdLayout layout = ControlRender.OwnerObject as vdLayout;
            if (layout == null && ControlRender.OwnerObject is vdViewport)
            {
                layout = ((vdViewport)ControlRender.OwnerObject).Document.Model;
            }

            if (layout == null || !layout.IsModel)
                return null;
            return layout;
        }
        /// <summary>
        /// Set in the constructor from Layout() and by ValidateLists; FigureModified reads it
        /// directly, without the render mode and window checks that Isvalid adds.
        /// </summary>
        bool mIsvalid;
        /// <summary>
        /// Forces list mode on and makes Isvalid stop requiring the control window to be selected.
        /// </summary>
        internal void ValidateLists()
        {
            mIsvalid = true;
            mIgnoreControlWindowSelectedForValidation = true;            
        }
        /// <summary>
        /// When false, Isvalid also requires GL.IsControlWindowSelected; only ValidateLists sets
        /// it.
        /// </summary>
        bool mIgnoreControlWindowSelectedForValidation;
        /// <summary>
        /// Get/Set if control window selected and active layout
        /// The pure draw entities interface of opengllist class will be
        /// activated only on <c>Layout Rendering Mode</c> and 
        /// <c>SOLID rendering mode</c> of the layout with 
        /// it's controlwindow have the KeyboardFilter and the CommandAction enabled.
        /// </summary>
        public bool Isvalid
        {
            get
            {
                // Wireframe and 2D outline modes always use the immediate drawing path of the base
                // class, whatever mIsvalid holds.
                if (RenderMode == vdRender.Mode.WireframeStyle || RenderMode == vdRender.Mode.Outline2d)
                    return false;
                if (!mIgnoreControlWindowSelectedForValidation)
                    return mIsvalid && GL.IsControlWindowSelected;
                return mIsvalid;
            }
        }
        /// <summary>
        /// Resize notifier for opengl window. Inherited member 
        /// it must be called from the OpenGL control owner host class.
        /// </summary>
        /// <param name="width">new width</param>
        /// <param name="height">new height</param>
        public override void OnResize(int width, int height)
        {
            base.OnResize(width, height);
        }
        /// <summary>
        /// Destructor for the OpenGL object
        /// </summary>
        /// <param name="bFinalized">falg to indicate if it was called normally or within object finalization out of scope.</param>
        public override void Destroy(bool bFinalized)
        {
          // The per-entity lists are deleted while the context still exists, then the GL objects
          // and finally the context are destroyed.
          ClearDisplayLists();
          GL.Destroy(bFinalized);
          GL.DestroyContext(false);
        }
        /// <summary>
        /// Method that clears all display lists inside opengl
        /// </summary>
        public override void ClearDisplayLists()
        {
            // Besides deleting the per-entity lists, this resets mOverAllList to zero when GL is
            // active, so the next PureDrawEntities rebuilds every list; queued modifications are
            // dropped because that rebuild covers them.
            DestroyOpenGLLists();
            GL.DestroyTextures();
            GL.DestroyLists();
            GL.UpdateTextStyles(null);
            ClearModificationLists ();
        }
        void ClearModificationLists()
        {
            mModifiedObjects.RemoveAll();
        }
        void DestroyOpenGLLists()
        {
            // Takes the rendering lock only if the caller does not already hold it, and releases
            // it only in that case, so a caller's lock is left in place.
            bool loadedcurrent = IsLock;
            if (!loadedcurrent)
                Lock();
            // With no active GL context nothing is deleted, and the dictionaries and overall ids
            // keep their values.
            if (GL.IsActive())
            {
                foreach (KeyValuePair<int, uint> p in lists)
                {
                    // glIsList guards each id before glDeleteLists, so ids that are not lists in
                    // the current context are passed over.
                    if (OpenGLImports.glIsList(p.Value) != 0)
                        OpenGLImports.glDeleteLists(p.Value, 1);
                }

                lists = new Dictionary<int, uint>();
                foreach (KeyValuePair<int, uint> p in Transparentlists)
                {
                    if (OpenGLImports.glIsList(p.Value) != 0)
                        OpenGLImports.glDeleteLists(p.Value, 1);
                }

                Transparentlists = new Dictionary<int, uint>();
                if (OpenGLImports.glIsList(mOverAllList) != 0)
                    OpenGLImports.glDeleteLists(mOverAllList, 1);
                // Zeroing the overall ids is what makes the next valid PureDrawEntities rebuild
                // all lists.
                mOverAllList = 0;
                if (OpenGLImports.glIsList(mOverAllTransparentList) != 0)
                    OpenGLImports.glDeleteLists(mOverAllTransparentList, 1);
                mOverAllTransparentList = 0;

            }
            if (!loadedcurrent)
                UnLock();
        }
        /// <summary>
        /// Set when a visible entity fails IsObjectSupportList; ListDrawAll then walks all entities
        /// to draw such entities directly each frame.
        /// </summary>
        bool mContainNoSupportListObjects;
        /// <param name="mat">Transform Matrix</param>
        /// <param name="mode">OpenGL Matrix mode</param>
        public override void SetGLMatrix(Matrix mat, OpenGLImports.MatrixMode mode)
        {
            // In list mode vertices already arrive transformed by CurrentMatrix (see Vertex3d), so
            // a ModelView load is dropped; loading it as well would apply the transform twice.
            if (Isvalid && mIsPureDrawEntities)
            {
                if (mode == OpenGLImports.MatrixMode.ModelView)
                    return;
                else if (mat != null && mode == OpenGLImports.MatrixMode.Texture)
                {//the texture matrix
                    // Texture coordinates are also pretransformed by CurrentMatrix in TexCoord3d,
                    // so the texture matrix is combined with the inverse of CurrentMatrix to
                    // cancel that before the requested mapping applies.
                    base.SetGLMatrix(CurrentMatrix.GetInvertion() * mat, mode);
                    return;
                }
            }
            base.SetGLMatrix(mat, mode);
        }
        /// <param name="x">point X</param>
        /// <param name="y">point Y</param>
        /// <param name="z">point Z</param>
        public override void Vertex3d(double x, double y, double z) 
        {
            // In list mode the vertex is transformed on the CPU, so the compiled list stores
            // coordinates already mapped by the renderer's matrix stack at compile time, which
            // includes OffsetMat.
            if (Isvalid && mIsPureDrawEntities)
            {
                gPoint p = CurrentMatrix.Transform(x, y, z);
                OpenGLImports.glVertex3d(p.x, p.y, p.z);
                return;
            }
            base.Vertex3d (x, y, z);
        }
        /// <param name="x">point X</param>
        /// <param name="y">point Y</param>
        /// <param name="z">point Z</param>
        public override void TexCoord3d(double x, double y, double z)
        {
            // Same CPU-side transformation for texture coordinates; SetGLMatrix compensates for it
            // on the texture matrix.
            if (Isvalid && mIsPureDrawEntities)
            {
                gPoint p = CurrentMatrix.Transform(x, y, z);
                OpenGLImports.glTexCoord3d(p.x, p.y, p.z);
                return;
            }
            base.TexCoord3d(x, y, z);
        }
        /// <returns>bounding box</returns>
        public override System.Drawing.Rectangle IvalidateRect
        {
            get
            {
                // In list mode the whole viewport, Width by Height from the origin, is returned
                // instead of the base rectangle.
                if (Isvalid && mIsPureDrawEntities )
                    return new System.Drawing.Rectangle(0, 0, Width, Height);
                else
                    return base.IvalidateRect;
            }
        }
        /// <param name="bound">given bounding box</param>
        /// <returns>True if inside ClipRect</returns>
        public override bool IsBoundaryClip(Box bound)
        {
            // Selection keeps the base clip test. Otherwise, in list mode, every non-empty box
            // passes, so entities outside the current view are still compiled and the lists stay
            // usable after panning or zooming.
            if (!Isvalid || IsSetSelectingMode)
                return base.IsBoundaryClip(bound);
            if (bound == null || bound.IsEmpty)
                return false;
            return true;
        }

        #region Draw Object
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawImage(object,ImageBind,System.Double,System.Double)"/>
        /// </summary>
        public override void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
        {
            if (IsPrepareListsOn)
                return;
            // The resource pass only binds the image, so its texture exists before the entity's
            // list is compiled.
            if (mIsCalculatingListsOnSelect)
            {
                base.BindImage(cImage);
                return;
            }
                
            base.DrawImage(sender, cImage, cWidth, cHeight);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawString(object,grTextStyle,grTextStyleExtra,string,Box)"/>
        /// </summary>
        public override void DrawString(object sender, grTextStyle style, grTextStyleExtra extra, string str, Box textBox)
        {
            if (IsPrepareListsOn)
                return;
            // Outside the resource pass, text goes on only when TestTransparent holds; in every
            // other case the call returns with nothing drawn.
            if (!mIsCalculatingListsOnSelect && !TestTransparent)
                return;
            if (!Isvalid || !mIsPureDrawEntities)
            {
                base.DrawString(sender, style, extra, str, textBox);
                return;
            }
            // Decorations use strBox, taken from textBox when given, else from the style's base
            // box for the string.
            style.Calculate();
            grTextStyleExtra sExtra = extra;
            if (sExtra == null)
                sExtra = style.Extra;
            Box strBox = new Box(textBox != null ? textBox : style.GetBaseTextBox(str, sExtra));

            if (sExtra.IsUnderLine)
            {
                // Underline y is -1.2*Ascent - TopLeftOffsetY; for Ascent 10 and offset 0 the line
                // sits at y -12. These lines go through DrawLine, which the resource pass skips
                // unless the line type uses TTF text.
                DrawLine(this, new gPoint(strBox.Left,-style.Ascent*.2-style.Ascent-style.TopLeftOffsetY), new gPoint(strBox.Right,-style.Ascent*.2-style.Ascent-style.TopLeftOffsetY));
            }
            if (sExtra.IsStrikeOut)
            {
                // Strikeout runs through the vertical middle of strBox.
                DrawLine(this, new gPoint(strBox.Left, (strBox.Top + strBox.Bottom) / 2), new gPoint(strBox.Right, (strBox.Top + strBox.Bottom) / 2));
            }
            if (sExtra.IsOverLine)
            {
                // Overline y is 0.2*Ascent - TopLeftOffsetY; for Ascent 10 and offset 0 it sits at
                // y 2.
                DrawLine(this, new gPoint(strBox.Left, style.Ascent*1.2-style.Ascent-style.TopLeftOffsetY), new gPoint(strBox.Right, style.Ascent*1.2-style.Ascent-style.TopLeftOffsetY));
            }

            // SHX and then TTF drawing are tried first; reaching the GL font lists means neither
            // handled the string.
            if (style.DrawSHXString(sender, this, extra, str))
                return;
            if (style.DrawTTFString(sender, this, extra, str))
                return;

            // Without an active context no font lists can be made, so the base path draws the
            // text.
            if (!GL.IsActive())
            {
                base.DrawString(sender, style, extra, str, textBox);
                return;
            }
            #region code with lists
            SetColor(SystemPenColor);
            // Glyph lists are generated for the characters of str; in the resource pass this is
            // the only effect, so the lists exist before any entity list that calls them is
            // compiled.
            Dictionary<char, OPENGLCall.fontlistid> lists = GL.GenerateStringList(mIsCalculatingListsOnSelect, style, GL.ActiveHDC, str);
            if (lists != null)
            {
                if (!mIsCalculatingListsOnSelect)
                {
                    OpenGLImports.FrontFaceDirection frontFaceDir = GetFrontFaceDir();
                    bool oldlight = EnableLighting(false);
                    OnDrawItem();
                    // Glyphs are scaled by the full font height, ascent plus descent, and by
                    // -Thickness on z.
                    double pubFontSize = style.FamilyAscent + style.FamilyDescent;


                    double[] gl_matrix = MiviTro.Render.OpenGLRender.GetGLMatrix(this.CurrentMatrix);
                    int strLength = str.Length;
                    // One pass, or two when the highlight filter is on; the second is wrapped in
                    // PushFilledHighlight and PopFilledHighlight.
                    for (int i = 1; i <= (this.IsActiveHighLightFilterOn ? 2 : 1); i++)
                    {
                        if (i == 2)
                            PushFilledHighlight();
                        OpenGLImports.glPushMatrix();
                        OpenGLImports.glMultMatrixd(gl_matrix);
                        // Moves the glyph origin by TopLeftOffsetX horizontally and down by
                        // FamilyAscent, placing the glyphs from the top-left of the text.
                        OpenGLImports.glTranslated(style.TopLeftOffsetX, -style.FamilyAscent, 0);

                        OpenGLImports.glScaled(pubFontSize, pubFontSize, -style.Thickness);

                        for (int j = 0; j < strLength; j++)
                        {
                            uint id = lists[str[j]].listid;
                            // A zero id, or an id that is not a list in this context, is skipped,
                            // so a missing glyph draws nothing.
                            if ((id != 0) && (OpenGLImports.glIsList(id) != 0))
                                OpenGLImports.glCallList(id);
                        }

                        OpenGLImports.glPopMatrix();
                        if (i == 2)
                            PopFilledHighlight();
                    }
                    // Restores the front-face winding and lighting changed for the glyph draw.
                    OpenGLImports.glFrontFace(frontFaceDir);
                    EnableLighting(oldlight);
                }
            }
            TestTimerEvent();
            #endregion
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawLight(sender, IRenderingLight)"/>
        /// </summary>
        public override void DrawLight(object sender, IRenderingLight light)
        {
            if (!SupportLights)
                return;
            base.DrawLight(sender, light);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawBoundBox(object,Box)"/>
        /// </summary>
        public override void DrawBoundBox(object sender, Box box)
        {
            // Like most draw overrides here, both the prepare pass and the resource pass draw
            // nothing; only a real compile or an immediate draw reaches the base class.
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect)
                return;
            base.DrawBoundBox(sender, box);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawFace4(object,ref gPoint,ref gPoint,ref gPoint,ref gPoint,bool,bool,bool,bool)"/>
        /// </summary>
        public override void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
        {
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect)
                return;
            base.DrawFace4(sender, p1, p2, p3, p4, visible1, visible2, visible3, visible4);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawGdiBox(ref System.Drawing.Point,System.Boolean)"/>
        /// </summary>
        public override bool DrawGdiBox(System.Drawing.Point center, int size)
        {
            return base.DrawGdiBox(center, size);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawInfinityLine(object,gPoint,Vector,bool)"/>
        /// </summary>
        public override void DrawInfinityLine(object sender, gPoint basept, Vector direction, bool isRay)
        {
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect)
                return;
            base.DrawInfinityLine(sender, basept, direction, isRay);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawLine(object,gPoint,gPoint)"/>
        /// </summary>
        public override void DrawLine(object sender, gPoint sp, gPoint ep)
        {
            if (IsPrepareListsOn)
                return;
            // During the resource pass only lines whose line type uses TTF text go on, so the
            // glyph lists that line type needs are generated.
            if (mIsCalculatingListsOnSelect && !PenStyle.LineType.UsesTTF_TEXT())
                return;
            base.DrawLine(sender, sp, ep);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawPLine(object,gPoints)"/>
        /// </summary>
        public override void DrawPLine(object sender, gPoints points)
        {
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect && !PenStyle.LineType.UsesTTF_TEXT())
                return;
            base.DrawPLine(sender, points);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawPLine(object,System.Collections.Generic.vdArray{MiviTro.Geometry.gPoint},System.Double)"/>
        /// </summary>
        public override void DrawPLine(object sender, gPoints points, double thickness)
        {
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect && !PenStyle.LineType.UsesTTF_TEXT())
                return;
            base.DrawPLine(sender, points, thickness);
        }
        /// <summary>
        ///See <see cref="MiviTro.Render.vdRender.DrawPoint(object,gPoint)"/>
        /// </summary>
        public override void DrawPoint(object sender, gPoint sp)
        {
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect)
                return;
            base.DrawPoint(sender, sp);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawPolyface(object,ref Int32Array,ref gPoints)"/>
        /// </summary>
        public override DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList)
        {
            // Special path only while building lists (not selecting) for mapped-image polyfaces in
            // SolidMappedImages or OutlineMappedImages mode, when the sender supplies mapped
            // images.
            if( !IsSetSelectingMode && Isvalid && mIsPureDrawEntities)
            {
                if ((RenderMode == Mode.SolidMappedImages || RenderMode == Mode.OutlineMappedImages) && sender is ISupportdMappedImages)
                {
                    ISupportdMappedImages sup = sender as ISupportdMappedImages;
                    IBindMappedImage[] binds = sup.GetMappedImages();
                    // Resource pass: the images are bound so their textures exist before
                    // compiling.
                    if (mIsCalculatingListsOnSelect)
                    {
                        BindMappedImages(binds);
                        return DrawStatus.Completted;
                    }
                    // Prepare pass: the polyface geometry goes into its own list, recorded in
                    // preperalists; geometry is drawn into it only when TestTransparent holds,
                    // otherwise the list stays empty.
                    if (binds != null && IsPrepareListsOn && preperalists != null)
                    {
                        uint ecxlist = OpenGLImports.glGenLists(1);
                        preperalists.AddItem((int)ecxlist);
                        NewList(ecxlist, OpenGLImports.ListMode.Compiled);
                        if (TestTransparent)
                            base.DrawPolyface(sender, FaceList, VertexList, false, false, false);
                        EndList();
                        return DrawStatus.Completted;
                    }
                    // Main compile pass: when the prepare pass produced exactly one list, the
                    // mapped-image draw reuses that list id. With zero or several lists the
                    // general path below runs.
                    if (preperalists != null && preperalists.Count == 1)
                    {
                        vdArray<BindKey> bi = BindMappedImages(binds);
                        return DrawPolyfaceMappedImages(sender, bi, FaceList, VertexList, (uint)preperalists[0]);
                    }

                }
            }
            
            // Outside the special path both the prepare and the resource pass report completion
            // without drawing.
            if (IsPrepareListsOn)
                return DrawStatus.Completted;
            if (mIsCalculatingListsOnSelect)
                return DrawStatus.Completted;
            return base.DrawPolyface(sender, FaceList, VertexList);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawSolidBoundBox(object,Box)"/>
        /// </summary>
        public override void DrawSolidBoundBox(object sender, Box box)
        {
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect)
                return;
            base.DrawSolidBoundBox(sender, box);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawPolygon(object,ref gPoints,ref Vector,bool)"/>
        /// </summary>
        public override void DrawPolygon(object sender, gPoints points, Vector PlaneNormal, bool FillOn)
        {
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect)
                return;
            base.DrawPolygon(sender, points, PlaneNormal, FillOn);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.DrawSolidPolygon(object,gPoints,PolygonType)"/>
        /// </summary>
        public override void DrawSolidPolygon(object sender, gPoints inpoints, PolygonType ptype)
        {
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect)
                return;
            base.DrawSolidPolygon(sender, inpoints, ptype);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.LoadObjectName(ulong)"/>
        /// </summary>
        public override void LoadObjectName(ulong name)
        {
            if (IsPrepareListsOn)
                return;
            if (mIsCalculatingListsOnSelect)
                return;
            base.LoadObjectName(name);
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.TestTimerEvent()"/>
        /// </summary>
        public override void TestTimerEvent()
        {
            // While the lists are first being built in list mode (overall list still zero), timer
            // events are suppressed.
            if (Isvalid && mOverAllList == 0 && mIsPureDrawEntities)
                return;
            base.TestTimerEvent();
        }

        #endregion
        /// <summary>
        /// Checks if items drawn 
        /// </summary>
        bool ItemsDrawn
        {
            get
            {
                // Non-zero once OnDrawItem has counted an item under blending since the last
                // ReleaseItemsDrawnCount.
                return mItemsDrawnCount != 0;
            }
        }
        /// <summary>
        /// Releases item draw count
        /// </summary>
        void ReleaseItemsDrawnCount()
        {
            mItemsDrawnCount = 0;
        }
        /// <summary>
        /// Overridden method for on item draw
        /// </summary>
        public override void OnDrawItem()
        {
            // Items are counted only while blending is on; PureDrawEntities uses the count to keep
            // a blended list only when something was drawn into it.
            base.OnDrawItem();
            if (!IsBlendingOn)
                return;
            mItemsDrawnCount++;
        }
        uint mItemsDrawnCount;
        /// <summary>
        /// Get the new matrix offset used in by <see cref="MiviTro.Render.vdRender.PushMatrix"/> and <see cref="MiviTro.Render.vdRender.PopMatrix"/>
        /// and <see cref="MiviTro.Render.OpenGLRender.WorldToModelVertex"/>
        /// </summary>
        public override gPoint OffsetPt
        {
            get
            {
                // In list mode after a build, returns the negated OffsetMat translation, the
                // build-time view center. If the view center mapped to (100,50,0), OffsetMat was
                // translated by (-100,-50,0) and this returns (100,50,0).
                if (mOverAllList != 0 && Isvalid && mIsPureDrawEntities)
                    return new gPoint() - OffsetMat.Offset;
                return base.OffsetPt;
            }
        }
        /// <summary>
        /// Set only inside GenerateTableLists; while true, draw overrides do resource work instead
        /// of drawing.
        /// </summary>
        bool mIsCalculatingListsOnSelect;
        /// <summary>
        /// Start draw method that must be called before any Draw action 
        /// </summary>
        /// <param name="updateproperties">Update global properties</param>
        public override void StartDraw(bool updateproperties)
        {
            // Each frame picks the path: draw elements when list mode is off, display lists when
            // it is on.
            mUseDrawElements = true;
            if (Isvalid)
            {
                mUseDrawElements = false;
            }
            base.StartDraw(updateproperties);
        }

        /// <summary>
        /// Overridden <see cref="MiviTro.Render.vdRender.Normal3d(Vector)"/>
        /// </summary>
        public override void Normal3d(Vector normal)
        {
            // The normal is copied first and the list-mode transform is applied to the copy, not
            // to the caller's vector.
            Vector newnormal = new Vector(normal);
            if (Isvalid && mIsPureDrawEntities)
            {
                CurrentMatrix.TransformVector(newnormal);
            }
            base.Normal3d(newnormal);
        }

        /// <summary>
        /// Entities aligned to the view, sized to the view, or flagged Draw3DNever are not compiled
        /// into lists; ListDrawAll passes them to their own Draw instead.
        /// </summary>
        bool IsObjectSupportList(vdFigure obj)
        {
            if (obj is IAlignToView)
            {
                IAlignToView align = obj as IAlignToView;
                if (align.AlignToView || align.AlignToViewSize != 0)
                    return false;
            }
            if ((obj.Draw3DFlag & Figure3D.Draw3DNever) != 0)
                return false; // ecclude from the draw at all            
            return true;
        }
        /// <summary>
        /// Pairs a transparent list with its figure and a depth value; CompareTo orders by depth
        /// ascending, so Sort puts smaller depths first.
        /// </summary>
        class ZorderFig :IComparable<ZorderFig>
        {
            internal vdFigure fig;
            internal uint listId;
            internal double  depth;
            internal ZorderFig(vdFigure _fig, uint _listId , double _depth)
            {
                fig= _fig;
                listId = _listId;
                depth = _depth;
            }
            #region IComparable<ZorderFig> Members

            public int CompareTo(ZorderFig other)
            {
                return depth.CompareTo(other.depth);
            }

            #endregion
        }
        /// <summary>
        /// Builds the replay order for transparent lists. With SortedTransparentLists on, each
        /// depth is the z of the figure's bounding-box midpoint after CurrentMatrix and the result
        /// is sorted; otherwise every depth is 0 and dictionary order is kept. A figure not found
        /// by id keeps depth 0 and a null fig.
        /// </summary>
        static vdArray<ZorderFig> getSortedTransparentLists(vdRender render, vdEntities entities , Dictionary<int, uint> transparentlists)
        {
            vdArray<ZorderFig> res = new vdArray<ZorderFig>();
            foreach (KeyValuePair<int, uint> p in transparentlists)
            {
                vdFigure fig = entities.FindFromId(p.Key);
                double depth = 0;
                if (fig != null && render.GlobalProperties.SortedTransparentLists)
                {
                    gPoint mid = fig.BoundingBox.MidPoint;
                    gPoint tr = render.CurrentMatrix.Transform(mid);
                    depth = tr.z;
                }
               
                res.AddItem(new ZorderFig(fig , p.Value, depth));
            }
            if (render.GlobalProperties.SortedTransparentLists)
                res.Sort();
            return res;
        }
        /// <summary>
        /// Loads the GL model-view with CurrentMatrix combined with the inverse of OffsetMat,
        /// undoing the offset baked into compiled vertices. It pushes first, so every call needs a
        /// matching PopOpenGLModelMatrix.
        /// </summary>
        void PushOpenGLModelMatrix()
        {
            double[] gl_matrix = MiviTro.Render.OpenGLRender.GetGLMatrix(OffsetMat.GetInvertion() * this.CurrentMatrix );
            OpenGLImports.glMatrixMode(OpenGLImports.MatrixMode.ModelView);
            OpenGLImports.glPushMatrix();
            OpenGLImports.glLoadIdentity();
            OpenGLImports.glLoadMatrixd(gl_matrix);
        }
        void PopOpenGLModelMatrix()
        { 
            OpenGLImports.glMatrixMode(OpenGLImports.MatrixMode.ModelView);
            OpenGLImports.glPopMatrix();
        }
        /// <summary>
        /// Section clips are set under the same model matrix used for replay; SectionClipMatrixes
        /// is emptied before normal and then back clips are applied.
        /// </summary>
        void ApplySections(vdSectionClips sections)
        {
            PushOpenGLModelMatrix();
            if (sections != null)
            {
                this.SectionClipMatrixes.RemoveAll();
                sections.ApplySectionClips(this, 0, false);
                sections.ApplySectionClips(this, 0, true);
            }
            PopOpenGLModelMatrix();
        }
        /// <summary>
        /// Lights are placed under the same model matrix used to replay the lists.
        /// </summary>
        void ApplyLights(vdLights lights)
        {
            PushOpenGLModelMatrix();
            if (lights != null)
            {
                lights.Draw(this);

            }
            PopOpenGLModelMatrix();
        }
        /// <summary>
        /// Replays a frame: opaque lists, then entities that could not be listed (drawn directly
        /// and again under blending), then transparent lists by depth. Each loop compares elapsed
        /// time with breakdrawtime and stops with DrawStatus.Break when time ran out and a message
        /// is waiting.
        /// </summary>
        void ListDrawAll(vdEntities entities, int breakdrawtime , ref vdRender.DrawStatus status)
        {
            PushOpenGLModelMatrix();
            int starttime = Environment.TickCount;
            
                foreach (KeyValuePair<int, uint> p in lists)
                {
                    // Breaking needs both conditions. With breakdrawtime 100, a pending message at
                    // 150 ms stops the loop, while no pending message lets it go on.
                    if (Environment.TickCount - starttime > breakdrawtime)
                    {
                        if (!IsMessageQueEmpty())
                        {
                            status = DrawStatus.Break;
                            break;
                        }
                    }
                    // During selection, lists of invisible figures and of figures failing the base
                    // clip test are skipped; ids with no matching figure are still called.
                    if (IsSetSelectingMode)
                    {
                        vdFigure fig = entities.FindFromId(p.Key);
                        if (fig != null)
                            if (!fig.IsVisible() || !IsBoundaryClip(fig.BoundingBox))
                                continue;
                     

                    }
                    OpenGLImports.glCallList(p.Value);
                    TestTimerEvent();

                }
                
            
            PopOpenGLModelMatrix();
            // Direct drawing of unlistable entities happens only when the build or a repair found
            // some, and not after a break.
            if (status != DrawStatus.Break && mContainNoSupportListObjects)
            {
                vdArray<vdFigure> afterblendingfigs = new vdArray<vdFigure>();
                // Color state is released before entities are drawn directly.
                ReleaseColor();
                foreach (vdFigure fig in entities)
                {
                    if (Environment.TickCount - starttime > breakdrawtime)
                    {
                        if (!IsMessageQueEmpty())
                        {
                            status = DrawStatus.Break;
                            break;
                        }
                    }
                    if (!fig.IsVisible())
                        continue;
                    if (IsSetSelectingMode)
                        if (!IsBoundaryClip(fig.BoundingBox))
                            continue;
                    // Supported entities were already replayed from lists; only the rest are drawn
                    // here and collected for the blending pass.
                    if (IsObjectSupportList(fig))
                        continue;
                    status = fig.Draw(this);
                    afterblendingfigs.AddItem(fig);

                    if (status == DrawStatus.Break)
                        break;
                    TestTimerEvent();

                }
                if (status != DrawStatus.Break)
                {
                    if (StartBlendingRender())
                    {
                        EnableBlending();
                        foreach (vdFigure fig in afterblendingfigs)
                        {
                            if (Environment.TickCount - starttime > breakdrawtime)
                            {
                                if (!IsMessageQueEmpty())
                                {
                                    status = DrawStatus.Break;
                                    break;
                                }
                            }
                            if (IsSetSelectingMode)
                                if (!IsBoundaryClip(fig.BoundingBox))
                                    continue;

                            // Each figure is drawn twice, first in blend draw mode and then in
                            // normal mode; transparent lists below use the same pattern.
                            SetBlendDrawMode(true);
                            status = fig.Draw(this);
                            SetBlendDrawMode(false);
                            status = fig.Draw(this);

                            if (status == DrawStatus.Break)
                                break;

                            TestTimerEvent();

                        }
                        DisableBlending();
                        StopBlendingRender();
                    }
                }
                afterblendingfigs.RemoveAll();
            }
            // A fresh model-matrix push for the transparent lists; it is popped at the end of the
            // method even when the transparent block is skipped.
            PushOpenGLModelMatrix();

            if (Transparentlists.Count > 0 && status != DrawStatus.Break)
            {
                StartBlendingRender();
                EnableBlending();
                vdArray<ZorderFig> zorderlists = getSortedTransparentLists(this, entities, Transparentlists);
                foreach (ZorderFig p in zorderlists)
                {
                    if (Environment.TickCount - starttime > breakdrawtime)
                    {
                        if (!IsMessageQueEmpty())
                        {
                            status = DrawStatus.Break;
                            break;
                        }
                    }
                    // Selection calls each list once without blending; normal drawing calls it in
                    // blend mode and then in normal mode.
                    if (IsSetSelectingMode)
                    {
                        vdFigure fig = p.fig;
                        if (fig != null)
                            if (!fig.IsVisible() || !IsBoundaryClip(fig.BoundingBox))
                                continue;
                        OpenGLImports.glCallList(p.listId);
                    }
                    else
                    {
                        SetBlendDrawMode(true);
                        OpenGLImports.glCallList(p.listId);
                        SetBlendDrawMode(false);
                        OpenGLImports.glCallList(p.listId);                       
                    }
                    TestTimerEvent();
                }
                DisableBlending();
                StopBlendingRender();
            }

            PopOpenGLModelMatrix();
        }
        /// <summary>
        /// See <see cref="MiviTro.Render.vdRender.PureDrawEntities(ref vdEntities, ref vdSectionClips, ref vdLights, System.Boolean, System.Int32, ref MiviTro.Render.vdRender.DrawStatus)"/>
        /// </summary>
        public bool PureDrawEntities(vdEntities entities, vdSectionClips sections, vdLights lights, bool FireMeterProgress, int breakdrawtime, ref DrawStatus status)
        {
            // Progress is reported only when asked for and a meter is present.
            FireMeterProgress = FireMeterProgress && GlobalProperties.MeterProgress != null;
            int starttime = Environment.TickCount;
            // Path used when list mode is not valid: clips and lights are set, each visible entity
            // passing the clip test is drawn directly, then drawn again under blending.
            if (!Isvalid)
            {
                mUseDrawElements = true;
                if (sections != null)
                {
                    SectionClipMatrixes.RemoveAll();
                    sections.ApplySectionClips(this, 0, false);//normal clips
                    sections.ApplySectionClips(this, 0, true);// back clips                    
                }
                if (lights != null)
                {
                    lights.Draw(this);
                }
                starttime = Environment.TickCount;
                vdArray<vdFigure> afterblendingfigs = new vdArray<vdFigure>();
                if (FireMeterProgress)
                    GlobalProperties.MeterProgress.start("Drawing Entities", entities.Count);
                int ecx = 0;
                foreach (vdFigure fig in entities)
                {
                    if (FireMeterProgress)
                        GlobalProperties.MeterProgress.Progress();

                    if (Environment.TickCount - starttime > breakdrawtime)
                    {
                        if (!IsMessageQueEmpty())
                        {
                            status = DrawStatus.Break;
                            break;
                        }
                    }
                    ecx++;
                    if (!fig.IsVisible())
                        continue;
                    
                    if (!IsBoundaryClip(fig.BoundingBox))
                        continue;
                    // A figure is collected only after a draw that did not break; a Break ends the
                    // loop before the figure is added.
                    status = fig.Draw(this);
                    
                    if (status == DrawStatus.Break)
                        break;
                    afterblendingfigs.AddItem(fig);
                }
                if (FireMeterProgress)
                    GlobalProperties.MeterProgress.stop();
                
                ecx = 0;
                // The blending pass runs unless a locked pen style is fully opaque (alpha 255).
                if (LockPenStyle == null || LockPenStyle.AlphaBlending != 255)
                {
                    if (StartBlendingRender())
                    {
                        if (FireMeterProgress)
                            GlobalProperties.MeterProgress.start("Drawing Entities", afterblendingfigs.Count * 2);
                        EnableBlending();
                        
                        ecx = afterblendingfigs.Count;
                        foreach (vdFigure fig in afterblendingfigs)
                        {
                            if (FireMeterProgress)
                                GlobalProperties.MeterProgress.Progress();
                            if (Environment.TickCount - starttime > breakdrawtime)
                            {
                                if (!IsMessageQueEmpty())
                                {
                                    status = DrawStatus.Break;
                                    break;
                                }
                            }
                            ecx--;

                            // Blend mode first, then normal mode, as in ListDrawAll.
                            SetBlendDrawMode(true);
                            status = fig.Draw(this);
                            SetBlendDrawMode(false);
                            status = fig.Draw(this);
                            if (status == DrawStatus.Break)
                                break;


                        }
                        DisableBlending();
                        StopBlendingRender();
                        if (FireMeterProgress)
                            GlobalProperties.MeterProgress.stop();
                    }
                }
                afterblendingfigs.RemoveAll();
                afterblendingfigs = null;
                return true;
            }
            // List mode: the vertex overrides switch to CPU transformation until
            // mIsPureDrawEntities is cleared before ListDrawAll.
            mUseDrawElements = false;
            mIsPureDrawEntities = true;
            


            // Lists compiled under another render mode are deleted; when the context is active
            // this resets mOverAllList to zero and the build below runs again.
            if (rendermode != RenderMode)
                DestroyOpenGLLists();
            rendermode = RenderMode;

            vdArray<vdFigure> temp = new vdArray<vdFigure>();
            {
                // BreakOnMessage is saved and set to None while lists are built or repaired, then
                // restored before ListDrawAll, which does its own break checks.
                MessageManager.BreakMessageMethod breakmsg = BreakOnMessage;
                BreakOnMessage = MessageManager.BreakMessageMethod.None;
                // OffsetMat is recomputed only for a fresh build; repairs must reuse the offset
                // the existing lists were compiled with, since replay undoes that one offset for
                // all lists.
                if (mOverAllList == 0)
                {
                    //move matrix
                    OffsetMat = new Matrix();
                    gPoint pt;
                    // ViewCenter is taken back through the inverse of CurrentMatrix and OffsetMat
                    // translates that point to the origin. For a point of (100,50,0), OffsetMat
                    // translates by (-100,-50,0). A null point leaves OffsetMat as a new Matrix.
                    pt = CurrentMatrix.GetInvertion().Transform(this.ViewCenter);
                    if (pt != null)
                        OffsetMat.TranslateMatrix(-pt.x, -pt.y, -pt.z);

                }

                // Compile setup: the view matrix is pushed, the GL model-view reset to identity,
                // then OffsetMat pushed on the renderer's stack so Vertex3d bakes it into every
                // vertex. The three pushes are undone in reverse order below.
                base.PushToViewMatrix();
                OpenGLImports.glMatrixMode(OpenGLImports.MatrixMode.ModelView);
                OpenGLImports.glPushMatrix();
                OpenGLImports.glLoadIdentity();
                PushMatrix(OffsetMat);
                if (sections != null)
                {
                    SectionClipMatrixes.RemoveAll();
                    sections.ApplySectionClips(this, 0, false);//normal clips
                    sections.ApplySectionClips(this, 0, true);// back clips                    
                }

                #region Local List Create
                if (mOverAllList == 0)
                {
                    mContainNoSupportListObjects = false;
                    // Resource pass first, so textures, mapped images and glyph lists exist before
                    // any entity list is compiled.
                    GenerateTableLists(entities, entities.Count, FireMeterProgress);
                    // All six clip planes, 0 to 5, are disabled before the entity lists are
                    // compiled.
                    for (int ecx = 0; ecx <= 5; ecx++)
                        OpenGLImports.glDisable((OpenGLImports.GLCap)((int)OpenGLImports.GLCap.CLIP_PLANE0 + ecx));
                    lists = new Dictionary<int, uint>();
                    if (FireMeterProgress)
                        GlobalProperties.MeterProgress.start("Drawing Entities", entities.Count);
                    foreach (vdFigure fig in entities)
                    {
                        if (FireMeterProgress)
                            GlobalProperties.MeterProgress.Progress();
                        if (!fig.IsVisible())
                            continue;
                        // Unlistable entities are only flagged here; ListDrawAll draws them
                        // directly.
                        if (!IsObjectSupportList(fig))
                        {
                            mContainNoSupportListObjects = true;
                            continue;
                        }
                        // Per entity: reserve an id, run the prepare pass, then compile the
                        // entity's draw into the list. Invisible entities get no list at this
                        // stage.
                        uint list = OpenGLImports.glGenLists(1);
                        lists.Add(fig.Id, list);
                        ReleaseColor();
                        PreperaLists(fig);
                        NewList(list, OpenGLImports.ListMode.Compiled);
                        fig.Draw(this);
                        EndList();
                        ClearPrepareLists();
                        // Compiled entities are remembered for the blending compile below.
                        temp.AddItem(fig);
                    }
                    if (FireMeterProgress)
                        GlobalProperties.MeterProgress.stop();
                    // Second compile under blending for each listed entity; a list is kept in
                    // Transparentlists only when OnDrawItem counted an item, otherwise its id is
                    // deleted at once.
                    if (StartBlendingRender())
                    {
                        if (FireMeterProgress)
                            GlobalProperties.MeterProgress.start("Drawing Entities", temp.Count);
                        foreach (vdFigure fig in temp)
                        {
                            if (FireMeterProgress)
                                GlobalProperties.MeterProgress.Progress();

                            uint list = OpenGLImports.glGenLists(1);
                            ReleaseColor();
                            ReleaseItemsDrawnCount();
                            PreperaLists(fig);
                            NewList(list, OpenGLImports.ListMode.Compiled);
                            fig.Draw(this);
                            EndList();
                            if (ItemsDrawn)
                                Transparentlists.Add(fig.Id, list);
                            else
                                OpenGLImports.glDeleteLists(list, 1);
                            ClearPrepareLists();
                            ReleaseItemsDrawnCount();
                        }
                        if (FireMeterProgress)
                            GlobalProperties.MeterProgress.stop();

                        StopBlendingRender();
                    }
                    temp.RemoveAll();
                    // Both overall lists are compiled empty; their non-zero ids mark the build as
                    // done and send later calls to the repair branch.
                    mOverAllList = OpenGLImports.glGenLists(1);
                    NewList(mOverAllList, OpenGLImports.ListMode.Compiled);
                    EndList();
                    mOverAllTransparentList = OpenGLImports.glGenLists(1);
                    NewList(mOverAllTransparentList, OpenGLImports.ListMode.Compiled);
                    EndList();
                    // Changes queued before or during the build are discarded, since every entity
                    // was just compiled.
                    ClearModificationLists();
                }
                    #endregion
                else if (!IsSetSelectingMode)
                {
                    // No repair happens during selection; queued changes wait for the next normal
                    // draw.
                    RepairOverAllList(false, FireMeterProgress);
                    if (StartBlendingRender())
                    {
                        // Transparent lists are repaired only when blending can start.
                        RepairOverAllList(true, FireMeterProgress);
                        StopBlendingRender();
                    }
                    ClearModificationLists();
                }

                PopMatrix();
                OpenGLImports.glMatrixMode(OpenGLImports.MatrixMode.ModelView);
                OpenGLImports.glPopMatrix();

                PopMatrix();
                BreakOnMessage = breakmsg;
                // Sections and lights are applied again under the replay model matrix after the
                // compile matrices are popped.
                ApplySections(sections);
                ApplyLights(lights);
                // Cleared before replay so entities drawn directly in ListDrawAll take the base
                // vertex path.
                mIsPureDrawEntities = false;
                ListDrawAll(entities, breakdrawtime , ref status);
                return true;
            }
        }
        /// <summary>
        /// If current draw action is actually generation of list for selection mode to detect entities under the mouse
        /// This is used by inner draw methods for now.
        /// </summary>
        public override bool IsGeneratingTableLists
        {
            get
            {
                // Same value as mIsCalculatingListsOnSelect, exposed so draw code can tell the
                // resource pass apart.
                return mIsCalculatingListsOnSelect;
            }
        }
        /// <summary>
        /// Resource pass: draws each visible figure with mIsCalculatingListsOnSelect set, so draw
        /// overrides only create bindings and glyph lists. An empty collection returns before the
        /// flag is touched.
        /// </summary>
        void GenerateTableLists(System.Collections.IEnumerable collection, int count, bool FireMeterProgress)
        {
            if (count == 0)
                return;
            FireMeterProgress = FireMeterProgress && GlobalProperties.MeterProgress != null;
            mIsCalculatingListsOnSelect = true;
            if (FireMeterProgress)
                GlobalProperties.MeterProgress.start("Drawing Entities", count);
            foreach (vdFigure fig in collection)
            {
                if (FireMeterProgress)
                    GlobalProperties.MeterProgress.Progress();
               
                if (fig.IsVisible())
                   fig.Draw(this);    
            }
            mIsCalculatingListsOnSelect = false;
            if (FireMeterProgress)
                GlobalProperties.MeterProgress.stop();
        }
        /// <summary>
        /// Recompiles the lists of queued entities in either the opaque or the transparent
        /// dictionary. It does nothing until the matching overall list exists, and only the opaque
        /// call runs the resource pass for the queue.
        /// </summary>
        void RepairOverAllList(bool istransparentlist, bool FireMeterProgress)
        {
            FireMeterProgress = FireMeterProgress && GlobalProperties.MeterProgress != null;
            uint oallList = istransparentlist ? mOverAllTransparentList : mOverAllList;
            Dictionary<int, uint> thelists = istransparentlist ? Transparentlists : lists;
            if (oallList == 0)//ovr all list does not set
                return;
            if (!istransparentlist)
                GenerateTableLists(mModifiedObjects, mModifiedObjects.Count , FireMeterProgress);
            if (FireMeterProgress)
                GlobalProperties.MeterProgress.start("Drawing Entities", mModifiedObjects.Count);
            if (mModifiedObjects.Count > 0)
            {
                foreach (vdFigure fig in mModifiedObjects)
                {
                    if (FireMeterProgress)
                        GlobalProperties.MeterProgress.Progress();
                    // Existing list ids are reused, so a list is emptied by recompiling it with
                    // nothing rather than deleted, and its dictionary entry stays.
                    bool isDefined = thelists.ContainsKey(fig.Id);
                    // A deleted entity keeps its id but its list becomes empty, so replay draws
                    // nothing for it.
                    if (fig.Deleted)
                    {
                        if (isDefined)
                        {
                            NewList(thelists[fig.Id], OpenGLImports.ListMode.Compiled);
                            EndList();
                        }
                    }
                    else
                    {
                        // An entity that became unlistable loses its list content, and the
                        // direct-draw pass in ListDrawAll is switched on.
                        if (!IsObjectSupportList(fig))
                        {
                            if (isDefined)
                            {
                                NewList(thelists[fig.Id], OpenGLImports.ListMode.Compiled);
                                EndList();
                            }

                            mContainNoSupportListObjects = true;
                        }
                        else
                        {
                            ReleaseColor();
                            // A new entity gets a new id; in the transparent dictionary this
                            // happens without the item-count check used by the first build.
                            if (!isDefined)
                            {
                                uint list = OpenGLImports.glGenLists(1);
                                thelists.Add(fig.Id, list);
                            }
                            // Invisible entities skip the prepare pass and compile to an empty
                            // list.
                            bool isvis = fig.IsVisible();
                            if (isvis)
                                PreperaLists(fig);
                            NewList(thelists[fig.Id], OpenGLImports.ListMode.Compiled);
                            if (isvis)
                                fig.Draw(this);
                            EndList();
                            ClearPrepareLists();
                        }
                    }
                }
            }
            if (FireMeterProgress)
                GlobalProperties.MeterProgress.stop();
        }
        /// <summary>
        /// The implementation of <see cref="MiviTro.Render.IvdRenderFigureDraw"/> interface
        /// to update the current object selection list if a modification on entity occurs.
        /// </summary>
        public void FigureModified(vdFigure fig)
        {
            // Changes are queued only in list mode after a build; before that the build compiles
            // everything anyway. A figure already queued is not added again.
            if (fig == null)
                return;
            if (!mIsvalid)
                return;
            if (mOverAllList == 0)
                return;
            if (mModifiedObjects.FindItem(fig))
                return;
            mModifiedObjects.AddItem(fig);

        }
        /// <summary>
        /// The implementation of <see cref="MiviTro.Render.IvdRenderFigureDraw"/> interface
        /// to update the current object selection list if a modification on entity occurs.
        /// </summary>
        public void FigureErased(vdFigure fig)
        {
            // Erasure is queued like a modification; RepairOverAllList sees Deleted and empties
            // the list.
            FigureModified(fig);
        }
        /// <summary>
        /// The implementation of <see cref="MiviTro.Render.IvdRenderFigureDraw"/> interface
        /// to update the current object selection list if a modification on entity occurs.
        /// </summary>
        public void FigureAdded(vdFigure fig)
        {
            // An added figure is queued the same way and receives list ids during the next repair.
            FigureModified(fig);
        }
        /// <summary>
        /// Check if all selection list are actually created and valid for operations.
        /// </summary>
        public bool IsAllListCreated
        {
            // True when the lists match the current render mode, no change is queued and the build
            // has run.
            get { return rendermode == RenderMode &&
                        mModifiedObjects.Count == 0 && mOverAllList != 0;
                }
        }
    }
}

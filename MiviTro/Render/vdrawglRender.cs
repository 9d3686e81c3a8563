using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Matrix = MiviTro.Geometry.Matrix;
using System.Drawing.Imaging;
using System.Collections.Generic;

using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.DrawElements;
using static MiviTro.Render.vdglTypes;

namespace MiviTro.Render
{
	/// <summary>
	/// Renderer that draws through a vdgl context: every item becomes an element of pixel
	/// vertices that the context draws into its own color buffer (with a depth buffer), and
	/// EndDraw lays the drawn pixels over the renderer's bitmap or graphics. Without a context
	/// (no drawing area yet) the items are drawn with GDI+ as the base renderer does.
	/// </summary>
	public class vdrawglRender : GDIPlusRender
	{
		IntPtr mvdContext = IntPtr.Zero;
		Size mContextSize = Size.Empty;
		Box mDrawingExtents = new Box();
		object mOwnerObject = null;
		ColorDisplay mColorPalette = ColorDisplay.TrueColor;
		bool mShowHidenEdges = false;
		bool mHideMode = false;
		PropertyValues mPolygonMode = 0;
		vdRender.DisplayMode mDisplay = vdRender.DisplayMode.Solid;
		Stack<System.Drawing.Region> mClipStack = new Stack<System.Drawing.Region>();
		byte mBlendingSave = 0;
		bool mIsBlendingOn = false;
		/// <summary>
		/// The image faces are textured with; IntPtr.Zero for none.
		/// </summary>
		internal IntPtr mActiveBindImage = IntPtr.Zero;

		public vdrawglRender(vdRender OriginalRender)
			: base(OriginalRender)
		{
		}

		#region context
		/// <summary>
		/// The engine the renderer draws through.
		/// </summary>
		internal vdgl vdgl
		{
			get { return MiviTro.Render.vdgl.Instance; }
		}

		/// <summary>
		/// The vdgl context of the drawing area; IntPtr.Zero until a drawing starts on an area of
		/// some size.
		/// </summary>
		public IntPtr vdContext
		{
			get { return mvdContext; }
		}

		/// <summary>
		/// Makes the context for the current Width and Height, or a new one when the size changed.
		/// </summary>
		void UpdateContext()
		{
			Size size = new Size(Width, Height);
			if (mvdContext != IntPtr.Zero && size == mContextSize) return;
			DestroyPtrs(false);
			mvdContext = vdgl.CreateContext(size.Width, size.Height);
			mContextSize = size;
			if (mvdContext == IntPtr.Zero) return;
			SetvdrawGLContextProperties();
			UpdateRenderModeProperties();
		}

		/// <summary>
		/// Frees the vdgl context.
		/// </summary>
		public virtual void DestroyPtrs(bool bFinalized)
		{
			if (mvdContext != IntPtr.Zero) vdgl.DeleteContext(mvdContext);
			mvdContext = IntPtr.Zero;
			mContextSize = Size.Empty;
		}

		public override void Destroy(bool bFinalized)
		{
			DestroyPtrs(bFinalized);
			base.Destroy(bFinalized);
		}

		public bool RegisterFunction(FunctionType function)
		{
			return vdgl.RegisterFunction(vdContext, function);
		}

		public void UnRegisterFunction(FunctionType function)
		{
			vdgl.UnRegisterFunction(vdContext, function);
		}

		/// <summary>
		/// Sends the properties every drawing of the context starts with: edge color, text bold
		/// width, hidden edges, line caps and the face equality of section covers.
		/// </summary>
		internal virtual void SetvdrawGLContextProperties()
		{
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_WIRE_COLOR_BYLAYER, new double[] { GlobalProperties.EdgeColorOnWire ? 1 : 0 });
			if (!vdRender.IsColorEmpty(EdgeColor))
				vdgl.SetPropertyValue(vdContext, PropertyType.VGL_COLOR_EDGE, new double[] { EdgeColor.R, EdgeColor.G, EdgeColor.B, 255 });
			vdgl.SetPropertyValue(vdContext, PropertyType.VGL_FONT_BOLDWIDTH, new double[] { GlobalProperties.ShxBoldWidth });
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_SHOWHIDEEDGES, new double[] { ShowHidenEdges ? 1 : 0 });
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_OPENGL_LINECAP_SQUARE, new double[] { vdRender.PenCapsSquare ? 1 : 0 });
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_LIGHTINGFACEQUALITY, new double[] { GlobalProperties.SectionClipCoverFacesEquality });
		}

		/// <summary>
		/// Sends what the render mode asks of the context: wire modes draw flat, unlit and (in
		/// 2d) without depth; hide draws wire polygons; shade and render modes shade and light the
		/// faces, the render modes with textures.
		/// </summary>
		internal virtual void UpdateRenderModeProperties()
		{
			vdRender.Mode mode = RenderMode;
			bool wire = mode == vdRender.Mode.Wire2d || mode == vdRender.Mode.Wire2dGdiPlus || mode == vdRender.Mode.Wire3d;
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_RENDERMODE, new double[] { (int)(wire ? PropertyValues.VGL_RENDERMODE_FLAT : PropertyValues.VGL_RENDERMODE_GOURAUD) });
			PropertyValues polygonmode = PropertyValues.VGL_POLYGONMODE_FILLED;
			if (mode == vdRender.Mode.Hide) polygonmode = PropertyValues.VGL_POLYGONMODE_WIRE;
			else if (mode == vdRender.Mode.ShadeOn || mode == vdRender.Mode.RenderOn) polygonmode = PropertyValues.VGL_POLYGONMODE_WIRE_SHADE_BOTH;
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_POLYGONMODE, new double[] { (int)polygonmode });
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_FILLMODE, new double[] { (int)PropertyValues.VGL_FILLMODE_COLOR_AND_TEXTURE });
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_WIRE_CONTOUR_MODE, new double[] { IsWire2d ? 1 : 0 });
			EnableDepthBuffer(!IsWire2d);
			EnableDepthBufferWrite(!IsWire2d);
			EnableLighting(SupportLights);
			EnableTexture(mode == vdRender.Mode.Render || mode == vdRender.Mode.RenderOn);
			EnableColorBuffer(true);
		}

		/// <summary>
		/// Sends the current pen to the context.
		/// </summary>
		public override void UpdateProperties()
		{
			PenStyleChanged(null);
		}

		/// <summary>
		/// The pen's color and pixel width go to the context with every change of pen.
		/// </summary>
		public override void PenStyleChanged(vdGdiPenStyle previousPen)
		{
			base.PenStyleChanged(previousPen);
			Color c = SystemPenColor;
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_COLOR, new double[] { c.R, c.G, c.B, c.A });
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_PENWIDTH, new double[] { PenStyle.GetPixelWidth(this) });
		}

		bool EnableProperty(PropertyType type, PropertyTypeGet get, bool bvalue)
		{
			double old = 0;
			vdgl.GetPropertyValue(vdContext, get, ref old);
			vdgl.SetPropertyValue(vdContext, type, new double[] { bvalue ? 1 : 0 });
			return old != 0.0;
		}

		/// <summary>
		/// Turns depth testing on or off; returns whether it was on.
		/// </summary>
		public override bool EnableDepthBuffer(bool bvalue)
		{
			return EnableProperty(PropertyType.PROP_ENABLE_DEPTHBUFFER, PropertyTypeGet.PROP_ENABLE_DEPTHBUFFER, bvalue);
		}

		public override bool EnableDepthBufferWrite(bool bvalue)
		{
			bool was = mDepthBufferWrite;
			mDepthBufferWrite = bvalue;
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_ENABLE_DEPTHBUFFER_WRITE, new double[] { bvalue ? 1 : 0 });
			return was;
		}
		bool mDepthBufferWrite = true;

		/// <summary>
		/// Turns lighting on or off; returns whether it was on.
		/// </summary>
		public override bool EnableLighting(bool bvalue)
		{
			return EnableProperty(PropertyType.PROP_ENABLE_LIGHTING, PropertyTypeGet.PROP_ENABLE_LIGHTING, bvalue);
		}

		/// <summary>
		/// Turns textures on or off; returns whether they were on.
		/// </summary>
		public override bool EnableTexture(bool bvalue)
		{
			return EnableProperty(PropertyType.PROP_ENABLE_TEXTURE, PropertyTypeGet.PROP_ENABLE_TEXTURE, bvalue);
		}

		public override bool EnableColorBuffer(bool bvalue)
		{
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_ENABLE_COLORBUFFER, new double[] { bvalue ? 1 : 0 });
			return base.EnableColorBuffer(bvalue);
		}

		bool mBufferIdEnabled = true;
		public override bool EnableBufferId(bool bvalue)
		{
			bool old = mBufferIdEnabled;
			mBufferIdEnabled = bvalue;
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_ENABLE_BUFFERID, new double[] { bvalue ? 1 : 0 });
			return old;
		}

		/// <summary>
		/// The depth the context keeps at the pixel of the area (1 where nothing is drawn).
		/// </summary>
		public override double GetDepthAtPixel(int x, int y)
		{
			if (vdContext == IntPtr.Zero) return base.GetDepthAtPixel(x, y);
			return vdgl.GetDepthAtPixel(vdContext, x, y);
		}

		public override bool IsDepthBufferEnable
		{
			get
			{
				if (vdContext == IntPtr.Zero) return false;
				double val = 0;
				vdgl.GetPropertyValue(vdContext, PropertyTypeGet.PROP_ENABLE_DEPTHBUFFER, ref val);
				return val != 0.0;
			}
		}
		#endregion

		#region properties
		/// <summary>
		/// The renderer of the control this one draws for.
		/// </summary>
		public vdRender ControlRender
		{
			get { return LayoutRender; }
		}

		/// <summary>
		/// The renderer whose memory bitmap holds the finished drawing under this one.
		/// </summary>
		public vdRender MemoryRender
		{
			get { return LayoutRender; }
		}

		public vdRenderGlobalProperties.ActionFlags ActionProperties
		{
			get { return GlobalProperties.ActionProperties; }
		}

		public Color EdgeColor
		{
			get { return GlobalProperties.EdgeColor; }
		}

		/// <summary>
		/// The extents, in world coordinates, of what is drawn.
		/// </summary>
		public Box DrawingExtents
		{
			get { return mDrawingExtents; }
		}


		public override ColorDisplay ColorPalette
		{
			get { return mColorPalette; }
			set { mColorPalette = value; }
		}

		public bool ShowHidenEdges
		{
			get { return mShowHidenEdges; }
			set { mShowHidenEdges = value; }
		}

		/// <summary>
		/// The render mode faces are drawn with in action mode; 0 draws them flat.
		/// </summary>
		public PropertyValues PolygonMode
		{
			get { return mPolygonMode; }
			set { mPolygonMode = value; }
		}

		public override vdRender.DisplayMode Display
		{
			get { return mDisplay; }
			set { mDisplay = value; }
		}

		/// <summary>
		/// True while items are drawn again to erase them.
		/// </summary>
		public bool HideMode
		{
			get { return mHideMode; }
			set { mHideMode = value; }
		}

		/// <summary>
		/// This renderer draws every item at once, keeping no display lists.
		/// </summary>
		public virtual SupportListFlag SupportLists
		{
			get { return SupportListFlag.None; }
		}

		public virtual bool SupportLights
		{
			get
			{
				vdRender.Mode mode = RenderMode;
				return mode == vdRender.Mode.Shade || mode == vdRender.Mode.ShadeOn || mode == vdRender.Mode.Render || mode == vdRender.Mode.RenderOn;
			}
		}

		public virtual bool SupportSectionClips
		{
			get { return !IsWire2d; }
		}

		public override bool IsWire2d
		{
			get { return RenderMode == vdRender.Mode.Wire2d || RenderMode == vdRender.Mode.Wire2dGdiPlus; }
		}

		internal virtual bool SupportAlphaBlending
		{
			get { return true; }
		}

		public virtual bool SupportBitmapRefresh
		{
			get { return true; }
		}

		/// <summary>
		/// True for a renderer that draws on graphics of its own instead of the control's.
		/// </summary>
		public virtual bool UseDifferentGraphics
		{
			get { return false; }
		}

		public virtual bool SetScreenMode(bool bvalue)
		{
			return false;
		}

		internal virtual bool GetScreenMode()
		{
			return false;
		}
		#endregion

		#region drawing cycle
		/// <summary>
		/// True when the drawing was asked to break.
		/// </summary>
		public bool TestDrawBreak()
		{
			return StatusDraw == vdRender.DrawStatus.Break;
		}

		/// <summary>
		/// True when the drawing was asked to break or a message that breaks it waits.
		/// </summary>
		public bool TestBreakDrawing()
		{
			return TestDrawBreak() || !IsMessageQueEmpty();
		}

		/// <summary>
		/// Starts a drawing on a context of the area's size, cleared to transparent so that only
		/// what is drawn is laid over the bitmap at EndDraw.
		/// </summary>
		public override void StartDraw(bool updateproperties)
		{
			if ((graphics != null || MemoryBitmap != null) && Width > 0 && Height > 0) UpdateContext();
			base.StartDraw(updateproperties);
			if (!Started) return;
			vdgl.ClearContext(vdContext, 0, 0, 0, 0, 0, 0, 0, 0, FLAG_CLEAR.FLAG_CLEAR_COLOR | FLAG_CLEAR.FLAG_CLEAR_ZBUFFER, IntPtr.Zero, 0, 0, 0, 0);
			if (updateproperties) UpdateRenderModeProperties();
			UpdateProperties();
		}

		public override void EndDraw()
		{
			if (Started)
			{
				IntPtr bytes = IntPtr.Zero;
				int size = 0;
				Rectangle drawnBox = Rectangle.Empty;
				OnFinish(ref bytes, ref size, ref drawnBox);
				// drawing for a layout's render (its ActiveRender), it ends with that render's notice
				if (LayoutRender != null && LayoutRender.ActiveRender == this) DrawEvTxt();
			}
			base.EndDraw();
		}

		/// <summary>
		/// Takes the context's pixels and lays the drawn box of them over the renderer's graphics
		/// (or its memory bitmap); returns the number of items drawn.
		/// </summary>
		internal virtual int OnFinish(ref IntPtr bytes, ref int size, ref Rectangle DrawnBox)
		{
			int items = vdgl.Finish(vdContext, ref bytes, ref size, ref DrawnBox);
			if (bytes == IntPtr.Zero || DrawnBox.IsEmpty || size < Width * Height * 4) return items;
			Graphics gr = graphics;
			bool own = false;
			if (gr == null && MemoryBitmap != null)
			{
				gr = Graphics.FromImage(MemoryBitmap);
				own = true;
			}
			if (gr == null) return items;
			using (Bitmap pixels = new Bitmap(Width, Height, Width * 4, PixelFormat.Format32bppArgb, bytes))
			{
				// the area lies at UpperLeft of the control's graphics and of its bitmaps
				Point offset = UpperLeft;
				gr.DrawImage(pixels, new Rectangle(DrawnBox.X + offset.X, DrawnBox.Y + offset.Y, DrawnBox.Width, DrawnBox.Height), DrawnBox, GraphicsUnit.Pixel);
			}
			if (own) gr.Dispose();
			return items;
		}

		/// <summary>
		/// Clears the area to color: the graphics is painted as the base renderer paints it, and
		/// the context's buffers are cleared to transparent, so EndDraw lays only what is drawn
		/// over the background (and over the text and images drawn on the graphics).
		/// </summary>
		public override void Clear(Color color, bool applyGradient)
		{
			base.Clear(color, applyGradient);
			if (vdContext == IntPtr.Zero) return;
			vdgl.ClearContext(vdContext, 0, 0, 0, 0, 0, 0, 0, 0, FLAG_CLEAR.FLAG_CLEAR_COLOR | FLAG_CLEAR.FLAG_CLEAR_ZBUFFER, IntPtr.Zero, 0, 0, 0, 0);
		}

		/// <summary>
		/// Shows the drawing on the renderer's graphics.
		/// </summary>
		public virtual void Refresh()
		{
			Refresh(graphics);
		}

		public virtual void Show()
		{
			Refresh();
		}

		/// <summary>
		/// Takes the control and its bitmaps (made for it when they were made for another) as
		/// the place the renderer draws.
		/// </summary>
		public virtual void SelectControlWindow(System.Windows.Forms.Control controlWindow, BitmapWrapper memoryBitmap)
		{
			if (memoryBitmap != null && !object.ReferenceEquals(memoryBitmap.control, controlWindow))
				memoryBitmap.Create(controlWindow, OwnerObject, BkColor);
			GlobalProperties.GraphicsContext = memoryBitmap;
			if (memoryBitmap != null && !memoryBitmap.IsClear)
			{
				Width = memoryBitmap.MemoryBitmap.Width;
				Height = memoryBitmap.MemoryBitmap.Height;
			}
		}

		/// <summary>
		/// Clips what is drawn after this call to the polygon (world points) until
		/// PopClipPolygon.
		/// </summary>
		public void PushClipPolygon(gPoints points)
		{
			Graphics gr = graphics;
			if (gr == null) return;
			mClipStack.Push(gr.Clip);
			Matrix w2p = World2Pixelmatrix;
			PointF[] pts = new PointF[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				gPoint p = w2p.Transform(points[i]);
				pts[i] = new PointF((float)p.x, (float)p.y);
			}
			using (GraphicsPath path = new GraphicsPath())
			{
				if (pts.Length >= 3) path.AddPolygon(pts);
				gr.SetClip(path, CombineMode.Intersect);
			}
		}

		public void PopClipPolygon()
		{
			Graphics gr = graphics;
			if (mClipStack.Count == 0) return;
			System.Drawing.Region r = mClipStack.Pop();
			if (gr != null) gr.Clip = r;
		}

		#endregion

		#region section clips, blending
		/// <summary>
		/// Starts drawing transparent items, blended over what is drawn; false when the renderer
		/// does not blend.
		/// </summary>
		public override bool StartBlendingRender()
		{
			if (!SupportAlphaBlending) return false;
			double mix = 0;
			vdgl.GetPropertyValue(vdContext, PropertyTypeGet.VGL_COLOR_MIX_MODE, ref mix);
			mBlendingSave = (byte)mix;
			vdgl.SetPropertyValue(vdContext, PropertyType.VGL_COLOR_MIX_MODE, new double[] { (int)COLOR_MIX.VGL_COLOR_MIX_INVOKE });
			mIsBlendingOn = true;
			return true;
		}

		public override void StopBlendingRender()
		{
			vdgl.SetPropertyValue(vdContext, PropertyType.VGL_COLOR_MIX_MODE, new double[] { mBlendingSave });
			mIsBlendingOn = false;
		}

		/// <summary>
		/// True between StartBlendingRender and StopBlendingRender.
		/// </summary>
		public bool IsBlendingOn
		{
			get { return mIsBlendingOn; }
		}

		/// <summary>
		/// Starts drawing the edges of faces in EdgeColor; false when there is no edge color.
		/// </summary>
		public override bool StartEdgeRender()
		{
			if (vdRender.IsColorEmpty(EdgeColor)) return false;
			PushPenstyle(new vdGdiPenStyle(EdgeColor));
			return true;
		}

		public override void StopEdgeRender()
		{
			PopPenstyle();
		}

		/// <summary>
		/// Draws the item of a list with its mapped images; this renderer has no textures and
		/// draws it in its pens.
		/// </summary>
		public virtual void DrawBindMappedImageList(IRenderListItem sender, ISupportdMappedImages polyface)
		{
			if (sender != null) sender.Draw(this);
		}
		#endregion

		#region lists
		/// <summary>
		/// Draws the item of a list; this renderer keeps no lists and draws it at once. Returns
		/// -1 for no item, else the status of its drawing.
		/// </summary>
		public virtual int DrawList(IRenderListItem listItem)
		{
			if (listItem == null) return -1;
			return (int)listItem.Draw(this);
		}

		/// <summary>
		/// Tells the renderer the item's list changed; this renderer keeps no lists, so there is
		/// nothing recorded to forget.
		/// </summary>
		public virtual void ListDeleted(IRenderListItem fig)
		{
		}

		/// <summary>
		/// Frees what the context holds of the items drawn; a new context is made by the next
		/// drawing.
		/// </summary>
		public override void ClearDisplayLists(bool bFinalized)
		{
			DestroyPtrs(bFinalized);
		}

		/// <summary>
		/// Binds the image faces are textured with to the context; IntPtr.Zero or NoBind binds
		/// none.
		/// </summary>
		internal virtual void OnImageBind(IntPtr image, MATERIAL_FLAG materialFlag)
		{
			mActiveBindImage = (materialFlag == MATERIAL_FLAG.NoBind) ? IntPtr.Zero : image;
			vdgl.SetPropertyValue(vdContext, PropertyType.PROP_TEXTURE_HANDLE, new double[] { mActiveBindImage.ToInt64() });
		}

		/// <summary>
		/// Draws a draw buffer the context hands over while DrawArraysOverride is registered,
		/// through the context, and frees it.
		/// </summary>
		internal virtual void OnDrawArrays(IntPtr vdcontext, IntPtr drawbufferPtr)
		{
			IBufferWrapper drawbuffer = vdgl.WrapBuffer(drawbufferPtr);
			System.Runtime.InteropServices.GCHandle handle = drawbuffer.ToHandle();
			if (handle.IsAllocated)
			{
				vdgl.DrawBuffer(vdcontext, handle.AddrOfPinnedObject(), false);
				handle.Free();
			}
			drawbuffer.Free();
		}

		/// <summary>
		/// Draws a mesh the context hands over while DrawMeshOverride is registered, through the
		/// context.
		/// </summary>
		internal virtual void OnDrawMesh(IntPtr contextPtr, int mesh_items, byte mesh_stride, double[] midpoint, IntPtr mesh_verts, IntPtr mesh_normals, IntPtr colors, IntPtr textures, IntPtr edges, byte[] color, double[] modelmatrix, IntPtr curImage, int texture_flags)
		{
			int res = 0;
			vdgl.DrawMesh(contextPtr, mesh_items, mesh_stride, midpoint, mesh_verts, mesh_normals, colors, textures, edges, texture_flags, color, ref res);
		}
		#endregion

		#region elements
		/// <summary>
		/// Starts an element of the context; IntPtr.Zero without a context.
		/// </summary>
		internal IntPtr ElementInit(object sender, FLAG_ELEMENT flag, int id)
		{
			if (vdContext == IntPtr.Zero) return IntPtr.Zero;
			return vdgl.ElementInit(vdContext, flag);
		}

		/// <summary>
		/// Adds the point, in the coordinates of the items drawn, as a pixel vertex of the
		/// context, whose pixels count from UpperLeft, at its depth (ViewDepth).
		/// </summary>
		internal void ElementSetVertex(IntPtr context, IntPtr element, gPoint pt, FLAG_VERTEX flag, int id)
		{
			gPoint p = World2Pixelmatrix.Transform(pt);
			Point ul = UpperLeft;
			vdgl.ElementSetVertex(context, element, p.x - ul.X, p.y - ul.Y, ViewDepth(p.z * PixelSize), flag);
		}

		internal void ElementDraw(IntPtr context, IntPtr element)
		{
			vdgl.ElementDraw(context, element);
		}

		/// <summary>
		/// Binds the pattern's lines to the context; IntPtr.Zero for no pattern (solid).
		/// </summary>
		internal IntPtr BindPattern(grPattern pattern)
		{
			if (pattern == null || pattern.PatternLines.Count == 0) return IntPtr.Zero;
			double[] lines = new double[pattern.PatternLines.Count * 5];
			for (int i = 0; i < pattern.PatternLines.Count; i++)
			{
				grPatternLine line = pattern.PatternLines[i];
				lines[i * 5 + 0] = line.Angle;
				lines[i * 5 + 1] = line.Origin.x;
				lines[i * 5 + 2] = line.Origin.y;
				lines[i * 5 + 3] = line.Offset.x;
				lines[i * 5 + 4] = line.Offset.y;
			}
			return vdgl.BindPattern(vdContext, lines);
		}
		#endregion

		#region primitives
		/// <summary>
		/// The texture coordinates of pt: the point taken into the face's plane by ecs and from
		/// there by the material matrix; x and y of uv are the u and v.
		/// </summary>
		public static void TransformUV(Matrix ecs, Matrix materialMatrix, gPoint pt, ref gPoint uv)
		{
			uv.CopyFrom(materialMatrix.Transform(ecs.Transform(pt)));
		}

		public override void PixelLineDraw(gPoint p1, gPoint p2)
		{
			if (vdContext == IntPtr.Zero)
			{
				base.PixelLineDraw(p1, p2);
				return;
			}
			Point ul = UpperLeft;
			IntPtr pElement = vdgl.ElementInit(vdContext, FLAG_ELEMENT.PRIMITIVE_LINES);
			vdgl.ElementSetVertex(vdContext, pElement, p1.x - ul.X, p1.y - ul.Y, ViewDepth(p1.z * PixelSize), FLAG_VERTEX.DEFAULT);
			vdgl.ElementSetVertex(vdContext, pElement, p2.x - ul.X, p2.y - ul.Y, ViewDepth(p2.z * PixelSize), FLAG_VERTEX.DEFAULT);
			vdgl.ElementDraw(vdContext, pElement);
		}

		/// <summary>
		/// Draws a line between pixel points of the area.
		/// </summary>
		public virtual void DrawGdiLine(int sx, int sy, double sz, int ex, int ey, double ez)
		{
			if (TestDrawBreak()) return;
			PixelLineDraw(new gPoint(sx, sy, sz), new gPoint(ex, ey, ez));
		}

		protected void graphics_DrawLine(Pen pen, float x1, float y1, float x2, float y2)
		{
			Graphics gr = graphics;
			if (gr == null || pen == null) return;
			gr.DrawLine(pen, x1, y1, x2, y2);
		}

		public override void DrawPLine(object sender, gPoints points)
		{
			if (vdContext == IntPtr.Zero)
			{
				base.DrawPLine(sender, points);
				return;
			}
			if (TestDrawBreak() || points == null || points.Count < 2) return;
			if (!PenStyle.LineType.IsDrawSolid(this))
			{
				PenStyle.LineType.DrawPLine(sender, this, points, 0.0);
				return;
			}
			IntPtr pElement = ElementInit(sender, FLAG_ELEMENT.PRIMITIVE_LINES, -1);
			if (pElement != IntPtr.Zero)
			{
				for (int i = 0; i < points.Count; i++)
					ElementSetVertex(vdContext, pElement, points[i], FLAG_VERTEX.DEFAULT, -1);
				ElementDraw(vdContext, pElement);
			}
			TestTimerEvent();
		}

		/// <summary>
		/// Draws a line through basept along direction to the edges of the view; a ray starts at
		/// basept.
		/// </summary>
		public override void DrawInfinityLine(object sender, gPoint basept, Vector direction, bool isRay)
		{
			if (TestDrawBreak()) return;
			base.DrawInfinityLine(sender, basept, direction, isRay);
		}

		public override void DrawSolidPolygon(object sender, gPoints inpoints, vdRender.PolygonType ptype)
		{
			if (vdContext == IntPtr.Zero)
			{
				base.DrawSolidPolygon(sender, inpoints, ptype);
				return;
			}
			if (TestDrawBreak()) return;
			gPoints points = inpoints;
			FLAG_ELEMENT flag = FLAG_ELEMENT.PRIMITIVE_BUFFER;
			if (ptype == vdRender.PolygonType.TriangleStrip)
			{
				flag |= FLAG_ELEMENT.TRIANGLE_STRIP;
				points = gPoints.gPointsFromTriangleStrip(inpoints);
			}
			Pure_DrawSolidPolygon(sender, PenStyle.MaterialBind, PenStyle.MaterialMatrix, points, ptype, flag);
			TestTimerEvent();
		}

		/// <summary>
		/// Sends the polygon to the context as one element.
		/// </summary>
		internal virtual void Pure_DrawSolidPolygon(object sender, ImageBind materilaBind, Matrix materialMatrix, gPoints ptfs, vdRender.PolygonType ptype, FLAG_ELEMENT eflag)
		{
			IntPtr pElement = ElementInit(sender, eflag, -1);
			if (pElement == IntPtr.Zero) return;
			for (int i = 0; i < ptfs.Count; i++)
				ElementSetVertex(vdContext, pElement, ptfs[i], FLAG_VERTEX.DEFAULT, -1);
			ElementDraw(vdContext, pElement);
		}

		/// <summary>
		/// Fills the loops with the pattern from origin; without a context the loops are drawn
		/// as closed outlines.
		/// </summary>
		internal virtual void DrawHatchedPolyPolygon(object sender, vdArray<gPoints> inpoints, grPattern pattern, gPoint origin, FLAG_ELEMENT eflag, bool forcePolygonClip, Vector normal)
		{
			if (TestDrawBreak()) return;
			IntPtr hPattern = BindPattern(pattern);
			IntPtr pElement = ElementInit(sender, eflag, -1);
			if (pElement == IntPtr.Zero)
			{
				foreach (gPoints loop in inpoints)
				{
					if (loop.Count < 2) continue;
					gPoints closed = new gPoints();
					foreach (gPoint p in loop) closed.Add(p);
					closed.Add(loop[0]);
					DrawPLine(sender, closed);
				}
				return;
			}
			gPoint o = (origin != null) ? origin : new gPoint();
			vdgl.ElementSetPattern(vdContext, pElement, hPattern, o.x, o.y, o.z);
			foreach (gPoints loop in inpoints)
				for (int j = 0; j < loop.Count; j++)
					ElementSetVertex(vdContext, pElement, loop[j], FLAG_VERTEX.DEFAULT | (j == loop.Count - 1 ? FLAG_VERTEX.END_OF_POLY : 0), -1);
			ElementDraw(vdContext, pElement);
			TestTimerEvent();
		}

		/// <summary>
		/// Draws a quadrilateral; an edge whose visible flag is false (it starts at that vertex)
		/// is not drawn.
		/// </summary>
		public override void DrawFace4(object sender, gPoint p1, gPoint p2, gPoint p3, gPoint p4, bool visible1, bool visible2, bool visible3, bool visible4)
		{
			if (TestDrawBreak()) return;
			IntPtr pElement = ElementInit(sender, FLAG_ELEMENT.PRIMITIVE_QUADS, -1);
			if (pElement != IntPtr.Zero)
			{
				ElementSetVertex(vdContext, pElement, p1, visible1 ? FLAG_VERTEX.DEFAULT : FLAG_VERTEX.INVIS, -1);
				ElementSetVertex(vdContext, pElement, p2, visible2 ? FLAG_VERTEX.DEFAULT : FLAG_VERTEX.INVIS, -1);
				ElementSetVertex(vdContext, pElement, p3, visible3 ? FLAG_VERTEX.DEFAULT : FLAG_VERTEX.INVIS, -1);
				ElementSetVertex(vdContext, pElement, p4, visible4 ? FLAG_VERTEX.DEFAULT : FLAG_VERTEX.INVIS, -1);
				ElementDraw(vdContext, pElement);
			}
			else
			{
				if (visible1) DrawLine(sender, p1, p2);
				if (visible2) DrawLine(sender, p2, p3);
				if (visible3) DrawLine(sender, p3, p4);
				if (visible4) DrawLine(sender, p4, p1);
			}
			TestTimerEvent();
		}

		public override vdRender.DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList, bool flag1, bool flag2, bool flag3)
		{
			return SimpleDrawPolyface(sender, FaceList, VertexList, false);
		}

		public override vdRender.DrawStatus DrawPolyface(object sender, Int32Array FaceList, gPoints VertexList)
		{
			if (TestDrawBreak()) return StatusDraw;
			return SimpleDrawPolyface(sender, FaceList, VertexList, false);
		}

		/// <summary>
		/// Draws the faces of FaceList (four 1-based vertex indexes and a style per face, a
		/// negative index hiding the edge that starts at it) as DrawFace4 does.
		/// </summary>
		internal virtual vdRender.DrawStatus SimpleDrawPolyface(object sender, Int32Array FaceList, gPoints VertexList, bool isMappedImagesCreateList)
		{
			for (int i = 0; i + 4 < FaceList.Count; i += 5)
			{
				if (TestDrawBreak()) break;
				int v1 = FaceList[i], v2 = FaceList[i + 1], v3 = FaceList[i + 2], v4 = FaceList[i + 3];
				DrawFace4(sender, VertexList[Math.Abs(v1) - 1], VertexList[Math.Abs(v2) - 1], VertexList[Math.Abs(v3) - 1], VertexList[Math.Abs(v4) - 1], v1 > 0, v2 > 0, v3 > 0, v4 > 0);
			}
			return StatusDraw;
		}
		#endregion
	}
}

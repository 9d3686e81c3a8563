/*
 * Part of the layout class: holds the layout's grid, snap, ortho, polar-tracking, render and
 * printer state, and adds cursor, overlay and axis-drawing helpers. Grip hit tests move each grip
 * through the active render's current matrix before testing it against a box or polygon. Screen
 * painting runs the overall active actions' ScreenPaint and then the document's screen block
 * inside a temporary screen-mode draw pass. Cursor helpers turn a pixel or the live mouse into
 * world or user coordinates. The static DrawCCSAxis draws a three-arrow axis gizmo, and the
 * Active* properties read and write the active viewport's settings when there is one, and the
 * layout's own settings otherwise.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Generics;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.DragDrop;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.UndoRedo;

namespace MiviTro.Professional.vdPrimaries
{
	public partial class vdLayout: vdPrimary , IInvalidate , IvdLayout
	{
		#region Fields
		private MiviTro.Render.vdRenderGlobalProperties.SelectionPreviewFlags	mSelectionPreview = vdRenderGlobalProperties.SelectionPreviewFlags.AllViews;
		private System.Drawing.Rectangle							mClipRect = System.Drawing.Rectangle.Empty;
		private System.Drawing.Color								mBkColorEx = System.Drawing.Color.Empty;
		/// <summary>
		/// The render that this layout owns; the constructor sets its OwnerObject and Dispose
		/// destroys it as the very last step.
		/// </summary>
		private MiviTro.Render.MultiRender						mRender = new MultiRender();
		private MiviTro.Geometry.Matrix							mWorld2UserMatrix = new MiviTro.Geometry.Matrix();
		private double												mGridSpaceX = 1 , mGridSpaceY = 1;
		private double												mSnapSpaceX = 1 , mSnapSpaceY = 1;
		private gPoint												mSnapBase = new gPoint();
		private vdRender.SnapModeFlags								mSnapModeAffect = vdRender.SnapModeFlags.ModelSpace;
		private vdRender.OrthoModeAxisEnum							mOrthoModeAxis = vdRender.OrthoModeAxisEnum.XYZ;
		/// <summary>
		/// Stored in radians; the literal is pi/4.
		/// </summary>
		private double												mPolarTrackAngle = 0.7853981633974; //45 degrees
		private bool												mPolarTrackInfinityLineDraw = true;
		private vdPrint												mPrinter = new vdPrint();
		private bool												mVisibleOnForms = true;
		private System.Collections.Generic.Stack<MiviTro.Geometry.Matrix > mWorld2UserStack = new System.Collections.Generic.Stack<MiviTro.Geometry.Matrix>();
		internal System.Collections.Generic.Stack<MiviTro.Professional.vdPrimaries.zoomHistory> zoomHistoryStack = new System.Collections.Generic.Stack<zoomHistory>();

		#endregion
		#region IvdLayout Members

		/// <summary>
		/// Returns the positions, in GetGripPoints order, of the figure's grips that land inside
		/// the box once moved by the active render's current matrix. For example, with three grips
		/// where only the second is inside, the result is [1]. A figure with no grips gives an
		/// empty array.
		/// </summary>
		public Int32Array getGripIndexes(vdFigure fig, Box box)
		{
			Int32Array mArray = new Int32Array();
			gPoint wsPosition;
			gPoints gPoints = fig.GetGripPoints();
			int count = 0;
			foreach (gPoint gp in gPoints)
			{
				wsPosition = this.ActiveRender.CurrentMatrix.Transform(gp);
				if (box.PointInBox(wsPosition))
					mArray.AddItem(count);
				// The counter advances for every grip, not just for hits, so each stored index
				// matches its position in the grip list.
				count++;
			}
			return mArray;
		}

		/// <summary>
		/// Same walk as the box overload, but each moved grip is tested with IsPointInside against
		/// the given polygon points.
		/// </summary>
		public Int32Array getGripIndexes(vdFigure fig, gPoints points)
		{
			Int32Array mArray = new Int32Array();
			gPoint wsPosition;
			gPoints gPoints = fig.GetGripPoints();
			int count = 0;
			foreach (gPoint gp in gPoints)
			{
				wsPosition = this.ActiveRender.CurrentMatrix.Transform(gp);
				if (points.IsPointInside(wsPosition))
					mArray.AddItem(count);
				count++;
			}
			return mArray;
		}
		#endregion
		#region internal
		internal delegate void ScreenPaintDelegate(ActionWrapperRender render);

		/// <summary>
		/// Runs the delegate as an overlay pass and returns silently when painting is disabled,
		/// there is no document or control, or the document blocks redraws.
		/// </summary>
		internal void ScreenPaintWithDelegate(ActionWrapperRender render , ScreenPaintDelegate functionDelegate)
		{
			if (mDisableScreenPaint)
				return;
			if (Document == null)
				return;
			if (render.control == null)
				return;
			if (Document.DisableRedraw)
				return;
			// SetScreenMode returns the previous mode, which is put back at the end of every path
			// that gets past the guards.
			bool bScreenMode = render.SetScreenMode(true);
			bool start = render.Started;
			// When the caller already started a draw, this call neither clears, starts nor ends
			// it, so it can nest inside a pass the caller owns.
			if( !start )
			{
				render.ClearScreen();
				render.StartDraw(true);
			}
			// StartDraw may fail to start the pass; the delegate is then skipped, but the screen
			// mode is still restored.
			if( render.Started )
			{
				// Depth testing and the id buffer are off while the delegate runs; their previous
				// states are then restored in the same order.
				bool depthBuffer = render.EnableDepthBuffer( false );
				bool bidBuffer = render.EnableBufferId(false);
				if (functionDelegate != null)
					functionDelegate(render);
				render.EnableDepthBuffer( depthBuffer );
				render.EnableBufferId( bidBuffer );
				if( !start )
					render.EndDraw();
			}
            render.SetScreenMode(bScreenMode);

		}


		/// <summary>
		/// True if the document shows a screen block or if any overall active action reports screen
		/// paints; false when there is no action list or it is empty.
		/// </summary>
		private bool ContainsScreenPaints()
		{
			// the document's screen block (the view cube) paints on the screen while it is shown
			if (Document != null && Document.getScreenBlock() != null)
				return true;
			if (OverAllActiveActions == null)
				return false;
			foreach(MiviTro.Actions.BaseAction action in OverAllActiveActions)
			{
				if (action.ContainsScreenPaints)	
					return true;
			}
			return false;
		}

		
		/// <summary>
		/// Actions paint first and the screen block last, so the block is drawn over them. Document
		/// is not checked here because the only caller, through ScreenPaintWithDelegate, has
		/// already returned when Document is null.
		/// </summary>
		private void ScreenPaintDrawOverAll(ActionWrapperRender render)
		{
			if (OverAllActiveActions != null)
			{
				foreach(BaseAction action in OverAllActiveActions)
					action.ScreenPaint(render);
			}
			MiviTro.Professional.vdObjects.vdScreenCube3D screen = Document.getScreenBlock();
			if (screen != null)
				screen.ScreenPaint(render);
		}
	
	    /// <summary>
	    /// Method to disable or enable striaght screen painting
	    /// </summary>
	    /// <param name="bvalue"></param>
	    /// <returns></returns>
	    public bool SetDisableScreenPaint(bool bvalue)
	    {
	        // Returns the old flag so a caller can restore it after a temporary change.
	        bool oldValue = mDisableScreenPaint;
	        mDisableScreenPaint = bvalue;
	        return oldValue;
	    }

		/// <summary>
		/// PrepareRenderStartDraw always runs first. When nothing has a screen paint, the screen is
		/// only cleared and no draw pass is started.
		/// </summary>
		internal void ScreenPaint(ActionWrapperRender render)
		{
			this.PrepareRenderStartDraw();
			if ( !ContainsScreenPaints() )
			{
				render.ClearScreen();
				return;
			}
			ScreenPaintWithDelegate(render,new ScreenPaintDelegate(this.ScreenPaintDrawOverAll));
		}

		/// <summary>
		/// Converts world to view through the document's matrix, then projects the view point onto
		/// the user plane at the given elevation.
		/// </summary>
		internal MiviTro.Geometry.gPoint RealWorldToRealUCSPoint(gPoint realWorldPoint , double elevation)
		{
			MiviTro.Geometry.gPoint viewPoint = this.Document.World2ViewMatrix.Transform(realWorldPoint);
			viewPoint = ViewToRealUCSPoint(viewPoint , elevation);
			return viewPoint;
		}

		/// <summary>
		/// Returns the origin when there is no active action, when the action has no render, or
		/// when the mouse is outside that render.
		/// </summary>
		internal gPoint CCS_CursorPos()
		{
			MiviTro.Actions.BaseAction activeAction = OverAllActiveAction;
			if (activeAction == null)
				return new gPoint();
			if (activeAction.Render == null)
				return new gPoint();
			Point mouseLocation = activeAction.Render.MousePosition();
			if( !activeAction.Render.ContainsMouse())
				return new gPoint();
			gPoint wcs = new gPoint();
			if( !activeAction.IsVisible )
			{
				gPoint mainPoint = new gPoint();
				// Only wcs, filled by reference, is used after this call; mainPoint and the return
				// value are not read.
				bool ret = this.GetActiveActionMousePotionInWcs(activeAction , mouseLocation , ref mainPoint , ref wcs );	
			}
			else
				wcs = activeAction.OsnapOrthoMouseLocation;
			// With a Z value the world point is transformed directly, keeping its depth; otherwise
			// it is projected through the view onto the user plane at elevation 0.
			if (activeAction.HasPointZValue)
			{
				return this.Document.World2UserMatrix.Transform(wcs);
			}
			else
				return RealWorldToRealUCSPoint(wcs , 0.0);
		}

		/// <summary>
		/// Same pixel-to-world path as CursorPos, including its GetMouseGridPos step, followed by
		/// projection onto the user plane at elevation 0.
		/// </summary>
		internal gPoint CursorPosCCS(Point gdilocation)
		{
			gPoint wsPosition = CursorPos(gdilocation);
			return RealWorldToRealUCSPoint(wsPosition , 0.0);
		}

		/// <summary>
		/// Goes from pixel to view to world on the active action render, then returns the result of
		/// GetMouseGridPos for that world point.
		/// </summary>
		internal MiviTro.Geometry.gPoint CursorPos(Point gdilocation)
		{
			gPoint viewPoint = ((MiviTro.Render.vdRender)this.ActiveActionRender).Pixel2View(gdilocation);
			gPoint wsPosition = ((MiviTro.Render.vdRender)this.ActiveActionRender).ViewToRealWorldPoint(viewPoint);				
			gPoint pos = GetMouseGridPos(wsPosition);
			return pos; 
		}

		/// <summary>
		/// Assumes an active action exists. The mouse is read from that action's render, the
		/// conversion uses ActiveActionRender, and no grid step is applied.
		/// </summary>
		internal gPoint CurrentCursorPosInWCS()
		{
			MiviTro.Actions.BaseAction activeAction = OverAllActiveAction;
			Point mouseLocation = activeAction.Render.MousePosition();
			gPoint vPoint = ((MiviTro.Render.vdRender)this.ActiveActionRender).Pixel2View(mouseLocation);
			gPoint wsPosition = ((MiviTro.Render.vdRender)this.ActiveActionRender).ViewToRealWorldPoint(vPoint);				
			return wsPosition;
		}

		/// <summary>
		/// Draws two crossing diagonals of a 2·size square, raised by 2·size so the mark sits above
		/// its anchor. Push and Pop are paired.
		/// </summary>
		private static void DrawAxis_Xstr(vdRender render, double size)
		{
			MiviTro.Geometry.Matrix mt = new MiviTro.Geometry.Matrix();
			mt.TranslateMatrix(0.0, size * 2.0, 0.0);
			render.PushMatrix(mt);
			gPoint p1 = new gPoint(-size, -size), p2 = new gPoint(size, size);
			render.DrawLine(null, p1, p2);
			p1 = new gPoint(size, -size); p2 = new gPoint(-size, size);
			render.DrawLine(null,p1, p2);
			render.PopMatrix( );
		}

		/// <summary>
		/// Draws three segments from a centre point, one straight down and two up to the upper
		/// corners, shifted 2·size along X.
		/// </summary>
		private static void DrawAxis_Ystr(vdRender render, double size)
		{
			MiviTro.Geometry.Matrix mt = new MiviTro.Geometry.Matrix();
			mt.TranslateMatrix(size * 2.0, 0.0, 0.0);
			render.PushMatrix(mt);
			gPoint p1 = new gPoint(), p2 = new gPoint(0, -size);
			gPoint p3 = new gPoint(-size, size), p4 = new gPoint(size, size);
			render.DrawLine(null,p1, p2);
			render.DrawLine(null,p1, p3);
			render.DrawLine(null,p1, p4);
			render.PopMatrix( );
		}

		/// <summary>
		/// Draws a top edge, a diagonal from top-right to bottom-left, and a bottom edge, shifted
		/// 2·size along both X and Y.
		/// </summary>
		private static void DrawAxis_Zstr(vdRender render, double size)
		{
			MiviTro.Geometry.Matrix mt = new MiviTro.Geometry.Matrix();
			mt.TranslateMatrix(size * 2.0, size * 2.0, 0.0);
			render.PushMatrix(mt);
			gPoint p1 = new gPoint(-size, size), p2 = new gPoint(size, size);
			gPoint p3 = new gPoint(-size, -size), p4 = new gPoint(size, -size);
			render.DrawLine(null,p1, p2);
			render.DrawLine(null,p2, p3);
			render.DrawLine(null,p3, p4);
			render.PopMatrix( );
		}

		/// <summary>
		/// Builds a solid arrow along local +Z: a square shaft, of which only the four side faces
		/// are drawn, covering two thirds of the length, then a four-triangle pyramid head up to
		/// the full length. For example, with _width 10 and length 30 the shaft is 4 wide and runs
		/// to z = 20, the head base spans -10..10, and the tip is at z = 30.
		/// </summary>
		private static void DrawAxis1(vdRender render, double _width, double length)
		{
			double width = _width * 2.0 / 5.0;
			// Keeps the shaft at least one pixel wide at any zoom.
			if (width < render.PixelSize) width = render.PixelSize;
			double dist = length * 2.0 / 3.0;
			double width2 = width / 2.0;
			gPoint[] wpt = new gPoint[4];
			wpt[0] = new gPoint(-width2, - width2);
			wpt[1] = new gPoint(width2, - width2);
			wpt[2] = new gPoint(width2, width2);
			wpt[3] = new gPoint(- width2, width2);
			gPoints pts = new gPoints();
			pts.Add(new gPoint(wpt[0]));
			pts.Add(new gPoint(wpt[0].x, wpt[0].y, wpt[0].z + dist));
			pts.Add(new gPoint(wpt[1].x, wpt[1].y, wpt[1].z + dist));
			pts.Add(new gPoint(wpt[1]));
			pts.makeClosed();
			render.DrawSolidPolygon(null, pts, MiviTro.Render.vdRender.PolygonType.polygonNormal);
			pts = new gPoints();
			pts.Add(new gPoint(wpt[1]));
			pts.Add(new gPoint(wpt[1].x, wpt[1].y, wpt[1].z + dist));
			pts.Add(new gPoint(wpt[2].x, wpt[2].y, wpt[2].z + dist));
			pts.Add(new gPoint(wpt[2]));
			pts.makeClosed();
			render.DrawSolidPolygon(null, pts, MiviTro.Render.vdRender.PolygonType.polygonNormal);
			pts = new gPoints();
			pts.Add(new gPoint(wpt[2]));
			pts.Add(new gPoint(wpt[2].x, wpt[2].y, wpt[2].z + dist));
			pts.Add(new gPoint(wpt[3].x, wpt[3].y, wpt[3].z + dist));
			pts.Add(new gPoint(wpt[3]));
			pts.makeClosed();
			render.DrawSolidPolygon(null, pts, MiviTro.Render.vdRender.PolygonType.polygonNormal);
			pts = new gPoints();
			pts.Add(new gPoint(wpt[3]));
			pts.Add(new gPoint(wpt[3].x, wpt[3].y, wpt[3].z + dist));
			pts.Add(new gPoint(wpt[0].x, wpt[0].y, wpt[0].z + dist));
			pts.Add(new gPoint(wpt[0]));
			pts.makeClosed();
			render.DrawSolidPolygon(null, pts, MiviTro.Render.vdRender.PolygonType.polygonNormal);
			// The head's base uses the full _width as its half-side, so it is 2.5 times wider than
			// the shaft.
			width =_width;
			wpt[0] = new gPoint(-width, -width, dist);
			wpt[1] = new gPoint(width, - width, dist);
			wpt[2] = new gPoint(width, width, dist);
			wpt[3] = new gPoint(- width, width, dist);
			dist += length * 1.0 / 3.0;
			gPoint wpve = new gPoint(0, 0, dist);
			pts = new gPoints();
			
			pts.Add(new gPoint(wpt[0]));
			pts.Add(new gPoint(wpt[1]));
			pts.Add(new gPoint(wpve));
			pts.makeClosed();
			render.DrawSolidPolygon(null, pts, MiviTro.Render.vdRender.PolygonType.polygonNormal);
			pts = new gPoints();
			pts.Add(new gPoint(wpt[1]));
			pts.Add(new gPoint(wpt[2]));
			pts.Add(new gPoint(wpve));
			pts.makeClosed();
			render.DrawSolidPolygon(null, pts, MiviTro.Render.vdRender.PolygonType.polygonNormal);
			pts = new gPoints();
			pts.Add(new gPoint(wpt[2]));
			pts.Add(new gPoint(wpt[3]));
			pts.Add(new gPoint(wpve));
			pts.makeClosed();
			render.DrawSolidPolygon(null, pts, MiviTro.Render.vdRender.PolygonType.polygonNormal);
			pts = new gPoints();
			pts.Add(new gPoint(wpt[3]));
			pts.Add(new gPoint(wpt[0]));
			pts.Add(new gPoint(wpve));
			pts.makeClosed();
			render.DrawSolidPolygon(null, pts, MiviTro.Render.vdRender.PolygonType.polygonNormal);
		}


		/// <summary>
		/// Takes the scaled axis width and size from the render's global properties.
		/// </summary>
		public void DrawCCSAxis(vdRender render, bool DrawXAxis, bool DrawYaxis, bool DrawZaxis, bool DrawStrings, Color XAxisColor, Color YAxisColor, Color ZAxisColor, bool showUserCS , bool showOnOrigin)
		{
			this.DrawCCSAxis(render,DrawXAxis,DrawYaxis, DrawZaxis, DrawStrings , XAxisColor , YAxisColor , ZAxisColor , showUserCS , showOnOrigin  , render.GlobalProperties.CSAxisWidthScaled , render.GlobalProperties.CSAxisSizeScaled);
		}

		/// <summary>
		/// Uses the palette foreground color for the labels. With showUserCS the gizmo follows the
		/// document's user system; otherwise it uses an identity matrix.
		/// </summary>
		public void DrawCCSAxis(vdRender render, bool DrawXAxis, bool DrawYaxis, bool DrawZaxis, bool DrawStrings, Color XAxisColor, Color YAxisColor, Color ZAxisColor, bool showUserCS , bool showOnOrigin , double axiswidth , double axislength)
		{
			MiviTro.Geometry.Matrix user2World = new MiviTro.Geometry.Matrix();
			if (showUserCS)
			{
				user2World = new MiviTro.Geometry.Matrix( this.Document.User2WorldMatrix);
			}
			DrawCCSAxis(user2World,render , DrawXAxis , DrawYaxis , DrawZaxis , DrawStrings , render.Palette.Forground , XAxisColor , YAxisColor , ZAxisColor , showUserCS , showOnOrigin , axiswidth , axislength);
		}


		/// <summary>
		/// Same as the overload above, but the caller sets the label color.
		/// </summary>
		public void DrawCCSAxis(vdRender render, bool DrawXAxis, bool DrawYaxis, bool DrawZaxis, bool DrawStrings,  Color StringsColor , Color XAxisColor, Color YAxisColor, Color ZAxisColor , bool showUserCS, bool showOnOrigin , double axiswidth , double axislength)
		{
			MiviTro.Geometry.Matrix user2World = new MiviTro.Geometry.Matrix();
			if (showUserCS)
			{
				user2World = new MiviTro.Geometry.Matrix( this.Document.User2WorldMatrix);
			}
			DrawCCSAxis(user2World , render , DrawXAxis , DrawYaxis , DrawZaxis , DrawStrings , StringsColor , XAxisColor , YAxisColor , ZAxisColor , showUserCS , showOnOrigin , axiswidth , axislength);
		}

		/// <summary>
		/// The axiswidth and axislength values are in pixels: they are scaled by PixelSize into
		/// drawing units for the geometry, but used raw for the pixel-space border test and for
		/// placement. Every render state switched here is restored at the end.
		/// </summary>
		internal static void DrawCCSAxis(MiviTro.Geometry.Matrix user2world , vdRender render, bool DrawXAxis, bool DrawYaxis, bool DrawZaxis, bool DrawStrings , Color StringsColor , Color XAxisColor, Color YAxisColor, Color ZAxisColor , bool showUserCS , bool showOnOrigin , double axiswidth , double axislength)
		{
			bool coordcor = render.EnableCoordCorrection(false);
			bool depthBuffer = render.EnableDepthBuffer(false);
			bool bufferId = render.EnableBufferId(false);
			bool bLighting = render.EnableLighting(false);
			bool bColorBuffer = render.EnableColorBuffer(true);
			bool bTextBuffers = render.EnableTexture(false);
			MiviTro.Render.vdRender.PolygonModeEnum polMode = render.PolygonMode;
			render.PolygonMode = MiviTro.Render.vdRender.PolygonModeEnum.polygonFill;
			MiviTro.Render.vdRender.ColorDisplay bw = render.ColorPalette;
			render.ColorPalette = MiviTro.Render.vdRender.ColorDisplay.bmColor;
			MiviTro.Geometry.gPoint crdUserCs = new MiviTro.Geometry.gPoint();
			MiviTro.Geometry.Matrix mtUserCs = new MiviTro.Geometry.Matrix(user2world);
			Point ulPoint = render.UpperLeft;
			MiviTro.Geometry.Matrix mWarld2Pixel = render.World2Pixelmatrix;
			MiviTro.Geometry.Matrix msPixel2View = render.Pixel2ViewMatrix;
			int dcWidth = (int)render.Width;
			int dcHeight = (int)render.Height;
			double axisWidth = render.PixelSize * axiswidth;
			double axisLength = render.PixelSize * axislength;
			MiviTro.Geometry.gPoint crdAxis = new MiviTro.Geometry.gPoint();
			MiviTro.Geometry.Matrix mtAxis = new MiviTro.Geometry.Matrix(user2world);
			MiviTro.Geometry.Box bbox = new Box();
			crdAxis = user2world.Transform(crdAxis);
			MiviTro.Geometry.Matrix mProjInv = render.ProjectionMatrix.GetInvertion();
			// Inverse-projects the two clip depths, -1 and 1; their midpoint is used below to set
			// the gizmo's depth.
			gPoint zFar = mProjInv.projectTransform(0,0,-1D);
			gPoint zNear = mProjInv.projectTransform(0,0,1D);
			crdAxis = mWarld2Pixel.projectTransform(crdAxis);
			crdAxis.z = 0.0;
			// The projected origin counts as outside when it lies closer than axislength pixels to
			// any edge of the viewport.
			bool bOutSideViewPort = (crdAxis.x - axislength < ulPoint.X || crdAxis.x + axislength > ulPoint.X + dcWidth || crdAxis.y - axislength < ulPoint.Y || crdAxis.y + axislength > ulPoint.Y + dcHeight);
			// The gizmo moves to the lower-left corner when origin display is off, or when it is
			// on but the origin is near or past an edge.
			if (showOnOrigin && bOutSideViewPort || !showOnOrigin)
			{
				if (render.GraphicsContext != null && !render.GraphicsContext.IsScrolling)
				{
					//show axis on screen borders
					crdAxis.x = ulPoint.X + axislength;
					crdAxis.y = ulPoint.Y + dcHeight - axislength;
					crdAxis = msPixel2View.projectTransform(crdAxis);
					if (showUserCS)
						crdAxis = ViewToRealUCSPoint(crdAxis , 0 , render.View2Worldmatrix , user2world.GetInvertion() , render);
					else
						crdAxis = render.ViewToRealWorldPoint(crdAxis);
					mtAxis.IdentityMatrix();
					mtAxis.TranslateMatrix(crdAxis);
					// The translation is followed by user2world, so the relocated gizmo keeps the
					// user system's orientation.
					mtAxis.Multiply( user2world ); 
				}
				else
					bOutSideViewPort = false;
			}
			render.PushMatrix(mtAxis);
			crdAxis = render.CurrentMatrix.Transform(new gPoint());
			MiviTro.Geometry.Matrix matrixu = new MiviTro.Geometry.Matrix(render.CurrentMatrix);
			// The direction vectors are normalized so any scale in the stacked matrix does not
			// stretch the gizmo; only axisWidth and axisLength set its size.
			MiviTro.Geometry.Vector xdir = matrixu.Xdir;
			xdir.Normalize();
			MiviTro.Geometry.Vector ydir = matrixu.Ydir;
			ydir.Normalize();
			MiviTro.Geometry.Vector zdir = matrixu.Zdir;
			zdir.Normalize();
			matrixu.Xdir = xdir;
			matrixu.Ydir = ydir;
			matrixu.Zdir = zdir;
			// Moves the gizmo's depth to halfway between the two inverse-projected depths.
			matrixu.TranslateMatrix(0, 0, -crdAxis.z  + (zNear.z + zFar.z) / 2.0);
			// Replaces the top of the stack in place, so the single PopMatrix after the origin
			// marker removes it.
			render.SetCurrentMatrix(matrixu);
			if (DrawXAxis)
			{
				mtUserCs = new MiviTro.Geometry.Matrix();
				// ApplyECS2WCS with the X vector turns DrawAxis1's local +Z toward X; the Y and Z
				// blocks below do the same with their own vectors.
				mtUserCs.ApplyECS2WCS(new Vector(1, 0, 0));
				render.PushPenstyle(XAxisColor, 0.0 , null);
				render.PushMatrix(mtUserCs);
				DrawAxis1(render, axisWidth, axisLength);
				render.PopMatrix();
				if (DrawStrings)
				{
					// The label anchor sits at 1.2 times the arrow length along the axis, past the
					// arrow tip. PushToViewMatrix adds a level, so two PopMatrix calls follow.
					crdUserCs = new gPoint(axisLength * 1.2, 0.0, 0.0);
					crdUserCs = render.CurrentMatrix.Transform(crdUserCs);
					mtUserCs.IdentityMatrix();
					mtUserCs.TranslateMatrix(crdUserCs);
					render.PushToViewMatrix();
					render.PushMatrix(mtUserCs);
					render.PushPenstyle(StringsColor, 0.0 , null);
					DrawAxis_Xstr(render, axisWidth);
					render.PopPenstyle();
					render.PopMatrix();
					render.PopMatrix();
				}
				render.PopPenstyle();
			}
			if (DrawYaxis)
			{
				mtUserCs = new MiviTro.Geometry.Matrix();
				mtUserCs.ApplyECS2WCS(new Vector(0, 1, 0));
				render.PushPenstyle(YAxisColor, 0.0, null);
				render.PushMatrix(mtUserCs);
				DrawAxis1(render, axisWidth, axisLength);
				render.PopMatrix();
				if (DrawStrings)
				{
					crdUserCs = new gPoint(0.0, axisLength * 1.2, 0.0);
					crdUserCs = render.CurrentMatrix.Transform(crdUserCs);
					mtUserCs.IdentityMatrix();
					mtUserCs.TranslateMatrix(crdUserCs);
					render.PushToViewMatrix();
					render.PushMatrix(mtUserCs);
					render.PushPenstyle(StringsColor, 0.0 , null);
					DrawAxis_Ystr(render, axisWidth);
					render.PopPenstyle();
					render.PopMatrix();
					render.PopMatrix();
				}
				render.PopPenstyle();
			}
			if (DrawZaxis)
			{
				mtUserCs = new MiviTro.Geometry.Matrix();
				mtUserCs.ApplyECS2WCS(new Vector(0, 0, 1));
				render.PushPenstyle(ZAxisColor, 0.0 , null);
				render.PushMatrix(mtUserCs);
				DrawAxis1(render, axisWidth, axisLength);
				render.PopMatrix();
				if (DrawStrings)
				{
					crdUserCs = new gPoint(0.0, 0.0, axisLength * 1.2);
					crdUserCs = render.CurrentMatrix.Transform(crdUserCs);
					mtUserCs.IdentityMatrix();
					mtUserCs.TranslateMatrix(crdUserCs);
					render.PushToViewMatrix();
					render.PushMatrix(mtUserCs);
					render.PushPenstyle(StringsColor, 0.0 , null);
					DrawAxis_Zstr(render, axisWidth);
					render.PopPenstyle();
					render.PopMatrix();
					render.PopMatrix();
				}
				render.PopPenstyle();
			}
			//Draw CSorigin
			if (showOnOrigin && bOutSideViewPort)
			{
				mtAxis = new MiviTro.Geometry.Matrix();
				bbox = new Box();
				bbox.AddPoint(new gPoint());
				bbox.AddWidth(axisWidth * 1.5);
				crdAxis = new gPoint(0,0,0);
				crdAxis = render.CurrentMatrix.Transform(crdAxis);
				mtAxis.IdentityMatrix();
				mtAxis.TranslateMatrix(crdAxis);
				render.PushToViewMatrix();
				render.PushMatrix(mtAxis);
				render.PushPenstyle(render.Palette.Forground, 0.0 , null);
				render.DrawBoundBox(null , bbox);
				render.PopPenstyle();
				render.PopMatrix();
				render.PopMatrix();
			}
			// Pops the matrix pushed with mtAxis, now replaced by matrixu.
			render.PopMatrix();
			IvdOpenGLRender openGLRen = render.OpenGLRender;
			if (openGLRen != null)
				openGLRen.Flush(-1);
			// Restores the states in the reverse order of saving them.
			render.ColorPalette = bw;
			render.PolygonMode = polMode;
			render.EnableTexture(bTextBuffers);
			render.EnableColorBuffer(bColorBuffer);
			render.EnableLighting(bLighting);
			render.EnableDepthBuffer(depthBuffer);
			render.EnableBufferId(bufferId);
			render.EnableCoordCorrection(coordcor);
		}

		/// <summary>
		/// Shows the user system and keeps the gizmo at the origin while the origin is well inside
		/// the viewport.
		/// </summary>
		public void DrawCCSAxis(vdRender render, bool DrawXAxis, bool DrawYaxis, bool DrawZaxis, bool DrawStrings, Color XAxisColor, Color YAxisColor, Color ZAxisColor)
		{
			this.DrawCCSAxis(render , DrawXAxis , DrawYaxis , DrawZaxis , DrawStrings , XAxisColor ,YAxisColor , ZAxisColor , true	, true);
		}
		#endregion


		#region vdPrimary Protected members
		/// <summary>
		/// A layout that loses its owner disposes itself; Dispose does nothing while an owner is
		/// still set.
		/// </summary>
		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged ();
			if (this.Owner != null)
				return;
			Dispose();
		}
		#endregion

		#region vdObject Overrides
		/// <summary>
		/// Links the printer both ways and creates the drop target and grid helper, which Dispose
		/// later releases.
		/// </summary>
		public vdLayout()
		{
			Printer.InternalSetOwner(this);
			Printer.SetLayout(this);
			mDropImplement = new DropTarget(this);
			mRender.OwnerObject = this;
			mGridMeasured = new GridMeasured(this);
		}

		public vdLayout(vdDocument doc) : this()
		{
			SetUnRegisterDocument(doc);
		}

		public vdLayout(vdDocument doc , string name) : this(doc)
		{
			this.Name = name;
		}

		/// <summary>
		/// Tears down only detached layouts: sections, action control, drop target, grid helper,
		/// printer links, actions and entities, then the base class, and the render last.
		/// </summary>
		public override void Dispose()
		{
			if (Owner != null)
				return;
			Sections.RemoveAll();
			this.UpdateActionControl(null);
			mDropImplement.Dispose();
			if (mGridMeasured != null)
				mGridMeasured.Dispose();
			mGridMeasured = null;
			Printer.InternalSetOwner(null);
			Printer.SetLayout(null);
			ActionRemoveAll(false , true);
			if (mEntities != null)
				mEntities.RemoveAll();
			base.Dispose();
			mRender.Destroy(false);
		}
		#endregion

		/// <summary>
		/// These Active* properties redirect to the active viewport when there is one, so while a
		/// viewport is active, setting them leaves the layout's own value unchanged.
		/// </summary>
		internal bool ActiveGridMode
		{
			get
			{
				if (ActiveViewPort != null)
					return ActiveViewPort.GridMode;
				return this.GridMode;
			}
			set
			{
				if (ActiveViewPort != null)
					ActiveViewPort.GridMode = value;
				else
					this.GridMode = value;
			}
		}
		
		/// <summary>
		/// The grid spacing follows the same viewport-first rule for both reading and writing.
		/// </summary>
		internal double ActiveGridSpaceX
		{
			get
			{
				if (ActiveViewPort != null)
					return ActiveViewPort.GridSpaceX;
				return this.GridSpaceX;
			}
			set
			{
				if (ActiveViewPort != null)
					ActiveViewPort.GridSpaceX = value;
				else
					this.GridSpaceX = value;
			}
		}

		internal double ActiveGridSpaceY
		{
			get
			{
				if (ActiveViewPort != null)
					return ActiveViewPort.GridSpaceY;
				return this.GridSpaceY;
			}
			set
			{
				if (ActiveViewPort != null)
					ActiveViewPort.GridSpaceY = value;
				else
					this.GridSpaceY = value;
			}
		}
		
		internal vdRender.GridDrawingStyle ActiveGridStyle
		{
			get
			{
				if (ActiveViewPort != null)
					return ActiveViewPort.GridStyle;
				return this.GridStyle;
			}
			set
			{
				if (ActiveViewPort != null)
					ActiveViewPort.GridStyle = value;
				else
					this.GridStyle = value;
			}
		}

		/// <summary>
		/// The ortho flag and the ortho axis below route through the active viewport in the same
		/// way.
		/// </summary>
		internal bool ActiveOrthoMode
		{	
			get
			{
				if (ActiveViewPort != null)
					return ActiveViewPort.OrthoMode;
				return this.OrthoMode;
			}
			set
			{
				if (ActiveViewPort != null)
					ActiveViewPort.OrthoMode = value;
				else
					this.OrthoMode = value;
			}
		}

		internal MiviTro.Render.vdRender.OrthoModeAxisEnum ActiveOrthoModeAxis
		{
			get
			{
				if (ActiveViewPort != null)
					return ActiveViewPort.OrthoModeAxis;
				return this.OrthoModeAxis;
			}
			set
			{
				if (ActiveViewPort != null)
					ActiveViewPort.OrthoModeAxis = value;
				else
					this.OrthoModeAxis = value;
			}
		}
		
		/// <summary>
		/// The polar tracking lock, infinity-line and on/off flags follow the same viewport-first
		/// routing.
		/// </summary>
		internal bool ActivePolarTrackLock
		{
			get
			{
				if (ActiveViewPort != null)
					return ActiveViewPort.PolarTrackLock;
				return this.PolarTrackLock;
			}
			set
			{
				if (ActiveViewPort != null)
					ActiveViewPort.PolarTrackLock = value;
				else
					this.PolarTrackLock = value;
			}
		}
		
		internal bool ActivePolarTrackInfinityLineDraw
		{
			get
			{
				if (ActiveViewPort != null)
					return ActiveViewPort.PolarTrackInfinityLineDraw;
				return this.PolarTrackInfinityLineDraw;
			}
			set
			{
				if (ActiveViewPort != null)
					ActiveViewPort.PolarTrackInfinityLineDraw = value;
				else
					this.PolarTrackInfinityLineDraw = value;
			}
		}
		
		internal bool ActivePolarTrack
		{
			get
			{
				if (ActiveViewPort != null)
					return ActiveViewPort.PolarTrack;
				return this.PolarTrack;
			}
			set
			{
				if (ActiveViewPort != null)
					ActiveViewPort.PolarTrack = value;
				else
					this.PolarTrack = value;
			}
		}
	}
}

/*
 * Draws a corner navigation widget: a block holding a labelled 3D cube and a compass ring,
 * rendered with OpenGL and alpha blending over a render view. Setting OwnerObject builds the block
 * with the cube at entity index 0 and the compass at index 1, and the Cube and Compass properties
 * read them back by those indexes. Hovering hit-tests the block and stores the hovered element id
 * in each figure's selectedUserId for highlighting. A left-button release on a cube cell or
 * compass letter turns that element's direction into a new view, raises ViewCubeClick and applies
 * the view unless cancelled. SetLayoutAction decides whether a layout message starts a pan, starts
 * a rotation or is handled by the widget.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MiviTro.Serialize ;
using MiviTro .Geometry ;
using MiviTro .DrawElements ;
using MiviTro .Actions ;
using MiviTro .Generics ;
using MiviTro .Render ;
using MiviTro .Professional .vdFigures ;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.ActionUtility;
using System.Windows.Forms;

namespace MiviTro.Professional.vdObjects
{
	class vdScreenCube3D : vdScreenBlock 
	{
		/// <summary>
		/// Maps Size to a scale: Small 1.0, Normal 2.0, Large 2.5. Any other value keeps the 2.0
		/// default. The pixel size is (int)(scale*96/ScreenScale); for example, Normal with
		/// ScreenScale 1.0 gives 192 pixels and Small gives 96. Width and Height both read this, so
		/// the widget is always square.
		/// </summary>
		private int SizePixel 
		{
			get 
			{
				double scale = 2.0 ;
				switch (this.Size ) 
				{
					case  vdViewCube .CubeSize .Small :
						scale=1.0;
						break;
					case  vdViewCube .CubeSize .Normal :
						scale=2.0;
						break;
					case  vdViewCube .CubeSize .Large :
						scale = 2.5;
						break;
				}
				// Each read also passes the scale to the cube, which chooses its label set from it
				// and clears its cached text scale when the scale changes.
				if (this.Cube!=null)
					this.Cube.ModifySize(scale);
				return (int)(scale*96.0/vdRenderGlobalProperties.ScreenScale );
			}
		}
		private vdViewCube.CubeSize mSize = vdViewCube.CubeSize.Normal;
		public vdViewCube.CubeSize Size
		{
			get { return mSize; }
			set { mSize = value; }
		}
		#region vdScreenCube3D Constructors
		/// <summary>
		/// These switches are read elsewhere in this class. mZoomExtentsOnViewChange keeps the
		/// zoom-to-extents view size after a click, and otherwise the previous view size is
		/// restored. mWire2dOn and mViewportsOn let IsBlockVisible show the widget in wire-2D
		/// renders and in viewports.
		/// </summary>
		internal bool mZoomExtentsOnViewChange = true;
		internal bool mWire2dOn;
		internal bool mViewportsOn;
		
		/// <summary>
		/// The 20 degree lens angle also sets the camera distance in getViewSize. OwnerObject is
		/// assigned last, and its overriding setter creates the cube and compass block.
		/// </summary>
		public vdScreenCube3D(object owner)
		{
			this.PerspectiveMod = vdRender.VdConstPerspectiveMod.Orthogonalized;
			this.LensAngle = 20;
			this.UseAction = true;
			this.AlphaBlending = 127;
			this.OwnerObject = owner;
		}
		
		/// <summary>
		/// Starts from the base visibility and then hides the widget in three cases: both figures
		/// are invisible, the view renders wire-2D while mWire2dOn is off, or the view is a
		/// vdViewport while mViewportsOn is off.
		/// </summary>
		internal override 	bool IsBlockVisible()
		{
			bool bRet = base.IsBlockVisible ();
			if (bRet)
			{
				if (this .Cube !=null && this .Compass !=null && this .Cube .visibility ==vdFigure.VisibilityEnum.Invisible && this .Compass .visibility  == vdFigure.VisibilityEnum.Invisible)
					return false;
				if (this.Renderview!=null)
				{
					if (this.Renderview.Render.IsWire2d && mWire2dOn == false)
						return false;
					if (this.Renderview is vdFigures.vdViewport && this.mViewportsOn==false)
						return false;
				}
			}
			return bRet;
		}
		#endregion

		#region vdScreenCube3D Properties
		public override int Width
		{
			get { return SizePixel ; }
		}

		public override int Height
		{
			get { return SizePixel ; }
		}

		/// <summary>
		/// A ViewCS transformation from the base is reported as WorldCS. Any other value, including
		/// UserCS, passes through, and MouseUp checks for UserCS.
		/// </summary>
		public override TranformationFlag Tranformation
		{
			get 
			{
				TranformationFlag bRet = base.Tranformation;
				if (bRet == TranformationFlag.ViewCS)
					bRet = TranformationFlag.WorldCS;
				return bRet;
			}
		}
		
		public override vdRender.Mode Rendermode
		{
			get {return vdRender.Mode.OpenGL;}
		}
		
		/// <summary>
		/// The Fixed and FollowAxisOrigin placements are replaced by the right-top corner. All
		/// other placements pass through unchanged.
		/// </summary>
		public  override	LocationFlag Location
		{
			get 
			{
				LocationFlag bRet = base.Location;
				if (bRet == LocationFlag.Fixed || bRet == LocationFlag.FollowAxisOrigin)
					return LocationFlag.RightTop;
				return bRet;
			}
			
			
		}
		/// <summary>
		/// Assignments to Block are ignored. The block is only replaced inside the OwnerObject
		/// setter, which writes base.Block directly.
		/// </summary>
		public override vdBlock Block
		{
			get 
			{
				return base .Block ;
			}
			set
			{
			}
		}
		/// <summary>
		/// Assigning the same owner again does nothing, so an existing block and its figures' state
		/// survive. Any other assignment drops the current block. A non-null owner then gets a
		/// fresh block with the cube added first and the compass second, and the Cube and Compass
		/// index lookups depend on that order.
		/// </summary>
		internal override object OwnerObject
		{
			get
			{
				return base.OwnerObject; 
			}
			set
			{
				if (value == this.OwnerObject)
					return;
				base .OwnerObject = value;
				if (OwnerObject == null)
				{
					base .Block =null;
				}
				else
				{
					base.Block = null;
					if (value == null)
						return;
					vdBlock block = new vdBlock(Document);
					block.Entities.AddItem(new cube3d(this.Document ));
					block.Entities.AddItem(new compass(Document));
					base .Block = block;
				}
			}
		}
		#endregion

		#region vdScreenCube3D Methods
		
		/// <summary>
		/// Pushes a lineweight-50 pen and forces OpenGL font outlines for all text. Both are
		/// restored at the end in reverse order, so the caller's render state is unchanged
		/// afterwards.
		/// </summary>
		internal override void DrawBlockEntities(vdRender render, Matrix user2world)
		{
			vdGdiPenStyle ps = new vdGdiPenStyle(render);
			ps.SetLwWidth(50,null);
			render.PushPenstyle(ps);
			vdRenderGlobalProperties .OpenGLUseFontOutLinesFlag previous = render.GlobalProperties.OpenglUseFontOutLines ;
			render.GlobalProperties .OpenglUseFontOutLines =vdRenderGlobalProperties .OpenGLUseFontOutLinesFlag.All ;
			if (this.Cube .visibility == vdFigure.VisibilityEnum.Visible)
			{
				// The cube's bounding box is transformed by user2world, and the matrix is shifted
				// by minus its x,y midpoint. This re-centres the cube on the origin in x and y
				// while leaving z alone. The compass is drawn without this shift.
				Matrix mat = new Matrix (user2world);
				Box box = new Box (Cube .BoundingBox );
				box.TransformBy(user2world);
				gPoint midpoint = new gPoint (box.MidPoint.x,box.MidPoint.y);
				mat.TranslateMatrix(midpoint*-1.0);
				render.PushMatrix(mat);
				Cube.Draw(render);
				render.PopMatrix();
			}
			if (this .Compass .visibility == vdFigure.VisibilityEnum.Visible)
				Compass.Draw(render);
			render.GlobalProperties .OpenglUseFontOutLines = previous;
			render.PopPenstyle();
		}

		/// <summary>
		/// Frames the widget from the compass ring alone, since the ring is the widest figure.
		/// viewsize = 2*outerrad ≈ 2.828. With a 20 degree lens, half the angle is 10 degrees and
		/// cameraToTarget = 1.414/tan(10°) ≈ 8.02, so the camera sits at z ≈ 1.414 + 8.02 ≈ 9.44 on
		/// the z axis.
		/// </summary>
		internal override void getViewSize(Box entitiesBox,Matrix world2view,out gPoint CameraPosition,out double viewsize)
		{
			viewsize = compass.outerrad *2.0;
			CameraPosition = new gPoint (0,0 ,0);
			double LensAngleRAd = Globals.DegreesToRadians(this.LensAngle) / 2.0;
			double cameraToCenter = viewsize / 2.0;
			double cameraToTarget = cameraToCenter / Math.Tan(LensAngleRAd);
			CameraPosition.z = cameraToCenter + cameraToTarget;
		}
		#region Mouse Command
		/// <summary>
		/// Clears both hover highlights only when the base reports that activation happened.
		/// DeActivated below does the same.
		/// </summary>
		public override bool Activated()
		{
			bool bRet =  base .Activated ();
			if (bRet)
			{
				if (this .Compass !=null)
					Compass.selectedUserId =-1;
				if (this .Cube !=null)
					this.Cube.selectedUserId = -1;
			}
			return bRet;
		}
		
		public override bool DeActivated()
		{
			bool bRet =  base .DeActivated ();
			if (bRet)
			{
				if (this.Compass != null)
					Compass.selectedUserId = -1;
				if (this.Cube != null)
					this.Cube.selectedUserId = -1;
			}
			return bRet;
		}
		
		/// <summary>
		/// Does nothing if already visible. Otherwise it clears stale highlights before showing and
		/// restores the default cursor. Hide mirrors this without the cursor change.
		/// </summary>
		public override void	Show()
		{
			if (this.IsVisible  == true)
				return;
			if (this .Compass !=null)
				Compass.selectedUserId = -1;
			if (this.Cube != null)
				this.Cube.selectedUserId = -1;
			base.Show();
			ShowCursor(Cursors.Default );
		}

		public override void	Hide()
		{
			if (this.IsVisible == false)
				return;
			if (this.Compass != null)
			   Compass.selectedUserId = -1;
			if (this.Cube != null)
				this.Cube.selectedUserId = -1;
			base.Hide();
		}
		
		
		/// <summary>
		/// Acts only on a left-button release when a document and cube exist. Only the first
		/// hit-test result is used. Cube hits with any id other than -1 and compass letter ids 0 to
		/// 3 produce a direction; the ring's id 4 does not. For example, clicking the compass
		/// letter with id 1 gives (0,1,0).
		/// </summary>
		public override void MouseUp(MouseEventArgs e)
		{
			base.MouseUp(e);
			if (e.Button  != MouseButtons.Left)
				return;
			vdDocument doc = this.Document ;
			if (doc == null || this.Cube ==null)
				return;
			RenderSelect.RenterSelectObjectArray entities = this.HitTestEx2(this.Document  ,new Point (e.X, e.Y));
			if (entities == null)
				return;
			vdFigure outer = entities[0].Outer() as vdFigure;
			Vector vecto = null;
			int userid = entities[0].UserId;
			if (outer == Cube && userid!=-1)
			{
				vecto = Cube.ViewPick(userid);
			}
			else if (outer == Compass && userid>=0 && userid <4)
			{
				vecto = Compass.ViewPick(userid);
			}
			// No direction means no hit or a non-pickable element, so the view stays as it is.
			if ((vecto as gPoint) != null)
			{
				IvdRenderingView viewfrom = this.Renderview  ;
				vdView newview = new vdView();
				newview.SetFrom(viewfrom );
				// The scales of the current world-to-view matrix are kept. Only the viewing
				// direction is replaced through ApplyWCS2ECS.
				Vector fromto = newview.ViewWorldToViewMatrix.Properties.Scales ;
				Matrix mat = new Matrix();
				mat.ScaleMatrix(fromto.x, fromto.y, fromto.z);
				mat.ApplyWCS2ECS(vecto);
				// For cube picks in a UserCS widget, the direction is taken relative to the user
				// coordinate system by prefixing World2UserMatrix. Compass picks stay in world
				// axes.
				if ( (outer == Cube) && (this.Tranformation == TranformationFlag.UserCS))
				{
					mat = Document.World2UserMatrix * mat;
				}
				double size = newview.ViewSize;
				newview.ViewWorldToViewMatrix = mat;
				Box ext = viewfrom .GetExtents();
				// Zooms the new view to the current view's extents seen from the new direction.
				// The size is then reset to the old one when zoom-on-change is off.
				if (!ext.IsEmpty)
				{
					ext.TransformBy(newview.ViewWorldToViewMatrix);
					newview.ZoomWindow(ext.Min, ext.Max);
				}
					if (this .mZoomExtentsOnViewChange == false)
						newview.ViewSize = size;
				// Handlers receive the proposed view and can cancel it. The view is applied and
				// the render invalidated only when Cancel stays false.
				ViewCubeClickArgs args = new ViewCubeClickArgs(doc.ViewCube,userid, ((outer==Cube) ? CubePickItemTypeFlag.Cube : CubePickItemTypeFlag.Compass),newview);
				doc.RaiseViewCubeClick(args);
				if (!args.Cancel)
				{
					viewfrom.SetFromView(newview);
					viewfrom .Render .Invalidate(false);
				}
			}
		}
		public override void MouseDown(MouseEventArgs e)
		{
			base.MouseDown(e);
		}

		/// <summary>
		/// Hover handling runs only while no mouse button is held. Each figure gets the hovered
		/// element id, or -1 when it is not under the cursor.
		/// </summary>
		public override void MouseMove(MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
		{
			if (e.Button != MouseButtons.None)
				return ;
			vdDocument doc = this.Document;
			bool cubenull = true,compassnull=true;
			if (this.Cube != null)
			{
				RenderSelect.RenterSelectObjectArray entities = this.HitTestEx2(this.Document, new Point(e.X, e.Y));
				cube3d cube =null;
				compass comp = null;
				if (entities != null)
				{
					vdFigure outer = entities[0].Outer() as vdFigure;
					cube = outer as cube3d;
					comp = outer as compass;
				}
			
				// A figure counts as unchanged when the same id other than -1 is hovered again, or
				// when it is not hovered and already had no selection.
				if (cube != null)
				{
					if (entities[0].UserId != -1 &&this.Cube .selectedUserId == entities[0].UserId )
						cubenull = false ;
					this.Cube.selectedUserId = entities[0].UserId ;
				}
				else  if (this.Cube .selectedUserId == -1)
					cubenull = false;
				else
					this.Cube .selectedUserId =-1;
				if (comp != null)
				{
					if (entities[0].UserId != -1 && this.Compass.selectedUserId == entities[0].UserId)
						compassnull = false;
					this.Compass.selectedUserId = entities[0].UserId;
				}
				else if (this.Compass.selectedUserId == -1)
					compassnull = false;
				else
					this.Compass.selectedUserId = -1;
				// When neither highlight changed, the move is not forwarded to the base.
				if (cubenull == false && compassnull == false)
					return;
				// The incoming positions are replaced with the pixel position mapped through this
				// widget's own Pixel2World matrix before forwarding.
				cursorpos = this.Render.Pixel2Worldmatrix.Transform(new gPoint(e.X, e.Y));
				orthoPoint = new gPoint(cursorpos);
				base.MouseMove(e, cursorpos, orthoPoint);
			}
		}
		#endregion
		#endregion

		#region vdScreenCube3D Private methods
		/// <summary>
		/// Both lookups return null when there is no block or it is empty. They rely on the
		/// OwnerObject setter's order: cube at index 0, compass at index 1.
		/// </summary>
		internal compass Compass
		{
			get
			{
				if (this.Block == null || this.Block.Entities.Count == 0)
				return null;
				return this.Block.Entities[1] as compass;
			}
		}
		internal cube3d Cube
		{
			get
			{
				if (this.Block == null || this.Block.Entities.Count == 0)
				return null;
				return this.Block.Entities[0] as cube3d;
			}
		}
		#endregion

		/// <summary>
		/// Returns the action that should own the message. A locked render, an invalid action state
		/// or DisableAllAction deactivates the widget and leaves the active action in charge.
		/// Otherwise the widget handles the message itself, unless a pan or rotation is started.
		/// </summary>
		internal override BaseAction SetLayoutAction(vdLayout layout,BaseAction activeAction,vdLayout.MessageType msgType, System.EventArgs args)
		{
			// This sums the hash codes of the event's button and BaseAction.PressedKeyCode. The
			// result is compared with the hash code of the document's PanMouseButton.
			int pressedButton = 0;
			if (args is MouseEventArgs)
				pressedButton = ((MouseEventArgs)args).Button.GetHashCode () + BaseAction.PressedKeyCode.GetHashCode ();
			if (this.IsActionValid() == false || (activeAction.Render != null && ((vdRender)activeAction.Render).IsLock == true))
			{
				DeActivated();
				return activeAction;
			}
			if ((activeAction.ValueTypeProp & BaseAction.ValueTypeFlag.DisableAllAction) == BaseAction.ValueTypeFlag.DisableAllAction)
			{
				DeActivated();
				return activeAction;
			}
			// A drag with the pan button hands control to a new ActionPan. The initiating event is
			// replayed as MouseDown so the pan starts at this point.
			if (msgType == vdLayout.MessageType.MouseMove && pressedButton == this.Document .PanMouseButton.GetHashCode() )
			{
				DeActivated();
				Point pt= new Point (((MouseEventArgs)args).X,((MouseEventArgs)args).Y);
				ActionPan act = new ActionPan(pt,layout );
				layout.ActionAdd(act);
				if (act.IsStarted)
					act.MouseDown((MouseEventArgs)args);
				return act;
			}
			// On a left drag, the rotation type is cube when the cube is visible and compass when
			// the first hit is the compass ring or letters. When it stays Default, no rotation
			// action is created and the widget keeps the message.
			if (msgType == vdLayout.MessageType.MouseMove && ((MouseEventArgs) args).Button  == MouseButtons.Left)
			{

				Point scPoint= new Point (((MouseEventArgs)args).X,((MouseEventArgs)args).Y);
				ActionUserDynamicRot.RotationTypeFlag type = ActionUserDynamicRot.RotationTypeFlag.Default ;
				if (this.Cube .visibility == vdFigure.VisibilityEnum.Visible)
					type = ActionUserDynamicRot.RotationTypeFlag.cube ;
				RenderSelect.RenterSelectObjectArray entities = this.HitTestEx2(this.Document, scPoint);
				if (entities != null)
				{
					vdFigure outer = entities[0].Outer() as vdFigure;
					if (outer as compass != null)
						type = ActionUserDynamicRot.RotationTypeFlag.compass ;
				}
				if (type != ActionUserDynamicRot.RotationTypeFlag.Default )
				{
				DeActivated();
				ActionDynamicRotScreenCube act = new ActionDynamicRotScreenCube(scPoint,layout,type );
				layout.ActionAdd(act);
				if (act.IsStarted)
					act.MouseDown((MouseEventArgs)args);
				return act;
				}
			}
			// The widget becomes the active action and the previous one is deactivated.
			activeAction.DeActivated ();
			return this;
			}

		private static grTextStyle textstyle;
		/// <summary>
		/// A lazily built static style shared by the cube and compass labels. If the dictionary
		/// lookup returns the key text itself, the default resource style is used. Otherwise a
		/// style is created from the looked-up font name.
		/// </summary>
		private static grTextStyle ts
		{
			get
			{
				if (textstyle != null)
					return textstyle;
				string fontname = GlobalizedDictionary.Dictionary["CUBE_FONT"];
				if (fontname == "CUBE_FONT")
					textstyle = grTextStyle.GetDefaultRes();
				else
					textstyle = new grTextStyle(fontname);
				return textstyle;
			}
		}
		#region vdScreenCube3D Nested types

		/// <summary>
		/// A flat ring below the cube with four letters at quarter turns. Pick ids are 0 to 3 for
		/// the letters, in the order of texts, and 4 for the ring. The angle id*π/2 puts letter i
		/// on the axis that ViewPick(i) returns.
		/// </summary>
		internal class compass : vdFigure 
		{
			private const int nSegments = 64;
			private const byte transparency = 127;
			private static Color basecolorWhiteBk = Color.FromArgb (192,192,192);
			private static Color basecolorBlackBk = Color.FromArgb (52 ,52 ,52 );
			private static Color textcolor = Color.FromArgb(127, 127, 127);
			private static Color faceselectcolor =Color.FromArgb(197,203,213);
			private static Color edgecolor = Color.FromArgb(127, 127, 127);
			// draw each string always on 1/4 = 90degree 
			private static string[] texts = new string[] 
			{
				GlobalizedDictionary.Dictionary.TryGetValue("COMPASS_E", "E"),
				GlobalizedDictionary.Dictionary.TryGetValue("COMPASS_N", "N"),
				GlobalizedDictionary.Dictionary.TryGetValue("COMPASS_W", "W"),
				GlobalizedDictionary.Dictionary.TryGetValue("COMPASS_S", "S")
			};
			/// <summary>
			/// Built once and cached. The outer loop steps 64 times by π/32 (a full turn)
			/// counter-clockwise, giving 65 points. The inner loop walks the smaller circle
			/// clockwise. The two opposite loops form the ring between innerrad and outerrad.
			/// </summary>
			private DrawElements.grHatch hatch
			{
				get
				{
					if (mhatch != null)
						return mhatch ;
					gPoints outer = new gPoints ();
					gPoints inner = new gPoints ();
					double angle = Math.PI / 32.0;
					double current = 0.0;
					for (int i = 0; i <= nSegments; ++i)
					{
						outer.Add(new gPoint(outerrad * Math.Cos(current), outerrad * Math.Sin(current), offsetZ));
						current += angle;
					}
					current = 0.0;
					for (int i = nSegments; i >= 0; --i)
					{
						inner.Add(new gPoint(innerrad * Math.Cos(current), innerrad * Math.Sin(current), offsetZ));
						current -= angle;
					}
					mhatch = new grHatch();
					mhatch.Elements.AddItem(new grPLine(outer));
					mhatch.Elements.AddItem(new grPLine(inner));
					return mhatch ;
				}
			}
			/// <summary>
			/// outerrad ≈ 1.414, innerrad ≈ 1.131 and offsetZ ≈ -0.212, so the ring lies just below
			/// the cube's base at z = 0. The label height 0.283 equals the ring's width.
			/// </summary>
			public static double outerrad = Math.Sqrt(2);
			public static double innerrad = outerrad * 0.8;
			public static double offsetZ = - outerrad * 0.15;
			private double textheight = outerrad - innerrad;
			private double textthick = outerrad * 0.02;
			private grHatch mhatch;
			/// <summary>
			/// Picks the ring colour from the palette foreground. A foreground within distance 200
			/// of the light grey base gets the dark grey base, and any other foreground gets the
			/// light grey one.
			/// </summary>
			private Color FixColor(vdRender render)
			{
				double dcol = vdRender.ColorDistance(render.Palette.Forground , basecolorWhiteBk);
				if (dcol <200)
					return basecolorBlackBk;
				return basecolorWhiteBk;
			}
			public compass()
			{
			}

			public compass(vdDocument doc)
				: this()
			{
				this.SetUnRegisterDocument (doc);
				this .setDocumentDefaults ();
			}

			
			/// <summary>
			/// Maps letter ids 0 to 3 to +x, +y, -x and -y. Any other id, including the ring's 4,
			/// gives null.
			/// </summary>
			public Vector ViewPick(int userid)
			{
				if (userid == 0)
					return new Vector(1, 0, 0);
				if (userid == 1)
					return new Vector(0, 1, 0);
				if (userid == 2)
					return new Vector(-1, 0, 0);
				if (userid == 3)
					return new Vector(0, -1, 0);
				return null;
			}
			/// <summary>
			/// Built once under a lock with a second emptiness check. It is a flat square of
			/// half-width outerrad at height offsetZ.
			/// </summary>
			public override Box BoundingBox
			{
				get
				{
					if (mBoundBox.IsEmpty)
					{
						lock (this)
						{
							if (mBoundBox.IsEmpty)
							{
								mBoundBox.AddPoint(new gPoint(-outerrad, -outerrad, offsetZ));
								mBoundBox.AddPoint(new gPoint(+outerrad, +outerrad, offsetZ));
							}
							return mBoundBox;
						}
					}
					return mBoundBox;
				}
			}
			internal int selectedUserId = -1;
			/// <summary>
			/// Under a RenderSelect pass, each drawn element is tagged with its id (ring 4, letters
			/// 0 to 3) so hit tests report it, and the tag is reset to -1 afterwards. In normal
			/// rendering, selectedUserId chooses which element is highlighted.
			/// </summary>
			public override MiviTro.Render.vdRender.DrawStatus Draw(MiviTro.Render.vdRender render)
			{
					lock (this)
				{
					RenderSelect rendersel = render as RenderSelect;
					MiviTro.Render.vdRender.DrawStatus bRet=  render.StatusDraw ;
					bRet = render.PushDrawFigureList(this);
					if (bRet == MiviTro.Render.vdRender.DrawStatus.Success)
					{
						// Depth writes are off while the ring and any highlighted letter are
						// drawn. They are restored before the four regular letters.
						bool depth = render.EnableDepthBufferWrite(false);
						if (rendersel == null && this.selectedUserId ==4)
							render.PushPenstyle(faceselectcolor,true,transparency);
						else
							render.PushPenstyle(FixColor(render), true, transparency);
						if (rendersel !=null)
						    rendersel.ElementUserId = 4;
						this.hatch.Draw(render);
						render.PopPenstyle();
						vdGdiPenStyle textstyle = new vdGdiPenStyle(render);
						///// draw the text first
						if (rendersel == null && this.selectedUserId >= 0 && this.selectedUserId <= 3)
						{
							textstyle.color = faceselectcolor;
							textstyle.AlphaBlending  = faceselectcolor.A ;
							vdGdiPenStyle edgepen = new vdGdiPenStyle(render);
							edgepen.color = edgecolor;
							// The highlighted letter sits at radius (outerrad+innerrad)/2 ≈ 1.273,
							// half a text thickness above the ring, and is drawn with an edge pen.
							ts.DrawString(this, render, texts[this.selectedUserId], this.textheight,
								new gPoint(gPoint.Polar(new gPoint(), 1.5707963267948 * this.selectedUserId, (outerrad + innerrad) / 2), offsetZ + this.textthick * 0.5),
									grTextStyle.textjustflag.MIDDLECENTER, new Vector(0), new Vector(), 0, 
									this.textheight * 0.2, null, edgepen, textstyle);
						}
						render.EnableDepthBufferWrite(depth);	
						textstyle.color = textcolor;
						textstyle.AlphaBlending  = textcolor.A ;
						// For example, i = 0 places its letter at about (1.273, 0), i = 1 at (0,
						// 1.273), and so on in quarter turns.
						for (int i = 0; i < 4; ++i)
						{
							if (rendersel != null)
							{
								rendersel.ElementUserId = i;
								ts.DrawString(this, render, texts[i], this.textheight,
							new gPoint(gPoint.Polar(new gPoint(), 1.5707963267948 * i, (outerrad + innerrad) / 2), offsetZ + this.textthick),
							grTextStyle.textjustflag.MIDDLECENTER, new Vector(0), new Vector(), 0, 0, null, null, textstyle);
							}
							else
							{
								ts.DrawString(this, render, texts[i], this.textheight,
							new gPoint(gPoint.Polar(new gPoint(), 1.5707963267948 * i, (outerrad + innerrad) / 2), offsetZ + this.textthick),
							grTextStyle.textjustflag.MIDDLECENTER, new Vector(0), new Vector(), 0, 0, textstyle, null, null);
							}
						}
					}
					render.PopDrawFigureList();

					if (rendersel != null)
						rendersel.ElementUserId = -1;
					bRet =  render.StatusDraw ;
					return bRet;
				
				}
			}
		}

		/// <summary>
		/// A unit cube spanning x and y from -0.5 to 0.5 and z from 0 to 1. Each of its six faces
		/// is split into 3×3 cells, giving 54 pick ids. Every cell maps to one of 26 rounded
		/// directions: 6 face centres, 12 edges and 8 corners.
		/// </summary>
		internal class cube3d : vdFigure 
		{
			#region Cube Fields
			public const double boxsize = 1;
			public const double textthickPercent = 0.02;
			private double textthick = textthickPercent;
						#region ctors
			public cube3d()
			{
			}

			public cube3d(vdDocument doc)
				: this()
			{
				this.SetUnRegisterDocument(doc);
				this.setDocumentDefaults();
			}
			#endregion

			#endregion

			#region Cube Properties
			private string[] mTexts = mLarge;
			private static double VectorEquality = 0.25;
			private static Color textcolor = Color.FromArgb(127, 127, 127);
			private static Color edgecolor = Color.FromArgb(127, 127, 127);
			private static Color inneredgecolor = Color.FromArgb(160, 160, 160);
			private static Color facecolor = Color.FromArgb(230, 230, 230);
			private static Color faceselectcolor = Color.FromArgb(197, 203, 213);
			private static Color faceviewdircolor = Color.FromArgb(189, 218, 243);
			#endregion

			#region Cube Methods
			double halfboxsize = boxsize * 0.5;

			
			public override void	Update()
			{
				base .Update ();
				mTextScale= 0;
			}
			/// <summary>
			/// Stores the size and picks labels: up to 1.0 uses the short set, up to 2.0 the normal
			/// set, larger the long set. For example, Small 1.0, Normal 2.0 and Large 2.5 select
			/// the three sets in turn. Update then clears the cached text scale.
			/// </summary>
			public void ModifySize(double size)
			{
				if (mSizeInches == size)
					return;
				mSizeInches = size;
				if (mSizeInches <= 1.0)
					mTexts = mSmall;
				else if (mSizeInches <= 2.0)
					mTexts = mNormal;
				else
					mTexts = mLarge;
				Update();
			}
			private double mSizeInches = 0;
			private double mTextScale =0;
			enum stringflag
			{
				top,
				bottom,
				left,
				right,
				front,
				back,
			}
			private static string[] mLarge = new string[]
			{
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_LARGE_TOP", "TOP"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_LARGE_BOTTOM", "BOTTOM"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_LARGE_LEFT", "LEFT"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_LARGE_RIGHT", "RIGHT"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_LARGE_FRONT", "FRONT"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_LARGE_BACK", "BACK"),
		
			};
			private static string[] mNormal = new string[]
			{
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_NORMAL_TOP", "TOP"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_NORMAL_BOTTOM", "BOTTOM"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_NORMAL_LEFT", "LEFT"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_NORMAL_RIGHT", "RIGHT"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_NORMAL_FRONT", "FRONT"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_NORMAL_BACK", "BACK"),
		
			};
			private static string[] mSmall = new string[]
			{
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_SMALL_TOP", "T"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_SMALL_BOTTOM", "BO"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_SMALL_LEFT", "L"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_SMALL_RIGHT", "R"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_SMALL_FRONT", "F"),
				GlobalizedDictionary.Dictionary.TryGetValue("CUBE_SMALL_BACK", "BA"),
		
			};

			/// <summary>
			/// Cached until Update clears it. The longest label's base text width is padded by 1.2
			/// and inverted. For example, a base width of 5 gives 1/6 ≈ 0.167, so the longest label
			/// spans about 83% of the unit face.
			/// </summary>
			private double getTextScale(vdRender render)
			{
				if (this.mTextScale > 0)
				return this.mTextScale;
				int maxidx = 0;
				for (int i = 0; i < this.mTexts.Length; ++i)
				if (this.mTexts[i].Length > this.mTexts[maxidx].Length)
				maxidx = i;
				Box b = ts.GetBaseTextBox(this.mTexts[maxidx], null);
				double width = b.Width * 1.2;
				this.mTextScale = 1.0 / width;
				return this.mTextScale;
			}

			private double TextHeight(vdRender render)
			{
				return ts.Ascent * this.getTextScale(render);
			}
			/// <summary>
			/// Components within 0.25 of zero become 0, and the rest become -1 or +1 by sign. For
			/// example, (-0.333, -0.333, 0.5) becomes (-1, -1, 1), a corner.
			/// </summary>
			private double roundVectorCoord(double val)
			{
				if (Globals.AreEqual(val, 0, VectorEquality)) return 0;
				if (val < 0) return -1;
				if (val > 0) return +1;
				return 0;
			}
			private void fixvector(Vector v)
			{
				v.x = roundVectorCoord(v.x);
				v.y = roundVectorCoord(v.y);
				v.z = roundVectorCoord(v.z);
			}
			internal int selectedUserId = -1;
			/// <summary>
			/// Maps a rounded direction's string form to every cell id sharing it. A corner
			/// direction collects 3 ids, an edge direction 2 and a face centre 1 (8×3 + 12×2 + 6 =
			/// 54).
			/// </summary>
			Dictionary<string, vdArray<int>> dict = new Dictionary<string, vdArray<int>>();
			/// <summary>
			/// Returns the rounded direction stored for the cell id. It expects an id from 0 to 53.
			/// </summary>
			public Vector ViewPick(int userid)
			{
				return userids[userid];
			}

			private bool IsSelected(vdArray<int> keys, int id)
			{
				if (keys == null)
					return false;
				for (int i = 0; i < keys.Count; ++i)
					if (id == keys[i])
						return true;
				return false;
			}
			/// <summary>
			/// Draws one face in a local frame whose z axis is the face normal and whose x axis is
			/// xdir, translated to the face's origin. userid is advanced by 9 per cell loop, so the
			/// order of calls fixes each cell's id.
			/// </summary>
			private void drawface(vdRender render,gPoint origin, Vector zdir, Vector xdir,string text,grTextStyle ts, ref int userid,vdArray<int> _keysSelect,vdArray<int> _keysView)
			{
				RenderSelect rendersel = render as RenderSelect;
				Matrix transform = new Matrix();
				transform.ApplyECS2WCS(zdir, xdir);
				transform.TranslateMatrix(origin);
				render.PushMatrix(transform);

				// The direction table is filled during draws until all 26 directions exist. Each
				// cell's direction runs from the cube centre (0,0,0.5) to the cell's centre: the
				// top face's middle cell gives (0,0,1), a corner cell (-1,-1,1).
				if (dict.Count != 26)
				{
					for (int i = 0; i < 3; ++i)
						for (int j = 0; j < 3; ++j)
						{
							gPoint center = new gPoint(-halfboxsize + (double)i * boxsize / 3, -halfboxsize + (double)j * boxsize / 3);
							Box region = new Box (center,center + new gPoint(boxsize / 3,boxsize / 3));
							
							userid = userid + 1;
							Vector userdir = new Vector (new gPoint (0,0 ,halfboxsize),transform.Transform(region.MidPoint));
							fixvector(userdir);
							userids[userid] = userdir;
							string key = userdir.ToString();
							if (!this.dict.ContainsKey(key))
								this.dict.Add(key, new vdArray<int>());
							this.dict[key].AddItem(userid);
						}
				}
				// Only in normal rendering: the face fill, outline and centred label drawn
				// slightly above the face. Selection passes draw just the cells.
				if (rendersel == null)
				{
					render.PushPenstyle(facecolor, true, facecolor.A);
					gPoint center = new gPoint(-halfboxsize,-halfboxsize );
					Box region = new Box (center ,center + new gPoint(boxsize , boxsize ));
					render.DrawFace4(this, region.Min, region.LowerRight, region.Max, region.UpperLeft, false, false, false, false);
					render.PopPenstyle();
					render.PushPenstyle(edgecolor, true, edgecolor.A);
					render.DrawBoundBox(this, new Box(new gPoint(-halfboxsize, -halfboxsize), new gPoint(halfboxsize, halfboxsize)));
					render.PopPenstyle();

					gPoint textpos = new gPoint(0, 0, textthick);
					ts.DrawString(this, render, text, this.TextHeight(render), textpos, grTextStyle.textjustflag.MIDDLECENTER,
						 new Vector(1, 0, 0), new Vector(0, 0, 1), 0, 0, new vdGdiPenStyle(textcolor,textcolor.A) , null, null);
				}
				// Once the table is complete, selection passes draw each cell tagged with its id.
				// Normal passes with both id lists raise matching cells by half the text thickness
				// and outline them. Cells in the first list use the select colour and take
				// priority over cells in the second list, which use the view-direction colour.
				if (dict.Count == 26)
				{
					for (int i = 0; i < 3; ++i)
						for (int j = 0; j < 3; ++j)
						{
							gPoint center = new gPoint(-halfboxsize + (double)i * boxsize / 3, -halfboxsize + (double)j * boxsize / 3);
							Box region = new Box(center, center + new gPoint(boxsize / 3, boxsize / 3));

							userid = userid + 1;
							if (rendersel != null)
							{
								rendersel.ElementUserId = userid;
								render.DrawFace4(this, region.Min, region.LowerRight, region.Max, region.UpperLeft, false, false, false, false);
								rendersel.ElementUserId = -1;
							}
							else if (_keysSelect != null && _keysView != null)
							{
								bool selected = IsSelected(_keysSelect, userid);
								bool view = IsSelected(_keysView, userid);
								if (selected || view)
								{
									region.Offset(0, 0, this.textthick*0.5);
									render.PushPenstyle(inneredgecolor, true, inneredgecolor.A);
									render.DrawBoundBox(this, region);
									render.PopPenstyle();
									if (selected)
										render.PushPenstyle(faceselectcolor, true, faceselectcolor.A);
									else  if (view)
										render.PushPenstyle(faceviewdircolor, true, faceviewdircolor.A);
									render.DrawFace4(this, region.Min, region.LowerRight, region.Max, region.UpperLeft, false, false, false, false);
									if (selected | view)
										render.PopPenstyle();
								}
								
							}
							
						}
				}

				render.PopMatrix();
			}
			/// <summary>
			/// Built once under a lock with a second emptiness check. It covers the cube from z = 0
			/// to boxsize.
			/// </summary>
			public override MiviTro.Geometry.Box BoundingBox
			{
				get
				{
					if (mBoundBox.IsEmpty)
					{
						lock (this)
						{
							if (mBoundBox.IsEmpty)
							{
								mBoundBox.AddPoint(new gPoint(-halfboxsize, -halfboxsize, 0));
								mBoundBox.AddPoint(new gPoint(+halfboxsize, +halfboxsize, boxsize));
							}
							return mBoundBox;
						}
					}
					return mBoundBox;
				}
			}
			
			/// <summary>
			/// Six faces times nine cells gives 54 direction slots, indexed by pick id.
			/// </summary>
			private Vector[] userids = new Vector[Enum.GetValues(typeof(cube3d.stringflag)).Length *9 ];
			#region Draw
			/// <summary>
			/// The first pass draws all six faces in a fixed order that assigns ids 0 to 53 to the
			/// cells, and under RenderSelect it only tags cells. In normal rendering, the view
			/// direction and the hovered cell's direction are rounded and looked up. If either
			/// matches, the faces are drawn again with those ids highlighted, so hovering a corner
			/// cell lights the matching cells on all three faces.
			/// </summary>
			public override vdRender.DrawStatus Draw(MiviTro.Render.vdRender render)
			{
				lock (this)
				{
					RenderSelect rendersel = render as RenderSelect;
					vdRender.DrawStatus bRet = render.StatusDraw;
					
					bRet = render.PushDrawFigureList(this);
					if (bRet == MiviTro.Render.vdRender.DrawStatus.Success)
					{
						// Must start at -1 because drawface increments it before using it.
						int userid =-1;
						drawface(render, new gPoint(0, 0, boxsize), new Vector(0, 0, +1), new Vector(1, 0, 0), mTexts[(int)stringflag.top], ts,ref userid,null,null);
						drawface(render, new gPoint(0, 0, 0), new Vector(0, 0, -1), new Vector(1, 0, 0), mTexts[(int)stringflag.bottom],ts, ref userid,null,null);
						drawface(render, new gPoint(-halfboxsize, 0, halfboxsize), new Vector(-1, 0, 0), new Vector(0, -1, 0), mTexts[(int)stringflag.left], ts, ref userid,null,null);
						drawface(render, new gPoint(halfboxsize, 0, halfboxsize), new Vector(+1, 0, 0), new Vector(0, +1, 0), mTexts[(int)stringflag.right], ts, ref userid,null,null);
						drawface(render, new gPoint(0, -halfboxsize, halfboxsize), new Vector(0, -1, 0), new Vector(+1, 0, 0), mTexts[(int)stringflag.front],ts , ref userid,null,null);

						drawface(render, new gPoint(0, +halfboxsize, halfboxsize), new Vector(0, +1, 0), new Vector(-1, 0, 0), mTexts[(int)stringflag.back], ts, ref userid,null,null);
					}
					render.PopDrawFigureList();
					bRet = render.StatusDraw;
					if (rendersel == null)
					{
						vdArray<int> keys = new vdArray<int>();
						vdArray<int> keysView = new vdArray<int>();
						Vector view = new Vector(render.ViewDir );
						fixvector(view);
						string skeyview = view.ToString();
						if (this.dict.ContainsKey(skeyview))
						{
							vdArray<int> ks = this.dict[skeyview];
							for (int i = 0; i < ks.Count; ++i)
								keysView.AddItem(ks[i]);
						}
						if (this.selectedUserId != -1)
						{
							view = this.ViewPick(selectedUserId);

							fixvector(view);
							skeyview = view.ToString();

							if (this.dict.ContainsKey(skeyview))
							{
								vdArray<int> ks = this.dict[skeyview];
								for (int i = 0; i < ks.Count; ++i)
									keys.AddItem(ks[i]);
							}
						}
						if (keysView.Count > 0 || keys.Count > 0)
						{

							int userid = -1;
							drawface(render, new gPoint(0, 0, boxsize), new Vector(0, 0, +1), new Vector(1, 0, 0), mTexts[(int)stringflag.top], ts, ref userid, keysView, keys);
							drawface(render, new gPoint(0, 0, 0), new Vector(0, 0, -1), new Vector(1, 0, 0), mTexts[(int)stringflag.bottom], ts, ref userid, keysView, keys);
							drawface(render, new gPoint(-halfboxsize, 0, halfboxsize), new Vector(-1, 0, 0), new Vector(0, -1, 0), mTexts[(int)stringflag.left], ts, ref userid, keysView, keys);
							drawface(render, new gPoint(halfboxsize, 0, halfboxsize), new Vector(+1, 0, 0), new Vector(0, +1, 0), mTexts[(int)stringflag.right], ts, ref userid, keysView, keys);
							drawface(render, new gPoint(0, -halfboxsize, halfboxsize), new Vector(0, -1, 0), new Vector(+1, 0, 0), mTexts[(int)stringflag.front], ts, ref userid, keysView, keys);

							drawface(render, new gPoint(0, +halfboxsize, halfboxsize), new Vector(0, +1, 0), new Vector(-1, 0, 0), mTexts[(int)stringflag.back], ts, ref userid, keysView, keys);

						}
					}
					
					return bRet;
				}
			}
			#endregion
			#endregion
		}
		#endregion
	}
}

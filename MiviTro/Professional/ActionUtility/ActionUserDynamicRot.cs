/*
 * Turns the 3D view interactively. Mouse drags, arrow keys and an optional timer rebuild the
 * render's CurrentMatrix as rotations about an origin point that UpdateOrigin computes. MouseDown,
 * or the first drag move, captures the reference state (mouse point, trackball vector and a
 * snapshot of the matrix) through UpdateOrigin and then UpdateReferenceProperties. MouseMoveAction
 * then derives a new matrix from that snapshot and the cursor offset, in a mode chosen by
 * Rotationtype and SceneRotationSpeed, and keeps the latest incremental rotation in matRot. When
 * continuous orbit is on, a 50 ms timer multiplies matRot into the matrix again while no mouse
 * button is held. The trackball circle is drawn through the document's draw-over-all event, which
 * is subscribed only for the length of each Redraw call.
 */
using System;
using System.Drawing;
using MiviTro.Actions;
using MiviTro.Professional.vdObjects;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using System.Windows.Forms;
using MiviTro.Render;
using MiviTro.Professional.vdFigures;
using MiviTro.WinMessages;
using MiviTro.Professional.Resources;

namespace MiviTro.Professional.ActionUtility
{
	internal class ActionUserDynamicRot : BaseAction
	{
		/// <summary>
		/// Default uses a trackball over the whole render area. Cube and compass use the view cube
		/// rectangle, when it is not empty, as the input area.
		/// </summary>
		internal enum RotationTypeFlag
		{
			Default,
			cube,
			compass,
		}


		private RotationTypeFlag mRotationtype;
		public RotationTypeFlag Rotationtype
		{
			get
			{
				return this.mRotationtype;
			}
			set
			{
				this.mRotationtype = value;
			}
		}

		private vdLayout mLayout;

		/// <summary>
		/// Button that drives the rotation. MouseDown captures the reference only for this button,
		/// and only when it is not None.
		/// </summary>
		private MouseButtons mMouseMoveButton = MouseButtons.Left;

		/// <summary>
		/// Trackball vector of the reference mouse point, from ScreenToVector. Its z is 0 when that
		/// point lies on or outside the circle.
		/// </summary>
		private Vector s_vDown = new Vector();
		/// <summary>
		/// Fraction of the smaller render side used as the trackball diameter. For an 800x600 area
		/// the circle radius is 0.85*600/2 = 255 px.
		/// </summary>
		private double m_fRadius = 0.85;
		/// <summary>
		/// GDI mouse location captured by the last UpdateReferenceProperties call. Drag offsets are
		/// measured from it.
		/// </summary>
		private Point mRefpoint;
		private bool mbUpdateReferenceProperties;
		/// <summary>
		/// Snapshot of CurrentMatrix taken at reference time. The drag modes rebuild the view from
		/// it instead of from the matrix they already changed.
		/// </summary>
		private Matrix curmat = new Matrix();
		/// <summary>
		/// Last incremental rotation (about org) relative to curmat, replayed by the timer.
		/// MouseDown clears it, which stops the replay.
		/// </summary>
		private Matrix matRot;

		/// <summary>
		/// Rotation centre in view coordinates. It is a point already transformed by CurrentMatrix.
		/// </summary>
		private gPoint org = new gPoint();
		private System.Windows.Forms.Timer mTimer = new System.Windows.Forms.Timer();
		private bool m_continuous_orbit;

		/// <summary>
		/// Besides storing the arguments, the constructor allows wheel zoom and pan while the
		/// action runs, and uses absolute fix-point location.
		/// </summary>
		public ActionUserDynamicRot(vdLayout layout,bool continuous_orbit, MouseButtons mouseMoveButton)
			: base()
		{
			this.mMouseMoveButton = mouseMoveButton;
			m_continuous_orbit = continuous_orbit;
			mLayout = layout;
			this.ValueTypeProp |= valueType.wheelMoveOnSceneAllowed;
			this.ValueTypeProp |= valueType.panOnSceneAllowed;
			this.FixPointLocation = BaseAction.FixPointLocationEnum.Absolute;
		}
		/// <summary>
		/// The Tick handler is attached here, but the timer runs only when continuous orbit was
		/// requested.
		/// </summary>
		public override bool Activated()
		{
			bool bRes = base.Activated();
			if (bRes)
			{
				mTimer.Interval = 50;
				mTimer.Tick += new EventHandler(mTimer_Tick);
				mTimer.Enabled = m_continuous_orbit;
			}
			return bRes;
		}

		/// <summary>
		/// Every 50 ms, the tick applies matRot once more, so the view keeps turning by the last
		/// drag step. It skips any tick while a mouse button is down, so a drag and the timer never
		/// change the matrix together.
		/// </summary>
		void mTimer_Tick(object sender, EventArgs e)
		{
			//always asyn because is a timer object
			if (!this.IsStarted || this.Render == null)
				return;
			if (System.Windows.Forms.Control.MouseButtons != MouseButtons.None)
				return;
			if (matRot == null)
				return;
			this.Render.CurrentMatrix *= matRot;
			Redraw(MessageManager.BreakMessageMethod.Gfx);
		}


		public override bool DeActivated()
		{
			if (!base.DeActivated())
				return false;
			// Removing a new delegate works because delegate equality compares the target and the
			// method.
			mTimer.Tick -= new EventHandler(mTimer_Tick);
			mTimer.Enabled = false;
			Redraw(MessageManager.BreakMessageMethod.Gdi);
			return true;
		}

		
		#region "PrivateMethods"
		
		private static Quaternion QuaternionAxisToAxis(Vector pvFrom, Vector pvTo)
		{
			return new Quaternion(pvFrom, pvTo);
		}
		/// <summary>
		/// Maps a screen pixel onto a unit trackball centred in the area. Example for an 800x600
		/// area at 0,0: pixel (400,300) gives x=0, y=0, z=1; pixel (655,300) gives sx-400=255, so
		/// x=-1, d=1, z=0. x is negated, so moving right yields negative x.
		/// </summary>
		private Vector ScreenToVector(int sx,int sy)
		{
			int rw = this.Render.Width;
			int rh = this.Render.Height;
			Point up = this.Render.UpperLeft;
			vdViewCube viewCube = mLayout.Document.ViewCube;
			Rectangle dr = viewCube.ViewRect;
			// Non-default types measure against the view cube rectangle, shifted by its location.
			if (mRotationtype != RotationTypeFlag.Default && !dr.IsEmpty)
			{
				up.X += dr.Location.X;
				up.Y += dr.Location.Y;
				rw = dr.Width;
				rh = dr.Height;
			}
			int r = Math.Min(rw, rh);
			sx -= (int)up.X;
			sy -= (int)up.Y;

			double x = -(sx - rw / 2) / (this.m_fRadius * (double)r / 2);
			double y = (sy - rh / 2) / (this.m_fRadius * (double)r / 2);
			double z = 0.0f;
			double d = x * x + y * y;
		// Points beyond the circle are pulled onto its rim with z=0. Callers test z != 0 to tell
		// whether the cursor is inside.
		if (d > 1) {
			//normalize x,y in 2D
			double s= 1.0 / Math.Sqrt(d);
			x*=s;
			y*=s;
			}
		else
			z = Math.Sqrt (1 - d);
		Vector p = new Vector (x, y, z);

		return p;
		}
		#endregion
		#region "ActionMethods"
		public override bool UserWaiting
		{
			get
			{
				return true;
			}
		}
		public override bool WaitingPoint
		{
			get
			{
				return false;
			}
		}
		public override bool ShowOnPaint
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Draws the trackball guide circle in screen pixels, centred on the render. This happens
		/// only for the Default type, for the render owned by the same object and at positive
		/// rotation speed.
		/// </summary>
		void PureDrawCircle(vdRender render)
		{
			if (mRotationtype != RotationTypeFlag.Default)
				return;
			if (render.OwnerObject != this.Render.OwnerObject)
				return;
			if (render.GlobalProperties.SceneRotationSpeed <= 0)
				return;
			MiviTro.Geometry.gPoints vertexes = null;
			if (render.GlobalProperties.SceneRotationSpeed > 0)
			{
				int r = Math.Min(render.Width, render.Height);
				double radius = m_fRadius * r * 0.5;
				int pts_num = MiviTro.Geometry.Globals.getArcNumSegments(render.CurveResolution, 1, radius, MiviTro.Geometry.Globals.TwoPai);
				MiviTro.Geometry.gPoints newPoints = MiviTro.Geometry.Globals.GetArcSamplePoints(pts_num, radius, 0, MiviTro.Geometry.Globals.TwoPai);
				newPoints.Translate((double)render.UpperLeft.X + (double)render.Width * 0.5, (double)render.UpperLeft.Y + (double)render.Height * 0.5, 0);
				newPoints.makeClosed();
				vertexes = newPoints;
			}
			// Message breaking, coordinate correction, depth, id buffer, lighting and texture are
			// switched off for the overlay. Each previous state is saved and restored below.
			MessageManager.BreakMessageMethod bMethod = render.BreakOnMessage;
			render.BreakOnMessage = MessageManager.BreakMessageMethod.None;
			bool bOldCoordCorrection = render.EnableCoordCorrection(false);

			bool old_depth_buffer = render.EnableDepthBuffer(false);
			bool old_bufferid = render.EnableBufferId(false);
			bool old_lighting = render.EnableLighting(false);
			bool old_texture = render.EnableTexture(false);
			bool old_colorbuffer = render.EnableColorBuffer(true);

			render.LockToPixelMatrix();
			render.PushPenstyle(new vdGdiPenStyle(render.GlobalProperties.UserDynamicRotColor, 255, false));

			render.DrawPLine(this, vertexes);

			render.PopPenstyle();
			render.UnLockToPixelMatrix();
			render.EnableColorBuffer(old_colorbuffer);
			render.EnableTexture(old_texture);
			render.EnableDepthBuffer(old_depth_buffer);
			render.EnableBufferId(old_bufferid);
			render.EnableLighting(old_lighting);
			render.EnableCoordCorrection(bOldCoordCorrection);
			render.BreakOnMessage = bMethod;
		}

		public override bool UsesDraw
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// A negative speed shows the rot3d_v cursor, and non-default types show rot3d. Otherwise
		/// rot3d_2 marks the cursor outside the circle and rot3d marks it inside.
		/// </summary>
		void SetCursor(bool IsInsideCircle)
		{
			if (this.Render.GlobalProperties.SceneRotationSpeed < 0)
			{
				base.ShowCursor(ResourcesEx.rot3d_v);
				return;
			}
			if (this.mRotationtype != RotationTypeFlag.Default)
			{
				base.ShowCursor(ResourcesEx.rot3d);
				return;
			}
			if (!IsInsideCircle)
				base.ShowCursor(ResourcesEx.rot3d_2);
			else
				base.ShowCursor(ResourcesEx.rot3d);
		}
		/// <summary>
		/// Draws the circle directly unless the timer is replaying a rotation. It begins a draw if
		/// none is open and ends only a draw it began itself.
		/// </summary>
		public override void Show()
		{
			base.Show();
			if (this.IsStarted && this.Render != null)
			{
				if (!mTimer.Enabled || matRot==null)
				{
					bool bOldStart = this.Render.Started;
					if (!bOldStart)
						this.Render.StartDraw(true);
					if (this.Render.Started)
					{
						PureDrawCircle(this.Render);
						if (!bOldStart)
							this.Render.EndDraw();
					}
					this.Render.Refresh();
				}
			}
			SetCursor(true);
		}

		void Document_OnDrawOverAll(object sender, vdRender render, ref bool cancel)
		{
			PureDrawCircle(render);
		}
		/// <summary>
		/// Before starting, stores the view matrix and view centre in one undo group named ZOOM, so
		/// the whole orbit undoes as one step. It uses the active viewport when there is one,
		/// otherwise the layout.
		/// </summary>
		public override void Start()
		{
			mLayout.Document.UndoHistory.StoreUndoGroup(true,"ZOOM");
			if (mLayout.ActiveViewPort != null)
			{
			    mLayout.ActiveViewPort.AddHistoryEx("World2ViewMatrix", mLayout.ActiveViewPort.World2ViewMatrix);
			    mLayout.ActiveViewPort.AddHistoryEx("ViewCenter", mLayout.ActiveViewPort.ViewCenter);
			}
			else
			{
			    mLayout.AddHistoryEx("World2ViewMatrix", mLayout.World2ViewMatrix);
			    mLayout.AddHistoryEx("ViewCenter", mLayout.ViewCenter);
			}
			mLayout.Document.UndoHistory.StoreUndoGroup(false, "ZOOM");
			base.Start();
			UpdateOrigin();
		}
		/// <summary>
		/// Picks the rotation centre. Non-default types use the extents midpoint or the view
		/// centre. Default may first use the 3D point under the mouse, or the nearest one within 6
		/// scaled pixels, when DynamicRotFlag asks for object-centred rotation; if none is found it
		/// falls back to the same extents logic.
		/// </summary>
		protected void UpdateOrigin()
		{
			if (this.Render == null)
				return;
			org = null;
			if (mRotationtype != RotationTypeFlag.Default)
			{
				org = new gPoint(this.Render.ViewCenter);
				Box box = new Box(this.Render.DrawingExtents);
				box.TransformBy(this.Render.CurrentMatrix);
				if (this.Render.PerspectiveMod == vdRender.VdConstPerspectiveMod.Off)
				{
					if (this.Render.ClipBounds.Contains(box.MidPoint))
						org = box.MidPoint;
					else
						org.z = box.MidPoint.z;
				}
				else
				{
					// In perspective the centre moves only when the extents lie partly in front of
					// the view-centre depth. If the extents straddle that depth, z becomes
					// ZMin*0.5; otherwise the whole midpoint is used.
					if (box.ZMin < org.z)
					{
						if (box.ZMax > org.z)
							org.z = box.ZMin * 0.5;
						else
							org = box.MidPoint;
					}
				}
				return;
			}
			{

				if (this.Render.GlobalProperties.DynamicRotFlag == vdRenderGlobalProperties.DynamicRotFlags.UseObjectAsCenterOfRotation &&
					this.Render.ControlRender != null)
				{
					Point northEast = this.Render.MousePosition();
					northEast.X -= this.Render.UpperLeft.X;
					northEast.Y -= this.Render.UpperLeft.Y;
					gPoint pp = (gPoint)this.Render.GetPixel3dProjection(northEast, -1);
					if (pp == null)
						pp = (gPoint)this.Render.GetNearestPixel3dProjection(northEast, (int)(vdRenderGlobalProperties.ScaledPixelValue * 6), false);
					if (pp != null)
						org = this.Render.CurrentMatrix.Transform(pp);
				}
			}
			if (org == null)
			{
				org = new gPoint(this.Render.ViewCenter);
				Box box = new Box(this.Render.DrawingExtents);
				box.TransformBy(this.Render.CurrentMatrix);
				if (this.Render.PerspectiveMod != vdRender.VdConstPerspectiveMod.On)
				{
					if (this.Render.ClipBounds.Contains(box.MidPoint)) //if contains mid of visible area
						org = box.MidPoint;
					else // set zero on min z
						org.z = box.MidPoint.z;
				}
				else
				{
					if (box.ZMin < org.z) // Z is on scene
					{
						if (box.ZMax > org.z) // the visibile area contains Z
							org.z = box.ZMin * 0.5;
						else // set auto mid
							org = box.MidPoint;
					}
				}
			}
		}
		
		/// <summary>
		/// Keys move the view only in perspective mode. Up and Down move the view along its Z axis
		/// by 1% of the extents diagonal (a 500-unit diagonal gives 5 units). Left and Right turn
		/// it 10 degrees about Y around the view centre. Escape ends the action in any mode.
		/// </summary>
		public override void KeyDown(KeyEventArgs e)
		{
			Matrix m = null;
			if (this.Render.PerspectiveMod == vdRender.VdConstPerspectiveMod.On)
			{
				if (e.KeyValue == (int)Keys.Up)
				{

					m = new Matrix(this.Render.CurrentMatrix);
					double off = this.Render.DrawingExtents.Min.Distance3D(this.Render.DrawingExtents.Max) / 100;
					m.TranslateMatrix(0, 0, off);
				}
				else if (e.KeyValue == (int)Keys.Down)
				{
					m = new Matrix(this.Render.CurrentMatrix);
					double off = this.Render.DrawingExtents.Min.Distance3D(this.Render.DrawingExtents.Max) / 100;
					m.TranslateMatrix(0, 0, -off);
				}
				else if (e.KeyValue == (int)Keys.Left)
				{
					m = new Matrix(this.Render.CurrentMatrix);
					m.TranslateMatrix(this.Render.ViewCenter * -1);
					m.RotateYMatrix(-Globals.DegreesToRadians(10));
					m.TranslateMatrix(this.Render.ViewCenter * 1);
				}
				else if (e.KeyValue == (int)Keys.Right)
				{
					m = new Matrix(this.Render.CurrentMatrix);
					m.TranslateMatrix(this.Render.ViewCenter * -1);
					m.RotateYMatrix(Globals.DegreesToRadians(10));
					m.TranslateMatrix(this.Render.ViewCenter * 1);
				}
			}
			if (m != null)
			{
				this.Render.CurrentMatrix = m;
				// The origin and reference are refreshed after the key, so a later drag starts
				// from the new matrix.
				UpdateOrigin();
				UpdateReferenceProperties();
                mLayout.Document.OnDrawOverAll += new vdDocument.DrawOverAllEventHandler(Document_OnDrawOverAll);
				Redraw(MessageManager.BreakMessageMethod.Gfx);
                mLayout.Document.OnDrawOverAll -= new vdDocument.DrawOverAllEventHandler(Document_OnDrawOverAll);
			}
			if (e.KeyValue == (int)Keys.Escape)
				base.FinishAction(this);

		}
		/// <summary>
		/// Must run after any matrix change that the drag math should keep, because the drag modes
		/// rebuild from curmat. It also sets the flag that stops MouseMoveAction from capturing
		/// again.
		/// </summary>
		protected  void UpdateReferenceProperties()
		{
			mRefpoint = this.GdiMouseLocation;
			s_vDown = ScreenToVector(this.GdiMouseLocation.X, this.GdiMouseLocation.Y); 
			curmat.CopyFrom(this.Render.CurrentMatrix);
			mbUpdateReferenceProperties = true;
		}
		/// <summary>
		/// Every press clears matRot, so the continuous orbit stops. The pan button hands over to a
		/// new ActionPan and forwards the press to it; any other non-None button ends this action.
		/// </summary>
		public override void MouseDown(MouseEventArgs e)
		{
			this.matRot = null;
			if (e.Button == this.mMouseMoveButton && this.mMouseMoveButton!=MouseButtons.None)
			{
				UpdateOrigin();
				UpdateReferenceProperties();
				return;
			}
			else if (e.Button == (MouseButtons)mLayout.Document.PanMouseButton && (this.ValueTypeProp & valueType.panOnSceneAllowed) == valueType.panOnSceneAllowed)
			{
				ActionPan pan = new ActionPan(new System.Drawing.Point(e.X, e.Y), this.mLayout);
				this.mLayout.ActionAdd(pan);
				if (pan.IsStarted)
				{
					pan.MouseDown(e);
					return;
				}
			}
			else if (e.Button != MouseButtons.None)
			{
				base.FinishAction(this);
				return;
			}
		}
		public override void MouseWheel(MouseEventArgs e)
		{
			// Wheel zoom runs only when the document's zoom scale is not 1. The circle overlay is
			// hooked just for the following redraw.
			if (e.Button == MouseButtons.None && mLayout.Document.MouseWheelZoomScale != 1)
			{
				mLayout.DoMouseWheelZoom(e);
                mLayout.Document.OnDrawOverAll += new vdDocument.DrawOverAllEventHandler(Document_OnDrawOverAll);
				Redraw(MessageManager.BreakMessageMethod.Gdi);
                mLayout.Document.OnDrawOverAll -= new vdDocument.DrawOverAllEventHandler(Document_OnDrawOverAll);
			}
			base.MouseWheel(e);
		}
		public override void MouseMove(MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
		{
			MouseMoveAction(e, cursorpos, orthoPoint);
		}
		/// <summary>
		/// Rotates the view for one mouse move. Cursor feedback is updated on every move, but the
		/// matrix changes only while the rotation button is down.
		/// </summary>
		protected void  MouseMoveAction(MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
		{
			base.MouseMove(e, cursorpos, orthoPoint);
			if (this.Render == null)
				return;
			if (!this.ContainsMouse(e))
				return;
			Point currentp = this.GdiMouseLocation;
			Vector now = ScreenToVector(currentp.X, currentp.Y);
			this.SetCursor(now.z != 0);
			if (e.Button!=this.mMouseMoveButton)
				return;
			if (!this.mbUpdateReferenceProperties)
				this.UpdateReferenceProperties();
			// Repeats the area selection of ScreenToVector, so the offsets here use the same
			// rectangle.
			double rw = this.Render.Width;
			double rh = this.Render.Height;
			Point up = this.Render.UpperLeft;
			vdViewCube viewCube = mLayout.Document.ViewCube;
			Rectangle dr = viewCube.ViewRect;
			if (mRotationtype != RotationTypeFlag.Default && !dr.IsEmpty)
			{
				up.X += dr.Location.X;
				up.Y += dr.Location.Y;
				rw = dr.Width;
				rh = dr.Height;
			}
			if (Globals.AreEqual(mRefpoint, currentp))
				return;
			double speed = this.Render.GlobalProperties.SceneRotationSpeed;
			vdRenderGlobalProperties.SceneRotationPropsEnum speedMode = this.Render.GlobalProperties.SceneRotationProps;
			// A speed of 0 is treated as 1.
			if (Globals.AreEqual(speed, 0))
				speed = 1.0;
			// The cube and compass math runs only at positive speed, and cube only at speed 1.
			// Every other combination falls to the speed-based modes below.
			if (mRotationtype != RotationTypeFlag.Default &&  this.Render != null && ContainsMouse(e) && speed > 0 &&
				(mRotationtype == RotationTypeFlag.compass || speed == 1))
			{
				double x2 = e.X - up.X;
				double y2 = e.Y - up.Y;

				double rr = 1.0;
				double r = Math.Min(rw, rh) * rr;
				// The offset is scaled by the smaller side, so a 100 px move right in a 400x400
				// area gives x = -0.25.
				double x = -(x2 - ((double)mRefpoint.X - (double)up.X)) / r;
				double y = ((double)y2 - ((double)mRefpoint.Y - (double)up.Y)) / r;

				Matrix out_transformation = new Matrix(curmat);
                // Translate to org, rotate, translate back, so the rotation turns about org.
                out_transformation.TranslateMatrix((org * -1));
				if (mRotationtype == RotationTypeFlag.cube)
				{
					double z = 0.0f;
					double d = x * x + y * y;
					// In cube mode, a drag longer than the area's smaller side resets the
					// reference and skips this move.
					if (d > 1)
					{
						UpdateReferenceProperties();
						return;
					}
					else
					{
						z = Math.Sqrt(1 - d);
						Vector p = new Vector(x, y, z);

						// Rotates the Z axis onto p. Because x and y are measured from the
						// reference point, the whole drag builds on the curmat snapshot.
						Quaternion quat = new Quaternion(
							  new Vector(0, 0, 1), p);
						out_transformation.Multiply(new Matrix(quat));
					}
				}
				else
				{
					// The compass angle is the change in polar angle of the reference and current
					// points around the area centre.
					double half_width = rw * rr; half_width /= 2;
					double half_height = rh * rr; half_height /= 2;
					gPoint oldp = new gPoint(-((double)mRefpoint.X - (double)up.X - half_width) / r, (((double)mRefpoint.Y) - (double)up.Y - half_height) / r);
					gPoint newp = new gPoint(-(currentp.X - up.X - half_width )/ r, ((double)currentp.Y - (double)up.Y - half_height) / r);
					double fromAngle = Globals.GetAngle(new gPoint(), oldp);
					double toAngle = Globals.GetAngle(new gPoint(), newp);
					double angle = toAngle - fromAngle;
					// Wraps the difference into [-π, π]. A move from 170° to -170° gives -340°,
					// which becomes +20°.
					if (Math.Abs(angle) > Math.PI)
					{
						if (angle > 0)
							angle -= Globals.TwoPai;
						else
							angle += Globals.TwoPai;
					}
					Vector cam =this.Render.CurrentMatrix.Zdir;
					// The angle is negated when the view Z direction has a negative z.
					if (cam.z < 0)
						angle *=-1;
					out_transformation.RotateAboutAxis(cam, angle*Math.Abs (speed));

				}
				out_transformation.TranslateMatrix(org);
				this.Render.CurrentMatrix = out_transformation;
				// Compass resets the reference on every move, so each step adds to the matrix just
				// set.
				if (mRotationtype == RotationTypeFlag.compass)
					UpdateReferenceProperties();
			}
			else
			{
				if (speed != 1)
				{
					// Negative speed gives a turntable-style rotation. A horizontal move over the
					// full width turns |speed|*2π, and a vertical move over the full height turns
					// |speed|*π. Example: speed -1, width 800, 200 px right gives x = π/2.
					if (speed < 0)
					{
						double rr = Math.Abs(speed);
						double x = rr * Globals.TwoPai * (currentp.X - (double)mRefpoint.X) / rw;
						double y = rr * Globals.Pi * (currentp.Y - (double)mRefpoint.Y) / rh;
						Matrix outm = new Matrix(curmat);
						// When Zdir has an X component, or a negative Y, the matrix is first
						// turned about org. It applies the inverse of the quaternion that takes
						// Zdir onto (0, |Zdir.y|, Zdir.z).
						if (!Globals.AreEqual(outm.Zdir.x, 0) || (!(outm.Zdir.y > 0) && !Globals.AreEqual(outm.Zdir.y, 0)))
						{
							Quaternion q = QuaternionAxisToAxis(outm.Zdir, new Vector(0, outm.Zdir.y * ((outm.Zdir.y < 0) ? -1 : 1), outm.Zdir.z));
							outm.TranslateMatrix(org * -1);
							outm.Multiply(new Matrix(q).GetInvertion());
							outm.TranslateMatrix(org);
						}
						Vector west = new Vector(0, 0, 1);
						// The horizontal axis is (0,0,1) passed through outm. matRot repeats every
						// rotation so the timer can replay this step.
						outm.TransformVector(west, true);
						this.matRot = new Matrix();
						outm.TranslateMatrix(org * -1);
						matRot.TranslateMatrix(org * -1);

						outm.RotateAboutAxis(west, x);
						matRot.RotateAboutAxis(west, x);
						outm.RotateXMatrix(y);
						matRot.RotateXMatrix(y);
						// If the X tilt leaves Zdir with an X component or a negative Y, the tilt
						// is undone.
						if (!Globals.AreEqual(outm.Zdir.x, 0) || (!(outm.Zdir.y > 0) && !Globals.AreEqual(outm.Zdir.y, 0)))
						{
							outm.RotateXMatrix(-y);
							matRot.RotateXMatrix(-y);
						}
						// In Auto mode, when the view Z direction has a negative z, an extra X
						// rotation is applied by the angle of (|y|, |z|).
						bool mirrortranform = outm.Zdir.z < 0 && speedMode == vdRenderGlobalProperties.SceneRotationPropsEnum.Auto;
						if (mirrortranform)
						{
							Vector down = new Vector(Math.Abs(outm.Zdir.y), Math.Abs(outm.Zdir.z), 0);
							double ang = Globals.getAngleDir(down.x, down.y);
							outm.RotateXMatrix(ang);
							matRot.RotateXMatrix(ang);
						}
						outm.TranslateMatrix(org);
						matRot.TranslateMatrix(org);
						this.Render.CurrentMatrix = outm;

						// The reference is reset after each move, so x and y are per-move deltas.
						UpdateReferenceProperties();
					}
					else
					{
						// For a positive speed other than 1, the trackball radius is m_fRadius
						// times half the smaller side, with coordinates in radius units.
						double r = m_fRadius * Math.Min(rw, rh);
						double radius = r / 2;
						double x = -(mRefpoint.X - up.X - rw / 2) / radius;
						double y = ((double)mRefpoint.Y - up.Y - rh / 2) / radius;
						double x2 = -(currentp.X - up.X - rw / 2) / radius;
						double y2 =((double) currentp.Y - up.Y - rh / 2) / radius;
						gPoint oldp = new gPoint(x, y);
						gPoint newp = new gPoint(x2, y2);
						double mag = Math.Sqrt(x * x + y * y);
						// The reference lies inside the circle. The view turns about the axis
						// perpendicular to the drag direction by speed*π*dist/2. At speed 2, a
						// drag of half a radius gives -π/2. The reference is not reset, so the
						// drag accumulates from curmat.
						if (mag <= 1.0)
						{
							double dist = gPoint.Distance2D(oldp, newp);
							double fromAngle = Globals.GetAngle(oldp, newp);
							Vector west = new Vector(fromAngle + (Math.PI / 2));
							Matrix best_so_far = new Matrix();
							best_so_far.Multiply(this.curmat);
							this.matRot = new Matrix();
							matRot.TranslateMatrix(org * -1);
							matRot.RotateAboutAxis (west, -1 * speed * Math.PI * dist / 2);
							matRot.TranslateMatrix(org);
							this.Render.CurrentMatrix = best_so_far * matRot;
						}
						else
						{
							// The reference lies outside the circle. The view turns about screen Z
							// by speed times the wrapped polar-angle change. The reference is
							// reset only after the change passes 45°.
							double fromAngle = Globals.GetAngle(new gPoint(), oldp);
							double toAngle = Globals.GetAngle(new gPoint(), newp);
							double angle = toAngle - fromAngle;
							if (Math.Abs(angle) > Math.PI)
							{
								if (angle > 0)
									angle -= Globals.TwoPai;
								else
									angle += Globals.TwoPai;
							}
							Matrix best_so_far = new Matrix();
							best_so_far.Multiply(this.curmat);
							this.matRot = new Matrix();
							matRot.TranslateMatrix(org*-1);
							matRot.RotateZMatrix(speed * angle);
							matRot.TranslateMatrix(org);

							this.Render.CurrentMatrix = best_so_far * matRot;
							if (Math.Abs(angle) > (45*Math.PI/180))
								UpdateReferenceProperties();
						}
					}
				}
				else
				{
					// At speed 1, when one vector is inside the sphere and the other on the rim,
					// only the reference is reset. Crossing the circle edge therefore turns
					// nothing for that move.
					if (s_vDown.z != 0 && now.z == 0 ||
						 s_vDown.z == 0 && now.z != 0)
					{
						UpdateReferenceProperties();
					}
					else
					{

						Quaternion quat = QuaternionAxisToAxis(s_vDown, now);
						// When the current vector lies on the rim, the quaternion is built in
						// reverse order.
						if (Globals.AreEqual(now.x * now.x + now.y * now.y, 1, 0.00000001))
							quat = QuaternionAxisToAxis(now, s_vDown);
						Matrix bestso_far = new Matrix();
						bestso_far.Multiply(this.curmat);
						this.matRot = new Matrix();
						matRot.TranslateMatrix(org * -1);
						matRot.Multiply(new Matrix(quat));
						matRot.TranslateMatrix(org);
						this.Render.CurrentMatrix = bestso_far * matRot;

						mRefpoint.X = currentp.X;
						mRefpoint.Y = currentp.Y;
						UpdateReferenceProperties();
					}
				}
			}
			// The overlay handler is attached only for this redraw, so the circle is drawn in this
			// frame only.
			mLayout.Document.OnDrawOverAll += new vdDocument.DrawOverAllEventHandler(Document_OnDrawOverAll);
			Redraw(MessageManager.BreakMessageMethod.Gfx);
			mLayout.Document.OnDrawOverAll -= new vdDocument.DrawOverAllEventHandler(Document_OnDrawOverAll);
		}
		/// <summary>
		/// Sets the message-break mode on the layout's active render, then invalidates this
		/// action's render.
		/// </summary>
		protected void Redraw(MessageManager.BreakMessageMethod brMethod)
		{
			 mLayout.ActiveRender.BreakOnMessage = brMethod;
            Render.Invalidate(true);
		}
		#endregion

		/// <summary>
		/// On finishing, raises a World2ViewMatrix modify notice on the render's owner object, when
		/// that owner is a vdBaseObject.
		/// </summary>
		protected override void OnFinishAction()
		{
			base.OnFinishAction();
			vdBaseObject obj = this.Render.OwnerObject as vdBaseObject;
			if(obj!=null)
				obj.RaiseOnAfterModify("World2ViewMatrix");
		}
		
	}
}

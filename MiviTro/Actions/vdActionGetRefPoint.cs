/*
 * Gets a point relative to a reference point and can report it as a point, an angle or a distance
 * from that reference. The ValueTypeProp flags steer the three paths: Value reshapes the picked
 * point, PureDraw draws the reference cross and rubber line, and Parse turns typed text into a
 * point. Typed text can be a relative offset with @, a polar @distance<angle, a single number
 * measured along a direction or snapped object, an axis-filtered value, or plain coordinates. A
 * parsed point is mapped back to world, stored as the mouse location, and the action is finished.
 * The nested osnap list class uses a comparer that only detects equality.
 */
using System.Windows.Forms;
using System;

namespace MiviTro.Actions
{
	using MiviTro.Geometry;
	using MiviTro.Render;
	using vdo = MiviTro.Geometry;
	///////////////////////////////////////////////////////////////////////
	/// <summary>Represents the ActionGetRefPoint class. 
	/// <para>Used to get a global coordinates..</para>
	/// </summary>
	///////////////////////////////////////////////////////////////////////
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.ComDefaultInterface(typeof(IBaseAction))]
	[System.Runtime.InteropServices.Guid("E0965CFF-2EEC-49d8-841C-3851B99C28FA")]
	public class ActionGetRefPoint : 
		ActionGetPoint
	{
		/// <summary>
		/// Subclasses return true to suppress the rubber line in PureDraw.
		/// </summary>
		public virtual bool HideRubberLine
		{
			get
			{
				return false;
			}
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Constructor.
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		public ActionGetRefPoint()
		{
			// Flags are tested with bitwise AND throughout, so added flags keep the
			// reference-point behaviour unless POINT is set.
			ValueTypeProp = valueType.REFPOINT;
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Gets the selected global::MiviTro.Geometry.gPoint
		/// <para>Overrides: BaseAction.Value.</para>
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		public override object Value
		{
			get
			{
				// With POINT set the reference point is ignored and the action acts as a plain
				// point pick.
				if ((this.ValueTypeProp & valueType.POINT) == valueType.POINT)
				{
					return base.Value;
				}
				gPoint pt = base.Value as gPoint;
				if (pt != null)
				{
					gPoint refpt = new gPoint(ReferencePoint);
					// Moves the reference point into the system named by ValuePointCS; World
					// leaves it as it is.
					if (this.ValuePointCS == MiviTro.Actions.ValuePointCoordinateSystem.User)
					{
						vdo.Matrix m = RaiseOnWorldToUserMatrix();
						refpt = m.Transform(refpt);
					}
					else if (this.ValuePointCS == MiviTro.Actions.ValuePointCoordinateSystem.RenderView)
					{
						vdo.Matrix m = Render.CurrentMatrix;
						refpt = m.Transform(refpt);
					}
					// ANGLE is tested before DISTANCE, so if both are set the angle wins. Example:
					// reference (0,0,0) and point (3,4,0) gives 5 for DISTANCE.
					if ((this.ValueTypeProp & valueType.ANGLE) == valueType.ANGLE)
					{
						return Globals.GetAngle(refpt, pt);
					}
					else if ((this.ValueTypeProp & valueType.DISTANCE) == valueType.DISTANCE)
					{
						return refpt.Distance3D(pt);
					}
					else return pt;
				}
				// A value that is not a gPoint is passed through unchanged.
				return base.Value;
			}
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Processes a MouseDown event.
		/// <para>Overrides: BaseAction.MouseDown(MouseEventArgs).</para>
		/// </summary>
		/// <param name="e">Provides data for the vdControl::vdControl.MouseDown event.</param>
		///////////////////////////////////////////////////////////////////////
		public override void MouseDown(MouseEventArgs e)
		{
			// On a touch screen the press only shows a started action and never calls the base
			// handler, so pressing alone picks no point.
			if (!BaseAction.IsTouchScreen)
			{
				base.MouseDown(e);
				return;
			}
			if (!IsStarted)
				return;
			if (!m_Visible)
				Show();
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Processes a MouseUp event.
		/// <para>Overrides: BaseAction.MouseUp(MouseEventArgs).</para>
		/// </summary>
		/// <param name="e">Provides data for the vdControl::vdControl.MouseUp event.</param>
		///////////////////////////////////////////////////////////////////////
		public override void MouseUp(MouseEventArgs e)
		{
			base.MouseUp(e);
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary> Draws the reference point cross and the rubber line to the current point.
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		protected
		override void PureDraw()
		{
			//draw crosses and line if this is a 2 point action.
			base.PureDraw();
			// Plain point actions draw nothing beyond what the base draws.
			if((this.ValueTypeProp & valueType.POINT)==valueType.POINT)
			{
				return;
			}
			var cmode = Render.SetColorMixMode(vdglTypes.COLOR_MIX.GL_XOR);
			DrawCross(ReferencePoint);
			// Skipped when a subclass hides the line or the rubber band colour is empty.
			if (!HideRubberLine && !vdRender.IsColorEmpty(Render.GlobalProperties.RubberBandColor))
			{
				Render.PushPenstyle(Render.GlobalProperties.RubberBandColor, true);
				// During an extension snap the line ends at the snapped ortho location instead of
				// the ortho point.
				bool IsOsnapMode = LockOsnapExtension != null && HasOsnapPoint && CurrentOsnap.Mode == OsnapMode.OSnapExtension;
				Render.DrawLine(this, ReferencePoint, IsOsnapMode ? OsnapOrthoMouseLocation : OrthoPoint);
				Render.PopPenstyle();
			}
			Render.SetColorMixMode(cmode);
		}

		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Parse a textual value to an action point.
		/// </summary>
		///////////////////////////////////////////////////////////////////////
		public override bool Parse(string value, vdo.Matrix user2world, LUnits lunits, AUnits aunits)
		{
			// Without a reference point there is nothing to be relative to, so parsing falls back
			// to the base.
			if ((this.ValueTypeProp & valueType.POINT) == valueType.POINT || ReferencePoint == null)
			{
				return base.Parse(value, user2world, lunits, aunits);
			}
			if (!this.IsStarted) return false;
			if (!this.UserWaiting) return false;

			// The base syntax is tried first; if it succeeds the action finishes here.
			if (base.Parse(value, user2world, lunits, aunits))
			{
				mIsParsed = true;
				FinishAction(this);
				return true;
			}

			valueType t = ValueTypeProp;
			// Only these exact flag values are handled; any other combination falls through to
			// return false.
			if (t == valueType.REFPOINT || t==valueType.DISTANCE || t==valueType.REFPOINTDISTANCE || t==valueType.ANGLE || t==valueType.REFPOINTANGLE || t == (valueType.REFPOINT|valueType.STARTUP) || t == (valueType.REFPOINT | valueType.FILTERPOINT_Y) || t == (valueType.REFPOINT | valueType.HOLDKEYANDMOUSEINPUT) || t == (valueType.REFPOINT | valueType.LOCKTIMER) || t == (valueType.REFPOINT | valueType.SUPPORT_PERSPECTIVEMOD) || t == (valueType.REFPOINT | valueType.IGNORE_OSNAPS))
			{	
				// Typed numbers are user coordinates, so world points such as the reference and
				// ortho points are brought into user space, and the result goes back through
				// user2world below.
				var world2user = user2world.GetInvertion();
				gPoint retPoint = new gPoint();
				//Parse
				string[] pt2str = value.Split(new char[] { ',' });
				if (value.StartsWith("@"))
				{
					value = value.Substring(1);

					// A '<' marks the polar form distance<angle; otherwise the text is
					// comma-separated x,y[,z].
					bool isAngle = (value.IndexOf('<') != -1);

					if (!isAngle)
					{
						pt2str = value.Split(new char[] { ',' });
						// At least two components are needed, and a third one sets z.
						if (pt2str.Length < 2) return false;
						if (pt2str.Length >= 1)
							retPoint.x = lunits.LengthFromString(pt2str[0]);
						if (pt2str.Length >= 2)
							retPoint.y = lunits.LengthFromString(pt2str[1]);
						if (pt2str.Length >= 3)
							retPoint.z = lunits.LengthFromString(pt2str[2]);
					}
					else
					{
						pt2str = value.Split('<');
						if (pt2str.Length != 2) return false;
						double distance = lunits.LengthFromString(pt2str[0]);
						double angle = aunits.AngleFromString(pt2str[1]);

						retPoint = new gPoint(Globals.Cos(angle) * distance, Globals.Sin(angle) * distance);
					}

					// The typed offset is added to the reference point in user space; with plain
					// numbers, "@3,4" and a reference at (1,1) gives (4,5).
					retPoint = user2world.GetInvertion().Transform(ReferencePoint) + retPoint;
				}
				else if ((ValueTypeProp & valueType.STARTUP) != 0)
				{
					// These filter branches each fill only one or two coordinates and leave the
					// rest at the new gPoint's values.
					retPoint.x = lunits.LengthFromString(value);
				}
				else if ((ValueTypeProp & valueType.FILTERPOINT_Y) != 0)
				{
					retPoint.y = lunits.LengthFromString(value);
				}
				else if ((ValueTypeProp & valueType.HOLDKEYANDMOUSEINPUT) != 0)
				{
					retPoint.z = lunits.LengthFromString(value);
				}
				else if ((ValueTypeProp & valueType.LOCKTIMER) != 0 && pt2str.Length == 2)
				{
					retPoint.x = lunits.LengthFromString(pt2str[0]);
					retPoint.y = lunits.LengthFromString(pt2str[1]);
				}
				else if ((ValueTypeProp & valueType.SUPPORT_PERSPECTIVEMOD) != 0 && pt2str.Length == 2)
				{
					retPoint.x = lunits.LengthFromString(pt2str[0]);
					retPoint.z = lunits.LengthFromString(pt2str[1]);
				}
                else if ((ValueTypeProp & valueType.IGNORE_OSNAPS) != 0 && pt2str.Length == 2)
                {
                    retPoint.y = lunits.LengthFromString(pt2str[0]);
                    retPoint.z = lunits.LengthFromString(pt2str[1]);
                }
				else if (pt2str.Length == 1 && (ValueTypeProp & valueType.ANGLE) != 0)
				{
					// Keeps the typed angle and builds a point one unit from the reference at that
					// angle, so only the direction carries meaning.
					mUserValue = aunits.AngleFromString(pt2str[0]);
					retPoint = world2user.Transform(ReferencePoint);
					retPoint = retPoint.Polar((double)mUserValue, 1.0);
				}
				else if (pt2str.Length == 1 && (ValueTypeProp & valueType.DISTANCE) != 0)
				{
					// Keeps the typed length in mUserValue before building the point.
					mUserValue = lunits.LengthFromString(pt2str[0]);
					retPoint = world2user.Transform(ReferencePoint);
					// Goes the typed value along the unit direction from the reference point to the
					// ortho point, however far away the cursor is. Distance 2 gives a point 2 units out.
					retPoint = retPoint + (new Vector(retPoint, world2user.Transform(OrthoPoint)) * (double)mUserValue);
				}
				else if (pt2str.Length == 1 && (ValueTypeProp & valueType.REFPOINT) != 0)
				{
					double distance = lunits.LengthFromString(pt2str[0]);
					OsnapPoint osnap = CurrentOsnap;
					// A nearest snap on a line measures the typed length from whichever segment
					// end is closer to the snapped cursor, toward it.
					if (osnap != null && osnap.Mode == OsnapMode.OSnapNearest && osnap.ObjectSnap is ILineSegment)
					{
						ILineSegment l= (ILineSegment)osnap.ObjectSnap;
                        // Chains the inverted ECS with the object-to-view and view-to-world
                        // matrices so the segment ends can be compared with
                        // OsnapOrthoMouseLocation.
                        Matrix m = l.ECSMatrix.GetInvertion() * osnap.Object2view * (Render as vdRender).View2Worldmatrix;

                        gPoint p1 = m.Transform(l.StartPoint);
                        gPoint p2 = m.Transform(l.EndPoint);
						gPoint osoop = OsnapOrthoMouseLocation;
						if (osoop.Distance2D(p1) < osoop.Distance2D(p2))
						{
                            retPoint = world2user.Transform(p1 + (new Vector(p1, osoop) * distance));
						}
						else
						{
                            retPoint = world2user.Transform(p2 + (new Vector(p2, osoop) * distance));
						}
					}
					else if (IsPolarTrackOn==false && IsOrthoPointFixed==false && osnap != null && osnap.Mode == OsnapMode.OSnapExtension)
					{
						OsnapTrackingList.OsnapPointTrackData dat = osnap.CustomData as OsnapTrackingList.OsnapPointTrackData;
                        if (dat != null)
                        {
                            retPoint = dat.getPolar(OsnapOrthoMouseLocation, distance);
                            if (retPoint == null) return false;
                            retPoint = world2user.Transform(retPoint);
                        }
                        else
                        {
                            return false;
                        }
					}
					else if (osnap != null && osnap.Mode == OsnapMode.OSnapNearest)
                    {
                        if (osnap.ReferenceObjectSnap == null)
                        {
                            if (osnap.ObjectSnap is ILineSegment)
							{
								ILineSegment l= osnap.ObjectSnap as ILineSegment;
								var m = l.ECSMatrix.GetInvertion() * osnap.Object2World;
								var p1 = m.Transform(l.StartPoint);
								var p2 = m.Transform(l.EndPoint);
								if(((gPoint)osnap).Distance3D(p1)<((gPoint)osnap).Distance3D(p2))
								{
									retPoint = world2user.Transform(p1 + (new Vector(p1.GetAngle(osnap)) * distance));
								}
								else
								{
									retPoint = world2user.Transform(p2 + (new Vector(p2.GetAngle(osnap)) * distance));
								}
							}
							else if(osnap.ObjectSnap is IArcSegment)
							{
								// Starts with a full turn as the range, which FixArcOsnapExtension
								// may narrow; its returned angle's sign sets the walking
								// direction.
								double startAngle=0.0;
								double endAngle=6.2831853071796;
								double angle = BaseAction.FixArcOsnapExtension(osnap, null, ref startAngle, ref endAngle);
								IArcSegment a = osnap.ObjectSnap as IArcSegment;
								var m = a.ECSMatrix.GetInvertion() * osnap.Object2World;
								// Arc length becomes an angle step: radius 2 and length 1 move 0.5
								// radians from the snap angle.
								retPoint = world2user.Transform(m.Transform(a.Center.Polar(System.Math.Abs(angle) + (angle < 0.0 ? -1 : 1) * distance / a.Radius, a.Radius)));
							}
							else return false;
                        }
                        else return false;
                    }
					else
					{
						// With no special snap, the typed length is measured along the
						// reference-to-ortho direction, as in the DISTANCE case.
						retPoint = world2user.Transform(ReferencePoint);
						retPoint = retPoint + (new Vector(retPoint, world2user.Transform(OrthoPoint)) * distance);
					}
				}
				else
				{
					// Plain absolute coordinates need two or three comma parts.
					if (pt2str.Length < 2) return false;
					if (pt2str.Length >= 1)
						retPoint.x = lunits.LengthFromString(pt2str[0]);
					if (pt2str.Length >= 2)
						retPoint.y = lunits.LengthFromString(pt2str[1]);
					if (pt2str.Length >= 3)
						retPoint.z = lunits.LengthFromString(pt2str[2]);
				}
				// Finishing clears the preview and snaps, stores the world point as both mouse and
				// ortho location, and derives the pixel position by truncating the projected
				// coordinates.
				Hide();
				SetOsnapPoints(null, null);
				MouseLocation = user2world.Transform(retPoint);
				OrthoPoint.CopyFrom(MouseLocation);
				gPoint pt = ((Render as vdRender).World2Pixelmatrix).projectTransform(MouseLocation);
				GdiMouseLocation = new System.Drawing.Point((int)pt.x, (int)pt.y);
				mIsParsed = true;
				FinishAction(this);
				return true;
			}
			// Flag combinations not listed above reject typed input.
			return false;
		}
	}
	class vdTemporaryOsnapPoints : OsnapPoints
	{
		public vdTemporaryOsnapPoints(int maxitems) : 
            base(null, maxitems, 0.0, 0.0, new TemporayOsnapComparer())
		{

		}
		class TemporayOsnapComparer : System.Collections.Generic.IComparer<OsnapPoint>
		{

			/// <summary>
			/// Returns 0 for the same or equal items and -1 for everything else, even with the
			/// arguments swapped, so it detects duplicates but imposes no order.
			/// </summary>
			public int Compare(OsnapPoint x, OsnapPoint y)
			{
				if (x == y) return 0;
				if (x == null) return -1;
				if (x.Equals(y)) return 0;
				return -1;
			}
		}
	}
}

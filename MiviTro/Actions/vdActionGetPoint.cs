/*
 * Implements point-picking input actions. The user supplies a point by mouse press, touch release,
 * Enter or Escape, or typed text, and each action ends through FinishAction or CancelAction.
 * ActionGetPoint handles the input and returns its stored world point from Value in user or
 * render-view coordinates, depending on ValuePointCS. ActionGetPointDCS differs only in reporting
 * view coordinates and drawing its cursor cross in XOR mode. The rectangle actions extend
 * ActionGetRefPoint and draw a rubber rectangle from the reference point to the mouse, either
 * aligned to the snap angle in user space or as a screen-aligned box. The select variant colours
 * that box by window or crossing direction.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Render;
using MiviTro.Geometry;
using MiviTro.DrawElements;
using System.Runtime.InteropServices;
namespace MiviTro.Actions
{
    /// <summary>
    /// Exposed to COM with IBaseAction as its default interface and no generated class interface,
    /// so COM clients reach it only through that interface.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]	
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IBaseAction))]
    [System.Runtime.InteropServices.Guid("BAC002B3-0F49-4b0c-A383-A1D2019FCFF8")]
    public class ActionGetPointDCS : ActionGetPoint
    {

        public ActionGetPointDCS()
            : base()
        {

        }

        protected override void PureDraw()
        {
            // In XOR mode, drawing the cross a second time at the same place restores the pixels
            // underneath. The previous mode is put back so later drawing is not XORed.
            vdglTypes.COLOR_MIX oldop = Render.SetColorMixMode(vdglTypes.COLOR_MIX.xor);

            DrawAxis();
            Render.SetColorMixMode(oldop);
        }

        public override ValuePointCoordinateSystem ValuePointCS
        {
            get
            {
                // Value uses this to pass the picked world point through Render.CurrentMatrix
                // rather than returning it in world or user coordinates.
                return ValuePointCoordinateSystem.RenderView;
            }
        }

        public override void DrawAxis()
        {
            // The cross is skipped when the full-screen axis is already shown, this is not the
            // startup action, and the OBJECTSELECT bit is set in ValueTypeProp.
            if (!IsStartUpAction && Render.GlobalProperties.AxisVisibility == vdRenderGlobalProperties.AxisVisibilityFlag.FullScreen && (ValueTypeProp & valueType.OBJECTSELECT) == valueType.OBJECTSELECT) return;
            // Half-length of each arm, converted from pixels to drawing units: AxisSizeScaled 10
            // with PixelSize 0.5 gives arms reaching 5 units on each side of the cursor.
            double size = Render.GlobalProperties.AxisSizeScaled * Render.PixelSize;
            // The world mouse location is brought into view space, where the arms are offset along
            // view x and y.
            gPoint location = Render.CurrentMatrix.Transform(MouseLocation);
            Render.PushPenstyle(Render.GlobalProperties.CursorAxisColor, true);
            // In perspective the cross is drawn straight in pixels around GdiMouseLocation, with
            // AxisSizeScaled used as the pixel half-length and no PixelSize scaling.
            if (IsPerspectiveOn)
            {

                Render.DrawGdiLine(GdiMouseLocation.X - Render.GlobalProperties.AxisSizeScaled, GdiMouseLocation.Y, 0, GdiMouseLocation.X + Render.GlobalProperties.AxisSizeScaled, GdiMouseLocation.Y, 0);
                Render.DrawGdiLine(GdiMouseLocation.X, GdiMouseLocation.Y - Render.GlobalProperties.AxisSizeScaled, 0, GdiMouseLocation.X, GdiMouseLocation.Y + Render.GlobalProperties.AxisSizeScaled, 0);
            }
            else
            {
                // PushToViewMatrix pairs with PopMatrix, and PushPenstyle with PopPenstyle.
                // Dropping either pop leaves the render stacks unbalanced for all later drawing.
                Render.PushToViewMatrix();
                Render.DrawLine(this, location + new gPoint(-size, 0), location + new gPoint(size, 0));
                Render.DrawLine(this, location + new gPoint(0, -size), location + new gPoint(0, size));
                Render.PopMatrix();
            }
            Render.PopPenstyle();
        }
    }


    [System.Runtime.InteropServices.ComVisible(true)]	
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IBaseAction))]
    [System.Runtime.InteropServices.Guid("03D73975-A34B-48ef-96F9-0B132F5F2099")]
    public class ActionGetPoint: BaseAction
	{
        /// <summary>
        /// Parse refuses typed input when this is false, so derived classes that return false here
        /// turn off text entry.
        /// </summary>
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
                return true;
            }
		}
		
		public ActionGetPoint()
        {
            // Plain point input by default. Parse handles only the listed ValueTypeProp
            // combinations, so other values must match one of them to accept text.
            ValueTypeProp = valueType.POINT;
        }

        public override void MouseUp(MouseEventArgs e)
        {
            base.MouseUp(e);
            // On touch screens the point is taken on release rather than press, and only while the
            // action is visible, has a render, and the release lies inside it.
            if (IsTouchScreen && IsVisible && Render != null && ContainsMouse(e))
            {
                // A right release takes the default value when one exists and otherwise cancels
                // the action.
                if (e.Button == MouseButtons.Right)
                {
                    if (mDefaultValue != null)
                    {
                        mUserValue = mDefaultValue;
                        this.FinishAction(this);
                    }
                    else
                    {
                        this.CancelAction(this);
                    }
                    return;
                }

                // When UpdateApparentEntity returns true the method returns without finishing, so
                // the action keeps waiting for input.
                if (UpdateApparentEntity())
                    return;

                OsnapMode execType = GetOsnapMode();


                // With OsnapsOnly set and osnaps supported, the click is ignored if an osnap mode
                // is active, not all endPerpTangent bits are set, and no osnap point was found.
                // For example, a lone End mode with nothing snapped waits for another click.
                if ((AcceptedPoints & AcceptedPointsFlag.OsnapsOnly) != 0 && this.SupportOsnaps && (execType & OsnapMode.endPerpTangent) != OsnapMode.endPerpTangent
                    && execType != OsnapMode.None && !HasOsnapPoint)
                    return;



                this.FinishAction(this);
            }
        }

        /// <summary>
        /// Desktop path. The right button finishes with the default or cancels. The left button
        /// takes the point on press, except on touch screens, where only single-click point actions
        /// do so and the rest finish in MouseUp.
        /// </summary>
        public override void MouseDown(MouseEventArgs e)
        {
            base.MouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                if(mDefaultValue!=null)
                {
                    mUserValue = mDefaultValue;
                    // Marks the default as an entered value rather than a picked point.
                    mIsParsed = true;
                    this.FinishAction(this);
                }
                else
                {
                    this.CancelAction(this);
                }
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                // Repeats MouseUp's checks so pressing and releasing accept or reject a point
                // under the same osnap rules.
                if (!IsTouchScreen || IsSingleClkActionPoint)//TouchScreen one MouseClk
                {
                    if (UpdateApparentEntity())
                        return;

                    OsnapMode execType = GetOsnapMode();

                    if ((AcceptedPoints & AcceptedPointsFlag.OsnapsOnly) != 0 && this.SupportOsnaps && (execType & OsnapMode.endPerpTangent) != OsnapMode.endPerpTangent
                    && execType != OsnapMode.None && !HasOsnapPoint)
                        return;
                    this.FinishAction(this);
                }
            }//left clk
		}

        /// <summary>
        /// Enter finishes only when a default value exists and is otherwise ignored. Escape always
        /// cancels. Any other key goes only to the base handler.
        /// </summary>
        public override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            if (e.KeyValue == (int)System.Windows.Forms.Keys.Enter)
            {
                if (mDefaultValue != null)
                {
                    mUserValue = mDefaultValue;
                    this.FinishAction(this);
                }
                return;
            }
            if (e.KeyValue == (int)System.Windows.Forms.Keys.Escape)
            {
                this.CancelAction(this);
            }

        }

        public override object Value
        {
            get
            {
                // A gPoint from the base is a world point and is converted according to
                // ValuePointCS. Non-point values, such as a typed angle or distance stored as a
                // double, are returned unchanged.
                gPoint p = base.Value as gPoint;
                if (p != null)
                {
                    if (ValuePointCS == ValuePointCoordinateSystem.User)
                    {
                        // RaiseOnWorldToUserMatrix maps world to user, so its inverse m maps user
                        // to world. When the point has no Z of its own and was not typed, it is
                        // first adjusted with getPlaneZatXY using m and zero, then mapped into
                        // user coordinates.
                        Matrix invm = RaiseOnWorldToUserMatrix();
                        Matrix m = invm.GetInvertion();
                        if (!HasPointZValue && !IsParsed)
                            p = Globals.getPlaneZatXY(m, p, 0);
                        p = invm.Transform(p);
                        return p;
                    }
                    else if (ValuePointCS == ValuePointCoordinateSystem.RenderView)
                    {
                        // The RenderView case applies the render's current matrix to the world
                        // point.
                        Matrix m = Render.CurrentMatrix;
                        p = m.Transform(p);
                        return p;
                    }
                }
                // Reached for non-point values and for any ValuePointCS other than User and
                // RenderView, which return the stored value as is.
                return base.Value;
            }
        }


        /// <summary>
        /// Intercepts a given value and returns false to set as usual the input value.
        /// In derived classes you may overwrite this method and may compute a value from the string input.
        /// You may return true and no mouse point 
        /// will be computed and assigned in the vdAction.Value property, instead the value
        /// inside the ActionGetPoint class will be used. 
        /// At this point you are in charge to set the user Value internally.
        /// </summary>
        public override bool Parse(string value,Matrix user2world,LUnits lunits,AUnits aunits)
        {
            // Text is taken only while the action is started and waiting. Returning false tells
            // the caller to treat the input as usual.
            if (!IsStarted) return false;
            if (!UserWaiting) return false;

            // The base parser gets the first chance. If it accepts the text, the action finishes
            // at once with the value marked as parsed.
            if (base.Parse(value, user2world,lunits,aunits))
            {
                mIsParsed = true;
                this.FinishAction(this);
                return true;
            }

            // Only these exact ValueTypeProp combinations are parsed here. Any other combination
            // falls through to the final return false.
            switch (ValueTypeProp)
            {
                case valueType.POINT:
                case valueType.DISTANCE:
                case valueType.POINT | valueType.DISTANCE:
                case valueType.ANGLE:
                case valueType.POINT | valueType.ANGLE:
                case valueType.POINT | valueType.STARTUP:
                case valueType.POINT | valueType.FILTERPOINT_Y:
                case valueType.POINT | valueType.HOLDKEYANDMOUSEINPUT:
                case valueType.POINT | valueType.LOCKTIMER:
                case valueType.POINT | valueType.SUPPORT_PERSPECTIVEMOD:
                case valueType.POINT | valueType.IGNORE_OSNAPS:
                    {
                        gPoint p1 = new gPoint();
                        // A leading @ means relative input: the offset is added to the current
                        // mouse location expressed in user coordinates.
                        if (value.StartsWith("@"))
                        {
                            value=value.Substring(1);
                            // A '<' selects polar form, length<angle. Without it the text is read
                            // as comma-separated x,y or x,y,z.
                            bool ispolar = (value.IndexOf('<') != -1);
                            if (!ispolar)
                            {
                                string[] vals = value.Split(',');
                                // Fewer than two components is rejected. A third component becomes
                                // z, and any components past the third are ignored.
                                if (vals.Length < 2) return false;
                                if (vals.Length > 0) 
                                    p1.x = lunits.LengthFromString(vals[0]);
                                if (vals.Length > 1) 
                                    p1.y = lunits.LengthFromString(vals[1]);
                                if (vals.Length > 2) 
                                    p1.z = lunits.LengthFromString(vals[2]);
                            }
                            else 
                            {
                                string[] vals = value.Split('<');
                                if (vals.Length != 2) return false;
                                double l = lunits.LengthFromString(vals[0]);
                                double a = aunits.AngleFromString(vals[1]);

                                // The polar offset lies in the user XY plane: length 10 at angle a
                                // gives (10·cos a, 10·sin a, 0).
                                p1 = new gPoint(Globals.Cos(a) * l, Globals.Sin(a) * l, 0);
                            }
                            // The inverse of user2world brings the world mouse location into user
                            // space before the offset is added. p1 stays in user coordinates until
                            // it is mapped back to world before finishing.
                            p1 = user2world.GetInvertion().Transform(MouseLocation) + p1;
                        }
                        else 
                        {
                            string[] vals = value.Split(',');
                            // STARTUP reads the whole text as x, FILTERPOINT_Y as y, and
                            // HOLDKEYANDMOUSEINPUT as z. With exactly two values, LOCKTIMER reads
                            // x,y, SUPPORT_PERSPECTIVEMOD reads x,z and IGNORE_OSNAPS reads y,z.
                            // Coordinates that are not read stay zero.
                            if ((ValueTypeProp & valueType.STARTUP) != 0)
                                p1.x = lunits.LengthFromString(value);
                            else if ((ValueTypeProp & valueType.FILTERPOINT_Y) != 0)
                                p1.y = lunits.LengthFromString(value);
                            else if ((ValueTypeProp & valueType.HOLDKEYANDMOUSEINPUT) != 0)
                                p1.z = lunits.LengthFromString(value);
                            else if ((ValueTypeProp & valueType.LOCKTIMER) != 0 && vals.Length == 2)
                            {
                                p1.x = lunits.LengthFromString(vals[0]);
                                p1.y = lunits.LengthFromString(vals[1]);
                            }
                            else if ((ValueTypeProp & valueType.SUPPORT_PERSPECTIVEMOD) != 0 && vals.Length == 2)
                            {
                                p1.x = lunits.LengthFromString(vals[0]);
                                p1.z = lunits.LengthFromString(vals[1]);
                            }
                            else if ((ValueTypeProp & valueType.IGNORE_OSNAPS) != 0 && vals.Length == 2)
                            {
                                p1.y = lunits.LengthFromString(vals[0]);
                                p1.z = lunits.LengthFromString(vals[1]);
                            }
                            else
                            {
                                // A single number is an angle if ANGLE is allowed, otherwise a
                                // distance if DISTANCE is allowed. Either one finishes with a
                                // plain double as the value and leaves the mouse location
                                // unchanged.
                                if (vals.Length == 1 && (ValueTypeProp & valueType.ANGLE) != 0)
                                {
                                    mUserValue = aunits.AngleFromString(vals[0]);
                                    mIsParsed = true;
                                    this.FinishAction(this);
                                    return true;
                                }
                                else if (vals.Length == 1 && (ValueTypeProp & valueType.DISTANCE) != 0)
                                {
                                    mUserValue = lunits.LengthFromString(vals[0]);
                                    mIsParsed = true;
                                    this.FinishAction(this);
                                    return true;
                                }
                                else if (vals.Length == 1)
                                {
                                    // Otherwise a lone number is a length applied along the
                                    // current osnap. With no osnap, or an osnap mode not handled
                                    // below, the input is rejected.
                                    double l = lunits.LengthFromString(vals[0]);
                                    Matrix invm = user2world.GetInvertion();
                                    OsnapPoint current = CurrentOsnap;
                                    if (current != null)
                                    {
                                        // For a parallel snap on a line, the end nearer in XY to
                                        // OsnapOrthoMouseLocation is chosen, and the result is
                                        // that end plus the vector towards the ortho mouse
                                        // location scaled by l.
                                        if (current.Mode == OsnapMode.Parallel && current.ObjectSnap is ILineSegment)
                                        {
                                            ILineSegment line = current.ObjectSnap as ILineSegment;
                                            Matrix m = line.ECSMatrix.GetInvertion() * current.Object2view * Render.View2Worldmatrix;
                                            gPoint sp = m.Transform(line.StartPoint);
                                            gPoint ep = m.Transform(line.EndPoint);
                                            gPoint spOrtho = OsnapOrthoMouseLocation;

                                            if (spOrtho.Distance2D(sp) < spOrtho.Distance2D(ep))
                                                p1 = invm.Transform(sp + (new Vector(sp, spOrtho) * l));
                                            else
                                                p1 = invm.Transform(ep + (new Vector(ep, spOrtho) * l));
                                        }
                                        else if (!IsPolarTrackOn && !IsOrthoPointFixed && current != null && current.Mode == OsnapMode.Tracking)
                                        {
                                            OsnapTrackingList.OsnapPointTrackData trackData = current.CustomData as OsnapTrackingList.OsnapPointTrackData;
                                            if (trackData != null)
                                            {
                                                p1 = trackData.getPolar(OsnapOrthoMouseLocation, l);
                                                if (p1 == null)
                                                    return false;//distance is not computed. its out of range
                                                p1 = invm.Transform(p1);
                                            }
                                            else
                                                return false;
                                        }
                                        else if (current.Mode == OsnapMode.Parallel && current.ReferenceObjectSnap == null)
                                        {
                                            if (current.ObjectSnap is ILineSegment)
                                            {
                                                ILineSegment line = current.ObjectSnap as ILineSegment;
                                                Matrix m = line.ECSMatrix.GetInvertion() * current.Object2World;
                                                gPoint sp = m.Transform(line.StartPoint);
                                                gPoint ep = m.Transform(line.EndPoint);
                                                if (((gPoint)current).Distance3D(sp) < ((gPoint)current).Distance3D(ep))
                                                    p1 = invm.Transform(sp + ((new Vector(sp.GetAngle(current)) * l)));
                                                else
                                                    p1 = invm.Transform(ep + ((new Vector(ep.GetAngle(current)) * l)));
                                            }
                                            else if (current.ObjectSnap is IArcSegment)
                                            {
                                                // For an arc, FixArcOsnapExtension yields an angle
                                                // at, with sweep and a full turn (2π) passed by
                                                // reference. The length l becomes the angle
                                                // l/Radius, added when at is at least zero and
                                                // subtracted when it is negative. With l = 5 and
                                                // Radius = 10, at = 1 gives 1.5 and at = -1 gives
                                                // 0.5.
                                                double sweep = 0;
                                                double extrusion = 6.2831853071796;
                                                double at = FixArcOsnapExtension(current, null, ref sweep, ref extrusion);
                                                IArcSegment arc = current.ObjectSnap as IArcSegment;
                                                Matrix m = arc.ECSMatrix.GetInvertion() * current.Object2World;
                                                p1 = invm.Transform(m.Transform(arc.Center.Polar(Math.Abs(at) + (at < 0 ? -1 : 1) * l / arc.Radius, arc.Radius)));
                                            }
                                            else
                                                return false;
                                        }
                                        else
                                            return false;
                                    }
                                    else
                                        return false;
                                }
                                else
                                {
                                    // Two or three comma-separated values give x, y and an
                                    // optional z in user coordinates.
                                    if (vals.Length < 2) return false;
                                    if (vals.Length > 0) p1.x = lunits.LengthFromString(vals[0]);
                                    if (vals.Length > 1) p1.y = lunits.LengthFromString(vals[1]);
                                    if (vals.Length > 2) p1.z = lunits.LengthFromString(vals[2]);
                                }
                            }
                        }
                        // The preview is hidden and the osnap points are cleared before
                        // MouseLocation moves to the typed point.
                        Hide();

                        SetOsnapPoints(null, null);

                        // The typed user point becomes the world mouse location. OrthoPoint and
                        // the pixel location are updated to match, so the action's state is as if
                        // the point had been picked.
                        MouseLocation = user2world.Transform(p1);
                        OrthoPoint = new gPoint(MouseLocation);
                        {
                            gPoint gp = Render.World2Pixelmatrix.projectTransform(MouseLocation);
                            // The int casts truncate toward zero, so a projected 120.8 becomes
                            // pixel 120.
                            GdiMouseLocation = new Point((int)gp.x, (int)gp.y);
                        }

                        mIsParsed = true;
                        this.FinishAction(this);
                        return true;
                    }
            }

            // Value types not handled above leave the text to the caller.
            return false;
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]	
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IBaseAction))]
    [System.Runtime.InteropServices.Guid("28E54671-B2B3-4236-BA47-32E399F38D6A")]
    public class ActionGetRectFromPoint : ActionGetRefPoint
    {
        public ActionGetRectFromPoint()
            : base()
        { }

        protected override void End()
        {
            base.End();
        }

        public override ValuePointCoordinateSystem ValuePointCS
        {
            get
            {
                return ValuePointCoordinateSystem.User;
            }
        }

        public override object Value
        {
            get
            {
                gPoint p1 = base.Value as gPoint;
                if (p1 == null)
                    return base.Value;

                // Both points are taken to user coordinates. The mouse point is then moved so the
                // reference point becomes the origin and rotated by -SnapAngle, so its x and y are
                // the sides along the snapped axes. With SnapAngle 0, reference (1,1) and mouse
                // (4,3), the sides are 3 and 2.
                Matrix _rp2User = RaiseOnWorldToUserMatrix();
                gPoint _mp = _rp2User.Transform(MouseLocation);
                gPoint _rp = _rp2User.Transform(ReferencePoint);

                Matrix m = new Matrix();

                m.TranslateMatrix(-_rp.x, -_rp.y, -_rp.z);
                m.RotateZMatrix(-Render.SnapAngle);
                _mp = m.Transform(_mp);

                return new Vector(Render.SnapAngle, _mp.x, _mp.y);
            }
        }

        public override bool HideRubberLine
        {
            get
            {
                return true;
            }
        }

        protected override void PureDraw()
        {
            base.PureDraw();
            vdglTypes.COLOR_MIX op = Render.SetColorMixMode(vdglTypes.COLOR_MIX.xor);

            // Uses the same local frame as Value, so the drawn rectangle matches the returned
            // sides.
            Matrix _rp2User = RaiseOnWorldToUserMatrix();
            gPoint _mp = _rp2User.Transform(MouseLocation);
            gPoint _rp = _rp2User.Transform(ReferencePoint);

            Matrix m = new Matrix();

            m.TranslateMatrix(-_rp.x, -_rp.y, -_rp.z);
            m.RotateZMatrix(-Render.SnapAngle);
            _mp = m.Transform(_mp);
            // The corners are stepped from the reference point by _mp.x along SnapAngle and by
            // _mp.y a quarter turn (π/2) from it. Repeating the reference point at the end closes
            // the outline.
            gPoint p1 = _rp.Polar(Render.SnapAngle, _mp.x);
            grPLine pl = new grPLine();
            pl.Points.Add(_rp);
            pl.Points.Add(p1);
            pl.Points.Add(p1.Polar(Render.SnapAngle + 1.5707963267948, _mp.y));
            pl.Points.Add(_rp.Polar(Render.SnapAngle + 1.5707963267948, _mp.y));
            pl.Points.Add(_rp);

            Render.PushPenstyle(Render.GlobalProperties.RubberBandColor, true);
            // The corners are in user space, so the inverse of the world-to-user matrix is pushed
            // to draw them in world space. It is popped before the pen style and mix mode are
            // restored.
            Render.PushMatrix(_rp2User.GetInvertion());
            pl.Draw(Render);
            Render.PopMatrix();
            Render.PopPenstyle();
            Render.SetColorMixMode(op);
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]	
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IBaseAction))]
    [System.Runtime.InteropServices.Guid("99C3A91C-DDA8-4a8f-92B7-89B9777214AD")]
    public class ActionGetRectFromPointDCS : ActionGetRefPoint
    {
        /// <summary>
        /// Pixel position of the reference point, set in Start and used only for drawing in
        /// perspective, where the box is drawn in pixels.
        /// </summary>
        Point mGdiReference = Point.Empty;

        public ActionGetRectFromPointDCS()
            : base()
        {
            mFixPointLocation = FixPointLocationEnum.None; 
        }

        public override void Start()
        {
            base.Start();
            // Taken after base.Start has run, from the reference point projected through
            // World2Pixelmatrix.
            mGdiReference = Render.World2Pixelmatrix.Transform2GDIPoint(ReferencePoint);
        }

        public override gPoint ReferencePoint
        {
            get
            {
                return base.ReferencePoint;
            }
        }

        public override ValuePointCoordinateSystem ValuePointCS
        {
            get
            {
                return ValuePointCoordinateSystem.RenderView;
            }
        }

        public override bool HideRubberLine
        {
            get
            {
                return true;
            }
        }

        public override void DrawAxis()
        {
            // Same skip rule as ActionGetPointDCS. Outside perspective, however, the view-space
            // arm ends are projected to pixels and drawn with PixelLineDraw instead of under a
            // pushed view matrix.
            if (!IsStartUpAction && Render.GlobalProperties.AxisVisibility == vdRenderGlobalProperties.AxisVisibilityFlag.FullScreen && (ValueTypeProp & valueType.OBJECTSELECT) == valueType.OBJECTSELECT) return;

            double size = Render.GlobalProperties.AxisSizeScaled * Render.PixelSize;
            Render.PushPenstyle(Render.GlobalProperties.CursorAxisColor, true);
            if (IsPerspectiveOn)
            {

                Render.DrawGdiLine(GdiMouseLocation.X - Render.GlobalProperties.AxisSizeScaled, GdiMouseLocation.Y, 0, GdiMouseLocation.X + Render.GlobalProperties.AxisSizeScaled, GdiMouseLocation.Y, 0);
                Render.DrawGdiLine(GdiMouseLocation.X, GdiMouseLocation.Y - Render.GlobalProperties.AxisSizeScaled, 0, GdiMouseLocation.X, GdiMouseLocation.Y + Render.GlobalProperties.AxisSizeScaled, 0);
            }
            else
            {
                gPoint location = Render.CurrentMatrix.Transform(MouseLocation);
                Render.PixelLineDraw(Render.View2PixelMatrix.projectTransform(location + new gPoint(-size, 0)), Render.View2PixelMatrix.projectTransform(location + new gPoint(size, 0)));
                Render.PixelLineDraw(Render.View2PixelMatrix.projectTransform(location + new gPoint(0, -size)), Render.View2PixelMatrix.projectTransform(location + new gPoint(0, size)));
            }
            Render.PopPenstyle();
        }

        protected override void PureDraw()
        {
            // Both corners are first put into view space. In perspective they are replaced by
            // pixel positions and the box is drawn as four GDI lines.
            vdglTypes.COLOR_MIX op = Render.SetColorMixMode(vdglTypes.COLOR_MIX.xor);

            gPoint endP = Render.CurrentMatrix.Transform(MouseLocation);
            gPoint startP = Render.CurrentMatrix.Transform(ReferencePoint);

            Render.PushPenstyle(Render.GlobalProperties.RubberBandColor, true);
            if (IsPerspectiveOn)
            {

                endP = new gPoint(GdiMouseLocation.X, GdiMouseLocation.Y);
                Point rp = mGdiReference;
                startP = new gPoint(rp.X, rp.Y);

                Box b = new Box(startP, endP);

                Render.DrawGdiLine((int)b.Left, (int)b.Bottom, 0, (int)b.Right, (int)b.Bottom, 0);
                Render.DrawGdiLine((int)b.Right, (int)b.Bottom, 0, (int)b.Right, (int)b.Top, 0);
                Render.DrawGdiLine((int)b.Right, (int)b.Top, 0, (int)b.Left, (int)b.Top, 0);
                Render.DrawGdiLine((int)b.Left, (int)b.Top, 0, (int)b.Left, (int)b.Bottom, 0);


            }
            else
            {
                Box b = new Box(startP, endP);
                Render.PushToViewMatrix();
                Render.DrawBoundBox(this, b);
                Render.PopMatrix();
            }
            Render.PopPenstyle();
            Render.SetColorMixMode(op);
            // The base drawing runs after the XOR mode has been restored to its previous value.
            base.PureDraw();
        }

    }


    [System.Runtime.InteropServices.ComVisible(true)]	
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IBaseAction))]
    [System.Runtime.InteropServices.Guid("1AB2BF8C-2588-47e2-8292-7259A6A6B4E0")]
    public class ActionGetRectFromPointSelectDCS : ActionGetRectFromPointDCS
    {
        
        /// <summary>
        /// When true, the box is first filled with the selection colour, provided that colour is
        /// not empty and differs from the background.
        /// </summary>
        internal bool mUseTransparentFill;

        public ActionGetRectFromPointSelectDCS(bool UseTransparentFill)
           : base()
        {
            mUseTransparentFill = UseTransparentFill;
        }
       
        /// <summary>
        /// The fill is drawn before XOR mode is set here. The outline, axis, pick box and reference
        /// cross then draw in XOR, and the saved mode is restored at the end. The whole pass runs
        /// under the view matrix pushed for the box.
        /// </summary>
        protected virtual void DrawItems()
        {
            bool iscrossing = IsCrossing;
            Color cl = iscrossing ? Render.GlobalProperties.SelectingCrossColor : Render.GlobalProperties.SelectingWindowColor;

            gPoint endP = Render.CurrentMatrix.Transform(MouseLocation);
            gPoint startP = Render.CurrentMatrix.Transform(ReferencePoint);

            vdGdiPenStyle ps;
            
            Box b = new Box(startP, endP);

            Render.PushToViewMatrix();
            Color rbColor=Render.GlobalProperties.RubberBandColor ;
            if (mUseTransparentFill && !vdRender.IsColorEmpty(cl))
            {
                // Colours are compared as ARGB so that a fill matching the background is skipped.
                // In that case the outline keeps the rubber-band colour.
                if(cl.ToArgb()!=Render.BkColor.ToArgb())
                {
                    ps = new vdGdiPenStyle(cl, 92);
                    Render.PushPenstyle(ps);
                    Render.DrawSolidBoundBox(this, b);
                    Render.PopPenstyle();
                    rbColor=cl;
                }
            }
            
            vdglTypes.COLOR_MIX op = Render.SetColorMixMode(vdglTypes.COLOR_MIX.xor);
            // A crossing selection gets the DPI_Hidden line type, and a window selection gets
            // none.
            ps = new vdGdiPenStyle(Render.GetVisibleColor(rbColor), iscrossing ? LineType.DPI_Hidden : null, 1);
            
            Render.PushPenstyle(ps);
            Render.DrawBoundBox(this, b);
            Render.PopPenstyle();
            Render.PopMatrix();

            DrawAxis();
            DrawPick();
            DrawCross(ReferencePoint);

            Render.SetColorMixMode(op);

        }

        protected override void PureDraw()
        {
            DrawItems();
        }

       /// <summary>
       /// The selection is crossing when the mouse is at or left of the reference point in view x.
       /// With the reference at x 50, a mouse at x 30 gives true and a mouse at x 80 gives false. A
       /// missing point counts as a window selection.
       /// </summary>
       public virtual bool IsCrossing
        {
            get
            {
                if (ReferencePoint == null || MouseLocation == null)
                    return false;

                gPoint endP = Render.CurrentMatrix.Transform(ReferencePoint);
                gPoint startP = Render.CurrentMatrix.Transform(MouseLocation);

                return endP.x >= startP.x;
            }
        }

        public override bool HideRubberLine
        {
            get
            {
                return true;
            }
        }

    }

}

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;

namespace MiviTro.Actions
{
    /// <summary>
    /// Base of every user action: it follows the mouse and the keyboard over a render, draws its
    /// rubber graphics there and ends with a value (Finish) or without one (Cancel).
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IBaseAction))]
    [Guid("4E2F8B1A-3C55-4F0B-9B07-2D6C1A7E9F31")]
    public class BaseAction : IBaseAction, IDisposable
    {
        #region enums and delegates
        /// <summary>
        /// What the action asks the user for, and how it reads the mouse and the typed input.
        /// </summary>
        [Flags]
        public enum valueType : long
        {
            NONE = 0,
            POINT = 1,
            REFPOINT = 2,
            DISTANCE = 4,
            ANGLE = 8,
            REFPOINTDISTANCE = REFPOINT | DISTANCE,
            REFPOINTANGLE = REFPOINT | ANGLE,
            /// <summary>A typed single value is the x of the point.</summary>
            STARTUP = 16,
            /// <summary>A typed single value is the y of the point.</summary>
            FILTERPOINT_Y = 32,
            /// <summary>A typed single value is the z of the point.</summary>
            HOLDKEYANDMOUSEINPUT = 64,
            /// <summary>The action picks objects; grid snap does not apply.</summary>
            OBJECTSELECT = 128,
            /// <summary>Two typed values are the x and y of the point.</summary>
            LOCKTIMER = 256,
            /// <summary>Two typed values are the x and z of the point.</summary>
            SUPPORT_PERSPECTIVEMOD = 512,
            /// <summary>Two typed values are the y and z of the point.</summary>
            IGNORE_OSNAPS = 1024,
            BASEPOINT_ONLY = 2048,
            SELECTEDPOSTION = 4096,
            STRING = 8192,
            MouseMove = 1L << 14,
            MouseDblClk = 1L << 15,
            MouseEvent = 1L << 16,
            eKeyWord = 1L << 17,
            RuleResult = 1L << 18,
            Sysvar = 1L << 19,
            /// <summary>A point action with it reads typed input as without it (break's second point).</summary>
            Numeric = NONE,
            Custom = 1L << 21,
            Continuous = 1L << 22,
            MModePoint = 1L << 23,
            panOnSceneAllowed = 1L << 24,
            wheelMoveOnSceneAllowed = 1L << 25,
            userData = 1L << 26,
            ValueObject = 1L << 27,
            eLayout = 1L << 28,
            eDocument = 1L << 29,
            eRender = 1L << 30,
            eMdiControl = 1L << 31,
            eReal = 1L << 32,
            eInteger = 1L << 33,
            useDouble = 1L << 34,
            StringParse = 1L << 35,
            SingleRun = 1L << 36,
            xml = 1L << 37,
            poutreturn = 1L << 38,
            /// <summary>A typed point keeps its z; a picked one is taken in 3d.</summary>
            _3DPOINT = 1L << 39,
            /// <summary>While the action runs the screen objects (as the view cube) take no mouse.</summary>
            DisableAllAction = 1L << 40,
            // other names callers use for the same requests
            Point = POINT, point = POINT, usePoints = POINT, RealWorldPoint = POINT, World = POINT,
            RefPoint = REFPOINT, ReferencePoint = REFPOINT, point_dist = POINT | DISTANCE,
            /// <summary>The polyline's next points: "@" input and a length typed go from the last vertex, the reference point.</summary>
            useOsnapPoints = REFPOINT,
            /// <summary>The circle and helix actions add it: their value is the length from the centre, picked or typed.</summary>
            Angle = DISTANCE,
            /// <summary>ActionCircle given it alone gives the point picked or typed from the centre (the helix's radius and start angle).</summary>
            Radius = REFPOINT,
            Select = OBJECTSELECT, String = STRING, eString = STRING, useOsnapPointsOrDouble = POINT | DISTANCE,
            /// <summary>ActionArc adds it: its value is the angle from the centre, picked or typed (in the document's angle units).</summary>
            _DOUBLE = ANGLE,
        }

        /// <summary>The name some callers give the flags of valueType.</summary>
        public static class ValueTypeFlag
        {
            public const valueType DisableAllAction = valueType.DisableAllAction;
        }

        /// <summary>
        /// Which points a finished value is fixed to (grid, ortho, osnaps).
        /// </summary>
        public enum FixPointLocationEnum
        {
            All = 0,
            None = 1,
            Unused = 2,
            /// <summary>The value is the point under the cursor, as it is.</summary>
            flCurrentMouseLocation = 3,
            /// <summary>The value is the middle of the view.</summary>
            Middle = 4,
            /// <summary>The value is taken over the whole view.</summary>
            FullScreen = 5,
            /// <summary>The value is the corner the action started from.</summary>
            CornerValue0 = 6,
            eNone = None, Absolute = flCurrentMouseLocation,
        }

        public delegate void ActionFinish(BaseAction sender);
        public delegate void ActionCancel(BaseAction sender);
        public delegate void ActionStart(BaseAction sender);
        public delegate void ActionMouseEventHandler(BaseActionMouseEventArgs args);
        public delegate void ActionWorldToUserMatrixEventHandler(BaseAction sender, ref Matrix world2user);
        public delegate void ActionGetOsnapPointsEventHandler(BaseAction sender, Point gdiLocation, gPoint mouseLocation, ref OsnapPoints points);

        /// <summary>
        /// A mouse event of an action, with the entities found under the cursor by the owner.
        /// </summary>
        public class BaseActionMouseEventArgs : MouseEventArgs
        {
            BaseAction mAction;
            public BaseActionMouseEventArgs(BaseAction action, MouseEventArgs e)
                : base(e != null ? e.Button : MouseButtons.None, e != null ? e.Clicks : 0, e != null ? e.X : 0, e != null ? e.Y : 0, e != null ? e.Delta : 0)
            {
                mAction = action;
            }
            public BaseAction Action { get { return mAction; } }
            /// <summary>The entities under the cursor, filled by the owner of the action.</summary>
            public RenderSelect.RenterSelectObjectArray SelectedEntities { get; set; }
            /// <summary>The figures under the cursor at every level (a figure inside a block reference too), filled by the owner.</summary>
            public RenderSelect.RenterSelectObjectArray InnerEntityTree { get; set; }
            /// <summary>How the pick of SelectedEntities ended.</summary>
            public vdRender.DrawStatus EntityDrawStatus { get; set; }
        }
        #endregion

        #region static settings
        static int mNextId = 0;
        static Keys mPressedKeyCode = Keys.None;
        /// <summary>The modifier keys held down, as the last key or mouse event left them.</summary>
        public static Keys PressedKeyCode { get { return mPressedKeyCode; } set { mPressedKeyCode = value; } }
        public static MouseLogicEnum MouseLogic = MouseLogicEnum.Default;
        public static bool IsTouchScreen { get { return (MouseLogic & MouseLogicEnum.TouchScreen) != 0; } }
        public static bool IsSingleClkActionPoint { get { return (MouseLogic & MouseLogicEnum.SingleClkActionPoint) != 0; } }
        public static AcceptedPointsFlag AcceptedPoints = AcceptedPointsFlag.All;
        /// <summary>When true the message loop of a waiting action is run through the Win32 API.</summary>
        public static bool DoEventsWithWin32API = false;
        public static ModifierKeys ExtensionLockKey = ModifierKeys.Shift;
        public static ModifierKeys OsnapMarksClearKey = ModifierKeys.Control;
        public static uint OsnapCrossMarksCount = 5;
        public static uint OsnapExtensionMarksCount = 5;
        public static uint OsnapTrakingMarksMarksCount = 5;
        /// <summary>Which crossing points the object snaps of the actions add.</summary>
        public static OsnapPoints.OsnapCrossPointsAddenum OsnapCrossPointsAddvalue = OsnapPoints.OsnapCrossPointsAddenum.None;
        #endregion

        #region fields
        int mId;
        object mOwner;
        ActionWrapperRender mRender;
        valueType mValueType = valueType.NONE;
        protected object mUserValue = null;
        protected object mDefaultValue = null;
        protected bool mIsParsed = false;
        protected bool m_Visible = false;
        protected FixPointLocationEnum mFixPointLocation = FixPointLocationEnum.All;
        bool mIsStarted = false;
        bool mIsFinished = false;
        StatusCode mStatus = StatusCode.Cancel;
        gPoint mMouseLocation = new gPoint();
        gPoint mOrthoPoint = new gPoint();
        gPoint mReferencePoint = null;
        Point mGdiMouseLocation = Point.Empty;
        OsnapPoints mOsnapPoints = null;
        OsnapPoint mCurrentOsnap = null;
        OsnapMode mOsnapOverrideMode = OsnapMode.NONE;
        BaseActionMouseEventArgs mMouseArgs = new BaseActionMouseEventArgs(null, null);
        #endregion

        public BaseAction()
        {
            mId = ++mNextId;
        }

        public virtual void Dispose()
        {
            mRender = null;
            mOwner = null;
        }

        #region events
        public event ActionFinish OnFinish;
        public event ActionCancel OnCancel;
        public event ActionStart OnStart;
        /// <summary>Raised when the mouse leaves the render while the action runs.</summary>
        public event ActionMouseEventHandler OnMouseLeave;
        /// <summary>Raised on every mouse move over the render, after MouseLocation is set.</summary>
        public event ActionMouseEventHandler OnMouseMoveEvent;
        /// <summary>The owner gives the matrix from world to the user coordinate system.</summary>
        public event ActionWorldToUserMatrixEventHandler OnWorldToUserMatrix;
        /// <summary>The owner fills the object snaps near the cursor.</summary>
        public event ActionGetOsnapPointsEventHandler OnGetOsnapPoints;
        #endregion

        #region identity and state
        public int Id { get { return mId; } }
        /// <summary>The object that runs the action (a layout or a viewport).</summary>
        public object Owner { get { return mOwner; } set { mOwner = value; } }
        public virtual ActionWrapperRender Render { get { return mRender; } set { mRender = value; } }
        public vdRender GetRender() { return mRender; }
        public valueType ValueTypeProp { get { return mValueType; } set { mValueType = value; } }
        public FixPointLocationEnum FixPointLocation { get { return mFixPointLocation; } set { mFixPointLocation = value; } }
        public bool IsStarted { get { return mIsStarted; } }
        /// <summary>The name the selection and pan actions use for IsStarted.</summary>
        protected bool m_Started { get { return mIsStarted; } }
        public bool IsFinish { get { return mIsFinished; } }
        public StatusCode Status { get { return mStatus; } }
        public bool IsVisible { get { return m_Visible; } }
        public bool IsParsed { get { return mIsParsed; } }
        /// <summary>True when the action ended without a value.</summary>
        public bool Cancelled { get { return mIsFinished && mStatus == StatusCode.Cancel; } }
        /// <summary>The action shows when its control paints.</summary>
        public virtual bool ShowOnPaint { get { return true; } }
        /// <summary>The action draws rubber graphics as the mouse moves.</summary>
        public virtual bool UsesDraw { get { return true; } }
        /// <summary>The keys typed over the drawing also go to the command line (they always reach the running action).</summary>
        public virtual bool SendKeyEvents { get { return true; } }
        /// <summary>The action keeps the focus of its control while it runs.</summary>
        public virtual bool KeepFocus { get { return false; } }
        /// <summary>The action is cancelled when its control loses the focus.</summary>
        public virtual bool CancelOnFocus { get { return false; } }
        /// <summary>The strings the user may type as key words, and the value Enter gives.</summary>
        public string[] AcceptedStringValues { get { return mAcceptedStrings; } }
        string[] mAcceptedStrings = null;
        public void SetAcceptedStringValues(string[] values, object defaultValue)
        {
            mAcceptedStrings = values;
            mDefaultValue = defaultValue;
        }
        /// <summary>The entities the owner found under the cursor at the last mouse event.</summary>
        public RenderSelect.RenterSelectObjectArray SelectedEntities { get { return mMouseArgs.SelectedEntities; } set { mMouseArgs.SelectedEntities = value; } }
        /// <summary>The entity nearest to the cursor of SelectedEntities; null when none.</summary>
        public object SelectedEntity
        {
            get
            {
                RenderSelect.RenterSelectObjectArray sel = SelectedEntities;
                RenderSelect.RenterSelectObject item = sel != null ? sel.GetClosest() : null;
                return item != null ? item.obj : null;
            }
        }
        /// <summary>The length and angle units of the owner, for the numbers the action shows.</summary>
        public void GetUnits(out LUnits lunits, out AUnits aunits)
        {
            lunits = mLUnits != null ? mLUnits : new LUnits();
            aunits = mAUnits != null ? mAUnits : new AUnits();
        }
        public void SetUnits(LUnits lunits, AUnits aunits)
        {
            mLUnits = lunits;
            mAUnits = aunits;
        }
        LUnits mLUnits;
        AUnits mAUnits;
        /// <summary>True for the action that runs while no command runs (the layout's first action).</summary>
        public virtual bool IsStartUpAction { get; set; }
        public bool IsFocused { get; set; }
        /// <summary>While true the owner raises no document events (mouse move, draw) for the action.</summary>
        public bool FreezeEvents { get; set; }
        public virtual bool UserWaiting { get { return false; } }
        public virtual bool WaitingPoint { get { return false; } }
        /// <summary>The coordinate system a point Value is given in.</summary>
        public virtual ValuePointCoordinateSystem ValuePointCS { get { return mValuePointCS; } set { mValuePointCS = value; } }
        ValuePointCoordinateSystem mValuePointCS = ValuePointCoordinateSystem.World;
        public virtual bool HasPointZValue { get { return false; } }
        public virtual bool IsOrthoPointFixed { get; set; }
        public virtual bool IsPolarTrackOn { get; set; }
        public virtual bool SupportOsnaps { get { return (mValueType & (valueType.POINT | valueType.REFPOINT)) != 0 && (mValueType & valueType.OBJECTSELECT) == 0; } }
        public virtual bool ContainsScreenPaints { get { return false; } }
        public bool IsPerspectiveOn
        {
            get { IvdRenderViewProperties view = mRender as IvdRenderViewProperties; return view != null && view.IsPerspectiveModeOn; }
        }
        /// <summary>The value given when the user accepts without input (right click or Enter).</summary>
        public object DefaultValue { get { return mDefaultValue; } set { mDefaultValue = value; } }
        /// <summary>The value the user gave: a point, a number or a string, as ValueTypeProp tells.</summary>
        public virtual object Value
        {
            get
            {
                if (mUserValue != null) return mUserValue;
                if ((mValueType & (valueType.POINT | valueType.REFPOINT)) != 0) return OsnapOrthoMouseLocation;
                return null;
            }
        }
        /// <summary>The last mouse event of the action, with what the owner picked under the cursor.</summary>
        public BaseActionMouseEventArgs MouseArgs { get { return mMouseArgs; } }
        #endregion

        #region points
        public gPoint MouseLocation { get { return mMouseLocation; } set { mMouseLocation = value; } }
        public gPoint OrthoPoint { get { return mOrthoPoint; } set { mOrthoPoint = value; } }
        public virtual gPoint ReferencePoint { get { return mReferencePoint; } set { mReferencePoint = value; } }
        /// <summary>The ortho point, replaced by the object snap under the cursor when there is one.</summary>
        public gPoint OsnapOrthoMouseLocation
        {
            get
            {
                if (HasOsnapPoint) return mCurrentOsnap.GetPosition(OsnapPoint.PointCoordSystem.Default);
                return mOrthoPoint;
            }
        }
        public Point GdiMouseLocation { get { return mGdiMouseLocation; } set { mGdiMouseLocation = value; } }
        public Point GdiMousePos { get { return mGdiMouseLocation; } }
        public Point GdiReferencePoint
        {
            get
            {
                if (mReferencePoint == null || mRender == null) return Point.Empty;
                gPoint p = mRender.World2Pixelmatrix.Transform(mReferencePoint);
                return new Point((int)p.x, (int)p.y);
            }
        }
        /// <summary>The matrix from world to user coordinates, as the owner gives it; the identity without one.</summary>
        public Matrix RaiseOnWorldToUserMatrix()
        {
            Matrix m = new Matrix();
            if (OnWorldToUserMatrix != null) OnWorldToUserMatrix(this, ref m);
            return m;
        }
        /// <summary>The world point under a pixel of the render, on the plane of the view through the world origin.</summary>
        public gPoint PixelToWorld(Point pixel)
        {
            if (mRender == null) return new gPoint(pixel.X, pixel.Y, 0.0);
            gPoint view = mRender.View2PixelMatrix.GetInvertion().Transform(new gPoint(pixel.X, pixel.Y, 0.0));
            return mRender.View2Worldmatrix.Transform(view);
        }
        /// <summary>The square of pick size pixels around the cursor.</summary>
        public Rectangle GetMousePickRectangle()
        {
            int size = (mRender != null && mRender.GlobalProperties != null) ? Math.Max(1, mRender.GlobalProperties.PickSizeScaled) : 10;
            return new Rectangle(mGdiMouseLocation.X - size / 2, mGdiMouseLocation.Y - size / 2, size, size);
        }
        #endregion

        #region object snaps
        public OsnapPoints osnapPoints { get { return mOsnapPoints; } }
        public OsnapPoint CurrentOsnap { get { return mCurrentOsnap; } }
        public bool HasOsnapPoint { get { return mCurrentOsnap != null; } }
        /// <summary>The snap mode of this action; NONE leaves the document's mode in use.</summary>
        public OsnapMode OsnapOverrideMode { get { return mOsnapOverrideMode; } set { mOsnapOverrideMode = value; } }
        /// <summary>An extension snap the user locked; tracking measures from it.</summary>
        public OsnapPoint LockOsnapExtension { get; set; }
        public OsnapPoints TemporaryOsnaps { get; set; } = new OsnapPoints();
        /// <summary>The points the object snaps of the owner track (OsnapTrack), set by the owner; null for none.</summary>
        internal OsnapTrackingList OsnapTracking { get; set; }
        public OsnapPoints ExtensionMarks { get; set; } = new OsnapPoints();
        public gPoint ExtensionReferencePoint { get; set; }
        /// <summary>The direction the cursor is tracked parallel to (vdLayout.FixPolarTrackPoint); negative for none.</summary>
        public double ParalleAngle { get; set; } = -1.0;
        public void SetOsnapPoints(OsnapPoints points, OsnapPoint current)
        {
            mOsnapPoints = points;
            mCurrentOsnap = current;
            if (mCurrentOsnap == null && points != null && points.Count > 0) mCurrentOsnap = points[0];
        }
        public virtual OsnapMode GetOsnapMode()
        {
            if (!SupportOsnaps) return OsnapMode.NONE;
            if (mOsnapOverrideMode == OsnapMode.NONE_OVERRIDE) return OsnapMode.NONE;
            return mOsnapOverrideMode;
        }
        /// <summary>Takes the snap under the cursor as the entity of an apparent intersection; true when the click was used for it.</summary>
        protected virtual bool UpdateApparentEntity()
        {
            return false;
        }
        /// <summary>
        /// For an extension snap on an arc: the angle of the arc end the extension leaves from,
        /// negative when it runs clockwise from the start; sweep and extrusion get the start and
        /// end angles of the extension arc up to pt (the snap point when pt is null).
        /// </summary>
        public static double FixArcOsnapExtension(OsnapPoint osnap, gPoint pt, ref double sweep, ref double extrusion)
        {
            IArcSegment arc = osnap == null ? null : osnap.ObjectSnap as IArcSegment;
            if (arc == null) return 0.0;
            Matrix world2arc = (arc.ECSMatrix.GetInvertion() * osnap.Object2World).GetInvertion();
            gPoint p = world2arc.Transform(pt != null ? pt : osnap.GetPosition(OsnapPoint.PointCoordSystem.Default));
            double a = Globals.GetAngle(arc.Center, p);
            double fromEnd = Globals.FixAngle(a - arc.EndAngle);
            double toStart = Globals.FixAngle(arc.StartAngle - a);
            if (fromEnd <= toStart)
            {
                sweep = arc.EndAngle;
                extrusion = a;
                return arc.EndAngle;
            }
            sweep = a;
            extrusion = arc.StartAngle;
            return -arc.StartAngle;
        }
        #endregion

        #region life
        /// <summary>Makes the action current: called by the owner when the action is added.</summary>
        public virtual void Start()
        {
            mIsStarted = true;
            mIsFinished = false;
            mStatus = StatusCode.Cancel;
            if (OnStart != null) OnStart(this);
            // the graphics of the action are drawn from a position
            OnPositionChanged(OsnapOrthoMouseLocation);
            Show();
        }
        /// <summary>Ends the action: hides its graphics.</summary>
        protected virtual void End()
        {
            Hide();
            mIsStarted = false;
        }
        protected virtual void OnFinishAction() { }
        protected virtual void OnCancelAction() { }
        protected virtual void OnPositionChanged(gPoint newPosition) { }
        public virtual void FinishAction(BaseAction sender)
        {
            if (mIsFinished) return;
            mIsFinished = true;
            mStatus = StatusCode.Success;
            OnFinishAction();
            End();
            if (OnFinish != null) OnFinish(this);
        }
        public virtual void CancelAction(BaseAction sender)
        {
            if (mIsFinished) return;
            mIsFinished = true;
            mStatus = StatusCode.Cancel;
            mUserValue = null;
            OnCancelAction();
            End();
            if (OnCancel != null) OnCancel(this);
        }
        /// <summary>
        /// Reads typed input; true when the action took it. The base takes the string for STRING
        /// actions and a number for numeric and StringParse ones.
        /// </summary>
        public virtual bool Parse(string value, Matrix user2world, LUnits lunits, AUnits aunits)
        {
            if (!mIsStarted || value == null) return false;
            if (value == "" && UserWaiting)
            {
                // Enter: the default value, or an empty string that ends the command asking; it
                // ends the action too (the text actions end on nothing else typed). At a prompt of
                // key words with no default it cancels the action, as a right click does.
                if (mDefaultValue == null && mAcceptedStrings != null) { CancelAction(this); return true; }
                mUserValue = mDefaultValue != null ? mDefaultValue : "";
                mIsParsed = true;
                FinishAction(this);
                return true;
            }
            string keyword = AcceptedKeyword(value);
            if (keyword != null)
            {
                mUserValue = keyword;
                return true;
            }
            if ((mValueType & valueType.STRING) != 0)
            {
                mUserValue = value;
                return true;
            }
            if ((mValueType & (valueType.eReal | valueType.useDouble | valueType.StringParse)) != 0)
            {
                double d;
                if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                {
                    mUserValue = d;
                    return true;
                }
            }
            if ((mValueType & valueType.eInteger) != 0)
            {
                int i;
                if (int.TryParse(value, out i))
                {
                    mUserValue = i;
                    return true;
                }
            }
            return false;
        }
        /// <summary>Reads value as a key word of AcceptedStringValues or, with an empty value, as the default value; false for other input.</summary>
        public bool ParseAcceptedValues(string value, out object result)
        {
            result = null;
            if (value == null) return false;
            if (value.Trim() == "" && mDefaultValue != null) result = mDefaultValue;
            else result = AcceptedKeyword(value);
            return result != null;
        }

        /// <summary>The key word value names ("Keyword;alias;alias" in AcceptedStringValues), null when it names none.</summary>
        public string AcceptedKeyword(string value)
        {
            if (mAcceptedStrings == null || string.IsNullOrEmpty(value)) return null;
            foreach (string entry in mAcceptedStrings)
            {
                if (string.IsNullOrEmpty(entry)) continue;
                string[] names = entry.Split(';');
                foreach (string name in names)
                    if (string.Compare(name.Trim(), value.Trim(), StringComparison.OrdinalIgnoreCase) == 0) return names[0].Trim();
            }
            return null;
        }
        #endregion

        #region mouse and keys
        public bool ContainsMouse(MouseEventArgs e)
        {
            if (mRender == null) return false;
            return mRender.Contains(new Point(e.X, e.Y));
        }
        public virtual void MouseDown(MouseEventArgs e)
        {
            mMouseArgs = new BaseActionMouseEventArgs(this, e);
            PressedKeyCode = Control.ModifierKeys;
        }
        public virtual void MouseUp(MouseEventArgs e)
        {
            mMouseArgs = new BaseActionMouseEventArgs(this, e);
            PressedKeyCode = Control.ModifierKeys;
        }
        public virtual void MouseDoubleClick(MouseEventArgs e)
        {
            mMouseArgs = new BaseActionMouseEventArgs(this, e);
        }
        public virtual void MouseWheel(MouseEventArgs e)
        {
            mMouseArgs = new BaseActionMouseEventArgs(this, e);
        }
        /// <summary>Moves the cursor to the world point under the mouse.</summary>
        public virtual void MouseMove(MouseEventArgs e)
        {
            gPoint p = PixelToWorld(new Point(e.X, e.Y));
            MouseMove(e, p, new gPoint(p));
        }
        /// <summary>Moves the cursor to cursorpos, with orthoPoint the point ortho or polar tracking fixed.</summary>
        public virtual void MouseMove(MouseEventArgs e, gPoint cursorpos, gPoint orthoPoint)
        {
            if (!mIsStarted) return;
            // the owner gives the event with the entities under the cursor filled
            mMouseArgs = e as BaseActionMouseEventArgs ?? new BaseActionMouseEventArgs(this, e);
            Hide();
            if (e != null) mGdiMouseLocation = new Point(e.X, e.Y);
            mMouseLocation = new gPoint(cursorpos);
            mOrthoPoint = new gPoint(orthoPoint != null ? orthoPoint : cursorpos);
            if (OnGetOsnapPoints != null && SupportOsnaps)
            {
                OsnapPoints pts = null;
                OnGetOsnapPoints(this, mGdiMouseLocation, mMouseLocation, ref pts);
                SetOsnapPoints(pts, null);
                // a point tracked from the snaps the cursor passed takes the place of the snap
                if (OsnapTracking != null)
                {
                    OsnapTracking.UpdateActionOsnap(this);
                    if (OsnapTracking.ActiveOsnap != null) mCurrentOsnap = OsnapTracking.ActiveOsnap;
                }
            }
            if (OnMouseMoveEvent != null) OnMouseMoveEvent(mMouseArgs);
            OnPositionChanged(OsnapOrthoMouseLocation);
            Show();
        }
        public virtual void MouseLeave()
        {
            Hide();
            if (OnMouseLeave != null) OnMouseLeave(mMouseArgs);
        }
        public virtual void MouseEnter()
        {
        }
        public virtual void MouseClick(MouseEventArgs e)
        {
            mMouseArgs = new BaseActionMouseEventArgs(this, e);
        }
        public virtual void GotFocus()
        {
        }
        public virtual void LostFocus()
        {
        }
        /// <summary>The control of the action changed size.</summary>
        public virtual void Resize()
        {
        }
        /// <summary>A window message reached the action while it waits.</summary>
        public virtual void WndProc(MiviTro.WinMessages.MessageManager.MSG m)
        {
        }
        /// <summary>The action became the current one of its owner again; false refuses.</summary>
        public virtual bool Activated()
        {
            IsFocused = true;
            return true;
        }
        /// <summary>Another action is put over this one; false refuses.</summary>
        public virtual bool DeActivated()
        {
            Hide();
            IsFocused = false;
            return true;
        }
        /// <summary>False when newAction may not be put over this one.</summary>
        public virtual bool AllowDeactivateFromAction(BaseAction newAction)
        {
            return true;
        }
        public virtual void KeyDown(KeyEventArgs e)
        {
            PressedKeyCode = e.Modifiers;
        }
        public virtual void KeyUp(KeyEventArgs e)
        {
            PressedKeyCode = e.Modifiers;
        }
        public virtual void KeyPress(KeyPressEventArgs e)
        {
        }
        /// <summary>Called while the owner waits for the user and no message came.</summary>
        public virtual void OnIdle()
        {
        }
        /// <summary>Sets the cursor of the control the action runs on.</summary>
        public void ShowCursor(Cursor cursor)
        {
            if (mRender == null || mRender.control == null || cursor == null) return;
            mRender.control.Cursor = cursor;
        }
        #endregion

        #region drawing
        /// <summary>Draws the graphics of the action onto its render.</summary>
        public void Draw()
        {
            Draw(false);
        }
        /// <summary>Hides the graphics of the action when hide, else draws them onto its render; false when nothing was drawn.</summary>
        public virtual bool Draw(bool hide)
        {
            // the document's OnActionDraw may draw instead of the action
            MiviTro.Professional.vdObjects.vdDocument doc = OwnerDocument;
            if (doc != null && doc.RaiseOnActionDraw(this, hide)) return false;
            if (hide) { Hide(); return true; }
            if (mRender == null || !mIsStarted) return false;
            mRender.StartDraw(true);
            if (!mRender.Started) return false;
            PureDraw();
            mRender.EndDraw();
            // the frame (the drawing with the action over it) goes to the control
            mRender.Refresh();
            m_Visible = true;
            return true;
        }
        public virtual void Show()
        {
            if (!m_Visible) Draw();
        }
        public virtual void Hide()
        {
            if (!m_Visible) return;
            m_Visible = false;
            if (mRender != null) mRender.Hide();
        }
        /// <summary>Draws the cursor, the pick box and the object snap; actions add their rubber graphics.</summary>
        protected virtual void PureDraw()
        {
            DrawAxis();
            DrawPick();
            if (HasOsnapPoint) PureDrawOsnaps(mCurrentOsnap, mRender);
            if (OsnapTracking != null && SupportOsnaps)
            {
                OsnapTracking.DrawAllSelectedCross(mRender);
                OsnapTracking.DrawOsnap(mCurrentOsnap, this);
            }
            if (IsPolarTrackOn && mReferencePoint != null) DrawPolarTrackToolTip();
        }
        /// <summary>The document of the owner of the action (null for none).</summary>
        MiviTro.Professional.vdObjects.vdDocument OwnerDocument
        {
            get { IHasDocument owner = mOwner as IHasDocument; return owner == null ? null : owner.DocProperties as MiviTro.Professional.vdObjects.vdDocument; }
        }
        /// <summary>The distance and angle of the tracked cursor from the reference point in the tooltip of the document's PolarTrackDispProps; its OnPolarTrackToolTip may change the text or cancel it.</summary>
        void DrawPolarTrackToolTip()
        {
            IDocumentProperties doc = OwnerDocument;
            if (doc == null) return;
            Matrix w2u = RaiseOnWorldToUserMatrix();
            gPoint from = w2u.Transform(mReferencePoint), to = w2u.Transform(OrthoPoint);
            LUnits lu;
            AUnits au;
            GetUnits(out lu, out au);
            string text = lu.FormatLength(from.Distance2D(to)) + " < " + au.FormatAngle(Globals.GetAngle(from, to));
            bool cancel = false;
            doc.RaisePolaTrackToolTip(mReferencePoint, OrthoPoint, ref text, ref cancel);
            if (!cancel) doc.PolarTrackDispProps.Draw(mRender, mGdiMouseLocation, text);
        }
        /// <summary>Paints on the screen image of the render, under every action.</summary>
        public virtual void ScreenPaint(ActionWrapperRender render)
        {
        }
        /// <summary>The cross of the cursor.</summary>
        public virtual void DrawAxis()
        {
            if (mRender == null) return;
            DrawGdiCross(mGdiMouseLocation, 20);
        }
        /// <summary>The pick box around the cursor, for actions that pick objects.</summary>
        public virtual void DrawPick()
        {
            if (mRender == null || (mValueType & valueType.OBJECTSELECT) == 0) return;
            Rectangle r = GetMousePickRectangle();
            mRender.DrawGdiBox(new Point(r.X + r.Width / 2, r.Y + r.Height / 2), r.Width);
        }
        /// <summary>A small cross at a world point.</summary>
        public virtual void DrawCross(gPoint pt)
        {
            if (mRender == null || pt == null) return;
            gPoint p = mRender.World2Pixelmatrix.Transform(pt);
            DrawGdiCross(new Point((int)p.x, (int)p.y), 6);
        }
        void DrawGdiCross(Point center, int size)
        {
            mRender.PixelLineDraw(new gPoint(center.X - size, center.Y), new gPoint(center.X + size, center.Y));
            mRender.PixelLineDraw(new gPoint(center.X, center.Y - size), new gPoint(center.X, center.Y + size));
        }
        /// <summary>The mark of an object snap: a box around its point.</summary>
        public virtual void PureDrawOsnaps(OsnapPoint osnap, vdRender render)
        {
            MiviTro.Professional.vdObjects.vdDocument doc = OwnerDocument;
            if (osnap == null || render == null || (doc != null && doc.RaiseOnActionDrawOsnap(osnap.Mode, render))) return;
            gPoint p = render.World2Pixelmatrix.Transform(osnap.GetPosition(OsnapPoint.PointCoordSystem.Default));
            render.DrawGdiBox(new Point((int)p.x, (int)p.y), 10);
        }
        #endregion
    }
}

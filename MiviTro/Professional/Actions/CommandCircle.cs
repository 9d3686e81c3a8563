/*
 * Runs an interactive circle command as a chain of user-input actions. The base class queues each
 * action on a layout and, whenever one finishes, advances a step counter and hands control to the
 * subclass, which either queues the next prompt or ends the command. CommandCircle accepts a
 * center and radius, two diameter end points ("2p"), or three points on the circle ("3p"). On
 * success it builds the circle in user coordinates, moves it to world coordinates, adds it to the
 * action layout and draws it. Finished resets the shared state, so the same instance can be run
 * again.
 */
namespace MiviTro.Professional.Actions
{
    using MiviTro.Actions;
    using MiviTro.Geometry;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Professional.vdPrimaries;
    using MiviTro.Professional.CommandActions;
    using MiviTro.Professional.vdFigures;

    abstract class ActionGroupCommand
    {
        /// <summary>
        /// Zero means idle; Run sets it to 1 and each finished, non-cancelled action increments it,
        /// so it serves as both a busy flag and the step number.
        /// </summary>
        protected uint CurrentId;
        protected vdLayout Layout;

        #region abstracts
        protected abstract void Init(object[] parameters);
        protected abstract void ReleaseFields();
        protected abstract void Successed();
        protected abstract void OnCanceled();
        protected abstract void OnStateChanged(BaseAction theAction);
        protected abstract string CommandName();
        #endregion

        protected vdDocument Document
        {
            get
            {
                return Layout.Document;
            }
        }

        public void Run(vdLayout layout, object[] parameters)
        {
            // A second Run while the command is active only reports start and then error, leaving
            // the running command untouched.
            if (CurrentId != 0)
            {
                if (Document != null)
                {
                    Document.RaiseActionStart(this.CommandName());
                    Document.RaiseActionError(this.CommandName());
                }

                return;
            }
            else
            {
                CurrentId = 1;
                // Layout must be assigned before Init and the start event because Document reads
                // through Layout.
                Layout = layout;
                Init(parameters);
                Document.RaiseActionStart(this.CommandName());

                // The first step is called with a null action; subclasses must handle CurrentId ==
                // 1 without reading theAction.
                TryOnStateChanged(null);
            }
        }
        /// <summary>
        /// Configures the action, shows the prompt, queues it and routes both finish and cancel to
        /// one handler. A non-null parsedvalue is fed to the action as if typed; the handlers are
        /// attached first, so they are in place if parsing completes the action.
        /// </summary>
        protected void ActionAdd(BaseAction action, BaseAction.valueType valueTypeProp, gPoint referencepoint, ValuePointCoordinateSystem valuePointCS, string prompt, string[] acceptedStrings, object defaultvalue, string parsedvalue)
        {
            action.ValueTypeProp = valueTypeProp;
            if (referencepoint != null)
                action.ReferencePoint = referencepoint;
            action.ValuePointCS = valuePointCS;
            action.SetAcceptedStringValues(acceptedStrings, defaultvalue);
            Document.Prompt(prompt);
            Layout.ActionAdd(action);
            action.OnFinish += new BaseAction.ActionFinish(action_StateChanged);
            action.OnCancel += new BaseAction.ActionCancel(action_StateChanged);
            if (parsedvalue != null)
                action.Parse(parsedvalue, Document.User2WorldMatrix, Document.lunits, Document.aunits);
        }

        /// <summary>
        /// Any exception from a step ends the command through Finished(null), which counts as a
        /// cancel.
        /// </summary>
        private void TryOnStateChanged(BaseAction action)
        {
            try
            {
                OnStateChanged(action);
            }
            catch
            {
                Finished(null);
            }
        }
        /// <summary>
        /// The handler detaches itself from both events so that a finished action cannot call back
        /// twice. A cancel ends the command; otherwise the step advances.
        /// </summary>
        private void action_StateChanged(BaseAction action)
        {
            Document.Prompt(null);
            action.OnFinish -= new BaseAction.ActionFinish(action_StateChanged);
            action.OnCancel -= new BaseAction.ActionCancel(action_StateChanged);
            if (action.Cancelled)
            {
                Finished(action);
                return;
            }
            CurrentId++;
            TryOnStateChanged(action);
        }
        /// <summary>
        /// Reports either a cancel (error event plus OnCanceled) or success, and then clears the
        /// step, the layout and the subclass fields in that order, so Successed still sees the
        /// collected values.
        /// </summary>
        protected void Finished(BaseAction theAction)
        {
            if (IsActionCanceled(theAction))
            {
                Document.RaiseActionError(this.CommandName());
                OnCanceled();
            }
            else
                Successed();

            CurrentId = 0;
            Layout = null;
            ReleaseFields();
        }
        protected virtual bool IsActionCanceled(BaseAction theAction)
        {
            return theAction == null || theAction.Cancelled;
        }

        /// <summary>
        /// Null or "user" (case-insensitive) means the value must be asked for; any other value is
        /// passed to the action as preset text.
        /// </summary>
        protected static bool IsObjectUser(object obj)
        {
            return
                obj == null ||
                obj is string && string.Compare((string)obj, "user", true) == 0;
        }
    }

    class CommandCircle : ActionGroupCommand
    {
        /// <summary>
        /// Holds the preset value, then either a "2p"/"3p" keyword or the chosen point, and finally
        /// the center used by Successed.
        /// </summary>
        object CenterPoint;
        /// <summary>
        /// Holds the preset value, which may be a gPoints for the 2p/3p modes, and finally the
        /// radius.
        /// </summary>
        object Radius;

        /// <summary>
        /// Remembers the "2p" or "3p" keyword so later steps know which path they are on.
        /// </summary>
        string lastActionId = "";

        gPoint p1;
        gPoint p2;

        Vector extrusion = new Vector();

        protected override void ReleaseFields()
        {
            CenterPoint = null;
            Radius = null;

            lastActionId = "";
            p1 = null;
            p2 = null;

            extrusion = new Vector();
        }

        protected override string CommandName()
        {
            return "CmdCircle";
        }
        protected override void Init(object[] parameters)
        {
            CenterPoint = parameters[0];
            Radius = parameters[1];
        }
        protected override void OnCanceled()
        {
        }
        protected override void Successed()
        {
            // (double)Radius unboxes, so every success path must leave a boxed double in Radius.
            vdCircle _circle = new vdCircle(Document, CenterPoint as gPoint, (double)Radius);

            _circle.ExtrusionVector = this.extrusion;
            _circle.Transformby(Document.User2WorldMatrix);

            Document.ActionLayout.Entities.AddItem(_circle);
            Document.ActionDrawFigure(_circle);

            Document.RaiseActionEnd(this.CommandName());
        }

        protected override void OnStateChanged(BaseAction theAction)
        {
            if (CurrentId == 1)
            {
                string CenterPointStr = null;

                if (!IsObjectUser(CenterPoint))
                    CenterPointStr = CenterPoint.ToString();

                // Asks for the center or one of the two keywords; a preset center is parsed
                // straight into the action.
                ActionAdd(new ActionGetPoint(), BaseAction.valueType.point, null, ValuePointCoordinateSystem.ucs, "CenterPoint or [2p,3p]:", new string[] { "2p;2", "3p;3" }, null, CenterPointStr);
            }
            else if (CurrentId == 2)
            {
                CenterPoint = theAction.Value;
                if (CenterPoint is string && string.Compare((string)CenterPoint, "2p", true) == 0 || CenterPoint is string && string.Compare((string)CenterPoint, "3p", true) == 0)
                {
                    // When the preset radius is a gPoints, the circle is computed from those
                    // points with no further prompts.
                    if (Radius is gPoints)
                    {
                        gPoints points = Radius as gPoints;
                        if (CenterPoint is string && string.Compare((string)CenterPoint, "2p", true) == 0)
                        {
                            // Example: points (0,0,0) and (4,0,0) give center (2,0,0) and radius
                            // 2.
                            CenterPoint = gPoint.MidPoint(points[0], points[1]);
                            Radius = gPoint.Distance3D(points[0], points[1]) / 2; 
                        }
                        else
                        {
                            // The plane normal of the three points becomes the extrusion, and a
                            // default Vector is used if it cannot be computed. The points are
                            // moved into that plane's coordinates, the center is found there, and
                            // it is mapped back with the inverse matrix.
                            if (!Vector.CalculateNormal3P(points[0], points[1], points[2], out extrusion))
                                extrusion = new Vector();

                            Matrix mtrx = new Matrix();
                            mtrx.ApplyWCS2ECS(extrusion);
                            CenterPoint = mtrx.GetInvertion().Transform(Globals.getCircleCenFrom3Pts(mtrx.Transform(points[0]), mtrx.Transform(points[1]), mtrx.Transform(points[2])));
                            // The radius is the distance from the center to the first point.
                            Radius = gPoint.Distance3D(CenterPoint as gPoint, points[0]);
                        }
                        Finished(theAction);
                    }
                    else
                    {
                        // Without preset points, each point is asked for in turn.
                        lastActionId = CenterPoint.ToString();
                        ActionAdd(new ActionGetPoint(), BaseAction.valueType.point, null, ValuePointCoordinateSystem.ucs, "Point 1:", null, null, null);
                    }
                }
                else if(CenterPoint is gPoint)
                {
                    string rad = null;

                    if (!IsObjectUser(Radius))
                        rad = Radius.ToString();
                    
                    // Asks for the radius as a point or distance measured from the center, with
                    // any preset radius parsed as text.
                    ActionAdd(new ActionCircle(CenterPoint as gPoint, this.Layout), BaseAction.valueType.point_dist, CenterPoint as gPoint, ValuePointCoordinateSystem.ucs, "Radius:", null, null, rad);
                }
                    

            }
            else if (CurrentId == 3)
            {
                if (string.Compare(lastActionId, "2p", true) == 0)
                {
                    p1 = theAction.Value as gPoint;

                    ActionAdd(new ActionCircle2p(p1, this.Layout), BaseAction.valueType.point, p1, ValuePointCoordinateSystem.ucs, "Point 2:", null, null, null);
                }
                else if (string.Compare(lastActionId, "3p", true) == 0)
                {
                    p1 = theAction.Value as gPoint;

                    ActionAdd(new ActionGetPoint(), BaseAction.valueType.point, null, ValuePointCoordinateSystem.ucs, "Point 2:", null, null, null);
                }
                else
                {
                    // On the center/radius path, step 3 ends the command with the entered radius.
                    Radius = theAction.Value;
                    Finished(theAction);
                }
                
            }
            else if (CurrentId == 4)
            {
                if (string.Compare(lastActionId, "3p", true) == 0)
                {
                    p2 = theAction.Value as gPoint;

                    // The third point is previewed against the first two points.
                    ActionAdd(new ActionCircle3p(p1, p2, this.Layout), BaseAction.valueType.point, p1, ValuePointCoordinateSystem.ucs, "Point 3:", null, null, null);
                }
                else
                {
                    // On the 2p path, the circle previewed by the step-3 action supplies the
                    // center and radius.
                    CenterPoint = ((vdCircle)((ActionEntity)theAction).Entity).Center;
                    Radius = ((vdCircle)((ActionEntity)theAction).Entity).Radius;
                    Finished(theAction);
                }
            }
            else
            {
                // Only the 3p path reaches step 5; its previewed circle also supplies the
                // extrusion, since three points can lie in a tilted plane.
                CenterPoint = ((vdCircle)((ActionEntity)theAction).Entity).Center;
                Radius = ((vdCircle)((ActionEntity)theAction).Entity).Radius;
                extrusion = ((vdCircle)((ActionEntity)theAction).Entity).ExtrusionVector;
                Finished(theAction);
            }
        }
    }
}

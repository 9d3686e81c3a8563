using System;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.ActionUtility
{
    /// <summary>
    /// Asks the user of a layout for values: each getUser method runs an action on the layout
    /// and waits until it ends. The key words and the default value set with
    /// SetAcceptedStringValues go to the next action only.
    /// </summary>
    public partial class Utility
    {
        vdLayout mLayout;
        /// <summary>The key words the next action accepts ("Keyword;alias;alias" each).</summary>
        public string[] mUserStrings;
        /// <summary>The value the next action gives when the user accepts without input.</summary>
        public object mDefaultValue;

        public Utility(vdLayout layout)
        {
            mLayout = layout;
        }

        public vdLayout Layout { get { return mLayout; } }

        gPoint ToWorld(gPoint user)
        {
            return mLayout.Document != null ? mLayout.Document.User2WorldMatrix.Transform(user) : new gPoint(user);
        }

        public void SetAcceptedStringValues(string[] values, object defaultValue)
        {
            mUserStrings = values;
            mDefaultValue = defaultValue;
        }

        // The actions are made beside their classes (UtilityActions*.cs), each group in its own
        // file, so an action class that is left out of the build leaves only its group out.
        partial void NewAction(string kind, ref BaseAction action);
        partial void NewValueAction(string kind, ref BaseAction action);
        partial void NewSelectAction(string kind, ref BaseAction action);
        partial void NewPanAction(string kind, ref BaseAction action);

        /// <summary>A new action of kind; reference is in user coordinates (world when referenceIsWorld).</summary>
        BaseAction Make(string kind, gPoint reference, bool referenceIsWorld = false)
        {
            BaseAction action = null;
            NewAction(kind, ref action);
            if (action == null) NewValueAction(kind, ref action);
            if (action == null) NewSelectAction(kind, ref action);
            if (action == null) NewPanAction(kind, ref action);
            if (action != null && reference != null)
                action.ReferencePoint = (referenceIsWorld || mLayout.Document == null) ? new gPoint(reference) : mLayout.Document.User2WorldMatrix.Transform(reference);
            return action;
        }

        /// <summary>Runs action on the layout until it ends; its value comes back in value.</summary>
        public StatusCode Run(BaseAction action, out object value)
        {
            value = null;
            string[] strings = mUserStrings;
            object def = mDefaultValue;
            mUserStrings = null;
            mDefaultValue = null;
            if (action == null || mLayout == null) return StatusCode.Cancel;
            if (strings != null || def != null) action.SetAcceptedStringValues(strings, def);
            mLayout.ActionAdd(action);
            StatusCode code = mLayout.ActionWaitToFinish(action);
            if (code == StatusCode.Success) value = action.Value;
            // the point the user gave (world; a key word or Enter gives none) is the document's LastPoint, as the offset reads its side
            if (code == StatusCode.Success && !(value is string) && mLayout.Document != null && (action.ValueTypeProp & (BaseAction.valueType.POINT | BaseAction.valueType.REFPOINT)) != 0)
                mLayout.Document.LastPoint = action.OsnapOrthoMouseLocation;
            return code;
        }

        object RunValue(BaseAction action)
        {
            object value;
            Run(action, out value);
            return value;
        }

        /// <summary>Runs a user made action and returns its value; null when it was cancelled.</summary>
        public object getUserActionEntity(BaseAction action)
        {
            return RunValue(action);
        }

        /// <summary>A point (user coordinates), a key word, or null when cancelled or for Enter alone.</summary>
        public object getUserPoint()
        {
            object value = RunValue(Make("point", null));
            return "".Equals(value) ? null : value;
        }

        public StatusCode getUserPoint(out gPoint point)
        {
            object value;
            StatusCode code = Run(Make("point", null), out value);
            point = value as gPoint;
            // Enter alone gives no point: the user ends the input, as the commands read a code other than Success
            return code == StatusCode.Success && "".Equals(value) ? StatusCode.exit : code;
        }

        /// <summary>A point in view coordinates.</summary>
        public StatusCode getUserPointDCS(out gPoint point)
        {
            object value;
            StatusCode code = Run(Make("pointDCS", null), out value);
            point = value as gPoint;
            return code == StatusCode.Success && "".Equals(value) ? StatusCode.exit : code;
        }

        /// <summary>A point picked with a rubber line from reference (user coordinates).</summary>
        public object getUserRefPoint(gPoint reference)
        {
            return RunValue(Make("refpoint", reference));
        }

        public StatusCode getUserRefPoint(gPoint reference, out gPoint point)
        {
            object value;
            StatusCode code = Run(Make("refpoint", reference), out value);
            point = value as gPoint;
            return code == StatusCode.Success && "".Equals(value) ? StatusCode.exit : code;
        }

        /// <summary>A distance: from reference to a picked point, typed, or between two picked points (or typed at the first) when reference is null; null when cancelled or for Enter alone.</summary>
        public object getUserDist(gPoint reference)
        {
            if (reference == null)
            {
                BaseAction point = Make("point", null);
                point.ValueTypeProp |= BaseAction.valueType.DISTANCE;
                object first = RunValue(point);
                reference = first as gPoint;
                if (reference == null) return "".Equals(first) ? null : first;
            }
            object value = RunValue(Make("distance", reference));
            return "".Equals(value) ? null : value;
        }

        /// <summary>An angle: of the line from reference to a picked point, typed, or between two picked points (or typed at the first) when reference is null; null when cancelled or for Enter alone.</summary>
        public object getUserAngle(gPoint reference)
        {
            if (reference == null)
            {
                BaseAction point = Make("point", null);
                point.ValueTypeProp |= BaseAction.valueType.ANGLE;
                object first = RunValue(point);
                reference = first as gPoint;
                if (reference == null) return "".Equals(first) ? null : first;
            }
            object value = RunValue(Make("angle", reference));
            return "".Equals(value) ? null : value;
        }

        /// <summary>The width and height of a rectangle from corner, as a Vector (snap angle, width, height).</summary>
        public object getUserRect(gPoint corner)
        {
            return RunValue(Make("rect", corner));
        }

        /// <summary>A rectangle in view coordinates, from corner (view) or from two picked corners.</summary>
        public StatusCode getUserRectViewCS(gPoint corner, out Box box)
        {
            box = null;
            if (corner == null)
            {
                gPoint p;
                StatusCode c1 = getUserPointDCS(out p);
                if (c1 != StatusCode.Success || p == null) return c1 == StatusCode.Success ? StatusCode.Cancel : c1;
                corner = p;
            }
            object value;
            gPoint world = mLayout.ActiveActionRender.View2Worldmatrix.Transform(corner);
            StatusCode code = Run(Make("rectDCS", world, true), out value);
            gPoint other = value as gPoint;
            if (code == StatusCode.Success && other != null) box = new Box(corner, other);
            return code;
        }

        /// <summary>The points of a polygon (closed) or fence in view coordinates, picked until Enter.</summary>
        public gPoints getUserPerigramViewCS(bool close, bool crossing)
        {
            gPoints world = new gPoints();
            gPoint p;
            if (getUserPoint(out p) == StatusCode.Success && p != null)
            {
                world.Add(ToWorld(p));
                while (true)
                {
                    BaseAction a = null;
                    NewFenceAction(world, close, crossing, ref a);
                    if (a == null) a = Make("refpoint", world[world.Count - 1]);
                    if (a == null) break;
                    object value;
                    if (Run(a, out value) != StatusCode.Success) break;
                    gPoint next = value as gPoint;
                    if (next == null) break;
                    world.Add(next);
                }
            }
            gPoints view = new gPoints();
            Matrix w2v = mLayout.ActiveActionRender.CurrentMatrix;
            foreach (gPoint w in world) view.Add(w2v.Transform(w));
            return view;
        }

        partial void NewFenceAction(gPoints worldPoints, bool close, bool crossing, ref BaseAction action);

        /// <summary>The string typed; null when cancelled or for Enter alone (an empty line).</summary>
        public string getUserString()
        {
            string value = RunValue(Make("string", null)) as string;
            return value == "" ? null : value;
        }

        public StatusCode getUserInt(out int value)
        {
            object v;
            StatusCode code = Run(Make("int", null), out v);
            value = v is int ? (int)v : 0;
            // Enter alone gives no number: the user ends the input, as the line command reads it
            return code == StatusCode.Success && "".Equals(v) ? StatusCode.exit : code;
        }

        public StatusCode getUserDouble(out double value)
        {
            object v;
            StatusCode code = Run(Make("real", null), out v);
            value = v is double ? (double)v : 0.0;
            return code == StatusCode.Success && "".Equals(v) ? StatusCode.exit : code;
        }

        public Keys getUserKeyValue()
        {
            object v = RunValue(Make("key", null));
            return v is Keys ? (Keys)v : Keys.None;
        }

        /// <summary>An entity picked with the mouse and the point it was picked at (user coordinates).</summary>
        public StatusCode getUserEntity(out vdFigure figure, out gPoint point)
        {
            return getUserEntity(out figure, out point, vdDocument.LockLayerMethodEnum.Default);
        }

        public StatusCode getUserEntityIgnoreLockLayers(out vdFigure figure, out gPoint point)
        {
            return getUserEntity(out figure, out point, vdDocument.LockLayerMethodEnum.EnableAll);
        }

        public StatusCode getUserEntity(out vdFigure figure, out gPoint point, vdDocument.LockLayerMethodEnum lockLayerMethod)
        {
            figure = null;
            point = null;
            BaseAction a = Make("entity", null);
            object value;
            StatusCode code = Run(a, out value);
            if (code != StatusCode.Success) return code;
            point = value as gPoint;
            if (point == null) return code;
            figure = mLayout.GetEntityFromPoint(a.GdiMouseLocation, mLayout.PickSizePixels, false, lockLayerMethod);
            return code;
        }

        /// <summary>
        /// Entities the user selects (picks, windows, key words; see ActionSelectEntities), added
        /// to selection (a new one when null); null when cancelled.
        /// </summary>
        public vdSelection getUserSelection(vdSelection selection, bool removeFirst)
        {
            object value;
            if (Run(Make("select", null), out value) != StatusCode.Success) return null;
            vdSelection picked = value as vdSelection;
            if (picked == null) return null;
            if (selection == null) return picked;
            selection.AddRange(picked, vdSelection.AddItemCheck.Nochecking);
            return selection;
        }

        /// <summary>
        /// An entity picked with one click, or a key word: returns the key word ("" for a pick or
        /// no value); the point comes in user coordinates.
        /// </summary>
        public string getUserEntityWithStringValuesOneClick(out vdFigure figure, out gPoint point, vdDocument.LockLayerMethodEnum lockLayerMethod, bool oneClick)
        {
            figure = null;
            point = null;
            BaseAction a = Make("entity", null);
            object value;
            if (Run(a, out value) != StatusCode.Success) return "";
            string keyword = value as string;
            if (keyword != null) return keyword;
            point = value as gPoint;
            if (point == null) return "";
            figure = mLayout.GetEntityFromPoint(a.GdiMouseLocation, mLayout.PickSizePixels, false, lockLayerMethod);
            return "";
        }

        partial void NewLassoAction(bool crossing, ref BaseAction action, ref gPoints viewPoints);

        /// <summary>
        /// A lasso the user drags from a picked point: the entities it takes (crossing or window)
        /// go to a new selection; the lasso points come back in world coordinates.
        /// </summary>
        public StatusCode getUserStartLassoSelection(bool crossing, gPoint start, out vdSelection selection, out gPoints worldPoints)
        {
            selection = null;
            worldPoints = new gPoints();
            if (start == null)
            {
                StatusCode c = getUserPoint(out start);
                if (c != StatusCode.Success || start == null) return c == StatusCode.Success ? StatusCode.Cancel : c;
            }
            BaseAction a = null;
            gPoints lasso = null;
            NewLassoAction(crossing, ref a, ref lasso);
            if (a == null) return StatusCode.Cancel;
            a.ReferencePoint = ToWorld(start);
            object value;
            StatusCode code = Run(a, out value);
            if (code != StatusCode.Success || lasso == null || lasso.Count < 3) return code == StatusCode.Success ? StatusCode.Cancel : code;
            selection = new vdSelection();
            if (mLayout.Document != null) selection.SetUnRegisterDocument(mLayout.Document);
            selection.Select(crossing ? MiviTro.Render.RenderSelect.SelectingMode.CROSSINGWINDOW : MiviTro.Render.RenderSelect.SelectingMode.WINDOW, lasso);
            Matrix v2w = mLayout.ActiveActionRender.View2Worldmatrix;
            foreach (gPoint p in lasso) worldPoints.Add(v2w.Transform(p));
            return code;
        }

        /// <summary>
        /// A window (dragged right) or crossing (dragged left) rectangle from a pixel of the
        /// control: its entities go to a new selection. Running when the user gave one.
        /// </summary>
        public StatusCode getUserStartWindowSelection(System.Drawing.Point pixel, out vdSelection selection)
        {
            selection = null;
            gPoint corner = mLayout.ActiveActionRender.View2PixelMatrix.GetInvertion().Transform(new gPoint(pixel.X, pixel.Y, 0.0));
            Box box;
            StatusCode code = getUserRectViewCS(corner, out box);
            if (code != StatusCode.Success || box == null) return code == StatusCode.Success ? StatusCode.Cancel : code;
            selection = new vdSelection();
            if (mLayout.Document != null) selection.SetUnRegisterDocument(mLayout.Document);
            gPoints area = new gPoints();
            area.AddRange(box);
            gPoint other = box.Min.Equals(corner) ? box.Max : box.Min;
            selection.Select(other.x < corner.x ? MiviTro.Render.RenderSelect.SelectingMode.CROSSINGWINDOW : MiviTro.Render.RenderSelect.SelectingMode.WINDOW, area);
            return StatusCode.Running;
        }

        /// <summary>Pans the view with the mouse until Enter or Escape.</summary>
        public StatusCode getUserPan()
        {
            object value;
            return Run(Make("pan", null), out value);
        }

        /// <summary>Turns the view with a drag of the left button until Escape.</summary>
        public StatusCode getUserDynamicRot()
        {
            return getUserDynamicRotEx(false);
        }

        /// <summary>As getUserDynamicRot; with continuous_orbit the view keeps turning by the last move while no button is down.</summary>
        public StatusCode getUserDynamicRotEx(bool continuous_orbit)
        {
            object value;
            return Run(new ActionUserDynamicRot(mLayout, continuous_orbit, MouseButtons.Left), out value);
        }

        partial void NewWalkThroughAction(double step, ref BaseAction action);

        /// <summary>Walks through the drawing with the arrow keys; step is the move of one key (negative: a fraction of the view).</summary>
        public StatusCode getUserWalkThrough(double step)
        {
            BaseAction a = null;
            NewWalkThroughAction(step, ref a);
            object value;
            return Run(a, out value);
        }

        public vdSelection getUserSelection()
        {
            return getUserSelection(null, true);
        }
    }
}

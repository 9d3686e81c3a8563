/*
 * Turns a kind string into the point-picking action to run, covering plain, reference-distance,
 * reference-angle, rectangle and entity picks, plus lasso and fence actions, each partial method
 * filling the ref action it is given.
 */
using MiviTro.Actions;
using MiviTro.Geometry;

namespace MiviTro.Professional.ActionUtility
{
    // The point actions of MiviTro.Actions that Utility runs.
    public partial class Utility
    {
        partial void NewAction(string kind, ref BaseAction action)
        {
            // A kind not listed leaves action as the caller passed it.
            switch (kind)
            {
                case "point": action = new ActionGetPoint(); break;
                case "pointDCS": action = new ActionGetPointDCS(); break;
                case "refpoint": action = new ActionGetRefPoint(); break;
                // Distance and angle reuse the reference-point action and differ from refpoint
                // only by the value type set on it.
                case "distance": action = new ActionGetRefPoint(); action.ValueTypeProp = BaseAction.valueType.REFPOINTDISTANCE; break;
                case "angle": action = new ActionGetRefPoint(); action.ValueTypeProp = BaseAction.valueType.REFPOINTANGLE; break;
                case "rect": action = new ActionGetRectFromPoint(); break;
                case "rectDCS": action = new ActionGetRectFromPointSelectDCS(true); break;
                case "entity":
                    action = new ActionGetPoint();
                    // The two flags are OR-ed into one value type on a single point action.
                    action.ValueTypeProp = BaseAction.valueType.POINT | BaseAction.valueType.OBJECTSELECT;
                    break;
            }
            // the points the user gives are in the user coordinate system of the document
            if (action != null && kind != "pointDCS" && kind != "rectDCS" && kind != "rect") action.ValuePointCS = ValuePointCoordinateSystem.User;
        }

        partial void NewLassoAction(bool crossing, ref BaseAction action, ref gPoints viewPoints)
        {
            ActionGetLassoFromPointSelectDCS lasso = new ActionGetLassoFromPointSelectDCS(true);
            lasso.Mode = crossing ? ActionGetLassoFromPointSelectDCS.ModeEnum.SelectingCross : ActionGetLassoFromPointSelectDCS.ModeEnum.SelectingWindow;
            action = lasso;
            // viewPoints is taken from the lasso rather than built here.
            viewPoints = lasso.retpts;
        }

        partial void NewFenceAction(gPoints worldPoints, bool close, bool crossing, ref BaseAction action)
        {
            // worldPoints must hold at least one point. The last one is copied into a new gPoint
            // as the reference point, and an empty list fails on index -1.
            action = new ActionGetRefPointFenceDCS(worldPoints, close, crossing, true);
            action.ReferencePoint = new gPoint(worldPoints[worldPoints.Count - 1]);
        }
    }
}

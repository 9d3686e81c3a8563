using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction
    {
        /// <summary>
        /// Draws a polyline through the points of ParamList (gPoints, user coordinates), or
        /// through points the user picks when it is null or "USER" (Enter ends, Undo drops the
        /// last point, Close closes it).
        /// </summary>
        public bool CmdPolyLine(object ParamList)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdPolyLine")) return false;
            vdPolyline pl;
            if (IsObjectUser(ParamList)) pl = getUserPolyline(false);
            else
            {
                gPoints pts = ParamList as gPoints;
                pl = (pts == null || pts.Count < 2) ? null : new vdPolyline(Document, pts);
                if (pl != null) pl.setDocumentDefaults();
            }
            if (pl == null || pl.VertexList.Count < 2)
            {
                Document.RaiseActionError("CmdPolyLine");
                return false;
            }
            pl.Transformby(Document.User2WorldMatrix);
            AddCmdFigure(pl);
            Document.RaiseActionEnd("CmdPolyLine");
            return true;
        }

        /// <summary>A polyline (user coordinates, not added to the document) through points the user picks; null when cancelled at the first point.</summary>
        public vdPolyline getUserPolyline(bool closed)
        {
            gPoint first;
            if (!GetCmdPoint(null, "First Point:", null, out first)) return null;
            Vertexes verts = new Vertexes();
            verts.Add(new Vertex(first));
            while (true)
            {
                ActionPolyLine action = new ActionPolyLine(verts[verts.Count - 1], verts, Document.ActiveLayOut);
                if (verts.Count > 2) { action.SetAcceptedStringValues(new string[] { "Undo;U;u", "Close;C;c" }, null); Prompt("Next Point [Undo,Close]:"); }
                else if (verts.Count > 1) { action.SetAcceptedStringValues(new string[] { "Undo;U;u" }, null); Prompt("Next Point [Undo]:"); }
                else Prompt("Next Point:");
                Document.ActionAdd(action);
                StatusCode code = Document.ActionWaitToFinish(action, true);
                Prompt(null);
                if (code != StatusCode.Success) break;
                object value = action.Value;
                if (value is gPoint) verts.Add(new Vertex((gPoint)value));
                else if ("Undo".Equals(value)) { if (verts.Count > 1) verts.RemoveAt(verts.Count - 1); }
                else if ("Close".Equals(value)) { closed = true; break; }
                else break;
            }
            vdPolyline pl = new vdPolyline(Document, verts);
            pl.setDocumentDefaults();
            if (closed) pl.Flag = VdConstPlineFlag.PlFlagCLOSE;
            return pl;
        }
    }
}

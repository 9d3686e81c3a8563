using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdFigures;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction
    {
        /// <summary>
        /// Draws a polyline (CommandPLine) through the points of ParamList (gPoints or Vertexes, user coordinates), or through
        /// points the user picks when it is null or "USER": lines and arcs (Arc, CEnter, Angle, Radius, Tangential, Line),
        /// Close closes it, Undo drops the last point, Enter ends.
        /// </summary>
        public bool CmdPolyLine(object ParamList)
        {
            return RunGroupCommand(new CommandPLine(), "CmdPolyLine", ParamList);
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

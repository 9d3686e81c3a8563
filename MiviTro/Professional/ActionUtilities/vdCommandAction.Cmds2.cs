using System;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.Constants;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction
    {
        #region helpers
        /// <summary>Raises the error event of the command name and returns false.</summary>
        bool CmdError(string name)
        {
            if (Document != null) Document.RaiseActionError(name);
            return false;
        }

        /// <summary>The gPoint argument (user coordinates), or one the user picks (with a rubber line from reference when not null); false when cancelled.</summary>
        bool GetCmdPoint(object arg, string prompt, gPoint reference, out gPoint point)
        {
            point = null;
            if (!IsObjectUser(arg))
            {
                point = arg as gPoint;
                return point != null;
            }
            Prompt(prompt);
            StatusCode code = reference == null ? Document.ActionUtility.getUserPoint(out point) : Document.ActionUtility.getUserRefPoint(reference, out point);
            Prompt(null);
            return code == StatusCode.Success && point != null;
        }

        /// <summary>The numeric argument, or one the user types (getUserDist from reference); false when cancelled.</summary>
        bool GetCmdDist(object arg, string prompt, gPoint reference, out double value)
        {
            value = 0.0;
            object v = IsObjectUser(arg) ? null : GetUserDefaultValueDouble(arg);
            if (v == null)
            {
                if (!IsObjectUser(arg)) return false;
                Prompt(prompt);
                v = Document.ActionUtility.getUserDist(reference);
                Prompt(null);
                if (!(v is double)) return false;
            }
            value = (double)v;
            return true;
        }

        /// <summary>The curve argument, or one the user picks; null when cancelled or not a curve.</summary>
        vdFigure GetCmdFigure(object arg, string prompt)
        {
            if (!IsObjectUser(arg)) return arg as vdFigure;
            vdFigure fig;
            gPoint pt;
            Prompt(prompt);
            Document.ActionUtility.getUserEntity(out fig, out pt);
            Prompt(null);
            return fig;
        }

        /// <summary>Adds fig (world coordinates) to the active layout and draws it.</summary>
        void AddCmdFigure(vdFigure fig)
        {
            Document.ActionLayout.Entities.AddItem(fig);
            Document.ActionDrawFigure(fig);
        }

        /// <summary>Points (user coordinates) the user picks, each one shown by the action makeAction gives for the points so far; null when cancelled at the first point.</summary>
        Vertexes GetCmdUserVertexes(Func<Vertexes, BaseAction> makeAction)
        {
            gPoint first;
            if (!GetCmdPoint(null, "First Point:", null, out first)) return null;
            Vertexes verts = new Vertexes();
            verts.Add(new Vertex(first));
            while (true)
            {
                BaseAction action = makeAction(new Vertexes(verts));
                Prompt("Next Point:");
                Document.ActionAdd(action);
                StatusCode code = Document.ActionWaitToFinish(action, true);
                Prompt(null);
                if (code != StatusCode.Success || !(action.Value is gPoint)) break;
                verts.Add(new Vertex((gPoint)action.Value));
            }
            return verts;
        }

        /// <summary>The start (mode 0) or end (mode 1) tangent of the spline through verts that the user points at (ActionSpLineGetTangent); null for Enter or cancel.</summary>
        Vector GetCmdTangent(string prompt, Vertexes verts, VdConstSplineFlag flag, int mode, Vector startTangent)
        {
            ActionSpLineGetTangent action = new ActionSpLineGetTangent(new gPoint(verts[mode == 0 ? 0 : verts.Count - 1]), new Vertexes(verts), Document.ActiveLayOut, flag, mode, startTangent);
            Prompt(prompt);
            Document.ActionAdd(action);
            StatusCode code = Document.ActionWaitToFinish(action, true);
            Prompt(null);
            if (code != StatusCode.Success || !(action.Value is gPoint)) return null;
            return mode == 0 ? ((vdPolyline)action.Entity).StartTangent : ((vdPolyline)action.Entity).EndTangent;
        }

        /// <summary>The vertexes of a gPoints/Vertexes argument; null when it is neither.</summary>
        static Vertexes ToCmdVertexes(object arg)
        {
            if (arg is Vertexes) return new Vertexes((Vertexes)arg);
            if (arg is gPoints) return new Vertexes((gPoints)arg);
            return null;
        }
        #endregion

        /// <summary>The number of wait loops of actions open on the active layout (0 when no command waits for the user).</summary>
        public int OpenLoops
        {
            get
            {
                if (Document == null || Document.ActiveLayOut == null || Document.ActiveLayOut.OverAllActiveActions == null) return 0;
                return Math.Max(0, Document.ActiveLayOut.OverAllActiveActions.Count - 1);
            }
        }

        /// <summary>Draws a rectangle from corner Point1 to corner Point2 (user coordinates); the second corner is dragged when null.</summary>
        public bool CmdRect(object Point1, object Point2)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdRect")) return false;
            gPoint p1;
            if (!GetCmdPoint(Point1, "First Corner:", null, out p1)) return CmdError("CmdRect");
            vdRect rect;
            if (IsObjectUser(Point2))
            {
                Prompt("Other Corner:");
                ActionRect action = new ActionRect(p1, Document.ActiveLayOut);
                Document.ActionAdd(action);
                StatusCode code = Document.ActionWaitToFinish(action, true);
                Prompt(null);
                Vector v = action.Value as Vector;
                if (code != StatusCode.Success || v == null) return CmdError("CmdRect");
                rect = new vdRect(Document, p1, v.y, v.z, v.x);
            }
            else
            {
                gPoint p2 = Point2 as gPoint;
                if (p2 == null) return CmdError("CmdRect");
                rect = new vdRect(Document, p1, p2.x - p1.x, p2.y - p1.y, 0.0);
            }
            rect.Transformby(Document.User2WorldMatrix);
            AddCmdFigure(rect);
            Document.RaiseActionEnd("CmdRect");
            return true;
        }

        /// <summary>
        /// Mirrors the selection about the line from MirrorLinePoint1 to MirrorLinePoint2 (user
        /// coordinates). keepSourceObjects (bool, asked Yes/No when null) keeps the originals and
        /// mirrors copies. Texts are only moved when the document's MirrorText is off.
        /// </summary>
        public bool CmdMirror(object SelSet, object MirrorLinePoint1, object MirrorLinePoint2, object keepSourceObjects)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdMirror")) return false;
            if (!CmdSelect(SelSet)) return CmdError("CmdMirror");
            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            gPoint p1, p2;
            if (!GetCmdPoint(MirrorLinePoint1, "First point of mirror line:", null, out p1)) return CmdError("CmdMirror");
            if (!GetCmdPoint(MirrorLinePoint2, "Second point of mirror line:", p1, out p2)) return CmdError("CmdMirror");
            bool keep;
            if (IsObjectUser(keepSourceObjects))
            {
                Prompt("Delete source objects? [Yes/No] <No>:");
                Document.ActionUtility.SetAcceptedStringValues(new string[] { "Yes;Y;y", "No;N;n" }, "No");
                string answer = Document.ActionUtility.getUserString();
                Prompt(null);
                if (answer == null) return CmdError("CmdMirror");
                keep = !"Yes".Equals(answer);
            }
            else if (keepSourceObjects is bool) keep = (bool)keepSourceObjects;
            else return CmdError("CmdMirror");
            double angle = Globals.GetAngle(p1, p2);
            Matrix m = new Matrix();
            m.Multiply(Document.World2UserMatrix);
            m.TranslateMatrix(-p1.x, -p1.y, -p1.z);
            m.RotateZMatrix(-angle);
            m.ScaleMatrix(1.0, -1.0, 1.0);
            m.RotateZMatrix(angle);
            m.TranslateMatrix(p1.x, p1.y, p1.z);
            m.Multiply(Document.User2WorldMatrix);
            Document.UndoHistory.StoreUndoGroup(true, "MIRROR");
            Box clipArea = selSet.GetBoundingBox();
            foreach (vdFigure fig in selSet.ToArray())
            {
                vdFigure f = fig;
                if (keep)
                {
                    f = fig.Clone(Document) as vdFigure;
                    if (f == null) continue;
                    Document.ActionLayout.Entities.AddItem(f);
                }
                IvdTextCommon text = f as IvdTextCommon;
                if (text != null && !Document.MirrorText)
                {
                    gPoint ins = text.InsertionPoint;
                    gPoint to = m.Transform(ins);
                    Matrix move = new Matrix();
                    move.TranslateMatrix(to.x - ins.x, to.y - ins.y, to.z - ins.z);
                    f.Transformby(move);
                }
                else f.Transformby(m);
                f.Update();
            }
            Document.UndoHistory.StoreUndoGroup(false, "MIRROR");
            clipArea.AddBox(selSet.GetBoundingBox());
            Document.Invalidate(clipArea);
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdMirror");
            return true;
        }

        /// <summary>
        /// Makes a block named BlockName (asked when null; fails when the name is taken) with base
        /// point InsertionPoint (user coordinates) from copies of the selection.
        /// </summary>
        public bool CmdMakeBlock(object BlockName, object InsertionPoint, object SelectionSet)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdMakeBlock")) return false;
            string name = BlockName as string;
            if (IsObjectUser(BlockName))
            {
                Prompt("Block Name:");
                name = Document.ActionUtility.getUserString();
                Prompt(null);
            }
            if (string.IsNullOrEmpty(name) || Document.Blocks.FindName(name) != null) return CmdError("CmdMakeBlock");
            gPoint origin;
            if (!GetCmdPoint(InsertionPoint, "Base Point:", null, out origin)) return CmdError("CmdMakeBlock");
            if (!CmdSelect(SelectionSet)) return CmdError("CmdMakeBlock");
            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            Document.UndoHistory.StoreUndoGroup(true, "MAKEBLOCK");
            vdBlock block = Document.Blocks.Add(name);
            block.Origin = Document.User2WorldMatrix.Transform(origin);
            foreach (vdFigure fig in selSet)
            {
                vdFigure f = fig.Clone(Document) as vdFigure;
                if (f != null) block.Entities.AddItem(f);
            }
            block.Update();
            Document.UndoHistory.StoreUndoGroup(false, "MAKEBLOCK");
            Document.RaiseActionEnd("CmdMakeBlock");
            return true;
        }

        /// <summary>Draws a multiline of the document's multiline style through the points of ParamList (user coordinates), or points the user picks when null.</summary>
        public bool CmdMultiLine(object ParamList)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdMultiLine")) return false;
            Vertexes verts = IsObjectUser(ParamList)
                ? GetCmdUserVertexes(v => new ActionMultiline(new gPoint(v[v.Count - 1]), Document.ActiveLayOut, v, null))
                : ToCmdVertexes(ParamList);
            if (verts == null || verts.Count < 2) return CmdError("CmdMultiLine");
            vdMultiline ml = new vdMultiline(Document);
            ml.VertexList = verts;
            ml.Transformby(Document.User2WorldMatrix);
            AddCmdFigure(ml);
            Document.RaiseActionEnd("CmdMultiLine");
            return true;
        }

        /// <summary>Draws a spline fitted through the points of ParamList (user coordinates), or points the user picks when null.</summary>
        public bool CmdSpline(object ParamList)
        {
            return CmdSpline(ParamList, VdConstSplineFlag.SFlagFITTING);
        }

        /// <summary>Draws a spline polyline of kind flag through the points of ParamList (user coordinates), or points the user picks when null.</summary>
        public bool CmdSpline(object ParamList, VdConstSplineFlag flag)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdSpline")) return false;
            Vertexes verts = IsObjectUser(ParamList)
                ? GetCmdUserVertexes(v => new ActionSpLine(new gPoint(v[v.Count - 1]), v, Document.ActiveLayOut, flag))
                : ToCmdVertexes(ParamList);
            if (verts == null || verts.Count < 2) return CmdError("CmdSpline");
            vdPolyline pl = new vdPolyline(Document, verts);
            pl.SPlineFlag = flag;
            if (IsObjectUser(ParamList) && flag == VdConstSplineFlag.SFlagFITTING)
            {
                pl.StartTangent = GetCmdTangent("Start Tangent:", verts, flag, 0, null);
                pl.EndTangent = GetCmdTangent("End Tangent:", verts, flag, 1, pl.StartTangent);
            }
            pl.Transformby(Document.User2WorldMatrix);
            AddCmdFigure(pl);
            Document.RaiseActionEnd("CmdSpline");
            return true;
        }

        /// <summary>Replaces each selected figure that can be made a mesh by its polyface.</summary>
        public bool CmdObjectToMesh(object SelSet)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdObjectToMesh")) return false;
            if (!CmdSelect(SelSet)) return CmdError("CmdObjectToMesh");
            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            int count = 0;
            Document.UndoHistory.StoreUndoGroup(true, "OBJECTTOMESH");
            foreach (vdFigure fig in selSet.ToArray())
            {
                IvdToMesh tm = fig as IvdToMesh;
                if (tm == null || fig is vdPolyface) continue;
                vdPolyface pf = tm.ToMesh(0);
                if (pf == null) continue;
                fig.Deleted = true;
                AddCmdFigure(pf);
                count++;
            }
            Document.UndoHistory.StoreUndoGroup(false, "OBJECTTOMESH");
            if (count == 0) return CmdError("CmdObjectToMesh");
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdObjectToMesh");
            return true;
        }

        /// <summary>
        /// Offsets a curve like CmdOffset, through a polyline of its sample points (CurveResolution
        /// segments per curve, points closer than Equality joined), so any curve can be offset.
        /// </summary>
        public bool CmdOffsetEx(object entity, object dist, object side, int CurveResolution, double Equality)
        {
            if (Document == null) return false;
            vdCurve curve = GetCmdFigure(entity, "Select Entity:") as vdCurve;
            if (curve == null) return CmdError("CmdOffsetEx");
            gPoints pts = curve.GetSamplePoints(CurveResolution, 0.0);
            if (pts == null || pts.Count < 2) return CmdError("CmdOffsetEx");
            pts = new gPoints(pts);
            pts.RemoveEqualPoints(Equality);
            vdPolyline pl = new vdPolyline(Document, pts);
            pl.MatchProperties(curve, Document);
            pl.Transformby(curve.ECSMatrix);
            return CmdOffset(pl, dist, side);
        }

        /// <summary>
        /// Adds a mesh of the polyline extruded by Thickness (asked when null): its side faces,
        /// with covers when it is closed; EdgeVisibility false hides the edges of the faces.
        /// </summary>
        public bool CmdPlineToMesh(object PlineEntity, object Thickness, object EdgeVisibility)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdPlineToMesh")) return false;
            vdPolyline pl = GetCmdFigure(PlineEntity, "Select Polyline:") as vdPolyline;
            if (pl == null) return CmdError("CmdPlineToMesh");
            double thickness;
            if (!GetCmdDist(Thickness, "Thickness:", null, out thickness)) return CmdError("CmdPlineToMesh");
            vdPolyline copy = pl.Clone(Document) as vdPolyline;
            copy.Thickness = thickness;
            vdPolyface pf = copy.ToMesh(0);
            if (pf == null) return CmdError("CmdPlineToMesh");
            if (EdgeVisibility is bool && !(bool)EdgeVisibility)
            {
                Int32Array faces = pf.FaceList;
                for (int i = 0; i < faces.Count; i++)
                    if (i % 5 != 4) faces[i] = -Math.Abs(faces[i]);
            }
            Document.UndoHistory.StoreUndoGroup(true, "PLINETOMESH");
            AddCmdFigure(pf);
            Document.UndoHistory.StoreUndoGroup(false, "PLINETOMESH");
            Document.RaiseActionEnd("CmdPlineToMesh");
            return true;
        }

        /// <summary>
        /// Gives the curve the Thickness (dragged along Z when null). ConvertToPolyfaceWithCovers
        /// true replaces it by its mesh instead.
        /// </summary>
        public bool CmdThickness(object curve, object Thickness, object ConvertToPolyfaceWithCovers)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdThickness")) return false;
            vdFigure fig = GetCmdFigure(curve, "Select Curve:");
            if (!(fig is vdCurve) && !(fig is vdPolyhatch)) return CmdError("CmdThickness");
            double thickness;
            if (IsObjectUser(Thickness))
            {
                Prompt("Thickness:");
                ActionThickness action = new ActionThickness(new gPoint(), Document.ActiveLayOut, fig);
                Document.ActionAdd(action);
                StatusCode code = Document.ActionWaitToFinish(action, true);
                Prompt(null);
                object v = GetUserDefaultValueDouble(action.Value);
                if (code != StatusCode.Success || v == null) return CmdError("CmdThickness");
                thickness = (double)v;
            }
            else
            {
                object v = GetUserDefaultValueDouble(Thickness);
                if (v == null) return CmdError("CmdThickness");
                thickness = (double)v;
            }
            Document.UndoHistory.StoreUndoGroup(true, "THICKNESS");
            if (fig is vdPolyhatch) ((vdPolyhatch)fig).Thickness = thickness;
            else ((vdCurve)fig).Thickness = thickness;
            fig.Update();
            if (ConvertToPolyfaceWithCovers is bool && (bool)ConvertToPolyfaceWithCovers)
            {
                vdPolyface pf = fig is IvdToMesh ? ((IvdToMesh)fig).ToMesh(0) : null;
                if (pf != null)
                {
                    fig.Deleted = true;
                    AddCmdFigure(pf);
                }
            }
            Document.UndoHistory.StoreUndoGroup(false, "THICKNESS");
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdThickness");
            return true;
        }

        /// <summary>
        /// Removes the faces (0-based indexes, Int32Array; picked when null) of the polyface;
        /// ClearUnusedVerticies also drops the vertices no face uses any more.
        /// </summary>
        public bool CmdRemovePolyfaceFaces(object Polyface, object Faces, bool ClearUnusedVerticies)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdRemovePolyfaceFaces")) return false;
            vdPolyface pf = GetCmdFigure(Polyface, "Select Polyface:") as vdPolyface;
            if (pf == null) return CmdError("CmdRemovePolyfaceFaces");
            Int32Array faces = Faces as Int32Array;
            if (IsObjectUser(Faces))
            {
                Prompt("Select Faces:");
                MiviTro.Professional.ActionUtility.ActionPolyfaceFaceSelect action = new MiviTro.Professional.ActionUtility.ActionPolyfaceFaceSelect(Document.ActiveLayOut, pf);
                Document.ActionAdd(action);
                StatusCode code = Document.ActionWaitToFinish(action, true);
                Prompt(null);
                faces = code == StatusCode.Success ? action.Value as Int32Array : null;
            }
            if (faces == null || faces.Count == 0) return CmdError("CmdRemovePolyfaceFaces");
            Int32Array faceList = new Int32Array();
            for (int f = 0; f < pf.FaceList.Count / 5; f++)
                if (faces.ContainsPos(f) == -1)
                    for (int k = 0; k < 5; k++) faceList.Add(pf.FaceList[f * 5 + k]);
            gPoints vertexList = pf.VertexList;
            if (ClearUnusedVerticies)
            {
                int[] newIndex = new int[pf.VertexList.Count + 1];
                vertexList = new gPoints();
                for (int i = 0; i < faceList.Count; i++)
                {
                    if (i % 5 == 4 || faceList[i] == 0) continue;
                    int idx = Math.Abs(faceList[i]);
                    if (newIndex[idx] == 0) { vertexList.Add(pf.VertexList[idx - 1]); newIndex[idx] = vertexList.Count; }
                    faceList[i] = Math.Sign(faceList[i]) * newIndex[idx];
                }
            }
            Document.UndoHistory.StoreUndoGroup(true, "REMOVEFACES");
            pf.VertexList = vertexList;
            pf.FaceList = faceList;
            pf.Update();
            Document.UndoHistory.StoreUndoGroup(false, "REMOVEFACES");
            pf.Invalidate();
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdRemovePolyfaceFaces");
            return true;
        }

        /// <summary>
        /// Rotates the selection by RotationAngle (radians, asked when null) about an axis: RotAxis
        /// "X", "Y" or "Z" (asked when null) through the point AxisPoints, or the line through the
        /// two points of AxisPoints (gPoints); all in user coordinates.
        /// </summary>
        public bool CmdRotate3d(object RotAxis, object SelSet, object AxisPoints, object RotationAngle)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdRotate3d")) return false;
            if (!CmdSelect(SelSet)) return CmdError("CmdRotate3d");
            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            gPoint basePoint;
            Vector axis;
            gPoints two = AxisPoints as gPoints;
            if (two != null)
            {
                if (two.Count < 2) return CmdError("CmdRotate3d");
                basePoint = two[0];
                axis = new Vector(two[0], two[1]);
            }
            else
            {
                string name = RotAxis as string;
                if (IsObjectUser(RotAxis))
                {
                    Prompt("Axis [X/Y/Z] <Z>:");
                    Document.ActionUtility.SetAcceptedStringValues(new string[] { "X;x", "Y;y", "Z;z" }, "Z");
                    name = Document.ActionUtility.getUserString();
                    Prompt(null);
                }
                if (name == null) return CmdError("CmdRotate3d");
                switch (name.ToUpperInvariant())
                {
                    case "X": axis = new Vector(1, 0, 0); break;
                    case "Y": axis = new Vector(0, 1, 0); break;
                    case "Z": axis = new Vector(0, 0, 1); break;
                    default: return CmdError("CmdRotate3d");
                }
                if (!GetCmdPoint(AxisPoints, "Point on axis:", null, out basePoint)) return CmdError("CmdRotate3d");
            }
            double angle;
            if (IsObjectUser(RotationAngle))
            {
                Prompt("Rotation angle:");
                object a = Document.ActionUtility.getUserAngle(basePoint);
                Prompt(null);
                if (!(a is double)) return CmdError("CmdRotate3d");
                angle = (double)a;
            }
            else if (RotationAngle is double) angle = (double)RotationAngle;
            else return CmdError("CmdRotate3d");
            if (axis.Length < Globals.DefaultVectorEquality) return CmdError("CmdRotate3d");
            axis.Normalize();
            Matrix m = new Matrix();
            m.Multiply(Document.World2UserMatrix);
            m.TranslateMatrix(-basePoint.x, -basePoint.y, -basePoint.z);
            m.RotateAboutAxis(axis, angle);
            m.TranslateMatrix(basePoint.x, basePoint.y, basePoint.z);
            m.Multiply(Document.User2WorldMatrix);
            Box clipArea = selSet.GetBoundingBox();
            Document.UndoHistory.StoreUndoGroup(true, "ROTATE3D");
            foreach (vdFigure fig in selSet)
                if (!(fig is IvdReferenceObj) || ((IvdReferenceObj)fig).ShouldBeTransformed(selSet, true))
                    fig.Transformby(m);
            Document.UndoHistory.StoreUndoGroup(false, "ROTATE3D");
            clipArea.AddBox(selSet.GetBoundingBox());
            Document.Invalidate(clipArea);
            Document.RaiseActionEnd("CmdRotate3d");
            return true;
        }

        /// <summary>
        /// Slices the polyface by the plane through origin (user coordinates) with normal direction (world; asked
        /// as a point on the side to keep when null), keeping the side opposite to the normal;
        /// CoverFaces (bool) closes the cut.
        /// </summary>
        public bool CmdSlice(object polyface, object origin, object direction, object CoverFaces)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdSlice")) return false;
            vdPolyface pf = GetCmdFigure(polyface, "Select Polyface:") as vdPolyface;
            if (pf == null) return CmdError("CmdSlice");
            gPoint org;
            if (!GetCmdPoint(origin, "Origin of slice plane:", null, out org)) return CmdError("CmdSlice");
            org = Document.User2WorldMatrix.Transform(org);
            Vector dir = direction as Vector;
            if (IsObjectUser(direction))
            {
                gPoint p2;
                if (!GetCmdPoint(null, "Direction of the side to keep:", Document.World2UserMatrix.Transform(org), out p2)) return CmdError("CmdSlice");
                dir = new Vector(Document.User2WorldMatrix.Transform(p2), org);
            }
            if (dir == null || dir.Length < Globals.DefaultVectorEquality) return CmdError("CmdSlice");
            bool cover = CoverFaces is bool && (bool)CoverFaces;
            Document.UndoHistory.StoreUndoGroup(true, "SLICE");
            bool ok = pf.Slice(org, dir, cover, true);
            Document.UndoHistory.StoreUndoGroup(false, "SLICE");
            if (!ok) return CmdError("CmdSlice");
            pf.Invalidate();
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdSlice");
            return true;
        }

        /// <summary>
        /// Adds a sphere polyface of Radius at Center (user coordinates), with longitudinalsegs
        /// segments around and latitudinalsegs from pole to pole (asked when null).
        /// </summary>
        public bool CmdSphere(object Center, object Radius, object longitudinalsegs, object latitudinalsegs)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdSphere")) return false;
            gPoint center;
            if (!GetCmdPoint(Center, "Center:", null, out center)) return CmdError("CmdSphere");
            double radius;
            if (!GetCmdDist(Radius, "Radius:", center, out radius) || radius <= 0.0) return CmdError("CmdSphere");
            int nlong, nlat;
            if (!GetCmdInt(longitudinalsegs, "Longitudinal segments:", out nlong) || nlong < 3) return CmdError("CmdSphere");
            if (!GetCmdInt(latitudinalsegs, "Latitudinal segments:", out nlat) || nlat < 2) return CmdError("CmdSphere");
            vdPolyface pf = new vdPolyface(Document);
            gPoints verts = pf.VertexList;
            verts.Add(new gPoint(center.x, center.y, center.z + radius));
            for (int i = 1; i < nlat; i++)
            {
                double phi = Math.PI * i / nlat;
                for (int j = 0; j < nlong; j++)
                {
                    double theta = 2.0 * Math.PI * j / nlong;
                    verts.Add(new gPoint(center.x + radius * Math.Sin(phi) * Math.Cos(theta), center.y + radius * Math.Sin(phi) * Math.Sin(theta), center.z + radius * Math.Cos(phi)));
                }
            }
            verts.Add(new gPoint(center.x, center.y, center.z - radius));
            int bottom = verts.Count;
            for (int j = 0; j < nlong; j++)
            {
                int j1 = (j + 1) % nlong;
                pf.AddFaceItem(1, 2 + j, 2 + j1, 2 + j1, -1);
                for (int i = 0; i < nlat - 2; i++)
                {
                    int a = 2 + i * nlong;
                    int b = a + nlong;
                    pf.AddFaceItem(a + j, b + j, b + j1, a + j1, -1);
                }
                int last = 2 + (nlat - 2) * nlong;
                pf.AddFaceItem(last + j1, last + j, bottom, bottom, -1);
            }
            pf.Transformby(Document.User2WorldMatrix);
            AddCmdFigure(pf);
            Document.RaiseActionEnd("CmdSphere");
            return true;
        }

        /// <summary>The int argument, or one the user types; false when cancelled.</summary>
        bool GetCmdInt(object arg, string prompt, out int value)
        {
            value = 0;
            if (IsObjectUser(arg))
            {
                Prompt(prompt);
                StatusCode code = Document.ActionUtility.getUserInt(out value);
                Prompt(null);
                return code == StatusCode.Success;
            }
            try { value = Convert.ToInt32(arg, System.Globalization.CultureInfo.InvariantCulture); }
            catch (Exception) { return false; }
            return true;
        }

        /// <summary>
        /// Stretches the figures of the selection (picked when null): the grips inside the closed
        /// polygon PolygonPoints (gPoints, user coordinates; asked when null) move from FromPoint
        /// to ToPoint, figures with every grip inside move whole.
        /// </summary>
        public bool CmdStretch(object SelSet, object PolygonPoints, object FromPoint, object ToPoint)
        {
            if (Document == null) return false;
            gPoints polygon = PolygonPoints as gPoints;
            if (IsObjectUser(PolygonPoints))
            {
                Prompt("Stretch polygon:");
                polygon = Document.ActionUtility.getUserPerigramViewCS(true, true);
                Prompt(null);
                if (polygon != null)
                {
                    polygon = new gPoints(polygon);
                    Document.ActiveActionRender.World2ViewMatrix.GetInvertion().Transform(polygon);
                    Document.World2UserMatrix.Transform(polygon);
                }
            }
            return Stretch(SelSet, polygon, FromPoint, ToPoint);
        }

        /// <summary>CmdStretch with the window from WindowPoint1 to WindowPoint2 (user coordinates; a polygon is asked when either is null).</summary>
        public bool CmdStretch(object SelSet, object WindowPoint1, object WindowPoint2, object FromPoint, object ToPoint)
        {
            if (Document == null) return false;
            gPoint w1 = WindowPoint1 as gPoint, w2 = WindowPoint2 as gPoint;
            if (w1 == null || w2 == null) return CmdStretch(SelSet, null, FromPoint, ToPoint);
            gPoints polygon = new gPoints();
            polygon.Add(new gPoint(w1.x, w1.y, 0));
            polygon.Add(new gPoint(w2.x, w1.y, 0));
            polygon.Add(new gPoint(w2.x, w2.y, 0));
            polygon.Add(new gPoint(w1.x, w2.y, 0));
            polygon.Add(new gPoint(w1.x, w1.y, 0));
            return Stretch(SelSet, polygon, FromPoint, ToPoint);
        }

        bool Stretch(object SelSet, gPoints polygon, object FromPoint, object ToPoint)
        {
            if (Document.RaiseActionStart("CmdStretch")) return false;
            if (polygon == null || polygon.Count < 3) return CmdError("CmdStretch");
            if (!polygon[0].AreEqual(polygon[polygon.Count - 1], Globals.DefaultPointEquality)) { polygon = new gPoints(polygon); polygon.Add(new gPoint(polygon[0])); }
            if (!CmdSelect(SelSet)) return CmdError("CmdStretch");
            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            gPoint from, to;
            if (!GetCmdPoint(FromPoint, "Base Point:", null, out from)) return CmdError("CmdStretch");
            if (!GetCmdPoint(ToPoint, "Second Point:", from, out to)) return CmdError("CmdStretch");
            gPoint wfrom = Document.User2WorldMatrix.Transform(from), wto = Document.User2WorldMatrix.Transform(to);
            Matrix move = new Matrix();
            move.TranslateMatrix(wto.x - wfrom.x, wto.y - wfrom.y, wto.z - wfrom.z);
            Box clipArea = selSet.GetBoundingBox();
            Document.UndoHistory.StoreUndoGroup(true, "STRETCH");
            foreach (vdFigure fig in selSet)
            {
                gPoints grips = fig.GetGripPoints();
                if (grips == null) continue;
                Int32Array inside = new Int32Array();
                for (int i = 0; i < grips.Count; i++)
                {
                    gPoint p = Document.World2UserMatrix.Transform(grips[i]);
                    if (polygon.IsPointInside(new gPoint(p.x, p.y, 0))) inside.Add(i);
                }
                if (inside.Count == 0) continue;
                if (inside.Count == grips.Count) fig.Transformby(move);
                else CmdMoveGripPoints.MoveGripPointsAt(fig, inside, from, to, Document.User2WorldMatrix);
                fig.Update();
            }
            Document.UndoHistory.StoreUndoGroup(false, "STRETCH");
            clipArea.AddBox(selSet.GetBoundingBox());
            Document.Invalidate(clipArea);
            Document.RaiseActionEnd("CmdStretch");
            return true;
        }

        /// <summary>Trims the curve ObjectToTrim at its picked side by the curves of BoundEntities, with the document's EdgeExtendTrim.</summary>
        public bool CmdTrim(object BoundEntities, object ObjectToTrim)
        {
            return CmdTrim(BoundEntities, ObjectToTrim, Document != null && Document.EdgeExtendTrim);
        }

        /// <summary>
        /// Trims curves by the cutting edges BoundEntities (selected when null): ObjectToTrim is
        /// an object[] { vdCurve, gPoint on the piece to cut away }, or null to pick the curves one
        /// at a time (each at the piece to cut away) until the user ends. EdgeTrim also cuts at
        /// the edges' extensions.
        /// </summary>
        public bool CmdTrim(object BoundEntities, object ObjectToTrim, bool EdgeTrim)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdTrim")) return false;
            if (!CmdSelect(BoundEntities)) return CmdError("CmdTrim");
            vdSelection edges = new vdSelection();
            edges.SetUnRegisterDocument(Document);
            foreach (vdFigure f in Document.Selections.Add("FENBEREL_PREVIOUS_SELSET")) edges.AddItem(f);
            int count = 0;
            if (!IsObjectUser(ObjectToTrim))
            {
                object[] pair = ObjectToTrim as object[];
                vdCurve c = pair != null && pair.Length == 2 ? pair[0] as vdCurve : null;
                gPoint pt = pair != null && pair.Length == 2 ? pair[1] as gPoint : null;
                if (c == null || pt == null || !TrimCurve(edges, c, pt, EdgeTrim)) return CmdError("CmdTrim");
                count++;
            }
            else
            {
                while (true)
                {
                    vdFigure fig;
                    gPoint pt;
                    Prompt("Select object to trim:");
                    StatusCode code = MiviTro.Professional.ActionUtility.ActionTrim.getUserEntityOneClick(true, edges, Document.ActiveLayOut, out fig, out pt);
                    Prompt(null);
                    if (code != StatusCode.Success || pt == null) break;
                    if (!(fig is vdCurve)) continue;
                    if (TrimCurve(edges, (vdCurve)fig, pt, EdgeTrim)) count++;
                }
            }
            if (count == 0) return CmdError("CmdTrim");
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdTrim");
            return true;
        }

        /// <summary>Cuts away the piece of curve at pt between the edges, as ActionTrim previews it; false when nothing was cut.</summary>
        bool TrimCurve(vdSelection edges, vdCurve curve, gPoint pt, bool edgeTrim)
        {
            bool isEdge = edges.FindItem(curve);
            if (isEdge) edges.RemoveItem(curve);
            Document.UndoHistory.StoreUndoGroup(true, "TRIM");
            vdCurve newFig;
            bool ok = curve.Trim(edges, curve.getUserPointNearest(Document, Document.User2WorldMatrix.Transform(pt)), out newFig, edgeTrim);
            if (ok && newFig != null && newFig.Owner == null) AddCmdFigure(newFig);
            if (ok) curve.Update();
            Document.UndoHistory.StoreUndoGroup(false, "TRIM");
            if (isEdge) edges.AddItem(curve);
            return ok;
        }

        FenberelDialogs CmdDialogs()
        {
            return new FenberelDialogs(Document, Document.ActiveActionControl);
        }

        /// <summary>Shows the point style dialog of the document.</summary>
        public bool CmdPointStyleDlg()
        {
            if (Document == null) return false;
            return CmdDialogs().PointStyleDlg();
        }

        /// <summary>Shows the layers dialog of the document.</summary>
        public void LayerControl()
        {
            if (Document == null) return;
            if (CmdDialogs().LayerControl()) Document.ActiveLayOut.Redraw(true);
        }

        /// <summary>Shows the attributes dialog of the insert EntityObject (picked when null).</summary>
        public void EditAttrib(object EntityObject)
        {
            if (Document == null) return;
            vdInsert ins = GetCmdFigure(EntityObject, "Select Block:") as vdInsert;
            if (ins == null) return;
            if (CmdDialogs().EditAttrib(ins)) { ins.Update(); ins.Invalidate(); }
        }

        /// <summary>
        /// Sets the print window (two corner points, world) and the scale (a double, or a
        /// PrinterScale) of the active layout's printer when given, then shows the print dialog.
        /// </summary>
        public bool CmdPrintDialog(object WindowPoints, object Scale)
        {
            if (Document == null) return false;
            vdPrint printer = Document.ActiveLayOut.Printer;
            MiviTro.Professional.Dialogs.vdPrintDlg.vdPrintInitialFlags flags = MiviTro.Professional.Dialogs.vdPrintDlg.vdPrintInitialFlags.Default;
            gPoints window = WindowPoints as gPoints;
            if (window != null && window.Count >= 2)
            {
                Box box = new Box();
                box.AddPoint(window[0]);
                box.AddPoint(window[1]);
                printer.PrintWindow = box;
                flags |= MiviTro.Professional.Dialogs.vdPrintDlg.vdPrintInitialFlags.PartialViewChecked;
            }
            if (Scale is PrinterScale) printer.PrintScale = (PrinterScale)Scale;
            else if (GetUserDefaultValueDouble(Scale) != null) printer.PrintScale = new PrinterScale(1.0, (double)GetUserDefaultValueDouble(Scale));
            return MiviTro.Professional.Dialogs.vdPrintDlg.Show(flags, Document, null, null, Document.ActiveActionControl);
        }

        /// <summary>
        /// Makes the text style StyleName (added when missing) with FontFileName, Height and
        /// Width (width factor) where given the active one; shows the text styles dialog when
        /// StyleName is null.
        /// </summary>
        public bool CmdTextStyle(object StyleName, object FontFileName, object Height, object Width)
        {
            if (Document == null) return false;
            if (IsObjectUser(StyleName)) return CmdDialogs().GetTextStylesDialog();
            string name = StyleName as string;
            if (string.IsNullOrEmpty(name)) return false;
            vdTextstyle style = Document.TextStyles.Add(name);
            if (FontFileName is string) style.FontFile = (string)FontFileName;
            if (GetUserDefaultValueDouble(Height) != null) style.Height = (double)GetUserDefaultValueDouble(Height);
            if (GetUserDefaultValueDouble(Width) != null) style.WidthFactor = (double)GetUserDefaultValueDouble(Width);
            Document.ActiveTextStyle = style;
            return true;
        }

        /// <summary>Asks a text and selects (in FENBEREL_PREVIOUS_SELSET) the texts of the active layout containing it; false when cancelled or none is found.</summary>
        public bool CmdSearchText()
        {
            if (Document == null) return false;
            string find = frmInputText.Show("Search Text", "Text:", "", Document.ActiveActionControl);
            if (string.IsNullOrEmpty(find)) return false;
            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            selSet.RemoveAll();
            foreach (vdFigure fig in Document.ActiveLayOut.Entities)
            {
                IvdTextCommon text = fig as IvdTextCommon;
                if (text != null && !fig.Deleted && text.TextString != null && text.TextString.IndexOf(find, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    selSet.AddItem(fig);
            }
            Document.ActiveLayOut.Redraw(true);
            return selSet.Count > 0;
        }

        /// <summary>Makes the next string prompt accept localeString as acceptedString (codepage Document: the text as given).</summary>
        public void InitUserGetString(grTextStyle.VdConstCodePage codepage, string localeString, string acceptedString)
        {
            if (Document == null || string.IsNullOrEmpty(acceptedString)) return;
            Document.ActionUtility.SetAcceptedStringValues(new string[] { string.IsNullOrEmpty(localeString) ? acceptedString : acceptedString + ";" + localeString }, null);
        }

        /// <summary>Edits the hatch properties in the hatch dialog, then fills the boundary around a picked point with a polyline hatched with them.</summary>
        public void bHatch()
        {
            if (Document == null) return;
            CmdDialogs().GetBhatchDialog();
            Vertexes boundary = Find_InBoundCurve("all", null);
            if (boundary == null || boundary.Count < 3) return;
            vdPolyline pl = new vdPolyline(Document, boundary);
            pl.Flag = VdConstPlineFlag.PlFlagCLOSE;
            if (Document.ActiveHatchProperties != null)
            {
                pl.HatchProperties = new vdHatchProperties();
                pl.HatchProperties.CopyFrom(Document.ActiveHatchProperties);
            }
            Document.UndoHistory.StoreUndoGroup(true, "BHATCH");
            AddCmdFigure(pl);
            Document.UndoHistory.StoreUndoGroup(false, "BHATCH");
        }

        /// <summary>Measures the distance between two picked points and shows it.</summary>
        public void cmdDistance()
        {
            double distance;
            cmdDistance(true, out distance);
        }

        /// <summary>The distance between two picked points (user coordinates) in distance; showdialogresult also shows it in a message box. False when cancelled.</summary>
        public bool cmdDistance(bool showdialogresult, out double distance)
        {
            distance = 0.0;
            if (Document == null) return false;
            if (Document.RaiseActionStart("cmdDistance")) return false;
            gPoint p1, p2;
            if (!GetCmdPoint(null, "First Point:", null, out p1)) return CmdError("cmdDistance");
            if (!GetCmdPoint(null, "Second Point:", p1, out p2)) return CmdError("cmdDistance");
            distance = p1.Distance3D(p2);
            if (showdialogresult)
                MessageBox.Show(Document.ActiveActionControl, "Distance = " + Document.lunits.FormatLength(distance), "Distance");
            Document.RaiseActionEnd("cmdDistance");
            return true;
        }

        /// <summary>
        /// External references: CommandOption "ATTACH" (or empty) adds the drawing XrefName (asked in the open dialog when empty) as a
        /// block named after the file and inserts it at InsertionPoint (user coordinates, picked
        /// when null) with Scales (gPoint of x,y,z scales or a double) and RotationAngle;
        /// ToBack != 0 moves the insert to the back. "RELOAD", "UNLOAD", "DETACH" (the block and its
        /// inserts go) and "BIND" (the figures become the block's own) work through ExternalReferences.
        /// </summary>
        public bool CmdXref(string CommandOption, string XrefName, object InsertionPoint, object Scales, object RotationAngle, short ToBack)
        {
            if (Document == null) return false;
            if (string.IsNullOrEmpty(XrefName)) XrefName = Document.GetOpenFileNameDlg(0, "", 0) as string;
            if (string.IsNullOrEmpty(XrefName)) return false;
            string option = string.IsNullOrEmpty(CommandOption) ? "ATTACH" : CommandOption.ToUpperInvariant();
            string name = System.IO.Path.GetFileNameWithoutExtension(XrefName);
            vdBlock block = Document.Blocks.FindName(name);
            if (option != "ATTACH")
            {
                if (block == null || !block.IsXref) return false;
                string path = block.ExternalReferencePath;
                if (option == "RELOAD") Document.ExternalReferences.ReloadDocument(path);
                else if (option == "UNLOAD") Document.ExternalReferences.UnloadDocument(path);
                else if (option == "DETACH") { if (!Document.ExternalReferences.DetachDocument(path)) return false; }
                else if (option == "BIND") { if (!Document.ExternalReferences.BindDocument(path)) return false; }
                else return false;
                block.Update();
                Document.ActiveLayOut.Redraw(true);
                return true;
            }
            if (block == null)
            {
                if (!System.IO.File.Exists(XrefName)) return false;
                block = Document.Blocks.Add(name);
                block.ExternalReferencePath = XrefName;
            }
            if (!block.IsXref) return false;
            gPoint s = Scales as gPoint;
            object sc = GetUserDefaultValueDouble(Scales);
            double sx = s != null ? s.x : sc != null ? (double)sc : 1.0;
            double sy = s != null ? s.y : sx, sz = s != null ? s.z : sx;
            if (!CmdInsert(name, InsertionPoint, FollowMode.None, null, sx, sy, sz, RotationAngle is double ? RotationAngle : 0.0)) return false;
            if (ToBack != 0)
            {
                vdFigure ins = Document.ActionLayout.Entities.Last;
                if (ins != null) Document.ActionLayout.Entities.ChangeOrder(ins, true);
            }
            return true;
        }

        /// <summary>
        /// Draws freehand: after a first point (user coordinates) a vertex is recorded each time
        /// the cursor moves Distance (asked when null) from the last one, drawn in RubberLineColor,
        /// until the user clicks; the sketch is added as one polyline.
        /// </summary>
        public bool CmdSketch(object Distance, Color RubberLineColor)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdSketch")) return false;
            double step;
            if (!GetCmdDist(Distance, "Record increment:", null, out step) || step <= 0.0) return CmdError("CmdSketch");
            gPoint first;
            if (!GetCmdPoint(null, "Start of sketch:", null, out first)) return CmdError("CmdSketch");
            ActionSketch action = new ActionSketch(first, Document.ActiveLayOut, step, RubberLineColor);
            Prompt("Sketch (click to end):");
            Document.ActionAdd(action);
            StatusCode code = Document.ActionWaitToFinish(action, true);
            Prompt(null);
            Vertexes verts = ((vdPolyline)action.Entity).VertexList;
            if (code != StatusCode.Success || verts.Count < 2) return CmdError("CmdSketch");
            vdPolyline pl = new vdPolyline(Document, new Vertexes(verts));
            pl.Transformby(Document.User2WorldMatrix);
            AddCmdFigure(pl);
            Document.RaiseActionEnd("CmdSketch");
            return true;
        }

        /// <summary>The polyline preview of CmdSketch: the cursor vertex is kept once it is step away from the previous one.</summary>
        sealed class ActionSketch : ActionPolyLine
        {
            readonly double mStep;
            readonly vdGdiPenStyle mPen;

            public ActionSketch(gPoint start, vdLayout layout, double step, Color color)
                : base(start, new Vertexes(new Vertex[] { new Vertex(start) }), layout)
            {
                mStep = step;
                if (!color.IsEmpty) mPen = new vdGdiPenStyle(color, 255);
            }

            protected override void OnMyPositionChanged(gPoint newPosition)
            {
                base.OnMyPositionChanged(newPosition);
                if (pline.VertexList[pline.VertexList.Count - 2].Distance3D(newPosition) >= mStep)
                    pline.VertexList.Add(new Vertex(newPosition));
            }

            protected override vdRender.DrawStatus DrawEntity(vdRender vportRender = null)
            {
                if (mPen != null) Render.LockPenStyle = mPen;
                vdRender.DrawStatus ret = base.DrawEntity(vportRender);
                if (mPen != null) Render.LockPenStyle = null;
                return ret;
            }
        }
    }
}
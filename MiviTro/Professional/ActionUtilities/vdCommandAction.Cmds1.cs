using System;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Professional.Actions;
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.Constants;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.ActionUtilities
{
    public sealed partial class vdCommandAction
    {
        #region helpers

        /// <summary>The point value (user coordinates), or one the user picks (from reference when given); null when cancelled.</summary>
        gPoint ArgPoint(object value, string prompt, gPoint reference)
        {
            if (!IsObjectUser(value)) return value as gPoint;
            gPoint p;
            Prompt(prompt);
            StatusCode code = reference == null ? Document.ActionUtility.getUserPoint(out p) : Document.ActionUtility.getUserRefPoint(reference, out p);
            Prompt(null);
            return code == StatusCode.Success ? p : null;
        }

        /// <summary>The number value, or a distance (an angle when angle is set) the user gives from reference; null when cancelled.</summary>
        object ArgDouble(object value, string prompt, gPoint reference, bool angle)
        {
            if (!IsObjectUser(value)) return GetUserDefaultValueDouble(value);
            Prompt(prompt);
            object o = angle ? Document.ActionUtility.getUserAngle(reference) : Document.ActionUtility.getUserDist(reference);
            Prompt(null);
            return o is double ? o : null;
        }

        /// <summary>The integer value, or one the user types; -1 when cancelled.</summary>
        int ArgInt(object value, string prompt)
        {
            if (!IsObjectUser(value))
            {
                object d = GetUserDefaultValueDouble(value);
                return d == null ? -1 : (int)(double)d;
            }
            int ret;
            Prompt(prompt);
            StatusCode code = Document.ActionUtility.getUserInt(out ret);
            Prompt(null);
            return code == StatusCode.Success ? ret : -1;
        }

        /// <summary>The figure value, or one the user picks (pickPoint in user coordinates, null when given); null when cancelled.</summary>
        vdFigure ArgFigure(object value, string prompt, out gPoint pickPoint)
        {
            pickPoint = null;
            if (!IsObjectUser(value)) return value as vdFigure;
            vdFigure fig;
            Prompt(prompt);
            StatusCode code = Document.ActionUtility.getUserEntity(out fig, out pickPoint);
            Prompt(null);
            return code == StatusCode.Success ? fig : null;
        }

        /// <summary>The bool value; the default when it is null.</summary>
        static bool ArgBool(object value, bool def)
        {
            return value is bool ? (bool)value : def;
        }

        /// <summary>Sets the document defaults of a new figure made in user coordinates, moves it to world and adds it to the active layout.</summary>
        void AddNewFigure(vdFigure fig, bool fromUser)
        {
            Document.UndoHistory.PushEnable(false);
            fig.SetUnRegisterDocument(Document);
            fig.setDocumentDefaults();
            if (fromUser) fig.Transformby(Document.User2WorldMatrix);
            Document.UndoHistory.PopEnable();
            Document.ActionLayout.Entities.AddItem(fig);
            Document.ActionDrawFigure(fig);
        }

        /// <summary>Adds a copy of each figure of selSet moved by m (copies of cloneflag); the box of the copies grows by them.</summary>
        void CopySelection(vdSelection selSet, Matrix m, byte cloneflag, Box bx)
        {
            ResolveReferenceObjects resolver = new ResolveReferenceObjects(null, selSet, cloneflag);
            foreach (vdFigure sFig in selSet)
            {
                vdFigure newFigure = resolver.GetNewAddedOfItem(sFig);
                if (newFigure == null) newFigure = resolver.AddReference(sFig, false, false);
                if (newFigure == null) continue;
                Document.UndoHistory.PushEnable(false);
                newFigure.Transformby(m);
                Document.UndoHistory.PopEnable();
                bx.AddBox(newFigure.BoundingBox);
            }
        }

        /// <summary>A polyface of the given vertices (user coordinates) and faces (4 one-based vertex indices each).</summary>
        vdPolyface NewPolyface(gPoints verts, int[] faces)
        {
            vdPolyface pf = new vdPolyface();
            pf.SetUnRegisterDocument(Document);
            pf.setDocumentDefaults();
            pf.VertexList = verts;
            pf.FaceList = new Int32Array();
            for (int i = 0; i + 3 < faces.Length; i += 4) pf.AddFaceItem(faces[i], faces[i + 1], faces[i + 2], faces[i + 3], -1);
            return pf;
        }

        #endregion

        /// <summary>
        /// Runs command (the drawing model's ActionGroupCommand) on the active layout and waits until it has ended; true when
        /// it ended with its figure added (the document's ActionEnd of name), false on its ActionError.
        /// </summary>
        bool RunGroupCommand(ActionGroupCommand command, string name, params object[] parameters)
        {
            if (Document == null || Document.ActiveLayOut == null) return false;
            bool? ended = null;
            vdDocument.ActionEndEventHandler end = delegate(object sender, string actionName) { if (actionName == name) ended = true; };
            vdDocument.ActionErrorEventHandler error = delegate(object sender, string actionName) { if (actionName == name) ended = false; };
            Document.ActionEnd += end;
            Document.ActionError += error;
            try
            {
                command.Run(Document.ActiveLayOut, parameters);
                while (ended == null)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(1);
                }
            }
            finally
            {
                Document.ActionEnd -= end;
                Document.ActionError -= error;
            }
            return ended.Value;
        }

        /// <summary>Cancels the last action that runs on the active layout (the startup action stays).</summary>
        public void Cancel1()
        {
            if (Document != null && Document.ActiveLayOut != null) Document.ActiveLayOut.ActionRemoveLast(true);
        }

        /// <summary>
        /// Draws a circle of CenterPoint (user coordinates) and Radius (CommandCircle); those given as null or
        /// "USER" are asked, the centre also as 2p or 3p for a circle through two or three points.
        /// </summary>
        public bool CmdCircle(object CenterPoint, object Radius)
        {
            return RunGroupCommand(new CommandCircle(), "CmdCircle", CenterPoint, Radius);
        }

        /// <summary>
        /// Draws an ellipse of CenterPoint, the end of its major axis Axis1Pos (user coordinates)
        /// and the half length of its minor axis Axis2Len (a distance, or a point it is measured
        /// to); those that are null are picked.
        /// </summary>
        public bool CmdEllipse(object CenterPoint, object Axis1Pos, object Axis2Len)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdEllipse")) return false;
            gPoint center = ArgPoint(CenterPoint, "Center Point:", null);
            gPoint axis1 = center == null ? null : ArgPoint(Axis1Pos, "Axis end point:", center);
            if (axis1 == null || center.Distance3D(axis1) == 0.0) goto error;
            object len = Axis2Len;
            if (IsObjectUser(Axis2Len))
            {
                ActionEllipse act = new ActionEllipse(center, axis1, Document.ActiveLayOut);
                Document.ActionAdd(act);
                Prompt("Other axis distance:");
                StatusCode code = Document.ActionWaitToFinish(act, true);
                Prompt(null);
                if (code != StatusCode.Success) goto error;
                len = act.Value;
            }
            double minor;
            if (len is gPoint) minor = gPoint.Distance(center, (gPoint)len);
            else
            {
                object d = GetUserDefaultValueDouble(len);
                if (d == null) goto error;
                minor = Math.Abs((double)d);
            }
            vdEllipse ell = new vdEllipse();
            ell.SetUnRegisterDocument(Document);
            ell.InitializeProperties();
            ell.Center = center;
            ell.MajorLength = gPoint.Distance(center, axis1);
            ell.MajorAngle = Globals.GetAngle(center, axis1);
            ell.MinorLength = minor;
            AddNewFigure(ell, true);
            Document.RaiseActionEnd("CmdEllipse");
            return true;
        error:
            Document.RaiseActionError("CmdEllipse");
            return false;
        }

        /// <summary>
        /// Draws a 3d face through the 3 or 4 points of VeretxArray (gPoints, user coordinates);
        /// when null the corners are picked (Enter at the fourth gives a triangle).
        /// </summary>
        public bool Cmd3dFace(object VeretxArray)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("Cmd3dFace")) return false;
            gPoints pts = new gPoints();
            if (IsObjectUser(VeretxArray))
            {
                gPoint p1 = ArgPoint(null, "First Point:", null);
                gPoint p2 = p1 == null ? null : ArgPoint(null, "Second Point:", p1);
                if (p2 == null) goto error;
                pts.Add(p1);
                pts.Add(p2);
                for (int index = 3; index <= 4; index++)
                {
                    Action3dFace act = new Action3dFace(p1, p2, index == 4 ? pts[2] : null, null, index, Document.ActiveLayOut);
                    Document.ActionAdd(act);
                    Prompt(index == 3 ? "Third Point:" : "Fourth Point:");
                    StatusCode code = Document.ActionWaitToFinish(act, true);
                    Prompt(null);
                    gPoint p = act.Value as gPoint;
                    if (code != StatusCode.Success || p == null)
                    {
                        if (index == 3) goto error;
                        break;
                    }
                    pts.Add(p);
                }
            }
            else
            {
                gPoints given = VeretxArray as gPoints;
                if (given == null || given.Count < 3) goto error;
                for (int i = 0; i < given.Count && i < 4; i++) pts.Add(given[i]);
            }
            vd3DFace face = new vd3DFace(Document, pts[0], pts[1], pts[2], pts.Count > 3 ? pts[3] : pts[2], 0);
            AddNewFigure(face, true);
            Document.RaiseActionEnd("Cmd3dFace");
            return true;
        error:
            Document.RaiseActionError("Cmd3dFace");
            return false;
        }

        /// <summary>
        /// Draws a polyface mesh of Msize rows by Nsize columns of vertices (VertexList, gPoints
        /// in user coordinates, row after row); what is null is asked.
        /// </summary>
        public bool Cmd3DMesh(object Msize, object Nsize, object VertexList)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("Cmd3DMesh")) return false;
            int m = ArgInt(Msize, "Mesh M size:");
            int n = m < 2 ? -1 : ArgInt(Nsize, "Mesh N size:");
            if (n < 2) goto error;
            gPoints pts = VertexList as gPoints;
            if (IsObjectUser(VertexList))
            {
                pts = new gPoints();
                for (int i = 0; i < m; i++)
                    for (int j = 0; j < n; j++)
                    {
                        gPoint p = ArgPoint(null, "Vertex (" + i + ", " + j + "):", null);
                        if (p == null) goto error;
                        pts.Add(p);
                    }
            }
            if (pts == null || pts.Count < m * n) goto error;
            gPoints verts = new gPoints();
            for (int i = 0; i < m * n; i++) verts.Add(new gPoint(pts[i]));
            int[] faces = new int[(m - 1) * (n - 1) * 4];
            int k = 0;
            for (int i = 0; i < m - 1; i++)
                for (int j = 0; j < n - 1; j++)
                {
                    faces[k++] = i * n + j + 1;
                    faces[k++] = i * n + j + 2;
                    faces[k++] = (i + 1) * n + j + 2;
                    faces[k++] = (i + 1) * n + j + 1;
                }
            AddNewFigure(NewPolyface(verts, faces), true);
            Document.RaiseActionEnd("Cmd3DMesh");
            return true;
        error:
            Document.RaiseActionError("Cmd3DMesh");
            return false;
        }

        /// <summary>
        /// Draws a box polyface with its lower corner at InsertionPoint (user coordinates), Length
        /// along x, Width along y and Height along z, turned by RotationAngle about the insertion
        /// point; what is null is picked.
        /// </summary>
        public bool CmdBox3d(object InsertionPoint, object Length, object Width, object Height, object RotationAngle)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdBox3d")) return false;
            gPoint ins = ArgPoint(InsertionPoint, "Insertion Point:", null);
            object len = ins == null ? null : ArgDouble(Length, "Length:", ins, false);
            object wid = len == null ? null : ArgDouble(Width, "Width:", ins, false);
            object hei = wid == null ? null : ArgDouble(Height, "Height:", ins, false);
            object rot = hei == null ? null : ArgDouble(RotationAngle, "Rotation angle:", ins, true);
            if (rot == null) goto error;
            double l = (double)len, w = (double)wid, h = (double)hei;
            gPoints verts = new gPoints();
            verts.Add(new gPoint(0, 0, 0)); verts.Add(new gPoint(l, 0, 0)); verts.Add(new gPoint(l, w, 0)); verts.Add(new gPoint(0, w, 0));
            verts.Add(new gPoint(0, 0, h)); verts.Add(new gPoint(l, 0, h)); verts.Add(new gPoint(l, w, h)); verts.Add(new gPoint(0, w, h));
            vdPolyface box = NewPolyface(verts, new int[] { 1, 4, 3, 2, 5, 6, 7, 8, 1, 2, 6, 5, 2, 3, 7, 6, 3, 4, 8, 7, 4, 1, 5, 8 });
            Matrix mat = new Matrix();
            mat.RotateZMatrix((double)rot);
            mat.TranslateMatrix(ins.x, ins.y, ins.z);
            box.Transformby(mat);
            AddNewFigure(box, true);
            Document.RaiseActionEnd("CmdBox3d");
            return true;
        error:
            Document.RaiseActionError("CmdBox3d");
            return false;
        }

        /// <summary>
        /// Draws a cone polyface of NumSegments sides: base circle at CenterPoint (user
        /// coordinates) of BaseRadius, top circle of TopRadius at Height above; what is null is
        /// asked.
        /// </summary>
        public bool CmdCone(object CenterPoint, object BaseRadius, object TopRadius, object Height, object NumSegments)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdCone")) return false;
            gPoint c = ArgPoint(CenterPoint, "Base center:", null);
            object r1 = c == null ? null : ArgDouble(BaseRadius, "Base radius:", c, false);
            object r2 = r1 == null ? null : ArgDouble(TopRadius, "Top radius:", c, false);
            object h = r2 == null ? null : ArgDouble(Height, "Height:", c, false);
            int n = h == null ? -1 : ArgInt(NumSegments, "Number of segments:");
            if (n < 3) goto error;
            gPoints verts = new gPoints();
            for (int i = 0; i < n; i++)
            {
                double a = Globals.TwoPI * i / n;
                verts.Add(new gPoint(c.x + (double)r1 * Math.Cos(a), c.y + (double)r1 * Math.Sin(a), c.z));
            }
            for (int i = 0; i < n; i++)
            {
                double a = Globals.TwoPI * i / n;
                verts.Add(new gPoint(c.x + (double)r2 * Math.Cos(a), c.y + (double)r2 * Math.Sin(a), c.z + (double)h));
            }
            verts.Add(new gPoint(c));
            verts.Add(new gPoint(c.x, c.y, c.z + (double)h));
            int[] faces = new int[n * 12];
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                int[] f = { i + 1, j + 1, n + j + 1, n + i + 1, 2 * n + 1, j + 1, i + 1, i + 1, 2 * n + 2, n + i + 1, n + j + 1, n + j + 1 };
                Array.Copy(f, 0, faces, i * 12, 12);
            }
            AddNewFigure(NewPolyface(verts, faces), true);
            Document.RaiseActionEnd("CmdCone");
            return true;
        error:
            Document.RaiseActionError("CmdCone");
            return false;
        }

        /// <summary>
        /// Copies the figures of SelSet (see CmdSelect) NumberofRows times along y, RowsDist
        /// apart, and NumberofColumns times along x, ColumnsDist apart (user coordinates).
        /// </summary>
        public bool CmdArrayRectangular(object SelSet, object NumberofRows, object NumberofColumns, object RowsDist, object ColumnsDist)
        {
            return CmdArrayRectangular(SelSet, NumberofRows, NumberofColumns, RowsDist, ColumnsDist, 0);
        }

        /// <summary>As CmdArrayRectangular; copyType is the clone flag of the copies (0 clone, 1 deep clone).</summary>
        public bool CmdArrayRectangular(object SelSet, object NumberofRows, object NumberofColumns, object RowsDist, object ColumnsDist, int copyType)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdArrayRectangular")) return false;
            if (!CmdSelect(SelSet)) goto error;
            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            int rows = ArgInt(NumberofRows, "Number of rows:");
            int cols = rows < 1 ? -1 : ArgInt(NumberofColumns, "Number of columns:");
            object rd = cols < 1 ? null : (rows > 1 ? ArgDouble(RowsDist, "Distance between rows:", null, false) : (object)0.0);
            object cd = rd == null ? null : (cols > 1 ? ArgDouble(ColumnsDist, "Distance between columns:", null, false) : (object)0.0);
            if (cd == null) goto error;
            Box bx = new Box();
            Document.UndoHistory.StoreUndoGroup(true, "ARRAY");
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    if (i == 0 && j == 0) continue;
                    Matrix m = new Matrix();
                    m.Multiply(Document.World2UserMatrix);
                    m.TranslateMatrix(j * (double)cd, i * (double)rd, 0.0);
                    m.Multiply(Document.User2WorldMatrix);
                    CopySelection(selSet, m, (byte)copyType, bx);
                }
            Document.UndoHistory.StoreUndoGroup(false, "ARRAY");
            Document.Invalidate(bx);
            Document.RaiseActionEnd("CmdArrayRectangular");
            return true;
        error:
            Document.RaiseActionError("CmdArrayRectangular");
            return false;
        }

        /// <summary>
        /// Copies the figures of SelSet (see CmdSelect) around CenterPoint (user coordinates) so
        /// that NumOfItems items fill FillAngle (a full circle when it is 2PI); RotateObjects
        /// (true when null) turns the copies too, else they are only moved.
        /// </summary>
        public bool CmdArrayPolar(object SelSet, object CenterPoint, object NumOfItems, object FillAngle, object RotateObjects)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdArrayPolar")) return false;
            if (!CmdSelect(SelSet)) goto error;
            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            gPoint c = ArgPoint(CenterPoint, "Center Point:", null);
            int n = c == null ? -1 : ArgInt(NumOfItems, "Number of items:");
            object fill = n < 1 ? null : ArgDouble(FillAngle, "Angle to fill:", c, true);
            if (fill == null) goto error;
            bool rotate = ArgBool(RotateObjects, true);
            double full = (double)fill;
            double step = Math.Abs(Math.Abs(full) - Globals.TwoPI) < Globals.DefaultAngularEquality || n < 2 ? full / n : full / (n - 1);
            gPoint basePt = Document.World2UserMatrix.Transform(selSet.GetBoundingBox().MidPoint);
            Box bx = new Box();
            Document.UndoHistory.StoreUndoGroup(true, "ARRAY");
            for (int i = 1; i < n; i++)
            {
                Matrix m = new Matrix();
                m.Multiply(Document.World2UserMatrix);
                if (rotate)
                {
                    m.TranslateMatrix(-c.x, -c.y, -c.z);
                    m.RotateZMatrix(step * i);
                    m.TranslateMatrix(c.x, c.y, c.z);
                }
                else
                {
                    gPoint to = c.Polar(Globals.GetAngle(c, basePt) + step * i, c.Distance2D(basePt));
                    m.TranslateMatrix(to.x - basePt.x, to.y - basePt.y, 0.0);
                }
                m.Multiply(Document.User2WorldMatrix);
                CopySelection(selSet, m, 0, bx);
            }
            Document.UndoHistory.StoreUndoGroup(false, "ARRAY");
            Document.Invalidate(bx);
            Document.RaiseActionEnd("CmdArrayPolar");
            return true;
        error:
            Document.RaiseActionError("CmdArrayPolar");
            return false;
        }

        /// <summary>
        /// Breaks the curve entity between FirstPoint and SecondPoint (user coordinates, taken onto
        /// the curve). A picked curve gives the pick as the first point; the second is dragged.
        /// </summary>
        public bool CmdBreak(object entity, object FirstPoint, object SecondPoint)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdBreak")) return false;
            gPoint pick;
            vdCurve curve = ArgFigure(entity, "Select a curve:", out pick) as vdCurve;
            if (curve == null) goto error;
            gPoint p1 = (IsObjectUser(FirstPoint) && pick != null) ? pick : ArgPoint(FirstPoint, "First Point:", null);
            if (p1 == null) goto error;
            gPoint p2 = SecondPoint as gPoint;
            if (p2 != null) p2 = Document.User2WorldMatrix.Transform(p2);
            if (IsObjectUser(SecondPoint))
            {
                MiviTro.Professional.ActionUtility.ActionBreak act = new MiviTro.Professional.ActionUtility.ActionBreak(Document.ActiveLayOut, curve, p1);
                Document.ActionAdd(act);
                Prompt("Second Point:");
                StatusCode code = Document.ActionWaitToFinish(act, true);
                Prompt(null);
                p2 = code == StatusCode.Success ? act.Value as gPoint : null; // world (the action's ECS)
            }
            if (p2 == null) goto error;
            gPoint w1 = curve.getClosestPointTo(Document.User2WorldMatrix.Transform(p1));
            gPoint w2 = curve.getClosestPointTo(p2);
            Box bx = new Box(curve.BoundingBox);
            vdFigure newFig;
            Document.UndoHistory.StoreUndoGroup(true, "BREAK");
            bool done = curve.Break(w1, w2, out newFig);
            if (done && newFig != null && newFig.Owner == null) Document.ActionLayout.Entities.AddItem(newFig);
            Document.UndoHistory.StoreUndoGroup(false, "BREAK");
            if (!done) goto error;
            Document.Invalidate(bx);
            Document.RaiseActionEnd("CmdBreak");
            return true;
        error:
            Document.RaiseActionError("CmdBreak");
            return false;
        }

        /// <summary>Extends curves to the boundary figures; see CmdExtend(object, object, bool).</summary>
        public bool CmdExtend(object BoundEntities, object ObjectToExtend)
        {
            return CmdExtend(BoundEntities, ObjectToExtend, Document != null && Document.EdgeExtendTrim);
        }

        /// <summary>
        /// Extends curves to the figures of BoundEntities (see CmdSelect; selected when null), to
        /// their extensions too when EdgeExtend is set. ObjectToExtend is a curve (extended at
        /// the end that reaches a boundary, its end point first) or a pair { curve, point (user)
        /// near the end to extend }; when null the user picks curves near the end to extend
        /// until he ends.
        /// </summary>
        public bool CmdExtend(object BoundEntities, object ObjectToExtend, bool EdgeExtend)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdExtend")) return false;
            if (!CmdSelect(BoundEntities)) goto error;
            vdSelection bounds = new vdSelection();
            bounds.SetUnRegisterDocument(Document);
            foreach (vdFigure f in Document.Selections.Add("FENBEREL_PREVIOUS_SELSET")) bounds.AddItem(f);
            int count = 0;
            if (IsObjectUser(ObjectToExtend))
            {
                while (true)
                {
                    vdFigure fig;
                    gPoint pt;
                    Prompt("Select object to extend:");
                    StatusCode code = MiviTro.Professional.ActionUtility.ActionExtend.getUserEntityOneClick(true, bounds, Document.ActiveLayOut, out fig, out pt);
                    Prompt(null);
                    if (code != StatusCode.Success || pt == null) break;
                    vdCurve curve = fig as vdCurve;
                    if (curve == null) continue;
                    gPoint wp = curve.getClosestPointTo(Document.User2WorldMatrix.Transform(pt));
                    if (wp == null) continue;
                    Document.UndoHistory.StoreUndoGroup(true, "EXTEND");
                    if (curve.Extend(bounds, wp, EdgeExtend)) { count++; curve.Invalidate(); }
                    Document.UndoHistory.StoreUndoGroup(false, "EXTEND");
                }
            }
            else
            {
                object[] pair = ObjectToExtend as object[];
                vdCurve curve = pair != null && pair.Length == 2 ? pair[0] as vdCurve : ObjectToExtend as vdCurve;
                gPoint pt = pair != null && pair.Length == 2 ? pair[1] as gPoint : null;
                if (curve == null) goto error;
                Document.UndoHistory.StoreUndoGroup(true, "EXTEND");
                if (pt != null ? curve.Extend(bounds, Document.User2WorldMatrix.Transform(pt), EdgeExtend) : (curve.Extend(bounds, curve.getEndPoint(), EdgeExtend) || curve.Extend(bounds, curve.getStartPoint(), EdgeExtend))) count++;
                Document.UndoHistory.StoreUndoGroup(false, "EXTEND");
                curve.Invalidate();
            }
            if (count == 0) goto error;
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdExtend");
            return true;
        error:
            Document.RaiseActionError("CmdExtend");
            return false;
        }

        /// <summary>Rounds the corner between two curves with the document's FilletRadius (see CmdFilletRadius).</summary>
        public bool CmdFillet(object EntityObject1, object EntityObject2)
        {
            return CmdFilletRadius(EntityObject1, EntityObject2, Document == null ? null : (object)Document.FilletRadius);
        }
        /// <summary>
        /// Moves entity (a vdFigure, or the figures of a vdSelection; selected when null) to the
        /// back (ToBack true or "Back") or the front (false or "Front") of the drawing order.
        /// </summary>
        public bool CmdChangeOrder(object entity, object ToBack)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdChangeOrder")) return false;
            if (!CmdSelect(entity)) goto error;
            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            object mode = ToBack;
            if (IsObjectUser(ToBack))
            {
                Document.ActionUtility.SetAcceptedStringValues(new string[] { "Back;B;b", "Front;F;f" }, null);
                Prompt("[Back,Front]:");
                mode = Document.ActionUtility.getUserString();
                Prompt(null);
            }
            bool toBack;
            if (mode is bool) toBack = (bool)mode;
            else if (string.Compare(mode as string, "Back", true) == 0) toBack = true;
            else if (string.Compare(mode as string, "Front", true) == 0) toBack = false;
            else goto error;
            foreach (vdFigure fig in selSet)
            {
                vdEntities owner = fig.Owner as vdEntities;
                if (owner != null) owner.ChangeOrder(fig, toBack);
            }
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdChangeOrder");
            return true;
        error:
            Document.RaiseActionError("CmdChangeOrder");
            return false;
        }

        /// <summary>Line p1-p2 moved sideways (xy) by dist.</summary>
        static void OffsetLine(gPoint p1, gPoint p2, double dist, out gPoint o1, out gPoint o2)
        {
            Vector n = new Vector(-(p2.y - p1.y), p2.x - p1.x, 0.0);
            n.Normalize();
            o1 = new gPoint(p1.x + n.x * dist, p1.y + n.y * dist, p1.z);
            o2 = new gPoint(p2.x + n.x * dist, p2.y + n.y * dist, p2.z);
        }

        /// <summary>
        /// Draws a circle of radius tangent to curve1 and curve2 (lines, circles or arcs; picked
        /// when null, the picks choosing among the solutions). The radius is asked when null.
        /// </summary>
        public bool CmdCircleTanTanRad(object curve1, object curve2, object radius)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdCircleTanTanRad")) return false;
            gPoint pick1, pick2 = null;
            vdCurve c1 = ArgFigure(curve1, "Select first tangent curve:", out pick1) as vdCurve;
            vdCurve c2 = c1 == null ? null : ArgFigure(curve2, "Select second tangent curve:", out pick2) as vdCurve;
            if (c1 is vdArc) c1 = ArcToCircle(c1 as vdArc);
            if (c2 is vdArc) c2 = ArcToCircle(c2 as vdArc);
            if (!(c1 is vdLine || c1 is vdCircle) || !(c2 is vdLine || c2 is vdCircle) || c1 == c2) goto error;
            object r = ArgDouble(radius, "Radius:", null, false);
            if (r == null || (double)r <= 0.0) goto error;
            double rad = (double)r;
            if (c2 is vdLine && c1 is vdCircle) { vdCurve t = c1; c1 = c2; c2 = t; gPoint tp = pick1; pick1 = pick2; pick2 = tp; }
            gPoints centers = new gPoints();
            for (int s1 = -1; s1 <= 1; s1 += 2)
                for (int s2 = -1; s2 <= 1; s2 += 2)
                {
                    gPoint ip1 = new gPoint(), ip2 = new gPoint();
                    int res;
                    if (c1 is vdLine)
                    {
                        vdLine l1 = (vdLine)c1;
                        gPoint a1, a2;
                        OffsetLine(l1.StartPoint, l1.EndPoint, s1 * rad, out a1, out a2);
                        if (c2 is vdLine)
                        {
                            vdLine l2 = (vdLine)c2;
                            gPoint b1, b2;
                            OffsetLine(l2.StartPoint, l2.EndPoint, s2 * rad, out b1, out b2);
                            res = Globals.IntersectionLL2D(a1, a2, b1, b2, ip1);
                        }
                        else res = Globals.IntersectionLC2D(a1, a2, ((vdCircle)c2).Center, Math.Abs(((vdCircle)c2).Radius + s2 * rad), ip1, ip2);
                    }
                    else res = Globals.IntersectionCC2D(((vdCircle)c1).Center, Math.Abs(((vdCircle)c1).Radius + s1 * rad), ((vdCircle)c2).Center, Math.Abs(((vdCircle)c2).Radius + s2 * rad), ip1, ip2);
                    if (res > 0) centers.Add(ip1);
                    if (res > 1) centers.Add(ip2);
                }
            if (centers.Count == 0) goto error;
            gPoint refPt = (pick1 != null && pick2 != null) ? gPoint.MidPoint(Document.User2WorldMatrix.Transform(pick1), Document.User2WorldMatrix.Transform(pick2))
                : gPoint.MidPoint(c1.BoundingBox.MidPoint, c2.BoundingBox.MidPoint);
            gPoint center = centers[0];
            foreach (gPoint c in centers) if (c.Distance2D(refPt) < center.Distance2D(refPt)) center = c;
            vdCircle cir = new vdCircle();
            cir.SetUnRegisterDocument(Document);
            cir.InitializeProperties();
            cir.Center = center;
            cir.Radius = rad;
            AddNewFigure(cir, false);
            Document.RaiseActionEnd("CmdCircleTanTanRad");
            return true;
        error:
            Document.RaiseActionError("CmdCircleTanTanRad");
            return false;
        }

        /// <summary>
        /// Replaces the curve figure (picked when null) by a revision cloud: a polyline of arcs
        /// about ArcDistance long (asked when null) along it, bulging outwards.
        /// </summary>
        public bool CmdCloud(object ArcDistance, object figure)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdCloud")) return false;
            gPoint pick;
            vdCurve curve = ArgFigure(figure, "Select a curve:", out pick) as vdCurve;
            object d = curve == null ? null : ArgDouble(ArcDistance, "Arc length:", null, false);
            if (d == null || (double)d <= 0.0) goto error;
            double len = curve.Length();
            int n = (int)Math.Ceiling(len / (double)d);
            if (n < 3) n = 3;
            bool closed = curve.getStartPoint().Distance3D(curve.getEndPoint()) <= Globals.DefaultPointEquality * Math.Max(1.0, len);
            gPoints pts = new gPoints();
            for (int i = 0; i <= n; i++) pts.Add(curve.getPointAtDist(len * i / n));
            if (closed) pts[n] = new gPoint(pts[0]);
            double area = 0.0;
            for (int i = 0; i < n; i++) area += pts[i].x * pts[i + 1].y - pts[i + 1].x * pts[i].y;
            Vertexes verts = new Vertexes();
            foreach (gPoint p in pts) verts.Add(new Vertex(p, area < 0.0 ? -0.5 : 0.5));
            vdPolyline cloud = new vdPolyline(Document, verts);
            Document.UndoHistory.StoreUndoGroup(true, "CLOUD");
            AddNewFigure(cloud, false);
            curve.Deleted = true;
            Document.UndoHistory.StoreUndoGroup(false, "CLOUD");
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdCloud");
            return true;
        error:
            Document.RaiseActionError("CmdCloud");
            return false;
        }

        /// <summary>
        /// Bevels the corner of two lines: the first two lines of selset (a vdSelection), or two
        /// picked lines (picked again until cancelled unless runonce). The chamfer starts at
        /// Distance1 and Distance2 from the corner, or at DistanceForAngle on the first line at
        /// Angle to it when Method is "angle"; Trim cuts the lines at the chamfer. Null values
        /// are the document's ChamferSettings.
        /// </summary>
        public bool CmdChamfer(object selset, object Distance1, object Distance2, object DistanceForAngle, object Angle, object Method, object Trim, bool runonce)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdChamfer")) return false;
            vdDocument.ChamferSettingsClass cs = Document.ChamferSettings;
            object d1 = GetUserDefaultValueDouble(Distance1), d2 = GetUserDefaultValueDouble(Distance2), da = GetUserDefaultValueDouble(DistanceForAngle), ang = GetUserDefaultValueDouble(Angle);
            bool angleMethod = Method is vdDocument.ChamferMethodEnum ? (vdDocument.ChamferMethodEnum)Method == vdDocument.ChamferMethodEnum.angle
                : Method is string ? string.Compare((string)Method, "angle", true) == 0 : cs.ChamferMethod == vdDocument.ChamferMethodEnum.angle;
            bool trim = ArgBool(Trim, cs.Trim);
            int count = 0;
            do
            {
                vdLine l1 = null, l2 = null;
                gPoint pick1 = null, pick2 = null;
                vdSelection sel = selset as vdSelection;
                if (sel != null)
                {
                    foreach (vdFigure f in sel) { if (!(f is vdLine)) continue; if (l1 == null) l1 = (vdLine)f; else if (l2 == null) l2 = (vdLine)f; }
                }
                else
                {
                    l1 = ArgFigure(null, "Select first line:", out pick1) as vdLine;
                    l2 = l1 == null ? null : ArgFigure(null, "Select second line:", out pick2) as vdLine;
                }
                if (l1 == null || l2 == null || l1 == l2) break;
                if (!Chamfer(l1, pick1, l2, pick2, d1 != null ? (double)d1 : cs.Distance1, d2 != null ? (double)d2 : cs.Distance2,
                    angleMethod, da != null ? (double)da : cs.DistanceForAngleMethod, ang != null ? (double)ang : cs.Angle, trim)) break;
                count++;
                if (sel != null) break;
            } while (!runonce);
            if (count == 0)
            {
                Document.RaiseActionError("CmdChamfer");
                return false;
            }
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdChamfer");
            return true;
        }

        /// <summary>Bevels the corner of l1 and l2 (the picks, user coordinates, tell the sides kept); false when they are parallel.</summary>
        bool Chamfer(vdLine l1, gPoint pick1, vdLine l2, gPoint pick2, double dist1, double dist2, bool angleMethod, double distForAngle, double angle, bool trim)
        {
            gPoint ip = new gPoint();
            if (Globals.IntersectionLL2D(l1.StartPoint, l1.EndPoint, l2.StartPoint, l2.EndPoint, ip) == 0) return false;
            Vector dir1 = ChamferSide(l1, pick1, ip), dir2 = ChamferSide(l2, pick2, ip);
            if (angleMethod)
            {
                double theta = Math.Acos(Math.Max(-1.0, Math.Min(1.0, dir1.Dot(dir2))));
                dist1 = distForAngle;
                dist2 = distForAngle * Math.Sin(angle) / Math.Sin(theta + angle);
            }
            gPoint c1 = new gPoint(ip.x + dir1.x * dist1, ip.y + dir1.y * dist1, ip.z + dir1.z * dist1);
            gPoint c2 = new gPoint(ip.x + dir2.x * dist2, ip.y + dir2.y * dist2, ip.z + dir2.z * dist2);
            Document.UndoHistory.StoreUndoGroup(true, "CHAMFER");
            if (trim)
            {
                if (new Vector(l1.StartPoint - ip).Dot(dir1) < new Vector(l1.EndPoint - ip).Dot(dir1)) l1.StartPoint = c1; else l1.EndPoint = c1;
                if (new Vector(l2.StartPoint - ip).Dot(dir2) < new Vector(l2.EndPoint - ip).Dot(dir2)) l2.StartPoint = c2; else l2.EndPoint = c2;
                l1.Update();
                l2.Update();
            }
            if (dist1 != 0.0 || dist2 != 0.0) AddNewFigure(new vdLine(Document, c1, c2), false);
            Document.UndoHistory.StoreUndoGroup(false, "CHAMFER");
            return true;
        }

        /// <summary>The unit direction along line from ip to the side kept: that of pick (user coordinates), else of its farther end.</summary>
        Vector ChamferSide(vdLine line, gPoint pick, gPoint ip)
        {
            Vector dir = new Vector(line.StartPoint, line.EndPoint);
            dir.Normalize();
            gPoint side = pick != null ? Document.User2WorldMatrix.Transform(pick) : (ip.Distance3D(line.StartPoint) > ip.Distance3D(line.EndPoint) ? line.StartPoint : line.EndPoint);
            if (new Vector(ip, side).Dot(dir) < 0.0) dir = new Vector(-dir.x, -dir.y, -dir.z);
            return dir;
        }

        /// <summary>
        /// Adds the section clip Name (asked when null) to the active layout: its plane through
        /// Origin (user coordinates) with normal Direction (a Vector, or a gPoint it points to);
        /// when null the cutting line is drawn from Origin and the normal is across it.
        /// </summary>
        public bool CmdAddSectionClip(object Name, object Origin, object Direction)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdAddSectionClip")) return false;
            string name = Name as string;
            if (IsObjectUser(Name))
            {
                Prompt("Section name:");
                name = Document.ActionUtility.getUserString();
                Prompt(null);
            }
            gPoint org = string.IsNullOrEmpty(name) ? null : ArgPoint(Origin, "Origin:", null);
            if (org == null) goto error;
            gPoint worg = Document.User2WorldMatrix.Transform(org);
            Vector dir = Direction as Vector;
            if (Direction is gPoint) dir = new Vector(worg, Document.User2WorldMatrix.Transform((gPoint)Direction));
            if (IsObjectUser(Direction))
            {
                ActionSectionClip act = new ActionSectionClip(org, Document.ActiveLayOut, null);
                Document.ActionAdd(act);
                Prompt("Direction:");
                StatusCode code = Document.ActionWaitToFinish(act, true);
                Prompt(null);
                gPoint p = act.Value as gPoint;
                if (code != StatusCode.Success || p == null) goto error;
                Vector along = new Vector(worg, Document.User2WorldMatrix.Transform(p));
                dir = Vector.CrossProduct(new Vector(0.0, 0.0, 1.0), along);
            }
            if (dir == null || !dir.Normalize()) goto error;
            vdSectionClip clip = Document.ActiveLayOut.Sections.Add(name);
            clip.OriginPoint = worg;
            clip.Direction = dir;
            clip.Enable = true;
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdAddSectionClip");
            return true;
        error:
            Document.RaiseActionError("CmdAddSectionClip");
            return false;
        }

        /// <summary>Writes text (asked when null) along the arc vdArc (picked when null), linked to it.</summary>
        public bool CmdArcAlignedText(object vdArc, string text)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdArcAlignedText")) return false;
            gPoint pick;
            vdArc arc = ArgFigure(vdArc, "Select an arc:", out pick) as vdArc;
            if (arc != null && text == null)
            {
                Prompt("Text:");
                text = Document.ActionUtility.getUserString();
                Prompt(null);
            }
            if (arc == null || string.IsNullOrEmpty(text)) goto error;
            vdArcAlignedText at = new vdArcAlignedText(Document);
            at.TextString = text;
            at.SetPropertiesFromArc(arc);
            at.ReferenceObj = arc;
            AddNewFigure(at, false);
            Document.RaiseActionEnd("CmdArcAlignedText");
            return true;
        error:
            Document.RaiseActionError("CmdArcAlignedText");
            return false;
        }

        /// <summary>Cuts a polyface by a curve; see CmdCutPolyface(object, object, object, object, object, bool).</summary>
        public bool CmdCutPolyface(object polyface, object curve, object sideToKeep, object CoverFaces)
        {
            return CmdCutPolyface(polyface, curve, sideToKeep, CoverFaces, null, false);
        }

        /// <summary>
        /// Cuts polyface (picked when null) by the vertical planes of curve (picked when null),
        /// keeping the side of sideToKeep (user coordinates, picked when null). CoverFaces (true
        /// when null) closes the cut with faces, visible edged when CoverFacesEdgesVisibility;
        /// KeepFacesVisibility (true when null) keeps the edge visibility of the cut faces.
        /// </summary>
        public bool CmdCutPolyface(object polyface, object curve, object sideToKeep, object CoverFaces, object KeepFacesVisibility, bool CoverFacesEdgesVisibility)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdCutPolyface")) return false;
            gPoint pick;
            vdPolyface pf = ArgFigure(polyface, "Select a polyface:", out pick) as vdPolyface;
            vdCurve cut = pf == null ? null : ArgFigure(curve, "Select the cutting curve:", out pick) as vdCurve;
            gPoint side = cut == null ? null : ArgPoint(sideToKeep, "Side to keep:", null);
            if (side == null) goto error;
            Document.UndoHistory.StoreUndoGroup(true, "CUTPOLYFACE");
            pf.Invalidate();
            bool done = pf.Cut(cut, Document.User2WorldMatrix.Transform(side), ArgBool(CoverFaces, true), CoverFacesEdgesVisibility, ArgBool(KeepFacesVisibility, true));
            Document.UndoHistory.StoreUndoGroup(false, "CUTPOLYFACE");
            if (!done) goto error;
            pf.Update();
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdCutPolyface");
            return true;
        error:
            Document.RaiseActionError("CmdCutPolyface");
            return false;
        }

        /// <summary>
        /// Hides the edges Edges (an Int32Array of face list indices, picked when null) of
        /// Polyface (picked when null).
        /// </summary>
        public bool CmdHidePolyfaceEdges(object Polyface, object Edges)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdHidePolyfaceEdges")) return false;
            gPoint pick;
            vdPolyface pf = ArgFigure(Polyface, "Select a polyface:", out pick) as vdPolyface;
            if (pf == null) goto error;
            Int32Array edges = Edges as Int32Array;
            if (IsObjectUser(Edges))
            {
                gPoint first = pick != null ? Document.World2PixelMatrix.Transform(Document.User2WorldMatrix.Transform(pick)) : new gPoint();
                MiviTro.Professional.ActionUtility.ActionPolyfaceEdgeSelect act = new MiviTro.Professional.ActionUtility.ActionPolyfaceEdgeSelect(Document.ActiveLayOut, pf, new System.Drawing.Point((int)first.x, (int)first.y));
                Document.ActionAdd(act);
                Prompt("Select edges:");
                StatusCode code = Document.ActionWaitToFinish(act, true);
                Prompt(null);
                edges = code == StatusCode.Success ? act.Value as Int32Array : null;
            }
            if (edges == null || edges.Count == 0) goto error;
            Int32Array faces = new Int32Array();
            foreach (int i in pf.FaceList) faces.Add(i);
            foreach (int e in edges)
                if (e >= 0 && e < faces.Count && e % 5 != 4) faces[e] = -Math.Abs(faces[e]);
            pf.FaceList = faces;
            pf.Update();
            pf.Invalidate();
            Document.RaiseActionEnd("CmdHidePolyfaceEdges");
            return true;
        error:
            Document.RaiseActionError("CmdHidePolyfaceEdges");
            return false;
        }

        /// <summary>
        /// Pushes or pulls the faces Faces (an Int32Array of face indices, picked when null) of
        /// Polyface (picked when null): the outline of each face is extruded by the distance the
        /// user gives.
        /// </summary>
        public bool CmdCurvePushPull(object Polyface, object Faces)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdCurvePushPull")) return false;
            gPoint pick;
            vdPolyface pf = ArgFigure(Polyface, "Select a polyface:", out pick) as vdPolyface;
            if (pf == null) goto error;
            Int32Array faces = Faces as Int32Array;
            if (IsObjectUser(Faces))
            {
                MiviTro.Professional.ActionUtility.ActionPolyfaceFaceSelect act = new MiviTro.Professional.ActionUtility.ActionPolyfaceFaceSelect(Document.ActiveLayOut, pf);
                Document.ActionAdd(act);
                Prompt("Select faces:");
                StatusCode code = Document.ActionWaitToFinish(act, true);
                Prompt(null);
                faces = code == StatusCode.Success ? act.Value as Int32Array : null;
            }
            if (faces == null || faces.Count == 0) goto error;
            object dist = ArgDouble(null, "Distance:", null, false);
            if (dist == null) goto error;
            Document.UndoHistory.StoreUndoGroup(true, "PUSHPULL");
            bool done = false;
            foreach (int f in faces)
            {
                if (f < 0 || f * 5 + 3 >= pf.FaceList.Count) continue;
                gPoints outline = new gPoints();
                for (int k = 0; k < 4; k++)
                {
                    int idx = Math.Abs(pf.FaceList[f * 5 + k]);
                    if (idx < 1 || idx > pf.VertexList.Count) continue;
                    gPoint p = pf.VertexList[idx - 1];
                    if (outline.Count == 0 || !outline[outline.Count - 1].AreEqual(p)) outline.Add(new gPoint(p));
                }
                if (outline.Count < 3) continue;
                outline.Add(new gPoint(outline[0]));
                vdPolyline pl = new vdPolyline(Document, outline);
                done |= pf.PushPull(pl, (double)dist);
            }
            Document.UndoHistory.StoreUndoGroup(false, "PUSHPULL");
            if (!done) goto error;
            pf.Update();
            Document.ActiveLayOut.Redraw(true);
            Document.RaiseActionEnd("CmdCurvePushPull");
            return true;
        error:
            Document.RaiseActionError("CmdCurvePushPull");
            return false;
        }

        /// <summary>Places the image of the file FileName (chosen in the open dialog when null) at InsertionPoint (picked when null), one drawing unit a pixel.</summary>
        public bool CmdImage(string FileName, object InsertionPoint)
        {
            if (Document == null) return false;
            if (FileName == null)
            {
                vdOpenSaveDialog dlg = new vdOpenSaveDialog(Document);
                FileName = dlg.GetOpenFileName(Document.ActionControl, 0, "", 0, "Image Files(*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif)|*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif||") as string;
            }
            if (string.IsNullOrEmpty(FileName)) return false;
            vdImageDef def = Document.Images.Add(FileName, FileName);
            if (def == null) return false;
            return CmdImage(new vdImage(Document, def, new gPoint(), 1.0, 0.0), InsertionPoint);
        }

        /// <summary>Places image (made for this document) with its insertion point at InsertionPoint (user coordinates, picked when null).</summary>
        public bool CmdImage(vdImage image, object InsertionPoint)
        {
            if (Document == null) return false;
            if (Document.RaiseActionStart("CmdImage")) return false;
            gPoint ins = image == null ? null : ArgPoint(InsertionPoint, "Insertion Point:", null);
            if (ins == null)
            {
                Document.RaiseActionError("CmdImage");
                return false;
            }
            image.InsertionPoint = ins;
            AddNewFigure(image, true);
            Document.RaiseActionEnd("CmdImage");
            return true;
        }

        /// <summary>
        /// Inserts the block mblockname (the insert block dialog is shown when null; an external
        /// drawing file is added as a block first when isxref) at mInsertionpoint with mscales (a
        /// gPoint of x, y, z scales) and mrotation (radians); those null are picked.
        /// </summary>
        public bool CmdInsertBlockDialog(string mblockname, bool isxref, object mInsertionpoint, object mscales, object mrotation)
        {
            if (Document == null) return false;
            if (mblockname == null) return CmdInsertBlockDialog();
            string name = mblockname;
            if (isxref)
            {
                name = MiviTro.Professional.Utilities.vdGlobals.GetFileNameWithoutExtension(mblockname);
                vdBlock xref = Document.Blocks.FindName(name);
                if (xref == null) { xref = Document.Blocks.Add(name); xref.ExternalReferencePath = mblockname; }
            }
            gPoint s = mscales as gPoint;
            return CmdInsert(name, mInsertionpoint, MiviTro.Professional.CommandActions.FollowMode.None, null,
                s != null ? (object)s.x : null, s != null ? (object)s.y : null, s != null ? (object)s.z : null, mrotation);
        }

        /// <summary>Shows the dimension styles dialog of the document.</summary>
        public bool CmdDimStyleDialog()
        {
            if (Document == null) return false;
            return CmdDialogs().GetDimStylesDialog();
        }
    }
}

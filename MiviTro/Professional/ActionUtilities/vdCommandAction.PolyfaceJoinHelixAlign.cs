using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.Components;
using MiviTro.Professional.Constants;
using MiviTro.Professional.CommandActions;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Render;

using MiviTro.Professional.Dialogs;

namespace MiviTro.Professional.ActionUtilities
{
    /// <summary>
    /// Contains action utility that will be used as action commands.
    ///The action commands are divided in utility classes.Per each fenberel suite module there are more than one utility class. The following list describes those,
    ///vdAction contains actions that refer to methods that execute actions on the vdrAXDocument class.
    ///vdFiguresAction contains methods that create new figures or actions that manipulate them.
    ///vdBlockActions contain action that implement Blocks manipulation (insert block,...).
    ///vdSelectAction contain actions that implement selection manipulation for the vdDocument and vdLayOut classes.
    ///vdTextAction contains actions that implement the text editor of fenberel.
    ///vdSTLAction contains actions that processes STL files.
    ///Use methods that are in this class if you would like to invoke a built in fenberel PlugIn method programmatically.
    ///All Methods in this class starting with Cmd represents commands that are historied for undo/redo and by default can be added in macros using vdCommandLine.
    ///All other methods are helper functions that return some kind of result to user.
    /// </summary>
    public sealed partial class vdCommandAction : BaseObject,IvdCommandAction
    {
        /// <summary>
        ///  combine two polyface meshes into one using a type of Boolean operation
        /// </summary>
        /// <param name="PolyfaceA">Input,first PolyFace</param>
        /// <param name="PolyfaceB">Input,Second PolyFace</param>
        /// <param name="operation">Input,type of boolean operation</param>
        /// <param name="DeleteSourceObjs">Input, delete or not source objects</param>
        /// <param name="MoveResultObj">Input,if true the resulting object is moved by the user</param>
        /// <returns>Boolean</returns>
        public Boolean CmdCombinePolyfaces(object PolyfaceA, object PolyfaceB, BooleanOperation operation, bool DeleteSourceObjs, bool MoveResultObj)
        {
            // A true result from RaiseActionStart means a handler cancelled the command, so the
            // command returns without raising end or error.
            if (Document != null && Document.RaiseActionStart("CmdCombinePolyfaces"))
                return false;

            vdPolyface polyA = null;
            vdPolyface polyB = null;

            if (IsObjectUser(PolyfaceA))
            {
                // The pick ignores locked layers, so meshes on locked layers can still serve as
                // inputs. A picked figure that is not a polyface leaves polyA null and ends in an
                // action error.
                gPoint Pt = null; vdFigure Fig = null;
                Prompt("Select first vdPolyface object:");
                StatusCode userStatus = Document.ActionUtility.getUserEntityIgnoreLockLayers(out Fig, out Pt);
                Prompt(null);
                if (userStatus == StatusCode.OK)
                    polyA = Fig as vdPolyface;
            }
            else if (PolyfaceA is vdPolyface)
            {
                polyA = PolyfaceA as vdPolyface;
            }

            if (polyA != null)
            {
                if (IsObjectUser(PolyfaceB))
                {
                    gPoint Pt = null; vdFigure Fig = null;
                    Prompt("Select second vdPolyface object:");
                    StatusCode userStatus = Document.ActionUtility.getUserEntityIgnoreLockLayers(out Fig, out Pt);
                    Prompt(null);
                    if (userStatus == StatusCode.OK)
                        polyB = Fig as vdPolyface;
                }
                else if (PolyfaceB is vdPolyface)
                {
                    polyB = PolyfaceB as vdPolyface;
                }

                if (polyB != null)
                {
                    // Undo recording is paused while the combined mesh is built, so the temporary
                    // faces are not logged. Only the later add, move and delete steps become
                    // undoable.
                    Document.UndoHistory.PushEnable(false);
                    vdPolyface res = new vdPolyface(Document);
                    res = res.CombinePolyfacesEx2(polyA, polyB, operation);
                    // An empty result still reaches RaiseActionEnd and returns true. Nothing is
                    // added and nothing is deleted.
                    if (res != null && res.FaceList.Count > 0)
                    {
                        // The pop happens only when the result has faces. An empty or null result
                        // leaves the pushed disable state unbalanced.
                        Document.UndoHistory.PopEnable();

                        Document.ActionLayout.Entities.AddItem(res);
                        Document.ActionDrawFigure(res);
                        if (MoveResultObj)
                        {
                            Box Limit = res.BoundingBox;
                            gPoint Orig = Limit.MidPoint;
                            // The bounding-box midpoint is in world coordinates. It is converted
                            // to user coordinates because CmdMove takes its base point in the user
                            // system.
                            Orig = Document.World2UserMatrix.Transform(Orig);
                            CmdMove(res, Orig, null);
                        }

                        if (DeleteSourceObjs)
                        {
                            // Source meshes are marked deleted, not removed, so the deletion can
                            // still be undone. Update and Invalidate refresh each mesh and redraw
                            // it.
                            polyA.Deleted = true;
                            polyB.Deleted = true;
                            polyA.Update();
                            polyA.Invalidate();
                            polyB.Update();
                            polyB.Invalidate();
                        }
                    }
                    if (Document != null)
                        Document.RaiseActionEnd("CmdCombinePolyfaces");

                    return true;
                }
            }

            if (Document != null)
                Document.RaiseActionError("CmdCombinePolyfaces");
            return false;
        }
        /// <summary>
        ///  combine two polyface meshes into one using a type of Boolean operation
        /// </summary>
        /// <param name="PolyfaceA">Input,first PolyFace</param>
        /// <param name="PolyfaceB">Input,Second PolyFace</param>
        /// <param name="operation">Input,type of boolean operation</param>
        /// <returns>Boolean</returns>
        public Boolean CmdCombinePolyfaces(object PolyfaceA, object PolyfaceB, BooleanOperation operation)
        {
            // By default the source meshes are kept and the user places the result interactively.
            return CmdCombinePolyfaces(PolyfaceA, PolyfaceB, operation, false, true);
        }

        /// <summary>
        /// STLoutEx
        /// </summary>
        /// <param name="doc">Input,vdDocument instance</param>
        public static void STLoutEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.STLout(null,null);
        }
        /// <summary>
        /// Saves all selected entities in ActiveLayOut in a stl file.   
        /// </summary>
        /// <param name="selection">Input,selection can be vdSelection,SelectionSetString or null to prompt user to make a selection</param>
        /// <param name="filename">Input file name or NULL to prompt user for a file name.</param>
        /// <returns>True if export succeeded else False</returns>
        public bool STLout(object selection, object filename)
        {
            if (Document != null && Document.RaiseActionStart("STLout")) return false;

            bool OK = CmdSelect(selection);
            if (OK)
            {
                string curfilename = "";
                if (IsObjectUser(filename))
                {
                    string format = "STL";
                    // The handler is attached only for this dialog call and detached right after.
                    // Otherwise every later save dialog in the document would be limited to STL.
                    Document.OnGetSaveFileFilterFormat += new vdDocument.GetSaveFileFilterFormatEventHandler(Document_OnGetSaveFileFilterFormat);
                    curfilename = Document.GetSaveFileNameDlg(Document.FileName, out format);
                    Document.OnGetSaveFileFilterFormat -= new vdDocument.GetSaveFileFilterFormatEventHandler(Document_OnGetSaveFileFilterFormat);
                    // A chosen name without a .stl extension is treated as a cancel, and the
                    // export fails.
                    if (curfilename != null && !MiviTro.Serialize.Activator.IsExtensionOf(curfilename, ".stl"))
                        curfilename = null;
                }
                else
                    curfilename = filename as string;

                if (curfilename != null)
                {
                    // CmdSelect leaves its result in the selection set named
                    // FENBEREL_PREVIOUS_SELSET. Adding a set under that name here retrieves it.
                    vdSelection Sel = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");

                    // The selection is merged into a separate temporary document, so the STL
                    // writer sees only the selected entities and not the whole drawing.
                    vdDocumentComponent tempComp = new vdDocumentComponent();
                    tempComp.Document.MergeSelection(Sel);

                    MiviTro.Professional.Serialize.vdSTL_Format sfrm = new MiviTro.Professional.Serialize.vdSTL_Format();
                    bool res = sfrm.Save(curfilename, tempComp.Document);
                    if (res == true)
                    {
                        if (Document != null)
                            Document.RaiseActionEnd("STLout");
                        return true;
                    }
                }
            }

            if (Document != null)
                Document.RaiseActionError("STLout");
            return false;
        }

        private void Document_OnGetSaveFileFilterFormat(ref string saveFilter)
        {
            saveFilter = "STL (*.stl)|*.stl";
        }

        /// <summary>
        /// cmd volume for evaluating volume through commandline
        /// </summary>
        /// <param name="doc">Input,vdDocument instance</param>
        public static void CmdVolumeEx(vdDocument doc)
        {
            gPoint cg = new gPoint();
            double vol = new vdCommandAction(doc).CmdVolume(null, out cg);
            // Zero and negative values, including the -1 failure code, print nothing.
            if (vol > 0)
            {
                doc.Prompt("\r\nVolume: " + vol.ToString() + " CenterOfMass:" + cg.ToString());
                doc.Prompt(null);
            }

        }
        /// <summary>
        /// Calculate the volume of a vdPolyface.The mesh should be closed 
        /// </summary>
        /// <param name="polyface">Input,vdPolyface instance or NULL to prompt user to make a selection</param>
        /// <param name="center">Output,gets the gravity center Poin</param>
        /// <returns>The volume</returns>
        public double CmdVolume(object polyface, out gPoint center)
        {
            // The centre is initialised first because an out parameter must be assigned on every
            // early-return path.
            center = new gPoint();
            if (Document != null && Document.RaiseActionStart("cmdVolume"))
                return -1;

            vdPolyface pol = null;
            if (IsObjectUser(polyface))
            {
                vdFigure fig = null;
                gPoint Pt = null;
                Document.Prompt("Select Closed Polyface:");
                StatusCode res = Document.ActionUtility.getUserEntity(out fig, out Pt);
                Document.Prompt(null);
                // A cancelled pick returns -1 without raising an action error. The same happens
                // when the picked figure is not a polyface.
                if (res != StatusCode.OK)
                    return -1;

                pol = fig as vdPolyface;
            }
            else if (polyface is vdPolyface)
            {
                pol = polyface as vdPolyface;
            }
            else
            {
                if (Document != null)
                    Document.RaiseActionError("cmdVolume");
                return -1;
            }

            if (pol == null)
                return -1;

            double vol = 0;
            // The validity flag is not checked, so the volume is returned whatever the mesh's
            // closure state is. Callers treat only a positive value as a result.
            Boolean isValid = pol.Volume(0, out vol, out center);

            if (Document != null)
                Document.RaiseActionEnd("cmdVolume");
            return vol;
        }
        
        /// <summary>
        /// Joins all selected entities into one or more polylines.
        /// </summary>
        /// <param name="doc">Input,vdDocument instance</param>
        public static void CmdJoinEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.CmdJoin(null);
        }
       
        /// <summary>
        /// Joins all selected entities into one or more polylines.
        /// </summary>
        /// <param name="SelSet">Input,make selection argument</param>
        /// <returns>True if one or more segments created else False</returns>
        public bool CmdJoin(object SelSet)
        {
            if (Document != null && Document.RaiseActionStart("CmdJoin"))
                return false;

            bool OK = CmdSelect(SelSet);
            if (!OK)
            {
                if (Document != null)
                    Document.RaiseActionError("CmdJoin");
                return false;
            }

            vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
            // All polylines and deletions from the loop go into one JOIN undo group, so a single
            // undo reverts the whole join.
            Document.UndoHistory.StoreUndoGroup(true, "JOIN");

            bool res = false;
            // Each pass builds one polyline from whatever chain it can join within the 0.0001
            // tolerance. Joined segments are removed from the set, so each pass works on fewer
            // items. The loop ends when no segment joins, which also covers an empty selection.
            while (true)
            {
                vdPolyline polyline = new vdPolyline();
                // The polyline is given the document without being registered, so it is not added
                // to the document until a chain is actually found.
                polyline.SetUnRegisterDocument(Document);
                polyline.setDocumentDefaults();
                // Hatch properties are cleared so the joined outline does not carry a fill.
                polyline.HatchProperties = null;
                vdEntities joinSegs = polyline.JoinEntities(selSet, 0.0001);
                if (joinSegs == null || joinSegs.Count == 0)
                    break;
                res = true;
                Document.ActiveLayOut.Entities.AddItem(polyline);
                foreach (vdFigure fig in joinSegs)
                {
                    selSet.RemoveItem(fig);
                    // Source segments are flagged deleted inside the undo group, not erased, so
                    // undo can restore them.
                    fig.Deleted = true;
                }
            }

            Document.UndoHistory.StoreUndoGroup(false, "JOIN");
            if (Document != null)
                Document.RaiseActionEnd("CmdJoin");
            return res;
        }
        /// <summary>
        /// CmdHelixEx
        /// </summary>
        /// <param name="doc">Input,vdDocument instance</param>
        public static void CmdHelixEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.CmdHelix(null, null, null,null);
        }
        /// <summary>
        /// Creates a vdHelix figure at 3d space.All arguments of this method may be object (if user will be
        /// prompted to a graphical point selection if Point argument is NULL or the respective value if Real is NULL).
        /// Or may be the actual values if user don't need to be prompted to make graphical selection.
        /// </summary>
        /// <param name="BaseCenter">Input,Base center point (x,y are centers of helical polar arrays.Z is the base height)</param>
        /// <param name="BaseRadius">Input,The base radius</param>
        /// <param name="TopRadius">Input,The top Radius</param>
        /// <param name="Height">Input,Helix Height</param>
        /// <returns>Boolean</returns>
        public Boolean CmdHelix(object BaseCenter, object BaseRadius, object TopRadius,object Height)
        {
            if (Document != null && Document.RaiseActionStart("CmdHelix"))
                return false;

            // The number of turns is fixed at 3. It is not a parameter and not prompted for.
            Double turns = 3;
            gPoint basecenter = null;
            if (IsObjectUser(BaseCenter))
            {
                Prompt("CenterPoint of Helix:");
                Object oPt = Document.ActionUtility.getUserPoint(); Prompt(null);
                if (oPt is gPoint)
                    basecenter = (gPoint)oPt;
            }
            else
                basecenter = BaseCenter as gPoint;

            if (basecenter == null)
            {
                if (Document != null)
                    Document.RaiseActionError("CmdHelix");
                return false;
            }

            double basercg = 0;
            double startAngle = 0;
            if (IsObjectUser(BaseRadius))
            {
                ActionCircle action = new ActionCircle(basecenter, Document.ActiveLayOut, BaseAction.valueType.Radius);
                Document.ActionAdd(action);
                Prompt("Base Radius and Start Angle:");
                StatusCode Action_Status = Document.ActionWaitToFinish(action, true);
                Prompt(null);
                if (Action_Status != StatusCode.OK)
                {
                    if (Document != null)
                        Document.RaiseActionError("CmdHelix");
                    return false;
                }
                gPoint WrldPt = action.Value as gPoint;
                // The radius is the 2D distance, so the picked point's height does not affect it.
                // The start angle is the direction from the centre to the picked point. A numeric
                // radius argument uses a start angle of 0.
                basercg = WrldPt.Distance2D(basecenter);
                startAngle = basecenter.GetAngle(WrldPt);
            }
            else if (BaseRadius is double)
            {
                basercg = (double)BaseRadius;
                startAngle = 0;
            }
            else
            {
                if (Document != null)
                    Document.RaiseActionError("CmdHelix");
                return false;
            }

            double toprcg = 0;
            if (IsObjectUser(TopRadius))
            {
                // Each later prompt shows a preview helix built from the values gathered so far.
                // The top radius must therefore be read before the height preview, which passes it
                // in.
                ActionHelix action = new ActionHelix(basecenter, basercg, Document.ActiveLayOut,startAngle,turns);
                Document.ActionAdd(action);
                Prompt("Top Radius:");
                StatusCode Action_Status = Document.ActionWaitToFinish(action, true);
                Prompt(null);
                if (Action_Status != StatusCode.OK)
                {
                    if (Document != null)
                        Document.RaiseActionError("CmdHelix");
                    return false;
                }
                toprcg = (double)action.Value;
            }
            else if (TopRadius is double)
            {
                toprcg = (double)TopRadius;
            }
            else
            {
                if (Document != null)
                    Document.RaiseActionError("CmdHelix");
                return false;
            }

            double height = 0;
            if (IsObjectUser(Height))
            {
                ActionHelix action = new ActionHelix(basecenter, basercg, Document.ActiveLayOut, startAngle, turns, toprcg, true);
                Document.ActionAdd(action);
                Prompt("Height:");
                StatusCode Action_Status = Document.ActionWaitToFinish(action, true);
                Prompt(null);
                if (Action_Status != StatusCode.OK)
                {
                    if (Document != null)
                        Document.RaiseActionError("CmdHelix");
                    return false;
                }
                height = (double)action.Value;
            }
            else if (Height is double)
            {
                height = (double)Height;
            }
            else
            {
                if (Document != null)
                    Document.RaiseActionError("CmdHelix");
                return false;
            }

            vdHelix fig = new vdHelix();
            // Undo recording is off while the helix's properties are set, so only its addition to
            // the layout is undoable.
            Document.UndoHistory.PushEnable(false);
            fig.SetUnRegisterDocument(Document);
            fig.InitializeProperties();
            fig.setDocumentDefaults();
            fig.BaseCenter = basecenter;
            fig.BaseRadius = basercg;
            fig.TopRadius = toprcg;
            fig.Turns = turns;
            fig.StartAngle = startAngle;
            fig.Height = height;
            // The inputs are in user coordinates. The finished helix is moved into world space
            // once, after all its properties are set.
            fig.Transformby(Document.User2WorldMatrix);
            Document.UndoHistory.PopEnable();
            
            Document.ActionLayout.Entities.AddItem(fig);
            Document.ActionDrawFigure(fig);
            if (Document != null)
                Document.RaiseActionEnd("CmdHelix");
            return true;
        }
        /// <summary>
        /// CmdAlignEx
        /// </summary>
        /// <param name="doc">Input,vdDocument instance</param>
        public static void CmdAlignEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.CmdAlign(null, null,null);
        }
        /// <summary>
        /// Moves and rotate a selection of entities to Scale (2d), Rotate (2d) and tilt(3d) in 3d space.
        /// </summary>
        /// <param name="SelSet">Input,selection can be vdSelection,SelectionSetString or null to prompt user to make a selection</param>
        /// <param name="Points">Input, Points can be actual values or object(in the later case user will prompted to a graphical point selection.
        ///  The actual values must be a gPoints of Count 2,4 or 6 where:
        ///  -Points only: gPoints[0] is the source 2D point and gPoints[1] is the destination point.
        ///  -all Points existing: gPoints[0] is the source base alignment 3D point, gPoints[1] is the 
        ///  destination base alignment 3D point, gPoints[2] is the source scale alignment 3D point and gPoints[3] the destination scale
        ///  alignment 3D point, in this type of alignment the 3D plane of the entity (or entities) is always parallel to XY World 3D plane (if the aligned entities are 3D faces or Meshes).
        ///  This method implements 3D Align in the same way that AutoCad does.
        ///  -gPoints[0] is the source base alignment 3D point, gPoints[1] is the destination base alignment 3D point, gPoints[2] is the source scale alignment 3D point 
        ///  gPoints[3] the destination scale alignment 3D point, gPoints[4] is the source 3D plane alignment point and gPoints[5] the destination 3d plane alignment Point.
        ///  The 3D plane of the entity (or entities) is not parallel to XY World 3D plane.
        ///  This method implements 3D Align in the same way that AutoCad does.
        /// </param>
        /// <param name="Scale">Input, used only if 4 gPoints are defined.If Scale is true then Scale transform is used else is not and the enitities are rotated only.</param>
        /// <returns>True if select succeed else False</returns>

        public Boolean CmdAlign(object SelSet, object Points, object Scale)
        {
            if (Document != null && Document.RaiseActionStart("CmdAlign"))
                return false;

            bool OK = Document.CommandAction.CmdSelect(SelSet);
            if (OK)
            {
                vdSelection selSet = Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");

                gPoints pts = null;
                if (IsObjectUser(Points))
                {
                    Prompt("Align Points:");
                    ActionAlign action = new ActionAlign(Document.ActiveLayOut);
                    Document.ActionAdd(action);
                    StatusCode Action_Status = Document.ActionWaitToFinish(action, true);
                    Prompt(null);
                    if (Action_Status != StatusCode.OK)
                    {
                        if (Document != null)
                            Document.RaiseActionError("CmdAlign");
                        return false;
                    }
                    pts = action.Value as gPoints;
                }
                else
                {
                    pts = Points as gPoints;
                }

                if (pts != null && pts.Count >= 2)
                {
                    double diffX = pts[1].x - pts[0].x;
                    double diffY = pts[1].y - pts[0].y;
                    double diffZ = pts[1].z - pts[0].z;

                    Document.UndoHistory.StoreUndoGroup(true, "ALIGN");
                    // Two or three points give a pure translation from pts[0] to pts[1]. Four or
                    // five points give scale and rotate. Six or more add a plane tilt. Points
                    // beyond the sixth are ignored.
                    if (pts.Count < 4)
                    {
                        selSet.Invalidate();
                        Matrix mtx = new Matrix();
                        mtx.TranslateMatrix(diffX, diffY, diffZ);
                        foreach (vdFigure ent in selSet)
                        {
                            // A reference object is transformed only when it reports that it
                            // should be for this selection. Every other figure is always
                            // transformed.
                            if (!(ent is IvdReferenceObj) || ((IvdReferenceObj)ent).ShouldBeTransformed(selSet, true))
                                ent.Transformby(mtx);
                        }
                    }
                    else if (pts.Count < 6)
                    {
                        bool lscale = true;
                        if (IsObjectUser(Scale))
                        {
                            Prompt("Scale? [Yes/No] <Yes>:");
                            Document.ActionUtility.SetAcceptedStringValues(new string[] { "Yes;Y;y", "No;N;n" }, "Yes");
                            string res = Document.ActionUtility.getUserString();
                            Prompt(null);
                            // Only an exact "Yes" turns scaling on. A null string, meaning the
                            // prompt was cancelled or empty, disables scaling.
                            if (res != null && res.Equals("Yes"))
                                lscale = true;
                            else
                                lscale = false;
                        }
                        else if (Scale is bool)
                        {
                            lscale = (bool)Scale;
                        }
                        else
                        {
                            if (Document != null)
                                Document.RaiseActionError("CmdAlign");
                            return false;
                        }

                        selSet.Invalidate();

                        Matrix mtx1 = new Matrix();
                        mtx1.TranslateMatrix(diffX, diffY, diffZ);

                        // The source scale point is first shifted by the base translation, so both
                        // vectors start at the destination base point pts[1]. The quaternion then
                        // holds only the rotation between the two directions.
                        gPoint trPt4 = mtx1.Transform(pts[2]);
                        Vector v21 = new Vector(pts[1] - trPt4);
                        Vector v22 = new Vector(pts[1] - pts[3]);
                        Quaternion q = new Quaternion(v21, v22);
                        Matrix rotate2 = new Matrix(q);
                        // The matrix built from the quaternion is inverted before use, so the
                        // applied rotation turns the translated source direction onto the
                        // destination direction.
                        rotate2.Invert();

                        // The scale is the ratio of destination to source scale-vector lengths,
                        // for example 6 / 3 = 2. Coincident points give zero or a division by
                        // zero, so a zero, infinite or NaN ratio falls back to 1 rather than
                        // collapsing or corrupting the geometry.
                        double scale = v22.Length / v21.Length;
                        if (Globals.AreEqualScale(scale, 0.0) || (Double.IsInfinity(scale)) || (Double.IsNaN(scale)))
                            scale = 1;
                        // The alignment maps the source base point to the origin, optionally
                        // scales uniformly, rotates, then moves onto the destination base point.
                        // The order matters: scaling or rotating before the first translation
                        // would pivot about the world origin instead of pts[0].
                        Matrix m = new Matrix();
                        m.TranslateMatrix(-pts[0].x, -pts[0].y, -pts[0].z);
                        if (lscale)
                            m.ScaleMatrix(scale, scale, scale);
                        m.Multiply(rotate2);
                        m.TranslateMatrix(pts[1].x, pts[1].y, pts[1].z);

                        foreach (vdFigure entity in selSet)
                        {
                            if (!(entity is IvdReferenceObj) || ((IvdReferenceObj)entity).ShouldBeTransformed(selSet, true))
                                entity.Transformby(m);
                        }
                    }
                    else if (pts.Count > 5)
                    {
                        selSet.Invalidate();
                        Matrix mtx1 = new Matrix();
                        mtx1.TranslateMatrix(diffX, diffY, diffZ);

                        gPoint trPt4 = mtx1.Transform(pts[2]);
                        Vector v21 = new Vector(pts[1] - trPt4);
                        Vector v22 = new Vector(pts[1] - pts[3]);
                        Quaternion q = new Quaternion(v21, v22);
                        Matrix rotate2 = new Matrix(q);
                        rotate2.Invert();

                        // The plane normals come from three points on each side, base, scale and
                        // plane point. The quaternion between the old and new normals tilts the
                        // selection out of the XY plane, and this tilt is applied before the
                        // in-plane rotation.
                        Vector zNew = new Vector();
                        zNew.CalculateExtrution(pts[1], pts[3], pts[5]);
                        Vector zOld = new Vector();
                        zOld.CalculateExtrution(pts[0], pts[2], pts[4]);

                        Quaternion q1 = new Quaternion(zOld, zNew);
                        Matrix rotate = new Matrix(q1);
                        rotate.Invert();
                        Matrix m = new Matrix();
                        m.TranslateMatrix(-pts[0].x, -pts[0].y, -pts[0].z);
                        m.Multiply(rotate);
                        m.Multiply(rotate2);
                        m.TranslateMatrix(pts[1].x, pts[1].y, pts[1].z);

                        foreach (vdFigure entity in selSet)
                        {
                            if (!(entity is IvdReferenceObj) || ((IvdReferenceObj)entity).ShouldBeTransformed(selSet, true))
                                entity.Transformby(m);
                        }
                    }
                    // The layout extents are widened to the moved selection's box so that
                    // zoom-extents still covers entities that moved outside the old limits.
                    Document.ActionLayout.Entities.AddBoxToExtents(selSet.GetBoundingBox());
                    Document.UndoHistory.StoreUndoGroup(false, "ALIGN");
                    selSet.Invalidate();

                    if (Document != null)
                        Document.RaiseActionEnd("CmdAlign");
                    return true;
                }
            }

            if (Document != null)
                Document.RaiseActionError("CmdAlign");
            return false;
        }
        /// <summary>
        /// Import pdf file into the current document. You can import all pages from the pdf file.
        /// </summary>
        /// <param name="Filename">Input,the full path of the pdf file you want to import. If null the dialog that prompts you to select  file will appear.</param>
        /// <returns>True if the process succeed else False.</returns>
        public bool CmdPDFImport(object Filename)
        {
            if (Document == null)
                return false;

            if (Document != null && Document.RaiseActionStart("CmdPDFImport"))
                return false;

            string strFileName = "";
            if (IsObjectUser(Filename))
            {
                vdOpenSaveDialog dlg = new vdOpenSaveDialog(Document);
                object ret = dlg.GetOpenFileName(Document.ActionControl, 0, "", 0, "PDF Files(*.pdf)|*.pdf||");
                strFileName = ret as string;
            }
            else
                strFileName = (string)Filename;

            // A cancelled dialog gives null, which is not equal to "", so it reaches the import
            // form.
            if (strFileName != "")
            {
                string resFilename = "";
                DialogResult Res = frmPDFImport.Show(Document, strFileName, true, true, out resFilename);
                bool lres = true;
                // Any result other than OK, including a cancelled form, returns false but still
                // raises the action end and not an error.
                if (Res == DialogResult.OK)
                    lres = true;
                else
                    lres = false;

                if (Document != null)
                    Document.RaiseActionEnd("CmdPDFImport");

                return lres;
            }

            if (Document != null)
                Document.RaiseActionError("CmdPDFImport");
            return false;
        }
        /// <summary>
        /// CmdPDFImportEx
        /// </summary>
        /// <param name="doc">Input,vdDocument instance</param>
        public static void CmdPDFImportEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.CmdPDFImport(null);
        }
         /// <summary>
        /// cmdAttachAllPDFPagesEx
        /// </summary>
        /// <param name="doc">Input,vdDocument instance</param>
        public static void cmdAttachAllPDFPagesEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.cmdAttachAllPDFPages(null, null, null, null, null, null);
        }
        
        /// <summary>
        /// cmdExportLayoutToModelEx
        /// </summary>
        /// <param name="doc">Input,vdDocument instance</param>
        public static void cmdExportLayoutToModelEx(vdDocument doc)
        {
            vdCommandAction act = new vdCommandAction(doc);
            act.CmdExportLayoutToModel(null, null);
        }
    }
}

/*
 * Exports entities to a new drawing file, inserts a block reference into the active layout, and
 * copies or cuts entities to the Windows clipboard. The full-length command overloads begin by
 * raising an action-start event, and a true result cancels them. They end by raising either an
 * action-end or an action-error event. Selection-based commands call CmdSelect first and then read
 * its result back from the document's "FENBEREL_PREVIOUS_SELSET" set, so that call must come
 * before the read. An object-typed argument is either a concrete value or a marker that
 * IsObjectUser recognises, in which case the value is asked from the user through prompts and
 * interactive actions. Cut is built on copy, and the shorter overloads forward fixed defaults to a
 * longer one.
 */
namespace MiviTro.Professional.ActionUtilities
{
    using Microsoft.Win32;
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using MiviTro.Actions;
    using MiviTro.Geometry;
    using MiviTro.Serialize;
    using MiviTro.Professional.CommandActions;
    using MiviTro.Professional.vdCollections;
    using MiviTro.Professional.vdFigures;
    using MiviTro.Professional.vdObjects;
    using MiviTro.Professional.vdPrimaries;
    using MiviTro.Professional.Utilities;

    public sealed partial class vdCommandAction : BaseObject, IvdCommandAction
    {
        /// <summary>
        /// Exports either a selection set or the entities of a named block to a new drawing file.
        /// SelSetOrBlockName is first tried as a selection, and only when CmdSelect fails and the
        /// argument is a string is it looked up as a block name. Returns true only when the
        /// temporary document was created and SaveAs reported success; otherwise returns false.
        /// </summary>
        public bool CmdWriteBlock(object SelSetOrBlockName, object OriginPoint, object FileName, object Version)
        {
            // A true result from RaiseActionStart cancels the command before any state is touched,
            // so no action-error event follows in that case.
            if (this.Document != null && this.Document.RaiseActionStart("CmdWriteBlock"))
            {
                return false;
            }
            string version = "";
            gPoint origin = new gPoint();
            vdSelection selection = new vdSelection();
            vdBlock block = null;
            selection.FreezeEvents = true;
            string fileName = "";
            // fromSelection steers the later steps. When true, the origin is asked for or taken
            // from OriginPoint and the active view's frozen layers are applied to the export. A
            // block source clears it and supplies the block's own origin instead.
            bool fromSelection = true;
            // CmdSelect leaves its result in the document's "FENBEREL_PREVIOUS_SELSET" set, which is
            // read back on the next line.
            bool succeeded = this.CmdSelect(SelSetOrBlockName);
            if (succeeded)
            {
                vdSelection previous = this.Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
                selection.AddRange(previous, vdSelection.AddItemCheck.Nochecking);
            }
            else if (SelSetOrBlockName is string)
            {
                string blockName = (string)SelSetOrBlockName;
                block = this.Document.Blocks.FindName(blockName);
                // External references are excluded, so an xref name ends with an empty set and the
                // error path. A block found here fixes the origin to the block's origin, and
                // OriginPoint is then ignored.
                if (block != null && !block.IsXref)
                {
                    fileName = blockName + ".vdml";
                    fromSelection = false;
                    origin.CopyFrom(block.Origin);
                    // EnableAll is pushed only while the block's entities are added and popped
                    // right after, so the document's previous lock-layer mode is back in force
                    // before anything else runs.
                    this.Document.LockLayerMethodStack.Push(vdDocument.LockLayerMethodEnum.EnableAll);
                    selection.AddRange(block.Entities, vdSelection.AddItemCheck.Nochecking);
                    this.Document.LockLayerMethodStack.Pop();
                }
            }
            // An empty set skips straight to the action error at the end. This covers a selection
            // with no items, a missing block and an external reference.
            if (selection.Count != 0)
            {
                // ok carries success through the following steps, and each later block runs only
                // while it stays true.
                bool ok = true;
                if (fromSelection)
                {
                    // For a selection source the origin is either picked interactively or must be
                    // a gPoint. Any other OriginPoint value, including null, fails the command.
                    if (this.IsObjectUser(OriginPoint))
                    {
                        this.Prompt("Origin Point:");
                        StatusCode userPoint = this.Document.ActionUtility.getUserPoint(out origin);
                        this.Prompt(null);
                        ok = userPoint == StatusCode.Success;
                    }
                    else
                    {
                        origin = OriginPoint as gPoint;
                        ok = origin != null;
                    }
                    if (ok)
                    {
                        // Picked and supplied points are treated as user coordinates and converted
                        // to world coordinates here. A block origin is used as stored, without
                        // this conversion.
                        origin = this.Document.User2WorldMatrix.Transform(origin);
                    }
                }
                if (ok)
                {
                    // The document's own version is the default. A non-empty string replaces it,
                    // while an empty string, as passed by the three-argument overload, keeps the
                    // default.
                    version = this.Document.Version;
                    if (this.IsObjectUser(Version))
                    {
                        version = this.Document.Version;
                    }
                    else if (Version is string || Version == null)
                    {
                        if (((string)Version) != "")
                        {
                            version = (string)Version;
                        }
                    }
                    if (this.IsObjectUser(FileName))
                    {
                        // The save dialog also returns a version through its out parameter, and
                        // that value replaces whatever was resolved above. A null file name from
                        // the dialog fails the command.
                        fileName = this.Document.GetSaveFileNameDlg("", out version);
                        ok = fileName != null;
                    }
                    else
                    {
                        // A supplied FileName must be a string, and it becomes the target path as
                        // given.
                        fileName = (string)FileName;
                    }
                }
                if (ok)
                {
                    selection.SetUnRegisterDocument(this.Document);
                    // The selection is turned into a separate document that exists only for this
                    // export. It is owned by this document while saving and is disposed before the
                    // method returns.
                    vdDocument document = this.Document.CreateFromSelection(selection);
                    if (document != null)
                    {
                        // Frozen layers of the active view are carried over only when exporting a
                        // selection, so a block export gets no layers frozen from the view.
                        if (fromSelection && this.Document.ActiveView != null)
                        {
                            this.Document.ActiveView.ApplyFrozenLayers(document);
                        }
                        document.ZoomExtents();
                        // The world-space origin resolved above becomes the saved drawing's base
                        // point.
                        document.BasePoint = origin;
                        document.InternalSetOwner(this.Document);
                        document.SetDocument(this.Document, false);
                        // Progress handlers are attached just around SaveAs and detached right
                        // after it, so the temporary document reports progress through this
                        // command only while it is being written.
                        document.OnProgress += new ProgressEventHandler(doc_OnProgress);
                        document.OnProgressStart += new ProgressStartEventHandler(doc_OnProgressStart);
                        document.OnProgressStop += new ProgressStopEventHandler(doc_OnProgressStop);
                        document.Version = version;
                        document.InsUnits = this.Document.InsUnits;
                        // The current document's InsUnits are the default. A block source with
                        // non-zero InsUnits overrides them, so zero counts as unset.
                        if (block != null && block.InsUnits != 0)
                        {
                            document.InsUnits = block.InsUnits;
                        }
                        // A preview image is rendered from the selection, using the active
                        // background colour and the preview size, only when the document's
                        // SaveImagePreview flag is set. Otherwise null is passed as the image.
                        succeeded = document.SaveAs(fileName, (this.Document.FileProperties.SaveImagePreview ? selection.ToImage(this.Document.ActiveRender.BkColor, null, document.FileProperties.ImagePreviewSize, null) : null));
                        document.OnProgress -= new ProgressEventHandler(doc_OnProgress);
                        document.OnProgressStart -= new ProgressStartEventHandler(doc_OnProgressStart);
                        document.OnProgressStop -= new ProgressStopEventHandler(doc_OnProgressStop);
                        if (this.Document != null)
                        {
                            this.Document.RaiseActionEnd("CmdWriteBlock");
                        }
                        // The temporary document is detached and disposed whether or not SaveAs
                        // succeeded, and only after that is the save result checked.
                        document.InternalSetOwner(null);
                        document.Dispose();
                        if (succeeded)
                        {
                            return true;
                        }
                    }
                }
            }
            if (this.Document != null)
            {
                this.Document.RaiseActionError("CmdWriteBlock");
            }
            return false;
        }

        /// <summary>
        /// Passes an empty version, which keeps the current document's version unless the save
        /// dialog supplies another.
        /// </summary>
        public bool CmdWriteBlock(object SelSetOrBlockName, object OriginPoint, object FileName)
        {
            return this.CmdWriteBlock(SelSetOrBlockName, OriginPoint, FileName, "");
        }

        /// <summary>
        /// Static entry point that opens the insert-block dialog through a new command action bound
        /// to doc.
        /// </summary>
        public static void InsertEx(vdDocument doc)
        {
            new vdCommandAction(doc).CmdInsertBlockDialog();
        }

        /// <summary>
        /// ScaleZ is fixed as a boxed 1.0, so the uniform scale prompt cannot run. When X and Y are
        /// user markers they are asked one at a time.
        /// </summary>
        public bool CmdInsert(object BlockName, object InsertionPoint, object ScaleX, object ScaleY, object angle)
        {
            return this.CmdInsert(BlockName, InsertionPoint, ScaleX, ScaleY, 1.0, angle);
        }
        /// <summary>
        /// Uses FollowMode.None and no follow target for the insertion-point pick.
        /// </summary>
        internal bool CmdInsert(object BlockName, object InsertionPoint, object ScaleX, object ScaleY, object ScaleZ, object angle)
        {
            return this.CmdInsert(BlockName, InsertionPoint, MiviTro.Professional.CommandActions.FollowMode.None, null, ScaleX, ScaleY, ScaleZ, angle);
        }
        /// <summary>
        /// Builds a block reference and gathers, in order, its insertion point, scale factors and
        /// rotation. Each value comes from its argument, or interactively when the argument is a
        /// user marker. After every accepted input the full property set is re-applied, so the
        /// insert held in the working selection, which each later interactive action receives,
        /// carries every value gathered so far. All edits are bracketed by an INSERT undo group.
        /// </summary>
        public bool CmdInsert(object BlockName, object InsertionPoint, FollowMode followMode, object FollowTarget, object ScaleX, object ScaleY, object ScaleZ, object angle)
        {
            if (this.Document == null)
            {
                return false;
            }
            if (this.Document.RaiseActionStart("CmdInsert"))
            {
                return false;
            }
            gPoint pt = new gPoint();
            // Opens the INSERT undo group. Both exits below close it with StoreUndoGroup(false,
            // ...), so once it is opened here it is closed on success and on every failure.
            this.Document.UndoHistory.StoreUndoGroup(true, "INSERT");
            bool ok = true;
            if (this.IsObjectUser(BlockName))
            {
                this.Prompt("Block Name:");
                BlockName = this.Document.ActionUtility.getUserString();
                this.Prompt(null);
                // A null or empty name from the prompt fails the command without creating an
                // insert.
                if ((BlockName == null) || (((string)BlockName) == ""))
                {
                    ok = false;
                }
            }
            else
            {
                BlockName = (string)BlockName;
            }
            // A null insert skips every input step and falls through to the error path.
            vdInsert block = ok ? this.CreateInsertObject(new gPoint(), (string)BlockName, 1.0, 1.0, 0.0) : null;
            if (block != null)
            {
                // Unit scales and zero rotation are the defaults for any argument that is not a
                // boxed double, and this includes user markers before their values are asked.
                double scaleX = 1.0;
                double scaleY = 1.0;
                double scaleZ = 1.0;
                double rotation = 0.0;
                if ((InsertionPoint != null) && (InsertionPoint is gPoint))
                {
                    pt = (gPoint)InsertionPoint;
                }
                if (ScaleX is double)
                {
                    scaleX = (double)ScaleX;
                }
                if (ScaleY is double)
                {
                    scaleY = (double)ScaleY;
                }
                if (ScaleZ is double)
                {
                    scaleZ = (double)ScaleZ;
                }
                if (angle is double)
                {
                    rotation = (double)angle;
                }
                // InsUnitScale multiplies every scale factor before it is stored. With an
                // InsUnitScale of 2.0 and a requested X scale of 1.5, Xscale becomes 3.0.
                double insUnitScale = block.Block.InsUnitScale;
                // First application of the properties, so the insert has its shape before it is
                // placed into the selection handed to the interactive actions.
                block.InitializeProperties();
                block.setDocumentDefaults();
                block.InsertionPoint = pt;
                block.Xscale = scaleX * insUnitScale;
                block.Yscale = scaleY * insUnitScale;
                block.Zscale = scaleZ * insUnitScale;
                block.Rotation = rotation;
                // Values are set in user coordinates and then moved into world space with
                // User2WorldMatrix. Attributes are removed and rebuilt from their defaults on
                // every application.
                block.Transformby(this.Document.User2WorldMatrix);
                block.Attributes.RemoveAll();
                block.CreateDefaultAttributes();
                block.Update();
                vdSelection selection = new vdSelection();
                selection.FreezeEvents = true;
                selection.AddItem(block, false, vdSelection.AddItemCheck.Nochecking);
                // A user marker starts a translation action on the selection. Otherwise
                // InsertionPoint must be a gPoint, or the command fails.
                if (this.IsObjectUser(InsertionPoint))
                {
                    ActionGetTranfromSelection pointAction = new ActionGetTranfromSelection(new gPoint(), this.Document.ActiveLayOut, selection, ActionTransformParameter.Translation);
                    pointAction.ValueTypeProp = MiviTro.Actions.BaseAction.valueType.Point;
                    // The bounding action is created with a curve prompt, followMode and
                    // FollowTarget, and is attached to the point action before that action is
                    // queued.
                    pointAction.SetBoundingAction(MiviTro.Professional.CommandActions.BoundingAction.ActionCreate("Select bounding curve:", followMode, FollowTarget, this.Document, pointAction, selection));
                    this.Prompt("Insertion Point:");
                    this.Document.ActionAdd(pointAction);
                    // Blocks until the action finishes. Any status other than Success, or a value
                    // that is not a gPoint, fails the command.
                    StatusCode code = this.Document.ActionWaitToFinish(pointAction, true);
                    this.Prompt(null);
                    if ((code != StatusCode.Success) || !(pointAction.Value is gPoint))
                    {
                        ok = false;
                    }
                    else
                    {
                        pt = new gPoint((gPoint)pointAction.Value);
                        block.InitializeProperties();
                        block.setDocumentDefaults();
                        block.InsertionPoint = pt;
                        block.Xscale = scaleX * insUnitScale;
                        block.Yscale = scaleY * insUnitScale;
                        block.Zscale = scaleZ * insUnitScale;
                        block.Rotation = rotation;
                        block.Transformby(this.Document.User2WorldMatrix);
                        block.Attributes.RemoveAll();
                        block.CreateDefaultAttributes();
                        block.Update();
                    }
                }
                else
                {
                    pt = InsertionPoint as gPoint;
                    if (pt == null)
                    {
                        ok = false;
                    }
                    else
                    {
                        block.InitializeProperties();
                        block.setDocumentDefaults();
                        block.InsertionPoint = pt;
                        block.Xscale = scaleX * insUnitScale;
                        block.Yscale = scaleY * insUnitScale;
                        block.Zscale = scaleZ * insUnitScale;
                        block.Rotation = rotation;
                        block.Transformby(this.Document.User2WorldMatrix);
                        block.Attributes.RemoveAll();
                        block.CreateDefaultAttributes();
                        block.Update();
                    }
                }
                if (ok)
                {
                    // A single uniform factor is asked only when all three scale arguments are
                    // user markers and are the same object. The == operator on object arguments
                    // compares references, so three distinct marker objects take the per-axis
                    // branch.
                    if (((this.IsObjectUser(ScaleX) && this.IsObjectUser(ScaleY)) && this.IsObjectUser(ScaleZ)) && ((ScaleX == ScaleY) && (ScaleX == ScaleZ)))
                    {
                        // GetUserDefaultValueDouble supplies the default shown in angle brackets
                        // and offered to the action as an accepted value. A null default gives a
                        // bare prompt.
                        object defaultScale = this.GetUserDefaultValueDouble(ScaleX);
                        if (defaultScale != null)
                        {
                            this.Prompt(string.Format("Scale Factor:<{0}>", defaultScale.ToString()));
                        }
                        else
                        {
                            this.Prompt("Scale Factor:");
                        }
                        // The scale action starts at the insertion point and is aligned to the
                        // current rotation through the Vector argument.
                        ActionGetTranfromSelection scaleAction = new ActionGetTranfromSelection(pt, this.Document.ActiveLayOut, selection, ActionTransformParameter.ScaleXY, new Vector(rotation));
                        scaleAction.SetScaleMode(this.Document.ActionScaleMode, 1.0);
                        scaleAction.SetAcceptedStringValues(null, defaultScale);
                        this.Document.ActionAdd(scaleAction);
                        StatusCode scaleCode = this.Document.ActionWaitToFinish(scaleAction, true);
                        this.Prompt(null);
                        if (scaleCode != StatusCode.Success)
                        {
                            ok = false;
                        }
                        else if (scaleAction.Value is gPoint)
                        {
                            // A picked point sets all three scales to its 3D distance from the
                            // insertion point. From (0,0,0) to (3,4,0) the factor is 5. A typed
                            // number is used as is, and any other value fails the command.
                            double distance = gPoint.Distance3D(pt, (gPoint)scaleAction.Value);
                            scaleY = distance;
                            scaleX = distance;
                            scaleZ = distance;
                            block.InitializeProperties();
                            block.setDocumentDefaults();
                            block.InsertionPoint = pt;
                            block.Xscale = scaleX * insUnitScale;
                            block.Yscale = scaleY * insUnitScale;
                            block.Zscale = scaleZ * insUnitScale;
                            block.Rotation = rotation;
                            block.Transformby(this.Document.User2WorldMatrix);
                            block.Attributes.RemoveAll();
                            block.CreateDefaultAttributes();
                            block.Update();
                        }
                        else if (scaleAction.Value is double)
                        {
                            double factor = (double)scaleAction.Value;
                            scaleY = factor;
                            scaleX = factor;
                            scaleZ = factor;
                            block.InitializeProperties();
                            block.setDocumentDefaults();
                            block.InsertionPoint = pt;
                            block.Xscale = scaleX * insUnitScale;
                            block.Yscale = scaleY * insUnitScale;
                            block.Zscale = scaleZ * insUnitScale;
                            block.Rotation = rotation;
                            block.Transformby(this.Document.User2WorldMatrix);
                            block.Attributes.RemoveAll();
                            block.CreateDefaultAttributes();
                            block.Update();
                        }
                        else
                        {
                            ok = false;
                        }
                    }
                    else
                    {
                        // Each axis whose argument is a user marker is asked in turn, X then Y
                        // then Z. Each later step runs only while ok is still true.
                        if (this.IsObjectUser(ScaleX))
                        {
                            object defaultScaleX = this.GetUserDefaultValueDouble(ScaleX);
                            if (defaultScaleX != null)
                            {
                                this.Prompt(string.Format("Scale Factor X:<{0}>", defaultScaleX.ToString()));
                            }
                            else
                            {
                                this.Prompt("Scale Factor X:");
                            }
                            ActionGetTranfromSelection scaleXAction = new ActionGetTranfromSelection(pt, this.Document.ActiveLayOut, selection, ActionTransformParameter.ScaleX, new Vector(rotation));
                            scaleXAction.SetScaleMode(this.Document.ActionScaleMode, 1.0);
                            scaleXAction.SetAcceptedStringValues(null, defaultScaleX);
                            this.Document.ActionAdd(scaleXAction);
                            StatusCode scaleXCode = this.Document.ActionWaitToFinish(scaleXAction, true);
                            this.Prompt(null);
                            if (scaleXCode != StatusCode.Success)
                            {
                                ok = false;
                            }
                            else if (scaleXAction.Value is gPoint)
                            {
                                // A picked point gives the distance from the insertion point as
                                // the X factor. Only X changes here, and Y and Z keep their
                                // current values.
                                scaleX = gPoint.Distance3D(pt, (gPoint)scaleXAction.Value);
                                block.InitializeProperties();
                                block.setDocumentDefaults();
                                block.InsertionPoint = pt;
                                block.Xscale = scaleX * insUnitScale;
                                block.Yscale = scaleY * insUnitScale;
                                block.Zscale = scaleZ * insUnitScale;
                                block.Rotation = rotation;
                                block.Transformby(this.Document.User2WorldMatrix);
                                block.Attributes.RemoveAll();
                                block.CreateDefaultAttributes();
                                block.Update();
                            }
                            else if (scaleXAction.Value is double)
                            {
                                scaleX = (double)scaleXAction.Value;
                                block.InitializeProperties();
                                block.setDocumentDefaults();
                                block.InsertionPoint = pt;
                                block.Xscale = scaleX * insUnitScale;
                                block.Yscale = scaleY * insUnitScale;
                                block.Zscale = scaleZ * insUnitScale;
                                block.Rotation = rotation;
                                block.Transformby(this.Document.User2WorldMatrix);
                                block.Attributes.RemoveAll();
                                block.CreateDefaultAttributes();
                                block.Update();
                            }
                            else
                            {
                                ok = false;
                            }
                        }
                        else
                        {
                            // A non-marker ScaleX is unboxed directly. This succeeds only for a
                            // boxed double, and any other value, including null, throws rather
                            // than returning false.
                            scaleX = (double)ScaleX;
                        }
                        if (ok)
                        {
                            // Same pattern for Y: the result changes only scaleY, and the insert
                            // is re-applied with the X value found above.
                            if (this.IsObjectUser(ScaleY))
                            {
                                object defaultScaleY = this.GetUserDefaultValueDouble(ScaleY);
                                if (defaultScaleY != null)
                                {
                                    this.Prompt(string.Format("Scale Factor Y:<{0}>", defaultScaleY.ToString()));
                                }
                                else
                                {
                                    this.Prompt("Scale Factor Y:");
                                }
                                ActionGetTranfromSelection scaleYAction = new ActionGetTranfromSelection(pt, this.Document.ActiveLayOut, selection, ActionTransformParameter.ScaleY, new Vector(rotation));
                                scaleYAction.SetScaleMode(this.Document.ActionScaleMode, 1.0);
                                scaleYAction.SetAcceptedStringValues(null, defaultScaleY);
                                this.Document.ActionAdd(scaleYAction);
                                StatusCode scaleYCode = this.Document.ActionWaitToFinish(scaleYAction, true);
                                this.Prompt(null);
                                if (scaleYCode != StatusCode.Success)
                                {
                                    ok = false;
                                }
                                else if (scaleYAction.Value is gPoint)
                                {
                                    scaleY = gPoint.Distance3D(pt, (gPoint)scaleYAction.Value);
                                    block.InitializeProperties();
                                    block.setDocumentDefaults();
                                    block.InsertionPoint = pt;
                                    block.Xscale = scaleX * insUnitScale;
                                    block.Yscale = scaleY * insUnitScale;
                                    block.Zscale = scaleZ * insUnitScale;
                                    block.Rotation = rotation;
                                    block.Transformby(this.Document.User2WorldMatrix);
                                    block.Attributes.RemoveAll();
                                    block.CreateDefaultAttributes();
                                    block.Update();
                                }
                                else if (scaleYAction.Value is double)
                                {
                                    scaleY = (double)scaleYAction.Value;
                                    block.InitializeProperties();
                                    block.setDocumentDefaults();
                                    block.InsertionPoint = pt;
                                    block.Xscale = scaleX * insUnitScale;
                                    block.Yscale = scaleY * insUnitScale;
                                    block.Zscale = scaleZ * insUnitScale;
                                    block.Rotation = rotation;
                                    block.Transformby(this.Document.User2WorldMatrix);
                                    block.Attributes.RemoveAll();
                                    block.CreateDefaultAttributes();
                                    block.Update();
                                }
                                else
                                {
                                    ok = false;
                                }
                            }
                            else
                            {
                                // Unboxed like ScaleX, so only a boxed double is accepted here.
                                scaleY = (double)ScaleY;
                            }
                        }
                        if (ok)
                        {
                            // Same pattern for Z: the result changes only scaleZ, and the X and Y
                            // values found above are kept.
                            if (this.IsObjectUser(ScaleZ))
                            {
                                object defaultScaleZ = this.GetUserDefaultValueDouble(ScaleZ);
                                if (defaultScaleZ != null)
                                {
                                    this.Prompt(string.Format("Scale Factor Z:<{0}>", defaultScaleZ.ToString()));
                                }
                                else
                                {
                                    this.Prompt("Scale Factor Z:");
                                }
                                ActionGetTranfromSelection scaleZAction = new ActionGetTranfromSelection(pt, this.Document.ActiveLayOut, selection, ActionTransformParameter.ScaleY, new Vector(rotation));
                                scaleZAction.SetScaleMode(this.Document.ActionScaleMode, 1.0);
                                scaleZAction.SetAcceptedStringValues(null, defaultScaleZ);
                                this.Document.ActionAdd(scaleZAction);
                                StatusCode scaleZCode = this.Document.ActionWaitToFinish(scaleZAction, true);
                                this.Prompt(null);
                                if (scaleZCode != StatusCode.Success)
                                {
                                    ok = false;
                                }
                                else if (scaleZAction.Value is gPoint)
                                {
                                    scaleZ = gPoint.Distance3D(pt, (gPoint)scaleZAction.Value);
                                    block.InitializeProperties();
                                    block.setDocumentDefaults();
                                    block.InsertionPoint = pt;
                                    block.Xscale = scaleX * insUnitScale;
                                    block.Yscale = scaleY * insUnitScale;
                                    block.Zscale = scaleZ * insUnitScale;
                                    block.Rotation = rotation;
                                    block.Transformby(this.Document.User2WorldMatrix);
                                    block.Attributes.RemoveAll();
                                    block.CreateDefaultAttributes();
                                    block.Update();
                                }
                                else if (scaleZAction.Value is double)
                                {
                                    scaleZ = (double)scaleZAction.Value;
                                    block.InitializeProperties();
                                    block.setDocumentDefaults();
                                    block.InsertionPoint = pt;
                                    block.Xscale = scaleX * insUnitScale;
                                    block.Yscale = scaleY * insUnitScale;
                                    block.Zscale = scaleZ * insUnitScale;
                                    block.Rotation = rotation;
                                    block.Transformby(this.Document.User2WorldMatrix);
                                    block.Attributes.RemoveAll();
                                    block.CreateDefaultAttributes();
                                    block.Update();
                                }
                                else
                                {
                                    ok = false;
                                }
                            }
                            else
                            {
                                // Unboxed like ScaleX, so only a boxed double is accepted here.
                                scaleZ = (double)ScaleZ;
                            }
                        }
                    }
                }
                // Rotation is asked last, so the direction action works on an insert that is
                // already placed and scaled.
                if (ok)
                {
                    if (this.IsObjectUser(angle))
                    {
                        object defaultAngle = this.GetUserDefaultValueDouble(angle);
                        if (defaultAngle != null)
                        {
                            // The default angle is shown formatted with the document's angular
                            // units, while the value offered to the action stays the raw double.
                            this.Prompt(string.Format("Rotation Angle:<{0}>", this.Document.aunits.FormatAngle((double)defaultAngle)));
                        }
                        else
                        {
                            this.Prompt("Rotation Angle:");
                        }
                        ActionGetTranfromSelection angleAction = new ActionGetTranfromSelection(pt, this.Document.ActiveLayOut, selection, ActionTransformParameter.Direction);
                        angleAction.SetAcceptedStringValues(null, defaultAngle);
                        this.Document.ActionAdd(angleAction);
                        StatusCode angleCode = this.Document.ActionWaitToFinish(angleAction, true);
                        this.Prompt(null);
                        if (angleCode != StatusCode.Success)
                        {
                            ok = false;
                        }
                        else if (angleAction.Value is gPoint)
                        {
                            // A picked point gives the angle of the direction from the insertion
                            // point to that point. A typed value is taken directly, and anything
                            // else fails the command.
                            rotation = Globals.GetAngle(pt, (gPoint)angleAction.Value);
                            block.InitializeProperties();
                            block.setDocumentDefaults();
                            block.InsertionPoint = pt;
                            block.Xscale = scaleX * insUnitScale;
                            block.Yscale = scaleY * insUnitScale;
                            block.Zscale = scaleZ * insUnitScale;
                            block.Rotation = rotation;
                            block.Transformby(this.Document.User2WorldMatrix);
                            block.Attributes.RemoveAll();
                            block.CreateDefaultAttributes();
                            block.Update();
                        }
                        else if (angleAction.Value is double)
                        {
                            rotation = (double)angleAction.Value;
                            block.InitializeProperties();
                            block.setDocumentDefaults();
                            block.InsertionPoint = pt;
                            block.Xscale = scaleX * insUnitScale;
                            block.Yscale = scaleY * insUnitScale;
                            block.Zscale = scaleZ * insUnitScale;
                            block.Rotation = rotation;
                            block.Transformby(this.Document.User2WorldMatrix);
                            block.Attributes.RemoveAll();
                            block.CreateDefaultAttributes();
                            block.Update();
                        }
                        else
                        {
                            ok = false;
                        }
                    }
                    else
                    {
                        // A non-marker angle is unboxed, and only a boxed double succeeds.
                        rotation = (double)angle;
                    }
                }
                if (ok)
                {
                    // The final application runs with undo recording switched off, so within the
                    // INSERT group only the addition of the insert to the layout below is
                    // recorded. PopEnable restores the previous setting.
                    this.Document.UndoHistory.PushEnable(false);
                    block.SetUnRegisterDocument(this.Document);
                    block.InitializeProperties();
                    block.setDocumentDefaults();
                    block.InsertionPoint = pt;
                    block.Xscale = scaleX * insUnitScale;
                    block.Yscale = scaleY * insUnitScale;
                    block.Zscale = scaleZ * insUnitScale;
                    block.Rotation = rotation;
                    block.Transformby(this.Document.User2WorldMatrix);
                    block.Attributes.RemoveAll();
                    block.CreateDefaultAttributes();
                    block.Update();
                    this.Document.UndoHistory.PopEnable();
                    // The insert joins the layout only here, so on every failure path it is never
                    // added.
                    this.Document.ActionLayout.Entities.AddItem(block);
                    this.Document.UndoHistory.StoreUndoGroup(false, "INSERT");
                    this.Document.ActionDrawFigure(block);
                    this.Document.RaiseActionEnd("CmdInsert");
                    return true;
                }
            }
            // Closes the undo group opened at the start and raises the error event. Document
            // cannot be null here, because the method returns at its first check otherwise.
            if (this.Document != null)
            {
                this.Document.UndoHistory.StoreUndoGroup(false, "INSERT");
                this.Document.RaiseActionError("CmdInsert");
            }
            return false;
        }
        /// <summary>
        /// Static entry point that passes null as the selection argument to the one-argument copy.
        /// </summary>
        public static void ClipCopyEx(vdDocument doc)
        {
            new vdCommandAction(doc).CmdClipCopy(null);
        }

        [UIPermission(SecurityAction.Assert, Clipboard=UIPermissionClipboard.AllClipboard)]
        public bool CmdClipCopy(object SelectionSet, int BasePoint)
        {
            if (this.Document != null && this.Document.RaiseActionStart("CmdClipCopy"))
            {
                return false;
            }
            if (this.CmdSelect(SelectionSet))
            {
                gPoint min;
                vdSelection selection = this.Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
                Box boundingBox = selection.GetBoundingBox();
                // BasePoint picks one of nine bounding-box positions laid out like a numeric
                // keypad: 1 to 3 run along the bottom from left to right, 4 to 6 across the
                // middle, and 7 to 9 along the top. The value 5 and any unlisted value give the
                // centre.
                switch (BasePoint)
                {
                    case 1:
                        min = boundingBox.Min;
                        break;

                    case 2:
                        min = new gPoint(boundingBox.MidPoint.x, boundingBox.Bottom, boundingBox.LowerRight.z);
                        break;

                    case 3:
                        min = boundingBox.LowerRight;
                        break;

                    case 4:
                        min = new gPoint(boundingBox.Left, boundingBox.MidPoint.y, boundingBox.MidPoint.z);
                        break;

                    case 5:
                        min = boundingBox.MidPoint;
                        break;

                    case 6:
                        min = new gPoint(boundingBox.Right, boundingBox.MidPoint.y, boundingBox.MidPoint.z);
                        break;

                    case 7:
                        min = boundingBox.UpperLeft;
                        break;

                    case 8:
                        min = new gPoint(boundingBox.MidPoint.x, boundingBox.UpperLeft.y, boundingBox.ZMax);
                        break;

                    case 9:
                        min = boundingBox.Max;
                        break;

                    default:
                        min = boundingBox.MidPoint;
                        break;
                }
                // The image size comes from the per-user registry values ClipImageWidth and
                // ClipImageHeight, with the preview size as the default. int.Parse throws if a
                // stored value is not an integer.
                string defaultWidth = this.Document.FileProperties.ImagePreviewSize.Width.ToString();
                string defaultHeight = this.Document.FileProperties.ImagePreviewSize.Height.ToString();
                int width = int.Parse(vdGlobals.getuservalue(Registry.CurrentUser, "ClipImageWidth", defaultWidth));
                int height = int.Parse(vdGlobals.getuservalue(Registry.CurrentUser, "ClipImageHeight", defaultHeight));
                // The bounding-box point is already in world space and is passed on with
                // World2UserMatrix and the document's clipboard format to build the data object.
                DataObject data = selection.ToDataObject(this.Document.World2UserMatrix, min, new Size(width, height), this.Document.FileProperties.ClipboardFormat);
                Clipboard.SetDataObject(data);
                if (this.Document != null)
                {
                    this.Document.RaiseActionEnd("CmdClipCopy");
                }
                return true;
            }
            // This fallback runs when nothing could be selected. The memory bitmap is saved as BMP
            // into a stream.
            if (this.Document.GlobalRenderProperties.GraphicsContext.MemoryBitmap != null)
            {
                DataObject dataObj = new DataObject();
                MemoryStream bmpData = new MemoryStream();
                this.Document.GlobalRenderProperties.GraphicsContext.MemoryBitmap.Save(bmpData, ImageFormat.Bmp);
                byte[] buffer = bmpData.ToArray();
                bmpData.Close();
                // A BMP file starts with a 14-byte file header that the DIB clipboard format does
                // not contain, so a new stream is opened over the same bytes from offset 14
                // onward. For a 1,000-byte file that leaves 986 bytes.
                bmpData = new MemoryStream(buffer, 14, buffer.Length - 14);
                dataObj.SetData(DataFormats.Dib, bmpData);
                Clipboard.SetDataObject(dataObj);
                if (this.Document != null)
                {
                    this.Document.RaiseActionEnd("CmdClipCopy");
                }
                return true;
            }
            // Reached only when selection failed and there is no memory bitmap.
            if (this.Document != null)
            {
                this.Document.RaiseActionError("CmdClipCopy");
            }
            return false;
        }

        [UIPermission(SecurityAction.Assert, Clipboard = UIPermissionClipboard.AllClipboard)]
        public bool CmdClipCopy(object SelectionSet, object BasePoint)
        {
            if (this.Document != null && this.Document.RaiseActionStart("CmdClipCopy"))
            {
                return false;
            }
            if (this.CmdSelect(SelectionSet))
            {
                gPoint userPoint = null;
                bool hasPoint;
                vdSelection selection = this.Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
                if (this.IsObjectUser(BasePoint))
                {
                    this.Prompt("From Point:");
                    StatusCode returnStatus = this.Document.ActionUtility.getUserPoint(out userPoint);
                    this.Prompt(null);
                    hasPoint = returnStatus == StatusCode.Success;
                }
                else
                {
                    userPoint = BasePoint as gPoint;
                    hasPoint = userPoint != null;
                }
                if (hasPoint)
                {
                    int width = 0;
                    int height = 0;
                    // Unlike the bounding-box point, this point is user-space input and is
                    // converted to world space before it reaches ToDataObject.
                    gPoint point = this.Document.User2WorldMatrix.Transform(userPoint);
                    string defaultWidth = this.Document.FileProperties.ImagePreviewSize.Width.ToString();
                    string defaultHeight = this.Document.FileProperties.ImagePreviewSize.Height.ToString();
                    width = int.Parse(vdGlobals.getuservalue(Registry.CurrentUser, "ClipImageWidth", defaultWidth));
                    height = int.Parse(vdGlobals.getuservalue(Registry.CurrentUser, "ClipImageHeight", defaultHeight));
                    DataObject data = selection.ToDataObject(this.Document.World2UserMatrix, point, new Size(width, height), this.Document.FileProperties.ClipboardFormat);
                    Clipboard.SetDataObject(data);
                    if (this.Document != null)
                    {
                        this.Document.RaiseActionEnd("CmdClipCopy");
                    }
                    return true;
                }
            }
            if (this.Document != null)
            {
                this.Document.RaiseActionError("CmdClipCopy");
            }
            return false;
        }

        [UIPermission(SecurityAction.Assert, Clipboard=UIPermissionClipboard.AllClipboard)]
        public bool CmdClipCopy(object SelectionSet)
        {
            return this.CmdClipCopy(SelectionSet, 5);
        }

        /// <summary>
        /// Static entry point that passes null as the selection argument to the one-argument cut.
        /// </summary>
        public static void ClipCutEx(vdDocument doc)
        {
            new vdCommandAction(doc).CmdClipCut(null);
        }

        [UIPermission(SecurityAction.Assert, Clipboard=UIPermissionClipboard.AllClipboard)]
        public bool CmdClipCut(object SelectionSet, int BasePoint)
        {
            if (this.Document != null && this.Document.RaiseActionStart("CmdClipCut"))
            {
                return false;
            }
            if (this.CmdClipCopy(SelectionSet, BasePoint))
            {
                vdSelection set = this.Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
                this.CmdErase(set);
                if (this.Document != null)
                {
                    this.Document.RaiseActionEnd("CmdClipCut");
                }
                return true;
            }
            if (this.Document != null)
            {
                this.Document.RaiseActionError("CmdClipCut");
            }
            return false;
        }

        [UIPermission(SecurityAction.Assert, Clipboard = UIPermissionClipboard.AllClipboard)]
        public bool CmdClipCut(object SelectionSet, object BasePoint)
        {
            if (this.Document != null && this.Document.RaiseActionStart("CmdClipCut"))
            {
                return false;
            }
            if (this.CmdClipCopy(SelectionSet, BasePoint))
            {
                vdSelection set = this.Document.Selections.Add("FENBEREL_PREVIOUS_SELSET");
                this.CmdErase(set);
                if (this.Document != null)
                {
                    this.Document.RaiseActionEnd("CmdClipCut");
                }
                return true;
            }
            if (this.Document != null)
            {
                this.Document.RaiseActionError("CmdClipCut");
            }
            return false;
        }

        [UIPermission(SecurityAction.Assert, Clipboard=UIPermissionClipboard.AllClipboard)]
        public bool CmdClipCut(object SelectionSet)
        {
            return this.CmdClipCut(SelectionSet, 5);
        }

        /// <summary>
        /// Static entry point that runs the paste command with a null argument through a new
        /// command action bound to doc.
        /// </summary>
        public static void ClipPasteEx(vdDocument doc)
        {
            new vdCommandAction(doc).CmdClipPaste(null);
        }

    }
}

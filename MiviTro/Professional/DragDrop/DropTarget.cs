/*
 * Lets a layout accept drag-and-drop: dragged drawing data is previewed as a block insert that
 * follows the cursor, and a drop either inserts that data or attaches dropped files as external
 * references. On drag enter, the dragged data (a byte array or a memory stream) is loaded into a
 * temporary document, turned into a block and wrapped in a preview insert. That insert is moved by
 * a translation action, or redrawn directly when that action is not used. Drag over feeds cursor
 * positions to the preview, and drag leave ends the action. On drop, the data is loaded again into
 * a new, uniquely named block inside one undo group. The preview insert and the data object it
 * came from are cached together, and a different data object discards the cached preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Utilities;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;
using MiviTro.Render;
using System.IO;
using MiviTro.Actions;
using MiviTro.Professional.CommandActions;
using MiviTro.Serialize;

namespace MiviTro.Professional.DragDrop
{
    /// <summary>
    /// The DropTarget instance.
    /// </summary>
    public sealed class DropTarget : BaseObject, IDropTarget
    {
        /// <summary>
        /// Preview insert for the current data object; it is built once on drag enter and reused
        /// until the data object changes.
        /// </summary>
        private MiviTro.Professional.vdFigures.vdInsert Winsert = null;
        private vdLayout mLayout = null;
        /// <summary>
        /// Identity key for Winsert: it is compared by reference in UpdateDataObject to tell
        /// whether the drag carries new data.
        /// </summary>
        private System.Windows.Forms.IDataObject mDataObject = null;
        /// <summary>
        /// Translation action that moves the preview during a drag; it is non-null only between a
        /// successful drag enter and the next drag leave.
        /// </summary>
        private ActionGetTranfromSelection AMove = null;
        /// <summary>
        /// When false, drag over moves the preview itself and repaints it through DrawOverAll
        /// instead of going through AMove.
        /// </summary>
        private bool useAmove = true;
        /// <summary>
        /// init a new DropTarget instance.
        /// </summary>
        /// <param name="layout">the layout where the dragdrop action starts.</param>
        public DropTarget(vdLayout layout)
        {
            this.mLayout = layout;
        }

        /// <summary>
        /// A reference-equal data object keeps the cached preview. New data clears Winsert so the
        /// next drag enter rebuilds it. Drag over never builds a preview, so it does nothing until
        /// then.
        /// </summary>
        private void UpdateDataObject(DragEventArgs e)
        {
            if (e.Data == mDataObject) return;
            mDataObject = e.Data;
            Winsert = null;
        }

        /// <summary>
        /// The control of the layout's active action render; it is used for screen-to-client
        /// conversion and for cursor changes, and is null without a layout.
        /// </summary>
        System.Windows.Forms.Control control
        {
            get
            {
                if (mLayout == null) return null;
                return mLayout.ActiveActionRender.control;  
            }
        }

        /// <summary>
        /// Paint delegate used by drag over when no action is running; Update recalculates the
        /// insert before it is drawn.
        /// </summary>
        void DrawOverAll(ActionWrapperRender render)
        {
            if (mLayout == null || Winsert == null || control == null) return;
            Winsert.Update();
            Winsert.Draw(render);
        }

        /// <summary>
        /// required method from IDropTarget Interface.
        /// </summary>
        /// <param name="e">the drag-drop event args</param>
        public void OnDragDrop(DragEventArgs e)
        {
            // Syncs the cache first so a drop with new data never reuses a preview built from
            // earlier data.
            UpdateDataObject(e);
            if (mLayout == null || control == null) return;
            if (e.Effect == System.Windows.Forms.DragDropEffects.None) return;

            MemoryStream ms = null;
            // The byte-array clipboard format is tried first; the memory-stream format is only
            // read when no bytes were found.
            if (ms == null && e.Data.GetDataPresent(vdDocument.ClipboardVDMLBytesFormat))
            {
                byte[] content = (byte[])e.Data.GetData(vdDocument.ClipboardVDMLBytesFormat);
                if (content != null)
                    ms = new MemoryStream(content);
            }

            if (ms == null && e.Data.GetDataPresent(vdDocument.ClipboardVDMLFormat))
                ms = e.Data.GetData(vdDocument.ClipboardVDMLFormat) as MemoryStream;

            // Without drawing data, the drop is treated as a file drop. If at least one file has a
            // format the top document can open, every listed file is attached as an xref at the
            // origin. The method then returns whether or not anything was attached.
            if (ms == null)
            {
                //try add file
                System.Windows.Forms.DataObject dataobject = e.Data as System.Windows.Forms.DataObject ?? new System.Windows.Forms.DataObject(e.Data);
                if (ContainsValidDropFile(dataobject,this.mLayout))
                {
                    StringCollection files = DroppedFiles(dataobject);
                    foreach (string filename in files)
                    {
                        mLayout.Document.XrefAttach(filename, new gPoint(), mLayout.LayoutOrViewPortEntities());
                    }
                }
                return;
            }

            // The wait cursor lasts for the whole load and insert, and the saved cursor is
            // restored at the end.
            Cursor cursor = control.Cursor;
            control.Cursor = Cursors.WaitCursor;
            bool result = false;
            vdDocument temp = new vdDocument(true);
            // The temporary document inherits the open flags of the top-most target document, so
            // the dropped data is read with the same options.
            temp.Openflags |= this.mLayout.Document.TopMostDocumet.Openflags;
            try
            {
                // Progress from the temporary load is forwarded to the layout's document while the
                // load runs, then the handlers are detached.
                temp.OnProgress += new ProgressEventHandler(doc_OnProgress);
                temp.OnProgressStart += new ProgressStartEventHandler(doc_OnProgressStart);
                temp.OnProgressStop += new ProgressStopEventHandler(doc_OnProgressStop);
                result = temp.LoadFromMemory(ms);
                temp.OnProgress -= new ProgressEventHandler(doc_OnProgress);
                temp.OnProgressStart -= new ProgressStartEventHandler(doc_OnProgressStart);
                temp.OnProgressStop -= new ProgressStopEventHandler(doc_OnProgressStop);
            }
            catch
            {
            }

            if (result)
            {
                // The block creation and the insert are bracketed by StoreUndoGroup(true/false),
                // so one undo removes both.
                mLayout.Document.UndoHistory.StoreUndoGroup(true);
                // The block gets a name built from the VDCLIP_6_ prefix that the table reports as
                // unique, so repeated drops create separate blocks.
                vdBlock block = mLayout.Document.Blocks.AddFromDocument(mLayout.Document.Blocks.getUniqueTableName("VDCLIP_6_"), temp, vdDocument.MergeTablesFlags.CreateNew);
                if (block != null)
                {
                    vdInsert ins = new vdInsert();
                    ins.SetUnRegisterDocument(mLayout.Document);
                    ins.setDocumentDefaults();
                    ins.Block = block;
                    // The world drop point is stored in user coordinates. Transformby then applies
                    // the user-to-world matrix to the whole insert, which puts the insertion point
                    // back on the world drop point and applies the unit scale and zero rotation in
                    // user space.
                    ins.InsertionPoint = mLayout.Document.World2UserMatrix.Transform(GetWorldDragEventPosition(e));
                    ins.Xscale = 1.0;
                    ins.Yscale = 1.0;
                    ins.Rotation = 0.0;
                    ins.Transformby(mLayout.Document.User2WorldMatrix);
                    ins.CreateDefaultAttributes();
                    mLayout.LayoutOrViewPortEntities().AddItem(ins);
                    ins.Update();
                    ins.Invalidate();
                }
                mLayout.Document.UndoHistory.StoreUndoGroup(false);
            }

            temp.Dispose();

            control.Cursor = cursor;
        }
        
        /// <summary>
        /// e.X and e.Y are screen coordinates. They are converted to client pixels, then by
        /// CursorPosCCS to the layout's user coordinates, then to world. Without a layout the
        /// origin is returned.
        /// </summary>
        gPoint GetWorldDragEventPosition(DragEventArgs e)
        {
            if (mLayout == null) return new gPoint();
            Point pt = new Point(e.X, e.Y);
            if (control != null)
                pt = control.PointToClient(pt);
                
            return mLayout.Document.User2WorldMatrix.Transform(mLayout.CursorPosCCS(pt));
        }

        /// <summary>
        /// Builds the drag preview the same way OnDragDrop builds its insert, but the insert is not
        /// added to any entity collection. It returns null when there is no data, control or
        /// layout, when more than one over-all action is active, or when loading fails.
        /// </summary>
        vdInsert CreateInsertFromDataObject(DragEventArgs e)
        {
            IDataObject dataobject = e.Data;
            if (dataobject == null || mLayout == null || control == null)
                return null;

            // A null result leaves Winsert empty, so a later drag enter with the same data tries
            // again.
            if (mLayout.OverAllActiveActions!=null && mLayout.OverAllActiveActions.Count > 1)
            {
                return null; //we are on auto pan
            }

            vdInsert insert = null;
            Cursor cursor = control.Cursor;
            control.Cursor = Cursors.WaitCursor;
            MemoryStream ms = null;
            if (ms == null && dataobject.GetDataPresent(vdDocument.ClipboardVDMLBytesFormat))
            {
                byte[] content = (byte[])dataobject.GetData(vdDocument.ClipboardVDMLBytesFormat);
                if (content != null)
                    ms = new MemoryStream(content);
            }

            if (ms == null && dataobject.GetDataPresent(vdDocument.ClipboardVDMLFormat))
                ms = dataobject.GetData(vdDocument.ClipboardVDMLFormat) as MemoryStream;

            if (ms != null)
            {
                vdDocument temp = new vdDocument(true);
                temp.Openflags |= this.mLayout.Document.TopMostDocumet.Openflags;

                temp.OnProgress += new ProgressEventHandler(doc_OnProgress);
                temp.OnProgressStart += new ProgressStartEventHandler(doc_OnProgressStart);
                temp.OnProgressStop += new ProgressStopEventHandler(doc_OnProgressStop);
                bool result = temp.LoadFromMemory(ms);
                temp.OnProgress -= new ProgressEventHandler(doc_OnProgress);
                temp.OnProgressStart -= new ProgressStartEventHandler(doc_OnProgressStart);
                temp.OnProgressStop -= new ProgressStopEventHandler(doc_OnProgressStop);
                if (result)
                {
                    vdBlock block = mLayout.Document.Blocks.AddFromDocument("", temp, vdDocument.MergeTablesFlags.CreateNew);
                    if (block != null)
                    {
                        insert = new vdInsert();
                        insert.SetUnRegisterDocument(mLayout.Document);
                        insert.setDocumentDefaults();
                        insert.Block = block;
                        insert.InsertionPoint = mLayout.Document.World2UserMatrix.Transform(GetWorldDragEventPosition(e));
                        insert.Xscale = 1.0;
                        insert.Yscale = 1.0;
                        insert.Rotation = 0.0;
                        insert.Transformby(mLayout.Document.User2WorldMatrix);
                        insert.CreateDefaultAttributes();
                        insert.Update();
                    }
                }

                temp.Dispose();
            }
            control.Cursor = cursor;
            return insert;
        }

        /// <summary>
        /// These three handlers relay the temporary document's progress events to the layout's
        /// document and do nothing once Dispose has cleared mLayout.
        /// </summary>
        void doc_OnProgress(object sender, long percent, string jobDescription)
        {
            if (mLayout == null) return;
            mLayout.Document.RaiseProgress(percent, jobDescription);
        }

        void doc_OnProgressStop(object sender, string jobDescription)
        {
            if (mLayout == null) return;
            mLayout.Document.RaiseProgressStop(jobDescription);
        }

        void doc_OnProgressStart(object sender, string jobDescription, long meterLimit)
        {
            if (mLayout==null)return;
            mLayout.Document.RaiseProgressStart(jobDescription, meterLimit);
        }

        /// <summary>
        /// required method from IDropTarget Interface.
        /// </summary>
        /// <param name="e">the drag-drop event args</param>
        public void OnDragEnter(DragEventArgs e)
        {
            UpdateDataObject(e);
            if (e.Effect == System.Windows.Forms.DragDropEffects.None) return;
            // Only a drag whose effect includes Copy or Move builds a preview; for example, a
            // Link-only effect returns here.
            if ((e.Effect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0) return;

            if (mLayout == null || control == null) return;
            
            if (Winsert == null)
                Winsert = CreateInsertFromDataObject(e);

            if (Winsert != null && useAmove)
            {
                // Repaints the view before the action starts, so the preview is drawn over a clean
                // screen.
                mLayout.RefreshGraphicsControl(null);
                vdSelection tmp = new vdSelection();
                tmp.AddItem( Winsert,false , vdSelection.AddItemCheck.Nochecking);
                // The one-item selection, added without checks, is moved by a translation action
                // whose base point is the insertion point in user coordinates.
                AMove = new ActionGetTranfromSelection(mLayout.Document.World2UserMatrix.Transform(Winsert.InsertionPoint),mLayout,tmp,ActionTransformParameter.Translation);
                // World value type matches OnDragOver, which passes world points to the action's
                // MouseMove.
                AMove.ValueTypeProp = BaseAction.valueType.World;
                AMove.Render = mLayout.ActiveActionRender;
                AMove.Start();
                AMove.Show();                
            }
        }

        /// <summary>
        /// required method from IDropTarget Interface.
        /// </summary>
        /// <param name="e">the drag-drop event args</param>
        public void OnDragLeave(EventArgs e)
        {
            // Ends the running action and drops it so the next drag enter starts a new one, while
            // Winsert stays cached for re-entry with the same data.
            if (AMove != null)
            {
                AMove.Hide();
                AMove.FinishAction(AMove);
                AMove = null;
                mLayout.RefreshGraphicsControl(null);
            }
            else if (Winsert != null)
            {
                mLayout.RefreshGraphicsControl(null);
            }
        }

        /// <summary>
        /// required method from IDropTarget Interface.
        /// </summary>
        /// <param name="e">the drag-drop event args</param>
        public void OnDragOver(DragEventArgs e)
        {
            UpdateDataObject(e);
            if (e.Effect == System.Windows.Forms.DragDropEffects.None) return;
            if ((e.Effect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0) return;
            
            // Drag over never creates a preview; without one from drag enter it does nothing.
            if (mLayout == null || Winsert == null) return;
            gPoint newPoint = GetWorldDragEventPosition(e);

            if (AMove != null)
            {                                
                Point pt = new Point(e.X, e.Y);
                if (control != null)
                    pt = control.PointToClient(pt);
                // A synthetic left-button move in client pixels lets the action update the preview
                // as if the mouse were dragged.
                MouseEventArgs es = new MouseEventArgs(MouseButtons.Left, 0, pt.X, pt.Y, 0);
                AMove.MouseMove(es, newPoint, newPoint);
            }
            else
            {
                // Movements under half a pixel are skipped; with a pixel size of 0.2 the tolerance
                // is 0.1, so a shift of 0.05 causes no repaint.
                if (Winsert.InsertionPoint.AreEqual(newPoint, ((vdRender)mLayout.ActiveActionRender).PixelSize / 2))
                    return;
                Winsert.InsertionPoint = newPoint;
                mLayout.RefreshGraphicsControl(null);
                mLayout.ScreenPaintWithDelegate(mLayout.ActiveActionRender, DrawOverAll);
            }
        }

        /// <summary>
        /// The dropped file names, as a file manager's drop gives them (string[]) or as
        /// SetFileDropList stores them (StringCollection).
        /// </summary>
        public static StringCollection DroppedFiles(System.Windows.Forms.DataObject dataobject)
        {
            object data = dataobject.GetData(System.Windows.Forms.DataFormats.FileDrop);
            if (!(data is string[]))
                return (StringCollection)data;
            StringCollection files = new StringCollection();
            files.AddRange((string[])data);
            return files;
        }

        /// <summary>
        /// Returns true at the first file the top-most document can open. It returns false when
        /// there is no FileDrop data, no layout or document, or an empty or all-invalid list.
        /// </summary>
        static bool ContainsValidDropFile(System.Windows.Forms.DataObject dataobject, vdLayout layout)
        {
            if (!dataobject.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
                return false;
            if (layout == null || layout.Document == null)
                return false;
            StringCollection files = DroppedFiles(dataobject);
            foreach (string file in files)
            {
                if (layout.Document.TopMostDocumet.IsvalidOpenFormat(file))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// returns the valid drag-drop effects.
        /// </summary>
        /// <param name="e">drag-drop event arguments</param>
        /// <param name="layout">the layout where the dragdrop action starts</param>
        /// <returns>the DragDropEffects means Copy or Move</returns>
        public static System.Windows.Forms.DragDropEffects GetDefualtEffect(DragEventArgs e, vdLayout layout)
        {
            // A data object that is not a WinForms DataObject is wrapped so the same
            // GetDataPresent and FileDrop helpers work on it.
            System.Windows.Forms.DataObject dataobject = e.Data as System.Windows.Forms.DataObject ?? new System.Windows.Forms.DataObject(e.Data);
            if ((dataobject.GetDataPresent(vdDocument.ClipboardVDMLFormat) || dataobject.GetDataPresent(vdDocument.ClipboardVDMLBytesFormat)) || ContainsValidDropFile(dataobject,layout))
            {
                // Copy is returned only when the source allows it and Ctrl is held. In every other
                // recognised case Move is returned. Unrecognised data leaves e.Effect unchanged.
                if ((e.AllowedEffect & System.Windows.Forms.DragDropEffects.Copy) != 0 && (e.KeyState & /*MK_CONTROL*/ 8) == 8)
                    return System.Windows.Forms.DragDropEffects.Copy;
                return System.Windows.Forms.DragDropEffects.Move;
            }
            return e.Effect;
        }

        /// <summary>
        /// removes object semantic from memory
        /// </summary>
        public override void Dispose()
        {
            // Clearing the layout makes the drag and progress handlers that check mLayout return
            // early.
            base.Dispose();
            mLayout = null;
            Winsert = null;
            mDataObject = null;
        }
    }
}

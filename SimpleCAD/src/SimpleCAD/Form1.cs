/*
 * Hosts a framed CAD control in a Windows Forms window and connects the active drawing document's
 * events to handlers that echo status, errors and undo/redo activity to the command-line prompt.
 * Form1_Load subscribes every handler and, if the program got a file argument, opens it.
 * CommandLine_CommandExecute is the central dispatcher: it matches typed command names
 * case-insensitively and runs drawing, rendering, export, offset and GPS routines against the
 * document read through the doc property. Two fields are shared state. The GPS receiver is stopped
 * whenever a document is opened or created and when the form closes. The StreamWriter exists only
 * during a drag-drop batch, and during that time doc_OnPrompt copies each prompt into a log file.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using System.IO;

using MiviTro.Geometry;
using MiviTro.Render;

using static MiviTro.Render.ImageBind;
using MiviTro.Professional;
using MiviTro.Professional.Dialogs;
using MiviTro.Professional.ActionUtilities;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.Constants;
using MiviTro.Actions;
using MiviTro.Professional.Control;
using MiviTro.Render.OpenGL;
using MiviTro.Professional.Actions;
using MiviTro.Geometry.Offset;
using RenderFormats;
using System.Net;
using System.Security.Permissions;
using System.Drawing.Imaging;
using MiviTro.Generics;
using MiviTro.Serialize;
using MiviTro.Professional.vdCommandLine;
using MiviTro.Professional.UndoRedo;
using static MiviTro.Geometry.GPS;


namespace SimpleCAD
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Selection-preview flags used while the document has no GPS map. The open, new and gps
		/// handlers switch between this value and SelectionPreviewFlags.None.
		/// </summary>
		vdRenderGlobalProperties.SelectionPreviewFlags defaultSelectionPreview = (vdRenderGlobalProperties.SelectionPreviewFlags)17;
        /// <summary>
        /// Folder that holds the drag-drop batch log. If it does not exist, BaseControl_vdDragDrop
        /// returns at once without setting cancel, so the control's own drop handling applies.
        /// </summary>
        string TestDrawingDir = @"\\testserver.example\shared\TestRuns\" ;
        /// <summary>
        /// Created with the form so StopGPSReceiver can always unsubscribe and stop it without a
        /// null check. The gps command swaps in a fresh instance when this one is not open.
        /// </summary>
        MiviTro.Geometry.GPS.Receiver GPS_receiver = new MiviTro.Geometry.GPS.Receiver();

        /// <summary>
        /// Read again on every use instead of being cached, so each handler works on whatever
        /// document the base control currently reports as active.
        /// </summary>
        vdDocument doc { get { return vdFramedControl.BaseControl.ActiveDocument; } }

        /// <summary>
        /// Only builds the designer controls. All document wiring is left to Form1_Load, which runs
        /// once the framed control and its document exist.
        /// </summary>
        public Form1()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The designer code never assigns components, so it stays null and the else branch is the
        /// one that runs here. That branch calls grTextStyle.DisposeGlobals before the base class
        /// disposes the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            else
            {
                grTextStyle.DisposeGlobals();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The GPS receiver is stopped and unsubscribed first, so no position callback can add
        /// markers while the framed control and its document are being disposed in the next step.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            StopGPSReceiver();

            vdFramedControl.Dispose();
            base.OnClosing(e);
        }

		/// <summary>
		/// The order matters: the OpenGL context is ensured first, then the title, focus and event
		/// subscriptions are set, and a command-line file is opened last so that handlers such as
		/// doc_OnAfterOpenDocument are already attached when it loads.
		/// </summary>
		private void Form1_Load(object sender, EventArgs e)
		{
            // Prepares the OpenGL context before any redraw or renderer-switching command can need
            // it.
            doc.GlobalRenderProperties.EnsureOpenGLContext();

            // The title gets the library assembly version and the pointer width in bits:
            // IntPtr.Size of 8 gives "64 bit" and 4 gives "32 bit", producing a title such as
            // SimpleCAD(<version>  64 bit).
            string version = typeof(vdDocument).Assembly.GetName().Version.ToString();
            this.Text += @"(" + version + @"  "+(IntPtr.Size*8)+@" bit)";

            // Gives keyboard focus to the drawing area, so typed commands and keys reach the CAD
            // control rather than the form.
            vdFramedControl.BaseControl.Focus();
            
            //FENBEREL event handlers
            vdFramedControl.CommandLine.CommandExecute += new CommandExecuteEventHandler(CommandLine_CommandExecute);
            // The missing-file handler only reports the name. It leaves fileName and success as
            // they came, so the document's own fallback decides the outcome.
            doc.OnNoFileFind += new vdDocument.NoFileFindEventHandler(ActiveDocument_OnNoFileFind);
            // Lets doc_OnUndoStoreValue echo each stored undo/redo value while a manual Undo or
            // Redo walk is running.
            doc.OnUndoStoreValue += new vdDocument.UndoStoreValueEventHandler(doc_OnUndoStoreValue);
            
            // Lets text typed during an active action be checked for a leading apostrophe, which
            // runs a transparent command instead of being parsed as input.
            doc.ActionParse += new vdDocument.ActionParseEventHandler(doc_ActionParse);
            // Library errors and the document open, new, export-extra-file and thread-finished
            // notifications below are all routed to prompt messages or to per-document resets.
            doc.GenericError += new vdDocument.GenericErrorEventHandler(doc_GenericError);
            vdFramedControl.BaseControl.vdMouseDown += new MouseDownEventHandler(BaseControl_vdMouseDown);
            doc.OnAfterNewDocument += new vdDocument.AfterNewDocument(doc_OnAfterNewDocument);
            doc.OnAfterOpenDocument += new vdDocument.AfterOpenDocument(doc_OnAfterOpenDocument);
            doc.OnExportedExtraFiles += new vdDocument.ExportedExtraFilesEventHandler(doc_OnExportedExtraFiles);

            doc.OnThreadFinished += new vdDocument.ThreadFinishedDelegate(doc_OnThreadFinished);


            // New sessions start with the default selection preview and with picking that also
            // selects block references.
            doc.GlobalRenderProperties.SelectionPreview = defaultSelectionPreview;
            doc.EntitySelectMode = PickEntityMode.ALSO_BLOCK_REFERENCES;

            //add support for drag drop files
            vdFramedControl.BaseControl.vdDragDrop+=new DragDropEventHandler(BaseControl_vdDragDrop);

            // Every prompt passes through doc_OnPrompt. That handler writes to a file only while a
            // drag-drop batch holds an open writer.
            doc.OnPrompt += new vdDocument.PromptEventHandler(doc_OnPrompt);

            // Lets vdFramedControl_ChangeCoord replace the coordinate readout with GPS text
            // whenever the document carries a GPS map.
            vdFramedControl.ChangeCoord += new vdControls.ChangeCoordEventHandler(vdFramedControl_ChangeCoord);
            
            // The font folder is added to the support path only when it exists on this machine, so
            // a missing folder changes nothing.
            if (System.IO.Directory.Exists(@"c:\fenberel7\Fonts")) doc.SupportPath += @"c:\fenberel7\Fonts";

            {
                // args[0] is the executable path, so args[1] is the first user argument, which is
                // treated as a drawing file. Any further arguments are ignored.
                string[] args = Environment.GetCommandLineArgs();
                if (args.Length > 1)
                {
                    //Start Up args
                    System.Windows.Forms.Application.DoEvents();
                    // Application.DoEvents runs just before this, letting the form finish showing
                    // before a possibly long open. The view is redrawn only when Open reports
                    // success.
                    string filename = args[1];
                    if (doc.Open(filename)) doc.Redraw(true);
                }
            }
		}

        /// <summary>
        /// Normalises each prompt before logging it: line breaks and the "Command:" label are
        /// removed and the rest is trimmed. For example "\r\nCommand: line" becomes "line". Null
        /// prompts, which follow every message in this form, and prompts that end up empty are not
        /// written.
        /// </summary>
        private void doc_OnPrompt(object sender, ref string promptstr)
        {
            if (sw != null && promptstr != null)
            {
                string str = promptstr.Replace("\r\n", "").Replace("Command:", "").Trim();

                if (str != String.Empty)
                {
                    sw.WriteLine(str);
                }
            }
        }

        /// <summary>
        /// Shared with doc_OnPrompt. It is non-null only between its creation in the drag-drop
        /// handler and the sw.Close call at the end of that batch.
        /// </summary>
        StreamWriter sw;
        /// <summary>
        /// Opens every dropped file in turn as a batch test. Each file's progress and result go to
        /// the prompt, and doc_OnPrompt copies those prompts into a per-machine log file. When the
        /// batch ends, the log is closed and handed to the shell to open.
        /// </summary>
        private void BaseControl_vdDragDrop(DragEventArgs drgevent, ref bool cancel)
        {
            if (!System.IO.Directory.Exists(TestDrawingDir))
                return;

            // The drop data is used directly when it is already a DataObject; otherwise it is
            // wrapped, so the same GetDataPresent and DroppedFiles calls work for both.
            DataObject dataObject = drgevent.Data as DataObject ?? new DataObject(drgevent.Data);
            // Only drops with this data format are handled here. Only in that case is cancel set,
            // so any other drop keeps the control's default handling.
            if (dataObject.GetDataPresent("FIleDrop"))
            {
                // The log is named after the machine, so several machines can write into the
                // shared folder side by side. The new StreamWriter replaces any earlier log of the
                // same name.
                string filter = TestDrawingDir + Environment.MachineName + "_test_drawing.txt";
                sw = new StreamWriter(filter);
                // Setting cancel stops the control's own drop processing, because this handler
                // opens the files itself.
                cancel = true;

                System.Collections.Specialized.StringCollection lstfiles = MiviTro.Professional.DragDrop.DropTarget.DroppedFiles(dataObject);
                int countfiles = lstfiles.Count;
                int i = 0;
                foreach (string fileName in lstfiles)
                {
                    // The counter is pre-incremented, so the first message reads "Open 1 from 3
                    // <name>" for a drop of three files.
                    doc.Prompt(String.Format("\r\n Open {0} from {1} {2}", (++i), countfiles, fileName));
                    doc.Prompt(null);
                    // Two collect-and-wait rounds run between files: the second collection
                    // reclaims objects whose finalizers ran during the first. This releases the
                    // previous drawing's memory before the next one is opened.
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();

                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();

                    // Pumping messages and pausing 100 ms lets the window repaint and the prompt
                    // update between files of a long batch.
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(100);

                    // Files in a format the document cannot open are logged as invalid and skipped
                    // without attempting Open.
                    if (!doc.IsvalidOpenFormat(fileName))
                    {
                        doc.Prompt("\r\nInvalid Format");
                        doc.Prompt(null);
                        continue;
                    }

                    // Open runs outside the try block. Only the zoom, redraw and success prompt
                    // that follow are covered by the catch.
                    bool ret = doc.Open(fileName);
                    try
                    {
                        if (ret)
                        {
                            doc.ZoomExtents();
                            doc.Redraw(true);
                            doc.Prompt("\r\nSuccessed");
                            doc.Prompt(null);
                        }
                    }
                    catch (Exception err)
                    {
                        // An exception after a successful open is logged and turned into a
                        // failure, so the file also gets the "Failed" line below.
                        doc.Prompt("\r\nException " + err.Message);
                        doc.Prompt(null);
                        ret = false;
                    }

                    // A false result, from a failed open or a caught exception, logs "Failed!!!!!"
                    // before the loop moves on.
                    if (!ret)
                    {
                        doc.Prompt("\r\nFailed!!!!!");
                        doc.Prompt(null);
                        continue;
                    }

                }
                // Clearing the field stops doc_OnPrompt from logging. The finished log is then
                // launched through the shell with its default viewer.
                sw.Close();
                sw = null;
                Process.Start(new ProcessStartInfo(filter, ""));
            }
        }
		
		/// <summary>
		/// Reports a finished document thread by its ToString text.
		/// </summary>
		void doc_OnThreadFinished(object sender, vdDocument.IvdThread thread)
		{
			doc.Prompt("\r\n " + thread);
			doc.Prompt(null);
		}

        /// <summary>
        /// Lists each extra file that the document wrote while exporting, one prompt line per file.
        /// </summary>
        void doc_OnExportedExtraFiles(object sender, string ParentFileName, string[] ExtraFiles)
        {
            foreach (string file in ExtraFiles)
                doc.Prompt(String.Format("\r\nExported Extra File : {0}", file));
        }

        /// <summary>
        /// Opening a document stops any running GPS tracking. Selection preview is turned off when
        /// the opened file carries a GPS map and restored to the default otherwise, matching what
        /// the gps command sets.
        /// </summary>
        void doc_OnAfterOpenDocument(object sender)
        {
            StopGPSReceiver();

            doc.GlobalRenderProperties.SelectionPreview = doc.FileProperties.Gps_Map == null ?
                defaultSelectionPreview :
                vdRenderGlobalProperties.SelectionPreviewFlags.None;

            vdFramedControl.BaseControl.Focus();
        }

        /// <summary>
        /// A new document has no GPS map, so tracking stops and the default selection preview is
        /// restored.
        /// </summary>
        void doc_OnAfterNewDocument(object sender)
        {
            StopGPSReceiver();

            doc.GlobalRenderProperties.SelectionPreview = defaultSelectionPreview;
            vdFramedControl.BaseControl.Focus();
        }

        /// <summary>
        /// Shift plus right-click starts a drag-and-drop of the current grip selection with copy,
        /// move and scroll effects. It does so only when the layout's active-action list holds
        /// exactly one entry and the grip selection is non-empty.
        /// </summary>
        void BaseControl_vdMouseDown(MouseEventArgs e, ref bool cancel)
        {
            if (e.Button == MouseButtons.Right && (Control.ModifierKeys & Keys.Shift) != 0)
            {
                if (doc.ActiveLayOut.OverAllActiveActions != null && doc.ActiveLayOut.OverAllActiveActions.Count == 1)
                {
                    vdSelection selection = doc.GetGripSelection();
                    if (selection != null && selection.Count > 0)
                        doc.CommandAction.DoDragDrop(selection, vdSelection.DragDropEffects.Copy | vdSelection.DragDropEffects.Move | vdSelection.DragDropEffects.Scroll, null, 0, 0, 3);
                }
            }
        }

        /// <summary>
        /// Input that starts with an apostrophe is run as a command-line command. For example
        /// "'zoom" runs "zoom". TrimStart removes every leading apostrophe, and cancel stops the
        /// active action from parsing the text itself.
        /// </summary>
        void doc_ActionParse(object sender, string actionName, string parseString, ref bool cancel)
        {
            if (parseString.StartsWith("'"))
            {
                vdFramedControl.CommandLine.ExecuteCommand(parseString.TrimStart('\''));
                cancel = true;
            }
        }

        /// <summary>
        /// Undoes one step, where a step is either a single recorded property value or a whole
        /// bracketed group. CmdKeyUndoGroup counts open brackets: an UndoGroup entry whose value is
        /// false adds one and one whose value is true removes one, and popping continues while the
        /// count is above zero. For example, a false marker, two property entries and then a true
        /// marker pop as one step. A plain entry leaves the count at zero and ends the loop after
        /// one pass.
        /// </summary>
        void Undo()
        {
            int CmdKeyUndoGroup = 0;

            //Undo..
            doc.UndoHistory.IsInAction = true;
            do
            {
                //Check if UndoTool do not have item in undo stack
                if (doc.UndoHistory.UndoStackCollection.Count == 0)
                {
                    // An empty stack ends the walk even inside an unfinished group. The count is
                    // then discarded.
                    doc.Prompt("\r\n Nothing to undo");
                    doc.Prompt(null);
                    break;
                }

                //Get item from undo stack
                PropertyValue prop = doc.UndoHistory.UndoStackCollection.Pop();

                // Only the first entry of a step is announced, so a group prints its description
                // once and its inner entries stay silent.
                if (CmdKeyUndoGroup == 0)
                {
                    doc.Prompt("\r\nUndo " + getPropObjectPrompt(prop.ObjectOfProperty, prop.PropertyName, prop.Value));
                }
            
                doc.Prompt(null);

                // The value the object holds now is read before the restore and pushed onto the
                // redo stack, so Redo can put it back later.
                object currVal = prop.GetCurrentObjectPropertyValue();

                doc.UndoHistory.AddToStack(doc.UndoHistory.RedoStackCollection, true, prop.ObjectOfProperty, prop.PropertyName, currVal, false, true);

                // Recording is switched off while the old value is written back, so the restore
                // itself does not add a new undo entry. PopEnable then returns recording to its
                // previous state.
                doc.UndoHistory.PushEnable(false);
                prop.UpdateObjectPropertyValue(true, true);
                doc.UndoHistory.PopEnable();

                if (prop.ObjectOfProperty is UndoGroup)
                {
                    if (!(bool)prop.Value)
                    {
                        CmdKeyUndoGroup++;
                    }
                    else
                    {
                        CmdKeyUndoGroup--;
                    }
                }
            } while (CmdKeyUndoGroup > 0);
            // Clearing IsInAction stops doc_OnUndoStoreValue from echoing, because that handler
            // only reports during a manual walk.
            doc.UndoHistory.IsInAction = false;
        }

        /// <summary>
        /// Mirrors Undo in the other direction. It pops from the redo stack, saves the current
        /// value onto the undo stack and reapplies the stored value, using the same bracket count
        /// to treat a group as one step.
        /// </summary>
        void Redo()
        {
            int CmdKeyUndoGroup = 0;

            doc.UndoHistory.IsInAction = true;

            //Get item from redo stack
            do
            {
                if (doc.UndoHistory.RedoStackCollection.Count == 0)
                {
                    doc.Prompt("\r\n Nothing to redo");
                    doc.Prompt(null);
                    break;
                }
           
                PropertyValue prop = doc.UndoHistory.RedoStackCollection.Pop();

                if (CmdKeyUndoGroup == 0)
                {
                    doc.Prompt("\r\nRedo " + getPropObjectPrompt(prop.ObjectOfProperty, prop.PropertyName, prop.Value));
                }
           
                doc.Prompt(null);

                object currVal = prop.GetCurrentObjectPropertyValue();

                // The false flag and the undo-stack target are the reverse of the call in Undo, so
                // each redone value can be undone again.
                doc.UndoHistory.AddToStack(doc.UndoHistory.UndoStackCollection, false, prop.ObjectOfProperty, prop.PropertyName, currVal, false, true);

                doc.UndoHistory.PushEnable(false);
                prop.UpdateObjectPropertyValue(true, true);
                doc.UndoHistory.PopEnable();

                if (prop.ObjectOfProperty is UndoGroup)
                {
                    if (!(bool)prop.Value)
                    {
                        CmdKeyUndoGroup++;
                    }
                    else
                    {
                        CmdKeyUndoGroup--;
                    }
                }
            } while (CmdKeyUndoGroup > 0);
            doc.UndoHistory.IsInAction = false;
        }

        /// <summary>
        /// Builds a short label for a history entry. An UndoGroup returns its description.
        /// Otherwise the result is the object's type name followed by the property name, except
        /// that the "deleted" property (any case) becomes "Deleted" when the value is true and
        /// "Added" otherwise. For example, a vdLine with deleted=true gives "vdLine Deleted", and a
        /// change of Layer gives "vdLine Layer".
        /// </summary>
        string getPropObjectPrompt(object propObject, string propName, object value)
        {
            UndoGroup undoGroup = (propObject as UndoGroup);
            if (undoGroup != null)
                return (undoGroup.Description);

            string ret = propObject.GetType().Name + " ";
            if (string.Compare(propName, "deleted", true) == 0)
            {
                if (value.Equals(true)) ret += "Deleted";
                else ret += "Added";
            }
            else ret += propName;
            return ret;
        }

        /// <summary>
        /// Echoes each stored history value only during a manual Undo or Redo walk, and only when
        /// no undo group is currently open. A value stored for redo is stored while undoing, so it
        /// is labelled "Undo", and the reverse holds for "Redo". Cancel is never set, so storing
        /// always proceeds.
        /// </summary>
        void doc_OnUndoStoreValue(object sender, bool isRedo, object propObject, string propName, object value, ref bool Cancel)
        {
            if (!doc.UndoHistory.IsInAction) return;

            if (doc.UndoHistory.GroupCount > 0)
                return;

            String str = "\r\n";
            if (isRedo) str += "Undo ";
            else str += "Redo ";
            doc.Prompt(str + getPropObjectPrompt(propObject, propName, value));
            doc.Prompt(null);
        }

        void ActiveDocument_OnNoFileFind(object sender, ref string fileName, ref bool success)
        {
            doc.Prompt("\r\n Can not find file: " + fileName);
            doc.Prompt(null);
        }

        void doc_GenericError(object sender, string Membername, string errormessage)
        {
            doc.Prompt("\r\nError " + Membername + " " + errormessage);
            doc.Prompt(null);
        }

        /// <summary>
        /// Dispatches typed commands. undo and redo are handled before the isDefaultImplemented
        /// check, so they override the control's built-ins. Every other name is handled only when
        /// the control has no default implementation. Branches set success to mark the command as
        /// handled. Many return early; the chain that starts at "pattern" is else-if, so those
        /// branches simply end the method.
        /// </summary>
        void CommandLine_CommandExecute(string commandname, bool isDefaultImplemented, ref bool success)
        {
            // string.Compare with ignoreCase true means "UNDO", "Undo" and "undo" all match. Every
            // other branch uses the same test.
            if (string.Compare(commandname, "undo", true) == 0)
            {
                success = true;

                // An empty undo stack gives a message instead of calling the library Undo. redo
                // below follows the same pattern.
                if (doc.UndoHistory.UndoStackLength == 0)
                {
                    doc.Prompt("\r\n Nothing to undo");
                    doc.Prompt(null);
                    return;
                }

                doc.UndoHistory.Undo();

                return;
            }
            else if (string.Compare(commandname, "redo", true) == 0)
            {
                success = true;

                if (doc.UndoHistory.RedoStackLength == 0)
                {
                    doc.Prompt("\r\n Nothing to redo");
                    doc.Prompt(null);
                    return;
                }

                doc.UndoHistory.Redo();

                return;
            }

            // Commands the control already implements stop here. Only undo and redo above take
            // over built-in names.
            if (isDefaultImplemented) return;

            // Echoes the command name for any non-empty command that reaches this point, whether
            // or not a branch below recognises it.
            if (commandname != "")
            {
                doc.Prompt("\r\nCommand: " + commandname);
                doc.Prompt(null);
            }

            // Opens a fixed test drawing and zooms to its extents. It then calls Update only on
            // figures whose bounding box top is above -670, after the model's bounding box has
            // been computed.
            if (string.Compare(commandname, "test1", true) == 0)
            {
                success = true;
                doc.Open(@"C:\Users\Administrator\Desktop\19-Apr-17\ΑΡΧ ισόγειο fixed.DWG");
                doc.CommandAction.Zoom("E", 0, 0);
                doc.Model.Entities.GetBoundingBox(true, true);
                foreach (vdFigure fig in doc.Model.Entities)
                {
                    Box box = fig.BoundingBox;
                    if (box.Top > -670)
                    {
                        fig.Update();
                    }
                }
                return;
            }

            // Builds a small test document: a new layer "aaaa", layer "0" locked, and one line
            // from (0,0) to (3,3) on the unlocked layer. It then sets the document's lock-layer
            // handling before showing the multi-view dialog.
            if (string.Compare(commandname, "test2", true) == 0)
            {
                success = true;
                doc.New();

                doc.Layers.Add("aaaa");
                doc.Layers.FindName("0").Lock=true;

                vdLine line=new vdLine(doc, new gPoint(0, 0), new gPoint(3, 3));
                line.Layer = doc.Layers.FindName("aaaa");
                doc.Model.Entities.AddItem(line);

                doc.CommandAction.Zoom("E", 0, 0);

                doc.IgnoreLockLayers = true;
                doc.LockLayerMethod = vdDocument.LockLayerMethodEnum.ConvertAllToMemory;

                FenberelDialogs dlg = new FenberelDialogs(doc, doc.ActionControl);
                dlg.GetMultiViewDialog();

                return;
            }

            if (string.Compare(commandname, "test", true) == 0)
            {
                success = true;
                return;
            }

            // Toggles the accepted snap points: None becomes Grid, and any other value becomes
            // None. The new value is printed.
            if (string.Compare(commandname, "snappoints", true) == 0)
            {
                success = true;

                BaseAction.AcceptedPoints = BaseAction.AcceptedPoints == AcceptedPointsFlag.None ? AcceptedPointsFlag.Grid : AcceptedPointsFlag.None;
                doc.Prompt("\r\n AcceptedPoints = " + BaseAction.AcceptedPoints.ToString());
                doc.Prompt(null);
                return;
            }

            // Asks for an OpenGL pixel format, with the current default shown in angle brackets.
            // The entered integer becomes the new default only when input returns Success. A
            // cancel leaves the old value.
            if (string.Compare(commandname, "pf", true) == 0)
            {
                success = true;
                //Get the default pixel format
                int defPFormat = (int)OpenGLImports.PIXELFORMATDESCRIPTOR.DefaultWindowPixelFormat;

                //Display a message to the user
                doc.Prompt("Select pixel format:<" + defPFormat.ToString() + ">");

                //Get the option from user
                StatusCode ret = doc.ActionUtility.getUserInt(out defPFormat);
                doc.Prompt(null);

                if (ret == StatusCode.Success)
                    OpenGLImports.PIXELFORMATDESCRIPTOR.DefaultWindowPixelFormat = (uint)defPFormat;
                return;
            }

            // Adds one sample text line per SHX font and then per TrueType font, each with its own
            // new text style named after the font. The lines stack downward from y = 0.
            if (string.Compare(commandname, "fonts", true) == 0)
            {
                double textheight = 0;
                {
                    StringArray supportedFonts = doc.GetSHXFonts();
                    for (int i = 0; i < supportedFonts.Count; i++)
                    {
                        vdTextstyle supTextStyle = new vdTextstyle(doc, supportedFonts[i]);
                        supTextStyle.FontFile = supportedFonts[i];
                        vdTextstyle style = supTextStyle;
                        doc.TextStyles.AddItem(style);

                        vdText txt = new vdText(doc, supportedFonts[i] + ": the quick brown fox jumps over the lazy dog", new gPoint(0, textheight), 1.0);
                        txt.Style = style;
                        txt.VerJustify = VdConstVerJust.VdTextVerBaseLine;
                        doc.Model.Entities.AddItem(txt);
                        // Each line's baseline moves down by 1.2 times the height of the line just
                        // placed. With text whose box is 1.0 high, the lines sit at 0, -1.2, -2.4
                        // and so on.
                        textheight -= txt.BoundingBox.Height * 1.2;
                    }

                    StringArray fonts = doc.GetTTFFonts();
                    for (int i = 0; i < fonts.Count; i++)
                    {
                        vdTextstyle supTextStyle = new vdTextstyle(doc, fonts[i]);
                        supTextStyle.FontFile = fonts[i];
                        vdTextstyle style = supTextStyle;
                        doc.TextStyles.AddItem(style);

                        vdText txt = new vdText(doc, "TTF:" + fonts[i] + ": the quick brown fox jumps over the lazy dog", new gPoint(0, textheight), 1.0);
                        txt.Style = style;
                        txt.VerJustify = VdConstVerJust.VdTextVerBaseLine;
                        doc.Model.Entities.AddItem(txt);
                        textheight -= txt.BoundingBox.Height * 1.2;
                    }
                }
                doc.Redraw(true);
            }

            // Replaces a picked image's palette with a gray palette. The current palette length is
            // offered as the default answer, and the allowed answers are 2, 16, 256 and 0.
            if (string.Compare(commandname, "pal", true) == 0)
            {
                success = true;

                doc.Prompt("Select image to change palette:");
                vdFigure fig;
                gPoint pt;

                doc.ActionUtility.getUserEntity(out fig, out pt);
                doc.Prompt(null);

                vdImage img = fig as vdImage;

                // A miss, or a pick that is not a vdImage, yields null from the as-cast and ends
                // the command.
                if (img == null) return;

                vdImageDef imgDef = img.ImageDefinition;

                int numcols = imgDef.GetPalette().Length;

                string def = numcols.ToString();
                doc.Prompt("Num colors: 2 , 16 , 256 , 0  <" + def + ">");
                string[] toUpper = { "2", "16", "256", "0" };
                doc.ActionUtility.SetAcceptedStringValues(toUpper, def);

                string ans = doc.ActionUtility.getUserString();
                doc.Prompt(null);

                // A null answer means the prompt was cancelled. Otherwise the chosen count is
                // parsed and passed to DefaultGrayPallete.
                if (ans == null) return;

                imgDef.SelectPalette(ImagePalette.DefaultGrayPallete(int.Parse(ans)));
                doc.Redraw(true);
                return;
            }

            // Builds a roof from a picked curve. The "roof" offset routine returns two point-list
            // arrays. Entries in the first array become brown 3D faces textured with a roof image.
            // Entries in the second become polylines at line weight LW_100. Everything added is
            // bracketed in one undo group.
            if (string.Compare(commandname, "roof", true) == 0)
            {
                success = true;

                vdFigure clickedFigure = null;
                gPoint clickPoint = null;

                doc.Prompt("Select curve to offset");
                doc.ActionUtility.getUserEntity(out clickedFigure, out clickPoint);
                doc.Prompt(null);
                vdCurve crv = clickedFigure as vdCurve;

                if (crv == null) return;

                MiviTro.Generics.vdArray<gPoints>[] offsetPoints = MiviTro.Geometry.Offset.OffsetLines.test("roof", crv.GetSamplePoints(0, 0)) as vdArray<gPoints>[];

                doc.UndoHistory.StoreUndoGroup(true);

                vdImageDef imgDef=doc.Images.Add(@"D:\MiviTroDrawings\JPG\roof.jpg");
                foreach (gPoints p in offsetPoints[0])
                {
                    gPoints pv = p;
                    // Only four-point polygons can become a vd3DFace, so entries with any other
                    // point count are skipped.
                    if (pv.Count != 4) continue;
                    vd3DFace f3d = new vd3DFace(doc, pv[0], pv[1], pv[2], pv[3], 5);

                    vdColor mcol = new vdColor(Color.Brown);
                    Matrix mat = new Matrix();
                    // The material is rotated by the angle of the face's first edge, from pv[0] to
                    // pv[1], so the texture runs along that edge.
                    mat.RotateZMatrix(pv[0].GetAngle(pv[1]));
                    mcol.MaterialMatrix = mat;
                    mcol.MaterialImage = imgDef;
                    f3d.PenColor = mcol;
                    doc.Model.Entities.AddItem(f3d);
                }

                // The active line weight is saved and restored around the polyline loop, so the
                // change does not outlast this command.
                VdConstLineWeight oldlw=doc.ActiveLineWeight;
                doc.ActiveLineWeight = VdConstLineWeight.LW_100;

                foreach (gPoints p in offsetPoints[1])
                {
                    gPoints pv = p;
                    doc.Model.Entities.AddItem(new vdPolyline(doc, new Vertexes(pv)));
                }

                doc.ActiveLineWeight = oldlw;

                // Closing the undo group after all additions lets one undo remove every face and
                // polyline created here.
                doc.UndoHistory.StoreUndoGroup(false);

                doc.Redraw(true);
                doc.Redraw(true);

                return;
            }

            // Offsets a picked curve by a user-given distance. The distance is signed by the side
            // of the last picked point, the offset lines are computed from the curve's sample
            // points, and the results are added as polylines inside an undo group named OFFSET.
            if (string.Compare(commandname, "off", true) == 0)
            {
                success = true;

                vdFigure clickedFigure = null;
                gPoint clickPoint = null;

                doc.Prompt("Select curve to offset");
                doc.ActionUtility.getUserEntity(out clickedFigure, out clickPoint);
                doc.Prompt(null);
                vdCurve crv = clickedFigure as vdCurve;

                if (crv == null) return;

                doc.Prompt("Select Distance:");
                object dist = doc.ActionUtility.getUserDist(clickPoint);
                doc.Prompt(null);

                // Only a numeric distance continues. A cancel or a non-double answer ends the
                // command.
                if (dist == null || !(dist is double)) return;

                double dbldist = (double)dist;
                // TestOffsetSide scales the distance by the side of the last point. For example, a
                // distance of 2 with a result of -1 gives -2, offsetting to the other side.
                dbldist = dbldist * crv.TestOffsetSide(doc.LastPoint);

                MiviTro.Generics.vdArray<gPoints> offsetPoints = MiviTro.Geometry.Offset.OffsetLines.test("all_offset_lines", new object[] { crv.GetSamplePoints(0, 0), dbldist }) as vdArray<gPoints>;

                doc.UndoHistory.StoreUndoGroup(true,"OFFSET");
                foreach (gPoints p in offsetPoints)
                {
                    // Results with fewer than two points cannot form a polyline and are dropped.
                    if (p.Count >= 2)
                    {
                        vdPolyline pline=new vdPolyline(doc, new Vertexes(p));
                        // The offset is computed on the curve's sample points, and each result is
                        // then mapped through the curve's ECS matrix.
                        pline.Transformby(crv.ECSMatrix);
                        doc.Model.Entities.AddItem(pline);
                    }
                    
                }
                doc.UndoHistory.StoreUndoGroup(false,"OFFSET");

                doc.Redraw(true);

                return;
            }

            if (string.Compare(commandname, "walk", true) == 0)
            {
                success = true;

                doc.ActionUtility.getUserWalkThrough(-1);

                return;
            }

            if (string.Compare(commandname, "ucs", true) == 0)
            {
                success = true;
                doc.CommandAction.UCS(null, null, null);
                return;
            }

            if (string.Compare(commandname, "url", true) == 0)
            {
                success = true;
                // Loads a drawing from a fixed remote address through MyOpenURL, which shows
                // progress while downloading.
                MyOpenURL(@"http://files.example/demo/plancha.vdcl", doc);
                return;
            }

            // Prints the active layout to an EMF file named vdtest.emf in the drawing's folder,
            // then reads that file back and shows its vertical DPI in a message box.
            if (string.Compare(commandname, "emf", true) == 0)
            {
                success = true;

                string folder = MiviTro.Professional.Utilities.vdGlobals.GetDirectoryName(doc.FileName);

                vdPrint printerTool = new vdPrint();
                printerTool.SetUnRegisterDocument(doc);
                printerTool.SetLayout(doc.ActiveLayOut);
                printerTool.PrinterName = folder + "\\vdtest.emf";
                printerTool.Resolution = doc.ActiveLayOut.Printer.Resolution; ;
                printerTool.paperSize = new Rectangle(0, 0, 1169, 1654);

                printerTool.margins = new MiviTro.Professional.MARGINS(0, 0, 0, 0);
                printerTool.PrintAsAPIWhenPossible = true;
                printerTool.LandScape = true;

                // Extents, then scale-to-fit, then output: the print area is set before the scale
                // is fitted to it.
                printerTool.PrintExtents();
                printerTool.PrintScaleToFit();
                printerTool.PrintOut();


                Metafile mtf = new Metafile(printerTool.PrinterName);
                MessageBox.Show(mtf.GetMetafileHeader().DpiY.ToString());
                return;
            }

            if (string.Compare(commandname, "svg", true) == 0)
            {
                success = true;

                // Opens a fixed test drawing and exports it to SVG, then opens the SVG through the
                // shell.
                doc.Open(@"C:\fenberel7\drawings\svgtest.vdml");

                PrinterRender.Export(new SvgRender(), doc, null, "d:\\temp\\svgtest.svg");

                ProcessStartInfo info = new ProcessStartInfo(@"d:\temp\svgtest.svg", "");
                info.UseShellExecute = true;
                info.WindowStyle = ProcessWindowStyle.Normal;
                Process.Start(info);

                return;
            }

            if (string.Compare(commandname, "export", true) == 0)
            {
                success = true;
                StringArray files = new StringArray();
                // Exports distribution files to a "test" folder on the desktop, with PNG used for
                // raster images.
                doc.ExportDistributionFiles(ref files, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\test", ".vdml", "", RasterImageType.PNG, true);
                return;
            }

			// Merges every polyface and 3D face in the model into one new polyface. Each source
			// figure is flagged Deleted rather than removed, so the loop can keep enumerating the
			// collection. The merged polyface is added to the model at the end.
			if (string.Compare(commandname, "merge", true) == 0)
            {
                vdPolyface polyface = new vdPolyface();
                polyface.SetUnRegisterDocument(doc);
                polyface.setDocumentDefaults();

                gTriangles tris = new gTriangles();

                foreach (vdFigure fig in doc.Model.Entities)
                {
                    if (fig is vdPolyface)
                    {
                        polyface.MergePolyface(fig as vdPolyface);
                        fig.Deleted = true;
                        continue;
                    }
                    else if (fig is MiviTro.Professional.vdFigures.vd3DFace)
                    {
                        vdPolyface otherPoly = new vdPolyface();
                        vd3DFace poly = fig as vd3DFace;
                        otherPoly.VertexList.AddRange(poly.VertexList);

                        // A 3D face becomes a one-face polyface. Its four vertex numbers 1 to 4
                        // are negated when the matching EdgeVisibility bit is set, and the color
                        // index follows them. For example, EdgeVisibility 5 (bits 1 and 4) gives
                        // -1, 2, -3, 4 and then the color index.
                        otherPoly.FaceList.AddItem((((int)poly.EdgeVisibility & 1) == 1 ? -1 : 1));
                        otherPoly.FaceList.AddItem((((int)poly.EdgeVisibility & 2) == 2 ? -1 : 1) * 2);
                        otherPoly.FaceList.AddItem((((int)poly.EdgeVisibility & 4) == 4 ? -1 : 1) * 3);
                        otherPoly.FaceList.AddItem((((int)poly.EdgeVisibility & 8) == 8 ? -1 : 1) * 4);
                        otherPoly.FaceList.AddItem((int)poly.PenColor.ColorIndex);

                        polyface.MergePolyface(otherPoly);
                        fig.Deleted = true;
                    }
                }
                // ClearVerticies runs after every merge and before the polyface is added to the
                // model.
                polyface.ClearVerticies();
                doc.Model.Entities.AddItem(polyface);
                return;
            }

            if (string.Compare(commandname, "clip", true) == 0)
            {
                success = true;

                // Adds a section clip defined by a base point and a direction point. A cancel at
                // either prompt ends the command.
                doc.Prompt("Section clip base Point");
                gPoint basePt = doc.ActionUtility.getUserPoint() as gPoint;
                doc.Prompt(null);
                if (basePt == null) return;

                doc.Prompt("Section clip direction point");
                gPoint dirPt = doc.ActionUtility.getUserRefPoint(basePt) as gPoint;
                doc.Prompt(null);
                if (dirPt == null) return;

                // Points are picked in user coordinates, and both are mapped to world coordinates
                // before defining the clip.
                basePt = doc.User2WorldMatrix.Transform(basePt);
                dirPt = doc.User2WorldMatrix.Transform(dirPt);

                vdSectionClip clip = new vdSectionClip();
                // A fresh GUID keeps each clip's name unique within the layout's sections.
                clip.Name = "Section_" + Guid.NewGuid().ToString();
                clip.OriginPoint = basePt;
                // The clip direction is the vector from the base point to the direction point.
                clip.Direction = new Vector(basePt, dirPt);
                clip.Enable = true;

                doc.ActiveLayOut.Sections.AddItem(clip);

                doc.Redraw(true);
                return;
            }

            if (string.Compare(commandname, "pattern", true) == 0)
            {
                success = true;

                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Filter = "Pat Files(*.pat)|*.pat||";
                DialogResult res = dlg.ShowDialog();
                if (res == DialogResult.OK)
                {
                    // Loads the patterns from the chosen .pat file. Nothing happens unless the
                    // dialog returns OK.
                    doc.HatchPatterns.Load(dlg.FileName, true);
                }
            }
            else if (string.Compare(commandname, "tedit", true) == 0)
            {
                success = true;
                vdFigure fig = null;
                gPoint pt = null;
                doc.Prompt("Select text to edit:");
                doc.ActionUtility.getUserEntity(out fig, out pt);
                doc.Prompt(null);

                if (fig == null) return;

                vdText txt = fig as vdText;

                if (txt == null) return;
                // Asks for new text. Every "." in the answer is replaced with "," before
                // assignment. Invalidating before and after the change repaints both the old and
                // the new extents.
                string nv = frmInputText.Show("Text", "Text", "", null, Control.MousePosition);
                txt.Invalidate();
                txt.TextString = nv.Replace(".", ",");
                txt.Update();
                txt.Invalidate();
            }
            else if (string.Compare(commandname, "mcopy", true) == 0)
            {
                success = true;
                doc.Prompt("Select entities:");
                // The selection made here is what CmdCopy later reads as "prev".
                bool ret = doc.CommandAction.CmdSelect(null);
                doc.Prompt(null);
                if (!ret) return;
                doc.Prompt("Select origin point:");
                gPoint srcpt = doc.ActionUtility.getUserPoint() as gPoint;
                doc.Prompt(null);
                if (srcpt == null) return;
                while (doc.CommandAction.CmdCopy("prev", srcpt, "user")) ;

            }
            else if (string.Compare(commandname, "filletpl", true) == 0)
            {
                success = true;
                vdFigure fig = null;
                gPoint pt = null;
                doc.Prompt("Select Polyline to fillet:");
                doc.ActionUtility.getUserEntity(out fig, out pt);
                doc.Prompt(null);
                if (fig == null) return;

                vdPolyline pline = fig as vdPolyline;
                if (pline == null) return;

                doc.Prompt("Radius of fillet:");
                // The fillet radius comes from a distance prompt. A cancel returns null and ends
                // the command before the cast to double.
                object val = doc.ActionUtility.getUserDist(null);
                doc.Prompt(null);
                if (val == null) return;

                pline.Invalidate();
                pline.FilletRadius((double)val);
                pline.Invalidate();
            }
            else if (string.Compare(commandname, "filletrad", true) == 0)
            {
                success = true;
                doc.CommandAction.CmdFilletRadius(null, null, null);
            }
            else if (string.Compare(commandname, "qdim", true) == 0)
            {
                success = true;
                vdFigure fig = null;
                gPoint pt = null;
                doc.Prompt("Select entity to dim:");
                doc.ActionUtility.getUserEntity(out fig, out pt);
                doc.Prompt(null);
                if (fig == null) return;
                // Creates an aligned dimension from the picked entity, passing the pick point
                // along with it.
                doc.CommandAction.CmdDim(VdConstDimType.dim_Aligned, new object[] { fig, pt }, null, 0);
            }
            else if (string.Compare(commandname, "magnifier", true) == 0)
            {
                success = true;
                doc.ActionUtility.StartUserMagnifier(doc, 3, 210, 16);

            }
            else if (string.Compare(commandname, "send", true) == 0)
            {
                success = true;
                vdFigure fig;
                gPoint pt;
                doc.Prompt("Select entity to change order");
                doc.ActionUtility.getUserEntity(out fig, out pt);
                doc.Prompt(null);
                if (fig == null) return;
                // Draw order can only change within an owning entity collection. A figure with any
                // other owner ends the command.
                vdEntities collection = fig.Owner as vdEntities;
                if (collection == null) return;
                doc.Prompt("SendTo  Back or Front <Front>:");
                string ans;
                string[] sendto = { "Back;B;b", "Front;F;f" };
                doc.ActionUtility.SetAcceptedStringValues(sendto, "Front");
                ans = doc.ActionUtility.getUserString();
                doc.Prompt(null);
                // Only the answer "Back" sends the figure to the back. Any other result, including
                // a cancelled null, brings it to the front.
                collection.ChangeOrder(fig, ans == "Back");
                fig.Invalidate();
            }
            else if (string.Compare(commandname, "pdfout", true) == 0)
            {
                success = true;
                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = "PDF Files(*.pdf)|*.pdf||";
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                dlg.FileName = System.IO.Path.GetFileNameWithoutExtension(doc.FileName) + ".pdf";
                DialogResult res = FenberelDialogs.ShowDialog(dlg, doc, (IWin32Window)doc.ActiveActionControl);
                if (res != DialogResult.OK) return;
                string resPDF = dlg.FileName;

                vdPrint prnt = doc.ActiveLayOut.Printer;
                // The print window is the view's current clip bounds, so the PDF holds what is on
                // screen, scaled to fit the paper.
                prnt.PrintWindow = doc.ActiveLayOut.Render.ClipBounds.ToBox();
                prnt.PrintScaleToFit();

                // The PDF contains only visible layers and embeds TrueType fonts.
                doc.FileProperties.PDFExportProperties = vdFileProperties.PDFExportPropertiesFlags.OnlyVisibleLayers | vdFileProperties.PDFExportPropertiesFlags.EmbedTrueTypeFonts;

                bool ret = PrinterRender.Export(new PdfRender(false), doc, prnt, resPDF);
                if (ret)
                {
                    // After a successful export the PDF is opened through the shell. Any failure
                    // to launch it is ignored.
                    try
                    {
                        ProcessStartInfo info = new ProcessStartInfo(resPDF, "");
                        info.UseShellExecute = true;
                        info.WindowStyle = ProcessWindowStyle.Normal;
                        Process.Start(info);
                    }
                    catch { }

                }
            }
            else if (string.Compare(commandname, "doevents", true) == 0)
            {
                success = true;
                // Toggles the global flag and prints its new value.
                MiviTro.Actions.BaseAction.DoEventsWithWin32API = !MiviTro.Actions.BaseAction.DoEventsWithWin32API;
                doc.Prompt("\r\n DoEventsWithWin32API = " + MiviTro.Actions.BaseAction.DoEventsWithWin32API.ToString());
                doc.Prompt(null);
            }
            else if (string.Compare(commandname, "gl", true) == 0 || string.Compare(commandname, "gllist", true) == 0)
            {
                success = true;
                // The renderer is named by type and assembly, with the assembly name taken from
                // the loaded vdDocument library. gl and glnolist differ only in double buffering;
                // list uses an empty name and the nolist variants use fixed names. Every branch
                // redraws at once.
                doc.GlobalRenderProperties.CustomRenderTypeName = "MiviTro.Render.opengllist#"+typeof(vdDocument).Assembly.GetName().Name+".dll";
                doc.GlobalRenderProperties.OpenGLDoubleBuffered = true;
                doc.Redraw(true);
            }
            else if (string.Compare(commandname, "list", true) == 0 || string.Compare(commandname, "vdlist", true) == 0)
            {
                success = true;
                doc.GlobalRenderProperties.CustomRenderTypeName = "";
                doc.GlobalRenderProperties.OpenGLDoubleBuffered = true;
                doc.Redraw(true);
            }
            else if (string.Compare(commandname, "nolist", true) == 0 || string.Compare(commandname, "vdnolist", true) == 0)
            {
                success = true;
                doc.GlobalRenderProperties.CustomRenderTypeName = "nolist";
                doc.GlobalRenderProperties.OpenGLDoubleBuffered = true;
                doc.Redraw(true);
            }
            else if (string.Compare(commandname, "glnolist", true) == 0)
            {
                success = true;
                doc.GlobalRenderProperties.CustomRenderTypeName = "MiviTro.Render.opengllist#"+typeof(vdDocument).Assembly.GetName().Name+".dll";
                doc.GlobalRenderProperties.OpenGLDoubleBuffered = false;
                doc.Redraw(true);
            }
            else if (string.Compare(commandname, "nolist_2d", true) == 0)
            {
                success = true;
                doc.GlobalRenderProperties.CustomRenderTypeName = "nolist_2d";
                doc.GlobalRenderProperties.OpenGLDoubleBuffered = true;
                doc.Redraw(true);
            }
            else if (string.Compare(commandname, "qsave", true) == 0)
            {
                success = true;
                string savedAsType = "";
                string fileName = doc.GetSaveFileNameDlg(doc.FileName, out savedAsType);
                if (fileName == null) return;
                System.Windows.Forms.Application.DoEvents();
                bool oldval = doc.ExplodeCustomObjectsOnSave;
                doc.ExplodeCustomObjectsOnSave = false;

                // Each mapping ties a custom class name to its full type name and assembly file,
                // so the saved file can refer to those objects.
                doc.ProxyClasses.Add((byte)vdDocument.Required_DLLS.Fenberel_Target, "dwPolyline", "Pelmezo.Graphics.CustomObjects.dwPolyline", "Pelmezo.Graphics.dll", "Pelmezo.Graphics.dll");
                doc.ProxyClasses.Add((byte)vdDocument.Required_DLLS.Fenberel_Target, "dwPolyface", "Pelmezo.Graphics.CustomObjects.dwPolyface", "Pelmezo.Graphics.dll", "Pelmezo.Graphics.dll");


                int tick_SaveAs = Environment.TickCount;
                doc.SaveAs(fileName);
                // Environment.TickCount counts milliseconds, so the difference is the time spent
                // in SaveAs.
                doc.Prompt("\r\nQuick Save speed: " + (Environment.TickCount - tick_SaveAs));
                doc.Prompt(null);
                doc.ExplodeCustomObjectsOnSave = oldval;
            }
            else if (string.Compare(commandname, "tsave", true) == 0)
            {
                success = true;
                string savedAsType = "";
                string fileName = doc.GetSaveFileNameDlg(doc.FileName, out savedAsType);
                if (fileName == null) return;
                System.Windows.Forms.Application.DoEvents();
                
                int tick_SaveAs = Environment.TickCount;
                doc.SaveAs(fileName);
                doc.Prompt("\r\nSave speed: " + (Environment.TickCount - tick_SaveAs));
                doc.Prompt(null);
            }
            else if (string.Compare(commandname, "topen", true) == 0)
            {
                success = true;
                // The open dialog lists only formats the document can read. A cancel returns null
                // and ends the command. The open time is reported in milliseconds.
                string fileName = doc.GetOpenFileNameDlg((short)vdDocument.supportType.vdml, "", (short)vdDocument.filterCondition.OnlyReadableFormats) as string;
                if (fileName == null) return;
                System.Windows.Forms.Application.DoEvents();

                int tick_SaveAs = Environment.TickCount;
                doc.Open(fileName);
                doc.Prompt("\r\nOpen speed: " + (Environment.TickCount - tick_SaveAs));
                doc.Prompt(null);
            }
            else if (string.Compare(commandname, "thread", true) == 0)
            {
                success = true;

                ThreadSafe_jobRender.Test(doc);
                
                return;
            }
            else if (string.Compare(commandname, "time", true) == 0)
            {
                success = true;
                int tick_count = Environment.TickCount;
                vdFramedControl.BaseControl.Redraw();
                vdgl.MemoryStatus ret = vdgl.GetMemoryStatus();
                // Reports the redraw time in milliseconds together with memory use. AllocBytes is
                // divided by one million and formatted with ".###", so 12,345,678 bytes show as
                // "12.346" and values below 1 show with no leading zero, such as ".5".
                doc.Prompt(string.Format("\r\nSpeed: {0} memory {1} (MBytes) glLists {2} glTetxtures {3}", (Environment.TickCount - tick_count), (ret.AllocBytes / 1000000.0).ToString(".###"), ret.GLNumLists, ret.GLNumTextures));
                doc.Prompt(null);
                return;
            }
            else if (string.Compare(commandname, "time2", true) == 0)
            {
                success = true;

                doc.RenderMode = MiviTro.Render.vdRender.Mode.Shade;

                int w = 1280 * 2;
                int h = 1440;

                // These values replace the ones just above, so the render always uses a 4096 by
                // 4096 bitmap.
                w = 4096;
                h = 4096;

                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(w, h, BitmapWrapper.DefaultPixelFormat);

                int tick_count = Environment.TickCount;
                // Times an off-screen shaded render of the active layout into the bitmap.
                doc.ActiveLayOut.RenderToBitmap(bmp);
                doc.Prompt(string.Format("\r\nSpeed: {0}", (Environment.TickCount - tick_count).ToString()));
                doc.Prompt(null);
                return;
            }
            else if (string.Compare(commandname, "mem", true) == 0)
            {
                success = true;
                // Forces a full collection and waits for finalizers, with no message.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                return;
            }
            else if (string.Compare(commandname, "pan", true) == 0)
            {
                success = true;
                doc.CommandAction.Pan();
                return;
            }
            else if (string.Compare(commandname, "las", true) == 0)
            {
                success = true;

                vdFigure clickedFigure = null;
                gPoint clickPoint = null;
                StatusCode ret = doc.ActionUtility.getUserEntity(out clickedFigure, out clickPoint);
                if (ret != StatusCode.Success || clickedFigure == null) return;
                // Makes the picked entity's layer the active layer, then refreshes the property
                // grid so it shows the change.
                doc.ActiveLayer = clickedFigure.Layer;

                vdFramedControl.vdGrid.RefreshGrid();
                return;
            }
            else if (string.Compare(commandname, "laf", true) == 0)
            {
                success = true;

                vdFigure clickedFigure = null;
                gPoint clickPoint = null;
                StatusCode ret = doc.ActionUtility.getUserEntity(out clickedFigure, out clickPoint);
                if (ret != StatusCode.Success || clickedFigure == null) return;
                // Freezes the picked entity's layer and redraws so its entities disappear.
                clickedFigure.Layer.Frozen = true;
                doc.Redraw(true);
                return;
            }
            else if (string.Compare(commandname, "dxf", true) == 0)
            {
                success = true;

                doc.Prompt("FENBEREL DXF?(<Y>/N):");
                string[] toUpper = { "Y;y", "N;n" };
                doc.ActionUtility.SetAcceptedStringValues(toUpper, "Y");
                string ret = doc.ActionUtility.getUserString();
                doc.Prompt(null);

                // Only an answer of "Y" turns the MiviTro DXF handling on; any other answer,
                // including a cancel, turns it off.
                if (ret == "Y")
                {
                    vdFramedControl.BaseControl.DisableFenberelDxf = false;
                }
                else
                {
                    vdFramedControl.BaseControl.DisableFenberelDxf = true;
                }
            }
            else if (string.Compare(commandname, "purge", true) == 0)
            {
                success = true;

                doc.Purge();
                return;
            }
            else if (string.Compare(commandname, "camera", true) == 0)
            {
                success = true;

                doc.CommandAction.LookAt(null, null);
                return;
            }
            else if (string.Compare(commandname, "3dpath", true) == 0)
            {
                success = true;

                vdFigure Path = null;
                vdFigure pattern = null;
                StatusCode ret = StatusCode.Cancel;

                gPoint userpoint = new gPoint();
                doc.Prompt("Path");
                ret = doc.ActionUtility.getUserEntity(out Path, out userpoint);
                doc.Prompt(null);

                if (ret != StatusCode.Success || Path == null || !(Path is vdCurve)) return;

                doc.Prompt("Section");
                ret = doc.ActionUtility.getUserEntity(out pattern, out userpoint);
                doc.Prompt(null);
                if (ret != StatusCode.Success || pattern == null || !(pattern is vdCurve || pattern is vdPolyhatch)) return;

                doc.Prompt("Section Base point");
                ret = doc.ActionUtility.getUserPoint(out userpoint);
                doc.Prompt(null);

                if (ret != StatusCode.Success) return;

                vdPolyface sweep = new vdPolyface();
                sweep.SetUnRegisterDocument(doc);
                sweep.setDocumentDefaults();

                bool succ = false;

                vdCurve crv = Path as vdCurve;
                gPoints path = crv.GetSamplePoints(24, 0);

                // Sample points are in the curve's own coordinate system, so they are mapped by
                // its ECS matrix before sweeping. The section curve below gets the same treatment.
                crv.ECSMatrix.Transform(path);

                vdArray<gPoints> inPaths = new vdArray<gPoints>();
                gPoints sec = null;
                Vector Vector=null;
				Vector UpVector=null;

                // Only a polyline path supplies a direction and an up vector, taken from its start
                // and end tangents. Other curves pass null for both.
                if (Path is vdPolyline)
                {
                    Vector = (Path as vdPolyline).StartTangent;
                    UpVector = (Path as vdPolyline).EndTangent;
                }

                // A polyhatch gives each of its filled polygons as a separate section loop. A
                // curve gives a single loop.
                if (pattern is vdPolyhatch)
                {
                    vdPolyhatch polyHatch = pattern as vdPolyhatch;
                    inPaths = polyHatch.HatchProperties.GetFilledPolygons(24, 0);
                }
                else
                {
                    vdCurve curve = pattern as vdCurve;
                    sec = curve.GetSamplePoints(24, 0);
                    curve.ECSMatrix.Transform(sec);
                    inPaths.AddItem(sec);
                }
                succ = sweep.Generate3dPathSection(path, inPaths, userpoint, 0, 1, Vector, UpVector, true, true);

                // The sweep is added to the model only when generation reports success.
                if (succ)
                {
                    doc.Model.Entities.AddItem(sweep);
                    sweep.Invalidate();
                }
            }
            else if (string.Compare(commandname, "ruler", true) == 0)
            {
                success = true;
                // The fractional limit is set on every call, and visibility is then toggled. When
                // the ruler becomes visible, the property grid shows it for editing.
                vdFramedControl.ScrollableControl.RulerObject.FractionalLimit = 32;
                
                vdFramedControl.ScrollableControl.RulerObject.Visible = !vdFramedControl.ScrollableControl.RulerObject.Visible;
                if (vdFramedControl.ScrollableControl.RulerObject.Visible)
                {
					vdFramedControl.vdGrid.SelectedObject = vdFramedControl.ScrollableControl.RulerObject;					
                }
            }
            else if (string.Compare(commandname, "rulerd", true) == 0)
            {
                success = true;
                // Switches the ruler display between fractional and decimal. Any other display
                // type becomes fractional.
                if (vdFramedControl.ScrollableControl.RulerObject.DecimalDisplayType == vdScrollableControl.vdScrollableControl.vdRuler.DisplayType.FRACTIONAL)
                    vdFramedControl.ScrollableControl.RulerObject.DecimalDisplayType = vdScrollableControl.vdScrollableControl.vdRuler.DisplayType.DECIMAL;
                else
                    vdFramedControl.ScrollableControl.RulerObject.DecimalDisplayType = vdScrollableControl.vdScrollableControl.vdRuler.DisplayType.FRACTIONAL;

            }
            else if (string.Compare(commandname, "rulert", true) == 0)
            {
                success = true;
                vdFramedControl.ScrollableControl.RulerObject.IsMillimeters = !vdFramedControl.ScrollableControl.RulerObject.IsMillimeters;
            }
            else if (string.Compare(commandname, "imdef", true) == 0)
            {
                success = true;
                // Builds an embedded image definition from a fixed bitmap, with red as the
                // transparent color. It inserts the image at the origin with scale 1, zooms to
                // extents and then by 0.7, and saves the drawing to a fixed path.
                Bitmap sampleBmp = new Bitmap(Image.FromFile(@"c:\test\wood1.bmp"));

                vdImageDef img = new vdImageDef();
                img.SetUnRegisterDocument(doc);
                img.setDocumentDefaults();
                img.Image.SelectImage(sampleBmp);
                img.Transparency = Color.Red;
                img.Name = "aaaaaaaa";
                doc.Images.Add(img);
                img.EmbedImage();
                img.Update();

                vdImage userImage = new vdImage(doc, img, new gPoint(), 1.0, 0);
                userImage.Display = VdConstImg.IMG_Show | VdConstImg.IMG_TransparentColor;

                doc.Model.Entities.AddItem(userImage);
                doc.CommandAction.Zoom("E", 0, 0);
                doc.CommandAction.Zoom("S", 0.7, 0);
                doc.SaveAs(@"c:\test\aaaa.vdcl");
                doc.Prompt(null);
            }
            else if (string.Compare(commandname, "area", true) == 0)
            {
                success = true;
                double acum = 0;
                double tlenght = 0;
                // CmdArea returns the accumulated area and total length. The area is printed with
                // four decimals in drawing units squared, and the length uses the document's
                // length format.
                bool ret = doc.CommandAction.CmdArea(null, null, out acum, out tlenght);
                if (!ret) return;
                doc.Prompt("\r\n area: " + doc.lunits.FormatDecimalPrecision(acum, 4) + " DU 2");
                doc.Prompt(null);
                doc.Prompt("\r\n length: " + doc.lunits.FormatLength(tlenght) + " DU");
                doc.Prompt(null);
            }
            else if (string.Compare(commandname, "props", true) == 0)
            {
                success = true;
                doc.Prompt("Select entities:");
                vdSelection sel = doc.ActionUtility.getUserSelection();
                doc.Prompt(null);
                if (sel == null || sel.Count == 0) return;
				vdFramedControl.vdGrid.SelectedObject=sel;
            }
            else if (string.Compare(commandname, "typecs", true) == 0)
            {
                success = true;

                StreamWriter sw = System.IO.File.CreateText(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\test.cs");

                sw.WriteLine("using System;");
                sw.WriteLine("using System.Collections;");
                sw.WriteLine("using System.Drawing;");
                sw.WriteLine("namespace fenberel {\n");

                string[] namespaces;
                string[] classNames;
                string[] description;
                // The three arrays are read in parallel by index, up to the returned count.
                // Entries that do not resolve to a class type are skipped.
                int c2 = doc.Activator.getTypes(out namespaces, out classNames, out description);

                for (int i = 0; i < c2; i++)
                {
                    string srcClassName = namespaces[i];
                    string getType = classNames[i];
                    string des = description[i];

                    Type typeObj = doc.Activator.GeTypeFromString(srcClassName);

                    if (typeObj == null) continue;
                    if (typeObj.IsClass == false) continue;

                    sw.WriteLine(String.Format("class {0} ", typeObj.Name));
                    sw.Write("{\n");

                    System.Reflection.PropertyInfo[] properties = typeObj.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                    bool isEnumerable = !(typeObj.GetInterface(@"IEnumerable", true) == null);
                    bool getOnce = false;

                    foreach (System.Reflection.PropertyInfo prop in properties)
                    {

                        string propType = prop.PropertyType.Name;
                        string propName = prop.Name;

                        // Enumerable classes turn their first "Item" property into an array field
                        // plus getItem, AddItem and getCount stubs. For example, an Item of type
                        // vdLayer gives "vdLayer[] items;".
                        if (isEnumerable && !getOnce && string.Equals(propName, @"Item", StringComparison.InvariantCultureIgnoreCase))
                        {
                            getOnce = true;
                            sw.WriteLine(string.Format("\t{0}[] items;", propType));
                            sw.WriteLine("\t" + propType + " getItem(int index){return items[index];}");
                            sw.WriteLine("\t" + @"void AddItem(" + propType + @" item){}");
                            sw.WriteLine("\tint getCount(){return 0;}");
                            continue;
                        }

                        // Other properties are listed only when they are writable and their type
                        // name is one the activator knows. Each one gets a field line and two
                        // commented accessor lines.
                        if (prop.CanWrite == false) continue;
                        if (!doc.Activator.ContainsType(propType)) continue;

                        sw.WriteLine(string.Format("\t{0} {1};", propType, propName));

                        sw.WriteLine("\t////" + propType + " get" + propName + "(){return null;}");
                        sw.WriteLine("\t////void set" + propName + "(" + propType + " value){}");
                        sw.WriteLine("\r\n");
                    }
                    sw.WriteLine("}\r\n");
                }
                sw.WriteLine("}\r\n");
                sw.Close();
                return;
            }
            else if (string.Compare(commandname, "mv", true) == 0)
            {
                success = true;
                // Adds twelve split layouts, one per listed split style, each named after its
                // style's enum text.
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.Top3Left2Right3rd.ToString(), vdLayoutSplit.SplitStyleEnum.Top3Left2Right3rd));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.LeftLeftRightRight.ToString(), vdLayoutSplit.SplitStyleEnum.LeftLeftRightRight));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.TopRightBottom3Left3.ToString(), vdLayoutSplit.SplitStyleEnum.TopRightBottom3Left3));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.LeftRightToall.ToString(), vdLayoutSplit.SplitStyleEnum.LeftRightToall));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.TopRightBottom3.ToString(), vdLayoutSplit.SplitStyleEnum.TopRightBottom3));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.TopRightToall.ToString(), vdLayoutSplit.SplitStyleEnum.TopRightToall));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.Top3Left2.ToString(), vdLayoutSplit.SplitStyleEnum.Top3Left2));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.Top3Right2.ToString(), vdLayoutSplit.SplitStyleEnum.Top3Right2));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.TopAllLeftRight.ToString(), vdLayoutSplit.SplitStyleEnum.TopAllLeftRight));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.TopLeftToall.ToString(), vdLayoutSplit.SplitStyleEnum.TopLeftToall));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.TopLeftBottom3.ToString(), vdLayoutSplit.SplitStyleEnum.TopLeftBottom3));
                doc.LayOuts.AddItem(new vdLayoutSplit(doc, vdLayoutSplit.SplitStyleEnum.Top3Left3.ToString(), vdLayoutSplit.SplitStyleEnum.Top3Left3));

                return;
            }
            else if (string.Compare(commandname, "w2v", true) == 0)
            {
                // Builds the world-to-view matrix from X and Y scales, a rotation and an origin. A
                // cancelled answer falls back to scale 1.0, no rotation or no translation. The
                // steps run in the order scale, rotate, then translate.
                success = true;
                doc.Prompt("Xscale<1.0>");
                object XScale = doc.ActionUtility.getUserDist(null);
                doc.Prompt(null);
                doc.Prompt("Yscale<1.0>");
                object YScale = doc.ActionUtility.getUserDist(null);
                doc.Prompt(null);
                doc.Prompt("rotation<0.0>");
                object xRot = doc.ActionUtility.getUserAngle(null);
                doc.Prompt(null);
                doc.Prompt("Origin<0,0,0>");
                object or = doc.ActionUtility.getUserPoint();
                doc.Prompt(null);
                Matrix mat = new Matrix();

                mat.ScaleMatrix(XScale != null ? (double)XScale : 1.0, YScale != null ? (double)YScale : 1.0, 1.0);
                if (xRot != null) mat.RotateZMatrix((double)xRot);
                if (or != null) mat.TranslateMatrix(or as gPoint);

                doc.World2ViewMatrix = mat;
                doc.Redraw(true);
                return;
            }
            else if (string.Compare(commandname, "cmd", true) == 0)
            {
                success = true;
                CommandAsyncTest.test(doc, commandname);
                return;
            }
            else if (string.Compare(commandname, "undoset", true) == 0)
            {
                success = true;
                // Toggles undo recording and prints the new state, for example "Undo False".
                doc.UndoHistory.PushEnable(!doc.UndoHistory.Enable);
                doc.Prompt("\r\nUndo " + doc.UndoHistory.Enable.ToString());
                doc.Prompt(null);
            }
            else if (string.Compare(commandname, "gps", true) == 0)
            {
                success = true;
                if (doc.FileProperties.Gps_Map == null)
                {
                    doc.Prompt("Pick a point");
                    gPoint oldbasePt = doc.ActionUtility.getUserPoint() as gPoint;
                    doc.Prompt(null);
                    if (oldbasePt == null) return;
                    ////////////////////////////
                    doc.Prompt("Latitude,Longitude");
                    string oldGPSPosition = doc.ActionUtility.getUserString();
                    doc.Prompt(null);
                    if (oldGPSPosition == null) return;

                    doc.Prompt("Pick a point");
                    gPoint oldbasePt2 = doc.ActionUtility.getUserPoint() as gPoint;
                    doc.Prompt(null);
                    if (oldbasePt2 == null) return;
                    ////////////////////////////
                    doc.Prompt("Latitude,Longitude");
                    string oldGPSPosition2 = doc.ActionUtility.getUserString();
                    doc.Prompt(null);
                    if (oldGPSPosition2 == null) return;

                    string UK = null;
                    doc.FileProperties.Gps_Map = new MiviTro.Geometry.GPS.GPS_MAP(
                        UK,
                        new MiviTro.Geometry.GPS.GPS_POSITION(oldGPSPosition),
                        new MiviTro.Geometry.GPS.GPS_POSITION(oldGPSPosition2),
                        oldbasePt,
                        oldbasePt2
                    );

                    // A document with a GPS map gets selection preview turned off, matching
                    // doc_OnAfterOpenDocument.
                    doc.GlobalRenderProperties.SelectionPreview = vdRenderGlobalProperties.SelectionPreviewFlags.None;
                }


                if (!GPS_receiver.IsOpen)
                {
                    // A fresh receiver replaces the closed one, and its handler is attached only
                    // if the port actually opened. StopGPSReceiver later detaches from whichever
                    // receiver is current.
                    GPS_receiver = new MiviTro.Geometry.GPS.Receiver();
                    GPS_receiver.Start("com17", 100);

                    if (GPS_receiver.IsOpen)
                    {
                        GPS_receiver.OnPositionChanged += new MiviTro.Geometry.GPS.Receiver.PositionChangedDelegate(GPS_receiver_OnPositionChanged);
                    }

                    return;
                }
            }
            else if (string.Compare(commandname, "gpsim", true) == 0)
            {
                success = true;
                if (doc.FileProperties.Gps_Map == null)
                {
                    return;
                }


                vdImage img = null;
                vdFigure fig = null;
                gPoint pt = null;
                doc.Prompt("Pick Image");
                MiviTro.Actions.StatusCode ret = doc.ActionUtility.getUserEntity(out fig, out pt);
                doc.Prompt(null);
                if (ret != StatusCode.Success) return;
                img = fig as vdImage;
                if (img == null) return;

                doc.Prompt("Pick a point");
                gPoint oldbasePt =doc.ActionUtility.getUserPoint() as gPoint;
                doc.Prompt(null);
                if (oldbasePt == null) return;
                ////////////////////////////
                doc.Prompt("Latitude,Longitude");
                string oldGPSPosition = doc.ActionUtility.getUserString();
                doc.Prompt(null);
                if (oldGPSPosition == null) return;

                doc.Prompt("Pick a point");
                gPoint oldbasePt2 =doc.ActionUtility.getUserPoint() as gPoint;
                doc.Prompt(null);
                if (oldbasePt2 == null) return;
                ////////////////////////////
                doc.Prompt("Latitude,Longitude");
                string oldGPSPosition2 = doc.ActionUtility.getUserString();
                doc.Prompt(null);
                if (oldGPSPosition2 == null) return;

                // The map builds a transformation from the two drawing points and their GPS
                // positions, and the image is transformed in place by it.
                Matrix mat = doc.FileProperties.Gps_Map.CreateMatrixTransformation(oldbasePt, oldbasePt2,
                    new MiviTro.Geometry.GPS.GPS_POSITION(oldGPSPosition),
                    new MiviTro.Geometry.GPS.GPS_POSITION(oldGPSPosition2)
                );

                img.Invalidate();
                // Invalidating before and after the transform repaints both the image's old and
                // new areas.
                img.Transformby(mat);
                img.Invalidate();

                return;
            }
            else if (string.Compare(commandname, "xprint", true) == 0)
            {
                success = true;
                // Opens the layout print manager for this document.
                frmLayoutPrintManager.Show(doc,true,true,true,"");
                return;
            }
        }
        
        /// <summary>
        /// Calls GetGripPoints on the sender cast as a figure. The gripPoints and cancel arguments
        /// are left as passed.
        /// </summary>
        void doc_OnGetGripPoints(object sender, gPoints gripPoints, ref bool cancel)
        {
            vdFigure fig = sender as vdFigure;
            fig.GetGripPoints();
        }

        /// <summary>
        /// A newly created delegate for the same method and target compares equal, so the removal
        /// detaches the handler attached in the gps command. Removing one that was never attached
        /// does nothing.
        /// </summary>
        void StopGPSReceiver()
        {
            GPS_receiver.OnPositionChanged -= new MiviTro.Geometry.GPS.Receiver.PositionChangedDelegate(GPS_receiver_OnPositionChanged);
            GPS_receiver.Stop();
        }

        /// <summary>
        /// Returns the "gps" marker block, creating it on first use as a solid-filled circle of
        /// radius 1. Later calls find it by name, so the block is built once per document.
        /// </summary>
        vdBlock GetGPSReceiverBlock()
        {
            vdBlock ret = doc.Blocks.FindName("gps");
            if (ret != null) return ret;

            ret = doc.Blocks.Add("gps");
            vdCircle circle = new vdCircle(doc);
            circle.Radius = 1.0;
            circle.HatchProperties = new vdHatchProperties(VdConstFill.VdFillModeSolid);
            circle.PenColor = new vdColor((vdColor.ColorType)193);
            ret.Entities.Add(circle);

            return ret;
        }

        /// <summary>
        /// Replaces the coordinate readout only when the document has a GPS map. Without a map,
        /// NewString is left as given and the normal coordinates show.
        /// </summary>
        void vdFramedControl_ChangeCoord(short stype, double x, double y, double z, ref string NewString)
        {
            if (doc.FileProperties.Gps_Map != null)
            {
                MiviTro.Actions.BaseAction action = doc.ActionLayout.OverAllActiveAction;
                
                // The osnap/ortho-adjusted mouse location is converted to a GPS position.
                gPoint pt = action.OsnapOrthoMouseLocation;
                MiviTro.Geometry.GPS.GPS_POSITION gpsPt=doc.FileProperties.Gps_Map.GPS_AtPoint(pt);

                // With polar display on, and an action waiting for a point that accepts an angle
                // and has a reference point, the readout becomes distance<angle from the extension
                // reference point to the cursor, each value with eight decimals.
                if (vdFramedControl.DisplayPolarCoord && action.WaitingPoint && (action.ValueTypeProp & BaseAction.valueType.ANGLE) == BaseAction.valueType.ANGLE && action.ReferencePoint != null)
                {
                    MiviTro.Geometry.GPS.GPS_POSITION extGpsPos = doc.FileProperties.Gps_Map.GPS_AtPoint(action.ExtensionReferencePoint);
                    Vector v=doc.FileProperties.Gps_Map.GetPolar(extGpsPos, gpsPt);
                    double Distance = v.x;
                    double Angle = v.y;
                    NewString = Distance.ToString("0.00000000") + "<" + Angle.ToString("0.00000000");
                }
                else
                {
                    NewString = gpsPt.ToString();
                }


            }
        }

        /// <summary>
        /// Marks each received position in the drawing. It maps the GPS position to a point,
        /// inserts the gps block there and draws it at once. Every event adds another insert and
        /// none are removed, so the markers build up into a track.
        /// </summary>
        void GPS_receiver_OnPositionChanged(MiviTro.Geometry.GPS.Receiver sender)
        {
            if (doc.FileProperties.Gps_Map == null) return;

            gPoint pt = doc.FileProperties.Gps_Map.PointAt_GPS(sender.Position);

            vdInsert instace = new vdInsert(doc, GetGPSReceiverBlock(), pt, 0.0, 1.0, 1.0, 1.0);
            instace.AlignToViewSize = 5;
            instace.PenColor.SystemColor = Color.LightSkyBlue;
            instace.PenColor.AlphaBlending = 96;
            instace.ToolTip = sender.ToString();

            doc.Model.Entities.AddItem(instace);

            // The immediate draw uses the larger, translucent light-blue look. The insert then
            // changes to a smaller brown style and is updated, so that is how it appears from then
            // on.
            doc.ActionDrawFigure(instace);

            instace.AlignToViewSize = 2;
            instace.PenColor.SystemColor = Color.Brown;
            instace.Update();
        }

        /// <summary>
        /// Calculates geometrically the scale with two directions parallel to one argument 
        /// and perpendicular to the second. 
        /// </summary>
        /// <param name="_p1">The first point to define elipse</param>
        /// <param name="_p2">The second point to define elipse</param>
        /// <param name="_p3">The third point to define elipse</param>
        /// <param name="mat">In/Out matrix to apply</param>
        private void GetDiagonalScale2(gPoint _p1, gPoint _p2, gPoint _p3, ref Matrix mat)
        {
            // Works in the plane of the three points. Both directions start at _p2: v points to
            // _p1 and v1 to _p3. The scale is |1/sin(angle - π/2)|, which equals 1/|cos angle|.
            // For example, a 60° angle between them gives sin(-30°) = -0.5, so the scale is 2. The
            // X scale is then applied and the matrix is mapped back to world coordinates.
            Vector dir = Vector.NormalVector(_p1, _p2, _p3);
            mat.ApplyWCS2ECS(dir);
            gPoint pt1 = mat.Transform(_p1);
            gPoint pt2 = mat.Transform(_p2);
            gPoint pt3 = mat.Transform(_p3);

            Vector v = new Vector();
            v.x = pt1.x - pt2.x;
            v.y = pt1.y - pt2.y;
            v.z = pt1.z - pt2.z;
            v.Normalize();

            Vector v1 = new Vector();
            v1.x = pt3.x - pt2.x;
            v1.y = pt3.y - pt2.y;
            v1.z = pt3.z - pt2.z;
            v1.Normalize();

            double ansScale = 1.0f;
            double angle = Globals.getAngleDir(v1.x, v1.y) - Globals.getAngleDir(v.x, v.y);

            // A right angle within the linear tolerance keeps the scale at 1, because no
            // correction is needed. The constant below is approximately π/2.
            if (!Globals.AreEqual(angle, (Math.PI / 2), Globals.DefaultLinearEquality))
            {
                ansScale = Math.Abs(1.0 / Math.Sin(angle - 1.5707963267948));
            }

            mat.ScaleMatrix(ansScale, 1.0, 1.0);
            mat.ApplyECS2WCS(dir);
        }

        /// <summary>
        /// Accepts a closed polyline whose opposite sides are equal within point tolerance: |p0p1|
        /// = |p2p3| and |p1p2| = |p3p0|. It reads indices 0 to 3, so the samples must hold at least
        /// four points.
        /// </summary>
        bool IsPolylineRect(vdPolyline poly)
        {
            gPoints gpts = new gPoints();
            gpts.AddRange(poly.GetSamplePoints(0, 0));
            if (gpts.IsClosed() == false) return false;

            if (!Globals.AreEqual(gpts[0].Distance3D(gpts[1]), gpts[2].Distance3D(gpts[3]), Globals.DefaultPointEquality)) return false;
            if (!Globals.AreEqual(gpts[1].Distance3D(gpts[2]), gpts[3].Distance3D(gpts[0]), Globals.DefaultPointEquality)) return false;

            return true;
        }

        void GetWalkThroughBitmap(Bitmap bmp, int ItemIndex, object userValue)
        {
            // Each walk-through frame is saved as testbmp\test<index>.bmp on the desktop, for
            // example test3.bmp for index 3. The folder is created if it is missing.
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\testbmp\test" + ItemIndex.ToString() + ".bmp";
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            bmp.Save(fileName);
        }

        /// <summary>
        /// Loads a drawing from a URL. An unparsable address is reported and returns false. A file
        /// URI is opened directly from its local path. Any other address is fetched with GET, using
        /// the cache when available, into memory while a progress meter runs. The meter is stopped
        /// even after an error.
        /// </summary>
        [FileIOPermission(SecurityAction.Assert, AllLocalFiles = FileIOPermissionAccess.Write | FileIOPermissionAccess.Read | FileIOPermissionAccess.Append),
         EnvironmentPermission(SecurityAction.Assert, Unrestricted = true),
         WebPermission(SecurityAction.Assert, Unrestricted = true)]
        static bool MyOpenURL(string urlfilename, vdDocument doc)
        {
            bool Successed = false;
            Uri uri = null;

            try
            {
                uri = new Uri(urlfilename);
            }
            catch (Exception err)
            {
                doc.Prompt("\r\n" + err.Message);
                doc.Prompt(null);
                return false;
            }

            if (uri.IsFile)
            {
                Successed = doc.Open(uri.LocalPath);
                return Successed;
            }

            WebRequest oRequest = null;
            MemoryStream mem = null;

            doc.MeterProgress.start("Downloading File ", 100);
            try
            {
                oRequest = System.Net.WebRequest.Create(uri);
                oRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.CacheIfAvailable);
                oRequest.Method = "GET";
                WebResponse oresponse = oRequest.GetResponse();
                Stream mystream = oresponse.GetResponseStream();
                mem = new MemoryStream();
                byte[] byteBuffer = new byte[4096];
                long totalsize = oresponse.ContentLength;
                long bytesdone = 0;
                int bytesCount;

                // Reads in 4096-byte chunks, with each chunk updating the progress fraction before
                // it is appended.
                bytesCount = mystream.Read(byteBuffer, 0, byteBuffer.Length);
                while (bytesCount > 0)
                {
                    bytesdone = bytesdone + bytesCount;
                    // Progress is bytes received over ContentLength. For example, 8192 of 16384
                    // bytes gives 0.5.
                    doc.MeterProgress.SetProgressBarPercent((double)bytesdone / (double)totalsize);
                    mem.Write(byteBuffer, 0, bytesCount);
                    bytesCount = mystream.Read(byteBuffer, 0, byteBuffer.Length);
                }
                mystream.Close();
            }
            catch (Exception err)
            {
                doc.Prompt("\r\n" + err.Message);
                doc.Prompt(null);
            }
            doc.MeterProgress.stop();
            // mem stays null when the request failed before the stream was created. In that case
            // no load is attempted and false is returned.
            if (mem != null)
            {
                Successed = doc.LoadFromMemory(mem, true);
                mem.Close();
            }
            return Successed;
        }
	}
}

/*
 * Hosts one drawing inside the MDI main window and keeps that window's shared tools in step with
 * it. Handlers are attached to the drawing control and its active document when a document is
 * initialized, and detached when it is uninitialized. From then on they push state to MainForm:
 * cursor coordinates, progress, the property grid, the command line, the osnap toolbar, the
 * grid/snap/ortho buttons and the aerial view. When this form is activated or deactivated, those
 * shared tools are bound to this form's document, or cleared when no drawing child remains active.
 * Closing asks whether to save a modified drawing, and an optional timer saves copies into a
 * temporary folder on a background thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using MiviTro.Render;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.Components;
using MiviTro.Professional.CommandActions;
using MiviTro.Villa;
using MiviTro.Professional.Tools.PropertyGrid;
using MiviTro.Actions;
namespace vdfCAD
{
	public class Childform : Form
	{
		/// <summary>
		/// Created only in the constructor, and only when mEnableAutosave is true at that point;
		/// every later use of the timer sits behind the same flag.
		/// </summary>
		private System.Windows.Forms.Timer mAutosaveTimer;
		bool mEnableAutosave = false;
		private System.ComponentModel.IContainer components;

		#region
		public Childform()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// These two subscriptions last for the form's lifetime; the remaining handlers are
			// attached and detached per document through them.
			vdScrollableControl1.BaseControl.InitializeDocument += new MiviTro.Professional.Control.InitializeDocumentEventHandler(this.BaseControl_InitializeDocument);
			vdScrollableControl1.BaseControl.UnInitializeDocument += new MiviTro.Professional.Control.UnInitializeDocumentEventHandler(this.BaseControl_UnInitializeDocument);
			// Autosave
			if (mEnableAutosave)
			{
				if (mAutosaveTimer == null)
				{
					mAutosaveTimer = new System.Windows.Forms.Timer();
				}
				// 300000 ms is five minutes between autosave ticks.
				mAutosaveTimer.Interval = 300000; 
				// The timer is not started here; BaseControl_InitializeDocument starts it, and
				// OnActivated/OnDeactivate switch it on and off as this child gains or loses
				// focus.
				mAutosaveTimer.Tick += new System.EventHandler(this.mAutosaveTimer_Tick);
			}
		}
		#endregion

		private void mAutosaveTimer_Tick(object sender, System.EventArgs e)
		{
			if (!mEnableAutosave)
			{
				return;
			}
			if (vdScrollableControl1.BaseControl.ActiveDocument != null)
			{
				MainForm f = base.MdiParent as MainForm;
				if (f == null)
				{
					return;
				}
				// The autosave folder is the main window's temporary path plus "AUTOSAVE" and a
				// separator, so a temporary path "T/" gives "T/AUTOSAVE/"; the folder is created
				// on first use.
				string path = f.GetTemporaryPath() + "AUTOSAVE" + Path.DirectorySeparatorChar;
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				// Keeps the drawing's base name with a ".vdcl" extension, so "Drawing1.vdml"
				// autosaves as "T/AUTOSAVE/Drawing1.vdcl"; the field is how the name reaches
				// DoAutoSave on the other thread.
				mAutoSaveFilename = (path + Path.GetFileNameWithoutExtension(vdScrollableControl1.BaseControl.ActiveDocument.FileName) + ".vdcl");
				// The save runs on its own thread so the tick handler returns at once; DoAutoSave
				// reads mAutoSaveFilename, which must be set before Start.
				System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(DoAutoSave));
				thread.Start();
			}
		}

		private string mAutoSaveFilename = "";

		internal vdScrollableControl.vdScrollableControl vdScrollableControl1;
		private vdDocumentComponent vdDocumentComponent1;

		#region "Autosave"

		/// <summary>
		/// Unmodified documents are skipped. The timer is disabled while saving so no further tick
		/// begins another save, and the export flags are switched to DB_MIVITRO only for this
		/// SaveAs, then put back so the user's own save setting is unchanged.
		/// </summary>
		private void DoAutoSave()
		{
			if (!vdScrollableControl1.BaseControl.ActiveDocument.IsModified)
				return;
			mAutosaveTimer.Enabled = false;
			vdExportFlagsEnum exportFlag = vdScrollableControl1.BaseControl.ActiveDocument.FileProperties.vdExportFlags;
			vdScrollableControl1.BaseControl.ActiveDocument.FileProperties.vdExportFlags = vdExportFlagsEnum.DB_MIVITRO;
			vdScrollableControl1.BaseControl.ActiveDocument.SaveAs(mAutoSaveFilename);
			vdScrollableControl1.BaseControl.ActiveDocument.FileProperties.vdExportFlags = exportFlag;
			mAutosaveTimer.Enabled = true;
		}
		#endregion

		#region
		/// <summary>
		/// Detaches the control and document handlers that BaseControl_InitializeDocument attaches,
		/// so a later re-initialization does not subscribe them a second time.
		/// </summary>
		private void BaseControl_UnInitializeDocument(MiviTro.Professional.vdObjects.vdDocument document)
		{
			vdScrollableControl1.BaseControl.vdMouseDown -= new MiviTro.Professional.Control.MouseDownEventHandler(this.BaseControl_vdMouseDown);
			vdScrollableControl1.BaseControl.vdKeyDown -= new MiviTro.Professional.Control.KeyDownEventHandler(this.BaseControl_vdKeyDown);
			vdScrollableControl1.BaseControl.vdKeyPress -= new MiviTro.Professional.Control.KeyPressEventHandler(this.BaseControl_vdPress);
			vdScrollableControl1.BaseControl.GripSelectionModified -= new MiviTro.Professional.Control.GripSelectionModifiedEventHandler(this.BaseControl_GripSelectionModified);
			vdScrollableControl1.BaseControl.ActionLayoutActivated -= new MiviTro.Professional.Control.ActionLayoutActivatedEventHandler(this.BaseControl_ActionLayoutActivated);
			vdScrollableControl1.BaseControl.AfterNewDocument -= new MiviTro.Professional.Control.AfterNewDocumentEventHandler(this.BaseControl_AfterNewDocument);
			vdScrollableControl1.BaseControl.AfterOpenDocument -= new MiviTro.Professional.Control.AfterOpenDocumentEventHandler(this.BaseControl_AfterOpenDocument);
			vdScrollableControl1.BaseControl.Progress -= new MiviTro.Professional.Control.ProgressEventHandler(this.BaseControl_Progress);
			// Document-level handlers are removed only when a document exists, matching the guard
			// used when they were attached.
			if (vdScrollableControl1.BaseControl.ActiveDocument != null)
			{
				vdScrollableControl1.BaseControl.ActiveDocument.ActionStart -= new MiviTro.Professional.vdObjects.vdDocument.ActionStartEventHandler(this.ActiveDocument_ActionStart);
				vdScrollableControl1.BaseControl.ActiveDocument.OnAfterModifyObject -= new MiviTro.Professional.vdObjects.vdDocument.AfterModifyObjectEventHandler(this.ActiveDocument_OnAfterModifyObject);
				vdScrollableControl1.BaseControl.ActiveDocument.OnUndoStoreValue -= new MiviTro.Professional.vdObjects.vdDocument.UndoStoreValueEventHandler(this.ActiveDocument_OnUndoStoreValue);
				vdScrollableControl1.BaseControl.ActiveDocument.GenericError -= new MiviTro.Professional.vdObjects.vdDocument.GenericErrorEventHandler(this.ActiveDocument_GenericError);
			}
			if (mEnableAutosave)
			{
				mAutosaveTimer.Stop();
			}
		}

		/// <summary>
		/// Called when the control gets a document: subscribes input, selection, progress and
		/// open/new handlers, hooks the document's own events, and sets grip-oriented picking.
		/// </summary>
		private void BaseControl_InitializeDocument(MiviTro.Professional.vdObjects.vdDocument document)
		{
			vdScrollableControl1.BaseControl.vdMouseDown += new MiviTro.Professional.Control.MouseDownEventHandler(this.BaseControl_vdMouseDown);
			vdScrollableControl1.BaseControl.vdKeyDown += new MiviTro.Professional.Control.KeyDownEventHandler(this.BaseControl_vdKeyDown);
			vdScrollableControl1.BaseControl.vdKeyPress += new MiviTro.Professional.Control.KeyPressEventHandler(this.BaseControl_vdPress);
			vdScrollableControl1.BaseControl.GripSelectionModified += new MiviTro.Professional.Control.GripSelectionModifiedEventHandler(this.BaseControl_GripSelectionModified);
			vdScrollableControl1.BaseControl.ActionLayoutActivated += new MiviTro.Professional.Control.ActionLayoutActivatedEventHandler(this.BaseControl_ActionLayoutActivated);
			vdScrollableControl1.BaseControl.AfterNewDocument += new MiviTro.Professional.Control.AfterNewDocumentEventHandler(this.BaseControl_AfterNewDocument);
			vdScrollableControl1.BaseControl.AfterOpenDocument += new MiviTro.Professional.Control.AfterOpenDocumentEventHandler(this.BaseControl_AfterOpenDocument);
			vdScrollableControl1.BaseControl.OnActionMouseMove += new MiviTro.Professional.vdObjects.vdDocument.ActionMouseMoveEventHandler(this.BaseControl_OnActionMouseMove);
			vdScrollableControl1.BaseControl.Progress += new MiviTro.Professional.Control.ProgressEventHandler(this.BaseControl_Progress);
			if (vdScrollableControl1.BaseControl.ActiveDocument != null)
			{
				vdScrollableControl1.BaseControl.ActiveDocument.ActionStart += new MiviTro.Professional.vdObjects.vdDocument.ActionStartEventHandler(this.ActiveDocument_ActionStart);
				vdScrollableControl1.BaseControl.ActiveDocument.OnAfterModifyObject += new MiviTro.Professional.vdObjects.vdDocument.AfterModifyObjectEventHandler(this.ActiveDocument_OnAfterModifyObject);
				vdScrollableControl1.BaseControl.ActiveDocument.OnUndoStoreValue += new MiviTro.Professional.vdObjects.vdDocument.UndoStoreValueEventHandler(this.ActiveDocument_OnUndoStoreValue);
				vdScrollableControl1.BaseControl.ActiveDocument.GenericError += new MiviTro.Professional.vdObjects.vdDocument.GenericErrorEventHandler(this.ActiveDocument_GenericError);
				// Grip-oriented picking works together with ActiveDocument_ActionStart, which
				// turns a select-entities action into the grip command.
				vdScrollableControl1.BaseControl.ActiveDocument.EntitySelectMode = PickEntityMode.gripOriented;
			}
			if (mEnableAutosave)
			{
				mAutosaveTimer.Start();
			}
		}

		/// <summary>
		/// Builds the coordinate readout for the main window's CoordDisplay on each action mouse
		/// move. By default it shows the cursor in the current coordinate system as "x , y , z",
		/// each value formatted with the document's length units.
		/// </summary>
		private void BaseControl_OnActionMouseMove(object sender, BaseAction action)
		{
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			double cx = 0;
			double cy = 0;
			double cz = 0;

			gPoint mcurpos = vdScrollableControl1.BaseControl.ActiveDocument.CCS_CursorPos();
			cx = mcurpos.x;
			cy = mcurpos.y;
			cz = mcurpos.z;
			string text = vdScrollableControl1.BaseControl.ActiveDocument.lunits.FormatLength(cx) + " , " +
			vdScrollableControl1.BaseControl.ActiveDocument.lunits.FormatLength(cy) + " , " +
			vdScrollableControl1.BaseControl.ActiveDocument.lunits.FormatLength(cz);
			if (f != null)
			{
				// Polar display needs all of these: polar mode on, more than one active action (a
				// command is running), the action waiting for a point, a reference point present,
				// and REFPOINT in its value types. Otherwise the text stays x , y , z.
				if (f.mDisplayPolarCoord && vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.OverAllActiveActions.Count > 1 && action.WaitingPoint && action.ReferencePoint != null && (action.ValueTypeProp & BaseAction.valueType.REFPOINT) == BaseAction.valueType.REFPOINT)
				{

					// The reference point is moved into user coordinates with World2UserMatrix so
					// it matches the cursor from CCS_CursorPos; with reference (0,0,0) and cursor
					// (3,4,0), dist is 5 and the text becomes "5<" plus the angle from
					// Globals.GetAngle.
					gPoint pnt = vdScrollableControl1.BaseControl.ActiveDocument.World2UserMatrix.Transform(action.ReferencePoint);
					double Ang = Globals.GetAngle(pnt, mcurpos);
					double dist = mcurpos.Distance3D(pnt);
					cx = dist;
					cy = Globals.RadiansToDegrees(Ang);
					cz = 0;
					text = vdScrollableControl1.BaseControl.ActiveDocument.lunits.FormatLength(dist) + "<" + vdScrollableControl1.BaseControl.ActiveDocument.aunits.FormatAngle(Ang);
				}
			}

			// The action's render graphics is used only to measure the text; when it has none, the
			// readout is not updated for this move.
			Graphics g = ((MiviTro.Render.vdRender)action.Render).graphics;
			if (g == null)
			{
				return;
			}
			//MeasureString measures the string with the specific font
			Size sizeOfString = g.MeasureString(text, f.CoordDisplay.Font).ToSize();
			// The box only ever widens, with 20% slack: a 150 px string in a 120 px box makes it
			// 180 px wide, and shorter text later leaves it at that width.
			if (sizeOfString.Width > f.CoordDisplay.Size.Width)
			{
				f.CoordDisplay.Size = new Size((int)(sizeOfString.Width * 1.2), f.CoordDisplay.Size.Height);
			}
			//Set the text
			if (f != null)
			{
				f.CoordDisplay.Text = text;
			}
			// Refreshes the tool strip so the new text is painted straight away.
			f.toolStrip1.Refresh();
		}

		/// <summary>
		/// Echoes document errors on the command-line prompt as "Error &lt;member&gt;
		/// &lt;message&gt;" on a new line, followed by Prompt(null) as in
		/// ActiveDocument_OnUndoStoreValue.
		/// </summary>
		private void ActiveDocument_GenericError(object sender, string Membername, string errormessage)
		{
			vdScrollableControl1.BaseControl.ActiveDocument.Prompt("\r\nError " + Membername + " " + errormessage);
			vdScrollableControl1.BaseControl.ActiveDocument.Prompt(null);
		}

		/// <summary>
		/// Echoes an undo or redo step on the prompt, only while the undo history is executing an
		/// action and no group is open, so values stored inside a group are not listed one by one.
		/// The text is a newline, a word chosen by isRedo, then either the group's Description or
		/// the object's type name and what changed.
		/// </summary>
		private void ActiveDocument_OnUndoStoreValue(object sender, bool isRedo, object propObject, string propName, object value, ref bool Cancel)
		{
			if (!vdScrollableControl1.BaseControl.ActiveDocument.UndoHistory.IsInAction)
			{
				return;
			}
			if (vdScrollableControl1.BaseControl.ActiveDocument.UndoHistory.GroupCount > 0)
			{
				return;
			}
			string txt = "\r\n";
			if (isRedo)
			{
				txt += "Undo ";
			}
			else
			{
				txt += "Redo ";
			}
			MiviTro.Professional.UndoRedo.UndoGroup ug = propObject as MiviTro.Professional.UndoRedo.UndoGroup;
			if (ug != null)
			{
				txt += ((MiviTro.Professional.UndoRedo.UndoGroup)propObject).Description;
			}
			else
			{
				txt = txt + propObject.GetType().Name + " ";
				// propName is compared ignoring case, so "Deleted" and "deleted" both select the
				// Deleted/Added wording.
				if (string.Compare(propName, "deleted", true) == 0)
				{
					// Only a boxed true reports "Deleted"; any other value, false included,
					// reports "Added".
					if (value.Equals(true))
					{
						txt += "Deleted";
					}
					else
					{
						txt += "Added";
					}
				}
				else
				{
					txt += propName;
				}
			}


			vdScrollableControl1.BaseControl.ActiveDocument.Prompt(txt);
			vdScrollableControl1.BaseControl.ActiveDocument.Prompt(null);
		}

		/// <summary>
		/// Right-click handling, only with a document present, Ctrl not held and exactly one active
		/// action, which is the state when no command is running.
		/// </summary>
		private void BaseControl_vdMouseDown(System.Windows.Forms.MouseEventArgs e, ref bool cancel)
		{
			if (vdScrollableControl1.BaseControl.ActiveDocument == null)
			{
				return;
			}
			if (e.Button != System.Windows.Forms.MouseButtons.Right)
			{
				return;
			}
			Keys modifKeys = Control.ModifierKeys;
			if ((modifKeys & Keys.Control) != 0)
			{
				return;
			}
			if (vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.OverAllActiveActions.Count != 1)
			{
				return;
			}
			// Shift+right-click starts a drag-and-drop of the current grip selection from the
			// cursor position, allowing scroll, copy and move.
			if ((modifKeys & Keys.Shift) != 0)
			{
				vdSelection sel = vdScrollableControl1.BaseControl.ActiveDocument.GetGripSelection();
				if (sel == null)
				{
					return;
				}
				gPoint startPnt = vdScrollableControl1.BaseControl.ActiveDocument.CCS_CursorPos();
				vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.DoDragDrop(sel, vdSelection.DragDropEffects.Scroll | vdSelection.DragDropEffects.Copy | vdSelection.DragDropEffects.Move, startPnt, 100, 100, 3);
				return;
			}
			// A nonzero PressedKeyCode means a key is still held, so the right-click does nothing
			// more.
			if (MiviTro.Actions.BaseAction.PressedKeyCode != 0)
			{
				return;
			}

			// A plain right-click posts an empty command string to the main window's command line.
			MainForm mform = base.MdiParent as MainForm;
			mform.commandLine.PostExecuteCommand("");
		}


		/// <summary>
		/// When a select-entities action starts and the document accepts the "grip" command string,
		/// the current selection is cleared and the action then active on the layout is finished.
		/// </summary>
		private void ActiveDocument_ActionStart(object sender, string actionName, ref bool cancel)
		{
			MiviTro.Professional.vdObjects.vdDocument doc = sender as MiviTro.Professional.vdObjects.vdDocument;
			if (actionName.EndsWith("ActionSelectEntities") && doc.SendCommandActionString("grip"))
			{
				BaseAction action = doc.ActiveLayOut.OverAllActiveAction;
				ClearSelection();
				action.FinishAction(action);
			}
		}

		/// <summary>
		/// For a modified drawing, asks Yes/No/Cancel. Yes opens a save dialog: a null file name or
		/// a failed SaveAs cancels the close. Cancel also cancels it, and No closes without saving.
		/// base.OnClosing runs last so it sees the final e.Cancel.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (vdScrollableControl1.BaseControl.ActiveDocument != null)
			{
				if (vdScrollableControl1.BaseControl.ActiveDocument.IsModified)
				{
					System.Windows.Forms.DialogResult Result;
					Result = System.Windows.Forms.MessageBox.Show("Save changes in Drawing \n" + this.Text + " ?", this.MdiParent.Text, System.Windows.Forms.MessageBoxButtons.YesNoCancel);
					if (Result == System.Windows.Forms.DialogResult.Yes)
					{
						string sFormat = "";
						string fileName = vdScrollableControl1.BaseControl.ActiveDocument.GetSaveFileNameDlg(this.Text, out sFormat);
						if (fileName != null)
						{
							if (!vdScrollableControl1.BaseControl.ActiveDocument.SaveAs(fileName,null,sFormat))
							{
								MessageBox.Show("Error saving \n" + fileName, this.MdiParent.Text);
								e.Cancel = true;
							}
						}
						else
						{
							e.Cancel = true;
						}
					}
					else if (Result == System.Windows.Forms.DialogResult.Cancel)
					{
						e.Cancel = true;
					}
				}
			}
			base.OnClosing(e);
		}
		protected override void OnClosed(System.EventArgs e)
		{
			base.OnClosed(e);
			MainForm f = base.MdiParent as MainForm;
			if (f != null)
			{
				// The menu is told that no drawings remain when there are no MDI children, or when
				// this closing form is still listed as the only child and the active one.
				f.UpdateMenu(f.MdiChildren.Length == 0 || (f.MdiChildren.Length == 1 && f.ActiveMdiChild == this));
			}
			GC.Collect();
			GC.Collect();
		}
		/// <summary>
		/// Relays progress to the main window: at 0 or 100 percent the status text is cleared,
		/// otherwise it shows the job description.
		/// </summary>
		private void BaseControl_Progress(object sender, long percent, string jobDescription)
		{
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			if (percent == 0 | percent == 100)
			{
				f.status.Text = "";
			}
			else
			{
				f.status.Text = jobDescription;
			}
			// The value is clamped into the ProgressBar range 0..100, so -5 shows as 0 and 250 as
			// 100.
			int val = (int)Math.Max(percent, 0);
			val = Math.Min(val, 100);
			f.ProgressBar.Value = val;
		}

		private void BaseControl_AfterOpenDocument(object sender)
		{
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			vdDocument doc = sender as vdDocument;
			// Only the top-most document that is this control's active document is handled; other
			// documents raising the event are ignored.
			if (doc == null || !doc.IsTopMostDocumet || doc != vdScrollableControl1.BaseControl.ActiveDocument)
			{
				return;
			}
			MiviTro.Professional.vdCommandLine.vdCommandLine cmdLine = f.commandLine;
			FillPropertyGrid(doc);
			cmdLine.SelectDocument(doc);
			vdScrollableControl1.BaseControl.Focus();
			// The window title follows the opened file name unless it is empty.
			if (vdScrollableControl1.BaseControl.ActiveDocument.FileName != "")
			{
				this.Text = vdScrollableControl1.BaseControl.ActiveDocument.FileName;
			}
			// IsNew is false here, so LoadDocProps decides its debug flag from the file extension.
			LoadDocProps(doc, false);
			f.UpdatePictureBox(doc, false);
			// All osnap buttons start unchecked after an open.
			ResetToolBar();
		}

		/// <summary>
		/// Checks, ignoring case, whether any MDI child of the main window already has the given
		/// title; this form itself is among the children compared.
		/// </summary>
		private bool IsNewFileNameExist(string fname)
		{
			System.Windows.Forms.Form[] childs = this.MdiParent.MdiChildren;
			foreach (Childform childform in childs)
			{
				if (string.Compare(((Childform)childform).Text, fname, true) == 0)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Handles a new top-most document like BaseControl_AfterOpenDocument, then gives it the
		/// first free name "DrawingN.vdml".
		/// </summary>
		private void BaseControl_AfterNewDocument(object sender)
		{
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			vdDocument doc = sender as vdDocument;
			if (doc == null || !doc.IsTopMostDocumet || doc != vdScrollableControl1.BaseControl.ActiveDocument)
			{
				return;
			}
			MiviTro.Professional.vdCommandLine.vdCommandLine cmdLine = f.commandLine;
			FillPropertyGrid(doc);
			cmdLine.SelectDocument(doc);
			vdScrollableControl1.BaseControl.Focus();
			int num = 1;
			string filename = "Drawing" + num.ToString() + ".vdml";
			// Counts up from 1 until no window title matches: with children titled "Drawing1.vdml"
			// and "drawing2.VDML", tries 1 and 2 and settles on "Drawing3.vdml".
			while (IsNewFileNameExist(filename))
			{
				num = num + 1;
				filename = "Drawing" + num.ToString() + ".vdml";
			}

			vdScrollableControl1.BaseControl.ActiveDocument.FileName = filename; 
			this.Text = filename;
			f.UpdatePictureBox(doc, true);
			ResetToolBar();
		}

		private void BaseControl_ActionLayoutActivated(object sender, vdLayout deactivated, vdLayout activated)
		{
		}

		/// <summary>
		/// Shows the grip selection in the property grid, or the document itself when the selection
		/// is empty.
		/// </summary>
		private void BaseControl_GripSelectionModified(object sender, vdLayout layout, vdSelection gripSelection)
		{
			// While Dispose is running, selection changes do not touch the property grid.
			if (mDisposing)
			{
				return;
			}
			if (gripSelection.Count == 0)
			{
				FillPropertyGrid(vdScrollableControl1.BaseControl.ActiveDocument);
				return;
			}
			FillPropertyGrid(gripSelection);
		}

		/// <summary>
		/// Keyboard shortcuts, each setting cancel to stop the control's own handling: Ctrl+Shift+A
		/// save as, Ctrl+Z undo, Ctrl+Y redo, Ctrl+A select all.
		/// </summary>
		private void BaseControl_vdKeyDown(System.Windows.Forms.KeyEventArgs e, ref bool cancel)
		{
			MainForm pw = MdiParent as MainForm;
			if (e.Control)
			{
				// Ctrl+Shift+A is tested before plain Ctrl+A, so holding Shift saves instead of
				// selecting everything.
				if (e.Shift && e.KeyCode == Keys.A)
				{
					pw.commandLine.ExecuteCommand("saveas");
					cancel = true;
					return;
				}
				if (e.KeyCode == Keys.Z)
				{
					pw.commandLine.ExecuteCommand("undo");
					cancel = true;
					return;
				}
				if (e.KeyCode == Keys.Y)
				{
					pw.commandLine.ExecuteCommand("redo");
					cancel = true;
					return;
				}
				if (e.KeyCode == Keys.A)
				{
					vdSelection pSelSet = vdScrollableControl1.BaseControl.ActiveDocument.GetGripSelection();
					if (pSelSet != null)
					{
						// Events are frozen while selecting all and showing grips, so listeners
						// are not told about each change; RaiseOnUserChanged then sends one
						// notification for the whole change.
						pSelSet.FreezeEvents = true;
						pSelSet.Select(MiviTro.Render.RenderSelect.SelectingMode.vdSelectAll, null);
						pSelSet.ShowGrips(true);
						pSelSet.FreezeEvents = false;
						pSelSet.RaiseOnUserChanged();
					}
					vdScrollableControl1.BaseControl.ReFresh();
					cancel = true;
					return;
				}
			}
			BaseAction action = vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.OverAllActiveAction;
			// Delete runs Erase unless a text-edit action is active, in which case the key is left
			// to the text editor.
			if (e.KeyCode == Keys.Delete)
			{
				if (action is ActionEditText)
				{
					return;
				}
				pw.commandLine.ExecuteCommand("Erase");
				cancel = true;
				return;
			}
		}

		/// <summary>
		/// Forwards typed characters to the main command line only when an action is active, that
		/// action wants key events, and the command line is visible.
		/// </summary>
		private void BaseControl_vdPress(System.Windows.Forms.KeyPressEventArgs e, ref bool cancel)
		{
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			BaseAction action = vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.OverAllActiveAction;
			if (action == null)
			{
				return;
			}
			if (!action.SendKeyEvents)
			{
				return;
			}
			MiviTro.Professional.vdCommandLine.vdCommandLine cmdline = f.commandLine;
			if (!cmdline.Visible)
			{
				return;
			}
			cmdline.SendKeyPress(e);
		}

		/// <summary>
		/// Binds the main window's shared tools to this form's document. The command line selects
		/// it, and the property grid shows the grip selection if it has items, otherwise the
		/// document. The grid/snap/ortho buttons get their check state and label, the layer,
		/// lineweight, linetype and color combos are pointed at the document, and the osnap buttons
		/// are synced.
		/// </summary>
		private void UpdateControls()
		{
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			if (vdScrollableControl1.BaseControl.ActiveDocument == null)
			{
				return;
			}
			f.commandLine.SelectDocument(vdScrollableControl1.BaseControl.ActiveDocument);
			if (vdScrollableControl1.BaseControl != null)
			{
				vdScrollableControl1.BaseControl.Enabled = true;
			}

			vdSelection gripSelection = vdScrollableControl1.BaseControl.ActiveDocument.GetGripSelection();
			if (gripSelection != null && gripSelection.Count > 0)
			{
				FillPropertyGrid(gripSelection);
			}
			else
			{
				FillPropertyGrid(vdScrollableControl1.BaseControl.ActiveDocument);
			}
			if (vdScrollableControl1.BaseControl.ActiveDocument.GridMode)
			{
				f.toolGrid.Checked = true;
				f.toolGrid.Text = GRIDON;
			}
			else
			{
				f.toolGrid.Checked = false;
				f.toolGrid.Text = GRIDOFF;
			}
			if (vdScrollableControl1.BaseControl.ActiveDocument.SnapMode)
			{
				f.toolSnap.Checked = true;
				f.toolSnap.Text = SNAPON;
			}
			else
			{
				f.toolSnap.Checked = false;
				f.toolSnap.Text = SNAPOFF;
			}
			if (vdScrollableControl1.BaseControl.ActiveDocument.OrthoMode)
			{
				f.toolOrtho.Checked = true;
				f.toolOrtho.Text = ORTHON;
			}
			else
			{
				f.toolOrtho.Checked = false;
				f.toolOrtho.Text = ORTHOFF;
			}
			if (f.mLayersComboBox != null)
			{
				f.mLayersComboBox.LayersDocument = vdScrollableControl1.BaseControl.ActiveDocument;
			}
			if (f.mLineWeightComboBox != null)
			{
				f.mLineWeightComboBox.LineWeightDocument = vdScrollableControl1.BaseControl.ActiveDocument;
			}
			if (f.mLinetypeComboBox != null)
			{
				f.mLinetypeComboBox.LinetypesDocument = vdScrollableControl1.BaseControl.ActiveDocument;
			}
			if (f.mColorComboBox != null)
			{
				f.mColorComboBox.ColorDocument = vdScrollableControl1.BaseControl.ActiveDocument;
			}
			if (f.mOsnapToolbar != null)
			{
				UpdateToolbar(vdScrollableControl1.BaseControl.ActiveDocument.osnapMode);
			}
		}

		protected override void OnActivated(System.EventArgs e)
		{
			base.OnActivated(e);
			// Each activation rebinds the shared tools to this drawing.
			UpdateControls();
			if (mEnableAutosave)
			{
				mAutosaveTimer.Enabled = true;
			}
		}

		/// <summary>
		/// If another Childform becomes active, it rebinds the shared tools itself. Otherwise no
		/// drawing child is active: the running command on this document is cancelled, the control
		/// disabled, and the command line, property grid and combos unbound.
		/// </summary>
		protected override void OnDeactivate(System.EventArgs e)
		{
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			base.OnDeactivate(e);
			Childform active = f.ActiveMdiChild as Childform;
			if (active != null)
			{
				active.UpdateControls();
			}
			else
			{
				if (vdScrollableControl1.BaseControl != null)
				{
					if (vdScrollableControl1.BaseControl.ActiveDocument != null)
					{
						vdScrollableControl1.BaseControl.ActiveDocument.CommandAction.Cancel();
						vdScrollableControl1.BaseControl.Enabled = false;
					}
				}
				f.commandLine.SelectDocument(null);
				FillPropertyGrid(null);
				if (f.mLayersComboBox != null)
				{
					f.mLayersComboBox.LayersDocument = null;
				}
				if (f.mLineWeightComboBox != null)
				{
					f.mLineWeightComboBox.LineWeightDocument = null;
				}
				if (f.mLinetypeComboBox != null)
				{
					f.mLinetypeComboBox.LinetypesDocument = null;
				}
				if (f.mColorComboBox != null)
				{
					f.mColorComboBox.ColorDocument = null;
				}
			}
			if (mEnableAutosave)
			{
				mAutosaveTimer.Enabled = false;
			}
		}

		/// <summary>
		/// On load, subscribes to title changes, updates the main menu and support path for this
		/// document, then binds the shared tools.
		/// </summary>
		private void Childform_Load(System.Object sender, System.EventArgs e)
		{
			this.TextChanged += new System.EventHandler(Childform_TextChanged);
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			f.UpdateMenu(false);
			MainForm.UpdateSupportPath(vdScrollableControl1.BaseControl.ActiveDocument);
			UpdateControls();
		}

		/// <summary>
		/// Saves this form's ActiveMdiChild and activates it again; on runtimes other than Mono,
		/// null is activated in between.
		/// </summary>
		private void Childform_TextChanged(System.Object sender, System.EventArgs e)
		{
			Form activeMdiChild = this.ActiveMdiChild;
			if (!MiviTro.WinMessages.Kernel32.IsMonoVM)
			{
				this.ActivateMdiChild(null);
			}
			this.ActivateMdiChild(activeMdiChild);
		}

		/// <summary>
		/// Grips are hidden before the selection is emptied, and events are frozen during RemoveAll
		/// so no per-item change is raised. The property grid is therefore reset to the document
		/// here.
		/// </summary>
		private void ClearSelection()
		{
			if (vdScrollableControl1.BaseControl.ActiveDocument == null)
			{
				return;
			}
			vdSelection gripSelection = vdScrollableControl1.BaseControl.ActiveDocument.GetGripSelection();
			if (gripSelection != null)
			{
				gripSelection.ShowGrips(false);
				gripSelection.FreezeEvents = true;
				gripSelection.RemoveAll();
				gripSelection.FreezeEvents = false;
				vdScrollableControl1.BaseControl.ReFresh();
			}
			FillPropertyGrid(vdScrollableControl1.BaseControl.ActiveDocument);
		}

		/// <summary>
		/// A null object clears the property grid; without a MainForm parent nothing happens.
		/// </summary>
		private void FillPropertyGrid(object obj)
		{
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			f.vdgrid.SelectedObject = obj;
		}

		/// <summary>
		/// debugOn is true unless the file name ends in ".vdml" or ".vdcl", ignoring case, and
		/// IsNew forces it back to true. So "Plan.VDML" opened with IsNew false gives false.
		/// </summary>
		private void LoadDocProps(vdDocument doc, bool IsNew)
		{
			bool debugOn = true;
			if (doc.FileName.ToLower().EndsWith(".vdml") || doc.FileName.ToLower().EndsWith(".vdcl"))
			{
				debugOn = false;
			}
			if (IsNew)
			{
				debugOn = true;
			}
			MainForm f = base.MdiParent as MainForm;
			if (f == null)
			{
				return;
			}
			// Initialize runs before LoadProps, and both run before the panel side and
			// MaxSelectedObjectDisplay are read back from Propertiesform.mDocumentProperties.
			f.Propertiesform.Initialize(doc, f.GetTemporaryPath(), f.panel2, f.vdgrid);
			f.Propertiesform.LoadProps(null, doc, debugOn);
			f.FixSide(f.Propertiesform.mDocumentProperties.mSide);
			f.vdPropertyGrid1.MaxSelectedObjectDisplay = f.Propertiesform.mDocumentProperties.MaxSelectedObjectDisplay;
		}

		/// <summary>
		/// Unchecks every item on the osnap toolbar, treating each as a ToolStripButton.
		/// </summary>
		private void ResetToolBar()
		{
			MainForm f = base.MdiParent as MainForm;
			if (f.mOsnapToolbar == null)
			{
				return;
			}
			foreach (System.Windows.Forms.ToolStripButton button in f.mOsnapToolbar.Items)
			{
				button.Checked = false;
			}
		}

		/// <summary>
		/// Looks the button up by its item key; a missing key or an item that is not a
		/// ToolStripButton is ignored.
		/// </summary>
		private void SetOsnapCheck(string osnapKey, bool checkValue)
		{
			MainForm f = base.MdiParent as MainForm;

			if (f.mOsnapToolbar == null)
			{
				return;
			}

			if (!f.mOsnapToolbar.Items.ContainsKey(osnapKey))
			{
				return;
			}

			object item = f.mOsnapToolbar.Items[osnapKey];

			System.Windows.Forms.ToolStripButton button = item as System.Windows.Forms.ToolStripButton;
			if (button == null)
			{
				return;
			}

			button.Checked = checkValue;
		}


		/// <summary>
		/// Checks each of twelve osnap buttons when its whole flag is present in mode. For example,
		/// EndPoint|MidPoint checks "End" and "Mid" and unchecks the other ten; the keys must match
		/// the toolbar item names exactly as spelled here.
		/// </summary>
		private void UpdateToolbar(OsnapMode mode)
		{
			MainForm f = base.MdiParent as MainForm;
			if (f.mOsnapToolbar == null)
			{
				return;
			}
			SetOsnapCheck("ApparentInt", (mode & OsnapMode.ApparentIntersection) == OsnapMode.ApparentIntersection);
			SetOsnapCheck("End", (mode & OsnapMode.EndPoint) == OsnapMode.EndPoint);
			SetOsnapCheck("Cen", (mode & OsnapMode.Center) == OsnapMode.Center);
			SetOsnapCheck("Mid", (mode & OsnapMode.MidPoint) == OsnapMode.MidPoint);
			SetOsnapCheck("Ins", (mode & OsnapMode.Insert) == OsnapMode.Insert);
			SetOsnapCheck("Perpedicular", (mode & OsnapMode.Perpedicular) == OsnapMode.Perpedicular);
			SetOsnapCheck("Nearest", (mode & OsnapMode.Nearest) == OsnapMode.Nearest);
			SetOsnapCheck("Intersect", (mode & OsnapMode.Intersection) == OsnapMode.Intersection);
			SetOsnapCheck("Node", (mode & OsnapMode.Node) == OsnapMode.Node);
			SetOsnapCheck("Quadratic", (mode & OsnapMode.Quadrant) == OsnapMode.Quadrant);
			SetOsnapCheck("Tangent", (mode & OsnapMode.Tangent) == OsnapMode.Tangent);
			SetOsnapCheck("Extension", (mode & OsnapMode.Extension) == OsnapMode.Extension);
		}

		/// <summary>
		/// Button labels used by UpdateControls for the grid, snap and ortho toggles.
		/// </summary>
		private const string GRIDON = "GRID ON";
		private const string GRIDOFF = "GRID OFF";
		private const string SNAPON = "SNAP ON";
		private const string SNAPOFF = "SNAP OFF";
		private const string ORTHON = "ORTHO ON";
		private const string ORTHOFF = "ORTHO OFF";
		/// <summary>
		/// Reacts to document property changes, except while the main window is saving. A
		/// ViewCenter change recomputes where the current view sits in the aerial view from the
		/// layout's entity bounding box and the aerial view size, stores it as whole pixels in
		/// PrevX/PrevY and redraws the rectangle.
		/// </summary>
		private void ActiveDocument_OnAfterModifyObject(object sender, string propertyname)
		{
			if (MainForm.isOnSave)
				return;

			if (propertyname == "ViewCenter")
			{
				MainForm mainform = this.MdiParent as MainForm;
				double px = 0;
				double py = 0;
				gPoint vcenter = vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.ViewCenter;
				mainform.CalculatePictureCenter(vdScrollableControl1.BaseControl.ActiveDocument.ActiveLayOut.Entities.GetBoundingBox(true, false), mainform.AerialView.Width, mainform.AerialView.Height, ref px, ref py, vcenter);
				mainform.PrevX = (int)px;
				mainform.PrevY = (int)py;
				mainform.DrawRect();
			}
			else if (propertyname == "osnapMode")
			{
				// An osnapMode change resyncs the osnap buttons; a GridMode change repaints the
				// drawing.
				UpdateToolbar(vdScrollableControl1.BaseControl.ActiveDocument.osnapMode);
			}
			else if (propertyname == "GridMode")
			{
				vdScrollableControl1.BaseControl.ReFresh();
			}
		}

		/// <summary>
		/// True only while Dispose runs, so BaseControl_GripSelectionModified can skip work during
		/// teardown.
		/// </summary>
		bool mDisposing = false;
		protected override void Dispose(bool disposing)
		{
			mDisposing = true;
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
			mDisposing = false;
		}
		#endregion
#region Windows Form Designer generated code

		/// <summary>
		/// The drawing control fills the whole client area, and the Load handler that finishes
		/// setup is wired here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Childform));
			this.vdScrollableControl1 = new vdScrollableControl.vdScrollableControl();
			this.vdDocumentComponent1 = new MiviTro.Professional.Components.vdDocumentComponent(this.components);
			this.SuspendLayout();
			//
			//vdScrollableControl1
			//
			this.vdScrollableControl1.AllowDrop = true;
			this.vdScrollableControl1.BackColor = SystemColors.Control;
			this.vdScrollableControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vdScrollableControl1.Location = new Point(0, 0);
			this.vdScrollableControl1.Name = "vdScrollableControl1";
			this.vdScrollableControl1.Size = new Size(784, 413);
			this.vdScrollableControl1.TabIndex = 0;
			//
			//Childform
			//
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new Size(784, 413);
			this.Controls.Add(this.vdScrollableControl1);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Childform";
			this.Text = "Childform";
			this.Load += new System.EventHandler(this.Childform_Load);
			this.ResumeLayout(false);

		}

		#endregion
	}
}

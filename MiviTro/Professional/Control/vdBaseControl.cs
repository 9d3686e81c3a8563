/*
 * Hosts one vdDocument in a WinForms control and routes the control's paint, resize, mouse, key
 * and drag-and-drop events to the document's active layout. ActiveDocument makes the document
 * lazily, wires its events to the control's events and binds this control as its ActionControl
 * once a window handle exists. Mouse-down, key-down, key-press and drop first go to the control's
 * cancelable vd events, and reach the layout only when no handler sets cancel. Dispose raises
 * UnInitializeDocument, unbinds the control and disposes the document.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.DragDrop;

namespace MiviTro.Professional.Control
{
	/// <summary>
	/// The control that shows a document and passes it the mouse and key events of the user.
	/// It makes its document on first use (a new empty drawing) and draws it on paint.
	/// </summary>
	[ToolboxItem(true)]
	public class vdBaseControl : UserControl
	{
		/// <summary>
		/// Null until ActiveDocument is first read, and again after Dispose; the handlers below
		/// check it, so input that comes before the document exists is dropped.
		/// </summary>
		vdDocument mDocument;
		// without a licence (refused) the documents shown draw the evaluation notice
		readonly License mLicense;

		/// <summary>
		/// InitializeDocument is raised at the end of CreateDocument, after all document events are
		/// wired; UnInitializeDocument is raised in Dispose while the document is still alive.
		/// </summary>
		public event InitializeDocumentEventHandler InitializeDocument;
		public event UnInitializeDocumentEventHandler UnInitializeDocument;
		/// <summary>
		/// A handler that sets the ref cancel flag keeps the event from the active layout, but the
		/// ordinary Control events have already been raised by the base call that runs first.
		/// </summary>
		public event MouseDownEventHandler vdMouseDown;
		public event KeyDownEventHandler vdKeyDown;
		public event KeyPressEventHandler vdKeyPress;
		public event DragDropEventHandler vdDragDrop;
		/// <summary>
		/// GripSelectionModified, ActionLayoutActivated and Progress are re-raised with this
		/// control as sender; AfterNewDocument and AfterOpenDocument pass on the document's sender.
		/// </summary>
		public event GripSelectionModifiedEventHandler GripSelectionModified;
		public event ActionLayoutActivatedEventHandler ActionLayoutActivated;
		public event AfterNewDocumentEventHandler AfterNewDocument;
		public event AfterOpenDocumentEventHandler AfterOpenDocument;
		public event ProgressEventHandler Progress;
		public event vdDocument.ActionMouseMoveEventHandler OnActionMouseMove;

		public vdBaseControl()
		{
			// With UserPaint, AllPaintingInWmPaint and Opaque, all drawing, background included,
			// is left to OnPaint; Selectable lets the control take focus and so get key events.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable, true);
			AllowDrop = true;
			BackColor = Color.Black;
			// Null when validation gives no License; OnPaint turns that into the evaluation flag.
			mLicense = LicManager.Validate(typeof(vdBaseControl), this, System.Reflection.Assembly.GetCallingAssembly()) as License;
		}

		/// <summary>The document shown; made (as a new drawing) on first use.</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public vdDocument ActiveDocument
		{
			get
			{
				// Once the control is disposed no document is made, so the getter then returns
				// null.
				if (mDocument == null && !IsDisposed) CreateDocument();
				return mDocument;
			}
		}

		/// <summary>When true, DXF files are read without the library's own DXF extensions.</summary>
		[DefaultValue(false)]
		public bool DisableFenberelDxf { get; set; }

		/// <summary>
		/// New runs before any handler is attached, so events raised during that first New reach
		/// none of the control's events; ActionControl is set here only if the handle exists,
		/// otherwise OnHandleCreated sets it.
		/// </summary>
		void CreateDocument()
		{
			mDocument = new vdDocument();
			mDocument.New();
			mDocument.OnAfterNewDocument += new vdDocument.AfterNewDocument(doc_OnAfterNewDocument);
			mDocument.OnAfterOpenDocument += new vdDocument.AfterOpenDocument(doc_OnAfterOpenDocument);
			mDocument.OnProgress += new MiviTro.Professional.Utilities.ProgressEventHandler(doc_OnProgress);
			mDocument.GripSelectionModified += new vdDocument.GripSelectionModifiedEventHandler(doc_GripSelectionModified);
			mDocument.ActionLayoutActivated += new vdDocument.ActionLayoutActivatedEventHandler(doc_ActionLayoutActivated);
			if (IsHandleCreated) mDocument.ActionControl = this;
			if (InitializeDocument != null) InitializeDocument(mDocument);
		}

		void doc_OnAfterNewDocument(object sender) { if (AfterNewDocument != null) AfterNewDocument(sender); }
		void doc_OnAfterOpenDocument(object sender) { if (AfterOpenDocument != null) AfterOpenDocument(sender); }
		void doc_OnProgress(object sender, long percent, string jobDescription) { if (Progress != null) Progress(this, percent, jobDescription); }
		void doc_GripSelectionModified(object sender, vdLayout layout, vdSelection gripSelection) { if (GripSelectionModified != null) GripSelectionModified(this, layout, gripSelection); }
		void doc_ActionLayoutActivated(object sender, vdLayout deactivated, vdLayout activated) { if (ActionLayoutActivated != null) ActionLayoutActivated(this, deactivated, activated); }

		/// <summary>Draws the document again on the control.</summary>
		public void Redraw()
		{
			if (mDocument != null) mDocument.Redraw(true);
		}

		/// <summary>Re-creates the drawing surface at the size of the control and draws the document.</summary>
		public void ReFresh()
		{
			if (mDocument == null || !IsHandleCreated) return;
			mDocument.ActionControl = this;
			mDocument.Redraw(true);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Reading ActiveDocument here makes the document if it does not exist yet; in design
			// mode no document is made or bound.
			if (!DesignMode) ActiveDocument.ActionControl = this;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Skipped while the client area is empty (0 by 0 when minimized) and when
			// RaiseOnResizeControlWindow returns true; otherwise the control is bound again and
			// the layout resized before the repaint is requested.
			if (mDocument != null && IsHandleCreated && ClientSize.Width > 0 && ClientSize.Height > 0 && !mDocument.RaiseOnResizeControlWindow(ClientSize.Width, ClientSize.Height))
			{
				mDocument.ActionControl = this;
				mDocument.ActiveLayOut.SizeChanged(this, e);
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// As Opaque is set and nothing else paints the background, the control clears itself
			// to BackColor when there is no document, in the designer, or while the layout has no
			// graphics context.
			if (mDocument == null || DesignMode || mDocument.ActiveLayOut.Render.GraphicsContext == null)
				e.Graphics.Clear(BackColor);
			else
			{
				// marked at each paint, as the opening of a drawing clears the mark
				((DocumentRenderGlobalProperties)mDocument.GlobalRenderProperties).IsEvaluationLicVal = mLicense == null;
				mDocument.ActiveLayOut.Paint(this, e);
			}
			base.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Taking focus on a click makes the key events that follow come to this control.
			if (!Focused) Focus();
			bool cancel = false;
			// the handlers read the keys held with this press
			MiviTro.Actions.BaseAction.PressedKeyCode = ModifierKeys;
			if (vdMouseDown != null) vdMouseDown(e, ref cancel);
			if (cancel || mDocument == null) return;
			mDocument.ActiveLayOut.MouseDown(this, e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (mDocument != null) mDocument.ActiveLayOut.MouseUp(this, e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (mDocument == null) return;
			mDocument.ActiveLayOut.MouseMove(this, e);
			// Runs after the layout's MouseMove; the action passed comes from ActionLayout, which
			// is read apart from ActiveLayOut.
			if (OnActionMouseMove != null) OnActionMouseMove(this, mDocument.ActionLayout.OverAllActiveAction);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (mDocument != null) mDocument.ActiveLayOut.MouseWheel(this, e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (mDocument != null) mDocument.ActiveLayOut.MouseDoubleClick(this, e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (mDocument != null) mDocument.ActiveLayOut.MouseEnter(this, e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (mDocument != null) mDocument.ActiveLayOut.MouseLeave(this, e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Every key counts as an input key, so arrows, Tab, Enter and Escape are not used for
			// form navigation and reach OnKeyDown.
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			bool cancel = false;
			if (vdKeyDown != null) vdKeyDown(e, ref cancel);
			if (cancel || mDocument == null) return;
			mDocument.ActiveLayOut.KeyDown(this, e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			if (mDocument != null) mDocument.ActiveLayOut.KeyUp(this, e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			bool cancel = false;
			if (vdKeyPress != null) vdKeyPress(e, ref cancel);
			if (cancel || mDocument == null) return;
			mDocument.ActiveLayOut.KeyPress(this, e);
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			base.OnDragEnter(e);
			if (mDocument == null) return;
			// The default effect is set first and then passed, with the event, to the layout's
			// drop implementation.
			e.Effect = DropTarget.GetDefualtEffect(e, mDocument.ActiveLayOut);
			mDocument.ActiveLayOut.DropImplement.OnDragEnter(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);
			if (mDocument == null) return;
			e.Effect = DropTarget.GetDefualtEffect(e, mDocument.ActiveLayOut);
			mDocument.ActiveLayOut.DropImplement.OnDragOver(e);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			if (mDocument != null) mDocument.ActiveLayOut.DropImplement.OnDragLeave(e);
		}

		/// <summary>Drops on the active layout unless a vdDragDrop handler cancels.</summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			base.OnDragDrop(e);
			bool cancel = false;
			if (vdDragDrop != null) vdDragDrop(e, ref cancel);
			if (cancel || mDocument == null) return;
			mDocument.ActiveLayOut.DropImplement.OnDragDrop(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && mDocument != null)
			{
				// The control is unbound only after UnInitializeDocument has run, and the field is
				// cleared so ActiveDocument never returns the disposed document.
				if (UnInitializeDocument != null) UnInitializeDocument(mDocument);
				mDocument.ActionControl = null;
				mDocument.Dispose();
				mDocument = null;
			}
			base.Dispose(disposing);
		}
	}
}

using System.Windows.Forms;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.Control
{
	/// <summary>Raised when the control has made its document, before it is shown.</summary>
	public delegate void InitializeDocumentEventHandler(vdDocument document);
	/// <summary>Raised when the control is about to let its document go.</summary>
	public delegate void UnInitializeDocumentEventHandler(vdDocument document);
	/// <summary>Mouse and key events of the control; setting cancel keeps the event from the document.</summary>
	public delegate void MouseDownEventHandler(MouseEventArgs e, ref bool cancel);
	public delegate void KeyDownEventHandler(KeyEventArgs e, ref bool cancel);
	public delegate void KeyPressEventHandler(KeyPressEventArgs e, ref bool cancel);
	public delegate void DragDropEventHandler(DragEventArgs e, ref bool cancel);
	public delegate void GripSelectionModifiedEventHandler(object sender, vdLayout layout, vdSelection gripSelection);
	public delegate void ActionLayoutActivatedEventHandler(object sender, vdLayout deactivated, vdLayout activated);
	public delegate void AfterNewDocumentEventHandler(object sender);
	public delegate void AfterOpenDocumentEventHandler(object sender);
	public delegate void ProgressEventHandler(object sender, long percent, string jobDescription);
}

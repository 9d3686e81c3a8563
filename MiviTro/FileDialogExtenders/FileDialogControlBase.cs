using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace FileDialogExtenders
{
	/// <summary>
	/// A control that goes with an open-file dialog: it holds the dialog's settings and reports the chosen file and folder
	/// through its events. ShowDialog shows the system dialog; this control itself is not placed inside it.
	/// </summary>
	public class FileDialogControlBase : UserControl
	{
		/// <summary>Reports a file or folder path of the dialog.</summary>
		public delegate void PathChangedEventHandler(IWin32Window sender, string filePath);

		public event PathChangedEventHandler EventFileNameChanged;
		public event PathChangedEventHandler EventFolderNameChanged;
		public event CancelEventHandler EventClosingDialog;

		OpenFileDialog mDialog;

		public FileDialogControlBase() { }

		/// <summary>The system dialog while it is prepared and shown.</summary>
		protected OpenFileDialog MSDialog { get { return mDialog; } }

		public string FileDlgCaption { get; set; } = "Open";
		public string FileDlgDefaultExt { get; set; } = "";
		public string FileDlgFileName { get; set; } = "";
		public string FileDlgFilter { get; set; } = "All files(*.*)|*.*";
		public string FileDlgOkCaption { get; set; } = "Open";
		public string FileDlgInitialDirectory { get; set; } = "";
		/// <summary>False when the chosen file can not be used; ShowDialog then returns Cancel.</summary>
		public bool FileDlgEnableOkBtn { get; set; } = true;

		/// <summary>Called with MSDialog set, before the dialog is shown.</summary>
		protected virtual void OnPrepareMSDialog() { }

		public DialogResult ShowDialog() { return ShowDialog(null); }

		public DialogResult ShowDialog(IWin32Window owner)
		{
			using (mDialog = new OpenFileDialog())
			{
				mDialog.Title = FileDlgCaption;
				mDialog.DefaultExt = FileDlgDefaultExt;
				mDialog.FileName = FileDlgFileName;
				mDialog.Filter = FileDlgFilter;
				mDialog.InitialDirectory = FileDlgInitialDirectory;
				OnPrepareMSDialog();
				DialogResult res = owner == null ? mDialog.ShowDialog() : mDialog.ShowDialog(owner);
				if (res == DialogResult.OK)
				{
					FileDlgFileName = mDialog.FileName;
					if (EventFolderNameChanged != null) EventFolderNameChanged(this, System.IO.Path.GetDirectoryName(mDialog.FileName));
					if (EventFileNameChanged != null) EventFileNameChanged(this, mDialog.FileName);
					if (!FileDlgEnableOkBtn) res = DialogResult.Cancel;
				}
				CancelEventArgs e = new CancelEventArgs();
				if (EventClosingDialog != null) EventClosingDialog(this, e);
				mDialog = null;
				return res;
			}
		}
	}
}

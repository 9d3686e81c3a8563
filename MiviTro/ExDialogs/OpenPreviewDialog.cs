/*
 * Hosts a preview panel inside an extended file-open dialog. Each time the dialog reports a new
 * file selection, the control raises SelectionChanged with a fresh args object. Any image a
 * subscriber stores through SetImagePreview is then shown, zoomed, in the picture box. The control
 * owns that image and disposes it when the selection moves to another file or folder, or when the
 * dialog closes. The OK button is enabled after the handlers return normally and disabled when one
 * of them throws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;

namespace MiviTro.ExDialogs
{
    internal class OpenPreviewDialog : FileDialogExtenders.FileDialogControlBase
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.GroupBox groupBox1;

        private PictureBox pbxPreview;
        #region Lifecyle

        public delegate void SelectionChangedHandler(OpenPreviewDialogEventArgs args);
        public event SelectionChangedHandler SelectionChanged;

        public OpenPreviewDialog()
            : base()
        {
            this.InitializeComponent();
        }
        #endregion
        #region Events

        public class OpenPreviewDialogEventArgs : System.EventArgs
        {
            internal System.Drawing.Image mImagePreview;
            /// <summary>
            /// Disposes any image stored earlier, so a handler may call this more than once per
            /// event and only the last image is kept.
            /// </summary>
            public void SetImagePreview(System.Drawing.Image img)
            {
                if (mImagePreview != null)
                    mImagePreview.Dispose();

                mImagePreview = img;
            }
            public string FilePath
            {
                get { return mFilePath; }
            }

            string mFilePath = "";
            internal OpenPreviewDialogEventArgs(string filepath)
            {
                mFilePath = filepath;
            }
        }

        /// <summary>
        /// Opens the dialog in the user's Pictures folder; the places bar is customised only when
        /// the OS major version is below 6.
        /// </summary>
        protected override void OnPrepareMSDialog()
        {
            this.FileDlgInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            if (Environment.OSVersion.Version.Major < 6)
                FileDialogExtenders.FileDialogPlaces.SetPlaces(MSDialog, "c:\\", 0x11, 0x6, 0x4, 0x14);
            base.OnPrepareMSDialog();
        }

        /// <summary>
        /// The old preview is disposed and cleared first, so a handler that throws leaves the box
        /// empty rather than showing the previous file.
        /// </summary>
        private void MyOpenFileDialogControl_FileNameChanged(IWin32Window sender, string filePath)
        {
            if (this.pbxPreview.Image != null)
            {
                this.pbxPreview.Image.Dispose();
                this.pbxPreview.Image = null;
            }
            try
            {
                OpenPreviewDialogEventArgs args = new OpenPreviewDialogEventArgs(filePath);
                if (SelectionChanged != null)
                    SelectionChanged(args);
                // With no subscriber, or one that never stores an image, this is null and the box
                // stays blank.
                this.pbxPreview.Image = args.mImagePreview;
                this.FileDlgEnableOkBtn = true;

            }
            catch (Exception)
            {
                this.FileDlgEnableOkBtn = false;
            }
        }
        private void MyOpenFileDialogControl_ClosingDialog(object sender, CancelEventArgs e)
        {
            if (this.pbxPreview.Image != null)
                this.pbxPreview.Image.Dispose();
            e.Cancel = false;
        }
        private void MyOpenFileDialogControl_FolderNameChanged(System.Windows.Forms.IWin32Window sender, string filePath)
        {
            if (this.pbxPreview.Image != null)
                this.pbxPreview.Image.Dispose();
            this.pbxPreview.Image = null;
        }

        private void MyOpenFileDialogControl_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            MessageBox.Show("Please add some specific help here");
        }
        #endregion

        #region Misc
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion


        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pbxPreview = new System.Windows.Forms.PictureBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pbxPreview);
            this.groupBox1.Location = new System.Drawing.Point(5, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(260, 261);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Preview";
            // 
            // pbxPreview
            // 
            this.pbxPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbxPreview.Location = new System.Drawing.Point(3, 16);
            this.pbxPreview.MaximumSize = new System.Drawing.Size(256, 256);
            this.pbxPreview.Name = "pbxPreview";
            this.pbxPreview.Size = new System.Drawing.Size(254, 242);
            this.pbxPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbxPreview.TabIndex = 4;
            this.pbxPreview.TabStop = false;
            // 
            // OpenPreviewDialog
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D; 
            this.Controls.Add(this.groupBox1);
            this.FileDlgCaption = "Open";
            this.FileDlgDefaultExt = "";
            this.FileDlgFileName = "Select File";
            this.FileDlgFilter = "Files(*.*)|*.*";
            this.FileDlgOkCaption = "Ok";
            this.Name = "OpenPreviewDialog";
            this.Size = new System.Drawing.Size(270, 342);
#pragma warning disable 0618
            this.EventClosingDialog +=new System.ComponentModel.CancelEventHandler(this.MyOpenFileDialogControl_ClosingDialog);
#pragma warning restore 0618
            this.HelpRequested +=new System.Windows.Forms.HelpEventHandler(this.MyOpenFileDialogControl_HelpRequested);
            this.EventFolderNameChanged +=new FileDialogExtenders.FileDialogControlBase.PathChangedEventHandler(this.MyOpenFileDialogControl_FolderNameChanged);
            this.EventFileNameChanged +=new FileDialogExtenders.FileDialogControlBase.PathChangedEventHandler(this.MyOpenFileDialogControl_FileNameChanged);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbxPreview)).EndInit();
            this.ResumeLayout(false);
        }
    }
}

using System.ComponentModel;
using System.Windows.Forms;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Actions;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using System.Drawing;
using System.Security.Permissions;
using System.Drawing.Drawing2D;

namespace MiviTro.Professional.Components
{
	/// <summary>
	/// A component that holds drawing. 
	/// </summary>	
	[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Assert, Name = "FullTrust")]
    [ToolboxBitmap(typeof(Resources.toolboximage), "vdDocumentComponent")]
	public sealed class vdDocumentComponent : System.ComponentModel.Component
    {
        #region vdLicense
        private System.ComponentModel.License license;
        #endregion

        private MiviTro.Professional.vdObjects.vdDocument mDocument;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Creates a new vdDocumentComponent instance.
		/// </summary>
		public vdDocumentComponent()
		{
			license = LicManager.Validate(typeof(vdDocumentComponent), this, System.Reflection.Assembly.GetCallingAssembly()) as System.ComponentModel.License;
            if (license != null && license.LicenseKey.Length > 32)
            {
                // The part of the key past its first 32 characters goes into a static field, so
                // every instance shares it and the last one created wins; keys of 32 characters or
                // fewer leave it unchanged.
                vdFileProperties._glcse = license.LicenseKey.Substring(32);
            }

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// The document is created after InitializeComponent, so a failure in licence
			// validation stops construction before any document exists.
			this.mDocument = new MiviTro.Professional.vdObjects.vdDocument(true) ;
		}

		/// <summary>
		/// Creates a new vdDocumentComponent instance and adds to give IContainer.
		/// </summary>
        /// <param name="container">The IContainer that holds the vdDocumentComponent instance. <see cref="System.ComponentModel.IContainer"/></param>
        public vdDocumentComponent(System.ComponentModel.IContainer container)
		{
			// Required for Windows.Forms Class Composition Designer support
            if (container != null)
            {
                // The component is added to the container before the licence is checked, so if
                // validation throws, the container still holds this partly built instance.
                container.Add(this);
            }

            license = LicManager.Validate(typeof(vdDocumentComponent), this, System.Reflection.Assembly.GetCallingAssembly()) as System.ComponentModel.License;
            if (license != null && license.LicenseKey.Length > 32)
            {
                vdFileProperties._glcse = license.LicenseKey.Substring(32);
            }

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.mDocument = new MiviTro.Professional.vdObjects.vdDocument(true) ;

		}

        /// <summary>
        /// The drawing document object.
        /// </summary>
		public MiviTro.Professional.vdObjects.vdDocument Document
		{
			get{return mDocument;}
		}

		/// <summary>
		/// Hands the document to the caller and clears the field, so Dispose will not dispose it;
		/// the caller then owns it, and Document returns null afterwards.
		/// </summary>
		public MiviTro.Professional.vdObjects.vdDocument detach()
        {
            MiviTro.Professional.vdObjects.vdDocument doc = Document;
            this.mDocument = null;
            return doc;
        }

		
		#region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
				
			    // Null after detach or an earlier Dispose, so disposing twice or after detach is
			    // harmless.
			    if (this.mDocument!=null)
			    {
			      this.mDocument.Dispose();
			    }
				this.mDocument = null;

                // Each resource is set to null after disposal so a repeated Dispose skips it.
                if (license != null)
                {
                    license.Dispose();
                    license = null;
                }

                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary> 
        private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		#endregion
    }
}

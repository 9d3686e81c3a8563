/*
 * Render settings tied to a document, which is attached after construction through SetDocument.
 * Resetting the render context first clears the display lists of rendering views in that
 * document's handle table, then runs the base reset. The evaluation text uses the base text when
 * there is one, and otherwise falls back to a fixed string when the internal flag is set.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using MiviTro.Professional.vdPrimaries;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Render global properties bound to a document
    /// </summary>
    [Guid("EDD27983-3AEE-4444-96B1-66EEC3F4BB4D")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(Render.IvdRenderGlobalProperties))]
    public class DocumentRenderGlobalProperties : Render.vdRenderGlobalProperties
    {
        /// <summary>
        /// Stays null until SetDocument is called, and ResetOpenGLContext skips the display-list
        /// pass while it is null.
        /// </summary>
        vdDocument mDocument;
        bool mIsEvaluationLicVal = false;
        /// <summary>
        /// Constructor
        /// </summary>
        public DocumentRenderGlobalProperties(bool isDefault) : base(isDefault)
        {
            GraphicsContext = new MiviTro.Render.BitmapWrapper();
        }

        internal void SetDocument(vdDocument document)
        {
            mDocument = document;
        }
        /// <summary>
        /// Clears the display lists of the document's rendering views and resets the render context
        /// </summary>
        public override void ResetOpenGLContext()
        {
            if (mDocument != null)
            {
                // Entries that are not rendering views, or whose Render is null, are skipped.
                foreach (var item in mDocument.mHandleTable)
                {
                    var viewrender = item.Value as IvdRenderingView;
                    if (viewrender != null && viewrender.Render != null)
                    {
                        viewrender.Render.ClearDisplayLists(false);
                    }
                }
            }
            // Runs after the clearing, and also when no document is attached.
            base.ResetOpenGLContext();

        }

        internal bool IsEvaluationLicVal
        {
            get { return this.mIsEvaluationLicVal; }
            set { this.mIsEvaluationLicVal = value; }
        }
        /// <summary>
        /// Message from the Render, Drawing this screen
        /// </summary>
        public override string GetEvTxt()
        {
            string txt = base.GetEvTxt();
            // Non-null base text takes priority over the evaluation string.
            if (txt != null)
                return txt;
            if (this.IsEvaluationLicVal)
            {
                return "MiviTro Evaluation URL";
            }
            return null;
        }
    }
}

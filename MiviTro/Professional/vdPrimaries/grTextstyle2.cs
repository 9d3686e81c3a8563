/*
 * Resolves a text style's code page, owner style name, font names and file paths through the
 * object passed to the constructor, and falls back to the base style's behaviour when that owner
 * or its document is missing. The owner is stored once and never reassigned. Each override first
 * checks for the owner, or for the owner as a vdTextstyle, before it delegates.
 */
using System;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdCollections;
using MiviTro.Render;
using MiviTro.Geometry;
using System.Runtime.InteropServices;
namespace MiviTro.Professional.vdPrimaries
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("EEFBB5FC-1B7A-43B3-A94E-DEB989A00D3E")]
    [ComDefaultInterface(typeof(IgrTextStyle))]
    class grTextStyle2 : grTextStyle
    {
        private vdBaseObject mOwner;
        /// <summary>
        /// A code page of Document is replaced by the document's default drawing code page. If the
        /// style has no document, Document itself is returned.
        /// </summary>
        public override grTextStyle.VdConstCodePage BigShxDrawingCodePage
        {
            get
            {
                if (OwnerStyle == null)
                {
                    return base.BigShxDrawingCodePage;
                }
                else
                {
                    if (OwnerStyle.CodePage == grTextStyle.VdConstCodePage.Document && OwnerStyle.Document != null)
                    {
                        return OwnerStyle.Document.FileProperties.DefaultDrawingCodePage;
                    }
                    return OwnerStyle.CodePage;
                }
            }
        }
        internal vdTextstyle OwnerStyle
        {
            // This is null when the owner is not a vdTextstyle, which sends callers to the base
            // behaviour.
            get { return mOwner as vdTextstyle; }
        }
        public override string OwnerStyleName
        {
            get
            {
                vdTextstyle style = OwnerStyle;
                if (style == null)
                {
                    return base.OwnerStyleName;
                }
                return style.Name;
            }
        }
        public grTextStyle2(vdBaseObject owner)
        {
            mOwner = owner;
        }
        protected override string FindTTFName(string name)
        {
            if (mOwner == null || mOwner.Document == null)
            {
                return base.FindTTFName(name);
            }
            StringArray fonts = mOwner.Document.GetTTFFonts();
            // Looks the name up among the document's TrueType fonts and passes "Arial" as the
            // fallback value.
            return fonts.GetValue( name,true,"Arial");
        }
        protected override string FindFile(string fileName)
        {
            if (mOwner == null || mOwner.Document == null)
            {
                return base.FindFile(fileName);
            }
            string findName;
            bool found  = mOwner.Document.FindFile(fileName, out findName);
            // Once a document exists, a failed document search returns null without trying the
            // base lookup.
            if (!found)
            {
                return null;
            }
            return findName;
        }
    }
}

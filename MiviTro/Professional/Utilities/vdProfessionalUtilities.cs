/*
 * Reaches optional add-in assemblies by reflection and detects the document behind a property-grid
 * context. Each Reflections wrapper looks up a static method by assembly file, type name and
 * method name through one shared helper, invokes it with an object array, and converts the result.
 * When the lookup yields null, each wrapper returns a fixed fallback (false, null, -1, 1, 0 or an
 * empty string) instead of throwing. The open, save and stream helpers first ask the IFC manager
 * whether the name or extension is IFC, then route either to that manager or to the DXF open/save
 * assembly. TypeConverterUtilities resolves the vdDocument from whatever object a type converter
 * is editing.
 */
using System;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Utilities
{
    static class Reflections
    {
        /// <summary>
        /// Gets the MethodInfo object of the specified static method of the specified type in the specified assembly.
        /// </summary>
        /// <param name="assemblyDllName"></param>
        /// <param name="MethodClassObjectType"></param>
        /// <param name="StaticMethodName"></param>
        /// <returns></returns>
        static System.Reflection.MethodInfo getDynamicStaticMethod(string assemblyDllName, string MethodClassObjectType, string StaticMethodName)
        {
            // Every wrapper below resolves its target through this single call, so lookup and
            // caching rules live in Activator, not here.
            return MiviTro.Serialize.Activator.getDynamicStaticMethod(assemblyDllName, MethodClassObjectType, StaticMethodName);
        }
        public static bool OpenVDF_ConversionUtilities_IsVDISupported()
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("OpenVDF.dll", "OpenVDF.ConversionUtilities", "IsVDISupported");

            // A missing method reads as false; otherwise the returned object is coerced with
            // Convert.ToBoolean.
            return oReg == null ? false : Convert.ToBoolean(oReg.Invoke(null, new object[0]));
        }
        public static bool vdxFcnv_ConversionUtilities_Validate(string methodName)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "Validate");
            return oReg == null ? false : Convert.ToBoolean(oReg.Invoke(null, new object[0]));
        }
        public static bool IsSupportedIFCExtension(string fileName)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("MiviTro.Advanced.dll", "MiviTro.Advanced.IFCManager", "IsIFCExtension");
            // The file name is the only argument, and a missing IFC assembly yields false, so
            // Save, Load and the stream helpers then fall through to the DXF branch.
            return oReg == null ? false : Convert.ToBoolean(oReg.Invoke(null, new object[] { fileName }));
        }
        public static string[] IFCDefaultOpenDialogFilter()
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("MiviTro.Advanced.dll", "MiviTro.Advanced.IFCManager", "DefaultOpenDialogFilter");
            if (oReg != null)
                return (string[])oReg.Invoke(null, new object[0]);
            // Null tells the caller that no IFC open filter is available.
            return null;
        }
        public static string IFCDefaultSaveDialogFilter(out string filterVersion)
        {
            filterVersion = null;
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("MiviTro.Advanced.dll", "MiviTro.Advanced.IFCManager", "DefaultSaveDialogFilter");
            if (oReg != null)
            {
                // Reflection stands in for the out parameter: MethodBase.Invoke writes out and ref
                // results back into the argument array, so oo[0] holds the version text after the
                // call.
                object[] oo = new object[] { filterVersion };
                string ret = oReg.Invoke(null, oo).ToString();
                if (oo[0] != null)
                    filterVersion = oo[0].ToString();
                return ret;
            }
            return null;
        }
        public static bool SaveUnknownFileName(vdDocument doc, string filename)
        {
            System.Reflection.MethodInfo oReg;
            // IFC names go to the IFC manager's Save; any other name is handed to the DXF
            // assembly, and an unresolved method gives false.
            if (IsSupportedIFCExtension(filename))
            {
                oReg = getDynamicStaticMethod("MiviTro.Advanced.dll", "MiviTro.Advanced.IFCManager", "Save");
                return oReg!=null ? Convert.ToBoolean(oReg.Invoke(null, new object[] { doc, filename })) : false;
            }
            else
            {
                oReg = getDynamicStaticMethod("vdDXF.dll", "vdxFiles.OpenSave", "Save");
                return oReg!=null ? Convert.ToBoolean(oReg.Invoke(null, new object[] { doc, filename })) : false;
            }
        }
        public static bool LoadUnknownFileName(vdDocument doc, string filename)
        {
            System.Reflection.MethodInfo oReg;
            // Same routing as SaveUnknownFileName, using each assembly's Open method instead.
            if (IsSupportedIFCExtension(filename))
            {
                oReg = getDynamicStaticMethod("MiviTro.Advanced.dll", "MiviTro.Advanced.IFCManager", "Open");
                return oReg!=null ? Convert.ToBoolean(oReg.Invoke(null, new object[] { doc, filename })) : false;
            }
            else
            {
                oReg = getDynamicStaticMethod("vdDXF.dll", "vdxFiles.OpenSave", "Open");
                return oReg!=null ? Convert.ToBoolean(oReg.Invoke(null, new object[] { doc, filename })) : false;
            }
        }
        public static int GetPDFPages(vdDocument doc, string fname)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "PDFGetPageCount");
            // -1 marks that the PDF converter could not be resolved, so it is not a page count.
            if (oReg!=null) return Convert.ToInt32(oReg.Invoke(null, new object[] { doc, fname }));
            return -1;
        }
        public static System.Drawing.Bitmap PDFPageBitmapPreview(MiviTro.Professional.vdObjects.vdDocument document, string pdffilename, int pageid, int width, int height)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "PDFPageBitmapPreview");
            if(oReg!=null)
                return oReg.Invoke(null, new object[] { document, pdffilename, pageid, width, height }) as System.Drawing.Bitmap;
            return null;
        }
        public static int openpdf(MiviTro.Professional.vdObjects.vdDocument document, string filename, int pageindex)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "openpdf");
            // -1 again signals an unresolved converter rather than a result from openpdf.
            return oReg == null ? -1 : Convert.ToInt32(oReg.Invoke(null, new object[] { document, filename, pageindex }));
        }
        public static double[] PDFGetPageSizeByIndex(vdDocument document, string pdffilename, int index)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "PDFGetPageSizeByIndex");
            if (oReg != null)
                return oReg.Invoke(null, new object[] { document, pdffilename, index })as double[];
            return null;
        }
        public static int ImportPrintStyle(vdObjects.IvdPrintStyleTable printstyle,string name)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "ImportPrintStyle");
            // When the converter cannot be resolved, 1 is returned without any import being
            // attempted; ExportPrintStyle below does the same.
            return oReg == null ? 1 : Convert.ToInt32(oReg.Invoke(null, new object[] { printstyle, name }));
        }
        public static int ExportPrintStyle(vdObjects.IvdPrintStyleTable printstyle, string DirectoryName)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "ExportPrintStyle");
            return oReg == null ? 1 : Convert.ToInt32(oReg.Invoke(null, new object[] { printstyle, DirectoryName }));
        }
        public static System.IO.MemoryStream SaveToMemoryStream(vdDocument document, string fileTypeExtension)
        {
            System.Reflection.MethodInfo oReg;
            if (IsSupportedIFCExtension(fileTypeExtension))
            {
                //uses Save to file then read and return the filestream
                string tFile=System.IO.Path.GetTempFileName();
                System.IO.File.Delete(tFile);
                // GetTempFileName creates a unique empty file, which is deleted so only its base
                // name is reused with the requested extension. For example, tmpAB12.tmp with
                // ".ifc" becomes tmpAB12.ifc in the temp folder. The extension must include its
                // dot, or the result would be tmpAB12ifc.
                tFile=System.IO.Path.GetTempPath() + vdGlobals.GetFileNameWithoutExtension(tFile) + fileTypeExtension;
                System.IO.MemoryStream retMs = null;
                bool retVal = false;
                try
                {
                    retVal = document.SaveAs(tFile);
                    if (retVal)
                    {
                        // The copy uses 4096-byte chunks and stops at the first short read. A
                        // 10000-byte file reads 4096, 4096 and then 1808 bytes. A file of exactly
                        // 8192 bytes needs a third read that returns 0 bytes.
                        int bufferSize = 1024 * 4;
                        retMs = new System.IO.MemoryStream();
                        System.IO.BinaryReader reader = new System.IO.BinaryReader(System.IO.File.OpenRead(tFile));
                        byte[] chunk;
                        do
                        {
                            chunk = reader.ReadBytes(bufferSize);
                            retMs.Write(chunk, 0, chunk.Length);
                        }
                        while (chunk.Length >= bufferSize);
                        // The stream is rewound so the caller reads the file from its first byte.
                        retMs.Seek(0, System.IO.SeekOrigin.Begin);
                        reader.Close();

                    }
                }
                catch (Exception ex)
                {
                    // Failures are reported through the document's generic error instead of being
                    // thrown. If SaveAs returns false, retMs stays null and null is returned.
                    document.RaiseGenericError("vdDocument.Save", ex.Message);
                }
                finally
                {
                    // Runs on success and failure alike, so the temp file is removed in every
                    // case.
                    if (System.IO.File.Exists(tFile)) System.IO.File.Delete(tFile);
                }                                  
                return retMs;
            }
            else
            {
                oReg = getDynamicStaticMethod("vdDXF.dll", "vdxFiles.OpenSave", "SaveToMemoryStream");
                // Non-IFC types are delegated to the DXF assembly; an unresolved method gives
                // null.
                return oReg == null ? null : oReg.Invoke(null, new object[] { document, fileTypeExtension }) as System.IO.MemoryStream;
            }
        }
        public static bool LoadFromStream(vdDocument document, System.IO.Stream stream, string fileTypeExtension)
        {
            System.Reflection.MethodInfo oReg;
            if (IsSupportedIFCExtension(fileTypeExtension))
            {
                //write to file then use Open
                string tFile = System.IO.Path.GetTempFileName();
                // Same temp-name scheme as SaveToMemoryStream, so Open sees the IFC extension.
                System.IO.File.Delete(tFile);
                tFile = System.IO.Path.GetTempPath() + vdGlobals.GetFileNameWithoutExtension(tFile) + fileTypeExtension;
                bool retVal=false;
                try
                {

                    int bufferSize = 1024 * 4;
                    // The whole stream is copied whatever its current position, so it must be
                    // seekable. If it is not, Seek throws and the catch below reports the error.
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    System.IO.BinaryWriter retMs = new System.IO.BinaryWriter(System.IO.File.OpenWrite(tFile));
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                    byte[] chunk;
                    do
                    {
                        chunk = reader.ReadBytes(bufferSize);
                        retMs.Write(chunk, 0, chunk.Length);
                    }
                    while (chunk.Length >= bufferSize);
                    // Closing flushes and releases the temp file before Open reads it. Without
                    // this, Open could see a partly written or locked file.
                    retMs.Close();                    
                    // The result of Open becomes the return value; any exception leaves it false.
                    retVal = document.Open(tFile);
                }
                catch (Exception ex)
                {
                    document.RaiseGenericError("vdDocument.Open", ex.Message);
                }
                finally
                {
                    if (System.IO.File.Exists(tFile)) System.IO.File.Delete(tFile);
                }  
                return retVal;
            }
            else
            {
                oReg = getDynamicStaticMethod("vdDXF.dll", "vdxFiles.OpenSave", "LoadFromStream");
                // Non-IFC types are read directly from the stream by the DXF assembly; an
                // unresolved method gives false.
                return oReg==null ? false : Convert.ToBoolean(oReg.Invoke(null, new object[] { document, stream, fileTypeExtension }));
            }
        }
        public static string MtextContentsToRtf(string mtextContents)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "MtextContentsToRtf");
            if (oReg != null)
                return System.Convert.ToString(oReg.Invoke(null, new object[] { mtextContents }));
            // An empty string, not null, is returned when the converter is missing;
            // RtfToMtextContents behaves the same way.
            return string.Empty;
        }
        public static string RtfToMtextContents(string rtfContents)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "RtfToMtextContents");
            if (oReg != null)
                return System.Convert.ToString(oReg.Invoke(null, new object[] { rtfContents }));
            return string.Empty;
        }
        public static int SetPdfPermissions(MiviTro.Professional.vdObjects.vdDocument document, System.IO.MemoryStream pdfstream, int version)
        {
            System.Reflection.MethodInfo oReg = getDynamicStaticMethod("vdxFcnv.dll", "vdxFcnv.ConversionUtilities", "SetPdfPermissions");
            // 0 is returned when the converter cannot be resolved.
            return oReg == null ? 0 : Convert.ToInt32(oReg.Invoke(null, new object[] { document, pdfstream, version }));
        }
    }
    static class TypeConverterUtilities
    {
        /// <summary>
        /// Gets the document of the object specified by the context.
        /// </summary>
        /// <param name="context"></param>
        internal static MiviTro.Professional.vdObjects.vdDocument getDocument(System.ComponentModel.ITypeDescriptorContext context)
        {
            // A null context yields null rather than an exception.
            if (context == null) return null;
            MiviTro.Professional.vdObjects.vdDocument ret = null;
            if (context.Instance is MiviTro.Professional.vdObjects.vdDocument) //if is document
            {
                ret = (MiviTro.Professional.vdObjects.vdDocument)context.Instance;
            }
            else if (context.Instance is MiviTro.Professional.vdObjects.vdBaseObject) //if is an object
            {
                ret = ((MiviTro.Professional.vdObjects.vdBaseObject)context.Instance).Document;
            }
            else if (context.Instance is Array) //if is a collection
            {

                // Arrays of reference types pass through array covariance, so a vdBaseObject[] is
                // seen as object[]. Value-type arrays give null here and leave ret null.
                object[] ar = context.Instance as object[];
                if (ar != null && ar.Length > 0 && ar[0] is MiviTro.Professional.vdObjects.vdBaseObject) //if its a collection of objects
                {
                    // A multi-object selection is resolved through its first element only; the
                    // other elements are not checked.
                    ret = ((MiviTro.Professional.vdObjects.vdBaseObject)ar[0]).Document;//we take the document of the first
                }
            }
            // Null is returned when the instance is none of a document, an object or an object
            // collection.
            return ret;
        }

       
    }
}

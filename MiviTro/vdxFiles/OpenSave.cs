using System;
using System.IO;
using System.Text;
using MiviTro.Professional.vdObjects;

namespace vdxFiles
{
    /// <summary>
    /// The DXF reader and writer as vdProfessionalUtilities calls them (by name) for the formats the
    /// document does not read itself. Only ASCII DXF is read and written; a DWG or a binary DXF, and any
    /// other format, report that they can't be read through the document's GenericError.
    /// </summary>
    public static class OpenSave
    {
        public static bool Open(vdDocument document, string fileName)
        {
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                    return Read(document, stream, fileName);
            }
            catch (Exception ex)
            {
                document.RaiseGenericError("Open", "The DXF file can't be read: " + ex.Message);
                return false;
            }
        }

        public static bool LoadFromStream(vdDocument document, Stream stream, string fileTypeExtension)
        {
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                return Read(document, stream, fileTypeExtension);
            }
            catch (Exception ex)
            {
                document.RaiseGenericError("Open", "The DXF file can't be read: " + ex.Message);
                return false;
            }
        }

        public static bool Save(vdDocument document, string fileName)
        {
            if (!IsDxf(document, fileName, "SaveAs"))
                return false;
            try
            {
                using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.ASCII))
                    new vdDXF.vdDXFopen(document).Write(writer);
                return true;
            }
            catch (Exception ex)
            {
                document.RaiseGenericError("SaveAs", ex.Message);
                return false;
            }
        }

        public static MemoryStream SaveToMemoryStream(vdDocument document, string fileTypeExtension)
        {
            if (!IsDxf(document, fileTypeExtension, "SaveToMemoryStream"))
                return null;
            MemoryStream stream = new MemoryStream();
            using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII, 4096, true))
                new vdDXF.vdDXFopen(document).Write(writer);
            stream.Position = 0;
            return stream;
        }

        /// <summary>True for the name or extension of a DXF file; else reports that the format can't be written or read.</summary>
        static bool IsDxf(vdDocument document, string name, string job)
        {
            if (string.Equals(Path.GetExtension("x" + name), ".dxf", StringComparison.OrdinalIgnoreCase))
                return true;
            document.RaiseGenericError(job, "Only ASCII DXF files are read and written here: " + name);
            return false;
        }

        /// <summary>Reads the ASCII DXF of the stream into the document, which it empties first.</summary>
        static bool Read(vdDocument document, Stream stream, string name)
        {
            // the control that shows the document can turn this reader off
            MiviTro.Professional.Control.vdBaseControl control = document.ActionControl as MiviTro.Professional.Control.vdBaseControl;
            if (control != null && control.DisableFenberelDxf)
            {
                document.RaiseGenericError("Open", "The DXF reader is turned off: " + name);
                return false;
            }
            if (!IsDxf(document, name, "Open"))
                return false;
            byte[] head = new byte[22];
            int count = stream.Read(head, 0, head.Length);
            if (Encoding.ASCII.GetString(head, 0, count).StartsWith("AutoCAD Binary DXF"))
            {
                document.RaiseGenericError("Open", "A binary DXF file can't be read: " + name);
                return false;
            }
            stream.Seek(0, SeekOrigin.Begin);
            document.ClearAll();
            document.Init();
            document.UndoHistory.PushEnable(false);
            document.FreezeModifyEvents.Push(true);
            try
            {
                new vdDXF.vdDXFopen(document).Read(stream);
            }
            finally
            {
                document.FreezeModifyEvents.Pop();
                document.UndoHistory.PopEnable();
            }
            document.Update();
            document.ZoomExtents();
            return true;
        }
    }
}

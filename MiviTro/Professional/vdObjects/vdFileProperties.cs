/*
 * Holds the metadata and option values stored with a drawing file, and gives each of them a
 * default through Reset, which the constructor and so also Clone run first. The preview image is
 * kept only as PNG bytes; it can be read back as an Image, as those raw bytes, or as a DIB made by
 * re-encoding it to BMP. Serialize writes a subset of the properties under named fields, and
 * DeSerialize takes them back one field at a time. Editing permission is read from the
 * FilePermissions flags.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MiviTro.Geometry;
using MiviTro.Render;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>The properties saved with a drawing file: summary, preview image, versions and the import/export options.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class vdFileProperties : IvdFileProperties, IVDSerialise
    {
        /// <summary>
        /// Flag values combine bitwise, so All is 1|2|4|8 = 15, and a test must mask the bit it
        /// needs rather than compare the whole value.
        /// </summary>
        [Flags] public enum FilePermissionsEnum { None = 0, Read = 1, Edit = 2, Print = 4, Export = 8, All = Read | Edit | Print | Export }
        [Flags] public enum PDFExportPropertiesFlags { Default = 0, EmbedTrueTypeFonts = 1, ExportAs_PDF_A = 2, OnlyVisibleLayers = 4 }
        public enum PDFExportDefaultNavigationPaneEnum { None = 0, Layers = 1, Bookmarks = 2 }
        [Flags] public enum PDFImportPropertiesFlags { Default = 0, IgnoreImages = 1, IgnoreTexts = 2 }
        [Flags] public enum EMFImportPropertiesFlags { Default = 0, IgnoreImages = 1, IgnoreTexts = 2 }
        public enum Compression { Inflater = 0, Streams = 1 }
        [Flags] public enum DWGImportFlags { Default = 0 }
        [Flags] public enum DWGExportFlags { Default = 0 }
        public enum PDFImportResolutionEnum { Default = 0, Low = 1, Medium = 2, High = 3 }

        /// <summary>The part of the licence key past its first 32 characters (see vdDocumentComponent).</summary>
        internal static string _glcse = "";

        StringArray mCustomProperties = new StringArray();
        vdXProperties mXProperties = new vdXProperties();
        byte[] mPreview;

        /// <summary>
        /// Every property gets its default here, so callers that only set a few values still get a
        /// complete object.
        /// </summary>
        public vdFileProperties()
        {
            Reset();
        }

        /// <summary>Gives every property its default value.</summary>
        public void Reset()
        {
            // CustomProperties gets a new list instead of being cleared, so a StringArray
            // reference taken before Reset keeps its old entries.
            Author = ""; Subject = ""; Title = ""; ExternalFileVersion = "";
            mCustomProperties = new StringArray();
            mPreview = null;
            SaveImagePreview = true;
            // LoadLocalNetworkFilesTimeout below is in milliseconds, so 3000 is a three second
            // wait.
            ImagePreviewSize = new Size(256, 256);
            DoublePrecision = 16;
            DefaultDrawingCodePage = grTextStyle.VdConstCodePage.Document;
            PDFExportProperties = PDFExportPropertiesFlags.Default;
            CacheLevel = 0;
            CompressionMethod = Compression.Inflater;
            vdExportFlags = vdExportFlagsEnum.Default;
            DwgMeshTessellation = 0.5;
            DefaultPDFPage = 1;
            FilePermissions = FilePermissionsEnum.All;
            LoadLocalNetworkFilesTimeout = 3000;
            ImageSaveJPGQuality = 90;
            CreatedTime = DateTime.Now;
            // ModifiedTime copies CreatedTime instead of reading the clock again, so a fresh
            // object has both times equal.
            ModifiedTime = CreatedTime;
            CompareDocumentSettings = new vdCompareDocumentSettings();
            IFCImportProperties = new MiviTro.vdIFC.vdIFCImportProperties();
        }

        public string Author { get; set; }
        public string Subject { get; set; }
        public string Title { get; set; }
        /// <summary>The version of the file format the drawing was read from or is saved as.</summary>
        public string ExternalFileVersion { get; set; }
        [Browsable(false)]
        public StringArray CustomProperties { get { return mCustomProperties; } }
        public grTextStyle.VdConstCodePage DefaultDrawingCodePage { get; set; }
        public bool SaveImagePreview { get; set; }
        public int DoublePrecision { get; set; }
        public Size ImagePreviewSize { get; set; }
        public PDFExportPropertiesFlags PDFExportProperties { get; set; }
        public PDFExportDefaultNavigationPaneEnum PDFExportDefaultNavigationPane { get; set; }
        public PDFImportPropertiesFlags PDFImportProperties { get; set; }
        public PDFImportResolutionEnum PDFImportResolution { get; set; }
        public int DefaultPDFPage { get; set; }
        public SVGExportPropertiesFlags SVGExportProperties { get; set; }
        public EMFImportPropertiesFlags EMFImportProperties { get; set; }
        public int CacheLevel { get; set; }
        public Compression CompressionMethod { get; set; }
        public DWGImportFlags ImportDWGFlags { get; set; }
        public DWGExportFlags ExportDWGFlags { get; set; }
        public vdExportFlagsEnum vdExportFlags { get; set; }
        public MiviTro.Geometry.GPS.GPS_MAP Gps_Map { get; set; }
        public double DwgMeshTessellation { get; set; }
        [Browsable(false)]
        public vdXProperties XProperties { get { return mXProperties; } }
        /// <summary>What the file lets the user do.</summary>
        public FilePermissionsEnum FilePermissions { get; set; }
        /// <summary>Milliseconds to wait for a file of a local network (0: such files are not loaded).</summary>
        public int LoadLocalNetworkFilesTimeout { get; set; }
        public byte ImageSaveJPGQuality { get; set; }
        /// <summary>Objects keep a Guid handle table in the file.</summary>
        public bool UseGuidHandleTable { get; set; }
        /// <summary>
        /// The format name comes from a static member of vdDocument, so it is the same for every
        /// instance and isn't part of what is saved or copied.
        /// </summary>
        public string ClipboardFormat { get { return vdDocument.ClipboardVDMLFormat; } }
        public DateTime CreatedTime { get; private set; }
        public DateTime ModifiedTime { get; private set; }
        [Browsable(false)]
        public vdCompareDocumentSettings CompareDocumentSettings { get; set; }
        [Browsable(false)]
        public MiviTro.vdIFC.vdIFCImportProperties IFCImportProperties { get; set; }

        /// <summary>False when the file's permissions don't let the property of obj be changed.</summary>
        public bool IsPropertyAllowed(object obj, string propertyname)
        {
            // Only the Edit bit decides the result, and obj and propertyname don't change it: with
            // FilePermissions = Read|Print (5), 5 & 2 is 0 and the answer is false.
            return (FilePermissions & FilePermissionsEnum.Edit) == FilePermissionsEnum.Edit;
        }

        /// <summary>
        /// FromBinary is the inverse of the ToBinary used by Serialize, so the DateTimeKind
        /// survives the round trip.
        /// </summary>
        public void SetCreatedTime(long binary) { CreatedTime = DateTime.FromBinary(binary); }
        public void SetModifiedTime(long binary) { ModifiedTime = DateTime.FromBinary(binary); }

        public void SetPreviewImage(Image image)
        {
            // A null image clears the stored preview, and GetPreviewImage then returns null.
            if (image == null) { mPreview = null; return; }
            using (MemoryStream ms = new MemoryStream())
            {
                // Whatever format the source image has, it is stored as PNG.
                image.Save(ms, ImageFormat.Png);
                mPreview = ms.ToArray();
            }
        }

        public Image GetPreviewImage()
        {
            if (mPreview == null) return null;
            // Image.FromStream needs its stream for as long as the image lives, so it is copied
            // into a new Bitmap that stays usable after the MemoryStream is disposed.
            using (MemoryStream ms = new MemoryStream(mPreview)) return new Bitmap(Image.FromStream(ms));
        }

        public ByteArray GetPreviewBitmapBytes()
        {
            ByteArray ret = new ByteArray();
            // These are the stored PNG bytes copied one by one; without a preview the ByteArray is
            // empty, not null.
            if (mPreview != null) foreach (byte b in mPreview) ret.AddItem(b);
            return ret;
        }

        public ByteArray GetPreviewBitmapDIBBytes()
        {
            ByteArray ret = new ByteArray();
            // The PNG is decoded and encoded again as BMP, because the DIB is cut from a bitmap
            // file.
            Image img = GetPreviewImage();
            if (img == null) return ret;
            using (MemoryStream ms = new MemoryStream())
            {
                img.Save(ms, ImageFormat.Bmp);
                byte[] bmp = ms.ToArray();
                // a DIB is the bitmap file without its 14 byte file header
                for (int i = 14; i < bmp.Length; i++) ret.AddItem(bmp[i]);
            }
            // For a 1000 byte BMP encoding, bytes 14 to 999 are kept, so 986 bytes are returned.
            return ret;
        }

        public void CopyFrom(vdFileProperties from)
        {
            // Copying onto itself would replace mCustomProperties with an empty list before it is
            // read, which would wipe the custom properties.
            if (from == null || from == this) return;
            Author = from.Author; Subject = from.Subject; Title = from.Title; ExternalFileVersion = from.ExternalFileVersion;
            mCustomProperties = new StringArray();
            foreach (string s in from.CustomProperties) mCustomProperties.AddItem(s);
            // The preview array is cloned so the two objects never share the same bytes.
            mPreview = from.mPreview == null ? null : (byte[])from.mPreview.Clone();
            SaveImagePreview = from.SaveImagePreview; ImagePreviewSize = from.ImagePreviewSize; DoublePrecision = from.DoublePrecision;
            DefaultDrawingCodePage = from.DefaultDrawingCodePage; PDFExportProperties = from.PDFExportProperties;
            PDFExportDefaultNavigationPane = from.PDFExportDefaultNavigationPane; PDFImportProperties = from.PDFImportProperties;
            PDFImportResolution = from.PDFImportResolution; DefaultPDFPage = from.DefaultPDFPage; SVGExportProperties = from.SVGExportProperties;
            EMFImportProperties = from.EMFImportProperties; CacheLevel = from.CacheLevel; CompressionMethod = from.CompressionMethod;
            ImportDWGFlags = from.ImportDWGFlags; ExportDWGFlags = from.ExportDWGFlags; vdExportFlags = from.vdExportFlags;
            Gps_Map = from.Gps_Map; DwgMeshTessellation = from.DwgMeshTessellation; FilePermissions = from.FilePermissions;
            LoadLocalNetworkFilesTimeout = from.LoadLocalNetworkFilesTimeout; ImageSaveJPGQuality = from.ImageSaveJPGQuality;
            UseGuidHandleTable = from.UseGuidHandleTable; CreatedTime = from.CreatedTime; ModifiedTime = from.ModifiedTime;
        }

        public vdFileProperties Clone()
        {
            // The constructor runs Reset first, so any member that CopyFrom doesn't assign keeps
            // its Reset default in the copy.
            vdFileProperties ret = new vdFileProperties();
            ret.CopyFrom(this);
            return ret;
        }

        public void Serialize(Serializer serializer)
        {
            serializer.Serialize(Author, "Author");
            serializer.Serialize(Subject, "Subject");
            serializer.Serialize(Title, "Title");
            serializer.Serialize(ExternalFileVersion, "ExternalFileVersion");
            // Times are written as ToBinary longs, which DeSerialize turns back with
            // Convert.ToInt64 and FromBinary.
            serializer.Serialize(CreatedTime.ToBinary(), "CreatedTime");
            // The saved modification time is the moment of saving, not the ModifiedTime property,
            // and the property in memory is left unchanged.
            serializer.Serialize(DateTime.Now.ToBinary(), "ModifiedTime");
            // Enums are written as ints, and DeSerialize casts them back without checking that the
            // value is defined.
            serializer.Serialize((int)DefaultDrawingCodePage, "DefaultDrawingCodePage");
            serializer.Serialize((int)FilePermissions, "FilePermissions");
            serializer.Serialize(UseGuidHandleTable, "UseGuidHandleTable");
            // The preview is written only when SaveImagePreview is on and an image exists, so an
            // empty preview takes no field.
            if (SaveImagePreview && mPreview != null) serializer.Serialize(mPreview, "Preview");
            if (Gps_Map != null) serializer.Serialize(Gps_Map, "Gps_Map");
        }

        /// <summary>
        /// Fields missing from the stream are never assigned here, so their properties keep
        /// whatever value they had before loading.
        /// </summary>
        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            switch (fieldname)
            {
                // A direct string cast throws InvalidCastException if the value is not a string.
                case "Author": Author = (string)value; break;
                case "Subject": Subject = (string)value; break;
                case "Title": Title = (string)value; break;
                case "ExternalFileVersion": ExternalFileVersion = (string)value; break;
                // Convert.ToInt64 accepts any boxed numeric type, so the stored width of the
                // number doesn't matter.
                case "CreatedTime": SetCreatedTime(Convert.ToInt64(value)); break;
                case "ModifiedTime": SetModifiedTime(Convert.ToInt64(value)); break;
                case "DefaultDrawingCodePage": DefaultDrawingCodePage = (grTextStyle.VdConstCodePage)Convert.ToInt32(value); break;
                case "FilePermissions": FilePermissions = (FilePermissionsEnum)Convert.ToInt32(value); break;
                case "UseGuidHandleTable": UseGuidHandleTable = Convert.ToBoolean(value); break;
                // A value that is not a byte array leaves the preview null instead of throwing.
                case "Preview": mPreview = value as byte[]; break;
                case "Gps_Map": Gps_Map = value as MiviTro.Geometry.GPS.GPS_MAP; break;
                // An unknown field name returns false, so the caller can tell this object did not
                // take that field.
                default: return false;
            }
            return true;
        }

        public override string ToString()
        {
            // The empty text keeps the row blank next to the expandable entry that
            // ExpandableObjectConverter shows in a property grid.
            return "";
        }
    }
}

/*
 * Declares the COM contract for a drawing's file-level properties: descriptive text fields, access
 * to the preview image, setters for creation and modification times, and per-format import and
 * export settings. CopyFrom, Clone and several flag properties use the concrete vdFileProperties
 * class and its nested types, so any implementer depends on that class.
 */
using System;
using MiviTro.Geometry;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using System.Drawing;
using System.Windows.Forms;
using MiviTro.Professional.Utilities;
using System.Runtime.InteropServices;
using MiviTro.Serialize;
using MiviTro.Render;
using MiviTro.Professional.Constants;
using MiviTro.Generics;
using RenderFormats;
using MiviTro.Professional.UndoRedo;

namespace MiviTro.Professional.vdObjects
{
	/// <summary>
	/// The fixed Guid gives the interface a stable COM identity across builds, and ComVisible
	/// exposes it to COM clients; changing the Guid breaks clients already bound to it.
	/// </summary>
	[Guid("97143348-C5F4-43D1-8AC0-FF1743D8B678"), ComVisible(true)]
	public interface IvdFileProperties
	{
		#region IvdFileProperties Members

		void Reset();
		string Author
		{
			get;
			set;
		}
		/// <summary>
		/// There is no setter, so callers cannot replace the collection instance itself.
		/// </summary>
		vdCollections.StringArray CustomProperties
		{
			get;
		}
		grTextStyle.VdConstCodePage DefaultDrawingCodePage
		{
			get;
			set;
		}


		/// <summary>
		/// The preview is offered in two byte forms and as an Image, and SetPreviewImage provides
		/// the matching setter.
		/// </summary>
		MiviTro.Geometry.ByteArray GetPreviewBitmapBytes();
		MiviTro.Geometry.ByteArray GetPreviewBitmapDIBBytes();
		Image GetPreviewImage();
		bool SaveImagePreview
		{
			get;
			set;
		}
		/// <summary>
		/// Times are passed as a single long, so callers convert their date value to that form
		/// before the call.
		/// </summary>
		void SetCreatedTime(long binary);
		void SetModifiedTime(long binary);
		void SetPreviewImage(Image image);
		string Subject
		{
			get;
			set;
		}
		string Title
		{
			get;
			set;
		}
		string ExternalFileVersion
		{
			get;
			set;
		}
		int DoublePrecision
		{
			get;
			set;
		}
		Size ImagePreviewSize
		{
			get;
			set;
		}

		/// <summary>
		/// CopyFrom takes and Clone returns the concrete vdFileProperties rather than this
		/// interface, so a caller holding some other implementation cannot pass it to CopyFrom.
		/// </summary>
		void CopyFrom(vdFileProperties from);
		vdFileProperties Clone();
		vdFileProperties.PDFExportPropertiesFlags PDFExportProperties
		{
			get;
			set;
		}
		int CacheLevel
		{
			get;
			set;
		}
		vdFileProperties.Compression CompressionMethod
		{
			get;
			set;
		}
		vdFileProperties.DWGImportFlags ImportDWGFlags
		{
			get;
			set;
		}
		vdExportFlagsEnum vdExportFlags
		{
			get;
			set;
		}
		MiviTro.Geometry.GPS.GPS_MAP Gps_Map
		{
			get;
			set;
		}
		double DwgMeshTessellation
		{
			get;
			set;
		}
		vdFileProperties.PDFExportDefaultNavigationPaneEnum PDFExportDefaultNavigationPane
		{
			get;
			set;
		}
		vdFileProperties.PDFImportPropertiesFlags PDFImportProperties
		{
			get;
			set;
		}
		SVGExportPropertiesFlags SVGExportProperties
		{
			get;
			set;
		}
		vdFileProperties.EMFImportPropertiesFlags EMFImportProperties
		{
			get;
			set;
		}
		vdFileProperties.DWGExportFlags ExportDWGFlags
		{
			get;
			set;
		}
		vdCollections.vdXProperties XProperties
		{
			get;
		}
		int DefaultPDFPage
		{
			get;
			set;
		}
		vdFileProperties.PDFImportResolutionEnum PDFImportResolution
		{
			get;
			set;
		}
		


		#endregion
	}
}

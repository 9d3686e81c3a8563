/*
 * Holds an empty public toolboximage class and an internal static ResourcesEx catalog that loads
 * the assembly's embedded cursors, bitmaps and one raw stream into static fields. Each entry calls
 * a vdResourceManager getter with typeof(ResourcesEx), a file name and ResorcePath, plus the same
 * empty string and false. The loading therefore happens once, during type initialization, in
 * declaration order. Other code reads the fields directly; nothing here reloads, disposes or
 * null-checks them.
 */
using System.Drawing;
using System.Windows.Forms;
using win = System.Windows;
using MiviTro.Professional.Constants;
using MiviTro.Geometry;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdCommandLine;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.Resources
{
	/// <summary>
	/// Has no members beyond its empty constructor; none of the resource fields live on it.
	/// </summary>
	public class toolboximage
	{
		/// <summary>
		/// Does nothing, so creating a toolboximage neither touches ResourcesEx nor loads any
		/// resource.
		/// </summary>
		public toolboximage()
		{
		}
	}
	/// <summary>
	/// Because it is static with field initializers only, this class loads every listed resource
	/// when the type is initialized, before any field is first read, rather than one at a time on
	/// demand.
	/// </summary>
	internal static class ResourcesEx
	{

		/// <summary>
		/// Passed as the path to every lookup below and equal to this file's namespace; changing it
		/// redirects all of the lookups at once.
		/// </summary>
		private const string ResorcePath = "MiviTro.Professional.Resources";


		/// <summary>
		/// The six cursor entries are loaded from .ico files through GetResourceCursor. They are
		/// declared public while the bitmaps are internal, but the enclosing class is internal, so
		/// none of them is reachable from outside the assembly.
		/// </summary>
		public static System.Windows.Forms.Cursor handpan = MiviTro.Serialize.vdResourceManager.GetResourceCursor(typeof(ResourcesEx), "HandPan.ico", ResorcePath, "", false);
		/// <summary>
		/// rot3d, rot3d_2 and rot3d_v are three distinct .ico files, each with its own cursor
		/// field.
		/// </summary>
		public static System.Windows.Forms.Cursor rot3d = MiviTro.Serialize.vdResourceManager.GetResourceCursor(typeof(ResourcesEx), "rot3d.ico", ResorcePath, "", false);
		public static System.Windows.Forms.Cursor rot3d_2 = MiviTro.Serialize.vdResourceManager.GetResourceCursor(typeof(ResourcesEx), "rot3d_2.ico", ResorcePath, "", false);
		public static System.Windows.Forms.Cursor urlhand = MiviTro.Serialize.vdResourceManager.GetResourceCursor(typeof(ResourcesEx), "urlhand.ico", ResorcePath, "", false);
		public static System.Windows.Forms.Cursor urlhandopen = MiviTro.Serialize.vdResourceManager.GetResourceCursor(typeof(ResourcesEx), "urlhandopen.ico", ResorcePath, "", false);
		public static System.Windows.Forms.Cursor rot3d_v = MiviTro.Serialize.vdResourceManager.GetResourceCursor(typeof(ResourcesEx), "rot3d_v.ico", ResorcePath, "", false);

		/// <summary>
		/// Each initializer stands alone and reads nothing besides the ResorcePath constant.
		/// Entries can therefore be added or reordered without affecting the others.
		/// </summary>
		internal static System.Drawing.Bitmap accept = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "accept.png", ResorcePath, "", false);
		/// <summary>
		/// add and add_nod, like erase and erase_nod, are separate files with separate fields;
		/// nothing here ties one to the other.
		/// </summary>
		internal static System.Drawing.Bitmap add = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "add.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap add_nod = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "add_nod.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap cancel = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "cancel.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap click = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "click.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap color_picker = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "color_picker.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap color_picker1 = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "color_picker1.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap edit = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "edit.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap edit_group = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "edit_group.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap erase = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "erase.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap erase_nod = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "erase_nod.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap external = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "external.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap eye = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "eye.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap find = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "find.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap hand = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "hand.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap layer_redraw = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "layer_redraw.png", ResorcePath, "", false);
		/// <summary>
		/// This is a .jpg file, yet it is fetched through the same GetResourceBitmap call as the
		/// .png entries.
		/// </summary>
		internal static System.Drawing.Bitmap Licval = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "Licval.jpg", ResorcePath, "", false);
		internal static System.Drawing.Bitmap line_types = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "line_types.png", ResorcePath, "", false);
		/// <summary>
		/// openfile, PDFIcon and select are .ico files. Unlike the cursor entries above, they are
		/// requested through GetResourceBitmap and typed as Bitmap.
		/// </summary>
		internal static System.Drawing.Bitmap openfile = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "openfile.ico", ResorcePath, "", false);
		internal static System.Drawing.Bitmap page_attach = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "page_attach.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap page_unload = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "page_unload.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap PDFIcon = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "PDFIcon.ico", ResorcePath, "", false);
		internal static System.Drawing.Bitmap penwidth = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "penwidth.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap printer = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "printer.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap Remove = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "Remove.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap reset = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "reset.png", ResorcePath, "", false);
		/// <summary>
		/// select takes select.ico, while select1 further down takes select1.png; the two fields
		/// refer to different embedded files.
		/// </summary>
		internal static System.Drawing.Bitmap select = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "select.ico", ResorcePath, "", false);
		internal static System.Drawing.Bitmap select_all = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "select_all.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap select_all1 = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "select_all1.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap select_by_color = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "select_by_color.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap select_none = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "select_none.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap select_printer = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "select_printer.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap select_printer1 = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "select_printer1.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap select1 = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "select1.png", ResorcePath, "", false);
		/// <summary>
		/// The Snap entries each load the matching Snap*.png file. SnapGeoCen and SnapTracking
		/// follow later in the class, after the logo stream.
		/// </summary>
		internal static System.Drawing.Bitmap SnapApaInt = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapApaInt.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapCancel = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapCancel.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapCancel1 = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapCancel1.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapCen = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapCen.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapEnd = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapEnd.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapExtension = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapExtension.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapIns = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapIns.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapInt = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapInt.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapMid = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapMid.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapNear = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapNear.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapNode = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapNode.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapPer = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapPer.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapQua = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapQua.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap SnapTar = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapTar.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap text_replace = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "text_replace.png", ResorcePath, "", false);
		internal static System.Drawing.Bitmap zoom_layer = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "zoom_layer.png", ResorcePath, "", false);
		/// <summary>
		/// Unlike every other entry, logo is kept as a System.IO.Stream from GetResourceStream
		/// rather than as a Bitmap or Cursor. The one instance is shared by every reader of the
		/// field.
		/// </summary>
		internal static System.IO.Stream logo = MiviTro.Serialize.vdResourceManager.GetResourceStream(typeof(ResourcesEx), "logo.jpg", ResorcePath, "", false);

        /// <summary>
        /// SnapGeoCen, Inline and Equal use the same GetResourceBitmap call and arguments as the
        /// earlier bitmaps; their place after logo does not change how they load.
        /// </summary>
        internal static System.Drawing.Bitmap SnapGeoCen = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapGeoCen.png", ResorcePath, "", false);
        internal static System.Drawing.Bitmap Inline = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "Inline.png", ResorcePath, "", false);
        internal static System.Drawing.Bitmap Equal = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "Equal.png", ResorcePath, "", false);

        /// <summary>
        /// SnapTracking is the last field initialized, because static initializers run in textual
        /// order.
        /// </summary>
        internal static System.Drawing.Bitmap SnapTracking = MiviTro.Serialize.vdResourceManager.GetResourceBitmap(typeof(ResourcesEx), "SnapTracking.png", ResorcePath, "", false);



	}
}

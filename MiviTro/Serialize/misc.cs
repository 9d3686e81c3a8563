using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;


namespace MiviTro.Serialize
{
    /// <summary>
    /// Delegate to define that will be invoked when a handle cannot be set.
    /// </summary>
    /// <param name="sender">
    /// A <see cref="System.Object"/> that represents the sender object that rises the emvent. 
    /// It usually represent the vdDocument.
    /// </param>
    /// <param name="previusSavingObject">
    /// A <see cref="System.Object"/> that represents the previous Saving Object more 
    /// information can be found in <see cref="MiviTro.Serialize.IVDSaveableObjects"/>.
    /// </param>
    /// <param name="SavingObject">
    /// A <see cref="System.Object"/> that represents the Saving Object that cannot 
	/// have the specified handle more information can be found 
    /// in <see cref="MiviTro.Serialize.IVDSaveableObjects"/>.
    /// </param>
    /// <param name="reson">
    /// A <see cref="MiviTro.Serialize.ModifyHandlereason"/> that represents the 
    /// error code that cause this event to be invoked.
    /// </param>
    /// <param name="id">
    /// A <see cref="System.UInt64"/> that represents the id.
    /// </param>
    /// <param name="handleValueFixed">
    /// A <see cref="System.Boolean "/> that is an input output variable and should be 
    /// true if the new handle has been set.
    /// </param>
    public delegate void ModifyHandleEventHandler(object sender, object previusSavingObject, object SavingObject, ulong id, ModifyHandlereason reson, ref bool handleValueFixed);
    /// <summary>
    /// Defines the reason that SetHandle of the <see cref="MiviTro.Serialize.IVDSaveableObjects"/> failed.
    /// </summary>
    public enum ModifyHandlereason
    {
        /// <summary>
        /// Invalid value, handle is duplicate.
        /// </summary>
        Dublicate,
        /// <summary>
        /// Invalid value, handle is zero.
        /// </summary>
        IsZero,
    }
}

namespace MiviTro.Serialize
{
    /// <summary>
    /// Enumerator defines the attributes that can be used when exporting a drawing.
    /// </summary>
    [Flags]
    [System.ComponentModel.TypeConverter(typeof(MiviTro.Serialize.EnumTypeConverter))]
    [System.ComponentModel.Editor(typeof(MiviTro.Serialize.FlagEnumUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ComVisible(true)]
    public enum vdExportFlagsEnum
    {
        /// <summary>
        /// Zero sets no bit, so this value means no export option is chosen. Each added member must
        /// be a distinct power of two so that it can be combined with UseStreamedArrays through
        /// bitwise OR and tested with HasFlag.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Use Streamed arrays 
        /// </summary>
        UseStreamedArrays = 1,
        /// <summary>
        /// The objects are written for a script.
        /// </summary>
        ExportForScript = 2,
        /// <summary>
        /// The drawing is written for the database of the product.
        /// </summary>
        DB_MIVITRO = 4,
    }
}

using System.ComponentModel;
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Actions
{
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ComVisible(true)]
    public enum AcceptedPointsFlag
    {
        /// <summary>
        /// All is 0 and therefore the default value of this enum.
        /// </summary>
        All,
        OsnapsOnly,
        /// <summary>The names SimpleCAD's snappoints command toggles: None accepts every point as All does,
        /// Grid only the snapped ones as OsnapsOnly does.</summary>
        None = All,
        Grid = OsnapsOnly
    }

}

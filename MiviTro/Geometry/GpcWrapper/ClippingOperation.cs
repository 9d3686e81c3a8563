using System;
using System.Runtime.InteropServices;
using MiviTro.Geometry;
using MiviTro.Serialize;
using System.ComponentModel;
using System.Drawing.Design;

namespace MiviTro.Geometry.GpcWrapper
{
    #region public enum ClippingOperation
    /// <summary>
    /// Enum used to define the desired clipping opeartion
    /// </summary>
    [ComVisible(true)]
    [TypeConverter(typeof(EnumTypeConverter))]
    [Editor(typeof(FlagEnumUIEditor), typeof(UITypeEditor))]
    public enum ClippingOperation
    {
        /// <summary>
        /// The numeric values are part of the public contract, since the enum is visible to COM
        /// callers; renumbering a member changes what existing clients request.
        /// </summary>
        Difference = 0,
        Intersection = 1,
        XOr = 2,
        Union = 3,
        // the name vdCurves and vdPolyCurves use
        UNION = Union,
        // the names vd3pTriangle and the solid model use
        InclusiveOr = Union,
        GPC_XOR = XOr
    }
    #endregion
}

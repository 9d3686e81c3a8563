/*
 * COM-visible text-derived contract for an attribute: tag and value strings, visibility, constant
 * and locked-position flags, a read-only IsMText and BoxWidth.
 */
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true),
    Guid("B3B60C3E-A471-4529-A4ED-F667E4F58BA7")]
    public interface IvdAttrib : IvdText
    {
        bool InVisibleMode { get; set; }
        bool IsConstant { get; set; }
        string TagString { get; set; }
        string ValueString { get; set; }
        bool IsLockedPosition { get; set; }
        bool IsMText { get;}
        double BoxWidth { get; set; }
    } ;
}

/*
 * COM-visible text-derived contract for an attribute definition, like IvdAttrib but with a
 * PromptString and without IsMText or BoxWidth.
 */
using System.Runtime.InteropServices;
using MiviTro.Serialize;

namespace MiviTro.Professional.vdFigures
{
    [ComVisible(true),
    Guid("826F80DB-3082-4F1F-8997-559DE9EFB61D")]
    public interface IvdAttribDef : IvdText
    {
        bool InVisibleMode { get; set; }
        bool IsConstant { get; set; }
        string PromptString { get; set; }
        string TagString { get; set; }
        string ValueString { get; set; }
        bool IsLockedPosition { get; set; }
    } ;
}

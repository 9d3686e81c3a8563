/*
 * Message ids counting up from CDM_FIRST, 1124: GETSPEC is 1124, SETDEFEXT is 1130.
 */
namespace Win32Types
{
    internal enum DialogChangeProperties : uint
    {
        CDM_FIRST = 0x0400 + 100,
        CDM_GETSPEC = CDM_FIRST,
        CDM_GETFILEPATH,
        CDM_GETFOLDERPATH,
        CDM_GETFOLDERIDLIST,
        CDM_SETCONTROLTEXT,
        CDM_HIDECONTROL,
        CDM_SETDEFEXT
    }
}

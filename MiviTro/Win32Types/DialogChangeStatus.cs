/*
 * Notification codes counting down from CDN_FIRST, 0xFFFFFDA7, the uint pattern of -601;
 * CDN_INCLUDEITEM is CDN_FIRST - 7.
 */
namespace Win32Types
{
    internal enum DialogChangeStatus : uint
    {
        CDN_FIRST = (0xffffffff - 600),
        CDN_INITDONE = CDN_FIRST,
        CDN_SELCHANGE = CDN_FIRST - 1,
        CDN_FOLDERCHANGE = CDN_FIRST - 2,
        CDN_SHAREVIOLATION = CDN_FIRST - 3,
        CDN_HELP = CDN_FIRST - 4,
        CDN_FILEOK = CDN_FIRST - 5,
        CDN_TYPECHANGE = CDN_FIRST - 6,
        CDN_INCLUDEITEM = CDN_FIRST - 7
    }
}

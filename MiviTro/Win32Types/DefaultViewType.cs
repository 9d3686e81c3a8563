/*
 * View values, each matching the FolderViewMode member of similar name.
 */
namespace Win32Types
{
    internal enum DefaultViewType
    {
        Icons = 28713,
        List = 28715,
        Details = 28716,
        Thumbnails = 28717,
        Tiles = 28718
    }
}

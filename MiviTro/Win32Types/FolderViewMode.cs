/*
 * View modes 28712 to 28719; Icon through Title share values with DefaultViewType.
 */
namespace Win32Types
{
    internal enum FolderViewMode
    {
        Default = 28712,
        Icon = 28713,
        SmallIcon = 28714,
        List = 28715,
        Details = 28716,
        Thumbnails = 28717,
        Title = 28718,
        Thumbstrip = 28719
    }
}

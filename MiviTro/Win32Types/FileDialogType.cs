/*
 * Chooses between an open dialog (0) and a save dialog (1).
 */
namespace Win32Types
{
    internal enum FileDialogType
    {
        OpenFileDlg = 0,
        SaveFileDlg = 1
    }
}

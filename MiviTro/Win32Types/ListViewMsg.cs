/*
 * Offsets from LVM_FIRST, 0x1000; LVM_INSERTITEM is 0x1000 + 77 = 0x104D.
 */
namespace Win32Types
{
    internal enum ListViewMsg : uint
    {
        LVM_FIRST = 0x1000,
        LVM_GETHEADER = LVM_FIRST + 31,
        LVM_SETITEM = LVM_FIRST + 76,
        LVM_INSERTITEM = LVM_FIRST + 77
    }
}

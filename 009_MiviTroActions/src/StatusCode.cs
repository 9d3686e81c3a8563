using System.Runtime.InteropServices;

namespace MiviTro.Actions
{
    [ComVisible(true)]
    public enum StatusCode
    {
        /// <summary>
        /// Member order fixes the numeric values (Cancel is 0), which COM clients see.
        /// </summary>
        Cancel,
        Success,
        Other,
        // other names callers use for the same results
        Succeeded = Success, finished = Success, FINISHED = Success, Normal = Success, Done = Success, OK = Success, MouseLeftPressed = Success, Calculate = Success,
        failed = Cancel, Failed = Cancel, Error = Cancel, exit = Cancel, UserExit = Cancel,
        Running = Other,
    }
}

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
        /// <summary>A command could not go on this way (zoom window: not a perspective view); the caller may try another.</summary>
        failed,
        /// <summary>The user ended a command (zoom window: a pick cancelled; line: Enter or Close).</summary>
        exit,
        // other names callers use for the same results
        Succeeded = Success, finished = Success, FINISHED = Success, Normal = Success, Done = Success, OK = Success, MouseLeftPressed = Success, Calculate = Success,
        Failed = failed, Error = failed, UserExit = exit,
        Running = Other,
    }
}

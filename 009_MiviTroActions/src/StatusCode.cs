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
        Other
    }
}

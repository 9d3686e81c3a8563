/*
 * A ListView kept out of the designer and toolbox, with double buffering fixed on and full-trust
 * and window permissions asserted.
 */
using System.Windows.Forms.Design;
using System.Security.Permissions;
using System.ComponentModel;

namespace MiviTro.Professional.Dialogs
{
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
    [UIPermission(SecurityAction.Assert, Window = UIPermissionWindow.AllWindows)]
    public class vdInternalListView : System.Windows.Forms.ListView
    {
        /// <summary>
        /// The setter ignores the given value and stores true, so double buffering cannot be
        /// switched off.
        /// </summary>
        protected override bool DoubleBuffered { get { return true; } set { base.DoubleBuffered = true; } }
    }
}

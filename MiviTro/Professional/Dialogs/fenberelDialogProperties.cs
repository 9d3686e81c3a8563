/*
 * Keeps one form start position and one screen point in static fields, so the whole process shares
 * a single pair through plain getters and setters.
 */
using System.Windows.Forms;
using System.Drawing;
namespace MiviTro.Professional.Dialogs
{
    public static class fenberelDialogProperties
    {
        /// <summary>
        /// Holds the Windows default placement until a caller assigns another value.
        /// </summary>
        private static FormStartPosition mStartPosition = FormStartPosition.WindowsDefaultLocation;
        private static Point mLocation = new System.Drawing.Point(0,0);

        public static System.Drawing.Point Location
        {
            get 
            {
                // Point is a struct, so callers get a copy; changing its X or Y leaves the stored
                // point unchanged unless assigned back.
                return mLocation; 
            }
            set 
            { 
                mLocation = value;
            }
        }

        /// <summary>StartPosition</summary>
        public static FormStartPosition StartPosition
        {
            get
            {
                return mStartPosition;
            }
            set
            {
                mStartPosition = value;
            }
        }
    }
}

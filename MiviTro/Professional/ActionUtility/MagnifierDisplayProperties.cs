/*
 * Holds a color and a transparency value for the magnifier perigram, with no checks on either
 * value.
 */
using System.Drawing;
using System.Drawing.Design;


using MiviTro.Serialize;



namespace MiviTro.Professional.ActionUtility
{
    public class MagnifierDisplayProperties
    {
        /// <summary>
        /// Starts out as Transparent, and the transparency value starts at 96.
        /// </summary>
        Color mMagnifierPerigramColor = Color.Transparent;
        int mMagnifierPerigramTransparency = 96;

        public MagnifierDisplayProperties()
        {

        }

        public Color MagnifierPerigramColor
        {
            get { return mMagnifierPerigramColor; }
            set { mMagnifierPerigramColor = value; }
        }

        public int MagnifierPerigramTransparency
        {
            get { return mMagnifierPerigramTransparency; }
            set { mMagnifierPerigramTransparency = value; }
        }
    }
}

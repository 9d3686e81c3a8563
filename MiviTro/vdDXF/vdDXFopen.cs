//   AutoCAD DXF File open support 

using System;
using System.Text;
using MiviTro.Professional.vdObjects;
using MiviTro.Geometry;
using MiviTro.Professional.vdFigures;
using System.IO;
using MiviTro.Serialize;
using MiviTro.Professional.Constants;
using System.Drawing.Imaging;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using System.Data;

namespace vdDXF
{
    public  partial  class vdDXFopen
    {
        // The code page of the drawing ($DWGCODEPAGE) and the one the text was read with.
        private Encoding encoder = null;
        private Encoding Initialencoder = Encoding.Default;
        private string ConvertString(string str)
        {
            // Text is re-decoded only when the drawing's code page is known, the text has no "\M+"
            // marker and it was not read as UTF-8.
            if (encoder!=null && str.IndexOf("\\M+") == -1 && Initialencoder!=Encoding.UTF8)
            {
                // Turns the characters back into bytes with the reading encoding so they can be
                // decoded again with the drawing's code page.
                byte[] bytes = Initialencoder.GetBytes(str.ToCharArray());
                str = encoder.GetString(bytes);
            }
            // Each "^M^J" pair becomes a CRLF line break before the final conversion.
            if (str.Contains("^M^J"))
                str = str.Replace("^M^J", "\r\n");
            return MiviTro.Professional.Serialize.vdfReader.ConvertString(str);
        }
        /// <summary>
        /// The three reserved names are matched case-insensitively. Other names go through the
        /// collection lookup, and a name that is not found is added.
        /// </summary>
        private vdLineType ConvertLineType(string penstyle, vdLineTypes linetypes)
        {
            switch ((penstyle.ToUpper(System.Globalization.CultureInfo.InvariantCulture)))
            {
                case "BYBLOCK":
                    return linetypes.ByBlock;
                case "BYLAYER":
                    return linetypes.ByLayer;
                case "CONTINUOUS":
                    return linetypes.Solid;
                default:
                    if (linetypes.FindName(penstyle) != null)
                        return linetypes.FindName(penstyle);
                    break;
            }
            // An empty name not found by lookup maps to Solid instead of being added.
            if (penstyle == "")
                return linetypes.Solid;
            return linetypes.Add(penstyle);
        }
        private short fixcolor(short color)
        {
            // Swaps codes 0 and 256, so 0 gives 256 and 256 gives 0. Other codes, such as 7, pass
            // through unchanged.
            if (color == 0)
                return 256;
            if (color == 256)
                return 0;
            return color;
        }

       
    }
}

/*
 * Holds one pen of a print style table and maps the colors of figures to printed colors. A style
 * starts with the values of Initialize, under which IsEmpty is true. Otherwise PrintColor
 * replaces, grays and fades a color, in that order. Index ties the style to its place in a table
 * and is kept apart from the values that CopyFrom copies.
 */
using System;
using System.ComponentModel;
using MiviTro.Serialize;
using MiviTro.Render;

namespace MiviTro.Professional.vdObjects
{
    /// <summary>The pen a color index of the drawing is printed with (an entry of a vdPrintStyleTable).</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class vdPrintStyle : IvdPrintStyle, IvdPrintStyleValues, IVDSerialise
    {
        /// <summary>
        /// Stays -1 until a table gives the style its place; ToString then shows "Color 0".
        /// </summary>
        int mIndex = -1;

        public vdPrintStyle()
        {
            Initialize();
        }

        internal vdPrintStyle(int index) : this()
        {
            mIndex = index;
        }

        [Browsable(false)]
        public int Index { get { return mIndex; } internal set { mIndex = value; } }
        /// <summary>
        /// Expected in 0 to 255: PrintColor passes these to Color.FromArgb, which throws outside
        /// that range.
        /// </summary>
        public int red { get; set; }
        public int green { get; set; }
        public int blue { get; set; }
        /// <summary>When set the figures are printed with red, green, blue instead of their own color.</summary>
        public bool useColor { get; set; }
        /// <summary>0 (white) to 100 (the color itself).</summary>
        public int Intensity { get; set; }
        public bool GrayScale { get; set; }
        /// <summary>The line weight in millimetres (0 or less: the figure's own).</summary>
        public double LineWeight { get; set; }
        public string Description { get; set; }
        public PSFillStyleFlag FillStyle { get; set; }
        public PSLineTypeFlag LineType { get; set; }

        /// <summary>True while the style changes nothing.</summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            // Initialize sets exactly these values, so a new style is empty; Description,
            // FillStyle and LineType are not looked at.
            get { return !useColor && Intensity == 100 && !GrayScale && LineWeight <= 0.0; }
        }

        /// <summary>The color a figure of color is printed in: red, green, blue when useColor, gray when GrayScale, faded toward white by Intensity.</summary>
        public System.Drawing.Color PrintColor(System.Drawing.Color color)
        {
            // Alpha is always kept from the figure's color.
            if (useColor) color = System.Drawing.Color.FromArgb(color.A, red, green, blue);
            // l is the luminance with weights 0.299, 0.587, 0.114 in integer thousandths, taken
            // after any replacement by useColor; Intensity is clamped to 0..100. Example: (200,
            // 100, 50) gives (59800 + 58700 + 5700) / 1000 = 124.
            int l = (color.R * 299 + color.G * 587 + color.B * 114) / 1000, i = Math.Max(0, Math.Min(100, Intensity));
            if (GrayScale) color = System.Drawing.Color.FromArgb(color.A, l, l, l);
            // Each channel moves toward 255 by the missing intensity. With Intensity 50, R 200
            // gives 255 - 55 * 50 / 100 = 228; Intensity 100 leaves the color as it is and 0 gives
            // white.
            return System.Drawing.Color.FromArgb(color.A, 255 - (255 - color.R) * i / 100, 255 - (255 - color.G) * i / 100, 255 - (255 - color.B) * i / 100);
        }

        internal void setIndex(int index, vdPrintStyleTable table)
        {
            // Only the index is kept.
            mIndex = index;
        }

        public void CopyFrom(vdPrintStyle from)
        {
            if (from == null) return;
            // The index is not copied, so the style keeps its own place.
            red = from.red; green = from.green; blue = from.blue; useColor = from.useColor; Intensity = from.Intensity;
            GrayScale = from.GrayScale; LineWeight = from.LineWeight; Description = from.Description; FillStyle = from.FillStyle; LineType = from.LineType;
        }

        /// <summary>Gives the style its empty values.</summary>
        public void Initialize()
        {
            red = green = blue = 0;
            useColor = false;
            Intensity = 100;
            GrayScale = false;
            // -1 means the figure's own weight, as any value of 0 or less does.
            LineWeight = -1.0;
            Description = "";
            FillStyle = default(PSFillStyleFlag);
            LineType = default(PSLineTypeFlag);
        }

        public void Serialize(Serializer serializer)
        {
            // Index is written with the values, so a style read back knows its place.
            serializer.Serialize(mIndex, "Index");
            serializer.Serialize(red, "red");
            serializer.Serialize(green, "green");
            serializer.Serialize(blue, "blue");
            serializer.Serialize(useColor, "useColor");
            serializer.Serialize(Intensity, "Intensity");
            serializer.Serialize(GrayScale, "GrayScale");
            serializer.Serialize(LineWeight, "LineWeight");
            serializer.Serialize(Description, "Description");
        }

        public bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
        {
            switch (fieldname)
            {
                case "Index": mIndex = Convert.ToInt32(value); break;
                case "red": red = Convert.ToInt32(value); break;
                case "green": green = Convert.ToInt32(value); break;
                case "blue": blue = Convert.ToInt32(value); break;
                case "useColor": useColor = Convert.ToBoolean(value); break;
                case "Intensity": Intensity = Convert.ToInt32(value); break;
                case "GrayScale": GrayScale = Convert.ToBoolean(value); break;
                case "LineWeight": LineWeight = Convert.ToDouble(value); break;
                case "Description": Description = (string)value; break;
                // An unknown name returns false.
                default: return false;
            }
            return true;
        }

        public override string ToString()
        {
            // One-based, so Index 0 shows as "Color 1".
            return "Color " + (mIndex + 1).ToString();
        }
    }
}

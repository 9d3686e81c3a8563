using System.Drawing;

namespace MiviTro.Render
{
    /// <summary>Palettes for vdImageDef.SelectPalette.</summary>
    public static class ImagePalette
    {
        /// <summary>numColors gray levels from black to white; 0 gives null (no palette: the image stays as it is).</summary>
        public static Color[] DefaultGrayPallete(int numColors)
        {
            if (numColors <= 0) return null;
            if (numColors == 1) return new Color[] { Color.Black };
            Color[] palette = new Color[numColors];
            for (int i = 0; i < numColors; i++)
            {
                int v = i * 255 / (numColors - 1);
                palette[i] = Color.FromArgb(v, v, v);
            }
            return palette;
        }
    }
}

namespace MiviTro.Professional.vdObjects
{
    /// <summary>
    /// Defines the palette style.
    /// </summary>
    internal enum PaleteStyle
    {
        /// <summary>
        /// The all colors palette style.
        /// </summary>
        AllColors = 1,
        /// <summary>
        /// The standard only color palette style.
        /// </summary>
        Standard = 2,
        /// <summary>
        /// The gray shades only color palette style.
        /// </summary>
        GrayShades = 3,
    }
}

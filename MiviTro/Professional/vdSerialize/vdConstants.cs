namespace MiviTro.Professional.vdSerialize
{
    /// <summary>
    /// Constants shared by the type converters and lists of the drawing model.
    /// </summary>
    public static class vdConstants
    {
        /// <summary>Ends the unique part of a displayed table name; what follows it is only shown, not part of the name.</summary>
        public const char UniqEnd = '\u0001';
    }
}

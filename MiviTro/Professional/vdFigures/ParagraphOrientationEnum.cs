/*
 * Internal paragraph alignment choices, with None as the zero default.
 */
namespace MiviTro.Professional.vdFigures
{
    internal enum ParagraphOrientationEnum : int
    {
        None = 0,
        Right = 1,
        Left = 2,
        Center = 3,
    }
}

/*
 * Exposes a StartUp flag that always reads true and discards assignments.
 */
namespace MiviTro.SolidModel
{
    public static class Dump
    {
        public static bool StartUp { get => true; set { } }
    }
}

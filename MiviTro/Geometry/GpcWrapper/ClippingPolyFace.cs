namespace MiviTro.Geometry.GpcWrapper
{
    /// <summary>
    /// A polyface built from the triangle strips of the clipper. Each facelist record is 5 ints:
    /// four one-based indexes into vertices (a triangle repeats its third one) and a color, -1 for none.
    /// </summary>
    public class ClippingPolyFace
    {
        public gPoints vertices = new gPoints();
        public Int32Array facelist = new Int32Array();
    }
}

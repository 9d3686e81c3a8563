using System.Drawing;

namespace MiviTro.Render
{
    /// <summary>
    /// Colors of a polyface. An indexed table keys each color by a vertex index (zero-based),
    /// otherwise the key is an elevation (the vertex z) and colors between keys are blended.
    /// </summary>
    public interface IElevatedColors
    {
        int Count { get;}
        bool IsIndexed{get;set;}
        Color GetAt(double Elevation,Color defaultValue);
        void SetAt(double Elevation,Color colorValue);
    }
}

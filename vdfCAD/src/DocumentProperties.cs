using System.Windows.Forms;

namespace MiviTro.Villa
{
    /// <summary>The program settings kept for the drawings: the side of the properties panel and the grid's selection limit.</summary>
    public class DocumentProperties
    {
        public DockStyle mSide = DockStyle.Right;
        public int MaxSelectedObjectDisplay = 100;
    }
}

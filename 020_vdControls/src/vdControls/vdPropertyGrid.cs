using System.Windows.Forms;

namespace vdControls
{
	/// <summary>The property grid of the framed control.</summary>
	public class vdPropertyGrid : PropertyGrid
	{
		/// <summary>Reads the values of the selected object again.</summary>
		public void RefreshGrid()
		{
			Refresh();
		}
	}
}

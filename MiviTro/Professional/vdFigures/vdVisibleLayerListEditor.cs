namespace MiviTro.Professional.vdFigures
{
	//SUPPRESS293	
    /// <summary>
    /// vdVisibleLayerListEditor
    /// </summary>
	public class vdVisibleLayerListEditor : vdFrozenListEditor
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public vdVisibleLayerListEditor()
		{
		}		
	}
}

namespace MiviTro.Render
{
	/// <summary>The Draw3DFlag values by the names the OpenGL list render uses.</summary>
	public static class Figure3D
	{
		/// <summary>The figure is left out of the 3d lists.</summary>
		public const Draw3DFlagEnum Draw3DNever = Draw3DFlagEnum.ExcludeFrom3DList;
	}
}

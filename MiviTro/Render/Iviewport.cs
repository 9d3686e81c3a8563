using MiviTro.Geometry;

namespace MiviTro.Render
{
	/// <summary>
	/// A viewport of a layout: the layout's renderer it is drawn in and the boundary, in world
	/// coordinates of that renderer, its drawing is clipped to.
	/// </summary>
	public interface Iviewport
	{
		vdRender LayoutRender { get; }
		gPoints ClipBoundaryPoints { get; }
		bool IsVisible();
	}
}

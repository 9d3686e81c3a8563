using System;
using MiviTro.Geometry;
using MiviTro.Render;

namespace MiviTro.DrawElements
{
	/// <summary>
	/// A circle as a renderer draws it (markers of the actions).
	/// </summary>
	public class grCircle : IDrawable
	{
		public gPoint Center = new gPoint();
		public double Radius;

		public vdRender.DrawStatus Draw(vdRender render)
		{
			render.DrawArc(this, Center, 0.0, 2.0 * Math.PI, Radius);
			return render.StatusDraw;
		}
	}
}

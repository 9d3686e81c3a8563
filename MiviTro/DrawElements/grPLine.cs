using System;
using MiviTro.Geometry;
using MiviTro.Render;

namespace MiviTro.DrawElements
{
	/// <summary>
	/// A polyline as a renderer draws it (the boundary loops of a grHatch).
	/// </summary>
	public class grPLine : IDrawable
	{
		gPoints mPoints;

		public grPLine()
		{
		}

		public grPLine(gPoints points)
		{
			mPoints = points;
		}

		public gPoints Points
		{
			get
			{
				if (mPoints == null) mPoints = new gPoints();
				return mPoints;
			}
			set { mPoints = value; }
		}

		public vdRender.DrawStatus Draw(vdRender render)
		{
			render.DrawPLine(this, Points);
			return render.StatusDraw;
		}
	}
}

using System;
using System.Drawing;

using MiviTro.Generics;

namespace MiviTro.Render
{
	/// <summary>
	/// The pens of a document's color indexes as a renderer draws them, with the background and
	/// forground colors of the view.
	/// </summary>
	public class SystemPalette : vdGdiPenStyles
	{
		Color mBackground = Color.White;
		Color mForground = Color.Black;

		public Color Background
		{
			get { return mBackground; }
			set { mBackground = value; }
		}

		/// <summary>
		/// The color drawn where an item's color is the background's: black on a light
		/// background, white on a dark one.
		/// </summary>
		public Color Forground
		{
			get { return mForground; }
			set { mForground = value; }
		}

		/// <summary>
		/// Sets the background, and fixes the forground and every pen of the background's color
		/// to the color that shows on it.
		/// </summary>
		public void SetBkColorFixForground(Color background)
		{
			mBackground = background;
			mForground = (background.GetBrightness() > 0.5f) ? Color.Black : Color.White;
			foreach (vdGdiPenStyle pen in this)
			{
				if (pen != null && pen.color.ToArgb() == background.ToArgb()) pen.color = mForground;
			}
		}
	}
}

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace MiviTro.Render
{
	/// <summary>
	/// An image that renderers draw: the bitmap, the color drawn transparent and how it is
	/// scaled.
	/// </summary>
	public class ImageBind
	{
		public enum ImageInterpolationMode
		{
			NearestNeighbor = 0,
			Bilinear = 1,
			HighQualityBicubic = 2,
		}

		Bitmap mBitmap = null;
		Color mTransparency = Color.Empty;
		ImageInterpolationMode mInterpolationMode = ImageInterpolationMode.Bilinear;

		public ImageBind()
		{
		}

		public ImageBind(Bitmap bitmap)
		{
			mBitmap = bitmap;
		}

		/// <summary>
		/// Loads the image file; a file that cannot be read leaves no image.
		/// </summary>
		public void SelectImage(string filename)
		{
			mBitmap = null;
			if (string.IsNullOrEmpty(filename) || !System.IO.File.Exists(filename)) return;
			try
			{
				using (Image img = Image.FromFile(filename))
					mBitmap = new Bitmap(img);
			}
			catch (OutOfMemoryException) { }
			catch (ArgumentException) { }
		}

		public bool IsValid()
		{
			return mBitmap != null;
		}

		public int Width
		{
			get { return (mBitmap != null) ? mBitmap.Width : 0; }
		}

		public int Height
		{
			get { return (mBitmap != null) ? mBitmap.Height : 0; }
		}

		/// <summary>
		/// The color of the image that is drawn transparent; empty draws every pixel.
		/// </summary>
		public Color Transparency
		{
			get { return mTransparency; }
			set { mTransparency = value; }
		}

		public ImageInterpolationMode InterpolationMode
		{
			get { return mInterpolationMode; }
			set { mInterpolationMode = value; }
		}

		internal InterpolationMode GdiInterpolationMode
		{
			get
			{
				switch (mInterpolationMode)
				{
					case ImageInterpolationMode.NearestNeighbor: return System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
					case ImageInterpolationMode.HighQualityBicubic: return System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					default: return System.Drawing.Drawing2D.InterpolationMode.Bilinear;
				}
			}
		}

		public Bitmap GetBitmap()
		{
			return mBitmap;
		}

		/// <summary>
		/// The attributes the image is drawn with: Transparency keyed out and every pixel's alpha
		/// multiplied by alpha/255.
		/// </summary>
		internal ImageAttributes GetImageAttributes(byte alpha)
		{
			ImageAttributes attr = new ImageAttributes();
			attr.SetWrapMode(WrapMode.TileFlipXY);
			if (!mTransparency.IsEmpty) attr.SetColorKey(mTransparency, mTransparency);
			if (alpha != 255)
			{
				ColorMatrix cm = new ColorMatrix();
				cm.Matrix33 = alpha / 255.0f;
				attr.SetColorMatrix(cm);
			}
			return attr;
		}
	}
}

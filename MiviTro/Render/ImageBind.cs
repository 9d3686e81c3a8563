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
				using (System.Drawing.Image img = System.Drawing.Image.FromFile(filename))
					mBitmap = new Bitmap(img);
			}
			catch (OutOfMemoryException) { }
			catch (ArgumentException) { }
		}

		/// <summary>
		/// Takes the given bitmap as the image.
		/// </summary>
		public void SelectImage(Bitmap bitmap)
		{
			mBitmap = bitmap;
		}

		/// <summary>
		/// The bitmap of the image; null when none is loaded.
		/// </summary>
		public Bitmap Image
		{
			get { return mBitmap; }
		}

		/// <summary>
		/// Changes the colors of bmp in place: gray scale, sepia, invert, brightness and contrast (-100..100), color shifts
		/// (-255..255) and gamma per channel. rawbytes receives the resulting 32 bit ARGB pixels (B, G, R, A per pixel).
		/// </summary>
		public static void ApplyEffects(Bitmap bmp, bool grayScale, bool sepia, bool invert, int brightness, int contrast, int red, int green, int blue, double redGamma, double greenGamma, double blueGamma, out byte[] rawbytes)
		{
			rawbytes = null;
			if (bmp == null) return;
			Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
			BitmapData data = bmp.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int n = data.Stride * data.Height;
			byte[] px = new byte[n];
			System.Runtime.InteropServices.Marshal.Copy(data.Scan0, px, 0, n);
			double cf = (100.0 + contrast) / 100.0;
			cf *= cf;
			for (int i = 0; i + 3 < n; i += 4)
			{
				double b = px[i], g = px[i + 1], r = px[i + 2];
				if (grayScale)
					r = g = b = 0.299 * r + 0.587 * g + 0.114 * b;
				if (sepia)
				{
					double tr = 0.393 * r + 0.769 * g + 0.189 * b, tg = 0.349 * r + 0.686 * g + 0.168 * b, tb = 0.272 * r + 0.534 * g + 0.131 * b;
					r = tr; g = tg; b = tb;
				}
				if (invert) { r = 255 - r; g = 255 - g; b = 255 - b; }
				r += brightness * 2.55 + red; g += brightness * 2.55 + green; b += brightness * 2.55 + blue;
				r = ((r / 255.0 - 0.5) * cf + 0.5) * 255.0; g = ((g / 255.0 - 0.5) * cf + 0.5) * 255.0; b = ((b / 255.0 - 0.5) * cf + 0.5) * 255.0;
				px[i + 2] = Channel(r, redGamma);
				px[i + 1] = Channel(g, greenGamma);
				px[i] = Channel(b, blueGamma);
			}
			System.Runtime.InteropServices.Marshal.Copy(px, 0, data.Scan0, n);
			bmp.UnlockBits(data);
			rawbytes = px;
		}
		static byte Channel(double v, double gamma)
		{
			v = v < 0 ? 0 : (v > 255 ? 255 : v);
			if (gamma > 0 && gamma != 1.0) v = 255.0 * Math.Pow(v / 255.0, 1.0 / gamma);
			return (byte)(v < 0 ? 0 : (v > 255 ? 255 : v));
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
		/// The part of the image inside sourceRect (pixels; null or empty: the whole image) and its width / height.
		/// </summary>
		public Bitmap GetBitmap(vdRectangle sourceRect, out double aspect)
		{
			aspect = 1.0;
			if (mBitmap == null) return null;
			Bitmap ret = mBitmap;
			if (sourceRect != null && !sourceRect.IsEmpty)
			{
				Rectangle r = Rectangle.Intersect(new Rectangle(sourceRect.Left, sourceRect.Top, sourceRect.Width, sourceRect.Height), new Rectangle(0, 0, mBitmap.Width, mBitmap.Height));
				if (r.Width > 0 && r.Height > 0 && r.Size != mBitmap.Size)
					ret = mBitmap.Clone(r, mBitmap.PixelFormat);
			}
			if (ret.Height > 0) aspect = (double)ret.Width / ret.Height;
			return ret;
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

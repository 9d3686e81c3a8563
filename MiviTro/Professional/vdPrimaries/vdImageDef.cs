/*
 * Wraps a bitmap in an ImageBind and decides where it comes from: the file named by FileName, read
 * lazily on the first Image access, or pixels kept in the object when the embedded flag is set.
 * SelectPalette, ApplyEffects and ApplyRotationFlip each build a new bitmap from the current one,
 * select it into the ImageBind and set the embedded flag, since the result no longer matches the
 * file. Setting FileName clears both the embedded and loaded flags, and Update clears the loaded
 * flag. Serialize writes the pixels as PNG bytes only for a valid embedded image, and DeSerialize
 * restores them and the flag.
 */
namespace MiviTro.Professional.vdPrimaries
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using MiviTro.Professional.vdObjects;
	using MiviTro.Serialize;
	using MiviTro.Render;
	using MiviTro.Professional.Exceptions;

	/// <summary>
	/// An image definition of the document: the bitmap that vdImage figures, hatches and materials draw.
	/// </summary>
	[TypeConverter(typeof(ImageDefTypeConverter))]
	[System.Runtime.InteropServices.ComVisible(true),
	System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None),
	System.Runtime.InteropServices.Guid("9E2B7C41-3D55-4F0A-8B6E-2A1C9D7F5E03")]
	public sealed class vdImageDef : vdPrimary
	{
		private string mName = "";
		private string mFileName = "";
		private bool mVisibleOnForms = true;
		/// <summary>
		/// When true, the Image getter does not read the file and Serialize writes the pixels.
		/// </summary>
		private bool mIsEmbedded = false;
		[IgnoreFromObjectWalker]
		private ImageBind mImage = new ImageBind();
		/// <summary>
		/// Set once a read from the file has been tried, so a failed or empty read is not repeated
		/// on each Image access; FileName and Update clear it.
		/// </summary>
		private bool mLoaded = false;

		public vdImageDef()
		{
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("Name"), GlobalizedDescription("Get/Set the name of the image definition.")]
		public string Name
		{
			get { return mName == null ? "" : mName; }
			set
			{
				// An equal name ends the setter early; the comparison is culture-invariant and
				// case-sensitive.
				if (string.Compare(value, mName, StringComparison.InvariantCulture) == 0) return;
				if (!RaiseOnBeforeModify("Name", value)) return;
				vdCollections.vdImages col = Owner as vdCollections.vdImages;
				if (col == null && Document != null && Document.Images.FindItem(this)) col = Document.Images;
				if (col != null)
				{
					// Another definition already using the new name makes this throw
					// CannotRenameException, after the before-modify event has run; finding this
					// object itself is allowed.
					vdImageDef found = col.FindName(value);
					if (found != null && !object.ReferenceEquals(found, this))
						throw new CannotRenameException(value);
					// DictRename gets the old Name, because mName only changes below.
					col.DictRename(this, Name, value);
				}
				AddHistory("Name", value);
				mName = value;
				RaiseOnAfterModify("Name");
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("FileName"), GlobalizedDescription("Get/Set the file the image is read from.")]
		public string FileName
		{
			get { return mFileName == null ? "" : mFileName; }
			set
			{
				if (string.Compare(value, mFileName, StringComparison.InvariantCulture) == 0) return;
				if (!RaiseOnBeforeModify("FileName", value)) return;
				AddHistory("FileName", value);
				mFileName = value;
				// A new file name ends embedding, so the embedded pixels stop being saved, and
				// marks the image as not loaded.
				mIsEmbedded = false;
				mLoaded = false;
				RaiseOnAfterModify("FileName");
			}
		}

		/// <summary>The image that is drawn; read from FileName the first time it is asked.</summary>
		[Browsable(false)]
		public ImageBind Image
		{
			get
			{
				// All three must hold: no read tried yet, no valid image in the ImageBind and no
				// embedded pixels.
				if (!mLoaded && !mImage.IsValid() && !mIsEmbedded)
				{
					// Set before the read so a failing read is not retried on the next access.
					mLoaded = true;
					string file = FileName;
					// With a document and a non-empty name, FindFile resolves the stored name and
					// writes the result to file; otherwise the stored name goes to SelectImage as
					// it is.
					if (Document != null && file != "")
						Document.FindFile(FileName, out file);
					mImage.SelectImage(file);
				}
				return mImage;
			}
		}

		[GlobalizedCategory("Misc"), GlobalizedDisplayName("Transparency"), GlobalizedDescription("Get/Set the color of the image that is drawn transparent.")]
		public Color Transparency
		{
			get { return mImage.Transparency; }
			set
			{
				if (!RaiseOnBeforeModify("Transparency", value)) return;
				AddHistory("Transparency", value);
				mImage.Transparency = value;
				RaiseOnAfterModify("Transparency");
			}
		}

		/// <summary>
		/// Width and Height read through Image, so asking for them can trigger the file read.
		/// </summary>
		[Browsable(false)]
		public int Width { get { return Image.Width; } }
		[Browsable(false)]
		public int Height { get { return Image.Height; } }

		[Browsable(false)]
		public bool VisibleOnForms
		{
			get { return mVisibleOnForms; }
			set { mVisibleOnForms = value; }
		}

		/// <summary>True when the bitmap is kept in the drawing instead of read from FileName.</summary>
		[Browsable(false)]
		public bool IsEmbedded { get { return mIsEmbedded; } }

		/// <summary>Keeps the current bitmap in the drawing, so it is saved with it.</summary>
		public void EmbedImage()
		{
			// Without a valid image the flag stays false and nothing is embedded.
			if (Image.IsValid())
				mIsEmbedded = true;
		}

		/// <summary>The palette of an indexed image; empty for other images.</summary>
		public Color[] GetPalette()
		{
			Bitmap bmp = Image.GetBitmap();
			// PixelFormat.Indexed is a flag bit, so this single test covers every indexed format;
			// other formats get an empty array.
			if (bmp == null || (bmp.PixelFormat & PixelFormat.Indexed) == 0)
				return new Color[0];
			return bmp.Palette.Entries;
		}

		/// <summary>Redraws the image with the nearest colors of the given palette.</summary>
		public void SelectPalette(Color[] palette)
		{
			Bitmap bmp = Image.GetBitmap();
			if (bmp == null || palette == null || palette.Length == 0) return;
			Bitmap res = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
			for (int y = 0; y < bmp.Height; y++)
				for (int x = 0; x < bmp.Width; x++)
				{
					Color c = bmp.GetPixel(x, y);
					// Nearest entry by squared RGB distance, ignoring alpha; the strict < keeps
					// the first of equal entries. Example: pixel (200,10,10) against red (255,0,0)
					// gives 55²+10²+10² = 3225 and against black 200²+10²+10² = 40200, so red
					// wins.
					Color best = palette[0];
					int bestd = int.MaxValue;
					foreach (Color p in palette)
					{
						int d = (p.R - c.R) * (p.R - c.R) + (p.G - c.G) * (p.G - c.G) + (p.B - c.B) * (p.B - c.B);
						if (d < bestd) { bestd = d; best = p; }
					}
					// The pixel keeps its own alpha with the chosen entry's RGB.
					res.SetPixel(x, y, Color.FromArgb(c.A, best));
				}
			mImage.SelectImage(res);
			mIsEmbedded = true;
		}

		/// <summary>
		/// Changes the colors of the image: gray scale, sepia, invert, brightness and contrast (-100..100), color shifts (-255..255) and gamma per channel.
		/// </summary>
		public void ApplyEffects(bool grayScale, bool sepia, bool invert, int brightness, int contrast, int red, int green, int blue, double redGamma, double greenGamma, double blueGamma)
		{
			Bitmap bmp = Image.GetBitmap();
			if (bmp == null) return;
			Bitmap res = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
			// Drawing into a new 32 bit ARGB bitmap gives the effects a fixed pixel format and
			// leaves the source bitmap as it was.
			using (Graphics g = Graphics.FromImage(res))
				g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
			byte[] raw;
			ImageBind.ApplyEffects(res, grayScale, sepia, invert, brightness, contrast, red, green, blue, redGamma, greenGamma, blueGamma, out raw);
			mImage.SelectImage(res);
			mIsEmbedded = true;
		}

		/// <summary>Rotates and flips the image.</summary>
		public void ApplyRotationFlip(vdRotateFlipTypeEnum rotateflip)
		{
			if (rotateflip == vdRotateFlipTypeEnum.RotateNoneFlipNone) return;
			Bitmap bmp = Image.GetBitmap();
			if (bmp == null) return;
			// The rotation works on a new Bitmap made from the old one; the enum value is cast
			// straight to RotateFlipType.
			Bitmap res = new Bitmap(bmp);
			res.RotateFlip((RotateFlipType)rotateflip);
			mImage.SelectImage(res);
			mIsEmbedded = true;
		}

		/// <summary>Writes the image to a file; the extension chooses the format.</summary>
		public bool Save(string filename)
		{
			Bitmap bmp = Image.GetBitmap();
			if (bmp == null || string.IsNullOrEmpty(filename)) return false;
			ImageFormat format = ImageFormat.Png;
			// The extension is lower-cased, so "plan.JPG" saves as JPEG; an unknown or missing
			// extension saves as PNG.
			string ext = Path.GetExtension(filename).ToLowerInvariant();
			if (ext == ".jpg" || ext == ".jpeg") format = ImageFormat.Jpeg;
			else if (ext == ".bmp") format = ImageFormat.Bmp;
			else if (ext == ".gif") format = ImageFormat.Gif;
			else if (ext == ".tif" || ext == ".tiff") format = ImageFormat.Tiff;
			try
			{
				bmp.Save(filename, format);
			}
			catch (Exception)
			{
				// Any exception while writing is reported as false rather than thrown.
				return false;
			}
			return true;
		}

		public override bool Deleted
		{
			get { return base.Deleted; }
			set
			{
				if (this.Deleted == value) return;
				// Only deleting is checked; a definition that InternalIsTableObjectDependOn
				// reports as in use throws CannotDeleteException.
				if (value && Document != null && Document.InternalIsTableObjectDependOn(this, true))
					throw new CannotDeleteException(this);
				base.Deleted = value;
			}
		}

		public override void Update()
		{
			// Clearing mLoaded lets the next Image access read the file again, if the ImageBind
			// then holds no valid image and nothing is embedded.
			mLoaded = false;
			base.Update();
		}

		public override void MatchProperties(vdPrimary _from, vdDocument thisdocument)
		{
			if (object.ReferenceEquals(this, _from)) return;
			base.MatchProperties(_from, thisdocument);
			vdImageDef img = _from as vdImageDef;
			if (img == null) return;
			Name = img.Name;
			// The FileName setter clears mIsEmbedded, and the source's flag is assigned only after
			// it, so this order matters.
			FileName = img.FileName;
			Transparency = img.Transparency;
			mImage.InterpolationMode = img.mImage.InterpolationMode;
			// Reading img.Image can load the source from its file; a new Bitmap is then made from
			// it so the two definitions do not select the same Bitmap object.
			Bitmap bmp = img.Image.GetBitmap();
			if (bmp != null)
				mImage.SelectImage(new Bitmap(bmp));
			mIsEmbedded = img.mIsEmbedded;
			VisibleOnForms = img.VisibleOnForms;
		}

		public override string ToString()
		{
			return Name;
		}

		public override void Serialize(Serializer serializer)
		{
			base.Serialize(serializer);
			serializer.Serialize(mName, "Name");
			serializer.Serialize(mFileName, "FileName");
			// Empty transparency and Bilinear interpolation are the defaults and are not written.
			if (!mImage.Transparency.IsEmpty)
				serializer.Serialize(mImage.Transparency.ToArgb(), "Transparency");
			if (mImage.InterpolationMode != ImageBind.ImageInterpolationMode.Bilinear)
				serializer.Serialize(mImage.InterpolationMode, "InterpolationMode");
			if (!mVisibleOnForms)
				serializer.Serialize(mVisibleOnForms, "VisibleOnForms");
			if (mIsEmbedded && mImage.IsValid())
			{
				using (MemoryStream ms = new MemoryStream())
				{
					// Embedded pixels are stored as PNG whatever the format of the file they came
					// from.
					mImage.GetBitmap().Save(ms, ImageFormat.Png);
					serializer.Serialize(ms.ToArray(), "ImageData");
				}
			}
		}

		public override bool DeSerialize(DeSerializer deserializer, string fieldname, object value)
		{
			if (base.DeSerialize(deserializer, fieldname, value)) return true;
			if (fieldname == "Name") mName = (string)value;
			else if (fieldname == "FileName") mFileName = (string)value;
			else if (fieldname == "Transparency") mImage.Transparency = Color.FromArgb((int)value);
			else if (fieldname == "InterpolationMode") mImage.InterpolationMode = (ImageBind.ImageInterpolationMode)value;
			else if (fieldname == "VisibleOnForms") mVisibleOnForms = (bool)value;
			else if (fieldname == "ImageData")
			{
				// An image from Image.FromStream needs its stream open while in use, so a new
				// Bitmap is made from it before the stream and the image are disposed.
				using (MemoryStream ms = new MemoryStream((byte[])value))
				using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
					mImage.SelectImage(new Bitmap(img));
				mIsEmbedded = true;
			}
			else return false;
			return true;
		}
	}
}

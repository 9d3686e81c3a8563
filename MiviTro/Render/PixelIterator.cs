/*
 * Writes colored pixels into a locked BitmapData buffer through a byte offset that callers move
 * with SetPos, AdvanceX and AdvanceY, writing with DrawPixel. Lock derives bytes per pixel and
 * must come before any positioning; Unlock drops the data so IsLock turns false. Writes use unsafe
 * pointers from Scan0 with no range check, so callers clamp coordinates first.
 */
using System.Drawing;
using System.Drawing.Imaging;
using MiviTro.Serialize;

namespace MiviTro.Render
{
	class PixelIterator : BaseObject
	{
		private int m_BytesPerPixel;
		private int m_pPosition;
		private int m_iXAdvance;

		private byte _red, _green, _blue,_alpha = 255;
		private Color mBkColor = Color.Empty;
		private BitmapData mBmpData = null;
		private bool mIsHighLight = false;
		private bool mUseBackgroundColor = false;
		private bool mIsDrawingSolid = false;

		public PixelIterator()
		{
		}

		public void Lock(BitmapData bmpdata, Color bkColor)
		{
			mBmpData = bmpdata;
			// Integer division gives bytes per pixel even with padded rows: width 101 and stride
			// 304 give 3.
			m_BytesPerPixel = bmpdata.Stride / bmpdata.Width;
			this.mBkColor = bkColor;
		}

		public void Unlock()
		{
			mBmpData = null;
			m_BytesPerPixel = 0;
			this.mBkColor = Color.Empty;
		}

		public bool IsLock()
		{
			return mBmpData != null;
		}

		public bool IsDrawingSolid
		{
			get{return this.mIsDrawingSolid;}
			set{this.mIsDrawingSolid = value;}
		}

		public bool UseBackgroundColor
		{
			get{return this.mUseBackgroundColor;}
			set{this.mUseBackgroundColor = value;}
		}

		public BitmapData BitmapBytesData
		{
			get{ return mBmpData;}
		}

		public bool IsHighLightOn
		{
			get{return this.mIsHighLight;}
		}

		public void SetRGBColor(byte red, byte green, byte blue)
		{
			_red = red;
			_green = green;
			_blue = blue;
			// Resets alpha and all mode flags, which is why SetColor calls it before applying its
			// own alpha and highlight.
			this._alpha = 255;
			this.mIsHighLight = false;
			this.mUseBackgroundColor = false;
			this.mIsDrawingSolid = false;
		}

		public void SetColor(byte red, byte green, byte blue, byte alpha, bool highLight)
		{
			this.SetRGBColor(red,green,blue);
			this._alpha = alpha;
			this.mIsHighLight = highLight;
			this.mUseBackgroundColor = false;
		}

		public int Width
		{
			get{return this.mBmpData.Width;}
		}

		public int Height
		{
			get{return this.mBmpData.Height;}
		}

		public void DrawPixel()
		{
			SetPixel(_red,_green,_blue,_alpha);
		}

		public void SetPos(int x, int y)
		{
			//Calculate the position of the pointer to the first byte
			//representing the pixel at the location specified
			m_pPosition = x * m_BytesPerPixel;
			// Offset is x times bytes per pixel plus y times Stride: (2,1) at 3 bytes and stride
			// 304 is 310.
			m_pPosition += y * mBmpData.Stride;
		}

		private void GetPos(out int x, out int y)
		{
			int pos = m_pPosition / m_BytesPerPixel;
			x = pos % mBmpData.Stride;
			y = pos / mBmpData.Stride;
			return;
		}

		private bool IsHighlightSolidBlack()
		{
			return this.mIsDrawingSolid && ((m_pPosition / m_BytesPerPixel) % mBmpData.Stride % 5 == 0);
		}

		public void SetXDirection(int XDir)
		{
			// Signed step in bytes; it needs bytes per pixel, so it holds only after Lock.
			m_iXAdvance = XDir * m_BytesPerPixel;
		}

		public void AdvanceX()
		{
			m_pPosition += m_iXAdvance;
		}

		public void AdvanceY()
		{
			m_pPosition += mBmpData.Stride;
		}

		public unsafe void SetPixel(byte red,byte green,byte blue,byte alpha)
		{
			// While highlighting, pixels picked by the every-fifth test during solid fills, or any
			// pixel with UseBackgroundColor on, take the background color.
			if(mIsHighLight && (IsHighlightSolidBlack() || this.mUseBackgroundColor))
			{
				red = mBkColor.R;
				green = mBkColor.G;
				blue = mBkColor.B;
			}

			// Opaque pens overwrite; others blend, e.g. alpha 128 puts blue 200 over 0 at about
			// 100.
			if(alpha == 255)
			{
				byte* scan0 = (byte*)mBmpData.Scan0.ToPointer();

				// GDI+ stores each pixel blue, green, red; a fourth byte, if any, is left
				// unchanged.
				scan0[m_pPosition] = blue;
				scan0[m_pPosition + 1] = green;
				scan0[m_pPosition + 2] = red;
			}
			else
			{
				float factor = (float)alpha/255;
				byte* scan0 = (byte*)mBmpData.Scan0.ToPointer();

				scan0[m_pPosition] = (byte)(blue  *factor+ scan0[m_pPosition] *(1-factor));
				scan0[m_pPosition + 1] =(byte)(green *factor+ scan0[m_pPosition + 1] *(1-factor));
				scan0[m_pPosition + 2] =(byte)(red *factor+ scan0[m_pPosition + 2]  *(1-factor));
			}
		}
	}
}

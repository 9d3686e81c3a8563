namespace MiviTro.Fonts
{
	/// <summary>
	/// Reads big-endian values (the byte order of TrueType font files) from a byte array.
	/// The glyph readers of MiviTro.Fonts move Position back and forth to peek at values.
	/// </summary>
	public class MemoryReader
	{
		private byte[] mData;
		private int mPosition;

		public MemoryReader(byte[] data)
		{
			this.mData=data;
			this.mPosition=0;
		}

		/// <summary>
		/// Offset of the next byte to read.
		/// </summary>
		public int Position
		{
			get{return this.mPosition;}
			set{this.mPosition=value;}
		}

		public byte readByte()
		{
			return this.mData[this.mPosition++];
		}

		public sbyte readSignedByte()
		{
			return unchecked((sbyte)this.mData[this.mPosition++]);
		}

		public ushort readUShort()
		{
			int hi=this.mData[this.mPosition++];
			int lo=this.mData[this.mPosition++];
			return (ushort)((hi<<8) | lo);
		}

		public uint readULong()
		{
			uint hi=this.readUShort();
			return (hi<<16) | this.readUShort();
		}

		public short readShort()
		{
			return unchecked((short)this.readUShort());
		}

		/// <summary>
		/// A signed 2.14 fixed point number: 0x4000 is 1.0 and 0xC000 is -1.0.
		/// </summary>
		public double readF2Dot14()
		{
			return this.readShort()/16384.0;
		}

		public byte[] readBlock(int length)
		{
			byte[] block=new byte[length];
			System.Array.Copy(this.mData,this.mPosition,block,0,length);
			this.mPosition+=length;
			return block;
		}
	}
}

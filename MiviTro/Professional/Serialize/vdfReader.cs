/*
 * Extends BinaryReader with readers for count-prefixed arrays, for points, vectors and bulge
 * vertices stored as doubles, and for length-prefixed strings. The string encoding switches
 * between a codepage-based ASCII encoding and UTF-16. The document reference is only stored and
 * handed back through the Document property.
 */
using System;
using System.IO;
using System.Text;
using MiviTro.Geometry;
using MiviTro.Serialize;
using MiviTro.Professional.vdCollections;
using MiviTro.Professional.vdObjects;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdFigures;
using Activator = MiviTro.Serialize.Activator;

namespace MiviTro.Professional.Serialize
{
	public sealed class vdfReader : BinaryReader
	{
		private System.Text.Encoding ecoASCII = new ASCIIEncoding();
		private System.Text.Encoding ecoUNICODE = new UnicodeEncoding();
		vdDocument mDocument;

		/// <summary>
		/// Rounds a struct size up to the next multiple of 8 and reports the padding in addbytes.
		/// For example, 13 gives 16 with addbytes 3, and 16 stays 16 with addbytes 0.
		/// </summary>
		static public int GetStructAddMemSize(int SizeofStructBytes, ref int addbytes)
		{
			int RetVal = SizeofStructBytes; // size of struct in bytes

			RetVal = (RetVal + 7) / 8 * 8;
			addbytes = RetVal - SizeofStructBytes;
			return RetVal;
		}

		/// <summary>
		/// If the codepage has no encoding, the exception is swallowed and the previous ASCII
		/// encoding stays in use.
		/// </summary>
		public void SetEncoding(Int16 DrawingCodepage)
		{
			try
			{
				ecoASCII = System.Text.Encoding.GetEncoding(MiviTro.Render.grTextStyle.asWinCodePage(DrawingCodepage));
			}
			catch (Exception)
			{
			}
		}
		static public string ConvertString(string str)
		{
			return Activator.ConvertString(str);
		}

		public vdfReader(Stream input)
			: base(input)
		{
		}

		public vdDocument Document
		{
			get
			{
				return mDocument;
			}
			set
			{
				mDocument = value;
			}
		}

		public Int32Array ReadInt32Array()
		{
			Int32Array RetVal = new Int32Array();

			int nSize = ReadInt32();
			for (int nIndex = 0; nIndex < nSize; nIndex++)
			{
				RetVal.AddItem(ReadInt32());
			}
			return RetVal;
		}

		public ByteArray ReadByteArray()
		{
			ByteArray RetVal = new ByteArray();

			int nSize = ReadInt32();
			for (int nIndex = 0; nIndex < nSize; nIndex++)
			{
				RetVal.AddItem(ReadByte());
			}
			return RetVal;
		}

		public DoubleArray ReadDoubleArray(int count)
		{
			DoubleArray RetVal = new DoubleArray();

			for (int i = 0; i < count; i++)
			{
				RetVal.Add(ReadDouble());
			}
			return RetVal;
		}

		public gPoints ReadPointsInt32()
		{
			gPoints RetVal = new gPoints();

			int nSize = ReadInt32();
			for (int nIndex = 0; nIndex < nSize; nIndex++)
			{
				RetVal.Add(ReadPoint());
			}
			return RetVal;
		}

		public gPoint ReadPoint()
		{
			gPoint RetVal = new gPoint();
			RetVal.x = ReadDouble();
			RetVal.y = ReadDouble();
			RetVal.z = ReadDouble();
			return RetVal;
		}

		public Vector ReadVector()
		{
			Vector RetVal = new Vector();
			RetVal.x = ReadDouble();
			RetVal.y = ReadDouble();
			RetVal.z = ReadDouble();
			return RetVal;
		}

		public Vertex ReadVertex()
		{
			Vertex RetVal = new Vertex();
			RetVal.x = ReadDouble();
			RetVal.y = ReadDouble();
			RetVal.z = ReadDouble();
			RetVal.Bulge = ReadDouble();
			return RetVal;
		}

		/// <summary>
		/// Unlike the other count-prefixed readers, this one reads its count as an Int16, so a
		/// negative value yields an empty list.
		/// </summary>
		public Vertexes ReadVertexesSHORT()
		{
			Vertexes RetVal = new Vertexes();

			Int16 nSize = ReadInt16();
			for (int nIndex = 0; nIndex < nSize; nIndex++)
			{
				RetVal.Add(ReadVertex());
			}
			return RetVal;
		}


		/// <summary>
		/// Decodes the length prefix. A byte below 0xFF is the length itself; otherwise a UInt16
		/// follows. 0xFFFE yields the 0xFFFF marker that ReadVDFString treats as a switch to
		/// Unicode, 0xFFFF means a UInt32 length follows, and any other value is the length.
		/// </summary>
		private uint _AfxReadStringLength()
		{
			uint RetVal;
			byte nByte = ReadByte();
			if (nByte < 0xff)
				return nByte;

			ushort nShort = ReadUInt16();
			if (nShort == 0xfffe)
				return 0xffff;
			else if (nShort == 0xffff)
			{
				RetVal = ReadUInt32();
				return RetVal;
			}
			return nShort;
		}

		public string ReadASCIIChars(int nchars)
		{
			byte[] ch = ReadBytes(nchars);
			string Retval = ecoASCII.GetString(ch, 0, ch.Length);
			int nIndex = Retval.IndexOf('\0');
			if (nIndex >= 0)	// if it is not -1
				Retval = Retval.Substring(0, nIndex);
			return Retval;


		}
		public string ReadVDFString()
		{
			string RetVal = "";
			uint uByteMult = 1;
			uint uChars = _AfxReadStringLength();
			System.Text.Encoding eco = ecoASCII;
			if (uChars == 0xffff)
			{
				// uByteMult drops from 1 to 0 for Unicode, which makes the byte count below twice
				// the character count. For example, 5 Unicode characters read 10 bytes, while 5
				// ASCII characters read 5.
				uByteMult = unchecked((uint)(1 - uByteMult));
				uChars = _AfxReadStringLength();
				eco = ecoUNICODE;
			}
			uint uBytes = uChars;
			uBytes = unchecked((uint)(uBytes + uBytes * (1 - uByteMult)));		// * sizeof(TCHAR)

			// read in the characters
			if (uChars != 0)
			{
				byte[] ch = ReadBytes((int)uBytes);
				RetVal = eco.GetString(ch, 0, ch.Length);
				int nIndex = RetVal.IndexOf('\0');
				if (nIndex >= 0)	// if it is not -1
					RetVal = RetVal.Substring(0, nIndex);
			}
			RetVal = Activator.ConvertString(RetVal);
			return RetVal;
		}
	}
}

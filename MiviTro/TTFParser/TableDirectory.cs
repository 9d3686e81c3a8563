using System.Collections.Generic;
using MiviTro.Fonts;

namespace TTFParser
{
	/// <summary>
	/// The table directory at the start of a TrueType file: where each table starts, by its four letter tag.
	/// </summary>
	internal static class TableDirectory
	{
		public static Dictionary<string,int> Read(MemoryReader reader)
		{
			reader.Position=4; //after the sfnt version
			int numTables=reader.readUShort();
			reader.Position=12; //after searchRange, entrySelector and rangeShift
			Dictionary<string,int> tables=new Dictionary<string,int>();
			for(int i=0;i<numTables;i++)
			{
				string tag=System.Text.Encoding.ASCII.GetString(reader.readBlock(4));
				reader.readULong(); //checksum
				tables[tag]=(int)reader.readULong();
				reader.readULong(); //length
			}
			return tables;
		}
	}
}

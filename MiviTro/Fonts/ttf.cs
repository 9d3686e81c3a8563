using System.Collections.Generic;
using TTFParser;

namespace MiviTro.Fonts
{
	/// <summary>
	/// A TrueType font file. A glyph is read from the glyf table the first time it is asked for and then kept.
	/// </summary>
	public class ttf
	{
		private MemoryReader mReader;
		private int mGlyfOffset;
		private int[] mLoca; //offset of each glyph in the glyf table, and the end of the last one
		private int[] mAdvanceWidths;
		private short[] mLeftSideBearings;
		private int mCmapOffset; //the segment map (format 4) of the unicode character map, -1 if the font has none
		private Glyphs mGlyphs;

		public ttf(string fileName)
		{
			this.mReader=new MemoryReader(System.IO.File.ReadAllBytes(fileName));
			Dictionary<string,int> tables=TableDirectory.Read(this.mReader);

			this.mReader.Position=tables["head"]+50;
			bool longOffsets=this.mReader.readShort()==1; //indexToLocFormat
			this.mReader.Position=tables["maxp"]+4;
			int numGlyphs=this.mReader.readUShort();
			this.mReader.Position=tables["hhea"]+34;
			int numberOfHMetrics=this.mReader.readUShort();

			this.mLoca=new int[numGlyphs+1];
			this.mReader.Position=tables["loca"];
			for(int i=0;i<=numGlyphs;i++)
				this.mLoca[i]=longOffsets?(int)this.mReader.readULong():this.mReader.readUShort()*2;

			//the glyphs after the last full metric keep its advance width and have only a left side bearing
			this.mAdvanceWidths=new int[numGlyphs];
			this.mLeftSideBearings=new short[numGlyphs];
			this.mReader.Position=tables["hmtx"];
			for(int i=0;i<numGlyphs;i++)
			{
				if(i<numberOfHMetrics)
					this.mAdvanceWidths[i]=this.mReader.readUShort();
				else
					this.mAdvanceWidths[i]=this.mAdvanceWidths[numberOfHMetrics-1];
				this.mLeftSideBearings[i]=this.mReader.readShort();
			}

			this.mGlyfOffset=tables["glyf"];
			this.mCmapOffset=this.FindSegmentMap(tables["cmap"]);
			this.mGlyphs=new Glyphs(numGlyphs);
		}

		//Windows unicode (3,1) or Unicode platform (0) subtable in format 4
		private int FindSegmentMap(int cmap)
		{
			this.mReader.Position=cmap+2;
			int numTables=this.mReader.readUShort();
			for(int i=0;i<numTables;i++)
			{
				this.mReader.Position=cmap+4+i*8;
				int platformID=this.mReader.readUShort();
				int encodingID=this.mReader.readUShort();
				int offset=(int)this.mReader.readULong();
				if(platformID!=0 && !(platformID==3 && encodingID==1)) continue;
				this.mReader.Position=cmap+offset;
				if(this.mReader.readUShort()==4) return cmap+offset;
			}
			return -1;
		}

		//glyph index of a character, 0 (the missing glyph) if the font does not map it
		private int CharToIndex(char c)
		{
			if(this.mCmapOffset<0) return 0;
			this.mReader.Position=this.mCmapOffset+6;
			int segCount=this.mReader.readUShort()/2;
			int endCodes=this.mCmapOffset+14;
			int startCodes=endCodes+segCount*2+2;
			int idDeltas=startCodes+segCount*2;
			int idRangeOffsets=idDeltas+segCount*2;
			for(int i=0;i<segCount;i++)
			{
				//the segments are sorted by their end code
				this.mReader.Position=endCodes+i*2;
				if(this.mReader.readUShort()<c) continue;
				this.mReader.Position=startCodes+i*2;
				int start=this.mReader.readUShort();
				if(start>c) return 0;
				this.mReader.Position=idDeltas+i*2;
				int delta=this.mReader.readUShort();
				this.mReader.Position=idRangeOffsets+i*2;
				int rangeOffset=this.mReader.readUShort();
				if(rangeOffset==0) return (c+delta)&0xFFFF;
				//rangeOffset counts from its own place in the idRangeOffset array into the glyphIdArray
				this.mReader.Position=idRangeOffsets+i*2+rangeOffset+(c-start)*2;
				int index=this.mReader.readUShort();
				return index==0?0:(index+delta)&0xFFFF;
			}
			return 0;
		}

		/// <summary>
		/// The glyph at index in the font, null if there is no such index.
		/// </summary>
		public Glyph GetGlyphIndex(int index)
		{
			if(index<0 || index>=this.mGlyphs.Count) return null;
			Glyph glyph=this.mGlyphs[index];
			if(glyph!=null) return glyph;

			short numberOfContours=0;
			if(this.mLoca[index+1]>this.mLoca[index])
			{
				this.mReader.Position=this.mGlyfOffset+this.mLoca[index];
				numberOfContours=this.mReader.readShort();
			}
			if(numberOfContours>0)
				glyph=Glyph.GetSimpleGlyph(this.mReader,numberOfContours);
			else if(numberOfContours<0)
				glyph=Glyph.ReadCompositeGlyph(this.mReader);
			else
				glyph=new Glyph(); //no outline, like the space
			glyph.Index=index;
			glyph.AvanceWidth=this.mAdvanceWidths[index];
			glyph.LeftSideBearing=this.mLeftSideBearings[index];
			this.mGlyphs[index]=glyph;
			return glyph;
		}

		/// <summary>
		/// The glyph the font draws for a character.
		/// </summary>
		public Glyph GetGlyph(char c)
		{
			return this.GetGlyphIndex(this.CharToIndex(c));
		}
	}
}

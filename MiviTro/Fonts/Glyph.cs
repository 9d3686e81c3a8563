/*
 * Reads glyph records from a TrueType glyph table and turns them into contours. GetSimpleGlyph
 * decodes flags and delta-coded coordinates straight into contours, while ReadCompositeGlyph keeps
 * only component references with their transforms. Get_GlyphCountours later resolves those
 * components through the ttf object, recursing into nested composites and transforming each copied
 * contour. GlyphToOutline flattens stored contours into closed point lists.
 */
using System;
using System.Collections;
using MiviTro.Generic;

namespace MiviTro.Fonts
{
	public class Glyph
	{
		public string Name;
		public short xMin;
		public short yMin;
		public short xMax;
		public short yMax;
		public int AvanceWidth;
		public short LeftSideBearing;
		public int Index;

		private list<CompositeSubGlyph> SubGlyphsIndexes; //we have only subgyphs indexes
		private list<Contour> GlyphCountours; //calculate from subglyphs indexes, or read from data read function
		private byte[] Instructions;

		//SubGlyphsIndexes and GlyphCountours are mutualy exclicite. Call this function to get glyphs from subglphs
		public list<Contour> Get_GlyphCountours(ttf ttffont)
		{
			return this.Get_GlyphCountours(ttffont, new System.Collections.Generic.List<int>());
		}

		/// <summary>
		/// Stored contours are returned first; otherwise components are expanded depth-first. An
		/// index already on the path is skipped, so a component that points back to a glyph being
		/// expanded cannot recurse forever. The expanded result is not stored, so each call
		/// rebuilds it.
		/// </summary>
		private list<Contour> Get_GlyphCountours(ttf ttffont, System.Collections.Generic.List<int> path)
		{
			if(this.GlyphCountours!=null) return this.GlyphCountours;
			if(this.SubGlyphsIndexes==null || this.SubGlyphsIndexes.Count==0) return null;

			list<Contour> me = new list<Contour>();
			Glyph subGlyph;
			foreach(CompositeSubGlyph sub in this.SubGlyphsIndexes)
			{
				if(path.Contains(sub.GlyphIndex)) continue;
				subGlyph = ttffont.GetGlyphIndex(sub.GlyphIndex);
				if(subGlyph==null) continue;
				// Pushed before recursing and popped after, so the path holds only the current
				// chain and a glyph may still appear more than once as siblings.
				path.Add(sub.GlyphIndex);
				list<Contour> gCountour = subGlyph.Get_GlyphCountours(ttffont, path);
				path.RemoveAt(path.Count-1);
				if(gCountour==null) continue;
				foreach(Contour con in gCountour)
				{
					// Inner contours come back already transformed, so nested transforms compound.
					Contour copy = new Contour(con,sub);
					me.Add(copy);
				}
			}
			return me;
		}
		public Glyph()
		{
		}

		/// <summary>
		/// numberOfContours must be at least one, since the point count comes from the last end
		/// point index.
		/// </summary>
		public static Glyph GetSimpleGlyph(MemoryReader ttfreader, short numberOfContours)
		{
			Glyph glyph = new Glyph();

			glyph.xMin=ttfreader.readShort();
			glyph.yMin=ttfreader.readShort();
			glyph.xMax=ttfreader.readShort();
			glyph.yMax=ttfreader.readShort();
          
			int[] endPtsOfContours = new int[numberOfContours];
			int i;
			for(i=0;i<numberOfContours;i++)
				endPtsOfContours[i]=ttfreader.readUShort();

			// End point indexes are zero-based, so a last end point of 9 gives 10 points.
			int count = endPtsOfContours[numberOfContours-1]+1;

			int instructionLength =ttfreader.readUShort();
			glyph.Instructions=ttfreader.readBlock(instructionLength);

			ArrayList flags = new ArrayList(count);
			int x;
			byte flag;
			int repeatCount;
			for(x=0;x<count;x++)
			{
				flag=ttfreader.readByte();
				flags.Add(flag);
				// Repeat bit: the next byte gives how many extra times the flag applies. With a
				// count byte of 3, the flag is stored four times and x skips the three repeated
				// points.
				if((flag & 8)==8)
				{
					repeatCount=(int)ttfreader.readByte()+x;
					while(x<repeatCount)
					{
						flags.Add(flag);
						x++;
					}
				}
			}

			short _x=0;
			short _y=0;
			glyph.GlyphCountours = new list<Contour>();
			int counter=0;
			int countercon=0;
			int con = 0;
			Contour c = new Contour();
			glyph.GlyphCountours.Add(c);
			ContourPoint point;
			byte _flag;
			do
			{
				point= new ContourPoint();
				_flag=(byte)flags[countercon];
				point.onCurve=!((_flag&1)==0);
				// Bit 2 means a one-byte magnitude whose sign comes from bit 0x10. Without bit 2,
				// a set 0x10 repeats the previous x and nothing is read, and a clear 0x10 reads a
				// signed 16-bit delta. Deltas accumulate: +5 then -3 gives 5, then 2.
				if((_flag&2)!=0) //1 byte
				{
					if((_flag&0x10)!=0)
						_x+=ttfreader.readByte();
					else
						_x-=ttfreader.readByte();
				}
				else if((_flag&0x10)==0)
					_x+=ttfreader.readShort();
				point.x=_x;
				c.Add(point);
				// Reaching a contour's end point index starts a new contour, except after the last
				// one.
				if(counter==endPtsOfContours[con])
				{
					con++;
					if(con<numberOfContours)
					{
						c=new Contour();
						glyph.GlyphCountours.Add(c);
					}

				}
				counter++;
				countercon++;
			}while(counter<count);
			//ycoords
			con=0;
			c = glyph.GlyphCountours[con];
			counter=0;
			int countercon2 = 0;
			// The y pass walks the same flags in order, using bits 4 and 0x20, and fills y into
			// the points the x pass created.
			foreach(byte _flag1 in flags)
			{
				if((_flag1&4)!=0) //1 byte
				{
					if((_flag1&0x20)!=0)
						_y+=ttfreader.readByte();
					else
						_y-=ttfreader.readByte();
				}
				else if((_flag1&0x20)==0)
					_y+=ttfreader.readShort();
				c[countercon2].y=_y;
				
				if(counter==endPtsOfContours[con])
				{
					con++;
					if(con<numberOfContours)
					{
						c = glyph.GlyphCountours[con];
						// Set to -1 so that the increment below makes it 0, the first point of the
						// next contour.
						countercon2 = -1;
					}
				}
				counter++;
				countercon2++;
			}
			//liberate some bytes
			foreach(Contour cc in glyph.GlyphCountours)
				cc.TrimToSize();
			glyph.SubGlyphsIndexes=null;
			return glyph;
		}
		public static Glyph ReadCompositeGlyph(MemoryReader ttfreader)
		{
			Glyph glyph=new Glyph();
			glyph.xMin=ttfreader.readShort();
			glyph.yMin=ttfreader.readShort();
			glyph.xMax=ttfreader.readShort();
			glyph.yMax=ttfreader.readShort();

			glyph.SubGlyphsIndexes = new list<CompositeSubGlyph>();
			
			ushort flags;
			int glyphIndex,arg1,arg2;//; (either X,Y or point numbers)
			OTFScale OTFScale;
			do
			{
				ttfreader.readByte();
				ttfreader.readByte();
				ttfreader.Position-=2;
				flags =ttfreader.readUShort();
				glyphIndex=ttfreader.readUShort();
				// Bit 1 selects 16-bit arguments, read as signed when bit 2 is set; otherwise each
				// argument is one byte.
				if ((flags & 1)!=0) //ARG_1_AND_2_ARE_WORDS
				{
					arg1=(flags & 2)!=0?ttfreader.readShort():ttfreader.readUShort();
					arg2=(flags & 2)!=0?ttfreader.readShort():ttfreader.readUShort();
				}
				else if ((flags & 2)!=0) //signed byte
				{
					arg1=ttfreader.readSignedByte();
					arg2=ttfreader.readSignedByte();
				}
				else
				{
					arg1=ttfreader.readByte();
					arg2=ttfreader.readByte();
				}

				OTFScale=new OTFScale();
				// Only one transform form is taken, in this order; with none, the component keeps
				// the identity scale.
				if((flags & 8)!=0) //WE_HAVE_A_SCALE
				{
					OTFScale.xx=OTFScale.yy=ttfreader.readF2Dot14();
					OTFScale.xy=OTFScale.yx=0;
				}				
				else if((flags & 0x40)!=0) //WE_HAVE_AN_X_AND_Y_SCALE
				{
					OTFScale.xx=ttfreader.readF2Dot14();
					OTFScale.yy=ttfreader.readF2Dot14();
					OTFScale.xy=OTFScale.yx=0;
				}
				else if((flags & 0x80)!=0) //WE_HAVE_A_TWO_BY_TWO
				{
					OTFScale.xx=ttfreader.readF2Dot14();
					OTFScale.xy=ttfreader.readF2Dot14();
					OTFScale.yx=ttfreader.readF2Dot14();
					OTFScale.yy=ttfreader.readF2Dot14();
				}
				else 
				{
					OTFScale.xx=OTFScale.yy=1;
					OTFScale.xy=OTFScale.yx=0;
				}
				// Arguments are kept as an offset only when bit 2 is set; otherwise Arg1 and Arg2
				// stay 0 and no offset is applied.
				if((flags & 2)!=0)
					glyph.SubGlyphsIndexes.Add(new CompositeSubGlyph(glyphIndex,flags,OTFScale){Arg1=arg1,Arg2=arg2});
				else 
					glyph.SubGlyphsIndexes.Add(new CompositeSubGlyph(glyphIndex,flags,OTFScale));
			}while((flags & 0x20)!=0);

			//do not care if instructions are present
			int instructionLength;
			// Instruction data follows only the last component and is read past, so the reader
			// ends after this record.
			if((flags & 0x100)!=0)//for last CompositeSubGlyph glyph record
			{
				instructionLength=ttfreader.readUShort();
				ttfreader.readBlock(instructionLength);
			}

			glyph.GlyphCountours=null;
			glyph.SubGlyphsIndexes.TrimToSize();
			return glyph;
		}

		/// <summary>
		/// Returns null for composite glyphs, which hold no contours of their own. Each contour is
		/// closed by repeating its first point at the end.
		/// </summary>
		public list<list<OFTPoint>> GlyphToOutline()
		{
			if(this.GlyphCountours==null) return null;
			list<list<OFTPoint>> points = new list<list<OFTPoint>>();
			for(int i=0; i<this.GlyphCountours.Count;i++)
			{
				list<OFTPoint> points2 = new list<OFTPoint>();
				for(int j=0;j<this.GlyphCountours[i].Count;j++)
				{
					points2.Add(new OFTPoint(this.GlyphCountours[i][j].x,this.GlyphCountours[i][j].y));
				}
				points2.Add(new OFTPoint(this.GlyphCountours[i][0].x,this.GlyphCountours[i][0].y));
				points2.TrimToSize();
				points.Add(points2);
			}
			points.TrimToSize();
			return points;
		}
	}
}

/*
 * Rasterizes lines, polylines, filled polygons and filled ellipses straight into a locked bitmap's
 * pixel buffer, every pixel write going through one PixelIterator that holds the byte position and
 * the current color. Lock must be given BitmapData before any drawing, because Width, Height and
 * byte offsets all come from it. Thin lines use a run-length line walk or, with highlighting on, a
 * dotted walk; wider lines become a rotated quad filled by the scanline FillPolygon, with round
 * ends from fillEllipse. Rectangles, spans and dots all end in _mkDiv, which clips them to the
 * buffer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using MiviTro.Geometry;
using MiviTro.Serialize;

namespace MiviTro.Render
{
	class PixelDrawingSurface:BaseObject
	{
		private PixelIterator m_pLineIterator = new PixelIterator();
		/// <summary>
		/// Four-slot buffer reused by the wide-line LineDraw for the corners of each segment's
		/// quad.
		/// </summary>
		private Point[] pts = new Point[4];

		public PixelDrawingSurface()
		{
		}
		public BitmapData BitmapBytesData
		{
			get {return this.m_pLineIterator.BitmapBytesData;}
		}
		
		public void Lock(BitmapData bmpdata, Color bkColor)
		{
			m_pLineIterator.Lock(bmpdata, bkColor);
		}

		public void UnLock()
		{
			m_pLineIterator.Unlock();
		}

		public bool IsLock()
		{
			return m_pLineIterator.IsLock();
		}

		public bool Contains(int x,int y) 
		{
			Rectangle rect = new Rectangle(0,0, m_pLineIterator.Width-1, m_pLineIterator.Height-1);
			return (rect.Contains(x,y));
		}

		/// <summary>
		/// A non-empty color goes through SetRGBColor, which also makes the pen opaque and turns
		/// highlighting off; Color.Empty keeps the current pen.
		/// </summary>
		public void DrawPixel(Color color,int x,int y)
		{
			m_pLineIterator.SetPos(x,y);
			if(color != Color.Empty) 
				this.m_pLineIterator.SetRGBColor(color.R,color.G,color.B);
			m_pLineIterator.DrawPixel();
		}

		public void SetRGBColor(Color color)
		{
			this.m_pLineIterator.SetRGBColor(color.R,color.G,color.B);
		}

		/// <summary>
		/// Sets the solid pen color needed for drawing.
		/// </summary>
		/// <param name="color"></param>
		public void SetColor(Color color)
		{
			this.SetColor(color,false);
		}

		public void SetColor(Color color, bool highLight)
		{
			this.m_pLineIterator.SetColor(color.R,color.G,color.B,color.A,highLight);
		}


		/// <summary>
		/// The run-length line walk keeps its working values in these fields; _mkDiv also uses i as
		/// its column counter.
		/// </summary>
		private int i;//loop count;
		private int Temp;
		private int AdjUp;
		private int AdjDown;
		private int ErrorTerm;
		private int XDelta;
		private int YDelta;
		private int WholeStep;
		private int InitialPixelCount;
		private int FinalPixelCount;
		private int RunLength;
		public void LineDraw(int XStart, int YStart, int XEnd,int YEnd)
		{
			// Each coordinate is clamped into the buffer on its own, so an off-screen endpoint is
			// moved to the edge instead of the line being clipped, which can change the slope.
			YStart = YStart < 0 ? 0 : YStart;
			YEnd = YEnd < 0 ? 0 : YEnd;
			YStart = YStart >= (m_pLineIterator.Height) ? (m_pLineIterator.Height-1) : YStart;
			YEnd = YEnd >= (m_pLineIterator.Height) ? (m_pLineIterator.Height-1) : YEnd;

			XStart = XStart < 0 ? 0 : XStart;
			XEnd = XEnd < 0 ? 0 : XEnd;
			XStart = XStart >= (m_pLineIterator.Width) ? (m_pLineIterator.Width-1) : XStart;
			XEnd = XEnd >= (m_pLineIterator.Width) ? (m_pLineIterator.Width-1) : XEnd;



			// AdvanceY only moves one stride down, so endpoints are swapped to make YStart the
			// top; the X direction sign then handles left or right.
			if (YStart > YEnd) 
			{
				Temp = YStart; YStart = YEnd; YEnd = Temp;
				Temp = XStart; XStart = XEnd; XEnd = Temp;
			}

			m_pLineIterator.SetPos(XStart, YStart);

			// The DDA algorithm has two major cases, X-major and Y-major,
			// and two minor cases, Y-minor (slope = 0) and X-minor (slope = infinity).
			// The X-minor and Y-minor cases are treated as special cases.
			if ((XDelta = XEnd - XStart) < 0) 
			{
				// X-major downward line; advance right to left
				m_pLineIterator.SetXDirection(-1);
				XDelta = -XDelta;
			} 
			else
			{
				// X-major upward line; advance left to right
				m_pLineIterator.SetXDirection(1);
			}

			YDelta = YEnd - YStart;
			if(XDelta == 0)
			{ // vertical line
				for(i=0; i<=YDelta; i++)
				{
					m_pLineIterator.DrawPixel();
					m_pLineIterator.AdvanceY();
				}
				return;
			}
			if(YDelta == 0) 
			{ // horizontal line
				for(i=0; i<=XDelta; i++)
				{
					m_pLineIterator.DrawPixel();
					m_pLineIterator.AdvanceX();
				}
				return;
			}
			
			
			if(XDelta == YDelta)
			{ // diagonal line
				for(i=0; i<=XDelta; i++)
				{
					m_pLineIterator.DrawPixel();
					m_pLineIterator.AdvanceX();
					m_pLineIterator.AdvanceY();
				}
				return;
			}

			// X-major: each of the YDelta+1 rows gets a horizontal run of WholeStep or WholeStep+1
			// pixels, chosen by the error term. For (0,0) to (10,3): WholeStep 3, AdjUp 2, AdjDown
			// 6, ErrorTerm -5 then -2 because 3 is odd; runs are 2, 3, 4 and a final 2, eleven
			// pixels in all.
			if (XDelta >= YDelta)
			{
				WholeStep = XDelta / YDelta;
				AdjUp = (XDelta % YDelta) * 2;
				AdjDown = YDelta * 2;
				ErrorTerm = (XDelta % YDelta) - (YDelta * 2);
				InitialPixelCount = (WholeStep / 2) + 1;
				FinalPixelCount = InitialPixelCount;
				// With no remainder and an even WholeStep the two half runs would share a pixel,
				// so the first loses one: (0,0) to (8,2) gives runs 2, 4, 3.
				if ((AdjUp == 0) && ((WholeStep & 0x01)==0))
				{
					InitialPixelCount--;
				}
				// An odd WholeStep leaves half a pixel to split, so the error term starts half a
				// row further on.
				if ((WholeStep & 0x01)!=0)
				{
					//odd
					ErrorTerm += YDelta;
				}

				drawHorizontalRun(InitialPixelCount);

				for (i=0; i < (YDelta - 1); i++)
				{
					RunLength = WholeStep;
					if ((ErrorTerm += AdjUp) > 0)
					{
						RunLength++;
						ErrorTerm -= AdjDown;
					}
					drawHorizontalRun(RunLength);
				}
				drawHorizontalRun(FinalPixelCount);
			}
			else
			{
				// Y-major mirror of the branch above: vertical runs per column, each followed by
				// one step in X.
				WholeStep = YDelta / XDelta;
				AdjUp = (YDelta % XDelta) * 2;
				AdjDown = XDelta * 2;
				ErrorTerm = (YDelta % XDelta) - (XDelta * 2);

				InitialPixelCount = (WholeStep / 2) + 1;
				FinalPixelCount = InitialPixelCount;

				if ((AdjUp == 0) && ((WholeStep & 0x01)==0))
				{
					InitialPixelCount--;
				}
				if ((WholeStep & 0x01)!=0)
				{
					//odd
					ErrorTerm += XDelta;
				}

				drawVerticalRun(InitialPixelCount);

				for (i=0; i < (XDelta - 1); i++)
				{
					RunLength = WholeStep;
					if ((ErrorTerm += AdjUp) > 0)
					{
						RunLength++;
						ErrorTerm -= AdjDown;
					}
					drawVerticalRun(RunLength);
				}
				drawVerticalRun(FinalPixelCount);

			}

		}

		#region FillPolygonApi

		/// <summary>
		/// Even-odd scanline fill: for each row between the clamped top and bottom it collects edge
		/// crossings, sorts them and fills between pairs. An edge counts on rows y1 &lt;= y &lt;
		/// y2, so a shared vertex is counted once; horizontal edges are skipped, and the bottom row
		/// also takes edges ending there. IsDrawingSolid stays on for the whole fill, which drives
		/// the highlight pattern in PixelIterator.
		/// </summary>
		public void FillPolygon(Point[] pts)
		{
			int nCount = pts.Length;
			if(nCount == 0) return;

			m_pLineIterator.IsDrawingSolid = true;

			int minY = pts[0].Y;
			int maxY = pts[0].Y;

			for (int j = 1; j < nCount; j++) 
			{
				if(pts[j].Y < minY) 
					minY = pts[j].Y;
				if(pts[j].Y > maxY) 
					maxY = pts[j].Y;
			}

			minY = minY < 0 ? 0 : minY;
			maxY = maxY < 0 ? 0 : maxY;
			minY = minY >= (m_pLineIterator.Height) ? (m_pLineIterator.Height-1) : minY;
			maxY = maxY >= (m_pLineIterator.Height) ? (m_pLineIterator.Height-1) : maxY;

			double y1, y2, x1, x2;
			Int32Array wide;
			int span, nvert;	
			for(int y = minY; y <= maxY; y++) 
			{
				wide = new Int32Array();
				span = 0;
				for (int j = 0; j < nCount; j++) 
				{
					if(j==0) 
					{nvert=nCount-1;}
					else 
					{nvert=j-1;}

					y2 = (double)pts[j].Y;
					y1 = (double)pts[nvert].Y;
					if(y1 < y2) 
					{
						x2 = (double)pts[j].X;
						x1 = (double)pts[nvert].X;
					} 
					else if(y1 > y2) 
					{
						y2 = (double)pts[nvert].Y;
						y1 = (double)pts[j].Y;
						x2 = (double)pts[nvert].X;
						x1 = (double)pts[j].X;
					}
					else
						continue ;
                  
					if( (y >= y1) && (y <  y2) ) 
					{
						// Crossing x by linear interpolation: edge (0,0)-(10,4) at row 2 gives 0 +
						// 2*10/4 = 5.
						wide.AddItem((int)Math.Round(((y-y1) * (x2 - x1) / (y2 - y1)) + x1));
						span +=1;
					} else if (y == maxY && y > y1 && y <= y2) 
					{
						wide.AddItem((int)Math.Round(((y-y1) * (x2 - x1) / (y2 - y1)) + x1));
						span +=1;
					}
				}

				wide.shortAscending();

				// Crossings pair up left to right and each span is inclusive, so [3,9] fills 7
				// pixels from x 3; an odd count leaves the last crossing unused.
				for(int j = 0; j < span-1; j+=2) 
				{
					_mkDiv(wide[j], y, wide[j+1] - wide[j] + 1, 1);
				}
			}
			m_pLineIterator.IsDrawingSolid = false;
		    return;
		}
		#endregion FillPolygonApi


		/// <summary>
		/// The outline counts as closed when Globals.AreEqual finds its ends equal with s/2 as
		/// tolerance argument. Segments for which ClipLineObj.clipLineI returns 1 are skipped; the
		/// closing segment of a closed outline is passed as segment 1 of 3, so it counts as an
		/// inner segment and gets round joins at both ends.
		/// </summary>
		public void DrawPolyline(Point[] points, int s)
		{
			bool closed = points.Length > 0 && MiviTro.Geometry.Globals.AreEqual(points[0],points[points.Length-1],(int)s/2);
			int x1=0,y1=0,x2=0,y2=0;
			for (int i = 0 ; i < points.Length - 1; i++)
			{
				int clipRes = ClipLineObj.clipLineI(0,0, this.m_pLineIterator.Width, this.m_pLineIterator.Height, points[i].X, points[i].Y,points[i+1].X,points[i+1].Y,ref x1,ref y1,ref x2,ref y2);
				if( clipRes != 1) 
				{
					if (closed && i == points.Length - 2)
						LineDraw(x1,y1,x2,y2, s, 1,3);
					else
						LineDraw(x1,y1,x2,y2, s, i,points.Length - 1);

				}
			}

		}

		public void LineDraw(int x1,int y1, int x2, int y2, int s, int segId, int nSegments)
		{
			// Widths below 2 use the thin walks: dotted while highlighting, plain otherwise.
			if ( s< 2)
			{
				if(this.m_pLineIterator.IsHighLightOn)
					LineDrawDott(x1,y1,x2,y2, s);
				else
					LineDraw(x1,y1,x2,y2);
				return;
			}

			// The quad is offset by s/2 on both sides along the normal, theta plus a quarter turn:
			// (0,0)-(10,0) with s 4 gives corners (0,2), (10,2), (10,-2), (0,-2).
			double u = s/2.0;
			double theta = System.Math.Atan2((double)(y2-y1),(double) (x2-x1));
			double sin = System.Math.Sin(theta+1.5707963267948);
			double cos = System.Math.Cos(theta+1.5707963267948);

			pts[0].X = (int)Math.Round(cos * u) + x1;
			pts[0].Y = (int)Math.Round(sin * u) + y1;

			pts[1].X = (int)Math.Round(cos * u) + x2;
			pts[1].Y = (int)Math.Round(sin * u) + y2;

			pts[3].X = (int)Math.Round(cos * -u) + x1;
			pts[3].Y = (int)Math.Round(sin * -u) + y1;

			pts[2].X = (int)Math.Round(cos * -u) + x2;
			pts[2].Y = (int)Math.Round(sin * -u) + y2;

			FillPolygon(pts);
			// Round ends of diameter s are added unless square caps are on and this is the first
			// or last segment.
			if(vdRender.PenCapsSquare == false || (nSegments > 0 && segId != 0 && segId != nSegments - 1))
			{
				double angle1 = MiviTro.Geometry.Globals.RadiansToDegrees(MiviTro.Geometry.Globals.FixAngle(-theta + 1.5707963267948));
				double angle2 = MiviTro.Geometry.Globals.RadiansToDegrees(MiviTro.Geometry.Globals.FixAngle(-theta - 1.5707963267948));
				m_pLineIterator.IsDrawingSolid = true;
				fillEllipse(x1,y1,s,s);
				fillEllipse(x2,y2,s,s);
				m_pLineIterator.IsDrawingSolid = false;
			}
		}

		#region AdvanceFunctions ...

		/// <summary>
		/// Draws RunLength pixels along X, then steps one row down; a zero run still steps the row.
		/// </summary>
		private void drawHorizontalRun(int RunLength)
		{
			for(int i=0; i<RunLength; i++) 
			{
				m_pLineIterator.DrawPixel();
				m_pLineIterator.AdvanceX();
			}
			m_pLineIterator.AdvanceY();
		}

		private void drawVerticalRun(int RunLength)
		{
			for(int i=0; i<RunLength; i++) 
			{
				m_pLineIterator.DrawPixel();
				m_pLineIterator.AdvanceY();
			}
			m_pLineIterator.AdvanceX();
		}

		#endregion

		#region LineDrawing..
		private void DrawDott(int drw,int x, int y, int w)
		{
			// Of every six steps the first three use the pen and the next three the background,
			// visible only while highlighting; each dot is a square of side w+2.
			m_pLineIterator.UseBackgroundColor = drw%6 >2;
			_mkDivWidth(x, y, w+2);
		}

		/// <summary>
		/// Bresenham walk made to go left to right by an endpoint swap, placing a dot per step and
		/// one at the end; UseBackgroundColor is reset afterwards so later drawing uses the pen.
		/// </summary>
		private void LineDrawDott(int x1, int y1, int x2, int y2, int w)
		{
			int tmp,x,y;
			/* Make sure we're going left to right */
			if (x1 > x2) 
			{
				tmp = x2;
				x2 = x1;
				x1 = tmp;
				tmp = y2;
				y2 = y1;
				y1 = tmp;
			}
			int dx = x2 - x1;
			int dy = Math.Abs(y2 - y1);

			int inc = (y1 > y2) ? -1 : 1;
			int drw =0;

			/* decide along which axis to increment */
			if (dx >= dy) 
			{
				int dy2 = dy << 1;
				int dye = dy2 - (dx << 1);
				int eps = dy2 - dx;

				/* left to right */
				while (dx-- > 0) 
				{
					x = x1;
					y = y1;
					DrawDott(drw,x,y,w);
					drw += 1;
					if (eps > 0) 
					{
						y1 = y + inc;
						eps += dye;
					} 
					else 
					{
						eps += dy2;
					}
					x1 = x + 1;
				}
			}
			else 
			{
				int dx2 = dx << 1;
				int dxe = dx2 - (dy << 1);
				int eps = dx2 - dy;

				/* draw in y */
				while (dy-- > 0) 
				{
					x = x1;
					y = y1;
					DrawDott(drw,x,y,w);
					drw += 1;

					y1 = y + inc;

					if (eps > 0) 
					{
						x1 = x + 1;
						eps += dxe;
					} 
					else 
					{
						eps += dx2;
					}
				}
			}
			x = x1;
			y = y1;
			DrawDott(drw,x,y,w);
			m_pLineIterator.UseBackgroundColor = false;
		}

		#endregion

		#region FillingRectangles
		private void _mkDivWidth(int x, int y, int width)
		{
			_mkDiv(x-width/2,y-width/2,width,width);
		}


		/**
		 * Sets pixel of a rectangle 
		 */
		private void _mkDiv(int x, int y, int width, int height) 
		{
			// A rectangle starting at or past the right or bottom edge is dropped; a negative
			// origin moves to 0 and shrinks the size, e.g. x -2 with width 5 becomes x 0 with
			// width 3; a size left negative drops it; anything past Width or Height is trimmed.
			if(y>= m_pLineIterator.Height) return;
			if(x>=m_pLineIterator.Width) return;

			if(y<0) {height +=y; y = 0;}
			if(x<0) {width +=x; x=0;}
			if(height<0){return;}
			if(width <0 ){return;}

			if(x+width>=m_pLineIterator.Width)
			{
				width -= ((x+width)-m_pLineIterator.Width);
			}
			if(y+height>=m_pLineIterator.Height)
			{
				height -= ((y+height)-m_pLineIterator.Height);
			}

			for (int j = 0; j < height; j++) 
			{
				for(i=0;i<width;i++)
				{
					m_pLineIterator.SetPos(x+i, y+j);
					m_pLineIterator.DrawPixel();
				}
			}

		}


		// Arc related stuff
		//
		// -------------------------------------------------------------------------
		/* Utility function to fill in the array of points from the pie/donut center to a from -> to line.*/
		private void _mkLinVirt(int[] aLin,int x1,int y1,int x2,int y2 ) 
		{
			// Walks from (x1,y1) to (x2,y2) recording an x in aLin each time y steps, one entry
			// per row; entries past the walk are padded with the last x so every row has a bound.
			int dx = Math.Abs(x2 - x1);
			int dy = Math.Abs(y2 - y1);
			int x = x1; int y = y1;
			int inc_x = (x1 > x2) ? -1 : 1;
			int inc_y = (y1 > y2) ? -1 : 1;
			int eps;
			int index = 0;

			if (dx >= dy) 
			{
				int dy2 = dy << 1;
				int dye = dy2 - (dx << 1);
				eps     = dy2 - dx;
				while (dx-- > 0) 
				{
					if (eps > 0) 
					{
						aLin[index++] = x;
						y     += inc_y;
						eps   += dye;
					}
					else eps += dy2;

					x += inc_x;

				}
			} 
			else 
			{
				int dx2 = dx << 1;
				int dxe = dx2 - (dy << 1);
				eps      = dx2 - dy;
				while (dy-- > 0) 
				{
					y += inc_y;
					aLin[index++] = x;
					if (eps > 0) 
					{
						x     += inc_x;
						eps   += dxe;
					} 
					else eps += dx2;
				}
			}

			int tab_size = aLin.Length;
			index = tab_size - index;
			while (index > 0)	aLin[tab_size - index--] = x;
		}

		/// <summary>
		/// Fills one band of oh rows above the center and its mirror below, from cx-x to px2,
		/// narrowed by the bound arrays: bits 1 and 2 bound the upper band's right and left ends by
		/// aBndA and aBndZ, bits 256 and 512 the lower band's left and right ends.
		/// </summary>
		private void _mkArcDiv(int x,int y,int oy,int cx, int cy, int iOdds, int[] aBndA, int[] aBndZ, int iSects)
		{
			int px2 = cx + x + (iOdds & 0xffff);
			int oh;
			int py;

			if((oh = oy - y) == 0 ) oh++;
			x = cx-x;

			// Bit 16 is set when the start angle is not below the end angle; each half then fills
			// its two bounded pieces separately, or fills whole when it has no bits.
			if((iSects & 0xff0000) > 0) // ok, we are a weirdo donut
			{ 
				py = cy-y - oh;

				if ((iSects & 0xff) > 0) 
				{
					int rx1;

					if ((iSects & 2) > 0) 
					{
						rx1 = Math.Max(x, aBndZ[y]);
						int px1 = px2 -  rx1;
						if (px1 > 0) _mkDiv(rx1, py, px1, oh);
					}

					if ((iSects & 1) > 0) 
					{
						int rx2 = Math.Min(px2, aBndA[y]);
						int px1 = rx2 - x;
						if (px1 > 0) _mkDiv(x, py, px1, oh);
					}
				} 
				else _mkDiv(x,py,px2-x,oh);      // and we're trying to display a piece of arc we don't want



				py = cy+y + (iOdds >> 16);
				if ((iSects & 0xff00) > 0) 
				{
					int rx1;

					if ((iSects & 256) > 0) 
					{
						rx1 = Math.Max(x, aBndA[y]);
						int px1 = px2 - rx1;
						if (px1 > 0) _mkDiv(rx1, py, px1, oh);
					}

					if ((iSects & 512) > 0) 
					{
						int rx2 = Math.Min(px2, aBndZ[y]);
						int px1 = rx2 - x;
						if (px1 > 0) _mkDiv(x, py, px1, oh);
					}
				} 
				else  _mkDiv(x, py, px2 - x, oh);// and we want to wave goodbye
			} 
			else // it's just a normal pie (no funny donut stuff)
			{
				if ((iSects & 0xff) != 0) 
				{
					int rx1;
					int rx2;
					if ((iSects & 2) > 0) rx1 = Math.Max(x, aBndZ[y]);
					else rx1 = x;

					if ((iSects & 1) > 0) rx2 = Math.Min(px2, aBndA[y]);
					else rx2 = px2;

					py = cy - y - oh;
					int px1 =  rx2 - rx1;
					if (px1 > 0) _mkDiv(rx1, py, px1, oh);
				}
				if ((iSects & 0xff00) != 0) 
				{
					int rx1;
					int rx2;
					if ((iSects & 256) > 0) rx1 = Math.Max(x, aBndA[y]);
					else rx1 = x;

					if ((iSects & 512) > 0) rx2 = Math.Min(px2, aBndZ[y]);
					else rx2 = px2;

					py = cy + y + (iOdds >> 16);
					int px1 =  rx2 - rx1;
					if (px1 > 0) _mkDiv(rx1, py, px1, oh);
				}
			}
		}

		/* This starts with a standard ellipse algorithm, and adds pie top extents to it */
		private void fillArc(int cx, int cy, int iW, int iH, double fAngA, double fAngZ)
		{
			// iOdds keeps width oddness in the low 16 bits and height oddness in bit 16, adding a
			// column or row so odd sizes come out exact.
			int ax  = iW >> 1;
			int ay  = iH >> 1;
			int iOdds = (iW & 1) | ((iH & 1) << 16) ;

			int x   = 0;            // I will draw the ellipse from right to left, starting at the top. Following this difficult maneuver, I decided not to
			int y   = ay;           // mirror the whole bloody thing, but instead to apply some band-aids which caused undue but universal panic
			int px  = x;
			int oy  = y;
			long sa = ax * ax << 1;
			long a2 = sa << 1;
			long sb = ay * ay << 1;
			long b2 = sb << 1;
			long dd = sa / 2 * (1 - (ay << 1)) + sb;
			long de = sb / 2 - sa * ((ay << 1) - 1);

			// Each angle sets a bit by its half: start in [0,180) sets 1, in [180,360) sets 256;
			// end sets 2 or 512. Start 90 and end 270 give 1 | 512 = 513.
			int iBitMask = (1 << (int)(Math.Floor((fAngA %= 360) / 180) * 8)) | (2 << (int) (Math.Floor((fAngZ %= 360) / 180) * 8));
			int iSects = iBitMask | (fAngA >= fAngZ ? 1 << 16 : 0);

			int[] aBndA = new int[ay+1];
			int[] aBndZ = new int[ay+1];

			// degrees to radians

			fAngA *=0.017453292519943334D;
			fAngZ *=0.017453292519943334D;

			int xva = cx + (int) Math.Round(ax * System.Math.Cos(fAngA));
			int yva = cy + (int) Math.Round(-ay * Math.Sin(fAngA));
			_mkLinVirt(aBndA, cx, cy, xva, yva);

			int xv_ = cx + (int) Math.Round(ax * Math.Cos(fAngZ));
			int yv_ = cy + (int) Math.Round(- ay * Math.Sin(fAngZ));
			_mkLinVirt(aBndZ, cx, cy, xv_, yv_);

			// Midpoint ellipse walk from the top (x 0, y ay) to the center: dd and de choose a
			// step in x, in y, or both, and a band is emitted when y drops or a bound changes on
			// the new row.
			while (y > 0) 
			{
				if (dd < 0)  
				{ // nothing to do
					dd += sb * ((x << 1) + 3);
					de += b2 * (x += 1);
				} 
				else if (de < 0) 
				{
					dd += sb * ((x << 1) + 3) - a2 * (y - 1);
					px  = x;
					de += b2 * (x += 1) - sa * (((y--) << 1) - 3);
					_mkArcDiv(px,y,oy,cx,cy,iOdds,aBndA,aBndZ,iSects);
					oy  = y;
				} 
				else 
				{
					de -= sa * ((y << 1) - 3);
					dd -= a2 * (y -= 1);
					if (y != 0 && (aBndA[y] != aBndA[y-1] || aBndZ[y] != aBndZ[y-1])) 
					{
						_mkArcDiv(x,y,oy,cx,cy,iOdds,aBndA,aBndZ,iSects);
						px  = x;
						oy  = y;
					} 
				}
			}

			_mkArcDiv(x,0,oy,cx,cy,iOdds,aBndA,aBndZ,iSects);

			if((iOdds >> 16) != 0)
			{
				if ((iSects >> 16) != 0)
				{
					int pxStart = (yva <= cy || yv_ > cy) ? cx - x : cx;
					_mkDiv( pxStart,  cy,   x  + cx - pxStart + (iOdds & 0xffff), 1);
					return;
				}

				if( (iSects & 1) != 0 && yv_ > cy)
				{
					_mkDiv(cx - x, cy, x, 1);
				}
			}
		}

		// -------------------------------------------------------------------------
		private void fillEllipse(int cx, int cy, int w, int h) 
		{
			// Same walk as fillArc without angle bounds: each drop in y while x grows draws a band
			// 2x+oddX wide from cx-x above the center and mirrored below, and the last call fills
			// the full-width middle block of 2*oy+oddY rows.
			int ax  = w >> 1;
			int ay  = h >> 1;
			int oddX = w & 1;
			int oddY = h & 1;

			int x   = 0;            // I will draw the ellipse from right to left, starting at the top. Following this difficult maneuver,
			int y   = ay;          // I decided not to mirror the whole bloody thing using band-aids, but to write it linearly, which caused myself undue and general panic
			int oy  = y;

			/* ellipse scan pixel conversion */
			long asq = ax * ax << 1;
			long a2 = asq << 1;
			long bsq = ay * ay << 1;
			long b2 = bsq << 1;
			long dd = asq / 2 * (1 - (ay << 1)) + bsq;
			long de = bsq / 2 - asq * ((ay << 1) - 1);

			if (w != 0)
			{
				for (; y > 0;) 
				{
					if (dd<0)  
					{ // near poles ?
						dd += bsq * ((x << 1) + 3);
						de += b2 * (x += 1);
					}
					else if (de < 0) 
					{
						dd += bsq * ((x << 1) + 3) - a2 * (y - 1);
						int px1 = cx - x;
						int ow = ((x << 1) + oddX);
						de += b2 * (x += 1) - asq * (((y--) << 1) - 3);

						int oh = (oy - y);
						_mkDiv(px1, cy - oy, ow, oh);
						_mkDiv(px1, cy + y + oddY, ow, oh);
						oy = y; 
					}
					else 
					{ 
						/* more central columns */
						de -= asq * ((y << 1) - 3);
						dd -= a2 * (y -= 1);
					}
				}
			}

			_mkDiv(cx - ax, cy - oy,  w , (oy << 1) + oddY);
		}
		#endregion
	}
}

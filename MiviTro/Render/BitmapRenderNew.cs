using System;
using System.Drawing;
using System.Drawing.Imaging;
#if (DOTNET35 || DOTNET40 || DOTNET45 || DOTNET46 || DOTNET47 || DOTNET48 || NETCOREAPP || NET5_0  || NET6_0  || NET7_0  || NET8_0)
using MiviTro.Professional.vdCollections;
#else
using OldMiviTro.Professional.vdCollections;
#endif				
using MiviTro.Geometry;

namespace MiviTro.Render
{
	#region Bitmap Render
	internal unsafe sealed class BitmapRenderNew : GDIPlusRender
	{		
		BitmapData bmpData;
		PixelDrawingSurface memSurface;
		public BitmapRenderNew(MiviTro.Render.vdRender OriginalRender) :base(OriginalRender)
		{
		
		}

		public override bool IsLock
		{
			get
			{
				return (base.IsLock && bmpData!=null && memSurface!=null);
			}
		}

		public override void Lock()
		{
			base.Lock ();
			if (MemoryBitmap==null)return; 
			if (IsLock)return;
			bmpData = MemoryBitmap.LockBits(new Rectangle(0, 0,MemoryBitmap.Width, MemoryBitmap.Height),
											System.Drawing.Imaging.ImageLockMode.ReadWrite, MemoryBitmap.PixelFormat);
			memSurface =new PixelDrawingSurface(bmpData,(Palette!=null)?Palette.Background:BkColor);
											
		}

		public override void UnLock()
		{
			base.UnLock ();
			if(MemoryBitmap!=null && bmpData!=null)MemoryBitmap.UnlockBits(bmpData);
			bmpData=null;
			memSurface =null;
		}  
       
		public override void OnUpdateClipping(bool ispop)
		{
			bool islock = IsLock;
			if (islock) UnLock();
			base.OnUpdateClipping (ispop);
			if (islock) Lock();
		}


		public override void Clear(Color color, bool applyGradient) 
		{
			bool islock = IsLock;
			if (islock) UnLock();
			base.Clear (color, applyGradient);
			if (vdRender.IsColorEmpty(color) && this.LayoutRender!=null && graphics!=null && LayoutRender.MemoryBitmap!=null)
			{
				Rectangle src =new Rectangle(0,0,Width,Height);
				Rectangle dest=new Rectangle(OwnerGraphicsOffset.X,OwnerGraphicsOffset.Y,Width,Height);
				graphics.DrawImage(LayoutRender.MemoryBitmap,src,dest,GraphicsUnit.Pixel);
			}
			if (islock) Lock();
		}

		public override void PixelLineDraw(gPoint p1, gPoint p2)
		{
			if (!IsLock){base.PixelLineDraw (p1, p2); return;}
			
			Color scolor = SystemPenColor;
			if (scolor.A!=255)
			{
				this.UnLock();
				base.PixelLineDraw (p1, p2);
				this.Lock();
				return;
			}

			float penwidth =PenStyle.GetPixelWidth(this);
			memSurface.SetColor(scolor,(highLightFilter==HighLightFilter.On));
			memSurface.LineDraw((int)Math.Round(p1.x),(int)Math.Round(p1.y),(int)Math.Round(p2.x),(int)Math.Round(p2.y),(int)Math.Round((double)penwidth),0,1);

		}

		public override void DrawPLine(object sender,gPoints points )
		{
			if (!IsLock){base.DrawPLine (sender,points); return;}

			Color scolor = SystemPenColor;
			if (scolor.A!=255)
			{
				this.UnLock();
				base.DrawPLine (sender,points);
				this.Lock();
				return;
			}
			if (points==null || points.Count <2) return;
			if (this.PenStyle.LineType.IsDrawSolid(this))
			{
				float penwidth =PenStyle.GetPixelWidth(this);
				Point[] pointsInt =World2Pixelmatrix.gPoints2POINTArray(points);
				memSurface.SetColor(scolor,(highLightFilter==HighLightFilter.On));
				memSurface.DrawPolyline(pointsInt,(int)Math.Round((double)penwidth));
				
			}
			else
			{
				PenStyle.LineType.DrawPLine(sender,this,points,0);
			}
			TestTimerEvent();
		}

		public override void DrawString(object sender,grTextStyle style,grTextStyleExtra extra, string str,Box textBox)
		{
			bool islock = IsLock;
			if (islock) UnLock();
			base.DrawString (sender,style, extra, str, textBox);
			if (islock) Lock();
		}

		public override void DrawImage(object sender, ImageBind cImage, double cWidth, double cHeight)
		{
			bool islock = IsLock;
			if (islock) UnLock();
			base.DrawImage (sender, cImage, cWidth, cHeight);
			if (islock) Lock();
		}

		public override void DrawImagePolygon(object sender,ImageBind cImage , double angle , double scale ,gPoints inpoints)
		{
			bool islock = IsLock;
			if (islock) UnLock();
			base.DrawImagePolygon(sender,cImage ,angle , scale ,inpoints);
			if (islock) Lock();
		}

		public override bool DrawGdiBox(Point center, int size)
		{
			if (!IsLock)return base.DrawGdiBox (center, size);
			Color scolor = SystemPenColor;
			if (scolor.A!=255)
			{
				this.UnLock();
				bool res= base.DrawGdiBox (center, size);
				this.Lock();
				return res;
			}
			
			Point[] pointsInt =new Point[5];

			pointsInt[0].X=center.X-size/2;
			pointsInt[0].Y=center.Y-size/2;
			pointsInt[1].X=center.X+size/2;
			pointsInt[1].Y=center.Y-size/2;
			pointsInt[2].X=center.X+size/2;
			pointsInt[2].Y=center.Y+size/2;
			pointsInt[3].X=center.X-size/2;
			pointsInt[3].Y=center.Y+size/2;
			pointsInt[4].X=center.X-size/2;
			pointsInt[4].Y=center.Y-size/2;

			float penwidth =PenStyle.GetPixelWidth(this);
			
			memSurface.SetColor(scolor,(highLightFilter==HighLightFilter.On));
			memSurface.DrawPolyline(pointsInt,(int)Math.Round((double)penwidth));
			TestTimerEvent();
			return true;
		}

		public override void DrawSolidPolygon(object sender,gPoints inpoints,vdRender.PolygonType ptype )
		{
			if (!IsLock){base.DrawSolidPolygon (sender,inpoints,ptype); return;}

			Color scolor = SystemPenColor;
			if (scolor.A!=255 || PenStyle.gradientTypeProp!=apColorTransition.Uniform )
			{
				this.UnLock();
				base.DrawSolidPolygon (sender,inpoints,ptype);
				this.Lock();
				return;
			}

			if (inpoints.Count <3) return;
			
			Point[] pointsInt;
			if (ptype!=vdRender.PolygonType.TriangleStrip)pointsInt  =World2Pixelmatrix.gPoints2POINTArray(inpoints);else pointsInt  =World2Pixelmatrix.gPoints2POINTArrayTrig (inpoints);
			
			memSurface.SetColor(scolor,(highLightFilter==HighLightFilter.On));
			memSurface.FillPolygon(pointsInt);
			TestTimerEvent();
		}
	}
	#endregion
}

/*
 * Holds one component of a composite glyph: the glyph index it uses, its flags, a 2x2 transform
 * and an x/y offset, which ContourPoint applies when copying that glyph's points.
 */
using System;

namespace MiviTro.Fonts
{
	public class CompositeSubGlyph
	{
		public int GlyphIndex;
		public ushort Flags;
		public OTFScale Scale;
		public int Arg1, Arg2;
		/// <summary>
		/// Identity means unit diagonal, no shear and zero offset, so points can be copied
		/// unchanged.
		/// </summary>
		public bool IsIdentityMatrix()
		{
			return (this.Scale.xx==1.0 && this.Scale.yy==1.0 && this.Scale.xy==0.0 && this.Scale.yx==0.0 && this.Arg1==0 && this.Arg2==0);
		}
		public CompositeSubGlyph(int glyphIndex,ushort flags, OTFScale scale)
		{
			this.GlyphIndex=glyphIndex;
			this.Flags=flags;
			this.Scale = scale;
		}
		public CompositeSubGlyph(int glyphIndex,ushort flags, int arg1, int arg2)
		{
			this.GlyphIndex=glyphIndex;
			this.Flags=flags;
			this.Arg1=arg1;
			this.Arg2=arg2;
		}

	}
}

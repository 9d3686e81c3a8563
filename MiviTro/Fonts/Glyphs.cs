using MiviTro.Generic;


namespace MiviTro.Fonts
{
	/// <summary>
	/// Glyphs are the primitives that make up a character
	/// </summary>
	public class Glyphs:list<Glyph>
	{
		/// <summary>
		/// Glyph collection; adds only constructors to list&lt;Glyph&gt;.
		/// </summary>
		public Glyphs():base()
		{
		}

		/// <summary>
		/// Count starts equal to capacity, with every slot null.
		/// </summary>
		public Glyphs(int capacity):base(capacity)
		{
		}
	}

}

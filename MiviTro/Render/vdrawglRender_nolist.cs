/*
 * Renderer variant that reports no display-list support and otherwise uses the base vdrawglRender
 * behaviour unchanged.
 */
using MiviTro.Geometry;

using MiviTro.Serialize;


namespace MiviTro.Render
{
	internal class vdrawglRender_nolist  : vdrawglRender
	{
		public vdrawglRender_nolist(vdRender OriginalRender)
			:base(OriginalRender)
		{
		}

		
		#region Properties

		public override SupportListFlag SupportLists
        {
            get { return SupportListFlag.None; }
        }

		#endregion
	}
}

using MiviTro.Render;

namespace MiviTro.Professional.vdPrimaries
{
    public partial class vdLayout
    {
        /// <summary>True while the layout is shown in perspective.</summary>
        internal bool IsPerspectiveActive
        {
            get { return PerspectiveMod == vdRender.VdConstPerspectiveMod.PerspectON; }
        }

        /// <summary>True when the drawing image of the control is not there yet (the layout must be drawn first).</summary>
        internal bool NeedRedraw
        {
            get { BitmapWrapper context = Render.GraphicsContext; return context == null || context.IsClear; }
        }
    }
}

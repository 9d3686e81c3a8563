using MiviTro.Geometry;
using MiviTro.Render;

namespace MiviTro.Professional.vdPrimaries
{
    /// <summary>A view of a layout kept so ZoomPrevious can go back to it.</summary>
    public class zoomHistory
    {
        readonly gPoint mViewCenter;
        readonly double mViewSize;
        readonly Matrix mWorld2View;

        public zoomHistory(vdLayout layout, string commandId)
        {
            mViewCenter = new gPoint(layout.ViewCenter);
            mViewSize = layout.ViewSize;
            mWorld2View = new Matrix(layout.World2ViewMatrix);
            CommandId = commandId ?? "";
        }

        /// <summary>The command that changed the view after this one.</summary>
        public string CommandId { get; private set; }

        /// <summary>Gives the layout this view back.</summary>
        public void Apply(vdLayout layout)
        {
            layout.World2ViewMatrix = mWorld2View;
            layout.ViewCenter = mViewCenter;
            layout.ViewSize = mViewSize;
        }
    }
}

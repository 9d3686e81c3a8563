using MiviTro.Professional.vdObjects;

namespace MiviTro.Professional.ActionUtility
{
    // The magnifier that Utility runs.
    public partial class Utility
    {
        /// <summary>Shows the drawing under the cursor enlarged MagnifierZoom times (MagnifierSize pixels) until a click, Enter, Escape or ExtraCancelKeyCode.</summary>
        public void StartUserMagnifier(vdDocument document, int MagnifierZoom, int MagnifierSize, int ExtraCancelKeyCode)
        {
            vdPrimaries.vdLayout layout = document != null ? document.ActiveLayOut : mLayout;
            object value;
            Run(new ActionMagnifier(layout, MagnifierZoom, MagnifierSize, ExtraCancelKeyCode), out value);
        }
    }
}

/*
 * Handler signature for coordinate changes; the ref string lets handlers replace the caller's
 * text.
 */
namespace vdControls
{
    public delegate void ChangeCoordEventHandler(short stype, double x, double y, double z, ref string NewString);
}

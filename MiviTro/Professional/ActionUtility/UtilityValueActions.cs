/*
 * Maps the kinds string, int, real and key to the actions that read each; any other kind leaves
 * the ref action unchanged.
 */
using MiviTro.Actions;

namespace MiviTro.Professional.ActionUtility
{
    // The string, number and key actions that Utility runs.
    public partial class Utility
    {
        partial void NewValueAction(string kind, ref BaseAction action)
        {
            switch (kind)
            {
                case "string": action = new ActionGetString(); break;
                case "int": action = new ActionGetInt(); break;
                case "real": action = new ActionGetReal(); break;
                case "key": action = new ActionGetUserKey(); break;
            }
        }
    }
}

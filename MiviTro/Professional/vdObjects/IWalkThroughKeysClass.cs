/*
 * COM-visible keyboard bindings for walk-through navigation, each a System.Windows.Forms.Keys
 * value. They cover speed increase and decrease, fly, up, down, forward, backward, and sidestep
 * left and right. Every binding can be read and reassigned.
 */
using System;
using System.Windows.Forms;
using MiviTro.Serialize;
using MiviTro.Professional.vdPrimaries;
using MiviTro.Professional.vdCollections;
using System.Runtime.InteropServices;

namespace MiviTro.Professional.vdObjects
{
    [ComVisible(true), Guid("795906DF-D67E-46c8-8BE7-124412683423")]
    public interface IWalkThroughKeysClass
    {
        Keys MovementSpeedIncrease { get; set; }
        Keys MovementSpeedDecrease { get; set; }
        Keys Fly { get; set; }
        Keys Up { get; set; }
        Keys Down { get; set; }
        Keys Forward { get; set; }
        Keys Backward { get; set; }
        Keys SidestepLeft { get; set; }
        Keys SidestepRight { get; set; }
    }
}

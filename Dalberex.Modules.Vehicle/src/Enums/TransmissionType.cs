/*
 * Transmission choices; Both is 2 and Default is 3, the pair used by the search defaults.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum TransmissionType
    {
        [Description("Automatic")]
        Automatic,
        [Description("Manual")]
        Manual,
        [Description("Both")]
        Both,
        [Description("Default")]
        Default
    }
}

/*
 * Values do not follow declaration order: Workshop is 1 and SubDealer is 2, so sorting by value
 * puts Workshop second.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Vehicle.Enums
{
    public enum ServiceCenterType
    {
        [Description("Dealer")]
        Dealer = 0,
        [Description("SubDealer")]
        SubDealer = 2,
        [Description("Workshop")]
        Workshop = 1
    }
}

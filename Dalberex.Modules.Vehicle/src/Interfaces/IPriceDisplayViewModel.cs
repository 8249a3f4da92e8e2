/*
 * A view model contract exposing the PricingPer period that prices are shown for.
 */
using Dalberex.Modules.Vehicle.Enums.Filters;

namespace Dalberex.Modules.Vehicle.Interfaces
{
    public interface IPriceDisplayViewModel
    {
        PricingPer PriceDisplay { get; set; }
    }
}

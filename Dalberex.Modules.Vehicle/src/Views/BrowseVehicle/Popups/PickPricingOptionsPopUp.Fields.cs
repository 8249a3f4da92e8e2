/*
 * Fields holding the popup's start and end price entry controls.
 */
using Dalberex.Common.Extensions;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    public sealed partial class PickPricingOptionsPopUp
    {
        private LimitlessEntryExtension StartPrice;
        private LimitlessEntryExtension EndPrice;
    }
}

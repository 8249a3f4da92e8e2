/*
 * Binds the generic reactive result popup page to the pricing options view model and its result
 * type.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    /// <summary>
    /// The result is nullable, so callers must handle getting no price back.
    /// </summary>
    public class PickPricingOptionsPopUpBase : ReactiveResultPopUpPage<
        PickPricingOptionsPopUpViewModel, (Price Price, PricingPer PricingPer)?>
    { }
}

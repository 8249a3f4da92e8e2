/*
 * Closes the generic reactive result popup over the car-make picker view model, so the popup
 * returns a list of makes.
 */
using System.Collections.Generic;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    public class PickCarMakesPopupBase : ReactiveResultPopUpPage<PickCarMakesPopupViewModel, List<BaseMake>>
    {
        /// <summary>
        /// Does no setup of its own beyond the base constructor.
        /// </summary>
        public PickCarMakesPopupBase() { }
    }
}

/*
 * Provides the base popup page that pairs PickVehicleSortPopupViewModel with a reactive result of
 * type nullable VehicleSortBy.
 */
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Dalberex.Modules.Vehicle.Enums.Filters;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    public class PickVehicleSortPopupBase : Core.FE.XAM.Pages.Reactive.ReactiveResultPopUpPage<PickVehicleSortPopupViewModel, VehicleSortBy?>
    {
        public PickVehicleSortPopupBase()
        {
        }
    }
}

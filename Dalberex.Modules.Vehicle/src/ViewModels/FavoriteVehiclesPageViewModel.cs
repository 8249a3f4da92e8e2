/*
 * Lists the user's favorite vehicles and reloads them each time the page is navigated to. A
 * refresh command fetches the list and refills the bound collection, with IsRefreshing following
 * its execution state. Toggling a favorite removes the vehicle from the list when the service
 * reports it is no longer a favorite. HasFavoriteVehicles is recomputed after each change, and
 * selecting a vehicle opens its details page by code.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models.Booking;
using Dalberex.Modules.Vehicle.Interfaces;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed class FavoriteVehiclesPageViewModel : ReactivePageViewModel, IToggleFavoriteCommander
    {
        private readonly IVehicleService _vehicleService;

        public FavoriteVehiclesPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IVehicleService vehicleService)
            : base(navigationService, cultureManager)
        {
            _vehicleService = vehicleService;

            RefreshFavoriteVehiclesCommand = ReactiveCommand.CreateFromTask(LoadFavoriteVehiclesAsync);
            GoToVehiclesDetailsCommand = ReactiveCommand.CreateFromTask<VehicleSummary>(GoToVehicleDetailsAsync);
            ToggleFavoriteCommand = ReactiveCommand.CreateFromTask<VehicleSummary>(ToggleFavoriteAsync);

            // IsRefreshing is true exactly while a load runs, whichever caller started it.
            RefreshFavoriteVehiclesCommand.IsExecuting.Subscribe(executing => IsRefreshing = executing);
        }

        public ObservableCollection<VehicleSummary> FavoriteVehicles { get; } = new ObservableCollection<VehicleSummary>();

        [Reactive] public bool IsRefreshing { get; set; }

        [Reactive] public bool HasFavoriteVehicles { get; set; }

        public ReactiveCommand<Unit, Unit> RefreshFavoriteVehiclesCommand { get; }

        public ReactiveCommand<VehicleSummary, Unit> GoToVehiclesDetailsCommand { get; }

        public ICommand ToggleFavoriteCommand { get; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Every navigation to the page reloads the list, including returns from the details
            // page.
            RefreshFavoriteVehiclesCommand.Execute().Subscribe();
        }

        private async Task LoadFavoriteVehiclesAsync()
        {
            var response = await _vehicleService.GetFavoriteCars();
            // Clearing and re-adding keeps the same collection instance bound. A null response or
            // vehicle list leaves it empty and HasFavoriteVehicles false.
            FavoriteVehicles.Clear();
            foreach (var vehicle in response?.Data?.Vehicles ?? Enumerable.Empty<VehicleSummary>())
            {
                FavoriteVehicles.Add(vehicle);
            }

            HasFavoriteVehicles = FavoriteVehicles.Count > 0;
        }

        private async Task ToggleFavoriteAsync(VehicleSummary vehicle)
        {
            var response = await _vehicleService.FavoriteUnfavorite(vehicle.Code);
            // The vehicle is removed only when SuccessCode is 0 and Data is false; any other
            // response leaves the list as it is.
            if (response?.SuccessCode == 0 && !response.Data)
            {
                FavoriteVehicles.Remove(vehicle);
                HasFavoriteVehicles = FavoriteVehicles.Count > 0;
            }
        }

        private async Task GoToVehicleDetailsAsync(VehicleSummary vehicle)
        {
            // A null selection is ignored.
            if (vehicle is null)
            {
                return;
            }

            await NavigationService.NavigateAsync($"Vehicle_{C.BROWSE_VEHICLE_DETAILS_KEY}", new NavigationParameters { { "VehicleCode", vehicle.Code } });
        }
    }
}

/*
 * Drives the list of the user's own vehicles. Navigating to the page runs RefreshVehiclesCommand,
 * which fetches the vehicles, splits them into unpublished and published groups and sets the empty
 * flag. The command's executing state drives the refresh indicator. Its errors flow into
 * Exceptions, which the constructor hands to the exception handler. The other commands either
 * navigate to fixed page keys or clear one visibility flag. Selecting a vehicle stores it in
 * shared state before its details page opens.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed class VehicleListPageViewModel : ReactivePageViewModel
    {
        private readonly IVehicleService _vehicleService;

        public VehicleListPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IVehicleService vehicleService, IExceptionHandler exceptionHandler)
            : base(navigationService, cultureManager)
        {
            _vehicleService = vehicleService;
            // DisposeWith ties this subscription to Disposal, so it ends when Disposal is
            // disposed. Until then, every error pushed into Exceptions reaches
            // exceptionHandler.Handle, including errors routed from the refresh command below.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            RefreshVehiclesCommand = ReactiveCommand.CreateFromTask(LoadVehiclesAsync);
            SelectedVehicleCommand = ReactiveCommand.CreateFromTask<Models.MyVehicle.MyVehicle>(OpenVehicleAsync);
            // The literal parameter key must stay equal to
            // AddVehicleInfoPage.AddVehicleInfoPageMode, and it carries
            // AddVehicleInfoPageMode.New.
            OpenAddVehicleCommand = ReactiveCommand.CreateFromTask(() => NavigationService.NavigateAsync($"Vehicle_{C.ADD_VEHICLE_INFO_KEY}", new NavigationParameters { { "AddVehicleInfoPageMode", AddVehicleInfoPageMode.New } }));
            OpenHowDalberexWorksCommand = ReactiveCommand.CreateFromTask(() => NavigationService.NavigateAsync("Dalberex_HowDalberexWorks"));
            OpenGetApprovedScreenCommand = ReactiveCommand.CreateFromTask(() => NavigationService.NavigateAsync("Identity_GetApproved"));
            OpenBrowsePageCommand = ReactiveCommand.CreateFromTask(() => NavigationService.NavigateAsync($"Vehicle_{C.BROWSE_VEHICLE_LIST_KEY}"));
            CloseGetApprovedViewCommand = ReactiveCommand.Create(() => { IsGetApprovedVisible = false; });
            DismissAddMoreCarsOverlayCommand = ReactiveCommand.Create(() => { IsAddMoreCarsOverlayVisible = false; });
            DismissAttentionCarsOverlayCommand = ReactiveCommand.Create(() => { IsAttentionCarsOverlayVisible = false; });
            DismissTripsPendingOverlayCommand = ReactiveCommand.Create(() => { IsTripsPendingOverlayVisible = false; });

            // IsExecuting is true only while a load runs, so the pull-to-refresh indicator starts
            // and stops with it.
            RefreshVehiclesCommand.IsExecuting.Subscribe(executing => IsVehiclesListRefreshing = executing);
            // Without this routing, a failed load would become an unobserved command exception;
            // here it reaches the same handler as the other errors.
            RefreshVehiclesCommand.ThrownExceptions.Subscribe(Exceptions);
            // WhenAnyValue emits the current value at once, so PercentageString starts as "0%". A
            // value of 45 becomes "45%".
            this.WhenAnyValue(vm => vm.VerifyingPercentage).Subscribe(percentage => PercentageString = $"{percentage}%");
        }

        public ObservableCollection<VehiclesGroup> VehicleGroups { get; } = new ObservableCollection<VehiclesGroup>();

        [Reactive] public bool HasNoVehicles { get; set; }

        [Reactive] public bool IsVehiclesListRefreshing { get; set; }

        [Reactive] public bool IsGetApprovedVisible { get; set; }

        [Reactive] public bool IsGetApprovedCloseButtonVisible { get; set; } = true;

        [Reactive] public bool IsAddMoreCarsOverlayVisible { get; set; }

        [Reactive] public bool IsAttentionCarsOverlayVisible { get; set; }

        [Reactive] public bool IsTripsPendingOverlayVisible { get; set; }

        [Reactive] public int VerifyingPercentage { get; set; }

        [Reactive] public string PercentageString { get; set; }

        public ReactiveCommand<Unit, Unit> RefreshVehiclesCommand { get; }

        public ReactiveCommand<Models.MyVehicle.MyVehicle, Unit> SelectedVehicleCommand { get; }

        public ReactiveCommand<Unit, INavigationResult> OpenAddVehicleCommand { get; }

        public ReactiveCommand<Unit, INavigationResult> OpenHowDalberexWorksCommand { get; }

        public ReactiveCommand<Unit, INavigationResult> OpenGetApprovedScreenCommand { get; }

        public ReactiveCommand<Unit, INavigationResult> OpenBrowsePageCommand { get; }

        public ReactiveCommand<Unit, Unit> CloseGetApprovedViewCommand { get; }

        public ReactiveCommand<Unit, Unit> DismissAddMoreCarsOverlayCommand { get; }

        public ReactiveCommand<Unit, Unit> DismissAttentionCarsOverlayCommand { get; }

        public ReactiveCommand<Unit, Unit> DismissTripsPendingOverlayCommand { get; }

        /// <summary>
        /// Runs on every navigation to this page, so the list reloads each time. Subscribe is
        /// required because Execute returns an observable that does nothing until it is subscribed.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            RefreshVehiclesCommand.Execute().Subscribe();
        }

        private async Task LoadVehiclesAsync()
        {
            // A null response or null Data both fall back to an empty list, so the rest of the
            // method still runs and reports the empty state.
            var vehicles = (await _vehicleService.GetMyVehicles())?.Data ?? new System.Collections.Generic.List<Models.MyVehicle.MyVehicle>();
            // The clear happens after the await, so the old groups stay on screen while the
            // request is in flight.
            VehicleGroups.Clear();
            var unpublished = vehicles.Where(vehicle => !vehicle.IsPublished).ToList();
            var published = vehicles.Where(vehicle => vehicle.IsPublished).ToList();
            // A group is added only when it has vehicles, and unpublished comes first. Example: A
            // unpublished, B and C published gives [A] then [B, C]. If all three are published,
            // there is one group.
            if (unpublished.Count > 0)
            {
                VehicleGroups.Add(new VehiclesGroup(AppResource.unpublished, true, unpublished));
            }

            if (published.Count > 0)
            {
                VehicleGroups.Add(new VehiclesGroup(AppResource.published, false, published));
            }

            // Taken from the full list, so this is true only when both groups were skipped.
            HasNoVehicles = vehicles.Count == 0;
        }

        private async Task OpenVehicleAsync(Models.MyVehicle.MyVehicle vehicle)
        {
            // A null parameter returns without storing anything or navigating.
            if (vehicle is null)
            {
                return;
            }

            // The whole object is placed in shared state under "MyVehicle" before navigation
            // starts, while only VehicleCode travels as a navigation parameter.
            Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.SetItem("MyVehicle", vehicle);
            await NavigationService.NavigateAsync($"Vehicle_{C.VEHICLE_DETAILS_KEY}", new NavigationParameters { { "VehicleCode", vehicle.VehicleCode } });
        }
    }
}

/*
 * Shows one vehicle's details. InitializeAsync loads the vehicle by its code and then fetches the
 * owner's profile. Owner-derived display values (rating, image, name, response time) are projected
 * from OwnerData through observables, so they refresh whenever the owner changes. Commands stay
 * disabled until VehicleDetail is set, and the navigation commands' IsExecuting streams feed the
 * busy state. The loaded address goes out on CarLocationUpdatedEvent after loading and again when
 * the map dialog opens, and the raw details are stored in the StateManager singleton under
 * "BrowseVehicleDetails".
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Events;
using Dalberex.Common.Events.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Identity.Helpers;
using Dalberex.Modules.Vehicle.Events;
using Dalberex.Modules.Vehicle.Interfaces;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Events;
using Prism.Navigation;
using Prism.Services.Dialogs;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle
{
    public sealed class BrowseVehicleDetailsPageViewModel : ReactivePageViewModel, IToggleFavoriteCommander
    {
        private readonly IVehicleService _vehicleService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// This is the raw service payload kept next to the wrapped VehicleDetail. The booking page
        /// receives it unchanged.
        /// </summary>
        private BrowseVehicleDetails _vehicleDetails;

        public BrowseVehicleDetailsPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IExceptionHandler exceptionHandler,
            IVehicleService vehicleService, IEventAggregator eventAggregator, IDialogService dialogService)
            : base(navigationService, cultureManager)
        {
            _vehicleService = vehicleService;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;
            // Commands built with ReactiveHelpers are given this Exceptions stream, so their
            // failures reach the handler here. The subscription lives as long as Disposal.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            var whenOwnerDataChanged = this.WhenAnyValue(vm => vm.OwnerData);
            // A null owner feeds 0 into the calculation, so the rating shown before the owner
            // loads comes from zero.
            whenOwnerDataChanged.Select(owner => MathUtilities.Ceiling(owner?.RatingAverage ?? 0f, 5f)).ToPropertyEx(this, vm => vm.OwnerRate).DisposeWith(Disposal);
            // If there is no owner or no image, GetImageSource is given null and the "profile.png"
            // fallback name.
            whenOwnerDataChanged.Select(owner => ImageManager.GetImageSource(owner?.Image, "profile.png", Core.FE.XAM.Enums.ImageSize.Small)).ToPropertyEx(this, vm => vm.OwnerImage).DisposeWith(Disposal);
            whenOwnerDataChanged.Select(owner => UserHelpers.CreateFullName(owner?.FirstName, owner?.LastName)).ToPropertyEx(this, vm => vm.UserName).DisposeWith(Disposal);
            // AverageResponseHours arrives as a string and is parsed with the invariant culture,
            // so "2.5" gives 2 h 30 min whatever the device locale. A null or unparsable value
            // gives a zero duration.
            whenOwnerDataChanged.Select(owner => TimeSpan.FromHours(double.TryParse(owner?.AverageResponseHours, NumberStyles.Float, CultureInfo.InvariantCulture, out var hours) ? hours : 0))
                .ToPropertyEx(this, vm => vm.ResponseDuration).DisposeWith(Disposal);

            // This stays false until InitializeAsync assigns VehicleDetail. Every command below
            // therefore remains disabled if loading was skipped or returned no data.
            var hasVehicle = this.WhenAnyValue(vm => vm.VehicleDetail).Select(vehicle => vehicle != null);
            BookCarCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteBookCarCommand, hasVehicle, Exceptions);
            OpenOwnerProfileCommand = ReactiveHelpers.CreateCommandFromTask(
                () => NavigationService.NavigateAsync($"Vehicle_{C.OWNER_PROFILE_KEY}", new NavigationParameters { { "OwnerId", VehicleDetail?.OwnerId } }), hasVehicle, Exceptions);
            OpenReviewsPageCommand = ReactiveHelpers.CreateCommandFromTask(
                () => NavigationService.NavigateAsync($"Vehicle_{C.VEHICLE_REVIEWS_KEY}", new NavigationParameters { { "VehicleCode", VehicleDetail?.VehicleCode } }), hasVehicle, Exceptions);
            ShowMapDialogCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteShowMapDialogCommand, hasVehicle, Exceptions);
            // This toggle runs synchronously and is not given the Exceptions stream, unlike the
            // task-based commands.
            ShowOtherFeaturesCommand = ReactiveCommand.Create(() => { IsOtherFeaturesVisible = !IsOtherFeaturesVisible; }, hasVehicle);
            ViewItemsDetailsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteViewItemsDetailsCommand, hasVehicle, Exceptions);
            ToggleFavoriteCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteToggleFavoriteCommand, hasVehicle, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            // ShowOtherFeaturesCommand and ToggleFavoriteCommand are left out of this list.
            RegisterNonParallelCommands(BookCarCommand.IsExecuting, OpenOwnerProfileCommand.IsExecuting, OpenReviewsPageCommand.IsExecuting,
                ShowMapDialogCommand.IsExecuting, ViewItemsDetailsCommand.IsExecuting);
        }

        [Reactive] public BrowseVehicleDetail VehicleDetail { get; private set; }

        [Reactive] public bool IsOtherFeaturesVisible { get; private set; }

        [Reactive] public OwnerProfile OwnerData { get; private set; }

        [ObservableAsProperty] public float OwnerRate { get; }

        [ObservableAsProperty] public Xamarin.Forms.ImageSource OwnerImage { get; }

        [ObservableAsProperty] public string UserName { get; }

        [ObservableAsProperty] public TimeSpan ResponseDuration { get; }

        public ReactiveCommand<Unit, Unit> BookCarCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenOwnerProfileCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenReviewsPageCommand { get; }

        public ReactiveCommand<Unit, Unit> ShowMapDialogCommand { get; }

        public ReactiveCommand<Unit, Unit> ShowOtherFeaturesCommand { get; }

        public ReactiveCommand<Unit, Unit> ViewItemsDetailsCommand { get; }

        public ICommand ToggleFavoriteCommand { get; }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Without a vehicle code nothing is loaded, VehicleDetail stays null and all commands
            // stay disabled.
            var vehicleCode = parameters?.GetValue<string>("VehicleCode");
            if (string.IsNullOrEmpty(vehicleCode))
            {
                return;
            }

            // The try/finally makes sure HideLoading runs even when a service call throws or
            // returns no data.
            ShowLoading();
            try
            {
                // BookingFrom and BookingTo are optional. The browse page sends empty strings for
                // them when no dates are chosen.
                var response = await _vehicleService.GetVehiclesDetails(vehicleCode, parameters.GetValue<string>("BookingFrom"), parameters.GetValue<string>("BookingTo"));
                if (response?.Data == null)
                {
                    return;
                }

                // VehicleDetail must be set before the event publish and the owner fetch, because
                // both read from it.
                _vehicleDetails = response.Data;
                VehicleDetail = new BrowseVehicleDetail(response.Data);
                Title = VehicleDetail.Type;
                Singleton<StateManager>.Instance.SetItem("BrowseVehicleDetails", response.Data);
                _eventAggregator.GetEvent<CarLocationUpdatedEvent>().Publish(VehicleDetail.Address);
                // If this call throws, VehicleDetail is already populated but OwnerData stays
                // unset. A response without data leaves OwnerData null, and the derived owner
                // values fall back as described above.
                OwnerData = (await _vehicleService.GetOwnerData(VehicleDetail.OwnerId))?.Data;
            }
            finally
            {
                HideLoading();
            }
        }

        /// <summary>
        /// The booking page gets the raw BrowseVehicleDetails, not the BrowseVehicleDetail wrapper.
        /// </summary>
        private Task ExecuteBookCarCommand() =>
            NavigationService.NavigateAsync($"Booking_{C.BOOKING_AVAILABILITY_KEY}", new NavigationParameters { { "VehicleDetails", _vehicleDetails } });

        private async Task ExecuteToggleFavoriteCommand()
        {
            // A SuccessCode of 0 counts as success, and response.Data then holds the new favorite
            // state. Any other code, or a null response, leaves the flag unchanged and publishes
            // nothing.
            var response = await _vehicleService.ToggleUserFavoriteCar(VehicleDetail.VehicleCode);
            if (response?.SuccessCode == 0)
            {
                VehicleDetail.IsFavorite = response.Data;
                _eventAggregator.GetEvent<FavoriteStatusForVehicleChangedEvent>().Publish(new FavoriteVehicleStatus(VehicleDetail.VehicleCode, response.Data));
            }
        }

        private Task ExecuteShowMapDialogCommand()
        {
            _dialogService.ShowDialog(C.MapDialog);
            // The address is published again each time the dialog is opened, in addition to the
            // publish made during loading.
            _eventAggregator.GetEvent<CarLocationUpdatedEvent>().Publish(VehicleDetail.Address);
            return Task.CompletedTask;
        }

        private Task ExecuteViewItemsDetailsCommand()
        {
            var vehicleImages = VehicleDetail.Images;
            // The list is ordered with the profile image first, then exterior images, then
            // interior images, with nulls dropped. If Images is null the list is empty, and index
            // 0 still preselects the first entry.
            var images = new[] { vehicleImages?.ProfileImage }
                .Concat(vehicleImages?.ExteriorImages ?? Enumerable.Empty<Image>())
                .Concat(vehicleImages?.InteriorImages ?? Enumerable.Empty<Image>())
                .Where(image => image != null)
                .ToList();
            return NavigationService.NavigateAsync("Dalberex_CarouselImagePreview", new NavigationParameters
            {
                { "Images", images },
                { "SelectedImageIndex", 0 }
            });
        }
    }
}

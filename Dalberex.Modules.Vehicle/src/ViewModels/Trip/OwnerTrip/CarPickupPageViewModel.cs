/*
 * Backs the owner's car pickup step. The trip comes from StateManager at construction or, for a
 * push entry, from TripService by trip code. It is shown with a driver inspection text and two
 * one-item lookup lists with toggles. FirstSelectedCommand and SecondSelectedCommand each flip
 * their own flag and recompute AllSelected from both. CheckInspectionCommand writes the current
 * trip back to StateManager under "OwnerTripDetails" before opening Trip_OwnerStartTrip, and a
 * push for a trip that already has an inspection trial jumps straight to that page.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class CarPickupPageViewModel : PageViewModel
    {
        public readonly ITripService TripService;
        public readonly IVehicleService VehicleService;

        private OwnerTripDetails _ownerTripDetails;
        private BaseTrips _ownerTripDetail;
        private BrowseVehicleDetails _vehicleDetails;
        private BrowseVehicleDetail _vehicleDetail;
        private TripOwner _selectedTripOwner;
        /// <summary>
        /// Starts as an empty collection so the property is not null before OnNavigation replaces
        /// it with a one-item list; the other collections here start the same way.
        /// </summary>
        private ObservableCollection<BaseLookup> _selectedFirst = new();
        private string _viewDriverInspectionText;
        private ObservableCollection<bool> _isFirstSelected = new();
        private ObservableCollection<BaseLookup> _selectedSecond = new();
        private ObservableCollection<bool> _isSecondSelected = new();
        private bool _firstSelected;
        private bool _secondSelected;
        private bool _allSelected;

        public CarPickupPageViewModel(ITripService tripService, IVehicleService vehicleService,
            INavigationService navigationService, IPageDialogService pageDialogService) : base(
            navigationService, pageDialogService)
        {
            TripService = tripService;
            VehicleService = vehicleService;

            // Reads the trip stored under the shared "OwnerTripDetails" key, the key
            // CarDropOffSuccessfulPageViewModel writes on a push. With nothing stored, or an item
            // of another type, an empty OwnerTripDetails is used instead so the property is never
            // null here.
            OwnerTripDetails =
                StateManager.Instance.GetItem("OwnerTripDetails") as OwnerTripDetails ?? new OwnerTripDetails();
        }

        public TripOwner TripOwners
        {
            get => _selectedTripOwner;
            set => SetProperty(ref _selectedTripOwner, value);
        }

        public ObservableCollection<BaseLookup> SelectedFirst
        {
            get => _selectedFirst;
            set => SetProperty(ref _selectedFirst, value);
        }

        public ObservableCollection<BaseLookup> SelectedSecond
        {
            get => _selectedSecond;
            set => SetProperty(ref _selectedSecond, value);
        }

        public string ViewDriverInspectionText
        {
            get => _viewDriverInspectionText;
            set => SetProperty(ref _viewDriverInspectionText, value);
        }

        public BrowseVehicleDetail VehicleDetail
        {
            get => _vehicleDetail;
            set => SetProperty(ref _vehicleDetail, value);
        }

        public BrowseVehicleDetails VehicleDetails
        {
            get => _vehicleDetails;
            set => SetProperty(ref _vehicleDetails, value);
        }

        public OwnerTripDetails OwnerTripDetails
        {
            get => _ownerTripDetails;
            set => SetProperty(ref _ownerTripDetails, value);
        }

        public BaseTrips OwnerTripDetail
        {
            get => _ownerTripDetail;
            set => SetProperty(ref _ownerTripDetail, value);
        }

        public bool FirstSelected
        {
            get => _firstSelected;
            set => SetProperty(ref _firstSelected, value);
        }

        public ObservableCollection<bool> IsFirstSelected
        {
            get => _isFirstSelected;
            set => SetProperty(ref _isFirstSelected, value);
        }

        public ObservableCollection<bool> IsSecondSelected
        {
            get => _isSecondSelected;
            set => SetProperty(ref _isSecondSelected, value);
        }

        public bool SecondSelected
        {
            get => _secondSelected;
            set => SetProperty(ref _secondSelected, value);
        }

        public bool AllSelected
        {
            get => _allSelected;
            set => SetProperty(ref _allSelected, value);
        }

        /// <summary>
        /// A new command is built on each read, as with the other command properties in this class.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand CheckInspectionCommand => new(async () =>
        {
            // Writing the trip back before navigating keeps the StateManager entry matched to this
            // page's OwnerTripDetails, which the push lookup may have replaced.
            StateManager.Instance.SetItem("OwnerTripDetails", OwnerTripDetails);
            await NavigationService.NavigateAsync("Trip_OwnerStartTrip");
        });

        public DelegateCommand FirstSelectedCommand => new(() =>
        {
            // Toggle, then recompute: AllSelected is true only when both flags are true. With
            // First false and Second true, one tap makes First true and AllSelected true; a second
            // tap clears both again.
            FirstSelected = !FirstSelected;
            if (FirstSelected && SecondSelected)
            {
                AllSelected = true;
            }
            else
            {
                AllSelected = false;
            }
        });

        public DelegateCommand SecondSelectedCommand => new(() =>
        {
            // Mirrors FirstSelectedCommand with the two flags' roles swapped, so either toggle
            // keeps AllSelected consistent.
            SecondSelected = !SecondSelected;
            if (FirstSelected && SecondSelected)
            {
                AllSelected = true;
            }
            else
            {
                AllSelected = false;
            }
        });

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();

            // Only DriverName is a format argument. MakeAndModel is appended after a space onto
            // the resource text, so it becomes part of the format string itself. VehicleSummary
            // must be non-null here.
            ViewDriverInspectionText = string.Format(AppResource.viewDriverInspectionText + " " +
                                                     OwnerTripDetails.VehicleSummary.MakeAndModel,
                OwnerTripDetails.DriverName);

            // Each navigation starts with both toggles and AllSelected cleared.
            FirstSelected = false;
            SecondSelected = false;
            AllSelected = false;

            // Each list is rebuilt with a single lookup whose key is "0"; only the resource label
            // differs between the two.
            SelectedFirst = new ObservableCollection<BaseLookup>
            {
                new(AppResource.twoCopiesSigned, "0")
            };

            SelectedSecond = new ObservableCollection<BaseLookup>
            {
                new(AppResource.oneCopySigned, "0")
            };

            HideLoading();
            // All the work above is synchronous, so an already completed task is returned.
            return Task.FromResult(0);
        }

        public override async Task OnNavigationFromPush(INavigationParameters parameters)
        {
            // Unlike in CarDropOffSuccessfulPageViewModel, loading is shown before the TripCode
            // check, so the HideLoading at the end runs on every path, including when the key is
            // absent.
            ShowLoading();
            if (parameters != null && parameters.ContainsKey("TripCode"))
            {
                var tripCode = parameters.GetValue<string>("TripCode");

                var tripDetails = await TripService.OwnerTripDetails(tripCode);
                // The fetched result replaces the trip read in the constructor even when it is
                // null, which the next check handles by alerting and going back.
                OwnerTripDetails = tripDetails.Data;

                if (OwnerTripDetails == null)
                {
                    await PageDialogService.DisplayAlertAsync(null, AppResource.noRequestFound, Core.FE.XAM.Resources.AppResource.ok);
                    await NavigationService.GoBackAsync();
                }
                else if (OwnerTripDetails.InspectionTrialsCount >= 1)
                {
                    // A trip with at least one inspection trial skips this page's setup: it is
                    // stored under the shared key and Trip_OwnerStartTrip opens straight away.
                    StateManager.Instance.SetItem("OwnerTripDetails", OwnerTripDetails);
                    await NavigationService.NavigateAsync("Trip_OwnerStartTrip");
                }
                else
                {
                    // Repeats OnNavigation's text and list setup for the trip fetched from the
                    // push; here AllSelected keeps its current value.
                    ViewDriverInspectionText = string.Format(AppResource.viewDriverInspectionText + " " +
                                                             OwnerTripDetails.VehicleSummary.MakeAndModel,
                        OwnerTripDetails.DriverName);

                    FirstSelected = false;
                    SecondSelected = false;

                    SelectedFirst = new ObservableCollection<BaseLookup>
                    {
                        new(AppResource.twoCopiesSigned, "0")
                    };

                    SelectedSecond = new ObservableCollection<BaseLookup>
                    {
                        new(AppResource.oneCopySigned, "0")
                    };
                }
            }

            HideLoading();
        }
    }
}

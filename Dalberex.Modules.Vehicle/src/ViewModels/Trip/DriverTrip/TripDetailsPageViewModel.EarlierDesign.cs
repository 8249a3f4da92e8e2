/*
 * Builds the read-only display state of a driver's trip details page from the view model's
 * TripDetails, VehicleDetails, BookingDetails, TripInvoices, TripOwner and
 * IsTripOnExaminationByAdmin values. It also wires navigation, trip-cancel and location commands.
 * SetupObservables turns each source value into one or more ObservableAsProperty values through
 * ReactiveUI pipelines on the main thread, and some derived properties feed further pipelines. The
 * constructor creates two subjects that are handed both to the pick-up and drop-off location
 * pipelines and to ShowOnLocationCommand, so a place chosen through that command can replace the
 * trip's own address on screen. Edits to the drop-off's EditableAddress are throttled into
 * LocationChangedCommand, which starts a nearby-places lookup.
 */
using Core.FE.XAM.Enums;
using Core.FE.XAM.EventArgs;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Models.Commands;
using Core.FE.XAM.Models.Validator;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Extenions.Payment;
using Dalberex.Common.Extensions;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Booking.DriverBooking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.HubMessages;
using Dalberex.Common.Services.HubMessages.Abstractions;
using Dalberex.Common.Views.Pop;
using Dalberex.Modules.Identity.Helpers;
using Dalberex.Modules.Identity.Models.Authentication;
using Dalberex.Modules.Identity.Services.Authentication;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Services.Bookings;
using Dalberex.Modules.Vehicle.Services.SpecsServices;
using Dalberex.Modules.Vehicle.Services.TripServices;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Dalberex.Modules.Vehicle.Views;
using Dalberex.Modules.Vehicle.Views.Booking;
using Dalberex.Modules.Vehicle.Views.Trip.CreateTrip;
using Dalberex.Modules.Vehicle.Views.Trip.DriverTrip;
using Dalberex.Modules.Vehicle.Views.Trip.TripIssues;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Reactive.Subjects;
using Core.FE.XAM.Events;
using Dalberex.Common.Events;
using Dalberex.Common.Events.ExtensionBooking;
using Dalberex.Common.Models.Booking.KmPackages;
using Dalberex.Common.Models.Discounts;
using Dalberex.Common.Models.Booking.ProviderInfo;
using Dalberex.Common.Services.Booking;
using Dalberex.Common.Services.Calculations;
using Dalberex.Common.Services.Discounts;
using Dalberex.Common.Views.ExtensionBooking.Confirmation;
using Dalberex.Common.Views.ExtensionBooking.Confirmation.Sections;
using Dalberex.Common.Views.Trip;
using Dalberex.Modules.Identity.Services.CurrentUser;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripDetailsPageViewModel : ReactivePageViewModel
    {
        #region fields
        /// <summary>
        /// Services kept for the life of the view model; the constructor also passes several of
        /// them straight into command lambdas instead of reading these fields.
        /// </summary>
        private readonly ISessionService _sessionService;
        private readonly ITripService _tripService;
        private readonly IBookingService _bookingService;
        private readonly ISpecsService _specsService;
        private readonly IHubSignalRHandler _hubSignalRHandler;

        #endregion

        #region public properties
        #region Observables

        /// <summary>
        /// Each ObservableAsProperty below has a getter supplied by ReactiveUI.Fody and is fed by
        /// exactly one ToPropertyEx pipeline in SetupObservables, so assigning them anywhere else
        /// has no effect on what the view sees.
        /// </summary>
        [ObservableAsProperty] public BrowseVehicleDetail BrowseVehicleDetail { get; }
        [ObservableAsProperty] public string FullCarAddress { get; }
        /// <summary>
        /// NotStarted while TripDetails is null; otherwise the trip's raw status cast to the
        /// Vehicle module's TripStatus enum.
        /// </summary>
        [ObservableAsProperty] public TripStatus TripStatus { get; }
        [ObservableAsProperty] public string FullCity { get; }
        [ObservableAsProperty] public float VehicleRate { get; }
        [ObservableAsProperty] public bool ShowKmPackages { get; }
        [ObservableAsProperty] public KmPackage SelectedKmPackage { get; }
        /// <summary>
        /// AllowedKms comes from BookingDetails, ExtraKms from the selected km package, and
        /// TotalOfKms is their sum, e.g. 200 allowed plus 50 extra gives 250.
        /// </summary>
        [ObservableAsProperty] public int AllowedKms { get; }
        [ObservableAsProperty] public int ExtraKms { get; }
        [ObservableAsProperty] public int TotalOfKms { get; }
        /// <summary>
        /// Holds only invoice lines whose payment failed, and is null rather than an empty array
        /// when there are none.
        /// </summary>
        [ObservableAsProperty] public InvoiceDetails[] PendingTransactions { get; }
        [ObservableAsProperty] public float OwnerRating { get; }
        [ObservableAsProperty] public string OwnerFullName { get; }
        [ObservableAsProperty] public ImageSource OwnerImage { get; }
        [ObservableAsProperty] public DeliveryLocation TripPickUp { get; }
        [ObservableAsProperty] public string TripPickUpDetails { get; }
        [ObservableAsProperty] public Location TripPickUpLocation { get; }
        [ObservableAsProperty] public DeliveryLocation TripDropOff { get; }
        [ObservableAsProperty] public string TripDropOffGpsDetails { get; }
        [ObservableAsProperty] public Location TripDropOffLocation { get; }
        /// <summary>
        /// True only when both the pick-up and the drop-off location have resolved to a non-null
        /// Location.
        /// </summary>
        [ObservableAsProperty] public bool LocationsLoaded { get; }
        [ObservableAsProperty] public string UntilBalanceText { get; }
        [ObservableAsProperty] public List<TripInspectionsStartTrip> InspectionsAtStart { get; }
        [ObservableAsProperty] public List<TripInspectionsStartTrip> VehicleInspectionsAtStart { get; }
        [ObservableAsProperty] public List<TripInspectionsStartTrip> OwnerInspectionsAtStart { get; }
        [ObservableAsProperty] public List<TripInspectionsStartTrip> InspectionsAtComplete { get; }
        [ObservableAsProperty] public List<TripInspectionsStartTrip> VehicleInspectionsAtComplete { get; }
        [ObservableAsProperty] public List<TripInspectionsStartTrip> OwnerInspectionsAtComplete { get; }
        /// <summary>
        /// Each mileage appears twice: the raw nullable number, and a display string that is null
        /// when the number is null and otherwise the number followed by the Km resource text.
        /// </summary>
        [ObservableAsProperty] public int? CarMileagesAtStart { get; }
        [ObservableAsProperty] public string CarMileagesStart { get; }
        [ObservableAsProperty] public int? CarMileagesAtComplete { get; }
        [ObservableAsProperty] public string CarMileagesComplete { get; }
        [ObservableAsProperty] public int? FuelLevelAtStart { get; }
        [ObservableAsProperty] public int? FuelLevelAtComplete { get; }
        /// <summary>
        /// These flags turn on an inspection section only when mileage, fuel level and inspection
        /// list for that stage are all non-null.
        /// </summary>
        [ObservableAsProperty] public bool DisplayStartTripInspections { get; }
        [ObservableAsProperty] public bool DisplayCompleteInspections { get; }
        [ObservableAsProperty] public bool IsViewCancelled { get; }
        [ObservableAsProperty] public string ViewTitle { get; }
        [ObservableAsProperty] public bool ViewExtensionRequestCanceledByOwner { get; }
        [ObservableAsProperty] public string ViewTitleDescription { get; }
        [ObservableAsProperty] public Country SelectedCountry { get; }

        #endregion region

        #region commands        
        /// <summary>
        /// GoBack and ContactUs are navigation commands from Commands.CreateNavigation, while
        /// CancelTrip and ShowOnLocation are ReactiveCommands built in the constructor.
        /// </summary>
        public ICommand GoBackCommand { get; }
        public ICommand ContactUsCommand { get; }
        public ICommand CancelTripCommand { get; }
        public ReactiveCommand<Unit, Unit> ShowOnLocationCommand { get; }

        #endregion

        #endregion

        #region constructor
        /// <summary>
        /// Some services are stored in fields and others are only captured by the lambdas and
        /// pipelines set up below, so every parameter is still in use after construction.
        /// </summary>
        private TripDetailsPageViewModel(ISessionService sessionService, ITripService tripService, IPageDialogService dialogService, INavigationService navigationService, IBookingService bookingService, IHubSignalRHandler hubSignalRHandler, ISpecsService specsService, ICurrentUserService currentUserService, ICurrencyService currencyService) : base(dialogService, navigationService)
        {
            _sessionService = sessionService;
            _tripService = tripService;
            _specsService = specsService;
            _bookingService = bookingService;
            _hubSignalRHandler = hubSignalRHandler;

            // These two subjects are the only link between ShowOnLocationCommand and the location
            // pipelines; both receive the same instances.
            var pickUpSubject = new Subject<DeliveryLocation>();
            var dropOffSubject = new Subject<DeliveryLocation>();

            // SetupObservables runs before SetupCommands even though it wires InvokeCommand to
            // LocationChangedCommand. InvokeCommand with a property expression follows the
            // property itself, so it picks up the command once SetupCommands assigns it.
            SetupObservables(pickUpSubject, dropOffSubject, currentUserService, currencyService);
            SetupCommands();

            // Relative Prism navigation that pops three pages off the stack.
            GoBackCommand = Commands.CreateNavigation(() => navigationService.NavigateAsync("../../../"));
            // Navigates to the contact page without modal navigation and with animation.
            ContactUsCommand = Commands.CreateNavigation(() => navigationService.NavigateAsync(nameof(ContactUsPage), null, false, true));
            // The services are passed through so the shared CancelTripAsync extension can run the
            // whole cancel flow.
            CancelTripCommand = ReactiveCommand.CreateFromTask(() => CancelTripCommandExecuting(tripService, bookingService, specsService, dialogService));
            // Gives the location popup the same subjects that SetupObservables already listens to.
            ShowOnLocationCommand = ReactiveCommand.Create(() => ShowOnLocationCommandExecuting(pickUpSubject, dropOffSubject));
        }

        #endregion

        #region private methods

        #region setup

        /// <summary>
        /// Every pipeline here delivers its value on RxApp.MainThreadScheduler, so derived
        /// properties always change on the UI thread even when a source changes elsewhere.
        /// </summary>
        private void SetupObservables(Subject<DeliveryLocation> pickUpSubject, Subject<DeliveryLocation> dropOffSubject, ICurrentUserService currentUserService, ICurrencyService currencyService)
        {

            // One shared TripDetails observable that many of the pipelines below branch from.
            var tripDetailsObservable = this.WhenAnyValue(vm => vm.TripDetails);

            // The wrapper is rebuilt on every VehicleDetails change and is null when there are no
            // details.
            this.WhenAnyValue(vm => vm.VehicleDetails)
                .Select(vehicleDetails => vehicleDetails != null ? new BrowseVehicleDetail(vehicleDetails) : null)
                .ToPropertyEx(this, vm => vm.BrowseVehicleDetail, null, RxApp.MainThreadScheduler);

            this.WhenAnyValue(vm => vm.VehicleDetails)
                .Select(vehicleDetails =>
                {
                    if (vehicleDetails?.Address == null)
                        return null;

                    // Joins non-blank parts with ", ", e.g. city "North" and area "Centre" give
                    // "North, Centre", and a blank area gives just "North". If both parts are
                    // blank the join is empty, and the property becomes null instead of an empty
                    // string.
                    var fullAddress = string.Join(", ", new[] { vehicleDetails.Address.CityName, vehicleDetails.Address.AreaName }
                        .Where(branchAddressPart => !string.IsNullOrWhiteSpace(branchAddressPart)));

                    return string.IsNullOrWhiteSpace(fullAddress) ? null : fullAddress;
                })
                .ToPropertyEx(this, vm => vm.FullCarAddress, null, RxApp.MainThreadScheduler);

            // The cast assumes the trip's numeric status matches the Vehicle module's TripStatus
            // values.
            tripDetailsObservable
                .Select(tripDetails => tripDetails == null ? Enums.TripStatus.NotStarted : (Enums.TripStatus)tripDetails.TripStatus)
                .ToPropertyEx(this, vm => vm.TripStatus, default, RxApp.MainThreadScheduler);

            // Looks up the area name in SelectedCountry by first matching the vehicle's city code
            // and then its area code. It yields null if the country, the address, either code, the
            // city list or the area list is missing, or if no entry matches.
            this.WhenAnyValue(vm => vm.SelectedCountry, vm => vm.VehicleDetails)
                .Select(changed =>
                {
                    if (changed.Item1 == null || changed.Item2?.Address == null)
                        return null;

                    if (string.IsNullOrWhiteSpace(changed.Item2.Address.CityCode) || string.IsNullOrWhiteSpace(changed.Item2.Address.AreaCode))
                        return null;

                    return changed.Item1.Cities?
                        .FirstOrDefault(city => city.CityCode == changed.Item2.Address.CityCode)?.Areas?
                        .FirstOrDefault(area => area.AreaCode == changed.Item2.Address.AreaCode)?.Name;
                })
                .ToPropertyEx(this, vm => vm.FullCity, null, RxApp.MainThreadScheduler);

            // A missing vehicle or missing rating average is treated as 0 before it is passed to
            // MathUtilities.Ceiling with 5.
            this.WhenAnyValue(vm => vm.VehicleDetails)
                .Select(vehicleDetails => MathUtilities.Ceiling(vehicleDetails?.VehicleRatingAverage ?? 0, 5))
                .ToPropertyEx(this, vm => vm.VehicleRate, scheduler: RxApp.MainThreadScheduler);

            // ShowKmPackages and SelectedKmPackage both come from the trip's KmPackage, so the
            // flag is true exactly when the package is non-null.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.KmPackage != null)
                .ToPropertyEx(this, vm => vm.ShowKmPackages, scheduler: RxApp.MainThreadScheduler);

            tripDetailsObservable
                .Select(tripDetails => tripDetails?.KmPackage)
                .ToPropertyEx(this, vm => vm.SelectedKmPackage, scheduler: RxApp.MainThreadScheduler);

            // No booking details counts as 0 allowed km, so TotalOfKms still has a number.
            this.WhenAnyValue(vm => vm.BookingDetails)
                .Select(bookingDetails => bookingDetails?.AllowedKms ?? 0)
                .ToPropertyEx(this, vm => vm.AllowedKms, scheduler: RxApp.MainThreadScheduler);

            // A null package counts as 0 extra km.
            this.WhenAnyValue(vm => vm.SelectedKmPackage)
                .Select(selectedKmPackage=> selectedKmPackage?.ExtraKm ?? 0)
                .ToPropertyEx(this, vm => vm.ExtraKms, scheduler: RxApp.MainThreadScheduler);

            // Recomputed whenever either part changes, e.g. AllowedKms 300 and ExtraKms 0 give
            // 300.
            this.WhenAnyValue(vm => vm.AllowedKms, vm=>vm.ExtraKms)
                .Select(changed=> changed.Item1+ changed.Item2)
                .ToPropertyEx(this, vm => vm.TotalOfKms, scheduler: RxApp.MainThreadScheduler);

            // No invoices is treated as an empty line list. If 3 lines arrive and 1 reports
            // IsPaymentFailed, the property holds that single line. With 0 failed lines the
            // pattern check fails and the property is null.
            this.WhenAnyValue(vm => vm.TripInvoices)
                .Select(invoiceDetails => invoiceDetails?.InvoicesDetails ?? new List<InvoiceDetails>())
                .Select(invoiceLines => invoiceLines.Where(invoiceLine => invoiceLine.IsPaymentFailed()).ToArray() is { Length: > 0 } failedLines ? failedLines : null)
                .ToPropertyEx(this, vm => vm.PendingTransactions, scheduler: RxApp.MainThreadScheduler);

            // With no owner the rating is 0 and no ceiling call is made.
            this.WhenAnyValue(vm => vm.TripOwner)
                .Select(ownerData => ownerData != null ? MathUtilities.Ceiling(ownerData.RatingAverage, 5) : 0)
                .ToPropertyEx(this, vm => vm.OwnerRating, scheduler: RxApp.MainThreadScheduler);

            // UserHelpers.CreateFullName receives null names when there is no owner.
            this.WhenAnyValue(vm => vm.TripOwner)
                .Select(ownerData => UserHelpers.CreateFullName(ownerData?.FirstName, ownerData?.LastName))
                .ToPropertyEx(this, vm => vm.OwnerFullName, scheduler: RxApp.MainThreadScheduler);

            // The owner's image, or null when there is no owner, goes to ImageManager together
            // with "profile.png" and the small size.
            this.WhenAnyValue(vm => vm.TripOwner)
                .Select(ownerData => ImageManager.GetImageSource(ownerData?.Image, "profile.png", ImageSize.Small))
                .ToPropertyEx(this, vm => vm.OwnerImage, scheduler: RxApp.MainThreadScheduler);

        #region Loc pickup

            // An invalid or missing pick-up is replaced by a clone of DeliveryLocation.Empty, not
            // the shared Empty instance, so TripPickUp is non-null whenever this pipeline yields a
            // value. ShowOnLocationCommandExecuting depends on this to reach
            // ShowOnTheLocationCommand.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.PickUp)
                .Select(pickUp => pickUp?.HasValidLocation() != true ? (DeliveryLocation)DeliveryLocation.Empty.Clone() : pickUp)
                .ToPropertyEx(this, vm => vm.TripPickUp, scheduler: RxApp.MainThreadScheduler);

            // pickUpSubject starts with null, so the trip's own address details are shown until
            // the user picks a place in the location popup.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.Address?.Details)
                .CombineLatest(pickUpSubject.StartWith(default(DeliveryLocation)))
                .Select(changed => changed.Item2?.HasValidLocation() == true && !string.IsNullOrWhiteSpace(changed.Item2.EditableAddress) ? changed.Item2.EditableAddress : changed.Item1)
                .ToPropertyEx(this, vm => vm.TripPickUpDetails, scheduler: RxApp.MainThreadScheduler);

            // A pick-up chosen in the popup wins over the trip's own GPS. The trip GPS is used
            // only when it reports IsValid, and otherwise the location is null. As with the
            // details above, the trip GPS is used before pickUpSubject has emitted.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.Address?.Gps)
                .CombineLatest(pickUpSubject.StartWith(default(DeliveryLocation)))
                .Select(changed => changed.Item2?.HasValidLocation() switch
                {
                    true => new Location(changed.Item2!.Latitude!.Value, changed.Item2.Longitude!.Value),
                    _ => changed.Item1?.IsValid != true ? null : new Location(changed.Item1.Latitude!.Value, changed.Item1.Longitude!.Value)
                }).ToPropertyEx(this, vm => vm.TripPickUpLocation, scheduler: RxApp.MainThreadScheduler);

        #endregion

        #region Loc dropoff


            // Same rule as TripPickUp. This property is also the root of the EditableAddress
            // throttle at the end of this method, so a fresh clone starts a new watch on the new
            // instance.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.DropOff)
                .Select(dropOff => dropOff?.HasValidLocation() != true ? (DeliveryLocation)DeliveryLocation.Empty.Clone() : dropOff)
                .ToPropertyEx(this, vm => vm.TripDropOff, scheduler: RxApp.MainThreadScheduler);

            // A drop-off chosen in the popup with a valid location and a non-blank EditableAddress
            // wins. Otherwise the text falls back to the trip's Address.Details, the same source
            // the pick-up details use.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.Address?.Details)
                .CombineLatest(dropOffSubject.StartWith(default(DeliveryLocation)))
                .Select(changed => changed.Item2?.HasValidLocation() == true && !string.IsNullOrWhiteSpace(changed.Item2.EditableAddress) ? changed.Item2.EditableAddress : changed.Item1)
                .ToPropertyEx(this, vm => vm.TripDropOffGpsDetails, scheduler: RxApp.MainThreadScheduler);

            // Same rule as for the pick-up location, fed by dropOffSubject. LocationsLoaded
            // therefore stays false until both locations resolve to non-null.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.Address?.Gps)
                .CombineLatest(dropOffSubject.StartWith(default(DeliveryLocation)))
                .Select(changed => changed.Item2?.HasValidLocation() switch
                {
                    true => new Location(changed.Item2!.Latitude!.Value, changed.Item2.Longitude!.Value),
                    _ => changed.Item1?.IsValid != true ? null : new Location(changed.Item1.Latitude!.Value, changed.Item1.Longitude!.Value)
                })
                .ToPropertyEx(this, vm => vm.TripDropOffLocation, scheduler: RxApp.MainThreadScheduler);
        #endregion

            // Item1 is the drop-off and Item2 the pick-up; both must be non-null.
            this.WhenAnyValue(vm => vm.TripDropOffLocation, vm => vm.TripPickUpLocation)
                .Select(changed => changed.Item1 != null && changed.Item2 != null)
                .ToPropertyEx(this, vm => vm.LocationsLoaded, scheduler: RxApp.MainThreadScheduler);

            // Stays null until both a country and invoices are present. The format then takes the
            // country's currency name and the invoice total, and the result is converted to the
            // current culture.
            this.WhenAnyValue(vm => vm.SelectedCountry, vm => vm.TripInvoices)
                .Select(changed => changed.Item1 != null && changed.Item2 != null
                    ? string.Format(AppResource.currencyBalanceFormat, changed.Item1.CurrencyName, changed.Item2.Total).ConvertToCurrentCulture()
                    : null)
                .ToPropertyEx(this, vm => vm.UntilBalanceText, scheduler: RxApp.MainThreadScheduler);

            #region started Inspections

            // The raw start inspections list is passed through unchanged, so it can be null.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.InspectionsAtStart).ToPropertyEx(this, vm => vm.InspectionsAtStart, scheduler: RxApp.MainThreadScheduler);

            // A null or empty list becomes a new empty list. The rest is filtered to entries whose
            // VehicleView equals TripInspectionViews.Started.
            this.WhenAnyValue(vm => vm.InspectionsAtStart)
                .Select(inspectionsAtStart => inspectionsAtStart is not { Count: not 0 } ? new List<TripInspectionsStartTrip>() : inspectionsAtStart)
                .Select(tripInspectionsAtStart => tripInspectionsAtStart?
                    .Where(ins => ins.VehicleView == (int)TripInspectionViews.Started).ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.VehicleInspectionsAtStart, scheduler: RxApp.MainThreadScheduler);

            // Keeps entries whose VehicleView equals TripInspectionViews.Current. A null source
            // gives an empty list.
            this.WhenAnyValue(vm => vm.InspectionsAtStart)
                .Select(tripInspectionsAtStart => tripInspectionsAtStart?
                    .Where(ins => ins.VehicleView == (int)TripInspectionViews.Current).ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.OwnerInspectionsAtStart, scheduler: RxApp.MainThreadScheduler);

            // The completion inspections come from the trip's AccidentInspections, not from a
            // separate completion list.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.AccidentInspections).ToPropertyEx(this, vm => vm.InspectionsAtComplete, scheduler: RxApp.MainThreadScheduler);

            // Same Started filter as for the start inspections, applied to the completion list.
            this.WhenAnyValue(vm => vm.InspectionsAtComplete)
                .Select(inspectionsAtComplete => inspectionsAtComplete is not { Count: not 0 } ? new List<TripInspectionsStartTrip>() : inspectionsAtComplete)
                .Select(inspectionsAtComplete => inspectionsAtComplete?
                    .Where(ins => ins.VehicleView == (int)TripInspectionViews.Started).ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.VehicleInspectionsAtComplete, scheduler: RxApp.MainThreadScheduler);

            // Same Current filter as for the start inspections, applied to the completion list.
            this.WhenAnyValue(vm => vm.InspectionsAtComplete)
                .Select(inspectionsAtComplete => inspectionsAtComplete?
                    .Where(ins => ins.VehicleView == (int)TripInspectionViews.Current).ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.OwnerInspectionsAtComplete, scheduler: RxApp.MainThreadScheduler);

            // Fuel level and mileage at start stay null until the trip records them, which keeps
            // DisplayStartTripInspections false.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.FuelLevelAtStart)
                .ToPropertyEx(this, vm => vm.FuelLevelAtStart, scheduler: RxApp.MainThreadScheduler);

            // Null when there is no trip or no recorded start mileage.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.CarMileagesAtStart)
                .ToPropertyEx(this, vm => vm.CarMileagesAtStart, scheduler: RxApp.MainThreadScheduler);

            // Example: 12000 becomes "12000" directly followed by the Km resource text. A null
            // mileage stays null, so no orphan unit text is shown.
            this.WhenAnyValue(vm => vm.CarMileagesAtStart)
                .Select(startMileage => startMileage is null ? null : startMileage + AppResource.Km)
                .ToPropertyEx(this, vm => vm.CarMileagesStart, scheduler: RxApp.MainThreadScheduler);

            #endregion

            #region complete Inspections

            // Null until the trip records a completion fuel level, which keeps
            // DisplayCompleteInspections false.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.FuelLevelAtComplete)
                .ToPropertyEx(this, vm => vm.FuelLevelAtComplete, scheduler: RxApp.MainThreadScheduler);

            // Null when there is no trip or no recorded completion mileage.
            tripDetailsObservable
                .Select(tripDetails => tripDetails?.CarMileagesAtComplete)
                .ToPropertyEx(this, vm => vm.CarMileagesAtComplete, scheduler: RxApp.MainThreadScheduler);

            // Same formatting as the start mileage: the number and the Km text, or null.
            this.WhenAnyValue(vm => vm.CarMileagesAtComplete)
                .Select(currentMileage => currentMileage is null ? null : currentMileage + AppResource.Km)
                .ToPropertyEx(this, vm => vm.CarMileagesComplete, scheduler: RxApp.MainThreadScheduler);

            #endregion

            // An empty but non-null inspection list still counts as present here.
            this.WhenAnyValue(vm => vm.CarMileagesAtStart, vm => vm.FuelLevelAtStart, vm => vm.InspectionsAtStart)
                .Select(changed => changed is { Item1: not null, Item2: not null, Item3: not null }).ToPropertyEx(this, vm => vm.DisplayStartTripInspections, scheduler: RxApp.MainThreadScheduler);

            // Same three-way check for the completion values.
            this.WhenAnyValue(vm => vm.CarMileagesAtComplete, vm => vm.FuelLevelAtComplete, vm => vm.InspectionsAtComplete)
                .Select(changed => changed is { Item1: not null, Item2: not null, Item3: not null }).ToPropertyEx(this, vm => vm.DisplayCompleteInspections, scheduler: RxApp.MainThreadScheduler);

            // True only for the Cancelled status.
            this.WhenAnyValue(vm => vm.TripStatus)
                .Select(tripStatus => tripStatus == Enums.TripStatus.Cancelled)
                .ToPropertyEx(this, vm => vm.IsViewCancelled, scheduler: RxApp.MainThreadScheduler);

            // Checks run in order and the first match wins. BeingExaminedByAdmin beats all other
            // checks. A Cancelled trip with IsTripOnExaminationByAdmin true picks the driver or
            // owner title by CancelledBy. Cancelled with the flag false, or cancelled by anyone
            // else, gives sorryTitle plus "!". Any other status gives tripProgressInfo.
            this.WhenAnyValue(vm => vm.TripStatus, vm => vm.TripDetails.CancelledBy, vm => vm.IsTripOnExaminationByAdmin)
                .Select(changed => changed.Item1 == Enums.TripStatus.BeingExaminedByAdmin ? AppResource.tripRequestUnderExamination :
                    changed.Item1 == Enums.TripStatus.Cancelled && changed.Item2 == TripCancelledBy.Driver && changed.Item3 is true ? AppResource.youCancelledTheBookingTitle :
                    changed.Item1 == Enums.TripStatus.Cancelled && changed.Item2 == TripCancelledBy.Owner && changed.Item3 is true ? AppResource.bookingCancelledByCarOwnerTitle :
                    changed.Item1 == Enums.TripStatus.Cancelled ? AppResource.sorryTitle + "!" : AppResource.tripProgressInfo)
                .ToPropertyEx(this, vm => vm.ViewTitle, scheduler: RxApp.MainThreadScheduler);

            // True only for a trip the owner cancelled while IsTripOnExaminationByAdmin is true
            // and which has an Extension.
            this.WhenAnyValue(vm => vm.TripStatus, vm => vm.TripDetails, vm => vm.IsTripOnExaminationByAdmin)
                .Select(changed => changed.Item1 == Enums.TripStatus.Cancelled && changed.Item2?.CancelledBy == TripCancelledBy.Owner && changed.Item3 is true && changed.Item2?.Extension != null)
                .ToPropertyEx(this, vm => vm.ViewExtensionRequestCanceledByOwner, scheduler: RxApp.MainThreadScheduler);

            // Same order as ViewTitle, with one further split on Extension. A driver cancel with
            // an extension uses ExtendTripCancel, and an owner cancel with an extension gives an
            // empty string. The empty string leaves the text to the
            // ViewExtensionRequestCanceledByOwner flag.
            this.WhenAnyValue(vm => vm.TripStatus, vm => vm.TripDetails.CancelledBy, vm => vm.IsTripOnExaminationByAdmin, vm => vm.TripDetails)
                .Select(changed => changed.Item1 == Enums.TripStatus.BeingExaminedByAdmin ? AppResource.ourSupportWillReachYouFeedbackProcessMayTakeTime :
                    changed.Item1 == Enums.TripStatus.Cancelled && changed.Item2 == TripCancelledBy.Driver && changed.Item3 is true ? changed.Item4?.Extension != null ? AppResource.ExtendTripCancel : AppResource.bookingCancelledByYourTitle :
                    changed.Item1 == Enums.TripStatus.Cancelled && changed.Item2 == TripCancelledBy.Owner && changed.Item3 is true ? changed.Item4?.Extension != null ? "" : AppResource.bookingCancelledByCarOwnerTitle :
                    changed.Item1 == Enums.TripStatus.Cancelled ? AppResource.thisTripCancelled :
                    AppResource.infoForYourTrip)
                .ToPropertyEx(this, vm => vm.ViewTitleDescription, scheduler: RxApp.MainThreadScheduler);

            // A null TripDetails is filtered out, so the country keeps its last value. A country
            // id above 0 is looked up through the currency service. A null, zero or negative id
            // falls back to the current user's selected country.
            this.WhenAnyValue(vm => vm.TripDetails)
                .Where(tripDetails => tripDetails != null)
                .Select(tripDetails => tripDetails!.Country)
                .Select(countryId => countryId is > 0 ? currencyService.GetCountry((long)countryId!) : currentUserService.GetSelectedCountry())
                .ToPropertyEx(this, vm => vm.SelectedCountry, scheduler: RxApp.MainThreadScheduler);

            // Fires only after the drop-off's EditableAddress has been still for 2 seconds. The
            // wait runs on the task pool and the result comes back to the main thread before the
            // command is invoked. The subscription is tied to Disposables so it stops with the
            // view model.
            this.WhenAnyValue(x => x.TripDropOff.EditableAddress)
                .Throttle(TimeSpan.FromSeconds(2), RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(this, vm => vm.LocationChangedCommand)
                .DisposeWith(Disposables);
        }

        /// <summary>
        /// Creates the commands that SetupObservables and the navigation flow refer to by property.
        /// </summary>
        private void SetupCommands()
        {
            // Runs GetNearbyPlaces on the main thread scheduler with the throttled address text as
            // its parameter.
            LocationChangedCommand = ReactiveCommand.Create<string, Unit>(GetNearbyPlaces, null, RxApp.MainThreadScheduler);

            // Handles leaving this page. Nothing happens unless the navigation mode is Back. Back
            // with a threshold equal to 1 stops here. Any other threshold, null included, triggers
            // one more GoBackAsync with the same parameters, so a back chain continues past this
            // page.
            NavigatedFromCommand = ReactiveCommand.CreateFromTask<INavigationParameters, Unit>(async parameters =>
            {
                var threshold = parameters.GetThreshold();

                if (parameters.GetNavigationMode() != NavigationMode.Back || Equals(threshold, 1))
                    return Unit.Default;

                await NavigationService.GoBackAsync(parameters);

                return Unit.Default;
            });


        }
        #endregion
        
        #region commands functions
        /// <summary>
        /// The helper gets the live TripDetails observable instead of a snapshot. Its callback
        /// ignores its argument and navigates to an absolute path, which in Prism replaces the
        /// whole navigation stack with the home page.
        /// </summary>
        private Task<Unit> CancelTripCommandExecuting(ITripService tripService, IBookingService bookingService, ISpecsService specsService, IPageDialogService dialogService) =>
            NavigationService.CancelTripAsync(this.WhenAnyValue(vm => vm.TripDetails),
                _=>  NavigationService.NavigateAsync("/MainPage/NavigationPage/HomePage"),
                tripService,
                bookingService,
                specsService,
                dialogService,
                AppResource.feedback, 
                AppResource.goBackText);
        
        /// <summary>
        /// Returns Unit at once and does not wait for the action sheet. The continuation runs on
        /// the synchronization context that is current when the command executes. Choosing pick-up
        /// or drop-off wraps the matching subject in a Popper for that location's
        /// ShowOnTheLocationCommand. Cancel, any other answer or a null location ends in a
        /// completed task.
        /// </summary>
        private Unit ShowOnLocationCommandExecuting(Subject<DeliveryLocation> pickUpSubject, Subject<DeliveryLocation> dropOffSubject)
        {
            _ = PageDialogService
                .DisplayActionSheetAsync(AppResource.pickUpOrDropOff, AppResource.cancelText, null, AppResource.pickUpText, AppResource.dropOffText ).ContinueWith(
                    answer => answer.Result switch
                         {
                             _ when answer.Result == AppResource.pickUpText =>
                                 TripPickUp?.ShowOnTheLocationCommand.ExecuteAsync(new Popper(pickUpSubject))
                                 ?? Task.CompletedTask,

                             _ when answer.Result == AppResource.dropOffText =>
                                 TripDropOff?.ShowOnTheLocationCommand.ExecuteAsync(new Popper(dropOffSubject))
                                 ?? Task.CompletedTask,

                             _ => Task.CompletedTask
                         },
                    TaskScheduler.FromCurrentSynchronizationContext());

            return Unit.Default;
        }
        /// <summary>
        /// Starts the lookup without awaiting it, so LocationChangedCommand completes before any
        /// nearby-place result arrives.
        /// </summary>
        private Unit GetNearbyPlaces(string? changedAddress)
        {
            GetNearbyPlacesAsync(changedAddress);
            return Unit.Default;
        }
        /// <summary>
        /// Picks the lookup by text length, with the longer case tested first: "abc" or longer goes
        /// to GetNearbyPlacesLvl4, "a" or "ab" goes to GetNearbyPlacesLvl3. A null or empty address
        /// matches neither case and does nothing.
        /// </summary>
        private async Task GetNearbyPlacesAsync(string? changedAddress)
        {
            switch (changedAddress)
            {
                case { Length: > 2 }:
                    await GetNearbyPlacesLvl4(changedAddress);
                    break;
                case { Length: > 0 }:
                    await GetNearbyPlacesLvl3(changedAddress);
                    break;
            }
        }
        #endregion

        #endregion

    }
}

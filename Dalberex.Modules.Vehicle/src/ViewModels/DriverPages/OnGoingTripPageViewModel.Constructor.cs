/*
 * Builds the reactive state behind the driver's screen for a trip in progress. The constructor
 * stores the injected services, then turns Trip, TripDetails, VehicleDetails, OwnerData and
 * BookingDetails into derived read-only properties through WhenAnyValue and ToPropertyEx chains.
 * Data mostly flows out of TripDetails and its ExtendedBooking into display text, map locations,
 * dates, a timed progress status, the extension status and the invoice lines. Four published
 * streams of extension-booking fields are connected only after all their subscribers exist. The
 * commands are built last: each is gated on NoCommandsIsExecuting, and all are passed to
 * RegisterNonParallelCommands.
 */
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Newtonsoft.Json;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Location = Xamarin.Essentials.Location;

namespace Dalberex.Modules.Vehicle.ViewModels.DriverPages
{
    public sealed partial class OnGoingTripPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Nothing is fetched here; the constructor only wires pipelines, and every derived
        /// property stays at its default until Trip, TripDetails, VehicleDetails, OwnerData or
        /// BookingDetails is assigned. Each pipeline that ends in DisposeWith(Disposal) lives
        /// exactly as long as Disposal.
        /// </summary>
        public OnGoingTripPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            IDialogService dialogService,
            IConfigurationsManager configurationsManager,
            ICreditCardService creditCardService,
            IPaymentService paymentService,
            IBookingService bookingService,
            ITripService tripService,
            IVehicleService vehicleService)
            : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _pageDialogService = pageDialogService;
            _dialogService = dialogService;
            _configurationsManager = configurationsManager;
            _creditCardService = creditCardService;
            _paymentService = paymentService;
            _bookingService = bookingService;
            _tripService = tripService;
            _vehicleService = vehicleService;
            // The country comes from the shared state manager under the key "Country"; when no
            // item is stored, or the item is not a Country, the `as` cast yields null and Currency
            // stays null. The extension text further down appends Currency after the price.
            var country = Singleton<StateManager>.Instance.GetItem(nameof(Country)) as Country;
            Currency = country?.CurrencyName;
            // The lists are given empty instances so that bindings never see null before any trip
            // data arrives.
            ShowPaymentArea = true;
            TripCarInspectionsAtStart = new List<TripInspectionsStartTrip>();
            TripCarInspectionsAtEnd = new List<TripInspectionsStartTrip>();

            // Every command below is created with this.Exceptions as its error sink, so failures
            // thrown inside command handlers reach the injected exception handler through this
            // subscription.
            this.Exceptions
                .Subscribe(exceptionHandler.Handle);

            // WhenAnyValue emits the property's current value on subscription and then each
            // change. A pipeline built on these streams therefore produces a first value
            // immediately, even while the property is still null.
            var tripDetailsObservable = this.WhenAnyValue(vm => vm.Trip);
            var tripDetailsWithDetailsObservable = this.WhenAnyValue(vm => vm.TripDetails);
            var vehicleDetailsObservable = this.WhenAnyValue(vm => vm.VehicleDetails);
            var ownerDataObservable = this.WhenAnyValue(vm => vm.OwnerData);
            var bookingDetailsObservable = this.WhenAnyValue(vm => vm.BookingDetails);
            var extensionBookingDetailsObservable = this.WhenAnyValue(vm => vm.ExtensionBookingDetails);

            // The extension booking is not set directly; it is read from
            // TripDetails.ExtendedBooking and becomes null whenever TripDetails is null or has no
            // extended booking.
            this.WhenAnyValue(vm => vm.TripDetails, tripDetails => tripDetails?.ExtendedBooking)
                .ToPropertyEx(this, vm => vm.ExtensionBookingDetails)
                .DisposeWith(Disposal);

            // The raw vehicle and booking objects are wrapped in display models, and a null input
            // stays null rather than producing an empty wrapper.
            this.WhenAnyValue(vm => vm.VehicleDetails, (vehicleDetails) => vehicleDetails is { } ? new BrowseVehicleDetail(vehicleDetails) : null)
                .ToPropertyEx(this, vm => vm.VehicleDetailsModel)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.BookingDetails, bookingDetails => bookingDetails is { } ? new BookingDriver(bookingDetails) : null)
                .ToPropertyEx(this, vm => vm.BookingDetailsModel)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ExtensionBookingDetails, extensionBookingDetails => extensionBookingDetails is { } ? new BookingDriver(extensionBookingDetails) : null)
                .ToPropertyEx(this, vm => vm.ExtensionBookingDetailsModel)
                .DisposeWith(Disposal);

            // Publish turns each field stream into one shared connectable source, so the several
            // CombineLatest pipelines below share a single subscription to it. StartWith(null)
            // gives those pipelines a first value before any extension exists; otherwise
            // CombineLatest would wait. Nothing flows until Connect is called near the end of the
            // constructor.
            var bookingFromExtension = extensionBookingDetailsObservable
                .Select(extensionBookingDetails => extensionBookingDetails?.BookFrom)
                .StartWith(default(DateTime?))
                .Publish();

            var bookingToExtension = extensionBookingDetailsObservable
                .Select(extensionBookingDetails => extensionBookingDetails?.BookTo)
                .StartWith(default(DateTime?))
                .Publish();

            var extensionBookingDetailsStatus = extensionBookingDetailsObservable
                .Select(extensionBookingDetails => extensionBookingDetails?.BookingStatus)
                .StartWith(default(int?))
                .Publish();

            var extensionBookingDetailsDriverTotalPrice = extensionBookingDetailsObservable
                .Select(extensionBookingDetails => extensionBookingDetails?.DriverTotalAmount)
                .StartWith(default(decimal?))
                .Publish();

            // One-second tick that drives the countdown, the extend-availability check and the
            // response timer. Each CombineLatest subscribes to its own timer, so there are three
            // independent tick sources; all of them tick on the main thread.
            var interval = Observable.Interval(TimeSpan.FromSeconds(1), RxApp.MainThreadScheduler);

            // Odometer is null when no start reading exists; otherwise the integer is turned into
            // a string and passed through ConvertToCurrentCulture.
            tripDetailsWithDetailsObservable
                .Select(tripDetails => tripDetails?.OdometerAtStart)
                .StartWith(default(int?))
                .Select(odometerAtStart => odometerAtStart.HasValue
                    ? odometerAtStart.Value.ToString().ConvertToCurrentCulture()
                    : null)
                .ToPropertyEx(this, vm => vm.Odometer)
                .DisposeWith(Disposal);

            // OwnerRate is 0 when no owner data is set; otherwise RatingAverage is passed to
            // MathUtilities.Ceiling with 5 as its second argument.
            ownerDataObservable
                .Select(ownerData => ownerData is { } ? MathUtilities.Ceiling(ownerData.RatingAverage, 5f) : 0f)
                .ToPropertyEx(this, vm => vm.OwnerRate)
                .DisposeWith(Disposal);

            // The vehicle's own flag wins when it is known; otherwise the trip summary's flag is
            // used, and an unknown summary counts as standard. Examples: vehicle null and summary
            // false gives false; both null gives true, because null != false is true; vehicle
            // false and summary true gives false.
            ObservableEx
                .CombineLatest(
                    vehicleDetailsObservable
                        .Select(vehicleDetails => vehicleDetails?.IsStandardInsurance)
                        .StartWith(default(bool?)),
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.VehicleSummary?.IsStandardInsurance)
                        .StartWith(default(bool?)))
                .Select(changed => changed.Item1 ?? (changed.Item2 != false))
                .ToPropertyEx(this, vm => vm.IsStandardInsurance, true)
                .DisposeWith(Disposal);

            // Builds the repair-center line from the city and area names joined by ", ", leaving
            // out blank parts.
            tripDetailsWithDetailsObservable
                .Select(tripDetails => tripDetails?.ServiceCenterBranchViewModel?.Address)
                .StartWith(default(Address))
                .Select(address =>
                {
                    if (address is null)
                    {
                        return null;
                    }

                    // For example, a city "A" with a blank area gives "A", while both present
                    // gives "A, B". If both parts are blank the join is an empty string, and the
                    // next step turns that into null.
                    var branchAddress = string.Join(", ", new[] { address.CityName, address.AreaName }
                        .Where(branchAddressPart => !string.IsNullOrWhiteSpace(branchAddressPart)));

                    return string.IsNullOrWhiteSpace(branchAddress) ? null : branchAddress;
                })
                .ToPropertyEx(this, vm => vm.AddressRepairCenter)
                .DisposeWith(Disposal);

            // Blank phone numbers are normalised to null so that the CallOwner can-execute check
            // further down only needs a single non-blank test.
            tripDetailsWithDetailsObservable
                .Select(tripDetails => tripDetails?.OwnerPhoneNumber)
                .StartWith(default(string))
                .Select(ownerPhoneNumber => string.IsNullOrWhiteSpace(ownerPhoneNumber) ? null : ownerPhoneNumber)
                .ToPropertyEx(this, vm => vm.OwnerContact)
                .DisposeWith(Disposal);

            // Only the first contact flagged IsMain supplies the number. When the list is null, or
            // no contact is main, ServiceCenterContact is null, and that disables
            // CallServiceCenterContactCommand.
            tripDetailsWithDetailsObservable
                .Select(tripDetails => tripDetails?.ServiceCenterBranchViewModel?.Contacts)
                .StartWith(default(List<ServiceCenterContact>))
                .Select(contacts => contacts?.FirstOrDefault(contact => contact.IsMain)?.PhoneNumber)
                .ToPropertyEx(this, vm => vm.ServiceCenterContact)
                .DisposeWith(Disposal);

            // TripInspectionsAtStart is never null: a missing list and an empty list both become a
            // new empty list, and the initial value is empty too.
            tripDetailsWithDetailsObservable
                .Select(tripDetails => tripDetails?.InspectionsAtStart)
                .StartWith(default(List<TripInspectionsStartTrip>))
                .Select(inspectionsAtStart => inspectionsAtStart is null || inspectionsAtStart.Count == 0
                    ? new List<TripInspectionsStartTrip>()
                    : inspectionsAtStart)
                .ToPropertyEx(this, vm => vm.TripInspectionsAtStart, new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            var tripInspectionsAtStartObservable = this.WhenAnyValue(vm => vm.TripInspectionsAtStart);

            // Inspections are split by VehicleView: 1 goes to the exterior list and 0 to the
            // interior list. Any other value appears in neither list.
            tripInspectionsAtStartObservable
                .Select(tripInspectionsAtStart => tripInspectionsAtStart?
                    .Where(ins => ins.VehicleView == 1)
                    .ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.ExteriorTripInspections, new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            tripInspectionsAtStartObservable
                .Select(tripInspectionsAtStart => tripInspectionsAtStart?
                    .Where(ins => ins.VehicleView == 0)
                    .ToList() ?? new List<TripInspectionsStartTrip>())
                .ToPropertyEx(this, vm => vm.InteriorTripInspections, new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            // The stored integer is cast to FuelTankLevel and mapped to a localized label. A null
            // value, or a number matching none of the five listed levels, gives null.
            tripDetailsWithDetailsObservable
                .Select(tripDetails => tripDetails?.FuelTankLevelAtStart)
                .StartWith(default(int?))
                .Select(fuelTankLevelAtStart => (FuelTankLevel?)fuelTankLevelAtStart switch
                {
                    FuelTankLevel.EmptyTank => AppResource.emptyTank,
                    FuelTankLevel.FullTank => AppResource.fullTank,
                    FuelTankLevel.HalfTank => AppResource.halfTank,
                    FuelTankLevel.QuarterTank => AppResource.quarterTank,
                    FuelTankLevel.ThreeQuartersTank => AppResource.threeQuartersTank,
                    _ => null
                })
                .ToPropertyEx(this, vm => vm.FuelLevelAtStart)
                .DisposeWith(Disposal);

            // A pickup point without a valid location is replaced by a clone of
            // DeliveryLocation.Empty, which is also the initial value. This keeps PickupLocation
            // non-null for the two pipelines below, which test HasValidLocation on it.
            tripDetailsWithDetailsObservable
                .Select(tripDetails => tripDetails?.PickUp)
                .StartWith(default(DeliveryLocation))
                .Select(pickUp => pickUp?.HasValidLocation() == true
                    ? pickUp
                    : (DeliveryLocation)DeliveryLocation.Empty.Clone())
                .ToPropertyEx(this, vm => vm.PickupLocation, (DeliveryLocation)DeliveryLocation.Empty.Clone())
                .DisposeWith(Disposal);

            var pickupLocationObservable = this.WhenAnyValue(vm => vm.PickupLocation);

            // The address text prefers the pickup's EditableAddress, but only when the pickup
            // location is valid and that text is not blank. Otherwise it falls back to
            // TripDetails.Address.Details, which may be null.
            ObservableEx
                .CombineLatest(
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.Address?.Details)
                        .StartWith(default(string)),
                    pickupLocationObservable.StartWith(default(DeliveryLocation)))
                .Select(changed => (changed.Item2?.HasValidLocation() ?? false) && !string.IsNullOrWhiteSpace(changed.Item2.EditableAddress)
                    ? changed.Item2.EditableAddress
                    : changed.Item1)
                .ToPropertyEx(this, vm => vm.PickupAddressText)
                .DisposeWith(Disposal);

            // The map point is chosen in order: a valid pickup location first, then a valid GPS
            // fix from TripDetails.Address, otherwise null. A null point disables
            // OpenPickupDeliveryLocationCommand and makes IsDeliveryAvailable false.
            ObservableEx
                .CombineLatest(
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.Address?.Gps)
                        .StartWith(default(Gps)),
                    pickupLocationObservable.StartWith(default(DeliveryLocation)))
                .Select(changed =>
                {
                    // Latitude and Longitude are read with .Value only after the validity check on
                    // the same object has passed.
                    if (changed.Item2?.HasValidLocation() ?? false)
                    {
                        return new Location(changed.Item2.Latitude.Value, changed.Item2.Longitude.Value);
                    }

                    if (changed.Item1?.IsValid ?? false)
                    {
                        return new Location(changed.Item1.Latitude.Value, changed.Item1.Longitude.Value);
                    }

                    return null;
                })
                .ToPropertyEx(this, vm => vm.PickupLocationCoordinates)
                .DisposeWith(Disposal);

            // Drop-off mirrors pickup: an invalid drop-off point becomes a clone of
            // DeliveryLocation.Empty, so DropOffLocation is never null.
            tripDetailsWithDetailsObservable
                .Select(tripDetails => tripDetails?.DropOff)
                .StartWith(default(DeliveryLocation))
                .Select(dropOff => dropOff?.HasValidLocation() == true
                    ? dropOff
                    : (DeliveryLocation)DeliveryLocation.Empty.Clone())
                .ToPropertyEx(this, vm => vm.DropOffLocation, (DeliveryLocation)DeliveryLocation.Empty.Clone())
                .DisposeWith(Disposal);

            var dropOffLocationObservable = this.WhenAnyValue(vm => vm.DropOffLocation);

            // The fallback text is the same TripDetails.Address.Details that the pickup text uses,
            // so with no valid drop-off point both texts show the trip address.
            ObservableEx
                .CombineLatest(
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.Address?.Details)
                        .StartWith(default(string)),
                    dropOffLocationObservable.StartWith(default(DeliveryLocation)))
                .Select(changed => (changed.Item2?.HasValidLocation() ?? false) && !string.IsNullOrWhiteSpace(changed.Item2.EditableAddress)
                    ? changed.Item2.EditableAddress
                    : changed.Item1)
                .ToPropertyEx(this, vm => vm.DropOffAddressText)
                .DisposeWith(Disposal);

            // Same preference order as for pickup: a valid drop-off location first, then a valid
            // GPS fix from the trip address, otherwise null.
            ObservableEx
                .CombineLatest(
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.Address?.Gps)
                        .StartWith(default(Gps)),
                    dropOffLocationObservable.StartWith(default(DeliveryLocation)))
                .Select(changed =>
                {
                    if (changed.Item2?.HasValidLocation() ?? false)
                    {
                        return new Location(changed.Item2.Latitude.Value, changed.Item2.Longitude.Value);
                    }

                    if (changed.Item1?.IsValid ?? false)
                    {
                        return new Location(changed.Item1.Latitude.Value, changed.Item1.Longitude.Value);
                    }

                    return null;
                })
                .ToPropertyEx(this, vm => vm.DropOffLocationCoordinates)
                .DisposeWith(Disposal);

            // Delivery counts as available only when both the pickup and the drop-off coordinates
            // resolved to a location.
            this.WhenAnyValue(vm => vm.PickupLocationCoordinates, vm => vm.DropOffLocationCoordinates)
                .Select(changed => changed.Item1 != null && changed.Item2 != null)
                .ToPropertyEx(this, vm => vm.IsDeliveryAvailable);

            // Booking dates take precedence over trip dates. For example, TripFrom parsed and
            // BookingFrom null gives TripFrom; when both are parsed, BookingFrom wins. Both
            // strings go through StringToDate, which maps null to null.
            ObservableEx
                .CombineLatest(
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.TripFrom)
                        .Select(StringToDate)
                        .StartWith(default(DateTime?)),
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.BookingFrom)
                        .Select(StringToDate)
                        .StartWith(default(DateTime?)))
                .Select(changed => changed.Item2 ?? changed.Item1)
                .ToPropertyEx(this, vm => vm.OriginalBookingFrom)
                .DisposeWith(Disposal);

            // Same rule for the end date: BookingTo wins over TripTo. This end date drives the
            // progress status and the three-hour grace window for extending.
            ObservableEx
                .CombineLatest(
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.TripTo)
                        .Select(StringToDate)
                        .StartWith(default(DateTime?)),
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.BookingTo)
                        .Select(StringToDate)
                        .StartWith(default(DateTime?)))
                .Select(changed => changed.Item2 ?? changed.Item1)
                .ToPropertyEx(this, vm => vm.OriginalBookingTo)
                .DisposeWith(Disposal);

            // A Confirmed booking status is treated as the extension being in force. Only then are
            // ExtensionFrom and ExtensionTo filled; otherwise they stay null.
            extensionBookingDetailsStatus
                .Select(bookingStatus => bookingStatus == (int)BookingStatus.Confirmed)
                .ToPropertyEx(this, vm => vm.IsExtended)
                .DisposeWith(Disposal);

            var isExtendedObservable = this.WhenAnyValue(vm => vm.IsExtended);

            // The Publish source already started with null, so this CombineLatest emits as soon as
            // it is connected. The default of DateTime? is null, so ExtensionFrom is cleared
            // whenever IsExtended is false.
            ObservableEx
                .CombineLatest(isExtendedObservable, bookingFromExtension)
                .Select(changed => changed.Item1 ? changed.Item2 : default)
                .ToPropertyEx(this, vm => vm.ExtensionFrom)
                .DisposeWith(Disposal);

            ObservableEx
                .CombineLatest(isExtendedObservable, bookingToExtension)
                .Select(changed => changed.Item1 ? changed.Item2 : default)
                .ToPropertyEx(this, vm => vm.ExtensionTo)
                .DisposeWith(Disposal);

            // The progress state is recomputed on every tick, so the remaining time counts down
            // without any property changing. CombineLatest waits for the first tick, which leaves
            // TripStatusInfo null for about the first second. It is also null whenever either
            // original date is missing.
            ObservableEx
                .CombineLatest(
                    this.WhenAnyValue(vm => vm.OriginalBookingFrom,
                        vm => vm.OriginalBookingTo,
                        vm => vm.IsExtended,
                        vm => vm.ExtensionTo),
                    interval)
                .Select(changed => (tripFrom: changed.Item1.Item1,
                    tripTo: changed.Item1.Item2,
                    isExtended: changed.Item1.Item3,
                    extensionTo: changed.Item1.Item4,
                    tick: changed.Item2))
                .Select(changed =>
                {
                    if (changed.tripFrom.HasValue && changed.tripTo.HasValue)
                    {
                        // The four items of the returned tuple feed, in order,
                        // OngoingTripTimeStatus, RemainingTripDuration, TotalTripDuration and
                        // LateDuration below.
                        return CalculationUtilities.GetOngoingTripProgressState(changed.tripFrom.Value,
                                changed.tripTo.Value, changed.isExtended, changed.extensionTo);
                    }

                    return default((OngoingTripTimeStatus, TimeSpan, TimeSpan, TimeSpan?)?);
                })
                .ToPropertyEx(this, vm => vm.TripStatusInfo)
                .DisposeWith(Disposal);

            var whenTripStatusInfoChanged = this.WhenAnyValue(vm => vm.TripStatusInfo);

            // When no status is available yet, Before is used, both here and as the initial value.
            whenTripStatusInfoChanged
                .Select(tripStatusInfo => tripStatusInfo?.Item1 ?? OngoingTripTimeStatus.Before)
                .ToPropertyEx(this, vm => vm.OngoingTripTimeStatus, OngoingTripTimeStatus.Before)
                .DisposeWith(Disposal);

            // This folds the detailed status into the overall one. Both During states become
            // During. LastDayOfMain becomes LastDay for an extended trip, but LastDayOfReturn when
            // the main period is the final one.
            this.WhenAnyValue(vm => vm.IsExtended, vm => vm.OngoingTripTimeStatus)
                .Select(changed =>
                    changed.Item2 switch
                    {
                        OngoingTripTimeStatus.After => OverallOngoingTripTimeStatus.After,
                        OngoingTripTimeStatus.Before => OverallOngoingTripTimeStatus.Before,
                        OngoingTripTimeStatus.LastDayOfExtension => OverallOngoingTripTimeStatus.LastDay,
                        OngoingTripTimeStatus.DuringMain => OverallOngoingTripTimeStatus.During,
                        OngoingTripTimeStatus.LastDayOfMain =>
                            changed.Item1 ? OverallOngoingTripTimeStatus.LastDay : OverallOngoingTripTimeStatus.LastDayOfReturn,
                        OngoingTripTimeStatus.DuringExtension => OverallOngoingTripTimeStatus.During,
                        _ => OverallOngoingTripTimeStatus.Before
                    })
                .ToPropertyEx(this, vm => vm.OverallOngoingTripTimeStatus, OverallOngoingTripTimeStatus.Before)
                .DisposeWith(Disposal);

            // Remaining and total durations fall back to zero when no status exists, while
            // LateDuration stays null in that case.
            whenTripStatusInfoChanged
                .Select(tripStatusInfo => tripStatusInfo?.Item2 ?? TimeSpan.Zero)
                .ToPropertyEx(this, vm => vm.RemainingTripDuration, TimeSpan.Zero)
                .DisposeWith(Disposal);

            whenTripStatusInfoChanged
                .Select(tripStatusInfo => tripStatusInfo?.Item3 ?? TimeSpan.Zero)
                .ToPropertyEx(this, vm => vm.TotalTripDuration, TimeSpan.Zero)
                .DisposeWith(Disposal);

            whenTripStatusInfoChanged
                .Select(tripStatusInfo => tripStatusInfo?.Item4)
                .ToPropertyEx(this, vm => vm.LateDuration)
                .DisposeWith(Disposal);

            var whenRemainingTripDurationChanged = this.WhenAnyValue(vm => vm.RemainingTripDuration);

            // RemainingDays is fractional; for example, 36 hours remaining gives 1.5.
            whenRemainingTripDurationChanged
                .Select(remainingTripDuration => remainingTripDuration.TotalDays)
                .ToPropertyEx(this, vm => vm.RemainingDays)
                .DisposeWith(Disposal);

            // Any positive remaining time goes through the days branch, with one day added before
            // formatting with "dd". For example, 2 days 5 hours becomes 3 days 5 hours and shows
            // "03". A zero span uses the "hh\:mm" branch and shows "00:00".
            whenRemainingTripDurationChanged
                .Select(remainingTripDuration => remainingTripDuration.TotalDays > 0
                    //Days
                    ? (remainingTripDuration.Add(new TimeSpan(1, 0, 0, 0))
                        .ToString("dd", CultureInfo.InvariantCulture) ?? string.Empty).ConvertToCurrentCulture()
                    //Hours
                    : (remainingTripDuration.ToString("hh\\:mm", CultureInfo.InvariantCulture) ?? string.Empty).ConvertToCurrentCulture())
                .ToPropertyEx(this, vm => vm.RemainingDurationText)
                .DisposeWith(Disposal);

            // The label follows the same TotalDays > 0 test as RemainingDurationText, so the
            // number and its unit stay in step.
            whenRemainingTripDurationChanged
                .Select(remainingTripDuration => remainingTripDuration.TotalDays > 0
                    //Days
                    ? AppResource.daysLeft
                    //Hours
                    : AppResource.hoursLeft)
                .ToPropertyEx(this, vm => vm.RemainingText)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.TotalTripDuration)
                .Select(totalTripDuration => totalTripDuration.TotalDays)
                .ToPropertyEx(this, vm => vm.TotalTripDurationInDays)
                .DisposeWith(Disposal);

            // Percentage is the elapsed share of the trip. For example, a total of 4 days with 1
            // day remaining gives (4 - 1) / 4 = 0.75. A zero total, or remaining time at least as
            // long as the total, gives 0, which also avoids dividing by zero.
            this.WhenAnyValue(vm => vm.TotalTripDurationInDays, vm => vm.RemainingTripDuration)
                .Select(changed =>
                {
                    if (changed.Item1 is 0 || changed.Item1 <= changed.Item2.TotalDays)
                    {
                        return 0d;
                    }

                    return (changed.Item1 - changed.Item2.TotalDays) / changed.Item1;
                })
                .ToPropertyEx(this, vm => vm.Percentage)
                .DisposeWith(Disposal);

            // Drop-off instructions are offered on the last day of an extension, or on the main
            // period's last day when there is no extension. Once the trip is past its end, the
            // late-penalty warning is shown instead.
            this.WhenAnyValue(vm => vm.OngoingTripTimeStatus, vm => vm.IsExtended)
                .Select(changed => changed.Item1 switch
                {
                    OngoingTripTimeStatus.After => AppResource.latePenalitiesWillApply,
                    OngoingTripTimeStatus.LastDayOfMain => !changed.Item2 ? AppResource.clickBelowToReadDropOffInstruction : null,
                    OngoingTripTimeStatus.LastDayOfExtension => AppResource.clickBelowToReadDropOffInstruction,
                    _ => null
                })
                .ToPropertyEx(this, vm => vm.LastExtraText)
                .DisposeWith(Disposal);

            // Only the After status produces text here: the late time is rounded up to whole days.
            // For example, a late duration of 1.2 days gives "2" followed by the days-late label,
            // and a null LateDuration gives "0".
            this.WhenAnyValue(vm => vm.OngoingTripTimeStatus, vm => vm.IsExtended, vm => vm.LateDuration)
                .Select(changed => changed.Item1 switch
                {
                    OngoingTripTimeStatus.After =>
                        string.Format("{0} {1}",
                            Math.Ceiling(changed.Item3?.TotalDays ?? default),
                            AppResource.daysLate)
                        .ConvertToCurrentCulture(),
                    _ => null
                })
                .ToPropertyEx(this, vm => vm.ExtraDurationText)
                .DisposeWith(Disposal);

            // The value is true when extending is not allowed. Extending is allowed during the
            // main period and on its last day. After the trip it stays allowed for three hours
            // past OriginalBookingTo, so with an end at 10:00, 12:30 gives false and 13:01 gives
            // true. The tick re-evaluates that cutoff.
            ObservableEx.CombineLatest(
                    this.WhenAnyValue(vm => vm.OngoingTripTimeStatus),
                    this.WhenAnyValue(vm => vm.OriginalBookingTo),
                    interval)
                .Select(changed =>
                {
                    var result = changed.Item1 switch
                    {
                        OngoingTripTimeStatus.Before => true,
                        OngoingTripTimeStatus.DuringMain => false,
                        OngoingTripTimeStatus.LastDayOfMain => false,
                        OngoingTripTimeStatus.DuringExtension => true,
                        OngoingTripTimeStatus.LastDayOfExtension => true,
                        OngoingTripTimeStatus.After => (DateTime.Now > (changed.Item2 ?? DateTime.MaxValue.AddHours(-24)).AddHours(3)),
                        _ => true,
                    };

                    return result;
                })
                .ToPropertyEx(this, vm => vm.IsExtendingUnavailable)
                .DisposeWith(Disposal);

            // Maps the raw booking status of the extension to what the driver sees. Once extending
            // is unavailable, a Rejected, Cancelled, Expired or missing status is reported as
            // RequestExpired. Pending, Accepted and Confirmed keep their own meaning.
            ObservableEx
                .CombineLatest(
                    this.WhenAnyValue(vm => vm.IsExtendingUnavailable),
                    extensionBookingDetailsStatus,
                    this.WhenAnyValue(vm => vm.ExtendedInvoiceDetails))
                .Select(changed =>
                {
                    var value = (BookingStatus?)changed.Item2 switch
                    {
                        BookingStatus.Pending => TripExtensionStatus.PendingAcceptance,
                        BookingStatus.Accepted => changed.Item3?.IsPaymentFailed() ?? false ? TripExtensionStatus.PaymentFailed : TripExtensionStatus.Accepted,
                        BookingStatus.Rejected => changed.Item1 ? TripExtensionStatus.RequestExpired : TripExtensionStatus.Rejected,
                        BookingStatus.Confirmed => TripExtensionStatus.Paid,
                        BookingStatus.Cancelled => changed.Item1 ? TripExtensionStatus.RequestExpired : TripExtensionStatus.Cancelled,
                        BookingStatus.Expired => changed.Item1 ? TripExtensionStatus.RequestExpired : TripExtensionStatus.PaymentExpired,
                        _ => changed.Item1 ? TripExtensionStatus.RequestExpired : TripExtensionStatus.None,
                    };
                    return value;
                })
                .ToPropertyEx(this, vm => vm.TripExtensionStatus, TripExtensionStatus.None)
                .DisposeWith(Disposal);

            // Lines of the extension invoice are appended only once the extension is Paid. For
            // example, two main lines plus one extension line give two lines while the status is
            // Accepted and three once it is Paid.
            this.WhenAnyValue(vm => vm.InvoiceDetails,
                    vm => vm.TripExtensionStatus,
                    vm => vm.ExtendedInvoiceDetails)
                .Select(changed =>
                {
                    // When both invoices are null the result is a fresh empty list, matching the
                    // initial value, so InvoiceLines is never null.
                    if (changed.Item1 is not null || changed.Item3 is not null)
                    {
                        var result = (changed.Item1?.InvoicesDetails ?? Enumerable.Empty<InvoiceDetails>())
                            .Concat(changed.Item2 == TripExtensionStatus.Paid
                                ? changed.Item3?.InvoicesDetails ?? Enumerable.Empty<InvoiceDetails>()
                                : Enumerable.Empty<InvoiceDetails>());

                        return result.ToList();
                    }
                    else
                    {
                        return new List<InvoiceDetails>();
                    }                   
                })
                .ToPropertyEx(this, vm => vm.InvoiceLines, new List<InvoiceDetails>())
                .DisposeWith(Disposal);

            // The pickup date shows the trip's own TripFrom, not the booking date that
            // OriginalBookingFrom prefers. A missing or null TripFrom gives null.
            tripDetailsWithDetailsObservable
                .Select(tripDetails => tripDetails?.TripFrom)
                .Select(StringToDate)
                .Select((tripFrom) =>
                {
                    if (tripFrom != null)
                    {
                        return
                            $"{new DateTimeHandler(tripFrom!.Value, DateFormat.FullDayOfTheWeek).Localized} {new DateTimeHandler(tripFrom.Value, DateFormat.Time).Localized}";
                    }
                    return null;
                })
                .ToPropertyEx(this, vm => vm.PickUpDate)
                .DisposeWith(Disposal);

            // The drop-off date shows ExtensionTo when it is set, which only happens while
            // IsExtended is true, and TripTo otherwise. Without a TripTo the result is null even
            // if an extension end exists.
            ObservableEx
                .CombineLatest(
                    tripDetailsWithDetailsObservable
                        .Select(tripDetails => tripDetails?.TripTo)
                        .Select(StringToDate)
                        .StartWith(default(DateTime?)),
                    this.WhenAnyValue(vm => vm.ExtensionTo))
                .Select(changed =>
                {
                    if (changed.Item1 == null)
                    {
                        return null;
                    }

                    var secondaryExpirationDate = changed.Item2 == null
                        ? changed.Item1.Value
                        : changed.Item2.Value;

                    var result =
                        $"{new DateTimeHandler(secondaryExpirationDate, DateFormat.FullDayOfTheWeek).Localized} {new DateTimeHandler(secondaryExpirationDate, DateFormat.Time).Localized}";
                    return result;
                })
                .ToPropertyEx(this, vm => vm.DropOffDate)
                .DisposeWith(Disposal);

            // ResponseDuration is recomputed each tick as the extension's ExpiryDate minus the
            // local time, so it turns negative once the expiry has passed. It is null when there
            // is no extension or no expiry.
            ObservableEx
                .CombineLatest(
                    extensionBookingDetailsObservable
                        .Select(extensionBookingDetails => extensionBookingDetails?.ExpiryDate)
                        .StartWith(default(DateTime?)),
                    interval)
                .Select(changed => changed.Item1 is null
                    ? default(TimeSpan?)
                    : changed.Item1.Value - DateTime.Now)
                .ToPropertyEx(this, vm => vm.ResponseDuration)
                .DisposeWith(Disposal);

            // Item1 is the status, Item2 and Item3 are the extension's start and end, Item4 is the
            // response time, Item5 is the driver's price and Item6 is the currency. Currency gets
            // a leading null so that this CombineLatest is not held back by it.
            ObservableEx
                .CombineLatest(
                    this.WhenAnyValue(vm => vm.TripExtensionStatus),
                    bookingFromExtension,
                    bookingToExtension,
                    this.WhenAnyValue(vm => vm.ResponseDuration),
                    extensionBookingDetailsDriverTotalPrice,
                    this.WhenAnyValue(vm => vm.Currency).StartWith(default(string)))
                .Select(changed =>
                {
                    switch (changed.Item1)
                    {
                        case TripExtensionStatus.PendingAcceptance:
                            {
                                // Despite its name, the span is the extension's length, from
                                // BookFrom to BookTo, split into days, hours, minutes and seconds.
                                // For example, 10:00 on day 1 to 16:30 on day 3 gives 2, 6, 30 and
                                // 0.
                                var remainingTimeSpan = (changed.Item3 ?? DateTime.MaxValue) - (changed.Item2 ?? DateTime.MinValue);
                                var days = (int)Math.Floor(remainingTimeSpan.TotalDays);
                                var hour = remainingTimeSpan.Hours;
                                var minute = remainingTimeSpan.Minutes;
                                var second = remainingTimeSpan.Seconds;

                                // When DefaultThreadCurrentUICulture is null, string.Format falls
                                // back to the current culture. The last argument is the price and
                                // currency joined with a space.
                                return string.Format(CultureInfo.DefaultThreadCurrentUICulture,
                                        AppResource.extReqTimeCost,
                                        days,
                                        hour,
                                        minute,
                                        second,
                                        $"{changed.Item5} {changed.Item6}")
                                    .ConvertToCurrentCulture();
                            }
                        case TripExtensionStatus.Accepted:
                            {
                                // Accepted and PaymentFailed both format the live ResponseDuration
                                // into their resource text, so that text changes with every tick.
                                return string.Format(CultureInfo.DefaultThreadCurrentUICulture,
                                        AppResource.payWithin,
                                        changed.Item4)
                                    .ConvertToCurrentCulture();
                            }
                        case TripExtensionStatus.Rejected:
                            {
                                return AppResource.extReqRejected;
                            }
                        case TripExtensionStatus.RequestExpired:
                            {
                                return AppResource.extReqExpired;
                            }
                        case TripExtensionStatus.PaymentExpired:
                            {
                                return AppResource.extReqPaymentExpired;
                            }
                        case TripExtensionStatus.PaymentFailed:
                            {
                                return string.Format(CultureInfo.DefaultThreadCurrentUICulture,
                                        AppResource.retryOrChangePaymentWithin,
                                        changed.Item4)
                                    .ConvertToCurrentCulture();
                            }
                        // Paid, Cancelled and None show no extension text.
                        default:
                            return null;
                    }
                })
                .ToPropertyEx(this, vm => vm.TripExtensionText)
                .DisposeWith(Disposal);

            // Connect starts the four published streams only after every pipeline above has
            // subscribed, so each one receives the leading null and the first real value. Without
            // these calls, IsExtended, ExtensionFrom, ExtensionTo, TripExtensionStatus and
            // TripExtensionText would stay at their defaults.
            bookingFromExtension
                .Connect()
                .DisposeWith(Disposal);

            bookingToExtension
                .Connect()
                .DisposeWith(Disposal);

            extensionBookingDetailsStatus
                .Connect()
                .DisposeWith(Disposal);

            extensionBookingDetailsDriverTotalPrice
                .Connect()
                .DisposeWith(Disposal);

            // Calling the owner requires that no command is running and that OwnerContact is not
            // blank. The two flags are merged by ReactiveHelpers.CanExecuteCombiner.
            var callOwnerCanExecute =
                this.NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.OwnerContact).Select(
                        ownerPhoneNumber =>
                            !string.IsNullOrWhiteSpace(ownerPhoneNumber)))
                    .Select(ReactiveHelpers.CanExecuteCombiner);

            // Exceptions from the task are passed to this.Exceptions, which the handler
            // subscription at the top of the constructor forwards.
            CallOwnerCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCallOwnerCommand, callOwnerCanExecute, this.Exceptions);

            var callServiceCenterContactCanExecute =
                this.NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.ServiceCenterContact).Select(
                        serviceCenterContact =>
                            !string.IsNullOrWhiteSpace(serviceCenterContact)))
                    .Select(ReactiveHelpers.CanExecuteCombiner);

            CallServiceCenterContactCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCallServiceCenterContactCommand, callServiceCenterContactCanExecute, this.Exceptions);

            // These commands have no condition of their own and are blocked only while another
            // command is executing. OpenGoogleMapsCommand and ShowDescriptionCommand take a string
            // parameter.
            OpenPaymentAreaCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenPaymentAreaCommand, this.NoCommandsIsExecuting, this.Exceptions);

            OpenInspectionAreaCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenInspectionAreaCommand, this.NoCommandsIsExecuting, this.Exceptions);

            OpenBrowseCarsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenBrowseCarsCommand, this.NoCommandsIsExecuting, this.Exceptions);

            OpenOwnerProfileCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenOwnerProfileCommand, this.NoCommandsIsExecuting, this.Exceptions);

            OpenEndTripInstructionCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenEndTripInstructionCommand, this.NoCommandsIsExecuting, this.Exceptions);

            OpenGoogleMapsCommand = ReactiveHelpers.CreateCommandFromTask<string>(ExecuteOpenGoogleMapsCommand, this.NoCommandsIsExecuting, this.Exceptions);

            InteriorTripInspectionsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteInteriorTripInspectionsCommand, this.NoCommandsIsExecuting, this.Exceptions);

            ExteriorTripInspectionsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteExteriorTripInspectionsCommand, this.NoCommandsIsExecuting, this.Exceptions);

            OpenAlredorCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteAlredorCommand, this.NoCommandsIsExecuting, this.Exceptions);

            OpenInvoiceDialogCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenInvoiceDialogCommand, this.NoCommandsIsExecuting, this.Exceptions);

            ShowDescriptionCommand = ReactiveHelpers.CreateCommandFromTask<string>(ExecuteShowDescriptionCommand, this.NoCommandsIsExecuting, this.Exceptions);

            ContactSupportCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteContactSupportCommand, this.NoCommandsIsExecuting, this.Exceptions);

            // Reporting an accident needs both the Trip and the loaded TripDetails to be non-null,
            // in addition to no command running.
            var reportAccidentCanExecute =
                this.NoCommandsIsExecuting.CombineLatest(tripDetailsObservable.CombineLatest(tripDetailsWithDetailsObservable,
                        (trip, tripDetails) => trip != null && tripDetails != null))
                    .Select(ReactiveHelpers.CanExecuteCombiner);

            ReportAccidentCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteReportAccidentCommand, reportAccidentCanExecute, this.Exceptions);

            // The map commands are enabled only once a coordinate pair has resolved, which is null
            // until the trip details or a valid delivery point provide one.
            var openPickupDeliveryLocationCanExecute =
                this.NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.PickupLocationCoordinates,
                    selector: pickupLocationCoordinates => pickupLocationCoordinates != null))
                    .Select(ReactiveHelpers.CanExecuteCombiner);

            OpenPickupDeliveryLocationCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteOpenPickupDeliveryLocationCommand, openPickupDeliveryLocationCanExecute, this.Exceptions);

            var openDropOffDeliveryLocationCanExecute =
                this.NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.DropOffLocationCoordinates,
                        selector: dropOffLocationCoordinates => dropOffLocationCoordinates != null))
                    .Select(ReactiveHelpers.CanExecuteCombiner);

            OpenDropOffDeliveryLocationCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteOpenDropOffDeliveryLocationCommand, openDropOffDeliveryLocationCanExecute, this.Exceptions);

            // Extending is gated only by no command running; IsExtendingUnavailable does not take
            // part in this can-execute.
            ExtendTripCommand =
                ReactiveHelpers.CreateCommandFromTask(ExecuteExtendTripCommandCommand, this.NoCommandsIsExecuting, this.Exceptions);

            // Paying is possible only after a failed extension payment and only when the extension
            // booking carries a non-blank CreditCardCode.
            var payNowCanExecute =
                this.NoCommandsIsExecuting.CombineLatest(
                        this.WhenAnyValue(vm => vm.TripExtensionStatus,
                            tripExtensionStatus => tripExtensionStatus == TripExtensionStatus.PaymentFailed),
                        extensionBookingDetailsObservable.Select(extensionBookingDetails => extensionBookingDetails?.CreditCardCode)
                            .Select(creditCardCode => !string.IsNullOrWhiteSpace(creditCardCode)))
                    .Select(ReactiveHelpers.CanExecuteCombiner);

            PayNowCommand = ReactiveHelpers.CreateCommandFromTask(ExecutePayNowCommand, payNowCanExecute, this.Exceptions);

            // IsBusy is derived from the same observable that gates every command.
            SetIsBusyFromIsNoCommandsExecutingObservable(this.NoCommandsIsExecuting);

            // Each of the 19 commands created above is listed here. A command added later must be
            // added to this list as well to be included.
            RegisterNonParallelCommands(CallOwnerCommand.IsExecuting, CallServiceCenterContactCommand.IsExecuting,
                OpenPaymentAreaCommand.IsExecuting, OpenInspectionAreaCommand.IsExecuting, OpenBrowseCarsCommand.IsExecuting,
                OpenOwnerProfileCommand.IsExecuting, OpenEndTripInstructionCommand.IsExecuting,
                OpenGoogleMapsCommand.IsExecuting, InteriorTripInspectionsCommand.IsExecuting,
                ExteriorTripInspectionsCommand.IsExecuting, OpenAlredorCommand.IsExecuting,
                OpenInvoiceDialogCommand.IsExecuting, ShowDescriptionCommand.IsExecuting,
                ContactSupportCommand.IsExecuting, ReportAccidentCommand.IsExecuting,
                OpenPickupDeliveryLocationCommand.IsExecuting, OpenDropOffDeliveryLocationCommand.IsExecuting,
                ExtendTripCommand.IsExecuting, PayNowCommand.IsExecuting);

            // The return ends the constructor body; StringToDate below is a local function used by
            // the date pipelines above.
            return;

            // A null string gives a null date; any other string is parsed by DateTimeHandler as a
            // custom format using DateFormat.MonthDateYearTime.
            DateTime? StringToDate(string? stringDate) => stringDate is null
                ? default
                : new DateTimeHandler(stringDate, DateFormat.Custom, DateFormat.MonthDateYearTime).Date;
        }
    }
}

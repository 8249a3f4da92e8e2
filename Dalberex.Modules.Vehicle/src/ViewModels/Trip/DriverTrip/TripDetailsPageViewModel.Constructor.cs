/*
 * Builds the state of the driver's trip details screen. Injected services are stored, and seven
 * source properties (Country, UserPaymentMethod, TripDetails, BookingDetails, VehicleDetails,
 * InvoiceDetails, OwnerData) become WhenAnyValue streams. ToPropertyEx turns those streams into
 * read-only display properties. Several derived properties are watched again to feed later
 * pipelines: TripDetails yields TripStatus, which in turn drives HeaderTitle, StateMessage,
 * BodyMessage and whether pick-up is allowed. Most subscriptions are added to Disposal so they end
 * with the view model. The constructor ends by creating the commands, each gated on
 * NoCommandsIsExecuting, and passing their IsExecuting streams to the busy and non-parallel
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Helpers;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using FFImageLoading.Forms;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using MyVehicleModel = Dalberex.Modules.Vehicle.Models.Specs.Vehicle.BrowseVehicleDetails;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripDetailsPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Everything is wired here rather than on navigation. The pipelines only react to later
        /// assignments of the source properties, so those properties are expected to be set after
        /// construction.
        /// </summary>
        public TripDetailsPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            IConfigurationsManager configurationsManager,
            ICreditCardService creditCardService,
            IPaymentService paymentService,
            IBookingService bookingService,
            ITripService tripService,
            IVehicleService vehicleService)
            : base(navigationService, cultureManager)
        {
            // Services are kept in fields for the Execute… handlers bound to the commands created
            // at the end of this constructor; the pipelines themselves do not use them.
            _exceptionHandler = exceptionHandler;
            _pageDialogService = pageDialogService;
            _configurationsManager = configurationsManager;
            _creditCardService = creditCardService;
            _paymentService = paymentService;
            _bookingService = bookingService;
            _tripService = tripService;
            _vehicleService = vehicleService;

            //Errors
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            //Check country details.
            Country = Singleton<StateManager>.Instance.GetItem("Country") as Country;
            // WhenAnyValue emits the current value at once and then every change. So each derived
            // property below already has a value computed from the initial, usually null, sources
            // before the constructor returns. Country comes from the StateManager singleton
            // through an as cast, so it is null when the stored item is missing or not a Country.
            var whenCountryChanges = this.WhenAnyValue(vm => vm.Country);

            // The user's chosen payment method is only combined with the trip's stored method and
            // card code further down, when CurrentPaymentMethod is built.
            var whenPaymentMethodChanges =
                this.WhenAnyValue(vm => vm.UserPaymentMethod);

            // TripDetails is the widest source: status, km package, pickup and drop-off,
            // inspections, fuel levels, cancellation data and payment fields are all read from it.
            var whenTripChanges =
                this.WhenAnyValue(vm => vm.TripDetails);

            // BookingDetails only supplies AllowedKms, which becomes BasicKms.
            var whenBookingChanges =
                this.WhenAnyValue(vm => vm.BookingDetails);

            // VehicleDetails feeds the wrapped vehicle model, the address text, the area name, the
            // rating, auto-care availability and the can-execute state of two commands.
            var whenVehicleDetailsChanges =
                this.WhenAnyValue(vm => vm.VehicleDetails);

            // InvoiceDetails feeds the invoice line list and the daily rate text.
            var whenInvoiceDetailsChanges =
                this.WhenAnyValue(vm => vm.InvoiceDetails);

            // OwnerData feeds the owner's rating, full name and image, and the name is reused
            // inside BodyMessage.
            var whenVehicleOwnerDetailsChanges =
                this.WhenAnyValue(vm => vm.OwnerData);

            //Vehicle
            whenVehicleDetailsChanges
                .Select(vehicleDetails => vehicleDetails is MyVehicleModel ? new BrowseVehicleDetail(vehicleDetails) : default)
                .ToPropertyEx(this, vm => vm.VehicleDetailsModel)
                .DisposeWith(Disposal);
            // Watched separately so the carousel image handler can be moved from one
            // BrowseVehicleDetail instance to the next; see the Buffer pipeline below.
            var whenVehicleDetailsModelChanges = this.WhenAnyValue(vm => vm.VehicleDetailsModel);
            whenVehicleDetailsChanges
                .Select((vehicleDetails) =>
                {
                    // A vehicle with no Address gives a null Address property instead of an empty
                    // string.
                    if (vehicleDetails?.Address is null)
                        return null;
                    // Blank or whitespace parts are dropped before joining. For example, city "X"
                    // with a blank area gives "X", and city "X" with area "Y" gives "X, Y".
                    var vehicleAddress = string.Join(", ", new[] { vehicleDetails?.Address?.CityName,
                                                                    vehicleDetails?.Address?.AreaName }
                                                .Where(branchAddressPart =>
                                                    !string.IsNullOrWhiteSpace(branchAddressPart)));

                    // When both parts are blank the join yields an empty string, which is turned
                    // into null so the view sees the same "no address" value as when Address is
                    // missing.
                    return string.IsNullOrWhiteSpace(vehicleAddress)
                        ? null
                        : vehicleAddress;
                })
                .ToPropertyEx(this, vm => vm.Address)
                .DisposeWith(Disposal);
            //Trip
            whenTripChanges.Select((tripDetails) =>
                    tripDetails is null ? TripStatus.NotStarted : (TripStatus)tripDetails.TripStatus)
                .ToPropertyEx(this, vm => vm.TripStatus,
                    TripStatus.NotStarted);
            // TripStatus starts as NotStarted and stays NotStarted while TripDetails is null,
            // because the raw trip status number is only cast to the enum when a trip exists.
            var whenTripStatusChanges = this.WhenAnyValue(vm => vm.TripStatus);

            // CombineLatest waits until both streams have emitted and then re-emits on either
            // change. Country does not affect the value, but a Country change still recomputes
            // AreaName from the latest vehicle.
            whenCountryChanges.CombineLatest(whenVehicleDetailsChanges)
                .Select(changed => changed.Item2?.Address?.AreaName)
                .ToPropertyEx(this, vm => vm.AreaName)
                .DisposeWith(Disposal);

            // A missing vehicle or rating is treated as 0 before MathUtilities.Ceiling is applied
            // with 5, and 0 is also the property's initial value.
            whenVehicleDetailsChanges.Select(vehicleDetails =>
                    MathUtilities.Ceiling(vehicleDetails?.VehicleRatingAverage ?? 0, 5))
                .ToPropertyEx(this,
                    vm => vm.VehicleRate,
                    0)
                .DisposeWith(Disposal);
            // True only when the trip carries a KmPackage; a null trip counts as no package.
            whenTripChanges.Select(tripDetails => tripDetails?.KmPackage != null)
                .ToPropertyEx(this,
                    vm => vm.IsKmPackageChosen)
                .DisposeWith(Disposal);
            // SelectedKmPackage mirrors the trip's package, and its own change stream drives
            // ExtraKms below.
            whenTripChanges
                .Select(tripDetails => tripDetails?.KmPackage)
                .ToPropertyEx(this,
                    vm => vm.SelectedKmPackage)
                .DisposeWith(Disposal);
            var whenSelectedKmPackageChanges = this.WhenAnyValue(vm => vm.SelectedKmPackage);
            //Booking
            whenBookingChanges.Select(
                    (bookingDetails) => bookingDetails?.AllowedKms ?? 0)
                .ToPropertyEx(this,
                    vm => vm.BasicKms,
                    0)
                .DisposeWith(Disposal);
            // With no package the extra kilometres are 0, so TotalKms falls back to BasicKms
            // alone.
            whenSelectedKmPackageChanges
                .Select((selectedKmPackage) => selectedKmPackage?.ExtraKm ?? 0)
                .ToPropertyEx(this,
                    vm => vm.ExtraKms,
                    0)
                .DisposeWith(Disposal);

            // Recomputed whenever either part changes. For example, BasicKms 200 and ExtraKms 50
            // give TotalKms 250; with no booking and no package both are 0, and so is the total.
            this.WhenAnyValue(
                    vm => vm.BasicKms,
                    vm => vm.ExtraKms)
                .Select((changed) => changed.Item1 + changed.Item2)
                .ToPropertyEx(this,
                    vm => vm.TotalKms,
                    0)
                .DisposeWith(Disposal);

            // StartWith(null) plus Buffer(2, 1) pairs each model with the one before it. The first
            // pair is (null, initial model), then (old, new) on every change. This lets the
            // handler be detached from the replaced instance and attached to the new one, so no
            // model instance keeps OnSelectedCarouselImage subscribed after it is swapped out.
            whenVehicleDetailsModelChanges.StartWith((BrowseVehicleDetail)default).Buffer(2, 1)
                .Subscribe(changed =>
                {
                    // changed[0] is the previous model and changed[1] the newly assigned one;
                    // either may be null.
                    var current = changed[0];
                    var newer = changed[1];

                    if (current is not null)
                        current.SelectedCarouselImage -= OnSelectedCarouselImage;

                    if (newer is not null)
                        newer.SelectedCarouselImage += OnSelectedCarouselImage;
                })
                .DisposeWith(Disposal);

            // InvoiceLines is never null: a missing InvoiceDetails or missing line list becomes a
            // new empty list, which is also the initial value.
            whenInvoiceDetailsChanges.Select((invoiceDetails) => invoiceDetails?.InvoicesDetails ?? new List<InvoiceDetails>())
                .ToPropertyEx(this,
                    vm => vm.InvoiceLines,
                    new List<InvoiceDetails>())
                .DisposeWith(Disposal);
            // Drives the unpaid-line filter below.
            var whenInvoiceLinesChanges = this.WhenAnyValue(vm => vm.InvoiceLines);

            whenInvoiceLinesChanges
                .Select((invoiceLines) =>
                {
                    // Keeps only the lines whose IsPaymentFailed returns true.
                    var unpaidInvoiceLines = invoiceLines
                        .Where(invoiceLine => invoiceLine.IsPaymentFailed())
                        .ToArray();

                    // An empty result is turned into null, so UnpaidInvoiceLines is either null or
                    // a non-empty array, never an empty one.
                    return unpaidInvoiceLines?.Length > 0
                        ? unpaidInvoiceLines
                        : null;
                })
                .ToPropertyEx(this,
                    vm => vm.UnpaidInvoiceLines);

            // Mirrors VehicleRate: with no owner data the rating is 0; otherwise RatingAverage
            // goes through MathUtilities.Ceiling with 5.
            whenVehicleOwnerDetailsChanges.Select(ownerData =>
                    ownerData is not null ? MathUtilities.Ceiling(ownerData.RatingAverage, 5) : 0)
                .ToPropertyEx(this,
                    vm => vm.OwnerRate,
                    0)
                .DisposeWith(Disposal);
            // First and last names are passed on even when null or when OwnerData is null;
            // UserHelpers.CreateFullName decides the result for those cases.
            whenVehicleOwnerDetailsChanges.Select((ownerData) =>
                    UserHelpers.CreateFullName(ownerData?.FirstName, ownerData?.LastName))
                .ToPropertyEx(this,
                    vm => vm.OwnerName)
                .DisposeWith(Disposal);
            // Kept as a stream because BodyMessage formats the owner name into several of its
            // messages.
            var whenOwnerNameChanges = this.WhenAnyValue(vm => vm.OwnerName);
            // "profile.png" is passed as the fallback image name alongside the owner's Image,
            // which is null when there is no owner data.
            whenVehicleOwnerDetailsChanges.Select((ownerData) =>
                    ImageManager.GetImageSource(ownerData?.Image, "profile.png"))
                .ToPropertyEx(this, vm => vm.OwnerImage)
                .DisposeWith(Disposal);

            // PickupLocation is never null. A missing pickup, or one whose HasValidLocation is not
            // true, is replaced by a clone of DeliveryLocation.Empty, so the view always binds to
            // its own instance rather than the shared Empty object.
            whenTripChanges
                .Select((tripDetails) => tripDetails?.PickUp)
                .StartWith((DeliveryLocation)default)
                .Select((pickUp) => pickUp?.HasValidLocation() == true
                    ? pickUp
                    : (DeliveryLocation)DeliveryLocation.Empty.Clone())
                .ToPropertyEx(this,
                    vm => vm.PickupLocation,
                    (DeliveryLocation)DeliveryLocation.Empty.Clone())
                .DisposeWith(Disposal);
            // Feeds both the pickup address text and the pickup coordinates below.
            var whenPickupLocationChanges = this.WhenAnyValue(vm => vm.PickupLocation);
            // The pickup's EditableAddress is used only when HasValidLocation returns true and the
            // text is not blank. Otherwise the trip's Address.Details is shown. The condition with
            // the double negation works out to HasValidLocation() == true, and a null pickup also
            // gives false. Both inputs start with null so CombineLatest emits right away.
            whenTripChanges
                .Select((tripDetails) => tripDetails?.Address?.Details)
                .StartWith((string)default)
                .CombineLatest(whenPickupLocationChanges.StartWith((DeliveryLocation)default))
                .Select((changed) =>
                    !changed.Item2?.HasValidLocation() == false &&
                    !string.IsNullOrWhiteSpace(changed.Item2.EditableAddress)
                        ? changed.Item2.EditableAddress
                        : changed.Item1)
                .ToPropertyEx(this,
                    vm => vm.PickupAddressText)
                .DisposeWith(Disposal);
            // The Location is built from the pickup when HasValidLocation is true; otherwise it
            // comes from the trip's Address.Gps when that is valid. The value is null when neither
            // is usable.
            whenTripChanges
                .Select((tripDetails) => tripDetails?.Address?.Gps)
                .StartWith((Gps)default)
                .CombineLatest(whenPickupLocationChanges.StartWith((DeliveryLocation)default))
                .Select((changed) =>
                {
                    // When neither source is usable the property becomes null, which makes
                    // IsDeliveryAvailable false.
                    if (changed.Item2?.HasValidLocation() != true && changed.Item1?.IsValid != true)
                        return default;

                    return !(changed.Item2?.HasValidLocation() != true) ?
                        new Location(changed.Item2.Latitude.Value, changed.Item2.Longitude.Value) :
                        new Location(changed.Item1.Latitude.Value, changed.Item1.Longitude.Value);
                })
                .ToPropertyEx(this,
                    vm => vm.PickupLocationCoordinates)
                .DisposeWith(Disposal);

            // Same rule as PickupLocation: an invalid or missing drop-off becomes a clone of
            // DeliveryLocation.Empty, so the property is never null.
            whenTripChanges
                .Select((tripDetails) => tripDetails?.DropOff)
                .StartWith((DeliveryLocation)default)
                .Select((dropOff) => dropOff?.HasValidLocation() == true
                    ? dropOff
                    : (DeliveryLocation)DeliveryLocation.Empty.Clone())
                .ToPropertyEx(this,
                    vm => vm.DropOffLocation,
                    (DeliveryLocation)DeliveryLocation.Empty.Clone())
                .DisposeWith(Disposal);
            // Feeds the drop-off address text and the drop-off coordinates.
            var whenDropOffLocationChanges = this.WhenAnyValue(vm => vm.DropOffLocation);
            // Same choice as the pickup text. The drop-off's EditableAddress wins only for a
            // location that HasValidLocation accepts and whose text is not blank; otherwise the
            // trip's Address.Details is used.
            whenTripChanges
                .Select((tripDetails) => tripDetails?.Address?.Details)
                .StartWith((string)default)
                .CombineLatest(whenDropOffLocationChanges.StartWith((DeliveryLocation)default))
                .Select((changed) =>
                    !changed.Item2?.HasValidLocation() == false &&
                    !string.IsNullOrWhiteSpace(changed.Item2.EditableAddress)
                        ? changed.Item2.EditableAddress
                        : changed.Item1)
                .ToPropertyEx(this,
                    vm => vm.DropOffAddressText)
                .DisposeWith(Disposal);
            // Same precedence as the pickup coordinates: a valid drop-off location is used first,
            // then the trip's valid Address.Gps, and the value is null when neither is usable.
            whenTripChanges
                .Select((tripDetails) => tripDetails?.Address?.Gps)
                .StartWith((Gps)default)
                .CombineLatest(whenDropOffLocationChanges.StartWith((DeliveryLocation)default))
                .Select((changed) =>
                {
                    if (changed.Item2?.HasValidLocation() != true && changed.Item1?.IsValid != true)
                        return default;

                    return !(changed.Item2?.HasValidLocation() != true) ?
                        new Location(changed.Item2.Latitude.Value, changed.Item2.Longitude.Value) :
                        new Location(changed.Item1.Latitude.Value, changed.Item1.Longitude.Value);
                })
                .ToPropertyEx(this,
                    vm => vm.DropOffLocationCoordinates)
                .DisposeWith(Disposal);
            // True only when both pickup and drop-off coordinates resolved to a Location; a null
            // on either side gives false.
            this.WhenAnyValue(
                    vm => vm.PickupLocationCoordinates,
                    vm => vm.DropOffLocationCoordinates)
                .Select((changed) => changed.Item1 != null && changed.Item2 != null)
                .ToPropertyEx(this, vm => vm.IsDeliveryAvailable);

            // Needs both a Country and InvoiceDetails. The currency name and invoice Total are put
            // into the currencyBalanceFormat resource string, and
            // NumbersHandler.ConvertToCurrentCulture then converts the result; otherwise the text
            // is null.
            whenCountryChanges.CombineLatest(whenInvoiceDetailsChanges)
                .Select((changed) => changed.Item1 is not null && changed.Item2 is not null
                    ? NumbersHandler.ConvertToCurrentCulture(String.Format(AppResource.currencyBalanceFormat,
                        changed.Item1.CurrencyName, changed.Item2.Total))
                    : default)
                .ToPropertyEx(this,
                    vm => vm.DailyRateText)
                .DisposeWith(Disposal);

            // A null or empty inspection list becomes a fresh empty list, so
            // TripInspectionsAtStart and the two filters below never see null from this pipeline.
            whenTripChanges
                .Select((tripDetails) => tripDetails?.InspectionsAtStart)
                .StartWith((List<TripInspectionsStartTrip>)default)
                .Select((inspectionsAtStart) =>
                    inspectionsAtStart == null || inspectionsAtStart.Count == 0
                    ? new List<TripInspectionsStartTrip>() : inspectionsAtStart)
                .ToPropertyEx(this, vm => vm.TripInspectionsAtStart,
                    new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);
            // Split below by VehicleView into the exterior list (value 1) and the interior list
            // (value 0).
            var whenInspectionsAtStartChanges = this.WhenAnyValue(vm => vm.TripInspectionsAtStart);

            // Only items with VehicleView 1 go into ExteriorTripInspectionsAtStart; the ?? guard
            // gives an empty list if the source list were ever null.
            whenInspectionsAtStartChanges
                .Select((tripInspectionsAtStart) =>
                {
                    return tripInspectionsAtStart?.Where(ins => ins.VehicleView == 1)
                        .ToList() ?? new List<TripInspectionsStartTrip>();
                })
                .ToPropertyEx(this, vm => vm.ExteriorTripInspectionsAtStart,
                    new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            // Only items with VehicleView 0 go into InteriorTripInspectionsAtStart; items with any
            // other VehicleView appear in neither list.
            whenInspectionsAtStartChanges
                .Select((tripInspectionsAtStart) =>
                {
                    return tripInspectionsAtStart?.Where(ins => ins.VehicleView == 0)
                        .ToList() ?? new List<TripInspectionsStartTrip>();
                })
                .ToPropertyEx(this, vm => vm.InteriorTripInspectionsAtStart,
                    new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            // The completion-side inspections are read from the trip's AccidentInspections list,
            // normalised to a non-null list in the same way as the start inspections.
            whenTripChanges
                .Select((tripDetails) => tripDetails?.AccidentInspections)
                .StartWith((List<TripInspectionsStartTrip>)default)
                .Select((inspectionsAtComplete) =>
                    inspectionsAtComplete == null || inspectionsAtComplete.Count == 0
                    ? new List<TripInspectionsStartTrip>() : inspectionsAtComplete)
                .ToPropertyEx(this, vm => vm.TripInspectionsAtComplete,
                    new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);
            // Split below by VehicleView, with the same 1 for exterior and 0 for interior as the
            // start lists.
            var whenInspectionsAtCompleteChanges = this.WhenAnyValue(vm => vm.TripInspectionsAtComplete);

            // Only items with VehicleView 1 go into ExteriorTripInspectionsAtComplete.
            whenInspectionsAtCompleteChanges
                .Select((tripInspectionsAtStart) =>
                {
                    return tripInspectionsAtStart?.Where(ins => ins.VehicleView == 1)
                        .ToList() ?? new List<TripInspectionsStartTrip>();
                })
                .ToPropertyEx(this, vm => vm.ExteriorTripInspectionsAtComplete,
                    new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            // Only items with VehicleView 0 go into InteriorTripInspectionsAtComplete.
            whenInspectionsAtCompleteChanges
                .Select((tripInspectionsAtStart) =>
                {
                    return tripInspectionsAtStart?.Where(ins => ins.VehicleView == 0)
                        .ToList() ?? new List<TripInspectionsStartTrip>();
                })
                .ToPropertyEx(this, vm => vm.InteriorTripInspectionsAtComplete,
                    new List<TripInspectionsStartTrip>())
                .DisposeWith(Disposal);

            // The stored number is cast to FuelTankLevel and mapped to a localised label. A null
            // level, or a number that matches none of the five listed members, gives a null
            // FuelLevelAtStart.
            whenTripChanges
                .Select(tripDetails => tripDetails?.FuelTankLevelAtStart)
                .StartWith((int?)default)
                .Select((fuelTankLevelAtStart) =>
                {
                    var tankLevel = fuelTankLevelAtStart.HasValue
                        ? (FuelTankLevel?)fuelTankLevelAtStart.Value : default;

                    return tankLevel is not null ? tankLevel switch
                    {
                        FuelTankLevel.EmptyTank => AppResource.emptyTank,
                        FuelTankLevel.FullTank => AppResource.fullTank,
                        FuelTankLevel.HalfTank => AppResource.halfTank,
                        FuelTankLevel.QuarterTank => AppResource.quarterTank,
                        FuelTankLevel.ThreeQuartersTank => AppResource.threeQuartersTank,
                        _ => default
                    } : default;
                })
                .ToPropertyEx(this,
                    vm => vm.FuelLevelAtStart)
                .DisposeWith(Disposal);
            // Same mapping for the fuel level at completion; a missing or unmatched value leaves
            // FuelLevelAtEnd null.
            whenTripChanges
                .Select(tripDetails => tripDetails?.FuelTankLevelAtComplete)
                .StartWith((int?)default)
                .Select((fuelLevelAtEnd) =>
                {
                    var tankLevel = fuelLevelAtEnd.HasValue
                        ? (FuelTankLevel?)fuelLevelAtEnd.Value : default;

                    return tankLevel is not null ? tankLevel switch
                    {
                        FuelTankLevel.EmptyTank => AppResource.emptyTank,
                        FuelTankLevel.FullTank => AppResource.fullTank,
                        FuelTankLevel.HalfTank => AppResource.halfTank,
                        FuelTankLevel.QuarterTank => AppResource.quarterTank,
                        FuelTankLevel.ThreeQuartersTank => AppResource.threeQuartersTank,
                        _ => default
                    } : default;
                })
                .ToPropertyEx(this,
                    vm => vm.FuelLevelAtEnd)
                .DisposeWith(Disposal);

            // Combines the start fuel level, the start odometer and the start inspection list, and
            // HasInspectionData decides from this tuple whether the start inspection section is
            // available. Every input comes from a stream that emits at once, so the value is set
            // during construction.
            whenTripChanges
                .Select(tripDetails => tripDetails?.FuelTankLevelAtStart)
                .StartWith((int?)default)
                .CombineLatest(whenTripChanges
                    .Select(tripDetails => tripDetails?.OdometerAtStart),
                    whenInspectionsAtStartChanges)
                .Select(changed =>
                {
                    return HasInspectionData(changed);
                })
                .ToPropertyEx(this,
                    vm => vm.IsStartInspectionAvailable);

            // Same check for completion, using the completion fuel level, the completion odometer
            // and the completion inspection list.
            whenTripChanges
                .Select(tripDetails => tripDetails?.FuelTankLevelAtComplete)
                .CombineLatest(whenTripChanges
                    .Select(tripDetails => tripDetails?.OdometerAtComplete),
                    whenInspectionsAtCompleteChanges)
                .Select(changed =>
                {
                    return HasInspectionData(changed);
                })
                .ToPropertyEx(this,
                    vm => vm.IsEndInspectionAvailable);

            // NotStarted, DriverInitiatedPickup and OwnerRequestedRetryPickupInspection all share
            // the upcoming title; any status not listed gives a null title.
            whenTripStatusChanges.Select((tripStatus) => tripStatus switch
            {
                TripStatus.NotStarted => AppResource.upComingTrip,
                TripStatus.DriverInitiatedPickup => AppResource.upComingTrip,
                TripStatus.OwnerRejectedPickupInspection => AppResource.rejectedTrip,
                TripStatus.Ongoing => AppResource.onGoingTrip,
                TripStatus.Completed => AppResource.completedTrip,
                TripStatus.Missed => AppResource.missedTrip,
                TripStatus.Cancelled => AppResource.cancelledTrip,
                TripStatus.OwnerRequestedRetryPickupInspection => AppResource.upComingTrip,
                _ => default
            }).ToPropertyEx(this, vm => vm.HeaderTitle)
                .DisposeWith(Disposal);

            // Null when the trip or its CancelTripBy is missing; otherwise the value is cast to
            // TripCancelledBy for the message switches below.
            var whenCancelledByChanges = whenTripChanges
                .Select((tripDetails) =>
                {
                    var cancelledBy = tripDetails?.CancelTripBy;
                    return cancelledBy != null
                        ? (TripCancelledBy?)tripDetails.CancelTripBy
                        : default;
                });
            // Only Missed and Cancelled produce a StateMessage. Cancelled needs a known canceller:
            // Driver and Admin each have their own text, and any other or missing canceller gives
            // null.
            whenTripStatusChanges
                .CombineLatest(whenCancelledByChanges)
                .Select((changed) => changed.Item1 switch
                {
                    TripStatus.NotStarted => default(string),
                    TripStatus.DriverInitiatedPickup => default(string),
                    TripStatus.OwnerRejectedPickupInspection => default(string),
                    TripStatus.Ongoing => default(string),
                    TripStatus.Completed => default(string),
                    TripStatus.Missed => AppResource.missedTheTrip,
                    TripStatus.Cancelled => changed.Item2 is not null
                    ? changed.Item2 switch
                    {
                        TripCancelledBy.Driver => AppResource.driverCancelledTrip,
                        TripCancelledBy.Admin => AppResource.theTripHasBeenCancelled,
                        _ => default(string)
                    } : default(string),
                    TripStatus.OwnerRequestedRetryPickupInspection => default(string),
                    _ => default(string)
                })
                .ToPropertyEx(this, vm => vm.StateMessage)
                .DisposeWith(Disposal);

            // AccidentReported is used only when an Admin cancelled the trip.
            var whenCancelByAccidentChanges = whenTripChanges
                .Select((tripDetails) => tripDetails?.AccidentReported);
            // For an Admin cancellation, AccidentReported true gives the accident message, false
            // gives the no-accident message, and null gives no message. The owner's name is
            // inserted into the messages for DriverInitiatedPickup,
            // OwnerRequestedRetryPickupInspection and OwnerRejectedPickupInspection. NotStarted,
            // Ongoing, Completed and unlisted statuses give null.
            whenTripStatusChanges
                .CombineLatest(whenCancelledByChanges, whenCancelByAccidentChanges, whenOwnerNameChanges)
                .Select((changed) => changed.Item1 switch
                {
                    TripStatus.Cancelled => changed.Item2 is not null
                    ? changed.Item2 switch
                    {
                        TripCancelledBy.Driver => AppResource.driverCancelledTripMessage,
                        TripCancelledBy.Admin => changed.Item3 is not null ?
                            changed.Item3 == true ? AppResource.cancelledTripByAccident
                            : AppResource.cancelledTripNoAccident : default(string),
                        _ => default(string)
                    } : default(string),
                    TripStatus.Missed => AppResource.missedTheTripMessage,
                    TripStatus.NotStarted => default(string),
                    TripStatus.DriverInitiatedPickup => String.Format(AppResource.pickupSuccessMessage, changed.Item4),
                    TripStatus.OwnerRequestedRetryPickupInspection => String.Format(AppResource.inspectionMessage, changed.Item4),
                    TripStatus.OwnerRejectedPickupInspection => String.Format(AppResource.inspectionRejectionMessage, changed.Item4),
                    TripStatus.Ongoing => default(string),
                    TripStatus.Completed => default(string),
                    _ => default(string)
                })
                .ToPropertyEx(this, vm => vm.BodyMessage)
                .DisposeWith(Disposal);

            // A null vehicle or null flag counts as false.
            whenVehicleDetailsChanges
                .Select(vehicleDetails => vehicleDetails?.AutoCareInspectionAvailable == true)
                .ToPropertyEx(this, vm => vm.IsAutoCareInspectionAvailable);

            //Payment Methods.
            var whenPaymentMethodPicked =
                whenTripChanges.Select(tripDetails => tripDetails?.PaymentMethod);
            // The trip's card code is the third input to ToPaymentMethodObservables, together with
            // the user's payment method and the trip's payment method. CurrentPaymentMethod starts
            // as an empty collection until all three streams have emitted.
            var whenCreditCardCodeChanges =
                whenTripChanges.Select(tripDetails => tripDetails?.CreditCardCode);
            whenPaymentMethodChanges
                .CombineLatest(whenPaymentMethodPicked, whenCreditCardCodeChanges)
                .Select(ToPaymentMethodObservables)
                .ToPropertyEx(this,
                    vm => vm.CurrentPaymentMethod,
                    new ObservableCollection<PaymentMethodObservable>())
                .DisposeWith(Disposal);

            /* Commands */
            var canOpenVehicleDetailsObservable =
                NoCommandsIsExecuting.CombineLatest(whenVehicleDetailsChanges
                        .Select((vehicleDetails) => vehicleDetails?.VehicleCode is not null))
                    .Select(ReactiveHelpers.CanExecuteCombiner);
            // Opening the vehicle details is only allowed while no command runs and the vehicle
            // has a VehicleCode; both conditions go through ReactiveHelpers.CanExecuteCombiner.
            OpenVehicleDetailsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenVehicleDetailsCommand,
                canOpenVehicleDetailsObservable, Exceptions);

            // No extra condition beyond NoCommandsIsExecuting; errors from this and every other
            // command go to Exceptions.
            ContactUsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteContactUsCommand,
                NoCommandsIsExecuting, Exceptions);

            // The owner profile can only be opened when the vehicle carries a non-blank OwnerId; a
            // missing vehicle counts as blank.
            var canGoToOwnerProfileObservable =
                NoCommandsIsExecuting.CombineLatest(whenVehicleDetailsChanges
                        .Select((vehicleDetails) => vehicleDetails?.OwnerId)
                        .Select((ownerId) => !string.IsNullOrWhiteSpace(ownerId)))
                    .Select(ReactiveHelpers.CanExecuteCombiner);
            // Uses the owner-id condition built just above, together with NoCommandsIsExecuting.
            GoToOwnerProfileCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToOwnerProfileCommand,
                canGoToOwnerProfileObservable, Exceptions);

            // Calling the owner is gated only on NoCommandsIsExecuting, not on OwnerData being
            // present.
            CallOwnerCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCallOwnerCommand,
                NoCommandsIsExecuting, Exceptions);

            // Cancelling is gated only on NoCommandsIsExecuting, regardless of the trip status.
            CancelTripCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCancelTripCommand,
                NoCommandsIsExecuting, Exceptions);

            // Pick-up needs a loaded trip and a status of NotStarted or
            // OwnerRequestedRetryPickupInspection, so it is disabled for trips that are ongoing,
            // completed, missed, cancelled or rejected.
            var canPickUpTripObservable =
                NoCommandsIsExecuting.CombineLatest(whenTripChanges
                        .Select(tripDetails => tripDetails is not null),
                        whenTripStatusChanges.Select((tripStatus) =>
                            tripStatus == TripStatus.NotStarted ||
                            tripStatus == TripStatus.OwnerRequestedRetryPickupInspection
                        )).Select(ReactiveHelpers.CanExecuteCombiner);
            // Bound to the pick-up condition built just above.
            PickUpTripCommand = ReactiveHelpers.CreateCommandFromTask(ExecutePickUpTripCommand,
                canPickUpTripObservable, Exceptions);

            // The four inspection commands are gated only on NoCommandsIsExecuting; the
            // availability flags computed earlier do not disable them.
            TripInteriorInspectionsAtStartCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteTripInteriorInspectionsAtStartCommand,
                NoCommandsIsExecuting, Exceptions);

            // Exterior counterpart of the start inspection command, with the same gate.
            TripExteriorInspectionsAtStartCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteTripExteriorInspectionsAtStartCommand,
                NoCommandsIsExecuting, Exceptions);

            // Completion-side interior inspection command, with the same gate.
            TripInteriorInspectionsAtCompleteCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteTripInteriorInspectionsAtCompleteCommand,
                NoCommandsIsExecuting, Exceptions);

            // Completion-side exterior inspection command, with the same gate.
            TripExteriorInspectionsAtCompleteCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteTripExteriorInspectionsAtCompleteCommand,
                NoCommandsIsExecuting, Exceptions);

            // Gated only on NoCommandsIsExecuting, like the remaining commands.
            AlredorCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteAlredorCommand,
                NoCommandsIsExecuting, Exceptions);

            // Opens the pickup delivery location.
            OpenPickupDeliveryLocationCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenPickupDeliveryLocationCommand,
                NoCommandsIsExecuting, Exceptions);

            // Opens the drop-off delivery location.
            OpenDropOffDeliveryLocationCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenDropOffDeliveryLocationCommand,
                NoCommandsIsExecuting, Exceptions);

            // Takes an ImageSource parameter from the view when executed.
            ViewItemsDetailsCommand = ReactiveHelpers.CreateCommandFromTask<ImageSource>(ExecuteViewItemsDetailsCommand,
                NoCommandsIsExecuting, Exceptions);

            // Gated only on NoCommandsIsExecuting.
            ContactSupportCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteContactSupportCommand,
                NoCommandsIsExecuting, Exceptions);

            // Takes a string parameter from the view when executed.
            OpenGoogleMapsCommand = ReactiveHelpers.CreateCommandFromTask<string>(ExecuteOpenGoogleMapsCommand,
                NoCommandsIsExecuting, Exceptions);

            /* Activities handling */
            this.SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Lists the IsExecuting stream of all sixteen commands created above; a command left
            // out of this call would not be passed to RegisterNonParallelCommands.
            this.RegisterNonParallelCommands(
                OpenVehicleDetailsCommand.IsExecuting,
                ContactUsCommand.IsExecuting,
                GoToOwnerProfileCommand.IsExecuting,
                CallOwnerCommand.IsExecuting,
                CancelTripCommand.IsExecuting,
                PickUpTripCommand.IsExecuting,
                TripInteriorInspectionsAtStartCommand.IsExecuting,
                TripExteriorInspectionsAtStartCommand.IsExecuting,
                TripInteriorInspectionsAtCompleteCommand.IsExecuting,
                TripExteriorInspectionsAtCompleteCommand.IsExecuting,
                AlredorCommand.IsExecuting,
                OpenPickupDeliveryLocationCommand.IsExecuting,
                OpenDropOffDeliveryLocationCommand.IsExecuting,
                ViewItemsDetailsCommand.IsExecuting,
                ContactSupportCommand.IsExecuting,
                OpenGoogleMapsCommand.IsExecuting);
        }
    }
}

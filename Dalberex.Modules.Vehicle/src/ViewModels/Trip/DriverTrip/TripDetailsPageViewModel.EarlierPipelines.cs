/*
 * Turns a stream of driver trip details and a stream of vehicle details into the bindable state of
 * the driver's trip details page. One method splits each incoming trip record into per-field
 * streams and maps enum codes to localized text from AppResource. Where one label depends on
 * several fields, it joins them with CombineLatest. Every pipeline moves to the main-thread
 * scheduler before writing its property through ToPropertyEx, and is registered with the shared
 * Disposables so the bindings end together. The payment list also draws on
 * myPaymentMethodsObservable, a member of this partial class, so that stream must emit before any
 * payment method shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums.Cms;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking.DriverBooking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.CmsService;
using Dalberex.Common.Services.PaymentMethodService;
using Dalberex.Common.Services.PaymentService;
using Dalberex.Common.Services.Place;
using Dalberex.Common.ViewModels;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Profile;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.BookingService;
using Dalberex.Modules.Vehicle.Services.ProfileServices;
using Dalberex.Modules.Vehicle.Services.TripService;
using Dalberex.Modules.Vehicle.ViewModels.Trip.RenterTrip;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using static Dalberex.Modules.Vehicle.ViewModels.Navigation.DriverNavigations.DriverDashboard.DriverDashboardPage.DriverBottomTab;
using static Dalberex.Modules.Vehicle.ViewModels.Navigation.DriverNavigations.MainPage;
using static Dalberex.Modules.Vehicle.ViewModels.Navigation.DriverNavigations.MainPage.MasterDetailNavigation.MasterNavigation;
using static Dalberex.Modules.Vehicle.ViewModels.Navigation.DriverNavigations.MainPage.MasterDetailNavigation.MasterNavigation.MasterProfile;
using static Dalberex.Modules.Vehicle.ViewModels.Navigation.RenterNavigations.MainPage;
using static Dalberex.Modules.Vehicle.ViewModels.Navigation.RenterNavigations.MainPage.MasterDetailNavigation.MasterNavigation;
using static Dalberex.Modules.Vehicle.ViewModels.Navigation.RenterNavigations.MainPage.MasterDetailNavigation.MasterNavigation.MasterProfile;
using static Dalberex.Modules.Vehicle.ViewModels.Navigation.RenterNavigations.RenterBottomTabs.RenterBottomTabPage.RenterBookingTab.RenterBookingsNavigation;
using Xamarin.Forms;
using Dalberex.Modules.Vehicle.Enums.AccountState;
using Dalberex.Modules.Vehicle.Enums.Address;
using Dalberex.Modules.Vehicle.Services.AddressService;
using Dalberex.Modules.Vehicle.Services.ConfigurationManager;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripDetailsPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Wires every trip and vehicle pipeline at once, and each call adds a full new set of
        /// subscriptions to Disposables. Null trip or vehicle values are tolerated: most selectors
        /// use null-conditional access, so a null record pushes null or empty values into the bound
        /// properties instead of throwing. Pipelines built with CombineLatest stay silent until
        /// every input has produced at least one value.
        /// </summary>
        private void CreateTripDetailsViewModel(IObservable<DriverTripDetails> tripDetails,
            IObservable<Models.Specs.Vehicle.BrowseVehicleDetails> vehicleDetails)
        {
            // Null records are dropped here, so status-driven labels keep the last known status
            // when a null trip arrives. Sibling streams such as the canceller or the reason switch
            // to null at the same moment.
            var tripStatus = tripDetails
                .Where(tripDetails => tripDetails != null)
                .Select(tripDetails => tripDetails.Status);

            // Passed through unfiltered; it becomes the argument formatted into the pickup,
            // rejection and retry messages further down.
            var pickupInspectionReason = tripDetails
                .Select(tripDetails => tripDetails?.PickupInspectionReason);

            // Keeps only interior-view inspections taken at trip start; a missing list becomes an
            // empty list, so downstream consumers never receive null.
            var vehicleTripInspectionsStartTrip = tripDetails
                .Select(tripDetails => tripDetails?.DriverInspectionsAtStart)
                .Select(inspectionsAtStart => inspectionsAtStart
                    ?.Where(ins => ins.VehicleView == (int) VehicleView.Interior)
                    .ToList() ?? new List<TripInspectionsStartTrip>());

            // Applies the same interior filter to inspections at trip completion; the list element
            // type is shared with the start-of-trip inspections.
            var vehicleTripInspectionsCompleteTrip = tripDetails
                .Select(tripDetails => tripDetails?.DriverInspectionsAtComplete)
                .Select(inspectionsAtComplete => inspectionsAtComplete
                    ?.Where(ins => ins.VehicleView == (int) VehicleView.Interior)
                    .ToList() ?? new List<TripInspectionsStartTrip>());

            // Raw stored fuel level at start, null when the trip or its value is absent.
            var fuelTankLevelAtStart = tripDetails
                .Select(tripDetails => tripDetails?.FuelTankLevelAtStart);
            // The text is null for a missing level or for any value outside the five named tank
            // levels, so the view shows nothing rather than a wrong label.
            var fuelTankLevelAtStartText = fuelTankLevelAtStart
                .Select(fuelTankLevelAtStart =>
                {
                    // Casting to the nullable enum keeps null as null, so the switch falls to the
                    // default arm instead of matching a level.
                    var fuelTankLevel = (FuelTankLevel?) fuelTankLevelAtStart;

                    // Example: a stored value equal to FuelTankLevel.HalfTank yields
                    // AppResource.halfTank, while a number matching no member yields null.
                    return fuelTankLevel switch
                    {
                        FuelTankLevel.EmptyTank => AppResource.emptyTank,
                        FuelTankLevel.FullTank => AppResource.fullTank,
                        FuelTankLevel.HalfTank => AppResource.halfTank,
                        FuelTankLevel.QuarterTank => AppResource.quarterTank,
                        FuelTankLevel.ThreeQuartersTank => AppResource.threeQuartersTank,
                        _ => null
                    };
                })
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.FuelTankLevelAtStartText)
                .DisposeWith(Disposables);

            // Completion-side counterpart of the start fuel level, read from
            // FuelTankLevelAtComplete.
            var fuelTankLevelAtEnd = tripDetails
                .Select(tripDetails => tripDetails?.FuelTankLevelAtComplete);

            // Mirrors the start-level mapping so both fuel readings use the same wording.
            var fuelTankLevelAtEndText = fuelTankLevelAtEnd
                .Select(fuelLevelAtEnd =>
                {
                    // Same nullable cast as the start mapping; null or unknown levels produce null
                    // text.
                    var fuelLevel = (FuelTankLevel?) fuelLevelAtEnd;

                    return fuelLevel switch
                    {
                        FuelTankLevel.EmptyTank => AppResource.emptyTank,
                        FuelTankLevel.FullTank => AppResource.fullTank,
                        FuelTankLevel.HalfTank => AppResource.halfTank,
                        FuelTankLevel.QuarterTank => AppResource.quarterTank,
                        FuelTankLevel.ThreeQuartersTank => AppResource.threeQuartersTank,
                        _ => null
                    };
                })
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.FuelTankLevelAtEndText)
                .DisposeWith(Disposables);

            // Combines start fuel level, start odometer and the filtered interior start
            // inspections into one tuple for HasOdometerAndFuelTankLevelValues. It first fires
            // only after all three have emitted, then again whenever any of them changes.
            var isOdometerAndFuelTankLevelAtStartValid = tripDetails
                .Select(tripDetails => tripDetails?.FuelTankLevelAtStart)
                .CombineLatest(tripDetails
                        .Select(tripDetails => tripDetails?.OdometerAtStart),
                    vehicleTripInspectionsStartTrip)
                .Select(changed => HasOdometerAndFuelTankLevelValues(changed))
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.IsOdometerAndFuelTankLevelAtStartValid)
                .DisposeWith(Disposables);

            // Completion counterpart, feeding complete-side fuel, odometer and inspections into
            // the same check; its result is bound without keeping a local reference.
            tripDetails
                .Select(tripDetails => tripDetails?.FuelTankLevelAtComplete)
                .CombineLatest(tripDetails
                        .Select(tripDetails => tripDetails?.OdometerAtComplete),
                    vehicleTripInspectionsCompleteTrip)
                .Select(changed => HasOdometerAndFuelTankLevelValues(changed))
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.IsOdometerAndFuelTankLevelAtCompleteValid)
                .DisposeWith(Disposables);

            // Plain status-to-label mapping, in which the not-started, driver-initiated pickup and
            // retry-requested states all read as upcoming.
            var tripStatusText = tripStatus
                .Select(tripStatus =>
                {
                    // Any status outside these eight arms maps to null.
                    return tripStatus switch
                    {
                        TripStatus.NotStarted => AppResource.upComingTrip,
                        TripStatus.DriverInitiatedPickup => AppResource.upComingTrip,
                        TripStatus.OwnerRejectedPickupInspection => AppResource.rejectedTrip,
                        TripStatus.Ongoing => AppResource.onGoingTrip,
                        TripStatus.Completed => AppResource.completedTrip,
                        TripStatus.Missed => AppResource.missedTrip,
                        TripStatus.Cancelled => AppResource.cancelledTrip,
                        TripStatus.OwnerRequestedRetryPickupInspection => AppResource.upComingTrip,
                        _ => null
                    };
                })
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.TripStatusText)
                .DisposeWith(Disposables);


            // CancelTripBy is cast to TripCancelledBy only when present, so a trip that was never
            // cancelled yields null rather than the enum's default member.
            var tripCancelledBy = tripDetails
                .Select(tripDetails =>
                    (tripDetails?.CancelTripBy == null)
                        ? (TripCancelledBy?) null
                        : (TripCancelledBy) tripDetails.CancelTripBy);

            // Exposes the canceller to the view as CancelledBy.
            tripCancelledBy
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.CancelledBy)
                .DisposeWith(Disposables);


            // Pairs the null-filtered status with the canceller and emits once both have produced
            // a value.
            IObservable<(TripStatus tripStatus, TripCancelledBy? cancelledBy)> tripStatusAndCancelledBy = tripStatus
                .CombineLatest(tripCancelledBy);


            // Missed and Cancelled get specific text here; other statuses keep the general status
            // label. For Cancelled, the text depends on who cancelled; an unknown canceller gives null.
            tripStatusAndCancelledBy
                .Select(changed =>
                {
                    // Example: status Cancelled with canceller Admin gives
                    // theTripHasBeenCancelled, and Missed uses missedTheTrip instead of the
                    // missedTrip label from the plain mapping.
                    return changed.tripStatus switch
                    {
                        TripStatus.NotStarted => AppResource.upComingTrip,
                        TripStatus.DriverInitiatedPickup => AppResource.upComingTrip,
                        TripStatus.OwnerRejectedPickupInspection => AppResource.rejectedTrip,
                        TripStatus.Ongoing => AppResource.onGoingTrip,
                        TripStatus.Completed => AppResource.completedTrip,
                        TripStatus.Missed => AppResource.missedTheTrip,
                        TripStatus.Cancelled => (
                                changed.cancelledBy switch
                                    {
                                        TripCancelledBy.Driver => AppResource.driverCancelledTrip,
                                        TripCancelledBy.Admin => AppResource.theTripHasBeenCancelled,
                                        _ => null
                                    }
                            ),
                        TripStatus.OwnerRequestedRetryPickupInspection => AppResource.upComingTrip,
                        _ => null
                    };
                })
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.TripStatusText)
                .DisposeWith(Disposables);

            // AccidentReported stays nullable; it only affects admin cancellations below.
            var accidentReport = tripDetails
                .Select(tripDetails => tripDetails?.AccidentReported);

            // Four-way combination: it waits for a first value from each input, and a change in
            // any of them recomputes the message.
            IObservable<(TripStatus tripStatus, TripCancelledBy? cancelledBy, bool? accidentReported, string reason)>
                tripStatusChanged = tripStatus
                    .CombineLatest(tripCancelledBy, accidentReport, pickupInspectionReason);

            // Produces the secondary explanatory line under the status; statuses with nothing
            // extra to say give null.
            tripStatusChanged
                .Select(changed =>
                {
                    // Example: OwnerRejectedPickupInspection formats inspectionRejectionMessage
                    // with the pickup inspection reason. An admin cancellation picks
                    // cancelledTripByAccident when accidentReported is true and
                    // cancelledTripNoAccident when it is false. A null flag gives no message.
                    return changed.tripStatus switch
                    {
                        TripStatus.NotStarted => null,
                        TripStatus.DriverInitiatedPickup => string.Format(AppResource.pickupSuccessMessage,
                            changed.reason),
                        TripStatus.OwnerRejectedPickupInspection => string.Format(AppResource.inspectionRejectionMessage,
                            changed.reason),
                        TripStatus.Ongoing => null,
                        TripStatus.Completed => null,
                        TripStatus.Missed => AppResource.missedTheTripMessage,
                        TripStatus.Cancelled => (
                            changed.cancelledBy switch
                            {
                                TripCancelledBy.Driver => AppResource.driverCancelledTripMessage,
                                TripCancelledBy.Admin => changed.accidentReported switch
                                {
                                    true => AppResource.cancelledTripByAccident,
                                    false => AppResource.cancelledTripNoAccident,
                                    _ => null
                                },
                                _ => null
                            }
                        ),
                        TripStatus.OwnerRequestedRetryPickupInspection =>
                            string.Format(AppResource.inspectionMessage,
                                changed.reason),
                        _ => null
                    };
                })
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.TripStatusAdditionalInfoText)
                .DisposeWith(Disposables);


            // AutoCareInspectionVisibility is true only when the vehicle has an auto-care
            // inspection whose image reports IsValid as true.
            vehicleDetails
                .Select(vehicleDetails =>
                {
                    // A null vehicle hides the section instead of throwing on member access.
                    if (vehicleDetails == null)
                    {
                        return false;
                    }

                    // Comparing with true turns a null anywhere in the chain into false.
                    return vehicleDetails.AutoCareInspection?.Image?.IsValid == true;
                })
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.AutoCareInspectionVisibility)
                .DisposeWith(Disposables);

            // The vehicle details object is bound as received, including null.
            vehicleDetails
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.VehicleDetailsVm)
                .DisposeWith(Disposables);


            // Payment method enum taken from the trip; it is null when the trip is null.
            var paymentMethod = tripDetails
                .Select(tripDetails => tripDetails?.PaymentMethod);

            // Bound directly so the view can read the raw payment method.
            paymentMethod
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.PaymentMethodVm)
                .DisposeWith(Disposables);


            // The trip's credit card code, used both for display and to look up the matching saved
            // card.
            var tripCode = tripDetails
                .Select(tripDetails => tripDetails?.CreditCardCode);

            // Same stream under a second name; the code is shown exactly as stored, with no
            // formatting.
            var tripCreditCardCodeText = tripCode;

            tripCreditCardCodeText
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.TripCreditCardAccount)
                .DisposeWith(Disposables);

            // Joins the user's saved payment methods with the trip's method and card code. The
            // list stays unset until myPaymentMethodsObservable, paymentMethod and tripCode have
            // all emitted.
            IObservable<(MyPaymentMethods myPaymentMethods, PaymentMethods? paymentMethod, string creditCardCode)>
                paymentMethodChanged = myPaymentMethodsObservable
                    .CombineLatest(paymentMethod, tripCode);

            // Builds a one-item collection describing how the trip was paid, or an empty
            // collection when that cannot be determined.
            paymentMethodChanged
                .Select(changed =>
                {
                    // A credit card entry needs a non-blank code, and the card is found by
                    // matching Code against the saved cards. A code missing from the saved list
                    // still yields one entry, but with a null card. Example: code "X1" against
                    // saved cards "A2" and "B3" gives an item whose card is null. A null or
                    // unlisted payment method gives an empty collection.
                    return changed.paymentMethod switch
                    {
                        PaymentMethods.Cash => new ObservableCollection<PaymentMethodObservable>
                        {
                            new PaymentMethodObservable(paymentMethod: PaymentMethods.Cash, card: null, code: null)
                        },
                        PaymentMethods.CreditCard => (string.IsNullOrWhiteSpace(changed.creditCardCode))
                            ? new ObservableCollection<PaymentMethodObservable>()
                            : new ObservableCollection<PaymentMethodObservable>
                            {
                                new PaymentMethodObservable(
                                    paymentMethod: PaymentMethods.CreditCard,
                                    card: changed.myPaymentMethods?.Cards
                                        ?.Cards?.FirstOrDefault(
                                            cc => cc.Code == changed.creditCardCode
                                        ),
                                    code: null
                                )
                            },
                        PaymentMethods.ApplePay => new ObservableCollection<PaymentMethodObservable>
                        {
                            new PaymentMethodObservable(paymentMethod: PaymentMethods.ApplePay, card: null,
                                code: null)
                        },
                        PaymentMethods.GooglePay => new ObservableCollection<PaymentMethodObservable>
                        {
                            new PaymentMethodObservable(paymentMethod: PaymentMethods.GooglePay, card: null,
                                code: null)
                        },
                        _ => new ObservableCollection<PaymentMethodObservable>()
                    };
                })
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.TripPaymentMethodArrayListVm)
                .DisposeWith(Disposables);


            // True whenever the vehicle has a VehicleCode; a null vehicle or a missing code hides
            // accident reporting.
            var reportAccidentVisibility = vehicleDetails
                .Select(vehicleDetails =>
                    (vehicleDetails?.VehicleCode == null) ? false : true);

            reportAccidentVisibility
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.ReportAccidentVisibility)
                .DisposeWith(Disposables);

            // Owner id of the vehicle, null when the vehicle is null.
            var ownerId = vehicleDetails
                .Select(vehicleDetails =>
                    vehicleDetails?.OwnerId);

            // Blank or null ids are skipped, so OwnerId keeps its previous or initial value
            // instead of being cleared.
            ownerId
                .Where(ownerId => !string.IsNullOrWhiteSpace(ownerId))
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.OwnerId)
                .DisposeWith(Disposables);

            // Null records are dropped, so once a trip has arrived, TripDetails holds the last
            // non-null one.
            tripDetails
                .Where(tripDetails => tripDetails != null)
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.TripDetails)
                .DisposeWith(Disposables);

            // The inspection section shows only before the trip starts or when the owner has asked
            // for the pickup inspection to be done again.
            tripStatus
                .Select(tripStatus =>
                {
                    // Any other status, for example Ongoing or DriverInitiatedPickup, gives false.
                    return (tripStatus == TripStatus.NotStarted ||
                            tripStatus == TripStatus.OwnerRequestedRetryPickupInspection)
                        ? true
                        : false;
                })
                .ObserveOn(schedulerProvider.MainThread)
                .ToPropertyEx(this, x => x.TripInspectionInspectionVisibility)
                .DisposeWith(Disposables);
        }
    }
}

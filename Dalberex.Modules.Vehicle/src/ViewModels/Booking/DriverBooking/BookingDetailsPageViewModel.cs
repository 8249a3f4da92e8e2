/*
 * Drives a driver's booking detail screen. It loads a booking, its vehicle, the vehicle owner's
 * profile, the booking's invoices and the user's saved payment methods, and turns them into
 * display properties and commands. InitializeAsync and the two refresh methods fetch data and
 * assign it, on the main thread scheduler, to five of the settable Reactive source properties;
 * Country is read once from StateManager in the constructor. The constructor's ReactiveUI
 * pipelines watch those sources and recompute each derived ObservableAsProperty output. The
 * commands read those outputs: cancel, pay now and retry payment call the services and then reload
 * data, while the rest navigate or open a browser.
 */
using Core.FE.XAM.ViewModels.Reactive;
using DryIoc;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Booking.DriverBooking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Helpers;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Humanizer;
using Core.FE.XAM.Managers;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Models;
using Dalberex.Common.Models.Address;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking
{
    public sealed partial class BookingDetailsPageViewModel : ReactivePageViewModel
    {
        #region Services

        /// <summary>
        /// Service references are assigned once in the constructor and only read afterwards; the
        /// booking, credit card and dialog services are used by the cancel and payment commands.
        /// </summary>
        private readonly Core.FE.XAM.Utilities.Abstractions.Interfaces.IExceptionHandler _exceptionHandler;
        private readonly IPageDialogService _pageDialogService;
        private readonly ICreditCardService _creditCardService;

        private readonly IPaymentService _paymentService;
        private readonly IBookingService _bookingService;
        private readonly IVehicleService _vehicleService;

        #endregion Services

        /// <summary>
        /// Marks an invoice line as still owing money when its status is Open, Failed or
        /// PartiallySettled; lines with any other status are treated as paid and are left out of
        /// UnpaidInvoiceLines.
        /// </summary>
        private static readonly Func<InvoiceDetails, bool> _isInvoiceNotFullyPaid = invoiceDetail => invoiceDetail.Status is TransactionStatus.Open or TransactionStatus.Failed or TransactionStatus.PartiallySettled;

        /// <summary>
        /// Wires every derived property and command up front. Each output is fed by ToPropertyEx
        /// before a later WhenAnyValue watches it, so that downstream pipelines can build on it.
        /// Each pipeline is added to Disposal so that it ends with the view model.
        /// </summary>
        public BookingDetailsPageViewModel(INavigationService navigationService, Core.FE.XAM.Managers.Abstractions.Interfaces.ICultureManager cultureManager, Core.FE.XAM.Utilities.Abstractions.Interfaces.IExceptionHandler exceptionHandler, IPageDialogService pageDialogService, ICreditCardService creditCardService, IPaymentService paymentService, IBookingService bookingService, IVehicleService vehicleService) : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _pageDialogService = pageDialogService;
            _creditCardService = creditCardService;
            _paymentService = paymentService;
            _bookingService = bookingService;
            _vehicleService = vehicleService;

            // Commands pass Exceptions as their errors observer, so a failure in any command body
            // reaches this handler instead of ending the command.
            Exceptions.Subscribe(exceptionHandler.Handle);

            // The "as" cast yields null when the state item is missing or is not a Country; the
            // currency text and AreaName pipelines then produce null until Country is set.
            Country = StateManager.Instance.GetItem("Country") as Country;

            IObservable<Country> whenCountryChanged = this.WhenAnyValue(vm => vm.Country);
            IObservable<MyPaymentMethods> whenUserPaymentMethodChanged = this.WhenAnyValue(vm => vm.UserPaymentMethod);

            IObservable<BaseBooking> whenBookingDetailsChanged = this.WhenAnyValue(vm => vm.BookingDetails);
            IObservable<BrowseVehicleDetails?> whenVehicleDetailsChanged = this.WhenAnyValue(vm => vm.VehicleDetails);
            IObservable<TransactionInvoices?> whenInvoiceDetailsChanged = this.WhenAnyValue(vm => vm.InvoiceDetails);
            IObservable<OwnerProfile?> whenOwnerDataChanged = this.WhenAnyValue(vm => vm.OwnerData);

            // Wraps the raw booking in the observable model used by the UI and by the cancel,
            // change-payment and refresh code; a null booking gives a null model.
            whenBookingDetailsChanged.Select(bookingDetails => bookingDetails == null ? null : new Observables.BaseBooking(bookingDetails)).ToPropertyEx(this, vm => vm.BookingDetailsModel).DisposeWith(Disposal);
            IObservable<Observables.BaseBooking> whenBookingDetailsModelChanged = this.WhenAnyValue(vm => vm.BookingDetailsModel);
            // A null booking maps to Pending, so the header shows the trip request title and
            // Cancel is enabled while nothing is loaded.
            whenBookingDetailsChanged.Select(bookingDetails => bookingDetails == null ? BookingStatus.Pending : (BookingStatus)bookingDetails.BookingStatus).ToPropertyEx(this, vm => vm.BookingStatus).DisposeWith(Disposal);
            IObservable<BookingStatus> whenBookingStatusChanged = this.WhenAnyValue(vm => vm.BookingStatus);
            whenBookingDetailsChanged.Select(bookingDetails => bookingDetails?.KmPackage != null).ToPropertyEx(this, vm => vm.IsKmPackageChosen).DisposeWith(Disposal);
            whenBookingDetailsChanged.Select(bookingDetails => bookingDetails?.KmPackage).ToPropertyEx(this, vm => vm.SelectedKmPackage).DisposeWith(Disposal);
            IObservable<KmPackage> whenSelectedKmPackageChanged = this.WhenAnyValue(vm => vm.SelectedKmPackage);
            // Missing bookings count as 0 allowed kilometres, and the property also starts at 0,
            // so TotalKms is always defined.
            whenBookingDetailsChanged.Select(bookingDetails => bookingDetails?.AllowedKms ?? 0).ToPropertyEx(this, vm => vm.BasicKms, 0).DisposeWith(Disposal);
            // These two streams are not stored as properties; they feed only the pay-now, current
            // payment method pipelines.
            IObservable<PaymentMethods?> whenBookingPaymentMethodChanged = whenBookingDetailsChanged.Select(bookingDetails => bookingDetails?.PaymentMethod);
            IObservable<string> whenBookingCreditCardCodeChanged = whenBookingDetailsChanged.Select(bookingDetails => bookingDetails?.CreditCardCode);

            whenBookingDetailsModelChanged.Select(bookingDetailsModel => bookingDetailsModel?.IsBookingExtension ?? false).ToPropertyEx(this, vm => vm.IsExtensionBooking).DisposeWith(Disposal);
            IObservable<bool> whenIsExtensionBookingChanged = this.WhenAnyValue(vm => vm.IsExtensionBooking);

            // CancelledBy is turned into a nullable value so that a booking without a canceller
            // yields null and the StateMessage switch falls through to its default.
            IObservable<CancelledBy?> whenCancelledByChanged = whenBookingDetailsModelChanged.Select(bookingDetailsModel => bookingDetailsModel?.CancelledBy.HasValue ?? false ? (CancelledBy?)bookingDetailsModel.CancelledBy : null);
            IObservable<ExpiredBy?> whenExpiredChanged = whenBookingDetailsModelChanged.Select(bookingDetailsModel => (ExpiredBy?)bookingDetailsModel?.ExpiredBy);

            // Only original (non-extension) bookings that are Pending or Accepted can be extended.
            // For example, an Accepted extension booking gives false, and a Pending normal booking
            // gives true.
            whenBookingStatusChanged.CombineLatest(whenIsExtensionBookingChanged).Select(changed => !changed.Item2 && changed.Item1 is BookingStatus.Pending or BookingStatus.Accepted).ToPropertyEx(this, vm => vm.IsExtendable).DisposeWith(Disposal);

            // Picks the header text from the status and whether this is an extension. Expired uses
            // one text for both kinds.
            whenBookingStatusChanged.CombineLatest(whenIsExtensionBookingChanged).Select(changed =>
            {
                switch (changed.Item1)
                {
                    case BookingStatus.Pending:
                        return changed.Item2 ? AppResource.pendingExtRequest : AppResource.tripRequest;

                    case BookingStatus.Accepted:
                        return changed.Item2 ? AppResource.acceptedExtRequest : AppResource.acceptedRequest;

                    case BookingStatus.Rejected:
                        return changed.Item2 ? AppResource.rejectedExtRequest : AppResource.rejectedRequest;

                    case BookingStatus.Confirmed:
                        return changed.Item2 ? AppResource.confirmedExtRequest : AppResource.confirmedRequestHeader;

                    case BookingStatus.Cancelled:
                        return changed.Item2 ? AppResource.cancelledExtRequest : AppResource.cancelledRequest;

                    case BookingStatus.Expired:
                        return AppResource.expiredRequestHeader;

                    default:
                        // Any status outside the six handled values throws here instead of leaving
                        // the header blank.
                        throw new InvalidEnumArgumentException("bookingStatus", (int)changed.Item1, typeof(BookingStatus));
                }
            }).ToPropertyEx(this, vm => vm.HeaderTitle).DisposeWith(Disposal);

            // Builds the explanatory line under the header. Only Rejected, Cancelled and Expired
            // produce text; owner-related texts insert the owner's first name, which is null until
            // OwnerData loads.
            whenBookingStatusChanged.CombineLatest(whenCancelledByChanged, whenExpiredChanged, whenOwnerDataChanged).Select(changed => changed.Item1 switch
            {
                BookingStatus.Pending => null,
                BookingStatus.Accepted => null,
                BookingStatus.Rejected => string.Format(AppResource.unfortunatelyOnwerReject, changed.Item4?.FirstName),
                BookingStatus.Confirmed => null,
                BookingStatus.Cancelled => changed.Item2 switch
                {
                    CancelledBy.Owner => string.Format(AppResource.ownerCancelledRequest, changed.Item4?.FirstName),
                    CancelledBy.Driver => AppResource.youHaveCancelled,
                    CancelledBy.Admin => AppResource.thisRequestHasCancelled,
                    CancelledBy.AutoByAnotherBookingFromDriverAccepted => AppResource.thisCancelledDriverAnotherRequest,
                    CancelledBy.AutoByAnotherBookingToOwnerAccepted => string.Format(AppResource.thisCancelledOwnerAnotherRequest, changed.Item4?.FirstName),
                    _ => null,
                },
                BookingStatus.Expired => changed.Item3 switch
                {
                    ExpiredBy.OwnerDidNotAcceptPendingRequest => AppResource.drarinoBookingDetailsExpiryMessage,
                    ExpiredBy.DriverDidNotPayAcceptedRequest => AppResource.driverNotPaid,
                    _ => null,
                },
                _ => null,
            }).ToPropertyEx(this, vm => vm.StateMessage).DisposeWith(Disposal);

            // The body text for Cancelled switches on the raw numeric CancelledBy of the booking;
            // only the values 0 and 2 produce text. A rejection shows "reason : "message"" and
            // only when a rejection message exists.
            whenBookingStatusChanged.CombineLatest(whenBookingDetailsChanged).Select(changed => changed.Item1 switch
            {
                BookingStatus.Pending => null,
                BookingStatus.Accepted => null,
                BookingStatus.Rejected => changed.Item2?.RejectionMessage == null ? null : $"{changed.Item2.RejectionReason} : \"{changed.Item2.RejectionMessage}\"",
                BookingStatus.Confirmed => null,
                BookingStatus.Cancelled => changed.Item2?.CancelledBy switch
                {
                    null => null,
                    0 => AppResource.carOwnerCanCancel,
                    2 => AppResource.weHadToCancel,
                    _ => null,
                },
                BookingStatus.Expired => null,
                _ => null,
            }).ToPropertyEx(this, vm => vm.BodyMessage).DisposeWith(Disposal);

            // Wraps vehicle details in the observable model that raises SelectedCarouselImage; the
            // subscription below hooks that event.
            whenVehicleDetailsChanged.Select(vehicleDetails => vehicleDetails == null ? null : new Observables.BrowseVehicleDetail(vehicleDetails)).ToPropertyEx(this, vm => vm.VehicleDetailsModel).DisposeWith(Disposal);
            IObservable<Observables.BrowseVehicleDetail?> whenVehicleDetailsModelChanged = this.WhenAnyValue(vm => vm.VehicleDetailsModel);
            // Joins city and area names with ", " and skips blank parts. For example, city "A" and
            // a blank area give "A"; two blank parts give null rather than an empty string.
            whenVehicleDetailsChanged.Select(vehicleDetails =>
            {
                // Catches both a null vehicle and a vehicle with no address, since the
                // null-conditional yields null in either case.
                if (vehicleDetails?.Address == default)
                {
                    return default;
                }

                string[] branchAddressParts = new[]
                {
                    vehicleDetails?.Address.CityName,
                    vehicleDetails?.Address.AreaName
                };

                string address = string.Join(", ", branchAddressParts.Where(branchAddressPart => !string.IsNullOrWhiteSpace(branchAddressPart)));

                return !string.IsNullOrWhiteSpace(address) ? address : default;
            }).ToPropertyEx(this, vm => vm.Address, default(string)).DisposeWith(Disposal);

            // A missing average counts as 0 and is passed to MathUtilities.Ceiling together with
            // 5.
            whenVehicleDetailsChanged.Select(vehicleDetails => MathUtilities.Ceiling(vehicleDetails?.VehicleRatingAverage ?? 0f, 5f)).ToPropertyEx(this, vm => vm.VehicleRate, 0f).DisposeWith(Disposal);
            // Resolves the area's display name by looking up the vehicle's city code in the
            // country's cities and then its area code in that city's areas. It yields null when
            // the country or address is missing, when either code is blank, or when no entry
            // matches.
            whenCountryChanged.CombineLatest(whenVehicleDetailsChanged).Select(changed => {
                if (changed.Item1 == null || changed.Item2?.Address == null)
                    return null;

                if (!string.IsNullOrWhiteSpace(changed.Item2.Address.CityCode) && !string.IsNullOrWhiteSpace(changed.Item2.Address.AreaCode))
                {
                    var city = changed.Item1.Cities?.FirstOrDefault(city => city.CityCode == changed.Item2.Address.CityCode);
                    return city?.Areas?.FirstOrDefault(area => area.AreaCode == changed.Item2.Address.AreaCode)?.Name;
                }

                return null;

            }).ToPropertyEx(this, vm => vm.AreaName).DisposeWith(Disposal);

            // StartWith plus Buffer(2, 1) pairs each model with the one before it, so the carousel
            // handler is moved from the old model to the new one. For example, the stream null, A,
            // B gives pairs (null, null), (null, A), (A, B): A is hooked at the second pair and
            // unhooked at the third, when B is hooked.
            whenVehicleDetailsModelChanged.StartWith(default(Observables.BrowseVehicleDetail)).Buffer(2, 1).Subscribe(changed =>
            {
                var oldVehicleImageCollection = changed[0];
                var newVehicleImageCollection = changed[1];

                if (oldVehicleImageCollection != default)
                {
                    oldVehicleImageCollection.SelectedCarouselImage -= OnSelectedCarouselImage;
                }

                if (newVehicleImageCollection != default)
                {
                    newVehicleImageCollection.SelectedCarouselImage += OnSelectedCarouselImage;
                }
            }).DisposeWith(Disposal);

            // InvoiceLines is never null; a missing invoice set or line list becomes an empty
            // list.
            whenInvoiceDetailsChanged.Select(invoiceDetails => invoiceDetails?.InvoicesDetails ?? new List<InvoiceDetails>()).ToPropertyEx(this, vm => vm.InvoiceLines, new List<InvoiceDetails>()).DisposeWith(Disposal);
            IObservable<List<InvoiceDetails>> whenInvoiceLinesChanged = this.WhenAnyValue(vm => vm.InvoiceLines);

            // UnpaidInvoiceLines is either null or a non-empty array, never an empty array. The
            // payment commands and the retry success check rely on that.
            whenInvoiceLinesChanged.Select(invoiceLines => invoiceLines
              .Where(_isInvoiceNotFullyPaid)
              .ToArray() is InvoiceDetails[] unpaidInvoiceLines && unpaidInvoiceLines.Length > 0 ? unpaidInvoiceLines : null).ToPropertyEx(this, vm => vm.UnpaidInvoiceLines, default(InvoiceDetails[])).DisposeWith(Disposal);

            IObservable<InvoiceDetails[]?> whenUnpaidInvoiceLinesChanged = this.WhenAnyValue(vm => vm.UnpaidInvoiceLines);

            // Pay Now is shown only for card or Fawry bookings that are Accepted and still have
            // unpaid lines. The command's own can-execute checks only for unpaid lines.
            whenBookingPaymentMethodChanged.CombineLatest(whenBookingStatusChanged, whenUnpaidInvoiceLinesChanged).Select(changed => changed.Item1 is PaymentMethods.CreditCard or PaymentMethods.FawryPOS && changed.Item2 == BookingStatus.Accepted && changed.Item3 is { Length: > 0 }).ToPropertyEx(this, vm => vm.IsPayNowAvailable).DisposeWith(Disposal);
            // Builds a zero- or one-item list describing the booking's payment method. For a card,
            // the item appears only when the booking's card code matches one of the user's saved
            // cards; a blank code or no match gives an empty list, and RetryPayment then has no
            // card to charge.
            whenUserPaymentMethodChanged.CombineLatest(whenBookingPaymentMethodChanged, whenBookingCreditCardCodeChanged).Select(changed => changed.Item2 switch
            {
                PaymentMethods.NotAssigned => new ObservableCollection<PaymentMethodObservable>() { new PaymentMethodObservable(PaymentMethods.NotAssigned, default, default) },
                PaymentMethods.CreditCard => string.IsNullOrWhiteSpace(changed.Item3) ? new ObservableCollection<PaymentMethodObservable>() : changed.Item1?.Cards?.Cards?.FirstOrDefault(cc => cc.Code == changed.Item3) is BaseCreditCard baseCreditCard ? new ObservableCollection<PaymentMethodObservable>() { new PaymentMethodObservable(PaymentMethods.CreditCard, baseCreditCard, default) } : new ObservableCollection<PaymentMethodObservable>(),
                PaymentMethods.FawryPOS => new ObservableCollection<PaymentMethodObservable>() { new PaymentMethodObservable(PaymentMethods.FawryPOS, default, default) },
                PaymentMethods.Unknown => new ObservableCollection<PaymentMethodObservable>() { new PaymentMethodObservable(PaymentMethods.Unknown, default, default) },
                _ => new ObservableCollection<PaymentMethodObservable>(),
            }).ToPropertyEx(this, vm => vm.CurrentPaymentMethod, new ObservableCollection<PaymentMethodObservable>()).DisposeWith(Disposal);

            // Formats the invoice set's Total with the country's currency name through
            // currencyBalanceFormat, then converts the digits to the current culture; it is null
            // until both Country and the invoices are present.
            whenCountryChanged.CombineLatest(whenInvoiceDetailsChanged).Select(changed => changed.Item1 is not null && changed.Item2 is not null ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat, changed.Item1.CurrencyName, changed.Item2.Total)) : null).ToPropertyEx(this, vm => vm.DailyRateText).DisposeWith(Disposal);
            whenOwnerDataChanged.Select(ownerData => MathUtilities.Ceiling(ownerData?.RatingAverage ?? 0f, 5f)).ToPropertyEx(this, vm => vm.OwnerRate, 0f).DisposeWith(Disposal);
            // The owner's full name is built from first and last name, each of which may be null
            // before OwnerData arrives.
            whenOwnerDataChanged.Select(ownerData => UserHelpers.CreateFullName(ownerData?.FirstName, ownerData?.LastName)).ToPropertyEx(this, vm => vm.OwnerName).DisposeWith(Disposal);

            // Passes the owner's image together with "profile.png" and the small size to
            // ImageManager.GetImageSource.
            whenOwnerDataChanged.Select(ownerData => ImageManager.GetImageSource(ownerData?.Image, "profile.png", Core.FE.XAM.Enums.ImageSize.Small)).ToPropertyEx(this, vm => vm.OwnerImage).DisposeWith(Disposal);

            whenSelectedKmPackageChanged.Select(selectedKmPackage => selectedKmPackage?.ExtraKm ?? 0).ToPropertyEx(this, vm => vm.ExtraKms, 0).DisposeWith(Disposal);
            // Total kilometres are the booking's allowed kilometres plus the package's extra
            // kilometres. For example, 200 allowed and a package with 50 extra give 250; without a
            // package the extra part is 0.
            this.WhenAnyValue(vm => vm.BasicKms, vm => vm.ExtraKms).Select(changed => changed.Item1 + changed.Item2).ToPropertyEx(this, vm => vm.TotalKms, 0).DisposeWith(Disposal);

            // Takes the owner's first Facebook entry, if any; null at any step of the chain gives
            // null.
            IObservable<Common.Models.ExtraInfo.SocialProfile> whenOwnerSocialProfileFacebookChanged = whenOwnerDataChanged.Select(ownerData => ownerData?.ExtraInfo?.SocialProfiles?.FirstOrDefault(socialProfile => socialProfile.Platform == SocialMediaPlatformType.Facebook));
            // A profile counts as valid only when its URL is not blank. This one flag drives
            // visibility, the visit flag, the icon and the connected text.
            IObservable<bool> isFacebookProfileVaildObservable = whenOwnerSocialProfileFacebookChanged.Select(facebookProfile => !string.IsNullOrWhiteSpace(facebookProfile?.PlatformUserUrl));

            whenOwnerSocialProfileFacebookChanged.Select(facebookProfile => facebookProfile?.PlatformUserUrl).ToPropertyEx(this, vm => vm.FacebookUrl).DisposeWith(Disposal);

            isFacebookProfileVaildObservable.ToPropertyEx(this, vm => vm.FacebookVisibility).DisposeWith(Disposal);
            isFacebookProfileVaildObservable.ToPropertyEx(this, vm => vm.IsFacebookVisit).DisposeWith(Disposal);

            isFacebookProfileVaildObservable.Select(isFacebookProfileValid => isFacebookProfileValid ? "facebook_blue.png" : "facebook_gray.png").ToPropertyEx(this, vm => vm.ImageFacebook).DisposeWith(Disposal);
            isFacebookProfileVaildObservable.Select(isFacebookProfileValid => isFacebookProfileValid ? AppResource.connected : AppResource.not_connected).ToPropertyEx(this, vm => vm.FaceBookConnectedStatus).DisposeWith(Disposal);

            // LinkedIn is handled the same way as Facebook: the first LinkedIn entry is used, and
            // a blank URL marks it as not connected.
            IObservable<Common.Models.ExtraInfo.SocialProfile> whenOwnerSocialProfileLinkedInChanged = whenOwnerDataChanged.Select(ownerData => ownerData?.ExtraInfo?.SocialProfiles?.FirstOrDefault(socialProfile => socialProfile.Platform == SocialMediaPlatformType.LinkedIn));
            IObservable<bool> isLinkedInProfileValidObservable = whenOwnerSocialProfileLinkedInChanged.Select(linkedInProfile => !string.IsNullOrWhiteSpace(linkedInProfile?.PlatformUserUrl));

            whenOwnerSocialProfileLinkedInChanged.Select(linkedInProfile => linkedInProfile?.PlatformUserUrl).ToPropertyEx(this, vm => vm.LinkedInUrl).DisposeWith(Disposal);

            isLinkedInProfileValidObservable.ToPropertyEx(this, vm => vm.LinkedInVisibility).DisposeWith(Disposal);
            isLinkedInProfileValidObservable.ToPropertyEx(this, vm => vm.IsLinkedInVisit).DisposeWith(Disposal);

            isLinkedInProfileValidObservable.Select(isLinkedInProfileValid => isLinkedInProfileValid ? "linkedin_blue.png" : "linkedin_gray.png").ToPropertyEx(this, vm => vm.ImageLinkedIn).DisposeWith(Disposal);
            isLinkedInProfileValidObservable.Select(isLinkedInProfileValid => isLinkedInProfileValid ? AppResource.connected : AppResource.not_connected).ToPropertyEx(this, vm => vm.LinkedInConnectedStatus).DisposeWith(Disposal);

            // TotalDue and OutStandingBalance come from the first invoice line only; later lines
            // are ignored here.
            whenInvoiceLinesChanged.Select(invoiceLines => invoiceLines?.FirstOrDefault()?.TotalDue).ToPropertyEx(this, vm => vm.TotalDue).DisposeWith(Disposal);
            whenInvoiceLinesChanged.Select(invoiceLines => invoiceLines?.FirstOrDefault()?.OutStandingBalance).ToPropertyEx(this, vm => vm.OutStandingBalance, default(decimal?)).DisposeWith(Disposal);

            IObservable<decimal?> whenOutStandingBalanceChanged = this.WhenAnyValue(vm => vm.OutStandingBalance);
            // IsOutStanding is true whenever a balance value exists, including a balance of zero.
            whenOutStandingBalanceChanged.Select(obv => obv != null).ToPropertyEx(this, vm => vm.IsOutStanding).DisposeWith(Disposal);

            // The balance text is null when either the country or the balance is missing;
            // otherwise the balance and currency name go through currencyBalanceFormat and culture
            // conversion.
            whenCountryChanged.CombineLatest(whenOutStandingBalanceChanged).Select(changed => changed.Item1 != null ? changed.Item2 is decimal age ? NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormat, changed.Item2, changed.Item1.CurrencyName)) : null : null).ToPropertyEx(this, vm => vm.OutstandingBalanceText).DisposeWith(Disposal);

            // Partial payment is judged from the first invoice line's status alone; with no lines
            // it is false.
            whenInvoiceLinesChanged.Select(invoiceLines => invoiceLines?.FirstOrDefault() is InvoiceDetails invoice ? invoice.Status == TransactionStatus.PartiallySettled : false).ToPropertyEx(this, vm => vm.IsPartiallyPaid).DisposeWith(Disposal);

            #region Commands

            // Every reactive command below includes NoCommandsIsExecuting in its can-execute, so
            // none can start while another registered command runs.
            GoBackCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoBackCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);

            IObservable<bool> whenOwnerIdChanged = this.WhenAnyValue(vm => vm.VehicleDetails.OwnerId).Select(ownerId => !string.IsNullOrWhiteSpace(ownerId));
            // Opening the owner profile also needs a non-blank owner id on the loaded vehicle; the
            // two conditions are merged by ReactiveHelpers.CanExecuteCombiner.
            IObservable<bool> canExecuteGoToOwnerProfileCommand = NoCommandsIsExecuting.CombineLatest(whenOwnerIdChanged).Select(ReactiveHelpers.CanExecuteCombiner);
            GoToOwnerProfileCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToOwnerProfileCommand, canExecuteGoToOwnerProfileCommand, errorsObserver: Exceptions);

            ViewItemsDetailsCommand = ReactiveHelpers.CreateCommandFromTask<ImageSource>(ExecuteViewItemsDetailsCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);

            // Cancellation is offered only while the booking is Pending or Accepted.
            IObservable<bool> canExecuteCancelBookingCommand = NoCommandsIsExecuting.CombineLatest(whenBookingStatusChanged.Select(bookingStatus => bookingStatus is BookingStatus.Pending or BookingStatus.Accepted)).Select(ReactiveHelpers.CanExecuteCombiner);
            CancelBookingCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCancelBookingCommand, canExecute: canExecuteCancelBookingCommand, errorsObserver: Exceptions);

            // Pay Now and Retry Payment share this gate: unpaid lines must exist. Their bodies
            // read UnpaidInvoiceLines without a null check.
            IObservable<bool> canExecutePayNowCommand = NoCommandsIsExecuting.CombineLatest(whenUnpaidInvoiceLinesChanged.Select(unpaidInvoiceLines => unpaidInvoiceLines is { Length: > 0 })).Select(ReactiveHelpers.CanExecuteCombiner);
            PayNowCommand = ReactiveHelpers.CreateCommandFromTask(ExecutePayNowCommand, canExecute: canExecutePayNowCommand, errorsObserver: Exceptions);

            HelpCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteHelpCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);

            OpenVehicleDetailsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenVehicleDetailsCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);
            HowFawryWorksCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteHowFawryWorksCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);
            ContactUsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteContactUsCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);

            ExtendTripCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteExtendTripCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);

            RetryPaymentCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRetryPaymentCommand, canExecute: canExecutePayNowCommand, errorsObserver: Exceptions);

            ChangePaymentMethodCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteChangePaymentMethodCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);

            OpenFacebookProfileCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenFacebookProfileCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);
            OpenLinkedInProfileCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenLinkedInProfileCommand, canExecute: NoCommandsIsExecuting, errorsObserver: Exceptions);

            // Ties the page's busy state to whether any registered command is running.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // All fourteen reactive commands pass their IsExecuting streams here;
            // ShowDescriptionCommand is a Prism command and is not included. A new reactive
            // command needs to be added here to join this set.
            RegisterNonParallelCommands(GoBackCommand.IsExecuting, GoToOwnerProfileCommand.IsExecuting, ViewItemsDetailsCommand.IsExecuting, CancelBookingCommand.IsExecuting, PayNowCommand.IsExecuting, HelpCommand.IsExecuting, OpenVehicleDetailsCommand.IsExecuting, HowFawryWorksCommand.IsExecuting, ContactUsCommand.IsExecuting, ExtendTripCommand.IsExecuting, RetryPaymentCommand.IsExecuting, ChangePaymentMethodCommand.IsExecuting, OpenFacebookProfileCommand.IsExecuting, OpenLinkedInProfileCommand.IsExecuting);

            #endregion Commands
        }

        #region Properties

        /// <summary>
        /// The Reactive properties are the inputs that loading code sets; the ObservableAsProperty
        /// members are read-only outputs computed by the constructor pipelines.
        /// </summary>
        [Reactive]
        public Country? Country { get; set; }

        [Reactive]
        public MyPaymentMethods? UserPaymentMethod { get; set; }

        /// <summary>
        /// Setting this recomputes the booking model, status, kilometres, header and messages, the
        /// payment method display and pay-now availability.
        /// </summary>
        [Reactive]
        public BaseBooking? BookingDetails { get; set; }

        [ObservableAsProperty]
        public Observables.BaseBooking? BookingDetailsModel { get; }

        [ObservableAsProperty]
        public BookingStatus BookingStatus { get; }

        [ObservableAsProperty]
        public bool IsExtensionBooking { get; }

        [Reactive]
        public BrowseVehicleDetails? VehicleDetails { get; set; }

        [ObservableAsProperty]
        public Observables.BrowseVehicleDetail? VehicleDetailsModel { get; }

        /// <summary>
        /// The source for InvoiceLines, UnpaidInvoiceLines, TotalDue, the outstanding balance and
        /// DailyRateText.
        /// </summary>
        [Reactive]
        public TransactionInvoices? InvoiceDetails { get; set; }

        [Reactive]
        public OwnerProfile? OwnerData { get; set; }

        [ObservableAsProperty]
        public bool IsExtendable { get; }

        [ObservableAsProperty]
        public string? Address { get; }

        [ObservableAsProperty]
        public string? AreaName { get; }

        [ObservableAsProperty]
        public float VehicleRate { get; }

        [ObservableAsProperty]
        public bool IsKmPackageChosen { get; }

        [ObservableAsProperty]
        public KmPackage? SelectedKmPackage { get; }

        [ObservableAsProperty]
        public int BasicKms { get; }

        [ObservableAsProperty]
        public int ExtraKms { get; }

        [ObservableAsProperty]
        public int TotalKms { get; }

        [ObservableAsProperty]
        public float OwnerRate { get; }

        [ObservableAsProperty]
        public string? OwnerName { get; }

        [ObservableAsProperty]
        public ImageSource? OwnerImage { get; }
        [ObservableAsProperty]
        public bool FacebookVisibility { get; }
        [ObservableAsProperty]
        public string? FacebookUrl { get; }
        [ObservableAsProperty]
        public string? ImageFacebook { get; }
        [ObservableAsProperty]
        public bool IsFacebookVisit { get; }

        [ObservableAsProperty]
        public string? FaceBookConnectedStatus { get; }
        [ObservableAsProperty]
        public bool LinkedInVisibility { get; }
        [ObservableAsProperty]
        public string? LinkedInUrl { get; }
        [ObservableAsProperty]
        public string? ImageLinkedIn { get; }
        [ObservableAsProperty]
        public bool IsLinkedInVisit { get; }

        [ObservableAsProperty]
        public string? LinkedInConnectedStatus { get; }

        [ObservableAsProperty]
        public List<InvoiceDetails>? InvoiceLines { get; }

        /// <summary>
        /// Null means nothing is owed; when set it holds at least one line.
        /// </summary>
        [ObservableAsProperty]
        public InvoiceDetails[]? UnpaidInvoiceLines { get; }

        [ObservableAsProperty]
        public string? DailyRateText { get; }

        [ObservableAsProperty]
        public decimal? TotalDue { get; }

        [ObservableAsProperty]
        public bool IsOutStanding { get; }

        [ObservableAsProperty]
        public decimal? OutStandingBalance { get; }

        [ObservableAsProperty]
        public string? OutstandingBalanceText { get; }

        [ObservableAsProperty]
        public bool IsPartiallyPaid { get; }

        [ObservableAsProperty]
        public string? HeaderTitle { get; }

        [ObservableAsProperty]
        public string? StateMessage { get; }

        [ObservableAsProperty]
        public string? BodyMessage { get; }

        [ObservableAsProperty]
        public bool IsPayNowAvailable { get; }

        /// <summary>
        /// Holds at most one item; RetryPayment takes the card code from its first item.
        /// </summary>
        [ObservableAsProperty]
        public ObservableCollection<PaymentMethodObservable>? CurrentPaymentMethod { get; }

        #endregion Properties

        #region Commands

        public ReactiveCommand<Unit, Unit> GoBackCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToOwnerProfileCommand { get; }

        public ReactiveCommand<ImageSource, Unit> ViewItemsDetailsCommand { get; }
        public ReactiveCommand<Unit, Unit> CancelBookingCommand { get; }

        public ReactiveCommand<Unit, Unit> PayNowCommand { get; }

        public ReactiveCommand<Unit, Unit> HelpCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenVehicleDetailsCommand { get; }

        /// <summary>
        /// The getter builds a new DelegateCommand on each read. It shows the given text in an
        /// alert with no title and an OK button.
        /// </summary>
        public DelegateCommand<string> ShowDescriptionCommand => new(async description => await this._pageDialogService.DisplayAlertAsync(default, description, Core.FE.XAM.Resources.AppResource.ok));

        public ReactiveCommand<Unit, Unit> HowFawryWorksCommand { get; }

        public ReactiveCommand<Unit, Unit> ContactUsCommand { get; }

        public ReactiveCommand<Unit, Unit> ExtendTripCommand { get; }

        public ReactiveCommand<Unit, Unit> RetryPaymentCommand { get; }

        public ReactiveCommand<Unit, Unit> ChangePaymentMethodCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenFacebookProfileCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenLinkedInProfileCommand { get; }

        #endregion Commands

        private async Task ExecuteGoBackCommand()
        {
            await this.NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Handles a carousel image tap from the current vehicle model by running the image preview
        /// command with that image.
        /// </summary>
        private async void OnSelectedCarouselImage(object sender, ImageSource e)
        {
            await ViewItemsDetailsCommand.Execute(e);
        }

        /// <summary>
        /// Returns the raw vehicle details when present, else the observable model. The receiving
        /// page may get either type as an object.
        /// </summary>
        private bool TryGetVehicleDetails(out object? vehicleDetails)
        {
            if (VehicleDetails == default)
            {
                if (VehicleDetailsModel == default)
                {
                    vehicleDetails = default;

                    return false;
                }
                else
                {
                    vehicleDetails = VehicleDetailsModel;

                    return true;
                }
            }
            else
            {
                vehicleDetails = VehicleDetails;

                return true;
            }
        }

        /// <summary>
        /// Same lookup for the booking: raw BookingDetails first, then BookingDetailsModel, false
        /// when neither is set.
        /// </summary>
        private bool TryGetBooking(out object? booking)
        {
            if (BookingDetails == default)
            {
                if (BookingDetailsModel == default)
                {
                    booking = default;

                    return false;
                }
                else
                {
                    booking = BookingDetailsModel;

                    return true;
                }
            }
            else
            {
                booking = BookingDetails;

                return true;
            }
        }

        private async Task ExecuteGoToOwnerProfileCommand()
        {
            // The owner id may be null here only if the command is run despite its can-execute,
            // which requires a non-blank id.
            _ = await this.NavigationService.NavigateAsync("Vehicle_OwnerProfile", new NavigationParameters { { "OwnerId", VehicleDetails?.OwnerId } });
        }

        private async Task ExecuteViewItemsDetailsCommand(ImageSource imageToBeOpened)
        {
            // Opens the image read-only: editing, deleting and downloading are turned off and no
            // stream is passed.
            Common.Models.ImagePreview imagePreview = new()
            {
                Image = imageToBeOpened,
                Stream = default,
                EnableEdit = false,
                CanDelete = false,
                EnableDownload = false,
            };

            _ = await this.NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters() { { "ImagePreview", imagePreview } });
        }

        private async Task ExecuteCancelBookingCommand()
        {
            // The result is true when the cancelBookingAlert button is chosen and false for
            // ignore, in which case nothing else happens.
            bool ignoreConfirmCancelBooking = await _pageDialogService.DisplayAlertAsync(AppResource.confirmCancel, AppResource.areYouSureCancel, AppResource.cancelBookingAlert, AppResource.ignore);
            bool isCancellationOccurred = false;
            switch (ignoreConfirmCancelBooking)
            {
                case true:
                    // For a normal booking the first call passes false; if the server refuses, its
                    // WarningMessage is shown, and accepting that dialog repeats the call with
                    // true. The repeated call's response is not checked, and the booking is
                    // treated as cancelled.
                    if (BookingDetailsModel.IsBookingExtension is false)
                    {
                        var baseResponse = await _bookingService.CancelBooking(BookingDetailsModel.BookingCode, false);

                        if (baseResponse.Data.Cancelled is false)
                        {
                            bool dismiss = await _pageDialogService.DisplayAlertAsync(AppResource.areyouSureMassage, baseResponse.Data.WarningMessage, AppResource.cancelBookingAlert, Common.Resources.AppResource.dismiss);
                            if (dismiss)
                            {
                                await _bookingService.CancelBooking(BookingDetailsModel.BookingCode, true);
                                isCancellationOccurred = true;
                            }
                        }
                        else
                        {
                            isCancellationOccurred = true;
                        }
                    }
                    else
                    {
                        // An extension booking is cancelled directly with true and counts as
                        // cancelled only if the response says so.
                        var baseResponse = await _bookingService.CancelBooking(BookingDetailsModel.BookingCode, true);

                        if (baseResponse.Data.Cancelled)
                        {
                            isCancellationOccurred = true;
                        }
                    }
                    break;
                case false:
                    break;
            }
            // Only after a cancellation is the booking reloaded and the page closed; declining
            // either dialog leaves the page as it is.
            if (isCancellationOccurred)
            {
                await RefreshBookingDetails();

                await this.NavigationService.GoBackAsync();
            }
        }

        private async Task ExecutePayNowCommand()
        {
            // A Fawry booking is not charged here. The user is sent to the payment methods page
            // with the first unpaid invoice number and no card code.
            if (BookingDetails.PaymentMethod == PaymentMethods.FawryPOS)
            {
                await NavigationService.NavigateAsync("Dalberex_ManagePaymentMethods", new NavigationParameters
                {
                      { "InvoiceNumber", UnpaidInvoiceLines.First().InvoiceNumber },
                      { "PaymentMethod", PaymentMethods.FawryPOS },
                      { "CreditCardCode", default}
                });
            }
            else
            {
                // A card booking charges each unpaid line in turn with the booking's card code. A
                // blank code charges nothing but still reloads the data.
                if (!string.IsNullOrWhiteSpace(BookingDetails.CreditCardCode))
                {
                    foreach (InvoiceDetails unpaidInvoiceLine in UnpaidInvoiceLines)
                    {
                        await _creditCardService.ChargeCreditCard(unpaidInvoiceLine.InvoiceNumber, BookingDetails.CreditCardCode);
                    }
                }

                await RefreshPaymentDetails();
            }
        }

        private async Task ExecuteHelpCommand()
        {
            _ = await this.NavigationService.NavigateAsync("Dalberex_HelpCenter");
        }
        private async Task ExecuteOpenVehicleDetailsCommand()
        {
            // Vehicle details open only for a rejected booking; in any other status the command
            // does nothing.
            if (BookingStatus == BookingStatus.Rejected)
                _ = await this.NavigationService.NavigateAsync("Vehicle_BrowseVehicleDetails", new NavigationParameters { { "VehicleCode", VehicleDetails?.VehicleCode } });
        }
        private async Task ExecuteHowFawryWorksCommand()
        {
            _ = await this.NavigationService.NavigateAsync("Dalberex_HowFawryWorks");
        }

        private async Task ExecuteContactUsCommand()
        {
            _ = await this.NavigationService.NavigateAsync("Dalberex_HelpCenter");
        }

        private async Task ExecuteExtendTripCommand()
        {
            // Navigates only when both a vehicle and a booking are available. The booking lookup
            // is skipped if the vehicle lookup fails.
            if (TryGetVehicleDetails(out object? vehicleDetails) && TryGetBooking(out object? booking))
            {
                var navigationParameters = new NavigationParameters
                    {
                        { "VehicleDetails", vehicleDetails },
                        { "BookingToBeModified", booking },
                };

                _ = await this.NavigationService.NavigateAsync("Booking_BookingAvailability", navigationParameters);
            }
        }

        private async Task ExecuteRetryPaymentCommand()
        {
            // The Select runs over the array held at this moment, so the refresh below does not
            // change which invoices are charged.
            IEnumerable<string?> invoiceNumbers = UnpaidInvoiceLines.Select(il => il.InvoiceNumber);
            // Uses the saved card matched by CurrentPaymentMethod, not the booking's raw card
            // code; with no matched card nothing is charged, nothing is reloaded and no alert
            // appears.
            string? creditCardCode = CurrentPaymentMethod?.FirstOrDefault()?.CreditCard?.Code;

            if (!string.IsNullOrWhiteSpace(creditCardCode))
            {
                foreach (string? invoice in invoiceNumbers)
                {
                    await _creditCardService.ChargeCreditCard(invoice, creditCardCode);
                }

                await RefreshPaymentDetails();

                // The alert appears only when the reloaded invoices have no unpaid lines left.
                if (UnpaidInvoiceLines is null)
                {
                    await _pageDialogService.DisplayAlertAsync(default, AppResource.paymentSuccessful, Core.FE.XAM.Resources.AppResource.ok);
                }
            }
        }

        private async Task ExecuteChangePaymentMethodCommand()
        {
            // Passes the booking's code, payment method and card code so the payment methods page
            // can show and change them; coming back triggers the reload in OnNavigatedTo.
            await this.NavigationService.NavigateAsync("Dalberex_ManagePaymentMethods", new NavigationParameters { { "BookingCode", BookingDetailsModel?.BookingCode }, { "PaymentMethod", BookingDetailsModel?.PaymentMethod }, { "CreditCardCode", BookingDetailsModel?.CreditCardCode } });
        }

        private async Task ExecuteOpenFacebookProfileCommand()
        {
            #region Validations

            // A blank URL means no Facebook profile, so the command quietly does nothing.
            if (string.IsNullOrWhiteSpace(FacebookUrl))
            {
                return;
            }

            #endregion Validations

            try
            {
                // Any failure to open the browser is swallowed, so this command never reports an
                // error to Exceptions.
                await Browser.OpenAsync(FacebookUrl, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                // An unexpected error occurred. No browser may be installed on the device.
            }
        }

        private async Task ExecuteOpenLinkedInProfileCommand()
        {
            #region Validations

            // Only null or empty is rejected here; the visible and connected flags use a not-blank
            // check instead.
            if (string.IsNullOrEmpty(LinkedInUrl))
            {
                return;
            }

            #endregion Validations

            try
            {
                await Browser.OpenAsync(LinkedInUrl, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                // An unexpected error occurred. No browser may be installed on the device.
            }
        }

        /// <summary>
        /// Reloads only the booking. The result is assigned to BookingDetails on the main thread,
        /// and the await waits until the sequence finishes and returns its last value.
        /// </summary>
        private async Task RefreshBookingDetails()
        {
            IObservable<BaseBooking?> driverBookingDetailsObservable = CreateBookingDetailsObservable(BookingDetailsModel?.BookingCode);
            driverBookingDetailsObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(driverBookingDetails => BookingDetails = driverBookingDetails);

            _ = await driverBookingDetailsObservable;
        }

        /// <summary>
        /// Reloads saved payment methods, the booking and its invoices, all keyed by the current
        /// model's BookingCode. Each result is pushed to its property on the main thread, then the
        /// three sequences are awaited in turn.
        /// </summary>
        private async Task RefreshPaymentDetails()
        {
            IObservable<MyPaymentMethods?> observable = CreateUserPaymentMethodObservables();
            observable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(userPaymentMethod => UserPaymentMethod = userPaymentMethod);

            IObservable<BaseBooking?> driverBookingDetailsObservable = CreateBookingDetailsObservable(BookingDetailsModel?.BookingCode);
            driverBookingDetailsObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(driverBookingDetails => BookingDetails = driverBookingDetails);

            IObservable<TransactionInvoices?> bookingInvoicesObservable = CreateBookingInvoicesObservable(BookingDetailsModel?.BookingCode);
            bookingInvoicesObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(bookingInvoices => InvoiceDetails = bookingInvoices);

            // Awaiting an observable waits for it to complete and throws if it completed without
            // any value.
            _ = await observable;
            _ = await driverBookingDetailsObservable;
            _ = await bookingInvoicesObservable;
        }

        /// <summary>
        /// Loads the whole page for the booking given in the navigation parameters. Later fetches
        /// are chained off earlier results: booking, then vehicle, then owner; booking, then
        /// invoices.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            string? bookingCode = default;

            // A non-blank "BookingCode" parameter wins; otherwise the code comes from a
            // "BookingDriver" parameter. If neither is present, the code stays null and is still
            // passed on.
            if (parameters.TryGetValue("BookingCode", out string parameterBookingCode) is true && !string.IsNullOrWhiteSpace(parameterBookingCode))
            {
                bookingCode = parameterBookingCode;
            }
            else if (parameters.TryGetValue("BookingDriver", out Observables.BookingDriver parameterBookingDriver) is true && parameterBookingDriver != default)
            {
                bookingCode = parameterBookingDriver.BookingCode;
            }

            IObservable<MyPaymentMethods?> userPaymentMethodObservable = CreateUserPaymentMethodObservables();
            userPaymentMethodObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(userPaymentMethod => UserPaymentMethod = userPaymentMethod);

            IObservable<BaseBooking?> driverBookingDetailsObservable = CreateBookingDetailsObservable(bookingCode);
            driverBookingDetailsObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(driverBookingDetails => BookingDetails = driverBookingDetails);

            // A null booking gives a null vehicle code; SelectMany still calls
            // CreateVehicleDetailsObservable with it.
            IObservable<string?> vehicleCodeObservable = driverBookingDetailsObservable.Select(driverBookingDetails => driverBookingDetails?.VehicleSummary.Code);
            IObservable<BrowseVehicleDetails?> vehicleDetailsObservable = vehicleCodeObservable.SelectMany(vehicleCode => CreateVehicleDetailsObservable(vehicleCode));
            vehicleDetailsObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(vehicleDetails => VehicleDetails = vehicleDetails);

            // Invoices are keyed by BookingCode for a normal booking and by ExtendedBookingCode
            // for an extension; any other booking type gives null.
            IObservable<string?> bookingCodeObservable = driverBookingDetailsObservable.Select(driverBookingDetails => (driverBookingDetails as BaseNormalBooking)?.BookingCode ?? (driverBookingDetails as BaseExtendedBooking)?.ExtendedBookingCode);
            IObservable<TransactionInvoices?> bookingInvoicesObservable = bookingCodeObservable.SelectMany(bookingCode => CreateBookingInvoicesObservable(bookingCode));
            bookingInvoicesObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(bookingInvoices => InvoiceDetails = bookingInvoices);

            // The owner profile is fetched only after vehicle details arrive, since the owner id
            // comes from them.
            IObservable<string?> vehicleOwnerIdObservable = vehicleDetailsObservable.Select(vehicleDetails => vehicleDetails?.OwnerId);
            IObservable<OwnerProfile?> ownerDataObservable = vehicleOwnerIdObservable.SelectMany(ownerId => CreateOwnerDataObservable(ownerId));
            ownerDataObservable.ObserveOn(RxApp.MainThreadScheduler).Subscribe(ownerProfile => OwnerData = ownerProfile);

            // The awaits run in order and each waits for its sequence to complete, so the method
            // finishes only after every load has ended.
            _ = await userPaymentMethodObservable;
            _ = await driverBookingDetailsObservable;
            _ = await vehicleDetailsObservable;
            _ = await bookingInvoicesObservable;
            _ = await ownerDataObservable;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only back navigation reloads payment data, for example after returning from the
            // payment methods page opened by Pay Now or Change Payment Method.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                await RefreshPaymentDetails();
            }
        }
    }
}

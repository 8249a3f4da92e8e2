/*
 * Shows the owner's confirmation screen after a booking request has been accepted. On first
 * navigation it takes the BookingOwner passed in, reloads that booking's details from
 * IBookingService by its code, and stores the wrapped result in SelectedBooking. It then fills the
 * two message texts from resource templates, choosing the template set by whether the loaded
 * booking has an expiry date. The home command records tab and index values in the shared
 * StateManager and then resets navigation to the owner home page.
 */
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Managers;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking
{
    public sealed class AcceptRequestSuccessfulPageViewModel : PageViewModel
    {
        private readonly IBookingService _bookingService;
        private BookingOwner _selectedBooking;
        private string _paymentMessage;
        private string _youHaveAcceptedText;

        public BookingOwner SelectedBooking
        {
            get => _selectedBooking;
            set => SetProperty(ref _selectedBooking, value);
        }
        public string PaymentMessage
        {
            get => _paymentMessage;
            set => SetProperty(ref _paymentMessage, value);
        }
        public string YouHaveAcceptedText
        {
            get => _youHaveAcceptedText;
            set => SetProperty(ref _youHaveAcceptedText, value);
        }
        public AcceptRequestSuccessfulPageViewModel(INavigationService navigationService,
                                                    IPageDialogService pageDialogService,
                                                    IBookingService bookingService)
                                                   : base(navigationService, pageDialogService)
        {
            _bookingService = bookingService;

        }


        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            // Only a fresh navigation loads data, so returning to this page from another one keeps
            // the texts already built.
            if (navigationMode == NavigationMode.New)
            {
                NavParams = parameters;
                // The "BookingOwner" parameter must be present; only its BookingCode is used, and
                // every other field comes from the reloaded details.
                var bookingGuid = NavParams.GetValue<BookingOwner>("BookingOwner").BookingCode;
                var result = await _bookingService.GetOwnerBookingDetails(bookingGuid);
                SelectedBooking = new BookingOwner(result.Data);

                // No expiry date selects the auto-payment wording, which names the driver and the
                // vehicle but shows no deadline.
                if (!result.Data.ExpiryDate.HasValue)
                {
                    YouHaveAcceptedText = string.Format(AppResource.AutoPaymentOwnerAccpted, SelectedBooking.DriverName);
                    PaymentMessage = string.Format(AppResource.AutoPaymentPickupArrange, SelectedBooking.DriverName, SelectedBooking.VehicleSummary.MakeAndModel);
                }
                else
                {
                    // The expiry is formatted as year/month/day and a 12-hour time with AM/PM,
                    // without leading zeros on month and day, and DateTimeHandler localizes it
                    // before it goes into the template.
                    YouHaveAcceptedText = string.Format(AppResource.OwnerAccpetanceMessage, SelectedBooking.DriverName, new DateTimeHandler(SelectedBooking.ExpiryDate.Value, "yyyy/M/d - hh:mm tt").Localized);
                    PaymentMessage = string.Format(AppResource.oncePaymentConfirmed, SelectedBooking.DriverName, SelectedBooking.VehicleSummary.MakeAndModel);
                }
            }
        }
        public DelegateCommand NavigateToHomePage => new DelegateCommand(async () =>
        {
            ShowLoading();
            // These indices are written to the shared StateManager before navigation starts.
            Singleton<StateManager>.Instance.SetItem("NavigationTabIndex", 0);
            Singleton<StateManager>.Instance.SetItem("SelectedIndex", 0);
            Singleton<StateManager>.Instance.SetItem("SelectedSubIndex", 1);
            // The leading "/" makes this an absolute Prism navigation, which replaces the whole
            // stack with a navigation page hosting the owner home.
            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
            HideLoading();
        });

    }
}

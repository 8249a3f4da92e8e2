/*
 * Command bodies for the ongoing-trip page. They cover phone calls to the owner or service center
 * and map launches for pickup and drop-off points. They also open image carousels of trip
 * inspections and navigate to pages for the owner, drop-off instructions, licensing, accidents,
 * trip extension and payment. Most pass the loaded TripDetails and VehicleDetails on as navigation
 * parameters. The payment and inspection areas are toggled so only one shows at a time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalberex.Modules.Vehicle.Models.Trips;
using Prism.Navigation;
using Xamarin.Essentials;

namespace Dalberex.Modules.Vehicle.ViewModels.DriverPages
{
    public sealed partial class OnGoingTripPageViewModel
    {
        public List<TripInspectionsStartTrip> TripCarInspectionsAtStart { get; private set; }

        public List<TripInspectionsStartTrip> TripCarInspectionsAtEnd { get; private set; }

        /// <summary>
        /// Set from navigation parameters in OnNavigatedTo and null until an accident code arrives;
        /// it decides which page the report-accident command opens.
        /// </summary>
        private string _accidentCode;

        private Task ExecuteCallOwnerCommand() => Dial(OwnerContact);

        private Task ExecuteCallServiceCenterContactCommand() => Dial(ServiceCenterContact);

        private Task ExecuteOpenPaymentAreaCommand()
        {
            // The two areas are exclusive: opening one hides the other.
            ShowPaymentArea = true;
            ShowInspectionArea = false;
            return Task.CompletedTask;
        }

        private Task ExecuteOpenInspectionAreaCommand()
        {
            ShowPaymentArea = false;
            ShowInspectionArea = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The invoice command reuses the payment-area toggle rather than opening a dialog.
        /// </summary>
        private Task ExecuteOpenInvoiceDialogCommand() => ExecuteOpenPaymentAreaCommand();

        private Task ExecuteOpenBrowseCarsCommand() => NavigationService.NavigateAsync($"Vehicle_{C.BROWSE_VEHICLE_LIST_KEY}");

        private Task ExecuteOpenOwnerProfileCommand() =>
            NavigationService.NavigateAsync($"Vehicle_{C.OWNER_PROFILE_KEY}", new NavigationParameters { { "OwnerId", VehicleDetails?.OwnerId } });

        private Task ExecuteOpenEndTripInstructionCommand() =>
            NavigationService.NavigateAsync(C.DRIVER_DROP_OFF_INSTRUCTIONS_KEY, new NavigationParameters { { "TripDetails", TripDetails } });

        /// <summary>
        /// Only the exact string "DropOff" picks the drop-off point; any other value, null
        /// included, opens the pickup point.
        /// </summary>
        private Task ExecuteOpenGoogleMapsCommand(string target) =>
            OpenMap(target == "DropOff" ? DropOffLocationCoordinates : PickupLocationCoordinates);

        private Task ExecuteOpenPickupDeliveryLocationCommand() => OpenMap(PickupLocationCoordinates);

        private Task ExecuteOpenDropOffDeliveryLocationCommand() => OpenMap(DropOffLocationCoordinates);

        private Task ExecuteInteriorTripInspectionsCommand() => OpenImages(InteriorTripInspections);

        private Task ExecuteExteriorTripInspectionsCommand() => OpenImages(ExteriorTripInspections);

        private Task ExecuteAlredorCommand() =>
            NavigationService.NavigateAsync($"Vehicle_{C.ALREDOR_AND_CAR_LICENSE_PAGE_KEY}", new NavigationParameters
            {
                { "TripDetails", TripDetails },
                { "VehicleDetails", VehicleDetails }
            });

        private Task ExecuteShowDescriptionCommand(string description) =>
            _pageDialogService.DisplayAlertAsync(null, description, Core.FE.XAM.Resources.AppResource.ok);

        private Task ExecuteContactSupportCommand() => NavigationService.NavigateAsync("Identity_ContactLinks");

        /// <summary>
        /// Without an accident code the report flow starts; with one, the reviewing page opens, and
        /// the code is passed along either way.
        /// </summary>
        private Task ExecuteReportAccidentCommand() =>
            NavigationService.NavigateAsync(_accidentCode is null ? $"Accident_{C.DRIVER_REPORT_CAR_ACCIDENT_KEY}" : $"Vehicle_{C.DRIVER_REVIEWING_REPORT_PAGE_KEY}", new NavigationParameters
            {
                { "TripDetails", TripDetails },
                { "VehicleDetails", VehicleDetails },
                { "AccidentCode", _accidentCode }
            });

        private Task ExecuteExtendTripCommandCommand() =>
            NavigationService.NavigateAsync($"Booking_{C.BOOKING_AVAILABILITY_KEY}", new NavigationParameters
            {
                { "VehicleDetails", VehicleDetails },
                { "TripToBeModified", TripDetails }
            });

        private Task ExecutePayNowCommand() =>
            NavigationService.NavigateAsync("Dalberex_ManagePaymentMethods", new NavigationParameters
            {
                { "BookingCode", BookingDetails?.BookingCode },
                { "PaymentMethod", BookingDetails?.PaymentMethod }
            });

        /// <summary>
        /// Blank or missing numbers do nothing; otherwise the platform launcher opens a tel: URI
        /// with the number exactly as stored.
        /// </summary>
        private static Task Dial(string number) => string.IsNullOrWhiteSpace(number) ? Task.CompletedTask : Launcher.OpenAsync($"tel:{number}");

        /// <summary>
        /// Invariant formatting keeps a dot as the decimal separator, so 24.5 and 46.25 give
        /// "geo:24.5,46.25" even under a culture that writes decimals with commas. Without it, the
        /// comma between the coordinates would become ambiguous. A null location does nothing.
        /// </summary>
        private static Task OpenMap(Location location) =>
            location == null ? Task.CompletedTask : Launcher.OpenAsync(System.FormattableString.Invariant($"geo:{location.Latitude},{location.Longitude}"));

        /// <summary>
        /// Inspections without an image are dropped and the carousel starts at the first remaining
        /// one; a null inspection list is passed on as null.
        /// </summary>
        private Task OpenImages(IEnumerable<TripInspectionsStartTrip> inspections) =>
            NavigationService.NavigateAsync("Dalberex_CarouselImagePreview", new NavigationParameters
            {
                { "Images", inspections?.Select(inspection => inspection.Image).Where(image => image != null).ToList() },
                { "SelectedImageIndex", 0 }
            });
    }
}

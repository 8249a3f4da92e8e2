/*
 * Handles the commands of a driver's trip details page. Most handlers navigate to another page,
 * passing the trip or vehicle already held by the rest of this partial class (TripDetails,
 * VehicleDetails, InvoiceLines and the selected inspection indexes). Others open the phone dialer
 * or a maps app through Xamarin.Essentials or a platform URI. Trip cancellation asks for
 * confirmation before calling the trip service. Pickup is refused until the trip start is within
 * the configured number of hours; once allowed, the trip and vehicle are stored in the
 * StateManager singleton before navigating.
 */
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Extensions;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Profile;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using System;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripDetailsPageViewModel : ReactivePageViewModel
    {
        #region -- Private helpers --
        /// <summary>
        /// Builds a read-only preview with editing and deleting off and downloading on. It carries
        /// the URL and an image source from ImageManager, with no stream.
        /// </summary>
        private static ImagePreview GetImagePreviewFromImage(Core.FE.XAM.Models.Image image)
        {
            return new ImagePreview
            {
                Url = image.Url,
                Stream = null,
                Image = ImageManager.GetImageSource(image),
                EnableEdit = false,
                CanDelete = false,
                EnableDownload = true
            };
        }
        #endregion

        #region -- Overrides --

        /// <summary>
        /// Sends the tapped carousel image to the preview page under the "ProfileImage" key.
        /// </summary>
        private async void OnSelectedCarouselImage(object sender, ImageSource e)
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters
            {
                {"ProfileImage", e}
            });
        }




        #endregion

        #region -- Commands --

        private async Task ExecuteOpenVehicleDetailsCommand()
        {
            // The null-conditional read means a null VehicleCode is passed when VehicleDetails is
            // not set.
            await NavigationService.NavigateAsync("Vehicle_BrowseVehicleDetails",
                new NavigationParameters
                {
                    {"VehicleCode", VehicleDetails?.VehicleCode}
                });
        }

        private async Task ExecuteContactUsCommand()
        {
            await NavigationService.NavigateAsync("Identity_ContactLinks");
        }

        private async Task ExecuteGoToOwnerProfileCommand()
        {
            // OwnerId is read without a null check, so VehicleDetails must be loaded before this
            // runs.
            await NavigationService.NavigateAsync("Vehicle_OwnerProfile", new NavigationParameters
            {
                { "OwnerId", VehicleDetails.OwnerId}
            });
        }

        private async Task ExecuteCallOwnerCommand()
        {
            // With no TripDetails the URI is just "tel:" and carries no number.
            var phoneDialer = $"tel:{TripDetails?.OwnerPhoneNumber}";
            await Launcher.OpenAsync(new Uri(phoneDialer));
        }

        private async Task ExecuteCancelTripCommand()
        {
            // With no trip loaded, nothing happens, not even going back.
            if (TripDetails is null)
                return;

            // ExceedAllowedCancellationHours picks which confirmation text is shown.
            var messageForCancellation = TripDetails.ExceedAllowedCancellationHours
                ? AppResource.cancellationTripWithin24Hours
                : AppResource.cancelTripDriver;

            // Confirm returns true and cancels the trip. Back returns false and skips the
            // cancellation.
            if (await _pageDialogService.DisplayAlertAsync(null, messageForCancellation, AppResource.confirm, AppResource.back))
            {
                await _tripService.CancelTrip(TripDetails.TripCode);
                // The card refund notice shows only when every invoice line was paid by credit or
                // debit card. All() is true on an empty sequence, so it also shows when there are
                // no invoice lines.
                if (InvoiceLines.All(invoiceDetail => invoiceDetail.PaymentMethod is PaymentMethods.CreditCard or PaymentMethods.DebitCard))
                    await _pageDialogService.DisplayAlertAsync(null, AppResource.creditCardCancellationFiveDays, Core.FE.XAM.Resources.AppResource.ok);
            }

            // Runs whether or not the user confirmed, so the page closes either way.
            await NavigationService.GoBackAsync();
        }
        private async Task ExecutePickUpTripCommand()
        {
            var durationToBlockPickUpBeforeStartTimeInHours =
                _configurationsManager.Configurations.Vehicle.DurationToBlockPickUpBeforeStartTimeInHours;

            // Parses TripFrom from the API date-time format. Localized supplies the display text
            // used in the alert.
            var DateTimeHandler = new DateTimeHandler(TripDetails.TripFrom, DateFormat.ApiDateTimeFormat, DateFormat.DateTimeFormat);

            var currentDateTime = DateTimeHandler.Date;

            // Blocks pickup while the start is further away than the threshold. With a threshold
            // of 24, a start 30 hours ahead gives 30 > 24 and shows the alert. A start 10 hours
            // ahead, or one already past (negative hours), proceeds.
            if ((currentDateTime - DateTime.Now).TotalHours > durationToBlockPickUpBeforeStartTimeInHours)
            {
                await _pageDialogService.DisplayAlertAsync(AppResource.cantStartNowTitle,
                    string.Format(AppResource.cantStartNowMessage, durationToBlockPickUpBeforeStartTimeInHours, DateTimeHandler.Localized), Core.FE.XAM.Resources.AppResource.ok);
                return;
            }

            // The trip and vehicle are kept in the shared StateManager under these keys and are
            // also passed as navigation parameters.
            Singleton<StateManager>.Instance.SetItem("BrowseVehicleDetails", VehicleDetails);
            Singleton<StateManager>.Instance.SetItem("DriverTripDetails", TripDetails);

            await NavigationService.NavigateAsync("PickupInstructionsPage", new NavigationParameters
            {
                { nameof(TripDetails), TripDetails },
                { nameof(VehicleDetails), VehicleDetails },
            });
        }
        /// <summary>
        /// Used by the four inspection handlers. The key nameof(ImagePreview) is the same
        /// "ImagePreview" key that ExecuteViewItemsDetailsCommand writes literally.
        /// </summary>
        private async Task NavigateToImagePreview(ImagePreview imagePreview)
        {
            await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                new NavigationParameters
                {
                    { nameof(ImagePreview), imagePreview }
                });
        }



        /// <summary>
        /// The four inspection handlers differ only in which collection and selected index they
        /// read. The index must be within the collection, or the indexer throws.
        /// </summary>
        private async Task ExecuteTripInteriorInspectionsAtStartCommand()
        {
            var image = InteriorTripInspectionsAtStart[InteriorInspectionAtStartIndex].Image;
            var imagePreview = GetImagePreviewFromImage(image);

            await NavigateToImagePreview(imagePreview);
        }

        private async Task ExecuteTripExteriorInspectionsAtStartCommand()
        {
            var image = ExteriorTripInspectionsAtStart[ExteriorInspectionAtStartIndex].Image;
            var imagePreview = GetImagePreviewFromImage(image);

            await NavigateToImagePreview(imagePreview);
        }

        private async Task ExecuteTripInteriorInspectionsAtCompleteCommand()
        {
            var image = InteriorTripInspectionsAtComplete[InteriorInspectionAtCompleteIndex].Image;
            var imagePreview = GetImagePreviewFromImage(image);

            await NavigateToImagePreview(imagePreview);
        }

        private async Task ExecuteTripExteriorInspectionsAtCompleteCommand()
        {
            var image = ExteriorTripInspectionsAtComplete[ExteriorInspectionAtCompleteIndex].Image;
            var imagePreview = GetImagePreviewFromImage(image);

            await NavigateToImagePreview(imagePreview);
        }

        private async Task ExecuteAlredorCommand()
        {
            // Passes both the trip and the vehicle under string keys to the report and license
            // page.
            await NavigationService.NavigateAsync("Vehicle_AlredorReportAndCarLicense",
                new NavigationParameters
                {
                    {"TripDetails", TripDetails},
                    {"VehicleDetails", VehicleDetails},
                });
        }

        private async Task ExecuteOpenPickupDeliveryLocationCommand()
        {
            var options = new MapLaunchOptions
            {
                Name = AppResource.pickup
            };
            // Any failure to open the map is caught and ignored, so the user gets no message.
            try
            {
                await Map.OpenAsync(PickupLocationCoordinates, options);
            }
            catch (Exception)
            {

            }
        }

        private async Task ExecuteOpenDropOffDeliveryLocationCommand()
        {
            var options = new MapLaunchOptions
            {
                Name = AppResource.pickup
            };
            // As with the pickup handler, failures opening the map are swallowed.
            try
            {
                await Map.OpenAsync(DropOffLocationCoordinates, options);
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Buttons

        private async Task ExecuteViewItemsDetailsCommand(ImageSource imageToBeOpened)
        {
            // Unlike GetImagePreviewFromImage, this preview has no URL and has downloading
            // disabled.
            var imagePreview = new ImagePreview
            {
                Image = imageToBeOpened,
                Stream = null,
                EnableEdit = false,
                CanDelete = false,
                EnableDownload = false
            };
            await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters
                {
                    { "ImagePreview", imagePreview }
                }
            );
        }
        private async Task ExecuteContactSupportCommand()
        {
            // Dials the support number from the Identity configuration rather than a number on the
            // trip.
            var phoneDialer = $"tel:{_configurationsManager.Configurations.Identity.ContactUsPhoneNumber}";
            await Launcher.OpenAsync(new Uri(phoneDialer));
        }
        private async Task ExecuteOpenGoogleMapsCommand(string address)
        {
            // Only iOS and Android are handled; on any other platform nothing opens. The address
            // is URL-encoded so spaces and symbols survive in the query.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    // Apple Maps searches for the q parameter.
                    await Launcher.OpenAsync(new Uri("http://maps.apple.com/?q=" + WebUtility.UrlEncode(address)));
                    break;
                case Device.Android:
                    // A geo URI at 0,0 with a q query lets the Android map handler search for the
                    // address instead of a fixed point.
                    await Launcher.OpenAsync(new Uri("geo:0,0?q=" + WebUtility.UrlEncode(address)));
                    break;
            }
        }
        #endregion
    }
}

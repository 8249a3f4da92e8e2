/*
 * Opens the vehicle's address in the device's maps app from the owner's trip details. It does this
 * only while the trip is Incoming or Pending and the address has text. The address is URL-encoded
 * into a platform-specific URI and passed to Launcher.
 */
using Dalberex.Modules.Vehicle.Enums;
using System;
using System.Net;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Constants;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands.OwnerTripDetails
{
    internal sealed class OpenGoogleMapCommandHandler : BaseCommandHandler<OwnerTripDetailsPageViewModel>
    {
        public OpenGoogleMapCommandHandler(OwnerTripDetailsPageViewModel context)
            : base(nameof(Vehicle), nameof(OpenGoogleMapCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // For any other trip status the handler does nothing.
            if (Context.OwnerTripDetails.TripStatus is (int)BookingStatus.Incoming or (int)BookingStatus.Pending)
            {
                if (!string.IsNullOrWhiteSpace(Context.VehicleDetails.Address.Details))
                {
                    // WebUtility.UrlEncode turns spaces into '+', so "12 Main St" is sent as
                    // q=12+Main+St.
                    var address = Context.VehicleDetails.Address.Details;
                    // Only iOS and Android are handled; on any other RuntimePlatform no launcher
                    // call is made.
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                        {
                            await Launcher.OpenAsync(new Uri($"http://maps.apple.com/?q={WebUtility.UrlEncode(address)}"));
                            break;
                        }

                        case Device.Android:
                        {
                            // On Android the address goes as the q query of a geo: URI, which the
                            // system resolves to a maps app.
                            await Launcher.OpenAsync(new Uri($"geo:0,0?q={WebUtility.UrlEncode(address)}"));
                            break;
                        }
                    }
                }
            }
        }
    }
}

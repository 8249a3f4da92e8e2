/*
 * Fills the address field from the device's current position. After checking the location
 * permission and that GPS is available and enabled, it reads a position and reverse-geocodes it.
 * The first result is written as a one-line address, and address validation runs. Each failure
 * ends early with either an alert or a message in the address field. The finally block hides the
 * loading indicator on every exit, including early returns and exceptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Utilities.Abstractions.Models;
using Dalberex.Modules.Vehicle.Resources;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal class SelectedLocationCommandHandler : BaseCommandHandler<ChooseCarLocationViewModel>
    {
        public SelectedLocationCommandHandler(ChooseCarLocationViewModel context) : base(nameof(Vehicle),
            nameof(SelectedLocationCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            try
            {
                // Without the permission the handler returns with no alert.
                var isLocationPermissionGranted = await Context.PermissionHandler.CheckPermission(Permission.Location);

                if (!isLocationPermissionGranted) return;

                var locator = CrossGeolocator.Current;

                // Get The GPS Status
                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    await Context.PageDialogService.DisplayAlertAsync(null, AppResource.pleaseEnableGpsLocation,
                        Core.FE.XAM.Resources.AppResource.ok);
                    return;
                }

                // ShowLoading is called again, this time with a message for the GPS wait.
                Context.ShowLoading(AppResource.acquiringGpsLocation);

                // The arguments are a 30 second timeout, no cancellation token and true for
                // including the heading.
                var positionResponse = await locator.GetPositionAsync(TimeSpan.FromSeconds(30), null, true);

                var currentLocation = positionResponse;

                if (currentLocation == null)
                {
                    await Context.PageDialogService.DisplayAlertAsync(null, AppResource.unableToGetAddress,
                        Core.FE.XAM.Resources.AppResource.ok);
                    return;
                }

                    var mapKeyResponse = await locator.GetAddressesForPositionAsync(currentLocation,
                        "<MAPS_API_KEY>");

                    var addresses = mapKeyResponse;

                    // When no address is found, a message is put into the address field itself
                    // rather than shown as an alert, and address validation does not run.
                    if (addresses == null || addresses.Count() == 0)
                    {
                        Context.Address.Value = AppResource.unableToFindAddress;
                        return;
                    }

                    var address = addresses.FirstOrDefault();
                    // Formatted as Thoroughfare and Locality, then SubAdminArea (or SubLocality
                    // when SubAdminArea is null), then CountryCode, followed by a full stop.
                    Context.Address.Value = $"{address.Thoroughfare} {address.Locality}, {address.SubAdminArea ?? address.SubLocality}, {address.CountryCode}.";
                    Context.ValidateAddressCommand?.Execute();

                locator = null;
            }
            catch (Exception ex)
            {
                // Any exception from the permission check, positioning, geocoding or the earlier
                // dialogs ends here with the same alert used for a missing position.
                await Context.PageDialogService.DisplayAlertAsync(null, AppResource.unableToGetAddress,
                    Core.FE.XAM.Resources.AppResource.ok);
            }
            finally
            {
                Context.HideLoading();
            }
        }
    }
}

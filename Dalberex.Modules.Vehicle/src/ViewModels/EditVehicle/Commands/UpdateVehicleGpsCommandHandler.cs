/*
 * Saves the chosen location into each vehicle in Context.GpsVehicles, with one EditVehicle call
 * per vehicle, in order. Validation needs a valid address and a selected location with a nonzero
 * latitude. If every save succeeds, a success alert shows and the page goes back.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Models.EditVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;

namespace Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands
{
    internal class UpdateVehicleGpsCommandHandler : BaseCommandHandler<ChooseCarLocationViewModel>
    {
        public UpdateVehicleGpsCommandHandler(ChooseCarLocationViewModel context) : base(
            "Vehicle",
            nameof(UpdateVehicleGpsCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // The finally block hides the loading indicator, so it also goes away on the early
            // return and on exceptions.
            Context.ShowLoading();
            try
            {
            foreach (var gpsVehicle in Context.GpsVehicles)
            {
                gpsVehicle.Address.Gps = new Gps
                {
                    Latitude = Context.SelectedLocation.GpsArea.Center.Lat,
                    Longitude = Context.SelectedLocation.GpsArea.Center.Lon
                };
                // I am Using selected location gps 
                gpsVehicle.Address.GpsArea.Center = new Position
                {
                    Lat = Context.SelectedLocation.GpsArea.Center.Lat,
                    Lon = Context.SelectedLocation.GpsArea.Center.Lon
                };
                gpsVehicle.Address.CountrySubdivision = Context.CountrySubdivision;
                gpsVehicle.Address.MunicipalitySubdivision = Context.MunicipalitySubdivision;
                gpsVehicle.Address.Details = Context.Address.Value;
                // Every vehicle gets the literal country code "EG", whatever location was chosen.
                gpsVehicle.Address.CountryCode = "EG";
                var editVehicle = new Models.EditVehicle.EditVehicle(gpsVehicle);
                var response = await Context.VehicleService.EditVehicle(editVehicle);
                // A null response, a nonzero SuccessCode or a false Data value stops here;
                // vehicles already saved stay saved, and there is no alert or navigation.
                if (response == null || response.SuccessCode != 0 || !response.Data)
                {
                    return;
                }
            }

            await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle,
                AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
            await Context.NavigationService.GoBackAsync();
            }
            finally
            {
                Context.HideLoading();
            }
        }

        protected override bool DoValidate()
        {
            var result = Context.Address.Validate();
            // Example: a valid address with a latitude of 0 or null, or with no selected location,
            // falls through to the reset below.
            if (result && Context.SelectedLocation != null && Context.SelectedLocation.GpsArea != null &&
                Context.SelectedLocation.GpsArea.Center != null &&
                (Context.SelectedLocation.GpsArea.Center.Lat != null &&
                 Context.SelectedLocation.GpsArea.Center.Lat != 0)) return result;
            // Clears the typed address even when only the location was missing, then reruns
            // address validation on the empty value.
            Context.Address.Value = string.Empty;
            Context.ValidateAddressCommand.Execute();
            return false;
        }
    }
}

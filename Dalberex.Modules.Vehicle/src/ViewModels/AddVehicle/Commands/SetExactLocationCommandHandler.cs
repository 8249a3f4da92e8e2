/*
 * Turns the area picked on the map page into an AddressDetail and returns it to the previous page,
 * but only when it lies in the default country. The detail is copied field by field from the view
 * model's GpsArea; the map span only has to be non-null. An alert is shown and no navigation
 * happens in three cases: the subdivision differs from the default country's name after
 * lowercasing, the country subdivision is blank, or the municipality subdivision is blank.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Resources;
using Xamarin.Forms.Maps;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    public sealed class SetExactLocationCommandHandler
        : BaseCommandHandler<CarLocationPageViewModel, MapSpan>
    {
        public SetExactLocationCommandHandler(CarLocationPageViewModel context) : base(nameof(Vehicle),
            nameof(SetExactLocationCommandHandler), context)
        {
        }

        protected override async Task DoHandle(MapSpan mapSpan)
        {
            // A null span ends the handler with no alert.
            if (mapSpan is null) return;

            var selectedLocationDetail = new AddressDetail
            {
                CountrySubdivision = Context.GpsArea.CountrySubdivision,
                Position = Context.GpsArea.Center,
                MunicipalitySubdivision = Context.GpsArea.MunicipalitySubdivision,
                CountryCode = Context.GpsArea.CountryCode,
                CountryCodeIso3 = Context.GpsArea.CountryCodeIso3,
                PoliticalAdministrative = Context.GpsArea.PoliticalAdministrative,
                PoliticalAdministrative2 = Context.GpsArea.PoliticalAdministrative2,
                City = Context.GpsArea.City,
                Name = Context.GpsArea.Name,
                Detail = Context.GpsArea.Detail,
                AddrDetail = Context.GpsArea.AddressDetail
            };

            if (selectedLocationDetail is null) return;

            // A non-blank CountrySubdivision is compared with the default country's Name after
            // both are lowercased. A missing DefaultCountry or Name compares as null, so it also
            // gives the unsupported-country alert.
            if (!string.IsNullOrWhiteSpace(selectedLocationDetail.CountrySubdivision))
            {
                if (selectedLocationDetail.CountrySubdivision.ToLower() != Context.DefaultCountry?.Name?.ToLower())
                {
                    await PageDialogService.DisplayAlertAsync(null, AppResource.unsupportedCountry,
                        Core.FE.XAM.Resources.AppResource.ok);
                    return;
                }
            }
            
            // If either subdivision is blank, the user is asked to choose another area.
            if (string.IsNullOrWhiteSpace(selectedLocationDetail.CountrySubdivision)
                || string.IsNullOrWhiteSpace(selectedLocationDetail.MunicipalitySubdivision))
            {
                await PageDialogService.DisplayAlertAsync(null, AppResource.pleaseChooseDifferentArea,
                    Core.FE.XAM.Resources.AppResource.ok);
                return;
            }

            if (selectedLocationDetail.CountrySubdivision?.ToLower() != Context.DefaultCountry?.Name?.ToLower())
            {
                await PageDialogService.DisplayAlertAsync(null, AppResource.unsupportedCountry,
                    Core.FE.XAM.Resources.AppResource.ok);
                return;
            }

            // The whole detail is returned under the Address key. This is the only path in the
            // handler that navigates.
            await NavigationService.GoBackAsync(new Prism.Navigation.NavigationParameters
            {
                {"Address", selectedLocationDetail}
            });
        }
    }
}

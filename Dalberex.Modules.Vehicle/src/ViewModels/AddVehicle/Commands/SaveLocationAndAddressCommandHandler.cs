/*
 * Handles confirming a car location and a validation-only area selection.
 * SaveLocationAndAddressCommandHandler accepts the choice when the address validates, the selected
 * location has a non-null, nonzero center latitude, and the city and area validate. It then goes
 * back with the location, city and area as parameters. When the address check fails, it empties
 * the address and runs the address validation command again.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Validations.Rules;
using Dalberex.Modules.Vehicle.Models.Address;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal class SaveLocationAndAddressCommandHandler : BaseCommandHandler<ChooseCarLocationViewModel>
    {
        public SaveLocationAndAddressCommandHandler(ChooseCarLocationViewModel context) : base(nameof(Vehicle),
            nameof(SaveLocationAndAddressCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            await NavigationService.GoBackAsync(new NavigationParameters
            {
                {"SelectedLocation", Context.SelectedLocation},
                {"SelectedCity", Context.SelectedCityArea},
                {"SelectedArea", Context.SelectedArea}
            });

            Context.HideLoading();
        }

        protected override bool DoValidate()
        {
            // The property pattern requires SelectedLocation, its GpsArea and its Center to be
            // non-null, and Lat to be neither null nor 0. A location at latitude 0 therefore
            // counts as unconfirmed.
            var isAddressConfirmed = Context.Address.Validate() &&
                                     Context.SelectedLocation is
                                     {
                                         GpsArea:
                                         {
                                             Center:
                                             {
                                                 Lat: not null and not 0
                                             }
                                         }
                                     };

            var isCityValid = Context.SelectedCityValue.Validate();
            var isAreaValid = Context.SelectedAreaValue.Validate();

            // The value is cleared first, so ValidateAddressCommand runs against an empty address.
            if (!isAddressConfirmed)
            {
                Context.Address.Value = string.Empty;
                Context.ValidateAddressCommand.Execute();
            }

            // The single & still evaluates the city and area results when the address check has
            // failed.
            return isAddressConfirmed & isCityValid & isAreaValid;
        }
    }

    public class SelectedAreaCommandHandler : BaseCommandHandler<ChooseCarLocationViewModel>
    {
        public SelectedAreaCommandHandler(ChooseCarLocationViewModel context) : base(nameof(Vehicle),
            nameof(SelectedAreaCommandHandler), context)
        {
        }

        /// <summary>
        /// DoHandle does nothing. The handler's use lies in DoValidate, which needs a valid area
        /// value, a loaded Areas list and a selected area.
        /// </summary>
        protected override Task DoHandle()
        {
            return Task.FromResult(0);
        }

        protected override bool DoValidate()
        {
            return Context.SelectedAreaValue.Validate()
                   && Context.Areas is not null
                   && Context.SelectedArea is not null;
        }
    }
}

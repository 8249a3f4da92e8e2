/*
 * Copies the vehicle info page's selections into the AddVehicle model, stores that model in shared
 * state under "AddVehicle" and opens the expected revenue page with no navigation parameters.
 * DoValidate checks the text fields and that a make, model, odometer range, year and transmission
 * were chosen.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.AddVehicle;

// ReSharper disable once CheckNamespace
namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class OpenExpectedRevenueCommandHandler : BaseCommandHandler<AddVehicleInfoPageViewModel>
    {
        public OpenExpectedRevenueCommandHandler(AddVehicleInfoPageViewModel context) : base("Vehicle",
            "OpenExpectedRevenueCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.AddVehicle.Address.CountrySubdivision = Context.CountrySubdivision;
            Context.AddVehicle.Address.MunicipalitySubdivision = Context.MunicipalitySubdivision;
            // int.Parse throws on text that is not an integer. The year name is parsed the same
            // way, so "2019" becomes 2019.
            Context.AddVehicle.Cc = int.Parse(Context.Cc.Value);
            Context.AddVehicle.MakeCode = Context.SelectedMake!.MakeCode;
            Context.AddVehicle.ModelCode = Context.SelectedModel!.ModelCode;
            Context.AddVehicle.ManufactureYear = int.Parse(Context.SelectedYear!.Name);
            Context.AddVehicle.OdometerRangeCode = Context.SelectedRange!.OdometerRangeCode;
            // The transmission type is stored as the selected list index itself.
            Context.AddVehicle.TransmissionType = Context.SelectedTransmissionTypeIndex;

            // The model reaches the next page only through this StateManager entry.
            Singleton<StateManager>.Instance.SetItem("AddVehicle", Context.AddVehicle);

            await Context.NavigationService.NavigateAsync("Vehicle_AddVehicleExpectedRevenue");
        }

        protected override bool DoValidate()
        {
            bool carMakeIsValid = Context.SelectedMakeName.Validate();
            bool carModelIsValid = Context.SelectedModelName.Validate();
            bool odometerRangeIsValid = Context.SelectedRangeValue.Validate();
            bool manufactureYearIsValid = Context.SelectedYearValue.Validate();
            bool transmissionTypeIsValid = Context.SelectedTransmissionName.Validate();

            // The five Validate calls above always run. Cc.Validate runs first here, and the chain
            // stops at the first false. The null checks cover the ! dereferences in DoHandle.
            return Context.Cc.Validate() &&
                   carMakeIsValid && carModelIsValid &&
                   Context.SelectedMake is not null && Context.SelectedModel is not null &&
                   Context.SelectedRange is not null && odometerRangeIsValid &&
                   Context.SelectedTransmissionTypeIndex > -1 &&
                   manufactureYearIsValid && !string.IsNullOrEmpty(Context.SelectedYear?.Name) &&
                   transmissionTypeIsValid;
        }
    }
}

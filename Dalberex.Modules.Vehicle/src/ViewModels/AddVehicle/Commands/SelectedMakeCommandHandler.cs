/*
 * When a make is chosen, loads that make's models and clears the model and year selections, both
 * of which depend on the make.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Models.Specs;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class SelectedMakeCommandHandler : BaseCommandHandler<AddVehicleInfoPageViewModel>
    {
        public SelectedMakeCommandHandler(AddVehicleInfoPageViewModel context) : base(nameof(Vehicle),
            nameof(SelectedMakeCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // Choosing a make sets CarNotListed back to false.
            Context.CarNotListed = false;
            var vehicleModelsResponse =
                await Context.VehicleService.GetVehicleModels(Context.SelectedMake.MakeCode, getAllModels: null);
            // The response holds model groups by make. The group whose MakeCode matches the
            // selected make supplies Models. When no group matches, Models becomes null.
            Context.Models = vehicleModelsResponse.Data.FirstOrDefault(m => m.MakeCode == Context.SelectedMake?.MakeCode)?.Models;
            Context.SelectedModel = null;
            Context.SelectedModelName.Value = null;
            Context.SelectedYear = null;
            Context.SelectedYearValue.Value = null;
        }

        protected override bool DoValidate()
        {
            // A make restored from the draft keeps the model and year restored after it.
            if (!Context.IsRestoringMake && Context.Makes is not null && Context.Makes.Count > 0 && Context.SelectedMakeName.Validate())
            {
                // Even with a valid name, the check fails when SelectedMake is null or its
                // MakeCode is blank.
                return !string.IsNullOrWhiteSpace(Context.SelectedMake?.MakeCode);
            }

            return false;
        }
    }
}

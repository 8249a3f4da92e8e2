/*
 * Country selection involves only validation: DoHandle completes at once. DoValidate passes only
 * when both DefaultCountry and SelectedCountry are set.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class SelectedCountryCommandHandler : BaseCommandHandler<ChooseCarLocationViewModel>
    {
        public SelectedCountryCommandHandler(ChooseCarLocationViewModel context) : base(nameof(Vehicle),
            nameof(SelectedCountryCommandHandler), context)
        {
        }

        protected override Task DoHandle()
        {
            return Task.CompletedTask;
        }

        protected override bool DoValidate()
        {
            return Context.DefaultCountry is not null && Context.SelectedCountry is not null;
        }
    }
}

/*
 * Leaves the auto care inspection page by navigating back; nothing is saved before leaving.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.Commands
{
    public class SkipAutoCareInspectionCommandHandler : BaseCommandHandler<AutoCareInspectionPageViewModel>
    {
        public SkipAutoCareInspectionCommandHandler(
            AutoCareInspectionPageViewModel context)
            : base("Vehicle", nameof(SkipAutoCareInspectionCommandHandler), context)
        {

        }

        protected override async Task DoHandle()
        {

            await Context.NavigationService.GoBackAsync();
        }
    }
}

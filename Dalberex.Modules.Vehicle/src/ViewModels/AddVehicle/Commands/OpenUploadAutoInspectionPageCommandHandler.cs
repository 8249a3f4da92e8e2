/*
 * Opens the auto care inspection page for the vehicle from the submission success page and shows
 * the loading indicator while navigation runs. Unlike the other handlers, it takes its module and
 * command names from the caller.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Prism.Navigation;

// ReSharper disable once CheckNamespace
namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class OpenUploadAutoInspectionPageCommandHandler :
        BaseCommandHandler<AddVehicleSubmissionSuccessfulPageViewModel>
    {
        public OpenUploadAutoInspectionPageCommandHandler(string moduleName, string commandName,
            AddVehicleSubmissionSuccessfulPageViewModel context) :
            base(moduleName, commandName, context)
        {
        }

        /// <inheritdoc />
        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            await NavigationService.NavigateAsync("Vehicle_AutoCareInspection",
                new NavigationParameters
                {
                    { "Vehicle", Context.Vehicle }
                });

            Context.HideLoading();
        }
    }
}

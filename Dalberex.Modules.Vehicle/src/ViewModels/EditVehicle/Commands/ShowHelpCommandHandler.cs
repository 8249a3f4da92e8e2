/*
 * Shows a help alert for one section of the vehicle edit menu, chosen once at construction by an
 * EditVehiclePageHelp value, with a title and text from the module resources and the shared OK
 * button.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Resources;

namespace Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands
{
    internal class ShowHelpCommandHandler : BaseCommandHandler<EditMyVehicleMenuPageViewModel>
    {
        /// <summary>
        /// Fixed per instance, so each help section needs its own handler.
        /// </summary>
        private readonly EditVehiclePageHelp _help;

        public ShowHelpCommandHandler(EditMyVehicleMenuPageViewModel context, EditVehiclePageHelp help) : base(
            "Vehicle",
            nameof(ShowHelpCommandHandler), context)
        {
            _help = help;
        }

        protected override async Task DoHandle()
        {
            // Turns off Context.CanExecute while the alert is awaited and turns it back on after
            // the alert is dismissed.
            Context.CanExecute = false;
            switch (_help)
            {
                case EditVehiclePageHelp.Pricing:
                    await PageDialogService.DisplayAlertAsync(AppResource.pricing, AppResource.pricingAlertHelp,
                        Core.FE.XAM.Resources.AppResource.ok);
                    break;

                case EditVehiclePageHelp.Preferences:
                    await PageDialogService.DisplayAlertAsync(AppResource.rentalPreferencesTitle,
                        AppResource.rentalPrefrencesAlertHelp, Core.FE.XAM.Resources.AppResource.ok);
                    break;

                case EditVehiclePageHelp.Availability:
                    await PageDialogService.DisplayAlertAsync(AppResource.availability1,
                        AppResource.availabilityAlertHelp, Core.FE.XAM.Resources.AppResource.ok);
                    break;

                // Only Pricing, Preferences and Availability have help text, and any other value
                // throws.
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Context.CanExecute = true;
        }
    }
}

/*
 * Closes a numeric prompt popup, first passing the entered number to the popup's PromptAction when
 * one is set.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.Commands
{
    internal sealed class PromptCommandHandler : BaseCommandHandler<PromptPopupViewModel>
    {
        internal PromptCommandHandler(PromptPopupViewModel context) : base("Vehicle", nameof(PromptCommandHandler), context) { }

        protected override async Task DoHandle()
        {
            if (Context.PromptAction is not null)
            {
                // Text that fails to parse becomes null rather than zero; for example, "12.5"
                // gives 12.5 and "" gives null. Parsing uses the current culture.
                double? promptValue = double.TryParse(Context.NumberValidatableObject.Value, out double value) ? value : null;

                Context.PromptAction(promptValue);
            }

            await Context.NavigationService.GoBackAsync();
        }

        protected override bool DoValidate()
        {
            return Context.NumberValidatableObject.Validate();
        }

    }
}

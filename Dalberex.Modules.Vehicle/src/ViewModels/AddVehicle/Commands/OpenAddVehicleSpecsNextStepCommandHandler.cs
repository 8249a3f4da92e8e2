/*
 * Saves the description, features, accessories and smoking choice of a vehicle being added, then
 * opens the pricing page in New mode with that vehicle. DoValidate requires a valid description, a
 * valid smoking answer and a selected smoking option.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Prism.Navigation;

// ReSharper disable once CheckNamespace
namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class OpenAddVehicleSpecsNextStepCommandHandler : BaseCommandHandler<AddVehicleSpecsPageViewModel>
    {
        public OpenAddVehicleSpecsNextStepCommandHandler(AddVehicleSpecsPageViewModel context) : base("Vehicle",
            "OpenAddVehicleSpecsNextStepCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            // These four UpdateField calls run first, before the feature request is built from
            // Context.AddVehicle.
            Context.UpdateField(AddVehicleSpecsFields.Description);
            Context.UpdateField(AddVehicleSpecsFields.Features);
            Context.UpdateField(AddVehicleSpecsFields.Accessories);
            Context.UpdateField(AddVehicleSpecsFields.SmokingOptions);

            var features = new VehicleFeatures
            {
                VehicleCode = Context.AddVehicle.VehicleCode,
                Description = Context.AddVehicle.Description,
                IsSmokingAllowed = Context.AddVehicle.IsSmokingAllowed,
                Accessories = Context.AddVehicle.Accessories,
                Features = Context.AddVehicle.Features
            };

            var response = await Context.VehicleService.AddVehicleFeatures(features);
            // A response that is not a success leaves the page open, without going on to pricing.
            if (response == null || response.SuccessCode != 0 || string.IsNullOrWhiteSpace(response.Data))
            {
                return;
            }

            // The whole AddVehicle object is handed to pricing under the "MyVehicle" key.
            await Context.NavigationService.NavigateAsync("Vehicle_Pricing", new NavigationParameters
            {
                { "PricingPageMode", PricingPageMode.New },
                { "MyVehicle", Context.AddVehicle}
            });

            // Marked submitted only after navigation completes, and never when the request failed.
            Context.IsPageSubmitted = true;
        }

        protected override bool DoValidate()
        {
            // Both Validate calls run before the results are combined, and a smoking index of -1
            // fails the check.
            bool descriptionIsValid = Context.Description.Validate();
            bool validatedSmokingAllowed = Context.SelectedSmokingAllowed.Validate();

            return descriptionIsValid && validatedSmokingAllowed && Context.SmokingOptionIndex > -1;
        }
    }
}

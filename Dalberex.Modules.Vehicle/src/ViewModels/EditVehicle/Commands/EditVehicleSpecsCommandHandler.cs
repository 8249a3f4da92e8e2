/*
 * Saves a vehicle's features, accessories, description and smoking rule. The page keeps parallel
 * lists of options and bool selections, and each selected index becomes a Feature or a
 * system-defined Accessory on AddVehicle. AddVehicle is cached in the StateManager and its values
 * are sent as a VehicleFeatures request. A response with SuccessCode 0 and non-blank Data leads to
 * reloading the vehicle list, caching the matching vehicle as MyVehicle, showing a confirmation
 * and navigating back.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.EditVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Dalberex.Modules.Vehicle.Models.Specs.Features;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Feature = Dalberex.Modules.Vehicle.Models.AddVehicle.Feature;

namespace Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands
{
    internal sealed class EditVehicleSpecsCommandHandler : BaseCommandHandler<AddVehicleSpecsPageViewModel>
    {
        public EditVehicleSpecsCommandHandler(AddVehicleSpecsPageViewModel context) : base("Vehicle", nameof(EditVehicleSpecsCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            // New lists replace the old ones, so only options ticked now are sent; unticked
            // options are left out rather than sent as false.
            Context.AddVehicle.Features = new System.Collections.Generic.List<Feature>();

            // SelectedFeatures and Features are read at the same index, so they must be in the
            // same order and SelectedFeatures must be no longer than Features. For example,
            // selections [true, false, true] add features 0 and 2.
            for (var i = 0; i < Context.SelectedFeatures.Count; i++)
            {
                // Only ticked entries pass this check, so every Feature added carries BoolValue
                // true.
                if (Context.SelectedFeatures[i])
                {
                    Context.AddVehicle.Features.Add(new Feature
                    {
                        Code = Context.Features[i].FeatureCode,
                        BoolValue = Context.SelectedFeatures[i]
                    });
                }
            }

            Context.AddVehicle.Accessories = new System.Collections.Generic.List<Models.AddVehicle.Accessory>();

            // Accessories pair with SelectedAccessories by index in the same way, and every
            // accessory added is marked SystemDefined.
            for (var i = 0; i < Context.SelectedAccessories.Count; i++)
            {
                if (Context.SelectedAccessories[i])
                {
                    Context.AddVehicle.Accessories.Add(new Models.AddVehicle.Accessory
                    {
                        Code = Context.Accessories[i].AccessoryCode,
                        Type = (int)Enums.AccessoryType.SystemDefined
                    });
                }
            }

            Context.AddVehicle.Description = Context.Description.Value;
            // Only option index 1 stores true; any other index, including 0, stores false.
            Context.AddVehicle.IsSmokingAllowed = Context.SmokingOptionIndex == 1 ? true : false;

            Singleton<StateManager>.Instance.SetItem("AddVehicle", Context.AddVehicle);

            var vehicleFeatures = new VehicleFeatures
            {
                VehicleCode = Context.AddVehicle.VehicleCode,
                Description = Context.AddVehicle.Description,
                IsSmokingAllowed = Context.AddVehicle.IsSmokingAllowed,
                Accessories = Context.AddVehicle.Accessories,
                Features = Context.AddVehicle.Features
            };

            var response = await Context.VehicleService.AddVehicleFeatures(vehicleFeatures);
            // A response that is not a success leaves the page open, without the refresh or the
            // success message.
            if (response == null || response.SuccessCode != 0 || string.IsNullOrWhiteSpace(response.Data))
            {
                Context.HideLoading();
                return;
            }

            var myVehicles = await Context.VehicleService.GetMyVehicles();

            // The lookup uses the request's vehicle code; when nothing matches, null is cached as
            // MyVehicle.
            var myVehicle =
                myVehicles.Data.FirstOrDefault(v => v.VehicleCode == vehicleFeatures.VehicleCode);

            Singleton<StateManager>.Instance.SetItem("MyVehicle", myVehicle);

            await Context.PageDialogService.DisplayAlertAsync(
                AppResource.dataUpdateTitle,
                AppResource.updateSuccessMessage,
                Core.FE.XAM.Resources.AppResource.ok);

            await Context.NavigationService.GoBackAsync();

            Context.HideLoading();
        }

        protected override bool DoValidate()
        {
            var descriptionIsValidated = Context.Description.Validate();
            var selectedSmokingIsValidated = Context.SelectedSmokingAllowed.Validate();
            
            // An index of -1 fails validation even when both validators pass; 0 or higher is
            // accepted.
            return descriptionIsValidated 
                   && selectedSmokingIsValidated && Context.SmokingOptionIndex > -1;
        }
    }
}

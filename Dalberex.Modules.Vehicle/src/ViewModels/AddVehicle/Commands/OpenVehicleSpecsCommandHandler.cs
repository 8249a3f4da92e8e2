/*
 * Uploads the draft's image codes against its vehicle code, then saves the draft to StateManager
 * and opens the delivery page with it. The loading indicator shown at the start is hidden on both
 * the failure return and the success path. DoValidate requires the profile, exterior and interior
 * image paths to pass validation.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations.Rules;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using Dalberex.Modules.Vehicle.Models.AddVehicle;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class OpenVehicleSpecsCommandHandler : BaseCommandHandler<AddVehicleImagesPageViewModel>
    {
        public OpenVehicleSpecsCommandHandler(AddVehicleImagesPageViewModel context) : base(nameof(Vehicle),
            nameof(OpenVehicleSpecsCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading(AppResource.uploadingImages);

            // Blank or whitespace-only codes are removed from the draft's own lists. The request
            // is then given those same list instances, so the draft keeps the cleaned lists as
            // well.
            Context.AddVehicle.Images.ExteriorImagesCodes.RemoveAll(code => string.IsNullOrWhiteSpace(code));
            Context.AddVehicle.Images.InteriorImagesCodes.RemoveAll(code => string.IsNullOrWhiteSpace(code));

            var addVehicleImages = new VehicleImages
            {
                VehicleCode = Context.AddVehicle.VehicleCode,
                InteriorImagesCodes = Context.AddVehicle.Images.InteriorImagesCodes,
                ExteriorImagesCodes = Context.AddVehicle.Images.ExteriorImagesCodes,
                ProfileImageCode = Context.AddVehicle.Images.ProfileImageCode
            };

            var addVehicleImagesResponse = await Context.VehicleService.AddVehicleImages(addVehicleImages);

            // On a failed or empty response the loading indicator is hidden and the method
            // returns.
            if (addVehicleImagesResponse is not {SuccessCode: 0} ||
                string.IsNullOrEmpty(addVehicleImagesResponse.Data))
            {
                Context.HideLoading();
                return;
            }

            // Reached only after a response with SuccessCode 0 and a non-empty Data. The delivery
            // page receives the draft under the MyVehicle key.
            Singleton<StateManager>.Instance.SetItem("AddVehicle", Context.AddVehicle);

            await Context.NavigationService.NavigateAsync(nameof(Resources.Routes.VehicleDeliveryPageString),
                new NavigationParameters {{"MyVehicle",Context.AddVehicle}});

            Context.IsPageSubmitted = true;
            
            Context.HideLoading();
        }

        protected override bool DoValidate()
        {
            var isProfileImageValid = Context.ProfileImagePath.Validate();
            var isExteriorImageValid = Context.ExteriorImagePath.Validate();
            var isInteriorImageValid = Context.InteriorImagePath.Validate();

            // The single & runs all three Validate calls, so each image field is checked even when
            // an earlier one fails.
            return isProfileImageValid & isExteriorImageValid & isInteriorImageValid;
        }
    }
}

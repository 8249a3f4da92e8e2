/*
 * Saves the edited photo set of a vehicle. For each of two interior and two exterior slots, a
 * newly picked stream is uploaded to blob storage and the returned code is used; otherwise the
 * code of the matching image already on MyVehicle is kept. The profile code is copied from
 * MyVehicle when no new profile picture was chosen. The final codes are cached on AddVehicle in
 * the StateManager and sent as a VehicleImages request. On success the vehicle list is reloaded,
 * the matching vehicle is cached as MyVehicle, a confirmation is shown and the page closes.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Dalberex.Modules.Vehicle.Models.AddVehicle;

namespace Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands
{
    internal sealed class EditVehicleImagesCommandHandler : BaseCommandHandler<AddVehicleImagesPageViewModel>
    {
        public EditVehicleImagesCommandHandler(AddVehicleImagesPageViewModel context) : base("Vehicle", nameof(EditVehicleImagesCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            // The stored profile code is copied only when no new profile picture was chosen;
            // otherwise ProfileImageCode keeps whatever AddVehicle already holds.
            if (Context.ProfilePictureStream == null)
            {
                Context.AddVehicle.Images.ProfileImageCode = Context.MyVehicle!.Images.ProfileImage.ImageCode;
            }

            // Clearing first stops codes from an earlier run of this command from piling up in the
            // list.
            Context.AddVehicle.Images.ExteriorImagesCodes.Clear();

            if (Context.CarExteriorStreamA == null)
            {
                if (Context.MyVehicle.Images.ExteriorImages?.Count > 0)
                {
                    Context.AddVehicle.Images.ExteriorImagesCodes.Add(Context.MyVehicle.Images.ExteriorImages[0]
                        .ImageCode);
                }
            }

            if (Context.CarExteriorStreamB == null)
            {
                if (Context.MyVehicle?.Images?.ExteriorImages?.Count > 1)
                {
                    Context.AddVehicle.Images.ExteriorImagesCodes.Add(Context.MyVehicle.Images.ExteriorImages[1]
                        .ImageCode);
                }
            }

            Context.AddVehicle.Images.InteriorImagesCodes.Clear();

            if (Context.CarInteriorStreamA == null)
            {
                if (Context.MyVehicle.Images.InteriorImages?.Count > 0)
                {
                    Context.AddVehicle.Images.InteriorImagesCodes.Add(Context.MyVehicle.Images.InteriorImages[0]
                        .ImageCode);
                }
            }

            if (Context.CarInteriorStreamB == null)
            {
                if (Context.MyVehicle?.Images?.InteriorImages?.Count > 1)
                {
                    Context.AddVehicle.Images.InteriorImagesCodes.Add(Context.MyVehicle.Images.InteriorImages[1]
                        .ImageCode);
                }
            }

            // The interior list is rebuilt from empty in slot order, A then B, so index 0 and
            // index 1 of the request match the two interior slots.
            Context.AddVehicle.Images.InteriorImagesCodes.Clear();
            if (Context.CarInteriorStreamA != null)
            {
                // Each upload is awaited before the next one starts, and only the returned
                // ImageCode is added to the request, not the stream.
                var interiorImage = await Context.BlobService.UploadImageBlobAsync(Context.CarInteriorStreamA, "interior",
                    AzureCloudStorageContainer.ImagesTwo);
                Context.AddVehicle.Images.InteriorImagesCodes.Add(interiorImage.ImageCode);

            }
            else
            {
                Context.AddVehicle.Images.InteriorImagesCodes.Add(Context.MyVehicle.Images.InteriorImages[0]
                    .ImageCode);
            }

            if (Context.CarInteriorStreamB != null)
            {
                var interiorImage = await Context.BlobService.UploadImageBlobAsync(Context.CarInteriorStreamB, "interior",
                    AzureCloudStorageContainer.ImagesTwo);
                Context.AddVehicle.Images.InteriorImagesCodes.Add(interiorImage.ImageCode);

            }
            else
            {
                // Slot B is optional. With no new stream and fewer than two stored interior images
                // nothing is added. For example, one stored interior image and no new streams
                // leaves the list holding just that image's code.
                if (Context.MyVehicle.Images.InteriorImages?.Count > 1)
                {
                    Context.AddVehicle.Images.InteriorImagesCodes.Add(Context.MyVehicle.Images.InteriorImages[1]
                        .ImageCode);
                }
            }

            // Exterior slots follow the same pattern, but slot A also checks the stored count, so
            // with no new streams and no stored exterior images the exterior list ends up empty.
            Context.AddVehicle.Images.ExteriorImagesCodes.Clear();
            if (Context.CarExteriorStreamA != null)
            {
                var exteriorImageA = await Context.BlobService.UploadImageBlobAsync(Context.CarExteriorStreamA, "exterior",
                    AzureCloudStorageContainer.ImagesTwo);
                Context.AddVehicle.Images.ExteriorImagesCodes.Add(exteriorImageA.ImageCode);
            }
            else
            {
                if (Context.MyVehicle.Images.ExteriorImages?.Count > 0)
                {
                    Context.AddVehicle.Images.ExteriorImagesCodes.Add(Context.MyVehicle.Images.ExteriorImages[0]
                        .ImageCode);
                }
            }

            if (Context.CarExteriorStreamB != null)
            {
                var exteriorImageB = await Context.BlobService.UploadImageBlobAsync(Context.CarExteriorStreamB, "exterior",
                    AzureCloudStorageContainer.ImagesTwo);
                Context.AddVehicle.Images.ExteriorImagesCodes.Add(exteriorImageB.ImageCode);
            }
            else
            {
                if (Context.MyVehicle.Images.ExteriorImages?.Count > 1)
                {
                    Context.AddVehicle.Images.ExteriorImagesCodes.Add(Context.MyVehicle.Images.ExteriorImages[1]
                        .ImageCode);
                }
            }

            // AddVehicle is cached with the final codes before the request, so the StateManager
            // holds them whether or not the save succeeds.
            Singleton<StateManager>.Instance.SetItem("AddVehicle", Context.AddVehicle);

            var vehicleImages = new VehicleImages()
            {
                VehicleCode = Context.AddVehicle.VehicleCode,
                InteriorImagesCodes = Context.AddVehicle.Images.InteriorImagesCodes,
                ExteriorImagesCodes = Context.AddVehicle.Images.ExteriorImagesCodes,
                ProfileImageCode = Context.AddVehicle.Images.ProfileImageCode
            };

            var response = await Context.VehicleService.AddVehicleImages(vehicleImages);

            // The refresh, success message and navigation happen only when SuccessCode is 0
            // and Data is non-blank; otherwise only the loader is hidden.
            if (response != null && response.SuccessCode == 0 && !string.IsNullOrWhiteSpace(response.Data))
            {
                var myVehicles = await Context.VehicleService.GetMyVehicles();
                // The vehicle code sent in the request is the lookup key; when nothing matches,
                // null is cached as MyVehicle.
                var myVehicle = myVehicles.Data.FirstOrDefault(v => v.VehicleCode == vehicleImages.VehicleCode);

                Singleton<StateManager>.Instance.SetItem("MyVehicle", myVehicle);

                await Context.PageDialogService.DisplayAlertAsync(
                    AppResource.dataUpdateTitle,
                    AppResource.updateSuccessMessage,
                    Core.FE.XAM.Resources.AppResource.ok);

                await Context.NavigationService.GoBackAsync();

                Context.HideLoading();
            }
            else
            {
                Context.HideLoading();
            }
        }

        protected override bool DoValidate()
        {
            // All three path validators run before the results are combined, so every field is
            // checked even when an earlier one fails.
            var profileImageIsValidated = Context.ProfileImagePath.Validate();
            var exteriorImageIsValidated = Context.ExteriorImagePath.Validate();
            var interiorImageIsValidated = Context.InteriorImagePath.Validate();
            return profileImageIsValidated
                   && exteriorImageIsValidated
                   && interiorImageIsValidated;
        }
    }
}

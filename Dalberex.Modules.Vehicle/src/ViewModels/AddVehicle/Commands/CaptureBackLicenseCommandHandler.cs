/*
 * Opens the back license image for viewing or capture. When the user may not edit, a read-only
 * preview is built. Otherwise the preview also carries a retake action and a delete action. The
 * retake action picks a new image through the media helper and writes its stream, path, image
 * source and image code back into the page view model. The delete action clears those same fields.
 * If there is no image yet, the retake action runs directly. If there is one, the preview is
 * handed to the image preview page as a navigation parameter.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Xamarin.Forms;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Resources;
using Core.FE.XAM.Enums;
using System.IO;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class CaptureBackLicenseCommandHandler : BaseCommandHandler<AddVehicleLicensePageViewModel>
    {
        public CaptureBackLicenseCommandHandler(AddVehicleLicensePageViewModel context) :
            base("Vehicle", "CaptureBackLicenseCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            // A full collection is forced before image handling starts.
            GC.Collect();
            Dalberex.Common.Models.ImagePreview imagePreview = default;
            if (!Context.IsUserAllowedToEdit)
            {
                imagePreview = new()
                {
                    Image = Context.BackLicenseImage,
                    Stream = Context.BackLicenseStream,
                    EnableEdit = false,

                };
            }
            else
            {
                imagePreview = new()
                {
                    Image = Context.BackLicenseImage,
                    Stream = Context.BackLicenseStream,
                    EnableEdit = true
                };
                imagePreview.RetakeAction = async () =>
                {
                    var cameraImage = await Context.MediaHelper.MediaPickerAsync("License", AzureCloudStorageContainer.License);
                    // A cancelled or failed pick returns null and leaves the current image,
                    // stream, path and code untouched.
                    if (cameraImage?.MediaFile is null)
                    {
                        return null;
                    }

                    Context.BackLicenseStream = cameraImage.MediaFile;
                    Context.BackLicensePath.Value = Context.BackLicenseStream.Path;
                    // The factory reads Context.BackLicenseStream when the image is loaded, not
                    // when the source is created, and opens a new stream from it each time.
                    Context.BackLicenseImage = ImageSource.FromStream(() => Context.BackLicenseStream.GetStream());
                    Context.AddVehicle.License.BackImageCode = cameraImage.Image.ImageCode;
                    // The preview object is updated too, so an open preview page shows the new
                    // image.
                    imagePreview.Image = Context.BackLicenseImage;

                    return Context.BackLicenseImage;
                };
                imagePreview.DeleteAction = () =>
                {
                    if (!string.IsNullOrWhiteSpace(Context.AddVehicle.License?.BackImageCode))
                    {
                        Context.MediaHelper.DeleteImageAsync(
                            Context.AddVehicle.License?.BackImageCode,
                            AzureCloudStorageContainer.License);
                    }

                    Context.BackLicenseImage = null;
                    Context.BackLicenseStream = null;
                    Context.BackLicensePath.Value = null;
                    Context.AddVehicle.License.BackImageCode = null;
                    imagePreview.Image = null;
                };
            }

            // In read-only mode RetakeAction is null, so a missing image leads to nothing being
            // shown or captured.
            if (imagePreview.Image is null)
            {
                if(imagePreview.RetakeAction != null)
                {
                    await imagePreview.RetakeAction();
                }
            }
            else
            {


                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters
                {
                    { "ImagePreview", imagePreview }
                });
            }
        }
    }
}

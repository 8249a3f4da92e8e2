/*
 * Handles the vehicle profile picture on the add-vehicle images page. When a picture exists it
 * opens the preview; when none does it goes straight to picking one. The retake callback picks a
 * square-cropped image, stores it on the view model, updates the preview and uploads it, then
 * saves the returned code on AddVehicle.Images. The delete callback removes that blob and clears
 * every related field.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Services.Dialog;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using Xamarin.Forms;
using ImageCropper.Forms.Abstractions;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class CaptureProfilePictureCommandHandler : BaseCommandHandler<AddVehicleImagesPageViewModel>
    {
        public CaptureProfilePictureCommandHandler(AddVehicleImagesPageViewModel context) : base(nameof(Vehicle), nameof(CaptureProfilePictureCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            GC.Collect();

            var imagePreview = new ImagePreview
            {
                Image = Context.ProfilePictureImage,
                Stream = Context.ProfilePictureStream,
                EnableEdit = true
            };
            // A null file means no image was picked, so null is returned and the current picture
            // stays.
            imagePreview.RetakeAction = async () =>
            {
                var file = await Context.MediaHelper.MediaPickerCroppedAsync(new CropImageOptions
                {
                    AspectRatio = ImageCropper.Forms.Abstractions.AspectRatio.Square
                }, true);
                if (file == null)
                    return null;

                Context.ProfilePictureStream = file;
                Context.ProfileImagePath.Value = Context.ProfilePictureStream.Path;
                Context.ProfilePictureImage = ImageSource.FromStream(() => Context.ProfilePictureStream.GetStream());

                imagePreview.Image = Context.ProfilePictureImage;

                // The preview already shows the new picture while this runs; ProfileImageCode
                // changes only after the upload returns, and no loading indicator is shown
                // meanwhile.
                var uploadedImage = await Context.BlobService.UploadImageBlobAsync(file, "car_profile");

                Context.AddVehicle.Images.ProfileImageCode = uploadedImage.ImageCode;

                return Context.ProfilePictureImage;
            };
            imagePreview.DeleteAction = () =>
            {
                // This reads the code still held on AddVehicle.Images, so it has to run before
                // that code is set to null below.
                Context.BlobService.DeleteBlobAsync(Context.AddVehicle.Images.ProfileImageCode);

                Context.ProfilePictureImage = null;
                Context.ProfilePictureStream = null;
                Context.ProfileImagePath.Value = null;
                Context.AddVehicle.Images.ProfileImageCode = null;

                imagePreview.Image = null;
            };

            if (imagePreview.Image == null)
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            else
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters
                {
                    {"ImagePreview", imagePreview}
                });
        }

    }
}

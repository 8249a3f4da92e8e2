/*
 * Manages the left-side photo of the owner's end-of-trip inspection, using LeftImage, LeftStream,
 * LeftImagePath and LeftIssueImageResponse on the view model. The handler wraps the current image
 * in an ImagePreview with two callbacks: retake stores a newly captured photo, and delete removes
 * the uploaded one and clears those fields. The preview page is shown when an image exists;
 * otherwise the camera is opened directly through the retake callback.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Models;
using Dalberex.Common.Models;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands
{
    public sealed class CaptureLeftCommandHandler
        : BaseCommandHandler<OwnerEndTripPageViewModel>
    {

        public CaptureLeftCommandHandler(OwnerEndTripPageViewModel context)
            : base("Vehicle", "CaptureLeftCommandHandler", context)
        {
        }
        protected override async Task DoHandle()
        {
            ImagePreview imagePreview = null;
            imagePreview = new ImagePreview
            {
                Image = Context.LeftImage,
                Stream = Context.LeftStream,
                EnableEdit = true,
            };
            imagePreview.RetakeAction = async () =>
            {

                var file = await Context.MediaHelper
                    .TakePhotoAsync("Left", Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                // When the capture returns no media file, nothing is changed and null is returned.
                if (file?.MediaFile == null) return null;

                Context.LeftStream = file.MediaFile;
                Context.LeftImagePath.Value = Context.LeftStream.Path;
                // The stream factory reads LeftStream when the image loads, not now.
                Context.LeftImage = ImageSource
                    .FromStream(() => Context.LeftStream.GetStream());
                imagePreview.Image = Context.LeftImage;
                // The response is saved so that a later delete can send its ImageCode.
                Context.LeftIssueImageResponse = file.Image;
                return Context.LeftImage;
            };
            imagePreview.DeleteAction = () =>
            {
                Context.MediaHelper.DeleteImageAsync(Context.LeftIssueImageResponse?.ImageCode,
                    Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                Context.LeftImage = null;
                Context.LeftStream = null;
                Context.LeftImagePath.Value = null;
                imagePreview.Image = null;
            };
            if (imagePreview.Image != null)
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters { { "ImagePreview", imagePreview } });
                return;
            }
            // This runs the retake callback assigned above, opening the camera when there is no
            // image yet.
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
        }
    }
}

/*
 * Manages the right-side photo of the owner's end-of-trip inspection, stored in RightImage,
 * RightStream, RightImagePath and RightIssueImageResponse on the view model. An ImagePreview is
 * built from the current image and given a retake callback, which captures and saves a new photo,
 * and a delete callback, which removes the uploaded image and nulls those fields. With an image
 * present, the preview page opens; without one, the camera opens through retake.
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
    public sealed class CaptureRightCommandHandler
        : BaseCommandHandler<OwnerEndTripPageViewModel>
    {

        public CaptureRightCommandHandler(OwnerEndTripPageViewModel context)
            : base("Vehicle", "CaptureRightCommandHandler", context)
        {
        }
        protected override async Task DoHandle()
        {
            ImagePreview imagePreview = null;
            imagePreview = new ImagePreview
            {
                Image = Context.RightImage,
                Stream = Context.RightStream,
                EnableEdit = true,
            };
            imagePreview.RetakeAction = async () =>
            {

                var file = await Context.MediaHelper
                    .TakePhotoAsync("Right", Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                // A result without a media file returns null and keeps the previous right-side
                // values.
                if (file?.MediaFile == null) return null;

                Context.RightStream = file.MediaFile;
                Context.RightImagePath.Value = Context.RightStream.Path;
                // The image source calls RightStream.GetStream when it needs data, reading the
                // property at that time.
                Context.RightImage = ImageSource
                    .FromStream(() => Context.RightStream.GetStream());
                imagePreview.Image = Context.RightImage;
                // The image response is stored for DeleteAction, which passes its ImageCode, or
                // null if no response is stored.
                Context.RightIssueImageResponse = file.Image;
                return Context.RightImage;
            };
            imagePreview.DeleteAction = () =>
            {
                Context.MediaHelper.DeleteImageAsync(Context.RightIssueImageResponse?.ImageCode,
                    Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                Context.RightImage = null;
                Context.RightStream = null;
                Context.RightImagePath.Value = null;
                imagePreview.Image = null;
            };
            if (imagePreview.Image != null)
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters { { "ImagePreview", imagePreview } });
                return;
            }
            // The retake callback is never null here, so this always starts a capture.
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
        }
    }
}

/*
 * Manages the front photo of the owner's end-of-trip inspection through FrontImage, FrontStream,
 * FrontImagePath and FrontIssueImageResponse on the view model. An ImagePreview gets a retake
 * callback that captures and stores a new photo, and a delete callback that removes the uploaded
 * image and clears those fields. If a front image exists, the preview page opens with both
 * callbacks; otherwise the retake callback runs immediately.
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
    internal sealed class CaptureFrontCommandHandler
        : BaseCommandHandler<OwnerEndTripPageViewModel>
    {

        public CaptureFrontCommandHandler(OwnerEndTripPageViewModel context)
            : base("Vehicle", "CaptureFrontCommandHandler", context)
        {
        }
        protected override async Task DoHandle()
        {
            ImagePreview imagePreview = null;
            imagePreview = new ImagePreview
            {
                Image = Context.FrontImage,
                Stream = Context.FrontStream,
                EnableEdit = true,
            };
            imagePreview.RetakeAction = async () =>
            {
                var file = await Context.MediaHelper.TakePhotoAsync("Front",
                    Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                // A capture without a media file leaves every front field unchanged and gives the
                // caller a null image.
                if (file?.MediaFile == null) return null;

                Context.FrontStream = file.MediaFile;
                Context.FrontImagePath.Value = Context.FrontStream.Path;
                // The factory reads FrontStream and calls GetStream when the image source asks for
                // data, not at this point.
                Context.FrontImage = ImageSource.FromStream(() => Context.FrontStream.GetStream());
                imagePreview.Image = Context.FrontImage;
                // The upload response is kept so DeleteAction can pass its ImageCode; if it is
                // null, DeleteImageAsync receives a null code.
                Context.FrontIssueImageResponse = file.Image;
                return Context.FrontImage;
            };
            imagePreview.DeleteAction = () =>
            {
                Context.MediaHelper.DeleteImageAsync(Context.FrontIssueImageResponse?.ImageCode,
                    Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                Context.FrontImage = null;
                Context.FrontStream = null;
                Context.FrontImagePath.Value = null;
                imagePreview.Image = null;
            };

            if (imagePreview.Image != null)
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters { { "ImagePreview", imagePreview } });
                return;
            }
            // With no existing image, this goes straight to the camera instead of the preview
            // page.
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
        }

    }
}

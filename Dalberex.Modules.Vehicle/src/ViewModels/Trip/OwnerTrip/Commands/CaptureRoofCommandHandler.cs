/*
 * Manages the roof photo of the owner's end-of-trip inspection through RoofImage, RoofStream,
 * RoofImagePath and RoofIssueImageResponse on the view model. The handler gives an ImagePreview
 * two callbacks: retake captures and records a new photo, and delete removes the uploaded image
 * and clears the roof fields. An existing roof image is opened in the preview page with those
 * callbacks; when there is none, retake runs straight away.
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
    public sealed class CaptureRoofCommandHandler
        : BaseCommandHandler<OwnerEndTripPageViewModel>
    {

        public CaptureRoofCommandHandler(OwnerEndTripPageViewModel context)
            : base("Vehicle", "CaptureRoofCommandHandler", context)
        {
        }
        protected override async Task DoHandle()
        {
            ImagePreview imagePreview = null;
            imagePreview = new ImagePreview
            {
                Image = Context.RoofImage,
                Stream = Context.RoofStream,
                EnableEdit = true,
            };
            imagePreview.RetakeAction = async () =>
            {

                var file = await Context.MediaHelper
                    .TakePhotoAsync("Roof", Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                // If the capture yields no media file, the roof fields stay as they were and null
                // is returned.
                if (file?.MediaFile == null) return null;

                Context.RoofStream = file.MediaFile;
                Context.RoofImagePath.Value = Context.RoofStream.Path;
                // The factory is evaluated on load, reading RoofStream at that moment.
                Context.RoofImage = ImageSource
                    .FromStream(() => Context.RoofStream.GetStream());
                imagePreview.Image = Context.RoofImage;
                // This response's ImageCode is what DeleteAction later sends to DeleteImageAsync.
                Context.RoofIssueImageResponse = file.Image;
                return Context.RoofImage;
            };
            imagePreview.DeleteAction = () =>
            {
                Context.MediaHelper.DeleteImageAsync(Context.RoofIssueImageResponse?.ImageCode,
                    Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                Context.RoofImage = null;
                Context.RoofStream = null;
                Context.RoofImagePath.Value = null;
                imagePreview.Image = null;
            };
            if (imagePreview.Image != null)
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters { { "ImagePreview", imagePreview } });
                return;
            }
            // With no roof image yet, this opens the camera directly instead of the preview page.
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
        }
    }
}

/*
 * Shows or captures the back photo on the owner end-trip screen. When no back image exists yet,
 * handling the command calls the retake callback directly, which takes a new photo. Otherwise it
 * opens the image preview page and passes it the current image, its stream, and retake and delete
 * callbacks. Both callbacks write straight into the view model's BackStream, BackImage,
 * BackImagePath and BackIssueImageResponse, so the preview and the view model show the same photo.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Logging;
using Dalberex.Common.Models;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands
{
    public sealed class CaptureBackCommandHandler : BaseCommandHandler<OwnerEndTripPageViewModel>
    {
        public CaptureBackCommandHandler(OwnerEndTripPageViewModel context)
            : base("Vehicle", nameof(CaptureBackCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            var imagePreview = new ImagePreview()
            {
                Image = Context.BackImage,
                Stream = Context.BackStream,
                EnableEdit = true
            };

            imagePreview.RetakeAction = async () =>
            {
                var takePhoto = await Context.MediaHelper.TakePhotoAsync("Back", AzureCloudStorageContainer.Vehicle);
                // A null result, or one without a media file, leaves every back-photo field
                // unchanged and hands null back to the caller.
                if (takePhoto?.MediaFile == null)
                {
                    return null;
                }

                Context.BackStream = takePhoto.MediaFile;

                Context.BackImagePath.Value = Context.BackStream.Path;

                // The factory reads Context.BackStream when the image is loaded, not when this
                // line runs, so it opens whatever file is stored there at that moment.
                Context.BackImage = ImageSource.FromStream(() => { return Context.BackStream.GetStream(); });
                imagePreview.Image = Context.BackImage;

                Context.BackIssueImageResponse = takePhoto.Image;
                return Context.BackImage;

            };
            imagePreview.DeleteAction = () =>
            {
                // DeleteImageAsync is started but not awaited, and the local fields are cleared
                // straight after; if no upload response was stored, a null image code is passed.
                Context.MediaHelper.DeleteImageAsync(Context.BackIssueImageResponse?.ImageCode,AzureCloudStorageContainer.Vehicle);
                Context.BackImage = null;
                Context.BackStream = null;
                Context.BackImagePath.Value = null;
                imagePreview.Image = null;
            };

            if (imagePreview.Image==null)
            {
                // The ?? fallback, an already completed null task, applies only when RetakeAction
                // is unset.
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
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

/*
 * Shows or captures the dashboard photo on the owner end-trip screen, using the same steps as the
 * back-photo handler but with the Dashboard fields. If DashboardImage is null, the retake callback
 * runs at once to take a photo. If it is not, the image preview page opens with the current image
 * and stream and with callbacks that can replace or remove them. Each callback updates the view
 * model and the preview object together, so both keep showing the same image.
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
    public sealed class CaptureDashboardCommandHandler : BaseCommandHandler<OwnerEndTripPageViewModel>
    {
        public CaptureDashboardCommandHandler(OwnerEndTripPageViewModel context)
            : base("Vehicle", nameof(CaptureDashboardCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            var imagePreview = new ImagePreview()
            {
                Image = Context.DashboardImage,
                Stream = Context.DashboardStream,
                EnableEdit = true
            };

            imagePreview.RetakeAction = async () =>
            {
                var takePhoto = await Context.MediaHelper.TakePhotoAsync("Dashboard", AzureCloudStorageContainer.Vehicle);
                // When no media file comes back, the existing dashboard image, stream, path and
                // upload response are all kept and null is returned.
                if (takePhoto?.MediaFile == null)
                {
                    return null;
                }

                // The stream is stored before the image source is built because the FromStream
                // factory below reads Context.DashboardStream each time the image loads.
                Context.DashboardStream = takePhoto.MediaFile;
                Context.DashboardImagePath.Value = Context.DashboardStream.Path;
                
                Context.DashboardImage = ImageSource.FromStream(() => { return Context.DashboardStream.GetStream(); });
                imagePreview.Image = Context.DashboardImage;

                Context.DashboardIssueImageResponse = takePhoto.Image;
                return Context.DashboardImage;
            };
            // Clears all four dashboard fields and the preview image; the remote delete is started
            // without being awaited and gets a null code when no upload response was stored.
            imagePreview.DeleteAction = () =>
            {
                Context.MediaHelper.DeleteImageAsync(Context.DashboardIssueImageResponse?.ImageCode, AzureCloudStorageContainer.Vehicle);
                Context.DashboardImage = null;
                Context.DashboardStream = null;
                Context.DashboardImagePath.Value = null;
                imagePreview.Image = null;
            };

            // Here RetakeAction has just been assigned, so it is invoked and awaited; the ??
            // fallback would only matter if it were unset.
            if (imagePreview.Image==null)
            {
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

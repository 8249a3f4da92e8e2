/*
 * Shows, retakes or deletes the photo of one exterior inspection issue, chosen by
 * AddExteriorIssueIndex. An ImagePreview carries the issue's current image and two callbacks. The
 * retake callback captures a photo and copies it onto the matching issues. The delete callback
 * removes the uploaded image and clears the issue's image fields. When a photo exists, the preview
 * page opens with those callbacks; when none exists, the retake callback runs at once, so the
 * camera opens instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Models;
using Dalberex.Common.Models;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands
{
    public sealed class CaptureExteriorInspectionIssuesCommandHandler
        : BaseCommandHandler<OwnerEndTripPageViewModel>
    {

        public CaptureExteriorInspectionIssuesCommandHandler(OwnerEndTripPageViewModel context)
            : base("Vehicle", "CaptureExteriorInspectionIssuesCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            // The index is copied once, so both callbacks keep acting on the same issue later; a
            // negative index, such as -1, means nothing is selected and the handler returns.
            var i = Context.AddExteriorIssueIndex;
            if (i < 0) return;
            var imagePreview = new ImagePreview
            {
                Image = Context.ExteriorInspectionIssues[i].ImageSource,
                Stream = Context.ExteriorInspectionIssues[i].MediaFile.MediaFile,
                EnableEdit = true,
            };
            imagePreview.RetakeAction = async () =>
            {
                var file = await Context.MediaHelper.TakePhotoAsync("ExteriorInspectionIssues",
                    Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                if (file?.MediaFile == null) return null;
                // Issues are matched on their own Index property rather than their list position,
                // and when several match, the last one sets the image the preview shows.
                foreach (var issue in Context.ExteriorInspectionIssues.Where(issue => issue.Index == i))
                {
                    issue.MediaFile = file;
                    issue.ImageSourcePath.Value = issue.MediaFile.MediaFile.Path;
                    issue.ImageSource = ImageSource.FromStream(() => issue.MediaFile.MediaFile.GetStream());
                    imagePreview.Image = issue.ImageSource;
                }
                // The property is reassigned to a new collection holding the same items, so after
                // the in-place edits above it holds a different reference.
                Context.ExteriorInspectionIssues = new (Context.ExteriorInspectionIssues);
                return imagePreview.Image;
            };
            imagePreview.DeleteAction = () =>
            {
                Context.MediaHelper.DeleteImageAsync(Context.ExteriorInspectionIssues[i].MediaFile.Image.ImageCode,
                    Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                Context.ExteriorInspectionIssues[i].ImageSource = null;
                Context.ExteriorInspectionIssues[i].MediaFile.MediaFile = null;
                Context.ExteriorInspectionIssues[i].ImageSourcePath.Value = null;
                Context.ExteriorInspectionIssues = new(Context.ExteriorInspectionIssues);
                imagePreview.Image = null;
                imagePreview.Url = null;
            };
            if (imagePreview.Image != null)
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters { { "ImagePreview", imagePreview } });
                return;
            }
            // RetakeAction was assigned above, so this opens the camera; the completed null task
            // only covers a null callback.
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
        }
    }
}

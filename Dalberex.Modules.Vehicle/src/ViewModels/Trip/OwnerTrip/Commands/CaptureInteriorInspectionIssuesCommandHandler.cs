/*
 * Shows, retakes or deletes the photo of one interior inspection issue, selected by
 * InteriorIssueIndex. The handler builds an ImagePreview from that issue's image and media file,
 * then attaches two callbacks. Retake captures a photo and writes it onto each issue whose Index
 * matches. Delete removes the uploaded image by its code and nulls the issue's image source, file
 * and path. An existing photo opens the preview page; a missing one triggers retake directly.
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
    public sealed class CaptureInteriorInspectionIssuesCommandHandler
        : BaseCommandHandler<OwnerEndTripPageViewModel>
    {

        public CaptureInteriorInspectionIssuesCommandHandler(OwnerEndTripPageViewModel context)
            : base("Vehicle", "CaptureInteriorInspectionIssuesCommandHandler", context)
        {
        }
        protected override async Task DoHandle()
        {
            // The index is captured in a local, so the callbacks target this issue even after the
            // page moves on; a value below zero, such as -1, ends the handler with no action.
            var i = Context.InteriorIssueIndex;
            if (i < 0) return;
            ImagePreview imagePreview = null;
            imagePreview = new ImagePreview
            {
                Image = Context.InteriorInspectionIssues[i].ImageSource,
                Stream = Context.InteriorInspectionIssues[i].MediaFile.MediaFile,
                EnableEdit = true,
            };
            imagePreview.RetakeAction = async () =>
            {
                var file = await Context.MediaHelper.TakePhotoAsync("InteriorInspectionIssues",
                    Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                if (file?.MediaFile == null) return null;
                // Selection uses each issue's Index property, not its position in the list, while
                // DeleteAction and the initial preview index the list by position.
                foreach (var issue in Context.InteriorInspectionIssues.Where(issue => issue.Index == i))
                {
                    issue.MediaFile = file;
                    issue.ImageSourcePath.Value = issue.MediaFile.MediaFile.Path;
                    issue.ImageSource = ImageSource.FromStream(() => issue.MediaFile.MediaFile.GetStream());
                    imagePreview.Image = issue.ImageSource;

                }
                // A new collection with the same items replaces the old one, giving the property a
                // fresh reference after the item edits.
                Context.InteriorInspectionIssues = new(Context.InteriorInspectionIssues);
                return imagePreview.Image;

            };
            imagePreview.DeleteAction = () =>
            {
                Context.MediaHelper.DeleteImageAsync(Context.InteriorInspectionIssues[i].MediaFile.Image.ImageCode,
                    Core.FE.XAM.Enums.AzureCloudStorageContainer.DalberexBlobCloudStorage);
                // Only the inner MediaFile is nulled; the outer media file object and its Image
                // stay on the issue.
                Context.InteriorInspectionIssues[i].ImageSource = null;
                Context.InteriorInspectionIssues[i].MediaFile.MediaFile = null;
                Context.InteriorInspectionIssues[i].ImageSourcePath.Value = null;
                Context.InteriorInspectionIssues = new (Context.InteriorInspectionIssues);
                imagePreview.Image = null;
                imagePreview.Url = null;
            };
            if (imagePreview.Image != null)
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters { { "ImagePreview", imagePreview } });
                return;
            }
            // The fallback null task applies only if RetakeAction were null, which it is not at
            // this point.
            await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
        }
    }
}

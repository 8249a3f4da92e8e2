/*
 * Opens the inspection-results photo: if an image already exists it shows a preview page,
 * otherwise it goes straight to the photo picker. When editing is permitted, the preview gets
 * retake and delete actions. Retake writes the picked file's stream, path and image source back to
 * the page view model; delete clears all three. Both keep the preview's own image in step.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Services.Dialog;
using Dalberex.Common.Models;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Commands
{
    internal sealed class CaputureInspectionResultsCommandHandler : BaseCommandHandler<AutoCareInspectionPageViewModel>
    {
        public CaputureInspectionResultsCommandHandler(AutoCareInspectionPageViewModel context) : base(nameof(Vehicle), nameof(CaputureInspectionResultsCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // Editing is allowed when the user has edit rights or is not in edit mode at all; only
            // a user in edit mode without rights gets a read-only preview.
            var editable = Context.IsUserAllowedToEdit || !Context.IsUserEditing;
            var imagePreview = new ImagePreview
            {
                Image = Context.InspectionResultsImage,
                Stream = Context.InspectionResultsStream,
                EnableEdit = editable
            };

            if (editable)
            {
                imagePreview.RetakeAction = async () =>
                {
                    var file = await Context.CameraService.MediaPickerAsync(0, 0);
                    // A cancelled pick returns null and leaves the existing image, stream and path
                    // untouched.
                    if (file == null)
                    {
                        return null;
                    }

                    Context.InspectionResultsStream = file;
                    Context.InspectionResultsImagePath.Value = file.Path;
                    // The source reopens the file's stream each time the image is loaded rather
                    // than holding one stream open.
                    Context.InspectionResultsImage = ImageSource.FromStream(() => file.GetStream());
                    imagePreview.Image = Context.InspectionResultsImage;
                    return Context.InspectionResultsImage;
                };
                imagePreview.DeleteAction = () =>
                {
                    Context.InspectionResultsImage = null;
                    Context.InspectionResultsStream = null;
                    Context.InspectionResultsImagePath.Value = null;
                    imagePreview.Image = null;
                };
            }

            if (imagePreview.Image == null)
            {
                // With no image the picker opens at once. When editing is not allowed,
                // RetakeAction is null, so the awaited placeholder yields null and nothing
                // happens.
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters { { "ImagePreview", imagePreview } });
            }
        }
    }
}

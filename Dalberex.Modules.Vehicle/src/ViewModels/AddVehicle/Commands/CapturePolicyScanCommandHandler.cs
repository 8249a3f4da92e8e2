/*
 * Lets the user view, replace or delete the scanned insurance policy image on the
 * add-insurance-policy page. DoHandle builds an ImagePreview from the page's current scan. Users
 * who may edit also get retake and delete callbacks, which write the new file, path, image source
 * and uploaded image code back onto the view model. When there is no image yet, the retake
 * callback runs at once instead of opening the preview. Otherwise the preview page receives the
 * object and invokes the callbacks itself.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Services.Dialog;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class CapturePolicyScanCommandHandler : BaseCommandHandler<AddInsurancePolicyPageViewModel>
    {
        public CapturePolicyScanCommandHandler(AddInsurancePolicyPageViewModel context) : base(nameof(Vehicle), nameof(CapturePolicyScanCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            GC.Collect();
            ImagePreview imagePreview;
            // Users who may not edit get a preview with no callbacks, so the page can only show
            // the scan.
            if (!Context.IsUserAllowedToEdit)
            {
                imagePreview = new ImagePreview
                {
                    Image = Context.PolicyScanImage,
                    Stream = Context.PolicyScanStream,
                    EnableEdit = false
                };
            }
            else
            {
                imagePreview = new ImagePreview
                {
                    Image = Context.PolicyScanImage,
                    Stream = Context.PolicyScanStream,
                    EnableEdit = true
                };
                // Returns null when the picker yields no file, leaving every field untouched;
                // otherwise it returns the new image so the caller can show it.
                imagePreview.RetakeAction = async () =>
                {
                    var file = await Context.CameraService.MediaPickerAsync(0, 0);
                    if (file == null)
                        return null;

                    Context.PolicyScanStream = file;
                    Context.PolicyScanPath.Value = Context.PolicyScanStream.Path;
                    // The factory opens a stream from the current PolicyScanStream each time the
                    // image source loads, instead of holding one open stream.
                    Context.PolicyScanImage = ImageSource.FromStream(() => Context.PolicyScanStream.GetStream());

                    imagePreview.Image = Context.PolicyScanImage;

                    Context.ShowLoading(AppResource.uploadingImages);
                    // The preview shows the new image before the upload finishes; if the upload
                    // throws, the loading indicator is still hidden and PolicyScanCode keeps its
                    // old value.
                    try
                    {
                        var uploadedImage = await Context.BlobService.UploadImageBlobAsync(file, "insurance_policy");
                        Context.PolicyScanCode = uploadedImage.ImageCode;
                    }
                    finally
                    {
                        Context.HideLoading();
                    }

                    return Context.PolicyScanImage;
                };
                imagePreview.DeleteAction = () =>
                {
                    // Removes the image recorded on the saved vehicle's insurance document, but
                    // only when that code is not blank, then clears every scan field and the
                    // preview image.
                    var oldImageCode = Context.MyVehicle.InsuranceDocument.Image?.ImageCode;
                    if (!string.IsNullOrWhiteSpace(oldImageCode))
                        Context.MediaHelper.DeleteImageAsync(oldImageCode);

                    Context.PolicyScanImage = null;
                    Context.PolicyScanStream = null;
                    Context.PolicyScanPath.Value = null;
                    Context.PolicyScanCode = null;

                    imagePreview.Image = null;
                };
            }

            // A read-only user with no scan has no RetakeAction, so the null-coalescing yields a
            // completed task and nothing happens.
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

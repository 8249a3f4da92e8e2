/*
 * Shows or captures the company commercial register photo on the vehicle license page. When the
 * user may not edit, the preview is read-only and has no retake or delete actions. Otherwise
 * RetakeAction runs a picker that returns both the local media file and the uploaded image's code,
 * and stores them on the view model and the license model; DeleteAction clears the same fields and
 * removes the remote image when a code is recorded. A missing image opens the picker directly,
 * while an existing one opens the preview page.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Dalberex.Common.Models;
using Prism.Navigation;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class CaptureCommercialRegisterCommandHandler : BaseCommandHandler<AddVehicleLicensePageViewModel>
    {
        public CaptureCommercialRegisterCommandHandler(AddVehicleLicensePageViewModel context) :
            base(VehicleModule.ModuleName, "CaptureCommercialRegisterCommandHandler", context) { }

        protected override async Task DoHandle()
        {
            // Blocking, compacting collection of every generation, stronger than the plain
            // GC.Collect() the other capture handlers use.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
            ImagePreview imagePreview;

            // In read-only mode RetakeAction stays null, so with no image the call below does
            // nothing, and with an image the page shows it without editing.
            if (!Context.IsUserAllowedToEdit)
            {
                imagePreview = new ImagePreview
                {
                    Image = Context.CommercialRegisterImage,
                    Stream = Context.CommercialRegisterStream,
                    EnableEdit = false
                };
            }
            else
            {
                imagePreview = new ImagePreview
                {
                    Image = Context.CommercialRegisterImage,
                    Stream = Context.CommercialRegisterStream,
                    EnableEdit = true
                };

                imagePreview.RetakeAction = async () =>
                {
                    // Upload happens inside the picker call, and the returned image code is used
                    // directly. A response whose MediaFile is set but whose Image is null is
                    // ignored, leaving the current state as it was.
                    var response = await Context.MediaHelper.MediaPickerAsync("CommercialRegister", AzureCloudStorageContainer.Vehicles);
                
                    if (response?.MediaFile is null || response.Image is null)
                        return null;
                
                    Context.CommercialRegisterStream = response.MediaFile;
                    Context.CommercialRegisterPath.Value = Context.CommercialRegisterStream.Path;
                    // The factory reads CommercialRegisterStream when the image loads, not the
                    // response captured here.
                    Context.CommercialRegisterImage = ImageSource.FromStream(() => Context.CommercialRegisterStream.GetStream());
                    Context.AddVehicle.License.CompanyCommercialRecordImageCode = response.Image.ImageCode;
                
                    imagePreview.Image = Context.CommercialRegisterImage;
                    
                    return Context.CommercialRegisterImage;
                };

                imagePreview.DeleteAction = () =>
                {
                    // The remote delete happens only for a non-blank code; the local fields are
                    // cleared either way.
                    if (!String.IsNullOrWhiteSpace(Context.AddVehicle.License?.CompanyCommercialRecordImageCode))
                        Context.MediaHelper.DeleteImageAsync(Context.AddVehicle.License.CompanyCommercialRecordImageCode, AzureCloudStorageContainer.Vehicles);
                
                    Context.CommercialRegisterImage = null;
                    Context.CommercialRegisterStream = null;
                    Context.CommercialRegisterPath.Value = null;
                    Context.AddVehicle.License.CompanyCommercialRecordImageCode = null;
                    
                    imagePreview.Image = null;
                };
            }

            if (imagePreview.Image is null)
            {
                // The ?? supplies a completed null task when RetakeAction is null, which is the
                // read-only case with no image.
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters {{"ImagePreview", imagePreview}});
            }
        }
    }
}

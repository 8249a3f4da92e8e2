/*
 * Handles the front photo of the vehicle license: users without edit rights only see the existing
 * image, while editors can retake or delete it. RetakeAction stores the picked file, its path and
 * a stream-backed image on the view model and records the uploaded code on the license model;
 * DeleteAction reverses this and removes the remote image when a code exists. With no image the
 * picker opens directly, otherwise the preview page does.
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
    internal sealed class CaptureFrontLicenseCommandHandler : BaseCommandHandler<AddVehicleLicensePageViewModel>
    {
        public CaptureFrontLicenseCommandHandler(AddVehicleLicensePageViewModel context) :
            base("Vehicle", "CaptureFrontLicenseCommandHandler", context) { }

        protected override async Task DoHandle()
        {
            GC.Collect();
            
            ImagePreview imagePreview;

            // Without edit rights no actions are attached, so a missing image leads to no picker
            // and no page.
            if (!Context.IsUserAllowedToEdit)
            {
                imagePreview = new ImagePreview
                {
                    Image = Context.FrontLicenseImage,
                    Stream = Context.FrontLicenseStream,
                    EnableEdit = false
                };
            }
            else
            {
                imagePreview = new ImagePreview
                {
                    Image = Context.FrontLicenseImage,
                    Stream = Context.FrontLicenseStream,
                    EnableEdit = true
                };

                imagePreview.RetakeAction = async () =>
                {
                    var response = await Context.MediaHelper.MediaPickerAsync("License", AzureCloudStorageContainer.Vehicles);
                
                    // Only a missing MediaFile aborts here; unlike the commercial register
                    // handler, a null Image still proceeds.
                    if (response?.MediaFile is null)
                        return null;
                
                    Context.FrontLicenseStream = response.MediaFile;
                    Context.FrontLicensePath.Value = Context.FrontLicenseStream.Path;
                    Context.FrontLicenseImage = ImageSource.FromStream(() => Context.FrontLicenseStream.GetStream());
                    // A response without Image sets FrontImageCode to null, so a later delete
                    // finds no remote image to remove.
                    Context.AddVehicle.License.FrontImageCode = response.Image?.ImageCode;
                    
                    imagePreview.Image = Context.FrontLicenseImage;
                    
                    return Context.FrontLicenseImage;
                };

                imagePreview.DeleteAction = () =>
                {
                    if (!string.IsNullOrWhiteSpace(Context.AddVehicle.License.FrontImageCode))
                        Context.MediaHelper.DeleteImageAsync(Context.AddVehicle.License.FrontImageCode, AzureCloudStorageContainer.Vehicles);
                
                    Context.FrontLicenseImage = null;
                    Context.FrontLicenseStream = null;
                    Context.FrontLicensePath.Value = null;
                    Context.AddVehicle.License.FrontImageCode = null;
                    
                    imagePreview.Image = null;
                };
            }

            if (imagePreview.Image is null)
            {
                // Task.CompletedTask covers a null RetakeAction, which happens only for users who
                // may not edit.
                await (imagePreview.RetakeAction?.Invoke() ?? Task.CompletedTask);
            }
            else
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters {{"ImagePreview", imagePreview}});
            }
        }
    }
}

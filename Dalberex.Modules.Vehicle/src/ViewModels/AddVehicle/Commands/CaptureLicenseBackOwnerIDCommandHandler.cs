/*
 * Handles the back photo of the owner's identity document on the license page, where
 * CarLicenseOwnerOptionsIndex decides which license field gets the code. Value 1 stores it in
 * BackIDImageCode and value 2 in CompanyTaxCardBackImageCode; any other value keeps the local
 * image but records and deletes no code. The local file, path and image are shared by both
 * options. Users who may not edit get a preview with no actions; editors get retake and delete,
 * and with no image the picker opens at once.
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
    internal sealed class CaptureLicenseBackOwnerIDCommandHandler : BaseCommandHandler<AddVehicleLicensePageViewModel>
    {
        public CaptureLicenseBackOwnerIDCommandHandler(AddVehicleLicensePageViewModel context) :
            base("Vehicle", "CaptureLicenseBackOwnerIDCommandHandler", context) { }

        protected override async Task DoHandle()
        {
            GC.Collect();
            
            ImagePreview imagePreview;

            if (!Context.IsUserAllowedToEdit)
            {
                imagePreview = new ImagePreview()
                {
                    Image = Context.BackIdImage,
                    Stream = Context.BackIdStream,
                    EnableEdit = false
                };
            }
            else
            {
                imagePreview = new ImagePreview()
                {
                    Image = Context.BackIdImage,
                    Stream = Context.BackIdStream,
                    EnableEdit = true
                };
                
                imagePreview.RetakeAction = async () =>
                {
                    var response = await Context.MediaHelper.MediaPickerAsync("ID", AzureCloudStorageContainer.Vehicles);
                
                    // A null response or missing file leaves every piece of back-ID state as it
                    // was.
                    if (response?.MediaFile is null)
                        return null;
                
                    Context.BackIdStream = response.MediaFile;
                    Context.BackIdPath.Value = Context.BackIdStream.Path;
                    Context.BackIdImage = ImageSource.FromStream(() => Context.BackIdStream.GetStream());

                    // The option is read when the retake runs, not when the handler is created, so
                    // changing it between opening the preview and retaking changes which field is
                    // written.
                    switch (Context.CarLicenseOwnerOptionsIndex)
                    {
                        case 1:
                            Context.AddVehicle.License.BackIDImageCode = response.Image.ImageCode;
                            break;
                        case 2:
                            Context.AddVehicle.License.CompanyTaxCardBackImageCode = response.Image.ImageCode;
                            break;
                    }
                    
                    imagePreview.Image = Context.BackIdImage;
                    
                    return Context.BackIdImage;
                };
            
                imagePreview.DeleteAction = () =>
                {
                    // This first switch removes the remote image for the current option; the code
                    // itself is cleared by the second switch, after the shared local state.
                    switch (Context.CarLicenseOwnerOptionsIndex)
                    {
                        case 1:
                            if (!string.IsNullOrWhiteSpace(Context.AddVehicle.License?.BackIDImageCode))
                                Context.MediaHelper.DeleteImageAsync(Context.AddVehicle.License.BackIDImageCode, AzureCloudStorageContainer.Vehicles);
                            break;
                        case 2:
                            if (!string.IsNullOrWhiteSpace(Context.AddVehicle.License?.CompanyTaxCardBackImageCode))
                                Context.MediaHelper.DeleteImageAsync(Context.AddVehicle.License.CompanyTaxCardBackImageCode, AzureCloudStorageContainer.Vehicles);
                            break;
                    }
                    
                    // Image, stream and path are cleared for every option value, including values
                    // neither switch handles.
                    Context.BackIdImage = null;
                    Context.BackIdStream = null;
                    Context.BackIdPath.Value = null;
                    
                    switch (Context.CarLicenseOwnerOptionsIndex)
                    {
                        case 1:
                            Context.AddVehicle.License.BackIDImageCode = null;
                            break;
                        case 2:
                            Context.AddVehicle.License.CompanyTaxCardBackImageCode = null;
                            break;
                    }
                    
                    imagePreview.Image = null;
                };
            }

            // No back image yet means the picker runs directly; otherwise the preview page
            // receives the object and its actions.
            if (imagePreview.Image is null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                await Context.NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters {{"ImagePreview", imagePreview}});
            }
        }
    }
}

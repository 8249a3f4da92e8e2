/*
 * Handles the front photo of the owner's identity document on the license page, with
 * CarLicenseOwnerOptionsIndex choosing the license field for the code. Value 1 writes
 * FrontIDImageCode and value 2 writes CompanyTaxCardFrontImageCode; any other value stores the
 * local image but records and deletes no code. The local file, path and image are shared by both
 * options. Users who may not edit only see the current image, while editors get retake and delete,
 * and a missing image opens the picker immediately.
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
    internal sealed class CaptureLicenseFrontOwnerIDCommandHandler : BaseCommandHandler<AddVehicleLicensePageViewModel>
    {
        public CaptureLicenseFrontOwnerIDCommandHandler(AddVehicleLicensePageViewModel context) :
            base("Vehicle", "CaptureLicenseFrontOwnerIDCommandHandler", context) { }

        protected override async Task DoHandle()
        {
            GC.Collect();
            
            ImagePreview imagePreview;

            if (!Context.IsUserAllowedToEdit)
            {
                imagePreview = new ImagePreview()
                {
                    Image = Context.FrontIdImage,
                    Stream = Context.FrontIdStream,
                    EnableEdit = false
                };
            }
            else
            {
                imagePreview = new ImagePreview()
                {
                    Image = Context.FrontIdImage,
                    Stream = Context.FrontIdStream,
                    EnableEdit = true
                };
                
                imagePreview.RetakeAction = async () =>
                {
                    var response = await Context.MediaHelper.MediaPickerAsync("ID", AzureCloudStorageContainer.Vehicles);
                
                    // A null response or missing file aborts before any front-ID state is changed.
                    if (response?.MediaFile is null)
                        return null;
                
                    Context.FrontIdStream = response.MediaFile;
                    Context.FrontIdPath.Value = Context.FrontIdStream.Path;
                    Context.FrontIdImage = ImageSource.FromStream(() => Context.FrontIdStream.GetStream());

                    // The option is read each time the retake runs, so switching it after the
                    // preview opens changes which code field the new upload lands in.
                    switch (Context.CarLicenseOwnerOptionsIndex)
                    {
                        case 1:
                            Context.AddVehicle.License.FrontIDImageCode = response.Image.ImageCode;
                            break;
                        case 2:
                            Context.AddVehicle.License.CompanyTaxCardFrontImageCode = response.Image.ImageCode;
                            break;
                    }
                    
                    imagePreview.Image = Context.FrontIdImage;
                    
                    return Context.FrontIdImage;
                };
            
                imagePreview.DeleteAction = () =>
                {
                    // The remote delete follows the current option and only runs for a non-blank
                    // code; clearing the code itself waits for the second switch.
                    switch (Context.CarLicenseOwnerOptionsIndex)
                    {
                        case 1:
                            if (!string.IsNullOrWhiteSpace(Context.AddVehicle.License?.FrontIDImageCode))
                                Context.MediaHelper.DeleteImageAsync(Context.AddVehicle.License.FrontIDImageCode, AzureCloudStorageContainer.Vehicles);
                            break;
                        case 2:
                            if (!string.IsNullOrWhiteSpace(Context.AddVehicle.License?.CompanyTaxCardFrontImageCode))
                                Context.MediaHelper.DeleteImageAsync(Context.AddVehicle.License.CompanyTaxCardFrontImageCode, AzureCloudStorageContainer.Vehicles);
                            break;
                    }
                    
                    // These shared local fields are cleared whatever the option value, even one
                    // neither switch handles.
                    Context.FrontIdImage = null;
                    Context.FrontIdStream = null;
                    Context.FrontIdPath.Value = null;
                    
                    switch (Context.CarLicenseOwnerOptionsIndex)
                    {
                        case 1:
                            Context.AddVehicle.License.FrontIDImageCode = null;
                            break;
                        case 2:
                            Context.AddVehicle.License.CompanyTaxCardFrontImageCode = null;
                            break;
                    }
                    
                    imagePreview.Image = null;
                };
            }

            // No front image yet sends the user straight to the picker; otherwise the preview page
            // opens with the object and its actions.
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

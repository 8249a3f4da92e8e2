/*
 * Submits an auto-care inspection for a vehicle. The selected image stream is uploaded to blob
 * storage first, and its returned code, the chosen date and, if missing, the vehicle code are
 * written into the context's inspection object before it is sent. A failed or rejected update just
 * hides the loading overlay and stops, with no message. On success the flow depends on where the
 * page was opened from: from vehicle details it confirms and goes back, otherwise it opens a
 * success page.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    internal  class SubmitAutoCareCommandHandler : BaseCommandHandler<AutoCareInspectionPageViewModel>
    {
        public SubmitAutoCareCommandHandler(AutoCareInspectionPageViewModel context) : base("Vehicle", nameof(SubmitAutoCareCommandHandler), context)
        {

        }

        protected override bool DoValidate()
        {
            // The handler runs only when the inspection image path passes its own validation
            // rules.
            return Context.InspectionResultsImagePath.Validate();
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading(AppResource.uploadingImages);
            var imageResponse = await Context.BlobService.UploadImageBlobAsync(Context.InspectionResultsStream, "autocare",AzureCloudStorageContainer.azurecloudstorage);
            Context.AutoCareInspection.ImageCode = imageResponse.ImageCode;
            Context.AutoCareInspection.InspectionDate = new DateTimeHandler(Context.SelectedInsuranceDate.Date,DateFormat.DateTime).Value;

            // Falls back to the context vehicle's code only when the inspection has none, so a
            // code that is already set is kept.
            if (string.IsNullOrEmpty(Context.AutoCareInspection.VehicleCode))
            {
                Context.AutoCareInspection.VehicleCode= Context.MyVehicle.VehicleCode;
            }
            var response = await Context.VehicleService.UpdateAutoCareInspection(Context.AutoCareInspection);
            // Any of three outcomes counts as failure: no response, a non-zero SuccessCode, or
            // Data being false.
            if (response == null || response.SuccessCode != 0 || !response.Data)
            {
                Context.HideLoading();
                return;
            }

            // The caller is identified by a navigation parameter whose key is the
            // VehicleDetailsPageViewModel type name; its presence means the user came from vehicle
            // details and only needs to return there.
            if (Context.NavParams != null && Context.NavParams.ContainsKey(nameof(VehicleDetailsPageViewModel)))
            {
                await Context.PageDialogService.DisplayAlertAsync(null,AppResource.submissionSuccessful,Core.FE.XAM.Resources.AppResource.ok);
                await Context.NavigationService.GoBackAsync();

            }
            else
            {
                // The leading "/" makes this an absolute Prism navigation, replacing the stack
                // with a new NavigationPage; make, model name and year are passed as strings for
                // the success page.
                await Context.NavigationService.NavigateAsync(
                    "/NavigationPage/Vehicle_AutoCareSubmissionSuccessful", new NavigationParameters()
                    {
                        { "Make", Context.MyVehicle.Make.Name },
                        { "Model", Context.MyVehicle.Model.Name },
                        { "Year", Context.MyVehicle.ManufactureYear.ToString() }
                    });
            }

            Context.HideLoading();
        }
    }
}

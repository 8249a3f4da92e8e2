/*
 * Saves an edited auto-care inspection. It first resolves the inspection image code, either by
 * uploading a newly picked photo or by reusing the code already stored on MyVehicle. It then
 * copies that code into the AutoCareInspection, AddVehicle and MyVehicle models held by the page
 * view model and sets the inspection date and vehicle code. Both vehicle models are cached in the
 * shared StateManager before the update call. On success the user's vehicles are reloaded, the
 * matching one replaces the cached MyVehicle, a confirmation is shown and the page navigates back.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Dalberex.Modules.Vehicle.Models.EditVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;

namespace Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands
{
    internal sealed class EditVehicleAutoCareInspectionCommandHandler :
        BaseCommandHandler<AutoCareInspectionPageViewModel>
    {
        public EditVehicleAutoCareInspectionCommandHandler(AutoCareInspectionPageViewModel context) : base("Vehicle", nameof(EditVehicleAutoCareInspectionCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            // A stream is present only when a new photo was picked; without one, the code already
            // on MyVehicle's inspection image is reused, so an unchanged image keeps its existing
            // code.
            if (Context.InspectionResultsStream != null)
            {
                var inspectionImageUploadResponse =
                    await Context.BlobService.UploadImageBlobAsync(Context.InspectionResultsStream, "autocare",
                        AzureCloudStorageContainer.ImagesTwo);
                Context.AutoCareInspection.ImageCode = inspectionImageUploadResponse.ImageCode;
            }
            else
            {
                Context.AutoCareInspection.ImageCode = Context.MyVehicle!.AutoCareInspection!.Image!.ImageCode;
            }

            Context.AddVehicle.AutoCareInspection.ImageCode = Context.AutoCareInspection.ImageCode;

            // When MyVehicle's inspection has no Image object, a new one is created with the code,
            // so the cached MyVehicle always ends up with the same image code as AddVehicle.
            if (Context.MyVehicle!.AutoCareInspection!.Image != null)
            {
                Context.MyVehicle.AutoCareInspection.Image.ImageCode = Context.AddVehicle.AutoCareInspection.ImageCode;
            }
            else
            {
                Context.MyVehicle.AutoCareInspection.Image = new Image { ImageCode = Context.AddVehicle.AutoCareInspection.ImageCode };
            }

            // The selected date goes through DateTimeHandler with the Timestamp format before it
            // is sent.
            Context.AutoCareInspection.InspectionDate =
                new DateTimeHandler(Context.SelectedInsuranceDate, DateFormat.Timestamp).Value;

            // A non-empty AddVehicle code wins, and a null or empty one falls back to MyVehicle's;
            // this same code is the key used to find the refreshed vehicle after the update.
            Context.AutoCareInspection.VehicleCode = !string.IsNullOrEmpty(Context.AddVehicle.VehicleCode)
                ? Context.AddVehicle.VehicleCode
                : Context.MyVehicle.VehicleCode;

            // Both models are cached before the service call, so the StateManager keeps these
            // edits even when the update fails.
            Singleton<StateManager>.Instance.SetItem("AddVehicle", Context.AddVehicle);
            Singleton<StateManager>.Instance.SetItem("MyVehicle", Context.MyVehicle);

            var response = await Context.VehicleService.UpdateAutoCareInspection(Context.AutoCareInspection);
            // A response that is not a success leaves the page open, without the refresh or the
            // success message.
            if (response == null || response.SuccessCode != 0 || !response.Data)
            {
                Context.HideLoading();
                return;
            }

            // The list is fetched again so the cached MyVehicle reflects what the server returns;
            // if no vehicle has the code, FirstOrDefault gives null and null is cached.
            var myVehicles = await Context.VehicleService.GetMyVehicles();

            var myVehicle =
                myVehicles.Data.FirstOrDefault(v => v.VehicleCode == Context.AutoCareInspection.VehicleCode);

            Singleton<StateManager>.Instance.SetItem("MyVehicle", myVehicle);

            await Context.PageDialogService.DisplayAlertAsync(
                AppResource.dataUpdateTitle,
                AppResource.updateSuccessMessage,
                Core.FE.XAM.Resources.AppResource.ok);

            await Context.NavigationService.GoBackAsync();

            Context.HideLoading();
        }

        protected override bool DoValidate()
        {
            // Both validators run before their results are combined, so each field is checked even
            // when the other one fails.
            var insuranceDateIsValidated = Context.InsuranceDateValue.Validate();
            var inspectionResultsImagePathIsValidated = Context.InspectionResultsImagePath.Validate();
            return inspectionResultsImagePathIsValidated
                   && insuranceDateIsValidated;
        }
    }
}

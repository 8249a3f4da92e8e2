/*
 * Saves a non-standard insurance entry for the page's current vehicle, then opens the
 * submission-successful page. DoHandle builds an AddPartialInsurance from the provider text, the
 * scan code and an optional expiry date, and sends it through VehicleService. It then removes the
 * "Insurance" item from the StateManager singleton and refetches the vehicle list to replace
 * Context.MyVehicle. Finally it shows an alert and navigates. DoValidate checks the provider,
 * expiry date and scan path fields.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class SubmitVehicleInsuranceCommandHandler : BaseCommandHandler<AddInsurancePolicyPageViewModel>
    {
        public SubmitVehicleInsuranceCommandHandler(AddInsurancePolicyPageViewModel context) : base(nameof(Vehicle), nameof(SubmitVehicleInsuranceCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            // If editing is not allowed, nothing is sent or navigated; the loading indicator is
            // only shown and then hidden.
            if (Context.IsUserAllowedToEdit)
            {
                string expiryDate = null;
                string imageCode = Context.PolicyScanCode;
                string insuranceProviderName = Context.InsuranceProviderText.Value;

                // With no selected date, expiryDate stays null and the payload carries no expiry
                // date.
                if (Context.SelectedExpiryDate.HasValue)
                {
                    expiryDate = new DateTimeHandler(Context.SelectedExpiryDate.Value, DateFormat.DD_MM_YYYY).Value;
                }

                // The vehicle code goes on both the wrapper and the inner EditInsurance;
                // IsStandardInsurance is always false here.
                var insuranceModel = new AddPartialInsurance
                {
                    Insurance = new EditInsurance
                    {
                        IsStandardInsurance = false,
                        VehicleCode = Context.MyVehicle.VehicleCode,
                        ImageCode = imageCode,
                        InsuranceProvider = insuranceProviderName,
                        ExpiryDate = expiryDate,
                    },
                    VehicleCode = Context.MyVehicle.VehicleCode,
                };

                await Context.VehicleService.AddVehicleInsurance(insuranceModel);

                Context.IsPageSubmitted = true;
                Singleton<StateManager>.Instance.DeleteItem("Insurance");

                // FirstOrDefault yields null when no refetched vehicle has the current code, and
                // that value is both stored on the context and passed to the next page.
                BaseResponse<System.Collections.Generic.List<Models.MyVehicle.MyVehicle>> myVehicles = await Context.VehicleService.GetMyVehicles();
                Models.MyVehicle.MyVehicle vehicle = myVehicles.Data.FirstOrDefault(v => v.VehicleCode == Context.MyVehicle.VehicleCode);
                Context.MyVehicle = vehicle;

                await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle, AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
                await Context.NavigationService.NavigateAsync("Vehicle_AddVehicleSubmissionSuccessful", new NavigationParameters { { "Vehicle", vehicle } });
            }

            Context.HideLoading();
        }

        /// <summary>
        /// Uses &amp; rather than &amp;&amp; so all three Validate calls run; an invalid provider
        /// still lets the date and scan path be checked, and the result is false.
        /// </summary>
        protected override bool DoValidate()
        {
            bool isInsuranceProvidedValid = Context.InsuranceProviderText.Validate();
            bool isExpiryDateValid = Context.SelectedExpiryDateValue.Validate();
            bool isPolicyScanPathValid = Context.PolicyScanPath.Validate();

            return isInsuranceProvidedValid & isExpiryDateValid & isPolicyScanPathValid;
        }
    }
}

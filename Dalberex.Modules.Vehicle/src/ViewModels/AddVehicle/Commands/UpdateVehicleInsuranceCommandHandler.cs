/*
 * Updates the insurance for the page's current vehicle when the user may edit. It fills an
 * Insurance model from the provider text, the optional expiry date and the scan code, then copies
 * it into an AddPartialInsurance. It sends that through VehicleService and clears the "Insurance"
 * state item. Then it alerts success and navigates two levels back. DoValidate checks the same
 * three fields.
 */
using System;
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
    internal sealed class UpdateVehicleInsuranceCommandHandler : BaseCommandHandler<AddInsurancePolicyPageViewModel>
    {
        public UpdateVehicleInsuranceCommandHandler(AddInsurancePolicyPageViewModel context) : base(nameof(Vehicle), nameof(AddInsurancePolicyPageViewModel), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();
            
            if (Context.IsUserAllowedToEdit)
            {
                // This model only stages the values; what is sent is the EditInsurance built from
                // it below.
                var insuranceModel = new Insurance
                {
                    ProviderName = Context.InsuranceProviderText.Value,
                };

                // ExpiryDate stays unset when no date is selected.
                if (Context.SelectedExpiryDate.HasValue)
                {
                    insuranceModel.ExpiryDate = new DateTimeHandler(Context.SelectedExpiryDate.Value, DateFormat.DD_MM_YYYY).Value;
                }

                insuranceModel.ImageCode = Context.PolicyScanCode;

                // IsStandardInsurance is not assigned here, so it keeps whatever EditInsurance
                // defaults to.
                var partialModel = new AddPartialInsurance
                {
                    Insurance = new EditInsurance
                    {
                        InsuranceProvider = insuranceModel.ProviderName,
                        VehicleCode = Context.MyVehicle.VehicleCode,
                        ExpiryDate = insuranceModel.ExpiryDate,
                        ImageCode = insuranceModel.ImageCode,
                    },
                    VehicleCode = Context.MyVehicle.VehicleCode,
                };

                await Context.VehicleService.AddVehicleInsurance(partialModel);

                Context.IsPageSubmitted = true;
                Singleton<StateManager>.Instance.DeleteItem("Insurance");

                await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle, AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
                // The vehicle list is not reloaded; the handler goes back two levels instead of
                // opening a success page.
                await Context.NavigationService.NavigateAsync("../../");
            }

            Context.HideLoading();
        }

        /// <summary>
        /// &amp; keeps all three validators running even after one fails.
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

/*
 * Handles the next-step action of the insurance package choice page. Depending on the selected
 * package and the page's form mode, it registers insurance with the vehicle service and then opens
 * another page or returns to the previous one. Package Id 0 is handled first, whatever the mode,
 * and every other package branches on FormMode. The loading indicator is shown at entry and hidden
 * in the finally block, so it is cleared on every exit, including early returns and thrown
 * exceptions.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Enums;
using Dalberex.Common.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Prism.Navigation;
using Insurance = Dalberex.Common.Models.MyVehicle.Insurance;

// ReSharper disable once CheckNamespace;
namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class InsurancePackageChoiceNextStepCommandHandler : BaseCommandHandler<InsurancePackageChoicePageViewModel>
    {
        public InsurancePackageChoiceNextStepCommandHandler(InsurancePackageChoicePageViewModel context) : base("Vehicle",
            "InsurancePackageChoiceNextStepCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            try
            {
            // With no package selected, nothing is sent and no navigation happens; the loading
            // indicator is only shown and hidden.
            if (Context.SelectedInsurancePackageType is not null)
            {
                var parameters = new NavigationParameters();
                var pageName = string.Empty;

                // Package Id 0 registers a standard insurance for the vehicle and opens the
                // insurance information page. Unlike the other branches, it neither sets
                // IsPageSubmitted nor deletes the saved "InsurancePackageIndex" state.
                if (Context.SelectedInsurancePackageType.Id == 0)
                {
                    pageName = "Vehicle_ElmeliaInsuranceInformation";
                    // The choice page mode maps one-to-one onto the information page mode; any
                    // other value throws before the request is sent.
                    parameters.Add("ElmeliaInsuranceInformationPageMode", Context.FormMode switch
                    {
                        InsurancePackageChoicePageMode.None => ElmeliaInsuranceInformationPageMode.None,
                        InsurancePackageChoicePageMode.New => ElmeliaInsuranceInformationPageMode.New,
                        InsurancePackageChoicePageMode.Edit => ElmeliaInsuranceInformationPageMode.Edit,
                        _ => throw new ArgumentOutOfRangeException()
                    });

                    parameters.Add("Vehicle", Context.Vehicle);
                    // The request carries only the standard flag and the vehicle code; with a null
                    // Vehicle both codes are null.
                    var addVehicleInsuranceRequest = new AddPartialInsurance
                    {
                        Insurance = new EditInsurance
                        {
                            IsStandardInsurance = true,
                            VehicleCode = Context.Vehicle?.VehicleCode,
                        },

                        VehicleCode = Context.Vehicle?.VehicleCode
                    };

                    // Navigation waits for this request to finish, so an exception from it leaves
                    // the user on this page.
                    await Context.VehicleService.AddVehicleInsurance(addVehicleInsuranceRequest);
                    await NavigationService.NavigateAsync(pageName, parameters);

                    return;
                }

                // Every branch below that leaves the page first sets IsPageSubmitted and deletes
                // "InsurancePackageIndex" from StateManager. None does nothing, and an undefined
                // mode throws.
                switch (Context.FormMode)
                {
                    case InsurancePackageChoicePageMode.New:
                        pageName = "Vehicle_OwnInsuranceInformation";
                        parameters.Add("OwnInsuranceInformationPageMode", OwnInsuranceInformationPageMode.New);
                        parameters.Add("Vehicle", Context.Vehicle);
                        Context.IsPageSubmitted = true;
                        Singleton<StateManager>.Instance.DeleteItem("InsurancePackageIndex");
                        await NavigationService.NavigateAsync(pageName, parameters);

                        break;

                    case InsurancePackageChoicePageMode.Edit:

                        // When the vehicle already has an insurance document, its verification
                        // status decides the route and no request is sent.
                        if (Context.Vehicle?.InsuranceDocument is not null)
                        {
                            if (Context.Vehicle is {InsuranceDocument: {VerificationStatus: not InsuranceVerification.Verified}})
                            {
                                pageName = "Vehicle_AddInsurancePolicy";
                                parameters.Add("Vehicle", Context.Vehicle);
                                // Expired opens the policy page in New mode and also passes the
                                // Expired status; any other unverified status, such as Rejected,
                                // opens it in Edit mode.
                                if (Context.Vehicle.InsuranceDocument.VerificationStatus == InsuranceVerification.Expired)
                                {
                                    parameters.Add("AddInsurancePolicyPageMode", AddInsurancePolicyPageMode.New);
                                    parameters.Add("VerificationStatus", InsuranceVerification.Expired);
                                }
                                else
                                {
                                    parameters.Add("AddInsurancePolicyPageMode", AddInsurancePolicyPageMode.Edit);
                                }


                                Context.IsPageSubmitted = true;
                                Singleton<StateManager>.Instance.DeleteItem("InsurancePackageIndex");
                                await NavigationService.NavigateAsync(pageName, parameters);

                                break;
                            }

                            // A verified document needs no new policy, so the page just goes back.
                            Context.IsPageSubmitted = true;
                            Singleton<StateManager>.Instance.DeleteItem("InsurancePackageIndex");
                            await Context.NavigationService.GoBackAsync();
                            break;
                        }

                        // Without a local document, the current one is fetched from the service by
                        // vehicle code.
                        BaseResponse<Insurance> insurance =
                            await Context.VehicleService.GetInsuranceDocument(Context.Vehicle.VehicleCode);

                        // Expired, Rejected or NotSubmitted send the user to upload a policy in
                        // EditInsuranceOnly mode, with the fetched document passed along.
                        if (insurance.Data.VerificationStatus is InsuranceVerification.Expired or InsuranceVerification.Rejected or InsuranceVerification.NotSubmitted)
                        {
                            pageName = "Vehicle_AddInsurancePolicy";
                            parameters.Add("Vehicle", Context.Vehicle);
                            parameters.Add("Insurance", insurance.Data);
                            parameters.Add("AddInsurancePolicyPageMode", AddInsurancePolicyPageMode.EditInsuranceOnly);
                            Context.IsPageSubmitted = true;
                            Singleton<StateManager>.Instance.DeleteItem("InsurancePackageIndex");
                            await NavigationService.NavigateAsync(pageName, parameters);

                            break;
                        }

                        // For any other status, the fetched provider, image code and expiry date
                        // are resubmitted as a non-standard insurance for this vehicle before
                        // going back.
                        var addVehicleInsuranceRequestEdit = new AddPartialInsurance
                        {
                            Insurance = new EditInsurance
                            {
                                IsStandardInsurance = false,
                                InsuranceProvider = insurance.Data.ProviderName,
                                ImageCode = insurance.Data.Image.ImageCode,
                                ExpiryDate = insurance.Data.ExpiryDate,
                                VehicleCode = Context.Vehicle.VehicleCode,
                            },

                            VehicleCode = Context.Vehicle.VehicleCode
                        };

                        await Context.VehicleService.AddVehicleInsurance(addVehicleInsuranceRequestEdit);

                        Context.IsPageSubmitted = true;
                        Singleton<StateManager>.Instance.DeleteItem("InsurancePackageIndex");
                        await NavigationService.GoBackAsync();
                        break;

                    case InsurancePackageChoicePageMode.None:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();

                }
            }
            }
            finally
            {
                Context.HideLoading();
            }
        }
    }
}

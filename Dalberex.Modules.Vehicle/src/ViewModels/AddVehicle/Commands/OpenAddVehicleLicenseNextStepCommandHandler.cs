/*
 * Submits the vehicle license form and routes the owner onward: to identity verification when
 * their national ID has not been submitted, otherwise to the insurance package choice in New mode.
 * The owner profile is requested at the start and awaited only after the license work, so both
 * requests run at the same time. IsPageSubmitted keeps the license from being sent twice when the
 * step is repeated. DoValidate requires the text fields and the license images, plus extra
 * document images for some owner options.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.FileSelection;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.DataSources;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Prism.Navigation;

// ReSharper disable once CheckNamespace
namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    public sealed class OpenAddVehicleLicenseNextStepCommandHandler : BaseCommandHandler<AddVehicleLicensePageViewModel>
    {
        public OpenAddVehicleLicenseNextStepCommandHandler(AddVehicleLicensePageViewModel context) : base("Vehicle",
            "OpenAddVehicleLicenseNextStepCommandHandler", context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            try
            {
                UserSettings userSettings = await Context.UserSettingsManager.GetSettings();

                // Started but not awaited here, so the profile request overlaps with the license
                // submission below.
                Task<BaseResponse<Common.Models.Profile.OwnerProfile>> ownerProfileTask =
                    Context.IdentityService.GetOwnerProfile(userSettings.UserId);

                // Only the first submission builds and sends the license. Once IsPageSubmitted is
                // true, repeating the step just awaits the profile and navigates again.
                if (!Context.IsPageSubmitted)
                {
                    Context.AddVehicle.ClientReferenceNumber = RandomNumber.Generate();

                    Context.AddVehicle.License.PlateNumber = Context.LicenseNumber.Value;
                    Context.AddVehicle.ChassisNumber = Context.ChassisNumber.Value;
                    // The ! operators rely on an expiry date and a city being selected; the date
                    // is formatted as year-month-day.
                    Context.AddVehicle.License.ExpiryDate = new DateTimeHandler(Context.SelectedExpiryDate!.Value,
                        DateFormat.YearMonthDay).Value;
                    Context.AddVehicle.License.CityCode = Context.SelectedCity!.CityCode;

                    // The owner option index sets the flags. Index 2 sets OwnedByCompany, index 1
                    // leaves both flags false, and any other value, such as 0, sets
                    // OwnerCarLicense.
                    var licenseForm = new CarLicense
                    {
                        VehicleCode = Context.AddVehicle.VehicleCode,
                        CityCode = Context.AddVehicle.License.CityCode,
                        FrontImageCode = Context.AddVehicle.License.FrontImageCode,
                        BackImageCode = Context.AddVehicle.License.BackImageCode,
                        ExpiryDate = Context.AddVehicle.License.ExpiryDate,
                        PlateNumber = Context.AddVehicle.License.PlateNumber,
                        ChassisNumber = Context.AddVehicle.ChassisNumber,
                        OwnerCarLicense = Context.CarLicenseOwnerOptionsIndex is not 1 and not 2,
                        OwnedByCompany = Context.CarLicenseOwnerOptionsIndex is 2,
                    };

                    // Index 1 adds the ID card images and index 2 the company tax card and
                    // commercial record images; other indexes add no extra images.
                    if (Context.CarLicenseOwnerOptionsIndex is 1)
                    {
                        licenseForm.FrontIDImageCode = Context.AddVehicle.License.FrontIDImageCode;
                        licenseForm.BackIDImageCode = Context.AddVehicle.License.BackIDImageCode;
                    }

                    if (Context.CarLicenseOwnerOptionsIndex is 2)
                    {
                        licenseForm.CompanyTaxCardFrontImageCode = Context.AddVehicle.License.CompanyTaxCardFrontImageCode;
                        licenseForm.CompanyTaxCardBackImageCode = Context.AddVehicle.License.CompanyTaxCardBackImageCode;
                        licenseForm.CompanyCommercialRecordImageCode = Context.AddVehicle.License.CompanyCommercialRecordImageCode;
                    }

                    await Context.VehicleService.AddVehicleLicense(licenseForm);

                    // The vehicle list is reloaded after the license is added, and MyVehicle
                    // becomes the entry with the same code. If no code matches, MyVehicle is null
                    // and is passed on as null.
                    Task<BaseResponse<List<MyVehicle>>> myVehiclesTask =
                        Context.VehicleService.GetMyVehicles();

                    BaseResponse<List<MyVehicle>> myVehicles = await myVehiclesTask;

                    MyVehicle? vehicle =
                        myVehicles.Data.FirstOrDefault(vehicle => vehicle.VehicleCode == Context.AddVehicle.VehicleCode);

                    Context.MyVehicle = vehicle;

                    // Records in shared state that a car has been added.
                    Singleton<StateManager>.Instance.SetItem("IsCarOwnerCarAdded", true);
                }

                BaseResponse<Common.Models.Profile.OwnerProfile> ownerProfile = await ownerProfileTask;

                // Set before navigating, on both routes, so repeating this step skips
                // resubmission.
                Context.IsPageSubmitted = true;

                // A missing national ID, or one whose integer status equals NotSubmitted, sends
                // the user to account verification instead of the insurance choice.
                if (ownerProfile.Data.NationalId is null ||
                    ownerProfile.Data.NationalId.VerificationStatus == (int)VerificationStatus.NotSubmitted)
                {
                    await NavigationService.NavigateAsync("Identity_VerifyAccount");

                    return;
                }

                await NavigationService.NavigateAsync("Vehicle_InsurancePackageChoice",
                    new NavigationParameters
                    {
                        {
                            "InsurancePackageChoicePageMode", InsurancePackageChoicePageMode.New
                        },
                        { "Vehicle", Context.MyVehicle }
                    });
            }
            finally
            {
                Context.HideLoading();
            }
        }

        protected override bool DoValidate()
        {
            // All three Validate calls run before the result is combined, so none is skipped when
            // another fails.
            bool licenseNumberValidated = Context.LicenseNumber.Validate();
            bool chassisNumberValidated = Context.ChassisNumber.Validate();
            bool expiryDateValidated = Context.ExpiryDateValue.Validate();

            bool frontIdValidated = true;
            bool backIdValidated = true;
            bool commercialRegisterValidated = true;

            // Options 1 and 2 both need front and back ID images; option 2 also needs the
            // commercial register image.
            if (Context.CarLicenseOwnerOptionsIndex is 1 or 2)
            {
                frontIdValidated = Context.FrontIdStream is not null;
                backIdValidated = Context.BackIdStream is not null;
            }

            if (Context.CarLicenseOwnerOptionsIndex is 2)
            {
                commercialRegisterValidated = Context.CommercialRegisterStream is not null;
            }

            // True only when all eight conditions hold: the three fields, both license images and
            // the option-dependent images.
            return licenseNumberValidated &
                   chassisNumberValidated &
                   expiryDateValidated &
                   Context.FrontLicenseStream is not null &&
                   Context.BackLicenseStream is not null &
                   frontIdValidated &
                   backIdValidated &
                   commercialRegisterValidated;
        }
    }
}

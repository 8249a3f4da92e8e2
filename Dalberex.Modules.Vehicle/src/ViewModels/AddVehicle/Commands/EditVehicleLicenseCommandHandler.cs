/*
 * Saves edits to a vehicle's license from the license page. DoHandle copies the form into the
 * shared AddVehicle model and stores it in StateManager. It then builds an EditLicense request
 * from that model and sends it through VehicleService, and tracks the submission in Segment.
 * Finally it reloads the user's vehicles to cache the updated one as MyVehicle, confirms with an
 * alert and goes back. DoValidate checks the form fields, adding ID and company document images
 * according to the chosen owner option. SetInputOnAddVehicleModel must run before either Create
 * method, because those read only from AddVehicle.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Logging;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Security;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Converters;
using Dalberex.Common.Extensions;
using Dalberex.Common.Helpers;
using Dalberex.Common.Managers;
using Dalberex.Common.Services;
using Dalberex.Modules.Vehicle.Managers;
using Dalberex.Modules.Vehicle.Models.EditVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Dalberex.Modules.Vehicle.Resources;
using CoreAppResource = Core.FE.XAM.Resources.AppResource;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class EditVehicleLicenseCommandHandler : BaseCommandHandler<AddVehicleLicensePageViewModel>
    {
        public EditVehicleLicenseCommandHandler(AddVehicleLicensePageViewModel context) : base(nameof(Vehicle), nameof(EditVehicleLicenseCommandHandler), context) { }

        /// <summary>
        /// Copies the form values onto Context.AddVehicle. For each image slot with no newly
        /// captured stream, the code from the saved vehicle's license is carried over so the
        /// unchanged image stays attached; a saved slot with no image gives null.
        /// </summary>
        private void SetInputOnAddVehicleModel()
        {
            Context.AddVehicle.License.PlateNumber = Context.LicenseNumber.Value;
            Context.AddVehicle.ChassisNumber = Context.ChassisNumber.Value;
            // With no date selected, the expiry falls back to the current time.
            Context.AddVehicle.License.ExpiryDate = new DateTimeHandler(Context.SelectedExpiryDate ?? System.DateTime.Now).Value;
            Context.AddVehicle.License.CityCode = Context.SelectedCity.CityCode;
            if (Context.FrontLicenseStream == null)
                Context.AddVehicle.License.FrontImageCode = Context.MyVehicle.License.FrontImage?.ImageCode;
            if (Context.BackLicenseStream == null)
                Context.AddVehicle.License.BackImageCode = Context.MyVehicle.License.BackImage?.ImageCode;

            if (Context.CarLicenseOwnerOptionsIndex == 1)
            {
                if (Context.FrontIdStream == null)
                    Context.AddVehicle.License.FrontIDImageCode = Context.MyVehicle.License.FrontIDImage?.ImageCode;
                if (Context.BackIdStream == null)
                    Context.AddVehicle.License.BackIDImageCode = Context.MyVehicle.License.BackIDImage?.ImageCode;
            }

            // Under option 2, the FrontIdStream and BackIdStream slots stand for the two sides of
            // the company tax card, and the commercial register has its own stream.
            if (Context.CarLicenseOwnerOptionsIndex == 2)
            {
                if (Context.FrontIdStream == null)
                    Context.AddVehicle.License.CompanyTaxCardFrontImageCode =
                        Context.MyVehicle.License.CompanyTaxCardFrontImage?.ImageCode;
                if (Context.BackIdStream == null)
                    Context.AddVehicle.License.CompanyTaxCardBackImageCode =
                        Context.MyVehicle.License.CompanyTaxCardBackImage?.ImageCode;
                if (Context.CommercialRegisterStream == null)
                    Context.AddVehicle.License.CompanyCommercialRecordImageCode =
                        Context.MyVehicle.License.CompanyCommercialRecordImage?.ImageCode;
            }
        }

        /// <summary>
        /// Builds a CarLicense from AddVehicle, using the same fields and owner flags as
        /// CreateEditLicenseFromInput.
        /// </summary>
        private CarLicense CreateCarLicenseFromInput()
        {
            var license = new CarLicense
            {
                VehicleCode = Context.AddVehicle.VehicleCode,
                CityCode = Context.AddVehicle.License.CityCode,
                FrontImageCode = Context.AddVehicle.License.FrontImageCode,
                BackImageCode = Context.AddVehicle.License.BackImageCode,
                ExpiryDate = Context.AddVehicle.License.ExpiryDate,
                PlateNumber = Context.AddVehicle.License.PlateNumber,
                ChassisNumber = Context.AddVehicle.ChassisNumber,

                OwnerCarLicense = Context.CarLicenseOwnerOptionsIndex is not (1 or 2),
                OwnedByCompany = Context.CarLicenseOwnerOptionsIndex is 2,
            };

            if (Context.CarLicenseOwnerOptionsIndex == 1)
            {
                license.FrontIDImageCode = Context.AddVehicle.License.FrontIDImageCode;
                license.BackIDImageCode = Context.AddVehicle.License.BackIDImageCode;
            }

            if (Context.CarLicenseOwnerOptionsIndex == 2)
            {
                license.CompanyTaxCardFrontImageCode = Context.AddVehicle.License.FrontIDImageCode;
                license.CompanyTaxCardBackImageCode =  Context.AddVehicle.License.BackIDImageCode;
                license.CompanyCommercialRecordImageCode = Context.AddVehicle.License.CompanyCommercialRecordImageCode;
            }

            return license;
        }

        private EditLicense CreateEditLicenseFromInput()
        {
            // The owner flags follow the option index: 0 gives OwnerCarLicense true and
            // OwnedByCompany false, 1 gives both false, and 2 gives only OwnedByCompany true. Any
            // other index counts like 0.
            var license = new EditLicense
            {
                VehicleCode = Context.AddVehicle.VehicleCode,
                CityCode = Context.AddVehicle.License.CityCode,
                FrontImageCode = Context.AddVehicle.License.FrontImageCode,
                BackImageCode = Context.AddVehicle.License.BackImageCode,
                ExpiryDate = Context.AddVehicle.License.ExpiryDate,
                PlateNumber = Context.AddVehicle.License.PlateNumber,
                ChassisNumber = Context.AddVehicle.ChassisNumber,

                OwnerCarLicense = Context.CarLicenseOwnerOptionsIndex is not (1 or 2),
                OwnedByCompany = Context.CarLicenseOwnerOptionsIndex is 2,
            };

            // Document codes are set only for the option that uses them, so the other option's
            // fields stay unset in the request.
            if (Context.CarLicenseOwnerOptionsIndex == 1)
            {
                license.FrontIDImageCode = Context.AddVehicle.License.FrontIDImageCode;
                license.BackIDImageCode = Context.AddVehicle.License.BackIDImageCode;
            }

            if (Context.CarLicenseOwnerOptionsIndex == 2)
            {
                license.CompanyTaxCardFrontImageCode = Context.AddVehicle.License.FrontIDImageCode;
                license.CompanyTaxCardBackImageCode = Context.AddVehicle.License.BackIDImageCode;
                license.CompanyCommercialRecordImageCode = Context.AddVehicle.License.CompanyCommercialRecordImageCode;
            }

            return license;
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading(null);
            SetInputOnAddVehicleModel();
            // AddVehicle is stored before the request is sent, so the cached copy already holds
            // the edited values when the update call runs.
            StateManager.Instance.SetItem("AddVehicle", Context.AddVehicle);

            var vehicleLicenseRequest = CreateEditLicenseFromInput();
            await Context.VehicleService.UpdateVehicleLicense(vehicleLicenseRequest);

            var userSettings = await Context.UserSettingsManager.GetSettings();
            // The event carries the user's Segment properties plus the vehicle code.
            Segment.Analytics.Client.Track(UserSessionHelper.GetSanitizedUserSettingsSegmentId(userSettings), "Car License Submitted", ModelToSegmentPropertiesConverter.GetUserDataProperties(userSettings).Add("VehicleCode", Context.AddVehicle.VehicleCode).Flatten(), Dalberex.Common.Settings.Settings.SegmentContext);

            var myVehicleResponse = await Context.VehicleService.GetMyVehicles();
            // FirstOrDefault caches null as MyVehicle when the refreshed list has no vehicle with
            // this code.
            var vehicle = myVehicleResponse.Data.FirstOrDefault(v => v.VehicleCode == Context.AddVehicle.VehicleCode);
            StateManager.Instance.SetItem("MyVehicle", vehicle);

            await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle, AppResource.updateSuccessMessage, CoreAppResource.ok);
            // The loading indicator is hidden only after the alert is dismissed and the back
            // navigation completes.
            await Context.NavigationService.GoBackAsync();
            Context.HideLoading();
        }

        /// <summary>
        /// Each Validate result is stored in its own variable before the results are combined, so
        /// the &amp;&amp; chain never short-circuits a check and every field is validated even
        /// after one fails.
        /// </summary>
        protected override bool DoValidate()
        {
            var isFrontImageValid = Context.FrontLicensePath.Validate();
            var isBackImageValid = Context.BackLicensePath.Validate();
            var iSelectedCityValid = Context.SelectedCityName.Validate();
            var isVehicleLicenseValid = Context.LicenseNumber.Validate();
            var isChasisNumberValid = Context.ChassisNumber.Validate();
            var isExpiryDateValid = Context.ExpiryDateValue.Validate();

            var isFrontIdValid = true;
            var isBackIdValid = true;
            var isCommericalRecordValid = true;

            // Options 1 and 2 require both ID slot images, and option 2 also requires the
            // commercial register; any other option checks none of them.
            if (Context.CarLicenseOwnerOptionsIndex is 1 or 2)
            {
                isFrontIdValid = Context.FrontIdPath.Validate();
                isBackIdValid = Context.BackIdPath.Validate();
            }

            if (Context.CarLicenseOwnerOptionsIndex is 2)
                isCommericalRecordValid = Context.CommercialRegisterPath.Validate();

            return isVehicleLicenseValid
                   && iSelectedCityValid
                   && isChasisNumberValid
                   && isExpiryDateValid
                   && isFrontImageValid
                   && isBackImageValid
                   && isFrontIdValid
                   && isBackIdValid
                   && isCommericalRecordValid;
        }
    }
}

/*
 * Saves edits to a vehicle's basic details. The entered engine size, selected make, model,
 * manufacture year, odometer range and transmission index are copied onto AddVehicle, which is
 * cached in the StateManager and wrapped in an EditVehicle request. On success the vehicle list is
 * reloaded, the vehicle with the edited code is cached as MyVehicle, a confirmation is shown and
 * the page navigates back; otherwise only the loader is hidden. DoValidate checks each field,
 * including that the year has a name, which DoHandle then parses.
 */
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Dalberex.Modules.Vehicle.Models.EditVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;

namespace Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands
{
    internal sealed class EditVehicleInfoCommandHandler : BaseCommandHandler<AddVehicleInfoPageViewModel>
    {
        public EditVehicleInfoCommandHandler(AddVehicleInfoPageViewModel context) : base("Vehicle", nameof(EditVehicleInfoCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading();

            // int.Parse throws on blank or non-numeric text. For example, "1600" gives 1600 but
            // "1.6" throws, so the Cc check in DoValidate is what guards this line.
            Context.AddVehicle.Cc = int.Parse(Context.Cc.Value);
            // Make and model use null-conditional access, so a missing selection stores null
            // instead of throwing; year and range are read directly.
            Context.AddVehicle.MakeCode = Context.SelectedMake?.MakeCode;
            Context.AddVehicle.ModelCode = Context.SelectedModel?.ModelCode;
            // The year comes from its display name, so a name of "2018" gives 2018; DoValidate
            // rejects a null or empty name.
            Context.AddVehicle.ManufactureYear = int.Parse(Context.SelectedYear.Name);
            Context.AddVehicle.OdometerRangeCode = Context.SelectedRange.OdometerRangeCode;
            // The transmission is stored as the picker's selected index, not as a code.
            Context.AddVehicle.TransmissionType = Context.SelectedTransmissionTypeIndex;

            Singleton<StateManager>.Instance.SetItem("AddVehicle", Context.AddVehicle);

            var editedVehicle = new Models.EditVehicle.EditVehicle(Context.AddVehicle);
            var response = await Context.VehicleService.EditVehicle(editedVehicle);
            // A response that is not a success leaves the page open, without the refresh or the
            // success message.
            if (response == null || response.SuccessCode != 0 || !response.Data)
            {
                Context.HideLoading();
                return;
            }

            var myVehicles = await Context.VehicleService.GetMyVehicles();

            // The lookup uses the code carried by the edit request; when no vehicle matches, null
            // is cached.
            var myVehicle =
                myVehicles.Data.FirstOrDefault(v => v.VehicleCode == editedVehicle.VehicleCode);

            Singleton<StateManager>.Instance.SetItem("MyVehicle", myVehicle);

            await Context.PageDialogService.DisplayAlertAsync(
                Resources.AppResource.dataUpdateTitle,
                Resources.AppResource.updateSuccessMessage,
                Core.FE.XAM.Resources.AppResource.ok);

            await Context.NavigationService.GoBackAsync();

            Context.HideLoading();
        }

        protected override bool DoValidate()
        {
            var inputIsValidated = Context.Cc.Validate();
            var selectedMakeNameIsValidated = Context.SelectedMakeName.Validate();
            var selectedModelNameIsValidated = Context.SelectedModelName.Validate();
            var selectedRangeValueIsValidated = Context.SelectedRangeValue.Validate();
            var selectedYearValueIsValidated = Context.SelectedYearValue.Validate();
            var selectedTransmissionNameIsValidated = Context.SelectedTransmissionName.Validate();
            
            // Every validator has already run at this point; the year-name check matches the
            // int.Parse in DoHandle, which would throw on an empty name.
            return inputIsValidated
                   && selectedMakeNameIsValidated
                   && selectedModelNameIsValidated
                   && selectedRangeValueIsValidated
                   && selectedYearValueIsValidated
                   && !string.IsNullOrEmpty(Context.SelectedYear?.Name)
                   && selectedTransmissionNameIsValidated;
        }
    }
}

/*
 * Copies the choices made on the vehicle info page into the view model's AddVehicle draft, stores
 * the draft in StateManager and opens the images page in new mode. If the draft has no vehicle
 * code yet, DoHandle first creates a base vehicle through VehicleService and keeps the returned
 * code. If the draft already has a code, that call is skipped, so submitting again reuses the
 * code. DoValidate checks the cc, make, model, range, year and transmission entries. DoHandle
 * reads SelectedMake, SelectedYear and SelectedRange without null checks, so it depends on those
 * being set.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations.Rules;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands
{
    internal sealed class OpenAddVehicleImagesCommandHandler : BaseCommandHandler<AddVehicleInfoPageViewModel>
    {
        public OpenAddVehicleImagesCommandHandler(AddVehicleInfoPageViewModel context) : base(nameof(Vehicle),
            nameof(OpenAddVehicleImagesCommandHandler), context)
        {
        }

        protected override async Task DoHandle()
        {
            // Cc.Value and the year's Name are parsed as integers. Only the model is read with a
            // null-conditional, which matches DoValidate accepting an unset model when
            // CarNotListed is true.
            Context.AddVehicle.Cc = int.Parse(Context.Cc.Value);
            Context.AddVehicle.MakeCode = Context.SelectedMake.MakeCode;
            Context.AddVehicle.ModelCode = Context.SelectedModel?.ModelCode;
            Context.AddVehicle.ManufactureYear = int.Parse(Context.SelectedYear.Name);
            Context.AddVehicle.OdometerRangeCode = Context.SelectedRange.OdometerRangeCode;
            Context.AddVehicle.TransmissionType = Context.SelectedTransmissionTypeIndex;

            if (string.IsNullOrEmpty(Context.AddVehicle.VehicleCode))
            {
                var addVehicleBaseVehicle = new BaseVehicle
                {
                    Cc = Context.AddVehicle.Cc,
                    MakeCode = Context.AddVehicle.MakeCode,
                    ModelCode = Context.AddVehicle.ModelCode,
                    ManufactureYear = Context.AddVehicle.ManufactureYear,
                    OdometerRangeCode = Context.AddVehicle.OdometerRangeCode,
                    TransmissionType = Context.AddVehicle.TransmissionType
                };

                var addVehicleBaseVehicleResponse = await Context.VehicleService.AddBaseVehicle(addVehicleBaseVehicle);

                // A null response, a SuccessCode other than 0 or an empty Data ends the handler
                // here. In that case nothing is stored, no navigation happens and IsPageSubmitted
                // is left unchanged.
                if (addVehicleBaseVehicleResponse is not {SuccessCode: 0} ||
                    string.IsNullOrEmpty(addVehicleBaseVehicleResponse.Data))
                    return;

                Context.AddVehicle.VehicleCode = addVehicleBaseVehicleResponse.Data;
            }

            // The draft and the not-listed flag are saved under fixed keys before navigating. The
            // draft is also passed to the images page as the Vehicle parameter.
            Singleton<StateManager>.Instance.SetItem("AddVehicle", Context.AddVehicle);
            Singleton<StateManager>.Instance.SetItem("CARNOTLISTED", Context.CarNotListed);

            await Context.NavigationService.NavigateAsync("Vehicle_AddVehicleImages",
                new NavigationParameters {{"AddVehicleImagesPageMode", AddVehicleImagesPageMode.New}, {"Vehicle", Context.AddVehicle}});

            // Set only once NavigateAsync has completed.
            Context.IsPageSubmitted = true;
        }

        protected override bool DoValidate()
        {
            var isMakeValid = Context.SelectedMake != null &&
                              Context.SelectedMakeName.Validate();
            var isModelValid = Context.SelectedModelName.Validate() || Context.CarNotListed;
            var isRangeValid = Context.SelectedRange != null && Context.SelectedRangeValue.Validate();
            var isYearValid = Context.SelectedYearValue.Validate();
            var isTransmissionTypeValid = Context.SelectedTransmissionTypeIndex > -1 && Context.SelectedTransmissionName.Validate();

            // The single & evaluates every Validate call even after one has failed, so no entry is
            // skipped. The transmission check also requires an index of 0 or more.
            return Context.Cc.Validate() &
                   isMakeValid &
                   isModelValid &
                   isRangeValid &
                   isYearValid &
                   isTransmissionTypeValid;
        }
    }
}

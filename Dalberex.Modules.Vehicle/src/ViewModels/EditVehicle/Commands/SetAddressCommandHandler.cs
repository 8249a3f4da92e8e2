/*
 * Command handler for AddVehicleInfoPageViewModel that declares only a constructor, so its
 * handling and validation come wholly from BaseCommandHandler.
 */
using Core.FE.XAM.Commands;
using Dalberex.Modules.Vehicle.Models.Address;
using Dalberex.Modules.Vehicle.Models.EditVehicle;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands;

namespace Dalberex.Modules.Vehicle.ViewModels.EditVehicle.Commands
{
    public class SetAddressCommandHandler : BaseCommandHandler<AddVehicleInfoPageViewModel>
    {
        /// <summary>
        /// Passes the fixed module name "Vehicle" and this class's name to the base handler.
        /// </summary>
        public SetAddressCommandHandler(AddVehicleInfoPageViewModel context) : base(
            "Vehicle",
            nameof(SetAddressCommandHandler), context)
        {
        }
    }
}

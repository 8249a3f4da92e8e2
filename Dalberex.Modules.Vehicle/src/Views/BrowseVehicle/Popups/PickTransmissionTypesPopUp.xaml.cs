/*
 * Closes the generic ReactiveResultPopUpPage over PickTransmissionTypesPopUpViewModel and a
 * nullable TransmissionType, so the transmission popup gets a non-generic base class.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    public class PickTransmissionTypesPopUpBase : ReactiveResultPopUpPage<PickTransmissionTypesPopUpViewModel, TransmissionType?>
    {
    }
}

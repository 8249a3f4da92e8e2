/*
 * Closes the generic reactive result popup over the area-picking view model and a List<Area>
 * result, adding no members.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    public class PickCarAreasPopupBase : ReactiveResultPopUpPage<PickCarAreasPopupViewModel, List<Area>>
    {
    }
}

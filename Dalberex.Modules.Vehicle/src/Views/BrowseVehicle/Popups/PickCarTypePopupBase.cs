/*
 * Closes the generic ReactiveResultPopUpPage over PickCarTypePopupViewModel and List<VehicleType>
 * as a non-generic class.
 */
using System.Collections.Generic;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Models.VehicleLookupsModels;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    public class PickCarTypePopupBase : ReactiveResultPopUpPage<PickCarTypePopupViewModel, List<VehicleType>>
    {
        /// <summary>
        /// Adds no setup beyond the base constructor.
        /// </summary>
        public PickCarTypePopupBase()
        {
        }
    }
}

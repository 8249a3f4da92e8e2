/*
 * Closes the generic arguments of the reactive popup base, pairing PickCarCitiesPopupViewModel
 * with a List<CityAreas> result, and adds no members.
 */
using System.Collections.Generic;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups {
    /// <summary>
    /// Xamarin.Forms compiles the XAML at build time instead of parsing it at runtime.
    /// </summary>
    [XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public class PickCarCitiesPopupBase : ReactiveResultPopUpPage<PickCarCitiesPopupViewModel, List<CityAreas>> {
    }
}

/*
 * Closes the generic reactive popup page over the car-model picker's view model and a result of
 * type List<VehicleModel>, giving a non-generic type for a page to derive from.
 */
using System.Collections.Generic;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.Models.Specs;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;

#pragma warning disable CS0108
#pragma warning disable CS0219
#pragma warning disable CS8019
using FFImageLoading.Svg.Forms;
using Humanizer;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms.Maps;
using Syncfusion.SfCalendar.XForms;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Pages;
using EnumsNET;
using CarouselView.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Services;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    /// <summary>
    /// The second type argument fixes the popup's result as a list of VehicleModel, so several
    /// models can come back together.
    /// </summary>
    public class PickCarModelsPopupBase : ReactiveResultPopUpPage<PickCarModelsPopupViewModel, List<VehicleModel>>
    {
        /// <summary>
        /// Adds no setup of its own beyond the implicit base constructor call.
        /// </summary>
        public PickCarModelsPopupBase()
        {
        }
    }
}

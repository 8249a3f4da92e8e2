/*
 * Builds the driver pickup page's visual tree at runtime by parsing the XAML markup tied to the
 * DriverPickUpPage type and applying it to the current page instance.
 */
using ReactiveUI;
using Xamarin.Forms;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using System.Reactive;
using ReactiveUI.XamForms;
using ReactiveUI.Fody.Helpers;
using Syncfusion.SfPicker.XForms;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Xamarin.Forms.Internals;
using Prism.Modularity;
using Syncfusion.SfRangeSlider.XForms;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverPickUpPage : ContentPage
    {
        private void __InitComponentRuntime()
        {
            // This instance is passed as the root, so the markup's properties and child views are
            // set on the existing page rather than on a newly created one.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(DriverPickUpPage));
        }
    }
}

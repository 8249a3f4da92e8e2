/*
 * Builds list-cell templates for this page, wrapping either a request card or a trip card in a
 * view cell whose selection highlight uses the light gray color resource.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Dalberex.Modules.Vehicle.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverTripPage : ReactiveTabbedContentPage<DriverTripPageViewModel>
    {
        private DataTemplate CreateRequestTemplate()
        {
            // The factory runs for each cell the list creates, so every cell gets its own card and
            // color lookup.
            return new DataTemplate(() =>
            {
                var root = new ViewCellExtension
                {
                    SelectedBackgroundColor = GetLightGrayColor(),
                    View = new RequestCardNew()
                };
                return root;
            });
        }

        private DataTemplate CreateTripTemplate()
        {
            return new DataTemplate(() =>
            {
                var root = new ViewCellExtension
                {
                    SelectedBackgroundColor = GetLightGrayColor(),
                    View = new TripCardNew()
                };
                return root;
            });
        }

        private Color GetLightGrayColor()
        {
            // The page's own resources win over application ones.
            if (Resources != null && Resources.TryGetValue("LightGrayColor", out var value))
            {
                return (Color)value;
            }

            // Fallback; the indexer throws when the key is absent here too.
            return (Color)Application.Current.Resources["LightGrayColor"];
        }
    }
}

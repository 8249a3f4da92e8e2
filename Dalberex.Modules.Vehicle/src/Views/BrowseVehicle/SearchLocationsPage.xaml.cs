/*
 * Search-locations page typed to SearchLocationsPageViewModel through a ReactiveContentPage base.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SearchLocationsPage : ReactiveContentPage<SearchLocationsPageViewModel>
    {
        public SearchLocationsPage()
        {
            // Builds the page's controls from its XAML markup; this constructor does nothing else.
            InitializeComponent();
        }
    }
}

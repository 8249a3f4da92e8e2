using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickModelYearPopUp : PickModelYearPopUpBase
    { }
}

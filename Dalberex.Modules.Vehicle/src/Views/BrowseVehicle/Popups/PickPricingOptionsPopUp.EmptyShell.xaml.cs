using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickPricingOptionsPopUp : PickPricingOptionsPopUpBase
    {
    }
}

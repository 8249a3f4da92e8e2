using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using ReactiveUI;
using Core.FE.XAM.Pages.Reactive;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickupInstructionsPage : ReactiveContentPage<PickupInstructionsPageViewModel>
    {
      
    }
}

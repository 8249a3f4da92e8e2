using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    public sealed partial class BrowseVehicleListPage : ReactiveTabbedContentPage<BrowsingVehiclesPageViewModel>
    {
    }
}

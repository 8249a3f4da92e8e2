/*
 * Code-behind for a reactive XAML page typed to AlredorAndCarLicensePageViewModel; it only loads
 * its markup.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class AlredorAndCarLicensePage : ReactiveContentPage<AlredorAndCarLicensePageViewModel>
    {
        public AlredorAndCarLicensePage()
        {
            // Builds the controls declared in this partial class's XAML, so it must run before the
            // page uses them.
            InitializeComponent();
        }
    }
}

/*
 * Gives the reactive page, typed to DriverReportAccidentPageViewModel, a parameterless constructor
 * that builds its layout from XAML.
 */
using Prism.Ioc;
using Xamarin.Forms;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Core.FE.XAM.Pages.Reactive;
using ReactiveUI;
using System.Reactive;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    public sealed partial class DriverReportAccidentPage : ReactiveContentPage<DriverReportAccidentPageViewModel>
    {
        public DriverReportAccidentPage()
        {
            // Controls named in the XAML stay null until this call builds them.
            InitializeComponent();
        }
    }
}

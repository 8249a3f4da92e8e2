/*
 * Re-measures the page layout whenever the view model's areas, selected report reason or selected
 * police-report choice changes, so content that depends on those values gets resized.
 */
using System;
using System.Reactive.Disposables;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using ReactiveUI;
using Core.FE.XAM.Pages.Reactive;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverReportAccidentPage : ReactiveContentPage<DriverReportAccidentPageViewModel>
    {
        public DriverReportAccidentPage()
        {
            this.InitializeComponent();

            // The subscription is disposed with ViewBindings, which ends it together with the
            // page's other bindings.
            this.WhenAnyValue(
                    vm => vm.ViewModel.Areas,
                    vm => vm.ViewModel.SelectedReportReasonIndex,
                    vm => vm.ViewModel.SelectedWasReportedToPoliceChoiceIndex)
                .Subscribe(_ => InvalidateMeasure())
                .DisposeWith(ViewBindings);
        }
    }
}

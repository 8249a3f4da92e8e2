/*
 * Keeps the cancel button's appearance in step with whether the view model's cancel command can
 * run, passing it a shared inactive opacity.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.ViewModels.Region;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Regions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SetLocationRegion : ReactiveContentView<SetLocationRegionViewModel>
    {
        public SetLocationRegion()
        {
            // Must run first, since it creates the XAML-named CancelButton used below.
            InitializeComponent();

            // The unboxing cast requires the resource to hold a double.
            double inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];
            
            // StartWith(true) shows the button as active until a value arrives, and
            // DistinctUntilChanged skips repeated values.
            this.WhenAnyObservable(x => x.ViewModel.CancelCommand.CanExecute)
                .StartWith(true)
                .DistinctUntilChanged()
                .Subscribe(canExecute =>
                    CancelButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
        }
    }
}

/*
 * Sets up the driver extra-info page: once the XAML components exist, it copies the view model's
 * busy flag and two button captions onto the view, then watches the CanExecute streams of four
 * commands to toggle each command's button. WhenAnyObservable follows the ViewModel property, so
 * the page can be built before a view model is assigned.
 */
using System;
using System.Reactive.Disposables;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.ViewModels.Profile;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverExtraInfoPage : ReactiveContentPage<DriverExtraInfoPageViewModel>
    {
        public DriverExtraInfoPage()
        {
            // Must run first, because the bindings and subscriptions below refer to named XAML
            // buttons that this call creates.
            InitializeComponent();
            this.OneWayBind(ViewModel, vm => vm.IsBusy, v => v.IsBusy);
            this.OneWayBind(ViewModel, vm => vm.ProfessionAddOrEditText, v => v.ProfessionAddEditButton.Text);
            this.OneWayBind(ViewModel, vm => vm.MaritalAddOrEditText, v => v.MaritalAddEditButton.Text);

            // One value shared by all four toggles, passed to ToggleVisibility along with each
            // CanExecute value.
            double inactiveOpacity = 0.5;

            // Each subscription is added to Disposables, so it is released when that collection is
            // disposed.
            this.WhenAnyObservable(x => x.ViewModel.ProfessionAddEditCommand.CanExecute)
            .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(ProfessionAddEditButton, canExecute,
                inactiveOpacity))
            .DisposeWith(Disposables);

            this.WhenAnyObservable(x => x.ViewModel.MaritalAddEditCommand.CanExecute)
            .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(MaritalAddEditButton, canExecute,
                inactiveOpacity))
            .DisposeWith(Disposables);

            this.WhenAnyObservable(x => x.ViewModel.FacebookAddEditCommand.CanExecute)
            .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(FacebookAddEditButton, canExecute,
                inactiveOpacity))
            .DisposeWith(Disposables);

            this.WhenAnyObservable(x => x.ViewModel.LinkedInAddEditCommand.CanExecute)
            .Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(LinkedInAddEditButton, canExecute,
                inactiveOpacity))
            .DisposeWith(Disposables);
        }
    }
}

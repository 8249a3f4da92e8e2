/*
 * Wires the onboarding page's buttons to its view model. Three buttons are shown or dimmed by
 * whether their commands can execute, and two are bound straight to navigation commands. Every
 * subscription is added to ViewBindings so they are disposed together.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Utilities;
using ReactiveUI;
using Xamarin.Forms;
using Dalberex.ViewModels.IntroPages;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.OnBoarding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OnBoardingPage
    {
        public OnBoardingPage()
        {
            InitializeComponent();
        
            // Read once and shared by all three toggles below; the resource must hold a double or
            // the unboxing cast throws.
            var inactiveOpacity = (double) Application.Current.Resources["InactiveOpacity"];

            // StartWith(false) dims the button before any view model arrives, and
            // DistinctUntilChanged makes ToggleVisibility run only when the value really changes.
            this.WhenAnyObservable(x => x.ViewModel.ChangeLanguageCommand.CanExecute)
                .StartWith(false)
                .DistinctUntilChanged()
                .Subscribe(canExecute => ChangeLanguageButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);

            // Same dim-until-executable pattern as above.
            this.WhenAnyObservable(x => x.ViewModel.ContinueAsGuestCommand.CanExecute)
                .StartWith(false)
                .DistinctUntilChanged()
                .Subscribe(canExecute => ContinueAsGuestButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            // Same pattern for the next-step button.
            this.WhenAnyObservable(x => x.ViewModel.NextCommand.CanExecute)
                .StartWith(false)
                .DistinctUntilChanged()
                .Subscribe(canExecute => NextButton.ToggleVisibility(canExecute, inactiveOpacity))
                .DisposeWith(ViewBindings);
            
            // These buttons get no opacity toggle; the bound command alone drives them.
            this
                .BindCommand(ViewModel, x => x.GoToRegistrationCommand, x => x.GoToRegistrationButton)
                .DisposeWith(ViewBindings);
            
            this
                .BindCommand(ViewModel, x => x.GoToLoginCommand, x => x.GoToLoginButton)
                .DisposeWith(ViewBindings);
        }
    }
}

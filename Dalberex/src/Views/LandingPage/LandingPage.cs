using System;
using System.CodeDom.Compiler;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Resources;
using Dalberex.ViewModels.LandingPage;
using FFImageLoading.Forms;
using reactiveUi = ReactiveUI;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.LandingPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class LandingPage : ReactiveContentPage<LandingPageViewModel>
    {
		/// <summary>
		/// Wires the page's buttons to the view model's commands, keeping each subscription in
		/// ViewBindings.
		/// </summary>
		public LandingPage ()
		{
			// Must run first, because the named buttons used below are created here.
			InitializeComponent ();

			// The cast requires this app resource to be stored as a double.
			var inactiveOpacity = (double) App.Current.Resources["InactiveOpacity"];

			// StartWith(false) shows the button as inactive until the command reports, and
			// DistinctUntilChanged skips repeated values; following ViewModel also picks up a
			// replaced view model's command.
			this.WhenAnyObservable(x => x.ViewModel.ChangeLanguageCommand.CanExecute)
				.StartWith(false)
				.DistinctUntilChanged()
				.Subscribe(canExecute => ChangeLanguageButton.ToggleVisibility(canExecute, inactiveOpacity))
				.DisposeWith(ViewBindings);
			
			// Same pattern as the language button, using the same opacity.
			this.WhenAnyObservable(x => x.ViewModel.ContinueAsGuestCommand.CanExecute)
				.StartWith(false)
				.DistinctUntilChanged()
				.Subscribe(canExecute => ContinueAsGuestButton.ToggleVisibility(canExecute, inactiveOpacity))
				.DisposeWith(ViewBindings);

			// BindCommand runs the command on tap, and the button's enabled state follows its
			// CanExecute.
			this.BindCommand(ViewModel, x => x.GoToRegistrationCommand, x => x.GoToRegistrationButton)
				.DisposeWith(ViewBindings);
			
			this.BindCommand(ViewModel, x => x.GoToLoginCommand, x => x.GoToLoginButton)
				.DisposeWith(ViewBindings);
		}
    }
}

// ReSharper disable HeapView.DelegateAllocation
// ReSharper disable HeapView.ClosureAllocation
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Identity.ViewModels.SignUp;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Identity.Views.Signup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[AutoSubscribeView]
	public sealed partial class VerifyPhonePage : ReactiveContentPage<VerifyPhonePageViewModel>
	{
		public VerifyPhonePage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Every subscription is tied to the passed CompositeDisposable, so all of them end
		/// together when that disposable is disposed.
		/// </summary>
		protected override void OnViewModelActivated(VerifyPhonePageViewModel viewModel, CompositeDisposable disposable)
		{
			// Shared by all three buttons and passed to ToggleVisibility with each CanExecute
			// value.
			double inactiveOpacity = 0.4;
            
			// Copies the view model's busy flag onto the page's IsBusy on every change, starting
			// with the current value.
			viewModel.WhenAnyValue(e => e.IsBusy)
				.Subscribe(e => IsBusy = e)
				.DisposeWith(disposable);
            
			// Counter and ResendEnabled only act as triggers: a change to either re-emits the
			// command, so its CanExecute is subscribed again, and Switch drops the previous stream
			// so only the latest drives the resend button.
			viewModel.WhenAnyValue(e => e.Counter, e => e.ResendEnabled, e => e.ResendVerificationCodeCommand, (_, _, command) => command)
				.Select(command => command.CanExecute)
				.Switch()
				.Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(ResendVerificationCodeButton, canExecute, inactiveOpacity))
				.DisposeWith(disposable);
            
			// Same pattern, with only ResendEnabled re-triggering the call-me button's state.
			viewModel.WhenAnyValue(e => e.ResendEnabled, e => e.CallMeCommand, (_, command) => command)
				.Select(command => command.CanExecute)
				.Switch()
				.Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(CallMeButton, canExecute, inactiveOpacity))
				.DisposeWith(disposable);

			// Re-subscribes only when the command instance itself is replaced.
			viewModel.WhenAnyValue(e => e.CallUsCommand)
				.Select(command => command.CanExecute)
				.Switch()
				.Subscribe(canExecute => VisualElementUtilities.ToggleVisibility(CallUsButton, canExecute, inactiveOpacity))
				.DisposeWith(disposable);
		}
	}
}

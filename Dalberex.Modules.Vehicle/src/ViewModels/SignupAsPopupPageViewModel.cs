/*
 * Backs a sign-up choice pop-up whose three commands each close the pop-up and then open a
 * follow-up page. Two choices open the continue-sign-up page and the third opens login with a back
 * button.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels
{
	public sealed class SignupAsPopupPageViewModel : PageViewModel
	{
		public SignupAsPopupPageViewModel(INavigationService navigationService,
		                                  IPageDialogService pageDialogService) : base(navigationService,
		                                                                               pageDialogService)
		{
		}
		
		/// <summary>
		/// Navigation needs no set-up here, so the method completes immediately.
		/// </summary>
		public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Each read of this property builds a new command instance.
		/// </summary>
		public DelegateCommand DrarinoCommand
		{
			get
			{
				return new DelegateCommand(async () =>
				                           {
					                           try
					                           {
						                           // Shows the loading indicator, closes the pop-up
						                           // with GoBackAsync, and only then navigates onward,
						                           // so the next page is opened from the page beneath
						                           // the pop-up.
						                           ShowLoading();
						                           await NavigationService.GoBackAsync();
						                           await NavigationService.NavigateAsync("Identity_ContinueSignUpPage");

						                           HideLoading();
					                           }
					                           catch (Exception ex)
					                           {
					                           }
				                           });
			}
		}

		/// <summary>
		/// Runs the same steps and opens the same continue-sign-up page as DrarinoCommand.
		/// </summary>
		public DelegateCommand CarOwnerCommand
		{
			get
			{
				return new DelegateCommand(async () =>
				                           {
					                           try
					                           {
						                           ShowLoading();
						                           await NavigationService.GoBackAsync();
						                           await NavigationService.NavigateAsync("Identity_ContinueSignUpPage");

						                           HideLoading();
					                           }
					                           catch (Exception ex)
					                           {
					                           }
				                           });
			}
		}

		/// <summary>
		/// After closing the pop-up, opens the login page with HasBackButton set to true.
		/// </summary>
		public DelegateCommand GoToLandingCommand
		{
			get
			{
				return new DelegateCommand(async () =>
				                           {
					                           try
					                           {
						                           // Errors from these steps are caught inside the
						                           // command and not rethrown to the caller.
						                           ShowLoading();
						                           await NavigationService.GoBackAsync();
						                           await NavigationService.NavigateAsync("Identity_Login",
						                                                                 new NavigationParameters{{"HasBackButton", true}});
						                           HideLoading();
					                           }
					                           catch (Exception exception)
					                           {

					                           }
				                           });
			}
		}
	}
}

/*
 * Backs the landing page with the same choices as onboarding but without a carousel: switch
 * language, register, log in or continue as a guest. Initialize copies the culture manager's
 * current language into CurrentLanguage when the page is first set up. After that, OnNavigatedTo
 * runs the shared version check each time the page appears. A language change rebuilds navigation
 * on a new landing page instead of updating this one in place.
 */
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Constants;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Identity.ViewModels.Login;
using EnumsNET;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace Dalberex.ViewModels.LandingPage
{
    public sealed partial class LandingPageViewModel : ReactivePageViewModel
    {
        /* FIELDS */

        private readonly IPageDialogService _pageDialogService;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IApplicationManager _applicationManager;
        private readonly IAppCulture _appCulture;
        private readonly INativeService _nativeService;
        private readonly IIdentityService _identityService;

        private readonly Language _currentLanguage;
        private readonly string _applicationVersion;
        private readonly string _allowedApplicationVersion;

        /* PROPERTIES */

        [Reactive]
        public Language CurrentLanguage { get; set; }

        [ObservableAsProperty]
        public Language OtherLanguage { get; }

        [ObservableAsProperty]
        public string OtherLanguageName { get; }

        [ObservableAsProperty]
        public string OtherLanguageFlag { get; }

        /* COMMANDS */

        public ReactiveCommand<Unit, Unit> ChangeLanguageCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> GoToRegistrationCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> GoToLoginCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> ContinueAsGuestCommand { get; private set; }

        /* METHODS */

        private async Task ExecuteChangeLanguageCommand()
        {
            // Excludes the active culture, so the sheet offers only languages the user can switch
            // to, plus Cancel.
            var supportedCultureList = CultureManager.SupportedCultures.Where(culture => !culture.Equals(CultureManager.CurrentCulture));

            await _pageDialogService.DisplayActionSheetAsync(AppResource.changeLanguage,
                supportedCultureList.Select(culture => ActionSheetButton.CreateButton(culture.NativeName, async newCulture =>
                {
                    // The culture manager is set before the app culture, and the flow direction
                    // changes with it, so right-to-left languages also flip the layout.
                    CultureManager.CurrentCulture = newCulture;

                    _appCulture.SetAppCulture(newCulture, changeFlowDirection: true);

                    // The absolute path replaces the navigation stack with a new landing page, so
                    // its content is built in the new culture.
                    await NavigationService.NavigateAsync($"/{NavigationConstants.NavigationPage}/" +
                        $"{NavigationConstants.Dalberex_LandingPage}");
                }, culture)).Concat(new[] { ActionSheetButton.CreateCancelButton(AppResource.cancel) }).ToArray()
            );
        }

        private async Task ExecuteGoToRegistrationCommand()
        {
            // Pushed relative to this page, so going back from sign-up returns to the landing
            // page.
            await NavigationService.NavigateAsync($"{NavigationConstants.Identity_ContinueSignUpPage}");
        }

        private async Task ExecuteGoToLoginCommand()
        {
            await NavigationService.NavigateAsync($"{NavigationConstants.Identity_Login}");
        }

        private async Task ExecuteContinueAsGuestCommand()
        {
            // Resets the stack to the driver home, leaving no landing page to go back to.
            await NavigationService.NavigateAsync($"/{NavigationConstants.NavigationPage}/" +
                        $"{NavigationConstants.Dalberex_DriverHome}");
        }

        /* ReactivePageViewModel implementation */

        public override void Initialize(INavigationParameters parameters)
        {
            // Set here, not in OnNavigatedTo, so it is read once when the page is set up rather
            // than on every return.
            CurrentLanguage = CultureManager.CurrentLanguage;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The version check is not awaited, and its failures go to the exception handler.
            LoginPageViewModel.CheckApplicationVersion(NavigationService, _pageDialogService, _applicationManager, _nativeService, _identityService)
                .Await(onException: ex => _exceptionHandler.Handle(ex));
        }

        /// <summary>
        /// First throws when every supported language equals the current one.
        /// </summary>
        private Language otherLanguage(Language currentLanguage)
            => CultureManager.SupportedLanguages.First(l => l != currentLanguage);

        /// <summary>
        /// Looks up the culture by two-letter ISO name, which must equal the enum's Description. If
        /// nothing matches, the result is null.
        /// </summary>
        private string otherLanguageName(Language otherLanguage)
            => CultureManager.SupportedCultures.FirstOrDefault(c => c.TwoLetterISOLanguageName == otherLanguage.AsString(EnumFormat.Description))?.NativeName;
    }
}

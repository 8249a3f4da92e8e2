/*
 * Drives the intro carousel shown before sign-in, which advances slides, switches language and
 * routes the user to registration, login or guest home. ChangeLanguageCommand lists every
 * supported culture except the current one in an action sheet. Picking one updates the culture
 * manager and the app culture, then resets navigation to a new onboarding page. Each time the page
 * appears, OnNavigatedTo starts the application version check shared with LoginPageViewModel
 * without waiting for it. The two private helpers map a language to the other supported language
 * and to that language's native name.
 */
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Constants;
using Dalberex.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Identity.ViewModels.Login;
using EnumsNET;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;

namespace Dalberex.ViewModels.IntroPages
{
    public sealed partial class OnBoardingPageViewModel : ReactivePageViewModel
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
        private readonly bool allowUiUpdate;

        /* PROPERTIES */

        [Reactive]
        public Language CurrentLanguage { get; set; }

        [Reactive]
        public int CarouselCurrentPosition { get; set; }

        [Reactive]
        public List<IntroCarouselItem> CarouselItems { get; set; }

        [ObservableAsProperty]
        public Language OtherLanguage { get; }

        [ObservableAsProperty]
        public string OtherLanguageName { get; }

        [ObservableAsProperty]
        public string OtherLanguageFlag { get; }

        [ObservableAsProperty]
        public bool IsLanding { get; }

        /* COMMANDS */

        public ReactiveCommand<Unit, Unit> ChangeLanguageCommand { get; }

        public ReactiveCommand<Unit, Unit> NextCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToRegistrationCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToLoginCommand { get; }

        public ReactiveCommand<Unit, Unit> ContinueAsGuestCommand { get; }

        /* METHODS */

        private async Task ExecuteChangeLanguageCommand()
        {
            // Filters against the culture in effect now, so with two supported cultures the sheet
            // offers one language plus Cancel.
            var supportedCultureList = CultureManager.SupportedCultures.Where(supportedCulture => !supportedCulture.Equals(CultureManager.CurrentCulture));

            await _pageDialogService.DisplayActionSheetAsync(AppResource.changeLanguage,
                supportedCultureList.Select(culture => ActionSheetButton.CreateButton(culture.NativeName, async newCulture =>
                {
                    // The culture manager is updated before the app culture, and the flow
                    // direction is also changed, so a right-to-left choice flips layout before the
                    // page is rebuilt.
                    CultureManager.CurrentCulture = newCulture;

                    _appCulture.SetAppCulture(newCulture, changeFlowDirection: true);

                    // The leading slash makes this an absolute Prism navigation, which replaces
                    // the whole stack with a new onboarding page in the chosen language.
                    await NavigationService.NavigateAsync($"/{NavigationConstants.NavigationPage}/" +
                        $"{NavigationConstants.Dalberex_OnBoardingPage}");
                }, culture)).Concat(new[] { ActionSheetButton.CreateCancelButton(AppResource.cancel) }).ToArray()
            );
        }

        private void ExecuteNextCommand()
        {
            // Moves to the next slide by raising the bound position by one. For example, position
            // 1 becomes 2.
            CarouselCurrentPosition++;
        }

        private async Task ExecuteGoToRegistrationCommand()
        {
            // Relative navigation pushes sign-up onto the current stack, so going back returns to
            // onboarding.
            await NavigationService.NavigateAsync($"{NavigationConstants.Identity_ContinueSignUpPage}");
        }

        private async Task ExecuteGoToLoginCommand()
        {
            await NavigationService.NavigateAsync($"{NavigationConstants.Identity_Login}");
        }

        private async Task ExecuteContinueAsGuestCommand()
        {
            // Absolute navigation resets the stack to the driver home, so going back does not
            // return to onboarding.
            await NavigationService.NavigateAsync($"/{NavigationConstants.NavigationPage}/" +
                        $"{NavigationConstants.Dalberex_DriverHome}");
        }

        /* ReactivePageViewModel implementation */

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Runs without being awaited, so OnNavigatedTo returns at once. Its exceptions go to
            // the exception handler instead of propagating.
            LoginPageViewModel.CheckApplicationVersion(NavigationService, _pageDialogService, _applicationManager, _nativeService, _identityService)
                .Await(onException: ex => _exceptionHandler.Handle(ex));
        }

        /// <summary>
        /// First throws if no supported language differs from the given one; with two supported
        /// languages it returns the other one.
        /// </summary>
        private Language otherLanguage(Language currentLanguage)
            => CultureManager.SupportedLanguages.First(supportedLanguage => supportedLanguage != currentLanguage);

        /// <summary>
        /// Matches a culture whose two-letter ISO name equals the language enum's Description text.
        /// If nothing matches, the result is null.
        /// </summary>
        private string otherLanguageName(Language otherLanguage)
            => CultureManager.SupportedCultures.FirstOrDefault(supportedCulture => supportedCulture.TwoLetterISOLanguageName == otherLanguage.AsString(EnumFormat.Description))?.NativeName;
    }
}

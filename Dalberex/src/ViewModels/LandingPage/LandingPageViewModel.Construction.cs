/*
 * Constructs the landing view model like the onboarding one, minus the carousel and Next command:
 * it stores the services, sends command exceptions to the handler, derives the other-language
 * fields reactively and creates four async commands gated by NoCommandsIsExecuting. The same
 * observable also drives IsBusy.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Services.Identity;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.ViewModels.LandingPage
{
    public sealed partial class LandingPageViewModel
    {
        public LandingPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IPageDialogService pageDialogService,
            IExceptionHandler exceptionHandler, IApplicationManager applicationManager, IAppCulture appCulture, INativeService nativeService,
            IIdentityService identityService) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _exceptionHandler = exceptionHandler;
            _applicationManager = applicationManager;
            _appCulture = appCulture;
            _nativeService = nativeService;
            _identityService = identityService;

            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // CurrentLanguage is not assigned in this constructor, so the chain starts from
            // whatever value it holds at this point.
            var otherLanguageChanged = this.WhenAnyValue(vm => vm.CurrentLanguage).Select(otherLanguage);
            otherLanguageChanged.ToPropertyEx(this, vm => vm.OtherLanguage).DisposeWith(Disposal);
            otherLanguageChanged.Select(otherLanguageName).ToPropertyEx(this, vm => vm.OtherLanguageName).DisposeWith(Disposal);
            otherLanguageChanged.Select(LanguageFlag).ToPropertyEx(this, vm => vm.OtherLanguageFlag).DisposeWith(Disposal);

            ChangeLanguageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteChangeLanguageCommand, NoCommandsIsExecuting, Exceptions);
            GoToRegistrationCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToRegistrationCommand, NoCommandsIsExecuting, Exceptions);
            GoToLoginCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToLoginCommand, NoCommandsIsExecuting, Exceptions);
            ContinueAsGuestCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteContinueAsGuestCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            // All four commands are registered as non-parallel, and their IsExecuting streams are
            // passed here.
            RegisterNonParallelCommands(ChangeLanguageCommand.IsExecuting, GoToRegistrationCommand.IsExecuting, GoToLoginCommand.IsExecuting,
                ContinueAsGuestCommand.IsExecuting);
        }

        /// <summary>
        /// Returns the circle icon for a language: Arabic gets the Arabic icon and every other
        /// value the English one. The onboarding view model also uses it.
        /// </summary>
        internal static string LanguageFlag(Language language) =>
            language == Language.Arabic ? "arabic_language_circle_icon" : "english_language_circle_icon";
    }
}

/*
 * Constructs the onboarding view model: it stores the services, sends command exceptions to the
 * exception handler, fills a two-slide intro carousel and derives the other-language fields
 * reactively. IsLanding turns true on the last slide, which disables NextCommand. The four async
 * commands use NoCommandsIsExecuting as their can-execute gate and are registered together as
 * non-parallel, and the same observable also drives IsBusy.
 */
using System.Collections.Generic;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Models;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.ViewModels.LandingPage;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using DalberexResource = Dalberex.Resources.AppResource;

namespace Dalberex.ViewModels.IntroPages
{
    public sealed partial class OnBoardingPageViewModel
    {
        public OnBoardingPageViewModel(INavigationService navigationService, ICultureManager cultureManager, IPageDialogService pageDialogService,
            IExceptionHandler exceptionHandler, IApplicationManager applicationManager, IAppCulture appCulture, INativeService nativeService,
            IIdentityService identityService) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _exceptionHandler = exceptionHandler;
            _applicationManager = applicationManager;
            _appCulture = appCulture;
            _nativeService = nativeService;
            _identityService = identityService;

            // Errors pushed to Exceptions, which the async commands below receive, go to the
            // handler until Disposal is disposed.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Setting CurrentLanguage here gives the other-language chain below its first value.
            CurrentLanguage = CultureManager.CurrentLanguage;
            CarouselItems = new List<IntroCarouselItem>
            {
                new IntroCarouselItem { ContentTitle = DalberexResource.introTitle1, ContentBody = DalberexResource.introBody1, ContentImage = "intro1_mobile_big_image" },
                new IntroCarouselItem { ContentTitle = DalberexResource.introTitle2, ContentBody = DalberexResource.introBody2, ContentImage = "intro2_mobile_big_image" }
            };

            // One otherLanguage stream feeds three properties: the language, its name and its
            // flag. The flag is the Arabic icon only for Arabic; any other language gives the
            // English icon.
            var otherLanguageChanged = this.WhenAnyValue(vm => vm.CurrentLanguage).Select(otherLanguage);
            otherLanguageChanged.ToPropertyEx(this, vm => vm.OtherLanguage).DisposeWith(Disposal);
            otherLanguageChanged.Select(otherLanguageName).ToPropertyEx(this, vm => vm.OtherLanguageName).DisposeWith(Disposal);
            otherLanguageChanged.Select(LandingPageViewModel.LanguageFlag).ToPropertyEx(this, vm => vm.OtherLanguageFlag).DisposeWith(Disposal);
            // IsLanding is true from the last slide onward: with two items, at position 1 or
            // higher. A null list gives false.
            this.WhenAnyValue(vm => vm.CarouselCurrentPosition, vm => vm.CarouselItems, (position, items) => items != null && position >= items.Count - 1)
                .ToPropertyEx(this, vm => vm.IsLanding)
                .DisposeWith(Disposal);

            ChangeLanguageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteChangeLanguageCommand, NoCommandsIsExecuting, Exceptions);
            // NextCommand is gated only by IsLanding, not by NoCommandsIsExecuting, and it is not
            // among the non-parallel commands.
            NextCommand = ReactiveCommand.Create(ExecuteNextCommand, this.WhenAnyValue(vm => vm.IsLanding, isLanding => !isLanding));
            GoToRegistrationCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToRegistrationCommand, NoCommandsIsExecuting, Exceptions);
            GoToLoginCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToLoginCommand, NoCommandsIsExecuting, Exceptions);
            ContinueAsGuestCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteContinueAsGuestCommand, NoCommandsIsExecuting, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(ChangeLanguageCommand.IsExecuting, GoToRegistrationCommand.IsExecuting, GoToLoginCommand.IsExecuting,
                ContinueAsGuestCommand.IsExecuting);
        }
    }
}

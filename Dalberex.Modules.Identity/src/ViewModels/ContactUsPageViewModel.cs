/*
 * Collects a subject and message body, sends them with the user's role and phone number through
 * the identity service, then thanks the user and navigates back. The constructor wires the send
 * command so that it is enabled only when the base command state allows it and both fields
 * validate. Validation runs again whenever either field's value changes. Initialize pre-fills the
 * subject with the localized contact-us text, so in practice only the body must be entered.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using DryPermissions = Dalberex.Modules.Identity.Resources.AppResource;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Services.Identity;
using EnumsNET;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using DryUtilities = Dalberex.Modules.Identity.Resources.AppResource;
using Rg.Plugins.Popup.Extensions;
using FFImageLoading;
using Dalberex.Common.Enums;
using ValidationResources = Core.FE.XAM.Resources.AppResource;
using AppResources = Dalberex.Modules.Identity.Resources.AppResource;
using Xamarin.Auth;

namespace Dalberex.Modules.Identity.ViewModels
{
    public sealed class ContactUsPageViewModel : ReactivePageViewModel
    {
        private readonly IPageDialogService _pageDialogService;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IIdentityService _identityService;

        #region -- Public properties --

        private ValidatableObject<string> _subject;
        [Reactive]
        public ValidatableObject<string> Subject
        {
            get => _subject;
            set => this.RaiseAndSetIfChanged(ref _subject, value);
        }

        private ValidatableObject<string> _body;
        [Reactive]
        public ValidatableObject<string> Body
        {
            get => _body;
            set => this.RaiseAndSetIfChanged(ref _body, value);
        }

        #endregion

        #region -- Public commands --

        /// <summary>
        /// The expression-bodied getter builds a new required-field validation command on each
        /// read, bound to whatever Body instance exists at that moment and using the comment prompt
        /// resource.
        /// </summary>
        public ICommand ValidateBodyCommand => new RequiredValidationCommand<string>(Body, DryPermissions.yourComment);
        public ReactiveCommand<Unit, Unit> SendMessageCommand { get; }
        #endregion

        #region -- Constructors --

        public ContactUsPageViewModel(INavigationService navigationService,
                                      ICultureManager cultureManager,
                                      IPageDialogService pageDialogService,
                                      IExceptionHandler exceptionHandler,
                                      IUserSettingsManager userSettingsManager,
                                      IIdentityService identityService)
            : base(navigationService, cultureManager)
        {
            _identityService = identityService;
            _pageDialogService = pageDialogService;
            _userSettingsManager = userSettingsManager;
            Subject = new ValidatableObject<string>();
            Body = new ValidatableObject<string>();

            // Passes errors published on Exceptions to the injected handler; the subscription is
            // tied to Disposal so it ends with the view model.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // The predicate runs again on every change of Subject.Value or Body.Value. Because &&
            // short-circuits, a blank subject such as "  " returns false without running
            // ValidateBody, so the body is validated only while the subject has text.
            var canExecuteSendMessageCommand = ObservableEx.CombineLatest(NoCommandsIsExecuting,
                    this.WhenAnyValue(vm => vm.Subject.Value,
                                      vm => vm.Body.Value,
                                      (_, _) => ValidateSubject() && ValidateBody()))
                    .Select(ReactiveHelpers.CanExecuteCombiner);

            SendMessageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSendMessageCommand,
                                                                       canExecuteSendMessageCommand,
                                                                       Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(SendMessageCommand.IsExecuting);
        }

        #endregion

        #region -- Private methods --

        private bool ValidateSubject() => !string.IsNullOrWhiteSpace(Subject.Value);

        /// <summary>
        /// Executes the required-field command against Body before calling Body.Validate(), whose
        /// result feeds the send command's enabled state.
        /// </summary>
        private bool ValidateBody() 
        {
            ValidateBodyCommand.TryExecuteCommand();
            return Body.Validate(); 
        }

        #endregion
        #region -- Private helpers --

        /// <summary>
        /// Steps run strictly in order, and settings are read first because the request needs the
        /// role and phone number. If ContactUs throws, the thank-you alert and the back navigation
        /// are never reached, and the user stays on the page with their text.
        /// </summary>
        private async Task ExecuteSendMessageCommand()
        {
            var settings = await _userSettingsManager.GetSettings();

            await _identityService.ContactUs(new()
            {
                Body = Body.Value,
                Subject = Subject.Value,
                UserRole = settings.UserRole.AsString(EnumFormat.Description),
                HostNumber= settings.MobilePhoneNumber
            });

            await _pageDialogService.DisplayAlertAsync(DryUtilities.thankYouForReachingOut,
                                                       DryUtilities.ourTeamWillReviewYourComment,
                                                       ValidationResources.ok);

            // Navigation happens only after the alert is dismissed, because DisplayAlertAsync is
            // awaited.
            await NavigationService.GoBackAsync();
        }
        #endregion

        #region -- Overrides --

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            Title = DryPermissions.contactUs;

            // Pre-filling the subject makes ValidateSubject pass from the start; clearing it
            // disables sending again.
            Subject.Value = DryPermissions.contactUs;
        }

        #endregion
    }
}

/*
 * Backs the trip help page. It offers links to the pickup instructions, payout policy and
 * cancellation policy pages, a support message form, and a phone call to support. On navigation
 * the Subject field is filled with the localized contact-support text. ValidateBodyCommand marks
 * Body as required with the enterYourMessage prompt. SubmitCommand comes from a handler given this
 * view model, which can read the internal UserSettingsManager.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class TripHelpPageViewModel : PageViewModel
    {
        internal readonly IUserSettingsManager UserSettingsManager;
        private readonly IConfigurationsManager _configurationsManager;

        /// <summary>
        /// Both fields start as new instances, so OnNavigation can set Subject.Value and the
        /// validation command gets a non-null target.
        /// </summary>
        private ValidatableObject<string> _subject = new ValidatableObject<string>();
        private ValidatableObject<string> _body = new ValidatableObject<string>();
        private int? _userRole;

        public ValidatableObject<string> Subject
        {
            get => _subject;
            set => SetProperty(ref _subject, value);
        }
        public ValidatableObject<string> Body
        {
            get => _body;
            set => SetProperty(ref _body, value);
        }
        public int? UserRole
        {
            get => _userRole;
            set => SetProperty(ref _userRole, value);
        }

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        public DelegateCommand OpenpickupInstructions => new NavigationCommandHandler(NavigationService).OpenPage(Modules.Trip_PickupInstructions);
        public DelegateCommand OpenpayoutPolicy => new NavigationCommandHandler(NavigationService).OpenPage(Modules.Trip_PayoutPolicy);
        public DelegateCommand OpencancellationPolicy => new NavigationCommandHandler(NavigationService).OpenPage(Modules.Trip_CancellationPolicy);
        /// <summary>
        /// A new validation command is built on every read, so it always wraps the Body instance
        /// current at that moment, even after Body is replaced.
        /// </summary>
        public DelegateCommand ValidateBodyCommand => new RequiredValidationCommand<string>(Body, AppResource.enterYourMessage);
        public DelegateCommand SubmitCommand => new SubmitCommandHandler(this).Subscribe();
        public DelegateCommand contactSupportCommand => new DelegateCommand(async () =>
        {
            ShowLoading();

            // The "tel:" scheme makes Launcher hand the configured support number to the phone
            // dialer.
            var phoneNumber = "tel:" + _configurationsManager.Configurations.Identity.ContactUsPhoneNumber;

            try
            {
                await Launcher.OpenAsync(phoneNumber);
            }
            catch (System.Exception)
            {
                // The device cannot open the phone dialer.
            }
            finally
            {
                // The loading indicator is cleared whether the dialer opened or the failure was
                // swallowed.
                HideLoading();
            }
        }); 

        public TripHelpPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IUserSettingsManager userSettingsManager, IConfigurationsManager configurationsManager) : base(navigationService, pageDialogService)
        {
            UserSettingsManager = userSettingsManager;
            _configurationsManager = configurationsManager;
        }

        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            // This runs on every navigation mode, so returning to the page resets Subject to the
            // default text.
            Subject.Value = AppResource.contactSupport;

            return Task.FromResult(0);
        }
    }
}

/*
 * Backs the help-center page for one general inquiry topic. It lists the topic's questions and
 * opens a question page, starts a complaint message, or dials the support number. The Topic comes
 * from navigation parameters and also sets the page Title, which is later passed on as TopicTitle.
 * The user role is read again from settings on every navigation.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Constants;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.HelpCenter;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Models;
using EnumsNET;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace Dalberex.ViewModels.HelpCenter
{
    public sealed class SpecificGeneralInquiryPageViewModel : PageViewModel
    {
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IConfigurationsManager _configurationsManager;
        private Topic _topic;
        private UserRole _userRole;

        public SpecificGeneralInquiryPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IUserSettingsManager userSettingsManager, IConfigurationsManager configurationsManager) : base(navigationService, pageDialogService)
        {
            _userSettingsManager = userSettingsManager;
            _configurationsManager = configurationsManager;
        }

        public Topic Topic
        {
            get => _topic;
            set => SetProperty(ref _topic, value);
        }

        public UserRole UserRole
        {
            get => _userRole;
            set => SetProperty(ref _userRole, value);
        }

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        /// <summary>
        /// The question comes straight from the command parameter, with no index or null check, and
        /// the page Title is sent as the topic title.
        /// </summary>
        public DelegateCommand<Question> SelectedQuestionCommand => new DelegateCommand<Question>(async question =>
            await NavigationService.NavigateAsync("Dalberex_FaqQuestion", new NavigationParameters { { "Question", question }, { "TopicTitle", Title } }));

        public DelegateCommand OpenComplinePage => new DelegateCommand(async () =>
        {
            // Stores the General category description in the shared state store under the
            // help-center category key before the message page opens.
            Singleton<StateManager>.Instance.SetItem(StateConstants.HelpCenter.CategoryCode, HelpCenterEnum.General.AsString(EnumFormat.Description));
            await NavigationService.NavigateAsync(NavigationConstants.Vehicle_MessageUs);
        });

        public DelegateCommand CallUs => new DelegateCommand(async () =>
        {
            // Configurations must be loaded before the phone number is read; this await is outside
            // the try, so a loading failure is not swallowed.
            await _configurationsManager.EnsureConfigurationsLoaded(ConfigurationGroup.Identity);
            try
            {
                // The try also covers building the tel: URI, so a failure there is ignored just
                // like a failure to launch the dialer.
                await Launcher.OpenAsync(new Uri("tel:" + _configurationsManager.Configurations.Identity.ContactUsPhoneNumber));
            }
            catch (Exception)
            {
                // The device cannot open the phone dialer.
            }
        });

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            if (parameters.TryGetValue("Topic", out Topic topic))
            {
                Topic = topic;
                // The Title is set only when a Topic parameter was found; otherwise the earlier
                // Topic and Title stay.
                Title = topic.Title;
            }

            // The role is refreshed on every navigation, including back navigation.
            UserRole = (await _userSettingsManager.GetSettings()).UserRole;
        }
    }
}

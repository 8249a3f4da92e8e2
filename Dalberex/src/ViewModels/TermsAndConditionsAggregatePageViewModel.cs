/*
 * Offers five commands that each navigate to the static HTML viewer page with a localized title
 * and a document address. Each command picks the Arabic or English address by whether the current
 * culture writes right to left. All five commands are built with the same NoCommandsIsExecuting
 * stream and Exceptions sink, and that stream also drives the busy state. Initialization first
 * loads the user settings to fill UserRole, then reads an optional deep-link parameter that may
 * start one of four commands at once.
 */
using System;
using Prism.Common;
using Prism.Navigation;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Extensions;
using ReactiveUI.Fody.Helpers;
using Dalberex.Resources;
using PageViewModelBase = Core.FE.XAM.ViewModels.Reactive.ReactivePageViewModel;

namespace Dalberex.ViewModels
{
    public sealed class TermsAndConditionsAggregatePageViewModel : ReactivePageViewModel
    {
        #region Members Declarations

        /// <summary>
        /// Navigation key for the viewer page; the parameter keys sent with it are built with
        /// nameof on Title and StaticHtmlViewerPageViewModel.Url, so they match the names that
        /// page's Initialize looks up.
        /// </summary>
        private const string StaticHtmlViewerView = "Dalberex_StaticHtmlViewer";

        private readonly IUserSettingsManager _userSettingsManager;
        private readonly ICultureManager _cultureManager;

        #endregion

        #region Properties

        /// <summary>
        /// Stays null until InitializeAsync copies the role from the stored user settings; the
        /// Reactive attribute adds change notification to the auto-property.
        /// </summary>
        [Reactive]
        public UserRole? UserRole { get; set; }

        #endregion

        #region Commands

        public ICommand OpenTermsAndConditionsCommand { get; }
        public ICommand OpenDriverSupplementaryTermsCommand { get; }
        public ICommand OpenOwnerSupplementaryTermsCommand { get; }
        public ICommand OpenPrivacyPolicyCommand { get; }
        public ICommand OpenInsurancePolicyCommand { get; }

        #endregion

        public TermsAndConditionsAggregatePageViewModel(INavigationService navigationService,
                                                        ICultureManager cultureManager,
                                                        IExceptionHandler exceptionHandler,
                                                        IUserSettingsManager userSettingsManager)
            : base(navigationService, cultureManager)
        {
            _userSettingsManager = userSettingsManager;
            _cultureManager = cultureManager;

            // Subscribed before the commands are created, so their failures that go to Exceptions
            // are handed to exceptionHandler.
            Exceptions.Subscribe(exceptionHandler.Handle);

            // Every command receives the same NoCommandsIsExecuting and Exceptions, so the five
            // share one execution gate and one error path.
            OpenTermsAndConditionsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenTermsAndConditionsCommand, NoCommandsIsExecuting, Exceptions);
            OpenDriverSupplementaryTermsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenDriverSupplementaryTermsCommand, NoCommandsIsExecuting, Exceptions);
            OpenOwnerSupplementaryTermsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenOwnerSupplementaryTermsCommand, NoCommandsIsExecuting, Exceptions);
            OpenPrivacyPolicyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenPrivacyPolicyCommand, NoCommandsIsExecuting, Exceptions);
            OpenInsurancePolicyCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteOpenInsurancePolicyCommand, NoCommandsIsExecuting, Exceptions);

            // Busy state follows the same stream that gates the commands.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        /// <summary>
        /// Only the TextInfo.IsRightToLeft flag is checked, so any right-to-left culture gets the
        /// "_Ar" document and every other culture gets the "_En" one.
        /// </summary>
        private async Task ExecuteOpenTermsAndConditionsCommand()
        {
            if (_cultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.termsAndConditions },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Terms_Conditions_Ar.htm" }
                });
            }
            else
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.termsAndConditions },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Terms_Conditons_En.htm" }
                });
            }
        }

        /// <summary>
        /// Bound to the renter supplemental terms: the title is AppResource.renterSupplementalTerms
        /// even though the command name says driver.
        /// </summary>
        private async Task ExecuteOpenDriverSupplementaryTermsCommand()
        {
            if (_cultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.renterSupplementalTerms },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Renter_Suplementary_Ar.htm" }
                });
            }
            else
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.renterSupplementalTerms },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Renter_Suplementary_En.htm" }
                });
            }
        }

        /// <summary>
        /// Same pattern as the other commands, with the owner supplemental title and documents.
        /// </summary>
        private async Task ExecuteOpenOwnerSupplementaryTermsCommand()
        {
            if (_cultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.ownerSupplementalTerms },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Owner_Suplementary_Ar.htm" }
                });
            }
            else
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.ownerSupplementalTerms },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Owner_Suplementary_En.htm" }
                });
            }
        }

        /// <summary>
        /// Same right-to-left choice, for the privacy policy documents.
        /// </summary>
        private async Task ExecuteOpenPrivacyPolicyCommand()
        {
            if (_cultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.privacyPolicy },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Privacy_Policy_Ar.htm" }
                });
            }
            else
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.privacyPolicy },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Privacy_Policy_En.htm" }
                });
            }
        }

        /// <summary>
        /// Same right-to-left choice, for the insurance policy documents.
        /// </summary>
        private async Task ExecuteOpenInsurancePolicyCommand()
        {
            if (_cultureManager.CurrentCulture.TextInfo.IsRightToLeft)
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.insurancePolicy },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Insurance_Policy_Ar.htm" }
                });
            }
            else
            {
                await NavigationService.NavigateAsync(StaticHtmlViewerView, new NavigationParameters
                {
                    { nameof(PageViewModelBase.Title), AppResource.insurancePolicy },
                    { nameof(StaticHtmlViewerPageViewModel.Url), "http://content.example:60/Insurance_Policy_En.htm" }
                });
            }
        }

        /// <summary>
        /// Runs when the page opens from a deep link; the "DeepLinkType" value decides which
        /// document, if any, opens without a tap.
        /// </summary>
        private void HandleDeepLinks(IParameters parameters)
        {
            // A missing key ends here; a null value that is present passes and ends in the default
            // branch.
            if (!parameters.TryGetValue("DeepLinkType", out DeepLinkingScreen? deepLinkType))
            {
                return;
            }

            // Example: DeepLinkType PrivacyPolicy runs OpenPrivacyPolicyCommand and the viewer
            // opens the privacy policy for the current culture.
            switch (deepLinkType)
            {
                // These listed screens and any unlisted value fall through to default and do
                // nothing; no deep link opens the general terms.
                case DeepLinkingScreen.Terms:
                case DeepLinkingScreen.VehicleAddProcess:
                case DeepLinkingScreen.Payment:
                case DeepLinkingScreen.ChangePayment:
                case DeepLinkingScreen.FromRenter:
                case DeepLinkingScreen.FromOwner:
                case DeepLinkingScreen.PersonalDocuments:
                case DeepLinkingScreen.VehicleDocuments:
                case DeepLinkingScreen.ResolveDriverLicense:
                case DeepLinkingScreen.ResolveDriverLoyaltyPoint:
                case DeepLinkingScreen.EquityRequest:
                default:
                    break;
                // Only OwnerSupp, DriverSupp, PrivacyPolicy and InsurancePolicy start a command,
                // each through TryExecuteCommand on the public command property.
                case DeepLinkingScreen.OwnerSupp:
                    OpenOwnerSupplementaryTermsCommand.TryExecuteCommand();
                    break;
                case DeepLinkingScreen.DriverSupp:
                    OpenDriverSupplementaryTermsCommand.TryExecuteCommand();
                    break;
                case DeepLinkingScreen.PrivacyPolicy:
                    OpenPrivacyPolicyCommand.TryExecuteCommand();
                    break;
                case DeepLinkingScreen.InsurancePolicy:
                    OpenInsurancePolicyCommand.TryExecuteCommand();
                    break;
            }
        }

        #region Overrides

        /// <summary>
        /// Order matters: base initialization first, then the awaited settings load, then deep
        /// links, so any command started from a deep link runs after UserRole is set.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // If loading the settings throws, the exception leaves this method before
            // HandleDeepLinks runs, so no deep-linked document opens.
            UserSettings userSettings = await _userSettingsManager.GetSettings();
            UserRole = userSettings.UserRole;

            HandleDeepLinks(parameters);
        }

        #endregion
    }
}

/*
 * Backs a terms page built on Prism DelegateCommands and properties stored through SetProperty.
 * OnNavigation loads the user's role from settings as an int, and that value then picks both the
 * supplemental terms route and the home page reached after acceptance. The view navigates through
 * route-name properties and NavigateToPageCommand, opens external links through the platform
 * launcher, and toggles a check box that also drives ShowAcceptedTerms. Accepting calls the
 * identity service and then resets the navigation stack to a home page chosen by role.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Identity.Services.Identity;
using Core.FE.XAM.ViewModels.Prism;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Core.FE.XAM.Commands;
using Xamarin.Essentials;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Extensions;

namespace Dalberex.ViewModels.TermsAndConditions
{
    public sealed class TermsAndConditionsPageViewModel : PageViewModel
    {
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IIdentityService _identityService;
        private int? _viewMode;

        public int? ViewMode
        {
            get => _viewMode;
            set => SetProperty(ref _viewMode, value);
        }

        private bool _isAccepted = true;

        public bool IsAccepted
        {
            get => _isAccepted;
            set => SetProperty(ref _isAccepted, value);
        }

        private bool _selected;

        public bool Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        private ObservableCollection<BaseLookup> _selectedTerms = new ObservableCollection<BaseLookup>();

        public ObservableCollection<BaseLookup> SelectedTerms
        {
            get => _selectedTerms;
            set => SetProperty(ref _selectedTerms, value);
        }

        private ObservableCollection<bool> _isSelected = new ObservableCollection<bool>();

        public ObservableCollection<bool> IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Kept equal to Selected by SelectedCommand.
        /// </summary>
        private bool _showAcceptedTerms;

        public bool ShowAcceptedTerms
        {
            get => _showAcceptedTerms;
            set => SetProperty(ref _showAcceptedTerms, value);
        }

        /// <summary>
        /// Holds the default 0 until OnNavigation has awaited the settings; SupplementalTermsPage
        /// and AcceptTermsAndConditionCommand compare it against enum values cast to int.
        /// </summary>
        private int _role;

        public int Role
        {
            get => _role;
            set => SetProperty(ref _role, value);
        }

        public TermsAndConditionsPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService,
            IUserSettingsManager userSettingsManager,
            IIdentityService identityService) : base(navigationService, pageDialogService)
        {
            _userSettingsManager = userSettingsManager;
            _identityService = identityService;
        }

        /// <summary>
        /// Shows the loader around the settings read, and Role is reloaded each time this runs.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();

            var settings = await _userSettingsManager.GetSettings();
            // Holds the enum as an int; SupplementalTermsPage treats CarOwner as owner, and
            // AcceptTermsAndConditionCommand treats Driver as driver.
            Role = (int) settings.UserRole;

            HideLoading();
        }

        /// <summary>
        /// Route names returned as constants, suited as the string argument of
        /// NavigateToPageCommand.
        /// </summary>
        public string InsurancePolicyTermsPage
        {
            get => "Dalberex_InsurancePolicy";
        }

        public string PrivacyPolicyPage
        {
            get => "Dalberex_PrivacyPolicy";
        }

        public string SupplementalTermsPage
        {
            // Every role other than CarOwner is sent to the drivers' supplemental page.
            get => Role == (int) UserRole.CarOwner ? "Dalberex_OwnersSupplementalTerms" : "Dalberex_DryversSupplemental";
        }

        public string TermsAndConditionsPage
        {
            get => "Dalberex_TermsAndConditions";
        }

        /// <summary>
        /// Each of these expression-bodied command properties builds a new command every time it is
        /// read.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        /// <summary>
        /// The task from NavigateAsync is not awaited, so HideLoading runs as soon as navigation
        /// starts rather than when it finishes.
        /// </summary>
        public DelegateCommand<string> NavigateToPageCommand => new DelegateCommand<string>(page =>
        {
            ShowLoading();
            NavigationService.NavigateAsync(page);
            HideLoading();
        });

        public DelegateCommand<string> BrowseLinkCommand => new DelegateCommand<string>(async link =>
            await Launcher.OpenAsync(new Uri("http://" + link)));

        /// <summary>
        /// One toggle keeps ShowAcceptedTerms equal to Selected; for example, going from false to
        /// true sets both to true.
        /// </summary>
        public DelegateCommand SelectedCommand => new DelegateCommand(() =>
        {
            Selected = !Selected;
            ShowAcceptedTerms = Selected;
        });

        /// <summary>
        /// The loader is shown before the service call and hidden in finally, so it clears on both
        /// success and failure. Any exception from the call or the navigation goes to e.Handle
        /// along with the navigation and dialog services.
        /// </summary>
        public DelegateCommand AcceptTermsAndConditionCommand => new DelegateCommand(async () =>
        {
            ShowLoading();

            try
            {
                await _identityService.AcceptTermsAndConditions();

                // After accepting, an absolute URI resets the stack: a Driver goes to the driver
                // home, and every other role goes to the car-owner home.
                if (Role == (int) UserRole.Driver)
                {
                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_DriverHome");
                }
                else
                {
                    await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
                }
            }
            catch (Exception e)
            {
                e.Handle(NavigationService, PageDialogService);
            }
            finally
            {
                HideLoading();
            }
        });
    }
}

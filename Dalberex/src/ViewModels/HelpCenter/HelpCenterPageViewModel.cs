/*
 * View model for a help center page. On each navigation it shows a loading indicator, awaits the
 * user's settings, sets two view flags from the user's role, then hides the indicator. Its
 * commands navigate onward; two of them first store a category code in the shared StateManager
 * singleton under "CategoryCode", so the page they open can read which support category was
 * chosen.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.HelpCenter;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using EnumsNET;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;

namespace Dalberex.ViewModels.HelpCenter
{
    public sealed class HelpCenterPageViewModel : PageViewModel
    {
        #region Fields

        private readonly IUserSettingsManager _userSettingsManager;

        private bool _isOwner;

        #endregion

        #region Properties

        /// <summary>
        /// SetProperty raises change notification only when the value differs, so bound views
        /// update after OnNavigation sets the flags.
        /// </summary>
        public bool IsOwner { get => _isOwner; set => SetProperty(ref _isOwner, value); }

        private bool _isBoth;

        /// <summary>
        /// True for CarOwner and Driver, false for Both and BothViaOwner, as set in OnNavigation.
        /// </summary>
        public bool IsBoth { get => _isBoth; set => SetProperty(ref _isBoth, value); }

        /// <summary>
        /// Each read of this property builds a new handler and command.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand OpenGeneralInquiry => new NavigationCommandHandler(NavigationService).OpenPage("Dalberex_GeneralInquiry");

        public DelegateCommand OpenMyTrips => new DelegateCommand(async () =>
                                                                  {
                                                                      // Stored as the enum's Description text, and stored
                                                                      // before navigating, so it is already present when
                                                                      // the target page loads.
                                                                      Singleton<StateManager>.Instance.SetItem("CategoryCode", HelpCenterEnum.TripsTS.AsString(EnumFormat.Description));
                                                                      await NavigationService.NavigateAsync("Vehicle_HelpCenterTripSupport");
                                                                  });

        public DelegateCommand OpenMyCarsCommand => new DelegateCommand(async () =>
                                                                    {
                                                                        Singleton<StateManager>.Instance.SetItem("CategoryCode", HelpCenterEnum.Cars.AsString(EnumFormat.Description));
                                                                        await NavigationService.NavigateAsync("Vehicle_CarSupport");
                                                                    });

        #endregion

        #region Constructor

        public HelpCenterPageViewModel(INavigationService navigationService,
                                       IPageDialogService pageDialogService,
                                       IUserSettingsManager userSettingsManager)
            : base(navigationService, pageDialogService)
        {
            _userSettingsManager = userSettingsManager;
        }

        #endregion

        #region Interface implemenetation

        public async override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();

            var userSettings = await _userSettingsManager.GetSettings();

            // A role not listed here leaves both flags at their previous values, which start as
            // false.
            switch (userSettings.UserRole)
            {
                case UserRole.CarOwner:
                    IsOwner = true;
                    IsBoth = true;
                    break;

                case UserRole.Driver:
                    IsOwner = false;
                    IsBoth = true;
                    break;

                case UserRole.Both:
                    IsOwner = false;
                    IsBoth = false;
                    break;

                case UserRole.BothViaOwner:
                    IsOwner = true;
                    IsBoth = false;
                    break;
            }

            // Reached only if GetSettings completes without throwing.
            HideLoading();
        }

        #endregion
    }
}

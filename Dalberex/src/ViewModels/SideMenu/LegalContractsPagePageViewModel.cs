/*
 * Backs a legal-contracts page that opens PDF documents in the external launcher and offers back
 * and contact navigation. OnNavigation reads the user's settings to set IsCarOwner. Each document
 * command raises its clicked flag, awaits the launcher, waits one second and then clears the flag,
 * and every flag change raises property-changed notification through SetProperty.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace Dalberex.ViewModels.SideMenu
{
    public sealed class LegalContractsPagePageViewModel : PageViewModel
    {
        private readonly IUserSettingsManager _userSettingsManager;

        private bool _clicked;
        private bool _isCarOwner;

        /// <summary>
        /// Set only in OnNavigation, where it is true when the user's role is CarOwner and false
        /// otherwise.
        /// </summary>
        public bool IsCarOwner
        {
            get => _isCarOwner;
            set => SetProperty(ref _isCarOwner, value);
        }

        public bool RentalAgreementClicked
        {
            get => _clicked;
            set => SetProperty(ref _clicked, value);
        }

        public bool RentalAgreementStandardClicked
        {
            get => _clicked;
            set => SetProperty(ref _clicked, value);
        }

        public bool DepositOfTrustClicked
        {
            get => _clicked;
            set => SetProperty(ref _clicked, value);
        }

        public DelegateCommand GoBackCommand => new NavigationCommandHandler(NavigationService).GoBack();

        public DelegateCommand OpenContactUsCommand => new NavigationCommandHandler(NavigationService).OpenPage("Dalberex_HelpCenter");

        /// <summary>
        /// Each read of this property creates a new command that runs the async lambda.
        /// </summary>
        public DelegateCommand OpenRentalAgreementCommand => new Prism.Commands.DelegateCommand(async () =>
        {
            RentalAgreementClicked = true;

            // The flag stays true while the launch is awaited and for the one-second delay that
            // follows.
            await Launcher.OpenAsync(new Uri("http://mobileapp.carrental.example:60/DALBEREX-DOC-RA-PERS-new.pdf"));

            await Task.Delay(1000);

            // This is reached only if OpenAsync completes; if it throws, the flag is left true.
            RentalAgreementClicked = false;
        });

        public DelegateCommand OpenStandardRentalAgreementCommand => new Prism.Commands.DelegateCommand(async () =>
        {
            RentalAgreementStandardClicked = true;

            await Launcher.OpenAsync(new Uri("http://mobileapp.carrental.example:60/DALBEREX-DOC-RA-DALBEREX-new.pdf"));

            await Task.Delay(1000);

            RentalAgreementStandardClicked = false;
        });

        public DelegateCommand OpenDepositOfTrustCommand => new Prism.Commands.DelegateCommand(async () =>
        {
            DepositOfTrustClicked = true;

            await Launcher.OpenAsync(new Uri("https://documents.carrental.example/Docs/Deposit_of_Trust.pdf"));

            await Task.Delay(1000);

            DepositOfTrustClicked = false;
        });

        public LegalContractsPagePageViewModel(INavigationService navigationService, IUserSettingsManager userSettingsManager, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            _userSettingsManager = userSettingsManager;
        }

        /// <summary>
        /// Runs on every navigation to the page, so IsCarOwner is refreshed from the current
        /// settings each time.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            Common.Models.UserSettings userSettings = await _userSettingsManager.GetSettings();

            IsCarOwner = userSettings.UserRole is UserRole.CarOwner;
        }
    }
}

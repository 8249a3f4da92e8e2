using System;
using System.Collections.Generic;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Utilities;
using Dalberex.Modules.Vehicle.Enums.Filters;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class BrowsingVehiclesPageViewModel
    {
        private const string DeepLinkSearchKey = "DeepLinkSearch";

        private bool _isActive;

        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                if (_isActive == value)
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _isActive, value);
                Dalberex.Common.Utilities.AppLifecycle.IsOnVehiclePage = value;
                IsActiveChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [Reactive] public PricingPer PriceDisplay { get; set; }

        [Reactive] public double BonusExtraPercentage { get; set; }

        [Reactive] public int UpperBoundTripDurationForBonusInDays { get; set; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                Initialize(parameters);
            }
        }

        public void OnResume()
        {
            if (IsActive)
            {
                RefreshVehiclesCommand.Execute().Subscribe();
            }
        }

        public void OnSleep()
        {
        }

        public async Task ApplyDeepLink(IDictionary<string, string> dictionary)
        {
            Singleton<StateManager>.Instance.SetItem(DeepLinkSearchKey, dictionary);
            if (IsActive)
            {
                await SetDeepLinkSearchFromStorageIfAvailable();
            }
        }

        private void SetParameters(INavigationParameters parameters)
        {
            if (parameters == null)
            {
                return;
            }

            if (parameters.TryGetValue(nameof(IsOpenedFromOwner), out bool isOpenedFromOwner))
            {
                IsOpenedFromOwner = isOpenedFromOwner;
            }

            if (parameters.TryGetValue(nameof(BrowseVehicleListPages), out Dalberex.Modules.Vehicle.Enums.BrowseVehicleListPages page))
            {
                BrowseVehicleListPages = page;
            }
        }

        private async Task SetDeepLinkSearchFromStorageIfAvailable()
        {
            var stateManager = Singleton<StateManager>.Instance;
            if (stateManager.GetItem(DeepLinkSearchKey) is IDictionary<string, string>)
            {
                stateManager.SetItem(DeepLinkSearchKey, null);
                await RefreshVehiclesCommand.Execute().ToTask();
            }
        }

        private void ExecuteDismissTripsPendingOverlayCommand()
        {
            IsTripsPendingOverlayVisible = false;
            _tripsPendingOverlayTcs?.TrySetResult(true);
        }

        private void ExecuteDismissTripsAcceptedOverlayCommand()
        {
            IsTripsAcceptedOverlayVisible = false;
            _tripsAcceptedOverlayTcs?.TrySetResult(true);
        }

        private void ExecuteDismissTripsUpcomingOverlayCommand()
        {
            IsTripsUpcomingOverlayVisible = false;
            _tripsUpcomingOverlayTcs?.TrySetResult(true);
        }
    }
}

/*
 * Declares the commands that the vehicle browsing page's bindings call, as one part of a partial
 * view model. Most are ReactiveCommands whose type arguments fix the input each takes and the
 * result each emits to subscribers. One is a plain Xamarin.Forms command that is built lazily and
 * only sets a flag.
 */
using Dalberex.Common.Models.Booking;
using System.Reactive;
using System.Windows.Input;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Services;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Vehicle.Interfaces;
using Prism;
using Prism.AppModel;
using Xamarin.Forms;
using ReactiveUI;
using Xamarin.Forms.Maps;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class BrowsingVehiclesPageViewModel
        : ReactivePageViewModel, IApplicationLifecycleAware, IActiveAware, IDeepLinkTarget,
          IPriceDisplayViewModel, IBonusViewModel, IToggleFavoriteCommander, IIsGuestHolder
    {
        /// <summary>
        /// These ReactiveCommands are get-only with no initializer, so each can be assigned only
        /// while the object is being constructed; Unit as the result means an execution signals
        /// completion and carries no data.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CheckUnratedTripsCommand { get; }
        /// <summary>
        /// Each execution emits a UserVerificationStatus to subscribers, unlike the Unit-returning
        /// commands around it.
        /// </summary>
        public ReactiveCommand<Unit, UserVerificationStatus> GetUserDocumentsStatusCommand { get; }
        public ReactiveCommand<Unit, SeasonalPriceInfo> CheckPriceBoostCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenGetApprovedScreenCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenGetExtraScreenCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenChooseLocationPageCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenLocationAndCalendarCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenFiltersPageCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenSortPopUpCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenPricingPopUpCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenTransmissionPopUpCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenCarTypePopUpCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenModelYearPopUpCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenCartScreenCommand { get; }
        public ReactiveCommand<Unit, Unit> CloseGetApprovedViewCommand { get; }
        public ReactiveCommand<Unit, Unit> CloseGetExtraViewCommand { get; }
        /// <summary>
        /// The Command is created on first read and cached in the backing field, so every later
        /// read returns the same instance; executing it only sets IsPriceBoostClosed to true.
        /// </summary>
        public ICommand ClosePriceBoostBannerCommand =>
            _hidePriceBoostBannerCommand ??= new Command(() =>
                IsPriceBoostClosed = true);

        /// <summary>
        /// Both location refreshes emit GpsAddressResponse, so subscribers can handle results from
        /// either source the same way.
        /// </summary>
        public ReactiveCommand<Unit, GpsAddressResponse> RefreshCurrentLocationCommand { get; }
        public ReactiveCommand<Unit, GpsAddressResponse> RefreshLocationFromSearchCommand { get; }
        /// <summary>
        /// Refresh and load-more share the VehicleFilterResult output type.
        /// </summary>
        public ReactiveCommand<Unit, VehicleFilterResult> RefreshVehiclesCommand { get; }
        public ReactiveCommand<Unit, VehicleFilterResult> LoadMoreVehiclesCommand { get; }
        public ICommand ToggleFavoriteCommand { get; }
        /// <summary>
        /// The tapped VehicleSummary is passed as the execute parameter.
        /// </summary>
        public ReactiveCommand<VehicleSummary, Unit> PinTappedCommand { get; }
        /// <summary>
        /// The map's visible MapSpan is passed in when executed.
        /// </summary>
        public ReactiveCommand<MapSpan, Unit> RedoSearchInThisMapSpanCommand { get; }
        public ReactiveCommand<Unit, Unit> ViewListCommand { get; }
        public ReactiveCommand<Unit, Unit> ViewMapCommand { get; }
        public ReactiveCommand<VehicleSummary, Unit> SelectedVehicleDetailCommand { get; }
        /// <summary>
        /// These three take no input and differ only in which one is invoked.
        /// </summary>
        public ReactiveCommand<Unit, Unit> FlexBeforeDaysSelectedCommand { get; }
        public ReactiveCommand<Unit, Unit> FlexNoneDaysSelectedCommand { get; }
        public ReactiveCommand<Unit, Unit> FlexAfterDaysSelectedCommand { get; }
    }
}

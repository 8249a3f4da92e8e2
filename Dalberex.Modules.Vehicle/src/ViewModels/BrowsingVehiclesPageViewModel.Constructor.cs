/*
 * Wires up the browsing page's view model: it stores the injected services, builds the reactive
 * pipelines and creates the page's commands. Loaded vehicles live in one SourceCache keyed by
 * vehicle code. Several pipelines feed from it: the bound list of all vehicles, the list of
 * vehicles that have a location, the map pins and a computed map span. The results of the refresh
 * and load-more commands are pushed to the list, map and carousel updaters defined elsewhere in
 * the class. Page activation and an app lifecycle message decide when vehicles are reloaded, using
 * flags that other parts of the class set. Banner visibility, cart counts, filter states and the
 * back button are derived through ToPropertyEx from command results or filter state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Constants;
using Dalberex.Common.Controls;
using Dalberex.Common.Enums;
using Dalberex.Common.Events;
using Dalberex.Common.Interfaces;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Services;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity;
using Dalberex.Modules.Identity.Services.Identity;
using Dalberex.Modules.Vehicle.Constants;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Events;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Interfaces;
using Dalberex.Modules.Vehicle.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Services;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.BookingCart;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using DynamicData;
using Prism;
using Prism.AppModel;
using Prism.Events;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms.Maps;
using App = Dalberex.Common.Utilities.AppLifecycle;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    public sealed partial class BrowsingVehiclesPageViewModel : ReactivePageViewModel, IApplicationLifecycleAware, IActiveAware,
        IDeepLinkTarget, IPriceDisplayViewModel, IBonusViewModel, IToggleFavoriteCommander, IIsGuestHolder
    {
        /// <summary>
        /// Only navigationService and cultureManager go to the base class. nativeService is used
        /// once below and not kept. Every other service is stored in a field for the handlers in
        /// the class's other parts.
        /// </summary>
        public BrowsingVehiclesPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager, IPopUpService popUpService, IExceptionHandler exceptionHandler,
            IEventAggregator eventAggregator, IStorageManager storageManager,
            IUserSettingsManager userSettingsManager, IConfigurationsManager configurationsManager,
            INativeService nativeService, ILookups lookups, ICreditCardService creditCardService,
            ICartManager cartManager, IIdentityService identityService, IPaymentService paymentService,
            IBookingService bookingService, IVehicleService vehicleService,
            ITripService tripService
        ) : base(
            navigationService, cultureManager)
        {
            // None of the injected services are null-checked here, so a missing one only fails
            // when a handler first uses it.
            _popUpService = popUpService;
            _exceptionHandler = exceptionHandler;
            _eventAggregator = eventAggregator;
            _storageManager = storageManager;
            _userSettingsManager = userSettingsManager;
            _configurationsManager = configurationsManager;
            _lookups = lookups;
            _creditCardService = creditCardService;
            _cartManager = cartManager;
            _identityService = identityService;
            _paymentService = paymentService;
            _bookingService = bookingService;
            _vehicleService = vehicleService;
            _tripService = tripService;

            // Closes any open soft keyboard as soon as the view model is built, before any
            // pipeline is set up.
            nativeService.HideKeyboard();

            // The page starts in list mode. The can-execute streams of ViewListCommand and
            // ViewMapCommand below read this value.
            BrowseVehicleListPages = BrowseVehicleListPages.BrowseListPage;
            // Starts with an empty filter object. Some derived properties below watch its inner
            // properties, while others react only when the whole object is replaced.
            VehicleSearchFilters = new VehicleSearchFilters();

            // Holds the loaded vehicles, keyed by VehicleCode, so a summary whose code is already
            // cached replaces the old entry instead of being added twice.
            _vehiclesCache = new SourceCache<VehicleSummary, string>(s => s.VehicleCode);

            // Each time the page becomes active, at most one pending reload flag is acted on, in a
            // fixed priority: location reload, then refresh-on-back, then filter or sort, then
            // pricing.
            this.WhenAnyValue(vm => vm.IsActive)
                .Subscribe(isActive =>
                {
                    // Kept in step with IsActive, including when the page goes inactive.
                    _isPageActive = isActive;

                    if (isActive)
                    {
                        // The deep-link marker is cleared on every activation, so it never
                        // outlives the first activation after it was set.
                        if (_isOpenedFromDeeplink)
                            _isOpenedFromDeeplink = false;

                        // The reload work is queued on the UI thread and the returned task is not
                        // awaited, so this subscriber returns before any reload finishes.
                        Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
                        {
                            // The branches are chained with else, so only the first set flag is
                            // handled. For example, if both _isLocationReloadNeeded and
                            // _isPricingFilterApplied are true, this activation reloads the list
                            // and the pricing flag stays set until the next activation.
                            if (_isLocationReloadNeeded)
                            {
                                // Each flag is reset before its await, so another activation
                                // during the reload does not run the same branch again.
                                _isLocationReloadNeeded = false;
                                await ReloadVehiclesAsListFormat();
                            }

                            else if (_isLocationRefreshedOnBack)
                            {
                                _isLocationRefreshedOnBack = false;
                                // Nothing is reloaded in this case. The searched location is made
                                // visible again on the map view model, if one exists.
                                if (VehicleMapPageVm != null) VehicleMapPageVm.SearchedLocationVisibility = true;
                            }

                            else if (_isVehicleFilterOrSortApplied)
                            {
                                _isVehicleFilterOrSortApplied = false;

                                await ReloadVehiclesAsListFormat();
                            }

                            else if (_isPricingFilterApplied)
                            {
                                // The stored minimum and maximum prices are applied first, so the
                                // reload starts only after ApplyPricingResult has completed.
                                _isPricingFilterApplied = false;
                                await ApplyPricingResult(VehicleSearchFilters.MinPrice,
                                    VehicleSearchFilters.MaxPrice);

                                await ReloadVehiclesAsListFormat();
                            }
                        });
                    }
                })
                .DisposeWith(Disposal);

            // Turns the Xamarin.Forms MessagingCenter lifecycle message into an observable.
            // Subscribing registers this view model under App.LifeCycleEventKey, and disposing
            // through Disposal unregisters it.
            Observable.FromEventPattern<EventHandler, EventArgs>(
                    handler => Xamarin.Forms.MessagingCenter.Subscribe<App>(this, App.LifeCycleEventKey, app => handler(app, EventArgs.Empty)),
                    handler => Xamarin.Forms.MessagingCenter.Unsubscribe<App>(this, App.LifeCycleEventKey)
                )
                .Subscribe(x =>
                {
                    // Messages whose sender is not the lifecycle App object are ignored.
                    // RefreshVehiclesCommand is assigned further down, and the lambda reads it
                    // only when a message arrives.
                    if (x.Sender is App app)
                    {
                        // A refresh runs only when the app was opened from a deep link while the
                        // vehicle page is current; in every other case the local deep-link marker
                        // is cleared. The Execute result is subscribed so that the command
                        // actually runs.
                        if (app.IsOpenFromDeeplink && App.IsOnVehiclePage)
                            RefreshVehiclesCommand.Execute().Subscribe();
                        else
                            _isOpenedFromDeeplink = false;
                    }
                })
                .DisposeWith(Disposal);

            // Binds every cached vehicle into _vehicles on the UI thread. DisposeMany disposes
            // summaries that implement IDisposable when they leave the cache.
            var vehicleLoader = _vehiclesCache.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _vehicles)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            // Uses the same cache, but only vehicles with a VehicleLocation reach
            // _vehiclesWithLocations.
            var onlyVehiclesWithLocation = _vehiclesCache.Connect()
                .Filter(x => x.VehicleLocation is not null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _vehiclesWithLocations)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            // Builds one pin per located vehicle off the UI thread and binds the pins back on it.
            // The label carries the VehicleCode. The pin value is the daily rate rounded down: a
            // TotalDailyRate of 45.80 becomes "45", while a rate of 0 or below shows "Free".
            var mapPinsLoader = _vehiclesCache.Connect()
                .Filter(x => x.VehicleLocation is not null)
                .ObserveOn(RxApp.TaskpoolScheduler)
                .Transform(x => new ExtPin
                {
                    Position = new Position((double)x.VehicleLocation.Lat, (double)x.VehicleLocation.Lon),
                    Address = $"{x.Make}, {x.Model}",
                    PinValue = x.TotalDailyRate > 0 ? Math.Floor(x.TotalDailyRate).ToString("0.##") : "Free",
                    Label = x.VehicleCode,
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _mapPins)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            // Recomputes the map bounds after each cache change. ToCollection hands GetMapBounds
            // the locations of the whole filtered set, not just the changed items.
            _vehiclesCache.Connect()
                .Filter(x => x.VehicleLocation is not null)
                .ObserveOn(RxApp.TaskpoolScheduler)
                .ToCollection()
                .Select(x => GetMapBounds(x.Select(x => x.VehicleLocation)))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // _mapSpanInitialized records that a bounds value has been computed. _mapSpan
                    // supplies the zoom that is reused when a carousel vehicle is selected.
                    _mapSpanInitialized = true;
                    _mapSpan = x;
                });

            // Turns the bound collection counts into booleans; an empty collection gives false.
            this.WhenAnyValue(x => x.Vehicles.Count)
                .Select(x => x > 0)
                .ToPropertyEx(this, x => x.HasListCars)
                .DisposeWith(Disposal);

            this.WhenAnyValue(x => x.VehiclesWithLocations.Count)
                .Select(x => x > 0)
                .ToPropertyEx(this, x => x.HasMapCars)
                .DisposeWith(Disposal);

            // Selecting a carousel vehicle recentres the map on that vehicle but keeps the
            // latitude and longitude spans of the last computed bounds, so only the centre moves.
            // A null selection leaves the map unchanged.
            this.WhenAnyValue(vm => vm.SelectedCarouselVehicle)
                .Subscribe(x =>
                {
                    if (x != null)
                    {
                        _newMapSpan = new MapSpan(new Position((double)x.VehicleLocation.Lat, (double)x.VehicleLocation.Lon),
                            _mapSpan.LatitudeDegrees, _mapSpan.LongitudeDegrees);
                        VehicleMapPageVm.MapSpan = _newMapSpan;
                    }
                })
                .DisposeWith(Disposal);

            // The commands below report failures into Exceptions, and each exception that reaches
            // it is handed to the injected exception handler.
            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            // Navigation and pop-up commands are gated by NoCommandsIsExecuting. The status-check
            // commands that follow use Observable.Return(true), so they can always execute.
            GoBackCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteGoBackCommand,
                NoCommandsIsExecuting,
                Exceptions);

            DisplayOverlaysCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteDisplayOverlaysCommand,
                Observable.Return(true),
                Exceptions
            );

            // This result command exposes its task's value as an observable, which later becomes
            // Cart.
            CheckCartCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteCheckCartCommand,
                Observable.Return(true),
                Exceptions
            );

            CheckOngoingTripCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteCheckOngoingTripCommand,
                Observable.Return(true),
                Exceptions
            );

            CheckUnratedTripsCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteCheckUnratedTripsCommand,
                Observable.Return(true),
                Exceptions
            );

            // Each documents-status result feeds VerifyingPercentage, PercentageString and the two
            // banner visibility properties below.
            GetUserDocumentsStatusCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteGetUserDocumentsStatusCommand,
                Observable.Return(true),
                Exceptions
            );

            // Its result drives the price boost banner and PriceChangeType.
            CheckPriceBoostCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteCheckPriceBoostCommand,
                Observable.Return(true),
                Exceptions
            );

            OpenGetApprovedScreenCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenGetApprovedScreenCommand,
                NoCommandsIsExecuting,
                Exceptions
            );

            OpenGetExtraScreenCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenGetExtraScreenCommand,
                NoCommandsIsExecuting,
                Exceptions
            );

            OpenChooseLocationPageCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenChooseLocationPageCommand,
                NoCommandsIsExecuting,
                Exceptions);

            OpenLocationAndCalendarCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenLocationAndCalendarCommand,
                NoCommandsIsExecuting,
                Exceptions);

            OpenFiltersPageCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenFiltersPageCommand,
                NoCommandsIsExecuting,
                Exceptions);

            OpenSortPopUpCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenSortPopUpCommand,
                NoCommandsIsExecuting, Exceptions);

            OpenPricingPopUpCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenPricingPopUpCommand,
                NoCommandsIsExecuting, Exceptions);

            OpenTransmissionPopUpCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenTransmissionPopUpCommand,
                NoCommandsIsExecuting, Exceptions);

            OpenCarTypePopUpCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenCarTypePopUpCommand,
                NoCommandsIsExecuting, Exceptions);

            OpenModelYearPopUpCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenModelYearPopUpCommand,
                NoCommandsIsExecuting, Exceptions);

            OpenCartScreenCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteOpenCartScreenCommand,
                NoCommandsIsExecuting, Exceptions);

            // Commands made with ReactiveCommand.Create have their ThrownExceptions forwarded to
            // Exceptions by hand, so they reach the same handler as the task-based commands.
            CloseGetApprovedViewCommand = ReactiveCommand.Create(
                ExecuteCloseGetApprovedViewCommand,
                NoCommandsIsExecuting);

            CloseGetApprovedViewCommand.ThrownExceptions
                .Subscribe(Exceptions);

            CloseGetExtraViewCommand = ReactiveCommand.Create(
                ExecuteCloseGetExtraViewCommand,
                NoCommandsIsExecuting);

            CloseGetExtraViewCommand.ThrownExceptions
                .Subscribe(Exceptions);

            RefreshCurrentLocationCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteRefreshCurrentLocationCommand,
                NoCommandsIsExecuting,
                Exceptions);

            RefreshLocationFromSearchCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteRefreshLocationFromSearchCommand,
                NoCommandsIsExecuting,
                Exceptions);

            RefreshVehiclesCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteRefreshVehiclesCommand,
                NoCommandsIsExecuting,
                Exceptions);

            // Load-more also depends on IsThereMoreVehicles, which the RefreshVehiclesCommand
            // results update below.
            var canExecuteLoadMore = this
                .NoCommandsIsExecuting
                .CombineLatest(
                    this.WhenAnyValue(x => x.IsThereMoreVehicles))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            LoadMoreVehiclesCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteLoadMoreVehiclesCommand,
                canExecuteLoadMore,
                Exceptions);

            // Guests cannot toggle favourites: the guest flag is inverted and then combined with
            // NoCommandsIsExecuting.
            var canExecuteAnyToggleFavoriteCommand = this.NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(x => x.IsGuest).Select(x => !x))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            ToggleFavoriteCommand = ReactiveHelpers.CreateCommandFromTask<VehicleSummary>(
                ExecuteToggleFavoriteCommand,
                canExecuteAnyToggleFavoriteCommand,
                Exceptions);

            // Pin taps run synchronously with the tapped VehicleSummary as their argument.
            PinTappedCommand = ReactiveCommand.Create<VehicleSummary>(
                ExecutePinTappedCommand,
                NoCommandsIsExecuting);

            PinTappedCommand.ThrownExceptions
                .Subscribe(Exceptions);

            // Takes the MapSpan to search in as its parameter.
            RedoSearchInThisMapSpanCommand = ReactiveHelpers.CreateCommandFromTask<MapSpan>(
                ExecuteRedoSearchInThisMapSpanCommand,
                NoCommandsIsExecuting,
                Exceptions);

            // Each view-switch command is disabled while its own page is shown. On the list page
            // ViewListCommand cannot run but ViewMapCommand can, and the reverse holds on the map
            // page.
            var viewListCommandCanExectue = NoCommandsIsExecuting.CombineLatest(
                this.WhenAnyValue(vm => vm.BrowseVehicleListPages, curr => curr != BrowseVehicleListPages.BrowseListPage))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            ViewListCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteViewListCommand,
                viewListCommandCanExectue,
                Exceptions);

            var viewMapCommandCanExectue = NoCommandsIsExecuting.CombineLatest(
                this.WhenAnyValue(vm => vm.BrowseVehicleListPages, curr => curr != BrowseVehicleListPages.BrowseMapPage))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            ViewMapCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteViewMapCommand,
                viewMapCommandCanExectue,
                Exceptions);

            SelectedVehicleDetailCommand = ReactiveHelpers.CreateCommandFromTask<VehicleSummary>(
                ExecuteSelectedVehicleDetailCommand,
                NoCommandsIsExecuting,
                Exceptions);

            // The three flex-day commands take no argument and share the NoCommandsIsExecuting
            // gate.
            FlexBeforeDaysSelectedCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteFlexBeforeDaysSelectedCommand,
                NoCommandsIsExecuting,
                Exceptions);

            FlexNoneDaysSelectedCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteFlexNoneDaysSelectedCommand,
                NoCommandsIsExecuting,
                Exceptions);

            FlexAfterDaysSelectedCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteFlexAfterDaysSelectedCommand,
                NoCommandsIsExecuting,
                Exceptions);

            // IsGuest starts as true and becomes false only once UserRole is something other than
            // Guest.
            this.WhenAnyValue(vm => vm.UserRole, userRole => userRole == Dalberex.Common.Enums.UserRole.Guest)
                .ToPropertyEx(this, vm => vm.IsGuest, true)
                .DisposeWith(Disposal);

            // IsOngoingTrip is the latest result of CheckOngoingTripCommand and is false before
            // its first run.
            CheckOngoingTripCommand
                .ToPropertyEx(this, vm => vm.IsOngoingTrip, false)
                .DisposeWith(Disposal);

            // Every time an ongoing trip is detected, the first invoice is reported as a trip
            // start. Nothing is reported when GetInvoicesAsync returns no invoice.
            this.WhenAnyValue(vm => vm.IsOngoingTrip)
                .Where(x => x)
                .Subscribe(async _ =>
                {
                    try
                    {
                        var getInvoicesResult = await _tripService.GetInvoicesAsync();
                        if (getInvoicesResult != null && getInvoicesResult.Any())
                            AnalyticsHandler.TrackStartTrip(getInvoicesResult.First());
                    }
                    catch (Exception ex)
                    {
                        // The subscriber is an async lambda, so an exception thrown here would
                        // escape the Rx pipeline. Catching it and pushing it into Exceptions sends
                        // it to the same handler as command failures.
                        Exceptions.OnNext(ex);
                    }
                })
                .DisposeWith(Disposal);

            // combine IsOngoingTrip and IsOpenedFromOwner to have BackButton
            this.WhenAnyValue(vm => vm.IsOngoingTrip, vm => vm.IsOpenedFromOwner,
                    (isOngoingTrip, isOpenedFromOwner) => !isOpenedFromOwner && !isOngoingTrip)
                .ToPropertyEx(this, x => x.HaveBackButton)
                .DisposeWith(Disposal);

            // Example: with an ongoing trip and the page not opened from the owner flow,
            // HaveBackButton is false and BackTitle is returnTripAfterAddCar. Every other
            // combination gives back.
            this.WhenAnyValue(vm => vm.IsOngoingTrip, vm => vm.IsOpenedFromOwner,
                    (isOngoingTrip, isOpenedFromOwner) => !isOngoingTrip || isOpenedFromOwner
                        ? TripI18N.back
                        : TripI18N.returnTripAfterAddCar)
                .ToPropertyEx(this, x => x.BackTitle)
                .DisposeWith(Disposal);

            // Until the first documents-status result arrives, VerifyingPercentage is 0.5.
            GetUserDocumentsStatusCommand
                .Select(x => x.AllDocumentsStepCompletedPercent)
                .ToPropertyEx(this, x => x.VerifyingPercentage, 0.5)
                .DisposeWith(Disposal);

            // The get-approved banner needs a status result first, since CombineLatest emits
            // nothing before both sides have a value. After that it shows only while the optional
            // user step is incomplete and the user has not closed it.
            GetUserDocumentsStatusCommand
                .CombineLatest(this.WhenAnyValue(vm => vm.IsGetApprovedClosed))
                .Select(x => x.Item1.IsUserOptionalStepCompleted == false && x.Item2 == false)
                .ToPropertyEx(this, vm => vm.IsGetApprovedVisible)
                .DisposeWith(Disposal);

            GetUserDocumentsStatusCommand
                .Select(x => x.IsUserOptionalStepCompleted == false)
                .ToPropertyEx(this, vm => vm.IsGetApprovedCloseButtonVisible)
                .DisposeWith(Disposal);

            // Formats the completion as a whole-number percent string: ToPercentage converts the
            // value and Math.Round drops the decimals before the percent sign is added.
            GetUserDocumentsStatusCommand
                .Select(x => x.AllDocumentsStepCompletedPercent)
                .Select(x => $"{Math.Round(x.ToPercentage(), 0)}%")
                .ToPropertyEx(this, vm => vm.PercentageString)
                .DisposeWith(Disposal);

            // Same rule as the get-approved banner, but driven by the owner's optional step and
            // IsGetExtraClosed.
            GetUserDocumentsStatusCommand
                .CombineLatest(this.WhenAnyValue(vm => vm.IsGetExtraClosed))
                .Select(x => x.Item1.IsOwnerOptionalStepCompleted == false && x.Item2 == false)
                .ToPropertyEx(this, vm => vm.IsGetExtraVisible)
                .DisposeWith(Disposal);

            // The price boost banner needs a result with at least one object and a banner the user
            // has not closed.
            CheckPriceBoostCommand
                .CombineLatest(this.WhenAnyValue(vm => vm.IsPriceBoostClosed))
                .Select(x => x.Item1.ObjectsCount > 0 && x.Item2 == false)
                .ToPropertyEx(this, vm => vm.IsPriceBoostBannerVisible)
                .DisposeWith(Disposal);

            // A missing PriceType is mapped to PriceConfigurationType value 0.
            CheckPriceBoostCommand
                .Select(x => (PriceConfigurationType)(x.PriceType ?? 0))
                .ToPropertyEx(this, vm => vm.PriceChangeType)
                .DisposeWith(Disposal);

            // Cart stays null until CheckCartCommand produces a result.
            CheckCartCommand
                .ToPropertyEx(this, vm => vm.Cart, null)
                .DisposeWith(Disposal);

            // Both cart projections handle null: with no cart or no checkouts the count is 0 and
            // the code set is empty. Repeated vehicle codes collapse to one entry in the set.
            this.WhenAnyValue(vm => vm.Cart)
                .Select(x => x?.Checkouts?.Count ?? 0)
                .ToPropertyEx(this, vm => vm.NumberOfVehiclesInCart)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.Cart)
                .Select(x => x?.Checkouts?.Select(x => x.VehicleCode)?.ToHashSet() ?? new HashSet<string>())
                .ToPropertyEx(this, vm => vm.VehicleCodesAddedToCart)
                .DisposeWith(Disposal);

            // IsPricingApplied is true when any of sort, price type or any other filter is
            // selected.
            this.WhenAnyValue(
                    x => x.VehicleSearchFilters.HasSortSelected,
                    x => x.VehicleSearchFilters.HasPriceTypeSelected,
                    x => x.VehicleSearchFilters.HasAnyOtherFilterSelected,
                    (x, y, z) => x || y || z)
                .ToPropertyEx(this, x => x.IsPricingApplied)
                .DisposeWith(Disposal);

            this.WhenAnyValue(x => x.VehicleSearchFilters.IsAutomaticChecked, x => x.VehicleSearchFilters.IsStickChecked,
                    (isAuto, isStick) => isAuto || isStick)
                .ToPropertyEx(this, x => x.IsVehicleTransmissionFilterApplied)
                .DisposeWith(Disposal);

            // IsVehicleTypesFilterApplied is true when any one of the seven body types is checked.
            this.WhenAnyValue(x => x.VehicleSearchFilters.IsCoupeChecked, x => x.VehicleSearchFilters.IsSedanChecked,
                    x => x.VehicleSearchFilters.IsCrossOverChecked, x => x.VehicleSearchFilters.IsMinivanChecked,
                    x => x.VehicleSearchFilters.IsSuvChecked, x => x.VehicleSearchFilters.IsVanChecked,
                    x => x.VehicleSearchFilters.IsHatchbackChecked,
                    (isCoupeChecked, isSedanChecked, isCrossOverChecked, isMinivanChecked, isSuvChecked, isVanChecked,
                            isHatchbackChecked) =>
                        isCoupeChecked || isSedanChecked || isCrossOverChecked || isMinivanChecked || isVanChecked || isSuvChecked || isHatchbackChecked)
                .ToPropertyEx(this, x => x.IsVehicleTypesFilterApplied)
                .DisposeWith(Disposal);

            // IsVehicleYearsFilterApplied is true when any one of the six year options is checked.
            this.WhenAnyValue(x => x.VehicleSearchFilters.IsYear1Checked, x => x.VehicleSearchFilters.IsYear2Checked,
                    x => x.VehicleSearchFilters.IsYear3Checked, x => x.VehicleSearchFilters.IsYear4Checked,
                    x => x.VehicleSearchFilters.IsYear5Checked,
                    x => x.VehicleSearchFilters.IsYear6Checked,
                    (isYear1Checked, isYear2Checked, isYear3Checked, isYear4Checked, isYear5Checked, isYear6Checked) =>
                        isYear1Checked || isYear2Checked || isYear3Checked || isYear4Checked || isYear5Checked || isYear6Checked)
                .ToPropertyEx(this, x => x.IsVehicleYearsFilterApplied)
                .DisposeWith(Disposal);

            // NumOfSelectedFilters, SearchLocation and SearchDates are re-evaluated only when
            // VehicleSearchFilters itself is replaced. Changes made inside the existing object
            // show up in them only after a new filter object is assigned.
            this.WhenAnyValue(vm => vm.VehicleSearchFilters)
                .Select(x => x.GetNumberOfSelectedFilters())
                .ToPropertyEx(this, x => x.NumOfSelectedFilters)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.VehicleSearchFilters)
                .Select(x => x.GetLocationSearchText)
                .ToPropertyEx(this, x => x.SearchLocation)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.VehicleSearchFilters)
                .Select(x => x.GetBookingDatesText)
                .ToPropertyEx(this, x => x.SearchDates)
                .DisposeWith(Disposal);

            // Unlike the three derived properties before it, BookingDates follows the inner
            // BookingDates property directly.
            this.WhenAnyValue(x => x.VehicleSearchFilters.BookingDates)
                .Select(TransformBookingDatesToBookingDatesText)
                .ToPropertyEx(this, x => x.BookingDates)
                .DisposeWith(Disposal);

            // OnVehicleSearchFiltersUpdated runs for the initial filter object and for each
            // replacement.
            this.WhenAnyValue(vm => vm.VehicleSearchFilters)
                .Subscribe(OnVehicleSearchFiltersUpdated)
                .DisposeWith(Disposal);

            // Both location commands send their results through ApplyStartLocationResult.
            RefreshCurrentLocationCommand.Subscribe(ApplyStartLocationResult)
                .DisposeWith(Disposal);

            RefreshLocationFromSearchCommand.Subscribe(ApplyStartLocationResult)
                .DisposeWith(Disposal);

            // On the map page, refresh results leave IsThereMoreVehicles untouched, so the
            // load-more state from list mode is kept.
            RefreshVehiclesCommand
                .Subscribe(x =>
                {
                    if (BrowseVehicleListPages != BrowseVehicleListPages.BrowseMapPage)
                        IsThereMoreVehicles = x.HasMoreToLoad;
                })
                .DisposeWith(Disposal);

            // IsVehiclesRefreshing and IsVehiclesLoadingMore follow each command's IsExecuting and
            // start at false.
            RefreshVehiclesCommand.IsExecuting
                .ToPropertyEx(this, vm => vm.IsVehiclesRefreshing, false, false)
                .DisposeWith(Disposal);

            LoadMoreVehiclesCommand
                .Subscribe(OnLoadMoreCommandFinished)
                .DisposeWith(Disposal);

            LoadMoreVehiclesCommand.IsExecuting
                .ToPropertyEx(this, vm => vm.IsVehiclesLoadingMore, false, false)
                .DisposeWith(Disposal);

            // The load-more control is visible only when vehicles are listed, more vehicles exist
            // and no load is in progress.
            this.WhenAnyValue(x => x.HasListCars, x => x.IsThereMoreVehicles, x => x.IsVehiclesLoadingMore,
                    (hasListCars, isThereMoreVehicles, isVehiclesLoadingMore) =>
                        hasListCars && isThereMoreVehicles && !isVehiclesLoadingMore)
                .ToPropertyEx(this, vm => vm.IsVehiclesLoadMoreVisible)
                .DisposeWith(Disposal);

            // Every change to the set of cart vehicle codes is passed to
            // OnVehicleCodesAddedToCartUpdated.
            this.WhenAnyValue(vm => vm.VehicleCodesAddedToCart)
                .Subscribe(OnVehicleCodesAddedToCartUpdated)
                .DisposeWith(Disposal);

            // Used to update the list of vehicles
            RefreshVehiclesCommand.Subscribe(UpdateVehiclesAsListFormat).DisposeWith(Disposal);
            LoadMoreVehiclesCommand.Subscribe(UpdateVehiclesAsListFormat).DisposeWith(Disposal);

            // Used to update the map of vehicles
            RefreshVehiclesCommand.Subscribe(UpdateVehiclesAsMapFormat).DisposeWith(Disposal);
            LoadMoreVehiclesCommand.Subscribe(UpdateVehiclesAsMapFormat).DisposeWith(Disposal);

            // Used to keep updated the price and favorite icon for the vehicles in the carousel
            RefreshVehiclesCommand.Subscribe(UpdateVehiclesInCarousel).DisposeWith(Disposal);
            LoadMoreVehiclesCommand.Subscribe(UpdateVehiclesInCarousel).DisposeWith(Disposal);

            // The shared NoCommandsIsExecuting stream is handed to the base class through
            // SetIsBusyFromIsNoCommandsExecutingObservable.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Passes the IsExecuting stream of each navigation, pop-up, location, refresh and
            // vehicle command. The status-check commands, DisplayOverlaysCommand and the three
            // flex commands are not in this list. If ToggleFavoriteCommand does not implement
            // IReactiveCommand, a constant true stream takes its place.
            RegisterNonParallelCommands(
                GoBackCommand.IsExecuting,
                OpenGetApprovedScreenCommand.IsExecuting,
                OpenGetExtraScreenCommand.IsExecuting,
                OpenChooseLocationPageCommand.IsExecuting,
                OpenLocationAndCalendarCommand.IsExecuting,
                OpenFiltersPageCommand.IsExecuting,
                OpenSortPopUpCommand.IsExecuting,
                OpenPricingPopUpCommand.IsExecuting,
                OpenTransmissionPopUpCommand.IsExecuting,
                OpenCarTypePopUpCommand.IsExecuting,
                OpenModelYearPopUpCommand.IsExecuting,
                OpenCartScreenCommand.IsExecuting,
                CloseGetApprovedViewCommand.IsExecuting,
                CloseGetExtraViewCommand.IsExecuting,
                RefreshCurrentLocationCommand.IsExecuting,
                RefreshLocationFromSearchCommand.IsExecuting,
                RefreshVehiclesCommand.IsExecuting,
                LoadMoreVehiclesCommand.IsExecuting,
                (ToggleFavoriteCommand as IReactiveCommand)?.IsExecuting ?? Observable.Return(true),
                PinTappedCommand.IsExecuting,
                RedoSearchInThisMapSpanCommand.IsExecuting,
                ViewListCommand.IsExecuting,
                ViewMapCommand.IsExecuting,
                SelectedVehicleDetailCommand.IsExecuting);
        }
    }
}

/*
 * Lets the user pick a location by searching or by using the device position, and hands the chosen
 * result back through the navigation parameters. Text typed into SearchLocation is throttled and
 * fed to UpdateSuggestedLocationsCommand, whose result replaces the contents of a keyed cache that
 * is bound, on the main thread, to SuggestedLocations. Selecting a suggestion or using the current
 * location resolves the address via GpsService, writes it into SetLocationParameters and calls its
 * DoneAction. All four commands share one busy counter, so none can start while another runs.
 * OnNavigatedTo must supply SetLocationParameters before the selection, current-location or cancel
 * commands run, since they dereference it.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models.Validation;
using Core.FE.XAM.Models.Validation.Supporting;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Services;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using DynamicData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData.Binding;
using Prism.Navigation;
using Prism.Regions.Navigation;
using Prism.Services;
using ReactiveUI;
using System.Reactive.Subjects;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Core.FE.XAM.ViewModels.Abstractions.Reactive;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Models.Address;

namespace Dalberex.Modules.Vehicle.ViewModels.Region
{
    public class SetLocationRegionViewModel : ReactiveRegionViewModel
    {
        #region Private Members

        /// <summary>
        /// Keyed by PlaceId, with null mapped to the empty string, so suggestions without a PlaceId
        /// share one key and only the last of them is kept.
        /// </summary>
        private readonly SourceCache<AddressDetail, string> _locationsCache;
        private readonly IPageDialogService _pageDialogService;
        private readonly ICultureManager _cultureManager;
        private readonly ILocationService _locationService;
        private readonly ReadOnlyObservableCollection<AddressDetail> _suggestedLocations;

        /// <summary>
        /// Set just before a command writes SearchLocation itself, so the search that this write
        /// triggers reuses the current suggestions instead of querying the service.
        /// </summary>
        private bool _isSearchLocationChanging;

        #endregion

        #region Public Properties

        /// <summary>
        /// Supplied by OnNavigatedTo; carries the done and cancel callbacks and receives the chosen
        /// location.
        /// </summary>
        public SetLocationParameters SetLocationParameters { get; set; }

        [Reactive] public string SearchLocation { get; set; }

        [ObservableAsProperty] public bool HasSuggestedLocations { get; }

        public ReadOnlyObservableCollection<AddressDetail> SuggestedLocations => _suggestedLocations;
        
        /// <summary>
        /// True only when the caller supplied a CancelAction.
        /// </summary>
        [Reactive] public bool IsCancellable { get; set; }
        #endregion

        #region Commands

        public ReactiveCommand<string, IEnumerable<AddressDetail>> UpdateSuggestedLocationsCommand { get; }

        public ReactiveCommand<Unit, Unit> UseCurrentLocationCommand { get; }

        public ReactiveCommand<AddressDetail, Unit> AddressSelectedCommand { get; }

        public ReactiveCommand<Unit, Unit> CancelCommand { get; }


        #endregion

        #region Constructor

        public SetLocationRegionViewModel(IPageDialogService pageDialogService, ICultureManager cultureManager, Core.FE.XAM.Utilities.Abstractions.Interfaces.IExceptionHandler exceptionHandler, ILocationService locationService)
        {
            _locationsCache = new SourceCache<Dalberex.Common.Models.Address.AddressDetail, string>(addr => addr.PlaceId ?? string.Empty);
            _pageDialogService = pageDialogService;
            _cultureManager = cultureManager;
            _locationService = locationService;

            // Suggestions reach the bound collection on the main thread, so the cache may be
            // edited from any thread.
            _locationsCache.Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _suggestedLocations)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            //handles the hasSuggestedLocations
            _locationsCache.CountChanged
                .Select(count => count > 0)
                .ToPropertyEx(this, x => x.HasSuggestedLocations)
                .DisposeWith(Disposal);

            // Holds how many of the four commands are running; each command can execute only while
            // this is zero.
            var locationUpdateInProgress = new BehaviorSubject<int>(0);
            //Not busy only if there is no other active command being executed
            var locationUpdateEnabled = locationUpdateInProgress.Select(x => x < 1);
            // Exceptions from every command are routed through this subject to the injected
            // handler.
            var exceptionSubject = new Subject<Exception>();
            exceptionSubject.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            UpdateSuggestedLocationsCommand = ReactiveHelpers.CreateResultCommandFromTask<string, IEnumerable<AddressDetail>>(
                ExecuteUpdateSuggestedLocationsCommand,
                locationUpdateEnabled,
                exceptionSubject);

            // Each result clears the cache and then fills it, so old suggestions never mix with
            // new ones; a null result just empties it. The command is also invoked 500 ms after
            // SearchLocation stops changing, and only when the text differs from the last value
            // passed on.
            UpdateSuggestedLocationsCommand
                .Subscribe(refreshedList =>
                {
                    _locationsCache.Edit(updater =>
                    {
                        updater.Clear();
                        updater.AddOrUpdate(refreshedList ?? Enumerable.Empty<AddressDetail>());
                    });
                })
                .DisposeWith(Disposal);

            //Execute the command when Search Location is changed
            this.WhenAnyValue(vm => vm.SearchLocation)
                .Throttle(TimeSpan.FromMilliseconds(500))
                .DistinctUntilChanged()
                .InvokeCommand(UpdateSuggestedLocationsCommand);

            UseCurrentLocationCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteUseCurrentLocationCommand,
                locationUpdateEnabled,
                exceptionSubject);

            AddressSelectedCommand = ReactiveHelpers.CreateCommandFromTask<AddressDetail>(
                ExecuteAddressSelectedCommand,
                locationUpdateEnabled,
                exceptionSubject);

            CancelCommand = ReactiveHelpers.CreateCommandFromTask(
                ExecuteCancelCommand,
                locationUpdateEnabled,
                exceptionSubject);

            //Count the commands currently executing
            var isExecutingObservables = new[]
            {
                UpdateSuggestedLocationsCommand.IsExecuting,
                UseCurrentLocationCommand.IsExecuting,
                AddressSelectedCommand.IsExecuting,
                CancelCommand.IsExecuting
            };
            // Starts at the command count because each IsExecuting stream first reports false; for
            // example 4 minus four initial falses gives 0, and one command starting brings it to
            // 1, which disables them all.
            Observable.Merge(isExecutingObservables)
                .Scan(isExecutingObservables.Length, (acc, x) => checked(acc + (x ? 1 : -1)))
                .Subscribe(locationUpdateInProgress)
                .DisposeWith(Disposal);
        }

        #endregion

        #region Commands Implementation

        /// <summary>
        /// An address without a PlaceId is ignored without any message.
        /// </summary>
        private async Task ExecuteAddressSelectedCommand(AddressDetail selectedAddressDetail)
        {
            if (string.IsNullOrWhiteSpace(selectedAddressDetail.PlaceId))
            {
                return;
            }

            var gpsAddressDetail = await GpsService.GetAddressFromPlaceId(selectedAddressDetail.PlaceId);
            // A failed lookup also returns silently, leaving the parameters and DoneAction
            // untouched.
            if (gpsAddressDetail is null ||
 
                gpsAddressDetail?.ResponseType == ResponseType.ApiError ||
                gpsAddressDetail?.ResponseType == ResponseType.NotConnected ||
                gpsAddressDetail?.ResponseType == ResponseType.RequestTimedOut ||
                gpsAddressDetail?.ResponseType == ResponseType.Uncategorized)
            {
                return;
            }
            SetLocationParameters.IsCurrentLocation = false;
            SetLocationParameters.LocationSearchCriteria = new LocationSearchCriteria(gpsAddressDetail) { IsCurrentLocation = false };

            // Raised before writing SearchLocation so the throttled search that follows does not
            // query the service for the text just filled in.
            _isSearchLocationChanging = true;
            SearchLocation = SetLocationParameters.LocationSearchCriteria.GpsArea.DetailsShown;

            // A missing DoneAction is treated as an already completed task.
            await (SetLocationParameters.DoneAction?.Invoke() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Unlike address selection, a failed lookup here shows an alert to the user.
        /// </summary>
        private async Task ExecuteUseCurrentLocationCommand()
        {
            var gpsAddressDetail = await GpsService.GetCurrentAddressUsingGoogle(false);
            if (gpsAddressDetail.ResponseType == ResponseType.ApiError ||
                gpsAddressDetail.ResponseType == ResponseType.NotConnected ||
                gpsAddressDetail.ResponseType == ResponseType.RequestTimedOut ||
                gpsAddressDetail.ResponseType == ResponseType.Uncategorized)
            {
                await _pageDialogService.DisplayAlertAsync(null, AppResource.unableToGetAddress, Core.FE.XAM.Resources.AppResource.ok);
                // On failure the parameters still switch to current-location mode, with no
                // criteria and a cleared search box, and DoneAction is not called.
                SetLocationParameters.IsCurrentLocation = true;
                SetLocationParameters.LocationSearchCriteria = null;
                SearchLocation = null;
                return;
            }

            SetLocationParameters.IsCurrentLocation = true;
            SetLocationParameters.LocationSearchCriteria = new LocationSearchCriteria(gpsAddressDetail) { IsCurrentLocation = true };

            // Same suppression of the follow-up search as in address selection.
            _isSearchLocationChanging = true;
            SearchLocation = SetLocationParameters.LocationSearchCriteria.GpsArea.DetailsShown;

            await (SetLocationParameters.DoneAction?.Invoke() ?? Task.CompletedTask);
        }

        private async Task<IEnumerable<AddressDetail>> ExecuteUpdateSuggestedLocationsCommand(string searchLocation)
        {
            // Blank text or text shorter than three characters yields an empty list, which empties
            // the suggestions; for example "ab" clears them and "abc" searches.
            if(string.IsNullOrWhiteSpace(searchLocation) || searchLocation.Length < 3)
            {
                return Enumerable.Empty<AddressDetail>();
            }

            // When a command has just written SearchLocation, the flag is consumed once and the
            // cached items are returned unchanged.
            if (!_isSearchLocationChanging)
            {
                // Queries using the current property value, at most 10 results, restricted to the
                // country of the current culture.
                var searchResults =  await _locationService.Search(new SearchQuery()
                {
                    Query = SearchLocation,
                    Limit = 10,
                    Country = _cultureManager.CurrentCountryIso2
                });

                return searchResults;
            }
            else
            {
                _isSearchLocationChanging = false;
            }
            

            return _locationsCache.Items;
        }

        /// <summary>
        /// A missing CancelAction completes at once, doing nothing.
        /// </summary>
        private async Task ExecuteCancelCommand()
        {
            await (SetLocationParameters.CancelAction?.Invoke() ?? Task.CompletedTask);
        }

        #endregion

        #region View Invocation

        public override void OnNavigatedTo(INavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Only parameters passed under the "InputParameters" key are used; otherwise the view
            // model keeps its previous state.
            if (navigationContext.Parameters.TryGetValue("InputParameters", out SetLocationParameters inputParameters))
            {
                SetLocationParameters = inputParameters;

                IsCancellable = SetLocationParameters.CancelAction != null;

                // A stored location shorter than three characters is not shown, matching the
                // minimum length required by the search. Showing one leaves the suppression flag
                // unset, so the throttled search runs a real query for it.
                if (string.IsNullOrWhiteSpace(inputParameters.LocationSearchCriteria?.GpsArea.DetailsShown) ||
                inputParameters.LocationSearchCriteria.GpsArea.DetailsShown.Length < 3)
                {
                    SearchLocation = null;
                }
                else
                {
                    SearchLocation = inputParameters.LocationSearchCriteria.GpsArea.DetailsShown;
                }

                // With no usable text, the update command is run straight away so that the blank
                // input clears any old suggestions.
                if (string.IsNullOrWhiteSpace(SearchLocation))
                {
                    UpdateSuggestedLocationsCommand.TryExecuteCommand(SearchLocation);
                }
                
            }
        }
        #endregion
    }
}

/*
 * Shows the reviews of one vehicle, loaded when the page initialises with a vehicle code.
 * RefreshReviewsCommand fetches the reviews, and its results are diffed into a cache keyed by
 * review code. That cache is bound on the main thread to the read-only Reviews collection the view
 * displays. The command's IsExecuting stream is passed to RegisterNonParallelCommands, and the
 * busy state follows NoCommandsIsExecuting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models.Specs;
using DynamicData;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using Xamarin.Forms;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.Models.Rating;

namespace Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle
{
    public sealed class VehicleReviewsPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Keyed by Code, so the cache holds at most one review per code.
        /// </summary>
        private readonly SourceCache<VehicleRatesAndReviews, string> _reviewsCache =
            new(review => review.Code);
        private readonly IVehicleService _vehicleService;
        private readonly ReadOnlyObservableCollection<VehicleRatesAndReviews> _reviews;
        public ReadOnlyObservableCollection<VehicleRatesAndReviews> Reviews => _reviews;
        public ReactiveCommand<string, IEnumerable<VehicleRatesAndReviews>> RefreshReviewsCommand { get; set; }
        public VehicleReviewsPageViewModel(
            INavigationService navigationService, 
            ICultureManager cultureManager, 
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            IVehicleService vehicleService) 
            : base(navigationService, cultureManager)
        {
            _vehicleService = vehicleService;
            // Empty change sets are suppressed, so the bound collection updates only when
            // something changed. ObserveOn applies those updates on the UI thread, which the bound
            // collection needs.
            _reviewsCache
                .Connect(predicate: null, suppressEmptyChangeSets: true)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _reviews)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            Exceptions.Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            RefreshReviewsCommand = ReactiveHelpers.CreateResultCommandFromTask<string, IEnumerable<VehicleRatesAndReviews>>(
                ExecuteRefreshReviewsCommand,
                        NoCommandsIsExecuting, Exceptions);

            RefreshReviewsCommand
            .Subscribe(refreshedReviews => 
            {
                // EditDiff removes reviews whose code is no longer returned and adds new codes.
                // Because the comparer looks only at Code, an existing review with the same code
                // is kept rather than replaced, even if its other fields changed. A null result is
                // treated as empty, which clears the list.
                _reviewsCache.EditDiff(
                    refreshedReviews ?? Enumerable.Empty<VehicleRatesAndReviews>(),
                    (first, second) => string.Equals(first.Code, second.Code, StringComparison.Ordinal));
            });

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(RefreshReviewsCommand.IsExecuting);
        }

        private async Task<IEnumerable<VehicleRatesAndReviews>> ExecuteRefreshReviewsCommand(string vehicleCode)
        {
            // A blank code skips the service call and returns an empty list, which through
            // EditDiff empties the displayed reviews.
            if (string.IsNullOrWhiteSpace(vehicleCode))
            {
                return Array.Empty<VehicleRatesAndReviews>();
            }

            // Page 1 with int.MaxValue as the page size requests every review in a single call.
            var response = await _vehicleService.GetVehicleRatingsAndReviews(
                new VehicleRatingCriteria
                {
                    VehicleCode = vehicleCode,
                    Pagination = new Pagination
                    {
                        PageNumber = 1,
                        PageSize = int.MaxValue
                    }
                });

            return response.Data.RatesAndReviews;
        }
        
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Without a VehicleCode parameter the command never runs, and the list stays empty.
            if (parameters.TryGetValue("VehicleCode", out string vehicleCode))
            {
                // Awaiting keeps initialisation pending until the command's execution completes.
                await RefreshReviewsCommand.Execute(vehicleCode);
            }
        }
    }
}

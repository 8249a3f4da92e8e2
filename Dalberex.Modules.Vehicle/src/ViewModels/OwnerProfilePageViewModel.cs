/*
 * Drives an owner profile page by turning a loaded OwnerProfile and OwnerVehicle into display
 * strings, and by loading that owner's ratings and reviews page by page into a keyed cache that
 * the page shows. The constructor wires every reactive pipeline, so the derived properties update
 * whenever OwnerProfile or OwnerVehicle is reassigned. InitializeAsync then picks whose profile to
 * show, either an OwnerId navigation parameter or the signed-in driver, and assigns the results of
 * the profile and vehicle observables for that id. Reviews are not requested until the review tab
 * is selected; after that, the load-more command appends later pages to the same cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using DynamicData;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Models.Rating;
using Dalberex.Common.Models.Specs;
using Dalberex.Modules.Identity.Helpers;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Rating;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using EnumsNET;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Rating = Dalberex.Common.Models.Rating.Rating;
using RatingCriteria = Dalberex.Common.Models.Profile.RatingCriteria;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    using RatingItem = Dalberex.Common.Models.Rating.Rating;
    public sealed partial class OwnerProfilePageViewModel : ReactivePageViewModel
    {
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly IVehicleService _vehicleService;
        /// <summary>
        /// Keyed by each rating's Code, so a review that arrives twice, for example from
        /// overlapping pages, replaces the earlier entry instead of appearing twice.
        /// </summary>
        private readonly SourceCache<RatingItem, string> _ratingsAndReviewsCache;
        /// <summary>
        /// Filled only by the Bind call in the constructor, on the main thread scheduler, so the UI
        /// sees changes on its own thread.
        /// </summary>
        private readonly ReadOnlyObservableCollection<RatingItem> _ratingsAndReviews;
        /// <summary>
        /// Sets both the page size sent to the service and the threshold below which a returned
        /// page counts as the last one.
        /// </summary>
        private const int PageSize = 4;

        [Reactive]
        public string UserId { get; set; }

        [Reactive] public OwnerViewSelfMode ViewMode { get; set; }

        [Reactive]
        public OwnerProfile OwnerProfile { get; set; }

        [Reactive]
        public OwnerVehicle OwnerVehicle { get; set; }

        [ObservableAsProperty]
        public string OwnerName { get; }

        [ObservableAsProperty]
        public float OwnerRate { get; }

        [ObservableAsProperty]
        public string RegistrationDate { get; }

        [ObservableAsProperty]
        public string ResponseHours { get; }

        [ObservableAsProperty]
        public string TotalTrips { get; }

        [Reactive]
        public bool IsCarTabSelected { get; set; }

        public ReadOnlyObservableCollection<RatingItem> RatingsAndReviews => _ratingsAndReviews;

        [ObservableAsProperty]
        public string ReviewsCount { get; }

        [ObservableAsProperty]
        public bool IsRefreshing { get; }

        [ObservableAsProperty]
        public bool IsLoadingMore { get; }

        [Reactive]
        public bool HideLoadMore { get; set; }

        public ReactiveCommand<BrowseVehicleDetails, Unit> SelectedVehicleCommand { get; }

        public ReactiveCommand<Unit, RatingAndReview> RefreshReviewsCommand { get; }

        public ReactiveCommand<Unit, RatingAndReview> LoadMoreReviewsCommand { get; }

        /// <summary>
        /// Each read of the property builds a new command; selecting the car tab only flips the
        /// flag, while the review tab's false value also starts a refresh through the
        /// IsCarTabSelected pipeline below.
        /// </summary>
        public DelegateCommand CarTabCommand => new DelegateCommand(() => IsCarTabSelected = true);

        public DelegateCommand ReviewTabCommand => new DelegateCommand(() => IsCarTabSelected = false);

        public OwnerProfilePageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IUserSettingsManager userSettingsManager,
            IVehicleService vehicleService) :
            base(navigationService, cultureManager)
        {
            _ratingsAndReviewsCache = new SourceCache<RatingItem, string>(rating => rating.Code);

            _exceptionHandler = exceptionHandler;
            _userSettingsManager = userSettingsManager;
            _vehicleService = vehicleService;

            // Starting on the car tab means the review-loading pipeline filters out its initial
            // value, so no reviews are fetched until the user switches tabs.
            IsCarTabSelected = true;

            // The 25 is the reset threshold: a change set larger than that is sent to the bound
            // collection as a single reset instead of item-by-item notifications.
            _ratingsAndReviewsCache
                .Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _ratingsAndReviews, 25)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            // Each name stream starts with null so CombineLatest can emit before both names are
            // known; otherwise OwnerName would stay unset until both had produced a value.
            _ = this
                .WhenAnyValue(vm => vm.OwnerProfile.FirstName)
                .StartWith((string)null)
                .CombineLatest(
                    this.
                        WhenAnyValue(vm => vm.OwnerProfile.LastName)
                    .StartWith((string)null),
                    (firstName, lastName) => UserHelpers.CreateFullName(firstName, lastName))
                .ToPropertyEx(
                    viewModel: this,
                    propertyExpression: vm => vm.OwnerName)
                .DisposeWith(Disposal);

            // Starts at 0 so OwnerRate has a value before any profile is loaded.
            this
                .WhenAnyValue(vm => vm.OwnerProfile.RatingAverage)
                .StartWith(0)
                .Select(ratingAverage => MathUtilities.Ceiling(ratingAverage, 5f))
                .ToPropertyEx(
                    viewModel: this,
                    propertyExpression: vm => vm.OwnerRate)
                .DisposeWith(Disposal);

            // CurrentTier arrives as a nullable number and is parsed as the underlying value of
            // TierCategory; a missing value or a failed parse becomes null.
            _ = this
                .WhenAnyValue(x => x.OwnerProfile.RegistrationDate)
                .StartWith((string)null)
                .CombineLatest(
                    this
                        .WhenAnyValue(x => x.OwnerProfile.CurrentTier)
                        .Select(currentTierAstInt => currentTierAstInt.HasValue && EnumsNET.Enums.TryParse(currentTierAstInt.Value.ToString(CultureInfo.InvariantCulture), false, out TierCategory tierCategory, EnumFormat.UnderlyingValue)
                            ? tierCategory : (TierCategory?)null)
                        .StartWith((TierCategory?)null),
                    (registrationDate, currentTierCategory) =>
                {
                    // With no registration date the whole line is suppressed, even if a tier is
                    // known.
                    if (string.IsNullOrWhiteSpace(registrationDate))
                        return null;

                    // If the shared state has no "OwnerTier" entry, or holds something other than
                    // a List<OwnerTier>, the lookup falls back to OwnerTier.Empty. A null tier is
                    // matched as TierCategory.None.
                    var allTiers = (StateManager.Instance.GetItem("OwnerTier") as List<OwnerTier>);
                    var ownerTier = allTiers?.FirstOrDefault(x => x.TierCategory == currentTierCategory.GetValueOrDefault(TierCategory.None)) ?? OwnerTier.Empty;

                    return $"{string.Format(AppResource.tieredMemberSince, ownerTier)} {new DateTimeHandler(registrationDate, DateFormat.DateOnly).Localized}";
                })
                .ToPropertyEx(
                    viewModel: this,
                    propertyExpression: vm => vm.RegistrationDate)
                .DisposeWith(Disposal);

            // A numeric value of 1 or more is shown in hours and a smaller one in minutes; for
            // example "3" gives "3 hrs" and "0.5" gives "30 mins". Null or non-numeric text, which
            // fails to parse, is passed through unchanged.
            this
                .WhenAnyValue(x => x.OwnerProfile.AverageResponseHours)
                .StartWith((string)null)
                .Select(averageResponseHours => double.TryParse(averageResponseHours, out var numericAverageResponseHours)
                    ? !(numericAverageResponseHours < 1)
                        ? numericAverageResponseHours.ToString(CultureManager.CurrentCulture) + " " + AppResource.hrs
                        : (numericAverageResponseHours * 60).ToString(CultureManager.CurrentCulture) + " " + AppResource.mins
                    : averageResponseHours)
                .ToPropertyEx(
                    viewModel: this,
                    propertyExpression: vm => vm.ResponseHours)
                .DisposeWith(Disposal);

            // Adds up the trip counts of all vehicles and skips vehicles that have no profile or
            // no count. A null OwnerVehicle gives null, while an empty one gives "0".
            this
                .WhenAnyValue(x => x.OwnerVehicle)
                .Select(ownerVehicle => ownerVehicle == null
                    ? null
                    : ownerVehicle.Select(v => v.Profile?.TripsCount)
                        .Where(tripCount => tripCount.HasValue)
                        .Select(tripCount => tripCount.Value)
                        .Sum()
                        .ToString(CultureManager.CurrentCulture))
                .ToPropertyEx(
                    viewModel: this,
                    propertyExpression: vm => vm.TotalTrips)
                .DisposeWith(Disposal);

            // Every command here is gated on NoCommandsIsExecuting, so a tap while another command
            // runs is not executed.
            SelectedVehicleCommand = ReactiveHelpers.CreateCommandFromTask<BrowseVehicleDetails>(
                ExecuteSelectedVehicleCommand,
                NoCommandsIsExecuting,
                Exceptions);

            RefreshReviewsCommand = ReactiveHelpers.CreateResultCommandFromTask<RatingAndReview>(
                ExecuteRefreshReviewsCommand,
                NoCommandsIsExecuting,
                Exceptions);

            // A refresh always returns the first page, so EditDiff makes the cache match it:
            // reviews not in that page are removed, and reviews with the same Code are treated as
            // already present.
            RefreshReviewsCommand
                .Subscribe(refreshedList => _ratingsAndReviewsCache.EditDiff(
                    refreshedList?.RatingsAndReviews ?? Enumerable.Empty<RatingItem>(),
                    (first, second) => first.Code == second.Code))
                .DisposeWith(Disposal);

            RefreshReviewsCommand
                .IsExecuting
                .ToPropertyEx(
                    viewModel: this,
                    propertyExpression: vm => vm.IsRefreshing)
                .DisposeWith(Disposal);

            // Fires each time the review tab becomes selected, so switching back and forth reloads
            // the first page every time. InvokeCommand skips the call while the command cannot
            // execute.
            _ = this.WhenAnyValue(vm => vm.IsCarTabSelected)
                .Where(isCarTabSelected => !isCarTabSelected)
                .Select(_ => Unit.Default)
                .InvokeCommand(RefreshReviewsCommand)
                .DisposeWith(Disposal);

            LoadMoreReviewsCommand = ReactiveHelpers.CreateResultCommandFromTask<RatingAndReview>(
                ExecuteLoadMoreReviewsCommand,
                NoCommandsIsExecuting,
                Exceptions);

            // Unlike a refresh, a load-more keeps existing reviews and only adds to them or
            // updates them by Code.
            LoadMoreReviewsCommand
                .Subscribe(refreshedList => _ratingsAndReviewsCache.AddOrUpdate(
                    refreshedList?.RatingsAndReviews ?? Enumerable.Empty<RatingItem>()))
                .DisposeWith(Disposal);

            LoadMoreReviewsCommand
                .IsExecuting
                .ToPropertyEx(
                    viewModel: this,
                    propertyExpression: vm => vm.IsLoadingMore)
                .DisposeWith(Disposal);

            // Both results start as null so the count shows 0 before any load. Afterward it uses
            // the larger Count of the latest refresh and load-more results; for example, 10 and 12
            // give 12.
            _ = this
                .RefreshReviewsCommand.StartWith((RatingAndReview)null)
                .CombineLatest(
                    this
                        .LoadMoreReviewsCommand.StartWith((RatingAndReview)null),
                    (refreshedList, loadMoreList) =>
                    {
                        return refreshedList == null && loadMoreList == null
                            ? 0
                            : refreshedList == null && loadMoreList != null
                                ? loadMoreList.Count
                                : refreshedList != null && loadMoreList == null
                                    ? refreshedList.Count
                                    : Math.Max(refreshedList.Count, loadMoreList.Count);
                    })
                .Select(ratingsAndReviewsCount => string.Format(AppResource.reviewsCount, ratingsAndReviewsCount))
                .ToPropertyEx(
                    viewModel: this,
                    propertyExpression: vm => vm.ReviewsCount)
                .DisposeWith(Disposal);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // A non-blank OwnerId means another user's owner profile is being viewed; otherwise
            // the signed-in user's id is used, but only when that user has the Driver role. If
            // not, UserId is left as it was.
            if (parameters.TryGetValue<string>("OwnerId", out var ownerId) &&
                !string.IsNullOrWhiteSpace(ownerId))
            {
                UserId = ownerId;
                ViewMode = OwnerViewSelfMode.FromDriverMode;
            }
            else
            {
                var settings = await _userSettingsManager.GetSettings();

                if (settings.UserRoles.Contains(UserRole.Driver))
                {
                    UserId = settings.UserId;
                    ViewMode = OwnerViewSelfMode.FromSideMenuMode;
                }
            }

            var ownerProfileObservable = CreateOwnerProfileObservable(UserId);

            // Assignment happens on the main thread, which in turn drives all the derived display
            // properties set up in the constructor.
            ownerProfileObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(ownerProfile => OwnerProfile = ownerProfile)
                .DisposeWith(Disposal);

            var ownerVehicleObservable = CreateOwnerVehicleObservable(UserId);

            ownerVehicleObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(ownerVehicle => OwnerVehicle = ownerVehicle)
                .DisposeWith(Disposal);

            // Awaiting an observable subscribes to it again and finishes when it completes, so
            // InitializeAsync waits for both loads and rethrows their errors to its caller.
            await ownerProfileObservable;

            await ownerVehicleObservable;
        }

        private async Task ExecuteSelectedVehicleCommand(BrowseVehicleDetails selectedVehicle)
        {
            // An empty selection does nothing instead of navigating without a vehicle code.
            if (selectedVehicle == null)
                return;

            await NavigationService.NavigateAsync("Vehicle_BrowseVehicleDetails", new NavigationParameters
            {
                { "VehicleCode", selectedVehicle?.VehicleCode }
            });
        }

        private async Task<RatingAndReview> ExecuteRefreshReviewsCommand()
        {
            // A refresh always asks for page 1 by passing a current count of 0.
            var refreshedList = (await _vehicleService.GetRevieweeRatingsAndReviews(CreateRatingCriteria(0)))
                .Data;

            // A page shorter than PageSize is taken as the last one and hides the load-more
            // control. An exactly full final page leaves the control visible until a later request
            // returns fewer items.
            HideLoadMore = refreshedList.RatingsAndReviews.Length < PageSize;

            return refreshedList;
        }

        private async Task<RatingAndReview> ExecuteLoadMoreReviewsCommand()
        {
            // The next page number is derived from how many reviews the cache holds; for example,
            // 8 cached reviews give page 8 / 4 + 1 = 3. With 6 cached, page 2 is requested again,
            // and AddOrUpdate keeps those already-present reviews from being duplicated.
            var refreshedList = (await _vehicleService.GetRevieweeRatingsAndReviews(CreateRatingCriteria(_ratingsAndReviewsCache.Count)))
                .Data;

            HideLoadMore = refreshedList.RatingsAndReviews.Length < PageSize;

            return refreshedList;
        }

        /// <summary>
        /// Integer division rounds down, so any partially filled page is requested again rather
        /// than skipped.
        /// </summary>
        private RatingCriteria CreateRatingCriteria(int currentCount) => new RatingCriteria
        {
            Pagination = new Pagination
            {
                PageSize = PageSize,
                PageNumber = (currentCount / PageSize) + 1
            },
            UserId = UserId
        };
    }
}

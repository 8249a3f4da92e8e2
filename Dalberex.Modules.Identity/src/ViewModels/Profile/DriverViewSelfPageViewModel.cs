/*
 * Runs a driver's own profile page: it loads the signed-in user's settings and driver profile,
 * derives display strings and an image from them, and pages the driver's received ratings and
 * reviews into a cache keyed by Code that is bound to the view. InitializeAsync starts the profile
 * load and the first review page; back navigation reloads only the profile. A refresh makes the
 * cache match page 0, while load-more merges the next page, and IsThereMoreRatings records whether
 * another page is expected. The commands share NoCommandsIsExecuting as their can-execute gate and
 * push failures into Exceptions, which the injected handler consumes.
 */
using DynamicData;
using DynamicData.Binding;
using Core.FE.XAM.Utilities;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Xamarin.Forms;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Models.Rating;
using Dalberex.Modules.Identity.Helpers;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Identity.Resources;
using Dalberex.Modules.Identity.Services.Identity;
using RatingCriteria = Dalberex.Modules.Identity.Models.RatingCriteria;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class DriverViewSelfPageViewModel : ReactivePageViewModel
    {
        #region Constants

        /// <summary>
        /// Number of ratings requested per page; also the divisor that turns the cached item count
        /// into the next page index, and the threshold below which a page counts as the last.
        /// </summary>
        public const int PageSize = 4;

        #endregion

        #region Fields

        private readonly IIdentityService _identityService;
        private readonly IUserSettingsManager _userSettingsManager;

        /// <summary>
        /// Keyed by each Rating's Code, so a rating that arrives twice replaces the earlier entry
        /// rather than appearing twice.
        /// </summary>
        private readonly SourceCache<Rating, string> _ratingsAndReviewsCache = new SourceCache<Rating, string>(notification => notification.Code);

        /// <summary>
        /// Filled only through Bind in the constructor; RatingsAndReviews exposes it read-only to
        /// the view.
        /// </summary>
        private readonly ReadOnlyObservableCollection<Rating> _ratingsAndReviews;

        #endregion

        public DriverViewSelfPageViewModel(IIdentityService identityService,
            IExceptionHandler exceptionHandler,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IUserSettingsManager userSettingsManager,
                    ICultureManager cultureManager) : base(navigationService, cultureManager)
        {
            _identityService = identityService;
            _userSettingsManager = userSettingsManager;

            // Cache changes are moved to the main thread before they reach the bound collection,
            // and DisposeMany disposes removed items that are disposable; the whole pipeline lives
            // until Disposal is disposed.
            _ratingsAndReviewsCache
                .Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _ratingsAndReviews)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            // Every command below passes Exceptions as its error sink, so their failures end here
            // instead of surfacing from Execute.
            Exceptions.Subscribe(exceptionHandler.Handle);

            #region Setup Observables


            // Username stays null until settings load, then becomes the name built from first and
            // last name.
            this.WhenAnyValue(vm => vm.UserSettings)
                .Select(userSettings => userSettings != null ?
                 UserHelpers.CreateFullName(userSettings.FirstName, userSettings.LastName) : null)
                .ToPropertyEx(this, vm => vm.Username)
                .DisposeWith(Disposal);

            // Without a non-blank registration date the text ends in a dash, e.g. "{drivingSince}
            // -"; otherwise the date is shown localized as month and year.
            this.WhenAnyValue(vm => vm.DriverProfile)
                .Select(driverProfile =>
                {
                    if (!string.IsNullOrWhiteSpace(driverProfile?.RegistrationDate))
                    {
                        var regDateString = new DateTimeHandler(driverProfile.RegistrationDate, DateFormat.MonthYear).Localized;

                        return $"{AppResource.drivingSince} {regDateString}";
                    }

                    return $"{AppResource.drivingSince} -";
                })
                .ToPropertyEx(this, vm => vm.DrivingDate)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.DriverProfile)
                 .Select(driverProfile => driverProfile == null ? 0 : driverProfile.RatingAverage.Ceiling(5.0f))
                .ToPropertyEx(this, vm => vm.RateDriver)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.DriverProfile)
                .Select(driverProfile => ImageManager.GetImageSource(driverProfile?.Image, "profile.png", ImageSize.Large))
                .ToPropertyEx(this, vm => vm.DriverImage)
                .DisposeWith(Disposal);

            // Shows the larger of the app's own trip count and the UberProfile count, which is
            // parsed as a double and rounded; a null UberProfile or unparsable text counts as 0.
            // Example: 12 own trips and "30.6" gives 31.
            this.WhenAnyValue(vm => vm.DriverProfile)
                .Select(driverProfile =>
                {
                    var numberOfTrips = driverProfile?.NumberOfTrips ?? 0;
                    var uberNumberOfTrips = driverProfile?.UberProfile != null && double.TryParse(driverProfile.UberProfile.UberNumberOfTrips, out var outNumber) ?
                        (int)Math.Round(outNumber) : 0;
                    var totalNumberOfTrips = Math.Max(numberOfTrips, uberNumberOfTrips);
                    return $"{totalNumberOfTrips} {AppResource.numberTrips}";
                })
                .ToPropertyEx(this, vm => vm.NumberOfTrips)
                .DisposeWith(Disposal);

            // Same larger-of rule for the rating, but the UberRating text is rounded to a whole
            // number first, so "4.6" becomes 5 and beats a RatingAverage of 4.8, giving "5"; with
            // 4.8 against "4" the result is "4.8".
            this.WhenAnyValue(vm => vm.DriverProfile)
                .Select(driverProfile =>
                {
                    var rating = driverProfile?.RatingAverage ?? 0;
                    var uberRating = driverProfile?.UberProfile != null && double.TryParse(driverProfile.UberProfile.UberRating, out var outNumber) ?
                        (int)Math.Round(outNumber) : 0;
                    var totalRating = Math.Max(rating, uberRating);
                    return $"{totalRating}";
                })
                .ToPropertyEx(this, vm => vm.UberRating)
                .DisposeWith(Disposal);

            #endregion

            #region Setup Commands

            // Unlike the other three commands, its IsExecuting is not passed to
            // RegisterNonParallelCommands below.
            RefreshProfileDataCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRefreshProfileDataCommand,
                NoCommandsIsExecuting, exceptions: Exceptions);

            RefreshReviewsCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteRefreshReviewsCommand, NoCommandsIsExecuting, exceptions: Exceptions);

            // EditDiff makes the cache match the returned first page: entries whose Code is absent
            // are removed, new Codes are added, and entries with an existing Code are kept as they
            // are. A null result clears the cache.
            RefreshReviewsCommand.Subscribe(refreshedList => _ratingsAndReviewsCache.EditDiff(refreshedList ?? Enumerable.Empty<Rating>(),
                (first, second) => first.Code == second.Code))
                .DisposeWith(Disposal);

            // IsRefreshing follows the refresh command's execution state and starts as false.
            RefreshReviewsCommand
                .IsExecuting.ToPropertyEx(this, vm => vm.IsRefreshing, false)
                .DisposeWith(Disposal);

            LoadMoreReviewsCommand = ReactiveHelpers.CreateResultCommandFromTask(
                ExecuteLoadMoreReviewsCommand, NoCommandsIsExecuting, exceptions: Exceptions);

            // Only adds or updates by Code, so earlier pages stay; a null result changes nothing.
            LoadMoreReviewsCommand.Subscribe(refreshedList => _ratingsAndReviewsCache.AddOrUpdate(refreshedList ?? Enumerable.Empty<Rating>()))
                .DisposeWith(Disposal);

            LoadMoreReviewsCommand
                .IsExecuting.ToPropertyEx(this, vm => vm.IsLoadingMore, false)
                .DisposeWith(Disposal);

            GoToDriverProfileCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToDriverProfileCommand,
                NoCommandsIsExecuting, exceptions: Exceptions);

            #endregion

            // Starts true so the first load-more can run. It is cleared by a short page and set
            // again when a refresh returns a full first page.
            IsThereMoreRatings = true;

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            RegisterNonParallelCommands(RefreshReviewsCommand.IsExecuting,
                LoadMoreReviewsCommand.IsExecuting, GoToDriverProfileCommand.IsExecuting);
        }

        #region Commands

        public ReactiveCommand<Unit, Unit> RefreshProfileDataCommand { get; }

        public ReactiveCommand<Unit, IEnumerable<Rating>> RefreshReviewsCommand { get; }

        public ReactiveCommand<Unit, IEnumerable<Rating>> LoadMoreReviewsCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToDriverProfileCommand { get; }

        #endregion

        #region Bindable / Observable Properties

        #region Reactive

        [Reactive]
        public UserSettings UserSettings { get; set; }

        [Reactive]
        public DriverProfile DriverProfile { get; set; }

        #endregion

        #region ObservableAsProperty

        [ObservableAsProperty]
        public string Username { get; }

        [ObservableAsProperty]
        public string DrivingDate { get; }

        [ObservableAsProperty]
        public float RateDriver { get; }

        [ObservableAsProperty]
        public ImageSource DriverImage { get; }

        [ObservableAsProperty]
        public string NumberOfTrips { get; }

        [ObservableAsProperty]
        public string UberRating { get; }

        [ObservableAsProperty]
        public bool IsRefreshing { get; }

        [ObservableAsProperty]
        public bool IsLoadingMore { get; }

        public ReadOnlyObservableCollection<Rating> RatingsAndReviews => _ratingsAndReviews;

        [Reactive]
        public bool IsThereMoreRatings { get; set; }

        #endregion

        #endregion

        #region Base Method Overrides

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // Both executions are started before either is awaited, so the reviews request does
            // not wait for the profile request to finish.
            var refreshProfileDataCommandTask = RefreshProfileDataCommand.Execute().ToTask();
            var refreshReviewsCommandTask = RefreshReviewsCommand.Execute().ToTask();

            await refreshProfileDataCommandTask;
            await refreshReviewsCommandTask;
        }

        /// <summary>
        /// Reviews are not reloaded here; only back navigation reloads the profile, and the first
        /// display relies on InitializeAsync.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                await RefreshProfileDataCommand.Execute();
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Settings must load first because their UserId feeds the profile request; assigning
        /// UserSettings and DriverProfile triggers the derived properties set up in the
        /// constructor.
        /// </summary>
        private async Task ExecuteRefreshProfileDataCommand()
        {
            UserSettings = await _userSettingsManager.GetSettings();

            var driverProfileResponse = await _identityService.GetDriverProfile(UserSettings.UserId);

            DriverProfile = driverProfileResponse.Data;
        }

        private async Task<IEnumerable<Rating>> ExecuteRefreshReviewsCommand()
        {
            // Always asks for page 0, so a refresh resets paging to the first PageSize ratings.
            var ratingsAndReviewsResponse = await _identityService
                        .GetRevieweeRatingsAndReviews(RatingCriteria
                        .CreateRatingCriteria(pageIndex: 0, pageSize: PageSize));

            var ratingsAndReviewsData = ratingsAndReviewsResponse.Data;

            // A page shorter than PageSize is taken as the last one. An exactly full last page leaves
            // the flag set, so the next load returns an empty page before it clears.
            if (ratingsAndReviewsData.RatingsAndReviews.Length < PageSize)
            {
                IsThereMoreRatings = false;
            }
            else
            {
                IsThereMoreRatings = true;
            }
            return ratingsAndReviewsData.RatingsAndReviews;
        }

        private async Task<IEnumerable<Rating>> ExecuteLoadMoreReviewsCommand()
        {
            var ratingsAndReviewsResponse = await _identityService
                        .GetRevieweeRatingsAndReviews(RatingCriteria
                        .CreateRatingCriteria(pageIndex: _ratingsAndReviewsCache.Items.Count() / PageSize, pageSize: PageSize));

            var ratingsAndReviewsData = ratingsAndReviewsResponse.Data;

            // Unlike a refresh, this never sets the flag back to true; only a refresh that returns
            // a full first page re-enables loading more.
            if (ratingsAndReviewsData.RatingsAndReviews.Length < PageSize)
            {
                IsThereMoreRatings = false;
            }
            return ratingsAndReviewsData.RatingsAndReviews;
        }

        private async Task ExecuteGoToDriverProfileCommand()
        {
            // Navigates by the registered page name; with the other non-parallel commands, it is
            // gated by NoCommandsIsExecuting.
            await NavigationService.NavigateAsync("Identity_DriverProfile");
        }
        #endregion
    }
}

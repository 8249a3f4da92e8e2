/*
 * Backs a page showing one driver's profile and their reviews, loaded page by page. The
 * constructor takes the booking from the shared StateManager entry "BookingOwner". OnNavigation
 * uses that booking's DriverId to fetch the driver's data and the first page of reviews at the
 * same time, then fills the bound properties from both. LoadReviewsCommand fetches further pages
 * through the same LoadReviews method, which merges each page into Rates and publishes a copy as
 * RatingsAndReviews. SelectedBooking must be non-null before either path runs, since both read its
 * DriverId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Factories;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Models.Rating;
using Dalberex.Modules.Vehicle.Models.Rating;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels
{
	using RatingItem = Dalberex.Common.Models.Rating.Rating;
	public sealed class DriverViewSelfPageViewModel : PageViewModel
	{
		public readonly IVehicleService VehicleService;
		private readonly ICultureManager _cultureManager;

		/// <summary>
		/// Set to true once every review the server reports has been loaded; the shown code never
		/// sets it back to false.
		/// </summary>
		private bool _hideLoadMore;
		private ImageSource _driverImage;
		private string _drivingDate;
		private DriverProfile _driverProfile= new DriverProfile();
		private string _username;
		private ImageSource _rightImageDefault;
		private BookingOwner _selectedBooking;
		private string _numberOfTrips;
		private string _reviewsCount;
		private bool _verifiedUberDriver;
		private string _uberRating;
		private float _rateDriver;

		public bool VerifiedUberDriver
		{
			get => _verifiedUberDriver;
			set => SetProperty(ref _verifiedUberDriver, value);
		}
		public bool HideLoadMore
		{
			get => _hideLoadMore;
			set => SetProperty(ref _hideLoadMore, value);
		}

		public float RateDriver
		{
			get => _rateDriver;
			set => SetProperty(ref _rateDriver, value);
		}

		public string Username
		{
			get => _username;
			set => SetProperty(ref _username, value);
		}

		public string NumberOfTrips
		{
			get => _numberOfTrips;
			set => SetProperty(ref _numberOfTrips, value);
		}

		public DriverProfile DriverProfileSelf
		{
			get => _driverProfile;
			set => SetProperty(ref _driverProfile, value);

		}
		public string DrivingDate
		{
			get => _drivingDate;
			set => SetProperty(ref _drivingDate, value);
		}
		public ImageSource RightImageDefault
		{
			// Resolved on first read and cached in the field. Right-to-left cultures get the
			// left-pointing arrow. The string converts implicitly to an ImageSource.
			get => _rightImageDefault ??= (ImageSource)(_cultureManager.CurrentCulture.TextInfo.IsRightToLeft
				? "left_white.png"
				: "right_White.png");
			set => SetProperty(ref _rightImageDefault, value);
		}
		public ImageSource DriverImage
		{
			get => _driverImage;
			set => SetProperty(ref _driverImage, value);
		}
		public string UberRating {
			get => _uberRating;
			set => SetProperty(ref _uberRating, value);
		}

		public BookingOwner SelectedBooking
		{
			get => _selectedBooking;
			set => SetProperty(ref _selectedBooking, value);
		}

		public string ReviewsCount
		{
			get => _reviewsCount;
			set => SetProperty(ref _reviewsCount, value);
		}
		public List<RatingItem> RatingsAndReviews
		{
			get => _ratingsAndReviews;
			set => SetProperty(ref _ratingsAndReviews, value);
		}

		/// <summary>
		/// Holds the reviews from every page loaded so far; its Count decides which page is
		/// requested next.
		/// </summary>
		public List<RatingItem> Rates { get; set; } = new List<RatingItem>();

		/// <summary>
		/// Expression-bodied, so each read builds a new command instance.
		/// </summary>
		public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
		
		/// <summary>
		/// Shows the loading indicator around LoadReviews, which also shows and hides it itself.
		/// </summary>
		public DelegateCommand LoadReviewsCommand => new DelegateCommand(async () =>
		{
			ShowLoading();
			await LoadReviews();
			HideLoading();
		});
		
		private List<RatingItem> _ratingsAndReviews = new List<RatingItem>();
		public DriverViewSelfPageViewModel(IVehicleService vehicleService, INavigationService navigationService,
			IPageDialogService pageDialogService, ICultureManager cultureManager) : base(navigationService,
			pageDialogService)
		{
			VehicleService = vehicleService;
			_cultureManager = cultureManager;
			DriverProfileSelf = new DriverProfile();
			SelectedBooking = StateManager.Instance.GetItem("BookingOwner") as BookingOwner;

		}

		/// <summary>
		/// Merges a fetched page into the accumulated list, treating ratings with equal Code as the
		/// same item.
		/// </summary>
		private static List<RatingItem> UpdateMergedList(IList<RatingItem> oldList, IEnumerable<RatingItem> newList) =>
			CollectionHandler.UpdateMergedList(oldList, newList,
				(oldRating, newRating) => oldRating.Code == newRating.Code);
		
		private async Task LoadReviews()
		{
			ShowLoading();
			// Requests the page that follows the reviews already held; CreateRatingCriteria
			// derives the page number from Rates.Count.
			var ratingAndReviews = await VehicleService.GetRevieweeRatingsAndReviews(CreateRatingCriteria(Rates.Count));
			Rates = UpdateMergedList(Rates, ratingAndReviews.Data.RatingsAndReviews);

			
			// Data.Count is the server's total number of reviews. Once the merged list reaches
			// that total, the load-more control is hidden.
			if (Rates.Count == ratingAndReviews.Data.Count)
			{
				HideLoadMore = true;
			}

			ReviewsCount = string.Format(AppResource.reviewsCount, ratingAndReviews.Data.Count);
			// Assigns a fresh copy, so SetProperty sees a different reference and raises the
			// change. The bound list also stays separate from Rates.
			RatingsAndReviews = new List<RatingItem>(Rates);
			HideLoading();
		}

		/// <summary>
		/// Page numbers are one-based and come from integer division. With PageSize 4, holding 0
		/// reviews gives page 1 and holding 8 gives page 3. Holding 6 gives page 2, which
		/// re-requests a partly held page; the merge matches the overlap by Code.
		/// </summary>
		private RatingCriteria CreateRatingCriteria(int currentCount)
		{
			return new RatingCriteria
			{
				Pagination = new Common.Models.Specs.Pagination {PageSize = PageSize, PageNumber = currentCount/PageSize + 1},
				UserId = SelectedBooking.DriverId
			};
		}

		public const int PageSize = 4;
		public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
		{
			ShowLoading();
			// Both the driver request and the review load start before either is awaited, so they
			// run at the same time.
			var getDriverData = VehicleService.GetDriverData(SelectedBooking.DriverId);
			var loadReviewsTask =LoadReviews();
			var data = (await getDriverData).Data;
			DriverProfileSelf = data;
			Username = DriverProfileSelf.FirstName + " " + DriverProfileSelf.LastName;
			var drivingDate = new DateTimeHandler(data.RegistrationDate, DateFormat.Minimum);

			DrivingDate = AppResource.drivingSince + " " + drivingDate.Localized;
			DriverImage = ImageManager.GetImageSource(DriverProfileSelf.Image, "profile.png");
			if (data.UberProfile != null)
			{
				if (data.UberProfile.UberVerificationStatus == (int) UberStatus.Verified)
				{
					VerifiedUberDriver = true;
				}
				// A missing trip count is shown as zero trips; otherwise the number is prefixed
				// with a space.
				if (data.UberProfile?.UberNumberOfTrips == null)
				{
					NumberOfTrips = string.Format("{0} {1}", 0, AppResource.numberTrips);
				}
				else
				{
					NumberOfTrips = " " + data.UberProfile?.UberNumberOfTrips + " " + AppResource.numberTrips;
				}
				
				// A missing Uber rating is shown as "0.0".
				if (data.UberProfile.UberRating == null)
				{
					UberRating = "0.0";
				}
				else
				{
					UberRating = " " + data.UberProfile?.UberRating;
				}
			}
			RateDriver = MathUtilities.Ceiling(DriverProfileSelf.RatingAverage, 5f);
			// Awaited after the profile fields are filled, so on the successful path HideLoading
			// runs only once both requests have finished.
			await loadReviewsTask;
			HideLoading();
		}
	}
}

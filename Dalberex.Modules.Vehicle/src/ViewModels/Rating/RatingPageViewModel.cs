/*
 * Lets one party of a trip rate the other: an owner rates the driver, or a driver rates the owner,
 * depending on which trip model arrives in the navigation parameters. InitializeAsync takes the
 * first of four parameter keys present and fills the reviewee's name, image, id, trip code and
 * prompt text. Submit is enabled only while no command runs and the reviewee id, trip code, a
 * rating of at least 1 and non-blank review are set; it posts a ReviewUser through the vehicle
 * service and then reports true through the dismiss callback, while Skip reports null. The
 * callback is cleared before it is called, so the caller gets one result.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Validations;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Rating;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Common.Models.HelpCenter;

namespace Dalberex.Modules.Vehicle.ViewModels.Rating
{
    /// <summary>
    /// Results passed through DismissAction are null when skipped and true after a review was sent.
    /// </summary>
    public sealed class RatingPageViewModel : ReactivePageViewModel, IResultPageViewModel<bool?>
    {
        private readonly IPopUpService _popUpService;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly IVehicleService _vehicleService;

        #region Reactive properties
        /// <summary>
        /// Copied from the vehicle configuration in InitializeAsync.
        /// </summary>
        [Reactive] public bool RatingRequired { get; set; }
        /// <summary>
        /// Prompt text: built from the driver's upper-cased first name when the owner rates, a
        /// fixed resource text when the driver rates.
        /// </summary>
        [Reactive] public string HowFind { get; set; }
        [Reactive] public string FullName { get; set; }
        [Reactive] public ImageSource ProfileImage { get; set; }
        /// <summary>
        /// Holds the driver id or the owner id, depending on which side opened the page.
        /// </summary>
        [Reactive] public string RevieweeId { get; set; }
        /// <summary>
        /// Filled with the trip code, not a phone number, and sent under that name in ReviewUser.
        /// </summary>
        [Reactive] public string HostNumber { get; set; }
        /// <summary>
        /// Sent unrounded with the invariant culture, e.g. 3.5 becomes "3.5" even where the current
        /// culture writes "3,5".
        /// </summary>
        [Reactive] public double RatingValue { get; set; }
        [Reactive] public ValidatableObject<string> Body { get; set; }
        #endregion

        #region Commands
        public ReactiveCommand<Unit, Unit> SkipCommand { get; }
        public ReactiveCommand<Unit, Unit> SubmitCommand { get; }
        #endregion

        #region Contructors
        public RatingPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPopUpService popUpService,
            IConfigurationsManager configurationsManager,
            IVehicleService vehicleService) : base(navigationService, cultureManager)
        {
            _popUpService = popUpService;
            _configurationsManager = configurationsManager;
            _vehicleService = vehicleService;
            // Created before the streams below so Body.Value can be read and bound from the start.
            Body = new ValidatableObject<string>();

            // Errors from both commands go to the injected handler; the subscription ends when
            // Disposal is disposed.
            Exceptions.Subscribe(exceptionHandler.Handle)
                      .DisposeWith(Disposal);

            SkipCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSkipCommand,
                                                         NoCommandsIsExecuting,
                                                         Exceptions);
            // The field check is false for a blank reviewee id or trip code, a rating under 1.0 or
            // a review of only spaces, keeping Submit disabled.
            var canExecuteSubmitCommand = NoCommandsIsExecuting.CombineLatest(this.WhenAnyValue(vm => vm.RevieweeId,
                                                                                                vm => vm.HostNumber,
                                                                                                vm => vm.RatingValue,
                                                                                                vm => vm.Body.Value,
                                                                                                (ri, hn, rv, b) => !string.IsNullOrWhiteSpace(ri)
                                                                                                                && !string.IsNullOrWhiteSpace(hn)
                                                                                                                && rv >= 1.0
                                                                                                                && !string.IsNullOrWhiteSpace(b)))
                                                                .Select(ReactiveHelpers.CanExecuteCombiner);

            SubmitCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSubmitCommand,
                                                         canExecuteSubmitCommand,
                                                         Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Placed after both commands exist, since their IsExecuting streams are read here.
            RegisterNonParallelCommands(SkipCommand.IsExecuting,
                                                     SubmitCommand.IsExecuting);
        }
        #endregion
        /// <summary>
        /// DismissAction is copied and cleared before the await, so a repeated run completes
        /// without calling the caller again; null marks a skipped rating.
        /// </summary>
        private async Task ExecuteSkipCommand()
        {
            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(null) ?? Task.CompletedTask);
        }

        private async Task ExecuteSubmitCommand()
        {
            // Unlike the car rating, the rate is not rounded before it is turned into text.
            var reviewUser = new ReviewUser
            {
                RevieweeId = RevieweeId,
                HostNumber = HostNumber,
                Rate = RatingValue.ToString(CultureInfo.InvariantCulture),
                Review = Body.Value
            };

            // If this call throws, the callback below is not invoked and DismissAction stays set,
            // and the error flows to Exceptions.
            await _vehicleService.RateReviewUser(reviewUser);

            var dismissAction = DismissAction;
            DismissAction = null;
            await (dismissAction?.Invoke(true) ?? Task.CompletedTask);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            // The callback is optional; without it Skip and Submit finish without reporting a
            // result.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<bool?, Task> dismissAction))
            {
                DismissAction = dismissAction;
            }

            RatingRequired = _configurationsManager.Configurations.Vehicle.RatingRequired;

            // Owner-side keys are checked before driver-side keys and the first match wins; when
            // none matches, the properties keep their earlier values, null at first, so Submit
            // stays disabled.
            if (parameters.TryGetValue("OwnerTripDetails", out OwnerTripDetails ownerTripDetails))
            {
                // Takes the text before the first space, e.g. "a b" yields "a", upper-cased to
                // "A"; a name with no space is used whole.
                var driverFirstName = ownerTripDetails.DriverName.Split(' ')[0];
                HowFind = string.Format(AppResource.howFindDriver, driverFirstName.ToUpper());

                ProfileImage = ImageManager.GetImageSource(ownerTripDetails.DriverImage, "Profile.png", ImageSize.Medium);

                FullName = ownerTripDetails.DriverName;
                // The driver is the reviewee here and the trip code goes into HostNumber.
                RevieweeId = ownerTripDetails.DriverId;
                HostNumber = ownerTripDetails.TripCode;
            }
            else if (parameters.TryGetValue("TripOwner", out TripOwner tripOwner))
            {
                // Same steps as for OwnerTripDetails, read from the TripOwner model.
                var driverFirstName = tripOwner.DriverName.Split(' ')[0];
                HowFind = string.Format(AppResource.howFindDriver, driverFirstName.ToUpper());

                ProfileImage = ImageManager.GetImageSource(tripOwner.DriverImage, "Profile.png", ImageSize.Medium);

                FullName = tripOwner.DriverName;
                RevieweeId = tripOwner.DriverId;
                HostNumber = tripOwner.TripCode;
            }
            else if (parameters.TryGetValue("DriverTripDetails", out DriverTripDetails driverTripDetails))
            {
                // On the driver side the prompt has no name in it and the owner becomes the
                // reviewee.
                HowFind = AppResource.howFindOwner;

                ProfileImage = ImageManager.GetImageSource(driverTripDetails.OwnerImage, "Profile.png", ImageSize.Medium);

                FullName = driverTripDetails.OwnerName;
                RevieweeId = driverTripDetails.OwnerId;
                HostNumber = driverTripDetails.TripCode;
            }
            else if (parameters.TryGetValue("TripsDriver", out TripsDriver tripsDriver))
            {
                // Same steps as for DriverTripDetails, read from the TripsDriver model.
                HowFind = AppResource.howFindOwner;

                ProfileImage = ImageManager.GetImageSource(tripsDriver.OwnerImage, "Profile.png", ImageSize.Medium);

                FullName = tripsDriver.OwnerName;
                RevieweeId = tripsDriver.OwnerId;
                HostNumber = tripsDriver.TripCode;
            }

        }

        /// <summary>
        /// Set from the navigation parameters and cleared by whichever command reports first.
        /// </summary>
        public Func<bool?, Task> DismissAction { get; set; }
    }
}

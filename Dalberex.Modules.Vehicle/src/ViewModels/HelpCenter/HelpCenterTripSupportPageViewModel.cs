/*
 * Holds the form state for the trip support help page, which TripSendMessageCommandHandler reads,
 * and partly rewrites, when it validates and sends a message. The user picks a trip type, a trip
 * and a complaint type in turn. Each selection index starts at -1, and setting the trip or
 * complaint index opens the next section once the value is 0 or more. The user role is loaded from
 * settings on the first New navigation. Together with complaint index 0, the role decides whether
 * a fine amount, a date and images are required. SendMessage, SelectedTripTypeCommand and
 * RefreshTripsCommand each build a fresh handler on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Common.Enums.HelpCenter;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.HelpCenter.Commands;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using EnumsNET;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Dalberex.Modules.Vehicle.ViewModels.HelpCenter
{
    public sealed class HelpCenterTripSupportPageViewModel : MessageUsPageViewModel
    {
        private readonly IUserSettingsManager _userSettingsManager;
        /// <summary>
        /// -1 means nothing is chosen yet; the send handler indexes TripsType, ComplainTypes, Trips
        /// and OwnerTrips with these values, so they need to point at real entries by the time a
        /// message is sent.
        /// </summary>
        private int _selectedTripTypeIndex = -1;
        private int _selectedTripIndex = -1;
        private int _selectedComplainTypeIndex = -1;
        private bool _tripsExtendPage;
        private bool _completedTypesExtendPage;
        private bool _messageUsExtendPage;
        private bool _imageValidation;
        private string _noTrip;
        private ObservableCollection<BaseTripsObservable> _trips = new ObservableCollection<BaseTripsObservable>();
        private ObservableCollection<OwnerTripsObservable> _ownerTrips = new ObservableCollection<OwnerTripsObservable>();
        /// <summary>
        /// Order matters: for an owner, index 0 (the traffic fine entry) makes the send handler
        /// require a fine amount above 0, a checked date and at least one image, and on trip-type
        /// tab 2 it also puts the amount and date into the message body.
        /// </summary>
        private ObservableCollection<BaseLookup> _complainTypes = new ObservableCollection<BaseLookup>
        {
            new BaseLookup(AppResource.reportTrafficFine, HelpCenterEnum.ReportTrafficFine.AsString(EnumFormat.Description)),
            new BaseLookup(AppResource.completedTripComplain, HelpCenterEnum.CompletedTripComplain.AsString(EnumFormat.Description)),
            new BaseLookup(AppResource.completedTripDispute, HelpCenterEnum.CompletedTripDispute.AsString(EnumFormat.Description))
        };
        private DateTime _selectedDate;
        /// <summary>
        /// Null until the first New navigation loads it; until then the send handler falls back to
        /// the driver role when it describes the user.
        /// </summary>
        private int? _userRole;

        public HelpCenterTripSupportPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            ITripService tripService, IVehicleService vehicleService, IBlobService blobService, IUserSettingsManager userSettingsManager)
            : base(navigationService, pageDialogService)
        {
            TripService = tripService;
            VehicleService = vehicleService;
            BlobService = blobService;
            _userSettingsManager = userSettingsManager;
            // The send handler executes this command when the fine amount is still null, to raise
            // the required-field error.
            FineAmountValidationCommand = new RequiredValidationCommand<string>(FineAmount, AppResource.fineAmount);
            // Set through the property so DateValue also starts as today's date.
            SelectedDate = DateTime.Today;
        }

        public ITripService TripService { get; }

        public IVehicleService VehicleService { get; }

        public IBlobService BlobService { get; }

        public int? userRole
        {
            get => _userRole;
            private set => SetProperty(ref _userRole, value);
        }

        public List<BaseTripsObservable> Ongoing { get; set; } = new List<BaseTripsObservable>();

        public List<BaseTripsObservable> UpComing { get; set; } = new List<BaseTripsObservable>();

        public List<BaseTripsObservable> Completed { get; set; } = new List<BaseTripsObservable>();

        public List<OwnerTripsObservable> OwnerOngoing { get; set; } = new List<OwnerTripsObservable>();

        public List<OwnerTripsObservable> OwnerUpComing { get; set; } = new List<OwnerTripsObservable>();

        public List<OwnerTripsObservable> OwnerCompleted { get; set; } = new List<OwnerTripsObservable>();

        /// <summary>
        /// The send handler takes the category code from this list only for trip-type indices 0 and
        /// 1; at index 2 it uses the chosen complaint type's code instead.
        /// </summary>
        public List<BaseLookup> TripsType { get; } = new List<BaseLookup>
        {
            new BaseLookup(AppResource.onGoingTrip, HelpCenterEnum.OngoingTrips.AsString(EnumFormat.Description)),
            new BaseLookup(AppResource.upComingTrip, HelpCenterEnum.UpcommingTrips.AsString(EnumFormat.Description)),
            new BaseLookup(AppResource.completed, HelpCenterEnum.CompletedTrips.AsString(EnumFormat.Description))
        };

        public ObservableCollection<BaseTripsObservable> Trips
        {
            get => _trips;
            set => SetProperty(ref _trips, value);
        }

        public ObservableCollection<OwnerTripsObservable> OwnerTrips
        {
            get => _ownerTrips;
            set => SetProperty(ref _ownerTrips, value);
        }

        public ObservableCollection<BaseLookup> ComplainTypes
        {
            get => _complainTypes;
            set => SetProperty(ref _complainTypes, value);
        }

        public int SelectedTripTypeIndex
        {
            get => _selectedTripTypeIndex;
            set => SetProperty(ref _selectedTripTypeIndex, value);
        }

        public int SelectedTripIndex
        {
            get => _selectedTripIndex;
            set
            {
                SetProperty(ref _selectedTripIndex, value);
                // Picking a trip (index 0 or more) opens the complaint-type section, and a reset
                // to -1 closes it again.
                CompletedTypesExtendPage = value >= 0;
            }
        }

        public int SelectedComplainTypeIndex
        {
            get => _selectedComplainTypeIndex;
            set
            {
                SetProperty(ref _selectedComplainTypeIndex, value);
                // Likewise, a chosen complaint type opens the message section.
                MessageUsExtendPage = value >= 0;
            }
        }

        public bool TripsExtendPage
        {
            get => _tripsExtendPage;
            set => SetProperty(ref _tripsExtendPage, value);
        }

        public bool CompletedTypesExtendPage
        {
            get => _completedTypesExtendPage;
            set => SetProperty(ref _completedTypesExtendPage, value);
        }

        public bool MessageUsExtendPage
        {
            get => _messageUsExtendPage;
            set => SetProperty(ref _messageUsExtendPage, value);
        }

        /// <summary>
        /// The send handler's validation sets this to true when no image has a valid source path;
        /// Clear sets it back to false.
        /// </summary>
        public bool ImageValidation
        {
            get => _imageValidation;
            set => SetProperty(ref _imageValidation, value);
        }

        public string NoTrip
        {
            get => _noTrip;
            set => SetProperty(ref _noTrip, value);
        }

        public ValidatableObject<string> FineAmount { get; } = new ValidatableObject<string>();

        public ValidatableObject<string> DateValue { get; } = new ValidatableObject<string>();

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                SetProperty(ref _selectedDate, value);
                // DateValue holds the text form that date validation checks, while SelectedDate
                // keeps the DateTime that goes into the fine body.
                DateValue.Value = new DateTimeHandler(value).Value;
            }
        }

        public DelegateCommand FineAmountValidationCommand { get; }

        /// <summary>
        /// Replaced by the send handler on every validation run with a command built over DateValue
        /// and the selected trip's start and end dates.
        /// </summary>
        public DateTimeValidationSubtractDayCommand<string> ValidateDateCommand { get; set; }

        /// <summary>
        /// Also replaced during validation, once for each image in ImageList, so after the loop it
        /// is bound to the last image's path.
        /// </summary>
        public RequiredValidationCommand<string> ValidateImageCommand { get; set; }

        /// <summary>
        /// Every read creates and subscribes a new handler, so a binding keeps whichever instance
        /// it read.
        /// </summary>
        public DelegateCommand SelectedTripTypeCommand => new SelectedIndexTripCommandHandler(this, false).Subscribe();

        public DelegateCommand RefreshTripsCommand => new SelectedIndexTripCommandHandler(this, true).Subscribe();

        public override DelegateCommand SendMessage => new TripSendMessageCommandHandler(this).Subscribe();

        /// <summary>
        /// Resets the message, fine amount, date, images and image error, but leaves the trip-type,
        /// trip and complaint selections as they are.
        /// </summary>
        public void Clear()
        {
            Message.Value = null;
            FineAmount.Value = null;
            // Going through the setter resets DateValue to today as well.
            SelectedDate = DateTime.Today;
            ImageList.Clear();
            ImageValidation = false;
        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            await base.OnNavigation(parameters, mode);
            // Only a New navigation loads the role; coming back to the page keeps the value loaded
            // before.
            if (mode == NavigationMode.New)
            {
                // Stored as an int because the send handler compares it with (int)UserRole values.
                userRole = (int)(await _userSettingsManager.GetSettings()).UserRole;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            // Each driver trip runs its countdown timers until it is disposed.
            Ongoing.ForEach(trip => trip.Dispose());
            UpComing.ForEach(trip => trip.Dispose());
            Completed.ForEach(trip => trip.Dispose());
        }
    }
}

/*
 * Collects a reason for rejecting an owner's booking. On navigation it loads the rejection reasons
 * from the booking service and appends a local "other" entry. On a new navigation it also takes
 * the BookingOwner from the parameters. Choosing an index copies that reason's code into
 * SelectedReason and sets IsOther when the code is "other". The validation commands and the reject
 * command are built around the ValidatableObject fields and this instance.
 */
using Core.FE.XAM;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Validations;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Modules.Vehicle.Models.Booking;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Booking.Commands;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.Booking.OwnerBooking
{
    public sealed class RejectionReasonPageViewModel : PageViewModel
    {
        public readonly ISessionManager SessionManager;
        public readonly IBookingService BookingService;
        /// <summary>
        /// -1 means no reason is chosen. SelectedReason stays empty until a valid index is set.
        /// </summary>
        int _selectedReasonIndex = -1;
        BookingOwner _selectedBooking;
        private ValidatableObject<string> _selectedReason = new ValidatableObject<string>();
        ObservableCollection<RejectionReason> _rejectionReasons = new ObservableCollection<RejectionReason>();
        ValidatableObject<string> _rejectionReasonDescription = new ValidatableObject<string>();
        private ValidatableObject<string> _message = new ValidatableObject<string>();
        bool _isOther;

        public BookingOwner SelectedBooking
        {
            get => _selectedBooking;
            set => SetProperty(ref _selectedBooking, value);
        }

        public int SelectedReasonIndex
        {
            get => _selectedReasonIndex;
            // An index outside RejectionReasons is ignored. For example, with three service
            // reasons the list holds four entries, so index 3 selects "other" and IsOther becomes
            // true.
            set => SetProperty(ref _selectedReasonIndex, value, () => {
                if (_selectedReasonIndex < 0 || _selectedReasonIndex >= RejectionReasons.Count)
                    return;
                SelectedReason.Value = RejectionReasons[_selectedReasonIndex].Code;
                IsOther = SelectedReason.Value == "other";
              
            });
        }

        public ValidatableObject<string> SelectedReason
        {
            get => _selectedReason;
            set => SetProperty(ref _selectedReason, value);
        }

        public ObservableCollection<RejectionReason> RejectionReasons
        {
            get => _rejectionReasons;
            set => SetProperty(ref _rejectionReasons, value);
        }

        public ValidatableObject<string> RejectionReasonDescription
        {
            get => _rejectionReasonDescription;
            set => SetProperty(ref _rejectionReasonDescription, value);
        }

        public ValidatableObject<string> Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public bool IsOther
        {
            get => _isOther;
            set => SetProperty(ref _isOther, value);
        }

        /// <summary>
        /// These getters build a new command on every read; none of them is cached.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

        public IVehicleService VehicleService { get; }
        /// <summary>
        /// Both validations show the same reasonRequired message; one checks the chosen reason and
        /// the other checks the description.
        /// </summary>
        public DelegateCommand ValidateRejectionReasonCommand => new Core.FE.XAM.Validations.Commands.RequiredValidationCommand<string>(SelectedReason, AppResource.reasonRequired);
        public DelegateCommand RejectionReasonDescriptionCommand => new Core.FE.XAM.Validations.Commands.RequiredValidationCommand<string>(RejectionReasonDescription, AppResource.reasonRequired);
        public DelegateCommand RejectBookingCommand => new RejectBookingCommandHandler(this).Subscribe();


        public RejectionReasonPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            ISessionManager sessionManager,
            IBookingService bookingService,
            IVehicleService vehicleService) : base(
               navigationService:
               navigationService,
               pageDialogService:
               pageDialogService)
        {

            SessionManager = sessionManager;
            BookingService = bookingService;
            VehicleService = vehicleService;
        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            NavParams = parameters;
            var result = await BookingService.GetBookingRejectionReasons();
            // The collection initializer adds "other" after the service results, so it is always
            // the last entry. The reasons are reloaded on every navigation.
            RejectionReasons = new ObservableCollection<RejectionReason>(result.Data)
            {
                new RejectionReason { Reason = AppResource.other, Code = "other" }
            };
         

            // On back navigation SelectedBooking keeps its earlier value, and SelectedReasonIndex
            // is not reset.
            if (navigationMode == NavigationMode.New)
            {
                SelectedBooking = NavParams.GetValue<BookingOwner>("BookingOwner");
            }

   
        }

      
    }
}

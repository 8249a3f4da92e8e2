/*
 * Shows an owner's upcoming trip: the vehicle and booking, links to policy pages and documents,
 * the renter's info, and a way to call support. OnNavigation fetches VehicleDetails for the
 * "VehicleCode" parameter and sets BookingOwner from the "Booking" parameter. Commands that read
 * these two properties return early or pass null until navigation has supplied them. Policy and
 * contract pages open through NavigationCommandHandler, while the documents and the phone dialer
 * open outside the app through Launcher.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Services.Trips;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using System.Windows.Input;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Xamarin.Essentials;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    public sealed class OwnerUpcomingTripPageViewModel : PageViewModel
    {
        private readonly ITripService _tripService;
        private readonly ISessionManager _sessionManager;
        private readonly IVehicleService _vehicleService;
        private readonly IConfigurationsManager _configurationsManager;
        private BrowseVehicleDetails _vehicleDetails;
        private BookingOwner _bookingOwner;
        private ICommand _openRentersInfoCommand;

        public BrowseVehicleDetails VehicleDetails
        {
            get 
            { 
                return _vehicleDetails; 
            }
            set
            {
                SetProperty(ref _vehicleDetails, value);
            }
        }

        public BookingOwner BookingOwner
        {
            get 
            { 
                return _bookingOwner; 
            }
            set
            {
                SetProperty(ref _bookingOwner, value);
            }
        }


        public DelegateCommand GoBackCommand
        {
            get
            {
                return new NavigationCommandHandler(NavigationService).GoBack();
            }
        }

        public ICommand OpenRentersInfoCommand
        {
            get
            {
                // The command is created on first read and reused afterwards, unlike the other
                // commands here, which build a new instance on every read.
                return _openRentersInfoCommand ?? (_openRentersInfoCommand = new DelegateCommand(ExecuteOpenRentersInfoCommand));
            }
        }

        public DelegateCommand OpenRentalAgreementCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // VehicleDetails is null until OnNavigation receives a "VehicleCode"
                    // parameter, so running this command before then does nothing.
                    if (VehicleDetails == null)
                    {
                        return;
                    }
                    // The vehicle's standard-insurance flag decides which of the two rental
                    // agreement documents opens in the external viewer.
                    if (VehicleDetails.IsStandardInsurance)
                    {
                        await Launcher.OpenAsync(new System.Uri("http://mobileapp.carshare.example:60/DOC-RA-STANDARD-new.pdf"));
                    }
                    else
                    {
                        await Launcher.OpenAsync(new System.Uri("http://mobileapp.carshare.example:60/DOC-RA-PERS-new.pdf"));
                    }
                });
            }
        }

        public DelegateCommand OpenDepositOfTrustCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // This document is the same for every vehicle and booking; the command reads
                    // no state.
                    await Launcher.OpenAsync(new System.Uri("https://storage.carshare.example/Docs/Deposit_of_Trust.pdf"));
                });
            }
        }

        public DelegateCommand OpenLegalContractsCommand
        {
            get
            {
                return new NavigationCommandHandler(NavigationService).OpenPage("Dalberex_LegalContracts");
            }
        }

        public DelegateCommand OpenPickUpInspectionCommand
        {
            get
            {
                return new NavigationCommandHandler(NavigationService).OpenPage("Trip_PickUpInspection");
            }
        }

        public DelegateCommand OpenPayPolicyCommand
        {
            get
            {
                return new NavigationCommandHandler(NavigationService).OpenPage("Trip_PayOutPolicy");
            }
        }

        public DelegateCommand OpenCancellationPolicyCommand
        {
            get
            {
                return new NavigationCommandHandler(NavigationService).OpenPage("Trip_CancellationPolicy");
            }
        }

        public DelegateCommand ContactSupportCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    ShowLoading();

                    // The tel: scheme makes Launcher hand the configured support number to the
                    // phone dialer.
                    var uri = "tel:" + _configurationsManager.Configurations.Identity.ContactUsPhoneNumber;
                    try
                    {
                        await Launcher.OpenAsync(new Uri(uri));
                    }
                    catch (Exception)
                    {
                        // The device cannot open the phone dialer.
                    }
                    finally
                    {
                        // The loading indicator is hidden whether the dialer opened or the call
                        // failed and its exception was swallowed.
                        HideLoading();
                    }
                });
            }
        }
        public OwnerUpcomingTripPageViewModel(
            ITripService tripService,
            IVehicleService vehicleService,
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IConfigurationsManager configurationsManager,
            ISessionManager sessionManager) : 
            base(navigationService, pageDialogService)
        {
            _tripService = tripService;
            _vehicleService = vehicleService;
            _configurationsManager = configurationsManager;
            _sessionManager = sessionManager;
        }

        /// <summary>
        /// It is declared async void so it fits the Action that DelegateCommand takes, while still
        /// awaiting navigation before hiding the loading indicator.
        /// </summary>
        private async void ExecuteOpenRentersInfoCommand()
        {
            ShowLoading();
            // DriverId is null when BookingOwner has not been set yet, and the renters page still
            // opens with that null value.
            await NavigationService.NavigateAsync("Vehicle_RentersInfo", new NavigationParameters { { "DriverId", BookingOwner?.DriverId } });
            HideLoading();
        }

        public override async Task OnNavigation (INavigationParameters parameters, NavigationMode mode)
        {
            // The two parameters are optional and handled independently; a missing one leaves its
            // property as it was.
            if (parameters.TryGetValue("VehicleCode", out string vehicleCode))
            {
                // VehicleDetails takes whatever Data the service result carries. When that is
                // null, OpenRentalAgreementCommand returns without opening anything.
                VehicleDetails = (await _vehicleService.GetVehiclesDetails(vehicleCode)).Data;
            }
            if (parameters.TryGetValue<BookingOwner>("Booking", out var booking))
            {
                BookingOwner = booking;
            }
        }
    }
}

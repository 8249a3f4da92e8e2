/*
 * Backs the step where the owner sets the car's location and delivery option, both in the
 * add-vehicle flow and when editing a saved vehicle. OnNavigation loads the vehicle from
 * parameters on first arrival. On back navigation it copies any returned location, city or area
 * into VehicleDetails.Address. Next and UpdateVehicle both write the delivery choice into
 * VehicleDetails, stop if IsCityAndLocationMissing, and send a VehicleAddress to the vehicle
 * service. On success Next stores the vehicle in the shared StateManager and opens the specs step,
 * while UpdateVehicle goes back. IsUserEditing, read from a navigation parameter, decides which
 * paths apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Helpers;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.PartialAddVehicle;
using Dalberex.Modules.Vehicle.Models.Vehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using Xamarin.Forms.Maps;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    internal class VehicleDeliveryPageViewModel : PageViewModel
    {
        public readonly IVehicleService VehicleService;
        public readonly IBookingService BookingService;

        private List<DeliveryTier> _deliveryTiers;
        private Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle _vehicleDetails;
        private double _minDeliveryKMs;
        /// <summary>
        /// The range starts at 0 to 50 and keeps these bounds until LoadData replaces them with the
        /// smallest and largest tier distances.
        /// </summary>
        private    double _maxDeliveryKMs = 50;
        private double _selectedDeliveryValue;
        private string _currency;
        private bool _isDeliveryEnabled;
        /// <summary>
        /// Starts true but is overwritten on every New navigation, becoming false unless the
        /// EditMyVehicleMenuPageViewModel parameter is passed as true.
        /// </summary>
        private bool _isUserEditing = true;
        private string _viewedAddress;
        private CityAreas _selectedCityArea;
        private Area _selectedArea;
        /// <summary>
        /// Set from the location screen's result on back navigation; when editing, it is also
        /// seeded from the saved GpsArea.
        /// </summary>
        public LocationSearchCriteria SelectedLocation { get; set; }
        /// <summary>
        /// False when either the page selections or the saved address are complete. The page
        /// selections are complete when SelectedArea and SelectedCityArea are both set and the
        /// selected GpsArea center has a longitude and a non-zero latitude. The saved address is
        /// complete when its area and city codes are non-empty and both GPS coordinates are present
        /// and non-zero. Example: a saved address with both codes but Latitude 0 counts as missing
        /// unless the page selections are complete. The value is computed on every read, so views
        /// only see a new value when it is raised at the end of OnNavigation.
        /// </summary>
        public bool IsCityAndLocationMissing
        {
            get
            {
                if (SelectedArea != null && SelectedCityArea != null)
                {
                    if (SelectedLocation?.GpsArea != null && SelectedLocation?.GpsArea?.Center?.Lon != null &&
                        SelectedLocation?.GpsArea?.Center?.Lat != null &&
                        SelectedLocation?.GpsArea?.Center?.Lat != 0 && SelectedLocation?.GpsArea?.Center?.Lat != 0)
                    {
                        return false;
                    }
                }

                if (!string.IsNullOrEmpty(VehicleDetails?.Address?.AreaCode))
                {

                    if (!string.IsNullOrEmpty(VehicleDetails?.Address?.CityCode))
                    {

                        if (VehicleDetails?.Address != null)
                        {
                            if (VehicleDetails?.Address?.Gps != null && VehicleDetails?.Address?.Gps?.Latitude != null && VehicleDetails?.Address?.Gps?.Longitude != null && VehicleDetails?.Address?.Gps?.Latitude != 0 &&  VehicleDetails?.Address?.Gps?.Longitude != 0)
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }
        public CityAreas SelectedCityArea
        {
            get
            {
                return _selectedCityArea;
            }
            set
            {
                SetProperty(ref _selectedCityArea, value);
            }
        }
        public Area SelectedArea
        {
            get
            {
                return _selectedArea;
            }
            set
            {
                SetProperty(ref _selectedArea, value);
            }
        }

        public string ViewedAddress
        {
            get
            {
                return _viewedAddress;
            }
            set
            {
                SetProperty(ref _viewedAddress, value);
            }
        }
        /// <summary>
        /// When delivery is enabled, Next and UpdateVehicle cast this value to int, so 12.7 is
        /// stored as a CarDeliveryDistance of 12.
        /// </summary>
        public double SelectedDeliveryValue
        {
            get { return _selectedDeliveryValue; }
            set { SetProperty(ref _selectedDeliveryValue, value); }
        }
        public double MinDeliveryKMs
        {
            get { return _minDeliveryKMs; }
            set { SetProperty(ref _minDeliveryKMs, value); }
        }
        public double MaxDeliveryKMs
        {
            get { return _maxDeliveryKMs; }
            set { SetProperty(ref _maxDeliveryKMs, value); }
        }
        public bool IsDeliveryEnabled
        {
            get { return _isDeliveryEnabled; }
            set { SetProperty(ref _isDeliveryEnabled, value); }
        }

        public Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle VehicleDetails
        {
            get { return _vehicleDetails; }
            set
            {
                SetProperty(ref _vehicleDetails, value);
            }
        }
        public bool IsUserEditing
        {
            get { return _isUserEditing; }
            set { SetProperty(ref _isUserEditing, value); }
        }

        public string Currency
        {
            get { return _currency; }
            set { SetProperty(ref _currency, value); }
        }
        public List<DeliveryTier> DeliveryTiers
        {
            get { return _deliveryTiers; }
            set
            {
                SetProperty(ref _deliveryTiers, value);
            }
        }

        /// <summary>
        /// Each read of this property builds a new handler and command.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();



        public DelegateCommand SkipThisStepCommand { get; }


        public DelegateCommand NextCommand { get; }
        public DelegateCommand UpdateCommand { get; }

        public DelegateCommand OpenChooseCarLocationCommand { get; }

        public DelegateCommand FinishLaterCommand { get; }

        /// <summary>
        /// Each command runs its async method from an async lambda, so Execute returns as soon as
        /// the method first awaits.
        /// </summary>
        public VehicleDeliveryPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IVehicleService vehicleService, IBookingService bookingService) : base(navigationService, pageDialogService)
        {
            VehicleService = vehicleService;
            BookingService = bookingService;
            UpdateCommand = new DelegateCommand(async () =>
            {
                await UpdateVehicle();
            });
            SkipThisStepCommand = new DelegateCommand(async () => { await SkipThisStep(); });
            NextCommand = new DelegateCommand(async () => { await Next(); });
            OpenChooseCarLocationCommand = new DelegateCommand(async () => { await OpenChooseCarLocationPage(); });
            FinishLaterCommand = new DelegateCommand(async () => { await FinshLater(); });
        }


        /// <summary>
        /// The leading slash makes this an absolute navigation, which replaces the current page
        /// stack with the car owner home page.
        /// </summary>
        private async Task FinshLater()
        {
            await NavigationService.NavigateAsync("/NavigationPage/Dalberex_CarOwnerHome");
        }

        /// <summary>
        /// In the add flow the picker opens with no parameters. When editing, it receives the saved
        /// address, its city and area codes, and the vehicle code.
        /// </summary>
        private async Task OpenChooseCarLocationPage()
        {
            if (!IsUserEditing)
            {
                await NavigationService.NavigateAsync("ChooseCarLocationScreen");
            }
            else
            {
                await NavigationService.NavigateAsync("ChooseCarLocationScreen", new NavigationParameters
                {
                    { "SelectedLocation", VehicleDetails.Address },
                    { "CityCode", VehicleDetails.Address?.CityCode },
                    { "AreaCode", VehicleDetails.Address?.AreaCode },
                    { "VehicleCode", VehicleDetails.VehicleCode }

                });
            }
        }
        /// <summary>
        /// The delivery flag and distance are written into VehicleDetails before the location
        /// check, so they stay changed even if the method stops there. When delivery is off,
        /// CarDeliveryDistance keeps whatever value it had.
        /// </summary>
        private async Task Next()
        {
            ShowLoading();
            VehicleDetails.IsDelivery = IsDeliveryEnabled;
            if (IsDeliveryEnabled)
            {
                VehicleDetails.CarDeliveryDistance = (int)SelectedDeliveryValue;
            }

            // An incomplete location ends the step here with no request and no navigation.
            if (IsCityAndLocationMissing)
            {
                HideLoading();
                return;
            }

            // Builds the request from the address and delivery fields of VehicleDetails, including
            // the DeliveryRange that this page never changes.
            var vehicleAddress = new VehicleAddress
            {
                AreaCode = VehicleDetails.Address.AreaCode,
                CityCode = VehicleDetails.Address.CityCode,


                Gps = VehicleDetails.Address.Gps,
                GpsArea = VehicleDetails.Address.GpsArea,

                CountryCode = VehicleDetails.Address.CountryCode,
                CountrySubdivision = VehicleDetails.Address.CountrySubdivision,
                MunicipalitySubdivision = VehicleDetails.Address.MunicipalitySubdivision,

                VehicleCode = VehicleDetails.VehicleCode,
                Details = VehicleDetails.Address.Details,
                IsDelivery = VehicleDetails.IsDelivery,
                DeliveryRange = VehicleDetails.DeliveryRange,
                CarDeliveryDistance = VehicleDetails.CarDeliveryDistance,
            };
            try
            {
                var response = await VehicleService.AddVehicleDeliveryAndLocation(vehicleAddress);
                // A null response or a non-zero SuccessCode ends the method without navigating;
                // the finally block still hides loading.
                if (response is null || response.SuccessCode != 0)
                {
                    return;
                }

                //Save Vehicle in Singleton 
                Singleton<StateManager>.Instance.SetItem("AddVehicle", VehicleDetails);
                // The specs step opens in New mode with the same VehicleDetails instance that was
                // just stored.
                await NavigationService.NavigateAsync("Vehicle_AddVehicleSpecs", new NavigationParameters
                        {
                            { "AddVehicleSpecsPageMode", AddVehicleSpecsPageMode.New },
                            { "Vehicle", VehicleDetails }
                        });
            }
            finally
            {
                // Loading is hidden once the save and navigation are done, whatever their outcome.
                HideLoading();
            }
        }

        /// <summary>
        /// Acts only in the add flow, where it marks the vehicle as not delivered and moves to the
        /// specs step without saving the address. In edit mode the method does nothing.
        /// </summary>
        private async Task SkipThisStep()
        {
            if (!IsUserEditing)
            {
                VehicleDetails.IsDelivery = false;
                await NavigationService.NavigateAsync("Vehicle_AddVehicleSpecs",
                    new NavigationParameters
                    {
                        {
                            "AddVehicleSpecsPageMode", AddVehicleSpecsPageMode.New
                        },
                        {
                            "Vehicle", VehicleDetails
                        }
                    });
            }


        }
        /// <summary>
        /// Uses the same preparation, check and request as Next, but on success it only goes back
        /// to the previous page. It does not store the vehicle in StateManager.
        /// </summary>
        private async Task UpdateVehicle()
        {
            ShowLoading();
            VehicleDetails.IsDelivery = IsDeliveryEnabled;
            if (IsDeliveryEnabled)
            {
                VehicleDetails.CarDeliveryDistance = (int)SelectedDeliveryValue;
            }

            if (IsCityAndLocationMissing)
            {
                HideLoading();
                return;
            }

            var vehicleAddress = new VehicleAddress
            {
                AreaCode = VehicleDetails.Address.AreaCode,
                CityCode = VehicleDetails.Address.CityCode,


                Gps = VehicleDetails.Address.Gps,
                GpsArea = VehicleDetails.Address.GpsArea,

                CountryCode = VehicleDetails.Address.CountryCode,
                CountrySubdivision = VehicleDetails.Address.CountrySubdivision,
                MunicipalitySubdivision = VehicleDetails.Address.MunicipalitySubdivision,

                VehicleCode = VehicleDetails.VehicleCode,
                Details = VehicleDetails.Address.Details,
                IsDelivery = VehicleDetails.IsDelivery,
                DeliveryRange = VehicleDetails.DeliveryRange,
                CarDeliveryDistance = VehicleDetails.CarDeliveryDistance,


            };
            try
            {
                var response = await VehicleService.AddVehicleDeliveryAndLocation(vehicleAddress);
                if (response is null || response.SuccessCode != 0)
                {
                    return;
                }

                await NavigationService.GoBackAsync();
            }
            finally
            {
                HideLoading();
            }
        }
        /// <summary>
        /// A value of 0 is treated as unset and becomes 20 before the tiers are fetched. Example:
        /// tier distances 5, 15 and 40 give a range of 5 to 40. The value itself is not moved into
        /// that range, so tiers of 25 to 40 would leave it at 20.
        /// </summary>
        private async Task LoadData()
        {
            if (SelectedDeliveryValue == 0)
            {
                SelectedDeliveryValue = 20;
            }
            var deliveryExamplesResponse = await VehicleService.GetDeliveryExamples();
            if (deliveryExamplesResponse is not null && deliveryExamplesResponse.SuccessCode == 0)
            {
                DeliveryTiers = deliveryExamplesResponse.Data;
            }
            // If the call fails and no tiers were loaded before, the slider range keeps its
            // current values.
            if (DeliveryTiers != null && DeliveryTiers.Any())
            {
                List<double> deliveryDistances = DeliveryTiers.Select(x => x.DeliveryDistance).ToList();
                MinDeliveryKMs = deliveryDistances.Min();
                MaxDeliveryKMs = deliveryDistances.Max();
            }
        }
        /// <summary>
        /// Loading is shown when the method starts and hidden when it ends.
        /// </summary>
        public async override Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();
            if (navigationMode == NavigationMode.New)
            {
                // If the parameter is missing the add flow is used; if it is present, its value
                // must be a bool.
                IsUserEditing = parameters.ContainsKey("EditMyVehicleMenuPageViewModel") ? (bool)parameters["EditMyVehicleMenuPageViewModel"] : false;

                if (parameters.ContainsKey("MyVehicle"))
                {
                    // In edit mode the parameter is a MyVehicle that gets wrapped in a new
                    // AddVehicle. In the add flow it must already be an AddVehicle, or the cast
                    // throws.
                    VehicleDetails = IsUserEditing ? new Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle((MyVehicle)parameters["MyVehicle"]) : (Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle)parameters["MyVehicle"];
                    // In the add flow delivery always starts off, whatever the passed vehicle
                    // says.
                    IsDeliveryEnabled = IsUserEditing && VehicleDetails.IsDelivery;
                    //if location is saved
                    if (IsUserEditing)
                    {
                        if (VehicleDetails.Address?.GpsArea != null)
                        {
                            SelectedLocation = new LocationSearchCriteria(VehicleDetails.Address.GpsArea, false);
                        }
                        else
                        {
                            SelectedLocation = null;
                        }
                    }
                    else
                    {
                        SelectedLocation = null;
                    }
                    // The saved distance is restored only when delivery is on. A null distance
                    // becomes 0, which LoadData then turns into 20.
                    if (IsDeliveryEnabled)
                    {
                        SelectedDeliveryValue = VehicleDetails.CarDeliveryDistance.GetValueOrDefault();
                    }


                    // Tiers load only when a MyVehicle parameter was passed; without it the slider
                    // keeps its current range and value.
                    await LoadData();
                }
                // Editing shows the saved address text, while the add flow shows a placeholder
                // prompt from resources.
                ViewedAddress = IsUserEditing ? VehicleDetails?.Address.Details : AppResource.enterPlaceText;
            }
            else if (navigationMode == NavigationMode.Back)
            {
                // These branches handle results returned by pages that were opened from here and
                // then closed.
                if (parameters.ContainsKey("SelectedLocation"))
                {
                    SelectedLocation = (LocationSearchCriteria)parameters["SelectedLocation"];
                    ViewedAddress = SelectedLocation?.GpsArea?.AddressDetail;
                    // A new AddVehicle is created when none exists, and the lines below read and
                    // write its Address directly.
                    if (VehicleDetails == null)
                    {
                        VehicleDetails = new Dalberex.Modules.Vehicle.Models.AddVehicle.AddVehicle();
                    }
                    VehicleDetails.Address.GpsArea = SelectedLocation.GpsArea;
                    // The country code is set to the same fixed value whatever location was
                    // chosen.
                    VehicleDetails.Address.CountryCode = "EGY";
                    VehicleDetails.Address.CountrySubdivision = VehicleDetails.Address.GpsArea.CountrySubdivision;
                    VehicleDetails.Address.Details = VehicleDetails.Address.GpsArea.AddressDetail;
                    VehicleDetails.Address.MunicipalitySubdivision = VehicleDetails.Address.GpsArea.MunicipalitySubdivision;
                    // Gps is rebuilt from the area center, because those coordinates are what
                    // IsCityAndLocationMissing checks for the saved address.
                    VehicleDetails.Address.Gps = new Gps
                    {
                        Latitude = VehicleDetails.Address.GpsArea.Center.Lat,
                        Longitude = VehicleDetails.Address.GpsArea.Center.Lon
                    };

                }

                // Only the city code is copied into the address; SelectedCityArea stays set for
                // the page-level part of the missing check.
                if (parameters.ContainsKey("SelectedCity"))
                {
                    SelectedCityArea = (CityAreas)parameters["SelectedCity"];
                    VehicleDetails.Address.CityCode = SelectedCityArea.CityCode;
                }

                // Like the city above, only the area code goes into the address, and SelectedArea
                // stays set for the page-level check.
                if (parameters.ContainsKey("SelectedArea"))
                {
                    SelectedArea = (Area)parameters["SelectedArea"];
                    VehicleDetails.Address.AreaCode = SelectedArea.AreaCode;
                }

            }

            // The missing check is re-raised on every navigation, because any of the branches
            // above may have changed its inputs.
            RaisePropertyChanged(nameof(IsCityAndLocationMissing));

            HideLoading();

        }


    }
}

/*
 * Estimates a vehicle's monthly revenue from a days-per-month slider. The constructor reads the
 * AddVehicle model from StateManager, or creates an empty one. On a new navigation, LoadData
 * fetches the recommended price for its model, year, cc and odometer range, keeps the total
 * average daily rate and sets the slider to 15. That slider change runs OnSliderValueChanged,
 * which formats the revenue and the day label. The forward command opens the vehicle images page
 * in New mode.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle
{
    public sealed class AddVehicleExpectedRevenuePageViewModel : PageViewModel
    {
        #region Services

        private readonly IVehicleService _vehicleService;
        private readonly Models.AddVehicle.AddVehicle _addVehicle;

        #endregion Services

        #region Properties
        private double _sliderValue;

        public double SliderValue
        {
            get => _sliderValue;
            set => SetProperty(ref _sliderValue, value, OnSliderValueChanged);
        }

        private string _expectedRevenue;

       
        private string _currency;

        public string Currency
        {
            get => _currency;
            set => SetProperty(ref _currency, value);
        }

        private string _daysPerMonth;

        public string DaysPerMonth
        {
            get => _daysPerMonth;
            set => SetProperty(ref _daysPerMonth, value);
        }


        public string ExpectedRevenue
        {
            get => _expectedRevenue;
            set => SetProperty(ref _expectedRevenue, value);
        }

        #endregion Properties

        /// <summary>
        /// Stays 1 until the recommended price arrives, so any slider change before then is
        /// computed with a rate of 1.
        /// </summary>
        private double _totalAvgRate = 1;

        #region Commands

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        public DelegateCommand OpenVehicleImagesCommand => new NavigationCommandHandler(NavigationService).OpenPage("Vehicle_AddVehicleImages", new NavigationParameters { { "AddVehicleImagesPageMode", AddVehicleImagesPageMode.New } });

        #endregion Commands

        #region Constructor

        public AddVehicleExpectedRevenuePageViewModel(IVehicleService vehicleService, INavigationService navigationService, IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
        {
            // The loading indicator shown here is hidden only at the end of LoadData.
            ShowLoading();
            _vehicleService = vehicleService;
            _addVehicle = StateManager.Instance.GetItem("AddVehicle") as Models.AddVehicle.AddVehicle ?? new Models.AddVehicle.AddVehicle();

        }

        private async Task LoadData()
        {
            Country currentCountry = StateManager.Instance.GetItem("Country") as Country;
            Currency = currentCountry?.CurrencyName;
            BaseResponse<Models.MyVehicle.RecommendedPrice> recommendedPriceResponse = await _vehicleService.GetRecommendedPrice(_addVehicle.ModelCode, _addVehicle.ManufactureYear, _addVehicle.Cc, _addVehicle.OdometerRangeCode);
            _totalAvgRate = recommendedPriceResponse.Data.TotalAverageDailyRate;
            // The slider starts at 0, so setting 15 is a change and SetProperty runs
            // OnSliderValueChanged.
            SliderValue = 15;
            HideLoading();
        }
        #endregion Constructor

        #region Helpers
        private void OnSliderValueChanged()
        {
            // Revenue is the daily rate × 12 × slider days. For example, a rate of 20 with the
            // slider at 15 gives 3600, formatted with the currency name and then converted to the
            // current culture's digits.
            ExpectedRevenue = NumbersHandler.ConvertToCurrentCulture(string.Format(AppResource.currencyBalanceFormatNoDecimls, Currency, _totalAvgRate * 12 * SliderValue));
            // For culture names containing "ar", the singular label is used for up to 10 days, so
            // 11 shows dayPerMonth. Other cultures use the singular only for a value of 1 or less.
            if ((CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture).Name.Contains("ar"))
            {
                DaysPerMonth = SliderValue > 10 ? AppResource.dayPerMonth : AppResource.daysPerMonth;

            }
            else
            {
                DaysPerMonth = SliderValue > 1 ? AppResource.daysPerMonth : AppResource.dayPerMonth;
            }
        }
        #endregion Helpers

        #region Main Methods

        /// <summary>
        /// Loads only on a new navigation, so going back to this page keeps the current slider
        /// value.
        /// </summary>
        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            if (mode == NavigationMode.New)
            {
                await LoadData();
            }
        }

        #endregion Main Methods

    }
}

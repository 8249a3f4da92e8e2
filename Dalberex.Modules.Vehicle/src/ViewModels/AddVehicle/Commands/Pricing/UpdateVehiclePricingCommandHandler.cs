/*
 * Saves the trip and pricing preferences chosen on the pricing page, then moves on in a way that
 * depends on the page's FormMode. DoHandle reads the notice period, the minimum and maximum trip
 * lengths, the slider rate and the blocked-time picks from the context view model and writes them
 * into a trip preferences object. It then sends that object to the vehicle service and navigates,
 * alerts, publishes or submits according to the mode. New mode fills
 * Context.AddVehicle.TripPreferences after CreateTripPreferences, while the edit-style modes fill
 * Context.TripPreferences through EditTripPreferences. DoValidate checks the selected fields and
 * requires the maximum trip length to be at least the minimum.
 */
using System;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Dalberex.Modules.Vehicle.Resources;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations;
using Prism.Navigation;

namespace Dalberex.Modules.Vehicle.ViewModels.AddVehicle.Commands.Pricing
{
    /// <summary>
    /// Every method reads and writes the PricingPageViewModel passed to the base constructor, which
    /// is exposed as Context.
    /// </summary>
    internal sealed class UpdateVehiclePricingCommandHandler : BaseCommandHandler<PricingPageViewModel>
    {
        public UpdateVehiclePricingCommandHandler(PricingPageViewModel context) : base("Vehicle",
            "UpdateVehiclePricingCommandHandler", context)
        {
        }

        #region Methods

        /// <summary>
        /// Maps a price linearly from the boosted slider range onto the unboosted range, so
        /// MinSliderValue maps to MinUnBoostedSliderValue and MaxSliderValue maps to
        /// MaxUnBoostedSliderValue. For example, with a slider range of 100..200, an unboosted
        /// range of 80..160 and an input of 150, it computes (160*(-50) + 80*(-50)) / -100 = 120.
        /// Inputs outside the range extrapolate along the same line. If both slider bounds are
        /// equal the divisor is zero, and double division gives NaN or infinity instead of
        /// throwing.
        /// </summary>
        private double GetUnBoostedPrice(double boostedPrice)
        {
            return (Context.MaxUnBoostedSliderValue * (Context.MinSliderValue - boostedPrice) +
                    Context.MinUnBoostedSliderValue * (boostedPrice - Context.MaxSliderValue)) /
                   (Context.MinSliderValue - Context.MaxSliderValue);
        }

        protected override async Task DoHandle()
        {
            Context.ShowLoading(null);
            // The selected notice item's Code must parse as an integer, or int.Parse throws a
            // FormatException. NoticePeriodSelectedIndex must also be a valid index into
            // NoticePeriodItems.
            var advanceNoticeInDays = int.Parse(Context.NoticePeriodItems[Context.NoticePeriodSelectedIndex].Code);
            var minTripDays = Context.MinimumTripPeriodSelectedItem.NumOfDays;
            var maxTripDays = Context.MaximumTripPeriodSelectedItem.NumOfDays;
            var dailyRate = Context.SliderValue;
            var defaultMinTripDays = Context.ConfigurationsManager.Configurations.Vehicle.MinimumTripDurationInDays;
            // Runs before the mode switch, so the current Price is stored in every mode, None
            // included.
            Singleton<StateManager>.Instance.SetItem("RecommendedPrice",Context.Price);

            switch (Context.FormMode)
            {
                case PricingPageMode.New:
                    // Ensures AddVehicle.TripPreferences is not null before the writes below.
                    CreateTripPreferences();

                    Context.AddVehicle.TripPreferences.AdvanceNoticeInDays = advanceNoticeInDays;
                    // With the bonus option, the selected minimum goes to LimitRentalDays and
                    // MinTripDays keeps its value unless it is 0, in which case the configured
                    // default is used. Without the bonus option, the selected minimum becomes
                    // MinTripDays and the limit is cleared. For example, WithBonus with a pick of
                    // 3, a MinTripDays of 0 and a default of 1 gives LimitRentalDays 3 and
                    // MinTripDays 1.
                    switch (Context.MinOptionSelected)
                    {
                        case MinNumOfDaysOptions.WithBonus:
                            Context.AddVehicle.TripPreferences.LimitRentalDays = minTripDays;
                            if (Context.AddVehicle.TripPreferences.MinTripDays == 0)
                            {
                                Context.AddVehicle.TripPreferences.MinTripDays = defaultMinTripDays;
                            }
                            break;
                        case MinNumOfDaysOptions.WithoutBonus:
                            Context.AddVehicle.TripPreferences.LimitRentalDays = null;
                            Context.AddVehicle.TripPreferences.MinTripDays = minTripDays;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(Context.MinOptionSelected), Context.MinOptionSelected, string.Empty);
                    }

                    Context.AddVehicle.TripPreferences.MaxTripDays = maxTripDays;
                    // When boosted, the slider shows the boosted price, so the rate is converted
                    // back before it is stored.
                    if (Context.IsPriceBoosted)
                    {
                        dailyRate = GetUnBoostedPrice(dailyRate);
                    }

                    Context.AddVehicle.TripPreferences.DailyRate = dailyRate;
                    // The three discount flags are set to fixed values whatever the user chose on
                    // the page.
                    Context.AddVehicle.TripPreferences.WeeklyDiscount = true;
                    Context.AddVehicle.TripPreferences.FortnightlyDiscount = false;
                    Context.AddVehicle.TripPreferences.MonthlyDiscount = true;
                    // If both blocked-time picks compare equal, including both being null, both
                    // stored times are cleared. If they differ, both are written only when neither
                    // pick is null or NotSetTimeLookup. Otherwise the stored times keep their
                    // previous values.
                    if (Context.BlockedStartTimeSelectedItem != Context.BlockedEndTimeSelectedItem)
                    {
                        if (Context.BlockedStartTimeSelectedItem != null &&
                            Context.BlockedStartTimeSelectedItem != Context.NotSetTimeLookup)
                        {
                            if (Context.BlockedEndTimeSelectedItem != null &&
                                Context.BlockedEndTimeSelectedItem != Context.NotSetTimeLookup)
                            {
                                Context.AddVehicle.TripPreferences.BlockedStartTime =
                                    DateTimeHandler.FromTimeSpan(Context.BlockedStartTimeSelectedItem.Time);
                                Context.AddVehicle.TripPreferences.BlockedEndTime =
                                    DateTimeHandler.FromTimeSpan(Context.BlockedEndTimeSelectedItem.Time);
                            }
                        }
                    }
                    else
                    {
                        Context.AddVehicle.TripPreferences.BlockedStartTime = null;
                        Context.AddVehicle.TripPreferences.BlockedEndTime = null;
                    }

                    // The vehicle code from AddVehicle is used only when the preferences have no
                    // code yet.
                    if (string.IsNullOrWhiteSpace(Context.AddVehicle.TripPreferences.VehicleCode))
                    {
                        Context.AddVehicle.TripPreferences.VehicleCode = Context.AddVehicle.VehicleCode;
                    }

                    await Context.VehicleService.AddVehiclePricing(Context.AddVehicle.TripPreferences);

                        // New mode moves forward to the license step in New mode, carrying the
                        // same AddVehicle object.
                        await Context.NavigationService.NavigateAsync(
                            "Vehicle_AddVehicleLicense",
                            new NavigationParameters
                            {
                                {"AddVehicleLicensePageMode", AddVehicleLicensePageMode.New},
                                {"Vehicle", Context.AddVehicle}
                            });
                    break;

                // Edit, EditAll and EditAndBack run identical steps: save, show the success alert,
                // then go back.
                case PricingPageMode.Edit:
                    EditTripPreferences();

                    await Context.VehicleService.AddVehiclePricing(Context.TripPreferences);
                    await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle, AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
                    await Context.NavigationService.GoBackAsync();
                    break;
                case PricingPageMode.EditAll:
                    EditTripPreferences();

                    await Context.VehicleService.AddVehiclePricing(Context.TripPreferences);
                    await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle, AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
                    await Context.NavigationService.GoBackAsync();
                    break;
                case PricingPageMode.EditAndBack:
                    EditTripPreferences();

                    await Context.VehicleService.AddVehiclePricing(Context.TripPreferences);
                    await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle, AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
                    await Context.NavigationService.GoBackAsync();
                    break;
                // Publish saves, publishes the vehicle by the preferences' code and goes back,
                // with no alert.
                case PricingPageMode.Publish:
                    EditTripPreferences();
                    await Context.VehicleService.AddVehiclePricing(Context.TripPreferences);

                    await Context.VehicleService.PublishVehicle(Context.TripPreferences.VehicleCode,true);
                    await Context.NavigationService.GoBackAsync();
                    break;
                case PricingPageMode.Rejection:
                    EditTripPreferences();
                    // Rejection saves under BookingVehicleCode instead of the existing code, and
                    // finishes through OnSubmitAction rather than navigation.
                    Context.TripPreferences.VehicleCode = Context.BookingVehicleCode;
                    await Context.VehicleService.AddVehiclePricing(Context.TripPreferences);
                    await Context.PageDialogService.DisplayAlertAsync(AppResource.dataUpdateTitle, AppResource.updateSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);
                    await Context.OnSubmitAction(true);
                    break;
                // Nothing is saved, but the loading indicator is still shown and hidden and the
                // price is still stored.
                case PricingPageMode.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            Context.HideLoading();
        }

        /// <summary>
        /// Uses the same rules as the New branch but writes to Context.TripPreferences, which must
        /// already be set because nothing here creates it. This path does not fill in a missing
        /// vehicle code.
        /// </summary>
        private void EditTripPreferences()
        {
            Context.TripPreferences.AdvanceNoticeInDays = int.Parse(Context.NoticePeriodItems[Context.NoticePeriodSelectedIndex].Code);
            switch (Context.MinOptionSelected)
            {
                case MinNumOfDaysOptions.WithBonus:
                    Context.TripPreferences.LimitRentalDays = Context.MinimumTripPeriodSelectedItem.NumOfDays;
                    if (Context.TripPreferences.MinTripDays == 0)
                    {
                        Context.TripPreferences.MinTripDays = Context.ConfigurationsManager.Configurations.Vehicle.MinimumTripDurationInDays;
                    }
                    break;
                case MinNumOfDaysOptions.WithoutBonus:
                    Context.TripPreferences.LimitRentalDays = null;
                    Context.TripPreferences.MinTripDays = Context.MinimumTripPeriodSelectedItem.NumOfDays;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(Context.MinOptionSelected),
                        Context.MinOptionSelected, string.Empty);
            }

            Context.TripPreferences.MaxTripDays = Context.MaximumTripPeriodSelectedItem.NumOfDays;
            var dailyRate = Context.SliderValue;
            if (Context.IsPriceBoosted)
            {
                dailyRate = GetUnBoostedPrice(dailyRate);
            }

            Context.TripPreferences.DailyRate = dailyRate;
                        Context.TripPreferences.WeeklyDiscount = true;
            Context.TripPreferences.FortnightlyDiscount = false;
            Context.TripPreferences.MonthlyDiscount = true;
            // Applies the same blocked-time rule as the New branch: equal picks clear both times,
            // and a null or NotSetTimeLookup pick leaves the previous values in place.
            if (Context.BlockedStartTimeSelectedItem != Context.BlockedEndTimeSelectedItem)
            {
                if (Context.BlockedStartTimeSelectedItem != null &&
                    Context.BlockedStartTimeSelectedItem != Context.NotSetTimeLookup)
                {
                    if (Context.BlockedEndTimeSelectedItem != null &&
                        Context.BlockedEndTimeSelectedItem != Context.NotSetTimeLookup)
                    {
                        Context.TripPreferences.BlockedStartTime =
                            DateTimeHandler.FromTimeSpan(Context.BlockedStartTimeSelectedItem.Time);
                        Context.TripPreferences.BlockedEndTime =
                            DateTimeHandler.FromTimeSpan(Context.BlockedEndTimeSelectedItem.Time);
                    }
                }
            }
            else
            {
                Context.TripPreferences.BlockedStartTime = null;
                Context.TripPreferences.BlockedEndTime = null;
            }
        }

        private void CreateTripPreferences()
        {
            // If Context.TripPreferences is already set, the right side is never evaluated, so it
            // can be a different object from AddVehicle.TripPreferences, which DoHandle then
            // fills. Otherwise both references end up pointing to the same object, which is new if
            // AddVehicle had none.
            Context.TripPreferences ??= Context.AddVehicle.TripPreferences ??= new Models.AddVehicle.TripPreferences();

            // The market sale price is copied only when pricing is available, and it goes to
            // Context.TripPreferences.
            if (Context.IsPricingAvailable)
            {
                Context.TripPreferences.MarketSalePrice = Context.Price.MarketSalePrice;
            }
            Singleton<StateManager>.Instance.SetItem("TripPreferences",Context.TripPreferences);


        }

        protected override bool DoValidate()
        {
            bool isNoticePeriodValidated = Context.SelectedNoticePeriod.Validate();
            bool isMinimumTripValidated = Context.SelectedMinimumTripPeriod.Validate();
            var isBlockedStartTimeValidate = Context.SelectedBlockedStartTime.Validate();
            var isBlockedEndTimeValidate = Context.SelectedBlockedEndTime.Validate();
            // Equal lengths pass, while a maximum of 3 with a minimum of 7 fails. Both selected
            // items must be non-null.
            var isMaximumTripValidated =
                Context.MaximumTripPeriodSelectedItem.NumOfDays >= Context.MinimumTripPeriodSelectedItem.NumOfDays;

            // The non-short-circuit & means every Validate call above has already run even when an
            // earlier one returned false.
            return isNoticePeriodValidated & isMinimumTripValidated & isMaximumTripValidated &
                   isBlockedStartTimeValidate & isBlockedEndTimeValidate;
        }
        #endregion
    }
}

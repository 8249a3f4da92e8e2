/*
 * Loads the owner incentive page in one pass while a loading indicator is shown. It reads user
 * settings first, because the owner profile request needs the user id. It then fills the view
 * model with the profile, the vehicle financial summaries, the configured earning goals and a
 * default selected summary. When tier data is held in the shared StateManager, it works out the
 * current and next tiers. It then builds a message saying how many trips and days remain to reach
 * the next tier.
 */
using Core.FE.XAM.Commands;
using Dalberex.Common.Models;
using Dalberex.Modules.Payment.ViewModels.Owner;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Commands.Owner.OwnerIncentive;

public sealed class InitIncentiveProfitsCommandHandler : BaseCommandHandler<OwnerIncentivePageViewModel>
{
    public InitIncentiveProfitsCommandHandler(OwnerIncentivePageViewModel context)
        : base(nameof(Payment), nameof(InitIncentiveProfitsCommandHandler), context) { }

    protected override async Task DoHandle()
    {
        this.Context.ShowLoading();

        var userSettings = await Context.UserSettingsManager.GetSettings();

        // Both requests are started before either is awaited, so the profile and summaries calls
        // run at the same time.
        var ownerProfileTask = this.Context.IdentityService.GetOwnerProfile(userSettings.UserId);
        var financialSummariesTask = this.Context.PaymentService.GetVehiclesFinancialSummaries();

        var ownerProfileResponse = await ownerProfileTask;
        var financialSummaries = await financialSummariesTask;

        this.Context.OwnerProfile = ownerProfileResponse.Data;
        this.Context.FinancialSummaries = new ObservableCollection<Modules.Payment.Models.Booking.VehicleFinancialSummary>(financialSummaries.Data);
        this.Context.Goals = this.Context.ConfigurationsManager.Configurations.Vehicle.EarningGoals;
        // Selects the first vehicle summary by default, or null when the owner has none.
        Context.CurrentFinancialSummary = this.Context.FinancialSummaries.FirstOrDefault();

        // A null item leaves the tier fields and IncentiveMessage unset. The hard cast throws if
        // the stored item is not a List<OwnerTier>.
        var ownerTiers = (System.Collections.Generic.List<OwnerTier>)Core.FE.XAM.Utilities.Singleton<Core.FE.XAM.Managers.StateManager>.Instance.GetItem("OwnerTier");

        if (ownerTiers != null)
        {
            this.Context.CompletedTrips = userSettings.CompletedTripsCount;

            if (ownerTiers is { Count: > 0 })
            {
                // Falls back to an empty OwnerTier so CurrentTier is never null inside this
                // branch.
                this.Context.CurrentTier = ownerTiers.FirstOrDefault(x => x.TierCategory == userSettings.CurrentTier) ?? new OwnerTier();

                this.Context.NextTier = ownerTiers.FirstOrDefault(x => x.TierCategory == userSettings.NextTier);

                //To add more clarity
                var upcomingTier = this.Context.NextTier;

                var completedTripsDouble = (double)this.Context.CompletedTrips;
                var dalberexEarnedCompletedTripsDouble = userSettings.CompletedTripDays;

                // The message is only rebuilt when a next tier exists and differs from the current
                // one; otherwise IncentiveMessage keeps its previous value.
                if (upcomingTier != null && upcomingTier?.TierCategory != this.Context.CurrentTier?.TierCategory)
                {
                    // For example, 7 completed trips against 10 required gives 3 trips to earn,
                    // while 12 completed gives 0 rather than a negative count.
                    var tripsToEarn = completedTripsDouble < upcomingTier.RequiredTrips ? upcomingTier.RequiredTrips - (int)completedTripsDouble : 0;
                    // Not clamped, so this can be zero or negative; with 20 minimum days and 15
                    // earned it gives 5.
                    var daysToEarn = upcomingTier.MinimumTripDays - dalberexEarnedCompletedTripsDouble;

                    if (tripsToEarn > 0 && daysToEarn > 0)
                    {
                        this.Context.IncentiveMessage = string.Format(Dalberex.Common.Resources.AppResource.youreNumTripsNumDaysAway, tripsToEarn, daysToEarn, upcomingTier);
                    }
                    else if (tripsToEarn <= 0)
                    {
                        // Checked before the days test, so once the trip target is met the
                        // days-only message is used.
                        this.Context.IncentiveMessage = string.Format(Dalberex.Common.Resources.AppResource.youreNumDaysAway, daysToEarn, upcomingTier);
                    }
                    else if (daysToEarn <= 0)
                    {
                        this.Context.IncentiveMessage = string.Format(Dalberex.Common.Resources.AppResource.youreNumTripsAway, tripsToEarn, upcomingTier);
                    }
                }
            }
        }
        
        this.Context.HideLoading();
    }
}

/*
 * Supplies the tables for a page that shows, for a driver account and an owner account, which
 * amounts apply to which vehicle category names over which day ranges. The constructor fills both
 * tables with fixed values. InitializeAsync then asks the payment service for price categories and
 * for the default driver and owner referral configurations, and replaces each table once both of
 * its inputs arrive. Two static transforms build the table shape: a dictionary keyed by an ordered
 * group of category names, whose value is a list of two-string rows holding a duration label and
 * an amount label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI.Fody.Helpers;
using Prism.Navigation;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Services;
using Xamarin.Forms;
using AppResource = Dalberex.Modules.Payment.Resources.AppResource;

namespace Dalberex.Modules.Payment.ViewModels
{
    public sealed class HowInvitesWorkPageViewModel:ReactivePageViewModel
    {
        /// <summary>
        /// Receives errors both from the two observable pipelines and from exceptions thrown while
        /// those pipelines are being set up.
        /// </summary>
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPaymentService _paymentService;

        /// <summary>
        /// [Reactive] raises a change notification on each set, so replacing the whole dictionary
        /// updates the page. Keys are compared by reference, so a lookup with a newly built name
        /// array would not find an entry.
        /// </summary>
        [Reactive]
        public IDictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>> RowsForDriverAccount { get; set; }

        [Reactive]
        public IEnumerable<Color> SeparatorColorsForDriverAccount { get; set; }

        [Reactive]
        public IDictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>> RowsForOwnerAccount { get; set; }

        [Reactive]
        public IEnumerable<Color> SeparatorColorsForOwnerAccount { get; set; }

        public HowInvitesWorkPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,IExceptionHandler exceptionHandler, IPaymentService paymentService) : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _paymentService = paymentService;
            // Both keys must exist in the application resources and hold Color values, or the cast
            // fails and construction throws. The owner list uses the same two keys.
            SeparatorColorsForDriverAccount = new List<Color>
            {
                (Color) Application.Current.Resources["PrimaryColor"],
                (Color) Application.Current.Resources["SubMediumGrayColor"],
            };
            
            // Has the same shape the driver transform produces, with labels lessThanXdays(7),
            // xToYDays(7, 29) and xDaysOrMore(30) per name group. These values stay on screen if
            // the service data never arrives.
            RowsForDriverAccount = new Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>
            {
                {
                    new[] {"dalberex y", "dalberex Direct", "dalberex Red"},
                    new[]
                    {
                        new[] {string.Format(AppResource.lessThanXdays, 7), string.Format(AppResource.egpFilter,25)},
                        new[] {string.Format(AppResource.xToYDays, 7,29), string.Format(AppResource.egpFilter,100)},
                        new[] {string.Format(AppResource.xDaysOrMore, 30), string.Format(AppResource.egpFilter,250)},
                    }
                },
                {
                    new[] {"dalberex Silver", "dalberex Black", "dalberex iO"},
                    new[]
                    {
                        new[] {string.Format(AppResource.lessThanXdays, 7), string.Format(AppResource.egpFilter,50)},
                        new[] {string.Format(AppResource.xToYDays, 7,29), string.Format(AppResource.egpFilter,200)},
                        new[] {string.Format(AppResource.xDaysOrMore, 30), string.Format(AppResource.egpFilter,500)},
                    }
                },
            };

            SeparatorColorsForOwnerAccount = new List<Color>
            {
                (Color) Application.Current.Resources["PrimaryColor"],
                (Color) Application.Current.Resources["SubMediumGrayColor"],
            };

            // Each owner name group has a single row, matching the one-row-per-bonus output of the
            // owner transform.
            RowsForOwnerAccount = new Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>
            {
                {
                    new[] {"dalberex y", "dalberex Direct", "dalberex Red"},
                    new[]
                    {
                        new[] {string.Format(AppResource.xDaysOrMore, 30), string.Format(AppResource.egpFilter,200)},
                    }
                },
                {
                    new[] {"dalberex Silver", "dalberex Black", "dalberex iO"},
                    new[]
                    {
                        new[] {string.Format(AppResource.xDaysOrMore, 30), string.Format(AppResource.egpFilter,500)},
                    }
                },
            };

            this.SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        private static Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>
            TransformOwnerReferralConfigurationsToRows(
                IEnumerable<OwnerReferralConfig> defaultOwnerReferralConfigurations,
                IReadOnlyCollection<PriceCategory> priceCategories)
        {
            // A null day count or bonus becomes 0, so such configs merge with explicit zeros.
            // Ordering by days makes each category's rows run from fewest to most days.
            var groupByMinimumDuration = defaultOwnerReferralConfigurations
                .GroupBy(config => new {MinimumDuration = config.MinimumNumberOfDays ?? 0,BonusValue=config.BonusValue??0})
                .OrderBy(group => group.Key.MinimumDuration);

            var rows = new Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>();
            foreach (var group in groupByMinimumDuration)
            {
                // Codes are sorted, matched to price categories by CategoryCode, and replaced by
                // their names. Unmatched or blank entries are dropped. For example, codes C, A
                // with A named "Red" and C named "iO" give ["Red", "iO"], ordered by code rather
                // than by name.
                var vehicleCategoryPriceCategoryNames =
                    group.Select(catGroup => catGroup.VehicleCategoryCode)
                        .Where(vehicleCategoryCode => !string.IsNullOrWhiteSpace(vehicleCategoryCode))
                        .OrderBy(vehicleCategoryCode => vehicleCategoryCode)
                        .Select(vehicleCategoryCode =>
                            priceCategories.FirstOrDefault(priceCategory =>
                                priceCategory.CategoryCode == vehicleCategoryCode))
                        .Where(priceCategory => priceCategory != null)
                        .Select(priceCategory => priceCategory.CategoryName)
                        .Where(priceCategoryName => !string.IsNullOrWhiteSpace(priceCategoryName))
                        .Distinct()
                        .ToArray();

                // Keys use reference equality, so an existing group is found by scanning with
                // SequenceEqual. Groups whose names are all dropped share one entry with an empty
                // key.
                var costRows = rows.Where(kvp => kvp.Key
                    .SequenceEqual(vehicleCategoryPriceCategoryNames)).ToArray();
                if (costRows.Any())
                {
                    // The cast succeeds because every value is a List<string[]> created further
                    // down. Two config groups with equal name lists therefore add rows to one
                    // entry.
                    var row = costRows.First();
                    (row.Value as IList<string[]>)?.Add(
                        new[] {string.Format(AppResource.xDaysOrMore, group.Key.MinimumDuration), string.Format(AppResource.egpFilter,@group.Key.BonusValue)});
                    continue;
                }
                
                // The same array instance is then used as the indexer key, which is why the
                // reference lookup finds the new entry.
                rows.Add(vehicleCategoryPriceCategoryNames, new List<string[]>());
                (rows[vehicleCategoryPriceCategoryNames] as IList<string[]> )?.Add(
                    new[] {(string.Format(AppResource.xDaysOrMore, group.Key.MinimumDuration)), string.Format(AppResource.egpFilter,@group.Key.BonusValue)});
            }

            return rows;
        }
        
        private static Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>
            TransformDriverReferralConfigurationsToRows(
                IEnumerable<DriverReferralConfig> driverReferralConfigurations,
                IReadOnlyCollection<PriceCategory> priceCategories)
        {
            // Groups are ordered by discount, not duration. A category's rows therefore appear in
            // ascending discount order, whatever their day ranges.
            var groupedByDiscountSlabAndValue = driverReferralConfigurations
                .GroupBy(config => new {MinimumDuration = config.MinimumDuration ?? 0,
                        MaximumDuration = config.MaximumDuration ?? 0, DiscountValue = config.DiscountValue ?? 0})
                .OrderBy(group => group.Key.DiscountValue);

            var rows = new Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>();
            foreach (var group in groupedByDiscountSlabAndValue)
            {
                var vehicleCategoryPriceCategoryNames =
                    group.Select(catGroup => catGroup.VehicleCategoryCode)
                        .Where(vehicleCategoryCode => !string.IsNullOrWhiteSpace(vehicleCategoryCode))
                        .OrderBy(vehicleCategoryCode => vehicleCategoryCode)
                        .Select(vehicleCategoryCode =>
                            priceCategories.FirstOrDefault(priceCategory =>
                                priceCategory.CategoryCode == vehicleCategoryCode))
                        .Where(priceCategory => priceCategory != null)
                        .Select(priceCategory => priceCategory.CategoryName)
                        .Where(priceCategoryName => !string.IsNullOrWhiteSpace(priceCategoryName))
                        .Distinct()
                        .ToArray();

                var costRows = rows.Where(kvp => kvp.Key
                    .SequenceEqual(vehicleCategoryPriceCategoryNames)).ToArray();
                if (costRows.Any())
                {
                    var row = costRows.First();

                    // A minimum of 1 produces a "less than" label built from max+1. For example,
                    // min 1 and max 6 give lessThanXdays(7). This check runs before the maximum
                    // test, so min 1 and max 200 gives lessThanXdays(201).
                    if (group.Key.MinimumDuration == 1)
                    {
                        (row.Value as IList<string[]>)?.Add(
                            new[] {string.Format(AppResource.lessThanXdays, group.Key.MaximumDuration+1), string.Format(AppResource.egpFilter,@group.Key.DiscountValue)});
                        continue;
                    }

                    // A maximum of 100 or more is shown as open-ended. For example, min 30 and max
                    // 365 give xDaysOrMore(30). Otherwise min 7 and max 29 give xToYDays(7, 29),
                    // and null bounds give xToYDays(0, 0).
                    if (group.Key.MaximumDuration >= 100)
                    {
                        (row.Value as IList<string[]>)?.Add(
                            new[] {string.Format(AppResource.xDaysOrMore, group.Key.MinimumDuration), string.Format(AppResource.egpFilter,@group.Key.DiscountValue)});
                        continue;
                    }

                    (row.Value as IList<string[]>)?.Add(
                        new[] {string.Format(AppResource.xToYDays, group.Key.MinimumDuration, group.Key.MaximumDuration), string.Format(AppResource.egpFilter,@group.Key.DiscountValue)});
                    continue;
                }

                // This branch repeats the three label cases above for a name group seen for the
                // first time.
                rows.Add(vehicleCategoryPriceCategoryNames, new List<string[]>());
                if (group.Key.MinimumDuration == 1)
                {
                    (rows[vehicleCategoryPriceCategoryNames] as IList<string[]>)?.Add(new[]
                        {(string.Format(AppResource.lessThanXdays, group.Key.MaximumDuration+1)), string.Format(AppResource.egpFilter,@group.Key.DiscountValue)});
                    continue;
                }

                if (group.Key.MaximumDuration >= 100)
                {
                    (rows[vehicleCategoryPriceCategoryNames] as IList<string[]>)?.Add(new[]
                        {(string.Format(AppResource.xDaysOrMore, group.Key.MinimumDuration)), string.Format(AppResource.egpFilter,@group.Key.DiscountValue)});
                    continue;
                }

                (rows[vehicleCategoryPriceCategoryNames] as IList<string[]>)?.Add(new[]
                    {(string.Format(AppResource.xToYDays, group.Key.MinimumDuration,group.Key.MaximumDuration)), string.Format(AppResource.egpFilter,@group.Key.DiscountValue)});
            }

            return rows;
        }
        
        /// <summary>
        /// Returns once both pipelines are subscribed. The two tables are filled later, when the
        /// service calls complete.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            try
            {
                // Observable.FromAsync is cold and runs its function once per subscription.
                // Because priceCategories is combined twice below, GetPriceCategories is called
                // twice.
                var priceCategories = Observable.FromAsync(() => _paymentService.GetPriceCategories()).Select(x => x.Data);
                var driverReferralConfigurations = Observable.FromAsync(() => _paymentService.GetDefaultDriverReferralConfigurations()).Select(x => x.Data);
                var ownerReferralConfigurations = Observable.FromAsync(() => _paymentService.GetDefaultOwnerReferralConfigurations()).Select(x => x.Data);

                // CombineLatest emits only after both sources have produced a value. Each source
                // yields one value, so the table is set at most once.
                driverReferralConfigurations.CombineLatest(priceCategories).Select(changed =>
                {
                    // Missing Data on either side yields an empty dictionary, which replaces the
                    // constructor's default rows with an empty table.
                    if (changed.Item1 == null || changed.Item2 == null)
                    {
                        return new Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>();
                    }

                    // A failed service call ends in the error callback instead, leaving the
                    // default rows in place.
                    return TransformDriverReferralConfigurationsToRows(changed.Item1, changed.Item2);
                }).Subscribe(rowsForDriverAccount => RowsForDriverAccount = rowsForDriverAccount,
                    error => _exceptionHandler.HandleExceptionAsync(nameof(HowInvitesWorkPageViewModel)));
                
                // Works the same way as the driver pipeline, but groups by bonus and day count.
                ownerReferralConfigurations.CombineLatest(priceCategories).Select(changed =>
                {
                    if (changed.Item1 == null || changed.Item2 == null)
                    {
                        return new Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>();
                    }

                    return TransformOwnerReferralConfigurationsToRows(changed.Item1, changed.Item2);
                }).Subscribe(rowsForOwnerAccount => RowsForOwnerAccount = rowsForOwnerAccount,
                    error => _exceptionHandler.HandleExceptionAsync(nameof(HowInvitesWorkPageViewModel)));

            }
            catch (Exception exception)
            {
                // Catches only exceptions thrown synchronously while the pipelines are built.
                // Failures that happen later arrive through the Subscribe error callbacks.
                await _exceptionHandler.HandleExceptionAsync(nameof(HowInvitesWorkPageViewModel));
            }
        }
    }
}

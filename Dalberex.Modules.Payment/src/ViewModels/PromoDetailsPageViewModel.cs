/*
 * Promo details page. The constructor fills a default table of vehicle category groups, each with
 * rows of day ranges and amounts. Initialize takes the selected promo from the navigation
 * parameters. OnNavigatedTo then, for fixed-amount-duration promos only, fetches price categories
 * and replaces the table with one built from the promo's own amount details. Exceptions from the
 * constructor's subscription stream and from OnNavigatedTo both go to the injected exception
 * handler.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Payment.Enums.Promos;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Services;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Xamarin.Forms;

namespace Dalberex.Modules.Payment.ViewModels
{
    internal class PromoDetailsPageViewModel : ReactivePageViewModel
    {
        private readonly IPaymentService _paymentService;
        private readonly IExceptionHandler _exceptionHandler;

        [Reactive] public PromoCardViewModel Promo { get; set; }

        [Reactive] public IDictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>> RowsForDriverAccount { get; set; }

        [Reactive] public IEnumerable<Color> SeparatorColorsForDriverAccount { get; set; }

        public PromoDetailsPageViewModel(INavigationService navigationService, 
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPaymentService paymentService) 
            : base(navigationService, cultureManager)
        {
            _paymentService = paymentService;
            _exceptionHandler = exceptionHandler;

            // Both casts need Color values under these keys in the application resources, or
            // construction throws.
            SeparatorColorsForDriverAccount = new[] 
            { 
                (Color)Application.Current.Resources["PrimaryColor"],
                (Color)Application.Current.Resources["SubMediumGrayColor"],
            };

            // Array keys compare by reference, so each new[] is its own key. The table holds two
            // groups of three rows. For example, the first group's rows are formatted from 7 and
            // 25, from 7 to 29 and 100, and from 30 and 250.
            var rowsForDriverAccount = new Dictionary<IEnumerable<string>, IEnumerable<IEnumerable<string>>>();
            rowsForDriverAccount.Add(
                new[] { "dalberex y", "dalberex Direct", "dalberex Red" },
                new[]
                {
                    new[] { string.Format(Resources.AppResource.lessThanXdays, 7), string.Format(Resources.AppResource.egpFilter, 25) },
                    new[] { string.Format(Resources.AppResource.xToYDays, 7, 29), string.Format(Resources.AppResource.egpFilter, 100) },
                    new[] { string.Format(Resources.AppResource.xDaysOrMore, 30), string.Format(Resources.AppResource.egpFilter, 250) },
                }
            );

            rowsForDriverAccount.Add(
                new[] { "dalberex Silver", "dalberex Black", "dalberex iO" },
                new[]
                {
                    new[] { string.Format(Resources.AppResource.lessThanXdays, 7), string.Format(Resources.AppResource.egpFilter, 50) },
                    new[] { string.Format(Resources.AppResource.xToYDays, 7, 29), string.Format(Resources.AppResource.egpFilter, 200) },
                    new[] { string.Format(Resources.AppResource.xDaysOrMore, 30), string.Format(Resources.AppResource.egpFilter, 500) },
                }
            );

            RowsForDriverAccount = rowsForDriverAccount;

            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // If "SelectedPromo" is absent, Promo stays null. OnNavigatedTo then skips the rebuild
            // and the default table stays.
            if (parameters.TryGetValue("SelectedPromo", out PromoCardViewModel selectedPromo))
            {
                Promo = selectedPromo;
            }
        }

        /// <summary>
        /// This is async void, so an exception from GetPriceCategories is not awaited by the caller;
        /// it is caught here and passed to the exception handler.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            try
            {

            // Other promo types, and a null Promo, keep the constructor's default table.
            if (Promo?.PromoCodeType == PromoCodeType.FixedAmountDuration)
            {
                var priceCategories = await _paymentService.GetPriceCategories();

                // Rows are sorted by Amount and then by TripDuration, with a missing duration
                // sorting as 0. For example, configs (50, 30 days), (25, 7 days) and (50, 7 days)
                // come out as 25/7, 50/7, 50/30.
                var rows = Promo.AmountDetails
                    .OrderBy(promoConfig => promoConfig?.Amount ?? decimal.Zero)
                    .ThenBy(promoConfig => promoConfig.TripDuration ?? 0)
                    .Select(promoConfig =>
                        {
                            // The query drops blank codes, sorts the codes, and looks up the first
                            // price category with a matching CategoryCode for each. It then drops
                            // codes with no match or a blank name. A null VehicleCategories list
                            // gives an empty key. The chain is deferred, so it runs when the view
                            // enumerates the key.
                            var priceCategoryNames = promoConfig.VehicleCategories?
                                .Where(vehicleCategoryCode => !string.IsNullOrWhiteSpace(vehicleCategoryCode))
                                .OrderBy(vehicleCategoryCode => vehicleCategoryCode)
                                .Select(vehicleCategoryCode => priceCategories.Data?.FirstOrDefault(priceCategory => priceCategory.CategoryCode == vehicleCategoryCode))
                                .Where(priceCategory => priceCategory != null)
                                .Select(priceCategory => priceCategory.CategoryName)
                                .Where(priceCategoryName => !string.IsNullOrWhiteSpace(priceCategoryName)) 
                                   ?? Enumerable.Empty<string>();

                            // Each config produces exactly one row. A null TripDuration or Amount
                            // formats as an empty string.
                            var channelValues = new[] 
                            {
                                new[] { string.Format(Resources.AppResource.xDaysOrMore, promoConfig.TripDuration), string.Format(Resources.AppResource.egpFilter, promoConfig.Amount) },
                            };

                            // Each key is a new sequence instance. Keys are therefore compared by
                            // reference, so two configs with the same categories still produce
                            // separate entries in ToDictionary.
                            return new KeyValuePair<IEnumerable<string>, IEnumerable<IEnumerable<string>>>(priceCategoryNames, channelValues);
                        })
                    .ToDictionary(x => x.Key, x => x.Value);

                // Replacing the whole dictionary raises one change notification, and the view
                // redraws from the new table.
                RowsForDriverAccount = rows;
            }
            }
            catch (Exception ex)
            {
                _exceptionHandler.Handle(ex);
            }
        }
    }
}

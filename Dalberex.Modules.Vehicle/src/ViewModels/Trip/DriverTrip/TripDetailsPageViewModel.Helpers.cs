/*
 * Pure helpers for the trip details page that turn combined observable values into a flag or a
 * payment-method list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Modules.Vehicle.Models.Trips;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripDetailsPageViewModel
    {
        /// <summary>
        /// True when either int is set or the list has items; a null list compares as false.
        /// Example: (null, null, empty) is false, and (null, 3, null) is true.
        /// </summary>
        private static bool HasInspectionData((int?, int?, List<TripInspectionsStartTrip>) changed) =>
            changed.Item1 != null || changed.Item2 != null || changed.Item3?.Count > 0;

        /// <summary>
        /// For a credit card, the card whose Code equals the third value becomes the only entry, or
        /// the list is empty if none matches. NotAssigned, FawryPOS and Unknown each give one entry
        /// for that method. Any other method, or null, gives an empty list.
        /// </summary>
        private static ObservableCollection<PaymentMethodObservable> ToPaymentMethodObservables((MyPaymentMethods, PaymentMethods?, string) changed) => changed.Item2 switch
        {
            PaymentMethods.CreditCard => changed.Item1?.Cards?.Cards?.FirstOrDefault(card => card.Code == changed.Item3) is BaseCreditCard creditCard
                ? new ObservableCollection<PaymentMethodObservable> { new PaymentMethodObservable(PaymentMethods.CreditCard, creditCard) }
                : new ObservableCollection<PaymentMethodObservable>(),
            PaymentMethods.NotAssigned or PaymentMethods.FawryPOS or PaymentMethods.Unknown => new ObservableCollection<PaymentMethodObservable> { new PaymentMethodObservable(changed.Item2.Value) },
            _ => new ObservableCollection<PaymentMethodObservable>()
        };
    }
}

/*
 * Builds an observable that asks the payment service for the promos of the given role, passed as
 * its integer value. It starts the call on each subscription and emits the response's Data.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Dalberex.Common.Enums;
using Dalberex.Modules.Payment.Models.Booking;

namespace Dalberex.Modules.Payment.ViewModels.Driver
{
    public sealed partial class AllPromosPopupViewModel
    {
        private IObservable<List<Promo>> CreatePromoListObservable(DomainUserRole domainUserRole) =>
            Observable
                .FromAsync(() => _paymentService.GetUserPromos((int)domainUserRole))
                .Select(response => response.Data);
    }
}

/*
 * Checks the payment service's backend paths and the display rules of the transaction, promo and
 * invoice models. Transaction models are built from a raw Transaction whose TransactionType
 * property is typed as TransactionStatus, so the tests cast TransactionType values into it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Payment;
using Dalberex.Modules.Payment.Enums.Promos;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Services;
using Xunit;

namespace Dalberex.Tests.Payment
{
    public sealed class PaymentRulesTests
    {
        [Fact]
        public async Task Payment_calls_reach_their_backend_paths()
        {
            var dataService = new ScriptedDataService();
            var service = new PaymentService(dataService, null);

            await service.GetUserPromos((int)DomainUserRole.Driver);
            await service.ActivateUserPromoCode(new PromoCodeRequest { PromoCode = "EID", UserType = 1 });
            await service.GetDefaultDriverReferralConfigurations();
            await service.GetInvoiceDetails("INV-1");
            await service.GetOwnerExtendedBookingDetails("EXB-1");
            await service.GetVehiclesFinancialSummaries();
            await service.UpdateCriminalRecord("image");

            // One entry per call in order; the paths keep the backend's own spelling and casing,
            // which the service must send as is.
            Assert.Equal(new[]
            {
                "GET payment/booking_events/get_user_promos",
                "POST payment/booking_events/activate_user_promo_code",
                "GET payment/booking_events/Get_default_driver_referral_configurations",
                "GET payment/transactions/invoice_details",
                "GET vehicle/booking/owner_extended_booking_details",
                "GET vehicle/get_vehicles_depreciation",
                "POST identity/update_criminal_record"
            }, dataService.Calls);
        }

        [Fact]
        public void Driver_transactions_keep_type_status_and_direction()
        {
            // A negative invoice amount goes in to check the sign and formatting of
            // TransactionAmount.
            var invoice = new DrarinoTransaction(new Transaction
            {
                Title = "Invoice",
                Amount = -120.5m,
                TransactionNumber = "INV-1",
                HostNumber = "B-1",
                TransactionStatus = TransactionStatus.Open,
                TransactionType = (TransactionStatus)TransactionType.Invoice
            });
            var payment = new DrarinoTransaction(new Transaction { TransactionType = (TransactionStatus)TransactionType.Payment, ExpiryDate = new DateTime(2026, 1, 2) });

            Assert.Equal(TransactionType.Invoice, invoice.TransactionType);
            // Invoices get mode 0 and payments mode 1; the status comes out as its int value.
            Assert.Equal(0, invoice.TransactionMode);
            Assert.Equal((int)TransactionStatus.Open, invoice.TransactionStatus);
            // -120.5 is shown as 120.50: the sign is dropped and two decimals are kept.
            Assert.Equal("120.50", invoice.TransactionAmount);
            // No ExpiryDate set gives null; the payment's set date gives non-empty text, whose
            // format the test does not pin.
            Assert.Null(invoice.ExpiryDate);
            Assert.Equal(TransactionType.Payment, payment.TransactionType);
            Assert.Equal(1, payment.TransactionMode);
            Assert.False(string.IsNullOrEmpty(payment.ExpiryDate));
        }

        [Fact]
        public void Owner_transactions_map_to_payment_types()
        {
            // Raw type 0 maps to TripPayout and raw type 2 to CreditNote.
            Assert.Equal(PaymentType.TripPayout, new OwnerTransaction(new Transaction { TransactionType = (TransactionStatus)0 }).TransactionType);
            Assert.Equal(PaymentType.CreditNote, new OwnerTransaction(new Transaction { TransactionType = (TransactionStatus)2 }).TransactionType);
        }

        [Fact]
        public void Promo_cards_spell_their_reward_and_days_left()
        {
            // Expiry is relative to DateTime.Today, so the day count stays fixed whenever the test
            // runs.
            var percentage = new PromoCardViewModel { PromoCodeType = PromoCodeType.Percentage, RewardType = RewardType.UpTo, RewardAmount = 15, ExpiryDate = DateTime.Today.AddDays(3) };
            var freeDays = new PromoCardViewModel { PromoCodeType = PromoCodeType.FreeDays, RewardType = RewardType.Fixed, RewardAmount = 2, ExpiryDate = DateTime.Today.AddDays(-1) };

            // The reward sentence is split over three strings; joined, they read as one phrase,
            // with the wording set by promo type and reward type.
            Assert.Equal("Get up to 15% off", percentage.FirstRewardString + percentage.SecondRewardString + percentage.ThirdRewardString);
            Assert.Equal(3, percentage.NumberOfDaysLeft);
            Assert.Equal("Get 2 days free", freeDays.FirstRewardString + freeDays.SecondRewardString + freeDays.ThirdRewardString);
            // An expiry in the past gives 0 days, not -1.
            Assert.Equal(0, freeDays.NumberOfDaysLeft);
        }

        [Fact]
        public void A_transaction_with_one_unpaid_card_invoice_reports_a_failed_payment()
        {
            // A credit-card invoice still Open counts as a failed payment when it is the
            // transaction's only invoice.
            var invoice = new InvoiceDetails { PaymentMethod = PaymentMethods.CreditCard, Status = TransactionStatus.Open };

            Assert.True(new TransactionInvoices { InvoicesDetails = new List<InvoiceDetails> { invoice } }.IsPaymentFailed());
        }
    }
}

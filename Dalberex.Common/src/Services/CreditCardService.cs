/*
 * Wraps the credit-card endpoints: each method makes one data-service call under the
 * payment/credit_cards base name and returns its BaseResponse as received. The V2 methods call the
 * same action names with a v2/ prefix. Reads request DataSource.Remote, while the posts and the
 * delete pass no data source.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;

namespace Dalberex.Common.Services
{
    public sealed class CreditCardService : BaseService, ICreditCardService
    {
        public CreditCardService(IDataService dataService) : base(dataService, "payment/credit_cards")
        {
        }

        /// <summary>
        /// Returns a string payload; the card list itself is fetched separately through
        /// GetMyPaymentMethods.
        /// </summary>
        public Task<BaseResponse<string>> SyncMyCards() =>
            DataService.Post<string>(BaseServiceName, "sync_my_cards");

        public Task<BaseResponse<string>> SyncMyCardsV2() =>
            DataService.Post<string>(BaseServiceName, "v2/sync_my_cards");

        public Task<BaseResponse<MyPaymentMethods>> GetMyPaymentMethods() =>
            DataService.Get<MyPaymentMethods>(BaseServiceName, "my_payment_methods", dataSource: DataSource.Remote);

        public Task<BaseResponse<MyPaymentMethods>> GetMyPaymentMethodsV2() =>
            DataService.Get<MyPaymentMethods>(BaseServiceName, "v2/my_payment_methods", dataSource: DataSource.Remote);

        /// <summary>
        /// The invoice number and card code are passed together as one anonymous object.
        /// </summary>
        public Task<BaseResponse<ChargeResponse>> ChargeCreditCard(string invoiceNumber, string creditCardCode) =>
            DataService.Post<ChargeResponse>(BaseServiceName, "charge_credit_card", new { InvoiceNumber = invoiceNumber, CreditCardCode = creditCardCode });

        public Task<BaseResponse<bool>> DeleteCreditCard(string cardCode) =>
            DataService.Delete<bool>(BaseServiceName, "delete_credit_card", new { CardCode = cardCode });

        /// <summary>
        /// Takes no arguments, while GetPluginSecuredURL below adds an invoice number to the same
        /// kind of request.
        /// </summary>
        public Task<BaseResponse<string>> GetPluginURL() =>
            DataService.Get<string>(BaseServiceName, "plugin_url", dataSource: DataSource.Remote);

        public Task<BaseResponse<string>> GetPluginSecuredURL(string invoiceNumber) =>
            DataService.Get<string>(BaseServiceName, "plugin_secured_url", new { InvoiceNumber = invoiceNumber }, dataSource: DataSource.Remote);

        /// <summary>
        /// Unlike the other methods, this call targets the identity service name rather than the
        /// card base name.
        /// </summary>
        public Task<BaseResponse<bool>> UpdateUserPaymentMethod(PaymentMethods paymentMethod, string creditCardCode) =>
            DataService.Get<bool>("identity", "update_user_payment_method", new { PaymentMethod = paymentMethod, CreditCardCode = creditCardCode }, dataSource: DataSource.Remote);
    }
}

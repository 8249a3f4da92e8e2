/*
 * Extends IBaseService with asynchronous card operations, each returning a BaseResponse. It syncs
 * and lists saved cards and payment methods, each with a V2 variant, charges a card against an
 * invoice number, and deletes a card by its code. It also fetches a plain plugin URL or a secured
 * one for an invoice, and sets the user's payment method with a card code.
 */
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using System.Threading.Tasks;

namespace Dalberex.Common.Services.Abstractions.Interfaces
{
    public interface ICreditCardService : IBaseService
    {
        Task<BaseResponse<string>> SyncMyCards();

        Task<BaseResponse<string>> SyncMyCardsV2();

        Task<BaseResponse<MyPaymentMethods>> GetMyPaymentMethods();
        Task<BaseResponse<MyPaymentMethods>> GetMyPaymentMethodsV2();

        Task<BaseResponse<ChargeResponse>> ChargeCreditCard(string invoiceNumber, string creditCardCode);
        Task<BaseResponse<bool>> DeleteCreditCard(string cardCode); 
        Task<BaseResponse<string>> GetPluginURL();
        Task<BaseResponse<string>> GetPluginSecuredURL(string invoiceNumber);

        Task<BaseResponse<bool>> UpdateUserPaymentMethod(PaymentMethods paymentMethod, string creditCardCode);
    }

}

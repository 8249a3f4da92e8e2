/*
 * Carries the outcome of a charge: its type, reference and merchant reference numbers, account
 * number, and a numeric status with a readable description.
 */
namespace Dalberex.Common.Models.Payment.PaymentMethods.Models
{
    public sealed class ChargeResponse
    {
        #region Properties

        public string Type { get; set; }

        public string ReferenceNumber { get; set; }

        public string MerchantReferenceNumber { get; set; }

        public string AccountNumber { get; set; }

        public int Status { get; set; }

        public string StatusDescription { get; set; }

        #endregion
    }
}

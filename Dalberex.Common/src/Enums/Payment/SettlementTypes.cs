namespace Dalberex.Common.Enums.Payment
{
/// <summary>
/// Used to specify the settlement type of payments
/// </summary>
    public enum SettlementTypes
    {
        /// <summary>
        /// These names also appear in TransactionType, but there Invoice is 0 and Payment is 1, so
        /// map by name.
        /// </summary>
        Payment,    
        Invoice,     
        CreditNote,
        ForLateReturn,
        ForExtension
    }
}

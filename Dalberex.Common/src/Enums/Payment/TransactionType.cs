/*
 * Transaction kinds, implicitly numbered Invoice 0, Payment 1, CreditNote 2; Invoice is the
 * default.
 */
namespace Dalberex.Common.Enums.Payment
{
    public enum TransactionType
    {
        Invoice,
        Payment,
        CreditNote
    }
}

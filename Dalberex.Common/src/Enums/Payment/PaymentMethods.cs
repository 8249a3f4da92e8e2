namespace Dalberex.Common.Enums.Payment
{
    /// <summary>
    /// DalberexCredit is -1, so an unset value is member 0, neither DalberexCredit nor CreditCard.
    /// </summary>
    public enum PaymentMethods
    {
        DalberexCredit = -1,
        FawryPOS = 0,
        CreditCard = 1,
        InternationalCreditCard = 2,
        PayToMobile = 3,
        Cash = 4,
        Unknown = -2,
        NotAssigned = -3,
        Package = 5,
        DebitCard = 6
    }
}

namespace Dalberex.ViewModels
{
    /// <summary>
    /// Only one name is declared, and implementers supply its value.
    /// </summary>
    internal interface INavigationServiceNames
    {
        string Identity_CreditCardMethod { get; }
    }
}

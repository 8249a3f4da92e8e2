namespace Dalberex.Common.Enums.Payment
{
    /// <summary>
    /// None (0) is the default. The other members are numbered 1 to 4 in listed order, so add new
    /// ones at the end.
    /// </summary>
    public enum PendingActionType
    {
        None,

        /// <summary>
        /// The transaction is pending an approval from CS either to reach a certain expiry or because of a rejection button by the payee
        /// </summary>
        AdminApproval,
        /// <summary>
        /// Payee has sent an invoice and is pending for the payer to pay the amount either through card or FawryPOS or cashout from Credit Balance
        /// </summary>
        InvoicePayment,

        /// <summary>
        /// This is when the CS approved the invoice and the Payee is now asked to approve the revised amount with the CS or abort
        /// </summary>
        PendingPayeeApproval,
        /// <summary>
        /// This is when the rental service had changed the credit note  
        /// </summary>
        PendingServiceDelivery,
        Authorize,
        Collect,
        ConfirmationForRefund


    }
}

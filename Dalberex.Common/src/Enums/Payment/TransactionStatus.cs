using System.ComponentModel;

namespace Dalberex.Common.Enums.Payment
{
    /// <summary>
    /// Values are implicit, Draft 0 through Freeze 6, and Draft is the default. Inserting a member
    /// renumbers every later status.
    /// </summary>
    public enum TransactionStatus
    {

        /// <summary>
        /// Invoice hasn't been created
        /// </summary>
        [Description("Draft : Invoice hasn't been created")]
        Draft,
        /// <summary>
        /// (Owner) -> Pending renter payment
        /// (Renter) -> Pending admin approval on the invoice
        /// </summary>
        [Description("Pending : (Owner) -> Pending renter payment // (Renter) -> Pending admin approval on the invoice")]
        Pending,
        /// <summary>
        /// Pending ->Cash Out (Owner)
        /// Cash In (Renter) 
        /// </summary>
        [Description("Open : Pending ->Cash Out (Owner) / Cash In (Renter)")]
        Open,

        /// <summary>
        /// Part of the invoice has been cashed in
        /// </summary>
        [Description("PartiallySettled : Part of the invoice has been cashed in")]
        PartiallySettled,

        /// <summary>
        /// The invoice has been totally cashed in
        /// </summary>
        [Description("FullySettled : The invoice has been totally cashed in")]
        FullySettled,

        /// <summary>
        /// Expired due to exceding Due Date /
        /// Cancelled from the owner or the renter
        /// </summary>
        [Description("Cancelled: Expired due to exceding Due Date / Cancelled from the owner or the renter")]
        Cancelled,
        /// <summary>
        /// Freeze (6) carries no summary and no Description attribute, unlike the other members.
        /// </summary>
        Freeze,
        Failed,
        Unbilled,
        Processed,
        Uncollectible,
        PendingProcessing,
        Received
    }
}

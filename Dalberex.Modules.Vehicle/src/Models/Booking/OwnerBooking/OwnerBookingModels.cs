/*
 * Owner-side booking models. They cover commands to reject a booking or an extended booking with a
 * reason, a list of booking codes, and a command to extend a booking to a new end with an optional
 * km package. The cancellation and rejection results each pair a success flag with a message and a
 * warning message.
 */
using System.Collections.Generic;

namespace Dalberex.Modules.Vehicle.Models.Booking.OwnerBooking
{
    /// <summary>
    /// Declares no members beyond the common BookingOwner.
    /// </summary>
    public class NormalBookingOwner : Common.Models.Booking.OwnerBooking.BookingOwner
    {
    }

    public sealed class RejectBooking
    {
        public string BookingCode { get; set; }

        public BookingRejectionReason RejectionReason { get; set; }

        public string RejectionMessage { get; set; }

        public bool ForceRejection { get; set; }
    }

    public sealed class RejectExtendedBooking
    {
        public string ExtendedBookingCode { get; set; }

        public BookingRejectionReason RejectionReason { get; set; }
    }

    public sealed class BookingDetails
    {
        public List<string> Codes { get; set; }
    }

    public sealed class ExtendBookCommand
    {
        public string BookingCode { get; set; }

        public string BookTo { get; set; }

        public int? KmPackageId { get; set; }
    }

    public sealed class BookingCancellationResult
    {
        public bool Cancelled { get; set; }

        public string Message { get; set; }

        public string WarningMessage { get; set; }
    }

    public sealed class BookingRejectionResult
    {
        public bool Rejected { get; set; }

        public string Message { get; set; }

        public string WarningMessage { get; set; }
    }
}

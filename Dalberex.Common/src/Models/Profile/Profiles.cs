/*
 * Data shapes for user profiles: an abstract base with contact, image, identity document and
 * rating fields, plus owner and driver variants that add their own counters and an overall status.
 * The national ID, driving licence and criminal record types each pair images with a numeric
 * verification status and a rejection reason and comment. Dates are held as strings, not DateTime
 * values, and none of these types contains logic.
 */
using System;
using Core.FE.XAM.Models;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Helpers;

namespace Dalberex.Common.Models.Profile
{
    /// <summary>
    /// Being abstract, it is only ever created as an owner or driver profile; the fields both roles
    /// share live here.
    /// </summary>
    public abstract class BaseProfile
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string FacebookLink { get; set; }
        public string GoogleLink { get; set; }
        public string DateOfBirth { get; set; }
        public string RegistrationDate { get; set; }
        public Image Image { get; set; }
        public NationalIdProfile NationalId { get; set; }
        public ExtraInfo ExtraInfo { get; set; }
        public float RatingAverage { get; set; }
        public bool ChangePasswordIsRequired { get; set; }
        public bool IsEmailConfirmed { get; set; }
        public bool IsPhoneNumberConfirmed { get; set; }
    }

    public class OwnerProfile : BaseProfile
    {
        public string AverageResponseHours { get; set; }
        /// <summary>
        /// Tier and trip-day values are nullable, so a missing value can be told apart from zero;
        /// the trip and cancellation counts below are plain ints and read as zero when absent.
        /// </summary>
        public int? CurrentTier { get; set; }
        public int? NextTier { get; set; }
        public int? CompletedTripDays { get; set; }
        public int CompletedTripsCount { get; set; }
        public int CancelledRequests { get; set; }
        public UserOverallStatus OwnerStatus { get; set; }
    }

    public class DriverProfile : BaseProfile
    {
        public DrivingLicenseProfile DrivingLicense { get; set; }
        public CriminalRecord CriminalRecord { get; set; }
        public UberProfile UberProfile { get; set; }
        public int? NumberOfTrips { get; set; }
        public int? TripsDaysCount { get; set; }
        public int? TripsOdometer { get; set; }
        public UserOverallStatus DriverStatus { get; set; }
    }

    public class NationalIdProfile
    {
        public string NationalNumber { get; set; }
        public Image FrontImage { get; set; }
        public Image BackImage { get; set; }
        public Image SelfieImage { get; set; }
        public IdentityTypes? DocumentType { get; set; }
        public string ExpiryDate { get; set; }
        /// <summary>
        /// Verification status is a raw nullable int here, while DocumentType uses an enum.
        /// </summary>
        public int? VerificationStatus { get; set; }
        public string RejectionReason { get; set; }
        public string RejectionComment { get; set; }
    }

    public class DrivingLicenseProfile
    {
        public string Number { get; set; }
        public string ExpiryDate { get; set; }
        public Image FrontImage { get; set; }
        public Image BackImage { get; set; }
        public Image SelfieImage { get; set; }
        public int? VerificationStatus { get; set; }
        public string RejectionReason { get; set; }
        public string RejectionComment { get; set; }
    }

    public class CriminalRecord
    {
        public Image FrontImage { get; set; }
        public int? VerificationStatus { get; set; }
        public string RejectionReason { get; set; }
        public string RejectionComment { get; set; }
    }

    public class UberProfile
    {
        /// <summary>
        /// Every value in this class except the verification status is a string, so the rating and
        /// trip count are not numeric.
        /// </summary>
        public string UberId { get; set; }
        public string UberRating { get; set; }
        public string UberNumberOfTrips { get; set; }
        public int UberVerificationStatus { get; set; }
    }
}

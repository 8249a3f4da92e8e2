/*
 * Listing progress states with explicit values grouped in ranges: -1 for None, 0 to 11 for license
 * and inspection outcomes, 20 to 22 for a skipped inspection, 30 to 32 for expiries and 40 to 43
 * for insurance.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum VehicleDetailsState
    {
        None = -1,
        PendingLicense = 0,
        PendingLicenseAndPendingAlredorInspection = 1,
        VerifiedLicense = 2,
        VerifiedLicenseAndPendingAlredorInspection = 3,
        VerifiedLicenseAndVerifiedAlredorInspection = 4,
        SubmittedTripPreference = 5,
        SubmittedTripPreferenceAndSubmittedAvailability = 6,
        RejectedLicense = 7,
        RejectedLicenseAndPendingAlredorInspection = 8,
        RejectedLicenseAndRejectedAlredorInspection = 9,
        PendingLicenseAndRejectedAlredorInspection = 10,
        VerifiedLicenseAndRejectedAlredorInspection = 11,
        /// <summary>
        /// Numbers between the groups, such as 12 or 23, match no member, so casting them yields an
        /// undeclared value.
        /// </summary>
        VerifiedLicenseSkippedAlredor = 20,
        VerifiedLicenseSkippedAlredorAndSubmittedTripPreference = 21,
        VerifiedLicenseSkippedAlredorAndSubmittedTripPreferenceAndPublished = 22,
        ExpiredLicense = 30,
        ExpiredAutoCareInspection = 31,
        ExpiredLicenseAutoCareInspection = 32,
        PendingInsurance = 40,
        VerifiedInsurance = 41,
        RejectedInsurance = 42,
        ExpiredInsurance = 43
    }   
}

/*
 * Names the screens a deep link can open, as an enum of 28 members numbered from
 * ReferralCodeViewing at 0 to Wallet at 27.
 */
namespace Dalberex.Common.Enums
{
    /// <summary>
    /// Values are implicit from 0, so reordering changes the number of every later screen.
    /// </summary>
    public enum DeepLinkingScreen
    {
        ReferralCodeViewing,
        PromoCode,
        GetVerified,
        AddNationalId,
        AddSupportingDocument,
        AddDriverLicense,
        AddProfilePicture,
        Search,
        CarListing,
        ViewCar,
        Terms,
        OwnerSupp,
        DriverSupp,
        PrivacyPolicy,
        InsurancePolicy,
        CancellationPolicy,
        ChangePayment,
        EquityRequest,
        FromOwner,
        FromRenter,
        Payment,
        PersonalDocuments,
        RentalAgreement,
        ResolveDriverLicense,
        ResolveDriverLoyaltyPoint,
        VehicleAddProcess,
        VehicleDocuments,
        /// <summary>
        /// Append any new screen after Wallet, where it takes 28 and every stored number stays
        /// valid.
        /// </summary>
        Wallet
    }
}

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
        AddCriminalRecord,
        AddVehicleInfo,
        CancellationPolicy,
        ChangePayment,
        DriverPromotionsAndGifts,
        DriverReferralCode,
        DrivingLicense,
        EquityRequest,
        FromOwner,
        FromRenter,
        GetApproved,
        ImageAndEmail,
        Payment,
        PersonalDocuments,
        PreferredPaymentMethod,
        RentACar,
        RentalAgreement,
        ResolveDriverLicense,
        ResolveDriverLoyaltyPoint,
        VehicleAddProcess,
        VehicleDocuments,
        VerifyAccount,
        Wallet
    }
}

/*
 * Vehicle and driver error numbers with fixed values: 200 to 204 for existence, make, model and
 * year checks, then 241, 268, 272 and 273 to 275.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum VehicleErrorCodes
    {
        VehicleAlreadyExists                                                = 200,
        InvalidMakeModel                                                    = 201,
        InvalidModelTrim                                                    = 202,
        IneligibleModel                                                     = 203,
        IneligibleModelYear                                                 = 204,
        DrarinoNotAllowedToBook                                              = 241,
        DrarinoMissingProfilePicture                                         = 268,
        DrarinoMissingCriminalRecord                                         = 272,
        /// <summary>
        /// The last three, 273 to 275, each name one document that is not verified while the
        /// remaining documents are.
        /// </summary>
        NationalIdIsNotVerifiedAndRemainingDocumentsVerified                = 273,
        DrivingLicenseIsNotVerifiedAndRemainingDocumentsVerified            = 274,
        SupportingDocumentIsNotVerifiedAndRemainingDocumentsVerified        = 275
    }
}

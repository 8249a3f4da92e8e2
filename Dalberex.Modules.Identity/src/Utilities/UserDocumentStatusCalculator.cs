/*
 * Works out which onboarding items a user still lacks from their settings, returning four flags:
 * profile picture, identity, license and card. Each flag starts false and is set by its own
 * independent check. Only the card check makes a network call, through the credit card service,
 * and only for the Driver role when that service is non-null. Null settings short-circuit to all
 * false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;

namespace Dalberex.Modules.Identity.Utilities
{
    public static class UserDocumentStatusCalculator
    {
        /// <summary>
        /// Calculates the boolean statuses for the required actions based on user settings and credit card status.
        /// </summary>
        /// <param name="userProfileSettings">The user settings containing document statuses.</param>
        /// <param name="creditCardService">The service for accessing payment methods.</param>
        /// <returns>A tuple of booleans: (isProfilePictureMissing, isIdentityMissing, isLicenseMissing, isCreditCardMissing).</returns>
        public static async Task<(bool isProfilePictureMissing, bool isIdentityMissing, bool isLicenseMissing, bool isCreditCardMissing)> GetRequiredActionsStatusesAsync(
            UserSettings userProfileSettings,
            ICreditCardService creditCardService)
        {
            if (userProfileSettings is null)
            {
                return (false, false, false, false);
            }

            var (isProfilePictureMissing, isIdentityMissing, isLicenseMissing, isCreditCardMissing) = (false, false, false, false);

            // Check for missing profile picture
            if (string.IsNullOrWhiteSpace(userProfileSettings.ImageUrl))
            {
                isProfilePictureMissing = true;
            }

            // Check for missing or rejected/stale identity document
            if (!userProfileSettings.IsIdentificationSubmitted ||
                userProfileSettings.IdentificationDocumentVerificationStatus is VerificationStatus.Rejected or VerificationStatus.NotSubmitted or VerificationStatus.Expired)
            {
                // Set when the submitted flag is false, or when the status is one of the three
                // listed; a submitted document with any other status counts as present.
                isIdentityMissing = true;
            }

            // Check for missing or rejected/stale driving license (for riders)
            if (userProfileSettings.UserRole == Common.Enums.UserRole.Driver &&
                (!userProfileSettings.IsDriverLicenseSubmitted ||
                userProfileSettings.DrivingLicenseStatus is VerificationStatus.Rejected or VerificationStatus.NotSubmitted or VerificationStatus.Expired))
            {
                // Only the Driver role reaches this, so every other role gets false for the
                // license.
                isLicenseMissing = true;
            }

            // Check for credit card status (for riders)
            if (userProfileSettings.UserRole == Common.Enums.UserRole.Driver && creditCardService is not null)
            {
                // A null CountryCode counts as Egyptian through ?? true; otherwise any code
                // containing "eg" in any letter case matches, so "EG" and "eg" both take this
                // branch.
                bool isEgyptian = userProfileSettings.CountryCode?.ToLower().Contains("eg", StringComparison.InvariantCultureIgnoreCase) ?? true;
                if (isEgyptian)
                {
                    // Here a supporting document that is submitted and not Rejected, NotSubmitted
                    // or Expired leaves the card flag false without calling the service.
                    if (!userProfileSettings.IsSupportingDocumentSubmitted ||
                        userProfileSettings.SupportingDocumentStatus is VerificationStatus.Rejected or VerificationStatus.NotSubmitted or VerificationStatus.Expired)
                    {
                        var paymentMethodsResult = await creditCardService.GetMyPaymentMethods();
                        // The card is missing unless at least one card is not deleted; a null
                        // Cards object or null list also yields missing.
                        isCreditCardMissing = !(paymentMethodsResult.Data.Cards?.Cards?.Any(cc => !cc.IsDeleted) ?? false);
                    }
                }
                else
                {
                    var paymentMethodsResult = await creditCardService.GetMyPaymentMethods();
                    if (paymentMethodsResult.Data.PreferredPaymentMethod == Common.Enums.Payment.PaymentMethods.CreditCard &&
                        paymentMethodsResult.Data.Cards?.Cards?.Any(cc => !cc.IsDeleted) == true)
                    {
                        isCreditCardMissing = false;
                    }
                    else
                    {
                        // For example, a preferred CreditCard with only deleted cards lands here
                        // and is marked missing, while a preferred DalberexCredit is never
                        // missing, whatever cards exist.
                        isCreditCardMissing = paymentMethodsResult.Data.PreferredPaymentMethod != Common.Enums.Payment.PaymentMethods.DalberexCredit;
                    }
                }
            }

            return (isProfilePictureMissing, isIdentityMissing, isLicenseMissing, isCreditCardMissing);
        }
    }
}

/*
 * Replaces the rules on a validatable field with two, in order. First comes a required check whose
 * message formats the shared isRequired text with the expiry-date label. Then
 * IsValidExpiryDateRule rejects dates that are not in the future.
 */
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using Core.FE.XAM.Validations.ValidationRules;
using Dalberex.Common.Resources;
using Dalberex.Common.Validations.ValidationRules;

namespace Dalberex.Common.Validations.Commands
{
    public sealed class ExpiryDateValidationCommand<T> : BaseValidationsHandler<T>
    {
        public ExpiryDateValidationCommand(IValidatableObject<T> validatableObject) : base(validatableObject)
        {
            // Clearing first means constructing this command discards any rules added earlier.
            validatableObject.Validations.Clear();

            validatableObject.Validations.Add(
                new IsNotNullOrEmptyRule<T>()
                {
                    ValidationMessage = string.Format(Core.FE.XAM.Resources.AppResource.isRequired, AppResource.expiryDate)
                });

            validatableObject.Validations.Add(new IsValidExpiryDateRule<T>()
            {
                ValidationMessage = AppResource.expiryDateCantBePast
            });
        }
    }
}

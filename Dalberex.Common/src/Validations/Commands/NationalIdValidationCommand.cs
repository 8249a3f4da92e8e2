/*
 * Replaces the rules on a validatable field with an optional required check and the national ID
 * format rule, whose failure message is the caller's customMessage.
 */
using Core.FE.XAM.Resources;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using Core.FE.XAM.Validations.ValidationRules;
using Dalberex.Common.Validations.ValidationRules;

namespace Dalberex.Common.Validations.Commands
{
    public sealed class NationalIdValidationCommand<T> : BaseValidationsHandler<T>
    {
        public NationalIdValidationCommand(IValidatableObject<T> validatableObject, bool isRequired, string customMessage) : base(validatableObject)
        {
            validatableObject.Validations.Clear();

            // With isRequired false only the format rule is added, and IsValidIDRule.Check itself
            // returns false for blank input.
            if (isRequired)
            {
                validatableObject.Validations.Add(
                    new IsNotNullOrEmptyRule<T>()
                    {
                        ValidationMessage = string.Format(AppResource.isRequired, AppResource.nationalId)
                    });
            }

            validatableObject.Validations.Add(
                new IsValidIDRule<T>()
                {
                    ValidationMessage = customMessage
                });
        }
    }
}

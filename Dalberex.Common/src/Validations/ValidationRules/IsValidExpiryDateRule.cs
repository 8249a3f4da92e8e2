/*
 * Passes a value only when it is a date strictly after the current local time.
 */
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using System;

namespace Dalberex.Common.Validations.ValidationRules
{
    public sealed class IsValidExpiryDateRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        /// <summary>
        /// A DateTime is compared directly, and a non-blank string is parsed through
        /// DateTimeHandler first. Anything else, including null or blank text, fails, and a date
        /// equal to now also fails.
        /// </summary>
        public bool Check(T value)
        {
            (bool success, DateTime? castedValue) = value.TryGetValueType<DateTime>();
            if (success)
                return castedValue > DateTime.Now;

            else if (!string.IsNullOrWhiteSpace(value as string))
            {
                DateTime date = new DateTimeHandler(value as string, DateFormat.Formatted, DateFormat.Unformatted).Date;

                return date > DateTime.Now;
            }
            return false;
        }
    }
}

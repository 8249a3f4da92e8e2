/*
 * Ready-made validation commands. Each is a Prism DelegateCommand whose execution calls Validate
 * on its object, and whose constructor replaces that object's rules with a fixed set, with the
 * required rule first when present. Values are turned into invariant text, with right-to-left
 * digits mapped to ASCII, before pattern, length or number checks. Most format checks accept an
 * empty value, so only the required rule reports emptiness.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Core.FE.XAM.Resources;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using Core.FE.XAM.Validations.ValidationRules;
using Prism.Commands;

namespace Core.FE.XAM.Validations.Abstractions.Interfaces
{
    public abstract class BaseValidationsHandler<T> : DelegateCommand
    {
        protected BaseValidationsHandler(IValidatableObject<T> validatableObject) : base(() => validatableObject.Validate())
        {
            ValidatableObject = validatableObject;
        }

        protected IValidatableObject<T> ValidatableObject { get; }

        /// <summary>
        /// Clears the existing rules, so constructing a second command for the same object replaces
        /// the first command's rules. Null entries are skipped, which is how optional rules are
        /// switched off.
        /// </summary>
        protected void SetRules(params IValidationRule<T>[] rules)
        {
            ValidatableObject.Validations.Clear();
            ValidatableObject.Validations.AddRange(rules.Where(rule => rule != null));
        }

        protected static string Required(string fieldName) => string.Format(AppResource.isRequired, fieldName);

        /// <summary>
        /// Uses the required rule's notion of empty: null, a whitespace-only string, an empty
        /// collection, or a value type's default. For number types, 0 therefore counts as empty.
        /// </summary>
        protected static bool IsEmpty(T value) => !new IsNotNullOrEmptyRule<T>().Check(value);

        /// <summary>
        /// Null gives an empty string. Digits from the right-to-left table become ASCII digits, so
        /// later regex and number parsing see only 0–9.
        /// </summary>
        protected static string Text(T value) => Convert.ToString(value, CultureInfo.InvariantCulture)?.ConvertToInvariantCulture() ?? string.Empty;
    }
}

namespace Core.FE.XAM.Validations.Commands
{
    public sealed class RequiredValidationCommand<T> : BaseValidationsHandler<T>
    {
        public RequiredValidationCommand(ValidatableObject<T> validatableObject, string name, string customMessage = null) : base(validatableObject)
        {
            SetRules(new IsNotNullOrEmptyRule<T> { ValidationMessage = customMessage ?? Required(name) });
        }
    }

    public sealed class RequiredNullableValidationCommand<T> : BaseValidationsHandler<T?> where T : struct
    {
        public RequiredNullableValidationCommand(ValidatableObject<T?> validatableObject, string fieldName) : base(validatableObject)
        {
            // Only HasValue is tested, so a value of 0 passes, unlike the generic required rule,
            // which treats 0 as empty.
            SetRules(new PredicateRule<T?>(value => value.HasValue, Required(fieldName)));
        }
    }

    public sealed class RequiredDependencyValidationCommand<T> : BaseValidationsHandler<T>
    {
        public RequiredDependencyValidationCommand(ValidatableObject<T> validatableObject, IValidatableObject<T> dependencyValidatableObject, string name, string dependencyName)
            : base(validatableObject)
        {
            // The first rule looks at the dependency's current value, not at this field's value.
            // Because every rule is checked, an empty field with an empty dependency gets both
            // messages.
            SetRules(
                new PredicateRule<T>(_ => !IsEmpty(dependencyValidatableObject.Value), string.Format(AppResource.selectFirst, dependencyName)),
                new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(name) });
        }
    }

    public sealed class PasswordValidationCommand<T> : BaseValidationsHandler<T>
    {
        public PasswordValidationCommand(ValidatableObject<T> validatableObject, bool isRequired = true, bool checkStrength = true) : base(validatableObject)
        {
            // The strength rule needs at least 8 characters with at least one digit and one
            // letter: "abc12345" passes and "abcdefgh" fails. An empty value passes this rule and
            // is left to the required rule.
            SetRules(
                isRequired ? new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(AppResource.password) } : null,
                checkStrength ? new PredicateRule<T>(value => IsEmpty(value) || Text(value).Length >= 8 && Text(value).Any(char.IsDigit) && Text(value).Any(char.IsLetter), AppResource.passwordPolicy) : null);
        }
    }

    public sealed class PasswordRetypeValidationCommand<T> : BaseValidationsHandler<T>
    {
        public PasswordRetypeValidationCommand(ValidatableObject<T> retype, IValidatableObject<T> password, bool isRequired = true) : base(retype)
        {
            // The comparison uses the converted text of the password's value at validation time.
            // The required message uses the password label.
            SetRules(
                isRequired ? new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(AppResource.password) } : null,
                new PredicateRule<T>(value => Text(value) == Text(password.Value), AppResource.passwordsDoNotMatch));
        }
    }

    public sealed class PhoneNumberValidationCommand<T> : BaseValidationsHandler<T>
    {
        public PhoneNumberValidationCommand(ValidatableObject<T> validatableObject, bool shouldHidePrefix = false) : base(validatableObject)
        {
            // Spaces are removed first. With the prefix hidden, only 7 to 12 digits are allowed;
            // otherwise an optional leading + and 7 to 15 digits, so "+12 345 6789" becomes
            // "+123456789" and passes. The format rule does not skip empty values, so an empty
            // number gets both messages.
            SetRules(
                new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(AppResource.phoneNumber) },
                new PredicateRule<T>(value => Regex.IsMatch(Text(value).Replace(" ", string.Empty), shouldHidePrefix ? @"^\d{7,12}$" : @"^\+?\d{7,15}$"), AppResource.invalidPhoneNumber));
        }
    }

    public sealed class EmailValidationCommand<T> : BaseValidationsHandler<T>
    {
        public EmailValidationCommand(ValidatableObject<T> validatableObject) : base(validatableObject)
        {
            SetRules(
                new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(AppResource.email) },
                new PredicateRule<T>(value => Regex.IsMatch(Text(value).Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"), AppResource.invalidEmail));
        }
    }

    public sealed class TextOnlyValidationCommand<T> : BaseValidationsHandler<T>
    {
        public TextOnlyValidationCommand(ValidatableObject<T> validatableObject, string fieldName) : base(validatableObject)
        {
            // Letters in any script and whitespace pass; digits and punctuation fail. An empty
            // string satisfies All, so emptiness is reported only by the required rule.
            SetRules(
                new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(fieldName) },
                new PredicateRule<T>(value => Text(value).All(character => char.IsLetter(character) || char.IsWhiteSpace(character)), string.Format(AppResource.lettersOnly, fieldName)));
        }
    }

    public sealed class ArabicOrNumbersValidationCommand<T> : BaseValidationsHandler<T>
    {
        public ArabicOrNumbersValidationCommand(ValidatableObject<T> validatableObject, string fieldName) : base(validatableObject)
        {
            SetRules(
                new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(fieldName) },
                new PredicateRule<T>(value => Regex.IsMatch(Text(value), @"^[\u0600-\u06FF0-9\s]+$"), string.Format(AppResource.arabicOrNumbersOnly, fieldName)));
        }
    }

    public sealed class TextValidationCommand<T> : BaseValidationsHandler<T>
    {
        public TextValidationCommand(ValidatableObject<T> validatableObject, bool isRequired, string fieldName, string validationMessage = null, int minimumLength = 0, int maximumLength = int.MaxValue)
            : base(validatableObject)
        {
            // Length is measured after trimming, so with bounds 2 and 5 the value " ab " counts as
            // 2 and passes. The default bounds accept any non-empty text.
            SetRules(
                isRequired ? new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(fieldName) } : null,
                new PredicateRule<T>(value => IsEmpty(value) || Text(value).Trim().Length >= minimumLength && Text(value).Trim().Length <= maximumLength,
                    validationMessage ?? string.Format(AppResource.valueMustBe, fieldName, minimumLength, maximumLength)));
        }
    }

    public sealed class OutOfRangeValidationCommand<T> : BaseValidationsHandler<T>
    {
        public OutOfRangeValidationCommand(ValidatableObject<T> validatableObject, string fieldName, bool isRequired, int minimum, int maximum) : base(validatableObject)
        {
            // Parses with NumberStyles.Any in the invariant culture and checks inclusive bounds,
            // so with bounds 1 and 10 the text "1,000" parses as 1000 and fails. Unparsable text
            // also fails. When T is a number type, 0 counts as empty, so it passes this rule
            // whatever the bounds and fails only the required rule.
            SetRules(
                isRequired ? new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(fieldName) } : null,
                new PredicateRule<T>(value => IsEmpty(value) || double.TryParse(Text(value), NumberStyles.Any, CultureInfo.InvariantCulture, out double number) && number >= minimum && number <= maximum,
                    string.Format(AppResource.valueMustBe, fieldName, minimum, maximum)));
        }
    }

    public sealed class DateTimeValidationCommand<T> : BaseValidationsHandler<T>
    {
        public DateTimeValidationCommand(ValidatableObject<T> validatableObject, string fieldName, bool isRequired, DateTimeHandler minimum, DateTimeHandler maximum)
            : base(validatableObject)
        {
            SetRules(
                isRequired ? new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(fieldName) } : null,
                new PredicateRule<T>(value => IsEmpty(value) || InRange(value, minimum, maximum), string.Format(AppResource.valueMustBe, fieldName, minimum?.Localized, maximum?.Localized)));
        }

        private static bool InRange(T value, DateTimeHandler minimum, DateTimeHandler maximum)
        {
            // DateTime values are used as they are; anything else goes through DateTimeHandler on
            // its text. Only the date part is compared, and each bound's Date is read again at
            // every check.
            DateTime date = value is DateTime dateTime ? dateTime : new DateTimeHandler(Text(value)).Date;
            return date != default && (minimum == null || date.Date >= minimum.Date.Date) && (maximum == null || date.Date <= maximum.Date.Date);
        }
    }

    public sealed class DateTimeValidationSubtractDayCommand<T> : BaseValidationsHandler<T>
    {
        public DateTimeValidationSubtractDayCommand(ValidatableObject<T> validatableObject, string fieldName, bool isRequired, DateTimeHandler minimum, DateTimeHandler maximum)
            : base(validatableObject)
        {
            // Bounds are fixed at construction. The lower bound moves back one day, so a minimum
            // on the 10th accepts the 9th. The upper bound stays inclusive at the maximum's day,
            // and the message still shows the original minimum.
            DateTime first = minimum?.Date.Date.AddDays(-1) ?? DateTime.MinValue;
            DateTime last = maximum?.Date.Date ?? DateTime.MaxValue;
            SetRules(
                isRequired ? new IsNotNullOrEmptyRule<T> { ValidationMessage = Required(fieldName) } : null,
                new PredicateRule<T>(value => IsEmpty(value) || InRange(value, first, last), string.Format(AppResource.valueMustBe, fieldName, minimum?.Localized, maximum?.Localized)));
        }

        private static bool InRange(T value, DateTime first, DateTime last)
        {
            DateTime date = value is DateTime dateTime ? dateTime : new DateTimeHandler(Text(value)).Date;
            return date != default && date.Date >= first && date.Date <= last;
        }
    }
}

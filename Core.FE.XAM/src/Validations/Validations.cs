/*
 * Validation contracts and the ValidatableObject that runs them. Rules are plain checks that
 * return true when a value is valid. Validate runs every rule against the current Value and
 * collects the messages of the failing ones in rule order. Setting Value raises change
 * notification and ValueChanged but does not validate; validation happens only when Validate is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using Core.FE.XAM.Validations.Abstractions.Models;
using ReactiveUI;

namespace Core.FE.XAM.Validations.Abstractions.Interfaces
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }

    public interface IBaseValidatableObject
    {
        bool IsValid { get; set; }

        IEnumerable<string> Errors { get; }
    }

    public interface IValidatableObject<T> : IBaseValidatableObject
    {
        List<IValidationRule<T>> Validations { get; }

        T Value { get; set; }

        bool Validate();
    }
}

namespace Core.FE.XAM.Validations.Abstractions.Models
{
    public class ValidatableObjectValueChangedEventArgs<T> : System.EventArgs
    {
        public ValidatableObjectValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}

namespace Core.FE.XAM.Validations
{
    public class ValidatableObject<T> : ReactiveObject, IValidatableObject<T>
    {
        private T _value;
        private List<string> _errors = new List<string>();
        /// <summary>
        /// Starts valid, so a field that was never validated reports no errors.
        /// </summary>
        private bool _isValid = true;

        public event EventHandler<ValidatableObjectValueChangedEventArgs<T>> ValueChanged;

        public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

        public T Value
        {
            get => _value;
            set
            {
                T old = _value;
                // Equal values return early, so ValueChanged always carries a real change and is
                // never raised for a set that changes nothing.
                if (EqualityComparer<T>.Default.Equals(old, value))
                {
                    return;
                }

                this.RaiseAndSetIfChanged(ref _value, value);
                ValueChanged?.Invoke(this, new ValidatableObjectValueChangedEventArgs<T>(old, value));
            }
        }

        public List<string> Errors
        {
            get => _errors;
            // A null assignment is stored as an empty list, so Errors is never null.
            set => this.RaiseAndSetIfChanged(ref _errors, value ?? new List<string>());
        }

        IEnumerable<string> IBaseValidatableObject.Errors => Errors;

        public bool IsValid
        {
            get => _isValid;
            set => this.RaiseAndSetIfChanged(ref _isValid, value);
        }

        public bool Validate()
        {
            // Every rule is checked, with no early stop. A new list is assigned each time, so
            // Errors raises change notification on every call.
            Errors = Validations.Where(rule => !rule.Check(Value)).Select(rule => rule.ValidationMessage).ToList();
            IsValid = Errors.Count == 0;
            return IsValid;
        }

        public override string ToString() => Value?.ToString();
    }
}

namespace Core.FE.XAM.Validations.ValidationRules
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            // Null fails. Strings fail when empty or whitespace, and collections fail when they
            // have no items. Any other value fails only when it equals its type's default, such as
            // 0, false or an unset DateTime.
            switch (value)
            {
                case null:
                    return false;
                case string text:
                    return !string.IsNullOrWhiteSpace(text);
                case System.Collections.ICollection collection:
                    return collection.Count > 0;
                default:
                    return !EqualityComparer<T>.Default.Equals(value, default);
            }
        }
    }

    internal sealed class PredicateRule<T> : IValidationRule<T>
    {
        private readonly Func<T, bool> _predicate;

        public PredicateRule(Func<T, bool> predicate, string validationMessage)
        {
            _predicate = predicate;
            ValidationMessage = validationMessage;
        }

        public string ValidationMessage { get; set; }

        public bool Check(T value) => _predicate(value);
    }
}

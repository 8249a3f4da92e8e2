/*
 * Wraps a value with a selection flag, and Prism's SetProperty raises change notifications when
 * either one changes. Equality, hashing and both operators compare only Data, so two choices
 * holding equal data are equal whatever their IsSelected state.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Dalberex.Common.Models
{
    public sealed class SelectableChoice<T> : BindableBase, IEquatable<SelectableChoice<T>>
    {
        private T _data;
        public T Data
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Uses T's default comparer, so equality follows T's own Equals, and two null Data values
        /// count as equal.
        /// </summary>
        private bool EqualsInner([NotNull] SelectableChoice<T> other) =>
            EqualityComparer<T>.Default.Equals(Data, other.Data);

        /// <summary>
        /// The exact runtime type must match, so a choice wrapping a different T is never equal.
        /// </summary>
        public override bool Equals(object value) => value != null && (ReferenceEquals(this, value) || (value.GetType() == GetType() && EqualsInner((SelectableChoice<T>)value)));
        public override int GetHashCode()
        {
            // The hash comes only from Data, matching EqualsInner, so Data must not change while
            // the instance is a hash set member or dictionary key.
            var hashCode = new HashCode();
            hashCode.Add(Data);
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Two nulls are equal through ReferenceEquals, while exactly one null gives false.
        /// </summary>
        public static bool operator ==([AllowNull] SelectableChoice<T> left, [AllowNull] SelectableChoice<T> right) =>
            ReferenceEquals(left, right) || (!(left is null) && !(right is null) && left.EqualsInner(right));
        public static bool operator !=([AllowNull] SelectableChoice<T> left, [AllowNull] SelectableChoice<T> right) => !(left == right);

        public bool Equals(SelectableChoice<T> other) => !(other is null) && (ReferenceEquals(this, other) || EqualsInner(other));
    }
}

/*
 * Keeps a numeric entry's text between MinLimit and MaxLimit, replacing empty, non-numeric or
 * out-of-range text with one of the limits. Every TextChanged runs ChangeTextPerLimits; because it
 * rewrites Text itself, it sets _textChangedAutomatically first, so the nested TextChanged raised
 * by that assignment is skipped and the flag is cleared. OnPropertyChanged adds a second path: on
 * losing focus it re-enables ApplyLimits, collapses leading zeros and clamps again, while Text
 * notifications for leading-zero text are held back.
 */
using System;
using System.Runtime.CompilerServices;

using Xamarin.Forms;

namespace Dalberex.Common.Extensions
{
    public sealed class LimitlessEntryExtension : EntryExtension
    {
        public static readonly BindableProperty MaxLimitProperty =
            BindableProperty.Create(nameof(MaxLimit), typeof(double?), typeof(LimitlessEntryExtension));

        public static readonly BindableProperty MinLimitProperty =
            BindableProperty.Create(nameof(MinLimit), typeof(double?), typeof(LimitlessEntryExtension));

        public static readonly BindableProperty IsMinProperty =
            BindableProperty.Create(nameof(IsMin), typeof(bool), typeof(LimitlessEntryExtension), true);

        public static readonly BindableProperty ApplyLimitsProperty =
            BindableProperty.Create(nameof(ApplyLimits), typeof(bool), typeof(LimitlessEntryExtension), true);

        public static readonly BindableProperty EmptyAllowedProperty =
            BindableProperty.Create(nameof(EmptyAllowed), typeof(bool), typeof(LimitlessEntryExtension), false);

        /// <summary>
        /// Set just before each programmatic Text assignment and cleared by the next
        /// ChangeTextPerLimits call, which then returns without checking, so a replacement value is
        /// not validated again.
        /// </summary>
        private bool _textChangedAutomatically;

        public bool EmptyAllowed
        {
            get => (bool)GetValue(EmptyAllowedProperty);
            set => SetValue(EmptyAllowedProperty, value);
        }

        public bool ApplyLimits
        {
            get => (bool)GetValue(ApplyLimitsProperty);
            set => SetValue(ApplyLimitsProperty, value);
        }

        public bool IsMin
        {
            get => (bool)GetValue(IsMinProperty);
            set => SetValue(IsMinProperty, value);
        }

        public double? MaxLimit
        {
            get => (double?)GetValue(MaxLimitProperty);
            set => SetValue(MaxLimitProperty, value);
        }

        public double? MinLimit
        {
            get => (double?)GetValue(MinLimitProperty);
            set => SetValue(MinLimitProperty, value);
        }


        public LimitlessEntryExtension()
        {
            TextChanged += OnTextPropertyChanged;
        }

        private void ChangeTextPerLimits()
        {
            // Nothing is enforced until both limits are set and ApplyLimits is true.
            if (MaxLimit == null || MinLimit == null || !ApplyLimits)
                return;


            if (_textChangedAutomatically)
            {
                _textChangedAutomatically = false;
                return;
            }

            // Empty or whitespace text stays as it is when EmptyAllowed is set; otherwise IsMin
            // picks the limit that fills it.
            if (string.IsNullOrWhiteSpace(Text))
            {
                if (!EmptyAllowed)
                {
                    if (IsMin)
                    {
                        _textChangedAutomatically = true;
                        Text = MinLimit.ToString();
                    }
                    else
                    {
                        _textChangedAutomatically = true;
                        Text = MaxLimit.ToString();
                    }
                }

                return;
            }

            double numericValue;
            var isNumeric = double.TryParse(Text, out numericValue);
            // Non-numeric text is replaced even when EmptyAllowed is set: with MinLimit 1,
            // MaxLimit 10 and IsMin true, "abc" becomes "1".
            if (!isNumeric)
            {
                if (IsMin)
                {
                    _textChangedAutomatically = true;
                    Text = MinLimit.ToString();
                }
                else
                {
                    _textChangedAutomatically = true;
                    Text = MaxLimit.ToString();
                }

                return;
            }

            // With limits 1 and 10, "25" becomes "10" and "0.5" becomes "1"; values inside the
            // range are left untouched.
            if (numericValue < MinLimit)
            {
                _textChangedAutomatically = true;
                Text = MinLimit.ToString();
                return;
            }

            if (numericValue > MaxLimit)
            {
                _textChangedAutomatically = true;
                Text = MaxLimit.ToString();
            }
        }

        private void OnTextPropertyChanged(object sender, TextChangedEventArgs e)
        {
            ChangeTextPerLimits();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // On losing focus, text such as "007" is parsed and rewritten as "7", and casting to
            // int drops any fraction. The base notification runs before the final clamp.
            if (string.Equals(propertyName, IsFocusedProperty.PropertyName) && !IsFocused)
            {
                ApplyLimits = true;
                if (!string.IsNullOrWhiteSpace(Text) && Text.StartsWith("0", StringComparison.Ordinal) && Text.Length > 1)
                {
                    _textChangedAutomatically = true;
                    double.TryParse(Text, out var numericValue);
                    Text = ((int)numericValue).ToString();
                }

                base.OnPropertyChanged(propertyName);

                ChangeTextPerLimits();
                return;
            }

            // A Text change to leading-zero text such as "05" skips base.OnPropertyChanged, so
            // PropertyChanged listeners, bindings among them, do not see it until blur rewrites
            // it.
            if (string.Equals(propertyName, TextProperty.PropertyName) && !string.IsNullOrWhiteSpace(Text) &&
                Text.StartsWith("0", StringComparison.Ordinal) && Text.Length > 1) return;


            base.OnPropertyChanged(propertyName);
        }
    }
}

/*
 * A labelled date picker that can also show a time picker, exposing the combined value as a
 * nullable DateTime bound two-way by default. Values flowing in through DateTime, MinimumDate and
 * MaximumDate are written onto the inner pickers with _showing raised, so the pickers' own change
 * events do not write back. User picks flow out through OnPicked, which rebuilds DateTime and then
 * invokes SelectedDateChanged.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public class CustomDatePicker : StackLayout
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomDatePicker),
                propertyChanged: (bindable, oldValue, newValue) => ((CustomDatePicker)bindable)._titleLabel.Text = (string)newValue);

        public static readonly BindableProperty DateTimeProperty =
            BindableProperty.Create(nameof(DateTime), typeof(DateTime?), typeof(CustomDatePicker), defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomDatePicker)bindable).ShowDate());

        public static readonly BindableProperty MinimumDateProperty =
            BindableProperty.Create(nameof(MinimumDate), typeof(DateTime), typeof(CustomDatePicker), new DateTime(1900, 1, 1),
                propertyChanged: (bindable, oldValue, newValue) => ((CustomDatePicker)bindable).Forward(DatePicker.MinimumDateProperty, (DateTime)newValue));

        public static readonly BindableProperty MaximumDateProperty =
            BindableProperty.Create(nameof(MaximumDate), typeof(DateTime), typeof(CustomDatePicker), new DateTime(2100, 12, 31),
                propertyChanged: (bindable, oldValue, newValue) => ((CustomDatePicker)bindable).Forward(DatePicker.MaximumDateProperty, (DateTime)newValue));

        public static readonly BindableProperty SelectedDateChangedProperty =
            BindableProperty.Create(nameof(SelectedDateChanged), typeof(ICommand), typeof(CustomDatePicker));

        private readonly Label _titleLabel = new Label();
        private readonly DatePicker _datePicker = new DatePicker();
        /// <summary>
        /// Hidden by default; setting Format to "DateAndTime" shows it.
        /// </summary>
        private readonly TimePicker _timePicker = new TimePicker { IsVisible = false };
        /// <summary>
        /// True while this control is writing to its inner pickers; OnPicked ignores events raised
        /// during that window to avoid a feedback loop.
        /// </summary>
        private bool _showing;

        public CustomDatePicker()
        {
            Children.Add(_titleLabel);
            Children.Add(_datePicker);
            Children.Add(_timePicker);
            _datePicker.DateSelected += (sender, e) => OnPicked();
            // Reacts only to changes of the Time property, not to other property notifications of
            // the time picker.
            _timePicker.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    OnPicked();
                }
            };
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public DateTime? DateTime
        {
            get => (DateTime?)GetValue(DateTimeProperty);
            set => SetValue(DateTimeProperty, value);
        }

        public DateTime MinimumDate
        {
            get => (DateTime)GetValue(MinimumDateProperty);
            set => SetValue(MinimumDateProperty, value);
        }

        public DateTime MaximumDate
        {
            get => (DateTime)GetValue(MaximumDateProperty);
            set => SetValue(MaximumDateProperty, value);
        }

        public ICommand SelectedDateChanged
        {
            get => (ICommand)GetValue(SelectedDateChangedProperty);
            set => SetValue(SelectedDateChangedProperty, value);
        }

        /// <summary>
        /// Any value other than exactly "DateAndTime" hides the time picker, so the getter only
        /// ever returns one of the two strings.
        /// </summary>
        public string Format
        {
            get => _timePicker.IsVisible ? "DateAndTime" : "Date";
            set => _timePicker.IsVisible = value == "DateAndTime";
        }

        public Style TitleStyle
        {
            get => _titleLabel.Style;
            set => _titleLabel.Style = value;
        }

        public Style PlaceholderStyle { get; set; }

        private void Forward(BindableProperty property, DateTime value)
        {
            // A new minimum is applied only if it is not after the picker's current maximum, and a
            // new maximum only if it is not before the current minimum. Otherwise the change is
            // dropped: with maximum 2100-12-31, setting minimum 2200-01-01 leaves the picker's
            // minimum unchanged while MinimumDate still holds the new value.
            if (property == DatePicker.MinimumDateProperty ? value.Date <= _datePicker.MaximumDate : value.Date >= _datePicker.MinimumDate)
            {
                _showing = true;
                _datePicker.SetValue(property, value);
                _showing = false;
            }
        }

        private void ShowDate()
        {
            _showing = true;
            // When DateTime becomes null, the pickers keep showing their previous values.
            if (DateTime.HasValue)
            {
                _datePicker.Date = DateTime.Value.Date;
                _timePicker.Time = DateTime.Value.TimeOfDay;
            }

            _showing = false;
        }

        private void OnPicked()
        {
            if (_showing)
            {
                return;
            }

            // With the time picker visible, a picked day plus 14:30 gives that day at 14:30; with
            // it hidden, the time is midnight. Setting DateTime runs ShowDate through the property
            // callback, which writes the same values back with _showing raised, so no second
            // OnPicked follows.
            DateTime = _datePicker.Date + (_timePicker.IsVisible ? _timePicker.Time : TimeSpan.Zero);
            // The command receives the new value and runs only if CanExecute accepts it; a null
            // command is skipped.
            if (SelectedDateChanged?.CanExecute(DateTime) == true)
            {
                SelectedDateChanged.Execute(DateTime);
            }
        }
    }
}

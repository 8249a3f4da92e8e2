/*
 * Two payment views that rebuild their visual state from bindable properties. PaymentMethodControl
 * turns each PaymentMethodObservable in ItemsSource into a button, and tapping one passes that
 * method to TapCommand. RetryPaymentControl is visible only when IsPartiallyPaid is true. It shows
 * TotalDue with two decimals in the current culture, and its resubmit button runs RetryCommand and
 * appears only when CanTryPaymentAgain is true.
 */
using System.Collections;
using System.Globalization;
using System.Windows.Input;
using Dalberex.Common.Models.Payment.PaymentMethods;
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public class PaymentMethodControl : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(PaymentMethodControl), propertyChanged: OnChanged);

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(PaymentMethodControl));

        /// <summary>
        /// Defaults to true, so the buttons are disabled unless this is set to false.
        /// </summary>
        public static readonly BindableProperty IsReadonlyProperty =
            BindableProperty.Create(nameof(IsReadonly), typeof(bool), typeof(PaymentMethodControl), true, propertyChanged: OnChanged);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public bool IsReadonly
        {
            get => (bool)GetValue(IsReadonlyProperty);
            set => SetValue(IsReadonlyProperty, value);
        }

        /// <summary>
        /// Rebuilds every button from scratch when ItemsSource or IsReadonly changes. A null
        /// ItemsSource leaves the control empty, and items of any other type are skipped.
        /// TapCommand has no callback because handlers read it at click time.
        /// </summary>
        private static void OnChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (PaymentMethodControl)bindable;
            control.Children.Clear();
            foreach (var item in control.ItemsSource ?? new object[0])
            {
                if (item is not PaymentMethodObservable method)
                {
                    continue;
                }

                // The two parts are joined with two spaces, and Trim removes the gap when one is
                // missing. Example: "Card" with a null value joins to "Card  " and trims to
                // "Card".
                var row = new Button { Text = string.Join("  ", method.PaymentMethod, method.PaymentValue).Trim(), IsEnabled = !control.IsReadonly };
                // Each foreach iteration has its own method variable, so each button passes its
                // own item.
                row.Clicked += (sender, e) =>
                {
                    if (control.TapCommand?.CanExecute(method) == true)
                    {
                        control.TapCommand.Execute(method);
                    }
                };
                control.Children.Add(row);
            }
        }
    }

    public class RetryPaymentControl : StackLayout
    {
        public static readonly BindableProperty IsPartiallyPaidProperty =
            BindableProperty.Create(nameof(IsPartiallyPaid), typeof(bool), typeof(RetryPaymentControl), propertyChanged: OnChanged);

        public static readonly BindableProperty TotalDueProperty =
            BindableProperty.Create(nameof(TotalDue), typeof(decimal?), typeof(RetryPaymentControl), propertyChanged: OnChanged);

        public static readonly BindableProperty CanTryPaymentAgainProperty =
            BindableProperty.Create(nameof(CanTryPaymentAgain), typeof(bool), typeof(RetryPaymentControl), propertyChanged: OnChanged);

        /// <summary>
        /// Unlike in PaymentMethodControl, RetryCommand has a callback here because it is copied
        /// onto the button rather than read at tap time.
        /// </summary>
        public static readonly BindableProperty RetryCommandProperty =
            BindableProperty.Create(nameof(RetryCommand), typeof(ICommand), typeof(RetryPaymentControl), propertyChanged: OnChanged);

        private readonly Label _dueLabel = new Label();
        private readonly Button _retryButton = new Button { Text = Dalberex.Common.Resources.AppResource.reSubmit };

        public RetryPaymentControl()
        {
            Children.Add(_dueLabel);
            Children.Add(_retryButton);
            // Runs the update once so the defaults take effect: IsPartiallyPaid starts false,
            // which hides the control, and CanTryPaymentAgain starts false, which hides the
            // button.
            OnChanged(this, null, null);
        }

        public bool IsPartiallyPaid
        {
            get => (bool)GetValue(IsPartiallyPaidProperty);
            set => SetValue(IsPartiallyPaidProperty, value);
        }

        public decimal? TotalDue
        {
            get => (decimal?)GetValue(TotalDueProperty);
            set => SetValue(TotalDueProperty, value);
        }

        public bool CanTryPaymentAgain
        {
            get => (bool)GetValue(CanTryPaymentAgainProperty);
            set => SetValue(CanTryPaymentAgainProperty, value);
        }

        public ICommand RetryCommand
        {
            get => (ICommand)GetValue(RetryCommandProperty);
            set => SetValue(RetryCommandProperty, value);
        }

        /// <summary>
        /// Each property change reapplies all four values, so the order in which bindings arrive
        /// does not matter.
        /// </summary>
        private static void OnChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (RetryPaymentControl)bindable;
            control.IsVisible = control.IsPartiallyPaid;
            // A null TotalDue gives null text, leaving the label empty.
            control._dueLabel.Text = control.TotalDue?.ToString("N2", CultureInfo.CurrentCulture);
            // Assigning the command makes the button's enabled state follow the command's
            // CanExecute.
            control._retryButton.Command = control.RetryCommand;
            control._retryButton.IsVisible = control.CanTryPaymentAgain;
        }
    }
}
